/*
 * Avalonia user control whose layout comes entirely from its paired markup.
 */
using Avalonia.Controls;

namespace RensaBex.Bridge.Views;

public partial class MatchListView : UserControl
{
    public MatchListView()
    {
        // Loads the markup-defined layout; without it the control renders empty.
        InitializeComponent();
    }
}
