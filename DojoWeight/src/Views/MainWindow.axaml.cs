using Avalonia.Controls;
using Avalonia.Interactivity;

namespace DojoWeight.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Loads the controls declared in the matching markup file.
            InitializeComponent();
        }
    }
}
