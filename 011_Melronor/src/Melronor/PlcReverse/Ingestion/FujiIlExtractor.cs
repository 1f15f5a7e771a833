/*
 * Turns a Fuji station folder into ladder rungs plus warning messages. It reads CROSSREF.CSV when
 * the folder has one, and otherwise reads a CLU stream out of src.st1 and hands its bytes to
 * cluBytesToRungs. Line helpers pull a symbol and the field after it from tab-separated or @BPV
 * lines, and parseSymbol maps ladder glyph text onto LadderOp cases. EmitRung is where a finished
 * rung leaves the parser: it reads the AND/OR groups and pending FB calls held in shared ref
 * cells, appends rungs to the result list, then empties those cells for the next rung. Cells are
 * placed in spreadsheet-style columns by idxToCol and sorted back with columnKey, and the two
 * agree so that columnKey(idxToCol(i)) equals i + 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melronor.PlcReverse.Ingestion {
    /// <summary>Fuji MICREX-SX .st1 IL 추출기. CLU 바이너리에서 IL 텍스트를 찾아 rung으로 변환.</summary>
    public static partial class FujiIlExtractor {

        /// <summary>
        /// Returns the shared separator array with CRLF first, so splitting on it treats a Windows
        /// line break as one break rather than a CR and an LF with an empty line between them.
        /// </summary>
        internal static string[] s_nlSeps =>
            Patterns.Separators.NewlineTokens;

        /// <summary>Fuji 심볼 문자열을 LadderOp으로 파싱.</summary>
        internal static Microsoft.FSharp.Core.FSharpOption<LadderOp> parseSymbol(string sym)
        {
            var s = sym.Trim();
            // A blank or whitespace-only symbol gives None (null is F#'s None), so callers can
            // drop empty cells instead of recording them as unknown.
            if (string.Equals(s, "")) return null;
            if (string.Equals(s, "-| |-")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.Contact);
            if (string.Equals(s, "-|/|-")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.NotContact);
            // Coil glyphs are accepted with or without the inner space, and the negated coil is
            // also accepted without its trailing dash.
            if (Equals(s, "-( )-") || Equals(s, "-()-")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.Coil);
            if (Equals(s, "-(/)-") || Equals(s, "-(/)")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.NegCoil);
            if (string.Equals(s, "-(S)-")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.SetCoil);
            if (string.Equals(s, "-(R)-")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.ResetCoil);
            if (string.Equals(s, "-|P|-")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.RisingContact);
            if (string.Equals(s, "-|N|-")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.FallingContact);
            // Text that matches no fixed glyph but holds a bracket or an equals sign counts as a
            // function-block call.
            if (s.Contains("[") || s.Contains("=")) return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.FbCall);
            // Everything else is kept as Unknown carrying the trimmed text, so unrecognised glyphs
            // still surface rather than vanish.
            return Microsoft.FSharp.Core.FSharpOption<LadderOp>.Some(LadderOp.NewUnknown(s));
        }

        /// <summary>
        /// Reads column letters as a bijective base-26 number, ignoring case and skipping other
        /// characters: "A" is 1, "Z" is 26, and "AB" is 1*26+2 = 28. An empty or letterless string
        /// gives 0.
        /// </summary>
        internal static int columnKey(string col)
        {
            var v = 0;
            foreach (var c in col)
            {
                if (c >= 'A' && c <= 'Z') v = v * 26 + (c - 'A' + 1);
                else if (c >= 'a' && c <= 'z') v = v * 26 + (c - 'a' + 1);
            }
            return v;
        }

        /// <summary>CSV 라인을 파싱 (따옴표, 이스케이프).</summary>
        internal static string[] parseCsvLine(string line)
        {
            var len = line.Length;
            // A line of length n holds at most n + 1 fields, because each field consumes at least
            // one character (its text or its comma) and only a trailing comma adds one more. The
            // array is trimmed to fc at the end.
            var fields = new string[len + 1];
            var fc = 0;
            var i = 0;

            while (i < len)
            {
                // A field that opens with a quote runs to the next lone quote, and a doubled quote
                // inside it stands for one literal quote; for example "a""b",c gives a"b and c.
                if (line[i] == '"')
                {
                    i++;
                    var sb = new StringBuilder(len);
                    var quoted = true;
                    while (quoted && i < len)
                    {
                        if (line[i] == '"')
                        {
                            if (i + 1 < len && line[i + 1] == '"') { sb.Append('"'); i += 2; }
                            else { quoted = false; i++; }
                        }
                        else { sb.Append(line[i]); i++; }
                    }
                    fields[fc] = sb.ToString(); fc++;
                    if (i < len && line[i] == ',') i++;
                }
                else
                {
                    var start = i;
                    while (i < len && line[i] != ',') i++;
                    // An empty slot between two commas yields an empty string, so a,,b gives a,
                    // "", b.
                    fields[fc] = start <= i - 1 ? line.Substring(start, i - start) : string.Empty; fc++;
                    if (i < len) i++;
                }
            }

            // The loop ends on a trailing comma without emitting the field after it, so that field
            // is added here: "a," gives a and "". An empty line returns no fields.
            if (len > 0 && line[len - 1] == ',') { fields[fc] = ""; fc++; }

            var result = new string[fc];
            Array.Copy(fields, 0, result, 0, fc);
            return result;
        }

        /// <summary>탭으로 시작하는 라인 파싱. 탭 구분 심볼 추출.</summary>
        internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> ParseTabbedLine(string line, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Only lines that start with a tab are considered; any other line yields None.
            if (line.Length == 0 || line[0] != '\t') return null;

            var tokens = line.Split('\t');
            var symbol = "";
            var sub = "";
            var found = false;
            var idx = 0;

            // Takes the first token that is non-blank and does not start with '@' as the symbol,
            // and the trimmed token right after it as its companion. For example, "\t@x\tFOO\tBAR"
            // gives ("FOO", "BAR"), and a missing next token leaves the companion empty.
            while (!found && idx < tokens.Length)
            {
                var tok = tokens[idx].Trim();
                if (!string.Equals(tok, "") && tok[0] != '@')
                {
                    symbol = tok;
                    if (idx + 1 < tokens.Length) sub = tokens[idx + 1].Trim();
                    found = true;
                }
                idx++;
            }

            if (string.Equals(symbol, "")) return null;
            return Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>>.Some(Tuple.Create(symbol, sub));
        }

        /// <summary>CLU 행 파싱. 탭 라인 또는 @BPV 라인에서 심볼 추출.</summary>
        internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> parseCluLine(string line)
        {
            // An "@BPV " line carries its symbol in the third tab field and the companion in the
            // fourth. Fewer than three fields, a blank symbol, or a symbol starting with '@' gives
            // None.
            if (line.StartsWith("@BPV ", StringComparison.Ordinal))
            {
                var parts = line.Split('\t');
                if (parts.Length < 3) return null;
                var symbol = parts[2].Trim();
                if (string.Equals(symbol, "") || symbol[0] == '@') return null;
                var sub = (parts.Length >= 4) ? parts[3].Trim() : "";
                return Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>>.Some(Tuple.Create(symbol, sub));
            }
            return ParseTabbedLine(line, null);
        }

        /// <summary>열 인덱스를 Excel 열 이름으로 변환 (0→A, 25→Z, 26→AA).</summary>
        internal static string idxToCol(int i)
        {
            // Indices 0–25 map to one letter. From 26 up, hi picks the first letter and lo the
            // second, so 27 gives hi 0, lo 1, "AB". Only one- or two-letter names are produced,
            // the last being ZZ at 701.
            if (i < 26)
            {
                char c = (char)('A' + i);
                return c.ToString();
            }
            var hi = i / 26 - 1;
            var lo = i % 26;
            char hiCh = (char)('A' + hi);
            char loCh = (char)('A' + lo);
            return hiCh.ToString() + loCh.ToString();
        }

        /// <summary>
        /// Places an AND group's (op, operand) pairs left to right from column A, each marked "IN"
        /// with an empty final field, using the shared IndexedCellFactory instance.
        /// </summary>
        internal static Microsoft.FSharp.Collections.FSharpList<FujiLadderCell> MapGroupToCells(Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>> group)
        {
            return Microsoft.FSharp.Collections.ListModule.MapIndexed<Tuple<LadderOp, string>, FujiLadderCell>(
                IndexedCellFactory.box, group);
        }

        /// <summary>FB 호출 연산들을 셀로 변환.</summary>
        internal static Microsoft.FSharp.Collections.FSharpList<FujiLadderCell> MapFbOpsToCells(Microsoft.FSharp.Collections.FSharpList<string> fbOps, int baseIdx)
        {
            // Callers pass the number of cells placed before these calls on the same rung as the
            // base index: 0, or the contact group's length.
            return Microsoft.FSharp.Collections.ListModule.MapIndexed<string, FujiLadderCell>(
                new FbCellFactory(baseIdx), fbOps);
        }

        /// <summary>DNF 그룹과 대기 중인 FB 호출로 rung을 만든 뒤 상태 초기화.</summary>
        internal static void EmitRung(
            List<FujiRung> result,
            Microsoft.FSharp.Core.FSharpRef<string> currentPou,
            Microsoft.FSharp.Core.FSharpRef<int> emitLine,
            Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>>> dnf,
            Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>>>> orStack,
            Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpList<string>> pendingFbCalls,
            LadderOp op,
            string operand)
        {
            // The pending FB calls are reversed before placement; a list built by prepending holds
            // its newest call first, so reversing restores arrival order.
            var pendingOps = Microsoft.FSharp.Collections.ListModule.Reverse(
                pendingFbCalls.Value);

            // DNF 행으로 Rung 추가
            switch (dnf.Value.Length)
            {
                // With no condition groups, the rung is just the FB cells from index 0, followed
                // by the output at index pendingOps.Length; two FB calls put the output at index
                // 2.
                case 0:
                    AddRung(result, currentPou, emitLine,
                        Microsoft.FSharp.Core.Operators.op_Append(
                            MapFbOpsToCells(pendingOps, 0),
                            Microsoft.FSharp.Collections.FSharpList<FujiLadderCell>.Cons(
                                OutputCell(op, operand, pendingOps.Length),
                                Microsoft.FSharp.Collections.FSharpList<FujiLadderCell>.Empty)));
                    break;
                // With one AND group, a single rung holds contacts, then FB calls, then the
                // output. With 3 contacts and 1 FB call, the contacts take indices 0–2, the FB
                // call 3 and the output 4.
                case 1:
                    var theOne = dnf.Value[0];
                    AddRung(result, currentPou, emitLine,
                        Microsoft.FSharp.Core.Operators.op_Append(
                            MapGroupToCells(theOne),
                            Microsoft.FSharp.Core.Operators.op_Append(
                                MapFbOpsToCells(pendingOps, theOne.Length),
                                Microsoft.FSharp.Collections.FSharpList<FujiLadderCell>.Cons(
                                    OutputCell(op, operand, theOne.Length + pendingOps.Length),
                                    Microsoft.FSharp.Collections.FSharpList<FujiLadderCell>.Empty))));
                    break;
                // With several OR branches, each branch becomes its own rung of contacts only,
                // followed by one more rung holding the FB calls and the output from index 0. One
                // emit therefore adds the branch count + 1 rungs.
                default:
                    // 여러 가지
                    var rungs = dnf.Value;
                    foreach (var group in rungs)
                    {
                        AddRung(result, currentPou, emitLine, MapGroupToCells(group));
                    }
                    AddRung(result, currentPou, emitLine,
                        Microsoft.FSharp.Core.Operators.op_Append(
                            MapFbOpsToCells(pendingOps, 0),
                            Microsoft.FSharp.Collections.FSharpList<FujiLadderCell>.Cons(
                                OutputCell(op, operand, pendingOps.Length),
                                Microsoft.FSharp.Collections.FSharpList<FujiLadderCell>.Empty)));
                    break;
            }

            // Clears the condition groups, the OR stack and the pending FB calls so the next
            // instruction sequence starts a fresh rung. Without this, the next output would repeat
            // these contacts and calls.
            dnf.Value = Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>>.Empty;
            orStack.Value = Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>>>.Empty;
            pendingFbCalls.Value = Microsoft.FSharp.Collections.FSharpList<string>.Empty;
        }

        /// <summary>"BOOL@n" 형식에서 n 추출.</summary>
        internal static Microsoft.FSharp.Core.FSharpOption<int> ParseBoolIndex(string s)
        {
            // The prefix match ignores case, so "bool@12" and "BOOL@12" both give 12. Text after
            // the five-character prefix that is not an integer gives None, as does any string
            // without the prefix.
            if (s.StartsWith("BOOL@", StringComparison.OrdinalIgnoreCase))
            {
                var rest = s.Substring(5);
                if (int.TryParse(rest, out var n))
                    return Microsoft.FSharp.Core.FSharpOption<int>.Some(n);
                return null;
            }
            return null;
        }

        /// <summary>단일 Fuji 스테이션 폴더에서 ladder rung을 추출.</summary>
        public static Tuple<Microsoft.FSharp.Collections.FSharpList<FujiRung>, Microsoft.FSharp.Collections.FSharpList<string>>
            extractFromStation(string stationDir)
        {
            // A station with CROSSREF.CSV is read from that file; only when it is absent does the
            // code fall back to the CLU stream inside src.st1.
            var csvPath = Path.Combine(stationDir, "CROSSREF.CSV");
            if (!File.Exists(csvPath))
            {
                var st1Path = Path.Combine(stationDir, "src.st1");
                var stationName = Path.GetFileName(stationDir);
                var cluOpt = FujiSt1TagExtractor.readSt1Stream(st1Path, "@$@$@$@$.clu");

                // If no CLU stream is found, the method returns no rungs and a single message
                // naming the folder.
                if (cluOpt == null)
                    return Tuple.Create(
                        (Microsoft.FSharp.Collections.FSharpList<FujiRung>)Microsoft.FSharp.Collections.FSharpList<FujiRung>.Empty,
                        (Microsoft.FSharp.Collections.FSharpList<string>)Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                            $"CROSSREF.CSV 없음, src.st1 .clu 미발견: {stationDir}", Microsoft.FSharp.Collections.FSharpList<string>.Empty));

                var cluBytes = cluOpt.Value;
                try
                {
                    var rungs = cluBytesToRungs(cluBytes, stationName);
                    // An empty F# list has a null tail, so this test means parsing succeeded but
                    // produced no rungs, which is reported as a message instead of as a silent
                    // success.
                    if ((object)rungs.TailOrNull == null)
                        return Tuple.Create(
                            (Microsoft.FSharp.Collections.FSharpList<FujiRung>)Microsoft.FSharp.Collections.FSharpList<FujiRung>.Empty,
                            (Microsoft.FSharp.Collections.FSharpList<string>)Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                                $"CROSSREF.CSV 없음, .clu IL rung 0건: {stationDir}", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                    else
                        return Tuple.Create(rungs, (Microsoft.FSharp.Collections.FSharpList<string>)Microsoft.FSharp.Collections.FSharpList<string>.Empty);
                }
                catch (Exception ex)
                {
                    // Any exception while parsing the CLU bytes becomes a message carrying the
                    // exception text, so it does not propagate out of this method.
                    return Tuple.Create(
                        (Microsoft.FSharp.Collections.FSharpList<FujiRung>)Microsoft.FSharp.Collections.FSharpList<FujiRung>.Empty,
                        (Microsoft.FSharp.Collections.FSharpList<string>)Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                            $"CROSSREF.CSV 없음, .clu 파싱 예외 ({stationDir}): {ex.Message}",
                            Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                }
            }

            return ExtractFromCrossref(stationDir, csvPath, null);
        }

        /// <summary>
        /// Function object used by MapGroupToCells: it turns position i and an (op, operand) pair
        /// into a cell in column idxToCol(i). The single instance in box is reused for every call.
        /// </summary>
        internal sealed class IndexedCellFactory : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, Tuple<LadderOp, string>, FujiLadderCell> {
            internal IndexedCellFactory() { }
            public override FujiLadderCell Invoke(int i, Tuple<LadderOp, string> tupledArg)
            {
                var op = tupledArg.Item1;
                var operand = tupledArg.Item2;
                return new FujiLadderCell(
                    FujiIlExtractor.idxToCol(i),
                    op,
                    operand,
                    "IN",
                    "");
            }
            internal static readonly IndexedCellFactory box = new IndexedCellFactory();
        }

        internal sealed partial class FbCellFactory : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, FujiLadderCell> {
            /// <summary>
            /// Offset supplied by MapFbOpsToCells: the number of cells already placed before the FB
            /// calls on the rung.
            /// </summary>
            public int baseIdx;
            internal FbCellFactory(int baseIdx) { this.baseIdx = baseIdx; }
        }

        /// <summary>
        /// Maps an AND group to a new list with a Contact on operand at its end. The input group is
        /// left as it is, since F# lists are immutable.
        /// </summary>
        internal sealed class ContactAppender : Microsoft.FSharp.Core.FSharpFunc<
            Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>,
            Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>> {
            public string operand;
            internal ContactAppender(string operand) { this.operand = operand; }
            public override Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>> Invoke(
                Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>> g)
            {
                return Microsoft.FSharp.Core.Operators.op_Append(g,
                    Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>.Cons(
                        Tuple.Create(LadderOp.Contact, operand),
                        Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>.Empty));
            }
        }

        /// <summary>
        /// Works the same way as ContactAppender but appends a NotContact entry.
        /// </summary>
        internal sealed class NotContactAppender : Microsoft.FSharp.Core.FSharpFunc<
            Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>,
            Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>> {
            public string operand;
            internal NotContactAppender(string operand) { this.operand = operand; }
            public override Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>> Invoke(
                Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>> g)
            {
                return Microsoft.FSharp.Core.Operators.op_Append(g,
                    Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>.Cons(
                        Tuple.Create(LadderOp.NotContact, operand),
                        Microsoft.FSharp.Collections.FSharpList<Tuple<LadderOp, string>>.Empty));
            }
        }

        /// <summary>
        /// Orders cells by the numeric value of their column letters, so Z (26) sorts before AA
        /// (27), whereas plain string comparison would put AA first.
        /// </summary>
        internal static class ColumnKeyComparer {
            internal static int Invoke(FujiLadderCell a, FujiLadderCell b)
            {
                var ia = FujiIlExtractor.columnKey(a.ColumnText);
                var ib = FujiIlExtractor.columnKey(b.ColumnText);
                return ia.CompareTo(ib);
            }
        }

        /// <summary>
        /// Wraps Directory.Exists as an F# function value; Instance is shared, so no new object is
        /// made per use.
        /// </summary>
        internal sealed class DirectoryExistsPredicate : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            internal DirectoryExistsPredicate() { }
            public override bool Invoke(string path)
            {
                return Directory.Exists(path);
            }
            internal static readonly DirectoryExistsPredicate Instance = new DirectoryExistsPredicate();
        }

        /// <summary>
        /// Runs extractFromProject on a freshly created, empty temp folder and returns its messages
        /// as an array.
        /// </summary>
        public static string[] extractFromProjectNoStationTest()
        {
            // The N format gives a GUID of 32 hex digits with no dashes, which makes the folder
            // name unique per call.
            var tmpDir = Path.Combine(Path.GetTempPath(), $"fuji_empty_{Guid.NewGuid():N}");
            var _ = Directory.CreateDirectory(tmpDir);
            try
            {
                var t = extractFromProject(tmpDir);
                return Microsoft.FSharp.Collections.ListModule.ToArray(t.Item2);
            }
            finally
            {
                // Deletion failures are swallowed so that cleanup cannot replace the result, or an
                // exception from the call above, with its own error.
                try { Directory.Delete(tmpDir, true); } catch { }
            }
        }
    }
}
