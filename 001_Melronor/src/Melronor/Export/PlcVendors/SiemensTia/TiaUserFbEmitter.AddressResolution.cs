/*
 * Works out the S7 input or output address of each channel for the Siemens TIA export.
 * ResolveChannelAddress picks the area and its bit set from the direction, passes channels with no
 * explicit address to AllocateIoAddress, and otherwise parses the text with ResolveBoolAddress or
 * ResolveSizedAddress. Both of those claim bits through ReserveExplicitAddress. Taken bits are
 * kept in the caller's per-area sets, so collisions are only caught between channels that share
 * the same sets. Resolved explicit input addresses are cached by data type and address text, and
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia;

public static partial class TiaUserFbEmitter
{
    private const string AddressCollisionCode = "EXPORT-E422_ADDRESS_COLLISION";

    /// <summary>
    /// Parses a regex group that matched only digits; a value too large for int makes int.Parse
    /// throw.
    /// </summary>
    private static int ParseNumber(Match match, string group) =>
        int.Parse(match.Groups[group].Value, CultureInfo.InvariantCulture);

    /// <summary>
    /// Claims the bit range of an explicit address, or reports a collision with an address already in use.
    /// </summary>
    internal static string ReserveExplicitAddress(string dt, string dirChar, HashSet<int> usedBits, string raw, int startBit, int spanBits, string formatted)
    {
        // The range is half-open, so startBit 16 with spanBits 16 covers bits 16 to 31.
        if (IsBitRangeFree(usedBits, startBit, spanBits))
        {
            MarkBitRangeUsed(usedBits, startBit, spanBits);
            return formatted;
        }
        string message = $"Explicit address '{raw}' ({dt} -> {formatted}) collides in bit range [{startBit}..{startBit + spanBits}) on S7 area %{dirChar}.";
        // The error code is passed as the exception's second argument, the parameter name.
        throw new ArgumentException(message, AddressCollisionCode);
    }

    /// <summary>
    /// Maps an explicit bit address (byte.bit or a.b.c form) of a BOOL channel to an S7 bit address.
    /// </summary>
    internal static string ResolveBoolAddress(string dt, string dirChar, HashSet<int> usedBits, string raw, string t, Unit unitVar)
    {
        Match bitMatch = Regex.Match(t, @"^%[IQ]X?(?<byte>\d+)\.(?<bit>[0-7])$");
        if (bitMatch.Success)
        {
            int byteIndex = ParseNumber(bitMatch, "byte");
            int bitIndex = ParseNumber(bitMatch, "bit");
            // Bits are numbered byte × 8 + bit, so %IX3.5 reserves bit 29 and returns "%I3.5".
            return ReserveExplicitAddress(dt, dirChar, usedBits, raw, byteIndex * 8 + bitIndex, 1, $"%{dirChar}{byteIndex}.{bitIndex}");
        }

        Match tripleMatch = Regex.Match(t, @"^%[IQ]X?(?<a>\d+)\.(?<b>\d+)\.(?<c>\d+)$");
        if (tripleMatch.Success)
        {
            // Worked example: %IX1.0.10 gives baseByte 2048 and channelBit 10, so byteIndex is
            // 2048 + 64 + 1 = 2113 and the result is "%I2113.2".
            int baseByte = ParseNumber(tripleMatch, "a") * 2048;
            int channelBit = ParseNumber(tripleMatch, "b") * 64 + ParseNumber(tripleMatch, "c");
            int byteIndex = baseByte + 64 + channelBit / 8;
            int bitIndex = channelBit % 8;
            return ReserveExplicitAddress(dt, dirChar, usedBits, raw, byteIndex * 8 + bitIndex, 1, $"%{dirChar}{byteIndex}.{bitIndex}");
        }

        throw new ArgumentException($"BOOL channel cannot bind non-bit explicit address '{raw}' in Siemens TIA export.", AddressCollisionCode);
    }

    /// <summary>
    /// Maps an explicit byte/word/double-word address of a non-BOOL channel to an S7 address.
    /// </summary>
    internal static string ResolveSizedAddress(string dt, string dirChar, HashSet<int> usedBits, int widthBits, string raw, string t, Unit unitVar)
    {
        Match sizedMatch = Regex.Match(t, @"^%[IQ](?<w>[BWD])(?<byte>\d+)$");
        if (sizedMatch.Success)
        {
            string width = sizedMatch.Groups["w"].Value;
            int byteIndex = ParseNumber(sizedMatch, "byte");
            int areaBits = string.Equals(width, "B") ? 8 : string.Equals(width, "W") ? 16 : 32;
            // The reserved span is the larger of the address width and the data type width, so
            // %IB4 on a 32-bit type reserves bits 32 to 63 but is still returned as "%IB4".
            int span = areaBits < widthBits ? widthBits : areaBits;
            return ReserveExplicitAddress(dt, dirChar, usedBits, raw, byteIndex * 8, span, $"%{dirChar}{width}{byteIndex}");
        }

        Match tripleMatch = Regex.Match(t, @"^%[IQ][WD](?<a>\d+)\.(?<b>\d+)\.(?<c>\d+)$");
        if (tripleMatch.Success)
        {
            int baseByte = ParseNumber(tripleMatch, "a") * 2048;
            // Worked example: %ID0.1.2 gives 256 + (16 + 2) × 4 = 328, so bits 2624 to 2655 are
            // reserved and "%ID328" is returned.
            int byteIndex = baseByte + 256 + (ParseNumber(tripleMatch, "b") * 16 + ParseNumber(tripleMatch, "c")) * 4;
            int span = 32 < widthBits ? widthBits : 32;
            return ReserveExplicitAddress(dt, dirChar, usedBits, raw, byteIndex * 8, span, $"%{dirChar}D{byteIndex}");
        }

        throw new ArgumentException($"Non-BOOL channel ({dt}) cannot bind bit/unsupported explicit address '{raw}' in Siemens TIA export.", AddressCollisionCode);
    }

    /// <summary>
    /// Resolves the S7 address of a channel: explicit addresses are checked and reserved,
    /// otherwise the next free address is allocated. Explicit inputs may be shared.
    /// </summary>
    internal static string ResolveChannelAddress(
        HashSet<int> usedInBits,
        HashSet<int> usedOutBits,
        Dictionary<string, string> sharedExplicitInS7,
        FSharpRef<int> nextInBitIndex,
        FSharpRef<int> nextInDwordByte,
        FSharpRef<int> nextOutBitIndex,
        FSharpRef<int> nextOutDwordByte,
        bool isOutput,
        string dt,
        FSharpOption<string> rawAddrOpt)
    {
        string dirChar = isOutput ? "Q" : "I";
        HashSet<int> usedBits = isOutput ? usedOutBits : usedInBits;
        // This is only used for non-BOOL channels, to widen the span.
        int widthBits = AddressCollisionValidator.dataTypeBits.Invoke(dt);

        // An F# None option arrives as null, so both None and blank text fall through to automatic
        // allocation.
        if (rawAddrOpt == null || string.IsNullOrWhiteSpace(rawAddrOpt.Value))
        {
            return AllocateIoAddress(usedInBits, usedOutBits, nextInBitIndex, nextInDwordByte, nextOutBitIndex, nextOutDwordByte, isOutput, dt);
        }

        string raw = rawAddrOpt.Value;
        string t = raw.Trim().ToUpperInvariant();
        // The key joins the upper-cased data type and the trimmed, upper-cased address, so "
        // %ix0.0" and "%IX0.0" on BOOL share one entry.
        string key = string.Concat(dt.ToUpperInvariant(), ":", t);
        // A repeated explicit input returns the cached address without reserving bits again.
        // Outputs are never cached, so a repeated explicit output reaches ReserveExplicitAddress
        // and collides.
        if (!isOutput && sharedExplicitInS7.ContainsKey(key))
        {
            return sharedExplicitInS7[key];
        }

        string resolved = string.Equals(dt, "BOOL")
            ? ResolveBoolAddress(dt, dirChar, usedBits, raw, t, null)
            : ResolveSizedAddress(dt, dirChar, usedBits, widthBits, raw, t, null);

        if (!isOutput)
        {
            sharedExplicitInS7[key] = resolved;
        }
        return resolved;
    }

    internal static TiaStorageKind GetStorageKind(Dictionary<string, TiaStorageKind> storageMap, string sym)
    {
        if (storageMap.TryGetValue(sym, out TiaStorageKind kind))
        {
            return kind;
        }
        // A symbol missing from the map defaults to StoreStateDb.
        return TiaStorageKind.StoreStateDb;
    }

    internal static string FlattenLineBreaks(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return "";
        }
        // Each CR and each LF becomes its own space, so CRLF turns into two spaces.
        return s.Replace("\r", " ").Replace("\n", " ");
    }
}
