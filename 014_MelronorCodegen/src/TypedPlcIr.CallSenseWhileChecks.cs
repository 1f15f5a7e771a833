/*
 * Emits PLC variables and rungs for a target work: a combined sensor-arrival flag for its calls, a
 * combined call-hold condition, and token-based entry conditions. It also provides helpers that
 * resolve a call branch condition into a plain expression or a captured boolean, build a "going or
 * reserved this scan" expression, and test list membership. The emitters do not return their
 * output. They append to the shared `usedNames`, `vars` and `rungs` collections and record the
 * symbols they create in the lookup dictionaries, so later steps reuse a symbol instead of
 * declaring it again.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Appends up to two ASSIGN rungs for work `tid`: a SENSE_QUAL flag that ANDs the sensor
        /// clauses chosen from `siblings`, and a CALL_WHILE_OK flag that ANDs every hold clause
        /// collected from them.
        /// </summary>
        internal static void EmitCallSenseAndWhileChecks(Melronor.Ir.ControlProjectIr ir, Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, Melronor.Ir.ScalarExpression> mathResMeasGate, Dictionary<string, string> workSid, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wMidGoing, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wSenseQual, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokMeas, FSharpMap<string, Melronor.Ir.IrWork> byWorkId, Dictionary<string, Melronor.Ir.ScalarExpression> compiledCallWhileMap, Dictionary<string, string> wLatchMem, FSharpSet<string> globalTokRefs, Dictionary<string, string> callSenseQual, bool isV2FractalCallKernel, Dictionary<string, string> callPolOwnSym, Dictionary<string, string> callLatchSiteOwnSym, Dictionary<string, Melronor.Ir.ScalarExpression> callWhileCheckedExpr, Dictionary<string, string> callWhileOkByTarget, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string stage, string tid, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>> siblings)
        {
            // Both lookups throw if `tid` has no entry in `byWorkId` or `workSid`, so the caller
            // must have registered the work first.
            Melronor.Ir.IrWork w = byWorkId[tid];
            string wSidT = workSid[tid];
            bool needSenseQual;
            string value;
            bool senseQualCheck;
            // A work with no SENSE_QUAL entry always gets the rung. A work that already has one
            // gets it only when its structured IO specs declare no inputs and the stored symbol is
            // exactly the default `W_{sid}_SENSE_QUAL` name; otherwise the existing symbol is left
            // as it is.
            if (wSenseQual.TryGetValue(tid, out value))
            {
                if (StructuredIoSpec.parseSpecs(w.IoSpecs).Inputs.IsEmpty)
                {
                    senseQualCheck = string.Equals(value, $"W_{wSidT}_SENSE_QUAL");
                }
                else
                {
                    senseQualCheck = false;
                }
            }
            else
            {
                senseQualCheck = true;
            }
            needSenseQual = senseQualCheck;
            FSharpList<Melronor.Ir.ScalarExpression> clauses;
            string sq;
            if (needSenseQual)
            {
                // `Choose` keeps only the siblings for which the chooser returns a clause, so
                // siblings without a sensor contribute nothing.
                clauses = ListModule.Choose<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>, Melronor.Ir.ScalarExpression>(new CallSenseQualChooser(callSenseQual, siblings), siblings);
                // With no clauses, no variable is declared and no rung is emitted.
                if (clauses.IsEmpty)
                {
                }
                else
                {
                    List<PlcRungSpec> senseRungs = rungs;
                    string senseStage = stage;
                    value = null;
                    string senseQualSym;
                    // An existing symbol is reused. Otherwise a new one is declared with an
                    // initial FALSE, and the name `AddPlcVariable` returns, not the requested one,
                    // is recorded in `wSenseQual`.
                    if (wSenseQual.TryGetValue(tid, out value))
                    {
                        senseQualSym = value;
                    }
                    else
                    {
                        sq = AddPlcVariable(usedNames, vars, $"W_{wSidT}_SENSE_QUAL", "BOOL", "FALSE", "local", w.QualifiedId, $"{w.SourceName} · 센서 도착 확인", "SENSE_QUAL", null, tid);
                        wSenseQual[tid] = sq;
                        senseQualSym = sq;
                    }
                    // The flag is assigned the AND of all chosen clauses, so it is true only when
                    // every sibling's sensor clause holds.
                    AddPlcRung(senseRungs, senseStage, senseQualSym, sAndAll(clauses), null, "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), $"{w.SourceName} 호출 센서 종합 확인");
                }
            }
            else
            {
            }
            // `Collect` concatenates the clause lists produced per sibling. The collector gets the
            // same `vars`, `rungs`, name set and dictionaries, so any helper variables and rungs
            // it appends come before the CALL_WHILE_OK rung below.
            clauses = ListModule.Collect<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>, Melronor.Ir.ScalarExpression>(new CallFanoutCollector(ir, ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, workSid, tokMeasByName, wGoingSnap, wMidGoing, wWhileOk, wIlkOk, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, compiledCallWhileMap, wLatchMem, globalTokRefs, isV2FractalCallKernel, callPolOwnSym, callLatchSiteOwnSym, callWhileCheckedExpr, callWhileOkByTarget, mathStepSeq, globalGateSymbolOpt, stage, tid, siblings, w, wSidT), siblings);
            if (clauses.IsEmpty)
            {
            }
            else
            {
                List<PlcRungSpec> whileRungs = rungs;
                string whileStage = stage;
                value = null;
                string whileOkSym;
                // Reusing the symbol from `callWhileOkByTarget` keeps a single hold flag per
                // target, even across repeated calls for the same `tid`.
                if (callWhileOkByTarget.TryGetValue(tid, out value))
                {
                    whileOkSym = value;
                }
                else
                {
                    // The initial value is TRUE, so the hold condition counts as satisfied until
                    // its rung first runs.
                    sq = AddPlcVariable(usedNames, vars, $"W_{workSid[tid]}_CALL_WHILE_OK", "BOOL", "TRUE", "local", w.QualifiedId, $"{w.SourceName} · 호출 유지조건 확인", "WHILE_OK", null, tid);
                    callWhileOkByTarget[tid] = sq;
                    whileOkSym = sq;
                }
                // For example, with two collected clauses a and b, the rung assigns `a AND b` to
                // the flag.
                AddPlcRung(whileRungs, whileStage, whileOkSym, sAndAll(clauses), null, "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), $"{w.SourceName} 호출 유지조건 종합 확인");
            }
        }
        /// <summary>
        /// Refreshes a work's WHEN-ok flag from its product-token fields and emits its interlocks.
        /// It does nothing unless static token fields exist and the work has a global token gate.
        /// </summary>
        internal static void EmitTokenEntryCondition(Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, Melronor.Ir.ScalarExpression> mathResMeasGate, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wSkipWhen, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokMeas, Dictionary<string, Melronor.Ir.ScalarExpression> compiledWhenMap, Dictionary<string, Melronor.Ir.ScalarExpression> compiledWhileMap, Dictionary<string, FSharpList<Tuple<Melronor.Ir.IrInterlockSpec, Melronor.Ir.ScalarExpression>>> compiledEffWorkIlkMap, Dictionary<string, Melronor.Ir.ScalarExpression> compiledSkipMap, FSharpSet<string> globalTokRefs, Dictionary<string, FSharpList<string>> wIlkClauseSyms, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string stage, string condSym, Melronor.Ir.IrWork w, string tokSourceWid)
        {
            if (hasStaticTokenFields && HasGlobalTokenGate(hasStaticTokenFields, compiledWhenMap, compiledWhileMap, compiledEffWorkIlkMap, compiledSkipMap, globalTokRefs, w.Id))
            {
                // Maps token field symbols to the measurement symbols of the token source work
                // `tokSourceWid`; an empty map means there is nothing to rewrite, so the method
                // returns without emitting.
                FSharpMap<string, string> tokFieldMeasVial = BuildTokenFieldOverrides(tokMeasByName, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, tokSourceWid);
                if (tokFieldMeasVial.IsEmpty)
                {
                }
                else
                {
                    Melronor.Ir.ScalarExpression whenBodyIr;
                    bool hasWhenBody = compiledWhenMap.TryGetValue(w.Id, out whenBodyIr);
                    string whenOokVar;
                    bool hasWhenOk = wWhenOk.TryGetValue(w.Id, out whenOokVar);
                    // The WHEN rung is emitted only when a compiled WHEN body and a WHEN-ok
                    // variable both exist, and the body references at least one global token
                    // target.
                    if (hasWhenBody && hasWhenOk && ReferencesAnyTarget(globalTokRefs, whenBodyIr))
                    {
                        // The remapped WHEN body is written into the WHEN-ok variable only while
                        // the boolean `condSym` holds, using the entry-condition flag set on the
                        // last argument.
                        EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, whenOokVar, RemapSymbols(tokFieldMeasVial, whenBodyIr), FSharpOption<Melronor.Ir.ScalarExpression>.Some(Melronor.Ir.ScalarExpression.NewScalarBoundReference(condSym, Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<Melronor.Ir.IrWork>.Some(w), $"{w.SourceName} 품종 입장 조건 갱신", true);
                    }
                    else
                    {
                    }
                    // Interlocks are emitted whether or not the WHEN rung was, as long as the
                    // override map is non-empty.
                    EmitWorkInterlocks(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, tokMeasByName, wWhileOk, wIlkOk, wSkipWhen, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, compiledWhileMap, compiledEffWorkIlkMap, compiledSkipMap, globalTokRefs, wIlkClauseSyms, mathStepSeq, globalGateSymbolOpt, stage, condSym, w, tokSourceWid);
                    return;
                }
                return;
            }
        }
        /// <summary>
        /// Returns the condition for one call branch, or null for none. The token-remapped raw
        /// expression is preferred when it touches global token targets; otherwise the checked
        /// expression `checkedRes1` is used if `checkedRes0` is set.
        /// </summary>
        internal static FSharpOption<Melronor.Ir.ScalarExpression> ResolveBranchCapture(Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, Melronor.Ir.ScalarExpression> mathResMeasGate, Dictionary<string, string> workSid, FSharpSet<string> globalTokRefs, Melronor.Ir.IrWork w, Melronor.Ir.IrCallSpec cb, FSharpMap<string, string> cTokMap, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string suffix, string desc, Melronor.Ir.ScalarExpression gate, bool rawRes0, Melronor.Ir.ScalarExpression rawE, bool checkedRes0, Melronor.Ir.ScalarExpression checkedRes1)
        {
            // Without token mappings, remapping would change nothing, so only the checked
            // expression is considered.
            if (cTokMap.IsEmpty)
            {
                if (checkedRes0)
                {
                    return FSharpOption<Melronor.Ir.ScalarExpression>.Some(checkedRes1);
                }
                else
                {
                    return null;
                }
            }
            else if (rawRes0 && ReferencesAnyTarget(globalTokRefs, rawE))
            {
                Melronor.Ir.ScalarExpression mappedE = RemapSymbols(cTokMap, rawE);
                // An arithmetic condition is not inlined. It is evaluated into a new BOOL capture
                // variable, `C_{sid}_{callIndex}_{suffix}`, initialised to TRUE, by a guarded rung
                // in stage B2 under `gate`, with the math error symbols passed along. Callers then
                // get only a boolean reference.
                if (HasArithmetic(mappedE))
                {
                    HashSet<string> names = usedNames;
                    List<PlcVarSpec> varList = vars;
                    string workSidText = workSid[w.Id];
                    int callIndex = cb.CallIndex;
                    string captureSuffix = suffix;
                    string captured;
                    captured = AddPlcVariable(names, varList, $"C_{workSidText}_{callIndex}_{captureSuffix}", "BOOL", "TRUE", "local", cb.CallId, desc, "BRANCH_CAPTURE", null, w.Id);
                    EmitGuardedAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B2", captured, mappedE, gate, FSharpOption<Melronor.Ir.IrWork>.Some(w), desc);
                    return FSharpOption<Melronor.Ir.ScalarExpression>.Some(Melronor.Ir.ScalarExpression.NewScalarBoundReference(captured, Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
                }
                else
                {
                    // A purely logical remapped expression is returned as it is, without an extra
                    // variable or rung.
                    return FSharpOption<Melronor.Ir.ScalarExpression>.Some(mappedE);
                }
            }
            else if (checkedRes0)
            {
                // Used when the raw expression is absent or does not reference any global token
                // target.
                return FSharpOption<Melronor.Ir.ScalarExpression>.Some(checkedRes1);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Builds `going OR reserved` for work `wid`. The reservation counts only if `wid` has a
        /// reserved symbol and was also reserved during this scan; otherwise a FALSE literal is
        /// OR'ed in.
        /// </summary>
        internal static Melronor.Ir.ScalarExpression BuildGoingOrReservedExpr(Dictionary<string, string> wGoingSnap, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, string wid)
        {
            Melronor.Ir.ScalarExpression other;
            string reservedSym;
            Melronor.Ir.ScalarExpression reservedExpr;
            // For example, a work present in `callReserved` but missing from `reservedThisScan`
            // yields `goingSnap OR FALSE`.
            if (callReserved.TryGetValue(wid, out reservedSym) && reservedThisScan.Contains(wid))
            {
                reservedExpr = Melronor.Ir.ScalarExpression.NewScalarBoundReference(reservedSym, Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
            }
            else
            {
                reservedExpr = Melronor.Ir.ScalarExpression.NewScalarLiteral(Melronor.Ir.ScalarValue.NewBooleanValue(false));
            }
            other = reservedExpr;
            // The `wGoingSnap` indexer throws if `wid` has no snapshot symbol, so one must exist
            // for every work passed in.
            return SimplifyOr(Melronor.Ir.ScalarExpression.NewScalarBoundReference(wGoingSnap[wid], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), other);
        }
        /// <summary>
        /// Walks the F# list iteratively and returns true as soon as an element equals `tid` by
        /// ordinal string comparison. An empty list gives false, and `e` is carried through each
        /// step unchanged.
        /// </summary>
        internal static bool ContainsTargetId<T>(string tid, T e, FSharpList<string> xs1)
        {
            while (true)
            {
                if (!xs1.IsEmpty)
                {
                }
                else
                {
                    return false;
                }
                FSharpList<string> other = xs1;
                FSharpList<string> xs2 = other.TailOrNull;
                string h = other.HeadOrDefault;
                // For example, for `tid` "A" and the list ["B"; "A"], the first pass moves on to
                // the tail and the second pass returns true.
                if (!string.Equals(tid, h))
                {
                    string nextTid = tid;
                    T nextE = e;
                    xs1 = xs2;
                    e = nextE;
                    tid = nextTid;
                    continue;
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
