/*
 * Holds the fixed key and verdict vocabularies for cycle-time reports as immutable F# collections,
 * plus one mutable counter. The field names and verdict values are built as nested Cons calls, so
 * their order is exactly as written. The known-key set is instead taken from the emitter's balance
 * keys when the class is first initialized.
 */
using System.Security.Cryptography;
using Microsoft.FSharp.Core;

namespace CycleTimeReport
{
    static class ReportKeys
    {
        /// <summary>
        /// Cons prepends, so the outermost call supplies the head: iteration yields targetCtMs
        /// first and buildCommit last, ten names in all.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> ReportFieldNames =
            Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                "targetCtMs",
                Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                    "taktMs",
                    Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                        "availableTimeMs",
                        Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                            "demand",
                            Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                                "durationBounds",
                                Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                                    "candidateDurations",
                                    Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                                        "observations",
                                        Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                                            "sourceHash",
                                            Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                                                "sourceSha",
                                                Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                                                    "buildCommit",
                                                    Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))));
        /// <summary>
        /// FSharpSet keeps its items sorted by comparison and collapses duplicates, so membership
        /// tests do not depend on the order or repeats in BalanceKeys.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> KnownKeys =
            new Microsoft.FSharp.Collections.FSharpSet<string>(
                Melronor.Export.TimingSafetyDiag.CycleTimeOptimizerEmitter.BalanceKeys);
        /// <summary>
        /// Five verdict strings with NOT_RUN at the head; as a list rather than a set it keeps
        /// position, and lookups scan linearly.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> VerdictValues =
            Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                "NOT_RUN",
                Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                    "PASS",
                    Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                        "FAIL",
                        Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                            "HOLD",
                            Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                                "NOT_APPLICABLE",
                                Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
        /// <summary>
        /// Mutable static state shared by every caller, starting at zero, with no locking of its
        /// own.
        /// </summary>
        internal static int CallCount;
    }
}
