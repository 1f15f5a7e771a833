/*
 * Generates Structured Text that, on each scan, clears the MUTEX_OK flags of works that must not
 * start because they share an exclusive resource. Pairwise mutexes are emitted first, then the
 * optional passive interlocks, then zone mutexes. Because of that order, zone candidacy reads
 * MUTEX_OK after the pairwise rules have already cleared it. This code only ever sets MUTEX_OK to
 * FALSE.
 */
using System;
using System.Linq;
using System.Text;
using Melronor.Ir;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        internal static void EmitMutexLogic(ControlProjectIr ir, StringBuilder sb, FSharpMap<string, IrWork> worksById, bool includePassiveResources)
        {
            foreach (var mtx in ir.Mutexes)
            {
                var id1 = safeStId(mtx.Left);
                var id2 = safeStId(mtx.Right);

                // Unlike zone members, mutex sides are not filtered, so an id missing from
                // worksById fails this lookup.
                var w1 = worksById[mtx.Left];
                var w2 = worksById[mtx.Right];
                sb.AppendLine($"(* Symmetric Mutex: {mtx.Left} <|> {mtx.Right} *)");
                // A work blocks its partner while it is in phase 1, in its tail, or in phase 2
                // with a root token still held.
                sb.AppendLine($"IF (W_{id2}_PHASE_SNAP = 1) OR W_{id2}_TAIL_SNAP OR ((W_{id2}_PHASE_SNAP = 2) AND (W_{id2}_TOKEN_ROOT > 0)) THEN W_{id1}_MUTEX_OK := FALSE; END_IF;");
                sb.AppendLine($"IF (W_{id1}_PHASE_SNAP = 1) OR W_{id1}_TAIL_SNAP OR ((W_{id1}_PHASE_SNAP = 2) AND (W_{id1}_TOKEN_ROOT > 0)) THEN W_{id2}_MUTEX_OK := FALSE; END_IF;");
                // This tie-break applies only when both works are idle and ready to start in the
                // same scan. If the CompareWorkEligibility condition holds, the left work wins,
                // otherwise the right one does.
                sb.AppendLine($"IF (W_{id1}_PHASE_SNAP = 0) AND (W_{id2}_PHASE_SNAP = 0) AND W_{id1}_START_SIG AND W_{id2}_START_SIG AND W_{id1}_WHEN_OK AND W_{id1}_WHILE_OK AND W_{id2}_WHEN_OK AND W_{id2}_WHILE_OK AND GLOBAL_GATE_SNAP THEN");
                sb.AppendLine($"    IF {CompareWorkEligibility(w1, w2)} THEN");
                sb.AppendLine($"        W_{id2}_MUTEX_OK := FALSE;");
                sb.AppendLine("    ELSE");
                sb.AppendLine($"        W_{id1}_MUTEX_OK := FALSE;");
                sb.AppendLine("    END_IF;");
                sb.AppendLine("END_IF;");
            }

            if (includePassiveResources)
            {
                EmitPassiveSystemInterlocks(ir, sb, worksById, null);
            }

            var zmIdx = 0;
            foreach (var zm in ir.ZoneMutexes)
            {
                // A capacity of 0 or below is treated as 1.
                var capacity = Math.Max(1, zm.Capacity);
                // Members not found among the works are dropped and duplicates kept once. Sorting
                // by declaration order gives a stable order, and earlier members win picks.
                var members = zm.Members
                    .Where(worksById.ContainsKey)
                    .Select(m => worksById[m])
                    .DistinctBy(w => w.Id)
                    .OrderBy(w => w.DeclarationOrder)
                    .ToList();
                sb.AppendLine($"(* Zone Mutex: {zm.Name} [capacity={capacity}] *)");
                // Each zone gets its own counter, indexed by its position in ZoneMutexes, which
                // starts from the members already in phase 1.
                sb.AppendLine($"ZM_{zmIdx}_ACTIVE := 0;");

                foreach (var w in members)
                {
                    var id = safeStId(w.Id);
                    sb.AppendLine($"IF (W_{id}_PHASE_SNAP = 1) THEN ZM_{zmIdx}_ACTIVE := ZM_{zmIdx}_ACTIVE + 1; END_IF;");
                }

                foreach (var w in members)
                {
                    var id = safeStId(w.Id);
                    sb.AppendLine($"W_{id}_ZM_CAND := ((W_{id}_PHASE_SNAP = 0 AND W_{id}_START_SIG) OR (W_{id}_SELF_REARM AND NOT W_{id}_RESET_SIG)) AND W_{id}_MUTEX_OK AND W_{id}_WHEN_OK AND W_{id}_WHILE_OK AND GLOBAL_GATE_SNAP;");
                }

                // Each pass picks at most one candidate, the earliest still marked. For example,
                // with members A, B and C all candidates, capacity 2 and none active, A and B are
                // picked and C is left.
                var iters = Math.Min(members.Count, capacity);
                for (var pass = 1; pass <= iters; pass++)
                {
                    sb.AppendLine("ZM_PICKED := FALSE;");
                    foreach (var w in members)
                    {
                        var id = safeStId(w.Id);
                        // Only members earlier in declaration order are checked. Picked members
                        // have their candidate flag cleared, so they no longer block later
                        // members.
                        var oths = members.TakeWhile(o => o.Id != w.Id).Select(o => $"W_{safeStId(o.Id)}_ZM_CAND").ToList();
                        var othExpr = oths.Count == 0 ? "" : " AND NOT (" + string.Join(" OR ", oths) + ")";
                        sb.AppendLine($"IF (NOT ZM_PICKED) AND W_{id}_ZM_CAND AND (ZM_{zmIdx}_ACTIVE < {capacity}){othExpr} THEN");
                        sb.AppendLine("    ZM_PICKED := TRUE;");
                        sb.AppendLine($"    W_{id}_ZM_CAND := FALSE;");
                        sb.AppendLine($"    ZM_{zmIdx}_ACTIVE := ZM_{zmIdx}_ACTIVE + 1;");
                        sb.AppendLine("END_IF;");
                    }
                }

                foreach (var w in members)
                {
                    var id = safeStId(w.Id);
                    // Candidates not picked in any pass lose MUTEX_OK for this scan.
                    sb.AppendLine($"IF W_{id}_ZM_CAND THEN W_{id}_MUTEX_OK := FALSE; W_{id}_ZM_CAND := FALSE; END_IF;");
                }

                zmIdx++;
            }
        }
    }
}
