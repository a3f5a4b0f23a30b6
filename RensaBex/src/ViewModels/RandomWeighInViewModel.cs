/*
 * Picks a random sample of the loaded athletes for a weigh-in check, shows them in a grouped grid
 * and exports the list as an HTML page. LoadAthletes fills the pool first. Select then draws
 * either per category/weight group or from the whole list, sorts the picks, and has RefreshGrid
 * turn them into header and athlete rows in Selected. ExportPdf reads back only the athlete rows
 * from Selected, so it reflects the last Select, and UpdateStatus keeps the count text in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Models;

namespace RensaBex.ViewModels
{
    public partial class RandomWeighInViewModel : ViewModelBase
    {
        // ── Ayarlar ──
        [ObservableProperty] private string _turnuvaAdi = "";
        /// <summary>
        /// Evaluated once when the view model is built, so the default is the construction day in
        /// day.month.year form; the user may overwrite it, and the export prints it as given.
        /// </summary>
        [ObservableProperty] private string _tarih = DateTime.Now.ToString("dd.MM.yyyy");
        [ObservableProperty] private bool _usePercent = true;
        [ObservableProperty] private int _percent = 20;
        [ObservableProperty] private int _count = 10;
        [ObservableProperty] private bool _useCount;

        [ObservableProperty] private bool _perGroup = true;
        [ObservableProperty] private bool _allGroups;

        /// <summary>
        /// These handlers only clear the partner flag when one becomes true; turning one off leaves
        /// both false, and Select then uses count mode and whole-list mode, because it tests only
        /// UsePercent and PerGroup.
        /// </summary>
        partial void OnUsePercentChanged(bool value) { if (value) UseCount = false; }
        partial void OnUseCountChanged(bool value)   { if (value) UsePercent = false; }
        partial void OnPerGroupChanged(bool value)   { if (value) AllGroups = false; }
        partial void OnAllGroupsChanged(bool value)  { if (value) PerGroup = false; }

        // ── Grid ──
        public ObservableCollection<WeighInRow> Selected { get; } = new();

        [ObservableProperty] private string _statusText = "Toplam: 0 sporcu  |  Seçilen: 0 sporcu";
        [ObservableProperty] private bool _hasSelected;

        /// <summary>
        /// Holds the full set from the last LoadAthletes; Select samples from it and UpdateStatus
        /// reports its size.
        /// </summary>
        private List<Athlete> _athletes = new();

        // Çıktı klasörü
        private static readonly string OutputDir =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "RensaBex");

        // ── Veri yükle ──
        public void LoadAthletes(IEnumerable<Athlete> athletes)
        {
            // Copies into a new list and drops any earlier selection, so the grid never shows
            // picks from a previous load.
            _athletes = athletes.ToList();
            Selected.Clear();
            HasSelected = false;
            UpdateStatus();
        }

        // ── Seçim ──
        [RelayCommand]
        private void Select()
        {
            if (_athletes.Count == 0) return;

            var pool = new List<Athlete>();
            var rng  = new Random();

            if (PerGroup)
            {
                // Groups by category and weight joined with a bar, so each category/weight pair is
                // sampled separately.
                var groups = _athletes.GroupBy(a => a.Kategori + "|" + a.Siklet);
                foreach (var g in groups)
                {
                    var list = g.ToList();
                    // Percent mode rounds up and keeps at least one per group: 7 athletes at 20%
                    // gives 1.4, rounded to 2, and 3 athletes gives 0.6, rounded to 1. Count mode
                    // caps at the group size: Count 10 on a group of 4 takes all 4.
                    int n = UsePercent
                        ? Math.Max(1, (int)Math.Ceiling(list.Count * Percent / 100.0))
                        : Math.Min(Count, list.Count);
                    // Shuffling and then taking the first n gives a random subset without repeats.
                    Shuffle(list, rng);
                    pool.AddRange(list.Take(n));
                }
            }
            else
            {
                var list = _athletes.ToList();
                int n = UsePercent
                    ? Math.Max(1, (int)Math.Ceiling(list.Count * Percent / 100.0))
                    : Math.Min(Count, list.Count);
                Shuffle(list, rng);
                pool.AddRange(list.Take(n));
            }

            // kategori → sıklet sırası
            pool.Sort(CompareAthletes);

            RefreshGrid(pool);
            UpdateStatus();
        }

        // ── Temizle ──
        [RelayCommand]
        private void Clear()
        {
            Selected.Clear();
            HasSelected = false;
            UpdateStatus();
        }

        // ── Belge çıktı ──
        [RelayCommand]
        private void ExportPdf()
        {
            if (Selected.Count == 0) return;

            // Header rows carry no athlete, so they are filtered out, and BuildHtml rebuilds its
            // own headers from the sorted athletes.
            var slim = Selected.Where(r => !r.IsGroupHeader)
                               .Select(r => r.Athlete)
                               .ToList();

            string html = BuildHtml(slim);

            if (!Directory.Exists(OutputDir))
                Directory.CreateDirectory(OutputDir);

            // The timestamp runs to the second and becomes part of the file name.
            string stamp    = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string htmlPath = Path.Combine(OutputDir, $"random_tarti_{stamp}.html");
            File.WriteAllText(htmlPath, html, Encoding.UTF8);

            // Opens the file with the shell's default handler; any failure to launch is swallowed,
            // and the written file stays in the output folder.
            try { Process.Start(new ProcessStartInfo(htmlPath) { UseShellExecute = true }); }
            catch { }
        }

        // ── Yardımcılar ──
        private static void Shuffle(List<Athlete> list, Random rng)
        {
            // Fisher–Yates: each position from the end swaps with a random index at or below it,
            // giving every order an equal chance.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        private static int CompareAthletes(Athlete a, Athlete b)
        {
            int c = string.Compare(a.Kategori, b.Kategori, StringComparison.OrdinalIgnoreCase);
            if (c != 0) return c;
            // A weight that does not parse as an integer counts as 0, so such classes sort before
            // numeric ones, by their text, so that each class stays together; then name order.
            int.TryParse(a.Siklet, out int sa);
            int.TryParse(b.Siklet, out int sb);
            if (sa != sb) return sa.CompareTo(sb);
            c = string.Compare(a.Siklet, b.Siklet, StringComparison.OrdinalIgnoreCase);
            if (c != 0) return c;
            return string.Compare(a.AdSoyad, b.AdSoyad, StringComparison.OrdinalIgnoreCase);
        }

        private void RefreshGrid(List<Athlete> athletes)
        {
            Selected.Clear();
            int no = 1;
            string? currentKey = null;

            foreach (var a in athletes)
            {
                // The label combines category and weight, so a new header row is inserted whenever
                // either changes from the previous athlete; this relies on the input being sorted.
                string key = a.Kategori + "  |  " + a.Siklet + " kg";
                if (currentKey == null || key != currentKey)
                {
                    Selected.Add(new WeighInRow { IsGroupHeader = true, GroupLabel = key });
                    currentKey = key;
                }

                Selected.Add(new WeighInRow
                {
                    IsGroupHeader = false,
                    No            = no++,
                    Athlete       = a,
                    AdSoyad  = a.AdSoyad,
                    Kulup    = a.Kulup,
                    Kategori = a.Kategori,
                    Siklet   = a.Siklet + " kg"
                });
            }

            // Counts only athlete rows, so it stays false when no athlete was picked.
            HasSelected = Selected.Any(r => !r.IsGroupHeader);
        }

        private void UpdateStatus()
        {
            int total    = _athletes.Count;
            // Header rows are excluded, so the count equals the number of picked athletes.
            int selected = Selected.Count(r => !r.IsGroupHeader);
            StatusText   = $"Toplam: {total} sporcu  |  Seçilen: {selected} sporcu";
        }

        private string BuildHtml(List<Athlete> athletes)
        {
            // Escapes the four HTML-special characters in user text; the ampersand goes first so
            // the entities added afterwards are not escaped again.
            string Enc(string n) => n.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;").Replace("\"","&quot;");
            // A blank tournament name falls back to a generic title.
            string turnuva = string.IsNullOrWhiteSpace(TurnuvaAdi) ? "Turnuva" : TurnuvaAdi;
            string tarih   = Tarih;
            var sb = new StringBuilder();

            sb.Append(@"<!DOCTYPE html><html lang=""tr""><head><meta charset=""utf-8"">
<title>Random Tartı Kontrol Listesi</title>
<style>
* { margin:0; padding:0; box-sizing:border-box; }
body { font-family:'Segoe UI',Arial,sans-serif; font-size:11pt; color:#111; background:#fff; padding:20px; }
.header { text-align:center; margin-bottom:18px; border-bottom:3px solid #5B2DBE; padding-bottom:12px; }
.header h1 { font-size:16pt; color:#5B2DBE; font-weight:700; letter-spacing:1px; }
.header h2 { font-size:12pt; color:#333; font-weight:400; margin-top:4px; }
.meta { display:flex; justify-content:space-between; font-size:9pt; color:#555; margin-bottom:14px; }
.badge { background:#5B2DBE; color:#fff; padding:3px 10px; border-radius:4px; font-size:8pt; font-weight:700; letter-spacing:0.5px; }
table { width:100%; border-collapse:collapse; margin-top:8px; }
thead tr { background:#5B2DBE; color:#fff; }
thead th { padding:8px 10px; text-align:left; font-size:9.5pt; font-weight:700; }
tbody tr:nth-child(even) { background:#F5F3FC; }
tbody tr:nth-child(odd)  { background:#fff; }
tbody td { padding:7px 10px; font-size:9.5pt; border-bottom:1px solid #E0D8F5; }
.imza-col { width:100px; border-bottom:1px solid #aaa !important; }
.group-hdr td { background:#4823A0 !important; color:#fff !important; font-weight:700; font-size:9.5pt; padding:6px 12px; letter-spacing:0.3px; }
.footer { margin-top:24px; font-size:8pt; color:#888; text-align:center; }
.no-col { width:40px; text-align:center; }
.siklet-col { width:90px; }
@media print { body { padding:10px; } }
</style></head><body>");

            sb.Append($"<div class='header'><h1>RANDOM TARTI KONTROL LİSTESİ</h1><h2>{Enc(turnuva)}</h2></div>");
            sb.Append($"<div class='meta'><span><b>Tarih:</b> {Enc(tarih)}</span><span class='badge'>RANDOM WEİGH-İN</span><span><b>Liste Saati:</b> {DateTime.Now:HH:mm}</span></div>");

            sb.Append("<table><thead><tr><th class='no-col'>#</th><th>Ad Soyad</th><th>Kulüp</th><th>Kategori</th><th class='siklet-col'>Sıklet (kg)</th><th class='imza-col'>İmza</th></tr></thead><tbody>");

            int no = 1;
            string? currentKey = null;
            foreach (var a in athletes)
            {
                // Uses the same grouping rule as RefreshGrid, so the printed list matches the
                // grid's headers.
                string key = a.Kategori + "  |  " + a.Siklet + " kg";
                if (currentKey == null || key != currentKey)
                {
                    sb.Append($"<tr class='group-hdr'><td colspan='6'>{Enc(key)}</td></tr>");
                    currentKey = key;
                }
                // Numbering restarts at 1 on each export and runs across groups; the empty last
                // cell leaves room for a signature.
                sb.Append($"<tr><td class='no-col' style='text-align:center'>{no++}</td><td><b>{Enc(a.AdSoyad)}</b></td><td>{Enc(a.Kulup)}</td><td>{Enc(a.Kategori)}</td><td>{Enc(a.Siklet)} kg</td><td class='imza-col'>&nbsp;</td></tr>");
            }

            sb.Append("</tbody></table>");
            // The footer counts athletes only, matching the status text.
            sb.Append($"<div class='footer'>Toplam {athletes.Count} sporcu seçildi &nbsp;|&nbsp; RensaBex &copy; {DateTime.Now.Year}</div>");
            sb.Append("</body></html>");
            return sb.ToString();
        }
    }
}
