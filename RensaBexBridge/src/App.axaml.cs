/*
 * Starts the Bridge desktop app: it loads the XAML, shows a main window bound to a new
 * MainViewModel, and stops the BridgeService singleton when the desktop lifetime exits.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using RensaBex.Bridge.Services;
using RensaBex.Bridge.ViewModels;
using RensaBex.Bridge.Views;

namespace RensaBex.Bridge;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new MainWindow { DataContext = new MainViewModel() };
            // Pencere kapanınca HTTP/UDP portları ve watcher bırakılır
            desktop.Exit += (_, _) => BridgeService.Instance.Stop();
        }
        base.OnFrameworkInitializationCompleted();
    }
}
