/*
 * These are the Entity Framework Core entities of one tournament database. An Event holds its
 * days, athletes and categories, CategoryAthlete ties athletes to categories, and Result keeps
 * podium places. Each context instance is bound to the SQLite file path passed to its constructor.
 * OnModelCreating names the two Category-to-Day links and the three Match-to-Athlete links
 * explicitly, because those navigations share target types.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace RensaBex.Models.Db;

/// <summary>One tournament; each tournament file holds one.</summary>
public class Event
{
    [Key] public int Id { get; set; }
    public string Name { get; set; } = "";
    public string City { get; set; } = "";
    public string Venue { get; set; } = "";
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    /// <summary>
    /// Defaults to 1, so an event created without a court count still has one court.
    /// </summary>
    public int CourtCount { get; set; } = 1;
    public string? LogoPath { get; set; }
    /// <summary>
    /// Set when the object is constructed, in UTC, and not when it is saved.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    public List<Day> Days { get; set; } = new();
    public List<Athlete> Athletes { get; set; } = new();
    public List<Category> Categories { get; set; } = new();
}

/// <summary>A registered athlete of one event, as imported from the roster CSV.</summary>
public class Athlete
{
    [Key] public int Id { get; set; }
    public int EventId { get; set; }
    public string FullName { get; set; } = "";
    public string Club { get; set; } = "";
    public string AgeGroup { get; set; } = "";
    public string WeightClass { get; set; } = "";
    public string Gender { get; set; } = "";
    /// <summary>
    /// ImportFromCsv fills this from the roster row's ServerId.
    /// </summary>
    public string ExternalId { get; set; } = "";

    [ForeignKey(nameof(EventId))]
    public Event Event { get; set; } = null!;
}

/// <summary>An athlete entered in a category, with the draw position.</summary>
public class CategoryAthlete
{
    [Key] public int Id { get; set; }
    public int CategoryId { get; set; }
    public int AthleteId { get; set; }
    /// <summary>
    /// ImportFromCsv does not set this, so imported entries start at 0.
    /// </summary>
    public int Seed { get; set; }

    [ForeignKey(nameof(CategoryId))]
    public Category Category { get; set; } = null!;

    [ForeignKey(nameof(AthleteId))]
    public Athlete Athlete { get; set; } = null!;
}

/// <summary>A podium place of a category (1 = champion).</summary>
public class Result
{
    [Key] public int Id { get; set; }
    public int CategoryId { get; set; }
    /// <summary>
    /// Nullable because Sync stores null when a podium name matches no athlete of the event.
    /// AthleteName still keeps the printed name.
    /// </summary>
    public int? AthleteId { get; set; }
    public string AthleteName { get; set; } = "";
    public int Place { get; set; }

    [ForeignKey(nameof(CategoryId))]
    public Category Category { get; set; } = null!;
}

/// <summary>The tournament database: one SQLite file per tournament.</summary>
public class RensaBexDbContext : DbContext
{
    private readonly string _dbPath;

    /// <summary>
    /// The constructor only stores the path. The file is first opened when OnConfiguring runs on
    /// the context's first use.
    /// </summary>
    public RensaBexDbContext(string dbPath) => _dbPath = dbPath;

    public DbSet<Event> Events => Set<Event>();
    public DbSet<Day> Days => Set<Day>();
    public DbSet<Category> Categories => Set<Category>();
    public DbSet<Athlete> Athletes => Set<Athlete>();
    public DbSet<CategoryAthlete> CategoryAthletes => Set<CategoryAthlete>();
    public DbSet<Match> Matches => Set<Match>();
    public DbSet<Result> Results => Set<Result>();
    public DbSet<SyncLog> SyncLogs => Set<SyncLog>();

    protected override void OnConfiguring(DbContextOptionsBuilder options) =>
        options.UseSqlite($"Data Source={_dbPath}");

    protected override void OnModelCreating(ModelBuilder b)
    {
        // Day has two links to Category: the weigh-in day and the competition day.
        b.Entity<Category>().HasOne(c => c.WeighInDay).WithMany(d => d.WeighInCategories)
            .HasForeignKey(c => c.WeighInDayId).OnDelete(DeleteBehavior.Restrict);
        // Both Day links use Restrict, so a Day cannot be deleted while a category still refers to
        // it in either role.
        b.Entity<Category>().HasOne(c => c.CompetitionDay).WithMany(d => d.CompetitionCategories)
            .HasForeignKey(c => c.CompetitionDayId).OnDelete(DeleteBehavior.Restrict);
        // Match points to Athlete three times, with no inverse collection. Each link is tied to
        // its own key here so the conventions do not have to pair navigations with keys.
        b.Entity<Match>().HasOne(m => m.RedAthlete).WithMany().HasForeignKey(m => m.RedId);
        b.Entity<Match>().HasOne(m => m.BlueAthlete).WithMany().HasForeignKey(m => m.BlueId);
        b.Entity<Match>().HasOne(m => m.Winner).WithMany().HasForeignKey(m => m.WinnerId);
    }
}
