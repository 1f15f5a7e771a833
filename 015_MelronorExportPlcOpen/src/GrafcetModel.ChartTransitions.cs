/*
 * Builds GRAFCET transitions for a chart and appends them to a list owned by the caller.
 * AddChartTransitions sends an edge to AddWorkTransitions when it targets exactly one work that
 * has an authored declaration, and to AddStartStepTransition otherwise. Both paths share the
 * globalTransSeq reference, so transition ids keep counting across calls. AddPitTransition adds
 * one transition whose receptivity is its trigger combined with a token guard from
 * BuildWorkTokenGuard. The remaining helpers test whether a string occurs in an F# list.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetModel
    {
        /// <summary>
        /// The arguments besides targetWorkIds are passed unchanged to whichever builder is chosen,
        /// and startStepIdsOf is used only on the start-step path.
        /// </summary>
        internal static void AddChartTransitions(
            ControlProjectIr ir,
            FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks,
            FSharpMap<string, Tuple<string, string>> stepPairByWorkId,
            FSharpMap<string, IrWork> workById,
            Dictionary<string, FSharpList<Tuple<IrCallSpec, GrafcetStep, string>>> macroStepsByWorkId,
            string chartId,
            List<GrafcetTransition> transitions,
            FSharpFunc<string, FSharpList<string>> startStepIdsOf,
            FSharpRef<int> globalTransSeq,
            FSharpList<string> upstreamStepIds,
            FSharpList<string> targetWorkIds,
            GrafcetTerm baseReceptivity,
            FSharpList<Tuple<string, string>> txActions,
            bool isBackLoop,
            FSharpOption<int> prioOpt,
            FSharpOption<string> edgeUidOpt,
            FSharpOption<int> edgeIdxOpt,
            FSharpList<string> comments,
            bool isSourceTransition)
        {
            // This is true only for a list of exactly one element, because a one-element list's
            // tail is the empty list, whose own TailOrNull is null. With zero targets or several
            // targets, control falls through to the start-step path.
            if (targetWorkIds.TailOrNull != null && targetWorkIds.TailOrNull.TailOrNull == null)
            {
                string wid = targetWorkIds.HeadOrDefault;
                // The F# map indexer throws KeyNotFoundException if wid has no entry in workById.
                IrWork tW = workById[wid];
                if (findAuthoredWorkParam(ir, authoredWorks, tW) != null)
                {
                    // For an authored target, the whole edge goes to AddWorkTransitions and the
                    // start-step path is skipped.
                    AddWorkTransitions(ir, authoredWorks, stepPairByWorkId, workById, macroStepsByWorkId, chartId, transitions, upstreamStepIds, baseReceptivity, txActions, isBackLoop, prioOpt, edgeUidOpt, edgeIdxOpt, comments, isSourceTransition, wid, globalTransSeq, null);
                    return;
                }
            }
            // This is reached for empty or multi-target lists and for a single target with no
            // authored declaration.
            AddStartStepTransition(ir, chartId, transitions, startStepIdsOf, upstreamStepIds, targetWorkIds, baseReceptivity, txActions, isBackLoop, prioOpt, edgeUidOpt, edgeIdxOpt, comments, isSourceTransition, globalTransSeq, null);
        }

        internal static bool ContainsTextInList<T>(string value, T e, FSharpList<string> xs1)
        {
            // The loop walks the F# list node by node. The empty terminator has a null TailOrNull,
            // so an empty list returns false at once. string.Equals compares ordinally and
            // case-sensitively.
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

        internal static bool ContainsEntryText<T>(string value, T e, FSharpList<string> xs1)
        {
            // This is the same ordinal linear scan as ContainsTextInList.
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

        internal static bool ContainsPreviousWorkId<T>(string prevWid, T e, FSharpList<string> xs1)
        {
            // This is the same scan, here matching a previous work id.
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(prevWid, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        internal static GrafcetTerm BuildWorkTokenGuard(ControlProjectIr ir, FSharpMap<string, IrWork> workById, string wid)
        {
            // A guard is added only when the project has at least one product and the work is not
            // an origin work. For example, if cleanChartToken returns Press, the term is tok_Press
            // = 0.
            if (ir.Products.TailOrNull != null && !workById[wid].IsOriginWork)
            {
                return GrafcetTerm.NewGtNumericCompare("=", "tok_" + cleanChartToken(workById[wid].SourceName), "0");
            }
            // When there are no products, or the work is an origin work, the constant true adds no
            // condition to the conjunction.
            return GrafcetTerm.GtConstTrue;
        }

        internal static void AddPitTransition(
            ControlProjectIr ir,
            FSharpMap<string, Tuple<string, string>> stepPairByWorkId,
            FSharpMap<string, IrWork> workById,
            string chartId,
            List<GrafcetTransition> transitions,
            FSharpRef<int> globalTransSeq,
            string targetWid,
            GrafcetTerm triggerTerm,
            FSharpOption<string> edgeUidOpt,
            FSharpOption<int> edgeIdxOpt,
            string comment)
        {
            // This uses the second step of the target work's pair, and the indexer throws if
            // targetWid has no pair.
            string fStepId = stepPairByWorkId[targetWid].Item2;
            // The same id also builds the variable path and the UUID seed below.
            string trId = mkTransitionId(globalTransSeq, null);
            // The receptivity is the trigger ANDed with the target's token guard. The transition
            // has no actions, is not a back loop, has no priority, and is tagged with the target
            // work's Uid and the single comment.
            transitions.Add(new GrafcetTransition(
                trId,
                chartId,
                GrafcetTransitionTopology.PitTransition,
                FSharpList<string>.Cons(fStepId, FSharpList<string>.Empty),
                FSharpList<string>.Empty,
                GrafcetTermOps.mkAnd(FSharpList<GrafcetTerm>.Cons(triggerTerm, FSharpList<GrafcetTerm>.Cons(BuildWorkTokenGuard(ir, workById, targetWid), FSharpList<GrafcetTerm>.Empty))),
                FSharpList<Tuple<string, string>>.Empty,
                false,
                null,
                edgeUidOpt,
                edgeIdxOpt,
                FSharpOption<string>.Some(workById[targetWid].Uid),
                FSharpList<string>.Cons(comment, FSharpList<string>.Empty),
                "SequenceControlData.Transitions." + trId,
                deterministicUuid(ir.ProjectUid, "tr-pit-" + trId),
                PlcopenSfcClass.NewLoweredFrom60848("PitTransition (explicit Finish reset)")));
        }

        internal static bool HasMatchingTextItem<T>(string value, T e, FSharpList<string> xs1)
        {
            // This is again the ordinal scan used by ContainsTextInList, returning false for an
            // empty list.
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
