/*
 * Projects the charts of a GRAFCET semantic model into localized design-spec charts, with labels
 * in Korean, German, Japanese or English. The public entry normalizes the language code and scans
 * the model twice. The first scan indexes finish steps by step id; the second indexes
 * macro-expansion charts by macro name. Both dictionaries are complete before they are handed,
 * with the model, to a closure that chooses and rebuilds each output chart. The remaining helpers
 * compute memoized levels over predecessor graphs, rewrite source-transition conditions, build
 * macro call actions, and relabel a fixed set of operating-mode steps.
 */
namespace Melronor.Export.PlcOpen;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;

public static partial class GrafcetDisplayNotation {
  /// <summary>
  /// Returns the level of step wid in a predecessor graph and memoizes it in topoLevel, which is
  /// mutated in place and shared across calls. forwardPreds must contain wid, or the dictionary
  /// indexer throws.
  /// </summary>
  internal static int ComputeStepLevel(Dictionary<string, HashSet<string>> forwardPreds, Dictionary<string, int> topoLevel, FSharpSet<string> visiting, string wid) {
    // The closure captures the same two dictionaries, so every level it computes lands in the same
    // topoLevel cache.
    FSharpFunc<FSharpSet<string>, FSharpFunc<string, int>> arg10_3 = new GrafcetDisplayNotation.LevelClosure(forwardPreds, topoLevel);
    int v;
    // A cached level is returned at once, so each id is computed at most once per cache.
    if (topoLevel.TryGetValue(wid, out v))
      return v;
    // Reaching an id already on the current path breaks the cycle with level 0. This value is not
    // written to the cache, so the id can still get its own level later.
    if (SetModule.Contains<string>(wid, visiting))
      return 0;
    // The predecessor set is copied to an F# list so it can be mapped; HashSet order does not
    // matter because only the maximum is used.
    FSharpList<string> arg00 = SeqModule.ToList<string>((IEnumerable<string>) forwardPreds[wid]);
    int num;
    // A non-empty list gives one more than the largest predecessor level. For example,
    // predecessors yielding 0 and 2 give 3. With no predecessors the level is 0.
    if (!(arg00.TailOrNull is null))
      num = 1 + SeqModule.Max<int>((IEnumerable<int>) ListModule.Map<string, int>(arg10_3.Invoke(visiting.Add(wid)), arg00));
    else
      num = 0;
    int result = num;
    // Only a completed, non-cycle result is cached.
    topoLevel[wid] = result;
    return result;
  }
  /// <summary>
  /// Produces the display condition for a transition. Finish-step references are resolved first,
  /// then the term is cleaned against the chart's local steps. A start variable is substituted or
  /// prepended for source transitions tagged by their comments.
  /// </summary>
  internal static GrafcetTerm ResolveSourceTransitionTerm(string normLang, Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById, GrafcetPartialChart chart, FSharpSet<string> localChartStepIds, GrafcetTransitionTopology topo, FSharpList<string> comments, GrafcetTerm rawTerm) {
    GrafcetTerm term = GrafcetDisplayNotation.ResolveFinishStepTerm(normLang, finishStepInfoById, chart, localChartStepIds, rawTerm);
    // The auto tag needs all three conditions: a source-transition topology, some comment passing
    // the auto-start test, and no comment passing the API predicate.
    bool hasAutoCommandTag = topo.Equals(GrafcetTransitionTopology.SourceTransition, LanguagePrimitives.GenericEqualityComparer) && ListModule.Exists<string>((FSharpFunc<string, bool>) GrafcetDisplayNotation.AutoStartCommentTests.Instance, comments) && !ListModule.Exists<string>((FSharpFunc<string, bool>) GrafcetDisplayNotation.ApiCommentPredicate.Instance, comments);
    bool arg20 = topo.Equals(GrafcetTransitionTopology.SourceTransition, LanguagePrimitives.GenericEqualityComparer);
    // The homing flag also requires a source transition, but unlike the auto tag it has no
    // exclusion. It matters only when cleaning removes the whole term.
    bool isHomingSourceTransition = !arg20 ? false : ListModule.Exists<string>((FSharpFunc<string, bool>) GrafcetDisplayNotation.HomingCommentTests.Instance, comments);
    // A None result means nothing from the design term survived cleaning; the branches below then
    // pick a fallback.
    FSharpOption<GrafcetTerm> arg30 = GrafcetDisplayNotation.cleanDesignTerm(chart, localChartStepIds, term);
    GrafcetTerm cleanTerm;
    // When nothing survived cleaning, homing is checked before the auto tag, so a transition
    // carrying both tags gets HOMING_START. Untagged ones become constant true.
    if (arg30 is null) {
      if (isHomingSourceTransition) {
        GrafcetTerm homingStart = GrafcetTerm.NewGtBoolVar("HOMING_START", (string) null);
        cleanTerm = homingStart;
      } else {
        if (hasAutoCommandTag) {
          GrafcetTerm autoStart = GrafcetTerm.NewGtBoolVar("AUTO_START", (string) null);
          cleanTerm = autoStart;
        } else
          cleanTerm = GrafcetTerm.GtConstTrue;
      }
    } else {
      GrafcetTerm cleanVal = arg30.Value;
      // A surviving term is changed only for auto-tagged transitions. Homing-tagged ones keep it
      // as is.
      if (hasAutoCommandTag) {
        string rendered = GrafcetDisplayNotation.renderCompactTerm(cleanVal);
        // The check is ordinal substring matching on the compact rendering, so any variable whose
        // rendered name contains "_CMD" counts as a command bit.
        int num = rendered.Contains("AUTO_START", StringComparison.Ordinal) || rendered.Contains("_CMD", StringComparison.Ordinal) ? 1 : 0;
        bool containsCommandBit = num != 0;
        // Without a command bit, AUTO_START is placed first in a flattened AND. A cleaned term
        // rendering as "A & B" becomes AND(AUTO_START, A, B), not a nested AND.
        if (containsCommandBit)
          cleanTerm = cleanVal;
        else
          cleanTerm = GrafcetTerm.NewGtAnd(FSharpList<GrafcetTerm>.Cons(GrafcetTerm.NewGtBoolVar("AUTO_START", (string) null), GrafcetDisplayNotation.flattenAnd(cleanVal)));
      } else
        cleanTerm = cleanVal;
    }
    return cleanTerm;
  }
  /// <summary>
  /// Linear scan that reports whether value equals any list element by ordinal string equality. An
  /// empty list gives false, and a null value matches a null element. The argument e is carried
  /// through each pass unchanged.
  /// </summary>
  internal static bool ContainsStringItem<a>(string value, a e, FSharpList<string> xs1) {
    while (true) {
      FSharpList<string> fsharpList1 = xs1;
      // TailOrNull is null only on the empty F# list, so this ends the scan once every element has
      // been checked.
      if (fsharpList1.TailOrNull is null) return false;
      FSharpList<string> tailOrNull1 = fsharpList1;
      FSharpList<string> xs2 = tailOrNull1.TailOrNull;
      string x = tailOrNull1.HeadOrDefault;
      if (string.Equals(value, x)) return true;
      // These reassignments replace a tail call: the loop continues with the rest of the list and
      // the same value.
      string value1 = value;
      a e1 = e;
      xs1 = xs2;
      e = e1;
      value = value1;
    }
  }
  /// <summary>
  /// Same ordinal membership scan over an F# list, returning true on the first equal element and
  /// false on an empty list.
  /// </summary>
  internal static bool ContainsStringEntry<a>(string value, a e, FSharpList<string> xs1) {
    while (true) {
      FSharpList<string> fsharpList1 = xs1;
      if (fsharpList1.TailOrNull is null) return false;
      FSharpList<string> tailOrNull1 = fsharpList1;
      FSharpList<string> xs2 = tailOrNull1.TailOrNull;
      string x = tailOrNull1.HeadOrDefault;
      if (string.Equals(value, x)) return true;
      string value1 = value;
      a e1 = e;
      xs1 = xs2;
      e = e1;
      value = value1;
    }
  }
  /// <summary>
  /// Computes and memoizes the level of a macro in its predecessor graph. mLevel is the shared
  /// cache, vis holds the ids on the current path, and mid must be a key of mPreds.
  /// </summary>
  internal static int ComputeMacroLevel(Dictionary<string, FSharpList<string>> mPreds, Dictionary<string, int> mLevel, FSharpSet<string> vis, string mid) {
    FSharpFunc<FSharpSet<string>, FSharpFunc<string, int>> arg10_3 = new GrafcetDisplayNotation.MacroLevelClosure(mPreds, mLevel);
    int v;
    if (mLevel.TryGetValue(mid, out v))
      return v;
    // A cycle back to mid yields 0 without caching, as in the step-level computation.
    if (SetModule.Contains<string>(mid, vis))
      return 0;
    // Predecessors are already an F# list here, so no copy is needed before mapping.
    FSharpList<string> arg00 = mPreds[mid];
    int num;
    if (!(arg00.TailOrNull is null))
      num = 1 + SeqModule.Max<int>((IEnumerable<int>) ListModule.Map<string, int>(arg10_3.Invoke(vis.Add(mid)), arg00));
    else
      num = 0;
    int result = num;
    mLevel[mid] = result;
    return result;
  }
  /// <summary>
  /// Builds the call actions for one step that invokes macros, plus the user token actions when
  /// isFirst is set. The going condition is used only on the first step; later ones run under
  /// constant true.
  /// </summary>
  internal static FSharpList<GrafcetAction> BuildMacroActions(Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId, FSharpFunc<GrafcetStep, string> formatMacroTargetWithAddr, GrafcetTerm goingCond, FSharpList<GrafcetAction> userTokenActions, string stepId, FSharpList<GrafcetStep> stMacros, bool isFirst) {
    FSharpList<GrafcetAction> callActions;
    // Exactly one macro gets its own macro action. Zero macros, or two or more, take the combined
    // branch below.
    if (stMacros.TailOrNull is not null && stMacros.TailOrNull.TailOrNull is null) {
      FSharpList<GrafcetStep> fsharpList1 = stMacros;
      GrafcetStep m = fsharpList1.HeadOrDefault;
      Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> arg00 = macroInfoByStepId;
      string arg20_1 = stepId;
      GrafcetStep arg20_2 = m;
      // Only the first step gates its call on goingCond; the others use constant true.
      GrafcetTerm arg20_3 = isFirst ? goingCond : GrafcetTerm.GtConstTrue;
      callActions = FSharpList<GrafcetAction>.Cons(GrafcetDisplayNotation.CreateMacroAction(arg00, arg20_1, arg20_2, (GrafcetTerm) arg20_3), FSharpList<GrafcetAction>.Empty);
    } else {
      FSharpList<GrafcetStep> ms = stMacros;
      // The combined action id embeds the step id; step "S3" gives "ACT_S3_CALLS".
      string arg1_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("ACT_%s_CALLS")).Invoke(stepId);
      string arg1_2 = stepId;
      GrafcetTerm arg1_3 = isFirst ? goingCond : GrafcetTerm.GtConstTrue;
      GrafcetActionKind arg1_4 = GrafcetActionKind.NewContinuousAction(arg1_3, (FSharpOption<int>) null);
      FSharpList<string> arg1_5 = ListModule.Map<GrafcetStep, string>(formatMacroTargetWithAddr, ms);
      // Each macro is formatted with its address and the results are joined with newlines into one
      // continuous action. An empty macro list yields an empty joined string.
      callActions = FSharpList<GrafcetAction>.Cons(new GrafcetAction(arg1_1, arg1_2, (GrafcetActionKind) arg1_4, StringModule.Concat("\n", (IEnumerable<string>) arg1_5), (FSharpOption<string>) null, (FSharpOption<string>) null), FSharpList<GrafcetAction>.Empty);
    }
    FSharpList<GrafcetAction> combinedActions = callActions;
    // User token actions follow the call actions, and only on the first step.
    return !isFirst ? combinedActions : Operators.op_Append<GrafcetAction>(combinedActions, userTokenActions);
  }
  /// <summary>
  /// Maps a fixed set of step ids to a label for the normalized language. Any id outside the set is
  /// returned unchanged.
  /// </summary>
  internal static string LocalizeStepName(string normLang, string sid) {
    // Language codes other than ko, de and ja, including unexpected ones, fall through to the
    // English labels.
    if (normLang == "ko") {
      switch (sid) {
        case "10":
          return "원점대기";
        case "20":
          return "원점복귀 운전";
        case "30":
          return "자동운전 준비";
        case "40":
          return "자동운전 실행";
        case "50":
          return "일시정지 (동결)";
        case "0":
          return "수동조작 모드";
        case "99":
          return "비상정지 · 고장";
        default:
          return sid;
      }
    } else if (normLang == "de") {
      switch (sid) {
        case "10":
          return "Referenz-Bereit";
        case "20":
          return "Referenzfahrt";
        case "30":
          return "Automatik-Bereit";
        case "40":
          return "Automatikbetrieb";
        case "50":
          return "Halt (Einfrieren)";
        case "0":
          return "Handbetrieb";
        case "99":
          return "Not-Halt / Störung";
        default:
          return sid;
      }
    } else if (normLang == "ja") {
      switch (sid) {
        case "10":
          return "原点待機";
        case "20":
          return "原点復帰運転";
        case "30":
          return "自動運転準備";
        case "40":
          return "自動運転実行";
        case "50":
          return "一時停止 (凍結)";
        case "0":
          return "手動操作モード";
        case "99":
          return "非常停止・故障";
        default:
          return sid;
      }
    } else {
      switch (sid) {
        case "10":
          return "ORIGIN_REQ";
        case "20":
          return "ORIGIN_RUN";
        case "30":
          return "AUTO_READY";
        case "40":
          return "AUTO_RUN";
        case "50":
          return "HOLD (Freeze)";
        case "0":
          return "MANUAL";
        case "99":
          return "ESTOP / FAULT";
        default:
          return sid;
      }
    }
  }
  /// <summary>
  /// Rebuilds a step with a localized name, language-specific comments and, for two step ids, one
  /// summary action. matchValue must be Some, because .Value is read without a check.
  /// </summary>
  internal static FSharpOption<GrafcetStep> DecorateStepWithNotes(GrafcetSemanticModel model, string normLang, string sid, FSharpOption<GrafcetStep> matchValue, Unit unitVar) {
    GrafcetStep s = matchValue.Value;
    FSharpList<GrafcetAction> m = s.actions;
    FSharpList<GrafcetAction> acts;
    // For steps 50 and 99 with at least one action, the whole action list becomes a single summary
    // action. It copies the first action's step id, kind, text and duration, and replaces the
    // fourth constructor argument with a localized string.
    if (string.Equals(sid, "50") && m.TailOrNull is not null) {
      FSharpList<GrafcetAction> fsharpList1 = m;
      GrafcetAction firstAct = fsharpList1.HeadOrDefault;
      // The label is chosen by exact comparison against ko, de and ja, with English as the
      // fallback, matching LocalizeStepName.
      string arg20_1 = normLang == "ko" ? "전 공정 현재 Step 동결 G_*{*}" : (normLang == "de" ? "Alle Teil-GRAFCETs einfrieren G_*{*}" : (normLang == "ja" ? "全工程 現在Step凍結 G_*{*}" : "Freeze all subordinate flows G_*{*}"));
      acts = FSharpList<GrafcetAction>.Cons(new GrafcetAction("ACT_M50_SUMMARY", firstAct.stepId, firstAct.action, (string) arg20_1, firstAct.text, firstAct.target_dur_ms), FSharpList<GrafcetAction>.Empty);
    } else if (string.Equals(sid, "99") && m.TailOrNull is not null) {
      FSharpList<GrafcetAction> fsharpList1 = m;
      GrafcetAction firstAct = fsharpList1.HeadOrDefault;
      string arg2_1 = normLang == "ko" ? "전 공정 즉시 해제 · 출력 차단 G_*{ }" : (normLang == "de" ? "Alle Teil-GRAFCETs rücksetzen G_*{ }" : (normLang == "ja" ? "全工程 即時解除・出力遮断 G_*{ }" : "Deactivate all subordinate flows G_*{ }"));
      acts = FSharpList<GrafcetAction>.Cons(new GrafcetAction("ACT_M99_SUMMARY", firstAct.stepId, firstAct.action, (string) arg2_1, firstAct.text, firstAct.target_dur_ms), FSharpList<GrafcetAction>.Empty);
    } else
      acts = s.actions;
    // A step with no actions keeps its empty list, even for ids 50 and 99.
    FSharpList<GrafcetAction> acts_1 = acts;
    FSharpList<string> comments;
    // Only steps 20, 0 and 99 get comments, and any earlier comments on the step are discarded.
    if (string.Equals(sid, "20")) {
      // When the model has an origin flow, step 20 gets no comment. Otherwise a one-scan homing
      // note is added in the chosen language.
      if (model.hasOriginFlow) {
        comments = FSharpList<string>.Empty;
      } else if (string.Equals(normLang, "ko")) {
        var collector = new ListCollector<string>();
        collector.Add("원점 공정 없음 (1-scan 즉시 완료)");
        comments = collector.Close();
      } else if (string.Equals(normLang, "de")) {
        var collector = new ListCollector<string>();
        collector.Add("1-Scan logische Referenz");
        comments = collector.Close();
      } else if (string.Equals(normLang, "ja")) {
        var collector = new ListCollector<string>();
        collector.Add("原点工程なし (1スキャン即時完了)");
        comments = collector.Close();
      } else {
        var collector = new ListCollector<string>();
        collector.Add("1-scan logical homing");
        comments = collector.Close();
      }
    } else if (string.Equals(sid, "0")) {
      ListCollector<string> list;
      if (string.Equals(normLang, "ko")) {
        list = new ListCollector<string>();
        list.Add("진입: HMI_PB_MODE_MANUAL");
        comments = list.Close();
      } else if (string.Equals(normLang, "de")) {
        list = new ListCollector<string>();
        list.Add("Wahl: HMI_PB_MODE_MANUAL");
        comments = list.Close();
      } else if (string.Equals(normLang, "ja")) {
        list = new ListCollector<string>();
        list.Add("進入: HMI_PB_MODE_MANUAL");
        comments = list.Close();
      } else {
        list = new ListCollector<string>();
        list.Add("Select: HMI_PB_MODE_MANUAL");
        comments = list.Close();
      }
    } else if (!string.Equals(sid, "99")) {
      comments = FSharpList<string>.Empty;
    } else {
      ListCollector<string> list;
      list = new ListCollector<string>();
      if (string.Equals(normLang, "ko")) {
        list.Add("최우선 진입: HMI_PB_ESTOP + HMI_ANY_FAULT");
        comments = list.Close();
      } else if (string.Equals(normLang, "de")) {
        list.Add("Vorrang: HMI_PB_ESTOP + HMI_ANY_FAULT");
        comments = list.Close();
      } else if (string.Equals(normLang, "ja")) {
        list.Add("最優先進入: HMI_PB_ESTOP + HMI_ANY_FAULT");
        comments = list.Close();
      } else {
        list.Add("Preempt: HMI_PB_ESTOP + HMI_ANY_FAULT");
        comments = list.Close();
      }
    }
    FSharpList<string> newComments = comments;
    // Only the name, comments and actions change; all other step fields are copied from the input
    // step.
    return FSharpOption<GrafcetStep>.Some(new GrafcetStep(s.stepId, s.chartId, s.kind, s.role, s.ownerWorkIdOpt, s.ownerWorkUidOpt, s.ownerCallIdOpt, GrafcetDisplayNotation.LocalizeStepName(normLang, sid), newComments, acts_1, s.hmiStateCodeOpt, s.gemmaCodeOpt, s.sourceLineOpt, s.plcStLineSpanOpt, s.aasScdPath, s.internalElementId, s.plcopenSfc));
  }
  /// <summary>
  /// Rebuilds a chart so that it holds only the fixed operating-mode steps, in a fixed order, and
  /// the transitions named by a fixed rule list. Ids, title and bookkeeping variables stay as they
  /// were.
  /// </summary>
  internal static GrafcetPartialChart BuildLocalizedChart(GrafcetSemanticModel model, string normLang, GrafcetPartialChart chart) {
    // Steps are keyed through the mapper for lookup by id. With duplicate keys, Map.ofList keeps
    // the last one.
    FSharpMap<string, GrafcetStep> stepsMap = MapModule.OfList<string, GrafcetStep>(ListModule.Map<GrafcetStep, Tuple<string, GrafcetStep>>((FSharpFunc<GrafcetStep, Tuple<string, GrafcetStep>>) GrafcetDisplayNotation.StepKeyPairMapper.Instance, chart.stepsValue));
    // The output order follows this id list, not the source chart. Ids the resolver returns None
    // for are dropped by Choose.
    FSharpList<GrafcetStep> visibleSteps = ListModule.Choose<string, GrafcetStep>((FSharpFunc<string, FSharpOption<GrafcetStep>>) new GrafcetDisplayNotation.StepByIdResolver(model, normLang, stepsMap), FSharpList<string>.Cons("10", FSharpList<string>.Cons("20", FSharpList<string>.Cons("30", FSharpList<string>.Cons("40", FSharpList<string>.Cons("50", FSharpList<string>.Cons("0", FSharpList<string>.Cons("99", FSharpList<string>.Empty))))))));
    // Each rule is (from, to, flag). Of the seven rules, only the 50 to 40 link sets the flag.
    FSharpList<Tuple<string, string, bool>> operatingTransRules = FSharpList<Tuple<string, string, bool>>.Cons(new Tuple<string, string, bool>("10", "20", false), FSharpList<Tuple<string, string, bool>>.Cons(new Tuple<string, string, bool>("20", "30", false), FSharpList<Tuple<string, string, bool>>.Cons(new Tuple<string, string, bool>("30", "40", false), FSharpList<Tuple<string, string, bool>>.Cons(new Tuple<string, string, bool>("40", "50", false), FSharpList<Tuple<string, string, bool>>.Cons(new Tuple<string, string, bool>("50", "40", true), FSharpList<Tuple<string, string, bool>>.Cons(new Tuple<string, string, bool>("0", "10", false), FSharpList<Tuple<string, string, bool>>.Cons(new Tuple<string, string, bool>("99", "10", false), FSharpList<Tuple<string, string, bool>>.Empty)))))));
    // Rules for which the finder returns None are omitted, so the rebuilt chart may hold fewer
    // than seven transitions.
    return new GrafcetPartialChart(chart.chartIdValue, chart.titleValue, chart.categoryValue, chart.systemNameOptValue, chart.systemKindOptValue, chart.flowNameOptValue, chart.enclosedByStepIdOptValue, visibleSteps, ListModule.Choose<Tuple<string, string, bool>, GrafcetTransition>((FSharpFunc<Tuple<string, string, bool>, FSharpOption<GrafcetTransition>>) new GrafcetDisplayNotation.StandardLinkTransitionFinder(chart), operatingTransRules), chart.bookkeepingVarsValue);
  }
  /// <summary>
  /// Entry point for language-specific chart projection. It builds the finish-step and macro
  /// indexes, then maps each model chart through the chart filter, keeping only the charts the
  /// filter returns.
  /// </summary>
  public static FSharpList<GrafcetPartialChart> projectChartsForDesignSpecWithLang(string lang, GrafcetSemanticModel model) {
    // Null becomes empty, and the rest is trimmed and lowercased: " DE " becomes "de".
    string arg10_0 = lang == null ? "" : lang.Trim().ToLowerInvariant();
    string arg00;
    string strArg = arg10_0;
    // An empty or whitespace-only code defaults to "ko".
    arg00 = !string.IsNullOrEmpty(strArg) ? strArg : "ko";
    string normLang = (string) arg00;
    // Ordinal keys make step-id lookups case-sensitive and culture-independent.
    Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById = new Dictionary<string, Tuple<FSharpOption<string>, string>>((IEqualityComparer<string>) StringComparer.Ordinal);
    FSharpList<GrafcetPartialChart> fsharpList1 = model.charts;
    FSharpList<GrafcetPartialChart> fsharpList2 = fsharpList1.TailOrNull;
    while (!(fsharpList2 is null)) {
      GrafcetPartialChart chart = fsharpList1.HeadOrDefault;
      // Operating-mode charts are skipped; finish steps are gathered from every other chart.
      if (!string.Equals(chart.categoryValue, "OPERATING_MODES")) {
        FSharpList<GrafcetStep> fsharpList3 = chart.stepsValue;
        FSharpList<GrafcetStep> stepsList1 = fsharpList3.TailOrNull;
        while (!(stepsList1 is null)) {
          GrafcetStep step = fsharpList3.HeadOrDefault;
          if (string.Equals(step.role, "FINISH")) {
            // A trailing " · F" is four characters, so "Press · F" becomes the title "Press".
            // Labels without that suffix are kept whole.
            string title = step.displayLabel.EndsWith(" · F", StringComparison.Ordinal) ? step.displayLabel.Substring(0, step.displayLabel.Length - 4) : step.displayLabel;
            // A step id that appears again later overwrites the earlier entry.
            finishStepInfoById[step.stepId] = new Tuple<FSharpOption<string>, string>(chart.systemNameOptValue, title);
          } else { }
          fsharpList3 = stepsList1;
          stepsList1 = fsharpList3.TailOrNull;
        }
      } else { }
      fsharpList1 = fsharpList2;
      fsharpList2 = fsharpList1.TailOrNull;
    }
    // Keys are macro names derived from chart ids, not step ids. Each entry holds a picked action
    // text, an optional number found in the notes, and a return condition.
    Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId = new Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>>((IEqualityComparer<string>) StringComparer.Ordinal);
    fsharpList1 = model.charts;
    fsharpList2 = fsharpList1.TailOrNull;
    while (!(fsharpList2 is null)) {
      GrafcetPartialChart chart = fsharpList1.HeadOrDefault;
      if (string.Equals(chart.categoryValue, "MACRO_EXPANSION")) {
        // The eight-character prefix is removed, so "G_Macro_Clamp" is stored under "Clamp". Ids
        // without the prefix are used whole.
        string macroName = chart.chartIdValue.StartsWith("G_Macro_", StringComparison.Ordinal) ? chart.chartIdValue.Substring(8) : chart.chartIdValue;
        // The first step that passes the call-or-macro test supplies the action text. If no step
        // passes, the text stays None.
        FSharpOption<GrafcetStep> initialStepOption = ListModule.TryFind<GrafcetStep>((FSharpFunc<GrafcetStep, bool>) GrafcetDisplayNotation.CallOrMacroStepTest.Instance, chart.stepsValue);
        // The last transition in list order provides the return condition.
        FSharpOption<GrafcetTransition> returnTransOption = ListModule.TryLast<GrafcetTransition>(chart.transitionsValue);
        FSharpOption<string> matchValueV;
        if (!(initialStepOption is null)) {
          FSharpOption<GrafcetStep> fsharpOption = initialStepOption;
          GrafcetStep initialStep = fsharpOption.Value;
          matchValueV = ListModule.TryPick<GrafcetAction, string>((FSharpFunc<GrafcetAction, FSharpOption<string>>) GrafcetDisplayNotation.ActionTextSelector.Instance, initialStep.actions);
        } else
          matchValueV = null;
        FSharpOption<string> tagReturnMatch = matchValueV;
        // Step messages are searched before transition notes, and the first one the lookup accepts
        // supplies the number.
        FSharpOption<int> delayVal = ListModule.TryPick<string, int>((FSharpFunc<string, FSharpOption<int>>) GrafcetDisplayNotation.MacroAddressLookup.Instance, Operators.op_Append<string>(ListModule.Collect<GrafcetStep, string>((FSharpFunc<GrafcetStep, FSharpList<string>>) GrafcetDisplayNotation.StepMessagesSelector.Instance, chart.stepsValue), ListModule.Collect<GrafcetTransition, string>((FSharpFunc<GrafcetTransition, FSharpList<string>>) GrafcetDisplayNotation.TransitionNotesSelector.Instance, chart.transitionsValue)));
        FSharpOption<GrafcetTerm> maybeReturn;
        if (!(returnTransOption is null)) {
          FSharpOption<GrafcetTransition> fsharpOption = returnTransOption;
          GrafcetTransition returnTrans = fsharpOption.Value;
          maybeReturn = FSharpOption<GrafcetTerm>.Some(returnTrans.receptivityValue);
        } else
          maybeReturn = null;
        FSharpOption<GrafcetTerm> matchValue = maybeReturn;
        GrafcetTerm gt_conditionV;
        // A macro chart with no transitions returns under constant true.
        if (!(matchValue is null))
          gt_conditionV = matchValue.Value;
        else
          gt_conditionV = GrafcetTerm.GtConstTrue;
        GrafcetTerm returnCond = gt_conditionV;
        // Two macro charts that reduce to the same name leave only the later one in the index.
        macroInfoByStepId[(string) macroName] = new Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>((FSharpOption<string>) tagReturnMatch, (FSharpOption<int>) delayVal, (GrafcetTerm) returnCond);
      } else { }
      fsharpList1 = fsharpList2;
      fsharpList2 = fsharpList1.TailOrNull;
    }
    Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoByIdFinal = finishStepInfoById;
    string normLangFinal = normLang;
    // The labeler reads the macro index, which is fully built at this point.
    FSharpFunc<GrafcetStep, string> formatMacroTargetWithAddr = new GrafcetDisplayNotation.MacroStepLabeler(macroInfoByStepId);
    // Charts for which the filter returns None are left out, and the rest keep their model order.
    return ListModule.Choose<GrafcetPartialChart, GrafcetPartialChart>((FSharpFunc<GrafcetPartialChart, FSharpOption<GrafcetPartialChart>>) new GrafcetDisplayNotation.MacroChartFilter(model, normLangFinal, finishStepInfoByIdFinal, macroInfoByStepId, formatMacroTargetWithAddr), model.charts);
  }
  /// <summary>
  /// Wraps another string-to-string F# function and forwards each call to it unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringFunctionAdapter : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringFunctionAdapter(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// The wrapped function is called directly, so its result and any exception pass through as
    /// they are.
    /// </summary>
    public override string Invoke(string arg20) => this.InnerFunc.Invoke(arg20);
  }
}
