/*
 * Assigns hardware addresses to exported globals and turns address text into bit spans for overlap
 * checks. buildXgiAddressMap first reserves every explicit hardware address. It then gives auto
 * I/O and HMI globals the first free IEC address from a template for their kind, using
 * parseXgiBitSpan and per-area bit sets so that overlapping widths are caught as well as identical
 * strings. buildMelsecAddressMap does the same for MELSEC devices with X/Y bit sets and a
 * D-register set, throwing ArgumentException with an E422 code on overlap, misalignment or zone
 * overflow. tryParseAuditDeviceBitSpan stands apart: it maps an address for a vendor key to an
 * (area, start bit, width) triple without reserving anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

public static partial class VendorAddressAllocation
{
    /// <summary>
    /// Bit width of an IEC size letter; any other letter, including an empty string, counts as 1
    /// bit like X.
    /// </summary>
    public static int xgiUnitWidth(string code) => code switch
    {
        "X" => 1,
        "B" => 8,
        "W" => 16,
        "D" => 32,
        "L" => 64,
        _ => 1
    };

    /// <summary>
    /// Handles the two-part and flat forms after the three-part form has failed; the caller has
    /// already trimmed and upper-cased addr. The tuple is (area key, first bit, width in bits), and
    /// the width is never below the unit of the size letter.
    /// </summary>
    internal static FSharpOption<Tuple<string, int, int>> ParseSimpleXgiBitSpan(int typeBits, string addr)
    {
        var mBit = Regex.Match(addr, @"^%([IQM])([XBWDL])(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
        if (mBit.Success)
        {
            // The area key includes the first number, so %IX0.5 and %IX1.5 use separate bit sets.
            // With a 16-bit type, %IW0.3 gives area I:0, start 48, width 16.
            var area = mBit.Groups[1].Value + ":" + mBit.Groups[3].Value;
            int unit = xgiUnitWidth(mBit.Groups[2].Value);
            int index = int.Parse(mBit.Groups[4].Value, CultureInfo.InvariantCulture);
            return FSharpOption<Tuple<string, int, int>>.Some(Tuple.Create(area, index * unit, Math.Max(unit, typeBits)));
        }

        var mFlat = Regex.Match(addr, @"^%([IQM])([XBWDL])(\d+)$", RegexOptions.CultureInvariant);
        if (mFlat.Success)
        {
            // Flat addresses share one FLAT area per letter; %MX2005 for a BOOL gives M:FLAT, bit
            // 2005, width 1.
            var area = mFlat.Groups[1].Value + ":FLAT";
            int unit = xgiUnitWidth(mFlat.Groups[2].Value);
            int index = int.Parse(mFlat.Groups[3].Value, CultureInfo.InvariantCulture);
            return FSharpOption<Tuple<string, int, int>>.Some(Tuple.Create(area, index * unit, Math.Max(unit, typeBits)));
        }

        return FSharpOption<Tuple<string, int, int>>.None;
    }

    /// <summary>
    /// Three-part form: the area key is the letter plus the first two numbers, and the start is the
    /// last number times the unit. %ID0.2.5 with a 32-bit type gives I:0.2, start 160, width 32;
    /// %QX0.4.3 for a BOOL gives Q:0.4, start 3, width 1. Null or blank text falls through every
    /// pattern to None.
    /// </summary>
    public static FSharpOption<Tuple<string, int, int>> parseXgiBitSpan(string? raw, int typeBits)
    {
        var addr = (raw ?? "").Trim().ToUpperInvariant();
        var m = Regex.Match(addr, @"^%([IQM])([XBWDL])(\d+)\.(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
        if (m.Success)
        {
            var area = $"{m.Groups[1].Value}:{m.Groups[3].Value}.{m.Groups[4].Value}";
            int unit = xgiUnitWidth(m.Groups[2].Value);
            int index = int.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture);
            return FSharpOption<Tuple<string, int, int>>.Some(Tuple.Create(area, index * unit, Math.Max(unit, typeBits)));
        }
        return ParseSimpleXgiBitSpan(typeBits, addr);
    }

    /// <summary>
    /// Creates the set for an area on first use, so callers can query or mark any area key without
    /// checking first.
    /// </summary>
    internal static HashSet<int> GetOrCreateUsedBits(Dictionary<string, HashSet<int>> usedBitsByArea, string area)
    {
        if (usedBitsByArea.TryGetValue(area, out var existing))
        {
            return existing;
        }
        var created = new HashSet<int>();
        usedBitsByArea[area] = created;
        return created;
    }

    /// <summary>
    /// Stops at the first used bit; a width of zero or less reports free. Querying also leaves an
    /// empty set behind for an unseen area.
    /// </summary>
    internal static bool IsBitRangeFree(Dictionary<string, HashSet<int>> usedBitsByArea, string area, int startBit, int widthBits)
    {
        var used = GetOrCreateUsedBits(usedBitsByArea, area);
        bool free = true;
        for (int i = 0; free && i < widthBits; i++)
        {
            if (used.Contains(startBit + i))
            {
                free = false;
            }
        }
        return free;
    }

    /// <summary>
    /// Marks every bit of [startBit, startBit + widthBits); re-adding a used bit is ignored, so
    /// overlap has to be checked before this call.
    /// </summary>
    internal static void MarkBitsUsed(Dictionary<string, HashSet<int>> usedBitsByArea, string area, int startBit, int widthBits)
    {
        var used = GetOrCreateUsedBits(usedBitsByArea, area);
        for (int i = 0; i < widthBits; i++)
        {
            used.Add(startBit + i);
        }
    }

    /// <summary>
    /// Linear probe: formats a candidate for each slot from max(0, startSlot) upward. It takes the
    /// first candidate whose text is unused and, when it parses as an XGI span, whose bits are all
    /// free. The address, and its bits when parsed, are reserved before returning, so later calls
    /// in the same build step around them.
    /// </summary>
    internal static string AllocateFreeAddress(HashSet<string> usedAddrs, Dictionary<string, HashSet<int>> usedBitsByArea, int widthBits, int startSlot, Func<int, string> fmt)
    {
        int slot = Math.Max(0, startSlot);
        string result = "";
        while (result == "")
        {
            var candidate = fmt(slot);
            var span = parseXgiBitSpan(candidate, widthBits);
            // For text that does not parse as a span, only the address string guards against
            // reuse.
            bool bitsFree = span != null
                ? IsBitRangeFree(usedBitsByArea, span.Value.Item1, span.Value.Item2, span.Value.Item3)
                : !usedAddrs.Contains(candidate);
            if (!usedAddrs.Contains(candidate) && bitsFree)
            {
                usedAddrs.Add(candidate);
                if (span != null)
                {
                    MarkBitsUsed(usedBitsByArea, span.Value.Item1, span.Value.Item2, span.Value.Item3);
                }
                result = candidate;
            }
            else
            {
                slot++;
            }
        }
        return result;
    }

    public static FSharpMap<string, string> buildXgiAddressMap(FSharpList<VendorGlobalSym> orderedGlobals)
    {
        // Address text is compared case-insensitively; global names are compared ordinally.
        var usedAddrs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var usedBitsByArea = new Dictionary<string, HashSet<int>>(StringComparer.OrdinalIgnoreCase);
        var assigned = new Dictionary<string, string>(StringComparer.Ordinal);

        // Pass one reserves every explicit address before any auto allocation, so auto slots step
        // around them whatever the order of the globals.
        foreach (var g in orderedGlobals)
        {
            if (g.Binding is VendorAddressBinding.ExplicitHardware hw)
            {
                var addr = hw.rawAddr.Trim();
                // A blank explicit address reserves nothing, but it is still recorded as the
                // global's result, an empty string.
                if (addr != "")
                {
                    usedAddrs.Add(addr);
                    // The width comes from the explicit binding's own data type, so a 32-bit value
                    // at %ID0.2.0 blocks bits 0..31 of area I:0.2.
                    var span = parseXgiBitSpan(addr, VendorAddressValidation.dataTypeBits(hw.dataType));
                    if (span != null)
                    {
                        MarkBitsUsed(usedBitsByArea, span.Value.Item1, span.Value.Item2, span.Value.Item3);
                    }
                }
                assigned[g.Name] = addr;
            }
        }

        foreach (var g in orderedGlobals)
        {
            // Names already assigned in pass one, including a repeated name, keep that result.
            if (assigned.ContainsKey(g.Name)) continue;
            int typeBits = VendorAddressValidation.dataTypeBits(g.DataType);
            string addr;
            switch (g.Binding)
            {
                case VendorAddressBinding.ExplicitHardware hw:
                    addr = hw.rawAddr.Trim();
                    break;
                case VendorAddressBinding.AutoTemplateIo io:
                    if (io.isOutput)
                    {
                        // BOOL outputs spread 64 bits per group from group 4, so slot 70 gives
                        // %QX0.5.6. Non-BOOL outputs use group 6 with the slot as element index,
                        // so slot 2 of a 32-bit type is %QD0.6.2 (area Q:0.6, bits 64..95).
                        addr = io.dataType == "BOOL"
                            ? AllocateFreeAddress(usedAddrs, usedBitsByArea, 1, io.slotIdx, s => $"%QX0.{4 + s / 64}.{s % 64}")
                            : AllocateFreeAddress(usedAddrs, usedBitsByArea, typeBits, io.slotIdx, s => $"%QD0.6.{s}");
                    }
                    else
                    {
                        // Inputs mirror outputs, with BOOL groups from 0 (slot 70 gives %IX0.1.6)
                        // and non-BOOL values in group 2.
                        addr = io.dataType == "BOOL"
                            ? AllocateFreeAddress(usedAddrs, usedBitsByArea, 1, io.slotIdx, s => $"%IX0.{s / 64}.{s % 64}")
                            : AllocateFreeAddress(usedAddrs, usedBitsByArea, typeBits, io.slotIdx, s => $"%ID0.2.{s}");
                    }
                    break;
                case VendorAddressBinding.HmiMailboxSlot hmi:
                    // HMI BOOLs are flat marker bits from 2000: index 5 gives %MX2005, which is
                    // bit 2005 of M:FLAT. Non-BOOL HMI values step two numbers per index from
                    // %DW2000. That text matches none of the %I/%Q/%M span patterns, so only the
                    // string set stops reuse.
                    addr = hmi.dataType == "BOOL"
                        ? AllocateFreeAddress(usedAddrs, usedBitsByArea, 1, hmi.hmiIdx, s => $"%MX{2000 + s}")
                        : AllocateFreeAddress(usedAddrs, usedBitsByArea, typeBits, hmi.hmiIdx, s => $"%DW{2000 + s * 2}");
                    break;
                default:
                    // Any other binding kind maps to an empty address.
                    addr = "";
                    break;
            }
            assigned[g.Name] = addr;
        }

        // Every global appears in the result because the two passes together record a value for
        // each name; a repeated name yields a single entry.
        return MapModule.OfSeq(orderedGlobals.Select(g => Tuple.Create(g.Name, assigned[g.Name])));
    }

    /// <summary>
    /// Negative indices clamp to 0. HashSet.Add returning false means another explicit binding
    /// already holds this bit, which is an E422 error. The device number is written in hex, so bit
    /// 37 gives X25.
    /// </summary>
    internal static string ReserveExplicitBit(string rawAddr, HashSet<int> setObj, string prefix, int bitIdx)
    {
        int bit = Math.Max(0, bitIdx);
        if (!setObj.Add(bit))
        {
            throw new ArgumentException(
                $"EXPORT-E422_ADDRESS_COLLISION: explicit MELSEC bit overlap on {prefix}{bit:X} ('{rawAddr}')",
                "EXPORT-E422_ADDRESS_COLLISION");
        }
        return $"{prefix}{bit:X}";
    }

    internal static string AllocateMelsecWord(HashSet<int> usedD, bool isOutZone, int startWord)
    {
        // Zones hold 32-bit pairs. Input pairs may start at D1000..D1498 and output pairs at
        // D1500..D1998, so the last pair ends at D1499 or D1999, below the HMI mailbox at D2000.
        int zoneStart = isOutZone ? 1500 : 1000;
        int zoneEnd = isOutZone ? 1998 : 1498;
        int word = Math.Max(0, startWord);
        // Alignment is checked before the zone, so D1001 and D999 fail as misaligned, while D998
        // fails as outside the zone.
        if (word % 2 != 0)
        {
            throw new ArgumentException(
                $"EXPORT-E422_ADDRESS_COLLISION: MELSEC 32-bit device D{word} must be even-aligned inside D{zoneStart}..D{zoneEnd + 1}",
                "EXPORT-E422_ADDRESS_COLLISION");
        }
        if (word < zoneStart || word > zoneEnd)
        {
            var zoneKind = isOutZone ? "output" : "input";
            throw new ArgumentException(
                $"EXPORT-E422_ADDRESS_COLLISION: MELSEC_ZONE_OVERFLOW: MELSEC {zoneKind} register D{word} overflows reserved zone D{zoneStart}..D{zoneEnd + 1} (protects HMI mailbox D2000+)",
                "EXPORT-E422_ADDRESS_COLLISION");
        }
        // If either half of the pair is already used, that is a collision; on success both halves
        // are reserved.
        if (usedD.Contains(word) || usedD.Contains(word + 1))
        {
            throw new ArgumentException(
                $"EXPORT-E422_ADDRESS_COLLISION: explicit MELSEC register overlap on D{word}..D{word + 1}",
                "EXPORT-E422_ADDRESS_COLLISION");
        }
        usedD.Add(word);
        usedD.Add(word + 1);
        return $"D{word}";
    }

    internal static FSharpOption<string> ResolveIecWordAddress(
        bool strictUnsupported,
        HashSet<int> usedD,
        string rawAddr,
        bool isOutput,
        string dt,
        Match mIecWord3,
        Match mIecWord2,
        Match mIecWord1,
        int baseWord)
    {
        // IEC word forms map to zone pairs by a flat element number times two. %IW1.2.3 on an
        // input gives 1000 + (64 + 32 + 3) × 2 = D1198. ResolveMelsecAddress passes an even base,
        // so only the zone and overlap checks can throw here.
        if (mIecWord3.Success)
        {
            int a = int.Parse(mIecWord3.Groups[1].Value, CultureInfo.InvariantCulture);
            int b = int.Parse(mIecWord3.Groups[2].Value, CultureInfo.InvariantCulture);
            int c = int.Parse(mIecWord3.Groups[3].Value, CultureInfo.InvariantCulture);
            return FSharpOption<string>.Some(AllocateMelsecWord(usedD, isOutput, baseWord + (a * 64 + b * 16 + c) * 2));
        }
        // %QD3.4 on an output gives 1500 + (48 + 4) × 2 = D1604.
        if (mIecWord2.Success)
        {
            int a = int.Parse(mIecWord2.Groups[1].Value, CultureInfo.InvariantCulture);
            int b = int.Parse(mIecWord2.Groups[2].Value, CultureInfo.InvariantCulture);
            return FSharpOption<string>.Some(AllocateMelsecWord(usedD, isOutput, baseWord + (a * 16 + b) * 2));
        }
        if (mIecWord1.Success)
        {
            int a = int.Parse(mIecWord1.Groups[1].Value, CultureInfo.InvariantCulture);
            return FSharpOption<string>.Some(AllocateMelsecWord(usedD, isOutput, baseWord + a * 2));
        }
        // If no word form matched, strict mode rejects the address; otherwise the caller gets
        // None.
        if (strictUnsupported)
        {
            throw new ArgumentException(
                $"EXPORT-E422_ADDRESS_COLLISION: non-BOOL ({dt}) channel cannot bind unsupported explicit address '{rawAddr}' in MELSEC export",
                "EXPORT-E422_ADDRESS_COLLISION");
        }
        return FSharpOption<string>.None;
    }

    /// <summary>
    /// An IEC bit form for a MELSEC BOOL channel becomes a bit device with the flat bit index:
    /// %IX1.2.3 gives 1024 + 128 + 3, %IX4.5 gives 37, %IX7 gives 7, as the address checks count.
    /// </summary>
    internal static FSharpOption<string> bgm(bool strictUnsupported, string rawAddr, Match mIecBit3, Match mIecBit2, Match mIecBit1, HashSet<int> usedBits, string prefix, Unit unitVar)
    {
        if (mIecBit3.Success)
        {
            int a = int.Parse(mIecBit3.Groups[1].Value, CultureInfo.InvariantCulture);
            int b = int.Parse(mIecBit3.Groups[2].Value, CultureInfo.InvariantCulture);
            int c = int.Parse(mIecBit3.Groups[3].Value, CultureInfo.InvariantCulture);
            // The bit set and prefix arrive already chosen from the channel direction, so %IX1.2.3
            // on an input reserves bit 1155 and returns X483.
            return FSharpOption<string>.Some(ReserveExplicitBit(rawAddr, usedBits, prefix, a * 1024 + b * 64 + c));
        }
        if (mIecBit2.Success)
        {
            int a = int.Parse(mIecBit2.Groups[1].Value, CultureInfo.InvariantCulture);
            int b = int.Parse(mIecBit2.Groups[2].Value, CultureInfo.InvariantCulture);
            return FSharpOption<string>.Some(ReserveExplicitBit(rawAddr, usedBits, prefix, a * 8 + b));
        }
        if (mIecBit1.Success)
        {
            int a = int.Parse(mIecBit1.Groups[1].Value, CultureInfo.InvariantCulture);
            return FSharpOption<string>.Some(ReserveExplicitBit(rawAddr, usedBits, prefix, a));
        }
        // Unmatched bit text follows the same strict-or-None rule as the word resolver.
        if (strictUnsupported)
        {
            throw new ArgumentException(
                $"EXPORT-E422_ADDRESS_COLLISION: BOOL channel cannot bind unsupported explicit address '{rawAddr}' in MELSEC export",
                "EXPORT-E422_ADDRESS_COLLISION");
        }
        return FSharpOption<string>.None;
    }

    internal static FSharpOption<string> ResolveMelsecAddress(
        bool strictUnsupported,
        HashSet<int> usedX,
        HashSet<int> usedY,
        HashSet<int> usedD,
        string rawAddr,
        bool isOutput,
        string dt,
        string t)
    {
        // All patterns run on the trimmed, upper-case text t; rawAddr is kept only for error
        // messages.
        var mBitDevice = Regex.Match(t, "^([XY])([0-9A-F]+)$", RegexOptions.CultureInvariant);
        var mWordDevice = Regex.Match(t, @"^D(\d+)$", RegexOptions.CultureInvariant);
        var mIecBit3 = Regex.Match(t, @"^%[IQ]X(\d+)\.(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
        var mIecBit2 = Regex.Match(t, @"^%[IQ]X(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
        var mIecBit1 = Regex.Match(t, @"^%[IQ]X(\d+)$", RegexOptions.CultureInvariant);
        var mIecWord3 = Regex.Match(t, @"^%[IQ][WD](\d+)\.(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
        var mIecWord2 = Regex.Match(t, @"^%[IQ][WD](\d+)\.(\d+)$", RegexOptions.CultureInvariant);
        var mIecWord1 = Regex.Match(t, @"^%[IQ][WD](\d+)$", RegexOptions.CultureInvariant);
        // Catches any %I/%Q address with a B, W, D or L size letter, including byte and long forms
        // that no word pattern accepts.
        bool isIecNonBit = Regex.IsMatch(t, "^%[IQ][BWDL]", RegexOptions.CultureInvariant);

        if (dt == "BOOL")
        {
            if (mWordDevice.Success || mIecWord3.Success || mIecWord2.Success || mIecWord1.Success || isIecNonBit)
            {
                throw new ArgumentException(
                    $"EXPORT-E422_ADDRESS_COLLISION: BOOL channel cannot bind to non-bit hardware address '{rawAddr}'",
                    "EXPORT-E422_ADDRESS_COLLISION");
            }
            // The X or Y set and prefix come from the channel direction, not from the letter in
            // the text, so Y1F on an input channel reserves input bit 31 and returns X1F.
            var usedBits = isOutput ? usedY : usedX;
            var prefix = isOutput ? "Y" : "X";
            if (mBitDevice.Success)
            {
                int bitIdx = int.Parse(mBitDevice.Groups[2].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return FSharpOption<string>.Some(ReserveExplicitBit(rawAddr, usedBits, prefix, bitIdx));
            }
            return bgm(strictUnsupported, rawAddr, mIecBit3, mIecBit2, mIecBit1, usedBits, prefix, null);
        }

        // Non-BOOL channels must use word forms. A native D address is kept as written and must
        // already lie in the zone for its direction.
        if (mBitDevice.Success || mIecBit3.Success || mIecBit2.Success || mIecBit1.Success)
        {
            throw new ArgumentException(
                $"EXPORT-E422_ADDRESS_COLLISION: non-BOOL ({dt}) channel cannot bind to bit hardware address '{rawAddr}'",
                "EXPORT-E422_ADDRESS_COLLISION");
        }
        int baseWord = isOutput ? 1500 : 1000;
        if (mWordDevice.Success)
        {
            int word = int.Parse(mWordDevice.Groups[1].Value, CultureInfo.InvariantCulture);
            return FSharpOption<string>.Some(AllocateMelsecWord(usedD, isOutput, word));
        }
        // A non-BOOL %IB or %IL address passes the bit-form check but matches no word pattern, so
        // it reaches the strict-or-None rule.
        return ResolveIecWordAddress(strictUnsupported, usedD, rawAddr, isOutput, dt, mIecWord3, mIecWord2, mIecWord1, baseWord);
    }

    public static FSharpOption<string> tryParseExplicitMelsecAddr(
        bool strictUnsupported,
        HashSet<int> usedX,
        HashSet<int> usedY,
        HashSet<int> usedD,
        string? rawAddr,
        bool isOutput,
        string dt)
    {
        // Blank text is not an error: it yields None even in strict mode.
        var t = (rawAddr ?? "").Trim().ToUpperInvariant();
        if (string.IsNullOrEmpty(t))
        {
            return FSharpOption<string>.None;
        }
        return ResolveMelsecAddress(strictUnsupported, usedX, usedY, usedD, rawAddr!, isOutput, dt, t);
    }

    public static FSharpMap<string, string> buildMelsecAddressMap(bool strictUnsupported, VendorUserFbProgram prog)
    {
        var usedX = new HashSet<int>();
        var usedY = new HashSet<int>();
        var usedD = new HashSet<int>();
        var assigned = new Dictionary<string, string>(StringComparer.Ordinal);
        // Keys are the data type plus the normalized address, such as BOOL:X10.
        var inputAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        foreach (var g in prog.Globals)
        {
            if (g.Binding is VendorAddressBinding.ExplicitHardware hw)
            {
                var key = string.Concat(hw.dataType.ToUpperInvariant(), ":", hw.rawAddr.Trim().ToUpperInvariant());
                // Input globals that repeat the same type and address reuse the first result
                // instead of colliding. Outputs always go through reservation, so a repeated
                // output address throws E422.
                if (!hw.isOutput && inputAliases.ContainsKey(key))
                {
                    assigned[g.Name] = inputAliases[key];
                }
                else
                {
                    var addr = tryParseExplicitMelsecAddr(strictUnsupported, usedX, usedY, usedD, hw.rawAddr, hw.isOutput, hw.dataType);
                    // On None the global stays out of assigned; pass two has no case for explicit
                    // bindings, so that global is missing from the returned map.
                    if (addr != null)
                    {
                        if (!hw.isOutput)
                        {
                            inputAliases[key] = addr.Value;
                        }
                        assigned[g.Name] = addr.Value;
                    }
                }
            }
        }

        foreach (var g in prog.Globals)
        {
            if (assigned.ContainsKey(g.Name)) continue;
            switch (g.Binding)
            {
                case VendorAddressBinding.AutoTemplateIo io when io.dataType == "BOOL":
                {
                    var usedBits = io.isOutput ? usedY : usedX;
                    var prefix = io.isOutput ? "Y" : "X";
                    // Auto BOOL I/O probes upward from bit 256 plus the slot, skipping explicit
                    // and earlier auto bits; for example, slot 20 gives bit 276, written X114 when
                    // free.
                    int bit = 256 + Math.Max(0, io.slotIdx);
                    while (usedBits.Contains(bit))
                    {
                        bit++;
                    }
                    usedBits.Add(bit);
                    assigned[g.Name] = $"{prefix}{bit:X}";
                    break;
                }
                case VendorAddressBinding.AutoTemplateIo io:
                {
                    bool isOut = io.isOutput;
                    int zoneStart = isOut ? 1500 : 1000;
                    int zoneEnd = isOut ? 1998 : 1498;
                    // Auto words start at a preferred point 100 words into the zone, two words per
                    // slot, so input slot 10 gives D1120. A start past the zone end, such as input
                    // slot 200 giving 1500, falls back to the zone start.
                    int preferredStart = isOut ? 1600 : 1100;
                    int word = preferredStart + Math.Max(0, io.slotIdx) * 2;
                    if (word > zoneEnd)
                    {
                        word = zoneStart;
                    }
                    // Probes upward in pairs; every candidate stays even because every start value
                    // is even.
                    while (word <= zoneEnd && (usedD.Contains(word) || usedD.Contains(word + 1)))
                    {
                        word += 2;
                    }
                    // When the probe runs off the end, it rescans from the zone start but stops at
                    // the preferred start. If that stop lands on a used pair, the check below
                    // throws.
                    if (word > zoneEnd)
                    {
                        word = zoneStart;
                        while (word < preferredStart && (usedD.Contains(word) || usedD.Contains(word + 1)))
                        {
                            word += 2;
                        }
                    }
                    // Exhaustion is reported as E422, naming the zone and direction.
                    if (word > zoneEnd || usedD.Contains(word) || usedD.Contains(word + 1))
                    {
                        var zoneKind = isOut ? "output" : "input";
                        throw new ArgumentException(
                            $"EXPORT-E422_ADDRESS_COLLISION: MELSEC {zoneKind} register zone D{zoneStart}..D{zoneEnd + 1} exhausted",
                            "EXPORT-E422_ADDRESS_COLLISION");
                    }
                    usedD.Add(word);
                    usedD.Add(word + 1);
                    assigned[g.Name] = $"D{word}";
                    break;
                }
                case VendorAddressBinding.HmiMailboxSlot hmi when hmi.dataType == "BOOL":
                    // HMI BOOLs use decimal M devices from M2000 and are recorded in no set, so
                    // two globals with the same index get the same device.
                    assigned[g.Name] = $"M{2000 + Math.Max(0, hmi.hmiIdx)}";
                    break;
                case VendorAddressBinding.HmiMailboxSlot hmi:
                {
                    // Non-BOOL HMI values take D pairs from D2000 upward, above both I/O zones;
                    // they share usedD, so they skip any pair already taken.
                    int word = 2000 + Math.Max(0, hmi.hmiIdx) * 2;
                    while (usedD.Contains(word) || usedD.Contains(word + 1))
                    {
                        word += 2;
                    }
                    usedD.Add(word);
                    usedD.Add(word + 1);
                    assigned[g.Name] = $"D{word}";
                    break;
                }
            }
        }

        // Only assigned globals appear. Globals with no explicit result and no auto or HMI binding
        // are absent.
        return MapModule.OfSeq(assigned.Select(kv => Tuple.Create(kv.Key, kv.Value)));
    }

    /// <summary>
    /// Word devices cover 16 bits per number, with one area per device name. D100 with a 32-bit
    /// type gives MELSEC:D, start 1600, width 32, spanning D100 and D101. Bit devices always have
    /// width 1.
    /// </summary>
    internal static FSharpOption<Tuple<string, long, long>> ParseMelsecGot2000BitSpan(string addr, long typeBits)
    {
        var mWord = Regex.Match(addr, "^(ZR|SD|D|W|R)([0-9A-F]+)$", RegexOptions.CultureInvariant);
        var mBit = Regex.Match(addr, "^(SM|X|Y|M|L|B|F)([0-9A-F]+)$", RegexOptions.CultureInvariant);
        if (mWord.Success)
        {
            var device = mWord.Groups[1].Value;
            // Only W, X, Y and B read their number as hex; the other devices are read as decimal
            // digits.
            long index = device == "W"
                ? long.Parse(mWord.Groups[2].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(mWord.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            return FSharpOption<Tuple<string, long, long>>.Some(Tuple.Create("MELSEC:" + device, index * 16L, Math.Max(16L, typeBits)));
        }
        if (mBit.Success)
        {
            var device = mBit.Groups[1].Value;
            long index = device == "X" || device == "Y" || device == "B"
                ? long.Parse(mBit.Groups[2].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(mBit.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            return FSharpOption<Tuple<string, long, long>>.Some(Tuple.Create("MELSEC:" + device, index, 1L));
        }
        return FSharpOption<Tuple<string, long, long>>.None;
    }

    internal static FSharpOption<Tuple<string, long, long>> ParseS7BitSpan(string addr, long typeBits)
    {
        // The flat form counts the number in units of the size letter, so %MW10 gives IEC:M:FLAT,
        // start 160, width at least 16. The same area key is produced by the flattened two-part
        // bit form in ParseIecBitSpan.
        var mFlat = Regex.Match(addr, @"^%([IQMD])([XBWDL])(\d+)$", RegexOptions.CultureInvariant);
        if (mFlat.Success)
        {
            long unit = xgiUnitWidth(mFlat.Groups[2].Value);
            long index = long.Parse(mFlat.Groups[3].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            var area = "IEC:" + mFlat.Groups[1].Value + ":FLAT";
            return FSharpOption<Tuple<string, long, long>>.Some(Tuple.Create(area, index * unit, Math.Max(unit, typeBits)));
        }

        // S7 bit form byte.bit, without a size letter: %I3.5 gives S7:I, bit 29, width 1.
        var mBit = Regex.Match(addr, @"^%([IQM])(\d+)\.([0-7])$", RegexOptions.CultureInvariant);
        var mByte = Regex.Match(addr, @"^%([IQM])([BWD])(\d+)$", RegexOptions.CultureInvariant);
        if (mBit.Success)
        {
            long byteIdx = long.Parse(mBit.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            long bitIdx = long.Parse(mBit.Groups[3].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            return FSharpOption<Tuple<string, long, long>>.Some(Tuple.Create("S7:" + mBit.Groups[1].Value, byteIdx * 8L + bitIdx, 1L));
        }
        if (mByte.Success)
        {
            long byteIdx = long.Parse(mByte.Groups[3].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            long unit = xgiUnitWidth(mByte.Groups[2].Value);
            var area = "S7:" + mByte.Groups[1].Value;
            return FSharpOption<Tuple<string, long, long>>.Some(Tuple.Create(area, byteIdx * 8L, Math.Max(unit, typeBits)));
        }
        return FSharpOption<Tuple<string, long, long>>.None;
    }

    /// <summary>
    /// Three-part text keys the area on its first two numbers. Two-part text either flattens
    /// byte.bit or keys on the first number, depending on the vendor and the size letter.
    /// Everything else goes to the S7 and flat parser.
    /// </summary>
    internal static FSharpOption<Tuple<string, long, long>> ParseIecBitSpan(string addr, string vk, long typeBits)
    {
        var m3 = Regex.Match(addr, @"^%([IQMD])([XBWDL])(\d+)\.(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
        if (m3.Success)
        {
            long unit = xgiUnitWidth(m3.Groups[2].Value);
            long index = long.Parse(m3.Groups[5].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            // %QD0.6.2 with a 32-bit type gives IEC:Q:0.6, start 64, width 32.
            var area = $"IEC:{m3.Groups[1].Value}:{m3.Groups[3].Value}.{m3.Groups[4].Value}";
            return FSharpOption<Tuple<string, long, long>>.Some(Tuple.Create(area, index * unit, Math.Max(unit, typeBits)));
        }

        var m2 = Regex.Match(addr, @"^%([IQMD])([XBWDL])(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
        if (m2.Success)
        {
            var code = m2.Groups[2].Value;
            long unit = xgiUnitWidth(code);
            long major = long.Parse(m2.Groups[3].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            long minor = long.Parse(m2.Groups[4].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            // Outside ls-xpbuilder, %IX4.5 is byte 4 bit 5, so it becomes bit 37 in IEC:I:FLAT. A
            // flat %IX37 yields the same bit, so the two forms collide in an audit.
            if (vk != "ls-xpbuilder" && code == "X")
            {
                return FSharpOption<Tuple<string, long, long>>.Some(Tuple.Create("IEC:" + m2.Groups[1].Value + ":FLAT", major * 8L + minor, 1L));
            }
            // Otherwise the first number selects the area: %MW3.2 gives IEC:M:3, start 32, width
            // at least 16.
            var area = $"IEC:{m2.Groups[1].Value}:{major}";
            return FSharpOption<Tuple<string, long, long>>.Some(Tuple.Create(area, minor * unit, Math.Max(unit, typeBits)));
        }

        return ParseS7BitSpan(addr, typeBits);
    }

    /// <summary>
    /// Returns the bits an address occupies for the given vendor without reserving anything; blank
    /// text gives None.
    /// </summary>
    public static FSharpOption<Tuple<string, long, long>> tryParseAuditDeviceBitSpan(string? vendorKey, string? rawAddr, string? dataType)
    {
        var addr = (rawAddr ?? "").Trim().ToUpperInvariant();
        if (string.IsNullOrEmpty(addr))
        {
            return FSharpOption<Tuple<string, long, long>>.None;
        }
        var vk = (vendorKey ?? "").Trim().ToLowerInvariant();
        var dt = (dataType ?? "").Trim().ToUpperInvariant();
        long typeBits;
        // STRING counts as 32 bits and a blank type as 1; other types use dataTypeBits, raised to
        // at least 1.
        if (dt == "STRING")
        {
            typeBits = 32L;
        }
        else if (dt == "")
        {
            typeBits = 1L;
        }
        else
        {
            typeBits = Math.Max(1, VendorAddressValidation.dataTypeBits(dt));
        }
        // Only the GOT2000 key uses MELSEC device syntax; any other key, blank included, is read
        // as IEC or S7 text.
        if (vk == "mitsubishi-got2000")
        {
            return ParseMelsecGot2000BitSpan(addr, typeBits);
        }
        return ParseIecBitSpan(addr, vk, typeBits);
    }
}
