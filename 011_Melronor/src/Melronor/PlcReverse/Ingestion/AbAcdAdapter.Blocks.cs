using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class AbAcdAdapter
    {
        /// <summary>The gzip member starting at offset, decompressed; None (with a warning) when it does not inflate.</summary>
        internal static FSharpOption<byte[]> tryDecompressGzip(byte[] data, int offset, List<string> warnings)
        {
            try
            {
                using var input = new MemoryStream(data, offset, data.Length - offset, false);
                using var gz = new GZipStream(input, CompressionMode.Decompress);
                using var output = new MemoryStream();
                gz.CopyTo(output);
                return output.Length == 0 ? null : FSharpOption<byte[]>.Some(output.ToArray());
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is IOException)
            {
                return null;
            }
        }

        /// <summary>Controller name and processor type from the attributes of the quick-info XML root.</summary>
        internal static Tuple<string, string> extractQuickInfoFromXml(string xml)
        {
            XElement root = XDocument.Parse(xml).Root;
            string Attr(string n) => root?.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(n, StringComparison.OrdinalIgnoreCase))?.Value ?? "";
            return Tuple.Create(Attr("Name"), Attr("ProcessorType"));
        }

        private static readonly Regex s_tagElement = new Regex("<Tag\\b[^>]*>", RegexOptions.Compiled);

        /// <summary>
        /// The tags of a tag-info XML block: each Tag element's Name (and AliasFor as address),
        /// with the Description that follows it before the next Tag.
        /// </summary>
        internal static NormalizedTag[] extractTagsFromXml(string xml)
        {
            var tags = new List<NormalizedTag>();
            MatchCollection ms = s_tagElement.Matches(xml);
            for (int i = 0; i < ms.Count; i++)
            {
                string head = ms[i].Value;
                string name = extractAttr("Name", head);
                if (!rxValidName.IsMatch(name))
                    continue;
                int end = i + 1 < ms.Count ? ms[i + 1].Index : xml.Length;
                Match desc = rxDesc.Match(xml, ms[i].Index, end - ms[i].Index);
                string comment = desc.Success ? (desc.Groups[1].Success ? desc.Groups[1].Value : desc.Groups[2].Value).Trim() : "";
                string alias = extractAttr("AliasFor", head);
                IoKind kind = Regex.IsMatch(alias, ":I(?:\\.|$)") ? IoKind.In : Regex.IsMatch(alias, ":O(?:\\.|$)") ? IoKind.Out : IoKind.Memory;
                Tuple<string, string> split = AbL5xAdapter.splitDeviceApi(name);
                tags.Add(new NormalizedTag(string.IsNullOrEmpty(split.Item1) ? name : split.Item1, split.Item2, kind, alias, name, comment.Length == 0 ? null : FSharpOption<string>.Some(comment)));
            }
            return tags.ToArray();
        }

        /// <summary>
        /// The rung texts of a decompressed block: after each rungMarker, the printable ASCII run
        /// that holds at least one instruction (rxRungInstr). Only the marker is known here, so
        /// text that does not look like rung instructions is not taken.
        /// </summary>
        internal static string[] extractRungs(byte[] bytes)
        {
            var rungs = new List<string>();
            int i = 0;
            while ((i = IndexOf(bytes, rungMarker, i)) >= 0)
            {
                int p = i + rungMarker.Length;
                while (p < bytes.Length && (bytes[p] < 0x20 || bytes[p] > 0x7E))
                    p++;
                int start = p;
                while (p < bytes.Length && bytes[p] >= 0x20 && bytes[p] <= 0x7E)
                    p++;
                string text = Encoding.ASCII.GetString(bytes, start, p - start).Trim();
                if (rxRungInstr.IsMatch(text))
                    rungs.Add(text);
                i = Math.Max(p, i + 1);
            }
            return rungs.ToArray();
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int k = 0;
                while (k < pattern.Length && data[i + k] == pattern[k])
                    k++;
                if (k == pattern.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Every gzip block of the file (scanBlocksEarlyExit): quick info and tag info from the
        /// UTF-16 XML blocks, the name hash table and rung texts from the others. Hash tokens
        /// (@xxxxxxxx@) in the rungs are replaced by their names (Unknown_xxxxxxxx when absent);
        /// each block with rungs becomes one program unit.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> parseFileCore(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            var warnings = new List<string>();
            var projectName = new FSharpRef<string>(Path.GetFileNameWithoutExtension(path));
            var processor = new FSharpRef<string>("");
            var tags = new List<NormalizedTag>();
            var hashTable = new Dictionary<string, string>(StringComparer.Ordinal);
            var blockRungs = new List<string[]>();
            var hasQuickInfo = new FSharpRef<bool>(false);
            var hasTagInfo = new FSharpRef<bool>(false);
            int blocks = scanBlocksEarlyExit(data, warnings, new BlockCollector(projectName, processor, tags, warnings, hashTable, blockRungs, hasQuickInfo, hasTagInfo), NeverStop.Instance);
            if (blocks == 0)
                return FSharpResult<LsplcParseResult, string>.NewError("ACD 파일에서 압축 블록을 찾지 못했습니다: " + Path.GetFileName(path));
            var pous = new List<ProgramUnitDef>();
            for (int b = 0; b < blockRungs.Count; b++)
            {
                var insts = new List<IlInstruction>();
                for (int r = 0; r < blockRungs[b].Length; r++)
                {
                    string text = rxHashToken.Replace(blockRungs[b][r], m => hashTable.TryGetValue(m.Groups[1].Value, out string n) ? n : "Unknown_" + m.Groups[1].Value);
                    if (rxUnresolvedToken.IsMatch(text))
                        warnings.Add($"[AbAcdAdapter] 이름을 찾지 못한 참조가 있는 렁: Block{b + 1} #{r + 1}");
                    insts.AddRange(AbL5xAdapter.parseRllText(r, text));
                }
                pous.Add(new ProgramUnitDef($"Block{b + 1}", ListModule.OfSeq(insts)));
            }
            if (tags.Count == 0 && pous.Count == 0)
                return FSharpResult<LsplcParseResult, string>.NewError("ACD 파일에서 태그와 렁을 찾지 못했습니다: " + Path.GetFileName(path));
            return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult("AB", projectName.contents, ListModule.OfSeq(pous), ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), ListModule.OfSeq(warnings), 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>()));
        }
    }
}
