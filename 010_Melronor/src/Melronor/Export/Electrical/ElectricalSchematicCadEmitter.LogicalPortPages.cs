/*
 * Renders paged schematic sheets for I/O tables. Each page closure takes a zero-based page index
 * and that page's rows, draws a sheet header and a table onto a fresh Canvas, and returns the
 * canvas items as an F# list. The I/O summary emitter also drains two ref cells of leftover
 * pairing and infrastructure rows into the free space of the last page, so its calls change state
 * that later calls see. Row formatters turn channel rows and address diagnostics into string cells
 * for these tables. The Int thunk chains apply a curried printf formatter one argument at a time,
 * each step wrapping the function that remains.
 */
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Export.Electrical;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;

namespace Melronor.Export.Electrical
{
    public static partial class ElectricalSchematicCadEmitter
    {
        internal sealed partial class IoSummaryPageEmitter : OptimizedClosures.FSharpFunc<int, FSharpList<FSharpList<string>>, FSharpList<SchematicPrimitive>>
        {
            /// <summary>
            /// Builds one page of the hardware summary. The header counts rows from pageIndex*28 +
            /// 1 to pageIndex*28 + page.Length; pageIndex 1 with 10 rows gives "PAGE 2/n (ROWS
            /// 29..38 OF total)".
            /// </summary>
            public override FSharpList<SchematicPrimitive> Invoke(int pageIndex, FSharpList<FSharpList<string>> page)
            {
                Canvas canvas = new Canvas();
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> headerFormat =
                    PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>(
                            "3. I/O MODULE & RACK HARDWARE SUMMARY - PAGE %d/%d (ROWS %d..%d OF %d)"));
                // With no rows the first row is 0, so pageIndex 0 with an empty page reads "ROWS
                // 0..0" instead of "ROWS 1..0".
                int firstRow = rows.IsEmpty ? 0 : pageIndex * 28 + 1;
                sheetHeader(
                    canvas,
                    plan,
                    FSharpFunc<int, int>.InvokeFast<int, int, int, string>(new IntQuintAdapter(headerFormat), pageIndex + 1, pages.Length, firstRow, pageIndex * 28 + page.Length, rows.Length));
                // An empty page gets a framed notice in place of the table, and no pairing or
                // infrastructure section is drawn on it.
                if (page.IsEmpty)
                {
                    canvas.Rect(SchematicLayer.LPreview, 36.0, 460.0, 760.0, 82.0);
                    canvas.Text(SchematicLayer.LTitle, 46.0, 516.0, 3.5, "NO MODULE IS SIZED (NO BOUND PHYSICAL CHANNEL).");
                    canvas.Text(SchematicLayer.LNote, 46.0, 496.0, 2.5, "Unbound logical ports are never converted into physical PLC cards, terminals or purchase BOM lines.");
                    canvas.Text(SchematicLayer.LNote, 46.0, 480.0, 2.5, "Declare explicit %IX / %QX / %IW / %QW or plant-channel bindings in DSL v2 to size I/O hardware.");
                }
                else
                {
                    drawTableWithHeights(canvas, 36.0, 548.0, columns, page, 13.5, 3.5, 2.5);
                    // First free baseline below the table: the header row plus page.Length rows at
                    // 13.5 each, then an 18-unit gap. With 28 rows this is 548 - 391.5 - 18 =
                    // 138.5; with 10 rows it is 381.5.
                    double y = 548.0 - 13.5 * (page.Length + 1) - 18.0;
                    // Leftover sections go only on the final page. Their rows sit in ref cells
                    // shared across calls, so they are consumed when that page is rendered.
                    if (pageIndex == pages.Length - 1)
                    {
                        if (!remPairs.contents.IsEmpty)
                        {
                            // Counts the 12.5-high pairing rows that fit above 126, minus two.
                            // From y 381.5: 255.5 / 12.5 = 20.44, which truncates to 20, minus 2
                            // gives 18. From 138.5 the result is -1, so nothing is drawn.
                            int fit = (int)((y - 126.0) / 12.5) - 2;
                            if (fit >= 1)
                            {
                                FSharpList<FSharpList<string>> chunk = ListModule.Truncate(fit, remPairs.contents);
                                // Removes exactly as many rows as were drawn, so rows that did not
                                // fit stay in the cell.
                                remPairs.contents = ListModule.Skip(chunk.Length, remPairs.contents);
                                canvas.Text(SchematicLayer.LTitle, 36.0, y + 4.0, 3.5, fitMm(760.0, 3.5, "3B. DOUBLE-ACTING SOLENOID PAIRING SCHEDULE (2n / 2n+1 MUTEX RULE)"));
                                drawTableWithHeights(canvas, 36.0, y, pairCols, chunk, 12.5, 3.5, 2.5);
                                // Moves y below the pairing table. Eighteen rows drawn from 381.5
                                // leave y at 381.5 - 237.5 - 18 = 126.
                                y = y - 12.5 * (chunk.Length + 1) - 18.0;
                            }
                        }
                        // The infrastructure table is tried only once every pairing row is placed,
                        // which keeps section 3B ahead of 3C.
                        if (remPairs.contents.IsEmpty && !remInfra.contents.IsEmpty)
                        {
                            // Same sizing with a floor of 114, but this table is never split. It
                            // is drawn only if all remaining rows fit, and then the cell is
                            // cleared. From y 126 the fit is -2, so the table is skipped and its
                            // rows stay pending.
                            int fit = (int)((y - 114.0) / 12.5) - 2;
                            if (fit >= remInfra.contents.Length)
                            {
                                canvas.Text(SchematicLayer.LTitle, 36.0, y + 4.0, 3.5, fitMm(760.0, 3.5, "3C. RACK INFRASTRUCTURE PRESETS (PSU / CPU / BASE / NET)"));
                                drawTableWithHeights(canvas, 36.0, y, infraCols, remInfra.contents, 12.5, 3.5, 2.5);
                                remInfra.contents = FSharpList<FSharpList<string>>.Empty;
                            }
                        }
                    }
                }
                // Copies the canvas items into an immutable F# list for the caller.
                return SeqModule.ToList<SchematicPrimitive>(canvas.items);
            }
        }

        /// <summary>
        /// Maps an I/O channel row to the seven cells of the logical-port table.
        /// </summary>
        internal sealed class ChannelRowFormatter : FSharpFunc<IoChannelPlan.IoChannelRow, FSharpList<string>>
        {
            internal ChannelRowFormatter()
            {
            }

            public override FSharpList<string> Invoke(IoChannelPlan.IoChannelRow r)
            {
                // string.Equals here is ordinal and case-sensitive. Any other kind, including
                // null, is labelled LOGICAL_UNBOUND.
                string severity = string.Equals(r.Kind, "UNSUPPORTED_TEXT") ? "UNSUPPORTED_TEXT" : "LOGICAL_UNBOUND";
                // Cells in column order: id, kind, direction, data type, logical name, owner
                // chain, severity.
                return ListModule.OfArray(new string[] { r.Id, r.Kind, r.Direction, r.DataType, r.Logical, OwnerChainMapper.Instance.Invoke(r.Owners), severity });
            }

            /// <summary>
            /// Shared instance; the formatter holds no state.
            /// </summary>
            internal static readonly ChannelRowFormatter Instance = new ChannelRowFormatter();
        }

        /// <summary>
        /// Last link of the thunk chain: applies the final integer and returns the formatted
        /// string.
        /// </summary>
        internal sealed class SingleIntThunk : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal SingleIntThunk(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies one integer to a two-argument formatter and wraps the rest in a SingleIntThunk.
        /// </summary>
        internal sealed class DoubleIntThunk : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal DoubleIntThunk(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                return new SingleIntThunk(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Applies one integer and wraps the two-argument remainder in a DoubleIntThunk.
        /// </summary>
        internal sealed class TripleIntThunk : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal TripleIntThunk(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int value)
            {
                return new DoubleIntThunk(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Applies one integer and wraps the three-argument remainder in a TripleIntThunk.
        /// </summary>
        internal sealed class QuadIntThunk : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

            internal QuadIntThunk(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int value)
            {
                return new TripleIntThunk(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Entry to the five-integer chain. Each Invoke applies one argument and returns the next
        /// smaller thunk, so five calls yield one formatted header string.
        /// </summary>
        internal sealed class QuintIntThunk : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

            internal QuintIntThunk(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int value)
            {
                return new QuadIntThunk(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Builds the pages that list logical ports with no hardware binding. It reads only its
        /// captured fields, so pages can be built in any order.
        /// </summary>
        internal sealed class LogicalPortPageBuilder : OptimizedClosures.FSharpFunc<int, FSharpList<FSharpList<string>>, FSharpList<SchematicPrimitive>>
        {
            public ElectricalPlan plan;
            public FSharpList<Tuple<string, double>> columns;
            public FSharpList<FSharpList<string>> rows;
            /// <summary>
            /// pages.Length gives the total page count in the header, and rows.Length gives the
            /// total row count.
            /// </summary>
            public FSharpList<FSharpList<FSharpList<string>>> pages;

            internal LogicalPortPageBuilder(ElectricalPlan plan, FSharpList<Tuple<string, double>> columns, FSharpList<FSharpList<string>> rows, FSharpList<FSharpList<FSharpList<string>>> pages)
            {
                this.plan = plan;
                this.columns = columns;
                this.rows = rows;
                this.pages = pages;
            }

            /// <summary>
            /// Unlike the summary emitter, the first row is always pageIndex*28 + 1, so pageIndex 0
            /// with no rows reads "ROWS 1..0 OF 0".
            /// </summary>
            public override FSharpList<SchematicPrimitive> Invoke(int pageIndex, FSharpList<FSharpList<string>> page)
            {
                Canvas canvas = new Canvas();
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> headerFormat =
                    PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>(
                            "LOGICAL PORTS WITHOUT HARDWARE (LOGICAL_UNBOUND / UNSUPPORTED_TEXT) - NOT PROCURED - PAGE %d/%d (ROWS %d..%d OF %d)"));
                sheetHeader(
                    canvas,
                    plan,
                    FSharpFunc<int, int>.InvokeFast<int, int, int, string>(new QuintIntThunk(headerFormat), pageIndex + 1, pages.Length, pageIndex * 28 + 1, pageIndex * 28 + page.Length, rows.Length));
                // An empty page gets only the sheet header.
                if (!page.IsEmpty)
                {
                    drawTableWithHeights(canvas, 36.0, 548.0, columns, page, 13.5, 3.5, 2.5);
                    // The note sits 10 units below the table but never lower than 112. With 28
                    // rows it lands at 146.5; the clamp only takes effect from 31 rows upward.
                    double noteY = Math.Max(112.0, 548.0 - 13.5 * (page.Length + 1) - 10.0);
                    canvas.Text(SchematicLayer.LNote, 36.0, noteY, 2.5, fitMm(760.0, 2.5, "Ports above have no physical PLC address or plant channel binding. Zero hardware modules, terminals or wires are procured or synthesized."));
                }
                return SeqModule.ToList<SchematicPrimitive>(canvas.items);
            }
        }

        /// <summary>
        /// Maps an address-layout diagnostic to one table row.
        /// </summary>
        internal sealed class AddressDiagnosticRowMapper : FSharpFunc<AddressLayoutDiagnostic, FSharpList<string>>
        {
            internal AddressDiagnosticRowMapper()
            {
            }

            public override FSharpList<string> Invoke(AddressLayoutDiagnostic d)
            {
                // Cells in column order: subcode, severity, kind, address, logical path, message.
                return ListModule.OfArray(new string[] { d.subcodeValue, d.severityValue, d.kindValue, d.addressValue, d.logicalPathValue, d.messageValue });
            }

            /// <summary>
            /// Shared instance; the mapper holds no state.
            /// </summary>
            internal static readonly AddressDiagnosticRowMapper Instance = new AddressDiagnosticRowMapper();
        }

        /// <summary>
        /// Last link of the second thunk chain: applies the final integer and returns the string.
        /// </summary>
        internal sealed class SingleIntFormatThunk : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal SingleIntFormatThunk(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies one integer and wraps the one-argument remainder in a SingleIntFormatThunk.
        /// </summary>
        internal sealed class DoubleIntFormatThunk : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal DoubleIntFormatThunk(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                return new SingleIntFormatThunk(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Applies one integer and wraps the remainder in a DoubleIntFormatThunk.
        /// </summary>
        internal sealed class TripleIntFormatThunk : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal TripleIntFormatThunk(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int value)
            {
                return new DoubleIntFormatThunk(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Applies one integer and wraps the remainder in a TripleIntFormatThunk.
        /// </summary>
        internal sealed class QuadIntFormatThunk : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

            internal QuadIntFormatThunk(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int value)
            {
                return new TripleIntFormatThunk(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Five-integer entry of the second chain. It steps down through the Quad, Triple, Double
        /// and Single wrappers, one argument per call.
        /// </summary>
        internal sealed class QuintIntFormatThunk : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

            internal QuintIntFormatThunk(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int value)
            {
                return new QuadIntFormatThunk(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Applies a leading string argument, then hands the remaining five-integer formatter to a
        /// QuintIntFormatThunk. This lets a format with one string placeholder followed by five
        /// integers be applied step by step.
        /// </summary>
        internal sealed class HeaderFormatter2 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> Inner;

            internal HeaderFormatter2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Invoke(string value)
            {
                return new QuintIntFormatThunk(Inner.Invoke(value));
            }
        }
    }
}
