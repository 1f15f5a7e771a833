/*
 * Supplies small FSharpFunc subclasses used as function values for building guard text, name text
 * and trimmed call specs. Most are adapters over a curried function: a step class applies one
 * argument to the function it holds and wraps the returned partial function in the next adapter,
 * and an end class returns the final string, so a function of two to four arguments is fed one
 * argument per Invoke. The other classes carry captured state (a project, a guard environment or
 * an API round) and turn an IrWork or IrCallSpec into a guard string, a TRUE/FALSE literal, a
 * match test or a copy of a call spec.
 */
using System;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        internal sealed partial class CurryStep01 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Curried two-string function being adapted; the constructor assigns it and each
            /// Invoke reads it.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep01(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the first string to Wrapped and returns a CurryEnd01 over the partial
            /// result, so invoking with "a" and then "b" yields Wrapped "a" "b".
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd01(next);
            }
        }
        /// <summary>
        /// End link of a curried chain: holds a one-string function and returns its output for the
        /// last argument. CurryStep01 and CurryStep02 both finish here.
        /// </summary>
        [Serializable]
                internal sealed class CurryEnd01 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd01(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Forwards the last argument directly; an exception thrown by Wrapped reaches the
            /// caller unchanged.
            /// </summary>
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Same shape as CurryStep01 and also ends in CurryEnd01, so for the same wrapped function
        /// both classes give the same text.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep02 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep02(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd01(next);
            }
        }
        /// <summary>
        /// End adapter created by CurryStep03; it returns the wrapped function's result for the
        /// final string.
        /// </summary>
        [Serializable]
                internal sealed class CurryEnd02 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd02(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Two-string adapter whose partial result is wrapped in CurryEnd02.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep03 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep03(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Feeds the first string, then hands the remaining one-string function to CurryEnd02.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd02(next);
            }
        }
        /// <summary>
        /// End adapter created by CurryStep04; it forwards the final string.
        /// </summary>
        [Serializable]
                internal sealed class CurryEnd03 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd03(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Two-string adapter that finishes in CurryEnd03.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep04 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep04(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the first string and wraps the one-string remainder in CurryEnd03.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd03(next);
            }
        }
        /// <summary>
        /// End adapter created by CurryStep05, and therefore the last link of the chains that start
        /// at CurryStep06 and CurryStep07.
        /// </summary>
        [Serializable]
                internal sealed class CurryEnd04 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd04(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Two-string adapter; besides standing alone, it is the tail that CurryStep06 hands its
        /// partial result to.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep05 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep05(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies one string and wraps the remaining one-string function in CurryEnd04.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd04(next);
            }
        }
        /// <summary>
        /// Three-string adapter. With f wrapped, Invoke("a") gives CurryStep05(f "a"), then "b"
        /// gives CurryEnd04(f "a" "b"), then "c" returns f "a" "b" "c".
        /// </summary>
        [Serializable]
        internal sealed class CurryStep06 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep06(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Peels off the first of three strings; CurryStep05 takes over the remaining two.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string input)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryStep05(next);
            }
        }
        /// <summary>
        /// Four-string adapter, the longest chain here: CurryStep07, CurryStep06, CurryStep05, then
        /// CurryEnd04, one link per argument.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep07 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep07(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the first of four strings and passes the three-string remainder to
            /// CurryStep06; nothing is evaluated by Wrapped beyond what it does on partial
            /// application.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string input)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryStep06(next);
            }
        }
        /// <summary>
        /// End adapter created by CurryStep08; it forwards the final string.
        /// </summary>
        [Serializable]
        internal sealed class CurryEnd05 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd05(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Two-string adapter ending in CurryEnd05; it also serves as the tail of CurryStep09.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep08 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep08(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the first string and wraps the one-string remainder in CurryEnd05.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd05(next);
            }
        }
        /// <summary>
        /// Three-string adapter: Invoke("a") gives CurryStep08(f "a"), the next string gives
        /// CurryEnd05, and the third returns the text.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep09 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep09(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Peels off the first string; CurryStep08 handles the other two.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string input)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryStep08(next);
            }
        }
        /// <summary>
        /// End adapter created by CurryStep10; it forwards the final string.
        /// </summary>
        [Serializable]
        internal sealed class CurryEnd06 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd06(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Two-string adapter that finishes in CurryEnd06.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep10 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep10(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the first string and wraps the one-string remainder in CurryEnd06.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd06(next);
            }
        }
        /// <summary>
        /// End adapter created by IntCurryStep2; its argument is the last string after the int.
        /// </summary>
        [Serializable]
        internal sealed class CurryEnd07 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd07(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Adapter whose first argument is an int followed by a string, used as the middle link of
        /// CurryStep11.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryStep2 : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntCurryStep2(FSharpFunc<int, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the int and wraps the remaining one-string function in CurryEnd07.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(int input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd07(next);
            }
        }
        /// <summary>
        /// Mixed three-argument adapter taking a string, an int, then a string. With f wrapped,
        /// Invoke("a") gives IntCurryStep2(f "a"), Invoke(3) gives CurryEnd07(f "a" 3), and
        /// Invoke("b") returns f "a" 3 "b".
        /// </summary>
        [Serializable]
        internal sealed class CurryStep11 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep11(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the leading string; the int and final string go through IntCurryStep2.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string input)
            {
                FSharpFunc<int, FSharpFunc<string, string>> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.IntCurryStep2(next);
            }
        }
        /// <summary>
        /// End adapter created by ApiNameFormatter; it forwards the final string.
        /// </summary>
        [Serializable]
        internal sealed class CurryEnd08 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd08(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Two-string adapter; it does no formatting itself, so the produced text comes entirely
        /// from Wrapped, and it finishes in CurryEnd08.
        /// </summary>
        [Serializable]
        internal sealed class ApiNameFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ApiNameFormatter(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the first string and wraps the one-string remainder in CurryEnd08.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd08(next);
            }
        }
        /// <summary>
        /// Turns a work into a phase-comparison condition string. It holds no state, so one shared
        /// instance serves every caller.
        /// </summary>
        [Serializable]
        internal sealed class WorkNameSelector : FSharpFunc<IrWork, string>
        {
            /// <summary>
            /// Created once by the static constructor before first use of the class.
            /// </summary>
            internal static readonly CodegenEngine.WorkNameSelector Instance;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            static WorkNameSelector()
            {
                CodegenEngine.WorkNameSelector.Instance = new CodegenEngine.WorkNameSelector();
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal WorkNameSelector()
            {
            }
            /// <summary>
            /// Formats the sanitised work id into the pattern; if safeStId(w.Id) returned "Pump1",
            /// the result would be "(W_Pump1_PHASE = 1)". The work id is not used raw, only through
            /// safeStId.
            /// </summary>
            public override string Invoke(IrWork w)
            {
                return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("(W_%s_PHASE = 1)")).Invoke(CodegenEngine.safeStId(w.Id));
            }
        }
        /// <summary>
        /// Predicate that keeps the works belonging to the system named by the captured API round.
        /// </summary>
        [Serializable]
        internal sealed class ApiRoundWorkFilter : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// Round whose SystemName every work is compared against; assigned by the constructor.
            /// </summary>
            public IrApiRound Round;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ApiRoundWorkFilter(IrApiRound round)
            {
                this.Round = round;
            }
            public override bool Invoke(IrWork w)
            {
                // The static string.Equals compares ordinally and case-sensitively, so "Conveyor"
                // and "conveyor" do not match, while two null names do match.
                return string.Equals(w.SystemName, this.Round.SystemName);
            }
        }
        /// <summary>
        /// End adapter created by BusyOutFormatter; it forwards the final string.
        /// </summary>
        [Serializable]
        internal sealed class CurryEnd09 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd09(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Two-string adapter that finishes in CurryEnd09; like the others, the text itself comes
        /// from Wrapped.
        /// </summary>
        [Serializable]
        internal sealed class BusyOutFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BusyOutFormatter(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the first string and wraps the one-string remainder in CurryEnd09.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd09(next);
            }
        }
        /// <summary>
        /// End adapter created by CurryStep14; it forwards the final string.
        /// </summary>
        [Serializable]
        internal sealed class CurryEnd10 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryEnd10(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }
            public override string Invoke(string input)
            {
                return this.Wrapped.Invoke(input);
            }
        }
        /// <summary>
        /// Two-string adapter that finishes in CurryEnd10.
        /// </summary>
        [Serializable]
        internal sealed class CurryStep14 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CurryStep14(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }
            /// <summary>
            /// Applies the first string and wraps the one-string remainder in CurryEnd10.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> next = this.Wrapped.Invoke(input);
                return new CodegenEngine.CurryEnd10(next);
            }
        }
        /// <summary>
        /// Maps a work's initial-value decision to the literal "TRUE" or "FALSE". Deriving from
        /// OptimizedClosures.FSharpFunc lets callers pass all three arguments in one call, and the
        /// base class handles one-at-a-time application.
        /// </summary>
        [Serializable]
        internal sealed class InitialValueFlag : OptimizedClosures.FSharpFunc<IrWork, bool, FSharpOption<string>, string>
        {
            public ControlProjectIr Project;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal InitialValueFlag(ControlProjectIr project)
            {
                this.Project = project;
            }
            /// <summary>
            /// The flag d and the optional observation e are not read here; they are handed
            /// unchanged to requireWorkInitialValue together with the captured project.
            /// </summary>
            public override string Invoke(IrWork w, bool d, FSharpOption<string> e)
            {
                string nodeValue;
                // Only the two upper-case literals can come out; any exception from the check
                // propagates instead of defaulting to FALSE.
                if (ClosedInitialGuard.requireWorkInitialValue(this.Project, w, d, e))
                {
                    nodeValue = "TRUE";
                }
                else
                {
                    nodeValue = "FALSE";
                }
                return nodeValue;
            }
        }
        /// <summary>
        /// Builds the finite-state guard text for a work from the captured project and guard
        /// environment, choosing which term the guard observes.
        /// </summary>
        [Serializable]
        internal sealed class FiniteStateGuardEmitter : OptimizedClosures.FSharpFunc<IrWork, bool, FSharpOption<string>, string>
        {
            public ControlProjectIr Project;
            public GuardEnvironment env;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal FiniteStateGuardEmitter(ControlProjectIr project, GuardEnvironment env)
            {
                this.Project = project;
                this.env = env;
            }
            /// <summary>
            /// The work's id is sanitised with safeStId before it goes into the guard, while the
            /// observation term is used as given.
            /// </summary>
            public override string Invoke(IrWork w, bool d, FSharpOption<string> e)
            {
                FSharpOption<string> observedOpt = e;
                string def = w.QualifiedId;
                string observationTerm;
                // An F# None arrives as null, so with e = None the guard observes the work's own
                // QualifiedId, and with e = Some "X" it observes "X".
                if (observedOpt != null)
                {
                    observationTerm = observedOpt.Value;
                }
                else
                {
                    observationTerm = def;
                }
                // C# evaluates arguments left to right, so safeStId runs before
                // requireWorkProgram, and emitFiniteStGuard starts only after both have returned.
                return CodegenEngine.emitFiniteStGuard(this.Project, this.env, CodegenEngine.safeStId(w.Id), observationTerm, ClosedInitialGuard.requireWorkProgram(this.env, w, d, e));
            }
        }
        /// <summary>
        /// Builds the guard text for one call of a work; unlike FiniteStateGuardEmitter it has no
        /// optional observation and always observes the call's CallId.
        /// </summary>
        [Serializable]
        internal sealed class CallGuardEmitter : OptimizedClosures.FSharpFunc<IrWork, IrCallSpec, string>
        {
            public ControlProjectIr Project;
            public GuardEnvironment env;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CallGuardEmitter(ControlProjectIr project, GuardEnvironment env)
            {
                this.Project = project;
                this.env = env;
            }
            public override string Invoke(IrWork w, IrCallSpec c)
            {
                // The guard program comes from requireCallGuardProgram for this work and call
                // pair, and the work id is again sanitised with safeStId.
                return CodegenEngine.emitFiniteStGuard(this.Project, this.env, CodegenEngine.safeStId(w.Id), c.CallId, ClosedInitialGuard.requireCallGuardProgram(this.env, w, c));
            }
        }
        /// <summary>
        /// Produces a new IrCallSpec from an existing one with some fields cleared; it holds no
        /// state, so a single shared instance is used.
        /// </summary>
        [Serializable]
        internal sealed class CallSpecCloner : FSharpFunc<IrCallSpec, IrCallSpec>
        {
            /// <summary>
            /// Created once by the static constructor before first use of the class.
            /// </summary>
            internal static readonly CodegenEngine.CallSpecCloner Instance;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            static CallSpecCloner()
            {
                CodegenEngine.CallSpecCloner.Instance = new CodegenEngine.CallSpecCloner();
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CallSpecCloner()
            {
            }
            /// <summary>
            /// Returns a new object and does not modify c; fields other than the cleared ones are
            /// passed to the constructor as they are, so list and option values are shared with c.
            /// </summary>
            public override IrCallSpec Invoke(IrCallSpec c)
            {
                // The two string options after ReuseCompleted are set to None and the interlock
                // list to empty, so the copy carries no interlock specs whatever c held; every
                // other argument is taken from c in constructor order.
                return new Melronor.Ir.IrCallSpec(c.CallId, c.CallIndex, c.CallerWorkId, c.RawTargetRef, c.TargetWorkId, c.TargetSystemName, c.TargetApiNameOpt, c.ObserveExprOpt, c.ObserveWorkIdOpt, c.ExecutionUnsupportedReasons, c.PredecessorCallIds, c.PredecessorCallIndices, c.ReuseCompleted, (FSharpOption<string>)null, (FSharpOption<string>)null, ListModule.Empty<IrInterlockSpec>(), c.ActionOpt, c.SensingOpt, c.ContactOpt, c.IoSpecs, c.SensorInputAddressOpt, c.ActuatorOutputAddressOpt);
            }
        }
    }
}
