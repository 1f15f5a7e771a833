/*
 * Wraps curried F# functions so that each partial application returns a new forwarding object
 * rather than the bare closure the wrapped function produced, and adds one formatter that turns a
 * four-item tuple into a label. Each wrapper keeps the function it was built with in its Inner
 * field, applies it to one argument, and wraps what comes back in the wrapper for the next
 * argument. A call therefore walks down a fixed chain: CurryStage7Alt takes seven ints, passing
 * through IntChainStep6 down to IntChainStep1, then ChainTail takes the final string. For any
 * arguments the end string is the one Inner alone would give. Beyond each Inner set at
 * construction, no state is shared; the ZoneLabelFormatter singleton has no fields.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor;
using Melronor.Ir;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetLayoutEngine {
    /// <summary>
    /// Two-string curried wrapper whose first application hands the partial result to
    /// StringForwarderL, so every call returns a new wrapper instance even when Inner hands back
    /// the same closure each time.
    /// </summary>
    [Serializable]
    internal sealed class CurryStage1 : FSharpFunc<string, FSharpFunc<string, string>> {
        /// <summary>
        /// Assigned only by the constructor and never replaced here; a null value passes
        /// construction but makes the first Invoke throw NullReferenceException.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal CurryStage1(FSharpFunc<string, FSharpFunc<string, string>> inner) : base()
        {
            this.Inner = inner;
        }
        /// <summary>
        /// Applies only the first argument; the second is supplied later to the returned forwarder,
        /// so Inner sees its two arguments in the same order the caller gave them.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
            return new StringForwarderL(applied);
        }
    }
    /// <summary>
    /// Last stage behind CurryStage2: a string-to-string function that adds nothing but one level
    /// of indirection over the partial result it holds.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFunc22 : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal BoundStringFunc22(FSharpFunc<string, string> inner) : base()
        {
            this.Inner = inner;
        }
        /// <summary>
        /// Returns exactly what Inner returns for the argument, including null if Inner yields
        /// null.
        /// </summary>
        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Same two-string currying as CurryStage1, but the partial result is wrapped in
    /// BoundStringFunc22; for Inner = (a, b) =&gt; a + b, Invoke("x") then Invoke("y") gives "xy".
    /// </summary>
    [Serializable]
    internal sealed class CurryStage2 : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal CurryStage2(FSharpFunc<string, FSharpFunc<string, string>> inner) : base()
        {
            this.Inner = inner;
        }
        /// <summary>
        /// Inner runs here once per first argument, so any work Inner does when partially applied
        /// happens now, not when the second string arrives.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
            return new BoundStringFunc22(applied);
        }
    }
    /// <summary>
    /// Forwarding tail for CurryStage3; the result is read into a local and returned unchanged.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFunc32 : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal BoundStringFunc32(FSharpFunc<string, string> inner) : base()
        {
            this.Inner = inner;
        }
        /// <summary>
        /// A new instance per first argument means two partial applications of the same stage never
        /// share a tail object.
        /// </summary>
        public override string Invoke(string arg20)
        {
            string result = this.Inner.Invoke(arg20);
            return result;
        }
    }
    /// <summary>
    /// Third copy of the two-string currying pattern, pairing with BoundStringFunc32 as its second
    /// stage.
    /// </summary>
    [Serializable]
    internal sealed class CurryStage3 : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal CurryStage3(FSharpFunc<string, FSharpFunc<string, string>> inner) : base()
        {
            this.Inner = inner;
        }
        /// <summary>
        /// Behaviour matches CurryStage2: apply Inner to the first string, then wrap so the second
        /// string reaches Inner's result unchanged.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
            return new BoundStringFunc32(applied);
        }
    }
    /// <summary>
    /// Tail paired with CurryStage4; holds the function already bound to the first string.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFunc42 : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal BoundStringFunc42(FSharpFunc<string, string> inner) : base()
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Two-string currying stage whose second step is BoundStringFunc42; argument order and result
    /// are those of Inner.
    /// </summary>
    [Serializable]
    internal sealed class CurryStage4 : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal CurryStage4(FSharpFunc<string, FSharpFunc<string, string>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
            return new BoundStringFunc42(applied);
        }
    }
    /// <summary>
    /// Tail paired with CurryStage5; forwards its string argument to the bound function and returns
    /// its string.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFunc52 : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal BoundStringFunc52(FSharpFunc<string, string> inner) : base()
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Fifth copy of the two-string pattern, ending in BoundStringFunc52.
    /// </summary>
    [Serializable]
    internal sealed class CurryStage5 : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal CurryStage5(FSharpFunc<string, FSharpFunc<string, string>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
            return new BoundStringFunc52(applied);
        }
    }
    /// <summary>
    /// Int-to-string tail used after CurryStringIntFunc has bound the string argument.
    /// </summary>
    [Serializable]
    internal sealed class BoundIntFunc : FSharpFunc<int, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;
        [DebuggerNonUserCode]
        internal BoundIntFunc(FSharpFunc<int, string> inner) : base()
        {
            this.Inner = inner;
        }
        public override string Invoke(int arg20)
        {
            return Inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Curries a string then an int: the string is applied to Inner now, the int later through
    /// BoundIntFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurryStringIntFunc : FSharpFunc<string, FSharpFunc<int, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;
        [DebuggerNonUserCode]
        internal CurryStringIntFunc(FSharpFunc<string, FSharpFunc<int, string>> inner) : base()
        {
            this.Inner = inner;
        }
        /// <summary>
        /// With Inner built from "%s(cap=%d)", Invoke("A") then Invoke(2) would give "A(cap=2)".
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> applied = this.Inner.Invoke(arg10);
            return new BoundIntFunc(applied);
        }
    }
    /// <summary>
    /// Int-to-string tail paired with CurryStringIntFunc2; the int reaches the bound function
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class BoundIntFunc2 : FSharpFunc<int, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;
        [DebuggerNonUserCode]
        internal BoundIntFunc2(FSharpFunc<int, string> inner) : base()
        {
            this.Inner = inner;
        }
        public override string Invoke(int arg20)
        {
            return Inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// String-then-int currying wrapper that ZoneLabelFormatter places around its printf function
    /// before applying both arguments.
    /// </summary>
    [Serializable]
    internal sealed class CurryStringIntFunc2 : FSharpFunc<string, FSharpFunc<int, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;
        [DebuggerNonUserCode]
        internal CurryStringIntFunc2(FSharpFunc<string, FSharpFunc<int, string>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> applied = this.Inner.Invoke(arg10);
            return new BoundIntFunc2(applied);
        }
    }
        /// <summary>
        /// Tuple-taking function that builds a label from only the second and third items; the
        /// first and fourth items are read into locals but do not reach the output.
        /// </summary>
        [Serializable]
        internal sealed class ZoneLabelFormatter : FSharpFunc<Tuple<string, string, int, FSharpList<string>>, string>
        {
            /// <summary>
            /// Shared instance; the class has no fields, so concurrent callers can use it without
            /// coordination.
            /// </summary>
            internal static readonly ZoneLabelFormatter Instance = new ZoneLabelFormatter();
            [DebuggerNonUserCode]
            internal ZoneLabelFormatter() : base()
            {
            }
            /// <summary>
            /// Throws NullReferenceException if the tuple itself is null, since every item is read
            /// before formatting.
            /// </summary>
            public override string Invoke(Tuple<string, string, int, FSharpList<string>> tupledArg)
            {
                string isc = tupledArg.Item1;
                string picValue = tupledArg.Item2;
                int paramCount = tupledArg.Item3;
                FSharpList<string> captures = tupledArg.Item4;
                // Builds an F# sprintf function from the format on every call; %s takes the string
                // and %d the int, so it has the shape string -> int -> string.
                FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s(cap=%d)"));
                // InvokeFast supplies both arguments; because the wrapper is a plain FSharpFunc it
                // falls back to Invoke(picValue) then Invoke on the result with paramCount. With
                // picValue "P1" and paramCount 3 the result is "P1(cap=3)"; a null picValue
                // formats as an empty string under %s.
                return FSharpFunc<string, int>.InvokeFast<string>(new CurryStringIntFunc2(format), picValue, paramCount);
            }
        }
    /// <summary>
    /// Final string-to-string link of the int chain; reached after all seven ints have been
    /// applied.
    /// </summary>
    [Serializable]
    internal sealed class ChainTail : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal ChainTail(FSharpFunc<string, string> inner) : base()
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg90)
        {
            string result = this.Inner.Invoke(arg90);
            return result;
        }
    }
    /// <summary>
    /// Takes the seventh int and wraps the remaining string function in ChainTail, so the chain's
    /// last step is always a ChainTail.
    /// </summary>
    [Serializable]
    internal sealed class IntChainStep1 : FSharpFunc<int, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal IntChainStep1(FSharpFunc<int, FSharpFunc<string, string>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(int arg80)
        {
            FSharpFunc<string, string> applied = this.Inner.Invoke(arg80);
            return new ChainTail(applied);
        }
    }
    /// <summary>
    /// Sixth int of the chain; its result takes one more int before the string.
    /// </summary>
    [Serializable]
    internal sealed class IntChainStep2 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner;
        [DebuggerNonUserCode]
        internal IntChainStep2(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg70)
        {
            FSharpFunc<int, FSharpFunc<string, string>> applied = this.Inner.Invoke(arg70);
            return new IntChainStep1(applied);
        }
    }
    /// <summary>
    /// Fifth int; the function it returns still needs two ints and the final string.
    /// </summary>
    [Serializable]
    internal sealed class IntChainStep3 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;
        [DebuggerNonUserCode]
        internal IntChainStep3(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(int arg60)
        {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> applied = this.Inner.Invoke(arg60);
            return new IntChainStep2(applied);
        }
    }
    /// <summary>
    /// Fourth int; three ints and the string remain after this step.
    /// </summary>
    [Serializable]
    internal sealed class IntChainStep4 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;
        [DebuggerNonUserCode]
        internal IntChainStep4(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(int arg50)
        {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> applied = this.Inner.Invoke(arg50);
            return new IntChainStep3(applied);
        }
    }
    /// <summary>
    /// Third int; each step only strips one int from the type, never reorders arguments.
    /// </summary>
    [Serializable]
    internal sealed class IntChainStep5 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> Inner;
        [DebuggerNonUserCode]
        internal IntChainStep5(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(int arg40)
        {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> applied = this.Inner.Invoke(arg40);
            return new IntChainStep4(applied);
        }
    }
    /// <summary>
    /// Second int of the chain built by CurryStage7Alt; returns a wrapper still expecting five ints
    /// and a string.
    /// </summary>
    [Serializable]
    internal sealed class IntChainStep6 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Inner;
        [DebuggerNonUserCode]
        internal IntChainStep6(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> inner) : base()
        {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> Invoke(int arg30)
        {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> applied = this.Inner.Invoke(arg30);
            return new IntChainStep5(applied);
        }
    }
    /// <summary>
    /// Entry point of the seven-int-then-string chain: each Invoke applies one int to the current
    /// function and wraps the rest, so the full call is eight nested wrapper objects before the
    /// string result. For Inner that joins its arguments, applying 1 to 7 then "s" yields what
    /// Inner(1)…(7)("s") yields.
    /// </summary>
    [Serializable]
    internal sealed class CurryStage7Alt : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Inner;
        [DebuggerNonUserCode]
        internal CurryStage7Alt(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> inner) : base()
        {
            this.Inner = inner;
        }
        /// <summary>
        /// The first int is applied to Inner immediately; a failure inside Inner surfaces here
        /// rather than at the final string.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Invoke(int arg20)
        {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> applied = this.Inner.Invoke(arg20);
            return new IntChainStep6(applied);
        }
    }
    [Serializable]
    internal sealed partial class KoreanSummaryFormat : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> {
        /// <summary>
        /// Eight-int-then-string function; only the first int is applied here, and the partial
        /// result is wrapped in PartialSevenIntFunc, which takes the remaining seven ints and the
        /// string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> Inner;
        [DebuggerNonUserCode]
        internal KoreanSummaryFormat(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> inner) : base()
        {
            this.Inner = inner;
        }

        /// <summary>
        /// A new PartialSevenIntFunc per call, so separate first ints give independent partial
        /// functions.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Invoke(int arg10)
        {
            return new PartialSevenIntFunc(this.Inner.Invoke(arg10));
        }
    }

    /// <summary>The German coverage summary format, applied one argument at a time.</summary>
    [Serializable]
    internal sealed class GermanSummaryFormat : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>
    {
        /// <summary>
        /// Same eight-ints-then-string shape as KoreanSummaryFormat; this field holds the whole
        /// function before any argument is applied.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> Inner;
        [DebuggerNonUserCode]
        internal GermanSummaryFormat(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies the first int and hands the seven-int remainder to SevenIntToStringWrapper,
        /// mirroring KoreanSummaryFormat with a different wrapper type for the rest.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Invoke(int arg10)
        {
            return new SevenIntToStringWrapper(this.Inner.Invoke(arg10));
        }
    }
    }
}
