using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using CallSiteRecord = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string>>;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    private static ScalarExpression BoolRef(string sym) => ScalarExpression.NewScalarBoundReference(sym, ScalarKind.BooleanKind, "BOOL");

    /// <summary>
    /// Like AndInterlockOk, but a product command's own interlock flag, when it has one, takes the
    /// place of the work-level flag (see GetOptionalIlkOrCommandCondition).
    /// </summary>
    internal static ScalarExpression AndInterlockOrCommandOk(Dictionary<string, string> wIlkOk, Dictionary<string, string> wCmdIlkOk, ScalarExpression cond, string wid)
    {
      FSharpOption<ScalarExpression> ilk = GetOptionalIlkOrCommandCondition(wIlkOk, wCmdIlkOk, wid);
      return ilk == null ? cond : sAnd(cond, ilk.Value);
    }

    /// <summary>
    /// A work counts as accumulated while its causal or its call accumulator bit is set; a work
    /// with neither gives FALSE.
    /// </summary>
    internal static ScalarExpression AccumulatorActiveExpr(Dictionary<string, string> wCausalAcc, Dictionary<string, string> wCallAcc, string wid)
    {
      var terms = new List<ScalarExpression>();
      if (wCausalAcc.TryGetValue(wid, out string causal))
      {
        terms.Add(BoolRef(causal));
      }
      if (wCallAcc.TryGetValue(wid, out string call))
      {
        terms.Add(BoolRef(call));
      }
      return sOrAll(ListModule.OfSeq(terms));
    }

    /// <summary>
    /// A peer's busy-or-reserved guard. Peers in ignorePeersInCc are arbitrated within the same
    /// component, so their reservation is left out and only their going snapshot counts.
    /// </summary>
    internal static ScalarExpression BuildPeerGoingOrReservedExpr(Dictionary<string, string> wGoingSnap, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, FSharpSet<string> ignorePeersInCc, string pid)
    {
      if (SetModule.Contains(pid, ignorePeersInCc))
      {
        return BoolRef(wGoingSnap[pid]);
      }
      return BuildGoingOrReservedExpr(wGoingSnap, callReserved, reservedThisScan, pid);
    }

    /// <summary>
    /// The run permit of a work when the project has an origin flow: origin works run while
    /// homing is on or requested, every other work while auto run is on (or auto ready); both
    /// drop on stop, hold, emergency stop or any fault.
    /// </summary>
    internal static ScalarExpression OriginFlowExecPermit(string hmiPbEstop, string hmiPbManual, string hmiPbStop, string hmiPbHold, string hmiStHoming, string hmiStAutoReady, string hmiStAutoRun, string hmiStHold, string hmiAnyFault, ScalarExpression hmiHomReqExpr, IrWork w, Unit unitVar)
    {
      FSharpList<ScalarExpression> common = ListModule.OfArray(new[] { sNot(BoolRef(hmiPbEstop)), sNot(BoolRef(hmiPbStop)), sNot(BoolRef(hmiAnyFault)) });
      if (w.IsOriginWork)
      {
        return sAndAll(FSharpList<ScalarExpression>.Cons(SimplifyOr(BoolRef(hmiStHoming), hmiHomReqExpr), common));
      }
      return sAndAll(FSharpList<ScalarExpression>.Cons(SimplifyOr(BoolRef(hmiStAutoRun), BoolRef(hmiStAutoReady)), FSharpList<ScalarExpression>.Cons(sNot(BoolRef(hmiPbHold)), FSharpList<ScalarExpression>.Cons(sNot(BoolRef(hmiStHold)), FSharpList<ScalarExpression>.Cons(sNot(BoolRef(hmiPbManual)), common)))));
    }

    /// <summary>
    /// A flow holds a token while any of its works is going, finished or in its tail (snapshots).
    /// </summary>
    internal static ScalarExpression FlowOccupiedExpr(ControlProjectIr ir, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTailSnap, FSharpMap<string, IrWork> byWorkId, IrWork w, Unit unitVar)
    {
      var terms = new List<ScalarExpression>();
      foreach (IrWork fw in ir.Works)
      {
        if (!string.Equals(fw.SystemName, w.SystemName) || !string.Equals(fw.FlowName, w.FlowName) || !byWorkId.ContainsKey(fw.Id))
        {
          continue;
        }
        terms.Add(BoolRef(wGoingSnap[fw.Id]));
        terms.Add(BoolRef(wFinishSnap[fw.Id]));
        if (wTailSnap.TryGetValue(fw.Id, out string tail))
        {
          terms.Add(BoolRef(tail));
        }
      }
      return sOrAll(ListModule.OfSeq(terms));
    }

    /// <summary>
    /// A product field value read from sym: tri-state fields are DINT codes, the others keep
    /// their PLC kind.
    /// </summary>
    internal static ScalarExpression ProductFieldValueExpression(HashSet<string> productFieldIsTriBool, string field, ScalarKind kind, string sym)
    {
      if (productFieldIsTriBool.Contains(field))
      {
        return ScalarExpression.NewScalarBoundReference(sym, ScalarKind.IntegerKind, "DINT");
      }
      return ScalarExpression.NewScalarBoundReference(sym, plcScalarKind(kind), plcTypeOfKind(kind));
    }

    /// <summary>
    /// The caller's product fields go with the call only to product command targets, and only
    /// when the project has static token fields.
    /// </summary>
    internal static void EmitCallProductFieldRungs(List<PlcRungSpec> rungs, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, FSharpMap<string, string> productCommandWorks, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokOwn, Dictionary<Tuple<string, string>, string> wTokMeas, Dictionary<Tuple<string, string>, string> wTokWm, string stage, IrWork w, IrWork targetCmd, IrWork obsWork, string grantSym)
    {
      if (hasStaticTokenFields && MapModule.ContainsKey(targetCmd.Id, productCommandWorks))
      {
        AddProductFieldTransferRungs(rungs, productFieldIsTriBool, tokMeasByName, declaredProductFieldList, wTokField, wTokOwn, wTokMeas, wTokWm, stage, w, targetCmd, obsWork, grantSym, null);
      }
    }

    /// <summary>The ids of the works a schedulable item acts on.</summary>
    internal static FSharpSet<string> ChoiceWorkIds(FSharpMap<string, IrWork> byWorkId, FSharpChoice<IrWork, IrEdgeGroup> item)
    {
      if (item is FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2 edge)
      {
        return VendorUserFbIr.EdgeWorkIdSet(byWorkId, edge.Item);
      }
      return SetModule.Singleton(((FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2)item).Item.Id);
    }

    /// <summary>The endpoint references an edge group holds; a work holds none.</summary>
    internal static FSharpSet<string> ChoiceSharedIds<T>(FSharpChoice<T, IrEdgeGroup> item)
    {
      if (item is FSharpChoice<T, IrEdgeGroup>.Choice2Of2 edge)
      {
        return VendorUserFbIr.EdgeEndpointKeySet(edge.Item);
      }
      return SetModule.Empty<string>();
    }

    /// <summary>
    /// Task a's eligibility to win against task tid: its B2 eligibility flag, TRUE when a has no
    /// flag or is not a known work.
    /// </summary>
    internal static ScalarExpression mutexEligibilityExpr(FSharpMap<string, IrWork> byWorkId, Dictionary<string, string> b2EligByTid, string a, string tid)
    {
      if (byWorkId.ContainsKey(a) && b2EligByTid.TryGetValue(a, out string elig))
      {
        return BoolRef(elig);
      }
      return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
    }

    /// <summary>
    /// The sense clause of a sibling call: its qualifier flag while the call runs (its active
    /// flag), when it has one; a call that does not run holds nothing back.
    /// </summary>
    [Serializable]
    internal sealed class CallSenseQualChooser : FSharpFunc<CallSiteRecord, FSharpOption<ScalarExpression>>
    {
      public Dictionary<string, string> callSenseQual;
      public FSharpList<CallSiteRecord> siblings;

      internal CallSenseQualChooser(Dictionary<string, string> callSenseQual, FSharpList<CallSiteRecord> siblings)
      {
        this.callSenseQual = callSenseQual;
        this.siblings = siblings;
      }

      public override FSharpOption<ScalarExpression> Invoke(CallSiteRecord rec)
      {
        if (callSenseQual.TryGetValue(rec.Item2.CallId, out string sym))
        {
          return FSharpOption<ScalarExpression>.Some(SimplifyOr(sNot(BoolRef(rec.Item7)), BoolRef(sym)));
        }
        return null;
      }
    }

    /// <summary>A variable of the given role, or (with a suffix) one whose name ends with it.</summary>
    [Serializable]
    internal sealed class RoleSuffixMatch : FSharpFunc<PlcVarSpec, bool>
    {
      public string role;
      public FSharpOption<string> suffixOpt;

      internal RoleSuffixMatch(string role, FSharpOption<string> suffixOpt)
      {
        this.role = role;
        this.suffixOpt = suffixOpt;
      }

      public override bool Invoke(PlcVarSpec v)
      {
        return string.Equals(v.Role, role) || (suffixOpt != null && v.Name.EndsWith(suffixOpt.Value, StringComparison.Ordinal));
      }
    }

    /// <summary>A jog binding of this work whose request symbol is declared.</summary>
    [Serializable]
    internal sealed class JogBindingMatcher : FSharpFunc<HmiJogTagBinding, bool>
    {
      public FSharpSet<string> declared;
      public IrWork w;

      internal JogBindingMatcher(FSharpSet<string> declared, IrWork w)
      {
        this.declared = declared;
        this.w = w;
      }

      public override bool Invoke(HmiJogTagBinding jb)
      {
        return string.Equals(jb.WorkId, w.Id) && SetModule.Contains(jb.JogReqSymbol, declared);
      }
    }

    /// <summary>A condition ANDed with the work's going symbol.</summary>
    [Serializable]
    internal sealed class AndWithGoingSymbol : FSharpFunc<ScalarExpression, ScalarExpression>
    {
      public string goingSym;

      internal AndWithGoingSymbol(string goingSym)
      {
        this.goingSym = goingSym;
      }

      public override ScalarExpression Invoke(ScalarExpression cond)
      {
        return sAnd(BoolRef(goingSym), cond);
      }
    }

    internal sealed partial class CaptureTraceFormatter
    {
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        return new StringChainLevel2I(this.Inner.Invoke(arg10));
      }
    }

    internal sealed partial class FlowTokenRungEmitter
    {
      /// <summary>
      /// For a product flow, declares the flow's token-present flag and the rung that sets it while
      /// any of its works holds a positive token; other flows give None.
      /// </summary>
      public override FSharpOption<Tuple<Tuple<string, string>, string>> Invoke(Tuple<int, Tuple<Tuple<string, string>, FSharpList<IrWork>>> tupledArg)
      {
        int idx = tupledArg.Item1;
        Tuple<string, string> flowKey = tupledArg.Item2.Item1;
        FSharpList<IrWork> works = tupledArg.Item2.Item2;
        if (!SetModule.Contains(flowKey, productFlows))
        {
          return null;
        }
        string label = flowKey.Item1 + "." + flowKey.Item2;
        string sym = AddPlcVariable(usedNames, vars, "FLOW_" + idx.ToString(System.Globalization.CultureInfo.InvariantCulture) + "_HAS_TOKEN", "BOOL", "FALSE", "local", label, label + " · 토큰 존재", "FLOW_TOKEN", null, "");
        AddPlcRung(rungs, "B0", sym, sOrAll(ListModule.Map(new TokenPositiveTest(wTokenRoot), works)), null, "ASSIGN", null, label + " 토큰 존재");
        return FSharpOption<Tuple<Tuple<string, string>, string>>.Some(Tuple.Create(flowKey, sym));
      }
    }

    internal sealed partial class MathGateClosureA
    {
      /// <summary>
      /// Interlock idx of the work: a clause with token references or arithmetic is evaluated into
      /// its own capture flag (work token map applied) while the work is state-relevant; any other
      /// clause is used as it is.
      /// </summary>
      public override ScalarExpression Invoke(int idx, Tuple<IrInterlockSpec, ScalarExpression> tupledArg)
      {
        ScalarExpression g = tupledArg.Item2;
        if (!ReferencesAnyTarget(globalTokRefs, g) && !HasArithmetic(g))
        {
          return g;
        }
        FSharpMap<string, string> map = cmdTokMapOpt != null ? cmdTokMapOpt.Value : workTokMap;
        string sym = AddPlcVariable(usedNames, vars, "W_" + sid + "_ILK_" + idx.ToString(System.Globalization.CultureInfo.InvariantCulture), "BOOL", "TRUE", "local", Work.QualifiedId, Work.SourceName + " · 인터록#" + idx.ToString(System.Globalization.CultureInfo.InvariantCulture) + " 토큰조건", "BRANCH_CAPTURE", null, Work.Id);
        cSymList.Add(sym);
        EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B2", sym, RemapSymbols(map, g), FSharpOption<ScalarExpression>.Some(gatesLazy.Value.Item3), "ASSIGN", FSharpOption<IrWork>.Some(Work), Work.SourceName + " 인터록 토큰조건", true);
        return BoolRef(sym);
      }
    }

    internal sealed partial class MathGateClosureB
    {
      /// <summary>
      /// The command-side counterpart of MathGateClosureA: the clause is mapped through the command
      /// token map and its capture flag is also recorded in cmdSoFar.
      /// </summary>
      public override ScalarExpression Invoke(int idx, Tuple<IrInterlockSpec, ScalarExpression> tupledArg)
      {
        ScalarExpression g = tupledArg.Item2;
        if (!ReferencesAnyTarget(globalTokRefs, g) && !HasArithmetic(g))
        {
          return g;
        }
        string sym = AddPlcVariable(usedNames, vars, "W_" + sid + "_CMD_ILK_" + idx.ToString(System.Globalization.CultureInfo.InvariantCulture), "BOOL", "TRUE", "local", Work.QualifiedId, Work.SourceName + " · 명령 인터록#" + idx.ToString(System.Globalization.CultureInfo.InvariantCulture) + " 토큰조건", "BRANCH_CAPTURE", null, Work.Id);
        cSymList.Add(sym);
        cmdSoFar.Add(sym);
        EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B2", sym, RemapSymbols(cmdMap, g), FSharpOption<ScalarExpression>.Some(gatesLazy.Value.Item3), "ASSIGN", FSharpOption<IrWork>.Some(Work), Work.SourceName + " 명령 인터록 토큰조건", true);
        return BoolRef(sym);
      }
    }

    public sealed partial class CanonicalHmiSymbolTable
    {
      public bool Equals(CanonicalHmiSymbolTable obj, IEqualityComparer comp)
      {
        if (object.ReferenceEquals(obj, null))
        {
          return false;
        }
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.workRows, obj.workRows)
          && this.hmiPlanValue.Equals(obj.hmiPlanValue, comp)
          && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.declaredNames, obj.declaredNames);
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        return obj is CanonicalHmiSymbolTable other && (object.ReferenceEquals(this, other) || this.Equals(other, comp));
      }

      public bool Equals(CanonicalHmiSymbolTable obj)
      {
        return object.ReferenceEquals(this, obj) || this.Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
      }

      public override bool Equals(object obj)
      {
        return obj is CanonicalHmiSymbolTable other && this.Equals(other);
      }
    }
  }
}
