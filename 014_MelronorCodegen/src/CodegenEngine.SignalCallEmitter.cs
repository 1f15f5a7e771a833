/*
 * Builds condition-expression text for signal calls and provides the curried string-function
 * adapters that this formatting relies on. Two emitters take a (work, index, call spec, integer)
 * tuple. SignalCallEmitter returns the active condition that BuildCallActiveCondition produces for
 * its stored signal id. PulseElapsedGuardEmitter ANDs that same condition with a bound on a
 * pulse-elapsed counter. Every other nested type wraps a curried FSharpFunc in a field named
 * Inner, applies one argument per Invoke, and wraps the partial result in the next adapter of its
 * chain until the last adapter returns a string. Each type holds exactly one field, set by its
 * constructor.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Printf = Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// Last link of a five-string chain (StringCurryFour2, StringCurryThree2, StringCurryTwo2,
        /// StringCurryOne2, then this type). It receives the function still waiting for the fifth
        /// string. Serializable marks the type for runtime serialization, which succeeds only if
        /// Inner is serializable too.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter9 : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            /// <summary>
            /// Holds the one-argument function left after four strings were applied.
            /// DebuggerBrowsable(Never) hides it from debugger variable views, so inspect it
            /// through the adapter that created this one.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            /// <summary>
            /// DebuggerNonUserCode lets the debugger step over this constructor. The reference is
            /// stored as given: a null inner is accepted here and fails only when Invoke runs.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter9(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the fifth and final string, so the returned text is exactly what Inner
            /// yields; nothing is added at this level.
            /// </summary>
            public override string Invoke(string arg50)
            {
                return this.Inner.Invoke(arg50);
            }
        }

        /// <summary>
        /// Fourth link of the five-string chain. It applies the fourth string and hands back a
        /// StringFuncAdapter9 that waits for the fifth.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryOne2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringCurryOne2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg40)
            {
                // Partially applies Inner to the fourth string. No text is produced yet; the
                // result is still a function of one more string.
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg40);
                // Wraps the remaining function so the caller gets the chain's own adapter type. A
                // new object is allocated on every call, so reusing a partial application never
                // shares state.
                return new global::Melronor.Codegen.CodegenEngine.StringFuncAdapter9(tupledArg);
            }
        }

        /// <summary>
        /// Third link of the five-string chain: it takes the third string and returns a
        /// StringCurryOne2.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryTwo2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringCurryTwo2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg30)
            {
                // Applies the third string; two strings remain before any text exists.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> tupledArg = this.Inner.Invoke(arg30);
                return new global::Melronor.Codegen.CodegenEngine.StringCurryOne2(tupledArg);
            }
        }

        /// <summary>
        /// Second link of the five-string chain. Trace for inputs "a" through "e": StringCurryFour2
        /// takes "a", this type takes "b", StringCurryTwo2 takes "c", StringCurryOne2 takes "d",
        /// and StringFuncAdapter9 takes "e". Four wrapper objects are allocated before the string
        /// is returned.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryThree2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringCurryThree2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg20)
            {
                // Applies the second string, leaving a function of three strings that
                // StringCurryTwo2 wraps.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> tupledArg = this.Inner.Invoke(arg20);
                return new global::Melronor.Codegen.CodegenEngine.StringCurryTwo2(tupledArg);
            }
        }

        /// <summary>
        /// Entry point of the five-string chain. Its Inner takes five strings one at a time and
        /// finally returns a string.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryFour2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringCurryFour2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string arg10)
            {
                // Applies the first string. Arguments reach Inner in the order the caller supplies
                // them, so swapping two calls swaps their slots in the result.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> tupledArg = this.Inner.Invoke(arg10);
                // Starts the wrapping chain. Every later step returns a further adapter until the
                // fifth string is applied.
                return new global::Melronor.Codegen.CodegenEngine.StringCurryThree2(tupledArg);
            }
        }

        /// <summary>
        /// Turns a (work, index, call spec, integer) tuple into the active-condition text for the
        /// stored signal. The result comes from BuildCallActiveCondition alone, with no further
        /// formatting.
        /// </summary>
        [Serializable]
        internal sealed class SignalCallEmitter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, int, global::Melronor.Ir.IrCallSpec, int>, string>
        {
            /// <summary>
            /// Identifier given to BuildCallActiveCondition on every Invoke. It is set once by the
            /// constructor and shared by all tuples this instance handles.
            /// </summary>
            public string SignalId;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SignalCallEmitter(string signalId)
            {
                this.SignalId = signalId;
            }

            /// <summary>
            /// Takes a single tuple instead of curried arguments, so a caller supplies all four
            /// values at once.
            /// </summary>
            public override string Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, int, global::Melronor.Ir.IrCallSpec, int> tupledArg)
            {
                // Unpacks the tuple by position: Item1 is the work, Item2 the index, Item3 the
                // call spec and Item4 the integer. Reordering the tuple's construction changes
                // which value lands in which slot.
                global::Melronor.Ir.IrWork w = tupledArg.Item1;
                int i = tupledArg.Item2;
                global::Melronor.Ir.IrCallSpec cs = tupledArg.Item3;
                int wi = tupledArg.Item4;
                // Passes SignalId first, then the work, the index and the call spec, so the text
                // depends on those four values.
                return global::Melronor.Codegen.CodegenEngine.BuildCallActiveCondition(this.SignalId, w, i, cs);
            }
        }

        /// <summary>
        /// Last link of a three-string chain (StringTripleCurry5, StringPairCurry2, then this
        /// type). It applies the third string and returns the final text.
        /// </summary>
        [Serializable]
        internal sealed class StringMapAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringMapAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg30)
            {
                // Applies the third string; the result is Inner's output unchanged.
                return this.Inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link of the three-string chain. It takes the second string and returns a
        /// StringMapAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringPairCurry2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringPairCurry2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
            {
                // Applies the second string, leaving a function of one string.
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg20);
                return new global::Melronor.Codegen.CodegenEngine.StringMapAdapter(tupledArg);
            }
        }

        /// <summary>
        /// Entry point of the three-string chain. Invoke("x"), then "y", then "z" feeds Inner the
        /// three strings in that order and allocates two wrappers along the way.
        /// </summary>
        [Serializable]
        internal sealed class StringTripleCurry5 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringTripleCurry5(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
            {
                // Applies the first string; the returned function still needs two strings.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> tupledArg = this.Inner.Invoke(arg10);
                return new global::Melronor.Codegen.CodegenEngine.StringPairCurry2(tupledArg);
            }
        }

        /// <summary>
        /// Last link of the string, string, int chain that PulseElapsedGuardEmitter uses. It
        /// applies the integer that fills the %d slot.
        /// </summary>
        [Serializable]
        internal sealed class IntResultAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntResultAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg30)
            {
                // Applies the integer and returns the finished text. The value is inserted as
                // given, so a negative bound is formatted with its minus sign.
                return this.Inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link of the string, string, int chain. It takes the second string, which is the
        /// signal id in the pulse guard, and returns an IntResultAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringIntCurry4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringIntCurry4(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg20)
            {
                // Applies the second string; only the integer remains.
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg20);
                return new global::Melronor.Codegen.CodegenEngine.IntResultAdapter(tupledArg);
            }
        }

        /// <summary>
        /// Entry point of the string, string, int chain. PulseElapsedGuardEmitter wraps its
        /// formatter in this type before applying three arguments.
        /// </summary>
        [Serializable]
        internal sealed class StringStringIntCurry2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringStringIntCurry2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg10)
            {
                // Applies the first string, which in the pulse guard is the active condition text.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> tupledArg = this.Inner.Invoke(arg10);
                return new global::Melronor.Codegen.CodegenEngine.StringIntCurry4(tupledArg);
            }
        }

        /// <summary>
        /// Takes the same tuple as SignalCallEmitter but guards the active condition with a
        /// pulse-elapsed check. The tuple's fourth item becomes the numeric bound.
        /// </summary>
        [Serializable]
        internal sealed class PulseElapsedGuardEmitter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, int, global::Melronor.Ir.IrCallSpec, int>, string>
        {
            /// <summary>
            /// Used twice: as the first argument to BuildCallActiveCondition and verbatim inside
            /// the counter name W_&lt;id&gt;_PULSE_ELAPSED_MS. No escaping is applied, so the id
            /// appears in the output exactly as stored.
            /// </summary>
            public string SignalId;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PulseElapsedGuardEmitter(string signalId)
            {
                this.SignalId = signalId;
            }

            public override string Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, int, global::Melronor.Ir.IrCallSpec, int> tupledArg)
            {
                // Positional unpacking as in SignalCallEmitter. Here Item4 is used as well,
                // because it fills the %d slot.
                global::Melronor.Ir.IrWork w = tupledArg.Item1;
                int i = tupledArg.Item2;
                global::Melronor.Ir.IrCallSpec cs = tupledArg.Item3;
                int wi = tupledArg.Item4;
                // Builds a curried formatter for the pattern. The two %s slots take strings and %d
                // takes an int, which gives the string to string to int to string type.
                // PrintFormatToStringThen returns the text instead of writing it anywhere.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> op_PercentPercent = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>("(%s AND ((W_%s_PULSE_ELAPSED_MS + SCAN_DT_MS) < %d))"));
                // Supplies the condition, SignalId and wi, in that order. Example: condition "C",
                // SignalId "S" and wi 250 give "(C AND ((W_S_PULSE_ELAPSED_MS + SCAN_DT_MS) <
                // 250))". The comparison is strict, so in the emitted expression an elapsed value
                // plus scan interval equal to the bound fails the guard.
                return global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(new global::Melronor.Codegen.CodegenEngine.StringStringIntCurry2(op_PercentPercent), global::Melronor.Codegen.CodegenEngine.BuildCallActiveCondition(this.SignalId, w, i, cs), this.SignalId, wi);
            }
        }

        /// <summary>
        /// Last link of a four-string chain (StringQuadCurry4, StringCurryPairWrap,
        /// StringPairAdapter, then this type). It applies the fourth string.
        /// </summary>
        [Serializable]
        internal sealed class StringAdapterFour : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringAdapterFour(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg40)
            {
                // Returns Inner's text unchanged once the fourth string is applied.
                return this.Inner.Invoke(arg40);
            }
        }

        /// <summary>
        /// Third link of that four-string chain. It takes the third string and returns a
        /// StringAdapterFour.
        /// </summary>
        [Serializable]
        internal sealed class StringPairAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringPairAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30)
            {
                // Applies the third string; one string remains.
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg30);
                return new global::Melronor.Codegen.CodegenEngine.StringAdapterFour(tupledArg);
            }
        }

        /// <summary>
        /// Second link of the StringQuadCurry4 chain. It takes the second string and returns a
        /// StringPairAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryPairWrap : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringCurryPairWrap(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
            {
                // Applies the second string, leaving a function of two strings.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> tupledArg = this.Inner.Invoke(arg20);
                return new global::Melronor.Codegen.CodegenEngine.StringPairAdapter(tupledArg);
            }
        }

        /// <summary>
        /// Entry point of a four-string chain. Four successive Invoke calls feed Inner its four
        /// strings in call order, with three wrappers allocated in between.
        /// </summary>
        [Serializable]
        internal sealed class StringQuadCurry4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringQuadCurry4(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
            {
                // Applies the first string and begins the wrapping through StringCurryPairWrap.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> tupledArg = this.Inner.Invoke(arg10);
                return new global::Melronor.Codegen.CodegenEngine.StringCurryPairWrap(tupledArg);
            }
        }

        /// <summary>
        /// Last link of a second four-string chain (StringQuadCurryTwo2, StringPairCurryThree,
        /// StringPairAdapterTwo, then this type). Its shape matches the StringQuadCurry4 chain, but
        /// its types are separate.
        /// </summary>
        [Serializable]
        internal sealed class StringAdapterFive : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringAdapterFive(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg40)
            {
                // Applies the fourth string and returns the resulting text.
                return this.Inner.Invoke(arg40);
            }
        }

        /// <summary>
        /// Third link of the StringQuadCurryTwo2 chain. It takes the third string and returns a
        /// StringAdapterFive.
        /// </summary>
        [Serializable]
        internal sealed class StringPairAdapterTwo : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringPairAdapterTwo(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30)
            {
                // Applies the third string; the returned function needs one more.
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg30);
                return new global::Melronor.Codegen.CodegenEngine.StringAdapterFive(tupledArg);
            }
        }

        /// <summary>
        /// Second link of the StringQuadCurryTwo2 chain. It takes the second string and returns a
        /// StringPairAdapterTwo.
        /// </summary>
        [Serializable]
        internal sealed class StringPairCurryThree : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringPairCurryThree(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
            {
                // Applies the second string, leaving two.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> tupledArg = this.Inner.Invoke(arg20);
                return new global::Melronor.Codegen.CodegenEngine.StringPairAdapterTwo(tupledArg);
            }
        }

        /// <summary>
        /// Entry point of the second four-string chain. Arguments pass through in call order and
        /// reach Inner unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringQuadCurryTwo2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringQuadCurryTwo2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
            {
                // Applies the first string and starts the chain through StringPairCurryThree.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> tupledArg = this.Inner.Invoke(arg10);
                return new global::Melronor.Codegen.CodegenEngine.StringPairCurryThree(tupledArg);
            }
        }

        /// <summary>
        /// Last link of a two-string chain (StringPairAdapterThree, then this type). It applies the
        /// second string.
        /// </summary>
        [Serializable]
        internal sealed class StringAdapterSix : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringAdapterSix(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                // Returns Inner's text for the second string.
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Entry point of a two-string chain. Invoke("a") returns a StringAdapterSix that waits for
        /// the second string.
        /// </summary>
        [Serializable]
        internal sealed class StringPairAdapterThree : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringPairAdapterThree(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
            {
                // Applies the first string; only one string is needed after this.
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg10);
                return new global::Melronor.Codegen.CodegenEngine.StringAdapterSix(tupledArg);
            }
        }

        /// <summary>
        /// Last link of another two-string chain (StringPairAdapterFour, then this type), kept as a
        /// separate type from the StringAdapterSix pair.
        /// </summary>
        [Serializable]
        internal sealed class StringAdapterSeven : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringAdapterSeven(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg50)
            {
                // Applies the second string and returns the resulting text.
                return this.Inner.Invoke(arg50);
            }
        }

        /// <summary>
        /// Entry point of the StringAdapterSeven pair. It takes the first string and returns a
        /// StringAdapterSeven.
        /// </summary>
        [Serializable]
        internal sealed class StringPairAdapterFour : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringPairAdapterFour(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg40)
            {
                // Applies the first string, leaving a function of one string.
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg40);
                return new global::Melronor.Codegen.CodegenEngine.StringAdapterSeven(tupledArg);
            }
        }

        [Serializable]
        internal sealed partial class CurriedStringCall3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            /// <summary>
            /// Function of three strings. Unlike the other entry points, this type does not wrap
            /// what Inner returns.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

            /// <summary>
            /// Stores the function as given; like the other adapters it does not check for null
            /// here.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringCall3(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns Inner's partial application directly. The second and third strings therefore
            /// go to whatever object Inner returns, not to an adapter defined here.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg) => this.Inner.Invoke(arg);
        }
    }
}
