/*
 * Maps a program's explicit I/O bindings to bit ranges inside vendor-specific modules and reports
 * two kinds of error: Rockwell capacity overruns for the "l5x" key, and overlaps between bindings
 * with different addresses in the same module. The existing word-overlap findings are reduced to a
 * set of symbol pairs, and collisions whose pair appears there are not reported again. Each
 * binding is parsed according to the vendor key vk and turned into a Span through AddSpan. The
 * spans are then grouped by module, sorted, and compared pair by pair.
 */
namespace Melronor.Export.Abstractions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class VendorAddressValidation
{
    /// <summary>
    /// The result holds capacity errors in binding order, followed by collision errors. The
    /// incoming findings are used only as a suppression set and are not copied into the result.
    /// </summary>
    internal static FSharpList<VendorAddressFinding> CollectAddressFindings(FSharpList<VendorAddressFinding> existingWordOverlaps, VendorUserFbProgram prog, string vk, Unit unitVar)
    {
        // Keeps the findings that FindingFilter accepts and maps each one to a symbol pair; Choose
        // drops any finding the mapper returns None for.
        FSharpList<Tuple<string, string>> reportedPairs =
            ListModule.Choose<VendorAddressFinding, Tuple<string, string>>(FindingToBindingMapper.Instance,
                ListModule.Filter<VendorAddressFinding>(FindingFilter.Instance, existingWordOverlaps));
        // Collision checks look pairs up in (lower, higher) symbol order, so a pair only
        // suppresses a collision when stored in that order.
        FSharpSet<Tuple<string, string>> knownOverlaps = new FSharpSet<Tuple<string, string>>(reportedPairs);

        // In these anchored IEC patterns, group 1 is the I/Q letter and the groups after it are
        // decimal parts. Each pattern in a triple/pair/single set has a different dot count, so at
        // most one of them matches a given address.
        Regex bitTriple = new Regex("^%([IQ])X(\\d+)\\.(\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);
        Regex bitPair = new Regex("^%([IQ])X(\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);
        Regex bitSingle = new Regex("^%([IQ])X(\\d+)$", RegexOptions.CultureInvariant);
        // The word patterns accept W or D as the size letter, so %IW4 and %ID4 parse to the same
        // index.
        Regex wordTriple = new Regex("^%([IQ])[WD](\\d+)\\.(\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);
        Regex wordPair = new Regex("^%([IQ])[WD](\\d+)\\.(\\d+)$", RegexOptions.CultureInvariant);
        Regex wordSingle = new Regex("^%([IQ])[WD](\\d+)$", RegexOptions.CultureInvariant);
        // These are the device forms for the "gxw3" key: an X or Y bit device with a hexadecimal
        // number, and a D register with a decimal number.
        Regex melsecBit = new Regex("^([XY])([0-9A-F]+)$", RegexOptions.CultureInvariant);
        Regex melsecWord = new Regex("^D(\\d+)$", RegexOptions.CultureInvariant);

        HashSet<string> seenSymbols = new HashSet<string>(StringComparer.Ordinal);
        // seenSymbols is handed to ExplicitBindingFilter and stays shared across all of its calls
        // while explicitBindings(prog) is filtered.
        FSharpList<Tuple<string, string, bool, string>> bindings =
            ListModule.Filter<Tuple<string, string, bool, string>>(new ExplicitBindingFilter(seenSymbols), explicitBindings(prog));
        var spans = new List<Span>();
        var findings = new List<VendorAddressFinding>();

        foreach (Tuple<string, string, bool, string> binding in bindings)
        {
            string symbol = binding.Item1;
            string rawAddress = binding.Item2;
            bool isOutput = binding.Item3;
            string dataType = binding.Item4;
            // Regex matching, the stored span address and the same-address check in the collision
            // pass all use this normalized form.
            string address = normalizeAddress(rawAddress);
            // A null data type becomes an empty name, which takes the non-BOOL path in every
            // vendor branch.
            string typeName = dataType == null ? "" : dataType.Trim().ToUpperInvariant();
            // The width only affects the CODESYS and "gxw3" word spans, which use it as a minimum
            // of 32 bits.
            long typeBits = dataTypeBits(typeName);

            // Vendor keys are compared ordinally and case-sensitively. Any other key skips every
            // branch, so its result is empty.
            if (string.Equals(vk, "codesys"))
            {
                // The area follows the binding direction, not the I/Q letter in the address, so an
                // input bound to a %Q address still lands in CODESYS_I.
                string area = isOutput ? "Q" : "I";
                if (string.Equals(typeName, "BOOL"))
                {
                    FSharpOption<long> bit = ParseIecAddress(bitTriple, bitPair, bitSingle, address);
                    if (bit != null && bit.Value >= 0L)
                    {
                        long bitIndex = bit.Value;
                        // The note splits the flat bit index into byte and bit: index 19 on an
                        // output reads %QX2.3 (19 / 8 = 2, 19 % 8 = 3).
                        AddSpan(spans, symbol, address, "CODESYS_" + area, bitIndex, 1L, $"%{area}X{bitIndex / 8L}.{bitIndex % 8L}");
                    }
                }
                else
                {
                    // The word index folds the parts as base-256/16/1 weights: %IW1.2 gives 1 * 16
                    // + 2 = 18, and %IW1.2.3 gives 256 + 32 + 3 = 291.
                    Match triple = wordTriple.Match(address);
                    Match pair = wordPair.Match(address);
                    Match single = wordSingle.Match(address);
                    FSharpOption<long> word = null;
                    if (triple.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(triple.Groups[2].Value);
                        FSharpOption<long> second = tryParseDec64(triple.Groups[3].Value);
                        FSharpOption<long> third = tryParseDec64(triple.Groups[4].Value);
                        // If any part fails tryParseDec64, word stays null and the binding adds no
                        // span.
                        if (first != null && second != null && third != null)
                            word = FSharpOption<long>.Some(first.Value * 256L + second.Value * 16L + third.Value);
                    }
                    else if (pair.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(pair.Groups[2].Value);
                        FSharpOption<long> second = tryParseDec64(pair.Groups[3].Value);
                        if (first != null && second != null)
                            word = FSharpOption<long>.Some(first.Value * 16L + second.Value);
                    }
                    else if (single.Success)
                    {
                        word = tryParseDec64(single.Groups[2].Value);
                    }

                    // Words are 32 bits wide here. Index 18 covers bits 576 to 607, and a type
                    // wider than 32 bits extends the span into the next words.
                    if (word != null && word.Value >= 0L)
                    {
                        long wordIndex = word.Value;
                        AddSpan(spans, symbol, address, "CODESYS_" + area, wordIndex * 32L, Math.Max(32L, typeBits), $"%{area}D{wordIndex}");
                    }
                }
            }
            else if (string.Equals(vk, "sysmac") || string.Equals(vk, "twincat"))
            {
                // Both keys share one mapping. BOOLs go into the DI/DO modules by flat bit index,
                // and other types go into the AI/AO modules by channel.
                if (string.Equals(typeName, "BOOL"))
                {
                    FSharpOption<long> bit = ParseIecAddress(bitTriple, bitPair, bitSingle, address);
                    if (bit != null && bit.Value >= 0L)
                    {
                        long bitIndex = bit.Value;
                        AddSpan(spans, symbol, address, isOutput ? "ECAT_DO" : "ECAT_DI", bitIndex, 1L, $"bit[{bitIndex}]");
                    }
                }
                else
                {
                    Match triple = wordTriple.Match(address);
                    Match pair = wordPair.Match(address);
                    Match single = wordSingle.Match(address);
                    // The channel uses the same part folding as the CODESYS word index.
                    FSharpOption<long> channel = null;
                    if (triple.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(triple.Groups[2].Value);
                        FSharpOption<long> second = tryParseDec64(triple.Groups[3].Value);
                        FSharpOption<long> third = tryParseDec64(triple.Groups[4].Value);
                        if (first != null && second != null && third != null)
                            channel = FSharpOption<long>.Some(first.Value * 256L + second.Value * 16L + third.Value);
                    }
                    else if (pair.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(pair.Groups[2].Value);
                        FSharpOption<long> second = tryParseDec64(pair.Groups[3].Value);
                        if (first != null && second != null)
                            channel = FSharpOption<long>.Some(first.Value * 16L + second.Value);
                    }
                    else if (single.Success)
                    {
                        channel = tryParseDec64(single.Groups[2].Value);
                    }

                    if (channel != null && channel.Value >= 0L)
                    {
                        long channelIndex = channel.Value;
                        // Channels have a length of 1, so two analog bindings collide only when
                        // different address strings reach the same channel, such as %IW18 and
                        // %IW1.2, which both give 18.
                        AddSpan(spans, symbol, address, isOutput ? "ECAT_AO" : "ECAT_AI", channelIndex, 1L, $"ch[{channelIndex}]");
                    }
                }
            }
            else if (string.Equals(vk, "gxw3"))
            {
                if (string.Equals(typeName, "BOOL"))
                {
                    string device = isOutput ? "Y" : "X";
                    Match deviceMatch = melsecBit.Match(address);
                    FSharpOption<long> bit;
                    if (deviceMatch.Success)
                    {
                        string letter = deviceMatch.Groups[1].Value;
                        // A device letter that disagrees with the binding direction yields no
                        // index, so an output bound to X10 adds no span. Addresses that are not in
                        // X/Y form fall back to the IEC bit forms.
                        bool matchesDirection = isOutput ? string.Equals(letter, "Y") : string.Equals(letter, "X");
                        bit = matchesDirection ? tryParseHexVal64(deviceMatch.Groups[2].Value) : null;
                    }
                    else
                    {
                        bit = ParseIecAddress(bitTriple, bitPair, bitSingle, address);
                    }

                    if (bit != null && bit.Value >= 0L)
                    {
                        long bitIndex = bit.Value;
                        // The note prints the index in hex, so X1F parses to 31 and is shown again
                        // as X1F.
                        AddSpan(spans, symbol, address, "MELSEC_" + device, bitIndex, 1L, $"{device}{bitIndex:X}");
                    }
                }
                else
                {
                    // IEC word addresses are placed above a fixed register base, with outputs at
                    // 1500 and inputs at 1000.
                    long baseRegister = isOutput ? 1500L : 1000L;
                    Match register = melsecWord.Match(address);
                    Match triple = wordTriple.Match(address);
                    Match pair = wordPair.Match(address);
                    Match single = wordSingle.Match(address);
                    FSharpOption<long> registerIndex = null;
                    // A literal D register is used as it stands, without the base offset.
                    if (register.Success)
                    {
                        registerIndex = tryParseDec64(register.Groups[1].Value);
                    }
                    else if (triple.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(triple.Groups[2].Value);
                        FSharpOption<long> second = tryParseDec64(triple.Groups[3].Value);
                        FSharpOption<long> third = tryParseDec64(triple.Groups[4].Value);
                        if (first != null && second != null && third != null)
                            registerIndex = FSharpOption<long>.Some(baseRegister + (first.Value * 256L + second.Value * 16L + third.Value) * 2L);
                    }
                    else if (pair.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(pair.Groups[2].Value);
                        FSharpOption<long> second = tryParseDec64(pair.Groups[3].Value);
                        if (first != null && second != null)
                            registerIndex = FSharpOption<long>.Some(baseRegister + (first.Value * 16L + second.Value) * 2L);
                    }
                    else if (single.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(single.Groups[2].Value);
                        if (first != null)
                            registerIndex = FSharpOption<long>.Some(baseRegister + first.Value * 2L);
                    }

                    if (registerIndex != null && registerIndex.Value >= 0L)
                    {
                        long registerNumber = registerIndex.Value;
                        // Registers advance 16 bits each, but spans are at least 32 bits long. So
                        // D1000 (bits 16000 to 16031) overlaps D1001, which starts at bit 16016.
                        AddSpan(spans, symbol, address, "MELSEC_D", registerNumber * 16L, Math.Max(32L, typeBits), $"D{registerNumber}");
                    }
                }
            }
            else if (string.Equals(vk, "l5x"))
            {
                if (string.Equals(typeName, "BOOL"))
                {
                    FSharpOption<long> bit = ParseIecAddress(bitTriple, bitPair, bitSingle, address);
                    if (bit != null && bit.Value >= 0L)
                    {
                        long bitIndex = bit.Value;
                        // Indexes from 2048 upward become an error finding instead of a span, so
                        // they never take part in collision checks.
                        if (bitIndex >= 2048L)
                        {
                            findings.Add(new VendorAddressFinding("CHANNEL_EXCEEDS_MODULE_CAPACITY", "ERROR", symbol, address,
                                $"{symbol} maps to bit index {bitIndex}, exceeding Rockwell 1756 {(isOutput ? "DO" : "DI")} capacity (2048 points across 64 slots)."));
                        }
                        else
                        {
                            string module = isOutput ? "LOGIX_DO" : "LOGIX_DI";
                            AddSpan(spans, symbol, address, module, bitIndex, 1L, $"{module} bit[{bitIndex}]");
                        }
                    }
                }
                else
                {
                    Match triple = wordTriple.Match(address);
                    Match pair = wordPair.Match(address);
                    Match single = wordSingle.Match(address);
                    FSharpOption<long> channel = null;
                    if (triple.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(triple.Groups[2].Value);
                        FSharpOption<long> second = tryParseDec64(triple.Groups[3].Value);
                        FSharpOption<long> third = tryParseDec64(triple.Groups[4].Value);
                        if (first != null && second != null && third != null)
                            channel = FSharpOption<long>.Some(first.Value * 256L + second.Value * 16L + third.Value);
                    }
                    else if (pair.Success)
                    {
                        FSharpOption<long> first = tryParseDec64(pair.Groups[2].Value);
                        FSharpOption<long> second = tryParseDec64(pair.Groups[3].Value);
                        if (first != null && second != null)
                            channel = FSharpOption<long>.Some(first.Value * 16L + second.Value);
                    }
                    else if (single.Success)
                    {
                        channel = tryParseDec64(single.Groups[2].Value);
                    }

                    if (channel != null && channel.Value >= 0L)
                    {
                        long channelIndex = channel.Value;
                        // Channels from 512 upward become an error finding instead of a span, so
                        // they are likewise left out of collision checks.
                        if (channelIndex >= 512L)
                        {
                            findings.Add(new VendorAddressFinding("CHANNEL_EXCEEDS_MODULE_CAPACITY", "ERROR", symbol, address,
                                $"{symbol} maps to analog channel {channelIndex}, exceeding Rockwell 1756 {(isOutput ? "AO" : "AI")} capacity (512 channels)."));
                        }
                        else
                        {
                            string module = isOutput ? "LOGIX_AO" : "LOGIX_AI";
                            AddSpan(spans, symbol, address, module, channelIndex, 1L, $"{module} ch[{channelIndex}]");
                        }
                    }
                }
            }
        }

        // Spans are grouped by the key SpanModuleKeySelector picks, and only spans in the same
        // group are compared.
        FSharpList<Tuple<string, FSharpList<Span>>> groups =
            ListModule.GroupBy<Span, string>(SpanModuleKeySelector.Instance, SeqModule.ToList<Span>(spans));
        foreach (Tuple<string, FSharpList<Span>> group in groups)
        {
            string moduleKey = group.Item1;
            // The sort key is a (long, string) pair taken from SpanBitSortKeySelector.
            FSharpList<Span> sorted = ListModule.SortBy<Span, Tuple<long, string>>(SpanBitSortKeySelector.Instance, group.Item2);
            // Each span is compared with every later span in the group, and the loop never stops
            // early. A run of mutually overlapping spans therefore yields one finding per
            // overlapping pair.
            for (int firstIndex = 0; firstIndex <= sorted.Length - 2; firstIndex++)
            {
                Span left = sorted[firstIndex];
                for (int secondIndex = firstIndex + 1; secondIndex <= sorted.Length - 1; secondIndex++)
                {
                    Span right = sorted[secondIndex];
                    // The test only checks that right starts before left ends, so it relies on the
                    // sort placing right at or after left's start. For example, left at 576 with
                    // length 32 and right at 600 collide because 600 < 608. Spans with equal
                    // normalized addresses are never reported.
                    if (right.startBit < left.startBit + left.lengthBits && !string.Equals(left.address, right.address))
                    {
                        // The symbols are ordered with F# generic comparison, so the lookup key is
                        // the same whichever span sorted first.
                        string lowSymbol = LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<string>(left.symbol, right.symbol) ? left.symbol : right.symbol;
                        string highSymbol = LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<string>(left.symbol, right.symbol) ? right.symbol : left.symbol;
                        if (!knownOverlaps.Contains(new Tuple<string, string>(lowSymbol, highSymbol)))
                        {
                            // A missing alignment note (None) falls back to the address itself in
                            // the message.
                            string leftTarget = left.alignmentNote != null ? left.alignmentNote.Value : left.address;
                            string rightTarget = right.alignmentNote != null ? right.alignmentNote.Value : right.address;
                            findings.Add(new VendorAddressFinding("VENDOR_ADDRESS_COLLISION", "ERROR",
                                left.symbol + ", " + right.symbol,
                                left.address + " / " + right.address,
                                $"{left.symbol} ({left.address} -> {leftTarget}) collides with {right.symbol} ({right.address} -> {rightTarget}) in {moduleKey} ({vk})."));
                        }
                    }
                }
            }
        }

        // Capacity errors come first because they are added during the binding loop, and
        // collisions follow in group and sort order.
        return SeqModule.ToList<VendorAddressFinding>(findings);
    }
}
