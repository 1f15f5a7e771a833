/*
 * Turns instruction lists into coil rungs. Instructions are grouped by rung number in first-seen
 * order, and each rung is then walked in sequence. Contact instructions push conditions onto a
 * per-rung list, and each coil instruction emits one rung that combines every condition pushed so
 * far in that rung. convertAll applies this to each program unit and keeps only the units that
 * yield at least one rung, keyed by unit name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Adapter
{
    [RequireQualifiedAccess]
    public static class PlcOpenToIrRung
    {
        /// <summary>
        /// Example: instructions tagged with rungs 3, 1, 3 give two groups, rung 3 first, and rung
        /// 3 holds its two instructions in input order.
        /// </summary>
        internal static FSharpList<Rung> foldRungInsts(FSharpList<IlInstruction> insts)
        {
            var byRung = new Dictionary<int, List<IlInstruction>>();
            // Records each rung number once, when it is first seen, so the output follows first
            // appearance rather than numeric order.
            var order = new List<int>();
            foreach (var inst in insts)
            {
                List<IlInstruction> bucket;
                if (!byRung.TryGetValue(inst.rung, out bucket))
                {
                    bucket = new List<IlInstruction>();
                    byRung[inst.rung] = bucket;
                    order.Add(inst.rung);
                }
                bucket.Add(inst); // append preserves program order
            }

            var result = new List<Rung>();
            foreach (var rungNo in order)
            {
                var rungInsts = byRung[rungNo];
                // Conditions are never cleared within a rung, so a later coil in the same rung
                // also gets every condition pushed before an earlier coil.
                var conditions = new List<CoilCondition>();
                // Declared once per rung and reset for each coil, so a latch or reset flag applies
                // only to the coil that carries it.
                FSharpOption<string> latch = FSharpOption<string>.None;
                foreach (var i in rungInsts)
                {
                    // Upper-casing makes the matching case-insensitive; mnemonics not listed fall
                    // through the switch and are ignored.
                    var mnem = i.op.ToUpperInvariant();
                    switch (mnem)
                    {
                        case "LOAD_ON":
                        case "AND_ON":
                        case "AND":
                            // An empty operand list or a blank first operand pushes nothing; only
                            // the first operand is read.
                            if (i.operands.TailOrNull != null && !string.IsNullOrWhiteSpace(i.operands.HeadOrDefault))
                                conditions.Add(CoilCondition.NewVar(i.operands.HeadOrDefault.Trim()));
                            break;
                        case "LOAD_NOT":
                        case "AND_NOT":
                        case "ANDN":
                            if (i.operands.TailOrNull != null && !string.IsNullOrWhiteSpace(i.operands.HeadOrDefault))
                                conditions.Add(CoilCondition.NewNegVar(i.operands.HeadOrDefault.Trim()));
                            break;
                        case "LOAD_TRUE":
                            // Rung-always-true marker — no condition to push.
                            break;
                        case "OUT":
                        case "SET":
                        case "RST":
                        case "OTE":
                        case "OTL":
                        case "OTU":
                            if (i.operands.TailOrNull != null && !string.IsNullOrWhiteSpace(i.operands.HeadOrDefault))
                            {
                                var name = i.operands.HeadOrDefault;
                                // Example: LOAD_ON a, AND_NOT b, OTL y gives CoilRung("y", And[Var
                                // a, NegVar b], LATCH). A coil with no preceding contacts gets
                                // AlwaysTrue.
                                CoilCondition and;
                                if (conditions.Count == 0) and = CoilCondition.AlwaysTrue;
                                else if (conditions.Count == 1) and = conditions[0];
                                else and = CoilCondition.NewAnd(conditions.ToArray());
                                // This check compares the upper-cased form, as the switch above does.
                                latch = FSharpOption<string>.None;
                                if (string.Equals(mnem, "SET", StringComparison.Ordinal) ||
                                    string.Equals(mnem, "OTL", StringComparison.Ordinal))
                                {
                                    latch = FSharpOption<string>.Some("LATCH");
                                }
                                else if (string.Equals(mnem, "RST", StringComparison.Ordinal) ||
                                         string.Equals(mnem, "OTU", StringComparison.Ordinal))
                                {
                                    latch = FSharpOption<string>.Some("RESET");
                                }
                                result.Add(Rung.NewCoilRung(name.Trim(), and, latch));
                            }
                            break;
                    }
                }
            }
            // Rungs come out grouped by rung in first-seen order, then in instruction order within
            // each rung.
            return SeqModule.ToList(result);
        }

        /// <summary>Rungs of every program unit by unit name; units that give no rung are left out.</summary>
        public static FSharpMap<string, FSharpList<Rung>> convertAll(FSharpList<ProgramUnitDef> pous)
        {
            var pairs = new List<Tuple<string, FSharpList<Rung>>>();
            foreach (ProgramUnitDef pou in pous)
                pairs.Add(Tuple.Create(pou.name, foldRungInsts(pou.instructions)));
            // Map.ofSeq keeps the last entry when two units share a name. The filter drops units
            // whose rung list is empty.
            return MapModule.OfSeq(pairs.Where(NonEmptyRungFilter.Instance.Invoke));
        }

        [Serializable]
        internal sealed class NonEmptyRungFilter : FSharpFunc<Tuple<string, FSharpList<Rung>>, bool>
        {
            internal static readonly NonEmptyRungFilter Instance = new NonEmptyRungFilter();

            internal NonEmptyRungFilter()
            {
            }

            public override bool Invoke(Tuple<string, FSharpList<Rung>> tupledArg)
            {
                var rungs = tupledArg.Item2;
                // TailOrNull is null only for the empty F# list, so this tests that the unit
                // produced at least one rung.
                return rungs.TailOrNull != null;
            }
        }
    }
}
