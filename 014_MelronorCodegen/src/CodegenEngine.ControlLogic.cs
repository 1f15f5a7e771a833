/*
 * Generates Structured Text for one scan's edge firing and work admission, appending it line by
 * line to a StringBuilder. First, each non-reset edge gets an E_i_BASE_OK condition. Each work
 * then combines its own start condition with its edges' base conditions into W_*_PRE_ELIG and
 * latches the scan in which it became eligible, and each edge takes an E_i_ELIG_KEY from those
 * latches. Works, then edges, are split into conflict groups. A lone member is decided directly,
 * while a larger group goes through unrolled rounds that each admit or fire at most one member.
 * Later stages read variables emitted by earlier ones, so the stages must stay in this order.
 */
namespace Melronor.Codegen;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class CodegenEngine
{
    internal static void EmitControlLogic(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpMap<string, IrWork> worksById, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<string, int> flowExitSpecs, bool needTokenSpecs, FSharpMap<Tuple<string, string>, string> flowSnapVarByKey, bool useFlowTokenSnap, FSharpFunc<IrEdgeGroup, int> edgeTieKey, bool includePassiveResources)
    {
        // Positions in workArray are the indices that FindConflictGroups and WorkByIndexFunc use
        // later. The sort by WorkUidIdPairSelector also fixes the order of the per-work blocks in
        // the output.
        IrWork[] workArray = ListModule.ToArray(ListModule.SortBy<IrWork, Tuple<string, string>>(WorkUidIdPairSelector.Instance, ir.Works));
        int wn = workArray.Length;
        FSharpMap<string, FSharpList<string>> mutexPartnersByWork = MapModule.OfList(ListModule.Map<IrWork, Tuple<string, FSharpList<string>>>(new WorkMutexPartnersSelector(ir), ir.Works));
        // Without passive resources an empty peer map is passed to every guard and conflict helper
        // below.
        FSharpMap<string, FSharpList<IrWork>> peersByWork = includePassiveResources
            ? MapModule.OfList(ListModule.Map<IrWork, Tuple<string, FSharpList<IrWork>>>(new WorkPeersSelector(ir), ir.Works))
            : MapModule.Empty<string, FSharpList<IrWork>>();
        // Item1 of each tuple is handed to the counter and activation helpers, and Item3 is the
        // member id list checked against works and targets.
        FSharpList<Tuple<int, int, FSharpList<string>>> zoneMutexes = ListModule.MapIndexed<IrZoneMutex, Tuple<int, int, FSharpList<string>>>(new ZoneMutexTupleSelector(worksById), ir.ZoneMutexes);
        // Reset edges are excluded here, and edgeTieKey fixes the order in which each edge's block
        // is emitted.
        IrEdgeGroup[] edgeArray = ListModule.ToArray(ListModule.SortBy<IrEdgeGroup, int>(edgeTieKey, ListModule.Filter<IrEdgeGroup>(NonResetEdgeFilter.Instance, ir.Edges)));

        // Explicit reset edges only get FIRE cleared; this method emits no base, eligibility or
        // firing logic for them.
        foreach (IrEdgeGroup g in ir.Edges)
        {
            if (g.IsExplicitReset)
            {
                sb.AppendLine($"E_{g.EdgeIndex}_FIRE := FALSE;");
            }
        }

        Dictionary<string, List<int>> eligByWork = new Dictionary<string, List<int>>();
        for (int wri = 0; wri < workArray.Length; wri++)
        {
            IrWork work = workArray[wri];
            eligByWork[work.Id] = new List<int>();
        }

        for (int ei = 0; ei < edgeArray.Length; ei++)
        {
            IrEdgeGroup g = edgeArray[ei];
            int i = g.EdgeIndex;
            // This clear matters for grouped edges: only being picked sets FIRE TRUE, so an edge
            // that loses keeps FALSE for the scan.
            sb.AppendLine($"E_{i}_FIRE := FALSE;");
            EmitHeteroChecksIfPlanned(tokenPlan, sb, g);
            EmitEdgeReplicaSelection(sb, worksById, flowExitSpecs, needTokenSpecs, g);
            TryEmitEdge(tokenPlan, sb, worksById, g);
            FSharpFunc<string, string> toksels = EdgeTokenRegisterFunc(tokenPlan, worksById, g);
            FSharpList<string> sourceTerms = ListModule.Map<EndpointItem, string>(new EndpointSnapFormatter(worksById, productFlows, flowSnapVarByKey, useFlowTokenSnap, g), g.Sources);
            // An empty FSharpList has a null TailOrNull. An empty term list yields FALSE rather
            // than empty parentheses.
            string src = sourceTerms.TailOrNull == null ? "FALSE" : string.Join(" AND ", sourceTerms);
            string sId = safeStId(g.Sources.Head.Ref);
            string pred;
            // With one source the edge waits until that work's execution snapshot exceeds the
            // count this edge last consumed. With several sources every source's consumed term
            // from ExecConsumedFormatter must hold.
            if (g.Sources.Length <= 1)
            {
                pred = $"(W_{sId}_EXEC_SNAP > E_{i}_CONSUMED_EXEC)";
            }
            else
            {
                FSharpList<string> consumedTerms = ListModule.MapIndexed<EndpointItem, string>(new ExecConsumedFormatter(i), g.Sources);
                pred = "(" + string.Join(" AND ", consumedTerms) + ")";
            }
            string hGuard;
            // A self-cycle is guarded by the source work's own WHEN, WHILE and global gate flags
            // instead of target guards.
            if (g.IsSelfCycle)
            {
                hGuard = $"(W_{sId}_WHEN_OK AND W_{sId}_WHILE_OK AND GLOBAL_GATE_SNAP)";
            }
            else
            {
                FSharpList<EndpointItem> exitFreeTargets = ListModule.Filter<EndpointItem>(new ExitFreeWorkFilter(worksById), g.Targets);
                // If no target passes ExitFreeWorkFilter, nothing restricts the targets and the
                // guard is TRUE.
                if (exitFreeTargets.TailOrNull == null)
                {
                    hGuard = "TRUE";
                }
                else
                {
                    FSharpList<string> targetGuards = ListModule.Map<EndpointItem, string>(new EndpointGuardBuilder(ir, tokenPlan, worksById, g, toksels), exitFreeTargets);
                    hGuard = string.Join(" AND ", targetGuards);
                }
            }
            // Example output: E_3_BASE_OK := (A AND B) AND (W_x_EXEC_SNAP > E_3_CONSUMED_EXEC) AND
            // (TRUE), with AND E_3_HETERO_OK added only when EdgeNeedsHeteroCheck holds.
            string hetero = EdgeNeedsHeteroCheck(tokenPlan, g) ? $" AND E_{i}_HETERO_OK" : "";
            sb.AppendLine($"E_{i}_BASE_OK := ({src}) AND {pred} AND ({hGuard}){hetero};");
            // Each edge index is recorded under every work of the group so that those works'
            // PRE_ELIG ORs in this edge's BASE_OK.
            foreach (IrWork w in GetEdgeGroupWorks(worksById, g))
            {
                eligByWork[w.Id].Add(i);
            }
        }

        for (int wi2 = 0; wi2 < workArray.Length; wi2++)
        {
            IrWork w = workArray[wi2];
            string s = safeStId(w.Id);
            string peBase = $"(W_{s}_PHASE_SNAP = 0 AND W_{s}_START_SIG AND W_{s}_WHEN_OK AND W_{s}_WHILE_OK AND GLOBAL_GATE_SNAP)";
            // Distinct keeps an edge listed twice for the same work from appearing twice in the
            // OR.
            FSharpList<string> cands = SeqModule.ToList(eligByWork[w.Id].Distinct().Select(e => $"E_{e}_BASE_OK"));
            sb.AppendLine($"W_{s}_PRE_ELIG := {string.Join(" OR ", FSharpList<string>.Cons(peBase, cands))};");
            // ELIG_SCAN holds the scan in which eligibility began. For example, if PRE_ELIG first
            // turns TRUE at SCAN_IDX 12, it reads 12 for as long as PRE_ELIG stays TRUE, then
            // drops back to -1.
            sb.AppendLine($"IF NOT W_{s}_PRE_ELIG THEN");
            sb.AppendLine($"    W_{s}_ELIG_SCAN := -1;");
            sb.AppendLine($"ELSIF W_{s}_ELIG_SCAN < 0 THEN");
            sb.AppendLine($"    W_{s}_ELIG_SCAN := SCAN_IDX;");
            sb.AppendLine("END_IF;");
        }

        for (int ei = 0; ei < edgeArray.Length; ei++)
        {
            IrEdgeGroup g = edgeArray[ei];
            int i = g.EdgeIndex;
            string sh = safeStId(g.Sources.Head.Ref);
            if (g.IsSelfCycle)
            {
                // For a self-cycle the key is simply the source work's latched scan.
                sb.AppendLine($"E_{i}_ELIG_KEY := W_{sh}_ELIG_SCAN;");
            }
            else
            {
                FSharpList<IrWork> regs = GetEdgeGroupWorks(worksById, g);
                if (regs.IsEmpty)
                {
                    // An edge with no works takes the current scan index as its key.
                    sb.AppendLine($"E_{i}_ELIG_KEY := SCAN_IDX;");
                }
                else
                {
                    // The key is the numeric minimum over the group's works. For example, latches
                    // 12 and 5 give 5, and a -1 from a non-eligible work would win that
                    // comparison.
                    sb.AppendLine($"E_{i}_ELIG_KEY := W_{safeStId(regs.Head.Id)}_ELIG_SCAN;");
                    foreach (IrWork w in regs.Tail)
                    {
                        string ws = safeStId(w.Id);
                        sb.AppendLine($"IF W_{ws}_ELIG_SCAN < E_{i}_ELIG_KEY THEN E_{i}_ELIG_KEY := W_{ws}_ELIG_SCAN; END_IF;");
                    }
                }
            }
        }

        // Works are grouped by WorkConflictPredicate over workArray positions, and each group is
        // decided separately.
        FSharpList<FSharpList<int>> workGroups = FindConflictGroups(wn, new WorkConflictPredicate(includePassiveResources, workArray, mutexPartnersByWork, peersByWork, zoneMutexes));
        foreach (FSharpList<int> sc in workGroups)
        {
            FSharpList<IrWork> scc = ListModule.Map<int, IrWork>(new WorkByIndexFunc(workArray), sc);
            if (!scc.IsEmpty && scc.Tail.IsEmpty)
            {
                IrWork w2 = scc.Head;
                string ws = safeStId(w2.Id);
                // Active counters are emitted only for zones whose member list contains this work.
                foreach (Tuple<int, int, FSharpList<string>> mu in zoneMutexes)
                {
                    if (ContainsItem(w2.Id, w2.Id, mu.Item3))
                    {
                        AppendActiveCounters(sb, mu.Item1, mu.Item3);
                    }
                }
                string peEligAdm = $"(W_{ws}_PHASE_SNAP = 0 AND W_{ws}_START_SIG AND W_{ws}_WHEN_OK AND W_{ws}_WHILE_OK AND GLOBAL_GATE_SNAP)";
                string hd = BuildGuardExpression(ir, includePassiveResources, mutexPartnersByWork, peersByWork, zoneMutexes, w2);
                // A TRUE guard is dropped so the emitted condition has no trailing AND TRUE.
                string ee = string.Equals(hd, "TRUE") ? peEligAdm : $"{peEligAdm} AND {hd}";
                // A work that fails admission loses START_SIG, so it cannot start this scan.
                sb.AppendLine($"IF {ee} THEN");
                sb.AppendLine($"    W_{ws}_ADMISSION_RESERVED := TRUE;");
                sb.AppendLine("ELSE");
                sb.AppendLine($"    W_{ws}_START_SIG := FALSE;");
                sb.AppendLine("END_IF;");
            }
            else
            {
                FSharpList<string> mnames = ListModule.Map<IrWork, string>(WorkIdSelector7.Instance, scc);
                FSharpSet<string> st = new FSharpSet<string>(mnames);
                // Only zone mutexes that pass ComponentMemberTuplePredicate for this group's ids
                // are refreshed in its rounds.
                FSharpList<Tuple<int, int, FSharpList<string>>> zm = ListModule.Filter<Tuple<int, int, FSharpList<string>>>(new ComponentMemberTuplePredicate(st), zoneMutexes);
                foreach (IrWork w in scc)
                {
                    string s = safeStId(w.Id);
                    // Every member starts pending exactly when its base admission test holds.
                    sb.AppendLine($"W_{s}_ADM_PEND := (W_{s}_PHASE_SNAP = 0 AND W_{s}_START_SIG AND W_{s}_WHEN_OK AND W_{s}_WHILE_OK AND GLOBAL_GATE_SNAP);");
                }
                int maxIter = scc.Length;
                int maxLoop = maxIter < 64 ? maxIter : 64;
                // The rounds are unrolled at generation time: each iteration appends another full
                // copy of the round's text.
                for (int iterVal = 1; iterVal <= maxLoop; ++iterVal)
                {
                    // Counters are re-emitted before each round's guards.
                    foreach (Tuple<int, int, FSharpList<string>> mu in zm)
                    {
                        AppendActiveCounters(sb, mu.Item1, mu.Item3);
                    }
                    foreach (IrWork w in scc)
                    {
                        string s = safeStId(w.Id);
                        string guard = BuildGuardExpression(ir, includePassiveResources, mutexPartnersByWork, peersByWork, zoneMutexes, w);
                        // A guard of TRUE can never drop a work, so no IF is emitted for it.
                        if (!string.Equals(guard, "TRUE"))
                        {
                            sb.AppendLine($"IF W_{s}_ADM_PEND AND NOT ({guard}) THEN");
                            sb.AppendLine($"    W_{s}_ADM_PEND := FALSE;");
                            sb.AppendLine($"    W_{s}_START_SIG := FALSE;");
                            sb.AppendLine("END_IF;");
                        }
                    }
                    // ADM_PICKED is one scratch flag shared by every group and reset at the start
                    // of each round.
                    sb.AppendLine("ADM_PICKED := FALSE;");
                    foreach (IrWork w in scc)
                    {
                        string s = safeStId(w.Id);
                        // A work is picked only if none of the WorkAdmissionPendingFormatter terms
                        // for the other members hold. Among those, the first in group order wins
                        // the round.
                        FSharpList<string> parts = ListModule.Map<IrWork, string>(new WorkAdmissionPendingFormatter(w), ListModule.Filter<IrWork>(new WorkIdDifferentPredicate(w), scc));
                        string notSuffix = parts.TailOrNull == null ? "" : $" AND NOT ({string.Join(" OR ", parts)})";
                        sb.AppendLine($"IF NOT ADM_PICKED AND W_{s}_ADM_PEND{notSuffix} THEN");
                        sb.AppendLine("    ADM_PICKED := TRUE;");
                        sb.AppendLine($"    W_{s}_ADMISSION_RESERVED := TRUE;");
                        sb.AppendLine($"    W_{s}_ADM_PEND := FALSE;");
                        sb.AppendLine("END_IF;");
                    }
                }
                // Works still pending after the last round are not admitted and lose START_SIG.
                foreach (IrWork w in scc)
                {
                    string s = safeStId(w.Id);
                    sb.AppendLine($"IF W_{s}_ADM_PEND THEN W_{s}_ADM_PEND := FALSE; W_{s}_START_SIG := FALSE; END_IF;");
                }
            }
        }

        // Edges are grouped the same way over edgeArray positions.
        FSharpList<FSharpList<int>> edgeGroups = FindConflictGroups(edgeArray.Length, new EdgeConflictPredicate(worksById, includePassiveResources, mutexPartnersByWork, peersByWork, zoneMutexes, edgeArray));
        foreach (FSharpList<int> sc in edgeGroups)
        {
            // The members are re-sorted by edgeTieKey, so this order decides which edge is tried
            // first in each round.
            FSharpList<IrEdgeGroup> scc = ListModule.SortBy<IrEdgeGroup, int>(edgeTieKey, ListModule.Map<int, IrEdgeGroup>(new EdgeGroupByIndex(edgeArray), sc));
            if (!scc.IsEmpty && scc.Tail.IsEmpty)
            {
                IrEdgeGroup e = scc.Head;
                int i = e.EdgeIndex;
                // Zone activation is emitted for every zone that lists any of this edge's targets.
                FSharpSet<string> sa = GetTargetRefSet(e);
                foreach (Tuple<int, int, FSharpList<string>> mu in zoneMutexes)
                {
                    if (ListModule.Exists<string>(new TargetIdMembership(sa), mu.Item3))
                    {
                        AppendZoneActivation(sb, mu.Item1, mu.Item3);
                    }
                }
                sb.AppendLine($"E_{i}_FIRE := {BuildActivationCondition(ir, worksById, includePassiveResources, mutexPartnersByWork, peersByWork, zoneMutexes, e)};");
                sb.AppendLine($"IF E_{i}_FIRE THEN");
                AppendSourceSignals(ir, tokenPlan, sb, worksById, "    ", e);
                EmitTokenHandover(sb, worksById, productFlows, needTokenSpecs, "    ", e);
                sb.AppendLine("END_IF;");
            }
            else
            {
                // The group's target ids are unioned so that any zone touching one of its edges is
                // refreshed each round.
                FSharpSet<string> sa = ListModule.Fold<IrEdgeGroup, FSharpSet<string>>(EdgeTargetIdsAccumulator.Instance, SetModule.Empty<string>(), scc);
                FSharpList<Tuple<int, int, FSharpList<string>>> zm = ListModule.Filter<Tuple<int, int, FSharpList<string>>>(new ZoneHasCompTarget(sa), zoneMutexes);
                foreach (IrEdgeGroup g in scc)
                {
                    int i = g.EdgeIndex;
                    // Pending starts from BASE_OK and is only ever cleared afterwards.
                    sb.AppendLine($"E_{i}_PEND := E_{i}_BASE_OK;");
                }
                int maxIter = scc.Length;
                int maxLoop = maxIter < 64 ? maxIter : 64;
                // The same round cap applies: at most one edge fires per round, and there are
                // never more than 64 rounds.
                for (int iterVal = 1; iterVal <= maxLoop; ++iterVal)
                {
                    foreach (Tuple<int, int, FSharpList<string>> mu in zm)
                    {
                        AppendZoneActivation(sb, mu.Item1, mu.Item3);
                    }
                    foreach (IrEdgeGroup g in scc)
                    {
                        int gIndex = g.EdgeIndex;
                        // Zone activation was re-emitted just above, so FEASIBLE is recomputed
                        // after it. An edge found infeasible in any round stays out for the rest
                        // of the scan.
                        sb.AppendLine($"E_{gIndex}_FEASIBLE := E_{gIndex}_PEND AND {BuildActivationCondition(ir, worksById, includePassiveResources, mutexPartnersByWork, peersByWork, zoneMutexes, g)};");
                        sb.AppendLine($"IF NOT E_{gIndex}_FEASIBLE THEN E_{gIndex}_PEND := FALSE; END_IF;");
                    }
                    sb.AppendLine("EDGE_PICKED := FALSE;");
                    foreach (IrEdgeGroup g in scc)
                    {
                        int edgeIndex = g.EdgeIndex;
                        // EdgeFormatter turns each other member into a term that blocks this edge
                        // when it holds. EDGE_PICKED then limits each round to one firing.
                        FSharpList<string> parts = ListModule.Map<IrEdgeGroup, string>(new EdgeFormatter(g), ListModule.Filter<IrEdgeGroup>(new EdgeIndexNotEqual(edgeIndex), scc));
                        string fBare = parts.TailOrNull == null ? "" : $" AND NOT ({string.Join(" OR ", parts)})";
                        sb.AppendLine($"IF NOT EDGE_PICKED AND E_{edgeIndex}_PEND{fBare} THEN");
                        sb.AppendLine("    EDGE_PICKED := TRUE;");
                        sb.AppendLine($"    E_{edgeIndex}_FIRE := TRUE;");
                        sb.AppendLine($"    E_{edgeIndex}_PEND := FALSE;");
                        // Source signals and token handover are emitted inside the picked branch,
                        // so only the edge that fires produces them.
                        AppendSourceSignals(ir, tokenPlan, sb, worksById, "    ", g);
                        EmitTokenHandover(sb, worksById, productFlows, needTokenSpecs, "    ", g);
                        sb.AppendLine("END_IF;");
                    }
                }
            }
        }
    }
}
