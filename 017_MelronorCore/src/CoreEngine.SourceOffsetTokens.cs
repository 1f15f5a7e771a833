/*
 * Turns character offsets into 1-based line and column pairs with a binary search over line-start
 * arrays, and maps offsets between a normalized text and the original. It reports each run of
 * unrecognized text as a DS2-E001 diagnostic, either collecting it or throwing. It decodes a
 * variable initializer (a string, bool or number literal, optionally followed by a `{ name value;
 * … }` option block) into an option tuple. It orders and hashes SourceToken values and converts
 * scanned Tok records into offset-based SourceTokens for authoring. It also substitutes integer
 * bindings into guard expression texts and references, and rebuilds a WorkDecl with those
 * substitutions applied. No state is shared between calls; line-start arrays come from
 * computeLineStarts and must belong to the same text as the offsets used with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        internal static Tuple<int, int> offsetToLineCol(int[] lineStarts, int offset)
        {
            // A negative offset is treated as offset 0.
            int target = Math.Max(0, offset);
            // last index with lineStarts[idx] <= target
            int lo = 0;
            int hi = lineStarts.Length - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                if (lineStarts[mid] <= target) lo = mid + 1; else hi = mid - 1;
            }
            int idx = Math.Max(0, hi);
            int col = target - lineStarts[idx] + 1;
            return Tuple.Create(idx + 1, Math.Max(1, col));
        }

        internal static int mapToOriginalOffset(int[] lineStarts, int[] originalStarts, int normalizedOffset)
        {
            Tuple<int, int> position = offsetToLineCol(lineStarts, normalizedOffset);
            int line = position.Item1;
            int col = position.Item2;
            return originalStarts[line - 1] + col - 1;
        }

        /// <summary>
        /// Walks [first, finish) in maskedOriginal and turns each maximal non-whitespace run into
        /// one error. maskedOriginal is only used for whitespace and word-character tests; the
        /// reported text is cut from source at the same indexes, so both strings must line up index
        /// for index.
        /// </summary>
        internal static void reportUnrecognizedText(
            string source,
            bool recoverOnError,
            List<Diagnostic> diags,
            int[] originalStarts,
            string maskedOriginal,
            int first,
            int finish)
        {
            int i = first;
            while (i < finish)
            {
                if (char.IsWhiteSpace(maskedOriginal[i]))
                {
                    i = i + 1;
                }
                else
                {
                    // The run stops at whitespace or at finish, whichever comes first.
                    int start = i;
                    while (i < finish && !char.IsWhiteSpace(maskedOriginal[i]))
                    {
                        i = i + 1;
                    }
                    Tuple<int, int> startPosition = offsetToLineCol(originalStarts, start);
                    int startLine = startPosition.Item1;
                    int startColumn = startPosition.Item2;
                    // The end position is taken at the offset just past the run. For "1st" at
                    // offsets 10..12 on a line starting at 0, the result is start column 11 and
                    // end column 14.
                    Tuple<int, int> endPosition = offsetToLineCol(originalStarts, i);
                    int endLine = endPosition.Item1;
                    int endColumn = endPosition.Item2;
                    string found = source.Substring(start, i - start);
                    // Looks past the run, even beyond finish, for letters, digits or '_' up to the
                    // end of the whole masked text. The tail is only non-empty when the run was
                    // cut off by finish rather than by whitespace. Example: the range covers "1"
                    // and the text goes on with "abc", so found is "1" and tail is "abc".
                    int j = i;
                    while (j < maskedOriginal.Length && (char.IsLetterOrDigit(maskedOriginal[j]) || maskedOriginal[j] == '_'))
                    {
                        j = j + 1;
                    }
                    string tail =
                        j > i
                            ? source.Substring(i, j - i)
                            : "";
                    // Pure numeric followed by letters at the start of a
                    // word is the classic accidental "1st"; offer to rename.
                    bool numericWord =
                        found.Length > 0
                        && found.All(c => char.IsDigit(c))
                        && tail.Length > 0
                        && char.IsLetter(tail[0]);
                    // The spec code comes from defaultSpecCodeFor. In the numeric-word case, the
                    // message and the hint quote both the joined name and the swapped name built
                    // from found and tail.
                    Diagnostic diag =
                        new Diagnostic(
                            "DS2-E001",
                            defaultSpecCodeFor("DS2-E001"),
                            "error",
                            "source",
                            startLine,
                            startColumn,
                            endLine,
                            endColumn,
                            numericWord
                                ? $"식별자는 숫자로 시작할 수 없다('{found}{tail}'). 글자로 시작하는 이름(예: '{tail}{found}')으로 바꾸고 선언과 모든 참조를 함께 바꾼다."
                                : $"Unrecognized source text \"{found}\"",
                            numericWord
                                ? "project/system/flow/work/variable/api/product 이름은 글자나 '_' 로 시작한다('work 1투입' 대신 'work 투입1')."
                                : "Remove the unrecognized text, or quote it when it is part of a name or string value.");
                    // With recovery on, every run in the range is added and scanning continues.
                    if (recoverOnError)
                    {
                        diags.Add(diag);
                    }
                    else
                    {
                        // Without recovery, the first run throws a one-element F# list, so later
                        // runs in the range are never reported.
                        throw new Ds2StaticValidationException(FSharpList<Diagnostic>.Cons(diag, FSharpList<Diagnostic>.Empty));
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a dup made only of decimal digits with an optional ".digits" part. It also
        /// accepts a separate "+" or "-" token followed by such a number. It returns the number
        /// text and the index after the consumed tokens, or None. Example: tokens "-" and "3.5" at
        /// index 4 give ("-3.5", 6). Texts like "1.", ".5" or "1e3" do not match.
        /// </summary>
        internal static FSharpOption<Tuple<string, int>> tryReadNumber(Tok[] tokens, int index)
        {
            if (index < tokens.Length
                && Regex.IsMatch(tokens[index].dup, "^[0-9]+(?:\\.[0-9]+)?$"))
            {
                return FSharpOption<Tuple<string, int>>.Some(Tuple.Create(tokens[index].dup, index + 1));
            }
            if (index + 1 < tokens.Length
                && (string.Equals(tokens[index].dup, "+") || string.Equals(tokens[index].dup, "-"))
                && Regex.IsMatch(tokens[index + 1].dup, "^[0-9]+(?:\\.[0-9]+)?$"))
            {
                // The sign and the digits are joined with no space, so "- 2" and "-2" give the
                // same text.
                return FSharpOption<Tuple<string, int>>.Some(Tuple.Create(tokens[index].dup + tokens[index + 1].dup, index + 2));
            }
            return FSharpOption<Tuple<string, int>>.None;
        }

        /// <summary>
        /// Ordinal membership test that walks the F# list from the head. An empty list returns
        /// false.
        /// </summary>
        internal static bool initializerListContains<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool optionListContains<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        /// <summary>
        /// Parses the tokens between the "{" at finish and the final token, which the caller has
        /// checked is "}". Each option is an IDENT name, an optional value and a ";". `writable`
        /// takes true or false, while `min` and `max` take a number read by tryReadNumber. Any
        /// other name, a missing value or a missing ";" makes the whole decode return None.
        /// </summary>
        internal static FSharpOption<Tuple<string, string, FSharpList<Tuple<string, string>>, bool, bool>> decodeInitializerOptions(
            Tok[] tokens,
            string value,
            string ty,
            int finish)
        {
            List<Tuple<string, string>> flags = new List<Tuple<string, string>>();
            HashSet<string> seenFlags = new HashSet<string>(StringComparer.Ordinal);
            bool writable = false;
            int index = finish + 1;
            // Needs at least one token between the braces, so an empty "{ }" yields None.
            bool ok = index < tokens.Length - 1;
            while (ok && index < tokens.Length - 1)
            {
                Tok option = tokens[index];
                index = index + 1;

                // HashSet.Add returns false for a repeated name, so repeating any option, even
                // with the same value, fails the decode. Names are compared case-sensitively.
                if (string.Equals(option.duo, "IDENT") && seenFlags.Add(option.dup))
                {
                    bool optOk = true;
                    if (string.Equals(option.dup, "writable"))
                    {
                        // The value token must sit before the closing brace, and it must be an
                        // IDENT token whose text is true or false.
                        if (index < tokens.Length - 1 && string.Equals(tokens[index].duo, "IDENT"))
                        {
                            string flagValue = tokens[index].dup;
                            FSharpList<string> xs = FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Empty));

                            if (optionListContains(flagValue, flagValue, xs))
                            {
                                writable = string.Equals(tokens[index].dup, "true");
                                index = index + 1;
                            }
                            else
                            {
                                optOk = false;
                            }
                        }
                        else
                        {
                            optOk = false;
                        }
                    }
                    else if (string.Equals(option.dup, "min") || string.Equals(option.dup, "max"))
                    {
                        FSharpOption<Tuple<string, int>> number = tryReadNumber(tokens, index);
                        if (number != null)
                        {
                            // Bounds are kept as text in the order written. Example: `{ min -5;
                            // max 10; }` gives [("min","-5"),("max","10")].
                            flags.Add(Tuple.Create(option.dup, number.Value.Item1));
                            index = number.Value.Item2;
                        }
                        else
                        {
                            optOk = false;
                        }
                    }
                    else
                    {
                        optOk = false;
                    }
                    ok = optOk;
                }
                else
                {
                    ok = false;
                }

                // Every option, including the last, must be followed by ";" before the closing
                // brace.
                if (ok && index < tokens.Length - 1 && string.Equals(tokens[index].dup, ";"))
                {
                    index = index + 1;
                }
                else
                {
                    ok = false;
                }
            }

            // Succeeds only when parsing stops exactly on the closing brace. The fourth item is
            // true to show that an option block was present.
            if (ok && index == tokens.Length - 1)
            {
                return FSharpOption<Tuple<string, string, FSharpList<Tuple<string, string>>, bool, bool>>.Some(
                    Tuple.Create(ty, value, ListModule.OfSeq(flags), true, writable));
            }
            return FSharpOption<Tuple<string, string, FSharpList<Tuple<string, string>>, bool, bool>>.None;
        }

        /// <summary>
        /// Tokenizes raw with recovery into a local diagnostic list, and any tokenizer diagnostic
        /// makes the result None. The scalar is a STR token, a true/false IDENT, or a number.
        /// Examples: "7" gives Some("int32","7",[],false,false), and "3.5 { writable true; }" gives
        /// Some("float32","3.5",[],true,true).
        /// </summary>
        internal static FSharpOption<Tuple<string, string, FSharpList<Tuple<string, string>>, bool, bool>> decodeVariableInitializer(string raw)
        {
            List<Diagnostic> diags = new List<Diagnostic>();
            Tok[] tokens = tokenizeInternal(raw, true, diags);

            Tuple<string, string, int> scalar;
            if (tokens.Length == 0)
            {
                scalar = null;
            }
            else if (string.Equals(tokens[0].duo, "STR"))
            {
                // For a string literal the stored value is the token's dup, and one token is
                // consumed.
                scalar = Tuple.Create("string", tokens[0].dup, 1);
            }
            else if (string.Equals(tokens[0].duo, "IDENT")
                     && initializerListContains(
                         tokens[0].dup,
                         tokens[0].dup,
                         FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Empty))))
            {
                scalar = Tuple.Create("bool", tokens[0].dup, 1);
            }
            else
            {
                FSharpOption<Tuple<string, int>> number = tryReadNumber(tokens, 0);
                if (number != null)
                {
                    string tokenText = number.Value.Item1;
                    // The type is chosen only by the presence of a '.', so "-2" is int32 and "2.0"
                    // is float32.
                    string ty =
                        tokenText.Contains(".")
                            ? "float32"
                            : "int32";
                    scalar = Tuple.Create(ty, tokenText, number.Value.Item2);
                }
                else
                {
                    scalar = null;
                }
            }

            if (scalar != null && diags.Count == 0)
            {
                string ty = scalar.Item1;
                string value = scalar.Item2;
                int index = scalar.Item3;
                // A bare literal with nothing after it has no options and is not writable.
                if (index == tokens.Length)
                {
                    return FSharpOption<Tuple<string, string, FSharpList<Tuple<string, string>>, bool, bool>>.Some(
                        Tuple.Create(ty, value, FSharpList<Tuple<string, string>>.Empty, false, false));
                }
                // Anything after the scalar must start with "{" and the input must end with "}".
                // Any other trailing tokens give None.
                if (string.Equals(tokens[index].dup, "{") && string.Equals(tokens[tokens.Length - 1].dup, "}"))
                {
                    return decodeInitializerOptions(tokens, value, ty, index);
                }
                return FSharpOption<Tuple<string, string, FSharpList<Tuple<string, string>>, bool, bool>>.None;
            }
            return FSharpOption<Tuple<string, string, FSharpList<Tuple<string, string>>, bool, bool>>.None;
        }

        /// <summary>
        /// Orders by dxn, then dxo (both ordinal), then dxp and dxq, and leaves any further tie to
        /// czh (RecordHelpers.cs).
        /// </summary>
        internal static int compareSourceTokensStructural(SourceToken left, SourceToken right)
        {
            // Ordinal comparison keeps the order independent of the current culture.
            int c = string.CompareOrdinal(left.Kind, right.Kind);
            if (c != 0) return c;
            c = string.CompareOrdinal(left.Val, right.Val);
            if (c != 0) return c;
            c = left.Offset.CompareTo(right.Offset);
            if (c != 0) return c;
            c = left.Length.CompareTo(right.Length);
            if (c != 0) return c;
            return czh(left, right, null);
        }

        /// <summary>
        /// Uses the same four keys as compareSourceTokensStructural. Only the final tie-break
        /// differs: czj instead of czh.
        /// </summary>
        internal static int compareSourceTokens(SourceToken left, SourceToken right)
        {
            int c = string.CompareOrdinal(left.Kind, right.Kind);
            if (c != 0) return c;
            c = string.CompareOrdinal(left.Val, right.Val);
            if (c != 0) return c;
            c = left.Offset.CompareTo(right.Offset);
            if (c != 0) return c;
            c = left.Length.CompareTo(right.Length);
            if (c != 0) return c;
            return czj(left, right, null);
        }

        internal static int hashSourceToken(SourceToken token)
        {
            // Arithmetic wraps on overflow, which the mixing relies on.
            unchecked
            {
                int acc = 0;
                // Each step folds one field into acc with shifts and the constant, so the order of
                // the fields changes the result. A null Val or Kind contributes 0.
                acc = -1640531527 + (token.EndColumn + ((acc << 6) + (acc >> 2)));
                acc = -1640531527 + (token.EndLine + ((acc << 6) + (acc >> 2)));
                acc = -1640531527 + (token.Column + ((acc << 6) + (acc >> 2)));
                acc = -1640531527 + (token.Line + ((acc << 6) + (acc >> 2)));
                acc = -1640531527 + (token.Length + ((acc << 6) + (acc >> 2)));
                acc = -1640531527 + (token.Offset + ((acc << 6) + (acc >> 2)));
                acc = -1640531527 + ((token.Val == null ? 0 : token.Val.GetHashCode()) + ((acc << 6) + (acc >> 2)));
                acc = -1640531527 + ((token.Kind == null ? 0 : token.Kind.GetHashCode()) + ((acc << 6) + (acc >> 2)));
                return acc;
            }
        }

        // ── STATE SYNTAX ──
        internal static int offsetAt(int[] starts, int line, int column)
        {
            return starts[Math.Min(starts.Length - 1, Math.Max(0, line - 1))] + column - 1;
        }

        /// <summary>
        /// Tokenizes with recovery and discards its diagnostics, so malformed source still yields
        /// tokens. Each Tok's 1-based (duq, dur) and (dus, dut) pairs become a start offset and a
        /// length of e - s.
        /// </summary>
        public static SourceToken[] tokenizeForAuthoring(string source)
        {
            int[] starts = computeLineStarts(source);
            Tok[] scanned = tokenizeInternal(source, true, new List<Diagnostic>());

            if (scanned == null) throw new ArgumentNullException("array");

            SourceToken[] res = new SourceToken[scanned.Length];

            for (int i = 0; i < res.Length; i++)
            {
                Tok t = scanned[i];
                int s = offsetAt(starts, t.duq, t.dur);
                int e = offsetAt(starts, t.dus, t.dut);
                res[i] = new SourceToken(t.duo, t.dup, s, e - s, t.duq, t.dur, t.dus, t.dut);
            }

            return res;
        }

        /// <summary>
        /// Returns the text unchanged if it does not parse. Otherwise it returns the reformatted
        /// expression with the bindings substituted, so even text with no matching names can come
        /// back formatted differently.
        /// </summary>
        internal static string substituteStExpression(FSharpMap<string, int> bindings, string text)
        {
            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> parsed = GuardExpressions.parse(false, text);
            if (parsed.IsError)
            {
                return text;
            }
            return GuardExpressions.format(false, GuardExpressions.substituteBindings(bindings, parsed.ResultValue.Expression));
        }

        /// <summary>
        /// Only text that parses as a whole reference is rewritten. Each segment keeps its name,
        /// raw name and token, and each index expression goes through substituteStExpression. Any
        /// other text comes back unchanged.
        /// </summary>
        internal static string substituteStReference(FSharpMap<string, int> bindings, string text)
        {
            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> parsed = GuardExpressions.parse(false, text);
            if (parsed.IsOk && parsed.ResultValue.Expression is GuardExpressions.Expr.Ref refExpr)
            {
                GuardExpressions.Reference reference = refExpr.item;
                FSharpList<GuardExpressions.Segment> segments =
                    ListModule.Map(
                        FuncConvert.FromFunc<GuardExpressions.Segment, GuardExpressions.Segment>(
                            s => new GuardExpressions.Segment(s.Name, s.RawName, ListModule.Map(FuncConvert.FromFunc<string, string>(index => substituteStExpression(bindings, index)), s.Indices), s.Token)),
                        reference.Segments);
                return GuardExpressions.referenceText(new GuardExpressions.Reference(segments, reference.Token));
            }
            return text;
        }

        /// <summary>
        /// Unlike offsetAt, nothing is clamped, so duq must be between 1 and starts.Length.
        /// </summary>
        internal static int tokenStartOffset(int[] starts, Tok token)
        {
            return starts[token.duq - 1] + token.dur - 1;
        }

        /// <summary>
        /// Uses the same arithmetic for the end pair, where dus must be a valid 1-based line.
        /// </summary>
        internal static int tokenEndOffset(int[] starts, Tok token)
        {
            return starts[token.dus - 1] + token.dut - 1;
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool stateListContainsA<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool stateListContainsB<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool stateListContainsC<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool stateListContainsD<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool stateListContainsE<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool stateListContainsF<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool stateListContainsG<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }

        // Substituted values are wrapped so arithmetic cannot change the graph structure.
        internal static string substituteWrapped(FSharpMap<string, int> bindings, string text)
        {
            string substituted = substituteStExpression(bindings, text);
            // Example: "a+1" becomes "(a+1)", while "(x)" is kept as is. Text that failed to parse
            // comes back from substituteStExpression unchanged and is wrapped the same way.
            if (isWhollyParenthesised(substituted)) return substituted;
            return $"({substituted})";
        }

        /// <summary>
        /// Returns a new WorkDecl with the bindings put into its start, end and period texts, its
        /// interlocks, its port assignments and its string lists. Call binding targets go through
        /// substituteStReference instead of being wrapped. All other fields are passed through
        /// unchanged.
        /// </summary>
        internal static WorkDecl applyStBindings(FSharpMap<string, int> bindings, WorkDecl work)
        {
            // An absent expression is a null F# option and stays None. A present one is
            // substituted and wrapped.
            FSharpOption<string> startBytes =
                work.WhenExpr != null
                    ? FSharpOption<string>.Some(substituteWrapped(bindings, work.WhenExpr.Value))
                    : FSharpOption<string>.None;

            FSharpOption<string> endBytes =
                work.SkipWhenExpr != null
                    ? FSharpOption<string>.Some(substituteWrapped(bindings, work.SkipWhenExpr.Value))
                    : FSharpOption<string>.None;

            FSharpOption<string> periodBytes =
                work.WhileExpr != null
                    ? FSharpOption<string>.Some(substituteWrapped(bindings, work.WhileExpr.Value))
                    : FSharpOption<string>.None;

            // Each interlock keeps its reason and only has its expression rewritten.
            FSharpList<InterlockDecl> interlocks =
                ListModule.Map(
                    FuncConvert.FromFunc<InterlockDecl, InterlockDecl>(
                        i => new InterlockDecl(substituteWrapped(bindings, i.Expr), i.ReasonOpt)),
                    work.Interlocks);

            // Each token assignment keeps its field and only has its expression text rewritten.
            FSharpList<TokenAssignOp> port =
                ListModule.Map(
                    FuncConvert.FromFunc<TokenAssignOp, TokenAssignOp>(
                        u => new TokenAssignOp(u.Field, substituteWrapped(bindings, u.ExprText))),
                    work.TokenOps);

            // One mapping function is shared by the four string lists below.
            FSharpFunc<string, string> listSub = FuncConvert.FromFunc<string, string>(s => substituteWrapped(bindings, s));

            FSharpList<string> requires = ListModule.Map(listSub, work.IoSpecs);
            FSharpList<string> readsFields = ListModule.Map(listSub, work.Calls);
            FSharpList<string> readsFlows = ListModule.Map(listSub, work.CallSpecs);
            FSharpList<string> axes = ListModule.Map(listSub, work.CandidatePool);

            // Only the target reference is rewritten. The call binding's own WhenExpr, WhileExpr
            // and Interlocks are passed through unchanged.
            FSharpList<CallBindingDecl> callBindings =
                ListModule.Map(
                    FuncConvert.FromFunc<CallBindingDecl, CallBindingDecl>(
                        c => new CallBindingDecl(c.CallIndex, substituteStReference(bindings, c.TargetRef), c.PredecessorTargets, c.PredecessorCallIndices, c.ReuseCompleted, c.WhenExpr, c.WhileExpr, c.Interlocks, c.ActionOpt, c.SensingOpt, c.ContactOpt, c.IoSpecs)),
                    work.CallBindings);

            // The arguments follow WorkDecl's constructor order. Several are FSharpList<string>,
            // so swapping two of them would still compile but would store lists in the wrong
            // fields.
            return new WorkDecl(work.Uid, work.Name, work.DeclarationOrder, work.Dimensions, work.InitialFinished, work.DurationMs, work.DurationRaw, work.Action, work.Sensing, startBytes, endBytes, periodBytes, interlocks, port, readsFields, requires, readsFlows, callBindings, work.RequiredCapability, axes, work.MintedIds);
        }

        /// <summary>
        /// Uses the same arithmetic as tokenStartOffset. Likewise nothing is clamped, so duq must
        /// be between 1 and starts.Length.
        /// </summary>
        internal static int stateTokenStart(int[] starts, Tok t)
        {
            return starts[t.duq - 1] + (t.dur - 1);
        }

        /// <summary>
        /// Uses the same arithmetic as tokenEndOffset. Likewise nothing is clamped, so dus must be
        /// between 1 and starts.Length.
        /// </summary>
        internal static int stateTokenEnd(int[] starts, Tok t)
        {
            return starts[t.dus - 1] + (t.dut - 1);
        }

        /// <summary>
        /// Performs the same ordinal membership walk as initializerListContains.
        /// </summary>
        internal static bool stateListContainsH<TState>(string value, TState state, FSharpList<string> items)
        {
            while (!items.IsEmpty)
            {
                if (string.Equals(value, items.Head))
                {
                    return true;
                }
                items = items.Tail;
            }
            return false;
        }
    }
}
