/*
 * Keeps a master list of accreditation persons, made of loaded athletes plus manually added
 * people, and filters it by club and type into Rows for the table. Chosen persons go to
 * AccreditationHtmlService together with the tournament name, date, three logos and page layout.
 * Printing uses either the background and card size choices or a custom design. The view supplies
 * delegates for file browsing, person editing and the designer, and the commands that need one do
 * nothing while it is null. Each change to the master list is followed by RefreshKulupList and
 * then ApplyFilter, so the club choices and the visible rows stay in step.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Models;
using RensaBex.Services;
using Avalonia.Controls;

namespace RensaBex.ViewModels
{
    public partial class AccreditationViewModel : ViewModelBase
    {
        /// <summary>
        /// Master list of persons; Rows only wraps the filtered subset, so deletions and edits act
        /// on this list and Rows is then rebuilt.
        /// </summary>
        private List<AccredPerson> _allPersons = new();
        /// <summary>
        /// "Tümü" is the no-filter entry; it stays first because RefreshKulupList adds it back
        /// before the clubs.
        /// </summary>
        public ObservableCollection<string> KulupList { get; } = new() { "Tümü" };
        /// <summary>
        /// Apart from "Tümü", these strings are compared with AccredPerson.TipAdi in ApplyFilter,
        /// so they must match its output for the type filter to match anyone.
        /// </summary>
        public ObservableCollection<string> TipList { get; } = new() { "Tümü", "SPORCU", "ANTRENÖR", "HAKEM", "YETKİLİ" };
        [ObservableProperty] private string _selectedKulup = "Tümü";
        [ObservableProperty] private string _selectedTip = "Tümü";

        public ObservableCollection<AccredRow> Rows { get; } = new();
        [ObservableProperty] private AccredRow? _selectedRow;
        [ObservableProperty] private string _statusText = "0 kişi";

        // Turnuva
        [ObservableProperty] private string _turnuvaAdi = "";
        /// <summary>
        /// Defaults to the current date, formatted as two-digit day, two-digit month and four-digit
        /// year separated by dots.
        /// </summary>
        [ObservableProperty] private string _turnuvaTarihi = DateTime.Now.ToString("dd.MM.yyyy");
        [ObservableProperty] private string _logoSolPath = "";
        [ObservableProperty] private string _logoOrtaPath = "";
        [ObservableProperty] private string _logoSagPath = "";
        /// <summary>
        /// Holds a built-in key such as bg_purple, or a full file path after BrowseBg; BgDisplay is
        /// only the label shown for it.
        /// </summary>
        [ObservableProperty] private string _bgChoice = "bg_purple";
        [ObservableProperty] private string _bgDisplay = "Mor (varsayılan)";

        public ObservableCollection<string> KartBoyutList { get; } = new()
        {
            "Standart (11×15 cm)", "Rozet (8×11 cm)", "Yatay (14×10 cm)"
        };
        [ObservableProperty] private string _kartBoyut = "Standart (11×15 cm)";

        public ObservableCollection<string> SayfaDuzeniList { get; } = new()
        {
            "Doğrudan baskı (1 kart/sayfa)",
            "A4'e 2 kart (1 sütun)",
            "A4'e 4 kart (2 sütun)",
            "A4'e 6 kart (3 sütun)",
            "A4'e 8 kart (4 sütun)",
        };
        /// <summary>
        /// The chosen text is passed as is to the HTML service, for both the standard and the
        /// custom-design print.
        /// </summary>
        [ObservableProperty] private string _sayfaDuzeni  = "A4'e 4 kart (2 sütun)";

        // Manuel ekleme
        [ObservableProperty] private string _manuelAd     = "";
        [ObservableProperty] private string _manuelKulup  = "";
        [ObservableProperty] private string _manuelPozisyon = "";
        [ObservableProperty] private string _manuelFoto   = "";
        public ObservableCollection<string> ManuelTipList { get; } = new() { "ANTRENÖR", "HAKEM", "YETKİLİ" };
        [ObservableProperty] private string _manuelTip    = "ANTRENÖR";

        /// <summary>Kişi düzenleme dialogunu açar</summary>
        public Func<AccredPerson, Task>? EditPersonRequested { get; set; }

        // Özel Tasarım
        private CardDesign? _customDesign;
        /// <summary>
        /// Becomes true only after the designer returns a design; DoPrint also checks that
        /// _customDesign is not null.
        /// </summary>
        [ObservableProperty] private bool _useCustomDesign;
        [ObservableProperty] private string _designInfo = "Standart Tasarım";

        /// <summary>Tasarımcı açıcı: yerleşim kaydedildiğinde güncel tasarımı döner.</summary>
        public Func<CardDesign?, Task<CardDesign?>>? OpenDesignerRequested { get; set; }

        [RelayCommand]
        private async Task OpenDesigner()
        {
            if (OpenDesignerRequested == null) return;
            // Passes the current design, null on first use, so the designer can start from the
            // last saved layout.
            var design = await OpenDesignerRequested(_customDesign);
            if (design == null) return;  // İptal
            _customDesign   = design;
            UseCustomDesign = true;
            // With the 0.# format, a width of 11 and a height of 8.5 give "Özel Tasarım · 11×8.5
            // cm".
            DesignInfo = $"Özel Tasarım · {design.Genislik:0.#}×{design.Yukseklik:0.#} cm";
        }

        [RelayCommand]
        private void ResetDesign()
        {
            _customDesign   = null;
            UseCustomDesign = false;
            DesignInfo      = "Standart Tasarım";
        }

        /// <summary>
        /// Assigning a different club or type rebuilds Rows; this includes the assignment
        /// RefreshKulupList makes when the previous club has disappeared.
        /// </summary>
        partial void OnSelectedKulupChanged(string value) => ApplyFilter();
        partial void OnSelectedTipChanged(string value)   => ApplyFilter();

        /// <summary>Görsel dosyası seçici açar; seçilen yolu döner</summary>
        public Func<string, Task<string?>>? BrowseFileRequested { get; set; }

        // ── Yükleme ──────────────────────────────────────────────

        public void LoadAthletes(IEnumerable<Athlete> athletes)
        {
            // Sadece sporcuları temizle, diğer kişiler saklanır
            var manuelOlanlar = _allPersons.Where(p => p.Tip != CardType.Sporcu).ToList();
            // Keeps only non-athlete persons before re-adding athletes, so reloading replaces the
            // athletes instead of duplicating them, and manual entries survive.
            _allPersons = manuelOlanlar;

            foreach (var a in athletes)
                _allPersons.Add(AccredPerson.FromAthlete(a));

            RefreshKulupList();
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // "Tümü" maps to an empty string, which switches off that filter test below.
            var kulup = SelectedKulup == "Tümü" ? "" : SelectedKulup;
            var tip   = SelectedTip   == "Tümü" ? "" : SelectedTip;

            Rows.Clear();
            foreach (var p in _allPersons)
            {
                if (!string.IsNullOrEmpty(kulup) && p.Kulup != kulup) continue;
                if (!string.IsNullOrEmpty(tip)   && AccredPerson.TipAdi(p.Tip) != tip) continue;
                // Rows is rebuilt from new AccredRow wrappers on every call rather than updated in
                // place.
                var row = new AccredRow(p);
                // A box ticked in the table changes the "Seçili" count too.
                row.PropertyChanged += (_, _) => UpdateStatus();
                Rows.Add(row);
            }
            UpdateStatus();
        }

        private void RefreshKulupList()
        {
            var previousKulup = SelectedKulup;
            KulupList.Clear();
            KulupList.Add("Tümü");
            // Collects distinct, non-blank club names in sorted order; persons without a club
            // appear only under "Tümü".
            foreach (var k in _allPersons.Select(p => p.Kulup).Where(k => !string.IsNullOrWhiteSpace(k)).Distinct().OrderBy(k => k))
                KulupList.Add(k);
            // Keeps the previous filter if that club still exists; deleting the last person of
            // club X resets the filter to "Tümü".
            SelectedKulup = KulupList.Contains(previousKulup) ? previousKulup : "Tümü";
        }

        private void UpdateStatus()
        {
            // The total counts all persons while the selected count covers only visible rows; 10
            // persons with 4 shown and 2 ticked give "Toplam: 10 kişi  |  Seçili: 2 kişi".
            var total = _allPersons.Count;
            var sel   = Rows.Count(r => r.IsChecked);
            StatusText = $"Toplam: {total} kişi  |  Seçili: {sel} kişi";
        }

        // ── Tablo eylemleri ───────────────────────────────────────

        [RelayCommand]
        private void SelectAll()
        {
            // Each assignment can also fire the row handler; the explicit UpdateStatus afterwards
            // refreshes the text even when Rows is empty.
            foreach (var r in Rows) r.IsChecked = true;
            UpdateStatus();
        }

        [RelayCommand]
        private void SelectNone()
        {
            foreach (var r in Rows) r.IsChecked = false;
            UpdateStatus();
        }

        [RelayCommand]
        private void DeleteSelected()
        {
            // Only ticked rows that are currently visible are removed; persons hidden by the
            // filter stay even if they were ticked before.
            var toRemove = Rows.Where(r => r.IsChecked).Select(r => r.Person).ToList();
            _allPersons.RemoveAll(p => toRemove.Contains(p));
            RefreshKulupList();
            ApplyFilter();
        }

        [RelayCommand]
        private async Task EditSelected()
        {
            // The dialog edits the person in place; after it finishes, the club list and rows are
            // rebuilt to show a changed club or type.
            if (SelectedRow == null || EditPersonRequested == null) return;
            await EditPersonRequested(SelectedRow.Person);
            RefreshKulupList();
            ApplyFilter();
        }

        [RelayCommand]
        private void DeleteContext()
        {
            if (SelectedRow == null) return;
            // Removes just the highlighted row's person, whatever the tick boxes say.
            _allPersons.Remove(SelectedRow.Person);
            RefreshKulupList();
            ApplyFilter();
        }

        [RelayCommand]
        private void AddPerson()
        {
            if (string.IsNullOrWhiteSpace(ManuelAd)) return;
            // MakeManuelPerson trims every field and maps ManuelTip, so any value other than HAKEM
            // or YETKİLİ becomes Antrenor.
            var p = MakeManuelPerson();
            _allPersons.Add(p);
            RefreshKulupList();
            ApplyFilter();
            // Clears the text fields only after the person is added and the table refreshed.
            ClearManuelForm();
        }

        [RelayCommand]
        private void ManuelKartOlustur()
        {
            if (string.IsNullOrWhiteSpace(ManuelAd)) return;
            // Prints a single card straight from the form without adding the person to the list.
            DoPrint(new[] { MakeManuelPerson() });
        }

        [RelayCommand]
        private void PrintSelected()
        {
            DoPrint(Rows.Where(r => r.IsChecked).Select(r => r.Person));
        }

        [RelayCommand]
        private void PrintAll() => DoPrint(Rows.Select(r => r.Person));

        [RelayCommand]
        private void PrintKulup()
        {
            if (SelectedKulup == "Tümü") return;
            // Rows is already limited to the selected club, and to any type filter, so printing
            // every row prints that club's cards.
            DoPrint(Rows.Select(r => r.Person));
        }

        private void DoPrint(IEnumerable<AccredPerson> persons)
        {
            var list = persons.ToList();
            // An empty selection prints nothing.
            if (list.Count == 0) return;
            // The custom design path does not pass BgChoice or KartBoyut; the design replaces them
            // while the page layout still applies.
            if (UseCustomDesign && _customDesign != null)
                AccreditationHtmlService.SaveAndOpenWithDesign(
                    list, TurnuvaAdi, TurnuvaTarihi,
                    LogoSolPath, LogoOrtaPath, LogoSagPath, _customDesign, SayfaDuzeni);
            else
                AccreditationHtmlService.SaveAndOpen(
                    list, TurnuvaAdi, TurnuvaTarihi,
                    LogoSolPath, LogoOrtaPath, LogoSagPath,
                    BgChoice, KartBoyut, SayfaDuzeni);
        }

        [RelayCommand] private void BgWhite()  { BgChoice = "bg_white";   BgDisplay = "Beyaz"; }
        [RelayCommand] private void BgPurple() { BgChoice = "bg_purple";  BgDisplay = "Mor (varsayılan)"; }
        [RelayCommand] private void BgGrunge() { BgChoice = "bg_grunge";  BgDisplay = "Grunge"; }

        [RelayCommand]
        private async Task BrowseLogoSol()
        {
            // With no handler, or when the picker returns null, the awaited value is null and the
            // logo path is left unchanged.
            var p = await (BrowseFileRequested?.Invoke("Görsel|*.jpg;*.jpeg;*.png;*.bmp") 
                           ?? Task.FromResult<string?>(null));
            if (p != null) LogoSolPath = p;
        }

        [RelayCommand]
        private async Task BrowseLogoOrta()
        {
            var p = await (BrowseFileRequested?.Invoke("Görsel|*.jpg;*.jpeg;*.png;*.bmp") 
                           ?? Task.FromResult<string?>(null));
            if (p != null) LogoOrtaPath = p;
        }

        [RelayCommand]
        private async Task BrowseLogoSag()
        {
            var p = await (BrowseFileRequested?.Invoke("Görsel|*.jpg;*.jpeg;*.png;*.bmp") 
                           ?? Task.FromResult<string?>(null));
            if (p != null) LogoSagPath = p;
        }

        [RelayCommand]
        private async Task BrowseBg()
        {
            var p = await (BrowseFileRequested?.Invoke("Görsel|*.jpg;*.jpeg;*.png;*.bmp") 
                           ?? Task.FromResult<string?>(null));
            // A chosen file replaces the built-in key with its full path, while only the file name
            // is shown to the user.
            if (p != null) { BgChoice = p; BgDisplay = System.IO.Path.GetFileName(p); }
        }

        [RelayCommand]
        private async Task BrowseFoto()
        {
            var p = await (BrowseFileRequested?.Invoke("Görsel|*.jpg;*.jpeg;*.png;*.bmp") 
                           ?? Task.FromResult<string?>(null));
            if (p != null) ManuelFoto = p;
        }

        // ── Yardımcılar ───────────────────────────────────────────

        private AccredPerson MakeManuelPerson() => new()
        {
            AdSoyad    = ManuelAd.Trim(),
            Kulup      = ManuelKulup.Trim(),
            Pozisyon   = ManuelPozisyon.Trim(),
            FotoPath   = ManuelFoto.Trim(),
            Tip = ManuelTip switch
            {
                "HAKEM"   => CardType.Hakem,
                "YETKİLİ"  => CardType.Yetkili,
                _             => CardType.Antrenor,
            },
        };

        /// <summary>
        /// Leaves ManuelTip as chosen while emptying the text fields.
        /// </summary>
        private void ClearManuelForm()
        {
            ManuelAd = ""; ManuelKulup = ""; ManuelPozisyon = ""; ManuelFoto = "";
        }
    }
}
