/*
 * Keeps weigh-in results in memory, keyed by competitor id, and mirrors them to a semicolon CSV in
 * the kura output folder. Load merges the file into memory; each Upsert replaces one entry and
 * rewrites the whole file.
 */
using System.Collections.Concurrent;
using System.Text;
using RensaBex.Bridge.Config;
using RensaBex.Bridge.Models;

namespace RensaBex.Bridge.Csv;

/// <summary>
/// Tartı sonuçlarını disk + bellekte tutar.
/// </summary>
public class WeighinStore
{
    public static readonly WeighinStore Instance = new();

    private readonly ConcurrentDictionary<string, WeighinResult> _results = new();

    private WeighinStore() { }

    /// <summary>
    /// The path is read from config on every access, so a changed kura.html.dir redirects the next
    /// Load or Save. An empty value leaves a bare file name relative to the working directory.
    /// </summary>
    public static string CsvPath =>
        Path.Combine(AppConfig.Instance.KuraHtmlDir, "weighin_results.csv");

    public void Load()
    {
        var f = CsvPath;
        if (!File.Exists(f)) return;
        foreach (var line in File.ReadAllLines(f, Encoding.UTF8))
        {
            if (string.IsNullOrWhiteSpace(line) || line.StartsWith("CompetitorId")) continue;
            var p = line.Split(';');
            // Rows with fewer than seven fields are skipped, and Room is an optional eighth field.
            // Only "EVET" counts as passed; an unparsable weight becomes 0 and an unparsable time
            // becomes the load moment.
            if (p.Length < 7) continue;
            var r = new WeighinResult
            {
                CompetitorId  = p[0].Trim(),
                FullName      = p[1].Trim(),
                WeightClass   = p[2].Trim(),
                Gender        = p[3].Trim(),
                FinalWeight   = float.TryParse(p[4].Trim(), System.Globalization.NumberStyles.Float,
                                    System.Globalization.CultureInfo.InvariantCulture, out var fw) ? fw : 0f,
                Passed        = p[5].Trim().Equals("EVET", StringComparison.OrdinalIgnoreCase),
                WeighinTime   = DateTime.TryParse(p[6].Trim(), out var t) ? t : DateTime.Now,
                Room          = p.Length > 7 ? p[7].Trim() : ""
            };
            // A later row with the same id replaces an earlier one.
            _results[r.CompetitorId] = r;
        }
    }

    public void Upsert(WeighinResult r)
    {
        _results[r.CompetitorId] = r;
        Save();
    }

    public IEnumerable<WeighinResult> GetAll() => _results.Values;

    /// <summary>
    /// null means no result is recorded, which differs from a failed weigh-in.
    /// </summary>
    public bool? GetPassed(string competitorId) =>
        _results.TryGetValue(competitorId, out var r) ? r.Passed : null;

    private void Save()
    {
        // Weights are written with one decimal in invariant culture, e.g. 68 becomes "68.0",
        // matching the invariant parse in Load.
        var sb = new StringBuilder();
        sb.AppendLine("CompetitorId;AdSoyad;Siklet;Cinsiyet;SonAgirlik;Gecti;Zaman;Oda");
        foreach (var r in _results.Values)
            sb.AppendLine(string.Join(";",
                r.CompetitorId,
                r.FullName,
                r.WeightClass,
                r.Gender,
                r.FinalWeight.ToString("F1", System.Globalization.CultureInfo.InvariantCulture),
                r.Passed ? "EVET" : "HAYIR",
                r.WeighinTime.ToString("yyyy-MM-dd HH:mm:ss"),
                r.Room));
        // Write failures are only logged; the in-memory entry set by Upsert stays updated.
        try { File.WriteAllText(CsvPath, sb.ToString(), Encoding.UTF8); }
        catch (Exception ex) { Console.WriteLine($"[WeighinStore] Kayıt hatası: {ex.Message}"); }
    }
}
