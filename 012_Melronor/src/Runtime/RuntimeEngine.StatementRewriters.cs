/*
 * Turns regular-expression matches into Structured Text assignment statements over a set of work
 * symbols such as Going, Finish, Phase, OutputIntent, StartedAccepted and TokenRoot. Each rewriter
 * is an F# function from Match to string. It holds the symbol set and, for some rewriters, a bool
 * fixed at construction, and its Invoke fills a printf format's %s slots with symbol names or the
 * first captured group. The binder and forwarder classes are curried adapters: a binder takes one
 * string, applies it to the function it wraps, and returns the next adapter. This lets
 * FSharpFunc.InvokeFast feed two or four strings one at a time until the last forwarder yields the
 * text. Several rewriters ignore the match and emit fixed statements whose shape depends only on
 * their captured flag.
 */
using System;
using System.Collections.Immutable;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using PrintfModule = Microsoft.FSharp.Core.PrintfModule;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class ForcedGoingRewriter : FSharpFunc<Match, string>
        {
            /// <summary>
            /// With wid1NeedForcedGoing set, the match is ignored and two lines are emitted, Going
            /// set TRUE and Finish set FALSE. Otherwise Going gets the negation of the first
            /// captured group. For example, if WorkSymbols.Going is G and group 1 is X, the result
            /// is G := NOT (X);.
            /// </summary>
            public override string Invoke(Match m)
            {
                // Curried printer: supplying both string slots yields the finished statement text.
                FSharpFunc<string, FSharpFunc<string, string>> format;
                if (wid1NeedForcedGoing)
                {
                    // The first %s receives the Going symbol name and the second the Finish symbol
                    // name, so the order of the InvokeFast arguments decides which symbol is set
                    // TRUE.
                    format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s := TRUE;\n%s := FALSE;"));
                    return FSharpFunc<string, string>.InvokeFast(new StringPairFunc(format), WorkSymbols.Going, WorkSymbols.Finish);
                }
                // Group 1 is an empty string when it took no part in the match, which would leave
                // the emitted expression as NOT ().
                format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s := NOT (%s);"));
                return FSharpFunc<string, string>.InvokeFast(new StringCurryFunc(format), WorkSymbols.Going, m.Groups[1].Value);
            }
        }

        /// <summary>
        /// Last stage of a two-argument curried call. It holds the printer left after the first
        /// string is bound and returns the formatted text when given the second.
        /// </summary>
        [Serializable]
        internal sealed class ArgForwarder : FSharpFunc<string, string>
        {
            /// <summary>
            /// Partially applied printer, hidden from the debugger variable view.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ArgForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Pure delegation; no formatting happens here beyond what the wrapped printer does.
            /// </summary>
            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// First stage for two-slot formats. Invoke binds one string into the wrapped printer and
        /// wraps the remainder in an ArgForwarder, so a two-argument InvokeFast reaches the text in
        /// two steps.
        /// </summary>
        [Serializable]
        internal sealed class FirstArgBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FirstArgBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Each call builds a fresh ArgForwarder, so one binder can be applied to different
            /// first strings without shared state.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = InnerFunc.Invoke(arg);
                return new ArgForwarder(next);
            }
        }

        /// <summary>
        /// Rewrites a match into an assignment of the negated first captured group to the Finish
        /// symbol.
        /// </summary>
        [Serializable]
        internal sealed class FinishNegationRewriter : FSharpFunc<Match, string>
        {
            /// <summary>
            /// Symbol names captured at construction; only Finish is read by this rewriter.
            /// </summary>
            public Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet WorkSymbols;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FinishNegationRewriter(Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols)
            {
                this.WorkSymbols = workSymbols;
            }

            public override string Invoke(Match m)
            {
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s := NOT (%s);"));
                // Finish fills the first slot and the captured group the second. Swapping them
                // would emit an assignment to the matched text instead of to Finish.
                return FSharpFunc<string, string>.InvokeFast(new FirstArgBinder(format), WorkSymbols.Finish, m.Groups[1].Value);
            }
        }

        /// <summary>
        /// Forwarder paired with ChainedFirstArgBinder, delegating the second string exactly as
        /// ArgForwarder does.
        /// </summary>
        [Serializable]
        internal sealed class ChainedArgForwarder : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ChainedArgForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Binds the first string and returns a ChainedArgForwarder for the second, giving
        /// OutputIntentNegationRewriter its own two-step chain.
        /// </summary>
        [Serializable]
        internal sealed class ChainedFirstArgBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ChainedFirstArgBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = InnerFunc.Invoke(arg);
                return new ChainedArgForwarder(next);
            }
        }

        /// <summary>
        /// Rewrites a match into an assignment of the negated first captured group to the
        /// OutputIntent symbol.
        /// </summary>
        [Serializable]
        internal sealed class OutputIntentNegationRewriter : FSharpFunc<Match, string>
        {
            /// <summary>
            /// Only OutputIntent is read from this symbol set.
            /// </summary>
            public Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet WorkSymbols;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OutputIntentNegationRewriter(Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols)
            {
                this.WorkSymbols = workSymbols;
            }

            public override string Invoke(Match m)
            {
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s := NOT (%s);"));
                // OutputIntent is the assignment target in slot one, and the captured text goes
                // inside NOT (...) in slot two.
                return FSharpFunc<string, string>.InvokeFast(new ChainedFirstArgBinder(format), WorkSymbols.OutputIntent, m.Groups[1].Value);
            }
        }

        /// <summary>
        /// Ignores the match text completely. The emitted statement depends only on
        /// anyGlobalGateEffect, which is fixed when the rewriter is built.
        /// </summary>
        [Serializable]
        internal sealed class GlobalGateSnapRewriter : FSharpFunc<Match, string>
        {
            public Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet WorkSymbols;

            /// <summary>
            /// When true, only GLOBAL_GATE_SNAP is cleared and TokenRoot is not written.
            /// </summary>
            public bool anyGlobalGateEffect;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal GlobalGateSnapRewriter(Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols, bool anyGlobalGateEffect)
            {
                this.WorkSymbols = workSymbols;
                this.anyGlobalGateEffect = anyGlobalGateEffect;
            }

            public override string Invoke(Match match)
            {
                // With no global gate effect, a second line writes (0 - 2), which evaluates to -2,
                // into TokenRoot. The format has a single %s, so the one-argument printer is
                // invoked directly and no binder is involved.
                return anyGlobalGateEffect ? "GLOBAL_GATE_SNAP := FALSE;" : PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("GLOBAL_GATE_SNAP := FALSE;\n%s := (0 - 2);")).Invoke(WorkSymbols.TokenRoot);
            }
        }

        /// <summary>
        /// Forwarder for the second string of a RelayFirstArgBinder chain; it delegates to the
        /// wrapped printer.
        /// </summary>
        [Serializable]
        internal sealed class RelayArgForwarder : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RelayArgForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Binds the first string and returns a RelayArgForwarder for the second, following the
        /// same pattern as FirstArgBinder.
        /// </summary>
        [Serializable]
        internal sealed class RelayFirstArgBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RelayFirstArgBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = InnerFunc.Invoke(arg);
                return new RelayArgForwarder(next);
            }
        }

        /// <summary>
        /// Second-string stage of the chain that StartedAcceptedRewriter uses for its two-slot
        /// format.
        /// </summary>
        [Serializable]
        internal sealed class NestedArgForwarder : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal NestedArgForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Binds the StartedAccepted name into the printer and hands back a NestedArgForwarder
        /// awaiting TokenRoot.
        /// </summary>
        [Serializable]
        internal sealed class NestedFirstArgBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal NestedFirstArgBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = InnerFunc.Invoke(arg);
                return new NestedArgForwarder(next);
            }
        }

        /// <summary>
        /// Ignores the match text and clears StartedAccepted. Whether TokenRoot is also written
        /// depends on wid5EverStarts.
        /// </summary>
        [Serializable]
        internal sealed class StartedAcceptedRewriter : FSharpFunc<Match, string>
        {
            public Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet WorkSymbols;

            /// <summary>
            /// When true, only the StartedAccepted assignment is produced.
            /// </summary>
            public bool wid5EverStarts;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StartedAcceptedRewriter(Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols, bool wid5EverStarts)
            {
                this.WorkSymbols = workSymbols;
                this.wid5EverStarts = wid5EverStarts;
            }

            public override string Invoke(Match match)
            {
                if (wid5EverStarts)
                {
                    // The single slot is the StartedAccepted name, so the one-argument printer is
                    // applied directly.
                    return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("%s := FALSE;")).Invoke(WorkSymbols.StartedAccepted);
                }

                // Two lines: StartedAccepted is cleared, then TokenRoot receives (0 - 5), which
                // evaluates to -5.
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s := FALSE;\n%s := (0 - 5);"));
                // The argument order must match the format, with StartedAccepted in the first slot
                // and TokenRoot in the second.
                return FSharpFunc<string, string>.InvokeFast(new NestedFirstArgBinder(format), WorkSymbols.StartedAccepted, WorkSymbols.TokenRoot);
            }
        }

        /// <summary>
        /// Forwarder for the second string after a DeepFirstArgBinder has bound the first; it
        /// delegates unchanged.
        /// </summary>
        [Serializable]
        internal sealed class DeepArgForwarder : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DeepArgForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Binds the first string and wraps the remaining printer in a DeepArgForwarder.
        /// </summary>
        [Serializable]
        internal sealed class DeepFirstArgBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DeepFirstArgBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = InnerFunc.Invoke(arg);
                return new DeepArgForwarder(next);
            }
        }

        /// <summary>
        /// Final stage of the four-argument chain. It receives the fourth string and returns the
        /// formatted statement.
        /// </summary>
        [Serializable]
        internal sealed class QuadArgForwarder : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal QuadArgForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Third stage of the four-argument chain. It binds the third string and returns a
        /// QuadArgForwarder for the fourth.
        /// </summary>
        [Serializable]
        internal sealed class TripleFirstArgBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TripleFirstArgBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = InnerFunc.Invoke(arg);
                return new QuadArgForwarder(next);
            }
        }

        /// <summary>
        /// Second stage. It binds the second string and returns a TripleFirstArgBinder, leaving two
        /// strings to supply.
        /// </summary>
        [Serializable]
        internal sealed class TwoStepBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TwoStepBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunc.Invoke(arg);
                return new TripleFirstArgBinder(next);
            }
        }

        /// <summary>
        /// Entry point of the four-argument chain. Each Invoke strips one curried level, from
        /// ThreeStepBinder to TwoStepBinder, TripleFirstArgBinder and QuadArgForwarder, until the
        /// string result emerges.
        /// </summary>
        [Serializable]
        internal sealed class ThreeStepBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ThreeStepBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = InnerFunc.Invoke(arg);
                return new TwoStepBinder(next);
            }
        }

        /// <summary>
        /// Ignores the match and emits three statements that set Going and Finish TRUE and advance
        /// Phase modulo 3.
        /// </summary>
        [Serializable]
        internal sealed class PhaseAdvanceRewriter : FSharpFunc<Match, string>
        {
            public Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet WorkSymbols;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PhaseAdvanceRewriter(Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols)
            {
                this.WorkSymbols = workSymbols;
            }

            public override string Invoke(Match match)
            {
                // The third line makes Phase wrap within 0 to 2 on the target. For example, if
                // PhaseNext holds 2, Phase becomes (2 + 1) MOD 3 = 0, and if it holds 0, Phase
                // becomes 1.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string>("%s := TRUE;\n%s := TRUE;\n%s := ((%s + 1) MOD 3);"));
                // Arguments fill the slots in order: Going, Finish, Phase as target, and PhaseNext
                // inside the expression. The chain classes are plain FSharpFunc subclasses, so
                // InvokeFast applies the four strings one at a time.
                return FSharpFunc<string, string>.InvokeFast(new ThreeStepBinder(format), WorkSymbols.Going, WorkSymbols.Finish, WorkSymbols.Phase, WorkSymbols.PhaseNext);
            }
        }

        /// <summary>
        /// Forwarder that delegates the last string of a SeventhFirstArgBinder chain to the wrapped
        /// printer.
        /// </summary>
        [Serializable]
        internal sealed class SeventhArgForwarder : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SeventhArgForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Binds the first string and returns a SeventhArgForwarder for the second.
        /// </summary>
        [Serializable]
        internal sealed class SeventhFirstArgBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SeventhFirstArgBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = InnerFunc.Invoke(arg);
                return new SeventhArgForwarder(next);
            }
        }

        /// <summary>
        /// Forwarder that delegates the last string of an EighthFirstArgBinder chain to the wrapped
        /// printer.
        /// </summary>
        [Serializable]
        internal sealed class EighthArgForwarder : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EighthArgForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Binds the first string and returns an EighthArgForwarder for the second.
        /// </summary>
        [Serializable]
        internal sealed class EighthFirstArgBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EighthFirstArgBinder(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = InnerFunc.Invoke(arg);
                return new EighthArgForwarder(next);
            }
        }

        [Serializable]
        internal sealed partial class OutputNegationFormatter : FSharpFunc<Match, string>
        {
            /// <summary>
            /// Symbol names captured at construction for use when this formatter turns a match into
            /// statement text.
            /// </summary>
            public Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet WorkSymbols;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OutputNegationFormatter(Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols)
            {
                this.WorkSymbols = workSymbols;
            }
        }
    }
}
