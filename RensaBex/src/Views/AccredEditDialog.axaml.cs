/*
 * Modal window that edits one AccredPerson in place. The constructor copies the person's fields
 * into the text and combo boxes and wires the three buttons. OnSave writes trimmed values back
 * onto that same object and closes with true. OnCancel closes with false and leaves the person
 * unchanged. Browsing for a photo only fills the text box, so the path is stored only on save.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using RensaBex.Lang;
using RensaBex.Models;

namespace RensaBex.Views;

public partial class AccredEditDialog : Window
{
    /// <summary>
    /// The caller's own reference, mutated directly by OnSave; no copy is kept for rollback.
    /// </summary>
    private readonly AccredPerson _person;

    /// <summary>For the XAML loader; edits a new, empty person.</summary>
    public AccredEditDialog() : this(new AccredPerson()) { }

    public AccredEditDialog(AccredPerson person)
    {
        InitializeComponent();
        _person = person;

        // OnSave maps these exact strings back to CardType, so a label changed here must change in
        // its switch too.
        CmbTip.ItemsSource = new[] { "SPORCU", "ANTRENÖR", "HAKEM", "YETKİLİ" };
        CmbCinsiyet.ItemsSource = new[] { "E", "K" };

        TxtAdSoyad.Text = person.AdSoyad;
        TxtKulup.Text = person.Kulup;
        TxtKategori.Text = person.Kategori;
        TxtSiklet.Text = person.Siklet;
        TxtPozisyon.Text = person.Pozisyon;
        TxtFoto.Text = person.FotoPath;
        CmbTip.SelectedItem = AccredPerson.TipAdi(person.Tip);
        // An empty or null gender preselects "E".
        CmbCinsiyet.SelectedItem = string.IsNullOrEmpty(person.Cinsiyet) ? "E" : person.Cinsiyet;

        BtnSave.Click += OnSave;
        BtnCancel.Click += OnCancel;
        BtnFoto.Click += OnBrowseFoto;
    }

    /// <summary>AccredPage.EditPersonRequested: edits the person in a modal dialog over owner.</summary>
    public static Task EditPersonAsync(Window owner, AccredPerson p) =>
        new AccredEditDialog(p).ShowDialog<bool>(owner);

    private async void OnBrowseFoto(object? sender, RoutedEventArgs e)
    {
        var topLevel = TopLevel.GetTopLevel(this);
        // With no storage provider the button silently does nothing.
        if (topLevel?.StorageProvider == null) return;

        var files = await topLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Fotoğraf Seç",
            AllowMultiple = false,
            FileTypeFilter = new[] { new FilePickerFileType("Görsel") { Patterns = new[] { "*.jpg", "*.jpeg", "*.png", "*.bmp" } } }
        });

        // A cancelled picker returns an empty list, so the current path stays.
        if (files.Count > 0)
            TxtFoto.Text = files[0].Path.LocalPath;
    }

    private void OnSave(object? sender, RoutedEventArgs e)
    {
        _person.AdSoyad = TxtAdSoyad.Text?.Trim() ?? "";
        _person.Kulup = TxtKulup.Text?.Trim() ?? "";
        _person.Kategori = TxtKategori.Text?.Trim() ?? "";
        _person.Siklet = TxtSiklet.Text?.Trim() ?? "";
        _person.Cinsiyet = CmbCinsiyet.SelectedItem?.ToString() ?? "";
        _person.Pozisyon = TxtPozisyon.Text?.Trim() ?? "";
        _person.FotoPath = TxtFoto.Text?.Trim() ?? "";
        // A null or unmatched selection falls back to Sporcu.
        _person.Tip = CmbTip.SelectedItem?.ToString() switch
        {
            "ANTRENÖR"  => CardType.Antrenor,
            "HAKEM"     => CardType.Hakem,
            "YETKİLİ"   => CardType.Yetkili,
            _           => CardType.Sporcu
        };
        // The true result tells the awaiting ShowDialog caller that the person was saved.
        Close(true);
    }

    private void OnCancel(object? sender, RoutedEventArgs e) => Close(false);
}
