/*
 * Stores weigh-in records in a local SQLite database at the configured path, and checks whether a
 * weight is within a competitor's class limit. The constructor creates the folder and the table.
 * Each method opens its own connection through Open and disposes it, so no connection is shared
 * between calls. Save inserts or updates by record Id, GetUnsynced and MarkSynced track which rows
 * still need sending, and ExportCsv writes every row, newest first, as semicolon-separated text.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Text;
using DojoWeight.Models;
using DojoWeight.Config;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DojoWeight.Services;

public class WeighinService
{
    private readonly string _dbPath;

    public WeighinService()
    {
        // The path is read once, so a later config change does not move the database for this
        // instance.
        _dbPath = AppConfig.Instance.DbPath;
        Directory.CreateDirectory(Path.GetDirectoryName(_dbPath)!);
        // This runs after the folder is created, because SQLite creates the database file but not
        // missing directories.
        InitDb();
    }

    private void InitDb()
    {
        using var conn = Open();
        conn.Execute(@"CREATE TABLE IF NOT EXISTS weighin (
            id           INTEGER PRIMARY KEY AUTOINCREMENT,
            competitor_id TEXT NOT NULL,
            full_name     TEXT,
            club          TEXT,
            weight_class  TEXT,
            gender        TEXT,
            attempt1      REAL,
            attempt2      REAL,
            final_weight  REAL,
            passed        INTEGER,
            weighin_time  TEXT,
            synced        INTEGER DEFAULT 0
        )");

        // Migration: add club column if missing (for existing databases)
        try { conn.Execute("ALTER TABLE weighin ADD COLUMN club TEXT DEFAULT ''"); }
        catch { /* column already exists */ }
    }

    // ── CRUD ─────────────────────────────────────────────────────────────────

    public WeighinRecord Save(WeighinRecord r)
    {
        using var conn = Open();
        using var cmd  = conn.CreateCommand();

        // An Id of 0 means a new row; the insert and last_insert_rowid run in one command on the
        // same connection, so the new id comes back directly.
        if (r.Id == 0)
        {
            cmd.CommandText = @"INSERT INTO weighin
                (competitor_id,full_name,club,weight_class,gender,attempt1,attempt2,final_weight,passed,weighin_time,synced)
                VALUES (@cid,@fn,@cl,@wc,@g,@a1,@a2,@fw,@p,@wt,@s);
                SELECT last_insert_rowid();";
            SetParams(cmd, r);
            // The scalar is a boxed Int64, so it is unboxed to long before narrowing; casting it
            // straight to int would throw.
            r.Id = (int)(long)cmd.ExecuteScalar()!;
        }
        else
        {
            cmd.CommandText = @"UPDATE weighin SET
                competitor_id=@cid, full_name=@fn, club=@cl, weight_class=@wc, gender=@g,
                attempt1=@a1, attempt2=@a2, final_weight=@fw, passed=@p,
                weighin_time=@wt, synced=@s
                WHERE id=@id";
            SetParams(cmd, r);
            // @id is bound separately because SetParams binds only the column values shared with
            // the insert.
            cmd.Parameters.AddWithValue("@id", r.Id);
            cmd.ExecuteNonQuery();
        }
        return r;
    }

    public List<WeighinRecord> GetAll()
    {
        using var conn = Open();
        using var cmd  = conn.CreateCommand();
        // weighin_time holds the "O" text from SetParams, whose year-first layout makes text order
        // follow time order for values with the same offset.
        cmd.CommandText = "SELECT id,competitor_id,full_name,club,weight_class,gender,attempt1,attempt2,final_weight,passed,weighin_time,synced FROM weighin ORDER BY weighin_time DESC";
        using var r = cmd.ExecuteReader();
        var list = new List<WeighinRecord>();
        while (r.Read()) list.Add(Read(r));
        return list;
    }

    public bool HasPassed(string competitorId)
    {
        using var conn = Open();
        using var cmd  = conn.CreateCommand();
        cmd.CommandText = "SELECT COUNT(*) FROM weighin WHERE competitor_id=@cid AND passed=1";
        cmd.Parameters.AddWithValue("@cid", competitorId);
        // Returns true if any passing row exists for the competitor, even when failed attempts are
        // also stored.
        return (long)cmd.ExecuteScalar()! > 0;
    }

    public List<WeighinRecord> GetUnsynced()
    {
        using var conn = Open();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT id,competitor_id,full_name,club,weight_class,gender,attempt1,attempt2,final_weight,passed,weighin_time,synced FROM weighin WHERE synced=0";
        using var r = cmd.ExecuteReader();
        var list = new List<WeighinRecord>();
        while (r.Read()) list.Add(Read(r));
        return list;
    }

    public void MarkSynced(int id)
    {
        using var conn = Open();
        // The tuple is bound as a parameter by the Execute extension below.
        conn.Execute("UPDATE weighin SET synced=1 WHERE id=@id", ("@id", id));
    }

    // ── Siklet kontrolü ──────────────────────────────────────────────────────

    public bool CheckPassed(CompetitorInfo competitor, float weight)
    {
        // A limit of 0 or below (an empty or unparsed class) always passes. Otherwise, for "-55kg"
        // with a tolerance of 0.5, a weight of 55.4 passes and 55.6 fails.
        var tol   = AppConfig.Instance.Tolerance;
        var limit = ParseWeightLimit(competitor.WeightClass);
        return limit <= 0 || weight <= limit + tol;
    }

    private static float ParseWeightLimit(string weightClass)
    {
        // Returns 0 to mean no limit, which CheckPassed treats as a pass.
        if (string.IsNullOrEmpty(weightClass))
            return 0;

        // "WWKK -55kg Welter" → strip from "kg" onward, remove class words
        var cleaned = weightClass;

        // Remove weight class suffix: anything from "kg" and after
        int kgIdx = cleaned.IndexOf("kg", StringComparison.OrdinalIgnoreCase);
        // An index of 0 is excluded, so a string that starts with "kg" is kept whole.
        if (kgIdx > 0)
            cleaned = cleaned.Substring(0, kgIdx);

        // Remove class name words
        cleaned = cleaned.Replace("Welter", "").Replace("Heavy", "").Trim();

        // Now cleaned is like "WWKK -55" → extract after last '-'
        int dashIdx = cleaned.LastIndexOf('-');
        int plusIdx = cleaned.LastIndexOf('+');

        // The plus sign is checked before the dash, so any '+' makes the class effectively
        // unlimited.
        if (plusIdx >= 0)
            return 9999; // open class, no limit

        // Text without a dash, such as "60", is parsed as it stands.
        if (dashIdx >= 0)
            cleaned = cleaned[(dashIdx + 1)..].Trim();

        // Parsing uses the invariant culture, so "55.5" parses the same on any system; unparsable
        // text gives 0.
        if (!float.TryParse(cleaned, NumberStyles.Float, CultureInfo.InvariantCulture, out float limit))
            return 0;

        return limit;
    }

    // ── Export ────────────────────────────────────────────────────────────────

    public void ExportCsv(string path)
    {
        var records = GetAll();
        var sb = new StringBuilder();
        // Fields are joined with semicolons, while the numbers use the current culture's
        // one-decimal format.
        sb.AppendLine("CompetitorId;AdSoyad;Siklet;Cinsiyet;Deneme1;Deneme2;SonAgirlik;Gecti;Zaman");
        foreach (var r in records)
            sb.AppendLine(string.Join(";",
                r.CompetitorId, r.FullName, r.WeightClass, r.Gender,
                r.Attempt1.ToString("F1"), r.Attempt2.ToString("F1"), r.FinalWeight.ToString("F1"),
                r.Passed ? "EVET" : "HAYIR", r.WeighinTime.ToString("yyyy-MM-dd HH:mm:ss")));
        // Encoding.UTF8 writes a byte-order mark before the text; an existing file at the path is
        // replaced.
        System.IO.File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
    }

    // ── Private helpers ──────────────────────────────────────────────────────

    private static void SetParams(SqliteCommand cmd, WeighinRecord r)
    {
        cmd.Parameters.AddWithValue("@cid", r.CompetitorId);
        cmd.Parameters.AddWithValue("@fn",  r.FullName);
        cmd.Parameters.AddWithValue("@cl",  r.Club);
        cmd.Parameters.AddWithValue("@wc",  r.WeightClass);
        cmd.Parameters.AddWithValue("@g",   r.Gender);
        cmd.Parameters.AddWithValue("@a1",  r.Attempt1);
        cmd.Parameters.AddWithValue("@a2",  r.Attempt2);
        cmd.Parameters.AddWithValue("@fw",  r.FinalWeight);
        // Booleans are stored as 0/1 integers; Read treats only 1 as true.
        cmd.Parameters.AddWithValue("@p",   r.Passed ? 1 : 0);
        // This round-trip format is parsed back by DateTime.Parse in Read.
        cmd.Parameters.AddWithValue("@wt",  r.WeighinTime.ToString("O"));
        cmd.Parameters.AddWithValue("@s",   r.Synced ? 1 : 0);
    }

    /// <summary>
    /// Column indexes follow the SELECT order used by GetAll and GetUnsynced. Null columns become
    /// an empty string, 0, or false, and a missing time becomes the current time.
    /// </summary>
    private static WeighinRecord Read(SqliteDataReader r) => new()
    {
        Id           = r.GetInt32(0),
        CompetitorId = r.GetString(1),
        FullName     = r.IsDBNull(2)  ? "" : r.GetString(2),
        Club         = r.IsDBNull(3)  ? "" : r.GetString(3),
        WeightClass  = r.IsDBNull(4)  ? "" : r.GetString(4),
        Gender       = r.IsDBNull(5)  ? "" : r.GetString(5),
        Attempt1     = r.IsDBNull(6)  ? 0f : (float)r.GetDouble(6),
        Attempt2     = r.IsDBNull(7)  ? 0f : (float)r.GetDouble(7),
        FinalWeight  = r.IsDBNull(8)  ? 0f : (float)r.GetDouble(8),
        Passed       = !r.IsDBNull(9) && r.GetInt32(9) == 1,
        WeighinTime  = r.IsDBNull(10) ? DateTime.Now : DateTime.Parse(r.GetString(10)),
        Synced       = !r.IsDBNull(11) && r.GetInt32(11) == 1,
    };

    private SqliteConnection Open()
    {
        // The caller's using disposes the connection, which is opened fresh for each operation.
        var conn = new SqliteConnection($"Data Source={_dbPath}");
        conn.Open();
        return conn;
    }
}

internal static class SqliteConnectionExtensions
{
    /// <summary>
    /// Binds each name/value pair and runs the statement without reading any results.
    /// </summary>
    public static void Execute(this SqliteConnection conn, string sql, params (string name, object value)[] parms)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in parms)
            cmd.Parameters.AddWithValue(name, value);
        cmd.ExecuteNonQuery();
    }
}
