/*
 * Holds the editable settings of an accreditation card as bindable properties, with numeric fields
 * kept as text so the view can bind text boxes to them directly. ToDesign turns the current values
 * into a CardDesign, and falls back to fixed numbers when a field does not parse; FromDesign loads
 * a CardDesign back into the properties. The background comes either from a preset command or from
 * a file chosen through the BrowseFileRequested delegate, which the host must assign. Preview
 * sends the current design, together with the tournament and logo strings the caller has set, to
 * AccreditationHtmlService.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Models;
using RensaBex.Services;
using System.Globalization;
using System.Threading.Tasks;

namespace RensaBex.ViewModels;

public partial class CardDesignerViewModel : ObservableObject
{
    // Dışarıdan set edilecek — dosya seçici
    public Func<string, Task<string?>>? BrowseFileRequested { get; set; }

    // Boyutlar
    [ObservableProperty] private string _genislikStr    = "11";
    /// <summary>
    /// Card width and height are held as text; ToDesign parses them and uses 11 and 15 when the
    /// text is not a number.
    /// </summary>
    [ObservableProperty] private string _yukseklikStr   = "15";

    // Arka plan
    [ObservableProperty] private string _bgSecim        = "bg_purple";
    /// <summary>
    /// BgDisplay is only the label shown to the user; BgSecim is what goes into the design, either
    /// a preset key starting with "bg_" or a full file path.
    /// </summary>
    [ObservableProperty] private string _bgDisplay      = "Mor (varsayılan)";

    // Header
    [ObservableProperty] private bool   _headerGoster    = true;
    [ObservableProperty] private string _headerBgRenk    = "#ffffff";
    [ObservableProperty] private string _headerCizgiRenk = "#cc0000";
    [ObservableProperty] private bool   _turnuvaAdiGoster = true;
    [ObservableProperty] private bool   _tarihGoster      = true;

    // Fotoğraf
    [ObservableProperty] private bool   _fotoGoster       = true;
    [ObservableProperty] private string _fotoGenislikStr  = "3.0";
    [ObservableProperty] private string _fotoYukseklikStr = "3.8";
    [ObservableProperty] private string _fotoBorderRenk   = "#cc0000";

    // İsim
    [ObservableProperty] private bool   _isimGoster      = true;
    [ObservableProperty] private string _isimFontBoyut   = "15";
    [ObservableProperty] private string _isimRenk        = "#111111";

    // Dojo / Kulüp
    [ObservableProperty] private bool   _kulupGoster     = true;
    [ObservableProperty] private string _kulupFontBoyut  = "10";

    // Bilgi / badge / QR
    [ObservableProperty] private bool   _bilgiGoster     = true;
    [ObservableProperty] private bool   _badgeGoster     = true;
    [ObservableProperty] private bool   _qrGoster        = true;

    // Footer
    [ObservableProperty] private bool   _footerGoster    = true;
    [ObservableProperty] private bool   _footerLogoGoster = true;
    /// <summary>
    /// Colour values are plain strings such as hex or rgba(...) and are passed to the design
    /// unchanged, with no checking.
    /// </summary>
    [ObservableProperty] private string _footerBgRenk    = "rgba(0,0,0,0.60)";

    // Diğer
    [ObservableProperty] private string _ayracRenk       = "#cc0000";
    [ObservableProperty] private string _icerikBgRenk    = "rgba(255,255,255,0.88)";

    // ── Arka plan seçimi ───────────────────────────────────────────────────

    [RelayCommand] private void BgWhite()   { BgSecim = "bg_white";  BgDisplay = "Beyaz"; }
    [RelayCommand] private void BgPurple()  { BgSecim = "bg_purple"; BgDisplay = "Mor (varsayılan)"; }
    [RelayCommand] private void BgGrunge()  { BgSecim = "bg_grunge"; BgDisplay = "Grunge"; }

    [RelayCommand]
    private async Task BrowseBg()
    {
        // When no picker delegate is set, the fallback is a finished task holding null, so the
        // command does nothing instead of throwing.
        var result = await (BrowseFileRequested?.Invoke("Görsel|*.jpg;*.jpeg;*.png;*.bmp")
            ?? Task.FromResult<string?>(null));
        if (result != null)
        {
            // The full path is kept for the design, and only the file name is shown.
            BgSecim   = result;
            BgDisplay = System.IO.Path.GetFileName(result);
        }
    }

    [RelayCommand] private void Sifirla()
    {
        // These are the same values as the field initializers and the Parse fallbacks in ToDesign,
        // so a changed default must be changed in all three places.
        GenislikStr = "11"; YukseklikStr = "15";
        BgSecim = "bg_purple"; BgDisplay = "Mor (varsayılan)";
        HeaderGoster = true; HeaderBgRenk = "#ffffff"; HeaderCizgiRenk = "#cc0000";
        TurnuvaAdiGoster = true; TarihGoster = true;
        FotoGoster = true; FotoGenislikStr = "3.0"; FotoYukseklikStr = "3.8"; FotoBorderRenk = "#cc0000";
        IsimGoster = true; IsimFontBoyut = "15"; IsimRenk = "#111111";
        KulupGoster = true; KulupFontBoyut = "10";
        BilgiGoster = true; BadgeGoster = true; QrGoster = true;
        FooterGoster = true; FooterLogoGoster = true;
        FooterBgRenk = "rgba(0,0,0,0.60)"; AyracRenk = "#cc0000"; IcerikBgRenk = "rgba(255,255,255,0.88)";
    }

    [RelayCommand]
    private void Preview()
    {
        // ToDesign runs at click time, so any text that does not parse is previewed with its
        // fallback number.
        AccreditationHtmlService.PreviewWithDesign(
            ToDesign(), TurnuvaAdi, TurnuvaTarihi,
            LogoSolPath, LogoOrtaPath, LogoSagPath);
    }

    // ── CardDesign'a dönüştür ──────────────────────────────────────────────

    public CardDesign ToDesign() => new()
    {
        Genislik         = Parse(GenislikStr,    11.0),
        Yukseklik        = Parse(YukseklikStr,   15.0),
        BgSecim          = BgSecim,
        HeaderGoster     = HeaderGoster,
        HeaderBgRenk     = HeaderBgRenk,
        HeaderCizgiRenk  = HeaderCizgiRenk,
        TurnuvaAdiGoster = TurnuvaAdiGoster,
        TarihGoster      = TarihGoster,
        FotoGoster       = FotoGoster,
        FotoGenislik     = Parse(FotoGenislikStr,  3.0),
        FotoYukseklik    = Parse(FotoYukseklikStr, 3.8),
        FotoBorderRenk   = FotoBorderRenk,
        IsimGoster       = IsimGoster,
        IsimFontBoyut    = ParseInt(IsimFontBoyut, 15),
        IsimRenk         = IsimRenk,
        KulupGoster      = KulupGoster,
        KulupFontBoyut   = ParseInt(KulupFontBoyut, 10),
        BilgiGoster      = BilgiGoster,
        BadgeGoster      = BadgeGoster,
        QrGoster         = QrGoster,
        FooterGoster     = FooterGoster,
        FooterLogoGoster = FooterLogoGoster,
        FooterBgRenk     = FooterBgRenk,
        AyracRenk        = AyracRenk,
        IcerikBgRenk     = IcerikBgRenk,
    };

    /// <summary>
    /// Decimals are written with the "0.#" format and the invariant culture, so 11.0 becomes "11"
    /// and 3.04 becomes "3". Precision finer than one decimal place is lost on a round trip.
    /// </summary>
    public void FromDesign(CardDesign d)
    {
        GenislikStr    = d.Genislik.ToString("0.#", CultureInfo.InvariantCulture);
        YukseklikStr   = d.Yukseklik.ToString("0.#", CultureInfo.InvariantCulture);
        BgSecim        = d.BgSecim;
        // The specific keys are tested before the "bg_" prefix arm, so any other preset key, for
        // example "bg_purple", gets the purple label. A value without the prefix is treated as a
        // path and shown by its file name.
        BgDisplay      = d.BgSecim switch {
            "bg_white"  => "Beyaz",
            "bg_grunge" => "Grunge",
            var s when s.StartsWith("bg_") => "Mor (varsayılan)",
            var s       => System.IO.Path.GetFileName(s),
        };
        HeaderGoster     = d.HeaderGoster;
        HeaderBgRenk     = d.HeaderBgRenk;
        HeaderCizgiRenk  = d.HeaderCizgiRenk;
        TurnuvaAdiGoster = d.TurnuvaAdiGoster;
        TarihGoster      = d.TarihGoster;
        FotoGoster       = d.FotoGoster;
        FotoGenislikStr  = d.FotoGenislik.ToString("0.#", CultureInfo.InvariantCulture);
        FotoYukseklikStr = d.FotoYukseklik.ToString("0.#", CultureInfo.InvariantCulture);
        FotoBorderRenk   = d.FotoBorderRenk;
        IsimGoster       = d.IsimGoster;
        // Integers are formatted here and parsed in ParseInt, both with the current culture.
        IsimFontBoyut    = d.IsimFontBoyut.ToString();
        IsimRenk         = d.IsimRenk;
        KulupGoster      = d.KulupGoster;
        KulupFontBoyut   = d.KulupFontBoyut.ToString();
        BilgiGoster      = d.BilgiGoster;
        BadgeGoster      = d.BadgeGoster;
        QrGoster         = d.QrGoster;
        FooterGoster     = d.FooterGoster;
        FooterLogoGoster = d.FooterLogoGoster;
        FooterBgRenk     = d.FooterBgRenk;
        AyracRenk        = d.AyracRenk;
        IcerikBgRenk     = d.IcerikBgRenk;
    }

    // ── Turnuva / logo bilgileri (onizleme için) ───────────────────────────
    public string TurnuvaAdi      { get; set; } = "";
    /// <summary>
    /// These are plain properties, not observable ones, so setting them raises no change
    /// notification; Preview reads them only when it runs.
    /// </summary>
    public string TurnuvaTarihi   { get; set; } = "";
    public string LogoSolPath     { get; set; } = "";
    public string LogoOrtaPath    { get; set; } = "";
    public string LogoSagPath     { get; set; } = "";

    /// <summary>
    /// A comma is turned into a dot before the invariant parse, so "3,8" and "3.8" both give 3.8.
    /// Empty or non-numeric text returns def.
    /// </summary>
    private static double Parse(string s, double def) =>
        double.TryParse(s.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : def;
    /// <summary>
    /// Only whole numbers parse, so "15.5" fails and the default 15 is used.
    /// </summary>
    private static int ParseInt(string s, int def) =>
        int.TryParse(s, out var v) ? v : def;
}
