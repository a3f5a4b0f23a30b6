// Stand-in for QuestPDF (not served by NuGet here), drawing through PDFsharp 6.
namespace QuestPDF.Helpers;

/// <summary>Page size in points (1/72 inch).</summary>
public sealed record PageSize(double Width, double Height);

public static class PageSizes
{
    public static PageSize A4 => new(595.28, 841.89);
}
