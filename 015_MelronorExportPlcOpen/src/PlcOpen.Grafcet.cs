/*
 * Lays out one GRAFCET transition in the current column of a draft sheet and records it as a
 * placed group of drawing primitives. It first builds the text block: the receptivity, action
 * notes, transition notes and an optional destination hint chosen by topology. It sizes that block
 * at a normal or compact font, and calls PlaceContinuedColumn when the height would pass the
 * canvas bottom margin. It then draws the wires and bars for the topology, an optional loop-back
 * return, the id label and the text, and appends the group to the current sheet entry. Shared
 * layout state lives in the FSharpRef arguments: curY ends at the transition's bottom,
 * colLoopTrackIdx counts loop-backs, and inParallelMacroRegion is set by nudged fork drawings and
 * cleared by joins fed by a going entry.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetLayoutEngine
{
    /// <summary>
    /// Expects curSheetIdx to index an existing entry of draftSheets and curY to hold the top of
    /// the free space in the current column; X and Y values share the units of colWidthMm and the
    /// canvas bounds.
    /// </summary>
    internal static void LayoutTransitionOnSheet(string lang, double canvasX0, double canvasX1, double headerY0, double canvasY0, double canvasY1, double canvasW, List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets, Dictionary<string, Tuple<int, int, double, double>> stepColTopById, List<Tuple<string, string, string, int, double, double, int, Tuple<double, double>>> pendingContinuations, GrafcetPartialChart chart, FSharpOption<Tuple<string, string, string, int>> packInfoOpt, int colsForThisChart, double colWidthMm, string baseSubTitle, Dictionary<string, Tuple<string, string, string>> parallelMacroSpanByGoing, Dictionary<string, string> parallelMacroStepToGoing, Dictionary<string, string> joinFeedingGoingByTransId, double xMacroAxisOffset, double xAxisOffset, FSharpRef<int> pairCounter, FSharpRef<int> segFrameCounter, FSharpRef<int> curSheetIdx, FSharpRef<int> curCol, FSharpRef<double> curY, FSharpRef<string> activeSheetTitle, FSharpRef<string> activeGovNote, FSharpRef<FSharpOption<Tuple<int, int, double, string, int, int>>> segFrameStateOpt, FSharpRef<bool> hasRenderedInChart, FSharpRef<int> colLoopTrackIdx, FSharpRef<bool> inParallelMacroRegion, FSharpRef<string> subHdrFill, FSharpRef<string> subHdrStroke, FSharpRef<string> subBadge, GrafcetTransition tr, bool hasDirectAboveWire, bool flowsIntoImmediateNextStep)
    {
        double colX = columnX(canvasX0, colWidthMm, curCol, null);
        double tx = colX + xAxisOffset;
        // Text starts 5.4 right of the transition axis, so its offset from the column edge is
        // xAxisOffset + 5.4. Example: colWidthMm 60 and xAxisOffset 10 give a wrap width of 60 -
        // 15.4 - 2.0 = 42.6; the width is never below 28.0.
        double rightTextX = tx + 5.4;
        double textMaxW = Math.Max(28.0, colWidthMm - (rightTextX - colX) - 2.0);
        // Three text sources feed the block: the displayed receptivity, one formatted line per
        // action pair, and the language-specific transition notes, all wrapped at textMaxW at the
        // normal size.
        string recDisp = GrafcetDisplayNotation.formatReceptivityForView(chart, tr);
        FSharpList<string> recLines = wrapTextNoTruncate(2.0, textMaxW, recDisp);
        FSharpList<string> notesNorm = ListModule.Collect<string, string>(new GrafcetLayoutEngine.NoteLineWrapper(textMaxW), ListModule.Map<Tuple<string, string>, string>(GrafcetLayoutEngine.ActionPairFormatter.Instance, tr.Actions));
        FSharpList<string> notesTree = ListModule.Collect<string, string>(new GrafcetLayoutEngine.QuotedTextWrapper18(textMaxW), GrafcetDisplayNotation.transNotesForViewWithLang(lang, tr));
        GrafcetTransitionTopology topology = tr.Topology;
        // The hint cases are tried in order, so a fork with fewer than two targets, or a join
        // already fed by a going entry, falls through to the later cases.
        FSharpOption<string> bitStr;
        if (topology.Equals(GrafcetTransitionTopology.SimultaneousFork) && tr.ToSteps.Length >= 2)
        {
            // Example: ToSteps 3 and 4 give "= → [Step 3 || Step 4]".
            bitStr = FSharpOption<string>.Some($"= → [Step {string.Join(" || Step ", tr.ToSteps)}]");
        }
        else if (topology.Equals(GrafcetTransitionTopology.SimultaneousForkJoin) && (tr.FromSteps.Length >= 2 || tr.ToSteps.Length >= 2))
        {
            // Used when either side has at least two steps; sources are joined with " & " and
            // targets with " || ", without repeating "Step".
            bitStr = FSharpOption<string>.Some($"= [Step {string.Join(" & ", tr.FromSteps)}] → [Step {string.Join(" || ", tr.ToSteps)}]");
        }
        else if (topology.Equals(GrafcetTransitionTopology.SimultaneousJoin) && tr.FromSteps.Length >= 2 && !joinFeedingGoingByTransId.ContainsKey(tr.Id))
        {
            // Targets are named only when the join does not flow straight into the step drawn next
            // and there is at least one target.
            string flowJunctionPillYs = (!flowsIntoImmediateNextStep && !tr.ToSteps.IsEmpty) ? $" → Step {string.Join(", ", tr.ToSteps)}" : "";
            bitStr = FSharpOption<string>.Some($"= [Step {string.Join(" & Step ", tr.FromSteps)}]{flowJunctionPillYs}");
        }
        else if (flowsIntoImmediateNextStep || topology.Equals(GrafcetTransitionTopology.PitTransition) || tr.ToSteps.IsEmpty)
        {
            // No hint when the next drawn step is already the target, for pit transitions, or with
            // no targets; null is the F# None that the later null check tests.
            bitStr = null;
        }
        else if (tr.IsLoopBack)
        {
            // Loop-back label chosen by exact language code, with English for any other code.
            string cycleReturn = string.Equals(lang, "ko")
                ? "순환 복귀"
                : (string.Equals(lang, "de")
                    ? "Zyklusrücklauf"
                    : (string.Equals(lang, "ja") ? "循環復帰" : "Cycle Return"));
            bitStr = FSharpOption<string>.Some($"↑ Step {string.Join(", ", tr.ToSteps)} ({cycleReturn})");
        }
        else
        {
            bitStr = FSharpOption<string>.Some($"→ Step {string.Join(", ", tr.ToSteps)}");
        }

        // The hint is wrapped once at 1.8 and reused unchanged by both the normal and the compact
        // layout.
        FSharpList<string> futLines = bitStr != null ? wrapTextNoTruncate(1.8, textMaxW, bitStr.Value) : FSharpList<string>.Empty;
        FSharpList<string> macroLinesRaw = Operators.op_Append(recLines, Operators.op_Append(notesNorm, Operators.op_Append(notesTree, futLines)));
        // Usable height is the canvas height minus 10, floored at 40.
        double estimateHActMm = Math.Max(40.0, canvasY1 - canvasY0 - 10.0);
        double fontMm;
        double lineSp;
        FSharpList<string> macroLinesShow;
        // Full-size need is 2.5 per line plus 2.8. Example: 10 lines need 27.8, which fits the 170
        // left by a 180-high canvas.
        double neededHFull = macroLinesRaw.Length * 2.5 + 2.8;
        if (neededHFull <= estimateHActMm)
        {
            fontMm = 2.0;
            lineSp = 2.5;
            macroLinesShow = macroLinesRaw;
        }
        else
        {
            // The compact layout re-wraps every source except the hint at 1.55, with a different
            // action formatter and different wrappers, so its line counts can differ from the
            // full-size lists.
            FSharpList<string> recM = wrapTextNoTruncate(1.55, textMaxW, recDisp);
            FSharpList<string> notesMi = ListModule.Collect<string, string>(new GrafcetLayoutEngine.ActionLineWrapper(textMaxW), ListModule.Map<Tuple<string, string>, string>(GrafcetLayoutEngine.ActionTextFormatter.Instance, tr.Actions));
            FSharpList<string> notesTr = ListModule.Collect<string, string>(new GrafcetLayoutEngine.QuotedTextWrapper155(textMaxW), GrafcetDisplayNotation.transNotesForViewWithLang(lang, tr));
            FSharpList<string> merged = Operators.op_Append(recM, Operators.op_Append(notesMi, Operators.op_Append(notesTr, futLines)));
            // Line budget at 1.92 spacing after a 3.0 reserve, at least 6. Example: an estimate of
            // 40 gives floor(37 / 1.92) = 19, so 25 lines become the first 18 plus the quoted
            // marker line.
            int softMax = Math.Max(6, (int)Math.Floor((estimateHActMm - 3.0) / 1.92));
            FSharpList<string> overflowTitanLines = merged.Length <= softMax
                ? merged
                : Operators.op_Append(ListModule.Take<string>(softMax - 1, merged), FSharpList<string>.Cons("\"… (full AST in grafcet.json / inspector)\"", FSharpList<string>.Empty));
            fontMm = 1.55;
            lineSp = 1.92;
            macroLinesShow = overflowTitanLines;
        }

        // True when there are several targets and at least one passes GoingHasParallelSpan over
        // parallelMacroSpanByGoing; it switches source and fork drawings to the split onto xMaj
        // and raises a source transition's minimum height.
        bool forkNudge = tr.ToSteps.Length >= 2 && ListModule.Exists<string>(new GrafcetLayoutEngine.GoingHasParallelSpan(parallelMacroSpanByGoing), tr.ToSteps);
        // A plain transition is drawn as a pass-through on both axes only when the region flag is
        // already set, it is neither a join nor a nudged fork, it has sources, and every source
        // passes MacroStepGoingKeyTest.
        bool inParMacroPreHeight = inParallelMacroRegion.contents &&
                                   !topology.Equals(GrafcetTransitionTopology.SimultaneousJoin) &&
                                   !forkNudge &&
                                   !tr.FromSteps.IsEmpty &&
                                   ListModule.ForAll<string>(new GrafcetLayoutEngine.MacroStepGoingKeyTest(parallelMacroStepToGoing), tr.FromSteps);

        // Minimum heights per topology; the text block can only raise them.
        double baseNeedMm;
        switch (topology.Tag)
        {
            case GrafcetTransitionTopology.Tags.SimultaneousFork:
            case GrafcetTransitionTopology.Tags.SimultaneousForkJoin:
                baseNeedMm = 9.4;
                break;
            case GrafcetTransitionTopology.Tags.SimultaneousJoin:
                baseNeedMm = 9.2;
                break;
            case GrafcetTransitionTopology.Tags.SourceTransition:
                baseNeedMm = forkNudge ? 9.6 : 7.6;
                break;
            case GrafcetTransitionTopology.Tags.PitTransition:
                baseNeedMm = 6.8;
                break;
            default:
                baseNeedMm = 7.6;
                break;
        }

        // Example: 4 normal lines need 4 × 2.5 + 3.0 = 13.0, above the 7.6 default, so the text
        // decides the height.
        double heightNeeded = Math.Max(baseNeedMm, macroLinesShow.Length * lineSp + 3.0);
        // Keeps 5.2 clear above canvasY1. The continuation receives the first source and first
        // target as a pair only for a transition that flows straight into the next step; otherwise
        // it receives None.
        if (curY.contents + heightNeeded > canvasY1 - 5.2)
        {
            FSharpOption<Tuple<string, string>> nextContTup = flowsIntoImmediateNextStep && !tr.FromSteps.IsEmpty && !tr.ToSteps.IsEmpty
                ? FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(tr.FromSteps.Head, tr.ToSteps.Head))
                : null;

            // The sheet, column and Y refs are passed in, so every coordinate below is read again
            // from them rather than reusing colX and tx.
            PlaceContinuedColumn(lang, canvasX0, canvasX1, headerY0, canvasY0, canvasY1, canvasW, draftSheets, pendingContinuations, chart, packInfoOpt, colsForThisChart, colWidthMm, baseSubTitle, pairCounter, segFrameCounter, curSheetIdx, curCol, curY, activeSheetTitle, activeGovNote, segFrameStateOpt, hasRenderedInChart, colLoopTrackIdx, subHdrFill, subHdrStroke, subBadge, nextContTup);
        }

        double ft = columnX(canvasX0, colWidthMm, curCol, null);
        double tx1 = ft + xAxisOffset;
        // xMaj is the second axis used inside parallel regions; yBotTrTt is the bottom the whole
        // group reserves and the value curY is left at.
        double xMaj = ft + xMacroAxisOffset;
        double rightTextXb = tx1 + 5.4;
        double yTopTt = curY.contents;
        double yBotTrTt = yTopTt + heightNeeded;
        // Y of the receptivity bar: 3.2 below the top for forks, fork-joins and pits, 4.8 for
        // joins so that it sits below the join double bar drawn at yTopTt + 1.0, and 3.6
        // otherwise.
        Func<GrafcetTransitionTopology, double> barYCalculator = p =>
        {
            switch (p.Tag)
            {
                case GrafcetTransitionTopology.Tags.SimultaneousFork:
                case GrafcetTransitionTopology.Tags.SimultaneousForkJoin:
                case GrafcetTransitionTopology.Tags.PitTransition:
                    return yTopTt + 3.2;
                case GrafcetTransitionTopology.Tags.SimultaneousJoin:
                    return yTopTt + 4.8;
                default:
                    return yTopTt + 3.6;
            }
        };

        var primsTr = new List<GrafcetPrimitive>();
        // Top of the group's detail rectangle; only a drawn loop-back return can lift it above
        // yTopTt.
        double ret = yTopTt;
        double nodeBarYTt = barYCalculator(topology);
        // Only for a loop-back that does not flow into the next drawn step: takes the first target
        // that StepColumnTopFinder resolves. Item2 is used as the target X and Item3 as its top Y.
        FSharpOption<Tuple<string, double, double>> retNodeMatch = (tr.IsLoopBack && !flowsIntoImmediateNextStep)
            ? ListModule.TryPick<string, Tuple<string, double, double>>(new GrafcetLayoutEngine.StepColumnTopFinder(stepColTopById, curSheetIdx, curCol, yTopTt), tr.ToSteps)
            : null;

        // Source: a double bar on top, then the receptivity bar. A nudged source splits onto both
        // axes and sets the region flag; otherwise it draws a single descent. An arrow head is
        // added only when the next drawn step is the target.
        void EmitSource()
        {
            double barTop = yTopTt + 0.6;
            primsTr.Add(GrafcetPrimitive.NewGpDoubleBar("EQUIP_OUTLINE", tx1 - 3.2, tx1 + 3.2, barTop, 0.8, 0.35, "#0f172a"));
            primsTr.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", tx1 - 3.6, nodeBarYTt, tx1 + 3.6, nodeBarYTt, 0.5, "#0f172a"));
            if (forkNudge)
            {
                double forkY = yBotTrTt - 2.2;
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, barTop + 0.8, tx1, forkY, 0.35, "#0f172a"));
                primsTr.Add(GrafcetPrimitive.NewGpDoubleBar("FRAME_ISO7200", xMaj - 2.4, tx1 + 3.6, forkY, 0.9, 0.5, "#0f172a"));
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", xMaj, forkY + 0.9, xMaj, yBotTrTt, 0.35, "#0f172a"));
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, forkY + 0.9, tx1, yBotTrTt, 0.35, "#0f172a"));
                if (flowsIntoImmediateNextStep)
                {
                    primsTr.Add(GrafcetPrimitive.NewGpArrowHead("EQUIP_OUTLINE", tx1, yBotTrTt, 0.0, 1.0, 1.15, "#0f172a"));
                }

                inParallelMacroRegion.contents = true;
                return;
            }

            primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, barTop + 0.8, tx1, yBotTrTt, 0.35, "#0f172a"));
            if (flowsIntoImmediateNextStep)
            {
                primsTr.Add(GrafcetPrimitive.NewGpArrowHead("EQUIP_OUTLINE", tx1, yBotTrTt, 0.0, 1.0, 1.15, "#0f172a"));
            }
        }

        // Pit: a wire from the top to 2.2 below the bar, ending in a narrower grey double bar;
        // nothing continues downward.
        void EmitPit()
        {
            double pitY = nodeBarYTt + 2.2;
            primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, yTopTt, tx1, pitY, 0.35, "#0f172a"));
            primsTr.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", tx1 - 3.6, nodeBarYTt, tx1 + 3.6, nodeBarYTt, 0.5, "#0f172a"));
            primsTr.Add(GrafcetPrimitive.NewGpDoubleBar("EQUIP_OUTLINE", tx1 - 2.4, tx1 + 2.4, pitY, 0.65, 0.35, "#475569"));
        }

        // When a going entry feeds this join, both axes meet on one double bar and the region flag
        // is cleared. Otherwise two to five input stubs, spaced 2.8 and ending at tx1, share a bar
        // whatever the real source count. Example: three sources give stubs at tx1 - 5.6, tx1 -
        // 2.8 and tx1.
        void EmitJoin()
        {
            double yj = yTopTt + 1.0;
            if (joinFeedingGoingByTransId.ContainsKey(tr.Id))
            {
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", xMaj, yTopTt, xMaj, yj, 0.35, "#0f172a"));
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, yTopTt, tx1, yj, 0.35, "#0f172a"));
                primsTr.Add(GrafcetPrimitive.NewGpDoubleBar("FRAME_ISO7200", xMaj - 2.4, tx1 + 3.6, yj, 0.9, 0.5, "#0f172a"));
                inParallelMacroRegion.contents = false;
            }
            else
            {
                int clump = Math.Max(2, Math.Min(5, tr.FromSteps.Length));
                double input0X = tx1 - (clump - 1) * 2.8;
                for (int ji = 0; ji <= clump - 1; ji++)
                {
                    double inx = input0X + ji * 2.8;
                    primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", inx, yTopTt, inx, yj, 0.35, "#0f172a"));
                }

                primsTr.Add(GrafcetPrimitive.NewGpDoubleBar("FRAME_ISO7200", input0X - 1.4, tx1 + 3.6, yj, 0.9, 0.5, "#0f172a"));
            }

            primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, yj + 0.9, tx1, yBotTrTt, 0.35, "#0f172a"));
            primsTr.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", tx1 - 3.6, nodeBarYTt, tx1 + 3.6, nodeBarYTt, 0.5, "#0f172a"));
            if (flowsIntoImmediateNextStep)
            {
                primsTr.Add(GrafcetPrimitive.NewGpArrowHead("EQUIP_OUTLINE", tx1, yBotTrTt, 0.0, 1.0, 1.15, "#0f172a"));
            }
        }

        // Fork: a descent to 2.2 above the bottom, then a double bar. A nudged fork splits onto
        // both axes and sets the region flag. Otherwise it drops two to five legs; legs left of
        // the axis always get arrows, the axis leg only when flowing into the next step. Example:
        // 7 targets draw 5 legs starting at tx1 - 11.2.
        void EmitFork()
        {
            double vT2 = yBotTrTt - 2.2;
            primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, yTopTt, tx1, vT2, 0.35, "#0f172a"));
            primsTr.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", tx1 - 3.6, nodeBarYTt, tx1 + 3.6, nodeBarYTt, 0.5, "#0f172a"));
            if (forkNudge)
            {
                primsTr.Add(GrafcetPrimitive.NewGpDoubleBar("FRAME_ISO7200", xMaj - 2.4, tx1 + 3.6, vT2, 0.9, 0.5, "#0f172a"));
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", xMaj, vT2 + 0.9, xMaj, yBotTrTt, 0.35, "#0f172a"));
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, vT2 + 0.9, tx1, yBotTrTt, 0.35, "#0f172a"));
                inParallelMacroRegion.contents = true;
                return;
            }

            int clump = Math.Max(2, Math.Min(5, tr.ToSteps.Length));
            double leg0X = tx1 - (clump - 1) * 2.8;
            primsTr.Add(GrafcetPrimitive.NewGpDoubleBar("FRAME_ISO7200", leg0X - 1.4, tx1 + 3.6, vT2, 0.9, 0.5, "#0f172a"));
            for (int ki = 0; ki <= clump - 1; ki++)
            {
                double xDrop = leg0X + ki * 2.8;
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", xDrop, vT2 + 0.9, xDrop, yBotTrTt, 0.35, "#0f172a"));
                if (xDrop < tx1 - 0.5 || flowsIntoImmediateNextStep)
                {
                    primsTr.Add(GrafcetPrimitive.NewGpArrowHead("EQUIP_OUTLINE", xDrop, yBotTrTt, 0.0, 1.0, 1.05, "#0f172a"));
                }
            }
        }

        // Draws unbroken wires on both axes, with the receptivity bar across the macro axis
        // instead of tx1.
        void EmitMacroAxisPassThrough()
        {
            primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", xMaj, yTopTt, xMaj, yBotTrTt, 0.35, "#0f172a"));
            primsTr.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", xMaj - 3.2, nodeBarYTt, xMaj + 3.2, nodeBarYTt, 0.5, "#0f172a"));
            primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, yTopTt, tx1, yBotTrTt, 0.35, "#0f172a"));
        }

        // Starts at the top only when a wire already arrives from above, otherwise 0.6 lower. It
        // stops at the bottom when flowing into the next step, otherwise 2.4 under the bar with a
        // blue arrow, unless a loop-back target position was found.
        void EmitStaticDescent()
        {
            double vTop = hasDirectAboveWire ? yTopTt : yTopTt + 0.6;
            double vBot = flowsIntoImmediateNextStep ? yBotTrTt : nodeBarYTt + 2.4;
            primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", tx1, vTop, tx1, vBot, 0.35, "#0f172a"));
            primsTr.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", tx1 - 3.6, nodeBarYTt, tx1 + 3.6, nodeBarYTt, 0.5, "#0f172a"));
            if (inParallelMacroRegion.contents)
            {
                primsTr.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", xMaj, yTopTt, xMaj, yBotTrTt, 0.35, "#0f172a"));
            }

            if (flowsIntoImmediateNextStep)
            {
                primsTr.Add(GrafcetPrimitive.NewGpArrowHead("EQUIP_OUTLINE", tx1, yBotTrTt, 0.0, 1.0, 1.15, "#0f172a"));
            }
            else if (retNodeMatch == null)
            {
                primsTr.Add(GrafcetPrimitive.NewGpArrowHead("SENSOR_TAG", tx1, vBot, 0.0, 1.0, 1.25, "#0369a1"));
            }
        }

        // Every topology without its own case goes through the default branch.
        switch (topology.Tag)
        {
            case GrafcetTransitionTopology.Tags.SimultaneousFork:
            case GrafcetTransitionTopology.Tags.SimultaneousForkJoin:
                EmitFork();
                break;
            case GrafcetTransitionTopology.Tags.SimultaneousJoin:
                EmitJoin();
                break;
            case GrafcetTransitionTopology.Tags.PitTransition:
                EmitPit();
                break;
            case GrafcetTransitionTopology.Tags.SourceTransition:
                EmitSource();
                break;
            default:
                if (inParMacroPreHeight)
                {
                    EmitMacroAxisPassThrough();
                }
                else
                {
                    EmitStaticDescent();
                }

                break;
        }

        // Each loop-back advances colLoopTrackIdx, so successive returns use different channels;
        // canalIdx cycles 0, 1, 2. With parallel macro steps present, legs alternate between ft +
        // 0.9 and ft + 1.65. Otherwise they take ft + 1.15, ft + 2.07 and ft + 2.99.
        if (tr.IsLoopBack)
        {
            colLoopTrackIdx.contents = colLoopTrackIdx.contents + 1;
            int canalIdx = (colLoopTrackIdx.contents - 1) % 3;
            double legX = parallelMacroStepToGoing.Count > 0
                ? ft + 0.9 + (canalIdx % 2) * 0.75
                : ft + 1.15 + canalIdx * 0.92;
            // The return leaves 0.6 above the bottom when the descent reaches it, otherwise at the
            // descent's end 2.4 under the bar.
            double exitY = flowsIntoImmediateNextStep ? yBotTrTt - 0.6 : nodeBarYTt + 2.4;
            // With a known target position, the return runs to the channel, rises to 1.3 above the
            // target top (never above canvasY0 + 1.2), then runs right to the target X and ends in
            // an arrow and a dot.
            if (retNodeMatch != null)
            {
                double retTop = retNodeMatch.Value.Item3;
                double retThrY = retNodeMatch.Value.Item2;
                double suraY = Math.Max(canvasY0 + 1.2, retTop - 1.3);
                primsTr.Add(GrafcetPrimitive.NewGpLine("SENSOR_TAG", tx1, exitY, legX, exitY, 0.4, "#0284c7"));
                primsTr.Add(GrafcetPrimitive.NewGpLine("SENSOR_TAG", legX, exitY, legX, suraY, 0.4, "#0284c7"));
                // A mid arrow is drawn only on rises of at least 16. Example: exitY 100 and suraY
                // 60 place it at 79.2.
                if (exitY - suraY >= 16.0)
                {
                    double midYuce = (exitY + suraY) / 2.0 - 0.8;
                    primsTr.Add(GrafcetPrimitive.NewGpArrowHead("SENSOR_TAG", legX, midYuce, 0.0, -1.0, 1.25, "#0284c7"));
                }

                primsTr.Add(GrafcetPrimitive.NewGpLine("SENSOR_TAG", legX, suraY, retThrY - 0.25, suraY, 0.4, "#0284c7"));
                primsTr.Add(GrafcetPrimitive.NewGpArrowHead("SENSOR_TAG", retThrY - 0.15, suraY, 1.0, 0.0, 1.2, "#0284c7"));
                primsTr.Add(GrafcetPrimitive.NewGpJunctionDot("SENSOR_TAG", retThrY, suraY, 0.48, "#0284c7"));
                // Lifts the group's top to cover the return's horizontal run.
                ret = Math.Min(yTopTt, suraY - 0.8);
            }
            else
            {
                // Without a target position, the return is a stub up the channel to 0.8 below this
                // transition's top, ending in an arrow head.
                primsTr.Add(GrafcetPrimitive.NewGpLine("SENSOR_TAG", tx1, exitY, legX, exitY, 0.35, "#0284c7"));
                primsTr.Add(GrafcetPrimitive.NewGpLine("SENSOR_TAG", legX, exitY, legX, yTopTt + 0.8, 0.35, "#0284c7"));
                primsTr.Add(GrafcetPrimitive.NewGpArrowHead("SENSOR_TAG", legX, yTopTt + 0.8, 0.0, -1.0, 1.3, "#0284c7"));
            }
        }

        string bitPill = string.Concat("(", tr.Id, ")");
        double pitNoteW = Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.8, bitPill);
        // The id label sits left of the axis, starting no closer than 3.2 inside the column, or
        // right of the macro axis for pass-through transitions.
        double pitCbX = inParMacroPreHeight ? xMaj + 3.6 : Math.Max(ft + 3.2, tx1 - 4.3 - pitNoteW);
        double pitLeaderY = nodeBarYTt + 0.65;
        primsTr.Add(GrafcetPrimitive.NewGPrimText("TITLE_TEXT", pitCbX, pitLeaderY, pitNoteW + 1.2, 1.8, bitPill, "#475569", "start", false, new GrafcetRectMm(pitCbX, nodeBarYTt - 1.4, pitNoteW + 0.4, 2.2)));

        // A single-line join text is aligned with its bar; all other text starts 0.9 below the
        // top.
        double rectYCandidate = topology.Equals(GrafcetTransitionTopology.SimultaneousJoin) && macroLinesShow.Length == 1 ? nodeBarYTt - 1.15 : yTopTt + 0.9;
        var rMacroRect = new GrafcetRectMm(rightTextXb, rectYCandidate, textMaxW, macroLinesShow.Length * lineSp + 0.4);
        primsTr.Add(GrafcetPrimitive.NewGpMultilineText("SENSOR_TAG", rightTextXb, rectYCandidate, textMaxW, lineSp, fontMm, macroLinesShow, string.Join("\n", macroLinesShow), "#0f172a", rMacroRect));

        // Metadata attributes stored with the group; the edge and work uids are added only when
        // present.
        var attrs = new List<Tuple<string, string>>
        {
            new Tuple<string, string>("data-transition-id", tr.Id),
            new Tuple<string, string>("data-chart-id", chart.chartIdValue),
            new Tuple<string, string>("data-topology", tr.Topology.Code),
            new Tuple<string, string>("data-display-receptivity", recDisp)
        };
        if (tr.EdgeUid != null)
        {
            attrs.Add(new Tuple<string, string>("data-edge-uid", tr.EdgeUid.Value));
        }

        if (tr.WorkUid != null)
        {
            attrs.Add(new Tuple<string, string>("data-work-uid", tr.WorkUid.Value));
        }

        FSharpList<Tuple<string, string>> kinGroups = ListModule.OfSeq(attrs);

        // The current sheet entry is read after any continuation, so the group lands on the sheet
        // active now; its id joins the chart and transition ids with an underscore.
        var curSheetEntry = draftSheets[curSheetIdx.contents];
        var transPlacedList = curSheetEntry.Item3;
        string transGroupId = $"{chart.chartIdValue}_{tr.Id}";
        // The detail rectangle spans from ret to the bottom, inset 1.2 from the column's left
        // edge.
        var detailTr = new GrafcetRectMm(ft + 1.2, ret, colWidthMm - 2.0, yBotTrTt - ret);
        transPlacedList.Add(new GrafcetPlacedGroup(transGroupId, "grafcet-transition", kinGroups, detailTr, SeqModule.ToList(primsTr)));
        // Leaves curY at this transition's bottom for the next element in the column.
        curY.contents = yBotTrTt;
    }
}
