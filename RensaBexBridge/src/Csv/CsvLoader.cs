/*
 * Loads competitor and match lists from delimited text files into in-memory collections, and
 * raises Changed after each replacement. Competitors are keyed both by an id string and by a
 * 1-based sequence number assigned in row order. Matches live in a list guarded by _lock:
 * SetMatches and LoadMatches replace it whole, and the two query methods read it under the same
 * lock. Columns are located by header name, so their order in the file does not matter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RensaBex.Bridge.Config;
using RensaBex.Bridge.Models;

namespace RensaBex.Bridge.Csv;

public class CsvLoader
{
    /// <summary>
    /// Keyed by the CompetitorId column, or by "comp-N" (N being the line index) when that column
    /// is absent or blank.
    /// </summary>
    public ConcurrentDictionary<string, CompetitorData> Competitors { get; }
        = new ConcurrentDictionary<string, CompetitorData>();

    /// <summary>
    /// Holds the same objects as Competitors, keyed by SeqId, and is cleared and refilled together
    /// with it on every load.
    /// </summary>
    public ConcurrentDictionary<int, CompetitorData> CompetitorsBySeqId { get; }
        = new ConcurrentDictionary<int, CompetitorData>();

    /// <summary>
    /// Every access inside this class takes _lock, but the list is exposed directly, so reads from
    /// outside are not covered by that lock.
    /// </summary>
    public List<MatchData> Matches { get; } = new List<MatchData>();
    private readonly object _lock = new object();

    /// <summary>
    /// Replaces the whole list in one locked step and raises Changed only after the lock is
    /// released.
    /// </summary>
    public void SetMatches(List<MatchData> matches)
    {
        lock (_lock) { Matches.Clear(); Matches.AddRange(matches); }
        Changed?.Invoke();
    }

    public event Action? Changed;

    public void LoadCompetitors(string path)
    {
        // A missing file, or one holding only a header line, leaves the current data untouched and
        // raises no Changed.
        if (!File.Exists(path)) return;
        var lines = File.ReadAllLines(path, DetectEncoding(path));
        if (lines.Length < 2) return;

        // The delimiter is chosen from the header line alone: any semicolon there selects ';',
        // otherwise ','. Split does no quote handling, so a quoted value containing the delimiter
        // is cut in two.
        char delim = lines[0].Contains(';') ? ';' : ',';
        var headers = Split(lines[0], delim);
        bool hasIdCol = Array.IndexOf(headers, "CompetitorId") >= 0;

        // Önce geçici dict'e yükle
        var tempComp = new ConcurrentDictionary<string, CompetitorData>();
        int seq = 1;

        for (int i = 1; i < lines.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(lines[i])) continue;
            var cols = Split(lines[i], delim);
            // A repeated id overwrites the earlier row in tempComp, but that row's SeqId was
            // already consumed, so the kept SeqIds then skip a number.
            string id = hasIdCol ? Col(cols, headers, "CompetitorId") : $"comp-{i}";
            if (string.IsNullOrEmpty(id)) id = $"comp-{i}";

            tempComp[id] = new CompetitorData
            {
                Id = id, SeqId = seq++,
                FullName = Col(cols, headers, "AdSoyad"),
                Club = Col(cols, headers, "Kulup"),
                Category = Col(cols, headers, "Kategori"),
                WeightClass = Col(cols, headers, "Siklet"),
                Gender = Col(cols, headers, "Cinsiyet"),
                PhotoUrl = Col(cols, headers, "FotoUrl")
            };
        }

        // Tüm dict'i sil, yeniden yaz
        Competitors.Clear();
        // Rows are parsed into tempComp first, so an exception while building rows leaves the
        // previous dictionaries as they were. The live dictionaries are cleared only once every
        // row is built.
        CompetitorsBySeqId.Clear();
        foreach (var kv in tempComp)
        {
            Competitors[kv.Key] = kv.Value;
            CompetitorsBySeqId[kv.Value.SeqId] = kv.Value;
        }
        Console.WriteLine($"[CSV] {Competitors.Count} sporcu yüklendi: {path}");
        Changed?.Invoke();
    }

    public void LoadMatches(string path)
    {
        if (!File.Exists(path)) return;
        var lines = File.ReadAllLines(path, DetectEncoding(path));
        if (lines.Length < 2) return;

        char delim = lines[0].Contains(';') ? ';' : ',';
        var headers = Split(lines[0], delim);
        var matches = new List<MatchData>();

        for (int i = 1; i < lines.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(lines[i])) continue;
            var cols = Split(lines[i], delim);
            // A missing or non-numeric MatNo or TurNo leaves 0, which is mapped to 1 below. Such a
            // match therefore lands on mat 1, round 1.
            int.TryParse(Col(cols, headers, "MatNo"), out int m);
            int.TryParse(Col(cols, headers, "TurNo"), out int r);

            matches.Add(new MatchData
            {
                MatchNo = Col(cols, headers, "MacNo"),
                MatNo = m == 0 ? 1 : m,
                RoundNo = r == 0 ? 1 : r,
                Phase = Col(cols, headers, "Faz"),
                HomeCompetitorId = Col(cols, headers, "HomeCompetitorId"),
                AwayCompetitorId = Col(cols, headers, "AwayCompetitorId"),
                BracketId = Col(cols, headers, "BracketId")
            });
        }

        // The list is built outside the lock, so the lock is held only for the swap.
        lock (_lock) { Matches.Clear(); Matches.AddRange(matches); }
        Console.WriteLine($"[CSV] {Matches.Count} maç yüklendi: {path}");
        Changed?.Invoke();
    }

    /// <summary>
    /// Returns a new list holding only matches on this mat whose two competitor ids are both
    /// non-blank. The caller can enumerate the result freely after the lock is released.
    /// </summary>
    public List<MatchData> GetMatchesByMat(int mat)
    {
        lock (_lock)
        {
            var result = new List<MatchData>();
            foreach (var m in Matches)
            {
                if (m.MatNo == mat && m.IsComplete)
                    result.Add(m);
            }
            return result;
        }
    }

    /// <summary>
    /// Counts across all mats with the same completeness rule used by GetMatchesByMat.
    /// </summary>
    public int TotalActiveMatches()
    {
        lock (_lock)
        {
            int count = 0;
            foreach (var m in Matches)
                if (m.IsComplete) count++;
            return count;
        }
    }

    private static string[] Split(string line, char d) => line.Split(d);

    /// <summary>
    /// Header lookup is exact and case-sensitive. A missing header or a short row yields "" rather
    /// than throwing.
    /// </summary>
    private static string Col(string[] cols, string[] headers, string name)
    {
        int idx = Array.IndexOf(headers, name);
        return idx < 0 || idx >= cols.Length ? "" : cols[idx].Trim();
    }

    /// <summary>
    /// Only a UTF-8 byte order mark (EF BB BF) selects UTF-8; any other file is read as
    /// Windows-1254, falling back to UTF-8 if that code page cannot be obtained. A file shorter
    /// than 3 bytes leaves zeros in bom and takes the 1254 path.
    /// </summary>
    private static Encoding DetectEncoding(string path)
    {
        using var f = new FileStream(path, FileMode.Open, FileAccess.Read);
        byte[] bom = new byte[3];
        f.Read(bom, 0, 3);
        if (bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
            return Encoding.UTF8;
        try { return Encoding.GetEncoding("windows-1254"); }
        catch { return Encoding.UTF8; }
    }
}
