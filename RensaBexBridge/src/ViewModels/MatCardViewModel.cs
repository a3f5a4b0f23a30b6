/*
 * Holds the bindable models behind the dashboard's mat cards: each card has a mat number and a
 * collection of match rows. Each row derives its status label and colour from IsPlaying.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace RensaBex.Bridge.ViewModels;

public partial class MatCardViewModel : ObservableObject
{
    [ObservableProperty]
    private int _matNo;

    public ObservableCollection<MatchRowViewModel> MatchRows { get; } = new();
}

public partial class MatchRowViewModel : ObservableObject
{
    [ObservableProperty]
    private string _matchNo = "";

    [ObservableProperty]
    private string _home = "";

    [ObservableProperty]
    private string _away = "";

    [ObservableProperty]
    private bool _isPlaying;

    /// <summary>
    /// These computed properties have no generated notification, so OnIsPlayingChanged raises it
    /// for both.
    /// </summary>
    public string StatusText => IsPlaying ? "● OYNANIYOR" : "○ HAZIR";
    public string StatusColor => IsPlaying ? "#22c55e" : "#94a3b8";

    partial void OnIsPlayingChanged(bool value)
    {
        OnPropertyChanged(nameof(StatusText));
        OnPropertyChanged(nameof(StatusColor));
    }
}
