using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Classifier;

public static partial class LsClassifier
{
    /// <summary>
    /// Bundles the four lookup tables every classifier call reads; as a struct its copies hold the
    /// same list and dictionary instances, so an entry added through one copy's dictionary is seen
    /// through every other copy.
    /// </summary>
    [System.Serializable]
    public struct Options : System.IEquatable<Options>, System.Collections.IStructuralEquatable
    {
        internal Microsoft.FSharp.Collections.FSharpList<XgkSlotConfig.Slot> xgkSlotList;

        /// <summary>
        /// Module info keyed by an integer pair, read by LsCardClassifier.lookupBySlotMap.
        /// </summary>
        internal System.Collections.Generic.Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMapIndex;

        /// <summary>
        /// Card kinds per address string, read by LsCardClassifier.kindOf.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, BitKind> lsCardKinds;

        /// <summary>
        /// Symbol names keyed by bit address; with the default comparer, keys match ordinally and
        /// case-sensitively.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, string> bitNames;

        public Options(Microsoft.FSharp.Collections.FSharpList<XgkSlotConfig.Slot> xgkSlots, System.Collections.Generic.Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMap, System.Collections.Generic.Dictionary<string, BitKind> lsCards, System.Collections.Generic.Dictionary<string, string> nameByBit)
        {
            this.xgkSlotList = xgkSlots;
            this.slotMapIndex = slotMap;
            this.lsCardKinds = lsCards;
            this.bitNames = nameByBit;
        }

        public override string ToString()
            => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Options, string>>(new PrintfFormat<FSharpFunc<Options, string>, Unit, string, string, Options>("%+A")).Invoke(this);

        /// <summary>
        /// Folds each field's hash into num by adding a fixed constant and shifted copies of the
        /// running value; fields enter in reverse declaration order (NameByBit first, XgkSlots
        /// last), so reordering these lines changes every hash but not equality.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            var num = 0;
            num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Generic.Dictionary<string, string>>(comp, NameByBit) + (num << 6) + (num >> 2);
            num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Generic.Dictionary<string, BitKind>>(comp, LsCards) + (num << 6) + (num >> 2);
            num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Generic.Dictionary<(int, int), XgwxModuleParser.ModuleInfo>>(comp, SlotMap) + (num << 6) + (num >> 2);
            num = -1640531527 + XgkSlots.GetHashCode(comp) + (num << 6) + (num >> 2);
            return num;
        }

        public override int GetHashCode()
            => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares XgkSlots first and stops at the first field that differs, so the dictionaries
        /// are only compared when the earlier fields match; the comparer is passed to every field
        /// comparison.
        /// </summary>
        public bool Equals(Options obj, System.Collections.IEqualityComparer comp)
        {
            if (!XgkSlots.Equals(obj.XgkSlots, comp))
            {
                return false;
            }

            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, SlotMap, obj.SlotMap)
                ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, LsCards, obj.LsCards)
                    ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, NameByBit, obj.NameByBit)
                    : false
                : false;
        }

        /// <summary>
        /// Returns false for null or any non-Options object instead of throwing.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            => obj is not null
               && obj is Options obj1
               && Equals(obj1, comp);

        /// <summary>
        /// Same field order and short-circuiting as the comparer overload, using the default
        /// generic equality for each field.
        /// </summary>
        public bool Equals(Options obj)
        {
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(XgkSlots, obj.XgkSlots))
            {
                return false;
            }

            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(SlotMap, obj.SlotMap)
                ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(LsCards, obj.LsCards)
                    ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(NameByBit, obj.NameByBit)
                    : false
                : false;
        }

        public override bool Equals(object? obj)
            => obj is not null
               && obj is Options obj1
               && Equals(obj1);

        public Microsoft.FSharp.Collections.FSharpList<XgkSlotConfig.Slot> XgkSlots => xgkSlotList;

        public System.Collections.Generic.Dictionary<(int, int), XgwxModuleParser.ModuleInfo> SlotMap => slotMapIndex;

        public System.Collections.Generic.Dictionary<string, BitKind> LsCards => lsCardKinds;

        public System.Collections.Generic.Dictionary<string, string> NameByBit => bitNames;
    }

    /// <summary>
    /// Returns a copy of the shared default struct; its collections are the same empty instances
    /// for every caller, so anything added to them appears in every later default.
    /// </summary>
    public static Options defaultOptions => LsClassifierDefaults.defaultOpts;

    internal static System.Text.RegularExpressions.Regex iecOutRx => LsClassifierDefaults.iecOutPattern;

    internal static System.Text.RegularExpressions.Regex iecInRx => LsClassifierDefaults.iecInPattern;

    internal static System.Text.RegularExpressions.Regex iecMemRx => LsClassifierDefaults.iecMemPattern;
    /// <summary>
    /// True when the bit is % followed by one of the memory area letters, an optional size letter
    /// and a digit, e.g. %MW10 or %M0.
    /// </summary>
    internal static bool isIecMemory(string bit) => iecMemRx.IsMatch(bit);

    internal static System.Text.RegularExpressions.Regex xgkPRx => LsClassifierDefaults.xgkPPattern;

    internal static System.Text.RegularExpressions.Regex xgkURx => LsClassifierDefaults.xgkUPattern;

    internal static System.Text.RegularExpressions.Regex xgkMemDecRx => LsClassifierDefaults.xgkMemDecPattern;

    internal static System.Text.RegularExpressions.Regex xgkMemHexRx => LsClassifierDefaults.xgkMemHexPattern;

    internal static System.Text.RegularExpressions.Regex xgkFlagRx => LsClassifierDefaults.xgkFlagPattern;

    internal static System.Text.RegularExpressions.Regex tcRx => LsClassifierDefaults.tcPattern;

    /// <summary>
    /// Returns the name mapped to the bit in NameByBit, or an empty string when the bit has no
    /// entry; TryGetValue overwrites the initial value of r either way.
    /// </summary>
    internal static string getSymbol(Options opts, string bit)
    {
        var r = "";
        return opts.NameByBit.TryGetValue(bit, out r) ? r : "";
    }

    /// <summary>
    /// Returns the first hit as (kind, command flag, confidence): %Q prefix 0.95, symbol name
    /// suffix 0.95, slot map 0.9, card kinds 0.85, otherwise Command at 0.7. Within each source
    /// tags 0 and 1 give Command and Observe, and any other kind is returned as-is, flag false,
    /// 0.05 lower.
    /// </summary>
    internal static Tuple<BitKind, bool, double> ClassifyWithSymbol(Options opts, string bit, string symbolName)
    {
        // Checked before any table so a %Q bit counts as a command whatever its symbol name says.
        if (bit.StartsWith("%Q", System.StringComparison.Ordinal))
        {
            return new Tuple<BitKind, bool, double>(BitKind.Command, true, 0.95);
        }

        var fs = LsCardClassifier.tryNameSuffix(symbolName);
        {
            if (fs != null)
            {
                switch (fs.Value.Tag)
                {
                    case 0:
                        return new Tuple<BitKind, bool, double>(BitKind.Command, true, 0.95);
                    case 1:
                        return new Tuple<BitKind, bool, double>(BitKind.Observe, false, 0.95);
                    default:
                        var kind = fs.Value;
                        return new Tuple<BitKind, bool, double>(kind, false, 0.9);
                }
            }
        }

        // Reached only when the name suffix gave nothing; this lookup uses the bit address, not
        // the symbol name.
        fs = LsCardClassifier.lookupBySlotMap(opts.SlotMap, bit);
        {
            if (fs != null)
            {
                switch (fs.Value.Tag)
                {
                    case 1:
                        return new Tuple<BitKind, bool, double>(BitKind.Observe, false, 0.9);
                    case 0:
                        return new Tuple<BitKind, bool, double>(BitKind.Command, true, 0.9);
                    default:
                        var kind = fs.Value;
                        return new Tuple<BitKind, bool, double>(kind, false, 0.85);
                }
            }
        }

        fs = LsCardClassifier.kindOf(opts.LsCards, bit);
        {
            if (fs != null)
            {
                switch (fs.Value.Tag)
                {
                    case 0:
                        return new Tuple<BitKind, bool, double>(BitKind.Command, true, 0.85);
                    case 1:
                        return new Tuple<BitKind, bool, double>(BitKind.Observe, false, 0.85);
                    default:
                        var kind = fs.Value;
                        return new Tuple<BitKind, bool, double>(kind, false, 0.8);
                }
            }
        }

        // With no evidence at all the bit is assumed to be a command, at the lowest confidence
        // this method returns.
        return new Tuple<BitKind, bool, double>(BitKind.Command, true, 0.7);
    }

    /// <summary>
    /// Lets the symbol name decide before the address: a short memory-style prefix gives Memory at
    /// 0.9, a recognised I/O name prefix gives confidence 1, then the XGK slot list is searched by
    /// bit address, and only then ClassifyWithSymbol runs.
    /// </summary>
    public static Tuple<BitKind, bool, double> classifyXgkRawIo(Options opts, string bit, string symbolName)
    {
        if (LsCardClassifier.isShortMemoryPrefix(symbolName))
        {
            return new Tuple<BitKind, bool, double>(BitKind.Memory, false, 0.9);
        }

        var fs = LsCardClassifier.tryNamePrefixIo(symbolName);
        if (fs is not null)
        {
            switch (fs.Value.Tag)
            {
                case (1):
                    return new Tuple<BitKind, bool, double>(BitKind.Observe, false, 1);
                case (0):
                    return new Tuple<BitKind, bool, double>(BitKind.Command, true, 1);
                case (3):
                    return new Tuple<BitKind, bool, double>(BitKind.Memory, false, 1);
                default:
                    // Tags other than 0, 1 and 3 become Memory at 0.9 instead of passing their own
                    // kind through.
                    return new Tuple<BitKind, bool, double>(BitKind.Memory, false, 0.9);
            }
        }

        fs = XgkSlotConfig.lookupKind(opts.XgkSlots, bit);
        if (fs is not null)
        {
            switch (fs.Value.Tag)
            {
                case (1):
                    return new Tuple<BitKind, bool, double>(BitKind.Observe, false, 1);
                case (0):
                    return new Tuple<BitKind, bool, double>(BitKind.Command, true, 1);
                default:
                    var kind_ = fs.Value;
                    return new Tuple<BitKind, bool, double>(kind_, false, 0.9);
            }
        }

        return ClassifyWithSymbol(opts, bit, symbolName);
    }

    /// <summary>
    /// Returns the kind, an optional address set to the bit for %Q and %I, a second option that the
    /// branches in this method leave as None, and a confidence; null is how F# None is represented
    /// here.
    /// </summary>
    public static Tuple<BitKind, Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>, double> classifyBit(Options opts, string bit)
    {
        // Null or empty input yields Unknown with zero confidence rather than an exception.
        if (string.IsNullOrEmpty(bit))
        {
            return new Tuple<BitKind, Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>, double>(BitKind.Unknown, null, null, 0);
        }

        // Output and input prefixes are decided from the prefix alone at confidence 1, with no
        // table lookups; the ordinal comparison means lowercase %q or %i does not match here.
        if (bit.StartsWith("%Q", System.StringComparison.Ordinal))
        {
            return new Tuple<BitKind, Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>, double>(BitKind.Command, Microsoft.FSharp.Core.FSharpOption<string>.Some(bit), null, 1);
        }

        if (bit.StartsWith("%I", System.StringComparison.Ordinal))
        {
            return new Tuple<BitKind, Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>, double>(BitKind.Observe, Microsoft.FSharp.Core.FSharpOption<string>.Some(bit), null, 1);
        }

        return classifyLs(opts, bit);
    }

    /// <summary>
    /// Bit width of an LS size letter; only uppercase letters map, and 0 marks an unknown letter so
    /// parseLsAddress can reject it.
    /// </summary>
    internal static int lsWidthOf(char c)
        => c switch
        {
            'B' => 8,
            'D' => 32,
            'L' => 64,
            'W' => 16,
            'X' => 1,
            _ => 0,
        };

    /// <summary>
    /// Expects one to three parts with a number for each. One part is a unit index scaled by width
    /// (%MW10 gives %MW160); two parts are unit and bit, emitted as an X address (%MW10.3 gives
    /// %MX163) and empty when the bit is not below width; three parts weigh the first by 1024, the
    /// second by 64 and the third by width (%IX0.1.5 gives %IX69).
    /// </summary>
    internal static string formatAddress(char area, char typeCh, int width, string[] parts, long[] nums)
    {
        switch (parts.Length - 1)
        {
            case (0):
                return string.Concat("%", area.ToString(), typeCh.ToString(), (nums[0] * width).ToString(CultureInfo.InvariantCulture));
            case (1):
                return nums[1] >= width ? "" : string.Concat("%", area.ToString(), "X", (nums[0] * width + nums[1]).ToString(CultureInfo.InvariantCulture));
            default:
                return string.Concat("%", area.ToString(), typeCh.ToString(), (nums[0] * 1024L + nums[1] * 64L + nums[2] * width).ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Relies on normalizeLsAddress for a trimmed string of at least four characters starting with
    /// %; a[1] is the area and a[2] the size letter, both upper-cased so %mw10 and %MW10 give the
    /// same result. Any invalid piece yields an empty string.
    /// </summary>
    internal static string parseLsAddress(string a)
    {
        var area = char.ToUpperInvariant(a[1]);
        var typeCh = char.ToUpperInvariant(a[2]);
        var width = lsWidthOf(typeCh);
        if (width == 0 || !char.IsAsciiLetter(area))
        {
            return "";
        }

        // Empty entries are kept so inputs like %MW10. or %MW.3 produce an empty part that the
        // digit check rejects.
        var parts = a[3..].Split('.', System.StringSplitOptions.None);
        if (parts.Length > 3)
        {
            return "";
        }

        // Limiting each part to nine ASCII digits means long.Parse cannot fail, and the products
        // in formatAddress stay far inside the long range.
        var nums = new long[parts.Length];
        var anyBad = false;
        for (var i = 0; i < parts.Length; i++)
        {
            var p = parts[i];
            if (p.Length != 0 && p.Length <= 9 && StringModule.ForAll(DigitPredicate.Instance, p))
            {
                nums[i] = long.Parse(p);
            }
            else
            {
                anyBad = true;
            }
        }

        return anyBad ? "" : formatAddress(area, typeCh, width, parts, nums);
    }

    /// <summary>
    /// Returns an empty string for null or blank input, for fewer than four characters after
    /// trimming, or for no leading %; otherwise returns parseLsAddress's result, which may itself
    /// be empty.
    /// </summary>
    public static string normalizeLsAddress(string addr)
    {
        if (string.IsNullOrWhiteSpace(addr))
        {
            return "";
        }

        var a = addr.Trim();
        // Four characters is the minimum for %, area, size letter and one digit, and lets
        // parseLsAddress index a[1], a[2] and a[3..] without further checks.
        if (a.Length < 4 || a[0] != '%')
        {
            return "";
        }

        return parseLsAddress(a);
    }

    /// <summary>
    /// Wraps char.IsAsciiDigit as an F# function value so StringModule.ForAll can take it; one
    /// shared instance serves every call.
    /// </summary>
    [System.Serializable]
    internal sealed class DigitPredicate : FSharpFunc<char, bool>
    {
        internal static readonly DigitPredicate Instance = new DigitPredicate();

        public override bool Invoke(char c)
            => char.IsAsciiDigit(c);
    }
}
