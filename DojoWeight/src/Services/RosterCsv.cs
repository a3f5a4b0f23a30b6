/*
 * Reads a roster CSV into CompetitorInfo records. Columns are found by header name, not by
 * position, so their order may vary and a missing column reads as an empty string. A missing file,
 * a blank path or a file with only a header row gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DojoWeight.Models;

namespace DojoWeight.Services;

/// <summary>
/// Sporcu listesi: AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId (';' veya ','), Bridge'in
/// competitors.csv'si ile aynı biçim. CompetitorId yoksa Bridge gibi "comp-{satır}" verilir.
/// </summary>
public static class RosterCsv
{
    public static List<CompetitorInfo> Load(string path)
    {
        var list = new List<CompetitorInfo>();
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return list;
        var lines = File.ReadAllLines(path);
        if (lines.Length < 2) return list;

        // Only the header row picks the delimiter: one ';' anywhere in it makes every row split on
        // ';', otherwise on ','.
        char d = lines[0].Contains(';') ? ';' : ',';
        var headers = lines[0].Split(d).Select(h => h.Trim()).ToArray();
        for (int i = 1; i < lines.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(lines[i])) continue;
            var cols = lines[i].Split(d);
            string Col(string name)
            {
                int idx = Array.IndexOf(headers, name);
                return idx < 0 || idx >= cols.Length ? "" : cols[idx].Trim();
            }
            // The fallback id uses the row's line index, so a row on the third line without a
            // CompetitorId gets "comp-2". Skipped blank lines still use up an index.
            var id = Col("CompetitorId");
            list.Add(new CompetitorInfo
            {
                Id          = id == "" ? $"comp-{i}" : id,
                FullName    = Col("AdSoyad"),
                Club        = Col("Kulup"),
                Category    = Col("Kategori"),
                WeightClass = Col("Siklet"),
                Gender      = Col("Cinsiyet"),
            });
        }
        return list;
    }
}
