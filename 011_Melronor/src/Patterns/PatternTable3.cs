/*
 * Holds the compiled, culture-invariant regular expressions and the default Options that
 * SiemensClassifier reads. Each is created once as a static field and shared by every call.
 */
using System;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;

namespace Patterns
{
    internal static class PatternTable3
    {
        internal static readonly Regex SiemensOutRegex = new Regex("^Q\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        internal static readonly Regex SiemensInRegex = new Regex("^I\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        internal static readonly Regex IecOutRegex = new Regex("^%Q[XBWDL]?\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        internal static readonly Regex IecInRegex = new Regex("^%I[XBWDL]?\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Unanchored, so ".DQ." or ".AQ." anywhere in the name matches; the input pattern below
        /// looks for ".DI." or ".AI.".
        /// </summary>
        internal static readonly Regex DbOutRegex = new Regex("\\.[DA]Q\\.", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        internal static readonly Regex DbInRegex = new Regex("\\.[DA]I\\.", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Four alternatives: IEC memory such as %MW10; L followed only by digits, such as L12; a
        /// quote then L and a digit; or the whole word DB followed later by .MD., .MW. or .MX..
        /// </summary>
        internal static readonly Regex MemoryRegex = new Regex("^%M[BWDLX]?\\d|^L\\d+$|^\"L\\d|\\bDB\\b.*\\.(MD|MW|MX)\\.", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        internal static readonly SiemensClassifier.Options DefaultOptions = new SiemensClassifier.Options(Array.Empty<string>(), Array.Empty<string>(), true);
    }
}
