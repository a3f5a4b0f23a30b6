using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Microsoft.EntityFrameworkCore;
using RensaBex.License;
using RensaBex.Services;
using RensaBex.ViewModels;
using RensaBex.Views;

namespace RensaBex.Tests;

public class TournamentDbTests
{
    /// <summary>
    /// Played writes four Senior and two Junior athletes, so a draw gives 3 matches in Big and 1 in
    /// Small.
    /// </summary>
    private const string Big = "E | Senior | -68", Small = "K | Junior | -49";

    /// <summary>As Program.Main does before Avalonia starts.</summary>
    public TournamentDbTests() => DatabaseService.Initialize();

    private static NewTournamentResult? Create(NewTournamentViewModel nt)
    {
        NewTournamentResult? r = null;
        // Created is raised only when the form accepts its fields, so a refused form returns null.
        nt.Created += x => r = x;
        nt.CreateCommand.Execute(null);
        return r;
    }

    /// <summary>Runs one query on a new context of the open tournament database.</summary>
    private static T Db<T>(Func<Models.Db.RensaBexDbContext, T> q)
    {
        // Each query uses a fresh context, so it reads what other contexts have saved, not cached
        // rows.
        using var db = DatabaseService.CreateContext();
        return q(db);
    }

    private static Models.Db.Match DbMatch(int no) =>
        Db(db => db.Matches.Include(m => m.Winner).Single(m => m.MatchNo == no));

    /// <summary>As the program does: new tournament, Load CSV, draw, then blue wins the group's first match.</summary>
    private static async Task<(MainWindowViewModel vm, string db)> Played(string group)
    {
        var csv = Path.Combine(TestSetup.Home, "kadro.csv");
        File.WriteAllLines(csv, new[] { "AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId" }
            .Concat(Enumerable.Range(0, 4).Select(i => $"Erkek Şükrü {i};Kulüp {i};Senior;-68;E;e{i}"))
            .Concat(Enumerable.Range(0, 2).Select(i => $"Kız Çağla {i};Kulüp {i};Junior;-49;K;k{i}")));
        var vm = new MainWindowViewModel(new LicenseService());
        NewTournamentResult? made = null;
        vm.NewTournamentRequested += () => Task.FromResult(made = Create(new NewTournamentViewModel { Name = "Kupa" }));
        // Answers the draw setup dialog without a window.
        vm.DrawSetupRequested += () => Task.FromResult((true, 1, "T", "01.01.2027", ""));
        await vm.NewTournamentCommand.ExecuteAsync(null);
        await vm.LoadFileAsync(csv);
        await vm.GenerateDrawCommand.ExecuteAsync(null);
        // Polling is stopped so that a results file left by another test is not taken into this
        // tournament.
        vm.StopResultsPolling();
        // 3 matches for the four Senior athletes plus 1 for the two Junior ones make 4.
        Assert.True(await TestSetup.Until(() => Db(db => db.Matches.Count()) == 4));
        var no = Db(db => db.Matches.Where(m => m.Category.Name == group).OrderBy(m => m.MatchNo).First().MatchNo);
        vm.ApplyWinner(no, true);
        Assert.True(await TestSetup.Until(() => DbMatch(no).WinnerId is not null));
        return (vm, made!.DbPath);
    }

    [AvaloniaFact]
    public async Task Created_tournament_reopens_with_its_athletes_and_the_bracket_with_the_winner()
    {
        var (vm, path) = await Played(Big);
        var first = vm.CurrentGroup!.Nodes.Where(n => !n.IsVirtual).MinBy(n => n.MatchNo)!;
        var again = new MainWindowViewModel(new LicenseService());
        again.OpenTournamentRequested += () => Task.FromResult<string?>(path);
        var offUi = false;
        // Records whether TournamentName ever changed off the UI thread.
        again.PropertyChanged += (_, e) => offUi |= e.PropertyName == nameof(again.TournamentName) && !Dispatcher.UIThread.CheckAccess();
        await again.OpenTournamentCommand.ExecuteAsync(null);
        Assert.True(await TestSetup.Until(() => again.HasResult));
        Assert.Equal(("Kupa", false), (again.TournamentName, offUi));   // bound values change on the UI thread
        Assert.Equal(vm.Athletes.Select(a => (a.AdSoyad, a.Kulup, a.Kategori, a.Siklet, a.Cinsiyet, a.ServerId)),
            again.Athletes.Select(a => (a.AdSoyad, a.Kulup, a.Kategori, a.Siklet, a.Cinsiyet, a.ServerId)));
        var g = again.CurrentGroup!;
        Assert.Equal(Big, g.GroupKey);
        Assert.Equal("BLUE", g.Get(first.MatchNo)!.Winner);
        var next = g.Get(first.NextMatchNo)!;
        // The winner of the first match moves into the next match, on either side.
        Assert.Contains(first.BlueAd, new[] { next.BlueAd, next.RedAd });
        Assert.Equal(first.BlueAd, DbMatch(first.MatchNo).Winner!.FullName);

        // The reopened brackets take the Bridge's results too, and the tournament database keeps them.
        var other = g.Nodes.Single(n => n.Round == 0 && !n.IsVirtual && !n.IsPlayed);
        var res = Path.Combine(Directory.CreateDirectory(TournamentExportService.BridgeDir).FullName, "results.json");
        File.WriteAllText(res, $"{{\"matchNo\":\"{other.MatchNo}\",\"winner\":\"RED\"}}");
        // Polling is stopped and the file deleted in finally, so no later test takes this result.
        try
        {
            Assert.True(await TestSetup.Until(() => other.IsPlayed && other.Winner == "RED"));
            Assert.True(await TestSetup.Until(() => DbMatch(other.MatchNo).Winner?.FullName == other.RedAd));
        }
        finally { again.StopResultsPolling(); File.Delete(res); }
    }

    [AvaloniaFact]
    public async Task Reset_removes_the_result_from_the_match_the_podium_and_the_snapshot()
    {
        var (vm, _) = await Played(Small);
        var no = Db(db => db.Matches.Single(m => m.Category.Name == Small).MatchNo);
        // The one Small match gives a result row for each of its two athletes.
        Assert.Equal(2, Db(db => db.Results.Count(r => r.Category.Name == Small)));
        vm.ResetMatch(no);
        Assert.True(await TestSetup.Until(() => DbMatch(no).WinnerId is null && Db(db => db.Results.Count()) == 0));
        var snap = MatchService.DeserializeGroup(Db(db => db.Categories.Single(c => c.Name == Small).BracketSnapshot!))!;
        Assert.False(snap.Get(no)!.IsPlayed);
        Assert.Equal("", snap.First);
    }

    [AvaloniaFact]
    public async Task Csv_load_reports_an_import_into_the_open_tournament_that_fails()
    {
        var vm = new MainWindowViewModel(new LicenseService());
        NewTournamentResult? made = null;
        vm.NewTournamentRequested += () => Task.FromResult(made = Create(new NewTournamentViewModel { Name = "Kayıp" }));
        await vm.NewTournamentCommand.ExecuteAsync(null);
        // The pools are cleared so that no open pooled connection to the deleted file is reused by
        // the import.
        File.Delete(made!.DbPath);   // the tournament's file is gone: the import finds no tables
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        await vm.LoadFileAsync(MainWindowTests.WriteCsv(MainWindowTests.Roster));
        Assert.StartsWith("Hata:", vm.StatusText);
    }

    [Fact]
    public void Saved_tournaments_list_each_created_file()
    {
        var a = DatabaseService.CreateTournamentDb("Liste Kupası", new DateTime(2027, 4, 23));
        var b = DatabaseService.CreateTournamentDb("Liste Kupası", new DateTime(2027, 4, 23));
        var saved = DatabaseService.GetSavedTournaments();
        // The same name and date twice still give two distinct files, and the list holds both,
        // named as name_yyyy-MM-dd.
        Assert.NotEqual(a, b);
        Assert.Contains(saved, t => t.Path == a && t.Name == "Liste Kupası_2027-04-23" && t.SizeKb > 0);
        Assert.Contains(saved, t => t.Path == b);
    }

    [Theory]
    [InlineData(" ", 0, 0, "Turnuva adı zorunludur.")]
    [InlineData("Kupa", null, 0, "Başlangıç ve bitiş tarihi seçilmelidir.")]
    [InlineData("Kupa", 0, -1, "Bitiş tarihi başlangıçtan önce olamaz.")]
    public void New_tournament_form_refuses_missing_or_reversed_fields(string name, int? start, int end, string error)
    {
        var nt = new NewTournamentViewModel
        {
            Name = name, StartDate = start is null ? null : DateTimeOffset.Now.AddDays(start.Value),
            EndDate = DateTimeOffset.Now.AddDays(end)
        };
        Assert.Null(Create(nt));
        Assert.True(nt.HasError);
        Assert.Equal(error, nt.ErrorMessage);
    }

    [AvaloniaFact]
    public async Task Open_dialog_lists_saved_tournaments_picks_one_and_New_starts_the_new_tournament_flow()
    {
        var path = DatabaseService.CreateTournamentDb("Diyalog Kupası", DateTime.Today);
        var main = new MainWindowViewModel(new LicenseService());
        var asked = false;
        main.NewTournamentRequested += () => { asked = true; return Task.FromResult<NewTournamentResult?>(null); };
        var owner = new Window { DataContext = main };
        owner.Show();
        var pick = new TournamentOpenDialog();
        // The dialog task completes only when a choice is made; RunJobs first lays out the list of
        // saved tournaments.
        var chosen = pick.ShowDialog<string?>(owner);
        Dispatcher.UIThread.RunJobs();
        var item = Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(pick).OfType<Button>()
            .Single(b => b.DataContext is TournamentFile f && f.Path == path);
        item.Command!.Execute(item.CommandParameter);
        Assert.Equal(path, await chosen);

        var dlg = new TournamentOpenDialog();
        var shown = dlg.ShowDialog<string?>(owner);
        ((TournamentOpenViewModel)dlg.DataContext!).NewCommand.Execute(null);
        // New closes the dialog with no path and starts the owner's new-tournament flow.
        Assert.Null(await shown);
        Assert.True(asked);
    }
}
