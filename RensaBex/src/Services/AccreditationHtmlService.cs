using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using RensaBex.Models;

namespace RensaBex.Services;

/// <summary>
/// Accreditation cards as an HTML page (Belgeler/RensaBex), opened with the desktop's default
/// program: one card per person, in the card size and page layout the accreditation page offers.
/// </summary>
public static class AccreditationHtmlService
{
    // Çıktı klasörü (ana pencereninki)
    private static readonly string OutputDir =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "RensaBex");

    // A4 dikey, 8 mm kenar boşluğu: kullanılabilir alan ve kartlar arası boşluk (cm)
    private const double A4W = 21.0 - 1.6, A4H = 29.7 - 1.6, Bosluk = 0.3;

    /// <summary>Standard card: the designer's default layout, with the chosen background and size.</summary>
    public static string SaveAndOpen(List<AccredPerson> persons, string name, string date, string logoSol,
        string logoOrta, string logoSag, string bg, string kartBoyut, string sayfaDuzeni)
    {
        var (w, h) = ParseBoyut(kartBoyut);
        var d = new CardDesign { Genislik = w, Yukseklik = h, BgSecim = bg };
        return SaveAndOpenWithDesign(persons, name, date, logoSol, logoOrta, logoSag, d, sayfaDuzeni);
    }

    public static string SaveAndOpenWithDesign(List<AccredPerson> persons, string name, string date,
        string logoSol, string logoOrta, string logoSag, CardDesign design, string sayfaDuzeni) =>
        Write($"akreditasyon_{DateTime.Now:yyyyMMdd_HHmmss}.html",
              BuildHtml(persons, name, date, logoSol, logoOrta, logoSag, design, sayfaDuzeni));

    /// <summary>One sample card on a page of its own size.</summary>
    public static string PreviewWithDesign(CardDesign design, string name, string date, string logoSol,
        string logoOrta, string logoSag)
    {
        var ornek = new AccredPerson
        {
            AdSoyad = "Ahmet Yılmaz", Kulup = "Örnek Spor Kulübü", Kategori = "Yıldızlar Erkekler",
            Siklet = "45", Cinsiyet = "E", Tip = CardType.Sporcu,
        };
        return Write("akreditasyon_onizleme.html",
            BuildHtml(new List<AccredPerson> { ornek }, name, date, logoSol, logoOrta, logoSag, design,
                      "Doğrudan baskı (1 kart/sayfa)"));
    }

    // ── Yardımcılar ───────────────────────────────────────────

    private static string Write(string fileName, string html)
    {
        Directory.CreateDirectory(OutputDir);
        var path = Path.Combine(OutputDir, fileName);
        File.WriteAllText(path, html, Encoding.UTF8);
        // The page is saved either way; a desktop without an opener just leaves it in the folder.
        try { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); }
        catch { }
        return path;
    }

    /// <summary>"Standart (11×15 cm)" → (11, 15); anything unreadable gives the standard size.</summary>
    private static (double w, double h) ParseBoyut(string s)
    {
        var m = Regex.Match(s ?? "", @"(\d+(?:[.,]\d+)?)\s*[×x]\s*(\d+(?:[.,]\d+)?)");
        if (!m.Success) return (11, 15);
        double P(string v) => double.Parse(v.Replace(',', '.'), CultureInfo.InvariantCulture);
        return (P(m.Groups[1].Value), P(m.Groups[2].Value));
    }

    /// <summary>"A4'e 6 kart (3 sütun)" → 6 a page in 3 columns; "Doğrudan baskı (1 kart/sayfa)" → 1, 1.</summary>
    private static (int perPage, int cols) ParseDuzen(string s)
    {
        var n = Regex.Match(s ?? "", @"(\d+)\s*kart");
        var c = Regex.Match(s ?? "", @"(\d+)\s*sütun");
        int perPage = n.Success ? Math.Max(1, int.Parse(n.Groups[1].Value)) : 1;
        return (perPage, c.Success ? Math.Max(1, int.Parse(c.Groups[1].Value)) : 1);
    }

    private static string F(double v) => v.ToString("0.###", CultureInfo.InvariantCulture);
    private static string Enc(string s) => WebUtility.HtmlEncode(s ?? "");

    /// <summary>A file URL for an existing image, or null: missing art is a blank placeholder.</summary>
    private static string? ImgUrl(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return null;
        try { return File.Exists(path) ? new Uri(Path.GetFullPath(path)).AbsoluteUri : null; }
        catch { return null; }
    }

    private static string BgCss(string bg) => bg switch
    {
        "bg_white"  => "#ffffff",
        "bg_grunge" => "radial-gradient(circle at 30% 20%, rgba(255,255,255,.10) 0 1px, transparent 2px) 0 0/9px 9px, " +
                       "repeating-linear-gradient(115deg, rgba(255,255,255,.05) 0 2px, transparent 2px 7px), " +
                       "linear-gradient(160deg, #4a4a4a 0%, #222 60%, #0d0d0d 100%)",
        var s when s.StartsWith("bg_") => "linear-gradient(160deg, #6a3fd0 0%, #4823A0 55%, #24105a 100%)",
        var s => ImgUrl(s) is { } url ? $"url('{url}') center/cover no-repeat" : "#ffffff",
    };

    /// <summary>Dark text on a light header colour, white on a dark one (#rgb or #rrggbb; others count as light).</summary>
    private static string YaziRengi(string renk)
    {
        var h = (renk ?? "").Trim().TrimStart('#');
        if (h.Length == 3) h = string.Concat(h.Select(c => $"{c}{c}"));
        if (h.Length != 6 || !int.TryParse(h, NumberStyles.HexNumber, null, out var v)) return "#111";
        double lum = (0.299 * (v >> 16) + 0.587 * ((v >> 8) & 0xFF) + 0.114 * (v & 0xFF)) / 255;
        return lum < 0.5 ? "#fff" : "#111";
    }

    private static string BadgeRenk(CardType t) => t switch
    {
        CardType.Antrenor => "#1565c0",
        CardType.Hakem    => "#c62828",
        CardType.Yetkili  => "#ef6c00",
        _                 => "#5B2DBE",
    };

    private static string BuildHtml(List<AccredPerson> persons, string name, string date, string logoSol,
        string logoOrta, string logoSag, CardDesign d, string sayfaDuzeni)
    {
        var (perPage, cols) = ParseDuzen(sayfaDuzeni);
        bool direct = perPage == 1;
        cols = Math.Min(cols, perPage);
        int rows = (perPage + cols - 1) / cols;
        double cellW = direct ? d.Genislik : (A4W - (cols - 1) * Bosluk) / cols;
        double cellH = direct ? d.Yukseklik : (A4H - (rows - 1) * Bosluk) / rows;
        double scale = Math.Min(1.0, Math.Min(cellW / d.Genislik, cellH / d.Yukseklik));
        bool yatay = d.Genislik > d.Yukseklik;

        var sb = new StringBuilder();
        sb.Append("<!DOCTYPE html><html lang=\"tr\"><head><meta charset=\"utf-8\"><title>Akreditasyon Kartları</title><style>\n");
        sb.Append(direct
            ? $"@page {{ size:{F(d.Genislik)}cm {F(d.Yukseklik)}cm; margin:0; }}\n"
            : "@page { size:A4 portrait; margin:8mm; }\n");
        sb.Append("* { box-sizing:border-box; margin:0; padding:0; }\n");
        sb.Append("body { background:#8a8a95; font-family:'Segoe UI',Arial,sans-serif; color:#111; -webkit-print-color-adjust:exact; print-color-adjust:exact; }\n");
        sb.Append(direct
            ? $".page {{ width:{F(d.Genislik)}cm; height:{F(d.Yukseklik)}cm; margin:12px auto; page-break-after:always; }}\n"
            : $".page {{ width:21cm; height:29.7cm; padding:8mm; margin:12px auto; background:#fff; display:grid; " +
              $"grid-template-columns:repeat({cols}, {F(d.Genislik * scale)}cm); grid-auto-rows:{F(d.Yukseklik * scale)}cm; gap:{F(Bosluk)}cm; " +
              "justify-content:center; align-content:start; justify-items:center; page-break-after:always; }\n");
        sb.Append(".page:last-child { page-break-after:auto; }\n");
        sb.Append($".card {{ width:{F(d.Genislik)}cm; height:{F(d.Yukseklik)}cm; zoom:{F(scale)}; position:relative; overflow:hidden; " +
                  $"display:flex; flex-direction:column; background:{BgCss(d.BgSecim)}; outline:1px dashed #bbb; }}\n");
        sb.Append($".hdr {{ background:{d.HeaderBgRenk}; border-bottom:3px solid {d.HeaderCizgiRenk}; color:{YaziRengi(d.HeaderBgRenk)}; padding:.2cm .3cm; text-align:center; }}\n");
        sb.Append(".logos { display:flex; justify-content:space-between; align-items:center; height:1.3cm; }\n");
        sb.Append(".logo { width:1.6cm; height:1.3cm; object-fit:contain; }\n");
        sb.Append(".tname { font-size:11px; font-weight:800; text-transform:uppercase; margin-top:3px; }\n");
        sb.Append(".tdate { font-size:9px; opacity:.75; }\n");
        sb.Append($".body {{ flex:1; margin:.3cm; padding:.3cm; background:{d.IcerikBgRenk}; border-radius:6px; display:flex; position:relative; " +
                  $"flex-direction:{(yatay ? "row" : "column")}; align-items:center; justify-content:center; gap:.25cm; overflow:hidden; }}\n");
        sb.Append($".photo {{ width:{F(d.FotoGenislik)}cm; height:{F(d.FotoYukseklik)}cm; flex:none; border:2px solid {d.FotoBorderRenk}; object-fit:cover; background:#e9e9ee; }}\n");
        sb.Append(".txt { flex:1; display:flex; flex-direction:column; align-items:center; gap:.12cm; text-align:center; min-width:0; }\n");
        sb.Append($".name {{ font-size:{d.IsimFontBoyut}px; color:{d.IsimRenk}; font-weight:800; text-transform:uppercase; line-height:1.15; }}\n");
        sb.Append($".sep {{ width:80%; border-top:2px solid {d.AyracRenk}; }}\n");
        sb.Append($".club {{ font-size:{d.KulupFontBoyut}px; font-weight:600; color:#333; }}\n");
        sb.Append(".info { font-size:9px; color:#444; line-height:1.4; }\n");
        sb.Append(".badge { color:#fff; font-size:12px; font-weight:800; letter-spacing:1px; padding:3px 14px; border-radius:4px; }\n");
        sb.Append(".qr { position:absolute; right:.25cm; bottom:.25cm; width:1.4cm; height:1.4cm; background:#fff; border:1px dashed #999; }\n");
        sb.Append($".ftr {{ background:{d.FooterBgRenk}; color:#fff; font-size:9px; font-weight:700; letter-spacing:1px; padding:.15cm .3cm; display:flex; justify-content:space-between; }}\n");
        sb.Append("@media print { body { background:none; } .page { margin:0; } .card { outline:none; } }\n");
        sb.Append("</style></head><body>\n");

        string Logo(string p) => ImgUrl(p) is { } u ? $"<img class='logo' src='{u}'>" : "<div class='logo'></div>";

        for (int i = 0; i < persons.Count; i++)
        {
            if (i % perPage == 0)
            {
                if (i > 0) sb.Append("</div>\n");
                sb.Append("<div class='page'>");
            }
            var p = persons[i];
            sb.Append("<div class='card'>");
            if (d.HeaderGoster)
            {
                sb.Append($"<div class='hdr'><div class='logos'>{Logo(logoSol)}{Logo(logoOrta)}{Logo(logoSag)}</div>");
                if (d.TurnuvaAdiGoster) sb.Append($"<div class='tname'>{Enc(name)}</div>");
                if (d.TarihGoster)      sb.Append($"<div class='tdate'>{Enc(date)}</div>");
                sb.Append("</div>");
            }
            sb.Append("<div class='body'>");
            if (d.FotoGoster)
                sb.Append(ImgUrl(p.FotoPath) is { } foto ? $"<img class='photo' src='{foto}'>" : "<div class='photo'></div>");
            sb.Append("<div class='txt'>");
            if (d.IsimGoster)  sb.Append($"<div class='name'>{Enc(p.AdSoyad)}</div><div class='sep'></div>");
            if (d.KulupGoster) sb.Append($"<div class='club'>{Enc(p.Kulup)}</div>");
            if (d.BilgiGoster)
            {
                var katKg = string.Join(" · ", new[] { p.Kategori, string.IsNullOrEmpty(p.Siklet) ? "" : p.Siklet + " kg" }
                                                 .Where(x => !string.IsNullOrWhiteSpace(x)));
                sb.Append("<div class='info'>");
                if (katKg != "")         sb.Append($"<div>{Enc(katKg)}</div>");
                if (p.Pozisyon != "")    sb.Append($"<div>{Enc(p.Pozisyon)}</div>");
                sb.Append("</div>");
            }
            if (d.BadgeGoster) sb.Append($"<div class='badge' style='background:{BadgeRenk(p.Tip)}'>{Enc(AccredPerson.TipAdi(p.Tip))}</div>");
            sb.Append("</div>");
            // The QR block is a blank square in the content's corner: nothing says what it encodes.
            if (d.QrGoster)    sb.Append("<div class='qr'></div>");
            sb.Append("</div>");
            if (d.FooterGoster)
                sb.Append($"<div class='ftr'><span>{(d.FooterLogoGoster ? "RensaBex" : "")}</span><span>AKREDİTASYON</span></div>");
            sb.Append("</div>");
        }
        if (persons.Count > 0) sb.Append("</div>\n");
        sb.Append("</body></html>");
        return sb.ToString();
    }
}
