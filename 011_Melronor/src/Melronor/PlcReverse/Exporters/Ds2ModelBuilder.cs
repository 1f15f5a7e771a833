/*
 * Turns normalized PLC tags into sorted CSV rows for the DS2 model, one row per output tag whose
 * symbol yields a flow and a known API keyword. BuildRows does the work: it indexes every tag by
 * symbol, then takes each output tag through a flow extractor (plain prefix match or inclusion
 * filter), then extractApiC, then extractDevice, and pairs it with an input tag through
 * findInPair. The rows are sorted by flow, device, API and output address, then wrapped in a
 * leading BUFFER row and a trailing CLEAR row. extractDevice shares a process-wide suffix cache
 * held in SharedTables, and that cache is capped at 128 entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.PlcReverse.Exporters
{
    [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class Ds2ModelBuilder
    {
        /// <summary>
        /// Keywords used by BuildRows whenever the caller passes an empty keyword sequence.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static FSharpList<string> defaultApiKeywords
        {
            get { return global::Patterns.SharedTables.ApiKeywords; }
        }

        /// <summary>
        /// Matches a leading optional '#', 2 to 5 digits and an underscore; group 1 holds the
        /// digits.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Regex rxFlowPrefix
        {
            get { return global::Patterns.SharedTables.FlowPrefixPattern; }
        }

        /// <summary>
        /// Returns the numeric flow prefix with a '#' always prepended, or None when the symbol
        /// does not start with one; for example "12_CYL1_ADV_O" gives "#12".
        /// </summary>
        internal static FSharpOption<string> extractFlow(string normSym)
        {
            Match match = Ds2ModelBuilder.rxFlowPrefix.Match(normSym);
            if (match.Success)
            {
                return FSharpOption<string>.Some("#" + match.Groups[1].Value);
            }
            return null;
        }

        /// <summary>
        /// Flow extractor used when the caller passes inclusions. A symbol with a numeric prefix
        /// passes only if that prefix is listed, with or without '#'. A symbol without one passes
        /// if it starts with a listed name followed by '_'. Returns the flow with a leading '#', or
        /// None.
        /// </summary>
        internal static FSharpOption<string> MatchFlowInclusion(
          string[] inclusions,
          string normSym,
          int inclusionsLen,
          Unit unitVar)
        {
            // When a numeric prefix is present the fallback name match below is never tried, so
            // "99_X" is rejected outright when 99 is not listed.
            FSharpOption<string> fsharpOption = extractFlow(normSym);
            if (fsharpOption != null)
            {
                FSharpOption<string> some = fsharpOption;
                string flowPrefix = some.Value;
                string text = flowPrefix.TrimStart('#');
                bool flag = false;
                int index = 0;
                // Scans every inclusion without stopping early; only whether any entry matched
                // matters, and the returned value is always the extracted "#NN" form.
                for (; index < inclusions.Length; ++index)
                {
                    string inclusion = inclusions[index];
                    if (string.Equals(inclusion, flowPrefix) || string.Equals(inclusion, text))
                    { flag = true; }
                }
                if (flag)
                {
                    return FSharpOption<string>.Some(flowPrefix);
                }

                return null;
            }
            FSharpOption<string> fsharpOption2 = null;
            // Only the first inclusionsLen entries are checked, and the first match wins.
            for (int index1 = 0; fsharpOption2 == null && index1 < inclusionsLen; ++index1)
            {
                string str1 = inclusions[index1];
                string str2 = str1.TrimStart('#');
                // The length test keeps at least one character after the '_' and keeps the index
                // read in range. Example: inclusion "LINE" and symbol "line_CYL_ADV" have length
                // 12 > 5 and '_' at index 4, and the case-insensitive prefix matches, so the
                // result is "#LINE".
                if (normSym.Length > str2.Length + 1 && normSym[str2.Length] == '_'
                     && normSym.StartsWith(str2, StringComparison.OrdinalIgnoreCase))
                {
                    fsharpOption2 = FSharpOption<string>.Some(str1);
                }
            }

            if (fsharpOption2 == null)
            {
                return null;
            }

            string str3 = fsharpOption2.Value;
            string some2;
            // Normalizes the matched inclusion so the result always starts with exactly the '#'
            // form the inclusion had, or with one added.
            if (str3.StartsWith("#"))
            { some2 = str3; }

            else
            {
                some2 = "#" + str3;
            }

            return FSharpOption<string>.Some(some2);
        }

        /// <summary>
        /// Picks the API keyword whose match ends furthest right in the symbol, breaking ties in
        /// favour of the longer keyword; returns "DO" when no keyword matches. Each compiled tuple
        /// holds the keyword and two search strings.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static string extractApiC(string normSym, Tuple<string, string, string>[] compiled)
        {
            string str1 = "";
            int num1 = -1;
            int index = 0;
            for (; index < compiled.Length; ++index)
            {
                Tuple<string, string, string> tuple = compiled[index];
                string substring = tuple.Item1;
                string globalisTerminator = tuple.Item2;
                string finalTerminator = tuple.Item3;
                int length = substring.Length;
                // If the second tuple item occurs, the score is its index + 1 + keyword length
                // (index 8 and keyword "ADV" give 12). Otherwise a symbol ending with the third
                // item scores its full length. Otherwise the keyword is skipped.
                int num2 = normSym.IndexOf(globalisTerminator, StringComparison.Ordinal);
                int num3;
                if (num2 >= 0)
                { num3 = num2 + 1 + length; }

                else if (normSym.EndsWith(finalTerminator, StringComparison.Ordinal))
                { num3 = normSym.Length; }

                else
                { num3 = -1; }

                int num4 = num3;
                if (num4 >= 0)
                {
                    // A lower score is skipped. An equal score replaces the current pick only when
                    // this keyword is longer. A higher score always replaces it.
                    int num5 = num4.CompareTo(num1);
                    if (num5 <= 0)
                    {
                        bool flag;
                        if (num5 == 0)
                        { flag = length > str1.Length; }

                        else
                        {
                            flag = false;
                        }

                        if (!flag)
                        {
                            continue;
                        }
                    }

                    str1 = substring;
                    num1 = num4;
                }
            }
            // num1 stays -1 only if no tuple scored, so "DO" means no API; BuildRows drops such
            // tags.
            if (num1 < 0)
            { return "DO"; }

            return str1;
        }

        /// <summary>
        /// Process-wide map from API keyword to its four candidate suffixes, shared by all callers.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static ConcurrentDictionary<string, string[]> suffixCache
        {
            get { return global::Patterns.SharedTables.SuffixCacheStore; }
        }

        /// <summary>
        /// Strips the API suffix from the symbol to leave the device name. Suffixes are tried in
        /// the order _API_O, _API_I, _API_OK, _API, and the first one the symbol ends with is used.
        /// The symbol is returned unchanged when none matches or the suffix is the whole symbol.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static string extractDevice(string normSym, string api)
        {
            string[] suffixes;
            string[] candidates;
            if (Ds2ModelBuilder.suffixCache.TryGetValue(api, out suffixes))
            { candidates = suffixes; }
            else
            {
                string[] newSuffixes = new string[4]
                {
                    "_" + api + "_O",
                    "_" + api + "_I",
                    "_" + api + "_OK",
                    "_" + api
                };
                // The cache stops growing at 128 entries; after that, suffixes for new keywords
                // are built on each call but not stored.
                if (Ds2ModelBuilder.suffixCache.Count < 128)
                { Ds2ModelBuilder.suffixCache.TryAdd(api, newSuffixes); }
                candidates = newSuffixes;
            }

            string[] numArray = candidates;
            FSharpValueOption<string> fsharpValueOption = FSharpValueOption<string>.ValueNone;
            // Order matters: "X_ADV_OK" does not end with "_ADV_O", so it reaches the "_ADV_OK"
            // candidate before the bare "_ADV".
            for (int index = 0; index < numArray.Length && fsharpValueOption.IsNone; ++index)
            {
                string suffix = numArray[index];
                if (normSym.EndsWith(suffix, StringComparison.Ordinal))
                { fsharpValueOption = FSharpValueOption<string>.NewValueSome(suffix); }
            }

            if (fsharpValueOption.IsNone)
            {
                return normSym;
            }

            string Item = fsharpValueOption.Item;
            // num1 is the prefix length before the suffix. The clamping below always gives num6 ==
            // num1. Example: "#12_CYL1_ADV_O" (14 chars) minus "_ADV_O" (6) leaves "#12_CYL1".
            int num1 = normSym.Length - Item.Length;
            if (num1 > 0)
            {
                int num2 = num1 - 1;
                int num3 = normSym.Length;
                int num4;
                if (num2 < 0 + num3)
                { num4 = num2; }

                else
                {
                    num4 = 0 + num3 - 1;
                }

                int num5 = num4;
                int num6 = num5 - 0 + 1;
                if (num6 <= 0)
                {
                    return string.Empty;
                }

                return normSym.Substring(0, num6);
            }
            return normSym;
        }

        /// <summary>
        /// Builds the row list from tags, using the keyword set and the in/out pairing hints;
        /// flowExtract decides both the flow name and which tags are kept. tagsLen sizes the lookup
        /// tables and the scratch row array.
        /// </summary>
        internal static FSharpList<Ds2CsvEmitter.CsvRow> BuildRows(
         NormalizedTag[] tags,
         IEnumerable<string> apiKeywords,
         IEnumerable<Tuple<string, string>> outInPairs,
         FSharpFunc<string, FSharpOption<string>> flowExtract,
         int tagsLen,
         Unit unitVar)
        {
            var listCollector = new ListCollector<Ds2CsvEmitter.CsvRow>();
            IEnumerable<string> second;
            // An empty keyword sequence falls back to the shared defaults instead of yielding no
            // API matches.
            if (SeqModule.IsEmpty(apiKeywords))
            { second = Ds2ModelBuilder.defaultApiKeywords; }

            else
            {
                second = apiKeywords;
            }

            IEnumerable<string> keywords = second;
            Tuple<string, string, string>[] compiledApiKeywords = compileApiKeywords(keywords);
            // Two lookups for findInPair: one keyed by the symbol with spaces turned into
            // underscores, one keyed by the raw symbol. TryAdd keeps the first tag for a duplicate
            // key.
            Dictionary<string, NormalizedTag> dictionary1 = new Dictionary<string, NormalizedTag>(tagsLen);
            Dictionary<string, NormalizedTag> dictionary2 = new Dictionary<string, NormalizedTag>(tagsLen);
            int index1 = 0;
            for (; index1 < tags.Length; ++index1)
            {
                NormalizedTag tag = tags[index1];
                string symbol = tag.originalSymbol;
                if (!string.IsNullOrEmpty(symbol))
                {
                    Dictionary<string, NormalizedTag> dictionary3 = dictionary1;
                    string key1;
                    if (symbol.Contains(' '))
                    { key1 = symbol.Replace(' ', '_'); }

                    else
                    {
                        key1 = symbol;
                    }

                    bool flag = dictionary3.TryAdd(key1, tag);
                    flag = dictionary2.TryAdd(symbol, tag);
                }
            }
            // Scratch array sized for the worst case where every tag yields a row; num1 counts the
            // filled slots.
            Ds2CsvEmitter.CsvRow[] rows = ArrayModule.ZeroCreate<Ds2CsvEmitter.CsvRow>(tagsLen);
            int num1 = 0;
            int index2 = 0;
            for (; index2 < tags.Length; ++index2)
            {
                NormalizedTag tag = tags[index2];
                string symbol = tag.originalSymbol;
                IoKind objB = IoKind.Out;
                bool flag1 = tag.ioKind.Equals(objB,
                 LanguagePrimitives.GenericEqualityComparer);
                bool flag2;
                // Only output tags with both an address and a symbol can produce a row.
                if (flag1)
                { flag2 = !string.IsNullOrEmpty(tag.address) && !string.IsNullOrEmpty(symbol); }
                else
                { flag2 = false; }

                if (flag2)
                {
                    string key2;
                    if (symbol.Contains(' '))
                    { key2 = symbol.Replace(' ', '_'); }

                    else
                    {
                        key2 = symbol;
                    }

                    string normSym = key2;
                    // Tags the extractor rejects (None) are skipped, which is how the flow filter
                    // drops flows.
                    FSharpOption<string> fsharpOption1 = flowExtract.Invoke(normSym);
                    if (fsharpOption1 == null)
                        continue;
                    string flowPrefix = fsharpOption1.Value;
                    string globalis = extractApiC(normSym, compiledApiKeywords);
                    if (!string.Equals(globalis, "DO"))
                    {
                        string device = extractDevice(normSym, globalis);
                        // The terminal key joins flow and device, e.g. "#12" and "#12_CYL1" give
                        // "#12_#12_CYL1"; it fills the fourth row field.
                        string terminalKey = flowPrefix + "_" + device;
                        // Looks up a matching input tag; when there is none the input symbol and
                        // address become empty strings rather than null.
                        FSharpOption<NormalizedTag> fsharpOption2 = Ds2ModelBuilder.findInPair(normSym,
                         dictionary1,
                                      dictionary2,
                                      outInPairs);
                        string inSymbol = null;
                        string inAddress = null;
                        if (fsharpOption2 != null)
                        {
                            NormalizedTag inTag = fsharpOption2.Value;
                            inSymbol = inTag.originalSymbol;
                            inAddress = inTag.address;
                        }
                        else
                        {
                            inSymbol = "";
                            inAddress = "";
                        }

                        // The flow fills both the first and second fields, and the original symbol
                        // with spaces kept is written as the output symbol.
                        rows[num1] = new Ds2CsvEmitter.CsvRow(flowPrefix, flowPrefix, device, terminalKey, globalis, inSymbol, inAddress, symbol, tag.address);
                        ++num1;
                    }
                }
            }
            // The steps below copy exactly the first num1 filled rows into a right-sized array;
            // with no rows the length clamps to 0.
            index2 = num1 - 1;
            Ds2CsvEmitter.CsvRow[] array1;
            int num2 = rows.Length;
            int num3;
            if (index2 < 0 + num2)
            { num3 = index2; }

            else
            {
                num3 = 0 + num2 - 1;
            }

            int num4 = num3;
            int num5 = num4 - 0 + 1;
            int num6;
            if (num5 < 0)
            { num6 = 0; }

            else
            {
                num6 = num5;
            }

            int num7 = num6;
            Ds2CsvEmitter.CsvRow[] array2 = new Ds2CsvEmitter.CsvRow[num7];
            int index3;
            int index4 = 0;
            index3 = num7 - 1;
            if (index3 >= index4)
            {
                do
                {
                    array2[index4] = rows[0 + index4];
                    ++index4;
                }
                while (index4 != index3 + 1);
            }

            array1 = array2;
            // Ordinal sort by flow, device, API, then output address, so the output order does not
            // depend on culture or input order.
            ArrayModule.SortInPlaceWith(Ds2ModelBuilder.CsvRowComparer.Instance, array1);
            Ds2CsvEmitter.CsvRow[] array3 = array1;
            // With no rows there is no BUFFER/CLEAR pair; the list is empty.
            if (array3.Length == 0)
            {
                return FSharpList<Ds2CsvEmitter
                 .CsvRow>.Empty;
            }

            Ds2CsvEmitter.CsvRow head = ArrayModule.Head(array3);
            Ds2CsvEmitter.CsvRow csvRow1 = array3[array3.Length - 1];
            // BUFFER takes flow, work and terminal key from the first sorted row and CLEAR takes
            // them from the last, with "-" as the API.
            Ds2CsvEmitter.CsvRow bufferRow = new Ds2CsvEmitter.CsvRow(head.rowFlow, head.rowWork, "BUFFER", head.rowSystem, "-", "", "", "", "");
            Ds2CsvEmitter.CsvRow clearRow = new Ds2CsvEmitter.CsvRow(csvRow1.rowFlow, csvRow1.rowWork, "CLEAR", csvRow1.rowSystem, "-", "", "", "", "");
            listCollector.Add(bufferRow);
            listCollector.AddMany(array3);
            listCollector.Add(clearRow);
            return listCollector.Close();
        }

        /// <summary>
        /// Builds rows for every flow found as a numeric symbol prefix.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static FSharpList<Ds2CsvEmitter.CsvRow> buildFromTags(
          NormalizedTag[] tags,
          IEnumerable<string> apiKeywords,
          IEnumerable<Tuple<string, string>> outInPairs)
        {
            return Ds2ModelBuilder.BuildRows(tags,
             apiKeywords,
             outInPairs,
             Ds2ModelBuilder.FlowExtractorFunc.Instance, tags.Length, null);
        }



        /// <summary>
        /// Builds rows only for flows named in flowInclusions; see MatchFlowInclusion for the
        /// matching rules.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static FSharpList<Ds2CsvEmitter.CsvRow> buildFromTagsWithFlowFilter(
          NormalizedTag[] tags,
          IEnumerable<string> apiKeywords,
          IEnumerable<Tuple<string, string>> outInPairs,
          string[] flowInclusions)
        {
            return Ds2ModelBuilder.BuildRows(tags, apiKeywords, outInPairs, new Ds2ModelBuilder.FlowFilterFunc(flowInclusions), tags.Length, null);
        }



        [Serializable]
        internal sealed class CsvRowComparer : OptimizedClosures.FSharpFunc<Ds2CsvEmitter.CsvRow, Ds2CsvEmitter.CsvRow, int>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CsvRowComparer()
            { }

            /// <summary>
            /// Orders by flow, then device, then API, then output address, each compared ordinally.
            /// </summary>
            public override int Invoke(Ds2CsvEmitter.CsvRow a, Ds2CsvEmitter.CsvRow b)
            {
                int num1 = string.CompareOrdinal(a.rowFlow, b.rowFlow);
                if (num1 != 0)
                { return num1; }

                int num2 = string.CompareOrdinal(a.rowDevice, b.rowDevice);
                if (num2 != 0)
                { return num2; }

                int num3 = string.CompareOrdinal(a.rowApi, b.rowApi);
                if (num3 != 0)
                { return num3; }

                return string.CompareOrdinal(a.rowOutAddress, b.rowOutAddress);

            }

            internal static readonly Ds2ModelBuilder.CsvRowComparer Instance = new CsvRowComparer();
        }

        /// <summary>
        /// Wraps extractFlow as an F# function value so BuildRows can take either extractor.
        /// </summary>
        [Serializable]
        internal sealed class FlowExtractorFunc : FSharpFunc<string, FSharpOption<string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FlowExtractorFunc()
            { }

            public override FSharpOption<string> Invoke(string normSym)
            {
                return Ds2ModelBuilder.extractFlow(normSym);
            }

            internal static readonly Ds2ModelBuilder.FlowExtractorFunc Instance = new Ds2ModelBuilder.FlowExtractorFunc();
        }

        [Serializable]
        internal sealed partial class FlowFilterFunc : FSharpFunc<string, FSharpOption<string>>
        {
            /// <summary>
            /// Inclusion list captured at construction and passed with its length on every call.
            /// </summary>
            public string[] flowInclusions;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FlowFilterFunc(string[] flowInclusions)
            { this.flowInclusions = flowInclusions; }

            public override FSharpOption<string> Invoke(string normSym)
            {
                return Ds2ModelBuilder.MatchFlowInclusion(this.flowInclusions, normSym, this.flowInclusions.Length, null);
            }
        }
    }
}
