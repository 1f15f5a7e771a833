/*
 * Parsing helpers that read value-level syntax from an AasToken array, sharing one mutable
 * position (an FSharpRef<int>) that each helper advances as it consumes tokens, so calls must
 * happen in source order on the same reference. Tokens are tested by Text3 for their kind (INT,
 * FLOAT, IDENT, STR) and by Category for their text. ParseNumber feeds ParseTypedValue, which in
 * turn supplies the values of release and safe clauses. The statement readers gather raw tokens up
 * to a semicolon that is not nested in brackets and return them joined with single spaces.
 * FormatSegment renders a segment name with its index list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// Returns the signed literal text and its inferred type; e.g. tokens "-", INT "42" give
        /// ("-42", "int32"), while a leading "+" is dropped, so "+1.5" as FLOAT gives ("1.5",
        /// "float32").
        /// </summary>
        internal static Tuple<string, string> ParseNumber(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
        {
            string sign;
            if (IsTokenText(tokens, pos, "+"))
            {
                pos.contents = pos.contents + 1;
                sign = "";
            }
            else if (IsTokenText(tokens, pos, "-"))
            {
                pos.contents = pos.contents + 1;
                sign = "-";
            }
            else
            {
                sign = "";
            }

            AasToken tok = PeekToken(tokens, eof, pos, null);
            // The token is consumed before its kind is checked, so on the exception below the
            // position already points past the offending token.
            pos.contents = pos.contents + 1;
            if (string.Equals(tok.Text3, "INT"))
            {
                return Tuple.Create(sign + tok.Category, "int32");
            }
            if (string.Equals(tok.Text3, "FLOAT"))
            {
                return Tuple.Create(sign + tok.Category, "float32");
            }
            throw new InvalidOperationException($"Expected number at line {tok.Line3}:{tok.Column}");
        }

        /// <summary>
        /// Tries bool, then string, then falls back to a number; a token that is none of these ends
        /// in ParseNumber's exception.
        /// </summary>
        internal static TypedPropVal ParseTypedValue(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, FSharpOption<string> expectedTypeOpt)
        {
            AasToken tok = PeekToken(tokens, eof, pos, null);
            if (string.Equals(tok.Text3, "IDENT") &&
                (string.Equals(tok.Category, "true") || string.Equals(tok.Category, "false")))
            {
                pos.contents = pos.contents + 1;
                return mkTypedProp(tok.Category, "bool");
            }
            if (string.Equals(tok.Text3, "STR"))
            {
                pos.contents = pos.contents + 1;
                // STR token text is decoded as a JSON string literal, so quotes and escape
                // sequences are resolved here rather than kept verbatim.
                return mkTypedProp(JsonSerializer.Deserialize<string>(tok.Category), "string");
            }
            Tuple<string, string> number = ParseNumber(tokens, eof, pos, null);
            // An expected type overrides the inferred one but not the text; e.g. INT "3" with
            // expected Some "float64" gives value "3" typed "float64".
            return mkTypedProp(number.Item1, Operators.DefaultArg(expectedTypeOpt, number.Item2));
        }

        internal static ModelNode ParseDuration(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
        {
            AasToken tok = PeekToken(tokens, eof, pos, null);
            pos.contents = pos.contents + 1;
            // Accepts an unsigned integer or decimal followed by one unit; "1.5s" splits into
            // "1.5" and "s", whereas "1.s", ".5s" or "2 s" as text are rejected.
            Match match = Regex.Match(tok.Category, "^([0-9]+(?:\\.[0-9]+)?)(ms|s|m|h)$");
            if (!match.Success)
            {
                throw new InvalidOperationException("Invalid DurationLit: " + tok.Category);
            }
            return mkDuration(match.Groups[1].Value, match.Groups[2].Value);
        }

        internal static void ParseDimension(AasToken[] tokens, AasToken eof, List<AstDim> dims, FSharpRef<int> pos, Unit unitVar0)
        {
            AasToken tok;
            int size;
            // Two-token lookahead tells a named dimension "rows : 4" from a bare size "4" without
            // consuming anything.
            if (string.Equals(PeekToken(tokens, eof, pos, null).Text3, "IDENT") &&
                string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, ":"))
            {
                tok = PeekToken(tokens, eof, pos, null);
                pos.contents = pos.contents + 1;
                string name = tok.Category;
                ExpectToken(tokens, eof, pos, ":");
                tok = PeekToken(tokens, eof, pos, null);
                pos.contents = pos.contents + 1;
                size = LanguagePrimitives.ParseInt32(tok.Category);
                // For "rows : 4" this appends AstDim(Some "rows", 4); the bare form below appends
                // AstDim with no name.
                dims.Add(new AstDim(FSharpOption<string>.Some(name), size));
                return;
            }
            tok = PeekToken(tokens, eof, pos, null);
            pos.contents = pos.contents + 1;
            size = LanguagePrimitives.ParseInt32(tok.Category);
            dims.Add(new AstDim(null, size));
        }

        internal static void ParseIndexArg(AasToken[] tokens, AasToken eof, List<AstIndexArg> idxs, FSharpRef<int> pos, Unit unitVar0)
        {
            AasToken tok = PeekToken(tokens, eof, pos, null);
            pos.contents = pos.contents + 1;
            // An integer may be followed by ".." for a range or "=>" for a shift; e.g. "2..5"
            // appends IdxRange(2, 5) and "2 => 1" appends IdxShift(2, 1), otherwise IdxConst(2).
            if (string.Equals(tok.Text3, "INT"))
            {
                int first = LanguagePrimitives.ParseInt32(tok.Category);
                if (IsTokenText(tokens, pos, ".."))
                {
                    ExpectToken(tokens, eof, pos, "..");
                    AasToken endTok = PeekToken(tokens, eof, pos, null);
                    pos.contents = pos.contents + 1;
                    idxs.Add(AstIndexArg.NewIdxRange(first, LanguagePrimitives.ParseInt32(endTok.Category)));
                    return;
                }
                if (IsTokenText(tokens, pos, "=>"))
                {
                    ExpectToken(tokens, eof, pos, "=>");
                    AasToken shiftTok = PeekToken(tokens, eof, pos, null);
                    pos.contents = pos.contents + 1;
                    idxs.Add(AstIndexArg.NewIdxShift(first, LanguagePrimitives.ParseInt32(shiftTok.Category)));
                    return;
                }
                idxs.Add(AstIndexArg.NewIdxConst(first));
                return;
            }
            // An identifier becomes a symbolic index; any other token kind is rejected below after
            // having been consumed.
            if (string.Equals(tok.Text3, "IDENT"))
            {
                idxs.Add(AstIndexArg.NewIdxSym(tok.Category));
                return;
            }
            throw new InvalidOperationException("Invalid index argument: " + tok.Category);
        }

        internal static string JoinTokenTexts(AasToken[] ts)
        {
            // Joins the Category text of each token with single spaces, so the original spacing is
            // not preserved.
            return string.Join(" ", Array.ConvertAll(ts, t => t.Category));
        }

        internal static Tuple<string, FSharpOption<string>> ReadUntilSemicolon(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
        {
            var collected = new List<AasToken>();
            // Depth counts open brackets of any of the three kinds, so a ";" inside brackets does
            // not end the statement; e.g. "f ( a ; b ) ;" yields "f ( a ; b )".
            int depth = 0;
            // The loop also stops at the end of the array, in which case the ExpectToken call
            // after it sees no semicolon.
            while (pos.contents < tokens.Length && (depth != 0 || !IsTokenText(tokens, pos, ";")))
            {
                AasToken tok = PeekToken(tokens, eof, pos, null);
                pos.contents = pos.contents + 1;
                if (string.Equals(tok.Category, "(") || string.Equals(tok.Category, "[") || string.Equals(tok.Category, "{"))
                {
                    depth = depth + 1;
                }
                else if (string.Equals(tok.Category, ")") || string.Equals(tok.Category, "]") || string.Equals(tok.Category, "}"))
                {
                    // Clamped at zero so a stray closing bracket cannot leave the depth negative
                    // and hide the terminating semicolon.
                    depth = Math.Max(0, depth - 1);
                }
                collected.Add(tok);
            }
            AasToken[] arr = collected.ToArray();
            ExpectToken(tokens, eof, pos, ";");
            // Always returns None for the trailing string; only ReadValueStatement splits off a
            // final string.
            return new Tuple<string, FSharpOption<string>>(JoinTokenTexts(arr), null);
        }

        /// <summary>
        /// Requires at least two tokens, which ReadValueStatement checks before calling.
        /// </summary>
        internal static Tuple<string, FSharpOption<string>> ExtractTrailingString(AasToken[] arr, Unit unitVar)
        {
            string beforeLast = arr[arr.Length - 2].Category;
            // A final string after ".", "=", "<>" or "(" is part of the expression and stays in
            // it; after anything else it is split off, e.g. x + 1 "note" gives ("x + 1", Some
            // "note"), while y = "a" stays whole.
            if (!string.Equals(beforeLast, ".") && !string.Equals(beforeLast, "=") &&
                !string.Equals(beforeLast, "<>") && !string.Equals(beforeLast, "("))
            {
                string trailing = JsonSerializer.Deserialize<string>(arr[arr.Length - 1].Category);
                AasToken[] head = new AasToken[arr.Length - 1];
                Array.Copy(arr, head, head.Length);
                return new Tuple<string, FSharpOption<string>>(JoinTokenTexts(head), FSharpOption<string>.Some(trailing));
            }
            return new Tuple<string, FSharpOption<string>>(JoinTokenTexts(arr), null);
        }

        internal static Tuple<string, FSharpOption<string>> ReadValueStatement(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
        {
            var collected = new List<AasToken>();
            int depth = 0;
            while (pos.contents < tokens.Length && (depth != 0 || !IsTokenText(tokens, pos, ";")))
            {
                AasToken tok = PeekToken(tokens, eof, pos, null);
                pos.contents = pos.contents + 1;
                if (string.Equals(tok.Category, "(") || string.Equals(tok.Category, "[") || string.Equals(tok.Category, "{"))
                {
                    depth = depth + 1;
                }
                else if (string.Equals(tok.Category, ")") || string.Equals(tok.Category, "]") || string.Equals(tok.Category, "}"))
                {
                    depth = Math.Max(0, depth - 1);
                }
                collected.Add(tok);
            }
            ExpectToken(tokens, eof, pos, ";");
            AasToken[] arr = collected.ToArray();
            // Only a statement of two or more tokens ending in a STR token is checked for a
            // trailing string.
            if (arr.Length >= 2 && string.Equals(arr[arr.Length - 1].Text3, "STR"))
            {
                return ExtractTrailingString(arr, null);
            }
            return new Tuple<string, FSharpOption<string>>(JoinTokenTexts(arr), null);
        }

        internal static Tuple<string, FSharpOption<string>, FSharpOption<string>> ParseReleaseSafeClauses(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
        {
            var collected = new List<AasToken>();
            int depth = 0;
            FSharpOption<string> release = null;
            FSharpOption<string> safe = null;
            // Scanning also halts at a top-level "release" or "safe" keyword, so the expression
            // text excludes those clauses.
            while (pos.contents < tokens.Length &&
                   (depth != 0 ||
                    !(IsTokenText(tokens, pos, ";") || IsTokenText(tokens, pos, "release") || IsTokenText(tokens, pos, "safe"))))
            {
                AasToken tok = PeekToken(tokens, eof, pos, null);
                pos.contents = pos.contents + 1;
                if (string.Equals(tok.Category, "(") || string.Equals(tok.Category, "[") || string.Equals(tok.Category, "{"))
                {
                    depth = depth + 1;
                }
                else if (string.Equals(tok.Category, ")") || string.Equals(tok.Category, "]") || string.Equals(tok.Category, "}"))
                {
                    depth = Math.Max(0, depth - 1);
                }
                collected.Add(tok);
            }
            // The release clause is read before the safe clause, and each keeps only ValueText
            // from ParseTypedValue, with no expected type given.
            if (IsTokenText(tokens, pos, "release"))
            {
                ExpectToken(tokens, eof, pos, "release");
                release = FSharpOption<string>.Some(ParseTypedValue(tokens, eof, pos, null).ValueText);
            }
            if (IsTokenText(tokens, pos, "safe"))
            {
                ExpectToken(tokens, eof, pos, "safe");
                safe = FSharpOption<string>.Some(ParseTypedValue(tokens, eof, pos, null).ValueText);
            }
            // The semicolon must follow the clauses directly; it is consumed here and is not part
            // of the returned text.
            ExpectToken(tokens, eof, pos, ";");
            return new Tuple<string, FSharpOption<string>, FSharpOption<string>>(
                string.Join(" ", collected.Select(t => t.Category)), release, safe);
        }

        internal static string FormatSegment(FSharpMap<string, int> workBindings, Segment s)
        {
            // A segment without indices renders as its bare name, with no brackets.
            if (s.Indices.IsEmpty)
            {
                return s.Name;
            }
            // Each index is resolved through the work bindings before joining, e.g. name "x" with
            // two indices gives "x[i, j]" after rvelteria.
            FSharpList<string> indices = ListModule.Map<string, string>(new WorkBindingResolver(workBindings), s.Indices);
            // Indices are separated by a comma and a space inside one pair of brackets.
            string joined = string.Join(", ", indices);
            return $"{s.Name}[{joined}]";
        }
    }
}
