#pragma warning disable FS3511
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    // Activation condition for an edge group: base-OK, claim gating, exclusion terms and zone capacity checks.
    internal static string BuildActivationCondition(
        ControlProjectIr ir,
        FSharpMap<string, IrWork> worksById,
        bool includePassiveResources,
        FSharpMap<string, FSharpList<string>> mutexPeersById,
        FSharpMap<string, FSharpList<IrWork>> passivePeersById,
        FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexed,
        IrEdgeGroup ed)
    {
        int e = ed.EdgeIndex;
        var parts = new List<string>();
        // The edge may only activate while its base condition holds and it is not already firing,
        // which keeps it to a single activation per firing.
        parts.Add($"E_{e}_BASE_OK AND NOT E_{e}_FIRE");
        if (ed.IsTransfer)
        {
            // Per-source claim gating: each input endpoint must not already be claimed
            foreach (var src in ed.Sources)
            {
                parts.Add($"NOT W_{safeStId(src.Ref)}_TRANSFER_CLAIMED");
            }
        }
        // Self-cycle edges skip exclusion terms, so a work re-arming itself is never blocked by
        // its own mutex or passive peers.
        if (!ed.IsSelfCycle)
        AppendExclusionTerms(ir, worksById, includePassiveResources, mutexPeersById, passivePeersById, ed, parts, null);
        // Zone cap checks: active count plus the targets entering the zone must fit its limit
        FSharpSet<string> targetRefs = GetTargetRefSet(ed);
        foreach (var z in zonesIndexed)
        {
            int limit = z.Item1;
            int realMax = z.Item2;
            FSharpList<string> members = z.Item3;
            // Counts only the zone members that this edge group would start, so a group touching
            // no member of the zone adds no cap term.
            int targetCount = ListModule.Filter(FuncConvert.FromFunc((string m) => targetRefs.Contains(m)), members).Length;
            if (targetCount > 0)
            {
                // The limit is checked against the zone's second value, not the first; the first
                // only names the ZM_ counter. With 2 active and 3 entering targets, a cap of 4
                // blocks the edge (5 > 4).
                parts.Add($"((ZM_{limit}_ACTIVE + {targetCount}) <= {realMax})");
            }
        }
        return string.Join(" AND ", parts);
    }

    // Start, WHEN and WHILE signals for every non-exit target of the edge group.
    internal static void AppendTargetSignals(
        ControlProjectIr ir,
        FSharpOption<StTokenPlan> tokenPlan,
        StringBuilder sb,
        FSharpMap<string, IrWork> worksById,
        string indent,
        IrEdgeGroup ed,
        Unit unitVar)
    {
        foreach (var target in ed.Targets)
        {
            // Exit endpoints only leave the workflow, so they get no start or guard signals.
            if (target.Role.Equals(EndpointRole.ExitRole))
            {
                continue;
            }
            string stId = safeStId(target.Ref);
            _ = sb.AppendLine($"{indent}W_{stId}_START_SIG := TRUE;");
            // WHEN and WHILE flags are set only when a token plan is given and the target is a
            // known, guarded work; unknown refs get only the start signal.
            if (tokenPlan != null && worksById.ContainsKey(target.Ref) && isWeightGateStrict(ed, worksById[target.Ref]))
            {
                IrWork work = worksById[target.Ref];
                if (work.WhenExpr != null)
                {
                    _ = sb.AppendLine($"{indent}W_{stId}_WHEN_OK := TRUE;");
                }
                if (hasExpLn(ir, work))
                {
                    _ = sb.AppendLine($"{indent}W_{stId}_WHILE_OK := TRUE;");
                }
            }
        }
    }

    // Transfer claims for the sources, then either the self-cycle re-arm or the target signals.
    internal static void AppendSourceSignals(
        ControlProjectIr ir,
        FSharpOption<StTokenPlan> tokenPlan,
        StringBuilder sb,
        FSharpMap<string, IrWork> worksById,
        string indent,
        IrEdgeGroup ed)
    {
        // This reads the first source before any check, so the edge group must have at least one
        // source.
        string headStId = safeStId(ed.Sources.Head.Ref);
        if (ed.IsTransfer)
        {
            foreach (var t in ed.Sources)
            {
                string stId = safeStId(t.Ref);
                // Claims are set before any target starts, matching the NOT ..._TRANSFER_CLAIMED
                // gating in the activation condition.
                _ = sb.AppendLine($"{indent}W_{stId}_TRANSFER_CLAIMED := TRUE;");
            }
        }
        // Self-cycle edges only re-arm their source; no target start signals are written.
        if (ed.IsSelfCycle)
        {
            _ = sb.AppendLine($"{indent}W_{headStId}_SELF_REARM := TRUE;");
            return;
        }
        AppendTargetSignals(ir, tokenPlan, sb, worksById, indent, ed, null);
    }
}
#pragma warning restore FS3511
