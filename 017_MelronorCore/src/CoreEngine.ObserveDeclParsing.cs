/*
 * Parses one observe declaration from the shared token stream and advances the shared position
 * `pos` past it. It reads a name, an optional `: type` and an optional `at "..."` address, then
 * takes one of three forms: an `= target` alias, a `{ ... }` predicate block, or a bare
 * declaration ended by `;`. Problems are passed to dhv or dhw with a DS2 code, the offending token
 * and a hint. Some of them, such as the alias `:`-type origin, the address origin and the block's
 * input I/O spec, are also appended to the caller's shared lists. The result is an ObserveDecl
 * holding the name, the resolved type, the address (if any) and the expression text (if any).
 */
using System;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Expects `pos` to point at the observe name, so any leading keyword must already be
        /// consumed. `systemIndex` and `observeIndex` identify this declaration in the origin lists
        /// it fills and in the owner it gives to recorded I/O addresses. `sysPath` is passed to
        /// every diagnostic as the file argument and prefixes the `sysPath.name` context strings.
        /// </summary>
        internal static ObserveDecl dhx(bool recoverOnError, System.Collections.Generic.List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, System.Collections.Generic.List<CoreEngine.IoAddressOrigin> ioAddressOrigins, System.Collections.Generic.Dictionary<System.Tuple<CoreEngine.IoAddressOwner, string>, int> ioAddressOrdinals, System.Collections.Generic.List<System.Tuple<System.Tuple<CoreEngine.IoAddressOwner, int>, CoreEngine.Tok[]>> outputExprOrigins, FSharpSet<string> ioScalarTypes, System.Collections.Generic.List<System.Tuple<int, int, bool, CoreEngine.Tok[]>> observeTypeOrigins, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, string sysPath, int systemIndex, int observeIndex)
        {
            // Peeks without consuming, so the name parse below still sees this token. It is kept
            // so the bare-declaration error can point at the start of the declaration; when no
            // token is left, a fixed token is built so that error still has one to point at.
            var observeStartOpt = tryPeekToken(toks, pos, null);
            var observeStartTok = observeStartOpt != null ? observeStartOpt.Value : new CoreEngine.Tok("IDENT", "", 1, 1, 1, 1);
            var name = parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
            // Every observe defaults to `bool`. `observeTypeExplicit` records whether `: type` was
            // written; the block-form check and the `observeTypeOrigins` entry both read it.
            var observeType = "bool";
            var observeTypeExplicit = false;
            Microsoft.FSharp.Core.FSharpOption<CoreEngine.Tok> explicitObserveTypeTok = null;
            // tryExpectQuiet consumes the token only when it matches, which is why later branches
            // can read the matched token at `pos - 1`.
            if (tryExpectQuiet(toks, pos, ":"))
            {
                observeTypeExplicit = true;
                var tyTok = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                explicitObserveTypeTok = Microsoft.FSharp.Core.FSharpOption<CoreEngine.Tok>.Some(tyTok);
                // The type text is kept even when it fails the check below. Invalid names still
                // reach the returned ObserveDecl, with the error only recorded.
                observeType = tyTok.dup;
                // Membership is tested against the caller's `ioScalarTypes` set, not a fixed list;
                // the hint text names bool, int32, float32 and string.
                if (!SetModule.Contains<string>(observeType, ioScalarTypes))
                {
                    var recover = recoverOnError;
                    var diagnostics = syntaxDiags;
                    var file = sysPath;
                    var name_2 = name;
                    var code = "DS2-E001";
                    var tok = tyTok;
                    var funcLog = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Invalid observe type '%s' for '%s'"));
                    // The message format takes two strings, filled with the type first and the
                    // observe name second, for example "Invalid observe type 'int8' for 'Door'".
                    dhv(recover, diagnostics, file, name_2, code, tok, FSharpFunc<string, string>.InvokeFast<string>(funcLog, observeType, name), "Use one scalar type: bool, int32, float32, or string.");
                }
            }
            Microsoft.FSharp.Core.FSharpOption<string> outputAddress = null;
            Microsoft.FSharp.Core.FSharpOption<CoreEngine.Tok> atTok = null;
            if (tryExpectQuiet(toks, pos, "at"))
            {
                // The `at` token has just been consumed, so it sits at `pos - 1`. It is kept only
                // so the block-form error can point at it.
                atTok = Microsoft.FSharp.Core.FSharpOption<CoreEngine.Tok>.Some(toks[pos.contents - 1]);
                var atStringTok = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                // The address must be a token whose duo is "STR". When it is not, the error is
                // reported but the token text is still taken as the address below.
                if (!string.Equals(atStringTok.duo, "STR"))
                {
                    var recover_1 = recoverOnError;
                    var diagnostics_1 = syntaxDiags;
                    var file_1 = sysPath;
                    var name_3 = name;
                    var code_1 = "DS2-E001";
                    var tok_1 = atStringTok;
                    var funcLog_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Observe '%s' address must be a quoted string literal"));
                    var msg_1 = funcLog_1.Invoke(name_3);
                    dhv(recover_1, diagnostics_1, file_1, name_3, code_1, tok_1, msg_1, "Quote the external I/O address in double quotes.");
                }
                // Trim('"') strips every leading and trailing double quote, so a token `"DI0"`
                // yields the address DI0.
                outputAddress = Microsoft.FSharp.Core.FSharpOption<string>.Some(atStringTok.dup.Trim('"'));
                // The address origin is recorded with an observe owner built from `systemIndex`
                // and `observeIndex`, so later address checks can trace the address back to this
                // observe.
                recordAddressOrigin(ioAddressOrigins, sourceLanguageVersion, CoreEngine.IoAddressOwner.NewObserveIoAddress(systemIndex, observeIndex), atStringTok);
            }
            Microsoft.FSharp.Core.FSharpOption<string> expr = null;
            // Alias form. It is tried before the block form, so an `=` followed by `{` is parsed
            // as an alias expression.
            if (tryExpectQuiet(toks, pos, "="))
            {
                // The `=` token is kept so an empty target has a location to report.
                var equalsTok = toks[pos.contents - 1];
                var exprStart = pos.contents;
                // parseUntilSemicolonOrBrace advances `pos`. The expression text comes from the
                // parser, while `exprToks` below is cut from the raw tokens for validation and
                // origin tracking.
                expr = Microsoft.FSharp.Core.FSharpOption<string>.Some(parseUntilSemicolonOrBrace(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, null));
                // The token just before the new `pos` is treated as the terminator and left out.
                // Example: `=` at 5 with `A . B ;` at 6..9 gives exprStart 6, `pos` 10, last 9, so
                // tokens 6..8 are sliced.
                var last = pos.contents - 1;
                CoreEngine.Tok[] exprToks;
                // When `last` equals `exprStart`, only the terminator was consumed, so the target
                // is empty.
                if (last > exprStart)
                {
                    var i = exprStart;
                    var j = last - 1;
                    var arrayLength = toks.Length;
                    var zero = 0;
                    var ii = i < zero ? zero : i;
                    // Both slice bounds are clamped to the array, and the count is floored at
                    // zero, so an end near the array edge cannot index outside `toks`.
                    var jj = j < zero + arrayLength - 1 ? j : zero + arrayLength - 1;
                    var count = jj - ii + 1;
                    var count_1 = count >= 0 ? count : 0;
                    var count_2 = count_1;
                    var array = new CoreEngine.Tok[count_2];
                    var index = 0;
                    while (index < count_2)
                    {
                        var i_1 = index;
                        array[i_1] = toks[ii + i_1];
                        index = index + 1;
                    }
                    exprToks = array;
                }
                else
                {
                    exprToks = new CoreEngine.Tok[0];
                }
                // An empty target is reported at the `=` token. The parse still continues, and the
                // origin entry below is added with an empty token array.
                if (exprToks.Length == 0)
                {
                    var recover_2 = recoverOnError;
                    var diagnostics_2 = syntaxDiags;
                    var file_2 = sysPath;
                    var name_4 = name;
                    var code_2 = "DS2-E001";
                    var tok_2 = equalsTok;
                    var funcLog_2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Empty alias target in observe '%s'"));
                    var msg_2 = funcLog_2.Invoke(name_4);
                    dhv(recover_2, diagnostics_2, file_2, name_4, code_2, tok_2, msg_2, "Specify a valid target QName after '='.");
                }
                else
                {
                    Microsoft.FSharp.Core.FSharpOption<FSharpList<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>> segments;
                    // parseIndexedSegments returns null when the tokens do not form a segmented
                    // name. Otherwise it returns one pair per segment: a head token and its list
                    // of index tokens.
                    if ((segments = parseIndexedSegments(exprToks, null)) != null)
                    {
                        var parts = segments.Value;
                        // MapIndexed pairs each segment with its position, and TryPick stops at
                        // the first segment whose head is an IDENT that is reserved in the current
                        // language version. A `variable` head is exempt only as segment 0 of a
                        // multi-segment target. So `variable.X` passes, while a lone `variable` is
                        // flagged if it is reserved. Only the first offending segment is reported.
                        var reserved = ListModule.TryPick<Tuple<int, CoreEngine.Tok, FSharpList<CoreEngine.Tok>>, CoreEngine.Tok>(FSharpFunc<Tuple<int, CoreEngine.Tok, FSharpList<CoreEngine.Tok>>, FSharpOption<CoreEngine.Tok>>.FromConverter(part => string.Equals(part.Item2.Kind, "IDENT") && isReservedKeyword(sourceLanguageVersion.contents, part.Item2.Val) && !(part.Item1 == 0 && string.Equals(part.Item2.Val, "variable") && parts.Length > 1) ? FSharpOption<CoreEngine.Tok>.Some(part.Item2) : null), ListModule.MapIndexed<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>, Tuple<int, CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>(FSharpFunc<int, FSharpFunc<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>, Tuple<int, CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>>.FromConverter(partIndex => FSharpFunc<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>, Tuple<int, CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>.FromConverter(part => new Tuple<int, CoreEngine.Tok, FSharpList<CoreEngine.Tok>>(partIndex, part.Item1, part.Item2))), parts));
                        if (reserved != null)
                        {
                            var reservedTok = reserved.Value;
                            var recover_3 = recoverOnError;
                            var diagnostics_3 = syntaxDiags;
                            var file_3 = sysPath;
                            var name_6 = name;
                            var code_3 = "DS2-E001";
                            var tok_3 = reservedTok;
                            var funcLog_3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Reserved keyword '%s' cannot be used unquoted in observe '%s' target"));
                            // The message is filled with the keyword token's dup first and the
                            // observe name second.
                            var msg_3 = FSharpFunc<string, string>.InvokeFast<string>(funcLog_3, reservedTok.dup, name);
                            dhv(recover_3, diagnostics_3, file_3, name_6, code_3, tok_3, msg_3, "Quote non-identifier names or reference a valid declared target.");
                        }
                    }
                    else
                    {
                        var recover_4 = recoverOnError;
                        var diagnostics_4 = syntaxDiags;
                        var file_4 = sysPath;
                        var name_8 = name;
                        var code_4 = "DS2-E001";
                        // Reached only when `exprToks` is non-empty, so index 0 exists. The error
                        // points at the first target token.
                        var tok_4 = exprToks[0];
                        var funcLog_4 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid alias target expression in observe '%s'"));
                        var msg_4 = funcLog_4.Invoke(name_8);
                        dhv(recover_4, diagnostics_4, file_4, name_8, code_4, tok_4, msg_4, "Observe '=' expects a qualified name reference.");
                    }
                }
                // Added for every alias form, whether or not its target was valid, with the
                // explicit-type flag and the sliced target tokens.
                observeTypeOrigins.Add(new Tuple<int, int, bool, CoreEngine.Tok[]>(systemIndex, observeIndex, observeTypeExplicit, exprToks));
            }
            else if (tryExpectQuiet(toks, pos, "{"))
            {
                // The `{` just consumed is kept as the fallback location for block diagnostics and
                // for the missing-input error.
                var blockBraceTok = toks[pos.contents - 1];
                // An address set before the `{` is reported via dhw. It defaults to the `at` token
                // and falls back to the brace. It is then cleared, so a block-form result never
                // carries a top-level address.
                if (atTok != null || outputAddress != null)
                {
                    dhw(recoverOnError, syntaxDiags, sysPath, name, "DS2-E001", Microsoft.FSharp.Core.Operators.DefaultArg<CoreEngine.Tok>(atTok, blockBraceTok), PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Block-form observe '%s' cannot declare a top-level 'at' address before '{ ... }' (EBNF ObserveDecl); declare the hardware channel inside 'input ... at \"...\";'")).Invoke(name), "Remove top-level 'at \"...\"' before '{ ... }' and place the physical channel inside 'input <type> at \"...\" == <value>;'.");
                    outputAddress = null;
                }
                // Only valid scalar types other than bool are flagged here. Invalid type names
                // were already reported after `:`, so this avoids a second error on the same
                // token.
                if (observeTypeExplicit && SetModule.Contains<string>(observeType, ioScalarTypes) && !string.Equals(observeType, "bool"))
                {
                    var recover_5 = recoverOnError;
                    var diagnostics_5 = syntaxDiags;
                    var file_5 = sysPath;
                    var name_10 = name;
                    var code_5 = "DS2-E020";
                    var tok_5 = Microsoft.FSharp.Core.Operators.DefaultArg<CoreEngine.Tok>(explicitObserveTypeTok, blockBraceTok);
                    var funcLog_5 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Block-form observe '%s' explicitly declares '%s' but a sensor predicate block always produces 'bool'"));
                    var msg_5 = FSharpFunc<string, string>.InvokeFast<string>(funcLog_5, name, observeType);
                    dhw(recover_5, diagnostics_5, file_5, name_10, code_5, tok_5, msg_5, "Change the declared type to ': bool' or omit ': <type>' on block-form 'observe Name { input ...; }'.");
                }
                // Forced after the check, so a block always returns type `bool` whatever was
                // declared.
                observeType = "bool";
                // `stmts` gathers each accepted statement's text with a trailing `;`. The three
                // counters allow at most one of each keyword, and duplicates are reported on every
                // occurrence after the first.
                var stmts = new System.Collections.Generic.List<string>();
                var inputCount = 0;
                var contactCount = 0;
                var sensingCount = 0;
                // The `}` test comes first and consumes the brace when present. The end-of-tokens
                // test stops the loop if the brace is missing; this loop reports nothing for that
                // case.
                while (!tryExpectQuiet(toks, pos, "}") && (pos.contents < toks.Length))
                {
                    // Stray semicolons between statements are consumed and skipped.
                    if (tryExpectQuiet(toks, pos, ";"))
                    {
                        continue;
                    }
                    var n = pos.contents;
                    var stmtRaw = parseUntilSemicolonOrBrace(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, null);
                    // `stmtEnd` is the last statement token, not counting a trailing `;`. Example:
                    // `contact no ;` at 20..22 leaves `pos` 23 with `;` at 22, so stmtEnd is 21.
                    // If the parse stopped before a `}`, the token at `pos - 1` is already the
                    // last one.
                    var stmtEnd = pos.contents > n && string.Equals(toks[pos.contents - 1].dup, ";") ? pos.contents - 2 : pos.contents - 1;
                    // When the parse consumed no tokens before `n`, stmtEnd is below `n` and no
                    // statement is recorded.
                    if (stmtEnd >= n)
                    {
                        // The first token picks the statement kind. `clauseToks` holds the tokens
                        // after it, up to `stmtEnd`, and is empty for a one-word statement.
                        var head = toks[n];
                        CoreEngine.Tok[] clauseToks;
                        if (stmtEnd > n)
                        {
                            var i_1 = n + 1;
                            var j_1 = stmtEnd;
                            var arrayLength_1 = toks.Length;
                            var zero_1 = 0;
                            var ii_1 = i_1 < zero_1 ? zero_1 : i_1;
                            var jj_1 = j_1 < zero_1 + arrayLength_1 - 1 ? j_1 : zero_1 + arrayLength_1 - 1;
                            var count_3 = jj_1 - ii_1 + 1;
                            var count_4 = count_3 >= 0 ? count_3 : 0;
                            var count_5 = count_4;
                            var array_1 = new CoreEngine.Tok[count_5];
                            var index_1 = 0;
                            while (index_1 < count_5)
                            {
                                var i_2 = index_1;
                                array_1[i_2] = toks[ii_1 + i_2];
                                index_1 = index_1 + 1;
                            }
                            clauseToks = array_1;
                        }
                        else
                        {
                            clauseToks = new CoreEngine.Tok[0];
                        }
                        var kw = head.dup;
                        if (string.Equals(kw, "input"))
                        {
                            // The duplicate is reported, but its text is still validated and
                            // appended to `stmts`.
                            inputCount += 1;
                            if (inputCount > 1)
                            {
                                var recover_6 = recoverOnError;
                                var diagnostics_6 = syntaxDiags;
                                var file_6 = sysPath;
                                var name_12 = name;
                                var code_6 = "DS2-E003";
                                var tok_6 = head;
                                var funcLog_6 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Duplicate 'input' statement in observe '%s'"));
                                var msg_6 = funcLog_6.Invoke(name);
                                dhv(recover_6, diagnostics_6, file_6, name_12, code_6, tok_6, msg_6, recoveryHintFor(sourceLanguageVersion, "DS2-E003"));
                            }
                            string normalizedInputStmt;
                            // Under "ds2/v2", the text is rebuilt by normalizeExprTokens from the
                            // statement's tokens `n..stmtEnd`, including the `input` keyword and
                            // excluding the `;`. Other versions keep the parser's raw text.
                            if (string.Equals(sourceLanguageVersion.contents, "ds2/v2"))
                            {
                                var contextRef = sourceLanguageVersion;
                                var toks_1 = toks;
                                var i_3 = n;
                                var j_2 = stmtEnd;
                                var arrayLength_2 = toks_1.Length;
                                var zero_2 = 0;
                                var ii_2 = i_3 < zero_2 ? zero_2 : i_3;
                                var jj_2 = j_2 < zero_2 + arrayLength_2 - 1 ? j_2 : zero_2 + arrayLength_2 - 1;
                                var count_6 = jj_2 - ii_2 + 1;
                                var count_7 = count_6 >= 0 ? count_6 : 0;
                                var count_8 = count_7;
                                var array_2 = new CoreEngine.Tok[count_8];
                                var toks_2 = toks_1;
                                var index_2 = 0;
                                while (index_2 < count_8)
                                {
                                    var i_4 = index_2;
                                    array_2[i_4] = toks_2[ii_2 + i_4];
                                    index_2 = index_2 + 1;
                                }
                                normalizedInputStmt = normalizeExprTokens(contextRef, array_2);
                            }
                            else
                            {
                                normalizedInputStmt = stmtRaw;
                            }
                            var normalizedInputStmt_1 = normalizedInputStmt;
                            var recover_7 = recoverOnError;
                            var diagnostics_7 = syntaxDiags;
                            var sourceLines_2 = sourceLines;
                            var ioAddressOrigins_2 = ioAddressOrigins;
                            var ioAddressOrdinals_2 = ioAddressOrdinals;
                            var outputExprOrigins_1 = outputExprOrigins;
                            var ioScalarTypes_3 = ioScalarTypes;
                            var sourceLanguageVersion_4 = sourceLanguageVersion;
                            // The input's address is owned by this observe, through the same owner
                            // form as a top-level `at` address.
                            var owner = CoreEngine.IoAddressOwner.NewObserveIoAddress(systemIndex, observeIndex);
                            var fragment = "input";
                            var stmt = normalizedInputStmt_1 + ";";
                            // This slice runs to `pos - 1`, so unlike `clauseToks` it includes the
                            // terminating `;` when one was consumed. Together with the statement
                            // text and `;`, it goes to recordIoSpec under the fragment name
                            // "input".
                            var k = pos.contents - 1;
                            var toks_3 = toks;
                            var arrayLength_3 = toks_3.Length;
                            var zero_3 = 0;
                            var ii_3 = n < zero_3 ? zero_3 : n;
                            var jj_3 = k < zero_3 + arrayLength_3 - 1 ? k : zero_3 + arrayLength_3 - 1;
                            var count_9 = jj_3 - ii_3 + 1;
                            var count_10 = count_9 >= 0 ? count_9 : 0;
                            var count_11 = count_10;
                            var array_3 = new CoreEngine.Tok[count_11];
                            var stmt_1 = stmt;
                            var fragment_1 = fragment;
                            var owner_1 = owner;
                            var sourceLanguageVersion_5 = sourceLanguageVersion_4;
                            var ioScalarTypes_4 = ioScalarTypes_3;
                            var outputExprOrigins_2 = outputExprOrigins_1;
                            var ioAddressOrdinals_3 = ioAddressOrdinals_2;
                            var ioAddressOrigins_3 = ioAddressOrigins_2;
                            var sourceLines_3 = sourceLines_2;
                            var diagnostics_8 = diagnostics_7;
                            var recoverOnError_1 = recover_7;
                            var toks_4 = toks_3;
                            var index_3 = 0;
                            while (index_3 < count_11)
                            {
                                var i_5 = index_3;
                                array_3[i_5] = toks_4[ii_3 + i_5];
                                index_3 = index_3 + 1;
                            }
                            // This call comes before validation, so even an input that is reported
                            // invalid below still has its I/O spec recorded.
                            recordIoSpec(recoverOnError_1, diagnostics_8, sourceLines_3, ioAddressOrigins_3, ioAddressOrdinals_3, outputExprOrigins_2, ioScalarTypes_4, sourceLanguageVersion_5, owner_1, fragment_1, stmt_1, array_3);
                            // Only the success flag is used here. A statement that fails this
                            // check is still accepted when isBareInputBody accepts its clause
                            // tokens.
                            var tuple = parseGuardedSignalLine(ioScalarTypes, sourceLanguageVersion, false, false, SetModule.Empty<string>(), head, clauseToks);
                            var ok = tuple.Item1;
                            if (!ok && !isBareInputBody(ioScalarTypes, sourceLanguageVersion, clauseToks))
                            {
                                var sourceLines_4 = sourceLines;
                                var ioScalarTypes_5 = ioScalarTypes;
                                var sourceLanguageVersion_6 = sourceLanguageVersion;
                                var funcLog_7 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
                                // A specific comparison diagnostic is tried first, with a
                                // `sysPath.name` path and an `observe 'name'` label. Only when it
                                // returns none is the generic message below used.
                                var diagOpt = CoreEngine.inputComparisonDiagnostic(sourceLines_4, ioScalarTypes_5, sourceLanguageVersion_6, FSharpFunc<string, string>.InvokeFast<string>(funcLog_7, sysPath, name), PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("observe '%s'")).Invoke(name), false, SetModule.Empty<string>(), clauseToks);
                                if (diagOpt != null)
                                {
                                    var q = diagOpt.Value;
                                    // This diagnostic is added directly rather than through dhv.
                                    // When recovery is off, it is raised as DS2-E001 with its
                                    // message, whatever code the diagnostic itself carries.
                                    syntaxDiags.Add(q);
                                    if (!recoverOnError)
                                    {
                                        throw new Ds2SyntaxException("DS2-E001", q.Message);
                                    }
                                }
                                else
                                {
                                    var recover_8 = recoverOnError;
                                    var diagnostics_9 = syntaxDiags;
                                    var file_7 = sysPath;
                                    var name_14 = name;
                                    var code_7 = "DS2-E001";
                                    var tok_7 = head;
                                    var funcLog_8 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid 'input' statement in observe '%s'"));
                                    var msg_7 = funcLog_8.Invoke(name);
                                    dhv(recover_8, diagnostics_9, file_7, name_14, code_7, tok_7, msg_7, "Use canonical typed input comparison or collection syntax.");
                                }
                            }
                            // The normalized text is appended even after an error, so the block
                            // expression always lists every input statement it read.
                            stmts.Add(normalizedInputStmt_1 + ";");
                        }
                        else if (string.Equals(kw, "contact"))
                        {
                            contactCount += 1;
                            if (contactCount > 1)
                            {
                                var recover_9 = recoverOnError;
                                var diagnostics_10 = syntaxDiags;
                                var file_8 = sysPath;
                                var name_16 = name;
                                var code_8 = "DS2-E003";
                                var tok_8 = head;
                                var funcLog_9 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Duplicate 'contact' statement in observe '%s'"));
                                var msg_9 = funcLog_9.Invoke(name);
                                dhv(recover_9, diagnostics_10, file_8, name_16, code_8, tok_8, msg_9, recoveryHintFor(sourceLanguageVersion, "DS2-E003"));
                            }
                            // Item2 of the result is the token the error points at when the
                            // contact clause is invalid.
                            var tuple_1 = parseGuardedSignalLine(ioScalarTypes, sourceLanguageVersion, false, false, SetModule.Empty<string>(), head, clauseToks);
                            var ok_1 = tuple_1.Item1;
                            var targetTok_1 = tuple_1.Item2;
                            if (!ok_1)
                            {
                                var recover_10 = recoverOnError;
                                var diagnostics_11 = syntaxDiags;
                                var file_9 = sysPath;
                                var name_18 = name;
                                var code_9 = "DS2-E001";
                                var tok_9 = targetTok_1;
                                var funcLog_10 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid 'contact' statement in observe '%s'"));
                                var msg_10 = funcLog_10.Invoke(name);
                                dhv(recover_10, diagnostics_11, file_9, name_18, code_9, tok_9, msg_10, "Use 'contact no|nc|rise|fall;'.");
                            }
                            // Contact and sensing statements keep the parser's raw text; only
                            // `input` is normalized.
                            stmts.Add(stmtRaw + ";");
                        }
                        else if (string.Equals(kw, "sensing"))
                        {
                            sensingCount += 1;
                            if (sensingCount > 1)
                            {
                                var recover_11 = recoverOnError;
                                var diagnostics_12 = syntaxDiags;
                                var file_10 = sysPath;
                                var name_20 = name;
                                var code_10 = "DS2-E003";
                                var tok_10 = head;
                                var funcLog_11 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Duplicate 'sensing' statement in observe '%s'"));
                                var msg_11 = funcLog_11.Invoke(name);
                                dhv(recover_11, diagnostics_12, file_10, name_20, code_10, tok_10, msg_11, recoveryHintFor(sourceLanguageVersion, "DS2-E003"));
                            }
                            var tuple_2 = parseGuardedSignalLine(ioScalarTypes, sourceLanguageVersion, false, false, SetModule.Empty<string>(), head, clauseToks);
                            var ok_2 = tuple_2.Item1;
                            var targetTok_2 = tuple_2.Item2;
                            if (!ok_2)
                            {
                                // A clause of exactly `latch` gets its own DS2-E004 message. Any
                                // other failed sensing clause gets DS2-E001, but still with the
                                // DS2-E004 recovery hint.
                                if (clauseToks.Length == 1 && string.Equals(clauseToks[0].dup, "latch"))
                                {
                                    var recover_12 = recoverOnError;
                                    var diagnostics_13 = syntaxDiags;
                                    var file_11 = sysPath;
                                    var name_22 = name;
                                    var code_11 = "DS2-E004";
                                    var tok_11 = clauseToks[0];
                                    var msg_12 = "sensing latch requires explicit DurationLit T";
                                    dhv(recover_12, diagnostics_13, file_11, name_22, code_11, tok_11, msg_12, recoveryHintFor(sourceLanguageVersion, "DS2-E004"));
                                }
                                else
                                {
                                    var recover_13 = recoverOnError;
                                    var diagnostics_14 = syntaxDiags;
                                    var file_12 = sysPath;
                                    var name_24 = name;
                                    var code_12 = "DS2-E001";
                                    var tok_12 = targetTok_2;
                                    var funcLog_12 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid 'sensing' statement in observe '%s'"));
                                    var msg_13 = funcLog_12.Invoke(name);
                                    dhv(recover_13, diagnostics_14, file_12, name_24, code_12, tok_12, msg_13, recoveryHintFor(sourceLanguageVersion, "DS2-E004"));
                                }
                            }
                            else if (clauseToks.Length >= 2 && string.Equals(clauseToks[1].duo, "DUR"))
                            {
                                var recover_14 = recoverOnError;
                                var diagnostics_15 = syntaxDiags;
                                var contextRef_1 = sourceLanguageVersion;
                                var tok_13 = clauseToks[1];
                                var funcLog_13 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
                                dfd(recover_14, diagnostics_15, contextRef_1, tok_13, FSharpFunc<string, string>.InvokeFast<string>(funcLog_13, sysPath, name));
                            }
                            stmts.Add(stmtRaw + ";");
                        }
                        else
                        {
                            // Any other leading keyword is reported at that keyword. The statement
                            // is not added to `stmts`, and no counter changes.
                            var recover_15 = recoverOnError;
                            var diagnostics_16 = syntaxDiags;
                            var file_13 = sysPath;
                            var name_26 = name;
                            var code_13 = "DS2-E001";
                            var tok_14 = head;
                            var funcLog_14 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Unexpected statement '%s' in observe '%s' block"));
                            var msg_14 = FSharpFunc<string, string>.InvokeFast<string>(funcLog_14, head.dup, name);
                            dhv(recover_15, diagnostics_16, file_13, name_26, code_13, tok_14, msg_14, "Observe block accepts only 1..1 'input' and 0..1 'contact' or 'sensing'.");
                        }
                    }
                }
                // A block with no `input` is reported at its opening brace. Duplicates were
                // already reported as each one appeared, so only the zero case is checked here.
                if (inputCount == 0)
                {
                    var recover_16 = recoverOnError;
                    var diagnostics_17 = syntaxDiags;
                    var file_14 = sysPath;
                    var name_28 = name;
                    var code_14 = "DS2-E003";
                    var tok_15 = blockBraceTok;
                    var funcLog_15 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Observe block '%s' requires exactly one 'input' statement"));
                    var msg_15 = funcLog_15.Invoke(name);
                    dhv(recover_16, diagnostics_17, file_14, name_28, code_14, tok_15, msg_15, recoveryHintFor(sourceLanguageVersion, "DS2-E003"));
                }
                // The statements are joined with single spaces and wrapped in braces. Example:
                // `input X;` and `contact no;` become `{ input X; contact no; }`.
                expr = Microsoft.FSharp.Core.FSharpOption<string>.Some(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("{ %s }")).Invoke(String.Join(" ", stmts)));
            }
            else
            {
                // Bare form. The closing `;` is required through tryExpect, which receives the
                // diagnostics list, unlike the quiet probes above.
                tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
                // A bare declaration is accepted only with an `at` address, so `observe N : int32
                // at "...";` passes while `observe N;` is reported at the declaration's start
                // token.
                if (outputAddress == null)
                {
                    var recover_17 = recoverOnError;
                    var diagnostics_18 = syntaxDiags;
                    var file_15 = sysPath;
                    var name_30 = name;
                    var code_15 = "DS2-E001";
                    var tok_16 = observeStartTok;
                    var funcLog_16 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Bare observe declaration '%s' requires '= target;', '{ input ...; }', or ': <type> at \"...\"'"));
                    var msg_16 = funcLog_16.Invoke(name);
                    dhv(recover_17, diagnostics_18, file_15, name_30, code_15, tok_16, msg_16, "Provide an alias target, predicate block, or external typed address.");
                }
            }
            // `expr` is null for the bare form, and `outputAddress` is null for the block form and
            // whenever no `at` was written. The type is "bool" unless an explicit type was given
            // on a non-block form.
            return new ObserveDecl(name, observeType, outputAddress, expr);
        }
    }
}
