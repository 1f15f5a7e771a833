using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class AbL5kAdapter
    {
        /// <summary>I/O direction letter of a Local module address: I input, O output, anything else (C) memory.</summary>
        internal static IoKind toIoKind(string kind)
        {
            switch ((kind ?? "").Trim().ToUpperInvariant())
            {
                case "I": return IoKind.In;
                case "O": return IoKind.Out;
                default: return IoKind.Memory;
            }
        }

        /// <summary>The direction of a module address ("Local:2:I.Data.3" is an input); other addresses are memory.</summary>
        internal static IoKind inferIoKindFromAddr(string addr)
        {
            Match m = Regex.Match(addr ?? "", ":(I|O|C)(?:\\.|$)");
            return m.Success ? toIoKind(m.Groups[1].Value) : IoKind.Memory;
        }

        /// <summary>
        /// An L5K text export, line by line through the section states: controller and program
        /// TAG sections give tags (declarations, I/O aliases on Local addresses, other aliases
        /// resolved afterwards through ResolveAliasIo, descriptions on the preceding tag); each
        /// ROUTINE gives a program unit whose rung lines "N: ...;" are split into instructions
        /// with program-scoped operands qualified (SymbolQualifier); DATATYPE, AOI and MODULE
        /// blocks are skipped.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> ParseL5kFile(string path, Unit unitVar)
        {
            string text = AdapterCommon.decodeFileCp949(path);
            Match ctrl = rxController.Match(text);
            string panel = ctrl.Success ? ctrl.Groups[1].Value : Path.GetFileNameWithoutExtension(path);
            var tags = new List<NormalizedTag>();
            var bySymbol = new Dictionary<string, NormalizedTag>(StringComparer.Ordinal);
            var aliasTargets = new Dictionary<string, Tuple<string, string>>(StringComparer.Ordinal);
            var programSymbols = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
            var pous = new List<ProgramUnitDef>();
            var insts = new List<IlInstruction>();
            int rung = 0;
            ParseState state = ParseState.TopLevel;
            string lastTag = null;
            void AddTag(string symbol, IoKind kind, string addr)
            {
                Tuple<string, string> split = splitAliasApi(symbol);
                var tag = new NormalizedTag(string.IsNullOrEmpty(split.Item1) ? symbol : split.Item1, split.Item2, kind, addr, symbol, null);
                if (bySymbol.TryAdd(symbol, tag))
                    tags.Add(tag);
                lastTag = symbol;
            }
            foreach (string raw in text.Split('\n'))
            {
                string t = raw.Trim();
                if (t.Length == 0)
                    continue;
                switch (state)
                {
                    case ParseState.TagSection ts:
                    {
                        if (t.StartsWith("END_TAG", StringComparison.Ordinal))
                        {
                            state = ts._program.Length == 0 ? ParseState.TopLevel : ParseState.NewInProgram(ts._program);
                            break;
                        }
                        Match io = rxAliasIo.Match(t);
                        Match alias = rxAliasSymbol.Match(t);
                        Match decl = rxTagB.Match(t);
                        if (io.Success)
                        {
                            Tuple<string, string, string> parsed = parseAliasIoLineTest(t);
                            AddTag(QualifyProgramSymbol(programSymbols, ts._program, parsed.Item1), toIoKind(parsed.Item3), parsed.Item2);
                        }
                        else if (alias.Success)
                        {
                            string symbol = QualifyProgramSymbol(programSymbols, ts._program, alias.Groups[1].Value);
                            aliasTargets[symbol] = Tuple.Create(ts._program, alias.Groups[2].Value);
                            lastTag = symbol;
                        }
                        else if (decl.Success)
                        {
                            AddTag(QualifyProgramSymbol(programSymbols, ts._program, decl.Groups[1].Value), IoKind.Memory, "");
                        }
                        Match desc = rxDescription.Match(t);
                        if (desc.Success && lastTag != null && bySymbol.TryGetValue(lastTag, out NormalizedTag withDesc) && withDesc.comment == null)
                        {
                            var described = new NormalizedTag(withDesc.deviceAlias, withDesc.apiName, withDesc.ioKind, withDesc.address, withDesc.originalSymbol, FSharpOption<string>.Some(desc.Groups[1].Value));
                            bySymbol[lastTag] = described;
                            tags[tags.IndexOf(withDesc)] = described;
                        }
                        break;
                    }
                    case ParseState.InRoutine r:
                    {
                        if (t.StartsWith("END_ROUTINE", StringComparison.Ordinal))
                        {
                            pous.Add(new ProgramUnitDef(r._program + "." + r._name, ListModule.OfSeq(insts)));
                            insts = new List<IlInstruction>();
                            state = ParseState.NewInProgram(r._program);
                            break;
                        }
                        Match note = rxRungLine.Match(t);
                        if (!note.Success)
                            break;
                        rung++;
                        var names = new FSharpRef<HashSet<string>>(programSymbols.TryGetValue(r._program, out HashSet<string> set) ? set : new HashSet<string>(StringComparer.Ordinal));
                        var qualify = new SymbolQualifier(r._program, names);
                        foreach (Match m in rxRungInstr.Matches(note.Groups[1].Value))
                        {
                            IEnumerable<string> ops = m.Groups[2].Value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Select(qualify.Invoke);
                            insts.Add(new IlInstruction(rung, m.Groups[1].Value.ToUpperInvariant(), ListModule.OfSeq(ops)));
                        }
                        break;
                    }
                    case ParseState.InProgram p:
                        if (t.StartsWith("END_PROGRAM", StringComparison.Ordinal))
                            state = ParseState.TopLevel;
                        else if (t == "TAG" || t.StartsWith("TAG ", StringComparison.Ordinal))
                            state = ParseState.NewTagSection(p._name);
                        else if (rxRoutine.Match(t) is Match rm && rm.Success)
                            state = ParseState.NewInRoutine(p._name, rm.Groups[1].Value);
                        break;
                    default:
                        if (state.IsTopLevel)
                        {
                            if (t == "TAG" || t.StartsWith("TAG ", StringComparison.Ordinal))
                                state = ParseState.NewTagSection("");
                            else if (rxProgram.Match(t) is Match pm && pm.Success)
                                state = ParseState.NewInProgram(pm.Groups[1].Value);
                            else if (t.StartsWith("DATATYPE ", StringComparison.Ordinal))
                                state = ParseState.InDatatype;
                            else if (rxAoi.IsMatch(t) || t.StartsWith("ADD_ON_INSTRUCTION_DEFINITION", StringComparison.Ordinal))
                                state = ParseState.InAoi;
                            else if (t.StartsWith("MODULE ", StringComparison.Ordinal))
                                state = ParseState.InModule;
                        }
                        else if (t.StartsWith("END_DATATYPE", StringComparison.Ordinal) || t.StartsWith("END_ADD_ON_INSTRUCTION_DEFINITION", StringComparison.Ordinal) || t.StartsWith("END_AOI", StringComparison.Ordinal) || t.StartsWith("END_MODULE", StringComparison.Ordinal))
                        {
                            state = ParseState.TopLevel;
                        }
                        break;
                }
            }
            foreach (KeyValuePair<string, Tuple<string, string>> alias in aliasTargets)
            {
                FSharpOption<Tuple<string, IoKind>> resolved = ResolveAliasIo(programSymbols, aliasTargets, bySymbol, alias.Key, SetModule.Empty<string>());
                if (resolved != null)
                    AddTag(alias.Key, resolved.Value.Item2, resolved.Value.Item1);
                else
                    AddTag(alias.Key, IoKind.Memory, "");
            }
            if (tags.Count == 0 && pous.Count == 0)
                return FSharpResult<LsplcParseResult, string>.NewError("L5K 에서 태그와 루틴을 찾지 못했습니다: " + Path.GetFileName(path));
            return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult("AB", panel, ListModule.OfSeq(pous), ListModule.OfSeq(tags), FSharpList<FujiRung>.Empty, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), FSharpList<string>.Empty, 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>()));
        }
    }
}
