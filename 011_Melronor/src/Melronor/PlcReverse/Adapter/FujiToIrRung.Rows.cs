using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Adapter;

public static partial class FujiToIrRung
{
    /// <summary>
    /// One ladder row as a condition: its contact cells in column order, ANDed. A row without
    /// contacts is always true; a single contact is returned bare.
    /// </summary>
    internal static CoilCondition rowToCond(FujiLadderCell[] cells)
    {
        FujiLadderCell[] sorted = ArrayModule.SortWith(ColumnKeyComparer.Instance, cells);
        CoilCondition[] conds = ArrayModule.Choose(FSharpFunc<FujiLadderCell, FSharpOption<CoilCondition>>.FromConverter(toCond), sorted);
        if (conds.Length == 0)
            return CoilCondition.AlwaysTrue;
        if (conds.Length == 1)
            return conds[0];
        return CoilCondition.NewAnd(conds);
    }

    /// <summary>
    /// A main row with branch rows: the branches run in parallel with the main-row cells inside
    /// their column range (colRange over all branches), so the result is the main cells before
    /// that range AND (the main cells inside it OR each branch row) AND the main cells after it.
    /// </summary>
    internal static CoilCondition BuildBranchedCond(FujiLadderCell[] mainCells, FujiLadderCell[][] branches, int branchN, Unit unitVar)
    {
        FujiLadderCell[] allBranchCells = branches.SelectMany(b => b).ToArray();
        Tuple<int, int> range = colRange(allBranchCells);
        FujiLadderCell[] before = mainCells.Where(c => colKey(c.ColumnText) < range.Item1).ToArray();
        FujiLadderCell[] inside = mainCells.Where(c => { int k = colKey(c.ColumnText); return k >= range.Item1 && k <= range.Item2; }).ToArray();
        FujiLadderCell[] after = mainCells.Where(c => colKey(c.ColumnText) > range.Item2).ToArray();
        FujiLadderCell[][] sortedBranches = ArrayModule.SortWith(RowOrderComparer.Instance, branches);
        var alternatives = new List<CoilCondition>();
        if (inside.Length > 0)
            alternatives.Add(rowToCond(inside));
        foreach (FujiLadderCell[] b in sortedBranches)
            alternatives.Add(rowToCond(b));
        CoilCondition parallel = alternatives.Count == 1 ? alternatives[0] : CoilCondition.NewOr(alternatives.ToArray());
        var terms = new List<CoilCondition>();
        if (before.Length > 0) terms.Add(rowToCond(before));
        terms.Add(parallel);
        if (after.Length > 0) terms.Add(rowToCond(after));
        return terms.Count == 1 ? terms[0] : CoilCondition.NewAnd(terms.ToArray());
    }

    /// <summary>The rungs of each POU, in first-seen POU order, folded by foldPou.</summary>
    public static FSharpList<Tuple<string, FSharpList<Rung>>> groupByPouWithWarnings(Dictionary<string, string> cfbMap, FSharpList<FujiRung> rungs, List<string> warnings)
    {
        var result = new List<Tuple<string, FSharpList<Rung>>>();
        foreach (IGrouping<string, FujiRung> g in rungs.GroupBy(r => r.PouText))
            result.Add(Tuple.Create(g.Key, ArrayModule.ToList(foldPou(cfbMap, g.Key, g, warnings))));
        return ListModule.OfSeq(result);
    }
}
