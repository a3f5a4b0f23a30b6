/*
 * Drives the singleton BridgeService end to end over real sockets and files. It covers the
 * start/stop status, the refusal to start when the HTTP or UDP port is taken, the HTTP API for
 * competitors, matches and weigh-ins, the UDP result packet that writes results.json, and the
 * watcher reloading changed CSVs. xUnit builds a fresh instance of this class for every test. Its
 * constructor subscribes to the service's LogMessage and StatusChanged events, and the tests
 * assert on the captured lines and states. Each test first calls TestEnv.Configure to get its own
 * folder and free ports, then starts the service.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using RensaBex.Bridge.Config;
using RensaBex.Bridge.Services;
using Xunit;

namespace RensaBexBridge.Tests;

public class BridgeServiceTests : IDisposable
{
    /// <summary>
    /// The same service instance is shared by every test, which is why TestEnv turns off parallel
    /// runs.
    /// </summary>
    private readonly BridgeService _bs = BridgeService.Instance;
    /// <summary>
    /// OnLog and Logged both lock this list, so log lines raised away from the test thread can be
    /// read while the service is still running.
    /// </summary>
    private readonly List<string> _log = new();
    private readonly List<bool> _states = new();

    public BridgeServiceTests()
    {
        _bs.LogMessage += OnLog;
        _bs.StatusChanged += OnStatus;
    }

    private void OnLog(string m) { lock (_log) _log.Add(m); }
    private void OnStatus(bool s) => _states.Add(s);
    private bool Logged(string part) { lock (_log) return _log.Any(l => l.Contains(part)); }

    /// <summary>
    /// Stops the service, then unsubscribes. Without the unsubscribe, handlers from earlier test
    /// instances would keep receiving the singleton's events.
    /// </summary>
    public void Dispose()
    {
        _bs.Stop();
        _bs.LogMessage -= OnLog;
        _bs.StatusChanged -= OnStatus;
    }

    [Fact]
    public void Start_and_stop_report_status_and_release_the_port()
    {
        TestEnv.Configure();
        var port = AppConfig.Instance.Port;

        _bs.Start();
        Assert.True(_bs.IsRunning);
        Assert.Equal($"http://localhost:{port}", _bs.Server!.ListenUrl);
        // The three rows of TestEnv.Roster.
        Assert.Equal(3, _bs.Loader.Competitors.Count);

        _bs.Stop();
        Assert.False(_bs.IsRunning);
        // Exactly one true from Start and one false from Stop.
        Assert.Equal(new[] { true, false }, _states);
        // Binding the same port again would throw SocketException if Stop had left the HTTP
        // listener open.
        var again = new TcpListener(IPAddress.Loopback, port);
        again.Start(); // HTTP portu bırakıldı
        again.Stop();
    }

    [Fact]
    public void Start_on_a_taken_port_logs_the_error_and_stays_stopped()
    {
        TestEnv.Configure();
        // Holding the configured HTTP port makes the service's own bind fail inside Start.
        var blocker = new TcpListener(IPAddress.Loopback, AppConfig.Instance.Port);
        blocker.Start();
        try
        {
            _bs.Start();
            Assert.False(_bs.IsRunning);
            Assert.True(Logged("[ERROR] Servis başlatılamadı"));
            Assert.DoesNotContain(true, _states);
        }
        finally { blocker.Stop(); }

        // The TkStrike UDP port taken: the same error, no start.
        TestEnv.Configure();
        // Clearing the log makes sure the next error assertion cannot pass on the message left by
        // the HTTP-port case.
        lock (_log) _log.Clear();
        // The new Configure call gave a fresh free HTTP port, so only the UDP event port clashes
        // here.
        using (new UdpClient(AppConfig.Instance.UdpEventPort))
        {
            _bs.Start();
            Assert.False(_bs.IsRunning);
            Assert.True(Logged("[ERROR] Servis başlatılamadı"));
            Assert.DoesNotContain(true, _states);
        }
    }

    [Fact]
    public async Task Http_serves_competitors_matches_and_weighin()
    {
        TestEnv.Configure(
            "MacNo;MatNo;TurNo;Faz;HomeCompetitorId;AwayCompetitorId;BracketId\n" +
            "1001;1;1;SF;c-001;c-002;b1\n" +
            "1002;1;1;SF;c-003;;b1\n" +       // rakip yok → hazır değil
            "2001;2;1;F;c-002;c-003;b2\n");
        _bs.Start();
        using var http = new HttpClient { BaseAddress = new Uri(_bs.Server!.ListenUrl) };

        var all = JsonDocument.Parse(await http.GetStringAsync("/api/competitors")).RootElement;
        Assert.Equal(3, all.GetArrayLength());
        // Id 2 resolves to MEHMET KAYA, the second roster row. Id 99 matches none of the three
        // rows and gets 404.
        var one = JsonDocument.Parse(await http.GetStringAsync("/api/competitors/2")).RootElement;
        Assert.Equal("MEHMET KAYA", one.GetProperty("fullName").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("/api/competitors/99")).StatusCode);

        var mat1 = JsonDocument.Parse(await http.GetStringAsync("/api/matches/1")).RootElement;
        // Mat 1 holds 1001 and 1002, but only 1001 is returned because 1002 has no away
        // competitor. Match 2001 is on mat 2.
        Assert.Equal(new[] { "1001" }, mat1.EnumerateArray().Select(m => m.GetProperty("matchNo").GetString()));

        // DojoWeight gövdesi: WeighinResult, camelCase; büyük/küçük harf duyarsız okunur
        var body = "{\"CompetitorId\":\"c-001\",\"fullName\":\"AHMET YILMAZ\",\"weightClass\":\"-68\"," +
                   "\"finalWeight\":67.4,\"passed\":true,\"weighinTime\":\"2025-03-01T09:30:00\",\"room\":\"A\"}";
        var post = await http.PostAsync("/api/weighin", new StringContent(body, Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.OK, post.StatusCode);
        // Malformed JSON gets 400.
        var bad = await http.PostAsync("/api/weighin", new StringContent("{oops", Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);

        var list = JsonDocument.Parse(await http.GetStringAsync("/api/weighin")).RootElement;
        // Only the valid post was stored, so the list has exactly one entry.
        var w = Assert.Single(list.EnumerateArray());
        Assert.Equal("c-001", w.GetProperty("competitorId").GetString());
        Assert.Equal(67.4f, w.GetProperty("finalWeight").GetSingle());
        Assert.True(w.GetProperty("passed").GetBoolean());
        Assert.Equal("A", w.GetProperty("room").GetString());
    }

    [Fact]
    public void Udp_winner_packet_writes_results_json_for_rensabex()
    {
        var dir = TestEnv.Configure();
        _bs.Start();
        var results = Path.Combine(dir, "results.json");
        using var udp = new UdpClient();
        // Sends each packet to the service's UDP event port on loopback.
        void Send(string json) =>
            udp.Send(Encoding.UTF8.GetBytes(json), new IPEndPoint(IPAddress.Loopback, AppConfig.Instance.UdpEventPort));

        // Berabere, renk yok → yazılmaz
        Send("{\"type\":\"matchResult\",\"matchNumber\":\"1013\",\"bluePoints\":3,\"redPoints\":3}");
        // UDP handling is asynchronous, so the test polls for the warning before checking that no
        // file was written.
        TestEnv.WaitUntil(() => Logged("[WARN] Maç 1013"));
        Assert.False(File.Exists(results));

        // matchNumber is a JSON number here, "hong" is the winner colour and red leads 9 to 2. The
        // file below still holds matchNo as the string "1014" and the winner as RED.
        Send("{\"type\":\"winner\",\"ringNumber\":\"1\",\"matchNumber\":1014,\"matchWinnerColor\":\"hong\",\"bluePoints\":2,\"redPoints\":9}");
        TestEnv.WaitUntil(() => File.Exists(results));
        Assert.Equal("{\"matchNo\":\"1014\",\"winner\":\"RED\"}", File.ReadAllText(results));
        Assert.True(Logged("[UDP] Ring 1 Maç 1014: SONUÇ RED"));
    }

    [Fact]
    public void Watcher_picks_up_changed_roster_and_match_order()
    {
        var dir = TestEnv.Configure();
        _bs.Start();
        Assert.Equal(3, _bs.Loader.Competitors.Count);

        // Adds a fourth competitor, VELI CAN (c-004), and writes a match_order.csv that refers to
        // competitors by name.
        File.WriteAllText(Path.Combine(dir, "sporcular.csv"), TestEnv.Roster + "VELI CAN;Bursa SK;Erkek Gencler;-68;E;c-004\n");
        File.WriteAllText(Path.Combine(dir, "match_order.csv"),
            "MAC_NO;MAT_NO;TUR_NO;FAZ;ROUND;HOME;AWAY;is_manuel\n" +
            "1001;1;0;SF;Erkek -68;AHMET YILMAZ;VELI CAN;0\n" +
            "1002;1;0;SF;Erkek -68;MEHMET KAYA;ALI DEMIR;0\n" +
            "1003;1;1;F;Erkek -68;Galip 1001;Galip 1002;0\n");

        // Polls, with the one-unit watch interval from Configure, until the reload is visible.
        // Only 1001 and 1002 are counted, giving the logged "2 maç". 1003's sides are "Galip"
        // placeholders rather than roster names.
        TestEnv.WaitUntil(() => _bs.Loader.Competitors.Count == 4 && _bs.Loader.GetMatchesByMat(1).Count == 2);
        var first = _bs.Loader.GetMatchesByMat(1)[0];
        // Names were mapped to roster ids: AHMET YILMAZ becomes c-001 and VELI CAN becomes c-004.
        Assert.Equal(("1001", "c-001", "c-004", "SF"), (first.MatchNo, first.HomeCompetitorId, first.AwayCompetitorId, first.Phase));
        Assert.True(Logged("Turnuva akışı güncellendi: 2 maç"));
    }
}
