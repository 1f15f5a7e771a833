/*
 * Shared case-insensitive patterns and a prefix set for LsCardClassifier's P-word, U-address and
 * short memory name checks.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Patterns
{
    internal static class RegexTables
    {
        internal static readonly Regex WordBitPattern =
            new Regex("^P([0-9A-F]*?)([0-9A-F])$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Matches U, a one- or two-digit slot, a second one- or two-digit field and a final hex
        /// digit, separated by '.' or '_'.
        /// </summary>
        internal static readonly Regex UAddressPattern =
            new Regex("^U(\\d{1,2})[._](\\d{1,2})[._]([0-9A-F])$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        internal static readonly HashSet<string> MemoryPrefixes =
            new HashSet<string>(
                new[] { "T", "C", "TS", "TL", "TC", "M", "K", "L", "F", "S", "D", "Z", "N" },
                StringComparer.OrdinalIgnoreCase);
    }
}
