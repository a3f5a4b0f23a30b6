/*
 * Drives the weigh-in window. It loads a competitor roster from CSV and groups it into weight
 * classes, and the selected classes plus the search text decide which rows are shown. One or two
 * attempt weights are checked through WeighinService, saved, and mirrored in History. Each
 * competitor's passed state is cached in _passedIds, rebuilt on every roster load and adjusted
 * after every save, and ApplyFilter rebuilds the rows from that cache. Unsynced records are posted
 * one by one to the bridge URL held in the shared AppConfig, and settings edits are written back
 * to that same object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DojoWeight.Config;
using DojoWeight.Models;
using DojoWeight.Services;

namespace DojoWeight.ViewModels;

/// <summary>
/// Listede bir sporcu; Passed, WeighinService.HasPassed sonucudur.
/// </summary>
public record CompetitorRow(CompetitorInfo Info, bool Passed)
{
    /// <summary>
    /// Competitors who have not passed show an empty label.
    /// </summary>
    public string StatusLabel => Passed ? "GEÇTİ" : "";
}

public partial class MainWindowViewModel : ObservableObject
{
    /// <summary>
    /// One static client serves all instances, and the 10-second timeout applies to each POST in
    /// SyncAsync.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };
    /// <summary>
    /// Turkish culture is used for sorting class names and for case-insensitive search, so Turkish
    /// letters compare by Turkish rules.
    /// </summary>
    private static readonly CultureInfo Tr = new("tr-TR");

    private readonly WeighinService _svc;
    private readonly AppConfig _cfg = AppConfig.Instance;
    private List<CompetitorInfo> _all = new();
    /// <summary>
    /// Ids the service reports as passed; each CompetitorRow takes its Passed flag from this set.
    /// </summary>
    private readonly HashSet<string> _passedIds = new();
    private WeighinRecord? _current;   // seçili sporcunun bu oturumdaki kaydı; ikinci Save günceller

    /// <summary>Pencerenin verdiği dosya seçicileri (seçilmezse null).</summary>
    public Func<Task<string?>>? PickRosterFile { get; set; }
    public Func<Task<string?>>? PickExportFile { get; set; }

    /// <summary>
    /// Each item is subscribed to OnClassChanged, and LoadRoster unsubscribes it before clearing.
    /// </summary>
    public ObservableCollection<WeightClassItem> WeightClasses { get; } = new();
    public ObservableCollection<CompetitorRow>   Competitors   { get; } = new();
    public ObservableCollection<WeighinRecord>   History       { get; } = new();

    [ObservableProperty] private string _searchText = "";
    [ObservableProperty] private CompetitorRow? _selectedCompetitor;
    [ObservableProperty] private string _attempt1Text = "";
    [ObservableProperty] private string _attempt2Text = "";
    /// <summary>
    /// Set true by Evaluate when attempt 1 fails, and reset to false by ResetEntry.
    /// </summary>
    [ObservableProperty] private bool _isAttempt2Enabled;
    [ObservableProperty] private string _resultLabel = "";
    /// <summary>
    /// Null means no result has been evaluated for the current entry.
    /// </summary>
    [ObservableProperty] private bool? _resultPassed;
    [ObservableProperty] private string _statusMessage = "";

    // Ayarlar
    [ObservableProperty] private string _csvPath;
    /// <summary>
    /// Parsed only in SaveSettings; until then it is plain text.
    /// </summary>
    [ObservableProperty] private string _toleranceText;
    [ObservableProperty] private string _bridgeApiUrl;
    [ObservableProperty] private string _roomName;

    public MainWindowViewModel() : this(new WeighinService()) { }

    /// <summary>
    /// Backing fields are set directly, so no change notifications fire. LoadRoster reads the
    /// config path, not CsvPath.
    /// </summary>
    public MainWindowViewModel(WeighinService svc)
    {
        _svc = svc;
        _csvPath       = _cfg.CompetitorsCsvPath;
        _toleranceText = _cfg.Tolerance.ToString(CultureInfo.InvariantCulture);
        _bridgeApiUrl  = _cfg.BridgeApiUrl;
        _roomName      = _cfg.RoomName;
        LoadRoster();
        RefreshHistory();
    }

    // ── Sporcu listesi ───────────────────────────────────────────────────────

    public void LoadRoster()
    {
        // On failure the roster is empty, and the error message survives because the loaded
        // message below needs at least one competitor.
        try { _all = RosterCsv.Load(_cfg.CompetitorsCsvPath); }
        catch (Exception ex) { _all = new(); StatusMessage = $"Sporcu listesi okunamadı: {ex.Message}"; }

        _passedIds.Clear();
        foreach (var c in _all.Where(c => _svc.HasPassed(c.Id))) _passedIds.Add(c.Id);

        // Unsubscribe first so discarded items no longer trigger ApplyFilter.
        foreach (var w in WeightClasses) w.PropertyChanged -= OnClassChanged;
        WeightClasses.Clear();
        // Classes are sorted by name with Turkish rules, case-sensitive because ignoreCase is
        // false.
        foreach (var g in _all.GroupBy(c => c.WeightClass).OrderBy(g => g.Key, StringComparer.Create(Tr, false)))
        {
            var item = new WeightClassItem { Name = g.Key, Count = g.Count() };
            item.PropertyChanged += OnClassChanged;
            WeightClasses.Add(item);
        }
        ApplyFilter();
        if (_all.Count > 0) StatusMessage = $"{_all.Count} sporcu yüklendi.";
    }

    private void OnClassChanged(object? s, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only selection changes refilter; other property changes are ignored.
        if (e.PropertyName == nameof(WeightClassItem.IsSelected)) ApplyFilter();
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();

    private void ApplyFilter()
    {
        var selected = WeightClasses.Where(w => w.IsSelected).Select(w => w.Name).ToHashSet();
        // A blank or whitespace search matches everyone.
        var q = SearchText.Trim();
        var keep = SelectedCompetitor?.Info.Id;
        // While rows are rebuilt, any selection change must not clear the attempt fields;
        // OnSelectedCompetitorChanged checks this flag.
        _keepEntry = true;
        Competitors.Clear();
        foreach (var c in _all)
        {
            if (!selected.Contains(c.WeightClass)) continue;
            // A competitor matches when the query occurs in either the full name or the club,
            // ignoring case.
            if (q != "" && Tr.CompareInfo.IndexOf(c.FullName, q, CompareOptions.IgnoreCase) < 0
                        && Tr.CompareInfo.IndexOf(c.Club, q, CompareOptions.IgnoreCase) < 0) continue;
            Competitors.Add(new CompetitorRow(c, _passedIds.Contains(c.Id)));
        }
        // Rows are new instances, so the previous selection is found again by id and picks up any
        // new Passed value.
        var again = Competitors.FirstOrDefault(r => r.Info.Id == keep);
        if (again != null) SelectedCompetitor = again;
        _keepEntry = false;
        // If the selected competitor was filtered out, selection and entry are cleared. Passing
        // null avoids the already-passed message.
        if (again == null && keep != null) { SelectedCompetitor = null; ResetEntry(null); }
    }

    [RelayCommand]
    private async Task BrowseCsvAsync()
    {
        // Without a picker delegate, such as outside a desktop lifetime, nothing happens.
        if (PickRosterFile == null) return;
        var path = await PickRosterFile();
        if (string.IsNullOrEmpty(path)) return;
        CsvPath = path;
        // The new path is stored and saved right away, unlike the other settings, which wait for
        // SaveSettings.
        _cfg.CompetitorsCsvPath = path;
        _cfg.Save();
        LoadRoster();
    }

    // ── Tartı ────────────────────────────────────────────────────────────────

    private bool _keepEntry;   // filtre yenilenince aynı sporcu yeniden seçilirse girişler kalır

    partial void OnSelectedCompetitorChanged(CompetitorRow? value)
    {
        if (!_keepEntry) ResetEntry(value);
    }

    /// <summary>
    /// Dropping _current makes the next Save create a new record instead of updating the previous
    /// competitor's one.
    /// </summary>
    private void ResetEntry(CompetitorRow? value)
    {
        _current = null;
        Attempt1Text = Attempt2Text = ResultLabel = "";
        ResultPassed = null;
        IsAttempt2Enabled = false;
        if (value != null && value.Passed) StatusMessage = $"{value.Info.FullName} tartıyı zaten GEÇTİ.";
    }

    /// <summary>
    /// Comma or dot is accepted as the decimal separator, so "72,5" becomes 72.5. Zero, negatives
    /// and unparsable text are rejected.
    /// </summary>
    private static bool TryParseWeight(string text, out float w)
        => float.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out w) && w > 0;

    /// <summary>
    /// 1. denemeyi, o geçemediyse ve yazılmışsa 2. denemeyi tolerans ile kontrol eder.
    /// Boş ya da okunamayan ağırlık reddedilir (null).
    /// </summary>
    private WeighinRecord? Evaluate()
    {
        if (SelectedCompetitor is not { } row) { StatusMessage = "Önce bir sporcu seçin."; return null; }
        var c = row.Info;
        if (!TryParseWeight(Attempt1Text, out var a1)) { StatusMessage = "1. deneme ağırlığı geçersiz."; return null; }

        // a2 stays 0 without a second attempt, which is how the status message below tells a
        // first-attempt failure from a second-attempt failure.
        float a2 = 0, final = a1;
        // When attempt 1 passes, any attempt 2 text is ignored.
        bool passed = _svc.CheckPassed(c, a1);
        if (!passed)
        {
            IsAttempt2Enabled = true;
            if (!string.IsNullOrWhiteSpace(Attempt2Text))
            {
                if (!TryParseWeight(Attempt2Text, out a2)) { StatusMessage = "2. deneme ağırlığı geçersiz."; return null; }
                final  = a2;
                passed = _svc.CheckPassed(c, a2);
            }
        }
        ResultPassed = passed;
        ResultLabel  = passed ? "GEÇTİ" : "GEÇEMEDİ";
        // For example, a1 fails and a2 is blank, giving "1. denemede GEÇEMEDİ (72.4 kg) — 2.
        // denemeyi girin.".
        StatusMessage = passed ? $"{c.FullName}: GEÇTİ ({final:F1} kg)"
                      : a2 > 0 ? $"{c.FullName}: 2. denemede de GEÇEMEDİ ({final:F1} kg)"
                               : $"{c.FullName}: 1. denemede GEÇEMEDİ ({final:F1} kg) — 2. denemeyi girin.";

        // Reusing _current makes a repeated Save for the same selection overwrite this session's
        // record.
        var r = _current ?? new WeighinRecord();
        r.CompetitorId = c.Id; r.FullName = c.FullName; r.Club = c.Club;
        r.WeightClass  = c.WeightClass; r.Gender = c.Gender;
        r.Attempt1 = a1; r.Attempt2 = a2; r.FinalWeight = final; r.Passed = passed;
        // Every re-evaluation marks the record unsynced, so an edited record is sent to the bridge
        // again.
        r.WeighinTime = DateTime.Now; r.Synced = false;
        return r;
    }

    [RelayCommand]
    private void Check() => Evaluate();

    [RelayCommand]
    private void Save()
    {
        var r = Evaluate();
        if (r == null) return;
        // The service's returned record becomes _current, so later saves update it.
        _current = _svc.Save(r);
        // Passed state follows the service's answer rather than r.Passed, so a competitor can also
        // leave the set.
        if (_svc.HasPassed(r.CompetitorId)) _passedIds.Add(r.CompetitorId);
        else _passedIds.Remove(r.CompetitorId);
        StatusMessage += " Kaydedildi.";
        // Rows are rebuilt to show the new passed state, while _keepEntry keeps the typed
        // attempts.
        ApplyFilter();
        RefreshHistory();
    }

    private void RefreshHistory()
    {
        History.Clear();
        foreach (var r in _svc.GetAll()) History.Add(r);
    }

    // ── Dışa aktarma ve Bridge ───────────────────────────────────────────────

    [RelayCommand]
    private async Task ExportCsvAsync()
    {
        if (PickExportFile == null) return;
        var path = await PickExportFile();
        if (string.IsNullOrEmpty(path)) return;
        // The count shown is History's count at export time.
        try { _svc.ExportCsv(path); StatusMessage = $"{History.Count} kayıt dışa aktarıldı: {path}"; }
        catch (Exception ex) { StatusMessage = $"Dışa aktarılamadı: {ex.Message}"; }
    }

    /// <summary>
    /// Senkronize edilmemiş kayıtları Bridge'e (POST {BridgeApiUrl}/api/weighin) gönderir; 2xx
    /// dönenler MarkSynced olur, diğerleri bir sonraki senkrona kalır.
    /// </summary>
    [RelayCommand]
    private async Task SyncAsync()
    {
        var list = _svc.GetUnsynced();
        if (list.Count == 0) { StatusMessage = "Gönderilecek kayıt yok."; return; }
        // Trailing slashes are trimmed, so a base ending in "/" still gives a single "/" before
        // api/weighin.
        var url = _cfg.BridgeApiUrl.TrimEnd('/') + "/api/weighin";
        int ok = 0;
        string? error = null;
        foreach (var r in list)
        {
            try
            {
                // Bridge'in WeighinResult'ı, camelCase (JsonSerializerDefaults.Web)
                using var body = JsonContent.Create(new
                {
                    r.CompetitorId, r.FullName, r.WeightClass, r.Gender,
                    r.FinalWeight, r.Passed, r.WeighinTime, Room = _cfg.RoomName,
                });
                await body.LoadIntoBufferAsync();   // Content-Length ile gönderilir
                using var resp = await Http.PostAsync(url, body);
                // A non-success status only records the error and moves on to the next record,
                // while an exception stops the loop.
                if (resp.IsSuccessStatusCode) { _svc.MarkSynced(r.Id); ok++; }
                else error = $"Bridge {(int)resp.StatusCode} döndü";
            }
            catch (Exception ex) { error = ex.Message; break; }
        }
        // For example, 5 records with 3 accepted and then an exception show "3/5 kayıt gönderildi;
        // 2 kayıt gönderilemedi (...)", which counts the unattempted ones as failed.
        StatusMessage = error == null
            ? $"{ok} kayıt Bridge'e gönderildi."
            : $"{ok}/{list.Count} kayıt gönderildi; {list.Count - ok} kayıt gönderilemedi ({error}).";
        RefreshHistory();
    }

    // ── Ayarlar ──────────────────────────────────────────────────────────────

    [RelayCommand]
    private void SaveSettings()
    {
        // An invalid tolerance aborts before anything is saved.
        if (!float.TryParse(ToleranceText.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var tol))
        { StatusMessage = "Tolerans geçersiz."; return; }
        // The comparison uses the untrimmed CsvPath, so a path differing only by surrounding
        // spaces still triggers a reload.
        bool reload = _cfg.CompetitorsCsvPath != CsvPath;
        _cfg.CompetitorsCsvPath = CsvPath.Trim();
        _cfg.Tolerance    = tol;
        _cfg.BridgeApiUrl = BridgeApiUrl.Trim();
        _cfg.RoomName     = RoomName.Trim();
        _cfg.Save();
        StatusMessage = "Ayarlar kaydedildi.";
        if (reload) LoadRoster();
    }
}
