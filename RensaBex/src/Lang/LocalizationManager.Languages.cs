using CommunityToolkit.Mvvm.Messaging;

namespace RensaBex.Lang;

/// <summary>A language of the LocalizationManager tables.</summary>
public class LanguageItem
{
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
}

public partial class LocalizationManager
{
    public IReadOnlyCollection<string> SupportedLanguages => _translations.Keys;

    private LanguageItem? _selectedLanguage;
    /// <summary>The chosen entry of AvailableLanguages; choosing one switches CurrentLanguage.</summary>
    public LanguageItem? SelectedLanguage
    {
        get => _selectedLanguage;
        set
        {
            if (_selectedLanguage == value) return;
            _selectedLanguage = value;
            OnPropertyChanged();
            if (value != null) CurrentLanguage = value.Code;
        }
    }

    public void Initialize() => UpdateTranslations();

    /// <summary>Tells every binding to read its text again after L.SetLanguage.</summary>
    internal void RefreshTexts()
    {
        OnPropertyChanged(string.Empty);
        // Avalonia's indexer bindings ({Binding [Key]}) listen for the indexer's own name, "Item".
        OnPropertyChanged("Item");
        WeakReferenceMessenger.Default.Send(new LanguageChangedMessage());
    }

    // Texts of the accreditation edit dialog, from Strings/StringsEn.
    public string AccredEditTitle => L.Get(nameof(Strings.AccredEditTitle));
    public string AdSoyad      => L.Get(nameof(Strings.FullNameLabel));
    public string Kulup        => L.Get(nameof(Strings.ClubLabelColon));
    public string KartTipi     => L.Get(nameof(Strings.TypeLabel));
    public string Kategori     => L.Get(nameof(Strings.CategoryLabelColon));
    public string KategoriHint => L.Get(nameof(Strings.CategoryPh));
    public string Siklet       => L.Get(nameof(Strings.WeightLabelColon));
    public string SikletHint   => L.Get(nameof(Strings.WeightPh));
    public string Cinsiyet     => L.Get(nameof(Strings.GenderLabel));
    public string Pozisyon     => L.Get(nameof(Strings.PositionLabel));
    public string PozisyonHint => L.Get(nameof(Strings.PositionPh));
    public string Foto         => L.Get(nameof(Strings.PhotoLabel));
    public string FotoHint     => L.Get(nameof(Strings.PhotoPh));
    public string Gozat        => L.Get(nameof(Strings.Browse));
    public string Iptal        => L.Get(nameof(Strings.Cancel));
    public string Kaydet       => L.Get(nameof(Strings.Save));
}
