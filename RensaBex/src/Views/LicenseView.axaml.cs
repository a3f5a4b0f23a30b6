/*
 * Code-behind for the licence view; its constructor only loads the XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Media;
using RensaBex.ViewModels;

namespace RensaBex.Views;

public partial class LicenseView : UserControl
{
    public LicenseView()
    {
        InitializeComponent();
    }
}
