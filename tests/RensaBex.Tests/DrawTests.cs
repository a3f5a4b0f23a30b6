/*
 * Tests RensaBex's draw. DrawService.MakeRandomDraw pairs athletes, and TournamentBuilder turns
 * the pairings into a bracket group with byes and match numbers. SetWinner and ResetWinner move
 * results through that group, and BracketLayoutEngine places its nodes. The later tests drive the
 * main window and draw page view models on a CSV written under TestSetup.Home. They read the
 * private tournament state by reflection and check the files the Bridge reads: the match order
 * CSV, results.json and the roster CSV.
 */
using System.Reflection;
using System.Text;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using RensaBex.Bridge.Csv;
using RensaBex.Bridge.Models;
using RensaBex.Models;
using RensaBex.Services;
using RensaBex.ViewModels;

namespace RensaBex.Tests;

public class DrawTests
{
    /// <summary>
    /// By default every athlete gets a distinct club, so club spreading plays no part unless a club
    /// function is given.
    /// </summary>
    private static List<Athlete> People(int n, Func<int, string>? club = null) =>
        Enumerable.Range(0, n).Select(i => new Athlete { AdSoyad = $"Sporcu {i}", Kulup = club?.Invoke(i) ?? $"K{i}" }).ToList();

    /// <summary>
    /// One group "g" on court 1, so real match numbers start at 1001.
    /// </summary>
    private static TGroup Draw(List<Athlete> a, int seed = 1) =>
        TournamentBuilder.Build(new() { ["g"] = DrawService.MakeRandomDraw(a, seed) }, new() { ["g"] = 1 }).Groups["g"];

    /// <summary>
    /// With 5 athletes the bracket has 8 places, so there are 3 byes, 3 rounds and 4 first-round
    /// nodes. The 4 real matches are numbered 1001–1004, and the final is 1004. With 8 athletes
    /// there are no byes, and 7 matches end at 1007.
    /// </summary>
    [Theory]
    [InlineData(1, 1, 1, 0)]
    [InlineData(5, 3, 3, 1004)]
    [InlineData(8, 0, 3, 1007)]
    public void Draw_fills_byes_to_the_bracket_size_and_numbers_only_real_matches(int n, int byes, int rounds, int final)
    {
        var g = Draw(People(n));
        var r0 = g.Nodes.Where(x => x.Round == 0).ToList();
        Assert.Equal(rounds, g.TotalRounds);
        Assert.Equal(1 << (rounds - 1), r0.Count);
        Assert.Equal(byes, g.Nodes.Count(x => x.IsBye));
        // A node is virtual exactly when it is a bye. Only real matches get numbers, and those run
        // consecutively from 1001, one fewer than the athletes.
        Assert.All(g.Nodes, x => Assert.Equal(x.IsBye, x.IsVirtual));
        Assert.Equal(Enumerable.Range(1001, n - 1), g.Nodes.Where(x => !x.IsVirtual).Select(x => x.MatchNo).Order());
        Assert.Equal(final, g.FinalMatchNo);
        // Every athlete appears once among the first-round sides. OfType drops the empty side of a
        // bye.
        Assert.Equal(People(n).Select(a => a.AdSoyad).Order(),
            r0.SelectMany(x => new[] { x.BlueAd, x.RedAd }).OfType<string>().Order());
        // A bye's athlete already stands in its next match; the lone athlete is champion at once.
        foreach (var b in r0.Where(x => x.IsBye && rounds > 1))
            Assert.Contains(b.BlueAd, new[] { g.Get(b.NextMatchNo)!.BlueAd, g.Get(b.NextMatchNo)!.RedAd });
        // First is filled only when one athlete makes up the whole group.
        Assert.Equal(n == 1 ? "Sporcu 0" : "", g.First);
        // The layout gives each node one slot. The final sits rounds × ColW across, for example 3
        // × ColW for 8 athletes.
        var (slots, _, _, _) = BracketLayoutEngine.Compute(g);
        Assert.Equal(g.Nodes.Count, slots.Count);
        if (final > 0) Assert.Equal(rounds * BracketLayoutEngine.ColW, slots.Single(s => s.Node.MatchNo == final).X);
    }

    [Fact]
    public void Athletes_of_one_club_meet_as_late_as_possible_and_the_draw_is_random()
    {
        // Athletes 0–3 are from Ankara, 4–5 from İzmir, and 6 and 7 have clubs of their own.
        var a = People(8, i => i < 4 ? "Ankara" : i < 6 ? "İzmir" : $"K{i}");
        var draws = new HashSet<string>();
        for (int seed = 0; seed < 30; seed++)
        {
            var m = DrawService.MakeRandomDraw(a, seed);
            // Four of Ankara: one in each quarter; two of İzmir: one in each half.
            Assert.All(m, p => Assert.Single(new[] { p.Blue, p.Red }, x => x!.Kulup == "Ankara"));
            // Pair index i over 2 gives the bracket half: pairs 0–1 are the first half and 2–3 the
            // second. The two İzmir athletes must be in different halves.
            var izmir = m.Select((p, i) => (p, i)).Where(t => t.p.Blue!.Kulup == "İzmir" || t.p.Red!.Kulup == "İzmir").ToList();
            Assert.Equal(2, izmir.Select(t => t.i / 2).Distinct().Count());
            // Each draw is keyed by its ordered pairings. More than 10 distinct keys over 30 seeds
            // shows that the seed changes the draw.
            draws.Add(string.Join(",", m.Select(p => p.Blue!.AdSoyad + p.Red!.AdSoyad)));
        }
        Assert.True(draws.Count > 10);
    }

    [AvaloniaFact]
    public void Winners_move_up_to_the_champion_and_a_reset_takes_back_only_what_is_not_played_on()
    {
        // Results go in match order, with blue winning everywhere except 1002, where red wins. So
        // 1001 and 1002 feed 1005, 1003 and 1004 feed 1006, and blue wins the final 1007. The
        // semifinal losers on the red side are third.
        var g = Draw(People(8), 3);
        foreach (var nd in g.Nodes.OrderBy(x => x.MatchNo)) TournamentBuilder.SetWinner(g, nd.MatchNo, nd.MatchNo != 1002);
        Assert.Equal(g.Get(1001)!.BlueAd, g.Get(1005)!.BlueAd);
        Assert.Equal(g.Get(1002)!.RedAd, g.Get(1005)!.RedAd);
        var fin = g.Get(1007)!;
        Assert.Equal((fin.BlueAd, fin.RedAd), (g.First, g.Second));
        Assert.Equal(new[] { g.Get(1005)!.RedAd, g.Get(1006)!.RedAd }, g.Third);

        // A result under a played match stays, and its dialog offers no reset.
        bool ResetOffered(int no) => new Views.MatchManageDialog(g, g.Get(no)!).FindControl<Button>("BtnReset")!.IsEnabled;
        // 1005's winner already played in 1007, so no reset is offered and ResetWinner leaves it
        // as it was.
        Assert.False(ResetOffered(1005));
        TournamentBuilder.ResetWinner(g, 1005);
        Assert.Equal((true, fin.BlueAd), (g.Get(1005)!.IsPlayed, g.First));
        // The final has nothing played above it. Resetting it clears First, Second and Third.
        Assert.True(ResetOffered(1007));
        TournamentBuilder.ResetWinner(g, 1007);
        Assert.Equal(("", "", 0), (g.First, g.Second, g.Third.Count));
        // With the final reset, resetting 1005 removes its winner from the final's blue side.
        TournamentBuilder.ResetWinner(g, 1005);
        Assert.Null(fin.BlueAd);
        // The blue side of the final is now empty, so a winner cannot be recorded.
        TournamentBuilder.SetWinner(g, 1007, true);        // one side unknown: no result
        Assert.False(fin.IsPlayed);
        TournamentBuilder.ResetWinner(g, 1003);            // 1006 is played: nothing changes
        Assert.Equal((true, "BLUE"), (g.Get(1003)!.IsPlayed, g.Get(1003)!.Winner));
        Assert.Equal(g.Get(1003)!.BlueAd, g.Get(1006)!.BlueAd);
    }

    // ---- Through the main window's view model ----------------------------

    private static readonly string Csv = Path.Combine(TestSetup.Home, "draw.csv");
    /// <summary>
    /// Maps each generated name to its CompetitorId, so tests can compare Bridge output with the
    /// CSV.
    /// </summary>
    private static readonly Dictionary<string, string> Ids = new();

    /// <summary>
    /// Writes three groups: five E Senior -68, three K Senior -57 and two K Junior -49. Each name
    /// encodes gender, category and weight. The file is written as UTF-8 with a BOM.
    /// </summary>
    private static void WriteCsv()
    {
        var sb = new StringBuilder("AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId\n");
        void Add(string g, string k, string s, int n)
        {
            for (int i = 0; i < n; i++) { var name = $"{g}{k}{s} Şükrü {i}"; Ids[name] = $"id{g}{s}{i}"; sb.Append($"{name};Kulüp {i};{k};{s};{g};{Ids[name]}\n"); }
        }
        Add("E", "Senior", "-68", 5); Add("K", "Senior", "-57", 3); Add("K", "Junior", "-49", 2);
        File.WriteAllText(Csv, sb.ToString(), new UTF8Encoding(true));
    }

    /// <summary>
    /// The first call loads the CSV and answers the draw setup dialog. A later call on the same
    /// view model draws again. Polling is stopped so that only the tests' own calls apply results.
    /// </summary>
    private static async Task<(MainWindowViewModel vm, TournamentState st)> MainDraw(MainWindowViewModel? vm = null)
    {
        if (vm is null)
        {
            WriteCsv();
            vm = new MainWindowViewModel(new RensaBex.License.LicenseService());
            await vm.LoadFileAsync(Csv);
            vm.DrawSetupRequested += () => Task.FromResult((true, 2, "T", "01.01.2027", ""));
        }
        await vm.GenerateDrawCommand.ExecuteAsync(null);
        vm.StopResultsPolling();
        var st = (TournamentState)typeof(MainWindowViewModel)
            .GetField("_tournamentState", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(vm)!;
        return (vm, st);
    }

    [AvaloniaFact]
    public async Task Generate_draw_spreads_groups_over_courts_with_unique_court_numbers()
    {
        // Group keys are "gender | category | weight", and each real match number divided by 1000
        // gives its court.
        var (vm, st) = await MainDraw();
        Assert.Equal(3, st.Groups.Count);
        var nos = st.Groups.Values.SelectMany(g => g.Nodes.Where(n => !n.IsVirtual).Select(n => (n.MatchNo, g.CourtNo))).ToList();
        Assert.All(nos, t => Assert.Equal(t.CourtNo, t.MatchNo / 1000));
        // 5 athletes (4 matches) on court 1; 2 + 1 matches on court 2, numbering carried on.
        Assert.Equal(new[] { 1001, 1002, 1003, 1004, 2001, 2002, 2003 }, nos.Select(t => t.MatchNo).Order());
        Assert.Equal(1, st.Groups["E | Senior | -68"].CourtNo);
        // Match 2001 belongs to the K | Junior | -49 group. Its slip shows the group and the red
        // athlete.
        var html = vm.GetPrintSlipHtml(2001)!;
        Assert.Contains("K | Junior | -49", html);
        Assert.Contains(st.Groups["K | Junior | -49"].Get(2001)!.RedAd!, html);
    }

    [AvaloniaFact]
    public async Task Match_order_csv_is_read_by_the_bridge_and_a_later_match_appears_once_both_sides_are_known()
    {
        // Read checks that the exported CSV lists exactly the real matches with both sides known.
        // It matches them by SiraNo against the match numbers the Bridge parser returns.
        var (vm, st) = await MainDraw();
        var g = st.Groups["E | Senior | -68"];
        var path = MatchOrderCsvParser.FilePath(TournamentExportService.BridgeDir);
        var loader = new CsvLoader();
        loader.LoadCompetitors(Csv);
        List<MatchData> Read()
        {
            var ready = st.Groups.Values.SelectMany(x => x.Nodes).Where(n => !n.IsVirtual && n.BlueAd != null && n.RedAd != null);
            var got = MatchOrderCsvParser.Parse(path, loader.Competitors);
            Assert.Equal(ready.Select(n => n.SiraNo).Order(), got.Select(m => m.MatchNo).Order());
            return got;
        }

        TournamentExportService.ExportMatchOrderCsv(st);
        // Before any result, the final 1004 still has unknown sides and is not exported.
        Assert.DoesNotContain(Read(), m => m.MatchNo == "1004");
        // 1001 is this group's only first-round match. Once it has a winner, both semifinals 1002
        // and 1003 have both sides. They are exported on mat 1, round 2, phase SF, with a bracket
        // id built from the group key.
        vm.ApplyWinner(1001, true);
        var got = Read();
        foreach (var no in new[] { 1002, 1003 })
        {
            var n = g.Get(no)!;
            var m = got.Single(x => x.MatchNo == no.ToString());
            Assert.Equal((1, 2, "SF", Ids[n.BlueAd!], Ids[n.RedAd!], "e-senior-68"),
                (m.MatNo, m.RoundNo, m.Phase, m.HomeCompetitorId, m.AwayCompetitorId, m.BracketId));
        }
        // Once both semifinals have winners, the final is exported with phase F.
        vm.ApplyWinner(1002, true); vm.ApplyWinner(1003, false);
        Assert.Equal("F", Read().Single(x => x.MatchNo == "1004").Phase);
    }

    [AvaloniaFact]
    public async Task A_result_in_results_json_is_applied_by_the_poller()
    {
        // The result file sits in the Bridge folder. Tick calls the private timer handler by
        // reflection, since polling is stopped.
        var (vm, st) = await MainDraw();
        var n = st.Groups["E | Senior | -68"].Get(1001)!;
        var res = Path.Combine(Directory.CreateDirectory(TournamentExportService.BridgeDir).FullName, "results.json");
        File.WriteAllText(res, "{\"matchNo\":\"1001\",\"winner\":\"RED\"}");
        void Tick() => typeof(MainWindowViewModel).GetMethod("OnResultTick", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(vm, new object?[] { null, EventArgs.Empty });
        try
        {
            Tick();
            // The result is applied, the red athlete moves into the next match, and the status
            // names the match.
            Assert.Equal((true, "RED"), (n.IsPlayed, n.Winner));
            var next = st.Groups["E | Senior | -68"].Get(n.NextMatchNo)!;
            Assert.Contains(n.RedAd, new[] { next.BlueAd, next.RedAd });
            Assert.Contains("1001", vm.StatusText);

            // A new draw does not take the earlier draw's result that is still in the file.
            var (_, st2) = await MainDraw(vm);
            // The same file, read after a fresh draw, must not mark the new 1001 as played. The
            // finally block deletes the file so that later tests do not pick it up.
            Tick();
            Assert.False(st2.Groups["E | Senior | -68"].Get(1001)!.IsPlayed);
        }
        finally { File.Delete(res); }
    }

    [AvaloniaFact]
    public async Task Roster_csv_of_a_drawn_group_is_read_by_the_bridge_and_keeps_other_groups()
    {
        // Code page encodings are registered before the Bridge's CsvLoader reads the file.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);   // as the Bridge's Program does
        // The roster file starts with one athlete, z9, from a group that is not drawn here.
        var roster = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RensaBex", "data", "sporcular.csv");
        Directory.CreateDirectory(Path.GetDirectoryName(roster)!);
        File.WriteAllText(roster, "AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId\nBaşka Biri;X;Senior;-80;E;z9\n", new UTF8Encoding(true));
        WriteCsv();
        var page = new DrawPageViewModel();
        await page.LoadFileAsync(Csv);
        page.GenerateDrawCommand.Execute(null);
        // The status stays empty after drawing twice.
        page.GenerateDrawCommand.Execute(null);                             // a second draw does not repeat rows
        Assert.Equal("", page.StatusText);

        var loader = new CsvLoader();
        loader.LoadCompetitors(roster);
        // Six entries means z9 is kept beside the drawn athletes, with no duplicates from the
        // second draw. One drawn athlete is read back field by field.
        Assert.Equal(6, loader.Competitors.Count);
        Assert.Equal("Başka Biri", loader.Competitors["z9"].FullName);
        var c = loader.Competitors[Ids["ESenior-68 Şükrü 2"]];
        Assert.Equal(("ESenior-68 Şükrü 2", "Kulüp 2", "Senior", "-68", "E"), (c.FullName, c.Club, c.Category, c.WeightClass, c.Gender));
    }
}
