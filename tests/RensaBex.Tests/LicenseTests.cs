using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using RensaBex.License;
using RensaBex.ViewModels;
using RensaBex.Views;

namespace RensaBex.Tests;

public class LicenseTests
{
    [AvaloniaFact]
    public async Task Licence_window_shows_the_servers_refusal_and_lets_no_one_in()
    {
        // As App.CreateLicenseWindow joins them.
        var vm = new LicenseViewModel(new LicenseService());
        var win = new LicenseWindow { DataContext = vm };
        bool accepted = false;
        vm.LicenseAccepted += _ => accepted = true;
        win.Show();

        TestSetup.Find<TextBox>(win, "LicenseKeyBox").Text = "ABCD-EFGH-IJKL-MNOP";
        TestSetup.Find<Button>(win, "ActivateButton").Command!.Execute(null);
        // Waits until the request ends with a message; the server refuses the made-up key.
        Assert.True(await TestSetup.Until(() => !vm.IsBusy && vm.StatusMessage != ""));

        Assert.True(vm.IsError);
        var error = TestSetup.Find<TextBlock>(win, "ErrorText");
        Assert.True(error.IsVisible);
        Assert.Contains("reddetti", error.Text);
        Assert.False(accepted);
        // A refused key leaves nothing stored.
        Assert.Null(LicenseStore.Load());
    }

    [AvaloniaFact]
    public async Task Empty_key_and_demo_without_email_are_answered_without_the_server()
    {
        var vm = new LicenseViewModel(new LicenseService());
        // An empty key returns without a server call and sets no message.
        await vm.ActivateCommand.ExecuteAsync(null);
        Assert.Equal("", vm.StatusMessage);
        Assert.False(vm.IsBusy);

        vm.SwitchTabCommand.Execute("demo");
        Assert.True(vm.IsDemoTab);
        vm.DemoFirstName = "Ayşe";
        await vm.StartDemoCommand.ExecuteAsync(null);
        // A missing email is rejected before any request is made.
        Assert.Equal("Ad ve e-posta zorunludur.", vm.StatusMessage);
        Assert.True(vm.IsError);

        vm.DemoEmail = "ayse@example.com";
        await vm.StartDemoCommand.ExecuteAsync(null);
        Assert.Equal("Demo başlatılamadı", vm.StatusMessage);
    }

    [Fact]
    public async Task Demo_check_refused_clears_a_stored_demo()
    {
        // The stored demo is removed on refusal even though its expiry is five days ahead.
        LicenseStore.Save(new StoredLicense { Mode = "demo", CustomerName = "x", ExpiresAt = DateTime.UtcNow.AddDays(5) });
        var state = await new LicenseService().LoadAndVerifyAsync();
        Assert.False(state.IsValid);
        Assert.Null(LicenseStore.Load());
    }

    [Fact]
    public void Store_round_trips_and_reads_a_tampered_file_as_no_licence()
    {
        LicenseStore.Save(new StoredLicense { LicenseKey = "K-1", Mode = "licensed", CustomerName = "Kulüp" });
        var back = LicenseStore.Load();
        Assert.Equal("K-1", back!.LicenseKey);
        Assert.Equal("Kulüp", back.CustomerName);

        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RensaBex", "lic.dat");
        var bytes = File.ReadAllBytes(path);
        // Changing the last byte must make Load return null rather than throw.
        bytes[^1] ^= 0x55;
        File.WriteAllBytes(path, bytes);
        Assert.Null(LicenseStore.Load());
        // Cleared so later tests start with no stored licence.
        LicenseStore.Clear();
    }
}
