/*
 * Builds the boolean scalar expressions that gate when a work may start in the generated PLC
 * program, along with the lookup and tree-walking helpers that feed them. BuildWorkGateExpressions
 * combines the work's idle state, execution permit, start command, API rounds and origin-entry
 * seeds into a start term, gathers incoming-edge guard terms through a selector object, and ORs
 * together the state references that matter for the work; ApplyCommandWhenOk later reads that
 * tuple through a Lazy. GetOrCreateEdgeConsumedSymbol and GetOrCreateLatchMemory memoize variable
 * names in caller-owned dictionaries and declare new variables through AddPlcVariable into the
 * shared usedNames and vars collections. The Get*Condition helpers resolve per-work condition
 * variables by work id, with a fallback when none exists.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
  /// <summary>
  /// Coerces a snapshot value to the output kind's floating type: for a real kind, IntegerValue 3
  /// becomes RealValue 3.0f and an LRealValue is narrowed to float; for an LReal kind, integers and
  /// reals widen to double. Every other pairing, including a value already of the target kind or a
  /// non-floating output kind, falls through and is returned unchanged.
  /// </summary>
  internal static ScalarValue ConvertSnapshotValue(ScalarKind oKind, ScalarValue snapVal) {
    if (oKind.IsRealKind) {
      if (snapVal.IsIntegerValue) {
        int n = ((ScalarValue.IntegerValue)snapVal).Item;
        return ScalarValue.NewRealValue((float)n);
      }
      else {
        if (snapVal.IsLRealValue) {
          double n = ((ScalarValue.LRealValue)snapVal).Item;
          return ScalarValue.NewRealValue((float)n);
        }
      }
    }
    else {
      if (oKind.IsLRealKind) {
        if (snapVal.IsIntegerValue) {
          int n = ((ScalarValue.IntegerValue)snapVal).Item;
          return ScalarValue.NewLRealValue((double)n);
        }
        else {
          if (snapVal.IsRealValue) {
            float f = ((ScalarValue.RealValue)snapVal).Item;
            return ScalarValue.NewLRealValue((double)f);
          }
        }
      }
    }

    return snapVal;
  }

  /// <summary>
  /// True only when all four tests hold: the work starts finished, its system kind equals
  /// PassiveSystem, it is not an origin work, and its id is absent from the touched set.
  /// </summary>
  internal static bool IsUntouchedPassiveWork(FSharpSet<string> originTouchedPassiveSet, IrWork x) {
    if (x.InitialFinished) {
      SystemKind kind = x.SystemKind;
      SystemKind passiveKind = SystemKind.PassiveSystem;
      if (kind.Equals(passiveKind, LanguagePrimitives.GenericEqualityComparer)) {
        if (x.IsOriginWork == false) {
          return (SetModule.Contains(x.Id, originTouchedPassiveSet) == false);
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    else {
      return false;
    }
  }

  /// <summary>
  /// The loop replaces recursion on the right-hand path: a unary node continues with its operand,
  /// while a binary node recurses into the left side, returns true on a hit, and otherwise
  /// continues with the right side. The final branch assumes that any remaining case is a
  /// ScalarReference.
  /// </summary>
  internal static bool ReferencesAnyTarget(FSharpSet<string> targets, ScalarExpression e) {
    while (true) {
      if (e.IsScalarLiteral) {
        return false;
      }
      else if (e.IsScalarBoundReference) {
        string name = ((ScalarExpression.ScalarBoundReference)e).Item1;
        return SetModule.Contains(name, targets);
      }
      else if (e.IsScalarUnary) {
        e = ((ScalarExpression.ScalarUnary)e).Item2;
      }
      else if (e.IsScalarBinary) {
        ScalarExpression r = ((ScalarExpression.ScalarBinary)e).Item3;
        ScalarExpression l = ((ScalarExpression.ScalarBinary)e).Item2;
        if (ReferencesAnyTarget(targets, l)) {
          return true;
        }
        e = r;
      }
      else {
        string name = ((ScalarExpression.ScalarReference)e).Item;
        return SetModule.Contains(name, targets);
      }
    }
  }

  /// <summary>
  /// Memoized per (edge index, source index) pair, so edge 4 with source 2 requests the name
  /// "E_4_CONSUMED_2" only once. The name that AddPlcVariable returns, which may differ from the
  /// requested one, is the value that gets cached and reused. The new variable is a local DINT
  /// initialized to -1 in the CAUSAL_LEDGER category.
  /// </summary>
  internal static string GetOrCreateEdgeConsumedSymbol(HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<Tuple<int, int>, string> edgeConsumedSym, IrEdgeGroup ed, int srcIdx, string sourceId) {
    int edgeIdx = ed.EdgeIndex;
    Tuple<int, int> k = new Tuple<int, int>(edgeIdx, srcIdx);
    if (edgeConsumedSym.TryGetValue(k, out var existingSym)) {
      return existingSym;
    }
    else {
      FSharpFunc<int, FSharpFunc<int, string>> builder = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>,Unit,string,string,Tuple<int, int>>("E_%d_CONSUMED_%d"));
      string symName = FSharpFunc<int, int>.InvokeFast(new EdgeConsumedNameBuilder(builder), ed.EdgeIndex, srcIdx);
      string proposedSym = AddPlcVariable(usedNames, vars, symName, "DINT", "-1", "local", ed.Uid, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>,Unit,string,string,int>("전이#%d 선행 회차 소비")).Invoke(ed.EdgeIndex), "CAUSAL_LEDGER", null, sourceId);
      edgeConsumedSym[k] = proposedSym;
      return proposedSym;
    }
  }

  /// <summary>
  /// A latch memory is needed when the work's own action policy is a latch, or when any work in the
  /// project satisfies LatchDependencyPredicate for w. Only positive results are cached, so for a
  /// work that needs no latch the test runs again on every call and the method returns None.
  /// workSid must contain w.Id, or the indexer throws.
  /// </summary>
  internal static FSharpOption<string> GetOrCreateLatchMemory(ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, string> workSid, Dictionary<string, string> wLatchMem, IrWork w) {
    if (wLatchMem.TryGetValue(w.Id, out var mv)) {
      return FSharpOption<string>.Some(mv);
    }
    else {
      bool flag;
      if (w.ActionPolicy.IsActionLatch) {
        flag = true;
      }
      else {
        FSharpList<IrWork> list = ir.Works;
        FSharpFunc<IrWork, bool> predicate = new LatchDependencyPredicate(ir, w);
        flag = ListModule.Exists(predicate, list);
      }

      FSharpOption<string> result;
      if (flag == false) {
        result = null;
      }
      else {
        string sid = workSid[w.Id];
        string latchName = "W_" + sid + "_LATCH_MEM";
        string description = w.SourceName + " · 래치 출력 기억";
        string l = AddPlcVariable(usedNames, vars, latchName, "BOOL", "FALSE", "local", w.QualifiedId, description, "LATCH_MEM", null, w.Id);
        wLatchMem[w.Id] = l;
        result = FSharpOption<string>.Some(l);
      }

      return result;
    }
  }

  internal static Tuple<ScalarExpression, ScalarExpression, ScalarExpression> BuildWorkGateExpressions(ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, OriginPostureSummary originSummary, bool hasOriginFlow, string hmiCommOk, string hmiPbEstop, string hmiPbManual, string hmiPbStart, string hmiPbStop, string hmiPbHold, string hmiStHoming, string hmiStAutoReady, string hmiStAutoRun, string hmiStHold, string hmiModeManual, string hmiRunActive, string hmiAnyFault, Dictionary<string, string> workSid, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wExecId, Dictionary<string, string> wTokenRoot, Dictionary<string, string> wCmdStart, Dictionary<string, string> wJogReq, Dictionary<string, string> wTailSnap, FSharpSet<string> autoEntrySet, FSharpSet<Tuple<string, string>> productFlows, FSharpSet<string> tokenBearingWorkIds, FSharpMap<string, IrWork> byWorkId, Dictionary<Tuple<string, string>, string> apiCmdInByRound, string hmiAutoExecPermit, string hmiOrgExecPermit, ScalarExpression hmiHomReqExpr, Dictionary<string, string> wLatchMem, Dictionary<Tuple<int, int>, string> edgeConsumedSym, FSharpList<IrEdgeGroup> incomingEdgesForGuardGate, IrWork w) {
    // The work counts as idle only when neither its going snapshot nor its finish snapshot is set;
    // both dictionaries must hold w.Id.
    ScalarExpression wIdle = sAnd(sNot(ScalarExpression.NewScalarBoundReference(wGoingSnap[w.Id], ScalarKind.BooleanKind, "BOOL")), sNot(ScalarExpression.NewScalarBoundReference(wFinishSnap[w.Id], ScalarKind.BooleanKind, "BOOL")));
    // With an origin flow the permit is derived from the HMI buttons and states; without one,
    // origin works use the origin execution permit and all other works use the auto execution
    // permit.
    ScalarExpression perm = (hasOriginFlow ? OriginFlowExecPermit(hmiPbEstop, hmiPbManual, hmiPbStop, hmiPbHold, hmiStHoming, hmiStAutoReady, hmiStAutoRun, hmiStHold, hmiAnyFault, hmiHomReqExpr, w, null) : (w.IsOriginWork ? ScalarExpression.NewScalarBoundReference(hmiOrgExecPermit, ScalarKind.BooleanKind, "BOOL") : ScalarExpression.NewScalarBoundReference(hmiAutoExecPermit, ScalarKind.BooleanKind, "BOOL")));
    // With an origin flow the slot requires auto-run, or auto-ready together with the start
    // button, and none of stop, hold, manual, e-stop or fault; without one, the single run-active
    // flag stands in.
    ScalarExpression hmiSlot = (hasOriginFlow ? sAndAll(ListModule.OfArray(new ScalarExpression[] {
  SimplifyOr(ScalarExpression.NewScalarBoundReference(hmiStAutoRun, ScalarKind.BooleanKind, "BOOL"), sAnd(ScalarExpression.NewScalarBoundReference(hmiStAutoReady, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(hmiPbStart, ScalarKind.BooleanKind, "BOOL"))), 
  sNot(ScalarExpression.NewScalarBoundReference(hmiPbStop, ScalarKind.BooleanKind, "BOOL")), 
  sNot(ScalarExpression.NewScalarBoundReference(hmiPbHold, ScalarKind.BooleanKind, "BOOL")), 
  sNot(ScalarExpression.NewScalarBoundReference(hmiPbManual, ScalarKind.BooleanKind, "BOOL")), 
  sNot(ScalarExpression.NewScalarBoundReference(hmiPbEstop, ScalarKind.BooleanKind, "BOOL")), 
  sNot(ScalarExpression.NewScalarBoundReference(hmiAnyFault, ScalarKind.BooleanKind, "BOOL"))
})) : ScalarExpression.NewScalarBoundReference(hmiRunActive, ScalarKind.BooleanKind, "BOOL"));
    FSharpList<ScalarExpression> seeds;
    // Only works that have a start-command variable get a command seed, and that seed is always
    // ANDed with the permit.
    if (wCmdStart.TryGetValue(w.Id, out var startCmdSlot)) {
      ScalarExpression startPath = sAnd(ScalarExpression.NewScalarBoundReference(startCmdSlot, ScalarKind.BooleanKind, "BOOL"), perm);
      // An auto-entry work may also seed itself while the HMI slot is active and no token is
      // present. For product flows, token presence is the OR of token-root expressions over the
      // token-bearing works filtered from all of ir.Works; for other flows, flow occupancy is used
      // instead.
      if (autoEntrySet.Contains(w.Id)) {
        Tuple<string, string> flowKey = new Tuple<string, string>(w.SystemName, w.FlowName);
        ScalarExpression tokenSeedNow = (SetModule.Contains(flowKey, productFlows) ? sOrAll(ListModule.Map(new TokenPositiveExpressionBuilder(wTokenRoot), ListModule.Filter(new TokenBearingFilter(tokenBearingWorkIds), ir.Works))) : FlowOccupiedExpr(ir, wGoingSnap, wFinishSnap, wTailSnap, byWorkId, w, null));
        ScalarExpression entryResetCond = hmiSlot;
        seeds = FSharpList<ScalarExpression>.Cons(SimplifyOr(startPath, sAnd(entryResetCond, sNot(tokenSeedNow))), FSharpList<ScalarExpression>.Empty);
      }
      else {
        seeds = FSharpList<ScalarExpression>.Cons(startPath, FSharpList<ScalarExpression>.Empty);
      }
    }
    else {
      seeds = FSharpList<ScalarExpression>.Empty;
    }

    // Choose keeps only the API rounds for which ApiCommandGate yields a term for this work.
    FSharpList<ScalarExpression> apiSeeds = ListModule.Choose(new ApiCommandGate(apiCmdInByRound, w, perm), ir.ApiRounds);
    FSharpList<ScalarExpression> perSeeds;
    // Origin entry works are seeded by the permit alone, but only when an origin flow exists.
    if (hasOriginFlow && SetModule.Contains(w.Id, originSummary.OriginEntries)) {
      perSeeds = FSharpList<ScalarExpression>.Cons(perm, FSharpList<ScalarExpression>.Empty);
    }
    else {
      perSeeds = FSharpList<ScalarExpression>.Empty;
    }

    FSharpList<ScalarExpression> tokenOnly = ListModule.Append(seeds, ListModule.Append(apiSeeds, perSeeds));
    // Start term: the work must be idle, and at least one of the command, auto-entry, API or
    // origin-entry seeds must hold.
    ScalarExpression h = sAnd(wIdle, sOrAll(tokenOnly));
    // The selector receives wIdle and the edge-consumed cache, so building edge guards can declare
    // new consumed-round variables as a side effect.
    FSharpFunc<IrEdgeGroup, FSharpOption<ScalarExpression>> projector = new IncomingEdgeGuardSelector(ir, usedNames, vars, wGoingSnap, wFinishSnap, wExecId, wTokenRoot, productFlows, tokenBearingWorkIds, byWorkId, edgeConsumedSym, w, wIdle);
    FSharpList<ScalarExpression> edgeTerms = ListModule.Choose(projector, incomingEdgesForGuardGate);
    ScalarExpression fromIncomingEdges = sOrAll(edgeTerms);
    // The state-relevance OR always includes the going snapshot; the tail snapshot, latch memory
    // and manual jog term are added only when they exist for this work.
    ListCollector<ScalarExpression> refs = default;
    refs.Add(ScalarExpression.NewScalarBoundReference(wGoingSnap[w.Id], ScalarKind.BooleanKind, "BOOL"));
    if (wTailSnap.TryGetValue(w.Id, out var tsSlot)) {
      refs.Add(ScalarExpression.NewScalarBoundReference(tsSlot, ScalarKind.BooleanKind, "BOOL"));
    }

    // This call can itself declare the latch variable, so building the gates also settles whether
    // the work has a latch.
    FSharpOption<string> latch = GetOrCreateLatchMemory(ir, usedNames, vars, workSid, wLatchMem, w);
    if (latch != null) {
      refs.Add(ScalarExpression.NewScalarBoundReference(latch.Value, ScalarKind.BooleanKind, "BOOL"));
    }

    if (wJogReq.TryGetValue(w.Id, out var jogAdm)) {
      // The jog term requires manual mode, healthy communication and the work's jog request
      // together.
      FSharpList<ScalarExpression> jogTerms = FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(hmiModeManual, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(hmiCommOk, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(jogAdm, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty)));
      refs.Add(sAndAll(jogTerms));
    }

    ScalarExpression stateRelevant = sOrAll(refs.Close());
    // The tuple order is fixed as (start term, incoming-edge term, state relevance);
    // ApplyCommandWhenOk reads Item1 and Item2 by position.
    return new Tuple<ScalarExpression, ScalarExpression, ScalarExpression>(h, fromIncomingEdges, stateRelevant);
  }

  /// <summary>
  /// Forcing the Lazy evaluates the gate tuple. When the work has a command admission variable, the
  /// incoming-edge term is suppressed whenever the start term and admission are both true;
  /// otherwise the edge term passes through unchanged.
  /// </summary>
  internal static ScalarExpression ApplyCommandWhenOk(Dictionary<string, string> wCmdWhenOk, IrWork w, Lazy<Tuple<ScalarExpression, ScalarExpression, ScalarExpression>> gatesLazy, Unit unitVar0) {
    Tuple<ScalarExpression, ScalarExpression, ScalarExpression> gates = gatesLazy.Value;
    ScalarExpression fromIn = gates.Item2;
    ScalarExpression h = gates.Item1;
    if (wCmdWhenOk.TryGetValue(w.Id, out var admVar)) {
      return sAnd(fromIn, sNot(sAnd(h, ScalarExpression.NewScalarBoundReference(admVar, ScalarKind.BooleanKind, "BOOL"))));
    }
    else {
      return fromIn;
    }
  }

  /// <summary>
  /// Adds to acc the work ids of finish snapshots that are referenced under an even number of "not"
  /// operators, matched case-insensitively. Only "and" and "or" are descended into, and any other
  /// binary operator stops the walk for that branch. For example, in not(A and B) where A is a
  /// finish snapshot, A is reached with negated set to true and is skipped, whereas not(not A)
  /// collects it.
  /// </summary>
  internal static void CollectFinishSnapshotWorkIds(FSharpMap<string, string> finishSnapToWorkId, bool negated, HashSet<string> acc, ScalarExpression expr) {
    while (true) {
      if (expr.IsScalarLiteral) {
        return;
      }
      else if (expr.IsScalarUnary) {
        ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)expr;
        if (unary.Item1.Equals("not", StringComparison.OrdinalIgnoreCase)) {
          negated = (negated == false);
        }

        expr = unary.Item2;
      }
      else if (expr.IsScalarBinary) {
        ScalarExpression.ScalarBinary binary = (ScalarExpression.ScalarBinary)expr;
        string op = binary.Item1.ToLowerInvariant();
        if (string.Equals(op, "and") || string.Equals(op, "or")) {
          CollectFinishSnapshotWorkIds(finishSnapToWorkId, negated, acc, binary.Item2);
          expr = binary.Item3;
        }
        else {
          return;
        }
      }
      else {
        // Leaves that are not bound references are treated as plain ScalarReference nodes.
        string nm = expr.IsScalarBoundReference ? ((ScalarExpression.ScalarBoundReference)expr).Item1 : ((ScalarExpression.ScalarReference)expr).Item;
        if (negated == false) {
          if (finishSnapToWorkId.TryGetValue(nm, out var value)) {
            acc.Add(value);
          }
        }

        return;
      }
    }
  }

  /// <summary>
  /// Linear scan using ordinal string equality; a node whose TailOrNull is null marks the end of
  /// the F# list, so an empty list returns false.
  /// </summary>
  internal static bool ContainsName<T>(string p, T e, FSharpList<string> xs1) {
    while (true) {
      if (xs1.TailOrNull == null) {
        return false;
      }

      FSharpList<string> xt = xs1.TailOrNull;
      string item = xs1.HeadOrDefault;
      if (string.Equals(p, item)) {
        return true;
      }
      else {
        xs1 = xt;
      }
    }
  }

  /// <summary>
  /// Same ordinal linear scan as ContainsName.
  /// </summary>
  internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1) {
    while (true) {
      if (xs1.TailOrNull == null) {
        return false;
      }

      FSharpList<string> xt = xs1.TailOrNull;
      string item = xs1.HeadOrDefault;
      if (string.Equals(value, item)) {
        return true;
      }
      else {
        xs1 = xt;
      }
    }
  }

  /// <summary>
  /// A work with no while variable gets a literal true, so the condition adds no restriction.
  /// </summary>
  internal static ScalarExpression GetWhileCondition(Dictionary<string, string> wWhileOk, string wid) {
    if (wWhileOk.TryGetValue(wid, out var v)) {
      return ScalarExpression.NewScalarBoundReference(v, ScalarKind.BooleanKind, "BOOL");
    }
    else {
      return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
    }
  }

  /// <summary>
  /// Unlike the while and when lookups, a missing interlock yields None rather than a literal true.
  /// </summary>
  internal static FSharpOption<ScalarExpression> GetOptionalIlkCondition(Dictionary<string, string> wIlkOk, string wid) {
    if (wIlkOk.TryGetValue(wid, out var v)) {
      return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(v, ScalarKind.BooleanKind, "BOOL"));
    }
    else {
      return null;
    }
  }

  internal static ScalarExpression GetWhenCondition(Dictionary<string, string> wWhenOk, string wid) {
    if (wWhenOk.TryGetValue(wid, out var v)) {
      return ScalarExpression.NewScalarBoundReference(v, ScalarKind.BooleanKind, "BOOL");
    }
    else {
      return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
    }
  }

  /// <summary>
  /// A command-specific when variable takes precedence; otherwise lookup falls back to the plain
  /// when condition, and then to literal true.
  /// </summary>
  internal static ScalarExpression GetWhenOrCommandCondition(Dictionary<string, string> wWhenOk, Dictionary<string, string> wCmdWhenOk, string wid) {
    if (wCmdWhenOk.TryGetValue(wid, out var cv)) {
      return ScalarExpression.NewScalarBoundReference(cv, ScalarKind.BooleanKind, "BOOL");
    }
    else {
      return GetWhenCondition(wWhenOk, wid);
    }
  }

  /// <summary>
  /// Same precedence as for when: the command while variable first, then the plain while condition,
  /// and then literal true.
  /// </summary>
  internal static ScalarExpression GetWhileOrCommandCondition(Dictionary<string, string> wWhileOk, Dictionary<string, string> wCmdWhileOk, string wid) {
    if (wCmdWhileOk.TryGetValue(wid, out var cv)) {
      return ScalarExpression.NewScalarBoundReference(cv, ScalarKind.BooleanKind, "BOOL");
    }
    else {
      return GetWhileCondition(wWhileOk, wid);
    }
  }

  /// <summary>
  /// The command interlock takes precedence; otherwise the plain interlock is used, which may be
  /// None.
  /// </summary>
  internal static FSharpOption<ScalarExpression> GetOptionalIlkOrCommandCondition(Dictionary<string, string> wIlkOk, Dictionary<string, string> wCmdIlkOk, string wid) {
    if (wCmdIlkOk.TryGetValue(wid, out var cv)) {
      return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(cv, ScalarKind.BooleanKind, "BOOL"));
    }
    else {
      return GetOptionalIlkCondition(wIlkOk, wid);
    }
  }
}
