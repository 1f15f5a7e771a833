/*
 * Holds the function objects that CodegenEngine passes to F# list, set and printf helpers. The
 * engine uses them to test edge groups for conflicts, to collect and match target ids, and to
 * build "(E_%d_PEND AND %s)" condition text. Each object keeps what it needs in fields that its
 * constructor sets, and Invoke reads those fields. The curried adapters take one argument, apply
 * the wrapped function to it, and usually wrap the partial result in a one-argument forwarder.
 * Callers can therefore supply arguments one at a time, or all at once through InvokeFast.
 * EdgeConflictPredicate turns a pair of array indices into a call to EdgesConflict with every
 * captured map.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    /// <summary>
    /// Applies a two-argument string function one argument at a time. Unlike the numbered siblings
    /// that follow, it returns Inner's partial result directly rather than wrapping it in a
    /// forwarder.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringCompose1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal CurriedStringCompose1(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<string, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        /// <summary>
        /// The string returned by the second application is exactly what Inner gives for both
        /// arguments. No extra object sits between them.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = applied;
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// One-argument forwarder: Invoke hands the string to Inner and returns its result unchanged.
    /// CurriedStringCompose2 creates one of these around each partial application it produces.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward1 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward1(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Curried string adapter. After Inner takes the first argument, the remaining one-argument
    /// function is wrapped in StringFuncForward1. The final string equals Inner applied to both
    /// arguments.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringCompose2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal CurriedStringCompose2(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<string, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        /// <summary>
        /// A new forwarder is allocated on each call, so two calls with the same first argument
        /// return distinct objects.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = new StringFuncForward1(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// Forwarder created by CurriedStringCompose3. It behaves like StringFuncForward1 and adds no
    /// formatting of its own.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward2 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward2(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Has the same shape as CurriedStringCompose2, but wraps the partial result in
    /// StringFuncForward2.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringCompose3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal CurriedStringCompose3(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<string, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = new StringFuncForward2(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// Forwarder paired with CurriedStringCompose4. Whatever Inner returns for the string,
    /// including null, passes through unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward3 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward3(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Curried adapter over a string-to-string-to-string function. It wraps the partially applied
    /// result in StringFuncForward3.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringCompose4 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal CurriedStringCompose4(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<string, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = new StringFuncForward3(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// Forwarder paired with CurriedStringCompose5.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward4 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward4(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Curried adapter that wraps the partially applied result in StringFuncForward4. Its result
    /// matches Inner's for the same pair of strings.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringCompose5 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal CurriedStringCompose5(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<string, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = new StringFuncForward4(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// Pairwise predicate over positions in nonExplicitEdges. For example, Invoke(0, 2) asks
    /// EdgesConflict about nonExplicitEdges[0] and nonExplicitEdges[2]. It derives from the
    /// optimized two-argument closure type, so a caller can pass both indices in one call instead
    /// of building a partial application first.
    /// </summary>
    [Serializable]
    internal sealed class EdgeConflictPredicate : OptimizedClosures.FSharpFunc<int, int, bool>
    {
        /// <summary>
        /// Stores references to the maps, the zone list and the array. Later changes to the array's
        /// elements are seen by Invoke.
        /// </summary>
        [DebuggerNonUserCode]
        internal EdgeConflictPredicate(FSharpMap<string, IrWork> worksById, bool includePassiveResources, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexed, IrEdgeGroup[] nonExplicitEdges)
        {
            FSharpMap<string, IrWork> mArg = worksById;
            FSharpMap<string, FSharpList<string>> mArg2 = mutexPeersById;
            FSharpMap<string, FSharpList<IrWork>> mArg3 = passivePeersById;
            FSharpList<Tuple<int, int, FSharpList<string>>> mArg4 = zonesIndexed;
            this.worksById = mArg;
            this.includePassiveResources = includePassiveResources;
            this.mutexPeersById = mArg2;
            this.passivePeersById = mArg3;
            this.zonesIndexed = mArg4;
            this.nonExplicitEdges = nonExplicitEdges;
        }

        /// <summary>
        /// The fields are passed in the order EdgesConflict declares its parameters. An index
        /// outside 0..Length-1 throws IndexOutOfRangeException before EdgesConflict runs.
        /// </summary>
        public override bool Invoke(int i, int j)
        {
            return CodegenEngine.EdgesConflict(worksById, includePassiveResources, mutexPeersById, passivePeersById, zonesIndexed, nonExplicitEdges[i], nonExplicitEdges[j]);
        }

        /// <summary>
        /// Lookup from an id to its IrWork, handed through to EdgesConflict.
        /// </summary>
        public FSharpMap<string, IrWork> worksById;

        /// <summary>
        /// Passed through unchanged; EdgesConflict decides what it switches on.
        /// </summary>
        public bool includePassiveResources;

        /// <summary>
        /// Map from an id to a list of peer id strings, forwarded as is.
        /// </summary>
        public FSharpMap<string, FSharpList<string>> mutexPeersById;

        /// <summary>
        /// Map from an id to a list of IrWork peers, forwarded as is.
        /// </summary>
        public FSharpMap<string, FSharpList<IrWork>> passivePeersById;

        /// <summary>
        /// Triples of two ints and a list of strings. ZoneHasCompTarget, in this file, tests only
        /// the string list of such a triple.
        /// </summary>
        public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexed;

        /// <summary>
        /// The array that both indices refer to. Invoke reads from it and never changes it.
        /// </summary>
        public IrEdgeGroup[] nonExplicitEdges;
    }

    /// <summary>
    /// Turns an index into the edge group at that position. It lets a list of indices be mapped
    /// back to IrEdgeGroup values. An index outside the array throws IndexOutOfRangeException.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupByIndex : FSharpFunc<int, IrEdgeGroup>
    {
        [DebuggerNonUserCode]
        internal EdgeGroupByIndex(IrEdgeGroup[] nonExplicitEdges)
        {
            IrEdgeGroup[] mArg = nonExplicitEdges;
            this.nonExplicitEdges = mArg;
        }

        /// <summary>
        /// Returns the array element itself, so the result is the same object stored in
        /// nonExplicitEdges.
        /// </summary>
        public override IrEdgeGroup Invoke(int idx)
        {
            IrEdgeGroup i = nonExplicitEdges[idx];
            IrEdgeGroup ret = i;
            return ret;
        }

        public IrEdgeGroup[] nonExplicitEdges;
    }

    /// <summary>
    /// Membership test against a fixed set of target ids. It gives true only for a string that the
    /// set contains.
    /// </summary>
    [Serializable]
    internal sealed class TargetIdMembership : FSharpFunc<string, bool>
    {
        [DebuggerNonUserCode]
        internal TargetIdMembership(FSharpSet<string> tgtIds)
        {
            FSharpSet<string> mArg = tgtIds;
            this.tgtIds = mArg;
        }

        /// <summary>
        /// FSharpSet lookup walks its balanced tree, costing about log n comparisons.
        /// </summary>
        public override bool Invoke(string value)
        {
            FSharpSet<string> tgtIds = this.tgtIds;
            FSharpSet<string> i = tgtIds;
            bool ret = i.Contains(value);
            return ret;
        }

        public FSharpSet<string> tgtIds;
    }

    /// <summary>
    /// Forwarder created by IndexedStringCurry1 around the function that remains after the int
    /// argument is applied.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward6 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward6(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Curried adapter whose first argument is an int and second is a string. After the int is
    /// applied, the remaining string function is wrapped in StringFuncForward6.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringCurry1 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal IndexedStringCurry1(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<int, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<string, string> Invoke(int arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = new StringFuncForward6(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// Fold step that merges one edge's target refs into the running set. Starting from an empty
    /// set and folding over a list of edges gives the union of every edge's targets. For example,
    /// acc {a} and targets {a, b} give {a, b}, because duplicates collapse.
    /// </summary>
    [Serializable]
    internal sealed class EdgeTargetIdsAccumulator : OptimizedClosures.FSharpFunc<FSharpSet<string>, IrEdgeGroup, FSharpSet<string>>
    {
        [DebuggerNonUserCode]
        internal EdgeTargetIdsAccumulator()
        {
        }

        public override FSharpSet<string> Invoke(FSharpSet<string> acc, IrEdgeGroup ed)
        {
            FSharpSet<string> targets = CodegenEngine.GetTargetRefSet(ed);
            // Set union returns a new set and leaves acc unchanged. This lets the fold keep
            // earlier accumulators valid.
            FSharpSet<string> obj = acc + targets;
            return obj;
        }

        /// <summary>
        /// The step captures nothing, so one shared instance serves every fold. No per-call
        /// allocation is needed.
        /// </summary>
        internal static readonly EdgeTargetIdsAccumulator Instance = new EdgeTargetIdsAccumulator();
    }

    /// <summary>
    /// Same test as TargetIdMembership, but against the component target id set. ZoneHasCompTarget
    /// creates one for each zone it checks.
    /// </summary>
    [Serializable]
    internal sealed class CompTargetIdMembership : FSharpFunc<string, bool>
    {
        [DebuggerNonUserCode]
        internal CompTargetIdMembership(FSharpSet<string> compTargetIds)
        {
            FSharpSet<string> mArg = compTargetIds;
            this.compTargetIds = mArg;
        }

        /// <summary>
        /// Returns true only when the exact string is present in compTargetIds.
        /// </summary>
        public override bool Invoke(string value)
        {
            FSharpSet<string> compTargetIds = this.compTargetIds;
            FSharpSet<string> i = compTargetIds;
            bool ret = i.Contains(value);
            return ret;
        }

        public FSharpSet<string> compTargetIds;
    }

    /// <summary>
    /// Zone filter: true when at least one id in the zone's third item is in compTargetIds. A zone
    /// whose string list is empty yields false, since Exists finds nothing.
    /// </summary>
    [Serializable]
    internal sealed class ZoneHasCompTarget : FSharpFunc<Tuple<int, int, FSharpList<string>>, bool>
    {
        [DebuggerNonUserCode]
        internal ZoneHasCompTarget(FSharpSet<string> compTargetIds)
        {
            FSharpSet<string> mArg = compTargetIds;
            this.compTargetIds = mArg;
        }

        public override bool Invoke(Tuple<int, int, FSharpList<string>> tupledArg)
        {
            int item = tupledArg.Item1;
            int item2 = tupledArg.Item2;
            FSharpList<string> item3 = tupledArg.Item3;
            // ListModule.Exists stops at the first matching id, so the order of the list affects
            // only how long the check takes.
            return ListModule.Exists<string>(new CompTargetIdMembership(compTargetIds), item3);
        }

        public FSharpSet<string> compTargetIds;
    }

    /// <summary>
    /// Int-to-string forwarder. IndexedStringCurry2 uses it to wrap the result after its first int
    /// is applied.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringFuncForward1 : FSharpFunc<int, string>
    {
        [DebuggerNonUserCode]
        internal IndexedStringFuncForward1(FSharpFunc<int, string> inner)
        {
            FSharpFunc<int, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(int arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;
    }

    /// <summary>
    /// Curried adapter over two ints that yields a string. The first int is applied to Inner, and
    /// the partial function is wrapped in IndexedStringFuncForward1.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringCurry2 : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerNonUserCode]
        internal IndexedStringCurry2(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            FSharpFunc<int, FSharpFunc<int, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            FSharpFunc<int, string> applied = Inner.Invoke(arg10);
            FSharpFunc<int, string> obj = new IndexedStringFuncForward1(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;
    }

    /// <summary>
    /// String forwarder for the last step of the three-argument chain built by IndexedStringCurry4
    /// and IndexedStringCurry3.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward7 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward7(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg30)
        {
            string result = Inner.Invoke(arg30);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Second link of a three-argument chain: int, then string. After the int is applied, the
    /// remaining function is wrapped in StringFuncForward7.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringCurry3 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal IndexedStringCurry3(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<int, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<string, string> Invoke(int arg20)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg20);
            FSharpFunc<string, string> obj = new StringFuncForward7(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// Outer link of a three-argument curried function: int, int, string. Applying the first int
    /// gives an IndexedStringCurry3, and applying the second int gives a StringFuncForward7. Each
    /// link adds one wrapper, but the final string is Inner's result for all three arguments.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringCurry4 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        [DebuggerNonUserCode]
        internal IndexedStringCurry4(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg10)
        {
            FSharpFunc<int, FSharpFunc<string, string>> applied = Inner.Invoke(arg10);
            FSharpFunc<int, FSharpFunc<string, string>> obj = new IndexedStringCurry3(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner;
    }

    /// <summary>
    /// Int-to-string forwarder paired with IndexedStringCurry5.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringFuncForward2 : FSharpFunc<int, string>
    {
        [DebuggerNonUserCode]
        internal IndexedStringFuncForward2(FSharpFunc<int, string> inner)
        {
            FSharpFunc<int, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(int arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;
    }

    /// <summary>
    /// Two-int curried adapter. It has the same shape as IndexedStringCurry2 but wraps the result
    /// in IndexedStringFuncForward2.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringCurry5 : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerNonUserCode]
        internal IndexedStringCurry5(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            FSharpFunc<int, FSharpFunc<int, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            FSharpFunc<int, string> applied = Inner.Invoke(arg10);
            FSharpFunc<int, string> obj = new IndexedStringFuncForward2(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;
    }

    /// <summary>
    /// String forwarder used by IndexedStringCurry6, which in turn wraps the printf formatter built
    /// in EdgeFormatter.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward8 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward8(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Int-then-string curried adapter. EdgeFormatter uses it so that its formatter can be called
    /// with both arguments through InvokeFast.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringCurry6 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal IndexedStringCurry6(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<int, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<string, string> Invoke(int arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = new StringFuncForward8(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// Formats a condition term for another edge group o against the captured Edge. The term reads
    /// "(E_&lt;o.EdgeIndex&gt;_PEND AND &lt;text&gt;)", where the text comes from
    /// CompareEdgeGroupKeys(o, Edge). For example, EdgeIndex 3 with comparison text "K" gives
    /// "(E_3_PEND AND K)".
    /// </summary>
    [Serializable]
    internal sealed class EdgeFormatter : FSharpFunc<IrEdgeGroup, string>
    {
        [DebuggerNonUserCode]
        internal EdgeFormatter(IrEdgeGroup ed)
        {
            IrEdgeGroup mArg = ed;
            this.Edge = mArg;
        }

        public override string Invoke(IrEdgeGroup o)
        {
            // The placeholder order fixes the curried type: %d takes the int first, then %s takes
            // the string. Swapping them would no longer match FSharpFunc<int, FSharpFunc<string,
            // string>>.
            PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string> format = new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("(E_%d_PEND AND %s)");
            // The format is parsed into a formatter on every Invoke, so formatting a long list of
            // groups repeats this work once per group.
            FSharpFunc<int, FSharpFunc<string, string>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(format);
            FSharpFunc<int, FSharpFunc<string, string>> curried = new IndexedStringCurry6(formatter);
            // InvokeFast supplies the index and the comparison string in one call.
            // CompareEdgeGroupKeys runs before the formatter sees either argument.
            string result = FSharpFunc<int, string>.InvokeFast<string>(curried, o.EdgeIndex, CodegenEngine.CompareEdgeGroupKeys(o, Edge));
            return result;
        }

        /// <summary>
        /// The edge group that every formatted group o is compared against. It is the second
        /// argument to CompareEdgeGroupKeys.
        /// </summary>
        public IrEdgeGroup Edge;
    }

    /// <summary>
    /// Filter that keeps every edge group except those whose EdgeIndex equals ExcludedIndex. For
    /// example, with ExcludedIndex 2, groups indexed 0, 1, 2 and 3 reduce to 0, 1 and 3. Every
    /// group sharing index 2 is dropped, not just the first.
    /// </summary>
    [Serializable]
    internal sealed class EdgeIndexNotEqual : FSharpFunc<IrEdgeGroup, bool>
    {
        [DebuggerNonUserCode]
        internal EdgeIndexNotEqual(int eidx)
        {
            this.ExcludedIndex = eidx;
        }

        public override bool Invoke(IrEdgeGroup o)
        {
            int eidx = this.ExcludedIndex;
            bool ret = o.EdgeIndex != eidx;
            return ret;
        }

        /// <summary>
        /// The index to leave out, compared by value with each group's EdgeIndex.
        /// </summary>
        public int ExcludedIndex;
    }

    /// <summary>
    /// String forwarder created by IndexedStringCurry7.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward9 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward9(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Int-then-string curried adapter. It wraps the partial result in StringFuncForward9, the same
    /// way IndexedStringCurry6 does.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringCurry7 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal IndexedStringCurry7(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<int, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        public override FSharpFunc<string, string> Invoke(int arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = new StringFuncForward9(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;
    }

    /// <summary>
    /// String forwarder paired with MutexCommentFormatter.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward10 : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal StringFuncForward10(FSharpFunc<string, string> inner)
        {
            FSharpFunc<string, string> mArg = inner;
            this.Inner = mArg;
        }

        public override string Invoke(string arg20)
        {
            string result = Inner.Invoke(arg20);
            return result;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }

    /// <summary>
    /// Despite its name, it formats nothing itself. It curries a two-string function and wraps the
    /// partial result in StringFuncForward10, so any text comes from whatever function is passed in
    /// as Inner.
    /// </summary>
    [Serializable]
    internal sealed class MutexCommentFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerNonUserCode]
        internal MutexCommentFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            FSharpFunc<string, FSharpFunc<string, string>> mArg = inner;
            this.Inner = mArg;
        }

        /// <summary>
        /// The second string goes through StringFuncForward10 to Inner's partial result, which
        /// returns the final text.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg10);
            FSharpFunc<string, string> obj = new StringFuncForward10(applied);
            return obj;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    }

    [Serializable]
    internal sealed partial class StringFuncBody : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        /// <summary>
        /// Expression-bodied forwarder with the same behaviour as the numbered StringFuncForward
        /// classes: a string in, Inner's result out.
        /// </summary>
        public override string Invoke(string arg) => Inner.Invoke(arg);
    }
}
