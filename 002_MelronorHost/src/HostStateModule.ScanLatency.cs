/*
 * Defines small F# function objects in curried form for the host state module. Some map works,
 * JSON nodes and API round records to options. Others are predicates over scans, works and mutant
 * results, plus a comparer that orders works by descending duration. The two latency calculators
 * turn scan counts into milliseconds using a per-scan MsPerUnit captured at construction. Each
 * wrapper chain holds an inner function, applies it to one argument, and wraps the partial result
 * in the next stage until the last stage returns a string. Stateless functions share one static
 * Instance; the others keep their captured values in public fields.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Melronor.Export.HmiScada;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        internal sealed partial class IntIntIntBoolCurry5Adapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>
        {
            /// <summary>
            /// Takes the function that remains once the leading string of the ten-argument chain is
            /// applied; it still awaits three ints, a bool and five strings.
            /// </summary>
            internal IntIntIntBoolCurry5Adapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Invoke(int arg)
            {
                // Applying the first int leaves a function awaiting eight more arguments. Wrapping
                // it in IntIntBoolCurry5Adapter keeps the one-argument-at-a-time shape, so
                // supplying all arguments in turn yields the same string the wrapped function
                // returns.
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> next = Inner.Invoke(arg);
                return new IntIntBoolCurry5Adapter(next);
            }
        }

        /// <summary>
        /// Head of a chain taking a string, three ints, a bool and five strings, and returning a
        /// string. Every stage only forwards, so the final result is exactly what InnerFunc
        /// produces for the same arguments.
        /// </summary>
        [Serializable]
        internal sealed class StringPrefixedFunc : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> InnerFunc;

            internal StringPrefixedFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> Invoke(string arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> next = InnerFunc.Invoke(arg);
                return new IntIntIntBoolCurry5Adapter(next);
            }
        }

        /// <summary>
        /// Maps a work to Some DurationMs only when that duration is positive. A duration of 0 or
        /// less gives None, which F# represents as null. For example, 250 gives Some 250, while 0
        /// or -5 gives None.
        /// </summary>
        [Serializable]
        internal sealed class DurationOrNoneSelector : FSharpFunc<IrWork, FSharpOption<int>>
        {
            internal DurationOrNoneSelector()
            {
            }

            public override FSharpOption<int> Invoke(IrWork w)
            {
                if (w.DurationMs > 0)
                {
                    return FSharpOption<int>.Some(w.DurationMs);
                }
                return null;
            }

            /// <summary>
            /// The selector has no fields, so a single shared instance serves every caller.
            /// </summary>
            internal static readonly DurationOrNoneSelector Instance = new DurationOrNoneSelector();
        }

        [Serializable]
        internal sealed class JsonStringTrimmer : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            internal JsonStringTrimmer()
            {
            }

            public override FSharpOption<string> Invoke(JsonNode n)
            {
                if (n is not null)
                {
                    return FSharpOption<string>.Some(n.GetValue<string>().Trim());
                }
                return null;
            }

            internal static readonly JsonStringTrimmer Instance = new JsonStringTrimmer();
        }

        /// <summary>
        /// Final stage of the double, int, int chain: it takes the last int and returns the inner
        /// function's string unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringWrapper2 : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunc;

            internal IntToStringWrapper2(FSharpFunc<int, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(int arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage of the double, int, int chain: it applies the first int and hands the
        /// one-int remainder to IntToStringWrapper2.
        /// </summary>
        [Serializable]
        internal sealed class DoubleIntToStringCurry : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

            internal DoubleIntToStringCurry(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> next = InnerFunc.Invoke(arg);
                return new IntToStringWrapper2(next);
            }
        }

        /// <summary>
        /// Head of a chain that takes a double and two ints and returns a string. Invoke applies
        /// the double and passes the two-int remainder to DoubleIntToStringCurry.
        /// </summary>
        [Serializable]
        internal sealed class DoubleArgStringCurry : FSharpFunc<double, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<double, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

            internal DoubleArgStringCurry(FSharpFunc<double, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(double arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> next = InnerFunc.Invoke(arg);
                return new DoubleIntToStringCurry(next);
            }
        }

        /// <summary>
        /// Final stage of the string, int, int forwarder chain: it applies the last int and returns
        /// the resulting string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringForwarder3 : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunc;

            internal IntToStringForwarder3(FSharpFunc<int, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(int arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage of the forwarder chain: it applies one int and wraps the remainder in
        /// IntToStringForwarder3.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryForwarder : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

            internal IntCurryForwarder(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> next = InnerFunc.Invoke(arg);
                return new IntToStringForwarder3(next);
            }
        }

        /// <summary>
        /// Head of a string, int, int chain. Calling it with a string, then 2, then 7 invokes
        /// InnerFunc with those same three values in that order, passing through IntCurryForwarder
        /// and IntToStringForwarder3.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryForwarder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

            internal StringCurryForwarder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> next = InnerFunc.Invoke(arg);
                return new IntCurryForwarder(next);
            }
        }

        /// <summary>
        /// Final stage of the relay chain: it returns InnerFunc's string for the last int.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringRelay : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunc;

            internal IntToStringRelay(FSharpFunc<int, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(int arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage of the relay chain: it applies one int and passes the remainder to
        /// IntToStringRelay.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryRelay : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

            internal IntCurryRelay(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> next = InnerFunc.Invoke(arg);
                return new IntToStringRelay(next);
            }
        }

        /// <summary>
        /// Head of another string, int, int chain with the same shape as the forwarder chain. Each
        /// stage type is separate, so the two chains can be changed independently.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryRelay : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

            internal StringCurryRelay(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> next = InnerFunc.Invoke(arg);
                return new IntCurryRelay(next);
            }
        }

        /// <summary>
        /// True when a scan's CompletedWorks is not empty, so scans that completed no work are
        /// filtered out.
        /// </summary>
        [Serializable]
        internal sealed class ScanHasCompletedWorks : FSharpFunc<ScanSnapshot, bool>
        {
            internal ScanHasCompletedWorks()
            {
            }

            public override bool Invoke(ScanSnapshot s)
            {
                return !s.CompletedWorks.IsEmpty;
            }

            internal static readonly ScanHasCompletedWorks Instance = new ScanHasCompletedWorks();
        }

        /// <summary>
        /// Gives the elapsed time from acceptance to completion for rounds that have completed. The
        /// result is (CompletedScan - AcceptedScan) * MsPerUnit.
        /// </summary>
        [Serializable]
        internal sealed class ScanLatencyCalculator : FSharpFunc<ApiRoundRecord, FSharpOption<int>>
        {
            /// <summary>
            /// Milliseconds per scan. Every scan difference is multiplied by this value to give a
            /// duration.
            /// </summary>
            public int MsPerUnit;

            internal ScanLatencyCalculator(int msPerUnit)
            {
                MsPerUnit = msPerUnit;
            }

            public override FSharpOption<int> Invoke(ApiRoundRecord r)
            {
                FSharpOption<int> completed = r.CompletedScan;
                // A round with no completed scan yields None here. UnverifiedLatencyCalculator
                // returns Some only for such rounds, so each record gets Some from exactly one of
                // the two calculators.
                if (completed == null)
                {
                    return null;
                }
                int completedScan = completed.Value;
                // Worked example: AcceptedScan 10, CompletedScan 13 and MsPerUnit 5 give Some 15.
                // This value is not clamped.
                return FSharpOption<int>.Some((completedScan - r.AcceptedScan) * MsPerUnit);
            }
        }

        /// <summary>
        /// Estimates the latency of rounds that are still open, measured against how many scans
        /// verification has covered. It captures the verification report and MsPerUnit.
        /// </summary>
        [Serializable]
        internal sealed class UnverifiedLatencyCalculator : FSharpFunc<ApiRoundRecord, FSharpOption<int>>
        {
            public VerificationReport Verification;
            public int MsPerUnit;

            internal UnverifiedLatencyCalculator(VerificationReport verification, int msPerUnit)
            {
                Verification = verification;
                MsPerUnit = msPerUnit;
            }

            public override FSharpOption<int> Invoke(ApiRoundRecord r)
            {
                if (r.CompletedScan == null)
                {
                    // The open time is measured up to ScansVerified and clamped at zero. With
                    // ScansVerified 20 and MsPerUnit 10, AcceptedScan 17 gives Some 30, while
                    // AcceptedScan 25 gives Some 0 rather than a negative value.
                    return FSharpOption<int>.Some(Math.Max(0, Verification.ScansVerified - r.AcceptedScan) * MsPerUnit);
                }
                // Completed rounds return None so they are left to ScanLatencyCalculator.
                return null;
            }
        }

        /// <summary>
        /// Matches the work named as the bottleneck in the SCADA/OEE package. The id may be either
        /// the work's short Id or its QualifiedId.
        /// </summary>
        [Serializable]
        internal sealed class BottleneckWorkMatcher : FSharpFunc<IrWork, bool>
        {
            public ScadaAndOeePackage scadaPkg;

            internal BottleneckWorkMatcher(ScadaAndOeePackage scadaPkg)
            {
                this.scadaPkg = scadaPkg;
            }

            public override bool Invoke(IrWork w)
            {
                // Static string.Equals is ordinal and case-sensitive, and it accepts null on
                // either side. The short Id is tried first, and QualifiedId is checked only when
                // it does not match.
                if (string.Equals(w.Id, scadaPkg.BottleneckWorkId))
                {
                    return true;
                }
                return string.Equals(w.QualifiedId, scadaPkg.BottleneckWorkId);
            }
        }

        /// <summary>
        /// Two-argument comparer that orders works by DurationMs from longest to shortest.
        /// </summary>
        [Serializable]
        internal sealed class IrWorkDurationComparer : OptimizedClosures.FSharpFunc<IrWork, IrWork, int>
        {
            internal IrWorkDurationComparer()
            {
            }

            public override int Invoke(IrWork left, IrWork right)
            {
                int rightMs = right.DurationMs;
                int leftMs = left.DurationMs;
                // Returns 1 when right is longer, -1 when left is longer, and 0 when they are
                // equal. For example, left 100 and right 250 give 1, so the longer work sorts
                // first. Comparing instead of subtracting keeps the result within -1..1 even for
                // extreme ints, where right - left could overflow.
                return (rightMs > leftMs ? 1 : 0) - (rightMs < leftMs ? 1 : 0);
            }

            internal static readonly IrWorkDurationComparer Instance = new IrWorkDurationComparer();
        }

        /// <summary>
        /// Keeps only mutants whose Status is exactly "Killed" or "Survived". Any other status, a
        /// different casing or null is rejected.
        /// </summary>
        [Serializable]
        internal sealed class MutantStatusFilter : FSharpFunc<MutantResult, bool>
        {
            internal MutantStatusFilter()
            {
            }

            public override bool Invoke(MutantResult m)
            {
                if (string.Equals(m.Status, "Killed"))
                {
                    return true;
                }
                return string.Equals(m.Status, "Survived");
            }

            internal static readonly MutantStatusFilter Instance = new MutantStatusFilter();
        }

        /// <summary>
        /// Final stage of the trampoline chain: it returns the inner string for the last int.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringTrampoline : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunc;

            internal IntToStringTrampoline(FSharpFunc<int, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(int arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage of the trampoline chain: it applies one int and wraps the rest in
        /// IntToStringTrampoline.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryTrampoline : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

            internal IntCurryTrampoline(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> next = InnerFunc.Invoke(arg);
                return new IntToStringTrampoline(next);
            }
        }

        /// <summary>
        /// Head of a third string, int, int chain. Its stages simply forward each argument to the
        /// wrapped function in order.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryTrampoline : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

            internal StringCurryTrampoline(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> next = InnerFunc.Invoke(arg);
                return new IntCurryTrampoline(next);
            }
        }

        /// <summary>
        /// Last stage of the string, int, int, int chain: it applies the fourth argument and
        /// returns the string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringQuadRelay : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunc;

            internal IntToStringQuadRelay(FSharpFunc<int, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(int arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Third stage: it applies the second int and leaves one int for IntToStringQuadRelay.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryTripleRelay : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

            internal IntCurryTripleRelay(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                FSharpFunc<int, string> next = InnerFunc.Invoke(arg);
                return new IntToStringQuadRelay(next);
            }
        }

        /// <summary>
        /// Second stage: it applies the first int and passes the two-int remainder to
        /// IntCurryTripleRelay.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryDoubleRelay : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

            internal IntCurryDoubleRelay(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> next = InnerFunc.Invoke(arg);
                return new IntCurryTripleRelay(next);
            }
        }

        /// <summary>
        /// Head of a chain that takes a string and three ints. Each Invoke consumes one argument,
        /// so the string reaches InnerFunc first and the ints follow in call order.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryTripleRelay : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> InnerFunc;

            internal StringCurryTripleRelay(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> next = InnerFunc.Invoke(arg);
                return new IntCurryDoubleRelay(next);
            }
        }

        /// <summary>
        /// Single stage that forwards one int to its inner function and returns the string
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringQuaternaryRelay : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunc;

            internal IntToStringQuaternaryRelay(FSharpFunc<int, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(int arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        [Serializable]
        internal sealed partial class CurryTailHolder : FSharpFunc<int, FSharpFunc<int, string>>
        {
            /// <summary>
            /// Holds a function that still awaits two ints before producing a string.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;
        }
    }
}
