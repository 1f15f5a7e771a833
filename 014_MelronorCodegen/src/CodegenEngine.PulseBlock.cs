/*
 * Emits Structured Text for one step's timed output pulse, where sid prefixes every variable and d
 * is the pulse length in milliseconds. The emitted reset, intent, fault override and latch blocks
 * must stay in this order, because each reads state the previous one wrote.
 */
using System.Text;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        // ── Internal emit helpers ──

        internal static void WritePulseBlock(StringBuilder sb, string sid, int d)
        {
            // Clears all pulse state when the execution id differs from its snapshot or the next
            // phase is 0, so a new run starts unlatched.
            sb.AppendLine($"IF (W_{sid}_EXEC_ID <> W_{sid}_EXEC_SNAP) OR (W_{sid}_PHASE_NEXT = 0) THEN");
            sb.AppendLine($"    W_{sid}_PULSE_ON := FALSE;");
            sb.AppendLine($"    W_{sid}_PULSE_ELAPSED_MS := 0;");
            sb.AppendLine($"    W_{sid}_PULSE_LOCKED := FALSE;");
            sb.AppendLine($"    W_{sid}_PULSE_EXP := FALSE;");
            sb.AppendLine("END_IF;");

            // output intent
            sb.AppendLine($"W_{sid}_OUTPUT_INTENT := ((W_{sid}_PHASE_NEXT = 1) AND W_{sid}_WHILE_OK AND GLOBAL_GATE_SNAP AND NOT W_{sid}_PULSE_LOCKED AND NOT W_{sid}_PULSE_EXP AND (NOT W_{sid}_PULSE_ON OR ((W_{sid}_PULSE_ELAPSED_MS + SCAN_DT_MS) < {d})));");

            // fault kill-switch
            sb.AppendLine($"IF W_{sid}_FAULT_HS01 OR W_{sid}_FAULT_HS02 OR W_{sid}_FAULT_HS03 OR W_{sid}_FAULT_HS04 OR W_{sid}_REJECT_GATE THEN W_{sid}_OUTPUT_INTENT := FALSE; END_IF;");

            // edge latch
            sb.AppendLine($"IF (W_{sid}_PHASE_NEXT <> 0) AND (NOT W_{sid}_PULSE_LOCKED) AND (NOT W_{sid}_PULSE_EXP) THEN");
            sb.AppendLine($"    IF NOT W_{sid}_PULSE_ON THEN");
            sb.AppendLine($"        IF W_{sid}_OUTPUT_INTENT THEN");
            sb.AppendLine($"            W_{sid}_PULSE_ON := TRUE;");
            sb.AppendLine($"            W_{sid}_PULSE_ELAPSED_MS := 0;");
            sb.AppendLine("        END_IF;");
            // The pulse is on but intent dropped; if every non-timer condition still holds, only
            // the duration ran out, so it expires at exactly d.
            sb.AppendLine($"    ELSIF NOT W_{sid}_OUTPUT_INTENT THEN");
            sb.AppendLine($"        IF (W_{sid}_PHASE_NEXT = 1) AND W_{sid}_WHILE_OK AND GLOBAL_GATE_SNAP AND NOT (W_{sid}_FAULT_HS01 OR W_{sid}_FAULT_HS02 OR W_{sid}_FAULT_HS03 OR W_{sid}_FAULT_HS04 OR W_{sid}_REJECT_GATE) THEN");
            sb.AppendLine($"            W_{sid}_PULSE_ELAPSED_MS := {d};");
            sb.AppendLine($"            W_{sid}_PULSE_EXP := TRUE;");
            // Otherwise a phase, gate or fault cut the pulse short, and it stays locked until the
            // reset block clears it.
            sb.AppendLine("        ELSE");
            sb.AppendLine($"            W_{sid}_PULSE_LOCKED := TRUE;");
            sb.AppendLine("        END_IF;");
            sb.AppendLine("    ELSE");
            // With d=100 and SCAN_DT_MS=10, elapsed goes 0, 10, …, 90; on the next scan 90+10 is
            // not below 100, so expiry follows ten output scans.
            sb.AppendLine($"        W_{sid}_PULSE_ELAPSED_MS := W_{sid}_PULSE_ELAPSED_MS + SCAN_DT_MS;");
            sb.AppendLine("    END_IF;");
            sb.AppendLine("END_IF;");
        }
    }
}
