/*
 * Renders the draw of every group as one self-contained HTML page, with an inline SVG bracket for
 * each group. HtmlBracketService writes a timestamped screen copy with a group navigation bar to
 * the output folder and to TournamentExportService.BridgeDir, and can open it. BracketPdfService
 * overwrites a single print-styled kura_live.html. Both call BracketHtml.Build. Build sorts groups
 * by court and first match number, takes slot and line positions from BracketLayoutEngine, and
 * writes each match's elements in the fixed order that KuraHtmlParser reads back.
 */
using System.Diagnostics;
using System.Text;
using RensaBex.Lang;
using RensaBex.Models;

namespace RensaBex.Services;

/// <summary>The HTML bracket of every group (kura_*.html).</summary>
public static class HtmlBracketService
{
    /// <summary>
    /// Writes one kura_yyyyMMdd_HHmmss.html with every group's bracket into outputDir, a copy into the
    /// folder the Bridge watches (TournamentExportService.BridgeDir, its kura.html.dir default, where
    /// KuraHtmlParser takes the newest kura_*.html), and opens it when asked. Returns the path in outputDir.
    /// </summary>
    public static string SaveAndOpenAll(TournamentState state, bool demo, string outputDir, string name,
        string date, string logo, bool openBrowser)
    {
        Directory.CreateDirectory(outputDir);
        // The name has one-second resolution, so two exports in the same second share a name and
        // the later one replaces the earlier.
        var file = $"kura_{DateTime.Now:yyyyMMdd_HHmmss}.html";
        var path = Path.Combine(outputDir, file);
        var html = BracketHtml.Build(state, demo, name, date, logo, print: false);
        // UTF8Encoding(false) writes no byte-order mark; the meta charset tag in the page declares
        // UTF-8.
        File.WriteAllText(path, html, new UTF8Encoding(false));
        // Bridge klasörüne de kopya (aynı klasörse tek dosya)
        var bridge = Path.Combine(TournamentExportService.BridgeDir, file);
        // Full paths are compared ordinally. When outputDir already is the Bridge folder, the
        // second write is skipped.
        if (!string.Equals(Path.GetFullPath(bridge), Path.GetFullPath(path), StringComparison.Ordinal))
        {
            Directory.CreateDirectory(TournamentExportService.BridgeDir);
            File.WriteAllText(bridge, html, new UTF8Encoding(false));
        }
        if (openBrowser)
        {
            // Açıcı yoksa (xdg-open eksik) dosya yine yazılmış olur
            try { Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true }); }
            catch (Exception ex) { Console.WriteLine("[HTML] Açılamadı: " + ex.Message); }
        }
        // The result is always the outputDir path, even when a Bridge copy was also written.
        return path;
    }
}

/// <summary>The printable draw of all groups with current results (kura_live.html).</summary>
public static class BracketPdfService
{
    /// <summary>Writes kura_live.html (one print page per group) into outputDir and returns its path.</summary>
    public static string ExportAll(TournamentState state, bool demo, string outputDir, string name,
        string date, string logo)
    {
        Directory.CreateDirectory(outputDir);
        // The name is fixed, so each export replaces the previous printable page.
        var path = Path.Combine(outputDir, "kura_live.html");
        File.WriteAllText(path, BracketHtml.Build(state, demo, name, date, logo, print: true), new UTF8Encoding(false));
        return path;
    }
}

/// <summary>
/// The bracket page both exports share. Every real match is drawn as one run of SVG elements in the
/// order the Bridge's KuraHtmlParser reads: the B card, the blue name, the R card, the red name, the
/// match code; a side not known yet is "Galip NNNN". Byes have no cards, so no match is read from them.
/// </summary>
internal static class BracketHtml
{
    /// <summary>
    /// Pad is the left, right and bottom margin inside the SVG. Top leaves room above the first row
    /// for match codes drawn at y - 3.
    /// </summary>
    private const double Pad = 10, Top = 20;

    /// <summary>
    /// '&amp;' is replaced first so the entities added by later replacements are not escaped again.
    /// Quotes are escaped because attribute values use both quote kinds.
    /// </summary>
    private static string H(string? s) => (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;")
        .Replace(">", "&gt;").Replace("'", "&#39;").Replace("\"", "&quot;");

    /// <summary>
    /// Invariant culture keeps '.' as the decimal sign in coordinates. It gives at most one
    /// decimal: 7.26 becomes "7.3" and 10.0 becomes "10".
    /// </summary>
    private static string F(double v) => v.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);

    public static string Build(TournamentState state, bool demo, string name, string date, string logo, bool print)
    {
        // Only the exact code "en" switches labels to English; any other language gets Turkish.
        bool en = L.Current == "en";
        // Groups are sorted by court, then by lowest match number. A group with no numbered node
        // gets int.MaxValue and goes last on its court.
        var groups = state.Groups.Values
            .OrderBy(g => g.CourtNo)
            .ThenBy(g => g.Nodes.Where(n => n.MatchNo > 0).Select(n => n.MatchNo).DefaultIfEmpty(int.MaxValue).Min())
            .ToList();
        var sb = new StringBuilder();
        // The $$ raw string keeps the single braces of the CSS literal; only {{...}} parts are
        // interpolated.
        sb.Append($$"""
            <!DOCTYPE html>
            <html><head><meta charset="utf-8"><title>{{H(name)}} — {{(en ? "Draw" : "Kura")}}</title>
            <style>
            body{font-family:Arial,sans-serif;margin:0;background:#f4f5f8;color:#111}
            .hdr{display:flex;align-items:center;gap:16px;padding:12px 20px;background:#1a1a27;color:#fff}
            .hdr h1{margin:0;font-size:22px}.hdr .d{color:#aab;font-size:14px}
            .logo{width:64px;height:64px;object-fit:contain;background:#fff;border-radius:6px}
            .demo{position:fixed;top:40%;left:0;right:0;text-align:center;font-size:160px;font-weight:bold;
              color:rgba(239,68,68,.15);transform:rotate(-20deg);pointer-events:none;z-index:9}
            .badge{border:2px solid #ef4444;color:#ef4444;font-weight:bold;padding:2px 8px;border-radius:4px}
            .nav{padding:8px 20px;font-size:13px}.nav a{margin-right:12px;color:#1565c0}
            .page{background:#fff;margin:14px 20px;padding:0 0 12px;border-radius:8px;box-shadow:0 1px 4px #0002;overflow-x:auto}
            .gbar{display:flex;gap:18px;padding:8px 14px;background:#263238;color:#fff;font-weight:bold;border-radius:8px 8px 0 0}
            .gbar span:nth-child(2){color:#ffd54f}
            .ph{fill:#9e9e9e;font-style:italic;font-weight:normal}
            .w{fill:#2e7d32}.l{fill:#9e9e9e;text-decoration:line-through}
            .pod{display:flex;gap:14px;padding:6px 14px;font-size:14px;align-items:center}.pod b{color:#2e7d32}
            .md{display:inline-block;width:20px;height:20px;line-height:20px;border-radius:50%;text-align:center;color:#fff;font-weight:bold;font-size:12px;margin-right:4px}
            .md1{background:#f9a825}.md2{background:#90a4ae}.md3{background:#a1887f}
            .print .page svg{max-width:100%;height:auto}
            .foot{color:#888;font-size:11px;padding:6px 20px}
            @page{size:A4 landscape;margin:10mm}
            @media print{
              body{background:#fff}.nav{display:none}
              .page{box-shadow:none;margin:0;page-break-after:always;break-after:page;overflow:visible}
              .page:last-of-type{page-break-after:auto;break-after:auto}
              .page svg{width:100%;height:auto;max-height:170mm}
              .hdr,.gbar{-webkit-print-color-adjust:exact;print-color-adjust:exact}
            }
            </style></head><body{{(print ? " class='print'" : "")}}>
            """);
        sb.Append('\n');
        // The watermark is fixed and ignores the pointer, so it covers every screen without
        // blocking the links.
        if (demo) sb.Append("<div class='demo'>DEMO</div>\n");
        string Header() => $"<div class='hdr'>{Logo(logo)}<div><h1>{H(name)}</h1><div class='d'>{H(date)}</div></div>" +
                           (demo ? "<span class='badge'>DEMO</span>" : "") + "</div>\n";
        // On screen, the header and navigation appear once at the top. In print mode the header is
        // repeated inside each group page instead, so every printed page stands on its own.
        if (!print)
        {
            sb.Append(Header());
            sb.Append("<div class='nav'>");
            for (int i = 0; i < groups.Count; i++) sb.Append($"<a href='#g{i}'>{H(groups[i].GroupKey)}</a>");
            sb.Append("</div>\n");
        }
        for (int i = 0; i < groups.Count; i++)
        {
            var g = groups[i];
            // Only real, numbered nodes are counted for the group bar. With none, the first match
            // number shows as "-".
            var real = g.Nodes.Where(n => !n.IsVirtual && n.MatchNo > 0).ToList();
            sb.Append($"<div class='page' id='g{i}'>\n");
            if (print) sb.Append(Header());
            sb.Append($"<div class='gbar'><span>{H(g.GroupKey)}</span><span>Kort:{g.CourtNo}  Maç:" +
                      $"{(real.Count > 0 ? real.Min(n => n.MatchNo).ToString() : "-")}</span>" +
                      $"<span>{real.Count} {(en ? "matches" : "maç")}</span></div>\n");
            sb.Append(Svg(g, en));
            sb.Append(Podium(g));
            sb.Append("</div>\n");
        }
        sb.Append($"<p class='foot'>RensaBex © 2026 — {DateTime.Now:dd.MM.yyyy HH:mm}{(demo ? "  •  DEMO" : "")}</p>\n");
        sb.Append("</body></html>\n");
        return sb.ToString();
    }

    /// <summary>The logo as a data URI when the file exists, else a blank placeholder.</summary>
    private static string Logo(string logo)
    {
        // The logo is embedded as base64, so copies in other folders still show it. Unknown
        // extensions are labelled image/png.
        if (string.IsNullOrWhiteSpace(logo) || !File.Exists(logo)) return "<div class='logo'></div>";
        var mime = Path.GetExtension(logo).ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => "image/jpeg",
            ".gif" => "image/gif",
            ".svg" => "image/svg+xml",
            ".webp" => "image/webp",
            ".bmp" => "image/bmp",
            _ => "image/png",
        };
        return $"<img class='logo' src='data:{mime};base64,{Convert.ToBase64String(File.ReadAllBytes(logo))}'>";
    }

    private static string Podium(TGroup g)
    {
        // Without a champion there is no podium row. Second place and third places appear only
        // when their names are non-empty.
        if (string.IsNullOrEmpty(g.First)) return "";
        var sb = new StringBuilder("<div class='pod'>");
        sb.Append($"<span><i class='md md1'>1</i><b>{H(g.First)}</b></span>");
        if (!string.IsNullOrEmpty(g.Second)) sb.Append($"<span><i class='md md2'>2</i>{H(g.Second)}</span>");
        foreach (var t in g.Third.Where(t => t.Length > 0)) sb.Append($"<span><i class='md md3'>3</i>{H(t)}</span>");
        return sb.Append("</div>\n").ToString();
    }

    private static string Svg(TGroup g, bool en)
    {
        // The SVG is the layout size plus margins. For example, w = 400 and h = 300 give 420 ×
        // 330, with the contents shifted by (10, 20).
        var (slots, lines, w, h) = BracketLayoutEngine.Compute(g);
        var sb = new StringBuilder();
        sb.Append($"<svg xmlns='http://www.w3.org/2000/svg' width='{F(w + 2 * Pad)}' height='{F(h + Top + Pad)}' " +
                  $"viewBox='0 0 {F(w + 2 * Pad)} {F(h + Top + Pad)}' font-family='Arial,sans-serif'>\n" +
                  $"<g transform='translate({F(Pad)},{F(Top)})'>\n");
        // Connector lines are written first, so the slot rectangles drawn later cover their ends.
        foreach (var l in lines)
            sb.Append($"<line x1='{F(l.X1)}' y1='{F(l.Y1)}' x2='{F(l.X2)}' y2='{F(l.Y2)}' stroke='#90a4ae' stroke-width='1.5'/>\n");
        foreach (var s in slots)
            sb.Append(s.Node.IsVirtual ? ByeSlot(s) : MatchSlot(g, s, en));
        sb.Append("</g></svg>\n");
        return sb.ToString();
    }

    private static string ByeSlot(BracketSlot s)
    {
        // A bye box is half the slot's height and centred in it: with H = 40 it starts 10 down and
        // is 20 tall.
        double x = s.X, y = s.Y + s.H / 4, hh = s.H / 2;
        return $"<g class='bye'><rect x='{F(x)}' y='{F(y)}' width='{F(s.W)}' height='{F(hh)}' rx='4' fill='#fafafa' " +
               $"stroke='#bdbdbd' stroke-dasharray='4 3'/>" +
               $"<text x='{F(x + 6)}' y='{F(y + 17)}' font-size='10' fill='#111' font-weight='bold'{Fit(s.Node.BlueAd, 95)}>{H(s.Node.BlueAd)}</text>" +
               $"<text x='{F(x + s.W - 5)}' y='{F(y + 17)}' font-size='8' text-anchor='end' fill='#9e9e9e'>BYE</text></g>\n";
    }

    private static string MatchSlot(TGroup g, BracketSlot s, bool en)
    {
        var nd = s.Node;
        double x = s.X, y = s.Y, rh = s.H / 2;
        // The final gets a gold, thicker border, a gold match code and a FINAL label under it.
        bool final = nd.MatchNo == g.FinalMatchNo;
        // A match's feeders are the nodes whose NextMatchNo points to it. The first feeder in node
        // order labels the blue side and the second labels the red side.
        var feeders = g.Nodes.Where(n => n.NextMatchNo == nd.MatchNo && n.MatchNo != nd.MatchNo).ToList();
        var sb = new StringBuilder($"<g class='m' data-no='{nd.MatchNo}'>");
        sb.Append($"<rect x='{F(x)}' y='{F(y)}' width='{F(s.W)}' height='{F(s.H)}' rx='4' fill='#fff' " +
                  $"stroke='{(final ? "#f9a825" : "#b0bec5")}' stroke-width='{(final ? 2 : 1)}'/>");
        sb.Append($"<line x1='{F(x)}' y1='{F(y + rh)}' x2='{F(x + s.W)}' y2='{F(y + rh)}' stroke='#e0e0e0'/>");
        for (int side = 0; side < 2; side++)
        {
            bool blue = side == 0;
            double ry = y + side * rh;
            string? ad = blue ? nd.BlueAd : nd.RedAd, kulup = blue ? nd.BlueKulup : nd.RedKulup;
            string color = blue ? "#1565c0" : "#c62828";
            // Each side starts with its B or R card, ahead of the name, matching the read order
            // that KuraHtmlParser depends on.
            sb.Append($"<rect x='{F(x + 3)}' y='{F(ry + 6.5)}' width='14' height='14' rx='2' fill='{color}'/>" +
                      $"<text x='{F(x + 10)}' y='{F(ry + 17)}' font-size='10' text-anchor='middle' font-weight='bold' fill='white'>{(blue ? "B" : "R")}</text>");
            if (string.IsNullOrEmpty(ad))
            {
                // Henüz belli olmayan taraf: besleyen maçın galibi
                var f = feeders.ElementAtOrDefault(side);
                // Uses the feeder's SiraNo when it has one, else its MatchNo: a feeder numbered
                // 1003 with no SiraNo gives "Galip 1003". With no feeder, the text is just "Galip
                // ".
                string ph = "Galip " + (f is null ? "" : string.IsNullOrEmpty(f.SiraNo) ? f.MatchNo.ToString() : f.SiraNo);
                // Mavi yer tutucu kalın biçimde yazılır (sınıfla soluk); KuraHtmlParser maviyi yalnız bu biçimde tanır
                sb.Append(blue
                    ? $"<text x='{F(x + 21)}' y='{F(ry + 17)}' font-size='10' class='ph' font-weight='bold' fill='#111'>{H(ph)}</text>"
                    : $"<text x='{F(x + 21)}' y='{F(ry + 17)}' font-size='10' fill='#9e9e9e' font-style='italic'>{H(ph)}</text>");
                continue;
            }
            // Winner and loser styles apply only to played nodes, so an unplayed match shows both
            // names plainly.
            bool won = nd.IsPlayed && nd.Winner == (blue ? "BLUE" : "RED");
            bool lost = nd.IsPlayed && !won;
            // The name sits at ry + 12 with the club below at ry + 23. Fit squeezes either one
            // when its estimated width passes the slot's text room.
            sb.Append($"<text x='{F(x + 21)}' y='{F(ry + 12)}' font-size='10'{Fit(ad, 98)}{(won ? " class='w'" : lost ? " class='l'" : "")} " +
                      $"font-weight='bold' fill='#111'>{H(ad)}</text>");
            if (!string.IsNullOrEmpty(kulup))
                sb.Append($"<text x='{F(x + 21)}' y='{F(ry + 23)}' font-size='8' fill='#757575'{Fit(kulup, 98, 4.6)}>{H(kulup)}</text>");
            if (won)
                sb.Append($"<text x='{F(x + s.W - 4)}' y='{F(ry + 17)}' font-size='12' text-anchor='end' fill='#2e7d32'>✓</text>");
        }
        // Maç kodu slotun üstünde
        sb.Append($"<text x='{F(x + s.W / 2)}' y='{F(y - 3)}' font-size='9' font-weight='bold' fill='{(final ? "#f57f17" : "#546e7a")}' " +
                  $"text-anchor='middle'>{H(string.IsNullOrEmpty(nd.SiraNo) ? nd.MatchNo.ToString() : nd.SiraNo)}</text>");
        if (final)
            sb.Append($"<text x='{F(x + s.W / 2)}' y='{F(y + s.H + 13)}' text-anchor='middle' font-size='10' font-weight='bold' " +
                      $"fill='#f57f17'>{(en ? "FINAL" : "FİNAL")}</text>");
        return sb.Append("</g>\n").ToString();
    }

    /// <summary>Squeezes a long text into the slot (textLength) instead of cutting it.</summary>
    private static string Fit(string? s, double max, double perChar = 6.2) =>
        (s ?? "").Length * perChar > max ? $" textLength='{F(max)}' lengthAdjust='spacingAndGlyphs'" : "";
}
