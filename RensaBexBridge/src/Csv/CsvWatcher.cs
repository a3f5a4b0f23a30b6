/*
 * Polls on a timer and pushes changes from the competitor file, results.json and the match
 * schedule into the shared CsvLoader. Each source is reparsed only when its last-write time
 * differs from the one remembered at its last parse. Matches come from either match_order.csv or
 * the newest kura HTML in the same folder: the CSV is used unless the kura file was written after
 * it. Competitors are checked first in each pass, so the match parsers receive the current
 * competitor dictionary.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using RensaBex.Bridge.Config;
using RensaBex.Bridge.Models;

namespace RensaBex.Bridge.Csv;

public class CsvWatcher : IDisposable
{
    private readonly CsvLoader _loader;
    private System.Threading.Timer? _timer;
    /// <summary>
    /// Path of the kura file last parsed. A different newest file triggers a parse even when its
    /// write time equals the remembered one.
    /// </summary>
    private string? _lastKuraPath;
    public event Action<string>? OnReloaded;
    public event Action<string, string>? OnMatchResult; // matchNo, winner

    // Son okuma zamanları — sadece değiştiğinde parse edilir
    private DateTime _lastCompMod = DateTime.MinValue;
    private DateTime _lastKuraMod = DateTime.MinValue;
    private DateTime _lastOrderMod = DateTime.MinValue;
    private DateTime _lastResultMod = DateTime.MinValue;

    public CsvWatcher(CsvLoader loader) => _loader = loader;

    public void Start()
    {
        // WatchInterval is in seconds, so 5 gives 5000 ms, used as both the first delay and the
        // period. A value of 0 fires once immediately and never repeats.
        var ms = AppConfig.Instance.WatchInterval * 1000;
        _timer = new System.Threading.Timer(Check, null, ms, ms);
    }

    public void Stop() => _timer?.Change(Timeout.Infinite, 0);

    /// <summary>
    /// Runs on thread-pool threads. System.Threading.Timer does not wait for a callback to finish,
    /// so a pass that outlasts the interval can overlap the next one.
    /// </summary>
    private void Check(object? _)
    {
        try
        {
            var cfg = AppConfig.Instance;

            // Sporcu CSV — mtime kontrolü
            string compPath = cfg.CompetitorsCsv;
            if (File.Exists(compPath))
            {
                var mt = File.GetLastWriteTime(compPath);
                // The check is for inequality, not for a newer time, so restoring an older copy of
                // the file also triggers a reload.
                if (mt != _lastCompMod)
                {
                    // Kept after the load: a file still locked is loaded again on the next check.
                    _loader.LoadCompetitors(compPath);
                    _lastCompMod = mt;
                    OnReloaded?.Invoke($"[INFO] Sporcu listesi güncellendi: {_loader.Competitors.Count} sporcu");
                }
            }

            // results.json — mtime kontrolü
            string resultsPath = Path.Combine(cfg.KuraHtmlDir, "results.json");
            if (File.Exists(resultsPath))
            {
                var mtResult = File.GetLastWriteTime(resultsPath);
                if (mtResult != _lastResultMod)
                {
                    // Stored before parsing, so a malformed results.json is not retried until the
                    // file is written again.
                    _lastResultMod = mtResult;
                    ParseAndFireResult(resultsPath);
                }
            }

            // match_order.csv — mtime kontrolü
            var orderPath = MatchOrderCsvParser.FilePath(cfg.KuraHtmlDir);
            var latestKura = KuraHtmlParser.FindLatestKura(cfg.KuraHtmlDir);
            bool orderExists = File.Exists(orderPath);
            // If the order file was written earlier than the newest kura file, the kura file is
            // used; if it was written later, match_order.csv is kept.
            bool kuraNewerThanOrder = latestKura != null && orderExists &&
                File.GetLastWriteTime(latestKura) > File.GetLastWriteTime(orderPath);

            // When the order file is skipped because the kura file is newer, _lastOrderMod keeps
            // its old value, so a later rewrite of the order file is parsed again.
            if (orderExists && !kuraNewerThanOrder)
            {
                var orderMt = File.GetLastWriteTime(orderPath);
                if (orderMt != _lastOrderMod)
                {
                    _lastOrderMod = orderMt;
                    var matches = MatchOrderCsvParser.Parse(orderPath, _loader.Competitors);
                    _loader.SetMatches(matches);
                    OnReloaded?.Invoke($"[INFO] Turnuva akışı güncellendi: {matches.Count} maç");
                }
            }
            else if (latestKura != null)
            {
                // Kura HTML'i — mtime kontrolü
                var kuraMt = File.GetLastWriteTime(latestKura);
                if (kuraMt != _lastKuraMod || latestKura != _lastKuraPath)
                {
                    _lastKuraMod = kuraMt;
                    _lastKuraPath = latestKura;
                    var matches = KuraHtmlParser.Parse(latestKura, _loader.Competitors);
                    _loader.SetMatches(matches);
                    var sourceTag = kuraNewerThanOrder ? "yeni kura (match_order.csv'den güncel)" : "kura";
                    OnReloaded?.Invoke($"[INFO] Kura güncellendi: {matches.Count} maç — {Path.GetFileName(latestKura)} [{sourceTag}]");
                }
            }
        }
        catch (Exception ex)
        {
            // An exception ends only the current pass, and the sources after the failing one wait
            // for the next tick. If LoadCompetitors throws, _lastCompMod is not updated, so the
            // next tick retries the load.
            Console.WriteLine("[Watcher] Hata: " + ex.Message);
        }
    }

    private void ParseAndFireResult(string path)
    {
        try
        {
            var json = File.ReadAllText(path);
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            // A missing property reads as "", and a non-string value makes GetString throw, which
            // the catch below logs. The events fire only when both values are non-empty.
            string matchNo = root.TryGetProperty("matchNo", out var mn) ? mn.GetString() ?? "" : "";
            string winner = root.TryGetProperty("winner", out var w) ? w.GetString() ?? "" : "";
            if (!string.IsNullOrEmpty(matchNo) && !string.IsNullOrEmpty(winner))
            {
                OnMatchResult?.Invoke(matchNo, winner);
                OnReloaded?.Invoke($"[INFO] Maç sonucu: {matchNo} → Kazanan: {winner}");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("[Watcher] results.json parse hatası: " + ex.Message);
        }
    }

    public void Dispose()
    {
        _timer?.Dispose();
    }
}
