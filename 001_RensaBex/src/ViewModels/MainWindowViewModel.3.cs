using System.Windows.Input;

namespace RensaBex.ViewModels;

public partial class MainWindowViewModel
{
    private void LoadCsvsFromFolder(bool isDbOpened) => throw new NotImplementedException("issue #8");

    public void PerformLanguageCheckIfOnline(string initialLang) => throw new NotImplementedException("issue #8");
}

/// <summary>Opens the pool application.</summary>
public class OpenPoolAppCommand : ICommand
{
    public event EventHandler? CanExecuteChanged;
    public bool CanExecute(object? parameter) => true;
    public void Execute(object? parameter) => throw new NotImplementedException("issue #8");
}
