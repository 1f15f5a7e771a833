using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class LSXGTAdapter
    {
        /// <summary>A CPU type naming none of the families the vendor mapping knows (XGI/XGR/XEC, XGK/XGB).</summary>
        internal static bool isUnknownCpuType(string cpu)
        {
            string u = (cpu ?? "").ToUpperInvariant();
            return !(u.Contains("XGI") || u.Contains("XGR") || u.Contains("XEC") || u.Contains("XGK") || u.Contains("XGB"));
        }

        /// <summary>IEC families (XGI, XGR, XEC) map to LS-XGI with IEC addresses, XGK/XGB to LS-XGK; anything else falls back to LS-XGI.</summary>
        internal static Tuple<string, bool> cpuTypeToVendor(string cpu)
        {
            string u = (cpu ?? "").ToUpperInvariant();
            if (u.Contains("XGK") || (u.Contains("XGB") && !u.Contains("XGI")))
                return new Tuple<string, bool>("LS-XGK", false);
            return new Tuple<string, bool>("LS-XGI", true);
        }

        /// <summary>The direct-variable comments of a project XML file (XgwxDirectParser.tryDecodeDirectCommentV2).</summary>
        internal static FSharpList<NormalizedTag> ParseDirectVarsCore(bool isIec, FSharpList<Melronor.PlcReverse.Classifier.XgkSlotConfig.Slot> slots, string xmlPath, List<string> diagErrors, Unit unitVar)
        {
            XDocument doc = XDocument.Load(xmlPath);
            return XgwxDirectParser.tryDecodeDirectCommentV2(doc, isIec, slots, diagErrors);
        }

        /// <summary>
        /// An _LSPLC text export: "Tag,..." lines (globalVarRe: scope, name, address, type,
        /// comment) are the tags; a "[NAME]" line (pouHeaderRe) opens a program unit whose other
        /// lines are instructions, mnemonic first and operands after it (tab, comma or blank
        /// separated); XGRUNGSTART opens the next rung. The vendor comes from the companion CSV
        /// (detectVendor); a sibling .xgwx adds its direct-variable comments.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> ParseLsplcFile(string filePath, List<string> warnings, FSharpOption<string> xgwxPath, long fileSize, Unit unitVar)
        {
            string text = decodeFile(filePath, warnings);
            Tuple<string, bool> vendorInfo = detectVendor(filePath, warnings);
            string vendor = vendorInfo.Item1;
            bool isIec = vendorInfo.Item2;
            FSharpList<Melronor.PlcReverse.Classifier.XgkSlotConfig.Slot> slots = FSharpList<Melronor.PlcReverse.Classifier.XgkSlotConfig.Slot>.Empty;
            var tags = new List<NormalizedTag>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var pous = new List<ProgramUnitDef>();
            string pouName = null;
            var insts = new List<IlInstruction>();
            int rung = 0;
            void Close()
            {
                if (pouName != null)
                    pous.Add(new ProgramUnitDef(pouName, ListModule.OfSeq(insts)));
                insts = new List<IlInstruction>();
                rung = 0;
            }
            foreach (string raw in text.Split(s_nlSeps, StringSplitOptions.None))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                    continue;
                Match tag = globalVarRe.Match(line);
                if (tag.Success)
                {
                    string name = tag.Groups[2].Value.Replace("\"\"", "\"").Trim();
                    string addr = tag.Groups[3].Value.Trim();
                    string comment = tag.Groups[5].Value.Replace("\"\"", "\"").Trim();
                    if (name.Length > 0 && seen.Add(name))
                    {
                        IoKind kind = addr.StartsWith("%I", StringComparison.OrdinalIgnoreCase) ? IoKind.In
                            : addr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase) ? IoKind.Out
                            : (ClassifyDirectAddress(slots, addr, null)?.Value ?? IoKind.Memory);
                        Tuple<string, string> split = splitDeviceApi(name);
                        tags.Add(new NormalizedTag(split.Item1, split.Item2, kind, addr, name, comment.Length == 0 ? null : FSharpOption<string>.Some(comment)));
                    }
                    continue;
                }
                if (line.StartsWith("Tag,", StringComparison.Ordinal))
                    continue;
                Match header = pouHeaderRe.Match(line);
                if (header.Success)
                {
                    Close();
                    pouName = header.Groups[1].Value.Trim();
                    continue;
                }
                if (pouName == null)
                    continue;
                string[] parts = line.Split(new[] { '\t', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string op = parts[0].ToUpperInvariant();
                if (op == "XGRUNGSTART" || op == "XGSTRUNGSTART")
                    rung++;
                insts.Add(new IlInstruction(Math.Max(rung, 1), op, ListModule.OfSeq(parts.Skip(1))));
            }
            Close();
            if (xgwxPath != null)
            {
                foreach (NormalizedTag t in parseDirectVarsFromXml(isIec, slots, xgwxPath.Value, warnings))
                    if (seen.Add(t.originalSymbol))
                        tags.Add(t);
            }
            if (tags.Count == 0 && pous.Count == 0)
                return FSharpResult<LsplcParseResult, string>.NewError("LSPLC 파일에서 태그와 프로그램을 찾지 못했습니다: " + Path.GetFileName(filePath));
            return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult(vendor, Path.GetFileNameWithoutExtension(filePath), ListModule.OfSeq(pous), ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), ListModule.OfSeq(warnings), 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>()));
        }
    }
}
