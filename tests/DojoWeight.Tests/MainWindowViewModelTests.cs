/*
 * Drives the DojoWeight main window view model against a WeighinService that TestEnv builds on a
 * fresh temp database and roster, with tolerance 0.5. The tests cover the class list and its
 * filters, the two-attempt save flow, and syncing unsynced records to a bridge URL over HTTP. The
 * last test checks that the headless-rendered window lists the roster. Each test builds its own
 * service because TestEnv.NewService rewrites the shared AppConfig paths.
 */
using Xunit;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using DojoWeight.Config;
using DojoWeight.ViewModels;
using DojoWeight.Views;

namespace DojoWeight.Tests;

public class MainWindowViewModelTests
{
    [Fact]
    public void Roster_gives_class_counts_and_filters_by_class_and_search()
    {
        // The roster is fed comma-separated here, and it still yields three athletes. The class
        // labels count them: C3 alone in -49kg, C1 and C2 in -55kg, with -49kg listed first.
        var vm = new MainWindowViewModel(TestEnv.NewService(TestEnv.Roster.Replace(';', ',')));
        Assert.Equal(new[] { "-49kg  (1 sporcu)", "-55kg  (2 sporcu)" }, vm.WeightClasses.Select(w => w.Label));
        // Unselecting the -49kg class at index 0 removes C3 from Competitors, so the class list
        // acts as a filter.
        vm.WeightClasses[0].IsSelected = false;
        Assert.Equal(new[] { "C1", "C2" }, vm.Competitors.Select(c => c.Info.Id));
        // Lower-case "demir" still finds "Mehmet Demir", so the search ignores case and narrows
        // the class-filtered list to C2.
        vm.SearchText = "demir";
        Assert.Equal("C2", Assert.Single(vm.Competitors).Info.Id);
    }

    [Fact]
    public void Weigh_flow_refuses_bad_weight_then_fails_and_passes_on_second_attempt()
    {
        // The service is kept so that saved records can be read straight from it, not only through
        // the view model.
        var svc = TestEnv.NewService(TestEnv.Roster);
        var vm = new MainWindowViewModel(svc);
        vm.SelectedCompetitor = vm.Competitors.First(c => c.Info.Id == "C1");

        // "abc" does not parse, so saving stores nothing and only sets the status message.
        vm.Attempt1Text = "abc";
        vm.SaveCommand.Execute(null);
        Assert.Empty(svc.GetAll());
        Assert.Contains("geçersiz", vm.StatusMessage);

        // 56.1 is over the -55kg limit plus the 0.5 tolerance (55.5). The attempt is saved as
        // failed, and the second attempt is enabled.
        vm.Attempt1Text = "56.1";
        vm.SaveCommand.Execute(null);
        Assert.Equal("GEÇEMEDİ", vm.ResultLabel);
        Assert.True(vm.IsAttempt2Enabled);
        Assert.False(Assert.Single(svc.GetAll()).Passed);

        // "55,4" is read with a comma decimal, giving 55.4, which is within 55.5. The same record
        // is updated rather than a second one added, and FinalWeight takes the second attempt.
        vm.Attempt2Text = "55,4";
        vm.SaveCommand.Execute(null);
        var r = Assert.Single(svc.GetAll());
        Assert.Equal((56.1f, 55.4f, 55.4f, true), (r.Attempt1, r.Attempt2, r.FinalWeight, r.Passed));
        Assert.Equal("GEÇTİ", vm.ResultLabel);
        // A pass also updates the competitor's row and the history list.
        Assert.True(vm.Competitors.First(c => c.Info.Id == "C1").Passed);
        Assert.Equal("GEÇTİ", Assert.Single(vm.History).PassedLabel);
    }

    [Fact]
    public async Task Sync_marks_only_records_the_bridge_took()
    {
        var svc = TestEnv.NewService(TestEnv.Roster);
        var vm = new MainWindowViewModel(svc);
        vm.SelectedCompetitor = vm.Competitors[0];
        vm.Attempt1Text = "55";
        vm.SaveCommand.Execute(null);

        // Binding to port 0 gets a free port from the OS. Stopping the listener at once leaves
        // nothing listening there for the first sync.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        AppConfig.Instance.BridgeApiUrl = $"http://127.0.0.1:{port}";
        AppConfig.Instance.RoomName = "Oda 3";

        // The refused connection keeps the record unsynced and reports the failure in the status.
        await vm.SyncCommand.ExecuteAsync(null);          // nothing listening
        Assert.Single(svc.GetUnsynced());
        Assert.Contains("gönderilemedi", vm.StatusMessage);

        // This server records each request's method, path and body. It answers with the current
        // value of status, read per request, so the test can switch from 500 to 200 between syncs.
        using var http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{port}/");
        http.Start();
        var bodies = new List<string>();
        int status = 500;
        _ = Task.Run(async () =>
        {
            while (http.IsListening)
            {
                var ctx = await http.GetContextAsync();
                using (var rd = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    bodies.Add($"{ctx.Request.HttpMethod} {ctx.Request.Url!.AbsolutePath} {rd.ReadToEnd()}");
                ctx.Response.StatusCode = status;
                ctx.Response.Close();
            }
        });

        // A 500 reply counts as not taken, so the record stays unsynced.
        await vm.SyncCommand.ExecuteAsync(null);          // refused
        Assert.Single(svc.GetUnsynced());

        status = 200;
        await vm.SyncCommand.ExecuteAsync(null);          // taken
        Assert.Empty(svc.GetUnsynced());
        Assert.Contains("1 kayıt Bridge'e gönderildi", vm.StatusMessage);
        Assert.StartsWith("POST /api/weighin ", bodies[^1]);
        // The JSON body follows the method and path prefix. Its camelCase fields carry the roster
        // data, the final weight 55 as passed, and the configured room.
        var j = System.Text.Json.JsonDocument.Parse(bodies[^1]["POST /api/weighin ".Length..]).RootElement;
        Assert.Equal(("C1", "Ahmet Yılmaz", "-55kg", 55f, true, "Oda 3"),
            (j.GetProperty("competitorId").GetString(), j.GetProperty("fullName").GetString(),
             j.GetProperty("weightClass").GetString(), j.GetProperty("finalWeight").GetSingle(),
             j.GetProperty("passed").GetBoolean(), j.GetProperty("room").GetString()));
        // GetDateTime throws if weighinTime is not a readable date, so this line checks its
        // format.
        j.GetProperty("weighinTime").GetDateTime();
        // Stopping the listener ends the accept loop in the background task.
        http.Stop();
    }

    [AvaloniaFact]
    public void MainWindow_shows_the_roster()
    {
        // Under the headless platform the window renders its bindings: two weight classes and all
        // three competitors, since none is filtered yet.
        var win = new MainWindow { DataContext = new MainWindowViewModel(TestEnv.NewService(TestEnv.Roster)) };
        win.Show();
        Assert.Equal(2, win.FindControl<ListBox>("ClassList")!.ItemCount);
        Assert.Equal(3, win.FindControl<ListBox>("CompetitorList")!.ItemCount);
        win.Close();
    }
}
