/*
 * Lays out GRAFCET transitions and groups chart steps into per-unit sets for sheet rendering, with
 * small text and list helpers. AddTransitionGraphic reads and advances the cursor refs (sheet
 * index, column, Y) shared across placement calls. It draws one transition as primitives and
 * appends them as a placed group to the current draft sheet. PlanChartGroups builds (unit name,
 * rows) groups, either by splitting step labels for manual jog or one group per chart otherwise,
 * and passes them to RenderUnitGroupSheets. The truncation helpers shorten text with an ellipsis
 * to fit a measured width, and the list helpers do an ordinal linear search over an F# string
 * list.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetLayoutEngine {
  /// <summary>
  /// Draws one transition at the shared cursor (curSheetIdx, curCol, curY), breaking to a continued
  /// column first if the text block would not fit, then advances curY past the block.
  /// </summary>
  internal static void AddTransitionGraphic(string lang, double canvasX0, double canvasX1, double headerY0, double canvasY0, double canvasY1, double canvasW, List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets, List<Tuple<string, string, string, int, double, double, int, Tuple<double, double>>> pendingContinuations, GrafcetPartialChart chart, FSharpOption<Tuple<string, string, string, int>> packInfoOpt, int colsForThisChart, double colWidthMm, string baseSubTitle, Dictionary<string, string> parallelMacroStepToGoing, double xMacroAxisOffset, double xAxisOffset, FSharpRef<int> pairCounter, FSharpRef<int> segFrameCounter, FSharpRef<int> curSheetIdx, FSharpRef<int> curCol, FSharpRef<double> curY, FSharpRef<string> activeSheetTitle, FSharpRef<string> activeGovNote, FSharpRef<FSharpOption<Tuple<int, int, double, string, int, int>>> segFrameStateOpt, FSharpRef<bool> hasRenderedInChart, FSharpRef<int> colLoopTrackIdx, FSharpRef<bool> inParallelMacroRegion, FSharpRef<string> subHdrFill, FSharpRef<string> subHdrStroke, FSharpRef<string> subBadge, GrafcetTransition tr) {
    double pathBaseX = columnX(canvasX0, colWidthMm, curCol, null);
    double xSensorVerticalMm = pathBaseX + xAxisOffset;
    double sensorStackLeft =  xSensorVerticalMm + 6.8;
    double receptivityTextLeft = sensorStackLeft + 3.8;
    // Text width is the column width minus the sensor and text offsets and a 2 mm margin, floored
    // at 24; e.g. colWidthMm 60 and xAxisOffset 10 give 60 - 20.6 - 2 = 37.4.
    double receptivityTextWidth = Math.Max(24.0, colWidthMm - (receptivityTextLeft - pathBaseX) - 2.0);
    string receptivityText = GrafcetDisplayNotation.formatReceptivityForView(chart, tr);
    string pitHint;
    GrafcetTransitionTopology topology = tr.topologyValue;
    GrafcetTransitionTopology equalityValue = GrafcetTransitionTopology.PitTransition;
    string pitHintText;
    // An F# list with a null TailOrNull is empty, so no target-step hint is shown for pit
    // transitions or transitions without target steps.
    if (topology.Equals(equalityValue, LanguagePrimitives.GenericEqualityComparer) || tr.toStepsValue.TailOrNull == null) {
    pitHintText = "";
    } else {
    // Joins the target step ids, e.g. steps 3 and 4 give "  → Step 3, 4".
    pitHintText = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("  → Step %s")).Invoke(StringModule.Concat(", ", tr.toStepsValue));
    }
    pitHint = pitHintText;
    string transLabel;
    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> labelFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>("(%s) %s%s"));
    transLabel = FSharpFunc<string, string>.InvokeFast<string, string>(new StringCurriedThreeWrapper(labelFormat), tr.transitionIdValue, receptivityText, pitHint);
    FSharpList<string> wrappedTrans = wrapTextNoTruncate(1.85, receptivityTextWidth, transLabel);
    FSharpList<string> transNoteLines = ListModule.Collect<string, string>(new QuotedTextWrapper175(receptivityTextWidth), GrafcetDisplayNotation.transNotesForViewWithLang(lang, tr));
    // Wrapped label lines come before note lines, so when more than six lines exist the notes are
    // the ones dropped.
    FSharpList<string> trLines = ListModule.Truncate(6, Operators.op_Append<string>(wrappedTrans, transNoteLines));
    // Each line takes 2.25 mm plus 1.8 mm padding, with a 6.2 mm minimum; e.g. 3 lines give 8.55
    // mm and 1 line gives 6.2 mm.
    double trBlockH = Math.Max(6.2, trLines.Length * 2.25 + 1.8);
    // Keeps a 5.2 mm margin above the canvas bottom; the continuation call receives the cursor
    // refs and may move curCol, curY and curSheetIdx.
    if (curY.contents + trBlockH > canvasY1 - 5.2) {
    PlaceContinuedColumn(lang, canvasX0, canvasX1, headerY0, canvasY0, canvasY1, canvasW, draftSheets, pendingContinuations, chart, packInfoOpt, colsForThisChart, colWidthMm, baseSubTitle, pairCounter, segFrameCounter, curSheetIdx, curCol, curY, activeSheetTitle, activeGovNote, segFrameStateOpt, hasRenderedInChart, colLoopTrackIdx, subHdrFill, subHdrStroke, subBadge, null);
    }
    // Column X is recomputed because the continuation above may have changed curCol; the earlier
    // value only sized the text width.
    double pitPathMm = columnX(canvasX0, colWidthMm, curCol, null);
    double pitX = pitPathMm + xAxisOffset;
    double xManualMacroVerticalMm = pitPathMm + xMacroAxisOffset;
    // Uses the macro axis only inside a parallel macro region, when source steps exist and every
    // source step passes the MacroStepGoingKeyTest check.
    bool JogManual = (inParallelMacroRegion.contents && tr.fromStepsValue.TailOrNull != null) && ListModule.ForAll<string>(new MacroStepGoingKeyTest(parallelMacroStepToGoing), tr.fromStepsValue);
    double macroPitGuideX = JogManual ? xManualMacroVerticalMm : pitX;
    double sensorStackLeftM = JogManual ? (xManualMacroVerticalMm + 5.2) : (pitX + 6.8);
    double receptivityTextLeftM = JogManual ? (pitX + 5.4) : (sensorStackLeftM + 3.8);
    double junctionGap = JogManual ? 2.2 : 2.6;
    // The text rectangle uses 0.4 mm padding, unlike the 1.8 mm and 6.2 mm floor of the outline
    // height.
    double pitTrBlockH = trLines.Length * 2.25 + 0.4;
    // Junction dot sits 1.3 mm below the cursor and the transition bar 3.2 mm below it, both
    // relative to the possibly reset curY.
    double junctionAbsY = curY.contents + 1.3;
    double junctionMergeAbsY = curY.contents + 3.2;
    double outlineAbsBottom = curY.contents + trBlockH;
    List<GrafcetPrimitive> primRevInvariant = new List<GrafcetPrimitive>();
    // Vertical path line covering the full block height on the sequence axis.
    primRevInvariant.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", pitX, curY.contents, pitX, outlineAbsBottom, 0.35, "#0f172a"));
    if (inParallelMacroRegion.contents) {
    // Inside a parallel macro region a second vertical line is drawn on the macro axis.
    primRevInvariant.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", xManualMacroVerticalMm, curY.contents, xManualMacroVerticalMm, outlineAbsBottom, 0.35, "#0f172a"));
    }
    primRevInvariant.Add(GrafcetPrimitive.NewGpJunctionDot("FRAME_ISO7200", macroPitGuideX, junctionAbsY, 0.5, "#0f172a"));
    primRevInvariant.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", macroPitGuideX, junctionAbsY, sensorStackLeftM, junctionAbsY, 0.35, "#475569"));
    primRevInvariant.Add(GrafcetPrimitive.NewGpLine("EQUIP_OUTLINE", sensorStackLeftM, junctionAbsY, sensorStackLeftM, junctionMergeAbsY + 1.7, 0.35, "#475569"));
    // The bar spans twice junctionGap, so 4.4 mm on the macro axis and 5.2 mm otherwise, centred
    // on the sensor stack line.
    primRevInvariant.Add(GrafcetPrimitive.NewGpLine("FRAME_ISO7200", sensorStackLeftM - junctionGap, junctionMergeAbsY, sensorStackLeftM + junctionGap, junctionMergeAbsY, 0.45, "#334155"));
    topology = tr.topologyValue;
    equalityValue = GrafcetTransitionTopology.PitTransition;
    // Same test as the pit hint, so the downward arrowhead appears exactly when the "→ Step" text
    // does.
    if (!topology.Equals(equalityValue, LanguagePrimitives.GenericEqualityComparer) && tr.toStepsValue.TailOrNull != null) {
    primRevInvariant.Add(GrafcetPrimitive.NewGpArrowHead("SENSOR_TAG", sensorStackLeftM, junctionMergeAbsY + 1.9, 0.0, 1.0, 1.2, "#0369a1"));
    }
    GrafcetRectMm trBlockRect = new GrafcetRectMm(receptivityTextLeftM, curY.contents + 0.7, receptivityTextWidth, pitTrBlockH);
    primRevInvariant.Add(GrafcetPrimitive.NewGpMultilineText("SENSOR_TAG", receptivityTextLeftM, curY.contents + 0.7, receptivityTextWidth, 2.25, 1.85, trLines, StringModule.Concat("\n", trLines), "#334155", trBlockRect));
    FSharpList<Tuple<string, string>> pitAttrs;
    // Optional edge and work uids become attributes only when present.
    ListCollector<Tuple<string, string>> tupleList = default;
    tupleList.Add(new Tuple<string, string>("data-transition-id", tr.transitionIdValue));
    tupleList.Add(new Tuple<string, string>("data-chart-id", chart.chartIdValue));
    tupleList.Add(new Tuple<string, string>("data-topology", tr.topologyValue.Code));
    tupleList.Add(new Tuple<string, string>("data-display-receptivity", receptivityText));
    FSharpOption<string> elemOpt = tr.edgeUidOptValue;
    if (elemOpt is not null) {
      var uidValue = elemOpt.Value;
      tupleList.Add(new Tuple<string, string>("data-edge-uid", uidValue));
    }
    elemOpt = tr.workUidOptValue;
    if (elemOpt is not null) {
      var uidValue = elemOpt.Value;
      tupleList.Add(new Tuple<string, string>("data-work-uid", uidValue));
    }
    pitAttrs = tupleList.Close();
    // The sheet is read after any continuation, so the group lands on the sheet curSheetIdx now
    // points to.
    Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>> sheet = draftSheets[curSheetIdx.contents];
    List<GrafcetPlacedGroup> sheetPlaces = sheet.Item3;
    List<GrafcetPlacedGroup> pitPlacesSink = sheetPlaces;
    FSharpFunc<string, FSharpFunc<string, string>> qxPitRevKey = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s_%s"));
    // Group id is "<chartId>_<transitionId>"; its rectangle starts 1.8 mm into the column and is
    // 2.6 mm narrower than it.
    pitPlacesSink.Add(new GrafcetPlacedGroup(FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(qxPitRevKey), chart.chartIdValue, tr.transitionIdValue), "grafcet-transition", pitAttrs, new GrafcetRectMm(pitPathMm + 1.8, curY.contents, colWidthMm - 2.6, trBlockH), SeqModule.ToList<GrafcetPrimitive>(primRevInvariant)));
    // Moves the cursor to the block bottom so the next element starts directly beneath.
    curY.contents = outlineAbsBottom;
  }

  /// <summary>
  /// Walks the list cell by cell and returns true on the first ordinal match; an empty list gives
  /// false.
  /// </summary>
  internal static bool ListContainsValue<a>(string value, a e, FSharpList<string> xs1) {
    while (true) {
    if (xs1.TailOrNull == null) {
    return false;
    }
    FSharpList<string> cell = xs1;
    FSharpList<string> rest = cell.TailOrNull;
    string head = cell.HeadOrDefault;
    if (string.Equals(value, head)) {
    return true;
    }
    xs1 = rest;
    }
  }

  /// <summary>
  /// Groups each chart's steps by the label prefix before the last '_' or '.', appending one entry
  /// per prefix in first-seen order.
  /// </summary>
  internal static void GroupStepsByUnit(FSharpList<GrafcetPartialChart> charts, List<Tuple<string, FSharpList<Tuple<GrafcetPartialChart, GrafcetStep, string>>>> unitGroups, Unit unitVar) {
    FSharpList<GrafcetPartialChart> chartList = charts;
    FSharpList<GrafcetPartialChart> chartRest = chartList.TailOrNull;
    // The loop runs while the current cell is non-empty, i.e. once per chart.
    while (chartRest != null) {
    GrafcetPartialChart chart = chartList.HeadOrDefault;
    // A fresh dictionary per chart means the same prefix in two charts yields two separate groups.
    Dictionary<string, List<Tuple<GrafcetPartialChart, GrafcetStep, string>>> dict = new Dictionary<string, List<Tuple<GrafcetPartialChart, GrafcetStep, string>>>(StringComparer.Ordinal);
    List<string> order = new List<string>();
    FSharpList<GrafcetStep> stepRest = chart.stepsValue;
    foreach (GrafcetStep step in stepRest) {
    string rawName = step.displayLabel.StartsWith("M_", StringComparison.Ordinal) ? step.displayLabel.Substring(2) : step.displayLabel;
    int lastUScore = rawName.LastIndexOf('_');
    int lastDot = rawName.LastIndexOf('.');
    // The later separator wins; e.g. "M_Press_Open" becomes "Press_Open" and splits into key
    // "Press" and suffix "Open", and "Conveyor.Start" splits at the dot.
    int splitPos = lastUScore > lastDot ? lastUScore : lastDot;
    string unitGroupKey = null;
    string unitMethodSuffix = null;
    // With no separator, one at position 0 or one at the end (e.g. "Idle" or "Feed_"), the whole
    // name is both key and suffix.
    if (splitPos > 0 && splitPos < rawName.Length - 1) {
    unitGroupKey = rawName.Substring(0, splitPos);
    unitMethodSuffix = rawName.Substring(splitPos + 1);
    } else {
    unitGroupKey = rawName;
    unitMethodSuffix = rawName;
    }
    if (!dict.ContainsKey(unitGroupKey)) {
    dict[unitGroupKey] = new List<Tuple<GrafcetPartialChart, GrafcetStep, string>>();
    // The order list keeps groups in the order their prefixes first appear, since the dictionary
    // itself is not used for ordering.
    order.Add(unitGroupKey);
    }
    dict[unitGroupKey].Add(new Tuple<GrafcetPartialChart, GrafcetStep, string>(chart, step, unitMethodSuffix));
    }
    foreach (string key in order) {
    unitGroups.Add(new Tuple<string, FSharpList<Tuple<GrafcetPartialChart, GrafcetStep, string>>>(key, SeqModule.ToList(dict[key])));
    }
    chartList = chartRest;
    chartRest = chartList.TailOrNull;
    }
  }

  /// <summary>
  /// Returns "" for null or empty text, the text itself if it fits, else the longest prefix plus
  /// "…" that fits, shortening no further than three characters.
  /// </summary>
  internal static string TruncateToWidth(double fontSz, double maxW, string txt) {
    if (string.IsNullOrEmpty(txt)) {
    return "";
    }
    if (Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSz, txt) <= maxW) {
    return txt;
    }
    int n = txt.Length - 1;
    // Removes one character per pass while the prefix is longer than 3 and still too wide, so the
    // result can exceed maxW when even three characters plus "…" do not fit.
    while (n > 3 ? Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSz, txt.Substring(0, n) + "…") > maxW : false) {
    n = n - 1;
    }
    // Math.Max guards a one-character input, where n starts at 0; e.g. "X" too wide returns "X…".
    return txt.Substring(0, Math.Max(1, n)) + "…";
  }

  /// <summary>
  /// Same ordinal linear search as ListContainsValue: true on the first equal element, false on an
  /// empty list.
  /// </summary>
  internal static bool ListHasEntry<a>(string value, a e, FSharpList<string> xs1) {
    while (true) {
    if (xs1.TailOrNull == null) {
    return false;
    }
    FSharpList<string> cell = xs1;
    FSharpList<string> rest = cell.TailOrNull;
    string head = cell.HeadOrDefault;
    if (string.Equals(value, head)) {
    return true;
    }
    xs1 = rest;
    }
  }

  /// <summary>
  /// Same ordinal linear search as ListContainsValue: true on the first equal element, false on an
  /// empty list.
  /// </summary>
  internal static bool ListHasMatch<a>(string value, a e, FSharpList<string> xs1) {
    while (true) {
    if (xs1.TailOrNull == null) {
    return false;
    }
    FSharpList<string> cell = xs1;
    FSharpList<string> rest = cell.TailOrNull;
    string head = cell.HeadOrDefault;
    if (string.Equals(value, head)) {
    return true;
    }
    xs1 = rest;
    }
  }

  /// <summary>
  /// Builds unit groups from the charts and renders their sheets; an empty chart list produces
  /// nothing.
  /// </summary>
  internal static void PlanChartGroups(string paperCode, string lang, double canvasX0, double canvasX1, double headerY0, double canvasY0, double canvasY1, double canvasW, List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets, Dictionary<string, Tuple<int, double, double>> stepAnchorById, bool isManualJog, FSharpList<GrafcetPartialChart> charts) {
    if (charts.TailOrNull != null) {
    List<Tuple<string, FSharpList<Tuple<GrafcetPartialChart, GrafcetStep, string>>>> unitGroups = new List<Tuple<string, FSharpList<Tuple<GrafcetPartialChart, GrafcetStep, string>>>>();
    // Manual jog groups by label prefix across each chart; otherwise each chart becomes one group.
    if (isManualJog) {
    GrafcetLayoutEngine.GroupStepsByUnit(charts, unitGroups, null);
    } else {
    FSharpList<GrafcetPartialChart> curChartList = charts;
    FSharpList<GrafcetPartialChart> chartRest = curChartList.TailOrNull;
    while (chartRest != null) {
    GrafcetPartialChart chart = curChartList.HeadOrDefault;
    // The group name is the system name when present, else the chart id.
    string displayUnit = Operators.DefaultArg<string>(chart.systemNameOptValue, chart.chartIdValue);
    FSharpList<GrafcetStep> validSteps = ListModule.Filter<GrafcetStep>(new StepOutsideChartFilter(chart), chart.stepsValue);
    // If the filter leaves no steps, all of the chart's steps are used instead.
    FSharpList<GrafcetStep> stepsToProcess = validSteps.TailOrNull is null ? chart.stepsValue : validSteps;
    FSharpList<Tuple<GrafcetPartialChart, GrafcetStep, string>> rows = ListModule.Map<GrafcetStep, Tuple<GrafcetPartialChart, GrafcetStep, string>>(new StepLocalNameMapper(chart, displayUnit), stepsToProcess);
    // Only a chart with no steps at all yields no rows and is skipped.
    if (rows.TailOrNull is null) {
    curChartList = chartRest;
    chartRest = curChartList.TailOrNull;
    continue;
    }
    unitGroups.Add(new Tuple<string, FSharpList<Tuple<GrafcetPartialChart, GrafcetStep, string>>>(displayUnit, rows));
    curChartList = chartRest;
    chartRest = curChartList.TailOrNull;
    }
    }
    // Sheets are rendered only if at least one group was built.
    if (unitGroups.Count > 0) {
    GrafcetLayoutEngine.RenderUnitGroupSheets(paperCode, lang, canvasX0, canvasX1, headerY0, canvasY0, canvasY1, canvasW, draftSheets, stepAnchorById, isManualJog, unitGroups, null);
    }
    }
  }

  /// <summary>
  /// Same width-fitting truncation as TruncateToWidth, except null or empty text becomes "-".
  /// </summary>
  internal static string TruncateOrDash(double fontSz, double maxW, string txt) {
    if (string.IsNullOrEmpty(txt)) {
    return "-";
    }
    if (Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSz, txt) <= maxW) {
    return txt;
    }
    int n = txt.Length - 1;
    while (n > 3 ? Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSz, txt.Substring(0, n) + "…") > maxW : false) {
    n = n - 1;
    }
    return txt.Substring(0, Math.Max(1, n)) + "…";
  }
}
