/*
 * Lowers a boolean guard expression into two vendor boolean trees at once: one that holds when the
 * expression is true and one that holds when it is false. Validity conditions can therefore make
 * both sides false, which deriving one side by plain negation could not do. BuildBoolTreePair
 * switches on the expression kind, recurses into sub-expressions, and hands symbol resolution,
 * value lowering and comparison emission to other methods of the same partial class. Each
 * recursive call passes along the same mutable collections and reference cells (names, globals,
 * external symbols, main statements, index counters), so the order of the calls fixes the order in
 * which anything gets registered or emitted. Unsupported operators and expression kinds end the
 * lowering with a VendorUserFbUnsupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    /// <summary>
    /// Returns (holds, fails) for expr, and the two trees need not be complements. Where a
    /// referenced value is marked not applicable or unmeasured, or has an observation-validity
    /// tree, the affected side is ANDed with that condition. A caller testing Item2 then gets false
    /// rather than true when the data behind the expression is not valid. The left operand is
    /// always built before the right, and every recursive call passes the same arguments, except
    /// for the sub-expression.
    /// </summary>
    internal static Tuple<VendorBoolTree, VendorBoolTree> BuildBoolTreePair(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, Expr expr)
    {
        switch (expr)
        {
            // Only boolean literals are handled here; a literal of any other value type falls
            // through to the default arm and throws. True yields (VBTrue, VBFalse), and false
            // yields the swapped pair.
            case Expr.Literal l8 when l8.Item2 is Value.Boolean l8i:
                return l8i.Item
                    ? Tuple.Create(VendorBoolTree.VBTrue, VendorBoolTree.VBFalse)
                    : Tuple.Create(VendorBoolTree.VBFalse, VendorBoolTree.VBTrue);
            case Expr.Ref r0:
            {
                // The textual form of the reference feeds both resolution and the token prefix
                // test below, so the prefix must match exactly as written, case included.
                string refRaw = GuardExpressions.referenceText(r0.Item);
                // Resolution receives the shared collections and counters; only the resolved
                // symbol name is used afterwards, and the returned kind is not read.
                Tuple<string, ScalarKind> re81 = ResolveSymbolRef(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, refRaw);
                string tok = re81.Item1;
                // Recorded before any branch, so every path through this case marks the resolved
                // symbol as used.
                RecordExternalSymbol(externalsUsed, tok);
                // For token fields, validity comes from the not-applicable set rather than from
                // obsValidTreeBySnapSym.
                if (refRaw.StartsWith("token.", StringComparison.Ordinal))
                {
                    // Six is the length of the prefix, so "token.x" gives the field name "x".
                    string tokenFld = refRaw.Substring(6);
                    if (notApplicableOrUnmeasuredFields.Contains(tokenFld))
                    {
                        // For a field marked not applicable or unmeasured, both sides are gated by
                        // the field's validity tree, so neither the field nor its negation holds
                        // when that tree is false.
                        VendorBoolTree validTree = ResolveTokenAtom(externalsUsed, tokMeasByName, effMeasByWorkField, currentTokenWorkIdOpt, tokenFld);
                        return Tuple.Create(vbAnd(validTree, VendorBoolTree.NewVBAtom(true, tok)), vbAnd(validTree, VendorBoolTree.NewVBAtom(false, tok)));
                    }
                    // Token fields without such a marking get an ungated atom pair.
                    return Tuple.Create(VendorBoolTree.NewVBAtom(true, tok), VendorBoolTree.NewVBAtom(false, tok));
                }
                VendorBoolTree? maybeObsValid = null;
                // Symbols with an observation-validity tree get asymmetric gating: the true side
                // is the bare atom, while the false side also requires validity, so an invalid
                // observation never counts as false.
                bool haveObsValid = obsValidTreeBySnapSym.TryGetValue(tok, out maybeObsValid);
                if (haveObsValid)
                {
                    VendorBoolTree vt = maybeObsValid!;
                    // The validity tree's own symbols are recorded as well, because that tree
                    // becomes part of the returned false side.
                    CollectExternalSymbols(externalsUsed, vt);
                    return Tuple.Create(VendorBoolTree.NewVBAtom(true, tok), vbAnd(vt, VendorBoolTree.NewVBAtom(false, tok)));
                }
                // For plain symbols, the true side uses the atom built with true and the false
                // side uses the atom built with false.
                return Tuple.Create(VendorBoolTree.NewVBAtom(true, tok), VendorBoolTree.NewVBAtom(false, tok));
            }
            // The three spellings of negation are matched case-sensitively, so a spelling such as
            // "Not" does not match and reaches the default arm.
            case Expr.Unary u2
                when string.Equals(u2.Item2, "not", StringComparison.Ordinal) ||
                     string.Equals(u2.Item2, "!", StringComparison.Ordinal) ||
                     string.Equals(u2.Item2, "NOT", StringComparison.Ordinal):
            {
                Expr inner = u2.Item3;
                var pneg = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, inner);
                // Negation only swaps the operand's pair, so any validity gating carries over: not
                // x is neither true nor false when x is invalid. A double negation swaps twice and
                // returns the original pair.
                return Tuple.Create(pneg.Item2, pneg.Item1);
            }
            // An edge is lowered as a single boolean tree. Any validity trees collected from its
            // operand gate both sides, so an invalid operand leaves both the edge and its
            // negation false.
            case Expr.Edge c0:
            {
                // The whole edge expression, not only its operand, is passed to BuildBoolTree,
                // which also receives edgeMemMap and the shared counters.
                VendorBoolTree me = BuildBoolTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, expr);
                // Distinct drops repeated validity trees, so an operand that refers to the same
                // observed symbol twice contributes its condition once.
                FSharpList<VendorBoolTree> oals = ListModule.Distinct(CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, expr));
                // TailOrNull is null only for the empty list; with no validity conditions the
                // false side is the plain negation of the edge.
                if (oals.TailOrNull == null)
                    return Tuple.Create(me, vbNot(me));
                // These symbols are marked as used because every validity tree becomes part of
                // both returned trees.
                foreach (VendorBoolTree al0 in oals)
                    CollectExternalSymbols(externalsUsed, al0);
                // The fold starts from VBTrue and combines each validity tree in list order
                // through BoolAndPair; with trees a and b, the result joins VBTrue, a and b.
                VendorBoolTree obs = ListModule.Fold<VendorBoolTree, VendorBoolTree>(BoolAndPair.Instance, VendorBoolTree.VBTrue, oals);
                return Tuple.Create(vbAnd(obs, me), vbAnd(obs, vbNot(me)));
            }
            // A range test is rewritten as two inclusive bounds joined by and, then lowered
            // through the Binary case. For value x, low 1 and high 5, this becomes (x >= 1) and (x
            // <= 5). The range's token is reused for all three synthetic nodes, and the value
            // expression appears twice, so it is lowered twice.
            case Expr.Range r0:
                return BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, Expr.NewBinary(r0.Item1, "and", Expr.NewBinary(r0.Item1, ">=", r0.Item2, r0.Item3), Expr.NewBinary(r0.Item1, "<=", r0.Item2, r0.Item4)));
            case Expr.Set s0:
            {
                FSharpList<Expr> setLst = s0.Item3;
                // An empty set contains nothing, so membership is constantly false and its
                // negation constantly true.
                if (setLst.TailOrNull == null)
                    return Tuple.Create(VendorBoolTree.VBFalse, VendorBoolTree.VBTrue);
                Expr v0 = s0.Item2;
                Token st0 = s0.Item1;
                FSharpList<Expr> restSet = setLst.TailOrNull;
                Expr firstItem = setLst.HeadOrDefault;
                // Membership becomes a chain of equality tests. It starts from v == first item,
                // and OrEqualityFolder adds each remaining item in order, so {a, b} starts from v
                // == a and then folds in b. The set's token is reused for every generated node.
                Expr disj = ListModule.Fold<Expr, Expr>(new OrEqualityFolder(v0, st0), Expr.NewBinary(st0, "==", v0, firstItem), restSet);
                // The rewritten expression goes through the Binary case, so each item comparison
                // carries its own validity gating.
                return BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, disj);
            }
            case Expr.Binary bin:
            {
                string binOp = bin.Item2;
                // Operators are compared after lower-casing, so "AND", "Or" and "XOR" also match;
                // the exception message below keeps the original spelling.
                string bkey = binOp.ToLowerInvariant();
                if (string.Equals(bkey, "and", StringComparison.Ordinal) ||
                    string.Equals(bkey, "&", StringComparison.Ordinal) ||
                    string.Equals(bkey, "&&", StringComparison.Ordinal))
                {
                    var pl = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item3);
                    var pr = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item4);
                    // The conjunction holds when both true sides hold and fails when either false
                    // side holds (De Morgan). Building the false side from the operands' false
                    // sides, rather than negating the true tree, keeps each operand's gating, so
                    // an invalid operand can leave both results false.
                    return Tuple.Create(vbAnd(pl.Item1, pr.Item1), OrTrees(pl.Item2, pr.Item2));
                }
                if (string.Equals(bkey, "or", StringComparison.Ordinal) || string.Equals(bkey, "||", StringComparison.Ordinal))
                {
                    var pl = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item3);
                    var pr = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item4);
                    // Dual of the and case: true when either true side holds, false only when both
                    // false sides hold.
                    return Tuple.Create(OrTrees(pl.Item1, pr.Item1), vbAnd(pl.Item2, pr.Item2));
                }
                if (string.Equals(bkey, "xor", StringComparison.Ordinal))
                {
                    var pl = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item3);
                    var pr = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item4);
                    // Exclusive or is true when exactly one operand is true, written as (L true
                    // and R false) or (L false and R true), and false when both agree. Every term
                    // is built from the operand pairs, so it inherits their gating.
                    return Tuple.Create(OrTrees(vbAnd(pl.Item1, pr.Item2), vbAnd(pl.Item2, pr.Item1)), OrTrees(vbAnd(pl.Item1, pr.Item1), vbAnd(pl.Item2, pr.Item2)));
                }
                if (string.Equals(bkey, "=", StringComparison.Ordinal) ||
                    string.Equals(bkey, "==", StringComparison.Ordinal) ||
                    string.Equals(bkey, "<>", StringComparison.Ordinal) ||
                    string.Equals(bkey, "!=", StringComparison.Ordinal))
                {
                    // Both = and == test equality; <> and != are handled by the same code with the
                    // result sides exchanged.
                    bool wantEq = string.Equals(bkey, "=", StringComparison.Ordinal) || string.Equals(bkey, "==", StringComparison.Ordinal);
                    string useScope = scope;
                    // The right operand's kind is inferred only when the left is not boolean, so a
                    // boolean on either side selects the boolean comparison path.
                    ScalarKind rk0 = InferScalarKind(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, useScope, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, bin.Item3);
                    bool boolOperands = rk0.Equals(ScalarKind.BooleanKind);
                    if (!boolOperands)
                    {
                        rk0 = InferScalarKind(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, useScope, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, bin.Item4);
                        boolOperands = rk0.Equals(ScalarKind.BooleanKind);
                    }
                    if (boolOperands)
                    {
                        Expr? maybeLitExpr = null;
                        bool litBit = false;
                        bool hasLit = true;
                        // The left side is tested for a boolean literal first, so when both sides
                        // are literals, the right literal becomes the expression to lower.
                        if (bin.Item3 is Expr.Literal llbin && llbin.Item2 is Value.Boolean llvb)
                        {
                            maybeLitExpr = bin.Item4;
                            litBit = llvb.Item;
                        }
                        else if (bin.Item4 is Expr.Literal lractb && lractb.Item2 is Value.Boolean lractv)
                        {
                            maybeLitExpr = bin.Item3;
                            litBit = lractv.Item;
                        }
                        else
                        {
                            hasLit = false;
                        }
                        if (hasLit)
                        {
                            var pb = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, maybeLitExpr!);
                            // Comparing with a literal reduces to the other side's pair, swapped
                            // when the literal disagrees with the operator. For x == false, litBit
                            // is false and wantEq is true, so the pair is swapped; for x != false,
                            // both are false and the pair is kept.
                            return litBit == wantEq ? Tuple.Create(pb.Item1, pb.Item2) : Tuple.Create(pb.Item2, pb.Item1);
                        }
                        var pl = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item3);
                        var pr = BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item4);
                        // Without a literal, equality holds when both operands are true or both
                        // are false, and inequality is the mirror case. Both trees are built from
                        // the operand pairs, so invalid operands make both false.
                        VendorBoolTree sameTree = OrTrees(vbAnd(pl.Item1, pr.Item1), vbAnd(pl.Item2, pr.Item2));
                        VendorBoolTree diffTree = OrTrees(vbAnd(pl.Item1, pr.Item2), vbAnd(pl.Item2, pr.Item1));
                        return wantEq ? Tuple.Create(sameTree, diffTree) : Tuple.Create(diffTree, sameTree);
                    }
                    (string ls0, ScalarKind lk0) = LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item3);
                    (string rs0, ScalarKind rk1) = LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item4);
                    // The PLC type used for both comparisons comes from the left operand's lowered
                    // kind.
                    string plcDom = TypedPlcIr.plcTypeOfKind(lk0);
                    // Token fields marked not applicable or unmeasured are collected from both
                    // operands and deduplicated, so a field used on both sides is gated once.
                    FSharpList<string> accDistinct = ListModule.Distinct(ListModule.Append(
                        CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, bin.Item3),
                        CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, bin.Item4)));
                    // Observation-validity trees from both operands are gathered and deduplicated
                    // in the same way.
                    FSharpList<VendorBoolTree> extra = ListModule.Distinct(ListModule.Append(
                        CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, bin.Item3),
                        CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, bin.Item4)));
                    // Every validity tree's symbols are recorded because these trees join the gate
                    // applied below.
                    foreach (var ex in extra)
                        CollectExternalSymbols(externalsUsed, ex);
                    {
                        // The gate list holds one atom per collected token field, resolved through
                        // resolveTokenMeasAtom, followed by the validity trees.
                        FSharpList<VendorBoolTree> workList = ListModule.Append(
                            ListModule.Map(resolveTokenMeasAtom, accDistinct),
                            extra);
                        // The false side is emitted as the opposite comparison rather than as a
                        // negation, so a == b is paired with a != b and the gate can be applied to
                        // each side separately.
                        string breq = wantEq ? "==" : "!=";
                        string bneq = wantEq ? "!=" : "==";
                        // Each call lowers its own comparison from the same lowered operand
                        // strings, so any effect the helper has on the shared state happens once
                        // per side.
                        VendorBoolTree matchBlock = LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, breq, plcDom, ls0, rs0);
                        VendorBoolTree ctradBlock = LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, bneq, plcDom, ls0, rs0);
                        // With nothing to gate, the raw comparison pair is returned.
                        if (workList.TailOrNull == null)
                            return Tuple.Create(matchBlock, ctradBlock);
                        // Otherwise, all gate terms are combined starting from VBTrue and applied
                        // to both sides, so with an unmeasured field both the match and the
                        // opposite comparison are false.
                        VendorBoolTree allOk = ListModule.Fold<VendorBoolTree, VendorBoolTree>(BoolAndPair.Instance, VendorBoolTree.VBTrue, workList);
                        return Tuple.Create(vbAnd(allOk, matchBlock), vbAnd(allOk, ctradBlock));
                    }
                }
                if (string.Equals(bkey, "<", StringComparison.Ordinal) ||
                    string.Equals(bkey, "<=", StringComparison.Ordinal) ||
                    string.Equals(bkey, ">", StringComparison.Ordinal) ||
                    string.Equals(bkey, ">=", StringComparison.Ordinal))
                {
                    (string xs0, ScalarKind rks0) = LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item3);
                    (string ys0, ScalarKind rk2) = LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, bin.Item4);
                    // As in the equality case, the PLC type comes from the left operand's kind.
                    string plcDom = TypedPlcIr.plcTypeOfKind(rks0);
                    // Not-applicable token fields from both operands are collected and
                    // deduplicated, as in the equality case.
                    FSharpList<string> accDistinct = ListModule.Distinct(ListModule.Append(
                        CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, bin.Item3),
                        CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, bin.Item4)));
                    // Observation-validity trees from both operands are gathered for the same
                    // gate.
                    FSharpList<VendorBoolTree> extra = ListModule.Distinct(ListModule.Append(
                        CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, bin.Item3),
                        CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, bin.Item4)));
                    // Their symbols are recorded because the trees become part of both returned
                    // sides.
                    foreach (var ex in extra)
                        CollectExternalSymbols(externalsUsed, ex);
                    {
                        // Measurement atoms for the collected fields come first, followed by the
                        // validity trees.
                        FSharpList<VendorBoolTree> workList = ListModule.Append(
                            ListModule.Map(resolveTokenMeasAtom, accDistinct),
                            extra);
                        // The false side uses the complementary relation: < pairs with >=, <= with
                        // >, > with <=, and >= with <. For x < 5, the false side is x >= 5.
                        string brel = bkey switch
                        {
                            "<" => ">=",
                            "<=" => ">",
                            ">" => "<=",
                            ">=" => "<",
                            _ => "<",
                        };
                        // The true side uses the lower-cased operator, which for these four
                        // symbols is identical to the original spelling.
                        VendorBoolTree matchBlock = LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, bkey, plcDom, xs0, ys0);
                        VendorBoolTree ctradBlock = LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, brel, plcDom, xs0, ys0);
                        if (workList.TailOrNull == null)
                            return Tuple.Create(matchBlock, ctradBlock);
                        // Gating works as in the equality case: every term must hold on both
                        // sides.
                        VendorBoolTree allOk = ListModule.Fold<VendorBoolTree, VendorBoolTree>(BoolAndPair.Instance, VendorBoolTree.VBTrue, workList);
                        return Tuple.Create(vbAnd(allOk, matchBlock), vbAnd(allOk, ctradBlock));
                    }
                }
                // Any other binary operator, including arithmetic ones, is rejected, with its
                // original spelling in the message.
                throw new VendorUserFbUnsupportedException("VENDOR_USERFB_UNSUPPORTED_BOOL_OP: " + binOp);
            }
            default:
                // Every other expression kind is rejected, including a non-boolean literal or a
                // unary operator other than negation.
                throw new VendorUserFbUnsupportedException("VENDOR_USERFB_INVALID_BOOL_EXPR");
        }
    }
}
