/*
 * Collects court count, tournament name, date and an optional logo path, and returns them as one
 * tuple from ShowAsync. Cancel returns ok false with zero and empty strings, so callers must check
 * ok before using the other values.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace RensaBex.Views;

/// <summary>The draw settings the main window's GenerateDraw asks for; closes with ok false on cancel.</summary>
public partial class DrawSetupDialog : Window
{
    public DrawSetupDialog() : this(1, "", "") { }

    public DrawSetupDialog(int courtCount, string name, string date)
    {
        InitializeComponent();
        CourtCount.Value = courtCount;
        TournamentName.Text = name;
        // An empty date is prefilled with today's date in dd.MM.yyyy form.
        TournamentDate.Text = string.IsNullOrEmpty(date) ? DateTime.Now.ToString("dd.MM.yyyy") : date;
        BtnCancel.Click += (_, _) => Close((false, 0, "", "", ""));
        // A cleared numeric box gives a null Value, which falls back to one court. Text fields are
        // trimmed, and null becomes an empty string.
        BtnDraw.Click += (_, _) => Close((true, (int)(CourtCount.Value ?? 1), TournamentName.Text?.Trim() ?? "",
            TournamentDate.Text?.Trim() ?? "", LogoPath.Text?.Trim() ?? ""));
        BtnLogo.Click += async (_, _) =>
        {
            var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
                { FileTypeFilter = [FilePickerFileTypes.ImageAll] });
            // Only the first chosen file is used. Cancelling the picker keeps the previous logo
            // path.
            if (files.Count > 0) LogoPath.Text = files[0].Path.LocalPath;
        };
    }

    public static async Task<(bool ok, int courtCount, string name, string date, string logoPath)> ShowAsync(
        Window owner, int courtCount, string name, string date) =>
        await new DrawSetupDialog(courtCount, name, date).ShowDialog<(bool, int, string, string, string)>(owner);
}
