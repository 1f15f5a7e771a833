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
    public static partial class AbL5xAdapter
    {
        /// <summary>
        /// Splits one rung's RLL text into its instructions "MNEMONIC(op1,op2)" in text order
        /// (ParserSettings.TokenPattern); operands are trimmed, blank ones dropped.
        /// </summary>
        internal static void TokenizeRllText(int rungNum, string text, List<IlInstruction> list, Unit unitVar)
        {
            foreach (Match m in Patterns.ParserSettings.TokenPattern.Matches(text))
            {
                string op = m.Groups[1].Value.ToUpperInvariant();
                FSharpList<string> operands = ListModule.OfSeq(m.Groups[2].Value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
                list.Add(new IlInstruction(rungNum, op, operands));
            }
        }

        /// <summary>
        /// An L5X export: controller-scope tags, then each program's tags (prefixed with the
        /// program name), and each RLL routine as one program unit whose rungs (Rung Number, Text)
        /// are tokenized by parseRllText. An unreadable document is an Error.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> ParseL5xCore(string filePath, Unit unitVar)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(filePath);
            }
            catch (Exception ex)
            {
                return FSharpResult<LsplcParseResult, string>.NewError("L5X 로드 실패 (" + Path.GetFileName(filePath) + "): " + ex.Message);
            }
            XElement controller = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "Controller");
            if (controller == null)
                return FSharpResult<LsplcParseResult, string>.NewError("L5X 에 Controller 요소가 없습니다: " + Path.GetFileName(filePath));
            var tags = new List<NormalizedTag>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (XElement tagsEl in controller.Elements().Where(e => e.Name.LocalName == "Tags"))
                foreach (XElement t in tagsEl.Elements().Where(e => e.Name.LocalName == "Tag"))
                    AddTagFromElement(tags, seen, "", t);
            var pous = new List<ProgramUnitDef>();
            foreach (XElement program in controller.Descendants().Where(e => e.Name.LocalName == "Program"))
            {
                string programName = program.Attribute(XName.Get("Name"))?.Value.Trim() ?? "";
                foreach (XElement tagsEl in program.Elements().Where(e => e.Name.LocalName == "Tags"))
                    foreach (XElement t in tagsEl.Elements().Where(e => e.Name.LocalName == "Tag"))
                        AddTagFromElement(tags, seen, programName, t);
                foreach (XElement routine in program.Descendants().Where(e => e.Name.LocalName == "Routine"))
                {
                    string routineName = routine.Attribute(XName.Get("Name"))?.Value.Trim() ?? "";
                    var insts = new List<IlInstruction>();
                    int ordinal = 0;
                    foreach (XElement rung in routine.Descendants().Where(e => e.Name.LocalName == "Rung"))
                    {
                        int rungNum = int.TryParse(rung.Attribute(XName.Get("Number"))?.Value, out int n) ? n : ordinal;
                        ordinal++;
                        XElement textEl = rung.Elements().FirstOrDefault(e => e.Name.LocalName == "Text");
                        if (textEl != null)
                            insts.AddRange(parseRllText(rungNum, textEl.Value));
                    }
                    if (insts.Count > 0)
                        pous.Add(new ProgramUnitDef(string.IsNullOrEmpty(programName) ? routineName : programName + "." + routineName, ListModule.OfSeq(insts)));
                }
            }
            if (tags.Count == 0 && pous.Count == 0)
                return FSharpResult<LsplcParseResult, string>.NewError("L5X 에서 태그와 래더 루틴을 찾지 못했습니다: " + Path.GetFileName(filePath));
            string panelName = controller.Attribute(XName.Get("Name"))?.Value.Trim() ?? Path.GetFileNameWithoutExtension(filePath);
            return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult("AB", panelName, ListModule.OfSeq(pous), ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), FSharpList<string>.Empty, 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>()));
        }
    }
}
