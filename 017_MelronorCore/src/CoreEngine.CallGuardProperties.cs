/*
 * Validates and records the clauses of a Call guard block, collecting errors into the shared
 * syntaxDiags list. dgf maps guard tokens to expression tokens, parses them and returns the
 * formatted expression. dgh reports a repeated single-slot property. dgj checks one keyword/body
 * clause with parseGuardedSignalLine and, if it passes, writes the I/O spec text, contact pin and
 * action or sensing policy into the lists and FSharpRef cells its caller passes in. In every
 * method, recoverOnError decides whether an error is only recorded or also thrown, so callers must
 * hold these collections across all clauses of one block.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Returns the canonical text of the parsed expression on success; on a parse failure it
        /// returns the unparsed text only when recoverOnError is true, and otherwise throws.
        /// </summary>
        internal static string dgf(bool recoverOnError, List<Diagnostic> syntaxDiags, HashSet<Tuple<int, int>> invalidStExpressions, string wPath, FSharpOption<Tok> eqTokOpt, string text, Tok[] tokens, FSharpRef<string> sourceLanguageVersion, Unit unitVar)
        {
            if (tokens == null)
                throw new ArgumentNullException("array");
            GuardExpressions.Token[] mapped = new GuardExpressions.Token[tokens.Length];
            for (int i = 0; i < mapped.Length; i++)
                mapped[i] = expressionToken(tokens[i]);
            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> result = GuardExpressions.parseTokens(false, mapped);
            if (!result.IsError)
                return GuardExpressions.format(false, result.ResultValue.Expression);

            GuardExpressions.Problem problem = result.ErrorValue;
            // With no tokens the parser's problem is rebuilt on the eqTokOpt token, keeping its
            // Kind and Message, so the diagnostic points at a real source position.
            if (tokens.Length == 0 && eqTokOpt != null)
                problem = new GuardExpressions.Problem(problem.Kind, expressionToken(eqTokOpt.Value), problem.Message);

            // The failing position is the (duq, dur) pair of the first token, or of eqTokOpt when
            // the body is empty. If neither exists, nothing is recorded, and the HashSet ignores
            // repeats.
            if (tokens.Length > 0)
                invalidStExpressions.Add(Tuple.Create(tokens[0].duq, tokens[0].dur));
            else if (eqTokOpt != null)
                invalidStExpressions.Add(Tuple.Create(eqTokOpt.Value.duq, eqTokOpt.Value.dur));

            syntaxDiags.Add(problemToDiagnostic(sourceLanguageVersion, wPath, problem));
            // The exception carries a list copy of every diagnostic gathered so far, including
            // ones from earlier clauses, not just this one.
            if (!recoverOnError)
                throw new Ds2StaticValidationException(SeqModule.ToList<Diagnostic>(syntaxDiags));
            return text;
        }

        /// <summary>
        /// Adds a DS2-E003 error at tok only when the caller says the property was already seen; it
        /// never throws, even without recovery. For example, propName "when" and wName "W1" give
        /// "Duplicate single-slot property 'when' in work 'W1'".
        /// </summary>
        internal static void dgh(List<Diagnostic> syntaxDiags, string wName, string wPath, FSharpRef<string> sourceLanguageVersion, bool alreadySeen, string propName, Tok tok)
        {
            if (alreadySeen)
            {
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Duplicate single-slot property '%s' in work '%s'"));
                string message = FSharpFunc<string, string>.InvokeFast<string>(format, propName, wName);
                syntaxDiags.Add(new Diagnostic("DS2-E003", defaultSpecCodeFor("DS2-E003"), "error", wPath, tok.duq, tok.dur, tok.dus, tok.dut, message, recoveryHintFor(sourceLanguageVersion, "DS2-E003")));
            }
        }

        internal static void dgj(bool recoverOnError, List<Diagnostic> syntaxDiags, string[] sourceLines, List<IoAddressOrigin> ioAddressOrigins, Dictionary<Tuple<IoAddressOwner, string>, int> ioAddressOrdinals, List<Tuple<Tuple<IoAddressOwner, int>, Tok[]>> outputExprOrigins, FSharpSet<string> ioScalarTypes, Tuple<int, FSharpOption<int>> scopeKey, int declOrder, string wPath, List<CallBindingDecl> callBindings, List<string> callIoSpecs, HashSet<string> seenCallOutChannels, FSharpRef<string> sourceLanguageVersion, FSharpRef<FSharpOption<ActionPolicy>> callAction, FSharpRef<FSharpOption<SensingPolicy>> callSensing, FSharpRef<FSharpOption<string>> callContact, Tok keyword, Tok[] body)
        {
            // Input and output clauses are registered for I/O address tracking before validation,
            // so this happens even when the clause is later rejected. The owner key uses
            // callBindings.Count, i.e. how many bindings exist at this moment, and the keyword
            // token is prepended to the body.
            if (string.Equals(keyword.dup, "output") || string.Equals(keyword.dup, "input"))
            {
                string ioBody = normalizeExprTokens(sourceLanguageVersion, body);
                FSharpFunc<string, FSharpFunc<string, string>> ioFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s %s;"));
                string ioText = FSharpFunc<string, string>.InvokeFast<string>(ioFormat, keyword.dup, ioBody);
                recordIoSpec(recoverOnError, syntaxDiags, sourceLines, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, sourceLanguageVersion, IoAddressOwner.NewCallIoAddress(scopeKey.Item1, scopeKey.Item2, declOrder, callBindings.Count), keyword.dup, ioText, ArrayModule.Append<Tok>(new Tok[] { keyword }, body));
            }

            // Item1 tells whether the clause matched the grammar; Item2 is the token the parser
            // blames when it did not.
            Tuple<bool, Tok> propagated = parseGuardedSignalLine(ioScalarTypes, sourceLanguageVersion, false, false, SetModule.Empty<string>(), keyword, body);
            bool clauseOk = propagated.Item1;
            Tok clauseErrTok = propagated.Item2;

            if (!clauseOk)
            {
                // This targets a body of exactly two tokens: "latch" followed by a token whose duo
                // is "DUR". It gets a dedicated DS2-E004 message instead of the generic one.
                if (string.Equals(keyword.dup, "action") && body.Length == 2 && string.Equals(body[0].dup, "latch") && string.Equals(body[1].duo, "DUR"))
                {
                    addError(recoverOnError, syntaxDiags, wPath, "DS2-E004", body[1], "action latch does not accept a DurationLit; canonical EBNF requires 'action latch;'");
                    return;
                }
                if (string.Equals(keyword.dup, "sensing") && body.Length == 1 && string.Equals(body[0].dup, "latch"))
                {
                    addError(recoverOnError, syntaxDiags, wPath, "DS2-E004", body[0], "sensing latch requires explicit DurationLit T");
                    return;
                }
                // A bare input body is accepted here without a diagnostic and without adding
                // anything to callIoSpecs.
                if (string.Equals(keyword.dup, "input") && isBareInputBody(ioScalarTypes, sourceLanguageVersion, body))
                    return;

                // Only input clauses are offered the comparison-specific diagnostic; every other
                // keyword gets null and falls to the generic message.
                FSharpOption<Diagnostic> diagOpt =
                    string.Equals(keyword.dup, "input")
                        ? inputComparisonDiagnostic(sourceLines, ioScalarTypes, sourceLanguageVersion, wPath, "Call guard block", false, SetModule.Empty<string>(), body)
                        : null;
                if (diagOpt != null)
                {
                    Diagnostic diag = diagOpt.Value;
                    syntaxDiags.Add(diag);
                    // The exception always uses code DS2-E001, whatever code the added diagnostic
                    // carries.
                    if (!recoverOnError)
                        throw new Ds2SyntaxException("DS2-E001", diag.Message);
                    return;
                }

                // Input errors are anchored on the keyword itself; other keywords use the parser's
                // blamed token.
                Tok errTok = string.Equals(keyword.dup, "input") ? keyword : clauseErrTok;
                string message;
                // Any version string other than exactly "ds2/v2" gets the v1-specific message and
                // hint, including an unset one.
                if (string.Equals(keyword.dup, "output") && !string.Equals(sourceLanguageVersion.contents, "ds2/v2"))
                    message = "Invalid 'output' statement inside Call guard block ('ds2 v1;' requires '= ValueLit;' without dynamic references or 'release'/'safe'; upgrade header to 'ds2 v2;' to use v2 output clauses)";
                else
                    message = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid '%s' statement inside Call guard block")).Invoke(keyword.dup);
                string recover;
                if (string.Equals(keyword.dup, "output") && !string.Equals(sourceLanguageVersion.contents, "ds2/v2"))
                    recover = "In 'ds2 v1;', write 'output <Type> [at \"addr\"] = <ValueLit>;' or upgrade the header to 'ds2 v2;' for dynamic expressions and 'release'/'safe' clauses.";
                else
                    recover = "Use one declared Call guard property: when, while, interlock, output, input, contact, action, or sensing, following the canonical grammar.";
                syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", wPath, errTok.duq, errTok.dur, errTok.dus, errTok.dut, message, recover));
                if (!recoverOnError)
                    throw new Ds2SyntaxException("DS2-E001", message);
                return;
            }

            // Only clauses that passed validation reach here. Keywords without a case, such as
            // when, while or interlock, record nothing.
            switch (keyword.dup)
            {
                case "output":
                {
                    string ioBody = normalizeExprTokens(sourceLanguageVersion, body);
                    string ioText = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("output %s;")).Invoke(ioBody);
                    // The duplicate-channel check runs only when the text parses as an output spec
                    // that names a channel. The text is added to callIoSpecs even when it is a
                    // duplicate.
                    FSharpOption<AstOutputSpec> outputOpt = StructuredIoSpec.tryParseOutput(ioText);
                    if (outputOpt != null)
                    {
                        AstOutputSpec output = outputOpt.Value;
                        FSharpOption<string> channelOpt = output.ChannelOpt;
                        if (channelOpt != null)
                        {
                            string channel = channelOpt.Value;
                            // seenCallOutChannels spans the whole block, so a false return means
                            // an earlier output clause used the same channel.
                            if (!seenCallOutChannels.Add(channel))
                                addError(recoverOnError, syntaxDiags, wPath, "DS2-E003", keyword, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Duplicate output statement for channel '%s' in Call guard block")).Invoke(channel));
                        }
                    }
                    callIoSpecs.Add(ioText);
                    return;
                }
                case "input":
                {
                    string ioBody = normalizeExprTokens(sourceLanguageVersion, body);
                    callIoSpecs.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("input %s;")).Invoke(ioBody));
                    return;
                }
                case "contact":
                {
                    // The pin is the first body token, and a later contact clause overwrites
                    // callContact.
                    string pinName = body[0].dup;
                    callContact.contents = FSharpOption<string>.Some(pinName);
                    callIoSpecs.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("contact %s;")).Invoke(pinName));
                    return;
                }
                case "action":
                {
                    string policy = body[0].dup;
                    // An optional second token is read as a non-negative duration; any error in it
                    // is reported by that parser.
                    FSharpOption<int> kind =
                        body.Length >= 2
                            ? FSharpOption<int>.Some(parseNonNegativeDurationLit(recoverOnError, syntaxDiags, sourceLanguageVersion, body[1], wPath))
                            : null;
                    // A policy word with no case leaves callAction unchanged.
                    switch (policy)
                    {
                        case "normal":
                            callAction.contents = FSharpOption<ActionPolicy>.Some(ActionPolicy.NewActionNormal(kind));
                            break;
                        case "pulse":
                            if (kind != null)
                            {
                                int n = kind.Value;
                                // A duration of 0 is stored as 0, and a missing duration is stored
                                // as -1, so those two cases stay distinct.
                                callAction.contents = FSharpOption<ActionPolicy>.Some(ActionPolicy.NewActionPulse(n > 0 ? n : 0));
                            }
                            else
                            {
                                callAction.contents = FSharpOption<ActionPolicy>.Some(ActionPolicy.NewActionPulse(-1));
                            }
                            break;
                        case "latch":
                            // callAction is set only when no duration follows "latch"; otherwise
                            // it keeps its previous value.
                            if (kind == null)
                                callAction.contents = FSharpOption<ActionPolicy>.Some(ActionPolicy.NewActionLatch(null));
                            break;
                    }
                    return;
                }
                case "sensing":
                {
                    string policy = body[0].dup;
                    FSharpOption<int> kind =
                        body.Length >= 2
                            ? FSharpOption<int>.Some(parseNonNegativeDurationLit(recoverOnError, syntaxDiags, sourceLanguageVersion, body[1], wPath))
                            : null;
                    switch (policy)
                    {
                        case "normal":
                            callSensing.contents = FSharpOption<SensingPolicy>.Some(SensingPolicy.NewSensingNormal(kind));
                            break;
                        case "virtual":
                            callSensing.contents = FSharpOption<SensingPolicy>.Some(SensingPolicy.NewSensingVirtual(kind));
                            break;
                        case "latch":
                            // A sensing latch is stored only with a duration, e.g. "latch" plus a
                            // duration of 100 gives SensingLatch(100); without one, callSensing
                            // keeps its previous value.
                            if (kind != null)
                                callSensing.contents = FSharpOption<SensingPolicy>.Some(SensingPolicy.NewSensingLatch(kind.Value));
                            break;
                        case "pulse":
                            // Pulse sensing is reported as DS2-E001 on the policy token, and
                            // callSensing is left unchanged.
                            addError(recoverOnError, syntaxDiags, wPath, "DS2-E001", body[0], "Unsupported Call sensing policy 'pulse'; use 'normal', 'latch <T>', or 'virtual'");
                            break;
                    }
                    return;
                }
            }
        }
    }
}
