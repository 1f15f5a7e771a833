/*
 * Builds guard expressions and PLC scan logic for works that share peers, mutexes and
 * capacity-limited call zones, as small F# function objects that the rest of TypedPlcIr passes to
 * list and map operations. ReservedPeerGuardBuilder and ZoneCallOccupancyBuilder both rest on
 * BuildPeerGoingOrReservedExpr over the same going-snapshot and reservation tables, so a peer
 * counts as busy by one rule in both. ZoneCallOccupancyBuilder also writes as it runs: it adds a
 * DINT counter variable and its rungs to the caller's vars and rungs lists. The remaining classes
 * are filters and selectors over works, mutexes and interlocks, plus wrappers that forward one
 * argument of a curried string or int function each, one level per class.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
  [Serializable]
  internal sealed class IntToStringAdapter3 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> InnerFunction;

    [DebuggerNonUserCode]
    internal IntToStringAdapter3(FSharpFunc<int, string> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(int value)
    {
      return this.InnerFunction.Invoke(value);
    }
  }

  /// <summary>
  /// Applying the string argument yields an IntToStringAdapter3 around the partial result, so the
  /// int is still forwarded one step later.
  /// </summary>
  [Serializable]
  internal sealed class StringToIntToStringAdapter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToIntToStringAdapter(FSharpFunc<string, FSharpFunc<int, string>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<int, string> Invoke(string value)
    {
      FSharpFunc<int, string> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.IntToStringAdapter3(inner);
    }
  }

  /// <summary>
  /// Forwards the last string argument of a curried two-string function unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringAdapter2 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringAdapter2(FSharpFunc<string, string> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value)
    {
      return this.InnerFunction.Invoke(value);
    }
  }

  /// <summary>
  /// Applying the first string wraps the returned partial function in StringToStringAdapter2, which
  /// then takes the second string.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringFuncAdapter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringFuncAdapter(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.StringToStringAdapter2(inner);
    }
  }

  /// <summary>
  /// Same forwarding as StringToStringAdapter2, paired with StringToStringFuncAdapterB.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringAdapterB : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringAdapterB(FSharpFunc<string, string> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value)
    {
      return this.InnerFunction.Invoke(value);
    }
  }

  /// <summary>
  /// First level of a two-string curried function; the partial result goes into
  /// StringToStringAdapterB.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringFuncAdapterB : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringFuncAdapterB(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.StringToStringAdapterB(inner);
    }
  }

  /// <summary>
  /// Forwards the final string to the wrapped function, paired with StringToStringFuncAdapterC.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringAdapterC : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringAdapterC(FSharpFunc<string, string> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value)
    {
      return this.InnerFunction.Invoke(value);
    }
  }

  /// <summary>
  /// Wraps the partial result of the first string argument in StringToStringAdapterC.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringFuncAdapterC : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringFuncAdapterC(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.StringToStringAdapterC(inner);
    }
  }

  /// <summary>
  /// Forwards the final string to the wrapped function, paired with StringToStringFuncAdapterD.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringAdapterD : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringAdapterD(FSharpFunc<string, string> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value)
    {
      return this.InnerFunction.Invoke(value);
    }
  }

  /// <summary>
  /// Wraps the partial result of the first string argument in StringToStringAdapterD.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringFuncAdapterD : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringFuncAdapterD(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.StringToStringAdapterD(inner);
    }
  }

  /// <summary>
  /// Predicate that is true for every string except tid, for dropping a work's own id from a list
  /// of ids. string.Equals compares ordinally, so ids differing only in case are kept, and a null
  /// tid drops only null entries.
  /// </summary>
  [Serializable]
  internal sealed class ExcludeSelfFilter : FSharpFunc<string, bool>
  {
    public string tid;

    [DebuggerNonUserCode]
    internal ExcludeSelfFilter(string tid)
    {
      this.tid = tid;
    }
    public override bool Invoke(string y)
    {
      return !string.Equals(this.tid, y);
    }
  }

  /// <summary>
  /// Maps one mutex pair to the partner of tid: a one-item list holding the other side, or an empty
  /// list when tid is on neither side. Collecting over all mutexes therefore gives every partner of
  /// tid, with one entry per matching pair.
  /// </summary>
  [Serializable]
  internal sealed class MutexPartnerLookup2 : FSharpFunc<IrMutex, FSharpList<string>>
  {
    public string tid;

    [DebuggerNonUserCode]
    internal MutexPartnerLookup2(string tid)
    {
      this.tid = tid;
    }
    public override FSharpList<string> Invoke(IrMutex m)
    {
      // Left is checked first, so a pair with tid on both sides returns Right, which is tid
      // itself.
      if (string.Equals(m.Left, this.tid))
      {
        return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
      }
      if (string.Equals(m.Right, this.tid))
      {
        return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
      }
      return FSharpList<string>.Empty;
    }
  }

  /// <summary>
  /// Projects a work to its Id; it holds no state, so callers share the single Instance.
  /// </summary>
  [Serializable]
  internal sealed class PeerSymbolSelector : FSharpFunc<IrWork, string>
  {
    [DebuggerNonUserCode]
    internal PeerSymbolSelector()
    {
    }
    public override string Invoke(IrWork p)
    {
      return p.Id;
    }

    internal static readonly PeerSymbolSelector Instance = new PeerSymbolSelector();
  }

  /// <summary>
  /// For one peer work id, builds the BOOL expression that holds while that peer is still taken:
  /// going or reserved, or set in its tail snapshot, or, for non-origin works only, finished while
  /// its token root count is still above zero.
  /// </summary>
  [Serializable]
  internal sealed class ReservedPeerGuardBuilder : FSharpFunc<string, ScalarExpression>
  {
    /// <summary>
    /// Going, reservation, scan-reservation and ignore sets are only passed through to
    /// BuildPeerGoingOrReservedExpr. The other tables map a work id to the name of a PLC variable.
    /// </summary>
    public Dictionary<string, string> wGoingSnap;

    public Dictionary<string, string> wFinishSnap;

    public Dictionary<string, string> wTokenRoot;

    /// <summary>
    /// Optional per peer: a peer without an entry just gets no tail term.
    /// </summary>
    public Dictionary<string, string> wTailSnap;

    /// <summary>
    /// Every pid passed to Invoke must be a key here, or the map lookup throws.
    /// </summary>
    public FSharpMap<string, IrWork> byWorkId;

    public Dictionary<string, string> callReserved;

    public HashSet<string> reservedThisScan;

    public FSharpSet<string> ignorePeersInCc;

    [DebuggerNonUserCode]
    internal ReservedPeerGuardBuilder(Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTokenRoot, Dictionary<string, string> wTailSnap, FSharpMap<string, IrWork> byWorkId, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, FSharpSet<string> ignorePeersInCc)
    {
      this.wGoingSnap = wGoingSnap;
      this.wFinishSnap = wFinishSnap;
      this.wTokenRoot = wTokenRoot;
      this.wTailSnap = wTailSnap;
      this.byWorkId = byWorkId;
      this.callReserved = callReserved;
      this.reservedThisScan = reservedThisScan;
      this.ignorePeersInCc = ignorePeersInCc;
    }
    /// <summary>
    /// Non-origin peers must also have entries in wFinishSnap and wTokenRoot, or the dictionary
    /// indexers throw KeyNotFoundException. Example: a non-origin peer W2 with no tail entry,
    /// finish variable W2_F and token variable W2_T gives going-or-reserved(W2) OR (W2_F AND W2_T
    /// &gt; 0).
    /// </summary>
    public override ScalarExpression Invoke(string pid)
    {
      ScalarExpression baseGuard;
      // The tail snapshot is checked with ContainsKey first because, unlike the finish and token
      // tables, it may lack the peer.
      if (this.wTailSnap.ContainsKey(pid))
      {
        baseGuard = TypedPlcIr.SimplifyOr(TypedPlcIr.BuildPeerGoingOrReservedExpr(this.wGoingSnap, this.callReserved, this.reservedThisScan, this.ignorePeersInCc, pid), ScalarExpression.NewScalarBoundReference(this.wTailSnap[pid], ScalarKind.BooleanKind, "BOOL"));
      }
      else
      {
        baseGuard = TypedPlcIr.BuildPeerGoingOrReservedExpr(this.wGoingSnap, this.callReserved, this.reservedThisScan, this.ignorePeersInCc, pid);
      }
      ScalarExpression guard = baseGuard;
      IrWork irWork = this.byWorkId[pid];
      bool isOriginWork = irWork.IsOriginWork;
      // Origin works return here, before the finish and token lookups, so those tables need no
      // entries for them.
      if (isOriginWork)
      {
        return guard;
      }
      // The token root is read as a DINT and compared with the literal 0, so a finished peer
      // counts as taken only while that count is positive.
      return TypedPlcIr.SimplifyOr(guard, TypedPlcIr.sAnd(ScalarExpression.NewScalarBoundReference(this.wFinishSnap[pid], ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(this.wTokenRoot[pid], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)))));
    }
  }

  [Serializable]
  internal sealed class IntToStringAdapterC : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> InnerFunction;

    [DebuggerNonUserCode]
    internal IntToStringAdapterC(FSharpFunc<int, string> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(int value)
    {
      return this.InnerFunction.Invoke(value);
    }
  }

  /// <summary>
  /// Middle level: wraps the partial result of the second string in IntToStringAdapterC.
  /// </summary>
  [Serializable]
  internal sealed class StringToIntFuncAdapter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToIntFuncAdapter(FSharpFunc<string, FSharpFunc<int, string>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<int, string> Invoke(string value)
    {
      FSharpFunc<int, string> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.IntToStringAdapterC(inner);
    }
  }

  /// <summary>
  /// Outermost level of the three-argument name formatter; ZoneCallOccupancyBuilder applies all
  /// three arguments at once through InvokeFast.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringToIntAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringToStringToIntAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<int, string>> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.StringToIntFuncAdapter(inner);
    }
  }

  /// <summary>
  /// For one indexed zone that contains the target work, declares a zone counter variable, adds
  /// rungs that reset it and add one per busy member, and returns the guard counter &lt; capacity.
  /// For other zones it returns None and adds nothing.
  /// </summary>
  [Serializable]
  internal sealed class ZoneCallOccupancyBuilder : FSharpFunc<Tuple<int, IrZoneMutex>, FSharpOption<ScalarExpression>>
  {
    /// <summary>
    /// The name set, variable list and rung list belong to the caller and are appended to on every
    /// call that passes the membership check.
    /// </summary>
    public HashSet<string> usedNames;

    public List<PlcVarSpec> vars;

    public List<PlcRungSpec> rungs;

    public Dictionary<string, string> wGoingSnap;

    public Dictionary<string, string> callReserved;

    public HashSet<string> reservedThisScan;

    /// <summary>
    /// tid is the target work id, also passed last to AddPlcVariable. tSid and rTag, with the zone
    /// index, form the counter name.
    /// </summary>
    public string tid;

    public string rTag;

    public FSharpSet<string> ignorePeersInCc;

    public string tSid;

    [DebuggerNonUserCode]
    internal ZoneCallOccupancyBuilder(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> wGoingSnap, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, string tid, string rTag, FSharpSet<string> ignorePeersInCc, string tSid)
    {
      this.usedNames = usedNames;
      this.vars = vars;
      this.rungs = rungs;
      this.wGoingSnap = wGoingSnap;
      this.callReserved = callReserved;
      this.reservedThisScan = reservedThisScan;
      this.tid = tid;
      this.rTag = rTag;
      this.ignorePeersInCc = ignorePeersInCc;
      this.tSid = tSid;
    }
    public override FSharpOption<ScalarExpression> Invoke(Tuple<int, IrZoneMutex> tupledArg)
    {
      int zoneIndex = tupledArg.Item1;
      IrZoneMutex zone = tupledArg.Item2;
      FSharpList<string> members = zone.Members;
      string tid = this.tid;
      // A null FSharpOption is F# None, so callers mapping over zones skip this one.
      if (!TypedPlcIr.ContainsTargetId<string>(this.tid, this.tid, members))
      {
        return null;
      }
      // For tSid S1, rTag R and zone index 0 the requested name is CALL_S1_R_ZONE_0_COUNT.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> nameFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("CALL_%s_%s_ZONE_%d_COUNT"));
      // The local tid now holds the name AddPlcVariable returns, and every rung below reads and
      // writes that name, not this.tid. The counter is a local DINT with initial value 0 in the
      // zone's scope.
      tid = TypedPlcIr.AddPlcVariable(this.usedNames, this.vars, FSharpFunc<string, string>.InvokeFast<int, string>(new StringToStringToIntAdapter(nameFormat), this.tSid, this.rTag, zoneIndex), "DINT", "0", "local", zone.Scope, "Call zone occupancy", "CALL_ARBITER", null, this.tid);
      // The reset rung is appended before the increments, so, taken in list order, the count
      // starts from zero before any member adds to it.
      TypedPlcIr.AddPlcRung(this.rungs, "B2", tid, ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)), null, "ASSIGN", null, "Call zone occupancy reset");
      // Distinct makes a member listed twice in the zone add only one to the count.
      members = ListModule.Distinct<string>(zone.Members);
      FSharpList<string> tail;
      // Walks the list until TailOrNull is null, which marks the empty list, so the body runs once
      // for each distinct member.
      for (tail = members.TailOrNull; tail != null; tail = members.TailOrNull)
      {
        string head = members.HeadOrDefault;
        // Conditional rung: adds one to the counter when this member is going or reserved, the
        // same busy rule that ReservedPeerGuardBuilder uses.
        TypedPlcIr.AddPlcRung(this.rungs, "B2", tid, ScalarExpression.NewScalarBinary("+", ScalarExpression.NewScalarBoundReference(tid, ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(1))), FSharpOption<ScalarExpression>.Some(TypedPlcIr.BuildPeerGoingOrReservedExpr(this.wGoingSnap, this.callReserved, this.reservedThisScan, this.ignorePeersInCc, head)), "ASSIGN", null, "Call zone occupancy snapshot/reservation");
        members = tail;
      }
      string op = "<";
      ScalarExpression counterRef = ScalarExpression.NewScalarBoundReference(tid, ScalarKind.IntegerKind, "DINT");
      int capacity = zone.Capacity;
      // Example: capacity 2 with members A, B, C where A and C are busy counts 2, and 2 < 2 is
      // false. With only A busy the count is 1 and the guard holds. A capacity of 0 gives a guard
      // that never holds, since the count only starts at 0 and goes up.
      return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBinary(op, counterRef, ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(capacity))));
    }
  }

  /// <summary>
  /// Keeps interlock and condition pairs whose condition contains arithmetic according to
  /// HasArithmetic; the interlock spec itself is not consulted.
  /// </summary>
  [Serializable]
  internal sealed class InterlockConditionFilter : FSharpFunc<Tuple<IrInterlockSpec, ScalarExpression>, bool>
  {
    [DebuggerNonUserCode]
    internal InterlockConditionFilter()
    {
    }
    public override bool Invoke(Tuple<IrInterlockSpec, ScalarExpression> tupledArg)
    {
      IrInterlockSpec item = tupledArg.Item1;
      ScalarExpression item2 = tupledArg.Item2;
      return TypedPlcIr.HasArithmetic(item2);
    }

    internal static readonly InterlockConditionFilter Instance = new InterlockConditionFilter();
  }

  /// <summary>
  /// Takes the full eight-part call context but reads only the fifth part, returning a BOOL
  /// reference to the variable it names. Stateless, so the shared Instance is used.
  /// </summary>
  [Serializable]
  internal sealed class ReservedFlagBuilder : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, ScalarExpression>
  {
    [DebuggerNonUserCode]
    internal ReservedFlagBuilder()
    {
    }
    public override ScalarExpression Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
    {
      IrWork item = tupledArg.Item1;
      IrCallSpec item2 = tupledArg.Item2;
      IrWork item3 = tupledArg.Item3;
      IrWork item4 = tupledArg.Item4;
      string item5 = tupledArg.Item5;
      string item6 = tupledArg.Item6;
      string item7 = tupledArg.Item7;
      // A System.Tuple carries at most seven items directly, so the eighth comes from Rest.
      string item8 = tupledArg.Rest.Item1;
      return ScalarExpression.NewScalarBoundReference(item5, ScalarKind.BooleanKind, "BOOL");
    }

    internal static readonly ReservedFlagBuilder Instance = new ReservedFlagBuilder();
  }

  /// <summary>
  /// Innermost level of a curried three-string function: forwards the last string unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringAdapterE : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunction;

    [DebuggerNonUserCode]
    internal StringAdapterE(FSharpFunc<string, string> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value)
    {
      return this.InnerFunction.Invoke(value);
    }
  }

  /// <summary>
  /// Middle level: wraps the partial result of the second string in StringAdapterE.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapterE : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringFuncAdapterE(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.StringAdapterE(inner);
    }
  }

  /// <summary>
  /// Outermost level of a three-string curried function; applying the first string yields
  /// StringFuncAdapterE, which takes the next two.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncTripleAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringFuncTripleAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, string>> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.StringFuncAdapterE(inner);
    }
  }

  /// <summary>
  /// Forwards the final string to the wrapped function, paired with StringFuncAdapterF.
  /// </summary>
  [Serializable]
  internal sealed class StringAdapterF : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunction;

    [DebuggerNonUserCode]
    internal StringAdapterF(FSharpFunc<string, string> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value)
    {
      return this.InnerFunction.Invoke(value);
    }
  }

  /// <summary>
  /// First level of a two-string curried function; the partial result goes into StringAdapterF.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapterF : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

    [DebuggerNonUserCode]
    internal StringFuncAdapterF(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
    {
      this.InnerFunction = innerFunction;
    }
    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> inner = this.InnerFunction.Invoke(value);
      return new TypedPlcIr.StringAdapterF(inner);
    }
  }
}
