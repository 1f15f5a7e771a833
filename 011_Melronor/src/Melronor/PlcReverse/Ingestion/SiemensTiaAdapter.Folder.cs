using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class SiemensTiaAdapter
    {
        /// <summary>
        /// An Openness export folder: every PlcTag of the XML files under "PLC tags" (name, logical
        /// address, comment; direction from the %I/%Q address) as a tag, every block under
        /// "Program blocks" as a program unit (its rungs come from SiemensXmlToIrRung). At most
        /// MaxXmlFiles files are read; unreadable files are reported and skipped.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> parseExportFolder(string folder, Unit unitVar)
        {
            var errors = new List<string>();
            var tags = new List<NormalizedTag>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string[] tagFiles = Directory.EnumerateFiles(Path.Combine(folder, "PLC tags"), "*.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            string[] blockFiles = Directory.EnumerateFiles(Path.Combine(folder, "Program blocks"), "*.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            if (tagFiles.Length + blockFiles.Length > MaxXmlFiles)
                return FSharpResult<LsplcParseResult, string>.NewError($"XML 파일이 너무 많습니다 ({tagFiles.Length + blockFiles.Length} > {MaxXmlFiles}): {folder}");
            foreach (string file in tagFiles)
            {
                XDocument doc = TryLoad(file, errors);
                if (doc == null)
                    continue;
                foreach (XElement tag in doc.Descendants().Where(e => isElem(e, "SW.Tags.PlcTag")))
                {
                    XElement attrs = tag.Elements().FirstOrDefault(e => isElem(e, "AttributeList"));
                    string name = attrs?.Elements().FirstOrDefault(e => isElem(e, "Name"))?.Value.Trim() ?? "";
                    string addr = attrs?.Elements().FirstOrDefault(e => isElem(e, "LogicalAddress"))?.Value.Trim() ?? "";
                    if (name.Length == 0 || !seen.Add(name))
                        continue;
                    string comment = tag.Descendants().FirstOrDefault(e => isElem(e, "Text"))?.Value.Trim() ?? "";
                    IoKind kind = addr.StartsWith("%I", StringComparison.OrdinalIgnoreCase) ? IoKind.In : addr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase) ? IoKind.Out : IoKind.Memory;
                    int sep = name.LastIndexOfAny(s_spaceHyphen);
                    if (sep <= 0)
                        sep = name.LastIndexOf('_');
                    Tuple<string, string> split = sep > 0 ? SplitAroundIndex(name, sep, null) : Tuple.Create(name, "");
                    tags.Add(new NormalizedTag(split.Item1, split.Item2, kind, addr, name, comment.Length == 0 ? null : FSharpOption<string>.Some(comment)));
                }
            }
            var pous = new List<ProgramUnitDef>();
            foreach (string file in blockFiles)
            {
                XDocument doc = TryLoad(file, errors);
                if (doc == null)
                    continue;
                XElement block = doc.Descendants().FirstOrDefault(e => e.Name.LocalName.StartsWith("SW.Blocks.", StringComparison.Ordinal));
                XElement nameEl = block?.Descendants().FirstOrDefault(e => isElem(e, "Name") && e.Parent != null && isElem(e.Parent, "AttributeList"));
                pous.Add(new ProgramUnitDef(nameEl != null ? nameEl.Value.Trim() : Path.GetFileNameWithoutExtension(file), FSharpList<IlInstruction>.Empty));
            }
            if (tags.Count == 0 && pous.Count == 0)
                return FSharpResult<LsplcParseResult, string>.NewError("TIA 내보내기 폴더에서 태그와 블록을 찾지 못했습니다: " + folder);
            return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult("SIEMENS-TIA", new DirectoryInfo(folder).Name, ListModule.OfSeq(pous), ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), ListModule.OfSeq(errors), 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>()));
        }

        private static XDocument TryLoad(string file, List<string> errors)
        {
            try
            {
                return XDocument.Load(file);
            }
            catch (Exception ex)
            {
                errors.Add("[SiemensTiaAdapter] XML 로드 실패 (" + Path.GetFileName(file) + "): " + ex.Message);
                return null;
            }
        }
    }
}
