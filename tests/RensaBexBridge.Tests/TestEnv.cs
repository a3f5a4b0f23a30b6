/*
 * Shared setup for the test assembly. Assembly attributes register TestEnv as the headless
 * Avalonia application and run tests one at a time. A module initializer points AppConfig's config
 * and data folders at a per-process temp root that is deleted on exit. Configure builds a fresh
 * folder for each scenario and saves matching settings, and the helpers find free ports and poll
 * for asynchronous results.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Headless;
using RensaBex.Bridge.Config;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(RensaBexBridge.Tests.TestEnv))]
// BridgeService ve AppConfig tekil: testler sırayla koşar
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RensaBexBridge.Tests;

public static class TestEnv
{
    /// <summary>
    /// The process id keeps separate test runs from sharing files.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "bridge-tests-" + Environment.ProcessId);

    /// <summary>
    /// Three -68 competitors, c-001 to c-003, in semicolon-separated form with a header row.
    /// </summary>
    public const string Roster =
        "AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId\n" +
        "AHMET YILMAZ;Ankara SK;Erkek Gencler;-68;E;c-001\n" +
        "MEHMET KAYA;Istanbul SK;Erkek Gencler;-68;E;c-002\n" +
        "ALI DEMIR;Izmir SK;Erkek Gencler;-68;E;c-003\n";

    /// <summary>
    /// AppConfig's settings file and default folders follow XDG_CONFIG_HOME / XDG_DATA_HOME, so
    /// they are pointed at a temp folder before AppConfig is first used: the user's config is not
    /// touched.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        // Deletes the temp root on exit and ignores any failure.
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            try { Directory.Delete(Root, true); } catch { }
        };
    }

    /// <summary>
    /// Avalonia.Headless calls this static method on the type named in AvaloniaTestApplication to
    /// build the app.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<RensaBex.Bridge.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    /// <summary>A fresh folder with the roster, config pointed at it and at free ports, saved.</summary>
    public static string Configure(string matchesCsv = "")
    {
        // A GUID folder gives each test its own CSV files.
        var dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "sporcular.csv"), Roster);
        var c = AppConfig.Instance;
        c.Set("port", FreeTcpPort().ToString());
        c.Set("udpevent.port", FreeUdpPort().ToString());
        c.Set("competitors.csv", Path.Combine(dir, "sporcular.csv"));
        // An empty matchesCsv leaves the matches path empty, and maclar.csv is then not written.
        c.Set("matches.csv", matchesCsv == "" ? "" : Path.Combine(dir, "maclar.csv"));
        if (matchesCsv != "") File.WriteAllText(Path.Combine(dir, "maclar.csv"), matchesCsv);
        c.Set("kura.html.dir", dir);
        // A watch interval of 1 lets the watcher test see file changes quickly.
        c.Set("csv.watch.interval", "1");
        c.Set("mat.count", "2");
        c.Save();
        return dir;
    }

    public static int FreeTcpPort()
    {
        // Port 0 lets the OS choose a free port, which is read back and released for the service
        // to bind.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    public static int FreeUdpPort()
    {
        using var u = new UdpClient(0);
        return ((IPEndPoint)u.Client.LocalEndPoint!).Port;
    }

    /// <summary>
    /// Checks the condition every 100 ms until it holds or the timeout, 10 s by default, runs out.
    /// The final check turns a timeout into a test failure.
    /// </summary>
    public static void WaitUntil(Func<bool> cond, int ms = 10000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(ms);
        while (!cond() && DateTime.UtcNow < end) Thread.Sleep(100);
        Assert.True(cond());
    }
}
