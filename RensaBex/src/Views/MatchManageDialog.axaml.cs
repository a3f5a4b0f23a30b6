/*
 * Shows a match's two sides and current winner, lets the user pick an action, and maps that choice
 * to callbacks supplied by the caller. ShowAsync returns the chosen WinnerAction. ManageAsync
 * awaits it and calls applyWinner, reset or the slip builder with the match number. ShowMessage is
 * a separate OK box used for errors and announcements.
 */
using Avalonia.Controls;
using RensaBex.Lang;
using RensaBex.Models;

namespace RensaBex.Views;

/// <summary>Manage one match: a winner, a reset or the referee slip; closes with the chosen WinnerAction.</summary>
public partial class MatchManageDialog : Window
{
    public MatchManageDialog() : this(new TGroup(), new TNode()) { }

    public MatchManageDialog(TGroup grp, TNode node)
    {
        InitializeComponent();
        MatchInfo.Text = $"#{node.MatchNo}  ·  {grp.GroupKey}  ·  Kort {grp.CourtNo}";
        BlueName.Text = $"{L.Get("ColBlue")}: {node.BlueAd ?? "—"} {(string.IsNullOrEmpty(node.BlueKulup) ? "" : $"({node.BlueKulup})")}";
        RedName.Text = $"{L.Get("ColRed")}: {node.RedAd ?? "—"} {(string.IsNullOrEmpty(node.RedKulup) ? "" : $"({node.RedKulup})")}";
        // For a played match, the winner shown is BlueAd when Winner equals BLUE, and RedAd
        // otherwise.
        WinnerInfo.Text = node.IsPlayed ? $"{L.Get("WinnerLabel")}: {(node.Winner == "BLUE" ? node.BlueAd : node.RedAd)}" : "";
        // Both winner buttons are enabled only when both sides have names and no result exists
        // yet. A finished match must be reset before a new winner can be chosen.
        BtnBlue.IsEnabled = BtnRed.IsEnabled = node.BlueAd != null && node.RedAd != null && !node.IsPlayed;
        BtnReset.IsEnabled = Services.TournamentBuilder.CanReset(grp, node);
        BtnBlue.Click   += (_, _) => Close(WinnerAction.BlueWins);
        BtnRed.Click    += (_, _) => Close(WinnerAction.RedWins);
        BtnReset.Click  += (_, _) => Close(WinnerAction.Reset);
        BtnPrint.Click  += (_, _) => Close(WinnerAction.Print);
        BtnCancel.Click += (_, _) => Close(WinnerAction.None);
    }

    public static Task<WinnerAction> ShowAsync(Window owner, TGroup grp, TNode node) =>
        new MatchManageDialog(grp, node).ShowDialog<WinnerAction>(owner);

    /// <summary>
    /// Runs the dialog for a clicked match and carries out its answer: a winner, a reset, or the
    /// referee slip written to a file and opened.
    /// </summary>
    public static async Task ManageAsync(Window owner, TGroup grp, TNode node,
        Action<int, bool> applyWinner, Action<int> reset, Func<int, string?> slipHtml)
    {
        switch (await ShowAsync(owner, grp, node))
        {
            // True marks blue as the winner and false marks red, matching applyWinner's bool
            // parameter.
            case WinnerAction.BlueWins: applyWinner(node.MatchNo, true); break;
            case WinnerAction.RedWins:  applyWinner(node.MatchNo, false); break;
            case WinnerAction.Reset:    reset(node.MatchNo); break;
            // Printing happens only when slipHtml returns text. A null result falls through the
            // switch, and no file is written.
            case WinnerAction.Print when slipHtml(node.MatchNo) is { } html:
                // The slip goes to the temp folder under a name containing the match number.
                // Printing the same match again overwrites the earlier file.
                var path = Path.Combine(Path.GetTempPath(), $"hakem_pusulasi_{node.MatchNo}.html");
                File.WriteAllText(path, html);
                // Shell execution hands the HTML file to the system's default handler. If that
                // fails, a message box shows the path and the error instead of throwing.
                try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = path, UseShellExecute = true }); }
                catch (Exception ex) { ShowMessage(owner, $"{path}\n\n{ex.Message}"); }
                break;
        }
    }

    /// <summary>A plain message box with an OK button.</summary>
    public static void ShowMessage(Window owner, string text)
    {
        var ok = new Button { Content = L.Get("Ok"), HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right };
        var box = new Window
        {
            Width = 420, SizeToContent = SizeToContent.Height, WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Title = "RensaBex",
            Content = new StackPanel
            {
                Margin = new Avalonia.Thickness(20), Spacing = 14,
                Children = { new TextBlock { Text = text, FontSize = 16, TextWrapping = Avalonia.Media.TextWrapping.Wrap }, ok },
            },
        };
        ok.Click += (_, _) => box.Close();
        // The box is modal to its owner but is not awaited, so ShowMessage returns immediately.
        _ = box.ShowDialog(owner);
    }
}
