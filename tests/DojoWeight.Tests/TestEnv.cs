using Xunit;
using Avalonia;
using Avalonia.Headless;
using DojoWeight.Config;
using DojoWeight.Services;

[assembly: AvaloniaTestApplication(typeof(DojoWeight.Tests.TestEnv))]
// AppConfig.Instance is shared: tests that point it at their own temp files must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DojoWeight.Tests;

public static class TestEnv
{
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    /// <summary>
    /// A WeighinService on a fresh temp database (AppConfig.DbPath is read by the constructor), an
    /// optional temp roster, and tolerance 0.5.
    /// </summary>
    public static WeighinService NewService(string? rosterCsv = null)
    {
        var dir = Directory.CreateTempSubdirectory("dojoweight-").FullName;
        var cfg = AppConfig.Instance;
        cfg.DbPath = Path.Combine(dir, "weighin.db");
        cfg.Tolerance = 0.5f;
        cfg.CompetitorsCsvPath = "";
        if (rosterCsv != null)
            File.WriteAllText(cfg.CompetitorsCsvPath = Path.Combine(dir, "sporcular.csv"), rosterCsv);
        return new WeighinService();
    }

    public const string Roster =
        "AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId\n" +
        "Ahmet Yılmaz;Ankara TKD;Büyükler;-55kg;Erkek;C1\n" +
        "Mehmet Demir;İzmir;Büyükler;-55kg;Erkek;C2\n" +
        "Ayşe Kaya;Bursa;Büyükler;-49kg;Kadın;C3\n";
}
