using System.Globalization;
using System.Text.RegularExpressions;

namespace Melronor.Export.PlcVendors
{
    /// <summary>
    /// Offsets read from an explicit IEC hardware address, as the CODESYS, Sysmac and TwinCAT
    /// binders use them: "%IX3.5" is bit 29 (byte * 8 + bit), "%IX0.1.0" is bit 576, "%IW4" is word 4 and "%QD2" is
    /// dword 2. An address of another form gives -1, which the claim helpers clamp to 0.
    /// </summary>
    internal static class IecAddressOffsets
    {
        internal static int parseBitOffset(string rawAddr)
        {
            var t = (rawAddr ?? "").Trim().ToUpperInvariant();
            // The base.slot.bit form ("%IX0.1.0") takes the bit the TIA binder maps it to:
            // base * 16384 + 512 + slot * 64 + bit.
            var m3 = Regex.Match(t, @"^%[IQM]X?(\d+)\.(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
            if (m3.Success)
                return int.Parse(m3.Groups[1].Value, CultureInfo.InvariantCulture) * 16384 + 512 + int.Parse(m3.Groups[2].Value, CultureInfo.InvariantCulture) * 64 + int.Parse(m3.Groups[3].Value, CultureInfo.InvariantCulture);
            var m = Regex.Match(t, @"^%[IQM]X?(\d+)\.([0-7])$", RegexOptions.CultureInvariant);
            if (!m.Success) return -1;
            return int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * 8 + int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
        }

        internal static int parseWordOffset(string rawAddr) => parseUnitOffset(rawAddr, "W");

        internal static int parseDwordOffset(string rawAddr) => parseUnitOffset(rawAddr, "D");

        static int parseUnitOffset(string rawAddr, string unit)
        {
            var m = Regex.Match((rawAddr ?? "").Trim().ToUpperInvariant(), @"^%[IQM]" + unit + @"(\d+)$", RegexOptions.CultureInvariant);
            return m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : -1;
        }
    }
}
