/*
 * Keeps one SQLite file per tournament under the user's application-data folder and opens every EF
 * Core context on the file made or opened last. EventService creates the event, one Day per date
 * and, from a roster CSV, athletes grouped into categories keyed "gender | category | weight".
 * MatchService mirrors the in-memory draw into those categories: a JSON snapshot of each group, a
 * Match row per real node and the podium as Results. Athletes are linked by full name.
 * CreateTournamentDb or OpenTournamentDb must run before any service call, because CreateContext
 * throws while no file is active.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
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

    /// <summary>
    /// Must run before GetSavedTournaments, since listing a folder that does not exist throws
    /// DirectoryNotFoundException.
    /// </summary>
    public static void Initialize() => Directory.CreateDirectory(TurnuvalarDir);

    /// <summary>The active tournament file; every context is opened on it.</summary>
    private static string? _current;

    /// <summary>A new file "Ad_yyyy-MM-dd.db" (with _2, _3… when taken), made active with its tables.</summary>
    public static string CreateTournamentDb(string name, DateTime date)
    {
        // Each character that is invalid in a file name becomes '_', so a name like "A/B" turns
        // into "A_B" before the date suffix is added.
        var stem = string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)) + date.ToString("_yyyy-MM-dd");
        var path = Path.Combine(TurnuvalarDir, stem + ".db");
        // Tries the suffixes _2, _3 and so on until a name is free, so an existing tournament file
        // is never reused or overwritten.
        for (int i = 2; File.Exists(path); i++) path = Path.Combine(TurnuvalarDir, $"{stem}_{i}.db");
        // _current must be set before CreateContext, which reads it; EnsureCreated then builds the
        // tables in the new file.
        _current = path;
        using var db = CreateContext();
        db.Database.EnsureCreated();
        return path;
    }

    /// <summary>
    /// Only stores the path. Nothing checks that the file exists or has the tables until a context
    /// first uses it.
    /// </summary>
    public static void OpenTournamentDb(string path) => _current = path;

    /// <summary>
    /// Every call returns a new context that the caller must dispose. The services here wrap each
    /// one in using and keep no context between calls.
    /// </summary>
    public static RensaBexDbContext CreateContext() =>
        new(_current ?? throw new InvalidOperationException("Açık turnuva yok."));

    /// <summary>The .db files in TurnuvalarDir, newest first.</summary>
    public static List<TournamentFile> GetSavedTournaments() =>
        new DirectoryInfo(TurnuvalarDir).GetFiles("*.db").OrderByDescending(f => f.LastWriteTimeUtc)
            .Select(f => new TournamentFile
            {
                Name = Path.GetFileNameWithoutExtension(f.Name), Path = f.FullName,
                ModifiedUtc = f.LastWriteTimeUtc, SizeKb = Math.Round(f.Length / 1024.0, 1)
            }).ToList();
}

/// <summary>Events, their days and the imported roster.</summary>
public class EventService
{
    public Event CreateEvent(string name, string city, DateTime start, DateTime end, int courtCount,
        string venue, string logoPath)
    {
        using var db = DatabaseService.CreateContext();
        var ev = new Event
        {
            Name = name, City = city, StartDate = start, EndDate = end, CourtCount = courtCount,
            Venue = venue, LogoPath = logoPath
        };
        db.Events.Add(ev);
        // SaveChanges fills ev.Id from the database, so the returned event carries the key that
        // CreateDays and ImportFromCsv need.
        db.SaveChanges();
        return ev;
    }

    /// <summary>One Day per date from start to end (DayNo 1, 2, …).</summary>
    public void CreateDays(int eventId, DateTime start, DateTime end)
    {
        using var db = DatabaseService.CreateContext();
        int no = 0;
        // Dates are compared without their time. A start and end on the same day give one Day
        // numbered 1, and an end before the start gives none.
        for (var d = start.Date; d <= end.Date; d = d.AddDays(1))
            db.Days.Add(new Day { EventId = eventId, DayNo = ++no, Date = d });
        db.SaveChanges();
    }

    public List<Day> GetDays(int eventId)
    {
        using var db = DatabaseService.CreateContext();
        return db.Days.Where(d => d.EventId == eventId).OrderBy(d => d.DayNo).ToList();
    }

    /// <summary>
    /// The roster replaces the event's athletes and categories (as Load CSV replaces the list); each
    /// gender | category | weight becomes a Category weighed and fought on dayId.
    /// </summary>
    public void ImportFromCsv(int eventId, string csvPath, int dayId)
    {
        var list = CsvService.Load(csvPath);
        using var db = DatabaseService.CreateContext();
        // ExecuteDelete runs straight away against the database, outside the SaveChanges below.
        // The old categories and athletes are therefore already gone if a later step fails.
        db.Categories.Where(c => c.EventId == eventId).ExecuteDelete();
        db.Athletes.Where(a => a.EventId == eventId).ExecuteDelete();
        var cats = new Dictionary<string, Category>();
        foreach (var a in list)
        {
            var ath = new Athlete
            {
                EventId = eventId, FullName = a.AdSoyad, Club = a.Kulup, AgeGroup = a.Kategori,
                WeightClass = a.Siklet, Gender = a.Cinsiyet, ExternalId = a.ServerId
            };
            db.Athletes.Add(ath);
            // For example, Cinsiyet "E", Kategori "Yıldızlar" and Siklet "45" give "E | Yıldızlar
            // | 45". Every athlete with that key joins one Category of that Name, which
            // MatchService later finds by the same string used as a group key.
            var key = $"{a.Cinsiyet} | {a.Kategori} | {a.Siklet}";
            if (!cats.TryGetValue(key, out var cat))
                db.Categories.Add(cats[key] = cat = MatchService.NewCategory(eventId, key, dayId));
            // The join row refers to the athlete object, not an id. EF fills both keys when the
            // single SaveChanges inserts everything together.
            cat.CategoryAthletes.Add(new CategoryAthlete { Athlete = ath });
        }
        db.SaveChanges();
    }
}

/// <summary>The draw, its matches and results in the tournament database.</summary>
public class MatchService
{
    /// <summary>
    /// Each group's category (made on the event's first day when the import has none) gets its
    /// bracket snapshot and a fresh set of matches.
    /// </summary>
    public void SaveDrawToDb(int eventId, Models.TournamentState state)
    {
        using var db = DatabaseService.CreateContext();
        // Takes the lowest-numbered day of the event. With no days, FirstOrDefault gives 0, and
        // new categories then carry day id 0.
        var dayId = db.Days.Where(d => d.EventId == eventId).OrderBy(d => d.DayNo).Select(d => d.Id).FirstOrDefault();
        foreach (var grp in state.Groups.Values)
        {
            var cat = Load(db, eventId, grp.GroupKey);
            if (cat is null) db.Categories.Add(cat = NewCategory(eventId, grp.GroupKey, dayId));
            // Old matches are deleted and the collection emptied, so Sync adds a fresh Match for
            // every node instead of updating rows from an earlier draw.
            db.Matches.RemoveRange(cat.Matches);
            cat.Matches.Clear();
            Sync(db, eventId, cat, grp);
        }
        db.SaveChanges();
    }

    public void SaveMatchResult(int eventId, int matchNo, bool blueWins, Models.TournamentState? state)
    {
        using var db = DatabaseService.CreateContext();
        // Category is included because its Name is read below. Only the first match with this
        // number in the event is taken.
        var m = db.Matches.Include(x => x.Category).FirstOrDefault(x => x.Category.EventId == eventId && x.MatchNo == matchNo);
        if (m is null) return;
        // The winner comes from the stored side ids. If that side matched no athlete, WinnerId
        // stays null even though Status becomes Done.
        m.WinnerId = blueWins ? m.BlueId : m.RedId;
        m.Status   = MatchStatus.Done;
        m.EndedAt  = DateTime.UtcNow;
        // When a state is given, the group holding this match is synced again. Sync then
        // recomputes WinnerId and Status from the node's own Winner, replacing the values just
        // set.
        var grp = state?.Groups.Values.FirstOrDefault(g => g.Get(matchNo) is not null);
        if (grp is not null) Sync(db, eventId, Load(db, eventId, m.Category.Name)!, grp);
        db.SaveChanges();
    }

    public void ResetMatchResult(int eventId, int matchNo)
    {
        using var db = DatabaseService.CreateContext();
        // Only this row is reset; the category's snapshot, status and Results stay as they were.
        var m = db.Matches.FirstOrDefault(x => x.Category.EventId == eventId && x.MatchNo == matchNo);
        if (m is null) return;
        m.WinnerId = null;
        m.Status   = MatchStatus.Pending;
        m.EndedAt  = null;
        db.SaveChanges();
    }

    public void UpdateBracketSnapshot(int eventId, string groupKey, Models.TGroup grp)
    {
        using var db = DatabaseService.CreateContext();
        var cat = Load(db, eventId, groupKey);
        if (cat is null) return;
        Sync(db, eventId, cat, grp);
        db.SaveChanges();
    }

    /// <summary>The TGroup a snapshot holds; null when it is not readable.</summary>
    public static Models.TGroup? DeserializeGroup(string json)
    {
        // Malformed JSON, or JSON that does not fit TGroup, gives null. The literal "null" also
        // gives null.
        try { return JsonSerializer.Deserialize<Models.TGroup>(json); }
        catch (JsonException) { return null; }
    }

    internal static Category NewCategory(int eventId, string key, int dayId)
    {
        // Splits on the same " | " that ImportFromCsv joins with. A shorter key leaves the later
        // parts empty: "E" gives Gender "E" with AgeGroup and WeightClass "".
        var p = key.Split(" | ");
        return new Category
        {
            EventId = eventId, Name = key, Gender = p[0], AgeGroup = p.ElementAtOrDefault(1) ?? "",
            WeightClass = p.ElementAtOrDefault(2) ?? "", WeighInDayId = dayId, CompetitionDayId = dayId
        };
    }

    /// <summary>
    /// Matches and Results are loaded too, because Sync edits both collections in place.
    /// </summary>
    private static Category? Load(RensaBexDbContext db, int eventId, string groupKey) =>
        db.Categories.Include(c => c.Matches).Include(c => c.Results)
            .FirstOrDefault(c => c.EventId == eventId && c.Name == groupKey);

    /// <summary>
    /// Writes the group into its category: the snapshot, a Match per real node (athletes and
    /// winner by name), the podium as Results and the status.
    /// </summary>
    private static void Sync(RensaBexDbContext db, int eventId, Category cat, Models.TGroup grp)
    {
        // Athletes are matched by full name only. GroupBy keeps ToDictionary from failing on
        // duplicate names, and a shared name maps to the first athlete's id.
        var ids = db.Athletes.Where(a => a.EventId == eventId).AsEnumerable()
            .GroupBy(a => a.FullName).ToDictionary(g => g.Key, g => g.First().Id);
        int? Id(string? name) => name is not null && ids.TryGetValue(name, out var id) ? id : null;

        cat.BracketSnapshot = JsonSerializer.Serialize(grp);
        cat.Court  = grp.CourtNo;
        // A champion name means Finished. Otherwise, any played node that is not a bye means
        // Running. With neither, the category is Drawn.
        cat.Status = grp.First.Length > 0 ? CategoryStatus.Finished
            : grp.Nodes.Any(n => n.IsPlayed && !n.IsBye) ? CategoryStatus.Running : CategoryStatus.Drawn;
        // Virtual nodes and nodes numbered 0 or below get no row. An existing row with the same
        // MatchNo is updated in place, and rows for numbers no longer in the group are left alone.
        foreach (var n in grp.Nodes.Where(n => !n.IsVirtual && n.MatchNo > 0))
        {
            var m = cat.Matches.FirstOrDefault(x => x.MatchNo == n.MatchNo);
            if (m is null) cat.Matches.Add(m = new Match { MatchNo = n.MatchNo });
            m.Round   = n.Round;
            m.Court   = grp.CourtNo;
            m.BlueId  = Id(n.BlueAd);
            m.RedId   = Id(n.RedAd);
            // Only "BLUE" or "RED" pick a winner id. An empty Winner means Pending, and any other
            // value gives Done with no winner id.
            m.WinnerId = n.Winner == "BLUE" ? m.BlueId : n.Winner == "RED" ? m.RedId : null;
            m.Status  = n.Winner == "" ? MatchStatus.Pending : MatchStatus.Done;
        }
        // Results are rebuilt from scratch on every sync, so a podium change never leaves old
        // places behind.
        db.Results.RemoveRange(cat.Results);
        cat.Results.Clear();
        // For example, First "A", Second "" and Third ["C", ""] give A in place 1 and C in place
        // 3; empty names are dropped.
        var podium = new[] { (grp.First, 1), (grp.Second, 2) }.Concat(grp.Third.Select(t => (t, 3)));
        foreach (var (name, place) in podium.Where(p => p.Item1.Length > 0))
            cat.Results.Add(new Result { AthleteName = name, AthleteId = Id(name), Place = place });
    }
}
