/*
 * Turns the semicolon-separated match order written after the draw into MatchData rows. It skips
 * the header and any row with a blank or winner placeholder on either side. Competitor names
 * resolve to ids through a case-insensitive name map with a substring fallback. The fifth column
 * is slugified into the bracket id, and phase codes are normalised. A missing, unreadable or
 * header-only file yields an empty list.
 */
using System.Text;
using RensaBex.Bridge.Models;

namespace RensaBex.Bridge.Csv;

/// <summary>
/// Kura sonrası match_order.csv'yi parse eder.
/// Encoding: UTF-8 | Separator: ";"
/// Kolonlar: MAC_NO;MAT_NO;TUR_NO;FAZ;ROUND;HOME;AWAY;is_manuel
/// 5. kolon BracketId olarak kullanılır; HOME ve AWAY boş olan satırlar atlanır.
/// İsim eşleştirmesi için competitors dictionary lookup yapılır.
/// </summary>
public static class MatchOrderCsvParser
{
    public static List<MatchData> Parse(string csvPath, IReadOnlyDictionary<string, CompetitorData> competitors)
    {
        if (!File.Exists(csvPath))
            return new List<MatchData>();

        string[] lines;
        // Any read error is swallowed and returned as an empty list, indistinguishable from a
        // missing file.
        try { lines = File.ReadAllLines(csvPath, Encoding.UTF8); }
        catch { return new List<MatchData>(); }

        if (lines.Length < 2)
            return new List<MatchData>();

        // Tam ad → CompetitorId map oluştur
        var nameMap = BuildNameMap(competitors);

        var result = new List<MatchData>();

        // Skip header
        for (int i = 1; i < lines.Length; i++)
        {
            var line = lines[i];
            if (string.IsNullOrWhiteSpace(line)) continue;

            // This is a plain split with no quote handling; extra columns such as is_manuel are
            // ignored.
            var parts = line.Split(';');
            // MAC_NO;MAT_NO;TUR_NO;FAZ;ROUND;HOME;AWAY;is_manuel  (8 alan)
            if (parts.Length < 7) continue;

            var macNo    = parts[0].Trim();
            var matNoStr = parts[1].Trim();
            var turNoStr = parts[2].Trim();
            var faz      = parts[3].Trim();
            var bracket  = parts[4].Trim();
            var home     = parts[5].Trim();
            var away     = parts[6].Trim();

            // HOME ve AWAY boş → atla
            if (string.IsNullOrEmpty(home) && string.IsNullOrEmpty(away)) continue;

            // Galip (bye) satırları → atla
            if (IsWinner(home) || IsWinner(away)) continue;

            // A failed parse leaves 0. A MAT_NO of 0 or an invalid one becomes mat 1. TUR_NO is
            // zero-based, so 0 or an invalid value gives RoundNo 1, and 2 gives 3.
            int.TryParse(matNoStr, out int matNo);
            int.TryParse(turNoStr, out int turNo);

            // Unresolved names come back unchanged, so these ids may be raw names.
            var homeId = Lookup(home, nameMap);
            var awayId = Lookup(away, nameMap);

            result.Add(new MatchData
            {
                MatchNo           = macNo,
                MatNo             = matNo == 0 ? 1 : matNo,
                RoundNo           = turNo + 1,
                Phase             = MapPhase(faz, turNo),
                HomeCompetitorId  = homeId,
                AwayCompetitorId  = awayId,
                BracketId         = Slugify(bracket),
            });
        }

        Console.WriteLine($"[CSV] match_order: {result.Count} maç yüklendi");
        return result;
    }

    /// <summary>match_order.csv yolunu döner (output dir içinde).</summary>
    public static string FilePath(string outputDir) =>
        Path.Combine(outputDir, "match_order.csv");

    /// <summary>Galip (bye) satırı kontrolü — team adı boş ya da "Galip..." veya "Winner..." ile başlar.</summary>
    private static bool IsWinner(string name) =>
        string.IsNullOrWhiteSpace(name) ||
        name.StartsWith("Galip", StringComparison.OrdinalIgnoreCase) ||
        name.StartsWith("Winner", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The phase is chosen from the FAZ text alone, case-insensitively: "bronze" gives BRZ, and any
    /// unlisted code, empty included, gives QF.
    /// </summary>
    private static string MapPhase(string faz, int round) =>
        faz.ToUpperInvariant() switch
        {
            "F"     => "F",
            "SF"    => "SF",
            "QF"    => "QF",
            "BRZ"   => "BRZ",
            "BRONZE"=> "BRZ",
            "R16"   => "R16",
            "R32"   => "R32",
            "R64"   => "R64",
            "R128"  => "R128",
            "R256"  => "R256",
            _       => "QF",
        };

    /// <summary>Tam ad (büyük/küçük) → CompetitorId map'i oluştur.</summary>
    private static Dictionary<string, string> BuildNameMap(IReadOnlyDictionary<string, CompetitorData> competitors)
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var c in competitors.Values)
        {
            var key = Norm(c.FullName);
            // Empty names are skipped, and for duplicate normalised names the first competitor
            // keeps the entry.
            if (!string.IsNullOrEmpty(key) && !map.ContainsKey(key))
                map[key] = c.Id;
        }
        return map;
    }

    /// <summary>İsimden CompetitorId bul; partial match fallback. Bulunamazsa name'i dön.</summary>
    private static string Lookup(string name, Dictionary<string, string> map)
    {
        if (string.IsNullOrWhiteSpace(name)) return name;
        var key = Norm(name);
        if (map.TryGetValue(key, out var id)) return id;

        // The fallback returns the first key in enumeration order that contains the name or is
        // contained by it, e.g. "AHMET" reaching "AHMET YILMAZ".
        foreach (var kv in map)
            if (kv.Key.Contains(key, StringComparison.OrdinalIgnoreCase) ||
                key.Contains(kv.Key, StringComparison.OrdinalIgnoreCase))
                return kv.Value;

        return name; // fallback: ismi aynı bırak
    }

    /// <summary>
    /// Trims and collapses whitespace runs: "AHMET  YILMAZ " becomes "AHMET YILMAZ".
    /// </summary>
    private static string Norm(string s) =>
        System.Text.RegularExpressions.Regex.Replace(s.Trim(), @"\s+", " ");

    /// <summary>
    /// Every run of characters outside a-z and 0-9 becomes one hyphen, so "Erkek Gençler -68" gives
    /// "erkek-gen-ler-68".
    /// </summary>
    private static string Slugify(string s) =>
        System.Text.RegularExpressions.Regex.Replace(s.ToLowerInvariant().Trim(), @"[^a-z0-9]+", "-");
}
