/*
 * Builds HTML and SVG text fragments for an engineering report: it encodes model strings, shortens
 * hash text, describes writable parameter bounds and draws CPM schedule rows as an inline SVG
 * Gantt chart. The Gantt renderer passes row labels and captions through htmlEncode. It maps
 * milliseconds onto a 980-unit plot area to the right of a 290-unit label column.
 */
using System;
using System.Text;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada
{
    public static partial class ScadaAndHmiEngineeringReportEmitter
    {
        /// <summary>HTML text encoding for model-supplied strings; null encodes as empty.</summary>
        internal static string htmlEncode(string value) => System.Net.WebUtility.HtmlEncode(value ?? "");

        /// <summary>
        /// Blank or whitespace input gives a dash. Otherwise an optional "sha256:" prefix (7
        /// characters, any case) is dropped and at most 12 characters are kept, e.g.
        /// "sha256:abcdef0123456789" becomes "abcdef012345".
        /// </summary>
        internal static string shortHash(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return "—";

            string trimmed =
                value.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase) ? value.Substring(7) : value;

            return trimmed.Length > 12 ? trimmed.Substring(0, 12) : trimmed;
        }

        internal static string formatParamBounds(HmiWritableParamBinding param)
        {
            FSharpOption<ScalarValue> minOpt = param.MinOpt;
            FSharpOption<ScalarValue> maxOpt = param.MaxOpt;

            // An F# option of None is null in C#, so these null checks test presence. Both bounds
            // give "min .. max", one bound gives ">= min" or "<= max", and no bounds give a dash.
            if (minOpt != null && maxOpt != null)
                return $"{HmiScadaCommon.scalarValueText(minOpt.Value)} .. {HmiScadaCommon.scalarValueText(maxOpt.Value)}";
            if (minOpt != null)
                return $">= {HmiScadaCommon.scalarValueText(minOpt.Value)}";
            if (maxOpt != null)
                return $"<= {HmiScadaCommon.scalarValueText(maxOpt.Value)}";
            return "—";
        }

        internal static string renderGanttSvg(FSharpList<CpmScheduleRow> stages, int totalMs)
        {
            // Up to 24 rows are drawn in their given order. Longer lists are sorted with
            // ScheduleRowComparer, cut to the first 24, then re-sorted by the key projection for
            // display.
            FSharpList<CpmScheduleRow> shown =
                stages.Length <= 24
                    ? stages
                    : ListModule.SortBy<CpmScheduleRow, Tuple<int, string>>(
                        ScheduleRowKeyProjection.Instance,
                        ListModule.Truncate(24, ListModule.SortWith<CpmScheduleRow>(ScheduleRowComparer.Instance, stages)));

            const int labelW = 290;
            const int rowH = 26;
            const int topAxis = 34;
            // Height is the axis band, plus one row slot per row (at least one, so an empty list
            // still has space), plus a bottom margin. For 3 rows that is 34 + 78 + 26 = 138.
            int height = topAxis + Math.Max(1, shown.Length) * rowH + 26;
            // A floor of 10 keeps the later divisions by total away from zero when totalMs is zero
            // or negative.
            int total = Math.Max(10, totalMs);
            const double inner = 980.0;

            var sb = new StringBuilder();
            sb.Append($"<svg viewBox=\"0 0 {1418} {height}\" width=\"100%\" role=\"img\" aria-label=\"SVC-12 CPM Timeline Gantt\" style=\"display:block;min-width:860px;max-width:{1418}px;height:auto;font-family:'Pretendard','Segoe UI',sans-serif;\">\n");

            sb.Append($"  <rect x=\"0\" y=\"0\" width=\"{1418}\" height=\"{height}\" rx=\"8\" fill=\"#f8fafc\" stroke=\"#dbe3ec\"/>\n");

            // Draws five gridlines at 0, 25, 50, 75 and 100 percent of the plot width. With total
            // 2000 and k = 2, x = 290 + 490 = 780, labelled "1000 ms". The end anchors keep the
            // first and last labels inside the frame.
            for (int k = 0; k <= 4; k++)
            {
                double fracGrid = k / 4.0;
                int xAtGrid = labelW + (int)Math.Round(inner * fracGrid);
                int tickMs = (int)Math.Round((double)total * fracGrid);

                sb.Append($"  <line x1=\"{xAtGrid}\" y1=\"{rowH}\" x2=\"{xAtGrid}\" y2=\"{height - rowH + 4}\" stroke=\"#e2e8f0\" stroke-dasharray=\"3,3\"/>\n");

                string anchor =
                    k == 0 ? "start"
                    : k == 4 ? "end"
                    : "middle";

                sb.Append($"  <text x=\"{xAtGrid}\" y=\"21\" text-anchor=\"{anchor}\" font-size=\"11\" fill=\"#475569\" font-family=\"Consolas,monospace\">{tickMs} ms</text>\n");
            }

            int idx = 0;
            foreach (CpmScheduleRow row in shown)
            {
                int baseline = topAxis + idx * rowH;

                // Odd rows get a shaded band behind them.
                if (idx % 2 == 1)
                    sb.Append($"  <rect x=\"8\" y=\"{baseline - 2}\" width=\"{1402}\" height=\"{24}\" fill=\"#f1f5f9\" rx=\"4\"/>\n");

                // Labels longer than 34 characters become 33 characters plus an ellipsis.
                string lbl =
                    row.workId.Length > 34 ? row.workId.Substring(0, 33) + "…" : row.workId;

                string titleColor = row.isBottleneck ? "#991b1b" : "#0f172a";

                string weightAttr = row.isBottleneck ? "700" : "500";

                string bnTag = row.isBottleneck ? "[BN] " : "";

                sb.Append($"  <text x=\"16\" y=\"{baseline + 15}\" font-size=\"12\" font-weight=\"{weightAttr}\" fill=\"{titleColor}\">{bnTag}{htmlEncode(lbl)}</text>\n");

                // A row with esMs 500 and total 2000 starts at 290 + 245 = 535.
                int xSeg = labelW + (int)Math.Round((double)row.esMs / total * inner);
                int barWide = Math.Max(6, (int)Math.Round((double)row.durationMs / total * inner));
                // The bar is at least 6 wide and is clipped to end by x 1270, before the caption
                // column at 1280. The floor of 4 keeps a sliver visible when clipping leaves
                // little or negative room.
                int barW = Math.Min(barWide, 1270 - xSeg);
                int barWidth = Math.Max(4, barW);

                // Bottleneck red takes precedence over the grey for "NNVA". All other rows are
                // blue.
                string paint =
                    row.isBottleneck ? "#dc2626"
                    : string.Equals(row.valueClass, "NNVA", StringComparison.Ordinal) ? "#64748b"
                    : "#0284c7";

                sb.Append($"  <rect x=\"{xSeg}\" y=\"{baseline + 3}\" width=\"{barWidth}\" height=\"16\" rx=\"3\" fill=\"{paint}\"/>\n");

                string caption = $"{row.durationMs} ms ({row.esMs}..{row.efMs})";

                sb.Append($"  <text x=\"{1280}\" y=\"{baseline + 15}\" font-size=\"11\" fill=\"#334155\" font-family=\"Consolas,monospace\">{htmlEncode(caption)}</text>\n");

                idx++;
            }

            sb.Append("</svg>\n");

            return sb.ToString();
        }
    }
}
