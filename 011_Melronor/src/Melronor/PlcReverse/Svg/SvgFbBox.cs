/*
 * Lays out and draws a function-block call as a box on the ladder grid. The port list for each
 * side comes from portNames, which puts the FB type's declared ports first, then the names the
 * call binds or wires, and lets PortNames drop blanks and case-insensitive repeats. totalInputRows
 * and totalRows turn those lists into a row count, which the ladder builder uses to advance its
 * row cursor. draw paints the box from a given row: a header row, an EN/ENO row, then one label
 * per port. Input rows take the height of a wired expression's layout, while output rows are one
 * row each.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Svg
{
    /// <summary>
    /// FB CALL box (IEC 61131-3).
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class SvgFbBox
    {
        /// <summary>
        /// Literal 4, the same as the four columns between the box's left edge at column 5 and its
        /// right edge at column 9 in draw.
        /// </summary>
        [global::Microsoft.FSharp.Core.LiteralAttribute()]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public const int BoxColSpan = 4;

        [global::Microsoft.FSharp.Core.LiteralAttribute()]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public const int InVarCols = 4;

        [global::Microsoft.FSharp.Core.LiteralAttribute()]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public const int OutVarCols = 4;

        /// <summary>
        /// Flattens the arrays that sources returns for call into one array of distinct names. It
        /// keeps first-seen order and the first spelling of names that differ only by case, and
        /// drops null and empty entries. For [["IN","PT"],["in","Q",""]] it returns
        /// ["IN","PT","Q"].
        /// </summary>
        internal static string[] PortNames(FbCall call, Microsoft.FSharp.Core.FSharpFunc<FbCall, Microsoft.FSharp.Collections.FSharpList<string[]>> sources, Microsoft.FSharp.Core.Unit unitVar)
        {
            Microsoft.FSharp.Collections.FSharpList<string[]> lst = sources.Invoke(call);
            int count;
            int acc;
            Microsoft.FSharp.Collections.FSharpList<string[]> xs;
            Microsoft.FSharp.Collections.FSharpList<string[]> tail;
            string[] arr;
            // First pass sums the array lengths, so the set and buffer are sized for the case
            // where no name repeats; an empty list gives zero.
            if (lst.TailOrNull == null)
            {
                count = 0;
            }
            else
            {
                acc = 0;
                xs = lst;
                tail = xs.TailOrNull;
                // TailOrNull is null only on the list's empty terminator, so each real node is
                // visited once and the terminator is never read.
                while (tail != null)
                {
                    arr = xs.HeadOrDefault;
                    // Checked addition throws OverflowException rather than wrapping if the
                    // lengths sum past int.MaxValue.
                    acc = checked(acc + Microsoft.FSharp.Collections.ArrayModule.Length<string>(arr));
                    xs = tail;
                    tail = xs.TailOrNull;
                }

                count = acc;
            }

            var seen = new System.Collections.Generic.HashSet<string>(count, System.StringComparer.OrdinalIgnoreCase);
            string[] buf = Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<string>(count);
            acc = 0;
            xs = lst;
            tail = xs.TailOrNull;
            while (tail != null)
            {
                arr = xs.HeadOrDefault;
                for (var i = 0; i < arr.Length; i++)
                {
                    var nm = arr[i];
                    // Add returns false for a name already seen under any casing, so acc counts
                    // only kept names and cannot pass count.
                    if (!string.IsNullOrEmpty(nm) && seen.Add(nm))
                    {
                        buf[acc] = nm;
                        acc++;
                    }
                }

                xs = tail;
                tail = xs.TailOrNull;
            }

            // Trims the buffer to its first acc slots: end is clamped to the last index and a
            // negative count becomes zero, so keeping nothing yields an empty array. In the
            // example above acc is 3, giving a 3-element copy of the 5-slot buffer.
            var end_ = acc - 1;
            var len1 = buf.Length;
            var end_0 = end_ < (0 + len1) ? end_ : (0 + len1) - 1;
            var end_0_0 = end_0;
            var count_0 = (end_0_0 - 0) + 1;
            var count_0_0 = count_0 < 0 ? 0 : count_0;
            var count_0_0_0 = count_0_0;
            arr = new string[count_0_0_0];
            var pos = count_0_0_0 - 1;
            var src = 0;
            // The do-while copies slots 0 through pos and is guarded so it does not run for an
            // empty result.
            if (pos >= 0)
            {
                do
                {
                    int copyArg;
                    int arg;
                    arg = src;
                    copyArg = 0 + arg;
                    arr[src] = buf[copyArg];
                    src = src + 1;
                }
                while (src != pos + 1);
            }

            return arr;
        }

        /// <summary>
        /// Port names of one side: the declared ports of the FB type first (when the call
        /// carries its port spec), then the names the call itself binds, through PortNames.
        /// </summary>
        internal static string[] portNames(FbCall call, Microsoft.FSharp.Core.FSharpFunc<FbPortSpec, Microsoft.FSharp.Collections.FSharpList<FbPortMeta>> metaOf, Microsoft.FSharp.Core.FSharpFunc<FbCall, Microsoft.FSharp.Collections.FSharpList<string[]>> namesOf)
        {
            // Declared names go in front so that, after de-duplication, the box lists ports in the
            // FB type's order and only names the type does not declare follow.
            Microsoft.FSharp.Collections.FSharpList<string[]> bound = namesOf.Invoke(call);
            Microsoft.FSharp.Collections.FSharpList<string[]> all = bound;
            // portSpecs is an option where null means None, so a call without a spec falls back to
            // its bound and wired names alone.
            if (call.portSpecs != null)
            {
                string[] declared = Microsoft.FSharp.Collections.ListModule.ToArray<string>(Microsoft.FSharp.Collections.ListModule.Map<FbPortMeta, string>(Microsoft.FSharp.Core.FSharpFunc<FbPortMeta, string>.FromConverter(p => p.portName), metaOf.Invoke(call.portSpecs.Value)));
                all = Microsoft.FSharp.Collections.FSharpList<string[]>.Cons(declared, bound);
            }
            // The list is already built, so PortNames gets a function that ignores its argument
            // and returns that list.
            return SvgFbBox.PortNames(call, Microsoft.FSharp.Core.FSharpFunc<FbCall, Microsoft.FSharp.Collections.FSharpList<string[]>>.FromConverter(_ => all), null);
        }

        /// <summary>True when the call marks the port as skipped (not drawn, row kept).</summary>
        internal static bool isSkipped(FbCall call, string port)
        {
            // A null skippedPorts skips nothing; otherwise the match follows that collection's own
            // Contains.
            return call.skippedPorts != null && call.skippedPorts.Contains(port);
        }

        /// <summary>
        /// Layout of the expression wired to a port (port names match ignoring case), laid out
        /// from column 0; None when the port has no expression.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<LdLayoutResult> tryGetLayout(Microsoft.FSharp.Collections.FSharpMap<string, CoilCondition> layouts, string port)
        {
            // A null map gives None instead of throwing.
            if (layouts == null)
                return null;
            // Linear scan because the map's own key lookup is case-sensitive; the first key in the
            // map's sorted order that equals port ignoring case wins.
            foreach (System.Collections.Generic.KeyValuePair<string, CoilCondition> kv in layouts)
            {
                // The layout is recomputed on each call, so totalInputRows and draw each lay the
                // same expression out again.
                if (string.Equals(kv.Key, port, System.StringComparison.OrdinalIgnoreCase))
                    return Microsoft.FSharp.Core.FSharpOption<LdLayoutResult>.Some(CoilLayout.layoutAt(0, kv.Value, 0, 0));
            }
            return null;
        }

        /// <summary>
        /// Rows of the whole box: the name row, the EN/ENO row, then the taller of the input
        /// side (expression heights) and the output side (one row each).
        /// </summary>
        internal static int totalRows(FbCall call)
        {
            // Example: inputs A (no expression), B (expression 3 rows high) and C give ins = 5,
            // and two outputs give outs = 2, so the box is 2 + 5 = 7 rows.
            int ins = SvgFbBox.totalInputRows(call);
            int outs = SvgFbBox.outputPortNames(call).Length;
            return 2 + (ins > outs ? ins : outs);
        }

        public static string[] inputPortNames(FbCall call)
        {
            // Inputs are the declared input ports first, then bound names, then names that have a
            // wired expression.
            return SvgFbBox.portNames(call, SvgFbBox.InputPortMetaSelector.Instance, SvgFbBox.InputPortNameSource.Instance);
        }

        public static string[] outputPortNames(FbCall call)
        {
            // Outputs are the declared output ports first, then the names of the output bindings.
            return SvgFbBox.portNames(call, SvgFbBox.OutputPortMetaSelector.Instance, SvgFbBox.OutputPortNameSource.Instance);
        }

        /// <summary>
        /// Returns the source of the first binding whose port name matches ignoring case. The loop
        /// stops once a match is found, so later duplicates are ignored; an empty list gives None.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static Microsoft.FSharp.Core.FSharpOption<string> tryGetBinding(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> bindings, string port)
        {
            Microsoft.FSharp.Core.FSharpOption<string> result = null;
            var tl = bindings;
            while (((Microsoft.FSharp.Core.FSharpOption<string>)result) == null && !(((Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>)tl).TailOrNull == null))
            {
                var tupledArg = tl.Head;
                var src = tupledArg.Item2;
                var pn = tupledArg.Item1;
                if (string.Equals(pn, port, (System.StringComparison)(global::System.StringComparison.OrdinalIgnoreCase)))
                {
                    result = Microsoft.FSharp.Core.FSharpOption<string>.Some(src);
                }

                tl = tl.Tail;
            }

            return result;
        }

        /// <summary>
        /// Sums the heights of every input port: one row for a port without a wired expression, the
        /// layout's Rows for one with. Skipped ports are counted the same way as drawn ones.
        /// </summary>
        internal static int totalInputRows(FbCall call)
        {
            Microsoft.FSharp.Collections.FSharpMap<string, CoilCondition> layouts = call.inputExpressions;
            var acc = 0;
            var ins = SvgFbBox.inputPortNames(call);
            var n = ins.Length;
            for (var i = 0; i < n; i++)
            {
                var port = ins[i];
                var rows = acc;
                var x = SvgFbBox.tryGetLayout(layouts, port);
                int n_1;
                if (x == null)
                {
                    n_1 = 1;
                }
                else
                {
                    var x_1 = x;
                    n_1 = ((Microsoft.FSharp.Core.FSharpOption<global::Melronor.PlcReverse.Ir.LdLayoutResult>)x_1).Value.Rows;
                }

                var n_2 = n_1;
                acc = rows + n_2;
            }

            return acc;
        }

        /// <summary>
        /// Draws the box for call with its top at rowOffset. Row rowOffset holds the instance name
        /// and FB type, rowOffset+1 the EN/ENO row, and ports start at rowOffset+2. Inputs and
        /// outputs keep separate row cursors, so the two sides are laid out independently, and the
        /// border height comes from totalRows.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1})]
        public static void draw(SvgElementRenderer er, FbCall call, int rowOffset, int gridCols)
        {
            var m = er.Metrics;
            var t = er.Theme;
            var labelColor = t.fbTextColor;
            var inPorts = SvgFbBox.inputPortNames(call);
            var outPorts = SvgFbBox.outputPortNames(call);
            var totalRows = SvgFbBox.totalRows(call);
            double x = m.gridStartPosX + 5 * m.cellWidth; // FB 오브젝트 자체는 Native Grid window 영향 없이 물리적 고정
            // The box spans grid columns 5 to 9; input expressions are drawn left of column 5 and
            // output destinations in column 9.
            double x2 = m.gridStartPosX + 9 * m.cellWidth;
            double rowH = m.cellHeight;
            // Top and bottom are inset 4 px from the row boundaries so stacked boxes keep a gap;
            // y2 is near the bottom of this box's last row.
            double y = m.topMarginSize + rowOffset * rowH + 4;
            double y2 = m.topMarginSize + (rowOffset + totalRows) * rowH - 4;
            er.Rect(x, y, x2 - x, y2 - y, Microsoft.FSharp.Core.FSharpOption<string>.Some(t.fbFillColor), Microsoft.FSharp.Core.FSharpOption<string>.Some(t.fbBorderColor), 2.0);
            // Instance name is bold at 12 px, with the FB type in 9 px text 18 px below it.
            er.Text(call.instanceName, x + 6, y + 4, 12, labelColor, Microsoft.FSharp.Core.FSharpOption<bool>.Some(true), null);
            er.Text(call.fbType, x + 6, y + 22, 9, labelColor, null, null);
            // Line across the box at the bottom of the header row separates the name from the
            // EN/ENO and port rows.
            var sepY = m.topMarginSize + (rowOffset + 1) * rowH;
            er.Line(x, sepY, x2, sepY, t.wireColor, 1.0);
            var r0 = rowOffset + 1;
            var enY = m.RowYCenter(r0);
            er.Text("EN", x + 4, enY - 7, 10, labelColor, Microsoft.FSharp.Core.FSharpOption<bool>.Some(true), null);
            er.Text("ENO", x2 - 4, enY - 7, 10, labelColor, Microsoft.FSharp.Core.FSharpOption<bool>.Some(true), Microsoft.FSharp.Core.FSharpOption<string>.Some("end"));
            // Only EN gets a wire from the left rail; ENO gets a label but no outgoing wire.
            er.Line(m.leftRailPosX, enY, x, enY, t.wireColor, 1.5);
            // Input row cursor advances by one for a skipped port and by the port's height
            // otherwise.
            var nextWorkingRow = rowOffset + 2;
            var i = 0;
            while (i < inPorts.Length)
            {
                var port = inPorts[i];
                // A skipped port draws nothing but still takes one row.
                if (SvgFbBox.isSkipped(call, port))
                {
                    nextWorkingRow = nextWorkingRow + 1;
                }
                else
                {
                    var x_1 = SvgFbBox.tryGetLayout(call.inputExpressions, port);
                    Microsoft.FSharp.Core.FSharpOption<int> n;
                    if (x_1 == null)
                    {
                        n = null;
                    }
                    else
                    {
                        var x_1_0 = x_1;
                        var x_1_1 = ((Microsoft.FSharp.Core.FSharpOption<global::Melronor.PlcReverse.Ir.LdLayoutResult>)x_1_0).Value;
                        n = Microsoft.FSharp.Core.FSharpOption<int>.Some(x_1_1.Rows);
                    }

                    // Height defaults to one row for a port without an expression.
                    var heightVal = ((Microsoft.FSharp.Core.FSharpOption<int>)n) != null ? n.Value : 1;
                    var y_0 = nextWorkingRow;
                    var yCenter = m.RowYCenter(y_0);
                    // Port label sits just inside the box's left edge, 7 px above the row centre.
                    er.Text(port, x + 4, yCenter - 7, 10, labelColor, Microsoft.FSharp.Core.FSharpOption<bool>.Some(true), null);
                    if (x_1 == null)
                    {
                        // Without an expression, the bound source name, if non-empty, is written
                        // centred in column 4, just left of the box and 14 px above the row
                        // centre.
                        var src = SvgFbBox.tryGetBinding(call.inputBindings, port);
                        if (src != null)
                        {
                            var src_0 = src;
                            if (!string.IsNullOrEmpty(src_0.Value))
                            {
                                var src_1 = src_0.Value;
                                var clx = m.gridStartPosX + 4 * m.cellWidth + m.cellWidth / 2.0;
                                var cly = m.RowYCenter(y_0);
                                er.Text(src_1, clx, cly - 14, 9, t.varLabelColor, null, Microsoft.FSharp.Core.FSharpOption<string>.Some("middle"));
                            }
                        }
                    }
                    else
                    {
                        var x_2 = x_1;
                        var x_2_0 = ((Microsoft.FSharp.Core.FSharpOption<global::Melronor.PlcReverse.Ir.LdLayoutResult>)x_2).Value;
                        // endCol is where the expression's layout ends; the feed wire runs from
                        // the left rail to grid column 0, where the layout starts.
                        var headC = x_2_0.endCol;
                        var curX = m.leftRailPosX;
                        var headLeftX = m.gridStartPosX + 0 * m.cellWidth;
                        er.Line(curX, yCenter, headLeftX, yCenter, t.wireColor, 1.5);

                        er.DrawLayout(x_2_0, y_0);
                        // If the layout stops short of the box at column 5, a horizontal wire
                        // bridges the gap: endCol 3 gives a 2-cell wire from column 3. A layout
                        // ending at or past column 5 gets no bridge.
                        if (headC < 5)
                        {
                            er.DrawHorzWireAt(headC, y_0, 5 - headC);
                        }
                    }

                    nextWorkingRow = nextWorkingRow + heightVal;
                }

                i = i + 1;
            }

            // Output cursor starts at the same first port row as the inputs and moves down one row
            // per port, skipped or not.
            var j = rowOffset + 2;
            var k = 0;
            while (k < outPorts.Length)
            {
                var port_0 = outPorts[k];
                if (SvgFbBox.isSkipped(call, port_0))
                {
                    j = j + 1;
                }
                else
                {
                    var y_1 = j;
                    var yCenter_0 = m.RowYCenter(y_1);
                    // Output labels are right-aligned ("end") just inside the box's right edge.
                    er.Text(port_0, x2 - 4, yCenter_0 - 7, 10, labelColor, Microsoft.FSharp.Core.FSharpOption<bool>.Some(true), Microsoft.FSharp.Core.FSharpOption<string>.Some("end"));
                    // The destination name, if non-empty, is centred in column 9, right of the
                    // box.
                    var dest_0 = SvgFbBox.tryGetBinding(call.outputBindings, port_0);
                    if (dest_0 != null)
                    {
                        var dest = dest_0;
                        if (!string.IsNullOrEmpty(dest.Value))
                        {
                            var dest_2 = dest.Value;
                            var clx_0 = m.gridStartPosX + 9 * m.cellWidth + m.cellWidth / 2.0;
                            var cly_0 = m.RowYCenter(y_1);
                            er.Text(dest_2, clx_0, cly_0 - 14, 9, t.varLabelColor, null, Microsoft.FSharp.Core.FSharpOption<string>.Some("middle"));
                        }
                    }

                    j = j + 1;
                }

                k = k + 1;
            }
        }

        /// <summary>
        /// Stateless function object that selects a port spec's input ports; its shared Instance is
        /// what inputPortNames passes to portNames.
        /// </summary>
        [System.Serializable]
        internal sealed class InputPortMetaSelector : Microsoft.FSharp.Core.FSharpFunc<FbPortSpec, Microsoft.FSharp.Collections.FSharpList<FbPortMeta>>
        {
            internal InputPortMetaSelector()
            {
            }

            public override Microsoft.FSharp.Collections.FSharpList<FbPortMeta> Invoke(FbPortSpec spec)
            {
                return spec.inputPorts;
            }

            internal static readonly InputPortMetaSelector Instance = new InputPortMetaSelector();
        }

        [System.Serializable]
        internal sealed partial class InputPortNameSource : Microsoft.FSharp.Core.FSharpFunc<FbCall, Microsoft.FSharp.Collections.FSharpList<string[]>>
        {
            internal InputPortNameSource()
            {
            }

            /// <summary>Input ports named by the call: its bindings, then its wired expressions.</summary>
            public override Microsoft.FSharp.Collections.FSharpList<string[]> Invoke(FbCall call)
            {
                // Binding names come first, so a port that is both bound and wired keeps its
                // binding's spelling after PortNames removes the repeat.
                string[] bound = Microsoft.FSharp.Collections.ListModule.ToArray<string>(Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<string, string>, string>(Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, string>, string>.FromConverter(b => b.Item1), call.inputBindings));
                // Keys of the expression map, in the map's sorted key order.
                string[] wired = Microsoft.FSharp.Collections.SeqModule.ToArray<string>(Microsoft.FSharp.Collections.SeqModule.Map<System.Collections.Generic.KeyValuePair<string, CoilCondition>, string>(Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.KeyValuePair<string, CoilCondition>, string>.FromConverter(kv => kv.Key), call.inputExpressions));
                return Microsoft.FSharp.Collections.ListModule.OfArray<string[]>(new string[][] { bound, wired });
            }

            internal static readonly InputPortNameSource Instance = new InputPortNameSource();
        }

        /// <summary>
        /// Output counterpart of the input selector, used by outputPortNames.
        /// </summary>
        [System.Serializable]
        internal sealed class OutputPortMetaSelector : Microsoft.FSharp.Core.FSharpFunc<FbPortSpec, Microsoft.FSharp.Collections.FSharpList<FbPortMeta>>
        {
            internal OutputPortMetaSelector()
            {
            }

            public override Microsoft.FSharp.Collections.FSharpList<FbPortMeta> Invoke(FbPortSpec spec)
            {
                return spec.outputPorts;
            }

            internal static readonly OutputPortMetaSelector Instance = new OutputPortMetaSelector();
        }

        [System.Serializable]
        internal sealed partial class OutputPortNameSource : Microsoft.FSharp.Core.FSharpFunc<FbCall, Microsoft.FSharp.Collections.FSharpList<string[]>>
        {
            internal OutputPortNameSource()
            {
            }

            /// <summary>Output ports named by the call's bindings.</summary>
            public override Microsoft.FSharp.Collections.FSharpList<string[]> Invoke(FbCall call)
            {
                string[] bound = Microsoft.FSharp.Collections.ListModule.ToArray<string>(Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<string, string>, string>(Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, string>, string>.FromConverter(b => b.Item1), call.outputBindings));
                // A single-array list, since outputs have no expression map.
                return Microsoft.FSharp.Collections.FSharpList<string[]>.Cons(bound, Microsoft.FSharp.Collections.FSharpList<string[]>.Empty);
            }

            internal static readonly OutputPortNameSource Instance = new OutputPortNameSource();
        }
    }
}
