/*
 * On desktop lifetimes, builds the main window with a new view model as its DataContext and gives
 * that view model two async delegates backed by the window's storage provider. One opens a CSV
 * roster and the other picks where the export is saved. Each returns a local path, or null when
 * nothing usable was picked.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using DojoWeight.ViewModels;
using DojoWeight.Views;

namespace DojoWeight;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var vm  = new MainWindowViewModel();
            var win = new MainWindow { DataContext = vm };
            // Dosya seçicileri pencereden gelir; view model yalnızca yolu alır.
            vm.PickRosterFile = async () =>
            {
                var files = await win.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
                {
                    Title = "Sporcu listesi (CSV)",
                    FileTypeFilter = [new FilePickerFileType("CSV") { Patterns = ["*.csv"] }],
                });
                // Only the first picked file counts; an empty selection or an item without a local
                // path yields null.
                return files.FirstOrDefault()?.TryGetLocalPath();
            };
            vm.PickExportFile = async () =>
            {
                var file = await win.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
                {
                    Title = "Tartı sonuçlarını dışa aktar",
                    SuggestedFileName = "tarti_sonuclari.csv",
                    DefaultExtension = "csv",
                });
                // A cancelled save dialog gives null here.
                return file?.TryGetLocalPath();
            };
            desktop.MainWindow = win;
        }
        base.OnFrameworkInitializationCompleted();
    }
}
