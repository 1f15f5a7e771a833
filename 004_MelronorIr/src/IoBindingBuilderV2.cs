/*
 * Builds a table of I/O channel bindings for a control project, keyed by strings such as "IN:…" or
 * "OUT_LOGICAL:…" in a caller-owned dictionary. Each new channel also takes names from a shared
 * set of used symbols. ensureInputChannel and addOutputWriter derive the key and create a channel
 * through addInputChannel or addOutputChannel. Scalar kinds come from type names, and defaults and
 * parsed literals give the channel's initial, release and safe values. Output channels gather one
 * writer per contributing work, so the order of calls decides which symbols are minted first and
 * which release and safe values remain. Smaller helpers locate the work that a call spec targets
 * or observes, and test list membership.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Melronor.Ir
{
    public static partial class IoBindingBuilderV2
    {
        /// <summary>
        /// Maps the kind's tag to a typed zero value: 0 gives false, 1 gives 0, 2 gives 0.0f, 3
        /// gives 0.0, and any other tag gives the empty string. The tag order must stay in step
        /// with tryParseScalarLiteral.
        /// </summary>
        public static ScalarValue defaultZeroValue(ScalarKind _arg1)
        {
            switch (_arg1.Tag)
            {
                case 0:
                    return ScalarValue.NewBooleanValue(false);
                case 1:
                    return ScalarValue.NewIntegerValue(0);
                case 2:
                    return ScalarValue.NewRealValue(0.0f);
                case 3:
                    return ScalarValue.NewLRealValue(0.0);
                default:
                    return ScalarValue.NewStringValue("");
            }
        }

        /// <summary>
        /// Comparison is exact and case-sensitive, so "int32" gives IntegerKind but "Int32" does
        /// not. Any unrecognised name, including null, falls through to BooleanKind.
        /// </summary>
        public static ScalarKind scalarKindOfTypeName(string _arg1)
        {
            if (string.Equals(_arg1, "bool"))
            {
                return ScalarKind.BooleanKind;
            }
            if (string.Equals(_arg1, "int32"))
            {
                return ScalarKind.IntegerKind;
            }
            if (string.Equals(_arg1, "float32"))
            {
                return ScalarKind.RealKind;
            }
            if (string.Equals(_arg1, "float64"))
            {
                return ScalarKind.LRealKind;
            }
            if (string.Equals(_arg1, "string"))
            {
                return ScalarKind.StringKind;
            }
            return ScalarKind.BooleanKind;
        }

        /// <summary>
        /// Returns null (F# None) when the literal does not fit the kind. The string kind never
        /// returns None.
        /// </summary>
        public static Microsoft.FSharp.Core.FSharpOption<ScalarValue> tryParseScalarLiteral(ScalarKind kind, string raw)
        {
            // The input is trimmed once here and again in each numeric branch, so surrounding
            // whitespace never reaches the parsers.
            string text = raw.Trim();
            switch (kind.Tag)
            {
                case 0:
                    // Accepts only "true" or "false" in any letter case. Inputs such as "1" or
                    // "yes" give None.
                    if (text.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
                    }
                    if (text.Equals("false", StringComparison.OrdinalIgnoreCase))
                    {
                        return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false));
                    }
                    return null;
                case 1:
                    {
                        int value;
                        // The regex joins a sign to the digit that follows it, so "- 42" becomes
                        // "-42" and parses as -42. Values outside the int range make TryParse
                        // fail, which gives None.
                        if (int.TryParse(System.Text.RegularExpressions.Regex.Replace(text.Trim(), @"^([+-])\s+(?=\d)", "$1"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
                        {
                            return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(value));
                        }
                        return null;
                    }
                case 2:
                    {
                        float value2;
                        // The IsFinite check rejects NaN, infinities, and float-range overflow
                        // that parses to infinity. For example, "1e39" gives None while "1.5e3"
                        // gives 1500.
                        if (float.TryParse(System.Text.RegularExpressions.Regex.Replace(text.Trim(), @"^([+-])\s+(?=\d)", "$1"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value2) && float.IsFinite(value2))
                        {
                            float item = value2;
                            return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue(item));
                        }
                        return null;
                    }
                case 3:
                    {
                        string text2;
                        // An optional case-insensitive "LREAL#" prefix of six characters is
                        // dropped first, so "lreal#2.5" parses as 2.5.
                        if (text.StartsWith("LREAL#", StringComparison.OrdinalIgnoreCase))
                        {
                            text2 = text.Substring(6);
                        }
                        else
                        {
                            text2 = text;
                        }
                        string s = text2;
                        double value3;
                        if (double.TryParse(System.Text.RegularExpressions.Regex.Replace(s.Trim(), @"^([+-])\s+(?=\d)", "$1"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value3) && double.IsFinite(value3))
                        {
                            double key = value3;
                            return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue(key));
                        }
                        return null;
                    }
                default:
                    // Drops one pair of enclosing double quotes, so "\"ab\"" yields ab. A lone
                    // quote character has length 1 and is kept as it is, as is any text without
                    // quotes on both ends.
                    if (text.Length >= 2 && text.StartsWith("\"", StringComparison.Ordinal) && text.EndsWith("\"", StringComparison.Ordinal))
                    {
                        return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(ScalarValue.NewStringValue(text.Substring(1, text.Length - 2)));
                    }
                    return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(ScalarValue.NewStringValue(text));
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive on "nc", "rise" and "fall". None and every other
        /// value give normally-open polarity.
        /// </summary>
        internal static ContactPolarityV2 polarityOfOption(Microsoft.FSharp.Core.FSharpOption<string> _arg1)
        {
            if (_arg1 != null)
            {
                var polarity = _arg1;
                if (string.Equals(polarity.Value, "nc"))
                {
                    return ContactPolarityV2.PolarityNC;
                }
                if (string.Equals(polarity.Value, "rise"))
                {
                    return ContactPolarityV2.PolarityRise;
                }
                if (string.Equals(polarity.Value, "fall"))
                {
                    return ContactPolarityV2.PolarityFall;
                }
            }
            return ContactPolarityV2.PolarityNO;
        }

        /// <summary>
        /// Creates and stores an input binding under the given key, overwriting any entry already
        /// there. The key must already be chosen by the caller, as ensureInputChannel does.
        /// </summary>
        internal static void addInputChannel(HashSet<string> usedSymbols, Microsoft.FSharp.Collections.FSharpList<string> activeSysIds, Dictionary<string, IoChannelBindingV2> channelsByKey, string logicalOwner, Microsoft.FSharp.Core.FSharpOption<string> chNameOpt, string dtName, Microsoft.FSharp.Core.FSharpOption<string> polOpt, string key, Microsoft.FSharp.Core.Unit unitVar)
        {
            ScalarKind scalarKind = scalarKindOfTypeName(dtName);
            string defaultArg = Microsoft.FSharp.Core.Operators.DefaultArg(chNameOpt, logicalOwner);
            // Two symbols are minted from the channel name, or from the logical owner when there
            // is no name. IO_I is minted before IO_V, and both are added against usedSymbols, so
            // this order affects the names that later channels get.
            string text = IecSym2.mintUniqueSymbol(usedSymbols, "IO_I", defaultArg, false);
            string text2 = IecSym2.mintUniqueSymbol(usedSymbols, "IO_V", defaultArg, false);
            Microsoft.FSharp.Core.FSharpOption<string> item;
            // A channel name starting with '%' goes to the PLC-address slot of the binding. Any
            // other name goes to the plant-channel slot, so exactly one of the two is set whenever
            // a name exists.
            if (chNameOpt != null)
            {
                var fSharpOption = chNameOpt;
                if (fSharpOption.Value.StartsWith("%", StringComparison.Ordinal))
                {
                    string value = fSharpOption.Value;
                    item = Microsoft.FSharp.Core.FSharpOption<string>.Some(value);
                }
                else
                {
                    item = null;
                }
            }
            else
            {
                item = null;
            }

            Microsoft.FSharp.Core.FSharpOption<string> channelHardwareHint = item;
            ScalarValue scalarValue = defaultZeroValue(scalarKind);
            Microsoft.FSharp.Core.FSharpOption<string> channelHardwareHint2;
            if (chNameOpt != null && !chNameOpt.Value.StartsWith("%", StringComparison.Ordinal))
            {
                channelHardwareHint2 = Microsoft.FSharp.Core.FSharpOption<string>.Some(chNameOpt.Value);
            }
            else
            {
                channelHardwareHint2 = null;
            }
            // The channel UID is the first 32 lowercase hex digits (16 bytes) of the SHA-256 of
            // the UTF-8 key. The same key therefore always gets the same UID. Initial, release and
            // safe values are all the kind's zero, the input has no writers, and its owner is the
            // first active system id or "CTRL_MAIN" when that list is empty.
            channelsByKey[key] = new IoChannelBindingV2(
                System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(key))).ToLowerInvariant().Substring(0, 32),
    logicalOwner,
    channelHardwareHint2,
    IoDirectionV2.IoDirInput,
    chNameOpt != null ? IoSourceKindV2.IoSourcePlantOrHw : IoSourceKindV2.IoSourceLogicalPort,
    scalarKind,
    text,
    Microsoft.FSharp.Core.FSharpOption<string>.Some(text2),
    channelHardwareHint,
    polarityOfOption(polOpt),
    scalarValue,
    scalarValue,
    scalarValue,
    Microsoft.FSharp.Collections.ListModule.TryHead(activeSysIds) != null ? Microsoft.FSharp.Collections.ListModule.TryHead(activeSysIds).Value : "CTRL_MAIN",
    Microsoft.FSharp.Collections.FSharpList<IoChannelWriterSpecV2>.Empty,
    new UnitTransformV2("", "", 1.0f, 0.0f));
        }

        /// <summary>
        /// Adds an input channel only when its key is new. A later call with the same channel name,
        /// or the same owner when there is no name, has no effect, so the first call's data type
        /// and polarity remain. Symbols are minted only when a channel is actually added.
        /// </summary>
        internal static void ensureInputChannel(HashSet<string> usedSymbols, Microsoft.FSharp.Collections.FSharpList<string> activeSysIds, Dictionary<string, IoChannelBindingV2> channelsByKey, string logicalOwner, Microsoft.FSharp.Core.FSharpOption<string> chNameOpt, string dtName, Microsoft.FSharp.Core.FSharpOption<string> polOpt)
        {
            string text;
            if (chNameOpt != null)
            {
                var fSharpOption = chNameOpt;
                string text2 = fSharpOption.Value;
                text = "IN:" + cuw(text2);
            }
            else
            {
                text = "IN_LOGICAL:" + logicalOwner;
            }
            var key = text;
            if (!channelsByKey.ContainsKey(key))
            {
                addInputChannel(usedSymbols, activeSysIds, channelsByKey, logicalOwner, chNameOpt, dtName, polOpt, key, null);
                return;
            }
            return;
        }

        /// <summary>
        /// Creates and stores an output binding whose writer list holds only the given writer. Only
        /// a PLC symbol with the IO_Q prefix is minted, and the valid-bit symbol stays None.
        /// </summary>
        internal static void addOutputChannel(HashSet<string> usedSymbols, Microsoft.FSharp.Collections.FSharpList<string> activeSysIds, Dictionary<string, IoChannelBindingV2> channelsByKey, string logicalOwner, Melronor.Core.AstOutputSpec spec, string key, ScalarKind sKind, ScalarValue zero, Microsoft.FSharp.Core.FSharpOption<ScalarValue> relValOpt, Microsoft.FSharp.Core.FSharpOption<ScalarValue> safeValOpt, IoChannelWriterSpecV2 writer, Microsoft.FSharp.Core.Unit unitVar)
        {
            string defaultArg = Microsoft.FSharp.Core.Operators.DefaultArg(spec.ChannelOpt, logicalOwner);
            string text = IecSym2.mintUniqueSymbol(usedSymbols, "IO_Q", defaultArg, false);
            Microsoft.FSharp.Core.FSharpOption<string> channelHardwareHint;
            Microsoft.FSharp.Core.FSharpOption<string> channelOpt = spec.ChannelOpt;
            Microsoft.FSharp.Core.FSharpOption<string> item;
            if (channelOpt != null)
            {
                var fSharpOption = channelOpt;
                if (fSharpOption.Value.StartsWith("%", StringComparison.Ordinal))
                {
                    string value = fSharpOption.Value;
                    item = Microsoft.FSharp.Core.FSharpOption<string>.Some(value);
                }
                else
                {
                    item = null;
                }
            }
            else
            {
                item = null;
            }
            channelHardwareHint = item;

            // The safe value defaults to the zero of the kind, and the release value defaults to
            // the safe value. The initial value equals the safe value. For example, a bool output
            // with release "true" and no safe value gets safe = false, release = true and initial
            // = false.
            ScalarValue scalarValue2 = Microsoft.FSharp.Core.Operators.DefaultArg(safeValOpt, zero);
            ScalarValue scalarValue3 = Microsoft.FSharp.Core.Operators.DefaultArg(relValOpt, scalarValue2);
            channelsByKey[key] = new IoChannelBindingV2(
                System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(key))).ToLowerInvariant().Substring(0, 32),
    logicalOwner,
    spec.ChannelOpt != null && !spec.ChannelOpt.Value.StartsWith("%", StringComparison.Ordinal) ? Microsoft.FSharp.Core.FSharpOption<string>.Some(spec.ChannelOpt.Value) : null,
    IoDirectionV2.IoDirOutput,
    spec.ChannelOpt != null ? IoSourceKindV2.IoSourcePlantOrHw : IoSourceKindV2.IoSourceLogicalPort,
    sKind,
    text,
    null,
    channelHardwareHint,
    ContactPolarityV2.PolarityNO,
    scalarValue2,
    scalarValue3,
    scalarValue2,
    Microsoft.FSharp.Collections.ListModule.TryHead(activeSysIds) != null ? Microsoft.FSharp.Collections.ListModule.TryHead(activeSysIds).Value : "CTRL_MAIN",
    Microsoft.FSharp.Collections.FSharpList<IoChannelWriterSpecV2>.Cons(
      writer, Microsoft.FSharp.Collections.FSharpList<IoChannelWriterSpecV2>.Empty),
    new UnitTransformV2("", "", 1.0f, 0.0f));
        }

        /// <summary>
        /// Registers one work's write to an output channel. The first writer for a key creates the
        /// channel, and later writers for the same key are appended to it.
        /// </summary>
        internal static void addOutputWriter(HashSet<string> usedSymbols, Microsoft.FSharp.Collections.FSharpList<string> activeSysIds, Dictionary<string, IoChannelBindingV2> channelsByKey, string logicalOwner, IrWork w, Microsoft.FSharp.Core.FSharpOption<string> callIdOpt, Melronor.Core.AstOutputSpec spec)
        {
            string text;
            var channelOpt = spec.ChannelOpt;
            Microsoft.FSharp.Core.FSharpOption<string> fSharpOption;
            string text2;
            if (channelOpt != null)
            {
                fSharpOption = channelOpt;
                string text3 = fSharpOption.Value;
                text2 = "OUT:" + cuw(text3);
            }
            else
            {
                text2 = "OUT_LOGICAL:" + logicalOwner;
            }
            text = text2;
            // Literals are parsed against this spec's data type. An existing channel keeps the
            // data type it was created with.
            var sKind = scalarKindOfTypeName(spec.DataType);
            var zero = defaultZeroValue(sKind);

            Microsoft.FSharp.Core.FSharpOption<ScalarValue> relVal;
            channelOpt = spec.ReleaseValueOpt;
            // A release or safe literal that fails to parse becomes None, exactly as if it were
            // absent. The channel's existing or default value then stays in effect.
            if (channelOpt != null)
            {
                fSharpOption = channelOpt;
                string raw = fSharpOption.Value;
                relVal = tryParseScalarLiteral(sKind, raw);
            }
            else
            {
                relVal = null;
            }

            Microsoft.FSharp.Core.FSharpOption<ScalarValue> safeVal;
            channelOpt = spec.SafeValueOpt;
            if (channelOpt != null)
            {
                fSharpOption = channelOpt;
                string raw = fSharpOption.Value;
                safeVal = tryParseScalarLiteral(sKind, raw);
            }
            else
            {
                safeVal = null;
            }
            // The writer records the work's id, its minted logic id, the optional call id, the
            // value expression and the two parsed literals.
            var writer = new IoChannelWriterSpecV2(w.Id, w.MintedIds.LogicId, callIdOpt, spec.ValueExpr, relVal, safeVal);

            // On a key that already exists, the writer is added at the end of the list so the
            // order of calls is kept. A release or safe value given by this writer replaces the
            // stored one, so the last writer that supplies a value wins. The initial value and
            // every other field stay as they were when the channel was created.
            if (channelsByKey.TryGetValue(text, out var item))
            {
                var fSharpList = Microsoft.FSharp.Core.Operators.op_Append(
                    item.Writers, Microsoft.FSharp.Collections.FSharpList<IoChannelWriterSpecV2>.Cons(
                      writer, Microsoft.FSharp.Collections.FSharpList<IoChannelWriterSpecV2>.Empty));
                var relV = relVal != null ? relVal.Value : item.ReleaseValue;
                var safeV = safeVal != null ? safeVal.Value : item.SafeValue;
                channelsByKey[text] = new IoChannelBindingV2(
                    item.ChannelUid, item.LogicalPath, item.PlantChannel, item.Direction, item.SourceKind, item.DataType, item.PlcSymbol, item.ValidBitSymbol, item.PlcAddressOpt, item.Polarity, item.InitialValue, relV, safeV, item.OwnerControllerId, fSharpList, item.Transform
                );
            }
            else
            {
                addOutputChannel(usedSymbols, activeSysIds, channelsByKey, logicalOwner, spec, text, sKind, zero, relVal, safeVal, writer, null);
            }
        }

        /// <summary>
        /// Matches a work on either of two identifiers equal to cb.TargetWorkId, or on the pair (azj, aze)
        /// against (ayn, aym). The first match in list order wins.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<IrWork> tryFindTargetWork(ControlProjectIr ir, IrCallSpec cb) =>
            Microsoft.FSharp.Collections.ListModule.TryFind(Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>.FromConverter(tw => string.Equals(tw.Id, cb.TargetWorkId, StringComparison.Ordinal) || string.Equals(tw.QualifiedId, cb.TargetWorkId, StringComparison.Ordinal) || (string.Equals(tw.SystemName, cb.TargetSystemName, StringComparison.Ordinal) && string.Equals(tw.SourceName, cb.TargetWorkId, StringComparison.Ordinal))), ir.Works);

        /// <summary>
        /// Returns a list that starts from the entry work. When an observe id names a different
        /// work in the same system instance and flow, matched by Id, QualifiedId or SourceName, the
        /// result comes from cvc with both works. Otherwise the result is the entry work alone.
        /// </summary>
        internal static Microsoft.FSharp.Collections.FSharpList<IrWork> worksForCall(ControlProjectIr ir, IrCallSpec cb, IrWork entryWork)
        {
            if (cb.ObserveWorkIdOpt != null)
            {
                var fSharpOption = cb.ObserveWorkIdOpt;
                string text = fSharpOption.Value;
                if (!string.Equals(text, entryWork.Id, StringComparison.Ordinal) && !string.Equals(text, entryWork.QualifiedId, StringComparison.Ordinal))
                {
                    string obsId = text;
                    var fSharpOption2 = Microsoft.FSharp.Collections.ListModule.TryFind(
                      Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>.FromConverter(ow => string.Equals(ow.SystemInstanceId, entryWork.SystemInstanceId, StringComparison.Ordinal) && string.Equals(ow.FlowName, entryWork.FlowName, StringComparison.Ordinal) && (string.Equals(ow.Id, obsId, StringComparison.Ordinal) || string.Equals(ow.QualifiedId, obsId, StringComparison.Ordinal) || string.Equals(ow.SourceName, obsId, StringComparison.Ordinal))), ir.Works);
                    if (fSharpOption2 != null)
                    {
                        var fSharpOption3 = fSharpOption2;
                        var observedWork = fSharpOption3.Value;
                        // A match found through SourceName can still be the entry work itself, so
                        // the Id is checked again before calling cvc.
                        if (!string.Equals(observedWork.Id, entryWork.Id, StringComparison.Ordinal))
                        {
                            observedWork = fSharpOption3.Value;
                            return cvc(ir, entryWork, observedWork, null);
                        }
                    }
                    return Microsoft.FSharp.Collections.FSharpList<IrWork>.Cons(entryWork, Microsoft.FSharp.Collections.FSharpList<IrWork>.Empty);
                }
            }
            return Microsoft.FSharp.Collections.FSharpList<IrWork>.Cons(entryWork, Microsoft.FSharp.Collections.FSharpList<IrWork>.Empty);
        }

        /// <summary>
        /// Walks the list from its head and returns true on the first element equal to value under
        /// ordinal comparison. An empty list, whose tail is null, ends the walk with false.
        /// </summary>
        internal static bool listContains<T>(string value, T e, Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull != null)
                {
                    var fSharpList = xs1;
                    var tailOrNull = fSharpList.TailOrNull;
                    string headOrDefault = fSharpList.HeadOrDefault;
                    if (string.Equals(value, headOrDefault, StringComparison.Ordinal))
                    {
                        return true;
                    }
                    xs1 = tailOrNull;
                    continue;
                }
                return false;
            }
        }
    }
}
