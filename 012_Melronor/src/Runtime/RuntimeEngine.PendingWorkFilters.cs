/*
 * Provides small function objects over IrWork, EndpointItem, id strings and token maps, each an
 * FSharpFunc subclass, so F# list, set and map functions can call them. Stateless ones expose one
 * shared static instance. Capturing ones keep a set, map, list, expected value or inner function
 * from construction and read it on every Invoke without changing it. Filters test pending state,
 * origin status, system kind, endpoint role or set and map membership, and selectors project ids,
 * refs or tuple parts. Choosers return None when a computed value is not positive, and a chain of
 * wrappers passes curried string arguments through to an inner function.
 */
namespace Melronor.Runtime;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class RuntimeEngine {
  /// <summary>
  /// Accepts a work only when three things hold: its SystemKind equals SystemKind.ActiveSystem, it
  /// is not origin work, and its initial phase is not finished. For example, an active, non-origin
  /// work with InitialFinished false passes, while the same work marked as origin fails.
  /// </summary>
  internal sealed class ActivePendingWorkFilter : FSharpFunc<Melronor.Ir.IrWork, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal ActivePendingWorkFilter() {
    }
    public override bool Invoke(Melronor.Ir.IrWork w) {
      SystemKind kind = w.SystemKind;
      SystemKind active = Melronor.Core.SystemKind.ActiveSystem;
      // The kind comparison uses F# generic structural equality rather than reference identity,
      // and it runs first, so origin and finished flags are read only for active-system works.
      if (kind.Equals(active, LanguagePrimitives.GenericEqualityComparer) && (!w.IsOriginWork)) {
        return !w.InitialFinished;
      } else {
        return false;
      }
    }
    /// <summary>
    /// The filter has no fields, so this single shared instance serves every caller.
    /// </summary>
    internal static readonly ActivePendingWorkFilter PendingWorkFilterInstance = new ActivePendingWorkFilter();
  }
  /// <summary>
  /// Works the same as the active filter but with no system kind test, so pending non-origin works
  /// of any kind pass.
  /// </summary>
  internal sealed class NonOriginPendingFilter : FSharpFunc<Melronor.Ir.IrWork, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal NonOriginPendingFilter() {
    }
    public override bool Invoke(Melronor.Ir.IrWork w) {
      if (w.IsOriginWork) {
        return false;
      } else {
        return !w.InitialFinished;
      }
    }
    internal static readonly NonOriginPendingFilter NonOriginFilterInstance = new NonOriginPendingFilter();
  }
  /// <summary>
  /// Matches a work whose Id equals the captured eid using ordinal string.Equals; a null eid
  /// matches only works whose Id is null.
  /// </summary>
  internal sealed class WorkIdMatcher : FSharpFunc<Melronor.Ir.IrWork, bool> {
    public string eid;
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdMatcher(string eid) {
      this.eid = eid;
    }
    public override bool Invoke(Melronor.Ir.IrWork w) {
      return string.Equals(w.Id, eid);
    }
  }
  internal sealed class FindWorkInPool : FSharpFunc<string, FSharpOption<Melronor.Ir.IrWork>> {
    public FSharpList<Melronor.Ir.IrWork> pool;
    [System.Diagnostics.DebuggerNonUserCode]
    internal FindWorkInPool(FSharpList<Melronor.Ir.IrWork> pool) {
      this.pool = pool;
    }
    /// <summary>
    /// Returns the first work in list order whose Id equals eid. When nothing matches or the pool
    /// is empty, it returns None, which is a null FSharpOption. If ids are duplicated, the earliest
    /// entry wins.
    /// </summary>
    public override FSharpOption<Melronor.Ir.IrWork> Invoke(string eid) {
      return ListModule.TryFind<Melronor.Ir.IrWork>(new WorkIdMatcher(eid), pool);
    }
  }
  /// <summary>
  /// Passes a work whose Id is absent from the captured set, so an empty set lets every work
  /// through.
  /// </summary>
  internal sealed class NotInCalledTargets : FSharpFunc<Melronor.Ir.IrWork, bool> {
    public FSharpSet<string> calledTargetIds;
    [System.Diagnostics.DebuggerNonUserCode]
    internal NotInCalledTargets(FSharpSet<string> calledTargetIds) {
      this.calledTargetIds = calledTargetIds;
    }
    public override bool Invoke(Melronor.Ir.IrWork w) {
      return !SetModule.Contains<string>(w.Id, calledTargetIds);
    }
  }
  /// <summary>
  /// Rejects finished works before comparing ids, so only a pending work with the given id can
  /// match.
  /// </summary>
  internal sealed class PendingWorkIdMatcher : FSharpFunc<Melronor.Ir.IrWork, bool> {
    public string eid;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PendingWorkIdMatcher(string eid) {
      this.eid = eid;
    }
    public override bool Invoke(Melronor.Ir.IrWork w) {
      if (w.InitialFinished) {
        return false;
      } else {
        return string.Equals(w.Id, eid);
      }
    }
  }
  internal sealed class FindDeclSortedWork : FSharpFunc<string, FSharpOption<Melronor.Ir.IrWork>> {
    public FSharpList<Melronor.Ir.IrWork> declSortedWorks;
    [System.Diagnostics.DebuggerNonUserCode]
    internal FindDeclSortedWork(FSharpList<Melronor.Ir.IrWork> declSortedWorks) {
      this.declSortedWorks = declSortedWorks;
    }
    /// <summary>
    /// Finished entries are skipped, so with a list such as [A finished, A pending] the lookup for
    /// A returns the second entry. It returns None only when no unfinished work carries the id.
    /// </summary>
    public override FSharpOption<Melronor.Ir.IrWork> Invoke(string eid) {
      return ListModule.TryFind<Melronor.Ir.IrWork>(new PendingWorkIdMatcher(eid), declSortedWorks);
    }
  }
  /// <summary>
  /// Runs the same membership test as NotInCalledTargets, keeping works whose Id is not in
  /// calledTargetIds.
  /// </summary>
  internal sealed class NotInCalledTargetSet : FSharpFunc<Melronor.Ir.IrWork, bool> {
    public FSharpSet<string> calledTargetIds;
    [System.Diagnostics.DebuggerNonUserCode]
    internal NotInCalledTargetSet(FSharpSet<string> calledTargetIds) {
      this.calledTargetIds = calledTargetIds;
    }
    public override bool Invoke(Melronor.Ir.IrWork w) {
      return !SetModule.Contains<string>(w.Id, calledTargetIds);
    }
  }
  /// <summary>
  /// Projects a work to its Id; the shared instance below is the only one needed.
  /// </summary>
  internal sealed class WorkIdSelector2 : FSharpFunc<Melronor.Ir.IrWork, string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdSelector2() {
    }
    public override string Invoke(Melronor.Ir.IrWork w) {
      return w.Id;
    }
    internal static readonly WorkIdSelector2 WorkIdSelectorInstance = new WorkIdSelector2();
  }
  internal sealed class EdgeSourceOnlyFilter : FSharpFunc<Melronor.Ir.IrWork, bool> {
    public FSharpSet<string> edgeTargets;
    public FSharpSet<string> edgeSourceSet;
    [System.Diagnostics.DebuggerNonUserCode]
    internal EdgeSourceOnlyFilter(FSharpSet<string> edgeTargets, FSharpSet<string> edgeSourceSet) {
      this.edgeTargets = edgeTargets;
      this.edgeSourceSet = edgeSourceSet;
    }
    /// <summary>
    /// A work passes only if its Id appears in edgeSourceSet and not in edgeTargets. With sources
    /// {a, b} and targets {b, c}, a passes, b fails because it is also a target, and c fails
    /// because it is not a source.
    /// </summary>
    public override bool Invoke(Melronor.Ir.IrWork w) {
      if (SetModule.Contains<string>(w.Id, edgeSourceSet)) {
        return !SetModule.Contains<string>(w.Id, edgeTargets);
      } else {
        return false;
      }
    }
  }
  /// <summary>
  /// Runs the same exclusion test on bare id strings instead of works: true when wid is not in
  /// calledTargetIds.
  /// </summary>
  internal sealed class NotCalledIdFilter : FSharpFunc<string, bool> {
    public FSharpSet<string> calledTargetIds;
    [System.Diagnostics.DebuggerNonUserCode]
    internal NotCalledIdFilter(FSharpSet<string> calledTargetIds) {
      this.calledTargetIds = calledTargetIds;
    }
    public override bool Invoke(string wid) {
      return !SetModule.Contains<string>(wid, calledTargetIds);
    }
  }
  /// <summary>
  /// Selects Id as a key; its behaviour matches WorkIdSelector2.
  /// </summary>
  internal sealed class WorkIdKeySelector : FSharpFunc<Melronor.Ir.IrWork, string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdKeySelector() {
    }
    public override string Invoke(Melronor.Ir.IrWork w) {
      return w.Id;
    }
    internal static readonly WorkIdKeySelector WorkIdKeySelectorInstance = new WorkIdKeySelector();
  }
  internal sealed class HasResolvedCallTargets : FSharpFunc<Melronor.Ir.IrWork, bool> {
    public Melronor.Ir.ControlProjectIr ir;
    [System.Diagnostics.DebuggerNonUserCode]
    internal HasResolvedCallTargets(Melronor.Ir.ControlProjectIr ir) {
      this.ir = ir;
    }
    public override bool Invoke(Melronor.Ir.IrWork w) {
      // Calls resolveCallTargets afresh on every invocation. An F# list is non-empty exactly when
      // TailOrNull is non-null, because the empty list node has a null tail. The result is
      // therefore true when at least one call target resolves.
      return !object.ReferenceEquals(Melronor.Codegen.CodegenEngine.resolveCallTargets(ir, w).TailOrNull, null);
    }
  }
  internal sealed class NotCalledTargetIdFilter : FSharpFunc<Melronor.Ir.IrWork, bool> {
    public FSharpSet<string> calledTargetIds;
    [System.Diagnostics.DebuggerNonUserCode]
    internal NotCalledTargetIdFilter(FSharpSet<string> calledTargetIds) {
      this.calledTargetIds = calledTargetIds;
    }
    public override bool Invoke(Melronor.Ir.IrWork w) {
      // Keeps works whose Id is absent from calledTargetIds, the same rule as the other
      // called-target filters.
      return !SetModule.Contains<string>(w.Id, calledTargetIds);
    }
  }
  internal sealed class RemoveUnmatchedTokens : OptimizedClosures.FSharpFunc<FSharpMap<string, Melronor.Ir.ScalarValue>, string, FSharpMap<string, Melronor.Ir.ScalarValue>> {
    public FSharpMap<string, Melronor.Ir.ScalarValue> rawMap;
    [System.Diagnostics.DebuggerNonUserCode]
    internal RemoveUnmatchedTokens(FSharpMap<string, Melronor.Ir.ScalarValue> rawMap) {
      this.rawMap = rawMap;
    }
    /// <summary>
    /// Takes two arguments, accumulator and field name, so a fold can call it without partial
    /// application. The test checks the bare field name f against rawMap, but removal targets the
    /// prefixed key "token." + f in the accumulator. For example, with rawMap holding "x", f = "x"
    /// leaves acc unchanged, while f = "y" drops "token.y". Removing an absent key leaves the map
    /// as it was.
    /// </summary>
    public override FSharpMap<string, Melronor.Ir.ScalarValue> Invoke(FSharpMap<string, Melronor.Ir.ScalarValue> acc, string f) {
      string str = string.Concat("token.", f);
      if (MapModule.ContainsKey<string, Melronor.Ir.ScalarValue>(f, rawMap)) {
        return acc;
      } else {
        return acc.Remove(str);
      }
    }
  }
  internal sealed class FlowExitSpecLookup : FSharpFunc<Melronor.Core.EndpointItem, FSharpOption<int>> {
    public FSharpMap<string, int> flowExitSpecs;
    [System.Diagnostics.DebuggerNonUserCode]
    internal FlowExitSpecLookup(FSharpMap<string, int> flowExitSpecs) {
      this.flowExitSpecs = flowExitSpecs;
    }
    public override FSharpOption<int> Invoke(Melronor.Core.EndpointItem t) {
      // Looks up the endpoint's Ref in flowExitSpecs and returns Some of the stored int, or None
      // when the Ref has no entry.
      return MapModule.TryFind<string, int>(t.Ref, flowExitSpecs);
    }
  }
  internal sealed class NonExitEndpointFilter : FSharpFunc<Melronor.Core.EndpointItem, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal NonExitEndpointFilter() {
    }
    /// <summary>
    /// Keeps every endpoint whose Role is not ExitRole, comparing roles with F# structural
    /// equality.
    /// </summary>
    public override bool Invoke(Melronor.Core.EndpointItem t) {
      EndpointRole role = t.Role;
      EndpointRole exitRole = Melronor.Core.EndpointRole.ExitRole;
      return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
    }
    internal static readonly NonExitEndpointFilter NonExitEndpointFilterInstance = new NonExitEndpointFilter();
  }
  internal sealed class SpecMatchFlagMapper : FSharpFunc<Tuple<int, int, int>, Tuple<int, int, int>> {
    public FSharpOption<int> expectedSpecOpt;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SpecMatchFlagMapper(FSharpOption<int> expectedSpecOpt) {
      this.expectedSpecOpt = expectedSpecOpt;
    }
    /// <summary>
    /// Turns (idx, tok, spec) into (flag, tok, idx), with flag 0 when spec equals the expected
    /// value and 1 otherwise. Because flag comes first, structural ordering of the results places
    /// matches before non-matches, then orders by lower tok and then lower idx. With an expected
    /// value of Some 3, (2, 5, 3) becomes (0, 5, 2) and (4, 1, 7) becomes (1, 1, 4).
    /// </summary>
    public override Tuple<int, int, int> Invoke(Tuple<int, int, int> tupledArg) {
      int idx = tupledArg.Item1;
      int tok = tupledArg.Item2;
      int spec = tupledArg.Item3;
      int flag;
      // A null option is None, and in that case every triple receives flag 1.
      if (!object.ReferenceEquals(expectedSpecOpt, null) && spec == expectedSpecOpt.Value) {
        flag = 0;
      } else {
        flag = 1;
      }
      return new Tuple<int, int, int>(flag, tok, idx);
    }
  }
  internal sealed class TokenSpecTripleSelector : FSharpFunc<Tuple<int, Melronor.Core.EndpointItem>, FSharpOption<Tuple<int, int, int>>> {
    public FSharpFunc<string, int> tokOf;
    public FSharpFunc<string, int> specOf;
    [System.Diagnostics.DebuggerNonUserCode]
    internal TokenSpecTripleSelector(FSharpFunc<string, int> tokOf, FSharpFunc<string, int> specOf) {
      this.tokOf = tokOf;
      this.specOf = specOf;
    }
    /// <summary>
    /// Calls tokOf on the endpoint Ref and yields Some (idx, tok, spec) only when tok is greater
    /// than zero. Zero or negative values give None, and specOf is not called at all for those
    /// items.
    /// </summary>
    public override FSharpOption<Tuple<int, int, int>> Invoke(Tuple<int, Melronor.Core.EndpointItem> tupledArg) {
      int idx = tupledArg.Item1;
      Melronor.Core.EndpointItem item = tupledArg.Item2;
      int tok = tokOf.Invoke(item.Ref);
      if (tok > 0) {
        return FSharpOption<Tuple<int, int, int>>.Some(new Tuple<int, int, int>(idx, tok, specOf.Invoke(item.Ref)));
      } else {
        return null;
      }
    }
  }
  internal sealed class IndexedEndpointPairer : OptimizedClosures.FSharpFunc<int, Melronor.Core.EndpointItem, Tuple<int, Melronor.Core.EndpointItem>> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal IndexedEndpointPairer() {
    }
    /// <summary>
    /// Pairs an index with its endpoint, index first, matching the argument order of an indexed
    /// map.
    /// </summary>
    public override Tuple<int, Melronor.Core.EndpointItem> Invoke(int idx, Melronor.Core.EndpointItem s) {
      return new Tuple<int, Melronor.Core.EndpointItem>(idx, s);
    }
    internal static readonly IndexedEndpointPairer IndexedEndpointPairerInstance = new IndexedEndpointPairer();
  }
  internal sealed class EndpointRefSelector2 : FSharpFunc<Melronor.Core.EndpointItem, string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal EndpointRefSelector2() {
    }
    /// <summary>
    /// Projects an endpoint to its Ref.
    /// </summary>
    public override string Invoke(Melronor.Core.EndpointItem s) {
      return s.Ref;
    }
    internal static readonly EndpointRefSelector2 EndpointRefSelectorInstance = new EndpointRefSelector2();
  }
  internal sealed class NonDropEndpointFilter : FSharpFunc<Melronor.Core.EndpointItem, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal NonDropEndpointFilter() {
    }
    /// <summary>
    /// Keeps every endpoint whose Role is not DropRole.
    /// </summary>
    public override bool Invoke(Melronor.Core.EndpointItem s) {
      EndpointRole role = s.Role;
      EndpointRole dropRole = Melronor.Core.EndpointRole.DropRole;
      return !role.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer);
    }
    internal static readonly NonDropEndpointFilter NonDropEndpointFilterInstance = new NonDropEndpointFilter();
  }
  internal sealed class EndpointRefKeySelector : FSharpFunc<Melronor.Core.EndpointItem, string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal EndpointRefKeySelector() {
    }
    /// <summary>
    /// Selects Ref as a key; it behaves the same as EndpointRefSelector2.
    /// </summary>
    public override string Invoke(Melronor.Core.EndpointItem s) {
      return s.Ref;
    }
    internal static readonly EndpointRefKeySelector EndpointRefKeySelectorInstance = new EndpointRefKeySelector();
  }
  internal sealed class EndpointFromIndexedPair : FSharpFunc<Tuple<int, Melronor.Core.EndpointItem>, Melronor.Core.EndpointItem> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal EndpointFromIndexedPair() {
    }
    public override Melronor.Core.EndpointItem Invoke(Tuple<int, Melronor.Core.EndpointItem> tupledArg) {
      // Drops the index from an (index, endpoint) pair and returns the endpoint.
      return tupledArg.Item2;
    }
    internal static readonly EndpointFromIndexedPair EndpointFromIndexedPairInstance = new EndpointFromIndexedPair();
  }
  internal sealed class NotRepresentativeIndexFilter : FSharpFunc<Tuple<int, Melronor.Core.EndpointItem>, bool> {
    public int repIdx;
    [System.Diagnostics.DebuggerNonUserCode]
    internal NotRepresentativeIndexFilter(int repIdx) {
      this.repIdx = repIdx;
    }
    /// <summary>
    /// Passes every pair except those whose index equals repIdx, so exactly the entries at that
    /// position are removed.
    /// </summary>
    public override bool Invoke(Tuple<int, Melronor.Core.EndpointItem> tupledArg) {
      int idx = tupledArg.Item1;
      return idx != repIdx;
    }
  }
  internal sealed class IndexedEndpointPairFactory : OptimizedClosures.FSharpFunc<int, Melronor.Core.EndpointItem, Tuple<int, Melronor.Core.EndpointItem>> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal IndexedEndpointPairFactory() {
    }
    /// <summary>
    /// Builds the same (index, endpoint) pair as IndexedEndpointPairer.
    /// </summary>
    public override Tuple<int, Melronor.Core.EndpointItem> Invoke(int idx, Melronor.Core.EndpointItem s) {
      return new Tuple<int, Melronor.Core.EndpointItem>(idx, s);
    }
    internal static readonly IndexedEndpointPairFactory IndexedEndpointPairFactoryInstance = new IndexedEndpointPairFactory();
  }
  internal sealed class ExistingWorkEndpointFilter : FSharpFunc<Melronor.Core.EndpointItem, bool> {
    public FSharpMap<string, Melronor.Ir.IrWork> worksById;
    [System.Diagnostics.DebuggerNonUserCode]
    internal ExistingWorkEndpointFilter(FSharpMap<string, Melronor.Ir.IrWork> worksById) {
      this.worksById = worksById;
    }
    /// <summary>
    /// Rejects exit endpoints without any map lookup. Any other endpoint passes only when its Ref
    /// is a key in worksById.
    /// </summary>
    public override bool Invoke(Melronor.Core.EndpointItem t) {
      EndpointRole role = t.Role;
      EndpointRole exitRole = Melronor.Core.EndpointRole.ExitRole;
      if (!role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer)) {
        return MapModule.ContainsKey<string, Melronor.Ir.IrWork>(t.Ref, worksById);
      } else {
        return false;
      }
    }
  }
  internal sealed class SourceTokenRootSelector : FSharpFunc<Melronor.Core.EndpointItem, FSharpOption<Tuple<string, int>>> {
    public FSharpFunc<string, int> tokenRootOf;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SourceTokenRootSelector(FSharpFunc<string, int> tokenRootOf) {
      this.tokenRootOf = tokenRootOf;
    }
    /// <summary>
    /// Calls tokenRootOf on the endpoint Ref and keeps (Ref, root) only for a positive root; a root
    /// of zero or below gives None.
    /// </summary>
    public override FSharpOption<Tuple<string, int>> Invoke(Melronor.Core.EndpointItem s) {
      int root = tokenRootOf.Invoke(s.Ref);
      if (root > 0) {
        return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(s.Ref, root));
      } else {
        return null;
      }
    }
  }
  internal sealed class TokenRootPairSelector : FSharpFunc<Tuple<string, int>, int> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal TokenRootPairSelector() {
    }
    /// <summary>
    /// Returns the root value from a (ref, root) pair.
    /// </summary>
    public override int Invoke(Tuple<string, int> tupledArg) {
      return tupledArg.Item2;
    }
    internal static readonly TokenRootPairSelector TokenRootValueSelectorInstance = new TokenRootPairSelector();
  }
  internal sealed class OwnedScalarFieldFilter : FSharpFunc<Tuple<string, int>, bool> {
    public FSharpFunc<string, FSharpSet<string>> ownOf;
    public Melronor.Ir.IrScalarField ScalarField;
    [System.Diagnostics.DebuggerNonUserCode]
    internal OwnedScalarFieldFilter(FSharpFunc<string, FSharpSet<string>> ownOf, Melronor.Ir.IrScalarField scalarField) {
      this.ownOf = ownOf;
      this.ScalarField = scalarField;
    }
    /// <summary>
    /// Calls ownOf for the pair's work ref on every invocation and passes the pair when the
    /// returned set contains the captured field's Name.
    /// </summary>
    public override bool Invoke(Tuple<string, int> tupledArg) {
      string workRef = tupledArg.Item1;
      return ownOf.Invoke(workRef).Contains(ScalarField.Name);
    }
  }
  internal sealed class TokenRootIndexSelector : FSharpFunc<Tuple<string, int>, int> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal TokenRootIndexSelector() {
    }
    public override int Invoke(Tuple<string, int> tupledArg) {
      // Returns the int half of a (ref, root) pair, the same as TokenRootPairSelector.
      return tupledArg.Item2;
    }
    internal static readonly TokenRootIndexSelector TokenRootIndexSelectorInstance = new TokenRootIndexSelector();
  }
  internal sealed class MissingTokenFieldFilter : FSharpFunc<Tuple<string, int>, bool> {
    public FSharpFunc<string, FSharpMap<string, Melronor.Ir.ScalarValue>> tfOf;
    public string key;
    [System.Diagnostics.DebuggerNonUserCode]
    internal MissingTokenFieldFilter(FSharpFunc<string, FSharpMap<string, Melronor.Ir.ScalarValue>> tfOf, string key) {
      this.tfOf = tfOf;
      this.key = key;
    }
    public override bool Invoke(Tuple<string, int> tupledArg) {
      string workRef = tupledArg.Item1;
      // Passes the pair when the map returned by tfOf for its work ref has no entry under the
      // captured key.
      return !MapModule.ContainsKey<string, Melronor.Ir.ScalarValue>(key, tfOf.Invoke(workRef));
    }
  }
  internal sealed class IndexToStringClosure : FSharpFunc<int, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal IndexToStringClosure(FSharpFunc<int, string> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Forwards the final int argument to the captured function unchanged.
    /// </summary>
    public override string Invoke(int index) {
      return Inner.Invoke(index);
    }
  }
  internal sealed class StringIndexToStringClosure : FSharpFunc<string, FSharpFunc<int, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringIndexToStringClosure(FSharpFunc<string, FSharpFunc<int, string>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Applies the captured function to one string and wraps the resulting int-to-string function.
    /// The final call therefore still passes through a wrapper.
    /// </summary>
    public override FSharpFunc<int, string> Invoke(string text) {
      FSharpFunc<int, string> next = Inner.Invoke(text);
      return new IndexToStringClosure(next);
    }
  }
  internal sealed class TwoStringClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal TwoStringClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Consumes one string and wraps the remaining string-then-int function in
    /// StringIndexToStringClosure.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string text) {
      FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(text);
      return new StringIndexToStringClosure(next);
    }
  }
  internal sealed class ThreeStringClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal ThreeStringClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Peels one string argument and hands the rest to TwoStringClosure. For example, wrapping f,
    /// calling Invoke("a"), then "b", then "c", then 5 yields f("a")("b")("c")(5).
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string text) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> next = Inner.Invoke(text);
      return new TwoStringClosure(next);
    }
  }
  internal sealed partial class FourStringClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> {
    /// <summary>
    /// Holds the outermost curried function, which takes four strings and then an int. Each string
    /// applied strips one level, in the same way the three-, two- and one-string wrappers above do.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> Body;
    [System.Diagnostics.DebuggerNonUserCode]
    internal FourStringClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> body) {
      this.Body = body;
    }
  }
}
