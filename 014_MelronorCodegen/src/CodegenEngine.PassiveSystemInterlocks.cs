/*
 * Writes Structured Text interlocks for each pair of works sharing a passive system resource,
 * clearing a work's MUTEX_OK flag when its partner holds the resource or starts in the same scan.
 */
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    /// <summary>
    /// With handoff set, only a phase snap of 1 or a tail snap blocks the partner; otherwise latch
    /// memory and output intent block too.
    /// </summary>
    internal static string SnapGuardCondition(bool handoff, string sid) => handoff ? $"((W_{sid}_PHASE_SNAP = 1) OR W_{sid}_TAIL_SNAP)" : $"((W_{sid}_PHASE_SNAP = 1) OR W_{sid}_TAIL_SNAP OR W_{sid}_LATCH_MEM OR W_{sid}_OUTPUT_INTENT)";

    internal static void EmitPassiveSystemInterlocks(ControlProjectIr ir, System.Text.StringBuilder sb, Microsoft.FSharp.Collections.FSharpMap<string, IrWork> worksById, Microsoft.FSharp.Core.Unit unitVar)
    {
        foreach (var item in PassiveSystemResources.pairs(ir))
        {

            string res = item.Item1; string workA = item.Item2; string workB = item.Item3; bool isH = item.Item4;
            string aSid = safeStId(workA); string bSid = safeStId(workB);
            // Both work ids must be keys of worksById, or the map indexer throws.
            IrWork wa = worksById[workA]; IrWork wb = worksById[workB];
            
            sb.AppendLine($"(* SYS-INV-1 Passive System: {res}; dynamic CandidateOrder; no implicit hold release *)");
            sb.AppendLine($"IF {SnapGuardCondition(isH, bSid)} THEN W_{aSid}_MUTEX_OK := FALSE; END_IF;");
            sb.AppendLine($"IF {SnapGuardCondition(isH, aSid)} THEN W_{bSid}_MUTEX_OK := FALSE; END_IF;");
            // Emitted after the guards, so the tie-break fires only when both works are idle,
            // starting together and still unblocked; a true comparison keeps A and clears B.
            sb.AppendLine($"IF (W_{aSid}_PHASE_SNAP = 0) AND (W_{bSid}_PHASE_SNAP = 0) AND W_{aSid}_START_SIG AND W_{bSid}_START_SIG AND W_{aSid}_MUTEX_OK AND W_{bSid}_MUTEX_OK AND W_{aSid}_WHEN_OK AND W_{aSid}_WHILE_OK AND W_{bSid}_WHEN_OK AND W_{bSid}_WHILE_OK AND GLOBAL_GATE_SNAP THEN");
            sb.AppendLine($"    IF {CompareWorkEligibility(wa, wb)} THEN"); sb.AppendLine($"        W_{bSid}_MUTEX_OK := FALSE;"); sb.AppendLine("    ELSE"); sb.AppendLine($"        W_{aSid}_MUTEX_OK := FALSE;"); sb.AppendLine("    END_IF;"); sb.AppendLine("END_IF;");
        }
    }
}
