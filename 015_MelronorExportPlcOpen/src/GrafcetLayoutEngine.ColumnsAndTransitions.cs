/*
 * Lays out GRAFCET charts column by column on draft sheets: it works out column positions, draws
 * sub-chart banner headers, and moves a chart on to the next column or a fresh sheet when the
 * current one is full. It also picks a chart's transitions related to a given step. Layout state
 * such as the sheet index, column, vertical cursor, open segment frame and id counters lives in
 * shared FSharpRef cells that each method updates in place, so callers see the new position.
 * PlaceContinuedColumn closes the open segment frame, moves the cursor, records any cross-column
 * connector pair, and then calls AddSubChartHeader, which opens the next segment.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.IO;
using System.Xml.XPath;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetLayoutEngine
    {

        /// <summary>
        /// Left edge of the current column: columns are colWidthMm wide with a 7.5 mm gutter, the
        /// same pitch closeSegmentFrame uses for its frame.
        /// </summary>
        internal static double columnX(double canvasX0, double colWidthMm, FSharpRef<int> curCol, Unit unitVar0)
        {
            // For example, with canvasX0 = 10, colWidthMm = 60 and curCol = 2, the left edge is 10
            // + 2 × 67.5 = 145 mm.
            return canvasX0 + curCol.contents * (colWidthMm + 7.5);
        }

        /// <summary>
        /// Draws a one-line banner at the top of a segment in the current column of the current
        /// sheet. It records the new open segment in segFrameStateOpt and moves curY below the
        /// banner.
        /// </summary>
        internal static void AddSubChartHeader(
            string lang,
            double canvasX0,
            List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets,
            GrafcetPartialChart chart,
            double colWidthMm,
            string baseSubTitle,
            FSharpRef<int> segFrameCounter,
            FSharpRef<int> curSheetIdx,
            FSharpRef<int> curCol,
            FSharpRef<double> curY,
            FSharpRef<FSharpOption<Tuple<int, int, double, string, int, int>>> segFrameStateOpt,
            FSharpRef<string> subHdrFill,
            FSharpRef<string> subHdrStroke,
            FSharpRef<string> subBadge,
            bool isCont)
        {
            double xForColLocal = columnX(canvasX0, colWidthMm, curCol, null);
            string rawSubTitle = $"■ {subBadge.contents} | {baseSubTitle}";
            // When isCont is set, a continuation suffix is added: Korean for "ko", German for
            // "de", Japanese for "ja", and English for any other language.
            string sectionTitle = isCont ? $"{rawSubTitle}{(string.Equals(lang, "ko") ? " (계속)" : (string.Equals(lang, "de") ? " (Forts.)" : (string.Equals(lang, "ja") ? " (続き)" : " (cont.)")))}" : rawSubTitle;
            // The title length limit comes from the usable column width at 1.22 mm per character,
            // with a floor of 14. For colWidthMm = 60, (60 − 4.2) / 1.22 = 45.7, which gives 45
            // characters.
            int maxChars = Math.Max(14, (int)Math.Floor((colWidthMm - 4.2) / 1.22));
            // A truncated title keeps maxChars − 1 characters plus an ellipsis, so its length is
            // exactly maxChars.
            string truncatedTitle = sectionTitle.Length > maxChars
                ? sectionTitle.Substring(0, maxChars - 1) + "…"
                : sectionTitle;
            sectionTitle = truncatedTitle;

            // The banner is inset 0.6 mm on each side of the column and is 5 mm tall.
            var outerFrame = new GrafcetRectMm(
                xForColLocal + 0.6,
                curY.contents,
                colWidthMm - 1.2,
                5.0);

            // The estimated text width is capped so the title's box stays 3 mm inside the banner.
            double titleWidth = Math.Min(outerFrame.width - 3.0, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.92, sectionTitle));

            var sheetContext = draftSheets[curSheetIdx.contents];
            var targetGroupList = sheetContext.Item3;

            // The group count before the banner is added and the count after it are both stored in
            // the segment state, marking this banner's position in the sheet's group list.
            int startIdx = targetGroupList.Count;
            // The counter is incremented before use, so each banner id pairs the chart id with a
            // fresh number.
            segFrameCounter.contents += 1;
            targetGroupList.Add(new GrafcetPlacedGroup(
                $"subhdr_{chart.chartIdValue}_{segFrameCounter.contents}",
                "grafcet-subchart-banner",
                ListModule.OfArray(new[] { Tuple.Create("data-chart-id", chart.chartIdValue) }),
                outerFrame,
                ListModule.OfArray(new GrafcetPrimitive[]
                {
                    GrafcetPrimitive.NewGpRect(
                        "FRAME_ISO7200",
                        outerFrame,
                        0.3,
                        subHdrStroke.contents,
                        FSharpOption<string>.Some(subHdrFill.contents)),
                    GrafcetPrimitive.NewGPrimText(
                        "TITLE_TEXT",
                        outerFrame.x + 1.6,
                        outerFrame.y + 3.45,
                        outerFrame.width - 2.8,
                        1.92,
                        sectionTitle,
                        "#0f172a",
                        "start",
                        true,
                        new GrafcetRectMm(outerFrame.x + 1.5, outerFrame.y + 0.9, titleWidth, 2.8)),
                })));

            // The state tuple holds sheet index, column, top y, stroke colour, and the group-list
            // indices before and after the banner. It stays open until closeSegmentFrame handles
            // it.
            segFrameStateOpt.contents = FSharpOption<Tuple<int, int, double, string, int, int>>.Some(
                Tuple.Create(curSheetIdx.contents, curCol.contents, curY.contents, subHdrStroke.contents, startIdx, targetGroupList.Count));
            // 6.2 mm is the 5 mm banner height plus a 1.2 mm gap before the next content.
            curY.contents += 6.2;
        }

        /// <summary>
        /// Ends the current segment and continues the chart in the next column, or on a new banner
        /// sheet once colsForThisChart columns are used. When contFromStepOpt is given, it queues a
        /// connector pair linking the exit point to the entry point.
        /// </summary>
        internal static void PlaceContinuedColumn(
            string lang,
            double canvasX0,
            double canvasX1,
            double headerY0,
            double canvasY0,
            double canvasY1,
            double canvasW,
            List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets,
            List<Tuple<string, string, string, int, double, double, int, Tuple<double, double>>> pendingContinuations,
            GrafcetPartialChart chart,
            FSharpOption<Tuple<string, string, string, int>> packInfoOpt,
            int colsForThisChart,
            double colWidthMm,
            string baseSubTitle,
            FSharpRef<int> pairCounter,
            FSharpRef<int> segFrameCounter,
            FSharpRef<int> curSheetIdx,
            FSharpRef<int> curCol,
            FSharpRef<double> curY,
            FSharpRef<string> activeSheetTitle,
            FSharpRef<string> activeGovNote,
            FSharpRef<FSharpOption<Tuple<int, int, double, string, int, int>>> segFrameStateOpt,
            FSharpRef<bool> hasRenderedInChart,
            FSharpRef<int> colLoopTrackIdx,
            FSharpRef<string> subHdrFill,
            FSharpRef<string> subHdrStroke,
            FSharpRef<string> subBadge,
            FSharpOption<Tuple<string, string>> contFromStepOpt)
        {
            // The open segment frame must be closed before the column or sheet changes, because
            // the frame refers to the current position.
            bool placedInCol = closeSegmentFrame(
                canvasX0,
                canvasY1,
                draftSheets,
                chart,
                colWidthMm,
                segFrameCounter,
                curSheetIdx,
                curCol,
                curY,
                segFrameStateOpt,
                hasRenderedInChart,
                null);

            // The exit sheet and point are captured here, because openBannerSheet below may
            // replace curSheetIdx.
            int exitSheetIdx = curSheetIdx.contents;
            double xForColLocal = columnX(canvasX0, colWidthMm, curCol, null);
            double rightExit = xForColLocal + 19.5;
            // The exit point sits 2 mm below the cursor but never closer than 1.4 mm to the canvas
            // bottom. For example, canvasY1 = 280 and curY = 279 give min(278.6, 281) = 278.6.
            double exitYclamp = Math.Min(canvasY1 - 1.4, curY.contents + 2.0);

            if (curCol.contents + 1 < colsForThisChart)
            {
                curCol.contents += 1;
            }
            else
            {
                // A new sheet's title comes from the active sheet title when packInfoOpt is
                // present, and from the chart title otherwise.
                string nextCont = packInfoOpt is not null
                    ? $"{activeSheetTitle.contents} (cont.)"
                    : $"{chart.titleValue} (cont.)";

                curSheetIdx.contents = openBannerSheet(
                    canvasX0,
                    canvasX1,
                    headerY0,
                    canvasW,
                    draftSheets,
                    chart.chartIdValue,
                    nextCont,
                    activeGovNote.contents);

                curCol.contents = 0;
            }

            // The column-loop track index restarts at 0 for each new column.
            colLoopTrackIdx.contents = 0;
            // The content starts 1.8 mm below the canvas top only for a packed layout in a
            // non-first column, where closeSegmentFrame returned false and no continuation is
            // drawn. In every other case it starts at 5.6 mm.
            curY.contents = packInfoOpt is not null && curCol.contents > 0 && !placedInCol && contFromStepOpt is null
                ? canvasY0 + 1.8
                : canvasY0 + 5.6;

            int contSheetIdx = curSheetIdx.contents;
            double xForColCont = columnX(canvasX0, colWidthMm, curCol, null);
            // The entry point uses the same 19.5 mm offset as the exit point, so both connector
            // ends sit at the same position within their columns.
            double leftEntry = xForColCont + 19.5;
            double entryY = canvasY0 + 2.4;

            if (contFromStepOpt is not null)
            {
                // Item1 is the step the connector leaves from, and Item2 is the step it arrives
                // at.
                var info = contFromStepOpt.Value;
                string contToStep = info.Item2;
                string contFromStep = info.Item1;
                pairCounter.contents += 1;
                string pid = $"CONN_{pairCounter.contents}";
                // The pair is only queued here with both sheet indices and coordinates, and is
                // drawn later. CONN_ ids are numbered by the shared pairCounter.
                pendingContinuations.Add(new Tuple<string, string, string, int, double, double, int, Tuple<double, double>>(
                    pid,
                    contFromStep,
                    contToStep,
                    exitSheetIdx,
                    rightExit,
                    exitYclamp,
                    contSheetIdx,
                    Tuple.Create(leftEntry, entryY)));
            }

            // The new header is marked as a continuation if closeSegmentFrame returned true or a
            // connector was queued.
            AddSubChartHeader(
                lang,
                canvasX0,
                draftSheets,
                chart,
                colWidthMm,
                baseSubTitle,
                segFrameCounter,
                curSheetIdx,
                curCol,
                curY,
                segFrameStateOpt,
                subHdrFill,
                subHdrStroke,
                subBadge,
                placedInCol || contFromStepOpt is not null);
        }

        /// <summary>
        /// Keeps, in list order, the transitions of the chart that the LowestIndexedTargetMatcher
        /// built from the step index map and sid accepts.
        /// </summary>
        internal static FSharpList<GrafcetTransition> GetOutgoingTransitions(GrafcetPartialChart chart, FSharpMap<string, int> stepIndexMap, string sid)
        {
            return ListModule.Filter(new LowestIndexedTargetMatcher(stepIndexMap, sid), chart.transitionsValue);
        }

        /// <summary>
        /// This is the counterpart of GetOutgoingTransitions, filtering the same transition list
        /// with a HighestIndexedSourceMatcher for sid.
        /// </summary>
        internal static FSharpList<GrafcetTransition> GetIncomingTransitions(GrafcetPartialChart chart, FSharpMap<string, int> stepIndexMap, string sid)
        {
            return ListModule.Filter(new HighestIndexedSourceMatcher(stepIndexMap, sid), chart.transitionsValue);
        }
    }
}
