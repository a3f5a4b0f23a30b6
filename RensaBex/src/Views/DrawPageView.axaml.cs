/*
 * Connects the single-group draw page's view model to the visual tree once a DrawPageViewModel
 * becomes the data context. Bracket updates redraw BracketHost, card clicks open the match dialog,
 * and the load button picks a CSV through the hosting MainWindow.
 */
using Avalonia.Controls;
using RensaBex.Lang;
using RensaBex.ViewModels;

namespace RensaBex.Views;

/// <summary>The single-group draw page: its own CSV, one group's draw, bracket and winners.</summary>
public partial class DrawPageView : UserControl
{
    public DrawPageView()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (DataContext is not DrawPageViewModel vm) return;
            vm.BracketReady += grp => BracketCanvas.Draw(BracketHost, grp, vm.OnMatchCardClicked);
            vm.MatchClicked += m =>
            {
                // The slip callback looks up the match by number and returns null when the group
                // has no such node. A null slip makes the dialog skip printing.
                if (TopLevel.GetTopLevel(this) is Window owner)
                    _ = MatchManageDialog.ManageAsync(owner, m.group, m.node, vm.ApplyWinner, vm.ResetWinner,
                        no => m.group.Get(no) is { } n ? Services.TournamentExportService.BuildPrintSlipHtml(n, m.group.CourtNo, m.group.GroupKey) : null);
            };
        };
        BtnLoadCsv.Click += async (_, _) =>
        {
            // Loading is ignored unless the page sits inside a MainWindow, because the file picker
            // is provided there.
            if (DataContext is not DrawPageViewModel vm || TopLevel.GetTopLevel(this) is not MainWindow owner) return;
            var path = await owner.PickFileAsync(L.Get("SelectCsvFile"), "CSV", "*.csv");
            if (path != null) await vm.LoadFileAsync(path);
        };
    }
}
