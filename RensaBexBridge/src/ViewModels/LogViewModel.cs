/*
 * Keeps a capped in-memory log and shows only the entries matching a chosen level. Add classifies
 * each message by its marker text, stores it in _all, and copies it into the bound Entries
 * collection only if it passes the filter. Changing LevelFilter rebuilds Entries from _all. Save
 * writes only the visible entries to a file the user picks.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace RensaBex.Bridge.ViewModels;

public class LogEntry
{
    public string Text  { get; set; } = "";
    public string Color { get; set; } = "#94a3b8";
    public string Level { get; set; } = "INFO";
}

public partial class LogViewModel : ViewModelBase
{
    public ObservableCollection<LogEntry> Entries { get; } = new();

    /// <summary>
    /// "Tümü" turns filtering off in Shows; any other value must equal a LogEntry.Level exactly.
    /// </summary>
    [ObservableProperty] private string _levelFilter = "Tümü";
    public string[] Levels { get; } = { "Tümü", "INFO", "WARN", "ERROR", "REQ" };

    /// <summary>Every entry, up to the cap; Entries shows those of the chosen level.</summary>
    private readonly List<LogEntry> _all = new();

    private bool Shows(LogEntry e) => LevelFilter == "Tümü" || e.Level == LevelFilter;

    /// <summary>
    /// Rebuilds from _all rather than from Entries, so entries hidden by an earlier filter
    /// reappear.
    /// </summary>
    partial void OnLevelFilterChanged(string value)
    {
        Entries.Clear();
        foreach (var e in _all.Where(Shows)) Entries.Add(e);
    }

    public void Add(string msg)
    {
        // The check runs before the new entry is added, so the list settles at 5001: at 5001 the
        // oldest is dropped and then the new one is added. Remove on Entries does nothing if the
        // oldest entry was filtered out.
        if (_all.Count > 5000) { Entries.Remove(_all[0]); _all.RemoveAt(0); }
        // Markers are tested in this order, so a message containing both "[ERROR]" and "[WARN]"
        // becomes ERROR; a message with no marker is INFO.
        var (level, color) = msg.Contains("[ERROR]") ? ("ERROR", "#f87171") :
                             msg.Contains("[WARN]")  ? ("WARN", "#fbbf24") :
                             msg.Contains("REQ:")    ? ("REQ", "#60a5fa") : ("INFO", "#94a3b8");
        var entry = new LogEntry { Text = msg, Color = color, Level = level };
        _all.Add(entry);
        if (Shows(entry)) Entries.Add(entry);
    }

    [RelayCommand] private void Clear() { Entries.Clear(); _all.Clear(); }

    [RelayCommand] private async System.Threading.Tasks.Task Save()
    {
        // Without a desktop lifetime or a main window there is no storage provider, so the save
        // does nothing; a cancelled picker also returns null below.
        var top = TopLevel.GetTopLevel((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow);
        if (top == null) return;
        var file = await top.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions {
            Title = "Log kaydet",
            SuggestedFileName = "rensabex-bridge.log",
            FileTypeChoices = new[] { new FilePickerFileType("Text") { Patterns = new[] { "*.txt" } } }
        });
        if (file == null) return;
        // Only entries that pass the current level filter are written, one Text per line.
        var lines = Entries.Select(e => e.Text).ToList();
        await System.IO.File.WriteAllLinesAsync(file.Path.LocalPath, lines);
    }
}
