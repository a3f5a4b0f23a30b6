/*
 * Window whose result comes from its view model's events: the selected path, or null on cancel or
 * a new-tournament request.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using RensaBex.Lang;
using RensaBex.ViewModels;

namespace RensaBex.Views;

public partial class TournamentOpenDialog : Window
{
    public TournamentOpenDialog()
    {
        InitializeComponent();
        var vm = new TournamentOpenViewModel();
        // Close(path) hands the path to the caller awaiting ShowDialog.
        vm.Selected  += path => Close(path);
        vm.Cancelled += () => Close(null);
        // New: closes with null and runs the owner's New tournament command.
        vm.NewRequested += () => { var main = Owner?.DataContext as MainWindowViewModel; Close(null); main?.NewTournamentCommand.Execute(null); };
        DataContext = vm;
    }
}
