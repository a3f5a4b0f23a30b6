using System.IO;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Logging;
using Avalonia.Threading;
using RensaBex.Services;

namespace RensaBex;

sealed class Program
{
    // To customize framework initialization,
    // see: https://docs.avaloniaui.net/docs/concepts/application-builder
    [STAThread]
    public static void Main(string[] args)
    {
        // WebView2 user data folder must be writable — use LocalAppData
        var webview2Data = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "RensaBex", "WebView2");
        Directory.CreateDirectory(webview2Data);
        // WebView2 reads this variable when it creates its environment, so it must be set before
        // any WebView2 starts. Example: %LOCALAPPDATA%\RensaBex\WebView2.
        Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", webview2Data);

        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            // Suppress WebView2/Monaco initialization warnings — app still works
            if (e.ExceptionObject is Exception ex)
            {
                if (!ex.Message.Contains("WebView") &&
                    !(ex.HResult is unchecked((int)0x8007232B) or unchecked((int)0x800704C7)))
                { /* real unhandled exception — let it crash */ }
            }
        };

        // Must be called here (before Avalonia starts, before any WebView2 is created).
        DatabaseService.Initialize();

        var builder = BuildAvaloniaApp();

        // Suppress WebView2 COM exceptions (shown as first-chance exceptions)
        // Subscribed once the platform is set up: touching the dispatcher before that leaves it
        // without a platform loop.
        builder.AfterSetup(_ => Dispatcher.UIThread.UnhandledException += (_, e) =>
        {
            // Marking these handled keeps the dispatcher running. Any other exception, a COM or
            // access error elsewhere too, stays unhandled.
            if (e.Exception.StackTrace?.Contains("WebView") == true)
                e.Handled = true;
        });

        // Blocks until the desktop lifetime shuts down. The dispatcher handler above is already in
        // place for startup.
        builder.StartWithClassicDesktopLifetime(args);
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
