using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Ingestion
{
    /// <summary>
    /// Fuji MICREX-SX/SPH 스테이션 폴더 (CROSSREF.CSV / src.st1) 어댑터.
    /// </summary>
    public static partial class FujiPlcAdapter
    {
        /// <summary>FB 인스턴스형 이름(예: "EQ_LOAD_1") 정규식.</summary>
        internal static Regex rxFbInstance => FujiPatterns.InstanceRegex;

        /// <summary>한글 문자 존재 검출</summary>
        internal static bool hasKorean(string s)
        {
            // The ranges cover Hangul syllables, Jamo, compatibility Jamo and Jamo Extended-A/B.
            // An empty string returns false.
            foreach (char ch in s)
                if   ((ch >= 0xAC00 && ch <= 0xD7A3)
                   || (ch >= 0x1100 && ch <= 0x11FF)
                   || (ch >= 0x3130 && ch <= 0x318F)
                   || (ch >= 0xA960 && ch <= 0xA97F)
                   || (ch >= 0xD7B0 && ch <= 0xD7FF))
                    return true;
            return false;
        }

        /// <summary>"EQ_LOAD_1" → ("EQ_LOAD", "_1") 분해. %M/%Q/%I 주소는 그대로 둔다.</summary>
        internal static Tuple<string, string> splitDeviceApi(string name)
        {
            // The prefix test is ordinal and case-sensitive, so "%m1" is not exempt and may be
            // split.
            if (name.StartsWith("%M") || name.StartsWith("%Q") || name.StartsWith("%I"))
                return Tuple.Create(name, "");
            // The lazy group with '$' splits at the last underscore followed only by digits.
            // Example: "A_1_2" gives ("A_1", "_2"). A name with no such suffix is returned
            // unchanged.
            var m = rxFbInstance.Match(name);
            // A base name containing Hangul is never split, even if it ends in "_N".
            if (m.Success && !hasKorean(m.Groups[1].Value))
                return Tuple.Create(m.Groups[1].Value, "_" + m.Groups[2].Value);
            return Tuple.Create(name, "");
        }

        /// <summary>
        /// Fuji 스테이션 폴더를 파싱한다.
        /// CROSSREF.CSV 와 src.st1 이 모두 없으면 오류를 반환한다.
        /// </summary>
        public static FSharpResult<LsplcParseResult, string> parseStation(string stationDir)
        {
            var csv = Path.Combine(stationDir, "CROSSREF.CSV");
            bool hasCsv = File.Exists(csv);
            // Either file alone is enough. Only when both are missing is the folder rejected.
            if (!hasCsv && !File.Exists(Path.Combine(stationDir, "src.st1")))
                return FSharpResult<LsplcParseResult, string>.NewError($"CROSSREF.CSV/src.st1 모두 없음: {stationDir}");

            // hasCsv is passed along so the CSV file is not checked again.
            return parseStationFolder(stationDir, csv, hasCsv, null);
        }

        /// <summary>
        /// 비동기 버전. 파싱을 백그라운드 Task 에서 실행한다.
        /// </summary>
        public static FSharpAsync<FSharpResult<LsplcParseResult, string>> parseProjectAsync(string path) =>
            ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new ParseProjectAsyncFunc(path));

        /// <summary>IPlcAdapter factory.</summary>
        public static IPlcAdapter create() => new FujiAdapter();
    }
}

namespace Patterns
{
    /// <summary>Fuji 어댑터용 `{name}_{N}` 정규식과 줄 구분자.</summary>
    internal static class FujiPatterns
    {
        internal static readonly Regex InstanceRegex;

        internal static readonly string[] LineBreaks;

        static FujiPatterns()
        {
            // The pattern needs at least one char before the underscore, so "_5" does not match.
            FujiPatterns.InstanceRegex = new Regex("^(.+?)_(\\d+)$", RegexOptions.Compiled);
            // "\r\n" is listed before "\r" so that a CRLF pair counts as a single break, not two.
            FujiPatterns.LineBreaks = new string[3] { "\r\n", "\r", "\n" };
        }
    }
}
