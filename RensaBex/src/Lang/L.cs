namespace RensaBex.Lang;

/// <summary>
/// The interface language, "tr" or "en". Get(key) gives the constant of that name in Strings (tr)
/// or StringsEn (en), or the key itself when neither holds it.
/// </summary>
public static class L
{
    public static string Current { get; private set; } = "tr";

    public static void SetLanguage(string lang)
    {
        Current = lang == "en" ? "en" : "tr";
        Lm.I.RefreshTexts();
    }

    public static string Get(string key) => TryGet(key, out var text) ? text : key;

    public static bool TryGet(string key, out string text)
    {
        text = (Current == "en" ? typeof(StringsEn) : typeof(Strings)).GetField(key)?.GetRawConstantValue() as string ?? "";
        return text.Length > 0;
    }
}

/// <summary>
/// The XAML source of translated texts: the LocalizationManager, whose named texts and indexer
/// fall back to Strings/StringsEn through L.
/// </summary>
public static class Lm
{
    public static LocalizationManager I => LocalizationManager.Instance;

    /// <summary>Indexer keys the views use, mapped to their names in Strings/StringsEn.</summary>
    internal static readonly Dictionary<string, string> Aliases = new()
    {
        ["OpenTournament"]         = nameof(Strings.OpenTournamentTitle),
        ["YourTournaments"]        = nameof(Strings.SavedTournaments),
        ["OpenTournamentSubtitle"] = nameof(Strings.OpenTournamentSub),
        ["NoSavedTournaments"]     = nameof(Strings.EmptyTournamentsMsg),
        ["NewTournament"]          = nameof(Strings.NewTournamentTitle),
    };
}
