using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class FujiIlExtractor
    {
        /// <summary>Adds one rung at the next line number of the current POU.</summary>
        internal static void AddRung(List<FujiRung> result, FSharpRef<string> currentPou, FSharpRef<int> emitLine, FSharpList<FujiLadderCell> cells)
        {
            emitLine.contents++;
            result.Add(new FujiRung(currentPou.contents, emitLine.contents, cells));
        }

        /// <summary>The output cell placed at column index idx.</summary>
        internal static FujiLadderCell OutputCell(LadderOp op, string operand, int idx)
        {
            return new FujiLadderCell(idxToCol(idx), op, operand, "OUT", "");
        }

        internal sealed partial class FbCellFactory
        {
            /// <summary>The i-th pending FB call as a block cell at column baseIdx + i.</summary>
            public override FujiLadderCell Invoke(int i, string fbText)
            {
                return new FujiLadderCell(idxToCol(baseIdx + i), LadderOp.FbCall, fbText, "", "");
            }
        }

        /// <summary>
        /// The IL of a .clu stream (parseCluLine: mnemonic, operand) as ladder rows. Contacts
        /// build an OR of AND groups (LD/LDN start, AND/ANDN extend every group, OR/ORN add a
        /// group, "AND(" / "OR(" ... ")" nest); ST/STN/S/R emit the rung (EmitRung), with the
        /// same condition kept for outputs that follow directly; CAL and other calls wait as FB
        /// cells of the next rung.
        /// </summary>
        internal static FSharpList<FujiRung> cluBytesToRungs(byte[] cluBytes, string stationName)
        {
            AdapterCommon.ensureProvider();
            string text;
            try { text = Encoding.GetEncoding(949).GetString(cluBytes); }
            catch (ArgumentException) { text = Encoding.UTF8.GetString(cluBytes); }
            var result = new List<FujiRung>();
            var pou = new FSharpRef<string>(stationName);
            var line = new FSharpRef<int>(0);
            var empty = FSharpList<FSharpList<Tuple<LadderOp, string>>>.Empty;
            var dnf = new FSharpRef<FSharpList<FSharpList<Tuple<LadderOp, string>>>>(empty);
            var orStack = new FSharpRef<FSharpList<FSharpList<FSharpList<Tuple<LadderOp, string>>>>>(FSharpList<FSharpList<FSharpList<Tuple<LadderOp, string>>>>.Empty);
            var modes = new Stack<string>();
            var pendingFb = new FSharpRef<FSharpList<string>>(FSharpList<string>.Empty);
            FSharpList<FSharpList<Tuple<LadderOp, string>>> lastCond = empty;
            FSharpList<FSharpList<Tuple<LadderOp, string>>> Single(LadderOp op, string x) =>
                FSharpList<FSharpList<Tuple<LadderOp, string>>>.Cons(FSharpList<Tuple<LadderOp, string>>.Cons(Tuple.Create(op, x), FSharpList<Tuple<LadderOp, string>>.Empty), empty);
            foreach (string raw in text.Split(s_nlSeps, StringSplitOptions.RemoveEmptyEntries))
            {
                FSharpOption<Tuple<string, string>> parsed = parseCluLine(raw);
                if (parsed == null)
                    continue;
                string op = parsed.Value.Item1.ToUpperInvariant();
                string x = parsed.Value.Item2;
                switch (op)
                {
                    case "LD": dnf.contents = Single(LadderOp.Contact, x); break;
                    case "LDN": dnf.contents = Single(LadderOp.NotContact, x); break;
                    case "AND": dnf.contents = ListModule.Map(new ContactAppender(x), dnf.contents); break;
                    case "ANDN": dnf.contents = ListModule.Map(new NotContactAppender(x), dnf.contents); break;
                    case "OR": dnf.contents = ListModule.Append(dnf.contents, Single(LadderOp.Contact, x)); break;
                    case "ORN": dnf.contents = ListModule.Append(dnf.contents, Single(LadderOp.NotContact, x)); break;
                    case "AND(":
                    case "OR(":
                        orStack.contents = FSharpList<FSharpList<FSharpList<Tuple<LadderOp, string>>>>.Cons(dnf.contents, orStack.contents);
                        modes.Push(op);
                        dnf.contents = string.IsNullOrWhiteSpace(x) ? empty : Single(LadderOp.Contact, x);
                        break;
                    case ")":
                        if (orStack.contents.IsEmpty)
                            break;
                        FSharpList<FSharpList<Tuple<LadderOp, string>>> outer = orStack.contents.Head;
                        orStack.contents = orStack.contents.Tail;
                        dnf.contents = modes.Pop() == "OR("
                            ? ListModule.Append(outer, dnf.contents)
                            : ListModule.OfSeq(outer.SelectMany(a => dnf.contents.Select(b => ListModule.Append(a, b))));
                        break;
                    case "ST":
                    case "STN":
                    case "S":
                    case "R":
                        if (dnf.contents.IsEmpty)
                            dnf.contents = lastCond;
                        lastCond = dnf.contents;
                        LadderOp outOp = op == "ST" ? LadderOp.Coil : op == "STN" ? LadderOp.NegCoil : op == "S" ? LadderOp.SetCoil : LadderOp.ResetCoil;
                        EmitRung(result, pou, line, dnf, orStack, pendingFb, outOp, x);
                        modes.Clear();
                        break;
                    default:
                        if (op.StartsWith("CAL", StringComparison.Ordinal) || op.Contains("["))
                            pendingFb.contents = FSharpList<string>.Cons(string.IsNullOrWhiteSpace(x) ? op : x, pendingFb.contents);
                        break;
                }
            }
            return ListModule.OfSeq(result);
        }

        /// <summary>
        /// CROSSREF.CSV. Its column layout is not known here, so the station's rungs are not read
        /// from it: the result is empty with a CAPABILITY_UNSUPPORTED message (the .clu route of
        /// extractFromStation is used only when the CSV is absent).
        /// </summary>
        internal static Tuple<FSharpList<FujiRung>, FSharpList<string>> ExtractFromCrossref(string stationDir, string csvPath, Unit unitVar)
        {
            return Tuple.Create(FSharpList<FujiRung>.Empty, FSharpList<string>.Cons($"CAPABILITY_UNSUPPORTED: CROSSREF.CSV 래더 열 구성을 해석하지 못했습니다: {stationDir}", FSharpList<string>.Empty));
        }

        /// <summary>
        /// Every station folder of a project (a folder holding CROSSREF.CSV or src.st1), in path
        /// order, through extractFromStation; rungs and messages are concatenated.
        /// </summary>
        public static Tuple<FSharpList<FujiRung>, FSharpList<string>> extractFromProject(string projectDir)
        {
            string[] stations = Directory.GetDirectories(projectDir, "*", SearchOption.AllDirectories)
                .Prepend(projectDir)
                .Where(d => File.Exists(Path.Combine(d, "CROSSREF.CSV")) || File.Exists(Path.Combine(d, "src.st1")))
                .OrderBy(d => d, StringComparer.Ordinal).ToArray();
            if (stations.Length == 0)
                return Tuple.Create(FSharpList<FujiRung>.Empty, FSharpList<string>.Cons($"스테이션 폴더(CROSSREF.CSV / src.st1) 없음: {projectDir}", FSharpList<string>.Empty));
            var rungs = new List<FujiRung>();
            var messages = new List<string>();
            foreach (string s in stations)
            {
                Tuple<FSharpList<FujiRung>, FSharpList<string>> r = extractFromStation(s);
                rungs.AddRange(r.Item1);
                messages.AddRange(r.Item2);
            }
            return Tuple.Create(ListModule.OfSeq(rungs), ListModule.OfSeq(messages));
        }
    }

    public static partial class FujiVslTagExtractor
    {
        /// <summary>
        /// The SIMIO declarations of a VSL file (rxSimio: name, %-address) as tags; direction from
        /// the address (%I input, %Q output, else memory). Oversized or unreadable files are errors.
        /// </summary>
        internal static FSharpResult<NormalizedTag[], string> extractFromVsl(string vslPath, List<string> warnings)
        {
            long size = new FileInfo(vslPath).Length;
            if (size > MaxVslBytes)
                return FSharpResult<NormalizedTag[], string>.NewError($"VSL 파일이 너무 큽니다 ({size / 1048576} MB > {MaxVslBytes / 1048576} MB): {vslPath}");
            string text;
            try { text = AdapterCommon.decodeFileCp949(vslPath); }
            catch (Exception ex) { return FSharpResult<NormalizedTag[], string>.NewError($"VSL 읽기 실패 ({Path.GetFileName(vslPath)}): {ex.Message}"); }
            var tags = new List<NormalizedTag>();
            foreach (System.Text.RegularExpressions.Match m in rxSimio.Matches(text))
            {
                string name = m.Groups[1].Value.Trim();
                string addr = m.Groups[2].Value.Trim();
                if (name.Length == 0)
                    continue;
                IoKind kind = addr.StartsWith("%I", StringComparison.OrdinalIgnoreCase) ? IoKind.In : addr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase) ? IoKind.Out : IoKind.Memory;
                Tuple<string, string> split = splitDeviceApi(name);
                tags.Add(new NormalizedTag(split.Item1, split.Item2, kind, addr, name, null));
            }
            return FSharpResult<NormalizedTag[], string>.NewOk(tags.ToArray());
        }
    }

    public static partial class FujiPlcAdapter
    {
        private static LsplcParseResult BuildResult(string name, FSharpList<FujiRung> rungs, IEnumerable<NormalizedTag> tags, Dictionary<string, string> fbMap, IEnumerable<string> messages)
        {
            var pous = rungs.Select(r => r.PouText).Distinct().Select(p => new ProgramUnitDef(p, FSharpList<IlInstruction>.Empty));
            return new LsplcParseResult("FUJI", name, ListModule.OfSeq(pous), ListModule.OfSeq(tags), rungs, fbMap, ListModule.OfSeq(messages), 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>());
        }

        /// <summary>
        /// One station folder: its ladder rows (FujiIlExtractor.extractFromStation), the global
        /// tags of its src.st1 and the FB instance map of its .cfb files.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> parseStationFolder(string stationDir, string csv, bool hasCsv, Unit unitVar)
        {
            var warnings = new List<string>();
            Tuple<FSharpList<FujiRung>, FSharpList<string>> rungs = FujiIlExtractor.extractFromStation(stationDir);
            warnings.AddRange(rungs.Item2);
            var tags = new List<NormalizedTag>();
            string st1 = Path.Combine(stationDir, "src.st1");
            if (File.Exists(st1))
            {
                FSharpResult<NormalizedTag[], string> t = FujiSt1TagExtractor.extractFromSt1(st1, warnings);
                if (t.IsOk) tags.AddRange(t.ResultValue); else warnings.Add(t.ErrorValue);
            }
            Dictionary<string, string> fbMap = CfbReader.readStationWithWarnings(stationDir, warnings);
            if (rungs.Item1.IsEmpty && tags.Count == 0)
                return FSharpResult<LsplcParseResult, string>.NewError(string.Join("; ", warnings.DefaultIfEmpty($"래더와 태그를 찾지 못했습니다: {stationDir}")));
            return FSharpResult<LsplcParseResult, string>.NewOk(BuildResult(Path.GetFileName(stationDir), rungs.Item1, tags, fbMap, warnings));
        }

        /// <summary>
        /// An extracted project folder: the ladder rows of every station, the global tags from the
        /// VSL files (else from the src.st1 files) under C/C_SX/R, and the FB instance map of all
        /// .cfb files.
        /// </summary>
        public static FSharpResult<LsplcParseResult, string> parseProject(string folder)
        {
            if (!Directory.Exists(folder))
                return FSharpResult<LsplcParseResult, string>.NewError($"폴더가 존재하지 않습니다: {folder}");
            var warnings = new List<string>();
            Tuple<FSharpList<FujiRung>, FSharpList<string>> rungs = FujiIlExtractor.extractFromProject(folder);
            warnings.AddRange(rungs.Item2);
            FSharpResult<NormalizedTag[], string> tags = FujiVslTagExtractor.extractFromExtractedRoot(folder, warnings);
            if (tags.IsError)
            {
                warnings.Add(tags.ErrorValue);
                tags = FujiSt1TagExtractor.extractFromExtractedRoot(folder, warnings);
                if (tags.IsError) warnings.Add(tags.ErrorValue);
            }
            NormalizedTag[] tagArray = tags.IsOk ? tags.ResultValue : Array.Empty<NormalizedTag>();
            if (rungs.Item1.IsEmpty && tagArray.Length == 0)
                return FSharpResult<LsplcParseResult, string>.NewError(string.Join("; ", warnings));
            return FSharpResult<LsplcParseResult, string>.NewOk(BuildResult(new DirectoryInfo(folder).Name, rungs.Item1, tagArray, CfbReader.readProject(folder, warnings), warnings));
        }
    }
}
