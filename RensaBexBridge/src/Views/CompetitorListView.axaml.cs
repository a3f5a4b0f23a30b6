/*
 * Code-behind for a user control; the constructor loads its layout from XAML.
 */
using Avalonia.Controls;

namespace RensaBex.Bridge.Views;

public partial class CompetitorListView : UserControl
{
    public CompetitorListView()
    {
        InitializeComponent();
    }
}
