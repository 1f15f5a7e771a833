/*
 * Holds small function objects nested in GrafcetModel that are passed where F# functions are
 * expected. The stateless ones turn dictionary entries into tuples, project a field from an input
 * spec or a work, or join parts of a four-string tuple into a pipe-separated key, and each exposes
 * one static instance for reuse. WorkCallMatcher captures a call spec and tests works against it.
 * The binder classes take curried formatting functions one argument at a time: each outer binder
 * applies its inner function to the first argument and wraps the partial result in the next
 * binder, ending in a leaf that yields the string. GrafcetStepBuilder captures four values at
 * construction for turning a step tuple into a GrafcetStep.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetModel
{
    internal sealed partial class PairToTupleConverter : FSharpFunc<KeyValuePair<Tuple<string, string, string>, WorkDecl>, Tuple<Tuple<string, string, string>, WorkDecl>>
    {
        /// <summary>
        /// Rebuilds a dictionary entry keyed by a three-string tuple as a plain two-item tuple of
        /// key and WorkDecl, so the entries can be passed on as F# tuples. Key and value are
        /// carried over as the same references.
        /// </summary>
        public override Tuple<Tuple<string, string, string>, WorkDecl> Invoke(KeyValuePair<Tuple<string, string, string>, WorkDecl> kv)
        {
            return new Tuple<Tuple<string, string, string>, WorkDecl>(kv.Key, kv.Value);
        }

        /// <summary>
        /// The converter has no fields, so this one instance can serve every caller instead of
        /// allocating a new function object per use.
        /// </summary>
        internal static readonly PairToTupleConverter Shared = new PairToTupleConverter();
    }

    [Serializable]
    internal sealed class ChannelOptSelector2 : FSharpFunc<AstInputSpec, FSharpOption<string>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal ChannelOptSelector2() { }

        /// <summary>
        /// Returns the spec's ChannelOpt as it is, so an absent channel stays None and nothing is
        /// filled in or defaulted here.
        /// </summary>
        public override FSharpOption<string> Invoke(AstInputSpec i)
        {
            return i.ChannelOpt;
        }

        /// <summary>
        /// Stateless, so a single shared instance is reused wherever this projection is needed.
        /// </summary>
        internal static readonly ChannelOptSelector2 Shared2 = new ChannelOptSelector2();
    }

    [Serializable]
    internal sealed class WorkCallMatcher : FSharpFunc<IrWork, bool>
    {
        /// <summary>
        /// Call spec whose TargetWorkId and TargetSystemName every Invoke compares against; set
        /// once by the constructor and read on each test.
        /// </summary>
        public IrCallSpec TargetCall;

        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkCallMatcher(IrCallSpec TargetCall)
        {
            this.TargetCall = TargetCall;
        }

        /// <summary>
        /// Decides whether a work is the one a call points at. The comparisons are ordinal and
        /// case-sensitive, and two null strings count as equal.
        /// </summary>
        public override bool Invoke(IrWork tw)
        {
            // First rule: the target id matches either the work's Id or its QualifiedId, with no
            // check of the system. For a target id "Fill", a work whose Id is "Fill" matches at
            // once, whatever its SystemName.
            if (string.Equals(tw.Id, TargetCall.TargetWorkId) || string.Equals(tw.QualifiedId, TargetCall.TargetWorkId))
            {
                return true;
            }
            // Second rule applies only when the system names agree: then the target id must equal
            // the work's SourceName. A work with SystemName "S1" and SourceName "Fill" matches a
            // call to "Fill" in "S1", but the same SourceName under system "S2" falls through to
            // false.
            if (string.Equals(tw.SystemName, TargetCall.TargetSystemName))
            {
                return string.Equals(tw.SourceName, TargetCall.TargetWorkId);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class DeclarationOrderSelector : FSharpFunc<IrWork, int>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal DeclarationOrderSelector() { }

        /// <summary>
        /// Yields a work's DeclarationOrder as an int key, so a sequence of works can be ordered by
        /// it with the usual ascending integer comparison.
        /// </summary>
        public override int Invoke(IrWork x)
        {
            return x.DeclarationOrder;
        }

        /// <summary>
        /// No state is captured, so one shared instance is enough.
        /// </summary>
        internal static readonly DeclarationOrderSelector Shared3 = new DeclarationOrderSelector();
    }

    /// <summary>
    /// Last stage of the two-argument chain built by StringIntToStringBinder: it holds the function
    /// already given its string and returns whatever that function gives for the int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringBinder : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntToStringBinder(FSharpFunc<int, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(int arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Takes a curried string -&gt; int -&gt; string function one argument at a time. Applying "S1"
    /// and then 3 calls Inner.Invoke("S1"), wraps the result in an IntToStringBinder, and that
    /// wrapper's Invoke(3) gives the final string.
    /// </summary>
    [Serializable]
    internal sealed class StringIntToStringBinder : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringIntToStringBinder(FSharpFunc<string, FSharpFunc<int, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            // Inner runs as soon as the string is supplied, before any int arrives, so work or
            // exceptions of that first stage happen at partial application; every call makes a
            // fresh wrapper.
            FSharpFunc<int, string> clo = Inner.Invoke(arg10);
            return new IntToStringBinder(clo);
        }
    }

    /// <summary>
    /// Same shape as IntToStringBinder; it is the leaf type produced by StringIntToStringBinderTwo.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringBinderTwo : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntToStringBinderTwo(FSharpFunc<int, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(int arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    [Serializable]
    internal sealed class StringIntToStringBinderTwo : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringIntToStringBinderTwo(FSharpFunc<string, FSharpFunc<int, string>> Inner)
        {
            this.Inner = Inner;
        }

        /// <summary>
        /// Applies the string to Inner right away and wraps the partial function in an
        /// IntToStringBinderTwo, which then only forwards the int.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> clo = Inner.Invoke(arg10);
            return new IntToStringBinderTwo(clo);
        }
    }

    /// <summary>
    /// Final stage of the chain from StringIntIntToStringBinder: it holds the function with its
    /// string and first int already bound and forwards the second int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringBinderThree : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntToStringBinderThree(FSharpFunc<int, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(int arg30)
        {
            return this.Inner.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage: binds the first int by calling Inner on it, then wraps the remaining int -&gt;
    /// string function in an IntToStringBinderThree.
    /// </summary>
    [Serializable]
    internal sealed class IntIntToStringBinder : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntIntToStringBinder(FSharpFunc<int, FSharpFunc<int, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg20)
        {
            FSharpFunc<int, string> clo = Inner.Invoke(arg20);
            return new IntToStringBinderThree(clo);
        }
    }

    /// <summary>
    /// Entry of a three-argument chain string -&gt; int -&gt; int -&gt; string. Supplying "A", 2
    /// and 5 in turn calls Inner("A"), then that result with 2, then that result with 5; each step
    /// returns a new wrapper until the string comes out.
    /// </summary>
    [Serializable]
    internal sealed class StringIntIntToStringBinder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringIntIntToStringBinder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
        {
            FSharpFunc<int, FSharpFunc<int, string>> clo = Inner.Invoke(arg10);
            return new IntIntToStringBinder(clo);
        }
    }

    /// <summary>
    /// Leaf of the second three-argument chain, built by IntIntToStringBinderTwo; it forwards the
    /// last int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringBinderFour : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntToStringBinderFour(FSharpFunc<int, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(int arg30)
        {
            return this.Inner.Invoke(arg30);
        }
    }

    /// <summary>
    /// Binds the middle int by calling Inner and wraps what is left in an IntToStringBinderFour.
    /// </summary>
    [Serializable]
    internal sealed class IntIntToStringBinderTwo : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntIntToStringBinderTwo(FSharpFunc<int, FSharpFunc<int, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg20)
        {
            FSharpFunc<int, string> clo = Inner.Invoke(arg20);
            return new IntToStringBinderFour(clo);
        }
    }

    /// <summary>
    /// Entry of the second three-argument chain; it works like StringIntIntToStringBinder but hands
    /// out the Two/Four wrapper types.
    /// </summary>
    [Serializable]
    internal sealed class StringIntIntToStringBinderTwo : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringIntIntToStringBinderTwo(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
        {
            FSharpFunc<int, FSharpFunc<int, string>> clo = Inner.Invoke(arg10);
            return new IntIntToStringBinderTwo(clo);
        }
    }

    /// <summary>
    /// Leaf of the third three-argument chain; forwards the final int to the function that already
    /// holds the string and first int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringBinderFive : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntToStringBinderFive(FSharpFunc<int, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(int arg30)
        {
            return this.Inner.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage of the third chain: calls Inner with the first int and wraps the rest in an
    /// IntToStringBinderFive.
    /// </summary>
    [Serializable]
    internal sealed class IntIntToStringBinderThree : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntIntToStringBinderThree(FSharpFunc<int, FSharpFunc<int, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg20)
        {
            FSharpFunc<int, string> clo = Inner.Invoke(arg20);
            return new IntToStringBinderFive(clo);
        }
    }

    /// <summary>
    /// Entry of the third string -&gt; int -&gt; int -&gt; string chain, leading through
    /// IntIntToStringBinderThree to IntToStringBinderFive.
    /// </summary>
    [Serializable]
    internal sealed class StringIntIntToStringBinderThree : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringIntIntToStringBinderThree(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
        {
            FSharpFunc<int, FSharpFunc<int, string>> clo = Inner.Invoke(arg10);
            return new IntIntToStringBinderThree(clo);
        }
    }

    /// <summary>
    /// Leaf of the fourth three-argument chain; forwards the last int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringBinderSix : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntToStringBinderSix(FSharpFunc<int, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(int arg30)
        {
            return this.Inner.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage of the fourth chain: binds the first int and wraps the rest in an
    /// IntToStringBinderSix.
    /// </summary>
    [Serializable]
    internal sealed class IntIntToStringBinderFour : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntIntToStringBinderFour(FSharpFunc<int, FSharpFunc<int, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg20)
        {
            FSharpFunc<int, string> clo = Inner.Invoke(arg20);
            return new IntToStringBinderSix(clo);
        }
    }

    /// <summary>
    /// Entry of the fourth string -&gt; int -&gt; int -&gt; string chain; each argument is applied
    /// to Inner as soon as it is given.
    /// </summary>
    [Serializable]
    internal sealed class StringIntIntToStringBinderFour : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringIntIntToStringBinderFour(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
        {
            FSharpFunc<int, FSharpFunc<int, string>> clo = Inner.Invoke(arg10);
            return new IntIntToStringBinderFour(clo);
        }
    }

    [Serializable]
    internal sealed class PipeJoinerFunc : FSharpFunc<Tuple<string, string, string, string>, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal PipeJoinerFunc() { }

        /// <summary>
        /// Builds a key from the first, third and fourth items and ignores the second, so tuples
        /// that differ only there give the same string. ("sc1", "x", "Pumps", "Main") becomes
        /// "sc1|Pumps|Main"; a null item shows up as an empty segment, as in "sc1||Main".
        /// </summary>
        public override string Invoke(Tuple<string, string, string, string> tupledArg)
        {
            string scenarioId = tupledArg.Item1;
            string systemName = tupledArg.Item3;
            string chartName = tupledArg.Item4;
            return $"{scenarioId}|{systemName}|{chartName}";
        }

        /// <summary>
        /// Has no fields, so this single instance is shared by all callers.
        /// </summary>
        internal static readonly PipeJoinerFunc Shared4 = new PipeJoinerFunc();
    }

    /// <summary>
    /// Last stage of the string -&gt; int -&gt; string -&gt; string chain: it forwards the final
    /// string to the function that already holds the first string and the int.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder : FSharpFunc<string, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringForwarder(FSharpFunc<string, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(string arg30)
        {
            return this.Inner.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage: binds the int by calling Inner and wraps the remaining string -&gt; string
    /// function in a StringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntStringBinder : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntStringBinder(FSharpFunc<int, FSharpFunc<string, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg20)
        {
            FSharpFunc<string, string> clo = Inner.Invoke(arg20);
            return new StringForwarder(clo);
        }
    }

    /// <summary>
    /// Entry of a chain taking a string, an int and a string. Supplying "a", 4 and "b" calls
    /// Inner("a"), then that result with 4, then that with "b", to produce the string.
    /// </summary>
    [Serializable]
    internal sealed class StringIntStringBinder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringIntStringBinder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<int, FSharpFunc<string, string>> clo = Inner.Invoke(arg10);
            return new IntStringBinder(clo);
        }
    }

    /// <summary>
    /// In spite of its name, it takes only an int: the leaf of the two-argument chain from
    /// StringIntStringBinderTwo, forwarding the int.
    /// </summary>
    [Serializable]
    internal sealed class IntStringBinderTwo : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntStringBinderTwo(FSharpFunc<int, string> Inner)
        {
            this.Inner = Inner;
        }

        public override string Invoke(int arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Entry of a two-argument string -&gt; int -&gt; string chain; the string is applied to Inner
    /// at once and the partial function is wrapped in an IntStringBinderTwo.
    /// </summary>
    [Serializable]
    internal sealed class StringIntStringBinderTwo : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringIntStringBinderTwo(FSharpFunc<string, FSharpFunc<int, string>> Inner)
        {
            this.Inner = Inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> clo = Inner.Invoke(arg10);
            return new IntStringBinderTwo(clo);
        }
    }

    [Serializable]
    internal sealed partial class GrafcetStepBuilder : FSharpFunc<Tuple<int, string, string, string, bool, FSharpList<GrafcetAction>>, GrafcetStep>
    {
        /// <summary>
        /// Captured at construction and kept for the function's lifetime, together with the fields
        /// below; nothing here changes them afterwards.
        /// </summary>
        public bool hasOriginFlow;

        public FSharpOption<string> originChartIdOpt;

        public GrafcetModelOptions options;

        public ControlProjectIr ControlProject;

        /// <summary>
        /// Stores the four captured values unchanged. The object maps a tuple of an int, three
        /// strings, a bool and a list of GrafcetAction to a GrafcetStep, and every call sees these
        /// same captured values.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal GrafcetStepBuilder(bool hasOriginFlow, FSharpOption<string> originChartIdOpt, GrafcetModelOptions options, ControlProjectIr ControlProject)
        {
            this.hasOriginFlow = hasOriginFlow;
            this.originChartIdOpt = originChartIdOpt;
            this.options = options;
            this.ControlProject = ControlProject;
        }
    }
}
