using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using RensaBex.License;
using RensaBex.Services;
using RensaBex.ViewModels;
using RensaBex.Views;

namespace RensaBex.Tests;

public class MainWindowTests
{
    /// <summary>
    /// Two groups: three athletes in "E | Yıldız | -45" and two in "K | Yıldız | -42".
    /// </summary>
    internal const string Roster =
        "AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId\n" +
        "Ali Kaya;Ankara SK;Yıldız;-45;E;1\n" +
        "Can Er;İzmir TK;Yıldız;-45;E;2\n" +
        "Deniz Ak;Ankara SK;Yıldız;-45;E;3\n" +
        "Ece Su;Bursa SK;Yıldız;-42;K;4\n" +
        "Filiz Ay;İzmir TK;Yıldız;-42;K;5\n";

    internal static string WriteCsv(string content)
    {
        var path = Path.Combine(TestSetup.Home, Guid.NewGuid() + ".csv");
        File.WriteAllText(path, content);
        return path;
    }

    private static async Task<(MainWindow win, MainWindowViewModel vm)> OpenWithRoster()
    {
        var vm = new MainWindowViewModel(new LicenseService());
        var win = new MainWindow { DataContext = vm };
        win.Show();
        await vm.LoadFileAsync(WriteCsv(Roster));   // what the Load CSV picker hands on
        // Runs dispatcher jobs so the window's bindings reflect the load.
        Dispatcher.UIThread.RunJobs();
        return (win, vm);
    }

    [AvaloniaFact]
    public async Task Csv_load_fills_the_athlete_list_groups_and_counts()
    {
        var (win, vm) = await OpenWithRoster();

        Assert.True(vm.IsAthletesActive);
        Assert.Equal((5, 2, 2), (vm.SporcuCount, vm.GrupCount, vm.SikletCount));
        Assert.Equal(new[] { "E | Yıldız | -45", "K | Yıldız | -42" }, vm.Groups.Select(g => g.Key));
        Assert.Equal(5, TestSetup.Find<DataGrid>(win, "AthleteGrid").ItemsSource!.Cast<object>().Count());
        // The selector label appends the athlete count in parentheses after two spaces.
        Assert.Equal("E | Yıldız | -45  (3)", TestSetup.Find<ComboBox>(win, "GroupSelector").SelectedItem!.ToString());
        Assert.Equal("3 sporcu", vm.GroupCount);

        TestSetup.Find<TextBox>(win, "SearchBox").Text = "İzmir";
        Assert.Equal(new[] { "Can Er", "Filiz Ay" }, vm.FilteredAthletes.Select(a => a.AdSoyad));
        // Search also matches the category, regardless of case.
        vm.SearchText = "yıldız";
        Assert.Equal(5, vm.FilteredAthletes.Count);
    }

    [AvaloniaFact]
    public async Task Delete_and_edit_update_counts_groups_and_the_other_pages()
    {
        var (win, vm) = await OpenWithRoster();

        vm.SelectedAthlete = vm.FilteredAthletes.First(a => a.AdSoyad == "Ece Su");
        TestSetup.Find<Button>(win, "DeleteAthleteButton").Command!.Execute(null);
        Assert.Equal(4, vm.SporcuCount);
        Assert.Equal(4, vm.FilteredAthletes.Count);
        Assert.Equal(4, vm.AccredPage.Rows.Count);
        Assert.Contains("Toplam: 4 sporcu", vm.WeighInPage.StatusText);
        Assert.Equal("Filiz Ay", Assert.Single(vm.Groups.Single(g => g.Key == "K | Yıldız | -42").Athletes).AdSoyad);

        // Edit goes through the athlete edit dialog the window opens.
        vm.SelectedAthlete = vm.FilteredAthletes.First(a => a.AdSoyad == "Can Er");
        var edit = vm.EditAthleteCommand.ExecuteAsync(null);
        Dispatcher.UIThread.RunJobs();
        // The edit command opens a dialog owned by the main window and finishes only when that
        // dialog closes.
        var dialog = Assert.IsType<AthleteEditDialog>(Assert.Single(win.OwnedWindows));
        TestSetup.Find<TextBox>(dialog, "TxtAdSoyad").Text = "Can Eren";
        TestSetup.Find<TextBox>(dialog, "TxtKulup").Text = "Bursa SK";
        TestSetup.Find<TextBox>(dialog, "TxtSiklet").Text = "-48";
        TestSetup.Find<Button>(dialog, "BtnSave").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        await edit;
        win.UpdateLayout();
        // Checks the grid's rendered cells, not only the model.
        Assert.Contains(Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(TestSetup.Find<DataGrid>(win, "AthleteGrid"))
            .OfType<TextBlock>(), t => t.Text == "-48");

        vm.SearchText = "bursa";
        Assert.Equal("Can Eren", Assert.Single(vm.FilteredAthletes).AdSoyad);
        Assert.Contains(vm.AccredPage.Rows, r => r.Person.AdSoyad == "Can Eren");
        // The groups the draw reads follow the edit and the delete.
        Assert.Equal(new[] { "E | Yıldız | -45  (2)", "E | Yıldız | -48  (1)", "K | Yıldız | -42  (1)" },
            vm.Groups.Select(g => g.ToString()));
    }

    [Theory]
    [InlineData("AdSoyad;Kulup;Kategori;Siklet;Cinsiyet\nAli Kaya;Ankara SK;Yıldız;-45;E\n")]
    [InlineData("AdSoyad,Kulup,Kategori,Siklet,Cinsiyet\n\nAli Kaya,Ankara SK,Yıldız,-45,E\n   \n")]
    [InlineData("\uFEFFCinsiyet;Siklet;AdSoyad;Kategori;Kulup;CompetitorId\n\"E\";-45;\"Ali Kaya\";Yıldız;Ankara SK;77\n;;;;;\n")]
    public void CsvService_reads_either_delimiter_by_header_names_and_skips_blank_rows(string csv)
    {
        var a = Assert.Single(CsvService.Load(WriteCsv(csv)));
        Assert.Equal(("Ali Kaya", "Ankara SK", "Yıldız", "-45", "E"), (a.AdSoyad, a.Kulup, a.Kategori, a.Siklet, a.Cinsiyet));
    }

    [Fact]
    public void CsvService_header_only_gives_no_athletes()
    {
        Assert.Empty(CsvService.Load(WriteCsv("AdSoyad;Kulup;Kategori;Siklet;Cinsiyet\n")));
    }
}
