// Stand-in for QuestPDF (not served by NuGet here), drawing through PDFsharp 6.
// PDFsharp's Core build has no font resolver of its own on Linux: any family asked for is
// mapped to a sans TTF found on this machine (Arial, else Liberation Sans, else DejaVu Sans).
using PdfSharp.Fonts;

namespace QuestPDF.Elements;

internal sealed class SystemFontResolver : IFontResolver
{
    static readonly object Gate = new();

    internal static void Ensure()
    {
        lock (Gate)
            GlobalFontSettings.FontResolver ??= new SystemFontResolver();
    }

    static readonly string[] Dirs =
    [
        "/usr/share/fonts", "/usr/local/share/fonts",
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
        Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
    ];

    static readonly Lazy<string?> Regular = new(() => Find("arial.ttf", "LiberationSans-Regular.ttf", "DejaVuSans.ttf"));
    static readonly Lazy<string?> Bold = new(() => Find("arialbd.ttf", "LiberationSans-Bold.ttf", "DejaVuSans-Bold.ttf"));

    static string? Find(params string[] names)
    {
        var opts = new EnumerationOptions { RecurseSubdirectories = true, MatchCasing = MatchCasing.CaseInsensitive, IgnoreInaccessible = true };
        return names.Select(n => Dirs.Where(d => d.Length > 0 && Directory.Exists(d))
                .SelectMany(d => Directory.EnumerateFiles(d, n, opts)).FirstOrDefault())
            .FirstOrDefault(f => f != null);
    }

    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
    {
        if (bold && Bold.Value != null) return new FontResolverInfo(Bold.Value, false, italic);
        // No bold face found: PDFsharp simulates bold on the regular one.
        return Regular.Value == null ? null : new FontResolverInfo(Regular.Value, bold, italic);
    }

    public byte[]? GetFont(string faceName) => File.ReadAllBytes(faceName);
}
