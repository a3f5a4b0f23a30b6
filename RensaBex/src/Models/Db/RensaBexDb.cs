/*
 * Entity Framework Core entities for a competition event: its days, its weight categories, their
 * matches and a log of sync attempts. Relationships are declared with [ForeignKey] attributes that
 * pair an int key column with a navigation property. A Category points at two Day rows, one for
 * weigh-in and one for fighting, and Day holds a matching list for each role. Match keeps the red,
 * blue and winning athletes as nullable keys, so any of these slots can stay empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace RensaBex.Models.Db;

public class Day
{
    [Key] public int Id { get; set; }
    public int EventId { get; set; }
    /// <summary>
    /// Position of the day within its event.
    /// </summary>
    public int DayNo { get; set; }
    public DateTime Date { get; set; }
    public string Notes { get; set; } = "";

    [ForeignKey(nameof(EventId))]
    public Event Event { get; set; } = null!;

    // Day = tartı yapılacağı gün (Weigh-in)
    public List<Category> WeighInCategories { get; set; } = new();
    
    // Day = müsabaka yapılacağı gün (Fighting)
    public List<Category> CompetitionCategories { get; set; } = new();
}

public class Category
{
    [Key] public int Id { get; set; }
    public int EventId { get; set; }
    
    // Hangi gün tartı yapılıyor + hangi gün müsabaka yapılıyor
    public int WeighInDayId { get; set; }
    /// <summary>
    /// Both day keys are non-nullable ints, so every category needs a weigh-in day and a
    /// competition day.
    /// </summary>
    public int CompetitionDayId { get; set; }

    [ForeignKey(nameof(EventId))]
    public Event Event { get; set; } = null!;

    [ForeignKey(nameof(WeighInDayId))]
    public Day WeighInDay { get; set; } = null!;

    [ForeignKey(nameof(CompetitionDayId))]
    public Day CompetitionDay { get; set; } = null!;

    public string Gender { get; set; } = "";
    public string AgeGroup { get; set; } = "";
    public string WeightClass { get; set; } = "";
    public string Name { get; set; } = "";
    /// <summary>
    /// New categories start on court 1.
    /// </summary>
    public int Court { get; set; } = 1;

    public int DrawSeed { get; set; }
    /// <summary>
    /// Nullable JSON text; null means no snapshot has been stored.
    /// </summary>
    public string? BracketSnapshot { get; set; } // JSON

    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    public List<CategoryAthlete> CategoryAthletes { get; set; } = new();
    public List<Match> Matches { get; set; } = new();
    public List<Result> Results { get; set; } = new();
    /// <summary>
    /// Without an explicit value, a new category takes the enum's zero value.
    /// </summary>
    public CategoryStatus Status { get; set; }
}

public class Match
{
    [Key] public int Id { get; set; }
    public int CategoryId { get; set; }
    public int Round { get; set; }
    public int MatchNo { get; set; }
    public int Court { get; set; }

    /// <summary>
    /// Null while the red or blue slot has no athlete.
    /// </summary>
    public int? RedId { get; set; }
    public int? BlueId { get; set; }
    /// <summary>
    /// Null until a winner is recorded.
    /// </summary>
    public int? WinnerId { get; set; }
    public int RedScore { get; set; }
    public int BlueScore { get; set; }
    public MatchStatus Status { get; set; }
    public DateTime? StartedAt { get; set; }
    public DateTime? EndedAt { get; set; }

    [ForeignKey(nameof(CategoryId))]
    public Category Category { get; set; } = null!;

    /// <summary>
    /// The string names refer to the nullable int columns above and work the same as nameof.
    /// </summary>
    [ForeignKey("RedId")]
    public Athlete? RedAthlete { get; set; }

    [ForeignKey("BlueId")]
    public Athlete? BlueAthlete { get; set; }

    [ForeignKey("WinnerId")]
    public Athlete? Winner { get; set; }
}
/// <summary>
/// One row per sync attempt for an event, holding the outcome and the raw response text.
/// </summary>
public class SyncLog
{
    [Key] public int Id { get; set; }
    public int EventId { get; set; }
    public DateTime SyncedAt { get; set; } = DateTime.UtcNow;
    public string Status { get; set; } = ""; // "ok" | "err"
    public string Response { get; set; } = "";

    [ForeignKey(nameof(EventId))]
    public Event Event { get; set; } = null!;
}
