/*
 * Exercises RensaBex's random weigh-in selection and its accreditation cards through their view
 * models, then the card designer and the page views headless. Field() supplies eleven athletes in
 * three category/weight groups for most tests. Printing writes an HTML page into TestSetup.Home's
 * Documents/RensaBex folder. LastPage reads the newest such page back so that the tests can count
 * markup in it.
 */
using System.Text.RegularExpressions;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using RensaBex.Models;
using RensaBex.ViewModels;
using RensaBex.Views;

namespace RensaBex.Tests;

public class AccreditationTests
{
    /// <summary>
    /// All test athletes share gender "E"; only name, club, category and weight vary.
    /// </summary>
    private static Athlete A(string ad, string kulup, string kat, string kg) =>
        new() { AdSoyad = ad, Kulup = kulup, Kategori = kat, Siklet = kg, Cinsiyet = "E" };

    // 7 + 3 + 1 athletes in three category/weight groups.
    private static List<Athlete> Field() =>
        Enumerable.Range(0, 7).Select(i => A($"Otuz {i}", i % 2 == 0 ? "Ata" : "Kartal", "Minikler Erkek", "30"))
        .Concat(Enumerable.Range(0, 3).Select(i => A($"Yirmiyedi {i}", "Ata", "Minikler Erkek", "27")))
        .Append(A("Tek Kız", "Kartal", "Yıldız Kız", "40")).ToList();

    /// <summary>
    /// Ordering by last write time picks the page just printed even when earlier prints left other
    /// akreditasyon files in the folder.
    /// </summary>
    private static string LastPage()
    {
        var dir = Path.Combine(TestSetup.Home, "Documents", "RensaBex");
        return File.ReadAllText(new DirectoryInfo(dir).GetFiles("akreditasyon_2*.html").OrderBy(f => f.LastWriteTimeUtc).Last().FullName);
    }

    /// <summary>
    /// The search text is escaped so that markup with quotes, dots and brackets is counted
    /// literally.
    /// </summary>
    private static int Count(string html, string s) => Regex.Matches(html, Regex.Escape(s)).Count;

    /// <summary>
    /// The parameters are: per group or whole field, percent or fixed count, the percent, the
    /// count, and the expected number of athlete rows.
    /// </summary>
    [Theory]
    [InlineData(true, true, 20, 0, 4)]   // per group: ceil(1.4)=2, ceil(0.6)=1, at least 1
    [InlineData(true, true, 0, 0, 3)]    // 0% still takes one a group
    [InlineData(true, false, 0, 5, 9)]   // count capped at each group's size: 5 + 3 + 1
    [InlineData(false, true, 20, 0, 3)]  // whole field: ceil(2.2)
    [InlineData(false, false, 0, 50, 11)] // whole field, count capped at 11
    public void Weigh_in_selection_rounds_up_caps_and_heads_each_category_weight(bool perGroup, bool percent, int pct, int count, int expected)
    {
        var vm = new RandomWeighInViewModel();
        vm.LoadAthletes(Field());
        // Each mode pair is two separate flags, so both are set to keep them consistent.
        vm.PerGroup = perGroup; vm.AllGroups = !perGroup;
        vm.UsePercent = percent; vm.UseCount = !percent;
        vm.Percent = pct; vm.Count = count;
        vm.SelectCommand.Execute(null);

        // Selected mixes header rows with athlete rows. Only athlete rows are counted, and they
        // are numbered 1, 2, … straight across groups.
        var rows = vm.Selected.Where(r => !r.IsGroupHeader).ToList();
        Assert.Equal(expected, rows.Count);
        Assert.Equal(Enumerable.Range(1, expected), rows.Select(r => r.No));
        Assert.Equal($"Toplam: 11 sporcu  |  Seçilen: {expected} sporcu", vm.StatusText);
        // One header per category/weight, sorted by category then numeric weight, over its athletes.
        var headers = vm.Selected.Where(r => r.IsGroupHeader).Select(r => r.GroupLabel).ToList();
        // A repeated header would make the distinct list shorter than the original.
        Assert.Equal(headers.Distinct(), headers);
        // Labels are "Kategori  |  Siklet". The order is by category ignoring case, then by the
        // weight as an integer. So "Minikler Erkek  |  27" comes before "…  |  30", and "Yıldız
        // Kız  |  40" comes last.
        Assert.Equal(headers.OrderBy(h => h.Split('|')[0], StringComparer.OrdinalIgnoreCase).ThenBy(h => int.Parse(h.Split('|')[1].Trim().Split(' ')[0])), headers);
        // Every athlete row must match the nearest header above it.
        string? current = null;
        foreach (var r in vm.Selected)
            if (r.IsGroupHeader) current = r.GroupLabel;
            else Assert.Equal($"{r.Kategori}  |  {r.Siklet}", current);
        // In per-group mode each group gives at least one athlete, so all three headers appear. A
        // whole-field pick may miss a group.
        if (perGroup) Assert.Equal(3, headers.Count);

        // Clearing empties the selection, which turns HasSelected off.
        vm.ClearCommand.Execute(null);
        Assert.False(vm.HasSelected);
    }

    [Fact]
    public void Accreditation_filters_keeps_manual_people_on_reload_and_deletes_checked_rows()
    {
        // The club list starts with "Tümü" and then the clubs. The Kartal filter shows Otuz 1, 3
        // and 5 plus Tek Kız, which is 4 rows.
        var vm = new AccreditationViewModel();
        vm.LoadAthletes(Field());
        Assert.Equal(new[] { "Tümü", "Ata", "Kartal" }, vm.KulupList);

        vm.SelectedKulup = "Kartal";
        Assert.Equal(4, vm.Rows.Count);
        // A manual person takes club and card type from these fields. Adding clears the name box.
        vm.ManuelAd = "Hakem Bey"; vm.ManuelKulup = "Federasyon"; vm.ManuelTip = "HAKEM";
        vm.AddPersonCommand.Execute(null);
        Assert.Equal("", vm.ManuelAd);
        // With every club and type HAKEM shown, only the manual person matches, stored as
        // CardType.Hakem.
        vm.SelectedKulup = "Tümü"; vm.SelectedTip = "HAKEM";
        Assert.Equal(new[] { "Hakem Bey" }, vm.Rows.Select(r => r.Person.AdSoyad));
        Assert.Equal(CardType.Hakem, vm.Rows[0].Person.Tip);

        // A reload replaces only the athletes.
        vm.LoadAthletes(new[] { A("Yeni Sporcu", "Ata", "Kadet", "45") });
        // The reload dropped the ten old athletes but kept the manual person, who is listed ahead
        // of the new athlete.
        vm.SelectedTip = "Tümü";
        Assert.Equal(new[] { "Hakem Bey", "Yeni Sporcu" }, vm.Rows.Select(r => r.Person.AdSoyad));
        vm.SelectedTip = "SPORCU";
        Assert.Equal(new[] { "Yeni Sporcu" }, vm.Rows.Select(r => r.Person.AdSoyad));

        vm.SelectedTip = "Tümü";
        // Rows[1] is the new athlete. Checking it updates the checked count in the status text.
        vm.Rows[1].IsChecked = true;
        Assert.Equal("Toplam: 2 kişi  |  Seçili: 1 kişi", vm.StatusText);
        // Deleting rebuilds the club list from who remains, so "Ata" disappears and only
        // "Federasyon" is left.
        vm.DeleteSelectedCommand.Execute(null);
        Assert.Equal(new[] { "Hakem Bey" }, vm.Rows.Select(r => r.Person.AdSoyad));
        Assert.Equal(new[] { "Tümü", "Federasyon" }, vm.KulupList);
    }

    [Fact]
    public void Printing_writes_one_card_per_person_in_the_chosen_layout_and_design()
    {
        // The photo file must exist, because the page links it by its file URI.
        var photo = Path.Combine(TestSetup.Home, "foto.png");
        File.WriteAllBytes(photo, new byte[] { 137, 80, 78, 71 });
        // The logo here and the background below point to paths that do not exist. The page must
        // leave them out.
        var vm = new AccreditationViewModel { TurnuvaAdi = "İl Şampiyonası", LogoSolPath = "/yok/logo.png" };
        vm.LoadAthletes(Field().Take(5));
        vm.Rows[0].Person.FotoPath = photo;
        vm.BgChoice = "/yok/arka.png";
        // Select all, then uncheck the fifth row, leaving four cards.
        vm.SelectAllCommand.Execute(null);
        vm.Rows[4].IsChecked = false;

        // With six cards per A4 page in three columns, the four cards fit on one page.
        vm.SayfaDuzeni = "A4'e 6 kart (3 sütun)";
        vm.PrintSelectedCommand.Execute(null);
        var html = LastPage();
        Assert.Equal(4, Count(html, "<div class='card'>"));
        Assert.Equal(1, Count(html, "<div class='page'>"));
        Assert.Contains("size:A4", html);
        Assert.Contains("grid-template-columns:repeat(3,", html);
        Assert.Contains("İl Şampiyonası", html);
        Assert.Contains(new Uri(photo).AbsoluteUri, html);
        Assert.DoesNotContain("/yok/", html);     // missing logo and background are blank
        // Each athlete card carries the SPORCU type label.
        Assert.Equal(4, Count(html, ">SPORCU</div>"));

        // Badge size with direct printing puts one card on each page: five cards, five pages, and
        // an 8cm×11cm @page size.
        vm.KartBoyut = "Rozet (8×11 cm)";
        vm.SayfaDuzeni = "Doğrudan baskı (1 kart/sayfa)";
        vm.PrintAllCommand.Execute(null);
        html = LastPage();
        Assert.Equal(5, Count(html, "<div class='card'>"));
        Assert.Equal(5, Count(html, "<div class='page'>"));
        Assert.Contains("@page { size:8cm 11cm;", html);

        // A custom design carries its own size; its hidden blocks are left out.
        vm.OpenDesignerRequested = _ => Task.FromResult<CardDesign?>(
            new CardDesign { Genislik = 9.5, Yukseklik = 12, QrGoster = false, HeaderGoster = false, BgSecim = "bg_white" });
        // The command opens the designer through the delegate and adopts the design it returns,
        // which switches UseCustomDesign on.
        vm.OpenDesignerCommand.Execute(null);
        Assert.True(vm.UseCustomDesign);
        // The custom design's 9.5×12 cm size replaces the chosen card size, while the layout still
        // sets four columns. QrGoster and HeaderGoster false drop the qr and hdr blocks.
        vm.SayfaDuzeni = "A4'e 8 kart (4 sütun)";
        vm.PrintAllCommand.Execute(null);
        html = LastPage();
        Assert.Equal(5, Count(html, "<div class='card'>"));
        Assert.Contains("width:9.5cm; height:12cm", html);
        Assert.Contains("grid-template-columns:repeat(4,", html);
        Assert.DoesNotContain("class='qr'", html);
        Assert.DoesNotContain("class='hdr'", html);
    }

    [AvaloniaFact]
    public async Task Designer_window_returns_the_design_on_save_and_null_on_cancel()
    {
        // ShowAsync opens the designer as a window owned by this one, which is how the test finds
        // it.
        var owner = new Window();
        owner.Show();
        var d = new CardDesign
        {
            Genislik = 8.5, Yukseklik = 11, BgSecim = "/resimler/arka.png", HeaderGoster = false, HeaderBgRenk = "#000",
            FotoGenislik = 2.5, FotoYukseklik = 3.2, IsimFontBoyut = 18, IsimRenk = "#123456", KulupFontBoyut = 12,
            QrGoster = false, FooterLogoGoster = false, FooterBgRenk = "#222", AyracRenk = "#0f0", IcerikBgRenk = "#fff",
        };
        var shown = CardDesignerWindow.ShowAsync(owner, d);
        // Running dispatcher jobs lets the designer window open before it is looked up.
        Dispatcher.UIThread.RunJobs();
        var win = owner.OwnedWindows.OfType<CardDesignerWindow>().Single();
        // BgDisplay shows only the file name of the background path.
        Assert.Equal("arka.png", ((CardDesignerViewModel)win.DataContext!).BgDisplay);
        // Save completes the task with the edited design. Every public property is compared to
        // prove that the design round-trips unchanged.
        TestSetup.Find<Button>(win, "BtnSave").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        var saved = await shown;
        foreach (var p in typeof(CardDesign).GetProperties())
            Assert.Equal(p.GetValue(d), p.GetValue(saved));

        // A null design opens the designer with its defaults.
        shown = CardDesignerWindow.ShowAsync(owner, null);
        Dispatcher.UIThread.RunJobs();
        win = owner.OwnedWindows.OfType<CardDesignerWindow>().Single();
        // Text typed into the width box reaches the view model and comes back out of ToDesign.
        TestSetup.Find<TextBox>(win, "GenislikBox").Text = "9,5";   // a comma reads as a decimal point
        Assert.Equal(9.5, ((CardDesignerViewModel)win.DataContext!).ToDesign().Genislik);
        // Cancel completes the task with null.
        TestSetup.Find<Button>(win, "BtnCancel").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Assert.Null(await shown);
    }

    [AvaloniaFact]
    public void Pages_are_found_by_the_view_locator_and_show_their_rows()
    {
        // Placing the view models as content lets the view locator supply their views. The two-row
        // grid shows both pages at once.
        var weigh = new RandomWeighInViewModel();
        var accred = new AccreditationViewModel();
        weigh.LoadAthletes(Field());
        accred.LoadAthletes(Field());
        var win = new Window { Width = 1400, Height = 900, Content = new UniformGrid
        {
            Rows = 2, Children = { new ContentControl { Content = weigh }, new ContentControl { Content = accred } },
        }};
        win.Show();

        // Jobs run after the command so that the bindings update. A non-empty selection enables
        // export and fills the list.
        TestSetup.Find<Button>(win, "SelectButton").Command!.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.True(TestSetup.Find<Button>(win, "ExportButton").IsEffectivelyEnabled);
        Assert.Equal(weigh.Selected.Count, TestSetup.Find<ItemsControl>(win, "SelectedList").ItemCount);
        Assert.StartsWith("Toplam: 11 sporcu", TestSetup.Find<TextBlock>(win, "StatusLine").Text);

        // All 11 rows show at first. The Ata filter keeps Otuz 0, 2, 4 and 6 plus the three
        // Yirmiyedi athletes, which is 7.
        var list = TestSetup.Find<ListBox>(win, "RowList");
        Assert.Equal(11, list.ItemCount);
        TestSetup.Find<ComboBox>(win, "KulupFilter").SelectedItem = "Ata";
        Assert.Equal(7, list.ItemCount);
    }
}
