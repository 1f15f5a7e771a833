namespace Melronor.PlcReverse.Adapter;

using System;
using System.Collections.Generic;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;

public static partial class LsIlToIrRung
{
    /// <summary>Node count above which a built condition is reduced to its leaves.</summary>
    internal const int MaxConditionNodes = 512;

    /// <summary>
    /// Keeps a condition whose tree has at most MaxConditionNodes nodes; a larger one becomes at
    /// most 32 distinct leaves joined by OR (isOr) or AND, so conditions built up rung by rung
    /// stay bounded.
    /// </summary>
    internal static CoilCondition capConditionAst(bool isOr, CoilCondition c)
    {
        if (condNodeCountBounded(MaxConditionNodes, c) <= MaxConditionNodes)
            return c;
        return flattenConditionLeaves(32, isOr, c);
    }

    /// <summary>The first operand of an instruction, or "" when it has none.</summary>
    internal static string firstOperand(FSharpList<string> operands)
    {
        return operands.TailOrNull == null ? "" : operands.HeadOrDefault;
    }

    /// <summary>
    /// Rungs of every program unit, in unit order. Unsupported ops are warned about once for the
    /// whole project (the seen-set is shared by all units).
    /// </summary>
    public static FSharpList<Tuple<string, FSharpList<Rung>>> convertProject(LsplcParseResult plc, List<string> warnings)
    {
        HashSet<string> seenOps = new HashSet<string>();
        List<Tuple<string, FSharpList<Rung>>> result = new List<Tuple<string, FSharpList<Rung>>>();
        foreach (ProgramUnitDef pou in plc.PouList)
        {
            Tuple<string, Rung[]> converted = convertPou(pou, seenOps, warnings);
            result.Add(new Tuple<string, FSharpList<Rung>>(converted.Item1, ListModule.OfArray<Rung>(converted.Item2)));
        }
        return ListModule.OfSeq<Tuple<string, FSharpList<Rung>>>(result);
    }
}
