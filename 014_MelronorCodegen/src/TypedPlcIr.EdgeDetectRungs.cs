/*
 * Supplies F# function objects that carry captured state into list operations and recursive calls
 * made while guard expressions are lowered into PLC rungs and scalar expressions. Most of them
 * only store their constructor arguments and forward Invoke to a helper of TypedPlcIr, such as
 * TranslateExpression, CollectTokenReferences or CollectValidityExpressions, so those helpers can
 * be used with ListModule functions. Several shared collections (rungs, vars, usedNames,
 * edgePulseB0Rungs, edgePulseMap) are held by reference, so a closure that runs later still
 * appends to the same output lists that the caller owns. EdgeDetectRung is a deferred action that
 * appends two rungs in a fixed order to build a one-scan edge pulse. The chain of formatter
 * classes adapts curried printf results so that each argument is applied one call at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using GE = Melronor.Core.GuardExpressions;
using IR = Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Resolves a candidate work name to every entry of orderedWorksForRef that WorkNameMatcher
        /// accepts, keeping the list's order, so that callers can find out whether a name is
        /// unknown, unique or ambiguous.
        /// </summary>
        internal sealed class WorkListLookup : FSharpFunc<string, FSharpOption<FSharpList<IR.IrWork>>>
        {
            public FSharpList<IR.IrWork> orderedWorksForRef;

            internal WorkListLookup(FSharpList<IR.IrWork> orderedWorksForRef)
            {
                this.orderedWorksForRef = orderedWorksForRef;
            }

            public override FSharpOption<FSharpList<IR.IrWork>> Invoke(string cand)
            {
                // Filter keeps the relative order of the input, so when several works match they
                // come back in the order of orderedWorksForRef.
                FSharpList<IR.IrWork> matches = ListModule.Filter<IR.IrWork>(new WorkNameMatcher(cand), orderedWorksForRef);
                if (matches.IsEmpty)
                {
                    // Null is the runtime form of F# None, so an empty match list is reported as
                    // "no such work" rather than as Some of an empty list.
                    return null;
                }
                return FSharpOption<FSharpList<IR.IrWork>>.Some(matches);
            }
        }

        /// <summary>
        /// Maps a work to a BOOL reference to its finish-snapshot symbol, looked up by the work's
        /// Id.
        /// </summary>
        internal sealed class FinishSnapshotReference : FSharpFunc<IR.IrWork, IR.ScalarExpression>
        {
            public Dictionary<string, string> wFinishSnap;

            internal FinishSnapshotReference(Dictionary<string, string> wFinishSnap)
            {
                this.wFinishSnap = wFinishSnap;
            }

            public override IR.ScalarExpression Invoke(IR.IrWork w)
            {
                // The dictionary indexer throws KeyNotFoundException when wFinishSnap holds no
                // symbol for w.Id, so every work passed in must have been given a snapshot symbol
                // beforehand.
                return IR.ScalarExpression.NewScalarBoundReference(wFinishSnap[w.Id], IR.ScalarKind.BooleanKind, "BOOL");
            }
        }

        internal sealed class IntToStringAdapter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringAdapter(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class PartialIntFormatter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal PartialIntFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                return new IntToStringAdapter(Inner.Invoke(value));
            }
        }

        internal sealed class IntegerRangeMessage : FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal IntegerRangeMessage(FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(long value)
            {
                return new PartialIntFormatter(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Applies the int argument that follows an EdgeNameFormatter's string.
        /// </summary>
        internal sealed class SecondArgFormatter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal SecondArgFormatter(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// String-then-int formatter whose partial result is wrapped in SecondArgFormatter.
        /// </summary>
        internal sealed class EdgeNameFormatter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal EdgeNameFormatter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string text)
            {
                return new SecondArgFormatter(Inner.Invoke(text));
            }
        }

        /// <summary>
        /// Applies the int argument that follows an EdgePulseLabelFormatter's string.
        /// </summary>
        internal sealed class ThirdArgFormatter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal ThirdArgFormatter(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// String-then-int formatter whose partial result is wrapped in ThirdArgFormatter.
        /// </summary>
        internal sealed class EdgePulseLabelFormatter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal EdgePulseLabelFormatter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string text)
            {
                return new ThirdArgFormatter(Inner.Invoke(text));
            }
        }

        /// <summary>
        /// Applies the int argument that follows a NamedStringFormatterB's string; EdgeDetectRung
        /// uses this chain for its pulse-rung label.
        /// </summary>
        internal sealed class FourthArgFormatter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal FourthArgFormatter(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// String-then-int formatter that EdgeDetectRung builds around the "%s ... #%d" printf
        /// format.
        /// </summary>
        internal sealed class NamedStringFormatterB : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal NamedStringFormatterB(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string text)
            {
                return new FourthArgFormatter(Inner.Invoke(text));
            }
        }

        /// <summary>
        /// Deferred action that emits an edge-detect pulse for innerE: pSym gets the one-scan
        /// pulse, and prevSym holds innerE's value from the previous scan.
        /// </summary>
        internal sealed class EdgeDetectRung : FSharpFunc<Unit, Unit>
        {
            public List<PlcRungSpec> rungs;
            public string edgeKind;
            public IR.ScalarExpression innerE;
            /// <summary>
            /// Index that numbers the two rung labels, so that rungs from different edge detectors
            /// can be told apart.
            /// </summary>
            public int idx;
            public string prevSym;
            public string pSym;

            internal EdgeDetectRung(List<PlcRungSpec> rungs, string edgeKind, IR.ScalarExpression innerE, int idx, string prevSym, string pSym)
            {
                this.rungs = rungs;
                this.edgeKind = edgeKind;
                this.innerE = innerE;
                this.idx = idx;
                this.prevSym = prevSym;
                this.pSym = pSym;
            }

            public override Unit Invoke(Unit unitVar0)
            {
                // The previous-value symbol is read as a BOOL, so innerE is expected to be a
                // Boolean expression.
                IR.ScalarExpression prevRef = IR.ScalarExpression.NewScalarBoundReference(prevSym, IR.ScalarKind.BooleanKind, "BOOL");
                IR.ScalarExpression condition;
                // The edge kind is matched without regard to case, and any value other than "rise"
                // is treated as a falling edge.
                if (edgeKind.Equals("rise", StringComparison.OrdinalIgnoreCase))
                {
                    // Rising edge: the pulse is true when innerE is true now and was false on the
                    // last scan. For example, innerE false then true gives prev=false, so the
                    // pulse is 1; on the next scan prev=true, so the pulse is 0.
                    condition = sAnd(innerE, sNot(prevRef));
                }
                else
                {
                    // Falling edge: the pulse is true when innerE is false now and prevRef was
                    // true, which is the mirror case of a rising edge.
                    condition = sAnd(sNot(innerE), prevRef);
                }

                var labelFormat = new NamedStringFormatterB(
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s 에지 검출 #%d")));
                // This test compares exactly, with case, and "rise" selects the first label word
                // while every other value selects the second.
                string kindLabel = string.Equals(edgeKind, "rise") ? "상승" : "하강";
                // The pulse rung has to be added before the update rung. In rung order it then
                // reads prevSym before that symbol is overwritten; if the order were reversed,
                // prevSym would already equal innerE and the condition could never be true.
                AddPlcRung(rungs, "B0", pSym, condition, null, "ASSIGN", null, labelFormat.Invoke(kindLabel).Invoke(idx));

                string updateLabel = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                    new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("에지 직전값 갱신 #%d")).Invoke(idx);
                // Copies the current innerE into prevSym, so that on the next scan the pulse rung
                // compares against this scan's value.
                AddPlcRung(rungs, "B0", prevSym, innerE, null, "ASSIGN", null, updateLabel);
                return null;
            }
        }

        /// <summary>
        /// Translates one guard item and compares it with a fixed target expression, giving a
        /// Boolean ScalarExpression for each item, for example the equality tests of a membership
        /// check.
        /// </summary>
        internal sealed class GuardExprConverter : FSharpFunc<GE.Expr, IR.ScalarExpression>
        {
            public IR.ControlProjectIr ir;
            public IR.IoBindingPlanV2 ioPlan;
            public HashSet<string> usedNames;
            public List<PlcVarSpec> vars;
            public List<PlcRungSpec> rungs;
            public Dictionary<string, string> tokSymToMeasSym;
            public HashSet<string> notApplicableOrUnmeasuredFields;
            public Dictionary<string, Tuple<IR.ScalarKind, string>> productFieldsByName;
            public HashSet<string> productFieldIsTriBool;
            public Dictionary<string, string> tokMeasByName;
            public Dictionary<string, string> wFinishSnap;
            public FSharpList<SymEntry> allEntries;
            public FSharpList<IR.IrWork> orderedWorksForRef;
            /// <summary>
            /// Lists for deferred edge-pulse rungs and for the pulse-symbol map, which
            /// TranslateExpression may add to while it translates items.
            /// </summary>
            public List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs;
            public Dictionary<string, string> edgePulseMap;
            public string scope;
            public IR.ScalarKind targetKind;
            public IR.ScalarExpression targetExpr;

            internal GuardExprConverter(IR.ControlProjectIr ir, IR.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<IR.ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, FSharpList<SymEntry> allEntries, FSharpList<IR.IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope, IR.ScalarKind targetKind, IR.ScalarExpression targetExpr)
            {
                this.ir = ir;
                this.ioPlan = ioPlan;
                this.usedNames = usedNames;
                this.vars = vars;
                this.rungs = rungs;
                this.tokSymToMeasSym = tokSymToMeasSym;
                this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
                this.productFieldsByName = productFieldsByName;
                this.productFieldIsTriBool = productFieldIsTriBool;
                this.tokMeasByName = tokMeasByName;
                this.wFinishSnap = wFinishSnap;
                this.allEntries = allEntries;
                this.orderedWorksForRef = orderedWorksForRef;
                this.edgePulseB0Rungs = edgePulseB0Rungs;
                this.edgePulseMap = edgePulseMap;
                this.scope = scope;
                this.targetKind = targetKind;
                this.targetExpr = targetExpr;
            }

            public override IR.ScalarExpression Invoke(GE.Expr item)
            {
                // The false argument is passed on every item; edge-pulse and symbol state are
                // shared through the captured collections rather than returned.
                Tuple<IR.ScalarExpression, IR.ScalarKind> translated = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, item);
                IR.ScalarKind itemKind = translated.Item2;
                IR.ScalarExpression itemExpr = translated.Item1;
                // If either side has the real kind, plain "==" is not emitted; lowerRealEquality
                // builds the comparison instead. Integer and Boolean operands on both sides use
                // "==" directly.
                if (targetKind.Equals(IR.ScalarKind.RealKind) || itemKind.Equals(IR.ScalarKind.RealKind))
                {
                    return lowerRealEquality(true, targetExpr, itemExpr);
                }
                return IR.ScalarExpression.NewScalarBinary("==", targetExpr, itemExpr);
            }
        }

        /// <summary>
        /// Adapts CollectTokenReferences to a one-argument function, so that token names can be
        /// gathered for each expression in a list.
        /// </summary>
        internal sealed class GuardNameCollector : FSharpFunc<GE.Expr, FSharpList<string>>
        {
            public HashSet<string> notApplicableOrUnmeasuredFields;
            public Dictionary<string, string> tokMeasByName;

            internal GuardNameCollector(HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokMeasByName)
            {
                this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
                this.tokMeasByName = tokMeasByName;
            }

            public override FSharpList<string> Invoke(GE.Expr e)
            {
                return CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, e);
            }
        }

        /// <summary>
        /// Two-argument closure (scope, expression) that returns the validity conditions
        /// CollectValidityExpressions finds for the expression, using the captured symbol tables.
        /// </summary>
        internal sealed class ScopedExprMapper : OptimizedClosures.FSharpFunc<string, GE.Expr, FSharpList<IR.ScalarExpression>>
        {
            public IR.ControlProjectIr ir;
            public HashSet<string> usedNames;
            public List<PlcVarSpec> vars;
            public Dictionary<string, string> tokSymToMeasSym;
            public HashSet<string> notApplicableOrUnmeasuredFields;
            public Dictionary<string, Tuple<IR.ScalarKind, string>> productFieldsByName;
            public HashSet<string> productFieldIsTriBool;
            public Dictionary<string, string> tokMeasByName;
            public Dictionary<string, string> wFinishSnap;
            /// <summary>
            /// Maps a snapshot symbol to the expression that marks its observation as valid;
            /// CollectValidityExpressions reads it.
            /// </summary>
            public Dictionary<string, IR.ScalarExpression> obsValidExprBySnapSym;
            public FSharpList<SymEntry> allEntries;
            public FSharpList<IR.IrWork> orderedWorksForRef;

            internal ScopedExprMapper(IR.ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<IR.ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, IR.ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IR.IrWork> orderedWorksForRef)
            {
                this.ir = ir;
                this.usedNames = usedNames;
                this.vars = vars;
                this.tokSymToMeasSym = tokSymToMeasSym;
                this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
                this.productFieldsByName = productFieldsByName;
                this.productFieldIsTriBool = productFieldIsTriBool;
                this.tokMeasByName = tokMeasByName;
                this.wFinishSnap = wFinishSnap;
                this.obsValidExprBySnapSym = obsValidExprBySnapSym;
                this.allEntries = allEntries;
                this.orderedWorksForRef = orderedWorksForRef;
            }

            public override FSharpList<IR.ScalarExpression> Invoke(string scope, GE.Expr e)
            {
                return CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, e);
            }
        }

        /// <summary>
        /// Fold step that builds "acc or (target == it)". Folding the items [a, b] from a seed s
        /// gives ((s or target==a) or target==b).
        /// </summary>
        internal sealed class EqualityFold : OptimizedClosures.FSharpFunc<GE.Expr, GE.Expr, GE.Expr>
        {
            public GE.Expr target;
            /// <summary>
            /// Source token attached to every node that is built, so that the new nodes point back
            /// to the original guard position.
            /// </summary>
            public GE.Token sp;

            internal EqualityFold(GE.Expr target, GE.Token sp)
            {
                this.target = target;
                this.sp = sp;
            }

            public override GE.Expr Invoke(GE.Expr acc, GE.Expr it)
            {
                // A new equality node is created for each item, while target is shared by
                // reference between all of them.
                return GE.Expr.NewBinary(sp, "or", acc, GE.Expr.NewBinary(sp, "==", target, it));
            }
        }

        /// <summary>
        /// Stateless fold step that joins two scalar expressions with "and"; the single Instance is
        /// reused because the class has no fields.
        /// </summary>
        internal sealed class AndCombiner2 : OptimizedClosures.FSharpFunc<IR.ScalarExpression, IR.ScalarExpression, IR.ScalarExpression>
        {
            internal static readonly AndCombiner2 Instance = new AndCombiner2();

            internal AndCombiner2()
            {
            }

            public override IR.ScalarExpression Invoke(IR.ScalarExpression a, IR.ScalarExpression b)
            {
                // Folding [c1, c2, c3] from left to right gives ((c1 and c2) and c3).
                return IR.ScalarExpression.NewScalarBinary("and", a, b);
            }
        }
    }
}
