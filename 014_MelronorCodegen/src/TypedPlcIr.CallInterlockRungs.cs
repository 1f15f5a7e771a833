/*
 * Emits the PLC variables and rungs that arbitrate one work's call into a target command, and
 * builds boolean conditions for while-ok and duration-elapsed checks. EmitCallWithWinGate is the
 * entry point: with a win gate it only captures the grant condition into a pre-branch variable and
 * returns that symbol; without one it hands off to EmitCallInterlockRungs. That method writes the
 * grant, execution-snapshot and self-holding activity rungs, then the product field rungs, and for
 * targets outside productCommandWorks the token entry condition. Rungs are appended to the shared
 * rungs list in section B2, so call order fixes rung order.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    /// <summary>
    /// Writes three B2 rungs in a fixed order, then the product field and token rungs, and always
    /// returns null (F# None). It requires wExecId to hold targetCmd.Id, wGoingSnap to hold w.Id,
    /// and callTgtExecSym and callExecLaunchedSym to hold cb.CallId; a missing key throws
    /// KeyNotFoundException before later rungs are added.
    /// </summary>
    internal static FSharpOption<string> EmitCallInterlockRungs(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wExecId, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wSkipWhen, FSharpMap<string, string> productCommandWorks, FSharpList<System.Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<System.Tuple<string, string>, string> wTokField, Dictionary<System.Tuple<string, string>, string> wTokOwn, Dictionary<System.Tuple<string, string>, string> wTokMeas, Dictionary<System.Tuple<string, string>, string> wTokWm, Dictionary<string, ScalarExpression> compiledWhenMap, Dictionary<string, ScalarExpression> compiledWhileMap, Dictionary<string, FSharpList<System.Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap, Dictionary<string, ScalarExpression> compiledSkipMap, FSharpSet<string> globalTokRefs, Dictionary<string, FSharpList<string>> wIlkClauseSyms, Dictionary<string, string> callTgtExecSym, Dictionary<string, string> callExecLaunchedSym, IrWork w, IrCallSpec cb, IrWork targetCmd, IrWork obsWork, string grantSym, string actSym, string doneSym, ScalarExpression grantCondExpr, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, Unit unitVar)
    {
        // grantSym is assigned the raw grant condition, and the rungs below read grantSym rather
        // than grantCondExpr.
        AddPlcRung(rungs, "B2", grantSym, grantCondExpr, null, "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new ArbitrationFormatter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 공용호출 중재 승인"))), w.SourceName, targetCmd.SourceName));
        // Copies the target's DINT execution id into this call's snapshot symbol, with a reference
        // to grantSym passed as the rung's added condition argument.
        AddPlcRung(rungs, "B2", callTgtExecSym[cb.CallId], ScalarExpression.NewScalarBoundReference(wExecId[targetCmd.Id], ScalarKind.IntegerKind, "DINT"), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(grantSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new SnapshotFormatter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 기동회차 스냅샷"))), w.SourceName, targetCmd.SourceName));
        // Self-holding activity: actSym = going-snapshot AND NOT done AND (grant OR (actSym AND
        // launched)). Example: after the grant drops, actSym stays TRUE only if it was already
        // TRUE and the target execution is launched. Done turning TRUE, or the going snapshot
        // turning FALSE, resets it.
        AddPlcRung(rungs, "B2", actSym, sAnd(ScalarExpression.NewScalarBoundReference(wGoingSnap[w.Id], ScalarKind.BooleanKind, "BOOL"), sAnd(sNot(ScalarExpression.NewScalarBoundReference(doneSym, ScalarKind.BooleanKind, "BOOL")), SimplifyOr(ScalarExpression.NewScalarBoundReference(grantSym, ScalarKind.BooleanKind, "BOOL"), sAnd(ScalarExpression.NewScalarBoundReference(actSym, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(callExecLaunchedSym[cb.CallId], ScalarKind.BooleanKind, "BOOL"))))), null, "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new SelfHoldFormatter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 호출 진행 자기유지"))), w.SourceName, targetCmd.SourceName));
        // Product field rungs are written for every call on this path, in section B2 with
        // grantSym, before any token entry condition.
        EmitCallProductFieldRungs(
			rungs,
			productFieldIsTriBool,
			tokMeasByName,
			productCommandWorks,
			declaredProductFieldList,
			hasStaticTokenFields,
			wTokField,
			wTokOwn,
			wTokMeas,
			wTokWm,
			"B2",
			w,
			targetCmd,
			obsWork,
			grantSym);

        // Only targets absent from productCommandWorks get a token entry condition; product
        // command targets get only the field rungs above.
        if (MapModule.ContainsKey<string, string>(targetCmd.Id, productCommandWorks))
        {
        }
        else
        {
            // The target's own id is passed as the work id, so the token entry condition is built
            // for targetCmd and keyed on grantSym.
            EmitTokenEntryCondition(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, tokMeasByName, wWhenOk, wWhileOk, wIlkOk, wSkipWhen, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, compiledWhenMap, compiledWhileMap, compiledEffWorkIlkMap, compiledSkipMap, globalTokRefs, wIlkClauseSyms, mathStepSeq, globalGateSymbolOpt, "B2", grantSym, targetCmd, targetCmd.Id);
        }

        return null;
    }

    /// <summary>
    /// Chooses between two call shapes. Only whether winGateOpt is Some is tested; its value is not
    /// read. tSid and sibIdx only shape the pre-branch variable's requested name.
    /// </summary>
    internal static FSharpOption<string> EmitCallWithWinGate(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wExecId, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wSkipWhen, FSharpMap<string, string> productCommandWorks, FSharpList<System.Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<System.Tuple<string, string>, string> wTokField, Dictionary<System.Tuple<string, string>, string> wTokOwn, Dictionary<System.Tuple<string, string>, string> wTokMeas, Dictionary<System.Tuple<string, string>, string> wTokWm, Dictionary<string, ScalarExpression> compiledWhenMap, Dictionary<string, ScalarExpression> compiledWhileMap, Dictionary<string, FSharpList<System.Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap, Dictionary<string, ScalarExpression> compiledSkipMap, FSharpSet<string> globalTokRefs, Dictionary<string, FSharpList<string>> wIlkClauseSyms, Dictionary<string, string> callTgtExecSym, Dictionary<string, string> callExecLaunchedSym, FSharpOption<string> winGateOpt, string tSid, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, int sibIdx, IrWork w, IrCallSpec cb, IrWork targetCmd, IrWork obsWork, string grantSym, string actSym, string doneSym, ScalarExpression grantCondExpr)
    {
        // F# None arrives as null, so this branch falls through to the full interlock emission
        // below.
        if (winGateOpt == null)
        {
        }
        else
        {
            HashSet<string> hashSets = usedNames;
            List<PlcVarSpec> list = vars;
            // Declares a BOOL local initialised to FALSE and tagged BRANCH_CAPTURE, with cb.CallId
            // and w.Id passed as its references. For tSid "T3" and sibIdx 2 the requested name is
            // CALL_T3_PRE_2; preSym holds whatever name AddPlcVariable returns.
            string preSym = AddPlcVariable(hashSets, list, FSharpFunc<string, int>.InvokeFast<string>(new PreBranchSymbolFormatter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("CALL_%s_PRE_%d"))), tSid, sibIdx), "BOOL", "FALSE", "local", cb.CallId, FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new PreArbitrationCaptionFormatter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 공용호출 사전중재"))), w.SourceName, targetCmd.SourceName), "BRANCH_CAPTURE", null, w.Id);
            // Only the grant condition is captured here; the grant, snapshot, activity, product
            // field and token rungs are not written on this path.
            AddPlcRung(rungs, "B2", preSym, grantCondExpr, null, "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new PreArbitrationRungFormatter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 공용호출 사전중재"))), w.SourceName, targetCmd.SourceName));
            // Returning Some gives the caller the pre-branch symbol; the other path returns None.
            return FSharpOption<string>.Some(preSym);
        }
        // The final null argument stands for F# unit.
        return EmitCallInterlockRungs(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, productFieldIsTriBool, tokMeasByName, wGoingSnap, wExecId, wWhenOk, wWhileOk, wIlkOk, wSkipWhen, productCommandWorks, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokOwn, wTokMeas, wTokWm, compiledWhenMap, compiledWhileMap, compiledEffWorkIlkMap, compiledSkipMap, globalTokRefs, wIlkClauseSyms, callTgtExecSym, callExecLaunchedSym, w, cb, targetCmd, obsWork, grantSym, actSym, doneSym, grantCondExpr, mathStepSeq, globalGateSymbolOpt, null);
    }

    /// <summary>
    /// Builds the effective while-ok for wid. It takes the while condition from wWhileOk and joins
    /// it with wIlkOk through AndInterlockOk. It then ANDs the result with a call-level while-ok
    /// BOOL when callWhileOkByTarget registers one for wid.
    /// </summary>
    internal static ScalarExpression BuildWhileOkCondition2(Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> callWhileOkByTarget, string wid)
    {
        ScalarExpression scalarExpression = AndInterlockOk(wIlkOk, GetWhileCondition(wWhileOk, wid), wid);
        // With no entry for wid, the base expression is returned unchanged.
        if (!callWhileOkByTarget.TryGetValue(wid, out var callWhileOkSym))
        {
            return scalarExpression;
        }
        return sAnd(scalarExpression, ScalarExpression.NewScalarBoundReference(callWhileOkSym, ScalarKind.BooleanKind, "BOOL"));
    }

    /// <summary>
    /// Returns the condition under which w's duration counts as elapsed, normally ELAPSED &gt;= DUR
    /// compared as DINT symbols. For api boundary flows with several callers, conditions from some
    /// callers are ORed in and can satisfy it before the time runs out.
    /// </summary>
    internal static ScalarExpression BuildDurationElapsedCondition(Dictionary<string, string> wElapsed, Dictionary<string, string> wDurSym, FSharpMap<string, FSharpList<System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, System.Tuple<string>>>> callsByTarget, IrWork w)
    {
        // A zero or negative effective duration means no wait, so the result is literal TRUE. In
        // that case wElapsed and wDurSym are not read, so they need entries for w.Id only when the
        // duration is positive.
        if (ClosedInitialGuard.effectiveClosedDurationMs(w) <= 0)
        {
            return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
        }
        ScalarExpression scalarExpression = ScalarExpression.NewScalarBinary(">=", ScalarExpression.NewScalarBoundReference(wElapsed[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarBoundReference(wDurSym[w.Id], ScalarKind.IntegerKind, "DINT"));
        // Only flows whose name starts with "__api_boundary__" (ordinal, case-sensitive) look at
        // their callers; all others return the plain comparison.
        if (!w.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal))
        {
            return scalarExpression;
        }

        // TryFind yields null (None) when callsByTarget has no callers for w.
        var source = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>>(w.Id, callsByTarget);

        if (source != null)
        {
            FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>> callers = source.Value;
            // Zero or one caller leaves the plain comparison in place.
            if (callers.Length > 1)
            {
                // Choose keeps only the callers for which SensorOrSingleton yields a condition, in
                // caller order.
                FSharpList<ScalarExpression> conditions = ListModule.Choose<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, ScalarExpression>(EmptyConditionFunction.SensorOrSingleton, callers);
                // The OR is added only when some but not all callers yield a condition. Example: 3
                // callers yielding 1 condition c gives c OR elapsed; 3 of 3 or 0 of 3 leave the
                // plain comparison.
                if (!conditions.IsEmpty && conditions.Length < callers.Length)
                {
                    return SimplifyOr(sOrAll(conditions), scalarExpression);
                }
            }
        }

        return scalarExpression;
    }
}
