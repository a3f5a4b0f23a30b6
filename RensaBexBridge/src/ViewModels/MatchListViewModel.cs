/*
 * Builds the match table from the bridge service's loader, filtered by mat and by category. Reload
 * takes a snapshot of the match list, rebuilds the category choices from the home competitors, and
 * then refills Rows with display names and completeness status. It runs on construction, on each
 * loader Changed event (marshalled to the UI thread), and whenever either selection changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Bridge.Services;

namespace RensaBex.Bridge.ViewModels;

public class MatchRowVm
{
    public string MatchNo { get; set; } = "";
    public string Mat { get; set; } = "";
    public string Round { get; set; } = "";
    public string Phase { get; set; } = "";
    public string Home { get; set; } = "";
    public string Away { get; set; } = "";
    public string Status { get; set; } = "";
    public string StatusColor { get; set; } = "";
}

public partial class MatchListViewModel : ViewModelBase
{
    public ObservableCollection<MatchRowVm> Rows { get; } = new();
    public ObservableCollection<string> MatList { get; } = new();
    public ObservableCollection<string> CatList { get; } = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalText))]
    private int _total;

    public string TotalText => $"Toplam: {Total} maç";

    [ObservableProperty] private string? _selectedMat;
    [ObservableProperty] private string? _selectedCat;

    public MatchListViewModel()
    {
        MatList.Add("Tümü");
        // Mats are fixed at 1 to 8; matches on any other mat number appear only under "Tümü".
        for (int i = 1; i <= 8; i++) MatList.Add($"Mat {i}");
        // Setting the selection here already fires OnSelectedMatChanged and so a Reload, as does
        // the category assignment below.
        SelectedMat = "Tümü";

        CatList.Add("Tümü");
        SelectedCat = "Tümü";

        BridgeService.Instance.Loader.Changed += () =>
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(Reload);

        Reload();
    }

    [RelayCommand]
    private void Reload()
    {
        var loader = BridgeService.Instance.Loader;
        List<Models.MatchData> all;
        // The copy is taken under a lock on the list, so the loops below never iterate it while it
        // changes; Competitors is read without that lock.
        lock (loader.Matches)
            all = new List<Models.MatchData>(loader.Matches);

        // Categories come only from home competitors; a match whose home id is unknown adds no
        // category.
        var cats = new HashSet<string> { "Tümü" };
        foreach (var m in all)
            if (loader.Competitors.TryGetValue(m.HomeCompetitorId, out var c))
                cats.Add(c.Category);

        var prevCat = SelectedCat;
        CatList.Clear();
        foreach (var c in cats) CatList.Add(c);
        // Keeps the previous category if it still exists, otherwise falls back to "Tümü"; a
        // changed value triggers OnSelectedCatChanged and a nested Reload.
        SelectedCat = cats.Contains(prevCat ?? "") ? prevCat : "Tümü";

        Rows.Clear();

        foreach (var m in all)
        {
            if (SelectedMat != "Tümü" && SelectedMat != null)
                if ($"Mat {m.MatNo}" != SelectedMat) continue;

            if (SelectedCat != "Tümü" && SelectedCat != null)
                if (!loader.Competitors.TryGetValue(m.HomeCompetitorId, out var hc) ||
                    hc.Category != SelectedCat) continue;

            // An unknown id is shown as the raw competitor id instead of a name.
            var home = loader.Competitors.TryGetValue(m.HomeCompetitorId, out var hc2) ? hc2.FullName : m.HomeCompetitorId;
            var away = loader.Competitors.TryGetValue(m.AwayCompetitorId, out var ac2) ? ac2.FullName : m.AwayCompetitorId;

            Rows.Add(new MatchRowVm
            {
                MatchNo     = m.MatchNo,
                Mat         = $"Mat {m.MatNo}",
                Round       = $"{m.RoundNo}",
                Phase       = m.Phase,
                Home        = home,
                Away        = away,
                Status      = m.IsComplete ? "Hazır" : "Eksik",
                StatusColor = m.IsComplete ? "#22c55e" : "#ef4444"
            });
        }

        // Counts only the filtered rows, not all matches, and refreshes TotalText through the
        // NotifyPropertyChangedFor attribute.
        Total = Rows.Count;
    }

    partial void OnSelectedMatChanged(string? value) => Reload();
    partial void OnSelectedCatChanged(string? value) => Reload();
}
