/*
 * Avalonia user-control code-behind whose constructor loads the control's layout from its paired
 * XAML.
 */
using Avalonia.Controls;

namespace RensaBex.Bridge.Views;

public partial class LogView : UserControl
{
    public LogView()
    {
        InitializeComponent(true);
    }
}
