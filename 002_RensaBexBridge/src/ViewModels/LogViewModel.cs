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
}

public partial class LogViewModel : ViewModelBase
{
    public ObservableCollection<LogEntry> Entries { get; } = new();

    [ObservableProperty] private string _levelFilter = "Tümü";
    public string[] Levels { get; } = { "Tümü", "INFO", "WARN", "ERROR", "REQ" };

    public void Add(string msg)
    {
        if (Entries.Count > 5000) Entries.RemoveAt(0);
        var color = msg.Contains("[ERROR]") ? "#f87171" :
                    msg.Contains("[WARN]")  ? "#fbbf24" :
                    msg.Contains("REQ:")    ? "#60a5fa" : "#94a3b8";
        Entries.Add(new LogEntry { Text = msg, Color = color });
    }

    [RelayCommand] private void Clear() => Entries.Clear();

    [RelayCommand] private async System.Threading.Tasks.Task Save()
    {
        var top = TopLevel.GetTopLevel((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow);
        if (top == null) return;
        var file = await top.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions {
            Title = "Log kaydet",
            SuggestedFileName = "rensabex-bridge.log",
            FileTypeChoices = new[] { new FilePickerFileType("Text") { Patterns = new[] { "*.txt" } } }
        });
        if (file == null) return;
        var lines = Entries.Select(e => e.Text).ToList();
        await System.IO.File.WriteAllLinesAsync(file.Path.LocalPath, lines);
    }
}
