using System;
using System.Collections.Generic;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Adapter;

public static partial class AbIlToIrRung
{
    /// <summary>
    /// One AB rung: contacts join the current series (toCondition); BST/NXB/BND open, separate
    /// and close a parallel branch, whose alternatives join the series as one OR; each output
    /// (OTE/OTL/OTU, a timer/counter's done bit, an instruction's destination operand) becomes a
    /// coil rung on the series so far (snapshotCondition). Other instructions are warned about
    /// once.
    /// </summary>
    internal static Rung[] buildRungsFromGroup(List<IlInstruction> group, HashSet<string> seenOps, List<string> warnings)
    {
        var rungs = new List<Rung>();
        var series = new Stack<List<CoilCondition>>();
        series.Push(new List<CoilCondition>());
        var branches = new Stack<Tuple<List<CoilCondition>, List<CoilCondition>>>();
        foreach (IlInstruction ins in group)
        {
            string op = ins.op.ToUpperInvariant();
            string first = ins.operands.IsEmpty ? "" : ins.operands.Head.Trim();
            if (isContact(op))
            {
                FSharpOption<CoilCondition> c = toCondition(op, first);
                if (c != null && first.Length > 0)
                    series.Peek().Add(c.Value);
            }
            else if (op == "BST")
            {
                branches.Push(Tuple.Create(series.Pop(), new List<CoilCondition>()));
                series.Push(new List<CoilCondition>());
            }
            else if (op == "NXB" && branches.Count > 0)
            {
                branches.Peek().Item2.Add(snapshotOf(series.Pop()));
                series.Push(new List<CoilCondition>());
            }
            else if (op == "BND" && branches.Count > 0)
            {
                Tuple<List<CoilCondition>, List<CoilCondition>> b = branches.Pop();
                b.Item2.Add(snapshotOf(series.Pop()));
                b.Item1.Add(b.Item2.Count == 1 ? b.Item2[0] : CoilCondition.NewOr(b.Item2.ToArray()));
                series.Push(b.Item1);
            }
            else if (isCoil(op))
            {
                if (first.Length > 0)
                    rungs.Add(Rung.NewCoilRung(first, snapshotCondition(series), op == "OTL" ? FSharpOption<string>.Some("[SET]") : op == "OTU" ? FSharpOption<string>.Some("[RST]") : null));
            }
            else if (op == "TON" || op == "TOF" || op == "RTO" || op == "CTU" || op == "CTD")
            {
                if (first.Length > 0)
                    rungs.Add(Rung.NewCoilRung(doneBitOf(first), snapshotCondition(series), FSharpOption<string>.Some("[" + op + "]")));
            }
            else if (abDestIndex(op) is FSharpOption<int> dest)
            {
                string target = dest.Value < ins.operands.Length ? ins.operands[dest.Value].Trim() : "";
                if (target.Length > 0 && !isAbLiteral(target))
                    rungs.Add(Rung.NewCoilRung(target, snapshotCondition(series), FSharpOption<string>.Some("[" + op + "]")));
            }
            else if (seenOps.Add(op))
            {
                warnings.Add("[AbIlToIrRung] 미지원 명령: " + op);
            }
        }
        return rungs.ToArray();
    }

    private static CoilCondition snapshotOf(List<CoilCondition> frame)
    {
        var s = new Stack<List<CoilCondition>>();
        s.Push(frame);
        return snapshotCondition(s);
    }
}
