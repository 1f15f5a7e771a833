/*
 * Helpers for exporting control charts as PLCopen SFC data. computeTrueBackEdgeUids and
 * DetectForcingCycles run depth-first searches that share a colour map: 0 for unvisited, 1 for on
 * the current path and 2 for finished. ContainsForbiddenToken and TermContainsForbiddenToken check
 * guard text against a caller-supplied regex, but only for text the guard parser rejects.
 * GetEntryStepIds feeds AddWorkTransitions, which, like AddStartStepTransition, appends to a
 * caller-owned transition list. Each transition draws its name from the shared globalTransSeq
 * counter, so the order of calls decides the numbering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Melronor.Core;
using Melronor.Export;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetModel
{
    /// <summary>
    /// Builds an adjacency list over the chart's works and lets CollectBackEdges collect edge uids
    /// from a depth-first search. Edges come from edge groups that are not explicit resets, with
    /// one entry per source-target pair, and only when both ends are works of this chart. Each
    /// entry keeps the target and the owning group's uid, so a group with 2 sources and 3 targets
    /// adds 6 entries that share one uid.
    /// </summary>
    internal static FSharpSet<string> computeTrueBackEdgeUids(FSharpList<IrWork> worksInChart, FSharpList<IrEdgeGroup> edgesInChart)
    {
        // Only the keys of this map are read, to test whether a target belongs to the chart. If
        // two works share an id, the later index wins, which does not matter for that test.
        FSharpMap<string, int> indexMap = MapModule.OfList<string, int>(
            ListModule.MapIndexed<IrWork, Tuple<string, int>>(
                FSharpFunc<int, FSharpFunc<IrWork, Tuple<string, int>>>.FromConverter(
                    (int idx) => FSharpFunc<IrWork, Tuple<string, int>>.FromConverter(
                        (IrWork w) => Tuple.Create(w.Id, idx))),
                worksInChart));
        var adj = new Dictionary<string, List<Tuple<string, string>>>(StringComparer.Ordinal);
        foreach (IrWork wi in worksInChart)
        {
            // Every chart work gets a list, even an empty one, so the search can index adj by any
            // work id without a missing-key failure.
            adj[wi.Id] = new List<Tuple<string, string>>();
        }

        foreach (IrEdgeGroup eg in edgesInChart)
        {
            if (!eg.IsExplicitReset)
            {
                foreach (EndpointItem src in eg.Sources)
                {
                    foreach (EndpointItem tgt in eg.Targets)
                    {
                        if (adj.ContainsKey(src.Ref) && indexMap.ContainsKey(tgt.Ref))
                        {
                            adj[src.Ref].Add(Tuple.Create(tgt.Ref, eg.Uid));
                        }
                    }
                }
            }
        }

        var color = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (IrWork wi in worksInChart)
        {
            color[wi.Id] = 0;
        }

        var result = new HashSet<string>(StringComparer.Ordinal);
        // Starts the search from works sorted by DeclarationOrderSelector.Shared3, so which edge
        // of a cycle counts as the back edge is fixed by that key and not by list order.
        FSharpList<IrWork> sortedWorks = ListModule.SortBy<IrWork, int>(DeclarationOrderSelector.Shared3, worksInChart);
        foreach (IrWork w in sortedWorks)
        {
            // Starts a search only from works still at colour 0. Works reached from an earlier
            // root are skipped.
            if (color[w.Id] == 0)
            {
                CollectBackEdges(adj, color, result, w.Id);
            }
        }

        return new FSharpSet<string>(result);
    }

    /// <summary>
    /// Returns true only when the text fails to parse with the flag false and also with the flag
    /// true, and the regex then matches it. Text that parses either way is never flagged, whatever
    /// it contains.
    /// </summary>
    internal static bool ContainsForbiddenToken(Regex forbiddenTokenRx, string text)
    {
        FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> parseImmediateResult = Melronor.Core.GuardExpressions.parse(false, text);
        if (parseImmediateResult.IsError)
        {
            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> parseDelayedResult = Melronor.Core.GuardExpressions.parse(true, text);
            if (parseDelayedResult.IsError)
            {
                return forbiddenTokenRx.IsMatch(text);
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Walks a guard term. Single-child wrappers (rising edge, falling edge, not, time delay) are
    /// unwrapped in the loop rather than by recursion. And and Or recurse into their children
    /// through containsForbidden, and an empty list gives false. Boolean variables and both sides
    /// of a numeric compare are checked as text, and any other tag gives false.
    /// </summary>
    internal static bool TermContainsForbiddenToken(Regex forbiddenTokenRx, GrafcetTerm term)
    {
        FSharpFunc<GrafcetTerm, bool> containsForbidden;
        while (true)
        {
            containsForbidden = FSharpFunc<GrafcetTerm, bool>.FromConverter(
                (GrafcetTerm t) => TermContainsForbiddenToken(forbiddenTokenRx, t));
            switch (term.Tag)
            {
                case GrafcetTerm.Tags.GtBoolVar:
                    {
                        GrafcetTerm.GtBoolVar boolVar = (GrafcetTerm.GtBoolVar)term;
                        return ContainsForbiddenToken(forbiddenTokenRx, boolVar._symbol);
                    }
                case GrafcetTerm.Tags.GtNumericCompare:
                    {
                        GrafcetTerm.GtNumericCompare compare = (GrafcetTerm.GtNumericCompare)term;
                        string rhs0 = compare._rhsText;
                        string lhs0 = compare._lhsText;
                        // The left side is checked first and the right side only if the left is
                        // clean.
                        if (ContainsForbiddenToken(forbiddenTokenRx, lhs0))
                        {
                            return true;
                        }
                        else
                        {
                            return ContainsForbiddenToken(forbiddenTokenRx, rhs0);
                        }
                    }
                case GrafcetTerm.Tags.GtRisingEdge:
                    {
                        term = ((GrafcetTerm.GtRisingEdge)term).item;
                        continue;
                    }
                case GrafcetTerm.Tags.GtFallingEdge:
                    {
                        term = ((GrafcetTerm.GtFallingEdge)term).item;
                        continue;
                    }
                case GrafcetTerm.Tags.GtNot:
                    {
                        term = ((GrafcetTerm.GtNot)term).item;
                        continue;
                    }
                case GrafcetTerm.Tags.GtTimeDelay:
                    {
                        term = ((GrafcetTerm.GtTimeDelay)term)._condition;
                        continue;
                    }
                case GrafcetTerm.Tags.GtAnd:
                    {
                        FSharpList<GrafcetTerm> ts0 = ((GrafcetTerm.GtAnd)term).item;
                        return ListModule.Exists<GrafcetTerm>(containsForbidden, ts0);
                    }
                case GrafcetTerm.Tags.GtOr:
                    {
                        FSharpList<GrafcetTerm> ts1 = ((GrafcetTerm.GtOr)term).item;
                        return ListModule.Exists<GrafcetTerm>(containsForbidden, ts1);
                    }
                default:
                    {
                        return false;
                    }
            }
        }
    }

    /// <summary>
    /// Recursive three-colour search over a forcing graph. Reaching a neighbour at colour 1 means
    /// an edge back into the current path, and it is recorded as a "u -&gt; v" message. fColor must
    /// hold an entry for every neighbour, and fAdj one for every visited node, or the lookups
    /// throw.
    /// </summary>
    internal static void DetectForcingCycles(List<string> forcingViolations, Dictionary<string, List<string>> fAdj, Dictionary<string, int> fColor, string u)
    {
        fColor[u] = 1;
        List<string> neighbors = fAdj[u];
        foreach (string v in neighbors)
        {
            if (fColor[v] == 1)
            {
                // One message is added for each back edge found. A cycle reachable along several
                // paths can produce more than one message.
                forcingViolations.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Forcing hierarchy cycle detected: %s -> %s.")).Invoke(
                        u).Invoke(v));
            }
            else if (fColor[v] == 0)
            {
                DetectForcingCycles(forcingViolations, fAdj, fColor, v);
            }
        }
        // Marked finished only after all neighbours, so a later visit that reaches u is not taken
        // for a cycle.
        fColor[u] = 2;
    }

    /// <summary>
    /// Gathers ids from mutex partners first, then from passive-resource peers. Duplicates are
    /// removed, with the first occurrence kept in place, and ids that are not in workById are
    /// dropped. For example, mutex partners [B, C] and peers [C, X] give [B, C, X], then [B, C] if
    /// X is unknown.
    /// </summary>
    internal static FSharpList<string> GetConflictingWorkIds(ControlProjectIr ir, FSharpMap<string, IrWork> workById, string wid)
    {
        FSharpList<string> fromMx = ListModule.Collect<IrMutex, string>(
            new MutexPartnerLookup(wid),
            ir.Mutexes);
        FSharpList<string> fromPeers = ListModule.Map<IrWork, string>(
            WorkIdSelector2.Instance,
            PassiveSystemResources.peers(ir, wid));
        return ListModule.Filter<string>(
            FSharpFunc<string, bool>.FromConverter(
                (string id) => workById.ContainsKey(id)),
            ListModule.Distinct<string>(
                Operators.op_Append<string>(fromMx, fromPeers)));
    }

    /// <summary>
    /// Linear scan with ordinal string equality. It stops at the empty list, so an empty list gives
    /// false. The four helpers below follow the same pattern.
    /// </summary>
    internal static bool ListHasValue<T>(string t, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(t, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Pairs each zone mutex with its position in ir.ZoneMutexes before ZoneTargetTermMapper picks
    /// the ones that yield a term. Mutexes it rejects are left out, and the rest keep their order.
    /// </summary>
    internal static FSharpList<GrafcetTerm> BuildZoneMutexTerms(ControlProjectIr ir, FSharpList<string> targets)
    {
        return ListModule.Choose<Tuple<int, IrZoneMutex>, GrafcetTerm>(
            new ZoneTargetTermMapper(targets),
            ListModule.MapIndexed<IrZoneMutex, Tuple<int, IrZoneMutex>>(
                FSharpFunc<int, FSharpFunc<IrZoneMutex, Tuple<int, IrZoneMutex>>>.FromConverter(
                    (int idx) => FSharpFunc<IrZoneMutex, Tuple<int, IrZoneMutex>>.FromConverter(
                        (IrZoneMutex zm) => Tuple.Create(idx, zm))),
                ir.ZoneMutexes));
    }

    /// <summary>
    /// With no effective interlocks the guard is the constant true. Otherwise each interlock spec
    /// is turned into a term by InterlockGuardParser, and all of them are joined with AND.
    /// </summary>
    internal static GrafcetTerm BuildWorkInterlockTerm(ControlProjectIr ir, IrWork w)
    {
        FSharpList<Tuple<IrWork, IrInterlockSpec>> skipAt = IrSafetyInterlock.effectiveWorkInterlocks(ir, w);
        // An empty F# list has a null tail, so this is the empty-list test.
        if (skipAt.TailOrNull == null)
        {
            return GrafcetTerm.GtConstTrue;
        }
        else
        {
            return GrafcetTermOps.mkAnd(ListModule.Map<Tuple<IrWork, IrInterlockSpec>, GrafcetTerm>(
                new InterlockGuardParser(ir),
                skipAt));
        }
    }

    internal static bool ListHasPeer<T>(string peer, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(peer, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }

    internal static bool ListHasPoint<T>(string pt, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(pt, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }

    internal static bool ListHasPath<T>(string pt, T e, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(pt, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }

    internal static bool ListHasItemValue<T>(string value, T e, FSharpList<string> xs1)
    {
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

    /// <summary>
    /// The work's entry step comes first. If the work has macro-step entries, it is followed by the
    /// step ids of entries that pass RootCallPredicate. If none pass, the first entry's step id is
    /// used instead, so the result has at least two ids whenever macro entries exist. For example,
    /// three entries with two passing give [entry, s1, s2]. The wid must be in stepPairByWorkId, or
    /// the indexer throws.
    /// </summary>
    internal static FSharpList<string> GetEntryStepIds(FSharpMap<string, Tuple<string, string>> stepPairByWorkId, Dictionary<string, FSharpList<Tuple<IrCallSpec, GrafcetStep, string>>> macroStepsByWorkId, string wid)
    {
        Tuple<string, string> pair = stepPairByWorkId[wid];
        string entryStepId = pair.Item1;
        FSharpList<Tuple<IrCallSpec, GrafcetStep, string>> innerOpt = default(FSharpList<Tuple<IrCallSpec, GrafcetStep, string>>);
        if (macroStepsByWorkId.TryGetValue(wid, out innerOpt) && innerOpt.TailOrNull != null)
        {
            FSharpList<Tuple<IrCallSpec, GrafcetStep, string>> inner = innerOpt;
            FSharpList<string> innerSfIds = ListModule.Map<Tuple<IrCallSpec, GrafcetStep, string>, string>(
                FSharpFunc<Tuple<IrCallSpec, GrafcetStep, string>, string>.FromConverter(
                    (Tuple<IrCallSpec, GrafcetStep, string> entry) => entry.Item2.stepId),
                ListModule.Filter<Tuple<IrCallSpec, GrafcetStep, string>>(
                    RootCallPredicate.Instance,
                    inner));
            string head = entryStepId;
            FSharpList<string> tail = (innerSfIds.TailOrNull == null
                ? FSharpList<string>.Cons(inner.Head.Item2.stepId, FSharpList<string>.Empty)
                : innerSfIds);
            return FSharpList<string>.Cons(head, tail);
        }
        else
        {
            return FSharpList<string>.Cons(entryStepId, FSharpList<string>.Empty);
        }
    }

    /// <summary>
    /// Emits two transitions for one work, with the same upstream steps, actions, priority and edge
    /// data. The normal one fires on baseReceptivity AND NOT skipWhen and leads to the work's entry
    /// steps. The skip one fires on baseReceptivity AND skipWhen and goes straight to the exit
    /// step. Because the two conditions exclude each other, at most one can fire.
    /// </summary>
    internal static void AddWorkTransitions(ControlProjectIr ir, FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks, FSharpMap<string, Tuple<string, string>> stepPairByWorkId, FSharpMap<string, IrWork> workById, Dictionary<string, FSharpList<Tuple<IrCallSpec, GrafcetStep, string>>> macroStepsByWorkId, string chartId, List<GrafcetTransition> transitions, FSharpList<string> upstreamStepIds, GrafcetTerm baseReceptivity, FSharpList<Tuple<string, string>> txActions, bool isBackLoop, FSharpOption<int> prioOpt, FSharpOption<string> edgeUidOpt, FSharpOption<int> edgeIdxOpt, FSharpList<string> comments, bool isSourceTransition, string singleWid, FSharpRef<int> globalTransSeq, Unit unitVar)
    {
        // skipWhen is parsed from the work's authored parameter with the project's language
        // version. Both transitions use the same parsed term.
        GrafcetTerm skipWhen = GrafcetTermOps.parseGuardString(ir.LanguageVersion, findAuthoredWorkParam(ir, authoredWorks, workById[singleWid]).Value);
        Tuple<string, string> pair = stepPairByWorkId[singleWid];
        string exitStepId = pair.Item2;
        FSharpList<string> upStepIds = GetEntryStepIds(stepPairByWorkId, macroStepsByWorkId, singleWid);
        // Each call to mkTransitionId takes the next number from the shared sequence, so the two transitions
        // get different names. Their UUIDs come from the project uid and the name, so they stay
        // the same across runs.
        string nm = mkTransitionId(globalTransSeq, default(Unit));
        GrafcetTransitionTopology topoArgVarSkip;
        // A source transition keeps its own topology. Otherwise more than one entry step, as when
        // macro steps add ids, makes the normal body a simultaneous fork. A single entry step
        // makes it a selection branch alongside the skip transition.
        if (isSourceTransition)
        {
            topoArgVarSkip = GrafcetTransitionTopology.SourceTransition;
        }
        else if (upStepIds.Length > 1)
        {
            topoArgVarSkip = GrafcetTransitionTopology.SimultaneousFork;
        }
        else
        {
            topoArgVarSkip = GrafcetTransitionTopology.SelectionBranch;
        }
        transitions.Add(new GrafcetTransition(nm, chartId, topoArgVarSkip, upstreamStepIds, upStepIds, GrafcetTermOps.mkAnd(FSharpList<GrafcetTerm>.Cons(baseReceptivity, FSharpList<GrafcetTerm>.Cons(GrafcetTermOps.mkNot(skipWhen), FSharpList<GrafcetTerm>.Empty))), txActions, isBackLoop, prioOpt, edgeUidOpt, edgeIdxOpt, FSharpOption<string>.Some(workById[singleWid].Uid), Operators.op_Append<string>(comments, FSharpList<string>.Cons("normal body (skip_when = 0)", FSharpList<string>.Empty)), PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SequenceControlData.Transitions.%s")).Invoke(
                nm), deterministicUuid(ir.ProjectUid, "tr-" + nm), isSourceTransition ? PlcopenSfcClass.NewLoweredFrom60848("SourceTransition") : PlcopenSfcClass.DirectSfc61131_10));
        // Drawn after the normal transition is added, so the skip transition always takes the next
        // sequence number.
        string nmSkip = mkTransitionId(globalTransSeq, default(Unit));
        string skipExitStepId = exitStepId;
        GrafcetTransitionTopology topoArgVarSkip_1;
        if (isSourceTransition)
        {
            topoArgVarSkip_1 = GrafcetTransitionTopology.SourceTransition;
        }
        else
        {
            // The skip path has exactly one downstream step, so it is never a fork.
            topoArgVarSkip_1 = GrafcetTransitionTopology.SelectionBranch;
        }
        transitions.Add(new GrafcetTransition(nmSkip, chartId, topoArgVarSkip_1, upstreamStepIds, FSharpList<string>.Cons(skipExitStepId, FSharpList<string>.Empty), GrafcetTermOps.mkAnd(FSharpList<GrafcetTerm>.Cons(baseReceptivity, FSharpList<GrafcetTerm>.Cons(skipWhen, FSharpList<GrafcetTerm>.Empty))), txActions, isBackLoop, prioOpt, edgeUidOpt, edgeIdxOpt, FSharpOption<string>.Some(workById[singleWid].Uid), Operators.op_Append<string>(comments, FSharpList<string>.Cons("skip when bypass -> Finish directly", FSharpList<string>.Empty)), PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SequenceControlData.Transitions.%s")).Invoke(
                nmSkip), deterministicUuid(ir.ProjectUid, "tr-" + nmSkip), isSourceTransition ? PlcopenSfcClass.NewLoweredFrom60848("SourceTransition") : PlcopenSfcClass.DirectSfc61131_10));
    }

    /// <summary>
    /// Emits one transition whose downstream steps are the start steps of every target work,
    /// concatenated in target order. It carries baseReceptivity unchanged and no owning work uid.
    /// </summary>
    internal static void AddStartStepTransition(ControlProjectIr ir, string chartId, List<GrafcetTransition> transitions, FSharpFunc<string, FSharpList<string>> startStepIdsOf, FSharpList<string> upstreamStepIds, FSharpList<string> targetWorkIds, GrafcetTerm baseReceptivity, FSharpList<Tuple<string, string>> txActions, bool isBackLoop, FSharpOption<int> prioOpt, FSharpOption<string> edgeUidOpt, FSharpOption<int> edgeIdxOpt, FSharpList<string> comments, bool isSourceTransition, FSharpRef<int> globalTransSeq, Unit unitVar)
    {
        FSharpList<string> downStepIds = ListModule.Collect<string, string>(startStepIdsOf, targetWorkIds);
        string nm = mkTransitionId(globalTransSeq, default(Unit));
        GrafcetTransitionTopology topoArgVar;
        // Topology is chosen in order: source, then fork-join when both sides have more than one
        // step, then join, then fork, then selection when a priority is given, else a standard
        // link. For example, 2 upstream steps and 1 target with 1 start step give
        // SimultaneousJoin.
        if (isSourceTransition)
        {
            topoArgVar = GrafcetTransitionTopology.SourceTransition;
        }
        else if (upstreamStepIds.Length > 1 && downStepIds.Length > 1)
        {
            topoArgVar = GrafcetTransitionTopology.SimultaneousForkJoin;
        }
        else if (upstreamStepIds.Length > 1)
        {
            topoArgVar = GrafcetTransitionTopology.SimultaneousJoin;
        }
        else if (downStepIds.Length > 1)
        {
            topoArgVar = GrafcetTransitionTopology.SimultaneousFork;
        }
        else if (prioOpt != null)
        {
            topoArgVar = GrafcetTransitionTopology.SelectionBranch;
        }
        else
        {
            topoArgVar = GrafcetTransitionTopology.StandardLink;
        }
        transitions.Add(new GrafcetTransition(nm, chartId, topoArgVar, upstreamStepIds, downStepIds, baseReceptivity, txActions, isBackLoop, prioOpt, edgeUidOpt, edgeIdxOpt, null, comments, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SequenceControlData.Transitions.%s")).Invoke(
                nm), deterministicUuid(ir.ProjectUid, "tr-" + nm), isSourceTransition ? PlcopenSfcClass.NewLoweredFrom60848("SourceTransition") : PlcopenSfcClass.DirectSfc61131_10));
    }
}
