namespace RensaBex.Models.Db;

/// <summary>
/// Walkover closes a match with no opponent, as for a BYE.
/// </summary>
public enum MatchStatus
{
    Pending,   // henüz çağrılmadı
    Called,    // kort daveti gitti
    Running,   // aktif çarpışma
    Done,      // winner bilinen
    Walkover,  // rakipsiz geçiş (BYE)
}
