using System.Text.RegularExpressions;
using RensaBex.Bridge.Models;

namespace RensaBex.Bridge.Csv;

/// <summary>
/// Kura sonrası yayınlanan interaktif HTML raporunu parse eder.
/// Dosyalar: output/kura_*.html   (LOCALAPPDATA/RensaBex/output içinde)
///
/// HTML yapısı (her match grubu):
///   - SVG renk kartı (B mavi) + takım adı
///   - SVG renk kartı (R kırmızı) + takım adı
///   - 4-5 haneli maç kodu
///   - gbar span: "Kort:11  Maç:14" → bu maç numarasından itibaren geçerli kort
/// </summary>
public static class KuraHtmlParser
{
    /// <summary>Tüm match bloklarını tek pass ile yakala.</summary>
    private static readonly Regex MatchBlockRx = new(
        @"fill='white'>B</text>.{0,800}?(?:font-weight='bold' fill='#111'>|fill='#2e7d32'>)([^<]{1,80})</text>" +
        @".{0,400}?fill='white'>R</text>" +
        @".{0,400}?(?:font-weight='bold' fill='#111'>([^<]{1,80})|font-style='italic'>([^<]{1,40}))</text>" +
        @"(?:(?!fill='white'>B</text>).){0,600}?text-anchor='middle'>(\d{4,5})</text>",
        RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>Kort bilgisini al: "Kort:11" formatı</summary>
    private static readonly Regex GbarRx = new(
        @"gbar'><span>([^<]+)</span><span>Kort:\s*(\d+)[^<]*?Ma[^<]*?:\s*(\d+)",
        RegexOptions.Compiled);

    // ─── Public API ───────────────────────────────────────────────

    /// <summary>
    /// HTML dosyasını parse eder ve match listesi döndürür.
    /// Dosya yoksa veya okuma hatası olursa boş liste döndürür.
    /// </summary>
    public static List<MatchData> Parse(string htmlPath, IReadOnlyDictionary<string, CompetitorData> competitors)
    {
        // A missing file yields an empty list rather than an exception, so callers can poll before
        // the draw is published.
        if (!File.Exists(htmlPath))
            return new List<MatchData>();

        string html;
        try { html = File.ReadAllText(htmlPath, System.Text.Encoding.UTF8); }
        catch { return new List<MatchData>(); }

        var nameMap = BuildNameMap(competitors);

        // Kort bilgisi: başlangıç maç no → (kort no, etiket)
        var kortSegments = new SortedDictionary<int, (int Kort, string BracketLabel)>();
        // Each gbar header marks the match number from which a court applies; a later header with
        // the same start number replaces the earlier one.
        foreach (Match m2 in GbarRx.Matches(html))
        {
            var label = m2.Groups[1].Value.Trim();
            if (!int.TryParse(m2.Groups[2].Value, out int kort)) continue;
            if (!int.TryParse(m2.Groups[3].Value, out int start)) continue;
            kortSegments[start] = (kort, label);
        }

        var result = new List<MatchData>();

        // Each block pairs a blue name, a red name (bold card text or italic plain text) and a 4
        // to 5 digit code; the code part may not cross into the next blue card, so one block never
        // takes the code of the following match.
        foreach (Match m in MatchBlockRx.Matches(html))
        {
            string blue   = m.Groups[1].Value.Trim();
            string redSvg = m.Groups[2].Value.Trim(); // kart varsa
            string redTxt = m.Groups[3].Value.Trim(); // yalnız isim varsa
            // Red comes from group 2 when a card is drawn, otherwise from the italic text in group
            // 3; only one of the two is filled.
            string red    = string.IsNullOrEmpty(redSvg) ? redTxt : redSvg;
            string codeStr = m.Groups[4].Value;

            if (!int.TryParse(codeStr, out int matchNo)) continue;
            // Blocks whose side is empty, "Free draw" or starts with "Galip" are skipped, so no
            // match is emitted against a placeholder.
            if (IsBye(blue) || IsBye(red)) continue;

            // Default mat is taken from the thousands digit, e.g. code 3014 gives mat 3; a court
            // segment below overrides it.
            int matNo = matchNo / 1000;

            // Kort segmentinden bracket etiketi
            string bracketLabel = "";
            int segmentStart = 0;
            // Picks the segment with the largest start not above this match, e.g. starts 1 and 14
            // with match 20 give the segment at 14. A segment starting at 0 is never chosen,
            // because segmentStart starts at 0.
            foreach (var kv in kortSegments)
                if (kv.Key <= matchNo && kv.Key > segmentStart)
                {
                    segmentStart      = kv.Key;
                    matNo             = kv.Value.Kort;
                    bracketLabel      = kv.Value.BracketLabel;
                }

            var home = Lookup(blue, nameMap);
            var away = Lookup(red, nameMap);
            // Without a segment label the bracket key is the first digit of the code, e.g. "3014"
            // gives "3".
            string bracketKey = string.IsNullOrEmpty(bracketLabel) ? matchNo.ToString().Substring(0, 1) : Slugify(bracketLabel);

            result.Add(new MatchData
            {
                MatchNo           = codeStr,
                MatNo             = matNo,
                RoundNo           = 1,
                Phase             = "QF",
                HomeCompetitorId  = home,
                AwayCompetitorId  = away,
                BracketId         = bracketKey,
            });
        }

        Console.WriteLine($"[HTML] {result.Count} maç parse edildi: {Path.GetFileName(htmlPath)}");
        return result;
    }

    /// <summary>
    /// output klasöründeki en son oluşturulan kura HTML'ini bulur.
    /// </summary>
    public static string? FindLatestKura(string outputDir)
    {
        if (!Directory.Exists(outputDir)) return null;

        string? best = null;
        DateTime bestTime = DateTime.MinValue;

        // Picks the newest by last write time; on equal times the first file listed wins.
        foreach (var f in Directory.GetFiles(outputDir, "kura_*.html"))
        {
            var t = File.GetLastWriteTime(f);
            if (t > bestTime) { bestTime = t; best = f; }
        }
        return best;
    }

    // ─── Private ──────────────────────────────────────────────────

    private static bool IsBye(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) return true;
        var n = name.Trim();
        return n.Equals("Free draw", StringComparison.OrdinalIgnoreCase) ||
               n.StartsWith("Galip", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Tam ad (büyük/küçük) → CompetitorId map'i oluştur.</summary>
    private static Dictionary<string, string> BuildNameMap(IReadOnlyDictionary<string, CompetitorData> competitors)
    {
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var c in competitors.Values)
        {
            var key = NormName(c.FullName);
            // On duplicate full names the first competitor keeps the key; later ones are reachable
            // only through partial matching.
            if (!string.IsNullOrEmpty(key) && !map.ContainsKey(key))
                map[key] = c.Id;
        }
        return map;
    }

    private static string Lookup(string name, Dictionary<string, string> map)
    {
        var key = NormName(name);
        // An exact match is tried first; the partial pass below returns the first key in
        // dictionary order, so a short name such as "Ali" can match a longer, different
        // competitor.
        if (map.TryGetValue(key, out var id)) return id;

        // Kısmi eşleşme: birbirini içeren ilk anahtar
        foreach (var kv in map)
            if (kv.Key.Contains(key, StringComparison.OrdinalIgnoreCase) ||
                key.Contains(kv.Key, StringComparison.OrdinalIgnoreCase))
                return kv.Value;

        // An unmatched name is returned as the id itself, so ids downstream may be raw names.
        return name; // fallback: ismi dön
    }

    /// <summary>
    /// Collapses runs of whitespace so "AHMET  YILMAZ" and "AHMET YILMAZ" map to the same key.
    /// </summary>
    private static string NormName(string s) =>
        Regex.Replace(s.Trim(), @"\s+", " ");

    /// <summary>
    /// Non-ASCII letters count as separators, e.g. "Yarı Final" becomes "yar-final".
    /// </summary>
    private static string Slugify(string s) =>
        Regex.Replace(s.ToLowerInvariant().Trim(), @"[^a-z0-9]+", "-");
}
