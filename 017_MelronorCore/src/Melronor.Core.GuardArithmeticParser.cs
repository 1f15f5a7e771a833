/*
 * Type-checks one tokenized guard expression with a recursive-descent parser that has levels for
 * 'or', 'and', comparisons and 'in' tests, additive and multiplicative operators, and primary
 * terms. Each level returns an operand kind plus an optional numeric value. CheckGuardArithmetic
 * creates the shared mutable state: a cursor into the token array, a step counter, the known,
 * valid and waiverEligible flags, and two error-token lists. The levels update that state by
 * reference instead of returning it. known drops when the input is not fully understood, valid
 * drops when operand kinds do not fit an operator, and waiverEligible drops when a resolved name
 * is marked ineligible. Parenthesized subexpressions re-enter the top level one depth deeper, and
 * dotted names go through a resolver built once at the start. FlushPendingDiagnostics and
 * OccursExactlyOnce are small standalone helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Resolves a dotted name through resolve. A name that resolves but is not waiver-eligible
        /// clears waiverEligible for the whole guard; an unresolved name gives None.
        /// </summary>
        internal static FSharpOption<CoreEngine.GuardArithmeticType> djw(FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<bool> waiverEligible, FSharpList<CoreEngine.Tok> segments)
        {
            // resolve receives every collected segment at once and answers with the kind and a
            // waiver flag, or None when the name is unknown.
            FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>> resolved = resolve.Invoke(segments);
            if (resolved == null)
            {
                return null;
            }
            // Clearing is one-way: once any name in the guard is ineligible, later eligible names
            // do not restore the flag. Unresolved names leave it untouched, and the caller clears
            // known for them instead.
            if (!resolved.Value.Item2)
            {
                waiverEligible.contents = false;
            }
            return FSharpOption<CoreEngine.GuardArithmeticType>.Some(resolved.Value.Item1);
        }

        /// <summary>Consumes the token at the cursor when its text is value.</summary>
        internal static bool djy(CoreEngine.Tok[] tokens, FSharpRef<int> cursor, string value)
        {
            if (IsTokenValueAt(tokens, cursor, value))
            {
                // The cursor advances only on a match, so callers can chain djy calls as
                // alternatives, as in the "or"/"||" loops, without losing position on a miss.
                cursor.contents++;
                return true;
            }
            return false;
        }

        /// <summary>Expects value at the cursor; when it is missing the guard becomes unknown.</summary>
        internal static void djz(CoreEngine.Tok[] tokens, FSharpRef<int> cursor, FSharpRef<bool> known, string value)
        {
            // The cursor does not move when the token is absent, so parsing carries on from the
            // same place and only the known flag records the gap.
            if (!djy(tokens, cursor, value))
            {
                known.contents = false;
            }
        }

        /// <summary>
        /// Counts one parse step and tells whether the depth and the shared step budget (the guard
        /// expression limits) still allow going on.
        /// </summary>
        internal static bool dka(FSharpRef<bool> known, FSharpRef<int> steps, int depth)
        {
            // The counter is shared by the whole parse and incremented before the test, so the
            // call that first exceeds MaxExpressionSteps already returns false. depth grows only
            // at parentheses in ParsePrimary.
            steps.contents++;
            return depth <= GuardExpressions.MaxExpressionDepth && steps.contents <= GuardExpressions.MaxExpressionSteps;
        }

        /// <summary>The whole guard: 'or' ('||') over 'and' terms, each side Bool.</summary>
        internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> dkk(CoreEngine.Tok[] tokens, List<CoreEngine.Tok> unaryNotErrors, List<CoreEngine.Tok> stringOrderingErrors, FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, FSharpRef<bool> waiverEligible, FSharpRef<int> steps, int depth)
        {
            // The left operand is parsed first and then folded with each further right operand, so
            // "a or b or c" is combined as (a or b) or c. The word and symbol spellings are
            // interchangeable at each step.
            Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> left = dkl(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
            while (djy(tokens, cursor, "or") || djy(tokens, cursor, "||"))
            {
                Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> right = dkl(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
                left = EvaluateLogical<double>(valid, left.Item1, left.Item2, right.Item1, right.Item2);
            }
            return left;
        }

        /// <summary>'and' ('&amp;&amp;') over unary terms, each side Bool.</summary>
        internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> dkl(CoreEngine.Tok[] tokens, List<CoreEngine.Tok> unaryNotErrors, List<CoreEngine.Tok> stringOrderingErrors, FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, FSharpRef<bool> waiverEligible, FSharpRef<int> steps, int depth)
        {
            Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> left = ParseUnaryNot(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
            // This loop sits below the 'or' level, so "a or b and c" groups as a or (b and c).
            while (djy(tokens, cursor, "and") || djy(tokens, cursor, "&&"))
            {
                Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> right = ParseUnaryNot(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
                left = EvaluateLogical<double>(valid, left.Item1, left.Item2, right.Item1, right.Item2);
            }
            return left;
        }

        /// <summary>
        /// Compares two operand kinds with F# structural equality; ContainsGuardType uses it for
        /// list membership.
        /// </summary>
        internal static bool GuardTypeEquals(CoreEngine.GuardArithmeticType leftKind, CoreEngine.GuardArithmeticType listElement)
        {
            return leftKind.Equals(listElement, LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Linear scan of an F# list for leftKind. The empty list is recognized by its null
        /// TailOrNull, and the first match returns true.
        /// </summary>
        internal static bool ContainsGuardType<T>(CoreEngine.GuardArithmeticType leftKind, T e, FSharpList<CoreEngine.GuardArithmeticType> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull == null)
                {
                    return false;
                }
                FSharpList<CoreEngine.GuardArithmeticType> list = xs1;
                FSharpList<CoreEngine.GuardArithmeticType> fSharpList = list.TailOrNull;
                CoreEngine.GuardArithmeticType guardArithmeticType = list.HeadOrDefault;
                if (GuardTypeEquals(leftKind, guardArithmeticType))
                {
                    break;
                }
                xs1 = fSharpList;
            }
            return true;
        }

        /// <summary>
        /// Parses one additive operand and checks for a single following comparison operator or
        /// 'in'. If either is present, it checks the kinds on both sides and returns BoolOperand
        /// with no constant value; otherwise the additive result passes through unchanged. Only one
        /// operator is taken here, so a second "&lt;" in "a &lt; b &lt; c" is not consumed at this
        /// level.
        /// </summary>
        internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> ParseComparison(CoreEngine.Tok[] tokens, List<CoreEngine.Tok> unaryNotErrors, List<CoreEngine.Tok> stringOrderingErrors, FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, FSharpRef<bool> waiverEligible, FSharpRef<int> steps, int depth)
        {
            Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple = CoreEngine.ParseAdditive(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
            CoreEngine.GuardArithmeticType item = tuple.Item1;
            // Guards against reading past the end before inspecting the next token's text.
            if (cursor.contents < tokens.Length)
            {
                // Throughout this parser dup holds a token's text and duo its kind, as the
                // comparisons with "OP", "INT" and "IDENT" show.
                string dup = tokens[cursor.contents].dup;
                FSharpList<string> xs = FSharpList<string>.Cons("==", FSharpList<string>.Cons("!=", FSharpList<string>.Cons("<", FSharpList<string>.Cons("<=", FSharpList<string>.Cons(">", FSharpList<string>.Cons(">=", FSharpList<string>.Empty))))));
                if (CoreEngine.ContainsValue(dup, dup, xs))
                {
                    Tok tok = tokens[cursor.contents];
                    dup = tok.dup;
                    cursor.contents++;
                    Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple2 = CoreEngine.ParseAdditive(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
                    CoreEngine.GuardArithmeticType item2 = tuple2.Item1;
                    // String ordering is recorded only for tokens of kind "OP" whose operator is
                    // <, <=, > or >=. Both sides must also have one of the four concrete kinds, so
                    // a NotChecked side is never recorded here.
                    if (string.Equals(tok.duo, "OP"))
                    {
                        xs = FSharpList<string>.Cons("<", FSharpList<string>.Cons("<=", FSharpList<string>.Cons(">", FSharpList<string>.Cons(">=", FSharpList<string>.Empty))));
                        if (CoreEngine.ContainsOperator(dup, dup, xs))
                        {
                            FSharpList<CoreEngine.GuardArithmeticType> xs2 = FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.BoolOperand, FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.IntOperand, FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.FloatOperand, FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.StringOperand, FSharpList<CoreEngine.GuardArithmeticType>.Empty))));
                            if (CoreEngine.ContainsLeftKind(item, item, xs2))
                            {
                                FSharpList<CoreEngine.GuardArithmeticType> xs3 = FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.BoolOperand, FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.IntOperand, FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.FloatOperand, FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.StringOperand, FSharpList<CoreEngine.GuardArithmeticType>.Empty))));
                                if (CoreEngine.ContainsRightKind(item2, item2, xs3))
                                {
                                    CoreEngine.GuardArithmeticType guardArithmeticType2 = CoreEngine.GuardArithmeticType.StringOperand;
                                    // Example: name < "b" with a String-typed name adds the "<"
                                    // token here and, because String is neither Int nor Float,
                                    // also clears valid below.
                                    if (item.Equals(guardArithmeticType2, LanguagePrimitives.GenericEqualityComparer) || item2.Equals(guardArithmeticType2, LanguagePrimitives.GenericEqualityComparer))
                                    {
                                        stringOrderingErrors.Add(tok);
                                    }
                                }
                            }
                        }
                    }
                    // Comparable requires equal, checked kinds: == and != accept any such kind,
                    // while ordering accepts only Int or Float. Example: an Int compared with a
                    // Float, or anything compared with a NotChecked side, clears valid.
                    CoreEngine.GuardArithmeticType guardArithmeticType3 = CoreEngine.GuardArithmeticType.NotChecked;
                    bool comparable = false;
                    if (!item.Equals(guardArithmeticType3, LanguagePrimitives.GenericEqualityComparer) && item.Equals(item2, LanguagePrimitives.GenericEqualityComparer))
                    {
                        xs = FSharpList<string>.Cons("==", FSharpList<string>.Cons("!=", FSharpList<string>.Empty));
                        if (CoreEngine.ContainsComparisonOperator(dup, dup, xs))
                        {
                            comparable = true;
                        }
                        else
                        {
                            FSharpList<CoreEngine.GuardArithmeticType> xs4 = FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.IntOperand, FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.FloatOperand, FSharpList<CoreEngine.GuardArithmeticType>.Empty));
                            comparable = CoreEngine.ContainsOperandKind(item, item, xs4);
                        }
                    }
                    if (!comparable)
                    {
                        valid.contents = false;
                    }
                    // The comparison's truth value is never computed; only its Bool kind is passed
                    // up.
                    return Tuple.Create<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.BoolOperand, null);
                }
            }
            // 'in' is tried only when no comparison operator followed the left operand, because
            // the comparison branch has already returned.
            if (CoreEngine.djy(tokens, cursor, "in"))
            {
                if (CoreEngine.djy(tokens, cursor, "{"))
                {
                    // An empty set "{}" makes the guard unknown, but the closing brace is still
                    // expected and consumed below.
                    if (CoreEngine.IsTokenValueAt(tokens, cursor, "}"))
                    {
                        known.contents = false;
                    }
                    else
                    {
                        // CheckRightOperand checks each set member against the left operand's kind
                        // and shares cursor, known and valid; members are separated by commas.
                        CoreEngine.CheckRightOperand(tokens, item, cursor, known, valid, null);
                        while (CoreEngine.djy(tokens, cursor, ","))
                        {
                            CoreEngine.CheckRightOperand(tokens, item, cursor, known, valid, null);
                        }
                    }
                    CoreEngine.djz(tokens, cursor, known, "}");
                }
                else if (CoreEngine.djy(tokens, cursor, "["))
                {
                    // A range takes exactly two bounds, written as [low, high].
                    Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple3 = CoreEngine.ParseOperand(tokens, cursor, known, true);
                    CoreEngine.GuardArithmeticType item3 = tuple3.Item1;
                    FSharpOption<double> item4 = tuple3.Item2;
                    CoreEngine.djz(tokens, cursor, known, ",");
                    Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple4 = CoreEngine.ParseOperand(tokens, cursor, known, true);
                    CoreEngine.GuardArithmeticType item5 = tuple4.Item1;
                    FSharpOption<double> item6 = tuple4.Item2;
                    CoreEngine.djz(tokens, cursor, known, "]");
                    FSharpList<CoreEngine.GuardArithmeticType> xs5 = FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.IntOperand, FSharpList<CoreEngine.GuardArithmeticType>.Cons(CoreEngine.GuardArithmeticType.FloatOperand, FSharpList<CoreEngine.GuardArithmeticType>.Empty));
                    // Ranges need a numeric left side and both bounds of the same kind as it.
                    // Example: an Int name in [1, 2.5] clears valid because the upper bound is
                    // Float.
                    if (!CoreEngine.ContainsGuardType(item, item, xs5) || !item3.Equals(item, LanguagePrimitives.GenericEqualityComparer) || !item5.Equals(item, LanguagePrimitives.GenericEqualityComparer))
                    {
                        valid.contents = false;
                    }
                    // Both bounds must carry a constant value and be in order. [5, 3] makes the
                    // guard unknown, as does a missing value or a NaN bound, since <= is then
                    // false.
                    if (item4 == null || item6 == null || !(item4.Value <= item6.Value))
                    {
                        known.contents = false;
                    }
                }
                else
                {
                    // 'in' followed by anything other than "{" or "[" leaves the cursor on that
                    // token and marks the guard unknown.
                    known.contents = false;
                }
                return Tuple.Create<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.BoolOperand, null);
            }
            // No operator followed, so the operand's own kind and value go back to the caller.
            return tuple;
        }

        /// <summary>
        /// Parses a chain of + and - over multiplicative terms from left to right, so "a - b - c"
        /// folds as (a - b) - c. Each step hands the operator text and both kinds and values to
        /// EvaluateArithmetic, which shares known and valid.
        /// </summary>
        internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> ParseAdditive(CoreEngine.Tok[] tokens, List<CoreEngine.Tok> unaryNotErrors, List<CoreEngine.Tok> stringOrderingErrors, FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, FSharpRef<bool> waiverEligible, FSharpRef<int> steps, int depth)
        {
            Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple = CoreEngine.ParseMultiplicative(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
            while (CoreEngine.IsTokenValueAt(tokens, cursor, "+") || CoreEngine.IsTokenValueAt(tokens, cursor, "-"))
            {
                // The token text, not its kind, selects the operator, and the cursor moves past it
                // before the right term is parsed.
                string duo = tokens[cursor.contents].dup;
                cursor.contents++;
                Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple2 = CoreEngine.ParseMultiplicative(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
                tuple = CoreEngine.EvaluateArithmetic(known, valid, duo, tuple.Item1, tuple.Item2, tuple2.Item1, tuple2.Item2);
            }
            return tuple;
        }

        /// <summary>
        /// Runs the same left-to-right loop for *, / and %. Additive terms are built from these, so
        /// in "1 + 2 * 3" the product 2 * 3 is parsed first as one term.
        /// </summary>
        internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> ParseMultiplicative(CoreEngine.Tok[] tokens, List<CoreEngine.Tok> unaryNotErrors, List<CoreEngine.Tok> stringOrderingErrors, FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, FSharpRef<bool> waiverEligible, FSharpRef<int> steps, int depth)
        {
            Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple = CoreEngine.ParsePrimary(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
            while (CoreEngine.IsTokenValueAt(tokens, cursor, "*") || CoreEngine.IsTokenValueAt(tokens, cursor, "/") || CoreEngine.IsTokenValueAt(tokens, cursor, "%"))
            {
                string duo = tokens[cursor.contents].dup;
                cursor.contents++;
                Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple2 = CoreEngine.ParsePrimary(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
                tuple = CoreEngine.EvaluateArithmetic(known, valid, duo, tuple.Item1, tuple.Item2, tuple2.Item1, tuple2.Item2);
            }
            return tuple;
        }

        /// <summary>
        /// Tests membership of value in an F# string list using ordinal string.Equals. It stops at
        /// the first match and returns false for the empty list.
        /// </summary>
        internal static bool ContainsString<T>(string value, T e, FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull == null)
                {
                    return false;
                }
                FSharpList<string> list = xs1;
                FSharpList<string> fSharpList = list.TailOrNull;
                string text = list.HeadOrDefault;
                if (string.Equals(value, text))
                {
                    break;
                }
                xs1 = fSharpList;
            }
            return true;
        }

        /// <summary>
        /// Parses one primary term: a parenthesized guard, a literal handed to ParseOperand, or a
        /// dotted name resolved to its kind. Any other token is skipped as unknown. Every call
        /// first spends one step of the shared budget.
        /// </summary>
        internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> ParsePrimary(CoreEngine.Tok[] tokens, List<CoreEngine.Tok> unaryNotErrors, List<CoreEngine.Tok> stringOrderingErrors, FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, FSharpRef<bool> waiverEligible, FSharpRef<int> steps, int depth)
        {
            // When the step budget or depth is exhausted, the term becomes NotChecked without
            // consuming any token.
            if (!CoreEngine.dka(known, steps, depth))
            {
                known.contents = false;
                return Tuple.Create<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
            }
            if (CoreEngine.djy(tokens, cursor, "("))
            {
                // Parentheses re-enter the top 'or' level with depth + 1, so nesting counts
                // against MaxExpressionDepth. A missing ")" marks the guard unknown without
                // stopping the parse.
                Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> result = CoreEngine.dkk(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth + 1);
                CoreEngine.djz(tokens, cursor, known, ")");
                return result;
            }
            // Input ended where a term was required, as after a trailing "a +".
            if (cursor.contents >= tokens.Length)
            {
                known.contents = false;
                return Tuple.Create<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
            }
            Tok tok = tokens[cursor.contents];
            bool flag;
            // flag is true when the next token is "."; a literal-looking token followed by a dot
            // is then treated as the first segment of a name.
            if (cursor.contents + 1 < tokens.Length)
            {
                flag = string.Equals(tokens[cursor.contents + 1].dup, ".");
            }
            else
            {
                flag = false;
            }
            bool flag2 = flag;
            bool flag3 = false;
            // flag3 ends true only for tokens that are not numeric literals: not INT, not matched
            // by IsNumericToken, not a sign, not a standalone STR, and not a standalone true/false. Those
            // literal cases go to dke instead.
            if (!string.Equals(tok.duo, "INT") && !CoreEngine.IsNumericToken(tok) && !CoreEngine.IsTokenValueAt(tokens, cursor, "+") && !CoreEngine.IsTokenValueAt(tokens, cursor, "-"))
            {
                bool flag4;
                if (string.Equals(tok.duo, "STR"))
                {
                    flag4 = !flag2;
                }
                else
                {
                    flag4 = false;
                }
                if (!flag4)
                {
                    bool flag5;
                    if (string.Equals(tok.duo, "IDENT"))
                    {
                        string value = tok.dup;
                        FSharpList<string> xs = FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Empty));
                        if (CoreEngine.ContainsString(value, value, xs))
                        {
                            flag5 = !flag2;
                        }
                        else
                        {
                            flag5 = false;
                        }
                    }
                    else
                    {
                        flag5 = false;
                    }
                    flag3 = !flag5;
                }
            }
            // Literal forms go to ParseOperand with false as its last argument, which reads their
            // kind and value.
            if (!flag3)
            {
                return CoreEngine.ParseOperand(tokens, cursor, known, false);
            }
            // Example: a."b".c collects three segments (IDENT, STR, IDENT). "a." at the end or
            // "a.1" clears known, but the segments gathered so far are still resolved, and in
            // "a.1" the "1" stays unconsumed.
            if (string.Equals(tok.duo, "IDENT") || string.Equals(tok.duo, "STR"))
            {
                List<CoreEngine.Tok> list = new List<CoreEngine.Tok>();
                list.Add(tok);
                cursor.contents++;
                while (CoreEngine.djy(tokens, cursor, "."))
                {
                    if (cursor.contents < tokens.Length)
                    {
                        bool flag6;
                        if (!string.Equals(tokens[cursor.contents].duo, "IDENT"))
                        {
                            flag6 = string.Equals(tokens[cursor.contents].duo, "STR");
                        }
                        else
                        {
                            flag6 = true;
                        }
                        if (flag6)
                        {
                            list.Add(tokens[cursor.contents]);
                            cursor.contents++;
                            continue;
                        }
                    }
                    known.contents = false;
                }
                // Segments go to the resolver as an F# list in source order; an unresolved name
                // yields NotChecked and marks the guard unknown.
                FSharpOption<CoreEngine.GuardArithmeticType> fSharpOption = CoreEngine.djw(resolve, waiverEligible, SeqModule.ToList<CoreEngine.Tok>(list));
                if (fSharpOption != null)
                {
                    CoreEngine.GuardArithmeticType value3 = fSharpOption.Value;
                    // Names contribute only a kind; the value slot stays None.
                    return Tuple.Create<CoreEngine.GuardArithmeticType, FSharpOption<double>>(value3, null);
                }
                known.contents = false;
                return Tuple.Create<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
            }
            // Any other token, such as a stray operator, is consumed so the parse keeps moving,
            // and the guard becomes unknown.
            cursor.contents++;
            known.contents = false;
            return Tuple.Create<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
        }

        /// <summary>
        /// Runs the parser over one guard's tokens and returns eligible, a valid-Bool flag, and the
        /// two error-token lists. eligible needs known still set, every token consumed and
        /// waiverEligible. The Bool flag also needs valid and an overall kind of BoolOperand. Both
        /// error lists are returned only when parsing was complete and known; they are deduplicated
        /// by the four position fields and sorted by the first two.
        /// </summary>
        internal static Tuple<bool, bool, FSharpList<CoreEngine.Tok>, FSharpList<CoreEngine.Tok>> CheckGuardArithmetic(FSharpMap<Tuple<int, int>, Tuple<bool, CoreEngine.Tok[]>> observeOrigins, SdfDocument rawSdf, FSharpRef<bool> knownNameSources, int systemIndex, SystemDecl system, FSharpList<string> boundNames, CoreEngine.Tok[] tokens)
        {
            FSharpRef<int> cursor = new FSharpRef<int>(0);
            // Unknown name sources, an empty token array or more than 4096 tokens mark the guard
            // unknown from the start, though the parse still runs. Example: 5000 tokens give
            // eligible false and empty error lists whatever the parse finds.
            FSharpRef<bool> known = new FSharpRef<bool>(knownNameSources.contents && tokens.Length > 0 && tokens.Length <= 4096);
            FSharpRef<bool> valid = new FSharpRef<bool>(true);
            FSharpRef<bool> waiverEligible = new FSharpRef<bool>(true);
            List<CoreEngine.Tok> errors = new List<CoreEngine.Tok>();
            List<CoreEngine.Tok> orderingErrors = new List<CoreEngine.Tok>();
            FSharpRef<int> steps = new FSharpRef<int>(0);
            // The resolver is built once per guard from the system, its index and the bound names,
            // and every name lookup shares it.
            FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> fSharpFunc = CoreEngine.djt(observeOrigins, rawSdf, systemIndex, system, boundNames);
            Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple = CoreEngine.dkk(tokens, errors, orderingErrors, fSharpFunc, cursor, known, valid, waiverEligible, steps, 0);
            CoreEngine.GuardArithmeticType item = tuple.Item1;
            bool flag;
            if (known.contents)
            {
                // Leftover tokens, such as an unconsumed second comparison operator, make the
                // guard count as not understood even if every part parsed.
                flag = cursor.contents == tokens.Length;
            }
            else
            {
                flag = false;
            }
            bool flag2 = flag;
            bool flag3;
            if (flag2)
            {
                flag3 = waiverEligible.contents;
            }
            else
            {
                flag3 = false;
            }
            bool flag4 = flag3;
            FSharpList<CoreEngine.Tok> diagnosticsEmission;
            if (flag2)
            {
                // DistinctBy keeps the first token per (duq, dur, dus, dut), so a token recorded
                // twice is reported once. The stable sort by (duq, dur) then orders the survivors.
                diagnosticsEmission = SeqModule.ToList<CoreEngine.Tok>(SeqModule.SortBy<CoreEngine.Tok, Tuple<int, int>>(FSharpFunc<CoreEngine.Tok, Tuple<int, int>>.FromConverter(t => Tuple.Create(t.duq, t.dur)), SeqModule.DistinctBy<CoreEngine.Tok, Tuple<int, int, int, int>>(FSharpFunc<CoreEngine.Tok, Tuple<int, int, int, int>>.FromConverter(t => Tuple.Create(t.duq, t.dur, t.dus, t.dut)), errors)));
            }
            else
            {
                diagnosticsEmission = FSharpList<CoreEngine.Tok>.Empty;
            }
            FSharpList<CoreEngine.Tok> item2 = diagnosticsEmission;
            FSharpList<CoreEngine.Tok> item3;
            if (flag2)
            {
                item3 = SeqModule.ToList<CoreEngine.Tok>(SeqModule.SortBy<CoreEngine.Tok, Tuple<int, int>>(FSharpFunc<CoreEngine.Tok, Tuple<int, int>>.FromConverter(t => Tuple.Create(t.duq, t.dur)), SeqModule.DistinctBy<CoreEngine.Tok, Tuple<int, int, int, int>>(FSharpFunc<CoreEngine.Tok, Tuple<int, int, int, int>>.FromConverter(t => Tuple.Create(t.duq, t.dur, t.dus, t.dut)), orderingErrors)));
            }
            else
            {
                item3 = FSharpList<CoreEngine.Tok>.Empty;
            }
            FSharpList<CoreEngine.Tok> item4 = item3;
            bool eligible = flag4;
            bool isValidBool;
            // Example: a guard whose overall kind is Int can still be eligible, but it gets false
            // here because only BoolOperand counts.
            if (flag4 && valid.contents)
            {
                CoreEngine.GuardArithmeticType guardArithmeticType = CoreEngine.GuardArithmeticType.BoolOperand;
                isValidBool = item.Equals(guardArithmeticType, LanguagePrimitives.GenericEqualityComparer);
            }
            else
            {
                isValidBool = false;
            }
            return Tuple.Create<bool, bool, FSharpList<CoreEngine.Tok>, FSharpList<CoreEngine.Tok>>(eligible, isValidBool, item2, item4);
        }

        /// <summary>
        /// Moves pending diagnostics into syntaxDiags in order. Without recoverOnError, the first
        /// entry is added and then raised as a DS2-E001 syntax exception with its paired message,
        /// so later entries are neither added nor thrown. An empty pending list does nothing.
        /// </summary>
        internal static void FlushPendingDiagnostics(bool recoverOnError, List<Diagnostic> syntaxDiags, List<Tuple<Diagnostic, string>> pending)
        {
            foreach (Tuple<Diagnostic, string> item in pending)
            {
                string item2 = item.Item2;
                Diagnostic item3 = item.Item1;
                syntaxDiags.Add(item3);
                if (!recoverOnError)
                {
                    throw new Ds2SyntaxException("DS2-E001", item2);
                }
            }
        }

        /// <summary>
        /// Returns true when fragment appears in text exactly once under ordinal comparison; a null
        /// or empty fragment gives false. The second search starts one character after the first
        /// hit, so overlapping hits count: "aa" occurs twice in "aaa" and gives false.
        /// </summary>
        internal static bool OccursExactlyOnce(string text, string fragment)
        {
            if (string.IsNullOrEmpty(fragment))
            {
                return false;
            }
            int num = text.IndexOf(fragment, StringComparison.Ordinal);
            return num >= 0 && text.IndexOf(fragment, num + 1, StringComparison.Ordinal) < 0;
        }
    }

}
