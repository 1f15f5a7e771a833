/*
 * Builds PLC boolean expressions and ladder rungs for one work in a control project: when the work
 * may enable, and how it seeds product-token fields at init. BuildWorkEnableExpression ORs
 * together up to five groups of terms (reset, incoming edge fires, guarded advance, scrap, rearm)
 * using symbol maps that other members prepared. EmitProductTokenInitRungs appends ASSIGN rungs to
 * a caller-owned list, one group per declared product field that has an init entry. Every rung it
 * emits is gated by the same init symbol, and rungs keep the field order of the declared list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Codegen
{
public static partial class TypedPlcIr
{
  /// <summary>
  /// Any term group can be empty; only the non-empty groups reach the final OR. The dictionary
  /// indexers throw KeyNotFoundException when w.Id is missing, so wTokenRoot, wFinishSnap and
  /// accMap must hold w.Id whenever the branch that reads them runs.
  /// </summary>
  internal static ScalarExpression BuildWorkEnableExpression(ControlProjectIr ir, TypedPlcIr.OriginPostureSummary originSummary, string globalGateSym, FSharpOption<string> hmiClosedVerifyModeOpt, ScalarExpression closedVerifyExpr, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTokenRoot, Dictionary<string, string> wJogGrant, FSharpSet<string> productScrapWorks, FSharpSet<string> tokenBearingWorkIds, string hmiAbortStop, string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, FSharpSet<string> originTouchedPassiveSet, string hmiHomResetPulse, Dictionary<string, string> wLatchMem, Dictionary<int, string> edgeFireSym, Dictionary<string, string> accMap, bool includeCallObsRanges, Melronor.Ir.IrWork w)
  {
    // Keeps only the edges that WorkExclusiveEdgeMatcher accepts for w, then turns each one into a
    // guard expression over accMap symbols.
    FSharpList<ScalarExpression> edgeGuards = ListModule.Map<IrEdgeGroup, ScalarExpression>(new TypedPlcIr.ControlEdgeGuardBuilder(ir, accMap), ListModule.Filter<IrEdgeGroup>(new TypedPlcIr.WorkExclusiveEdgeMatcher(w), ir.Edges));
    FSharpList<ScalarExpression> incomingFires = CollectIncomingEdgeFires(ir, edgeFireSym, w);
    string workId = w.Id;
    // Mutex partners are de-duplicated and w itself is dropped, so a work never guards against
    // itself.
    FSharpList<string> mutexPeers = ListModule.Filter<string>(new TypedPlcIr.StringInequalityPredicate(workId), ListModule.Distinct<string>(ListModule.Collect<IrMutex, string>(new TypedPlcIr.MutexPartnerLookup3(w), ir.Mutexes)));
    workId = w.Id;
    // Jog peers are the mutex partners plus the passive-resource peers, again de-duplicated and
    // without w. A peer found by both routes therefore appears once.
    FSharpList<string> jogPeers = ListModule.Filter<string>(new TypedPlcIr.StringInequalityFilter(workId), ListModule.Distinct<string>(Operators.op_Append<string>(mutexPeers, ListModule.Map<Melronor.Ir.IrWork, string>(TypedPlcIr.WorkIdSelector9.SharedInstance, Melronor.Ir.PassiveSystemResources.peers(ir, w.Id)))));
    // Choose keeps only the peers that have a symbol in accMap (for mutex peers) or wJogGrant (for
    // jog peers); the rest add no guard.
    FSharpList<ScalarExpression> peerGuards = Operators.op_Append<ScalarExpression>(ListModule.Choose<string, ScalarExpression>(new TypedPlcIr.AccMapSymbolLookup(accMap), mutexPeers), ListModule.Choose<string, ScalarExpression>(new TypedPlcIr.WJogGrantSymbolLookup(wJogGrant), jogPeers));
    FSharpList<ScalarExpression> advanceGuards = Operators.op_Append<ScalarExpression>(edgeGuards, Operators.op_Append<ScalarExpression>(peerGuards, FSharpList<ScalarExpression>.Empty));
    FSharpList<ScalarExpression> advanceTerms;
    // With no guards at all the work has no advance path, rather than an unconditional one.
    if (advanceGuards.IsEmpty)
    {
      advanceTerms = FSharpList<ScalarExpression>.Empty;
    } else if (w.IsOriginWork)
    {
      // Origin works advance on any guard alone, with no token check.
      advanceTerms = FSharpList<ScalarExpression>.Cons(sOrAll(advanceGuards), FSharpList<ScalarExpression>.Empty);
    } else
    {
      // For example, with edge guard E and peer guard P this yields (E OR P) AND tokenRoot <= 0,
      // so a non-origin work whose token count is above zero cannot advance.
      advanceTerms = FSharpList<ScalarExpression>.Cons(sAnd(sOrAll(advanceGuards), ScalarExpression.NewScalarBinary("<=", ScalarExpression.NewScalarBoundReference(wTokenRoot[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)))), FSharpList<ScalarExpression>.Empty);
    }
    // Passive works absent from originTouchedPassiveSet get no reset conditions at all.
    FSharpList<ScalarExpression> resetConditions = IsUntouchedPassiveWork(originTouchedPassiveSet, w) ? FSharpList<ScalarExpression>.Empty : CollectResetConditions(originSummary, hmiClosedVerifyModeOpt, closedVerifyExpr, wGoingSnap, hmiAbortStop, hmiHomResetPulse, wLatchMem, w, null);
    FSharpList<ScalarExpression> resetTerms;
    if (resetConditions.IsEmpty)
    {
      resetTerms = FSharpList<ScalarExpression>.Empty;
    } else if (!w.IsOriginWork && SetModule.Contains<string>(w.Id, tokenBearingWorkIds))
    {
      // A non-origin work that carries a token resets only while its token root is at or below
      // zero. This is the same check used by the advance term.
      resetTerms = FSharpList<ScalarExpression>.Cons(sAnd(sOrAll(resetConditions), ScalarExpression.NewScalarBinary("<=", ScalarExpression.NewScalarBoundReference(wTokenRoot[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)))), FSharpList<ScalarExpression>.Empty);
    } else
    {
      // Origin works and works without a token take their reset conditions unchanged, each as its
      // own OR term.
      resetTerms = resetConditions;
    }
    // For a scrap work the term is finish snapshot AND NOT acc AND tokenRoot <= 0. All three
    // lookups then need w.Id.
    FSharpList<ScalarExpression> scrapTerms = SetModule.Contains<string>(w.Id, productScrapWorks) ? FSharpList<ScalarExpression>.Cons(sAnd(ScalarExpression.NewScalarBoundReference(wFinishSnap[w.Id], ScalarKind.BooleanKind, "BOOL"), sAnd(sNot(ScalarExpression.NewScalarBoundReference(accMap[w.Id], ScalarKind.BooleanKind, "BOOL")), ScalarExpression.NewScalarBinary("<=", ScalarExpression.NewScalarBoundReference(wTokenRoot[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0))))), FSharpList<ScalarExpression>.Empty) : FSharpList<ScalarExpression>.Empty;
    // Only the flow named "__api_boundary__rearm1" gets a rearm term. It needs the finish
    // snapshot, acc off, the global gate, and the exec permit that BuildExecPermitCondition builds
    // for w.
    FSharpList<ScalarExpression> rearmTerms = string.Equals(w.FlowName, "__api_boundary__rearm1") ? FSharpList<ScalarExpression>.Cons(sAndAll(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wFinishSnap[w.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(accMap[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(globalGateSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, w), FSharpList<ScalarExpression>.Empty))))), FSharpList<ScalarExpression>.Empty) : FSharpList<ScalarExpression>.Empty;
    // The order is reset, incoming fires, advance, scrap, rearm. Since they are ORed, any single
    // true term enables the work.
    return sOrAll(Operators.op_Append<ScalarExpression>(resetTerms, Operators.op_Append<ScalarExpression>(incomingFires, Operators.op_Append<ScalarExpression>(advanceTerms, Operators.op_Append<ScalarExpression>(scrapTerms, rearmTerms)))));
  }
  /// <summary>
  /// rungs is changed in place. For each field with an init entry, the wTokField, wTokOwn, wTokMeas
  /// and wTokWm maps must hold the (w.Id, field) key, or the indexer throws.
  /// </summary>
  internal static void EmitProductTokenInitRungs(List<TypedPlcIr.PlcRungSpec> rungs, Dictionary<string, string> tokMeasByName, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokOwn, Dictionary<Tuple<string, string>, string> wTokMeas, Dictionary<Tuple<string, string>, string> wTokWm, Dictionary<Tuple<string, string>, Tuple<ScalarExpression, bool, bool>> wTokInitExpr, Melronor.Ir.IrWork w, string mintSym, Unit unitVar)
  {
    FSharpList<Tuple<string, ScalarKind, string>> _tmp_0 = declaredProductFieldList;
    // An F# list ends in an empty cell whose TailOrNull is null, so the loop visits each real
    // element once and stops at that cell.
    while ((!((object)(_tmp_0.TailOrNull) == null)))
     {
      Tuple<string, ScalarKind, string> tuple = _tmp_0.HeadOrDefault;
      string kindup = tuple.Item3;
      string pf = tuple.Item1;
      Tuple<ScalarExpression, bool, bool> tmp = null;
      // Fields with no (w.Id, field) init entry are skipped and emit no rungs.
      bool gotInit = wTokInitExpr.TryGetValue(Tuple.Create<string, string>(w.Id, pf), out tmp);
      if (gotInit)
      {
        // Item2 sets the ownership flag and Item3 the measured flag. Both are written as BOOL
        // literals, not as expressions.
        bool mVarBinary = tmp.Item2;
        bool mMeasBool = tmp.Item3;
        ScalarExpression initBody = tmp.Item1;
        // Each rung's comment text joins the work's source name and the field name.
        AddPlcRung(rungs, "B4", wTokField[Tuple.Create<string, string>(w.Id, pf)], initBody, FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(mintSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<string, string>>("%s · 초기 제품필드 %s")), w.SourceName, pf));
        AddPlcRung(rungs, "B4", wTokOwn[Tuple.Create<string, string>(w.Id, pf)], ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(mVarBinary)), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(mintSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<string, string>>("%s · 초기 제품필드보유 %s")), w.SourceName, pf));
        AddPlcRung(rungs, "B4", wTokMeas[Tuple.Create<string, string>(w.Id, pf)], ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(mMeasBool)), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(mintSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<string, string>>("%s · 초기 제품필드측정 %s")), w.SourceName, pf));
        // The mask symbol is always cleared to false at init, whatever the entry holds.
        AddPlcRung(rungs, "B4", wTokWm[Tuple.Create<string, string>(w.Id, pf)], ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(mintSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<string, string>>("%s · 초기 제품필드마스크 %s")), w.SourceName, pf));
        // The third tuple element names a project-wide token symbol. It gets the same init
        // expression as the per-work field, so both start with equal values.
        AddPlcRung(rungs, "B4", kindup, initBody, FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(mintSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<string, string>>("%s · 전역 token.%s 초기화")), w.SourceName, pf));
        string measN = null;
        // The global measured flag is written only for fields that have a symbol in tokMeasByName.
        if (tokMeasByName.TryGetValue(pf, out measN))
        {
          AddPlcRung(rungs, "B4", measN, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(mMeasBool)), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(mintSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<string, string>>("%s · 전역 token_meas.%s 초기화")), w.SourceName, pf));
        }
      }
      // Moves to the next cell. This runs for every element, whether or not rungs were emitted.
      FSharpList<Tuple<string, ScalarKind, string>> _tmp_1 = _tmp_0.TailOrNull;
      _tmp_0 = _tmp_1;
     }
  }
}
}
