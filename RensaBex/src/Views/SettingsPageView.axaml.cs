/*
 * Code-behind for a settings control whose layout is defined in XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace RensaBex.Views;

public partial class SettingsPageView : UserControl
{
    public SettingsPageView()
    {
        // Builds the XAML content; named controls exist only after this call.
        InitializeComponent();
    }
}
