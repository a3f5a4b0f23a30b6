using System.Text;
using RensaBex.Models;

namespace RensaBex.Services;

/// <summary>
/// Reads the roster CSV: a header naming the columns AdSoyad, Kulup, Kategori, Siklet, Cinsiyet and
/// optionally CompetitorId, in any order, separated by ';' or ',' (the header decides). Blank lines
/// and rows without a name are skipped.
/// </summary>
public static class CsvService
{
    public static List<Athlete> Load(string path)
    {
        var lines = File.ReadAllLines(path, Encoding.UTF8);
        var list = new List<Athlete>();
        if (lines.Length < 2) return list;

        char delim = lines[0].Contains(';') ? ';' : ',';
        var headers = lines[0].Split(delim).Select(h => h.Trim().Trim('"', '\uFEFF')).ToList();
        string Col(string[] cols, string name)
        {
            int i = headers.IndexOf(name);
            return i >= 0 && i < cols.Length ? cols[i].Trim().Trim('"').Trim() : "";
        }

        foreach (var line in lines.Skip(1))
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            var cols = line.Split(delim);
            var a = new Athlete
            {
                AdSoyad  = Col(cols, "AdSoyad"),
                Kulup    = Col(cols, "Kulup"),
                Kategori = Col(cols, "Kategori"),
                Siklet   = Col(cols, "Siklet"),
                Cinsiyet = Col(cols, "Cinsiyet"),
                ServerId = Col(cols, "CompetitorId"),
            };
            if (a.AdSoyad.Length > 0) list.Add(a);
        }
        return list;
    }
}
