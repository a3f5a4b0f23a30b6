using System.Numerics;
using RensaBex.Models;

namespace RensaBex.Services;

/// <summary>The random first-round draw of one group.</summary>
public static class DrawService
{
    /// <summary>
    /// The first-round pairings in bracket order (top of the left half first), filled with byes up to
    /// the bracket size (next power of two, at least 2). Byes sit in pairings spread over the bracket;
    /// athletes of one club are placed so that they meet as late as possible (aynı kulüp engeli).
    /// A seed of 0 draws unseeded, differently each time.
    /// </summary>
    public static List<Match> MakeRandomDraw(List<Athlete> athletes, int seed)
    {
        var rnd = seed == 0 ? new Random() : new Random(seed);
        int n = athletes.Count;
        if (n == 0) return new List<Match>();
        int size = 2;
        while (size < n) size *= 2;
        int pairs = size / 2, bits = BitOperations.Log2((uint)size);

        // Bye eşleşmeleri: yarı/çeyrek sırasıyla dağılır (0, P/2, P/4, 3P/4 …), rastgele aynalanır
        int pmask = rnd.Next(pairs);
        var slots = new Athlete?[size];
        var free  = Enumerable.Range(0, size).ToList();
        for (int k = 0; k < size - n; k++)
            free.Remove(2 * (BitRev(k, bits - 1) ^ pmask) + 1);

        // Kalabalık kulüpler önce; her sporcu kulüp arkadaşıyla en geç karşılaşacağı boş yere
        var order = athletes.OrderBy(_ => rnd.Next()).GroupBy(a => a.Kulup.Trim().ToUpperInvariant())
            .OrderByDescending(g => g.Count()).ThenBy(_ => rnd.Next()).SelectMany(g => g).ToList();
        foreach (var a in order)
        {
            var mates = Enumerable.Range(0, size).Where(p => slots[p] is { } o && a.Kulup.Trim().Length > 0 &&
                o.Kulup.Trim().Equals(a.Kulup.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
            // Meeting round of two positions = highest differing bit; no mate → best possible
            int Score(int p) => mates.Count == 0 ? bits : mates.Min(m => BitOperations.Log2((uint)(p ^ m)));
            int best = free.Max(Score);
            var cand = free.Where(p => Score(p) == best).ToList();
            int pos  = cand[rnd.Next(cand.Count)];
            slots[pos] = a;
            free.Remove(pos);
        }

        return Enumerable.Range(0, pairs)
            .Select(p => new Match { Blue = slots[2 * p], Red = slots[2 * p + 1] })
            .ToList();
    }

    private static int BitRev(int v, int bits)
    {
        int r = 0;
        for (int i = 0; i < bits; i++) { r = (r << 1) | (v & 1); v >>= 1; }
        return r;
    }
}

/// <summary>
/// Builds the brackets of a draw and carries results through them.
/// Node model: every first-round pairing is a Round 0 node in bracket order, so both halves hold
/// the same number of first-round slots. A bye (one athlete, no opponent) is IsBye and IsVirtual:
/// no match is fought, it gets no match number (MatchNo 0, SiraNo ""), it is played at once
/// (Winner "BLUE") and its athlete already stands in the next match; its NextMatchNo still names
/// that match. Every other node is a real match, numbered court*1000+n in play order (round by
/// round, left half then right half), continuing over the groups on the same court; SiraNo is
/// that number as text (the MAC_NO of match_order.csv, the matchNo of results.json).
/// A node of round r with global index i (left half first) feeds the blue side of its next match
/// when i is even, else the red side. The final is the single node of the last round (PosLeft).
/// </summary>
public static class TournamentBuilder
{
    public static TournamentState Build(Dictionary<string, List<Match>> draw, Dictionary<string, int> courtAssign)
    {
        var state   = new TournamentState();
        var counter = new Dictionary<int, int>();
        foreach (var (key, matches) in draw)
        {
            if (matches.Count == 0) continue;
            int court  = courtAssign.TryGetValue(key, out var c) ? c : 1;
            int rounds = BitOperations.Log2((uint)matches.Count) + 1;
            var grp = new TGroup { GroupKey = key, CourtNo = court, TotalRounds = rounds };
            var byRound = new List<List<TNode>>();
            for (int r = 0; r < rounds; r++)
            {
                int cnt = matches.Count >> r, half = cnt / 2;
                var row = new List<TNode>();
                for (int i = 0; i < cnt; i++)
                {
                    var nd = new TNode
                    {
                        Round = r,
                        PosLeft = cnt == 1 || i < half,
                        PosIdx  = cnt == 1 || i < half ? i : i - half,
                    };
                    if (r == 0)
                    {
                        var m = matches[i];
                        nd.BlueAd = m.Blue?.AdSoyad; nd.BlueKulup = m.Blue?.Kulup;
                        nd.RedAd  = m.Red?.AdSoyad;  nd.RedKulup  = m.Red?.Kulup;
                        nd.IsBye  = nd.IsVirtual = m.IsBye;
                    }
                    if (!nd.IsVirtual)
                    {
                        counter[court] = counter.GetValueOrDefault(court) + 1;
                        nd.MatchNo = court * 1000 + counter[court];
                        nd.SiraNo  = nd.MatchNo.ToString();
                    }
                    row.Add(nd);
                    grp.Nodes.Add(nd);
                }
                byRound.Add(row);
            }
            for (int r = 0; r + 1 < rounds; r++)
                for (int i = 0; i < byRound[r].Count; i++)
                    byRound[r][i].NextMatchNo = byRound[r + 1][i / 2].MatchNo;
            grp.FinalMatchNo = byRound[^1][0].MatchNo;

            // Bye: tek sporcu otomatik olarak bir sonraki maça geçer
            foreach (var nd in byRound[0].Where(nd => nd.IsBye))
            {
                nd.IsPlayed = true;
                nd.Winner   = "BLUE";
                if (rounds == 1) grp.First = nd.BlueAd ?? "";
                else Carry(grp, nd, byRound[1][byRound[0].IndexOf(nd) / 2]);
            }
            state.Groups[key] = grp;
        }
        return state;
    }

    /// <summary>
    /// Decides a real match whose two athletes are known; the winner moves to NextMatchNo unless that
    /// match is already played. The final sets the podium.
    /// </summary>
    public static void SetWinner(TGroup grp, int matchNo, bool blueWins)
    {
        var nd = grp.Get(matchNo);
        if (nd is null || nd.IsVirtual || string.IsNullOrEmpty(nd.BlueAd) || string.IsNullOrEmpty(nd.RedAd)) return;
        nd.IsPlayed = true;
        nd.Winner   = blueWins ? "BLUE" : "RED";
        var next = nd.NextMatchNo > 0 ? grp.Get(nd.NextMatchNo) : null;
        if (next is { IsPlayed: false }) Carry(grp, nd, next);
        UpdatePodium(grp);
    }

    /// <summary>
    /// Takes a result back and removes the winner it carried forward. A result whose next match is
    /// already played stays as it is: that later match is taken back first.
    /// </summary>
    public static void ResetWinner(TGroup grp, int matchNo)
    {
        var nd = grp.Get(matchNo);
        if (nd is null || !CanReset(grp, nd)) return;
        nd.IsPlayed = false;
        nd.Winner   = "";
        var next = nd.NextMatchNo > 0 ? grp.Get(nd.NextMatchNo) : null;
        if (next is not null)
        {
            if (FeedsBlue(grp, nd)) { next.BlueAd = null; next.BlueKulup = null; }
            else                    { next.RedAd  = null; next.RedKulup  = null; }
        }
        UpdatePodium(grp);
    }

    /// <summary>A played real match can be taken back while its next match is not played.</summary>
    public static bool CanReset(TGroup grp, TNode nd) =>
        !nd.IsVirtual && nd.IsPlayed && (nd.NextMatchNo == 0 || grp.Get(nd.NextMatchNo) is { IsPlayed: false });

    private static void Carry(TGroup grp, TNode from, TNode next)
    {
        bool blue = from.Winner == "BLUE";
        var (ad, kulup) = blue ? (from.BlueAd, from.BlueKulup) : (from.RedAd, from.RedKulup);
        if (FeedsBlue(grp, from)) { next.BlueAd = ad; next.BlueKulup = kulup; }
        else                      { next.RedAd  = ad; next.RedKulup  = kulup; }
    }

    /// <summary>Even global index in its round (left half first) → blue side of the next match.</summary>
    private static bool FeedsBlue(TGroup grp, TNode nd)
    {
        int half = grp.Nodes.Count(n => n.Round == nd.Round && n.PosLeft);
        return (nd.PosLeft ? nd.PosIdx : half + nd.PosIdx) % 2 == 0;
    }

    private static string Loser(TNode nd) => (nd.Winner == "BLUE" ? nd.RedAd : nd.BlueAd) ?? "";

    /// <summary>First/Second from the played final, Third = the losers of the played semi-finals.</summary>
    private static void UpdatePodium(TGroup grp)
    {
        var fin = grp.FinalMatchNo > 0 ? grp.Get(grp.FinalMatchNo) : null;
        if (fin is null) return;
        bool done = fin.IsPlayed;
        grp.First  = done ? (fin.Winner == "BLUE" ? fin.BlueAd : fin.RedAd) ?? "" : "";
        grp.Second = done ? Loser(fin) : "";
        grp.Third  = done
            ? grp.Nodes.Where(n => n.Round == grp.TotalRounds - 2 && !n.IsVirtual && n.IsPlayed).Select(Loser).ToList()
            : new List<string>();
    }
}
