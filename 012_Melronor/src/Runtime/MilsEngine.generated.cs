/*
 * Defines, inside the MilsEngine partial class, an immutable record that bundles a precomputed
 * work topology, plus the small F# function objects that engine code passes as callbacks to
 * ListModule and MapModule. The callbacks filter and expand edge groups into string pairs, project
 * and deduplicate those pairs per key, look up finished token ids in a scan snapshot, fold
 * key/value pairs into a map, build sort keys from call heights, and apply an interlock guard.
 * CallHeightCalculator, HeightKeyOf, WorkHeightOf and DescendingHeightKeyOf can share one
 * heightMemo dictionary. The key and height lookups index it directly, so every work they see must
 * already have a height, or the Dictionary indexer throws KeyNotFoundException. The record's
 * equality, ordering and hashing are structural over its seven collections.
 */
namespace Melronor.Runtime {
  using Melronor.Core;
  using Melronor.Ir;
  using System;
  using System.Collections;
  using System.Linq;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;

  public static partial class MilsEngine {

    /// <summary>
    /// Record of seven immutable F# collections, compared and hashed by value, so two topologies
    /// built from the same data are equal.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class MilsFractalTopology : IEquatable<MilsFractalTopology>, IStructuralEquatable, IComparable<MilsFractalTopology>, System.IComparable, IStructuralComparable {
      /// <summary>
      /// Backing fields are hidden from the debugger; the properties below expose them, and the
      /// comparison members read the fields directly.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpList<IrWork> BottomUpWorkList;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpList<Tuple<int, FSharpList<IrWork>>> CallerStrataList;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpMap<string, FSharpList<string>> ExplicitResetMap;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpMap<string, string> ProductWorkMap;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpMap<string, int> ProductSpecMap;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpSet<string> ProductSinkSet;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpMap<string, FSharpList<string>> ForkPeerMap;

      /// <summary>
      /// The CompilationMapping indexes 0 to 6 fix the field order. The constructor takes its
      /// arguments in this order, Equals compares the fields in it, and CompareTo starts from its
      /// first two.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal FSharpList<IrWork> BottomUpWorks { [DebuggerNonUserCode] get {
          return this.BottomUpWorkList;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal FSharpList<Tuple<int, FSharpList<IrWork>>> TopDownCallerStrata { [DebuggerNonUserCode] get {
          return this.CallerStrataList;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal FSharpMap<string, FSharpList<string>> ExplicitResetTargetsBySource { [DebuggerNonUserCode] get {
          return this.ExplicitResetMap;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      internal FSharpMap<string, string> ProductCommandWorks { [DebuggerNonUserCode] get {
          return this.ProductWorkMap;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      internal FSharpMap<string, int> ProductCommandSpecs { [DebuggerNonUserCode] get {
          return this.ProductSpecMap;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      internal FSharpSet<string> ProductSinkWorks { [DebuggerNonUserCode] get {
          return this.ProductSinkSet;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      internal FSharpMap<string, FSharpList<string>> ForkPeersBySink { [DebuggerNonUserCode] get {
          return this.ForkPeerMap;
        }
      }

      /// <summary>
      /// DynamicDependency keeps every field and property of this type from being trimmed. The %+A
      /// printing in ToString reads them by reflection. The arguments are stored as given, and
      /// since F# lists, maps and sets are immutable, the record cannot change after construction.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFractalTopology))]
      internal MilsFractalTopology(FSharpList<IrWork> bottomUpWorks, FSharpList<Tuple<int, FSharpList<IrWork>>> topDownCallerStrata, FSharpMap<string, FSharpList<string>> explicitResetTargetsBySource, FSharpMap<string, string> productCommandWorks, FSharpMap<string, int> productCommandSpecs, FSharpSet<string> productSinkWorks, FSharpMap<string, FSharpList<string>> forkPeersBySink) {
        this.BottomUpWorkList = bottomUpWorks;
        this.CallerStrataList = topDownCallerStrata;
        this.ExplicitResetMap = explicitResetTargetsBySource;
        this.ProductWorkMap = productCommandWorks;
        this.ProductSpecMap = productCommandSpecs;
        this.ProductSinkSet = productSinkWorks;
        this.ForkPeerMap = forkPeersBySink;
      }

      /// <summary>
      /// %+A prints the record structurally, listing each field by name with its contents.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsFractalTopology, string>>(new PrintfFormat<FSharpFunc<MilsFractalTopology, string>, Unit, string, string, MilsFractalTopology>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders lexicographically: BottomUpWorkList decides first, then CallerStrataList, and only
      /// if both tie is CompareTopologyTail consulted. A null argument sorts before any instance,
      /// so a non-null receiver returns 1.
      /// </summary>
      public int CompareTo(MilsFractalTopology obj) {
        if (this == null) {
          return (obj == null) ? 0 : -1;
        }
 else if (obj == null) {
          return 1;
        }
        int num = LanguagePrimitives.GenericComparer.Compare(this.BottomUpWorkList, obj.BottomUpWorkList);
        int result;
        // The assignment inside the condition keeps the first comparison as the result when it is
        // non-zero, so later fields are never compared in that case.
        if ((result = num) == 0) {
          num = LanguagePrimitives.GenericComparer.Compare(this.CallerStrataList, obj.CallerStrataList);
          result = ((num != 0) ? (num) : (MilsEngine.CompareTopologyTail(this, obj, null)));
        }
        return result;
      }

      /// <summary>
      /// The cast throws InvalidCastException for an object of any other type; a null argument
      /// reaches the typed overload as null.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((MilsFractalTopology)obj);
      }

      /// <summary>
      /// Same lexicographic order as the typed CompareTo, but every comparison goes through the
      /// supplied comparer, and the tail goes to CompareTopologyTailWith. The cast happens before
      /// the null checks, so a wrong type throws even when the receiver would otherwise decide.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        MilsFractalTopology milsFractalTopology = (MilsFractalTopology)obj;
        if (this == null) {
          return (obj == null) ? 0 : -1;
        }
 else if (obj == null) {
          return 1;
        }
        int num = comp.Compare(this.BottomUpWorkList, milsFractalTopology.BottomUpWorkList);
        int result;
        if ((result = num) == 0) {
          num = comp.Compare(this.CallerStrataList, milsFractalTopology.CallerStrataList);
          result = ((num != 0) ? (num) : (MilsEngine.CompareTopologyTailWith(comp, this, milsFractalTopology, null)));
        }
        return result;
      }

      /// <summary>
      /// Hash combination is delegated to CombineTopologyHash with the given comparer, so it agrees
      /// with the comparer used by Equals(object, IEqualityComparer).
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        return (this == null) ? 0 : MilsEngine.CombineTopologyHash(comp, this, null);
      }

      /// <summary>
      /// Uses F#'s generic equality comparer, so equal records produce equal hashes under the
      /// parameterless Equals.
      /// </summary>
      public sealed override int GetHashCode() {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Delegates the field-by-field check to EqualsTopologyWith, so the caller's comparer decides
      /// equality of nested values.
      /// </summary>
      internal bool Equals(MilsFractalTopology obj, IEqualityComparer comp) {
        return (this != null) ? MilsEngine.EqualsTopologyWith(this, obj, comp, null) : (obj == null);
      }

      /// <summary>
      /// Returns false for null and for any object that is not a MilsFractalTopology, instead of
      /// throwing.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        MilsFractalTopology milsFractalTopology = obj as MilsFractalTopology;
        return (milsFractalTopology != null) && this.Equals(milsFractalTopology, comp);
      }

      /// <summary>
      /// Compares all seven fields in declaration order with F#'s ER equality and stops at the
      /// first mismatch. ER semantics make NaN floats inside nested values equal to themselves, so
      /// reflexivity holds.
      /// </summary>
      public bool Equals(MilsFractalTopology obj) {
        return this == null ? (obj == null) : ((obj != null) && ((((((LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<object>(this.BottomUpWorkList, obj.BottomUpWorkList) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<object>(this.CallerStrataList, obj.CallerStrataList)) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, FSharpList<string>>>(this.ExplicitResetMap, obj.ExplicitResetMap)) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(this.ProductWorkMap, obj.ProductWorkMap)) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(this.ProductSpecMap, obj.ProductSpecMap)) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(this.ProductSinkSet, obj.ProductSinkSet)) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, FSharpList<string>>>(this.ForkPeerMap, obj.ForkPeerMap)));
      }

      public sealed override bool Equals(object obj) {
        MilsFractalTopology milsFractalTopology = obj as MilsFractalTopology;
        return (milsFractalTopology != null) && this.Equals(milsFractalTopology);
      }
    }

        internal sealed partial class DistinctGroupsByKey : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
        {
            /// <summary>
            /// Pairs the group key with each element mapped through PairSelector.Instance, keeping
            /// only the first occurrence of each result in its original order.
            /// </summary>
            public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg) {
                string key = tupledArg.Item1;
                FSharpList<Tuple<string, string>> source = tupledArg.Item2;
                return new Tuple<string, FSharpList<string>>(key, ListModule.Distinct(ListModule.Map(PairSelector.Instance, source)));
            }

            /// <summary>
            /// Stateless, so one shared instance serves every call.
            /// </summary>
            internal static readonly DistinctGroupsByKey SharedDistinctGroups = new DistinctGroupsByKey();
        }

        [Serializable]
        internal sealed class EdgeSourceKey : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal EdgeSourceKey() { }

            /// <summary>
            /// Projects an edge pair to its first element, the key a groupBy over (target, source)
            /// pairs would use.
            /// </summary>
            public override string Invoke(Tuple<string, string> tupledArg) {
                string item = tupledArg.Item1;
                return item;
            }

            internal static readonly EdgeSourceKey SharedFirstOfPair = new EdgeSourceKey();
        }

        /// <summary>
        /// Collect walks the targets in the outer loop, so the pairs come out grouped by target.
        /// For example, targets [A; B] and sources [X; Y] give [(A,X); (A,Y); (B,X); (B,Y)]. An
        /// empty target or source list yields an empty list.
        /// </summary>
        [Serializable]
        internal sealed class EdgeGroupPairs2 : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
        {
            [DebuggerNonUserCode]
            internal EdgeGroupPairs2() { }

            internal static readonly EdgeGroupPairs2 SharedEdgeGroupPairs = new EdgeGroupPairs2();

            /// <summary>Every target of the edge group paired with every source (target first), by reference.</summary>
            public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup edge) =>
                ListModule.Collect<EndpointItem, Tuple<string, string>>(
                    FSharpFunc<EndpointItem, FSharpList<Tuple<string, string>>>.FromConverter(t =>
                        ListModule.Map<EndpointItem, Tuple<string, string>>(
                            FSharpFunc<EndpointItem, Tuple<string, string>>.FromConverter(s => new Tuple<string, string>(t.Ref, s.Ref)),
                            edge.Sources)),
                    edge.Targets);
        }

        [Serializable]
        internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            [DebuggerNonUserCode]
            internal EdgeGroupFilter() { }

            /// <summary>
            /// Accepts only transfer edge groups that are not explicit resets. A transfer that is
            /// also an explicit reset is rejected, as is every non-transfer group.
            /// </summary>
            public override bool Invoke(IrEdgeGroup ed) {
                return (ed.IsTransfer && (!(ed.IsExplicitReset))) ? true : false;
            }

            internal static readonly EdgeGroupFilter SharedImplicitTransfer = new EdgeGroupFilter();
        }

        [Serializable]
        internal sealed class ExecutionTokenResolver : FSharpFunc<string, FSharpOption<int>>
        {
            /// <summary>
            /// Public mutable field read on every Invoke, so replacing it changes what later
            /// lookups see.
            /// </summary>
            public ScanState snapshot;

            [DebuggerNonUserCode]
            internal ExecutionTokenResolver(ScanState snapshot) {
                this.snapshot = snapshot;
            }

            /// <summary>
            /// Resolves a work id to its token spec id only when the work exists in the snapshot,
            /// its phase equals Finish, and the id is positive. For example, a finished work with
            /// token id 0 yields None, just like an unknown work. A null FSharpOption is F#'s None.
            /// </summary>
            public override FSharpOption<int> Invoke(string sid) {
                FSharpOption<WorkRuntimeState> k = MapModule.TryFind(sid, this.snapshot.works);
                if (k != null) {
                    FSharpOption<WorkRuntimeState> fSharpOption = k;
                    if (fSharpOption.Value.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer) && fSharpOption.Value.tokenSpecIdValue > 0) {
                        return FSharpOption<int>.Some(fSharpOption.Value.tokenSpecIdValue);
                    }
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class MapAddFolder : OptimizedClosures.FSharpFunc<FSharpMap<string, ScalarValue>, string, ScalarValue, FSharpMap<string, ScalarValue>>
        {
            [DebuggerNonUserCode]
            internal MapAddFolder() { }

            /// <summary>
            /// Folder with the (state, key, value) shape of MapModule.Fold. Map.Add replaces an
            /// existing key, so when folding one map into another, the folded map's values win on
            /// shared keys.
            /// </summary>
            public override FSharpMap<string, ScalarValue> Invoke(FSharpMap<string, ScalarValue> z, string k, ScalarValue v) {
                return z.Add(k, v);
            }

            internal static readonly MapAddFolder SharedMapAddFolder = new MapAddFolder();
        }

        [Serializable]
        internal sealed class CallerIdOf : FSharpFunc<MilsCall, string>
        {
            [DebuggerNonUserCode]
            internal CallerIdOf() { }

            /// <summary>
            /// Projects a call to the name of its caller, usable as a grouping key for calls by
            /// caller.
            /// </summary>
            public override string Invoke(MilsCall c) {
                return c.callerName;
            }

            internal static readonly CallerIdOf SharedCallerIdOf = new CallerIdOf();
        }

        [Serializable]
        internal sealed class CallHeightCalculator : FSharpFunc<string, int>
        {
            /// <summary>
            /// Captured state: the observe function, the call index and the memo and visiting
            /// collections are the same instances on every Invoke, so heights recorded during one
            /// call persist for the next.
            /// </summary>
            public FSharpFunc<MilsCall, string> observeOf;

            public FSharpMap<string, FSharpList<MilsCall>> callsByCaller;

            public Dictionary<string, int> heightMemo;

            public HashSet<string> visiting;

            [DebuggerNonUserCode]
            internal CallHeightCalculator(FSharpFunc<MilsCall, string> observeOf, FSharpMap<string, FSharpList<MilsCall>> callsByCaller, Dictionary<string, int> heightMemo, HashSet<string> visiting) {
                this.observeOf = observeOf;
                this.callsByCaller = callsByCaller;
                this.heightMemo = heightMemo;
                this.visiting = visiting;
            }

            /// <summary>
            /// Height computation lives in ComputeCallHeight; this object only fixes its first four
            /// arguments so it can be passed where a string-to-int function is expected.
            /// </summary>
            public override int Invoke(string wid) {
                return MilsEngine.ComputeCallHeight(this.observeOf, this.callsByCaller, this.heightMemo, this.visiting, wid);
            }
        }

        [Serializable]
        internal sealed class CallEdgeEndpoints : FSharpFunc<MilsCall, FSharpList<string>>
        {
            public FSharpFunc<MilsCall, string> observeOf;

            [DebuggerNonUserCode]
            internal CallEdgeEndpoints(FSharpFunc<MilsCall, string> observeOf) {
                this.observeOf = observeOf;
            }

            /// <summary>
            /// Returns a two-element list with the call's target first, then the name the observe
            /// function yields for the call.
            /// </summary>
            public override FSharpList<string> Invoke(MilsCall c) {
                return FSharpList<string>.Cons(c.targetName, FSharpList<string>.Cons(this.observeOf.Invoke(c), FSharpList<string>.Empty));
            }
        }

        [Serializable]
        internal sealed class HeightKeyOf : FSharpFunc<IrWork, Tuple<int, string, string>>
        {
            public Dictionary<string, int> heightMemo;

            [DebuggerNonUserCode]
            internal HeightKeyOf(Dictionary<string, int> heightMemo) {
                this.heightMemo = heightMemo;
            }

            /// <summary>
            /// Ascending sort key: lower height first, ties broken by Uid and then by Id. Works
            /// with heights 0 and 2 sort as (0, ...) before (2, ...).
            /// </summary>
            public override Tuple<int, string, string> Invoke(IrWork w) {
                return new Tuple<int, string, string>(this.heightMemo[w.Id], w.Uid, w.Id);
            }
        }

        [Serializable]
        internal sealed class WorkHeightOf : FSharpFunc<IrWork, int>
        {
            public Dictionary<string, int> heightMemo;

            [DebuggerNonUserCode]
            internal WorkHeightOf(Dictionary<string, int> heightMemo) {
                this.heightMemo = heightMemo;
            }

            /// <summary>
            /// Plain height lookup, suited to grouping or sorting works by height alone.
            /// </summary>
            public override int Invoke(IrWork w) {
                return this.heightMemo[w.Id];
            }
        }

        [Serializable]
        internal sealed class DescendingHeightKeyOf : FSharpFunc<IrWork, Tuple<int, string, string>>
        {
            public Dictionary<string, int> heightMemo;

            [DebuggerNonUserCode]
            internal DescendingHeightKeyOf(Dictionary<string, int> heightMemo) {
                this.heightMemo = heightMemo;
            }

            /// <summary>
            /// Negating the height reverses its order while Uid and Id still break ties ascending.
            /// Heights 2 and 5 become -2 and -5, so the height-5 work sorts first.
            /// </summary>
            public override Tuple<int, string, string> Invoke(IrWork w) {
                return new Tuple<int, string, string>(-this.heightMemo[w.Id], w.Uid, w.Id);
            }
        }

        [Serializable]
        internal sealed class HasCallsPredicate : FSharpFunc<IrWork, bool>
        {
            public FSharpMap<string, FSharpList<MilsCall>> callsByCaller;

            [DebuggerNonUserCode]
            internal HasCallsPredicate(FSharpMap<string, FSharpList<MilsCall>> callsByCaller) {
                this.callsByCaller = callsByCaller;
            }

            /// <summary>
            /// True as soon as the work's Id is a key in the index, even if the list stored under
            /// it is empty.
            /// </summary>
            public override bool Invoke(IrWork w) {
                return this.callsByCaller.ContainsKey(w.Id);
            }
        }

        [Serializable]
        internal sealed class ValueOfPair : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal ValueOfPair() { }

            /// <summary>
            /// Projects a pair to its second element.
            /// </summary>
            public override string Invoke(Tuple<string, string> tupledArg) {
                string item = tupledArg.Item2;
                return item;
            }

            internal static readonly ValueOfPair SharedValueOfPair = new ValueOfPair();
        }

        [Serializable]
        internal sealed class DistinctSourcesByKey : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
        {
            [DebuggerNonUserCode]
            internal DistinctSourcesByKey() { }

            /// <summary>
            /// Reduces a grouped (key, pairs) entry to the key and its distinct second elements in
            /// first-occurrence order. For example, ("A", [("A","X"); ("A","Y"); ("A","X")])
            /// becomes ("A", ["X"; "Y"]).
            /// </summary>
            public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg) {
                string key = tupledArg.Item1;
                FSharpList<Tuple<string, string>> source = tupledArg.Item2;
                return new Tuple<string, FSharpList<string>>(key, ListModule.Distinct(ListModule.Map(ValueOfPair.SharedValueOfPair, source)));
            }

            internal static readonly DistinctSourcesByKey SharedDistinctSources = new DistinctSourcesByKey();
        }

        [Serializable]
        internal sealed class KeyOfPair : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal KeyOfPair() { }

            /// <summary>
            /// Projects a pair to its first element, matching the key DistinctSourcesByKey expects
            /// each group to share.
            /// </summary>
            public override string Invoke(Tuple<string, string> tupledArg) {
                string item = tupledArg.Item1;
                return item;
            }

            internal static readonly KeyOfPair SharedKeyOfPair = new KeyOfPair();
        }

        [Serializable]
        internal sealed class InterlockGuardCheck : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>
        {
            public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur;

            [DebuggerNonUserCode]
            internal InterlockGuardCheck(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur) {
                this.guardCur = guardCur;
            }

            /// <summary>
            /// Applies the curried guard to the tuple's own work with true and the interlock
            /// expression wrapped in Some, so each (work, spec) pair is checked against its own
            /// work.
            /// </summary>
            public override bool Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg) {
                IrWork item = tupledArg.Item1;
                IrInterlockSpec item2 = tupledArg.Item2;
                return this.guardCur.Invoke(item).Invoke(true).Invoke(FSharpOption<string>.Some(item2.Expr));
            }
        }

        [Serializable]
        internal sealed class InterlockSpecGuard : FSharpFunc<IrInterlockSpec, bool>
        {
            public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur;

            /// <summary>
            /// Fixed work that every spec checked by this instance is evaluated against.
            /// </summary>
            public IrWork parent;

            [DebuggerNonUserCode]
            internal InterlockSpecGuard(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur, IrWork parent) {
                this.guardCur = guardCur;
                this.parent = parent;
            }

            /// <summary>
            /// Same guard call as InterlockGuardCheck, but the work is the captured parent rather
            /// than one carried with each spec.
            /// </summary>
            public override bool Invoke(IrInterlockSpec ilk) {
                return this.guardCur.Invoke(this.parent).Invoke(true).Invoke(FSharpOption<string>.Some(ilk.Expr));
            }
        }
  }
}
