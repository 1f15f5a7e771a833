using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Adapter
{
    public static partial class MelsecIlToIrRung
    {
        private static CoilCondition And2(CoilCondition a, CoilCondition b) =>
            a.IsAlwaysTrue ? b : b.IsAlwaysTrue ? a : CoilCondition.NewAnd(new[] { a, b });

        private static CoilCondition Or2(CoilCondition a, CoilCondition b) =>
            a.IsAlwaysTrue || b.IsAlwaysTrue ? CoilCondition.AlwaysTrue : CoilCondition.NewOr(new[] { a, b });

        /// <summary>
        /// MELSEC IL of one unit on a block stack: LD* opens a block, AND*/OR* join the top block,
        /// ANB/ORB join the two top blocks, MPS/MRD/MPP save and restore the branch point, INV
        /// negates; OUT/SET/RST/PLS/PLF give a coil rung on the current block, and a function's
        /// destination operand (destOperand; constants excluded) one marked with the mnemonic.
        /// </summary>
        internal static Tuple<string, Rung[]> convertPou(ProgramUnitDef pou, HashSet<string> seenOps, List<string> warnings)
        {
            var rungs = new List<Rung>();
            var stack = new Stack<CoilCondition>();
            var branch = new Stack<CoilCondition>();
            CoilCondition Top() => stack.Count > 0 ? stack.Peek() : CoilCondition.AlwaysTrue;
            void Push(CoilCondition c, bool isOr)
            {
                if (stack.Count == 0) stack.Push(c);
                else stack.Push(isOr ? Or2(stack.Pop(), c) : And2(stack.Pop(), c));
            }
            foreach (IlInstruction ins in pou.instructions)
            {
                string op = ins.op.Trim().ToUpperInvariant();
                string operand = ins.operands.IsEmpty ? "" : StripAddressPrefix(ins.operands.Head.Trim(), null);
                if (isContactLoad(op)) { stack.Push(contactFromLoad(op, operand)); continue; }
                if (isContactAnd(op)) { Push(contactFromAndOr(op, operand, true), false); continue; }
                if (isContactOr(op)) { Push(contactFromAndOr(op, operand, false), true); continue; }
                switch (op)
                {
                    case "ANB":
                    case "ORB":
                        if (stack.Count >= 2)
                        {
                            CoilCondition b = stack.Pop(), a = stack.Pop();
                            stack.Push(op == "ANB" ? And2(a, b) : Or2(a, b));
                        }
                        break;
                    case "MPS": branch.Push(Top()); break;
                    case "MRD": if (branch.Count > 0) { if (stack.Count > 0) stack.Pop(); stack.Push(branch.Peek()); } break;
                    case "MPP": if (branch.Count > 0) { if (stack.Count > 0) stack.Pop(); stack.Push(branch.Pop()); } break;
                    case "INV": if (stack.Count > 0) stack.Push(CoilCondition.NewNot(stack.Pop())); break;
                    case "OUT":
                    case "SET":
                    case "RST":
                    case "PLS":
                    case "PLF":
                        if (operand.Length > 0 && !isConstantAddr(operand))
                            rungs.Add(Rung.NewCoilRung(operand, Top(), op == "OUT" ? null : FSharpOption<string>.Some("[" + op + "]")));
                        break;
                    case "END":
                    case "NOP":
                    case "FEND":
                        break;
                    default:
                        string dest = destOperand(op, ins.operands);
                        if (isFunctionMnemonic(op) && dest.Length > 0 && !isConstantAddr(dest))
                            rungs.Add(Rung.NewCoilRung(StripAddressPrefix(dest, null), Top(), FSharpOption<string>.Some("[" + op + "]")));
                        else if (seenOps.Add(op))
                            warnings.Add("[MelsecIlToIrRung] 미지원 명령: " + op);
                        break;
                }
            }
            return Tuple.Create(pou.name, rungs.ToArray());
        }

        /// <summary>Rungs of every program unit, in unit order; unsupported ops are warned about once per project.</summary>
        public static FSharpList<Tuple<string, FSharpList<Rung>>> convertProject(LsplcParseResult plc, List<string> warnings)
        {
            var seenOps = new HashSet<string>();
            var result = new List<Tuple<string, FSharpList<Rung>>>();
            foreach (ProgramUnitDef pou in plc.PouList)
            {
                Tuple<string, Rung[]> converted = convertPou(pou, seenOps, warnings);
                result.Add(Tuple.Create(converted.Item1, ListModule.OfArray(converted.Item2)));
            }
            return ListModule.OfSeq(result);
        }
    }
}
