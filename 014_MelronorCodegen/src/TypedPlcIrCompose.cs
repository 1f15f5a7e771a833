/*
 * Simplifies boolean scalar expressions and emits the PLC variables and ASSIGN rungs for
 * arbitrating hierarchical calls, plus a test that decides whether a work handles products. The
 * rung helpers share the caller's `rungs` list and append to it in call order, so the order of
 * `AddPlcRung` calls within a helper is the order the rungs run in a scan. Symbol names come from
 * caller-supplied dictionaries keyed by work id, call id or member id. A missing key either skips
 * the rung (`ContainsKey`/`TryGetValue` checks) or throws from an indexer. Guard and value
 * expressions are built with `sAndAll`, `sOrAll`, `sNot` and bound references tagged `BOOL` or
 * `DINT`.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

#pragma warning disable 1591

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
/// Simplifies a boolean expression tree: negated literals are folded, a double
/// <c>not</c> is removed, and boolean literal operands of <c>and</c>/<c>or</c>
/// are folded away.
/// </summary>
internal static ScalarExpression SimplifyExpression(ScalarExpression e)
{
    // Only unary and binary nodes are rebuilt. Every other node kind, such as literals and
    // references, is returned unchanged by the default branch.
    switch (e.Tag)
    {
        case ScalarExpression.Tags.ScalarUnary:
        {
            var unary = (ScalarExpression.ScalarUnary)e;
            // Only `not` is folded. Other unary operators just get their operand simplified.
            if (unary.Item1 == "not")
            {
                var operand = unary.Item2;
                // The operand is simplified before it is inspected, so folding sees the reduced
                // form. For example, `not (true and false)` becomes `not false` and then `true`.
                var inner = SimplifyExpression(operand);
                switch (inner.Tag)
                {
                    case ScalarExpression.Tags.ScalarLiteral:
                    {
                        var lb = (ScalarExpression.ScalarLiteral)inner;
                        ScalarValue v = lb.Item;
                        // A non-boolean literal under `not` cannot be folded, so the negation is
                        // kept around it.
                        if (v.Tag == ScalarValue.Tags.BooleanValue)
                        {
                            var bv = (ScalarValue.BooleanValue)v;
                            var bVal = bv.Item;
                            return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(!bVal));
                        }
                        else
                        {
                            return ScalarExpression.NewScalarUnary("not", inner);
                        }
                    }
                    case ScalarExpression.Tags.ScalarUnary:
                    {
                        var iu = (ScalarExpression.ScalarUnary)inner;
                        // `inner` is already simplified, so its operand is too and needs no second
                        // pass. For example, `not (not (x and true))` reduces to `x`.
                        if (iu.Item1 == "not")
                            // not (not x) == x — never leave the negation doubled.
                            return iu.Item2;
                        else
                            return ScalarExpression.NewScalarUnary("not", inner);
                    }
                    // Any other inner node keeps a single `not` wrapped around its simplified
                    // form.
                    default:
                        return ScalarExpression.NewScalarUnary("not", inner);
                }
            }
            else
            {
                // Non-`not` unary operators keep their operator and recurse only into the operand.
                var op = unary.Item1;
                var operand = unary.Item2;
                return ScalarExpression.NewScalarUnary(op, SimplifyExpression(operand));
            }
        }
        case ScalarExpression.Tags.ScalarBinary:
        {
            var binary = (ScalarExpression.ScalarBinary)e;
            var op = binary.Item1;
            var left = binary.Item2;
            var right = binary.Item3;
            // Every path inside this block returns, so control reaches the `or` test below only
            // when the operator is not `and`.
            if (op == "and")
            {
                {
                    // Fold literal operands first.
                    var lc = SimplifyExpression(left);
                    var rc = SimplifyExpression(right);
                    // Both sides are simplified first, so a literal produced by folding a subtree,
                    // such as `(true or x)`, also takes part here.
                    if (lc.Tag == ScalarExpression.Tags.ScalarLiteral)
                    {
                        var lb = (ScalarExpression.ScalarLiteral)lc;
                        ScalarValue lv = lb.Item;
                        if (lv.Tag == ScalarValue.Tags.BooleanValue)
                        {
                            var lbVal = (ScalarValue.BooleanValue)lv;
                            // A false left side decides the result whatever the right side is. For
                            // example, `false and x` gives `false`.
                            if (!lbVal.Item) return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
                            else
                            {
                                // With a true left side the result is the right side, except that
                                // a boolean right literal is returned as its own value: `true and
                                // false` gives `false`, `true and x` gives `x`.
                                if (rc.Tag == ScalarExpression.Tags.ScalarLiteral)
                                {
                                    var rb = (ScalarExpression.ScalarLiteral)rc;
                                    ScalarValue rv = rb.Item;
                                    if (rv.Tag == ScalarValue.Tags.BooleanValue)
                                    {
                                        var rbVal = (ScalarValue.BooleanValue)rv;
                                        return rbVal.Item ? rc : ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
                                    }
                                    else
                                        return rc;
                                }
                                else
                                    return rc;
                            }
                        }
                        else
                        {
                            // `and` identity: <c>X and true == X</c>, <c>X and false == false</c>.
                            if (rc.Tag == ScalarExpression.Tags.ScalarLiteral)
                            {
                                var rb = (ScalarExpression.ScalarLiteral)rc;
                                ScalarValue rv = rb.Item;
                                if (rv.Tag == ScalarValue.Tags.BooleanValue)
                                {
                                    var rbVal = (ScalarValue.BooleanValue)rv;
                                    if (rbVal.Item) return lc;
                                    else
                                        return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
                                }
                                else
                                    return ScalarExpression.NewScalarBinary("and", lc, rc);
                            }
                            else
                                return ScalarExpression.NewScalarBinary("and", lc, rc);
                        }
                    }
                    else if (rc.Tag == ScalarExpression.Tags.ScalarLiteral)
                    {
                        // The left side is not a literal and the right side is. Only a boolean
                        // right literal allows folding.
                        var rb = (ScalarExpression.ScalarLiteral)rc;
                        ScalarValue rv = rb.Item;
                        if (rv.Tag == ScalarValue.Tags.BooleanValue)
                        {
                            var rbVal = (ScalarValue.BooleanValue)rv;
                            // `x and true` yields `x`, and `x and false` yields a fresh `false`
                            // literal. A non-boolean right literal leaves the `and` node intact.
                            if (rbVal.Item) return lc;
                            else
                                return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
                        }
                        else
                            return ScalarExpression.NewScalarBinary("and", lc, rc);
                    }
                    else
                        return ScalarExpression.NewScalarBinary("and", lc, rc);
                }
            }
            // Mirrors the `and` folding with the roles of `true` and `false` swapped. Every path
            // returns.
            if (op == "or")
            {
                {
                    // Fold literal operands first.
                    var lc = SimplifyExpression(left);
                    var rc = SimplifyExpression(right);
                    if (lc.Tag == ScalarExpression.Tags.ScalarLiteral)
                    {
                        var lb = (ScalarExpression.ScalarLiteral)lc;
                        ScalarValue lv = lb.Item;
                        if (lv.Tag == ScalarValue.Tags.BooleanValue)
                        {
                            var lbVal = (ScalarValue.BooleanValue)lv;
                            // A true left side decides the result. For example, `true or x` gives
                            // `true`.
                            if (lbVal.Item) return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
                            else
                            {
                                // With a false left side the right side is the result: `false or
                                // true` gives `true`, `false or x` gives `x`.
                                if (rc.Tag == ScalarExpression.Tags.ScalarLiteral)
                                {
                                    var rb = (ScalarExpression.ScalarLiteral)rc;
                                    ScalarValue rv = rb.Item;
                                    if (rv.Tag == ScalarValue.Tags.BooleanValue)
                                    {
                                        var rbVal = (ScalarValue.BooleanValue)rv;
                                        return rbVal.Item ? ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)) : rc;
                                    }
                                    else
                                        return rc;
                                }
                                else
                                    return rc;
                            }
                        }
                        else
                        {
                            // The left side is a non-boolean literal, so only a boolean right
                            // literal can fold the node.
                            if (rc.Tag == ScalarExpression.Tags.ScalarLiteral)
                            {
                                var rb = (ScalarExpression.ScalarLiteral)rc;
                                ScalarValue rv = rb.Item;
                                if (rv.Tag == ScalarValue.Tags.BooleanValue)
                                {
                                    var rbVal = (ScalarValue.BooleanValue)rv;
                                    if (rbVal.Item) return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
                                    else
                                        return lc;
                                }
                                else
                                    return ScalarExpression.NewScalarBinary("or", lc, rc);
                            }
                            else
                                return ScalarExpression.NewScalarBinary("or", lc, rc);
                        }
                    }
                    else if (rc.Tag == ScalarExpression.Tags.ScalarLiteral)
                    {
                        // The left side is not a literal. `x or true` becomes `true` and `x or
                        // false` becomes `x`.
                        var rb = (ScalarExpression.ScalarLiteral)rc;
                        ScalarValue rv = rb.Item;
                        if (rv.Tag == ScalarValue.Tags.BooleanValue)
                        {
                            var rbVal = (ScalarValue.BooleanValue)rv;
                            if (rbVal.Item) return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
                            else
                                return lc;
                        }
                        else
                            return ScalarExpression.NewScalarBinary("or", lc, rc);
                    }
                    else
                        return ScalarExpression.NewScalarBinary("or", lc, rc);
                }
            }
            else
            {
                // Other binary operators, such as `+` or `<`, get both operands simplified but no
                // folding of their own.
                var l = binary.Item2;
                var r = binary.Item3;
                var o = binary.Item1;
                return ScalarExpression.NewScalarBinary(o, SimplifyExpression(l), SimplifyExpression(r));
            }
        }
        // The input instance itself is returned, not a copy.
        default:
            return e;
    }
}

/// <summary>
/// Whether <c>tid</c> occurs in the list <c>xs1</c>.
/// </summary>
internal static bool ContainsId<T>(string tid, T e, FSharpList<string> xs1){
  // Walks the list iteratively instead of recursing, advancing `xs1` one cell per pass. The
  // parameter `e` takes no part in the result.
  while(true) {
    // An F# empty list cell has a null tail, so reaching it means every element was checked
    // without a match.
    if (xs1.TailOrNull!=null) {
    }
    else {
      return false;
        }
    var current = xs1;
    var rest = current.TailOrNull;
    var head = current.HeadOrDefault;
    // The static `string.Equals` compares ordinally and accepts null on either side.
    if (string.Equals(tid, head)) {
      return true;
    }
    else {
      var next = rest;
      e = e;
      tid = tid;
      xs1 = next;
    }
  }
}

/// <summary>
/// Declares the zone occupancy counter, resets it to 0, adds one for every zone
///   member that is going (snapshot, mid-scan or accumulated), and returns the guard
///   <c>counter &lt; capacity</c>.
/// </summary>
internal static Microsoft.FSharp.Core.FSharpOption<ScalarExpression> BuildZoneOccupancyCheck(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string,string> wGoingSnap, Dictionary<string,string> wMidGoing, Dictionary<string,string> wCausalAcc, Dictionary<string,string> wCallAcc, string tid, string tag, IrZoneMutex zone, int zi, Microsoft.FSharp.Core.Unit unitVar)
  {
    // The counter name is built from the format `C_%s_Z%d_CNT` with `tag` and the zone index `zi`.
    // For example, tag `A` and zone 2 give `C_A_Z2_CNT`, passed with `usedNames` to
    // `AddPlcVariable`. The returned name is what every following rung refers to.
    var cnt=AddPlcVariable(usedNames,vars,FSharpFunc<string,int>.InvokeFast<string>(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int,string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int,string>>,Microsoft.FSharp.Core.Unit,string,string>("""C_%s_Z%d_CNT""")),tag,zi),"DINT","0","local",zone.Scope,"계층 호출 존 점유수","CALL_ARBITER",null,tid);
      // This unguarded reset is appended before any increment rung, so the count starts from 0
      // each scan instead of accumulating across scans.
      AddPlcRung(rungs,"B4",cnt,ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)),Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.None,"ASSIGN",Microsoft.FSharp.Core.FSharpOption<IrWork>.None,"계층 호출 존 점유수 초기화");
    // Duplicate member ids are removed, so a member listed twice in the zone adds at most one to
    // the counter.
    var members=Microsoft.FSharp.Collections.ListModule.Distinct<string>(zone.Members);
    var rest=members.TailOrNull;
    // `members` holds the current cell and `rest` its tail. The loop stops when the current cell
    // is the empty list, whose tail is null.
    while(rest!=null) {
      var memberId=members.HeadOrDefault;
      // Members with no mid-scan going symbol get no increment rung. A member that has one must
      // also have an entry in `wGoingSnap`, or the indexer throws.
      if (wMidGoing.ContainsKey(memberId)) {
        // Adds 1 when the member is going by the snapshot, going mid-scan, or active according to
        // `AccumulatorActiveExpr` over the causal and call accumulators.
        AddPlcRung(rungs,"B4",cnt,ScalarExpression.NewScalarBinary("+",ScalarExpression.NewScalarBoundReference(cnt,ScalarKind.IntegerKind,"DINT"),ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(1))),Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.Some(sOrAll(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wGoingSnap[memberId],ScalarKind.BooleanKind,"BOOL"),FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wMidGoing[memberId],ScalarKind.BooleanKind,"BOOL"),FSharpList<ScalarExpression>.Cons(AccumulatorActiveExpr(wCausalAcc,wCallAcc,memberId),FSharpList<ScalarExpression>.Empty))))),"ASSIGN",Microsoft.FSharp.Core.FSharpOption<IrWork>.None,"계층 호출 존 점유 가산");
      }
      else {
      }
      members=rest;
      rest=members.TailOrNull;
    }
    // Returns the admission guard `counter < Capacity`. For example, with capacity 2 and two
    // members already going, the counter reaches 2 and the guard is false, so no further member is
    // admitted.
    return Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBinary("<",ScalarExpression.NewScalarBoundReference(cnt,ScalarKind.IntegerKind,"DINT"),ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(zone.Capacity))));
  }

/// <summary>
/// Resets, on grant, the progress, done and round symbols of every call site of
///   work <c>tid</c>, and the work's calls-completed flag.
/// </summary>
internal static void ResetSubCallProgress(List<PlcRungSpec> rungs, Dictionary<string,string> wCallsDone, FSharpList<Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,Tuple<string>>> callSiteRecords, Dictionary<string,string> callTgtExecSym, IrWork targetCmd, string grantSym, string tid, Microsoft.FSharp.Core.Unit unitVar)
{
  // Same cell/tail walk as the zone loop above, over every call-site record.
  var records=callSiteRecords;
  var rest=records.TailOrNull;
  while(rest!=null) {
    var record=records.HeadOrDefault;
    var cw=record.Item1;
    var call=record.Item2;
    var cgExecSym=record.Item7;
    var cgDoneSym=record.Rest.Item1;
      // Only call sites whose owning work (record field 1) is `tid` are reset. Records of other
      // works are passed over.
      if (string.Equals(cw.Id,tid)){
        // Each reset rung is guarded by `grantSym` alone, so it fires only in the scan where the
        // grant is true. All rungs are attributed to `targetCmd` and labelled from its
        // `SourceName`.
        AddPlcRung(rungs,"B4",cgExecSym,ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)),Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,ScalarKind.BooleanKind,"BOOL")),"ASSIGN",Microsoft.FSharp.Core.FSharpOption<IrWork>.Some(targetCmd),Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,string>,Microsoft.FSharp.Core.Unit,string,string>("""%s 하위호출 진행 초기화""")).Invoke(targetCmd.SourceName));
        AddPlcRung(rungs,"B4",cgDoneSym,ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)),Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,ScalarKind.BooleanKind,"BOOL")),"ASSIGN",Microsoft.FSharp.Core.FSharpOption<IrWork>.Some(targetCmd),Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,string>,Microsoft.FSharp.Core.Unit,string,string>("""%s 하위호출 완료 초기화""")).Invoke(targetCmd.SourceName));
        // This symbol is reset to the integer 0, unlike the two boolean flags above. The call's
        // `CallId` must be present in `callTgtExecSym`, or the indexer throws.
        AddPlcRung(rungs,"B4",callTgtExecSym[call.CallId],ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)),Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,ScalarKind.BooleanKind,"BOOL")),"ASSIGN",Microsoft.FSharp.Core.FSharpOption<IrWork>.Some(targetCmd),Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,string>,Microsoft.FSharp.Core.Unit,string,string>("""%s 하위호출 회차 초기화""")).Invoke(targetCmd.SourceName));
      }
      else {
      }

    records=rest;
    rest=records.TailOrNull;
  }
  // A work with no calls-completed flag gets no rung here, and the per-call-site resets above
  // still stand.
  if (wCallsDone.ContainsKey(tid)) {
    AddPlcRung(rungs,"B4",wCallsDone[tid],ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)),Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym,ScalarKind.BooleanKind,"BOOL")),"ASSIGN",Microsoft.FSharp.Core.FSharpOption<IrWork>.Some(targetCmd),Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,string>,Microsoft.FSharp.Core.Unit,string,string>("""%s 하위호출완료 초기화""")).Invoke(targetCmd.SourceName));
  }
  else {
  }
}

/// <summary>
/// Clears the mid-scan finish flag of <c>targetWid</c> on grant while the work is not
///   going; a non-origin work additionally needs its token root to be empty.
/// </summary>
internal static void EmitFinishRung(List<PlcRungSpec> rungs, Dictionary<string,string> wMidGoing, Dictionary<string,string> wTokenRoot, FSharpMap<string,IrWork> byWorkId, Dictionary<string,string> wMidFinish, string grantSym, string targetWid, string label)
{
  // No rung is emitted when the work has no mid-scan finish flag. When it has one, it must also
  // have entries in `wMidGoing` and `byWorkId`, which are indexed below.
  if (wMidFinish.ContainsKey(targetWid)){
        // The guard is grant AND NOT mid-going, plus `tokenRoot <= 0` for a non-origin work. For
        // example, a non-origin work whose token root holds 1 keeps its finish flag even while the
        // grant is true.
        AddPlcRung(rungs,"B4",wMidFinish[targetWid],ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)),Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.Some(sAndAll(Microsoft.FSharp.Core.Operators.op_Append<ScalarExpression>(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(grantSym,ScalarKind.BooleanKind,"BOOL"),FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wMidGoing[targetWid],ScalarKind.BooleanKind,"BOOL")),FSharpList<ScalarExpression>.Empty)),(byWorkId[targetWid].IsOriginWork?FSharpList<ScalarExpression>.Empty:FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBinary("<=",ScalarExpression.NewScalarBoundReference(wTokenRoot[targetWid],ScalarKind.IntegerKind,"DINT"),ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0))),FSharpList<ScalarExpression>.Empty))))),"ASSIGN",Microsoft.FSharp.Core.FSharpOption<IrWork>.Some(byWorkId[targetWid]),label);
  }
  else {
  }

}

/// <summary>
/// Sets the calls-completed flag of <c>cwIr</c> to the conjunction over the call
///   sites of that work.
/// </summary>
internal static void EmitSubCallCompleteRung(List<PlcRungSpec> rungs, Dictionary<string,string> wCallsDone, FSharpList<Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,Tuple<string>>> callSiteRecords, IrWork cwIr)
{
  string wCwCallsDoneSym;
  // Works with no calls-completed symbol are skipped silently.
  if(wCallsDone.TryGetValue(cwIr.Id,out wCwCallsDoneSym)){
        // The value is the conjunction of the boolean references that
        // `BooleanBoundReferenceBuilder` makes from the records kept by `WorkIdMatchPredicate`. It
        // is assigned with no guard, so the flag is recomputed on every scan.
        AddPlcRung(rungs,"B4",wCwCallsDoneSym,sAndAll(Microsoft.FSharp.Collections.ListModule.Map<Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,Tuple<string>>,ScalarExpression>(BooleanBoundReferenceBuilder.Instance,Microsoft.FSharp.Collections.ListModule.Filter<Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,Tuple<string>>>(new WorkIdMatchPredicate(cwIr),callSiteRecords))),Microsoft.FSharp.Core.FSharpOption<ScalarExpression>.None,"ASSIGN",Microsoft.FSharp.Core.FSharpOption<IrWork>.Some(cwIr),cwIr.SourceName+" 스캔중간 하위호출 완료 종합");
  }
  else {
  }
}

/// <summary>
/// Whether the work handles products: its flow is a product flow, it is a product
///   command, sink or scrap work, it has token operations, or some edge group
///   transfers into it.
/// </summary>
internal static bool IsProductWork(ControlProjectIr ir, FSharpMap<string,string> productCommandWorks, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<Tuple<string,string>> productFlows, IrWork tw)
{
  // The map and set lookups are tested first and `||` short-circuits, so the scan over all edge
  // groups below runs only when none of them matches.
  if (productFlows.Contains(new Tuple<string,string>(tw.SystemName,tw.FlowName)) || Microsoft.FSharp.Collections.MapModule.ContainsKey<string,string>(tw.Id,productCommandWorks) || productSinkWorks.Contains(tw.Id) || productScrapWorks.Contains(tw.Id) || !tw.TokenOps.IsEmpty) {
    return true;
  }
  // The last resort scans every edge group in `ir.Edges` and returns true on the first one that
  // `IsTransferEdgeForWork` accepts for this work.
  return Microsoft.FSharp.Collections.ListModule.Exists<IrEdgeGroup>(new IsTransferEdgeForWork(tw),ir.Edges);
}
    }
}
