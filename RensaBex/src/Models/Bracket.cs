namespace RensaBex.Models;

/// <summary>
/// One first-round pairing of the draw; Red is null for a bye.
/// </summary>
public class Match
{
    public Athlete? Blue { get; set; }
    public Athlete? Red  { get; set; }
    public bool IsBye => Red is null;
}

/// <summary>
/// One bracket slot. Round 0 is the first round; PosIdx counts the matches of its round within its
/// half (PosLeft); the winner moves to NextMatchNo (0 for the final). A virtual node is a BYE/TBD
/// slot with no match behind it.
/// </summary>
public class TNode
{
    public int     MatchNo     { get; set; }
    public int     NextMatchNo { get; set; }
    public int     Round       { get; set; }
    public int     PosIdx      { get; set; }
    public bool    PosLeft     { get; set; }
    public bool    IsVirtual   { get; set; }
    public bool    IsBye       { get; set; }
    public bool    IsPlayed    { get; set; }
    public string  SiraNo      { get; set; } = "";
    public string? BlueAd      { get; set; }
    public string? BlueKulup   { get; set; }
    public string? RedAd       { get; set; }
    public string? RedKulup    { get; set; }
    /// <summary>"BLUE" or "RED" once played, else "".</summary>
    public string  Winner      { get; set; } = "";
}

/// <summary>
/// The bracket of one gender | category | weight group on one court.
/// </summary>
public class TGroup
{
    public string      GroupKey     { get; set; } = "";
    public int         CourtNo      { get; set; } = 1;
    public List<TNode> Nodes        { get; set; } = new();
    public int         TotalRounds  { get; set; }
    public int         FinalMatchNo { get; set; }
    public string      First        { get; set; } = "";
    public string      Second       { get; set; } = "";
    public List<string> Third       { get; set; } = new();

    [System.Text.Json.Serialization.JsonIgnore]
    public Dictionary<int, TNode> ByNo => Nodes.Where(n => n.MatchNo > 0).GroupBy(n => n.MatchNo)
        .ToDictionary(g => g.Key, g => g.First());

    public TNode? Get(int matchNo) => Nodes.FirstOrDefault(n => n.MatchNo == matchNo);
}

/// <summary>Every group's bracket of one draw, by group key.</summary>
public class TournamentState
{
    public Dictionary<string, TGroup> Groups { get; set; } = new();
}
