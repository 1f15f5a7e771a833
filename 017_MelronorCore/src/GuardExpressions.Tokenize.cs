using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    // Entry points and upper grammar levels of the guard expression parser (tokenize, parseTokens,
    // OR/AND/NOT/equality levels, factor, the step budget); the lower levels (subexpr, addend,
    // multiplicand, parsePrimary, operand, prim) stand in GuardExpressions.cs and GuardExpressions.ParseAndFormat.cs.
    public static partial class GuardExpressions
    {
        /// Most nested parentheses and most parse steps one expression may take; the step limit is
        /// the node budget of withinExpansionBudget.
        internal const int MaxExpressionDepth = 64;
        internal const int MaxExpressionSteps = 16384;

        /// A digit may follow the first character of an unquoted identifier.
        internal static bool isIdentTail(char ch)
        {
            return ch >= '0' && ch <= '9';
        }

        /// Tokens of a guard expression, lexed by the DS2 tokenizer; the first lexical error is the
        /// problem.
        public static FSharpResult<Token[], Problem> tokenize(string source)
        {
            var diags = new List<Diagnostic>();
            CoreEngine.Tok[] toks = CoreEngine.tokenizeInternal(source ?? "", true, diags);
            if (diags.Count > 0)
            {
                Diagnostic d = diags[0];
                var at = new Token("OP", "", d.Line, d.Column, d.EndLine, d.EndColumn);
                return FSharpResult<Token[], Problem>.NewError(new Problem(ProblemKind.Syntax, at, d.Message));
            }
            return FSharpResult<Token[], Problem>.NewOk(Array.ConvertAll(toks, CoreEngine.expressionToken));
        }

        /// Raises the parse failure when the current token is not the expected punctuation, and
        /// steps past it otherwise.
        internal static void expect(Token[] tokens, Token eof, FSharpRef<int> cursor, string text)
        {
            Token t = peek(tokens, eof, cursor);
            if (!string.Equals(t.Text, text) || string.Equals(t.Kind, "STR"))
            {
                throw new ParseFailure(new Problem(ProblemKind.Syntax, t, $"Expected '{text}', got '{(string.Equals(t.Kind, "EOF") ? "end of expression" : t.Text)}'."));
            }
            cursor.contents = cursor.contents + 1;
        }

        /// Counts one parse step and checks the nesting depth, so hostile input cannot exhaust the
        /// stack or the time budget.
        internal static void step(bool legacy, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            steps.contents = steps.contents + 1;
            if (depth > MaxExpressionDepth || steps.contents > MaxExpressionSteps)
            {
                throw new ParseFailure(new Problem(ProblemKind.Bounds, peek(tokens, eof, cursor), "Expression exceeds the supported nesting or size budget."));
            }
        }

        /// OR chain, the loosest level.
        internal static Expr parseExpression(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            Expr left = conjunction(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
            while (isKeyword(legacy, tokens, cursor, "OR") || (legacy && peekIs(tokens, cursor, "||")))
            {
                Token t = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                left = Expr.NewBinary(t, "OR", left, conjunction(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth));
            }
            return left;
        }

        internal static Expr conjunction(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            Expr left = negation(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
            while (isKeyword(legacy, tokens, cursor, "AND") || (legacy && peekIs(tokens, cursor, "&&")))
            {
                Token t = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                left = Expr.NewBinary(t, "AND", left, negation(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth));
            }
            return left;
        }

        internal static Expr negation(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            step(legacy, tokens, eof, cursor, steps, depth);
            if (isKeyword(legacy, tokens, cursor, "NOT") || (legacy && peekIs(tokens, cursor, "!")))
            {
                Token t = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                return Expr.NewUnary(t, "NOT", negation(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth + 1));
            }
            return equality(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
        }

        /// '=' and '<>' bind looser than the relational operators that subexpr reads.
        internal static Expr equality(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            Expr left = subexpr(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
            if (peekIs(tokens, cursor, "=") || peekIs(tokens, cursor, "<>"))
            {
                Token t = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                return Expr.NewBinary(t, t.Text, left, subexpr(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth));
            }
            return left;
        }

        /// A signed operand, an edge function (legacy form only) or a primary.
        internal static Expr factor(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            if (peekIs(tokens, cursor, "-") || peekIs(tokens, cursor, "+"))
            {
                if (allowUnaryMinus && !isNumeric(cursor.contents + 1 < tokens.Length ? tokens[cursor.contents + 1] : eof))
                {
                    Token sign = peek(tokens, eof, cursor);
                    cursor.contents = cursor.contents + 1;
                    Expr inner = factor(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth + 1);
                    return string.Equals(sign.Text, "-") ? Expr.NewUnary(sign, "-", inner) : inner;
                }
                return operand(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
            }
            if (legacy && (isKeyword(legacy, tokens, cursor, "rise") || isKeyword(legacy, tokens, cursor, "fall"))
                && cursor.contents + 1 < tokens.Length && string.Equals(tokens[cursor.contents + 1].Text, "("))
            {
                Token fn = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 2;
                Expr arg = parseExpression(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth + 1);
                expect(tokens, eof, cursor, ")");
                return Expr.NewEdge(fn, fn.Text, arg);
            }
            return parsePrimary(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
        }

        /// Parses a whole token array as one expression; tokens left over are a syntax problem.
        public static FSharpResult<Parsed, Problem> parseTokensWith(bool legacy, bool allowUnaryMinus, Token[] tokens)
        {
            Token[] toks = legacy ? tokens : coalesceKeywordComparisons(tokens);
            Token last = toks.Length > 0 ? toks[toks.Length - 1] : new Token("EOF", "", 1, 1, 1, 1);
            var eof = new Token("EOF", "", last.EndLine, last.EndColumn, last.EndLine, last.EndColumn);
            if (toks.Length == 0)
            {
                return FSharpResult<Parsed, Problem>.NewError(new Problem(ProblemKind.Syntax, eof, "Expected an expression."));
            }
            var cursor = new FSharpRef<int>(0);
            var steps = new FSharpRef<int>(0);
            try
            {
                Expr expression = parseExpression(legacy, allowUnaryMinus, toks, eof, cursor, steps, 0);
                if (cursor.contents < toks.Length)
                {
                    Token extra = toks[cursor.contents];
                    return FSharpResult<Parsed, Problem>.NewError(new Problem(ProblemKind.Syntax, extra, $"Unexpected token '{extra.Text}' after the expression."));
                }
                return FSharpResult<Parsed, Problem>.NewOk(new Parsed(expression, toks[0]));
            }
            catch (ParseFailure failure)
            {
                return FSharpResult<Parsed, Problem>.NewError(failure.Data0);
            }
        }

        public static FSharpResult<Parsed, Problem> parseTokens(bool legacy, Token[] tokens)
        {
            return parseTokensWith(legacy, false, tokens);
        }
    }
}
