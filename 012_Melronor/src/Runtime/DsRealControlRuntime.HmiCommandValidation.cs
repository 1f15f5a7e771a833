/*
 * Checks HMI command strings against the session's compiled plan and work slots, returning either
 * the trimmed command text or an error pair of code and message. validateHmiCommand is the entry
 * point. Fixed keywords pass on name alone. Prefixed commands are sent to tryPrepareParamWrite,
 * tryParseLatchResumeArgs or a tryFindWorkByTarget lookup with a slot check. Every error built or
 * passed on here carries the code "HILS_HMI_COMMAND_UNSUPPORTED", so callers tell failures apart
 * only by message. The write function built by tryPrepareParamWrite is thrown away during
 * validation; only whether it could be built matters.
 */
using System;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class DsRealControlRuntime
    {
        public partial class RealControlSession : System.IDisposable
        {
            /// <summary>
            /// Parses the text after "LATCH_RESUME:" as "&lt;work&gt;[:&lt;blockGen&gt;]" and
            /// resolves the work. It returns the work's slots with Some generation, or None when no
            /// colon is present. Generation errors are found before the work is looked up, so a bad
            /// generation is reported even for an unknown work.
            /// </summary>
            internal FSharpResult<Tuple<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, FSharpOption<int>>, Tuple<string, string>> tryParseLatchResumeArgs(string rest)
            {
                Melronor.Runtime.DsRealControlRuntime.RealControlSession session = this;
                // Leading and trailing blanks are dropped here because validateHmiCommand passes
                // the raw remainder without trimming it.
                string text = rest.Trim();
                bool isEmpty = string.IsNullOrEmpty(text);
                if (isEmpty)
                {
                    return FSharpResult<Tuple<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, FSharpOption<int>>, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", "LATCH_RESUME requires a target work identifier (LATCH_RESUME:<work>[:<blockGen>])."));
                }
                // LastIndexOf means any colon makes the final segment a generation. "Line:A:3"
                // gives target "Line:A" and generation 3. "Line:A" alone is rejected, because "A"
                // is not a positive integer, so a work id containing a colon must carry a
                // generation.
                int separator = text.LastIndexOf(':');
                string target;
                FSharpResult<FSharpOption<int>, Tuple<string, string>> genResult;
                if (separator >= 0)
                {
                    // The work part may be empty, as in ":5", and still goes to the lookup as "".
                    string workPart = text.Substring(0, separator).Trim();
                    string genText = text.Substring(separator + 1).Trim();
                    int parsedGen = 0;
                    // Only values of 1 or more pass. "0", "-2", an empty generation such as
                    // "Work1:", and numbers beyond Int32 range all fail and take the error branch.
                    bool isPositive = int.TryParse(genText, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedGen) && parsedGen > 0;
                    if (isPositive)
                    {
                        int value = parsedGen;
                        target = workPart;
                        genResult = FSharpResult<FSharpOption<int>, Tuple<string, string>>.NewOk(FSharpOption<int>.Some(value));
                    }
                    else
                    {
                        target = workPart;
                        // target is set even on this path, but it goes unused because the error
                        // returns at the Tag check below.
                        genResult = FSharpResult<FSharpOption<int>, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("LATCH_RESUME block generation '%s' must be a positive integer.")).Invoke(genText)));
                    }
                }
                else
                {
                    target = text;
                    // A null FSharpOption is F#'s None, meaning no block generation was given.
                    genResult = FSharpResult<FSharpOption<int>, Tuple<string, string>>.NewOk(null);
                }
                // Tag 0 is the Ok case of FSharpResult; any other tag is Error.
                bool genOk = genResult.Tag == 0;
                FSharpOption<int> blockGen;
                if (genOk)
                {
                    blockGen = genResult.ResultValue;
                }
                else
                {
                    // The generation error is passed on unchanged, re-wrapped in the wider result
                    // type.
                    return FSharpResult<Tuple<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, FSharpOption<int>>, Tuple<string, string>>.NewError(genResult.ErrorValue);
                }
                FSharpOption<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots> found = session.tryFindWorkByTarget(target);
                FSharpOption<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots> match = found;
                bool hasWork = match != null;
                Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots work;
                if (hasWork)
                {
                    work = match.Value;
                    // A work found with no latch resume token slot (None) cannot take this
                    // command, so it is rejected by its qualified id rather than by the typed
                    // target.
                    bool noTokenSlot = work.LatchResumeTokSlotOptStore == null;
                    if (noTokenSlot)
                    {
                        return FSharpResult<Tuple<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, FSharpOption<int>>, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Work '%s' has no latch resume token slot.")).Invoke(work.QualifiedIdStore)));
                    }
                }
                else
                {
                    return FSharpResult<Tuple<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, FSharpOption<int>>, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("LATCH_RESUME target work '%s' was not found.")).Invoke(target)));
                }
                work = match.Value;
                return FSharpResult<Tuple<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, FSharpOption<int>>, Tuple<string, string>>.NewOk(Tuple.Create<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, FSharpOption<int>>(work, blockGen));
            }

            /// <summary>
            /// Checks a "&lt;name&gt;=&lt;value&gt;" pair against the HMI plan's writable
            /// parameters. On success it returns a function of Unit producing an (int, string
            /// option) pair instead of writing directly. The value's parse rules depend on which
            /// slot kind the binding's write symbol resolves to.
            /// </summary>
            internal FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>> tryPrepareParamWrite(string kv)
            {
                Melronor.Runtime.DsRealControlRuntime.RealControlSession realControlSession = this;
                int separator = kv.IndexOf('=');
                // The test is <= 0 rather than < 0, so a missing '=' and an empty name such as
                // "=5" are both rejected. Only the first '=' splits, so in "A=b=c" the value is
                // "b=c".
                bool noSeparator = separator <= 0;
                if (noSeparator)
                {
                    return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", "PARAM command requires 'PARAM:<name>=<value>' syntax."));
                }
                string candidate = kv.Substring(0, separator).Trim();
                string text = kv.Substring(separator + 1).Trim();
                // TryFind takes the first writable parameter the matcher accepts, in plan list
                // order.
                FSharpOption<Melronor.Ir.HmiWritableParamBinding> bindingOption = ListModule.TryFind<Melronor.Ir.HmiWritableParamBinding>(new ParamNameMatcher(candidate), this.compiled.ioPlan.HmiPlan.WritableParams);
                bool notFound = bindingOption == null;
                Tuple<string, string> errorValue;
                if (notFound)
                {
                    errorValue = Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Writable parameter '%s' was not found.")).Invoke(candidate));
                    return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewError(errorValue);
                }
                FSharpOption<Melronor.Ir.HmiWritableParamBinding> bindingMatch = bindingOption;
                Melronor.Ir.HmiWritableParamBinding hmiWritableParamBinding = bindingMatch.Value;
                // Slot kinds are tried in the order bool, int, real. A symbol that resolves as
                // bool is parsed as a boolean even if other slot kinds would also accept it.
                FSharpOption<int> boolSlot = realControlSession.tryBoolSlot(hmiWritableParamBinding.WriteValSymbol);
                bool noBoolSlot = boolSlot == null;
                int slot;
                FSharpFunc<string, FSharpFunc<string, string>> func;
                if (noBoolSlot)
                {
                    // Reached only when the symbol has no bool slot.
                    FSharpOption<int> intSlot = realControlSession.tryIntSlot(hmiWritableParamBinding.WriteValSymbol);
                    bool noIntSlot = intSlot == null;
                    if (noIntSlot)
                    {
                        // Reached only when the symbol has neither a bool nor an int slot. With no
                        // real slot either, the parameter exists but cannot be written.
                        FSharpOption<int> realSlot = realControlSession.tryRealSlot(hmiWritableParamBinding.WriteValSymbol);
                        bool noRealSlot = realSlot == null;
                        if (noRealSlot)
                        {
                            errorValue = Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Parameter '%s' has no runtime write slot.")).Invoke(candidate));
                            return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewError(errorValue);
                        }
                        FSharpOption<int> realMatch = realSlot;
                        slot = realMatch.Value;
                        float floatValue = 0f;
                        // Invariant culture with NumberStyles.Float accepts "1.5", "-2e3" and "  3
                        // ". It rejects "1,5" and thousands separators, whatever the machine's
                        // locale. The value is held as a single-precision float.
                        bool floatParsed = float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue);
                        if (floatParsed)
                        {
                            return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewOk(new FloatWriteClosure(this, hmiWritableParamBinding, slot, new FSharpRef<float>(floatValue)));
                        }
                        // The two-placeholder format is curried. StringPairFunc adapts it so
                        // InvokeFast can apply the value text first and the parameter name second,
                        // matching the '%s' order.
                        func = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Invalid float value '%s' for parameter '%s'."));
                        errorValue = Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", FSharpFunc<string, string>.InvokeFast<string>(new StringPairFunc(func), text, candidate));
                        return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewError(errorValue);
                    }
                    FSharpOption<int> intMatch = intSlot;
                    slot = intMatch.Value;
                    int intValue = 0;
                    // NumberStyles.Integer allows a sign and surrounding blanks but no decimal
                    // point, so "3.0" is rejected, as is anything outside Int32 range.
                    bool intParsed = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue);
                    if (intParsed)
                    {
                        return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewOk(new IntWriteAction(this, hmiWritableParamBinding, slot, new FSharpRef<int>(intValue)));
                    }
                    func = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Invalid integer value '%s' for parameter '%s'."));
                    errorValue = Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", FSharpFunc<string, string>.InvokeFast<string>(new StringPairFunc(func), text, candidate));
                    return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewError(errorValue);
                }
                FSharpOption<int> boolMatch = boolSlot;
                slot = boolMatch.Value;
                // "true" and "on" match in any case, but "1" must match exactly. "TRUE" and "On"
                // are true; "yes" matches neither set and falls through to the error.
                bool isTrue = string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "1") || string.Equals(text, "on", StringComparison.OrdinalIgnoreCase);
                if (isTrue)
                {
                    return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewOk(new BoolTrueWriteClosure(this, hmiWritableParamBinding, slot));
                }
                bool isFalse = string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "0") || string.Equals(text, "off", StringComparison.OrdinalIgnoreCase);
                if (isFalse)
                {
                    return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewOk(new BoolFalseWriteClosure(this, hmiWritableParamBinding, slot));
                }
                func = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Invalid boolean value '%s' for parameter '%s'."));
                errorValue = Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", FSharpFunc<string, string>.InvokeFast<string>(new StringPairFunc(func), text, candidate));
                return FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>>.NewError(errorValue);
            }

            /// <summary>
            /// Entry point for HMI command checks. On success it returns the trimmed text in its
            /// original case, not the uppercased copy. Matching is case-insensitive because every
            /// test below runs on the invariant-uppercased copy.
            /// </summary>
            internal FSharpResult<string, Tuple<string, string>> validateHmiCommand(string command)
            {
                Melronor.Runtime.DsRealControlRuntime.RealControlSession realControlSession = this;
                bool isBlank = string.IsNullOrWhiteSpace(command);
                if (isBlank)
                {
                    // Null, empty and all-whitespace commands are rejected before any trimming or
                    // matching.
                    return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", "HMI command must not be empty."));
                }
                string text = command.Trim();
                string upper = text.ToUpperInvariant();
                // Plain keywords, with aliases such as ESTOP/EMG or RESET/ALARM_RESET, are
                // accepted on their name alone, with no slot or work check. A keyword followed by
                // anything, such as "STOP:1", fails this test and falls to the prefix checks.
                bool notKeyword = !string.Equals(upper, "AUTO") && !string.Equals(upper, "MANUAL") && !string.Equals(upper, "START") && !string.Equals(upper, "RESUME") && !string.Equals(upper, "STOP") && !string.Equals(upper, "HOLD") && !string.Equals(upper, "PAUSE") && !string.Equals(upper, "STEP") && !string.Equals(upper, "SINGLE_CYCLE") && !string.Equals(upper, "HOMING") && !string.Equals(upper, "ORIGIN") && !string.Equals(upper, "ALARM_RESET") && !string.Equals(upper, "RESET") && !string.Equals(upper, "SNAP_CAPTURE") && !string.Equals(upper, "CAPTURE_SNAP") && !string.Equals(upper, "BUZZER_STOP") && !string.Equals(upper, "ESTOP_ON") && !string.Equals(upper, "ESTOP") && !string.Equals(upper, "EMG") && !string.Equals(upper, "ESTOP_OFF") && !string.Equals(upper, "ESTOP_RELEASE") && !string.Equals(upper, "CLEAR_ESTOP") && !string.Equals(upper, "EMG_OFF") && !string.Equals(upper, "JOG_ALL_OFF") && !string.Equals(upper, "HEARTBEAT") && !string.Equals(upper, "HMI_HEARTBEAT");
                bool hasPrefix;
                if (!notKeyword)
                {
                    return FSharpResult<string, Tuple<string, string>>.NewOk(text);
                }
                // Prefixes are tested on the uppercased copy but cut from the original text. In
                // "param:Speed=5" the name keeps its case: 6 is the length of "PARAM:".
                hasPrefix = upper.StartsWith("PARAM:", StringComparison.Ordinal);
                if (hasPrefix)
                {
                    // The prepared write function is discarded; only its success or error decides
                    // the outcome, and errors are returned as tryPrepareParamWrite built them.
                    FSharpResult<FSharpFunc<Unit, Tuple<int, FSharpOption<string>>>, Tuple<string, string>> paramResult = realControlSession.tryPrepareParamWrite(text.Substring(6).Trim());
                    bool paramOk = paramResult.Tag == 0;
                    if (paramOk)
                    {
                        return FSharpResult<string, Tuple<string, string>>.NewOk(text);
                    }
                    return FSharpResult<string, Tuple<string, string>>.NewError(paramResult.ErrorValue);
                }
                else
                {
                    // JOG_ON and JOG_OFF both need only a found work with a jog request slot.
                    // Neither checks the current jog state.
                    hasPrefix = upper.StartsWith("JOG_ON:", StringComparison.Ordinal);
                    if (hasPrefix)
                    {
                        // 7 is the length of "JOG_ON:". An empty target after trimming still goes
                        // to the lookup.
                        string target = text.Substring(7).Trim();
                        FSharpOption<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots> found = realControlSession.tryFindWorkByTarget(target);
                        FSharpOption<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots> jogOnMatch = found;
                        bool hasWork = jogOnMatch != null;
                        Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots value;
                        if (hasWork)
                        {
                            value = jogOnMatch.Value;
                            bool hasJogSlot = value.JogReqSlotOptStore != null;
                            if (hasJogSlot)
                            {
                                return FSharpResult<string, Tuple<string, string>>.NewOk(text);
                            }
                            value = jogOnMatch.Value;
                            // The error names the work's qualified id, which may differ from the
                            // text the operator typed.
                            return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Work '%s' does not support manual jog.")).Invoke(value.QualifiedIdStore)));
                        }
                        else
                        {
                            return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("JOG_ON target work '%s' was not found.")).Invoke(target)));
                        }
                    }
                    else
                    {
                        // Tested only after JOG_ON: has failed to match.
                        hasPrefix = upper.StartsWith("JOG_OFF:", StringComparison.Ordinal);
                        if (hasPrefix)
                        {
                            // 8 is the length of "JOG_OFF:".
                            string jogOffTarget = text.Substring(8).Trim();
                            FSharpOption<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots> found = realControlSession.tryFindWorkByTarget(jogOffTarget);
                            FSharpOption<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots> jogOffMatch = found;
                            bool hasWork = jogOffMatch != null;
                            Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots value;
                            if (hasWork)
                            {
                                value = jogOffMatch.Value;
                                bool hasJogSlot = value.JogReqSlotOptStore != null;
                                if (hasJogSlot)
                                {
                                    return FSharpResult<string, Tuple<string, string>>.NewOk(text);
                                }
                                value = jogOffMatch.Value;
                                return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Work '%s' does not support manual jog.")).Invoke(value.QualifiedIdStore)));
                            }
                            else
                            {
                                return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("JOG_OFF target work '%s' was not found.")).Invoke(jogOffTarget)));
                            }
                        }
                        else
                        {
                            // PULSE_ENTRY needs the work's command start slot rather than the jog
                            // slot.
                            hasPrefix = upper.StartsWith("PULSE_ENTRY:", StringComparison.Ordinal);
                            if (hasPrefix)
                            {
                                // 12 is the length of "PULSE_ENTRY:".
                                string pulseTarget = text.Substring(12).Trim();
                                FSharpOption<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots> found = realControlSession.tryFindWorkByTarget(pulseTarget);
                                FSharpOption<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots> pulseMatch = found;
                                bool hasWork = pulseMatch != null;
                                Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots value;
                                if (hasWork)
                                {
                                    value = pulseMatch.Value;
                                    bool hasCmdSlot = value.CmdStartSlotOptStore != null;
                                    if (hasCmdSlot)
                                    {
                                        return FSharpResult<string, Tuple<string, string>>.NewOk(text);
                                    }
                                    value = pulseMatch.Value;
                                    return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Work '%s' has no command entry input slot.")).Invoke(value.QualifiedIdStore)));
                                }
                                else
                                {
                                    return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("PULSE_ENTRY target work '%s' was not found.")).Invoke(pulseTarget)));
                                }
                            }
                            else
                            {
                                hasPrefix = upper.StartsWith("LATCH_RESUME:", StringComparison.Ordinal);
                                if (hasPrefix)
                                {
                                    // 13 is the length of "LATCH_RESUME:". The remainder is passed
                                    // untrimmed because tryParseLatchResumeArgs trims it itself.
                                    // On success the parsed work and generation are discarded and
                                    // the original text is returned.
                                    FSharpResult<Tuple<Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, FSharpOption<int>>, Tuple<string, string>> latchResult = realControlSession.tryParseLatchResumeArgs(text.Substring(13));
                                    bool latchOk = latchResult.Tag == 0;
                                    if (latchOk)
                                    {
                                        return FSharpResult<string, Tuple<string, string>>.NewOk(text);
                                    }
                                    return FSharpResult<string, Tuple<string, string>>.NewError(latchResult.ErrorValue);
                                }
                            }
                        }
                    }
                }
                // Reached by any text that matches no keyword or prefix. This includes a bare
                // prefix word without its colon, such as "JOG_ON" or "PARAM".
                return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create<string, string>("HILS_HMI_COMMAND_UNSUPPORTED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Unsupported HMI command '%s'.")).Invoke(text)));
            }
        }
    }
}
