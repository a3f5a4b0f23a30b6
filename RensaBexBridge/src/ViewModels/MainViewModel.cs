/*
 * Root view model that owns one instance of each page, switches CurrentPage between them, and
 * connects the bridge service singleton to the UI. Service status and log events are re-dispatched
 * onto the UI thread before they touch bound properties, and then the service is started.
 */
using System;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Bridge.Services;

namespace RensaBex.Bridge.ViewModels;

public partial class MainViewModel : ViewModelBase
{
    [ObservableProperty] private ViewModelBase _currentPage;
    [ObservableProperty] private bool _isRunning;

    public DashboardViewModel Dashboard { get; } = new();
    public MatchListViewModel Matches { get; } = new();
    public CompetitorListViewModel Competitors { get; } = new();
    public SettingsViewModel Settings { get; } = new();
    public LogViewModel Logs { get; } = new();

    [ObservableProperty] private string _statusText = "○ Servis Durduruldu";

    public MainViewModel()
    {
        _currentPage = Dashboard;

        // The handlers are attached before Start, so status changes and log lines raised during
        // startup are not missed.
        BridgeService.Instance.StatusChanged += running => Dispatcher.UIThread.InvokeAsync(() => {
            IsRunning = running;
            StatusText = running ? "● Servis Çalışıyor" : "○ Servis Durduruldu";
        });

        BridgeService.Instance.LogMessage += msg => Dispatcher.UIThread.InvokeAsync(() => Logs.Add(msg));

        // A failed start is logged instead of rethrown, so the window still opens with the stopped
        // status text.
        try { BridgeService.Instance.Start(); } catch (Exception ex) { Logs.Add($"[ERROR] Servis başlatılamadı: {ex.Message}"); }
    }

    [RelayCommand] public void ShowDashboard() => CurrentPage = Dashboard;
    [RelayCommand] public void ShowMatches() => CurrentPage = Matches;
    [RelayCommand] public void ShowCompetitors() => CurrentPage = Competitors;
    [RelayCommand] public void ShowSettings() => CurrentPage = Settings;
    [RelayCommand] public void ShowLogs() => CurrentPage = Logs;
}
