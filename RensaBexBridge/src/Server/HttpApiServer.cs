/*
 * Serves a small JSON API through HttpListener at a given port on localhost and 127.0.0.1. Start
 * runs a background accept loop that handles one request at a time. The path is split into
 * segments and matched together with the HTTP method to a status code and body. The body is then
 * serialized with web-default camelCase options. Data comes from the shared CsvLoader and the
 * WeighinStore singleton. Stop closes the listener, which ends the loop.
 */
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using RensaBex.Bridge.Csv;
using RensaBex.Bridge.Models;

namespace RensaBex.Bridge.Server;

/// <summary>
/// Skor tarafına JSON API — yalnız bu makinede (localhost) dinler.
///   GET  /api/competitors          → tüm sporcular
///   GET  /api/competitors/{seqId}  → tek sporcu (CompetitorsBySeqId)
///   GET  /api/matches/{mat}        → matın hazır maçları (GetMatchesByMat)
///   GET  /api/weighin              → tartı sonuçları
///   POST /api/weighin              → DojoWeight'ten tek tartı sonucu (WeighinStore.Upsert)
/// </summary>
public class HttpApiServer
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
        { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }; // Türkçe harfler okunur kalsın
    private readonly CsvLoader _loader;
    private readonly HttpListener _listener = new();

    public string ListenUrl { get; }
    public event Action<string>? LogMessage;

    public HttpApiServer(CsvLoader loader, int port)
    {
        _loader = loader;
        ListenUrl = $"http://localhost:{port}";
        // Both host names are registered, so requests addressed to either one reach the same
        // listener.
        _listener.Prefixes.Add(ListenUrl + "/");
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public void Start()
    {
        _listener.Start();
        // The loop task is not awaited. Its request errors go to LogMessage rather than back to
        // the caller of Start.
        _ = ListenAsync();
        LogMessage?.Invoke($"[INFO] HTTP API başlatıldı — {ListenUrl}");
    }

    public void Stop() => _listener.Close();

    private async Task ListenAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await _listener.GetContextAsync(); }
            catch { break; } // Stop → dinleyici kapandı
            // Each request is handled synchronously inside the loop before the next accept. A
            // handler exception is logged, and the connection is aborted without a response.
            try { Handle(ctx); }
            catch (Exception ex)
            {
                LogMessage?.Invoke("[ERROR] HTTP: " + ex.Message);
                ctx.Response.Abort();
            }
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var path = req.Url!.AbsolutePath;
        LogMessage?.Invoke($"REQ: {req.HttpMethod} {path}");

        // Empty entries are dropped, so a trailing slash still matches. For example,
        // /api/matches/3 becomes the segments api, matches and 3.
        var seg = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        (int Code, object Body) res = (req.HttpMethod, seg) switch
        {
            ("GET", ["api", "competitors"]) =>
                (200, _loader.Competitors.Values.OrderBy(c => c.SeqId).ToList()),
            ("GET", ["api", "competitors", var s]) =>
                int.TryParse(s, out var seq) && _loader.CompetitorsBySeqId.TryGetValue(seq, out var c)
                    ? (200, c) : (404, new { error = "Sporcu bulunamadı" }),
            ("GET", ["api", "matches", var m]) =>
                int.TryParse(m, out var mat) ? (200, _loader.GetMatchesByMat(mat)) : (404, new { error = "Geçersiz mat" }),
            ("GET", ["api", "weighin"]) => (200, WeighinStore.Instance.GetAll().ToList()),
            ("POST", ["api", "weighin"]) => PostWeighin(req),
            _ => (404, new { error = "Bulunamadı" }),
        };

        // The body is serialized by its runtime type because the tuple declares it as object. This
        // way lists and anonymous error objects are written with all their properties.
        var bytes = JsonSerializer.SerializeToUtf8Bytes(res.Body, res.Body.GetType(), Json);
        ctx.Response.StatusCode = res.Code;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        // Content length is set before writing, so the response is sent with a fixed length rather
        // than chunked.
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes);
        ctx.Response.Close();
    }

    private (int, object) PostWeighin(HttpListenerRequest req)
    {
        WeighinResult? r;
        // A body that is not valid JSON is treated like a null result and answered with 400.
        try { r = JsonSerializer.Deserialize<WeighinResult>(req.InputStream, Json); }
        catch (JsonException) { r = null; }
        if (r == null) return (400, new { error = "Geçersiz tartı verisi" });

        // The result is stored before logging. The reply echoes the competitor id from the posted
        // data.
        WeighinStore.Instance.Upsert(r);
        LogMessage?.Invoke($"[INFO] Tartı: {r.FullName} {r.FinalWeight:F1} kg {(r.Passed ? "GEÇTİ" : "KALDI")}");
        return (200, new { ok = true, competitorId = r.CompetitorId });
    }
}
