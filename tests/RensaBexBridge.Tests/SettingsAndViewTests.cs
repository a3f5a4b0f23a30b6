/*
 * Checks that SettingsViewModel values survive a save and reload through AppConfig, that each
 * sidebar button of the main window shows its page view, and that the log view filters entries by
 * level. The view tests use [AvaloniaFact], so they run on the headless Avalonia app that TestEnv
 * registers.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using RensaBex.Bridge.Config;
using RensaBex.Bridge.Services;
using RensaBex.Bridge.ViewModels;
using RensaBex.Bridge.Views;
using Xunit;

namespace RensaBexBridge.Tests;

public class SettingsAndViewTests
{
    [Fact]
    public void Saved_settings_load_back_from_the_file()
    {
        TestEnv.Configure();
        var vm = new SettingsViewModel
        {
            Port = 9123, MatCount = 3, CompetitorsCsv = "/x/a.csv", MatchesCsv = "/x/m.csv",
            KuraHtmlDir = "/x/out", WatchInterval = 5, UdpEventPort = 9555,
        };
        // Saving writes the values into AppConfig and its settings file.
        vm.SaveCommand.Execute(null);

        var c = AppConfig.Instance;
        // Overwriting every key in memory with "0" means the assertion can only pass if Load
        // really re-reads the saved file.
        foreach (var k in new[] { "port", "mat.count", "competitors.csv", "matches.csv", "kura.html.dir", "csv.watch.interval", "udpevent.port" })
            c.Set(k, "0");
        c.Load();

        // A new view model takes its values from AppConfig when it is built.
        var back = new SettingsViewModel();
        Assert.Equal((9123, 3, "/x/a.csv", "/x/m.csv", "/x/out", 5, 9555),
            (back.Port, back.MatCount, back.CompetitorsCsv, back.MatchesCsv, back.KuraHtmlDir, back.WatchInterval, back.UdpEventPort));
    }

    [AvaloniaFact]
    public void Sidebar_buttons_show_each_page_through_its_view()
    {
        TestEnv.Configure();
        // Showing a main window with a MainViewModel starts the BridgeService, as the next
        // assertion checks, so the finally block stops it again.
        var w = new MainWindow { DataContext = new MainViewModel() };
        try
        {
            w.Show();
            Assert.True(BridgeService.Instance.IsRunning);
            var pages = new (string Label, Type View)[]
            {
                ("Maçlar", typeof(MatchListView)), ("Sporcular", typeof(CompetitorListView)),
                ("Ayarlar", typeof(SettingsView)), ("Loglar", typeof(LogView)), ("Panel", typeof(DashboardView)),
            };
            foreach (var (label, view) in pages)
            {
                // Buttons are found by their literal label text, so renaming a label breaks this
                // lookup.
                var btn = w.GetVisualDescendants().OfType<Button>().First(b => b.Content as string == label);
                btn.Command!.Execute(null);
                // RunJobs runs the queued UI work, and UpdateLayout brings the newly selected view
                // into the visual tree before the search.
                Dispatcher.UIThread.RunJobs();
                w.UpdateLayout();
                Assert.Contains(w.GetVisualDescendants(), v => v.GetType() == view);
            }
            w.GetVisualDescendants().OfType<Button>().First(b => b.Content as string == "Sporcular").Command!.Execute(null);
            Dispatcher.UIThread.RunJobs();
            w.UpdateLayout();
            // The competitor page counts the three roster rows from Configure.
            Assert.Contains(w.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Toplam: 3 sporcu");
        }
        finally
        {
            w.Close();
            BridgeService.Instance.Stop();
        }
    }

    [AvaloniaFact]
    public void Log_level_box_shows_only_that_level_and_All_shows_every_entry()
    {
        var vm = new LogViewModel();
        var w = new Window { Content = new LogView { DataContext = vm } };
        w.Show();
        // The assertions below show that a message without a tag counts as INFO, a bracketed
        // [ERROR] or [WARN] prefix sets those levels, and "REQ:" marks a request.
        foreach (var m in new[] { "Servis başladı", "[ERROR] Port dolu", "REQ: GET /api/competitors", "[WARN] CSV yok" })
            vm.Add(m);
        var box = w.GetVisualDescendants().OfType<ComboBox>().Single();
        var list = w.GetVisualDescendants().OfType<ListBox>().Single();
        string[] Shown() => list.Items.Cast<LogEntry>().Select(e => e.Text).ToArray();

        // The filter also applies to entries added after the level was chosen.
        box.SelectedItem = "ERROR";
        vm.Add("[ERROR] UDP hatası");
        Assert.Equal(new[] { "[ERROR] Port dolu", "[ERROR] UDP hatası" }, Shown());
        box.SelectedItem = "INFO";
        Assert.Equal(new[] { "Servis başladı" }, Shown());
        box.SelectedItem = "Tümü";
        // "Tümü" shows all five entries.
        Assert.Equal(5, Shown().Length);
        // After ClearCommand even the REQ entry is gone, so the REQ filter shows nothing.
        vm.ClearCommand.Execute(null);
        box.SelectedItem = "REQ";
        Assert.Empty(Shown());
        w.Close();
    }
}
