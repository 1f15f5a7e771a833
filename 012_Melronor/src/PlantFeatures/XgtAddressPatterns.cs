/*
 * Compiled, case-insensitive patterns that recognise the accepted address spellings, from the
 * percent-prefixed forms to the short unprefixed ones, along with a fixed ten-byte ASCII tag and a
 * shared counter.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Collections.Concurrent;

namespace PlantFeatures
{
    internal static class XgtAddressPatterns
    {
        internal static readonly Regex FullDirectAddressRegex =
            new Regex(@"^%([IQMU])([XBWDL])(\d+)\.(\d+)\.(\d+)$",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
        internal static readonly Regex DirectAddressRegex =
            new Regex(@"^%([IQMLKRAWFUDPZ])([XBWDL])(\d+)$",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// The part after the dot is hex and may have several digits, so "%MW10.F" takes bit F of
        /// word 10.
        /// </summary>
        internal static readonly Regex WordBitAddressRegex =
            new Regex(@"^%([IQMLKRAWFUDPZ])W(\d+)\.([0-9A-Fa-f]+)$",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Only one hex digit may follow the dot here, unlike the word-bit form above.
        /// </summary>
        internal static readonly Regex ShortBitAddressRegex =
            new Regex(@"^([PMKDLF])(\d+)\.([0-9A-Fa-f])$",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// The whole number is read as hex digits, so "P1A" matches with "1A".
        /// </summary>
        internal static readonly Regex ShortWordAddressRegex =
            new Regex(@"^([PMKDLF])([0-9A-Fa-f]+)$",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
        internal static readonly byte[] VendorTagBytes = Encoding.ASCII.GetBytes("LSIS-XGT\0\0");
        internal static int ParseCount;
    }
}
