using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;

namespace Patterns;

internal static class FujiPatterns2
{
    /// <summary>
    /// Only the start is anchored, so "%QX0.1" matches once the first digit is seen.
    /// </summary>
    internal static readonly Regex OutputRelayRx = new Regex("^%Q[XBWDL]?\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex InputRelayRx = new Regex("^%I[XBWDL]?\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex InternalRelayRx = new Regex("^_M_\\d+", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly Regex MemoryRx = new Regex("^%M[BWDLX]?\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    internal static readonly FujiClassifier.Options FujiOptions = new FujiClassifier.Options("SPH", "_M_");
}
