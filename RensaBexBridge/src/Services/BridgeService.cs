/*
 * A process-wide singleton that starts and stops the bridge as a unit. Start creates the output
 * folder and loads the CSV files and stored weigh-ins. It then starts the file watcher, the UDP
 * event listener and the HTTP API in that order, forwarding their log lines through LogMessage.
 * Any exception during start is logged and followed by Stop, which tears down whatever had
 * started. UDP match-winner events become results.json writes.
 */
using System.Text.Json;
using RensaBex.Bridge.Config;
using RensaBex.Bridge.Csv;
using RensaBex.Bridge.Server;

namespace RensaBex.Bridge.Services;

/// <summary>
/// Köprünün tüm parçalarını başlatır/durdurur: CSV yükleme, CsvWatcher, TkStrike UDP dinleyici
/// ve skor tarafına HTTP API.
/// </summary>
public class BridgeService
{
    public static BridgeService Instance { get; } = new();

    public CsvLoader Loader { get; } = new();
    public HttpApiServer? Server { get; private set; }
    public bool IsRunning { get; private set; }

    public event Action<bool>? StatusChanged;
    public event Action<string>? LogMessage;

    private CsvWatcher? _watcher;
    private UdpEventServer? _udp;

    private BridgeService() { }

    public void Start()
    {
        // A second Start while running does nothing, so no component is started twice.
        if (IsRunning) return;
        var cfg = AppConfig.Instance;
        try
        {
            // Çıktı klasörü: results.json ve weighin_results.csv buraya yazılır
            Directory.CreateDirectory(cfg.KuraHtmlDir);
            // CSV data is loaded before the watcher and server are created, so the first API
            // requests already see it.
            ReloadCsv();
            WeighinStore.Instance.Load();

            _watcher = new CsvWatcher(Loader);
            // Watcher maç sonucunu da OnReloaded mesajı olarak bildirir
            _watcher.OnReloaded += Log;
            _watcher.Start();

            _udp = new UdpEventServer(cfg.UdpEventPort);
            _udp.LogMessage += Log;
            // Only the match number and winner are used. The ring, sides and time carried by the
            // event are ignored.
            _udp.MatchWinner += (ring, matchNo, winner, blue, red, time) => WriteResult(matchNo, winner);
            _udp.Start();

            Server = new HttpApiServer(Loader, cfg.Port);
            Server.LogMessage += Log;
            Server.Start();

            IsRunning = true;
            StatusChanged?.Invoke(true);
        }
        catch (Exception ex)
        {
            Log($"[ERROR] Servis başlatılamadı: {ex.Message}");
            // Stop's null-conditional calls skip components that were never created, so this
            // undoes only the parts that started.
            Stop();
        }
    }

    public void Stop()
    {
        // Each component reference is cleared after stopping, so a later Start builds fresh
        // instances.
        _watcher?.Dispose();
        _watcher = null;
        _udp?.Stop();
        _udp = null;
        try { Server?.Stop(); } catch (Exception ex) { Log("[ERROR] HTTP durdurma: " + ex.Message); }
        Server = null;
        // The stop message is logged only if the service had been running. StatusChanged(false)
        // still fires every time, including after a failed Start.
        if (IsRunning) Log("[INFO] Servis durduruldu");
        IsRunning = false;
        StatusChanged?.Invoke(false);
    }

    /// <summary>
    /// Load errors are logged, not thrown. So a bad CSV during Start does not reach Start's catch,
    /// and the service still comes up.
    /// </summary>
    public void ReloadCsv()
    {
        var cfg = AppConfig.Instance;
        try
        {
            Loader.LoadCompetitors(cfg.CompetitorsCsv);
            // The matches file is optional, and a blank path skips it.
            if (!string.IsNullOrWhiteSpace(cfg.MatchesCsv))
                Loader.LoadMatches(cfg.MatchesCsv);
            Log($"[INFO] CSV yüklendi: {Loader.Competitors.Count} sporcu, {Loader.TotalActiveMatches()} hazır maç");
        }
        catch (Exception ex)
        {
            Log($"[ERROR] CSV yüklenemedi: {ex.Message}");
        }
    }

    /// <summary>
    /// RensaBex'in okuduğu biçim: {"matchNo":"1014","winner":"BLUE"} — iki nokta sonrası boşluk yok.
    /// </summary>
    private void WriteResult(string matchNo, string winner)
    {
        // The winner is compared case-insensitively: for example, blue becomes BLUE. Any value
        // other than BLUE or RED is rejected with a warning, and no file is written.
        var w = winner.ToUpperInvariant();
        if (w != "BLUE" && w != "RED")
        {
            Log($"[WARN] Maç {matchNo}: kazanan belirsiz, results.json yazılmadı");
            return;
        }
        try
        {
            var path = Path.Combine(AppConfig.Instance.KuraHtmlDir, "results.json");
            // Each write overwrites the file, so it holds only the most recent result.
            File.WriteAllText(path, JsonSerializer.Serialize(new { matchNo, winner = w }));
            Log($"[INFO] results.json yazıldı: Maç {matchNo} → {w}");
        }
        catch (Exception ex)
        {
            Log($"[ERROR] results.json yazılamadı: {ex.Message}");
        }
    }

    private void Log(string msg) => LogMessage?.Invoke(msg);
}
