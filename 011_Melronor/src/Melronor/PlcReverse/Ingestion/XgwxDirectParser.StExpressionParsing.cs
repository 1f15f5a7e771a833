/*
 * Turns pieces of ladder/FBD layout and Structured Text into CoilCondition values and a few plain
 * values the ingestion needs. ResolveFbCoilCondition picks the guard for a function-block box,
 * either from the pin argument to its left or from EvaluateCellCondition. For ST,
 * splitStStatements cuts source text into statements, and parseSimpleStExpr tokenizes one
 * expression with tokenizeStExpr. It then runs a recursive-descent chain (OR, then XOR, AND, NOT,
 * primary) that shares one FSharpRef position cursor and falls back to Raw text for anything it
 * cannot model. Other helpers turn IEC time literals into milliseconds, split top-level comma
 * arguments, normalize timer type names and map symbols to tag names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Ingestion;

public static partial class XgwxDirectParser
{
    /// <summary>Coil guard: 박스 바로 앞 FBD 핀(리터럴 제외)이 우선이며, 없으면 셀 조건으로 역추적.</summary>
    internal static FSharpOption<CoilCondition> ResolveFbCoilCondition(
        Dictionary<(int, int), string> pinArgs,
        Dictionary<(int, int), (int, int)> parent,
        Dictionary<(int, int), List<CoilCondition>> incomingByRoot,
        Dictionary<(int, int), FSharpOption<CoilCondition>> evaluatedByRoot,
        Fb67Box fb,
        int pRow)
    {
        // Reads the pin argument one column left of the box's first column, on the box's row.
        var triggerClk = TryGetPinArgument(pinArgs, fb.BoxColStart - 1, pRow);

        if (triggerClk is not null)
        {
            var clkS = triggerClk.Value;

            // A numeric or time literal cannot act as a guard variable, so it falls through to
            // cell tracing below.
            if (!isNumericOrTimeLiteral(clkS))
                return FSharpOption<CoilCondition>.Some(CoilCondition.NewVar(clkS));
        }

        // Reached when there is no pin argument or it was a literal; the guard is derived from the
        // parent and incoming maps at the box's start column.
        return EvaluateCellCondition(parent, incomingByRoot, evaluatedByRoot, fb.BoxColStart, pRow);
    }

    /// <summary>
    /// These properties forward to the shared pattern tables on every access; the group numbers
    /// used in tryParseIecTimeMs and splitStStatements depend on these patterns' group layout.
    /// </summary>
    internal static Regex s_iecTimeLitRx => Patterns.SyntaxTables.TimeLiteralPattern;

    internal static Regex s_stUnsupportedCtrlRx => Patterns.SyntaxTables.BlockKeywordPattern;

    internal static Regex s_stLeadingHeaderRx => Patterns.SyntaxTables.StatementPattern;

    internal static Regex s_stFbCallRx => Patterns.SyntaxTables.CallPattern;

    internal static Regex s_stIdentRx => Patterns.SyntaxTables.IdentifierPattern;

    /// <summary>Add one numeric group of an IEC time literal, scaled to milliseconds.</summary>
    internal static void AccumulateDuration(Match m, FSharpRef<double> totalMs, FSharpRef<bool> anyGroup, int idx, double scale)
    {
        // Groups that did not match or captured only whitespace add nothing and leave anyGroup
        // unchanged.
        if (m.Groups[idx].Success && !string.IsNullOrWhiteSpace(m.Groups[idx].Value))
        {
            // Invariant culture makes '.' the decimal separator on any machine locale; a group
            // that fails to parse is skipped without error.
            if (double.TryParse(m.Groups[idx].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
            {
                // Example: a seconds group of "1.5" with scale 1000 adds 1500 ms.
                totalMs.contents = totalMs.contents + v * scale;
                anyGroup.contents = true;
            }
        }
    }

    /// <summary>Parse an IEC time literal (days, hours, minutes, seconds, milliseconds) to whole milliseconds.</summary>
    internal static FSharpOption<int> tryParseIecTimeMs(string raw)
    {
        // Null or blank input gives None (a null FSharpOption is None).
        if (string.IsNullOrWhiteSpace(raw)) return null;
        // Underscores are removed first, so a digit-grouped value such as 1_000 parses as 1000.
        var s = raw.Trim().Replace("_", "");
        var m = s_iecTimeLitRx.Match(s);
        if (!m.Success) return null;

        var totalMs = new FSharpRef<double>(0.0);
        var anyGroup = new FSharpRef<bool>(false);
        // The scales mark groups 1 to 5 as days, hours, minutes, seconds and milliseconds; for
        // example, 1 minute and 30 seconds gives 60000 + 30000 = 90000.
        AccumulateDuration(m, totalMs, anyGroup, 1, 86400000.0);
        AccumulateDuration(m, totalMs, anyGroup, 2, 3600000.0);
        AccumulateDuration(m, totalMs, anyGroup, 3, 60000.0);
        AccumulateDuration(m, totalMs, anyGroup, 4, 1000.0);
        AccumulateDuration(m, totalMs, anyGroup, 5, 1.0);
        // A pattern match that yielded no numeric group is treated as not a time literal.
        if (!anyGroup.contents) return null;

        // Math.Round uses banker's rounding by default, so 2.5 ms becomes 2.
        var ms = (int)Math.Round(totalMs.contents);
        // A total that rounds to zero or below, for example 0.4 ms, gives None rather than Some 0.
        return ms > 0 ? FSharpOption<int>.Some(ms) : null;
    }

    // ---------------------------------------------------------------
    // Single-STCode expression → CoilCondition: tokenizer + recursive-descent parser
    // ---------------------------------------------------------------
    internal static StExprTok[] tokenizeStExpr(string expr)
    {
        var toks = new List<StExprTok>();
        var len = expr.Length;
        var i = 0;
        while (i < len)
        {
            var ch = expr[i];
            if (char.IsWhiteSpace(ch)) { i++; continue; }
            if (ch == '(') { toks.Add(StExprTok.StLParen); i++; continue; }
            if (ch == ')') { toks.Add(StExprTok.StRParen); i++; continue; }
            // A lone '&' is read as AND, the same as the keyword.
            if (ch == '&') { toks.Add(StExprTok.StAnd); i++; continue; }
            // Word characters are letters, digits, '_', '%' and any code point at or above U+AC00,
            // the start of the Hangul syllables block.
            if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '%' || ch >= '\uAC00')
            {
                var start = i; i++;
                while (i < len && (char.IsLetterOrDigit(expr[i]) || expr[i] == '_' || expr[i] == '.' || expr[i] == '%' || expr[i] >= '\uAC00')) i++;
                var w = expr[start..i];
                // Keywords match case-insensitively and only as whole words, so "and" becomes
                // StAnd while "ANDX" stays a word.
                if      (w.Equals("AND",  StringComparison.OrdinalIgnoreCase)) toks.Add(StExprTok.StAnd);
                else if (w.Equals("OR",   StringComparison.OrdinalIgnoreCase)) toks.Add(StExprTok.StOr);
                else if (w.Equals("XOR",  StringComparison.OrdinalIgnoreCase)) toks.Add(StExprTok.StXor);
                else if (w.Equals("NOT",  StringComparison.OrdinalIgnoreCase)) toks.Add(StExprTok.StNot);
                else if (w.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) toks.Add(StExprTok.StTrue);
                else if (w.Equals("FALSE",StringComparison.OrdinalIgnoreCase)) toks.Add(StExprTok.StFalse);
                else toks.Add(StExprTok.NewStWord(w));
            }
            else
            {
                // Any other run of characters, such as ">=" or ":=", becomes one StOther token
                // that ends at whitespace, a parenthesis or a word character.
                var start = i; i++;
                while (i < len && !char.IsWhiteSpace(expr[i])
                               && expr[i] != '(' && expr[i] != ')'
                               && !char.IsLetterOrDigit(expr[i])
                               && expr[i] != '_' && expr[i] != '%'
                               && expr[i] < '\uAC00') i++;
                toks.Add(StExprTok.NewStOther(expr[start..i]));
            }
        }
        return [.. toks];
    }

    internal static string TokenText(StExprTok tok)
    {
        // Rebuilds source text from a token so that raw runs can be stored as text; an unexpected
        // tag maps to "(".
        return tok.Tag switch
        {
            0 => "(", // StLParen
            1 => ")", // StRParen
            2 => "AND", // StAnd
            3 => "OR", // StOr
            4 => "XOR", // StXor
            5 => "NOT", // StNot
            6 => "TRUE", // StTrue
            7 => "FALSE", // StFalse
            8 => ((StExprTok.StWord)tok).item, // StWord
            9 => ((StExprTok.StOther)tok).item, // StOther
            _ => "("
        };
    }

    /// <summary>
    /// Entry of the precedence chain, with OR binding weakest; t is the whole trimmed expression,
    /// kept for Raw fallbacks, and pos is the shared cursor that every level advances.
    /// </summary>
    internal static CoilCondition ParseOrExpr(string t, StExprTok[] toks, Microsoft.FSharp.Core.FSharpRef<int> pos, Unit unitVar0)
    {
        var parts = new List<CoilCondition>();
        parts.Add(ParseXorExpr(t, toks, pos, null));
        while (pos.contents < toks.Length && toks[pos.contents].Equals(StExprTok.StOr, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) { pos.contents++; parts.Add(ParseXorExpr(t, toks, pos, null)); }
        // A single operand is returned as is, without wrapping or simplifying.
        if (parts.Count == 1) return parts[0];
        return CoilConditionModule.simplify(CoilCondition.NewOr(parts.ToArray()));
    }

    internal static CoilCondition ParseXorExpr(string t, StExprTok[] toks, Microsoft.FSharp.Core.FSharpRef<int> pos, Unit unitVar0)
    {
        var left = ParseAndExpr(t, toks, pos, null);
        while (pos.contents < toks.Length && toks[pos.contents].Equals(StExprTok.StXor, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
            pos.contents++;
            var right = ParseAndExpr(t, toks, pos, null);
            // XOR is rewritten as (a AND NOT b) OR (NOT a AND b) and folds to the left, so in "a
            // XOR b XOR c" the earlier result appears twice in the next step.
            left = CoilConditionModule.simplify(CoilCondition.NewOr(new[]
            {
                CoilCondition.NewAnd(new[]{ left, CoilCondition.NewNot(right) }),
                CoilCondition.NewAnd(new[]{ CoilCondition.NewNot(left), right })
            }));
        }
        return left;
    }

    internal static CoilCondition ParseAndExpr(string t, StExprTok[] toks, Microsoft.FSharp.Core.FSharpRef<int> pos, Unit unitVar0)
    {
        var parts = new List<CoilCondition>();
        parts.Add(ParseNotExpr(t, toks, pos, null));
        while (pos.contents < toks.Length && toks[pos.contents].Equals(StExprTok.StAnd, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) { pos.contents++; parts.Add(ParseNotExpr(t, toks, pos, null)); }
        if (parts.Count == 1) return parts[0];
        return CoilConditionModule.simplify(CoilCondition.NewAnd(parts.ToArray()));
    }

    internal static CoilCondition ParseNotExpr(string t, StExprTok[] toks, Microsoft.FSharp.Core.FSharpRef<int> pos, Unit unitVar0)
    {
        if (pos.contents < toks.Length && toks[pos.contents].Equals(StExprTok.StNot, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
            pos.contents++;
            var operand = ParseNotExpr(t, toks, pos, null);
            // Negating a plain variable flips it straight to NegVar and back, so "NOT NOT x"
            // yields Var x without a Not node.
            return operand switch
            {
                CoilCondition.Var v    => CoilCondition.NewNegVar(v._name),
                CoilCondition.NegVar nv => CoilCondition.NewVar(nv._name),
                _ => CoilConditionModule.simplify(CoilCondition.NewNot(operand))
            };
        }
        return ParsePrimaryExpr(t, toks, pos, null);
    }

    internal static CoilCondition ParsePrimaryExpr(string t, StExprTok[] toks, Microsoft.FSharp.Core.FSharpRef<int> pos, Unit unitVar0)
    {
        // Running out of tokens here, as in "A AND", makes the whole expression text the Raw
        // operand.
        if (pos.contents >= toks.Length) return CoilCondition.NewRaw(t);
        // StNot never reaches this point because ParseNotExpr consumes it; any other token,
        // including a stray ')' or AND, goes to the raw-run path.
        return toks[pos.contents].Tag switch
        {
            0 => parseGroup(),
            6 => parseTrue(),
            7 => parseFalse(),
            8 => parseWord(),
            _ => parseRawRun()
        };

        CoilCondition parseGroup()
        {
            pos.contents++;
            var inner = ParseOrExpr(t, toks, pos, null);
            // A missing closing parenthesis is tolerated: the group ends wherever the inner parse
            // stopped.
            if (pos.contents < toks.Length && toks[pos.contents].Equals(StExprTok.StRParen, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
            { pos.contents++; }
            return inner;
        }

        CoilCondition parseTrue()
        {
            pos.contents++;
            return CoilCondition.AlwaysTrue;
        }

        CoilCondition parseFalse()
        {
            pos.contents++;
            return CoilCondition.AlwaysFalse;
        }

        CoilCondition parseWord()
        {
            var w = ((StExprTok.StWord)toks[pos.contents]).item;
            // A word followed by an StOther token starts a comparison or assignment, so the run up
            // to the next top-level ')', AND, OR or XOR is kept as text; for example, "Cnt >= 10
            // AND B" gives Raw "Cnt >= 10" AND Var B.
            if (pos.contents + 1 < toks.Length && toks[pos.contents + 1].Tag == 9)
            {
                return CoilCondition.NewRaw(string.Join(" ", collectRawTokens()));
            }
            pos.contents++;
            // Only words matching the identifier pattern become variables; other words, such as
            // bare numbers, stay Raw.
            if (s_stIdentRx.IsMatch(w)) return CoilCondition.NewVar(w);
            return CoilCondition.NewRaw(w);
        }

        CoilCondition parseRawRun()
        {
            var parts = collectRawTokens();
            // An empty run means the current token is a stopper in primary position; one token is
            // consumed so the parse keeps moving, and the whole text becomes the Raw value.
            if (parts.Count == 0)
            {
                pos.contents++;
                return CoilCondition.NewRaw(t);
            }
            return CoilCondition.NewRaw(string.Join(" ", parts));
        }

        List<string> collectRawTokens()
        {
            var parts = new List<string>();
            var parenDepth = 0;
            var done = false;
            while (pos.contents < toks.Length && !done)
            {
                var tok = toks[pos.contents];
                // A top-level ')' ends the run without being consumed, so the enclosing group can
                // close on it.
                if (tok.Tag == 1 && parenDepth == 0) { done = true; continue; }
                if (tok.Tag == 2 && parenDepth == 0) { done = true; continue; }
                if (tok.Tag == 3 && parenDepth == 0) { done = true; continue; }
                if (tok.Tag == 4 && parenDepth == 0) { done = true; continue; }
                // Nested parentheses are copied into the text and tracked by depth, so AND or OR
                // inside them does not end the run.
                if (tok.Tag == 0) { parenDepth++; parts.Add("("); pos.contents++; continue; }
                if (tok.Tag == 1) { parenDepth--; parts.Add(")"); pos.contents++; continue; }
                // Pieces are later joined with single spaces, so original spacing is not kept:
                // "A>=5" comes back as "A >= 5".
                parts.Add(TokenText(tok)); pos.contents++;
            }
            return parts;
        }
    }

    internal static CoilCondition parseSimpleStExpr(string expr)
    {
        var t = expr.Trim();
        // Blank input yields Raw of the empty trimmed text; a bare TRUE or FALSE is settled before
        // tokenizing.
        if (string.IsNullOrWhiteSpace(t)) return CoilCondition.NewRaw(t);
        if (t.Equals("TRUE", StringComparison.OrdinalIgnoreCase))  return CoilCondition.AlwaysTrue;
        if (t.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return CoilCondition.AlwaysFalse;

        var toks = tokenizeStExpr(t);
        if (toks.Length == 0) return CoilCondition.NewRaw(t);

        var pos = new FSharpRef<int>(0);
        var result = ParseOrExpr(t, toks, pos, null);

        // If tokens remain unconsumed, the expression is too complex — preserve as raw text
        if (pos.contents < toks.Length) return CoilCondition.NewRaw(t);
        // Example: "A) B" parses A, stops at ')' with tokens left over, so the whole text is
        // returned as Raw.
        return result;
    }

    internal static bool condContainsRaw(CoilCondition c)
    {
        // The tags checked are Raw (9), Not (6), Or (5) and And (4); the search goes down through
        // Not, And and Or, and every other case counts as containing no Raw text.
        switch (c.Tag)
        {
            case 9: return true;
            case 6: return condContainsRaw(((CoilCondition.Not)c)._operand);
            case 5: case 4:
                var ops = c.Tag == 5 ? ((CoilCondition.Or)c)._operands : ((CoilCondition.And)c)._operands;
                // A null operand array raises ArgumentNullException instead of being read as
                // empty.
                if (ops is null)
                    throw new ArgumentNullException("array");
                var hasRaw = false;
                foreach (var op in ops) { if (condContainsRaw(op)) { hasRaw = true; break; } }
                return hasRaw;
            default: return false;
        }
    }

    /// <summary>
    /// Splits an argument list on commas that sit outside any (), [] or quoted text, so "IN := A,
    /// PT := F(1,2)" gives two pieces.
    /// </summary>
    internal static FSharpList<string> splitTopLevelCommaArgs(string text)
    {
        var parts = new List<string>();
        var cur = new StringBuilder();
        var depth = 0;
        var inStr = '\0';
        for (var i = 0; i < text.Length; i++)
        {
            var ch = text[i];
            // Inside quotes every character is copied as is until the same quote character appears
            // again.
            if (inStr != '\0')
            {
                cur.Append(ch);
                if (ch == inStr) inStr = '\0';
                continue;
            }
            if (ch is '\'' or '"') { inStr = ch; cur.Append(ch); continue; }
            if (ch == '(' || ch == '[') { depth++; cur.Append(ch); continue; }
            // An unmatched closer never drives depth below zero, so later commas still split.
            if (ch == ')' || ch == ']') { if (depth > 0) depth--; cur.Append(ch); continue; }
            if (ch == ',' && depth == 0)
            {
                var tok = cur.ToString().Trim();
                // Pieces that are empty after trimming are dropped, so "a,,b" yields ["a", "b"].
                if (!string.IsNullOrWhiteSpace(tok)) parts.Add(tok);
                cur.Clear();
                continue;
            }
            cur.Append(ch);
        }
        var last = cur.ToString().Trim();
        if (!string.IsNullOrWhiteSpace(last)) parts.Add(last);
        return SeqModule.ToList(parts);
    }

    /// <summary>Split ST code by top-level semicolons (respects string literals).</summary>
    internal static FSharpList<string> splitStStatements(string stText)
    {
        var raw = new List<string>();
        var cur = new StringBuilder();
        var inStr = '\0';
        for (var i = 0; i < stText.Length; i++)
        {
            var ch = stText[i];
            if (inStr != '\0') { cur.Append(ch); if (ch == inStr) inStr = '\0'; continue; }
            if (ch is '\'' or '"') { inStr = ch; cur.Append(ch); continue; }
            // First pass: semicolons outside quotes end a statement, and empty statements such as
            // ";;" are dropped.
            if (ch == ';') { var tok = cur.ToString().Trim(); if (!string.IsNullOrWhiteSpace(tok)) raw.Add(tok); cur.Clear(); continue; }
            cur.Append(ch);
        }
        var tail = cur.ToString().Trim();
        if (!string.IsNullOrWhiteSpace(tail)) raw.Add(tail);

        var stmts = new List<string>();
        foreach (var stmt in raw)
        {
            var cur2 = stmt.Trim();
            while (!string.IsNullOrWhiteSpace(cur2))
            {
                // Second pass: the statement pattern splits a leading part (group 1) from the rest
                // (group 2) again and again; each leading part becomes its own entry, until the
                // pattern fails or nothing is left.
                var m = s_stLeadingHeaderRx.Match(cur2);
                if (!m.Success) { stmts.Add(cur2); break; }
                stmts.Add(m.Groups[1].Value.Trim());
                cur2 = m.Groups[2].Success ? m.Groups[2].Value.Trim() : "";
            }
        }
        return SeqModule.ToList(stmts);
    }

    /// <summary>Normalize ST FB type names to the internal canonical forms.</summary>
    internal static string normalizeStTimerType(string raw)
    {
        // Blank input falls back to "TON".
        if (string.IsNullOrWhiteSpace(raw)) return "TON";
        var up = raw.Trim().ToUpperInvariant();
        if (string.Equals(up, "T_ON", StringComparison.Ordinal) || string.Equals(up, "TON", StringComparison.Ordinal)) return "TON";
        if (string.Equals(up, "T_OFF", StringComparison.Ordinal) || string.Equals(up, "TOF", StringComparison.Ordinal)) return "TOF";
        // TP, TONR and TMR come back upper-cased; any other name comes back trimmed but with its
        // casing unchanged, so "tp" gives "TP" while "ctu" stays "ctu".
        if (string.Equals(up, "TP", StringComparison.Ordinal)   || string.Equals(up, "TONR", StringComparison.Ordinal)
         || string.Equals(up, "TMR", StringComparison.Ordinal)) return up;
        return raw.Trim();
    }

    /// <summary>Resolve a symbol name to the tag's original symbol, falling back to the trimmed symbol itself.</summary>
    internal static string ResolveTagSymbol2(Dictionary<string, NormalizedTag> tagBySymbol, string s)
    {
        var sym = s.Trim();
        // The trimmed symbol is the lookup key, matched with the dictionary's own comparer; a tag
        // whose originalSymbol is blank counts as not found, and the trimmed input is returned.
        return tagBySymbol.TryGetValue(sym, out var nt) && !string.IsNullOrWhiteSpace(nt.originalSymbol)
            ? nt.originalSymbol
            : sym;
    }
}
