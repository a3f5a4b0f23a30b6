/*
 * Wraps a NewTournamentViewModel in a modal window. Created closes the window with the result, and
 * Cancelled closes it with null; ShowAsync returns either value to the caller.
 */
using Avalonia.Controls;
using RensaBex.Services;
using RensaBex.ViewModels;

namespace RensaBex.Views;

public partial class NewTournamentDialog : Window
{
    public NewTournamentDialog()
    {
        InitializeComponent();
        var vm = new NewTournamentViewModel();
        vm.Created   += r => Close(r);
        vm.Cancelled += () => Close(null);
        DataContext = vm;
    }

    /// <summary>The created tournament, or null on cancel.</summary>
    public static Task<NewTournamentResult?> ShowAsync(Window owner) =>
        new NewTournamentDialog().ShowDialog<NewTournamentResult?>(owner);
}
