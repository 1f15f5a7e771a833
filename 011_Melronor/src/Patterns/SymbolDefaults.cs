using System.Text.RegularExpressions;
using Melronor.PlcReverse.Mapper;

namespace Patterns;

// 심볼 파서가 공유하는 정규식과 빈 결과값. 1회만 만든다.
internal static class SymbolDefaults {
    // 숫자 FB 인스턴스(#201_10M)
    internal static readonly Regex FlowNumericPattern =
        new Regex(@"^#?(\d{3,4})(?:_|$)", RegexOptions.Compiled);

    // Sxx_ 스테이션(S62_...)
    internal static readonly Regex FlowStationPattern =
        new Regex(@"^(S\d+)(?:_|$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// One shared instance is returned for every empty input; it holds "" in every field, not null,
    /// so the field comparisons never see null from it.
    /// </summary>
    internal static readonly SymbolParser.Parsed EmptyParsed = new SymbolParser.Parsed("", "", "", "", "", "");
}
