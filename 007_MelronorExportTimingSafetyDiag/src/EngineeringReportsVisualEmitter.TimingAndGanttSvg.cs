/*
 * Renders two engineering-report charts as standalone SVG strings, and supplies ordering, equality
 * and hashing helpers for EnrichedSafetyRow plus membership scans over F# string lists.
 * BuildTimingSvg reads a scenario JSON object (title, window, signals with events) and sizes a
 * label column from the resolved signal names. It then draws a millisecond grid, one stepped
 * waveform row per signal, and a title block filled from options and the project IR. BuildGanttSvg
 * lays out one horizontal bar per tuple against a shared horizon. The comparison helpers call one
 * another in a chain, each passing the previous field's result forward so that only ties go on to
 * later fields.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag
{
    public static partial class EngineeringReportsVisualEmitter
    {
        /// <summary>
        /// Builds the timing diagram for one scenario card cObj. workIo and workByQual only feed
        /// the name resolvers, scanMs is only printed in the subtitle, and options supplies the
        /// drawing number and revision. The result is a complete svg element whose height grows
        /// with the number of signals.
        /// </summary>
        internal static string BuildTimingSvg(ControlProjectIr ir, JsonObject options, FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo, FSharpMap<string, IrWork> workByQual, int scanMs, JsonObject cObj)
        {
            // Missing title, segmentId and kind become empty strings, which leaves blank spots in
            // the heading and subtitle.
            string title = jStr(cObj, "title", "");
            string segmentId = jStr(cObj, "segmentId", "");
            string kind = jStr(cObj, "kind", "");
            // faultCode defaults to "NONE" when absent, so the subtitle always shows a Fault
            // entry.
            string faultCode = jStr(cObj, "faultCode", "NONE");
            FSharpOption<double> windowOpt = jFloatOpt(cObj, "windowMs");
            // The window falls back to 100 ms when windowMs is absent and is clamped to at least
            // 10 ms. Every x position below divides by this value, so the clamp also keeps those
            // divisions off zero. For example, windowMs 4 becomes 10.
            double windowArguments = Math.Max(10, windowOpt != null ? windowOpt.Value : 100);
            FSharpList<JsonObject> signals = jObjs(((JsonNode)cObj)!["signals"]);
            // rowNames is used only to size the label column. Each row's displayed name is
            // resolved again inside the signal loop and truncated there.
            FSharpList<string> rowNames = ListModule.Map<JsonObject, string>(new CardRenderer(workIo, workByQual), signals);
            // Each name is measured by LabelWidthMeasurer, and the results are folded by
            // LabelWidthAccumulator starting from 260.
            double labelWidth = ListModule.Fold<double, double>(LabelWidthAccumulator.Instance, 260, ListModule.Map<string, double>(LabelWidthMeasurer.Instance, rowNames));
            // The label column is the folded width plus 84 px for the role badge, capped at 520
            // and rounded up. A fold result of 300 gives 384.
            double label = Math.Ceiling(Math.Min(520, labelWidth + 84));
            // Total width is the label column, plus the 760 px plotting area, plus a 44 px right
            // margin. With a 384 px label column that is 1188.
            int width = (int)(label + 760 + 44);
            int top = 88;
            // Height reserves an 88 px header and 32 px per signal row, keeping at least one row
            // when the list is empty. It then adds 74 + 28 px for the title-block area. Three
            // signals give 88 + 96 + 102 = 286.
            int height = top + Math.Max(1, signals.Length) * 32 + 74 + 28;
            StringBuilder sb = new StringBuilder();
            // The same number feeds the viewBox width and the CSS max-width, so the drawing
            // shrinks in narrow containers but never grows past its natural pixel width.
            // InvariantCulture keeps decimal points as periods whatever the thread culture.
            StringBuilder bg = sb.AppendFormat(InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 {0} {1}\" width=\"100%\" style=\"max-width:{0}px;height:auto;font-family:'Malgun Gothic','Segoe UI',sans-serif\">", Operators.Box(width), Operators.Box(height));
            bg = sb.AppendFormat(InvariantCulture, "<rect x=\"1\" y=\"1\" width=\"{0}\" height=\"{1}\" rx=\"6\" fill=\"#ffffff\" stroke=\"#cbd5e1\" stroke-width=\"1.5\"/>", Operators.Box(width - 2), Operators.Box(height - 2));
            // The title and every other free-text value pass through HtmlEncode, so characters
            // such as < or & cannot break the SVG markup.
            bg = sb.Append("<text x=\"18\" y=\"28\" font-size=\"15\" font-weight=\"700\" fill=\"#0f172a\">" + WebUtility.HtmlEncode(title) + "</text>");
            // The five values fill the placeholders in order. The window is printed with up to
            // three decimals in invariant culture.
            bg = sb.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string, int>>("<text x=\"18\" y=\"48\" font-size=\"11.5\" fill=\"#475569\">%P() · %P() · Fault: %P() · Window: %P() ms · Scan dt=%P() ms</text>", new object[5]
            {
                WebUtility.HtmlEncode(segmentId),
                WebUtility.HtmlEncode(kind),
                WebUtility.HtmlEncode(faultCode),
                windowArguments.ToString("0.###", CultureInfo.InvariantCulture),
                scanMs
            }, null)));
            // Eleven vertical grid lines split the window into tenths, running from 0 to the full
            // window.
            for (int gridLine = 0; gridLine < 11; gridLine++)
            {
                // Example: with a 100 ms window, gridLine 3 gives t = 30 and x = label + 228.
                double t = windowArguments * gridLine / 10;
                double x = label + t / windowArguments * 760;
                string text;
                // These values become the SVG text-anchor. They keep the first tick label inside
                // the left edge of the plot and the last inside the right edge, and inner labels
                // are centred on their lines.
                switch (gridLine)
                {
                    case 0:
                        text = "start";
                        break;
                    case 10:
                        text = "end";
                        break;
                    default:
                        text = "middle";
                        break;
                }
                string anchor = text;
                // Each grid line runs from just under the tick labels (y 68) to the bottom edge of
                // the last signal row.
                bg = sb.AppendFormat(InvariantCulture, "<line x1=\"{0:0.##}\" y1=\"68\" x2=\"{0:0.##}\" y2=\"{1}\" stroke=\"#e2e8f0\" stroke-width=\"1\"/>", Operators.Box(x), Operators.Box(88 + signals.Length * 32));
                bg = sb.AppendFormat(InvariantCulture, "<text x=\"{0:0.##}\" y=\"63\" font-size=\"10\" fill=\"#64748b\" text-anchor=\"{1}\">{2} ms</text>", Operators.Box(x), anchor, t.ToString("0.###", CultureInfo.InvariantCulture));
            }
            // One row per signal: a coloured role badge, the name, then a stepped waveform path.
            for (int signalIndex = 0; signalIndex < signals.Length; signalIndex++)
            {
                JsonObject signal = signals[signalIndex];
                int row = signalIndex;
                // A missing role reads as PLAN. Any unrecognised role also gets the PLAN label and
                // colour through the default branch.
                string role = jStr(signal, "role", "PLAN");
                // Display names are resolved through workIo and workByQual, then cut to 64 display
                // units by truncateDisplay before they are encoded.
                string name = truncateDisplay(64, ResolveCommandOrFeedbackName(workIo, workByQual, jStr(signal, "name", "")));
                string roleText;
                string color;
                switch (role)
                {
                    case "ACTION_OUT":
                        roleText = "OUT";
                        color = "#0284c7";
                        break;
                    case "ACTION_IN":
                        roleText = "IN";
                        color = "#2563eb";
                        break;
                    case "SAFETY":
                        roleText = "SAFE";
                        color = "#059669";
                        break;
                    case "DIAG":
                        roleText = "DIAG";
                        color = "#dc2626";
                        break;
                    default:
                        roleText = "PLAN";
                        color = "#334155";
                        break;
                }
                string roleKind = roleText;
                string rowColor = color;
                // y is the row's low-level baseline, 22 px below the row's top edge. The high
                // level is drawn 13 px above it. Row 0 gives y = 110.
                double y = top + row * 32 + 22;
                // Odd rows get a light background band, which produces alternating stripes across
                // the full inner width.
                if (row % 2 == 1)
                {
                    bg = sb.AppendFormat(InvariantCulture, "<rect x=\"12\" y=\"{0}\" width=\"{1}\" height=\"{2}\" fill=\"#f8fafc\"/>", Operators.Box(top + row * 32), Operators.Box(width - 24), Operators.Box(32));
                }
                // The badge rectangle uses the role colour at 14% opacity, so the bold text drawn
                // in the same colour stays readable on top of it.
                bg = sb.AppendFormat(InvariantCulture, "<rect x=\"16\" y=\"{0:0.##}\" width=\"38\" height=\"16\" rx=\"3\" fill=\"{1}\" fill-opacity=\"0.14\"/>", Operators.Box(y - 12), rowColor);
                bg = sb.AppendFormat(InvariantCulture, "<text x=\"35\" y=\"{0:0.##}\" font-size=\"9.5\" font-weight=\"700\" fill=\"{1}\" text-anchor=\"middle\">{2}</text>", Operators.Box(y - 1), rowColor, roleKind);
                bg = sb.AppendFormat(InvariantCulture, "<text x=\"62\" y=\"{0:0.##}\" font-size=\"11.5\" fill=\"#0f172a\">{1}</text>", Operators.Box(y - 1), WebUtility.HtmlEncode(name));
                FSharpList<JsonObject> events = jObjs(((JsonNode)signal)!["events"]);
                StringBuilder path = new StringBuilder();
                // Every waveform starts at the low level on the left edge of the plot, whatever
                // the first event says.
                path.AppendFormat(InvariantCulture, "M {0:0.##} {1:0.##}", Operators.Box(label), Operators.Box(y));
                bool high = false;
                FSharpList<JsonObject> rest = events;
                FSharpList<JsonObject> source = rest.TailOrNull;
                // Walks the event list in its given order. Nothing here sorts events or clamps
                // their times to the window, so out-of-order or out-of-range atMs values are drawn
                // backwards or outside the plot.
                while (source != null)
                {
                    JsonObject eventOfObj = rest.HeadOrDefault;
                    FSharpOption<double> atOpt = jFloatOpt(eventOfObj, "atMs");
                    // A missing atMs is treated as 0 ms.
                    double time = atOpt != null ? atOpt.Value : 0;
                    JsonNode highNode = ((JsonNode)eventOfObj)["high"];
                    // A missing high field counts as low. A present value must be a JSON boolean,
                    // or GetValue<bool> throws.
                    bool value2 = highNode != null && highNode.GetValue<bool>();
                    double value3 = (high ? (y - 13) : y);
                    double value4 = (value2 ? (y - 13) : y);
                    // Each event adds two segments: a horizontal run at the previous level up to
                    // the event time, then a vertical step to the new level. With label 384,
                    // window 100 and y 110, a high event at 25 ms after a low level appends "L 574
                    // 110 L 574 97".
                    path.AppendFormat(InvariantCulture, " L {0:0.##} {1:0.##} L {0:0.##} {2:0.##}", Operators.Box(label + time / windowArguments * 760), Operators.Box(value3), Operators.Box(value4));
                    // The level just reached becomes the starting level for the next event.
                    high = value2;
                    rest = source;
                    source = rest.TailOrNull;
                }
                // windowArguments / windowArguments is 1, so this extends the last level to the
                // right edge of the plot at label + 760.
                path.AppendFormat(InvariantCulture, " L {0:0.##} {1:0.##}", Operators.Box(label + windowArguments / windowArguments * 760), Operators.Box(high ? (y - 13) : y));
                bg = sb.AppendFormat(InvariantCulture, "<path d=\"{0}\" fill=\"none\" stroke=\"{1}\" stroke-width=\"2\"/>", path.ToString(), rowColor);
            }
            // The 430 px wide title block sits 12 px under the last row, right-aligned with a 16
            // px margin. Its 58 px height fits inside the 102 px reserved when height was
            // computed.
            int titleY = top + Math.Max(1, signals.Length) * 32 + 12;
            int titleX = width - 430 - 16;
            bg = sb.AppendFormat(InvariantCulture, "<g class=\"iso7200-title-block\" transform=\"translate({0},{1})\">", Operators.Box(titleX), Operators.Box(titleY));
            bg = sb.AppendFormat(InvariantCulture, "<rect x=\"0\" y=\"0\" width=\"{0}\" height=\"58\" rx=\"4\" fill=\"#f8fafc\" stroke=\"#475569\" stroke-width=\"1.2\"/>", Operators.Box(430));
            // drawing_no falls back to the project name plus "-TIMING", and revision falls back to
            // "DRAFT", when options lacks them.
            string drawingNumber = EngineeringCommon.getText(options, "drawing_no", ir.ProjectName + "-TIMING");
            string revision = EngineeringCommon.getText(options, "revision", "DRAFT");
            bg = sb.Append("<text x=\"10\" y=\"18\" font-size=\"11\" font-weight=\"700\" fill=\"#0f172a\">KS B ISO 7200 · PROJECT: " + WebUtility.HtmlEncode(ir.ProjectName) + "</text>");
            bg = sb.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("<text x=\"10\" y=\"35\" font-size=\"10\" fill=\"#334155\">DWG: %P() · REV: %P() · UNIT: ms</text>", new object[2]
            {
                WebUtility.HtmlEncode(drawingNumber),
                WebUtility.HtmlEncode(revision)
            }, null)));
            // This fixed footer text closes both the title-block group and the root svg element,
            // so nothing may be appended to sb after it.
            bg = sb.Append("<text x=\"10\" y=\"50\" font-size=\"9.5\" fill=\"#64748b\">IR-DERIVED SCENARIO · runtime=NOT_RUN · physicalAcceptance=NOT_RUN</text></g></svg>");
            return sb.ToString();
        }

        /// <summary>
        /// Returns true when any element of xs1 equals value under ordinal string comparison. It
        /// scans from head to tail and stops at the first match. An empty list gives false, and a
        /// null value matches a null element. The loop stands in for recursion, moving xs1 to its
        /// tail on each pass.
        /// </summary>
        internal static bool ListContainsValue<a>(string value, a dictionaryKeys, FSharpList<string> xs1)
        {
            while (true)
            {
                // A non-null TailOrNull means xs1 still has a head. The empty list ends the scan
                // with false.
                if (xs1.TailOrNull != null)
                {
                    FSharpList<string> rest = xs1;
                    FSharpList<string> tailOrNull = rest.TailOrNull;
                    string head = rest.HeadOrDefault;
                    if (string.Equals(value, head))
                    {
                        return true;
                    }
                    string dictionaryKeys2 = value;
                    a @this = dictionaryKeys;
                    xs1 = tailOrNull;
                    dictionaryKeys = @this;
                    value = dictionaryKeys2;
                    continue;
                }
                return false;
            }
        }

        /// <summary>
        /// Renders a Gantt chart in which each tuple is (name, start, duration, fill colour,
        /// right-hand text), all in the same time unit as horizon. Rows appear in list order.
        /// </summary>
        internal static string BuildGanttSvg(string title, FSharpList<Tuple<string, double, double, string, string>> bars, double horizon)
        {
            // Bar labels are measured by BarLabelWidthMeasurer, and the widths are folded by
            // BarWidthAccumulator from a seed of 200.
            double labelWidth = ListModule.Fold<double, double>(BarWidthAccumulator.Instance, 200, ListModule.Map<Tuple<string, double, double, string, string>, double>(BarLabelWidthMeasurer.Instance, bars));
            // The label column is the folded width plus 28 px, capped at 420 and rounded up.
            double label = Math.Ceiling(Math.Min(420, labelWidth + 28));
            // chart is the x where the trailing text column begins: label column, plus the 620 px
            // bar track, plus a 12 px gap. The total width then adds 130 px for that text.
            double chart = label + 620 + 12;
            int width = (int)(chart + 130);
            int top = 54;
            // Height is a 54 px header, 30 px per bar (at least one), and a 16 px bottom margin.
            // Four bars give 190.
            int height = top + Math.Max(1, bars.Length) * 30 + 16;
            // Clamping the horizon to at least 1 avoids division by zero, or a negative scale,
            // when horizon is 0 or below.
            double horizon2 = Math.Max(1, horizon);
            StringBuilder sb = new StringBuilder();
            StringBuilder bg = sb.AppendFormat(InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 {0} {1}\" width=\"100%\" style=\"max-width:{0}px;height:auto;font-family:'Malgun Gothic','Segoe UI',sans-serif\">", Operators.Box(width), Operators.Box(height));
            bg = sb.AppendFormat(InvariantCulture, "<rect x=\"1\" y=\"1\" width=\"{0}\" height=\"{1}\" rx=\"6\" fill=\"#ffffff\" stroke=\"#e2e8f0\"/>", Operators.Box(width - 2), Operators.Box(height - 2));
            bg = sb.Append("<text x=\"16\" y=\"26\" font-size=\"14\" font-weight=\"700\" fill=\"#0f172a\">" + WebUtility.HtmlEncode(title) + "</text>");
            int index = 0;
            FSharpList<Tuple<string, double, double, string, string>> rest = bars;
            FSharpList<Tuple<string, double, double, string, string>> source = rest.TailOrNull;
            // Iterates the bars in order, using index as the row number. The loop ends when rest
            // becomes the empty list, whose TailOrNull is null.
            while (source != null)
            {
                Tuple<string, double, double, string, string> bar = rest.HeadOrDefault;
                int row = index;
                string name = bar.Item1;
                double start = bar.Item2;
                double duration = bar.Item3;
                string color = bar.Item4;
                string text = bar.Item5;
                // Row tops start at 42 and are 30 px apart. The stripe starts 4 px higher so that
                // it surrounds the 18 px bar drawn at y + 1.
                int y = 42 + row * 30;
                if (row % 2 == 1)
                {
                    bg = sb.AppendFormat(InvariantCulture, "<rect x=\"10\" y=\"{0}\" width=\"{1}\" height=\"{2}\" fill=\"#f8fafc\"/>", Operators.Box(y - 4), Operators.Box(width - 20), Operators.Box(30));
                }
                // Example: with horizon 1000, start 250 places the bar at label + 155.
                double v = label + start / horizon2 * 620;
                // Bars are never narrower than 2 px, so very short durations stay visible.
                // Duration 1 on a 1000 horizon scales to 0.62 and is drawn at 2. Starts or
                // durations past the horizon are not clamped.
                double width2 = Math.Max(2, duration / horizon2 * 620);
                // Names are cut to 52 display units before encoding.
                bg = sb.AppendFormat(InvariantCulture, "<text x=\"16\" y=\"{0}\" font-size=\"11.5\" fill=\"#0f172a\">{1}</text>", Operators.Box(y + 15), WebUtility.HtmlEncode(truncateDisplay(52, name)));
                // A grey track spanning the full 620 px sits behind each coloured bar.
                bg = sb.AppendFormat(InvariantCulture, "<rect x=\"{0:0.##}\" y=\"{1}\" width=\"{2:0.##}\" height=\"18\" rx=\"3\" fill=\"#f1f5f9\"/>", Operators.Box(label), Operators.Box(y + 1), Operators.Box(620));
                // The tuple's colour string is inserted as the fill attribute without encoding.
                bg = sb.AppendFormat(InvariantCulture, "<rect x=\"{0:0.##}\" y=\"{1}\" width=\"{2:0.##}\" height=\"18\" rx=\"3\" fill=\"{3}\"/>", Operators.Box(v), Operators.Box(y + 1), Operators.Box(width2), color);
                bg = sb.AppendFormat(InvariantCulture, "<text x=\"{0:0.##}\" y=\"{1}\" font-size=\"11\" font-family=\"Consolas,monospace\" fill=\"#334155\">{2}</text>", Operators.Box(chart), Operators.Box(y + 15), WebUtility.HtmlEncode(text));
                index++;
                rest = source;
                source = rest.TailOrNull;
            }
            return sb.Append("</svg>").ToString();
        }

        /// <summary>
        /// Last stage of a field-by-field row comparison. n carries the caller's previous field
        /// result, and a positive n is returned at once. Callers return negative results themselves
        /// before calling, so n here is zero or positive. Ties are ordered by occurrence, detection
        /// and risk priority number, then by status (ordinal).
        /// </summary>
        internal static int CompareRowCounters(EnrichedSafetyRow @this, EnrichedSafetyRow objTemp, int n, Unit __unique)
        {
            if (n > 0)
            {
                return n;
            }
            int n2 = Operators.Compare(@this.occurrence, objTemp.occurrence);
            if (n2 < 0)
            {
                return n2;
            }
            if (n2 > 0)
            {
                return n2;
            }
            int n3 = Operators.Compare(@this.detection, objTemp.detection);
            if (n3 < 0)
            {
                return n3;
            }
            if (n3 > 0)
            {
                return n3;
            }
            int n4 = Operators.Compare(@this.riskPriorityNumber, objTemp.riskPriorityNumber);
            if (n4 < 0)
            {
                return n4;
            }
            if (n4 > 0)
            {
                return n4;
            }
            return string.CompareOrdinal(@this.status, objTemp.status);
        }

        /// <summary>
        /// Continues a comparison after the address field. A positive n short-circuits; ties go on
        /// to failureMode, mitigation and acceptance (ordinal), then severity.
        /// </summary>
        internal static int CompareRowNamesThenLevel(EnrichedSafetyRow @this, EnrichedSafetyRow objTemp, int n, Unit __unique)
        {
            if (n > 0)
            {
                return n;
            }
            int num = string.CompareOrdinal(@this.failureMode, objTemp.failureMode);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.mitigation, objTemp.mitigation);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.acceptance, objTemp.acceptance);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // A negative severity result returns here. A zero or positive result goes to
            // CompareRowCounters, which returns a positive value unchanged and breaks a zero tie
            // on the remaining counters.
            int n2 = Operators.Compare(@this.severity, objTemp.severity);
            if (n2 < 0)
            {
                return n2;
            }
            return CompareRowCounters(@this, objTemp, n2, null);
        }

        /// <summary>
        /// Orders rows by kind, construct, workIds and address, handing all later fields to
        /// CompareRowNamesThenLevel. A positive incoming n short-circuits. testId and rowNumber
        /// play no part in this chain.
        /// </summary>
        internal static int CompareRowRolesThenTags(EnrichedSafetyRow @this, EnrichedSafetyRow objTemp, int n, Unit __unique)
        {
            if (n > 0)
            {
                return n;
            }
            int num = string.CompareOrdinal(@this.kind, objTemp.kind);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.construct, objTemp.construct);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // workIds lists are compared element by element with the fixed F# generic comparer,
            // not a caller-supplied one.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<string> that7233 = objTemp.workIds;
            FSharpList<string> that7232 = @this.workIds;
            int n2 = that7232.CompareTo(that7233, genericComparer);
            if (n2 < 0)
            {
                return n2;
            }
            if (n2 > 0)
            {
                return n2;
            }
            int num3 = string.CompareOrdinal(@this.address, objTemp.address);
            if (num3 < 0)
            {
                return num3;
            }
            return CompareRowNamesThenLevel(@this, objTemp, num3, null);
        }

        /// <summary>
        /// Uses the same field order as CompareRowCounters: occurrence, detection, risk priority
        /// number, then status. It closes the chain that CompareRowNamesOrdered starts.
        /// </summary>
        internal static int CompareRowCountersOnly(EnrichedSafetyRow @this, EnrichedSafetyRow objTemp, int n, Unit __unique)
        {
            if (n > 0)
            {
                return n;
            }
            int n2 = Operators.Compare(@this.occurrence, objTemp.occurrence);
            if (n2 < 0)
            {
                return n2;
            }
            if (n2 > 0)
            {
                return n2;
            }
            int n3 = Operators.Compare(@this.detection, objTemp.detection);
            if (n3 < 0)
            {
                return n3;
            }
            if (n3 > 0)
            {
                return n3;
            }
            int n4 = Operators.Compare(@this.riskPriorityNumber, objTemp.riskPriorityNumber);
            if (n4 < 0)
            {
                return n4;
            }
            if (n4 > 0)
            {
                return n4;
            }
            return string.CompareOrdinal(@this.status, objTemp.status);
        }

        /// <summary>
        /// Starts a fresh comparison at address. It compares address, failureMode, mitigation and
        /// acceptance (all ordinal), then severity, and leaves remaining ties to
        /// CompareRowCountersOnly.
        /// </summary>
        internal static int CompareRowNamesOrdered(EnrichedSafetyRow @this, EnrichedSafetyRow objTemp, Unit __unique)
        {
            int num = string.CompareOrdinal(@this.address, objTemp.address);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.failureMode, objTemp.failureMode);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.mitigation, objTemp.mitigation);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.acceptance, objTemp.acceptance);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            int n = Operators.Compare(@this.severity, objTemp.severity);
            if (n < 0)
            {
                return n;
            }
            return CompareRowCountersOnly(@this, objTemp, n, null);
        }

        /// <summary>
        /// Full row ordering with a caller-supplied comparer. It compares testId, kind and
        /// construct first, then workIds using comp, then everything from address onward through
        /// CompareRowNamesOrdered. rowNumber is never compared, so rows that differ only in
        /// rowNumber compare as 0.
        /// </summary>
        internal static int CompareRowRolesAndTags(IComparer comp, EnrichedSafetyRow @this, EnrichedSafetyRow objTemp, int n, Unit __unique)
        {
            if (n > 0)
            {
                return n;
            }
            int num = string.CompareOrdinal(@this.testId, objTemp.testId);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.kind, objTemp.kind);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.construct, objTemp.construct);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            FSharpList<string> that7233 = objTemp.workIds;
            FSharpList<string> that7232 = @this.workIds;
            // comp is the caller's comparer, so workIds ordering follows the caller's semantics
            // rather than the fixed generic comparer used in CompareRowRolesThenTags.
            int n2 = that7232.CompareTo(that7233, comp);
            if (n2 < 0)
            {
                return n2;
            }
            if (n2 > 0)
            {
                return n2;
            }
            return CompareRowNamesOrdered(@this, objTemp, null);
        }

        /// <summary>
        /// Folds every row field into one hash, from status first to rowNumber last, with the same
        /// mix step each time: the field hash plus the running value shifted left 6 and right 2,
        /// plus a fixed constant. Null strings contribute 0, and workIds is hashed through comp.
        /// Unlike RowEquals, it also covers testId, kind, construct, workIds and rowNumber.
        /// </summary>
        internal static int GetRowHashCode(IEqualityComparer comp, EnrichedSafetyRow @this, Unit __unique)
        {
            int num = 0;
            int num2 = ((@this.status != null) ? @this.status.GetHashCode() : 0);
            num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
            int hashCode = @this.riskPriorityNumber.GetHashCode();
            num = -1640531527 + (hashCode + ((num << 6) + (num >> 2)));
            int hashCode2 = @this.detection.GetHashCode();
            num = -1640531527 + (hashCode2 + ((num << 6) + (num >> 2)));
            int hashCode3 = @this.occurrence.GetHashCode();
            num = -1640531527 + (hashCode3 + ((num << 6) + (num >> 2)));
            int hashCode4 = @this.severity.GetHashCode();
            num = -1640531527 + (hashCode4 + ((num << 6) + (num >> 2)));
            int num3 = ((@this.acceptance != null) ? @this.acceptance.GetHashCode() : 0);
            num = -1640531527 + (num3 + ((num << 6) + (num >> 2)));
            int num4 = ((@this.mitigation != null) ? @this.mitigation.GetHashCode() : 0);
            num = -1640531527 + (num4 + ((num << 6) + (num >> 2)));
            int num5 = ((@this.failureMode != null) ? @this.failureMode.GetHashCode() : 0);
            num = -1640531527 + (num5 + ((num << 6) + (num >> 2)));
            int num6 = ((@this.address != null) ? @this.address.GetHashCode() : 0);
            num = -1640531527 + (num6 + ((num << 6) + (num >> 2)));
            int hashCode5 = @this.workIds.GetHashCode(comp);
            num = -1640531527 + (hashCode5 + ((num << 6) + (num >> 2)));
            int num7 = ((@this.construct != null) ? @this.construct.GetHashCode() : 0);
            num = -1640531527 + (num7 + ((num << 6) + (num >> 2)));
            int num8 = ((@this.kind != null) ? @this.kind.GetHashCode() : 0);
            num = -1640531527 + (num8 + ((num << 6) + (num >> 2)));
            int num9 = ((@this.testId != null) ? @this.testId.GetHashCode() : 0);
            num = -1640531527 + (num9 + ((num << 6) + (num >> 2)));
            int hashCode6 = @this.rowNumber.GetHashCode();
            return -1640531527 + (hashCode6 + ((num << 6) + (num >> 2)));
        }

        /// <summary>
        /// Equality over address, failureMode, mitigation, acceptance, severity, occurrence,
        /// detection, risk priority number and status, checked in that order and stopping at the
        /// first mismatch. workIds, testId, kind, construct and rowNumber are not consulted.
        /// </summary>
        internal static bool RowEquals(EnrichedSafetyRow @this, EnrichedSafetyRow objTemp, Unit __unique)
        {
            if (Operators.Equals(@this.address, objTemp.address))
            {
                if (Operators.Equals(@this.failureMode, objTemp.failureMode))
                {
                    if (Operators.Equals(@this.mitigation, objTemp.mitigation))
                    {
                        if (Operators.Equals(@this.acceptance, objTemp.acceptance))
                        {
                            if (Operators.Equals(@this.severity, objTemp.severity))
                            {
                                if (Operators.Equals(@this.occurrence, objTemp.occurrence))
                                {
                                    if (Operators.Equals(@this.detection, objTemp.detection))
                                    {
                                        if (Operators.Equals(@this.riskPriorityNumber, objTemp.riskPriorityNumber))
                                        {
                                            return Operators.Equals(@this.status, objTemp.status);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same chain as RowEquals, with workIds checked first by F# structural equality. Two lists
        /// match when they hold equal strings in the same order.
        /// </summary>
        internal static bool RowEqualsWithLists(EnrichedSafetyRow @this, EnrichedSafetyRow objTemp, Unit __unique)
        {
            if (Operators.Equals(@this.workIds, objTemp.workIds))
            {
                if (Operators.Equals(@this.address, objTemp.address))
                {
                    if (Operators.Equals(@this.failureMode, objTemp.failureMode))
                    {
                        if (Operators.Equals(@this.mitigation, objTemp.mitigation))
                        {
                            if (Operators.Equals(@this.acceptance, objTemp.acceptance))
                            {
                                if (Operators.Equals(@this.severity, objTemp.severity))
                                {
                                    if (Operators.Equals(@this.occurrence, objTemp.occurrence))
                                    {
                                        if (Operators.Equals(@this.detection, objTemp.detection))
                                        {
                                            if (Operators.Equals(@this.riskPriorityNumber, objTemp.riskPriorityNumber))
                                            {
                                                return Operators.Equals(@this.status, objTemp.status);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Walks xs1 and returns true on the first element equal to prefix as a whole string. This
        /// is an ordinal equality test, not a starts-with test. Reaching the empty list returns
        /// false.
        /// </summary>
        internal static bool ContainsPrefix<a>(string prefix, a dictionaryKeys, FSharpList<string> xs1)
        {
            while (true)
            {
                // A non-null TailOrNull means an element remains. The empty list ends the loop.
                if (xs1.TailOrNull != null)
                {
                    FSharpList<string> rest = xs1;
                    FSharpList<string> tailOrNull = rest.TailOrNull;
                    string head = rest.HeadOrDefault;
                    if (string.Equals(prefix, head))
                    {
                        return true;
                    }
                    string dictionaryKeys2 = prefix;
                    a @this = dictionaryKeys;
                    xs1 = tailOrNull;
                    dictionaryKeys = @this;
                    prefix = dictionaryKeys2;
                    continue;
                }
                return false;
            }
        }

        /// <summary>
        /// Same whole-string membership scan as ListContainsValue. It returns true on the first
        /// ordinal match and false once the list is exhausted, including for an empty list.
        /// </summary>
        internal static bool ListContainsItem<a>(string value, a dictionaryKeys, FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull != null)
                {
                    FSharpList<string> rest = xs1;
                    FSharpList<string> tailOrNull = rest.TailOrNull;
                    string head = rest.HeadOrDefault;
                    if (string.Equals(value, head))
                    {
                        return true;
                    }
                    string dictionaryKeys2 = value;
                    a @this = dictionaryKeys;
                    xs1 = tailOrNull;
                    dictionaryKeys = @this;
                    value = dictionaryKeys2;
                    continue;
                }
                return false;
            }
        }
    }
}
