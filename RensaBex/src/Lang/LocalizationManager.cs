/*
 * Supplies UI text in English or Vietnamese from one shared instance, plus a helper that maps
 * free-form language or country codes to a three-letter label. Lookups go through the indexer,
 * which XAML binds as [Key]. Changing CurrentLanguage re-raises the indexer's change notice so
 * every such binding re-reads, and broadcasts a LanguageChangedMessage so view models can reload
 * their data. The dictionaries are built once in the private constructor and are not changed
 * afterwards; only the current language code moves between them. SelectedLanguage is kept pointing
 * at the AvailableLanguages entry whose Code equals the current language.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;

namespace RensaBex.Lang;

/// <summary>
/// Carries no data: receiving it is the whole signal that the language changed, and recipients
/// re-read whatever text or data they show.
/// </summary>
public class LanguageChangedMessage { }

public partial class LocalizationManager : INotifyPropertyChanged
{
    /// <summary>
    /// Created eagerly by the static initializer and the only instance, since the constructor is
    /// private; every caller, on any thread, shares its state.
    /// </summary>
    public static LocalizationManager Instance { get; } = new LocalizationManager();

    /// <summary>
    /// Maps a language code to that language's key-to-text table. It is filled only in the
    /// constructor, with "en" and "vi", and the indexer uses "en" as its last dictionary fallback.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, string>> _translations = new();

    /// <summary>
    /// SyncSelectedLanguage picks from these entries by Code, so a current language with no entry
    /// here leaves the selection unchanged.
    /// </summary>
    public ObservableCollection<LanguageItem> AvailableLanguages { get; } = new()
    {
        new LanguageItem { Code = "en", Name = "English" },
        new LanguageItem { Code = "vi", Name = "Tiếng Việt" }
    };

    /// <summary>
    /// Starts as "en", so English texts are used until the setter accepts another code.
    /// </summary>
    private string _currentLanguage = "en";
    public string CurrentLanguage
    {
        get => _currentLanguage;
        // Setting the same code, or one SupportedLanguages does not contain, is ignored silently:
        // no notice and no message. On a real change the field is updated first, so
        // UpdateTranslations, the indexer and every message handler already read the new language
        // when they react.
        set
        {
            if (_currentLanguage != value && SupportedLanguages.Contains(value))
            {
                _currentLanguage = value;
                UpdateTranslations();
                OnPropertyChanged(); // Raise event for ComboBox binding
                OnPropertyChanged("Item[]"); // Raise for Avalonia indexer binding {Binding [Key]}
                
                // Publish global message to allow all MainWindow/ViewModel updates (e.g., System Header)
                WeakReferenceMessenger.Default.Send(new LanguageChangedMessage());
            }
        }
    }

    /// <summary>
    /// Never returns null and never throws for a missing key, because the chain ends by returning
    /// the key. Example: with CurrentLanguage "vi" and no text from L, "TopBarGroup" gives "Nhóm:".
    /// A key that L does not know and that neither dictionary holds, such as "FWarning" here, comes
    /// back as "FWarning".
    /// </summary>
    public string this[string key]
    {
        get
        {
            // A text of Strings/StringsEn (through L, under the view's alias) comes first; then the
            // current language, then English, then the key itself.
            if (L.TryGet(Lm.Aliases.GetValueOrDefault(key, key), out var text)) return text;
            // The per-language dictionaries are searched with the raw key, not with the alias that
            // was passed to L.
            if (_translations.TryGetValue(CurrentLanguage, out var dict) && dict.TryGetValue(key, out var value))
            {
                return value;
            }
            if (_translations.TryGetValue("en", out var fallback) && fallback.TryGetValue(key, out var enValue))
            {
                return enValue;
            }
            return key;
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// With no argument, CallerMemberName fills in the calling member's name, so the call in the
    /// CurrentLanguage setter announces "CurrentLanguage".
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Runs once, from the static Instance initializer. Field initializers have already run at this
    /// point, so _currentLanguage is "en" and AvailableLanguages holds both entries when
    /// UpdateTranslations is called at the end.
    /// </summary>
    private LocalizationManager()
    {
        // Default English dictionary
        var enDict = new Dictionary<string, string>
        {
            // Footer
            { "FooterCopyright", "© 2025 Kumite Draw Tool" },
            { "TopBarGroup", "Group:" },
            // Settings / Auto-Sync
            { "SettingsAutoSync", "Automatically load NEW courts when draw files are resorted" },
            { "SettingsAutoCsvInvisible", "Auto-scan CSV files from output folder" },
            { "SettingsAutoCsvVisible", "Auto-scan CSV files and Auto-open Sam's Pool App window after loaded" },
            { "SettingsAutoCsv", "Auto-scan Sam's Pool App output folder and load CSV files to UI automatically" },
            { "LicenseReqAndNet", "Requires Internet connection to register and verify your license." },
            { "LicenseNeedActivateEng", "You haven't activated yet? If you need further support, do not hesitate to contact us." },
            // Backup Notifications
            { "BackupSuccess", "Tournament successfully migrated and stored at {0}." },
            { "BackupFailed", "Cannot migrate your tournament to {0}, {1}." },
            { "DbMigratedHeader", "TournamentDbMigrated" },
            { "DbOpenedHeader", "TournamentDbOpened" },
            { "DbLegacyWarning", "TournamentDbLegacyTitle" },
            { "DbLegacyWarningSub", "TournamentDbLegacyExplain" },
            { "DbMigratedEng", "This app version only can use and save tournament data to {0}" },
            { "DbBackup", "Any other copies and backups of your tournament data (files .db, db-wal and db-shm legacy) have been moved to {0}" },
            // Accreditation
            { "AccredTitle", "Accreditation" },
            { "AccredInputPath", "INPUT SOURCE PATH (DOTBIG JSON)" },
            { "AccredInputPh", "Enter or browse Product Output directory..." },
            { "AccredOutputPath", "OUTPUT PRINT PATH (ATHLETE PDFs)" },
            { "AccredOutputPh", "Enter or browse Destination directory..." },
            { "AccredCheckBulkAndPerAthlete", "Render PDFs for all {0} registered athletes" },
            { "AccredCheckBulkOneAthlete", "Render PDFs for {0} athlete" },
            { "AccredMergeOption", "It only generate one {0} file for whole accreditation" },
            { "AccredNextInfo", "Two purple PDFs with each athlete separately (you can print it or share via email)." },
            { "AccredPromoLogo", "Logo:" },
            { "AccredBtnImportPromo", "Import" },
            { "AccredBtnUploadPromo", "Upload" },
            { "AccredBtnRenderAthletePdf", "RENDER ATHLETE CARDS (PDF)" },
            { "AccredCheckMergePdf", "MERGE ALL ATHLETES TO SINGLE PDF" },
            { "AccredMergedOutputPath", "MERGED OUTPUT PATH (SINGLE ASYNC PDF FILE)" },
            { "AccredMergedOutputPh", "Enter or browse Merged target folder..." },
            { "AccredBtnCreateMergedPdf", "CREATE MERGED ATHLETES PDF" },
            { "AccredBtnOpenResults", "Open Athlete results folder" },
            { "AccredBtnOpenMergedResult", "OPEN MERGED PDF RESULT" }
        };

        // Vietnamese mapping definition with fallbacks
        var viDict = new Dictionary<string, string>
        {
            // Footer
            { "FooterCopyright", "© 2025 Công cụ Bốc thăm Kumite" },
            { "TopBarGroup", "Nhóm:" },
            // Settings / Auto-Sync
            { "SettingsAutoSync", "Tự động nạp thêm các sàn MỚI khi sắp xếp lại thứ tự file bốc thăm" },
            // Backup Notifications
            { "BackupSuccess", "Giải đấu đã được sao lưu và lưu trữ tại {0}." },
            { "BackupFailed", "Không thể lưu trữ giải đấu của bạn tại {0}, {1}." },
            { "DbMigratedHeader", "Di chuyển Database giải đấu" },
            { "DbOpenedHeader", "Tìm thấy Database đã di chuyển" },
            { "DbLegacyWarning", "⚠️ CẢNH BÁO QUAN TRỌNG" },
            { "DbLegacyWarningSub", "Hãy sử dụng CaldanoFFree mới nhất & đóng toàn bộ File Database cũ để tiếp tục. Bạn có thể lấy DB cũ sau đó." },
            { "DbMigratedEng", "Chương trình này giờ đây sẽ dùng database & lưu giải đấu sau này của bạn tại: {0}" },
            { "DbBackup", "Mọi bản sao của giải đấu của bạn (files .db, .db-wal và .db-shm legacy) đã được di chuyển đến: {0}" },
            { "LicenseReqAndNet", "Cần kết nối Internet để đăng ký và xác minh giấy phép của bạn." },
            { "LicenseNeedActivateEng", "Bạn chưa kích hoạt chương trình? Nếu cần hỗ trợ, đừng ngần ngại hãy liên lạc với chúng tôi." },
            { "SettingsAutoCsvInvisible", $"Tự động quét file CSV trong thư mục xuất của Pool App" },
            { "SettingsAutoCsvVisible", $"Tự động quét file CSV và Tự động mở cửa sổ Sam's Pool App khi vừa tải CSV thành công" },
            { "SettingsAutoCsv", "Tự động theo dõi thư mục Xuất của Pool App mỗi 15 giây và tự động tải lại bảng file CSV" },

            // Accreditation Tab (Vietnamese)
            { "AccredTitle", "Cấp Giấy Phép Vận Động Viên" },
            { "AccredInputPath", "THƯ MỤC NGUỒN DỮ LIỆU (DOTBIG JSON)" },
            { "AccredInputPh", "Nhập hoặc chọn thư mục Xuất từ DotBig..." },
            { "AccredOutputPath", "THƯ MỤC XUẤT PDF (THẺ VĐV)" },
            { "AccredOutputPh", "Nhập hoặc chọn thư mục Đích PDF..." },
            { "AccredCheckBulkAndPerAthlete", "Tạo file PDF cho tất cả {0} vận động viên đã đăng ký" },
            { "AccredCheckBulkOneAthlete", "Tạo file PDF cho {0} vận động viên" },
            { "AccredMergeOption", "Mỗi lần chỉ xuất một file {0} cho toàn bộ danh sách" },
            { "AccredNextInfo", "Có thể in hoặc gửi thư điện tử cho từng VĐV riêng lẻ" },
            { "AccredPromoLogo", "Logo:" },
            { "AccredBtnImportPromo", "Nhập" },
            { "AccredBtnUploadPromo", "Tải lên" },
            { "AccredBtnRenderAthletePdf", "XUẤT CARD VĐV" },
            { "AccredCheckMergePdf", "XUẤT GỘP TẤT CẢ VĐV RA 1 PDF" },
            { "AccredMergedOutputPath", "THƯ MỤC XUẤT PDF GỘP (MỘT FILE PDF CHUNG)" },
            { "AccredMergedOutputPh", "Nhập hoặc chọn thư mục Xuất PDF gộp..." },
            { "AccredBtnCreateMergedPdf", "XUẤT FILE PDF GỘP TOÀN BỘ VĐV" },
            { "AccredBtnOpenResults", "MỞ THƯ MỤC XUẤT KẾT QUẢ VĐV" },
            { "AccredBtnOpenMergedResult", "MỞ FILE PDF DANH SÁCH VĐV" },
        };

        _translations["en"] = enDict;
        _translations["vi"] = viDict;

        // No handler can be subscribed yet, so here this only points SelectedLanguage at the "en"
        // entry.
        UpdateTranslations();
    }

    /// <summary>
    /// Shared by the constructor and the CurrentLanguage setter. It raises "Item[]" only when the
    /// current code has a dictionary, then re-syncs SelectedLanguage, and re-adds the Vietnamese
    /// entry if AvailableLanguages no longer has it.
    /// </summary>
    private void UpdateTranslations()
    {
        if (_translations.TryGetValue(CurrentLanguage, out var cur))
        {
            // Since we use {Binding [Key]} with IndexerBinding, Avalonia listens to `PropertyChanged` with `Item[]`
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
        SyncSelectedLanguage();
        if (!AvailableLanguages.Any(l => l.Code == "vi"))
        {
            AvailableLanguages.Add(new LanguageItem { Code = "vi", Name = "Tiếng Việt" });
        }
    }

    /// <summary>
    /// Public so the startup database migration can call it at its end. When no entry's Code equals
    /// CurrentLanguage, SelectedLanguage keeps its previous value.
    /// </summary>
    public void SyncSelectedLanguage()
    {
        // Enforce SSOT for the UI selection during initialization or migrations
        var entry = AvailableLanguages.FirstOrDefault(l => l.Code == CurrentLanguage);
        if (entry != null)
        {
            SelectedLanguage = entry;
        }
    }
}

/// <summary>
/// Converts a language code (e.g. "en", "vi") into a localized fallback name.
/// </summary>
public static class LanguageCodeToNameConverter
{
    public static string Convert(string code)
    {
        if (string.IsNullOrEmpty(code)) return "...";
        
        // Distinct Country to Language mapping
        var vCountries = new[] { "VÍ", "VI", "VIỆT", "SING", "LIE", "SINGAPORE", "VIETNAM" };
        // These arrays are checked after the explicit codes, so a value listed in both, such as
        // "VI" or "USA", is always settled by the earlier check.
        var eCountries = new[] { "AN", "US", "USA", "USE", "NO", "AUST", "AU", "GB", "UK", "ENG", "NZ", "NEW ZEALAND", "NEWZEALAND", "CAN", "JAM", "JPN", "HK", "TW", "G" };

        // The fallback uses this form rather than the upper-cased one, then lower-cases it.
        string normalized = code.Replace("@", "");
        string match = normalized.ToUpperInvariant();

        // 1. Language Explicit Codes
        if (match == "VI" || match == "VIE" || match == "VIET" || match == "VIETNAM") return "VIE";
        // Every code in this list maps to "ENG", whatever language it names.
        if (match == "EN" || match == "ENG" || match == "AN" || match == "AU" || match == "AUS" || match == "USA" || match == "FR" || match == "FRENCH" || match == "SP" || match == "SPA" || match == "SPANISH" || match == "GER" || match == "GERMAN" || match == "ITA" || match == "ITALIAN" || match == "RUS" || match == "RUSSIAN" || match == "JP" || match == "JAP" || match == "JPN" || match == "JAPANESE" || match == "CHN" || match == "CHINA") return "ENG";

        // 2. Country Codes
        if (vCountries.Contains(match)) return "VIE";
        if (eCountries.Contains(match)) return "ENG";

        // 3. Fallback
        return normalized.Length >= 3 ? normalized.Substring(0, 3).ToLowerInvariant() : normalized.ToLowerInvariant();
    }
}
