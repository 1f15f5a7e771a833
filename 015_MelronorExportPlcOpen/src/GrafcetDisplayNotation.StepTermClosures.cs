/*
 * These are F# function objects (FSharpFunc subclasses) that GrafcetDisplayNotation's rendering
 * passes to F# collection and option functions. Each one keeps its inputs in public fields set by
 * its constructor, and Invoke only reads them. Classes with no state expose a single static
 * Instance. The step renderers and the chart filter pass their fields on to shared helpers such as
 * ResolveMacroCondition. The formatter wrappers rewrap each partial application, so a curried call
 * chain is made of these types at every stage. The rest are lookups over caller-supplied
 * dictionaries, or predicates over note text, transition keys and transition endpoints.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetDisplayNotation
{
    /// <summary>
    /// Turns a step into its display term. Only the step's stepId is read, and it is passed with
    /// the five captured values to ResolveMacroCondition, which produces the result.
    /// </summary>
    internal sealed class StepTermRenderer : FSharpFunc<GrafcetStep, GrafcetTerm>
    {
        /// <summary>
        /// These fields are forwarded unchanged on every call. The dictionaries and set are
        /// reference types, so changes the caller makes after construction are seen by later calls.
        /// </summary>
        public string normLang;
        public Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById;
        public Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId;
        public GrafcetPartialChart chart;
        public FSharpSet<string> localChartStepIds;

        internal StepTermRenderer(
            string normLang,
            Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById,
            Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId,
            GrafcetPartialChart chart,
            FSharpSet<string> localChartStepIds)
        {
            this.normLang = normLang;
            this.finishStepInfoById = finishStepInfoById;
            this.macroInfoByStepId = macroInfoByStepId;
            this.chart = chart;
            this.localChartStepIds = localChartStepIds;
        }

        public override GrafcetTerm Invoke(GrafcetStep m)
        {
            return ResolveMacroCondition(normLang, finishStepInfoById, macroInfoByStepId, chart, localChartStepIds, m.stepId);
        }
    }

    internal sealed class LocalStepTermRenderer : FSharpFunc<GrafcetStep, GrafcetTerm>
    {
        public string normLang;
        public Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById;
        public Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId;
        public GrafcetPartialChart chart;
        public FSharpSet<string> localChartStepIds;

        internal LocalStepTermRenderer(
            string normLang,
            Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById,
            Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId,
            GrafcetPartialChart chart,
            FSharpSet<string> localChartStepIds)
        {
            this.normLang = normLang;
            this.finishStepInfoById = finishStepInfoById;
            this.macroInfoByStepId = macroInfoByStepId;
            this.chart = chart;
            this.localChartStepIds = localChartStepIds;
        }

        /// <summary>
        /// This has the same rvelteria as StepTermRenderer. It is kept as a separate closure type
        /// for the local-chart call site, and its captured localChartStepIds is passed through
        /// unchanged.
        /// </summary>
        public override GrafcetTerm Invoke(GrafcetStep m)
        {
            // This call is the same as the one in StepTermRenderer.Invoke. If one changes, the
            // other must change the same way, or the two call sites will render steps differently.
            return ResolveMacroCondition(normLang, finishStepInfoById, macroInfoByStepId, chart, localChartStepIds, m.stepId);
        }
    }

    /// <summary>
    /// The last stage of CurriedStringFormatter. It forwards the int to the function that was
    /// produced after the string was applied.
    /// </summary>
    internal sealed class CurriedIntFormatter : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Formatter;

        internal CurriedIntFormatter(FSharpFunc<int, string> formatter)
        {
            Formatter = formatter;
        }

        public override string Invoke(int value)
        {
            return Formatter.Invoke(value);
        }
    }

    /// <summary>
    /// Rewraps a curried string-then-int formatter. For example, Invoke("S1") returns a
    /// CurriedIntFormatter around Formatter("S1"), and calling that with 3 yields
    /// Formatter("S1")(3).
    /// </summary>
    internal sealed class CurriedStringFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Formatter;

        internal CurriedStringFormatter(FSharpFunc<string, FSharpFunc<int, string>> formatter)
        {
            Formatter = formatter;
        }

        public override FSharpFunc<int, string> Invoke(string text)
        {
            // The string is applied here, once, when this stage is called. Any work Formatter does
            // on the text happens now, not when the int arrives.
            FSharpFunc<int, string> next = Formatter.Invoke(text);
            return new CurriedIntFormatter(next);
        }
    }

    /// <summary>
    /// The final int stage used by CurriedIntPairFormatter. It behaves the same as
    /// CurriedIntFormatter.
    /// </summary>
    internal sealed class IntFormatterWrapper : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Formatter;

        internal IntFormatterWrapper(FSharpFunc<int, string> formatter)
        {
            Formatter = formatter;
        }

        public override string Invoke(int value)
        {
            return Formatter.Invoke(value);
        }
    }

    /// <summary>
    /// The middle stage of a string, int, int formatter. Applying the first int gives the last
    /// stage, wrapped in IntFormatterWrapper.
    /// </summary>
    internal sealed class CurriedIntPairFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Formatter;

        internal CurriedIntPairFormatter(FSharpFunc<int, FSharpFunc<int, string>> formatter)
        {
            Formatter = formatter;
        }

        public override FSharpFunc<int, string> Invoke(int value)
        {
            FSharpFunc<int, string> next = Formatter.Invoke(value);
            return new IntFormatterWrapper(next);
        }
    }

    /// <summary>
    /// The entry point of a three-argument curried formatter. For example,
    /// Invoke("T").Invoke(1).Invoke(2) passes through CurriedIntPairFormatter and
    /// IntFormatterWrapper and returns Formatter("T")(1)(2).
    /// </summary>
    internal sealed class CurriedStringIntPairFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Formatter;

        internal CurriedStringIntPairFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> formatter)
        {
            Formatter = formatter;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string text)
        {
            FSharpFunc<int, FSharpFunc<int, string>> next = Formatter.Invoke(text);
            return new CurriedIntPairFormatter(next);
        }
    }

    /// <summary>
    /// Tests whether the captured WorkId is in the forward-predecessor set stored under the given
    /// key.
    /// </summary>
    internal sealed class IsForwardPredecessor : FSharpFunc<string, bool>
    {
        public Dictionary<string, HashSet<string>> forwardPreds;
        public string WorkId;

        internal IsForwardPredecessor(Dictionary<string, HashSet<string>> forwardPreds, string workId)
        {
            this.forwardPreds = forwardPreds;
            WorkId = workId;
        }

        public override bool Invoke(string tw)
        {
            // The indexer throws KeyNotFoundException when tw has no entry, so callers must only
            // pass keys present in forwardPreds. A key with an empty set gives false.
            return forwardPreds[tw].Contains(WorkId);
        }
    }

    /// <summary>
    /// Maps a step id to an F# option. A present key gives Some(workId), and a missing key gives
    /// None.
    /// </summary>
    internal sealed class StepWorkIdFinder : FSharpFunc<string, FSharpOption<string>>
    {
        public Dictionary<string, string> stepToWorkId;

        internal StepWorkIdFinder(Dictionary<string, string> stepToWorkId)
        {
            this.stepToWorkId = stepToWorkId;
        }

        public override FSharpOption<string> Invoke(string u)
        {
            string workId = null;
            if (stepToWorkId.TryGetValue(u, out workId))
            {
                return FSharpOption<string>.Some(workId);
            }
            // F# represents None as null, so this works with F# option checks rather than meaning
            // a failed lookup.
            return null;
        }
    }

    /// <summary>
    /// Behaves the same as StepWorkIdFinder, over the dictionary it is given.
    /// </summary>
    internal sealed class StepWorkIdFinderAlt : FSharpFunc<string, FSharpOption<string>>
    {
        public Dictionary<string, string> stepToWorkId;

        internal StepWorkIdFinderAlt(Dictionary<string, string> stepToWorkId)
        {
            this.stepToWorkId = stepToWorkId;
        }

        public override FSharpOption<string> Invoke(string d)
        {
            string workId = null;
            if (stepToWorkId.TryGetValue(d, out workId))
            {
                return FSharpOption<string>.Some(workId);
            }
            return null;
        }
    }

    /// <summary>
    /// A case-insensitive substring test. It is true if the note contains any one of five fixed
    /// phrases.
    /// </summary>
    internal sealed class IsResetRelatedNote : FSharpFunc<string, bool>
    {
        internal static readonly IsResetRelatedNote Instance = new IsResetRelatedNote();

        internal IsResetRelatedNote()
        {
        }

        public override bool Invoke(string c)
        {
            // These are plain substring matches, so "peer" also matches longer words that contain
            // it. A null note throws when Contains is called.
            if (c.Contains("terminal reset", StringComparison.OrdinalIgnoreCase)
                || c.Contains("peer", StringComparison.OrdinalIgnoreCase)
                || c.Contains("re-entry clears", StringComparison.OrdinalIgnoreCase)
                || c.Contains("reset on start", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return c.Contains("self-rearm", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Returns the list stored for the given key. A missing key throws KeyNotFoundException instead
    /// of returning an empty list.
    /// </summary>
    internal sealed class WorkExitStepsLookup : FSharpFunc<string, FSharpList<string>>
    {
        public Dictionary<string, FSharpList<string>> workExitStepIds;

        internal WorkExitStepsLookup(Dictionary<string, FSharpList<string>> workExitStepIds)
        {
            this.workExitStepIds = workExitStepIds;
        }

        public override FSharpList<string> Invoke(string sw)
        {
            return workExitStepIds[sw];
        }
    }

    /// <summary>
    /// True only when the note contains this one phrase, in any letter case.
    /// </summary>
    internal sealed class IsSkipWhenBypassNote : FSharpFunc<string, bool>
    {
        internal static readonly IsSkipWhenBypassNote Instance = new IsSkipWhenBypassNote();

        internal IsSkipWhenBypassNote()
        {
        }

        public override bool Invoke(string c)
        {
            return c.Contains("skip when bypass", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Indexer lookup that throws on a missing key, just like WorkExitStepsLookup.
    /// </summary>
    internal sealed class WorkEntryStepsLookup : FSharpFunc<string, FSharpList<string>>
    {
        public Dictionary<string, FSharpList<string>> workEntryStepIds;

        internal WorkEntryStepsLookup(Dictionary<string, FSharpList<string>> workEntryStepIds)
        {
            this.workEntryStepIds = workEntryStepIds;
        }

        public override FSharpList<string> Invoke(string sw)
        {
            return workEntryStepIds[sw];
        }
    }

    /// <summary>
    /// Does the same lookup as WorkEntryStepsLookup, in a separate closure type. It also throws on
    /// a missing key.
    /// </summary>
    internal sealed class WorkEntryStepsByWork : FSharpFunc<string, FSharpList<string>>
    {
        public Dictionary<string, FSharpList<string>> workEntryStepIds;

        internal WorkEntryStepsByWork(Dictionary<string, FSharpList<string>> workEntryStepIds)
        {
            this.workEntryStepIds = workEntryStepIds;
        }

        public override FSharpList<string> Invoke(string tw)
        {
            return workEntryStepIds[tw];
        }
    }

    /// <summary>
    /// Returns the term stored for the given key. A missing key throws KeyNotFoundException.
    /// </summary>
    internal sealed class WorkExitDoneTermLookup : FSharpFunc<string, GrafcetTerm>
    {
        public Dictionary<string, GrafcetTerm> workExitDoneTerm;

        internal WorkExitDoneTermLookup(Dictionary<string, GrafcetTerm> workExitDoneTerm)
        {
            this.workExitDoneTerm = workExitDoneTerm;
        }

        public override GrafcetTerm Invoke(string sw)
        {
            return workExitDoneTerm[sw];
        }
    }

    /// <summary>
    /// Only Item1 of the pair is checked, with ordinal, case-sensitive prefix tests. For example,
    /// ("U_e3", x) and ("tok_1", x) give false, ("L_2", x) gives false, and ("T1", x) and ("l_2",
    /// x) give true.
    /// </summary>
    internal sealed class IsNonLocalTransitionPair : FSharpFunc<Tuple<string, string>, bool>
    {
        internal static readonly IsNonLocalTransitionPair Instance = new IsNonLocalTransitionPair();

        internal IsNonLocalTransitionPair()
        {
        }

        public override bool Invoke(Tuple<string, string> tupledArg)
        {
            string key = tupledArg.Item1;
            // The first two prefixes give false before the third is tested. A key reaches the "L_"
            // test only when it has neither of them.
            if (!key.StartsWith("U_e", StringComparison.Ordinal) && !key.StartsWith("tok_", StringComparison.Ordinal))
            {
                return !key.StartsWith("L_", StringComparison.Ordinal);
            }
            return false;
        }
    }

    /// <summary>
    /// An ordinal, case-sensitive prefix test that needs the trailing space. "nominal run" gives
    /// false, while "Nominal run" and a bare "nominal" give true.
    /// </summary>
    internal sealed class IsNotNominalNote : FSharpFunc<string, bool>
    {
        internal static readonly IsNotNominalNote Instance = new IsNotNominalNote();

        internal IsNotNominalNote()
        {
        }

        public override bool Invoke(string c)
        {
            return !c.StartsWith("nominal ", StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Pairs each step with its own stepId, for building collections keyed by step id.
    /// </summary>
    internal sealed class StepKeyPairMapper : FSharpFunc<GrafcetStep, Tuple<string, GrafcetStep>>
    {
        internal static readonly StepKeyPairMapper Instance = new StepKeyPairMapper();

        internal StepKeyPairMapper()
        {
        }

        public override Tuple<string, GrafcetStep> Invoke(GrafcetStep s)
        {
            return new Tuple<string, GrafcetStep>(s.stepId, s);
        }
    }

    /// <summary>
    /// Looks a step id up in the captured map. A missing id returns None without calling
    /// DecorateStepWithNotes. A found id returns whatever DecorateStepWithNotes gives for that id
    /// and the found option.
    /// </summary>
    internal sealed class StepByIdResolver : FSharpFunc<string, FSharpOption<GrafcetStep>>
    {
        public GrafcetSemanticModel model;
        public string normLang;
        public FSharpMap<string, GrafcetStep> stepMap;

        internal StepByIdResolver(GrafcetSemanticModel model, string normLang, FSharpMap<string, GrafcetStep> stepMap)
        {
            this.model = model;
            this.normLang = normLang;
            this.stepMap = stepMap;
        }

        public override FSharpOption<GrafcetStep> Invoke(string sid)
        {
            FSharpOption<GrafcetStep> maybeStep = MapModule.TryFind<string, GrafcetStep>(sid, stepMap);
            if (maybeStep == null)
            {
                return null;
            }
            return DecorateStepWithNotes(model, normLang, sid, maybeStep, null);
        }
    }

    /// <summary>
    /// Matches a transition that has exactly one source step and exactly one target step. F# list
    /// equality is structural, so a transition from [S1; S2] never matches FromStepId "S1".
    /// </summary>
    internal sealed class TransitionEndpointMatcher : FSharpFunc<GrafcetTransition, bool>
    {
        public string FromStepId;
        public string ToStepId;

        internal TransitionEndpointMatcher(string fromStepId, string toStepId)
        {
            FromStepId = fromStepId;
            ToStepId = toStepId;
        }

        public override bool Invoke(GrafcetTransition t)
        {
            FSharpList<string> actual = t.fromStepsValue;
            FSharpList<string> expected = FSharpList<string>.Cons(FromStepId, FSharpList<string>.Empty);
            // The target list is only compared when the source list matches, so a mismatch on the
            // source side returns false at once.
            if (actual.Equals(expected, LanguagePrimitives.GenericEqualityComparer))
            {
                actual = t.toStepsValue;
                expected = FSharpList<string>.Cons(ToStepId, FSharpList<string>.Empty);
                return actual.Equals(expected, LanguagePrimitives.GenericEqualityComparer);
            }
            return false;
        }
    }

    /// <summary>
    /// Finds the first transition in chart order that links Item1 to Item2. It returns a rebuilt
    /// copy, and the chart's own transition is left as it was.
    /// </summary>
    internal sealed class StandardLinkTransitionFinder : FSharpFunc<Tuple<string, string, bool>, FSharpOption<GrafcetTransition>>
    {
        public GrafcetPartialChart chart;

        internal StandardLinkTransitionFinder(GrafcetPartialChart chart)
        {
            this.chart = chart;
        }

        public override FSharpOption<GrafcetTransition> Invoke(Tuple<string, string, bool> tupledArg)
        {
            string fromStepId = tupledArg.Item1;
            string toStepId = tupledArg.Item2;
            // This flag replaces the found transition's value in the same constructor position of
            // the copy.
            bool flag = tupledArg.Item3;
            FSharpOption<GrafcetTransition> found = ListModule.TryFind<GrafcetTransition>(
                new TransitionEndpointMatcher(fromStepId, toStepId),
                chart.transitionsValue);
            // With no matching link, the result is None and nothing is built.
            if (found == null)
            {
                return null;
            }
            GrafcetTransition f = found.Value;
            // The copy keeps every field of the found transition except three. The topology is
            // forced to StandardLink, the flag comes from the tuple, and the list after
            // workUidOptValue is replaced by an empty list.
            return FSharpOption<GrafcetTransition>.Some(new GrafcetTransition(
                f.transitionIdValue,
                f.chartIdValue,
                GrafcetTransitionTopology.StandardLink,
                f.fromStepsValue,
                f.toStepsValue,
                f.receptivityValue,
                f.actionsValue,
                flag,
                f.priorityOptValue,
                f.edgeUidOptValue,
                f.edgeIndexOptValue,
                f.workUidOptValue,
                FSharpList<string>.Empty,
                f.aasScdPath,
                f.internalElementId,
                f.plcopenSfc));
        }
    }

    /// <summary>
    /// Chooses how a chart is carried forward, by its category. Macro-expansion charts give None,
    /// operating-mode charts are rebuilt by BuildLocalizedChart, and all others go through
    /// RenderChartWithMacroTargets.
    /// </summary>
    internal sealed class MacroChartFilter : FSharpFunc<GrafcetPartialChart, FSharpOption<GrafcetPartialChart>>
    {
        public GrafcetSemanticModel model;
        public string normLang;
        public Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById;
        public Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId;
        public FSharpFunc<GrafcetStep, string> formatMacroTargetWithAddr;

        internal MacroChartFilter(
            GrafcetSemanticModel model,
            string normLang,
            Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById,
            Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId,
            FSharpFunc<GrafcetStep, string> formatMacroTargetWithAddr)
        {
            this.model = model;
            this.normLang = normLang;
            this.finishStepInfoById = finishStepInfoById;
            this.macroInfoByStepId = macroInfoByStepId;
            this.formatMacroTargetWithAddr = formatMacroTargetWithAddr;
        }

        public override FSharpOption<GrafcetPartialChart> Invoke(GrafcetPartialChart chart)
        {
            string category = chart.categoryValue;
            // string.Equals is ordinal and case-sensitive here. Only exact category text matches,
            // and a null category falls through to the last branch.
            if (string.Equals(category, "MACRO_EXPANSION"))
            {
                return null;
            }
            if (string.Equals(category, "OPERATING_MODES"))
            {
                return FSharpOption<GrafcetPartialChart>.Some(BuildLocalizedChart(model, normLang, chart));
            }
            // Every category other than the two named above, including an unknown one, is rendered
            // with the captured macro and finish-step data.
            return FSharpOption<GrafcetPartialChart>.Some(
                RenderChartWithMacroTargets(normLang, finishStepInfoById, macroInfoByStepId, formatMacroTargetWithAddr, chart));
        }
    }
}
