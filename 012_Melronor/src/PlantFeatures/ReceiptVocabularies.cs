/*
 * Holds fixed string vocabularies for receipt fields and a digest format check, all assigned once
 * when the type is first used. Each vocabulary has two forms: an ordered F# list written out here
 * as literals, and an F# set filled from a list that XilsReceiptContract exposes. The two forms of
 * a pair come from different sources. Membership tests against a set therefore follow the
 * contract's list, while the literal list gives the order shown here.
 */
namespace PlantFeatures
{
    internal static class ReceiptVocabularies
    {
        /// <summary>
        /// Hides the field from debugger variable views; the same attribute is on every field
        /// below.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly System.Text.RegularExpressions.Regex DigestPattern;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<System.String> LoopbackPathKindSet;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<System.String> LoopbackPathKinds;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<System.String> ScenarioSourceKindSet;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<System.String> ScenarioSourceKinds;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<System.String> ActuatorSourceKindSet;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<System.String> ActuatorSourceKinds;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<System.String> ControllerKindSet;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<System.String> ControllerKinds;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<System.String> ReadbackOutcomeSet;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<System.String> ReadbackOutcomes;

        /// <summary>
        /// Runs once before the type is first accessed, so every readonly field is assigned before
        /// any caller reads it. If anything here throws, later uses of the type fail with a type
        /// initialization error.
        /// </summary>
        static ReceiptVocabularies()
        {
            // Accepts only "sha256:" followed by exactly 64 lowercase hex digits. Uppercase hex,
            // or only 63 digits, fails the match. The Compiled option costs more at startup in
            // exchange for faster repeated matching.
            DigestPattern = new System.Text.RegularExpressions.Regex("^sha256:[0-9a-f]{64}$", System.Text.RegularExpressions.RegexOptions.Compiled);

            LoopbackPathKinds = Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "VIRTUAL_MEMORY", "WIRE_LOOPBACK", "HW_PHYSICAL" });
            // Building an FSharpSet drops duplicates and orders the strings by ordinal comparison,
            // so lookups are case-sensitive.
            LoopbackPathKindSet = new Microsoft.FSharp.Collections.FSharpSet<System.String>(Melronor.ArtifactScan.XilsReceiptContract.AllowedIoPlaneList);

            ScenarioSourceKinds = Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "SCENARIO", "VIRTUAL_PLANT", "PHYSICAL" });
            ScenarioSourceKindSet = new Microsoft.FSharp.Collections.FSharpSet<System.String>(Melronor.ArtifactScan.XilsReceiptContract.AllowedInSourceList);

            ActuatorSourceKinds = Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "NONE", "VIRTUAL_PLANT", "PHYSICAL_ACTUATOR" });
            ActuatorSourceKindSet = new Microsoft.FSharp.Collections.FSharpSet<System.String>(Melronor.ArtifactScan.XilsReceiptContract.AllowedOutTargetList);

            // Lists five controller kinds, and EXTERNAL_PLC_OR_NONE is its own distinct string
            // rather than a mix of two others.
            ControllerKinds = Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "NONE", "EXTERNAL_PLC", "EXTERNAL_PLC_OR_NONE", "DS_RT_PC", "HW_PLC" });
            ControllerKindSet = new Microsoft.FSharp.Collections.FSharpSet<System.String>(Melronor.ArtifactScan.XilsReceiptContract.AllowedOutWriteOwnerList);

            // Lists seven outcomes, and the list keeps this order for callers that enumerate it.
            ReadbackOutcomes = Microsoft.FSharp.Collections.ListModule.OfArray(new[]
            {
                "NOT_APPLICABLE",
                "WRITE_FAILED",
                "WRITE_ACK_ONLY",
                "READBACK_COMM_LOSS_UNKNOWN",
                "READBACK_VALUE_MISMATCH",
                "REGISTER_READBACK_CONFIRMED",
                "PHYSICAL_FEEDBACK_CONFIRMED"
            });
            // This set is filled from the contract's AllowedSafeCutoffLevelList, not from the
            // outcome literals above.
            ReadbackOutcomeSet = new Microsoft.FSharp.Collections.FSharpSet<System.String>(Melronor.ArtifactScan.XilsReceiptContract.AllowedSafeCutoffLevelList);
        }
    }
}
