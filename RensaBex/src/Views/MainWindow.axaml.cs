/*
 * Answers the main view model's requests with UI. When a MainWindowViewModel is set as the data
 * context, Attach connects its events and callback properties to dialogs, file pickers and the two
 * bracket canvases. Dialog tasks created here are returned to the view model. The window also
 * refreshes the update banner whenever LatestVersion changes.
 */
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using RensaBex.Lang;
using RensaBex.Models;
using RensaBex.ViewModels;

namespace RensaBex.Views;

/// <summary>
/// The main window. Its code-behind supplies the dialogs and pickers the view model asks for.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        DataContextChanged += (_, _) => { if (DataContext is MainWindowViewModel vm) Attach(vm); };
    }

    private void Attach(MainWindowViewModel vm)
    {
        // A cancelled picker returns null, so nothing is loaded.
        vm.OpenFileRequested += async () =>
        {
            var path = await PickFileAsync(L.Get("SelectCsvFile"), "CSV", "*.csv");
            if (path != null) await vm.LoadFileAsync(path);
        };
        // This hook and the three accreditation hooks are assigned with =, which replaces any
        // earlier handler. The other hooks use += and add to their handlers.
        vm.EditAthleteRequested = a => new AthleteEditDialog(a).ShowDialog(this);
        vm.OpenTournamentRequested += () => new TournamentOpenDialog().ShowDialog<string?>(this);
        vm.NewTournamentRequested += () => NewTournamentDialog.ShowAsync(this);
        vm.DrawSetupRequested += () => DrawSetupDialog.ShowAsync(this, vm.CourtCount, vm.TournamentName, vm.TournamentDate);
        // The same group is drawn on both DrawBracketCanvas and TournamentBracketCanvas, so both
        // show the same bracket.
        vm.BracketReady += grp =>
        {
            BracketCanvas.Draw(DrawBracketCanvas, grp, vm.OnMatchCardClicked);
            BracketCanvas.Draw(TournamentBracketCanvas, grp, vm.OnMatchCardClicked);
        };
        // The dialog task is discarded. The view-model callbacks passed in carry out the winner,
        // reset and slip actions once the user chooses.
        vm.MatchClicked += m => _ = MatchManageDialog.ManageAsync(this, m.group, m.node,
            vm.ApplyWinner, vm.ResetMatch, vm.GetPrintSlipHtml);
        vm.ChampionDeclared += text => MatchManageDialog.ShowMessage(this, text);
        vm.AccredPage.EditPersonRequested   = p => AccredEditDialog.EditPersonAsync(this, p);
        vm.AccredPage.BrowseFileRequested   = f => AccreditationView.BrowseImageAsync(this, f);
        vm.AccredPage.OpenDesignerRequested = d => CardDesignerWindow.ShowAsync(this, d);

        vm.PropertyChanged += (_, e) =>
        {
            // Only LatestVersion changes update the banner. Its text is the localized
            // UpdateAvailable format with the version filled in.
            if (e.PropertyName == nameof(MainWindowViewModel.LatestVersion))
                UpdateBanner.Text = string.Format(L.Get("UpdateAvailable"), vm.LatestVersion);
        };
    }

    /// <summary>A single-file open picker; null when cancelled.</summary>
    public async Task<string?> PickFileAsync(string title, string typeName, params string[] patterns)
    {
        // Only one file may be chosen, filtered by the given patterns under a single type name.
        // The first result's local path is returned.
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = false,
            FileTypeFilter = [new FilePickerFileType(typeName) { Patterns = patterns }],
        });
        return files.Count > 0 ? files[0].Path.LocalPath : null;
    }
}
