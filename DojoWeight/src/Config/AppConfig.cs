/*
 * Holds the application settings as one shared instance, loaded once from a JSON file in the local
 * application data folder. Property initializers supply the defaults whenever the file is absent,
 * unreadable, or missing a value. Save writes the current values back to the same file, and other
 * code such as WeighinService reads them through Instance.
 */
using System;
using System.IO;
using System.Text.Json;

namespace DojoWeight.Config;

public class AppConfig
{
    private static readonly string ConfigPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "DojoWeight", "config.json");

    /// <summary>
    /// This must stay below ConfigPath, because static initializers run in textual order and Load
    /// reads ConfigPath.
    /// </summary>
    public static readonly AppConfig Instance = Load();

    public string ScaleType          { get; set; } = "BLE";
    public string BleDeviceName      { get; set; } = "Chipsea-BLE";
    public string SerialPort         { get; set; } = "COM3";
    public int    BaudRate           { get; set; } = 9600;
    /// <summary>
    /// Added to the parsed class limit in CheckPassed: with a 55 kg class, weights up to 55.5 pass.
    /// </summary>
    public float  Tolerance          { get; set; } = 0.5f;
    public string CompetitorsCsvPath { get; set; } = "";
    public string BridgeApiUrl       { get; set; } = "http://localhost:5000";
    public string RoomName           { get; set; } = "Tartı Odası 1";
    public string ServerUrl          { get; set; } = "";
    public string LastTournamentId   { get; set; } = "";
    public string DbPath             { get; set; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "DojoWeight", "weighin.db");

    private static AppConfig Load()
    {
        try
        {
            if (File.Exists(ConfigPath))
                return JsonSerializer.Deserialize<AppConfig>(File.ReadAllText(ConfigPath)) ?? new();
        }
        catch { }
        // Any read or parse error also ends here, so a corrupt file silently yields the defaults
        // until the next Save overwrites it.
        return new();
    }

    public void Save()
    {
        // Creates the folder on first save; this does nothing if the folder already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath)!);
        File.WriteAllText(ConfigPath, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
    }
}
