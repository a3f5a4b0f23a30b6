using CommunityToolkit.Mvvm.ComponentModel;

namespace RensaBex.Models;

/// <summary>
/// One competitor as read from the roster CSV (AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId).
/// ServerId carries the CompetitorId column. Changes notify, so the athlete list shows an edit.
/// </summary>
public partial class Athlete : ObservableObject
{
    [ObservableProperty] private string _adSoyad  = "";
    [ObservableProperty] private string _kulup    = "";
    [ObservableProperty] private string _kategori = "";
    [ObservableProperty] private string _siklet   = "";
    [ObservableProperty] private string _cinsiyet = "";
    [ObservableProperty] private string _serverId = "";
}
