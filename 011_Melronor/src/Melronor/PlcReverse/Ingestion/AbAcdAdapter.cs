/*
 * Finds gzip member headers inside a raw byte array, decompresses each candidate and hands every
 * decompressed block to a callback. UTF-16 text blocks containing LogixQuickInfo yield the project
 * name and processor type, and those containing LogixTagInfo yield tags. Other blocks are searched
 * for UTF-16 names stored with a four-byte hash and for rungs. The callback objects hold ref cells
 * and lists owned by their creator, so results build up across blocks. parseFile checks that the
 * file exists and is within the size limit before calling parseFileCore.
 */
using System;
using System.Collections.Generic;
using System.Collections.Frozen;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ingestion;

namespace Melronor.PlcReverse.Ingestion
{
    /// <summary>Allen-Bradley ACD 파일 어댑터</summary>
    public static partial class AbAcdAdapter
    {
        /// <summary>
        /// Compared against the file length before anything is read; a file exactly at the limit is
        /// accepted.
        /// </summary>
        public const int MaxAcdBytes = 500 * 1024 * 1024; // 500 MB

        /// <summary>
        /// The byte-order mark U+FEFF plus whitespace, stripped before testing whether decoded text
        /// starts with '&lt;'.
        /// </summary>
        internal static readonly char[] s_xmlBomChars = ['\uFEFF', ' ', '\t', '\r', '\n'];

        /// <summary>
        /// Header test: 0x1F 0x8B, compression method 8, and a flag byte whose reserved top three
        /// bits are zero. Arrays shorter than four bytes yield an empty result.
        /// </summary>
        internal static int[] findGzipOffsets(byte[] data)
        {
            int len = data.Length;
            // After a match the index moves on by at least three bytes, so at most about len/3 + 1
            // offsets can be recorded.
            int[] tmp = new int[len / 3 + 1];
            int cnt = 0;
            int i = 0;
            while (i < len - 3)
            {
                if (data[i] == 0x1F && data[i + 1] == 0x8B && data[i + 2] == 0x08 && (data[i + 3] & 0xE0) == 0)
                {
                    tmp[cnt] = i;
                    cnt++;
                    // A new header cannot begin at offset i+1 or i+2, because those bytes are 0x8B
                    // and 0x08 rather than 0x1F.
                    i += 3;
                }
                else
                {
                    i++;
                }
            }
            int[] result = new int[cnt];
            for (int idx = 0; idx < cnt; idx++) result[idx] = tmp[idx];
            return result;
        }

        /// <summary>
        /// Returns how many candidates decompressed successfully. shouldStop is checked before
        /// every byte position, so a stop request takes effect right after the block that triggered
        /// it.
        /// </summary>
        internal static int scanBlocksEarlyExit(
            byte[] data,
            List<string> warnings,
            FSharpFunc<byte[], Unit> onBlock,
            FSharpFunc<Unit, bool> shouldStop)
        {
            int n = 0;
            int i = 0;
            while (i < data.Length - 3 && !shouldStop.Invoke(null))
            {
                if (data[i] == 0x1F && data[i + 1] == 0x8B && data[i + 2] == 0x08 && (data[i + 3] & 0xE0) == 0)
                {
                    var blockOpt = tryDecompressGzip(data, i, warnings);
                    // A null result means the header bytes did not start a valid stream, so the
                    // scan moves on by one byte.
                    if (blockOpt is null) { i++; continue; }
                    onBlock.Invoke(blockOpt.Value);
                    n++;
                    // Only the header is skipped, not the compressed body, so header-like bytes
                    // inside that body are tried as well.
                    i += 3;
                }
                else i++;
            }
            return n;
        }

        /// <summary>
        /// Group 1 captures the attribute text, which cannot contain '/' or '&gt;'. Group 2
        /// captures the lazily matched body of a non-self-closing Tag element.
        /// </summary>
        internal static readonly Regex rxTag = new(@"<Tag\b([^/>]*?)(?:/>|>(.*?)</Tag>)",
            RegexOptions.Singleline | RegexOptions.Compiled);
        internal static readonly Regex rxAttr = new(@"(\w+)\s*=\s*""([^""]*)""",
            RegexOptions.Compiled);
        /// <summary>
        /// Group 1 holds CDATA content and group 2 holds plain text; only one of them matches.
        /// </summary>
        internal static readonly Regex rxDesc = new(
            @"<Description>\s*(?:<!\[CDATA\[(.*?)\]\]>|([^<]*))\s*</Description>",
            RegexOptions.Singleline | RegexOptions.Compiled);

        /// <summary>
        /// Returns the text between the first ordinal occurrence of name=" and the next quote. For
        /// example, Name on &lt;Tag Name="Motor1"&gt; gives Motor1. A missing attribute or an
        /// unterminated value gives "".
        /// </summary>
        internal static string extractAttr(string attrName, string text)
        {
            string q = attrName + "=\"";
            int start = text.IndexOf(q, StringComparison.Ordinal);
            if (start < 0) return "";
            int valueStart = start + q.Length;
            int valueEnd = text.IndexOf('"', valueStart);
            if (valueEnd < 0) return "";
            return text[valueStart..valueEnd]; // substring(s, e-s+1) 등가
        }

        /// <summary>
        /// Must start with a letter or underscore, followed by letters, digits, '_', ':', '.', '['
        /// or ']'.
        /// </summary>
        internal static readonly Regex rxValidName = new(@"^[A-Za-z_][A-Za-z0-9_:.\[\]]*$",
            RegexOptions.Compiled);

        /// <summary>
        /// Looks for UTF-16LE ASCII strings, where each character byte is followed by 0x00. A
        /// string that passes is keyed by the four bytes found 8 to 5 bytes before it. TryAdd keeps
        /// the first name seen for a hash.
        /// </summary>
        internal static void extractHashTable(byte[] data,
            Dictionary<string, string> acc)
        {
            int i = 0;
            int dataLen = data.Length;
            // A name can never start within the last 12 bytes.
            while (i < dataLen - 12)
            {
                if (data[i + 1] == 0x00 && data[i] >= 0x21 && data[i] <= 0x7E)
                {
                    int start = i;
                    var sb = new StringBuilder(64);
                    bool isValid = true;
                    // Collection stops at the first non-ASCII pair or NUL character, or once 65
                    // characters are gathered; a 65-character result then fails the length check.
                    while (start < dataLen - 1
                        && sb.Length <= 64
                        && isValid)
                    {
                        byte b0 = data[start], b1 = data[start + 1];
                        if (b1 != 0x00) { isValid = false; continue; }
                        if (b0 == 0x00) { isValid = false; continue; }
                        // Any printable ASCII, including spaces, is collected here; rxValidName
                        // then rejects names containing characters outside its set.
                        if ((b0 >= 0x20 && b0 <= 0x7E) || b0 == (byte)'_' || b0 == (byte)':' ||
                            b0 == (byte)'.' || b0 == (byte)'[' || b0 == (byte)']')
                        {
                            sb.Append((char)b0);
                            start += 2;
                        }
                        else { isValid = false; }
                    }
                    string name = sb.ToString();
                    int len = name.Length;
                    // i >= 8 keeps the hash bytes inside the array.
                    if (len >= 3 && len <= 64 && rxValidName.IsMatch(name) && i >= 8)
                    {
                        byte p0 = data[i - 8], p1 = data[i - 7], p2 = data[i - 6], p3 = data[i - 5];
                        bool isZero = p0 == 0 && p1 == 0 && p2 == 0 && p3 == 0;
                        bool isMax = p0 == 0xFF && p1 == 0xFF && p2 == 0xFF && p3 == 0xFF;
                        if (!isZero && !isMax)
                        {
                            // Bytes are reversed and read as little-endian, so 78 56 34 12 becomes
                            // "12345678". All-zero and all-0xFF values are skipped.
                            string hash = $"{p3:x2}{p2:x2}{p1:x2}{p0:x2}";
                            acc.TryAdd(hash, name);
                        }
                        // start stops on the terminating pair, so scanning resumes just past it. A
                        // rejected candidate advances by only one byte.
                        i = start + 2;
                    }
                    else i++;
                }
                else i++;
            }
        }

        internal static readonly byte[] rungMarker =
            Encoding.ASCII.GetBytes("Rung NT");

        /// <summary>
        /// Group 1 has the same eight-lowercase-hex form as the keys built by extractHashTable.
        /// </summary>
        internal static readonly Regex rxHashToken = new(@"@([0-9a-f]{8})@",
            RegexOptions.Compiled);
        internal static readonly Regex rxUnresolvedToken = new(@"(?:Unknown_|\?)[0-9a-f]{8}\b",
            RegexOptions.Compiled);
        internal static readonly Regex rxRungInstr = AdapterCommon.rxAbRungInstr;

        /// <summary>
        /// The regex is built on every call and matches case-insensitively. \b stops Name from
        /// matching inside TagName. Returns the first value found, or "".
        /// </summary>
        internal static string ReadAttributeValue(string src, string name)
        {
            var re = new Regex($@"\b{name}\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase);
            var m = re.Match(src);
            return m.Success ? m.Groups[1].Value : "";
        }

        /// <summary>
        /// Item1 is the name and Item2 the processor. If either attribute is found by regex, the
        /// pair is returned at once, and the other may be "". Otherwise text that starts with
        /// '&lt;' after trimming goes through extractQuickInfoFromXml. Any exception from that
        /// parse becomes a warning and an empty pair.
        /// </summary>
        internal static Tuple<string, string> extractQuickInfo(string xml, List<string> warnings)
        {
            string name = ReadAttributeValue(xml, "Name");
            string proc = ReadAttributeValue(xml, "ProcessorType");
            if (!string.Equals(name, "") || !string.Equals(proc, ""))
                return Tuple.Create(name, proc);
            try
            {
                string trimmed = xml.TrimStart(s_xmlBomChars);
                if (trimmed.StartsWith("<"))
                    return extractQuickInfoFromXml(trimmed);
                return Tuple.Create("", "");
            }
            catch (Exception ex)
            {
                warnings.Add($"[AbAcdAdapter] processorInfo 추출 실패 — {ex.GetType().Name}: {ex.Message}");
                return Tuple.Create("", "");
            }
        }

        /// <summary>gzip 스캔 테스트 전용 — early-exit 검증용 N개 블록 파싱 후 중단.</summary>
        public static int scanBlocksEarlyExitTest(byte[] data, int stopAfterN)
        {
            // One counter cell is shared by both callbacks, so the stop test sees each increment.
            // With stopAfterN = 2, the scan ends after the second block and returns 2. A value of
            // zero or less scans everything.
            var processed = new FSharpRef<int>(0);
            scanBlocksEarlyExit(data,
                new List<string>(capacity: 1),
                new BlockCounter(processed),
                new StopAfterLimit(stopAfterN, processed));
            return processed.contents;
        }

        /// <summary>ACD 파일 파싱</summary>
        public static FSharpResult<LsplcParseResult, string> parseFile(string path)
        {
            if (!File.Exists(path))
                return FSharpResult<LsplcParseResult, string>.NewError($"파일이 없습니다: {path}");
            try
            {
                // The size is checked from file metadata before parseFileCore reads the contents.
                long fileSize = new FileInfo(path).Length;
                if (fileSize > MaxAcdBytes)
                {
                    return FSharpResult<LsplcParseResult, string>.NewError(
                        $"ACD 파일이 너무 큽니다 ({fileSize / 1024 / 1024} MB > {MaxAcdBytes / 1024 / 1024} MB)");
                }
                return parseFileCore(path);
            }
            catch (Exception ex)
            {
                // Exceptions from parseFileCore are also turned into an Error that carries the
                // path.
                return FSharpResult<LsplcParseResult, string>.NewError($"ACD 파싱 실패 [{path}]: {ex.Message}");
            }
        }

        internal sealed class BlockCounter : FSharpFunc<byte[], Unit>
        {
            public FSharpRef<int> processed;

            internal BlockCounter(FSharpRef<int> processed)
            {
                this.processed = processed;
            }

            /// <summary>
            /// Counts blocks without looking at their contents; null is the Unit value.
            /// </summary>
            public override Unit Invoke(byte[] block)
            {
                processed.contents = processed.contents + 1;
                return null;
            }
        }

        internal sealed class StopAfterLimit : FSharpFunc<Unit, bool>
        {
            public int stopAfterN;
            public FSharpRef<int> processed;

            internal StopAfterLimit(int stopAfterN, FSharpRef<int> processed)
            {
                this.stopAfterN = stopAfterN;
                this.processed = processed;
            }

            public override bool Invoke(Unit unitVar0)
            {
                // A limit of zero or less never stops the scan.
                if (stopAfterN > 0) return processed.contents >= stopAfterN;
                return false;
            }
        }

        /// <summary>
        /// Every field is a ref cell, list or dictionary supplied by the creator, and Invoke writes
        /// into them so results accumulate over all blocks.
        /// </summary>
        internal sealed class BlockCollector : FSharpFunc<byte[], Unit>
        {
            public FSharpRef<string> projectName;
            public FSharpRef<string> processor;
            public List<NormalizedTag> allTags;
            public List<string> warnings;
            public Dictionary<string, string> hashTable;
            public List<string[]> blockRungsList;
            public FSharpRef<bool> hasQuickInfo;
            public FSharpRef<bool> hasTagInfo;

            internal BlockCollector(
                FSharpRef<string> projectName,
                FSharpRef<string> processor,
                List<NormalizedTag> allTags,
                List<string> warnings,
                Dictionary<string, string> hashTable,
                List<string[]> blockRungsList,
                FSharpRef<bool> hasQuickInfo,
                FSharpRef<bool> hasTagInfo)
            {
                this.projectName = projectName;
                this.processor = processor;
                this.allTags = allTags;
                this.warnings = warnings;
                this.hashTable = hashTable;
                this.blockRungsList = blockRungsList;
                this.hasQuickInfo = hasQuickInfo;
                this.hasTagInfo = hasTagInfo;
            }

            public override Unit Invoke(byte[] bytes)
            {
                if (bytes.Length > 4)
                {
                    // A block counts as UTF-16 if it starts with the FF FE mark, or if its second
                    // byte is 0x00 and its first is '<' or 0xEF. Length > 4 guarantees bytes[1]
                    // exists.
                    bool isUtf16 =
                        (bytes[0] == 0xFF && bytes[1] == 0xFE) ||
                        (bytes[1] == 0x00 && (bytes[0] == 0x3C || bytes[0] == 0xEF));
                    if (isUtf16)
                    {
                        string decoded16 = AdapterCommon.tryDecodeUtf16LE(bytes);
                        if (decoded16.Contains("LogixQuickInfo"))
                        {
                            var qi = extractQuickInfo(decoded16, warnings);
                            string proc = qi.Item2, name = qi.Item1;
                            // Only non-empty values overwrite earlier ones, so a later block that
                            // lacks a field keeps the earlier value.
                            if (!string.Equals(name, ""))
                                projectName.contents = name;
                            if (!string.Equals(proc, ""))
                                processor.contents = proc;
                            hasQuickInfo.contents = true;
                        }
                        else if (decoded16.Contains("LogixTagInfo"))
                        {
                            var tags = extractTagsFromXml(decoded16);
                            allTags.AddRange(tags.AsSpan());
                            hasTagInfo.contents = true;
                        }
                        // UTF-16 blocks return here even when neither marker is present, so they
                        // are never searched for hashes or rungs.
                        return null;
                    }
                }
                // Non-UTF-16 blocks, including those of four bytes or fewer, go to the hash and
                // rung scans.
                extractHashTable(bytes, hashTable);
                string[] rungs = extractRungs(bytes);
                // Blocks that produce no rungs add no entry to the list.
                if (rungs.Length > 0)
                    blockRungsList.Add(rungs);
                return null;
            }
        }

        /// <summary>
        /// Shared stop predicate that always returns false, so a scan covers the whole array.
        /// </summary>
        internal sealed class NeverStop : FSharpFunc<Unit, bool>
        {
            internal static readonly NeverStop Instance = new NeverStop();

            internal NeverStop()
            {
            }

            public override bool Invoke(Unit unitVar0) => false;
        }
    }
}
