/*
 * Builds F# function objects that TypedPlcIr uses to produce guard expressions for choices between
 * an IrWork and an IrEdgeGroup. FeasibilityPredicate and PendingPredicate each hold one fixed
 * other choice. When called on a candidate, each asks iie for an int triple for both sides and
 * returns None if the triples match; otherwise it returns sAnd of a BOOL reference to the
 * candidate's scan name and iig's expression. XferClaimNegation turns a source key into sNot of
 * its claimed flag. The remaining classes only forward F# curried calls to an Inner function,
 * wrapping each partial result in a one-argument forwarder.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Closure that makes the feasibility guard of the choice passed to Invoke relative to
    /// OtherChoice, yielding None when both sides rank the same.
    /// </summary>
    internal class FeasibilityPredicate : FSharpFunc<FSharpChoice<IrWork, IrEdgeGroup>, FSharpOption<ScalarExpression>>
    {
      /// <summary>
      /// Shared with iie and iig; both sides are keyed through the same two maps, so their triples
      /// can be compared.
      /// </summary>
      public FSharpMap<string, IrWork> byWorkId;
      public FSharpMap<string, int> uidRankByWorkId;
      /// <summary>
      /// Passed only to iig and never read here; they feed the second operand of the guard.
      /// </summary>
      public Dictionary<string, string> wEligScan;
      public Dictionary<int, ScalarExpression> edgeEligExpr;
      /// <summary>
      /// Scan name per work, looked up by IrWork.Id; a work with no entry throws
      /// KeyNotFoundException in Invoke.
      /// </summary>
      public Dictionary<string, string> feasByWork;
      /// <summary>
      /// Scan name per edge group, looked up by IrEdgeGroup.EdgeIndex; a missing index throws
      /// KeyNotFoundException in Invoke.
      /// </summary>
      public Dictionary<int, string> feasByEdge;
      /// <summary>
      /// The choice every candidate is compared against; it is set once by the constructor and
      /// stays fixed for this closure.
      /// </summary>
      public FSharpChoice<IrWork, IrEdgeGroup> OtherChoice;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal FeasibilityPredicate(
        FSharpMap<string, IrWork> byWorkId,
        FSharpMap<string, int> uidRankByWorkId,
        Dictionary<string, string> wEligScan,
        Dictionary<int, ScalarExpression> edgeEligExpr,
        Dictionary<string, string> feasByWork,
        Dictionary<int, string> feasByEdge,
        FSharpChoice<IrWork, IrEdgeGroup> otherChoice)
      {
        this.byWorkId = byWorkId;
        this.uidRankByWorkId = uidRankByWorkId;
        this.wEligScan = wEligScan;
        this.edgeEligExpr = edgeEligExpr;
        this.feasByWork = feasByWork;
        this.feasByEdge = feasByEdge;
        this.OtherChoice = otherChoice;
      }

      /// <summary>
      /// Returns None when o and OtherChoice map to the same triple, otherwise Some of a combined
      /// BOOL expression; iie is run for both sides on every call.
      /// </summary>
      public override FSharpOption<ScalarExpression> Invoke(FSharpChoice<IrWork, IrEdgeGroup> o)
      {
        var a = TypedPlcIr.iie(byWorkId, uidRankByWorkId, o);
        var b = TypedPlcIr.iie(byWorkId, uidRankByWorkId, OtherChoice);
        var oi = a.Item1;
        var ori = a.Item2;
        var oe = a.Item3;
        var ci = b.Item1;
        var cri = b.Item2;
        var ce = b.Item3;
        Tuple<int, int, int> tuple = Tuple.Create(oi, ori, oe);
        Tuple<int, int, int> tuple2 = Tuple.Create(ci, cri, ce);
        // Tuple.Equals compares item by item, so (1,2,0) against (1,2,0) returns None while
        // (1,2,0) against (1,3,0) goes on to build a guard.
        if (object.Equals(tuple, tuple2))
        {
          // A null FSharpOption is how F# represents None, so callers see this as no guard rather
          // than a null expression.
          return (FSharpOption<ScalarExpression>)null;
        }
        else
        {
          string fa;
          FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2 workCase;
          IrWork w;
          string feasScan;
          // Edge groups are keyed by EdgeIndex; every other value is cast to Choice1Of2 and
          // treated as a work keyed by Id.
          if (o is FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2)
          {
            FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2 edgeCase = (FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2)o;
            IrEdgeGroup ge = edgeCase.Item;
            feasScan = feasByEdge[ge.EdgeIndex];
          }
          else
          {
            workCase = (FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2)o;
            w = workCase.Item;
            feasScan = feasByWork[w.Id];
          }
          fa = feasScan;
          // The scan name becomes a boolean bound reference of type BOOL, and sAnd joins it with
          // iig, which gets the candidate first and OtherChoice second.
          return FSharpOption<ScalarExpression>.Some(TypedPlcIr.sAnd((ScalarExpression.NewScalarBoundReference(fa, ScalarKind.BooleanKind, "BOOL")), TypedPlcIr.iig(byWorkId, uidRankByWorkId, wEligScan, edgeEligExpr, o, OtherChoice)));
        }
      }
    }

    /// <summary>
    /// Same comparison and branching as FeasibilityPredicate, except that the first operand of the
    /// guard comes from the pending scan maps.
    /// </summary>
    internal class PendingPredicate : FSharpFunc<FSharpChoice<IrWork, IrEdgeGroup>, FSharpOption<ScalarExpression>>
    {
      public FSharpMap<string, IrWork> byWorkId;
      public FSharpMap<string, int> uidRankByWorkId;
      public Dictionary<string, string> wEligScan;
      public Dictionary<int, ScalarExpression> edgeEligExpr;
      /// <summary>
      /// Pending scan name per work, looked up by IrWork.Id; a missing id throws
      /// KeyNotFoundException in Invoke.
      /// </summary>
      public Dictionary<string, string> pendByWork;
      /// <summary>
      /// Pending scan name per edge group, looked up by EdgeIndex; a missing index throws
      /// KeyNotFoundException in Invoke.
      /// </summary>
      public Dictionary<int, string> pendByEdge;
      public FSharpChoice<IrWork, IrEdgeGroup> OtherChoice;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal PendingPredicate(
        FSharpMap<string, IrWork> byWorkId,
        FSharpMap<string, int> uidRankByWorkId,
        Dictionary<string, string> wEligScan,
        Dictionary<int, ScalarExpression> edgeEligExpr,
        Dictionary<string, string> pendByWork,
        Dictionary<int, string> pendByEdge,
        FSharpChoice<IrWork, IrEdgeGroup> otherChoice)
      {
        this.byWorkId = byWorkId;
        this.uidRankByWorkId = uidRankByWorkId;
        this.wEligScan = wEligScan;
        this.edgeEligExpr = edgeEligExpr;
        this.pendByWork = pendByWork;
        this.pendByEdge = pendByEdge;
        this.OtherChoice = otherChoice;
      }

      /// <summary>
      /// Returns None for a candidate whose iie triple equals OtherChoice's, otherwise Some of the
      /// pending reference joined with iig.
      /// </summary>
      public override FSharpOption<ScalarExpression> Invoke(FSharpChoice<IrWork, IrEdgeGroup> o)
      {
        var a = TypedPlcIr.iie(byWorkId, uidRankByWorkId, o);
        var b = TypedPlcIr.iie(byWorkId, uidRankByWorkId, OtherChoice);
        var oi = a.Item1;
        var ori = a.Item2;
        var oe = a.Item3;
        var ci = b.Item1;
        var cri = b.Item2;
        var ce = b.Item3;
        Tuple<int, int, int> tuple = Tuple.Create(oi, ori, oe);
        Tuple<int, int, int> tuple2 = Tuple.Create(ci, cri, ce);
        // Structural tuple equality, so only a match on all three ints suppresses the guard.
        if (object.Equals(tuple, tuple2))
        {
          return (FSharpOption<ScalarExpression>)null;
        }
        else
        {
          string pa;
          FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2 workCase;
          IrWork w;
          string pendScan;
          // The edge case reads pendByEdge; every other value is handled as a work through
          // pendByWork.
          if (o is FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2)
          {
            FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2 edgeCase = (FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2)o;
            IrEdgeGroup ge = edgeCase.Item;
            pendScan = pendByEdge[ge.EdgeIndex];
          }
          else
          {
            workCase = (FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2)o;
            w = workCase.Item;
            pendScan = pendByWork[w.Id];
          }
          pa = pendScan;
          // Builds the pending flag as a BOOL reference and joins it through sAnd with iig, which
          // gets o first and OtherChoice second.
          return FSharpOption<ScalarExpression>.Some(TypedPlcIr.sAnd((ScalarExpression.NewScalarBoundReference(pa, ScalarKind.BooleanKind, "BOOL")), TypedPlcIr.iig(byWorkId, uidRankByWorkId, wEligScan, edgeEligExpr, o, OtherChoice)));
        }
      }
    }

    /// <summary>
    /// Wraps a string-to-string function and passes each argument through unchanged; it is the
    /// second stage built by IntCurryStringFunc.
    /// </summary>
    internal class StringToStringForwarder : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal StringToStringForwarder(FSharpFunc<string, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried int-then-string function: Invoke(3).Invoke("x") gives the same result as
    /// Inner.Invoke(3).Invoke("x"), only with an extra forwarding layer.
    /// </summary>
    internal class IntCurryStringFunc : FSharpFunc<int, FSharpFunc<string, string>>
    {
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntCurryStringFunc(FSharpFunc<int, FSharpFunc<string, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<string, string> Invoke(int arg10)
      {
        // Inner is applied as soon as the int arrives; only the string stage is deferred.
        return new TypedPlcIr.StringToStringForwarder(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for StringCurryIntFunc that forwards the int to the wrapped function.
    /// </summary>
    internal class IntToStringForwarder3 : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringForwarder3(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int function: the string is applied to Inner right away, and the int
    /// goes to the returned IntToStringForwarder3.
    /// </summary>
    internal class StringCurryIntFunc : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal StringCurryIntFunc(FSharpFunc<string, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        return new TypedPlcIr.IntToStringForwarder3(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for StringCurryIntRelay that passes the int straight to Inner.
    /// </summary>
    internal class IntToStringRelay : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringRelay(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int forwarder whose second stage is IntToStringRelay; it gives the same
    /// results as calling Inner directly.
    /// </summary>
    internal class StringCurryIntRelay : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal StringCurryIntRelay(FSharpFunc<string, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        return new TypedPlcIr.IntToStringRelay(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for StringCurryIntShim that forwards the int unchanged.
    /// </summary>
    internal class IntToStringShim : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringShim(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int forwarder; the string applies Inner at once, and the int is handed
    /// to IntToStringShim.
    /// </summary>
    internal class StringCurryIntShim : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal StringCurryIntShim(FSharpFunc<string, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        return new TypedPlcIr.IntToStringShim(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Maps a source key to the negation of that source's claimed flag.
    /// </summary>
    internal class XferClaimNegation : FSharpFunc<string, ScalarExpression>
    {
      /// <summary>
      /// Key is the source name, value is the name of its claimed BOOL flag; a key not present
      /// makes Invoke throw KeyNotFoundException.
      /// </summary>
      public Dictionary<string, string> xferClaimedBySrc;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal XferClaimNegation(Dictionary<string, string> xferClaimedBySrc) { this.xferClaimedBySrc = xferClaimedBySrc; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override ScalarExpression Invoke(string s)
      {
        // Wraps the flag name as a BOOL bound reference and applies sNot, so the result holds
        // exactly when the source is not claimed.
        return TypedPlcIr.sNot((ScalarExpression.NewScalarBoundReference(this.xferClaimedBySrc[s], ScalarKind.BooleanKind, "BOOL")));
      }
    }

    /// <summary>
    /// Second stage for IntCurryIntFunc that forwards the second int to Inner.
    /// </summary>
    internal class IntToStringAdapter6 : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringAdapter6(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried int-then-int function: Invoke(a).Invoke(b) equals Inner.Invoke(a).Invoke(b), with
    /// IntToStringAdapter6 as the second stage.
    /// </summary>
    internal class IntCurryIntFunc : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntCurryIntFunc(FSharpFunc<int, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(int arg10)
      {
        return new TypedPlcIr.IntToStringAdapter6(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for IntCurryIntRelay that forwards the int unchanged.
    /// </summary>
    internal class IntToStringWrapper3 : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringWrapper3(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried int-then-int forwarder that applies the first int at once and wraps the result in
    /// IntToStringWrapper3.
    /// </summary>
    internal class IntCurryIntRelay : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntCurryIntRelay(FSharpFunc<int, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(int arg10)
      {
        return new TypedPlcIr.IntToStringWrapper3(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for StringCurryIntAdapter that forwards the int to the partially applied Inner.
    /// </summary>
    internal class IntToStringHelper : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringHelper(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int forwarder whose second stage is IntToStringHelper.
    /// </summary>
    internal class StringCurryIntAdapter : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal StringCurryIntAdapter(FSharpFunc<string, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        return new TypedPlcIr.IntToStringHelper(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for StringCurryIntWrapper that forwards the int unchanged.
    /// </summary>
    internal class IntToStringBridge : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringBridge(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int forwarder; the string is applied to Inner immediately and the result
    /// is wrapped in IntToStringBridge.
    /// </summary>
    internal class StringCurryIntWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal StringCurryIntWrapper(FSharpFunc<string, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        return new TypedPlcIr.IntToStringBridge(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for StringCurryIntBridge that forwards the int unchanged.
    /// </summary>
    internal class IntToStringCarrier : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringCarrier(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int forwarder whose second stage is IntToStringCarrier.
    /// </summary>
    internal class StringCurryIntBridge : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal StringCurryIntBridge(FSharpFunc<string, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        return new TypedPlcIr.IntToStringCarrier(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for StringCurryIntHolder that forwards the int unchanged.
    /// </summary>
    internal class IntToStringHolder : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringHolder(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int forwarder; each string produces a new IntToStringHolder around
    /// Inner's partial result.
    /// </summary>
    internal class StringCurryIntHolder : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal StringCurryIntHolder(FSharpFunc<string, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        return new TypedPlcIr.IntToStringHolder(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Second stage for IntCurryIntWrapper that forwards the second int unchanged.
    /// </summary>
    internal class IntToStringProxy : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringProxy(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried int-then-int forwarder; each first int produces a new IntToStringProxy around
    /// Inner's partial result.
    /// </summary>
    internal class IntCurryIntWrapper : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntCurryIntWrapper(FSharpFunc<int, FSharpFunc<int, string>> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override FSharpFunc<int, string> Invoke(int arg10)
      {
        return new TypedPlcIr.IntToStringProxy(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Single-stage int-to-string forwarder with no curried partner here; Invoke returns exactly
    /// what Inner returns for the same int.
    /// </summary>
    internal class IntToStringTrampoline : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      [System.Diagnostics.DebuggerNonUserCode()]
      internal IntToStringTrampoline(FSharpFunc<int, string> inner) { this.Inner = inner; }

      [System.Diagnostics.DebuggerNonUserCode()]
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }
  }
}
