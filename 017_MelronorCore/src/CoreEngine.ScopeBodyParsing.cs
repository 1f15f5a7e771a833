/*
 * Parses the statements inside one system or flow scope from a token array, dispatching on each
 * statement's leading keyword. ParseScopeBody moves the shared position reference pos through
 * toks. It hands work declarations to dgp and zone_mutex blocks to ParseZoneMutexDecl, and rejects
 * legacy or misplaced declarations with DS2-E001 diagnostics. Chains of endpoints joined by arrows
 * become causal links or mutex pairs, and lone endpoints ended by ';' are stored in
 * pendingUnaryScopes under the scope key. When recoverOnError is false, several of these errors
 * throw Ds2SyntaxException instead of recording a diagnostic and continuing.
 */
namespace Melronor.Core {
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Reflection;
    using System;
    using System.Text.Json;
    using System.Numerics;
    using System.Collections.Generic;

    public static partial class CoreEngine
    {
        /// <summary>
        /// Maps a single endpoint to the endpoint registered under its name in aliasMap, or returns
        /// the endpoint unchanged when no entry matches or the endpoint is not a SingleEndpoint.
        /// </summary>
        internal static Endpoint ResolveAlias(Dictionary<string, Endpoint> aliasMap, Endpoint ep)
        {
            if (ep is Endpoint.SingleEndpoint single)
            {
                EndpointItem item = single.item;
                // Quotes are stripped only when the ref both starts and ends with one, and Trim
                // removes every leading and trailing quote, so "\"Pump\"" is looked up as Pump
                // while "\"Pump" is looked up exactly as written.
                string name = item.Ref.StartsWith("\"") && item.Ref.EndsWith("\"")
                    ? item.Ref.Trim('"')
                    : item.Ref;
                if (aliasMap.ContainsKey(name))
                {
                    return aliasMap[name];
                }
                return ep;
            }
            return ep;
        }

        /// <summary>
        /// Consumes tokens from pos until the closing '}' of the scope and returns the scope's
        /// works, causal links, mutex pairs and zone mutex declarations as F# lists. Most of the
        /// parameters are shared collectors and flags that are passed through to dgp, dez and the
        /// other parsers. Unary statements are not returned; they are written into
        /// pendingUnaryScopes.
        /// </summary>
        internal static Tuple<FSharpList<WorkDecl>, FSharpList<CausalLink>, FSharpList<MutexPair>, FSharpList<ZoneMutexDecl>> ParseScopeBody(
            string source, bool recoverOnError, bool captureCalls, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines,
            List<ExpressionOrigin> expressionOrigins, List<IoAddressOrigin> ioAddressOrigins,
            Dictionary<Tuple<IoAddressOwner, string>, int> ioAddressOrdinals,
            List<Tuple<Tuple<IoAddressOwner, int>, Tok[]>> outputExprOrigins, FSharpSet<string> ioScalarTypes,
            HashSet<Tuple<int, int>> invalidStExpressions, int[] originalStarts, List<CallNodeSource> capturedCallNodes,
            List<CallEdgeSource> capturedCallEdges, List<CallCaptureIssue> callCaptureIssues,
            List<Tuple<Tuple<string, FSharpOption<string>, string>, FSharpList<int>>> callProjectionOrigins,
            Dictionary<string, Tuple<string, string, FSharpOption<string>, string>> capturedOwnerIdentities,
            Dictionary<Tuple<int, FSharpOption<int>, int>, Tok> workBudgetOrigins,
            Dictionary<Tuple<int, FSharpOption<int>>, Tuple<string, FSharpList<Tuple<int, int, Endpoint, int>>>> pendingUnaryScopes,
            List<StandaloneReference> standaloneReferences, List<Tuple<bool, Tok[]>> rawNameProofSources,
            List<Tuple<int, FSharpOption<int>, int, FSharpOption<int>, string, string, FSharpList<string>, Tuple<Tok[]>>> guardArithmeticOrigins,
            Dictionary<Tuple<int, int>, List<Tuple<Diagnostic, string>>> deferredGuardOperators,
            List<Tuple<Tuple<Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins,
            Dictionary<EndpointItem, string> endpointOrigins, List<Tuple<string, FSharpList<string>>> systemIndexNames,
            FSharpSet<string> callGuardStartKeywords, FSharpRef<int> legacySkipWhenCount, FSharpRef<string> sourceLanguageVersion,
            FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<bool> hasGuardDurationSyntaxError,
            FSharpRef<bool> hasGuardParenRhsSyntaxError, FSharpRef<Tuple<string, FSharpOption<string>>> referenceOwner,
            string projName, string sysName, FSharpOption<string> flowOpt, Tuple<int, FSharpOption<int>> scopeKey)
        {
            // Set before any statement is parsed so the endpoint and work parsers attribute the
            // references they record to this system and flow.
            referenceOwner.contents = new Tuple<string, FSharpOption<string>>(sysName, flowOpt);
            var works = new List<WorkDecl>();
            var links = new List<CausalLink>();
            var unaryStatements = new List<Tuple<int, int, Endpoint, int>>();
            var mutexPairs = new List<MutexPair>();
            var zoneMutexes = new List<ZoneMutexDecl>();
            var aliases = new Dictionary<string, Endpoint>();
            // Location text used in every diagnostic raised here; for example, project P, system S
            // and flow F give "P.S.F", and without a flow the result is "P.S".
            string scopePath = flowOpt == null
                ? $"{projName}.{sysName}"
                : $"{projName}.{sysName}.{flowOpt.Value}";

            // True when the keyword is the last token or the token after it fails dff; when false,
            // the keyword falls through and is parsed as an ordinary endpoint statement.
            bool StatementKeywordStandsAlone() =>
                pos.contents + 1 >= toks.Length || !dff(toks[pos.contents + 1].dup);

            // The loop ends once the closing '}' is matched or pos runs past the last token.
            while (!tryExpectQuiet(toks, pos, "}") && pos.contents < toks.Length)
            {
                FSharpOption<Tok> next = tryPeekToken(toks, pos, null);
                if (next == null)
                {
                    // After the error is reported, continue re-tests the loop condition, which
                    // stops the loop once pos is at or beyond the token count.
                    reportSyntaxError(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, "DS2-E001", defaultSpecCodeFor("DS2-E001"), scopePath, "Unexpected EOF inside block", "Add closing '}'.");
                    continue;
                }
                Tok head = next.Value;
                string keyword = head.dup;

                if (string.Equals(keyword, "work"))
                {
                    readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    // The current works.Count is passed as the zero-based index of the new work
                    // within this scope.
                    works.Add(dgp(source, recoverOnError, captureCalls, syntaxDiags, toks, sourceLines, expressionOrigins, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, invalidStExpressions, originalStarts, capturedCallNodes, capturedCallEdges, callCaptureIssues, callProjectionOrigins, capturedOwnerIdentities, workBudgetOrigins, rawNameProofSources, guardArithmeticOrigins, deferredGuardOperators, referenceOrigins, systemIndexNames, callGuardStartKeywords, legacySkipWhenCount, sourceLanguageVersion, knownNameSources, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, referenceOwner, projName, sysName, flowOpt, scopeKey.Item1, scopeKey.Item2, works.Count));
                    continue;
                }

                if (string.Equals(keyword, "zone_mutex") && StatementKeywordStandsAlone())
                {
                    readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    zoneMutexes.Add(ParseZoneMutexDecl(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null));
                    continue;
                }

                if ((string.Equals(keyword, "alias") || string.Equals(keyword, "call")) && StatementKeywordStandsAlone())
                {
                    // The legacy keyword is consumed before the error is reported, and dev is then
                    // called with pos on the token after it.
                    Tok legacy = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    reportSyntaxError(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, "DS2-E001", defaultSpecCodeFor("DS2-E001"), scopePath,
                        $"Legacy '{legacy.dup}' statement is not allowed in DS2 scope",
                        $"Remove the '{legacy.dup}' statement and declare Works, relations, or calls directly using canonical DSL syntax.");
                    dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    continue;
                }

                // Unlike the legacy case above, the error here is reported while pos still points
                // at the keyword, and only then is the keyword consumed.
                if (string.Equals(keyword, "variable") || string.Equals(keyword, "observe") || string.Equals(keyword, "api"))
                {
                    reportSyntaxError(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, "DS2-E001", defaultSpecCodeFor("DS2-E001"), scopePath,
                        $"'{head.dup}' declarations are not allowed inside a flow; declare them at system scope",
                        "Move variable, observe, and api declarations to the containing system; flow members are Work declarations and relations.");
                    readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    continue;
                }

                if (string.Equals(keyword, "properties") && StatementKeywordStandsAlone())
                {
                    Tok props = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    // The diagnostic takes its span from the keyword token itself; with recovery
                    // off it is still recorded before the exception is thrown.
                    syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", scopePath, props.duq, props.dur, props.dus, props.dut,
                        "Legacy 'properties' block is not allowed in DS2; declare typed variables or observe/IO metadata directly",
                        "Remove the 'properties' statement and model typed state or metadata using canonical DSL declarations."));
                    if (!recoverOnError)
                    {
                        throw new Ds2SyntaxException("DS2-E001", "Legacy 'properties' block is not allowed");
                    }
                    dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    continue;
                }

                // start and end bracket the tokens that dez consumed for the first endpoint and
                // are used to rebuild the statement text.
                int start = pos.contents;
                Endpoint parsed = dez(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, endpointOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null);
                Endpoint first = ResolveAlias(aliases, parsed);
                int end = pos.contents;

                if (tryExpectQuiet(toks, pos, ";"))
                {
                    // links.Count records how many causal links this scope had produced before
                    // this unary statement, which fixes its place among them.
                    unaryStatements.Add(new Tuple<int, int, Endpoint, int>(start, end, first, links.Count));
                    // The copied range runs from start to end-1, clamped to the array; for example
                    // start 10 and end 13 copy tokens 10 to 12, and an empty or inverted range
                    // yields a count of 0.
                    int from = start >= 0 ? start : 0;
                    int to = end - 1 < toks.Length ? end - 1 : toks.Length - 1;
                    int count = to - from + 1 < 0 ? 0 : to - from + 1;
                    Tok[] statementToks = new Tok[count];
                    for (int i = 0; i < count; i++)
                    {
                        statementToks[i] = toks[from + i];
                    }
                    // Tokens of kind STR are skipped, so an "=>" inside a string literal does not
                    // count as an arrow.
                    bool hasTokenArrow = Array.Exists(statementToks, t => !string.Equals(t.duo, "STR") && string.Equals(t.dup, "=>"));

                    // Only a single endpoint in the normal role with no arrow token is recorded as
                    // a standalone reference.
                    if (first is Endpoint.SingleEndpoint single
                        && single.item.Role.Equals(EndpointRole.NormalRole, LanguagePrimitives.GenericEqualityComparer)
                        && !hasTokenArrow)
                    {
                        EndpointItem item = single.item;
                        // When alias resolution left the endpoint unchanged, the text is the
                        // statement's token texts joined without spaces; otherwise it is the
                        // resolved item's Ref.
                        string text = first.Equals(parsed, LanguagePrimitives.GenericEqualityComparer)
                            ? string.Join("", Array.ConvertAll(statementToks, t => t.dup))
                            : item.Ref;
                        standaloneReferences.Add(new StandaloneReference(scopeKey, item.Ref, text, toks[start], toks[end - 1]));
                    }
                    continue;
                }

                // endpoints always holds one more entry than operators, so operator i joins
                // endpoints[i] and endpoints[i+1].
                var endpoints = new List<Endpoint> { first };
                var operators = new List<string>();
                bool more = true;
                bool failed = false;
                while (more && pos.contents < toks.Length)
                {
                    FSharpOption<Tok> opTok = tryPeekToken(toks, pos, null);
                    if (opTok == null)
                    {
                        more = false;
                        continue;
                    }
                    Tok opToken = opTok.Value;
                    string op = opToken.dup;
                    // "->" counts as a forward operator only when the source language version is
                    // exactly "ds2/v2"; in any other version it ends the chain like an unknown
                    // token.
                    bool forward = string.Equals(op, ">") || string.Equals(op, "=>")
                        || (string.Equals(sourceLanguageVersion.contents, "ds2/v2") && string.Equals(op, "->"))
                        || string.Equals(op, "|>") || string.Equals(op, ">|") || string.Equals(op, "=|>")
                        || string.Equals(op, "<|>");
                    if (forward)
                    {
                        operators.Add(readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup);
                        endpoints.Add(ResolveAlias(aliases, dez(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, endpointOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null)));
                    }
                    else if (string.Equals(op, "<") || string.Equals(op, "<|"))
                    {
                        syntaxDiags.Add(new Diagnostic("DS2-E007", defaultSpecCodeFor("DS2-E007"), "error", scopePath, opToken.duq, opToken.dur, opToken.dus, opToken.dut,
                            $"Prohibited reverse arrow '{op}' (Minimal Expressive Completeness violation)",
                            recoveryHintFor(sourceLanguageVersion, "DS2-E007")));
                        if (!recoverOnError)
                        {
                            throw new Ds2SyntaxException("DS2-E001", $"Prohibited reverse arrow '{op}'");
                        }
                        failed = true;
                        more = false;
                        dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    }
                    else
                    {
                        // Any other token ends the chain; the ';' check below then reports it if
                        // it is not the terminator.
                        more = false;
                    }
                }

                if (failed)
                {
                    // The partially parsed chain is discarded so no links or mutex pairs come from
                    // a statement containing a reverse arrow.
                    continue;
                }

                // Reached when the first endpoint was followed by neither ';' nor an operator; if
                // no token is left, the span comes from currentTokenRange and the message says
                // EOF.
                if (operators.Count == 0)
                {
                    FSharpOption<Tok> found = tryPeekToken(toks, pos, null);
                    string got = found == null ? "EOF" : found.Value.dup;
                    Tuple<int, int, int, int> span = found == null
                        ? currentTokenRange(toks, pos, null)
                        : new Tuple<int, int, int, int>(found.Value.duq, found.Value.dur, found.Value.dus, found.Value.dut);
                    syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", scopePath, span.Item1, span.Item2, span.Item3, span.Item4,
                        $"Expected causal operator ('>', '=>', '|>', '=|>', '<|>'), got '{got}'",
                        "Connect endpoints with a valid forward causal operator ('>', '=>', '|>', '=|>')."));
                    if (!recoverOnError)
                    {
                        throw new Ds2SyntaxException("DS2-E001", $"Expected causal operator, got '{got}'");
                    }
                    dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                    continue;
                }

                // The terminating ';' is required only after a chain that contains at least one
                // operator.
                tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
                bool hasMutexOperator = SeqModule.Exists<string>(FSharpFunc<string, bool>.FromConverter(op => string.Equals(op, "<|>")), operators);
                bool hasDirectionalOperator = SeqModule.Exists<string>(FSharpFunc<string, bool>.FromConverter(op => !string.Equals(op, "<|>")), operators);
                // Mixing operators only adds a diagnostic; the loop below still builds both the
                // mutex pairs and the causal links from the statement.
                if (hasMutexOperator && hasDirectionalOperator)
                {
                    Tuple<int, int, int, int> span = currentTokenRange(toks, pos, null);
                    syntaxDiags.Add(new Diagnostic("DS2-E007", defaultSpecCodeFor("DS2-E007"), "error", scopePath, span.Item1, span.Item2, span.Item3, span.Item4,
                        "Cannot mix mutual exclusion operator '<|>' with directional causal operators ('>', '|>', '=>', '=|>') in the same statement",
                        recoveryHintFor(sourceLanguageVersion, "DS2-E007")));
                }

                // For example, "A > B => C" gives operators [">", "=>"] and endpoints [A, B, C],
                // producing PureStart A to B and TokenStart B to C.
                for (int i = 0; i < operators.Count; i++)
                {
                    string op = operators[i];
                    Endpoint left = endpoints[i];
                    Endpoint right = endpoints[i + 1];
                    if (string.Equals(op, "<|>"))
                    {
                        // Each item on the left is paired with each item on the right, so a left
                        // side with refs X and Y and a right side with Z yield the pairs (X, Z)
                        // and (Y, Z).
                        foreach (EndpointItem leftItem in left.Items)
                        {
                            foreach (EndpointItem rightItem in right.Items)
                            {
                                mutexPairs.Add(new MutexPair(leftItem.Ref, rightItem.Ref));
                            }
                        }
                    }
                    else
                    {
                        // "=>" and "->" both map to TokenStart, while ">" and ">|" map to
                        // PureStart and PureReset respectively.
                        CausalOp kind;
                        switch (op)
                        {
                            case ">":
                                kind = CausalOp.PureStart;
                                break;
                            case "=>":
                            case "->":
                                kind = CausalOp.TokenStart;
                                break;
                            case "|>":
                                kind = CausalOp.ExplicitReset;
                                break;
                            case ">|":
                                kind = CausalOp.PureReset;
                                break;
                            case "=|>":
                                kind = CausalOp.TokenReset;
                                break;
                            default:
                                kind = CausalOp.PureStart;
                                break;
                        }
                        links.Add(new CausalLink(kind, left, right));
                    }
                }
            }

            // The entry for scopeKey is replaced rather than merged, so parsing the same scope key
            // again keeps only the latest unary statements.
            pendingUnaryScopes[scopeKey] = new Tuple<string, FSharpList<Tuple<int, int, Endpoint, int>>>(scopePath, SeqModule.ToList(unaryStatements));
            return new Tuple<FSharpList<WorkDecl>, FSharpList<CausalLink>, FSharpList<MutexPair>, FSharpList<ZoneMutexDecl>>(
                SeqModule.ToList(works),
                SeqModule.ToList(links),
                SeqModule.ToList(mutexPairs),
                SeqModule.ToList(zoneMutexes));
        }

        /// <summary>
        /// Reports whether verStr equals any entry of xs1 using ordinal string comparison; the
        /// value e is not consulted, and an empty list gives false.
        /// </summary>
        internal static bool IsListedVersion<T>(string verStr, T e, FSharpList<string> xs1)
        {
            // An F# list ends in an empty cell whose TailOrNull is null, so the loop visits each
            // non-empty cell and reads its head.
            for (FSharpList<string> rest = xs1; rest.TailOrNull != null; rest = rest.TailOrNull)
            {
                if (string.Equals(verStr, rest.HeadOrDefault))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any name in effActives equals sn exactly, with a case-sensitive comparison; an
        /// empty list gives false.
        /// </summary>
        internal static bool HasActiveMatch(FSharpList<string> effActives, string sn)
        {
            return ListModule.Exists<string>(FSharpFunc<string, bool>.FromConverter(name => string.Equals(name, sn)), effActives);
        }

        /// <summary>
        /// True when every token's kind is INT or IDENT; ForAll returns true for an empty list.
        /// </summary>
        internal static bool AllIndexTokensMatch(FSharpList<Tok> idxs)
        {
            return ListModule.ForAll<Tok>(FSharpFunc<Tok, bool>.FromConverter(t => string.Equals(t.duo, "INT") || string.Equals(t.duo, "IDENT")), idxs);
        }
    }
}
