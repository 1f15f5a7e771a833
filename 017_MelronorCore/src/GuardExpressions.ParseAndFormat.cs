/*
 * Parses guard-expression source into Expr trees and turns those trees into other forms: a rebuilt
 * tree with bound names replaced, a list of references, a bounded size check, source or execution
 * text, and a legacy-to-current translation. Parsing tokenizes the source first and stops at the
 * first tokenizer error. After that, parsePrimary advances a shared cursor and step counter
 * through the token array, recursing through parseExpression for parenthesized groups. The
 * tree-walking methods all dispatch on the same Expr cases, and Ref and Literal are the leaves.
 * checkedInt32 is a separate helper that turns an Int32 overflow during constant arithmetic into a
 * Type problem.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ExprResult = Microsoft.FSharp.Core.FSharpResult<Melronor.Core.GuardExpressions.Expr, Melronor.Core.GuardExpressions.Problem>;

namespace Melronor.Core;

public static partial class GuardExpressions {
    internal static Expr parsePrimary(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
    {
        // Called before any token is inspected, so the shared steps counter and depth are recorded
        // for every primary, including each nested parenthesized one.
        step(legacy, tokens, eof, cursor, steps, depth);
        Token token = peek(tokens, eof, cursor);
        // A "(" group re-enters full expression parsing at depth + 1 and must be closed by ")";
        // the result is the inner expression itself, with no extra node for the parentheses.
        if (peekIs(tokens, cursor, "("))
        {
            cursor.Value = cursor.Value + 1;
            Expr inner = parseExpression(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth + 1);
            expect(tokens, eof, cursor, ")");
            return inner;
        }
        // A duration token can't stand as an operand here, so it is reported at its own token
        // rather than at a later operator.
        if (token.Kind == "DUR")
        {
            throw new ParseFailure(new Problem(ProblemKind.Syntax, token, "DurationLit is not a ValueLit/Atom."));
        }
        if (isNumeric(token) || (token.Kind == "IDENT" && (token.Text == "true" || token.Text == "false")))
        {
            return prim(tokens, eof, cursor);
        }
        // A string token is a literal value only when the next token is neither "." nor "[". For
        // example, 'abc' on its own is a literal, while 'abc'.x falls through and becomes the
        // first segment of a reference.
        if (token.Kind == "STR")
        {
            bool standalone;
            if (cursor.Value + 1 < tokens.Length)
            {
                string next = tokens[cursor.Value + 1].Text;
                standalone = next != "." && next != "[";
            }
            else
            {
                standalone = true;
            }
            if (standalone)
            {
                return prim(tokens, eof, cursor);
            }
        }
        if (token.Kind == "IDENT" || token.Kind == "STR")
        {
            var segments = new List<Segment>();
            addSegment(tokens, eof, segments, cursor);
            // Segments are collected for as long as a "." follows. Each addSegment call reads one
            // segment at the cursor, so a.b.c yields three segments in a single Reference that is
            // located at the first token.
            while (peekIs(tokens, cursor, "."))
            {
                cursor.Value = cursor.Value + 1;
                addSegment(tokens, eof, segments, cursor);
            }
            // A "(" straight after a reference would be a call, and calls are rejected here rather
            // than parsed.
            if (peekIs(tokens, cursor, "("))
            {
                throw new ParseFailure(new Problem(ProblemKind.Syntax, peek(tokens, eof, cursor), "Function/FB calls are not part of the source expression subset."));
            }
            // The Reference keeps the first token of the path, so diagnostics point at the start
            // of a dotted name.
            return Expr.NewRef(new Reference(SeqModule.ToList(segments), token));
        }
        throw new ParseFailure(new Problem(ProblemKind.Syntax, token, $"Unexpected expression token '{token.Text}'."));
    }

    public static FSharpResult<Parsed, Problem> parse(bool legacy, string source)
    {
        var tokenized = tokenize(source);
        if (tokenized.IsError)
        {
            return FSharpResult<Parsed, Problem>.NewError(tokenized.ErrorValue);
        }
        return parseTokens(legacy, tokenized.ResultValue);
    }

    /// <summary>
    /// Unlike parse, the flags passed to parseTokensWith are fixed here instead of taken from the
    /// caller; only the tokenizer step is shared.
    /// </summary>
    public static FSharpResult<Parsed, Problem> parseExecution(string source)
    {
        var tokenized = tokenize(source);
        if (tokenized.IsError)
        {
            return FSharpResult<Parsed, Problem>.NewError(tokenized.ErrorValue);
        }
        return parseTokensWith(true, true, tokenized.ResultValue);
    }

    /// <summary>
    /// String tokens never count as punctuation, so a quoted string whose text is "." or "[" is not
    /// mistaken for a separator.
    /// </summary>
    internal static bool isPunct(string value, Token token) =>
        token.Kind != "STR" && token.Text == value;

    /// <summary>
    /// Accepts a token array only if all of it forms name[idx, ...].name... with no leftovers. For
    /// example, a . b [ 1 , i ] gives two segments, where b has indices ["1", "i"]. Any mismatch
    /// sets ok, and the while condition then ends the loop.
    /// </summary>
    internal static FSharpOption<Reference> readQualifiedReference(Token[] tokens)
    {
        var segments = new List<Segment>();
        int position = 0;
        bool ok = true;
        bool more = true;
        while (ok && more && position < tokens.Length)
        {
            Token token = tokens[position];
            // The continue re-tests the loop condition with ok now false, which exits the loop
            // without advancing position.
            if (token.Kind != "IDENT" && token.Kind != "STR")
            {
                ok = false;
                continue;
            }
            position++;
            var indices = new List<string>();
            if (position < tokens.Length && isPunct("[", tokens[position]))
            {
                position++;
                // Each index must be a single INT or IDENT token. Empty brackets, or a trailing
                // comma as in [1,], clear ok.
                if (position < tokens.Length && (tokens[position].Kind == "INT" || tokens[position].Kind == "IDENT"))
                {
                    indices.Add(tokens[position].Text);
                    position++;
                    while (ok && position < tokens.Length && isPunct(",", tokens[position]))
                    {
                        position++;
                        if (position < tokens.Length && (tokens[position].Kind == "INT" || tokens[position].Kind == "IDENT"))
                        {
                            indices.Add(tokens[position].Text);
                            position++;
                        }
                        else
                        {
                            ok = false;
                        }
                    }
                    if (ok)
                    {
                        if (position < tokens.Length && isPunct("]", tokens[position]))
                        {
                            position++;
                        }
                        else
                        {
                            ok = false;
                        }
                    }
                }
                else
                {
                    ok = false;
                }
            }
            if (ok)
            {
                segments.Add(new Segment(nameOf(token), token.Text, SeqModule.ToList(indices), token));
                // After a segment, either the tokens end, which sets more to false (the only
                // successful exit), or a "." must follow with at least one more token. A trailing
                // dot as in a.b. therefore fails.
                if (position < tokens.Length)
                {
                    if (isPunct(".", tokens[position]))
                    {
                        position++;
                        if (position >= tokens.Length)
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        ok = false;
                    }
                }
                else
                {
                    more = false;
                }
            }
        }
        // An empty array never enters the loop and leaves more true, so it yields None even though
        // ok is still true.
        if (ok && !more && position == tokens.Length && segments.Count > 0)
        {
            return FSharpOption<Reference>.Some(new Reference(SeqModule.ToList(segments), tokens[0]));
        }
        return FSharpOption<Reference>.None;
    }

    public static FSharpOption<Reference> tryParseQualifiedReference(string source)
    {
        if (string.IsNullOrWhiteSpace(source))
        {
            return FSharpOption<Reference>.None;
        }
        // Trims whitespace, then all trailing semicolons, then whitespace again. For example, "
        // x.y ; " becomes "x.y ;", then "x.y ", then "x.y".
        string trimmed = source.Trim().TrimEnd(';').Trim();
        // Input starting with "{" is refused before tokenizing.
        if (string.IsNullOrEmpty(trimmed) || trimmed.StartsWith("{", StringComparison.Ordinal))
        {
            return FSharpOption<Reference>.None;
        }
        var tokenized = tokenize(trimmed);
        if (tokenized.IsError)
        {
            return FSharpOption<Reference>.None;
        }
        Token[] tokens = tokenized.ResultValue;
        if (tokens.Length == 0)
        {
            return FSharpOption<Reference>.None;
        }
        // A lone true or false is a boolean literal, not a reference, even though it tokenizes as
        // an identifier.
        if (tokens.Length == 1 && tokens[0].Kind == "IDENT" && (tokens[0].Text == "true" || tokens[0].Text == "false"))
        {
            return FSharpOption<Reference>.None;
        }
        return readQualifiedReference(tokens);
    }

    /// <summary>
    /// Collects references left to right, keeping duplicates: a Binary gives its left references
    /// and then its right ones, and a Set gives its subject and then each member in order. Literals
    /// and any other case contribute nothing.
    /// </summary>
    public static FSharpList<Reference> references(Expr expression)
    {
        while (true)
        {
            switch (expression)
            {
                case Expr.Ref reference:
                    return FSharpList<Reference>.Cons(reference.Item, FSharpList<Reference>.Empty);
                // Single-child cases loop on the child instead of recursing, so long chains such
                // as nested unary operators don't grow the call stack.
                case Expr.Unary unary:
                    expression = unary.Item3;
                    break;
                case Expr.Edge edge:
                    expression = edge.Item3;
                    break;
                case Expr.Binary binary:
                    return ListModule.Append(references(binary.Item3), references(binary.Item4));
                case Expr.Range range:
                    return ListModule.Append(references(range.Item2), ListModule.Append(references(range.Item3), references(range.Item4)));
                case Expr.Set set:
                    return ListModule.Append(references(set.Item2),
                        ListModule.Collect(FSharpFunc<Expr, FSharpList<Reference>>.FromConverter(references), set.Item3));
                default:
                    return FSharpList<Reference>.Empty;
            }
        }
    }

    /// <summary>
    /// Expects an Expr.Ref; any other case makes the cast throw.
    /// </summary>
    internal static Expr substituteReference(FSharpMap<string, int> bindings, Expr expression, FSharpFunc<string, string> substituteIndex)
    {
        Reference reference = ((Expr.Ref)expression).Item;
        FSharpList<Segment> segments = reference.Segments;
        // Only a one-segment, unindexed name whose raw text equals its Name is replaced wholesale.
        // For example, with bindings {i -> 3}, the reference i becomes an INT literal "3" at i's
        // source position.
        if (!segments.IsEmpty && segments.Tail.IsEmpty)
        {
            Segment segment = segments.Head;
            if (segment.Indices.IsEmpty && segment.RawName == segment.Name && bindings.ContainsKey(segment.Name))
            {
                int value = bindings[segment.Name];
                Token at = reference.Token;
                // The number is written with the invariant culture, so the synthesized token text
                // is plain digits with an optional leading "-", whatever the current culture.
                return Expr.NewLiteral(
                    new Token("INT", value.ToString(null, CultureInfo.InvariantCulture), at.Line, at.Column, at.EndLine, at.EndColumn),
                    Value.NewInteger(value));
            }
        }
        // Any other reference keeps its shape, and each segment is rebuilt by SubstituteSegment
        // with the index function built from the same bindings.
        return Expr.NewRef(new Reference(ListModule.Map(new SubstituteSegment(substituteIndex), reference.Segments), reference.Token));
    }

    /// <summary>
    /// Rebuilds the tree bottom-up, replacing bound references through substituteReference.
    /// Literals and any other case are returned as the same instance.
    /// </summary>
    public static Expr substituteBindings(FSharpMap<string, int> bindings, Expr expression)
    {
        var substituteChild = FSharpFunc<Expr, Expr>.FromConverter(child => substituteBindings(bindings, child));
        FSharpFunc<string, string> substituteIndex = new SubstituteIndex(bindings);
        switch (expression)
        {
            case Expr.Ref:
                return substituteReference(bindings, expression, substituteIndex);
            case Expr.Unary unary:
                return Expr.NewUnary(unary.Item1, unary.Item2, substituteBindings(bindings, unary.Item3));
            case Expr.Binary binary:
                return Expr.NewBinary(binary.Item1, binary.Item2, substituteBindings(bindings, binary.Item3), substituteBindings(bindings, binary.Item4));
            case Expr.Edge edge:
                return Expr.NewEdge(edge.Item1, edge.Item2, substituteBindings(bindings, edge.Item3));
            case Expr.Range range:
                return Expr.NewRange(range.Item1, substituteBindings(bindings, range.Item2), substituteBindings(bindings, range.Item3), substituteBindings(bindings, range.Item4));
            case Expr.Set set:
                return Expr.NewSet(set.Item1, substituteBindings(bindings, set.Item2), ListModule.Map(substituteChild, set.Item3));
            default:
                return expression;
        }
    }

    /// <summary>
    /// Walks the tree with an explicit stack instead of recursion, counting nodes. It returns true
    /// only if the whole tree is seen within 16384 nodes: a tree of 16385 nodes lets visited reach
    /// 16385, ends the loop, and returns false.
    /// </summary>
    public static bool withinExpansionBudget(Expr expression)
    {
        var pending = new Stack<Expr>();
        pending.Push(expression);
        int visited = 0;
        while (pending.Count > 0 && visited <= 16384)
        {
            visited++;
            switch (pending.Pop())
            {
                case Expr.Unary unary:
                    pending.Push(unary.Item3);
                    break;
                case Expr.Edge edge:
                    pending.Push(edge.Item3);
                    break;
                case Expr.Binary binary:
                    // The right child is pushed before the left one so the left is popped first.
                    // The count does not depend on this order.
                    pending.Push(binary.Item4);
                    pending.Push(binary.Item3);
                    break;
                case Expr.Range range:
                    pending.Push(range.Item4);
                    pending.Push(range.Item3);
                    pending.Push(range.Item2);
                    break;
                case Expr.Set set:
                    foreach (Expr item in set.Item3)
                    {
                        pending.Push(item);
                    }
                    pending.Push(set.Item2);
                    break;
            }
        }
        return visited <= 16384 && pending.Count == 0;
    }

    /// <summary>
    /// Only execution output rewrites operators: AND, OR and NOT become lower case, = becomes ==,
    /// &lt;&gt; becomes !=, and MOD becomes %. All other operators pass through unchanged.
    /// </summary>
    internal static string formatOperator(bool execution, string op)
    {
        if (!execution)
        {
            return op;
        }
        switch (op)
        {
            case "AND": return "and";
            case "OR": return "or";
            case "NOT": return "not";
            case "=": return "==";
            case "<>": return "!=";
            case "MOD": return "%";
            default: return op;
        }
    }

    /// <summary>
    /// Unary and binary nodes are always wrapped in parentheses, so the text keeps the tree's
    /// grouping without relying on operator precedence. For example, a - b * c parsed as a - (b *
    /// c) prints as (a - (b * c)).
    /// </summary>
    public static string format(bool execution, Expr expr)
    {
        var formatChild = FSharpFunc<Expr, string>.FromConverter(child => format(execution, child));
        switch (expr)
        {
            case Expr.Ref reference:
                return referenceText(reference.Item);
            // Unary minus is printed with no space, as (-x), while word operators get one, as (not
            // x).
            case Expr.Unary unary when unary.Item2 == "-":
                return "(-" + format(execution, unary.Item3) + ")";
            case Expr.Unary unary:
                return "(" + formatOperator(execution, unary.Item2) + " " + format(execution, unary.Item3) + ")";
            case Expr.Binary binary:
                return "(" + format(execution, binary.Item3) + " " + formatOperator(execution, binary.Item2) + " " + format(execution, binary.Item4) + ")";
            case Expr.Edge edge:
                return edge.Item2 + "(" + format(execution, edge.Item3) + ")";
            case Expr.Range range:
                return format(execution, range.Item2) + " in [" + format(execution, range.Item3) + ", " + format(execution, range.Item4) + "]";
            case Expr.Set set:
                return format(execution, set.Item2) + " in {" + string.Join(", ", ListModule.Map(formatChild, set.Item3)) + "}";
            // Any remaining case is cast to Literal, and its token text is emitted verbatim.
            default:
                return ((Expr.Literal)expr).Item1.Text;
        }
    }

    /// <summary>
    /// Rewrites legacy-only forms into plain operators. Ranges and sets become comparisons, and
    /// edges are handed to bindEdge. Every other case is rebuilt or returned unchanged, and errors
    /// from children propagate.
    /// </summary>
    public static ExprResult translateLegacy(FSharpFunc<Expr, ExprResult> bindEdge, Expr expr)
    {
        var translateChild = FSharpFunc<Expr, ExprResult>.FromConverter(child => translateLegacy(bindEdge, child));
        switch (expr)
        {
            case Expr.Unary unary:
            {
                ExprResult operand = translateLegacy(bindEdge, unary.Item3);
                if (operand.IsError)
                {
                    return ExprResult.NewError(operand.ErrorValue);
                }
                return ExprResult.NewOk(Expr.NewUnary(unary.Item1, unary.Item2, operand.ResultValue));
            }
            case Expr.Binary binary:
            {
                // Both sides are translated before either is checked, and a left error is reported
                // ahead of a right one.
                ExprResult left = translateLegacy(bindEdge, binary.Item3);
                ExprResult right = translateLegacy(bindEdge, binary.Item4);
                if (left.IsError)
                {
                    return ExprResult.NewError(left.ErrorValue);
                }
                if (right.IsError)
                {
                    return ExprResult.NewError(right.ErrorValue);
                }
                return ExprResult.NewOk(Expr.NewBinary(binary.Item1, binary.Item2, left.ResultValue, right.ResultValue));
            }
            case Expr.Range range:
            {
                Token token = range.Item1;
                ExprResult subject = translateLegacy(bindEdge, range.Item2);
                ExprResult low = translateLegacy(bindEdge, range.Item3);
                ExprResult high = translateLegacy(bindEdge, range.Item4);
                if (subject.IsError)
                {
                    return ExprResult.NewError(subject.ErrorValue);
                }
                if (low.IsError)
                {
                    return ExprResult.NewError(low.ErrorValue);
                }
                if (high.IsError)
                {
                    return ExprResult.NewError(high.ErrorValue);
                }
                // A range s in [lo, hi] becomes (s >= lo) AND (s <= hi), reusing the same
                // translated subject in both comparisons and the range's token for all three
                // nodes.
                return ExprResult.NewOk(Expr.NewBinary(token, "AND",
                    Expr.NewBinary(token, ">=", subject.ResultValue, low.ResultValue),
                    Expr.NewBinary(token, "<=", subject.ResultValue, high.ResultValue)));
            }
            case Expr.Set set:
            {
                Token token = set.Item1;
                ExprResult subject = translateLegacy(bindEdge, set.Item2);
                // Members are translated only to find the first error among them. The comparisons
                // below are built from the set's members through TranslateEquality.
                FSharpOption<Problem> memberProblem = ListModule.TryPick(
                    FSharpFunc<ExprResult, FSharpOption<Problem>>.FromConverter(result =>
                        result.IsError ? FSharpOption<Problem>.Some(result.ErrorValue) : FSharpOption<Problem>.None),
                    ListModule.Map(translateChild, set.Item3));
                if (subject.IsError)
                {
                    return ExprResult.NewError(subject.ErrorValue);
                }
                // An F# None option is null at runtime, so this tests whether some member failed.
                if (memberProblem != null)
                {
                    return ExprResult.NewError(memberProblem.Value);
                }
                FSharpList<Expr> comparisons = ListModule.Map(new TranslateEquality(bindEdge, token, subject.ResultValue), set.Item3);
                // With no members there is no comparison to start the fold, so an empty set is
                // reported as a syntax error.
                if (comparisons.IsEmpty)
                {
                    return ExprResult.NewError(new Problem(ProblemKind.Syntax, token, "An empty set cannot be migrated."));
                }
                // The fold starts from the first comparison and combines the rest left to right.
                // For {a, b, c}, that is c1 with c2, then that result with c3.
                return ExprResult.NewOk(ListModule.Fold(new CombineOr(token), comparisons.Head, comparisons.Tail));
            }
            case Expr.Edge:
                return bindEdge.Invoke(expr);
            default:
                return ExprResult.NewOk(expr);
        }
    }

    /// <summary>
    /// Accepts a long produced by Int32 constant arithmetic and range-checks it. For example,
    /// 2147483647 + 1 = 2147483648 exceeds int.MaxValue and becomes a Type problem at the given
    /// token. In-range values return the Int32 type with the integer value.
    /// </summary>
    internal static FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> checkedInt32(Token token, long value)
    {
        if (value < int.MinValue || value > int.MaxValue)
        {
            return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewError(new Problem(ProblemKind.Type, token, "Int32 arithmetic overflow."));
        }
        return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewOk(
            new Tuple<ScalarType, FSharpOption<Value>>(ScalarType.Int32, FSharpOption<Value>.Some(Value.NewInteger(value))));
    }
}
