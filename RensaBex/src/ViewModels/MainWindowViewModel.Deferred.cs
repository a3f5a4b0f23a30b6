using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows.Input;
using Avalonia.Threading;
using RensaBex.Lang;
using RensaBex.Services;

namespace RensaBex.ViewModels;

public partial class MainWindowViewModel
{
    /// <summary>
    /// Auto-scan of the output folder (SettingsAutoCsv): on the home page, while no roster,
    /// tournament or drawing database is loaded, the newest CSV there that holds athletes is
    /// loaded as if picked with Load CSV. A loaded roster is never replaced, and no other page is
    /// left for the athlete list.
    /// </summary>
    private void LoadCsvsFromFolder(bool isDbOpened)
    {
        if (isDbOpened || !IsHomeActive || _activeEventId > 0 || _lastCsvPath.Length > 0 || !Directory.Exists(_outputDir)) return;
        var csv = new DirectoryInfo(_outputDir).GetFiles("*.csv")
            .OrderByDescending(f => f.LastWriteTimeUtc)
            .FirstOrDefault(f => CsvService.Load(f.FullName).Count > 0);
        if (csv != null) Dispatcher.UIThread.Post(() => _ = LoadFileAsync(csv.FullName));
    }

    /// <summary>
    /// The deferred language check after start: with a network, the LocalizationManager language
    /// read at start is made current again (a code without a table is ignored) and the language
    /// selection shows it. Offline nothing changes.
    /// </summary>
    public void PerformLanguageCheckIfOnline(string initialLang)
    {
        if (!NetworkInterface.GetIsNetworkAvailable()) return;
        var lm = LocalizationManager.Instance;
        lm.CurrentLanguage = initialLang;
        lm.SyncSelectedLanguage();
    }

    // The settings page is made with the window, before the background licence check ends, so it
    // reads the licence state again whenever it is opened.
    partial void OnActiveNavChanged(string value)
    {
        if (value == "settings") _settingsPage?.RefreshLicenseInfo();
    }
}

/// <summary>Opens the pool application: the program or file given as the parameter, with the desktop's opener.</summary>
public class OpenPoolAppCommand : ICommand
{
    public event EventHandler? CanExecuteChanged;
    public bool CanExecute(object? parameter) => true;
    public void Execute(object? parameter)
    {
        if (parameter is string path && File.Exists(path))
            Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true });
    }
}
