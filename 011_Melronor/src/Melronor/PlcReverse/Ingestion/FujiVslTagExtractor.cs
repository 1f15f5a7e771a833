/*
 * Gathers PLC tag data from an extracted Fuji project in two ways. FujiVslTagExtractor looks under
 * C/C_SX/R for one VSL file per CPU folder and passes each to extractFromVsl. It merges the tags,
 * keeping the first tag for each originalSymbol. CfbReader finds a POE directory, reads
 * tab-separated Address/Symbol rows from every .cfb file in each station subfolder, and merges
 * them into one dictionary where the first address wins. Regexes, VSL candidate names and line
 * separators are built once in the static constructors of PatternHolder and SeparatorHolder.
 */
namespace Melronor.PlcReverse.Ingestion {
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

/// <summary>
/// FujiVslTagExtractor module — 1 関数 = 1 static method。
/// </summary>
[RequireQualifiedAccess]
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class FujiVslTagExtractor {

    /// <summary>VSL ファイルサイズ上限 (50 MB)。</summary>
    [Literal]
    internal const int MaxVslBytes = 52428800;

    /// <summary>
    /// SIMIO 要素: <code>&lt;SIMIO Name="..." DataType="..." AddrOffset="%X..."/&gt;</code>
    /// </summary>
    internal static Regex rxSimio => Patterns.PatternHolder.SimioPattern;

    /// <summary>
    /// FB 인스턴스 prefix 패턴: <code>{inst}_{reg}</code>
    /// </summary>
    internal static Regex rxFbInst => Patterns.PatternHolder.FbInstancePattern;

    // ── hasKorean ─────────────────────────────────────────────────────────────

    /// <summary>
    /// 한글 문자(음절·자모)가 하나라도 있으면 true 를 반환。
    /// </summary>
    internal static Boolean hasKorean(String s) {
        Boolean found = false;
        // The loop condition includes !found, so the scan stops at the first Korean character; an
        // empty string returns false.
        for (Int32 i = 0; i < s.Length && !found; i++) {
            Char c = s[i];
            // The ranges are the Unicode blocks Hangul Syllables, Hangul Jamo, Hangul
            // Compatibility Jamo, and Hangul Jamo Extended-A and Extended-B.
            Boolean isK = (c >= 0xAC00 && c <= 0xD7A3)
                        || (c >= 0x1100 && c <= 0x11FF)
                        || (c >= 0x3130 && c <= 0x318F)
                        || (c >= 0xA960 && c <= 0xA97F)
                        || (c >= 0xD7B0 && c <= 0xD7FF);
            if (isK) found = true;
        }
        return (found);
    }

    /// <summary>`name`을 `(인스턴스 prefix, "_" + 번호)` 튜플로 분리.
    /// `%` 주소나 한글 identifier 는 분리 X — return `(name, "")`.</summary>
    internal static Tuple<String, String> splitDeviceApi(String name) {
        // Addresses such as "%MW10" are returned whole, with an empty suffix.
        if (name.StartsWith("%"))
            return (new Tuple<String, String>(name, ""));
        // The lazy group and the anchored \d+ split at the last underscore that has only digits
        // after it: "Motor_01" gives ("Motor", "_01"), and "A_1_2" gives ("A_1", "_2").
        Match m = rxFbInst.Match(name);
        String inst = m.Groups[1].Value;
        // A prefix that contains Korean is not treated as an instance name, so the whole name is
        // kept.
        if (m.Success && !hasKorean(inst))
            return (new Tuple<String, String>(inst, "_" + m.Groups[2].Value));
        return (new Tuple<String, String>(name, ""));
    }

    // ── s_vslCandidates ──────────────────────────────────────────────────────

    /// <summary>
    /// CPU 디렉토리에서 찾을 VSL 파일 후보 이름 (앞쪽 우선)。
    /// </summary>
    internal static String[] s_vslCandidates => Patterns.PatternHolder.VslCandidateNames;

    // ── ExtractFromCpuDirs ───────────────────────────────────────────────────

    /// <summary>
    /// 각 CPU 디렉토리의 VSL 에서 태그를 추출해 결합 (같은 번지는 첫 등록 보존)。
    /// </summary>
    internal static FSharpResult<NormalizedTag[], String> ExtractFromCpuDirs(List<String> warnings, String[] cpuDirs, Unit unitVar) {
        // Tags are deduplicated by originalSymbol, so a symbol seen in an earlier CPU folder hides
        // later copies.
        HashSet<String> seenAddrs = new HashSet<String>(512);
        List<NormalizedTag> allTags = new List<NormalizedTag>(512);
        List<String> warns = new List<String>(4);

        for (Int32 _i = 0; _i < cpuDirs.Length; _i++) {
            String cpuDir = cpuDirs[_i];
            // TryPick returns the path of the first candidate name that exists in this folder, so
            // the candidate order sets the priority.
            FSharpOption<String> vslOpt =
                ArrayModule.TryPick<String, String>(
                    new VslFileFinder(cpuDir),
                    s_vslCandidates);

            // A folder without a VSL file only adds a local warning and does not stop the other
            // folders.
            if (vslOpt == null) {
                warns.Add($"[FujiVslTagExtractor] VSL 미발견: {Path.GetFileName(cpuDir)}");
                continue;
            }

            String vslPath = vslOpt.Value;

            // The caller's warnings list goes to extractFromVsl, while the per-folder failures
            // here stay in the local warns list.
            FSharpResult<NormalizedTag[], String> fr = extractFromVsl(vslPath, warnings);
            if (fr.IsError) { warns.Add(fr.ErrorValue); continue; }

            NormalizedTag[] tags = fr.ResultValue;
            for (Int32 _j = 0; _j < tags.Length; _j++) {
                NormalizedTag t = tags[_j];
                if (seenAddrs.Add(t.originalSymbol)) allTags.Add(t);
            }
        }

        // Local warns reach the caller only through this error value, and only when no tag was
        // gathered. An empty cpuDirs therefore gives Ok with an empty array.
        if (allTags.Count == 0 && warns.Count > 0)
            return (FSharpResult<NormalizedTag[], String>.NewError(
                    StringModule.Concat("; ", warns)));
        return (FSharpResult<NormalizedTag[], String>.NewOk(allTags.ToArray()));
    }

    /// <summary>`extractedPath/C/C_SX/R/` 하위 CPU 서브디렉토리(이름순)의 VSL 에서 태그 추출.</summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    public static FSharpResult<NormalizedTag[], String> extractFromExtractedRoot(String extractedPath, List<String> warnings) {
        // The path is fixed: extractedPath/C/C_SX/R.
        String cSxRoot = Path.Combine(extractedPath, "C", "C_SX", "R");
        if (!Directory.Exists(cSxRoot)) {
            return (FSharpResult<NormalizedTag[], String>.NewError(
                    "C/C_SX/R 없음: " + extractedPath));
        }

        String[] cpuDirs = Directory.GetDirectories(cSxRoot);
        // Sorting fixes the folder order, and so it fixes which folder's tag wins a duplicate
        // symbol in ExtractFromCpuDirs.
        ArrayModule.SortInPlace(cpuDirs);
        if (cpuDirs.Length == 0) {
            return (FSharpResult<NormalizedTag[], String>.NewError(
                    "C/C_SX/R 하위 CPU 폴더 없음: " + cSxRoot));
        }

        // The null is the unit argument.
        return (ExtractFromCpuDirs(warnings, cpuDirs, null));
    }

    /// <summary>
    /// `cpuDir` 안에 후보 이름의 파일이 있으면 그 경로를 반환。
    /// </summary>
    [Serializable]
    internal sealed class VslFileFinder : FSharpFunc<String, FSharpOption<String>> {

        /// <summary>
        /// This is the folder the candidate names are joined to; it is set once per CPU folder.
        /// </summary>
        public String cpuDir;

        [DebuggerNonUserCode]
        internal VslFileFinder(String cpuDir) {
            this.cpuDir = cpuDir;
        }

        /// <summary>
        /// Returns Some(full path) if the file exists; null is F#'s None, which TryPick skips.
        /// </summary>
        public override FSharpOption<String> Invoke(String n) {
            String p = Path.Combine(cpuDir, n);
            return File.Exists(p) ? FSharpOption<String>.Some(p) : null;
        }
    }
}

} // end of namespace Melronor.PlcReverse.Ingestion
namespace Patterns {

using System;

/// <summary>
/// Holds regexes and the candidate list, built once and shared by the property getters in
/// FujiVslTagExtractor.
/// </summary>
internal static class PatternHolder {

    /// <summary>
    /// SIMIO 要素: <code>&lt;SIMIO Name="..." DataType="..." AddrOffset="%X..."/&gt;</code>
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex SimioPattern;

    /// <summary>
    /// FB 인스턴스 prefix 패턴: <code>{inst}_{reg}</code>
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex FbInstancePattern;

    /// <summary>
    /// VSL 파일 후보 이름。
    /// </summary>
    internal static readonly string[] VslCandidateNames;

    static PatternHolder() {
        // Requires the attributes in the order Name, DataType, AddrOffset. Group 1 captures Name
        // and group 2 captures an AddrOffset that starts with %. DataType is matched but not
        // captured.
        PatternHolder.SimioPattern = new global::System.Text.RegularExpressions.Regex(@"<SIMIO\s+Name=""([^""]*)""\s+DataType=""[^""]*""\s+AddrOffset=""(%[^""]+)""",
                                                        global:: System.Text.RegularExpressions.RegexOptions.Compiled);
        // Group 1 is the instance prefix and group 2 is the trailing digits, without the
        // underscore.
        PatternHolder.FbInstancePattern = new global::System.Text.RegularExpressions.Regex(@"^(.+?)_(\d+)$", global::System.Text.RegularExpressions.RegexOptions.Compiled);
        PatternHolder.VslCandidateNames = ["Global_Variables.VSL", "@$@$@$@$.VSL"];
    }
}

} // end of namespace Patterns
namespace Melronor.PlcReverse.Ingestion {

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

/// <summary>
/// CfbReader module — Fuji POE .cfb 파일 읽기 (1 함수 = 1 static method).
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class CfbReader {

    /// <summary>
    /// 줄바꿈 구분자。
    /// </summary>
    internal static String[] s_nlSeps => Patterns.SeparatorHolder.LineSeparators;

    /// <summary>
    /// station 디렉토리의 모든 `.cfb` 에서 탭 구분 `(Address, Symbol)` 쌍을 읽어 반환。
    /// </summary>
    internal static Tuple<String, String>[] parseStationPairs(String stationDir) {
        // Only the top level of the station folder is searched; sorting makes the row order
        // repeatable.
        String[] files = Directory.GetFiles(stationDir, "*.cfb");
        ArrayModule.SortInPlace(files);

        Int32 nFiles = files.Length;
        // Exceeding the limit throws; readStationWithWarnings turns this into a warning and an
        // empty result.
        if (nFiles > 1000) {
            String _tmsg = $"CFB 파일 수 상한 초과: {nFiles} > 1000";
            throw new Exception(_tmsg);
        }

        if (ArrayModule.IsEmpty(files)) return ([]);

        List<Tuple<String, String>> rows = new List<Tuple<String, String>>(64);

        for (Int32 _i = 0; _i < files.Length; _i++) {
            String path = files[_i];
            String txt = AdapterCommon.decodeFileCp949(path);
            // RemoveEmptyEntries drops blank lines, including the empty piece between the two
            // characters of a CRLF.
            String[] lines = txt.Split(s_nlSeps, StringSplitOptions.RemoveEmptyEntries);

            for (Int32 _j = 0; _j < lines.Length; _j++) {
                String line = lines[_j];
                String[] cols = line.Split('\t');
                // A row needs two non-blank columns, which are trimmed. Columns after the second
                // are ignored, and lines without a tab are skipped.
                if (cols.Length >= 2
                    && !String.IsNullOrWhiteSpace(cols[0])
                    && !String.IsNullOrWhiteSpace(cols[1])) {
                    rows.Add(new Tuple<String, String>(cols[0].Trim(), cols[1].Trim()));
                }
            }
        }

        return (rows.ToArray());
    }

    /// <summary>station 디렉토리의 `.cfb` (탭 구분 `Address`, `Symbol`)를 읽어 dict 반환. 실패 시 경고 후 빈 dict.</summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    public static Dictionary<String, String> readStationWithWarnings(String stationDir, List<String> warnings) {
        // Any exception, such as the file-count limit, a missing folder or a read failure, gives
        // one warning and an empty dictionary instead of a throw.
        try {
            Tuple<String, String>[] pairs = parseStationPairs(stationDir);
            // Rows become Address → Symbol. TryAdd keeps the first symbol for a repeated address
            // and ignores the rest.
            Dictionary<String, String> d = new Dictionary<String, String>(pairs.Length);
            for (Int32 _i = 0; _i < pairs.Length; _i++) {
                Tuple<String, String> _t = pairs[_i];
                String symbol = _t.Item2;
                String address = _t.Item1;
                Boolean _ = d.TryAdd(address, symbol);
            }
            return (d);
        } catch (Exception ex) {
            warnings.Add($"[CfbReader] CSV 파싱 실패 ({stationDir}): {ex.Message}");
            return (new Dictionary<String, String>(0));
        }
    }

    /// <summary>`project_dir` 하위 모든 `.cfb` 읽어 결합한 `Address → Symbol` dict.</summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    public static Dictionary<String, String> readProject(String projectDir, List<String> warnings) {
        // Tried in this order: projectDir/1/2/POE, then projectDir/POE, then projectDir itself.
        String[] candidates = [
            Path.Combine(projectDir, "1", "2", "POE"),
            Path.Combine(projectDir, "POE"),
            projectDir,
        ];

        FSharpOption<String> poeOpt =
            ArrayModule.TryFind<String>(DirectoryExistsCheck.Instance, candidates);

        // If no candidate exists, an empty dictionary is returned and no warning is added.
        if (poeOpt == null) return (new Dictionary<String, String>(0));

        String poe = poeOpt.Value;
        Dictionary<String, String> merged = new Dictionary<String, String>(64);
        String[] stations = Directory.GetDirectories(poe);
        // Stations are read in sorted order, so an address found in an earlier station keeps its
        // symbol in the merged result.
        ArrayModule.SortInPlace(stations);

        Int32 nStations = stations.Length;
        // Unlike the per-station file limit, this exception is not caught here and goes to the
        // caller.
        if (nStations > 1000) {
            String _tmsg = $"CFB station 수 상한 초과: {nStations} > 1000";
            throw new Exception(_tmsg);
        }

        for (Int32 _i = 0; _i < stations.Length; _i++) {
            String st = stations[_i];
            Dictionary<String, String> d = readStationWithWarnings(st, warnings);
            Dictionary<String, String>.Enumerator _e = d.GetEnumerator();
            try {
                while (_e.MoveNext()) {
                    KeyValuePair<String, String> _kv = _e.Current;
                    // TryAdd keeps the first station's symbol when two stations share an address.
                    Boolean _ = merged.TryAdd(_kv.Key, _kv.Value);
                }
            } finally {
                _e.Dispose();
            }
        }

        return (merged);
    }

    /// <summary>
    /// Predicate used by TryFind to choose the first existing POE candidate.
    /// </summary>
    [Serializable]
    internal sealed class DirectoryExistsCheck : FSharpFunc<String, Boolean> {

        [DebuggerNonUserCode]
        internal DirectoryExistsCheck() : base() {}

        public override Boolean Invoke(String path) {
            return (Directory.Exists(path));
        }

        /// <summary>
        /// One shared instance; it holds no state.
        /// </summary>
        internal static readonly DirectoryExistsCheck Instance = new DirectoryExistsCheck();
    }
}

} // end of namespace Melronor.PlcReverse.Ingestion
namespace Patterns {

using System;

internal static class SeparatorHolder {

    /// <summary>
    /// 줄바꿈 구분자。
    /// </summary>
    internal static readonly string[] LineSeparators;

    static SeparatorHolder() {
        // CRLF is listed before the single CR and LF, so a Windows line break splits as one unit.
        SeparatorHolder.LineSeparators = ["\r\n", "\r", "\n"];
    }
}

} // end of namespace Patterns
