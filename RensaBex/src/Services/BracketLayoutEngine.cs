using System;
using System.Collections.Generic;
using System.Linq;
using RensaBex.Models;

namespace RensaBex.Services;

/// <summary>
/// Bracket layout algorithm.
///
/// Coordinate system:
///   X increases left → right
///   Round 0 = first round, finals in centre
///   Each slot is SlotW × SlotH pixels
///
/// Algorithm:
///   For left-half slots:  x = round * ColW,  y = (idx + 0.5) * 2^round * UnitH + offset
///   For right-half slots: x = (2n - round) * ColW, same y formula
///   Connectors drawn from each slot to its parent (NextMatchNo)
/// </summary>
public static class BracketLayoutEngine
{
    public const double SlotW  = 135;
    public const double SlotH  = 54;
    public const double UnitH  = SlotH + 14; // vertical unit between first-round matches
    public const double ColW   = SlotW + 25; // horizontal gap between rounds

    public static (List<BracketSlot> Slots, List<BracketLine> Lines,
                   double CanvasW, double CanvasH) Compute(TGroup grp)
    {
        var slots = new List<BracketSlot>();
        var lines = new List<BracketLine>();

        if (grp == null || grp.Nodes.Count == 0)
            return (slots, lines, 0, 0);

        // A TotalRounds of 0 is treated as 1, so the centre column and canvas width stay positive.
        int n = grp.TotalRounds == 0 ? 1 : grp.TotalRounds;
        var leftNodes  = grp.Nodes.Where(n => n.PosLeft  && n.Round == 0).OrderBy(n => n.PosIdx).ToList();
        var rightNodes = grp.Nodes.Where(n => !n.PosLeft && n.Round == 0).OrderBy(n => n.PosIdx).ToList();

        int lc = leftNodes.Count, rc = rightNodes.Count;
        int maxRows = Math.Max(lc, rc);
        // The canvas height is one extra unit beyond the first-round rows. For example, 4 rows
        // give 340.
        double canvasH = maxRows * UnitH + UnitH;
        double canvasW = (2 * n + 1) * ColW + SlotW + 60; // extra margin

        // Centres the shorter half against the taller one. With 3 left and 4 right first-round
        // matches, the left half shifts down by 34.
        double lOff = lc < maxRows ? (maxRows - lc) * UnitH / 2.0 : 0;
        double rOff = rc < maxRows ? (maxRows - rc) * UnitH / 2.0 : 0;

        // Map MatchNo → centre Y for connector lines
        var matchCenterY = new Dictionary<int, double>();

        // Left half
        foreach (var nd in grp.Nodes.Where(nd => nd.PosLeft && !nd.IsVirtual))
        {
            // Each round doubles the vertical pitch, so a match sits midway between its two
            // feeders. With UnitH 68, round-0 indices 0 and 1 centre at 34 and 102, and round 1
            // index 0 centres at 68.
            double cy   = (nd.PosIdx + 0.5) * Math.Pow(2, nd.Round) * UnitH + lOff;
            double x    = nd.Round * ColW;
            double y    = cy - SlotH / 2.0;
            slots.Add(new BracketSlot(x, y, SlotW, SlotH, nd, true));
            // Only positive match numbers can be connector targets. A later slot with the same
            // number overwrites the earlier entry.
            if (nd.MatchNo > 0) matchCenterY[nd.MatchNo] = cy;
        }

        // Right half
        foreach (var nd in grp.Nodes.Where(nd => !nd.PosLeft && !nd.IsVirtual))
        {
            double cy  = (nd.PosIdx + 0.5) * Math.Pow(2, nd.Round) * UnitH + rOff;
            // The right half is mirrored: round 0 sits at column 2n, and later rounds move inward
            // toward the centre column n.
            double x   = (2 * n - nd.Round) * ColW;
            double y   = cy - SlotH / 2.0;
            slots.Add(new BracketSlot(x, y, SlotW, SlotH, nd, false));
            if (nd.MatchNo > 0) matchCenterY[nd.MatchNo] = cy;
        }

        // Virtual (BYE/TBD) slots — placed like their seed side
        foreach (var nd in grp.Nodes.Where(nd => nd.IsVirtual))
        {
            bool isLeft = nd.PosLeft;
            double offset = isLeft ? lOff : rOff;
            double cy   = (nd.PosIdx + 0.5) * Math.Pow(2, nd.Round) * UnitH + offset;
            double x    = isLeft ? nd.Round * ColW : (2 * n - nd.Round) * ColW;
            double y    = cy - SlotH / 2.0;
            slots.Add(new BracketSlot(x, y, SlotW, SlotH, nd, isLeft));
            if (nd.MatchNo > 0) matchCenterY[nd.MatchNo] = cy;
        }

        // Finals row at canvasH/2; move the final slot to the centre column n
        if (grp.FinalMatchNo > 0)
        {
            var finalSlot = slots.FirstOrDefault(s => s.Node.MatchNo == grp.FinalMatchNo);
            if (finalSlot != null)
            {
                double fy = canvasH / 2.0 - SlotH / 2.0;
                int fi = slots.IndexOf(finalSlot);
                // The slot is replaced at the same index, so the list order stays unchanged.
                slots[fi] = finalSlot with { X = n * ColW, Y = fy };
                // This must run before the connector loop so feeder lines aim at the final's moved
                // centre, not its half-relative position.
                matchCenterY[grp.FinalMatchNo] = canvasH / 2.0;
            }
        }

        // Connector lines: go from each non-final slot's middle edge to parent's edge
        foreach (var s in slots)
        {
            var nd = s.Node;
            // Virtual BYE/TBD slots never emit connectors.
            if (nd.NextMatchNo <= 0 || nd.IsVirtual) continue;
            // When the parent match has no placed slot, no lines are drawn for this slot.
            if (!matchCenterY.TryGetValue(nd.NextMatchNo, out double parentCY)) continue;

            double slotMidY  = s.Y + SlotH / 2.0;
            bool isLeft  = s.IsLeft;
            // 12.5 is half the 25-pixel gap between columns, so the vertical elbow sits midway
            // between a slot and its parent's column.
            double lineEndX = isLeft ? s.X + SlotW + 12.5 : s.X - 12.5;

            // Horizontal segment at slot's mid-height
            if (isLeft)
                lines.Add(new BracketLine(s.X + SlotW, slotMidY, lineEndX, slotMidY));
            else
                lines.Add(new BracketLine(s.X, slotMidY, lineEndX, slotMidY));

            // Vertical segment to parent
            lines.Add(new BracketLine(lineEndX, slotMidY, lineEndX, parentCY));

            // Horizontal segment into parent (from parent's edge)
            var parent = slots.FirstOrDefault(ps => ps.Node.MatchNo == nd.NextMatchNo);
            if (parent != null)
            {
                if (isLeft)
                    lines.Add(new BracketLine(lineEndX, parentCY, parent.X, parentCY));
                else
                    lines.Add(new BracketLine(lineEndX, parentCY, parent.X + SlotW, parentCY));
            }
        }

        return (slots, lines, canvasW, canvasH);
    }
}
