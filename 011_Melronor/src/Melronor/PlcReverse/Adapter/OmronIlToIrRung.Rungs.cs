using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Adapter;

public static partial class OmronIlToIrRung
{
    /// <summary>
    /// Omron mnemonic IL on a block stack: LD opens a block, AND/OR join the top block, AND LD /
    /// OR LD join the two top blocks; comparison contacts enter as raw text; OUT/SET/RSET,
    /// DIFU/DIFD, TIM/CNT (their completion flag) and functions with a known destination operand
    /// (omronDestIndex) each give a coil rung on the top block; other instructions are warned
    /// about once. Returns the rungs, the number of
    /// stack underflows and the number of coils met with no condition on the stack.
    /// </summary>
    internal static Tuple<FSharpList<Rung>, int, int> buildRungsFromInstructions(FSharpList<IlInstruction> instructions, HashSet<string> seenOps, List<string> warnings)
    {
        var rungs = new List<Rung>();
        var stack = new Stack<CoilCondition>();
        int underflows = 0, bareCoils = 0;
        CoilCondition Top()
        {
            if (stack.Count > 0) return stack.Peek();
            bareCoils++;
            return CoilCondition.AlwaysTrue;
        }
        void Emit(string bit, string tag)
        {
            if (!string.IsNullOrWhiteSpace(bit) && !isOmronConstant(bit))
                rungs.Add(Rung.NewCoilRung(normalizeTCAddr(bit), Top(), tag == null ? null : FSharpOption<string>.Some(tag)));
        }
        foreach (IlInstruction ins in instructions)
        {
            string raw = ins.op.Trim();
            string op = raw.TrimStart('@', '%').ToUpperInvariant();
            Tuple<bool, string> neg = extractNegated(ins.operands);
            bool negated = neg.Item1 || op.EndsWith("NOT", StringComparison.Ordinal);
            string baseOp = op.EndsWith(" NOT", StringComparison.Ordinal) ? op.Substring(0, op.Length - 4) : (op.EndsWith("NOT", StringComparison.Ordinal) ? op.Substring(0, op.Length - 3) : op);
            string addr = neg.Item2;
            if (isIntentionallySkipped(raw))
                continue;
            if (isCompareContact(op))
            {
                CoilCondition cmp = CoilCondition.NewRaw(op + " " + string.Join(" ", ins.operands));
                string kind = compareKind(op);
                if (kind == "LD") stack.Push(cmp);
                else if (stack.Count == 0) { underflows++; stack.Push(cmp); }
                else stack.Push(kind == "AND" ? andOf(stack.Pop(), cmp) : orOf(stack.Pop(), cmp));
                continue;
            }
            switch (baseOp.Replace(" ", ""))
            {
                case "LD":
                    stack.Push(toContact(negated, addr));
                    break;
                case "AND":
                case "OR":
                    if (stack.Count == 0) { underflows++; stack.Push(toContact(negated, addr)); }
                    else stack.Push(baseOp == "AND" ? andOf(stack.Pop(), toContact(negated, addr)) : orOf(stack.Pop(), toContact(negated, addr)));
                    break;
                case "ANDLD":
                case "ORLD":
                    if (stack.Count < 2) { underflows++; break; }
                    CoilCondition b = stack.Pop(), a = stack.Pop();
                    stack.Push(baseOp.StartsWith("AND", StringComparison.Ordinal) ? andOf(a, b) : orOf(a, b));
                    break;
                case "OUT":
                    Emit(addr, negated ? "[/]" : null);
                    break;
                case "SET":
                    Emit(addr, "[SET]");
                    break;
                case "RSET":
                    Emit(addr, "[RST]");
                    break;
                case "DIFU":
                case "DIFD":
                    Emit(addr, "[" + baseOp + "]");
                    break;
                case "TIM":
                case "TIMH":
                case "CNT":
                    Emit(addr.StartsWith("T", StringComparison.OrdinalIgnoreCase) || addr.StartsWith("C", StringComparison.OrdinalIgnoreCase) ? addr : (baseOp == "CNT" ? "C" : "T") + addr, "[" + baseOp + "]");
                    break;
                default:
                    if (omronDestIndex(op) is FSharpOption<int> dest)
                    {
                        string target = dest.Value < ins.operands.Length ? ins.operands[dest.Value] : "";
                        Emit(target, "[" + op + "]");
                    }
                    else if (seenOps.Add(op))
                    {
                        warnings.Add("[OmronIlToIrRung] 미지원 명령: " + op);
                    }
                    break;
            }
        }
        return Tuple.Create(ListModule.OfSeq(rungs), underflows, bareCoils);
    }

    /// <summary>
    /// Fallback for a unit the translator could not turn into rungs: one rung per instruction
    /// rung number, named "{unit}#R{n}", whose condition is the raw IL text of that rung.
    /// </summary>
    internal static FSharpList<Rung> toTextRungs(ProgramUnitDef pou)
    {
        var rungs = new List<Rung>();
        foreach (IGrouping<int, IlInstruction> g in pou.instructions.GroupBy(i => i.rung))
        {
            string text = string.Join("; ", g.Select(i => (i.op + " " + string.Join(" ", i.operands)).Trim()));
            rungs.Add(Rung.NewCoilRung($"{pou.name}#R{g.Key}", CoilCondition.NewRaw(text), FSharpOption<string>.Some("[TEXT]")));
        }
        return ListModule.OfSeq(rungs);
    }
}
