/*
 * Lays out macrostep expansion panels for a GRAFCET drawing onto draft sheets, and supplies two
 * helpers that shorten labels to a measured width. LayoutMacroExpansions opens a banner sheet
 * titled in the requested language. It then places one fixed-height panel per partial chart in a
 * column grid whose column count depends on the paper code, and opens a continuation banner sheet
 * when no column has room left. Each panel draws entry, body and exit boxes joined by links and
 * crossbars, with side texts taken from the chart's steps and last transition, and is appended as
 * a placed group to the current sheet. Column fill heights live in one array that is reset on each
 * new sheet, and all text widths come from Iso5457Sheet.estimateTextWidthMm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetLayoutEngine
    {
        /// <summary>
        /// macroChartsToRender must be non-empty, because its Head is read to open the first banner
        /// before the loop, and F# list Head throws on an empty list. Groups are appended to Item3
        /// of the draftSheets entry whose index openBannerSheet returns.
        /// </summary>
        internal static void LayoutMacroExpansions(
            string paperCode,
            string lang,
            double canvasX0,
            double canvasX1,
            double headerY0,
            double canvasY0,
            double canvasY1,
            double canvasW,
            List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets,
            FSharpList<GrafcetPartialChart> macroChartsToRender,
            Unit unitVar)
        {
            // A4 gives 2 columns and A1 gives 4. Any other code, including null, gives 3.
            int macroCols = string.Equals(paperCode, "A4") ? 2 :
                            (string.Equals(paperCode, "A1") ? 4 : 3);
            // Splits the canvas width into equal panels separated by 5 mm gutters. Example:
            // canvasW 400 with 3 columns gives (400 − 2·5)/3 = 130 mm per panel.
            double macroBlockW = (canvasW - (macroCols - 1) * 5.0) / macroCols;
            
            string expansionTitle;
            // Only the exact codes ko, de and ja are matched. Any other value falls through to
            // English.
            if (string.Equals(lang, "ko")) {
                expansionTitle = "매크로 Step 상세 전개도 (IEC 60848 §4.4 E_m .. S_m)";
            } else if (string.Equals(lang, "de")) {
                expansionTitle = "Makroschritt-Expansionen (IEC 60848 §4.4 E_m .. S_m)";
            } else if (string.Equals(lang, "ja")) {
                expansionTitle = "マクロステップ展開図 (IEC 60848 §4.4 E_m .. S_m)";
            } else {
                expansionTitle = "Macrostep Expansions (IEC 60848 §4.4 E_m .. S_m)";
            }

            // The same gate text goes on the first banner and on every continuation banner.
            const string gateText = "Gate: X40 · NOT(X50+X99+ESTOP) · IEC 60848 Macro Expansion";
            int sheetIdx = openBannerSheet(canvasX0, canvasX1, headerY0, canvasW, draftSheets, macroChartsToRender.Head.chartIdValue, expansionTitle, gateText);

            // Each entry holds the next free top Y of one column. Every column starts 1.6 mm below
            // canvasY0.
            double[] colYs = Microsoft.FSharp.Collections.ArrayModule.Create<double>(macroCols, canvasY0 + 1.6);
            int currentCol = 0;
            int macroCount = 0;

            // Walks the F# list node by node. The empty terminator is the only node whose
            // TailOrNull is null, so the body runs once per chart.
            for (FSharpList<GrafcetPartialChart> current = macroChartsToRender; current.TailOrNull != null; current = current.TailOrNull) {
                GrafcetPartialChart m = current.HeadOrDefault;
                int selectedCol = -1;
                // Probing starts at currentCol and wraps, so the first column in round-robin order
                // that fits wins. A panel fits when its 31 mm height ends at or above canvasY1 −
                // 1.5.
                for (int j = 0; j <= macroCols - 1; j++) {
                    int probeCol = (currentCol + j) % macroCols;
                    if (selectedCol < 0 && colYs[probeCol] + 31.0 <= canvasY1 - 1.5) {
                        selectedCol = probeCol;
                    }
                }
                // No column has room, so a continuation sheet with a localized "(cont.)" suffix is
                // opened. All columns are reset to the top and the panel goes in column 0.
                if (selectedCol < 0) {
                    string title;
                    if (string.Equals(lang, "ko"))
                        title = $"{expansionTitle} (계속)";
                    else if (string.Equals(lang, "de"))
                        title = $"{expansionTitle} (Forts.)";
                    else if (string.Equals(lang, "ja"))
                        title = $"{expansionTitle} (続き)";
                    else
                        title = $"{expansionTitle} (cont.)";
                    
                    sheetIdx = openBannerSheet(canvasX0, canvasX1, headerY0, canvasW, draftSheets, m.chartIdValue, title, gateText);
                    for (int k = 0; k <= macroCols - 1; k++) {
                        colYs[k] = canvasY0 + 1.6;
                    }
                    selectedCol = 0;
                }

                // The next panel starts probing one column to the right. Panels therefore fill
                // rows left to right rather than filling one column first.
                currentCol = (selectedCol + 1) % macroCols;
                double curX = canvasX0 + selectedCol * (macroBlockW + 5.0);
                double curY = colYs[selectedCol];
                // Each panel consumes its 31 mm height plus a 3.6 mm gap. Example: with canvasY0
                // 20 and canvasY1 200, the tops are 21.6, 56.2, 90.8, 125.4 and 160.0. The next
                // top, 194.6, fails because 225.6 > 198.5, so five panels fit per column.
                colYs[selectedCol] = curY + 31.0 + 3.6;
                // The count runs across all sheets and feeds the group id, so ids stay distinct
                // even if a chart id repeats.
                macroCount++;

                ensureChartOnSheet(draftSheets, sheetIdx, m.chartIdValue);

                // A compiled F# None is null, so the null checks below mean that no step matched
                // that predicate.
                FSharpOption<GrafcetStep> entryStep = ListModule.TryFind<GrafcetStep>(MacroEntryStepPredicate.Instance, m.stepsValue);
                FSharpOption<GrafcetStep> exitStep = ListModule.TryFind<GrafcetStep>(MacroExitStepPredicate.Instance, m.stepsValue);
                FSharpOption<GrafcetStep> bodyStep = ListModule.TryFind<GrafcetStep>(NonMacroStepPredicate.Instance, m.stepsValue);
                
                // Missing steps fall back to the placeholder labels E, S and B.
                string entryStepId = entryStep == null ? "E" : entryStep.Value.stepId;
                string exitStepId = exitStep == null ? "S" : exitStep.Value.stepId;
                string bodyStepId = bodyStep == null ? "B" : bodyStep.Value.stepId;

                // A body step with a non-empty action list shows its formatted actions joined by
                // commas. With no actions it shows its display label. With no body step at all,
                // the chart title is used.
                string bodyActionsText = bodyStep != null
                    ? (bodyStep.Value.actions.TailOrNull != null
                        ? string.Join(", ", ListModule.Map<GrafcetAction, string>(ActionDisplayTextFormatter.Instance, bodyStep.Value.actions))
                        : bodyStep.Value.displayLabel)
                    : m.titleValue;

                // Only the chart's last transition supplies the completion condition. A chart with
                // no transitions shows "= 1".
                FSharpOption<GrafcetTransition> lastTransition = ListModule.TryLast<GrafcetTransition>(m.transitionsValue);
                string condText = lastTransition == null
                    ? "= 1"
                    : new ReceptivityFormatter(m).Invoke(lastTransition.Value);

                // The 31 mm panel rect is also the bounds of the placed group. The header band
                // covers its top 5.4 mm.
                GrafcetRectMm rect = new GrafcetRectMm(curX, curY, macroBlockW, 31.0);
                GrafcetRectMm headerRect = new GrafcetRectMm(curX, curY, macroBlockW, 5.4);

                string headerTitle;
                double tHw = 1.85;
                const double headerPad = 1.7;
                // The header text may use the panel width minus 1.7 mm padding on each side.
                double tHmw = macroBlockW - headerPad * 2.0;
                string headerTitleAlt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("■ %s · %s")).Invoke(m.chartIdValue).Invoke(m.titleValue);
                headerTitle = TruncateOrDash(tHw, tHmw, headerTitleAlt);
                // Caps the estimated width so the text bounding rect never exceeds the header's
                // usable width.
                double headerW = Math.Min(tHmw, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(tHw, headerTitle));

                // Three 10.6 mm wide boxes are stacked at offsets 6.8, 15.2 and 24.0. The output
                // box ends at 29.2 mm, inside the 31 mm panel.
                GrafcetRectMm inputGuard = new GrafcetRectMm(curX + 2.0, curY + 6.8, 10.6, 5.2);
                GrafcetRectMm macroBox = new GrafcetRectMm(curX + 2.0, curY + 15.2, 10.6, 5.6);
                GrafcetRectMm outputGuard = new GrafcetRectMm(curX + 2.0, curY + 24.0, 10.6, 5.2);

                // This is the shared vertical centre line of all three boxes, at curX + 7.3.
                double cx = inputGuard.X + 10.6 * 0.5;
                double xText = curX + 15.0;
                // 16.6 is the 15 mm text offset plus a 1.6 mm right margin. The 20 mm floor keeps
                // the text area at least that wide even when the panel is narrower than 36.6 mm,
                // and then the text area reaches beyond the panel's right edge.
                double textMaxW = Math.Max(20.0, macroBlockW - 16.6);

                double tInfoHw = 1.72;
                double tInfoWm = textMaxW;
                string infoWizard;
                if (string.Equals(lang, "ko"))
                    infoWizard = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("진입 Entry (%s) → = 1")).Invoke(entryStepId);
                else if (string.Equals(lang, "de"))
                    infoWizard = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("Eintritt (%s) → = 1")).Invoke(entryStepId);
                else if (string.Equals(lang, "ja"))
                    infoWizard = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("進入 Entry (%s) → = 1")).Invoke(entryStepId);
                else
                    infoWizard = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("Entry (%s) → = 1")).Invoke(entryStepId);
                    
                // Each side text is truncated with the same font height its primitive is drawn
                // with.
                string infoWizardText = TruncateOrDash(tInfoHw, tInfoWm, infoWizard);

                string actText = TruncateOrDash(1.8, textMaxW, bodyActionsText);

                double tInfoHw2 = 1.72;
                double tInfoW = textMaxW;
                string infoWizard2;
                if (string.Equals(lang, "ko"))
                    infoWizard2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("완료 조건: %s → %s")).Invoke(condText).Invoke(exitStepId);
                else if (string.Equals(lang, "de"))
                    infoWizard2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Ende: %s → %s")).Invoke(condText).Invoke(exitStepId);
                else if (string.Equals(lang, "ja"))
                    infoWizard2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("完了条件: %s → %s")).Invoke(condText).Invoke(exitStepId);
                else
                    infoWizard2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Done: %s → %s")).Invoke(condText).Invoke(exitStepId);
                    
                string infoWizardText2 = TruncateOrDash(tInfoHw2, tInfoW, infoWizard2);

                // These capped widths size the bounding rects of the three side texts.
                double tw1 = Math.Min(textMaxW, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.72, infoWizardText));
                double tw2 = Math.Min(textMaxW, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.8, actText));
                double tw3 = Math.Min(textMaxW, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.72, infoWizardText2));

                // Step id widths are not capped, so a long id yields a bounding rect wider than
                // its 10.6 mm box.
                double obsW = Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.85, entryStepId);
                double stW = Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.85, bodyStepId);
                double sgW = Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.85, exitStepId);

                List<GrafcetPrimitive> macroGeom = new List<GrafcetPrimitive>();
                // Order matters for stacking: the panel frame first, then the tinted header over
                // its top band.
                macroGeom.Add(GrafcetPrimitive.NewGpRect("FRAME_ISO7200", rect, 0.3, "#4338ca", FSharpOption<string>.Some("#ffffff")));
                macroGeom.Add(GrafcetPrimitive.NewGpRect("FRAME_ISO7200", headerRect, 0.3, "#4338ca", FSharpOption<string>.Some("#eef2ff")));
                macroGeom.Add(GrafcetPrimitive.NewGPrimText("TITLE_TEXT", curX + 1.5, curY + 3.55, macroBlockW - 3.0, 1.85, headerTitle, "#1e1b4b", "start", true, new GrafcetRectMm(curX + 1.5, curY + 0.9, headerW, 2.7)));

                macroGeom.Add(GrafcetPrimitive.NewGpRect("FRAME_ISO7200", inputGuard, 0.42, "#166534", FSharpOption<string>.Some("#f0fdf4")));
                macroGeom.Add(GrafcetPrimitive.NewGPrimText("TITLE_TEXT", cx, inputGuard.Y + 3.35, 9.6, 1.85, entryStepId, "#14532d", "middle", true, new GrafcetRectMm(cx - obsW * 0.5, inputGuard.Y + 1.0, obsW, 2.3)));

                // Links the bottom of the entry box to the top of the body box. The next line adds
                // a 5.2 mm crossbar 1.5 mm below the entry box.
                macroGeom.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", cx, inputGuard.Y + 5.2, cx, macroBox.Y, 0.35, "#0f172a"));
                macroGeom.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", cx - 2.6, inputGuard.Y + 5.2 + 1.5, cx + 2.6, inputGuard.Y + 5.2 + 1.5, 0.45, "#0f172a"));

                macroGeom.Add(GrafcetPrimitive.NewGpMacroRect("FRAME_ISO7200", macroBox, 0.45, "#312e81", FSharpOption<string>.Some("#f5f3ff")));
                macroGeom.Add(GrafcetPrimitive.NewGPrimText("TITLE_TEXT", cx, macroBox.Y + 3.55, 9.6, 1.85, bodyStepId, "#1e1b4b", "middle", true, new GrafcetRectMm(cx - stW * 0.5, macroBox.Y + 1.1, stW, 2.3)));
                // A leader runs from the body box's right edge to 0.8 mm short of the text column,
                // at the box's mid-height.
                macroGeom.Add(GrafcetPrimitive.NewGpLine("ACTUATOR_TAG", macroBox.X + 10.6, macroBox.Y + 2.8, xText - 0.8, macroBox.Y + 2.8, 0.3, "#64748b"));

                // The same link and crossbar pattern connects the body box to the exit box, with
                // the bar 1.6 mm below.
                macroGeom.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", cx, macroBox.Y + 5.6, cx, outputGuard.Y, 0.35, "#0f172a"));
                macroGeom.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", cx - 2.6, macroBox.Y + 5.6 + 1.6, cx + 2.6, macroBox.Y + 5.6 + 1.6, 0.45, "#0f172a"));

                macroGeom.Add(GrafcetPrimitive.NewGpRect("FRAME_ISO7200", outputGuard, 0.42, "#166534", FSharpOption<string>.Some("#f0fdf4")));
                macroGeom.Add(GrafcetPrimitive.NewGPrimText("TITLE_TEXT", cx, outputGuard.Y + 3.35, 9.6, 1.85, exitStepId, "#14532d", "middle", true, new GrafcetRectMm(cx - sgW * 0.5, outputGuard.Y + 1.0, sgW, 2.3)));

                // Each side text sits at the height of the box it describes, starting at the
                // shared xText column.
                macroGeom.Add(GrafcetPrimitive.NewGPrimText("DIMENSION", xText, inputGuard.Y + 3.4, tInfoWm, 1.72, infoWizardText, "#475569", "start", false, new GrafcetRectMm(xText, inputGuard.Y + 1.0, tw1, 2.3)));
                macroGeom.Add(GrafcetPrimitive.NewGPrimText("ACTUATOR_TAG", xText, macroBox.Y + 3.5, textMaxW, 1.8, actText, "#0f172a", "start", true, new GrafcetRectMm(xText, macroBox.Y + 1.0, tw2, 2.4)));
                macroGeom.Add(GrafcetPrimitive.NewGPrimText("SENSOR_TAG", xText, outputGuard.Y + 3.4, tInfoW, 1.72, infoWizardText2, "#0369a1", "start", false, new GrafcetRectMm(xText, outputGuard.Y + 1.0, tw3, 2.3)));

                // sheetIdx may have moved to a continuation sheet in this iteration, so the group
                // lands on the sheet that was just laid out.
                var draftSheet = draftSheets[sheetIdx];
                // The id has the form macroexp_<chartId>_<count>, for example macroexp_C1_3. The
                // data attributes carry the chart id, the body step id and the MACRO_EXPANSION
                // kind.
                draftSheet.Item3.Add(new GrafcetPlacedGroup(
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("macroexp_%s_%d")).Invoke(m.chartIdValue).Invoke(macroCount),
                    "grafcet-step",
                    FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("data-chart-id", m.chartIdValue),
                    FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("data-step-id", bodyStepId),
                    FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("data-step-kind", "MACRO_EXPANSION"),
                    FSharpList<Tuple<string, string>>.Empty))),
                    rect,
                    SeqModule.ToList<GrafcetPrimitive>(macroGeom)
                ));
            }
        }

        /// <summary>
        /// Like TruncateTextToWidth, but the loop stops at 3 characters instead of 2.
        /// </summary>
        internal static string TruncateOrDash(double fontSz, double maxW, string txt) {
            // Null or empty input returns "-" rather than an empty string.
            if (string.IsNullOrEmpty(txt)) {
                return "-";
            }
            // Text that already fits is returned unchanged, with no ellipsis.
            if (Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSz, txt) <= maxW) {
                return txt;
            }
            // The search starts one character short and shortens by one character per step. Each
            // step calls the width estimator again.
            int n = txt.Length - 1;
            // The loop stops at the first prefix plus ellipsis that fits, or at 3 characters even
            // if that still overflows. Example: if "ABCDEFGH" never fits, the tries run "ABCDEFG…"
            // down to "ABC…", which is returned.
            while (n > 3 && Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSz, txt.Substring(0, n) + "…") > maxW) {
                n--;
            }
            // Max(1, n) keeps at least one character. For one-character input n is 0, so the whole
            // character is kept and "…" is appended.
            return txt.Substring(0, Math.Max(1, n)) + "…";
        }

        /// <summary>
        /// Uses the same empty, fit and shortening rules as TruncateOrDash. A result that still
        /// overflows can shrink down to a two-character prefix plus "…".
        /// </summary>
        internal static string TruncateTextToWidth(double fontSz, double maxW, string txt) {
            if (string.IsNullOrEmpty(txt)) {
                return "-";
            }
            if (Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSz, txt) <= maxW) {
                return txt;
            }
            int cutIdx = txt.Length - 1;
            while (cutIdx > 2 && Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSz, txt.Substring(0, cutIdx) + "…") > maxW) {
                cutIdx--;
            }
            return txt.Substring(0, Math.Max(1, cutIdx)) + "…";
        }
    }
}
