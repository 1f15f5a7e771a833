using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion;

public static partial class Step7AwlAdapter
{
    /// <summary>
    /// Declared members as tags: the address is "DB{n}.{member}" for a data block and
    /// "{kind}{n}.{member}" for a code block; VAR_INPUT members read as inputs, VAR_OUTPUT as
    /// outputs, everything else as memory. The member name is split into device and API.
    /// </summary>
    internal static FSharpList<NormalizedTag> membersToTags(string blockKind, int blockNumber, Tuple<string, string, string, string>[] members)
    {
        var tags = new List<NormalizedTag>();
        foreach (Tuple<string, string, string, string> m in members)
        {
            string section = (m.Item4 ?? "").ToUpperInvariant();
            IoKind kind = section == "VAR_INPUT" ? IoKind.In : section == "VAR_OUTPUT" ? IoKind.Out : IoKind.Memory;
            Tuple<string, FSharpOption<string>> split = SymbolNormalizer.splitDeviceApi(m.Item1);
            string device = string.IsNullOrWhiteSpace(split.Item1) ? m.Item1 : split.Item1;
            string api = split.Item2 == null ? "" : split.Item2.Value;
            FSharpOption<string> comment = string.IsNullOrWhiteSpace(m.Item3) ? null : FSharpOption<string>.Some(m.Item3);
            tags.Add(new NormalizedTag(device, api, kind, $"{blockKind}{blockNumber}.{m.Item1}", m.Item1, comment));
        }
        return ListModule.OfSeq(tags);
    }

    /// <summary>
    /// The STL code after BEGIN up to the block end: each NETWORK starts a new rung number,
    /// every statement line (stlLineRe) becomes one instruction with its operands split on
    /// commas and blanks; TITLE and comment lines are skipped.
    /// </summary>
    internal static FSharpList<IlInstruction> parseCodeNetworks(string[] lines, int beginIdx)
    {
        var result = new List<IlInstruction>();
        int network = 0;
        for (int i = beginIdx; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (blockEndRe.IsMatch(line))
                break;
            if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal) || titleRe.IsMatch(line))
                continue;
            if (networkRe.IsMatch(line))
            {
                network++;
                continue;
            }
            Match m = stlLineRe.Match(line);
            if (!m.Success)
                continue;
            string args = m.Groups["args"].Value.Trim();
            FSharpList<string> operands = ListModule.OfSeq(args.Split(new[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            result.Add(new IlInstruction(Math.Max(network, 1), m.Groups["op"].Value.ToUpperInvariant(), operands));
        }
        return ListModule.OfSeq(result);
    }

    /// <summary>One STEP 7 source file: its blocks parsed in order, units and member tags merged.</summary>
    internal static FSharpResult<LsplcParseResult, string> ParseSourceFile(string path, Unit unitVar)
    {
        return ParseSources(new[] { path }, Path.GetFileNameWithoutExtension(path));
    }

    /// <summary>Every .awl/.scl/.src file under the folder, merged into one project.</summary>
    internal static FSharpResult<LsplcParseResult, string> ParseSourceFolder(string folder, Unit unitVar)
    {
        string[] files = new[] { "*.awl", "*.scl", "*.src" }
            .SelectMany(p => Directory.EnumerateFiles(folder, p, SearchOption.AllDirectories))
            .OrderBy(f => f, StringComparer.Ordinal).ToArray();
        if (files.Length == 0)
            return FSharpResult<LsplcParseResult, string>.NewError("STEP 7 소스 파일(.awl/.scl/.src)이 없습니다: " + folder);
        return ParseSources(files, new DirectoryInfo(folder).Name);
    }

    internal static FSharpResult<LsplcParseResult, string> ParseSources(string[] files, string projectName)
    {
        var pous = new List<ProgramUnitDef>();
        var tags = new List<NormalizedTag>();
        var errors = new List<string>();
        foreach (string file in files)
        {
            string text = File.ReadAllText(file);
            if (!looksLikeStep7Source(text))
            {
                errors.Add("[Step7AwlAdapter] STEP 7 블록 헤더가 없어 건너뜀: " + Path.GetFileName(file));
                continue;
            }
            foreach (RawBlock rb in splitBlocks(text))
            {
                Tuple<FSharpOption<ProgramUnitDef>, FSharpList<NormalizedTag>, string> parsed = parseBlock(rb);
                if (parsed.Item1 != null)
                    pous.Add(parsed.Item1.Value);
                tags.AddRange(parsed.Item2);
            }
        }
        if (pous.Count == 0 && tags.Count == 0)
            return FSharpResult<LsplcParseResult, string>.NewError("STEP 7 소스에서 블록을 찾지 못했습니다: " + projectName);
        return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult("STEP7", projectName, ListModule.OfSeq(pous), ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), ListModule.OfSeq(errors), 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>()));
    }
}
