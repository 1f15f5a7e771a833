using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        internal static FSharpOption<string> tryCanonicalScalarType(string value)
        {
            // Lookup ignores case. Wider or unsigned integer names such as int64, long and uint
            // still map to int32, and double and decimal map to float32.
            string lowered = value.ToLowerInvariant();
            string fsMatchKey = lowered;
            if (string.Equals(lowered, "int") || string.Equals(lowered, "integer") || string.Equals(lowered, "dint") || string.Equals(lowered, "sint") || string.Equals(lowered, "int16") || string.Equals(lowered, "int64") || string.Equals(lowered, "long") || string.Equals(lowered, "uint") || string.Equals(lowered, "udint") || string.Equals(lowered, "short"))
            {
                return FSharpOption<string>.Some("int32");
            }
            else if (string.Equals(fsMatchKey, "float") || string.Equals(fsMatchKey, "double") || string.Equals(fsMatchKey, "real") || string.Equals(fsMatchKey, "lreal") || string.Equals(fsMatchKey, "float64") || string.Equals(fsMatchKey, "single") || string.Equals(fsMatchKey, "decimal"))
            {
                return FSharpOption<string>.Some("float32");
            }
            else if (string.Equals(fsMatchKey, "boolean"))
            {
                return FSharpOption<string>.Some("bool");
            }
            else if (string.Equals(fsMatchKey, "str") || string.Equals(fsMatchKey, "text") || string.Equals(fsMatchKey, "wstring") || string.Equals(fsMatchKey, "char"))
            {
                return FSharpOption<string>.Some("string");
            }
            else if (string.Equals(fsMatchKey, "bool") && (!string.Equals(value, fsMatchKey)))
            {
                return FSharpOption<string>.Some(fsMatchKey);
            }
            else if (string.Equals(fsMatchKey, "int32") && (!string.Equals(value, fsMatchKey)))
            {
                return FSharpOption<string>.Some(fsMatchKey);
            }
            else if (string.Equals(fsMatchKey, "float32") && (!string.Equals(value, fsMatchKey)))
            {
                return FSharpOption<string>.Some(fsMatchKey);
            }
            else if (string.Equals(fsMatchKey, "string") && (!string.Equals(value, fsMatchKey)))
            {
                return FSharpOption<string>.Some(fsMatchKey);
            }
            else
            {
                return null;
            }
        }

        internal static Diagnostic scalarTypeDiagnostic(string[] sourceLines, string path, Tok token, string canonical)
        {
            var repaired = repairForToken(sourceLineAt(sourceLines, token.duq), token.dur, token.dup, canonical);
            string afterRebuild = repaired.Item2;
            string oldVisible = repaired.Item1;
            string code = "DS2-E001";
            string specCode = defaultSpecCodeFor("DS2-E001");
            string severity = "error";
            string source = path;
            int line = token.duq;
            int column = token.dur;
            int endLine = token.dus;
            int endColumn = token.dut;
            FSharpFunc<string, FSharpFunc<string, string>> laterInvocation = PrintfModule.PrintFormatToStringThen((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("DS2 스칼라 타입은 bool, int32, float32, string 넷뿐이다('%s' 는 없다). %s"));
            return new Diagnostic(code, specCode, severity, source, line, column, endLine, endColumn, laterInvocation.Invoke(token.dup).Invoke(repairSentence(token.duq, oldVisible, afterRebuild)), "타입 이름을 bool/int32/float32/string 중 하나로 바꾼다. int·float·double·int64·float64 같은 다른 언어의 타입 이름은 쓰지 않는다.");
        }

        internal static FSharpOption<string> tryOperatorReplacement(string value)
        {
            string fsMatchKey = value;
            if (string.Equals(value, "=="))
            {
                return FSharpOption<string>.Some("=");
            }
            else if (string.Equals(fsMatchKey, "!="))
            {
                return FSharpOption<string>.Some("<>");
            }
            else if (string.Equals(fsMatchKey, "&&"))
            {
                return FSharpOption<string>.Some("AND");
            }
            else if (string.Equals(fsMatchKey, "||"))
            {
                return FSharpOption<string>.Some("OR");
            }
            else if (string.Equals(fsMatchKey, "%"))
            {
                return FSharpOption<string>.Some("MOD");
            }
            else if (string.Equals(fsMatchKey, "!"))
            {
                // The trailing space keeps the keyword apart from an operand written right after
                // "!".
                return FSharpOption<string>.Some("NOT ");
            }
            else
            {
                return null;
            }
        }

        internal static FSharpOption<Diagnostic> tryGuardTokenDiagnostic(string[] sourceLines, string path, Tok[] guardTokens)
        {
            // TryPick stops at the first token that yields a diagnostic, so at most one is
            // reported per guard. A single-line INT token that parses as int gets a repair to the
            // same text with ".0" appended, e.g. "3" becomes "3.0". NUM tokens yield nothing, STR
            // tokens get the concentration-area hint, and any other kind gets the decimal-value
            // hint.
            return ArrayModule.TryPick(FSharpFunc<Tok, FSharpOption<Diagnostic>>.FromConverter((token) => token.duq == token.dus && string.Equals(token.duo, "INT") && int.TryParse(token.dup, out _) ? FSharpOption<Diagnostic>.Some(CoreEngine.scalarTypeDiagnostic(sourceLines, path, token, token.dup + ".0")) : (!string.Equals(token.duo, "NUM") ? (string.Equals(token.duo, "STR") ? FSharpOption<Diagnostic>.Some(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", path, token.duq, token.dur, token.dus, token.dut, tokenMessage(sourceLines, token) + " Found a string literal where a decimal guard area was expected.", "Wrap chemical names in a concentration area such as '[C2H5OH:0.145]'.")) : null) : FSharpOption<Diagnostic>.Some(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", path, token.duq, token.dur, token.dus, token.dut, tokenMessage(sourceLines, token) + " Found '" + token.dup + "' where a decimal guard area was expected.", "Use a decimal value such as '0.145' or '0.145L'.")))), guardTokens);
        }

        internal static void recordAddressOrigin(List<IoAddressOrigin> ioAddressOrigins, FSharpRef<string> sourceLanguageVersion, IoAddressOwner owner, Tok token)
        {
            if (string.Equals(sourceLanguageVersion.contents, "ds2/v2"))
            {
                // The ordinal here is always 0, and nothing is recorded outside ds2/v2.
                ioAddressOrigins.Add(new IoAddressOrigin(owner, "address", 0, token));
            }
        }

        internal static bool isBareInputBody(FSharpSet<string> ioScalarTypes, FSharpRef<string> sourceLanguageVersion, Tok[] body)
        {
            if (string.Equals(sourceLanguageVersion.contents, "ds2/v2"))
            {
                // Only ds2/v2 counts here. A bare body is a scalar type alone, or a type followed
                // by "at" and a string, with nothing after it to compare against.
                if (body.Length == 1 && SetModule.Contains(body[0].dup, ioScalarTypes))
                {
                    return true;
                }
                else if (body.Length == 3 && SetModule.Contains(body[0].dup, ioScalarTypes) && string.Equals(body[1].dup, "at"))
                {
                    return string.Equals(body[2].duo, "STR");
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        internal static string boolComparisonHint(string[] sourceLines, Tok last, Unit unitVar)
        {
            // Token lines count from 1. A line outside the source gives an empty string, and the
            // token's own text is used instead.
            string line = (last.duq >= 1 && last.duq <= sourceLines.Length) ? sourceLines[last.duq - 1] : "";
            // The source slice is used only when the columns fit the line and are non-empty, so
            // the hint quotes the text as written.
            string boolText = (last.dur >= 1 && last.dut - 1 <= line.Length && last.dut > last.dur) ? line.Substring(last.dur - 1, last.dut - last.dur) : last.dup;
            var repaired = repairForToken(line, last.dur, boolText, $"{boolText} == true");
            string afterRebuild = repaired.Item2;
            string oldVisible = repaired.Item1;
            return $" {repairSentence(last.duq, oldVisible, afterRebuild)}";
        }

        internal static void reportInputWithoutComparison(bool recoverOnError, List<Diagnostic> syntaxDiags, string[] sourceLines, Tok[] tokens, Tok[] bodyTokens, Unit unitVar)
        {
            FSharpOption<Tok> firstMaybe = ArrayModule.TryHead(tokens);
            FSharpOption<Tok> lastMaybe = ArrayModule.TryLast(ArrayModule.Filter(FSharpFunc<Tok, bool>.FromConverter((token) => !string.Equals(token.duo, "EOF")), tokens));
            // A repair hint is offered only for bool inputs whose last non-EOF token lies on one
            // line. It suggests appending "== true" to that token.
            string hint = (firstMaybe is not null && lastMaybe is not null) ? (lastMaybe.Value.duq == lastMaybe.Value.dus && bodyTokens.Length > 0 && string.Equals(bodyTokens[0].dup, "bool") ? CoreEngine.boolComparisonHint(sourceLines, lastMaybe.Value, null) : "") : "";
            if (firstMaybe is null)
            {
                return;
            }
            else
            {
                Tok first = firstMaybe.Value;
                // In the printf format "%%" prints a single "%", so the message shows "%IX0.0.0".
                syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", "source", first.duq, first.dur, first.dus, first.dut, PrintfModule.PrintFormatToStringThen((PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("An 'input' statement needs a comparison or 'in' collection (SPEC InputStmt), e.g. 'input bool at \"%%IX0.0.0\" == true;'.%s")).Invoke(hint), "물리 input 문장은 비교값을 함께 쓴다: 'input bool at \"%IX0.0.0\" == true;' (정수는 'input int32 at \"%IW0\" >= 10;')."));
                // In recovery mode the diagnostic stays and parsing continues. Otherwise the same
                // error is thrown after it has been added.
                if (recoverOnError)
                {
                    return;
                }
                else
                {
                    throw new Ds2SyntaxException("DS2-E001", "An 'input' statement needs a comparison or 'in' collection");
                }
            }
        }

        internal static void recordOutputExpression(List<Tuple<Tuple<IoAddressOwner, int>, Tok[]>> outputExprOrigins, IoAddressOwner owner, Tok[] tokens, int ordinal, FSharpOption<int> matchValue, Unit unitVar)
        {
            // matchValue must be Some; it holds the index of the "release" token, and the captured
            // expression starts right after it.
            int valueStart = matchValue.Value;
            int cursor = valueStart + 1;
            int depth = 0;
            bool quitWhile = false;
            while (cursor < tokens.Length && !quitWhile)
            {
                Tok token = tokens[cursor];
                // Scanning stops only at depth 0, so a ";" or keyword inside brackets stays part
                // of the expression. STR tokens are never treated as keywords or brackets,
                // whatever their text.
                if (depth == 0 && !string.Equals(token.duo, "STR") && (string.Equals(token.dup, "release") || string.Equals(token.dup, "safe") || string.Equals(token.dup, ";")))
                {
                    quitWhile = true;
                }
                else
                {
                    if (!string.Equals(token.duo, "STR") && (string.Equals(token.dup, "(") || string.Equals(token.dup, "[")))
                    {
                        depth = depth + 1;
                    }
                    else
                    {
                        if (!string.Equals(token.duo, "STR") && (string.Equals(token.dup, ")") || string.Equals(token.dup, "]")))
                        {
                            // Depth is clamped at zero so an unmatched closing bracket cannot make
                            // later stop tokens at the real top level unreachable.
                            int compare = depth - 1;
                            depth = (0 < compare ? compare : 0);
                        }
                    }
                    cursor = cursor + 1;
                }
            }
            // Nothing is recorded when the stop token comes right after "release", which would be
            // an empty expression.
            if (cursor > valueStart + 1)
            {
                List<Tuple<Tuple<IoAddressOwner, int>, Tok[]>> list = outputExprOrigins;
                Tuple<IoAddressOwner, int> item = new Tuple<IoAddressOwner, int>(owner, ordinal);
                int start = valueStart + 1;
                int finish = cursor - 1;
                int count = tokens.Length;
                int sliceStart = Math.Max(start, 0);
                int sliceFinish = Math.Min(0 + count - 1, finish);
                // The slice covers valueStart + 1 through cursor - 1. Example: valueStart 4 and
                // cursor 8 copy tokens 5, 6 and 7.
                int sliceLength = sliceFinish - sliceStart + 1;
                int normalizedLength = Math.Max(0, sliceLength);
                Tok[] value = new Tok[normalizedLength];
                for (int offset = 0; offset <= normalizedLength - 1; offset += 1)
                {
                    value[offset] = tokens[sliceStart + offset];
                }
                list.Add(new Tuple<Tuple<IoAddressOwner, int>, Tok[]>(item, value));
                return;
            }
        }

        internal static void recordIoSpec(bool recoverOnError, List<Diagnostic> syntaxDiags, string[] sourceLines, List<IoAddressOrigin> ioAddressOrigins, Dictionary<Tuple<IoAddressOwner, string>, int> ioAddressOrdinals, List<Tuple<Tuple<IoAddressOwner, int>, Tok[]>> outputExprOrigins, FSharpSet<string> ioScalarTypes, FSharpRef<string> sourceLanguageVersion, IoAddressOwner owner, string direction, string rawSpec, Tok[] tokens)
        {
            // A leading "input" keyword and any trailing ";" tokens are left out of the body, so
            // "input bool;" reduces to the single token "bool".
            int bodyStart = (tokens.Length > 0 && string.Equals(tokens[0].dup, "input") ? 1 : 0);
            int bodyEnd = tokens.Length;
            while (bodyEnd > bodyStart && string.Equals(tokens[bodyEnd - 1].dup, ";"))
            {
                bodyEnd = bodyEnd - 1;
            }
            Tok[] bodyTokens = (bodyEnd > bodyStart ? tokens[bodyStart..bodyEnd] : Array.Empty<Tok>());
            if (string.Equals(sourceLanguageVersion.contents, "ds2/v2") && string.Equals(direction, "input") && CoreEngine.isBareInputBody(ioScalarTypes, sourceLanguageVersion, bodyTokens))
            {
                CoreEngine.reportInputWithoutComparison(recoverOnError, syntaxDiags, sourceLines, tokens, bodyTokens, null);
            }
            else
            {
            }
            if (string.Equals(sourceLanguageVersion.contents, "ds2/v2") && string.Equals(direction, "input"))
            {
                Tuple<IoAddressOwner, string> inputSyntaxKey = new Tuple<IoAddressOwner, string>(owner, "input-syntax");
                int currentOrdinal = 0;
                // The input-syntax counter is separate from the per-direction address counter, so
                // each input statement of an owner gets its own 0-based ordinal there.
                int inputSyntaxOrdinal = (ioAddressOrdinals.TryGetValue(inputSyntaxKey, out currentOrdinal) ? currentOrdinal : 0);
                ioAddressOrdinals[inputSyntaxKey] = inputSyntaxOrdinal + 1;
                FSharpOption<Tok> firstMaybe = ArrayModule.TryHead(tokens);
                if (firstMaybe is not null)
                {
                    FSharpOption<Tok> firstMaybe2 = firstMaybe;
                    Tok first = firstMaybe2.Value;
                    ioAddressOrigins.Add(new IoAddressOrigin(owner, "input-syntax", inputSyntaxOrdinal, first));
                }
            }
            else
            {
            }
            // Outer None means no address record at all: not ds2/v2, an unknown direction, or a
            // spec that did not parse. Inner None means the spec parsed but has no address.
            FSharpOption<FSharpOption<string>> maybeAddress;
            if (!string.Equals(sourceLanguageVersion.contents, "ds2/v2"))
            {
                maybeAddress = null;
            }
            else if (string.Equals(direction, "input"))
            {
                FSharpOption<AstInputSpec> parsedMaybe = StructuredIoSpec.tryParseInput(rawSpec);
                if (parsedMaybe is not null)
                {
                    FSharpOption<AstInputSpec> parsedMaybe2 = parsedMaybe;
                    AstInputSpec parsed = parsedMaybe2.Value;
                    maybeAddress = FSharpOption<FSharpOption<string>>.Some(parsed.ChannelOpt);
                }
                else
                {
                    maybeAddress = null;
                }
            }
            else if (string.Equals(direction, "output"))
            {
                FSharpOption<AstOutputSpec> parsedMaybe = StructuredIoSpec.tryParseOutput(rawSpec);
                if (parsedMaybe is not null)
                {
                    FSharpOption<AstOutputSpec> parsedMaybe2 = parsedMaybe;
                    AstOutputSpec parsed = parsedMaybe2.Value;
                    maybeAddress = FSharpOption<FSharpOption<string>>.Some(parsed.ChannelOpt);
                }
                else
                {
                    maybeAddress = null;
                }
            }
            else
            {
                maybeAddress = null;
            }
            if (maybeAddress is null)
            {
                return;
            }
            else
            {
                FSharpOption<FSharpOption<string>> addressMaybe = maybeAddress;
                FSharpOption<string> maybeValue = addressMaybe.Value;
                Tuple<IoAddressOwner, string> key = new Tuple<IoAddressOwner, string>(owner, direction);
                int currentOrdinal = 0;
                int ordinal = (ioAddressOrdinals.TryGetValue(key, out currentOrdinal) ? currentOrdinal : 0);
                // The ordinal advances for every parsed spec, even one without an address, so
                // ordinals number specs and not recorded addresses.
                ioAddressOrdinals[key] = ordinal + 1;
                if (string.Equals(direction, "output"))
                {
                    // The output expression is recorded before the address check, so it is kept
                    // even when the spec has no address value.
                    FSharpOption<int> valueStartMaybe = ArrayModule.TryFindIndex(FSharpFunc<Tok, bool>.FromConverter((token) => string.Equals(token.duo, "IDENT") && string.Equals(token.dup, "release")), tokens);
                    if (valueStartMaybe is not null)
                    {
                        CoreEngine.recordOutputExpression(outputExprOrigins, owner, tokens, ordinal, valueStartMaybe, null);
                    }
                    else
                    {
                    }
                }
                else
                {
                }
                if (maybeValue is null)
                {
                    return;
                }
                else
                {
                    FSharpOption<string> valueMaybe = maybeValue;
                    string value = valueMaybe.Value;
                    // The address token is the first STR token that follows an "at" identifier and
                    // whose text without its quotes is the parsed address text. If the text
                    // differs, no origin is recorded.
                    FSharpOption<Tuple<Tok, Tok>> pairMaybe = ArrayModule.TryFind(FSharpFunc<Tuple<Tok, Tok>, bool>.FromConverter((pair) => string.Equals(pair.Item1.duo, "IDENT") && string.Equals(pair.Item1.dup, "at") && string.Equals(pair.Item2.duo, "STR") && string.Equals(CoreEngine.observeSegmentName(pair.Item2), value)), ArrayModule.Pairwise(tokens));
                    if (pairMaybe is null)
                    {
                        return;
                    }
                    else
                    {
                        FSharpOption<Tuple<Tok, Tok>> pairMaybe2 = pairMaybe;
                        Tuple<Tok, Tok> pair = pairMaybe2.Value;
                        Tok addressToken = pair.Item2;
                        ioAddressOrigins.Add(new IoAddressOrigin(owner, direction, ordinal, addressToken));
                        return;
                    }
                }
            }
        }

        internal static CallSourceSpan tokenSpan(int[] originalStarts, Tok first, Tok last)
        {
            int zeroBasedStart = first.duq;
            int oneBasedColumn = first.dur;
            // originalStarts is indexed by line minus one and holds each line's starting offset,
            // while columns count from 1. Example: if line 3 starts at offset 40, a token at
            // column 5 sits at offset 40 + 5 - 1 = 44.
            int offsetStart = originalStarts[zeroBasedStart - 1] + oneBasedColumn - 1;
            // The variable is reused to hold the last token's end line, and the end column gives
            // the end offset the same way.
            zeroBasedStart = last.dus;
            oneBasedColumn = last.dut;
            int offsetEnd = originalStarts[zeroBasedStart - 1] + oneBasedColumn - 1;
            return new CallSourceSpan(offsetStart, offsetEnd, first.duq, first.dur, last.dus, last.dut);
        }

        internal static CallSourceSpan tokenRangeSpan(Tok[] toks, int[] originalStarts, int first, int finish)
        {
            // finish is exclusive, so the span runs from toks[first] to toks[finish - 1] and
            // finish must be greater than first.
            return CoreEngine.tokenSpan(originalStarts, toks[first], toks[finish - 1]);
        }

        internal static void reportUnmatchedSource(string source, int[] originalStarts, List<CallCaptureIssue> callCaptureIssues, string maskedOriginal, int first, int finish)
        {
            // position is also advanced inside the loop body. Each run of non-whitespace
            // characters between first and finish becomes one issue, and the character that ends a
            // run is skipped by the loop step.
            for (int position = first; position <= finish - 1; position += 1)
            {
                if (char.IsWhiteSpace(maskedOriginal[position]))
                {
                }
                else
                {
                    int rangeStart = position;
                    while (position < finish && !char.IsWhiteSpace(maskedOriginal[position]))
                    {
                        position = position + 1;
                    }
                    Tuple<int, int> startPosition = CoreEngine.offsetToLineCol(originalStarts, rangeStart);
                    int startLine = startPosition.Item1;
                    int startColumn = startPosition.Item2;
                    // The end is the offset just past the run, so a run covering offsets 10..13
                    // gets the span 10..14.
                    Tuple<int, int> endPosition = CoreEngine.offsetToLineCol(originalStarts, position);
                    int endLine = endPosition.Item1;
                    int endColumn = endPosition.Item2;
                    CallSourceSpan span = new CallSourceSpan(rangeStart, position, startLine, startColumn, endLine, endColumn);
                    string message = PrintfModule.PrintFormatToStringThen((PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("CB-00 cannot capture unmatched original source text %A.")).Invoke(CoreEngine.ddq(source, span));
                    FSharpOption<CallSourceSpan> spanOption = FSharpOption<CallSourceSpan>.Some(span);
                    callCaptureIssues.Add(new CallCaptureIssue("CALL_STRUCTURE_UNMATCHED_SOURCE_UNSUPPORTED", message, spanOption));
                }
            }
        }

        internal static FSharpOption<Tok> tryPeekToken(Tok[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            // Peeking never advances pos and gives None at the end.
            if (pos.contents < toks.Length)
            {
                return FSharpOption<Tok>.Some(toks[pos.contents]);
            }
            else
            {
                return null;
            }
        }

        internal static Tuple<int, int, int, int> currentTokenRange(Tok[] toks, FSharpRef<int> pos, Unit unitVar0)
        {
            if (pos.contents < toks.Length)
            {
                Tok token = toks[pos.contents];
                return new Tuple<int, int, int, int>(token.duq, token.dur, token.dus, token.dut);
            }
            else
            {
                // Past the end, errors point at the last token. An empty token array falls back to
                // 1,1,1,1.
                if (toks.Length > 0)
                {
                    Tok token = toks[toks.Length - 1];
                    return new Tuple<int, int, int, int>(token.duq, token.dur, token.dus, token.dut);
                }
                else
                {
                    return new Tuple<int, int, int, int>(1, 1, 1, 1);
                }
            }
        }

        internal static void reportSyntaxError(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, string code, string specCode, string path, string msg, string hint)
        {
            Tuple<int, int, int, int> range = CoreEngine.currentTokenRange(toks, pos, null);
            int line = range.Item1;
            int column = range.Item2;
            int endLine = range.Item3;
            int endColumn = range.Item4;
            // In ds2/v2, a DS2-E001 error with a blank hint gets the generic expression hint in
            // its place. Any other hint is kept as given.
            syntaxDiags.Add(new Diagnostic(code, specCode, "error", path, line, column, endLine, endColumn, msg, string.Equals(sourceLanguageVersion.contents, "ds2/v2") && (string.Equals(code, "DS2-E001") && string.IsNullOrWhiteSpace(hint)) ? expressionFixHint(sourceLanguageVersion.contents, code) : hint));
            if (recoverOnError)
            {
                return;
            }
            else
            {
                throw new Ds2SyntaxException(code, msg);
            }
        }

        internal static int parseDimensionSize(bool recoverOnError, List<Diagnostic> syntaxDiags, string path, Tok token)
        {
            int value = 0;
            // The value must be an INT token between 1 and 10000 inclusive.
            if (!(string.Equals(token.duo, "INT") && int.TryParse(token.dup, out value) && value >= 1 && value <= 10000))
            {
                CoreEngine.ddv(recoverOnError, syntaxDiags, path, token, PrintfModule.PrintFormatToStringThen((PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid dimension size '%s'; expected a positive integer within the supported per-axis limit 1..10000.")).Invoke(token.dup));
                // 1 is returned after reporting so that parsing can go on with a valid size in
                // recovery mode.
                return 1;
            }
            else
            {
                return value;
            }
        }

        internal static void checkDimensionBinding(bool recoverOnError, List<Diagnostic> syntaxDiags, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, string path, Tok token)
        {
            // In ds2/v2 "origin" is refused as a binding name, like the reserved keywords.
            bool originIsOwnerSource = string.Equals(sourceLanguageVersion.contents, "ds2/v2") && (string.Equals(token.duo, "IDENT") && string.Equals(token.dup, "origin"));
            bool reservedIdent = string.Equals(token.duo, "IDENT") && SetModule.Contains(token.dup, reservedNameKeywords);
            if (!string.Equals(token.duo, "IDENT") || (!isKnownNameToken(token) || (originIsOwnerSource || reservedIdent)))
            {
                // The flag is only ever cleared here, so once any binding fails, it stays false
                // for the rest of the parse.
                knownNameSources.contents = false;
            }
            else
            {
            }
            if (!string.Equals(token.duo, "IDENT") || (originIsOwnerSource || reservedIdent))
            {
                CoreEngine.ddv(recoverOnError, syntaxDiags, path, token, PrintfModule.PrintFormatToStringThen((PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid dimension binding '%s'; expected an identifier.")).Invoke(token.dup));
                return;
            }
            else
            {
                return;
            }
        }

        internal static Tok readToken(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, Unit unitVar0)
        {
            if (pos.contents >= toks.Length)
            {
                CoreEngine.reportSyntaxError(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, "DS2-E001", defaultSpecCodeFor("DS2-E001"), "source", "Unexpected end of input", recoveryHintFor(sourceLanguageVersion, "DS2-E001"));
                // At the end of input, a synthetic EOF token with text ";" is returned and pos is
                // not advanced. In recovery mode every later call reports again and returns the
                // same token.
                return new Tok("EOF", ";", 1, 1, 1, 1);
            }
            else
            {
                Tok token = toks[pos.contents];
                pos.contents = pos.contents + 1;
                return token;
            }
        }
    }
}
