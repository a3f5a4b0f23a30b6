namespace RensaBex.Models;

/// <summary>
/// One competitor as read from the roster CSV (AdSoyad;Kulup;Kategori;Siklet;Cinsiyet;CompetitorId).
/// ServerId carries the CompetitorId column.
/// </summary>
public class Athlete
{
    public string AdSoyad  { get; set; } = "";
    public string Kulup    { get; set; } = "";
    public string Kategori { get; set; } = "";
    public string Siklet   { get; set; } = "";
    public string Cinsiyet { get; set; } = "";
    public string ServerId { get; set; } = "";
}
