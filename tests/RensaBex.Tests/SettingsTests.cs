using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Avalonia.Threading;
using RensaBex.Lang;
using RensaBex.License;
using RensaBex.Models;
using RensaBex.ViewModels;
using RensaBex.Views;

namespace RensaBex.Tests;

public class SettingsTests
{
    [AvaloniaFact]
    public async Task Language_switch_changes_every_text_and_keeps_the_csv_groups()
    {
        // Every main window view model of the earlier tests reloads on the switch too; with the
        // AppDb's tables made first, their loads do not race to create them.
        using (var db = new AppDb()) db.Database.EnsureCreated();
        var vm = new MainWindowViewModel(new LicenseService());
        await vm.LoadFileAsync(MainWindowTests.WriteCsv(MainWindowTests.Roster));
        vm.NavigateCommand.Execute("draw");
        var s = vm.SettingsPage;
        var win = new Window { Content = new SettingsPageView { DataContext = s } };
        win.Show();
        // Held from before the switch, so the later checks prove the same bound control changes
        // its text in place.
        var title = Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(win).OfType<TextBlock>().First(t => t.Text == "Ayarlar");
        try
        {
            s.ChangeLanguageCommand.Execute("1");
            // The string lookups and the selected index change at once; the view's text follows
            // only after the dispatcher jobs run below.
            Assert.Equal(("Settings", "Settings", 1), (L.Get("SettingsTitle"), Lm.I["SettingsTitle"], s.SelectedLangIndex));
            Dispatcher.UIThread.RunJobs();
            Assert.Equal("Settings", title.Text);
            Assert.Equal("Unlicensed", s.LicModeLabel);

            // The switch reloads courts and groups from the AppDb (RefreshCurrentView): the
            // roster's groups stay.
            Assert.True(await TestSetup.Until(() => vm.Courts.Contains("Court 1")));
            Assert.Equal(new[] { "E | Yıldız | -45", "K | Yıldız | -42" }, vm.Groups.Select(g => g.Key));
        }
        finally { s.ChangeLanguageCommand.Execute("0"); }
        Assert.Equal(("Ayarlar", 0), (L.Get("SettingsTitle"), s.SelectedLangIndex));
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("Ayarlar", title.Text);
    }

    [AvaloniaFact]
    public void Theme_switch_sets_the_app_variant_and_the_main_window_follows()
    {
        var app = Avalonia.Application.Current!;
        var before = app.RequestedThemeVariant;
        var vm = new MainWindowViewModel(new LicenseService());
        try
        {
            vm.SettingsPage.ChangeThemeCommand.Execute("light");
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(ThemeVariant.Light, app.ActualThemeVariant);
            Assert.False(App.IsDarkTheme || vm.SettingsPage.IsDarkTheme || vm.IsDarkTheme);

            vm.SettingsPage.ChangeThemeCommand.Execute("dark");
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(ThemeVariant.Dark, app.ActualThemeVariant);
            Assert.True(App.IsDarkTheme && vm.SettingsPage.IsDarkTheme && vm.IsDarkTheme);
        }
        finally { app.RequestedThemeVariant = before; }
    }

    [AvaloniaFact]
    public async Task Revoke_clears_the_stored_licence_and_the_form_meets_the_refusal()
    {
        LicenseStore.Save(new StoredLicense { LicenseKey = "K-1", Mode = "licensed", CustomerName = "Kulüp A", Edition = "Pro" });
        var svc = new LicenseService();
        await svc.LoadAndVerifyAsync();   // refused online, kept by the offline grace
        var s = new SettingsPageViewModel(svc);
        // With the offline grace the mode stays licensed, so the revoke button shows and the
        // activation form stays hidden.
        Assert.Equal(("Lisanslı", "Kulüp A", "Pro", true, false), (s.LicModeLabel, s.CustomerName, s.Edition, s.ShowRevoke, s.ShowActivationForm));

        await s.RevokeLicenseCommand.ExecuteAsync(null);
        Assert.Null(LicenseStore.Load());
        Assert.Equal(("Lisanssız", false, true), (s.LicModeLabel, s.ShowRevoke, s.ShowActivationForm));
        Assert.Equal(Strings.LicenseRevoked, s.StatusMessage);

        await s.ActivateCommand.ExecuteAsync(null);
        // An empty key is refused with this message before any activation request is made.
        Assert.Equal("Lisans anahtarı boş olamaz.", s.StatusMessage);
        s.LicenseKey = "ABCD-EFGH-IJKL-MNOP";
        await s.ActivateCommand.ExecuteAsync(null);
        Assert.True(s.IsError);
        Assert.Contains("reddetti", s.StatusMessage);
        // After a refusal the key stays in the field, so the user can correct it.
        Assert.Equal("ABCD-EFGH-IJKL-MNOP", s.LicenseKey);
    }

    [Fact]
    public void Database_path_override_moves_the_active_path()
    {
        var before = Path.GetDirectoryName(AppDb.DbPath)!;
        var dir = Path.Combine(TestSetup.Home, "db-" + Guid.NewGuid());
        // The override is restored in finally, so later tests use the earlier folder.
        try
        {
            AppDb.ApplyDatabasePathOverride(dir);
            // The active path is empty until a context has opened the database in the new folder.
            Assert.Equal("", AppDb.GetDiagnosticPaths().ActivePath);
            using (var db = new AppDb()) db.Database.EnsureCreated();
            Assert.Equal(Path.Combine(dir, "tournament.db"), AppDb.GetDiagnosticPaths().ActivePath);
        }
        finally { AppDb.ApplyDatabasePathOverride(before); }
    }

    [AvaloniaFact]
    public void Start_migration_keeps_the_database_files_beside_the_program_when_the_config_names_a_folder()
    {
        var conf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RensaBex", "db_path.conf");
        var exeDir = AppContext.BaseDirectory;
        var files = new[] { "tournament.db", "tournament.db-wal" }.Select(f => Path.Combine(exeDir, f)).ToArray();
        var before = Path.GetDirectoryName(AppDb.DbPath)!;
        // MigrateDatabase is a non-public instance method of App, so it is found by reflection and
        // run on the running headless application.
        var migrate = typeof(App).GetMethod("MigrateDatabase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
        try
        {
            // The config names another folder, then the program's own folder (the live database and its WAL).
            foreach (var dir in new[] { Directory.CreateDirectory(Path.Combine(TestSetup.Home, "db-" + Guid.NewGuid())).FullName, exeDir })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(conf)!);
                File.WriteAllText(conf, dir);
                foreach (var f in files) File.WriteAllText(f, "data");
                migrate.Invoke(Avalonia.Application.Current, null);
                // In either case the database and WAL files stay in the program's folder, while
                // DbPath points into the configured folder.
                Assert.All(files, f => Assert.True(File.Exists(f), f));
                Assert.Equal(Path.Combine(dir, "tournament.db"), AppDb.DbPath);
            }
        }
        finally
        {
            File.Delete(conf);
            foreach (var f in files) File.Delete(f);
            AppDb.ApplyDatabasePathOverride(before);
        }
    }

    [AvaloniaFact]
    public async Task Update_check_shows_the_banner_for_a_newer_version_only()
    {
        var vm = new MainWindowViewModel(new LicenseService());
        var win = new MainWindow { DataContext = vm };
        win.Show();
        await vm.CheckUpdatesCommand.ExecuteAsync(null);
        Dispatcher.UIThread.RunJobs();
        Assert.True(vm.UpdateAvailable);
        // The first check uses the version URL set by the test setup and must find a newer
        // version, shown in the banner.
        Assert.Equal(TestSetup.StandInVersion, vm.LatestVersion);
        Assert.Equal("Güncelleme mevcut — v9.9.9", TestSetup.Find<TextBlock>(win, "UpdateBanner").Text);

        var port = TestSetup.FreePort();
        // The variable is read first and put back in finally, so other tests keep their version
        // URL.
        var url = Environment.GetEnvironmentVariable("RENSABEX_VERSION_URL");
        using var same = LicenseServer.StandInServer.Start(port, "1.0.1");
        try
        {
            Environment.SetEnvironmentVariable("RENSABEX_VERSION_URL", $"http://127.0.0.1:{port}/api/version");
            var vm2 = new MainWindowViewModel(new LicenseService());
            await vm2.CheckUpdatesCommand.ExecuteAsync(null);
            // A server answering 1.0.1 must not raise the banner, only the up-to-date status text.
            Assert.False(vm2.UpdateAvailable);
            Assert.Equal("Güncel sürümü kullanıyorsunuz.", vm2.StatusText);
        }
        finally { Environment.SetEnvironmentVariable("RENSABEX_VERSION_URL", url); }
    }
}
