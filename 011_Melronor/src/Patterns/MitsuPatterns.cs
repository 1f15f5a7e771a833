/*
 * Defines the anchored, compiled, culture-invariant patterns that MitsuClassifier forwards, one
 * per device-name shape, plus its default Options. Most of them require a fixed prefix and an
 * all-digit or all-hex tail across the whole string. Several shapes overlap, so one name can match
 * more than one pattern.
 */
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;

namespace Patterns;

internal static class MitsuPatterns
{
    /// <summary>
    /// IgnoreCase covers both the prefix letter and the hex digits, so "y1f" matches while "Y1G"
    /// does not.
    /// </summary>
    internal static readonly Regex outputHexRx = new Regex("^Y[0-9A-Fa-f]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex inputHexRx = new Regex("^X[0-9A-Fa-f]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// Case-sensitive and decimal only: "M100" matches, but "m100" and "M1A" do not.
    /// </summary>
    internal static readonly Regex internalRelayRx = new Regex("^M\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex latchRelayRx = new Regex("^L\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex annunciatorRx = new Regex("^F\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex linkRelayRx = new Regex("^B[0-9A-F]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// A dot plus one or two word characters: "D100.F" matches, but "D100.123" does not.
    /// </summary>
    internal static readonly Regex dataBitRx = new Regex("^[DR]\\d+\\.\\w{1,2}$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex wordBitRx = new Regex("^(ZR|SW|SD|W|B|L)\\d+\\.\\w{1,2}$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// SB takes hex digits, while SM and SD take only decimal digits.
    /// </summary>
    internal static readonly Regex systemMemoryRx = new Regex("^(SM\\d+|SB[0-9A-Fa-f]+|SD\\d+)$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// "W100" also satisfies wordHexRx, so the same name can match both patterns.
    /// </summary>
    internal static readonly Regex dataRegisterRx = new Regex("^(D\\d+|R\\d+|ZR\\d+|W\\d+)$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex indexedMemoryRx = new Regex("^[MLBT]\\d+Z\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// Covers every [MLBT] name with a Z or V index, so anything matched by indexedMemoryRx or
    /// indexedValueRx matches here too. Other prefixes work as well, as in "ZR10V3".
    /// </summary>
    internal static readonly Regex indexedBroadRx = new Regex("^(ZR|SD|SW|LB|LW|ST|D|R|W|V|F|L|M|B|T|C|S)\\d+[ZV]\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex indexRegisterRx = new Regex("^Z\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex systemAlarmRx = new Regex("^SA\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex indexValueRx = new Regex("^V\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex indexedValueRx = new Regex("^[MLBT]\\d+V\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex stepRx = new Regex("^S\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex globalRx = new Regex("^G\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex systemWordHexRx = new Regex("^SW[0-9A-Fa-f]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex latchBitHexRx = new Regex("^LB[0-9A-Fa-f]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex latchWordHexRx = new Regex("^LW[0-9A-Fa-f]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex wordHexRx = new Regex("^W[0-9A-Fa-f]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// Whole-string anchoring keeps the alternatives apart: "TS5" matches through TS, while "ST5"
    /// fails here and matches stepRelayRx instead.
    /// </summary>
    internal static readonly Regex timerRx = new Regex("^(T|TS|TC|TN|LT|LTS|LTC|LTN|LST)\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex counterRx = new Regex("^(C|CS|CC|CN|LC)\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex stepRelayRx = new Regex("^(ST|STS|STC|STN)\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// Arguments in constructor order: series "Q", hex I/O on, and output and input offsets both 0.
    /// </summary>
    internal static readonly MitsuClassifier.Options defaultOptions = new MitsuClassifier.Options("Q", true, 0, 0);
}
