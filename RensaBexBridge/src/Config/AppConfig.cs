/*
 * Holds application settings as a string key/value map. The single instance seeds built-in
 * defaults, overlays key=value lines from settings.properties, and creates the config and data
 * folders. Typed accessors parse on every read and fall back to a default when a value is absent
 * or unparsable. Set changes only memory; Save persists every key, defaults included.
 */
using System.Collections.Generic;
using System.IO;

namespace RensaBex.Bridge.Config;

/// <summary>
/// Ayarlar %APPDATA%\RensaBex\config\settings.properties dosyasında tutulur.
///
/// Veri klasörleri:
///   config/   → ayar dosyaları
///   data/     → sporcu import CSV'leri
/// </summary>
public class AppConfig
{
    /// <summary>
    /// Built on first use; the constructor loads the settings file and creates the folders.
    /// Lazy, so the static path fields below are set before the constructor reads them.
    /// </summary>
    public static AppConfig Instance => _instance.Value;
    /// <summary>
    /// Lazy&lt;T&gt; with a factory defaults to thread-safe ExecutionAndPublication mode, so the
    /// constructor runs once even if several threads reach Instance first.
    /// </summary>
    private static readonly Lazy<AppConfig> _instance = new(() => new AppConfig());

    /// <summary>
    /// The default comparer is ordinal and case-sensitive, so a file key "Port" is stored beside
    /// "port" and the accessors ignore it.
    /// </summary>
    private readonly Dictionary<string, string> _props = new();

    // Tüm uygulama verisi tek klasörde (ApplicationData altında):
    //   Windows:   C:\Users\<Kullanıcı>\AppData\Roaming\RensaBex\
    //   macOS:     ~/Library/Application Support/RensaBex/
    //   Linux:     ~/.config/RensaBex/

    // Kura çıktı dizini (config ile overridable)
    public static readonly string DojoKuraOutputDir = Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
        "RensaBex", "output");

    /// <summary>
    /// Config and data live under the roaming folder, while output and the competitor import path
    /// sit under LocalApplicationData. Static initializers run in textual order, so ConfigDir,
    /// ConfigFile and DataDir must stay below this field.
    /// </summary>
    private static readonly string AppDataRoot = Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "RensaBex");

    private static readonly string ConfigDir  = Path.Combine(AppDataRoot, "config");
    private static readonly string ConfigFile = Path.Combine(AppDataRoot, "config", "settings.properties");
    public  static readonly string DataDir    = Path.Combine(AppDataRoot, "data");

    // LOCALAPPDATA altındaki data/ dizini — import paneli için
    private static readonly string DojoLocalData = Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
        "RensaBex", "data");

    private AppConfig()
    {
        // Defaults go first so values from the file overwrite them. Nothing is saved here, so a
        // fresh install has no settings file until Save runs.
        SetDefaults();
        Load();
        EnsureDataDirs();
    }

    private void SetDefaults()
    {
        // The typed accessors repeat these fallbacks, which then apply only when a seeded value
        // fails to parse, e.g. port=abc gives Port 8086.
        _props["port"]               = "8086";
        _props["api.key"]            = "";
        _props["mat.count"]          = "6";
        // Sporcu verisi LOCALAPPDATA\RensaBex\data\ altında
        _props["competitors.csv"]    = Path.Combine(DojoLocalData, "sporcular.csv");
        _props["matches.csv"]        = "";
        // Kura HTML dizini — output/ klasörü
        _props["kura.html.dir"]      = DojoKuraOutputDir;
        _props["csv.watch.interval"] = "2";
        _props["theme"]              = "DARK";
        _props["minimize.to.tray"]   = "true";
        // Backend senkronizasyon ayarları
        _props["backend.url"]        = "https://scoring-backend.example/api";
        _props["backend.api.key"]    = "YOUR_BACKEND_API_KEY";
        _props["backend.tournament"] = "";
        _props["rtbroadcast.port"]   = "8087";
    }

    public void Load()
    {
        if (!File.Exists(ConfigFile)) return;
        foreach (var line in File.ReadAllLines(ConfigFile))
        {
            // Only a '#' in the very first column marks a comment, so an indented "#a=b" is stored
            // under key "#a". Keys absent from the file keep their current values, so a repeated
            // Load overlays rather than resets.
            if (!line.StartsWith('#') && line.Contains('='))
            {
                var parts = line.Split('=', 2);
                if (parts.Length == 2)
                    _props[parts[0].Trim()] = parts[1].Trim();
            }
        }
    }

    public void Save()
    {
        Directory.CreateDirectory(ConfigDir);
        // The header starts with '#', so Load skips it; comments from the previous file are not
        // kept.
        var lines = new List<string> { "# RensaBex Tournament Bridge Settings" };
        foreach (var kv in _props)
            lines.Add($"{kv.Key}={kv.Value}");
        File.WriteAllLines(ConfigFile, lines);
    }

    /// <summary>
    /// def is used only when the key is missing; a stored empty string is returned as is.
    /// </summary>
    public string Get(string key, string def = "")
        => _props.TryGetValue(key, out var v) ? v : def;

    public void Set(string key, string value)
        => _props[key] = value;

    public int GetInt(string key, int def = 0)
        => int.TryParse(Get(key, ""), out var v) ? v : def;

    /// <summary>
    /// bool.TryParse accepts only true or false in any letter case, so minimize.to.tray=yes falls
    /// back to def.
    /// </summary>
    public bool GetBool(string key, bool def = false)
        => bool.TryParse(Get(key, ""), out var v) ? v : def;

    // Typed accessors
    public int    Port              => GetInt("port", 8086);
    public string ApiKey            => Get("api.key", "");
    public int    MatCount          => GetInt("mat.count", 6);
    public string CompetitorsCsv    => Get("competitors.csv", "");
    public string MatchesCsv        => Get("matches.csv", "");
    public int    WatchInterval     => GetInt("csv.watch.interval", 2);
    public bool   MinimizeToTray    => GetBool("minimize.to.tray", true);
    public string KuraHtmlDir       => Get("kura.html.dir", "");
    public string BackendUrl        => Get("backend.url", "");
    public string BackendApiKey     => Get("backend.api.key", "");
    public string BackendTournament => Get("backend.tournament", "");
    public int    RtBroadcastPort   => GetInt("rtbroadcast.port", 8087);
    /// <summary>
    /// udpevent.port is not seeded by SetDefaults, so it reaches the file only after a Set followed
    /// by Save.
    /// </summary>
    public int    UdpEventPort      => GetInt("udpevent.port", 9988);

    /// <summary>
    /// Only the roaming config and data folders are created here, not the LocalApplicationData
    /// folders behind competitors.csv and kura.html.dir.
    /// </summary>
    private void EnsureDataDirs()
    {
        Directory.CreateDirectory(ConfigDir);
        Directory.CreateDirectory(DataDir);
    }

    private static void CreateSampleIfMissing(string path, string content)
    {
        if (!File.Exists(path))
            File.WriteAllText(path, content);
    }

    private static string SampleCompetitors() =>
        "AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId;BracketId\n" +
        "AHMET YILMAZ;Ankara SK;Erkek Gencler;-68;E;comp-001;bracket-001\n" +
        "MEHMET KAYA;Istanbul SK;Erkek Gencler;-68;E;comp-002;bracket-001\n";

    private static string SampleMatches() =>
        "MacNo;MatNo;TurNo;Faz;HomeCompetitorId;AwayCompetitorId;BracketId\n" +
        "101;1;1;QF;comp-001;comp-002;bracket-001\n";
}
