/*
 * Holds the state behind the main window: it loads an athlete roster from a CSV file or from a
 * tournament database, splits it into groups by gender, category and weight, and runs a random
 * draw for each group. After a draw it spreads the groups over the courts, builds a shared
 * TournamentState of brackets, writes HTML and CSV exports, and polls a bridge results file every
 * two seconds so winners can arrive from outside. Winners chosen in the view or read from the file
 * change the same bracket objects. Database writes for those changes run on pool threads, and
 * every change to a bound collection stays on the UI thread. The view takes part through callback
 * properties and events: it supplies dialogs and file pickers and redraws when BracketReady fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Models;
using RensaBex.Models.Db;
using RensaBex.Services;
using RensaBex.License;

namespace RensaBex.ViewModels;

public partial class MainWindowViewModel : ViewModelBase
{
    /// <summary>
    /// Each page flag compares ActiveNav with one page key; the NotifyPropertyChangedFor list on
    /// _activeNav raises all of them on a page switch, so a new flag must be added to that list as
    /// well.
    /// </summary>
    public bool IsHomeActive         => ActiveNav == "home";
    public bool IsAthletesActive     => ActiveNav == "athletes";
    public bool IsDrawActive         => ActiveNav == "draw";
    public bool IsTournamentActive   => ActiveNav == "tournament";
    public bool IsSettingsActive     => ActiveNav == "settings";
    public bool IsWeighInActive      => ActiveNav == "weighin";
    public bool IsAccredActive       => ActiveNav == "accreditation";
    public bool IsAboutActive        => ActiveNav == "about";
    public bool IsHelpPortalActive   => ActiveNav == "helpportal";
    public bool IsDrawPageActive     => ActiveNav == "drawpage";
    /// <summary>
    /// Several navigation keys share one placeholder page.
    /// </summary>
    public bool IsPlaceholderActive  =>
        ActiveNav is "sicil" or "simply" or "stats" or "animation";
    /// <summary>
    /// Set only by the licence constructor and handed to the settings page when that page is first
    /// built.
    /// </summary>
    private readonly License.LicenseService _licSvc;
    /// <summary>
    /// Id of the tournament event opened from the database; 0 means none, and every database write
    /// and CSV import below runs only when it is greater than 0.
    /// </summary>
    private int _activeEventId;

    // Callback set by view to show edit dialog
    public Func<Models.Athlete, Task>? EditAthleteRequested { get; set; }

    /// <summary>
    /// Waits for the view's edit dialog and then rebuilds, since an edit can change gender,
    /// category or weight and so move the athlete to another group; with no selection or no
    /// registered dialog nothing happens.
    /// </summary>
    [RelayCommand]
    private async Task EditAthlete()
    {
        if (SelectedAthlete is null || EditAthleteRequested is null) return;
        await EditAthleteRequested(SelectedAthlete);
        RebuildGroups();
    }

    /// <summary>
    /// The rebuild also throws away any existing draw, because RebuildGroups clears the tournament
    /// state; this method calls no database service.
    /// </summary>
    [RelayCommand]
    private void DeleteAthlete()
    {
        if (SelectedAthlete is null) return;
        // Removed from the roster; the lists, groups and counts are then rebuilt from it.
        _rawAthletes.Remove(SelectedAthlete);
        RebuildGroups();
    }

    /// <summary>
    /// Both texts are refreshed through the NotifyPropertyChangedFor on _selectedGroup; with no
    /// group the label shows a dash and the count is empty.
    /// </summary>
    public string GroupLabel => SelectedGroup?.Key ?? "—";
    public string GroupCount => SelectedGroup is null ? "" : $"{SelectedGroup.AthleteCount} sporcu";

    // Callbacks from view for bracket drawing and user interaction
    public event Action<Models.TGroup>? BracketReady;
    /// <summary>
    /// Carries the group along with the node so the view opens the score panel of the right
    /// category.
    /// </summary>
    public event Action<(Models.TGroup group, Models.TNode node)>? MatchClicked;
    public event Func<Task>? OpenFileRequested;
    public event Func<Task<string?>>? OpenTournamentRequested;
    public event Func<Task<NewTournamentResult?>>? NewTournamentRequested;
    /// <summary>
    /// Returns the court count and the header data for the exports; ok false cancels the draw and
    /// leaves the earlier bracket in place.
    /// </summary>
    public event Func<Task<(bool ok, int courtCount, string name, string date, string logoPath)>>? DrawSetupRequested;
    /// <summary>
    /// Receives the group key and the champion's name joined in one text.
    /// </summary>
    public event Action<string>? ChampionDeclared;
    /// <summary>
    /// Mirrors IsDemo and is passed to every exporter.
    /// </summary>
    public bool DemoMode => IsDemo;

    // Settings page (lazy)
    private SettingsPageViewModel? _settingsPage;
    /// <summary>
    /// Built on first use; _licSvc is already set by the constructor by then.
    /// </summary>
    public SettingsPageViewModel SettingsPage =>
        _settingsPage ??= new SettingsPageViewModel(_licSvc);

    // Weigh-in page (lazy)
    private RandomWeighInViewModel? _weighInPage;
    public RandomWeighInViewModel WeighInPage =>
        _weighInPage ??= new RandomWeighInViewModel();

    // Single-group draw page (lazy)
    private DrawPageViewModel? _drawPage;
    /// <summary>
    /// The demo flag is copied when the page is built, so a later change of IsDemo does not reach a
    /// page that already exists.
    /// </summary>
    public DrawPageViewModel DrawPage => _drawPage ??= new DrawPageViewModel { DemoMode = IsDemo };

    // Accreditation page (lazy)
    private AccreditationViewModel? _accredPage;
    public AccreditationViewModel AccredPage =>
        _accredPage ??= new AccreditationViewModel();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsHomeActive), nameof(IsAthletesActive),
        nameof(IsDrawActive), nameof(IsTournamentActive), nameof(IsSettingsActive),
        nameof(IsWeighInActive), nameof(IsAccredActive), nameof(IsAboutActive),
        nameof(IsHelpPortalActive), nameof(IsPlaceholderActive), nameof(IsDrawPageActive))]
    private string _activeNav = "home";
    /// <summary>
    /// Shows the loaded file name or the event name together with the athlete count.
    /// </summary>
    [ObservableProperty] private string _fileLabel   = "";
    [ObservableProperty] private string _statusText  = "";
    /// <summary>
    /// Documents/RensaBex, where HTML, PDF and accreditation files go; each writer creates it first
    /// if it is missing.
    /// </summary>
    private static readonly string _outputDir = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "RensaBex");
    /// <summary>
    /// Master roster; Athletes, FilteredAthletes, Groups and the counters are all rebuilt from it
    /// by RebuildGroups.
    /// </summary>
    private List<Models.Athlete> _rawAthletes = new();
    /// <summary>
    /// Read by ImportCsvToActiveTournament, so it must be set before that import runs; a new
    /// tournament clears it.
    /// </summary>
    private string _lastCsvPath = "";
    private readonly EventService _eventService = new();
    private readonly MatchService _matchService = new();

    /// <summary>
    /// Copy of the roster in file order; FilteredAthletes is the subset that matches SearchText.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<Models.Athlete> Athletes { get; } = new();
    public System.Collections.ObjectModel.ObservableCollection<Models.Athlete> FilteredAthletes { get; } = new();
    [ObservableProperty] private string _searchText = "";
    public System.Collections.ObjectModel.ObservableCollection<GroupItem> Groups { get; } = new();
    /// <summary>
    /// Fixed list of four entries, separate from CourtCount, which the draw uses.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<string> Courts { get; } =
        new() { "Kort 1", "Kort 2", "Kort 3", "Kort 4" };
    /// <summary>
    /// First-round rows of the bracket being shown, for the floor monitor.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<MatchRow> MatchRows { get; } = new();

    [ObservableProperty] private bool _hasAthletes, _isBusy;
    [ObservableProperty] private Models.Athlete? _selectedAthlete;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(GroupLabel), nameof(GroupCount))]
    private GroupItem? _selectedGroup;
    [ObservableProperty] private bool _hasGroups;
    [ObservableProperty] private string _selectedCourt = "Kort 1";

    /// <summary>
    /// Home page counters: athletes, groups, and distinct weight classes.
    /// </summary>
    [ObservableProperty] private int _sporcuCount, _grupCount, _sikletCount;
    [ObservableProperty] private bool _hasResult;
    /// <summary>
    /// Bracket shown in the view; it is one of the groups inside _tournamentState.
    /// </summary>
    [ObservableProperty] private TGroup? _currentGroup;
    /// <summary>
    /// Brackets of every group, keyed by the group key; null until a draw or a restore, and
    /// RebuildGroups sets it back to null.
    /// </summary>
    private TournamentState? _tournamentState;

    // Tournament
    [ObservableProperty] private string _tournamentName = "";
    [ObservableProperty] private string _tournamentDate = "";
    [ObservableProperty] private string _logoPath       = "";
    /// <summary>
    /// Number of courts the draw spreads the groups over.
    /// </summary>
    [ObservableProperty] private int    _courtCount     = 1;

    // Results poller (TkStrike bridge)
    private Avalonia.Threading.DispatcherTimer? _resultTimer;
    /// <summary>
    /// Content and write time of the results file last seen, so an unchanged file is skipped on
    /// each tick.
    /// </summary>
    private string _lastResultJson = "";
    private DateTime _lastResultMod = DateTime.MinValue;

    // Demo/License
    [ObservableProperty] private bool   _isDemo;
    [ObservableProperty] private int    _daysLeft;
    [ObservableProperty] private string _licenseStatusText = "";

    // Bilgi & Yardım + theme
    [ObservableProperty] private bool _isDarkTheme = App.IsDarkTheme;

    // Güncelleme
    [ObservableProperty] private bool _updateAvailable;
    [ObservableProperty] private string _latestVersion = "";
    [ObservableProperty] private string _updateDownloadUrl = "";
    /// <summary>
    /// Compared with the server's "latest" value as System.Version numbers.
    /// </summary>
    private const string CurrentVersion = "1.0.1";
    /// <summary>The version route; the RENSABEX_VERSION_URL setting points it elsewhere.</summary>
    private static string VersionCheckUrl =>
        Environment.GetEnvironmentVariable("RENSABEX_VERSION_URL") ?? "https://license.updates.example/api/version";

    /// <summary>
    /// The theme handler posts to the UI thread, so IsDarkTheme is set there whatever thread raises
    /// ThemeChanged.
    /// </summary>
    public MainWindowViewModel(License.LicenseService licSvc) : this()
    {
        _licSvc = licSvc;
        App.ThemeChanged += () => Dispatcher.UIThread.Post(() => IsDarkTheme = App.IsDarkTheme);
    }

    /// <summary>
    /// A demo state shows the days left; a licensed state shows the customer name only when one is
    /// present.
    /// </summary>
    public void ApplyLicenseState(License.LicenseState state)
    {
        IsDemo    = state.IsDemo;
        DaysLeft  = state.DaysLeft;
        LicenseStatusText = state.IsDemo
            ? $"⚠  Demo Sürüm  |  {state.DaysLeft} gün kaldı"
            : state.CustomerName.Length > 0
                ? $"✓  RensaBex LİSANSLI  |  {state.CustomerName}"
                : $"✓  RensaBex LİSANSLI";
    }

    /// <summary>
    /// Parses the file on a pool thread and rebuilds on the calling thread; IsBusy stays true until
    /// the end, even when an error occurs.
    /// </summary>
    public async Task LoadFileAsync(string path)
    {
        IsBusy = true;
        StatusText = "Yükleniyor...";
        try
        {
            // _rawAthletes is replaced only after a successful parse, so on failure the previous
            // roster stays while HasAthletes becomes false.
            _rawAthletes = await Task.Run(() => CsvService.Load(path));
            _lastCsvPath = path;
            FileLabel    = Path.GetFileName(path) + $"  ({_rawAthletes.Count} sporcu)";
            HasAthletes  = _rawAthletes.Count > 0;
            RebuildGroups();

            // If tournament is active, also import into the DB
            if (_activeEventId > 0 && HasAthletes)
            {
                // Runs only when an event is open and the file held athletes; an import failure
                // ends in the catch below with the status message.
                await Task.Run(ImportCsvToActiveTournament);
            }

            StatusText = HasAthletes ? "" : "Dosyada sporcu bulunamadı.";
            // Switches to the athletes page only when something was loaded.
            if (HasAthletes) Navigate("athletes");
        }
        catch (Exception ex)
        {
            // The range keeps at most the first 80 characters: a 200-character message shows
            // characters 0 to 79, and a 30-character one shows in full.
            StatusText  = "Hata: " + ex.Message[..Math.Min(80, ex.Message.Length)];
            HasAthletes = false;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Derives every view list from _rawAthletes and resets the draw; it changes bound collections,
    /// so it must run on the UI thread, which is why LoadTournamentFromDb posts it.
    /// </summary>
    private void RebuildGroups()
    {
        Groups.Clear();
        Athletes.Clear();
        MatchRows.Clear();
        HasResult = false;
        CurrentGroup = null;
        // Any existing draw is dropped because the groups may have changed; the next draw starts
        // from scratch.
        _tournamentState = null;

        foreach (var a in _rawAthletes)
            Athletes.Add(a);
        ApplyAthleteFilter();
        // The weigh-in and accreditation pages get the same list object as the roster.
        WeighInPage.LoadAthletes(_rawAthletes);
        AccredPage.LoadAthletes(_rawAthletes);

        // Athletes sharing gender, category and weight form one group, ordered by those three
        // parts in turn; the key text joins them as "gender | category | weight".
        var grouped = _rawAthletes
            .GroupBy(a => (a.Cinsiyet, a.Kategori, a.Siklet))
            .OrderBy(g => g.Key.Cinsiyet)
            .ThenBy(g => g.Key.Kategori)
            .ThenBy(g => g.Key.Siklet);

        foreach (var grp in grouped)
        {
            Groups.Add(new GroupItem
            {
                Key          = $"{grp.Key.Cinsiyet} | {grp.Key.Kategori} | {grp.Key.Siklet}",
                AthleteCount = grp.Count(),
                Athletes     = grp.ToList()
            });
        }

        // HasGroups enables the draw; DistributeGroupsToCourts and GenerateDraw read Groups in
        // this order.
        HasGroups = Groups.Count > 0;
        // Setting the first group fires OnSelectedGroupChanged, which returns at once because the
        // tournament state was just cleared.
        SelectedGroup = Groups.FirstOrDefault();

        SporcuCount = _rawAthletes.Count;
        GrupCount   = Groups.Count;
        // Counts weight classes across all genders and categories, so one weight used by two
        // categories counts once.
        SikletCount = _rawAthletes.Select(a => a.Siklet).Distinct().Count();
    }

    /// <summary>
    /// Case-insensitive substring match on name, club or category after trimming; an empty query
    /// shows every athlete.
    /// </summary>
    private void ApplyAthleteFilter()
    {
        FilteredAthletes.Clear();
        var q = SearchText?.Trim() ?? "";
        IReadOnlyList<Models.Athlete> src = string.IsNullOrEmpty(q)
            ? Athletes
            : Athletes.Where(a =>
                a.AdSoyad.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                a.Kulup.Contains(q, StringComparison.OrdinalIgnoreCase) ||
                a.Kategori.Contains(q, StringComparison.OrdinalIgnoreCase)).ToList();
        foreach (var a in src) FilteredAthletes.Add(a);
    }

    partial void OnSearchTextChanged(string value) => ApplyAthleteFilter();

    /// <summary>
    /// Shows the chosen group's bracket only when a draw exists and the tournament page is active;
    /// on any other page a selection change does not redraw.
    /// </summary>
    partial void OnSelectedGroupChanged(GroupItem? value)
    {
        if (value is null || _tournamentState is null) return;
        if (!IsTournamentActive) return;
        if (_tournamentState.Groups.TryGetValue(value.Key, out var grp))
        {
            CurrentGroup = grp;
            BracketReady?.Invoke(grp);
        }
    }

    [RelayCommand]
    private async Task GenerateDraw()
    {
        // Does nothing without groups, before any dialog is shown.
        if (Groups.Count == 0) return;

        // Ask user for court count and tournament info if callback set
        if (DrawSetupRequested is not null)
        {
            // Cancelling here leaves the earlier draw and its settings untouched.
            var (ok, courts, tName, tDate, logo) = await DrawSetupRequested();
            if (!ok) return;
            CourtCount     = courts;
            TournamentName = tName;
            TournamentDate = tDate;
            LogoPath       = logo;
        }

        IsBusy     = true;
        StatusText = "";

        try
        {
            // 1. Draw örgüsü her kategori için bağımsız oluşturulur
            var draw = new Dictionary<string, List<Models.Match>>();
            // Each group gets a different seed, 17 apart, derived from the tick count, so two
            // groups do not share one shuffle.
            int seed = Environment.TickCount;
            foreach (var g in Groups)
            {
                // Groups built by RebuildGroups hold at least one athlete; the check only skips an
                // empty group.
                if (g.Athletes.Count == 0) continue;
                draw[g.Key] = DrawService.MakeRandomDraw(g.Athletes, seed);
                seed += 17;
            }

            // 2. Kortlara kategori dağıt (büyük kategori 1. kortta biter)
            var courtAssign = DistributeGroupsToCourts(CourtCount);

            // Group missing from assignment → last court
            foreach (var g in Groups)
                if (!courtAssign.ContainsKey(g.Key))
                    courtAssign[g.Key] = CourtCount;

            // 3. Bracket builder — gruplar arası çakışma yok
            _tournamentState = TournamentBuilder.Build(draw, courtAssign);

            // 4. DB snapshot
            if (_activeEventId > 0)
            {
                // Copies the state and id into locals, so the pool-thread save uses the values
                // taken now even if the fields change later.
                var state = _tournamentState;
                var evId  = _activeEventId;
                // Fire-and-forget: an exception inside the save is not observed here.
                _ = Task.Run(() => _matchService.SaveDrawToDb(evId, state));
            }

            // 5. Show selected (or first) group
            var key  = SelectedGroup?.Key ?? Groups[0].Key;
            // With no matching bracket the method stops before any page switch and before polling
            // starts.
            if (!_tournamentState.Groups.TryGetValue(key, out var grp))
            {
                StatusText = "Bracket oluşturulamadı.";
                return;
            }
            CurrentGroup = grp;

            // 6. Update floor monitor rows
            MatchRows.Clear();
            // Only first-round nodes become rows, in match number order; a bye row shows "Free
            // draw" in place of the red athlete.
            foreach (var node in grp.Nodes.Where(nd => nd.Round == 0).OrderBy(nd => nd.MatchNo))
            {
                MatchRows.Add(new MatchRow
                {
                    MatchNo   = node.MatchNo.ToString(),
                    Blue      = node.BlueAd ?? "—",
                    BlueClub  = node.BlueKulup ?? "",
                    Red       = node.IsBye ? "Free draw" : node.RedAd ?? "—",
                    RedClub   = node.IsBye ? "" : node.RedKulup ?? "",
                    IsBye     = node.IsBye
                });
            }

            HasResult = true;
            Navigate("draw");
            BracketReady?.Invoke(grp);
            // Restarts polling with the current results file as the baseline, so results from an
            // earlier draw are not applied.
            StartResultsPolling();

            // Always save HTML files + CSV so tkStrike bridge and web both have data
            try
            {
                // Export errors are swallowed in this inner block so the bracket view is still
                // shown after the files fail to write.
                Directory.CreateDirectory(_outputDir);
                TournamentExportService.ExportMatchOrderCsv(_tournamentState);
                HtmlBracketService.SaveAndOpenAll(
                    _tournamentState, DemoMode, _outputDir, TournamentName, TournamentDate, LogoPath, openBrowser: true);
            }
            catch { /* file save failure must not block bracket view */ }
        }
        catch (Exception ex)
        {
            // Unlike the other handlers this one shows the full message without cutting it.
            StatusText = "Hata: " + ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Assigns each category to a court. Categories are sorted by match count
    /// (largest first) and each one goes to the court with the lowest total
    /// match count so far. With a single court every category goes to court 1.
    /// </summary>
    private Dictionary<string, int> DistributeGroupsToCourts(int courtCount)
    {
        // Empty when there are no groups; GenerateDraw then sends any group missing from the map
        // to the last court.
        var result = new Dictionary<string, int>();
        if (Groups.Count == 0) return result;

        if (courtCount <= 1)
        {
            foreach (var g in Groups)
                result[g.Key] = 1;
            return result;
        }

        var matchLoad = new Dictionary<string, int>();
        // Load is athletes minus one, the match count of a single-elimination bracket: 8 athletes
        // give 7 matches; Math.Max keeps an empty group at 0.
        foreach (var g in Groups)
            matchLoad[g.Key] = Math.Max(0, g.AthleteCount - 1);

        // Selection sort by load, largest first; ties keep the earlier key, since only a strictly
        // larger load moves a key forward.
        var keys = Groups.Select(g => g.Key).ToList();

        // Büyükten küçüğe sırala
        for (int i = 0; i < keys.Count - 1; i++)
        {
            int maxIdx = i;
            for (int j = i + 1; j < keys.Count; j++)
                if (matchLoad[keys[j]] > matchLoad[keys[maxIdx]]) maxIdx = j;
            if (maxIdx != i)
            { var tmp = keys[i]; keys[i] = keys[maxIdx]; keys[maxIdx] = tmp; }
        }

        // Index 0 is unused, so courts are numbered 1 to courtCount.
        var courtTotals = new int[courtCount + 1];
        foreach (var key in keys)
        {
            // En az yüklü korta ata — Kort 1'e özel imtiyaz yok
            int best = 1;
            // A strict less-than gives ties to the lowest court number. With loads 7, 3, 3, 1 on
            // two courts: 7 goes to court 1, 3 to court 2 (totals 7 and 3), 3 to court 2 (7 and
            // 6), 1 to court 2 (7 and 7).
            for (int c = 2; c <= courtCount; c++)
                if (courtTotals[c] < courtTotals[best]) best = c;

            result[key]       = best;
            courtTotals[best] += matchLoad[key];
        }

        return result;
    }

    [RelayCommand]
    private void GenerateBracketHtml()
    {
        // Rebuilds the HTML only from an existing draw; otherwise it asks the user to run the draw
        // first.
        if (!HasResult || _tournamentState is null) { StatusText = "Önce kura oluşturun."; return; }
        try
        {
            Directory.CreateDirectory(_outputDir);
            HtmlBracketService.SaveAndOpenAll(
                _tournamentState, DemoMode, _outputDir, TournamentName, TournamentDate, LogoPath, openBrowser: true);
        }
        catch (Exception ex) { StatusText = "HTML hatası: " + ex.Message[..Math.Min(80, ex.Message.Length)]; }
    }

    /// <summary>
    /// Called from view when a match card is clicked in DrawBracketView.
    /// Resolves the group from matchNo so the correct category score panel opens.
    /// </summary>
    public void OnMatchCardClicked(TNode node)
    {
        // Looks the group up by match number, falling back to the group on screen; a bye match
        // never opens a score panel.
        var grp = FindGroupForMatch(node.MatchNo) ?? CurrentGroup;
        if (grp is null || node.IsBye) return;
        MatchClicked?.Invoke((grp, node));
    }

    /// <summary>Called from view after match winner is selected.</summary>
    public void ApplyWinner(int matchNo, bool blueWins)
    {
        var grp = FindGroupForMatch(matchNo) ?? CurrentGroup;
        if (grp is null) return;
        // Changes the bracket objects inside _tournamentState, so the state handed to the database
        // save and the CSV export already holds the winner.
        TournamentBuilder.SetWinner(grp, matchNo, blueWins);
        CurrentGroup = grp;
        if (_activeEventId > 0)
        {
            var evId  = _activeEventId;
            var state = _tournamentState;
            _ = Task.Run(() => _matchService.SaveMatchResult(evId, matchNo, blueWins, state));
        }
        // Rewrites the match order CSV so the bridge sees the new state.
        if (_tournamentState is not null)
            TournamentExportService.ExportMatchOrderCsv(_tournamentState);

        // Final match played → celebrate champion
        if (matchNo == grp.FinalMatchNo && !string.IsNullOrWhiteSpace(grp.First))
            ChampionDeclared?.Invoke($"{grp.GroupKey}\n\nŞAMPİYON:  {grp.First}");

        // Notify view to refresh bracket auto-view
        BracketReady?.Invoke(grp);
    }

    /// <summary>Called from view to reset a played match winner.</summary>
    public void ResetMatch(int matchNo)
    {
        var grp = FindGroupForMatch(matchNo) ?? CurrentGroup;
        if (grp is null) return;
        TournamentBuilder.ResetWinner(grp, matchNo);
        // Setting null first forces a change notification, since the toolkit raises none when the
        // same object is assigned again.
        CurrentGroup = null;
        CurrentGroup = grp;
        if (_activeEventId > 0)
        {
            var evId    = _activeEventId;
            // Clears the stored result and then rewrites the group's bracket snapshot, in that
            // order, on a pool thread.
            _ = Task.Run(() => { _matchService.ResetMatchResult(evId, matchNo); _matchService.UpdateBracketSnapshot(evId, grp.GroupKey, grp); });
        }
        if (_tournamentState is not null)
            TournamentExportService.ExportMatchOrderCsv(_tournamentState);
        BracketReady?.Invoke(grp);
    }

    /// <summary>
    /// Returns null when neither the match nor a fallback group is found.
    /// </summary>
    public string? GetPrintSlipHtml(int matchNo)
    {
        var grp = FindGroupForMatch(matchNo) ?? CurrentGroup;
        if (grp is null) return null;
        var node = grp.Get(matchNo);
        if (node is null) return null;
        return TournamentExportService.BuildPrintSlipHtml(node, grp.CourtNo, grp.GroupKey);
    }

    /// <summary>
    /// Linear scan over the groups; when match numbers repeat, the first group holding the number
    /// wins.
    /// </summary>
    private TGroup? FindGroupForMatch(int matchNo)
    {
        if (_tournamentState is null) return null;
        foreach (var grp in _tournamentState.Groups.Values)
            if (grp.ByNo.ContainsKey(matchNo)) return grp;
        return null;
    }

    // ---- TkStrike bridge results poller -------------------------

    public void StartResultsPolling()
    {
        // Stops any earlier timer before a new one is made, so only the newest one ticks.
        _resultTimer?.Stop();
        // The results file as it stands belongs to the earlier brackets: only a later write is
        // read, so an old result never lands on a same-numbered match of the new draw.
        var results = Path.Combine(TournamentExportService.BridgeDir, "results.json");
        _lastResultJson = "";
        _lastResultMod  = File.Exists(results) ? File.GetLastWriteTime(results) : DateTime.MinValue;
        // A DispatcherTimer ticks on the UI thread, so the handler may touch bound properties and
        // collections directly.
        _resultTimer = new Avalonia.Threading.DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(2)
        };
        _resultTimer.Tick += OnResultTick;
        _resultTimer.Start();
    }

    /// <summary>
    /// Stops the timer and drops it; StartResultsPolling builds a new one.
    /// </summary>
    public void StopResultsPolling()
    {
        _resultTimer?.Stop();
        _resultTimer = null;
    }

    /// <summary>
    /// Reads the results file when its write time changes, skips content it has already seen, and
    /// applies one winner per change; every error is swallowed so the next tick tries again.
    /// </summary>
    private void OnResultTick(object? sender, EventArgs e)
    {
        try
        {
            var path = Path.Combine(TournamentExportService.BridgeDir, "results.json");
            if (!File.Exists(path)) return;

            var mod = File.GetLastWriteTime(path);
            if (mod == _lastResultMod) return;

            // The write time is kept only once the read succeeds, so a file still locked by the
            // writer is read again on the next tick.
            var json = File.ReadAllText(path, System.Text.Encoding.UTF8);
            _lastResultMod = mod;
            if (json == _lastResultJson) return;
            _lastResultJson = json;

            // A text search, not a JSON parse: it needs "key":"value" with no space after the
            // colon and no escaped quote in the value, and an unquoted number yields an empty
            // string.
            var matchNo = ExtractJsonStr(json, "matchNo");
            var winner  = ExtractJsonStr(json, "winner");
            if (string.IsNullOrWhiteSpace(matchNo) || string.IsNullOrWhiteSpace(winner)) return;

            // Any winner text other than BLUE, in any case, counts as a red win.
            var blueWins = winner.Equals("BLUE", StringComparison.OrdinalIgnoreCase);
            ApplyResultFromBridge(matchNo, blueWins);
        }
        catch { /* ignore read errors */ }
    }

    /// <summary>
    /// Finds the node whose id matches the bridge's match number, applies the winner once and
    /// stops; an already played match is left as it is.
    /// </summary>
    private void ApplyResultFromBridge(string matchNoStr, bool blueWins)
    {
        if (_tournamentState is null) return;

        foreach (var grp in _tournamentState.Groups.Values)
        {
            foreach (var node in grp.Nodes)
            {
                if (node.IsBye || node.IsVirtual) continue;
                // The id is SiraNo when set, otherwise the match number, so the bridge has to send
                // the same id the exported match order uses.
                var id = !string.IsNullOrWhiteSpace(node.SiraNo) ? node.SiraNo : node.MatchNo.ToString();
                if (id != matchNoStr) continue;
                if (node.IsPlayed) return; // already done

                TournamentBuilder.SetWinner(grp, node.MatchNo, blueWins);
                if (_activeEventId > 0)
                {
                    var evId    = _activeEventId;
                    var state   = _tournamentState;
                    var matchNo = node.MatchNo;
                    _ = Task.Run(() => _matchService.SaveMatchResult(evId, matchNo, blueWins, state));
                }
                TournamentExportService.ExportMatchOrderCsv(_tournamentState);
                CurrentGroup = grp;
                BracketReady?.Invoke(grp);
                StatusText = $"TkStrike → {matchNoStr} kazanan: {(blueWins ? "Mavi" : "Kırmızı")}";
                return;
            }
        }
    }

    /// <summary>
    /// Example: for {"matchNo":"12","winner":"RED"} and key matchNo the search text is "matchNo":"
    /// with its quotes, the start falls just after it, the next quote ends the value, and "12" is
    /// returned; a missing key or closing quote gives "".
    /// </summary>
    private static string ExtractJsonStr(string json, string key)
    {
        var search = "\"" + key + "\":\"";
        var idx = json.IndexOf(search, StringComparison.Ordinal);
        if (idx < 0) return "";
        var start = idx + search.Length;
        var end = json.IndexOf('"', start);
        return end < 0 ? "" : json[start..end];
    }

    // ---- Navigation / Export -------------------------------------

    [RelayCommand]
    private void Navigate(string page) => ActiveNav = page;

    [RelayCommand]
    private async Task LoadCsv()
    {
        if (OpenFileRequested is not null)
            await OpenFileRequested();
    }

    /// <summary>
    /// With a draw it exports the current brackets, scores included, and opens kura_live.html from
    /// the output folder; with no draw it opens an earlier copy of that file if one exists.
    /// </summary>
    [RelayCommand]
    private void SavePdf()
    {
        Directory.CreateDirectory(_outputDir);
        var path = Path.Combine(_outputDir, "kura_live.html");

        // Always regenerate from current bracket state (includes scores)
        if (_tournamentState is not null)
        {
            try
            {
                BracketPdfService.ExportAll(
                    _tournamentState, DemoMode, _outputDir,
                    TournamentName, TournamentDate, LogoPath);
                OpenPath(path);
            }
            catch (Exception ex) { StatusText = "PDF hatası: " + ex.Message[..Math.Min(80, ex.Message.Length)]; }
        }
        else if (File.Exists(path))
        {
            OpenPath(path);
        }
        else
        {
            StatusText = "Önce kura oluşturun.";
        }
    }

    [RelayCommand]
    private void SaveAccreditation()
    {
        // Accreditation covers only the selected group's athletes.
        if (SelectedGroup is null) { StatusText = "Grup seçilmedi."; return; }
        try
        {
            Directory.CreateDirectory(_outputDir);
            var path = AccreditationPdfService.Export(SelectedGroup.Athletes, SelectedGroup.Key, DemoMode, _outputDir);
            OpenPath(path);
        }
        catch (Exception ex) { StatusText = "Akreditasyon hatası: " + ex.Message[..Math.Min(80, ex.Message.Length)]; }
    }

    [RelayCommand]
    private void OpenOutputFolder()
    {
        Directory.CreateDirectory(_outputDir);
        OpenPath(_outputDir);
    }

    /// <summary>
    /// Opens a file or folder with the desktop's default program (xdg-open on Linux); a missing
    /// opener is reported in the status line.
    /// </summary>
    private void OpenPath(string path)
    {
        // A path that does not exist is ignored without a message.
        if (!File.Exists(path) && !Directory.Exists(path)) return;
        try
        {
            // UseShellExecute lets the operating system open the path with its associated program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                { FileName = path, UseShellExecute = true });
        }
        catch (Exception ex) { StatusText = "Açılamadı: " + ex.Message[..Math.Min(80, ex.Message.Length)]; }
    }

    // ---- Güncelleme ----------------------------------------------

    public async Task CheckForUpdatesAsync()
    {
        // Uses an 8-second timeout; "latest" is required, "downloadUrl" is optional, and any
        // failure, such as being offline or a bad reply, is swallowed.
        try
        {
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
            var json = await http.GetStringAsync(VersionCheckUrl);
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            var latest = root.GetProperty("latest").GetString() ?? "";
            var url    = root.TryGetProperty("downloadUrl", out var u) ? u.GetString() ?? "" : "";

            // Only a newer version sets the flags; an equal or older one leaves UpdateAvailable as
            // it was.
            if (CompareVersions(latest, CurrentVersion) > 0)
            {
                // Posts to the UI thread, since the await continuation may resume on another
                // thread.
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    LatestVersion     = latest;
                    UpdateDownloadUrl = url;
                    UpdateAvailable   = true;
                });
            }
        }
        catch { /* offline – sessizce geç */ }
    }

    /// <summary>
    /// Text that does not parse counts as 0.0, so an unreadable "latest" never reports an update.
    /// Example: "1.0.2" against "1.0.1" gives a positive result.
    /// </summary>
    private static int CompareVersions(string a, string b)
    {
        var va = Version.TryParse(a, out var va2) ? va2 : new Version(0, 0);
        var vb = Version.TryParse(b, out var vb2) ? vb2 : new Version(0, 0);
        return va.CompareTo(vb);
    }

    // ---- Bilgi & Yardım ------------------------------------------

    [RelayCommand]
    private void HelpPortal() => ActiveNav = "helpportal";

    [RelayCommand]
    private void VisitSite()
    {
    }

    // App writes the startup crash report here.
    private static string CrashReportPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "RensaBex_Crash_Report.txt");

    /// <summary>
    /// Opens the folder that holds the crash report, which is the desktop.
    /// </summary>
    [RelayCommand]
    private void ShowCrashReports()
    {
        var dir = Path.GetDirectoryName(CrashReportPath)!;
        if (Directory.Exists(dir)) OpenPath(dir);
    }

    [RelayCommand]
    private void ShowLastCrashReport()
    {
        if (File.Exists(CrashReportPath)) OpenPath(CrashReportPath);
        else StatusText = "Çökme raporu yok.";
    }

    [RelayCommand]
    private async Task CheckUpdates()
    {
        // The "up to date" message is shown whenever UpdateAvailable is still false after the
        // check.
        await CheckForUpdatesAsync();
        if (!UpdateAvailable)
            StatusText = "Güncel sürümü kullanıyorsunuz.";
    }

    [RelayCommand]
    private void WhatsNew()
    {
    }

    [RelayCommand]
    private void ReleaseNotes()
    {
    }

    // ---- Tournament DB -------------------------------------------

    [RelayCommand]
    private async Task NewTournament()
    {
        // A cancelled dialog changes nothing. Otherwise the new event becomes active, the roster
        // and draw are cleared, and the next CSV load imports into this event.
        if (NewTournamentRequested is null) return;
        var result = await NewTournamentRequested();
        if (result is null) return;

        _activeEventId  = result.EventId;
        _lastCsvPath    = "";
        TournamentName  = result.Name;
        // The month name follows the current culture.
        TournamentDate  = result.StartDate.ToString("dd MMMM yyyy");
        CourtCount      = result.CourtCount;
        LogoPath        = "";

        // Clear previous data
        _rawAthletes = new();
        RebuildGroups();
        FileLabel  = result.Name + "  (CSV bekleniyor)";
        // The roster is empty at this point.
        HasAthletes = false;
        StatusText  = $"✓ {result.Name} oluşturuldu — şimdi CSV yükleyebilirsiniz";
        Navigate("athletes");
    }

    [RelayCommand]
    private async Task OpenTournament()
    {
        if (OpenTournamentRequested is null) return;
        var dbPath = await OpenTournamentRequested();
        if (string.IsNullOrEmpty(dbPath)) return;

        IsBusy = true;
        StatusText = "Turnuva yükleniyor...";
        try
        {
            // The database work runs on a pool thread; the UI part is posted from inside, so
            // IsBusy may turn false before that posted part runs.
            await Task.Run(() => LoadTournamentFromDb(dbPath));
        }
        catch (Exception ex)
        {
            StatusText = "Hata: " + ex.Message[..Math.Min(80, ex.Message.Length)];
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Opens only the first event in the database, reads its athletes and saved bracket snapshots
    /// on the calling thread, then hands the rest to the UI thread.
    /// </summary>
    private void LoadTournamentFromDb(string dbPath)
    {
        // Opens the chosen file before the context is created, so the context reads that
        // tournament.
        DatabaseService.OpenTournamentDb(dbPath);
        using var db = DatabaseService.CreateContext();

        var ev = db.Events.FirstOrDefault();
        if (ev is null) return;

        _activeEventId  = ev.Id;

        // Load athletes
        var dbAthletes = db.Athletes.Where(a => a.EventId == ev.Id).OrderBy(a => a.Id).ToList();
        // Maps the database columns onto the CSV model, keeping the external id as ServerId.
        _rawAthletes   = dbAthletes.Select(a => new Models.Athlete
        {
            AdSoyad   = a.FullName,
            Kulup     = a.Club,
            Kategori  = a.AgeGroup,
            Siklet    = a.WeightClass,
            Cinsiyet  = a.Gender,
            ServerId  = a.ExternalId
        }).ToList();

        // Check for saved bracket snapshots
        var snapshots = db.Categories
            .Where(c => c.EventId == ev.Id && c.BracketSnapshot != null && c.BracketSnapshot != "")
            .Select(c => c.BracketSnapshot!)
            .ToList();

        // This method runs on a pool thread, so the bound properties and collections are set on
        // the UI thread.
        Dispatcher.UIThread.Post(() =>
        {
            // Rebuilds the groups first, which clears the draw, and only then restores the saved
            // brackets over it.
            TournamentName  = ev.Name;
            TournamentDate  = ev.StartDate.ToString("dd MMMM yyyy");
            CourtCount      = ev.CourtCount;
            LogoPath        = ev.LogoPath ?? "";
            FileLabel   = $"{ev.Name}  ({_rawAthletes.Count} sporcu)";
            HasAthletes = _rawAthletes.Count > 0;
            RebuildGroups();

            // Restore bracket from snapshots
            if (snapshots.Count > 0)
                RestoreBracketFromSnapshots(snapshots);

            StatusText = $"✓ {ev.Name} açıldı";
            // Opens the draw page when brackets were restored, otherwise the athletes page,
            // otherwise home.
            Navigate(HasResult ? "draw" : (HasAthletes ? "athletes" : "home"));
        });
    }

    /// <summary>
    /// Rebuilds _tournamentState from stored group JSON; a snapshot without a group key is dropped,
    /// and a repeated key keeps the last one. With nothing usable the state stays null.
    /// </summary>
    private void RestoreBracketFromSnapshots(List<string> snapshots)
    {
        _tournamentState = new TournamentState();
        foreach (var json in snapshots)
        {
            var grp = Services.MatchService.DeserializeGroup(json);
            if (grp is not null && !string.IsNullOrEmpty(grp.GroupKey))
                _tournamentState.Groups[grp.GroupKey] = grp;
        }
        if (_tournamentState.Groups.Count == 0) { _tournamentState = null; return; }

        // The first group in dictionary enumeration order is shown and gets the floor monitor
        // rows.
        var firstGrp = _tournamentState.Groups.Values.First();
        CurrentGroup = firstGrp;
        HasResult    = true;
        MatchRows.Clear();
        foreach (var node in firstGrp.Nodes.Where(n => n.Round == 0).OrderBy(n => n.MatchNo))
        {
            MatchRows.Add(new MatchRow
            {
                MatchNo  = node.MatchNo.ToString(),
                Blue     = node.BlueAd ?? "—", BlueClub  = node.BlueKulup ?? "",
                Red      = node.IsBye ? "Free draw" : node.RedAd ?? "—",
                RedClub  = node.IsBye ? "" : node.RedKulup ?? "",
                IsBye    = node.IsBye
            });
        }
        BracketReady?.Invoke(firstGrp);
        // Polling restarts with the current results file as the baseline.
        StartResultsPolling();

        var firstKey = Groups.FirstOrDefault(g => g.Key == firstGrp.GroupKey);
        // Selecting the group fires OnSelectedGroupChanged, which redraws only when the tournament
        // page is active.
        if (firstKey is not null) SelectedGroup = firstKey;
    }

    /// <summary>A failure reaches LoadFileAsync, which reports it in the status line.</summary>
    private void ImportCsvToActiveTournament()
    {
        // Imports into the event's first day; an event with no days gets no import.
        var days = _eventService.GetDays(_activeEventId);
        if (days.Count == 0) return;
        var dayId = days[0].Id;
        _eventService.ImportFromCsv(_activeEventId, _lastCsvPath, dayId);
    }
}

/// <summary>
/// Used both for the groups built from the roster, through Key, AthleteCount and Athletes, and as a
/// row in the database group list, through the fields below.
/// </summary>
public class GroupItem
{
    public string Key { get; set; } = "";
    public int AthleteCount { get; set; }
    public List<Models.Athlete> Athletes { get; set; } = new();
    /// <summary>
    /// Used as the display text in lists, e.g. "A | B | C  (4)".
    /// </summary>
    public override string  ToString()   => $"{Key}  ({AthleteCount})";

    // Row in the database group list. ExistsInDb false marks the placeholder added when the
    // database has no groups.
    public int Id { get; set; }
    public string GroupName { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public bool ExistsInDb { get; set; } = false;
}
