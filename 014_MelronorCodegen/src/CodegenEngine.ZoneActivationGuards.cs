/*
 * Emits Structured Text fragments that count the active works of a zone and build the guard and
 * exclusion conditions under which a work may start. The two counter builders reset a per-zone
 * ZM_<zi>_ACTIVE variable and then write one IF line per member. BuildGuardExpression and
 * AppendExclusionTerms turn peer maps keyed by work id into conjunctions of W_<id>_… signal tests.
 * EdgesConflict compares two edge groups through shared works, shared transfer sources and a
 * per-work predicate. All text comes from F# printf formats applied through curried InvokeFast
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    /// <summary>
    /// Counts members that are already running (PHASE_SNAP = 1) or hold an admission reservation.
    /// It does not count members that are only about to start.
    /// </summary>
    internal static void AppendActiveCounters(
        StringBuilder sb, 
        int zi, 
        FSharpList<string> members
    )
    {
        // The reset is written before any increment line, so the emitted code recounts from zero
        // instead of accumulating across runs; an empty member list leaves only this line.
        sb.AppendLine(
            PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ZM_%d_ACTIVE := 0;")
            )
            .Invoke(zi)
        );
        foreach (string member in members)
        {
            string memberId = safeStId(member);
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> format =
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<string, string, int, int>>("IF (W_%s_PHASE_SNAP = 1) OR W_%s_ADMISSION_RESERVED THEN ZM_%d_ACTIVE := ZM_%d_ACTIVE + 1; END_IF;")
                );
            sb.AppendLine(
                FSharpFunc<string, string>.InvokeFast<int, int, string>(
                    new CodegenEngine.CounterLineFormatter(format),
                    memberId, memberId, zi, zi
                )
            );
        }
    }

    /// <summary>
    /// Like AppendActiveCounters, but a member also counts when it would start in this scan. That
    /// means it is idle with START_SIG, or self-rearming without RESET_SIG, while its WHEN and
    /// WHILE conditions and GLOBAL_GATE_SNAP all hold.
    /// </summary>
    internal static void AppendZoneActivation(
        StringBuilder sb, 
        int zi, 
        FSharpList<string> members
    )
    {
        sb.AppendLine(
            PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ZM_%d_ACTIVE := 0;")
            )
            .Invoke(zi)
        );
        foreach (string member in members)
        {
            string memberId = safeStId(member);
            CodegenEngine.ActivationLineFormatter formatter = new CodegenEngine.ActivationLineFormatter(
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string, Tuple<int, int>>>("IF (W_%s_PHASE_SNAP = 1) OR (((W_%s_PHASE_SNAP = 0 AND W_%s_START_SIG) OR (W_%s_SELF_REARM AND NOT W_%s_RESET_SIG)) AND W_%s_WHEN_OK AND W_%s_WHILE_OK AND GLOBAL_GATE_SNAP) THEN ZM_%d_ACTIVE := ZM_%d_ACTIVE + 1; END_IF;")
                )
            );
            // The nine holes are filled in two steps: the inner call supplies the first five ids,
            // and the outer call supplies the remaining two ids and the zone index twice.
            sb.AppendLine(
                FSharpFunc<string, string>.InvokeFast<int, int, string>(
                    FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>(
                        formatter, memberId, memberId, memberId, memberId, memberId
                    ), 
                    memberId, memberId, zi, zi
                )
            );
        }
    }

    /// <summary>
    /// Linear ordinal search over an F# list; returns false for an empty list and never reads
    /// context.
    /// </summary>
    internal static bool ContainsTerm<T>(string value, T context, FSharpList<string> items)
    {
        FSharpList<string> current = items;
        // The empty list node is the only one whose TailOrNull is null, so the loop visits every
        // element and stops before reading the sentinel's head.
        while (current.TailOrNull != null)
        {
            if (string.Equals(value, current.HeadOrDefault))
            {
                return true;
            }
            current = current.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Builds the start guard for one work as a single conjunction, with passive-resource terms
    /// first, then mutex terms, then zone terms.
    /// </summary>
    internal static string BuildGuardExpression(
        ControlProjectIr ir, 
        bool includePassiveResources, 
        FSharpMap<string, FSharpList<string>> mutexPeersById, 
        FSharpMap<string, FSharpList<IrWork>> passivePeersById, 
        FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexed, 
        IrWork candidate
    )
    {
        FSharpList<string> passiveTerms;
        if (includePassiveResources)
        {
            // Map indexing throws when candidate.Id is absent, so both peer maps need an entry,
            // possibly empty, for every candidate that reaches this call; the passive map is read
            // only when the flag is set.
            passiveTerms = ListModule.Map<IrWork, string>(new CodegenEngine.HoldHandoffConditionBuilder(ir, candidate), passivePeersById[candidate.Id]);
        }
        else
        {
            passiveTerms = FSharpList<string>.Empty;
        }
        FSharpList<string> mutexTerms = ListModule.Map<string, string>(CodegenEngine.MutexPeerMapper.Instance, mutexPeersById[candidate.Id]);
        // Choose keeps only the zones for which the selector returns a term, so zones that do not
        // apply to the candidate add nothing.
        FSharpList<string> zoneTerms = ListModule.Choose<Tuple<int, int, FSharpList<string>>, string>(new CodegenEngine.ZoneCandidateSelector(candidate), zonesIndexed);
        FSharpList<string> allTerms = Operators.op_Append<string>(passiveTerms, Operators.op_Append<string>(mutexTerms, zoneTerms));
        // With no terms at all, the guard is the literal TRUE, so the emitted code never contains
        // an empty condition.
        if (allTerms.TailOrNull == null)
        {
            return "TRUE";
        }
        // For terms ["A"; "B"], this returns "A AND B"; a single term is returned unchanged.
        return StringModule.Concat(" AND ", allTerms);
    }

    /// <summary>
    /// Same search as ContainsTerm: an ordinal match over every element, and false on an empty
    /// list.
    /// </summary>
    internal static bool ContainsItem<T>(string value, T context, FSharpList<string> items)
    {
        FSharpList<string> current = items;
        while (current.TailOrNull != null)
        {
            if (string.Equals(value, current.HeadOrDefault))
            {
                return true;
            }
            current = current.TailOrNull;
        }
        return false;
    }

    internal static FSharpSet<string> GetTargetRefSet(
        IrEdgeGroup ed
    )
    {
        // Targets rejected by EndpointNotExitFilter are dropped before their refs are taken;
        // converting to a set removes duplicate refs.
        FSharpList<string> refs = ListModule.Map<EndpointItem, string>(CodegenEngine.EndpointRefMapper.Instance, ListModule.Filter<EndpointItem>(CodegenEngine.EndpointNotExitFilter.Instance, ed.Targets));
        return new FSharpSet<string>(refs);
    }

    /// <summary>
    /// Decides whether two edge groups must not fire together, checking the cheapest overlaps
    /// first.
    /// </summary>
    internal static bool EdgesConflict(
        FSharpMap<string, IrWork> worksById, 
        bool includePassiveResources, 
        FSharpMap<string, FSharpList<string>> mutexPeersById, 
        FSharpMap<string, FSharpList<IrWork>> passivePeersById, 
        FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexed, 
        IrEdgeGroup first, 
        IrEdgeGroup second
    )
    {
        // An edge group compared with itself, identified by EdgeIndex, is never a conflict.
        if (first.EdgeIndex == second.EdgeIndex)
        {
            return false;
        }
        // Any work shared by both edges is an immediate conflict.
        FSharpSet<string> firstWorks = EdgeWorkIdSet(worksById, first);
        FSharpSet<string> secondWorks = EdgeWorkIdSet(worksById, second);
        if (!SetModule.Intersect<string>(firstWorks, secondWorks).IsEmpty)
        {
            return true;
        }
        // Two edges also conflict when the transfer source sets overlap, even if their works do
        // not.
        if (!SetModule.Intersect<string>(TransferSourceSet(first), TransferSourceSet(second)).IsEmpty)
        {
            return true;
        }
        // Otherwise the edges conflict if any work of the first edge conflicts with the second
        // edge's works under the mutex, passive and zone rules; with an empty first set, Exists
        // returns false.
        return SetModule.Exists<string>(new CodegenEngine.ConflictingWorkPredicate(worksById, includePassiveResources, mutexPeersById, passivePeersById, zonesIndexed, secondWorks), firstWorks);
    }

    /// <summary>
    /// Adds, to the caller's list, the conditions that keep this edge from firing while a target is
    /// starting or a peer of a target is busy or about to start.
    /// </summary>
    internal static void AppendExclusionTerms(
        ControlProjectIr ir, 
        FSharpMap<string, IrWork> worksById, 
        bool includePassiveResources, 
        FSharpMap<string, FSharpList<string>> mutexPeersById, 
        FSharpMap<string, FSharpList<IrWork>> passivePeersById, 
        IrEdgeGroup ed, 
        List<string> terms, 
        Unit unitVar
    )
    {
        FSharpList<EndpointItem> knownTargets = ListModule.Filter<EndpointItem>(new CodegenEngine.KnownTargetFilter(worksById), ed.Targets);
        foreach (EndpointItem target in knownTargets)
        {
            string targetId = safeStId(target.Ref);
            // Each known target must not already be signalled to start.
            terms.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("NOT W_%s_START_SIG")).Invoke(targetId));
            foreach (string peer in mutexPeersById[target.Ref])
            {
                // When a mutex peer is itself a target of the same edge, the terms can never all
                // hold, so FALSE is added and the edge is blocked.
                if (ListModule.Exists<EndpointItem>(new CodegenEngine.EndpointRefEqualityTest(peer), knownTargets))
                {
                    terms.Add("FALSE");
                }
                else
                {
                    string peerId = safeStId(peer);
                    var formatter = (
                        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>(
                            new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string, Tuple<string, string, string>>>("(W_%s_PHASE_SNAP <> 1 AND NOT W_%s_TAIL_SNAP AND NOT (W_%s_PHASE_SNAP = 2 AND W_%s_TOKEN_ROOT > 0) AND NOT (((W_%s_PHASE_SNAP = 0 AND W_%s_START_SIG) OR (W_%s_SELF_REARM AND NOT W_%s_RESET_SIG)) AND W_%s_WHEN_OK AND W_%s_WHILE_OK AND GLOBAL_GATE_SNAP))")
                        )
                    );
                    // For peer "P", this requires that P is not running, not at its tail, not in
                    // phase 2 with a positive TOKEN_ROOT, and not about to start. The ten holes
                    // all take the peer id, supplied five per call.
                    terms.Add(
                        FSharpFunc<string, string>.InvokeFast<string, string, string, string>(
                            FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>(
                                formatter, peerId, peerId, peerId, peerId, peerId
                            ),
                            peerId, peerId, peerId, peerId, peerId
                        )
                    );
                }
            }
            if (includePassiveResources)
            {
                // Passive peers are read only when the flag is set; as with mutex peers, an
                // indexed map entry must exist for target.Ref.
                foreach (IrWork passivePeer in passivePeersById[target.Ref])
                {
                    if (ListModule.Exists<EndpointItem>(new CodegenEngine.PassivePeerMatcher2(passivePeer), knownTargets))
                    {
                        terms.Add("FALSE");
                    }
                    else
                    {
                        string peerId = safeStId(passivePeer.Id);
                        string holdCondition;
                        // When a hold handoff is allowed between target and peer, the peer's latch
                        // and output state are ignored.
                        if (PassiveSystemResources.allowsHoldHandoff(ir, target.Ref, passivePeer.Id))
                        {
                            holdCondition = "TRUE";
                        }
                        else
                        {
                            FSharpFunc<string, FSharpFunc<string, string>> holdFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("(NOT W_%s_LATCH_MEM AND NOT W_%s_OUTPUT_INTENT)"));
                            // ConjunctionFormatter applies the id to both holes, giving "(NOT
                            // W_P_LATCH_MEM AND NOT W_P_OUTPUT_INTENT)" for peer "P".
                            holdCondition = FSharpFunc<string, string>.InvokeFast<string>(new CodegenEngine.ConjunctionFormatter(holdFormat), peerId, peerId);
                        }
                        var formatter = (
                            PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>(
                                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string, Tuple<string, string>>>("(W_%s_PHASE_SNAP <> 1 AND NOT W_%s_TAIL_SNAP AND %s AND NOT (((W_%s_PHASE_SNAP = 0 AND W_%s_START_SIG) OR (W_%s_SELF_REARM AND NOT W_%s_RESET_SIG)) AND W_%s_WHEN_OK AND W_%s_WHILE_OK AND GLOBAL_GATE_SNAP))")
                            )
                        );
                        // The nine holes are filled in two steps: the inner call supplies the
                        // first two ids, holdCondition in the third place, then two more ids; the
                        // outer call supplies the last four ids.
                        terms.Add(
                            FSharpFunc<string, string>.InvokeFast<string, string, string>(
                                FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(
                                    formatter, peerId, peerId, holdCondition, peerId, peerId
                                ),
                                peerId, peerId, peerId, peerId
                            )
                        );
                    }
                }
            }
        }
    }

}
