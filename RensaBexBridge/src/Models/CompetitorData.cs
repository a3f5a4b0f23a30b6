/*
 * Defines plain data shapes passed between loaders, parsers and event handlers: a competitor, a
 * scheduled match that pairs two competitor ids, and a weigh-in outcome. String properties default
 * to "" rather than null, so callers can compare and format them without null checks.
 */
using System;

namespace RensaBex.Bridge.Models;

public class CompetitorData
{
    public string Id { get; set; } = "";
    /// <summary>
    /// A 1-based position that CsvLoader assigns in row order and uses as the key of
    /// CompetitorsBySeqId.
    /// </summary>
    public int SeqId { get; set; }
    public string FullName { get; set; } = "";
    public string Club { get; set; } = "";
    /// <summary>
    /// A fixed value for every competitor, not read from any file.
    /// </summary>
    public string Country => "TUR";
    public string Category { get; set; } = "";
    public string WeightClass { get; set; } = "";
    public string Gender { get; set; } = "";
    public string PhotoUrl { get; set; } = "";
}

public class MatchData
{
    public string MatchNo { get; set; } = "";
    public int MatNo { get; set; }       // numerik mat numarası (CSV MatNo sütunu)
    public int RoundNo { get; set; }
    public string Phase { get; set; } = "";
    /// <summary>
    /// GetMatchesByMat and TotalActiveMatches count a match only when both ids are non-blank.
    /// Matches with an empty side stay in the list but are filtered out by those methods.
    /// </summary>
    public bool IsComplete => !string.IsNullOrWhiteSpace(HomeCompetitorId) &&
                               !string.IsNullOrWhiteSpace(AwayCompetitorId);
    public string HomeCompetitorId { get; set; } = "";
    public string AwayCompetitorId { get; set; } = "";
    public string BracketId { get; set; } = "";
    /// <summary>
    /// An alias that always returns BracketId.
    /// </summary>
    public string EventId => BracketId; // kompatibilite
}

public class WeighinResult
{
    public string CompetitorId { get; set; } = "";
    public string FullName { get; set; } = "";
    public string WeightClass { get; set; } = "";
    public string Gender { get; set; } = "";
    public float FinalWeight { get; set; }
    public bool Passed { get; set; }
    public DateTime WeighinTime { get; set; }
    public string Room { get; set; } = "";
}
