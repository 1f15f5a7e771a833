/*
 * Builds and refines the rows of a nine-column I/O CSV from PLC tags and model data; the columns
 * are flow, work, device, system, api, input name, input address, output name and output address.
 * Rows come from XGK model rows (one per output address, filled from tags and sorted), from
 * active-system calls, or from POU expansion. EnrichSortedRows and BuildXgkCsvRows add BUFFER and
 * CLEAR rows at the ends, and the later passes recognise these by device name and skip them.
 * BuildResolvedRows then pairs each output row that lacks an input: it runs InputMatching and
 * accepts or vetoes the result using rung-logic evidence, synonym and antonym groups, stopper
 * siblings and rotary rules, then falls back to rung-derived triangle candidates and a Y-to-X
 * address swap. Warnings from these stages go into one shared list, and these methods stop adding
 * to it once it holds 200 entries.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Graph;
using Melronor.PlcReverse.Mapper;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.PlcReverse.Exporters
{
    /// <summary>
    /// DS2 CSV emitter — converts a list of I/O rows into the 9-column CSV row format.
    /// </summary>
    [RequireQualifiedAccess]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class Ds2CsvEmitter
    {
        // Pre-compiled match regex cache — keyed by pattern string.
        internal static ConcurrentDictionary<string, Regex> exactRxCache
        {
            get { return global::Patterns.RegexCache.PatternRegexCache; }
        }

        /// <summary>
        /// Cache for matchSubstring's unanchored wildcard regexes. matchExact keeps its anchored
        /// regexes in exactRxCache, so the same pattern text can exist in both forms without one
        /// replacing the other.
        /// </summary>
        internal static ConcurrentDictionary<string, Regex> substringRxCache
        {
            get { return global::Patterns.RegexCache.LookupRegexCache; }
        }

        /// <summary>
        /// Per-token literal regexes used by RemoveDisplayTokens, keyed by the raw token rather
        /// than by a wildcard pattern.
        /// </summary>
        internal static ConcurrentDictionary<string, Regex> displayRxCache
        {
            get { return global::Patterns.RegexCache.SubstitutionRegexCache; }
        }

        /// <summary>
        /// Used by RemoveDisplayTokens after token removal: each match is replaced with a single
        /// underscore before the edges are trimmed.
        /// </summary>
        internal static Regex rxMultiUnderscore
        {
            get { return global::Patterns.RegexCache.UnderscoreRunRegex; }
        }

        internal static Tuple<string, string>[] xgkKoreanNormPairs
        {
            get { return global::Patterns.RegexCache.KoreanNormalizePairs; }
        }

        // F# slice s.[start..]
        private static string SliceFrom(string s, int start)
        {
            // Negative starts clamp to 0, and a start at or past the end yields an empty string:
            // SliceFrom("ABCDE", 2) is "CDE" and SliceFrom("AB", 5) is "".
            int from = start >= 0 ? start : 0;
            int length = s.Length - from;
            return length <= 0 ? string.Empty : s.Substring(from, length);
        }

        // F# slice s.[..last]
        private static string SliceTo(string s, int last)
        {
            // last is an inclusive index clamped to the final character: SliceTo("ABCDE", 2) is
            // "ABC". A last of -1 or lower gives a length of 0 or less, and so "".
            int to = last < s.Length ? last : s.Length - 1;
            int length = to + 1;
            return length <= 0 ? string.Empty : s.Substring(0, length);
        }

        private static string CanonicalTagKey(NormalizedTag tag, bool isLsVendor)
        {
            // Produces the upper-case key used by the rung logic index and by canonTagIdx. It is
            // the address when there is one, else the symbol, else "".
            if (!string.IsNullOrEmpty(tag.address))
            {
                string upper = tag.address.ToUpperInvariant();
                // Non-LS vendors, and addresses without a leading '%', keep the plain upper-case
                // address. Only LS '%' addresses go through LsClassifier normalisation.
                if (!isLsVendor || upper.Length == 0 || upper[0] != '%')
                {
                    return upper;
                }
                string normalized = LsClassifier.normalizeLsAddress(upper);
                // An empty normalisation result falls back to the raw upper-case address, so the
                // key is never blank while an address exists.
                return normalized.Length > 0 ? normalized : upper;
            }
            return tag.originalSymbol == null ? "" : tag.originalSymbol.ToUpperInvariant();
        }

        private static bool IsInputLike(NormalizedTag tag, string cfgVendor)
        {
            // An explicit In kind wins and an explicit Out kind is never input-like. Any other
            // kind defers to VendorRules.isRawInput on the address; with no address it counts as
            // not input.
            if (tag.ioKind.Equals(IoKind.In, LanguagePrimitives.GenericEqualityComparer))
            {
                return true;
            }
            if (!tag.ioKind.Equals(IoKind.Out, LanguagePrimitives.GenericEqualityComparer) && !string.IsNullOrEmpty(tag.address))
            {
                return VendorRules.isRawInput(cfgVendor, tag.address);
            }
            return false;
        }

        private static string FormatInName(string flow, string stem, string api)
        {
            // Yields "flow stem_api_I". For flow "F1", stem "CYL1" and api "ADV" the name is "F1
            // CYL1_ADV_I". The synonym, stopper and Y/X builders all produce input names in this
            // shape.
            return PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string>>("%P() %P()_%P()_I", new object[]
            {
                flow,
                stem,
                api
            }, null));
        }

        /// <summary>
        /// Tail of the CsvRow ordering: api, in name, in address, out name, out address, each
        /// compared ordinally, returning the first non-zero difference. It is only reached after
        /// flow, work, device and system have tied.
        /// </summary>
        internal static int CompareApiAndIo(CsvRow @this, CsvRow obj, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.rowApi, obj.rowApi);
            if (num != 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.rowInName, obj.rowInName);
            if (num2 != 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.rowInAddress, obj.rowInAddress);
            if (num3 != 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.rowOutName, obj.rowOutName);
            if (num4 != 0)
            {
                return num4;
            }
            return string.CompareOrdinal(@this.rowOutAddress, obj.rowOutAddress);
        }

        /// <summary>
        /// Backs CsvRow.CompareTo. Flow, work, device and system are compared ordinally, then the
        /// CompareApiAndIo tail runs, so rows order by all nine fields. A null other row makes this
        /// row compare greater (1).
        /// </summary>
        internal static int CompareRowsByFlow(CsvRow @this, CsvRow obj, Unit unitVar)
        {
            if (obj != null)
            {
                int num = string.CompareOrdinal(@this.rowFlow, obj.rowFlow);
                if (num != 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(@this.rowWork, obj.rowWork);
                if (num2 != 0)
                {
                    return num2;
                }
                int num3 = string.CompareOrdinal(@this.rowDevice, obj.rowDevice);
                if (num3 != 0)
                {
                    return num3;
                }
                int num4 = string.CompareOrdinal(@this.rowSystem, obj.rowSystem);
                if (num4 != 0)
                {
                    return num4;
                }
                return CompareApiAndIo(@this, obj, null);
            }
            return 1;
        }

        /// <summary>
        /// Same five-field tail as CompareApiAndIo, used by the boxed comparison path.
        /// </summary>
        internal static int CompareTailFields(CsvRow @this, CsvRow objTemp, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.rowApi, objTemp.rowApi);
            if (num != 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.rowInName, objTemp.rowInName);
            if (num2 != 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.rowInAddress, objTemp.rowInAddress);
            if (num3 != 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.rowOutName, objTemp.rowOutName);
            if (num4 != 0)
            {
                return num4;
            }
            return string.CompareOrdinal(@this.rowOutAddress, objTemp.rowOutAddress);
        }

        /// <summary>
        /// Backs IStructuralComparable.CompareTo. obj is only tested for null, while the cast
        /// objTemp supplies the values. The result is the same nine-field order as
        /// CompareRowsByFlow, and 1 for null.
        /// </summary>
        internal static int CompareRowsBoxed(CsvRow @this, object obj, CsvRow objTemp, Unit unitVar)
        {
            if ((CsvRow)obj != null)
            {
                int num = string.CompareOrdinal(@this.rowFlow, objTemp.rowFlow);
                if (num != 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(@this.rowWork, objTemp.rowWork);
                if (num2 != 0)
                {
                    return num2;
                }
                int num3 = string.CompareOrdinal(@this.rowDevice, objTemp.rowDevice);
                if (num3 != 0)
                {
                    return num3;
                }
                int num4 = string.CompareOrdinal(@this.rowSystem, objTemp.rowSystem);
                if (num4 != 0)
                {
                    return num4;
                }
                return CompareTailFields(@this, objTemp, null);
            }
            return 1;
        }

        /// <summary>
        /// Folds the nine fields, from out address back to flow, into one int. Each step adds the
        /// field's hash (0 for null), the running value shifted left 6 and right 2, and a fixed
        /// constant; overflow wraps. Rows equal under RowFieldsEqual hash alike. String hash codes
        /// differ between .NET processes, so this value is not stable across runs.
        /// </summary>
        internal static int HashRowFields(CsvRow @this, Unit unitVar)
        {
            int hash = 0;
            hash = -1640531527 + ((@this.rowOutAddress == null ? 0 : @this.rowOutAddress.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.rowOutName == null ? 0 : @this.rowOutName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.rowInAddress == null ? 0 : @this.rowInAddress.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.rowInName == null ? 0 : @this.rowInName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.rowApi == null ? 0 : @this.rowApi.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.rowSystem == null ? 0 : @this.rowSystem.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.rowDevice == null ? 0 : @this.rowDevice.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.rowWork == null ? 0 : @this.rowWork.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.rowFlow == null ? 0 : @this.rowFlow.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Ordinal, case-sensitive equality across all nine fields; two null fields count as equal.
        /// obj must not be null, because its fields are read directly.
        /// </summary>
        internal static bool RowFieldsEqual(CsvRow @this, CsvRow obj, Unit unitVar)
        {
            return string.Equals(@this.rowFlow, obj.rowFlow)
                && string.Equals(@this.rowWork, obj.rowWork)
                && string.Equals(@this.rowDevice, obj.rowDevice)
                && string.Equals(@this.rowSystem, obj.rowSystem)
                && string.Equals(@this.rowApi, obj.rowApi)
                && string.Equals(@this.rowInName, obj.rowInName)
                && string.Equals(@this.rowInAddress, obj.rowInAddress)
                && string.Equals(@this.rowOutName, obj.rowOutName)
                && string.Equals(@this.rowOutAddress, obj.rowOutAddress);
        }

        /// <summary>
        /// Null-guarded entry point for CsvRow.Equals(CsvRow): a null other row is unequal.
        /// </summary>
        internal static bool RowsEqualChecked(CsvRow @this, CsvRow obj, Unit unitVar)
        {
            if (obj != null)
            {
                return RowFieldsEqual(@this, obj, null);
            }
            return false;
        }

        /// <summary>
        /// Quotes a field only when it holds a comma, double quote, CR or LF, and doubles inner
        /// quotes: a"b becomes "a""b" and a,b becomes "a,b". Plain text passes through, and null or
        /// empty yields an empty field.
        /// </summary>
        internal static string csvEsc(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            if (s.Contains(',') || s.Contains('"') || s.Contains('\n') || s.Contains('\r'))
            {
                // The capacity of length + 4 covers the two enclosing quotes plus a couple of
                // doubled quotes before the builder has to grow.
                StringBuilder stringBuilder = new StringBuilder(s.Length + 4).Append('"');
                foreach (char c in s)
                {
                    if (c == '"')
                    {
                        stringBuilder.Append("\"\"");
                    }
                    else
                    {
                        stringBuilder.Append(c);
                    }
                }
                return stringBuilder.Append('"').ToString();
            }
            return s;
        }

        /// <summary>
        /// Fills missing input names from out/in suffix pairs and moves "Common" rows to a flow
        /// detected from their symbol. It then adds a BUFFER row at the front, copying the first
        /// row's flow, work and system, and a CLEAR row at the end, copying the last row's. sorted
        /// must hold at least one row, because Head and Last throw on an empty array.
        /// </summary>
        internal static FSharpList<CsvRow> EnrichSortedRows(NormalizedTag[] globalVars, IEnumerable<Tuple<string, string>> outInPairs, IEnumerable<string> flowPatterns, CsvRow[] sorted, Unit unitVar)
        {
            ListCollector<CsvRow> listCollector = default(ListCollector<CsvRow>);
            // Pattern-build warnings go into a local list that is then discarded, so they never
            // reach the caller's warnings.
            Regex[] flowRegexes = Grouping.buildFlowPatternsWithWarnings(flowPatterns, new List<string>(4));
            // Pairing needs both global variables to search and at least one suffix pair; if
            // either is missing, pairing is off.
            bool pairsOn = !ArrayModule.IsEmpty<NormalizedTag>(globalVars) && !SeqModule.IsEmpty<Tuple<string, string>>(outInPairs);
            bool flowOn = !SeqModule.IsEmpty<string>(flowPatterns);
            int capacity = pairsOn ? globalVars.Length : 0;
            // Symbols are looked up ignoring case and addresses ordinally; TryAdd keeps the first
            // tag when a key repeats.
            Dictionary<string, NormalizedTag> symIdx = new Dictionary<string, NormalizedTag>(capacity, StringComparer.OrdinalIgnoreCase);
            Dictionary<string, NormalizedTag> addrIdx = new Dictionary<string, NormalizedTag>(capacity);
            if (pairsOn)
            {
                foreach (NormalizedTag tag in globalVars)
                {
                    // A later tag that shares an earlier tag's symbol stays reachable only through
                    // its address, and the reverse also holds.
                    symIdx.TryAdd(tag.originalSymbol, tag);
                    addrIdx.TryAdd(tag.address, tag);
                }
            }
            CsvRow[] rows;
            // With both passes off, the input array is reused as it is instead of being copied.
            if (!pairsOn && !flowOn)
            {
                rows = sorted;
            }
            else
            {
                // A fresh array keeps sorted untouched; each slot receives either the original row
                // or a rebuilt copy.
                rows = new CsvRow[sorted.Length];
                for (int i = 0; i < rows.Length; i++)
                {
                    CsvRow row = sorted[i];
                    string outName = row.rowOutName;
                    CsvRow enriched = row;
                    // Only output rows that still lack an input name are paired; rows that already
                    // carry one are left alone.
                    if (pairsOn && !string.IsNullOrEmpty(outName) && string.IsNullOrEmpty(row.rowInName))
                    {
                        // findInTag swaps the out name's suffix through each pair and returns the
                        // first tag found by symbol, else by address.
                        FSharpOption<Tuple<string, string>> found = findInTag(outName, symIdx, addrIdx, outInPairs);
                        if (found != null)
                        {
                            string inName = found.Value.Item1;
                            string inAddr = found.Value.Item2;
                            // A match at a %Q address (the IEC output area) keeps its name but has
                            // its address blanked: "%QX0.1" leaves the in address empty.
                            string inAddress = (inAddr.Length > 1 && inAddr[0] == '%' && inAddr[1] == 'Q') ? "" : inAddr;
                            enriched = new CsvRow(row.rowFlow, row.rowWork, row.rowDevice, row.rowSystem, row.rowApi, inName, inAddress, row.rowOutName, row.rowOutAddress);
                        }
                    }
                    CsvRow withFlow = enriched;
                    // Flow detection only touches rows whose flow is exactly "Common". It uses the
                    // original out name, not anything the pairing step changed.
                    if (flowOn && string.Equals(enriched.rowFlow, "Common") && !string.IsNullOrEmpty(outName))
                    {
                        FSharpOption<string> flow = Grouping.detectFlowFromSymbol(outName, flowRegexes);
                        if (flow != null)
                        {
                            withFlow = new CsvRow(flow.Value, enriched.rowWork, enriched.rowDevice, enriched.rowSystem, enriched.rowApi, enriched.rowInName, enriched.rowInAddress, enriched.rowOutName, enriched.rowOutAddress);
                        }
                    }
                    rows[i] = withFlow;
                }
            }
            // Head and Last are read after enrichment, so the bracket rows take any re-detected
            // flow of the first and last rows.
            CsvRow first = ArrayModule.Head<CsvRow>(rows);
            CsvRow last = ArrayModule.Last<CsvRow>(rows);
            // BUFFER and CLEAR rows use "-" as the api and empty I/O fields; the resolution passes
            // recognise them by device name.
            CsvRow bufferRow = new CsvRow(first.rowFlow, first.rowWork, "BUFFER", first.rowSystem, "-", "", "", "", "");
            CsvRow clearRow = new CsvRow(last.rowFlow, last.rowWork, "CLEAR", last.rowSystem, "-", "", "", "", "");
            listCollector.Add(bufferRow);
            listCollector.AddMany(rows);
            listCollector.Add(clearRow);
            return listCollector.Close();
        }

        /// <summary>
        /// Turns XGK model rows into CsvRows. One row survives per output address, blank device and
        /// api values are filled from the tag at that address, and rows are sorted by flow, work,
        /// device, api and out address before BUFFER and CLEAR rows are added. xgkArr must hold at
        /// least one row, or reading csvRows[0] throws.
        /// </summary>
        internal static FSharpList<CsvRow> BuildXgkCsvRows(NormalizedTag[] tags, XgkModelBuilder.Row[] xgkArr, Unit unitVar)
        {
            int count = xgkArr.Length;
            // Rows without an output address cannot collide, so all of them are kept, in arrival
            // order, in this side array.
            XgkModelBuilder.Row[] noOutRows = ArrayModule.ZeroCreate<XgkModelBuilder.Row>(count);
            int noOutCount = 0;
            Dictionary<string, XgkModelBuilder.Row> byOutAddr = new Dictionary<string, XgkModelBuilder.Row>(count);
            foreach (XgkModelBuilder.Row row in xgkArr)
            {
                // Deduplication is keyed on the raw output address, compared ordinally, so
                // addresses that differ only in case stay separate.
                string outAddr = row.outputAddress;
                if (string.IsNullOrEmpty(outAddr))
                {
                    noOutRows[noOutCount] = row;
                    noOutCount++;
                    continue;
                }
                // Rule per output address: a row with an input address beats one without. Between
                // two rows of equal standing, the ordinal-smaller input address wins, and on a tie
                // the first row stays. Existing X5 versus new X3 keeps X3; existing empty versus
                // new X1 keeps X1.
                int hasIn = string.IsNullOrEmpty(row.inputAddress) ? 0 : 1;
                XgkModelBuilder.Row existing = null;
                // The first row seen for an address is stored unconditionally; later rows must
                // beat it to replace it.
                if (!byOutAddr.TryGetValue(outAddr, out existing))
                {
                    byOutAddr[outAddr] = row;
                    continue;
                }
                int existingHasIn = string.IsNullOrEmpty(existing.inputAddress) ? 0 : 1;
                if (existingHasIn >= hasIn)
                {
                    // For two rows that both lack an input, empty compares equal to empty, so
                    // earlier is false and the first row is kept.
                    bool earlier = existingHasIn == hasIn && string.CompareOrdinal(row.inputAddress, existing.inputAddress) < 0;
                    if (!earlier)
                    {
                        continue;
                    }
                }
                byOutAddr[outAddr] = row;
            }
            // The order before sorting does not matter: rows without output come first, then one
            // survivor per output address, and the sort below sets the final order.
            XgkModelBuilder.Row[] deduped = ArrayModule.ZeroCreate<XgkModelBuilder.Row>(noOutCount + byOutAddr.Count);
            Array.Copy(noOutRows, deduped, noOutCount);
            int pos = noOutCount;
            foreach (KeyValuePair<string, XgkModelBuilder.Row> keyValuePair in byOutAddr)
            {
                deduped[pos] = keyValuePair.Value;
                pos++;
            }
            // Tags are keyed by exact address, first one winning; tags without an address could
            // not be reached by output address anyway.
            Dictionary<string, NormalizedTag> tagByAddr = new Dictionary<string, NormalizedTag>(tags.Length);
            foreach (NormalizedTag tag in tags)
            {
                if (!string.IsNullOrEmpty(tag.address))
                {
                    tagByAddr.TryAdd(tag.address, tag);
                }
            }
            CsvRow[] csvRows = new CsvRow[deduped.Length];
            for (int i = 0; i < csvRows.Length; i++)
            {
                XgkModelBuilder.Row row = deduped[i];
                NormalizedTag tag = null;
                // Rows without an output address look up the empty string, which normally misses,
                // so they keep their own device and api.
                bool found = tagByAddr.TryGetValue(row.outputAddress, out tag);
                string device = row.deviceName;
                string api = row.apiName;
                string alias = found ? tag.deviceAlias : "";
                string tagApi = found ? tag.apiName : "";
                // The tag's device alias only replaces a blank device; an existing device is never
                // overwritten.
                string deviceOut = (string.IsNullOrEmpty(device) && found && !string.IsNullOrEmpty(alias)) ? alias : device;
                // A blank api, or the generic "DO" api, is replaced by the tag's api name when the
                // tag has one.
                string apiOut = ((string.IsNullOrEmpty(api) || string.Equals(api, "DO")) && found && !string.IsNullOrEmpty(tagApi)) ? tagApi : api;
                string system;
                // System follows the device. An unchanged device keeps the model's system name. A
                // borrowed alias becomes the system, prefixed with flow + "_" unless it already
                // starts with that: flow "F1" with alias "CYL2" gives "F1_CYL2", while alias
                // "F1_CYL2" stays as it is.
                if (string.Equals(deviceOut, device))
                {
                    system = row.systemName;
                }
                else if (deviceOut.StartsWith(row.flowName + "_", StringComparison.Ordinal))
                {
                    system = deviceOut;
                }
                else
                {
                    system = row.flowName + "_" + deviceOut;
                }
                csvRows[i] = new CsvRow(row.flowName, row.workName, deviceOut, system, apiOut, row.inputName, row.inputAddress, row.outputName, row.outputAddress);
            }
            // The sort key is only flow, work, device, api and out address. BUFFER and CLEAR then
            // copy the first and last rows of that sorted order.
            ArrayModule.SortInPlaceWith<CsvRow>(CsvRowSortComparer.SortPathInstance, csvRows);
            // csvRows has one entry per deduplicated row, so it is empty only when xgkArr is
            // empty.
            CsvRow first = csvRows[0];
            CsvRow last = csvRows[csvRows.Length - 1];
            CsvRow bufferRow = new CsvRow(first.rowFlow, first.rowWork, "BUFFER", first.rowSystem, "-", "", "", "", "");
            CsvRow clearRow = new CsvRow(last.rowFlow, last.rowWork, "CLEAR", last.rowSystem, "-", "", "", "", "");
            ListCollector<CsvRow> listCollector = default(ListCollector<CsvRow>);
            listCollector.Add(bufferRow);
            listCollector.AddMany(csvRows);
            listCollector.Add(clearRow);
            return listCollector.Close();
        }

        /// <summary>
        /// Looks up api as a keyword, then the text after its last underscore: "LH_ADV" tries
        /// "LH_ADV" and then "ADV". A trailing underscore, or no underscore at all, gives no second
        /// try. Case handling comes from kwToGroup's comparer, which BuildResolvedRows makes
        /// case-insensitive.
        /// </summary>
        internal static FSharpOption<SynonymGroup> FindSynonymGroup(Dictionary<string, SynonymGroup> kwToGroup, string api)
        {
            SynonymGroup synonymGroup = null;
            if (kwToGroup.TryGetValue(api, out synonymGroup))
            {
                return FSharpOption<SynonymGroup>.Some(synonymGroup);
            }
            // The bounds test rejects "ADV_", whose suffix would be empty.
            int num = api.LastIndexOf('_');
            if (num >= 0 && num < api.Length - 1 && kwToGroup.TryGetValue(api.Substring(num + 1), out synonymGroup))
            {
                return FSharpOption<SynonymGroup>.Some(synonymGroup);
            }
            return null;
        }

        /// <summary>
        /// Scans the synonym APIs in order and, for each, the in tags registered for it in
        /// insertion order. It returns the first whose slash-free alias contains, or is contained
        /// in, the out alias, ignoring case: out alias "CYL/1" becomes "CYL1" and matches a
        /// candidate alias "CYL1A".
        /// </summary>
        internal static FSharpOption<NormalizedTag> FindInTagByAlias(Dictionary<string, List<Tuple<NormalizedTag, string>>> inTagsByApi, string outTagAlias, string[] synonymApis, Unit unitVar)
        {
            // Slashes are stripped to match how BuildResolvedRows stored the candidate aliases. An
            // alias made only of slashes becomes empty and matches the first candidate, since
            // every string contains the empty string.
            string alias = outTagAlias.Replace("/", "");
            FSharpOption<NormalizedTag> found = null;
            int i = 0;
            while (found == null && i < synonymApis.Length)
            {
                List<Tuple<NormalizedTag, string>> candidates = null;
                // An api with no registered in tags is skipped; inTagsByApi ignores case, as built
                // in BuildResolvedRows.
                if (inTagsByApi.TryGetValue(synonymApis[i], out candidates))
                {
                    int j = 0;
                    while (found == null && j < candidates.Count)
                    {
                        Tuple<NormalizedTag, string> candidate = candidates[j];
                        string candidateAlias = candidate.Item2;
                        // Containment is tested in both directions, so either alias may be the
                        // longer one.
                        if (candidateAlias.IndexOf(alias, StringComparison.OrdinalIgnoreCase) >= 0 || alias.IndexOf(candidateAlias, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            found = FSharpOption<NormalizedTag>.Some(candidate.Item1);
                        }
                        j++;
                    }
                }
                i++;
            }
            return found;
        }

        /// <summary>
        /// Returns None at once for an empty alias or an empty synonym list, so FindInTagByAlias
        /// never receives either.
        /// </summary>
        internal static FSharpOption<NormalizedTag> FindInTagBySynonyms(Dictionary<string, List<Tuple<NormalizedTag, string>>> inTagsByApi, string outTagAlias, string[] synonymApis)
        {
            if (string.IsNullOrEmpty(outTagAlias) || synonymApis == null || synonymApis.Length == 0)
            {
                return null;
            }
            return FindInTagByAlias(inTagsByApi, outTagAlias, synonymApis, null);
        }

        /// <summary>
        /// Fills d with three kinds of key per tag, in separate passes: upper-case address, then
        /// upper-case symbol, then CanonicalTagKey. TryAdd keeps the first entry, so when strings
        /// collide across tags, address keys beat symbol keys and both beat LS-normalised keys.
        /// </summary>
        internal static void IndexTagsUpperCase(NormalizedTag[] tags, bool isLsVendor, Dictionary<string, NormalizedTag> d, Unit unitVar)
        {
            foreach (NormalizedTag tag in tags)
            {
                if (!string.IsNullOrEmpty(tag.address))
                {
                    // Address keys go in first so that another tag's symbol spelled like an
                    // address cannot take that key.
                    d.TryAdd(tag.address.ToUpperInvariant(), tag);
                }
            }
            foreach (NormalizedTag tag in tags)
            {
                if (!string.IsNullOrEmpty(tag.originalSymbol))
                {
                    // Tags without an address are still reachable here by symbol, which matches
                    // CanonicalTagKey's fallback.
                    d.TryAdd(tag.originalSymbol.ToUpperInvariant(), tag);
                }
            }
            foreach (NormalizedTag tag in tags)
            {
                if (!string.IsNullOrEmpty(tag.address))
                {
                    // For non-LS vendors the canonical key equals the upper-case address already
                    // added, so this pass only adds new keys for LS '%' addresses.
                    d.TryAdd(CanonicalTagKey(tag, isLsVendor), tag);
                }
            }
        }

        /// <summary>
        /// Gathers the keys reachable from outKey through condRefs in at most two hops. If Y1 is
        /// conditioned on X1 and M5, and M5 on X2, the result is {X1, M5, X2}. outKey itself
        /// appears only if some reference leads back to it.
        /// </summary>
        internal static HashSet<string> CollectRungRelatedKeys(RungLogicIndex rungIdx, string outKey)
        {
            HashSet<string> related = new HashSet<string>(64);
            string[] frontier = new string[]
            {
                outKey
            };
            // Runs for depths 1 and 2 only. A key is expanded at most once, because only newly
            // added keys join the next frontier.
            for (int depth = 1; depth < 3; depth++)
            {
                List<string> next = new List<string>(16);
                foreach (string key in frontier)
                {
                    string[] refs = null;
                    // Keys with no recorded conditions simply contribute nothing.
                    if (rungIdx.condRefs.TryGetValue(key, out refs))
                    {
                        foreach (string reference in refs)
                        {
                            if (related.Add(reference))
                            {
                                next.Add(reference);
                            }
                        }
                    }
                }
                frontier = next.ToArray();
            }
            return related;
        }

        /// <summary>
        /// ld is the index of the separator in an upper-case address. The text after it is parsed
        /// as hex and accepted only for 0 to 15, and the prefix up to and including the separator
        /// is returned. "P0010.A" with ld 5 gives ("P0010.", 10); "P0010.10" is hex 16 and yields
        /// None.
        /// </summary>
        internal static FSharpOption<Tuple<string, int>> TryParseAddrIndexSuffix(string outAddrU, int ld, Unit unitVar)
        {
            string suffix = SliceFrom(outAddrU, ld + 1);
            int value = 0;
            // HexNumber rejects signs, so negative values cannot pass; the upper bound limits the
            // result to one 16-bit word's bits.
            if (int.TryParse(suffix, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) && value <= 15)
            {
                return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(SliceTo(outAddrU, ld), value));
            }
            return null;
        }

        /// <summary>
        /// Raises candidates already in cand to 0.55 when they are NC candidates of outKey that a
        /// related coil's rungs use, but never as NC. A coil is related when it is output-like and
        /// its api's synonym group is outAntonymGroupName, or when its address is one bit away from
        /// the out address under the same prefix.
        /// </summary>
        internal static void ApplyTriangleAntonymCandidates(List<string> warnings, RungLogicIndex rungIdx, Dictionary<string, SynonymGroup> kwToGroup, Dictionary<string, NormalizedTag> canonTagIdx, string cfgVendor, string outKey, string outSym, Dictionary<string, ValueTuple<double, int, bool>> cand, string outAntonymGroupName, FSharpOption<Tuple<string, int>> addrAdjInfo, string[] ncCands, Unit unitVar)
        {
            // ncCands lists the output's NC candidates; only names in this set can be raised.
            HashSet<string> ncSet = new HashSet<string>(ncCands, StringComparer.Ordinal);
            HashSet<string> noOnly = new HashSet<string>(16, StringComparer.Ordinal);
            // Every coil with write sites is tested except outKey itself.
            foreach (KeyValuePair<string, List<CoilWriteSite>> entry in rungIdx.writeSites)
            {
                string key = entry.Key;
                if (string.Equals(key, outKey))
                {
                    continue;
                }
                bool related = false;
                // An empty antonym group name turns off the group test; the address-adjacency test
                // can still mark the coil as related.
                if (!string.Equals(outAntonymGroupName, ""))
                {
                    NormalizedTag tag = null;
                    // Coils that are unknown or input-like are never related, under either test.
                    if (canonTagIdx.TryGetValue(key, out tag) && !IsInputLike(tag, cfgVendor))
                    {
                        string api = tag.apiName == null ? "" : tag.apiName;
                        FSharpOption<SynonymGroup> group = FindSynonymGroup(kwToGroup, api);
                        // Group canonical names are compared ignoring case.
                        if (group != null && group.Value.canonical.Equals(outAntonymGroupName, StringComparison.OrdinalIgnoreCase))
                        {
                            related = true;
                        }
                    }
                }
                if (!related && addrAdjInfo != null)
                {
                    string prefix = addrAdjInfo.Value.Item1;
                    int bit = addrAdjInfo.Value.Item2;
                    NormalizedTag tag = null;
                    if (canonTagIdx.TryGetValue(key, out tag) && !IsInputLike(tag, cfgVendor))
                    {
                        string addr = tag.address == null ? "" : tag.address.ToUpperInvariant();
                        // The prefix from addrAdjInfo includes the separator. For out address
                        // "P0010.3", only P0010.x addresses are compared: P0010.2 and P0010.4
                        // qualify, P0010.5 does not.
                        if (addr.Length > prefix.Length && addr.StartsWith(prefix, StringComparison.Ordinal))
                        {
                            int otherBit = 0;
                            if (int.TryParse(SliceFrom(addr, prefix.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out otherBit) && otherBit <= 15 && Math.Abs(otherBit - bit) == 1)
                            {
                                related = true;
                            }
                        }
                    }
                }
                if (related)
                {
                    // noOnly is reused across coils, so it is cleared for each related coil. It
                    // ends up holding the names used in any of the coil's write sites, minus the
                    // names used as NC in any of them.
                    noOnly.Clear();
                    foreach (CoilWriteSite site in entry.Value)
                    {
                        foreach (string name in site.AllVarNames)
                        {
                            noOnly.Add(name);
                        }
                    }
                    // Removal runs after every site has been added, so a name that is NC in one
                    // site and plain in another is removed.
                    foreach (CoilWriteSite site in entry.Value)
                    {
                        foreach (string name in site.NcVarNames)
                        {
                            noOnly.Remove(name);
                        }
                    }
                    foreach (string name in noOnly)
                    {
                        // Names outside the output's own NC candidate set are ignored, however
                        // they appear here.
                        if (!ncSet.Contains(name))
                        {
                            continue;
                        }
                        ValueTuple<double, int, bool> current = default(ValueTuple<double, int, bool>);
                        // Only names already offered as candidates are changed; a missing name is
                        // not added.
                        if (cand.TryGetValue(name, out current))
                        {
                            double previous = current.Item1;
                            // Scores at or above 0.55 stay as they are. Lower ones become 0.55
                            // with rank 0 and direct set to true, so an NC score of 0.25 would be
                            // lifted to 0.55.
                            if (previous < 0.55)
                            {
                                cand[name] = new ValueTuple<double, int, bool>(0.55, 0, true);
                                // Every warning site in this class stops adding once the shared
                                // list holds 200 entries.
                                if (warnings.Count < 200)
                                {
                                    warnings.Add(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string, double>>("[Triangle] %P()(%P()) ↔ antonym(%P()) → NC∩NO:%P() ev %P(F2)→0.55", new object[]
                                    {
                                        outSym,
                                        outKey,
                                        key,
                                        name,
                                        previous
                                    }, null)));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of an F# list by ordinal string equality. The empty list ends the loop,
        /// because its TailOrNull is null.
        /// </summary>
        internal static bool ContainsInListRecursive<T>(string value, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Same search as ContainsInListRecursive.
        /// </summary>
        internal static bool ContainsInListRecursiveAlt<T>(string value, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Scores possible input tags for an output from rung logic, then passes the map to
        /// PickTriangleCandidate. Offers by source: self-hold NC spine 0.5, KindValue-2 site
        /// variables 0.45, edge variables 0.42, direct conditions 0.35*(1-fan), NC variables 0.25,
        /// deeper conditions 0.25*(1-fan)*0.85^(depth-1). Each offer also records a rank and
        /// whether it came straight from a write site. Returns None when nothing was offered.
        /// </summary>
        internal static FSharpOption<Tuple<NormalizedTag, double, int, bool>> FindTriangleCandidate(List<string> warnings, RungLogicIndex rungIdx, Dictionary<string, SynonymGroup> kwToGroup, Dictionary<string, NormalizedTag> canonTagIdx, string cfgVendor, double fanThreshold, NormalizedTag outTag, string outAddr, string outKey, Unit unitVar)
        {
            string outSym = outTag.originalSymbol == null ? "" : outTag.originalSymbol;
            // Keyed by canonical key: score, rank, and whether the offer came from a write site.
            Dictionary<string, ValueTuple<double, int, bool>> cand = new Dictionary<string, ValueTuple<double, int, bool>>(16);

            // Keeps only the best score per key. It replaces only on a strictly higher score, so
            // on a tie the first offer and its rank stay. Empty keys and the output's own key are
            // ignored.
            void Offer(string key, double score, int rank, bool direct)
            {
                if (string.Equals(key, "") || string.Equals(key, outKey))
                {
                    return;
                }
                ValueTuple<double, int, bool> existing = default(ValueTuple<double, int, bool>);
                if (!cand.TryGetValue(key, out existing) || score > existing.Item1)
                {
                    cand[key] = new ValueTuple<double, int, bool>(score, rank, direct);
                }
            }

            // Share of physical outputs that a key drives: fanout 3 out of 20 outputs gives 0.15.
            // Missing keys and a zero total give 0. Every test uses strict less-than, so with the
            // 0.15 threshold used for 10 or more outputs, that example is already excluded.
            double FanRatio(string key)
            {
                int fanout = 0;
                if (rungIdx.outFanoutCounts.TryGetValue(key, out fanout) && rungIdx.physOutputTotal > 0)
                {
                    return (double)fanout / (double)rungIdx.physOutputTotal;
                }
                return 0.0;
            }

            List<CoilWriteSite> sites = null;
            // Write sites of the output coil give direct evidence with fixed scores; fan-out does
            // not reduce them.
            if (rungIdx.writeSites.TryGetValue(outKey, out sites))
            {
                foreach (CoilWriteSite site in sites)
                {
                    // Self-holding sites offer their NC spine names, the strongest offer here.
                    if (site.SelfHoldFlag)
                    {
                        foreach (string name in site.SpineNcNames)
                        {
                            Offer(name, 0.5, 1, true);
                        }
                    }
                    // Sites whose KindValue is 2 offer all of their variables at 0.45.
                    if (site.KindValue == 2)
                    {
                        foreach (string name in site.AllVarNames)
                        {
                            Offer(name, 0.45, 2, true);
                        }
                    }
                    foreach (string name in site.EdgeVarNames)
                    {
                        Offer(name, 0.42, 3, true);
                    }
                    // NC contacts score lowest among write-site offers;
                    // ApplyTriangleAntonymCandidates can later raise them.
                    foreach (string name in site.NcVarNames)
                    {
                        Offer(name, 0.25, 5, true);
                    }
                }
            }
            string[] conds = null;
            // Condition references scale with how widely a key is shared: fan 0.1 gives 0.35*0.9 =
            // 0.315. Keys at or above the threshold are not offered.
            if (rungIdx.condRefs.TryGetValue(outKey, out conds))
            {
                foreach (string name in conds)
                {
                    double fan = FanRatio(name);
                    if (fan < fanThreshold)
                    {
                        Offer(name, 0.35 * (1.0 - fan), 4, false);
                    }
                }
                // visited starts with the direct conditions and outKey, so deeper levels neither
                // offer them again nor loop back.
                HashSet<string> visited = new HashSet<string>(conds);
                visited.Add(outKey);
                string[] frontier = conds;
                // Covers levels 2 to 4 beyond the direct conditions.
                for (int depth = 2; depth < 5; depth++)
                {
                    List<string> next = new List<string>(16);
                    foreach (string key in frontier)
                    {
                        NormalizedTag tag = null;
                        // Input-like keys are leaves: they are never expanded further, though they
                        // may have been offered.
                        if (canonTagIdx.TryGetValue(key, out tag) && IsInputLike(tag, cfgVendor))
                        {
                            continue;
                        }
                        // A key at or above the fan threshold is treated as shared infrastructure
                        // and is not expanded.
                        if (!(FanRatio(key) < fanThreshold))
                        {
                            continue;
                        }
                        string[] refs = null;
                        if (!rungIdx.condRefs.TryGetValue(key, out refs))
                        {
                            continue;
                        }
                        foreach (string reference in refs)
                        {
                            // Keys seen at any earlier level are skipped, so each key is offered
                            // at most once from this walk.
                            if (!visited.Add(reference))
                            {
                                continue;
                            }
                            next.Add(reference);
                            double fan = FanRatio(reference);
                            if (fan < fanThreshold)
                            {
                                // Depth 2 with fan 0.1 gives 0.25*0.9*0.85 = 0.19125; depth 4 with
                                // fan 0 gives 0.25*0.85^3, about 0.1535.
                                Offer(reference, 0.25 * (1.0 - fan) * Math.Pow(0.85, (double)(depth - 1)), 6, false);
                            }
                        }
                    }
                    frontier = next.ToArray();
                }
            }
            // With no offers at all, PickTriangleCandidate is never called.
            if (cand.Count == 0)
            {
                return null;
            }
            return PickTriangleCandidate(warnings, rungIdx, kwToGroup, canonTagIdx, cfgVendor, outTag, outAddr, outKey, outSym, cand, null);
        }

        /// <summary>
        /// Guard around FindTriangleCandidate: returns None without rung logic, or when the output
        /// has neither address nor symbol to key on.
        /// </summary>
        internal static FSharpOption<Tuple<NormalizedTag, double, int, bool>> FindTriangleMatchForOut(List<string> warnings, RungLogicIndex rungIdx, Dictionary<string, SynonymGroup> kwToGroup, bool logicOn, bool isLsVendor, Dictionary<string, NormalizedTag> canonTagIdx, string cfgVendor, double fanThreshold, NormalizedTag outTag, string outAddr)
        {
            if (!logicOn)
            {
                return null;
            }
            string outKey = CanonicalTagKey(outTag, isLsVendor);
            if (string.Equals(outKey, ""))
            {
                return null;
            }
            return FindTriangleCandidate(warnings, rungIdx, kwToGroup, canonTagIdx, cfgVendor, fanThreshold, outTag, outAddr, outKey, null);
        }

        /// <summary>
        /// Names a rotary output's input "flow stem_TURN_I" with a blank in address when the device
        /// stem contains rotaryDevToken, ignoring case; otherwise returns None. Device "F1_ROT2" in
        /// flow "F1" gives "F1 ROT2_TURN_I". An empty token matches every stem.
        /// </summary>
        internal static FSharpOption<CsvRow> BuildRotaryTurnRow(string rotaryDevToken, CsvRow r)
        {
            string flowPre = r.rowFlow + "_";
            // Without the "flow_" prefix the whole device is the stem.
            string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPre.Length) : r.rowDevice;
            if (stem.Contains(rotaryDevToken, StringComparison.OrdinalIgnoreCase))
            {
                return FSharpOption<CsvRow>.Some(new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, r.rowFlow + " " + stem + "_TURN_I", "", r.rowOutName, r.rowOutAddress));
            }
            return null;
        }

        /// <summary>
        /// Used for stopper rows: the input name is built from the in tag's api through
        /// FormatInName, while the in address stays blank. When mrInAddr is not a known input
        /// address, the row is returned unchanged.
        /// </summary>
        internal static CsvRow RenameRowWithInAddr(Dictionary<string, NormalizedTag> inAddrToTag, CsvRow r, string mrInAddr, Unit unitVar)
        {
            NormalizedTag inTag = null;
            if (!inAddrToTag.TryGetValue(mrInAddr, out inTag))
            {
                return r;
            }
            string flowPre = r.rowFlow + "_";
            // The stem drops a "flow_" prefix and otherwise keeps the whole device.
            string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPre.Length) : r.rowDevice;
            return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, FormatInName(r.rowFlow, stem, inTag.apiName), "", r.rowOutName, r.rowOutAddress);
        }

        /// <summary>
        /// Stopper rows borrow the input matched for a sibling output with the same flow and
        /// device, found through stopperSiblingMap. The sibling's match must reach 0.5 for a
        /// strategy whose Tag is 5 and 0.9 otherwise, must not be NoMatch, and must point at an
        /// address other than the sibling's own output.
        /// </summary>
        internal static CsvRow ResolveStopperSibling(InputMatching.IndexedInputs idx, Dictionary<string, NormalizedTag> outAddrToTag, Dictionary<string, NormalizedTag> inAddrToTag, MapperConfig effectiveCfg, Dictionary<Tuple<string, string>, string> stopperSiblingMap, CsvRow r, Unit unitVar)
        {
            string siblingOut = "";
            // Tuple keys compare by value, so a fresh (flow, device) tuple finds the entry stored
            // by BuildResolvedRows.
            if (!stopperSiblingMap.TryGetValue(new Tuple<string, string>(r.rowFlow, r.rowDevice), out siblingOut))
            {
                return r;
            }
            NormalizedTag siblingTag = null;
            if (!outAddrToTag.TryGetValue(siblingOut, out siblingTag))
            {
                return r;
            }
            // The match is computed for the sibling's tag, not for this row's output tag.
            InputMatching.MatchResult match = InputMatching.matchOne(effectiveCfg, idx, siblingTag);
            MatchStrategy strategy = match.strategy;
            double threshold = strategy.Tag == 5 ? 0.5 : 0.9;
            string inAddr = match.inAddress;
            if (match.score >= threshold && !strategy.Equals(MatchStrategy.NoMatch, LanguagePrimitives.GenericEqualityComparer) && !string.Equals(inAddr, "") && !string.Equals(inAddr, siblingOut))
            {
                return RenameRowWithInAddr(inAddrToTag, r, inAddr, null);
            }
            return r;
        }

        internal static bool ContainsInListRecursiveSecond<T>(string value, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        internal static bool ContainsInListRecursiveThird<T>(string value, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Fills in only a name: it comes from the in group's canonical name, or else from the in
        /// tag's api, and the in address stays blank. If the device lacks the "flow_" prefix or no
        /// group name exists, the matched input symbol is used instead.
        /// </summary>
        internal static CsvRow BuildFlowRowFromSynonym(CsvRow r, InputMatching.MatchResult mr, string flowPre, int flowPreLen, bool inTagFound, string inTagApiName, FSharpOption<SynonymGroup> inGroup, Unit unitVar)
        {
            string groupName;
            if (inGroup != null)
            {
                groupName = inGroup.Value.canonical;
            }
            else
            {
                groupName = (inTagFound && !string.IsNullOrEmpty(inTagApiName)) ? inTagApiName : "";
            }
            // Unlike BuildRotaryTurnRow, a device without the flow prefix gives an empty stem
            // here, which forces the fallback name.
            string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPreLen) : "";
            string inName = (string.Equals(stem, "") || string.Equals(groupName, "")) ? mr.inSymbol : FormatInName(r.rowFlow, stem, groupName);
            return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, inName, "", r.rowOutName, r.rowOutAddress);
        }

        /// <summary>
        /// Takes the name and address from the sensor found by alias search; synonymSensor must be
        /// Some. The api part is the out group's canonical name, or the sensor's api when there is
        /// no group. A device without the flow prefix uses the sensor's symbol as the name.
        /// </summary>
        internal static CsvRow BuildRowFromSynonymSensor(CsvRow r, string flowPre, int flowPreLen, FSharpOption<SynonymGroup> rGroup, FSharpOption<NormalizedTag> synonymSensor, Unit unitVar)
        {
            NormalizedTag sensor = synonymSensor.Value;
            string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPreLen) : "";
            string groupName = rGroup != null ? rGroup.Value.canonical : sensor.apiName;
            // The address always comes from the sensor, even when the fallback name is used.
            string inName = string.Equals(stem, "") ? sensor.originalSymbol : FormatInName(r.rowFlow, stem, groupName);
            return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, inName, sensor.address, r.rowOutName, r.rowOutAddress);
        }

        /// <summary>
        /// Default outcome for an accepted match. The name is built as in BuildFlowRowFromSynonym,
        /// and the in address is taken from the match unless the two groups are vertical opposites.
        /// </summary>
        internal static CsvRow BuildRowWithSynonymPair(CsvRow r, InputMatching.MatchResult mr, string flowPre, int flowPreLen, bool inTagFound, string inTagApiName, FSharpOption<SynonymGroup> rGroup, FSharpOption<SynonymGroup> inGroup, Unit unitVar)
        {
            bool exclusive = false;
            if (rGroup != null && inGroup != null)
            {
                SynonymGroup outG = rGroup.Value;
                SynonymGroup inG = inGroup.Value;
                string outExclusive = outG.verticalOpposite;
                string inExclusive = inG.verticalOpposite;
                // Exclusive when the out group's verticalOpposite names the in group, or, failing
                // that, when the in group's verticalOpposite names the out group. Empty values
                // never match.
                if (!string.Equals(outExclusive, "") && string.Equals(outExclusive, inG.canonical))
                {
                    exclusive = true;
                }
                else if (!string.Equals(inExclusive, ""))
                {
                    exclusive = string.Equals(inExclusive, outG.canonical);
                }
            }
            string groupName;
            if (inGroup != null)
            {
                groupName = inGroup.Value.canonical;
            }
            else
            {
                groupName = (inTagFound && !string.IsNullOrEmpty(inTagApiName)) ? inTagApiName : "";
            }
            string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPreLen) : "";
            string inName = (string.Equals(stem, "") || string.Equals(groupName, "")) ? mr.inSymbol : FormatInName(r.rowFlow, stem, groupName);
            // Vertical opposites keep the derived name but drop the matched address.
            if (exclusive)
            {
                return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, inName, "", r.rowOutName, r.rowOutAddress);
            }
            return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, inName, mr.inAddress, r.rowOutName, r.rowOutAddress);
        }

        /// <summary>
        /// Applies a triangle candidate. The tag's api is mapped through FindSynonymGroup to its
        /// canonical name (the raw api when there is no group), and the tag's address becomes the
        /// in address. matchValue must be Some.
        /// </summary>
        internal static CsvRow BuildRowFromMatchValue(Dictionary<string, SynonymGroup> kwToGroup, CsvRow r, string flowPre, int flowPreLen, FSharpOption<Tuple<NormalizedTag, double, int, bool>> matchValue, Unit unitVar)
        {
            NormalizedTag tag = matchValue.Value.Item1;
            string api = tag.apiName;
            string groupName;
            if (string.IsNullOrEmpty(api))
            {
                groupName = "";
            }
            else
            {
                FSharpOption<SynonymGroup> group = FindSynonymGroup(kwToGroup, api);
                groupName = group != null ? group.Value.canonical : api;
            }
            string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPreLen) : "";
            // With an empty stem or group name, the candidate's own symbol is the input name.
            string inName = (string.Equals(stem, "") || string.Equals(groupName, "")) ? tag.originalSymbol : FormatInName(r.rowFlow, stem, groupName);
            return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, inName, tag.address, r.rowOutName, r.rowOutAddress);
        }

        /// <summary>
        /// For rotary devices, names the input "flow stem_TURN_I". Only for apis in
        /// rotaryRotateApis does it take an address: that of the first in tag whose api is a turn
        /// sensor, whose alias lacks the cylinder token, and whose alias and the stem contain one
        /// another, ignoring case. Other devices defer to BuildRotaryTurnRow and fall back to r.
        /// </summary>
        internal static CsvRow BuildRotaryTurnRowFromInTags(NormalizedTag[] inTags, string rotaryDevToken, string rotaryCylToken, HashSet<string> rotaryRotateApis, HashSet<string> rotaryTurnSensors, CsvRow r, string flowPre, int flowPreLen, Unit unitVar)
        {
            string device = r.rowDevice;
            string stem = device.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(device, flowPreLen) : device;
            if (stem.Contains(rotaryDevToken, StringComparison.OrdinalIgnoreCase))
            {
                // TryPick scans inTags in array order and stops at the first hit; other rotary
                // apis keep a blank address.
                FSharpOption<string> sensorAddr = rotaryRotateApis.Contains(r.rowApi)
                    ? ArrayModule.TryPick<NormalizedTag, string>(new RotarySensorTagSelector(rotaryCylToken, rotaryTurnSensors, stem), inTags)
                    : null;
                string inAddress = sensorAddr != null ? sensorAddr.Value : "";
                return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, r.rowFlow + " " + stem + "_TURN_I", inAddress, r.rowOutName, r.rowOutAddress);
            }
            FSharpOption<CsvRow> turned = BuildRotaryTurnRow(rotaryDevToken, r);
            if (turned == null)
            {
                return r;
            }
            return turned.Value;
        }

        /// <summary>
        /// Uses the out group's canonical name together with the sensor's symbol and address;
        /// matchValue must be Some.
        /// </summary>
        internal static CsvRow BuildRowFromSynonymGroup(CsvRow r, string flowPre, int flowPreLen, SynonymGroup g, FSharpOption<NormalizedTag> matchValue, Unit unitVar)
        {
            NormalizedTag tag = matchValue.Value;
            string groupName = g.canonical;
            string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPreLen) : "";
            string inName = string.Equals(stem, "") ? tag.originalSymbol : FormatInName(r.rowFlow, stem, groupName);
            return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, inName, tag.address, r.rowOutName, r.rowOutAddress);
        }

        /// <summary>
        /// Decides the input for one output row. Order: an unknown out tag (rotary naming only),
        /// stopper rows, then InputMatching.matchOne gated by thresholds and rung-logic vetoes.
        /// When no match is accepted it tries triangle candidates, rotary naming, synonym sensors
        /// and a Y-to-X address swap in turn, each returning the row unchanged when it finds
        /// nothing.
        /// </summary>
        internal static CsvRow ResolveRowForApi(List<string> warnings, RungLogicIndex rungIdx, NormalizedTag[] inTags, InputMatching.IndexedInputs idx, Dictionary<string, NormalizedTag> outAddrToTag, Dictionary<string, NormalizedTag> inAddrToTag, MapperConfig effectiveCfg, string[] hardNoMatchDevPatterns, HashSet<string> stopperApisSet, string rotaryDevToken, string rotaryCylToken, HashSet<string> rotaryTurnTriggers, HashSet<string> rotaryRotateApis, HashSet<string> rotaryTurnSensors, Dictionary<Tuple<string, string>, string> stopperSiblingMap, Dictionary<string, SynonymGroup> kwToGroup, Dictionary<string, List<Tuple<NormalizedTag, string>>> inTagsByApi, bool logicOn, bool isLsVendor, Dictionary<string, NormalizedTag> canonTagIdx, string cfgVendor, double fanThreshold, CsvRow r, string rApi, Unit unitVar)
        {
            NormalizedTag outTag = null;
            FSharpOption<CsvRow> turned;
            // Outputs not found among the tags get no matching at all; rotary trigger rows still
            // receive the TURN name.
            if (!outAddrToTag.TryGetValue(r.rowOutAddress, out outTag))
            {
                if (rotaryTurnTriggers.Contains(rApi))
                {
                    turned = BuildRotaryTurnRow(rotaryDevToken, r);
                    if (turned == null)
                    {
                        return r;
                    }
                    return turned.Value;
                }
                return r;
            }
            // Stopper apis never use their own match result; they take the sibling's.
            if (stopperApisSet.Contains(rApi))
            {
                return ResolveStopperSibling(idx, outAddrToTag, inAddrToTag, effectiveCfg, stopperSiblingMap, r, null);
            }
            InputMatching.MatchResult match = InputMatching.matchOne(effectiveCfg, idx, outTag);
            string flowPre = r.rowFlow + "_";
            int flowPreLen = flowPre.Length;
            MatchStrategy strategy = match.strategy;
            // A strategy whose Tag is 5 is accepted from 0.5, and every other strategy from 0.9.
            double threshold = strategy.Tag == 5 ? 0.5 : 0.9;
            string matchedIn = match.inAddress;
            bool isSimilarity = strategy.Equals(MatchStrategy.Similarity, LanguagePrimitives.GenericEqualityComparer);

            HashSet<string> related = null;
            // Rung evidence is consulted only for Similarity matches that have an address: the
            // output's keys within two condition hops.
            if (logicOn && isSimilarity && !string.Equals(matchedIn, ""))
            {
                related = CollectRungRelatedKeys(rungIdx, CanonicalTagKey(outTag, isLsVendor));
            }
            bool logicSupported = false;
            if (related != null)
            {
                NormalizedTag matchedTag = null;
                // matchedSym is empty when the matched address is not a known input tag or that
                // tag has no symbol.
                string matchedSym = (inAddrToTag.TryGetValue(matchedIn, out matchedTag) && !string.IsNullOrEmpty(matchedTag.originalSymbol)) ? matchedTag.originalSymbol.ToUpperInvariant() : "";
                // The match is supported when the matched address, or else the matched input's
                // symbol (both upper-case), appears among the related keys.
                if (related.Contains(matchedIn.ToUpperInvariant()))
                {
                    logicSupported = true;
                }
                else if (!string.Equals(matchedSym, ""))
                {
                    logicSupported = related.Contains(matchedSym);
                }
            }
            bool logicVeto = false;
            // Logic veto: the score passes and the rung index resolved this output, yet the match
            // has no support while some related key is an input-like tag. In other words, the rung
            // names inputs and this one is not among them.
            if (related != null && match.score >= threshold && rungIdx.resolvedNames.Contains(CanonicalTagKey(outTag, isLsVendor)) && !logicSupported)
            {
                logicVeto = SeqModule.Exists<string>(new InputTagPredicate(canonTagIdx, cfgVendor), related);
            }
            // Weak Similarity scores, from 0.3 up to just below the threshold, are accepted when
            // the rung supports them: 0.4 passes with support, while 0.29 never does.
            bool weakButSupported = (isSimilarity && match.score >= 0.3 && match.score < threshold) ? logicSupported : false;
            if (logicVeto && warnings.Count < 200)
            {
                warnings.Add(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string, double>>("[LogicVeto] %P()(%P()) ↛ %P()(%P()) — 로직 콘텍스트 부재, Similarity %P(F2) 기각 (V2 §7)", new object[]
                {
                    r.rowOutName,
                    r.rowOutAddress,
                    match.inSymbol,
                    matchedIn,
                    match.score
                }, null)));
            }
            bool hardVeto = false;
            // The hard veto needs no passing score. It applies to an unsupported Similarity match
            // on a resolved output whose device or api contains one of hardNoMatchDevPatterns,
            // ignoring case.
            if (logicOn && isSimilarity && !logicSupported && rungIdx.resolvedNames.Contains(CanonicalTagKey(outTag, isLsVendor)))
            {
                int k = 0;
                while (!hardVeto && k < hardNoMatchDevPatterns.Length)
                {
                    string pattern = hardNoMatchDevPatterns[k];
                    // Both fields are tested against each pattern; the loop stops at the first
                    // hit.
                    hardVeto = r.rowDevice.Contains(pattern, StringComparison.OrdinalIgnoreCase) || r.rowApi.Contains(pattern, StringComparison.OrdinalIgnoreCase);
                    k++;
                }
            }
            if (hardVeto && warnings.Count < 200)
            {
                warnings.Add(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string, double>>("[LogicVeto:hard] %P()(%P()) ↛ %P()(%P()) — 페어불가 Device/Api 패턴+LogicAbsent, Similarity %P(F2) 강제 NoMatch (#7108)", new object[]
                {
                    r.rowOutName,
                    r.rowOutAddress,
                    match.inSymbol,
                    matchedIn,
                    match.score
                }, null)));
            }
            // An accepted match still needs no hard veto, a strategy other than NoMatch, a
            // non-empty input address, and an address different from the output's own.
            bool accepted = (match.score >= threshold || weakButSupported) && !logicVeto;
            FSharpOption<SynonymGroup> outGroup;
            FSharpOption<NormalizedTag> sensor;
            if (accepted && !hardVeto && !strategy.Equals(MatchStrategy.NoMatch, LanguagePrimitives.GenericEqualityComparer) && !string.Equals(matchedIn, "") && !string.Equals(matchedIn, r.rowOutAddress))
            {
                NormalizedTag inTag = null;
                // The matched address may belong to no known in tag; the group and api checks then
                // treat the input as having no api.
                bool inTagFound = inAddrToTag.TryGetValue(matchedIn, out inTag);
                string inApi = inTagFound ? inTag.apiName : "";
                string inApiLower = (inTagFound && !string.IsNullOrEmpty(inApi)) ? inApi.ToLowerInvariant() : "";
                outGroup = FindSynonymGroup(kwToGroup, r.rowApi);
                // The input api is lower-cased before lookup; kwToGroup ignores case anyway.
                FSharpOption<SynonymGroup> inGroup = (inTagFound && !string.Equals(inApiLower, "")) ? FindSynonymGroup(kwToGroup, inApiLower) : null;
                bool isAntonym = false;
                // Antonym when the out group's opposite names the in group's canonical name, or,
                // when that fails, when the in group's opposite names the out group. Empty
                // opposites never match.
                if (outGroup != null && inGroup != null)
                {
                    string outAntonym = outGroup.Value.opposite;
                    string inAntonym = inGroup.Value.opposite;
                    if (!string.Equals(outAntonym, "") && string.Equals(outAntonym, inGroup.Value.canonical))
                    {
                        isAntonym = true;
                    }
                    else if (!string.Equals(inAntonym, ""))
                    {
                        isAntonym = string.Equals(inAntonym, outGroup.Value.canonical);
                    }
                }
                bool inAntonymList = false;
                // Excludes lists are checked in both directions, so either group can forbid the
                // pairing.
                if (outGroup != null && inGroup != null)
                {
                    string inName = inGroup.Value.canonical;
                    string outName = outGroup.Value.canonical;
                    inAntonymList = ContainsInListRecursiveSecond<string>(inName, inName, outGroup.Value.excludes)
                        || ContainsInListRecursiveThird<string>(outName, outName, inGroup.Value.excludes);
                }
                bool sameApi;
                // The same api on both sides rejects the pairing: always for non-Similarity
                // strategies, and for Similarity only below 0.8, so a 0.85 Similarity match with
                // the same api goes on to the checks below.
                if (inTagFound && !string.IsNullOrEmpty(inApi) && inApi.Equals(r.rowApi, StringComparison.OrdinalIgnoreCase))
                {
                    sameApi = isSimilarity ? !(match.score >= 0.8) : true;
                }
                else
                {
                    sameApi = false;
                }
                // A rotary turn needs a device that contains the rotary token but not the cylinder
                // token, a trigger api on the output, and a turn-sensor api on the input.
                bool rotaryTurn = inTagFound
                    && r.rowDevice.Contains(rotaryDevToken, StringComparison.OrdinalIgnoreCase)
                    && !r.rowDevice.Contains(rotaryCylToken, StringComparison.OrdinalIgnoreCase)
                    && rotaryTurnTriggers.Contains(r.rowApi)
                    && rotaryTurnSensors.Contains(inApi);
                // Returning r leaves the in fields empty, which later passes read as unpaired.
                if (sameApi)
                {
                    return r;
                }
                if (rotaryTurn)
                {
                    turned = BuildRotaryTurnRow(rotaryDevToken, r);
                    if (turned == null)
                    {
                        return r;
                    }
                    return turned.Value;
                }
                // For opposing groups the matched input is dropped in favour of a sensor found by
                // the output's device alias among the out group's aliases.
                if (isAntonym || inAntonymList)
                {
                    string[] synonymApis = outGroup == null ? Array.Empty<string>() : ListModule.ToArray<string>(outGroup.Value.aliases);
                    // FindInTagBySynonyms also returns None for a blank device alias, so such
                    // outputs skip straight to the plain-antonym test.
                    sensor = synonymApis.Length == 0 ? null : FindInTagBySynonyms(inTagsByApi, outTag.deviceAlias, synonymApis);
                    if (sensor != null)
                    {
                        return BuildRowFromSynonymSensor(r, flowPre, flowPreLen, outGroup, sensor, null);
                    }
                    // Plain antonym: the out group has an opposite, no excludes and no
                    // verticalOpposite. In that case only the name is filled in, without an
                    // address.
                    bool plainAntonym = false;
                    if (isAntonym && inTagFound && outGroup != null)
                    {
                        SynonymGroup group = outGroup.Value;
                        plainAntonym = !string.Equals(group.opposite, "") && group.excludes.IsEmpty && string.Equals(group.verticalOpposite, "");
                    }
                    if (plainAntonym)
                    {
                        return BuildFlowRowFromSynonym(r, match, flowPre, flowPreLen, inTagFound, inApi, inGroup, null);
                    }
                    return r;
                }
                // Ordinary accepted matches: the name comes from the groups, and the address from
                // the match unless the groups are vertical opposites.
                return BuildRowWithSynonymPair(r, match, flowPre, flowPreLen, inTagFound, inApi, outGroup, inGroup, null);
            }
            // Reached when no match was accepted or it was rejected above; rung triangle
            // candidates are tried first.
            FSharpOption<Tuple<NormalizedTag, double, int, bool>> triangle = FindTriangleMatchForOut(warnings, rungIdx, kwToGroup, logicOn, isLsVendor, canonTagIdx, cfgVendor, fanThreshold, outTag, r.rowOutAddress);
            if (triangle != null)
            {
                return BuildRowFromMatchValue(kwToGroup, r, flowPre, flowPreLen, triangle, null);
            }
            outGroup = FindSynonymGroup(kwToGroup, r.rowApi);
            // Rotary triggers are handled before the synonym search, even though outGroup has just
            // been looked up.
            if (rotaryTurnTriggers.Contains(r.rowApi))
            {
                return BuildRotaryTurnRowFromInTags(inTags, rotaryDevToken, rotaryCylToken, rotaryRotateApis, rotaryTurnSensors, r, flowPre, flowPreLen, null);
            }
            if (outGroup != null)
            {
                SynonymGroup group = outGroup.Value;
                // Without a sensor found by alias, the row stays unpaired even though a group
                // exists.
                sensor = FindInTagBySynonyms(inTagsByApi, outTag.deviceAlias, ListModule.ToArray<string>(group.aliases));
                if (sensor == null)
                {
                    return r;
                }
                return BuildRowFromSynonymGroup(r, flowPre, flowPreLen, group, sensor, null);
            }
            string outAddr = r.rowOutAddress;
            // Final fallback pairs a Y address with the X address of the same number: "Y20" tries
            // "X20". Only an upper-case 'Y' at position 0 qualifies.
            if (outAddr.Length > 1 && outAddr[0] == 'Y')
            {
                string inAddr = "X" + SliceFrom(outAddr, 1);
                NormalizedTag inTag = null;
                // The X address must be a known input tag, matched exactly as written (the lookup
                // is ordinal).
                if (!inAddrToTag.TryGetValue(inAddr, out inTag))
                {
                    return r;
                }
                // With rung logic present, the X address must be within two condition hops of the
                // output; without logic it is taken as it is.
                if (!logicOn || CollectRungRelatedKeys(rungIdx, CanonicalTagKey(outTag, isLsVendor)).Contains(inAddr.ToUpperInvariant()))
                {
                    string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPreLen) : r.rowDevice;
                    string inApi = string.IsNullOrEmpty(inTag.apiName) ? "" : inTag.apiName;
                    string inName;
                    if (string.Equals(stem, "") || string.Equals(inApi, ""))
                    {
                        // Without a stem or api, the input symbol is the name, or the X address
                        // itself when the tag has no symbol.
                        inName = inTag.originalSymbol == null ? inAddr : inTag.originalSymbol;
                    }
                    else
                    {
                        inName = FormatInName(r.rowFlow, stem, inApi);
                    }
                    return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, inName, inTag.address, r.rowOutName, r.rowOutAddress);
                }
                if (warnings.Count < 200)
                {
                    warnings.Add(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("[YXFallback:veto] %P()↔%P() 래더 조건 근거 없음 — IN 빈값 (#7637)", new object[]
                    {
                        outAddr,
                        inAddr
                    }, null)));
                }
                return r;
            }
            return r;
        }

        /// <summary>
        /// Rotary trigger rows whose device has a cylinder sibling (listed in rotWithCylSiblings)
        /// are named "flow stem_TURN_I" with a blank address before any matching. All other rows go
        /// to ResolveRowForApi.
        /// </summary>
        internal static CsvRow ResolveRowWithRotarySiblings(List<string> warnings, RungLogicIndex rungIdx, NormalizedTag[] inTags, InputMatching.IndexedInputs idx, Dictionary<string, NormalizedTag> outAddrToTag, Dictionary<string, NormalizedTag> inAddrToTag, MapperConfig effectiveCfg, string[] hardNoMatchDevPatterns, HashSet<string> stopperApisSet, string rotaryDevToken, string rotaryCylToken, HashSet<string> rotaryTurnTriggers, HashSet<string> rotaryRotateApis, HashSet<string> rotaryTurnSensors, Dictionary<Tuple<string, string>, string> stopperSiblingMap, Dictionary<string, SynonymGroup> kwToGroup, Dictionary<string, List<Tuple<NormalizedTag, string>>> inTagsByApi, bool logicOn, bool isLsVendor, Dictionary<string, NormalizedTag> canonTagIdx, string cfgVendor, double fanThreshold, HashSet<string> rotWithCylSiblings, CsvRow r, string rApi, Unit unitVar)
        {
            if (rotaryTurnTriggers.Contains(rApi) && r.rowDevice.Contains(rotaryDevToken, StringComparison.OrdinalIgnoreCase) && !r.rowDevice.Contains(rotaryCylToken, StringComparison.OrdinalIgnoreCase) && rotWithCylSiblings.Contains(r.rowDevice))
            {
                string flowPre = r.rowFlow + "_";
                string stem = r.rowDevice.StartsWith(flowPre, StringComparison.Ordinal) ? SliceFrom(r.rowDevice, flowPre.Length) : r.rowDevice;
                return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, r.rowFlow + " " + stem + "_TURN_I", "", r.rowOutName, r.rowOutAddress);
            }
            return ResolveRowForApi(warnings, rungIdx, inTags, idx, outAddrToTag, inAddrToTag, effectiveCfg, hardNoMatchDevPatterns, stopperApisSet, rotaryDevToken, rotaryCylToken, rotaryTurnTriggers, rotaryRotateApis, rotaryTurnSensors, stopperSiblingMap, kwToGroup, inTagsByApi, logicOn, isLsVendor, canonTagIdx, cfgVendor, fanThreshold, r, rApi, null);
        }

        /// <summary>
        /// Builds the lookup tables once from the config and tags, then resolves each row in order
        /// through ResolveRowWithRotarySiblings. BUFFER and CLEAR rows, rows without an output
        /// address, rows that already hold an input address, devices with a no-match keyword, and
        /// apis on the no-match list pass through unchanged. The result has the same length and
        /// order as rows.
        /// </summary>
        internal static FSharpList<CsvRow> BuildResolvedRows(MapperConfig cfg, NormalizedTag[] tags, List<string> warnings, RungLogicIndex rungIdx, FSharpList<CsvRow> rows, NormalizedTag[] inTags, int inTagsLen, Unit unitVar)
        {
            ListCollector<CsvRow> listCollector = default(ListCollector<CsvRow>);
            // Index-build warnings are appended to the same shared list.
            InputMatching.IndexedInputs index = InputMatching.buildIndexWithWarnings(inTags, warnings);
            // Every tag is indexed by its exact address, the first one winning; ResolveRowForApi
            // looks up outputs here.
            Dictionary<string, NormalizedTag> outAddrToTag = new Dictionary<string, NormalizedTag>(tags.Length);
            foreach (NormalizedTag tag in tags)
            {
                if (!string.IsNullOrEmpty(tag.address))
                {
                    outAddrToTag.TryAdd(tag.address, tag);
                }
            }
            // Input tags are indexed by exact address, first one winning; matched addresses and
            // Y-to-X candidates are looked up here.
            Dictionary<string, NormalizedTag> inAddrToTag = new Dictionary<string, NormalizedTag>(inTagsLen);
            foreach (NormalizedTag tag in inTags)
            {
                inAddrToTag.TryAdd(tag.address, tag);
            }
            // Config gaps are filled from vendor and global defaults before any list is read.
            MapperConfig effectiveCfg = getEffectiveCfgTest(cfg);
            // All api sets below ignore case, so config values may use any casing.
            HashSet<string> noInMatchApis = new HashSet<string>(8, StringComparer.OrdinalIgnoreCase);
            foreach (string api in MapperConfigModule.getNoInMatchApis(effectiveCfg))
            {
                noInMatchApis.Add(api);
            }
            // These device keywords are substring tests in the main loop; any hit keeps the row
            // unpaired.
            string[] noInMatchDevKeywords = ListModule.ToArray<string>(MapperConfigModule.getNoInMatchDeviceKeywords(effectiveCfg));
            // Device or api fragments that an unsupported Similarity match may never pair with;
            // only the hard veto uses them.
            string[] hardNoMatchDevPatterns = new string[]
            {
                "차종",
                "C_NO",
                "_GL",
                "_RL",
                "_YL",
                "_TL",
                "부저",
                "멜로디",
                "DISPLAY",
                "래치"
            };
            HashSet<string> stopperApis = new HashSet<string>(4, StringComparer.OrdinalIgnoreCase);
            foreach (string api in MapperConfigModule.getStopperApis(effectiveCfg))
            {
                stopperApis.Add(api);
            }
            HashSet<string> stopperSiblingApis = new HashSet<string>(4, StringComparer.OrdinalIgnoreCase);
            foreach (string api in MapperConfigModule.getStopperSiblingApis(effectiveCfg))
            {
                stopperSiblingApis.Add(api);
            }
            // Token pair that separates rotary bodies from their cylinder parts; both are matched
            // as substrings, ignoring case.
            string rotaryDevToken = MapperConfigModule.getRotaryDeviceToken(effectiveCfg);
            string rotaryCylToken = MapperConfigModule.getRotaryCylToken(effectiveCfg);
            HashSet<string> rotaryTurnTriggers = new HashSet<string>(4, StringComparer.OrdinalIgnoreCase);
            foreach (string api in MapperConfigModule.getRotaryTurnTriggerApis(effectiveCfg))
            {
                rotaryTurnTriggers.Add(api);
            }
            HashSet<string> rotaryRotateApis = new HashSet<string>(2, StringComparer.OrdinalIgnoreCase);
            foreach (string api in MapperConfigModule.getRotaryRotateApis(effectiveCfg))
            {
                rotaryRotateApis.Add(api);
            }
            HashSet<string> rotaryTurnSensors = new HashSet<string>(4, StringComparer.OrdinalIgnoreCase);
            foreach (string api in MapperConfigModule.getRotaryTurnSensorApis(effectiveCfg))
            {
                rotaryTurnSensors.Add(api);
            }
            Dictionary<Tuple<string, string>, string> stopperSiblingMap = new Dictionary<Tuple<string, string>, string>(32);
            // The first output row per (flow, device) whose api is a stopper-sibling api supplies
            // the address that stopper rows borrow; Tuple keys compare by value.
            foreach (CsvRow row in rows)
            {
                string device = row.rowDevice;
                if (!string.Equals(device, "BUFFER") && !string.Equals(device, "CLEAR") && !string.IsNullOrEmpty(row.rowOutAddress) && stopperSiblingApis.Contains(row.rowApi))
                {
                    stopperSiblingMap.TryAdd(new Tuple<string, string>(row.rowFlow, device), row.rowOutAddress);
                }
            }
            Dictionary<string, SynonymGroup> kwToGroup = new Dictionary<string, SynonymGroup>(64, StringComparer.OrdinalIgnoreCase);
            // A keyword shared by several groups maps to the first group in config order.
            foreach (SynonymGroup group in MapperConfigModule.getSynonymGroups(effectiveCfg))
            {
                foreach (string keyword in group.aliases)
                {
                    if (!kwToGroup.ContainsKey(keyword))
                    {
                        kwToGroup[keyword] = group;
                    }
                }
            }
            Dictionary<string, List<Tuple<NormalizedTag, string>>> inTagsByApi = new Dictionary<string, List<Tuple<NormalizedTag, string>>>(StringComparer.OrdinalIgnoreCase);
            foreach (NormalizedTag tag in inTags)
            {
                // Only in tags with both an api and an alias can be found by the synonym alias
                // search. Aliases are stored without slashes, to match FindInTagByAlias.
                if (!string.IsNullOrEmpty(tag.apiName) && !string.IsNullOrEmpty(tag.deviceAlias))
                {
                    List<Tuple<NormalizedTag, string>> list = null;
                    if (!inTagsByApi.TryGetValue(tag.apiName, out list))
                    {
                        list = new List<Tuple<NormalizedTag, string>>();
                        inTagsByApi[tag.apiName] = list;
                    }
                    list.Add(new Tuple<NormalizedTag, string>(tag, tag.deviceAlias.Replace("/", "")));
                }
            }
            // An empty rung index turns off every logic-based veto, support check and triangle
            // search.
            bool logicOn = !RungLogicIndexModule.isEmpty(rungIdx);
            // LS vendors are recognised by an "LS-" prefix, ignoring case; this only changes how
            // '%' addresses are keyed.
            bool isLsVendor = !object.ReferenceEquals(cfg.vendor, null) && cfg.vendor.StartsWith("LS-", StringComparison.OrdinalIgnoreCase);
            // Left empty when logic is off, since only the logic checks read it.
            Dictionary<string, NormalizedTag> canonTagIdx = new Dictionary<string, NormalizedTag>(logicOn ? tags.Length * 2 : 0);
            if (logicOn)
            {
                IndexTagsUpperCase(tags, isLsVendor, canonTagIdx, null);
            }
            // A null vendor becomes "" before reaching VendorRules.isRawInput.
            string cfgVendor = object.ReferenceEquals(cfg.vendor, null) ? "" : cfg.vendor;
            // Programs with fewer than 10 physical outputs tolerate keys shared by up to 0.6 of
            // all outputs; larger programs only up to 0.15.
            double fanThreshold = rungIdx.physOutputTotal < 10 ? 0.6 : 0.15;
            // Uses ordinal comparison, so ResolveRowWithRotarySiblings must see the exact device
            // string registered here.
            HashSet<string> rotWithCylSiblings = new HashSet<string>(16);
            string cylSuffix = "_" + rotaryCylToken;
            foreach (CsvRow row in rows)
            {
                string device = row.rowDevice;
                // Devices holding both tokens register the part before "_" + cylinder token:
                // "F1_ROT_CYL" with tokens "ROT" and "CYL" registers "F1_ROT". A match at position
                // 0 is ignored.
                if (!string.Equals(device, "BUFFER") && !string.Equals(device, "CLEAR") && device.Contains(rotaryDevToken, StringComparison.OrdinalIgnoreCase) && device.Contains(rotaryCylToken, StringComparison.OrdinalIgnoreCase))
                {
                    int pos = device.IndexOf(cylSuffix, StringComparison.OrdinalIgnoreCase);
                    if (pos > 0)
                    {
                        rotWithCylSiblings.Add(SliceTo(device, pos - 1));
                    }
                }
            }
            foreach (CsvRow row in rows)
            {
                string rApi = row.rowApi;
                CsvRow resolved;
                // The first three cases keep bracket rows, input-only rows and rows that are
                // already paired.
                if (string.Equals(row.rowDevice, "BUFFER") || string.Equals(row.rowDevice, "CLEAR"))
                {
                    resolved = row;
                }
                else if (string.IsNullOrEmpty(row.rowOutAddress))
                {
                    resolved = row;
                }
                else if (!string.IsNullOrEmpty(row.rowInAddress))
                {
                    resolved = row;
                }
                else
                {
                    // Device keywords are substring matches ignoring case; the first hit stops the
                    // scan.
                    bool excluded = false;
                    int k = 0;
                    while (!excluded && k < noInMatchDevKeywords.Length)
                    {
                        excluded = row.rowDevice.Contains(noInMatchDevKeywords[k], StringComparison.OrdinalIgnoreCase);
                        k++;
                    }
                    if (excluded)
                    {
                        resolved = row;
                    }
                    else if (noInMatchApis.Contains(rApi))
                    {
                        resolved = row;
                    }
                    else
                    {
                        resolved = ResolveRowWithRotarySiblings(warnings, rungIdx, inTags, index, outAddrToTag, inAddrToTag, effectiveCfg, hardNoMatchDevPatterns, stopperApis, rotaryDevToken, rotaryCylToken, rotaryTurnTriggers, rotaryRotateApis, rotaryTurnSensors, stopperSiblingMap, kwToGroup, inTagsByApi, logicOn, isLsVendor, canonTagIdx, cfgVendor, fanThreshold, rotWithCylSiblings, row, rApi, null);
                    }
                }
                // Every row, resolved or not, is appended, so the output keeps the input's length
                // and order.
                listCollector.Add(resolved);
            }
            return listCollector.Close();
        }

        /// <summary>
        /// Returns a copy of cfg in which an empty or null symmetryRules or synonymGroups list is
        /// replaced by the vendor defaults, or by the global defaults when the vendor has none.
        /// Empty explicitMappings always take the global defaults. All other fields are copied
        /// unchanged.
        /// </summary>
        public static MapperConfig getEffectiveCfgTest(MapperConfig cfg)
        {
            MapperConfig defaults = MapperConfigModule.defaultsForVendor(cfg.vendor);
            FSharpList<SymmetryRule> symmetryRules;
            // TailOrNull is null only for the empty F# list, so this tests for null or empty.
            if (object.ReferenceEquals(cfg.symmetryRules, null) || cfg.symmetryRules.TailOrNull == null)
            {
                FSharpList<SymmetryRule> vendorRules = defaults.symmetryRules;
                // An empty vendor default list falls back to the global defaults.
                symmetryRules = vendorRules.TailOrNull == null ? MapperConfigModule.defaultSymmetryRules : vendorRules;
            }
            else
            {
                symmetryRules = cfg.symmetryRules;
            }
            FSharpList<ExplicitMappingRule> explicitMappings;
            if (object.ReferenceEquals(cfg.explicitMappings, null) || cfg.explicitMappings.TailOrNull == null)
            {
                // Explicit mappings have no vendor-specific layer and go straight to the global
                // defaults.
                explicitMappings = MapperConfigModule.defaultExplicitMappings;
            }
            else
            {
                explicitMappings = cfg.explicitMappings;
            }
            FSharpList<SynonymGroup> synonymGroups;
            if (object.ReferenceEquals(cfg.synonymGroups, null) || cfg.synonymGroups.TailOrNull == null)
            {
                FSharpList<SynonymGroup> vendorGroups = defaults.synonymGroups;
                synonymGroups = vendorGroups.TailOrNull == null ? MapperConfigModule.defaultSynonymGroups : vendorGroups;
            }
            else
            {
                synonymGroups = cfg.synonymGroups;
            }
            // The constructor takes every field by position, so the argument order must match
            // MapperConfig's field order.
            return new MapperConfig(cfg.version, cfg.vendor, cfg.deviceCmdSuffix, cfg.deviceFbSuffix, cfg.koreanWorkState, cfg.koreanExclusions, cfg.memoryRegex, cfg.stationPatterns, cfg.durations, cfg.outInSuffixPairs, cfg.flowCapacityPatterns, cfg.apiKeywords, cfg.deviceKeywords, cfg.flowKeywords, cfg.flowInclusions, cfg.displayRemoveTokens, cfg.workSplitDepth, cfg.ioTypeTokens, cfg.compoundSuffixes, cfg.outputKeywords, cfg.mappingSets, symmetryRules, explicitMappings, cfg.melsecKeywords, cfg.flowSiteOverrides, synonymGroups, cfg.noInMatchApis, cfg.noInMatchDeviceKeywords, cfg.stopperApis, cfg.stopperSiblingApis, cfg.rotaryDeviceToken, cfg.rotaryCylToken, cfg.rotaryTurnTriggerApis, cfg.rotaryRotateApis, cfg.rotaryTurnSensorApis, cfg.compoundApiPrefixes, cfg.similarityThreshold, cfg.partSensorKeywords, cfg.maxMergeWorksPerComp);
        }

        /// <summary>
        /// Whole-string match ignoring case. '*' is the only wildcard and matches any run of
        /// characters, so "ST*" matches "st10" but not "XST1"; every other regex character is
        /// escaped and matches literally.
        /// </summary>
        internal static bool matchExact(string text, string pat)
        {
            if (pat.Contains('*'))
            {
                Regex cached = null;
                Regex regex;
                if (exactRxCache.TryGetValue(pat, out cached))
                {
                    regex = cached;
                }
                else
                {
                    // Once the cache holds more than 500 patterns it is emptied and refilled on
                    // demand.
                    if (exactRxCache.Count > 500)
                    {
                        exactRxCache.Clear();
                    }
                    // The regex is built before GetOrAdd runs, so a concurrent caller's instance
                    // may be discarded; the cached one is returned.
                    regex = exactRxCache.GetOrAdd(pat, new Regex("^" + Regex.Escape(pat).Replace("\\*", ".*") + "$", RegexOptions.Compiled | RegexOptions.IgnoreCase));
                }
                return regex.IsMatch(text);
            }
            // Without '*' no regex is involved: a plain case-insensitive equality.
            return text.Equals(pat, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Unanchored variant: "A*B" matches "xxAyyBzz", and without '*' it is a case-insensitive
        /// Contains.
        /// </summary>
        internal static bool matchSubstring(string text, string pat)
        {
            if (pat.Contains('*'))
            {
                Regex cached = null;
                Regex regex;
                if (substringRxCache.TryGetValue(pat, out cached))
                {
                    regex = cached;
                }
                else
                {
                    if (substringRxCache.Count > 500)
                    {
                        substringRxCache.Clear();
                    }
                    regex = substringRxCache.GetOrAdd(pat, new Regex(Regex.Escape(pat).Replace("\\*", ".*"), RegexOptions.Compiled | RegexOptions.IgnoreCase));
                }
                return regex.IsMatch(text);
            }
            return text.Contains(pat, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the side and the text after its marker, dropping whatever precedes it:
        /// "F1_LH_CLAMP" gives ("LH", "CLAMP"). LH_ is preferred whenever present, even if RH_
        /// comes first.
        /// </summary>
        internal static FSharpOption<Tuple<string, string>> SplitSideDevicePrefix(string device)
        {
            int lhPos = device.IndexOf("LH_", StringComparison.OrdinalIgnoreCase);
            int rhPos = device.IndexOf("RH_", StringComparison.OrdinalIgnoreCase);
            if (lhPos >= 0)
            {
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("LH", SliceFrom(device, lhPos + 3)));
            }
            if (rhPos >= 0)
            {
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("RH", SliceFrom(device, rhPos + 3)));
            }
            return null;
        }

        /// <summary>
        /// Removes every token literally, ignoring case, then applies rxMultiUnderscore and trims
        /// underscores from the edges: token "DISP" turns "DISP_CYL" into "_CYL" and then "CYL".
        /// Null or empty values, and an empty token list, are returned unchanged.
        /// </summary>
        private static string RemoveDisplayTokens(string value, string[] displayTokens, int displayTokensLen)
        {
            if (string.IsNullOrEmpty(value) || displayTokensLen == 0)
            {
                return value;
            }
            string result = value;
            foreach (string token in displayTokens)
            {
                Regex cached = null;
                Regex regex;
                if (displayRxCache.TryGetValue(token, out cached))
                {
                    regex = cached;
                }
                else
                {
                    if (displayRxCache.Count > 500)
                    {
                        displayRxCache.Clear();
                    }
                    regex = displayRxCache.GetOrAdd(token, new Regex(Regex.Escape(token), RegexOptions.Compiled | RegexOptions.IgnoreCase));
                }
                // Tokens apply in array order, each to the result of the previous one, so removing
                // one token can join pieces that form another.
                result = regex.Replace(result, "");
            }
            result = rxMultiUnderscore.Replace(result, "_");
            // Trim removes every leading and trailing underscore, not just one.
            return result.Trim('_');
        }

        /// <summary>
        /// Only device, out name and in name are cleaned; system and api keep any display tokens.
        /// </summary>
        internal static CsvRow StripDisplayTokens(string[] displayTokens, int displayTokensLen, CsvRow r, Unit unitVar)
        {
            string device = RemoveDisplayTokens(r.rowDevice, displayTokens, displayTokensLen);
            string outName = RemoveDisplayTokens(r.rowOutName, displayTokens, displayTokensLen);
            string inName = RemoveDisplayTokens(r.rowInName, displayTokens, displayTokensLen);
            return new CsvRow(r.rowFlow, r.rowWork, device, r.rowSystem, r.rowApi, inName, r.rowInAddress, outName, r.rowOutAddress);
        }

        /// <summary>
        /// Splits at k and drops the character there: ("A_B", 1) gives ("A", "B").
        /// </summary>
        internal static Tuple<string, string> SplitSymbolAroundIndex(string sym, int k, Unit unitVar)
        {
            return new Tuple<string, string>(SliceTo(sym, k - 1), SliceFrom(sym, k + 1));
        }

        /// <summary>
        /// Rebuilds a row from its output tag's symbol. It strips a trailing "_address", takes flow
        /// and work from the leading segments and the api from a known keyword suffix or the last
        /// segment, and replaces work with the POU name for the out address when there is one. Rows
        /// whose out address or symbol cannot be found are returned as they are.
        /// </summary>
        internal static IEnumerable<CsvRow> ExpandPouRows(FSharpMap<string, string> pouByAddr, string[] apiKw, Dictionary<string, NormalizedTag> addrIdx, string[] flowPrefixes, CsvRow r, Unit unitVar)
        {
            NormalizedTag outTag = null;
            // Rows that cannot be expanded yield themselves as a one-element sequence, so callers
            // collect every result the same way.
            if (string.IsNullOrEmpty(r.rowOutAddress) || !addrIdx.TryGetValue(r.rowOutAddress, out outTag) || string.IsNullOrEmpty(outTag.originalSymbol))
            {
                return SeqModule.Singleton<CsvRow>(r);
            }
            string sym = outTag.originalSymbol;
            string addrSuffix = "_" + outTag.address;
            // "F1_W2_CYL_ADV_Y10" with address "Y10" gives stem "F1_W2_CYL_ADV"; a symbol that
            // does not end in the suffix is used whole.
            string stem = (!string.Equals(outTag.address, "") && sym.EndsWith(addrSuffix, StringComparison.OrdinalIgnoreCase)) ? SliceTo(sym, sym.Length - addrSuffix.Length - 1) : sym;
            string flow = "";
            foreach (string prefix in flowPrefixes)
            {
                // The first listed flow prefix that is followed by '_' wins; later prefixes are
                // skipped once flow is set.
                if (string.Equals(flow, "") && stem.Length > prefix.Length && stem.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && stem[prefix.Length] == '_')
                {
                    flow = prefix;
                }
            }
            if (string.Equals(flow, ""))
            {
                // Without a known prefix, flow is the text before the first underscore, or the
                // whole stem when there is none or the stem starts with '_'.
                int underscore = stem.IndexOf('_');
                flow = underscore > 0 ? SliceTo(stem, underscore - 1) : stem;
            }
            // For stem "F1_W2_CYL_ADV", rest is "W2_CYL_ADV" and work is "W2". An empty rest, or
            // one starting with '_', gives "Main".
            string rest = stem.Length > flow.Length + 1 ? SliceFrom(stem, flow.Length + 1) : "";
            string work;
            if (string.Equals(rest, ""))
            {
                work = "Main";
            }
            else
            {
                int underscore = rest.IndexOf('_');
                if (underscore > 0)
                {
                    work = SliceTo(rest, underscore - 1);
                }
                else if (underscore < 0)
                {
                    work = rest;
                }
                else
                {
                    work = "Main";
                }
            }
            string api = "";
            foreach (string keyword in apiKw)
            {
                // The keyword must be preceded by '_' and leave at least one character before that
                // underscore; the text taken keeps the stem's casing. With "ADV" listed, the stem
                // above gives api "ADV".
                if (string.Equals(api, "") && stem.Length > keyword.Length + 1 && stem.EndsWith(keyword, StringComparison.OrdinalIgnoreCase) && stem[stem.Length - keyword.Length - 1] == '_')
                {
                    api = SliceFrom(stem, stem.Length - keyword.Length);
                }
            }
            Tuple<string, string> split;
            if (!string.Equals(api, ""))
            {
                // Removes the api and its underscore: 13 - 3 - 2 = 8 keeps indices 0 to 8, so the
                // device is "F1_W2_CYL", flow and work included.
                split = new Tuple<string, string>(SliceTo(stem, stem.Length - api.Length - 2), api);
            }
            else
            {
                // Without a keyword the split is at the last underscore; a stem with no inner
                // underscore serves as both device and api.
                int last = stem.LastIndexOf('_');
                if (last > 0 && last < stem.Length - 1)
                {
                    split = SplitSymbolAroundIndex(stem, last, null);
                }
                else
                {
                    split = new Tuple<string, string>(stem, stem);
                }
            }
            string device = split.Item1;
            string apiName = split.Item2;
            string inName;
            if (string.IsNullOrEmpty(r.rowInAddress))
            {
                inName = "";
            }
            else
            {
                // With an in address, the in tag's symbol is preferred, else the row's current in
                // name is kept; no in address means no in name.
                NormalizedTag inTag = null;
                if (addrIdx.TryGetValue(r.rowInAddress, out inTag) && !string.IsNullOrEmpty(inTag.originalSymbol))
                {
                    inName = inTag.originalSymbol;
                }
                else
                {
                    inName = r.rowInName;
                }
            }
            // The POU lookup uses the row's out address as an exact key; an empty POU name keeps
            // the parsed work.
            FSharpOption<string> pou = MapModule.TryFind<string, string>(r.rowOutAddress, pouByAddr);
            string workName = (pou != null && !string.Equals(pou.Value, "")) ? pou.Value : work;
            // The system repeats the device, and the out name becomes the stem.
            return SeqModule.Singleton<CsvRow>(new CsvRow(flow, workName, device, device, apiName, inName, r.rowInAddress, stem, r.rowOutAddress));
        }

        internal static Tuple<string, string> SplitInSymbolAroundIndex(string inSym, int k, Unit unitVar)
        {
            return new Tuple<string, string>(SliceTo(inSym, k - 1), SliceFrom(inSym, k + 1));
        }

        /// <summary>
        /// Appends input-only rows for part sensors. It takes input tags that have an address and a
        /// symbol, are not yet used as any row's in address, and whose symbol contains a
        /// part-sensor keyword. Device and api come from the symbol as in ExpandPouRows, and tags
        /// with api "DO" or a device already used by an output row are skipped. Returns the
        /// original array when nothing is added.
        /// </summary>
        internal static CsvRow[] AppendUnmatchedTagRows(NormalizedTag[] tags, string[] apiKw, string[] flowPrefixes, CsvRow[] expandedArr, FSharpList<string> psKw, Unit unitVar)
        {
            // Compared ordinally, so addresses that differ only in case count as distinct.
            HashSet<string> usedInAddrs = new HashSet<string>(expandedArr.Length, StringComparer.Ordinal);
            foreach (CsvRow row in expandedArr)
            {
                if (!string.Equals(row.rowInAddress, ""))
                {
                    usedInAddrs.Add(row.rowInAddress);
                }
            }
            // Devices are compared ignoring case, so "cyl1" and "CYL1" count as the same device.
            HashSet<string> usedDevices = new HashSet<string>(expandedArr.Length, StringComparer.OrdinalIgnoreCase);
            foreach (CsvRow row in expandedArr)
            {
                if (!string.Equals(row.rowOutAddress, ""))
                {
                    usedDevices.Add(row.rowDevice);
                }
            }
            // Keywords are sorted ordinally; for the containment test only membership matters.
            string[] partSensorKeywords = ListModule.ToArray<string>(ListModule.SortWith<string>(OrdinalStringComparer.OrdinalInstance, psKw));
            List<CsvRow> added = new List<CsvRow>(16);
            foreach (NormalizedTag tag in tags)
            {
                // Only tags of In kind qualify; IsInputLike's vendor rule is not applied here.
                if (!(tag.ioKind.Equals(IoKind.In, LanguagePrimitives.GenericEqualityComparer) && !string.IsNullOrEmpty(tag.address) && !string.IsNullOrEmpty(tag.originalSymbol) && !usedInAddrs.Contains(tag.address)))
                {
                    continue;
                }
                string sym = tag.originalSymbol;
                bool isPartSensor = false;
                foreach (string keyword in partSensorKeywords)
                {
                    if (!isPartSensor && sym.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        isPartSensor = true;
                    }
                }
                if (!isPartSensor)
                {
                    continue;
                }
                string api = "";
                foreach (string keyword in apiKw)
                {
                    if (string.Equals(api, "") && sym.Length > keyword.Length + 1 && sym.EndsWith(keyword, StringComparison.OrdinalIgnoreCase) && sym[sym.Length - keyword.Length - 1] == '_')
                    {
                        api = SliceFrom(sym, sym.Length - keyword.Length);
                    }
                }
                Tuple<string, string> split;
                if (!string.Equals(api, ""))
                {
                    split = new Tuple<string, string>(SliceTo(sym, sym.Length - api.Length - 2), api);
                }
                else
                {
                    int last = sym.LastIndexOf('_');
                    if (last > 0 && last < sym.Length - 1)
                    {
                        split = SplitInSymbolAroundIndex(sym, last, null);
                    }
                    else
                    {
                        split = new Tuple<string, string>(sym, sym);
                    }
                }
                string device = split.Item1;
                string apiName = split.Item2;
                // A symbol that yields the api "DO" is skipped, as is a device that some output
                // row already represents.
                if (string.Equals(apiName, "DO") || usedDevices.Contains(device))
                {
                    continue;
                }
                string flow = "";
                foreach (string prefix in flowPrefixes)
                {
                    if (string.Equals(flow, "") && sym.Length > prefix.Length && sym.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && sym[prefix.Length] == '_')
                    {
                        flow = prefix;
                    }
                }
                if (string.Equals(flow, ""))
                {
                    int underscore = sym.IndexOf('_');
                    flow = underscore > 0 ? SliceTo(sym, underscore - 1) : sym;
                }
                // Flow and work are parsed from the full symbol; unlike ExpandPouRows, no address
                // suffix is removed first.
                string rest = sym.Length > flow.Length + 1 ? SliceFrom(sym, flow.Length + 1) : "";
                string work;
                if (string.Equals(rest, ""))
                {
                    work = "Main";
                }
                else
                {
                    int underscore = rest.IndexOf('_');
                    if (underscore > 0)
                    {
                        work = SliceTo(rest, underscore - 1);
                    }
                    else if (underscore < 0)
                    {
                        work = rest;
                    }
                    else
                    {
                        work = "Main";
                    }
                }
                // The symbol becomes the in name, and the out fields stay empty.
                added.Add(new CsvRow(flow, work, device, device, apiName, sym, tag.address, "", ""));
            }
            // The original array is returned as the same instance when no row qualifies.
            if (added.Count == 0)
            {
                return expandedArr;
            }
            return ArrayModule.Append<CsvRow>(expandedArr, added.ToArray());
        }

        /// <summary>
        /// Pairs an output row by applying the suffix pairs to its out tag's symbol, not to the
        /// row's out name. Candidates are looked up by exact symbol only, because emptyAddrIdx
        /// holds nothing for findInTag to match by address. A %Q result keeps its name but loses
        /// the address.
        /// </summary>
        internal static CsvRow EnrichRowWithInTag(Tuple<string, string>[] pairs, Dictionary<string, NormalizedTag> symIdx, Dictionary<string, NormalizedTag> addrToTag, Dictionary<string, NormalizedTag> emptyAddrIdx, CsvRow r, Unit unitVar)
        {
            NormalizedTag outTag = null;
            if (!addrToTag.TryGetValue(r.rowOutAddress, out outTag) || string.IsNullOrEmpty(outTag.originalSymbol))
            {
                return r;
            }
            FSharpOption<Tuple<string, string>> found = findInTag(outTag.originalSymbol, symIdx, emptyAddrIdx, pairs);
            if (found == null)
            {
                return r;
            }
            string inName = found.Value.Item1;
            string inAddr = found.Value.Item2;
            string inAddress = (inAddr.Length > 1 && inAddr[0] == '%' && inAddr[1] == 'Q') ? "" : inAddr;
            return new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, inName, inAddress, r.rowOutName, r.rowOutAddress);
        }

        /// <summary>
        /// Public pass over finished rows: output rows without an in address get one from the
        /// suffix pairs. BUFFER, CLEAR, input-only and already-paired rows are kept as they are.
        /// Returns rows itself when there are no pairs or no tags.
        /// </summary>
        public static FSharpList<CsvRow> applyOutInPairsEnrichment(FSharpList<CsvRow> rows, NormalizedTag[] tags, IEnumerable<Tuple<string, string>> outInPairs)
        {
            Tuple<string, string>[] pairs = SeqModule.ToArray<Tuple<string, string>>(outInPairs);
            // The pairs are materialised once, so they can be scanned again for every row.
            if (ArrayModule.IsEmpty<Tuple<string, string>>(pairs) || ArrayModule.IsEmpty<NormalizedTag>(tags))
            {
                return rows;
            }
            int count = tags.Length;
            // Unlike EnrichSortedRows, symbols here match case-sensitively, since the dictionary
            // uses the default comparer.
            Dictionary<string, NormalizedTag> symIdx = new Dictionary<string, NormalizedTag>(count);
            foreach (NormalizedTag tag in tags)
            {
                if (!string.IsNullOrEmpty(tag.originalSymbol))
                {
                    symIdx.TryAdd(tag.originalSymbol, tag);
                }
            }
            Dictionary<string, NormalizedTag> addrToTag = new Dictionary<string, NormalizedTag>(count);
            foreach (NormalizedTag tag in tags)
            {
                if (!string.IsNullOrEmpty(tag.address))
                {
                    addrToTag.TryAdd(tag.address, tag);
                }
            }
            // Being empty, it limits findInTag to symbol matches in this pass.
            Dictionary<string, NormalizedTag> emptyAddrIdx = new Dictionary<string, NormalizedTag>(0);
            ListCollector<CsvRow> listCollector = default(ListCollector<CsvRow>);
            foreach (CsvRow row in rows)
            {
                CsvRow enriched;
                if (string.Equals(row.rowDevice, "BUFFER") || string.Equals(row.rowDevice, "CLEAR"))
                {
                    enriched = row;
                }
                else if (string.IsNullOrEmpty(row.rowOutAddress) || !string.IsNullOrEmpty(row.rowInAddress))
                {
                    enriched = row;
                }
                else
                {
                    enriched = EnrichRowWithInTag(pairs, symIdx, addrToTag, emptyAddrIdx, row, null);
                }
                listCollector.Add(enriched);
            }
            return listCollector.Close();
        }

        /// <summary>
        /// Tries the out/in suffix pairs in order: the first pair whose output suffix ends outName
        /// (ordinal, ignoring case) and whose swapped name is a known symbol, else a known address,
        /// gives that tag's (symbol, address). None when no pair finds a tag other than outName.
        /// </summary>
        internal static FSharpOption<Tuple<string, string>> findInTag(string outName, Dictionary<string, NormalizedTag> symIdx, Dictionary<string, NormalizedTag> addrIdx, IEnumerable<Tuple<string, string>> outInPairs)
        {
            foreach (Tuple<string, string> pair in outInPairs)
            {
                if (string.IsNullOrEmpty(pair.Item1) || !outName.EndsWith(pair.Item1, StringComparison.OrdinalIgnoreCase))
                    continue;
                // Only the matched suffix is swapped: out name "CYL_ADV_OUT" with the pair
                // ("_OUT", "_IN") gives "CYL_ADV_IN".
                string candidate = outName.Substring(0, outName.Length - pair.Item1.Length) + pair.Item2;
                // A pair that maps a suffix to the same text, ignoring case, would find the output
                // itself, so it is skipped.
                if (string.Equals(candidate, outName, StringComparison.OrdinalIgnoreCase))
                    continue;
                NormalizedTag tag;
                if (symIdx.TryGetValue(candidate, out tag) || addrIdx.TryGetValue(candidate, out tag))
                    return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(tag.originalSymbol, tag.address ?? ""));
            }
            return null;
        }

        /// <summary>
        /// Builds ordinal indexes with the indexer, so a later tag with the same symbol or address
        /// replaces an earlier one; then runs findInTag.
        /// </summary>
        public static FSharpOption<Tuple<string, string>> findInTagTest(string outName, NormalizedTag[] globalVars, Tuple<string, string>[] outInPairs)
        {
            int count = globalVars.Length;
            Dictionary<string, NormalizedTag> symIdx = new Dictionary<string, NormalizedTag>(count);
            Dictionary<string, NormalizedTag> addrIdx = new Dictionary<string, NormalizedTag>(count);
            foreach (NormalizedTag tag in globalVars)
            {
                symIdx[tag.originalSymbol] = tag;
                addrIdx[tag.address] = tag;
            }
            return findInTag(outName, symIdx, addrIdx, outInPairs);
        }

        /// <summary>
        /// Produces one row per call of every work of every station, in that order. The station
        /// name is the flow, sampleName the system and the call label the out name; the input
        /// fields stay empty.
        /// </summary>
        public static FSharpList<CsvRow> buildRowsFromActiveCalls(ActiveSystem active, Dictionary<string, string> dirByBit, string sampleName)
        {
            List<CsvRow> list = new List<CsvRow>(32);
            foreach (Station station in active.systemStations)
            {
                foreach (Work work in station.stationWorks)
                {
                    foreach (Call call in work.workCalls)
                    {
                        string bit = call.callBit.bitText;
                        string direction = "";
                        // A bit missing from dirByBit leaves direction null, because TryGetValue
                        // resets it, so that row gets an empty out address. Only a recorded
                        // "Output" or empty direction keeps the bit as the out address.
                        dirByBit.TryGetValue(bit, out direction);
                        string outAddress = (string.Equals(direction, "Output") || string.Equals(direction, "")) ? bit : "";
                        list.Add(new CsvRow(station.stationName, work.workName, call.callDevice, sampleName, call.callApi, "", "", call.callLabel, outAddress));
                    }
                }
            }
            return SeqModule.ToList<CsvRow>(list);
        }

        /// <summary>
        /// Formats with the invariant culture when the value is IFormattable, so 1234 becomes
        /// "1234" on any machine; null gives "".
        /// </summary>
        private static string FormatIndex<T>(T idx)
        {
            object boxed = idx;
            if (boxed is IFormattable formattable)
            {
                string formatted = formattable.ToString(null, CultureInfo.InvariantCulture);
                return formatted == null ? "" : formatted;
            }
            if (boxed == null)
            {
                return "";
            }
            string text = idx.ToString();
            return text == null ? "" : text;
        }

        /// <summary>
        /// Row with fixed text fields and the names "IN&lt;idx&gt;" and "OUT&lt;idx&gt;"; only the
        /// output address varies.
        /// </summary>
        internal static XgkModelBuilder.Row MakeXgkRow<T>(string addr, T idx)
        {
            return new XgkModelBuilder.Row("F", "W", "D", "S", "A", "IN" + FormatIndex(idx), "", "OUT" + FormatIndex(idx), addr);
        }

        /// <summary>
        /// Feeds emptyCount rows with blank output addresses, followed by one row at nonEmptyAddr,
        /// to xgkRowsToCsv, and returns how many rows came back.
        /// </summary>
        public static int xgkEmptyOutAddrTest(int emptyCount, string nonEmptyAddr)
        {
            ListCollector<XgkModelBuilder.Row> listCollector = default(ListCollector<XgkModelBuilder.Row>);
            for (int i = 1; i <= emptyCount; i++)
            {
                listCollector.Add(MakeXgkRow<int>("", i));
            }
            FSharpList<XgkModelBuilder.Row> rows = Operators.op_Append<XgkModelBuilder.Row>(listCollector.Close(), FSharpList<XgkModelBuilder.Row>.Cons(MakeXgkRow<int>(nonEmptyAddr, emptyCount + 1), FSharpList<XgkModelBuilder.Row>.Empty));
            return xgkRowsToCsv(rows, Array.Empty<NormalizedTag>()).Length;
        }

        /// <summary>
        /// Converts the rows with no tags and returns the in address of the first resulting row
        /// whose out address equals outAddr ordinally, or "" when none does.
        /// </summary>
        internal static string FindInAddressForOut(string outAddr, IEnumerable<XgkModelBuilder.Row> rows)
        {
            FSharpList<CsvRow> csvRows = xgkRowsToCsv(rows, Array.Empty<NormalizedTag>());
            // Running xgkRowsToCsv with no tags means no device or api is filled in from tags.
            FSharpOption<CsvRow> found = ListModule.TryFind<CsvRow>(new OutAddressMatcher(outAddr), csvRows);
            if (found == null)
            {
                return "";
            }
            return found.Value.rowInAddress;
        }

        /// <summary>
        /// "CYL_M100" with "M100" is true, ignoring case; an empty address is always false.
        /// </summary>
        public static bool isMelsecVirtualStemTest(string sym, string addr)
        {
            if (!string.Equals(addr, ""))
            {
                return sym.EndsWith("_" + addr, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        /// <summary>
        /// Same parse as TryParseAddrIndexSuffix: hex after ld, 0 to 15, with the prefix kept
        /// through the separator.
        /// </summary>
        internal static FSharpOption<Tuple<string, int>> SplitAddrBitSuffix(string u, int ld, Unit unitVar)
        {
            string suffix = SliceFrom(u, ld + 1);
            int value = 0;
            if (int.TryParse(suffix, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) && value <= 15)
            {
                return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(SliceTo(u, ld), value));
            }
            return null;
        }

        /// <summary>
        /// Upper-cases the address and splits at the last dot, which must not be the first
        /// character: "p10.f" gives ("P10.", 15), ".5" gives None, and "P10.10" is hex 16 and so
        /// None.
        /// </summary>
        public static FSharpOption<Tuple<string, int>> parseAddrBitSuffixTest(string addr)
        {
            string upper = string.IsNullOrEmpty(addr) ? "" : addr.ToUpperInvariant();
            // LastIndexOf picks the final dot, so "P.1.2" splits into ("P.1.", 2).
            int dot = upper.LastIndexOf('.');
            if (dot > 0)
            {
                return SplitAddrBitSuffix(upper, dot, null);
            }
            return null;
        }

        /// <summary>
        /// Immutable nine-field CSV row with structural equality over all fields. It orders by
        /// flow, work, device, system, api, in name, in address, out name and out address; builders
        /// create new rows instead of changing fields.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class CsvRow : IEquatable<CsvRow>, IStructuralEquatable, IComparable<CsvRow>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Flow group; EnrichSortedRows may move rows whose flow is "Common" to a detected
            /// flow.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowFlow;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowWork;

            /// <summary>
            /// The literal values "BUFFER" and "CLEAR" mark bracket rows, which the resolution and
            /// enrichment passes skip.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowDevice;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowSystem;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowApi;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowInName;

            /// <summary>
            /// A non-empty value means the row is already paired, so BuildResolvedRows and
            /// applyOutInPairsEnrichment leave it alone.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowInAddress;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowOutName;

            /// <summary>
            /// An empty value marks an input-only row, which the resolution passes also skip.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string rowOutAddress;

            /// <summary>
            /// Arguments are stored exactly as given; null fields are allowed and compare and hash
            /// as null.
            /// </summary>
            public CsvRow(string flow, string work, string device, string system, string api, string inName, string inAddress, string outName, string outAddress)
            {
                rowFlow = flow;
                rowWork = work;
                rowDevice = device;
                rowSystem = system;
                rowApi = api;
                rowInName = inName;
                rowInAddress = inAddress;
                rowOutName = outName;
                rowOutAddress = outAddress;
            }

            public string Flow
            {
                get { return rowFlow; }
            }

            public string Work
            {
                get { return rowWork; }
            }

            public string Device
            {
                get { return rowDevice; }
            }

            public string System
            {
                get { return rowSystem; }
            }

            public string Api
            {
                get { return rowApi; }
            }

            public string InName
            {
                get { return rowInName; }
            }

            public string InAddress
            {
                get { return rowInAddress; }
            }

            public string OutName
            {
                get { return rowOutName; }
            }

            public string OutAddress
            {
                get { return rowOutAddress; }
            }

            public override string ToString()
            {
                // %+A prints every field together with its name.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CsvRow, string>>(new PrintfFormat<FSharpFunc<CsvRow, string>, Unit, string, string, CsvRow>("%+A")).Invoke(this);
            }

            public int CompareTo(CsvRow obj)
            {
                // Delegates to CompareRowsByFlow, which orders by all nine fields.
                return CompareRowsByFlow(this, obj, null);
            }

            /// <summary>
            /// Throws InvalidCastException for an argument that is not a CsvRow; null casts to null
            /// and compares as greater.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((CsvRow)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                CsvRow typed = (CsvRow)obj;
                // The comparer argument is not consulted, so the comparison is always ordinal.
                return CompareRowsBoxed(this, obj, typed, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                return HashRowFields(this, null);
            }

            public sealed override int GetHashCode()
            {
                // The comparer argument has no effect on HashRowFields.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(CsvRow obj, IEqualityComparer comp)
            {
                // A null other row is unequal; otherwise all nine fields are compared ordinally.
                if (obj != null)
                {
                    return RowFieldsEqual(this, obj, null);
                }
                return false;
            }

            /// <summary>
            /// Objects that are null or not CsvRows are unequal.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                CsvRow other = obj as CsvRow;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            public bool Equals(CsvRow obj)
            {
                return RowsEqualChecked(this, obj, null);
            }

            public sealed override bool Equals(object obj)
            {
                CsvRow other = obj as CsvRow;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// F# comparison function over five keys: flow, work, device, api and out address, each
        /// ordinal. Rows that differ only in system or input fields compare as 0.
        /// </summary>
        [Serializable]
        internal sealed class CsvRowOrdinalComparer : OptimizedClosures.FSharpFunc<CsvRow, CsvRow, int>
        {
            [DebuggerNonUserCode]
            internal CsvRowOrdinalComparer()
            {
            }

            public override int Invoke(CsvRow a, CsvRow b)
            {
                int num = string.CompareOrdinal(a.rowFlow, b.rowFlow);
                if (num != 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(a.rowWork, b.rowWork);
                if (num2 != 0)
                {
                    return num2;
                }
                int num3 = string.CompareOrdinal(a.rowDevice, b.rowDevice);
                if (num3 != 0)
                {
                    return num3;
                }
                int num4 = string.CompareOrdinal(a.rowApi, b.rowApi);
                if (num4 != 0)
                {
                    return num4;
                }
                return string.CompareOrdinal(a.rowOutAddress, b.rowOutAddress);
            }

            internal static readonly CsvRowOrdinalComparer OrdinalPathInstance = new CsvRowOrdinalComparer();
        }

        /// <summary>
        /// Same five-key order as CsvRowOrdinalComparer; BuildXgkCsvRows sorts with its
        /// SortPathInstance.
        /// </summary>
        [Serializable]
        internal sealed class CsvRowSortComparer : OptimizedClosures.FSharpFunc<CsvRow, CsvRow, int>
        {
            [DebuggerNonUserCode]
            internal CsvRowSortComparer()
            {
            }

            public override int Invoke(CsvRow a, CsvRow b)
            {
                int num = string.CompareOrdinal(a.rowFlow, b.rowFlow);
                if (num != 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(a.rowWork, b.rowWork);
                if (num2 != 0)
                {
                    return num2;
                }
                int num3 = string.CompareOrdinal(a.rowDevice, b.rowDevice);
                if (num3 != 0)
                {
                    return num3;
                }
                int num4 = string.CompareOrdinal(a.rowApi, b.rowApi);
                if (num4 != 0)
                {
                    return num4;
                }
                return string.CompareOrdinal(a.rowOutAddress, b.rowOutAddress);
            }

            internal static readonly CsvRowSortComparer SortPathInstance = new CsvRowSortComparer();
        }

        /// <summary>
        /// Closure used by the logic veto: true when the key is in canonTagIdx and that tag is
        /// input-like for the vendor; unknown keys are false.
        /// </summary>
        [Serializable]
        internal sealed class InputTagPredicate : FSharpFunc<string, bool>
        {
            public Dictionary<string, NormalizedTag> canonTagIdx;

            public string cfgVendor;

            [DebuggerNonUserCode]
            internal InputTagPredicate(Dictionary<string, NormalizedTag> canonTagIdx, string cfgVendor)
            {
                this.canonTagIdx = canonTagIdx;
                this.cfgVendor = cfgVendor;
            }

            public override bool Invoke(string k)
            {
                NormalizedTag normalizedTag = null;
                if (canonTagIdx.TryGetValue(k, out normalizedTag))
                {
                    return IsInputLike(normalizedTag, cfgVendor);
                }
                return false;
            }
        }

        /// <summary>
        /// Chooser for BuildRotaryTurnRowFromInTags. It yields the tag's address when the api is a
        /// turn sensor, the alias lacks the cylinder token, and the alias and suffix (the device
        /// stem) contain one another, ignoring case.
        /// </summary>
        [Serializable]
        internal sealed class RotarySensorTagSelector : FSharpFunc<NormalizedTag, FSharpOption<string>>
        {
            public string rotaryCylToken;

            public HashSet<string> rotaryTurnSensors;

            public string suffix;

            [DebuggerNonUserCode]
            internal RotarySensorTagSelector(string rotaryCylToken, HashSet<string> rotaryTurnSensors, string suffix)
            {
                this.rotaryCylToken = rotaryCylToken;
                this.rotaryTurnSensors = rotaryTurnSensors;
                this.suffix = suffix;
            }

            public override FSharpOption<string> Invoke(NormalizedTag t)
            {
                string alias = t.deviceAlias;
                // Tags whose api is not a turn sensor, or whose alias holds the cylinder token,
                // yield None.
                if (rotaryTurnSensors.Contains(t.apiName) && !alias.Contains(rotaryCylToken, StringComparison.OrdinalIgnoreCase))
                {
                    bool matches = alias.IndexOf(suffix, StringComparison.OrdinalIgnoreCase) >= 0 || suffix.IndexOf(alias, StringComparison.OrdinalIgnoreCase) >= 0;
                    if (matches)
                    {
                        return FSharpOption<string>.Some(t.address);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Orders strings longest first: "ABC" comes before "AB", and equal lengths compare as 0.
        /// </summary>
        [Serializable]
        internal sealed class LengthDescendingComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            [DebuggerNonUserCode]
            internal LengthDescendingComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                // Comparing b to a reverses the natural length order.
                int length = b.Length;
                return length.CompareTo(a.Length);
            }

            internal static readonly LengthDescendingComparer LengthInstance = new LengthDescendingComparer();
        }

        /// <summary>
        /// Same longest-first order as LengthDescendingComparer.
        /// </summary>
        [Serializable]
        internal sealed class LengthDescendingOrderComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            [DebuggerNonUserCode]
            internal LengthDescendingOrderComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                int length = b.Length;
                return length.CompareTo(a.Length);
            }

            internal static readonly LengthDescendingOrderComparer LengthOrderInstance = new LengthDescendingOrderComparer();
        }

        /// <summary>
        /// Compares the captured key with an element's key part by part, ordinally, and returns the
        /// captured key's order relative to that element; the row half of the tuple is ignored.
        /// </summary>
        [Serializable]
        internal sealed class XgkRowKeyComparer : FSharpFunc<Tuple<ValueTuple<string, string, string>, XgkModelBuilder.Row>, int>
        {
            public ValueTuple<string, string, string> sortKey;

            [DebuggerNonUserCode]
            internal XgkRowKeyComparer(ValueTuple<string, string, string> sortKey)
            {
                this.sortKey = sortKey;
            }

            public override int Invoke(Tuple<ValueTuple<string, string, string>, XgkModelBuilder.Row> tupledArg)
            {
                ValueTuple<string, string, string> other = tupledArg.Item1;
                int c = string.CompareOrdinal(sortKey.Item1, other.Item1);
                if (c != 0)
                {
                    return c;
                }
                c = string.CompareOrdinal(sortKey.Item2, other.Item2);
                if (c != 0)
                {
                    return c;
                }
                return string.CompareOrdinal(sortKey.Item3, other.Item3);
            }
        }

        /// <summary>
        /// Curried form: captures the first tuple's key and returns a comparer for the second.
        /// </summary>
        [Serializable]
        internal sealed class XgkRowKeyComparerFactory : FSharpFunc<Tuple<ValueTuple<string, string, string>, XgkModelBuilder.Row>, FSharpFunc<Tuple<ValueTuple<string, string, string>, XgkModelBuilder.Row>, int>>
        {
            [DebuggerNonUserCode]
            internal XgkRowKeyComparerFactory()
            {
            }

            public override FSharpFunc<Tuple<ValueTuple<string, string, string>, XgkModelBuilder.Row>, int> Invoke(Tuple<ValueTuple<string, string, string>, XgkModelBuilder.Row> tupledArg)
            {
                // Only Item1 of the first tuple is kept.
                return new XgkRowKeyComparer(tupledArg.Item1);
            }

            internal static readonly XgkRowKeyComparerFactory KeyFactoryInstance = new XgkRowKeyComparerFactory();
        }

        /// <summary>
        /// Matches keys laid out as (side, device, api). The side must be exactly equal, the key's
        /// device must equal the api field ignoring case, and the key's api and suffixLower must
        /// each be an ordinal prefix of the other, so an empty key api always passes.
        /// </summary>
        [Serializable]
        internal sealed class XgkRowSideApiMatcher : FSharpFunc<Tuple<ValueTuple<string, string, string>, XgkModelBuilder.Row>, bool>
        {
            public string api;

            public string side;

            public string suffixLower;

            [DebuggerNonUserCode]
            internal XgkRowSideApiMatcher(string api, string side, string suffixLower)
            {
                this.api = api;
                this.side = side;
                this.suffixLower = suffixLower;
            }

            public override bool Invoke(Tuple<ValueTuple<string, string, string>, XgkModelBuilder.Row> tupledArg)
            {
                ValueTuple<string, string, string> key = tupledArg.Item1;
                string keySide = key.Item1;
                string keyApi = key.Item3;
                string keyDevice = key.Item2;
                if (string.Equals(keySide, side) && keyDevice.Equals(api, StringComparison.OrdinalIgnoreCase))
                {
                    if (suffixLower.StartsWith(keyApi, StringComparison.Ordinal))
                    {
                        return true;
                    }
                    return keyApi.StartsWith(suffixLower, StringComparison.Ordinal);
                }
                return false;
            }
        }

        /// <summary>
        /// Same longest-first order as LengthDescendingComparer.
        /// </summary>
        [Serializable]
        internal sealed class LengthDescendingStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            [DebuggerNonUserCode]
            internal LengthDescendingStringComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                int length = b.Length;
                return length.CompareTo(a.Length);
            }

            internal static readonly LengthDescendingStringComparer LengthStringInstance = new LengthDescendingStringComparer();
        }

        /// <summary>
        /// Sorts by ascending priority, then ordinally by address: (1, _, "X2") comes before (2, _,
        /// "X1"), and (1, _, "X1") before (1, _, "X2"). The middle string plays no part.
        /// </summary>
        internal static class PriorityTagComparer
        {
            internal static int Invoke(ValueTuple<int, string, NormalizedTag> x, ValueTuple<int, string, NormalizedTag> y)
            {
                NormalizedTag tagX = x.Item3;
                int priorityX = x.Item1;
                NormalizedTag tagY = y.Item3;
                int priorityY = y.Item1;
                if (priorityX != priorityY)
                {
                    // The priorities differ here, so the result is exactly -1 or 1.
                    return (priorityX > priorityY ? 1 : 0) - (priorityX < priorityY ? 1 : 0);
                }
                return string.CompareOrdinal(tagX.address, tagY.address);
            }
        }

        /// <summary>
        /// Ordinal string order; AppendUnmatchedTagRows sorts the part-sensor keywords with it.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            [DebuggerNonUserCode]
            internal OrdinalStringComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                return string.CompareOrdinal(a, b);
            }

            internal static readonly OrdinalStringComparer OrdinalInstance = new OrdinalStringComparer();
        }

        /// <summary>
        /// Captures the text so that matchExact can be applied across a sequence of patterns.
        /// </summary>
        [Serializable]
        internal sealed class ExactPatternMatcher : FSharpFunc<string, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string text;

            [DebuggerNonUserCode]
            internal ExactPatternMatcher(string text)
            {
                this.text = text;
            }

            public override bool Invoke(string pat)
            {
                return matchExact(text, pat);
            }
        }

        /// <summary>
        /// True when the row's flow matches any inclusion pattern under matchExact. It stops at the
        /// first hit, returns false for an empty list, and throws ArgumentNullException for a null
        /// array.
        /// </summary>
        [Serializable]
        internal sealed class FlowInclusionMatcher : FSharpFunc<CsvRow, bool>
        {
            public string[] inclusionsAll;

            [DebuggerNonUserCode]
            internal FlowInclusionMatcher(string[] inclusionsAll)
            {
                this.inclusionsAll = inclusionsAll;
            }

            public override bool Invoke(CsvRow r)
            {
                FSharpFunc<string, bool> matcher = new ExactPatternMatcher(r.rowFlow);
                // The null check runs after the matcher is built, and only when a row is tested.
                if (inclusionsAll == null)
                {
                    throw new ArgumentNullException("array");
                }
                bool matched = false;
                int i = 0;
                while (!matched && i < inclusionsAll.Length)
                {
                    matched = matcher.Invoke(inclusionsAll[i]);
                    i++;
                }
                return matched;
            }
        }

        /// <summary>
        /// Seven-key order: flow, work, device, api and out address, then system and in address as
        /// tie-breakers; in and out names are not compared.
        /// </summary>
        [Serializable]
        internal sealed class CsvRowFullComparer : OptimizedClosures.FSharpFunc<CsvRow, CsvRow, int>
        {
            [DebuggerNonUserCode]
            internal CsvRowFullComparer()
            {
            }

            public override int Invoke(CsvRow a, CsvRow b)
            {
                int num = string.CompareOrdinal(a.rowFlow, b.rowFlow);
                if (num != 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(a.rowWork, b.rowWork);
                if (num2 != 0)
                {
                    return num2;
                }
                int num3 = string.CompareOrdinal(a.rowDevice, b.rowDevice);
                if (num3 != 0)
                {
                    return num3;
                }
                int num4 = string.CompareOrdinal(a.rowApi, b.rowApi);
                if (num4 != 0)
                {
                    return num4;
                }
                int num5 = string.CompareOrdinal(a.rowOutAddress, b.rowOutAddress);
                if (num5 != 0)
                {
                    return num5;
                }
                int num6 = string.CompareOrdinal(a.rowSystem, b.rowSystem);
                if (num6 != 0)
                {
                    return num6;
                }
                return string.CompareOrdinal(a.rowInAddress, b.rowInAddress);
            }

            internal static readonly CsvRowFullComparer FullInstance = new CsvRowFullComparer();
        }

        /// <summary>
        /// Ordinal, case-sensitive test of a row's out address; FindInAddressForOut uses it to pick
        /// the first matching row.
        /// </summary>
        [Serializable]
        internal sealed class OutAddressMatcher : FSharpFunc<CsvRow, bool>
        {
            public string outAddr;

            [DebuggerNonUserCode]
            internal OutAddressMatcher(string outAddr)
            {
                this.outAddr = outAddr;
            }

            public override bool Invoke(CsvRow r)
            {
                return string.Equals(r.rowOutAddress, outAddr);
            }
        }
    }
}
