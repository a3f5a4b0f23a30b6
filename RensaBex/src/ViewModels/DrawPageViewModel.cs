/*
 * Loads athletes from a CSV path on a background task, groups them by (Cinsiyet, Kategori,
 * Siklet), and builds a random single-group bracket for the selected group. LoadFileAsync replaces
 * the athlete list and calls RebuildGroups, which discards any earlier draw and selects the first
 * group. GenerateDraw passes that group through DrawService and TournamentBuilder, keeps the
 * resulting TGroup in CurrentGroup, lists its first-round matches in MatchRows, raises
 * BracketReady and then exports. Later winner changes act on CurrentGroup and raise BracketReady
 * again so listeners redraw.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Models;
using RensaBex.Services;

namespace RensaBex.ViewModels;

public partial class DrawPageViewModel : ViewModelBase
{
    [ObservableProperty] private string _fileLabel  = "";
    [ObservableProperty] private string _statusText = "";
    [ObservableProperty] private bool   _hasAthletes;
    [ObservableProperty] private bool   _isBusy;
    /// <summary>
    /// GroupLabel and GroupCount are computed from SelectedGroup, so changing it must also raise
    /// change notifications for both.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(GroupLabel), nameof(GroupCount))]
    private GroupItem? _selectedGroup;
    [ObservableProperty] private bool  _hasGroups;
    [ObservableProperty] private bool  _hasResult;
    [ObservableProperty] private TGroup? _currentGroup;

    public bool DemoMode { get; set; } = false;

    private List<Athlete> _allAthletes = new();
    public ObservableCollection<GroupItem>  Groups       { get; } = new();
    public ObservableCollection<MatchRow>   MatchRows    { get; } = new();

    public string GroupLabel => SelectedGroup?.Key ?? "—";
    public string GroupCount => SelectedGroup == null ? "" : $"{SelectedGroup.AthleteCount} sporcu seçili";

    public event Action<TGroup>?                              BracketReady;
    public event Action<(TGroup group, TNode node)>?          MatchClicked;

    public async Task LoadFileAsync(string path)
    {
        IsBusy     = true;
        StatusText = "Yükleniyor...";
        try
        {
            _allAthletes = await Task.Run(() => CsvService.Load(path));

            FileLabel  = Path.GetFileName(path) + $"  ({_allAthletes.Count} sporcu)";
            HasAthletes = _allAthletes.Count > 0;

            RebuildGroups();
            StatusText = HasAthletes ? "" : "Dosyada sporcu bulunamadı.";
        }
        catch (Exception ex)
        {
            // Keeps at most the first 80 characters of the message; Math.Min stops the range from
            // going past a shorter message, so a 30-character message is shown whole.
            StatusText  = "Hata: " + ex.Message[..Math.Min(80, ex.Message.Length)];
            HasAthletes = false;
        }
        finally { IsBusy = false; }
    }

    private void RebuildGroups()
    {
        // Clearing rows, result and CurrentGroup here keeps a bracket from the previous file from
        // staying on screen, or receiving winner updates, after a reload.
        Groups.Clear();
        MatchRows.Clear();
        HasResult    = false;
        CurrentGroup = null;

        // Athletes sharing all three values form one group, and the ordering gives a stable list
        // sorted by Cinsiyet, then Kategori, then Siklet.
        var grouped = _allAthletes
            .GroupBy(a => (a.Cinsiyet, a.Kategori, a.Siklet))
            .OrderBy(g => g.Key.Cinsiyet)
            .ThenBy(g => g.Key.Kategori)
            .ThenBy(g => g.Key.Siklet);

        foreach (var g in grouped)
            Groups.Add(new GroupItem
            {
                Key          = $"{g.Key.Cinsiyet} | {g.Key.Kategori} | {g.Key.Siklet}",
                AthleteCount = g.Count(),
                Athletes     = g.ToList()
            });

        HasGroups     = Groups.Count > 0;
        // With no groups this is null, which makes GenerateDraw return without doing anything.
        SelectedGroup = Groups.FirstOrDefault();
    }

    [RelayCommand]
    private void GenerateDraw()
    {
        if (SelectedGroup == null) return;
        IsBusy     = true;
        StatusText = "";
        try
        {
            var matches = DrawService.MakeRandomDraw(SelectedGroup.Athletes, 0);

            string key      = SelectedGroup.Key;
            // The same Key string indexes the court map, the draw and the result lookup below; the
            // lone group is put on court 1.
            var    courtAssign = new Dictionary<string, int> { { key, 1 } };
            var    draw        = new Dictionary<string, List<Match>> { { key, matches } };
            var    result      = TournamentBuilder.Build(draw, courtAssign);

            if (!result.Groups.TryGetValue(key, out var tGroup))
            { StatusText = "Bracket oluşturulamadı."; return; }

            CurrentGroup = tGroup;

            MatchRows.Clear();
            // Only round-zero nodes are listed, so the grid shows first-round pairings and later
            // rounds appear only in the bracket.
            foreach (var nd in tGroup.Nodes
                .Where(nd => nd.Round == 0)
                .OrderBy(nd => nd.MatchNo))
            {
                MatchRows.Add(new MatchRow
                {
                    MatchNo   = (nd.MatchNo % 1000).ToString(),
                    Blue      = nd.BlueAd ?? "—",
                    BlueClub  = nd.BlueKulup ?? "",
                    Red       = nd.IsBye ? "BYE" : (nd.RedAd ?? "—"),
                    RedClub   = nd.IsBye ? "" : (nd.RedKulup ?? ""),
                    IsBye     = nd.IsBye
                });
            }

            HasResult = true;
            BracketReady?.Invoke(tGroup);

            // Export runs after the bracket is raised, so if it throws, the bracket stays shown
            // and only StatusText reports the error.
            BridgeCsvExportService.Export(tGroup, SelectedGroup.Athletes, key);
        }
        catch (Exception ex) { StatusText = "Hata: " + ex.Message; }
        finally { IsBusy = false; }
    }

    /// <summary>Kart tıklandı — MainWindow'daki modal'ı aç.</summary>
    public void OnMatchCardClicked(TNode node)
    {
        // Bye nodes have no opponent, so clicking them opens nothing.
        if (CurrentGroup == null || node.IsBye) return;
        MatchClicked?.Invoke((CurrentGroup, node));
    }

    /// <summary>Modal'dan skor gelince grid'i güncelle.</summary>
    public void ApplyWinner(int matchNo, bool blueWins)
    {
        if (CurrentGroup == null) return;
        // BracketReady is raised again after the winner is set so listeners redraw the updated
        // CurrentGroup.
        TournamentBuilder.SetWinner(CurrentGroup, matchNo, blueWins);
        BracketReady?.Invoke(CurrentGroup);
    }

    public void ResetWinner(int matchNo)
    {
        if (CurrentGroup == null) return;
        TournamentBuilder.ResetWinner(CurrentGroup, matchNo);
        BracketReady?.Invoke(CurrentGroup);
    }
}

/// <summary>
/// Flat display row for one first-round match; a bye row has Red set to "BYE" and an empty RedClub.
/// </summary>
public class MatchRow
{
    public string MatchNo   { get; set; } = "";
    public string Blue      { get; set; } = "";
    public string BlueClub  { get; set; } = "";
    public string Red       { get; set; } = "";
    public string RedClub   { get; set; } = "";
    public bool   IsBye     { get; set; }
}
