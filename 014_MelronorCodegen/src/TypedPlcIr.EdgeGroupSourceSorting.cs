/*
 * Holds function objects for building code from the typed PLC IR. One group filters and sorts the
 * source endpoints of edge groups. It also tests endpoints and transfer edge groups against works,
 * looked up by id. The other group wraps curried functions of strings and ints so they take one
 * argument at a time. EdgeGroupSourceSorter2 drives the main path: it filters an edge group's
 * sources with EndpointNotOriginFilter2, then sorts the survivors by Ref using
 * EndpointRefSelector5. The same wTokenRoot dictionary and byWorkId map are passed, unchanged,
 * from the sorter into each filter it creates.
 */
namespace Melronor.Codegen;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

public static partial class TypedPlcIr {
  internal sealed partial class ComposeStringPairLeft : FSharpFunc<string, FSharpFunc<string, string>> {
    /// <summary>
    /// Keeps the given two-argument string function; the debugger attribute makes stepping skip
    /// this constructor.
    /// </summary>
    [DebuggerNonUserCode]
    internal ComposeStringPairLeft(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    /// <summary>
    /// Applies the kept function to the first string and wraps the resulting one-argument function
    /// in StringTransformPassThrough, which receives the second string later.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string first) {
      FSharpFunc<string, string> applied = Inner.Invoke(first);
      return new StringTransformPassThrough(applied);
    }
  }

  /// <summary>
  /// Takes the second string of a curried pair and passes it straight to the function that
  /// ComposeStringPairRight already applied to the first string.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFunc : FSharpFunc<string, string> {
    /// <summary>
    /// Hidden from debugger variable views so the wrapper chain does not clutter inspection.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal ForwardStringFunc(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    /// <summary>
    /// Returns exactly what the inner function returns; the wrapper adds no checks or conversion.
    /// </summary>
    public override string Invoke(string second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Wraps a curried two-string function; Invoke(a).Invoke(b) gives the same string as calling the
  /// inner function with a and then b.
  /// </summary>
  [Serializable]
  internal sealed class ComposeStringPairRight : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ComposeStringPairRight(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    /// <summary>
    /// The inner function runs as soon as the first string arrives, so any work it does for that
    /// argument happens before the second string is supplied.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string first) {
      FSharpFunc<string, string> applied = Inner.Invoke(first);
      return new ForwardStringFunc(applied);
    }
  }

  /// <summary>
  /// Second-step forwarder paired with ComposeStringPairOuter; it behaves the same as
  /// ForwardStringFunc.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncAlt : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal ForwardStringFuncAlt(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Same one-argument-at-a-time wrapping as ComposeStringPairRight, but the second step is a
  /// ForwardStringFuncAlt.
  /// </summary>
  [Serializable]
  internal sealed class ComposeStringPairOuter : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ComposeStringPairOuter(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string first) {
      FSharpFunc<string, string> applied = Inner.Invoke(first);
      return new ForwardStringFuncAlt(applied);
    }
  }

  /// <summary>
  /// Key selector for sorting endpoints: maps an endpoint to its Ref string.
  /// </summary>
  [Serializable]
  internal sealed class EndpointRefSelector5 : FSharpFunc<EndpointItem, string> {
    [DebuggerNonUserCode]
    internal EndpointRefSelector5() {
    }

    public override string Invoke(EndpointItem s) {
      return s.Ref;
    }

    /// <summary>
    /// Holds no state, so one shared instance serves every sort.
    /// </summary>
    internal static readonly EndpointRefSelector5 Instance = new EndpointRefSelector5();
  }

  /// <summary>
  /// Keeps an endpoint only when its role is not DropRole, its Ref is a key of wTokenRoot, and the
  /// work with that id is not an origin work.
  /// </summary>
  [Serializable]
  internal sealed class EndpointNotOriginFilter2 : FSharpFunc<EndpointItem, bool> {
    /// <summary>
    /// Only the keys are read here; the values are never used by this filter.
    /// </summary>
    public Dictionary<string, string> wTokenRoot;
    /// <summary>
    /// Looks up works by id; any Ref that passes the wTokenRoot check must also be a key here.
    /// </summary>
    public FSharpMap<string, IrWork> byWorkId;

    [DebuggerNonUserCode]
    internal EndpointNotOriginFilter2(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> byWorkId) {
      this.wTokenRoot = wTokenRoot;
      this.byWorkId = byWorkId;
    }

    /// <summary>
    /// Example: with refs w1 (normal work), w2 (origin work) and w3 (not in wTokenRoot), only w1
    /// passes; any endpoint with DropRole fails, whatever its ref.
    /// </summary>
    public override bool Invoke(EndpointItem s) {
      EndpointRole role = s.Role;
      // The && stops evaluation early, so the map lookup below runs only for non-drop endpoints
      // whose ref is in wTokenRoot.
      if (!role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer) && wTokenRoot.ContainsKey(s.Ref)) {
        // The FSharpMap indexer throws KeyNotFoundException when the key is absent, so wTokenRoot
        // keys and byWorkId keys must agree for refs that reach this line.
        return !byWorkId[s.Ref].IsOriginWork;
      }
      return false;
    }
  }

  /// <summary>
  /// Maps an edge group to an option: Some with the group and its filtered, sorted sources, or None
  /// when no source survives. Callers can drop the None results, for example with List.choose.
  /// </summary>
  [Serializable]
  internal sealed class EdgeGroupSourceSorter2 : FSharpFunc<IrEdgeGroup, FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>> {
    public Dictionary<string, string> wTokenRoot;
    public FSharpMap<string, IrWork> byWorkId;

    [DebuggerNonUserCode]
    internal EdgeGroupSourceSorter2(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> byWorkId) {
      this.wTokenRoot = wTokenRoot;
      this.byWorkId = byWorkId;
    }

    /// <summary>
    /// Example: sources with refs ["w5", "w2", "w9"], where w9 is an origin work, give Some(ed,
    /// [w2, w5]).
    /// </summary>
    public override FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>> Invoke(IrEdgeGroup ed) {
      // Filtering runs before sorting, so only the kept endpoints are compared. F# List.sortBy is
      // stable and uses ordinal order on strings, so endpoints with the same Ref keep their
      // original order.
      FSharpList<EndpointItem> sources = ListModule.SortBy<EndpointItem, string>(EndpointRefSelector5.Instance, ListModule.Filter<EndpointItem>(new EndpointNotOriginFilter2(wTokenRoot, byWorkId), ed.Sources));
      // An empty Sources list, or one where every endpoint is filtered out, ends up here and
      // returns None.
      if (sources.IsEmpty) {
        return FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>.None;
      }
      return FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>.Some(new Tuple<IrEdgeGroup, FSharpList<EndpointItem>>(ed, sources));
    }
  }

  /// <summary>
  /// True for an endpoint whose Ref equals the id of the captured work.
  /// </summary>
  [Serializable]
  internal sealed class EndpointWorkIdMatcher2 : FSharpFunc<EndpointItem, bool> {
    public IrWork Work;

    [DebuggerNonUserCode]
    internal EndpointWorkIdMatcher2(IrWork work) {
      this.Work = work;
    }

    /// <summary>
    /// string.Equals compares ordinally and returns true when both values are null.
    /// </summary>
    public override bool Invoke(EndpointItem t) {
      return string.Equals(t.Ref, Work.Id);
    }
  }

  /// <summary>
  /// Selects transfer edge groups in which the captured work appears among the targets.
  /// </summary>
  [Serializable]
  internal sealed class EdgeGroupTransferMatcher : FSharpFunc<IrEdgeGroup, bool> {
    public IrWork Work;

    [DebuggerNonUserCode]
    internal EdgeGroupTransferMatcher(IrWork work) {
      this.Work = work;
    }

    /// <summary>
    /// Returns false for an edge group with no targets, because Exists finds nothing in an empty
    /// list.
    /// </summary>
    public override bool Invoke(IrEdgeGroup ed) {
      // Non-transfer groups return false at once, so their targets are never scanned.
      if (ed.IsTransfer) {
        return ListModule.Exists<EndpointItem>(new EndpointWorkIdMatcher2(Work), ed.Targets);
      }
      return false;
    }
  }

  /// <summary>
  /// Last step of the StringIntComposerLeft chain: passes the int to the already-applied function.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringForwarder5 : FSharpFunc<int, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;

    [DebuggerNonUserCode]
    internal IntToStringForwarder5(FSharpFunc<int, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(int second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Splits a string-then-int function into steps: Invoke(s) applies the inner function to s and
  /// returns a wrapper that is waiting for the int.
  /// </summary>
  [Serializable]
  internal sealed class StringIntComposerLeft : FSharpFunc<string, FSharpFunc<int, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;

    [DebuggerNonUserCode]
    internal StringIntComposerLeft(FSharpFunc<string, FSharpFunc<int, string>> inner) {
      this.Inner = inner;
    }

    /// <summary>
    /// Example: Invoke("x").Invoke(3) returns the same value as Inner.Invoke("x").Invoke(3).
    /// </summary>
    public override FSharpFunc<int, string> Invoke(string first) {
      FSharpFunc<int, string> applied = Inner.Invoke(first);
      return new IntToStringForwarder5(applied);
    }
  }

  /// <summary>
  /// Int step for StringIntComposerRight; it forwards the int unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringForwarderAlt : FSharpFunc<int, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;

    [DebuggerNonUserCode]
    internal IntToStringForwarderAlt(FSharpFunc<int, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(int second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Same string-then-int splitting as StringIntComposerLeft, but the second step is an
  /// IntToStringForwarderAlt.
  /// </summary>
  [Serializable]
  internal sealed class StringIntComposerRight : FSharpFunc<string, FSharpFunc<int, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;

    [DebuggerNonUserCode]
    internal StringIntComposerRight(FSharpFunc<string, FSharpFunc<int, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(string first) {
      FSharpFunc<int, string> applied = Inner.Invoke(first);
      return new IntToStringForwarderAlt(applied);
    }
  }

  /// <summary>
  /// Int step for StringIntComposerOuter; it forwards the int unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringForwarderBeta : FSharpFunc<int, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;

    [DebuggerNonUserCode]
    internal IntToStringForwarderBeta(FSharpFunc<int, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(int second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Same string-then-int splitting again, with IntToStringForwarderBeta as the second step.
  /// </summary>
  [Serializable]
  internal sealed class StringIntComposerOuter : FSharpFunc<string, FSharpFunc<int, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;

    [DebuggerNonUserCode]
    internal StringIntComposerOuter(FSharpFunc<string, FSharpFunc<int, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(string first) {
      FSharpFunc<int, string> applied = Inner.Invoke(first);
      return new IntToStringForwarderBeta(applied);
    }
  }

  /// <summary>
  /// Keeps an endpoint only when its role is not ExitRole and its Ref names a known work in
  /// byWorkId.
  /// </summary>
  [Serializable]
  internal sealed class EndpointNotExitFilter : FSharpFunc<EndpointItem, bool> {
    public FSharpMap<string, IrWork> byWorkId;

    [DebuggerNonUserCode]
    internal EndpointNotExitFilter(FSharpMap<string, IrWork> byWorkId) {
      this.byWorkId = byWorkId;
    }

    /// <summary>
    /// A ref missing from byWorkId returns false through ContainsKey instead of throwing, unlike
    /// the indexer lookup in EndpointNotOriginFilter2.
    /// </summary>
    public override bool Invoke(EndpointItem t) {
      EndpointRole role = t.Role;
      // Role equality uses F# generic equality, so union cases are compared by structure.
      if (!role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer)) {
        return byWorkId.ContainsKey(t.Ref);
      }
      return false;
    }
  }

  /// <summary>
  /// Keeps endpoints whose Ref is in the given set of work ids.
  /// </summary>
  [Serializable]
  internal sealed class EndpointStaticFlowFilter : FSharpFunc<EndpointItem, bool> {
    public FSharpSet<string> staticTokenFlowWorkIds;

    [DebuggerNonUserCode]
    internal EndpointStaticFlowFilter(FSharpSet<string> staticTokenFlowWorkIds) {
      this.staticTokenFlowWorkIds = staticTokenFlowWorkIds;
    }

    /// <summary>
    /// Set membership here is based on F# ordinal string comparison.
    /// </summary>
    public override bool Invoke(EndpointItem s) {
      return SetModule.Contains<string>(s.Ref, staticTokenFlowWorkIds);
    }
  }

  /// <summary>
  /// Second step for ComposeStringPairThird; it passes the string through to the applied function.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncThird : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal ForwardStringFuncThird(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Two-string wrapper whose second step is ForwardStringFuncThird. Each Invoke creates a new
  /// wrapper object and leaves the inner function unchanged.
  /// </summary>
  [Serializable]
  internal sealed class ComposeStringPairThird : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ComposeStringPairThird(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string first) {
      FSharpFunc<string, string> applied = Inner.Invoke(first);
      return new ForwardStringFuncThird(applied);
    }
  }

  /// <summary>
  /// Second step for ComposeStringPairFourth; it passes the string through.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncFourth : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal ForwardStringFuncFourth(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Two-string wrapper whose second step is ForwardStringFuncFourth.
  /// </summary>
  [Serializable]
  internal sealed class ComposeStringPairFourth : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ComposeStringPairFourth(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string first) {
      FSharpFunc<string, string> applied = Inner.Invoke(first);
      return new ForwardStringFuncFourth(applied);
    }
  }

  /// <summary>
  /// Second step for ComposeStringPairFifth; it passes the string through.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncFifth : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal ForwardStringFuncFifth(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Two-string wrapper whose second step is ForwardStringFuncFifth.
  /// </summary>
  [Serializable]
  internal sealed class ComposeStringPairFifth : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ComposeStringPairFifth(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string first) {
      FSharpFunc<string, string> applied = Inner.Invoke(first);
      return new ForwardStringFuncFifth(applied);
    }
  }

  /// <summary>
  /// Second step for ComposeStringPairSixth; it passes the string through.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncSixth : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal ForwardStringFuncSixth(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Two-string wrapper whose second step is ForwardStringFuncSixth.
  /// </summary>
  [Serializable]
  internal sealed class ComposeStringPairSixth : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ComposeStringPairSixth(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string first) {
      FSharpFunc<string, string> applied = Inner.Invoke(first);
      return new ForwardStringFuncSixth(applied);
    }
  }

  /// <summary>
  /// Second step for ComposeStringPairSeventh; it passes the string through.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncSeventh : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal ForwardStringFuncSeventh(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string second) {
      return Inner.Invoke(second);
    }
  }

  /// <summary>
  /// Two-string wrapper whose second step is ForwardStringFuncSeventh.
  /// </summary>
  [Serializable]
  internal sealed class ComposeStringPairSeventh : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ComposeStringPairSeventh(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string first) {
      FSharpFunc<string, string> applied = Inner.Invoke(first);
      return new ForwardStringFuncSeventh(applied);
    }
  }

  /// <summary>
  /// Final step of the three-int-then-string chain: receives the string and returns the inner
  /// function's result.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncEighth : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal ForwardStringFuncEighth(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string fifth) {
      return Inner.Invoke(fifth);
    }
  }

  /// <summary>
  /// Third step of the chain: applies the third int and returns ForwardStringFuncEighth, which
  /// waits for the string.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringPartial : FSharpFunc<int, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal IntToStringPartial(FSharpFunc<int, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(int fourth) {
      FSharpFunc<string, string> applied = Inner.Invoke(fourth);
      return new ForwardStringFuncEighth(applied);
    }
  }

  /// <summary>
  /// Second step of the chain: applies the second int and returns IntToStringPartial.
  /// </summary>
  [Serializable]
  internal sealed class IntIntToStringComposer : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

    [DebuggerNonUserCode]
    internal IntIntToStringComposer(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner) {
      this.Inner = inner;
    }

    /// <summary>
    /// Each step builds a new wrapper, so partial results can be reused with different later
    /// arguments without affecting each other.
    /// </summary>
    public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int third) {
      FSharpFunc<int, FSharpFunc<string, string>> applied = Inner.Invoke(third);
      return new IntToStringPartial(applied);
    }
  }

  /// <summary>
  /// Entry point of a curried function that takes three ints and then a string.
  /// Invoke(1).Invoke(2).Invoke(3).Invoke("s") returns the same value as the inner function given
  /// those four arguments in that order.
  /// </summary>
  [Serializable]
  internal sealed class IntIntIntToStringComposer : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

    [DebuggerNonUserCode]
    internal IntIntIntToStringComposer(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> inner) {
      this.Inner = inner;
    }

    /// <summary>
    /// Applying the first int here fixes it for every later step that grows from this result.
    /// </summary>
    public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(int second) {
      FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> applied = Inner.Invoke(second);
      return new IntIntToStringComposer(applied);
    }
  }
}
