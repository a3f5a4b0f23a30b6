/*
 * Holds the English text of the user interface as a static class of string constants, grouped by
 * screen, dialog or menu. Nothing here runs. Other code reads a constant by name, and two values,
 * UpdateAvailable and DemoRemaining, are templates with a {0} slot that a caller fills. Many keys
 * share the same text; for example, five keys read "Generate Draw". Because each is its own
 * constant, one screen can be reworded without changing the others. Emoji and non-ASCII characters
 * such as the em dash are part of the values, so the source must keep a Unicode encoding.
 */
namespace RensaBex.Lang;

/// <summary>
/// English UI text, one const per label. Values are compile-time constants, so changing one needs
/// the code that reads it rebuilt too.
/// </summary>
public static class StringsEn
{
    // ── Uygulama ─────────────────────────────────────────────────────────────
    public const string AppName    = "RensaBex";
    /// <summary>
    /// AppName holds the same word as AboutApp and HelpMenuRensaBex, but each is its own constant,
    /// so changing the product name means editing all three.
    /// </summary>
    public const string AppTagline = "Draw Smart. Compete Fair.";

    // ── Ortak ────────────────────────────────────────────────────────────────
    public const string Ok      = "OK";
    /// <summary>
    /// These are general-purpose button and status texts not tied to one screen. Screen-specific
    /// buttons such as DrawNowBtn or CreateTournamentBtn have their own keys.
    /// </summary>
    public const string Cancel  = "Cancel";
    public const string Save    = "Save";
    public const string Close   = "Close";
    /// <summary>
    /// The trailing dots are three full stops, not the single ellipsis character.
    /// </summary>
    public const string Loading = "Loading...";
    public const string Error   = "Error";
    /// <summary>
    /// Emoji such as this folder sit outside the Basic Multilingual Plane, so each takes two UTF-16
    /// chars, and string.Length counts it as 2. Any width or truncation logic based on Length sees
    /// that.
    /// </summary>
    public const string Browse  = "📁 Browse";
    /// <summary>
    /// Edit and Delete put two spaces between the icon and the word, while Browse has one. The
    /// spacing is part of the value and shows exactly as written.
    /// </summary>
    public const string Edit    = "✏  Edit";
    public const string Delete  = "🗑  Delete";
    /// <summary>
    /// The selection actions carry no icon prefix, unlike Delete just above.
    /// </summary>
    public const string SelectAll  = "Select All";
    public const string Deselect   = "Deselect";
    public const string DeleteSelected = "Delete Selected";

    // ── Lisans ───────────────────────────────────────────────────────────────
    public const string LicenseTitle      = "License Activation";
    public const string LicensePrompt     = "Please enter your license key.";
    public const string LicenseKey        = "License Key";
    public const string LicenseActivate   = "Activate";
    public const string LicenseTryDemo    = "Use as Demo";
    /// <summary>
    /// The four failure texts for invalid, expired, suspended and revoked keys are separate, so a
    /// caller picks one per outcome. Only the suspended text points the user to support.
    /// </summary>
    public const string LicenseInvalid    = "Invalid license key.";
    public const string LicenseExpired    = "License has expired.";
    public const string LicenseSuspended  = "Your license is suspended. Please contact support.";
    public const string LicenseRevoked    = "Your license has been revoked.";
    /// <summary>
    /// This is the one success text in the group. It ends with an exclamation mark, where the
    /// failure texts end with a full stop.
    /// </summary>
    public const string LicenseActivated  = "License activated successfully!";

    // ── Sidebar / Menü ───────────────────────────────────────────────────────
    public const string NavHome           = "Home";
    /// <summary>
    /// NavAthletes, DrawAthletes and the lowercase Athletes below hold the same word under three
    /// keys. Choose by the casing and place needed.
    /// </summary>
    public const string NavAthletes       = "Athletes";
    public const string NavNewTournament  = "New Tournament";
    public const string NavOpenTournament = "Open Tournament";
    /// <summary>
    /// NavLoadCsv and DrawLoadCsv both read "Load CSV", and NavDraw matches the Draw page's button
    /// keys. Separate constants let a menu entry be reworded without touching the page.
    /// </summary>
    public const string NavLoadCsv        = "Load CSV";
    public const string NavDraw           = "Generate Draw";
    public const string NavSavePdf        = "Save PDF";
    public const string NavTournament     = "Manage Tournament";
    public const string NavWeighIn        = "Random Weigh-In";
    public const string NavAccreditation  = "Accreditation";
    /// <summary>
    /// This key is named for settings but shows "License"; screens use it for the license entry,
    /// and SettingsTitle holds the "Settings" label.
    /// </summary>
    public const string NavSettings       = "License";
    /// <summary>
    /// NavAbout and MenuAbout hold the same text under two keys.
    /// </summary>
    public const string NavAbout          = "About";
    public const string NavOutputFolder   = "Output Folder";

    // ── Top bar ──────────────────────────────────────────────────────────────
    public const string TopBarGroup       = "Group:";
    public const string PlaceholderMsg    = "This feature will be added soon";

    // ── Draw sayfası ─────────────────────────────────────────────────────────
    public const string DrawCreateHeader  = "Generate Draw";
    public const string DrawPageSubtitle  = "Load athlete list from CSV, select a category, generate the draw";
    /// <summary>
    /// ColBlue and ColRed name the two sides of each match. BlueWinBtn and RedWinBtn further down
    /// use the same two colours, so renaming a side means changing both groups.
    /// </summary>
    public const string ColMatchNo        = "Match#";
    public const string ColBlue           = "Blue";
    public const string ColClub           = "Club";
    public const string ColRed            = "Red";
    /// <summary>
    /// BYE is the tournament term for a slot with no opponent, where the other athlete advances
    /// without a bout. It is written in capitals, unlike the other column headers.
    /// </summary>
    public const string ColBye            = "BYE";
    public const string BracketViewBtn    = "View Bracket";
    public const string PdfExportTip      = "Save draw list as PDF";
    public const string DrawCreateBtn     = "Generate Draw";
    /// <summary>
    /// The hint quotes the button label, so it must stay in step with DrawCreateBtn. Otherwise it
    /// points to a label that no longer exists on screen.
    /// </summary>
    public const string DrawCreateHint    = "Select a group above and click 'Generate Draw'";
    public const string DrawError         = "Draw error";
    public const string DrawTitle         = "Draw";
    public const string SelectCsvFile     = "Select CSV File";
    public const string CsvOpenBtn        = "Open CSV";
    /// <summary>
    /// This value is lowercase, unlike DrawAthletes and NavAthletes, which capitalise the same
    /// word.
    /// </summary>
    public const string Athletes          = "athletes";
    /// <summary>
    /// NoAthletesFound speaks of a file that was read and held none. DrawNoAthletes tells the user
    /// to load one. Both cover an empty list but in different situations.
    /// </summary>
    public const string NoAthletesFound   = "No athletes found in file.";
    /// <summary>
    /// ReadError, DrawError and Error are bare captions with no {0} slot, so any detail such as an
    /// exception message has to be joined on by the caller.
    /// </summary>
    public const string ReadError         = "Read error";

    // ── Accreditation Page ────────────────────────────────────────────────────
    public const string AccredPageTitle    = "ACCREDITATION CARD SYSTEM";
    /// <summary>
    /// The capitals in these headings are in the values themselves; nothing in this class changes
    /// case.
    /// </summary>
    public const string LogoSettingsTitle  = "LOGO & TOURNAMENT SETTINGS";
    /// <summary>
    /// TournamentDateLabelShort and DateLabelColon share "Date:", and FilterClub matches
    /// ClubLabelColon. Each pair is two independent constants, so editing one leaves its twin
    /// unchanged.
    /// </summary>
    public const string TournamentDateLabelShort = "Date:";
    public const string FilterClub         = "Club:";
    public const string FilterType         = "Type:";
    public const string ColType            = "Type";
    /// <summary>
    /// This single header covers both category and weight in kilograms, joined by a slash.
    /// </summary>
    public const string ColWeightCat       = "Cat/kg";

    // ── Koş sayfası ──────────────────────────────────────────────────────────
    public const string NavSicil          = "Registration Check";
    public const string NavStats          = "Statistics";
    public const string NavAnimation      = "Draw Animation";

    // ── Menü ─────────────────────────────────────────────────────────────────
    public const string MenuTools         = "Tools";
    public const string MenuHelp          = "Help";
    public const string MenuCheckUpdates  = "Check for Updates";
    public const string MenuWhatsNew      = "What's New";
    public const string MenuVisitSite     = "Visit Website";
    public const string MenuAbout         = "About";
    /// <summary>
    /// The three crash-report texts are a group caption and two actions, one for all reports and
    /// one for the latest.
    /// </summary>
    public const string MenuCrashReports  = "Crash Reports";
    public const string MenuShowCrashReports = "Show Crash Reports";
    public const string MenuShowLastCrash = "Show Last Crash Report";
    public const string MenuReleaseNotes = "Release Notes";

    // ── Status ───────────────────────────────────────────────────────────────
    public const string UpdateAvailable   = "Update available — v{0}";
    /// <summary>
    /// UpdateAvailable just above has a {0} slot after a literal v. The argument should be the
    /// version number alone, or the text shows the v twice, and literal braces added to it would
    /// need doubling under string.Format. The podium texts each begin with a medal emoji that
    /// counts as two UTF-16 chars.
    /// </summary>
    public const string PodiumFirst       = "🥇 1st Place";
    public const string PodiumSecond      = "🥈 2nd Place";
    public const string PodiumThird       = "🥉 3rd Place";

    // ── Athletes sayfası ──────────────────────────────────────────────────────
    public const string AthleteListHeader   = "Athlete List";
    public const string SearchPlaceholder   = "Search...";
    /// <summary>
    /// The count captions and the Stats labels below cover the same three figures in two styles:
    /// capitals with no colon, and title case ending in a colon.
    /// </summary>
    public const string CountLabelAthlete   = "ATHLETES";
    public const string CountLabelGroup     = "GROUPS";
    public const string CountLabelWeight    = "WEIGHT";
    public const string StatsAthlete        = "Athletes:";
    public const string StatsGroup          = "Groups:";
    public const string StatsWeight         = "Weight Classes:";
    /// <summary>
    /// This message names the Load CSV action, so it should match NavLoadCsv and DrawLoadCsv, which
    /// both hold that text.
    /// </summary>
    public const string EmptyAthleteMsg     = "Click Load CSV to import the athlete list";
    public const string DrawLoadCsv         = "Load CSV";
    /// <summary>
    /// Random and manual draw have separate keys. DrawGenerate repeats the "Generate Draw" text
    /// held by four other keys.
    /// </summary>
    public const string DrawRandom          = "Random Draw";
    public const string DrawManual          = "Manual Draw";
    public const string DrawGenerate        = "Generate Draw";
    public const string DrawAthletes        = "Athletes";
    /// <summary>
    /// DrawGroups holds the singular "Group" although the key is plural. The value, not the name,
    /// is what appears.
    /// </summary>
    public const string DrawGroups          = "Group";
    public const string DrawNoAthletes      = "Load athletes from a CSV file.";
    /// <summary>
    /// This is the same word as the watermark named in LicenseDemoDesc. If the watermark text
    /// changes, that description still says DEMO.
    /// </summary>
    public const string DrawDemoWatermark   = "DEMO";
    /// <summary>
    /// ColWeight names no unit, whereas WeightLabelColon in the edit dialog states kilograms.
    /// </summary>
    public const string ColFullName     = "Full Name";
    public const string ColCategory     = "Category";
    public const string ColWeight       = "Weight";
    public const string ColGender       = "Gender";

    // ── Turnuva Yönetim sayfası ───────────────────────────────────────────────
    public const string TournamentMgmtHeader  = "Manage Tournament";
    public const string MatchListBtn          = "Match List";
    public const string OpenInBrowserBtn      = "Open in Browser";
    public const string OpenInBrowserTip      = "Open bracket in browser (HTML)";
    public const string NewDrawBtn            = "New Draw";
    /// <summary>
    /// This message sends the user to the Draw page by name, so it should keep matching the Draw
    /// page titles.
    /// </summary>
    public const string EmptyTournamentMsg    = "Generate a draw from the Draw page";

    // ── Kura Ayarları (dialog) ────────────────────────────────────────────────
    public const string DrawSettingsTitle    = "Draw Settings";
    /// <summary>
    /// The dialog's fields are court count, name, date and logo. The word "optional" in LogoLabel
    /// is the only mark in this group that a field may be left blank, since none of these labels
    /// uses an asterisk.
    /// </summary>
    public const string DrawSettingsSubtitle = "Please fill in the tournament details.";
    public const string CourtCountLabel      = "Court Count";
    public const string TournamentNameLabel  = "Tournament Name";
    public const string TournamentNamePh     = "Enter tournament name...";
    public const string TournamentDateLabel  = "Tournament Date";
    public const string LogoLabel            = "Logo (optional)";
    public const string LogoPlaceholder      = "Logo file path...";
    /// <summary>
    /// Another "Generate Draw" key for the same action, here as the dialog's confirm button.
    /// </summary>
    public const string DrawNowBtn           = "Generate Draw";

    // ── Yeni Turnuva ─────────────────────────────────────────────────────────
    public const string NewTournamentTitle    = "New Tournament";
    /// <summary>
    /// In the new-tournament form, an asterisk ends the labels of required fields (name, start date
    /// and end date), while City and Venue have none.
    /// </summary>
    public const string NewTournamentForm     = "Create New Tournament";
    public const string NewTournamentSub      = "Enter tournament details";
    public const string TournamentNameReq     = "Tournament Name *";
    public const string TournamentNameExample = "e.g. National Taekwondo Championship 2026";
    public const string CityLabel             = "City";
    public const string CityPh                = "Istanbul";
    public const string VenueLabel            = "Venue";
    public const string VenuePh               = "Sports Hall";
    public const string StartDateLabel        = "Start Date *";
    public const string EndDateLabel          = "End Date *";
    public const string CreateTournamentBtn   = "Create Tournament";

    // ── Turnuva Aç ───────────────────────────────────────────────────────────
    public const string OpenTournamentTitle   = "Open Tournament";
    public const string SavedTournaments      = "Saved Tournaments";
    public const string OpenTournamentSub     = "Select a tournament to open";
    /// <summary>
    /// The \n splits the message into two lines; the view must allow wrapping or multi-line text
    /// for the second line to show.
    /// </summary>
    public const string EmptyTournamentsMsg   = "No saved tournaments yet.\nLoad a CSV and generate a draw to create one.";
    /// <summary>
    /// Trailing dots on an action follow the common menu convention that it opens a further dialog
    /// before anything happens.
    /// </summary>
    public const string OpenFromFileBtn       = "Open from File...";

    // ── Maç Yönetim ──────────────────────────────────────────────────────────
    public const string MatchManageTitle  = "Manage Match";
    /// <summary>
    /// The circle emoji give each win button its side's colour within the text itself, matching
    /// ColBlue and ColRed above.
    /// </summary>
    public const string BlueWinBtn        = "🔵 BLUE WINS";
    public const string RedWinBtn         = "🔴 RED WINS";
    public const string WinnerLabel       = "✓ WINNER";
    public const string ResetWinnerBtn    = "⟳ Reset Winner";
    public const string PrintSlipBtn      = "🖨 Print Referee Slip";

    // ── Lisans sayfası ───────────────────────────────────────────────────────
    public const string LicenseKeyTab       = "License Key";
    /// <summary>
    /// LicenseDemoTab and DemoStart both read "Start Demo", and LicenseTryDemo above offers demo
    /// use in other words. All three are separate keys.
    /// </summary>
    public const string LicenseDemoTab      = "Start Demo";
    /// <summary>
    /// Placeholder shows the expected key layout: four groups of four characters joined by hyphens.
    /// </summary>
    public const string LicenseKeyPlaceholder = "XXXX-XXXX-XXXX-XXXX";
    public const string LicenseKeyDesc      = "Enter your license key and activate.";
    /// <summary>
    /// The 30-day figure here and in DemoRegSubtitle is plain text; changing the trial length means
    /// editing both strings by hand.
    /// </summary>
    public const string LicenseDemoDesc     = "30-day free trial. PDF files will have a DEMO watermark.";
    /// <summary>
    /// This is a second tagline for the license screen; AppTagline at the top holds different text.
    /// </summary>
    public const string AppTaglineLicense   = "Taekwondo Draw & Tournament Management";
    public const string FooterCopyright     = "RensaBex © 2026 — All rights reserved.";
    /// <summary>
    /// The text ends in a colon like the other captions, so it reads as a label for a folder shown
    /// beside it.
    /// </summary>
    public const string FWarning            = "Active database folder:";

    // ── Lisans durum ─────────────────────────────────────────────────────────
    public const string LicenseUnlicensed   = "UNLICENSED";
    /// <summary>
    /// LicenseUnlicensed just above and NoLicense further down hold the same word, one in capitals
    /// and one in title case.
    /// </summary>
    public const string DemoBuyLicense      = "Buy License";
    public const string DemoEnterKey        = "Enter License Key";
    /// <summary>
    /// {0} takes the number of demo days left and is filled by string.Format; keep exactly one
    /// placeholder.
    /// </summary>
    public const string DemoRemaining        = "Demo Mode — {0} days remaining";
    /// <summary>
    /// DemoExpired has no {0}, so unlike DemoRemaining it takes no argument.
    /// </summary>
    public const string DemoExpired          = "Demo period has expired. Please purchase a license.";
    public const string LicenseRemove        = "🗑 Remove License";

    // ── Settings sayfası ─────────────────────────────────────────────────────
    public const string SettingsTitle   = "Settings";
    public const string SettingsSubtitle= "App preferences and license info";
    public const string SettingsLanguage= "Language";
    /// <summary>
    /// Language names are written in their own language, so SettingsLangTR keeps Turkish letters
    /// such as ü and ç inside the English text. LangTurkish below adds a flag in front.
    /// </summary>
    public const string SettingsLangTR  = "Türkçe";
    public const string SettingsLangEN  = "English";
    public const string SettingsLicense = "License Info";
    public const string SettingsVersion = "Version";
    /// <summary>
    /// DaysLeft holds no number and only reads correctly after one; for example, 12 followed by
    /// DaysLeft gives "12 days left". DemoRemaining instead carries the count through its {0} slot.
    /// </summary>
    public const string Demo      = "Demo";
    public const string DaysLeft  = "days left";
    public const string Licensed  = "Licensed";
    public const string NoLicense    = "Unlicensed";

    // ── Demo sayfa sekmeleri ─────────────────────────────────────────────────
    public const string DemoRegTitle     = "Demo Registration";
    public const string DemoRegSubtitle  = "Enter your details to start the 30-day trial.";
    public const string DemoFirstName    = "First Name";
    /// <summary>
    /// The Req keys add " *" to mark a required field. DemoFirstName and DemoEmail are the same
    /// labels without it, and last name, phone and club have no Req form.
    /// </summary>
    public const string DemoFirstNameReq = "First Name *";
    public const string DemoFirstNamePh  = "Your first name";
    public const string DemoLastName     = "Last Name";
    public const string DemoLastNamePh   = "Your last name";
    public const string DemoEmail        = "Email";
    public const string DemoEmailReq     = "Email *";
    public const string DemoEmailPh      = "example@mail.com";
    public const string DemoPhone        = "Phone";
    /// <summary>
    /// In this hint the letters x stand as digit slots in the sample pattern.
    /// </summary>
    public const string DemoPhonePh      = "+1 xxx xxx xxxx";
    public const string DemoClub         = "Club / Organization";
    public const string DemoClubPh       = "Sports Club";
    public const string DemoStart        = "Start Demo";

    // ── PDF Kart ─────────────────────────────────────────────────────────────
    public const string FileCardLabel     = "FILE";
    /// <summary>
    /// Each card caption has an empty-state text: NoFileMsg pairs with FILE, and NoCategoryMsg with
    /// CATEGORIES.
    /// </summary>
    public const string NoFileMsg         = "No file selected";
    public const string CategoriesLabel   = "CATEGORIES";
    public const string NoCategoryMsg     = "No categories";
    public const string PdfBtn            = "PDF";
    public const string AccredBtn         = "Accreditation";
    public const string AccredTip         = "Save accreditation cards as PDF";

    // ── Boş çekiliş ──────────────────────────────────────────────────────────
    public const string EmptyDrawHint     = "Select a category and click Generate Draw";

    // ── Manuel Ekleme Bloğu ──────────────────────────────────────────────────
    public const string LogoLeft          = "Left Logo (GSB):";
    /// <summary>
    /// The default file names shown are used when no logo path is given.
    /// </summary>
    public const string LogoLeftPh        = "logo_gsb.png (default)";
    /// <summary>
    /// The three logo slots, left, center and right, each pair a label with a placeholder naming a
    /// default file, all in the same pattern.
    /// </summary>
    public const string LogoMiddle        = "Center Logo (Flag):";
    public const string LogoMiddlePh      = "logo_flag.png (default)";
    public const string LogoRight         = "Right Logo (Fed.):";
    public const string LogoRightPh       = "logo_fed.png (default)";
    public const string BackgroundLabel   = "BACKGROUND:";
    public const string BgWhite           = "White";
    public const string BgPurple          = "Purple";
    public const string BgGrunge          = "Grunge";
    public const string BgCustom          = "Custom";
    /// <summary>
    /// Among the manual-entry hints, only position and photo say "optional"; name and club carry no
    /// such mark.
    /// </summary>
    public const string ManualCardTitle   = "ADD CARD MANUALLY";
    public const string ManualNamePh      = "Full Name";
    public const string ManualClubPh      = "Club / Organization";
    public const string ManualPositionPh  = "Position (optional)";
    public const string ManualPhotoPh     = "Photo path (optional)";
    /// <summary>
    /// Shows the day.month.year order the date field expects, e.g. 05.06.2026.
    /// </summary>
    public const string TournamentDatePh  = "dd.mm.yyyy";
    public const string PhotoSelectBtn    = "Select Photo";
    /// <summary>
    /// The plus sign and the space after it are part of the value.
    /// </summary>
    public const string AddToListBtn      = "+ Add to List";

    // ── Kart Yapısı ───────────────────────────────────────────────────────────
    public const string CreateCardBtn     = "Create Card!";
    public const string CustomDesignTitle = "CUSTOM CARD DESIGN";
    public const string OpenDesignerBtn   = "Open Designer";
    /// <summary>
    /// This arrow lies inside the Basic Multilingual Plane, so unlike the emoji it is a single
    /// UTF-16 char.
    /// </summary>
    public const string ResetDesignBtn    = "↩ Reset to Default";
    public const string UseCustomDesign   = "Use custom design for printing";
    public const string CardSizeTitle     = "CARD SIZE & PAGE LAYOUT";
    public const string CardSizeLabel     = "Card Size:";
    public const string PageLayoutLabel   = "Page Layout:";

    // ── Yazdırma Bloğu ────────────────────────────────────────────────────────
    public const string PrintTitle        = "PRINT";
    /// <summary>
    /// The three print texts name the scopes: the selection, everything, and one club. Which
    /// records each covers is decided by the code that handles them.
    /// </summary>
    public const string PrintSelectedBtn  = "Print Selected";
    public const string PrintAllBtn       = "Print All";
    public const string PrintClubBtn      = "Print Selected Club";

    // ── Kişi Düzenle Dialog ───────────────────────────────────────────────────
    public const string AccredEditTitle   = "EDIT PERSON";
    /// <summary>
    /// The edit-dialog labels end in a colon, while the matching table headers such as ColFullName
    /// and ColCategory do not. The two sets are kept as separate keys.
    /// </summary>
    public const string FullNameLabel     = "Full Name:";
    public const string ClubLabelColon    = "Club:";
    public const string TypeLabel         = "Type:";
    public const string CategoryLabelColon= "Category:";
    /// <summary>
    /// The example hints are plain text. WeightPh is a bare number because WeightLabelColon already
    /// states kilograms.
    /// </summary>
    public const string CategoryPh        = "e.g. Under-14 Male";
    public const string WeightLabelColon  = "Weight (kg):";
    public const string WeightPh          = "e.g. 40";
    public const string GenderLabel       = "Gender:";
    public const string PositionLabel     = "Position/Role:";
    public const string PositionPh        = "e.g. Head Coach (optional)";
    public const string PhotoLabel        = "Photo:";
    public const string PhotoPh           = "Photo path (optional)";
    public const string FileSelectBtn     = "Select File";
    public const string AthleteEditTitle  = "EDIT ATHLETE";

    // ── Random WeighIn Sayfası ────────────────────────────────────────────────
    public const string WeighInPageTitle      = "RANDOM WEIGH-IN CONTROL LIST";
    public const string TournamentInfoCard    = "Tournament Info";
    public const string TournamentNameColon   = "Tournament Name:";
    public const string TournamentNameWeighPh = "Tournament Name";
    public const string DateLabelColon        = "Date:";
    public const string SelectionMethodCard   = "Selection Method:";
    /// <summary>
    /// Each selection mode has a label and a suffix: percentage uses PercentLabel with
    /// PercentSuffix, and fixed count uses CountLabel with CountSuffix.
    /// </summary>
    public const string PercentOption         = "Percentage (%)";
    public const string CountOption           = "Fixed Count";
    public const string PercentLabel          = "Selection Percentage:";
    /// <summary>
    /// Percentage mode picks per category, while CountSuffix says fixed count is a total; the two
    /// labels must keep that difference.
    /// </summary>
    public const string PercentSuffix         = "% (per category)";
    public const string CountLabel            = "Athletes to Select:";
    public const string CountSuffix           = "athletes (total)";
    public const string DistributionCard      = "Distribution:";
    public const string DistPerGroup          = "Separate per category";
    public const string DistAllGroups         = "Single pool from all";
    /// <summary>
    /// The two spaces after each emoji follow the same spacing as Edit and Delete at the top.
    /// </summary>
    public const string RandomSelectBtn       = "⚡  Random Select";
    public const string ExportPdfBtn          = "📄  Generate PDF";
    public const string ClearBtn              = "Clear";
    public const string SelectedAthletesTitle = "SELECTED ATHLETES";
    public const string ColNumber             = "#";
    public const string ColSignature          = "Signature";

    // ── Card Designer ─────────────────────────────────────────────────────────
    public const string CardDesignerTitle   = "Card Designer";
    public const string CardSizeSect        = "CARD SIZE";
    /// <summary>
    /// Units appear only in the label text: centimetres for card and photo sizes, pixels for font
    /// size.
    /// </summary>
    public const string CardWidthLabel      = "Width (cm):";
    public const string CardHeightLabel     = "Height (cm):";
    public const string BgSectionTitle      = "BACKGROUND";
    public const string HeaderBlockTitle    = "HEADER BLOCK (Logos + Tournament Name)";
    public const string HeaderBgLabel       = "Header background:";
    public const string HeaderLineColor     = "Bottom line color:";
    public const string ShowTournamentName  = "Tournament name";
    public const string ShowDate            = "Date";
    public const string ContentAreaTitle    = "CONTENT AREA";
    /// <summary>
    /// Colour fields take either an rgba(...) value or a #hex value, as the label tells the user.
    /// </summary>
    public const string ContentBgLabel      = "Background (rgba or #hex):";
    public const string ContentSeparator    = "Separator line color:";
    public const string PhotoBlockTitle     = "PHOTO BLOCK";
    public const string PhotoWidthLabel     = "Width (cm):";
    public const string PhotoHeightLabel    = "Height (cm):";
    public const string PhotoBorderLabel    = "Border color:";
    public const string NameBlockTitle      = "NAME BLOCK";
    /// <summary>
    /// FontSizeLabel and ColorLabel are not tied to one block; the same two constants can serve
    /// under both NameBlockTitle and ClubBlockTitle.
    /// </summary>
    public const string FontSizeLabel       = "Font size (px):";
    public const string ColorLabel          = "Color:";
    public const string ClubBlockTitle      = "CLUB BLOCK";
    public const string OtherBlocksTitle    = "OTHER BLOCKS";
    public const string ShowInfoLines       = "Info lines (Category / Weight / Position)";
    public const string ShowTypeBadge       = "Type badge (ATHLETE / COACH / REFEREE)";
    public const string ShowQrCode          = "QR code";
    public const string FooterBlockTitle    = "FOOTER BAR";
    /// <summary>
    /// The key says Dojo, but its text names the application's own logo. Use the key as written.
    /// </summary>
    public const string ShowDojoLogo        = "Show RensaBex logo";
    /// <summary>
    /// This has the same text as ContentBgLabel, kept as a separate key for the footer.
    /// </summary>
    public const string FooterBgLabel       = "Background (rgba or #hex):";
    public const string ResetBtn            = "Reset";
    public const string PreviewBtn          = "Preview (browser)";

    // ── Settings Sayfası ──────────────────────────────────────────────────────
    public const string ThemeSectionTitle   = "THEME";
    public const string ThemeDark           = "🌙 Dark";
    public const string ThemeLight          = "☀\uFE0F Light";
    public const string ThemeActive         = "Active:";
    public const string LangSectionTitle    = "LANGUAGE";
    /// <summary>
    /// Each flag is a pair of regional indicator symbols, four UTF-16 chars in all. Some fonts,
    /// notably on Windows, show the two letters instead of a flag.
    /// </summary>
    public const string LangTurkish         = "🇹🇷 Türkçe";
    public const string LangEnglish         = "🇬🇧 English";
    public const string LangSelected        = "Selected:";
    public const string LicenseSectionTitle = "LICENSE";
    public const string AboutSectionTitle   = "ABOUT";
    /// <summary>
    /// These plain labels repeat texts found above with an icon, for example LicenseRemoveLabel
    /// without the bin of LicenseRemove.
    /// </summary>
    public const string ThemeDarkLabel      = "Dark";
    public const string ThemeLightLabel     = "Light";
    public const string LicenseRemoveLabel  = "Remove License";
    public const string AboutAppLabel       = "Application";

    // ── About Sayfası ─────────────────────────────────────────────────────────
    public const string AboutSoftwareTitle  = "ABOUT THE SOFTWARE";
    public const string AboutApp            = "RensaBex";
    public const string AboutPlatform       = "Windows · macOS";
    public const string FeaturesTitle       = "KEY FEATURES";
    public const string EcosystemTitle      = "DOJO ECOSYSTEM";
    public const string DeveloperTitle      = "DEVELOPER";
    public const string DeveloperRole       = "Software Developer · Taekwondo Coach";
    public const string DeveloperLocation   = "Istanbul, Turkey · EST. MMXXIV";
    public const string RightsText          = "All rights reserved. Unauthorized copying or distribution is prohibited.";

    // ── Left Nav ─────────────────────────────────────────────────────────────
    public const string NavHelpPortal = "Help Portal";

    // ── Help Menu ─────────────────────────────────────────────────────────────
    public const string HelpMenuTitle    = "USER GUIDE";
    /// <summary>
    /// There is one help menu entry per topic. HelpMenuRensaBex holds the same text as AppName
    /// under its own key.
    /// </summary>
    public const string HelpMenuOverview = "Ecosystem Overview";
    public const string HelpMenuRensaBex = "RensaBex";
    public const string HelpMenuBridge   = "RensaBex Bridge";
    public const string HelpMenuCaller   = "DojoCaller";
    public const string HelpMenuWeight   = "DojoWeight";
    public const string HelpMenuWorkflow = "Tournament Day Workflow";
    public const string HelpMenuCsv      = "CSV Format";
    public const string HelpMenuFaq      = "FAQ";
    /// <summary>
    /// HelpPageTitle is the title-case form of HelpMenuTitle.
    /// </summary>
    public const string HelpPageTitle    = "User Guide";
    public const string HelpPageSubtitle = "RensaBex Ecosystem — How all programs work and how to use them";
    // ── About Açıklama ────────────────────────────────────────────────────────
    public const string AboutDesc1 = "RensaBex is a professional tournament management system developed for taekwondo federations and clubs. It lets you manage every stage of tournament organization from draw generation to PDF output, accreditation to DAEDO integration — all from a single screen.";
    /// <summary>
    /// AboutDesc1 and AboutDesc2 are whole paragraphs with no \n, so whatever displays them has to
    /// wrap the text to show more than one line.
    /// </summary>
    public const string AboutDesc2 = "The advanced bracket algorithm, same-club prevention, automatic court distribution and real-time match tracking save time for organizers and provide a fair, transparent draw process for athletes.";

    // ── Features ─────────────────────────────────────────────────────────────
    public const string Feature1Title = "Automatic Draw";
    /// <summary>
    /// The 128-athlete limit is only stated here; keep it in step with the draw code.
    /// </summary>
    public const string Feature1Desc  = "Up to 128 athletes, same-club prevention, seed support";
    /// <summary>
    /// Feature texts come in numbered Title and Desc pairs, one to six. Adding a feature means a
    /// new pair with the next number, and it shows only where code reads the new names.
    /// </summary>
    public const string Feature2Title = "PDF & Bracket Output";
    public const string Feature2Desc  = "Professional bracket, accreditation and athlete list PDF";
    public const string Feature3Title = "DAEDO Integration";
    public const string Feature3Desc  = "TkStrike match sync via RensaBex Bridge";
    public const string Feature4Title = "Multi-Court Management";
    /// <summary>
    /// The 1 to 8 court range is only stated here; keep it in step with the limit the court count
    /// input allows.
    /// </summary>
    public const string Feature4Desc  = "Distribute groups to courts, 1–8 courts simultaneously";
    public const string Feature5Title = "Athlete Caller (DojoCaller)";
    public const string Feature5Desc  = "Athlete calling and visual management on court screens";
    public const string Feature6Title = "Weigh-In Management (DojoWeight)";
    public const string Feature6Desc  = "Bluetooth scale integration, weigh-in result recording";

    /// <summary>
    /// These are short descriptions, one per program of the ecosystem. The program names themselves
    /// are in the HelpMenu keys, not here.
    /// </summary>
    public const string EcoDrawDesc   = "Main app — draw, PDF, accreditation";
    public const string EcoBridgeDesc = "DAEDO data bridge and tournament server";
    public const string EcoCallerDesc = "Athlete calling and court control screen";
    public const string EcoWeightDesc = "Digital weigh-in and weight management";

    /// <summary>
    /// These are link captions only; neither value holds a handle or an address.
    /// </summary>
    public const string DevInstagram  = "Instagram";
    public const string DevEmail      = "Email";
    /// <summary>
    /// The two spaces around each separator dot are part of the value.
    /// </summary>
    public const string CopyrightText = "RensaBex © 2024 – 2026  ·  Deniz Yalcin";
}
