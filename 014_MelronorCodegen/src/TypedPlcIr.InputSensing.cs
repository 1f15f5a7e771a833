/*
 * Generates the PLC variables and rungs that turn a work's list of sensor input specs into one
 * qualified sensing result written to outQualSym. Each input is bound either to a mapped channel
 * symbol or to a newly declared fallback variable with its own validity rungs. It is then reduced
 * to a boolean branch condition from its range, set or comparison, and validity and raw-change
 * terms are gathered alongside. The sensing policy then selects a latch path with seen memory and
 * a stability timer, a timed debounce path, or a hand-off to EmitContactEdgeRungs. On the first
 * two paths, previous-scan state is saved, and queued actions run, only after the rungs that read
 * them.
 */
#nullable enable
namespace Melronor.Codegen
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Melronor.Core;
    using Melronor.Ir;

    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Works through the shared collections passed in (vars, rungs, usedNames, the validity
        /// tables and obsValidExprBySnapSym) instead of returning them, so the caller sees every
        /// declaration and rung this call adds. The FSharpRef counters are passed on to the
        /// helpers. The returned option names a level-check variable for non-edge contacts on the
        /// latch and debounce paths. It is null for rise and fall contacts there, and otherwise it
        /// is whatever EmitContactEdgeRungs returns.
        /// </summary>
        internal static FSharpOption<string>? EmitInputSensing(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<global::System.String> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, global::System.String errMathDiv0Sym, global::System.String errMathOverflowSym, global::System.String errMathNonFiniteSym, global::System.String errMathFaultSym, global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> tokSymToMeasSym, global::System.Collections.Generic.Dictionary<global::System.String, global::Melronor.Ir.ScalarExpression> mathResMeasGate, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpMap<global::System.String, global::System.String>, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarExpression>> rewriteScalarSyms, global::System.String scanDtSym, global::System.Collections.Generic.HashSet<global::System.String> notApplicableOrUnmeasuredFields, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Tuple<global::Melronor.Ir.ScalarKind, global::System.String>> productFieldsByName, global::System.Collections.Generic.HashSet<global::System.String> productFieldIsTriBool, global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> tokMeasByName, global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> wFinishSnap, global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> inputChannelSyms, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Tuple<global::System.String, global::System.String, global::System.String, global::System.String, global::Melronor.Ir.ScalarKind>> inputValidInfo, global::System.Collections.Generic.List<global::System.Tuple<global::System.String, global::System.String, global::System.String, global::System.String, global::System.String, global::System.String, global::Melronor.Ir.ScalarKind>> inputValidRecords, global::System.Collections.Generic.Dictionary<global::System.String, global::Melronor.Ir.ScalarExpression> obsValidExprBySnapSym, global::System.Collections.Generic.HashSet<global::System.String> usedMxAddrs, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.TypedPlcIr.SymEntry> allEntries, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> orderedWorksForRef, global::System.Collections.Generic.List<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>> edgePulseB0Rungs, global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> edgePulseMap, global::Microsoft.FSharp.Core.FSharpRef<global::System.Int32> mathStepSeq, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.String>> globalGateSymbolOpt, global::Microsoft.FSharp.Core.FSharpRef<global::System.Int32> nextInputValidMxIdx, global::System.String stage, global::System.String prefix, global::System.String tonMsVarName, global::System.String outQualSym, global::System.String fallbackInPrefix, global::System.String qualId, global::System.String displayPrefix, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>? ownerOpt, global::System.String ownerWid, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.AstInputSpec> inputs, global::System.String? scope, global::Microsoft.FSharp.Core.FSharpOption<global::System.String>? contactOpt, global::Melronor.Core.SensingPolicy sensingPolicy, global::Melronor.Ir.ScalarExpression currExecExpr, global::Melronor.Ir.ScalarExpression execIdExpr, global::Melronor.Ir.ScalarExpression completionPermitExpr, global::Melronor.Ir.ScalarExpression cancelOrFaultExpr, global::System.Boolean holdEdgeQual, global::Microsoft.FSharp.Collections.FSharpMap<global::System.String, global::System.String>? tokSymMap)
        {
            // Deferred actions that write previous-scan state for each input. They are invoked
            // only after the policy rungs, so their rungs land after every rung here that reads
            // validOld, validVar or the stored previous raw values.
            var edgePulseJoinLists = new List<FSharpFunc<Unit, Unit>>();
            // Per-input collectors, all filled in input order. branchConds holds one condition per
            // input, validConds the validMx flag (Item2), rawSnapValids the fixed validity
            // variable (Item3), and rawSnapValueEqs one changed-value term per input that has
            // validity info.
            var branchConds = new List<global::Melronor.Ir.ScalarExpression>();
            var validConds = new List<global::Melronor.Ir.ScalarExpression>();
            var rawSnapValids = new List<global::Melronor.Ir.ScalarExpression>();
            var rawSnapValueEqs = new List<global::Melronor.Ir.ScalarExpression>();
            // Pairs every input with its zero-based position, e.g. [a; b] becomes [(0, a); (1,
            // b)]. The index goes into the fallback, _RM_ and _PV_ variable names, so each input's
            // symbols differ.
            var inputEnum = Microsoft.FSharp.Collections.ListModule.Indexed<global::Melronor.Core.AstInputSpec>(inputs);
            // Walks the F# list cell by cell. The empty list is the only cell whose TailOrNull is
            // null, so the loop stops there, and an empty inputs list runs no iterations.
            for (FSharpList<Tuple<int, global::Melronor.Core.AstInputSpec>> inputCursor = inputEnum; !(inputCursor.TailOrNull is null); inputCursor = inputCursor.TailOrNull)
            {
                var indexedInput = inputCursor.HeadOrDefault;
                var inp = indexedInput.Item2;
                var inpIdx = indexedInput.Item1;
                // measKind is the measurement kind from the declared data type. rawKind and
                // rawType are its PLC-side kind and type name, used for the raw reference, the
                // fallback variable and the previous-value variable.
                var measKind = global::Melronor.Ir.IoBindingBuilderV2.scalarKindOfTypeName(inp.DataType);
                var rawKind = plcScalarKind(measKind);
                var rawType = plcTypeOfKind(measKind);
                string? chOpt;
                // Channel addresses beginning with % are upper-cased to give a second, normalised
                // lookup key, e.g. %ix0.1 becomes %IX0.1. Any other channel text is kept as
                // written.
                if (inp.ChannelOpt != null)
                {
                    var inpChanForChan = inp.ChannelOpt.Value;
                    chOpt = (inpChanForChan.StartsWith("%", global::System.StringComparison.Ordinal) ? inpChanForChan.ToUpperInvariant() : inpChanForChan);
                }
                else
                {
                    chOpt = null;
                }

                string? rawOpt;
                if (inp.ChannelOpt != null)
                {
                    var inpChan = inp.ChannelOpt.Value;
                    string? chanSym;
                    // The channel text as written is tried first and the normalised form second.
                    // rawOpt stays null when neither key is in inputChannelSyms.
                    chanSym = inputChannelSyms.TryGetValue(inpChan, out var foundChanSym) ? foundChanSym : null;
                    rawOpt = (chanSym != null) ? chanSym : (chOpt != null ? (inputChannelSyms.TryGetValue(chOpt, out var foundChOptSym) ? foundChOptSym : null) : null);
                }
                else
                {
                    rawOpt = (chOpt != null ? (inputChannelSyms.TryGetValue(chOpt, out var foundFallbackSym) ? foundFallbackSym : null) : null);
                }

                string rawSym;
                // A mapped channel symbol is used directly and gets no validity rungs here. It
                // joins the validity terms below only if inputValidInfo already has an entry for
                // it.
                if (rawOpt != null)
                {
                    rawSym = rawOpt;
                }
                else
                {
                    // Fallback name: the first input keeps a prefix that starts with INPUT_
                    // unchanged, and every other case appends an underscore and the index. For
                    // example, prefix W1_IN at index 2 gives W1_IN_2, W1_IN at index 0 gives
                    // W1_IN_0, and INPUT_A at index 1 gives INPUT_A_1.
                    var rawVarName = inpIdx == 0 && fallbackInPrefix.StartsWith("INPUT_", global::System.StringComparison.Ordinal) ? fallbackInPrefix : (global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Int32, global::System.String>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Int32, global::System.String>>, global::Microsoft.FSharp.Core.Unit, global::System.String, global::System.String, global::System.Tuple<global::System.String, global::System.Int32>>("%s_%d"))).Invoke(fallbackInPrefix).Invoke(inpIdx);
                    // Everything after this refers to the name AddPlcVariable returns, not to
                    // rawVarName.
                    var rawDeclared = AddPlcVariable(usedNames, vars, rawVarName, rawType, formatInitial((ioPlan.StringTable), measKind, null), "input", qualId, displayPrefix + " · 센서입력", "WORK_INPUT", inp.ChannelOpt, ownerWid);
                    DeclareInputValid(usedNames, vars, inputValidInfo, inputValidRecords, usedMxAddrs, rawDeclared, null, VendorUserFbIr.isSyntheticInputChannelToken(inp.ChannelOpt), qualId, displayPrefix, measKind, nextInputValidMxIdx, null);
                    // Reads back the record that DeclareInputValid has just appended, so it must always append
                    // exactly one record per call; any other order would pick up the wrong input's
                    // valid flags.
                    var inpValid = inputValidRecords[inputValidRecords.Count - 1];
                    // Validity record layout as read here: Item2 is the flag read as validMx,
                    // Item3 the validity fixed for this scan, Item4 the stored previous validity,
                    // Item5 its snapshot, and Item6 the first-sample-after-recovery flag.
                    var validMx = inpValid.Item2;
                    var validVar = inpValid.Item3;
                    var validOld = inpValid.Item4;
                    var validSnap = inpValid.Item5;
                    var validRec = inpValid.Item6;
                    // The snapshot is taken from validOld before validVar is rewritten and before
                    // the queued refresh action that receives validOld runs. validSnap therefore
                    // holds whatever validOld carried into this scan.
                    AddPlcRung(rungs, stage, validSnap, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(validOld, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", ownerOpt, "직전 샘플유효성 스냅샷 · " + rawDeclared);
                    // Only REAL and LREAL inputs get the finiteExpr check. Every other kind passes
                    // validMx straight through.
                    if (measKind.Equals(global::Melronor.Ir.ScalarKind.RealKind) || measKind.Equals(global::Melronor.Ir.ScalarKind.LRealKind))
                    {
                        var finiteExpr = BuildRealRangeCheck(measKind, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(rawDeclared, measKind, rawType));
                        // The non-finite error is sticky: the rung ORs the flag's own current
                        // value, so this rung never clears it once a flagged sample fails
                        // finiteExpr. A sample with validMx FALSE never sets it.
                        AddPlcRung(rungs, stage, errMathNonFiniteSym, SimplifyOr(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(errMathNonFiniteSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(validMx, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), sNot(finiteExpr))), null, "ASSIGN", ownerOpt, "입력 비유한 검출 · " + rawDeclared);
                        // The combined math fault is recomputed right after, as the OR of the
                        // division-by-zero, overflow and non-finite flags, so it already includes
                        // a non-finite sample flagged in this same scan.
                        AddPlcRung(rungs, stage, errMathFaultSym, sOrAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(errMathDiv0Sym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(errMathOverflowSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(errMathNonFiniteSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))), null, "ASSIGN", ownerOpt, "산술 오류 종합 상태 동기화");
                        // A REAL sample is valid only if validMx is TRUE and it passes finiteExpr.
                        // A sample failing finiteExpr makes validVar FALSE even when validMx is
                        // TRUE.
                        AddPlcRung(rungs, stage, validVar, sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(validMx, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), finiteExpr), null, "ASSIGN", ownerOpt, "입력 샘플유효성 고정 · " + rawDeclared);
                    }
                    else
                    {
                        // Non-REAL kinds copy validMx unchanged into validVar.
                        AddPlcRung(rungs, stage, validVar, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(validMx, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", ownerOpt, "입력 샘플유효성 고정 · " + rawDeclared);
                    }

                    // validRec is TRUE on the first valid sample after an invalid one. validVar
                    // TRUE with validSnap FALSE gives TRUE, while a valid snapshot or an invalid
                    // current sample gives FALSE.
                    AddPlcRung(rungs, stage, validRec, sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(validVar, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(validSnap, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"))), null, "ASSIGN", ownerOpt, "유효 회복 첫 샘플 판정 · " + rawDeclared);
                    // Queued rather than emitted now, so its rungs follow every rung in this
                    // method that reads validVar or validOld.
                    edgePulseJoinLists.Add(new InputValidRefreshAction(rungs, stage, ownerOpt, rawDeclared, validVar, validOld));
                    rawSym = rawDeclared;
                }

                // Every branch form compares against this one reference, typed with the PLC-side
                // kind rather than measKind.
                var compareExpr = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(rawSym, rawKind, rawType);
                var comparison = inp.Condition;
                global::Melronor.Ir.ScalarExpression branchCond;
                if (comparison is global::Melronor.Core.AstInputCondition.InputRange)
                {
                    var inputRange = (global::Melronor.Core.AstInputCondition.InputRange)comparison;
                    var lo = inputRange.lo;
                    var hi = inputRange.hi;
                    // Each bound text is compiled at the input's measurement kind and then has its
                    // symbols renamed through rewriteScalarSyms with tokSymMap. Set items and
                    // comparison right-hand sides go through the same two steps.
                    var loRaw = CompileScalarOrGuardText(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, measKind, lo);
                    var loExpr = rewriteScalarSyms.Invoke(tokSymMap).Invoke(loRaw);
                    var hiRaw = CompileScalarOrGuardText(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, measKind, hi);
                    var hiExpr = rewriteScalarSyms.Invoke(tokSymMap).Invoke(hiRaw);
                    // Both range bounds are inclusive: with lo 10 and hi 20, a raw value of 20
                    // passes and 21 fails.
                    branchCond = sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBinary(">=", compareExpr, loExpr), global::Melronor.Ir.ScalarExpression.NewScalarBinary("<=", compareExpr, hiExpr));
                }
                else if (comparison is global::Melronor.Core.AstInputCondition.InputSet)
                {
                    var inputSet = (global::Melronor.Core.AstInputCondition.InputSet)comparison;
                    var setItems = inputSet.items;
                    // Each set item becomes one expression through InputSetItemMapper, which is
                    // handed compareExpr and measKind. The input matches when any item's
                    // expression holds.
                    branchCond = sOrAll(Microsoft.FSharp.Collections.ListModule.Map<string, global::Melronor.Ir.ScalarExpression>(new InputSetItemMapper(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, rewriteScalarSyms, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, tokSymMap, measKind, compareExpr), setItems));
                }
                else
                {
                    // Any condition that is neither a range nor a set is cast to InputCompare, and
                    // any other subtype would throw InvalidCastException here.
                    var cmp = (global::Melronor.Core.AstInputCondition.InputCompare)comparison;
                    var cmpRhs = cmp.rhs;
                    var cmpOp = cmp.op;
                    var cmpValue = CompileScalarOrGuardText(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, measKind, cmpRhs);
                    var cmpRhsExpr = rewriteScalarSyms.Invoke(tokSymMap).Invoke(cmpValue);
                    // A boolean input compared for equality with a literal is reduced to the input
                    // itself or its negation: == TRUE gives raw and == FALSE gives NOT raw. A
                    // non-literal right-hand side keeps the == comparison.
                    if (measKind.Equals(global::Melronor.Ir.ScalarKind.BooleanKind) && String.Equals(cmpOp, "=="))
                    {
                        if (cmpRhsExpr is global::Melronor.Ir.ScalarExpression.ScalarLiteral eqLiteral && eqLiteral.Item is global::Melronor.Ir.ScalarValue.BooleanValue eqBool)
                        {
                            branchCond = eqBool.Item ? compareExpr : sNot(compareExpr);
                        }
                        else
                        {
                            branchCond = global::Melronor.Ir.ScalarExpression.NewScalarBinary("==", compareExpr, cmpRhsExpr);
                        }
                    }
                    else if (measKind.Equals(global::Melronor.Ir.ScalarKind.BooleanKind) && String.Equals(cmpOp, "!="))
                    {
                        // Inequality mirrors this: != TRUE gives NOT raw and != FALSE gives raw.
                        if (cmpRhsExpr is global::Melronor.Ir.ScalarExpression.ScalarLiteral neLiteral && neLiteral.Item is global::Melronor.Ir.ScalarValue.BooleanValue neBool)
                        {
                            branchCond = neBool.Item ? sNot(compareExpr) : compareExpr;
                        }
                        else
                        {
                            branchCond = global::Melronor.Ir.ScalarExpression.NewScalarBinary("!=", compareExpr, cmpRhsExpr);
                        }
                    }
                    else
                    {
                        // Every other operator, and every non-boolean comparison, keeps the
                        // operator text unchanged in a binary expression.
                        branchCond = global::Melronor.Ir.ScalarExpression.NewScalarBinary(cmpOp, compareExpr, cmpRhsExpr);
                    }
                }

                var branchCondRaw = branchCond;
                global::Melronor.Ir.ScalarExpression cond;
                // A condition containing arithmetic is not used inline. It is evaluated once into
                // a BOOL capture variable through the math-error aware assign helpers, which
                // receive the error symbols, the step counter and the gate reference, and only the
                // capture is referenced afterwards.
                if (HasArithmetic(branchCondRaw))
                {
                    // Capture names follow prefix_RM_index, e.g. prefix S3 and index 1 give
                    // S3_RM_1.
                    var branchSym = AddPlcVariable(usedNames, vars, (global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Int32, global::System.String>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Int32, global::System.String>>, global::Microsoft.FSharp.Core.Unit, global::System.String, global::System.String, global::System.Tuple<global::System.String, global::System.Int32>>("%s_RM_%d"))).Invoke(prefix).Invoke(inpIdx), "BOOL", "FALSE", "local", qualId, displayPrefix + " · 원시조건 평가", "BRANCH_CAPTURE", null, ownerWid);
                    // Stage B0 uses EmitConditionalAssign with the BRANCH_CAPTURE tag and null
                    // where the other helper takes a guard. Every other stage uses
                    // EmitGuardedAssign guarded by currExecExpr.
                    if (String.Equals(stage, "B0"))
                    {
                        EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, branchSym, branchCondRaw, null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 원시조건 평가", true);
                    }
                    else
                    {
                        EmitGuardedAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, branchSym, branchCondRaw, currExecExpr, ownerOpt, displayPrefix + " 원시조건 평가");
                    }

                    cond = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(branchSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
                }
                else
                {
                    // Without arithmetic, the condition enters the later rungs as an expression
                    // tree.
                    cond = branchCondRaw;
                }

                var finalCond = cond;
                branchConds.Add(finalCond);
                Tuple<string, string, string, string, global::Melronor.Ir.ScalarKind>? inpValidRecord = null;
                // Validity and change tracking apply only to inputs whose raw symbol has an entry
                // in inputValidInfo. Other inputs add a branch condition but nothing to the three
                // validity lists.
                if (inputValidInfo.TryGetValue(rawSym, out inpValidRecord))
                {
                    var vMx = inpValidRecord.Item2;
                    var vVar = inpValidRecord.Item3;
                    // validConds gathers Item2 and rawSnapValids gathers Item3 of the same record,
                    // so the two conjunctions built later differ only in which flag they read.
                    validConds.Add(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(vMx, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
                    rawSnapValids.Add(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(vVar, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
                    // Holds the raw value from an earlier scan, declared with the raw PLC type and
                    // the measurement kind's initial value, e.g. prefix S3 and index 0 give
                    // S3_PV_0.
                    var inpVal = AddPlcVariable(usedNames, vars, (global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Int32, global::System.String>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Int32, global::System.String>>, global::Microsoft.FSharp.Core.Unit, global::System.String, global::System.String, global::System.Tuple<global::System.String, global::System.Int32>>("%s_PV_%d"))).Invoke(prefix).Invoke(inpIdx), rawType, formatInitial((ioPlan.StringTable), measKind, null), "local", qualId, displayPrefix + " · 직전원시값", "SENSING_STATE", null, ownerWid);
                    var valText = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(inpVal, rawKind, rawType);
                    global::Melronor.Ir.ScalarExpression rawEq;
                    // Despite the names rawEq and valEq, these terms are TRUE when the value
                    // differs from the stored one. For booleans it is an exclusive or: raw TRUE
                    // against stored FALSE gives TRUE, and equal values give FALSE.
                    if (measKind.Equals(global::Melronor.Ir.ScalarKind.BooleanKind))
                    {
                        rawEq = SimplifyOr(sAnd(compareExpr, sNot(valText)), sAnd(sNot(compareExpr), valText));
                    }
                    else
                    {
                        // RealKind goes through lowerRealEquality with false as its first
                        // argument, and every other non-boolean kind uses plain !=.
                        rawEq = (measKind.Equals(global::Melronor.Ir.ScalarKind.RealKind) ? lowerRealEquality(false, compareExpr, valText) : global::Melronor.Ir.ScalarExpression.NewScalarBinary("!=", compareExpr, valText));
                    }

                    var valEq = rawEq;
                    // A change only counts while the input's fixed validity is TRUE, so a value
                    // that moves while invalid does not reset the stability window through this
                    // term.
                    rawSnapValueEqs.Add(sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(vVar, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), valEq));
                    // Queued with compareExpr and inpVal, so the previous-value rungs come after
                    // the raw-change rung that compares against inpVal.
                    edgePulseJoinLists.Add(new PlcPreviousInputUpdate(rungs, stage, displayPrefix, ownerOpt, compareExpr, inpVal));
                }
            }

            // allProducts is the conjunction of every input's condition, and validAndList requires
            // every tracked input's Item2 flag.
            var allProducts = sAndAll(Microsoft.FSharp.Collections.SeqModule.ToList(branchConds));
            var validAndList = sAndAll(Microsoft.FSharp.Collections.SeqModule.ToList(validConds));
            // Only stage B0 records the validity conjunction, keyed by outQualSym. The indexer
            // replaces any earlier entry for that key, and nothing is written when no input has
            // validity info.
            if (String.Equals(stage, "B0") && validConds.Count > 0)
            {
                obsValidExprBySnapSym[outQualSym] = validAndList;
            }

            // Conjunction of the Item3 flags. The rungs below combine it with validAndList where
            // validity is needed in both senses.
            var rawSnapValidAndList = sAndAll(Microsoft.FSharp.Collections.SeqModule.ToList(rawSnapValids));
            // An nc contact inverts the detection used for the level output and for the level
            // debounce gate. Rise and fall contacts are handled separately on each path.
            var isNc = contactOpt != null && String.Equals(contactOpt.Value, "nc");
            var detectInput = isNc ? sNot(allProducts) : allProducts;
            bool isLatch;
            int tonMs;
            // Every policy reduces to a latch flag and a non-negative duration in ms, and a
            // non-positive duration becomes 0, e.g. -5 gives 0 and 250 stays 250.
            if (sensingPolicy is global::Melronor.Core.SensingPolicy.SensingLatch latch)
            {
                isLatch = true;
                var latchMs = latch.durationMs;
                tonMs = (0 < latchMs) ? latchMs : 0;
            }
            else if (sensingPolicy is global::Melronor.Core.SensingPolicy.SensingPulse pulse)
            {
                isLatch = false;
                var pulseMs = pulse.durationMs;
                tonMs = (0 < pulseMs) ? pulseMs : 0;
            }
            else if (sensingPolicy is global::Melronor.Core.SensingPolicy.SensingNormal normal)
            {
                isLatch = false;
                // A normal policy without a duration defaults to 0, which sends it to
                // EmitContactEdgeRungs below.
                var normalMs = Microsoft.FSharp.Core.Operators.DefaultArg<int>(normal.durationMsOpt, 0);
                tonMs = (0 < normalMs) ? normalMs : 0;
            }
            else
            {
                // Any other policy case is treated as non-latching with no duration.
                isLatch = false;
                tonMs = 0;
            }

            // Latch path: a valid matching edge seen during an execution is remembered until
            // execution stops or is cancelled. The output then waits for a stability time measured
            // from the last window reset.
            if (isLatch)
            {
                global::Melronor.Ir.ScalarExpression levelMatch;
                // Unlike detectInput, levelMatch is also inverted for fall, so on this path a fall
                // contact looks for the products being FALSE.
                if (contactOpt != null && (String.Equals(contactOpt.Value, "nc") || String.Equals(contactOpt.Value, "fall")))
                {
                    levelMatch = sNot(allProducts);
                }
                else
                {
                    levelMatch = allProducts;
                }

                // The _PREV and _SEEN variables are written only by the save rungs at the end of
                // this path, so every earlier rung reads their values from the previous scan. The
                // BRANCH_CAPTURE variables are assigned before they are read within each scan.
                var goPrevBool = AddPlcVariable(usedNames, vars, prefix + "_GO_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전실행", "SENSING_STATE", null, ownerWid);
                var exPrevDint = AddPlcVariable(usedNames, vars, prefix + "_EX_PREV", "DINT", "0", "local", qualId, displayPrefix + " · 직전실행회차", "SENSING_STATE", null, ownerWid);
                var prPrevBool = AddPlcVariable(usedNames, vars, prefix + "_PR_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전완료허가", "SENSING_STATE", null, ownerWid);
                var rmPrevBool = AddPlcVariable(usedNames, vars, prefix + "_RM_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전감지매치", "SENSING_STATE", null, ownerWid);
                var seenBool = AddPlcVariable(usedNames, vars, prefix + "_SEEN", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 회차감지기억(seen)", "SENSING_STATE", null, ownerWid);
                // The elapsed-time counter takes tonMsVarName as given, not a prefix-based name.
                // With tonMs 0, only the reset rung writes it, so it stays at 0 and the >= 0 test
                // in the output always holds.
                var tonVar = AddPlcVariable(usedNames, vars, tonMsVarName, "DINT", "0", "local", qualId, displayPrefix + " · 안정경과(ms)", "SNS_TON_MS", null, ownerWid);
                var histCont = AddPlcVariable(usedNames, vars, prefix + "_HIST_CONT", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 실행연속성", "BRANCH_CAPTURE", null, ownerWid);
                var rawEdge = AddPlcVariable(usedNames, vars, prefix + "_RAW_EDGE", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 유효상승에지", "BRANCH_CAPTURE", null, ownerWid);
                var nextrm = AddPlcVariable(usedNames, vars, prefix + "_NEXT_SEEN", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 차기seen", "BRANCH_CAPTURE", null, ownerWid);
                var gateBool = AddPlcVariable(usedNames, vars, prefix + "_GATE_REC", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 게이트회복", "BRANCH_CAPTURE", null, ownerWid);
                var rawChgBool = AddPlcVariable(usedNames, vars, prefix + "_RAW_CHG", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 원시값변화", "BRANCH_CAPTURE", null, ownerWid);
                var rstWinBool = AddPlcVariable(usedNames, vars, prefix + "_RST_WIN", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 안정창초기화", "BRANCH_CAPTURE", null, ownerWid);
                var tonRunBool = AddPlcVariable(usedNames, vars, prefix + "_TON_RUN", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 안정타이머가동", "BRANCH_CAPTURE", null, ownerWid);
                // Continuity requires execution now and on the last scan with an unchanged
                // execution id. An id of 7 against a stored 7 keeps it TRUE, while a switch to 8
                // or a scan without execution makes it FALSE.
                AddPlcRung(rungs, stage, histCont, sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(currExecExpr, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(goPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBinary("==", execIdExpr, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(exPrevDint, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 감지이력 연속성");
                // An edge needs continuity, validity in both senses, the completion permit both
                // now and last scan, and a level match that was absent last scan. A match already
                // present when the permit arrives therefore gives no edge until the match drops
                // and returns.
                AddPlcRung(rungs, stage, rawEdge, sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(histCont, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(rawSnapValidAndList, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(validAndList, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(prPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(completionPermitExpr, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(rmPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(levelMatch, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))))))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 유효 매치 에지(RawEdgeToMatch)");
                // Next seen is sticky: once seen, or once a permitted edge occurs, it stays TRUE
                // through the save into _SEEN. It is cleared only when execution stops or
                // cancelOrFaultExpr is TRUE.
                AddPlcRung(rungs, stage, nextrm, sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(SimplifyOr(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(seenBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), sAnd(completionPermitExpr, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(rawEdge, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"))), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(currExecExpr, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(cancelOrFaultExpr), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 회차 감지 기억(seen)");
                // Recovery pulse: TRUE when the fixed validity is FALSE while validMx validity is
                // TRUE, or when the permit is TRUE after being FALSE last scan.
                AddPlcRung(rungs, stage, gateBool, SimplifyOr(sAnd(sNot(rawSnapValidAndList), validAndList), sAnd(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(prPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), completionPermitExpr)), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 품질/허가 회복 감지");
                // With no tracked inputs there is no change term, so the rung assigns the literal
                // FALSE instead of an OR over nothing.
                AddPlcRung(rungs, stage, rawChgBool, rawSnapValueEqs.Count == 0 ? global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(false)) : sOrAll(Microsoft.FSharp.Collections.SeqModule.ToList(rawSnapValueEqs)), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 원시값 변화 검출");
                // The window resets on any break: lost continuity, nothing seen, invalid input, no
                // permit, a recovery pulse, a raw change, or the scan on which seen first becomes
                // TRUE (stored _SEEN FALSE, next TRUE). Because of the last term, timing starts on
                // the scan after detection.
                AddPlcRung(rungs, stage, rstWinBool, sOrAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(histCont, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(nextrm, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(validAndList), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(completionPermitExpr), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(gateBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(rawChgBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sAnd(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(seenBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(nextrm, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))))))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 안정 창 초기화(ResetStableWindow)");
                // The Some argument carries the window reset flag as the condition for writing 0
                // into the counter.
                AddPlcRung(rungs, stage, tonVar, global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(0)), FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(rstWinBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", ownerOpt, displayPrefix + " 안정 경과시간 초기화");
                // With tonMs 100 and a 30 ms scan, the counter goes 0, 30, 60, 90, 120 and then
                // stops adding, because the run flag needs a value below tonMs. This also keeps
                // the DINT from growing without bound.
                if (tonMs > 0)
                {
                    AddPlcRung(rungs, stage, tonRunBool, sAnd(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(rstWinBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), global::Melronor.Ir.ScalarExpression.NewScalarBinary("<", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonVar, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(tonMs)))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 안정 타이머 가산 조건");
                    AddPlcRung(rungs, stage, tonVar, global::Melronor.Ir.ScalarExpression.NewScalarBinary("+", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonVar, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(scanDtSym, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT")), FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonRunBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", ownerOpt, displayPrefix + " 안정 타이머 시간 가산");
                }

                // The output needs seen, validity, the permit, no window reset and enough elapsed
                // time. Trace with tonMs 0: on the scan where seen first sets, the window reset is
                // TRUE, so the output is FALSE. On the next scan _SEEN is TRUE, no reset term
                // fires, and the output becomes TRUE.
                AddPlcRung(rungs, stage, outQualSym, sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(currExecExpr, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(cancelOrFaultExpr), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(nextrm, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(validAndList, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(completionPermitExpr, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(rstWinBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBinary(">=", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonVar, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(tonMs))), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))))))), null, "ASSIGN", ownerOpt, displayPrefix + " 래치 감지 완료 자격");
                // Previous-scan state is saved only here, after every rung above has read last
                // scan's values. Moving these saves earlier would make the edge, continuity and
                // first-seen tests compare a value with itself.
                AddPlcRung(rungs, stage, seenBool, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(nextrm, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", ownerOpt, displayPrefix + " seen 상태 저장");
                AddPlcRung(rungs, stage, goPrevBool, currExecExpr, null, "ASSIGN", ownerOpt, displayPrefix + " 직전 실행 저장");
                AddPlcRung(rungs, stage, exPrevDint, execIdExpr, null, "ASSIGN", ownerOpt, displayPrefix + " 직전 회차 저장");
                AddPlcRung(rungs, stage, prPrevBool, completionPermitExpr, null, "ASSIGN", ownerOpt, displayPrefix + " 직전 허가 저장");
                AddPlcRung(rungs, stage, rmPrevBool, levelMatch, null, "ASSIGN", ownerOpt, displayPrefix + " 직전 매치 저장");
                // Queued previous-value and validity refresh rungs are appended last, after the
                // raw-change and recovery rungs that read the old values.
                foreach (var joinRung in edgePulseJoinLists)
                {
                    joinRung.Invoke(null);
                }

                // Edge contacts produce no level-check output; null here is the F# None.
                if (contactOpt != null && (String.Equals(contactOpt.Value, "rise") || String.Equals(contactOpt.Value, "fall")))
                {
                    return null;
                }
                else
                {
                    // Any other contact gets a level check of validMx validity AND detectInput. It
                    // is inverted only for nc and is independent of seen, timing and permit.
                    var lvlOut = AddPlcVariable(usedNames, vars, prefix + "_LVL_OK", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 레벨 원점자세 확인", "SENSING_LEVEL", null, ownerWid);
                    AddPlcRung(rungs, stage, lvlOut, sAnd(validAndList, detectInput), null, "ASSIGN", ownerOpt, displayPrefix + " 레벨 원점자세 확인");
                    return FSharpOption<string>.Some(lvlOut);
                }
            }
            else if (tonMs > 0)
            {
                var goPrevBool = AddPlcVariable(usedNames, vars, prefix + "_GO_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전실행", "SENSING_STATE", null, ownerWid);
                var exPrevDint = AddPlcVariable(usedNames, vars, prefix + "_EX_PREV", "DINT", "0", "local", qualId, displayPrefix + " · 직전실행회차", "SENSING_STATE", null, ownerWid);
                var mgPrevBool = AddPlcVariable(usedNames, vars, prefix + "_MG_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전정규게이트", "SENSING_STATE", null, ownerWid);
                var histCont = AddPlcVariable(usedNames, vars, prefix + "_HIST_CONT", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 실행연속성", "BRANCH_CAPTURE", null, ownerWid);
                var normGate = AddPlcVariable(usedNames, vars, prefix + "_NORM_GATE", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 정규감지게이트", "BRANCH_CAPTURE", null, ownerWid);
                var tonRun = AddPlcVariable(usedNames, vars, prefix + "_TON_RUN", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 필터가동", "BRANCH_CAPTURE", null, ownerWid);
                var tonClr = AddPlcVariable(usedNames, vars, prefix + "_TON_CLR", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 필터초기화", "BRANCH_CAPTURE", null, ownerWid);
                var tonVar = AddPlcVariable(usedNames, vars, tonMsVarName, "DINT", "0", "local", qualId, displayPrefix + " · 필터경과(ms)", "SNS_TON_MS", null, ownerWid);
                // prevBool stays null for level contacts, which skips the previous-state save
                // further down.
                string? prevBool = null;
                global::Melronor.Ir.ScalarExpression validRaw;
                // Rise needs validity in both senses, the products TRUE now, and the products
                // FALSE at the last save of _PREV.
                if (contactOpt != null && String.Equals(contactOpt.Value, "rise"))
                {
                    var prevVar = AddPlcVariable(usedNames, vars, prefix + "_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전감지", "SNS_PREV", null, ownerWid);
                    prevBool = prevVar;
                    var allWithRise = sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(validAndList, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(rawSnapValidAndList, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(allProducts, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(prevVar, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))));
                    // With holdEdgeQual, last scan's stored gate keeps the debounce condition TRUE
                    // after the edge scan, so the gate can stay up while execution, permit and
                    // validity hold. Without it, the edge term is TRUE for a single scan.
                    validRaw = holdEdgeQual ? SimplifyOr(allWithRise, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(mgPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")) : allWithRise;
                }
                else if (contactOpt != null && String.Equals(contactOpt.Value, "fall"))
                {
                    // Fall mirrors rise: the products are FALSE now and were TRUE at the last
                    // save.
                    var prevVar = AddPlcVariable(usedNames, vars, prefix + "_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전감지", "SNS_PREV", null, ownerWid);
                    prevBool = prevVar;
                    var allWithFall = sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(validAndList, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(rawSnapValidAndList, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(allProducts), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(prevVar, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))));
                    validRaw = holdEdgeQual ? SimplifyOr(allWithFall, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(mgPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")) : allWithFall;
                }
                else
                {
                    // A level contact only needs validMx validity and the detection level.
                    validRaw = sAnd(validAndList, detectInput);
                }

                var validDebounce = validRaw;
                AddPlcRung(rungs, stage, histCont, sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(currExecExpr, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(goPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBinary("==", execIdExpr, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(exPrevDint, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 감지이력 연속성");
                // The gate combines execution, no cancel or fault, validity, the permit and the
                // debounce condition. Unlike the latch path there is no seen memory, so the gate
                // drops as soon as any term drops.
                AddPlcRung(rungs, stage, normGate, sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(currExecExpr, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(cancelOrFaultExpr), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(validAndList, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(completionPermitExpr, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(validDebounce, Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 정규 감지 게이트");
                // Time is added only when the gate was also up last scan and continuity holds, so
                // the first gated scan leaves the elapsed time at 0. With tonMs 100 and 40 ms
                // scans, the counter reads 0, 40, 80, 120, and the output turns on at 120 on the
                // fourth gated scan.
                AddPlcRung(rungs, stage, tonRun, sAndAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(histCont, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(normGate, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(mgPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBinary("<", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonVar, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(tonMs))), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty))))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 정규 디바운스 가산조건(첫 샘플 ET=0)");
                AddPlcRung(rungs, stage, tonVar, global::Melronor.Ir.ScalarExpression.NewScalarBinary("+", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonVar, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(scanDtSym, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT")), FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonRun, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", ownerOpt, displayPrefix + " 정규 디바운스 시간가산");
                // The clear rung comes after the add rung and writes 0 whenever continuity, the
                // gate or last scan's gate is missing, so a clear overrides an add in the same
                // scan.
                AddPlcRung(rungs, stage, tonClr, sOrAll(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(histCont, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(normGate, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(mgPrevBool, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))), null, "BRANCH_CAPTURE", ownerOpt, displayPrefix + " 정규 디바운스 리셋조건");
                AddPlcRung(rungs, stage, tonVar, global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(0)), FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonClr, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", ownerOpt, displayPrefix + " 정규 디바운스 0 초기화");
                // The output needs the gate now and an elapsed time at or above tonMs, read after
                // this scan's add and clear.
                AddPlcRung(rungs, stage, outQualSym, sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(normGate, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), global::Melronor.Ir.ScalarExpression.NewScalarBinary(">=", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(tonVar, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(tonMs)))), null, "ASSIGN", ownerOpt, displayPrefix + " 센서 확인");
                AddPlcRung(rungs, stage, goPrevBool, currExecExpr, null, "ASSIGN", ownerOpt, displayPrefix + " 직전 실행 저장");
                AddPlcRung(rungs, stage, exPrevDint, execIdExpr, null, "ASSIGN", ownerOpt, displayPrefix + " 직전 회차 저장");
                // The gate is saved after the output, so the next scan's add and clear conditions
                // see this scan's gate.
                AddPlcRung(rungs, stage, mgPrevBool, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(normGate, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", ownerOpt, displayPrefix + " 직전 정규게이트 저장");
                // _PREV stores the raw products without validity terms, so an edge is judged
                // against the last level even if that scan's inputs were invalid.
                if (prevBool != null)
                {
                    AddPlcRung(rungs, stage, prevBool, allProducts, null, "ASSIGN", ownerOpt, displayPrefix + " 센서 직전상태 갱신");
                }

                // As on the latch path, the queued refresh rungs come after every reader of the
                // old values.
                foreach (var joinRung in edgePulseJoinLists)
                {
                    joinRung.Invoke(null);
                }

                if (contactOpt != null && (String.Equals(contactOpt.Value, "rise") || String.Equals(contactOpt.Value, "fall")))
                {
                    return null;
                }
                else
                {
                    // Same level check as on the latch path: validMx validity AND detectInput,
                    // returned for non-edge contacts.
                    var lvlOut = AddPlcVariable(usedNames, vars, prefix + "_LVL_OK", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 레벨 원점자세 확인", "SENSING_LEVEL", null, ownerWid);
                    AddPlcRung(rungs, stage, lvlOut, sAnd(validAndList, detectInput), null, "ASSIGN", ownerOpt, displayPrefix + " 레벨 원점자세 확인");
                    return FSharpOption<string>.Some(lvlOut);
                }
            }
            else
            {
                // Non-latching with no duration: edge and level handling is left to
                // EmitContactEdgeRungs, which receives the same products, validity conjunctions
                // and holdEdgeQual. Its result is returned unchanged.
                return EmitContactEdgeRungs(usedNames, vars, rungs, edgePulseB0Rungs, stage, prefix, outQualSym, qualId, displayPrefix, ownerOpt, ownerWid, contactOpt, currExecExpr, holdEdgeQual, allProducts, validAndList, rawSnapValidAndList, null);
            }
        }
    }
}
