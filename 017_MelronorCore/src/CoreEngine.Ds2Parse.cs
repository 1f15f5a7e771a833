using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    // The DS2 compile job: tokenizer, the project/system/flow/work parse that drives the existing
    // declaration parsers (dgx, dhu, dhx, ParseApiDecl, ParseScopeBody, dgm, dgk ...), and the
    // entries parseDs2ToSdf / parseAndAnalyzeDs2. Written from the callers and the DS2 text that
    // the program writes (AasxPackageEngine.GenerateDs2Source, dsy, the E001 template).
    public static partial class CoreEngine
    {
        /// SPEC-00 §8.1: 1 MiB of UTF-8 per DS2 source.
        internal const int MaxDs2SourceUtf8Bytes = 1048576;

        /// Structural keywords that cannot stand as an unquoted name.
        internal static readonly FSharpSet<string> reservedNameKeywords = SetModule.OfArray(new[]
        {
            "ds2", "project", "system", "flow", "work", "api", "variable", "observe", "product", "active",
            "when", "while", "skip", "duration", "action", "sensing", "contact", "input", "output", "token",
        });

        /// The reserved names of a language version; 'origin' is reserved in ds2/v2 only.
        public static FSharpSet<string> ReservedKeywordsFor(string languageVersion)
        {
            return string.Equals(languageVersion, "ds2/v2") ? reservedNameKeywords.Add("origin") : reservedNameKeywords;
        }

        internal static bool isReservedKeyword(string languageVersion, string name)
        {
            return ReservedKeywordsFor(languageVersion).Contains(name);
        }

        /// A token that can stand as a name: a valid unquoted identifier or a string.
        internal static bool isKnownNameToken(Tok tok)
        {
            return (string.Equals(tok.duo, "IDENT") && GuardExpressions.isValidUnquotedIdent(tok.dup)) || string.Equals(tok.duo, "STR");
        }

        /// A ';' repair is not offered after a lexical error that swallowed source text, since the
        /// missing ';' is then an effect of that error.
        internal static readonly FSharpFunc<Diagnostic, bool> suppressesSemicolonRepair =
            FSharpFunc<Diagnostic, bool>.FromConverter(d => string.Equals(d.Path, "source") && d.Message.StartsWith("Unterminated", StringComparison.Ordinal));

        /// Matches an alternating 'Name . Name . Name' chain starting at first.
        internal sealed class AlternatingOperandPredicate : FSharpFunc<int, bool>
        {
            internal readonly List<Tok> accToks;
            internal readonly int first;

            internal AlternatingOperandPredicate(List<Tok> accToks, int first)
            {
                this.accToks = accToks;
                this.first = first;
            }

            public override bool Invoke(int index)
            {
                Tok t = accToks[index];
                return (index - first) % 2 == 0 ? string.Equals(t.Kind, "IDENT") || string.Equals(t.Kind, "STR") : string.Equals(t.Val, ".");
            }
        }

        internal static string recoveryHintFor(FSharpRef<string> sourceLanguageVersion, string code)
        {
            return expressionFixHint(sourceLanguageVersion.contents, code);
        }

        internal static Diagnostic problemToDiagnostic(FSharpRef<string> sourceLanguageVersion, string path, GuardExpressions.Problem problem)
        {
            return expressionDiagnosticFor(sourceLanguageVersion.contents, path, problem);
        }

        /// Keeps the diagnostic; without recovery every diagnostic so far is thrown together.
        internal static void reportSyntaxDiagnostic(bool recoverOnError, List<Diagnostic> syntaxDiags, Diagnostic diagnostic)
        {
            syntaxDiags.Add(diagnostic);
            if (!recoverOnError)
                throw new Ds2StaticValidationException(SeqModule.ToList(syntaxDiags));
        }

        internal static void addError(bool recoverOnError, List<Diagnostic> syntaxDiags, string path, string code, Tok tok, string message)
        {
            dib(recoverOnError, syntaxDiags, path, code, tok, message, defaultFixHintFor(code));
        }

        internal static void dib(bool recoverOnError, List<Diagnostic> syntaxDiags, string path, string code, Tok tok, string message, string hint)
        {
            syntaxDiags.Add(new Diagnostic(code, defaultSpecCodeFor(code), "error", path, tok.duq, tok.dur, tok.dus, tok.dut, message, hint));
            if (!recoverOnError)
                throw new Ds2SyntaxException(code, message);
        }

        /// Reports and yields no links, so a rejected unary chain drops out.
        internal static FSharpList<T> dfa<T>(bool recoverOnError, List<Diagnostic> syntaxDiags, string path, Tok tok, string code, string message, string hint)
        {
            dib(recoverOnError, syntaxDiags, path, code, tok, message, hint);
            return FSharpList<T>.Empty;
        }

        internal static void ddv(bool recoverOnError, List<Diagnostic> syntaxDiags, string path, Tok tok, string message)
        {
            addError(recoverOnError, syntaxDiags, path, "DS2-E013", tok, message);
        }

        /// Collects a syntax error without stopping, even in strict mode.
        internal static void dgr(List<Diagnostic> syntaxDiags, string path, Tok tok, string message, string hint)
        {
            syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", path, tok.duq, tok.dur, tok.dus, tok.dut, message, hint));
        }

        internal static void dfd(bool recoverOnError, List<Diagnostic> syntaxDiags, FSharpRef<string> sourceLanguageVersion, Tok tok, string path)
        {
            dib(recoverOnError, syntaxDiags, path, "DS2-E004", tok, "action latch does not accept a DurationLit; canonical EBNF requires 'action latch;'", recoveryHintFor(sourceLanguageVersion, "DS2-E004"));
        }

        // Token tests of the signal-line grammar (parseGuardedSignalLine); the tests themselves
        // stand in CoreEngine.TokenPredicates.cs.
        internal sealed class WorkCoordTokenPredicate : FSharpFunc<Tok, bool>
        {
            internal readonly bool allowWorkCoords;
            internal readonly FSharpSet<string> boundCoords;

            internal WorkCoordTokenPredicate(bool allowWorkCoords, FSharpSet<string> boundCoords)
            {
                this.allowWorkCoords = allowWorkCoords;
                this.boundCoords = boundCoords;
            }

            public override bool Invoke(Tok t) => IsBoundCoordinate(t, allowWorkCoords, boundCoords);
        }

        internal sealed class TypedScalarTokenPredicate : FSharpFunc<Tok, bool>
        {
            internal readonly FSharpSet<string> ioScalarTypes;

            internal TypedScalarTokenPredicate(FSharpSet<string> ioScalarTypes)
            {
                this.ioScalarTypes = ioScalarTypes;
            }

            public override bool Invoke(Tok t) => string.Equals(t.duo, "IDENT") && IsIoScalarType(t, ioScalarTypes);
        }

        internal sealed class IsReleaseKeywordAt : FSharpFunc<int, bool>
        {
            internal readonly Tok[] body;

            internal IsReleaseKeywordAt(Tok[] body)
            {
                this.body = body;
            }

            public override bool Invoke(int i) => IsReleaseMode(body, i);
        }

        internal sealed class IsSafeKeywordAt : FSharpFunc<int, bool>
        {
            internal readonly Tok[] body;

            internal IsSafeKeywordAt(Tok[] body)
            {
                this.body = body;
            }

            public override bool Invoke(int i) => IsSafeMode(body, i);
        }

        /// The optional DurationLit after an action or sensing policy.
        internal static class SignalNameTokenPredicate
        {
            internal static readonly FSharpFunc<Tok, bool> Instance = FSharpFunc<Tok, bool>.FromConverter(IsDuration);
        }

        internal static class AddressStringTokenPredicate
        {
            internal static readonly FSharpFunc<Tok, bool> Instance = FSharpFunc<Tok, bool>.FromConverter(IsString);
        }

        internal static class ValueTailTokenPredicate
        {
            internal static readonly FSharpFunc<Tok, bool> Instance = FSharpFunc<Tok, bool>.FromConverter(IsComparisonOperator);
        }

        internal static class SymbolicOutputTokenPredicate
        {
            internal static readonly FSharpFunc<Tok, bool> Instance = FSharpFunc<Tok, bool>.FromConverter(IsIdentOrString);
        }

        internal static class BarePortTokenPredicate
        {
            internal static readonly FSharpFunc<Tok, bool> Instance = FSharpFunc<Tok, bool>.FromConverter(IsContactKind);
        }

        /// A signed number or, inside an array Work, one of its bound coordinates.
        internal static bool matchCoordValue(bool allowWorkCoords, FSharpSet<string> boundCoords, Tok[] body, FSharpRef<int> index, Unit unitVar0)
        {
            if (matchOp(body, index, "+") || matchOp(body, index, "-"))
                return matchToken(body, index, FSharpFunc<Tok, bool>.FromConverter(IsUnsignedNumber));
            return matchToken(body, index, FSharpFunc<Tok, bool>.FromConverter(IsUnsignedNumber)) || matchWorkCoord(allowWorkCoords, boundCoords, body, index, null);
        }

        /// A name as DS2 writes it: bare when it is a valid unquoted identifier that is not
        /// reserved, else as a string literal.
        internal static string dsm(SdfDocument sdf, string name)
        {
            return GuardExpressions.isValidUnquotedIdent(name) && !isReservedName(sdf, name) ? name : encodeDs2StringLiteral(name);
        }

        /// A reference in a guard that must be written another way (DS2-E005), at the token.
        internal static FSharpOption<Diagnostic> dlo(ExpressionOrigin origin, GuardExpressions.Token token, string message, string hint)
        {
            return FSharpOption<Diagnostic>.Some(new Diagnostic("DS2-E005", defaultSpecCodeFor("DS2-E005"), "error", origin.Path, token.Line, token.Column, token.EndLine, token.EndColumn, message, hint));
        }

        /// Adds an analysis diagnostic placed at the source of 'needle' (the token after a
        /// declaration keyword first, then any token or text with that spelling); line 1, column 1
        /// without a source context. The same code, path and message are added once only, and
        /// msgIsDuplicate tells the caller whether this one was a repeat.
        internal static void addDiag(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string code, FSharpOption<string> specCodeOpt, string sev, string path, string needle, string message, string hint)
        {
            msgIsDuplicate.contents = diags.Exists(d => string.Equals(d.Code, code) && string.Equals(d.Path, path) && string.Equals(d.Message, message));
            if (msgIsDuplicate.contents)
                return;
            var span = Tuple.Create(1, 1, 1, 1);
            FSharpOption<SdfSourceContext> ctx = ctxOpt.contents;
            if (ctx != null && !string.IsNullOrEmpty(needle))
            {
                Tok[] toks = ctx.Value.Tokens;
                bool named(Tok t) => string.Equals(t.dup, needle) || (string.Equals(t.duo, "STR") && string.Equals(t.dup.Trim('"'), needle));
                int at = Array.FindIndex(toks, 1, Math.Max(0, toks.Length - 1), t => named(t) && declarationKeywords.Contains(toks[Array.IndexOf(toks, t) - 1].dup));
                if (at < 0)
                    at = Array.FindIndex(toks, t => named(t));
                if (at >= 0)
                    span = Tuple.Create(toks[at].duq, toks[at].dur, toks[at].dus, toks[at].dut);
                else
                {
                    string raw = ctx.Value.RawSource ?? "";
                    int offset = raw.IndexOf(needle, StringComparison.Ordinal);
                    if (offset >= 0)
                    {
                        int[] starts = computeLineStarts(raw);
                        Tuple<int, int> from = offsetToLineCol(starts, offset);
                        Tuple<int, int> to = offsetToLineCol(starts, offset + needle.Length);
                        span = Tuple.Create(from.Item1, from.Item2, to.Item1, to.Item2);
                    }
                }
            }
            diags.Add(new Diagnostic(code, specCodeOpt != null ? specCodeOpt.Value : defaultSpecCodeFor(code), sev, path, span.Item1, span.Item2, span.Item3, span.Item4, message, hint));
        }

        /// A DS2 string literal ("..." with JSON escapes) that reads back to the same text.
        internal static string encodeDs2StringLiteral(string text)
        {
            return JsonSerializer.Serialize(text, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        internal static string ddq(string source, CallSourceSpan span)
        {
            int start = Math.Clamp(span.StartOffset, 0, source.Length);
            return source.Substring(start, Math.Clamp(span.EndOffset, start, source.Length) - start);
        }

        internal static string normalizeExprText(List<string> parts)
        {
            return parts.Count == 0 ? "" : joinExprParts(parts.ToArray(), null);
        }

        internal static void dha(Tok[] toks, List<Tuple<Tuple<int, int>, Tuple<int, int, int, int>>> variableInitializerSpans, int systemIndex, int variableIndex, int first, int finish)
        {
            if (first >= 0 && first < finish && finish <= toks.Length)
                dgz(toks, variableInitializerSpans, systemIndex, variableIndex, first, finish, null);
        }

        internal static void dhm(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, string vName, int first, int finish)
        {
            if (first >= 0 && first < finish && finish <= toks.Length && string.Equals(toks[finish - 1].duo, "OP") && (string.Equals(toks[finish - 1].dup, ";") || string.Equals(toks[finish - 1].dup, "}")))
                dhl(syntaxDiags, toks, sysPath, vName, first, finish, null);
        }

        internal static void dht(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, FSharpRef<string> sourceLanguageVersion, string vName, int first, int finish)
        {
            if (first >= 0 && first < finish && finish <= toks.Length && string.Equals(toks[finish - 1].duo, "OP") && (string.Equals(toks[finish - 1].dup, ";") || string.Equals(toks[finish - 1].dup, "}")))
                dhs(syntaxDiags, toks, sysPath, vName, first, finish, sourceLanguageVersion, null);
        }

        /// A DurationLit (ms, s, m, h) in milliseconds, within 0..2,147,480,000ms (DS2-E017).
        internal static int parseNonNegativeDurationLit(bool recoverOnError, List<Diagnostic> syntaxDiags, FSharpRef<string> sourceLanguageVersion, Tok tok, string path)
        {
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(tok.dup, "^([0-9]+(?:\\.[0-9]+)?)(ms|s|m|h)$");
            FSharpOption<int> ms = m.Success ? StructuredIoSpec.durationMatchToMs(m, null) : null;
            if (!string.Equals(tok.duo, "DUR") || ms == null || ms.Value > 2147480000)
            {
                dib(recoverOnError, syntaxDiags, path, m.Success ? "DS2-E017" : "DS2-E001", tok,
                    $"Invalid DurationLit '{tok.dup}'; expected a non-negative duration such as 100ms, 2s, 1m or 1h within 0..2,147,480,000ms",
                    recoveryHintFor(sourceLanguageVersion, m.Success ? "DS2-E017" : "DS2-E001"));
                return 0;
            }
            return ms.Value;
        }

        /// Lexes DS2 source into IDENT, STR (quotes kept), INT, DUR and OP tokens; a decimal such
        /// as 3.25 arrives as an OP token. Comments ('//' and '/* */') and white space are
        /// skipped. Lines and columns are 1-based and the end column is exclusive. A lexical error
        /// is a DS2-E001 diagnostic; without recovery it is thrown.
        internal static Tok[] tokenizeInternal(string source, bool recoverOnError, List<Diagnostic> diags)
        {
            string[] ops = { "=|>", "<|>", "=>", "|>", ">|", "<|", "->", "==", "!=", "<=", ">=", "&&", "||", ".." };
            var result = new List<Tok>();
            int i = 0, line = 1, col = 1;
            void advance(int n)
            {
                for (int k = 0; k < n && i < source.Length; k++, i++)
                {
                    if (source[i] == '\n') { line++; col = 1; } else col++;
                }
            }
            void fail(int l, int c, int el, int ec, string message)
            {
                diags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", "source", l, c, el, ec, message, defaultFixHintFor("DS2-E001")));
                if (!recoverOnError)
                    throw new Ds2SyntaxException("DS2-E001", $"{message} at line {l}, col {c}");
            }
            bool identChar(char ch) => GuardExpressions.isIdentLetter(ch) || GuardExpressions.isIdentTail(ch);
            while (i < source.Length)
            {
                char ch = source[i];
                if (char.IsWhiteSpace(ch) || ch == '\uFEFF') { advance(1); continue; }
                if (ch == '/' && i + 1 < source.Length && source[i + 1] == '/')
                {
                    while (i < source.Length && source[i] != '\n') advance(1);
                    continue;
                }
                if (ch == '/' && i + 1 < source.Length && source[i + 1] == '*')
                {
                    int l0 = line, c0 = col;
                    int close = source.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (close < 0)
                    {
                        advance(source.Length - i);
                        fail(l0, c0, line, col, "Unterminated block comment");
                        break;
                    }
                    advance(close + 2 - i);
                    continue;
                }
                int sl = line, sc = col, start = i;
                if (ch == '"')
                {
                    int j = i + 1;
                    while (j < source.Length && source[j] != '"' && source[j] != '\n')
                        j += source[j] == '\\' && j + 1 < source.Length && source[j + 1] != '\n' ? 2 : 1;
                    if (j >= source.Length || source[j] != '"')
                    {
                        advance(j - i);
                        fail(sl, sc, line, col, "Unterminated string literal");
                        continue;
                    }
                    advance(j + 1 - i);
                    result.Add(new Tok("STR", source.Substring(start, i - start), sl, sc, line, col));
                    continue;
                }
                if (char.IsAsciiDigit(ch))
                {
                    int j = i;
                    while (j < source.Length && char.IsAsciiDigit(source[j])) j++;
                    bool isDecimal = j + 1 < source.Length && source[j] == '.' && char.IsAsciiDigit(source[j + 1]);
                    if (isDecimal)
                    {
                        j++;
                        while (j < source.Length && char.IsAsciiDigit(source[j])) j++;
                    }
                    int k = j;
                    while (k < source.Length && identChar(source[k])) k++;
                    string unit = source.Substring(j, k - j);
                    string kind = unit.Length == 0 ? (isDecimal ? "OP" : "INT") : (unit == "ms" || unit == "s" || unit == "m" || unit == "h" ? "DUR" : null);
                    advance(k - i);
                    if (kind == null && !isDecimal && char.IsLetter(unit[0]))
                    {
                        // A name that starts with a digit: one diagnostic with the rename it
                        // suggests, and the word read on as a name; after 'duration' the
                        // duration diagnostic is the one.
                        if (result.Count == 0 || result[result.Count - 1].dup != "duration")
                            reportUnrecognizedText(source, recoverOnError, diags, computeLineStarts(source), source, start, j);
                        result.Add(new Tok("IDENT", source.Substring(start, k - start), sl, sc, line, col));
                        continue;
                    }
                    if (kind == null)
                    {
                        fail(sl, sc, line, col, $"Invalid token '{source.Substring(start, k - start)}': identifiers must not start with a digit and a DurationLit ends in ms, s, m or h");
                        continue;
                    }
                    result.Add(new Tok(kind, source.Substring(start, k - start), sl, sc, line, col));
                    continue;
                }
                if (GuardExpressions.isIdentLetter(ch))
                {
                    int j = i + 1;
                    while (j < source.Length && identChar(source[j])) j++;
                    advance(j - i);
                    result.Add(new Tok("IDENT", source.Substring(start, j - start), sl, sc, line, col));
                    continue;
                }
                string op = ops.FirstOrDefault(o => string.CompareOrdinal(source, i, o, 0, o.Length) == 0);
                if (op == null && ";,.{}()[]=<>+-*/%:!|&@?".IndexOf(ch) >= 0)
                    op = ch.ToString();
                if (op != null)
                {
                    advance(op.Length);
                    result.Add(new Tok("OP", op, sl, sc, line, col));
                    continue;
                }
                advance(char.IsSurrogatePair(source, i) ? 2 : 1);
                fail(sl, sc, line, col, $"Unexpected character '{source.Substring(start, i - start)}'");
            }
            return result.ToArray();
        }

        /// Parses one guard expression (when, while, skip when, Call when/while) up to its ';',
        /// records where it came from and returns its formatted text.
        internal static string dgb(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<ExpressionOrigin> expressionOrigins, HashSet<Tuple<int, int>> invalidStExpressions, List<Tuple<int, FSharpOption<int>, int, FSharpOption<int>, string, string, FSharpList<string>, Tuple<Tok[]>>> guardArithmeticOrigins, Dictionary<Tuple<int, int>, List<Tuple<Diagnostic, string>>> deferredGuardOperators, List<Tuple<string, FSharpList<string>>> systemIndexNames, Tuple<int, FSharpOption<int>> scopeKey, int declOrder, string wPath, List<DimensionDecl> dims, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, FSharpRef<bool> hasGuardDurationSyntaxError, FSharpRef<bool> hasGuardParenRhsSyntaxError, string kind, FSharpOption<int> callOrdinal)
        {
            FSharpOption<Tok> keyword = pos.contents > 0 ? FSharpOption<Tok>.Some(toks[pos.contents - 1]) : null;
            Tuple<string, Tok[]> read = readStatementTokens(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos);
            Tok[] exprToks = read.Item2;
            if (exprToks.Any(t => string.Equals(t.duo, "DUR")))
                hasGuardDurationSyntaxError.contents = true;
            FSharpList<string> boundNames = ListModule.OfSeq(dims.Select(d => d.VarName));
            string scopePath = wPath.Contains('.') ? wPath.Substring(0, wPath.LastIndexOf('.')) : wPath;
            expressionOrigins.Add(new ExpressionOrigin(scopeKey.Item1, scopeKey.Item2, declOrder, callOrdinal, kind, wPath, scopePath, boundNames, null, null, keyword, exprToks));
            // A ds2/v2 guard that does not parse and holds C-style operators ('&&', '||', '!',
            // '%') is reported at each of them with its ST repair, in place of the bare DS2-E001.
            if (string.Equals(sourceLanguageVersion.contents, "ds2/v2") && exprToks.Length > 0 && GuardExpressions.parseTokens(false, Array.ConvertAll(exprToks, expressionToken)).IsError)
            {
                var accToks = new List<Tok>(exprToks);
                foreach (Tok t in exprToks.Where(t => string.Equals(t.duo, "OP") && tryOperatorReplacement(t.dup) != null && char.IsLetter(tryOperatorReplacement(t.dup).Value[0])))
                {
                    string st = tryOperatorReplacement(t.dup).Value;
                    Tuple<string, string> repair = repairForToken(sourceLines[t.duq - 1], t.dur, t.dup, st);
                    string message = $"'{t.dup}' is no ds2 v2 operator; write '{st.Trim()}'. {repairSentence(t.duq, repair.Item1, repair.Item2)}";
                    recordGuardOperatorDiagnostic(deferredGuardOperators, accToks, new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", wPath, t.duq, t.dur, t.dus, t.dut, message, recoveryHintFor(sourceLanguageVersion, "DS2-E001")), message);
                }
                if (deferredGuardOperators.TryGetValue(Tuple.Create(exprToks[0].duq, exprToks[0].dur), out List<Tuple<Diagnostic, string>> pending))
                {
                    invalidStExpressions.Add(Tuple.Create(exprToks[0].duq, exprToks[0].dur));
                    FlushPendingDiagnostics(recoverOnError, syntaxDiags, pending);
                    return read.Item1;
                }
            }
            return dgf(recoverOnError, syntaxDiags, invalidStExpressions, wPath, keyword, read.Item1, exprToks, sourceLanguageVersion, null);
        }

        /// Parses 'interlock (Expr) "reason";' after the keyword; None when no expression is left.
        internal static FSharpOption<InterlockDecl> dge(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<ExpressionOrigin> expressionOrigins, HashSet<Tuple<int, int>> invalidStExpressions, List<Tuple<string, FSharpList<string>>> systemIndexNames, Tuple<int, FSharpOption<int>> scopeKey, int declOrder, string wPath, List<DimensionDecl> dims, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, Tok keyword, FSharpOption<int> callOrdinal, int interlockIndex)
        {
            Tok[] all = readStatementTokens(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos).Item2;
            FSharpOption<string> reason = null;
            Tok[] exprToks = all;
            if (all.Length > 1 && string.Equals(all[all.Length - 1].duo, "STR"))
            {
                reason = FSharpOption<string>.Some(JsonSerializer.Deserialize<string>(all[all.Length - 1].dup));
                exprToks = all.Take(all.Length - 1).ToArray();
            }
            if (exprToks.Length == 0)
            {
                addError(recoverOnError, syntaxDiags, wPath, "DS2-E001", keyword, "'interlock' requires a BOOL expression: interlock (<BOOL Expr>) \"<block reason>\";");
                return null;
            }
            string path = $"{wPath}.interlock[{interlockIndex}]";
            string scopePath = wPath.Contains('.') ? wPath.Substring(0, wPath.LastIndexOf('.')) : wPath;
            expressionOrigins.Add(new ExpressionOrigin(scopeKey.Item1, scopeKey.Item2, declOrder, callOrdinal, "interlock", path, scopePath, ListModule.OfSeq(dims.Select(d => d.VarName)), null, null, FSharpOption<Tok>.Some(keyword), exprToks));
            string text = dgf(recoverOnError, syntaxDiags, invalidStExpressions, wPath, FSharpOption<Tok>.Some(keyword), normalizeExprTokens(sourceLanguageVersion, exprToks), exprToks, sourceLanguageVersion, null);
            return FSharpOption<InterlockDecl>.Some(new InterlockDecl(text, reason));
        }

        /// Reads the tokens of one statement up to the depth-0 ';' (which is consumed); returns
        /// the joined text and the tokens without the ';'.
        internal static Tuple<string, Tok[]> readStatementTokens(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos)
        {
            int start = pos.contents;
            string text = parseUntilSemicolonOrBrace(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, null);
            int end = pos.contents > start && string.Equals(toks[pos.contents - 1].dup, ";") ? pos.contents - 1 : pos.contents;
            return Tuple.Create(text, ArrayModule.GetSubArray(toks, start, Math.Max(0, end - start)));
        }

        /// True at the end of the tokens inside a block, with the parser's "Unexpected EOF inside
        /// block" diagnostic (as ParseScopeBody gives it), once for all the blocks left open.
        internal static bool eofInsideBlock(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, string path)
        {
            if (pos.contents < toks.Length)
                return false;
            if (!syntaxDiags.Exists(d => d.Message == "Unexpected EOF inside block"))
                reportSyntaxError(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, "DS2-E001", defaultSpecCodeFor("DS2-E001"), path, "Unexpected EOF inside block", "Add closing '}'.");
            return true;
        }

        /// Parses one work declaration after the 'work' keyword:
        /// 'work Name[i: N, ...] finished? ;' or a body '{ ... }' of work properties and Call
        /// statements ('Dev.api;', 'A.x > B.y;', 'Dev.api { when ...; }').
        internal static WorkDecl dgp(string source, bool recoverOnError, bool captureCalls, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<ExpressionOrigin> expressionOrigins, List<IoAddressOrigin> ioAddressOrigins, Dictionary<Tuple<IoAddressOwner, string>, int> ioAddressOrdinals, List<Tuple<Tuple<IoAddressOwner, int>, Tok[]>> outputExprOrigins, FSharpSet<string> ioScalarTypes, HashSet<Tuple<int, int>> invalidStExpressions, int[] originalStarts, List<CallNodeSource> capturedCallNodes, List<CallEdgeSource> capturedCallEdges, List<CallCaptureIssue> callCaptureIssues, List<Tuple<Tuple<string, FSharpOption<string>, string>, FSharpList<int>>> callProjectionOrigins, Dictionary<string, Tuple<string, string, FSharpOption<string>, string>> capturedOwnerIdentities, Dictionary<Tuple<int, FSharpOption<int>, int>, Tok> workBudgetOrigins, List<Tuple<bool, Tok[]>> rawNameProofSources, List<Tuple<int, FSharpOption<int>, int, FSharpOption<int>, string, string, FSharpList<string>, Tuple<Tok[]>>> guardArithmeticOrigins, Dictionary<Tuple<int, int>, List<Tuple<Diagnostic, string>>> deferredGuardOperators, List<Tuple<Tuple<Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, List<Tuple<string, FSharpList<string>>> systemIndexNames, FSharpSet<string> callGuardStartKeywords, FSharpRef<int> legacySkipWhenCount, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<bool> hasGuardDurationSyntaxError, FSharpRef<bool> hasGuardParenRhsSyntaxError, FSharpRef<Tuple<string, FSharpOption<string>>> referenceOwner, string projName, string sysName, FSharpOption<string> flowOpt, int systemIndex, FSharpOption<int> flowIndex, int declOrder)
        {
            Tok nameTok = OptionModule.DefaultValue(new Tok("EOF", ";", 1, 1, 1, 1), tryPeekToken(toks, pos, null));
            string name = parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
            string scopePath = flowOpt == null ? $"{projName}.{sysName}" : $"{projName}.{sysName}.{flowOpt.Value}";
            string wPath = $"{scopePath}.{name}";
            var scopeKey = Tuple.Create(systemIndex, flowIndex);
            workBudgetOrigins[Tuple.Create(systemIndex, flowIndex, declOrder)] = nameTok;

            var dims = new List<DimensionDecl>();
            if (tryExpectQuiet(toks, pos, "["))
            {
                do
                {
                    Tok binding = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    checkDimensionBinding(recoverOnError, syntaxDiags, sourceLanguageVersion, knownNameSources, wPath, binding);
                    tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ":");
                    Tok size = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    dims.Add(new DimensionDecl(binding.dup, parseDimensionSize(recoverOnError, syntaxDiags, wPath, size)));
                } while (tryExpectQuiet(toks, pos, ","));
                tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "]");
            }
            bool finished = tryExpectQuiet(toks, pos, "finished");

            int durationMs = 0;
            string durationRaw = "";
            ActionPolicy action = ActionPolicy.NewActionNormal(null);
            SensingPolicy sensing = SensingPolicy.NewSensingNormal(null);
            FSharpOption<string> whenExpr = null, skipWhenExpr = null, whileExpr = null, requiredCapability = null;
            var interlocks = new List<InterlockDecl>();
            var tokenOps = new List<TokenAssignOp>();
            var calls = new List<string>();
            var ioSpecs = new List<string>();
            var callSpecs = new List<string>();
            var callBindings = new List<CallBindingDecl>();
            var candidatePool = new List<string>();
            var callKeys = new List<FSharpList<Tuple<string, string>>>();
            var callRanges = new List<Tuple<int, int>>();
            var explicitCallDeclarations = new HashSet<int>();
            var references = new List<Tuple<string, int, int>>();
            var seen = new HashSet<string>();
            var boundCoords = new FSharpSet<string>(dims.Select(d => d.VarName));

            if (!tryExpectQuiet(toks, pos, ";"))
            {
                tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "{");
                while (!tryExpectQuiet(toks, pos, "}") && !eofInsideBlock(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, wPath))
                {
                    Tok head = toks[pos.contents];
                    string key = string.Equals(head.duo, "IDENT") ? head.dup : "";
                    bool dotNext = pos.contents + 1 < toks.Length && string.Equals(toks[pos.contents + 1].dup, ".");
                    bool isProperty = (callGuardStartKeywords.Contains(key) || key == "interlock" || key == "RequiredCapability" || key == "CandidatePool") && (key == "token" ? dotNext : !dotNext);
                    if (!isProperty)
                    {
                        // A Call statement: a '>' chain of call endpoints ending in ';'.
                        var texts = new List<string>();
                        FSharpList<string> predTargets = FSharpList<string>.Empty;
                        FSharpList<int> predIndices = FSharpList<int>.Empty;
                        bool lastHasBody;
                        int before = pos.contents, firstBinding = callBindings.Count;
                        while (true)
                        {
                            var node = dgm(source, recoverOnError, captureCalls, syntaxDiags, toks, sourceLines, expressionOrigins, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, invalidStExpressions, originalStarts, guardArithmeticOrigins, deferredGuardOperators, referenceOrigins, systemIndexNames, scopeKey, declOrder, wPath, dims, calls, callBindings, callKeys, callRanges, explicitCallDeclarations, references, sourceLanguageVersion, knownNameSources, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, referenceOwner, new FSharpRef<bool>(false), new FSharpRef<bool>(false), new FSharpRef<bool>(false), new FSharpRef<FSharpList<CallMemberSource>>(FSharpList<CallMemberSource>.Empty), predTargets, predIndices);
                            texts.Add(node.Item3);
                            lastHasBody = node.Item5;
                            if (!tryExpectQuiet(toks, pos, ">"))
                                break;
                            predTargets = node.Item2;
                            predIndices = node.Item1;
                        }
                        if (texts.Count == 1)
                            explicitCallDeclarations.UnionWith(Enumerable.Range(firstBinding, callBindings.Count - firstBinding));
                        if (lastHasBody && texts.Count == 1)
                            tryExpectQuiet(toks, pos, ";");
                        else
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
                        callSpecs.Add(string.Join(" > ", texts) + ";");
                        if (pos.contents == before)
                            dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                        continue;
                    }

                    Tok kw = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    if (key == "skip")
                        tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "when");
                    string slot = key == "skip" ? "skip when" : key;
                    if (slot != "input" && slot != "output" && slot != "interlock" && slot != "token")
                        dgh(syntaxDiags, name, wPath, sourceLanguageVersion, !seen.Add(slot), slot, kw);
                    switch (key)
                    {
                        case "when":
                            whenExpr = FSharpOption<string>.Some(dgb(recoverOnError, syntaxDiags, toks, sourceLines, expressionOrigins, invalidStExpressions, guardArithmeticOrigins, deferredGuardOperators, systemIndexNames, scopeKey, declOrder, wPath, dims, sourceLanguageVersion, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, "when", null));
                            break;
                        case "while":
                            whileExpr = FSharpOption<string>.Some(dgb(recoverOnError, syntaxDiags, toks, sourceLines, expressionOrigins, invalidStExpressions, guardArithmeticOrigins, deferredGuardOperators, systemIndexNames, scopeKey, declOrder, wPath, dims, sourceLanguageVersion, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, "while", null));
                            break;
                        case "skip":
                            skipWhenExpr = FSharpOption<string>.Some(dgb(recoverOnError, syntaxDiags, toks, sourceLines, expressionOrigins, invalidStExpressions, guardArithmeticOrigins, deferredGuardOperators, systemIndexNames, scopeKey, declOrder, wPath, dims, sourceLanguageVersion, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, "skip when", null));
                            break;
                        case "interlock":
                            FSharpOption<InterlockDecl> il = dge(recoverOnError, syntaxDiags, toks, sourceLines, expressionOrigins, invalidStExpressions, systemIndexNames, scopeKey, declOrder, wPath, dims, sourceLanguageVersion, pos, kw, null, interlocks.Count);
                            if (il != null)
                                interlocks.Add(il.Value);
                            break;
                        case "duration":
                            Tok dur = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                            durationMs = parseNonNegativeDurationLit(recoverOnError, syntaxDiags, sourceLanguageVersion, dur, wPath);
                            durationRaw = dur.dup;
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
                            break;
                        case "token":
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ".");
                            string field = parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
                            FSharpOption<Tok> eqTok = tryPeekToken(toks, pos, null);
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "=");
                            Tuple<string, Tok[]> rhs = readStatementTokens(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos);
                            expressionOrigins.Add(new ExpressionOrigin(systemIndex, flowIndex, declOrder, null, "token", $"{wPath}.token.{field}", scopePath, ListModule.OfSeq(dims.Select(d => d.VarName)), FSharpOption<string>.Some(field), null, eqTok, rhs.Item2));
                            tokenOps.Add(new TokenAssignOp(field, dgf(recoverOnError, syntaxDiags, invalidStExpressions, wPath, eqTok, rhs.Item1, rhs.Item2, sourceLanguageVersion, null)));
                            break;
                        case "RequiredCapability":
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "=");
                            requiredCapability = FSharpOption<string>.Some(readStatementTokens(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos).Item1);
                            break;
                        case "CandidatePool":
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "=");
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "[");
                            if (!tryExpectQuiet(toks, pos, "]"))
                            {
                                do
                                {
                                    candidatePool.Add(dew(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null));
                                } while (tryExpectQuiet(toks, pos, ","));
                                tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "]");
                            }
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
                            break;
                        default:
                        {
                            // action, sensing, contact, input and output carry a signal line.
                            Tok[] body = readStatementTokens(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos).Item2;
                            if (key == "action" || key == "sensing")
                            {
                                // Read as the Call guard block reads them (dgj).
                                var workAction = new FSharpRef<FSharpOption<ActionPolicy>>(null);
                                var workSensing = new FSharpRef<FSharpOption<SensingPolicy>>(null);
                                dgj(recoverOnError, syntaxDiags, sourceLines, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, scopeKey, declOrder, wPath, callBindings, new List<string>(), new HashSet<string>(), sourceLanguageVersion, workAction, workSensing, new FSharpRef<FSharpOption<string>>(null), kw, body);
                                if (workAction.contents != null)
                                    action = workAction.contents.Value;
                                if (workSensing.contents != null)
                                    sensing = workSensing.contents.Value;
                                break;
                            }
                            string text = $"{key} {normalizeExprTokens(sourceLanguageVersion, body)};";
                            if (key == "input" || key == "output")
                                recordIoSpec(recoverOnError, syntaxDiags, sourceLines, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, sourceLanguageVersion, IoAddressOwner.NewWorkIoAddress(systemIndex, flowIndex, declOrder), key, text, ArrayModule.Append(new[] { kw }, body));
                            if (!parseGuardedSignalLine(ioScalarTypes, sourceLanguageVersion, true, dims.Count > 0, boundCoords, kw, body).Item1)
                            {
                                FSharpOption<Diagnostic> inputDiag = key == "input" ? inputComparisonDiagnostic(sourceLines, ioScalarTypes, sourceLanguageVersion, wPath, $"work '{name}'", dims.Count > 0, boundCoords, body) : null;
                                if (inputDiag != null)
                                    reportSyntaxDiagnostic(recoverOnError, syntaxDiags, inputDiag.Value);
                                else
                                    addError(recoverOnError, syntaxDiags, wPath, "DS2-E001", kw, $"Invalid '{key}' statement in work '{name}'");
                                break;
                            }
                            ioSpecs.Add(text);
                            break;
                        }
                    }
                }
            }

            // Call order inside the work: one execution declaration per API (DS2-E017) and no
            // cycle in the '>' precedence of its calls (DS2-E018).
            if (callBindings.Count > 0)
            {
                CallBindingDecl[] occurrences = callBindings.ToArray();
                FSharpList<int>[] groups = Enumerable.Range(0, occurrences.Length).GroupBy(i => callKeys[i])
                    .Select(g => GroupIndices.Instance.Invoke(Tuple.Create(g.Key, ListModule.OfSeq(g)))).ToArray();
                int[] occurrenceNode = new int[occurrences.Length];
                for (int g = 0; g < groups.Length; g++)
                    new AssignOccurrenceNode(occurrenceNode).Invoke(g, groups[g]);
                foreach (FSharpList<int> group in groups)
                {
                    int[] declared = group.Where(new IsExplicitCallDeclaration(explicitCallDeclarations).Invoke).ToArray();
                    if (declared.Length > 1)
                        dgn(syntaxDiags, toks, wPath, callRanges, sourceLanguageVersion, "DS2-E017", defaultSpecCodeFor("DS2-E017"), declared[1],
                            $"Duplicate Call execution declaration of '{occurrences[declared[1]].TargetRef}' in work '{name}'");
                }
                Tuple<int, int>[] edges = occurrences.SelectMany((b, i) => new BindingEdges(occurrenceNode).Invoke(i, b)).ToArray();
                List<int>[] incoming = groups.Select(_ => new List<int>()).ToArray();
                int[] indegree = new int[groups.Length];
                foreach (Tuple<int, int> e in edges)
                {
                    incoming[e.Item2].Add(e.Item1);
                    indegree[e.Item2]++;
                }
                var ready = new Queue<int>(Enumerable.Range(0, groups.Length).Where(n => indegree[n] == 0));
                while (ready.Count > 0)
                {
                    int n = ready.Dequeue();
                    foreach (Tuple<int, int> e in edges.Where(e => e.Item1 == n))
                        if (--indegree[e.Item2] == 0)
                            ready.Enqueue(e.Item2);
                }
                if (Enumerable.Range(0, groups.Length).Any(new HasIncomingEdges(indegree).Invoke))
                    dgo(syntaxDiags, toks, name, wPath, callRanges, occurrences, groups, occurrenceNode, incoming, indegree, sourceLanguageVersion, null);
            }

            string qualified = flowOpt == null ? $"{sysName}.{name}" : $"{sysName}.{flowOpt.Value}.{name}";
            return new WorkDecl(computeUid("work", wPath), name, declOrder, ListModule.OfSeq(dims), finished, durationMs, durationRaw, action, sensing, whenExpr, skipWhenExpr, whileExpr,
                ListModule.OfSeq(interlocks), ListModule.OfSeq(tokenOps), ListModule.OfSeq(calls), ListModule.OfSeq(ioSpecs), ListModule.OfSeq(callSpecs), ListModule.OfSeq(callBindings),
                requiredCapability, ListModule.OfSeq(candidatePool), new Minted4IdBundle(qualified, "", "", "", "", "", ""));
        }

        /// Unrolls the array works of one scope: every coordinate of 'Name[i: N, ...]' is a work
        /// 'Name[1]'.. with its bindings put in (applyStBindings in ds2/v2, applyBindingsToWork in
        /// ds2/v1), and the links, mutexes and zone mutexes are expanded onto the instances
        /// (expandEndpoints, combineUnitLists, expandRef, expandZoneMutexes). A scope with no
        /// array work keeps its lists and no unrolled works. The instances come with their source
        /// work, coordinates and bindings.
        internal static Tuple<FSharpList<WorkDecl>, FSharpList<CausalLink>, FSharpList<MutexPair>, FSharpList<ZoneMutexDecl>, List<Tuple<WorkDecl, FSharpList<int>, FSharpMap<string, int>, WorkDecl>>> unrollScope(bool isV2, string scopePath, string qualifiedScope, FSharpList<WorkDecl> works, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes, FSharpList<ZoneMutexDecl> zones)
        {
            var instances = new List<Tuple<WorkDecl, FSharpList<int>, FSharpMap<string, int>, WorkDecl>>();
            foreach (WorkDecl w in works)
            {
                FSharpList<FSharpList<int>> ranges = ListModule.OfSeq(w.Dimensions.Select(d => ListModule.OfSeq(Enumerable.Range(1, Math.Max(0, d.Size)))));
                foreach (FSharpList<int> coords in w.Dimensions.IsEmpty ? FSharpList<FSharpList<int>>.Empty : expandCartesian(ranges))
                {
                    FSharpMap<string, int> bindings = MapModule.OfSeq(w.Dimensions.Zip(coords, (d, c) => Tuple.Create(d.VarName, c)));
                    WorkDecl b = isV2 ? applyStBindings(bindings, w) : applyBindingsToWork(bindings, w);
                    string name = $"{w.Name}[{string.Join(",", coords)}]";
                    instances.Add(Tuple.Create(w, coords, bindings, new WorkDecl(computeUid("work", $"{scopePath}.{name}"), name, b.DeclarationOrder, FSharpList<DimensionDecl>.Empty, b.InitialFinished, b.DurationMs, b.DurationRaw, b.Action, b.Sensing,
                        b.WhenExpr, b.SkipWhenExpr, b.WhileExpr, b.Interlocks, b.TokenOps, b.Calls, b.IoSpecs, b.CallSpecs, b.CallBindings, b.RequiredCapability, b.CandidatePool, new Minted4IdBundle($"{qualifiedScope}.{name}", "", "", "", "", "", ""))));
                }
                if (w.Dimensions.IsEmpty)
                    instances.Add(Tuple.Create(w, FSharpList<int>.Empty, MapModule.Empty<string, int>(), w));
            }
            if (works.All(w => w.Dimensions.IsEmpty))
                return Tuple.Create(FSharpList<WorkDecl>.Empty, links, mutexes, zones, instances);
            Endpoint endpointOf(Endpoint declared, FSharpList<EndpointItem> items) =>
                declared.IsExitEndpoint ? declared : declared is Endpoint.SingleEndpoint && items.Length == 1 ? Endpoint.NewSingleEndpoint(items.Head) : Endpoint.NewGroupEndpoint(items);
            var expandedLinks = new List<CausalLink>();
            foreach (CausalLink link in links)
            {
                foreach (Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>> src in combineUnitLists(MapModule.Empty<string, int>(), expandEndpoints(works, link.Source.Items).Item1))
                {
                    if (link.Target.Items.IsEmpty)
                    {
                        expandedLinks.Add(new CausalLink(link.Op, endpointOf(link.Source, src.Item1), link.Target));
                        continue;
                    }
                    foreach (Tuple<FSharpList<EndpointItem>, FSharpMap<string, int>> tgt in combineUnitLists(src.Item2, expandEndpoints(works, link.Target.Items).Item1))
                        expandedLinks.Add(new CausalLink(link.Op, endpointOf(link.Source, src.Item1), endpointOf(link.Target, tgt.Item1)));
                }
            }
            IEnumerable<MutexPair> expandedMutexes = mutexes.SelectMany(m => expandRef(works, m.Left).SelectMany(l => expandRef(works, m.Right).Where(r => l != r).Select(r => new MutexPair(l, r))));
            return Tuple.Create(ListModule.OfSeq(instances.Select(i => i.Item4)), ListModule.OfSeq(expandedLinks), ListModule.OfSeq(expandedMutexes), expandZoneMutexes(works, zones), instances);
        }

        /// Parses DS2 source ('ds2 v2; project P { active S; product ...; system S { ... } }')
        /// into an SdfDocument and its syntax diagnostics, and keeps the source context of the
        /// document in sdfContextTable. With recoverOnError every syntax error is collected;
        /// without it the first one is thrown (Ds2SyntaxException / Ds2StaticValidationException).
        internal static Tuple<SdfDocument, FSharpList<Diagnostic>> parseDs2ToSdfInternal(string source, bool recoverOnError, bool captureCalls)
        {
            enforceSourceSizeBudget(source);
            source = source ?? "";
            string[] sourceLines = source.Replace("\r\n", "\n").Split('\n');
            int[] originalStarts = computeLineStarts(source);
            var syntaxDiags = new List<Diagnostic>();
            Tok[] toks = tokenizeInternal(source, recoverOnError, syntaxDiags);
            var pos = new FSharpRef<int>(0);
            var slv = new FSharpRef<string>("ds2/v1");
            var knownNameSources = new FSharpRef<bool>(true);
            var legacySkipWhenCount = new FSharpRef<int>(0);
            var hasGuardDurationSyntaxError = new FSharpRef<bool>(false);
            var hasGuardParenRhsSyntaxError = new FSharpRef<bool>(false);
            var referenceOwner = new FSharpRef<Tuple<string, FSharpOption<string>>>(Tuple.Create("", (FSharpOption<string>)null));
            var expressionOrigins = new List<ExpressionOrigin>();
            var ioAddressOrigins = new List<IoAddressOrigin>();
            var ioAddressOrdinals = new Dictionary<Tuple<IoAddressOwner, string>, int>();
            var outputExprOrigins = new List<Tuple<Tuple<IoAddressOwner, int>, Tok[]>>();
            var ioScalarTypes = SetModule.OfArray(new[] { "bool", "int32", "float32", "string" });
            var invalidStExpressions = new HashSet<Tuple<int, int>>();
            var capturedCallNodes = new List<CallNodeSource>();
            var capturedCallEdges = new List<CallEdgeSource>();
            var callCaptureIssues = new List<CallCaptureIssue>();
            var callProjectionOrigins = new List<Tuple<Tuple<string, FSharpOption<string>, string>, FSharpList<int>>>();
            var capturedOwnerIdentities = new Dictionary<string, Tuple<string, string, FSharpOption<string>, string>>();
            var workBudgetOrigins = new Dictionary<Tuple<int, FSharpOption<int>, int>, Tok>();
            var systemBudgetOrigins = new Dictionary<int, Tok>();
            var flowBudgetOrigins = new Dictionary<Tuple<int, int>, Tok>();
            var apiBudgetOrigins = new Dictionary<Tuple<int, int>, Tok>();
            var pendingUnaryScopes = new Dictionary<Tuple<int, FSharpOption<int>>, Tuple<string, FSharpList<Tuple<int, int, Endpoint, int>>>>();
            var standaloneReferences = new List<StandaloneReference>();
            var rawNameProofSources = new List<Tuple<bool, Tok[]>>();
            var guardArithmeticOrigins = new List<Tuple<int, FSharpOption<int>, int, FSharpOption<int>, string, string, FSharpList<string>, Tuple<Tok[]>>>();
            var deferredGuardOperators = new Dictionary<Tuple<int, int>, List<Tuple<Diagnostic, string>>>();
            var referenceOrigins = new List<Tuple<Tuple<Tuple<string, FSharpOption<string>>, string>, string>>();
            var endpointOrigins = new Dictionary<EndpointItem, string>();
            var systemIndexNames = new List<Tuple<string, FSharpList<string>>>();
            var apiDeclarationOrigins = new List<ApiDeclarationOrigin>();
            var observeTypeOrigins = new List<Tuple<int, int, bool, Tok[]>>();
            var productInitializerSpans = new List<Tuple<Tuple<int, int>, Tuple<int, int, int, int>>>();
            var variableInitializerSpans = new List<Tuple<Tuple<int, int>, Tuple<int, int, int, int>>>();
            var activeSystemsDeclSpans = new List<Tuple<Tok, FSharpList<Tuple<string, Tok>>>>();
            var systemHeaderSpans = new List<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>>();
            var declaredLinks = new List<Tuple<Tuple<string, FSharpOption<string>>, FSharpList<CausalLink>>>();
            var declaredMutexes = new List<Tuple<Tuple<string, FSharpOption<string>>, FSharpList<MutexPair>>>();
            var declaredZoneMutexes = new List<Tuple<Tuple<string, FSharpOption<string>>, FSharpList<ZoneMutexDecl>>>();
            var callGuardStartKeywords = SetModule.OfArray(new[] { "duration", "action", "sensing", "when", "while", "skip", "token", "input", "output", "contact" });
            FSharpOption<Tok> projectOpenBraceToken = null;

            void expect(string v) => tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, slv, pos, v);
            string peekText() => pos.contents < toks.Length ? toks[pos.contents].dup : null;
            Tok next() => readToken(recoverOnError, syntaxDiags, toks, slv, pos, null);
            string parseNameHere() => parseName(recoverOnError, syntaxDiags, toks, slv, knownNameSources, pos, null);
            void unexpected(string path, string where)
            {
                FSharpOption<Tok> t = tryPeekToken(toks, pos, null);
                reportSyntaxError(recoverOnError, syntaxDiags, toks, slv, pos, "DS2-E001", defaultSpecCodeFor("DS2-E001"), path,
                    $"Unexpected '{(t == null ? "EOF" : t.Value.dup)}' in {where}", recoveryHintFor(slv, "DS2-E001"));
                int before = pos.contents;
                dev(recoverOnError, syntaxDiags, toks, slv, pos, null);
                if (pos.contents == before && pos.contents < toks.Length)
                    pos.contents++;
            }

            // Works, relations, mutexes and zone mutexes of one scope, read by ParseScopeBody over
            // the tokens up to 'end' (a prefix of toks keeps every token index valid).
            Tuple<FSharpList<WorkDecl>, FSharpList<CausalLink>, FSharpList<MutexPair>, FSharpList<ZoneMutexDecl>> scopeBody(Tok[] view, string projName, string sysName, FSharpOption<string> flowOpt, Tuple<int, FSharpOption<int>> scopeKey)
            {
                var body = ParseScopeBody(source, recoverOnError, captureCalls, syntaxDiags, view, sourceLines, expressionOrigins, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, invalidStExpressions, originalStarts, capturedCallNodes, capturedCallEdges, callCaptureIssues, callProjectionOrigins, capturedOwnerIdentities, workBudgetOrigins, pendingUnaryScopes, standaloneReferences, rawNameProofSources, guardArithmeticOrigins, deferredGuardOperators, referenceOrigins, endpointOrigins, systemIndexNames, callGuardStartKeywords, legacySkipWhenCount, slv, knownNameSources, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, referenceOwner, projName, sysName, flowOpt, scopeKey);
                FSharpList<CausalLink> links = expandPendingUnaryScopes(recoverOnError, syntaxDiags, view, pendingUnaryScopes, slv, scopeKey, body.Item1, body.Item2);
                return Tuple.Create(body.Item1, links, body.Item3, body.Item4);
            }

            // The end of the run of scope statements starting at pos: the next depth-0 declaration
            // keyword or the '}' closing the system.
            int scopeEnd()
            {
                int depth = 0;
                for (int k = pos.contents; k < toks.Length; k++)
                {
                    string v = string.Equals(toks[k].duo, "STR") ? null : toks[k].dup;
                    if (v == "{" || v == "(" || v == "[") depth++;
                    else if (v == "}" || v == ")" || v == "]") { if (depth == 0) return k; depth--; }
                    else if (depth == 0 && k > pos.contents && (toks[k - 1].dup == ";" || toks[k - 1].dup == "}")
                             && (v == "variable" || v == "observe" || v == "api" || v == "flow" || (v == "origin" && k + 1 < toks.Length && toks[k + 1].dup == "flow")))
                        return k;
                }
                return toks.Length;
            }

            // Header: 'ds2 v1;' or 'ds2 v2;'.
            if (peekText() == "ds2")
            {
                next();
                Tok ver = next();
                if (ver.dup == "v2" || ver.dup == "v1")
                    slv.contents = "ds2/" + ver.dup;
                else
                    addError(recoverOnError, syntaxDiags, "source", "DS2-E001", ver, $"Unsupported DS2 language version '{ver.dup}'; expected 'ds2 v1;' or 'ds2 v2;'");
                expect(";");
            }

            expect("project");
            string pName = parseNameHere();
            projectOpenBraceToken = tryPeekToken(toks, pos, null);
            expect("{");
            var activeSystems = new List<string>();
            var products = new List<ProductDecl>();
            var systemParts = new List<Tuple<string, FSharpOption<Tok>, FSharpOption<Tok>, Tok, Func<SystemKind, SystemDecl>>>();

            while (!tryExpectQuiet(toks, pos, "}") && !eofInsideBlock(recoverOnError, syntaxDiags, toks, slv, pos, pName))
            {
                string head = peekText();
                if (head == "active" && pos.contents + 2 < toks.Length && toks[pos.contents + 2].dup != "{" && toks[pos.contents + 1].dup != "system")
                {
                    Tok activeTok = next();
                    var names = new List<Tuple<string, Tok>>();
                    do
                    {
                        Tok nameTok = toks[Math.Min(pos.contents, toks.Length - 1)];
                        string n = parseNameHere();
                        activeSystems.Add(n);
                        names.Add(Tuple.Create(n, nameTok));
                    } while (tryExpectQuiet(toks, pos, ","));
                    expect(";");
                    activeSystemsDeclSpans.Add(Tuple.Create(activeTok, ListModule.OfSeq(names)));
                    continue;
                }
                if (head == "product")
                {
                    next();
                    products.Add(dgx(recoverOnError, syntaxDiags, toks, sourceLines, productInitializerSpans, slv, knownNameSources, pos, pName, products.Count));
                    continue;
                }
                if (head == "system" || ((head == "passive" || head == "active") && pos.contents + 1 < toks.Length && toks[pos.contents + 1].dup == "system"))
                {
                    FSharpOption<Tok> modBefore = head == "system" ? null : FSharpOption<Tok>.Some(next());
                    Tok sysTok = next();
                    if (modBefore == null && (peekText() == "passive" || peekText() == "active") && pos.contents + 1 < toks.Length && toks[pos.contents + 1].duo != "OP")
                        modBefore = FSharpOption<Tok>.Some(next());
                    int sysIdx = systemParts.Count;
                    systemBudgetOrigins[sysIdx] = toks[Math.Min(pos.contents, toks.Length - 1)];
                    string sysName = parseNameHere();
                    string sysPath = $"{pName}.{sysName}";
                    var sysDims = new List<int>();
                    if (tryExpectQuiet(toks, pos, "["))
                    {
                        do { sysDims.Add(parseDimensionSize(recoverOnError, syntaxDiags, sysPath, next())); } while (tryExpectQuiet(toks, pos, ","));
                        expect("]");
                    }
                    FSharpOption<Tok> modAfter = peekText() == "active" || peekText() == "passive" ? FSharpOption<Tok>.Some(next()) : null;
                    systemIndexNames.Add(Tuple.Create(sysName, FSharpList<string>.Empty));
                    expect("{");
                    var variables = new List<VariableDecl>();
                    var observes = new List<ObserveDecl>();
                    var apis = new List<ApiDecl>();
                    var flows = new List<FlowDecl>();
                    var works = new List<WorkDecl>();
                    var links = new List<CausalLink>();
                    var mutexes = new List<MutexPair>();
                    var zones = new List<ZoneMutexDecl>();
                    var sysScope = Tuple.Create(sysIdx, (FSharpOption<int>)null);
                    while (!tryExpectQuiet(toks, pos, "}") && !eofInsideBlock(recoverOnError, syntaxDiags, toks, slv, pos, sysPath))
                    {
                        string kw = peekText();
                        referenceOwner.contents = Tuple.Create(sysName, (FSharpOption<string>)null);
                        if (kw == "variable")
                        {
                            next();
                            variables.Add(dhu(recoverOnError, syntaxDiags, toks, sourceLines, ioAddressOrigins, variableInitializerSpans, slv, knownNameSources, pos, sysPath, sysIdx, variables.Count));
                        }
                        else if (kw == "observe")
                        {
                            next();
                            observes.Add(dhx(recoverOnError, syntaxDiags, toks, sourceLines, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, observeTypeOrigins, slv, knownNameSources, pos, sysPath, sysIdx, observes.Count));
                        }
                        else if (kw == "api")
                        {
                            next();
                            apiBudgetOrigins[Tuple.Create(sysIdx, apis.Count)] = toks[Math.Min(pos.contents, toks.Length - 1)];
                            apis.Add(ParseApiDecl(recoverOnError, syntaxDiags, toks, sourceLines, rawNameProofSources, referenceOrigins, apiDeclarationOrigins, slv, knownNameSources, pos, referenceOwner, sysPath));
                        }
                        else if (kw == "flow" || (kw == "origin" && pos.contents + 1 < toks.Length && toks[pos.contents + 1].dup == "flow"))
                        {
                            bool isOrigin = kw == "origin";
                            if (isOrigin) next();
                            next();
                            int flowIdx = flows.Count;
                            flowBudgetOrigins[Tuple.Create(sysIdx, flowIdx)] = toks[Math.Min(pos.contents, toks.Length - 1)];
                            string flowName = parseNameHere();
                            expect("{");
                            var flowOpt = FSharpOption<string>.Some(flowName);
                            var body = scopeBody(toks, pName, sysName, flowOpt, Tuple.Create(sysIdx, FSharpOption<int>.Some(flowIdx)));
                            var scope = Tuple.Create(sysName, flowOpt);
                            declaredLinks.Add(Tuple.Create(scope, body.Item2));
                            declaredMutexes.Add(Tuple.Create(scope, body.Item3));
                            declaredZoneMutexes.Add(Tuple.Create(scope, body.Item4));
                            flows.Add(new FlowDecl(computeUid("flow", $"{sysPath}.{flowName}"), flowName, isOrigin, body.Item1, FSharpList<WorkDecl>.Empty, body.Item2, body.Item3, body.Item4));
                        }
                        else
                        {
                            int end = scopeEnd();
                            Tok[] view = end >= toks.Length ? toks : ArrayModule.GetSubArray(toks, 0, end);
                            int before = pos.contents;
                            var body = scopeBody(view, pName, sysName, null, sysScope);
                            if (pos.contents == before)
                                pos.contents++;
                            works.AddRange(body.Item1);
                            links.AddRange(body.Item2);
                            mutexes.AddRange(body.Item3);
                            zones.AddRange(body.Item4);
                        }
                    }
                    var sysKey = Tuple.Create(sysName, (FSharpOption<string>)null);
                    declaredLinks.Add(Tuple.Create(sysKey, ListModule.OfSeq(links)));
                    declaredMutexes.Add(Tuple.Create(sysKey, ListModule.OfSeq(mutexes)));
                    declaredZoneMutexes.Add(Tuple.Create(sysKey, ListModule.OfSeq(zones)));
                    string uid = computeUid("system", sysPath);
                    systemParts.Add(Tuple.Create<string, FSharpOption<Tok>, FSharpOption<Tok>, Tok, Func<SystemKind, SystemDecl>>(sysName, modBefore, modAfter, sysTok, kind =>
                        new SystemDecl(uid, sysName, kind, ListModule.OfSeq(sysDims), ListModule.OfSeq(variables), ListModule.OfSeq(observes), ListModule.OfSeq(apis), ListModule.OfSeq(works), FSharpList<WorkDecl>.Empty, ListModule.OfSeq(flows), ListModule.OfSeq(links), ListModule.OfSeq(mutexes), ListModule.OfSeq(zones))));
                    continue;
                }
                unexpected(pName, $"project '{pName}'; expected 'active', 'product' or 'system'");
            }
            if (pos.contents < toks.Length)
                unexpected("source", "source after the project block");

            // ds2/v2 names the controller systems in 'active ...;'; ds2/v1 marks them in the header.
            bool isV2 = string.Equals(slv.contents, "ds2/v2");
            var systems = new List<SystemDecl>();
            foreach (var part in systemParts)
            {
                string modifier = part.Item2 != null ? part.Item2.Value.dup : part.Item3 != null ? part.Item3.Value.dup : null;
                SystemKind kind = (isV2 ? activeSystems.Contains(part.Item1) : modifier == "active") ? SystemKind.ActiveSystem : SystemKind.PassiveSystem;
                systemHeaderSpans.Add(Tuple.Create(part.Item1, kind, part.Item2, part.Item3, part.Item4));
                systems.Add(part.Item5(kind));
            }
            var project = new ProjectDecl(computeUid("project", pName), pName, ListModule.OfSeq(activeSystems), ListModule.OfSeq(products), ListModule.OfSeq(systems));
            // Each observe resolves its target and takes its type (DS2-E005, DS2-E020).
            var observeOrigins = MapModule.OfSeq(observeTypeOrigins.Select(o => Tuple.Create(Tuple.Create(o.Item1, o.Item2), Tuple.Create(o.Item3, o.Item4))));
            project = new ProjectDecl(project.Uid, pName, project.ActiveSystems, project.Products, ListModule.MapIndexed(new ResolveSystemObservesClosure(recoverOnError, syntaxDiags, systemIndexNames, pName, new FSharpRef<FSharpList<SystemDecl>>(project.Systems), new SdfDocument(slv.contents, "1.1", slv.contents, project, FSharpList<Minted4IdBundle>.Empty), observeOrigins), project.Systems));
            var doc = new SdfDocument(slv.contents, "1.1", slv.contents, project, FSharpList<Minted4IdBundle>.Empty);
            validateExpressionOrigins(recoverOnError, syntaxDiags, sourceLines, expressionOrigins, systemHeaderSpans, doc, slv, null);

            // SPEC-00 §8.1: at most 1000 expanded works (DS2-E013 at the first one past it).
            FSharpOption<WorkBudgetFailure> budgetFailure = tryFindExpandedWorkBudgetFailure(doc);
            if (budgetFailure != null)
                raiseWorkBudgetFailure(syntaxDiags, workBudgetOrigins, systemBudgetOrigins, flowBudgetOrigins, apiBudgetOrigins, budgetFailure, null);

            // The array works of every scope unrolled into its UnrolledWorks, links, mutexes and
            // zones; an arrayed system 'S[2]' once per instance, its works named 'S[1].W'.. and its
            // relations qualified onto them (systemInstancePrefix, qualifyEndpoint, qualifyWorkName).
            var workInstances = new List<WorkInstanceOrigin>();
            Tuple<FSharpList<WorkDecl>, FSharpList<CausalLink>, FSharpList<MutexPair>, FSharpList<ZoneMutexDecl>> unrollInstances(SystemDecl s, FSharpOption<string> flowName, FSharpList<WorkDecl> works, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes, FSharpList<ZoneMutexDecl> zones)
            {
                string suffix = flowName == null ? "" : "." + flowName.Value;
                var instWorks = new List<WorkDecl>();
                var instLinks = new List<CausalLink>();
                var instMutexes = new List<MutexPair>();
                var instZones = new List<ZoneMutexDecl>();
                foreach (FSharpList<int> coords in s.Dimensions.IsEmpty ? ListModule.Singleton(FSharpList<int>.Empty) : expandCartesian(ListModule.OfSeq(s.Dimensions.Select(d => ListModule.OfSeq(Enumerable.Range(1, Math.Max(0, d)))))))
                {
                    string inst = systemInstancePrefix(s, $"{s.Name}[{string.Join(",", coords)}].");
                    var u = unrollScope(isV2, $"{pName}.{inst}{suffix}", $"{inst}{suffix}", works, links, mutexes, zones);
                    if (s.Dimensions.IsEmpty)
                    {
                        workInstances.AddRange(u.Item5.Select(i => new WorkInstanceOrigin(s.Name, flowName, i.Item1, coords, i.Item2, i.Item3, i.Item4)));
                        return Tuple.Create(u.Item1, u.Item2, u.Item3, u.Item4);
                    }
                    foreach (var i in u.Item5)
                    {
                        WorkDecl w = i.Item4;
                        var named = new WorkDecl(computeUid("work", $"{pName}.{inst}{suffix}.{w.Name}"), qualifyWorkName(inst, w.Name), w.DeclarationOrder, w.Dimensions, w.InitialFinished, w.DurationMs, w.DurationRaw, w.Action, w.Sensing, w.WhenExpr, w.SkipWhenExpr, w.WhileExpr,
                            w.Interlocks, w.TokenOps, w.Calls, w.IoSpecs, w.CallSpecs, w.CallBindings, w.RequiredCapability, w.CandidatePool, new Minted4IdBundle($"{inst}{suffix}.{w.Name}", "", "", "", "", "", ""));
                        instWorks.Add(named);
                        workInstances.Add(new WorkInstanceOrigin(s.Name, flowName, i.Item1, coords, i.Item2, i.Item3, named));
                    }
                    instLinks.AddRange(u.Item2.Select(l => new CausalLink(l.Op, qualifyEndpoint(inst, l.Source), qualifyEndpoint(inst, l.Target))));
                    instMutexes.AddRange(u.Item3.Select(m => new MutexPair(qualifyWorkName(inst, m.Left), qualifyWorkName(inst, m.Right))));
                    instZones.AddRange(u.Item4.Select(z => new ZoneMutexDecl(z.Name, z.Capacity, ListModule.OfSeq(z.Members.Select(r => qualifyWorkName(inst, r))))));
                }
                return Tuple.Create(ListModule.OfSeq(instWorks), ListModule.OfSeq(instLinks), ListModule.OfSeq(instMutexes), ListModule.OfSeq(instZones));
            }
            for (int k = 0; k < systems.Count; k++)
            {
                SystemDecl s = systems[k];
                var root = unrollInstances(s, null, s.Works, s.Links, s.Mutexes, s.ZoneMutexes);
                var flowDecls = new List<FlowDecl>();
                foreach (FlowDecl f in s.Flows)
                {
                    var u = unrollInstances(s, FSharpOption<string>.Some(f.Name), f.Works, f.Links, f.Mutexes, f.ZoneMutexes);
                    flowDecls.Add(new FlowDecl(f.Uid, f.Name, f.IsOrigin, f.Works, u.Item1, u.Item2, u.Item3, u.Item4));
                }
                systems[k] = new SystemDecl(s.Uid, s.Name, s.Kind, s.Dimensions, s.Variables, s.Observes, s.Apis, s.Works, root.Item1, ListModule.OfSeq(flowDecls), root.Item2, root.Item3, root.Item4);
            }
            project = new ProjectDecl(project.Uid, pName, project.ActiveSystems, project.Products, ListModule.OfSeq(systems));
            doc = new SdfDocument(slv.contents, "1.1", slv.contents, project, FSharpList<Minted4IdBundle>.Empty);

            FSharpMap<TKey, FSharpList<TValue>> group<TKey, TValue>(IEnumerable<Tuple<TKey, TValue>> pairs) =>
                MapModule.OfSeq(pairs.GroupBy(p => p.Item1).Select(g => Tuple.Create(g.Key, ListModule.OfSeq(g.Select(p => p.Item2)))));
            FSharpMap<TKey, TValue> lastWins<TKey, TValue>(IEnumerable<Tuple<TKey, TValue>> pairs) => MapModule.OfSeq(pairs);

            var context = new SdfSourceContext(source, toks, SeqModule.ToList(syntaxDiags), legacySkipWhenCount.contents, project, recoverOnError,
                group(referenceOrigins), SeqModule.ToList(apiDeclarationOrigins), endpointOrigins, lastWins(systemIndexNames), ListModule.OfSeq(workInstances),
                lastWins(declaredLinks), lastWins(declaredMutexes), lastWins(declaredZoneMutexes), SeqModule.ToList(standaloneReferences),
                SeqModule.ToList(capturedCallNodes), SeqModule.ToList(capturedCallEdges), SeqModule.ToList(callCaptureIssues), captureCalls, lastWins(callProjectionOrigins),
                SeqModule.ToList(expressionOrigins), projectOpenBraceToken, SeqModule.ToList(activeSystemsDeclSpans), SeqModule.ToList(systemHeaderSpans),
                SeqModule.ToList(ioAddressOrigins), lastWins(outputExprOrigins), lastWins(productInitializerSpans), lastWins(variableInitializerSpans));
            sdfContextTable.AddOrUpdate(doc, context);
            return Tuple.Create(doc, SeqModule.ToList(syntaxDiags));
        }

        /// The compile entry of the start, the host and the HMI scaffold: a strict parse whose
        /// blocking issues are thrown as Ds2StaticValidationException.
        public static SdfDocument parseDs2ToSdf(string source)
        {
            return parseStrictWithLocatedDiagnostics(source).Item1;
        }

        /// Parses with recovery and returns the document with every diagnostic found; a syntax
        /// slip comes back as an error diagnostic, not as an exception.
        public static Tuple<SdfDocument, FSharpList<Diagnostic>> parseAndAnalyzeDs2(string source)
        {
            try
            {
                Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = parseDs2ToSdfInternal(source, true, false);
                FSharpOption<SdfSourceContext> ctx = sdfContextTable.TryGetValue(parsed.Item1, out SdfSourceContext found) ? FSharpOption<SdfSourceContext>.Some(found) : null;
                return Tuple.Create(parsed.Item1, ListModule.Append(parsed.Item2, analyzeSdf(parsed.Item1, ctx)));
            }
            catch (Ds2SyntaxException ex)
            {
                return Tuple.Create((SdfDocument)null, syntaxExceptionToDiagnostics(source, ex.code, ex.message));
            }
            catch (Ds2StaticValidationException ex)
            {
                return Tuple.Create((SdfDocument)null, ex.diagnostics);
            }
        }
    }
}

namespace Melronor.Core
{
    // The one-line I/O spec readers that parseSpecs, recordIoSpec and the Call guard block use.
    public static partial class StructuredIoSpec
    {
        /// 'input <type> [at "<channel>"] <condition>;' where the condition is '== v', 'in [a, b]',
        /// 'in { ... }' or nothing for a bool input.
        public static FSharpOption<AstInputSpec> tryParseInput(string rawSpec)
        {
            System.Text.RegularExpressions.Match head = System.Text.RegularExpressions.Regex.Match(rawSpec.Trim(),
                "^input\\s+(bool|int32|float32|string)(?:\\s+at\\s+\"([^\"]*)\")?\\s*(.*?)\\s*;?$");
            return head.Success ? buildInputSpec(rawSpec, head, null) : null;
        }

        /// 'output <type> [at "<channel>"] = <value> [release <v>] [safe <v>];'.
        public static FSharpOption<AstOutputSpec> tryParseOutput(string rawSpec)
        {
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(rawSpec.Trim(),
                "^output\\s+(bool|int32|float32|string)(?:\\s+at\\s+\"([^\"]*)\")?\\s*=\\s*(.+?)(?:\\s+release\\s+(\\S+?))?(?:\\s+safe\\s+(\\S+?))?\\s*;?$");
            if (!m.Success)
                return null;
            FSharpOption<string> group(int i) => m.Groups[i].Success ? FSharpOption<string>.Some(m.Groups[i].Value) : null;
            return FSharpOption<AstOutputSpec>.Some(new AstOutputSpec(m.Groups[1].Value, group(2), m.Groups[3].Value.Trim(), group(4), group(5), rawSpec.Trim()));
        }

        internal static FSharpOption<int> parseDurationMsSimple(string text)
        {
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(text ?? "", "^([0-9]+(?:\\.[0-9]+)?)(ms|s|m|h)$");
            return m.Success ? durationMatchToMs(m, null) : null;
        }
    }
}
