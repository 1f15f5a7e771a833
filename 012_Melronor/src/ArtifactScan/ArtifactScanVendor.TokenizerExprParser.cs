/*
 * Turns the cleaned body text of a Structured Text block into an array of tokens, then parses
 * expressions from that array by recursive descent. The lexer tokenizeStBody runs once over the
 * whole string. The parser functions all share one mutable cursor, the FSharpRef<int> pos, which
 * every consume step advances, so each function resumes exactly where the previous one stopped.
 * Precedence rises from OR through XOR, AND, comparison, additive and multiplicative to unary,
 * each level calling the next higher one for its operands and finally handing primaries to
 * ParsePrimaryExpression. Parse errors surface as InvalidOperationException with the token index
 * in the message.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        /// <summary>
        /// Scans left to right with a single index i, emits at most one token per pass and never
        /// backtracks. A character that matches no rule is skipped with no token and no error, and
        /// an empty string yields an empty array.
        /// </summary>
        internal static StToken2[] tokenizeStBody(string cleanSrc)
        {
            var tokens = new List<StToken2>();
            int len = cleanSrc.Length;
            int i = 0;
            while (i < len)
            {
                char ch = cleanSrc[i];
                if (char.IsWhiteSpace(ch)) { i++; continue; }
                // Single quotes delimit a string literal, and the quotes are dropped from its
                // text. If the closing quote is missing, the literal runs to the end of the input.
                if (ch == '\'')
                {
                    int ss = i + 1; i++;
                    while (i < len && cleanSrc[i] != '\'') i++;
                    string sv = cleanSrc.Substring(ss, i - ss);
                    if (i < len && cleanSrc[i] == '\'') i++;
                    tokens.Add(StToken2.NewTString(sv)); continue;
                }
                // Double-quoted text becomes an identifier token verbatim. It is neither
                // normalized nor checked against the operator keywords, so a double-quoted AND
                // stays a name.
                if (ch == '"')
                {
                    int ss2 = i + 1; i++;
                    while (i < len && cleanSrc[i] != '"') i++;
                    string sv2 = cleanSrc.Substring(ss2, i - ss2);
                    if (i < len && cleanSrc[i] == '"') i++;
                    tokens.Add(StToken2.NewTIdent(sv2)); continue;
                }
                // Two-character symbols are tested before the single-character ones below.
                // Otherwise := would come out as a colon followed by =, and <> would come out as
                // two comparison operators.
                if (i + 1 < len && ch == ':' && cleanSrc[i + 1] == '=') { tokens.Add(StToken2.TAssign); i += 2; continue; }
                if (i + 1 < len && ch == '=' && cleanSrc[i + 1] == '>') { tokens.Add(StToken2.TOutArrow); i += 2; continue; }
                if (i + 1 < len && ch == '<' && cleanSrc[i + 1] == '>') { tokens.Add(StToken2.NewTOp("<>")); i += 2; continue; }
                if (i + 1 < len && ch == '<' && cleanSrc[i + 1] == '=') { tokens.Add(StToken2.NewTOp("<=")); i += 2; continue; }
                if (i + 1 < len && ch == '>' && cleanSrc[i + 1] == '=') { tokens.Add(StToken2.NewTOp(">=")); i += 2; continue; }
                if (ch == '(') { tokens.Add(StToken2.TLParen); i++; continue; }
                if (ch == ')') { tokens.Add(StToken2.TRParen); i++; continue; }
                if (ch == ',') { tokens.Add(StToken2.TComma); i++; continue; }
                if (ch == ';') { tokens.Add(StToken2.TSemi); i++; continue; }
                if (ch == ':') { tokens.Add(StToken2.TColon); i++; continue; }
                if (ch == '.') { tokens.Add(StToken2.TDot); i++; continue; }
                // & is emitted as its own operator, and ParseAndExpr treats it as a synonym for
                // AND.
                if (ch == '+' || ch == '-' || ch == '*' || ch == '/' || ch == '=' || ch == '<' || ch == '>' || ch == '&') { tokens.Add(StToken2.NewTOp(ch.ToString())); i++; continue; }
                // Numbers may contain underscores as digit separators. Example: 16#FF reads the
                // digits 16, sees #, then takes FF as the based value, giving the single token
                // 16#FF.
                if (char.IsDigit(ch))
                {
                    int numStart = i;
                    while (i < len && (char.IsDigit(cleanSrc[i]) || cleanSrc[i] == '_')) i++;
                    if (i < len && cleanSrc[i] == '#')
                    {
                        i++;
                        while (i < len && (char.IsLetterOrDigit(cleanSrc[i]) || cleanSrc[i] == '_')) i++;
                    }
                    else
                    {
                        // A dot starts a fraction only when the next character is not another dot.
                        // In 1..10 the number 1 ends before the dots, the dots become two dot
                        // tokens, and 10 follows as its own number.
                        if (i < len && cleanSrc[i] == '.' && (i + 1 >= len || cleanSrc[i + 1] != '.'))
                        {
                            i++;
                            while (i < len && char.IsDigit(cleanSrc[i])) i++;
                        }
                        // Exponent with an optional sign, so 1.5e-3 is consumed whole as one
                        // literal.
                        if (i < len && (cleanSrc[i] == 'e' || cleanSrc[i] == 'E'))
                        {
                            i++;
                            if (i < len && (cleanSrc[i] == '+' || cleanSrc[i] == '-')) i++;
                            while (i < len && char.IsDigit(cleanSrc[i])) i++;
                        }
                    }
                    tokens.Add(StToken2.NewTNumber(cleanSrc.Substring(numStart, i - numStart)));
                    continue;
                }
                // An identifier runs for as long as isIdentPart accepts characters.
                if (isIdentStart(ch))
                {
                    int identStart = i; i++;
                    while (i < len && isIdentPart(cleanSrc[i])) i++;
                    string ident = cleanSrc.Substring(identStart, i - identStart);
                    string uIdent = ident.ToUpperInvariant();
                    // A type prefix followed by # makes a typed literal rather than an identifier,
                    // and the prefix match ignores case. The value part may start with a sign and
                    // may contain letters, digits, dots, underscores and further # marks, so
                    // T#1h2m30s and INT#-5 each become one number token that includes the prefix.
                    if (i < len && cleanSrc[i] == '#' && (uIdent == "REAL" || uIdent == "LREAL" || uIdent == "DINT" || uIdent == "INT" || uIdent == "UDINT" || uIdent == "UINT" || uIdent == "WORD" || uIdent == "DWORD" || uIdent == "BOOL" || uIdent == "T" || uIdent == "TIME"))
                    {
                        i++;
                        if (i < len && (cleanSrc[i] == '+' || cleanSrc[i] == '-')) i++;
                        while (i < len && (char.IsLetterOrDigit(cleanSrc[i]) || cleanSrc[i] == '.' || cleanSrc[i] == '_' || cleanSrc[i] == '#')) i++;
                        // The value loop stops at a sign, so for REAL#1.0e-5 it halts after 1.0e.
                        // This step sees the trailing e followed by - and consumes the signed
                        // exponent digits, yielding REAL#1.0e-5.
                        if ((uIdent == "REAL" || uIdent == "LREAL") && i > 0 && (cleanSrc[i - 1] == 'e' || cleanSrc[i - 1] == 'E') && i < len && (cleanSrc[i] == '+' || cleanSrc[i] == '-'))
                        {
                            i++;
                            while (i < len && char.IsDigit(cleanSrc[i])) i++;
                        }
                        tokens.Add(StToken2.NewTNumber(cleanSrc.Substring(identStart, i - identStart)));
                        continue;
                    }
                    // Plain identifiers are normalized first, and the keyword test runs on the
                    // normalized form. Logical keywords and MOD become operator tokens with an
                    // upper-case symbol, so and, And and AND all reach the parser as AND, which
                    // its exact string comparisons rely on.
                    string normIdent = normalizeSymbolName(ident);
                    string normUpper = normIdent.ToUpperInvariant();
                    if (normUpper == "AND" || normUpper == "OR" || normUpper == "XOR" || normUpper == "NOT" || normUpper == "MOD")
                        tokens.Add(StToken2.NewTOp(normIdent.ToUpperInvariant()));
                    else
                        tokens.Add(StToken2.NewTIdent(normIdent));
                    continue;
                }
                // Skip any character that no rule recognizes.
                i++;
            }
            return tokens.ToArray();
        }

        /// <summary>
        /// Looks at the token under the cursor without moving it. Returns None (null) once the
        /// cursor has reached the end of the array.
        /// </summary>
        internal static FSharpOption<StToken2> PeekToken(StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            if (pos.contents < toks.Length)
                return FSharpOption<StToken2>.Some(toks[pos.contents]);
            return null;
        }

        /// <summary>
        /// Returns the current token and advances the cursor by one. It does no bounds check, so
        /// callers peek first; past the end the array index throws.
        /// </summary>
        internal static StToken2 NextToken(StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            StToken2 stTok = toks[pos.contents];
            pos.contents = pos.contents + 1;
            return stTok;
        }

        /// <summary>
        /// Tests whether the current token is an identifier equal to kw ignoring case, without
        /// consuming it. Tag 0 is the identifier case, as the cast shows. Any other token kind, or
        /// the end of input, gives false.
        /// </summary>
        internal static bool MatchKeyword(StToken2[] toks, FSharpRef<int> pos, string kw)
        {
            FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
            if (stTok != null)
            {
                FSharpOption<StToken2> value = stTok;
                if (value.Value.Tag == 0)
                {
                    string text = ((StToken2.TIdent)value.Value).Text2;
                    return text.Equals(kw, StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }

        /// <summary>
        /// Consumes and returns the text of the current token when it is an identifier. Otherwise
        /// the cursor stays put and an InvalidOperationException is thrown whose message holds the
        /// cursor position and the peeked token, which prints as None at end of input.
        /// </summary>
        internal static string ExpectIdentifier(StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
            string text;
            if (stTok != null && stTok.Value.Tag == 0)
            {
                text = ((StToken2.TIdent)stTok.Value).Text2;
                pos.contents = pos.contents + 1;
                return text;
            }
            // The F# printf format is curried: applying the position and then the optional token
            // produces the message string.
            FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> printer =
                PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>, Unit, string, string, Tuple<int, FSharpOption<StToken2>>>("ST parse error at token %d: expected identifier, got %A"));
            text = FSharpFunc<int, FSharpOption<StToken2>>.InvokeFast<string>(
                new IntToOptionTokFunc(printer), pos.contents, stTok);
            throw new InvalidOperationException(text);
        }

        /// <summary>
        /// Consumes the current token when pred accepts it, and desc names the expected token in
        /// the error message. On a mismatch or at end of input the cursor is not moved and an
        /// InvalidOperationException is thrown.
        /// </summary>
        internal static void ExpectToken(StToken2[] toks, FSharpRef<int> pos, FSharpFunc<StToken2, bool> pred, string desc)
        {
            FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
            if (stTok != null && pred.Invoke(stTok.Value))
            {
                pos.contents = pos.contents + 1;
                return;
            }
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>>> printer =
                PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>>>, Unit, string, string, Tuple<int, string, FSharpOption<StToken2>>>("ST parse error at token %d: expected %s, got %A"));
            string text = FSharpFunc<int, string>.InvokeFast<FSharpOption<StToken2>, string>(
                new ExpectedTokenFormatter(printer), pos.contents, desc, stTok);
            throw new InvalidOperationException(text);
        }

        /// <summary>
        /// Lowest precedence level. Parses one XOR-level operand, then folds each following OR into
        /// a left-leaning tree, so a OR b OR c becomes OR(OR(a, b), c).
        /// </summary>
        internal static VStExpr ParseOrExpr(FSharpMap<string, int> enumMap, StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            VStExpr vStExpr = ParseXorExpr(enumMap, toks, pos, null);
            while (true)
            {
                FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
                int num = 0;
                // Tag 11 is the operator token case. A non-operator token, or end of input, ends
                // the loop and leaves the cursor on that token for the caller.
                if (stTok != null && stTok.Value.Tag == 11)
                {
                    StToken2.OperatorToken op = (StToken2.OperatorToken)stTok.Value;
                    if (string.Equals(op.Symbol, "OR"))
                    {
                        num = 1;
                    }
                }
                if (num == 0)
                {
                    break;
                }
                StToken2 stTok2 = NextToken(toks, pos, null);
                VStExpr vStExpr2 = ParseXorExpr(enumMap, toks, pos, null);
                vStExpr = VStExpr.NewEBinary("OR", vStExpr, vStExpr2);
            }
            return vStExpr;
        }

        /// <summary>
        /// Same loop as ParseOrExpr one level higher. XOR binds tighter than OR, so a OR b XOR c
        /// parses as OR(a, XOR(b, c)).
        /// </summary>
        internal static VStExpr ParseXorExpr(FSharpMap<string, int> enumMap, StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            VStExpr vStExpr = ParseAndExpr(enumMap, toks, pos, null);
            while (true)
            {
                FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
                int num = 0;
                if (stTok != null && stTok.Value.Tag == 11)
                {
                    StToken2.OperatorToken op = (StToken2.OperatorToken)stTok.Value;
                    if (string.Equals(op.Symbol, "XOR"))
                    {
                        num = 1;
                    }
                }
                if (num == 0)
                {
                    break;
                }
                StToken2 stTok2 = NextToken(toks, pos, null);
                VStExpr vStExpr2 = ParseAndExpr(enumMap, toks, pos, null);
                vStExpr = VStExpr.NewEBinary("XOR", vStExpr, vStExpr2);
            }
            return vStExpr;
        }

        /// <summary>
        /// Binds tighter than XOR. Both AND and &amp; are accepted, and the node is always labelled
        /// AND, so later stages see a single spelling.
        /// </summary>
        internal static VStExpr ParseAndExpr(FSharpMap<string, int> enumMap, StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            VStExpr vStExpr = ParseComparison(enumMap, toks, pos, null);
            while (true)
            {
                FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
                int num = 0;
                if (stTok != null && stTok.Value.Tag == 11)
                {
                    StToken2.OperatorToken op = (StToken2.OperatorToken)stTok.Value;
                    if (string.Equals(op.Symbol, "AND") || string.Equals(op.Symbol, "&"))
                    {
                        num = 1;
                    }
                }
                if (num == 0)
                {
                    break;
                }
                StToken2 stTok2 = NextToken(toks, pos, null);
                VStExpr vStExpr2 = ParseComparison(enumMap, toks, pos, null);
                vStExpr = VStExpr.NewEBinary("AND", vStExpr, vStExpr2);
            }
            return vStExpr;
        }

        /// <summary>
        /// All six comparisons share one level and associate to the left. So a &lt; b = c is not
        /// rejected; it becomes the = comparison of (a &lt; b) with c.
        /// </summary>
        internal static VStExpr ParseComparison(FSharpMap<string, int> enumMap, StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            VStExpr vStExpr = ParseAdditive(enumMap, toks, pos, null);
            while (true)
            {
                FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
                int num = 0;
                if (stTok != null && stTok.Value.Tag == 11)
                {
                    StToken2.OperatorToken op = (StToken2.OperatorToken)stTok.Value;
                    if (string.Equals(op.Symbol, "=") || string.Equals(op.Symbol, "<>") || string.Equals(op.Symbol, "<") || string.Equals(op.Symbol, "<=") || string.Equals(op.Symbol, ">") || string.Equals(op.Symbol, ">="))
                    {
                        num = 1;
                    }
                }
                if (num == 0)
                {
                    break;
                }
                string text;
                StToken2 stTok2 = NextToken(toks, pos, null);
                string item;
                // The token was peeked as tag 11, so its symbol is taken from the consumed token.
                // The node carries the operator text as written, such as <> or >=.
                if (stTok2.Tag == 11)
                {
                    item = ((StToken2.OperatorToken)stTok2).Symbol;
                }
                else
                {
                    item = "=";
                }
                text = item;
                VStExpr vStExpr2 = ParseAdditive(enumMap, toks, pos, null);
                vStExpr = VStExpr.NewEBinary(text, vStExpr, vStExpr2);
            }
            return vStExpr;
        }

        /// <summary>
        /// Plus and minus share one level and associate to the left. So a - b + c becomes +(-(a,
        /// b), c), the grouping that subtraction needs.
        /// </summary>
        internal static VStExpr ParseAdditive(FSharpMap<string, int> enumMap, StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            VStExpr vStExpr = ParseMultiplicative(enumMap, toks, pos, null);
            while (true)
            {
                FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
                int num = 0;
                if (stTok != null && stTok.Value.Tag == 11)
                {
                    StToken2.OperatorToken op = (StToken2.OperatorToken)stTok.Value;
                    if (string.Equals(op.Symbol, "+") || string.Equals(op.Symbol, "-"))
                    {
                        num = 1;
                    }
                }
                if (num == 0)
                {
                    break;
                }
                string text;
                StToken2 stTok2 = NextToken(toks, pos, null);
                string item;
                if (stTok2.Tag == 11)
                {
                    item = ((StToken2.OperatorToken)stTok2).Symbol;
                }
                else
                {
                    item = "+";
                }
                text = item;
                VStExpr vStExpr2 = ParseMultiplicative(enumMap, toks, pos, null);
                vStExpr = VStExpr.NewEBinary(text, vStExpr, vStExpr2);
            }
            return vStExpr;
        }

        /// <summary>
        /// Multiplication, division and MOD sit above the additive level, so a + b * c groups b * c
        /// first. MOD arrives here as an operator because the lexer turned the keyword into an
        /// operator token.
        /// </summary>
        internal static VStExpr ParseMultiplicative(FSharpMap<string, int> enumMap, StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            VStExpr vStExpr = ParseUnary(enumMap, toks, pos, null);
            while (true)
            {
                FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
                int num = 0;
                if (stTok != null && stTok.Value.Tag == 11)
                {
                    StToken2.OperatorToken op = (StToken2.OperatorToken)stTok.Value;
                    if (string.Equals(op.Symbol, "*") || string.Equals(op.Symbol, "/") || string.Equals(op.Symbol, "MOD"))
                    {
                        num = 1;
                    }
                }
                if (num == 0)
                {
                    break;
                }
                string text;
                StToken2 stTok2 = NextToken(toks, pos, null);
                string item;
                if (stTok2.Tag == 11)
                {
                    item = ((StToken2.OperatorToken)stTok2).Symbol;
                }
                else
                {
                    item = "*";
                }
                text = item;
                VStExpr vStExpr2 = ParseUnary(enumMap, toks, pos, null);
                vStExpr = VStExpr.NewEBinary(text, vStExpr, vStExpr2);
            }
            return vStExpr;
        }

        /// <summary>
        /// Prefix operators. A leading sign directly followed by a number token is folded into a
        /// constant instead of a unary node. Anything else recurses, so - - x nests two unary minus
        /// nodes. Because this level sits above multiplication, -2 * x multiplies the constant -2
        /// by x.
        /// </summary>
        internal static VStExpr ParseUnary(FSharpMap<string, int> enumMap, StToken2[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            FSharpOption<StToken2> stTok = PeekToken(toks, pos, null);
            if (stTok != null && stTok.Value.Tag == 11)
            {
                StToken2.OperatorToken op = (StToken2.OperatorToken)stTok.Value;
                if (string.Equals(op.Symbol, "-"))
                {
                    StToken2 stTok2 = NextToken(toks, pos, null);
                    FSharpOption<StToken2> value2 = PeekToken(toks, pos, null);
                    // Tag 1 is the number token. Example: the tokens - and 5 become the literal
                    // text -5, which parseTypedLiteral turns into a constant. If it yields None,
                    // the literal is reported as invalid.
                    if (value2 != null && value2.Value.Tag == 1)
                    {
                        string item = ((StToken2.TNumber)value2.Value).Literal;
                        stTok2 = NextToken(toks, pos, null);
                        FSharpOption<ScalarValue> fSharpOption = parseTypedLiteral(null, enumMap, "-" + item);
                        if (fSharpOption != null)
                        {
                            return VStExpr.NewEConst(fSharpOption.Value);
                        }
                        string text = "Invalid numeric literal in ST: -" + item;
                        throw new InvalidOperationException(text);
                    }
                    // When no number follows, as in -x or -(a + b), build a unary minus over the
                    // next unary expression.
                    return VStExpr.NewEUnary("-", ParseUnary(enumMap, toks, pos, null));
                }
                if (string.Equals(op.Symbol, "+"))
                {
                    StToken2 stTok2 = NextToken(toks, pos, null);
                    FSharpOption<StToken2> value2 = PeekToken(toks, pos, null);
                    // A plus sign before a number is dropped and the literal is parsed without it,
                    // so +5 and 5 give the same constant.
                    if (value2 != null && value2.Value.Tag == 1)
                    {
                        string item2 = ((StToken2.TNumber)value2.Value).Literal;
                        stTok2 = NextToken(toks, pos, null);
                        FSharpOption<ScalarValue> fSharpOption3 = parseTypedLiteral(null, enumMap, item2);
                        if (fSharpOption3 != null)
                        {
                            return VStExpr.NewEConst(fSharpOption3.Value);
                        }
                        string text2 = "Invalid numeric literal in ST: +" + item2;
                        throw new InvalidOperationException(text2);
                    }
                    return VStExpr.NewEUnary("+", ParseUnary(enumMap, toks, pos, null));
                }
                // NOT applies to the next unary expression only, so NOT a AND b parses as
                // AND(NOT(a), b).
                if (string.Equals(op.Symbol, "NOT"))
                {
                    StToken2 stTok2 = NextToken(toks, pos, null);
                    return VStExpr.NewEUnary("NOT", ParseUnary(enumMap, toks, pos, null));
                }
            }
            // With no prefix operator, nothing is consumed here and the current token goes to
            // ParsePrimaryExpression.
            return ParsePrimaryExpression(enumMap, toks, pos, null);
        }
    }
}
