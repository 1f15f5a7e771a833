/*
 * Holds small function objects nested in HostStateModule. They include predicates that pick
 * diagnostics by severity, a converter from a possibly null JSON node to an optional string, two
 * formatters for tuples, and chains of adapters that take curried arguments one at a time. Each
 * adapter stores an inner curried function. Its Invoke applies that function to one argument and
 * wraps the partial result in the adapter for the next argument, so the last wrapper in a chain
 * returns the inner function's string unchanged. The stateless objects are shared through static
 * Instance fields, while each adapter is built around its own Inner function.
 */
#nullable disable warnings

namespace Melronor.Host
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Text.Json.Nodes;
    using global::Microsoft.FSharp.Collections;
    using global::Microsoft.FSharp.Core;
    using global::Melronor.Core;

    public static partial class HostStateModule
    {
        /// <summary>
        /// Takes the last three of a curried run of string arguments. StringCurry4Adapter reaches
        /// it once its first argument has been applied.
        /// </summary>
        [Serializable]
        internal sealed class StringCurry3Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            /// <summary>
            /// Curried function that does the real work. It is public and settable, and Invoke
            /// reads it on every call. It is hidden from the debugger's variable view.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            /// <summary>
            /// Stores the function as given. A null inner is accepted here and fails with
            /// NullReferenceException only when Invoke dereferences it.
            /// </summary>
            [DebuggerNonUserCode]
            internal StringCurry3Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies one argument and returns the two-argument remainder, wrapped again, so the
            /// caller still owes two strings before any result exists.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, string>> tupledArg = Inner.Invoke(arg20);
                // Wrapping keeps every later step inside this adapter family rather than handing
                // back the inner function's own partial result.
                return new StringCurry2Adapter(tupledArg);
            }
        }

        /// <summary>
        /// Outermost layer for four string arguments. Its Invoke returns a StringCurry3Adapter,
        /// never a string.
        /// </summary>
        [Serializable]
        internal sealed class StringCurry4Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal StringCurry4Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Trace for "a" "b" "c" "d": Invoke("a") yields a StringCurry3Adapter over Inner("a"),
            /// and the three later calls resolve to Inner("a")("b")("c")("d").
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> result = Inner.Invoke(arg10);
                return new StringCurry3Adapter(result);
            }
        }

        /// <summary>
        /// Final layer of the four-string chain. It forwards the one remaining argument and returns
        /// the inner result as is, including null if the inner function returns null.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapper : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncWrapper(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                string result = Inner.Invoke(arg20);
                return result;
            }
        }

        /// <summary>
        /// Middle layer that still needs two strings. Its Invoke hands back a StringFuncWrapper for
        /// the last one.
        /// </summary>
        [Serializable]
        internal sealed class StringCurry2Adapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringCurry2Adapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> result = Inner.Invoke(arg10);
                return new StringFuncWrapper(result);
            }
        }

        /// <summary>
        /// Filter over diagnostics for wherever an FSharpFunc&lt;Diagnostic, bool&gt; is expected.
        /// It holds no state, so callers share it through Instance.
        /// </summary>
        [Serializable]
        internal sealed class ErrorSeverityPredicate : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal ErrorSeverityPredicate()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                // Ordinal, case-insensitive match, so "Error" and "ERROR" pass but " error" with a
                // leading space does not. A null Severity throws NullReferenceException because
                // Equals is called on it.
                bool result = d.Severity.Equals("error", global::System.StringComparison.OrdinalIgnoreCase);
                return result;
            }

            /// <summary>
            /// Single shared instance. The type has no fields, so reuse across calls and threads
            /// carries no state.
            /// </summary>
            internal static readonly ErrorSeverityPredicate Instance = new ErrorSeverityPredicate();
        }

        /// <summary>
        /// Same rule as the error predicate, applied to the word warning.
        /// </summary>
        [Serializable]
        internal sealed class WarningSeverityPredicate : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal WarningSeverityPredicate()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                // "Warning" and "WARNING" both match. A null Severity throws, since Equals is
                // called on it.
                bool result = d.Severity.Equals("warning", global::System.StringComparison.OrdinalIgnoreCase);
                return result;
            }

            internal static readonly WarningSeverityPredicate Instance = new WarningSeverityPredicate();
        }

        /// <summary>
        /// Severity filter for informational diagnostics, also shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class InfoSeverityPredicate : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal InfoSeverityPredicate()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                // Unlike the error and warning checks, this is a case-sensitive ordinal
                // comparison. "info" matches, but "Info" and "INFO" do not, and a null Severity
                // yields false instead of throwing.
                bool result = string.Equals(d.Severity, "info");
                return result;
            }

            internal static readonly InfoSeverityPredicate Instance = new InfoSeverityPredicate();
        }

        /// <summary>
        /// Turns a JSON node that may be null into an F# option of its string value, so present and
        /// absent values can be matched the same way.
        /// </summary>
        [Serializable]
        internal sealed class JsonNodeToStringOption : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal JsonNodeToStringOption()
            {
            }

            public override FSharpOption<string> Invoke(JsonNode n)
            {
                // Null check through F# generic equality. A null node, which is how
                // System.Text.Json.Nodes represents a JSON null, skips to the None branch.
                if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<JsonNode>(n, (JsonNode)null))
                {
                    // GetValue<string> succeeds only for a value node holding a string. A number,
                    // bool, object or array node makes it throw rather than give None.
                    string text = n.GetValue<string>();
                    return FSharpOption<string>.Some(text);
                }
                // F# represents None as a null FSharpOption, so callers matching on the option see
                // None here.
                FSharpOption<string> result = null;
                return result;
            }

            internal static readonly JsonNodeToStringOption Instance = new JsonNodeToStringOption();
        }

        /// <summary>
        /// Last step of the int-then-string formatter chain. It returns the text from the inner
        /// function unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapperTwo : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncWrapperTwo(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                string result = Inner.Invoke(arg20);
                return result;
            }
        }

        /// <summary>
        /// Wraps the curried printer built from "%d:%s" so that the integer is applied first and
        /// the string second.
        /// </summary>
        [Serializable]
        internal sealed class IntStringCurryAdapter : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal IntStringCurryAdapter(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(int arg10)
            {
                FSharpFunc<string, string> result = Inner.Invoke(arg10);
                return new StringFuncWrapperTwo(result);
            }
        }

        /// <summary>
        /// Formats a number paired with a set of strings as the number, a colon and the members
        /// joined by commas.
        /// </summary>
        [Serializable]
        internal sealed class IndexedSetFormatter : FSharpFunc<Tuple<int, FSharpSet<string>>, string>
        {
            [DebuggerNonUserCode]
            internal IndexedSetFormatter()
            {
            }

            public override string Invoke(Tuple<int, FSharpSet<string>> tupledArg)
            {
                int item = tupledArg.Item1;
                FSharpSet<string> item2 = tupledArg.Item2;
                // Builds a curried printer from the format. Each call creates new format and
                // adapter objects, so nothing is cached between invocations.
                FSharpFunc<int, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("%d:%s"));
                // The members are sorted with F# generic comparison, which is ordinal for strings,
                // before joining. So (3, set ["b"; "a"]) gives "3:a,b", an empty set gives "3:",
                // and (-1, set ["x"]) gives "-1:x". InvokeFast supplies both arguments, and since
                // the adapter is not an optimized two-argument closure, they pass through Invoke
                // one at a time.
                return FSharpFunc<int, string>.InvokeFast<string>((FSharpFunc<int, FSharpFunc<string, string>>)new IntStringCurryAdapter(format), item, StringModule.Concat(",", SeqModule.Sort<string>((IEnumerable<string>)item2)));
            }

            /// <summary>
            /// Shared instance. The formatter keeps no state between calls.
            /// </summary>
            internal static readonly IndexedSetFormatter Instance = new IndexedSetFormatter();
        }

        /// <summary>
        /// Final layer of the string-then-int chain. It applies the integer and returns the inner
        /// function's text.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringWrapper : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal IntToStringWrapper(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg20)
            {
                string result = Inner.Invoke(arg20);
                return result;
            }
        }

        /// <summary>
        /// Wraps the curried printer built from "%s=%d" so that the string is applied first and the
        /// integer second.
        /// </summary>
        [Serializable]
        internal sealed class StringIntCurryAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal StringIntCurryAdapter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> result = Inner.Invoke(arg10);
                // The IntToStringWrapper receives the integer next and produces the finished text.
                return new IntToStringWrapper(result);
            }
        }

        /// <summary>
        /// Formats a string and an integer as key=value text.
        /// </summary>
        [Serializable]
        internal sealed class KeyValueFormatter2 : FSharpFunc<Tuple<string, int>, string>
        {
            [DebuggerNonUserCode]
            internal KeyValueFormatter2()
            {
            }

            public override string Invoke(Tuple<string, int> tupledArg)
            {
                string item = tupledArg.Item1;
                int item2 = tupledArg.Item2;
                FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s=%d"));
                // Trace: ("errors", 2) becomes "errors=2" and ("x", -5) becomes "x=-5". The string
                // is inserted as is, so an equals sign inside it is not escaped.
                return FSharpFunc<string, int>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<int, string>>)new StringIntCurryAdapter(format), item, item2);
            }

            internal static readonly KeyValueFormatter2 Instance = new KeyValueFormatter2();
        }

        /// <summary>
        /// Innermost step of the eight-argument chain that begins at IntIntBoolCurry5Adapter. It
        /// applies the fifth string and returns the result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapperThree : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncWrapperThree(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg100)
            {
                string result = Inner.Invoke(arg100);
                return result;
            }
        }

        /// <summary>
        /// Layer with two string arguments left. Its Invoke returns a StringFuncWrapperThree for
        /// the final one.
        /// </summary>
        [Serializable]
        internal sealed class StringCurry2AdapterNine : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringCurry2AdapterNine(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg90)
            {
                FSharpFunc<string, string> result = Inner.Invoke(arg90);
                return new StringFuncWrapperThree(result);
            }
        }

        /// <summary>
        /// Layer with three string arguments left. Its Invoke returns a StringCurry2AdapterNine.
        /// </summary>
        [Serializable]
        internal sealed class StringCurry2AdapterEight : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal StringCurry2AdapterEight(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg80)
            {
                FSharpFunc<string, FSharpFunc<string, string>> result = Inner.Invoke(arg80);
                return new StringCurry2AdapterNine(result);
            }
        }

        /// <summary>
        /// Layer with four string arguments left. Its Invoke returns a StringCurry2AdapterEight.
        /// </summary>
        [Serializable]
        internal sealed class StringCurry3AdapterSeven : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal StringCurry3AdapterSeven(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg70)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> result = Inner.Invoke(arg70);
                return new StringCurry2AdapterEight(result);
            }
        }

        /// <summary>
        /// Layer that takes all five string arguments in turn after the numeric and boolean ones
        /// are applied.
        /// </summary>
        [Serializable]
        internal sealed class StringCurry5Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal StringCurry5Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg60)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> result = Inner.Invoke(arg60);
                return new StringCurry3AdapterSeven(result);
            }
        }

        /// <summary>
        /// Takes the boolean argument, then hands the five strings to StringCurry5Adapter.
        /// </summary>
        [Serializable]
        internal sealed class BoolCurry5Adapter : FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal BoolCurry5Adapter(FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(bool arg50)
            {
                // The flag is passed straight to Inner. No branch here depends on it, so true and
                // false take the same path through the adapters.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> result = Inner.Invoke(arg50);
                return new StringCurry5Adapter(result);
            }
        }

        /// <summary>
        /// Takes the second integer, then the boolean and the five strings, through
        /// BoolCurry5Adapter.
        /// </summary>
        [Serializable]
        internal sealed class IntBoolCurry5Adapter : FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

            [DebuggerNonUserCode]
            internal IntBoolCurry5Adapter(FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(int arg40)
            {
                FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> result = Inner.Invoke(arg40);
                return new BoolCurry5Adapter(result);
            }
        }

        /// <summary>
        /// Outermost layer of the eight-argument chain: two integers, a boolean, then five strings,
        /// each applied by a separate Invoke.
        /// </summary>
        [Serializable]
        internal sealed class IntIntBoolCurry5Adapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Inner;

            [DebuggerNonUserCode]
            internal IntIntBoolCurry5Adapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// For 1, 2, true and strings "a" to "e", calls pass through this adapter and then
            /// IntBoolCurry5Adapter, BoolCurry5Adapter, StringCurry5Adapter,
            /// StringCurry3AdapterSeven, StringCurry2AdapterEight, StringCurry2AdapterNine and
            /// StringFuncWrapperThree. The last returns the string Inner produces for the full
            /// argument list.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(int arg30)
            {
                FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> result = Inner.Invoke(arg30);
                return new IntBoolCurry5Adapter(result);
            }
        }

        [Serializable]
        internal sealed partial class IntIntIntBoolCurry5Adapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>
        {
            /// <summary>
            /// Curried function over three integers, a boolean and five strings, one integer wider
            /// than IntIntBoolCurry5Adapter's Inner. It is hidden from the debugger like the other
            /// Inner fields.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> Inner;
        }
    }
}
