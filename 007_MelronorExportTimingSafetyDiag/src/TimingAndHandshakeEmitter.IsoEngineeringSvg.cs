/*
 * Renders a control project's timing and handshake drawing as one SVG string, sized for A3 or A4
 * paper. It first validates the option keys, language, paper, fault code and segment selection. It
 * then builds one Chart per chosen segment and measures label widths, which fix the left text
 * column, canvas width and canvas height before any markup is written. Markup is appended top to
 * bottom: frame, localized header, an optional critical-path bar panel, one waveform panel per
 * chart, then a title block, with a running y cursor carrying each section's bottom edge into the
 * next. The lazily built lookups critSegIndex and segmentById serve both the label-width pass and
 * the per-trace label resolution.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag
{
    /// <summary>
    /// IEC 61082 / ISO 7200 engineering-drawing timing + handshake waveform SVG.
    /// One chart per segment with OUT, IN, SAFETY, DIAG and PLAN traces on a shared time axis.
    /// </summary>
    public static partial class TimingAndHandshakeEmitter
    {
        public static string timingIso7200EngineeringSvg(ControlProjectIr ir, JsonObject options)
        {
            // Rejects unknown option keys before any option is read, so a misspelled key fails up
            // front instead of silently falling back to a default.
            CpmAndScanQuantizedTimingEngine.validateKeys(timingOptionKeys, options);
            // Language defaults to "ko"; the normalized code picks one of the header variants
            // below, and any code other than ko, de or ja gets the English text.
            var lang = TimingAndHandshakeEmitter.normalizeLang(EngineeringCommon.getText(options, "language", "ko"));
            // Paper is upper-cased so "a3" and "A3" are treated alike; only A4 and A3 pass the
            // next check, and the choice later sets the waveform width (900 for A3, 720 for A4).
            string paper = EngineeringCommon.getText(options, "paper_size", "A3").ToUpperInvariant();
            EngineeringCommon.require(string.Equals(paper, "A4") || string.Equals(paper, "A3"), "ENGINEERING_PAPER", "paper_size must be A4 or A3.");
            var renderOptions = (JsonObject)options.DeepClone();
            renderOptions["paper_size"] = JsonValue.Create(paper);
            // fault_code is trimmed and upper-cased; the default "NONE" means no fault injection.
            var fault = EngineeringCommon.getText(options, "fault_code", "NONE").Trim().ToUpperInvariant();
            EngineeringCommon.require(TimingAndHandshakeEmitter.ContainsFault(fault, fault, faultCodes), "ENGINEERING_FAULT", $"Unknown fault_code '{fault}'.");
            var allSegments = TimingAndHandshakeEmitter.discover(ir);
            var selected = EngineeringCommon.getText(options, "segment_id", "ALL");
            // "ALL" keeps every discovered segment; any other value keeps only the segments
            // matched by SegmentIdFilter2, and an empty result stops rendering with
            // ENGINEERING_SEGMENT.
            var segments = string.Equals(selected, "ALL") ? allSegments : ListModule.Filter<Segment>(new SegmentIdFilter2(selected), allSegments);
            EngineeringCommon.require(segments.TailOrNull != null, "ENGINEERING_SEGMENT", $"No timing segment found for '{selected}'.");
            // A fault other than NONE passes only when the filtered list holds exactly one
            // segment; with ALL this also holds when the project has a single segment.
            EngineeringCommon.require(string.Equals(fault, "NONE") || segments.Length == 1, "ENGINEERING_FAULT_SELECTION", "Fault injection requires one explicit segment_id.");
            FSharpList<Segment> shown;
            // An explicit segment_id, or six or fewer segments, shows the whole list; only ALL
            // with more than six segments goes through the sampling below.
            if (!string.Equals(selected, "ALL") || segments.Length <= 6)
            {
                shown = segments;
            }
            else
            {
                // Sampling takes at most 2 segments passing ActiveSystemFilter2, 3 passing
                // CallDeviceHandshakeCheck and 2 passing MutexHandshakeCheck, in that order, then
                // drops repeats by the key SegmentNameSelector returns, so a segment caught by two
                // filters is kept once, at its first position.
                var activeSystems = new FSharpSet<string>(ir.ActiveSystems);
                var systemSegments = ListModule.Truncate<Segment>(2, ListModule.Filter<Segment>(new ActiveSystemFilter2(ir, activeSystems), segments));
                var callSegments = ListModule.Truncate<Segment>(3, ListModule.Filter<Segment>(CallDeviceHandshakeCheck.Instance, segments));
                var mutexSegments = ListModule.Truncate<Segment>(2, ListModule.Filter<Segment>(MutexHandshakeCheck.Instance, segments));
                var mixed = ListModule.DistinctBy<Segment, string>(SegmentNameSelector.Instance, Operators.op_Append(systemSegments, Operators.op_Append(callSegments, mutexSegments)));
                // The mix can hold up to 7 segments, so it is cut to 6; when no filter matched
                // anything, the first 6 segments in discovery order are shown instead.
                shown = mixed.TailOrNull == null ? ListModule.Truncate<Segment>(6, segments) : ListModule.Truncate<Segment>(6, mixed);
            }
            // Each shown segment becomes a Chart built with the same fault code, and its traces,
            // window duration and diagnosis text come from ChartBuilder.
            var charts = ListModule.Map<Segment, Chart>(new ChartBuilder(ir, fault), shown);
            // Both lookups are lazy, so each is built at most once, on first use, and then shared
            // by the label collector below and by resolveTraceDisplayAndAddr in the trace loop.
            var critSegIndex = LazyExtensions.Create<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>>(
                new ProjectionLookupFactory(ir));
            var segmentById = LazyExtensions.Create<FSharpMap<string, IrWork>>(new WorkByQualifiedIdBuilder(ir));
            // Collects label strings across all charts; their estimated widths size the column
            // where trace addresses are printed.
            var visibleFaultClosureModules = ListModule.Collect<Chart, string>(
                new ChartLabelCollector(critSegIndex, segmentById),
                charts);
            // A max fold seeded at 240 gives the widest estimated label but never less than 240,
            // so an empty label list still yields a usable column.
            var clockVisibleModules = ListModule.Fold<double, double>(
                MaxDoubleOperator2.Instance,
                240d,
                ListModule.Map<string, double>(CjkTextWidthEstimator.Instance, visibleFaultClosureModules));
            // Adds 24 px of padding, caps the result at 460 and rounds up: labels up to 240 wide
            // give an offset of 264, and anything 436 or wider gives 460.
            var clockAnnotationOffset = Math.Ceiling(Math.Min(460, clockVisibleModules + 24));
            // Example: an offset of 264 gives leftTextW = 68 + 264 + 112 = 444, the x where every
            // time axis starts; with the A3 900 px waveform, the canvas width is 444 + 900 + 44 =
            // 1388.
            var leftTextW = 68d + clockAnnotationOffset + 112;
            var waveW = paper == "A3" ? 900d : 720d;
            var width = (int)(leftTextW + waveW + 44);
            // The scan period is clamped to at least 1 ms; here it appears only in the header
            // subtitle.
            var dt = Math.Max(1, ir.ScanPeriodMs);
            // The critical-path analysis always runs, but its rows are drawn only when it succeeds
            // and segment_id is ALL, and at most the first 16 rows are kept.
            var cpmAttempted = CpmAndScanQuantizedTimingEngine.tryAnalyzeProductionCpm(ir, MapModule.Empty<string, double>(), true);
            var showCpm = cpmAttempted.IsOk && string.Equals(selected, "ALL");
            var cpmRows = showCpm
                ? ListModule.Truncate(16, cpmAttempted.ResultValue.Cpm2.Rows)
                : FSharpList<SharedCpmRow>.Empty;
            // Panel height is 64 px for the summary and axis plus 22 px per row, so 16 rows give
            // 64 + 352 = 416; an empty row list gives 0 and no panel.
            var cpmPanelH = cpmRows.TailOrNull != null ? 64 + cpmRows.Length * 22 : 0;
            var heights = ListModule.Map<Chart, int>(ChartHeightCalculator.Instance, charts);
            // Height budget: 88 for the header, the CPM panel plus a 16 px gap, the per-chart
            // heights from ChartHeightCalculator, a 14 px gap per chart, then 96 + 28 for the
            // title block and bottom margin. The code below advances y by cpmPanelH + 16 and
            // chartH + 14, so these terms must stay in step with it.
            var height = 88 + (cpmPanelH > 0 ? cpmPanelH + 16 : 0)
                         + (heights.TailOrNull != null ? heights.Sum() : 0)
                         + charts.Length * 14 + 96 + 28;

            var svg = new StringBuilder();
            // Width and height are reused as the viewBox, so one SVG unit equals one pixel at
            // native size.
            svg.AppendFormat(CultureInfo.InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\">", width, height);
            svg.Append("<style>text{font-family:'Malgun Gothic','Noto Sans JP','Segoe UI',Arial,sans-serif;fill:#0f172a}.mono{font-family:Consolas,'SFMono-Regular',monospace}.grid{stroke:#cbd5e1;stroke-width:1}.wave-out{fill:none;stroke:#0284c7;stroke-width:2}.wave-in{fill:none;stroke:#2563eb;stroke-width:2}.wave-safe{fill:none;stroke:#059669;stroke-width:2}.wave-diag{fill:none;stroke:#dc2626;stroke-width:2}.wave-plan{fill:none;stroke:#334155;stroke-width:1.9}</style>");
            svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"0\" y=\"0\" width=\"{0}\" height=\"{1}\" fill=\"#ffffff\"/>", width, height);
            // The outer frame is inset 12 px on every side, hence the 24 px subtracted from each
            // dimension.
            svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"12\" y=\"12\" width=\"{0}\" height=\"{1}\" fill=\"none\" stroke=\"#0f172a\" stroke-width=\"1.6\"/>", (width - 24), (height - 24));
            string headerTitle;
            string headerSubtitle;
            // Every language variant fills its title with the project name and its subtitle with,
            // in order, the charts shown, all discovered segments and dt.
            if (string.Equals(lang, "ko"))
            {
                headerTitle = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("IEC 61082 / KS B ISO 7200 타이밍 및 핸드셰이크 파형도 — %s")).Invoke(ir.ProjectName);
                headerSubtitle = FSharpFunc<int, int>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("표시 세그먼트 %d / 전체 %d건  |  스캔 주기 dt=%d ms  |  IR 파생 엔지니어링 시나리오 (runtime / physicalAcceptance = NOT_RUN)")), charts.Length, allSegments.Length, dt);
            }
            else if (string.Equals(lang, "de"))
            {
                headerTitle = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("IEC 61082 / ISO 7200 Zeit- & Handshake-Diagramm — %s")).Invoke(ir.ProjectName);
                headerSubtitle = FSharpFunc<int, int>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("Gezeigte Segmente %d / %d  |  SPS-Zyklus dt=%d ms  |  IR-abgeleitetes Szenario (runtime / physicalAcceptance = NOT_RUN)")), charts.Length, allSegments.Length, dt);
            }
            else if (string.Equals(lang, "ja"))
            {
                headerTitle = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("IEC 61082 / ISO 7200 タイミング・ハンドシェイク波形図 — %s")).Invoke(ir.ProjectName);
                headerSubtitle = FSharpFunc<int, int>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("表示セグメント %d / 全%d件  |  スキャン周期 dt=%d ms  |  IR派生シナリオ (runtime / physicalAcceptance = NOT_RUN)")), charts.Length, allSegments.Length, dt);
            }
            else
            {
                headerTitle = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("IEC 61082 / KS B ISO 7200 Timing & Handshake Diagram — %s")).Invoke(ir.ProjectName);
                headerSubtitle = FSharpFunc<int, int>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, int, int>>("Showing %d of %d segment(s)  |  Scan dt=%d ms  |  IR-derived engineering scenario (runtime / physicalAcceptance = NOT_RUN)")), charts.Length, allSegments.Length, dt);
            }
            svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"20\" y=\"20\" width=\"{0}\" height=\"52\" rx=\"4\" fill=\"#f1f5f9\" stroke=\"#94a3b8\"/>", (width - 40));
            // The header text contains the project name, so it is HTML-encoded before going into
            // the SVG text node, as is every IR or option value written below.
            svg.Append("<text x=\"32\" y=\"42\" font-size=\"16\" font-weight=\"700\">" + WebUtility.HtmlEncode(headerTitle) + "</text>");
            svg.Append("<text x=\"32\" y=\"62\" font-size=\"11.5\" fill=\"#475569\">" + WebUtility.HtmlEncode(headerSubtitle) + "</text>");
            // The cursor starts just below the header box (y 20 plus height 52) and is advanced
            // after each section.
            var y = 86;
            // cpmRows is non-empty only when showCpm held, so this block runs exactly when
            // cpmPanelH was counted in the canvas height.
            if (cpmAttempted.IsOk && cpmRows.TailOrNull != null)
            {
                var cpm = cpmAttempted.ResultValue;
                var time = cpm.Quantized2;
                var criticalIds = cpm.Cpm2.CriticalWorkIds;
                var critSet = new FSharpSet<string>(criticalIds);
                // Only the ROUND_BACK_EDGE_DELIMITED schedule mode appends the tag to the summary;
                // any other mode appends nothing.
                var modeTag = string.Equals(cpm.ScheduleMode2, "ROUND_BACK_EDGE_DELIMITED") ? " · [=|> Cycle-1 Unrolled]" : "";
                string cpmSummary;
                // Any language other than ko gets the English summary, including de and ja, whose
                // headers are localized.
                if (string.Equals(lang, "ko"))
                {
                    var fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, int, string>>("마스터 사이클 총괄 (NominalCT %s ms · ScanQuantizedCT %s ms · 임계 홉 %d회)%s"));
                    cpmSummary = FSharpFunc<string, string>.InvokeFast(fmt, time.nominalPhysicalCtMs.ToString("0.###", CultureInfo.InvariantCulture), time.scanQuantizedCtMs.ToString("0.###", CultureInfo.InvariantCulture), time.criticalHops, modeTag);
                }
                else
                {
                    var fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, int, string>>("Master Line Cycle Overview (NominalCT %s ms · ScanQuantizedCT %s ms · %d critical hops)%s"));
                    cpmSummary = FSharpFunc<string, string>.InvokeFast(fmt, time.nominalPhysicalCtMs.ToString("0.###", CultureInfo.InvariantCulture), time.scanQuantizedCtMs.ToString("0.###", CultureInfo.InvariantCulture), time.criticalHops, modeTag);
                }
                svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"20\" y=\"{0}\" width=\"{1}\" height=\"{2}\" rx=\"4\" fill=\"#f8fafc\" stroke=\"#cbd5e1\"/>", y, (width - 40), cpmPanelH);
                svg.AppendFormat(CultureInfo.InvariantCulture, "<text x=\"32\" y=\"{0}\" font-size=\"13\" font-weight=\"700\" fill=\"#0f172a\">{1}</text>", (y + 22), WebUtility.HtmlEncode(cpmSummary));
                // All bars share one scale, the critical path length, floored at 1 ms so a
                // zero-length path cannot divide by zero.
                var spanMs = Math.Max(1.0, cpm.Cpm2.CriticalPathMs);
                // Six grid lines sit at fifths of the span, from 0 to the full critical path; a
                // 1000 ms path is labelled 0, 200, 400, 600, 800 and 1000 ms.
                for (var i = 0; i < 6; i++)
                {
                    var ratio = leftTextW + waveW * i / 5.0;
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<line class=\"grid\" x1=\"{0:0.##}\" y1=\"{1}\" x2=\"{0:0.##}\" y2=\"{2}\"/>", ratio, (y + 34), (y + cpmPanelH - 10));
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<text class=\"mono\" x=\"{0:0.##}\" y=\"{1}\" font-size=\"10\" fill=\"#64748b\">{2} ms</text>", ratio, (y + 32), (spanMs * i / 5.0).ToString("0.###", CultureInfo.InvariantCulture));
                }
                // j counts rows to place them 22 px apart, matching the per-row term in cpmPanelH.
                var j = 0;
                for (var lst = cpmRows; lst.TailOrNull != null; lst = lst.TailOrNull)
                {
                    var row = lst.HeadOrDefault;
                    var idx = j;
                    var rowY = y + 52 + idx * 22;
                    // Works in the critical set are drawn red with [CRIT], all others blue with
                    // [FLT].
                    var isCrit = critSet.Contains(row.WorkId);
                    var traceColor = isCrit ? "#dc2626" : "#0284c7";
                    var glyph = isCrit ? "[CRIT]" : "[FLT]";
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<text class=\"mono\" x=\"32\" y=\"{0}\" font-size=\"10.5\" font-weight=\"700\" fill=\"{1}\">{2}</text>", rowY, traceColor, glyph);
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<text x=\"78\" y=\"{0}\" font-size=\"11.5\">{1}</text>", rowY, WebUtility.HtmlEncode(row.WorkId));
                    // Start and length map linearly onto waveW: a span of 1000 ms, a start of 500
                    // ms and a duration of 200 ms on A3 give barX = leftTextW + 450 and barW =
                    // 180. Bars are at least 3 px wide so very short works stay visible.
                    var barX = leftTextW + row.EarliestStartMs / spanMs * waveW;
                    var barW = Math.Max(3.0, row.DurationMs / spanMs * waveW);
                    // A grey track spans the whole time axis behind each bar.
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"{0:0.##}\" y=\"{1}\" width=\"{2:0.##}\" height=\"12\" rx=\"2\" fill=\"#e2e8f0\"/>", leftTextW, (rowY - 10), waveW);
                    // Bar width is clipped to the right end of the axis, so a bar that would
                    // extend past leftTextW + waveW stops there.
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"{0:0.##}\" y=\"{1}\" width=\"{2:0.##}\" height=\"12\" rx=\"2\" fill=\"{3}\"/>", barX, (rowY - 10), Math.Min(barW, leftTextW + waveW - barX), traceColor);
                    j++;
                }
                // Leaves the 16 px gap counted in the canvas height.
                y = y + cpmPanelH + 16;
            }
            foreach (var chart in charts)
            {
                // Panel height is 74 px for the title band and axis, plus 28 px per trace lane,
                // plus 16 px of padding; at least one lane is kept, so a chart without traces
                // still gets 74 + 28 + 16 = 118 px.
                int railsH = 74;
                var itemCount = chart.TraceList.Length;
                int traceLaneMin = 1;
                var traceLaneH = 28;
                int traceLanes = itemCount < traceLaneMin ? traceLaneMin : itemCount;
                var chartH = railsH + traceLanes * traceLaneH + 16;
                // Draws the full panel frame first, then a 44 px title band over its top.
                svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"20\" y=\"{0}\" width=\"{1}\" height=\"{2}\" rx=\"4\" fill=\"#ffffff\" stroke=\"#cbd5e1\"/>", y, (width - 40), chartH);
                svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"20\" y=\"{0}\" width=\"{1}\" height=\"44\" rx=\"4\" fill=\"#f8fafc\" stroke=\"#cbd5e1\"/>", y, (width - 40));
                svg.AppendFormat(CultureInfo.InvariantCulture, "<text x=\"32\" y=\"{0}\" font-size=\"13.5\" font-weight=\"700\">{1}</text>", (y + 19), WebUtility.HtmlEncode(chart.SegmentData.title));
                // The subtitle shows the segment id, kind, fault text, window length and the
                // diagnosis as translated by localizeTimingDiagnosis.
                svg.AppendFormat(CultureInfo.InvariantCulture, "<text x=\"32\" y=\"{0}\" font-size=\"10.8\" fill=\"#475569\">{1}</text>",
                    y + 36,
                    WebUtility.HtmlEncode(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string>("%s  |  %s  |  Fault: %s  |  Window: %s ms  |  %s")), chart.SegmentData.id2, chart.SegmentData.kind, chart.FaultText, chart.WindowDurationMs.ToString("0.###", CultureInfo.InvariantCulture), TimingAndHandshakeEmitter.localizeTimingDiagnosis(lang, chart.DiagnosisText))));
                var gridYTop = y + 58;
                var gridYBot = y + chartH - 12;
                // Eleven grid lines split the chart's window into tenths, and axisX maps each time
                // to an x position; only the last label carries " ms", so a 200 ms window is
                // labelled 0, 20, … 200 ms.
                for (var i = 0; i < 11; i++)
                {
                    var timelineRatio = chart.WindowDurationMs * i / 10.0;
                    var ratio = TimingAndHandshakeEmitter.axisX(leftTextW, waveW, chart, timelineRatio);
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<line class=\"grid\" x1=\"{0:0.##}\" y1=\"{1}\" x2=\"{0:0.##}\" y2=\"{2}\"/>", ratio, gridYTop, gridYBot);
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<text class=\"mono\" x=\"{0:0.##}\" y=\"{1}\" font-size=\"9.5\" fill=\"#64748b\">{2}{3}</text>", ratio, (gridYTop - 4), timelineRatio.ToString("0.###", CultureInfo.InvariantCulture), (i == 10 ? " ms" : ""));
                }
                for (var laneIdx = 0; laneIdx < chart.TraceList.Length; laneIdx++)
                {
                    var tr = chart.TraceList[laneIdx];
                    // Lane baselines start 78 px below the panel top, 28 px apart, and odd lanes
                    // get a light band behind them so adjacent rows are easier to tell apart.
                    var rowY = y + 78 + laneIdx * traceLaneH;
                    if (laneIdx % 2 == 1)
                    {
                        svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"24\" y=\"{0:0.##}\" width=\"{1}\" height=\"26\" fill=\"#f8fafc\"/>", (rowY - 19), (width - 48));
                    }
                    string tag = null;
                    string cls = null;
                    string color = null;
                    // RoleText selects the label tag, CSS class and color, and any role other than
                    // the four named ones is drawn as PLAN.
                    var kind = tr.RoleText;
                    if (string.Equals(kind, "ACTION_OUT"))
                    {
                        tag = "OUT"; cls = "wave-out"; color = "#0284c7";
                    }
                    else if (string.Equals(kind, "ACTION_IN"))
                    {
                        tag = "IN"; cls = "wave-in"; color = "#2563eb";
                    }
                    else if (string.Equals(kind, "SAFETY"))
                    {
                        tag = "SAFE"; cls = "wave-safe"; color = "#059669";
                    }
                    else if (string.Equals(kind, "DIAG"))
                    {
                        tag = "DIAG"; cls = "wave-diag"; color = "#dc2626";
                    }
                    else
                    {
                        tag = "PLAN"; cls = "wave-plan"; color = "#334155";
                    }
                    // Yields the text shown for the trace name and an optional address, using the
                    // same lazy lookups that fed the column width.
                    var display = TimingAndHandshakeEmitter.resolveTraceDisplayAndAddr(critSegIndex, segmentById, chart.SegmentData, tr.NameText);
                    var display1 = display.Item1;
                    var addr = display.Item2;
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<text class=\"mono\" x=\"30\" y=\"{0:0.##}\" font-size=\"10\" font-weight=\"700\" fill=\"{1}\">[{2}]</text>", (rowY - 3), color, tag);
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<text x=\"68\" y=\"{0:0.##}\" font-size=\"11.5\">{1}</text>", (rowY - 3), WebUtility.HtmlEncode(display1));
                    // An absent F# option arrives as null, so the address is written only when one
                    // exists, at 68 + clockAnnotationOffset, to the right of the names.
                    if (addr != null)
                    {
                        var pathLabel = addr.Value;
                        svg.AppendFormat(CultureInfo.InvariantCulture, "<text class=\"mono\" x=\"{0:0.##}\" y=\"{1:0.##}\" font-size=\"10.2\" fill=\"#475569\">[{2}]</text>", (68 + clockAnnotationOffset), (rowY - 3), WebUtility.HtmlEncode(pathLabel));
                    }
                    // Each path starts at the low level at the left edge of the axis.
                    var pb = new StringBuilder();
                    pb.AppendFormat(CultureInfo.InvariantCulture, "M {0:0.##} {1:0.##}", leftTextW, rowY);
                    var prevHigh = false;
                    // Builds a square wave: for each (time, level) event the pen moves
                    // horizontally to the event's x at the previous level, then vertically to the
                    // new level, with high 13 px above the baseline. Events (0 ms, high) and (40
                    // ms, low) therefore rise at the axis start, stay high to 40 ms, then drop.
                    for (var lst2 = tr.EventList; lst2.TailOrNull != null; lst2 = lst2.TailOrNull)
                    {
                        var pt = lst2.HeadOrDefault;
                        var p1 = pt.Item1;
                        var high = pt.Item2;
                        var prevY = (prevHigh ? rowY - 13 : rowY);
                        var curY = (high ? rowY - 13 : rowY);
                        var px = TimingAndHandshakeEmitter.axisX(leftTextW, waveW, chart, p1);
                        pb.AppendFormat(CultureInfo.InvariantCulture, " L {0:0.##} {1:0.##} L {0:0.##} {2:0.##}",
                            px,
                            prevY, curY);
                        prevHigh = high;
                    }
                    // Holds the last level to the end of the window, so a signal still high after
                    // its last event stays high to the right edge.
                    pb.AppendFormat(CultureInfo.InvariantCulture, " L {0:0.##} {1:0.##}",
                        TimingAndHandshakeEmitter.axisX(leftTextW, waveW, chart, chart.WindowDurationMs),
                        (prevHigh ? rowY - 13 : rowY));
                    svg.AppendFormat(CultureInfo.InvariantCulture, "<path class=\"{0}\" d=\"{1}\"/>", cls, pb.ToString());
                }
                // Leaves the 14 px gap per chart counted in the canvas height.
                y = y + chartH + 14;
            }
            // The title block is at most 560 px wide, and narrower on small canvases.
            var titleRectW = Math.Min(560, width - 44);
            var revisionBoxY = y + 4;
            // titleRectY is used as the x offset, which right-aligns the block 22 px from the
            // canvas edge, while revisionBoxY places it 4 px under the last chart.
            var titleRectY = width - titleRectW - 22;
            // Title block fields fall back to defaults when the options omit them; the drawing
            // number defaults to the project name plus "-TIMING".
            var drawingNoVal = EngineeringCommon.getText(options, "drawing_no", $"{ir.ProjectName}-TIMING");
            var revisionVal = EngineeringCommon.getText(options, "revision", "DRAFT");
            var ownerVal = EngineeringCommon.getText(options, "owner", "Unspecified");
            // The drawn, checked and approved names are joined with " / ", each defaulting to "-".
            var signOff = string.Join(" / ", new[] {
                EngineeringCommon.getText(options, "drawn_by", "-"),
                EngineeringCommon.getText(options, "checked_by", "-"),
                EngineeringCommon.getText(options, "approved_by", "-")
            });
            // The group is translated so that the fixed 84 px box and its dividers at 28 and 56
            // can use local coordinates.
            svg.AppendFormat(CultureInfo.InvariantCulture, "<g id=\"iso7200-title-block\" class=\"iso7200-title-block\" transform=\"translate({0},{1})\">", titleRectY, revisionBoxY);
            svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"0\" y=\"0\" width=\"{0}\" height=\"84\" fill=\"#f8fafc\" stroke=\"#0f172a\" stroke-width=\"1.4\"/>", titleRectW);
            svg.AppendFormat(CultureInfo.InvariantCulture, "<line x1=\"0\" y1=\"28\" x2=\"{0}\" y2=\"28\" stroke=\"#64748b\"/>", titleRectW);
            svg.AppendFormat(CultureInfo.InvariantCulture, "<line x1=\"0\" y1=\"56\" x2=\"{0}\" y2=\"56\" stroke=\"#64748b\"/>", titleRectW);
            // Values are HTML-encoded before they reach the format, which fills its %P() slots in
            // order.
            svg.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("<text x=\"10\" y=\"19\" font-size=\"12\" font-weight=\"700\">KS B ISO 7200 · PROJECT: %P() · OWNER: %P()</text>", new object[] { WebUtility.HtmlEncode(ir.ProjectName), WebUtility.HtmlEncode(ownerVal) }, null)));
            svg.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string>>("<text class=\"mono\" x=\"10\" y=\"46\" font-size=\"11\">DWG NO: %P()  |  REV: %P()  |  PAPER: %P()  |  UNIT: ms</text>", new object[] { WebUtility.HtmlEncode(drawingNoVal), WebUtility.HtmlEncode(revisionVal), WebUtility.HtmlEncode(paper) }, null)));
            svg.Append("<text class=\"mono\" x=\"10\" y=\"74\" font-size=\"10.2\" fill=\"#475569\">DRAWN/CHK/APPR: " + WebUtility.HtmlEncode(signOff) + "  |  runtime=NOT_RUN · physical=NOT_RUN</text>");
            svg.Append("</g></svg>");
            return svg.ToString();
        }
    }
}
