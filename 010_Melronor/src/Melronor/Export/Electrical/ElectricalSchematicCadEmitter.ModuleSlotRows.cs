/*
 * Turns electrical plan data into rows of text cells for tabular schematic sheets.
 * ModuleSlotRowMapper, DoChannelPairRowMapper, SheetEntryRowMapper and InfraRowBuilder are
 * FSharpFunc subclasses that F# list functions can map over; each turns one record into an F# list
 * of strings, one per column. The adapter classes wrap curried formatters taking ints or strings:
 * each Invoke applies one argument and wraps the partial result in the next smaller adapter, until
 * the last call returns the string. IoSummaryPageEmitter is a two-argument closure over the plan,
 * the column layouts, the built rows, the pages and two mutable ref cells; from an int and a list
 * of rows it yields schematic primitives.
 */
using System;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical
{
    public static partial class ElectricalSchematicCadEmitter
    {
        internal sealed partial class CurriedFormatter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            /// <summary>
            /// Curried formatter of two ints; Invoke applies only the first of them.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<int, string>> Formatter;

            internal CurriedFormatter(FSharpFunc<int, FSharpFunc<int, string>> formatter)
            {
                this.Formatter = formatter;
            }

            /// <summary>
            /// Applies the first int and wraps the partial function in an IntAdapter, so the caller
            /// gets back a function still waiting for the second int.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int first)
            {
                FSharpFunc<int, string> partial = Formatter.Invoke(first);
                return new IntAdapter(partial);
            }
        }

        [Serializable]
        internal sealed class ModuleSlotRowMapper : FSharpFunc<ModuleAllocation, FSharpList<string>>
        {
            /// <summary>
            /// Maps slot number to a sheet name; a slot with no entry shows "-" in the last cell.
            /// </summary>
            public FSharpMap<int, string> slotFirstSheetMap;

            internal ModuleSlotRowMapper(FSharpMap<int, string> slotFirstSheetMap)
            {
                this.slotFirstSheetMap = slotFirstSheetMap;
            }

            public override FSharpList<string> Invoke(ModuleAllocation m)
            {
                // Counts only the channels that IsBoundChannel accepts; a 16-channel module with 5
                // bound channels gives "5 / 16" in the usage cell and "11" in the free cell.
                int used = ListModule.Filter<ChannelPosition>(IsBoundChannel.Instance, m.channelsValue).Length;
                // F# represents None as null, so the null check below separates a missing slot
                // from a found sheet name.
                FSharpOption<string> found = MapModule.TryFind(m.slotValue, slotFirstSheetMap);
                string sheet = (object)found != null ? found.Value : "-";
                // The twelve cells come out in a fixed order that the column list for this table
                // must follow. The slot is zero-padded to two digits, so slot 3 gives "S03", while
                // 123 keeps all three digits as "S123".
                return ListModule.OfArray(new[]
                {
                    string.Format(CultureInfo.InvariantCulture, "S{0:00}", m.slotValue),
                    m.kindValue,
                    m.designationValue,
                    m.moduleValue.partNumberValue,
                    m.moduleValue.manufacturerValue,
                    string.Format(CultureInfo.InvariantCulture, "{0} / {1}", used, m.moduleValue.channelsPerModuleValue),
                    (m.moduleValue.channelsPerModuleValue - used).ToString(CultureInfo.InvariantCulture),
                    RackSlotChannelAllocator.terminalStrip(m.kindValue),
                    m.moduleValue.backplaneCurrentMaValue.ToString(CultureInfo.InvariantCulture),
                    m.moduleValue.external24vCurrentMaValue.ToString(CultureInfo.InvariantCulture),
                    m.moduleValue.orderNumberValue,
                    sheet
                });
            }
        }

        [Serializable]
        internal sealed class StringFuncAdapter : FSharpFunc<string, string>
        {
            /// <summary>
            /// Holds the partial application produced by CurriedStringJoiner; Invoke passes its
            /// string straight through.
            /// </summary>
            public FSharpFunc<string, string> InnerFunc;

            internal StringFuncAdapter(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class CurriedStringJoiner : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            internal CurriedStringJoiner(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Same pattern as CurriedFormatter, but with string arguments: the first string is
            /// applied now and the second later through a StringFuncAdapter.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string first)
            {
                FSharpFunc<string, string> partial = InnerFunc.Invoke(first);
                return new StringFuncAdapter(partial);
            }
        }

        [Serializable]
        internal sealed class DoChannelPairRowMapper : FSharpFunc<DoChannelPair, FSharpList<string>>
        {
            internal DoChannelPairRowMapper()
            {
            }

            public override FSharpList<string> Invoke(DoChannelPair p)
            {
                // Pin indices are zero-based and channel numbers one-based, so pins 0 and 1 become
                // CH01 and CH02, and their terminals are looked up with those numbers.
                int evenChannel = p.leftPinIndex + 1;
                int oddChannel = p.rightPinIndex + 1;
                // Both terminals come from the same DO kind and slot and differ only by channel;
                // they are joined into one cell as "even / odd".
                string evenTerminal = RackSlotChannelAllocator.terminalOf("DO", p.slotIndex, evenChannel);
                string oddTerminal = RackSlotChannelAllocator.terminalOf("DO", p.slotIndex, oddChannel);
                // Eight cells: the pair key, both work names, the slot, the two channel labels,
                // the joined terminals and a fixed status marker.
                return ListModule.OfArray(new[]
                {
                    p.pairKey,
                    p.leftWork,
                    p.rightWork,
                    string.Format(CultureInfo.InvariantCulture, "S{0:00}", p.slotIndex),
                    string.Format(CultureInfo.InvariantCulture, "CH{0:00} (EVEN 2n)", evenChannel),
                    string.Format(CultureInfo.InvariantCulture, "CH{0:00} (ODD 2n+1)", oddChannel),
                    evenTerminal + " / " + oddTerminal,
                    "PAIRED (<|>)"
                });
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every mapping.
            /// </summary>
            internal static readonly DoChannelPairRowMapper Instance = new DoChannelPairRowMapper();
        }

        [Serializable]
        internal sealed class SheetEntryRowMapper : FSharpFunc<Tuple<string, string, string>, FSharpList<string>>
        {
            internal SheetEntryRowMapper()
            {
            }

            public override FSharpList<string> Invoke(Tuple<string, string, string> entry)
            {
                // Keeps the same eight-cell shape as DoChannelPairRowMapper rows. The tuple's
                // first two items fill the work-name columns, its third fills the last column, and
                // "-" fills every other cell.
                return ListModule.OfArray(new[]
                {
                    "-",
                    entry.Item1,
                    entry.Item2,
                    "-",
                    "-",
                    "-",
                    "-",
                    entry.Item3
                });
            }

            /// <summary>
            /// Holds no state, so a single shared instance is enough.
            /// </summary>
            internal static readonly SheetEntryRowMapper Instance = new SheetEntryRowMapper();
        }

        [Serializable]
        internal sealed class StringFuncWrapper : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal StringFuncWrapper(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class IntStringJoiner : FSharpFunc<int, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Curried function that takes an int first and then a string; IntStringJoiner applies
            /// the int and StringFuncWrapper later applies the string.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;

            internal IntStringJoiner(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(int first)
            {
                FSharpFunc<string, string> partial = InnerFunc.Invoke(first);
                return new StringFuncWrapper(partial);
            }
        }

        [Serializable]
        internal sealed class InfraRowBuilder : FSharpFunc<InfrastructureModule, FSharpList<string>>
        {
            /// <summary>
            /// Read only for the rack number in each row's designation.
            /// </summary>
            public ElectricalPlan plan;

            internal InfraRowBuilder(ElectricalPlan plan)
            {
                this.plan = plan;
            }

            public override FSharpList<string> Invoke(InfrastructureModule inf)
            {
                // The designation joins the rack number and the role; for example, rack 2 with
                // role "PS" gives "=CTRL+R2-PS". The sixth cell is always the fixed source marker
                // "CATALOG_PRESET".
                return ListModule.OfArray(new[]
                {
                    string.Format(CultureInfo.InvariantCulture, "=CTRL+R{0}-{1}", plan.Allocation.rackNumber, inf.roleValue),
                    inf.roleValue,
                    inf.partNumberValue,
                    inf.manufacturerValue,
                    inf.orderNumberValue,
                    "CATALOG_PRESET"
                });
            }
        }

        [Serializable]
        internal sealed class IntAdapter : FSharpFunc<int, string>
        {
            /// <summary>
            /// Last link of the int adapter chain: applying this final int returns the formatted
            /// string.
            /// </summary>
            public FSharpFunc<int, string> InnerFunc;

            internal IntAdapter(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(int value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class IntPairAdapter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            /// <summary>
            /// Two-int stage: Invoke applies one int and returns an IntAdapter for the remaining
            /// one.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

            internal IntPairAdapter(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                FSharpFunc<int, string> partial = InnerFunc.Invoke(value);
                return new IntAdapter(partial);
            }
        }

        [Serializable]
        internal sealed class IntTripleAdapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            /// <summary>
            /// Three-int stage; its Invoke returns an IntPairAdapter.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

            internal IntTripleAdapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int value)
            {
                FSharpFunc<int, FSharpFunc<int, string>> partial = InnerFunc.Invoke(value);
                return new IntPairAdapter(partial);
            }
        }

        [Serializable]
        internal sealed class IntQuadAdapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            /// <summary>
            /// Four-int stage; its Invoke returns an IntTripleAdapter.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> InnerFunc;

            internal IntQuadAdapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int value)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> partial = InnerFunc.Invoke(value);
                return new IntTripleAdapter(partial);
            }
        }

        [Serializable]
        internal sealed class IntQuintAdapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> InnerFunc;

            internal IntQuintAdapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Applies the first of five ints. The result then unwinds through the Quad, Triple,
            /// Pair and IntAdapter stages, one int per Invoke, and the fifth Invoke returns the
            /// string.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int value)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> partial = InnerFunc.Invoke(value);
                return new IntQuadAdapter(partial);
            }
        }

        [Serializable]
        internal sealed partial class IoSummaryPageEmitter : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, FSharpList<FSharpList<string>>, FSharpList<SchematicPrimitive>>
        {
            public ElectricalPlan plan;
            /// <summary>
            /// Column layouts are pairs of a header string and a double value: one list for the
            /// module table, one for channel pairs and one for infrastructure.
            /// </summary>
            public FSharpList<Tuple<string, double>> columns;
            public FSharpList<Tuple<string, double>> pairCols;
            public FSharpList<Tuple<string, double>> infraCols;
            public FSharpList<FSharpList<string>> rows;
            /// <summary>
            /// Rows already split into pages: each page is a list of rows, and each row is a list
            /// of cells.
            /// </summary>
            public FSharpList<FSharpList<FSharpList<string>>> pages;
            /// <summary>
            /// F# ref cells: assigning their contents changes what every holder of the same ref
            /// sees, so the creator and this closure share these row lists as state they can both
            /// change.
            /// </summary>
            public FSharpRef<FSharpList<FSharpList<string>>> remPairs;
            public FSharpRef<FSharpList<FSharpList<string>>> remInfra;

            /// <summary>
            /// Only stores the captured values; all work happens when the closure is invoked with
            /// its two arguments.
            /// </summary>
            internal IoSummaryPageEmitter(
                ElectricalPlan plan,
                FSharpList<Tuple<string, double>> columns,
                FSharpList<Tuple<string, double>> pairCols,
                FSharpList<Tuple<string, double>> infraCols,
                FSharpList<FSharpList<string>> rows,
                FSharpList<FSharpList<FSharpList<string>>> pages,
                FSharpRef<FSharpList<FSharpList<string>>> remPairs,
                FSharpRef<FSharpList<FSharpList<string>>> remInfra)
            {
                this.plan = plan;
                this.columns = columns;
                this.pairCols = pairCols;
                this.infraCols = infraCols;
                this.rows = rows;
                this.pages = pages;
                this.remPairs = remPairs;
                this.remInfra = remInfra;
            }
        }
    }
}
