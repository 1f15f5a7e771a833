/*
 * Holds the shared regexes and default options that RockwellClassifier reads; each regex is built
 * once and matches case-insensitively and culture-invariantly.
 */
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;

namespace Patterns;

internal static class ClassifierPatterns
{
    /// <summary>
    /// Needs a base of at least two word characters, then either a B_ member or a nested member
    /// starting with SOL, OUT, CMD, DRV, RUN or LAMP, e.g. "Pump01.M1.RUN_FWD".
    /// </summary>
    internal static readonly Regex AbDotOutPattern =
        new Regex(@"^[A-Za-z_]\w+\.(B_[A-Z0-9_]+|[A-Z][A-Z0-9_]*\.(SOL|OUT|CMD|DRV|RUN|LAMP)[A-Z0-9_]*)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    internal static readonly Regex AbDotInPattern =
        new Regex(@"^[A-Za-z_]\w+\.(P_[A-Z0-9_]+|LS_[A-Z0-9_]+)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    // 주소형 ( %QW12.3 / Local:1:O.Data ) — Studio 5000 I/O 주소
    internal static readonly Regex IecOutPattern = new Regex(@"^%Q[XBWDL]?\d", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    internal static readonly Regex IecInPattern = new Regex(@"^%I[XBWDL]?\d", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    internal static readonly Regex LocalIoOutPattern = new Regex(@"^Local:\d+:O\.", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    internal static readonly Regex LocalIoInPattern = new Regex(@"^Local:\d+:I\.", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    internal static readonly RockwellClassifier.Options DefaultOptions =
        new RockwellClassifier.Options(new[] { "B_" }, new[] { "P_", "LS_" }, "Tag");
}
