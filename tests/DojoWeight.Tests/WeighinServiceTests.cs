/*
 * Tests WeighinService's check of a weight against its class limit and its CSV export, each on a
 * fresh TestEnv service with tolerance 0.5.
 */
using Xunit;
using DojoWeight.Models;

namespace DojoWeight.Tests;

public class WeighinServiceTests
{
    /// <summary>
    /// A passing record with no second attempt and a fixed time, so the exported line is
    /// predictable.
    /// </summary>
    private static WeighinRecord Rec(string id) => new()
    {
        CompetitorId = id, FullName = "Ad " + id, WeightClass = "-55kg", Gender = "Erkek",
        Attempt1 = 55.2f, FinalWeight = 55.2f, Passed = true, WeighinTime = new DateTime(2025, 5, 1, 9, 30, 0),
    };

    /// <summary>
    /// The limit is the number after '-' in the class text. For "WWKK -55kg Welter" that is 55; 55
    /// plus 0.5 is 55.5, so 55.5 passes and 55.6 fails.
    /// </summary>
    [Theory]
    [InlineData("WWKK -55kg Welter", 55.5f, true)]   // limit + tolerance still passes
    [InlineData("WWKK -55kg Welter", 55.6f, false)]
    [InlineData("+80kg", 140f, true)]               // '+' class has no limit
    [InlineData("Açık", 200f, true)]                // unreadable class passes
    public void CheckPassed_reads_the_class_limit(string weightClass, float weight, bool passed)
    {
        var svc = TestEnv.NewService();
        Assert.Equal(passed, svc.CheckPassed(new CompetitorInfo { WeightClass = weightClass }, weight));
    }

    [Fact]
    public void ExportCsv_writes_header_and_one_line_per_record()
    {
        var svc = TestEnv.NewService();
        svc.Save(Rec("C1"));
        var path = Path.Combine(Path.GetTempPath(), $"dw-export-{Guid.NewGuid():N}.csv");
        svc.ExportCsv(path);
        var lines = File.ReadAllLines(path);
        File.Delete(path);
        Assert.Equal("CompetitorId;AdSoyad;Siklet;Cinsiyet;Deneme1;Deneme2;SonAgirlik;Gecti;Zaman", lines[0]);
        // The unset second attempt exports as 0. Weights use F1 in the current culture, a pass is
        // written as EVET, and the time is formatted yyyy-MM-dd HH:mm:ss.
        Assert.Equal(new[] { "C1", "Ad C1", "-55kg", "Erkek", 55.2f.ToString("F1"), 0f.ToString("F1"),
                             55.2f.ToString("F1"), "EVET", "2025-05-01 09:30:00" }, lines[1].Split(';'));
    }
}
