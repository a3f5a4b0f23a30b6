using Avalonia.Controls;

namespace RensaBex.Views;

/// <summary>The startup window while no valid licence is stored; hosts LicenseView.</summary>
public partial class LicenseWindow : Window
{
    public LicenseWindow()
    {
        InitializeComponent();
    }
}
