/*
 * Holds the explanatory text for how scan overhead is counted. The text is assembled once, in the
 * static constructor.
 */
namespace CycleTimeReport
{
internal static class ScanOverheadNotes
{
    internal static readonly string NotesText;
    internal static int CriticalHopCount;

    static ScanOverheadNotes()
    {
        // Worked example of the stated formula: 5 hops at a 10 ms period plus one Work with T = 23
        // gives 50 + (ceil(2.3) * 10 - 23) = 50 + 7 = 57 ms of overhead.
        NotesText = string.Concat(new string[]
        {
            "N_critical_hops = snapshot handover hops on the longest earliest-start path (round entry commit counted once, then one per tight precedence edge)",
            " + 2 per Call on the critical Call chain of each Work on that path (command issue commit, completion commit; nested Calls recursed)",
            " + 1 per skip-when decision on that path.",
            " ScanOverheadMs = N_critical_hops * ScanPeriodMs + sum_W(ceil(T(W)/ScanPeriodMs)*ScanPeriodMs - T(W)) along the critical path (per-Work ceiling quantization error per SPEC-01 §2.2.2);",
            " ScanQuantizedCtMs = NominalPhysicalCtMs + ScanOverheadMs.",
            " Scan jitter, resource contention and I/O filter delays are not modelled; runtime and physical acceptance NOT_RUN."
        });
    }
}
}
