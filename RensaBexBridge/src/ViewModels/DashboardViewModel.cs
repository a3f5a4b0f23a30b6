/*
 * Drives the dashboard: it mirrors the bridge service's running state into labels and colours,
 * shows match and competitor counts, and fills one card per configured mat with that mat's
 * matches. Service status changes, loader Changed events and a timer every 3000 ms all post work
 * to the Avalonia UI thread. There RefreshStats recomputes the counts, rebuilds the cards if the
 * configured mat count changed, and refills each card's rows. The two commands just delegate to
 * BridgeService.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Bridge.Services;
using RensaBex.Bridge.Csv;
using RensaBex.Bridge.ViewModels;

namespace RensaBex.Bridge.ViewModels;

public partial class DashboardViewModel : ViewModelBase
{
    [ObservableProperty]
    private bool _isRunning;

    [ObservableProperty]
    private string _statusText = "○ SERVİS DURDURULDU";

    /// <summary>
    /// Hex colour strings; red and green swap between the status badge and the toggle button, which
    /// shows the opposite action.
    /// </summary>
    [ObservableProperty]
    private string _statusColor = "#ef4444";

    [ObservableProperty]
    private string _toggleBtnText = "Başlat";

    [ObservableProperty]
    private string _toggleBtnColor = "#22c55e";

    [ObservableProperty]
    private int _matchCount;

    [ObservableProperty]
    private int _competitorCount;

    [ObservableProperty]
    private string _lastUpdate = "—";

    [ObservableProperty]
    private string _portText = "Port: 8086";

    [ObservableProperty]
    private string _listenUrl = "http://localhost:8086";

    public ObservableCollection<MatCardViewModel> MatCards { get; } = new();

    /// <summary>
    /// Held in a field so the timer stays referenced and keeps firing.
    /// </summary>
    private System.Threading.Timer? _refreshTimer;

    public DashboardViewModel()
    {
        BridgeService.Instance.StatusChanged += running =>
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => UpdateStatus(running));

        BridgeService.Instance.Loader.Changed += () =>
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(RefreshStats);

        PortText = $"Port: {Config.AppConfig.Instance.Port}";
        BuildMatCards();
        UpdateStatus(BridgeService.Instance.IsRunning);

        // A due time of 0 triggers a first refresh at once; timer callbacks run off the UI thread,
        // hence the dispatcher.
        _refreshTimer = new System.Threading.Timer(_ =>
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(RefreshStats),
            null, 0, 3000);
    }

    [RelayCommand]
    private void ToggleService()
    {
        if (BridgeService.Instance.IsRunning)
            BridgeService.Instance.Stop();
        else
            BridgeService.Instance.Start();
    }

    [RelayCommand]
    private void ReloadCsv()
    {
        BridgeService.Instance.ReloadCsv();
    }

    private void UpdateStatus(bool running)
    {
        IsRunning = running;
        StatusText = running ? "● SERVİS ÇALIŞIYOR" : "○ SERVİS DURDURULDU";
        StatusColor = running ? "#22c55e" : "#ef4444";
        ToggleBtnText = running ? "Durdur" : "Başlat";
        ToggleBtnColor = running ? "#ef4444" : "#22c55e";

        // When stopped, or when Server is null, ListenUrl keeps its last value, which starts as
        // localhost:8086.
        if (running && BridgeService.Instance.Server != null)
            ListenUrl = BridgeService.Instance.Server.ListenUrl;

        RefreshStats();
    }

    private void RefreshStats()
    {
        var loader = BridgeService.Instance.Loader;
        MatchCount = loader.TotalActiveMatches();
        CompetitorCount = loader.Competitors.Count;
        // This stamps the last refresh, not the last data change, since the timer calls this every
        // 3 s.
        LastUpdate = "Son: " + System.DateTime.Now.ToString("HH:mm:ss");
        RebuildIfChanged();
        UpdateMatCards();
    }

    /// <summary>
    /// Mat count the cards were last built for; BuildMatCards also sets it.
    /// </summary>
    private int _lastMatCount = -1;
    private void RebuildIfChanged()
    {
        // Reloads the configuration on each refresh, so a changed mat count takes effect within
        // one timer tick.
        Config.AppConfig.Instance.Load();
        var current = Config.AppConfig.Instance.MatCount;
        if (current != _lastMatCount)
        {
            _lastMatCount = current;
            BuildMatCards();
        }
    }

    private void BuildMatCards()
    {
        MatCards.Clear();
        var count = Config.AppConfig.Instance.MatCount;
        _lastMatCount = count;
        // Cards are numbered from 1; for example, MatCount 4 gives mats 1 to 4, and zero or a
        // negative count gives no cards.
        for (int i = 1; i <= count; i++)
            MatCards.Add(new MatCardViewModel { MatNo = i });
    }

    private void UpdateMatCards()
    {
        var loader = BridgeService.Instance.Loader;
        foreach (var card in MatCards)
        {
            var matches = loader.GetMatchesByMat(card.MatNo);

            card.MatchRows.Clear();
            // Shows at most three matches per mat, in the loader's order, and marks the first as
            // playing.
            for (int i = 0; i < Math.Min(3, matches.Count); i++)
            {
                var m = matches[i];
                // An unknown competitor ID is shown as the raw ID instead of a name.
                var h = loader.Competitors.TryGetValue(m.HomeCompetitorId, out var ch) ? ch.FullName : m.HomeCompetitorId;
                var a = loader.Competitors.TryGetValue(m.AwayCompetitorId, out var ca) ? ca.FullName : m.AwayCompetitorId;

                card.MatchRows.Add(new MatchRowViewModel
                {
                    MatchNo  = "Maç #" + m.MatchNo,
                    Home     = h,
                    Away     = a,
                    IsPlaying = i == 0
                });
            }

            // A mat with no matches gets a single placeholder row so the card is not empty.
            if (matches.Count == 0)
                card.MatchRows.Add(new MatchRowViewModel { MatchNo = "—", Home = "", Away = "", IsPlaying = false });
        }
    }
}
