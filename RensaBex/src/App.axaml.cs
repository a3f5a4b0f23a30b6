/*
 * Sets up a service provider holding one LicenseService and picks the first window for the desktop
 * lifetime. If no license is cached, the license window opens first. Otherwise the main window
 * opens at once while the license is checked in the background, and an invalid result swaps in the
 * license window. Accepting a license builds a main window with that state and closes the license
 * window. Work started from async callbacks is posted to the UI thread.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;
using RensaBex.License;
using RensaBex.ViewModels;
using RensaBex.Views;
using Microsoft.Extensions.DependencyInjection;

namespace RensaBex;

public partial class App : Avalonia.Application
{
    /// <summary>
    /// Assigned in OnFrameworkInitializationCompleted; before that it is null despite the
    /// non-nullable type.
    /// </summary>
    public static IServiceProvider Services { get; private set; } = null!;

    // ── Theme helpers ────────────────────────────────────────────────────────
    public static bool IsDarkTheme => Current?.ActualThemeVariant == ThemeVariant.Dark;
    /// <summary>
    /// Raised only from SetTheme, after the requested variant is set.
    /// </summary>
    public static event Action? ThemeChanged;

    public static void SetTheme(ThemeVariant variant)
    {
        Current!.RequestedThemeVariant = variant;
        ThemeChanged?.Invoke();
    }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        var services = new ServiceCollection();
        services.AddSingleton<LicenseService>();
        // Built before the desktop branch runs, because window creation resolves LicenseService
        // from it.
        Services = services.BuildServiceProvider();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            StartDesktop(desktop);
        }

        base.OnFrameworkInitializationCompleted();
    }

    private static Window BuildStartupWindow(IClassicDesktopStyleApplicationLifetime desktop)
    {
        // Registered as a singleton, so the license window and the main window share this
        // instance.
        var licSvc = Services.GetRequiredService<LicenseService>();

        // Show license window first if no cached license
        if (LicenseStore.Load() == null)
            return CreateLicenseWindow(licSvc, desktop);

        var mainVm = new MainWindowViewModel(licSvc);
        var main   = new MainWindow { DataContext = mainVm };
        ScheduleMainWindowRefresh(main);

        // Verify in the background; show license window only if invalid
        _ = VerifyInBackgroundAsync(licSvc, mainVm, main, desktop);

        return main;
    }

    /// <summary>
    /// The code after the await may not run on the UI thread, so both branches post their window or
    /// view-model work to the dispatcher.
    /// </summary>
    private static async Task VerifyInBackgroundAsync(
        LicenseService   licSvc,
        MainWindowViewModel mainVm,
        MainWindow       main,
        IClassicDesktopStyleApplicationLifetime desktop)
    {
        var state = await licSvc.LoadAndVerifyAsync();
        if (!state.IsValid)
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                var lw = CreateLicenseWindow(licSvc, desktop);
                // The license window becomes the main window and is shown before the old one
                // closes, so one window always stays open and the desktop lifetime does not shut
                // down.
                desktop.MainWindow = lw;
                lw.Show();
                main.Close();
            });
        }
        else
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() => mainVm.ApplyLicenseState(state));
        }
    }

    private static Window CreateLicenseWindow(
        LicenseService licSvc,
        IClassicDesktopStyleApplicationLifetime desktop)
    {
        var vm  = new LicenseViewModel(licSvc);
        var win = new LicenseWindow { DataContext = vm };

        // Each acceptance builds a new view model and main window from the accepted state.
        vm.LicenseAccepted += state =>
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                var mainVm = new MainWindowViewModel(licSvc);
                mainVm.ApplyLicenseState(state);
                var main = new MainWindow { DataContext = mainVm };
                ScheduleMainWindowRefresh(main);
                // Same order as the background check: register and show the new window before
                // closing this one.
                desktop.MainWindow = main;
                main.Show();
                win.Close();
            });
        };

        return win;
    }
}
