using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using CallSiteRecord = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string>>;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Resolves a canonical reference text: "token.&lt;field&gt;" goes to the product field
    /// symbols, every other reference through the symbol table, work finish flags and work groups.
    /// </summary>
    internal static Tuple<ScalarExpression, ScalarKind> ResolveReferenceScalar(ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, string scope, string rawRef)
    {
      if (rawRef.StartsWith("token.", StringComparison.Ordinal))
      {
        return ResolveProductFieldRef(usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, rawRef, null);
      }
      return ResolveSymbolicReference(ir, wFinishSnap, allEntries, orderedWorksForRef, scope, rawRef, null);
    }

    /// <summary>
    /// A reference with its bracketed instance indices removed, e.g. "Line[2].Cell.X" gives
    /// "Line.Cell.X", so an indexed reference also matches its class-level symbol.
    /// </summary>
    internal static string NormalizeReference(string reference)
    {
      return System.Text.RegularExpressions.Regex.Replace(reference, @"\[[^\]]+\]", "");
    }

    /// <summary>
    /// (holds, negated) for a token reference. Both sides require the field to be measured, so an
    /// unmeasured field makes "x" and "not x" both false. A tri-state field holds 1 or 0.
    /// </summary>
    internal static Tuple<ScalarExpression, ScalarExpression> BuildTokenReferencePair(ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, string scope, string refText, Unit unitVar)
    {
      string field = refText.Substring(6);
      ScalarExpression value = ResolveProductFieldRef(usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, refText, null).Item1;
      if (!tokMeasByName.TryGetValue(field, out string measSym))
      {
        return Tuple.Create(value, sNot(value));
      }
      ScalarExpression meas = ScalarExpression.NewScalarBoundReference(measSym, ScalarKind.BooleanKind, "BOOL");
      if (productFieldIsTriBool.Contains(field))
      {
        ScalarExpression code = ScalarExpression.NewScalarBoundReference(productFieldsByName[field].Item2, ScalarKind.IntegerKind, "DINT");
        return Tuple.Create(
          sAnd(meas, ScalarExpression.NewScalarBinary("==", code, ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(1)))),
          sAnd(meas, ScalarExpression.NewScalarBinary("==", code, ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)))));
      }
      return Tuple.Create(sAnd(meas, value), sAnd(meas, sNot(value)));
    }

    /// <summary>
    /// Symbol map that sends the global product field and measured symbols to work wid's local
    /// token copies. Empty without static token fields.
    /// </summary>
    internal static FSharpMap<string, string> BuildTokenFieldOverrides(Dictionary<string, string> tokMeasByName, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokMeas, string wid)
    {
      FSharpMap<string, string> map = MapModule.Empty<string, string>();
      if (!hasStaticTokenFields)
      {
        return map;
      }
      foreach (Tuple<string, ScalarKind, string> f in declaredProductFieldList)
      {
        var key = Tuple.Create(wid, f.Item1);
        if (wTokField.TryGetValue(key, out string localSym))
        {
          map = map.Add(f.Item3, localSym);
        }
        if (tokMeasByName.TryGetValue(f.Item1, out string measSym) && wTokMeas.TryGetValue(key, out string localMeas))
        {
          map = map.Add(measSym, localMeas);
        }
      }
      return map;
    }

    /// <summary>
    /// Copies the observed work's local token fields to the calling work while captureSym holds.
    /// Only fields the observed work owns are copied; the copy takes over ownership, the measured
    /// and the mask flag.
    /// </summary>
    internal static void PropagateTokenFields(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> workSid, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, FSharpMap<string, string> productCommandWorks, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokOwn, Dictionary<Tuple<string, string>, string> wTokMeas, Dictionary<Tuple<string, string>, string> wTokWm, string stage, string suffix, string captureSym, IrWork work, IrWork callee, IrWork observed)
    {
      if (!hasStaticTokenFields || string.Equals(work.Id, observed.Id))
      {
        return;
      }
      FSharpOption<IrWork> owner = FSharpOption<IrWork>.Some(work);
      foreach (Tuple<string, ScalarKind, string> f in declaredProductFieldList)
      {
        string pf = f.Item1;
        var src = Tuple.Create(observed.Id, pf);
        var dst = Tuple.Create(work.Id, pf);
        if (!wTokField.ContainsKey(src) || !wTokField.ContainsKey(dst))
        {
          continue;
        }
        ScalarKind kind = productFieldIsTriBool.Contains(pf) ? ScalarKind.IntegerKind : plcScalarKind(f.Item2);
        string dt = productFieldIsTriBool.Contains(pf) ? "DINT" : plcTypeOfKind(f.Item2);
        FSharpOption<ScalarExpression> gate = FSharpOption<ScalarExpression>.Some(sAnd(ScalarExpression.NewScalarBoundReference(captureSym, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(wTokOwn[src], ScalarKind.BooleanKind, "BOOL")));
        string label = work.SourceName + " ← " + observed.SourceName + " token." + pf + " 전달(" + suffix + ")";
        AddPlcRung(rungs, stage, wTokField[dst], ScalarExpression.NewScalarBoundReference(wTokField[src], kind, dt), gate, "ASSIGN", owner, label);
        AddPlcRung(rungs, stage, wTokOwn[dst], ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)), gate, "ASSIGN", owner, label + " 보유");
        AddPlcRung(rungs, stage, wTokMeas[dst], ScalarExpression.NewScalarBoundReference(wTokMeas[src], ScalarKind.BooleanKind, "BOOL"), gate, "ASSIGN", owner, label + " 측정");
        AddPlcRung(rungs, stage, wTokWm[dst], ScalarExpression.NewScalarBoundReference(wTokWm[src], ScalarKind.BooleanKind, "BOOL"), gate, "ASSIGN", owner, label + " 마스크");
      }
    }

    /// <summary>
    /// The condition ANDed with the work's interlock permit, when it has one.
    /// </summary>
    internal static ScalarExpression AndInterlockOk(Dictionary<string, string> wIlkOk, ScalarExpression cond, string wid)
    {
      FSharpOption<ScalarExpression> ilk = GetOptionalIlkCondition(wIlkOk, wid);
      return ilk == null ? cond : sAnd(cond, ilk.Value);
    }

    /// <summary>
    /// The policy a call site runs its target with: the call's own action when it names one, else
    /// the target's effective policy.
    /// </summary>
    internal static ActionPolicy ResolveCallSitePolicy(ControlProjectIr ir, IrWork caller, IrCallSpec callSpec, IrWork target)
    {
      if (callSpec.ActionOpt != null)
      {
        return callSpec.ActionOpt.Value;
      }
      return CodegenEngine.effectiveWorkActionPolicy(ir, target);
    }

    /// <summary>
    /// A generated name that is a reserved PLC word cannot name an instance.
    /// </summary>
    internal static bool badInstancePath(string name)
    {
      return reservedPlcWords.Contains(name.ToUpperInvariant());
    }

    /// <summary>
    /// Lowers the arithmetic of expr into one temporary per operation. Each operation is checked
    /// before it is evaluated: a zero divisor latches the division fault, an integer result outside
    /// DINT latches the overflow fault. A failed check sets catchVarName and skips the evaluation.
    /// </summary>
    internal static ScalarExpression LowerScalarExpression(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, string stage, FSharpOption<IrWork> ownerOpt, string ownerWid, string labelPrefix, FSharpOption<ScalarExpression> evalGateOpt, FSharpOption<ScalarExpression> faultLatchGateOpt, string stepMark, string catchVarName, FSharpRef<int> localIdx, ScalarExpression expr)
    {
      if (!HasArithmetic(expr))
      {
        return expr;
      }
      ScalarExpression Lower(ScalarExpression e) => LowerScalarExpression(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, tokSymToMeasSym, mathResMeasGate, stage, ownerOpt, ownerWid, labelPrefix, evalGateOpt, faultLatchGateOpt, stepMark, catchVarName, localIdx, e);
      ScalarExpression I(int v) => ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(v));
      ScalarExpression Bin(string op, ScalarExpression a, ScalarExpression b) => ScalarExpression.NewScalarBinary(op, a, b);

      string op;
      FSharpList<ScalarExpression> operands;
      ScalarExpression rebuilt;
      if (expr is ScalarExpression.ScalarUnary unary)
      {
        ScalarExpression a = Lower(unary.Item2);
        op = unary.Item1;
        operands = FSharpList<ScalarExpression>.Cons(a, FSharpList<ScalarExpression>.Empty);
        rebuilt = ScalarExpression.NewScalarUnary(op, a);
        if (!string.Equals(op, "-"))
        {
          return rebuilt;
        }
      }
      else if (expr is ScalarExpression.ScalarBinary binary)
      {
        ScalarExpression a = Lower(binary.Item2);
        ScalarExpression b = Lower(binary.Item3);
        op = binary.Item1;
        operands = ListModule.OfArray(new[] { a, b });
        rebuilt = Bin(op, a, b);
        if (!(op == "+" || op == "-" || op == "*" || op == "/" || op == "%"))
        {
          return rebuilt;
        }
      }
      else
      {
        return expr;
      }

      ScalarKind kind = GetPlcScalarKind(expr);
      bool isInt = kind.Equals(ScalarKind.IntegerKind);
      ScalarExpression x = operands.Head;
      ScalarExpression y = operands.Tail.IsEmpty ? null : operands.Tail.Head;
      ScalarExpression zero = isInt ? I(0) : ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(0.0f));
      ScalarExpression div0 = null;
      ScalarExpression overflow = null;
      if (y == null)
      {
        // Negating the most negative DINT has no DINT result.
        if (isInt) { overflow = Bin("==", x, I(int.MinValue)); }
      }
      else if (op == "/" || op == "%")
      {
        div0 = Bin("==", y, zero);
        if (isInt && op == "/") { overflow = sAnd(Bin("==", x, I(int.MinValue)), Bin("==", y, I(-1))); }
      }
      else if (isInt && op == "+")
      {
        overflow = SimplifyOr(sAnd(Bin(">", y, I(0)), Bin(">", x, Bin("-", I(int.MaxValue), y))), sAnd(Bin("<", y, I(0)), Bin("<", x, Bin("-", I(int.MinValue), y))));
      }
      else if (isInt && op == "-")
      {
        overflow = SimplifyOr(sAnd(Bin("<", y, I(0)), Bin(">", x, Bin("+", I(int.MaxValue), y))), sAnd(Bin(">", y, I(0)), Bin("<", x, Bin("+", I(int.MinValue), y))));
      }
      else if (isInt && op == "*")
      {
        overflow = sOrAll(ListModule.OfArray(new[] {
          sAndAll(ListModule.OfArray(new[] { Bin(">", x, I(0)), Bin(">", y, I(0)), Bin(">", x, Bin("/", I(int.MaxValue), y)) })),
          sAndAll(ListModule.OfArray(new[] { Bin(">", x, I(0)), Bin("<", y, I(0)), Bin("<", y, Bin("/", I(int.MinValue), x)) })),
          sAndAll(ListModule.OfArray(new[] { Bin("<", x, I(0)), Bin(">", y, I(0)), Bin("<", x, Bin("/", I(int.MinValue), y)) })),
          sAndAll(ListModule.OfArray(new[] { Bin("<", x, I(0)), Bin("<", y, I(0)), Bin("<", x, Bin("/", I(int.MaxValue), y)) })) }));
      }

      localIdx.contents = localIdx.contents + 1;
      string idx = localIdx.contents.ToString(System.Globalization.CultureInfo.InvariantCulture);
      ScalarExpression catchRef = ScalarExpression.NewScalarBoundReference(catchVarName, ScalarKind.BooleanKind, "BOOL");
      ScalarExpression Gated(ScalarExpression c) => evalGateOpt == null ? c : sAnd(evalGateOpt.Value, c);
      ScalarExpression Latched(ScalarExpression c) => faultLatchGateOpt == null ? c : sAnd(faultLatchGateOpt.Value, c);
      ScalarExpression T = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
      if (div0 != null)
      {
        AddPlcRung(rungs, stage, catchVarName, T, FSharpOption<ScalarExpression>.Some(Gated(div0)), "BRANCH_CAPTURE", ownerOpt, labelPrefix + " 0 나눗셈 포착 " + idx);
        AddPlcRung(rungs, stage, errMathDiv0Sym, T, FSharpOption<ScalarExpression>.Some(Latched(Gated(div0))), "ASSIGN", ownerOpt, labelPrefix + " 0 나눗셈 래치 " + idx);
      }
      if (overflow != null)
      {
        // A division by zero is already caught, so the overflow test is not evaluated for it.
        ScalarExpression ovf = div0 == null ? overflow : sAnd(sNot(div0), overflow);
        AddPlcRung(rungs, stage, catchVarName, T, FSharpOption<ScalarExpression>.Some(Gated(ovf)), "BRANCH_CAPTURE", ownerOpt, labelPrefix + " 오버플로 포착 " + idx);
        AddPlcRung(rungs, stage, errMathOverflowSym, T, FSharpOption<ScalarExpression>.Some(Latched(Gated(ovf))), "ASSIGN", ownerOpt, labelPrefix + " 오버플로 래치 " + idx);
      }
      string dt = plcTypeOfKind(kind);
      string resSym = AddPlcVariable(usedNames, vars, "MATH_" + stepMark + "_R" + idx, dt, isInt ? "0" : "0.0", "local", "", labelPrefix + " 산술 결과 " + idx, "BRANCH_CAPTURE", null, ownerWid);
      AddPlcRung(rungs, stage, resSym, rebuilt, FSharpOption<ScalarExpression>.Some(Gated(sNot(catchRef))), "ASSIGN", ownerOpt, labelPrefix + " 산술 " + idx);
      // The result is measured only when every token operand is measured.
      var measTerms = new List<ScalarExpression>();
      foreach (ScalarExpression o in operands)
      {
        if (o is ScalarExpression.ScalarBoundReference r)
        {
          if (tokSymToMeasSym.TryGetValue(r.Item1, out string measSym)) { measTerms.Add(ScalarExpression.NewScalarBoundReference(measSym, ScalarKind.BooleanKind, "BOOL")); }
          else if (mathResMeasGate.TryGetValue(r.Item1, out ScalarExpression g)) { measTerms.Add(g); }
        }
      }
      if (measTerms.Count > 0)
      {
        mathResMeasGate[resSym] = sAndAll(ListModule.OfSeq(measTerms));
      }
      return ScalarExpression.NewScalarBoundReference(resSym, kind, dt);
    }

    /// <summary>
    /// Edge groups that start their targets: resets and self cycles are left out.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
    {
      public override bool Invoke(IrEdgeGroup ed) => !ed.IsReset && !ed.IsSelfCycle;

      internal static readonly EdgeGroupFilter Shared = new EdgeGroupFilter();
    }

    /// <summary>
    /// The work refs an edge group starts.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupEndpointRefsSelector : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
      public override FSharpList<string> Invoke(IrEdgeGroup ed) => ListModule.Map(FSharpFunc<EndpointItem, string>.FromConverter(t => t.Ref), ed.Targets);

      internal static readonly EdgeGroupEndpointRefsSelector Shared = new EdgeGroupEndpointRefsSelector();
    }

    /// <summary>
    /// A work started by an edge is no self-starting entry, once any active-system work is
    /// started by an edge.
    /// </summary>
    [Serializable]
    internal sealed class ActiveWorkFlowPredicate : FSharpFunc<IrWork, bool>
    {
      public FSharpSet<string> inboundRefs;
      public bool hasInbound;

      internal ActiveWorkFlowPredicate(FSharpSet<string> inboundRefs, bool hasInbound)
      {
        this.inboundRefs = inboundRefs;
        this.hasInbound = hasInbound;
      }

      public override bool Invoke(IrWork w) => hasInbound && inboundRefs.Contains(w.Id);
    }

    /// <summary>
    /// Calls whose caller may lift into the captured work's system.
    /// </summary>
    [Serializable]
    internal sealed class CallerPolicyFilter : FSharpFunc<CallSiteRecord, bool>
    {
      public ControlProjectIr ir;
      public IrWork w;

      internal CallerPolicyFilter(ControlProjectIr ir, IrWork w)
      {
        this.ir = ir;
        this.w = w;
      }

      public override bool Invoke(CallSiteRecord call) => IrCutRoles.canCallLiftToTargetWork(ir, call.Item1.SystemName, w.SystemName);
    }

    /// <summary>
    /// Liftable calls that latch their target.
    /// </summary>
    [Serializable]
    internal sealed class LatchCallerPredicate : FSharpFunc<CallSiteRecord, bool>
    {
      public ControlProjectIr ir;
      public IrWork w;

      internal LatchCallerPredicate(ControlProjectIr ir, IrWork w)
      {
        this.ir = ir;
        this.w = w;
      }

      public override bool Invoke(CallSiteRecord call) =>
        IrCutRoles.canCallLiftToTargetWork(ir, call.Item1.SystemName, w.SystemName)
        && call.Item2.ActionOpt != null && call.Item2.ActionOpt.Value.IsActionLatch;
    }

    [Serializable]
    internal sealed class ActionOptionSelector : FSharpFunc<CallSiteRecord, FSharpOption<ActionPolicy>>
    {
      public override FSharpOption<ActionPolicy> Invoke(CallSiteRecord call) => call.Item2.ActionOpt;

      internal static readonly ActionOptionSelector Instance = new ActionOptionSelector();
    }

    internal sealed partial class CallSiteTextFunction
    {
      /// <summary>
      /// The call site's policy key, as FormatActionPolicy renders it.
      /// </summary>
      public override string Invoke(CallSiteRecord call) => FormatActionPolicy(ResolveCallSitePolicy(ControlIr, call.Item1, call.Item2, Work));
    }

    /// <summary>
    /// A call that runs the work under a policy of its own keeps it from completing in the scan it
    /// starts while the call is active.
    /// </summary>
    [Serializable]
    internal sealed class CallClauseGuard : FSharpFunc<CallSiteRecord, FSharpOption<ScalarExpression>>
    {
      public ControlProjectIr ir;
      public IrWork w;

      internal CallClauseGuard(ControlProjectIr ir, IrWork w)
      {
        this.ir = ir;
        this.w = w;
      }

      public override FSharpOption<ScalarExpression> Invoke(CallSiteRecord call)
      {
        ActionPolicy pol = ResolveCallSitePolicy(ir, call.Item1, call.Item2, w);
        if (pol.Equals(ActionPolicy.NewActionNormal(null), LanguagePrimitives.GenericEqualityComparer))
        {
          return null;
        }
        return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(call.Item7, ScalarKind.BooleanKind, "BOOL"));
      }
    }
  }
}
