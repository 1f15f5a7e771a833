using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class OmronCxtParser
    {
        /// <summary>
        /// A CX-Programmer text export: multi-line comments are first folded onto their variable
        /// record (rxMlComment); every VariableList of the GlobalVariables and LocalVariables
        /// blocks gives tags (name, address, type, comment; the symbol from virtualSymbol, its
        /// API suffix split off); every Program block gives one unit named by its Name, whose
        /// sections' SL instruction lines become instructions. A new rung starts at a load after
        /// an output.
        /// </summary>
        internal static LsplcParseResult parseText(string text0, string fileName)
        {
            string text = rxMlComment.Replace(text0.Replace("\r\n", "\n"), m => ValueCommentFormatter.Invoke(m));
            Match proj = rxProjName.Match(text);
            string projectName = proj.Success ? proj.Groups[1].Value.Replace("\"\"", "\"") : Path.GetFileNameWithoutExtension(fileName);
            var tags = new List<NormalizedTag>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match header in rxGlobals.Matches(text).Cast<Match>().Concat(rxLocals.Matches(text).Cast<Match>()))
            {
                FSharpOption<Tuple<int, int>> range = FindBlockRange(text, header, null);
                if (range == null)
                    continue;
                string block = text.Substring(range.Value.Item1, range.Value.Item2 - range.Value.Item1);
                foreach (Match list in rxVarList.Matches(block))
                    foreach (string raw in list.Groups["body"].Value.Split('\n'))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0)
                            continue;
                        string[] f = parseSymbolFields(line);
                        string name = f[0].Trim();
                        string addr = f.Length > 1 ? f[1].Trim() : "";
                        string comment = f.Skip(3).LastOrDefault(x => !string.IsNullOrWhiteSpace(x))?.Trim() ?? "";
                        string symbol = virtualSymbol(name, comment);
                        if (symbol.Length == 0 || !seen.Add(symbol + "|" + addr))
                            continue;
                        Tuple<string, string> split = SplitApiSuffix(symbol, null);
                        tags.Add(new NormalizedTag(split.Item1, split.Item2, IoKind.Memory, addr, symbol, comment.Length == 0 ? null : FSharpOption<string>.Some(comment)));
                    }
            }
            var pous = new List<ProgramUnitDef>();
            Regex nameRx = NameValueRegexFactory.Invoke("Name");
            foreach (Match program in rxProgram.Matches(text))
            {
                FSharpOption<Tuple<int, int>> range = FindBlockRange(text, program, null);
                if (range == null)
                    continue;
                string block = text.Substring(range.Value.Item1, range.Value.Item2 - range.Value.Item1);
                Match nm = nameRx.Match(block);
                string pouName = nm.Success ? nm.Groups[1].Value.Replace("\"\"", "\"") : $"Program{program.Groups[1].Value}";
                var insts = new List<IlInstruction>();
                int rung = 0;
                bool afterOutput = true;
                foreach (Match sec in rxSec.Matches(block))
                {
                    FSharpOption<Tuple<int, int>> secRange = FindBlockRange(block, sec, null);
                    if (secRange == null)
                        continue;
                    foreach (string line in parseSl(block.Substring(secRange.Value.Item1, secRange.Value.Item2 - secRange.Value.Item1)))
                    {
                        string t = line.Trim();
                        string op = t.Split(ilLineSeps, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()?.ToUpperInvariant() ?? "";
                        bool isLoad = op.StartsWith("LD", StringComparison.Ordinal);
                        if (isLoad && afterOutput)
                            rung++;
                        FSharpOption<IlInstruction> ins = parseIlLine(Math.Max(rung, 1), line);
                        if (ins == null)
                            continue;
                        insts.Add(ins.Value);
                        afterOutput = !(isLoad || op.StartsWith("AND", StringComparison.Ordinal) || op.StartsWith("OR", StringComparison.Ordinal));
                    }
                }
                pous.Add(new ProgramUnitDef(pouName, ListModule.OfSeq(insts)));
            }
            return new LsplcParseResult("OMRON", projectName, ListModule.OfSeq(pous), ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), FSharpList<string>.Empty, 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>());
        }
    }
}
