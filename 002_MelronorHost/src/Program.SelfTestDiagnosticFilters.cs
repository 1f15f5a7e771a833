/*
 * Supplies small F# function objects for the host self-test. Some are predicates that pick out
 * error diagnostics, a specific error code, a diagnostic at an expected line and column, or scan
 * snapshots in a given phase. The rest are curried wrappers: each holds an F# function in its
 * Inner field and, given its first argument, invokes Inner with it at once and wraps the partial
 * result in the next wrapper down. A chain such as string, int, int, diagnostic list is therefore
 * applied one argument per Invoke until the last forwarder passes the final argument straight
 * through. Stateless predicates expose a shared Instance; the position matcher alone carries
 * state, the expected line and column.
 */
using System;
using Melronor.Core;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSelfTest
    {
        internal sealed partial class IntCurryApplier : FSharpFunc<int, FSharpFunc<int, Unit>>
        {
            /// <summary>
            /// Applies the first int to Inner immediately, so any work the inner function does on
            /// partial application happens here, and returns an IntForwarder holding that partial
            /// result for the second int.
            /// </summary>
            public override FSharpFunc<int, Unit> Invoke(int first)
            {
                FSharpFunc<int, Unit> next = Inner.Invoke(first);
                return new IntForwarder(next);
            }
        }

        /// <summary>
        /// Entry of a three-step chain (diagnostic list, then two ints, then unit) that continues
        /// through IntCurryApplier and IntForwarder.
        /// </summary>
        internal sealed class DiagnosticsCurryApplier : FSharpFunc<FSharpList<Diagnostic>, FSharpFunc<int, FSharpFunc<int, Unit>>>
        {
            /// <summary>
            /// Public and mutable; replacing it affects only later Invoke calls, because each
            /// wrapper already returned keeps the partial result it was built from.
            /// </summary>
            public FSharpFunc<FSharpList<Diagnostic>, FSharpFunc<int, FSharpFunc<int, Unit>>> Inner;

            internal DiagnosticsCurryApplier(FSharpFunc<FSharpList<Diagnostic>, FSharpFunc<int, FSharpFunc<int, Unit>>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Example: applier.Invoke(list).Invoke(4).Invoke(9) calls Inner.Invoke(list) here,
            /// then that result's Invoke(4) inside IntCurryApplier, and finally the forwarder
            /// passes 9 on.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, Unit>> Invoke(FSharpList<Diagnostic> diagnostics)
            {
                FSharpFunc<int, FSharpFunc<int, Unit>> next = Inner.Invoke(diagnostics);
                return new IntCurryApplier(next);
            }
        }

        /// <summary>
        /// Last link of the two-string chain started by StringCurryApplier; adds no behaviour and
        /// returns whatever unit the inner function returns.
        /// </summary>
        internal sealed class StringUnitForwarder2 : FSharpFunc<string, Unit>
        {
            public FSharpFunc<string, Unit> Inner;

            internal StringUnitForwarder2(FSharpFunc<string, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Derives directly from FSharpFunc rather than from an optimized multi-argument closure,
        /// so an F# call supplying both strings reaches it as two separate Invoke calls.
        /// </summary>
        internal sealed class StringCurryApplier : FSharpFunc<string, FSharpFunc<string, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<string, Unit>> Inner;

            internal StringCurryApplier(FSharpFunc<string, FSharpFunc<string, Unit>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Inner sees the first string now; the second string is delivered only when the
            /// returned forwarder is invoked.
            /// </summary>
            public override FSharpFunc<string, Unit> Invoke(string first)
            {
                FSharpFunc<string, Unit> next = Inner.Invoke(first);
                return new StringUnitForwarder2(next);
            }
        }

        /// <summary>
        /// Predicate for error diagnostics. Severity is compared ordinally ignoring case, so
        /// "error", "Error" and "ERROR" all match. Severity must be non-null, since Equals is
        /// called on it as an instance method.
        /// </summary>
        internal sealed class ErrorSeverityFilter2 : FSharpFunc<Diagnostic, bool>
        {
            internal ErrorSeverityFilter2()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly ErrorSeverityFilter2 Instance = new ErrorSeverityFilter2();
        }

        /// <summary>
        /// Narrower than the severity filter: both tests must pass. The code test uses the static
        /// string.Equals, which is ordinal and case-sensitive, so a lower-case form of the code or
        /// a null Code yields false.
        /// </summary>
        internal sealed class ErrorCodeFilter : FSharpFunc<Diagnostic, bool>
        {
            internal ErrorCodeFilter()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                // Severity is tested first; a non-error returns false without reading Code.
                if (d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase))
                {
                    return string.Equals(d.Code, "DS2-E001");
                }
                return false;
            }

            internal static readonly ErrorCodeFilter Instance = new ErrorCodeFilter();
        }

        /// <summary>
        /// Selects snapshots whose "Act" phase value equals "Finish". The static string.Equals
        /// comparison is ordinal and case-sensitive, so "finish" does not match, and a null value
        /// returns false rather than throwing.
        /// </summary>
        internal sealed class FinishPhaseFilter : FSharpFunc<ScanSnapshot, bool>
        {
            internal FinishPhaseFilter()
            {
            }

            public override bool Invoke(ScanSnapshot s)
            {
                return string.Equals(s.Phases["Act"], "Finish");
            }

            internal static readonly FinishPhaseFilter Instance = new FinishPhaseFilter();
        }

        /// <summary>
        /// Same shape as FinishPhaseFilter, but keyed on "WorkB" and compared with "Going", again
        /// case-sensitively.
        /// </summary>
        internal sealed class WorkBGoingFilter : FSharpFunc<ScanSnapshot, bool>
        {
            internal WorkBGoingFilter()
            {
            }

            public override bool Invoke(ScanSnapshot s)
            {
                return string.Equals(s.Phases["WorkB"], "Going");
            }

            internal static readonly WorkBGoingFilter Instance = new WorkBGoingFilter();
        }

        /// <summary>
        /// Final link of the two-int chain built by IntCurryApplier2.
        /// </summary>
        internal sealed class IntUnitForwarder2 : FSharpFunc<int, Unit>
        {
            public FSharpFunc<int, Unit> Inner;

            internal IntUnitForwarder2(FSharpFunc<int, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-int chain: Invoke applies the first int to Inner and returns an IntUnitForwarder2
        /// for the second.
        /// </summary>
        internal sealed class IntCurryApplier2 : FSharpFunc<int, FSharpFunc<int, Unit>>
        {
            public FSharpFunc<int, FSharpFunc<int, Unit>> Inner;

            internal IntCurryApplier2(FSharpFunc<int, FSharpFunc<int, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, Unit> Invoke(int first)
            {
                FSharpFunc<int, Unit> next = Inner.Invoke(first);
                return new IntUnitForwarder2(next);
            }
        }

        /// <summary>
        /// Matches one expected error by identity and position. Severity must be error in any case,
        /// Code and SpecCode must both equal the same literal, and Line and Column must equal the
        /// expected values.
        /// </summary>
        internal sealed class DiagnosticPositionMatcher : FSharpFunc<Diagnostic, bool>
        {
            /// <summary>
            /// Set at construction, so each expected position needs its own matcher instance,
            /// unlike the singleton filters.
            /// </summary>
            public int expLine;
            public int expCol;

            internal DiagnosticPositionMatcher(int expLine, int expCol)
            {
                this.expLine = expLine;
                this.expCol = expCol;
            }

            public override bool Invoke(Diagnostic d)
            {
                if (d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(d.Code, "DS2-E001")
                    && string.Equals(d.SpecCode, "DS2-E001")
                    && d.Line == expLine)
                {
                    return d.Column == expCol;
                }
                return false;
            }
        }

        /// <summary>
        /// Final link of the string, int, int, diagnostic list chain; hands the list to the inner
        /// function unchanged.
        /// </summary>
        internal sealed class DiagnosticListAction2 : FSharpFunc<FSharpList<Diagnostic>, Unit>
        {
            public FSharpFunc<FSharpList<Diagnostic>, Unit> Inner;

            internal DiagnosticListAction2(FSharpFunc<FSharpList<Diagnostic>, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(FSharpList<Diagnostic> diagnostics)
            {
                return Inner.Invoke(diagnostics);
            }
        }

        internal sealed class IntDiagnosticListCurry : FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>
        {
            public FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>> Inner;

            internal IntDiagnosticListCurry(FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<FSharpList<Diagnostic>, Unit> Invoke(int value)
            {
                FSharpFunc<FSharpList<Diagnostic>, Unit> next = Inner.Invoke(value);
                return new DiagnosticListAction2(next);
            }
        }

        /// <summary>
        /// Applies the first of the two ints and returns IntDiagnosticListCurry for the second.
        /// </summary>
        internal sealed class IntIntDiagnosticListCurry : FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>> Inner;

            internal IntIntDiagnosticListCurry(FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>> Invoke(int value)
            {
                FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>> next = Inner.Invoke(value);
                return new IntDiagnosticListCurry(next);
            }
        }

        /// <summary>
        /// Outermost wrapper for a function taking a string, two ints and a diagnostic list. Each
        /// Invoke peels off one argument. This class applies the string and returns
        /// IntIntDiagnosticListCurry, which applies one int and returns IntDiagnosticListCurry,
        /// which applies the other and returns DiagnosticListAction2.
        /// </summary>
        internal sealed class StringIntIntDiagnosticListCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>>> Inner;

            internal StringIntIntDiagnosticListCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>> Invoke(string value)
            {
                // Inner is called with the string right away, so an exception thrown by the inner
                // function during partial application surfaces here, not when the list is finally
                // supplied.
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpList<Diagnostic>, Unit>>> next = Inner.Invoke(value);
                return new IntIntDiagnosticListCurry(next);
            }
        }

        /// <summary>
        /// Performs the same test as ErrorSeverityFilter2 as a separate singleton type; both give
        /// the same result for any Diagnostic.
        /// </summary>
        internal sealed class ErrorSeverityCheck : FSharpFunc<Diagnostic, bool>
        {
            internal ErrorSeverityCheck()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Stateless, so a single shared instance is enough.
            /// </summary>
            internal static readonly ErrorSeverityCheck Instance = new ErrorSeverityCheck();
        }

        internal sealed class StringUnitInvoker : FSharpFunc<string, Unit>
        {
            public FSharpFunc<string, Unit> Inner;

            internal StringUnitInvoker(FSharpFunc<string, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string chain ending in StringUnitInvoker, built the same way as StringCurryApplier.
        /// </summary>
        internal sealed class StringCurryApplier2 : FSharpFunc<string, FSharpFunc<string, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<string, Unit>> Inner;

            internal StringCurryApplier2(FSharpFunc<string, FSharpFunc<string, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, Unit> Invoke(string first)
            {
                FSharpFunc<string, Unit> next = Inner.Invoke(first);
                return new StringUnitInvoker(next);
            }
        }

        internal sealed class StringUnitRelay : FSharpFunc<string, Unit>
        {
            public FSharpFunc<string, Unit> Inner;

            internal StringUnitRelay(FSharpFunc<string, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// A further two-string chain, ending in StringUnitRelay.
        /// </summary>
        internal sealed class StringCurryApplier3 : FSharpFunc<string, FSharpFunc<string, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<string, Unit>> Inner;

            internal StringCurryApplier3(FSharpFunc<string, FSharpFunc<string, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, Unit> Invoke(string first)
            {
                FSharpFunc<string, Unit> next = Inner.Invoke(first);
                return new StringUnitRelay(next);
            }
        }

        /// <summary>
        /// Ends the string-then-int chain started by StringIntCurryApplier.
        /// </summary>
        internal sealed class IntUnitRelay : FSharpFunc<int, Unit>
        {
            public FSharpFunc<int, Unit> Inner;

            internal IntUnitRelay(FSharpFunc<int, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies a string, then returns IntUnitRelay to take the int.
        /// </summary>
        internal sealed class StringIntCurryApplier : FSharpFunc<string, FSharpFunc<int, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<int, Unit>> Inner;

            internal StringIntCurryApplier(FSharpFunc<string, FSharpFunc<int, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, Unit> Invoke(string value)
            {
                FSharpFunc<int, Unit> next = Inner.Invoke(value);
                return new IntUnitRelay(next);
            }
        }

        /// <summary>
        /// Final link of the string, string, int chain; passes the int straight to the inner
        /// function.
        /// </summary>
        internal sealed class IntUnitTail : FSharpFunc<int, Unit>
        {
            public FSharpFunc<int, Unit> Inner;

            internal IntUnitTail(FSharpFunc<int, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringIntCurryForwarder2 : FSharpFunc<string, FSharpFunc<int, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<int, Unit>> Inner;

            internal StringIntCurryForwarder2(FSharpFunc<string, FSharpFunc<int, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, Unit> Invoke(string value)
            {
                FSharpFunc<int, Unit> next = Inner.Invoke(value);
                return new IntUnitTail(next);
            }
        }

        /// <summary>
        /// Three-step chain of string, string, int. This class applies the first string,
        /// StringIntCurryForwarder2 the second, and IntUnitTail passes the int to the final inner
        /// function.
        /// </summary>
        internal sealed class StringStringIntCurryApplier : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, Unit>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, Unit>>> Inner;

            internal StringStringIntCurryApplier(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, Unit>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, Unit>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<int, Unit>> next = Inner.Invoke(value);
                return new StringIntCurryForwarder2(next);
            }
        }

        internal sealed class StringUnitTail : FSharpFunc<string, Unit>
        {
            public FSharpFunc<string, Unit> Inner;

            internal StringUnitTail(FSharpFunc<string, Unit> inner)
            {
                Inner = inner;
            }

            public override Unit Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies an int first, then returns StringUnitTail to take a string.
        /// </summary>
        internal sealed class IntStringUnitCurry : FSharpFunc<int, FSharpFunc<string, Unit>>
        {
            public FSharpFunc<int, FSharpFunc<string, Unit>> Inner;

            internal IntStringUnitCurry(FSharpFunc<int, FSharpFunc<string, Unit>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, Unit> Invoke(int value)
            {
                FSharpFunc<string, Unit> next = Inner.Invoke(value);
                return new StringUnitTail(next);
            }
        }

        internal sealed partial class CapturedStringClosure : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, Unit>>>
        {
            /// <summary>
            /// Curried function taking a string, an int and a string, in that order, and returning
            /// unit. It is held as a public mutable field like the other wrappers' Inner.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, Unit>>> Inner;
        }
    }
}
