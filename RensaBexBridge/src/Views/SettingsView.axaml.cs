/*
 * Code-behind for a user control whose XAML-defined layout is loaded on construction.
 */
using Avalonia.Controls;

namespace RensaBex.Bridge.Views;

public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
