/*
 * Holds the small function objects the runtime uses to build interlock and fault-tag data for
 * works. Curried string wrappers apply one string per call and wrap what remains in the next
 * stage. Selectors reduce channel bindings, tuples and call specs to strings or string pairs.
 * Predicates filter PlcVarSpec lists by owner work id, role or name suffix. Resolvers turn
 * interlock indices and fault tags into bool slot ids through baseRt.boolSlots or
 * ResolveRoleSlotPrimary, and report a missing slot as -1 or as None.
 */
using System;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Rt;
using Melronor.Codegen;
using static Melronor.Codegen.TypedPlcIr;

namespace Melronor.Runtime;

public static partial class DsRealControlRuntime {

  /// <summary>
  /// Curried two-string function: Invoke applies the first string to Inner and returns the
  /// resulting one-string function inside a BoundStringFunc, which receives the second string.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringPair : FSharpFunc<string, FSharpFunc<string, string>> {
    /// <summary>
    /// Hidden from debugger variable windows; the attribute has no effect on behaviour.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringPair(FSharpFunc<string, FSharpFunc<string, string>> clo1) { this.Inner = clo1; }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      // Only the first argument is applied here, so any work Inner does on a partial application
      // happens now, once per first string.
      var fc = Inner.Invoke(arg10);
      return new BoundStringFunc(fc);
    }
  }

  /// <summary>
  /// Final stage of the PartialStringTriple chain: passes its argument to Inner and returns Inner's
  /// result unchanged.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFunc : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringFunc(FSharpFunc<string, string> clo3) { this.Inner = clo3; }
    public override string Invoke(string arg30) {
      return Inner.Invoke(arg30);
    }
  }

  /// <summary>
  /// Second stage of PartialStringTriple: applies the second string and wraps the remaining
  /// one-string function in ForwardStringFunc.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringPairTail : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringPairTail(FSharpFunc<string, FSharpFunc<string, string>> clo2) { this.Inner = clo2; }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      var c3 = Inner.Invoke(arg20);
      return new ForwardStringFunc(c3);
    }
  }

  /// <summary>
  /// Three-string curried function. Each Invoke applies one string and returns the next stage, so
  /// f.Invoke(a).Invoke(b).Invoke(c) gives the same result as Inner applied to a, then b, then c.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringTriple : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringTriple(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) { this.Inner = clo1; }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      var fc = Inner.Invoke(arg10);
      return new PartialStringPairTail(fc);
    }
  }

  /// <summary>
  /// Final stage for PartialStringPairHead; forwards the last string to Inner without changing the
  /// result.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncSecond : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringFuncSecond(FSharpFunc<string, string> clo2) { this.Inner = clo2; }
    public override string Invoke(string arg20) {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Two-string curried function: applying the first string returns a ForwardStringFuncSecond
  /// wrapping the function that takes the second.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringPairHead : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringPairHead(FSharpFunc<string, FSharpFunc<string, string>> clo1) { this.Inner = clo1; }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      var c2 = Inner.Invoke(arg10);
      return new ForwardStringFuncSecond(c2);
    }
  }

  /// <summary>
  /// Final stage of the PartialStringTripleHead chain; a pure pass-through to Inner.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncThird : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringFuncThird(FSharpFunc<string, string> clo3) { this.Inner = clo3; }
    public override string Invoke(string arg30) {
      return Inner.Invoke(arg30);
    }
  }

  /// <summary>
  /// Middle stage of PartialStringTripleHead: applies the second string and hands the rest to
  /// ForwardStringFuncThird.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringPairLast : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringPairLast(FSharpFunc<string, FSharpFunc<string, string>> clo2) { this.Inner = clo2; }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      var c3 = Inner.Invoke(arg20);
      return new ForwardStringFuncThird(c3);
    }
  }

  /// <summary>
  /// Three-string curried function with the same call order as PartialStringTriple, built from
  /// PartialStringPairLast and ForwardStringFuncThird.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringTripleHead : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringTripleHead(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) { this.Inner = clo1; }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      var fc = Inner.Invoke(arg10);
      return new PartialStringPairLast(fc);
    }
  }

  /// <summary>
  /// Final stage of the PartialStringTripleMiddle chain; returns Inner's result for the third
  /// string.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringFuncFourth : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringFuncFourth(FSharpFunc<string, string> clo3) { this.Inner = clo3; }
    public override string Invoke(string arg30) {
      return Inner.Invoke(arg30);
    }
  }

  /// <summary>
  /// Applies the second string and wraps what remains in ForwardStringFuncFourth.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringPairMiddle : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringPairMiddle(FSharpFunc<string, FSharpFunc<string, string>> clo2) { this.Inner = clo2; }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      var c3 = Inner.Invoke(arg20);
      return new ForwardStringFuncFourth(c3);
    }
  }

  /// <summary>
  /// Three-string curried function; the chain is PartialStringPairMiddle, then
  /// ForwardStringFuncFourth.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringTripleMiddle : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringTripleMiddle(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) { this.Inner = clo1; }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      var fc = Inner.Invoke(arg10);
      return new PartialStringPairMiddle(fc);
    }
  }

  /// <summary>
  /// Keeps only the first two strings of the four-item tuple and drops the optional string and the
  /// resolved address. It has no state, so the single Instance is shared.
  /// </summary>
  [Serializable]
  internal sealed class TakeFirstTwoItems : FSharpFunc<Tuple<string, string, FSharpOption<string>, XgtFieldbus.XgtResolvedAddress>, Tuple<string, string>> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal TakeFirstTwoItems() { }
    public override Tuple<string, string> Invoke(Tuple<string, string, FSharpOption<string>, XgtFieldbus.XgtResolvedAddress> tupledArg) {
      return new Tuple<string, string>(tupledArg.Item1, tupledArg.Item2);
    }
    internal static readonly TakeFirstTwoItems Instance = new TakeFirstTwoItems();
  }

  /// <summary>
  /// Keeps input channels that have a valid-bit symbol and maps each one to (PlcSymbol,
  /// ValidBitSymbol). Outputs, and inputs without a valid bit, return null, which is F# None, so a
  /// choose-style caller drops them.
  /// </summary>
  [Serializable]
  internal sealed class InputChannelSymbolPair : FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, string>>> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal InputChannelSymbolPair() { }
    public override FSharpOption<Tuple<string, string>> Invoke(IoChannelBindingV2 ch) {
      // Compares the direction union with F# generic equality, which matches it structurally
      // against the IoDirInput case.
      if (ch.Direction.Equals(IoDirectionV2.IoDirInput, LanguagePrimitives.GenericEqualityComparer)) {
        var opt = ch.ValidBitSymbol;
        // An F# None option is null at runtime, so this null check is the test for Some.
        if (opt is not null) {
          var some = opt;
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(ch.PlcSymbol, some.Value));
        }
      }
      return null;
    }
    internal static readonly InputChannelSymbolPair Instance = new InputChannelSymbolPair();
  }

  /// <summary>
  /// Maps a symbol name to its bool slot index in the captured baseRt. A name missing from
  /// boolSlots yields None (null).
  /// </summary>
  [Serializable]
  internal sealed class SymbolIndexLookup : FSharpFunc<string, FSharpOption<int>> {
    public DsHilsClosedLoop.CompiledRtBundle baseRt;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SymbolIndexLookup(DsHilsClosedLoop.CompiledRtBundle baseRt) { this.baseRt = baseRt; }
    /// <summary>
    /// The map lookup is exact and case-sensitive, so names must match the keys in boolSlots
    /// character for character.
    /// </summary>
    public override FSharpOption<int> Invoke(string k) {
      return MapModule.TryFind<string, int>(k, baseRt.boolSlots);
    }
  }

  /// <summary>
  /// Reduces a (channel, optional string, address) triple to the channel's (LogicalPath,
  /// PlcSymbol). The second and third items are ignored.
  /// </summary>
  [Serializable]
  internal sealed class ChannelPathSymbolPair : FSharpFunc<Tuple<IoChannelBindingV2, FSharpOption<string>, XgtFieldbus.XgtResolvedAddress>, Tuple<string, string>> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal ChannelPathSymbolPair() { }
    public override Tuple<string, string> Invoke(Tuple<IoChannelBindingV2, FSharpOption<string>, XgtFieldbus.XgtResolvedAddress> tupledArg) {
      var ch = tupledArg.Item1;
      return new Tuple<string, string>(ch.LogicalPath, ch.PlcSymbol);
    }
    internal static readonly ChannelPathSymbolPair Instance = new ChannelPathSymbolPair();
  }

  /// <summary>
  /// Predicate true when a var has exactly the captured owner work id and role. Static
  /// string.Equals is ordinal and accepts nulls, so a null field matches a null capture.
  /// </summary>
  [Serializable]
  internal sealed class OwnerRoleMatcher : FSharpFunc<PlcVarSpec, bool> {
    public string OwnerWorkId;
    public string role;
    [System.Diagnostics.DebuggerNonUserCode]
    internal OwnerRoleMatcher(string wid, string role) { this.OwnerWorkId = wid; this.role = role; }
    public override bool Invoke(PlcVarSpec v) {
      return string.Equals(v.OwnerWorkId, OwnerWorkId) && string.Equals(v.Role, role);
    }
  }

  /// <summary>
  /// Same ordinal owner-and-role test as OwnerRoleMatcher, as a separate type.
  /// </summary>
  [Serializable]
  internal sealed class OwnerRoleFilter : FSharpFunc<PlcVarSpec, bool> {
    public string OwnerWorkId;
    public string role;
    [System.Diagnostics.DebuggerNonUserCode]
    internal OwnerRoleFilter(string wid, string role) { this.OwnerWorkId = wid; this.role = role; }
    public override bool Invoke(PlcVarSpec v) {
      return string.Equals(v.OwnerWorkId, OwnerWorkId) && string.Equals(v.Role, role);
    }
  }

  /// <summary>
  /// Role is fixed to "INTERLOCK_OK". The owner id is read from the captured work on every call, so
  /// it follows Work.Id at the time of the test.
  /// </summary>
  [Serializable]
  internal sealed class InterlockOkMatcher : FSharpFunc<PlcVarSpec, bool> {
    public IrWork Work;
    [System.Diagnostics.DebuggerNonUserCode]
    internal InterlockOkMatcher(IrWork w) { this.Work = w; }
    public override bool Invoke(PlcVarSpec v) {
      return string.Equals(v.OwnerWorkId, Work.Id) && string.Equals(v.Role, "INTERLOCK_OK");
    }
  }

  /// <summary>
  /// Ordinal suffix test, so a name ending "_ilk_ok" in another case does not match.
  /// </summary>
  [Serializable]
  internal sealed class IlkOkSuffixMatcher : FSharpFunc<PlcVarSpec, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal IlkOkSuffixMatcher() { }
    public override bool Invoke(PlcVarSpec v) {
      return v.Name.EndsWith("_ILK_OK", StringComparison.Ordinal);
    }
    internal static readonly IlkOkSuffixMatcher Instance = new IlkOkSuffixMatcher();
  }

  /// <summary>
  /// Ordinal suffix match against the captured suffix. An empty suffix matches every name.
  /// </summary>
  [Serializable]
  internal sealed class NameSuffixMatcher : FSharpFunc<PlcVarSpec, bool> {
    public string suffix;
    [System.Diagnostics.DebuggerNonUserCode]
    internal NameSuffixMatcher(string suffix) { this.suffix = suffix; }
    public override bool Invoke(PlcVarSpec v) {
      return v.Name.EndsWith(suffix, StringComparison.Ordinal);
    }
  }

  /// <summary>
  /// Two-argument function for an indexed map over (work, interlock) pairs. It returns (slot id,
  /// SourceExpr, ReasonOpt), where the slot comes from the var whose name ends with the
  /// index-specific OK suffix.
  /// </summary>
  [Serializable]
  internal sealed class InterlockIndexResolver : OptimizedClosures.FSharpFunc<int, Tuple<IrWork, IrInterlockSpec>, Tuple<int, string, FSharpOption<string>>> {
    public DsHilsClosedLoop.CompiledRtBundle baseRt;
    public FSharpList<PlcVarSpec> ilkVars;
    [System.Diagnostics.DebuggerNonUserCode]
    internal InterlockIndexResolver(DsHilsClosedLoop.CompiledRtBundle baseRt, FSharpList<PlcVarSpec> ilkVars) {
      this.baseRt = baseRt; this.ilkVars = ilkVars;
    }
    public override Tuple<int, string, FSharpOption<string>> Invoke(int idx, Tuple<IrWork, IrInterlockSpec> tupledArg) {
      var w = tupledArg.Item1; var il = tupledArg.Item2;
      // %d formats idx as a plain decimal, so idx 2 gives "_ILK_2_OK" and a var named
      // "W1_ILK_2_OK" would match.
      var okPath  = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<
        FSharpFunc<int, string>, Unit, string, string, int>("_ILK_%d_OK")).Invoke(idx);
      // TryFind returns the first matching var in ilkVars list order. Later vars with the same
      // suffix are never seen.
      var iresOpt = ListModule.TryFind(new NameSuffixMatcher(okPath), ilkVars);
      int iresId;
      switch (iresOpt) {
        // -1 means no var carries this index's suffix. Callers must treat a negative id as no
        // slot.
        case null: iresId = -1; break;
        default: {
          var fv = iresOpt;
          var vname = fv.Value;
          // A matching var whose name is absent from boolSlots also gives -1, so both kinds of
          // miss look the same to callers.
          var fi = MapModule.TryFind<string, int>(vname.Name, baseRt.boolSlots);
          iresId = fi is null ? -1 : fi.Value;
          break;
        }
      }
      // SourceExpr and ReasonOpt are passed through from the interlock spec unchanged.
      return new Tuple<int, string, FSharpOption<string>>(iresId, il.SourceExpr, il.ReasonOpt);
    }
  }

  /// <summary>
  /// Maps a fault tag to (tag, slot id) by resolving the role "FAULT_" + tag for the captured work.
  /// For example, tag "T1" resolves role "FAULT_T1". An unresolved tag returns None so a
  /// choose-style caller drops it.
  /// </summary>
  [Serializable]
  internal sealed class FaultTagResolver : FSharpFunc<string, FSharpOption<Tuple<string, int>>> {
    public LoweredPlcBundle bundle;
    public DsHilsClosedLoop.CompiledRtBundle baseRt;
    public IrWork Work;
    [System.Diagnostics.DebuggerNonUserCode]
    internal FaultTagResolver(LoweredPlcBundle bundle, DsHilsClosedLoop.CompiledRtBundle baseRt, IrWork w) {
      this.bundle = bundle; this.baseRt = baseRt; this.Work = w;
    }
    public override FSharpOption<Tuple<string, int>> Invoke(string tag) {
      // The role is formed by plain concatenation, so the tag's case and any spaces in it carry
      // into the role lookup.
      var ff = DsRealControlRuntime.ResolveRoleSlotPrimary(bundle, baseRt, Work.Id, "FAULT_" + tag);
      switch (ff) {
        case null: return null;
        default: {
          var fv  = ff;
          var fid = fv.Value;
          // The original tag is kept next to the id so callers can label the fault without
          // rebuilding the role string.
          return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(tag, fid));
        }
      }
    }
  }

  /// <summary>
  /// Final stage of PartialStringTransform; passes the second string to Inner.
  /// </summary>
  [Serializable]
  internal sealed class ForwardStringTransform : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringTransform(FSharpFunc<string, string> clo2) { this.Inner = clo2; }
    public override string Invoke(string arg20) {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Two-string curried function: the first string is applied now, and the second goes through
  /// ForwardStringTransform.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringTransform : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringTransform(FSharpFunc<string, FSharpFunc<string, string>> clo1) { this.Inner = clo1; }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      var fc = Inner.Invoke(arg10);
      return new ForwardStringTransform(fc);
    }
  }

  /// <summary>
  /// Projects a call spec to its TargetSystemName. It has no state, so the single Instance is
  /// reused.
  /// </summary>
  [Serializable]
  internal sealed class CallTargetNameSelector : FSharpFunc<IrCallSpec, string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal CallTargetNameSelector() { }
    public override string Invoke(IrCallSpec cb) { return cb.TargetSystemName; }
    internal static readonly CallTargetNameSelector Instance = new CallTargetNameSelector();
  }

  [Serializable]
  internal sealed partial class WorkWatchSlotsFactory : FSharpFunc<IrWork, WorkWatchSlots> {
    /// <summary>
    /// These three fields hold the control IR, lowered PLC bundle and compiled runtime bundle
    /// supplied at construction. They are kept for every IrWork this factory maps to a
    /// WorkWatchSlots.
    /// </summary>
    public ControlProjectIr CutIr;
    public LoweredPlcBundle bundle;
    public DsHilsClosedLoop.CompiledRtBundle baseRt;
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkWatchSlotsFactory(ControlProjectIr cutIr, LoweredPlcBundle bundle, DsHilsClosedLoop.CompiledRtBundle baseRt) {
      this.CutIr = cutIr; this.bundle = bundle; this.baseRt = baseRt;
    }
  }
}
