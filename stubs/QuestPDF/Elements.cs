// Stand-in for QuestPDF (not served by NuGet here), drawing through PDFsharp 6.
// A small element tree: Measure (may it fit in w x h: not at all, partly, fully) then Draw.
// Only a Column splits across pages; it remembers where the next page goes on.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal enum Fit { Wrap, Partial, Full }

internal readonly record struct Space(Fit Fit, double W, double H)
{
    public static readonly Space Wrap = new(Fit.Wrap, 0, 0);
}

internal sealed class Ctx(XGraphics g, TextStyle style)
{
    public XGraphics G => g;
    public TextStyle Style => style;
    public const double Eps = 0.01; // rounding slack when a measured size is drawn again

    public static XColor Color(string hex)
    {
        var s = hex.TrimStart('#');
        var v = Convert.ToUInt32(s, 16);
        // Only six-digit hex (made opaque) and eight-digit hex (read as ARGB) give the intended
        // colour here. QuestPDF also accepts the three- and four-digit short forms.
        return XColor.FromArgb(s.Length == 8 ? v : 0xFF000000 | v);
    }
}

internal abstract class Element
{
    internal abstract Space Measure(Ctx c, double w, double h);
    internal abstract void Draw(Ctx c, double x, double y, double w, double h);
}

internal class Container : Element, IContainer
{
    public Element? Child;
    internal override Space Measure(Ctx c, double w, double h) => Child?.Measure(c, w, h) ?? new(Fit.Full, 0, 0);
    internal override void Draw(Ctx c, double x, double y, double w, double h) => Child?.Draw(c, x, y, w, h);
}

internal sealed class Padding(double l, double t, double r, double b) : Container
{
    internal override Space Measure(Ctx c, double w, double h)
    {
        if (h + Ctx.Eps < t + b) return Space.Wrap;
        var s = base.Measure(c, Math.Max(0, w - l - r), h - t - b);
        return s.Fit == Fit.Wrap ? s : s with { W = s.W + l + r, H = s.H + t + b };
    }

    internal override void Draw(Ctx c, double x, double y, double w, double h) =>
        base.Draw(c, x + l, y + t, Math.Max(0, w - l - r), Math.Max(0, h - t - b));
}

internal sealed class Background(string color) : Container
{
    internal override void Draw(Ctx c, double x, double y, double w, double h)
    {
        c.G.DrawRectangle(new XSolidBrush(Ctx.Color(color)), x, y, w, h);
        base.Draw(c, x, y, w, h);
    }
}

internal sealed class Border(double width) : Container
{
    public string Color = "#000000";

    internal override void Draw(Ctx c, double x, double y, double w, double h)
    {
        base.Draw(c, x, y, w, h);
        c.G.DrawRectangle(new XPen(Ctx.Color(Color), width), x + width / 2, y + width / 2, w - width, h - width);
    }
}

/// <summary>Places the child at its measured size: h/v are 0 (start), 0.5 (centre), 1 (end).</summary>
internal sealed class Align(double? h, double? v) : Container
{
    internal override void Draw(Ctx c, double x, double y, double w, double h2)
    {
        var s = base.Measure(c, w, h2);
        double cw = h.HasValue ? Math.Min(s.W, w) : w, ch = v.HasValue ? Math.Min(s.H, h2) : h2;
        base.Draw(c, x + (w - cw) * (h ?? 0), y + (h2 - ch) * (v ?? 0), cw, ch);
    }
}

internal sealed class TextBlock(string text) : Element
{
    public double Size = 12;
    public bool Bold;
    public string Color = "#000000";

    XFont Font(Ctx c) => new(c.Style.Family ?? "Arial", Size, Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular,
        new XPdfFontOptions(PdfFontEncoding.Unicode));

    // Greedy word wrap; a word wider than the line stays on a line of its own.
    List<string> Lines(Ctx c, XFont f, double w)
    {
        // Words are split only at spaces, so a newline in the text does not start a new line as it
        // does in QuestPDF.
        var words = text.Split(' ');
        var lines = new List<string>();
        var cur = words[0];
        foreach (var word in words.Skip(1))
        {
            var t = cur + " " + word;
            if (cur.Length == 0 || c.G.MeasureString(t, f).Width <= w + Ctx.Eps) cur = t;
            else { lines.Add(cur); cur = word; }
        }
        lines.Add(cur);
        return lines;
    }

    internal override Space Measure(Ctx c, double w, double h)
    {
        var f = Font(c);
        var lines = Lines(c, f, w);
        var height = lines.Count * f.GetHeight();
        // Text taller than the space it is given is reported as Wrap as a whole and is never split
        // line by line. QuestPDF text can continue onto the next page.
        if (height > h + Ctx.Eps) return Space.Wrap;
        return new(Fit.Full, Math.Min(w, lines.Max(l => c.G.MeasureString(l, f).Width)), height);
    }

    internal override void Draw(Ctx c, double x, double y, double w, double h)
    {
        var f = Font(c);
        var brush = new XSolidBrush(Ctx.Color(Color));
        var lh = f.GetHeight();
        foreach (var line in Lines(c, f, w))
        {
            c.G.DrawString(line, f, brush, new XRect(x, y, w, lh), XStringFormats.TopLeft);
            y += lh;
        }
    }
}

internal sealed class Line(double thickness) : Element
{
    public string Color = "#000000";

    internal override Space Measure(Ctx c, double w, double h) =>
        thickness > h + Ctx.Eps ? Space.Wrap : new(Fit.Full, w, thickness);

    internal override void Draw(Ctx c, double x, double y, double w, double h) =>
        c.G.DrawLine(new XPen(Ctx.Color(Color), thickness), x, y + thickness / 2, x + w, y + thickness / 2);
}

internal sealed class Column : Element
{
    public readonly List<Container> Items = [];
    int next; // first item not yet drawn (across pages)

    internal override Space Measure(Ctx c, double w, double h)
    {
        double used = 0, mw = 0;
        for (var i = next; i < Items.Count; i++)
        {
            var s = Items[i].Measure(c, w, h - used);
            if (s.Fit == Fit.Wrap) return i == next ? Space.Wrap : new(Fit.Partial, mw, used);
            used += s.H;
            mw = Math.Max(mw, s.W);
            if (s.Fit == Fit.Partial) return new(Fit.Partial, mw, used);
        }
        return new(Fit.Full, mw, used);
    }

    internal override void Draw(Ctx c, double x, double y, double w, double h)
    {
        double used = 0;
        for (; next < Items.Count; next++)
        {
            var s = Items[next].Measure(c, w, h - used);
            if (s.Fit == Fit.Wrap) return;
            Items[next].Draw(c, x, y + used, w, s.H);
            used += s.H;
            if (s.Fit == Fit.Partial) return;
        }
        next = 0; // all drawn: a header/footer column starts over on the next page
    }
}

/// <summary>Side by side; a row never splits, it goes whole to the next page.</summary>
internal sealed class Row : Element
{
    public readonly List<(bool Relative, double Size, Container Item)> Items = [];

    double[] Widths(double w)
    {
        double fixedW = Items.Where(i => !i.Relative).Sum(i => i.Size), rel = Items.Where(i => i.Relative).Sum(i => i.Size);
        return Items.Select(i => i.Relative ? Math.Max(0, w - fixedW) * i.Size / rel : i.Size).ToArray();
    }

    internal override Space Measure(Ctx c, double w, double h)
    {
        var ws = Widths(w);
        double mh = 0;
        for (var i = 0; i < Items.Count; i++)
        {
            var s = Items[i].Item.Measure(c, ws[i], h);
            if (s.Fit != Fit.Full) return Space.Wrap;
            mh = Math.Max(mh, s.H);
        }
        return new(Fit.Full, ws.Sum(), mh);
    }

    internal override void Draw(Ctx c, double x, double y, double w, double h)
    {
        var ws = Widths(w);
        for (var i = 0; i < Items.Count; i++)
        {
            Items[i].Item.Draw(c, x, y, ws[i], h);
            x += ws[i];
        }
    }
}
