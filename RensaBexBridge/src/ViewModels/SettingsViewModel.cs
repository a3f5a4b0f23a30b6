/*
 * Edits the bridge settings. The constructor copies the current AppConfig values into bindable
 * properties. The Save command writes them back under their configuration keys, persists the
 * config and shows a status message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Bridge.Config;

namespace RensaBex.Bridge.ViewModels;

public partial class SettingsViewModel : ViewModelBase
{
    [ObservableProperty] private int _port;
    [ObservableProperty] private int _matCount;
    [ObservableProperty] private string _competitorsCsv = "";
    [ObservableProperty] private string _matchesCsv = "";
    [ObservableProperty] private string _kuraHtmlDir = "";
    [ObservableProperty] private int _watchInterval;
    [ObservableProperty] private int _udpEventPort;
    [ObservableProperty] private string _saveStatus = "";

    public SettingsViewModel()
    {
        var c = AppConfig.Instance;
        Port           = c.Port;
        MatCount       = c.MatCount;
        CompetitorsCsv = c.CompetitorsCsv;
        MatchesCsv     = c.MatchesCsv;
        KuraHtmlDir    = c.KuraHtmlDir;
        WatchInterval  = c.WatchInterval;
        UdpEventPort   = c.UdpEventPort;
    }

    [RelayCommand]
    private void Save()
    {
        var c = AppConfig.Instance;
        // Every value is stored as a string, so numeric settings go through ToString before Set.
        c.Set("port", Port.ToString());
        c.Set("mat.count", MatCount.ToString());
        c.Set("competitors.csv", CompetitorsCsv);
        c.Set("matches.csv", MatchesCsv);
        c.Set("kura.html.dir", KuraHtmlDir);
        c.Set("csv.watch.interval", WatchInterval.ToString());
        c.Set("udpevent.port", UdpEventPort.ToString());
        c.Save();
        // Portlar ve izleme aralığı servis yeniden başlatılınca geçerli olur
        SaveStatus = "Kaydedildi — port değişiklikleri servisi yeniden başlatınca geçerli olur";
    }
}
