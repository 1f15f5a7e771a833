/*
 * Renders per-work timing data from JSON objects as an inline SVG bullet chart and provides small
 * string-membership helpers over F# lists. BuildBulletChartSvg sizes the canvas, then emits one
 * row per work. Each row has a watchdog track, nominal and p50 bars, a p95 marker, a pre-fault
 * threshold line and a text caption. GetNominalDisplay chooses each row's nominal duration,
 * falling back to a call-duration map keyed by workId.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag
{
    public static partial class EngineeringReportsVisualEmitter
    {
        /// <summary>
        /// Picks the nominal duration in order: a positive nominalDurationMs on the work, then a
        /// positive entry for workId in cpmDurMap, tagged " (call)", else 0 with a dash. For
        /// example, 12.34567 displays as "12.346". A zero or negative value falls through to the
        /// next source.
        /// </summary>
        internal static Tuple<double, string> GetNominalDisplay(FSharpMap<string, double> cpmDurMap, JsonObject w)
        {
            string workId = jStr(w, "workId", "");
            FSharpOption<double> nominal = jFloatOpt(w, "nominalDurationMs");
            // An F# None option is represented as null, so the null check handles a missing field.
            if (nominal != null && nominal.Value > 0d)
            {
                double d = nominal.Value;
                return new Tuple<double, string>(d, d.ToString("0.###", CultureInfo.InvariantCulture));
            }
            FSharpOption<double> callDuration = MapModule.TryFind<string, double>(workId, cpmDurMap);
            if (callDuration != null && callDuration.Value > 0d)
            {
                double d = callDuration.Value;
                return new Tuple<double, string>(d, d.ToString("0.###", CultureInfo.InvariantCulture) + " (call)");
            }
            return new Tuple<double, string>(0d, "—");
        }

        /// <summary>
        /// Walks the F# list node by node and returns true on the first ordinal string match. The
        /// empty list's TailOrNull is null, so the loop stops before reading it. Returns false for
        /// an empty list.
        /// </summary>
        internal static bool ContainsItem<T>(string value, T context, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Same linear ordinal search as ContainsItem: true on the first equal element, false when
        /// the list is empty or has no match.
        /// </summary>
        internal static bool ContainsEntry<T>(string value, T context, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        internal static string BuildBulletChartSvg(double preFaultPct, FSharpList<JsonObject> works, FSharpMap<string, double> cpmDurMap, Unit unitVar0)
        {
            // The label column width folds the values DurationSelector.Shared yields for the works
            // with MaxCombiner.Shared, seeded with 220.
            double labelWidth = ListModule.Fold<double, double>(MaxCombiner.Shared, 220d, ListModule.Map<JsonObject, double>(DurationSelector.Shared, works));
            // Caps the bar start at 400. For example, labelWidth 220 gives barX 248, textX 762 and
            // width 1022.
            double barX = Math.Ceiling(Math.Min(400d, labelWidth + 28d));
            double textX = barX + 500d + 14d;
            int width = (int)(textX + 260d);
            // Uses a 58-unit header, 34 units per row and an 18-unit footer. At least one row is
            // reserved, so an empty list still yields height 110.
            int height = 58 + Math.Max(1, works.Length) * 34 + 18;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 {0} {1}\" width=\"100%\" style=\"max-width:{0}px;height:auto;font-family:'Malgun Gothic','Segoe UI',sans-serif\">", width, height);
            sb.AppendFormat(InvariantCulture, "<rect x=\"1\" y=\"1\" width=\"{0}\" height=\"{1}\" rx=\"6\" fill=\"#ffffff\" stroke=\"#e2e8f0\"/>", width - 2, height - 2);
            sb.Append("<text x=\"16\" y=\"26\" font-size=\"14\" font-weight=\"700\" fill=\"#0f172a\">Work별 Nominal · p50 · p95 · Pre-Fault · Watchdog 불릿 차트</text>");
            sb.Append("<text x=\"16\" y=\"43\" font-size=\"11\" fill=\"#64748b\">회색=Watchdog 한계 · 노랑선=Pre-Fault 임계 · 파랑막대=Nominal(직접/1-hop Call) · 짙은남색=p50 · 적색마커=p95</text>");

            int index = 0;
            foreach (JsonObject work in works)
            {
                int rowY = 56 + index * 34;
                string qualifiedId = jStr(work, "qualifiedId", "");
                Tuple<double, string> nominal = GetNominalDisplay(cpmDurMap, work);
                string nominalText = nominal.Item2;
                double nominalMs = nominal.Item1;
                // A missing watchdogMs defaults to 1000 and is clamped to at least 10, which keeps
                // scaleMax at least 10.5.
                double watchdogMs = Math.Max(10d, GetJsonInt(work, "watchdogMs", 1000));
                FSharpOption<double> threshold = jFloatOpt(work, "thresholdMs");
                // Without an explicit thresholdMs, the threshold is a percentage of the watchdog.
                // For example, 1000 ms at 80 gives 800 ms.
                double thresholdMs = threshold != null ? threshold.Value : watchdogMs * preFaultPct / 100d;
                FSharpOption<double> p50 = jFloatOpt(work, "p50Ms");
                FSharpOption<double> p95 = jFloatOpt(work, "p95Ms");
                // Scales the row to the largest of watchdog, nominal and p95 plus 5% headroom.
                // thresholdMs is not included, so a larger threshold draws past the 500-unit
                // track.
                double scaleMax = Math.Max(watchdogMs, Math.Max(nominalMs, p95 != null ? p95.Value : 0d)) * 1.05;
                // Maps milliseconds onto a 500-unit track. For example, with watchdog 1000 and p95
                // 1200, scaleMax is 1260 and 1200 ms maps to about 476.19.
                Func<double, double> toWidth = ms => ms / Math.Max(1d, scaleMax) * 500d;

                // Shades odd-numbered rows for striping.
                if (index % 2 == 1)
                {
                    sb.AppendFormat(InvariantCulture, "<rect x=\"10\" y=\"{0}\" width=\"{1}\" height=\"{2}\" fill=\"#f8fafc\"/>", rowY - 4, width - 20, 34);
                }
                // Truncates the label to 56 via truncateDisplay, then HTML-encodes it so markup
                // characters cannot break the SVG.
                sb.AppendFormat(InvariantCulture, "<text x=\"16\" y=\"{0}\" font-size=\"11.5\" fill=\"#0f172a\">{1}</text>", rowY + 16, WebUtility.HtmlEncode(truncateDisplay(56, qualifiedId)));
                sb.AppendFormat(InvariantCulture, "<rect x=\"{0:0.##}\" y=\"{1}\" width=\"{2:0.##}\" height=\"18\" rx=\"3\" fill=\"#f1f5f9\"/>", barX, rowY + 2, toWidth(watchdogMs));
                if (nominalMs > 0d)
                {
                    // Keeps bars at least 2 units wide so tiny durations stay visible.
                    sb.AppendFormat(InvariantCulture, "<rect x=\"{0:0.##}\" y=\"{1}\" width=\"{2:0.##}\" height=\"10\" rx=\"2\" fill=\"#93c5fd\"/>", barX, rowY + 6, Math.Max(2d, toWidth(nominalMs)));
                }
                if (p50 != null)
                {
                    sb.AppendFormat(InvariantCulture, "<rect x=\"{0:0.##}\" y=\"{1}\" width=\"{2:0.##}\" height=\"6\" rx=\"2\" fill=\"#0f172a\"/>", barX, rowY + 8, Math.Max(2d, toWidth(p50.Value)));
                }
                if (p95 != null)
                {
                    double p95X = barX + toWidth(p95.Value);
                    sb.AppendFormat(InvariantCulture, "<line x1=\"{0:0.##}\" y1=\"{1}\" x2=\"{0:0.##}\" y2=\"{2}\" stroke=\"#dc2626\" stroke-width=\"2.4\"/>", p95X, rowY, rowY + 22);
                }
                // The dashed threshold line is drawn on every row, whether or not measurements
                // exist.
                double thresholdX = barX + toWidth(thresholdMs);
                sb.AppendFormat(InvariantCulture, "<line x1=\"{0:0.##}\" y1=\"{1}\" x2=\"{0:0.##}\" y2=\"{2}\" stroke=\"#d97706\" stroke-width=\"1.6\" stroke-dasharray=\"3 2\"/>", thresholdX, rowY, rowY + 22);

                string caption;
                // The percentile caption needs both p50 and p95. With only one of them, the row
                // falls back to the nominal caption marked NOT_RUN.
                if (p50 != null && p95 != null)
                {
                    caption = "p50=" + FormatOneDecimal(p50.Value) + " / p95=" + FormatOneDecimal(p95.Value) + " / WD=" + watchdogMs.ToString("0.###", CultureInfo.InvariantCulture) + " ms";
                }
                else
                {
                    caption = "nom=" + nominalText + " / WD=" + watchdogMs.ToString("0.###", CultureInfo.InvariantCulture) + " ms (NOT_RUN)";
                }
                sb.AppendFormat(InvariantCulture, "<text x=\"{0:0.##}\" y=\"{1}\" font-size=\"10.5\" font-family=\"Consolas,monospace\" fill=\"#334155\">{2}</text>", textX, rowY + 15, WebUtility.HtmlEncode(caption));
                index++;
            }
            return sb.Append("</svg>").ToString();
        }

        /// <summary>
        /// Identical linear ordinal search over the list, using st as the value sought.
        /// </summary>
        internal static bool ContainsText<T>(string st, T context, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(st, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Identical linear ordinal search: true on the first equal element, otherwise false,
        /// including for an empty list.
        /// </summary>
        internal static bool ContainsMatch<T>(string value, T context, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }
    }
}
