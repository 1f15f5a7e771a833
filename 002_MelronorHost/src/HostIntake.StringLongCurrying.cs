/*
 * Wraps F# function values in small function objects that take curried arguments one at a time,
 * and adds a few predicates and a hash for intake data. Each curried adapter applies its Inner
 * function to one argument and wraps the partial result in the next adapter. For example,
 * CurriedStringStringLongFunc → StringLongCurryFunc → LongStringCurryFunc → StringChainFunc
 * consumes a string, a string, a long and a string in turn, and only the last stage returns the
 * final string. The single-string forwarders return Inner's result unchanged. LaneKeyTimeMatcher,
 * WorkSourceFilter and AliasNameMatcher capture values at construction and then test one lane,
 * work or row per call. NameIndexComparer hashes a name/index pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Host;

public static partial class HostIntake
{
    internal sealed partial class CurriedStringLongFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>>
    {
        /// <summary>
        /// DebuggerNonUserCode makes the debugger step over this constructor. It only stores the
        /// curried function that every Invoke call delegates to.
        /// </summary>
        [DebuggerNonUserCode]
        internal CurriedStringLongFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>> Inner)
        {
            this.Inner = Inner;
        }

        /// <summary>
        /// Consumes only the first string. The partial result still expects a string and then a
        /// long, and the caller receives it wrapped in StringLongWrapper rather than directly.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<long, string>> Invoke(string arg10)
        {
            // Inner runs as soon as the first argument arrives. Any work it does before returning
            // its closure happens here, not when the last argument is supplied.
            FSharpFunc<string, FSharpFunc<long, string>> applied = Inner.Invoke(arg10);
            return new StringLongWrapper(applied);
        }
    }

    /// <summary>
    /// This is the second stage of the two-string chain built by CurriedStringStringFunc. It takes
    /// the remaining string and returns whatever Inner yields, adding no logic. Serializing it also
    /// requires Inner's runtime type to be serializable.
    /// </summary>
    [Serializable]
    internal sealed class StringPassFunc : FSharpFunc<string, string>
    {
        /// <summary>
        /// Because this field is hidden from debugger variable windows, inspecting the wrapper
        /// shows nothing useful. Step into Invoke to reach the wrapped function.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringPassFunc(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        /// <summary>
        /// The argument is not checked for null. It passes straight to Inner, which decides what a
        /// null string means.
        /// </summary>
        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is the first stage of a two-string curried call. The closure returned after the first
    /// string is wrapped in StringPassFunc, which receives the second string.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringFunc(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // Inner is applied immediately. With f "a" "b", this line runs once with "a", and "b"
            // reaches StringPassFunc later.
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            return new StringPassFunc(applied);
        }
    }

    /// <summary>
    /// Forwards exactly like StringPassFunc, but it is a distinct type. It is produced by
    /// CurriedStringStringForwarder, so type checks on the two forwarders never match each other.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder3 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringForwarder3(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is another two-string curried head. Its partial result is wrapped in StringForwarder3,
    /// which completes the call with the second string.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringForwarder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringForwarder(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            return new StringForwarder3(applied);
        }
    }

    /// <summary>
    /// Picks out the lane whose Key equals the captured key and yields the long/decimal pair that
    /// derivedTime computes for it. For every other lane it yields None.
    /// </summary>
    [Serializable]
    internal sealed class LaneKeyTimeMatcher : FSharpFunc<Lane, FSharpOption<Tuple<long, decimal>>>
    {
        /// <summary>
        /// Rules are captured when the matcher is built and passed unchanged to derivedTime for
        /// each matching lane.
        /// </summary>
        public IntakeRules Rules;

        /// <summary>
        /// This field is compared with lane.Key ordinally and case-sensitively. A null key matches
        /// only lanes whose Key is also null.
        /// </summary>
        public string key;

        [DebuggerNonUserCode]
        internal LaneKeyTimeMatcher(IntakeRules Rules, string key)
        {
            this.Rules = Rules;
            this.key = key;
        }

        public override FSharpOption<Tuple<long, decimal>> Invoke(Lane lane)
        {
            // The key test runs first, so derivedTime is never evaluated for lanes with a
            // different key.
            if (string.Equals(lane.Key, key))
            {
                // derivedTime's result, including None, is passed through as is. A lane with the
                // right key can therefore still yield no value.
                return derivedTime(Rules, lane);
            }

            // For FSharpOption, null is the None value, so F# callers see a non-matching lane as
            // None.
            return null;
        }
    }

    /// <summary>
    /// This is the last stage of the string, string, long, string chain. It receives the trailing
    /// string and returns Inner's final result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringChainFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringChainFunc(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg40)
        {
            return Inner.Invoke(arg40);
        }
    }

    /// <summary>
    /// This is the third stage of the four-argument chain. It takes the long and hands the
    /// remaining string-to-string closure to StringChainFunc.
    /// </summary>
    [Serializable]
    internal sealed class LongStringCurryFunc : FSharpFunc<long, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<long, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal LongStringCurryFunc(FSharpFunc<long, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        /// <summary>
        /// For a call f "a" "b" 5L "c", this level receives 5, applies Inner, and returns a
        /// StringChainFunc still awaiting "c".
        /// </summary>
        public override FSharpFunc<string, string> Invoke(long arg30)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg30);
            return new StringChainFunc(applied);
        }
    }

    /// <summary>
    /// This is the second stage of the four-argument chain. It consumes the second string, and its
    /// closure expecting a long is wrapped in LongStringCurryFunc.
    /// </summary>
    [Serializable]
    internal sealed class StringLongCurryFunc : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringLongCurryFunc(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<long, FSharpFunc<string, string>> Invoke(string arg20)
        {
            FSharpFunc<long, FSharpFunc<string, string>> applied = Inner.Invoke(arg20);
            return new LongStringCurryFunc(applied);
        }
    }

    /// <summary>
    /// This is the head of the string, string, long, string chain. Each Invoke consumes one
    /// argument and returns the next wrapper, so four Invoke calls are needed to reach the final
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringLongFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringLongFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> Invoke(string arg10)
        {
            // Applying the head to "a" runs Inner once. The function it returns, still needing
            // "b", 5L and "c", becomes StringLongCurryFunc's Inner.
            FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> applied = Inner.Invoke(arg10);
            return new StringLongCurryFunc(applied);
        }
    }

    /// <summary>
    /// Completes the two-string chain started by CurriedStringStringRelay, passing the second
    /// string to Inner unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringRelayFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringRelayFunc(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is the first stage of a two-string call. It applies Inner to the first string and
    /// defers the second to StringRelayFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringRelay : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringRelay(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            return new StringRelayFunc(applied);
        }
    }

    /// <summary>
    /// Final forwarder for CurriedStringStringTail. It returns Inner's string unchanged and does no
    /// null or empty checks.
    /// </summary>
    [Serializable]
    internal sealed class StringTailFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringTailFunc(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-string curried head. It pairs with StringTailFunc, which receives the second
    /// argument.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringTail : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringTail(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            return new StringTailFunc(applied);
        }
    }

    /// <summary>
    /// Receives the third string of the three-string chain that CurriedStringStringStringFunc
    /// starts and CurriedStringStringSecond continues.
    /// </summary>
    [Serializable]
    internal sealed class StringThirdFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringThirdFunc(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg30)
        {
            return Inner.Invoke(arg30);
        }
    }

    /// <summary>
    /// This is the middle stage of a three-string chain. It takes the second string and wraps the
    /// closure awaiting the third in StringThirdFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringSecond : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringSecond(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg20);
            return new StringThirdFunc(applied);
        }
    }

    /// <summary>
    /// This is the head of a three-string chain. For f "x" "y" "z", this level takes "x",
    /// CurriedStringStringSecond takes "y", and StringThirdFunc takes "z" and returns the result.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringStringFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringStringFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg10);
            return new CurriedStringStringSecond(applied);
        }
    }

    /// <summary>
    /// Second and last stage for CurriedStringStringFirst. It returns Inner's result for the second
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class StringSecondFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringSecondFunc(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-string curried head. Its partial application is wrapped in StringSecondFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringFirst : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringFirst(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            return new StringSecondFunc(applied);
        }
    }

    /// <summary>
    /// This is the last stage of the chain headed by CurriedStringStringStringHead. It receives the
    /// third string.
    /// </summary>
    [Serializable]
    internal sealed class StringThirdRelay : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringThirdRelay(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg30)
        {
            return Inner.Invoke(arg30);
        }
    }

    /// <summary>
    /// This is the middle stage under CurriedStringStringStringHead. It consumes the second string
    /// and defers the third to StringThirdRelay.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringLeft : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringLeft(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg20);
            return new StringThirdRelay(applied);
        }
    }

    /// <summary>
    /// This is the head of another three-string chain, routed through CurriedStringStringLeft and
    /// then StringThirdRelay.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringStringHead : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringStringHead(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg10);
            return new CurriedStringStringLeft(applied);
        }
    }

    /// <summary>
    /// Accepts a work only when it belongs to the captured system, has finished its initial step,
    /// and comes from a source other than the captured init name.
    /// </summary>
    [Serializable]
    internal sealed class WorkSourceFilter : FSharpFunc<IrWork, bool>
    {
        /// <summary>
        /// This is the source name to exclude. It is compared ordinally with each work's
        /// SourceName.
        /// </summary>
        public string init;

        /// <summary>
        /// This is the system name a work must match exactly, compared ordinally and
        /// case-sensitively.
        /// </summary>
        public string system;

        [DebuggerNonUserCode]
        internal WorkSourceFilter(string init, string system)
        {
            this.init = init;
            this.system = system;
        }

        public override bool Invoke(IrWork w)
        {
            // If the system name differs or InitialFinished is false, the method returns false
            // without looking at SourceName.
            if (string.Equals(w.SystemName, system) && w.InitialFinished)
            {
                // For example, with system "A" and init "X", a finished work in "A" from source
                // "Y" passes, while one from "X" is rejected. A null SourceName is treated as
                // equal to a null init and is also rejected.
                return !string.Equals(w.SourceName, init);
            }

            return false;
        }
    }

    /// <summary>
    /// This is the final stage of the chain headed by CurriedStringStringStringRight. It returns
    /// Inner's result for the third string.
    /// </summary>
    [Serializable]
    internal sealed class StringThirdTail : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringThirdTail(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg30)
        {
            return Inner.Invoke(arg30);
        }
    }

    /// <summary>
    /// This is the middle stage of that three-string chain. It wraps the closure awaiting the third
    /// string in StringThirdTail.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringRight : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringRight(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg20);
            return new StringThirdTail(applied);
        }
    }

    /// <summary>
    /// This is the head of a three-string chain. It passes through CurriedStringStringRight, then
    /// StringThirdTail, and only the third Invoke produces the string.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringStringRight : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringStringRight(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg10);
            return new CurriedStringStringRight(applied);
        }
    }

    /// <summary>
    /// Second stage for CurriedStringStringMiddle. It forwards the second string to Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringRightFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringRightFunc(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-string curried head. The closure left after the first string is wrapped in
    /// StringRightFunc.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringMiddle : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringMiddle(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            return new StringRightFunc(applied);
        }
    }

    [Serializable]
    internal sealed class AliasNameMatcher : FSharpFunc<Row, bool>
    {
        /// <summary>
        /// This map is passed to ResolveAlias together with each row's "name" cell before the name
        /// is compared.
        /// </summary>
        public FSharpMap<string, string> alias;

        /// <summary>
        /// Only SystemName is read from this work. It is the target every resolved row name must
        /// equal.
        /// </summary>
        public IrWork Work;

        [DebuggerNonUserCode]
        internal AliasNameMatcher(FSharpMap<string, string> alias, IrWork Work)
        {
            this.alias = alias;
            this.Work = Work;
        }

        /// <summary>
        /// A row matches when its "name" cell, after alias rvelteria, equals the work's system
        /// name exactly. The comparison is ordinal and case-sensitive, so aliases must map to the
        /// exact spelling the work uses.
        /// </summary>
        public override bool Invoke(Row s)
        {
            // ReadString and ResolveAlias run on every row tested, so the alias lookup is repeated
            // per row rather than cached.
            return string.Equals(ResolveAlias(alias, ReadString(s, "name")), Work.SystemName);
        }
    }

    /// <summary>
    /// Second stage for CurriedStringStringLeft2. It returns Inner's result for the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringLeftFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringLeftFunc(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-string curried head. It pairs with StringLeftFunc for the second argument.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringLeft2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringStringLeft2(FSharpFunc<string, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            return new StringLeftFunc(applied);
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [System.Runtime.CompilerServices.SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed partial class NameIndexComparer : IEqualityComparer<Tuple<string, int>>
    {
        /// <summary>
        /// Combines the string's hash with the integer index into one hash for a name/index tuple.
        /// </summary>
        int IEqualityComparer<Tuple<string, int>>.GetHashCode(Tuple<string, int> x)
        {
            string name = x.Item1;
            int index = x.Item2;
            int nameHash;
            // A null name contributes 0, so the result depends only on the index. Calling
            // GetHashCode on a null string would throw.
            if (name == null)
            {
                nameHash = 0;
            }
            else
            {
                nameHash = ((object)name).GetHashCode();
            }

            int hash = nameHash;
            // This parses as ((hash << 5) + hash) ^ index, which is hash × 33 XOR index, wrapping
            // on overflow in the default unchecked context. For example, a name hash of 2 with
            // index 1 gives 66 ^ 1 = 67, and a null name with index 4 gives 4.
            return (hash << 5) + hash ^ index;
        }
    }
}
