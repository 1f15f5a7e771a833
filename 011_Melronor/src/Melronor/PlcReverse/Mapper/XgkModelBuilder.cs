/*
 * Builds names and keys for model rows from PLC tag data: it turns free-text comments into
 * identifier-like symbols, resolves a flow or POU name through regex overrides and then an
 * address-to-POU map, picks an API keyword from a symbol or comment, and parses "P"-prefixed hex
 * addresses. Row is the public nine-string output record and Enriched is a tag with its derived
 * fields; both get value equality, hashing and ordering from the static helpers at the top. The
 * comparer and predicate classes at the bottom are function objects for sorting and filtering
 * these values. The shared state is the regex caches exposed from NamePatterns; the override cache
 * is cleared once it holds more than 2000 entries.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Classifier;
using Patterns;

namespace Melronor.PlcReverse.Mapper
{
    public static class XgkModelBuilder
    {
        /// <summary>
        /// Second half of Row ordering: compares API, input name, input address, output name, then
        /// output address with ordinal comparison and returns the first nonzero result. A null
        /// string sorts before any non-null string.
        /// </summary>
        internal static int CompareRowApiAndIo(Row @this, Row obj, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.apiName, obj.apiName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.inputName, obj.inputName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.inputAddress, obj.inputAddress);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.outputName, obj.outputName);
            if (num != 0)
            {
                return num;
            }
            return string.CompareOrdinal(@this.outputAddress, obj.outputAddress);
        }

        /// <summary>
        /// Orders rows by flow, work, device and system, then hands ties to CompareRowApiAndIo, so
        /// all nine fields take part. All comparisons are ordinal, so case matters: "Abc" sorts
        /// before "abc".
        /// </summary>
        internal static int CompareRows(Row @this, Row obj, Unit unitVar)
        {
            // A null row counts as smaller, so any existing row compares greater than null.
            if (obj == null)
            {
                return 1;
            }
            int num = string.CompareOrdinal(@this.flowName, obj.flowName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.workName, obj.workName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.deviceName, obj.deviceName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.systemName, obj.systemName);
            if (num != 0)
            {
                return num;
            }
            return CompareRowApiAndIo(@this, obj, null);
        }

        /// <summary>
        /// Same field order as CompareRowApiAndIo; this copy is reached from the boxed comparison
        /// path through CompareRowsBoxed.
        /// </summary>
        internal static int CompareRowApiAndIoTemp(Row @this, Row objTemp, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.apiName, objTemp.apiName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.inputName, objTemp.inputName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.inputAddress, objTemp.inputAddress);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.outputName, objTemp.outputName);
            if (num != 0)
            {
                return num;
            }
            return string.CompareOrdinal(@this.outputAddress, objTemp.outputAddress);
        }

        /// <summary>
        /// obj and objTemp are the same argument, once as object and once typed as Row, as passed
        /// by Row.CompareTo(object, IComparer). The null test uses obj; the field comparisons use
        /// objTemp.
        /// </summary>
        internal static int CompareRowsBoxed(Row @this, object obj, Row objTemp, Unit unitVar)
        {
            // A null argument makes this row compare greater, the same as in CompareRows.
            if ((Row)obj == null)
            {
                return 1;
            }
            int num = string.CompareOrdinal(@this.flowName, objTemp.flowName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.workName, objTemp.workName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.deviceName, objTemp.deviceName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.systemName, objTemp.systemName);
            if (num != 0)
            {
                return num;
            }
            return CompareRowApiAndIoTemp(@this, objTemp, null);
        }

        /// <summary>
        /// Folds the nine fields into one int, from outputAddress back to flowName. Each step adds
        /// the field hash and the shifted running value to a fixed constant. A null field adds 0.
        /// It reads the same fields that RowValuesEqual compares, so equal rows always hash
        /// equally.
        /// </summary>
        internal static int GetRowHashCode(Row @this, Unit unitVar)
        {
            int num = 0;
            // Each step mixes in the running value with (num << 6) + (num >> 2), so the order of
            // the fields changes the result. Overflow wraps silently in the default unchecked
            // context.
            num = -1640531527 + ((@this.outputAddress == null ? 0 : @this.outputAddress.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.outputName == null ? 0 : @this.outputName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.inputAddress == null ? 0 : @this.inputAddress.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.inputName == null ? 0 : @this.inputName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.apiName == null ? 0 : @this.apiName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.systemName == null ? 0 : @this.systemName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.deviceName == null ? 0 : @this.deviceName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.workName == null ? 0 : @this.workName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.flowName == null ? 0 : @this.flowName.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Ordinal, case-sensitive equality over all nine fields, stopping at the first field that
        /// differs. The caller must already have ruled out a null obj.
        /// </summary>
        internal static bool RowValuesEqual(Row @this, Row obj, Unit unitVar)
        {
            return string.Equals(@this.flowName, obj.flowName)
                && string.Equals(@this.workName, obj.workName)
                && string.Equals(@this.deviceName, obj.deviceName)
                && string.Equals(@this.systemName, obj.systemName)
                && string.Equals(@this.apiName, obj.apiName)
                && string.Equals(@this.inputName, obj.inputName)
                && string.Equals(@this.inputAddress, obj.inputAddress)
                && string.Equals(@this.outputName, obj.outputName)
                && string.Equals(@this.outputAddress, obj.outputAddress);
        }

        /// <summary>
        /// Same field test as RowValuesEqual, but it returns false on a null row itself, so
        /// Row.Equals(Row) can pass its argument straight through.
        /// </summary>
        internal static bool RowEquals(Row @this, Row obj, Unit unitVar)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(@this.flowName, obj.flowName)
                && string.Equals(@this.workName, obj.workName)
                && string.Equals(@this.deviceName, obj.deviceName)
                && string.Equals(@this.systemName, obj.systemName)
                && string.Equals(@this.apiName, obj.apiName)
                && string.Equals(@this.inputName, obj.inputName)
                && string.Equals(@this.inputAddress, obj.inputAddress)
                && string.Equals(@this.outputName, obj.outputName)
                && string.Equals(@this.outputAddress, obj.outputAddress);
        }

        /// <summary>
        /// Tail of Enriched ordering. It compares the three key strings in order, then
        /// hasOutKeyword (false sorts before true), then addressNumber, then directionName.
        /// </summary>
        internal static int CompareEnrichedKeyAndDir(Enriched @this, Enriched obj, Unit unitVar)
        {
            Tuple<string, string, string> left = @this.keyTuple;
            Tuple<string, string, string> right = obj.keyTuple;
            // Lexicographic tuple comparison: Item2 is only looked at when Item1 ties, and Item3
            // only when Item2 ties.
            int num = string.CompareOrdinal(left.Item1, right.Item1);
            if (num == 0)
            {
                num = string.CompareOrdinal(left.Item2, right.Item2);
                if (num == 0)
                {
                    num = string.CompareOrdinal(left.Item3, right.Item3);
                }
            }
            if (num != 0)
            {
                return num;
            }
            num = (@this.hasOutKeyword ? 1 : 0) - (obj.hasOutKeyword ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            int addrN = @this.addressNumber;
            int addrN2 = obj.addressNumber;
            // Uses the sign of the comparison instead of subtracting, so extreme values cannot
            // overflow. For example, int.MinValue against 1 gives -1, where plain subtraction
            // would wrap to a positive number.
            num = (addrN > addrN2 ? 1 : 0) - (addrN < addrN2 ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            // directionName is the last tie-breaker. Two values equal in every field up to here
            // and in direction compare as 0.
            return string.CompareOrdinal(@this.directionName, obj.directionName);
        }

        /// <summary>
        /// n is the tag comparison already worked out by Enriched.CompareTo. A positive n is
        /// returned unchanged, and callers return negatives themselves, so the field chain below
        /// runs only when the tags tie.
        /// </summary>
        internal static int CompareEnrichedWithPrior(Enriched @this, Enriched obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            // On a tag tie the order is symbol, flow, device, then API, all ordinal, and then the
            // key and direction fields in CompareEnrichedKeyAndDir.
            int num = string.CompareOrdinal(@this.symbolName, obj.symbolName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.flowName, obj.flowName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.deviceName, obj.deviceName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.apiName, obj.apiName);
            if (num != 0)
            {
                return num;
            }
            return CompareEnrichedKeyAndDir(@this, obj, null);
        }

        /// <summary>
        /// Same order as CompareEnrichedKeyAndDir; reached only from the comparer-taking CompareTo
        /// overload through CompareEnrichedWithPriorTemp.
        /// </summary>
        internal static int CompareEnrichedKeyAndDirTemp(Enriched @this, Enriched objTemp, Unit unitVar)
        {
            Tuple<string, string, string> left = @this.keyTuple;
            Tuple<string, string, string> right = objTemp.keyTuple;
            int num = string.CompareOrdinal(left.Item1, right.Item1);
            if (num == 0)
            {
                num = string.CompareOrdinal(left.Item2, right.Item2);
                if (num == 0)
                {
                    num = string.CompareOrdinal(left.Item3, right.Item3);
                }
            }
            if (num != 0)
            {
                return num;
            }
            num = (@this.hasOutKeyword ? 1 : 0) - (objTemp.hasOutKeyword ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            int addrN = @this.addressNumber;
            int addrN2 = objTemp.addressNumber;
            num = (addrN > addrN2 ? 1 : 0) - (addrN < addrN2 ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            return string.CompareOrdinal(@this.directionName, objTemp.directionName);
        }

        /// <summary>
        /// Twin of CompareEnrichedWithPrior for the IComparer-based path; the positive-n shortcut
        /// and the field order are the same.
        /// </summary>
        internal static int CompareEnrichedWithPriorTemp(Enriched @this, Enriched objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            int num = string.CompareOrdinal(@this.symbolName, objTemp.symbolName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.flowName, objTemp.flowName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.deviceName, objTemp.deviceName);
            if (num != 0)
            {
                return num;
            }
            num = string.CompareOrdinal(@this.apiName, objTemp.apiName);
            if (num != 0)
            {
                return num;
            }
            return CompareEnrichedKeyAndDirTemp(@this, objTemp, null);
        }

        /// <summary>
        /// Combines all nine Enriched fields with the same shift-and-add step used for Row, from
        /// directionName back to tagValue. The tag is hashed with the supplied comparer, so the
        /// result follows that comparer's idea of tag equality.
        /// </summary>
        internal static int GetEnrichedHashCode(IEqualityComparer comp, Enriched @this, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + ((@this.directionName == null ? 0 : @this.directionName.GetHashCode()) + ((num << 6) + (num >> 2)));
            // addressNumber goes in as its own hash value, and hasOutKeyword as 0 or 1.
            num = -1640531527 + (@this.addressNumber + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.hasOutKeyword ? 1 : 0) + ((num << 6) + (num >> 2)));
            Tuple<string, string, string> tuple = @this.keyTuple;
            // The three key strings are first merged into one value by h = ((h << 5) + h) ^ next,
            // with null as 0, before that value enters the main fold.
            int keyHash = tuple.Item1 == null ? 0 : tuple.Item1.GetHashCode();
            keyHash = ((keyHash << 5) + keyHash) ^ (tuple.Item2 == null ? 0 : tuple.Item2.GetHashCode());
            keyHash = ((keyHash << 5) + keyHash) ^ (tuple.Item3 == null ? 0 : tuple.Item3.GetHashCode());
            num = -1640531527 + (keyHash + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.apiName == null ? 0 : @this.apiName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.deviceName == null ? 0 : @this.deviceName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.flowName == null ? 0 : @this.flowName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.symbolName == null ? 0 : @this.symbolName.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.tagValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Checks only device, API, key tuple, hasOutKeyword, addressNumber and direction.
        /// Enriched.Equals(Enriched, IEqualityComparer) tests the tag, symbol and flow before
        /// calling this, and together they cover all nine fields.
        /// </summary>
        internal static bool EnrichedValuesEqual(Enriched @this, Enriched obj, Unit unitVar)
        {
            if (!string.Equals(@this.deviceName, obj.deviceName) || !string.Equals(@this.apiName, obj.apiName))
            {
                return false;
            }
            Tuple<string, string, string> tuple = @this.keyTuple;
            Tuple<string, string, string> tuple2 = obj.keyTuple;
            bool keysEqual = string.Equals(tuple.Item1, tuple2.Item1)
                && string.Equals(tuple.Item2, tuple2.Item2)
                && string.Equals(tuple.Item3, tuple2.Item3);
            return keysEqual
                && @this.hasOutKeyword == obj.hasOutKeyword
                && @this.addressNumber == obj.addressNumber
                && string.Equals(@this.directionName, obj.directionName);
        }

        /// <summary>
        /// Full equality over all nine fields, with null giving false. The tag uses its own Equals
        /// without a comparer; the key tuple uses F# generic equality, which compares the three
        /// strings element by element.
        /// </summary>
        internal static bool EnrichedEquals(Enriched @this, Enriched obj, Unit unitVar)
        {
            if (obj == null)
            {
                return false;
            }
            return @this.tagValue.Equals(obj.tagValue)
                && string.Equals(@this.symbolName, obj.symbolName)
                && string.Equals(@this.flowName, obj.flowName)
                && string.Equals(@this.deviceName, obj.deviceName)
                && string.Equals(@this.apiName, obj.apiName)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Tuple<string, string, string>>(@this.keyTuple, obj.keyTuple)
                && @this.hasOutKeyword == obj.hasOutKeyword
                && @this.addressNumber == obj.addressNumber
                && string.Equals(@this.directionName, obj.directionName);
        }

        /// <summary>
        /// This accessor and the ones below return objects held in NamePatterns, so each call sees
        /// the same shared Regex or cache instance.
        /// </summary>
        internal static Regex rxWs
        {
            get
            {
                return NamePatterns.WhitespaceRun;
            }
        }

        internal static Regex rxNonWord
        {
            get
            {
                return NamePatterns.InvalidNameChars;
            }
        }

        internal static Regex rxMultiUs
        {
            get
            {
                return NamePatterns.RepeatedUnderscores;
            }
        }

        internal static Regex rxPHexSuffix
        {
            get
            {
                return NamePatterns.TrailingHexSuffix;
            }
        }

        internal static Regex rxHashAny
        {
            get
            {
                return NamePatterns.HashNumber;
            }
        }

        internal static Regex rxStationS
        {
            get
            {
                return NamePatterns.StepPrefix;
            }
        }

        internal static Regex rxStartAnchored
        {
            get
            {
                return NamePatterns.UnitNumberPrefix;
            }
        }

        internal static Regex rxStartAnchoredUnit
        {
            get
            {
                return NamePatterns.ShortUnitNumberPrefix;
            }
        }

        internal static Regex rxIecIo
        {
            get
            {
                return NamePatterns.PlcAddressPrefix;
            }
        }

        internal static Regex rxMitsuIo
        {
            get
            {
                return NamePatterns.HexAddress;
            }
        }

        /// <summary>
        /// These four accessors expose shared concurrent dictionaries from NamePatterns that map
        /// pattern text to a Regex. Only rxSiteOverrideCache is read and written in this class.
        /// </summary>
        internal static ConcurrentDictionary<string, Regex> rxFlowCache
        {
            get
            {
                return NamePatterns.PatternCacheMain;
            }
        }

        internal static ConcurrentDictionary<string, Regex> rxApiCache
        {
            get
            {
                return NamePatterns.PatternCacheSecondary;
            }
        }

        internal static ConcurrentDictionary<string, Regex> rxSiteOverrideCache
        {
            get
            {
                return NamePatterns.PatternCacheTertiary;
            }
        }

        internal static ConcurrentDictionary<string, Regex> rxKoreanNormCache
        {
            get
            {
                return NamePatterns.PatternCacheQuaternary;
            }
        }

        /// <summary>
        /// Turns a comment into a symbol. It keeps letters, digits, '_', '#' and Hangul syllables,
        /// drops apostrophes, spells '+' as "P" and '-' as "M", and folds every other run of
        /// characters into one '_'. Trace: "Cyl +Ext" gives "Cyl", then '_' for the space, then "P"
        /// with no extra '_' because a separator was just written, then "Ext", so the result is
        /// "Cyl_PExt". "A-B" gives "A_MB".
        /// </summary>
        internal static string ConvertCommentToSymbol(string com, string addr, Unit unitVar)
        {
            int length = com.Length;
            StringBuilder stringBuilder = new StringBuilder(length);
            // Starts as true so that leading separators never produce a leading '_'.
            bool atSeparator = true;
            for (int i = 0; i < length; i++)
            {
                char c = com[i];
                // Apostrophes are skipped without acting as separators, so "it's" becomes "its".
                if (c == '\'')
                {
                    continue;
                }
                if (char.IsLetterOrDigit(c) || c == '_' || c == '#' || (c >= '가' && c <= '힣'))
                {
                    stringBuilder.Append(c);
                    atSeparator = false;
                }
                else if (c == '+')
                {
                    // A '_' goes before the P only if the previous output was not already a
                    // separator. atSeparator then turns false, so a following space still adds a
                    // '_' ("A+ B" gives "A_P_B").
                    if (!atSeparator)
                    {
                        stringBuilder.Append('_');
                    }
                    stringBuilder.Append('P');
                    atSeparator = false;
                }
                else if (c == '-')
                {
                    if (!atSeparator)
                    {
                        stringBuilder.Append('_');
                    }
                    stringBuilder.Append('M');
                    atSeparator = false;
                }
                else if (!atSeparator)
                {
                    // Any other character writes one '_' and sets the flag, so a run like " - "
                    // after text gives a single '_' before the M rather than several.
                    stringBuilder.Append('_');
                    atSeparator = true;
                }
            }
            // Only a trailing '_' needs trimming, because leading ones are never written and inner
            // runs are already collapsed; this also removes a '_' kept from the input itself.
            int num = stringBuilder.Length;
            while (num > 0 && stringBuilder[num - 1] == '_')
            {
                num--;
                stringBuilder.Length = num;
            }
            // A comment made only of separators, such as "!!", leaves nothing, and the address is
            // used as the symbol instead.
            if (num == 0)
            {
                return addr;
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Picks a symbol in priority order. A non-empty variable name is used as is; otherwise a
        /// blank or whitespace comment gives the address; otherwise the comment is converted. The
        /// converted form can still fall back to the address.
        /// </summary>
        internal static string synthesizeSymbol(string @var, string com, string addr)
        {
            string text;
            if (@var == null)
            {
                text = "";
            }
            else
            {
                text = @var;
            }
            string a = text;
            if (!string.Equals(a, ""))
            {
                return a;
            }
            if (string.IsNullOrWhiteSpace(com))
            {
                return addr;
            }
            return ConvertCommentToSymbol(com, addr, null);
        }

        /// <summary>
        /// Like ConvertCommentToSymbol but with no '+'/'-' mapping and no apostrophe skip: every
        /// character outside the kept set is a separator. Example: "Main Flow (A)" becomes
        /// "Main_Flow_A". An input that reduces to nothing returns "".
        /// </summary>
        internal static string SanitizeIdentifierTruncated(string raw, Unit unitVar)
        {
            int length = raw.Length;
            // Only the first 40 input characters are scanned, so the output is at most 40
            // characters. Anything after them is dropped even if it would have been kept.
            int limit = length < 40 ? length : 40;
            StringBuilder stringBuilder = new StringBuilder(limit);
            bool atSeparator = true;
            for (int i = 0; i < limit; i++)
            {
                char c = raw[i];
                if (char.IsLetterOrDigit(c) || c == '_' || c == '#' || (c >= '가' && c <= '힣'))
                {
                    stringBuilder.Append(c);
                    atSeparator = false;
                }
                else if (!atSeparator)
                {
                    stringBuilder.Append('_');
                    atSeparator = true;
                }
            }
            int num = stringBuilder.Length;
            while (num > 0 && stringBuilder[num - 1] == '_')
            {
                num--;
                stringBuilder.Length = num;
            }
            if (num == 0)
            {
                return "";
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Null or empty input returns "" before reaching SanitizeIdentifierTruncated, which would
        /// throw on null when it reads raw.Length.
        /// </summary>
        internal static string sanitizeFlowName(string raw)
        {
            if (raw == null || string.Equals(raw, ""))
            {
                return "";
            }
            return SanitizeIdentifierTruncated(raw, null);
        }

        /// <summary>
        /// Returns "#" followed by capture group 1 of the first HashNumber match, or None for null,
        /// empty or non-matching text.
        /// </summary>
        internal static FSharpOption<string> ExtractHashSuffix(string text)
        {
            if (text == null || string.Equals(text, ""))
            {
                return null;
            }
            Match match = rxHashAny.Match(text);
            if (match.Success)
            {
                return FSharpOption<string>.Some("#" + match.Groups[1].Value);
            }
            return null;
        }

        /// <summary>
        /// Returns capture group 1 of the StepPrefix match, upper-cased when its first or second
        /// character is lower case. Examples: "st" becomes "ST", "Ab" becomes "AB", and "AB" or "S"
        /// stay as they are.
        /// </summary>
        internal static FSharpOption<string> ExtractStationName(string text)
        {
            if (text == null || string.Equals(text, ""))
            {
                return null;
            }
            Match match = rxStationS.Match(text);
            if (match.Success)
            {
                string value = match.Groups[1].Value;
                bool hasLower;
                if (char.IsLower(value[0]))
                {
                    hasLower = true;
                }
                else if (value.Length > 1)
                {
                    hasLower = char.IsLower(value[1]);
                }
                else
                {
                    hasLower = false;
                }
                string value2;
                if (hasLower)
                {
                    value2 = value.ToUpperInvariant();
                }
                else
                {
                    value2 = value;
                }
                return FSharpOption<string>.Some(value2);
            }
            return null;
        }

        /// <summary>
        /// Tries UnitNumberPrefix first, which yields "#" plus group 1. Only if that fails does it
        /// try ShortUnitNumberPrefix, which yields groups 1 and 2 joined with nothing between them.
        /// Otherwise it returns None.
        /// </summary>
        internal static FSharpOption<string> ExtractAnchoredAddress(string text)
        {
            if (text == null || string.Equals(text, ""))
            {
                return null;
            }
            Match match = rxStartAnchored.Match(text);
            if (match.Success)
            {
                return FSharpOption<string>.Some("#" + match.Groups[1].Value);
            }
            Match match2 = rxStartAnchoredUnit.Match(text);
            if (match2.Success)
            {
                return FSharpOption<string>.Some(match2.Groups[1].Value + match2.Groups[2].Value);
            }
            return null;
        }

        /// <summary>
        /// Resolves a flow name for a tag. First each override pattern is tested against the
        /// comment in array order and the first match's value wins. Failing that, the address is
        /// looked up in pouByAddr and the POU name is sanitized. "" means nothing was found.
        /// </summary>
        internal static string ResolvePouName(Dictionary<string, string> pouByAddr, KeyValuePair<string, string>[] sortedOverrides, List<string> warnings, string addr, string com, Unit unitVar)
        {
            FSharpOption<string> overrideHit = null;
            // Override patterns are only tried when there are overrides and a non-empty comment;
            // otherwise the code goes straight to the address lookup.
            if (sortedOverrides.Length != 0 && com != null && !string.Equals(com, ""))
            {
                // overrideHit in the loop condition stops the scan at the first matching key, so
                // earlier entries in sortedOverrides take priority.
                for (int i = 0; overrideHit == null && i < sortedOverrides.Length; i++)
                {
                    KeyValuePair<string, string> keyValuePair = sortedOverrides[i];
                    try
                    {
                        string key = keyValuePair.Key;
                        Regex cachedValue;
                        Regex regex;
                        if (rxSiteOverrideCache.TryGetValue(key, out cachedValue))
                        {
                            regex = cachedValue;
                        }
                        else
                        {
                            // Bounds the shared cache. When it holds more than 2000 patterns,
                            // every entry is dropped before the new one is added, and later calls
                            // compile them again.
                            if (rxSiteOverrideCache.Count > 2000)
                            {
                                rxSiteOverrideCache.Clear();
                            }
                            // The Regex is built before GetOrAdd runs, so a bad pattern throws
                            // here, ignoring case, and is caught below. If another thread stored
                            // the key first, that stored instance is the one used.
                            regex = rxSiteOverrideCache.GetOrAdd(key, new Regex(key, RegexOptions.IgnoreCase | RegexOptions.Compiled));
                        }
                        if (regex.IsMatch(com))
                        {
                            overrideHit = FSharpOption<string>.Some(keyValuePair.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing pattern only adds a warning with its key and the exception
                        // message, and the loop moves on to the next override, so one bad key does
                        // not stop resolution.
                        warnings.Add(string.Concat("[XgkModelBuilder] siteOverrides 정규식 오류 (key='", keyValuePair.Key, "'): ", ex.Message));
                    }
                }
            }
            if (overrideHit != null)
            {
                return overrideHit.Value;
            }
            if (pouByAddr.Count != 0 && addr != null && !string.Equals(addr, ""))
            {
                string pouName = "";
                bool found = pouByAddr.TryGetValue(addr, out pouName);
                // An exact-address miss on a '%'-prefixed address gets a second try with
                // LsClassifier.normalizeLsAddress. A normalized form of "" is not looked up.
                if (!found && addr[0] == '%')
                {
                    string normalized = LsClassifier.normalizeLsAddress(addr);
                    if (!string.Equals(normalized, ""))
                    {
                        found = pouByAddr.TryGetValue(normalized, out pouName);
                    }
                }
                if (found)
                {
                    // A POU name that sanitizes to "" counts as not found and gives "".
                    string flow = sanitizeFlowName(pouName);
                    if (!string.Equals(flow, ""))
                    {
                        return flow;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Same override scan as ResolvePouName, but tested against the symbol. When no pattern
        /// matches the symbol, ResolvePouName runs, which scans the overrides again against the
        /// comment and then tries the address map.
        /// </summary>
        internal static string ResolveOverrideBySymbol(Dictionary<string, string> pouByAddr, KeyValuePair<string, string>[] sortedOverrides, List<string> warnings, string addr, string sym, string com, Unit unitVar)
        {
            FSharpOption<string> overrideHit = null;
            if (sortedOverrides.Length != 0 && sym != null && !string.Equals(sym, ""))
            {
                for (int i = 0; overrideHit == null && i < sortedOverrides.Length; i++)
                {
                    KeyValuePair<string, string> keyValuePair = sortedOverrides[i];
                    try
                    {
                        string key = keyValuePair.Key;
                        Regex cachedValue;
                        Regex regex;
                        if (rxSiteOverrideCache.TryGetValue(key, out cachedValue))
                        {
                            regex = cachedValue;
                        }
                        else
                        {
                            if (rxSiteOverrideCache.Count > 2000)
                            {
                                rxSiteOverrideCache.Clear();
                            }
                            regex = rxSiteOverrideCache.GetOrAdd(key, new Regex(key, RegexOptions.IgnoreCase | RegexOptions.Compiled));
                        }
                        if (regex.IsMatch(sym))
                        {
                            overrideHit = FSharpOption<string>.Some(keyValuePair.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        warnings.Add(string.Concat("[XgkModelBuilder] siteOverrides 정규식 오류 (key='", keyValuePair.Key, "'): ", ex.Message));
                    }
                }
            }
            if (overrideHit != null)
            {
                return overrideHit.Value;
            }
            // The fallback passes the same overrides, warnings list and shared cache, so patterns
            // compiled during the symbol pass are reused by the comment pass.
            return ResolvePouName(pouByAddr, sortedOverrides, warnings, addr, com, null);
        }

        /// <summary>
        /// Finds which of the first sortedKwLen keywords sits latest in the symbol as an
        /// '_'-delimited token. Trace with "CYL1_ADV_SOL" and ["ADV","SOL"]: "_ADV_" at index 4
        /// gives end 8; "_SOL_" is absent but the symbol ends with "_SOL", giving end 12, so "SOL"
        /// is returned.
        /// </summary>
        internal static FSharpOption<string> FindKeywordInSymbol(string[] sortedKw, string sym, int sortedKwLen, Unit unitVar)
        {
            int length = sym.Length;
            string best = "";
            int bestEnd = -1;
            for (int i = 0; i < sortedKwLen; i++)
            {
                string keyword = sortedKw[i];
                int keywordLength = keyword.Length;
                string wrapped = "_" + keyword + "_";
                string prefixed = "_" + keyword;
                // Only the first occurrence is looked at, matching without regard to case. end is
                // the index just past the keyword.
                int wrappedIndex = sym.IndexOf(wrapped, StringComparison.OrdinalIgnoreCase);
                int end;
                if (wrappedIndex >= 0)
                {
                    end = wrappedIndex + 1 + keywordLength;
                }
                else if (sym.EndsWith(prefixed, StringComparison.OrdinalIgnoreCase))
                {
                    // A keyword at the very end of the symbol counts as ending at the symbol's
                    // length, the highest end possible.
                    end = length;
                }
                else
                {
                    end = -1;
                    // A bare "_kw" inside the symbol only counts when the next character is upper
                    // case or a digit, as in "_UPx1" failing but "_UPLimit" or "_UP2" passing. The
                    // case test is exact even though the search ignores case.
                    int prefixedIndex = sym.IndexOf(prefixed, StringComparison.OrdinalIgnoreCase);
                    if (prefixedIndex >= 0)
                    {
                        int next = prefixedIndex + 1 + keywordLength;
                        if (next < length && (char.IsUpper(sym[next]) || char.IsDigit(sym[next])))
                        {
                            end = next;
                        }
                    }
                }
                if (end >= 0)
                {
                    // A later end wins. On equal ends the longer keyword wins, so with "X_CLAMP"
                    // the keyword "CLAMP" beats "AMP" only if "_AMP" were found at the same end,
                    // which a leading '_' rules out here.
                    int order = end.CompareTo(bestEnd);
                    if (order > 0 || (order == 0 && keywordLength > best.Length))
                    {
                        best = keyword;
                        bestEnd = end;
                    }
                }
            }
            if (bestEnd < 0)
            {
                return null;
            }
            return FSharpOption<string>.Some(best);
        }

        /// <summary>
        /// Chooses the API name: a keyword found in the symbol first, then the first keyword in
        /// sortedKw order contained in the comment, else "DO". An empty keyword array always
        /// returns "DO".
        /// </summary>
        internal static string extractApi(string[] sortedKw, string sym, string com)
        {
            int num = sortedKw.Length;
            FSharpOption<string> fSharpOption;
            if (sym == null || string.Equals(sym, ""))
            {
                fSharpOption = null;
            }
            else
            {
                fSharpOption = FindKeywordInSymbol(sortedKw, sym, num, null);
            }
            if (fSharpOption != null)
            {
                return fSharpOption.Value;
            }
            FSharpOption<string> fSharpOption2 = null;
            if (com != null && !string.Equals(com, ""))
            {
                // The comment search is ordinal and case-sensitive, unlike the symbol search. The
                // first hit in array order wins, so a longer-first array prefers "ADVANCE" over
                // "ADV" when both appear.
                for (int i = 0; fSharpOption2 == null && i < num; i++)
                {
                    if (com.Contains(sortedKw[i]))
                    {
                        fSharpOption2 = FSharpOption<string>.Some(sortedKw[i]);
                    }
                }
            }
            if (fSharpOption2 == null)
            {
                return "DO";
            }
            return fSharpOption2.Value;
        }

        /// <summary>
        /// Parses an address of the form "P&lt;hex&gt;" to an int, for example "P1A" to 26. Null, a
        /// lone "P", no leading "P", or text that is not hex or does not fit in an int gives None.
        /// </summary>
        internal static FSharpOption<int> addrHex(string addr)
        {
            if (addr == null || addr.Length < 2 || !addr.StartsWith("P"))
            {
                return null;
            }
            int num = 0;
            if (int.TryParse(addr.AsSpan(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out num))
            {
                return FSharpOption<int>.Some(num);
            }
            return null;
        }

        /// <summary>
        /// True when any keyword occurs in the text, ignoring case; the scan stops at the first
        /// hit. Null or empty text, or an empty keyword array, gives false.
        /// </summary>
        internal static bool hasOutputKeyword(string[] outputKwUp, string text)
        {
            if (text == null || string.Equals(text, ""))
            {
                return false;
            }
            bool flag = false;
            for (int num = 0; !flag && num < outputKwUp.Length; num++)
            {
                if (text.Contains(outputKwUp[num], StringComparison.OrdinalIgnoreCase))
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Walks the list and returns the first Enriched whose tag address equals addr (ordinal),
        /// or None for an empty list or no match.
        /// </summary>
        internal static FSharpOption<Enriched> FindEnrichedByAddress(string addr, FSharpList<Enriched> xs)
        {
            FSharpOption<Enriched> fSharpOption = null;
            for (FSharpList<Enriched> fSharpList = xs; !fSharpList.IsEmpty && fSharpOption == null; fSharpList = fSharpList.Tail)
            {
                if (string.Equals(fSharpList.Head.tagValue.address, addr))
                {
                    fSharpOption = FSharpOption<Enriched>.Some(fSharpList.Head);
                }
            }
            return fSharpOption;
        }

        /// <summary>
        /// Public entry that sorts the keywords longest first with KeywordLengthComparer before
        /// calling extractApi, which relies on that order for its comment search. A null array
        /// throws ArgumentNullException with parameter name "array".
        /// </summary>
        public static string extractApiTest(string[] apiKeywords, string sym, string com)
        {
            if (apiKeywords == null)
            {
                throw new ArgumentNullException("array");
            }
            return extractApi(ArrayModule.SortWith<string>(KeywordLengthComparer.Instance, apiKeywords), sym, com);
        }

        /// <summary>
        /// Immutable output record of nine strings: flow, work, device and system, the API name,
        /// and the input and output name and address pairs. Equality, hashing and ordering all use
        /// these nine fields through the static helpers above.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class Row : IEquatable<Row>, IStructuralEquatable, IComparable<Row>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string flowName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string workName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string deviceName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string systemName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string apiName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string inputName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string inputAddress;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string outputName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string outputAddress;

            public string Flow
            {
                [DebuggerNonUserCode]
                get
                {
                    return flowName;
                }
            }

            public string Work
            {
                [DebuggerNonUserCode]
                get
                {
                    return workName;
                }
            }

            public string Device
            {
                [DebuggerNonUserCode]
                get
                {
                    return deviceName;
                }
            }

            public string System
            {
                [DebuggerNonUserCode]
                get
                {
                    return systemName;
                }
            }

            public string Api
            {
                [DebuggerNonUserCode]
                get
                {
                    return apiName;
                }
            }

            public string InName
            {
                [DebuggerNonUserCode]
                get
                {
                    return inputName;
                }
            }

            public string InAddress
            {
                [DebuggerNonUserCode]
                get
                {
                    return inputAddress;
                }
            }

            public string OutName
            {
                [DebuggerNonUserCode]
                get
                {
                    return outputName;
                }
            }

            public string OutAddress
            {
                [DebuggerNonUserCode]
                get
                {
                    return outputAddress;
                }
            }

            /// <summary>
            /// Values are stored exactly as given; null strings are allowed and count as 0 in
            /// hashing and sort first in ordering.
            /// </summary>
            public Row(string flow, string work, string device, string system, string api, string inName, string inAddress, string outName, string outAddress)
            {
                flowName = flow;
                workName = work;
                deviceName = device;
                systemName = system;
                apiName = api;
                inputName = inName;
                inputAddress = inAddress;
                outputName = outName;
                outputAddress = outAddress;
            }

            /// <summary>
            /// Formats the record with F# "%+A", which prints each field name with its value.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Row, string>>(new PrintfFormat<FSharpFunc<Row, string>, Unit, string, string, Row>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Ordinal field-by-field ordering from CompareRows; a null argument gives 1.
            /// </summary>
            public int CompareTo(Row obj)
            {
                return CompareRows(this, obj, null);
            }

            /// <summary>
            /// An argument that is not a Row makes the cast throw InvalidCastException; null goes
            /// through as a null Row.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((Row)obj);
            }

            /// <summary>
            /// Casts once and passes both the boxed and the typed reference to CompareRowsBoxed,
            /// which gives the same field order as CompareTo(Row).
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Row row = (Row)obj;
                return CompareRowsBoxed(this, obj, row, null);
            }

            /// <summary>
            /// The hash depends only on the nine string fields, through GetRowHashCode.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return GetRowHashCode(this, null);
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Null gives false; otherwise all nine fields must match ordinally, which keeps
            /// equality consistent with GetRowHashCode.
            /// </summary>
            public bool Equals(Row obj, IEqualityComparer comp)
            {
                if (obj != null)
                {
                    return RowValuesEqual(this, obj, null);
                }
                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Any object that is not a Row, including null, is unequal.
                Row obj2 = obj as Row;
                if (obj2 != null)
                {
                    return Equals(obj2, comp);
                }
                return false;
            }

            /// <summary>
            /// Same result as Equals(Row, IEqualityComparer), with null handled inside RowEquals.
            /// </summary>
            public bool Equals(Row obj)
            {
                return RowEquals(this, obj, null);
            }

            public sealed override bool Equals(object obj)
            {
                Row obj2 = obj as Row;
                if (obj2 != null)
                {
                    return Equals(obj2);
                }
                return false;
            }
        }

        /// <summary>
        /// A normalized tag together with its symbol, flow, device and API names, a three-string
        /// key, whether an output keyword was seen, a numeric address and a direction name.
        /// Ordering starts with the tag, then the names, then the key, flag, number and direction.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class Enriched : IEquatable<Enriched>, IStructuralEquatable, IComparable<Enriched>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal NormalizedTag tagValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string symbolName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string flowName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string deviceName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string apiName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Tuple<string, string, string> keyTuple;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool hasOutKeyword;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int addressNumber;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string directionName;

            internal NormalizedTag Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return tagValue;
                }
            }

            internal string Sym
            {
                [DebuggerNonUserCode]
                get
                {
                    return symbolName;
                }
            }

            internal string Flow
            {
                [DebuggerNonUserCode]
                get
                {
                    return flowName;
                }
            }

            internal string Device
            {
                [DebuggerNonUserCode]
                get
                {
                    return deviceName;
                }
            }

            internal string Api
            {
                [DebuggerNonUserCode]
                get
                {
                    return apiName;
                }
            }

            internal Tuple<string, string, string> Key
            {
                [DebuggerNonUserCode]
                get
                {
                    return keyTuple;
                }
            }

            internal bool HasOutKw
            {
                [DebuggerNonUserCode]
                get
                {
                    return hasOutKeyword;
                }
            }

            internal int AddrN
            {
                [DebuggerNonUserCode]
                get
                {
                    return addressNumber;
                }
            }

            internal string Dir
            {
                [DebuggerNonUserCode]
                get
                {
                    return directionName;
                }
            }

            internal Enriched(NormalizedTag tag, string sym, string flow, string device, string api, Tuple<string, string, string> key, bool hasOutKw, int addrN, string dir)
            {
                tagValue = tag;
                symbolName = sym;
                flowName = flow;
                deviceName = device;
                apiName = api;
                keyTuple = key;
                hasOutKeyword = hasOutKw;
                addressNumber = addrN;
                directionName = dir;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Enriched, string>>(new PrintfFormat<FSharpFunc<Enriched, string>, Unit, string, string, Enriched>("%+A")).Invoke(this);
            }

            /// <summary>
            /// The tag comparison with the F# generic comparer decides first. A negative result is
            /// returned here, a positive one is returned by CompareEnrichedWithPrior, and only a
            /// tie walks the remaining fields. A null argument gives 1.
            /// </summary>
            public int CompareTo(Enriched obj)
            {
                if (obj != null)
                {
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    int num = tagValue.CompareTo((object)obj.tagValue, genericComparer);
                    if (num < 0)
                    {
                        return num;
                    }
                    return CompareEnrichedWithPrior(this, obj, num, null);
                }
                return 1;
            }

            public int CompareTo(object obj)
            {
                return CompareTo((Enriched)obj);
            }

            /// <summary>
            /// Same as CompareTo(Enriched) but compares the tags with the supplied comparer and
            /// continues through the Temp helpers. A non-Enriched argument makes the cast throw.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Enriched enriched = (Enriched)obj;
                if (enriched != null)
                {
                    int num = tagValue.CompareTo((object)enriched.tagValue, comp);
                    if (num < 0)
                    {
                        return num;
                    }
                    return CompareEnrichedWithPriorTemp(this, enriched, num, null);
                }
                return 1;
            }

            /// <summary>
            /// The hash covers all nine fields, and the tag part uses the given comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return GetEnrichedHashCode(comp, this, null);
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Tests the tag with the given comparer, then symbol and flow, and only then runs
            /// EnrichedValuesEqual for the other six fields, so cheap mismatches exit early.
            /// </summary>
            internal bool Equals(Enriched obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                if (tagValue.Equals(obj.tagValue, comp) && string.Equals(symbolName, obj.symbolName) && string.Equals(flowName, obj.flowName))
                {
                    return EnrichedValuesEqual(this, obj, null);
                }
                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                Enriched obj2 = obj as Enriched;
                if (obj2 != null)
                {
                    return Equals(obj2, comp);
                }
                return false;
            }

            /// <summary>
            /// Uses the tag's own Equals instead of a supplied comparer; null gives false.
            /// </summary>
            public bool Equals(Enriched obj)
            {
                return EnrichedEquals(this, obj, null);
            }

            public sealed override bool Equals(object obj)
            {
                Enriched obj2 = obj as Enriched;
                if (obj2 != null)
                {
                    return Equals(obj2);
                }
                return false;
            }
        }

        /// <summary>
        /// Orders strings longest first. Invoke("SOL","ADVANCE") returns 1 because 7 &gt; 3, so
        /// "SOL" sorts after "ADVANCE". Equal lengths give 0.
        /// </summary>
        [Serializable]
        internal sealed class LengthDescendingComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            internal static readonly LengthDescendingComparer Instance = new LengthDescendingComparer();

            [DebuggerNonUserCode]
            internal LengthDescendingComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                // Taking b's length first is what makes the order descending.
                int num = StringModule.Length(b);
                int num2 = StringModule.Length(a);
                return (num > num2 ? 1 : 0) - (num < num2 ? 1 : 0);
            }
        }

        /// <summary>
        /// Orders key/value pairs by key length, longest key first. Equal lengths compare as 0, and
        /// a null key throws when its Length is read.
        /// </summary>
        [Serializable]
        internal sealed class KeyLengthDescendingComparer : OptimizedClosures.FSharpFunc<KeyValuePair<string, string>, KeyValuePair<string, string>, int>
        {
            internal static readonly KeyLengthDescendingComparer Instance = new KeyLengthDescendingComparer();

            [DebuggerNonUserCode]
            internal KeyLengthDescendingComparer()
            {
            }

            public override int Invoke(KeyValuePair<string, string> a, KeyValuePair<string, string> b)
            {
                int num = b.Key.Length;
                return num.CompareTo(a.Key.Length);
            }
        }

        /// <summary>
        /// Orders Enriched values by addressNumber ascending, then by the tag's address string
        /// ordinally, so two tags with the same number still get a fixed order.
        /// </summary>
        internal static class AddrThenTagOrder
        {
            internal static int Invoke(Enriched a, Enriched b)
            {
                int num = a.addressNumber.CompareTo(b.addressNumber);
                if (num != 0)
                {
                    return num;
                }
                return string.CompareOrdinal(a.tagValue.address, b.tagValue.address);
            }
        }

        /// <summary>
        /// Selects values whose symbol ends with "_O", ignoring case, so "x_o" matches too.
        /// </summary>
        [Serializable]
        internal sealed class OutputSymbolPredicate : FSharpFunc<Enriched, bool>
        {
            internal static readonly OutputSymbolPredicate Instance = new OutputSymbolPredicate();

            [DebuggerNonUserCode]
            internal OutputSymbolPredicate()
            {
            }

            public override bool Invoke(Enriched v)
            {
                return v.symbolName.EndsWith("_O", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Selects inputs: direction exactly "Input", or, when hasOSuffix is set, a symbol ending
        /// with "_I" in any case. With the flag off, the suffix alone is not enough.
        /// </summary>
        [Serializable]
        internal sealed class InputDirectionPredicate : FSharpFunc<Enriched, bool>
        {
            public bool hasOSuffix;

            [DebuggerNonUserCode]
            internal InputDirectionPredicate(bool hasOSuffix)
            {
                this.hasOSuffix = hasOSuffix;
            }

            public override bool Invoke(Enriched v)
            {
                if (string.Equals(v.directionName, "Input"))
                {
                    return true;
                }
                if (hasOSuffix)
                {
                    return v.symbolName.EndsWith("_I", StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
        }

        /// <summary>
        /// Function-object form of AddrThenTagOrder with the same ordering: addressNumber
        /// ascending, then the tag address ordinally.
        /// </summary>
        [Serializable]
        internal sealed class AddrThenTagComparer : OptimizedClosures.FSharpFunc<Enriched, Enriched, int>
        {
            internal static readonly AddrThenTagComparer Instance = new AddrThenTagComparer();

            [DebuggerNonUserCode]
            internal AddrThenTagComparer()
            {
            }

            public override int Invoke(Enriched a, Enriched b)
            {
                int num = a.addressNumber.CompareTo(b.addressNumber);
                if (num != 0)
                {
                    return num;
                }
                return string.CompareOrdinal(a.tagValue.address, b.tagValue.address);
            }
        }

        /// <summary>
        /// Longest-first string order used by extractApiTest; for example "ADVANCE" sorts before
        /// "ADV", so the comment search in extractApi tries the longer keyword first.
        /// </summary>
        [Serializable]
        internal sealed class KeywordLengthComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            internal static readonly KeywordLengthComparer Instance = new KeywordLengthComparer();

            [DebuggerNonUserCode]
            internal KeywordLengthComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                int num = StringModule.Length(b);
                int num2 = StringModule.Length(a);
                return (num > num2 ? 1 : 0) - (num < num2 ? 1 : 0);
            }
        }
    }
}
