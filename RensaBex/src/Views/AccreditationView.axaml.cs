using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace RensaBex.Views;

/// <summary>The accreditation page; all its work is in AccreditationViewModel.</summary>
public partial class AccreditationView : UserControl
{
    public AccreditationView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The image picker behind AccredPage.BrowseFileRequested (and the card designer's): reads a
    /// "Label|*.jpg;*.png" filter and returns the chosen file's path, or null when cancelled.
    /// </summary>
    public static async Task<string?> BrowseImageAsync(Window owner, string filter)
    {
        var parts = filter.Split('|', 2);
        var patterns = (parts.Length > 1 ? parts[1] : parts[0]).Split(';', StringSplitOptions.RemoveEmptyEntries);
        var files = await owner.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = parts[0],
            AllowMultiple = false,
            FileTypeFilter = new[] { new FilePickerFileType(parts[0]) { Patterns = patterns } },
        });
        return files.Count > 0 ? files[0].TryGetLocalPath() ?? files[0].Path.LocalPath : null;
    }
}
