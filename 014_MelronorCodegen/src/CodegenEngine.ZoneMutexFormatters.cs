/*
 * Lets a formatting function that takes its arguments one at a time be fed one argument per call.
 * Each wrapper passes its argument to the function it holds and wraps whatever comes back in the
 * next, shorter wrapper. The last, unary wrapper returns the finished string. The chains fix the
 * argument shapes: ZoneMutexCommentFormatter takes a string then an int, ZoneActiveCountFormatter
 * a string and two ints, ZoneCandidateFormatter eight strings, ZonePickedFormatter a string, two
 * ints and a string, and ZoneActiveIncrementFormatter two ints. ZoneExclusionNameMapper is the one
 * type here that builds a format itself, turning another work into a parenthesised candidate
 * clause, and OtherWorkFilter keeps works whose Id differs from a captured work.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor;
using Melronor.Ir;
namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        internal sealed partial class IntToStringClosure : FSharpFunc<int, string>
        {
            /// <summary>
            /// Last link of ZoneMutexCommentFormatter's chain: it holds the function left after the
            /// string has been applied and, given the int, returns the string that function
            /// produces. Inner is public and writable, and no constructor here checks it, so a null
            /// Inner only surfaces as a NullReferenceException on the first Invoke.
            /// </summary>
            public FSharpFunc<int, string> Inner;
            /// <summary>
            /// DebuggerNonUserCode lets a debugger running with Just My Code step over this
            /// constructor instead of into it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringClosure(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Adds no behaviour of its own, so any formatting work or exception comes straight
            /// from Inner.
            /// </summary>
            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Entry point for a string-then-int format. Applying the string returns an
        /// IntToStringClosure, so the int can be supplied later. For example,
        /// formatter.Invoke(name).Invoke(3) calls Inner with name, then calls the resulting
        /// function with 3.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ZoneMutexCommentFormatter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            /// <summary>
            /// DebuggerBrowsable Never hides Inner from debugger variable windows, though code can
            /// still read and replace it because it is a public field.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ZoneMutexCommentFormatter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                // Inner is called with the string right away, so whatever it does with its first
                // argument happens here, before the int is known. Calling Invoke twice with the
                // same string calls Inner twice and yields two separate wrappers.
                FSharpFunc<int, string> printFormToStringThen = Inner.Invoke(arg);
                CodegenEngine.IntToStringClosure closure = new CodegenEngine.IntToStringClosure(printFormToStringThen);
                return closure;
            }
        }

        /// <summary>
        /// Final link of ZoneActiveCountFormatter's chain: it receives the second int and returns
        /// the text Inner builds from it.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToStringThunk11 : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringThunk11(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle link of ZoneActiveCountFormatter's chain: it takes the first int and hands back
        /// an IntToStringThunk11 that waits for the second.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToIntStringFunc : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntToIntStringFunc(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                // Inner is applied to the first int now, and only the function it returns is kept,
                // not the int itself.
                FSharpFunc<int, string> next = Inner.Invoke(arg);
                CodegenEngine.IntToStringThunk11 closure = new CodegenEngine.IntToStringThunk11(next);
                return closure;
            }
        }

        /// <summary>
        /// Formats a string followed by two ints. Trace: formatter.Invoke(s) gives an
        /// IntToIntStringFunc, .Invoke(1) gives an IntToStringThunk11, and .Invoke(2) returns the
        /// finished string. The held functions are called three times in all, once per argument.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ZoneActiveCountFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ZoneActiveCountFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
            {
                FSharpFunc<int, FSharpFunc<int, string>> printFormToStringThen =
                  Inner.Invoke(arg);
                CodegenEngine.IntToIntStringFunc closure = new CodegenEngine.IntToIntStringFunc(printFormToStringThen);
                return closure;
            }
        }

        /// <summary>
        /// Last link of ZoneCandidateFormatter's eight-string chain: it receives the eighth string
        /// and returns the text.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringFunc : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringFunc(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Seventh link of the eight-string chain: it takes the seventh string and returns a
        /// StringFunc for the eighth.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringBinaryFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringBinaryFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                CodegenEngine.StringFunc closure = new CodegenEngine.StringFunc(next);
                return closure;
            }
        }

        /// <summary>
        /// Takes the sixth string of the eight-string chain and returns a StringBinaryFunc.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringTernaryFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringTernaryFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
                CodegenEngine.StringBinaryFunc closure = new CodegenEngine.StringBinaryFunc(next);
                return closure;
            }
        }

        /// <summary>
        /// Takes the fifth string of the eight-string chain and returns a StringTernaryFunc.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringQuaternaryFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringQuaternaryFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
                CodegenEngine.StringTernaryFunc closure = new CodegenEngine.StringTernaryFunc(next);
                return closure;
            }
        }

        /// <summary>
        /// Takes the fourth string of the eight-string chain and returns a StringQuaternaryFunc.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringQuinaryFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringQuinaryFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> printFormToStringThen =
                  Inner.Invoke(arg);
                CodegenEngine.StringQuaternaryFunc closure = new CodegenEngine.StringQuaternaryFunc(printFormToStringThen);
                return closure;
            }
        }

        /// <summary>
        /// Takes the third string of the eight-string chain and returns a StringQuinaryFunc.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringSenaryFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringSenaryFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next =
                  Inner.Invoke(arg);
                CodegenEngine.StringQuinaryFunc closure = new CodegenEngine.StringQuinaryFunc(next);
                return closure;
            }
        }

        /// <summary>
        /// Takes the second string of the eight-string chain and returns a StringSenaryFunc.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringSeptenaryFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringSeptenaryFunc(
              FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner
            )
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(
              string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next =
                  Inner.Invoke(arg);
                CodegenEngine.StringSenaryFunc closure = new CodegenEngine.StringSenaryFunc(next);
                return closure;
            }
        }

        /// <summary>
        /// Formats eight strings. Each Invoke peels off one argument: the first goes here, the
        /// second to StringSeptenaryFunc, and so on down to StringFunc, which passes the eighth and
        /// returns the text. Supplying fewer than eight strings leaves a function, not a string, so
        /// callers must apply all eight before they have output.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ZoneCandidateFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ZoneCandidateFormatter(
              FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> inner
            )
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(
              string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> next =
                  Inner.Invoke(arg);
                CodegenEngine.StringSeptenaryFunc closure = new CodegenEngine.StringSeptenaryFunc(next);
                return closure;
            }
        }

        /// <summary>
        /// Second half of the two-string chain used by ZoneExclusionNameMapper: it receives the
        /// second string and returns the formatted clause.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringUnaryThunk : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringUnaryThunk(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Wraps the two-hole format function built in ZoneExclusionNameMapper. Applying the first
        /// string yields a StringUnaryThunk waiting for the second.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringBinaryThunk : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringBinaryThunk(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                // The format function is applied to the first string here, and only the partially
                // applied result travels on to the next wrapper.
                FSharpFunc<string, string> printFormToStringThen = Inner.Invoke(arg);
                CodegenEngine.StringUnaryThunk closure = new CodegenEngine.StringUnaryThunk(printFormToStringThen);
                return closure;
            }
        }

        /// <summary>
        /// Maps a work o to a clause that joins o's candidate name with the result of comparing o
        /// against the Work captured at construction. Mapping a list of works with one mapper
        /// instance therefore compares every element against the same Work.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ZoneExclusionNameMapper : FSharpFunc<IrWork, string>
        {
            /// <summary>
            /// Fixed per mapper instance and passed as the second argument of
            /// CompareWorkEligibility for every work mapped.
            /// </summary>
            public IrWork Work;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ZoneExclusionNameMapper(IrWork work)
            {
                this.Work = work;
            }

            public override string Invoke(IrWork o)
            {
                // The format has two %s holes, matching the two string arguments of the function
                // type it is built with. A new PrintfFormat is created on every call. For example,
                // if safeStId(o.Id) returns "A" and CompareWorkEligibility returns "B", the result
                // is "(W_A_ZM_CAND AND B)".
                FSharpFunc<string, FSharpFunc<string, string>> printFormToStringThen =
                  PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                    new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("(W_%s_ZM_CAND AND %s)"));
                // InvokeFast applies both strings in one call. StringBinaryThunk is not an
                // optimized two-argument closure, so FSharp.Core falls back to Invoke with the
                // first string and then Invoke with the second. C# evaluates the arguments left to
                // right, so safeStId runs before CompareWorkEligibility, and both run before any
                // formatting. A null o throws when o.Id is read.
                return FSharpFunc<string, string>.InvokeFast<string>(
                  new CodegenEngine.StringBinaryThunk(printFormToStringThen),
                  CodegenEngine.safeStId(o.Id),
                  CodegenEngine.CompareWorkEligibility(o, Work)
                );
            }
        }

        /// <summary>
        /// Predicate that is true for every work whose Id differs from the captured Work's Id. Used
        /// as a filter, it drops the captured work itself and also any other entry that shares its
        /// Id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OtherWorkFilter : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// The work whose Id is excluded; it is read on every call, so a null Work throws only
            /// when the filter first runs.
            /// </summary>
            public IrWork Work;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OtherWorkFilter(IrWork work)
            {
                this.Work = work;
            }

            public override bool Invoke(IrWork o)
            {
                // Ordinal comparison is exact and case-sensitive, so "w1" and "W1" count as
                // different works. The static string.Equals treats two null Ids as equal and a
                // null against a non-null Id as different. A null o or Work throws before the
                // comparison.
                return !string.Equals(o.Id, Work.Id, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Last link of ZonePickedFormatter's chain: it receives the final string argument and
        /// returns the text.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringUnaryWrapper : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringUnaryWrapper(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Takes the second int of ZonePickedFormatter's chain and returns a StringUnaryWrapper for
        /// the trailing string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToStringFuncCurry : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringFuncCurry(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(int arg)
            {
                // Inner is applied to the int at once; the returned one-string function is what
                // the next wrapper holds.
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                CodegenEngine.StringUnaryWrapper closure = new CodegenEngine.StringUnaryWrapper(next);
                return closure;
            }
        }

        /// <summary>
        /// Takes the first int of ZonePickedFormatter's chain and returns an IntToStringFuncCurry
        /// for the second int.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntIntToStringFunc : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntIntToStringFunc(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg)
            {
                FSharpFunc<int, FSharpFunc<string, string>> printFormToStringThen = Inner.Invoke(arg);
                CodegenEngine.IntToStringFuncCurry closure = new CodegenEngine.IntToStringFuncCurry(printFormToStringThen);
                return closure;
            }
        }

        /// <summary>
        /// Formats a string, two ints and a string, in that order. Trace: .Invoke(s) gives an
        /// IntIntToStringFunc, .Invoke(1) an IntToStringFuncCurry, .Invoke(2) a StringUnaryWrapper,
        /// and .Invoke(t) the finished text. The two string arguments cannot be swapped, because
        /// the types force each position.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ZonePickedFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ZonePickedFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> inner
            )
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg)
            {
                // The string is applied immediately; the remaining int, int, string function is
                // handed to the next link.
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> printFormToStringThen =
                  Inner.Invoke(arg);
                CodegenEngine.IntIntToStringFunc closure = new CodegenEngine.IntIntToStringFunc(printFormToStringThen);
                return closure;
            }
        }

        /// <summary>
        /// Final link of ZoneActiveIncrementFormatter's chain: it receives the second int and
        /// returns the text.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringWrapper : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringWrapper(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// The only chain here that starts with an int rather than a string: the first int goes
        /// here, and the second goes to the IntStringWrapper returned.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ZoneActiveIncrementFormatter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ZoneActiveIncrementFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int arg)
            {
                // Inner is applied to the first int now, so the returned wrapper carries only the
                // function that still needs the second int.
                FSharpFunc<int, string> next = Inner.Invoke(arg);
                CodegenEngine.IntStringWrapper closure = new CodegenEngine.IntStringWrapper(next);
                return closure;
            }
        }

        /// <summary>
        /// Standalone one-string pass-through that returns whatever Inner makes of its argument and
        /// wraps nothing further.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringFuncAdapter6 : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter6(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// No checks or transformation: the result, or any exception, comes directly from
            /// Inner.
            /// </summary>
            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }
    }
}
