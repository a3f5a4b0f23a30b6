using RensaBex.Models.Db;

namespace RensaBex.Services;

/// <summary>A saved tournament file.</summary>
public class TournamentFile
{
    public string Name { get; set; } = "";
    public string Path { get; set; } = "";
    public DateTime ModifiedUtc { get; set; }
    public double SizeKb { get; set; }
}

/// <summary>What the new-tournament dialog created.</summary>
public class NewTournamentResult
{
    public string Name { get; set; } = "";
    public string City { get; set; } = "";
    public string Venue { get; set; } = "";
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int CourtCount { get; set; }
    public string DbPath { get; set; } = "";
    public int EventId { get; set; }
}

/// <summary>The tournament databases: one SQLite file per tournament in TurnuvalarDir.</summary>
public static class DatabaseService
{
    public static string TurnuvalarDir { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RensaBex", "Turnuvalar");

    public static void Initialize() => Directory.CreateDirectory(TurnuvalarDir);

    public static string CreateTournamentDb(string name, DateTime date) => throw new NotImplementedException("issue #6");
    public static void OpenTournamentDb(string path) => throw new NotImplementedException("issue #6");
    public static RensaBexDbContext CreateContext() => throw new NotImplementedException("issue #6");
    public static List<TournamentFile> GetSavedTournaments() => throw new NotImplementedException("issue #6");
}

/// <summary>Events, their days and the imported roster.</summary>
public class EventService
{
    public Event CreateEvent(string name, string city, DateTime start, DateTime end, int courtCount,
        string venue, string logoPath) => throw new NotImplementedException("issue #6");
    public void CreateDays(int eventId, DateTime start, DateTime end) => throw new NotImplementedException("issue #6");
    public List<Day> GetDays(int eventId) => throw new NotImplementedException("issue #6");
    public void ImportFromCsv(int eventId, string csvPath, int dayId) => throw new NotImplementedException("issue #6");
}

/// <summary>The draw, its matches and results in the tournament database.</summary>
public class MatchService
{
    public void SaveDrawToDb(int eventId, Models.TournamentState state) => throw new NotImplementedException("issue #6");
    public void SaveMatchResult(int eventId, int matchNo, bool blueWins, Models.TournamentState? state) =>
        throw new NotImplementedException("issue #6");
    public void ResetMatchResult(int eventId, int matchNo) => throw new NotImplementedException("issue #6");
    public void UpdateBracketSnapshot(int eventId, string groupKey, Models.TGroup grp) =>
        throw new NotImplementedException("issue #6");
    public static Models.TGroup? DeserializeGroup(string json) => throw new NotImplementedException("issue #6");
}
