/*
 * Checks a TIA Portal Openness export folder before handing it to parseExportFolder. It also
 * defines small string and XML helpers and the regex tables for STEP 7 text sources. parseProject
 * first checks that the folder exists, then uses SiemensVendor.isTiaExportFolder to confirm it
 * holds both 'PLC tags' and 'Program blocks'. Either failure returns an F# Error result with its
 * own message. SourceTextPatterns builds its patterns once in a static constructor; most are
 * case-insensitive and anchored to a whole trimmed line.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Ingestion
{
    /// <summary>
    /// Siemens TIA Portal Openness XML adapter.
    ///
    /// 입력: 사용자가 TIA Portal 에서 PLC 우클릭 → Export sources (Openness 사용) 한 폴더.
    /// 구조:
    ///   {folder}/
    ///     PLC tags/
    ///     Program blocks/
    /// </summary>
    public static partial class SiemensTiaAdapter
    {
        /// <summary>처리할 XML 파일 수 상한.</summary>
        [Literal]
        internal const int MaxXmlFiles = 10_000;

        /// <summary>공백 / 하이픈 구분자.</summary>
        internal static char[] s_spaceHyphen => SpaceHyphenChars.SpaceHyphenChars2;

        /// <summary>XML 요소의 로컬 이름을 비교하는 소형 헬퍼.</summary>
        internal static bool isElem(XElement e, string name) =>
            string.Equals(e.Name.LocalName, name);

        /// <summary>
        /// idx 위치의 문자를 기준으로 앞/뒤 부분 문자열을 안전하게 잘라낸다.
        /// <para>
        /// 반환: (left, right). 범위 밖이면 빈 문자열을 반환.
        /// </para>
        /// </summary>
        internal static Tuple<string, string> SplitAroundIndex(string n, int idx, Unit unitVar)
        {
            // The left end is clamped to the last character, so an idx past the end gives the
            // whole string as left; for example, n "ABC" with idx 10 gives leftLast 2 and left
            // "ABC".
            int leftLast = idx - 1 < n.Length ? idx - 1 : n.Length - 1;
            int leftCount = leftLast + 1;
            // An idx of 0 or below makes leftCount 0 or less, giving an empty left.
            string left = leftCount <= 0 ? string.Empty : n.Substring(0, leftCount);

            // The character at idx itself is dropped: "AB-CD" with idx 2 yields ("AB", "CD"). A
            // negative idx clamps rightStart to 0, so right becomes the whole string.
            int rightStart = Math.Max(idx + 1, 0);
            int rightEnd = n.Length - 1;
            // Right is empty when idx is at or past the last character, or when n is empty.
            string right = rightEnd < rightStart ? string.Empty :
                n.Substring(rightStart, rightEnd - rightStart + 1);

            return Tuple.Create(left, right);
        }

        /// <summary>
        /// TIA Openness export 폴더를 파싱한다.
        /// 폴더가 없거나 'PLC tags' · 'Program blocks' 폴더가 없으면 오류를 반환한다.
        /// </summary>
        public static FSharpResult<LsplcParseResult, string> parseProject(string folder)
        {
            // Existence is checked first so that a missing folder gets its own message instead of
            // the not-a-TIA-project one.
            if (!Directory.Exists(folder))
                return FSharpResult<LsplcParseResult, string>.NewError($"폴더가 존재하지 않습니다: {folder}");
            if (!SiemensVendor.isTiaExportFolder(folder))
                return FSharpResult<LsplcParseResult, string>.NewError(
                    "Siemens TIA 프로젝트가 아닙니다 (PLC tags · Program blocks 폴더 필요)");

            return parseExportFolder(folder, null);
        }
    }
}

namespace Patterns
{
    internal static class SpaceHyphenChars
    {
        internal static readonly char[] SpaceHyphenChars2;

        static SpaceHyphenChars()
        {
            // Backing array for s_spaceHyphen; every read returns this same array instance.
            SpaceHyphenChars.SpaceHyphenChars2 = new char[2] { ' ', '-' };
        }
    }

    /// <summary>STEP 7 텍스트 source (.awl / .scl) 파싱용 정규식과 구분자.</summary>
    internal static class SourceTextPatterns
    {
        internal static readonly char[] StatementSeparators;
        internal static readonly Regex BlockHeaderRegex;
        internal static readonly Regex BlockEndRegex;
        internal static readonly Regex TitleRegex;
        internal static readonly Regex VersionRegex;
        internal static readonly Regex NameRegex;
        internal static readonly Regex SectionStartRegex;
        internal static readonly Regex SectionEndRegex;
        internal static readonly Regex StructStartRegex;
        internal static readonly Regex VariableDeclRegex;
        internal static readonly Regex BeginRegex;
        internal static readonly Regex NetworkRegex;
        internal static readonly Regex NonIdentifierRegex;
        internal static readonly Regex WhitespaceRegex;
        internal static readonly Regex BlockTypeRegex;
        internal static readonly Regex InstructionRegex;
        internal static readonly char[] LineSeparators;

        static SourceTextPatterns()
        {
            // The block, section and instruction patterns ignore case. NonIdentifierRegex and
            // WhitespaceRegex use Compiled only, so their character classes alone decide what
            // matches.
            const RegexOptions ci = RegexOptions.IgnoreCase | RegexOptions.Compiled;

            StatementSeparators = new char[3] { ';', ' ', '\t' };
            // Matches a whole header line such as "FUNCTION_BLOCK FB 10" or "FUNCTION FC 5 :
            // VOID", capturing the keyword, the block kind and the number.
            BlockHeaderRegex = new Regex("^(TYPE|DATA_BLOCK|FUNCTION_BLOCK|FUNCTION|ORGANIZATION_BLOCK)\\s+(UDT|DB|FB|FC|OB|SFC|SFB)\\s+(\\d+)\\s*(?::\\s*VOID)?\\s*$", ci);
            BlockEndRegex = new Regex("^END_(TYPE|DATA_BLOCK|FUNCTION_BLOCK|FUNCTION|ORGANIZATION_BLOCK)\\s*$", ci);
            TitleRegex = new Regex("^TITLE\\s*=\\s*(.*)$", ci);
            VersionRegex = new Regex("^VERSION\\s*:\\s*([\\d\\.]+)\\s*$", ci);
            // Surrounding quotes are optional and left out of the capture: NAME : 'Motor' captures
            // Motor.
            NameRegex = new Regex("^NAME\\s*:\\s*['\"]?([^'\"]+)['\"]?\\s*$", ci);
            SectionStartRegex = new Regex("^(STRUCT|VAR_INPUT|VAR_OUTPUT|VAR_IN_OUT|VAR_TEMP|VAR_STAT|VAR)\\s*$", ci);
            // An optional trailing semicolon is allowed, as in "END_VAR;".
            SectionEndRegex = new Regex("^END_(STRUCT|VAR|VAR_INPUT|VAR_OUTPUT|VAR_IN_OUT|VAR_TEMP|VAR_STAT)\\s*;?\\s*$", ci);
            // Matches a nested struct member such as "Pos : STRUCT // axis", capturing the name
            // and an optional comment.
            StructStartRegex = new Regex("^([A-Za-z_][A-Za-z0-9_]*)\\s*:\\s*STRUCT\\s*(?://\\s*(.*))?$", ci);
            // For "Speed : INT := 10; // rpm", this yields name Speed, dtype INT, init 10 and
            // comment rpm. The lazy dtype and init stop before the optional := and the required
            // semicolon.
            VariableDeclRegex = new Regex("^(?<name>[A-Za-z_][A-Za-z0-9_]*)\\s*:\\s*(?<dtype>[^;:=]+?)(?:\\s*:=\\s*(?<init>[^;]+?))?\\s*;\\s*(?://\\s*(?<comment>.*))?\\s*$", ci);
            BeginRegex = new Regex("^BEGIN\\s*$", ci);
            NetworkRegex = new Regex("^NETWORK\\s*$", ci);
            NonIdentifierRegex = new Regex("[^A-Za-z0-9_]", RegexOptions.Compiled);
            WhitespaceRegex = new Regex("\\s+", RegexOptions.Compiled);
            // Unanchored and bounded by \b, so it finds a header such as "FUNCTION_BLOCK FB 12"
            // anywhere in a text. FUNCTION(_BLOCK)? with F[BC] covers both function blocks and
            // functions.
            BlockTypeRegex = new Regex("\\b(TYPE\\s+UDT|DATA_BLOCK\\s+DB|FUNCTION(_BLOCK)?\\s+F[BC]|ORGANIZATION_BLOCK\\s+OB)\\s+\\d+", ci);
            // op must start with a letter or '=', so "= Q 0.0;" gives op "=" and args "Q 0.0". A
            // trailing // comment is kept out of args.
            InstructionRegex = new Regex("^\\s*(?<op>[A-Z=][A-Z_]*)\\s*(?<args>[^;]*?)\\s*;?\\s*(?://.*)?$", ci);
            // Only '\n' is a separator, so a CRLF line keeps its '\r'. Patterns that end in \s*$
            // still match such a line.
            LineSeparators = new char[1] { '\n' };
        }
    }
}
