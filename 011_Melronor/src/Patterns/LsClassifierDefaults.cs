/*
 * Holds the compiled regular expressions and the default Options that LsClassifier exposes through
 * static properties, all built once at type initialisation. The two % patterns and iecMemPattern
 * are anchored only at the start, the others at both ends. defaultOpts, declared last, holds an
 * empty slot list and three empty dictionaries, so getSymbol returns an empty string for every bit
 * under the defaults.
 */
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;

namespace Patterns;

internal static class LsClassifierDefaults
{
    internal static readonly Regex iecOutPattern = new Regex("^%Q[XBWDL]?\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    internal static readonly Regex iecInPattern = new Regex("^%I[XBWDL]?\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    internal static readonly Regex iecMemPattern = new Regex("^%[MLKFSRNTCAW][XBWDL]?\\d", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    internal static readonly Regex xgkPPattern = new Regex("^P[0-9A-F]{1,6}$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Captures three groups: two decimal numbers of one or two digits and a final hex digit,
    /// separated by dots or underscores, e.g. U01.02.A.
    /// </summary>
    internal static readonly Regex xgkUPattern = new Regex("^U(\\d{1,2})[._](\\d{1,2})[._]([0-9A-F])$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Unlike the hex pattern this has no IgnoreCase, so only uppercase L, M or N followed by
    /// decimal digits matches.
    /// </summary>
    internal static readonly Regex xgkMemDecPattern = new Regex("^[LMN]\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    internal static readonly Regex xgkMemHexPattern = new Regex("^[MLKNFSR][0-9A-F]{4,6}$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    internal static readonly Regex xgkFlagPattern = new Regex("^F[0-9A-F]{2,6}$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    internal static readonly Regex tcPattern = new Regex("^[TC]\\d+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    internal static readonly LsClassifier.Options defaultOpts = new LsClassifier.Options(Microsoft.FSharp.Collections.FSharpList<XgkSlotConfig.Slot>.Empty, new System.Collections.Generic.Dictionary<(int, int), XgwxModuleParser.ModuleInfo>(), new System.Collections.Generic.Dictionary<string, BitKind>(0), new System.Collections.Generic.Dictionary<string, string>(0));
}
