/*
 * Lowers guard conditions into GrafcetTerm trees and renders those trees as IEC 60848 text and as
 * JSON. parseGuardString parses a raw guard with Melronor.Core.GuardExpressions. ToGrafcetTerm
 * then lowers the boolean structure (edges, NOT, AND, OR, ranges, set membership) and sends scalar
 * parts through ToScalarExpr and fromScalarExpr, which turn comparisons into numeric atoms and
 * booleans into constants, variables or step variables. And, Or and Not nodes built in this file
 * go through mkAnd, mkOr and mkNot, so constants are folded, nesting is flattened and duplicates
 * are dropped as the tree is built. renderIec60848 and toJson then walk the finished tree
 * recursively, and the nested FSharpFunc classes are the mappers and predicates handed to F# list
 * functions along the way.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using FsArray = Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcOpen.GrafcetTerm>;
using FsOption = Microsoft.FSharp.Core.FSharpOption<string>;
using FsResult = Microsoft.FSharp.Core.FSharpResult<Melronor.Core.GuardExpressions.Parsed, Melronor.Core.GuardExpressions.Problem>;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetTermOps
{
    /// <summary>
    /// Format provider for the numeric literal text built in ScalarExprToText, taken from
    /// ExportConstants.GrafcetComparers; renderIec60848 uses the framework's
    /// CultureInfo.InvariantCulture directly instead.
    /// </summary>
    internal static CultureInfo InvariantCulture => global::ExportConstants.GrafcetComparers.InvariantFormat;

    /// <summary>
    /// Flatten nested And into a single flat list.
    /// Removes const-1 leaves from And operands.
    /// </summary>
    public static FsArray flattenAnd(FsArray terms) =>
        Microsoft.FSharp.Collections.ListModule.Filter<GrafcetTerm>(
            NotFalsePredicate.SharedNotFalse,
            Microsoft.FSharp.Collections.ListModule.Collect<GrafcetTerm, GrafcetTerm>(AndFlattener.SharedAndFlattener, terms));

    /// <summary>
    /// Flatten nested Or into a single flat list.
    /// Removes const-0 leaves from Or operands.
    /// </summary>
    public static FsArray flattenOr(FsArray terms) =>
        Microsoft.FSharp.Collections.ListModule.Filter<GrafcetTerm>(
            NotTruePredicate.SharedNotTrue,
            Microsoft.FSharp.Collections.ListModule.Collect<GrafcetTerm, GrafcetTerm>(OrFlattener.SharedOrFlattener, terms));

    /// <summary>
    /// Single-level NOT simplification at construction time.
    /// NOT(C₀) = C₁, NOT(C₁) = C₀, NOT(NOT(t)) = t.
    /// </summary>
    public static GrafcetTerm mkNot(GrafcetTerm term)
    {
        // Only the outermost node is inspected. NOT of an And or Or is wrapped as is, not pushed
        // inward.
        if (term.IsGtConstFalse)
        {
            return GrafcetTerm.GtConstTrue;
        }

        if (term.IsGtConstTrue)
        {
            return GrafcetTerm.GtConstFalse;
        }

        // A double negation is removed by returning the inner operand without simplifying it
        // further.
        if (term.IsGtNot)
        {
            return ((GrafcetTerm.GtNot)term).item;
        }

        return GrafcetTerm.NewGtNot(term);
    }

    /// <summary>
    /// Constant-identity simplification for And construction.
    /// Removes all-true constants, short-circuits on any-false, deduplicates, flattens nested And.
    /// </summary>
    public static GrafcetTerm mkAnd(FsArray terms)
    {
        // Flattening first means the checks below see every operand at once, including those from
        // nested Ands, with true constants already removed.
        FsArray cs = GrafcetTermOps.flattenAnd(terms);

        // IsTruePredicate matches GtConstFalse, so any false operand makes the whole conjunction
        // false, e.g. mkAnd([a, 0]) gives 0.
        if (Microsoft.FSharp.Collections.ListModule.Exists<GrafcetTerm>(IsTruePredicate.SharedIsTrue, cs))
        {
            return GrafcetTerm.GtConstFalse;
        }

        // Distinct keeps the first occurrence of each equal term, in order, so [a, b, a] becomes
        // [a, b].
        FsArray cs2 = Microsoft.FSharp.Collections.ListModule.Distinct<GrafcetTerm>(cs);

        // An F# list's tail is null only for the empty list. An And with no operands left, such as
        // mkAnd of an empty list or of only true constants, is true.
        if (cs2.TailOrNull == null)
        {
            return GrafcetTerm.GtConstTrue;
        }

        // Exactly one operand remains: it is returned unwrapped rather than as a one-element And,
        // so mkAnd([a, 1]) gives a.
        if (cs2.TailOrNull.TailOrNull == null)
        {
            return cs2.HeadOrDefault;
        }

        // Two or more distinct operands remain. Example: mkAnd([a, And[b, 1], a]) flattens to [a,
        // b, a], deduplicates to [a, b] and yields And[a, b].
        return GrafcetTerm.NewGtAnd(cs2);
    }

    /// <summary>
    /// Constant-identity simplification for Or construction.
    /// Removes all-false constants, short-circuits on any-true, deduplicates, flattens nested Or.
    /// </summary>
    public static GrafcetTerm mkOr(FsArray terms)
    {
        // Same steps as mkAnd with the roles of the two constants swapped.
        FsArray cs = GrafcetTermOps.flattenOr(terms);

        // IsFalsePredicate matches GtConstTrue, so any true operand makes the disjunction true,
        // e.g. mkOr([a, 1]) gives 1.
        if (Microsoft.FSharp.Collections.ListModule.Exists<GrafcetTerm>(IsFalsePredicate.SharedIsFalse, cs))
        {
            return GrafcetTerm.GtConstTrue;
        }

        FsArray cs2 = Microsoft.FSharp.Collections.ListModule.Distinct<GrafcetTerm>(cs);

        // An empty Or, such as one built from an empty set-membership list or from only false
        // constants, is false.
        if (cs2.TailOrNull == null)
        {
            return GrafcetTerm.GtConstFalse;
        }

        // Exactly one operand: mkOr([a, 0]) gives a.
        if (cs2.TailOrNull.TailOrNull == null)
        {
            return cs2.HeadOrDefault;
        }

        return GrafcetTerm.NewGtOr(cs2);
    }

    /// <summary>
    /// Null, empty or whitespace-only symbols print as UNNAMED so the rendered text never has a
    /// blank operand; other symbols are trimmed.
    /// </summary>
    internal static string symbolText(string raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return "UNNAMED";
        }

        return raw.Trim();
    }

    /// <summary>
    /// Brackets And and Or operands of NOT, edges and time delays, so NOT And[a, b] prints "NOT (a
    /// AND b)" rather than "NOT a AND b". Other kinds are atoms or prefix forms and print bare.
    /// </summary>
    internal static string RenderOperand(GrafcetTerm other)
    {
        if (other.IsGtAnd || other.IsGtOr)
        {
            return string.Concat("(", GrafcetTermOps.renderIec60848(other), ")");
        }

        return GrafcetTermOps.renderIec60848(other);
    }

    /// <summary>
    /// IEC 60848 renderer for verification documentation.
    /// </summary>
    public static string renderIec60848(GrafcetTerm term)
    {
        // Dispatches on the union case, and each compound case recurses into its operands. Any
        // case not listed, GtConstTrue included, falls through to "1".
        if (term.IsGtConstFalse)
        {
            return "0";
        }

        if (term.IsGtStepVar)
        {
            GrafcetTerm.GtStepVar stepVar = (GrafcetTerm.GtStepVar)term;
            // A step variable prints as X followed by its step id, e.g. step "20" gives "X20".
            return string.Concat("X", stepVar._stepId);
        }

        if (term.IsGtBoolVar)
        {
            GrafcetTerm.GtBoolVar boolVar = (GrafcetTerm.GtBoolVar)term;
            return GrafcetTermOps.symbolText(boolVar._symbol);
        }

        if (term.IsGtNot)
        {
            GrafcetTerm t = ((GrafcetTerm.GtNot)term).item;
            return string.Concat("NOT ", GrafcetTermOps.RenderOperand(t));
        }

        // And operands go through OrOperandRenderer, which brackets only Or operands because AND
        // binds tighter than OR: And[a, Or[b, c]] prints "a AND (b OR c)".
        if (term.IsGtAnd)
        {
            FsArray t = ((GrafcetTerm.GtAnd)term).item;
            Microsoft.FSharp.Collections.FSharpList<string> rendered = Microsoft.FSharp.Collections.ListModule.Map<GrafcetTerm, string>(OrOperandRenderer.SharedOperandRenderer, t);
            return Microsoft.FSharp.Core.StringModule.Concat(" AND ", rendered);
        }

        if (term.IsGtOr)
        {
            // Or operands print without brackets: Or[a, And[b, c]] prints "a OR b AND c", which
            // reads correctly because AND binds tighter.
            FsArray t = ((GrafcetTerm.GtOr)term).item;
            Microsoft.FSharp.Collections.FSharpList<string> rendered = Microsoft.FSharp.Collections.ListModule.Map<GrafcetTerm, string>(TermRenderer.SharedTermRenderer, t);
            return Microsoft.FSharp.Core.StringModule.Concat(" OR ", rendered);
        }

        if (term.IsGtRisingEdge)
        {
            GrafcetTerm t = ((GrafcetTerm.GtRisingEdge)term).item;
            return string.Concat("↑", GrafcetTermOps.RenderOperand(t));
        }

        if (term.IsGtFallingEdge)
        {
            GrafcetTerm t = ((GrafcetTerm.GtFallingEdge)term).item;
            return string.Concat("↓", GrafcetTermOps.RenderOperand(t));
        }

        if (term.IsGtTimeDelay)
        {
            GrafcetTerm.GtTimeDelay delay = (GrafcetTerm.GtTimeDelay)term;
            Microsoft.FSharp.Core.FSharpOption<int> o = delay._resetDelayMsOpt;
            int ms = delay._delayMs;
            string tStr = GrafcetTermOps.RenderOperand(delay._condition);

            // The reset delay is printed only when present and positive. Example: 500 ms on a with
            // reset 200 gives "500ms/a/200ms"; with reset 0 or no reset it gives "500ms/a".
            if (o != null && o.Value > 0)
            {
                int reset = o.Value;
                return string.Format(CultureInfo.InvariantCulture, "{0}ms/{1}/{2}ms", ms, tStr, reset);
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}ms/{1}", ms, tStr);
        }

        if (term.IsGtNumericCompare)
        {
            GrafcetTerm.GtNumericCompare compare = (GrafcetTerm.GtNumericCompare)term;
            string rs = compare._rhsText;
            string op = compare._op;
            string ls = compare._lhsText;
            // Operators are mapped to IEC symbols: == to =, != to ≠, <= to ≤ and >= to ≥. Any
            // other operator, including a bare "=" or "<", prints unchanged.
            string opIec = string.Equals(op, "==") ? "=" : string.Equals(op, "!=") ? "≠" : string.Equals(op, "<=") ? "≤" : string.Equals(op, ">=") ? "≥" : op;
            // Operand texts are trimmed and the whole comparison is bracketed, e.g. ("x ", ">=",
            // "5") gives "[x ≥ 5]".
            return string.Format(CultureInfo.InvariantCulture, "[{0} {1} {2}]", ls.Trim(), opIec, rs.Trim());
        }

        return "1";
    }

    /// <summary>
    /// Render a term as a JSON object carrying `iec60848Text` (the IEC 60848 rendering for
    /// human verification), a `kind` discriminator and `kind`-specific fields.
    /// </summary>
    public static JsonObject toJson(GrafcetTerm term)
    {
        JsonObject obj = new JsonObject();
        // Every object, nested ones included, gets its own iec60848Text, so each subterm can be
        // checked against its rendering.
        obj["iec60848Text"] = JsonValue.Create(GrafcetTermOps.renderIec60848(term));

        // Kinds follow the cases of renderIec60848. Anything unmatched, GtConstTrue included,
        // becomes const true in the final branch.
        if (term.IsGtConstFalse)
        {
            obj["kind"] = JsonValue.Create("const");
            obj["value"] = JsonValue.Create(false);
        }
        else if (term.IsGtStepVar)
        {
            string stepId = ((GrafcetTerm.GtStepVar)term)._stepId;
            obj["kind"] = JsonValue.Create("stepVar");
            obj["stepId"] = JsonValue.Create(stepId);
        }
        else if (term.IsGtBoolVar)
        {
            GrafcetTerm.GtBoolVar boolVar = (GrafcetTerm.GtBoolVar)term;
            string sym = boolVar._symbol;
            FsOption addr = boolVar._ioAddressOpt;
            obj["kind"] = JsonValue.Create("boolVar");
            obj["symbol"] = JsonValue.Create(sym);

            // An F# None option is null here, so ioAddress is omitted, not written as null, when
            // the variable has no I/O address.
            if (addr != null)
            {
                obj["ioAddress"] = JsonValue.Create(addr.Value);
            }
        }
        else if (term.IsGtNot)
        {
            GrafcetTerm t = ((GrafcetTerm.GtNot)term).item;
            obj["kind"] = JsonValue.Create("not");
            obj["operand"] = GrafcetTermOps.toJson(t);
        }
        else if (term.IsGtAnd)
        {
            FsArray ts = ((GrafcetTerm.GtAnd)term).item;
            obj["kind"] = JsonValue.Create("and");
            JsonArray arr = new JsonArray();

            foreach (GrafcetTerm t in ts)
            {
                arr.Add(GrafcetTermOps.toJson(t));
            }

            obj["operands"] = arr;
        }
        else if (term.IsGtOr)
        {
            FsArray ts = ((GrafcetTerm.GtOr)term).item;
            obj["kind"] = JsonValue.Create("or");
            JsonArray arr = new JsonArray();

            foreach (GrafcetTerm t in ts)
            {
                arr.Add(GrafcetTermOps.toJson(t));
            }

            obj["operands"] = arr;
        }
        else if (term.IsGtRisingEdge)
        {
            GrafcetTerm t = ((GrafcetTerm.GtRisingEdge)term).item;
            obj["kind"] = JsonValue.Create("risingEdge");
            obj["operand"] = GrafcetTermOps.toJson(t);
        }
        else if (term.IsGtFallingEdge)
        {
            GrafcetTerm t = ((GrafcetTerm.GtFallingEdge)term).item;
            obj["kind"] = JsonValue.Create("fallingEdge");
            obj["operand"] = GrafcetTermOps.toJson(t);
        }
        else if (term.IsGtTimeDelay)
        {
            GrafcetTerm.GtTimeDelay delay = (GrafcetTerm.GtTimeDelay)term;
            Microsoft.FSharp.Core.FSharpOption<int> reset = delay._resetDelayMsOpt;
            FsOption note = delay._noteOpt;
            int ms = delay._delayMs;
            GrafcetTerm t = delay._condition;
            obj["kind"] = JsonValue.Create("timeDelay");
            obj["delayMs"] = JsonValue.Create(ms);

            // Unlike renderIec60848, which hides a reset delay of zero, resetDelayMs is written
            // whenever the option holds a value, 0 included.
            if (reset != null)
            {
                obj["resetDelayMs"] = JsonValue.Create(reset.Value);
            }

            if (note != null)
            {
                obj["note"] = JsonValue.Create(note.Value);
            }

            obj["condition"] = GrafcetTermOps.toJson(t);
        }
        else if (term.IsGtNumericCompare)
        {
            GrafcetTerm.GtNumericCompare compare = (GrafcetTerm.GtNumericCompare)term;
            obj["kind"] = JsonValue.Create("numericCompare");
            // The operator and both operand texts are copied as stored, without the IEC symbol
            // mapping or the trimming applied in the text rendering.
            obj["op"] = JsonValue.Create(compare._op);
            obj["lhs"] = JsonValue.Create(compare._lhsText);
            obj["rhs"] = JsonValue.Create(compare._rhsText);
        }
        else
        {
            obj["kind"] = JsonValue.Create("const");
            obj["value"] = JsonValue.Create(true);
        }

        return obj;
    }

    /// <summary>
    /// Render a ScalarExpression as operand text.
    /// </summary>
    internal static string ScalarExprToText(Melronor.Ir.ScalarExpression expr)
    {
        // Builds the operand text used in numeric comparison atoms and in the symbols of boolean
        // variables made from non-boolean expressions. Boolean literals print as 1 and 0.
        if (expr.IsScalarLiteral)
        {
            ScalarValue value = ((ScalarExpression.ScalarLiteral)expr).Item;

            if (value.IsBooleanValue)
            {
                bool b = ((ScalarValue.BooleanValue)value).Item;

                if (b)
                {
                    return "1";
                }

                return "0";
            }

            if (value.IsIntegerValue)
            {
                int i = ((ScalarValue.IntegerValue)value).Item;
                return i.ToString(InvariantCulture);
            }

            if (value.IsRealValue)
            {
                float d = ((ScalarValue.RealValue)value).Item;
                // The "R" round-trip format yields text that parses back to the same value, e.g.
                // 0.1f prints "0.1".
                return d.ToString("R", InvariantCulture);
            }

            if (value.IsLRealValue)
            {
                double d = ((ScalarValue.LRealValue)value).Item;
                return d.ToString("R", InvariantCulture);
            }

            if (value.IsStringValue)
            {
                string text = ((ScalarValue.StringValue)value).Item;
                // Strings are JSON-serialised, so they come out double-quoted with embedded quotes
                // and control characters escaped.
                return System.Text.Json.JsonSerializer.Serialize(text, default(System.Text.Json.JsonSerializerOptions));
            }

            if (value.IsUnmeasuredValue)
            {
                return "UNMEASURED";
            }

            // Any other scalar value kind prints as NA.
            return "NA";
        }

        if (expr.IsScalarBoundReference)
        {
            // A bound reference prints only its first item.
            return ((ScalarExpression.ScalarBoundReference)expr).Item1;
        }

        if (expr.IsScalarReference)
        {
            return ((ScalarExpression.ScalarReference)expr).Item;
        }

        if (expr.IsScalarUnary)
        {
            ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)expr;
            string op = unary.Item1;
            ScalarExpression e = unary.Item2;
            // Unary operators print in call form, e.g. ("-", x) gives "-(x)".
            return string.Concat(op, "(", GrafcetTermOps.ScalarExprToText(e), ")");
        }

        ScalarExpression.ScalarBinary binary = (ScalarExpression.ScalarBinary)expr;
        string binOp = binary.Item1;
        ScalarExpression rhs = binary.Item3;
        ScalarExpression lhs = binary.Item2;
        /* Structured Text writes the modulus operator as the MOD keyword. */
        string opText = string.Equals(binOp, "%") ? "MOD" : binOp;
        // Binary expressions are always fully bracketed, so the text never depends on operator
        // precedence, and % prints as MOD. Example: (a % 2) == 0 gives "((a MOD 2) == 0)".
        return string.Concat(new[] { "(", GrafcetTermOps.ScalarExprToText(lhs), " ", opText, " ", GrafcetTermOps.ScalarExprToText(rhs), ")" });
    }

    /// <summary>
    /// Returns true, with the literal's value, only for a ScalarLiteral holding a BooleanValue. For
    /// anything else it returns false and leaves value false, so callers must check the result
    /// before using value.
    /// </summary>
    private static bool TryGetBooleanLiteral(ScalarExpression expr, out bool value)
    {
        value = false;

        if (expr.IsScalarLiteral)
        {
            ScalarValue literal = ((ScalarExpression.ScalarLiteral)expr).Item;

            if (literal.IsBooleanValue)
            {
                value = ((ScalarValue.BooleanValue)literal).Item;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Lower a ScalarExpression into a GrafcetTerm. Boolean literals/references
    /// lower to the matching GT-const or GT-bool-var; comparisons become numeric atoms.
    /// </summary>
    public static GrafcetTerm fromScalarExpr(Melronor.Ir.ScalarExpression expr)
    {
        // The loop stands in for tail recursion: equality cases that reduce to one operand assign
        // expr and continue rather than calling this method again.
        while (true)
        {
            if (expr.IsScalarLiteral)
            {
                if (TryGetBooleanLiteral(expr, out bool b))
                {
                    if (b)
                    {
                        return GrafcetTerm.GtConstTrue;
                    }
                    else
                    {
                        return GrafcetTerm.GtConstFalse;
                    }
                }

                // A non-boolean literal becomes a boolean variable whose symbol is the literal's
                // text, e.g. integer 5 becomes symbol "5".
                return GrafcetTerm.NewGtBoolVar(GrafcetTermOps.ScalarExprToText(expr), null);
            }

            if (expr.IsScalarReference || expr.IsScalarBoundReference)
            {
                // Bound and plain references are handled alike, with the bound reference's first
                // item used as its name.
                string s = expr.IsScalarBoundReference
                    ? ((ScalarExpression.ScalarBoundReference)expr).Item1
                    : ((ScalarExpression.ScalarReference)expr).Item;

                /* HMI state names map onto their GRAFCET step variables. */
                if (string.Equals(s, "HMI_ST_MANUAL"))
                {
                    string stepId = "0";
                    return GrafcetTerm.NewGtStepVar(stepId);
                }
                else if (string.Equals(s, "HMI_ST_ORIGIN_REQ"))
                {
                    string stepId = "10";
                    return GrafcetTerm.NewGtStepVar(stepId);
                }
                else if (string.Equals(s, "HMI_ST_HOMING"))
                {
                    string stepId = "20";
                    return GrafcetTerm.NewGtStepVar(stepId);
                }
                else if (string.Equals(s, "HMI_ST_AUTO_READY"))
                {
                    string stepId = "30";
                    return GrafcetTerm.NewGtStepVar(stepId);
                }
                else if (string.Equals(s, "HMI_ST_AUTO_RUN"))
                {
                    string stepId = "40";
                    return GrafcetTerm.NewGtStepVar(stepId);
                }
                else if (string.Equals(s, "HMI_ST_HOLD"))
                {
                    string stepId = "50";
                    return GrafcetTerm.NewGtStepVar(stepId);
                }
                else if (string.Equals(s, "HMI_ST_FAULT"))
                {
                    string stepId = "99";
                    return GrafcetTerm.NewGtStepVar(stepId);
                }
                else
                {
                    // The HMI names above are matched exactly and case-sensitively. Any other
                    // reference becomes a boolean variable with no I/O address.
                    return GrafcetTerm.NewGtBoolVar(s, null);
                }
            }

            if (expr.IsScalarUnary)
            {
                ScalarExpression.ScalarUnary a = (ScalarExpression.ScalarUnary)expr;

                // Only "not" and "NOT" negate. Any other unary operator, e.g. "-", turns the whole
                // expression into a boolean variable named by its text, such as "-(x)".
                if (string.Equals(a.Item1, "not") || string.Equals(a.Item1, "NOT"))
                {
                    ScalarExpression e = a.Item2;
                    return GrafcetTermOps.mkNot(GrafcetTermOps.fromScalarExpr(e));
                }

                return GrafcetTerm.NewGtBoolVar(GrafcetTermOps.ScalarExprToText(expr), null);
            }

            // Anything that is not a literal, reference or unary is cast to ScalarBinary; the cast
            // throws InvalidCastException for any other expression kind.
            ScalarExpression.ScalarBinary def = (ScalarExpression.ScalarBinary)expr;
            string op = def.Item1;
            ScalarExpression rhs = def.Item3;
            ScalarExpression lhs = def.Item2;

            // The lowercase spelling is what ToScalarExpr produces; the uppercase one is accepted
            // as well.
            if (string.Equals(op, "and") || string.Equals(op, "AND"))
            {
                return GrafcetTermOps.mkAnd(FsArray.Cons(GrafcetTermOps.fromScalarExpr(lhs), FsArray.Cons(GrafcetTermOps.fromScalarExpr(rhs), FsArray.Empty)));
            }

            if (string.Equals(op, "or") || string.Equals(op, "OR"))
            {
                return GrafcetTermOps.mkOr(FsArray.Cons(GrafcetTermOps.fromScalarExpr(lhs), FsArray.Cons(GrafcetTermOps.fromScalarExpr(rhs), FsArray.Empty)));
            }

            // Both sides are classified up front so each equality case below can choose the side
            // that is not a literal.
            bool rhsIsBool = TryGetBooleanLiteral(rhs, out bool rhsValue);
            bool lhsIsBool = TryGetBooleanLiteral(lhs, out bool lhsValue);

            // "=" is accepted alongside "==", but a comparison that falls through to a numeric
            // atom keeps the spelling it arrived with.
            if (string.Equals(op, "==") || string.Equals(op, "="))
            {
                /* Shallow boolean specialisation: x == true ≡ x, x == false ≡ ¬x */
                if (rhsIsBool)
                {
                    // x == true continues with x alone.
                    if (rhsValue)
                    {
                        expr = lhs;
                        continue;
                    }

                    // The right side is false here. true == false continues with the false literal
                    // and ends as constant false.
                    if (lhsIsBool && lhsValue)
                    {
                        expr = rhs;
                        continue;
                    }

                    // x == false becomes NOT x, e.g. HMI_ST_HOLD == false gives the negation of
                    // step variable 50.
                    return GrafcetTermOps.mkNot(GrafcetTermOps.fromScalarExpr(lhs));
                }

                // Only the left side is a boolean literal: true == x continues with x, and false
                // == x becomes NOT x.
                if (lhsIsBool)
                {
                    if (lhsValue)
                    {
                        expr = rhs;
                        continue;
                    }

                    return GrafcetTermOps.mkNot(GrafcetTermOps.fromScalarExpr(rhs));
                }
            }
            else if (string.Equals(op, "!=") || string.Equals(op, "<>"))
            {
                /* x != true ≡ ¬x, x != false ≡ x */
                if (rhsIsBool)
                {
                    if (rhsValue)
                    {
                        // x != true becomes NOT x.
                        return GrafcetTermOps.mkNot(GrafcetTermOps.fromScalarExpr(lhs));
                    }

                    // x != false continues with x. A boolean literal on the left alone is not
                    // specialised for != and falls through to a numeric comparison.
                    expr = lhs;
                    continue;
                }
            }

            // Every other binary operator, and any equality without a boolean literal, becomes a
            // numeric comparison of the two operand texts, e.g. speed > 10 gives
            // NumericCompare(">", "speed", "10").
            return GrafcetTerm.NewGtNumericCompare(op, GrafcetTermOps.ScalarExprToText(lhs), GrafcetTermOps.ScalarExprToText(rhs));
        }
    }

    /// <summary>
    /// Lower a GuardExpressions Reference into a dotted canonical reference atom.
    /// </summary>
    internal static string ReferenceToPath(Melronor.Core.GuardExpressions.Reference r)
    {
        // Each segment is rendered by SegmentNameRenderer and the results are joined with dots,
        // e.g. segments axis and pos[1] give "axis.pos[1]".
        Microsoft.FSharp.Collections.FSharpList<string> segs = Microsoft.FSharp.Collections.ListModule.Map<Melronor.Core.GuardExpressions.Segment, string>(SegmentNameRenderer.SharedSegmentRenderer, r.Segments);
        return Microsoft.FSharp.Core.StringModule.Concat(".", segs);
    }

    internal static Melronor.Ir.ScalarExpression ToScalarExpr(Melronor.Core.GuardExpressions.Expr expr)
    {
        // Converts a parsed guard expression into an IR scalar expression and normalises operator
        // spellings, so fromScalarExpr sees a single form of each.
        if (expr.IsLiteral)
        {
            Melronor.Core.GuardExpressions.Value value = ((Melronor.Core.GuardExpressions.Expr.Literal)expr).Item2;

            if (value.IsInteger)
            {
                long iv = ((Melronor.Core.GuardExpressions.Value.Integer)value).Item;
                // The checked cast throws OverflowException for an integer literal outside the
                // 32-bit range.
                return Melronor.Ir.ScalarExpression.NewScalarLiteral(Melronor.Ir.ScalarValue.NewIntegerValue(checked((int)iv)));
            }

            if (value.IsReal)
            {
                float f = ((Melronor.Core.GuardExpressions.Value.Real)value).Item;
                return Melronor.Ir.ScalarExpression.NewScalarLiteral(Melronor.Ir.ScalarValue.NewRealValue(f));
            }

            if (value.IsText)
            {
                string s = ((Melronor.Core.GuardExpressions.Value.Text)value).Item;
                return Melronor.Ir.ScalarExpression.NewScalarLiteral(Melronor.Ir.ScalarValue.NewStringValue(s));
            }

            // A literal that is not Integer, Real or Text is taken to be Boolean.
            bool b = ((Melronor.Core.GuardExpressions.Value.Boolean)value).Item;
            return Melronor.Ir.ScalarExpression.NewScalarLiteral(Melronor.Ir.ScalarValue.NewBooleanValue(b));
        }

        if (expr.IsRef)
        {
            Melronor.Core.GuardExpressions.Reference r = ((Melronor.Core.GuardExpressions.Expr.Ref)expr).Item;
            return Melronor.Ir.ScalarExpression.NewScalarReference(GrafcetTermOps.ReferenceToPath(r));
        }

        if (expr.IsUnary)
        {
            Melronor.Core.GuardExpressions.Expr.Unary unary = (Melronor.Core.GuardExpressions.Expr.Unary)expr;
            string op = unary.Item2;
            Melronor.Core.GuardExpressions.Expr eInner = unary.Item3;

            // -2147483648 arrives as unary minus over 2147483648, which does not fit in an int.
            // Folding it to int.MinValue here keeps the checked cast from throwing. Other negative
            // literals stay as unary "-" over a positive literal.
            if (string.Equals(op, "-") && eInner.IsLiteral)
            {
                Melronor.Core.GuardExpressions.Value innerValue = ((Melronor.Core.GuardExpressions.Expr.Literal)eInner).Item2;

                if (innerValue.IsInteger && ((Melronor.Core.GuardExpressions.Value.Integer)innerValue).Item == 2147483648L)
                {
                    return Melronor.Ir.ScalarExpression.NewScalarLiteral(Melronor.Ir.ScalarValue.NewIntegerValue(int.MinValue));
                }
            }

            // Unary operators are lowercased, so NOT becomes not, which fromScalarExpr recognises.
            return Melronor.Ir.ScalarExpression.NewScalarUnary(op.ToLowerInvariant(), GrafcetTermOps.ToScalarExpr(eInner));
        }

        if (expr.IsBinary)
        {
            Melronor.Core.GuardExpressions.Expr.Binary binary = (Melronor.Core.GuardExpressions.Expr.Binary)expr;
            string op = binary.Item2;
            Melronor.Core.GuardExpressions.Expr rhs = binary.Item4;
            Melronor.Core.GuardExpressions.Expr lhs = binary.Item3;
            // = becomes ==, <> becomes !=, MOD becomes %, and every other operator is lowercased,
            // so AND becomes and.
            string opLower = string.Equals(op, "=") ? "==" : string.Equals(op, "<>") ? "!=" : string.Equals(op, "MOD") ? "%" : op.ToLowerInvariant();
            return Melronor.Ir.ScalarExpression.NewScalarBinary(opLower, GrafcetTermOps.ToScalarExpr(lhs), GrafcetTermOps.ToScalarExpr(rhs));
        }

        // Edges, ranges, sets and any other kinds are rejected inside a scalar operand with the
        // tagged 422 error.
        throw new System.ArgumentException(
            "EXPORT-E422_GRAFCET_GUARD_PARSE: Non-scalar expression in a scalar operand.",
            "expression");
    }

    /// <summary>
    /// Lower a GuardExpressions.Expr (scalar/boolean grammar) to a GrafcetTerm.
    /// </summary>
    internal static GrafcetTerm ToGrafcetTerm(Melronor.Core.GuardExpressions.Expr expr)
    {
        // Lowers the boolean structure here and hands everything else to ToScalarExpr and
        // fromScalarExpr.
        if (expr.IsEdge)
        {
            Melronor.Core.GuardExpressions.Expr.Edge edge = (Melronor.Core.GuardExpressions.Expr.Edge)expr;
            string dir = edge.Item2;
            Melronor.Core.GuardExpressions.Expr eInner = edge.Item3;

            // Direction "rise" in any letter case gives a rising edge; every other direction gives
            // a falling edge.
            if (dir.Equals("rise", StringComparison.OrdinalIgnoreCase))
            {
                return GrafcetTerm.NewGtRisingEdge(GrafcetTermOps.ToGrafcetTerm(eInner));
            }

            return GrafcetTerm.NewGtFallingEdge(GrafcetTermOps.ToGrafcetTerm(eInner));
        }

        if (expr.IsUnary)
        {
            Melronor.Core.GuardExpressions.Expr.Unary unary = (Melronor.Core.GuardExpressions.Expr.Unary)expr;

            // Only the uppercase NOT is treated as negation here. Other unary operators take the
            // scalar path, where fromScalarExpr still recognises the lowercased not.
            if (string.Equals(unary.Item2, "NOT"))
            {
                Melronor.Core.GuardExpressions.Expr e = unary.Item3;
                return GrafcetTermOps.mkNot(GrafcetTermOps.ToGrafcetTerm(e));
            }

            return GrafcetTermOps.fromScalarExpr(GrafcetTermOps.ToScalarExpr(expr));
        }

        if (expr.IsBinary)
        {
            Melronor.Core.GuardExpressions.Expr.Binary binary = (Melronor.Core.GuardExpressions.Expr.Binary)expr;
            string op = binary.Item2;
            Melronor.Core.GuardExpressions.Expr eRhs = binary.Item4;
            Melronor.Core.GuardExpressions.Expr eLhs = binary.Item3;

            // AND and OR are matched in uppercase only; other spellings take the scalar path,
            // where fromScalarExpr accepts both cases after lowercasing.
            if (string.Equals(op, "AND"))
            {
                return GrafcetTermOps.mkAnd(FsArray.Cons(GrafcetTermOps.ToGrafcetTerm(eLhs), FsArray.Cons(GrafcetTermOps.ToGrafcetTerm(eRhs), FsArray.Empty)));
            }
            else if (string.Equals(op, "OR"))
            {
                return GrafcetTermOps.mkOr(FsArray.Cons(GrafcetTermOps.ToGrafcetTerm(eLhs), FsArray.Cons(GrafcetTermOps.ToGrafcetTerm(eRhs), FsArray.Empty)));
            }

            // Comparisons and arithmetic take the scalar path and end as numeric or boolean atoms.
            return GrafcetTermOps.fromScalarExpr(GrafcetTermOps.ToScalarExpr(expr));
        }

        if (expr.IsRange)
        {
            Melronor.Core.GuardExpressions.Expr.Range range = (Melronor.Core.GuardExpressions.Expr.Range)expr;
            Melronor.Core.GuardExpressions.Expr e = range.Item2;
            Melronor.Core.GuardExpressions.Expr eLow = range.Item3;
            Melronor.Core.GuardExpressions.Expr eHigh = range.Item4;
            // A range check on x between 10 and 20 becomes [x ≥ 10] AND [x ≤ 20]. The checked
            // expression is converted twice, once for each bound.
            return GrafcetTermOps.mkAnd(FsArray.Cons(
                GrafcetTermOps.fromScalarExpr(ScalarExpression.NewScalarBinary(">=", GrafcetTermOps.ToScalarExpr(e), GrafcetTermOps.ToScalarExpr(eLow))),
                FsArray.Cons(GrafcetTermOps.fromScalarExpr(ScalarExpression.NewScalarBinary("<=", GrafcetTermOps.ToScalarExpr(e), GrafcetTermOps.ToScalarExpr(eHigh))), FsArray.Empty)));
        }

        if (expr.IsSet)
        {
            Melronor.Core.GuardExpressions.Expr.Set set = (Melronor.Core.GuardExpressions.Expr.Set)expr;
            Melronor.Core.GuardExpressions.Expr eScrut = set.Item2;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Core.GuardExpressions.Expr> es = set.Item3;
            /* `scrut in (e₁, e₂, ...)` lowers to OR(scrut == e_i for each element). */
            return GrafcetTermOps.mkOr(Microsoft.FSharp.Collections.ListModule.Map<Melronor.Core.GuardExpressions.Expr, GrafcetTerm>(new EqualityToTargetBuilder(eScrut), es));
        }

        // Literals and references take the scalar path.
        return GrafcetTermOps.fromScalarExpr(GrafcetTermOps.ToScalarExpr(expr));
    }

    /// <summary>
    /// Parse a raw guard string into a GrafcetTerm. Parsing tries the declared language
    /// version first and then the other one; failures carry the 422 stable tag.
    /// </summary>
    public static GrafcetTerm parseGuardString(string languageVersion, string rawGuard)
    {
        // A missing or blank guard lowers to constant true.
        if (string.IsNullOrWhiteSpace(rawGuard))
        {
            return GrafcetTerm.GtConstTrue;
        }

        // Only the exact string "ds2/v1" sets the grammar flag for the first attempt; any other
        // version, null included, parses with the flag false first.
        bool isDs2 = string.Equals(languageVersion, "ds2/v1");
        FsResult firstResult = Melronor.Core.GuardExpressions.parse(isDs2, rawGuard);

        if (!firstResult.IsError)
        {
            Melronor.Core.GuardExpressions.Parsed parsed = firstResult.ResultValue;
            return GrafcetTermOps.ToGrafcetTerm(parsed.Expression);
        }

        Melronor.Core.GuardExpressions.Problem p1 = firstResult.ErrorValue;
        // The second attempt inverts the flag, so both grammars are tried before failing.
        FsResult secondResult = Melronor.Core.GuardExpressions.parse(!isDs2, rawGuard);

        if (!secondResult.IsError)
        {
            Melronor.Core.GuardExpressions.Parsed parsed = secondResult.ResultValue;
            return GrafcetTermOps.ToGrafcetTerm(parsed.Expression);
        }

        // When both parses fail, only the first attempt's message, the one for the declared
        // version, is reported.
        string combinedMessage = string.Concat("EXPORT-E422_GRAFCET_GUARD_PARSE: ", p1.Message);
        throw new System.ArgumentException(combinedMessage, "rawGuard");
    }

    /// <summary>
    /// Filter for flattenAnd: keeps every term except GtConstTrue.
    /// </summary>
    private class NotFalsePredicate : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, bool>
    {
        internal static readonly NotFalsePredicate SharedNotFalse = new NotFalsePredicate();

        internal NotFalsePredicate() { }

        public override bool Invoke(GrafcetTerm term)
        {
            if (term.IsGtConstTrue)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Collect mapper for flattenAnd. Recursing through flattenAnd both flattens a nested And and
    /// strips its true constants; any other term becomes a one-element list.
    /// </summary>
    private class AndFlattener : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, FsArray>
    {
        internal static readonly AndFlattener SharedAndFlattener = new AndFlattener();

        internal AndFlattener() { }

        public override FsArray Invoke(GrafcetTerm t)
        {
            if (t.IsGtAnd)
            {
                FsArray other = ((GrafcetTerm.GtAnd)t).item;
                return GrafcetTermOps.flattenAnd(other);
            }

            return FsArray.Cons(t, FsArray.Empty);
        }
    }

    /// <summary>
    /// Filter for flattenOr: keeps every term except GtConstFalse.
    /// </summary>
    private class NotTruePredicate : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, bool>
    {
        internal static readonly NotTruePredicate SharedNotTrue = new NotTruePredicate();

        internal NotTruePredicate() { }

        public override bool Invoke(GrafcetTerm term)
        {
            if (term.IsGtConstFalse)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Collect mapper for flattenOr. A nested Or is flattened recursively with its false constants
    /// stripped; any other term becomes a one-element list.
    /// </summary>
    private class OrFlattener : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, FsArray>
    {
        internal static readonly OrFlattener SharedOrFlattener = new OrFlattener();

        internal OrFlattener() { }

        public override FsArray Invoke(GrafcetTerm t)
        {
            if (t.IsGtOr)
            {
                FsArray other = ((GrafcetTerm.GtOr)t).item;
                return GrafcetTermOps.flattenOr(other);
            }

            return FsArray.Cons(t, FsArray.Empty);
        }
    }

    /// <summary>
    /// Exists test in mkAnd: matches GtConstFalse, the value that forces an And to false.
    /// </summary>
    private class IsTruePredicate : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, bool>
    {
        internal static readonly IsTruePredicate SharedIsTrue = new IsTruePredicate();

        internal IsTruePredicate() { }

        public override bool Invoke(GrafcetTerm term)
        {
            if (term.IsGtConstFalse)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Exists test in mkOr: matches GtConstTrue, the value that forces an Or to true.
    /// </summary>
    private class IsFalsePredicate : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, bool>
    {
        internal static readonly IsFalsePredicate SharedIsFalse = new IsFalsePredicate();

        internal IsFalsePredicate() { }

        public override bool Invoke(GrafcetTerm term)
        {
            if (term.IsGtConstTrue)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Mapper for And operands in renderIec60848: brackets Or operands only, and renders all others
    /// bare.
    /// </summary>
    private class OrOperandRenderer : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, string>
    {
        internal static readonly OrOperandRenderer SharedOperandRenderer = new OrOperandRenderer();

        internal OrOperandRenderer() { }

        public override string Invoke(GrafcetTerm inner)
        {
            if (inner.IsGtOr)
            {
                return string.Concat("(", GrafcetTermOps.renderIec60848(inner), ")");
            }

            return GrafcetTermOps.renderIec60848(inner);
        }
    }

    /// <summary>
    /// Mapper for Or operands in renderIec60848: renders every operand without brackets.
    /// </summary>
    private class TermRenderer : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, string>
    {
        internal static readonly TermRenderer SharedTermRenderer = new TermRenderer();

        internal TermRenderer() { }

        public override string Invoke(GrafcetTerm term)
        {
            return GrafcetTermOps.renderIec60848(term);
        }
    }

    /// <summary>
    /// Wraps collectReferencedSymbols as an FSharpFunc so it can be mapped or collected over a list
    /// of terms.
    /// </summary>
    private class ReferencedSymbolsSelector : Microsoft.FSharp.Core.FSharpFunc<GrafcetTerm, Microsoft.FSharp.Collections.FSharpList<string>>
    {
        internal static readonly ReferencedSymbolsSelector SharedReferencedSymbols = new ReferencedSymbolsSelector();

        internal ReferencedSymbolsSelector() { }

        public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(GrafcetTerm term)
        {
            return GrafcetTermOps.collectReferencedSymbols(term);
        }
    }

    /// <summary>
    /// Keeps every string except "true", "false" and "MOD", compared case-sensitively.
    /// </summary>
    private class IdentifierFilter : Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
        internal static readonly IdentifierFilter SharedIdentifierFilter = new IdentifierFilter();

        internal IdentifierFilter() { }

        public override bool Invoke(string t)
        {
            if (!string.Equals(t, "true") && !string.Equals(t, "false"))
            {
                return !string.Equals(t, "MOD");
            }

            return false;
        }
    }

    /// <summary>
    /// Renders one reference segment as its name followed by any bracketed indices.
    /// </summary>
    private class SegmentNameRenderer : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.GuardExpressions.Segment, string>
    {
        internal static readonly SegmentNameRenderer SharedSegmentRenderer = new SegmentNameRenderer();

        internal SegmentNameRenderer() { }

        public override string Invoke(Melronor.Core.GuardExpressions.Segment seg)
        {
            string segName;

            // For a segment whose token kind is STR, RawName is used when
            // CoreEngine.isValidSmtIdent accepts Name; in every other case Name is used.
            if (string.Equals(seg.Token.Kind, "STR") && CoreEngine.isValidSmtIdent(seg.Name))
            {
                segName = seg.RawName;
            }
            else
            {
                segName = seg.Name;
            }

            string idxBracket;

            // An empty index list adds nothing. Otherwise the indices are joined with commas
            // inside one pair of brackets, e.g. name m with indices 1 and 2 gives "m[1,2]".
            if (seg.Indices.TailOrNull == null)
            {
                idxBracket = "";
            }
            else
            {
                idxBracket = string.Concat("[", Microsoft.FSharp.Core.StringModule.Concat(",", seg.Indices), "]");
            }

            return string.Concat(segName, idxBracket);
        }
    }

    /// <summary>
    /// Holds the scrutinee of one set expression so each element maps to scrutinee == element. The
    /// scrutinee is converted again for each element.
    /// </summary>
    private class EqualityToTargetBuilder : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.GuardExpressions.Expr, GrafcetTerm>
    {
        public Melronor.Core.GuardExpressions.Expr target;

        internal EqualityToTargetBuilder(Melronor.Core.GuardExpressions.Expr target)
        {
            this.target = target;
        }

        public override GrafcetTerm Invoke(Melronor.Core.GuardExpressions.Expr item)
        {
            return GrafcetTermOps.fromScalarExpr(ScalarExpression.NewScalarBinary("==", GrafcetTermOps.ToScalarExpr(this.target), GrafcetTermOps.ToScalarExpr(item)));
        }
    }
}
