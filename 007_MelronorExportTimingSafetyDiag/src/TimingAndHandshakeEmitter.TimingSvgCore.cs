/*
 * Renders a chart's traces as a standalone SVG timing diagram and as three companion exports, and
 * builds the PDF title block for the same drawing. timingSvgCore lays out a header, a ten-division
 * time grid, one step-waveform lane per trace and a list of title-block rows, placing everything
 * from the trace count and the window duration. waveExports walks the same trace list to produce a
 * plain-text summary, a WaveDrom-style JSON object and a Mermaid sequence diagram. normalizeLang
 * reduces a free-form language code to en, de, ja or ko, and pdfTitleBlock gives ko, de and ja
 * their own default titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag
{
    public static partial class TimingAndHandshakeEmitter
    {
        /// <summary>
        /// Builds the SVG as one string in a StringBuilder: header, grid, lanes, then title-block
        /// rows, closing with &lt;/svg&gt;. Horizontal positions map a time t to left + t /
        /// WindowDurationMs * 820, so the plot area is 820 px wide whatever the window length, and
        /// vertical positions grow by 34 px per trace.
        /// </summary>
        internal static string timingSvgCore(
            Melronor.Ir.ControlProjectIr ir,
            JsonObject options,
            Chart c,
            bool markTitleBlock
        )
        {
            // The lane label width starts at 400 and is combined with one value per trace through
            // TraceEndTimeMapper and EdgeMaxFold; the result sets how far right the plot area
            // begins.
            double laneLabelWidth = ListModule.Fold<double, double>(
                EdgeMaxFold.Instance,
                400.0,
                ListModule.Map<Trace, double>(
                    TraceEndTimeMapper.Instance,
                    c.TraceList
                )
            );
            // Example: with a label width of 400, left is 420 and the canvas is 420 + 820 + 40 =
            // 1280 px wide, leaving a 40 px margin after the plot.
            double left = laneLabelWidth + 20.0;
            int width = (int)(left + 820.0 + 40.0);
            // Height is a fixed 158 + 180 px plus 34 px per trace; three traces give 158 + 102 +
            // 180 = 440.
            int laneCount =
                158
                + (c.TraceList.Length * 34)
                + 180;
            int height = laneCount;
            var sb = new StringBuilder();
            // Invariant culture fixes number formatting regardless of the current thread culture;
            // doubled braces are literal CSS braces, not format holes. The style block defines the
            // grid and wave classes used by the lines and paths below.
            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\"><style>text{{font-family:Arial,sans-serif;fill:#183249}}.grid{{stroke:#cbd5e1;stroke-width:1}}.wave{{fill:none;stroke:#087f8c;stroke-width:2}}</style><rect width=\"100%\" height=\"100%\" fill=\"white\"/>", width, height);
            // Each %P() placeholder is filled in order from the object array: the first line gets
            // the title, the second joins id2, kind and fault text with pipes. Every value is
            // HTML-encoded before insertion because it lands inside SVG text content.
            sb.Append(
                PrintfModule.PrintFormatToStringThen<string>(
                    new PrintfFormat<
                        string,
                        Unit,
                        string,
                        string,
                        Tuple<string, string, string, string>
                    >(
                        "<text x=\"20\" y=\"30\" font-size=\"19\">%P()</text><text x=\""
                        + "20\" y=\"55\" font-size=\"12\">%P() | %P() | %P()</text><"
                        + "text x=\"20\" y=\"78\" font-size=\"12\">IR-derived engin"
                        + "eering scenario; runtime and physical acceptance NOT_RUN"
                        + ".</text>",
                        new object[]
                        {
                            System.Net.WebUtility.HtmlEncode(c.SegmentData.title),
                            System.Net.WebUtility.HtmlEncode(c.SegmentData.id2),
                            System.Net.WebUtility.HtmlEncode(c.SegmentData.kind),
                            System.Net.WebUtility.HtmlEncode(c.FaultText)
                        },
                        null
                    )
                )
            );
            // Eleven grid lines (i = 0..10) split the window into ten equal divisions; since ms /
            // WindowDurationMs reduces to i / 10, line positions are left + 82·i, e.g. 420, 502,
            // ... 1240 for left = 420, while labels show tenths of the window, e.g. 0, 25, ... 250
            // ms for a 250 ms window.
            int i = 0;
            while (i < 11)
            {
                double ms = (double)i * c.WindowDurationMs / 10.0;
                string x = (left + ms / c.WindowDurationMs * 820.0).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
                string _t = "<line class=\"grid\" x1=\"%P()\" y1=\"95\" x2=\"%P()\" y2=\"%P()\"/><text x=\"%P()\" y=\"110\" font-size=\"10\">%P() ms</text>";
                // Grid lines run from y = 95 down to 128 + 34 per trace, matching the lane spacing
                // used below.
                object[] _a = new object[]
                {
                    x,
                    x,
                    128 + (c.TraceList.Length * 34),
                    x,
                    ms.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)
                };
                sb.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, int, string, string>>(_t, _a, null)));
                i = i + 1;
            }
            // Pairing each trace with its zero-based index gives its lane row; the i counter from
            // the grid loop is reused and overwritten per lane.
            FSharpList<
                Tuple<
                    int,
                    Trace
                >
            > lanes = ListModule.Indexed(
                c.TraceList
            );
            foreach (Tuple<int, Trace> df in lanes)
            {
                Trace tr = df.Item2;
                i = df.Item1;
                // Lane baselines are 34 px apart: row 0 at y = 145, row 1 at 179; the name sits on
                // the baseline and the role 12 px below it.
                double y = 145.0 + (double)i * 34.0;
                string _t0 = "<text x=\"20\" y=\"%P()\" font-size=\"12\">%P()</text><text x=\"20\" y=\"%P()\" font-size=\"9\">%P()</text>";
                object[] _a0 = new object[]
                {
                    y.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
                    System.Net.WebUtility.HtmlEncode(tr.NameText),
                    (y + 12.0).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
                    System.Net.WebUtility.HtmlEncode(tr.RoleText)
                };
                sb.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string>>(_t0, _a0, null)));
                // The wave starts low at the plot's left edge; SVG y grows downward, so the high
                // level is drawn 15 px above the baseline.
                var path = new StringBuilder(("M " + (left).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " " + (y).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)));
                // prev holds the level reached so far and starts low, so a first event with value
                // false leaves no visible step.
                bool prev = false;
                // Each event draws a vertical step at its time: a line to (x, previous level) then
                // to (x, new level). Events are joined in list order and are not sorted here.
                // Example: left 420, window 100 ms, lane 0, event (25, true) appends " L 625 145 L
                // 625 130".
                foreach (Tuple<double, bool> ev in tr.EventList)
                {
                    bool cur = ev.Item2;
                    double t = ev.Item1;
                    double yp = prev ? y - 15.0 : y;
                    double yc = cur ? y - 15.0 : y;
                    string x = (left + t / c.WindowDurationMs * 820.0).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
                    string _t1 = " L %P() %P() L %P() %P()";
                    object[] _a1 = new object[]
                    {
                        x,
                        yp.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
                        x,
                        yc.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)
                    };
                    path.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string>>(_t1, _a1, null)));
                    prev = cur;
                }
                // Closes the wave at the right edge, left + 820, holding the last level; with no
                // events the path is a flat low line across the plot.
                path.Append((" L " + (left + c.WindowDurationMs / c.WindowDurationMs * 820.0).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " " + (prev ? (y - 15.0) : y).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)));
                // The path builder is the single argument and becomes the d attribute text; it
                // holds only M/L commands and formatted numbers, so it is inserted without
                // encoding.
                sb.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, StringBuilder>("<path class=\"wave\" d=\"%P()\"/>", new object[] { path }, null)));
            }
            // Title rows begin at 160 + 34 per trace and step 19 px each; the canvas ends 178 px
            // below the first row, since (338 + 34n) − (160 + 34n) = 178.
            int titleY = 160 + (c.TraceList.Length * 34);
            // if markTitleBlock
            if (markTitleBlock)
            {
                // When requested, the rows are grouped under a fixed id and class; the matching
                // </g> is appended after the loop, so both conditionals must stay in step.
                sb.Append("<g id=\"iso7200-title-block\" class=\"iso7200-title-block\">");
            }
            // titleBlock supplies key/value pairs, indexed here to place row k at titleY + 19·k;
            // keys and values are HTML-encoded because they come from the IR and options.
            FSharpList<
                Tuple<
                    int,
                    Tuple<
                        string,
                        string
                    >
                >
            > rows0 = ListModule.Indexed(
                titleBlock(ir, options, 1, 1)
            );
            foreach (Tuple<int, Tuple<string, string>> item in rows0)
            {
                string value = item.Item2.Item2;
                string key = item.Item2.Item1;
                int row = item.Item1;
                sb.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<int, string, string>>("<text x=\"20\" y=\"%P()\" font-size=\"12\">%P(): %P()</text>", new object[] { titleY + (row * 19), System.Net.WebUtility.HtmlEncode(key), System.Net.WebUtility.HtmlEncode(value) }, null)));
            }
            // if markTitleBlock
            if (markTitleBlock)
            {
                sb.Append("</g>");
            }
            // The root element is closed last; every fragment above is appended inside it.
            return sb.Append("</svg>").ToString();
        }
        /// <summary>
        /// Builds three exports from the same chart and returns them as (plain text, JSON object,
        /// Mermaid text).
        /// </summary>
        internal static Tuple<string, JsonObject, string> waveExports(
            Chart c
        )
        {
            // The text export starts with a line like "S1 | fault text | window 250ms\n", using
            // the same invariant three-decimal format as the SVG.
            var text = new StringBuilder(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string>>("%P() | %P() | window %P()ms\n", new object[] { c.SegmentData.id2, c.FaultText, c.WindowDurationMs.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) }, null)));
            // TraceJsonMapper2 turns each trace into one signal node and also receives the chart
            // and the text builder; F# list mapping runs eagerly, and text is read only after
            // every trace is mapped, so anything appended to it is included.
            FSharpList<
                JsonNode
            > signals = ListModule.Map<Trace, JsonNode>(
                new TraceJsonMapper2(c, text),
                c.TraceList
            );
            // The signal entry heads the JSON object; EngineeringCommon.array wraps the mapped
            // nodes.
            Tuple<
                string,
                JsonNode
            > _e = new Tuple<
                string,
                JsonNode
            >(
                "signal",
                EngineeringCommon.array(
                    (IEnumerable<JsonNode>)signals
                )
            );
            // Assembles the JSON object from a cons list in the order signal, config (hscale 2),
            // head (chart title, tick 0) and sampling. sampleIntervalMs is the window divided by
            // 80, e.g. 250 ms gives 3.125 ms, and authoritativeEvents notes that the timing JSON
            // holds the exact events because sampling can quantize edges.
            JsonObject _m77 = EngineeringCommon.CreateJsonObject(
                FSharpList<
                    Tuple<
                        string,
                        JsonNode
                    >
                >.Cons(
                    _e,
                    FSharpList<
                        Tuple<
                            string,
                            JsonNode
                        >
                    >.Cons(
                        new Tuple<
                            string,
                            JsonNode
                        >(
                            "config",
                            (
                                EngineeringCommon.CreateJsonObject(
                                    FSharpList<
                                        Tuple<
                                            string,
                                            JsonNode
                                        >
                                    >.Cons(
                                        new Tuple<
                                            string,
                                            JsonNode
                                        >(
                                            "hscale",
                                            JsonValue.Create(2, default(JsonNodeOptions?))
                                        ),
                                        FSharpList<
                                            Tuple<
                                                string,
                                                JsonNode
                                            >
                                        >.Empty
                                    )
                                )
                            )
                        ),
                        FSharpList<
                            Tuple<
                                string,
                                JsonNode
                            >
                        >.Cons(
                            new Tuple<
                                string,
                                JsonNode
                            >(
                                "head",
                                (
                                    EngineeringCommon.CreateJsonObject(
                                        FSharpList<
                                            Tuple<
                                                string,
                                                JsonNode
                                            >
                                        >.Cons(
                                            new Tuple<
                                                string,
                                                JsonNode
                                            >(
                                                "text",
                                                JsonValue.Create(
                                                    c.SegmentData.title,
                                                    default(JsonNodeOptions?)
                                                )
                                            ),
                                            FSharpList<
                                                Tuple<
                                                    string,
                                                    JsonNode
                                                >
                                            >.Cons(
                                                new Tuple<
                                                    string,
                                                    JsonNode
                                                >(
                                                    "tick",
                                                    JsonValue.Create(
                                                        0,
                                                        default(JsonNodeOptions?)
                                                    )
                                                ),
                                                FSharpList<
                                                    Tuple<
                                                        string,
                                                        JsonNode
                                                    >
                                                >.Empty
                                            )
                                        )
                                    )
                                )
                            ),
                            FSharpList<
                                Tuple<
                                    string,
                                    JsonNode
                                >
                            >.Cons(
                                new Tuple<
                                    string,
                                    JsonNode
                                >(
                                    "sampling",
                                    EngineeringCommon.CreateJsonObject(
                                        FSharpList<
                                            Tuple<
                                                string,
                                                JsonNode
                                            >
                                        >.Cons(
                                            new Tuple<
                                                string,
                                                JsonNode
                                            >(
                                                "sampleIntervalMs",
                                                JsonValue.Create(
                                                    c.WindowDurationMs
                                                        / 80.0,
                                                    default(JsonNodeOptions?)
                                                )
                                            ),
                                            FSharpList<
                                                Tuple<
                                                    string,
                                                    JsonNode
                                                >
                                            >.Cons(
                                                new Tuple<
                                                    string,
                                                    JsonNode
                                                >(
                                                    "authoritativeEvents",
                                                    JsonValue.Create(
                                                        "artifact.timing.json; sampl"
                                                        + "ed WaveDrom may quantize ed"
                                                        + "ges.",
                                                        default(JsonNodeOptions?)
                                                    )
                                                ),
                                                FSharpList<
                                                    Tuple<
                                                        string,
                                                        JsonNode
                                                    >
                                                >.Empty
                                            )
                                        )
                                    )
                                ),
                                FSharpList<
                                    Tuple<
                                        string,
                                        JsonNode
                                    >
                                >.Empty
                            )
                        )
                    )
                )
            );
            // The Mermaid export declares PLAN, ACTION and FEEDBACK as participants; every message
            // line added below is sent to PLAN.
            var mmd = new StringBuilder("sequenceDiagram\n    participant PLAN\n    participant " +
        "ACTION\n    participant FEEDBACK\n");
            foreach (Trace tr in c.TraceList)
            {
                foreach (Tuple<double, bool> edge in tr.EventList)
                {
                    bool value = edge.Item2;
                    double t = edge.Item1;
                    // Events at time zero or earlier are skipped, so only transitions after the
                    // window start become messages.
                    if (t > 0.0)
                    {
                        string _m6 = tr.RoleText;
                        // The role picks the sender with ordinal, case-sensitive matches:
                        // ACTION_OUT sends from ACTION, ACTION_IN from FEEDBACK, and any other
                        // role, null included, from PLAN.
                        string actor = string.Equals(_m6, "ACTION_OUT") ? "ACTION" : (string.Equals(_m6, "ACTION_IN") ? "FEEDBACK" : "PLAN");
                        // Characters that would break a Mermaid message line are replaced: line
                        // breaks become spaces, semicolons commas, colons spaces, and angle
                        // brackets square brackets.
                        string message = tr.NameText.Replace("\r", " ").Replace("\n", " ").Replace(";", ",").Replace(":", " ").Replace("<", "[").Replace(">", "]");
                        string _m7 = value ? "1" : "0";
                        string _t = _m7;
                        // Example: an ACTION_IN trace named "Door:Closed" with event (12.5, true)
                        // yields "    FEEDBACK->>PLAN: 12.5 ms Door Closed = 1".
                        mmd.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string>>("    %P()->>PLAN: %P() ms %P() = %P()\n", new object[] { actor, t.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture), message, _t }, null)));
                    }
                }
            }
            return new Tuple<string, JsonObject, string>(
                text.ToString(),
                _m77,
                mmd.ToString()
            );
        }
        /// <summary>
        /// Trims and lower-cases the code, keeps en, de or ja, and maps everything else, including
        /// null, empty or whitespace, to ko. Example: " DE " becomes "de", while "fr" and "en-US"
        /// become "ko".
        /// </summary>
        internal static string normalizeLang(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "ko";
            }
            var _m = raw.Trim().ToLowerInvariant();
            return string.Equals(
                _m,
                "en"
            ) ? _m : (string.Equals(_m, "de") ? _m : (string.Equals(_m, "ja") ? _m : "ko"));
        }
        /// <summary>
        /// Returns the title block for the timing drawing. lang is compared exactly against ko, de
        /// and ja, so an un-normalized value such as "KO" gets the bare project name as its default
        /// title, the same as en.
        /// </summary>
        internal static Melronor.Export.Abstractions.PdfTitleBlock pdfTitleBlock(
            string lang,
            Melronor.Ir.ControlProjectIr ir,
            JsonObject options,
            string sealDigest
        )
        {
            // The drawing number falls back to the project name plus "-TIMING" when options give
            // no drawing_no; both blocks below use it.
            string _m = EngineeringCommon.getText(options, "drawing_no", ir.ProjectName + "-TIMING");
            string _f;
            // Default title: ko, de and ja each append a suffix in that language to the project
            // name; a title in options overrides any of them.
            if (string.Equals(lang, "ko"))
            {
                _f = ir.ProjectName + " — 타이밍 및 핸드셰이크 파형도";
            }
            else
            {
                if (string.Equals(lang, "de"))
                {
                    _f = ir.ProjectName + " — Zeitdiagramm & Handshake";
                }
                else
                {
                    if (string.Equals(lang, "ja"))
                    {
                        _f = ir.ProjectName + " — タイミング・ハンドシェイク波形図";
                    }
                    else
                    {
                        _f = ir.ProjectName;
                    }
                }
            }
            // An intermediate block; only its Project, DrawingTitle and SourceHash reach the
            // returned block, and its other fields are replaced below.
            var block = new Melronor.Export.Abstractions.PdfTitleBlock(
                ir.ProjectName,
                EngineeringCommon.getText(
                    options,
                    "title",
                    _f
                ),
                _m,
                "",
                "NTS",
                "mm",
                "",
                "",
                "",
                "",
                "DETERMINISTIC",
                EngineeringCommon.getText(
                    options,
                    "sourceHash",
                    ""
                ),
                sealDigest
            );
            // The returned block takes revision (default DRAFT), owner, drawn_by, checked_by,
            // approved_by and issue_date from options, uses NTS with ms as unit, and passes
            // sealDigest through unchanged.
            return new Melronor.Export.Abstractions.PdfTitleBlock(
                block.Project,
                block.DrawingTitle,
                _m,
                EngineeringCommon.getText(
                    options,
                    "revision",
                    "DRAFT"
                ),
                "NTS",
                "ms",
                EngineeringCommon.getText(
                    options,
                    "owner",
                    ""
                ),
                EngineeringCommon.getText(
                    options,
                    "drawn_by",
                    ""
                ),
                EngineeringCommon.getText(
                    options,
                    "checked_by",
                    ""
                ),
                EngineeringCommon.getText(
                    options,
                    "approved_by",
                    ""
                ),
                EngineeringCommon.getText(
                    options,
                    "issue_date",
                    ""
                ),
                block.SourceHash,
                sealDigest
            );
        }
    }
}
