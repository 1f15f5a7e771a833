/*
 * Builds the display text for steps, transitions and actions of a GRAFCET chart. Step headers come
 * from FormatStepDisplayName, which strips role suffixes and adds a nominal duration, unless a
 * GEMMA code takes over the header. Handoff notes and "finished" labels are localized for ko, de
 * and ja, with English as the fallback. Receptivity terms that reference another chart's finish
 * step become boolean variables carrying that label, and macro steps become continuous actions
 * whose condition comes from that rewrite. The lookup dictionaries passed in are only read here,
 * never changed.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetDisplayNotation {
  /// <summary>
  /// Picks a label by role, in order: GOING, FINISH, macro entry/exit, then the rest. A GOING label
  /// "Clamp · G" with nominal "N" becomes "Clamp (N)", or just "Clamp" with no nominal. A FINISH
  /// label only loses its suffix, and the nominal is ignored. The suffix " · G" or " · F" is
  /// exactly four characters, so it is cut with Length - 4. A GOING or FINISH step whose label
  /// lacks the suffix falls through to the general case.
  /// </summary>
  internal static string FormatStepDisplayName(GrafcetStep step, FSharpOption<string> nominalOpt, Unit unitVar) {
    string label;
    if (string.Equals(step.role, "GOING") && step.displayLabel.EndsWith(" · G", StringComparison.Ordinal)) {
      label = step.displayLabel.Substring(0, step.displayLabel.Length - 4);
      if (nominalOpt == null) {
        return label;
      }
      string nominal = nominalOpt.Value;
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
      return FSharpFunc<string, string>.InvokeFast(new GrafcetDisplayNotation.CurriedStringMapperForward(format), label, nominal);
    }
    if (string.Equals(step.role, "FINISH") && step.displayLabel.EndsWith(" · F", StringComparison.Ordinal)) {
      return step.displayLabel.Substring(0, step.displayLabel.Length - 4);
    }
    // Macro entry and exit steps get an empty label, whatever their nominal or display label.
    if (string.Equals(step.role, "MACRO_ENTRY", StringComparison.Ordinal) || string.Equals(step.role, "MACRO_EXIT", StringComparison.Ordinal)) {
      return "";
    }
    // For all other roles the nominal is appended only if the label does not already contain it.
    // This avoids "Fill 2s (2s)" when the text is already present.
    if (nominalOpt != null) {
      label = nominalOpt.Value;
      if (!step.displayLabel.Contains(label, StringComparison.Ordinal)) {
        FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
        return FSharpFunc<string, string>.InvokeFast(new GrafcetDisplayNotation.CurriedStringMapperChain(format), step.displayLabel, label);
      }
    }
    return step.displayLabel;
  }

  /// <summary>
  /// Returns the header together with the step's notes. The nominal is the first quoted comment
  /// that DurationLabelParser accepts, and the notes are the quoted comments that StepCommentFilter
  /// keeps.
  /// </summary>
  public static Tuple<string, FSharpList<string>> stepHeaderAndNotesForView(GrafcetStep step) {
    FSharpOption<string> nominalOpt = ListModule.TryPick<string, string>(GrafcetDisplayNotation.DurationLabelParser.Instance, step.quotedComments);
    FSharpOption<string> gemmaOpt = step.gemmaCodeOpt;
    string header;
    // A GEMMA code overrides the normal header. The raw display label is used unchanged, so no
    // role suffix is stripped and no nominal is added. For example, "Init" with code "A1" gives
    // "Init (GEMMA A1)".
    if (gemmaOpt != null) {
      string gemmaCode = gemmaOpt.Value;
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (GEMMA %s)"));
      header = FSharpFunc<string, string>.InvokeFast(new GrafcetDisplayNotation.CurriedStringMapperAdapter(format), step.displayLabel, gemmaCode);
    } else {
      header = FormatStepDisplayName(step, nominalOpt, null);
    }
    return new Tuple<string, FSharpList<string>>(header, ListModule.Choose<string, string>(new GrafcetDisplayNotation.StepCommentFilter(step), step.quotedComments));
  }

  /// <summary>
  /// Always returns Some. Step references are rewritten first, and then the note is classified by
  /// its ") to " or ") from " marker, matched without regard to case.
  /// </summary>
  internal static FSharpOption<string> GetHandoffNoteText(string lang, string note, Unit unitVar) {
    string text = rewriteStepRefsInText(note);
    // Both markers are located up front, but ") to " is tested first, so a note that contains both
    // is treated as an outgoing handoff.
    int toIndex = text.IndexOf(") to ", StringComparison.OrdinalIgnoreCase);
    int fromIndex = text.IndexOf(") from ", StringComparison.OrdinalIgnoreCase);
    string target;
    if (toIndex >= 0) {
      // The offset 5 is the length of ") to ". The target is everything after the marker, so
      // "(Line A) to Press 2" yields "Press 2".
      target = text.Substring(toIndex + 5);
      string handoff;
      if (string.Equals(lang, "ko")) {
        handoff = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("▶ 공정 인계 → %s")).Invoke(target);
      } else if (string.Equals(lang, "de")) {
        handoff = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("▶ Übergabe → %s")).Invoke(target);
      } else if (string.Equals(lang, "ja")) {
        handoff = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("▶ 工程引継 → %s")).Invoke(target);
      } else {
        handoff = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("▶ Handoff → %s")).Invoke(target);
      }
      return FSharpOption<string>.Some(handoff);
    }
    if (fromIndex >= 0) {
      // The offset 7 is the length of ") from ". It is used the same way to take the source name
      // that follows the marker.
      target = text.Substring(fromIndex + 7);
      string takeover;
      if (string.Equals(lang, "ko")) {
        takeover = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("◀ 공정 인수 ← %s")).Invoke(target);
      } else if (string.Equals(lang, "de")) {
        takeover = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("◀ Übernahme ← %s")).Invoke(target);
      } else if (string.Equals(lang, "ja")) {
        takeover = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("◀ 工程受取 ← %s")).Invoke(target);
      } else {
        takeover = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("◀ Handoff ← %s")).Invoke(target);
      }
      return FSharpOption<string>.Some(takeover);
    }
    // A note with neither marker is kept. Only the long "cross-flow handoff (=|>) " prefix is
    // shortened to its "=|> " symbol.
    return FSharpOption<string>.Some(text.Replace("cross-flow handoff (=|>) ", "=|> "));
  }

  public static FSharpList<string> transNotesForViewWithLang(string lang, GrafcetTransition tr) {
    // Choose drops every note for which LocalizedNoteTranslator returns None. The result holds
    // only the notes the translator keeps, in their original order.
    return ListModule.Choose<string, string>(new GrafcetDisplayNotation.LocalizedNoteTranslator(lang), tr.notes);
  }

  /// <summary>
  /// The stem is prefixed with the callee system only when that name is present, not blank, and
  /// different from the caller's option. For example, callee "SysB", caller "SysA" and stem "Weld"
  /// give "SysB.Weld done" in English. The same system on both sides gives "Weld done".
  /// Unrecognised languages fall through to the English suffix.
  /// </summary>
  internal static string FormatFinishedLabel(string normLang, FSharpOption<string> callerSysOpt, FSharpOption<string> calleeSysOpt, string stem) {
    string label, qualified;
    if ((calleeSysOpt != null) && !string.IsNullOrWhiteSpace(calleeSysOpt.Value) && !calleeSysOpt.Equals(callerSysOpt)) {
      string calleeSys = calleeSysOpt.Value;
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
      qualified = FSharpFunc<string, string>.InvokeFast(new GrafcetDisplayNotation.CurriedStringMapperLink(format), calleeSys, stem);
    } else {
      qualified = stem;
    }
    label = qualified;
    if (string.Equals(normLang, "ko")) {
      return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s 완료")).Invoke(label);
    }
    if (string.Equals(normLang, "de")) {
      return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s fertig")).Invoke(label);
    }
    if (string.Equals(normLang, "ja")) {
      return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s 完了")).Invoke(label);
    }
    return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s done")).Invoke(label);
  }

  /// <summary>
  /// Rebuilds the term tree, replacing references to finish steps of other charts. A step variable
  /// is replaced only when it is not one of the caller's local steps and has an entry in
  /// finishStepInfoById. It then becomes a boolean variable named by FormatFinishedLabel, and local
  /// or unknown steps are left as they are.
  /// </summary>
  internal static GrafcetTerm ResolveFinishStepTerm(string normLang, Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById, GrafcetPartialChart callerChart, FSharpSet<string> localStepIds, GrafcetTerm term) {
    FSharpFunc<GrafcetPartialChart, FSharpFunc<FSharpSet<string>, FSharpFunc<GrafcetTerm, GrafcetTerm>>> rewriter = new GrafcetDisplayNotation.FinishStepTermRewriter(normLang, finishStepInfoById);
    switch (term) {
      case GrafcetTerm.GtStepVar stepVar: {
        string stepId = stepVar._stepId;
        if (!SetModule.Contains<string>(stepId, localStepIds) && finishStepInfoById.ContainsKey(stepId)) {
          Tuple<FSharpOption<string>, string> info = finishStepInfoById[stepId];
          string stem = info.Item2;
          FSharpOption<string> calleeSysOpt = info.Item1;
          return GrafcetTerm.NewGtBoolVar(FormatFinishedLabel(normLang, callerChart.systemNameOptValue, calleeSysOpt, stem), null);
        }
        return term;
      }
      case GrafcetTerm.GtAnd andTerm: {
        FSharpList<GrafcetTerm> items = andTerm.item;
        // And and Or children are mapped through FinishStepTermRewriter, which is built from the
        // same language and lookup and partially applied to the caller chart and local step ids.
        return GrafcetTerm.NewGtAnd(ListModule.Map<GrafcetTerm, GrafcetTerm>(FSharpFunc<GrafcetPartialChart, FSharpSet<string>>.InvokeFast(rewriter, callerChart, localStepIds), items));
      }
      case GrafcetTerm.GtOr orTerm: {
        FSharpList<GrafcetTerm> items = orTerm.item;
        return GrafcetTerm.NewGtOr(ListModule.Map<GrafcetTerm, GrafcetTerm>(FSharpFunc<GrafcetPartialChart, FSharpSet<string>>.InvokeFast(rewriter, callerChart, localStepIds), items));
      }
      case GrafcetTerm.GtNot notTerm: {
        GrafcetTerm inner = notTerm.item;
        return GrafcetTerm.NewGtNot(ResolveFinishStepTerm(normLang, finishStepInfoById, callerChart, localStepIds, inner));
      }
      case GrafcetTerm.GtRisingEdge risingTerm: {
        GrafcetTerm inner = risingTerm.item;
        return GrafcetTerm.NewGtRisingEdge(ResolveFinishStepTerm(normLang, finishStepInfoById, callerChart, localStepIds, inner));
      }
      case GrafcetTerm.GtFallingEdge fallingTerm: {
        GrafcetTerm inner = fallingTerm.item;
        return GrafcetTerm.NewGtFallingEdge(ResolveFinishStepTerm(normLang, finishStepInfoById, callerChart, localStepIds, inner));
      }
      // The delay, the optional reset delay and the note are carried over unchanged. Only the
      // inner condition is rewritten.
      case GrafcetTerm.GtTimeDelay delayTerm: {
        FSharpOption<int> resetDelayMsOpt = delayTerm._resetDelayMsOpt;
        int delayMs = delayTerm._delayMs;
        GrafcetTerm inner = delayTerm._condition;
        FSharpOption<string> noteOpt = delayTerm._noteOpt;
        return GrafcetTerm.NewGtTimeDelay(delayMs, resetDelayMsOpt, ResolveFinishStepTerm(normLang, finishStepInfoById, callerChart, localStepIds, inner), noteOpt);
      }
      // Constants, plain boolean variables and any other term kinds are returned as they are.
      default:
        return term;
    }
  }

  /// <summary>
  /// Gives the macro's stored condition (Item3) after finish-step references are resolved. A macro
  /// step with no entry yields constant true, so its action is never blocked by a missing
  /// condition.
  /// </summary>
  internal static GrafcetTerm ResolveMacroCondition(string normLang, Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById, Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId, GrafcetPartialChart callerChart, FSharpSet<string> localStepIds, string macroStepId) {
    Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm> macroInfo;
    if (macroInfoByStepId.TryGetValue(macroStepId, out macroInfo)) {
      return ResolveFinishStepTerm(normLang, finishStepInfoById, callerChart, localStepIds, macroInfo.Item3);
    }
    return GrafcetTerm.GtConstTrue;
  }

  /// <summary>
  /// Item1 text takes priority. The delay in Item2 is consulted only when there is no text, so a
  /// macro with both shows only the text. A delay is appended only when it is positive and the
  /// label has no "ms" yet, so "Clamp" with 500 gives "Clamp (500ms)". Text is appended only when
  /// it is not blank and not already in the label. In every other case, including a missing entry,
  /// the label is returned unchanged.
  /// </summary>
  internal static string FormatMacroStepLabel(Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId, GrafcetStep mStep) {
    Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm> macroInfo;
    if (macroInfoByStepId.TryGetValue(mStep.stepId, out macroInfo)) {
      if (macroInfo.Item1 == null) {
        if (macroInfo.Item2 != null) {
          int delayMs = macroInfo.Item2.Value;
          if ((delayMs > 0) && !mStep.displayLabel.Contains("ms", StringComparison.Ordinal)) {
            FSharpFunc<string, FSharpFunc<int, string>> delayFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s (%dms)"));
            return FSharpFunc<string, int>.InvokeFast(new GrafcetDisplayNotation.StringToIntStringMapper(delayFormat), mStep.displayLabel, delayMs);
          }
        }
      } else {
        string text = macroInfo.Item1.Value;
        if (!string.IsNullOrWhiteSpace(text) && !mStep.displayLabel.Contains(text, StringComparison.Ordinal)) {
          FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
          return FSharpFunc<string, string>.InvokeFast(new GrafcetDisplayNotation.CurriedStringMapperStage(format), mStep.displayLabel, text);
        }
      }
    }
    return mStep.displayLabel;
  }

  /// <summary>
  /// Creates a continuous action with no time limit, owned by ownerStepId and guarded by condTerm,
  /// which callers obtain from ResolveMacroCondition. The id joins both step ids, so owner "S4" and
  /// macro "M2" give "ACT_S4_M2". The note is the formatted macro label, and the text is the
  /// macro's Item1, or none when the macro has no entry.
  /// </summary>
  internal static GrafcetAction CreateMacroAction(Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId, string ownerStepId, GrafcetStep mStep, GrafcetTerm condTerm) {
    FSharpOption<string> textOpt;
    if (macroInfoByStepId.TryGetValue(mStep.stepId, out Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm> macroInfo)) {
      textOpt = macroInfo.Item1;
    } else {
      textOpt = null;
    }
    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("ACT_%s_%s"));
    return new GrafcetAction(FSharpFunc<string, string>.InvokeFast(new GrafcetDisplayNotation.CurriedStringMapperStep(format), ownerStepId, mStep.stepId), ownerStepId, GrafcetActionKind.NewContinuousAction(condTerm, null), FormatMacroStepLabel(macroInfoByStepId, mStep), textOpt, null);
  }

  /// <summary>
  /// Always returns Some. Only continuous actions whose note starts with "Q_" are renamed: they
  /// become the stem, or "stem (text)" when the text is not blank. Other continuous actions keep
  /// their note, and the condition and time limit are always kept. Actions of other kinds are
  /// copied with the same id, step, kind, note and text.
  /// </summary>
  internal static FSharpOption<GrafcetAction> AdjustQualifiedAction(string stem, GrafcetAction act, Unit unitVar) {
    GrafcetActionKind kind = act.action;
    if (kind is GrafcetActionKind.ContinuousAction continuous) {
      FSharpOption<int> timeLimitMsOpt = continuous.timeLimitMsOpt;
      GrafcetTerm condition = continuous.assignationCondition;
      string name;
      if (act.note.StartsWith("Q_", StringComparison.Ordinal)) {
        FSharpOption<string> textOpt = act.text;
        if ((textOpt != null) && !string.IsNullOrWhiteSpace(textOpt.Value)) {
          FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
          name = FSharpFunc<string, string>.InvokeFast(new GrafcetDisplayNotation.CurriedStringMapper(format), stem, textOpt.Value);
        } else {
          name = stem;
        }
      } else {
        name = act.note;
      }
      return FSharpOption<GrafcetAction>.Some(new GrafcetAction(act.actionId, act.stepId, GrafcetActionKind.NewContinuousAction(condition, timeLimitMsOpt), name, act.text, null));
    }
    return FSharpOption<GrafcetAction>.Some(new GrafcetAction(act.actionId, act.stepId, act.action, act.note, act.text, null));
  }

  /// <summary>
  /// Rewrites every "(Step n)" reference in a note through StepNumberFormatter.
  /// </summary>
  internal static string rewriteStepRefsInText(string text) {
    return System.Text.RegularExpressions.Regex.Replace(text, @"\(Step (\d+)\)", new System.Text.RegularExpressions.MatchEvaluator(StepNumberFormatter.Invoke));
  }

  /// <summary>
  /// The stem of a GOING step: its display label without the 4-character " · G" suffix, as
  /// FormatStepDisplayName shows it.
  /// </summary>
  internal static string goingStepStem(GrafcetStep goingStep) {
    return goingStep.displayLabel.EndsWith(" · G", StringComparison.Ordinal) ? goingStep.displayLabel.Substring(0, goingStep.displayLabel.Length - 4) : goingStep.displayLabel;
  }

  /// <summary>
  /// Every action of the GOING step is passed through StepActionFilter with the step's stem.
  /// Actions for which the filter returns None are left out.
  /// </summary>
  internal static FSharpList<GrafcetAction> GetGoingStepActions(GrafcetStep goingStep) {
    string stem = goingStepStem(goingStep);
    return ListModule.Choose<GrafcetAction, GrafcetAction>(new GrafcetDisplayNotation.StepActionFilter(stem), goingStep.actions);
  }

  /// <summary>
  /// TailOrNull is null only for the empty F# list, so this applies to transitions without source
  /// steps. Such a transition must also carry a note accepted by PureStartCommentPredicate. Its
  /// receptivity is split into And operands, each operand is looked up through
  /// FinishStepWorkIdLookup, and duplicate work ids are removed. Every other transition yields an
  /// empty list.
  /// </summary>
  internal static FSharpList<string> GetTransitionWorkIds(Dictionary<string, string> finishStepToWorkId, GrafcetTransition tr) {
    if ((tr.fromStepsValue.TailOrNull == null) && ListModule.Exists<string>(GrafcetDisplayNotation.PureStartCommentPredicate.Instance, tr.notes)) {
      return ListModule.Distinct<string>(ListModule.Choose<GrafcetTerm, string>(new GrafcetDisplayNotation.FinishStepWorkIdLookup(finishStepToWorkId), flattenAnd(tr.receptivityValue)));
    }
    return FSharpList<string>.Empty;
  }
}
