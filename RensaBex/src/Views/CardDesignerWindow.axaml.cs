using Avalonia.Controls;
using RensaBex.Models;
using RensaBex.ViewModels;

namespace RensaBex.Views;

/// <summary>The card designer: edits a CardDesignerViewModel; Save closes with its design, Cancel with null.</summary>
public partial class CardDesignerWindow : Window
{
    public CardDesignerWindow()
    {
        InitializeComponent();
        BtnSave.Click   += (_, _) => Close((DataContext as CardDesignerViewModel)?.ToDesign());
        BtnCancel.Click += (_, _) => Close(null);
    }

    /// <summary>
    /// AccredPage.OpenDesignerRequested: opens the designer on the current design (the standard
    /// one when null) over owner, with the accreditation page's tournament and logos for the
    /// preview; returns the saved design, or null when cancelled.
    /// </summary>
    public static Task<CardDesign?> ShowAsync(Window owner, CardDesign? current)
    {
        var vm = new CardDesignerViewModel();
        if (current != null) vm.FromDesign(current);
        if (owner.DataContext is MainWindowViewModel { AccredPage: var page })
        {
            vm.TurnuvaAdi = page.TurnuvaAdi;     vm.TurnuvaTarihi = page.TurnuvaTarihi;
            vm.LogoSolPath = page.LogoSolPath;   vm.LogoOrtaPath = page.LogoOrtaPath;
            vm.LogoSagPath = page.LogoSagPath;
        }
        var win = new CardDesignerWindow { DataContext = vm };
        vm.BrowseFileRequested = f => AccreditationView.BrowseImageAsync(win, f);
        return win.ShowDialog<CardDesign?>(owner);
    }
}
