/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
namespace RensaBex.Bridge.Views;

using Avalonia.Controls;

public partial class DashboardView : UserControl
{
    public DashboardView()
    {
        InitializeComponent();
    }
}
