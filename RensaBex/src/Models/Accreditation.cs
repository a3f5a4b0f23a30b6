using CommunityToolkit.Mvvm.ComponentModel;

namespace RensaBex.Models;

/// <summary>One person who gets an accreditation card: an athlete from the roster or a manual entry.</summary>
public class AccredPerson
{
    public string   AdSoyad  { get; set; } = "";
    public string   Kulup    { get; set; } = "";
    public string   Kategori { get; set; } = "";
    public string   Siklet   { get; set; } = "";
    public string   Cinsiyet { get; set; } = "";
    public string   Pozisyon { get; set; } = "";
    public string   FotoPath { get; set; } = "";
    public CardType Tip      { get; set; } = CardType.Sporcu;

    public static AccredPerson FromAthlete(Athlete a) => new()
    {
        AdSoyad = a.AdSoyad, Kulup = a.Kulup, Kategori = a.Kategori,
        Siklet = a.Siklet, Cinsiyet = a.Cinsiyet, Tip = CardType.Sporcu,
    };

    /// <summary>The type's label as the type filter (TipList) names it.</summary>
    public static string TipAdi(CardType t) => t switch
    {
        CardType.Antrenor => "ANTRENÖR",
        CardType.Hakem    => "HAKEM",
        CardType.Yetkili  => "YETKİLİ",
        _                 => "SPORCU",
    };
}

/// <summary>A row of the accreditation table, with its check box.</summary>
public partial class AccredRow : ObservableObject
{
    public AccredPerson Person { get; }
    [ObservableProperty] private bool _isChecked;

    public AccredRow(AccredPerson person) => Person = person;

    /// <summary>The table's Tip and Kat/kg columns.</summary>
    public string TipAdi => AccredPerson.TipAdi(Person.Tip);
    public string KatKg  => string.IsNullOrEmpty(Person.Siklet) ? Person.Kategori : $"{Person.Kategori} / {Person.Siklet} kg";
}

/// <summary>A custom card layout from the card designer; sizes in cm, font sizes in px. The defaults are
/// the designer's (CardDesignerViewModel.Sifirla), which the standard card uses too.</summary>
public class CardDesign
{
    public double Genislik         { get; set; } = 11.0;
    public double Yukseklik        { get; set; } = 15.0;
    public string BgSecim          { get; set; } = "bg_purple";
    public bool   HeaderGoster     { get; set; } = true;
    public string HeaderBgRenk     { get; set; } = "#ffffff";
    public string HeaderCizgiRenk  { get; set; } = "#cc0000";
    public bool   TurnuvaAdiGoster { get; set; } = true;
    public bool   TarihGoster      { get; set; } = true;
    public bool   FotoGoster       { get; set; } = true;
    public double FotoGenislik     { get; set; } = 3.0;
    public double FotoYukseklik    { get; set; } = 3.8;
    public string FotoBorderRenk   { get; set; } = "#cc0000";
    public bool   IsimGoster       { get; set; } = true;
    public int    IsimFontBoyut    { get; set; } = 15;
    public string IsimRenk         { get; set; } = "#111111";
    public bool   KulupGoster      { get; set; } = true;
    public int    KulupFontBoyut   { get; set; } = 10;
    public bool   BilgiGoster      { get; set; } = true;
    public bool   BadgeGoster      { get; set; } = true;
    public bool   QrGoster         { get; set; } = true;
    public bool   FooterGoster     { get; set; } = true;
    public bool   FooterLogoGoster { get; set; } = true;
    public string FooterBgRenk     { get; set; } = "rgba(0,0,0,0.60)";
    public string AyracRenk        { get; set; } = "#cc0000";
    public string IcerikBgRenk     { get; set; } = "rgba(255,255,255,0.88)";
}
