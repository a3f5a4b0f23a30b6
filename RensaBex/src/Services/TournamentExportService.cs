using System.Text;
using RensaBex.Lang;
using RensaBex.Models;

namespace RensaBex.Services;

/// <summary>The files the Bridge reads (match_order.csv) and the referee slip.</summary>
public static class TournamentExportService
{
    /// <summary>The folder the Bridge watches by default (its kura.html.dir).</summary>
    public static string BridgeDir => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RensaBex", "output");

    /// <summary>
    /// Every real match of every group, as the Bridge's MatchOrderCsvParser reads it:
    /// MAC_NO;MAT_NO;TUR_NO;FAZ;ROUND;HOME;AWAY;is_manuel, TUR_NO 0-based, ROUND the group key.
    /// A side not known yet stays blank, so the Bridge takes the match once both athletes are in.
    /// </summary>
    public static void ExportMatchOrderCsv(TournamentState state)
    {
        var lines = new List<string> { "MAC_NO;MAT_NO;TUR_NO;FAZ;ROUND;HOME;AWAY;is_manuel" };
        foreach (var grp in state.Groups.Values)
            foreach (var nd in grp.Nodes.Where(n => !n.IsVirtual && n.MatchNo > 0).OrderBy(n => n.MatchNo))
                lines.Add(string.Join(';',
                    string.IsNullOrWhiteSpace(nd.SiraNo) ? nd.MatchNo.ToString() : nd.SiraNo,
                    grp.CourtNo, nd.Round, Faz(grp.TotalRounds - 1 - nd.Round),
                    Clean(grp.GroupKey), Clean(nd.BlueAd), Clean(nd.RedAd), 0));
        Directory.CreateDirectory(BridgeDir);
        File.WriteAllLines(Path.Combine(BridgeDir, "match_order.csv"), lines, new UTF8Encoding(true));
    }

    /// <summary>Rounds before the final: 0 → F, 1 → SF, 2 → QF, 3 → R16 … 7 → R256.</summary>
    private static string Faz(int toFinal) => toFinal switch
    {
        0 => "F",
        1 => "SF",
        2 => "QF",
        _ => "R" + (2 << toFinal),
    };

    private static string Clean(string? s) => (s ?? "").Replace(';', ',').Trim();

    /// <summary>A printable referee slip of one match: number, court, group, both corners, boxes to fill.</summary>
    public static string BuildPrintSlipHtml(TNode node, int court, string groupKey)
    {
        bool en = L.Current == "en";
        string H(string? s) => (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        string title = en ? "Referee Slip" : "Hakem Pusulası", kort = en ? "Court" : "Kort",
               score = en ? "Score" : "Skor";
        string Corner(string color, string label, string? ad, string? kulup) =>
            $"<tr><td class='c' style='background:{color}'>{H(label)}</td><td><b>{H(ad ?? "—")}</b><br><small>{H(kulup)}</small></td>" +
            "<td class='box'></td><td class='box'></td><td class='box'></td><td class='box'></td></tr>";
        return $$"""
            <!DOCTYPE html>
            <html><head><meta charset="utf-8"><title>{{H(title)}} {{H(node.SiraNo)}}</title>
            <style>
            body{font-family:Arial,sans-serif;margin:16px;color:#111}
            h2{margin:0 0 8px}
            .info span{display:inline-block;margin-right:24px;font-size:15px}
            table{border-collapse:collapse;width:100%;margin-top:12px}
            td,th{border:1px solid #333;padding:8px;font-size:14px}
            .c{color:#fff;font-weight:bold;width:70px;text-align:center}
            .box{width:60px;height:36px}
            .sign{margin-top:28px;display:flex;gap:40px}
            .sign div{flex:1;border-top:1px solid #333;padding-top:4px;font-size:13px}
            @media print{button{display:none} }
            </style></head><body>
            <h2>{{H(title)}}</h2>
            <div class="info"><span><b>{{H(L.Get("ColMatchNo"))}}</b> {{H(string.IsNullOrEmpty(node.SiraNo) ? node.MatchNo.ToString() : node.SiraNo)}}</span>
            <span><b>{{H(kort)}}:</b> {{court}}</span><span><b>{{H(L.Get("DrawGroups"))}}:</b> {{H(groupKey)}}</span></div>
            <table><tr><th></th><th>{{H(L.Get("ColFullName"))}} / {{H(L.Get("ColClub"))}}</th><th>R1</th><th>R2</th><th>R3</th><th>{{H(score)}}</th></tr>
            {{Corner("#1565c0", L.Get("ColBlue"), node.BlueAd, node.BlueKulup)}}
            {{Corner("#c62828", L.Get("ColRed"), node.RedAd, node.RedKulup)}}
            </table>
            <table><tr><td style="width:160px"><b>{{H(L.Get("WinnerLabel"))}}</b></td>
            <td>☐ {{H(L.Get("ColBlue"))}} &nbsp;&nbsp; ☐ {{H(L.Get("ColRed"))}}</td></tr></table>
            <div class="sign"><div>{{H(L.Get("ColSignature"))}}</div><div>{{H(L.Get("ColSignature"))}}</div></div>
            <button onclick="window.print()">🖨</button>
            </body></html>
            """;
    }
}

/// <summary>Writes the roster CSV of a drawn group for the Bridge.</summary>
public static class BridgeCsvExportService
{
    /// <summary>The roster the Bridge reads by default (its competitors.csv).</summary>
    private static string RosterPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RensaBex", "data", "sporcular.csv");

    private static readonly string[] Cols = { "AdSoyad", "Kulup", "Kategori", "Siklet", "Cinsiyet", "CompetitorId" };

    /// <summary>
    /// Writes the group's athletes into the roster (AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId,
    /// UTF-8 with BOM). Rows of other groups already in the file stay; the rows of this group
    /// (key "Cinsiyet | Kategori | Siklet") are replaced.
    /// </summary>
    public static void Export(TGroup group, List<Athlete> athletes, string key)
    {
        var lines = new List<string> { string.Join(';', Cols) };
        if (File.Exists(RosterPath))
        {
            var old = File.ReadAllLines(RosterPath, Encoding.UTF8);
            char d = old.Length > 0 && old[0].Contains(';') ? ';' : ',';
            var hdr = old.Length > 0 ? old[0].Split(d).Select(h => h.Trim().Trim('\uFEFF')).ToList() : new();
            foreach (var line in old.Skip(1).Where(l => !string.IsNullOrWhiteSpace(l)))
            {
                var c = line.Split(d);
                string Col(string n) { int i = hdr.IndexOf(n); return i >= 0 && i < c.Length ? c[i].Trim() : ""; }
                if ($"{Col("Cinsiyet")} | {Col("Kategori")} | {Col("Siklet")}" != key)
                    lines.Add(string.Join(';', Cols.Select(Col)));
            }
        }
        foreach (var a in athletes)
            lines.Add(string.Join(';', new[] { a.AdSoyad, a.Kulup, a.Kategori, a.Siklet, a.Cinsiyet, a.ServerId }
                .Select(s => (s ?? "").Replace(';', ',').Trim())));
        Directory.CreateDirectory(Path.GetDirectoryName(RosterPath)!);
        File.WriteAllLines(RosterPath, lines, new UTF8Encoding(true));
    }
}
