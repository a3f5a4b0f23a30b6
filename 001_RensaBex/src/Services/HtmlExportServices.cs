using RensaBex.Models;

namespace RensaBex.Services;

/// <summary>The HTML bracket of every group (kura_*.html).</summary>
public static class HtmlBracketService
{
    public static string SaveAndOpenAll(TournamentState state, bool demo, string outputDir, string name,
        string date, string logo, bool openBrowser) => throw new NotImplementedException("issue #5");
}

/// <summary>The printable draw of all groups with current results (kura_live.html).</summary>
public static class BracketPdfService
{
    public static string ExportAll(TournamentState state, bool demo, string outputDir, string name,
        string date, string logo) => throw new NotImplementedException("issue #5");
}

/// <summary>Accreditation cards as an HTML page.</summary>
public static class AccreditationHtmlService
{
    public static string SaveAndOpen(List<AccredPerson> persons, string name, string date, string logoSol,
        string logoOrta, string logoSag, string bg, string kartBoyut, string sayfaDuzeni) =>
        throw new NotImplementedException("issue #7");

    public static string SaveAndOpenWithDesign(List<AccredPerson> persons, string name, string date,
        string logoSol, string logoOrta, string logoSag, CardDesign design, string sayfaDuzeni) =>
        throw new NotImplementedException("issue #7");

    public static string PreviewWithDesign(CardDesign design, string name, string date, string logoSol,
        string logoOrta, string logoSag) => throw new NotImplementedException("issue #7");
}
