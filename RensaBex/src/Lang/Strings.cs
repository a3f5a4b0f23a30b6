/*
 * Holds the application's interface texts, nearly all in Turkish, as public compile-time constants
 * in one static class, grouped by screen under section comments so callers can use a name instead
 * of a literal. Because every member is const, the compiler copies each value into the code that
 * uses it. Editing a text therefore takes effect only after those callers are rebuilt, and nothing
 * in this class can switch language at runtime. Two entries are composite format strings with a
 * {0} slot. Several names hold identical text but stay independent, so rewording one leaves the
 * others unchanged.
 */
namespace RensaBex.Lang;

/// <summary>
/// Static access to the application's interface strings.
/// </summary>
public static class Strings
{
    /// <summary>
    /// The product name is also written out as its own literal in AboutApp, HelpMenuRensaBex,
    /// ShowDojoLogo and several longer texts, so a rename has to touch each of those separately.
    /// </summary>
    public const string AppName = "RensaBex";
    /// <summary>
    /// This tagline is in English, while AppTaglineLicense further down gives a different, Turkish
    /// subtitle for the license screen.
    /// </summary>
    public const string AppTagline = "Draw Smart. Compete Fair.";
    public const string Ok                 = "Tamam";
    public const string Cancel             = "İptal";
    public const string Save               = "Kaydet";
    public const string Close              = "Kapat";
    public const string Loading            = "Yükleniyor...";
    public const string Error              = "Hata";
    /// <summary>
    /// The folder and wastebasket emoji lie outside the Basic Multilingual Plane, so each is stored
    /// as a surrogate pair and adds two to the string's Length. Edit and Delete put two spaces
    /// after their emoji, while LicenseRemove puts only one.
    /// </summary>
    public const string Browse             = "📁 Seç";
    public const string Edit               = "✏  Düzenle";
    public const string Delete             = "🗑  Sil";
    public const string SelectAll          = "Tümünü Seç";
    public const string Deselect           = "Seçimi Kaldır";
    public const string DeleteSelected     = "Seçiliyi Sil";
    public const string LicenseTitle       = "Lisans Aktivasyonu";
    public const string LicensePrompt      = "Lütfen lisans anahtarınızı girin.";

    /// <summary>
    /// LicenseKeyTab holds the same text, so the field label and the tab caption can be reworded
    /// independently.
    /// </summary>
    public const string LicenseKey         = "Lisans Anahtarı";
    public const string LicenseActivate    = "Aktive Et";
    public const string LicenseTryDemo     = "Demo Olarak Kullan";
    /// <summary>
    /// Invalid, expired, suspended and revoked each have their own message, so every license
    /// outcome can be reported with a distinct sentence.
    /// </summary>
    public const string LicenseInvalid     = "Geçersiz lisans anahtarı.";
    public const string LicenseExpired     = "Lisans süresi dolmuş.";
    public const string LicenseSuspended   = "Lisansınız askıya alınmış. Lütfen iletişime geçin.";
    public const string LicenseRevoked     = "Lisansınız iptal edilmiş.";
    public const string LicenseActivated   = "Lisans başarıyla aktive edildi!";
    public const string LicenseRemove      = "🗑 Lisansı Kaldır";
    /// <summary>
    /// The uppercase dotted İ is stored already capitalised. Shown as written, this avoids the
    /// Turkish i/İ and ı/I casing rules, which a culture-insensitive ToUpper would get wrong. The
    /// same applies to the other all-caps headers in this class.
    /// </summary>
    public const string LicenseUnlicensed  = "LİSANSSIZ KULLANIM";
    public const string DemoBuyLicense     = "Lisans Satın Al";
    public const string DemoEnterKey       = "Lisans Anahtarı Gir";
    /// <summary>
    /// Composite format string whose {0} takes the remaining day count; for example,
    /// string.Format(DemoRemaining, 12) gives "Demo Modu — 12 gün kaldı". A literal brace added
    /// here would have to be doubled, or formatting throws.
    /// </summary>
    public const string DemoRemaining      = "Demo Modu — {0} gün kaldı";
    public const string DemoExpired        = "Demo süreniz dolmuştur. Lisans satın alın.";

    // License screen ek stringler
    public const string Demo              = "Demo";
    /// <summary>
    /// Holds only the words for days left, with no number, for layouts that show the count in a
    /// separate element instead of formatting DemoRemaining.
    /// </summary>
    public const string DaysLeft          = "gün kaldı";
    public const string Licensed          = "Lisanslı";
    public const string NoLicense         = "Lisanssız";
    public const string LicenseKeyTab     = "Lisans Anahtarı";
    public const string LicenseDemoTab    = "Demo Başlat";
    /// <summary>
    /// Shows the expected key shape as four groups of four characters joined by hyphens, 19
    /// characters in all. It is hint text only and checks nothing.
    /// </summary>
    public const string LicenseKeyPlaceholder = "XXXX-XXXX-XXXX-XXXX";
    public const string LicenseKeyDesc    = "Lisans anahtarınızı girin ve aktive edin.";
    /// <summary>
    /// The 30-day trial length is written into this text and again into DemoRegSubtitle. If the
    /// period changes, both literals must be edited, because nothing here derives them from a
    /// shared value.
    /// </summary>
    public const string LicenseDemoDesc   = "30 günlük ücretsiz deneme. PDF'lerde DEMO damgası görünür.";
    public const string AppTaglineLicense = "Taekwondo Kura & Turnuva Yönetimi";
    public const string FooterCopyright   = "RensaBex © 2026 — Tüm hakları saklıdır.";
    /// <summary>
    /// Ends with a colon, so it reads as a label for a value, such as a folder path, placed after
    /// it.
    /// </summary>
    public const string FWarning          = "Aktif veritabanı klasörü:";
    // Demo registration
    public const string DemoRegTitle      = "Demo Kaydı";
    public const string DemoRegSubtitle   = "30 günlük deneme sürümünü başlatmak için bilgilerinizi girin.";
    public const string DemoFirstName     = "Ad";
    /// <summary>
    /// The " *" suffix marks a required field. Only first name and email have such variants; last
    /// name, phone and club have plain labels only.
    /// </summary>
    public const string DemoFirstNameReq  = "Ad *";
    public const string DemoFirstNamePh   = "Adınız";
    public const string DemoLastName      = "Soyad";
    public const string DemoLastNamePh    = "Soyadınız";
    public const string DemoEmail         = "E-posta";
    public const string DemoEmailReq      = "E-posta *";
    public const string DemoEmailPh       = "ornek@mail.com";
    public const string DemoPhone         = "Telefon";
    public const string DemoPhonePh       = "05xx xxx xx xx";
    public const string DemoClub          = "Kulüp / Kurum";
    public const string DemoClubPh        = "Spor Kulübü";
    public const string DemoStart         = "Demo Başlat";

    // Navigation
    public const string NavHome        = "Anasayfa";
    public const string NavAthletes    = "Sporcu Listesi";
    public const string NavNewTournament = "Yeni Turnuva";
    public const string NavOpenTournament = "Turnuva Aç";
    public const string NavLoadCsv     = "CSV Yükle";
    public const string NavDraw        = "Kura Oluştur";
    public const string NavSavePdf     = "PDF Kaydet";
    public const string NavTournament  = "Turnuva Yönet";
    public const string NavWeighIn     = "Random Tartı";
    public const string NavAccreditation = "Akreditasyon";
    /// <summary>
    /// Although named for settings, this entry's text is the single word for license, the same word
    /// LicenseSectionTitle shows in capitals.
    /// </summary>
    public const string NavSettings    = "Lisans";
    public const string NavAbout       = "Program Hakkında";
    public const string NavOutputFolder = "Çıktı Klasörü";
    public const string NavHelpPortal  = "Yardım Portalı";

    // Menus
    public const string MenuTools      = "Araçlar";
    public const string MenuHelp       = "Yardım";

    // Menu items
    public const string MenuCheckUpdates = "Güncellemeleri Denetle";
    public const string MenuWhatsNew     = "Yenilikler";
    public const string MenuAbout        = "Hakkında";

    // TopBar
    public const string TopBarGroup    = "Grup:";

    // Placeholder
    public const string PlaceholderMsg = "Bu özellik yakında eklenecek";

    // Update banner
    public const string UpdateAvailable = "Güncelleme mevcut — v{0}";

    // Stats bar
    public const string StatsAthlete = "Sporcu:";
    /// <summary>
    /// Same text as TopBarGroup, kept as a separate constant for the stats bar.
    /// </summary>
    public const string StatsGroup   = "Grup:";
    public const string StatsWeight  = "Siklet:";

    // Draw create page
    public const string DrawCreateHeader    = "Kura Oluştur";
    public const string BracketViewBtn      = "Bracket Görüntüle";
    public const string PdfExportTip        = "Kura listesini PDF olarak kaydet";
    /// <summary>
    /// DrawCreateHeader, DrawCreateBtn and DrawNowBtn all hold the same caption, so the header, the
    /// page button and the modal's confirm button can each be reworded alone.
    /// </summary>
    public const string DrawCreateBtn       = "Kura Oluştur";
    /// <summary>
    /// The single quotes around the button name need no escaping in a regular C# string literal.
    /// </summary>
    public const string DrawCreateHint      = "Üstten grup seçip 'Kura Oluştur' butonuna tıklayın";
    public const string ColMatchNo          = "Maç#";
    public const string ColBlue             = "Mavi";
    public const string ColClub             = "Kulüp";
    public const string ColRed              = "Kırmızı";
    public const string ColBye              = "BYE";

    public const string DrawTitle        = "Kura Çekimi";
    public const string DrawLoadCsv      = "CSV Yükle";
    public const string DrawRandom       = "Rastgele Kura";
    public const string DrawManual       = "Manuel Kura";
    public const string DrawGenerate     = "Kura Çek";
    public const string DrawAthletes     = "Sporcu Sayısı";
    public const string DrawGroups       = "Grup";
    public const string DrawNoAthletes   = "CSV dosyasından sporcu yükleyin.";
    /// <summary>
    /// Matches the DEMO stamp promised in LicenseDemoDesc; changing one text without the other
    /// makes the promise and the printed mark disagree.
    /// </summary>
    public const string DrawDemoWatermark= "DEMO";

    // CSV Load page
    public const string SelectCsvFile = "CSV Dosyası Seç";
    public const string CsvOpenBtn    = "CSV Aç";
    /// <summary>
    /// Lowercase, so it reads naturally right after a number.
    /// </summary>
    public const string Athletes      = "sporcu";
    public const string NoAthletesFound = "Dosyada sporcu bulunamadı.";
    public const string ReadError     = "Okuma hatası";
    public const string DrawError     = "Kura hatası";

    // Left panel done state
    public const string EmptyDrawHint   = "Kategori seçip Kura Oluştur'a tıklayın";
    public const string FileCardLabel   = "DOSYA";
    public const string NoFileMsg       = "Henüz dosya seçilmedi";
    public const string CategoriesLabel = "KATEGORİLER";
    public const string NoCategoryMsg   = "Kategori yok";

    // Export buttons
    public const string PdfBtn        = "PDF";
    public const string AccredBtn     = "Akreditasyon";
    public const string AccredTip     = "Akreditasyon kartlarını PDF olarak kaydet";

    // Podium labels
    public const string PodiumFirst   = "🥇 Birinci";
    public const string PodiumSecond  = "🥈 İkinci";
    public const string PodiumThird   = "🥉 Üçüncü";

    // Athlete list page
    public const string AthleteListHeader = "Sporcu Listesi";
    public const string SearchPlaceholder = "Ara...";
    /// <summary>
    /// The three count labels are stored in capitals, including the dotted İ in SİKLET, for the
    /// same casing reason as LicenseUnlicensed.
    /// </summary>
    public const string CountLabelAthlete = "SPORCU";
    public const string CountLabelGroup   = "GRUP";
    public const string CountLabelWeight  = "SİKLET";
    public const string EmptyAthleteMsg   = "CSV Yükle'ye tıklayarak sporcu listesini içe aktarın";
    public const string ColFullName       = "Ad Soyad";
    public const string ColCategory       = "Kategori";
    public const string ColWeight         = "Siklet";
    public const string ColGender         = "Cinsiyet";

    // Tournament management page
    public const string TournamentMgmtHeader = "Turnuva Yönet";
    public const string MatchListBtn         = "Maç Listesi";
    public const string OpenInBrowserBtn     = "Tarayıcıda Aç";
    public const string OpenInBrowserTip     = "Bracket'i tarayıcıda aç (HTML)";
    public const string NewDrawBtn           = "Yeni Kura";
    public const string EmptyTournamentMsg   = "Kura Oluştur sayfasından kura oluşturun";

    // Draw settings modal
    public const string DrawSettingsTitle    = "Kura Ayarları";
    public const string DrawSettingsSubtitle = "Lütfen turnuva bilgilerini doldurun.";
    public const string CourtCountLabel      = "Kort Sayısı";
    public const string TournamentNameLabel  = "Turnuva Adı";
    public const string TournamentNamePh     = "Turnuva adını girin...";
    public const string TournamentDateLabel  = "Turnuva Tarihi";
    /// <summary>
    /// Placeholder spelling the date order as day, month, year with dots in Turkish letters. It is
    /// display text, not a parse pattern.
    /// </summary>
    public const string TournamentDatePh     = "gg.aa.yyyy";
    public const string LogoLabel            = "Logo (isteğe bağlı)";
    public const string LogoPlaceholder      = "Logo dosya yolu...";
    public const string DrawNowBtn           = "Kura Oluştur";

    // New tournament page
    public const string NewTournamentTitle    = "Yeni Turnuva";
    public const string NewTournamentForm     = "Yeni Turnuva Oluştur";
    public const string NewTournamentSub      = "Turnuva bilgilerini girin";
    public const string TournamentNameReq     = "Turnuva Adı *";
    /// <summary>
    /// An example shown as a hint inside the required tournament-name field.
    /// </summary>
    public const string TournamentNameExample = "Ör: Lüleburgaz 23 Nisan Taekwondo Turnuvası";
    public const string CityLabel             = "Şehir";
    public const string CityPh                = "İstanbul";
    public const string VenueLabel            = "Mekan";
    public const string VenuePh               = "Spor Salonu";
    public const string StartDateLabel        = "Başlangıç Tarihi *";
    public const string EndDateLabel          = "Bitiş Tarihi *";
    public const string CreateTournamentBtn   = "Turnuva Oluştur";

    // Open tournament page
    public const string OpenTournamentTitle   = "Turnuva Aç";
    public const string SavedTournaments      = "Kayıtlı Turnuvalar";
    public const string OpenTournamentSub     = "Açmak istediğiniz turnuvayı seçin";
    /// <summary>
    /// The embedded \n splits the message into two lines wherever the displaying control honours
    /// line breaks.
    /// </summary>
    public const string EmptyTournamentsMsg   = "Henüz kayıtlı turnuva yok.\nCSV yükleyip kura çekerek yeni turnuva oluşturabilirsiniz.";
    public const string OpenFromFileBtn       = "Dosyadan Aç...";

    // Match manage modal
    public const string MatchManageTitle  = "Maç Yönet";
    /// <summary>
    /// The coloured circle emoji mirror the blue and red sides named in ColBlue and ColRed.
    /// </summary>
    public const string BlueWinBtn        = "🔵 MAVİ KAZANDI";
    public const string RedWinBtn         = "🔴 KIRMIZI KAZANDI";
    public const string WinnerLabel       = "✓ KAZANAN";
    public const string ResetWinnerBtn    = "⟳ Galip Sıfırla";
    public const string PrintSlipBtn      = "🖨 Hakem Pusulası Yazdır";

    // Accreditation page
    public const string AccredPageTitle   = "AKREDITASYON KARTI SİSTEMİ";
    public const string FilterClub        = "Kulüp:";
    public const string FilterType        = "Tip:";
    public const string ColType           = "Tip";
    public const string ColWeightCat      = "Kat/kg";

    // Accreditation — logo panel
    public const string LogoSettingsTitle      = "LOGO & TURNUVA AYARLARI";
    public const string TournamentDateLabelShort = "Tarih:";
    public const string LogoLeft               = "Sol Logo (GSB):";
    /// <summary>
    /// Each logo hint names a default image file and marks it as the default. It is only text and
    /// loads nothing.
    /// </summary>
    public const string LogoLeftPh             = "logo_gsb.png (varsayılan)";
    public const string LogoMiddle             = "Orta Logo (Bayrak):";
    public const string LogoMiddlePh           = "logo_bayrak.png (varsayılan)";
    public const string LogoRight              = "Sağ Logo (Fed.):";
    public const string LogoRightPh            = "logo_ttf.png (varsayılan)";
    public const string BackgroundLabel        = "ARKAPLAN:";
    public const string BgWhite                = "Beyaz";
    public const string BgPurple               = "Mor";
    public const string BgGrunge               = "Grunge";
    /// <summary>
    /// Together with the three preceding constants, this gives four background captions, the last
    /// for a custom pick.
    /// </summary>
    public const string BgCustom               = "Özel Seç";

    // Accreditation — add panel
    public const string ManualCardTitle   = "MANUEL KART EKLE";
    public const string ManualNamePh      = "Ad Soyad";
    public const string ManualClubPh      = "Kulüp / Organizasyon";
    public const string ManualPositionPh  = "Pozisyon (opsiyonel)";
    public const string ManualPhotoPh     = "Fotoğraf yolu (opsiyonel)";
    public const string PhotoSelectBtn    = "Fotoğraf Seç";
    public const string AddToListBtn      = "+ Listeye Ekle";
    public const string CreateCardBtn     = "Kart Oluştur!";

    // Accreditation — custom design
    public const string CustomDesignTitle  = "ÖZEL KART TASARIMI";
    public const string OpenDesignerBtn    = "Tasarımcıyı Aç";
    public const string ResetDesignBtn     = "↩ Standart";
    public const string UseCustomDesign    = "Baskıda özel tasarımı kullan";

    // Accreditation — size & layout panel
    public const string CardSizeTitle      = "KART BOYUTU & SAYFA DÜZENİ";
    public const string CardSizeLabel      = "Kart Boyutu:";
    public const string PageLayoutLabel    = "Sayfa Düzeni:";

    // Accreditation — print panel
    public const string PrintTitle         = "BASKI";
    public const string PrintSelectedBtn   = "Seçilenleri Bastır";
    public const string PrintAllBtn        = "Tümünü Bastır";
    public const string PrintClubBtn       = "Seçili Kulübü Bastır";

    // Accreditation — edit panel fields
    public const string AccredEditTitle    = "KİŞİ DÜZENLE";
    public const string FullNameLabel      = "Ad Soyad:";
    public const string ClubLabelColon     = "Kulüp:";
    public const string TypeLabel          = "Tip:";
    public const string CategoryLabelColon = "Kategori:";
    public const string CategoryPh         = "ör. Minikler Erkekler";
    public const string WeightLabelColon   = "Siklet (kg):";
    public const string WeightPh           = "ör. 40";
    public const string GenderLabel        = "Cinsiyet:";
    public const string PositionLabel      = "Pozisyon/Görev:";
    public const string PositionPh         = "ör. Başantrenör (opsiyonel)";
    public const string PhotoLabel         = "Fotoğraf:";
    public const string PhotoPh            = "Fotoğraf yolu (opsiyonel)";
    public const string FileSelectBtn      = "Dosya Seç";

    // Athlete edit modal
    public const string AthleteEditTitle = "SPORCU DÜZENLE";

    // Weigh-in page
    public const string WeighInPageTitle       = "RANDOM TARTI KONTROL LİSTESİ";
    public const string TournamentInfoCard     = "Turnuva Bilgileri";
    public const string TournamentNameColon    = "Turnuva Adı:";
    public const string TournamentNameWeighPh  = "Turnuva Adı";
    public const string DateLabelColon         = "Tarih:";
    public const string SelectionMethodCard    = "Seçim Yöntemi:";
    public const string PercentOption          = "Yüzde (%)";
    public const string CountOption            = "Sabit Adet";
    public const string PercentLabel           = "Seçim Yüzdesi:";
    /// <summary>
    /// The suffixes show that a percentage applies within each category, while a fixed count is a
    /// total across the list.
    /// </summary>
    public const string PercentSuffix          = "% (her kategoriden)";
    public const string CountLabel             = "Seçilecek Adet:";
    public const string CountSuffix            = "sporcu (toplam)";
    public const string DistributionCard       = "Dağıtım:";
    /// <summary>
    /// The two distribution captions describe drawing per category or from one pool covering the
    /// whole list.
    /// </summary>
    public const string DistPerGroup           = "Her kategoriden ayrı";
    public const string DistAllGroups          = "Tüm listeden tek havuz";
    public const string RandomSelectBtn        = "⚡  Random Seç";
    public const string ExportPdfBtn           = "📄  PDF Oluştur";
    public const string ClearBtn               = "Temizle";
    public const string SelectedAthletesTitle  = "SEÇİLEN SPORCULAR";
    public const string ColNumber              = "#";
    public const string ColSignature           = "İmza";

    // Settings page
    public const string SettingsTitle    = "Ayarlar";
    public const string SettingsSubtitle = "Uygulama tercihleri ve lisans bilgileri";
    public const string SettingsLanguage = "Dil";
    public const string SettingsLangTR   = "Türkçe";
    /// <summary>
    /// The language names are Turkish and English, while every other text here is fixed Turkish, so
    /// any language switch has to happen outside this class.
    /// </summary>
    public const string SettingsLangEN   = "English";
    public const string SettingsLicense  = "Lisans Bilgisi";
    public const string SettingsVersion  = "Sürüm";

    // Settings page sections
    public const string ThemeSectionTitle = "TEMA / THEME";
    public const string ThemeDark          = "🌙 Koyu";
    public const string ThemeLight         = "☀\uFE0F Açık";
    public const string ThemeActive        = "Aktif:";
    public const string LangSectionTitle   = "DİL / LANGUAGE";
    /// <summary>
    /// Each flag is two regional-indicator code points, each a surrogate pair, so the flag alone
    /// adds four UTF-16 chars before the name.
    /// </summary>
    public const string LangTurkish        = "🇹🇷 Türkçe";
    public const string LangEnglish        = "🇬🇧 English";
    public const string LangSelected       = "Seçili:";
    public const string LicenseSectionTitle = "LİSANS";
    public const string AboutSectionTitle  = "HAKKINDA";
    public const string AboutApp           = "RensaBex";
    public const string AboutPlatform      = "Windows · macOS";

    // Card Designer page
    public const string CardDesignerTitle  = "Kart Tasarımcısı";
    public const string CardSizeSect       = "KART BOYUTU";
    public const string CardWidthLabel     = "Genişlik (cm):";
    public const string CardHeightLabel    = "Yükseklik (cm):";
    public const string BgSectionTitle     = "ARKA PLAN";
    public const string HeaderBlockTitle   = "BAŞLIK BLOĞU (Logolar + Turnuva Adı)";
    public const string HeaderBgLabel      = "Başlık arka plan:";
    public const string HeaderLineColor    = "Alt çizgi rengi:";
    public const string ShowTournamentName = "Turnuva adı";
    public const string ShowDate           = "Tarih";
    public const string ContentAreaTitle   = "İÇERİK ALANI";
    /// <summary>
    /// The label itself tells the user which color notations to type, rgba or hex; FooterBgLabel
    /// repeats the same wording.
    /// </summary>
    public const string ContentBgLabel     = "Arka plan (rgba veya #hex):";
    public const string ContentSeparator  = "Ayraç çizgi rengi:";
    public const string PhotoBlockTitle    = "FOTOĞRAF BLOĞU";
    public const string PhotoWidthLabel    = "Genişlik (cm):";
    public const string PhotoHeightLabel   = "Yükseklik (cm):";
    public const string PhotoBorderLabel   = "Çerçeve rengi:";
    public const string NameBlockTitle     = "İSİM BLOĞU";
    /// <summary>
    /// Font sizes are labelled in pixels, while card and photo dimensions above are in centimetres.
    /// </summary>
    public const string FontSizeLabel      = "Font boyutu (px):";
    public const string ColorLabel         = "Renk:";
    public const string ClubBlockTitle     = "KULÜP BLOĞU";
    public const string OtherBlocksTitle   = "DİĞER BLOKLAR";
    public const string ShowInfoLines      = "Bilgi satırları (Kategori / Siklet / Pozisyon)";
    /// <summary>
    /// Lists the three badge types in capitals as they appear in the label text.
    /// </summary>
    public const string ShowTypeBadge      = "Tip rozeti (SPORCU / ANTRENÖR / HAKEM)";
    public const string ShowQrCode         = "QR kod";
    public const string FooterBlockTitle   = "ALT BAR (Footer)";
    public const string ShowDojoLogo       = "RensaBex logosunu göster";
    public const string FooterBgLabel      = "Arka plan (rgba veya #hex):";
    public const string ResetBtn           = "Sıfırla";
    public const string PreviewBtn         = "Önizle (tarayıcı)";

    // About page
    public const string AboutSoftwareTitle  = "YAZILIM HAKKINDA";
    public const string FeaturesTitle       = "TEMEL ÖZELLİKLER";
    public const string EcosystemTitle      = "DOJO EKOSİSTEMİ";
    public const string DeveloperTitle      = "GELİŞTİRİCİ";
    public const string DeveloperRole       = "Yazılım Geliştirici · Taekwondo Antrenörü";
    public const string DeveloperLocation   = "İstanbul, Türkiye · EST. MMXXIV";
    public const string RightsText          = "Tüm hakları saklıdır. İzinsiz kopyalanamaz ve dağıtılamaz.";
    public const string ThemeDarkLabel      = "Koyu";
    public const string ThemeLightLabel     = "Açık";
    public const string LicenseRemoveLabel  = "Lisansı Kaldır";
    /// <summary>
    /// Sits among mixed entries appended after the About-page labels; the following nav and menu
    /// captions belong to other screens despite their position.
    /// </summary>
    public const string AboutAppLabel       = "Uygulama";  // label key for App field
    public const string NavSicil            = "Sicil Kontrol";
    public const string NavStats            = "İstatistik";
    public const string NavAnimation        = "Kura Animasyonu";
    public const string MenuVisitSite       = "Siteye Ziyaret Et";
    public const string MenuCrashReports    = "Çökme Raporları";
    public const string MenuShowCrashReports= "Çökme Raporlarını Göster";
    public const string MenuShowLastCrash   = "Son Çökme Raporunu Göster";
    public const string MenuReleaseNotes    = "Sürüm Notları";
    public const string DrawPageSubtitle    = "CSV dosyasından sporcu listesi yükle, kategori seç, kura oluştur";
    /// <summary>
    /// Long marketing paragraphs are kept as single literals, so line wrapping is left entirely to
    /// the displaying control.
    /// </summary>
    public const string AboutDesc1  = "RensaBex, taekwondo federasyonları ve kulüpler için geliştirilmiş profesyonel bir turnuva yönetim sistemidir. Kura çekiminden PDF üretimine, akreditasyondan DAEDO entegrasyonuna kadar turnuva organizasyonunun tüm aşamalarını tek bir ekrandan yönetmenizi sağlar.";
    public const string AboutDesc2  = "Gelişmiş bracket algoritması, aynı kulüp engellemesi, otomatik kort dağılımı ve anlık maç takibi ile organizatörlere zaman kazandırır, sporcular için adil ve şeffaf bir kura süreci sunar.";
    public const string Feature1Title   = "Otomatik Kura Çekimi";
    /// <summary>
    /// The athlete maximum appears only inside this description text; nothing in this class ties it
    /// to a limit in code.
    /// </summary>
    public const string Feature1Desc    = "128'e kadar sporcu, aynı kulüp engeli, seed desteği";
    public const string Feature2Title   = "PDF & Bracket Çıktısı";
    public const string Feature2Desc    = "Profesyonel bracket, akreditasyon ve sporcu listesi PDF";
    public const string Feature3Title   = "DAEDO Entegrasyonu";
    public const string Feature3Desc    = "RensaBex Bridge üzerinden TkStrike maç senkronizasyonu";
    public const string Feature4Title   = "Çoklu Kort Yönetimi";
    /// <summary>
    /// The court range is written with an en dash in the text and is not linked to any court-count
    /// setting here.
    /// </summary>
    public const string Feature4Desc    = "Grupları korta dağıt, eş zamanlı 1–8 kort desteği";
    public const string Feature5Title   = "Sporcu Çağırma (DojoCaller)";
    public const string Feature5Desc    = "Kort ekranlarında sporcu çağırma ve görsel yönetim";
    public const string Feature6Title   = "Tartı Yönetimi (DojoWeight)";
    public const string Feature6Desc    = "Bluetooth terazi entegrasyonu, tartı sonuçları kaydı";
    /// <summary>
    /// The four ecosystem descriptions pair with the help menu entries listed below.
    /// </summary>
    public const string EcoDrawDesc     = "Ana uygulama — kura, PDF, akreditasyon";
    public const string EcoBridgeDesc   = "DAEDO veri köprüsü ve turnuva sunucusu";
    public const string EcoCallerDesc   = "Sporcu çağırma ve kort kontrol ekranı";
    public const string EcoWeightDesc   = "Dijital tartı ve tartım yönetimi";
    public const string DevInstagram    = "Instagram";
    public const string DevEmail        = "E-posta";
    public const string CopyrightText   = "RensaBex © 2024 – 2026  ·  Deniz Aydın";

    // Help page
    public const string HelpMenuTitle      = "KULLANIM KILAVUZU";
    public const string HelpMenuOverview   = "Ekosisteme Genel Bakış";
    public const string HelpMenuRensaBex   = "RensaBex";
    public const string HelpMenuBridge     = "RensaBex Bridge";
    public const string HelpMenuCaller     = "DojoCaller";
    public const string HelpMenuWeight     = "DojoWeight";
    public const string HelpMenuWorkflow   = "Turnuva Günü Akışı";
    public const string HelpMenuCsv        = "CSV Formatı";
    public const string HelpMenuFaq        = "Sık Sorulan Sorular";
    public const string HelpPageTitle      = "Kullanım Kılavuzu";
    /// <summary>
    /// Last constant of the help-page group, which closes the class.
    /// </summary>
    public const string HelpPageSubtitle   = "RensaBex Ekosistemi — Tüm programların çalışma mantığı ve kullanım rehberi";
}
