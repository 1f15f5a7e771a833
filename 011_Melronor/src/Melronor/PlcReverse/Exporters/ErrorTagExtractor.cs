/*
 * Scans normalized PLC tags and reports those that look like errors, alarms or warnings, each
 * tagged with how it was found. A tag is tested in priority order: vendor error flags first, then
 * Mitsubishi annunciators, then keyword matches. Keyword matching is skipped for reset-style tags
 * and word-device addresses. Error keywords win over alarm keywords, and alarm keywords win over
 * warning keywords. The result is sorted by address, then name.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Melronor.PlcReverse.Exporters
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class ErrorTagExtractor
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static string[] errorKw => global::Patterns.TagKeywords.ErrorWords;



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static string[] alarmKw => global::Patterns.TagKeywords.AlarmWords;



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static string[] warnKw => global::Patterns.TagKeywords.WarningWords;



        /// <summary>
        /// True when any keyword occurs in the text as a case-insensitive ordinal substring after
        /// NFKC normalization, so full-width and compatibility forms match their plain forms. An
        /// empty keyword list gives false.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static bool matchKw(string[] kws, string text)
        {
            string strB = text.Normalize(NormalizationForm.FormKC);
            // Throws ArgumentNullException for a null keyword array; the search stops at the first
            // hit.
            if (kws == null)
            { throw new ArgumentNullException("array"); }

            bool flag = false;
            for (int index = 0; !flag && index < kws.Length; ++index)
            {
                string value = kws[index];
                flag = strB.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return flag;
        }



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static HashSet<string> melsecErrSmSet => global::Patterns.TagKeywords.ErrorTagSet;



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static HashSet<string> DeviceSetPrimary => global::Patterns.TagKeywords.CaseInsensitiveTags;



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static HashSet<string> DeviceSetSecondary => global::Patterns.TagKeywords.ExtractedTags;



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static string[] DeviceNameList => global::Patterns.TagKeywords.SystemMarkers;



        /// <summary>
        /// Null or empty gives false; otherwise the symbol must end with _ERR or _LER, ignoring
        /// case.
        /// </summary>
        internal static bool isLsErrSymbol(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                if (s.EndsWith("_ERR", StringComparison.OrdinalIgnoreCase))
                    return true;
                return s.EndsWith("_LER", StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex melsecAnnunciatorRx => global::Patterns.TagKeywords.FaultCodePattern;



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex resetEnSuffixRx => global::Patterns.TagKeywords.EnglishResetPattern;



        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex resetKorJpRx => global::Patterns.TagKeywords.LocalizedResetPattern;



        /// <summary>
        /// A vendor error flag: a Melsec error special relay (SM set), or an LS symbol or alias
        /// ending in _ERR/_LER.
        /// </summary>
        internal static bool isVendorErrorFlag(string address, string alias, string symbol)
        {
            // The address is trimmed before the lookup, so padded addresses still hit the relay
            // set.
            return (!string.IsNullOrEmpty(address) && melsecErrSmSet.Contains(address.Trim()))
                || isLsErrSymbol(symbol)
                || isLsErrSymbol(alias);
        }

        /// <summary>A Melsec annunciator relay (F0, F12 ...); other vendors have none.</summary>
        internal static bool isMelsecAnnunciator(string vendor, string address)
        {
            // The vendor string is normalized first, so any spelling that maps to Mitsu qualifies;
            // the trimmed address must match the annunciator pattern.
            return Melronor.PlcReverse.Classifier.VendorRules.normalizeVendor(vendor).Equals(Melronor.PlcReverse.Classifier.VendorKind.Mitsu)
                && !string.IsNullOrEmpty(address)
                && melsecAnnunciatorRx.IsMatch(address.Trim());
        }

        /// <summary>
        /// A reset/clear tag rather than an error: RST/RESET/CLR/CLEAR as a word in the alias or
        /// comment, or a Korean/Japanese reset word in the comment.
        /// </summary>
        internal static bool isResetTagText(string comment, string alias)
        {
            // The English pattern is checked on both alias and comment, the localized pattern only
            // on the comment.
            return (!string.IsNullOrEmpty(alias) && resetEnSuffixRx.IsMatch(alias))
                || (!string.IsNullOrEmpty(comment) && (resetEnSuffixRx.IsMatch(comment) || resetKorJpRx.IsMatch(comment)));
        }

        /// <summary>
        /// Returns the smallest index at which any error keyword occurs, ignoring case, or
        /// int.MaxValue when none occurs.
        /// </summary>
        internal static int firstErrorPos(string norm)
        {
            int val1_1 = int.MaxValue;
            int index = 0;
            for (; index < errorKw.Length; ++index)
            {
                string str = errorKw[index];
                int val2 = norm.IndexOf(str, StringComparison.OrdinalIgnoreCase);
                if (val2 >= 0)
                {
                    int num = val1_1;
                    int val1_2;
                    if (num < val2)
                    { val1_2 = num; }

                    else
                    {
                        val1_2 = val2;
                    }

                    val1_1 = val1_2;
                }
            }
            return val1_1;
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static string[] wordDevicePrefixes => global::Patterns.TagKeywords.DeviceAddressPrefixes;



        /// <summary>
        /// True for addresses of word devices. A dotted address (a bit of a word) is never a word
        /// device. Module-buffer forms with a backslash count when they are U..\G.. or J..\D.. /
        /// J..\W..; other forms are tested against the shared prefix list.
        /// </summary>
        internal static bool isWordDeviceAddr(string addr)
        {
            if (addr.IndexOf('.') >= 0)
            { return false; }

            string str = addr.ToUpperInvariant();
            int num = str.IndexOf('\\');
            // A backslash at position 0 or at the end does not take this branch, so such addresses
            // fall through to the prefix test.
            if (num > 0 && num + 1 < str.Length)
            {
                if (str[0] == 'U' && str[num + 1] == 'G')
                    return true;
                if (str[0] == 'J')
                {
                    char ch = str[num + 1];
                    return ch == 'D' || ch == 'W';
                }

                return false;
            }

            if (wordDevicePrefixes == null)
                throw new ArgumentNullException("array");

            bool flag = false;
            for (int index = 0; !flag && index < wordDevicePrefixes.Length; ++index)
            {
                // The prefixes are compared ordinally against the upper-cased address, so the
                // prefix list must be upper case to match.
                flag = str.StartsWith(wordDevicePrefixes[index], StringComparison.Ordinal);
            }

            return flag;
        }

        /// <summary>
        /// Walks the tag list once and collects at most one classification per tag.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpList<ErrorUserTag> runExtract(
         string vendor,
         FSharpList<NormalizedTag> tags)
        {
            List<ErrorUserTag> errorUserTagList = new List<ErrorUserTag>(16);
            FSharpList<NormalizedTag> fsharpList1 = tags;
            FSharpList<NormalizedTag> tailOrNull = fsharpList1.TailOrNull;
            // A non-null tail marks a real element; the empty list has a null tail, so the loop
            // stops there.
            while (tailOrNull != null)
            {
                NormalizedTag headOrDefault = fsharpList1.HeadOrDefault;
                FSharpOption<string> comment = headOrDefault.comment;

                string commentText;
                // A missing comment becomes an empty string, so the keyword checks always get
                // text.
                if (comment != null)
                { commentText = comment.Value; }
                else
                { commentText = ""; }

                string alias = headOrDefault.deviceAlias;
                string address = headOrDefault.address;
                // Vendor flags take priority: such a tag is an Error even if its text also names
                // an alarm or warning.
                if (ErrorTagExtractor.isVendorErrorFlag(address, alias, headOrDefault.originalSymbol))
                {
                    errorUserTagList.Add(new ErrorUserTag(alias,
                     address,
                     commentText,
                     ErrorCategory.Error,
                     ErrorSource.VendorFlag));
                }
                else if (isMelsecAnnunciator(vendor, address))
                {
                    errorUserTagList.Add(new ErrorUserTag(alias,
                     address,
                     commentText,
                     ErrorCategory.Alarm,
                     ErrorSource.VendorFlag));
                }
                else if (!isResetTagText(commentText, alias) && !isWordDeviceAddr(address))
                {
                    // Keyword checks look at the comment first, then the alias. An output tag is
                    // marked Indicator and any other IO kind Keyword. Tags that match no keyword
                    // list are left out.
                    IoKind objB;
                    ErrorSource source;
                    if (matchKw(errorKw, commentText) ||
                     matchKw(errorKw, alias))
                    {
                        objB = headOrDefault.ioKind;
                        if (objB.Equals(IoKind.Out, LanguagePrimitives.GenericEqualityComparer)
                         )
                        { source = ErrorSource.Indicator; }
                        else
                        {
                            source = ErrorSource.Keyword;
                        }

                        errorUserTagList.Add(new ErrorUserTag(alias,
                         address,
                         commentText,
                         ErrorCategory.Error,
                         source));
                    }
                    else if (matchKw(alarmKw, commentText) ||
                     matchKw(alarmKw, alias))
                    {
                        objB = headOrDefault.ioKind;
                        if (objB.Equals(IoKind.Out, LanguagePrimitives.GenericEqualityComparer)
                         )
                        { source = ErrorSource.Indicator; }
                        else
                        {
                            source = ErrorSource.Keyword;
                        }

                        errorUserTagList.Add(new ErrorUserTag(alias,
                         address,
                         commentText,
                         ErrorCategory.Alarm,
                         source));
                    }
                    else if (matchKw(warnKw, commentText) ||
                     matchKw(warnKw, alias))
                    {
                        objB = headOrDefault.ioKind;
                        if (objB.Equals(IoKind.Out, LanguagePrimitives.GenericEqualityComparer)
                         )
                        { source = ErrorSource.Indicator; }
                        else
                        {
                            source = ErrorSource.Keyword;
                        }

                        errorUserTagList.Add(new ErrorUserTag(alias,
                         address,
                         commentText,
                         ErrorCategory.Warning,
                         source));
                    }
                }
                fsharpList1 = tailOrNull;
                tailOrNull = fsharpList1.TailOrNull;
            }
            // Sorted after collection with an ordinal comparer, so the output order does not
            // depend on the input order.
            return ListModule.SortWith(ErrorTagExtractor.ErrorTagComparer.Instance,
             SeqModule.ToList<ErrorUserTag>(errorUserTagList));
        }

        [Serializable]
        internal sealed class ErrorTagComparer : OptimizedClosures.FSharpFunc<ErrorUserTag, ErrorUserTag, int>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ErrorTagComparer() { }

            /// <summary>
            /// Orders by address, then by name, both ordinally.
            /// </summary>
            public override int Invoke(ErrorUserTag a, ErrorUserTag b)
            {
                int num = string.CompareOrdinal(a.tagAddress, b.tagAddress);
                if (num != 0)
                { return num; }

                return string.CompareOrdinal(a.tagName, b.tagName);
            }

            internal static readonly ErrorTagExtractor.ErrorTagComparer Instance = new ErrorTagExtractor.ErrorTagComparer();
        }
    }
}
