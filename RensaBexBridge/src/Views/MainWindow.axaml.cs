/*
 * Code-behind for a window; InitializeComponent builds its content from the XAML markup.
 */
using Avalonia.Controls;

namespace RensaBex.Bridge.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
