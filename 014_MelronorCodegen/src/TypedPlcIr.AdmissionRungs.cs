/*
 * Builds the PLC admission logic for a called target work, meaning the conditions under which it
 * may be entered and may keep running. CompileCallAdmission gathers the target's peer mutex
 * guards, zone occupancy expressions, a sibling-reservation OR and a flag for arithmetic
 * conditions. It packs them with a fresh admission cache into a curried closure.
 * CompileAdmissionRungs appends the entry-summary and hold-summary variables and rungs to the
 * shared usedNames, vars and rungs collections, advancing mathStepSeq through the guarded assigns.
 * It then caches the two symbol names per reuse flag. Its when, while and interlock steps run in
 * that order because each later gate is built on the earlier result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;
using Microsoft.FSharp.Linq.RuntimeHelpers;
using Microsoft.FSharp.Reflection;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    /// <summary>
    /// Returns the pair (entry summary symbol, hold summary symbol) for target tid. It keys
    /// admCache on reuseComp, so one closure produces at most two variants per target: one for the
    /// R tag and one for the N tag.
    /// </summary>
    internal static global::System.Tuple<string, string> CompileAdmissionRungs(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, string globalGateSym, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wCmdWhenOk, Dictionary<string, string> wCmdWhileOk, Dictionary<string, string> wCmdIlkOk, Dictionary<string, string> wFaultHs03, FSharpMap<string, string> productCommandWorks, Dictionary<string, ScalarExpression> compiledWhenMap, Dictionary<string, ScalarExpression> compiledWhileMap, Dictionary<string, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap, string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, Dictionary<string, FSharpMap<string, string>> workTokMapById, Dictionary<string, FSharpList<string>> wIlkClauseSyms, Dictionary<string, FSharpMap<string, string>> cmdWorkTokMapById, string tid, string rTag, IrWork targetCmd, string tSid, bool tgtHasCheckedMath, ScalarExpression anyReqExpr, Dictionary<bool, global::System.Tuple<string, string>> admCache, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, bool reuseComp)
    {
        global::System.Tuple<string, string> value;
        // A cache hit skips every emission step, so repeated calls for the same reuse flag add no
        // duplicate variables or rungs.
        if (admCache.TryGetValue(reuseComp, out value))
        {
            return value;
        }
        // The base gate needs the target to be idle. For a work whose FlowName is
        // "__api_boundary__", only the going snapshot must be false. For any other work, both the
        // going and the finish snapshots must be false.
        ScalarExpression scalarExpression = (string.Equals("__api_boundary__", targetCmd.FlowName) ? sNot(ScalarExpression.NewScalarBoundReference(wGoingSnap[tid], ScalarKind.BooleanKind, "BOOL")) : sAnd(sNot(ScalarExpression.NewScalarBoundReference(wGoingSnap[tid], ScalarKind.BooleanKind, "BOOL")), sNot(ScalarExpression.NewScalarBoundReference(wFinishSnap[tid], ScalarKind.BooleanKind, "BOOL"))));
        ScalarExpression scalarExpression2 = scalarExpression;
        // Without checked math, the when and while conditions are still resolved through the same
        // helpers, but no rung is written. The method returns empty names and does not store them
        // in admCache, so this path runs again on every call.
        if (!tgtHasCheckedMath)
        {
            _ = (MapModule.ContainsKey(tid, productCommandWorks) ? GetWhenOrCommandCondition(wWhenOk, wCmdWhenOk, tid) : GetWhenCondition(wWhenOk, tid));
            _ = (MapModule.ContainsKey(tid, productCommandWorks) ? AndInterlockOrCommandOk(wIlkOk, wCmdIlkOk, GetWhileOrCommandCondition(wWhileOk, wCmdWhileOk, tid), tid) : AndInterlockOk(wIlkOk, GetWhileCondition(wWhileOk, tid), tid));
            return new Tuple<string, string>("", "");
        }
        // Command works look up their token map by command first and fall back to the plain work
        // map. Other works use only the plain map. When no map is found, an empty map is used, so
        // RemapSymbols gets nothing to rename.
        bool flag = productCommandWorks.ContainsKey(tid);
        FSharpMap<string, string> value2;
        FSharpMap<string, string> map;
        if (flag)
        {
            if (cmdWorkTokMapById.TryGetValue(tid, out value2))
            {
                map = value2;
            }
            else if (workTokMapById.TryGetValue(tid, out value2))
            {
                map = value2;
            }
            else
            {
                map = MapModule.Empty<string, string>();
            }
        }
        else
        {
            if (workTokMapById.TryGetValue(tid, out value2))
            {
                map = value2;
            }
            else
            {
                map = MapModule.Empty<string, string>();
            }
        }
        // The R or N tag is part of every generated variable name. This keeps the reuse and
        // non-reuse variants from colliding in usedNames. For example, with tSid "S1", rTag "r0"
        // and reuseComp true, the when variable becomes "C_S1_r0_R_TWHEN".
        string admTag = (reuseComp ? "R" : "N");
        // The entry gate starts as the conjunction of five terms: the idle check, the request
        // expression, the global gate symbol, the HMI execution permit for this command, and the
        // negated fault snapshot.
        ScalarExpression when2 = sAndAll(FSharpList<ScalarExpression>.Cons(scalarExpression2, FSharpList<ScalarExpression>.Cons(anyReqExpr, FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(globalGateSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, targetCmd), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wFaultHs03[tid], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Empty))))));
        ScalarExpression whenExpr;
        // An arithmetic when condition is not inlined. It is captured in its own BOOL variable,
        // initialised TRUE, through a guarded assign so that math errors are routed to the error
        // symbols.
        if (compiledWhenMap.TryGetValue(tid, out var value3) && HasArithmetic(value3))
        {
            ScalarExpression whenManifest = value3;
            string text = AddPlcVariable(usedNames, vars, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("C_%s_%s_%s_TWHEN")), tSid, rTag, admTag), "BOOL", "TRUE", "local", tid, $"{targetCmd.SourceName} · B2 피호출 입장 산술검사", "BRANCH_CAPTURE", null, tid);
            // The guard passed here is the entry gate before the when term is added, so the
            // arithmetic runs only while the other entry terms already hold.
            EmitGuardedAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B2", text, RemapSymbols(map, whenManifest), when2, FSharpOption<IrWork>.Some(targetCmd), $"{targetCmd.SourceName} B2 피호출 입장 조건");
            whenExpr = ScalarExpression.NewScalarBoundReference(text, ScalarKind.BooleanKind, "BOOL");
        }
        else
        {
            // A non-arithmetic when uses the precomputed when-ok symbols, taking the command form
            // for product command works.
            whenExpr = ((!flag) ? GetWhenCondition(wWhenOk, tid) : GetWhenOrCommandCondition(wWhenOk, wCmdWhenOk, tid));
        }
        // From this point the entry gate includes the when result. Both the while capture and the
        // entry summary rung use this extended gate.
        when2 = sAnd(when2, whenExpr);
        string text2;
        ScalarExpression scalarExpression3;
        // The while condition follows the same pattern as when. Its arithmetic is captured in a
        // TWH variable, guarded by the extended entry gate.
        if (compiledWhileMap.TryGetValue(tid, out var value4) && HasArithmetic(value4))
        {
            ScalarExpression whileManifest = value4;
            text2 = AddPlcVariable(usedNames, vars, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("C_%s_%s_%s_TWH")), tSid, rTag, admTag), "BOOL", "TRUE", "local", tid, $"{targetCmd.SourceName} · B2 피호출 유지 산술검사", "BRANCH_CAPTURE", null, tid);
            EmitGuardedAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B2", text2, RemapSymbols(map, whileManifest), when2, FSharpOption<IrWork>.Some(targetCmd), $"{targetCmd.SourceName} B2 피호출 유지 조건");
            scalarExpression3 = ScalarExpression.NewScalarBoundReference(text2, ScalarKind.BooleanKind, "BOOL");
        }
        else
        {
            scalarExpression3 = ((!flag) ? GetWhileCondition(wWhileOk, tid) : GetWhileOrCommandCondition(wWhileOk, wCmdWhileOk, tid));
        }
        ScalarExpression whileExpr = scalarExpression3;
        // whileHoldExpr joins the full entry gate and the while result. Each interlock clause
        // compiler receives it as the gate for its own emitted logic.
        ScalarExpression whileHoldExpr = sAnd(when2, whileExpr);
        ScalarExpression scalarExpression4;
        // The per-clause path is used only when the compiled interlock list for tid is non-empty
        // and at least one entry matches InterlockExistsPredicate. MapIndexed gives each clause
        // its index, and the results are ANDed together.
        if (compiledEffWorkIlkMap.TryGetValue(tid, out var value5) && !value5.IsEmpty && ListModule.Exists<Tuple<IrInterlockSpec, ScalarExpression>>(InterlockExistsPredicate.Instance, value5))
        {
            FSharpList<Tuple<IrInterlockSpec, ScalarExpression>> list = value5;
            List<ScalarExpression> list2 = new List<ScalarExpression>();
            scalarExpression4 = sAndAll(ListModule.MapIndexed<Tuple<IrInterlockSpec, ScalarExpression>, ScalarExpression>(new IlkClauseCompiler(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, wCmdIlkOk, wIlkClauseSyms, tid, rTag, targetCmd, tSid, mathStepSeq, globalGateSymbolOpt, flag, map, admTag, whileHoldExpr, list2), list));
        }
        else
        {
            // Otherwise the stored interlock-ok symbol is used, in command form for command works.
            // If there is no stored symbol, it defaults to a TRUE literal, so a target without
            // interlocks does not block the hold summary.
            scalarExpression4 = (flag ? Operators.DefaultArg(GetOptionalIlkOrCommandCondition(wIlkOk, wCmdIlkOk, tid), ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true))) : Operators.DefaultArg(GetOptionalIlkCondition(wIlkOk, tid), ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true))));
        }
        ScalarExpression whenIlkExpr = scalarExpression4;
        // Both summary variables are declared before their rungs are added, with names that differ
        // only in the TWOK and TWIOK suffixes.
        string text3 = AddPlcVariable(usedNames, vars, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("C_%s_%s_%s_TWOK")), tSid, rTag, admTag), "BOOL", "TRUE", "local", tid, $"{targetCmd.SourceName} · B2 피호출 입장종합", "BRANCH_CAPTURE", null, tid);
        string text4 = AddPlcVariable(usedNames, vars, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("C_%s_%s_%s_TWIOK")), tSid, rTag, admTag), "BOOL", "TRUE", "local", tid, $"{targetCmd.SourceName} · B2 피호출 유지종합", "BRANCH_CAPTURE", null, tid);
        // The entry summary is the base gate ANDed with the when result.
        // The hold summary is while AND interlock and does not repeat the base gate.
        AddPlcRung(rungs, "B2", text3, when2, null, "ASSIGN", FSharpOption<IrWork>.Some(targetCmd), $"{targetCmd.SourceName} B2 피호출 입장종합");
        AddPlcRung(rungs, "B2", text4, sAnd(whileExpr, whenIlkExpr), null, "ASSIGN", FSharpOption<IrWork>.Some(targetCmd), $"{targetCmd.SourceName} B2 피호출 유지종합");
        // The result is stored before it is returned, so the next call with the same reuseComp
        // value takes the early return.
        admCache[reuseComp] = new Tuple<string, string>(text3, text4);
        return new Tuple<string, string>(text3, text4);
    }

    /// <summary>
    /// Prepares admission data for target tid and returns a curried function over work, call spec,
    /// string and bool. All values are captured in a CallAdmissionClosure, including an admission
    /// cache that every invocation of that closure shares.
    /// </summary>
    internal static FSharpFunc<IrWork, FSharpFunc<IrCallSpec, FSharpFunc<string, FSharpFunc<bool, ScalarExpression>>>> CompileCallAdmission(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, string globalGateSym, Dictionary<string, string> workSid, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTokenRoot, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wCmdWhenOk, Dictionary<string, string> wCmdWhileOk, Dictionary<string, string> wCmdIlkOk, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wTailSnap, FSharpMap<string, string> productCommandWorks, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokMeas, FSharpMap<string, IrWork> byWorkId, Dictionary<string, ScalarExpression> compiledWhenMap, Dictionary<string, ScalarExpression> compiledWhileMap, Dictionary<string, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap, Dictionary<string, ScalarExpression> compiledSkipMap, string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, FSharpSet<string> globalTokRefs, Dictionary<string, FSharpMap<string, string>> workTokMapById, Dictionary<string, FSharpList<string>> wIlkClauseSyms, Dictionary<string, FSharpMap<string, string>> cmdWorkTokMapById, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string tid, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>> siblings, string rTag, FSharpSet<string> ignorePeersInCc)
    {
        IrWork irWork = byWorkId[tid];
        string targetSid = workSid[tid];
        // Peers are the partners of tid from every mutex, joined with the passive system resource
        // peers. Duplicates are removed and tid itself is filtered out, so a work never guards
        // against itself.
        FSharpList<string> source = ListModule.Filter<string>(new ExcludeSelfFilter(tid), ListModule.Distinct<string>(Operators.op_Append<string>(ListModule.Collect<IrMutex, string>(new MutexPartnerLookup2(tid), ir.Mutexes), ListModule.Map<IrWork, string>(PeerSymbolSelector.Instance, PassiveSystemResources.peers(ir, tid)))));
        // Each remaining peer is turned into one guard expression. The builder reads the going,
        // finish, token root and tail snapshots, together with the reservation maps, and skips
        // peers listed in ignorePeersInCc.
        FSharpList<ScalarExpression> color = ListModule.Map<string, ScalarExpression>(new ReservedPeerGuardBuilder(wGoingSnap, wFinishSnap, wTokenRoot, wTailSnap, byWorkId, callReserved, reservedThisScan, ignorePeersInCc), source);
        // Zone mutexes are processed with their index, and Choose drops any zone for which the
        // builder returns no expression. The builder also receives the shared name, variable and
        // rung collections.
        FSharpList<ScalarExpression> zoneExprs = ListModule.Choose<Tuple<int, IrZoneMutex>, ScalarExpression>(new ZoneCallOccupancyBuilder(usedNames, vars, rungs, wGoingSnap, callReserved, reservedThisScan, tid, rTag, ignorePeersInCc, targetSid), ListModule.Indexed<IrZoneMutex>(ir.ZoneMutexes));
        bool flag;
        ScalarExpression whenManifest;
        ScalarExpression whileManifest;
        FSharpList<Tuple<IrInterlockSpec, ScalarExpression>> value;
        // The checked-math flag is true when either the compiled when or the compiled while
        // condition contains arithmetic. Because of short-circuiting, the while map is consulted
        // only if the when check fails.
        if ((compiledWhenMap.TryGetValue(tid, out whenManifest) && HasArithmetic(whenManifest)) || (compiledWhileMap.TryGetValue(tid, out whileManifest) && HasArithmetic(whileManifest)))
        {
            flag = true;
        }
        else if (compiledEffWorkIlkMap.TryGetValue(tid, out value))
        {
            flag = ListModule.Exists<Tuple<IrInterlockSpec, ScalarExpression>>(InterlockConditionFilter.Instance, value);
        }
        else
        {
            flag = false;
        }
        // The reserved flags of all sibling calls are ORed into one expression.
        ScalarExpression scalarExpression = sOrAll(ListModule.Map<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, ScalarExpression>(ReservedFlagBuilder.Instance, siblings));
        // A new cache is created for each CompileCallAdmission call, so cached admission symbols
        // are never shared between targets or separate preparations.
        Dictionary<bool, global::System.Tuple<string, string>> admCache = new Dictionary<bool, global::System.Tuple<string, string>>();
        return new CallAdmissionClosure(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, globalGateSym, workSid, tokMeasByName, wGoingSnap, wFinishSnap, wWhenOk, wWhileOk, wIlkOk, wCmdWhenOk, wCmdWhileOk, wCmdIlkOk, wFaultHs03, productCommandWorks, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, compiledWhenMap, compiledWhileMap, compiledEffWorkIlkMap, compiledSkipMap, hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, globalTokRefs, workTokMapById, wIlkClauseSyms, cmdWorkTokMapById, callReserved, reservedThisScan, mathStepSeq, globalGateSymbolOpt, tid, rTag, ignorePeersInCc, irWork, targetSid, color, zoneExprs, flag, scalarExpression, admCache);
    }
}
