// Stand-in for RensaBex's licence servers and update server, which cannot be had here.
// Every licence route refuses, always; only GET /api/version answers, with the version given at start.
//   dotnet run --project stubs/LicenseServer -- [port] [latest-version]
// Point RensaBex at it with RENSABEX_LICENSE_API=http://127.0.0.1:PORT/api,
// RENSABEX_LICENSE_API_V1=http://127.0.0.1:PORT/api/v1/license and
// RENSABEX_VERSION_URL=http://127.0.0.1:PORT/api/version.
using System.Net;
using System.Text;
using System.Text.Json;

namespace LicenseServer;

public static class StandInServer
{
    private const string Refusal =
        "{\"ok\":false,\"valid\":false,\"expired\":true,\"reason\":\"refused\",\"message\":\"Lisans sunucusu isteği reddetti (stand-in).\"}";

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        using var listener = Start(port, args.Length > 1 ? args[1] : null);
        Console.WriteLine($"Licence/update stand-in on http://127.0.0.1:{port}/ (Ctrl+C stops)");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Starts serving on 127.0.0.1:port; latestVersion null leaves the version route unanswered (404).</summary>
    public static HttpListener Start(int port, string? latestVersion)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                var path = ctx.Request.Url!.AbsolutePath.TrimEnd('/');
                var (status, body) = path == "/api/version" && ctx.Request.HttpMethod == "GET"
                    ? latestVersion is null ? (404, "{}")
                        : (200, JsonSerializer.Serialize(new { latest = latestVersion, downloadUrl = "" }))
                    : (403, Refusal);
                var bytes = Encoding.UTF8.GetBytes(body);
                // A POST with no length was already answered 411 by the listener: its response is
                // closed, and serving goes on.
                try
                {
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    await ctx.Response.OutputStream.WriteAsync(bytes);
                    ctx.Response.Close();
                }
                catch (ObjectDisposedException) { }
            }
        });
        return listener;
    }
}
