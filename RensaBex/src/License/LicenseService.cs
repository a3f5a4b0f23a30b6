/*
 * Tracks whether the application runs licensed, in demo or with no licence at all. It does this by
 * calling a licence server over HTTP and saving each outcome through LicenseStore. Activation and
 * demo registration post to the server, save a StoredLicense and rebuild State from it.
 * LoadAndVerifyAsync runs at start: it reads the saved record and checks it again online. A
 * licensed record falls back to a grace window after its last successful verification, while a
 * demo record falls back to its saved expiry date. Every path that ends without a usable licence
 * replaces State with a new, empty LicenseState.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace RensaBex.License;

/// <summary>
/// Snapshot that callers read after each service call; the three flags derive from Mode alone, so
/// replacing Mode is enough to change all of them.
/// </summary>
public class LicenseState
{
    public LicenseMode Mode { get; set; }
    public string Edition { get; set; } = "";
    public string CustomerName { get; set; } = "";
    /// <summary>
    /// Copied from StoredLicense.DaysLeft; only the demo paths fill it, and activation saves a
    /// licensed record with 0 here.
    /// </summary>
    public int DaysLeft { get; set; }
    /// <summary>
    /// True for both demo and licensed modes; only None counts as unusable.
    /// </summary>
    public bool IsValid => Mode != LicenseMode.None;
    public bool IsDemo => Mode == LicenseMode.Demo;
    public bool IsLicensed => Mode == LicenseMode.Licensed;
}

public class LicenseService
{
    /// <summary>The licence server base; the RENSABEX_LICENSE_API setting points it elsewhere.</summary>
    private static readonly string ApiBase =
        Environment.GetEnvironmentVariable("RENSABEX_LICENSE_API") ?? "https://license.vendor.example/api";
    private const string AppVersion = "1.0.0";
    /// <summary>
    /// Days a licensed install keeps working after its last successful online verification when the
    /// server cannot confirm it; e.g. last verified 8.2 days ago gives 8.2 &gt; 7, and State is
    /// reset.
    /// </summary>
    private const int GraceDays = 7;

    /// <summary>
    /// One client shared by every request, with a 10-second timeout; a timeout throws, and each
    /// caller's catch turns that into a failure result.
    /// </summary>
    private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(10) };

    /// <summary>
    /// Always replaced by a whole new object, never changed in place, so a reference a caller holds
    /// keeps its old values.
    /// </summary>
    public LicenseState State { get; private set; } = new();

    // ── Aktivasyon ──────────────────────────────────────────────
    public async Task<(bool ok, string message)> ActivateAsync(string licenseKey)
    {
        // The machine identifier is sent as both machineId and name in the activation body.
        string machineId = MachineId.Get();
        // Any exception in the request, the JSON parse or the save ends in the catch below, which
        // returns false with at most 60 characters of the exception message.
        try
        {
            var res = await _http.PostAsJsonAsync($"{ApiBase}/license/activate",
                new { licenseKey, machineId, name = machineId, productVersion = AppVersion });
            var body = await res.Content.ReadAsStringAsync();
            // The body is parsed before the status is checked, so an error response that is not
            // JSON throws and is reported as a connection error rather than a server message.
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;

            if (!res.IsSuccessStatusCode)
            {
                // Uses the server's "message" when present; otherwise a fixed fallback text.
                string? msg = root.TryGetProperty("message", out var m) ? m.GetString() : "Hata";
                return (false, msg ?? "Aktivasyon başarısız");
            }

            // Verify
            var (ok, state) = await VerifyOnlineAsync(licenseKey);
            // A successful activation is not enough: a separate verify call must also report valid
            // before anything is saved.
            if (!ok) return (false, "Doğrulama başarısız");

            // LastVerified is set to now, which starts the grace window that LoadAndVerifyAsync
            // measures.
            var store = new StoredLicense
            {
                LicenseKey = licenseKey, Mode = "licensed",
                Edition = state?.Edition ?? "", CustomerName = state?.CustomerName ?? "",
                MachineId = machineId, ExpiresAt = state?.ExpiresAt, LastVerified = DateTime.UtcNow,
            };
            LicenseStore.Save(store);
            State = BuildState(store);
            return (true, Lang.L.Get("LicenseActivated"));
        }
        catch (Exception ex) { return (false, "Bağlantı hatası: " + ex.Message[..Math.Min(60, ex.Message.Length)]); }
    }

    // ── Demo Kayıt ──────────────────────────────────────────────
    public async Task<(bool ok, string message)> RegisterDemoAsync(DemoRegInfo info)
    {
        string machineId = MachineId.Get();
        try
        {
            var res = await _http.PostAsJsonAsync($"{ApiBase}/license/demo/register",
                new { machineId, productId = "rensabex",
                      firstName = info.FirstName, lastName = info.LastName,
                      email = info.Email, phone = info.Phone, club = info.Club });
            var body = await res.Content.ReadAsStringAsync();
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;

            // Only an explicit "ok": false counts as failure; a response with no "ok" property is
            // treated as success.
            if (root.TryGetProperty("ok", out var okEl) && !okEl.GetBoolean())
            {
                if (root.TryGetProperty("reason", out var r) && r.GetString() == "expired")
                    return (false, Lang.L.Get("DemoExpired"));
                return (false, "Demo başlatılamadı");
            }

            // Falls back to 30 days when the server sends no daysLeft; e.g. daysLeft 14 makes
            // expiresAt now plus 14 days.
            int daysLeft = root.TryGetProperty("daysLeft", out var dl) ? dl.GetInt32() : 30;
            var expiresAt = DateTime.UtcNow.AddDays(daysLeft);
            // A parseable server expiresAt overrides the computed date; a missing or unparseable
            // one keeps the computed date.
            if (root.TryGetProperty("expiresAt", out var ea) && DateTime.TryParse(ea.GetString(), out var parsedExpiry))
                expiresAt = parsedExpiry;

            // A demo record carries no licence key; BuildState maps the "demo" string to
            // LicenseMode.Demo.
            var store = new StoredLicense
            {
                Mode = "demo", MachineId = machineId,
                ExpiresAt = expiresAt, LastVerified = DateTime.UtcNow, DaysLeft = daysLeft,
            };
            LicenseStore.Save(store);
            State = BuildState(store);
            return (true, "Demo başlatıldı");
        }
        catch (Exception ex) { return (false, "Bağlantı hatası: " + ex.Message[..Math.Min(60, ex.Message.Length)]); }
    }

    // ── Başlangıçta Doğrulama ────────────────────────────────────
    public async Task<LicenseState> LoadAndVerifyAsync()
    {
        var stored = LicenseStore.Load();
        // No file, or a file Load could not read, leaves the application unlicensed.
        if (stored == null) { State = new(); return State; }

        if (stored.Mode == "demo")
        {
            // Online check for expiry
            try
            {
                var res = await _http.GetAsync($"{ApiBase}/license/demo/check?machineId={MachineId.Get()}&productId=rensabex");
                var body = await res.Content.ReadAsStringAsync();
                using var doc = JsonDocument.Parse(body);
                var root = doc.RootElement;
                // A server-side expiry deletes the saved demo record, so later starts also find no
                // licence.
                if (root.TryGetProperty("expired", out var ex) && ex.GetBoolean())
                { LicenseStore.Clear(); State = new(); return State; }
                // A missing daysLeft gives 0, but the mode stays demo as long as the server did
                // not report expired.
                int days = root.TryGetProperty("daysLeft", out var dl) ? dl.GetInt32() : 0;
                stored.DaysLeft = days;
                stored.LastVerified = DateTime.UtcNow;
                LicenseStore.Save(stored);
            }
            catch
            {
                // Offline: check local expiry
                if (stored.ExpiresAt.HasValue && stored.ExpiresAt.Value < DateTime.UtcNow)
                { LicenseStore.Clear(); State = new(); return State; }
                // Offline and not yet expired: whole days remain, rounded down and clamped at
                // zero; e.g. 2.9 days left gives 2.
                stored.DaysLeft = stored.ExpiresAt.HasValue
                    ? Math.Max(0, (int)(stored.ExpiresAt.Value - DateTime.UtcNow).TotalDays) : 0;
            }
            State = BuildState(stored);
            return State;
        }

        // Licensed
        var (ok, onlineState) = await VerifyOnlineAsync(stored.LicenseKey);
        // On success the server's edition, customer and expiry replace the saved values; an absent
        // server expiry overwrites the saved one with null.
        if (ok && onlineState != null)
        {
            stored.Edition = onlineState.Edition;
            stored.CustomerName = onlineState.CustomerName;
            stored.ExpiresAt = onlineState.ExpiresAt;
            stored.LastVerified = DateTime.UtcNow;
            LicenseStore.Save(stored);
            State = BuildState(stored);
        }
        else
        {
            // Offline grace
            if ((DateTime.UtcNow - stored.LastVerified).TotalDays > GraceDays)
            { State = new(); return State; }
            // Reached only when the last verification is at most GraceDays old. LastVerified is
            // not refreshed here, so repeated offline starts do not extend the window.
            State = BuildState(stored);
        }
        return State;
    }

    /// <summary>
    /// Returns true with details only when the response has "valid": true; a rejected key, a
    /// malformed body and a network failure all give (false, null), so callers cannot tell them
    /// apart.
    /// </summary>
    private async Task<(bool ok, LicenseOnlineState? state)> VerifyOnlineAsync(string licenseKey)
    {
        try
        {
            var res = await _http.PostAsJsonAsync($"{ApiBase}/license/verify",
                new { licenseKey, machineId = MachineId.Get(), productVersion = AppVersion });
            var body = await res.Content.ReadAsStringAsync();
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            if (root.TryGetProperty("valid", out var v) && v.GetBoolean())
            {
                DateTime? exp = null;
                // An absent or JSON-null expiresAt means no expiry date.
                if (root.TryGetProperty("expiresAt", out var ea) && ea.ValueKind != JsonValueKind.Null)
                    exp = DateTime.Parse(ea.GetString()!);
                return (true, new LicenseOnlineState
                {
                    Edition = root.TryGetProperty("edition", out var ed) ? ed.GetString() ?? "" : "",
                    CustomerName = root.TryGetProperty("customerName", out var cn) ? cn.GetString() ?? "" : "",
                    ExpiresAt = exp,
                });
            }
            return (false, null);
        }
        catch { return (false, null); }
    }

    /// <summary>
    /// Any Mode string other than "demo" maps to Licensed.
    /// </summary>
    private static LicenseState BuildState(StoredLicense s) => new()
    {
        Mode = s.Mode == "demo" ? LicenseMode.Demo : LicenseMode.Licensed,
        Edition = s.Edition, CustomerName = s.CustomerName, DaysLeft = s.DaysLeft,
    };

    /// <summary>
    /// Holds the fields read from a valid verify response until they are copied into a
    /// StoredLicense.
    /// </summary>
    private class LicenseOnlineState
    {
        public DateTime? ExpiresAt { get; set; }
        public string Edition { get; set; } = "";
        public string CustomerName { get; set; } = "";
    }
}
