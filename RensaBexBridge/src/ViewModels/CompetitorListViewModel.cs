/*
 * Builds the competitor list screen from the bridge loader's data, with rows narrowed by a
 * case-insensitive search over name and club and by a category dropdown that is rebuilt from the
 * data. A change to the search text, a change to the category, or the loader's Changed event all
 * lead into Reload. Reload rebuilds the category list and the rows from scratch and then sets the
 * total.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Bridge.Services;

namespace RensaBex.Bridge.ViewModels;

public partial class CompetitorListViewModel : ViewModelBase
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalText))]
    private int _total;

    public string TotalText => $"Toplam: {Total} sporcu";

    [ObservableProperty]
    private string _selectedCat;

    public ObservableCollection<CompetitorRowVm> Rows { get; } = new();
    public ObservableCollection<string> CatList { get; } = new();

    [ObservableProperty]
    private string _searchText = "";

    partial void OnSearchTextChanged(string value) => Reload();
    partial void OnSelectedCatChanged(string value) => Reload();

    public CompetitorListViewModel()
    {
        // "Tümü" is the entry that means no category filter; Reload adds it back every time and
        // compares against it literally.
        CatList.Add("Tümü");
        SelectedCat = "Tümü";
        // The handler posts Reload through the UI dispatcher, so the bound collections are edited
        // on the UI thread whatever thread raises Changed.
        BridgeService.Instance.Loader.Changed += () =>
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(Reload);
        Reload();
    }

    [RelayCommand]
    private void Reload()
    {
        var loader = BridgeService.Instance.Loader;

        // Update category dropdown
        var cats = new HashSet<string> { "Tümü" };
        foreach (var c in loader.Competitors.Values) cats.Add(c.Category);
        var oldCat = SelectedCat;
        CatList.Clear();
        foreach (var c in cats) CatList.Add(c);
        // Keeps the earlier choice if that category still exists, otherwise resets to "Tümü". For
        // example, once no "Minik" competitor remains, a "Minik" selection falls back. Assigning a
        // different value fires OnSelectedCatChanged, which runs Reload again.
        SelectedCat = cats.Contains(oldCat ?? "") ? oldCat : "Tümü";

        // An empty or all-space search skips the text filter below; otherwise a competitor passes
        // if its name or club contains the text.
        var search = SearchText.ToLower().Trim();
        Rows.Clear();

        foreach (var c in loader.Competitors.Values)
        {
            if (!string.IsNullOrEmpty(search) &&
                !c.FullName.ToLower().Contains(search) &&
                !c.Club.ToLower().Contains(search)) continue;

            // A null selection is treated like "Tümü" and shows every category.
            if (SelectedCat != "Tümü" && SelectedCat != null && c.Category != SelectedCat) continue;

            Rows.Add(new CompetitorRowVm
            {
                Name     = c.FullName,
                Club     = c.Club,
                Category = c.Category,
                Weight   = c.WeightClass,
                Gender   = c.Gender,
            });
        }

        Total = Rows.Count;
    }
}

public class CompetitorRowVm
{
    public string Name     { get; set; } = "";
    public string Club     { get; set; } = "";
    public string Category { get; set; } = "";
    public string Weight   { get; set; } = "";
    public string Gender   { get; set; } = "";
}
