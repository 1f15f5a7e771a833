/*
 * Parses guard expressions by recursive descent over a token array, using one FSharpRef<int>
 * cursor that every reader advances. A comparison or collection clause sits above an additive
 * chain, which sits above a multiplicative chain. peek supplies an end-of-source token once the
 * cursor runs past the array, so readers always have a token to report. Each syntax, type or range
 * error is thrown as a ParseFailure carrying a Problem with its kind and token. The legacy flag
 * changes how keywords are matched and whether '%' counts as modulo. Smaller helpers render
 * references as text, check unquoted identifiers and map character indices to line and column.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    /// <summary>Parser of the MELRONOR guard expression language: scalar literals, references,
    /// arithmetic, comparisons and range or set membership.</summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class GuardExpressions
    {
        /// The token an expression was parsed from.
        public static Token tokenOf(Expr expr)
        {
            // Each node kind keeps its source token in its first item, except Ref, which keeps it
            // on the Reference. Anything not matched is cast to Literal, and a node of any other
            // kind would throw InvalidCastException at that cast.
            switch (expr)
            {
                case Expr.Ref reference:
                    return reference.Item.Token;
                case Expr.Unary unary:
                    return unary.Item1;
                case Expr.Binary binary:
                    return binary.Item1;
                case Expr.Range range:
                    return range.Item1;
                case Expr.Set set:
                    return set.Item1;
                case Expr.Edge edge:
                    return edge.Item1;
                default:
                    return ((Expr.Literal)expr).Item1;
            }
        }

        /// Whether a scalar type takes part in arithmetic.
        internal static bool numeric(ScalarType type)
        {
            // Only Int32 and Float32 qualify, so String and Bool operands are not arithmetic
            // types.
            return type.Tag == ScalarType.Tags.Int32 || type.Tag == ScalarType.Tags.Float32;
        }

        /// The scalar type of a literal value.
        public static ScalarType valueType(Value value)
        {
            // Boolean values have no case of their own and fall through to the default branch,
            // which returns Bool.
            switch (value)
            {
                case Value.Integer _:
                    return ScalarType.Int32;
                case Value.Real _:
                    return ScalarType.Float32;
                case Value.Text _:
                    return ScalarType.String;
                default:
                    return ScalarType.Bool;
            }
        }

        /// The Name a token denotes: quoted strings lose their quotes, bare identifiers keep their spelling.
        internal static string nameOf(Token t)
        {
            // Only the outer quotes are removed and escapes stay as written, so a STR token "a\tb"
            // gives the name a\tb. Unlike literal, this does not decode. The Substring call
            // expects the text to be at least two characters long.
            return string.Equals(t.Kind, "STR") ? t.Text.Substring(1, t.Text.Length - 2) : t.Text;
        }

        /// The reference as its segments joined by ".".
        public static string referenceText(Reference r)
        {
            // Example: a segment a followed by a segment b with indices 1 and i gives "a.b[1,i]".
            return string.Join(".", r.Segments.Select(segmentCanonicalText));
        }

        /// A segment's Name followed by its subscripts in brackets, if it has any.
        public static string segmentCanonicalText(Segment s)
        {
            // Indices are joined with "," and no spaces, so the canonical text of b with indices 1
            // and i is "b[1,i]".
            string indices = s.Indices.IsEmpty ? "" : "[" + string.Join(",", s.Indices) + "]";
            return s.Name + indices;
        }

        /// Whether a reference of two or three segments ends in the bare keyword
        /// "variable" followed by one unsubscripted segment.
        public static bool isVariableKeywordReference(Reference r)
        {
            // Two shapes are accepted: "variable.x" and "p.variable.x". The keyword must be an
            // IDENT token, so a quoted "variable" does not count. Neither the keyword nor the
            // segment after it may have subscripts. Example: "variable.x[1]" gives false.
            FSharpList<Segment> segments = r.Segments;
            bool isVariable(Segment keyword, Segment next) =>
                string.Equals(keyword.Token.Kind, "IDENT")
                && string.Equals(keyword.Name, "variable")
                && keyword.Indices.IsEmpty
                && next.Indices.IsEmpty;

            switch (segments.Length)
            {
                case 2:
                    return isVariable(segments[0], segments[1]);
                case 3:
                    return isVariable(segments[1], segments[2]);
                default:
                    return false;
            }
        }

        /// Merge a "<" that is directly followed by ">" into one "<>" operator token.
        internal static Token[] coalesceKeywordComparisons(Token[] tokens)
        {
            // Tokens are merged only when the end of "<" equals the start of ">". So "<>" becomes
            // one token, but "< >" with a space stays as two. The merged token keeps kind OP,
            // starts where "<" starts and ends where ">" ends.
            var result = new global::System.Collections.Generic.List<global::Melronor.Core.GuardExpressions.Token>();
            int j = 0;
            while (j < tokens.Length)
            {
                global::Melronor.Core.GuardExpressions.Token t = tokens[j];
                if (j + 1 < tokens.Length && string.Equals(t.Kind, "OP") && string.Equals(t.Text, "<") && string.Equals(tokens[j + 1].Kind, "OP") && string.Equals(tokens[j + 1].Text, ">") && t.EndLine == tokens[j + 1].Line && t.EndColumn == tokens[j + 1].Column)
                {
                    global::Melronor.Core.GuardExpressions.Token nxt = tokens[j + 1];
                    result.Add(new global::Melronor.Core.GuardExpressions.Token(t.Kind, "<>", t.Line, t.Column, nxt.EndLine, nxt.EndColumn));
                    j = j + 2;
                }
                else
                {
                    result.Add(t);
                    j = j + 1;
                }
            }
            return result.ToArray();
        }

        /// Letters of an unquoted identifier: ASCII letters, Hangul syllables and '_'.
        internal static bool isIdentLetter(char ch)
        {
            // U+AC00..U+D7A3 is the block of precomposed Hangul syllables. Digits are not accepted
            // by this check, so they cannot start an identifier.
            bool ascii = (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z');
            if (ascii || (ch >= '\uAC00' && ch <= '\uD7A3'))
            {
                return true;
            }
            return ch == '_';
        }

        /// Whether a string may be written as an identifier without quotes: it is
        /// NFC-normalized, starts with a letter and continues with letters or tail characters.
        internal static bool isValidUnquotedIdent(string s)
        {
            // Null and empty strings are rejected before s[0] is read.
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            // A string that is not in NFC form is rejected even when each of its characters would
            // pass the letter checks.
            if (!s.IsNormalized(NormalizationForm.FormC))
            {
                return false;
            }
            bool valid = isIdentLetter(s[0]);
            int i = 1;
            // The loop stops at the first character that is neither a letter nor a tail character.
            while (valid && i < s.Length)
            {
                char ch = s[i];
                if (!isIdentLetter(ch) && !isIdentTail(ch))
                {
                    valid = false;
                }
                i = i + 1;
            }
            return valid;
        }

        /// Line and column (both 1-based) of a character index.
        internal static global::System.Tuple<int, int> positionOf(string source, int index)
        {
            int line = 1;
            int col = 1;
            for (int i = 0; i <= index - 1; i++)
            {
                if (source[i] == '\n')
                {
                    line = line + 1;
                    col = 1;
                }
                else
                {
                    col = col + 1;
                }
            }
            return new global::System.Tuple<int, int>(line, col);
        }

        /// The current token, or the end-of-source marker.
        internal static Token peek(Token[] tokens, Token eof, FSharpRef<int> cursor)
        {
            // peek does not advance the cursor; callers move it themselves after reading the
            // token.
            return cursor.contents < tokens.Length ? tokens[cursor.contents] : eof;
        }

        /// <summary>
        /// Only the token text is compared, whatever the kind. At the end of the array the result
        /// is false rather than a comparison against the end marker.
        /// </summary>
        internal static bool peekIs(Token[] tokens, FSharpRef<int> cursor, string text)
        {
            return cursor.contents < tokens.Length && string.Equals(tokens[cursor.contents].Text, text);
        }

        /// Whether the current token is the given keyword: an IDENT spelled as the keyword
        /// (in lower case only, in legacy mode) that does not begin a reference path.
        internal static bool isKeyword(bool legacy, Token[] tokens, FSharpRef<int> cursor, string text)
        {
            // In legacy mode the token must equal the lower-case keyword exactly; otherwise any
            // case matches. If the next token is "." or "[", the word starts a reference path and
            // is not a keyword, so "MOD.x" is read as a reference.
            return cursor.contents < tokens.Length && string.Equals(tokens[cursor.contents].Kind, "IDENT") && (legacy ? string.Equals(tokens[cursor.contents].Text, text.ToLowerInvariant()) : string.Equals(tokens[cursor.contents].Text, text, StringComparison.OrdinalIgnoreCase)) && !(cursor.contents + 1 < tokens.Length && (string.Equals(tokens[cursor.contents + 1].Text, ".") || string.Equals(tokens[cursor.contents + 1].Text, "[")));
        }

        internal static bool isNumeric(Token t)
        {
            // && binds tighter than ||, so an OP token counts only when its whole text is digits,
            // a dot and digits, such as "1.5".
            return string.Equals(t.Kind, "INT") || string.Equals(t.Kind, "FLOAT") || string.Equals(t.Kind, "OP") && Regex.IsMatch(t.Text, @"^\d+\.\d+$");
        }

        /// A scalar literal as an Expr: finite decimal, string, or boolean.
        internal static Expr literal(Token t)
        {
            if (isNumeric(t))
            {
                // Parsing uses the invariant culture, so "1.5" is read the same under any locale.
                // A non-finite result, such as from a value too large for a float, becomes a Type
                // problem.
                if (float.TryParse(t.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) && float.IsFinite(f))
                {
                    return Expr.NewLiteral(t, Value.NewReal(f));
                }
                else
                {
                    ProblemKind kind = ProblemKind.Type;
                    throw new ParseFailure(new Problem(kind, t, "Float32 literal must be finite."));
                }
            }
            else if (string.Equals(t.Kind, "STR"))
            {
                try
                {
                    return Expr.NewLiteral(t, Value.NewText(JsonSerializer.Deserialize<string>(t.Text)));
                }
                catch (Exception)
                {
                    ProblemKind kind = ProblemKind.Syntax;
                    throw new ParseFailure(new Problem(kind, t, "Invalid string literal escape."));
                }
            }
            else if (string.Equals(t.Kind, "IDENT") && string.Equals(t.Text, "true"))
            {
                return Expr.NewLiteral(t, Value.NewBoolean(true));
            }
            else if (string.Equals(t.Kind, "IDENT") && string.Equals(t.Text, "false"))
            {
                return Expr.NewLiteral(t, Value.NewBoolean(false));
            }
            else
            {
                ProblemKind kind = ProblemKind.Syntax;
                throw new ParseFailure(new Problem(kind, t, "Expected a scalar value literal."));
            }
        }

        /// A primary literal; an integer literal must fit in 64 bits here.
        internal static Expr prim(Token[] tokens, Token eof, FSharpRef<int> cursor)
        {
            // The cursor moves before the token is checked, so a failing token, including the end
            // marker, counts as consumed.
            Token t = peek(tokens, eof, cursor);
            cursor.contents = cursor.contents + 1;
            if (string.Equals(t.Kind, "INT"))
            {
                // NumberStyles.None accepts digits only, with no sign or whitespace; signs are
                // handled by operand. Text that does not fit in a long becomes a Bounds problem.
                if (long.TryParse(t.Text, NumberStyles.None, CultureInfo.InvariantCulture, out long n))
                {
                    return Expr.NewLiteral(t, Value.NewInteger(n));
                }
                else
                {
                    ProblemKind kind = ProblemKind.Bounds;
                    throw new ParseFailure(new Problem(kind, t, "Integer literal is outside the int32 range -2147483648..2147483647."));
                }
            }
            else
            {
                return literal(t);
            }
        }

        /// Subexpression: an additive chain, optionally followed by a comparison or a collection clause.
        internal static Expr subexpr(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            // At most one comparison is read, so in "a < b < c" the second "<" is left for the
            // caller. "==" is stored as "=" and "!=" as "<>", but the node keeps the original
            // token. Example: "x != 3" gives a Binary node "<>" of x and 3.
            Expr left = addend(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
            string opText = peek(tokens, eof, cursor).Text;
            if (Array.IndexOf(new[] { "==", "!=", "<", "<=", ">", ">=" }, opText) >= 0)
            {
                Token t = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                string text = string.Equals(t.Text, "==") ? "=" : string.Equals(t.Text, "!=") ? "<>" : t.Text;
                return Expr.NewBinary(t, text, left, addend(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth));
            }
            else if (string.Equals(peek(tokens, eof, cursor).Kind, "IDENT") && string.Equals(peek(tokens, eof, cursor).Text, "in"))
            {
                Token kw = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                if (peekIs(tokens, cursor, "["))
                {
                    // Range bounds are read by operand, so "x in [1, -2]" allows only literals
                    // with an optional sign. The node keeps the "in" token.
                    cursor.contents = cursor.contents + 1;
                    Expr low = operand(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
                    expect(tokens, eof, cursor, ",");
                    Expr high = operand(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
                    expect(tokens, eof, cursor, "]");
                    return Expr.NewRange(kw, left, low, high);
                }
                else if (peekIs(tokens, cursor, "{"))
                {
                    // A set needs at least one item, because "{}" passes "}" to prim, which fails
                    // on it.
                    cursor.contents = cursor.contents + 1;
                    var items = new global::System.Collections.Generic.List<global::Melronor.Core.GuardExpressions.Expr>();
                    items.Add(operand(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth));
                    while (peekIs(tokens, cursor, ","))
                    {
                        cursor.contents = cursor.contents + 1;
                        items.Add(operand(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth));
                    }

                    expect(tokens, eof, cursor, "}");
                    return Expr.NewSet(kw, left, SeqModule.ToList(items));
                }
                else
                {
                    // The problem is reported at the token after "in", not at "in" itself.
                    ProblemKind kind = ProblemKind.Syntax;
                    throw new ParseFailure(new Problem(kind, peek(tokens, eof, cursor), "Expected a literal collection after 'in'."));
                }
            }
            else
            {
                return left;
            }
        }

        /// A literal with an optional leading sign (legal only on numeric literals).
        internal static Expr operand(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            // step runs before any token of the operand is read, so every operand passes through
            // it once.
            step(legacy, tokens, eof, cursor, steps, depth);
            if (peekIs(tokens, cursor, "+") || peekIs(tokens, cursor, "-"))
            {
                Token t = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                // A sign must be followed directly by a numeric token, so "-x" is rejected. "+" is
                // dropped, and "-5" becomes a Unary "-" wrapped around the literal 5.
                if (!isNumeric(peek(tokens, eof, cursor)))
                {
                    ProblemKind kind = ProblemKind.Syntax;
                    throw new ParseFailure(new Problem(kind, t, "A literal sign requires a numeric literal."));
                }
                Expr pl = prim(tokens, eof, cursor);
                return string.Equals(t.Text, "-") ? Expr.NewUnary(t, "-", pl) : pl;
            }
            else
            {
                return prim(tokens, eof, cursor);
            }
        }

        internal static Expr addend(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            Expr left = multiplicand(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
            // The loop builds a left-associative chain: "a - b + c" gives Binary "+" of (Binary
            // "-" of a and b) and c.
            while (peekIs(tokens, cursor, "+") || peekIs(tokens, cursor, "-"))
            {
                Token t = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                left = Expr.NewBinary(t, t.Text, left, multiplicand(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth));
            }

            return left;
        }

        internal static Expr multiplicand(bool legacy, bool allowUnaryMinus, Token[] tokens, Token eof, FSharpRef<int> cursor, FSharpRef<int> steps, int depth)
        {
            Expr left = factor(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth);
            // Legacy mode accepts "%"; otherwise the keyword MOD is accepted in any case when it
            // does not start a reference. Both are stored as "MOD", so "7 mod 3" gives a Binary
            // "MOD" of 7 and 3.
            while (peekIs(tokens, cursor, "*") || peekIs(tokens, cursor, "/") || (legacy && peekIs(tokens, cursor, "%")) || !legacy && isKeyword(legacy, tokens, cursor, "MOD"))
            {
                Token t = peek(tokens, eof, cursor);
                cursor.contents = cursor.contents + 1;
                string opText = string.Equals(t.Text, "%") || string.Equals(t.Text, "MOD", StringComparison.OrdinalIgnoreCase) ? "MOD" : t.Text;
                left = Expr.NewBinary(t, opText, left, factor(legacy, allowUnaryMinus, tokens, eof, cursor, steps, depth));
            }

            return left;
        }

        /// Reads one subscript (an integer or a bound index Name) into the list.
        internal static void subscript(Token[] tokens, Token eof, global::System.Collections.Generic.List<string> indices, FSharpRef<int> cursor)
        {
            // The subscript text is stored raw and STR tokens are refused. Example: "[1,i]" gives
            // the indices "1" and "i".
            Token t = peek(tokens, eof, cursor);
            cursor.contents = cursor.contents + 1;
            if (!string.Equals(t.Kind, "INT") && !string.Equals(t.Kind, "IDENT"))
            {
                ProblemKind kind = ProblemKind.Syntax;
                throw new ParseFailure(new Problem(kind, t, "Expected an integer or bound index Name."));
            }
            indices.Add(t.Text);
        }

        /// Reads one reference segment: a Name, optionally followed by "[" SUB {"," SUB} "]".
        internal static void addSegment(Token[] tokens, Token eof, global::System.Collections.Generic.List<global::Melronor.Core.GuardExpressions.Segment> segments, FSharpRef<int> cursor)
        {
            // A segment name may be a bare IDENT or a quoted STR. nameOf strips the quotes, while
            // the raw text and the token are kept alongside it in the Segment.
            Token t = peek(tokens, eof, cursor);
            cursor.contents = cursor.contents + 1;
            if (!string.Equals(t.Kind, "IDENT") && !string.Equals(t.Kind, "STR"))
            {
                ProblemKind kind = ProblemKind.Syntax;
                throw new ParseFailure(new Problem(kind, t, "Expected a Name after '.'."));
            }
            var indices = new global::System.Collections.Generic.List<string>();
            if (peekIs(tokens, cursor, "["))
            {
                cursor.contents = cursor.contents + 1;
                subscript(tokens, eof, indices, cursor);
                // Subscripts are separated by commas, and the list must close with "]", which
                // expect checks.
                while (peekIs(tokens, cursor, ","))
                {
                    cursor.contents = cursor.contents + 1;
                    subscript(tokens, eof, indices, cursor);
                }
                expect(tokens, eof, cursor, "]");
            }
            segments.Add(new global::Melronor.Core.GuardExpressions.Segment(nameOf(t), t.Text, SeqModule.ToList(indices), t));
        }
    }
}
