/*
 * Receives UDP datagrams, decodes each one as UTF-8 JSON and raises LiveScore or MatchWinner with
 * the ring, match number, scores and time. Several alternative property names are accepted for
 * each field, and the first one present wins. Start binds the socket and launches a background
 * receive loop; Stop cancels it, and the loop then disposes the socket. Packets that fail to
 * parse, or whose fields have unexpected JSON types, are logged as hex and dropped.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace RensaBex.Bridge.Server;

/// <summary>
/// UDP listener (varsayılan port 9988) — TkStrike skor ve sonuç olaylarını JSON olarak karşılar.
/// </summary>
public class UdpEventServer
{
    private readonly int _port;
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Arguments are ring, match number, blue points, red points and time.
    /// </summary>
    public event Action<int, string, int, int, string>? LiveScore;
    /// <summary>
    /// Arguments are ring, match number, winner ("blue", "red", some other lowercase text or ""),
    /// blue points, red points and time.
    /// </summary>
    public event Action<int, string, string, int, int, string>? MatchWinner;
    public event Action<string>? LogMessage;

    public UdpEventServer(int port = 9988) { _port = port; }

    public void Start()
    {
        _cts = new CancellationTokenSource();
        // Bound here, so a port in use throws to the caller instead of faulting the listen task.
        _ = ListenAsync(new UdpClient(_port), _cts.Token);
        LogMessage?.Invoke($"[UDP] TkStrike UDP Event Listener başlatıldı — port {_port}");
    }

    /// <summary>
    /// Cancelling ends the pending ReceiveAsync with OperationCanceledException. That breaks the
    /// loop, and the using statement disposes the client.
    /// </summary>
    public void Stop() => _cts?.Cancel();

    private async Task ListenAsync(UdpClient client, CancellationToken ct)
    {
        using var udp = client;
        // Errors other than cancellation are logged and receiving continues. Once cancellation is
        // requested, the filter stops catching them, and the exception ends the discarded task.
        while (!ct.IsCancellationRequested)
        {
            try
            {
                var result = await udp.ReceiveAsync(ct);
                var data = result.Buffer;
                var raw = Encoding.UTF8.GetString(data);
                // Logs at most the first 200 characters of the decoded text.
                LogMessage?.Invoke($"[UDP] << {data.Length} bytes: {raw[..Math.Min(raw.Length, 200)]}");
                ParsePacket(raw);
            }
            catch (OperationCanceledException) { break; }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            { LogMessage?.Invoke("[UDP] Hata: " + ex.Message); }
        }
    }

    // GetString sayı değerinde hata atar; sayı ise ham metni al
    private static string Str(JsonElement e) =>
        e.ValueKind == JsonValueKind.String ? e.GetString() ?? "" : e.GetRawText();

    private void ParsePacket(string raw)
    {
        try
        {
            using var doc = JsonDocument.Parse(raw);
            var root = doc.RootElement;

            // Ring defaults to 1. ringNumber and vmRingNumber must be JSON strings, because a
            // number makes GetString throw and the packet is dropped. A string that is not an
            // integer makes TryParse set ring to 0, not 1. The "ring" property must be a JSON
            // number.
            int ring = 1;
            if (root.TryGetProperty("ringNumber", out var r))
                int.TryParse(r.GetString(), out ring);
            else if (root.TryGetProperty("ring", out var rr))
                ring = rr.GetInt32();
            else if (root.TryGetProperty("vmRingNumber", out var vmr))
                int.TryParse(vmr.GetString(), out ring);

            string matchNum = "";
            // matchNumber may be a string or a number, since Str handles both, but internalId must
            // be a string.
            if (root.TryGetProperty("matchNumber", out var mn))
                matchNum = Str(mn);
            else if (root.TryGetProperty("internalId", out var ii))
                matchNum = ii.GetString() ?? "";

            // Scores must be JSON numbers; absent scores stay 0.
            int blue = 0, red = 0;
            if (root.TryGetProperty("bluePoints", out var bp)) blue = bp.GetInt32();
            else if (root.TryGetProperty("blue", out var bb)) blue = bb.GetInt32();
            if (root.TryGetProperty("redPoints", out var rp)) red = rp.GetInt32();
            else if (root.TryGetProperty("red", out var rr2)) red = rr2.GetInt32();

            string time = "";
            if (root.TryGetProperty("time", out var tm)) time = Str(tm);
            else if (root.TryGetProperty("roundTime", out var rt)) time = Str(rt);
            else if (root.TryGetProperty("matchTime", out var mt)) time = Str(mt);

            string type = "";
            if (root.TryGetProperty("type", out var tp)) type = tp.GetString() ?? "";
            else if (root.TryGetProperty("eventType", out var et)) type = et.GetString() ?? "";

            // Kazanan biten maçta gelir
            if (type.Contains("winner", StringComparison.OrdinalIgnoreCase) ||
                type.Contains("result", StringComparison.OrdinalIgnoreCase) ||
                root.TryGetProperty("matchWinner", out _) ||
                root.TryGetProperty("matchWinnerColor", out _))
            {
                // The winner is resolved from matchWinnerColor first, then from matchWinner.color
                // or matchWinner.side, then from the score lead. For example, 5-3 with no explicit
                // winner gives "blue", and a tie gives "". matchWinner must be a JSON object, or
                // TryGetProperty throws and the packet is dropped.
                string winner = "";
                if (root.TryGetProperty("matchWinnerColor", out var wc))
                    winner = wc.GetString() ?? "";
                if (string.IsNullOrEmpty(winner) && root.TryGetProperty("matchWinner", out var mw))
                {
                    if (mw.TryGetProperty("color", out var mc))
                        winner = mc.GetString() ?? "";
                    else if (mw.TryGetProperty("side", out var ms))
                        winner = ms.GetString() ?? "";
                }
                // Kazanan bilgisi yoksa skor farkından çıkar
                if (string.IsNullOrEmpty(winner))
                    winner = blue > red ? "blue" : red > blue ? "red" : "";

                // For example, "Chung" becomes "blue", "HONG" becomes "red", and "Draw" stays as
                // "draw".
                winner = winner.ToLowerInvariant() switch
                {
                    "blue" or "chung" => "blue",
                    "red" or "hong" => "red",
                    _ => winner.ToLowerInvariant()
                };

                LogMessage?.Invoke($"[UDP] Ring {ring} Maç {matchNum}: SONUÇ {winner.ToUpper()} | {blue}-{red}");
                MatchWinner?.Invoke(ring, matchNum, winner, blue, red, time);
            }
            else if (blue > 0 || red > 0 || type.Contains("score", StringComparison.OrdinalIgnoreCase))
            {
                // Reached when either score is positive or the type mentions "score". A 0-0 packet
                // of any other type raises no event.
                LogMessage?.Invoke($"[UDP] Ring {ring} Maç {matchNum}: Skor {blue}-{red}" +
                                   (time != "" ? $" [{time}]" : ""));
                LiveScore?.Invoke(ring, matchNum, blue, red, time);
            }
        }
        catch
        {
            // The catch covers every exception, including wrong value types as well as malformed
            // JSON. It logs the first 80 characters as hyphen-separated hex bytes.
            LogMessage?.Invoke($"[UDP] JSON parse başarısız, ham veri: {BitConverter.ToString(Encoding.UTF8.GetBytes(raw[..Math.Min(raw.Length, 80)]))}");
        }
    }
}
