using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Ingestion;

public static partial class PlcOpenXmlAdapter
{
    /// <summary>
    /// One assignment as one rung: the condition's AND terms as LOAD_ON/AND (a "NOT x" term as
    /// LOAD_NOT/AND_NOT), a TRUE condition as LOAD_TRUE, then OUT on the target.
    /// </summary>
    internal static void EmitAssignment(List<IlInstruction> insts, FSharpRef<int> rung, string target, string condition)
    {
        rung.contents++;
        int n = rung.contents;
        string cond = (condition ?? "").Trim();
        if (cond.Length == 0 || cond.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
        {
            insts.Add(new IlInstruction(n, "LOAD_TRUE", FSharpList<string>.Empty));
        }
        else
        {
            string[] terms = Regex.Split(cond, "\\s+AND\\s+", RegexOptions.IgnoreCase);
            for (int i = 0; i < terms.Length; i++)
            {
                string term = terms[i].Trim().Trim('(', ')').Trim();
                bool negated = term.StartsWith("NOT ", StringComparison.OrdinalIgnoreCase);
                string operand = negated ? term.Substring(4).Trim() : term;
                string op = i == 0 ? (negated ? "LOAD_NOT" : "LOAD_ON") : (negated ? "AND_NOT" : "AND");
                insts.Add(new IlInstruction(n, op, FSharpList<string>.Cons(operand, FSharpList<string>.Empty)));
            }
        }
        insts.Add(new IlInstruction(n, "OUT", FSharpList<string>.Cons(target, FSharpList<string>.Empty)));
    }

    private static NormalizedTag MakeVarTag(string section, string name, string addr, string comment)
    {
        int idx = name.LastIndexOfAny(s_devApiSeps);
        Tuple<string, string> split = idx > 0 ? SplitAroundIndex(name, idx, null) : Tuple.Create(name, "");
        FSharpOption<string> cmt = string.IsNullOrWhiteSpace(comment) ? null : FSharpOption<string>.Some(comment.Trim());
        return new NormalizedTag(split.Item1, split.Item2, inferIoKind(section, addr, name), addr, name, cmt);
    }

    private static readonly Regex s_varDeclRx = new Regex("^\\s*([A-Za-z_][A-Za-z0-9_]*)\\s*(?:AT\\s+(%[A-Za-z0-9_.]+))?\\s*:\\s*[A-Za-z_][A-Za-z0-9_]*", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex s_programRx = new Regex("^\\s*(PROGRAM|FUNCTION_BLOCK|FUNCTION)\\s+([A-Za-z_][A-Za-z0-9_]*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// A structured-text source: the variables declared in its VAR sections (with AT addresses)
    /// as tags, its statements as assignment rungs (parseStBodyIntoIl); the unit is named after
    /// the PROGRAM/FUNCTION_BLOCK header, else the file.
    /// </summary>
    internal static FSharpResult<LsplcParseResult, string> ParseStFileCore(string filePath, Unit unitVar)
    {
        string text = File.ReadAllText(filePath);
        var tags = new List<NormalizedTag>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        string pouName = Path.GetFileNameWithoutExtension(filePath);
        string section = null;
        var body = new List<string>();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            string t = line.Trim();
            Match header = s_programRx.Match(t);
            if (header.Success)
            {
                pouName = header.Groups[2].Value;
                continue;
            }
            if (t.StartsWith("VAR", StringComparison.OrdinalIgnoreCase) && !t.StartsWith("VAR.", StringComparison.Ordinal))
            {
                string kw = t.Split(' ', '\t')[0].ToUpperInvariant();
                section = kw == "VAR_INPUT" ? "inputVars" : kw == "VAR_OUTPUT" ? "outputVars" : "localVars";
                continue;
            }
            if (t.StartsWith("END_VAR", StringComparison.OrdinalIgnoreCase))
            {
                section = null;
                continue;
            }
            if (section != null)
            {
                Match m = s_varDeclRx.Match(t);
                if (m.Success && seen.Add(m.Groups[1].Value))
                {
                    int cmt = t.IndexOf("//", StringComparison.Ordinal);
                    tags.Add(MakeVarTag(section, m.Groups[1].Value, m.Groups[2].Value, cmt >= 0 ? t.Substring(cmt + 2) : ""));
                }
                continue;
            }
            if (t.StartsWith("END_PROGRAM", StringComparison.OrdinalIgnoreCase) || t.StartsWith("END_FUNCTION", StringComparison.OrdinalIgnoreCase))
                continue;
            body.Add(line);
        }
        FSharpList<IlInstruction> insts = parseStBodyIntoIl(string.Join("\n", body), 0);
        if (insts.IsEmpty && tags.Count == 0)
            return FSharpResult<LsplcParseResult, string>.NewError("ST 파일에서 변수와 대입문을 찾지 못했습니다: " + Path.GetFileName(filePath));
        var pous = FSharpList<ProgramUnitDef>.Cons(new ProgramUnitDef(pouName, insts), FSharpList<ProgramUnitDef>.Empty);
        return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult("IEC-ST", Path.GetFileNameWithoutExtension(filePath), pous, ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), FSharpList<string>.Empty, 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>()));
    }

    /// <summary>
    /// A PLCopen XML project: every variable of the global and POU interface sections as a tag
    /// (direction from the section, the address or the name), each POU's ST body as assignment
    /// rungs and each LD body as one rung per contact path into a coil (contacts followed back
    /// through their connections to the left rail; parallel paths give one rung each).
    /// </summary>
    internal static FSharpResult<LsplcParseResult, string> ParseXmlFile(string filePath, Unit unitVar)
    {
        XDocument doc;
        try
        {
            doc = XDocument.Load(filePath);
        }
        catch (Exception ex)
        {
            return FSharpResult<LsplcParseResult, string>.NewError("PLCopen XML 로드 실패 (" + Path.GetFileName(filePath) + "): " + ex.Message);
        }
        var tags = new List<NormalizedTag>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (XElement v in doc.Descendants().Where(IsVariableElement.Instance.Invoke))
        {
            XElement sectionEl = v.Parent;
            if (sectionEl == null || !sectionEl.Name.LocalName.EndsWith("Vars", StringComparison.Ordinal))
                continue;
            string name = v.Attribute(XName.Get("name"))?.Value.Trim() ?? "";
            if (name.Length == 0 || !seen.Add(name))
                continue;
            string addr = v.Attribute(XName.Get("address"))?.Value.Trim() ?? "";
            string comment = v.Descendants().FirstOrDefault(IsDocumentationElement.Instance.Invoke)?.Value ?? "";
            tags.Add(MakeVarTag(sectionEl.Name.LocalName, name, addr, comment));
        }
        var pous = new List<ProgramUnitDef>();
        foreach (XElement pou in doc.Descendants().Where(IsPouElement.Instance.Invoke))
        {
            string pouName = pou.Attribute(XName.Get("name"))?.Value.Trim() ?? $"POU_{pous.Count + 1}";
            var insts = new List<IlInstruction>();
            foreach (XElement st in pou.Descendants().Where(IsStElement.Instance.Invoke))
                insts.AddRange(parseStBodyIntoIl(st.Value, insts.Count == 0 ? 0 : insts.Max(i => i.rung)));
            foreach (XElement ld in pou.Descendants().Where(IsLdElement.Instance.Invoke))
                CollectLdCoilRungs(ld, insts);
            pous.Add(new ProgramUnitDef(pouName, ListModule.OfSeq(insts)));
        }
        if (tags.Count == 0 && pous.Count == 0)
            return FSharpResult<LsplcParseResult, string>.NewError("PLCopen XML 에서 변수와 POU 를 찾지 못했습니다: " + Path.GetFileName(filePath));
        return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult("PLCOPEN", Path.GetFileNameWithoutExtension(filePath), ListModule.OfSeq(pous), ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), FSharpList<string>.Empty, 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>()));
    }

    private static void CollectLdCoilRungs(XElement ld, List<IlInstruction> insts)
    {
        var byId = new Dictionary<string, XElement>(StringComparer.Ordinal);
        foreach (XElement e in ld.Elements())
        {
            string id = e.Attribute(XName.Get("localId"))?.Value;
            if (id != null)
                byId[id] = e;
        }
        int rung = insts.Count == 0 ? 0 : insts.Max(i => i.rung);
        foreach (XElement coil in ld.Elements().Where(e => e.Name.LocalName == "coil"))
        {
            string target = coil.Elements().FirstOrDefault(IsVariableTag.Instance.Invoke)?.Value.Trim() ?? "";
            if (target.Length == 0)
                continue;
            string storage = coil.Attribute(XName.Get("storage"))?.Value ?? "";
            string outOp = storage == "set" ? "SET" : storage == "reset" ? "RST" : "OUT";
            foreach (List<Tuple<string, bool>> path in ContactPaths(coil, byId, 0).Take(32))
            {
                rung++;
                if (path.Count == 0)
                    insts.Add(new IlInstruction(rung, "LOAD_TRUE", FSharpList<string>.Empty));
                for (int i = 0; i < path.Count; i++)
                {
                    string op = i == 0 ? (path[i].Item2 ? "LOAD_NOT" : "LOAD_ON") : (path[i].Item2 ? "AND_NOT" : "AND");
                    insts.Add(new IlInstruction(rung, op, FSharpList<string>.Cons(path[i].Item1, FSharpList<string>.Empty)));
                }
                insts.Add(new IlInstruction(rung, outOp, FSharpList<string>.Cons(target, FSharpList<string>.Empty)));
            }
        }
    }

    /// <summary>The contact chains (name, negated) from the left rail into an element's input, one per parallel path.</summary>
    private static IEnumerable<List<Tuple<string, bool>>> ContactPaths(XElement element, Dictionary<string, XElement> byId, int depth)
    {
        if (depth > 64)
            yield break;
        XElement pointIn = element.Elements().FirstOrDefault(e => e.Name.LocalName == "connectionPointIn");
        if (pointIn == null)
        {
            yield return new List<Tuple<string, bool>>();
            yield break;
        }
        foreach (XElement conn in pointIn.Elements().Where(IsConnectionElement.Instance.Invoke))
        {
            FSharpOption<string> refId = RefLocalIdSelector.Instance.Invoke(conn);
            if (refId == null || !byId.TryGetValue(refId.Value, out XElement source))
                continue;
            if (source.Name.LocalName == "leftPowerRail")
            {
                yield return new List<Tuple<string, bool>>();
                continue;
            }
            if (source.Name.LocalName != "contact")
                continue;
            string name = source.Elements().FirstOrDefault(IsVariableTag.Instance.Invoke)?.Value.Trim() ?? "";
            bool negated = string.Equals(source.Attribute(XName.Get("negated"))?.Value, "true", StringComparison.OrdinalIgnoreCase);
            foreach (List<Tuple<string, bool>> before in ContactPaths(source, byId, depth + 1))
            {
                before.Add(Tuple.Create(name, negated));
                yield return before;
            }
        }
    }
}
