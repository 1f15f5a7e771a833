using System.Text.RegularExpressions;

namespace Patterns;

/// <summary>
/// 태그 주소·이름에서 사람이 읽기 쉬운 이름을 추론할 때 쓰는 공용 Regex 모음.
/// </summary>
internal static class NamePatterns
{
    // 공백류 시퀀스 단순 일치 — 백트랙 없음
    internal static readonly Regex WhitespaceRun = new(@"\s+", RegexOptions.Compiled);

    // `_` 보존·`가-힣` 보존·`#` 보존하고 나머지 온갖 기호를 제거 — 동적 양화자 없음
    internal static readonly Regex InvalidNameChars = new(@"[^\w가-힣_#]+", RegexOptions.Compiled);

    // `_`이 여러개 연속 — 소거 대상에 `+` 수량자만 있어 백트랙 안전
    internal static readonly Regex RepeatedUnderscores = new(@"_+", RegexOptions.Compiled);

    // 제네릭 P주소 자동 할당 접미 `_P[16진수 4~6자리]$` — 일반 매칭 전용, 백트랙 없음
    internal static readonly Regex TrailingHexSuffix = new(@"_P[0-9A-Fa-f]{4,6}$", RegexOptions.Compiled);

    // `#042` 또는 `#1234` 형식 3~4자리 숫자 추출 — `#\d{3,4}`만 단수로 고정
    internal static readonly Regex HashNumber = new(@"#(\d{3,4})\b", RegexOptions.Compiled);

    // `S20` / `S20_공사명` / `S20.공사명` — 단일 프리픽스로 제한, 백트랙 여지 없음
    internal static readonly Regex StepPrefix = new(
        @"^(S\d{2,3}|ST\d+)(?:[_\.\-/ ]|$)",
        RegexOptions.Compiled | RegexOptions.IgnoreCase
    );

    // `_?` 단수 + `\d{3,4}` 제한 — 백트랙 없음
    internal static readonly Regex UnitNumberPrefix = new(@"^_?(\d{3,4})(?:_| |호기|공정|号機|工程)", RegexOptions.Compiled);

    // `_?` 단수 + `\d{1,2}` 자리수 한정 + 리터럴 리스트 열거 — 백트랙 안전
    internal static readonly Regex ShortUnitNumberPrefix = new(
        @"^_?(\d{1,2})(호기|공정|번기?|号機|工程|番機|号車)",
        RegexOptions.Compiled
    );

    // PLC 주소 형식 태그 프리픽스
    internal static readonly Regex PlcAddressPrefix = new(@"^%[QI][XBWDL]?\d", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    /// <summary>
    /// Matches only a whole string of Y or X followed by hex digits, such as "X1F" or "Y0A0".
    /// Without IgnoreCase a lowercase "x1f" does not match, and any trailing text makes the match
    /// fail.
    /// </summary>
    internal static readonly Regex HexAddress = new(@"^[YX][0-9A-Fa-f]+$", RegexOptions.Compiled);

    // ---------------------------------------------------------------------------
    // 동적 패턴 dictionary cache
    // ---------------------------------------------------------------------------
    internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Regex>
        PatternCacheMain = new(1, 32);
    /// <summary>
    /// Each cache is built with concurrency level 1 and an initial capacity of 32. It still allows
    /// concurrent reads and writes, but it is sized for light write contention.
    /// </summary>
    internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Regex>
        PatternCacheSecondary = new(1, 32);
    internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Regex>
        PatternCacheTertiary = new(1, 32);
    internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Regex>
        PatternCacheQuaternary = new(1, 32);
    /// <summary>
    /// This is a plain static field with no synchronization here. Updates from several threads need
    /// Interlocked to avoid lost increments.
    /// </summary>
    internal static int SharedCounter;
}
