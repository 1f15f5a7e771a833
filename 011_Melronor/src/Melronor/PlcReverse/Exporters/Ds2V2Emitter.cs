/*
 * Turns raw tag names into sanitized (device, action) identifier pairs and supplies hash and
 * equality helpers for the Ds2V2EmitResult and CallPlan types. A raw name goes through
 * normalizeDeviceApiWithZentemex, which tries splitDeviceApi, then the signal-tag regex, then the
 * caller's fallback api; each route ends in safeIdent with a "Dev" or "Act" prefix. safeIdent
 * relies on isIdentStart, isIdentChar, and the regex and reserved-word set taken from
 * TagNormalizer. findOppositePair and resolveTagInfo are separate lookups over the action pair
 * table and a tag dictionary, and no member keeps state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.PlcReverse.Classifier;
using Patterns;
using static Melronor.PlcReverse.Classifier.SymbolNormalizer;

namespace Melronor.PlcReverse.Exporters
{
    [RequireQualifiedAccess]
    public static partial class Ds2V2Emitter
    {
        /// <summary>
        /// Folds every field of the result into one int, with each nested value hashed under comp.
        /// </summary>
        internal static int ComputeEmitResultHash(IEqualityComparer comp, Ds2V2EmitResult @this, Unit unitVar)
        {
            int hash = 0;
            // Each step adds the fixed constant, the field's hash and a shifted copy of the
            // running hash, so field order changes the result: the first step, from 0, gives just
            // the constant plus the nameMap hash.
            hash = ((-1640531527) + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<string, string>>(comp, @this.nameMap) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SdfDocument>>(comp, @this.parsedSdfOpt) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.unresolvedNames.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.errors.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.diagnostics.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.arrowCount + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.callCount + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.coilCount + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.flowCount + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.deviceCount + ((hash << 6) + (hash >> 2))));
            // A null string field contributes 0 instead of throwing.
            hash = ((-1640531527) + ((@this.controllerName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + ((@this.projectName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + ((@this.ds2Text?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2))));
            return hash;
        }

        /// <summary>
        /// The fields Equals(Ds2V2EmitResult, IEqualityComparer) leaves after the three names,
        /// deviceCount and flowCount, compared under comp.
        /// </summary>
        internal static bool EqualsEmitResultWithComparer(Ds2V2EmitResult @this, Ds2V2EmitResult obj, IEqualityComparer comp, Unit unitVar) =>
            @this.coilCount == obj.coilCount && @this.callCount == obj.callCount && @this.arrowCount == obj.arrowCount
            && @this.diagnostics.Equals(obj.diagnostics, comp) && @this.errors.Equals(obj.errors, comp) && @this.unresolvedNames.Equals(obj.unresolvedNames, comp)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SdfDocument>>(comp, @this.parsedSdfOpt, obj.parsedSdfOpt)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Dictionary<string, string>>(comp, @this.nameMap, obj.nameMap);

        /// <summary>
        /// The fields Equals(Ds2V2EmitResult) leaves after the three names, under F# generic
        /// equality.
        /// </summary>
        internal static bool EqualsEmitResult(Ds2V2EmitResult @this, Ds2V2EmitResult obj, Unit unitVar) =>
            @this.deviceCount == obj.deviceCount && @this.flowCount == obj.flowCount
            && EqualsEmitResultWithComparer(@this, obj, LanguagePrimitives.GenericEqualityERComparer, unitVar);

        /// <summary>
        /// Expression-bodied, so each access reads the current TagNormalizer value.
        /// </summary>
        internal static HashSet<string> reservedWords => TagNormalizer.ReservedWords;

        internal static Regex rxMultiUs => TagNormalizer.UnderscoreRun;
        internal static Regex rxZentemexSolWrs => TagNormalizer.SignalTagPattern;

        /// <summary>
        /// Accepts ASCII letters and underscore, plus the Hangul syllable, CJK unified ideograph
        /// and Hiragana/Katakana ranges; digits are deliberately excluded so an identifier cannot
        /// start with one.
        /// </summary>
        internal static bool isIdentStart(char c) =>
            (c is >= 'A' and <= 'Z') || (c is >= 'a' and <= 'z') || c == '_'
            || (c is >= '\uAC00' and <= '\uD7A3')
            || (c is >= '\u4E00' and <= '\u9FFF')
            || (c is >= '\u3040' and <= '\u30FF');

        internal static bool isIdentChar(char c) =>
            isIdentStart(c) || (c is >= '0' and <= '9');

        /// <summary>Sanitize a raw name into a valid identifier, prefixing it where needed.</summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static string safeIdent(string prefix, string raw)
        {
            // Null or whitespace-only input becomes empty, which later falls through to the bare
            // prefix.
            string safeIdent0 = string.IsNullOrWhiteSpace(raw) ? "" : raw.Trim();
            string t = safeIdent0;
            var sb1 = new System.Text.StringBuilder(t.Length + 8);
            for (int i = 0; i <= t.Length - 1; i++)
            {
                char c = t[i];
                // Plus and minus are kept distinguishable as _P and _M; every other non-identifier
                // character becomes a single underscore. For example, "A+B-1" becomes "A_PB_M1".
                _ = isIdentChar(c) ? sb1.Append(c)
                    : c == '+' ? sb1.Append("_P")
                    : c == '-' ? sb1.Append("_M")
                    : sb1.Append('_');
            }
            // Runs matched by rxMultiUs collapse to one underscore and edge underscores are
            // dropped, so " -x- " gives "x" after "_Mx_M" is trimmed... only when the run pattern
            // matches; the trim always removes leading and trailing underscores.
            string raw2 = rxMultiUs.Replace(sb1.ToString(), "_").Trim('_');
            // A leading digit gets the prefix: "9X" with prefix "Dev" gives "Dev_9X"; an empty
            // result is the prefix alone.
            string raw3 = string.IsNullOrEmpty(raw2) ? prefix :
                isIdentStart(raw2[0]) ? raw2 : $"{prefix}_{raw2}";
            // Caps the name at 64 characters and trims underscores the cut may leave at the end.
            string raw4 = raw3.Length > 64 ? raw3[..64].TrimEnd('_') : raw3;
            // Guards against the cut or an unusual prefix leaving an empty or non-identifier
            // start.
            string raw5 = string.IsNullOrEmpty(raw4) || !isIdentStart(raw4[0]) ? $"{prefix}_1" : raw4;
            string result = raw5;
            // A reserved word is kept but prefixed, so the result never equals an entry of
            // reservedWords.
            return reservedWords.Contains(result) ? $"{prefix}_{result}" : result;
        }

        /// <summary>Action / opposite-action pairs.</summary>
        internal static Tuple<string, string>[] actionPairMap => TagNormalizer.TagTranslationPairs;

        /// <summary>Split device+api — strips a _SOL/_WRS suffix from the device and sanitizes both parts.</summary>
        internal static Tuple<string, string> BuildDeviceActionPair(string dev, FSharpOption<string> apiOpt, Unit unitVar)
        {
            // Callers pass only a Some option; the check happens in
            // normalizeDeviceApiWithZentemex.
            string api = apiOpt.Value;
            // The length test keeps a bare "_SOL" or "_WRS" from being stripped to nothing;
            // "V1_SOL" becomes "V1".
            string bare = dev.Length > 4 && dev.EndsWith("_SOL", StringComparison.OrdinalIgnoreCase)
                ? dev[..(dev.Length - 4)]
                : dev.Length > 4 && dev.EndsWith("_WRS", StringComparison.OrdinalIgnoreCase)
                ? dev[..(dev.Length - 4)]
                : dev;
            return Tuple.Create(safeIdent("Dev", bare), safeIdent("Act", api));
        }

        /// <summary>
        /// Normalize device/API from a raw tag name into a sanitized (device, api) pair.
        /// Falls back to the _SOL/_WRS signal-tag pattern when no api can be split off.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static Tuple<string, string> normalizeDeviceApiWithZentemex(string rawName, string fallbackApi)
        {
            // A split api takes priority over the regex route.
            var (dev0, apiOpt) = splitDeviceApi(rawName);
            if (apiOpt is not null) return BuildDeviceActionPair(dev0, apiOpt, null);

            var m = rxZentemexSolWrs.Match(rawName);
            if (m.Success)
            {
                string devCore = m.Groups[1].Value;
                string maybeProg = m.Groups[3].Value;
                // An explicit non-blank group 4 is the action; otherwise "1ST" maps to ADV, "2ND"
                // to RET, and anything else uses group 3 itself.
                string actCore = m.Groups[4].Success && !string.IsNullOrWhiteSpace(m.Groups[4].Value) ? m.Groups[4].Value
                    : string.Equals(maybeProg, "1ST", StringComparison.OrdinalIgnoreCase) ? "ADV"
                    : string.Equals(maybeProg, "2ND", StringComparison.OrdinalIgnoreCase) ? "RET" : maybeProg;
                // When group 3 served as the action it is not repeated in the device; when it was
                // translated, it stays on the device. For a device core "CYL1" with "1ST" this
                // gives ("CYL1_1ST", "ADV").
                string devFull = string.Equals(actCore, maybeProg, StringComparison.OrdinalIgnoreCase) ? devCore : $"{devCore}_{maybeProg}";
                return Tuple.Create(safeIdent("Dev", devFull), safeIdent("Act", actCore));
            }
            // Neither route applied, so the caller's fallback api is used unchanged apart from
            // sanitizing.
            return Tuple.Create(safeIdent("Dev", dev0), safeIdent("Act", fallbackApi));
        }

        /// <summary>
        /// Same mixing scheme as ComputeEmitResultHash, applied to the CallPlan fields.
        /// </summary>
        internal static int ComputeCallPlanHash(IEqualityComparer comp, CallPlan @this, Unit unitVar)
        {
            int hash = 0;
            hash = ((-1640531527) + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.CommentText) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (@this.RawKeyList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.SensingMsValue) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + ((@this.ContactNcFlag ? 1 : 0) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.InAddr2) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.OutAddr2) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + ((@this.ApiName2?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2))));
            hash = ((-1640531527) + ((@this.DevName2?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2))));
            return hash;
        }

        internal static bool CallPlansEqual(CallPlan @this, CallPlan obj, IEqualityComparer comp, Unit unitVar)
        {
            // Names compare ordinally; the option, flag and list fields compare under comp.
            return string.Equals(@this.DevName2, obj.DevName2)
                && string.Equals(@this.ApiName2, obj.ApiName2)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.OutAddr2, obj.OutAddr2)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.InAddr2, obj.InAddr2)
                && @this.ContactNcFlag == obj.ContactNcFlag
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, @this.SensingMsValue, obj.SensingMsValue)
                && @this.RawKeyList.Equals((object)obj.RawKeyList, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.CommentText, obj.CommentText);
        }

        /// <summary>
        /// Return the pair (action, opposite) if the api set carries both sides of a known opposite pair.
        /// </summary>
        internal static FSharpOption<Tuple<string, string>> findOppositePair(IEnumerable<string> apis)
        {
            // Case-insensitive set, so membership checks ignore case; apis is enumerated here and
            // twice more per pair, so it should be re-enumerable.
            var apiSet = new HashSet<string>(apis, StringComparer.OrdinalIgnoreCase);
            FSharpOption<Tuple<string, string>> found = null;
            // Pairs are tried in table order and the first qualifying pair wins, because the next
            // iteration breaks once found is set.
            for (int i = 0; i < actionPairMap.Length; i++)
            {
                var (left, right) = actionPairMap[i];
                if (found is not null) break;
                var apiOptLeft = SeqModule.TryFind<string>(new FirstActionMatcher(left), apis);
                var apiOptRight = SeqModule.TryFind<string>(new SecondActionMatcher(right), apis);
                // Both sides must match and be different values ignoring case, so one api cannot
                // serve as its own opposite. Empty input or no qualifying pair yields None.
                if (apiOptLeft is not null && apiOptRight is not null && !apiOptLeft.Value.Equals(apiOptRight.Value, StringComparison.OrdinalIgnoreCase)
                    && apiSet.Contains(apiOptLeft.Value) && apiSet.Contains(apiOptRight.Value))
                {
                    var rightVal = apiOptRight.Value;
                    var leftVal = apiOptLeft.Value;
                    found = FSharpOption<Tuple<string, string>>.Some(Tuple.Create(leftVal, rightVal));
                }
            }
            return found;
        }

        /// <summary>Look up normalized tag info by bit key.</summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static FSharpOption<NormalizedTag> resolveTagInfo(Dictionary<string, NormalizedTag> tagsByKey, string bitKey)
        {
            // Blank or null keys return None before the lookup, so TryGetValue never receives a
            // null key; an absent key also returns None.
            NormalizedTag resolvedTag = null;
            return !(string.IsNullOrWhiteSpace(bitKey))
                   && tagsByKey.TryGetValue(bitKey, out resolvedTag)
                ? FSharpOption<NormalizedTag>.Some(resolvedTag)
                : null;
        }
    }
}
