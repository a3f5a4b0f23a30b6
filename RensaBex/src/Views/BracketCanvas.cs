/*
 * Renders one group's bracket onto an Avalonia canvas. BracketLayoutEngine supplies card
 * rectangles and connector segments. Draw clears the canvas and adds a header, then the lines,
 * then one card per slot. Every drawn element is shifted down 30 pixels to leave room for the
 * header. Card builds each slot's visual, colouring each side by its corner and by the winner.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using RensaBex.Models;
using RensaBex.Services;

namespace RensaBex.Views;

/// <summary>
/// Draws a group's bracket onto a canvas from BracketLayoutEngine.Compute: one card per slot and the
/// connector lines; clicking a real match card calls onClick.
/// </summary>
public static class BracketCanvas
{
    private static readonly IBrush Blue = Brush.Parse("#4F8EF7"), Red = Brush.Parse("#EF4444"),
        Win = Brush.Parse("#22C55E"), Line = Brush.Parse("#8888AA");

    public static void Draw(Canvas canvas, TGroup grp, Action<TNode> onClick)
    {
        // Clearing first means a redraw on the same canvas replaces the previous bracket instead
        // of stacking on top of it.
        canvas.Children.Clear();
        var (slots, lines, w, h) = BracketLayoutEngine.Compute(grp);
        canvas.Width = w;
        // The extra 30 matches the vertical offset applied to lines and cards below. For example,
        // a layout height of 400 gives a canvas height of 430.
        canvas.Height = h + 30;
        canvas.Children.Add(new TextBlock { Text = $"{grp.GroupKey}   ·   Kort {grp.CourtNo}", FontWeight = FontWeight.Bold });
        // Lines are added before cards, so the later-added cards draw over the ends of the
        // connectors.
        foreach (var l in lines)
            canvas.Children.Add(new Avalonia.Controls.Shapes.Line
                { StartPoint = new Point(l.X1, l.Y1 + 30), EndPoint = new Point(l.X2, l.Y2 + 30), Stroke = Line, StrokeThickness = 1.5 });
        foreach (var s in slots)
        {
            var card = Card(s.Node, s.Node.MatchNo == grp.FinalMatchNo);
            card.Width = s.W; card.Height = s.H;
            Canvas.SetLeft(card, s.X); Canvas.SetTop(card, s.Y + 30);
            // Virtual nodes get no hand cursor and no click handler, so onClick only ever receives
            // real matches.
            if (!s.Node.IsVirtual)
            {
                card.Cursor = new Cursor(StandardCursorType.Hand);
                card.PointerPressed += (_, _) => onClick(s.Node);
            }
            canvas.Children.Add(card);
        }
    }

    private static Border Card(TNode n, bool isFinal)
    {
        // A missing name shows a dash. The club is added in parentheses only when it is non-empty.
        // The winning side uses the win brush and bold text instead of its corner colour.
        TextBlock Side(string? name, string? club, IBrush brush, bool won) => new()
        {
            Text = name is null ? "—" : string.IsNullOrEmpty(club) ? name : $"{name} ({club})",
            Foreground = won ? Win : brush, FontSize = 11, TextTrimming = TextTrimming.CharacterEllipsis,
            FontWeight = won ? FontWeight.Bold : FontWeight.Normal,
        };
        var panel = new StackPanel { Spacing = 1 };
        panel.Children.Add(new TextBlock
        {
            Text = n.IsVirtual ? "BYE" : $"#{n.MatchNo}{(isFinal ? "  FİNAL" : "")}", FontSize = 10,
            Foreground = Line, HorizontalAlignment = HorizontalAlignment.Right,
        });
        panel.Children.Add(Side(n.BlueAd, n.BlueKulup, Blue, n.Winner == "BLUE"));
        // A virtual card lists only the blue side, under a BYE label.
        if (!n.IsVirtual) panel.Children.Add(Side(n.RedAd, n.RedKulup, Red, n.Winner == "RED"));
        // The background comes from the current theme's SurfaceBrush resource. It falls back to
        // white when there is no application or no such brush.
        return new Border
        {
            Child = panel, Padding = new Thickness(6, 2), CornerRadius = new CornerRadius(4), BorderThickness = new Thickness(1),
            BorderBrush = n.IsPlayed && !n.IsVirtual ? Win : Line, Opacity = n.IsVirtual ? 0.6 : 1,
            Background = Application.Current?.FindResource(Application.Current.ActualThemeVariant, "SurfaceBrush") as IBrush ?? Brushes.White,
        };
    }
}
