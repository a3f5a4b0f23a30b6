/*
 * Shows the saved tournament files in a picker dialog and reports the user's choice through events
 * instead of acting on it. The constructor fills the list once from DatabaseService. Each command
 * raises Selected with a file path, NewRequested or Cancelled, and the owner that subscribes
 * decides what happens next.
 */
using System.Collections.ObjectModel;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Services;

namespace RensaBex.ViewModels;

public partial class TournamentOpenViewModel : ViewModelBase
{
    public ObservableCollection<TournamentFile> Tournaments { get; } = new();
    public bool IsEmpty => Tournaments.Count == 0;

    public TournamentOpenViewModel()
    {
        foreach (var t in DatabaseService.GetSavedTournaments())
            Tournaments.Add(t);
        // IsEmpty is computed, so nothing refreshes it on its own; it is raised by hand once the
        // list has been filled.
        OnPropertyChanged(nameof(IsEmpty));
    }

    [RelayCommand]
    private void Select(TournamentFile file)
    {
        this.Selected?.Invoke(file.Path);
    }

    [RelayCommand]
    private async Task Browse()
    {
        // A file picker needs a classic desktop lifetime with a main window, so without one the
        // command does nothing.
        if (Avalonia.Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime { MainWindow: { } window })
            return;

        var picker = window.StorageProvider;
        var opts = new FilePickerOpenOptions
        {
            Title = "Turnuva Dosyası Seç",
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType("RensaBex Turnuva")
                {
                    Patterns = ["*.db"],
                }
            ],
            SuggestedStartLocation = await window.StorageProvider.TryGetFolderFromPathAsync(
                DatabaseService.TurnuvalarDir),
        };

        var result = await picker.OpenFilePickerAsync(opts);
        // An empty result means the picker was dismissed, so no event is raised.
        if (result.Count > 0)
            this.Selected?.Invoke(result[0].Path.LocalPath);
    }

    /// <summary>New closes the dialog and starts the new-tournament flow (the dialog does it).</summary>
    [RelayCommand]
    private void New() => this.NewRequested?.Invoke();

    [RelayCommand]
    private void Cancel()
    {
        this.Cancelled?.Invoke();
    }

    public event Action<string>? Selected;
    public event Action? Cancelled;
    public event Action? NewRequested;
}
