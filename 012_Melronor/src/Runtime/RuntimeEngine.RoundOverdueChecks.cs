/*
 * Holds the function objects that RuntimeEngine passes to F# collection functions when it checks
 * API rounds for overdue work. The data they handle is mostly tuples: a pair of strings, or that
 * pair with an int that indexes into a shared List of ApiRoundRecord. RoundRecordProjector and
 * RoundOverdueTest both read that list by index, so every index they receive must be valid for it.
 * ApiWorkPicker keeps a name only when its work shares a system with a reference work. The
 * remaining classes are stateless selectors, endpoint predicates, and wrappers that apply a
 * curried string function one argument at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class ApiWorkPicker : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, FSharpOption<string>>
        {
            /// <summary>
            /// Keeps the id-to-work map and the reference work; Invoke compares each looked-up work
            /// against the reference work's SystemName.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ApiWorkPicker(FSharpMap<string, global::Melronor.Ir.IrWork> worksByIdForWatch, global::Melronor.Ir.IrWork w)
            {
                this.worksByIdForWatch = worksByIdForWatch;
                this.Work = w;
            }
            /// <summary>
            /// Takes a (work id, name) pair and returns Some(name) only when the id is in the map
            /// and that work's SystemName equals the reference work's SystemName. Example: the map
            /// holds "w1" with SystemName "A" and Work.SystemName is "A"; then ("w1", "api") gives
            /// Some("api"), while ("w9", "api") gives None because the lookup fails. This shape
            /// fits a choose-style call that drops None results.
            /// </summary>
            public override FSharpOption<string> Invoke(global::System.Tuple<string, string> tupledArg)
            {
                string a = tupledArg.Item1;
                string b = tupledArg.Item2;
                // TryFind returns None instead of throwing when the id is absent, and None is a
                // null reference, so the null test below is the not-found branch.
                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> c = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(a, this.worksByIdForWatch);
                if (c != null)
                {
                    FSharpOption<global::Melronor.Ir.IrWork> fSharpOption = c;
                    global::Melronor.Ir.IrWork irWork = fSharpOption.Value;
                    // The static string.Equals is ordinal and case-sensitive and accepts nulls, so
                    // two works whose SystemName is null count as the same system.
                    if (string.Equals(irWork.SystemName, this.Work.SystemName))
                    {
                        return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(b);
                    }
                }
                // Null is the FSharpOption None value, which covers both an unknown id and a work
                // on a different system.
                return null;
            }
        }

        /// <summary>
        /// Stateless selector that maps a string pair to its second element, so a list of pairs
        /// becomes a list of those second strings.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ApiNameSelector3 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ApiNameSelector3()
            {
            }
            public override string Invoke(global::System.Tuple<string, string> tupledArg)
            {
                return tupledArg.Item2;
            }
            /// <summary>
            /// One shared instance is enough because the object holds no state.
            /// </summary>
            internal static readonly global::Melronor.Runtime.RuntimeEngine.ApiNameSelector3 Instance = new global::Melronor.Runtime.RuntimeEngine.ApiNameSelector3();
        }

        /// <summary>
        /// Turns ((x, y), index) into (flag, acceptedScanCount, x, y) using the round-log record at
        /// that index. Example: if roundLog[3] has originTag "SELF_RESTART" and acceptedScanCount
        /// 42, then (("a", "b"), 3) gives (1, 42, "a", "b").
        /// </summary>
        [global::System.Serializable]
        internal sealed class RoundRecordProjector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::System.Tuple<string, string>, int>, global::System.Tuple<int, int, string, string>>
        {
            /// <summary>
            /// The same list reference passed to the constructor, not a copy, so later additions to
            /// the list are visible here.
            /// </summary>
            public global::System.Collections.Generic.List<global::Melronor.Runtime.ApiRoundRecord> roundLog;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RoundRecordProjector(global::System.Collections.Generic.List<global::Melronor.Runtime.ApiRoundRecord> roundLog)
            {
                this.roundLog = roundLog;
            }
            public override global::System.Tuple<int, int, string, string> Invoke(global::System.Tuple<global::System.Tuple<string, string>, int> tupledArg)
            {
                global::System.Tuple<string, string> a = tupledArg.Item1;
                int b = tupledArg.Item2;
                int item;
                // Exact ordinal match only; any other originTag, including null or a different
                // letter case, yields 0.
                if (string.Equals(this.roundLog[b].originTag, "SELF_RESTART"))
                {
                    item = 1;
                }
                else
                {
                    item = 0;
                }
                // The index is used without a bounds check, so an index outside roundLog throws
                // ArgumentOutOfRangeException.
                return new global::System.Tuple<int, int, string, string>(item, this.roundLog[b].acceptedScanCount, a.Item1, a.Item2);
            }
        }

        /// <summary>
        /// Predicate over ((key pair), round-log index) that reports whether the round at that key
        /// is overdue: the scans since the record's acceptedScanCount, multiplied by ScanPeriodMs,
        /// must strictly exceed the budget that ComputeWatchdogBudgetMs gives for the round.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RoundOverdueTest : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::System.Tuple<string, string>, int>, bool>
        {
            public global::Melronor.Ir.ControlProjectIr ir;
            /// <summary>
            /// Round definitions keyed by the same string pair the predicate receives; the lookup
            /// below needs the key to be present.
            /// </summary>
            public FSharpMap<global::System.Tuple<string, string>, global::Melronor.Ir.IrApiRound> roundByKey;
            public FSharpMap<string, global::Melronor.Ir.IrWork> worksByIdForWatch;
            public global::System.Collections.Generic.List<global::Melronor.Runtime.ApiRoundRecord> roundLog;
            /// <summary>
            /// Scan count that each record's acceptedScanCount is measured against.
            /// </summary>
            public int last;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RoundOverdueTest(global::Melronor.Ir.ControlProjectIr ir, FSharpMap<global::System.Tuple<string, string>, global::Melronor.Ir.IrApiRound> roundByKey, FSharpMap<string, global::Melronor.Ir.IrWork> worksByIdForWatch, global::System.Collections.Generic.List<global::Melronor.Runtime.ApiRoundRecord> roundLog, int last)
            {
                this.ir = ir;
                this.roundByKey = roundByKey;
                this.worksByIdForWatch = worksByIdForWatch;
                this.roundLog = roundLog;
                this.last = last;
            }
            public override bool Invoke(global::System.Tuple<global::System.Tuple<string, string>, int> tupledArg)
            {
                global::System.Tuple<string, string> a = tupledArg.Item1;
                int b = tupledArg.Item2;
                // Example: last 120, acceptedScanCount 100 and ScanPeriodMs 10 give 200 ms, which
                // is overdue against a budget of 150 but not against 200, because the test is
                // strict. A key missing from roundByKey throws KeyNotFoundException. A bad index
                // throws ArgumentOutOfRangeException. A record whose count is ahead of last gives
                // a negative elapsed time.
                return (this.last - this.roundLog[b].acceptedScanCount) * this.ir.ScanPeriodMs > global::Melronor.Runtime.RuntimeEngine.ComputeWatchdogBudgetMs(this.ir, this.worksByIdForWatch, this.roundByKey[a]);
            }
        }

        /// <summary>
        /// Stateless projection from ((x, y), index) back to the (x, y) key, dropping the round-log
        /// index.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PairFirstSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::System.Tuple<string, string>, int>, global::System.Tuple<string, string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal PairFirstSelector2()
            {
            }
            public override global::System.Tuple<string, string> Invoke(global::System.Tuple<global::System.Tuple<string, string>, int> tupledArg)
            {
                return tupledArg.Item1;
            }
            /// <summary>
            /// Shared instance, because the selector holds no state.
            /// </summary>
            internal static readonly global::Melronor.Runtime.RuntimeEngine.PairFirstSelector2 Instance = new global::Melronor.Runtime.RuntimeEngine.PairFirstSelector2();
        }

        /// <summary>
        /// Same mapping as PairFirstSelector2, ((x, y), index) to (x, y), kept as a separate
        /// singleton.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PairFirstPassthrough : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::System.Tuple<string, string>, int>, global::System.Tuple<string, string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal PairFirstPassthrough()
            {
            }
            public override global::System.Tuple<string, string> Invoke(global::System.Tuple<global::System.Tuple<string, string>, int> tupledArg)
            {
                return tupledArg.Item1;
            }
            internal static readonly global::Melronor.Runtime.RuntimeEngine.PairFirstPassthrough Instance = new global::Melronor.Runtime.RuntimeEngine.PairFirstPassthrough();
        }

        /// <summary>
        /// Last link of the four-argument wrapper chain: it receives the final string and calls the
        /// fully applied inner function with it.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringFuncApplier : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringFuncApplier(FSharpFunc<string, string> clo4)
            {
                this.InnerFunc = clo4;
            }
            /// <summary>
            /// The result is exactly what the inner function returns; nothing is added or changed.
            /// </summary>
            public override string Invoke(string arg40)
            {
                return this.InnerFunc.Invoke(arg40);
            }
        }

        /// <summary>
        /// Third link of the chain: it supplies the second int and wraps what comes back so the
        /// last string argument goes through StringFuncApplier.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToStringFuncApplier : global::Microsoft.FSharp.Core.FSharpFunc<int, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToStringFuncApplier(FSharpFunc<int, FSharpFunc<string, string>> clo3)
            {
                this.InnerFunc = clo3;
            }
            public override FSharpFunc<string, string> Invoke(int arg30)
            {
                // Applies only this argument; the returned function still waits for the final
                // string.
                FSharpFunc<string, string> clo45 = this.InnerFunc.Invoke(arg30);
                return new global::Melronor.Runtime.RuntimeEngine.StringFuncApplier(clo45);
            }
        }

        /// <summary>
        /// Second link: it takes the first int, applies it, and returns an IntToStringFuncApplier
        /// over the partial result.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntIntToStringFuncApplier : global::Microsoft.FSharp.Core.FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntIntToStringFuncApplier(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> clo2)
            {
                this.InnerFunc = clo2;
            }
            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg20)
            {
                FSharpFunc<int, FSharpFunc<string, string>> clo34 = this.InnerFunc.Invoke(arg20);
                return new global::Melronor.Runtime.RuntimeEngine.IntToStringFuncApplier(clo34);
            }
        }

        /// <summary>
        /// Entry point for a curried string -&gt; int -&gt; int -&gt; string -&gt; string function.
        /// Each Invoke applies one argument and wraps the rest in the next link. Example:
        /// Invoke("s"), then 1, then 2, then "t" gives the same string as calling the inner
        /// function with "s" 1 2 "t" directly.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringToIntIntFuncApplier : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringToIntIntFuncApplier(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> clo1)
            {
                this.InnerFunc = clo1;
            }
            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg10)
            {
                // The inner function is called once per link, so any work it does when partly
                // applied happens at that step, not at the end.
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> clo23 = this.InnerFunc.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.IntIntToStringFuncApplier(clo23);
            }
        }

        /// <summary>
        /// Final step of a two-argument string wrapper; it passes the second string through to the
        /// function built by StringCurriedOne.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringForwarderOne : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringForwarderOne(FSharpFunc<string, string> clo2)
            {
                this.InnerFunc = clo2;
            }
            public override string Invoke(string arg20)
            {
                return this.InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Applies the first string to a curried string -&gt; string -&gt; string function and
        /// returns a StringForwarderOne for the second string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedOne : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedOne(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.InnerFunc = clo1;
            }
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> clo23 = this.InnerFunc.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.StringForwarderOne(clo23);
            }
        }

        /// <summary>
        /// Same forwarding as StringForwarderOne; this one is the final step paired with
        /// StringCurriedTwo.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringForwarderTwo : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringForwarderTwo(FSharpFunc<string, string> clo2)
            {
                this.InnerFunc = clo2;
            }
            public override string Invoke(string arg20)
            {
                return this.InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument curried string wrapper like StringCurriedOne, but it ends in
        /// StringForwarderTwo.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedTwo : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedTwo(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.InnerFunc = clo1;
            }
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> clo23 = this.InnerFunc.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.StringForwarderTwo(clo23);
            }
        }

        /// <summary>
        /// Int predicate over a work's runtime state: it is true only when p indexes an entry of
        /// callPhasesValues whose value is 2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ReadyStateCheck : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
        {
            /// <summary>
            /// The state object is held by reference, so each Invoke reads the array as it is at
            /// that moment.
            /// </summary>
            public global::Melronor.Runtime.WorkRuntimeState ws;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ReadyStateCheck(global::Melronor.Runtime.WorkRuntimeState ws)
            {
                this.ws = ws;
            }
            public override bool Invoke(int p)
            {
                // An index at or past the array's length returns false instead of throwing. A
                // negative p passes this test and then throws IndexOutOfRangeException on the
                // access below.
                if (p < this.ws.callPhasesValues.Length)
                {
                    return this.ws.callPhasesValues[p] == 2;
                }
                return false;
            }
        }

        /// <summary>
        /// Final forwarding step paired with StringCurriedThree.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringForwarderThree : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringForwarderThree(FSharpFunc<string, string> clo2)
            {
                this.InnerFunc = clo2;
            }
            public override string Invoke(string arg20)
            {
                return this.InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument curried string wrapper ending in StringForwarderThree; the result equals
        /// calling the inner function with both strings.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedThree : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedThree(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.InnerFunc = clo1;
            }
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> clo22 = this.InnerFunc.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.StringForwarderThree(clo22);
            }
        }

        /// <summary>
        /// Final step of the three-argument chain started by StringCurriedFive; it forwards the
        /// third string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringForwarderFour : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringForwarderFour(FSharpFunc<string, string> clo3)
            {
                this.InnerFunc = clo3;
            }
            public override string Invoke(string arg30)
            {
                return this.InnerFunc.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link of the three-argument chain: it applies the second string and wraps the rest
        /// in StringForwarderFour.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedFour : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedFour(FSharpFunc<string, FSharpFunc<string, string>> clo2)
            {
                this.InnerFunc = clo2;
            }
            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> clo34 = this.InnerFunc.Invoke(arg20);
                return new global::Melronor.Runtime.RuntimeEngine.StringForwarderFour(clo34);
            }
        }

        /// <summary>
        /// Entry of a three-argument curried string chain. Invoke(a), then (b), then (c) goes
        /// through StringCurriedFour and StringForwarderFour and returns the inner function's
        /// result for a b c.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedFive : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedFive(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
            {
                this.InnerFunc = clo1;
            }
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, string>> clo23 = this.InnerFunc.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.StringCurriedFour(clo23);
            }
        }

        /// <summary>
        /// Predicate that is true for endpoints whose Ref equals the captured work's Id. Matching
        /// is ordinal and case-sensitive, and two nulls count as equal.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EndpointRefMatcher2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
        {
            public global::Melronor.Ir.IrWork w;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EndpointRefMatcher2(global::Melronor.Ir.IrWork w)
            {
                this.w = w;
            }
            public override bool Invoke(global::Melronor.Core.EndpointItem source)
            {
                return string.Equals(source.Ref, this.w.Id);
            }
        }

        /// <summary>
        /// Final step of the chain started by StringCurriedSeven; it forwards the third string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringForwarderFive : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringForwarderFive(FSharpFunc<string, string> clo3)
            {
                this.InnerFunc = clo3;
            }
            public override string Invoke(string arg30)
            {
                return this.InnerFunc.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link for StringCurriedSeven: it applies the second string and returns
        /// StringForwarderFive.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedSix : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedSix(FSharpFunc<string, FSharpFunc<string, string>> clo2)
            {
                this.InnerFunc = clo2;
            }
            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> clo34 = this.InnerFunc.Invoke(arg20);
                return new global::Melronor.Runtime.RuntimeEngine.StringForwarderFive(clo34);
            }
        }

        /// <summary>
        /// Entry of a three-argument curried string chain built the same way as StringCurriedFive
        /// but with its own links: Six, then Forwarder Five.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedSeven : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedSeven(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
            {
                this.InnerFunc = clo1;
            }
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, string>> clo23 = this.InnerFunc.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.StringCurriedSix(clo23);
            }
        }

        /// <summary>
        /// Same test as EndpointRefMatcher2: endpoint Ref must equal the captured work's Id, by
        /// ordinal comparison.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EndpointRefEqualityTest : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
        {
            public global::Melronor.Ir.IrWork w;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EndpointRefEqualityTest(global::Melronor.Ir.IrWork w)
            {
                this.w = w;
            }
            public override bool Invoke(global::Melronor.Core.EndpointItem source)
            {
                return string.Equals(source.Ref, this.w.Id);
            }
        }

        /// <summary>
        /// Final step of the chain started by StringCurriedNine; it forwards the third string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringForwarderSix : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringForwarderSix(FSharpFunc<string, string> clo3)
            {
                this.InnerFunc = clo3;
            }
            public override string Invoke(string arg30)
            {
                return this.InnerFunc.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link for StringCurriedNine: it applies the second string and returns
        /// StringForwarderSix.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedEight : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedEight(FSharpFunc<string, FSharpFunc<string, string>> clo2)
            {
                this.InnerFunc = clo2;
            }
            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> clo34 = this.InnerFunc.Invoke(arg20);
                return new global::Melronor.Runtime.RuntimeEngine.StringForwarderSix(clo34);
            }
        }

        /// <summary>
        /// Entry of a third three-argument curried string chain, running Nine, then Eight, then
        /// Forwarder Six.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedNine : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal StringCurriedNine(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
            {
                this.InnerFunc = clo1;
            }
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, string>> clo23 = this.InnerFunc.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.StringCurriedEight(clo23);
            }
        }

        /// <summary>
        /// Picks the list out of a (name, list) pair; DistinctFlatCollector uses it to flatten
        /// grouped lists.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ListSecondSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, FSharpList<string>>, FSharpList<string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ListSecondSelector()
            {
            }
            public override FSharpList<string> Invoke(global::System.Tuple<string, FSharpList<string>> tupledArg)
            {
                return tupledArg.Item2;
            }
            internal static readonly global::Melronor.Runtime.RuntimeEngine.ListSecondSelector Instance = new global::Melronor.Runtime.RuntimeEngine.ListSecondSelector();
        }

        /// <summary>
        /// Merges a group: from (key, [(name, list)...]) it returns (key, every string across the
        /// inner lists with duplicates removed). Example: ("k", [("a", ["x"; "y"]); ("b", ["y";
        /// "z"])]) gives ("k", ["x"; "y"; "z"]). An empty group gives an empty list.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DistinctFlatCollector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, FSharpList<global::System.Tuple<string, FSharpList<string>>>>, global::System.Tuple<string, FSharpList<string>>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DistinctFlatCollector()
            {
            }
            public override global::System.Tuple<string, FSharpList<string>> Invoke(global::System.Tuple<string, FSharpList<global::System.Tuple<string, FSharpList<string>>>> tupledArg)
            {
                string a = tupledArg.Item1;
                FSharpList<global::System.Tuple<string, FSharpList<string>>> b = tupledArg.Item2;
                // Collect joins the inner lists in their original order, and Distinct keeps the
                // first occurrence of each string, so the output order follows first appearance.
                return new global::System.Tuple<string, FSharpList<string>>(a, global::Microsoft.FSharp.Collections.ListModule.Distinct<string>(global::Microsoft.FSharp.Collections.ListModule.Collect<global::System.Tuple<string, FSharpList<string>>, string>(global::Melronor.Runtime.RuntimeEngine.ListSecondSelector.Instance, b)));
            }
            internal static readonly global::Melronor.Runtime.RuntimeEngine.DistinctFlatCollector Instance = new global::Melronor.Runtime.RuntimeEngine.DistinctFlatCollector();
        }

        /// <summary>
        /// Picks the string from a (name, list) pair and drops the list.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ListFirstSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, FSharpList<string>>, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ListFirstSelector()
            {
            }
            public override string Invoke(global::System.Tuple<string, FSharpList<string>> tupledArg)
            {
                return tupledArg.Item1;
            }
            internal static readonly global::Melronor.Runtime.RuntimeEngine.ListFirstSelector Instance = new global::Melronor.Runtime.RuntimeEngine.ListFirstSelector();
        }

        /// <summary>
        /// Maps an endpoint item to its Ref string, for example when building a list of referenced
        /// ids.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EndpointRefSelector10 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EndpointRefSelector10()
            {
            }
            public override string Invoke(global::Melronor.Core.EndpointItem s)
            {
                return s.Ref;
            }
            internal static readonly global::Melronor.Runtime.RuntimeEngine.EndpointRefSelector10 Instance = new global::Melronor.Runtime.RuntimeEngine.EndpointRefSelector10();
        }
    }
}
