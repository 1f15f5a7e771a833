/*
 * Turns guard or scalar text taken from the project into typed PLC scalar expressions, and emits
 * the contact and edge rungs that qualify a sensor value. Text goes through
 * CompileScalarOrGuardText or CompileGuardExpression, which try the GuardExpressions parsers one
 * after another. The parsed AST then goes to CompileTypedExpression. That method sends a Boolean
 * target that touches token or validity data to BuildConditionPair, and sends everything else to
 * TranslateExpression. The variable, rung and name collections passed in are shared and filled as
 * a side effect. EmitContactEdgeRungs appends rungs straight into that shared state.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using static Melronor.Core.GuardExpressions;


namespace Melronor.Codegen
{
    /// <summary>PLC IR 조립 모듈 · TypedPlcIr assembler</summary>
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Parses guard text and lowers it through BuildConditionPair (its holds side). Parsers are tried in a fixed order set by
        /// the project's language version, and the first successful parse wins.
        /// </summary>
        internal static ScalarExpression CompileGuardExpression(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope, bool preserveExactAtoms, string exprText)
        {
            // The language version only decides the order of the parsers. For "ds2/v1" it is
            // parse(true) then parse(false). Otherwise it is parse(false), then parseExecution,
            // then parse(true).
            bool flag = string.Equals(ir.LanguageVersion, "ds2/v1");
            FSharpResult<Parsed, Problem> result = global::Melronor.Core.GuardExpressions.parse(flag, exprText);
            if (result.IsError)
            {
                // Only this first failure is kept. The error raised when every parser fails quotes
                // this message, even though a later parser may have failed for a different reason.
                Problem problem = result.ErrorValue;
                FSharpResult<Parsed, Problem> fSharpResult;
                if (!flag)
                {
                    fSharpResult = global::Melronor.Core.GuardExpressions.parseExecution(exprText);
                }
                else
                {
                    fSharpResult = global::Melronor.Core.GuardExpressions.parse(!flag, exprText);
                }
                FSharpResult<Parsed, Problem> fSharpResult2 = fSharpResult;
                if (fSharpResult2.IsError)
                {
                    // A third attempt exists only in the non-"ds2/v1" order, where parse(true) has
                    // not been tried yet. For "ds2/v1" both parse modes have already failed, so
                    // the method fails right away.
                    if (!flag)
                    {
                        fSharpResult2 = global::Melronor.Core.GuardExpressions.parse(!flag, exprText);
                        if (fSharpResult2.IsError)
                        {
                            return global::Melronor.Codegen.TypedPlcIr.fail<ScalarExpression>(string.Format("Guard parse error ({0}): {1}", exprText, problem.Message));
                        }
                        Parsed parsed2 = fSharpResult2.ResultValue;
                        // Item1 keeps only the first component of the condition pair.
                        // preserveExactAtoms is forwarded unchanged from the caller, unlike the
                        // typed paths, which always pass false.
                        return global::Melronor.Codegen.TypedPlcIr.BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, parsed2.Expression).Item1;
                    }
                    return global::Melronor.Codegen.TypedPlcIr.fail<ScalarExpression>(string.Format("Guard parse error ({0}): {1}", exprText, problem.Message));
                }
                Parsed parsed = fSharpResult2.ResultValue;
                return global::Melronor.Codegen.TypedPlcIr.BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, parsed.Expression).Item1;
            }
            Parsed parsed3 = result.ResultValue;
            return global::Melronor.Codegen.TypedPlcIr.BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, parsed3.Expression).Item1;
        }

        /// <summary>
        /// Lowers an already parsed AST to the target kind. Only Boolean targets can take the
        /// condition-pair path, and only when the expression refers to tokens or yields validity
        /// expressions. Every other case, including all non-Boolean targets, goes through
        /// TranslateExpression, which does not receive obsValidExprBySnapSym.
        /// </summary>
        internal static ScalarExpression CompileTypedExpression(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope, ScalarKind targetKind, Expr astExpr)
        {
            ScalarKind booleanKind = ScalarKind.BooleanKind;
            if (targetKind.Equals(booleanKind, LanguagePrimitives.GenericEqualityComparer))
            {
                FSharpList<string> source = global::Melronor.Codegen.TypedPlcIr.CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, astExpr);
                bool flag;
                // An F# list with a null TailOrNull is the empty list. A non-empty token list
                // therefore settles the choice at once, and CollectValidityExpressions is called
                // only when there are no token references.
                if (!((object)source.TailOrNull == null))
                {
                    flag = true;
                }
                else
                {
                    FSharpList<ScalarExpression> source2 = global::Melronor.Codegen.TypedPlcIr.CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, astExpr);
                    flag = !((object)source2.TailOrNull == null);
                }
                if (flag)
                {
                    // preserveExactAtoms is fixed to false here. Callers that need exact atoms
                    // must use CompileGuardExpression instead.
                    return global::Melronor.Codegen.TypedPlcIr.BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, astExpr).Item1;
                }
            }
            // Reached by non-Boolean targets and by Boolean expressions with neither token
            // references nor validity expressions.
            return global::Melronor.Codegen.TypedPlcIr.TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, astExpr).Item1;
        }

        /// <summary>
        /// Like CompileGuardExpression, this tries the parsers in the order set by the language
        /// version, but it sends the first successful parse to CompileTypedExpression with the
        /// target kind. If every parser fails, the text is tried as a plain literal of targetKind.
        /// None of the parser error messages is ever reported.
        /// </summary>
        internal static ScalarExpression CompileScalarOrGuardText(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope, ScalarKind targetKind, string exprText)
        {
            bool flag = string.Equals(ir.LanguageVersion, "ds2/v1");
            FSharpResult<Parsed, Problem> result = global::Melronor.Core.GuardExpressions.parse(flag, exprText);
            if (result.IsError)
            {
                FSharpResult<Parsed, Problem> fSharpResult;
                if (!flag)
                {
                    fSharpResult = global::Melronor.Core.GuardExpressions.parseExecution(exprText);
                }
                else
                {
                    fSharpResult = global::Melronor.Core.GuardExpressions.parse(!flag, exprText);
                }
                FSharpResult<Parsed, Problem> fSharpResult2 = fSharpResult;
                // Success of the second parser returns here. The first parser's Problem is
                // discarded, not saved as it is in CompileGuardExpression.
                if (!fSharpResult2.IsError)
                {
                    Parsed parsed = fSharpResult2.ResultValue;
                    return global::Melronor.Codegen.TypedPlcIr.CompileTypedExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, targetKind, parsed.Expression);
                }
                // In the "ds2/v1" order both parse modes have already been tried. A synthetic
                // syntax error is made only so that control reaches the literal fallback below.
                if (!flag)
                {
                    fSharpResult2 = global::Melronor.Core.GuardExpressions.parse(!flag, exprText);
                }
                else
                {
                    fSharpResult2 = FSharpResult<Parsed, Problem>.NewError(new Problem(ProblemKind.Syntax, new Token("EOF", "", 1, 1, 1, 1), ""));
                }
                FSharpResult<Parsed, Problem> fSharpResult3 = fSharpResult2;
                if (!fSharpResult3.IsError)
                {
                    Parsed parsed = fSharpResult3.ResultValue;
                    return global::Melronor.Codegen.TypedPlcIr.CompileTypedExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, targetKind, parsed.Expression);
                }
                // Last resort for text that is not an expression at all but a bare value.
                // tryParseScalarLiteral is given the target kind to interpret it with.
                FSharpOption<ScalarValue> fSharpOption = IoBindingBuilderV2.tryParseScalarLiteral(targetKind, exprText);
                if (fSharpOption != null)
                {
                    FSharpOption<ScalarValue> fSharpOption2 = fSharpOption;
                    // The plan's string table is passed along, so string literals resolve against
                    // the same table the I/O plan uses.
                    return global::Melronor.Codegen.TypedPlcIr.scalarExprOfValue(ioPlan.StringTable, fSharpOption2.Value);
                }
                // Reached only when every parser and the literal parse have failed. The message
                // quotes the raw text alone.
                return global::Melronor.Codegen.TypedPlcIr.fail<ScalarExpression>("Scalar expression parse error: " + exprText);
            }
            Parsed parsed2 = result.ResultValue;
            return global::Melronor.Codegen.TypedPlcIr.CompileTypedExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, targetKind, parsed2.Expression);
        }

        /// <summary>
        /// Handles alias text that may be a single quoted reference. That one case becomes a Ref
        /// expression directly, with the same Boolean routing as CompileTypedExpression. Any other
        /// text, including multi-segment qualified references, is sent as plain text to
        /// CompileScalarOrGuardText.
        /// </summary>
        internal static ScalarExpression CompileAliasOrScalarText(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope, ScalarKind targetKind, string aliasExpr)
        {
            FSharpOption<Reference> fSharpOption = tryParseQualifiedReference(aliasExpr);
            if (fSharpOption != null)
            {
                FSharpOption<Reference> fSharpOption2 = fSharpOption;
                Reference value = fSharpOption2.Value;
                bool flag;
                // The direct path requires exactly one segment whose token kind is "STR". Two
                // segments, or a single non-STR segment, set flag to false and fall through to the
                // text path.
                if (value.Segments.Length == 1)
                {
                    flag = string.Equals(value.Segments[0].Token.Kind, "STR");
                }
                else
                {
                    flag = false;
                }
                if (flag)
                {
                    value = fSharpOption2.Value;
                    Expr expr = Expr.NewRef(value);
                    ScalarKind booleanKind = ScalarKind.BooleanKind;
                    // This repeats the routing rule of CompileTypedExpression for the wrapped
                    // reference. A Boolean target with token references or validity expressions
                    // uses BuildConditionPair, and anything else uses TranslateExpression.
                    if (targetKind.Equals(booleanKind, LanguagePrimitives.GenericEqualityComparer))
                    {
                        FSharpList<string> source = global::Melronor.Codegen.TypedPlcIr.CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, expr);
                        bool flag2;
                        if (!((object)source.TailOrNull == null))
                        {
                            flag2 = true;
                        }
                        else
                        {
                            FSharpList<ScalarExpression> source2 = global::Melronor.Codegen.TypedPlcIr.CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, expr);
                            flag2 = !((object)source2.TailOrNull == null);
                        }
                        if (flag2)
                        {
                            return global::Melronor.Codegen.TypedPlcIr.BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, expr).Item1;
                        }
                    }
                    return global::Melronor.Codegen.TypedPlcIr.TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, expr).Item1;
                }
            }
            // Also reached when tryParseQualifiedReference returns None. That way unparseable
            // alias text still gets the full parser and literal fallback chain.
            return global::Melronor.Codegen.TypedPlcIr.CompileScalarOrGuardText(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, targetKind, aliasExpr);
        }

        /// <summary>
        /// Appends the rung that assigns the qualified sensor value outQualSym for one contact
        /// mode. "rise" and "fall" also create a _PREV memory bit and return None. "nc" and any
        /// other value, including no contact, return Some(outQualSym). sv and prevSv gate each
        /// edge, and sv gates the level forms, so a reading counts only when the sample gates are
        /// true.
        /// </summary>
        internal static FSharpOption<string> EmitContactEdgeRungs(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, string stage, string prefix, string outQualSym, string qualId, string displayPrefix, FSharpOption<IrWork> ownerOpt, string ownerWid, FSharpOption<string> contactOpt, ScalarExpression currExecExpr, bool holdEdgeQual, ScalarExpression combinedRaw, ScalarExpression sv, ScalarExpression prevSv, Unit unitVar)
        {
            if (contactOpt != null)
            {
                FSharpOption<string> fSharpOption = contactOpt;
                if (string.Equals(fSharpOption.Value, "rise"))
                {
                    // The previous-scan memory starts FALSE. A signal that is already true on the
                    // first scan therefore counts as a rising edge. The variable name
                    // AddPlcVariable returns is used from here on, not prefix + "_PREV" itself.
                    string text = global::Melronor.Codegen.TypedPlcIr.AddPlcVariable(usedNames, vars, prefix + "_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전감지", "SNS_PREV", null, ownerWid);
                    // The rising edge needs the current raw value true and the remembered value
                    // false. For example, raw was false last scan (PREV=FALSE) and is true now,
                    // with sv and prevSv true, so the edge is true. Once PREV is updated to TRUE,
                    // the next scan gives false.
                    ScalarExpression edgeExpr = global::Melronor.Codegen.TypedPlcIr.sAndAll(ListModule.OfArray(new ScalarExpression[]
                    {
                        sv,
                        prevSv,
                        combinedRaw,
                        global::Melronor.Codegen.TypedPlcIr.sNot(ScalarExpression.NewScalarBoundReference(text, ScalarKind.BooleanKind, "BOOL"))
                    }));
                    ScalarExpression scalarExpression;
                    // With holdEdgeQual, the output latches: currExec AND (edge OR outQual) keeps
                    // it true after the one-scan edge for as long as currExecExpr stays true, and
                    // clears it when currExecExpr goes false.
                    if (holdEdgeQual)
                    {
                        scalarExpression = global::Melronor.Codegen.TypedPlcIr.sAnd(currExecExpr, global::Melronor.Codegen.TypedPlcIr.SimplifyOr(edgeExpr, ScalarExpression.NewScalarBoundReference(outQualSym, ScalarKind.BooleanKind, "BOOL")));
                    }
                    else
                    {
                        scalarExpression = edgeExpr;
                    }
                    ScalarExpression val = scalarExpression;
                    // This rung must read PREV before PREV is updated. The memory rung is
                    // therefore always added after it, or deferred.
                    global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, stage, outQualSym, val, null, "ASSIGN", ownerOpt, displayPrefix + " 상승 에지 센서 확인");
                    if (string.Equals(stage, "B0"))
                    {
                        // For stage B0 the PREV update is not appended now. It is queued as a
                        // deferred action in edgePulseB0Rungs, to run when the caller invokes it.
                        edgePulseB0Rungs.Add(new global::Melronor.Codegen.TypedPlcIr.PlcEdgeMemoryUpdate(rungs, displayPrefix, ownerOpt, combinedRaw, text));
                    }
                    else
                    {
                        // In other stages the memory rung comes right after the edge rung. It
                        // copies combinedRaw into PREV, so the next scan compares against this
                        // scan's value.
                        global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, stage, text, combinedRaw, null, "ASSIGN", ownerOpt, displayPrefix + " 센서 에지 기억");
                    }
                    return null;
                }
                if (string.Equals(fSharpOption.Value, "fall"))
                {
                    string text = global::Melronor.Codegen.TypedPlcIr.AddPlcVariable(usedNames, vars, prefix + "_PREV", "BOOL", "FALSE", "local", qualId, displayPrefix + " · 직전감지", "SNS_PREV", null, ownerWid);
                    // The mirror of the rising case: the edge is true when the raw value is false
                    // now but PREV holds true from the previous scan, under the same sv and prevSv
                    // gates.
                    ScalarExpression edgeExpr = global::Melronor.Codegen.TypedPlcIr.sAndAll(ListModule.OfArray(new ScalarExpression[]
                    {
                        sv,
                        prevSv,
                        global::Melronor.Codegen.TypedPlcIr.sNot(combinedRaw),
                        ScalarExpression.NewScalarBoundReference(text, ScalarKind.BooleanKind, "BOOL")
                    }));
                    ScalarExpression scalarExpression2;
                    if (holdEdgeQual)
                    {
                        scalarExpression2 = global::Melronor.Codegen.TypedPlcIr.sAnd(currExecExpr, global::Melronor.Codegen.TypedPlcIr.SimplifyOr(edgeExpr, ScalarExpression.NewScalarBoundReference(outQualSym, ScalarKind.BooleanKind, "BOOL")));
                    }
                    else
                    {
                        scalarExpression2 = edgeExpr;
                    }
                    ScalarExpression val = scalarExpression2;
                    global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, stage, outQualSym, val, null, "ASSIGN", ownerOpt, displayPrefix + " 하강 에지 센서 확인");
                    if (string.Equals(stage, "B0"))
                    {
                        // B0 again defers the memory update, this time as a FallingEdgePulse
                        // action. The rung it stores still records combinedRaw into the same PREV
                        // variable.
                        edgePulseB0Rungs.Add(new global::Melronor.Codegen.TypedPlcIr.FallingEdgePulse(rungs, displayPrefix, ownerOpt, combinedRaw, text));
                    }
                    else
                    {
                        global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, stage, text, combinedRaw, null, "ASSIGN", ownerOpt, displayPrefix + " 센서 에지 기억");
                    }
                    return null;
                }
                if (string.Equals(fSharpOption.Value, "nc"))
                {
                    // A normally-closed contact counts as active when the raw value is false. It
                    // is still gated by sv only, with no prevSv and no edge memory.
                    global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, stage, outQualSym, global::Melronor.Codegen.TypedPlcIr.sAnd(sv, global::Melronor.Codegen.TypedPlcIr.sNot(combinedRaw)), null, "ASSIGN", ownerOpt, displayPrefix + " NC 센서(SampleValid 게이트) 확인");
                    return FSharpOption<string>.Some(outQualSym);
                }
            }
            // The default level contact: contactOpt is None, or holds a string other than "rise",
            // "fall" and "nc". The output is just sv AND combinedRaw, reassigned every scan with
            // no latching.
            global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, stage, outQualSym, global::Melronor.Codegen.TypedPlcIr.sAnd(sv, combinedRaw), null, "ASSIGN", ownerOpt, displayPrefix + " 센서(SampleValid 게이트) 확인");
            return FSharpOption<string>.Some(outQualSym);
        }
    }
}
