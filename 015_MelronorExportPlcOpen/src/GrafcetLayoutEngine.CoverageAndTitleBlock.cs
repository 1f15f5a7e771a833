/*
 * Builds the title block at the bottom of a GRAFCET sheet as drawing primitives. DrawTitleBlock
 * adds a shaded coverage-summary strip and, under it, a six-cell legend band, appending
 * rectangles, lines, arrowheads and text to the caller's list. The legend text and the summary
 * wording depend on the language code; "ko" is formatted inside DrawTitleBlock, while every other
 * code goes through BuildCoverageSummary. The summary counts come from the model's coverage ledger
 * and scan period, followed by an optional zone suffix. GetShortIoName is a separate helper that
 * strips the system prefix from an I/O row's identifiers.
 */
namespace Melronor.Export.PlcOpen;

using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using SummaryFormatter = Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>;
using SummaryFormat = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<int, int, int, int, int, int, int, System.Tuple<int, string>>>;

public static partial class GrafcetLayoutEngine
{
    /// <summary>
    /// Returns one summary line for "de" or "ja", and English for any other code. The line holds
    /// mapped/expected pairs for works, edges and calls, then the omitted count, the scan period in
    /// ms, and zonePart added unchanged as a suffix. For example, 3 of 4 works, 5/5 edges, 2/3
    /// calls, 1 omitted, a 10 ms scan and an empty zonePart give "Coverage: Works 3/4 · Edges 5/5 ·
    /// Calls 2/3 · Omitted=1 · Scan=10ms".
    /// </summary>
    internal static string BuildCoverageSummary(GrafcetSemanticModel model, string lang, string zonePart, Unit unitVar)
    {
        // A curried formatter with eight int slots and one string slot, matching the eight %d
        // specifiers and the one %s in each format string.
        SummaryFormatter summary;
        if (string.Equals(lang, "de"))
        {
            summary = new GermanSummaryFormat(PrintfModule.PrintFormatToStringThen<SummaryFormatter>(new SummaryFormat("Abdeckung: Works %d/%d · Edges %d/%d · Calls %d/%d · Fehlend=%d · Zyklus=%dms%s")));
        }
        else if (string.Equals(lang, "ja"))
        {
            summary = new JapaneseSummaryFormat(PrintfModule.PrintFormatToStringThen<SummaryFormatter>(new SummaryFormat("検証要約: Works %d/%d · Edges %d/%d · Calls %d/%d · 欠落=%d · スキャン周期=%dms%s")));
        }
        else
        {
            summary = new EnglishSummaryFormat(PrintfModule.PrintFormatToStringThen<SummaryFormatter>(new SummaryFormat("Coverage: Works %d/%d · Edges %d/%d · Calls %d/%d · Omitted=%d · Scan=%dms%s")));
        }

        var ledger = model.coverageLedger;
        // The nine arguments are applied in two steps, because one InvokeFast call takes at most
        // five. This first step fills the five leading %d slots and returns a function that still
        // needs three ints and the zone string.
        var partial = FSharpFunc<int, int>.InvokeFast<int, int, int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>(
            summary,
            ledger.mappedWorkIds.Length,
            ledger.expectedWorkIds.Length,
            ledger.mappedEdgeUids.Length,
            ledger.expectedEdgeUids.Length,
            ledger.mappedCallIds.Length);
        // This fills the remaining slots in format order: expected calls, omitted count, scan
        // period, then zonePart for the final %s.
        return FSharpFunc<int, int>.InvokeFast<int, string, string>(partial, ledger.expectedCallIds.Length, ledger.omittedIds.Length, model.scanPeriodMs, zonePart);
    }

    /// <summary>
    /// Lays out, with y growing downward, a 4.6 mm summary strip, a 1.2 mm gap, and a 13.8 mm
    /// legend band ending 0.6 mm before canvasY1. With canvasY1 = 200, legendTop is 185.6 and
    /// summaryTop is 179.8; the return value is 178.2, which is 1.6 mm before the strip. Primitives
    /// are only appended to prims, in draw order.
    /// </summary>
    internal static double DrawTitleBlock(GrafcetSemanticModel model, string lang, double canvasX0, double canvasY1, double canvasW, List<GrafcetPrimitive> prims)
    {
        double legendTop = canvasY1 - 13.8 - 0.6;
        double summaryTop = legendTop - 4.6 - 1.2;
        prims.Add(GrafcetPrimitive.NewGpRect("EQUIP_OUTLINE", new GrafcetRectMm(canvasX0, summaryTop, canvasW, 4.6), 0.25, "#cbd5e1", FSharpOption<string>.Some("#f1f5f9")));

        string zonePart;
        // A null TailOrNull marks an empty F# list, so with no zone semaphores the summary gets no
        // zone suffix at all.
        if (model.zoneSemaphores.TailOrNull == null)
        {
            zonePart = "";
        }
        else
        {
            // Each semaphore tuple becomes one label, and the labels are joined with ", " after a
            // leading " · Zone: ".
            FSharpList<string> zoneLabels = ListModule.Map<Tuple<string, string, int, FSharpList<string>>, string>(ZoneLabelFormatter.Instance, model.zoneSemaphores);
            zonePart = " · Zone: " + StringModule.Concat(", ", zoneLabels);
        }

        string summaryText;
        // Korean is not handled by BuildCoverageSummary, so it is formatted here with the same
        // two-step argument order.
        if (string.Equals(lang, "ko"))
        {
            SummaryFormatter summary = new KoreanSummaryFormat(PrintfModule.PrintFormatToStringThen<SummaryFormatter>(new SummaryFormat("검증 요약: Works %d/%d · Edges %d/%d · Calls %d/%d · 누락=%d · 스캔주기=%dms%s")));
            var ledger = model.coverageLedger;
            var partial = FSharpFunc<int, int>.InvokeFast<int, int, int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>(
                summary,
                ledger.mappedWorkIds.Length,
                ledger.expectedWorkIds.Length,
                ledger.mappedEdgeUids.Length,
                ledger.expectedEdgeUids.Length,
                ledger.mappedCallIds.Length);
            summaryText = FSharpFunc<int, int>.InvokeFast<int, string, string>(partial, ledger.expectedCallIds.Length, ledger.omittedIds.Length, model.scanPeriodMs, zonePart);
        }
        else
        {
            summaryText = BuildCoverageSummary(model, lang, zonePart, null);
        }

        // Truncation keeps 2 mm of padding on each side. The estimated width is clamped to the
        // same limit, so the text's bounding rectangle never exceeds it.
        string summaryLine = TruncateTextToWidth(1.68, canvasW - 4.0, summaryText);
        double summaryWidth = Math.Min(canvasW - 4.0, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.68, summaryLine));
        // The baseline is 3.1 mm into the 4.6 mm strip, and the bounding box spans 0.9 to 3.3 mm
        // of it.
        prims.Add(GrafcetPrimitive.NewGPrimText("DIMENSION", canvasX0 + 1.8, summaryTop + 3.1, canvasW - 3.6, 1.68, summaryLine, "#334155", "start", false, new GrafcetRectMm(canvasX0 + 1.8, summaryTop + 0.9, summaryWidth, 2.4)));
        prims.Add(GrafcetPrimitive.NewGpRect("FRAME_ISO7200", new GrafcetRectMm(canvasX0, legendTop, canvasW, 13.8), 0.3, "#94a3b8", FSharpOption<string>.Some("#f8fafc")));

        // The legend always has six entries, so each gets one sixth of the canvas width.
        double cellWidth = canvasW / 6.0;
        Tuple<string, string>[] legend;
        // Every language array keeps the same order, because the switch below picks each symbol by
        // index, not by text.
        if (string.Equals(lang, "ko"))
        {
            legend = new[]
            {
                Tuple.Create("초기 Step", "기동 대기 위치"),
                Tuple.Create("일반 Step·동작", "구동 출력·호출"),
                Tuple.Create("전이 조건", "·=AND +=OR ↑펄스"),
                Tuple.Create("총간 병렬 분기", "복수 공정 동시실행"),
                Tuple.Create("순환 복귀선", "상위 Step 재진입"),
                Tuple.Create("강제명령·인터록", "G{*}동결 G{ }해제"),
            };
        }
        else if (string.Equals(lang, "de"))
        {
            legend = new[]
            {
                Tuple.Create("Anfangsschritt", "Startposition"),
                Tuple.Create("Schritt & Aktion", "Ausgang / Aufruf"),
                Tuple.Create("Transition", "·=UND +=ODER ↑"),
                Tuple.Create("Parallelzweig =", "Simultanablauf"),
                Tuple.Create("Zyklusrücklauf", "Rücksprung oben"),
                Tuple.Create("Zwangssteuerung", "G{*}Halt G{ }Aus"),
            };
        }
        else if (string.Equals(lang, "ja"))
        {
            legend = new[]
            {
                Tuple.Create("初期 Step", "起動待機位置"),
                Tuple.Create("一般 Step・動作", "駆動出力・呼出"),
                Tuple.Create("遷移条件", "·=AND +=OR ↑パルス"),
                Tuple.Create("並列分岐 =", "複数工程同時実行"),
                Tuple.Create("循環復帰線", "上位Step再進入"),
                Tuple.Create("強制命令・鎖錠", "G{*}凍結 G{ }解除"),
            };
        }
        else
        {
            legend = new[]
            {
                Tuple.Create("Initial Step", "Active at start"),
                Tuple.Create("Step & Action", "Output / Call"),
                Tuple.Create("Transition", "·=AND +=OR ↑edge"),
                Tuple.Create("Parallel =", "Simultaneous"),
                Tuple.Create("Cycle Return", "Loop to top step"),
                Tuple.Create("Forcing Order", "G{*}hold G{ }off"),
            };
        }

        for (int index = 0; index < legend.Length; index++)
        {
            string title = legend[index].Item1;
            string description = legend[index].Item2;
            double cellX = canvasX0 + index * cellWidth;
            // Dividers go only at the left edge of cells 1 to 5, inset 1.2 mm from the band's top
            // and bottom. This gives five separators and no line on the outer edges.
            if (index > 0)
            {
                prims.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", cellX, legendTop + 1.2, cellX, legendTop + 13.8 - 1.2, 0.25, "#cbd5e1"));
            }

            double symbolX = cellX + 1.6;
            double symbolY = legendTop + 3.4;
            // Index 0 is a double-framed initial step. Index 1 is a step box joined to an action
            // box by a short line. Index 2 is a vertical link crossed by a thick bar, with a
            // downward arrowhead. Index 3 is a double bar with two branches below it. Index 4 is a
            // blue return path ending in a rightward arrowhead. The default case covers index 5
            // with an orange-filled double rectangle.
            switch (index)
            {
                case 0:
                    prims.Add(GrafcetPrimitive.NewGpDoubleRect("FRAME_ISO7200", new GrafcetRectMm(symbolX + 0.6, symbolY, 7.4, 6.2), 0.85, 0.45, 0.3, "#0f172a", FSharpOption<string>.Some("#eff6ff")));
                    break;
                case 1:
                    prims.Add(GrafcetPrimitive.NewGpRect("FRAME_ISO7200", new GrafcetRectMm(symbolX, symbolY + 0.6, 4.4, 4.8), 0.4, "#0f172a", FSharpOption<string>.Some("#ffffff")));
                    prims.Add(GrafcetPrimitive.NewGpLine("ACTUATOR_TAG", symbolX + 4.4, symbolY + 3.0, symbolX + 5.6, symbolY + 3.0, 0.3, "#0f172a"));
                    prims.Add(GrafcetPrimitive.NewGpRect("ACTUATOR_TAG", new GrafcetRectMm(symbolX + 5.6, symbolY + 1.0, 4.4, 4.0), 0.35, "#0f172a", FSharpOption<string>.Some("#ffffff")));
                    break;
                case 2:
                    prims.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", symbolX + 4.5, symbolY - 0.6, symbolX + 4.5, symbolY + 6.8, 0.35, "#0f172a"));
                    prims.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", symbolX + 1.6, symbolY + 3.0, symbolX + 7.4, symbolY + 3.0, 0.5, "#0f172a"));
                    prims.Add(GrafcetPrimitive.NewGpArrowHead("EQUIP_OUTLINE", symbolX + 4.5, symbolY + 6.8, 0.0, 1.0, 1.05, "#0f172a"));
                    break;
                case 3:
                    prims.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", symbolX + 4.5, symbolY - 0.4, symbolX + 4.5, symbolY + 2.2, 0.35, "#0f172a"));
                    prims.Add(GrafcetPrimitive.NewGpDoubleBar("FRAME_ISO7200", symbolX + 0.8, symbolX + 8.2, symbolY + 2.2, 0.75, 0.45, "#0f172a"));
                    prims.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", symbolX + 2.2, symbolY + 2.95, symbolX + 2.2, symbolY + 6.6, 0.35, "#0f172a"));
                    prims.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", symbolX + 6.8, symbolY + 2.95, symbolX + 6.8, symbolY + 6.6, 0.35, "#0f172a"));
                    break;
                case 4:
                    prims.Add(GrafcetPrimitive.NewGpLine("SENSOR_TAG", symbolX + 7.2, symbolY + 6.4, symbolX + 1.6, symbolY + 6.4, 0.4, "#0284c7"));
                    prims.Add(GrafcetPrimitive.NewGpLine("SENSOR_TAG", symbolX + 1.6, symbolY + 6.4, symbolX + 1.6, symbolY + 0.4, 0.4, "#0284c7"));
                    prims.Add(GrafcetPrimitive.NewGpLine("SENSOR_TAG", symbolX + 1.6, symbolY + 0.4, symbolX + 7.2, symbolY + 0.4, 0.4, "#0284c7"));
                    prims.Add(GrafcetPrimitive.NewGpArrowHead("SENSOR_TAG", symbolX + 7.2, symbolY + 0.4, 1.0, 0.0, 1.1, "#0284c7"));
                    break;
                default:
                    prims.Add(GrafcetPrimitive.NewGpDoubleRect("ACTUATOR_TAG", new GrafcetRectMm(symbolX + 0.4, symbolY + 0.3, 8.0, 5.6), 0.75, 0.45, 0.3, "#0f172a", FSharpOption<string>.Some("#fff7ed")));
                    break;
            }

            // Text starts 13.4 mm into the cell, past the symbols, which reach at most about 11.2
            // mm from the cell edge.
            double textX = cellX + 13.4;
            // The limit never falls below 14 mm. With canvasW = 150, cellWidth is 25, so the limit
            // becomes 14 rather than 10.6 and the text can reach past the cell's right edge.
            double textMaxWidth = Math.Max(14.0, cellWidth - 14.4);
            string titleLine = TruncateTextToWidth(1.85, textMaxWidth, title);
            string descriptionLine = TruncateTextToWidth(1.64, textMaxWidth, description);
            double titleWidth = Math.Min(textMaxWidth, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.85, titleLine));
            double descriptionWidth = Math.Min(textMaxWidth, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.64, descriptionLine));
            // Titles are drawn bold at 1.85 mm, with their baseline 5.4 mm into the band.
            // Descriptions below are regular weight at 1.64 mm, with their baseline at 10.6 mm.
            prims.Add(GrafcetPrimitive.NewGPrimText("TITLE_TEXT", textX, legendTop + 5.4, textMaxWidth, 1.85, titleLine, "#0f172a", "start", true, new GrafcetRectMm(textX, legendTop + 2.8, titleWidth, 2.5)));
            prims.Add(GrafcetPrimitive.NewGPrimText("DIMENSION", textX, legendTop + 10.6, textMaxWidth, 1.64, descriptionLine, "#475569", "start", false, new GrafcetRectMm(textX, legendTop + 8.1, descriptionWidth, 2.3)));
        }

        return summaryTop - 1.6;
    }

    /// <summary>
    /// Shortens an I/O name relative to its system name, using ordinal prefix matching. The work id
    /// is tried first, then the qualified id, and the work id is returned unchanged if neither
    /// starts with the prefix.
    /// </summary>
    internal static string GetShortIoName(GrafcetIoRow r)
    {
        string prefix = r.systemNameValue + ".";
        if (r.workIdValue.StartsWith(prefix, StringComparison.Ordinal))
        {
            return r.workIdValue.Substring(prefix.Length);
        }
        if (r.qualifiedIdValue.StartsWith(prefix, StringComparison.Ordinal))
        {
            // After the system prefix is removed, the first dotted segment is also dropped if
            // something follows its dot. For example, system "S1" and "S1.Flow.Cyl.ADV" give
            // "Flow.Cyl.ADV", then "Cyl.ADV". A remainder with no dot, or one ending in its first
            // dot such as "Flow.", is returned as it is.
            string result = r.qualifiedIdValue.Substring(prefix.Length);
            int dotIndex = result.IndexOf('.');
            if (dotIndex >= 0 && dotIndex + 1 < result.Length)
            {
                return result.Substring(dotIndex + 1);
            }
            return result;
        }
        return r.workIdValue;
    }
}
