using PdfSharp.Pdf.IO;
using RensaBex.Bridge.Csv;
using RensaBex.Bridge.Models;
using RensaBex.Models;
using RensaBex.Services;

namespace RensaBex.Tests;

/// <summary>The bracket HTML the Bridge reads, the printable draw and the accreditation PDF.</summary>
public class ExportTests
{
    /// <summary>
    /// Group keys, also used as keys of the court map.
    /// </summary>
    private const string A = "E | Yıldız | -45", B = "K | Genç | -49";

    private static List<Athlete> People(string kat, params string[] names) => names.Select((n, i) => new Athlete
        { AdSoyad = n, Kulup = "Kulüp " + i, Kategori = kat, Siklet = "-45", Cinsiyet = "E" }).ToList();

    /// <summary>Group A: 6 athletes on court 1 (two byes); group B: 3 athletes on court 2 (one bye).</summary>
    private static TournamentState State() => TournamentBuilder.Build(new()
    {
        [A] = DrawService.MakeRandomDraw(People("Yıldız", "AHMET YILMAZ", "MEHMET ÖZTÜRK", "ALİ KAYA",
            "OĞUZHAN MEHMETOĞLU YILDIRIM", "İBRAHİM DOĞAN", "CAN ERDOĞAN"), 5),
        [B] = DrawService.MakeRandomDraw(People("Genç", "AYŞE DEMİR", "FATMA KOÇ", "ZEYNEP ARSLAN"), 2),
    }, new() { [A] = 1, [B] = 2 });

    private static string TempDir() => Directory.CreateTempSubdirectory("rbx-export").FullName;

    [Fact]
    public void Bracket_html_gives_the_bridge_every_match_with_both_names_its_code_and_court()
    {
        var st = State();
        var a = st.Groups[A];
        // Red wins a first-round match: the winner is carried into round 1 opposite a bye's athlete
        TournamentBuilder.SetWinner(a, a.Nodes.First(n => n.Round == 0 && !n.IsVirtual).MatchNo, blueWins: false);

        // The logo path does not exist, so the page carries an empty logo div. openBrowser false
        // keeps the test headless.
        var path = HtmlBracketService.SaveAndOpenAll(st, true, TempDir(), "Kupa", "01.01.2026", "/yok/logo.png", openBrowser: false);

        var expected = st.Groups.Values.SelectMany(g => g.Nodes
                .Where(n => !n.IsVirtual && !string.IsNullOrEmpty(n.BlueAd) && !string.IsNullOrEmpty(n.RedAd))
                .Select(n => $"{n.SiraNo}|{g.CourtNo}|{n.BlueAd}|{n.RedAd}")).Order().ToList();
        // With an empty competitor list, the home and away ids must equal the names for this
        // comparison to hold.
        var parsed = KuraHtmlParser.Parse(path, new Dictionary<string, CompetitorData>())
            .Select(m => $"{m.MatchNo}|{m.MatNo}|{m.HomeCompetitorId}|{m.AwayCompetitorId}").Order().ToList();
        Assert.Equal(expected, parsed);
        // The round-1 match completed by the red win must be exported with court 1.
        Assert.Contains(a.Nodes, n => n.Round == 1 && expected.Contains($"{n.SiraNo}|1|{n.BlueAd}|{n.RedAd}"));

        // The Bridge finds the same draw in its default kura.html.dir
        Assert.Equal(Path.GetFileName(path), Path.GetFileName(KuraHtmlParser.FindLatestKura(TournamentExportService.BridgeDir)));
        var html = File.ReadAllText(path);
        Assert.Matches(@"^kura_\d{8}_\d{6}\.html$", Path.GetFileName(path));
        // Passing true here yields the demo class. The printable draw below passes false and has
        // none.
        Assert.Contains("class='demo'", html);
        Assert.Contains("<div class='logo'></div>", html);
    }

    [Fact]
    public void Printable_draw_holds_every_group_a_page_each_with_results_and_the_podium()
    {
        var st = State();
        var b = st.Groups[B];
        var first = b.Nodes.Single(n => n.Round == 0 && !n.IsVirtual);
        TournamentBuilder.SetWinner(b, first.MatchNo, blueWins: true);
        TournamentBuilder.SetWinner(b, b.FinalMatchNo, blueWins: false);
        var dir = TempDir();
        var logo = Path.Combine(dir, "logo.png");
        File.WriteAllBytes(logo, new byte[] { 0x89, 0x50, 0x4E, 0x47 });

        var path = BracketPdfService.ExportAll(st, false, dir, "Kupa", "01.01.2026", logo);

        Assert.Equal(Path.Combine(dir, "kura_live.html"), path);
        var html = File.ReadAllText(path);
        Assert.Contains("@media print", html);
        // One page per group.
        Assert.Equal(2, html.Split("<div class='page'").Length - 1);
        foreach (var g in st.Groups.Values)
            Assert.Contains($"gbar'><span>{g.GroupKey}</span><span>Kort:{g.CourtNo}", html);
        Assert.Contains($"class='w' font-weight='bold' fill='#111'>{first.BlueAd}</text>", html);
        Assert.Contains($"md1'>1</i><b>{b.First}</b>", html);
        // The logo file's bytes are embedded as a data URI rather than linked.
        Assert.Contains("data:image/png;base64,iVBORw==", html);
        Assert.DoesNotContain("class='demo'", html);
    }

    /// <summary>
    /// Two cards a row and six rows a page give 12 a page, so 13 cards need 2 pages.
    /// </summary>
    [Theory]
    [InlineData(3, 1)]
    [InlineData(13, 2)]
    public void Accreditation_pdf_holds_two_cards_a_row_and_six_rows_a_page(int count, int pages)
    {
        var people = People("Yıldız", Enumerable.Range(1, count).Select(i => $"SPORCU {i}").ToArray());

        var path = AccreditationPdfService.Export(people, A, true, TempDir());

        // Reads the file as text only to check the PDF header.
        Assert.StartsWith("%PDF-", File.ReadAllText(path)[..8]);
        using var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import);
        Assert.Equal(pages, pdf.PageCount);
        // 595 points is the A4 page width.
        Assert.Equal(595, (int)pdf.Pages[0].Width.Point);
    }
}
