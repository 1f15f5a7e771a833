/*
 * Lowers IR expressions into PLC statements for a vendor user function block, turning each
 * expression into a literal text or the name of a symbol holding its value, paired with its scalar
 * kind. LowerExpression dispatches on the expression shape. It folds literals and resolves
 * references through ResolveSymbolRef. For negation and arithmetic it lowers the operands
 * recursively, then emits the operation into a fresh temporary, and it reduces any other
 * expression to one symbol through a boolean tree. LowerComparison emits a typed comparison into a
 * BOOL symbol and returns it as a tree atom. Every call shares one mutable context (usedNames,
 * globals, externalsUsed, mainStmts and the FSharpRef counters that number new symbols), so names
 * and statements are produced in the order operands are lowered.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using static Melronor.Core.GuardExpressions;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Returns the text that stands for the expression's value (a literal or a symbol name) and
        /// its kind. New symbols land in usedNames and globals, and statements go to mainStmts.
        /// Because an operand is always lowered before the operation that reads it, the operand's
        /// statements are emitted first.
        /// </summary>
        internal static Tuple<string, ScalarKind> LowerExpression(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, Expr expr)
        {
            if (expr.IsLiteral)
            {
                var item4 = ((Expr.Literal)expr).Item2;
                if (item4.IsInteger)
                {
                    var i = ((Value.Integer)item4).Item;
                    // The integer literal is a 64-bit value checked against the 32-bit DINT range.
                    // For example, 3000000000 either throws NumericProfileUnsupported when the
                    // vendor numeric profile is enforced, or lowers to the literal "0".
                    if (i < int.MinValue || i > int.MaxValue)
                    {
                        if (enforceVendorNumericProfile)
                        {
                            throw new TypedPlcIr.NumericProfileUnsupported(FSharpFunc<long, int>.InvokeFast<int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<long, int, int>>("VendorUserFbIr integer literal %d exceeds signed DINT [%d..%d] range.")), i, int.MinValue, int.MaxValue));
                        }
                        return new Tuple<string, ScalarKind>("0", ScalarKind.IntegerKind);
                    }

                    var i2 = (int)i;
                    // Invariant culture keeps the digits free of locale group separators.
                    return new Tuple<string, ScalarKind>(i2.ToString(global::System.Globalization.CultureInfo.InvariantCulture), ScalarKind.IntegerKind);
                }

                if (item4.IsReal)
                {
                    var r = ((Value.Real)item4).Item;
                    return new Tuple<string, ScalarKind>(FormatRealLiteral(r), ScalarKind.RealKind);
                }

                if (item4.IsText)
                {
                    var s = ((Value.Text)item4).Item;
                    // Text literals become the integer id from ioPlan's string table and are typed
                    // IntegerKind; a literal missing from the table lowers to id 0.
                    var optId = MapModule.TryFind<string, int>(s, ioPlan.StringTable.LiteralToId);
                    var fid = optId != null ? optId.Value : 0;
                    return new Tuple<string, ScalarKind>(fid.ToString(global::System.Globalization.CultureInfo.InvariantCulture), ScalarKind.IntegerKind);
                }

                // Any literal that is not integer, real or text is read as a boolean and rendered
                // as TRUE or FALSE.
                var b = ((Value.Boolean)item4).Item;
                return new Tuple<string, ScalarKind>(b ? "TRUE" : "FALSE", ScalarKind.BooleanKind);
            }

            if (expr.IsRef)
            {
                var item3 = ((Expr.Ref)expr).Item;
                var tuple2 = ResolveSymbolRef(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, global::Melronor.Core.GuardExpressions.referenceText(item3));
                var sym = tuple2.Item1;
                var k = tuple2.Item2;
                // The resolved symbol is recorded in externalsUsed, and the reference's kind is
                // converted with plcScalarKind for the result.
                RecordExternalSymbol(externalsUsed, sym);
                return new Tuple<string, ScalarKind>(sym, TypedPlcIr.plcScalarKind(k));
            }

            if (expr.IsUnary)
            {
                var unary = (Expr.Unary)expr;
                // Only "-" and "+" are handled here; any other unary operator falls through to the
                // boolean path at the end.
                if (string.Equals(unary.Item2, "-"))
                {
                    if (unary.Item3.IsLiteral)
                    {
                        var item4 = ((Expr.Literal)unary.Item3).Item2;
                        if (item4.IsInteger)
                        {
                            var i = ((Value.Integer)item4).Item;
                            var negated = -i;
                            // The range check is made on the negated value. For example, literal
                            // 2147483648 negates to -2147483648, which equals int.MinValue and
                            // passes, while 2147483649 fails. The error message prints the
                            // magnitude after a leading minus.
                            if (negated < int.MinValue || negated > int.MaxValue)
                            {
                                if (enforceVendorNumericProfile)
                                {
                                    throw new TypedPlcIr.NumericProfileUnsupported(FSharpFunc<long, int>.InvokeFast<int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<long, int, int>>("VendorUserFbIr integer literal -%d exceeds signed DINT [%d..%d] range.")), i, int.MinValue, int.MaxValue));
                                }
                                return new Tuple<string, ScalarKind>("0", ScalarKind.IntegerKind);
                            }

                            var i2 = (int)negated;
                            return new Tuple<string, ScalarKind>(i2.ToString(global::System.Globalization.CultureInfo.InvariantCulture), ScalarKind.IntegerKind);
                        }

                        if (item4.IsReal)
                        {
                            var r = ((Value.Real)item4).Item;
                            return new Tuple<string, ScalarKind>(FormatRealLiteral(-r), ScalarKind.RealKind);
                        }
                    }

                    // A non-literal operand, or a literal that is neither integer nor real, is
                    // lowered recursively first so its statements precede the negation.
                    var tuple2 = LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, unary.Item3);
                    var sym = tuple2.Item1;
                    var k = tuple2.Item2;
                    var t = TypedPlcIr.plcTypeOfKind(k);
                    var neg = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "CALC_NEG", t);
                    // DINT negation goes through EmitNegation, which receives the trap counters
                    // and fault-term list. Every other type is computed as "0.0" minus the operand
                    // with an empty guard list.
                    if (string.Equals(t, "DINT"))
                    {
                        EmitNegation(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, sym, neg);
                    }
                    else
                    {
                        EmitGuardedOp2(externalsUsed, mainStmts, ListModule.Empty<Tuple<bool, string>>(), VendorSysOp2.VSub, t, "0.0", sym, t, neg);
                    }
                    return new Tuple<string, ScalarKind>(neg, k);
                }
                else if (string.Equals(unary.Item2, "+"))
                {
                    // Unary plus emits nothing and returns the operand's lowering unchanged.
                    return LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, unary.Item3);
                }
            }

            if (expr.IsBinary)
            {
                var binary = (Expr.Binary)expr;
                var op = binary.Item2;
                var lit = op.ToLowerInvariant();
                // The operator is lowercased before the check, so "MOD" is handled like "mod";
                // non-arithmetic binary operators skip this block.
                if (ContainsValue2(lit, lit, ListModule.OfArray<string>(new[] { "+", "-", "*", "/", "mod", "%" })))
                {
                    // Operand lOp comes from Item4 and rOp from Item3. The right operand is
                    // lowered first, so its temporaries and statements come before those of the
                    // left.
                    var lOp = binary.Item4;
                    var op2 = binary.Item2;
                    var rOp = binary.Item3;
                    var tuple3 = LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, rOp);
                    var b = tuple3.Item2;
                    var rhs = tuple3.Item1;
                    var tuple4 = LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, lOp);
                    var lhs = tuple4.Item1;
                    // The kind is promoted to REAL when either side is REAL. For example, REAL
                    // left with INTEGER right gives RealKind through this branch, and INTEGER left
                    // with REAL right gives RealKind from the right operand.
                    if (tuple4.Item2.Equals(ScalarKind.RealKind))
                    {
                        b = ScalarKind.RealKind;
                    }
                    // The result PLC type and kind are taken from the right operand's kind,
                    // or REAL when the left operand is REAL.
                    var j = TypedPlcIr.plcTypeOfKind(b);
                    var normalized = op2.ToLowerInvariant();
                    // The default arm covers both "mod" and "%", giving the temporary name hint
                    // CALC_MOD.
                    var text = normalized switch
                    {
                        "+" => "ADD",
                        "-" => "SUB",
                        "*" => "MUL",
                        "/" => "DIV",
                        _ => "MOD"
                    };
                    // The temporary is named from the hint, for example CALC_ADD for "+", and is
                    // typed with j. It receives the operation's result and is returned as the
                    // expression's symbol.
                    var neg = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "CALC_" + text, j);
                    var normalized2 = op2.ToLowerInvariant();
                    switch (normalized2)
                    {
                        case "+":
                            // For "+", "-" and "*", DINT results go through EmitDintMathOp with
                            // the trap context, while other types use EmitGuardedOp2 with no
                            // guards. In every call rhs is passed before lhs.
                            if (string.Equals(j, "DINT"))
                            {
                                EmitDintMathOp(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorSysOp2.VAdd, rhs, lhs, neg);
                            }
                            else
                            {
                                EmitGuardedOp2(externalsUsed, mainStmts, ListModule.Empty<Tuple<bool, string>>(), VendorSysOp2.VAdd, j, rhs, lhs, j, neg);
                            }
                            break;
                        case "-":
                            if (string.Equals(j, "DINT"))
                            {
                                EmitDintMathOp(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorSysOp2.VSub, rhs, lhs, neg);
                            }
                            else
                            {
                                EmitGuardedOp2(externalsUsed, mainStmts, ListModule.Empty<Tuple<bool, string>>(), VendorSysOp2.VSub, j, rhs, lhs, j, neg);
                            }
                            break;
                        case "*":
                            if (string.Equals(j, "DINT"))
                            {
                                EmitDintMathOp(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorSysOp2.VMul, rhs, lhs, neg);
                            }
                            else
                            {
                                EmitGuardedOp2(externalsUsed, mainStmts, ListModule.Empty<Tuple<bool, string>>(), VendorSysOp2.VMul, j, rhs, lhs, j, neg);
                            }
                            break;
                        // Division is always emitted through EmitGuardedArithmetic, whatever the
                        // result type. It receives type j together with the trap counters and
                        // fault-term list.
                        case "/":
                            EmitGuardedArithmetic(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorSysOp2.VDiv, j, rhs, lhs, neg);
                            break;
                        default:
                            // Modulo follows the same guarded path as division, with VMod.
                            EmitGuardedArithmetic(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorSysOp2.VMod, j, rhs, lhs, neg);
                            break;
                    }
                    return new Tuple<string, ScalarKind>(neg, b);
                }
            }
            // Everything not handled above, such as comparisons, logical forms and non-arithmetic
            // operators, is built as a boolean tree and reduced to a single symbol. The name hint
            // is COND_VAL when isXgiReadable is set and TMP_BOOL otherwise.
            var tree = BuildBoolTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, expr);
            var hint = isXgiReadable ? "COND_VAL" : "TMP_BOOL";
            return new Tuple<string, ScalarKind>(ResolveBoolTreeToSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, hint, "Boolean Scalar Operand", tree), ScalarKind.BooleanKind);
        }

        /// <summary>
        /// Scans the F# list front to back and compares each element with op using case-sensitive
        /// ordinal equality. It stops at the first match, so an empty list gives false.
        /// </summary>
        internal static bool ContainsOperator<a>(string op, a e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                var tail = xs1;
                var next = tail.TailOrNull;
                var head = tail.HeadOrDefault;
                if (string.Equals(op, head))
                {
                    return true;
                }

                xs1 = next;
            }

            return false;
        }

        /// <summary>
        /// Emits one comparison of lOp and rOp (already lowered symbol or literal texts) of PLC
        /// type dt into a BOOL result. It returns that result as a tree atom, and the result symbol
        /// must be written before any reader of the tree.
        /// </summary>
        internal static VendorBoolTree LowerComparison(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, FSharpOption<string> hintOpt, string op, string dt, string lOp, string rOp)
        {
            // Under the vendor numeric profile, REAL equality and inequality ("=", "==", "<>",
            // "!=") throw, while ordered REAL comparisons still lower. Without the profile, all
            // six operators lower for REAL.
            if (enforceVendorNumericProfile && string.Equals(dt, "REAL"))
            {
                var path = ContainsOperator(op, op, ListModule.OfArray<string>(new[] { "=", "==", "<>", "!=" }));
                if (path)
                {
                    throw new TypedPlcIr.NumericProfileUnsupported("REAL equality requires REAL-EQ-TOL-1 LREAL lowering, unavailable in the current PLC UserFB/AOI profile");
                }
            }
            VendorSysOp2 op2 = null;
            string text = null;
            // The two spellings of equality and of inequality each map to the same operation and
            // name tag.
            if (string.Equals(op, "=") || string.Equals(op, "=="))
            {
                op2 = VendorSysOp2.Equal;
                text = "EQ";
            }
            else if (string.Equals(op, "<>") || string.Equals(op, "!="))
            {
                op2 = VendorSysOp2.NotEqual;
                text = "NE";
            }
            else if (string.Equals(op, "<"))
            {
                op2 = VendorSysOp2.LessThan;
                text = "LT";
            }
            else if (string.Equals(op, "<="))
            {
                op2 = VendorSysOp2.LessOrEqual;
                text = "LE";
            }
            else if (string.Equals(op, ">"))
            {
                op2 = VendorSysOp2.GreaterThan;
                text = "GT";
            }
            else
            {
                // Every operator string not matched above, including ">=", maps to GreaterOrEqual
                // with tag GE.
                op2 = VendorSysOp2.GreaterOrEqual;
                text = "GE";
            }
            // When readable, a global BOOL is declared with initial value FALSE and a description
            // of the comparison. It is named by a non-blank hint, or else by tag plus a compacted
            // slug of both operands; for op "<" with operands A and B the name starts "CMP_LT_"
            // and the description is "Compare A < B". Otherwise a COND_VAL scratch temporary is
            // allocated.
            var text2 = isXgiReadable ? DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, (hintOpt != null) && !string.IsNullOrWhiteSpace(hintOpt.Value) ? hintOpt.Value : "CMP_" + text + "_" + compactPairSlug(26, ToSymbolSlug(lOp), ToSymbolSlug(rOp)), "BOOL", "FALSE", null, FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("Compare %s %s %s")), lOp, op, rOp), false, "RO", "INTERNAL", false) : CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "COND_VAL", "BOOL");
            var text3 = text2;
            // The comparison runs with no guard terms, compares in dt, and stores its BOOL output
            // in the chosen symbol, with operands in lOp, rOp order.
            EmitGuardedOp2(externalsUsed, mainStmts, ListModule.Empty<Tuple<bool, string>>(), op2, dt, lOp, rOp, "BOOL", text3);
            // The atom wraps the result symbol with its flag set to true.
            return VendorBoolTree.NewVBAtom(true, text3);
        }
    }
}
