// Stand-in for QuestPDF (not served by NuGet here), drawing through PDFsharp 6.
// Only the members RensaBex's AccreditationPdfService calls.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Elements;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class Document : IDocumentContainer
{
    readonly List<PageDescriptor> pages = [];

    public static Document Create(Action<IDocumentContainer> handler)
    {
        var doc = new Document();
        handler(doc);
        return doc;
    }

    void IDocumentContainer.Page(Action<PageDescriptor> handler)
    {
        var page = new PageDescriptor();
        handler(page);
        pages.Add(page);
    }

    /// <summary>Lays every page descriptor out on as many PDF pages as its content needs.</summary>
    public void GeneratePdf(string path)
    {
        SystemFontResolver.Ensure();
        using var pdf = new PdfDocument();
        foreach (var p in pages)
        {
            double m = p.MarginPt, pw = p.PageSize.Width, ph = p.PageSize.Height, w = pw - 2 * m;
            for (var done = false; !done;)
            {
                var page = pdf.AddPage();
                page.Width = XUnit.FromPoint(pw);
                page.Height = XUnit.FromPoint(ph);
                using var g = XGraphics.FromPdfPage(page);
                var c = new Ctx(g, p.Style);
                var hh = p.HeaderSlot.Measure(c, w, double.PositiveInfinity).H;
                var fh = p.FooterSlot.Measure(c, w, double.PositiveInfinity).H;
                p.HeaderSlot.Draw(c, m, m, w, hh);
                p.FooterSlot.Draw(c, m, ph - m - fh, w, fh);
                var ch = ph - 2 * m - hh - fh;
                var s = p.ContentSlot.Measure(c, w, ch);
                // QuestPDF reports content that cannot be laid out with its own
                // DocumentLayoutException, but this stub throws a plain InvalidOperationException.
                if (s.Fit == Fit.Wrap)
                    throw new InvalidOperationException("Content does not fit on an empty page.");
                p.ContentSlot.Draw(c, m, m + hh, w, ch);
                done = s.Fit == Fit.Full;
            }
        }
        pdf.Save(path);
    }
}

public sealed class PageDescriptor
{
    internal PageSize PageSize = PageSizes.A4;
    internal double MarginPt;
    internal TextStyle Style = new();
    internal readonly Container HeaderSlot = new(), ContentSlot = new(), FooterSlot = new();

    public void Size(PageSize size) => PageSize = size;
    /// <summary>
    /// The unit argument is ignored, so the value is always converted from millimetres to points.
    /// For example, 10 gives about 28.35 pt. QuestPDF converts by the unit that is passed.
    /// </summary>
    public void Margin(float value, Unit unit) => MarginPt = value * 72 / 25.4; // Unit.Millimetre, the only unit
    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => Style = handler(Style);
    public IContainer Header() => HeaderSlot;
    public IContainer Content() => ContentSlot;
    public IContainer Footer() => FooterSlot;
}

public sealed class ColumnDescriptor
{
    internal readonly Column Column = new();

    public IContainer Item()
    {
        var item = new Container();
        Column.Items.Add(item);
        return item;
    }
}

public sealed class RowDescriptor
{
    internal readonly Row Row = new();

    IContainer Add(bool relative, float size)
    {
        var item = new Container();
        Row.Items.Add((relative, size, item));
        return item;
    }

    public IContainer RelativeItem(float size = 1) => Add(true, size);
    public IContainer ConstantItem(float size) => Add(false, size);
}

public sealed class TextDescriptor
{
    internal readonly TextBlock Block;
    internal TextDescriptor(TextBlock block) => Block = block;

    public TextDescriptor FontSize(float size) { Block.Size = size; return this; }
    public TextDescriptor Bold() { Block.Bold = true; return this; }
    public TextDescriptor FontColor(string color) { Block.Color = color; return this; }
}

public sealed class LineDescriptor
{
    internal readonly Line Line;
    internal LineDescriptor(Line line) => Line = line;

    public LineDescriptor LineColor(string color) { Line.Color = color; return this; }
}

public static class ContainerExtensions
{
    static T Set<T>(IContainer c, T child) where T : Element
    {
        ((Container)c).Child = child;
        return child;
    }

    public static void Column(this IContainer c, Action<ColumnDescriptor> handler)
    {
        var d = new ColumnDescriptor();
        handler(d);
        Set(c, d.Column);
    }

    public static void Row(this IContainer c, Action<RowDescriptor> handler)
    {
        var d = new RowDescriptor();
        handler(d);
        Set(c, d.Row);
    }

    public static TextDescriptor Text(this IContainer c, string text) => new(Set(c, new TextBlock(text)));
    public static LineDescriptor LineHorizontal(this IContainer c, float thickness) => new(Set(c, new Line(thickness)));
    public static void Element(this IContainer c, Action<IContainer> handler) => handler(c);

    public static IContainer Padding(this IContainer c, float v) => Set(c, new Padding(v, v, v, v));
    public static IContainer PaddingTop(this IContainer c, float v) => Set(c, new Padding(0, v, 0, 0));
    public static IContainer PaddingBottom(this IContainer c, float v) => Set(c, new Padding(0, 0, 0, v));
    public static IContainer Background(this IContainer c, string color) => Set(c, new Background(color));
    public static IContainer Border(this IContainer c, float width) => Set(c, new Border(width));

    public static IContainer BorderColor(this IContainer c, string color)
    {
        ((Border)c).Color = color;
        return c;
    }

    public static IContainer AlignRight(this IContainer c) => Set(c, new Align(1, null));
    public static IContainer AlignCenter(this IContainer c) => Set(c, new Align(0.5, null));
    public static IContainer AlignMiddle(this IContainer c) => Set(c, new Align(null, 0.5));
}
