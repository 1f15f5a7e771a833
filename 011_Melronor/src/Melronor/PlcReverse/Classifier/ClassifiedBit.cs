using System;
using System.Collections;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Classifier
{
    /// <summary>
    /// One classified bit: the address or name as read, its kind, the address kind derived from
    /// the kind, the device (rest) and API split off the name, the vendor and a confidence score.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ClassifiedBit : IEquatable<ClassifiedBit>, IStructuralEquatable, IComparable<ClassifiedBit>, IComparable, IStructuralComparable
    {
        internal readonly string bitText;
        internal readonly BitKind bitKind;
        internal readonly AddressKind addressMode;
        internal readonly FSharpOption<string> bitDevice;
        internal readonly FSharpOption<string> bitApi;
        internal readonly string vendorName;
        internal readonly double confidenceValue;

        public ClassifiedBit(string bit, BitKind kind, AddressKind addressKind, FSharpOption<string> device, FSharpOption<string> api, string vendor, double confidence)
        {
            bitText = bit;
            bitKind = kind;
            addressMode = addressKind;
            bitDevice = device;
            bitApi = api;
            vendorName = vendor;
            confidenceValue = confidence;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Bit => bitText;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public BitKind Kind => bitKind;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public AddressKind AddressKind => addressMode;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public FSharpOption<string> Device => bitDevice;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public FSharpOption<string> Api => bitApi;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string Vendor => vendorName;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public double Confidence => confidenceValue;

        public override string ToString() => $"{{ Bit = \"{bitText}\"; Kind = {bitKind}; AddressKind = {addressMode}; Confidence = {confidenceValue} }}";

        public int CompareTo(ClassifiedBit obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((ClassifiedBit)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            ClassifiedBit o = (ClassifiedBit)obj;
            if (o == null) return 1;
            int c = string.CompareOrdinal(bitText, o.bitText);
            if (c != 0) return c;
            c = bitKind.CompareTo(o.bitKind);
            if (c != 0) return c;
            c = addressMode.CompareTo(o.addressMode);
            if (c != 0) return c;
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, bitDevice, o.bitDevice);
            if (c != 0) return c;
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, bitApi, o.bitApi);
            if (c != 0) return c;
            c = string.CompareOrdinal(vendorName, o.vendorName);
            if (c != 0) return c;
            return confidenceValue.CompareTo(o.confidenceValue);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (confidenceValue.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((vendorName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, bitApi) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, bitDevice) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (addressMode.GetHashCode() + ((num << 6) + (num >> 2)));
            num = -1640531527 + (bitKind.GetHashCode() + ((num << 6) + (num >> 2)));
            return -1640531527 + ((bitText?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp) => obj is ClassifiedBit o && Equals(o);

        public bool Equals(ClassifiedBit obj)
        {
            if (obj == null) return false;
            return string.Equals(bitText, obj.bitText) && bitKind.Equals(obj.bitKind) && addressMode.Equals(obj.addressMode)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(bitDevice, obj.bitDevice)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(bitApi, obj.bitApi)
                && string.Equals(vendorName, obj.vendorName) && confidenceValue.Equals(obj.confidenceValue);
        }

        public override bool Equals(object obj) => obj is ClassifiedBit o && Equals(o);
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class BitKindModule
    {
        /// <summary>Command bits are outputs, Observe bits inputs, Unknown stays Unknown; every other kind is memory.</summary>
        public static AddressKind toAddressKind(BitKind k)
        {
            switch (k.Tag)
            {
                case BitKind.Tags.Command: return AddressKind.OUT;
                case BitKind.Tags.Observe: return AddressKind.IN;
                case BitKind.Tags.Unknown: return AddressKind.Unknown;
                default: return AddressKind.MEM;
            }
        }
    }

    /// <summary>Vendor family of a bit, read from the vendor name the ingestor reports.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class VendorKind : IEquatable<VendorKind>, IStructuralEquatable
    {
        private static readonly string[] Names = { "Ls", "Mitsu", "Omron", "Siemens", "Ab", "Fuji", "Generic" };
        private readonly int _tag;

        internal VendorKind(int tag) { _tag = tag; }

        public static VendorKind Ls { get; } = new VendorKind(0);
        public static VendorKind Mitsu { get; } = new VendorKind(1);
        public static VendorKind Omron { get; } = new VendorKind(2);
        public static VendorKind Siemens { get; } = new VendorKind(3);
        public static VendorKind Ab { get; } = new VendorKind(4);
        public static VendorKind Fuji { get; } = new VendorKind(5);
        public static VendorKind Generic { get; } = new VendorKind(6);

        public int Tag => _tag;
        public override string ToString() => Names[_tag];
        public override int GetHashCode() => _tag;
        public int GetHashCode(IEqualityComparer comp) => _tag;
        public bool Equals(VendorKind obj) => obj != null && _tag == obj._tag;
        public bool Equals(object obj, IEqualityComparer comp) => obj is VendorKind o && Equals(o);
        public override bool Equals(object obj) => obj is VendorKind o && Equals(o);
    }

    /// <summary>Address rules per vendor family, used by BitClassifier before any name rule.</summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class VendorRules
    {
        private static readonly Regex omronCioRx = new Regex(@"^(CIO\s*)?\d+\.\d{1,2}$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex omronMemoryRx = new Regex(@"^(W|H|A)\d+(\.\d{1,2})?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex omronTimerCounterRx = new Regex(@"^(T|C|TIM|CNT)\d+$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex lsMemoryRx = new Regex(@"^[MKLFN][0-9A-F]+(\.[0-9A-F])?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex lsTimerCounterRx = new Regex(@"^[TC]\d+$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex siemensTimerCounterRx = new Regex(@"^[TCZ]\d+$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex dataRegRx = new Regex(@"^(D|R|ZR|DM|EM|%MW|%DW)\d+$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>"LS"/"XGT"/"XGK"/"XGI" → Ls, "Mitsubishi"/"Melsec" → Mitsu, and so on; anything else is Generic.</summary>
        public static VendorKind normalizeVendor(string vendor)
        {
            string v = (vendor ?? "").Trim().ToUpperInvariant();
            if (v.StartsWith("LS") || v.StartsWith("XG")) return VendorKind.Ls;
            if (v.StartsWith("MITSU") || v.StartsWith("MELSEC") || v.StartsWith("GX")) return VendorKind.Mitsu;
            if (v.StartsWith("OMRON")) return VendorKind.Omron;
            if (v.StartsWith("SIEMENS") || v.StartsWith("STEP7") || v.StartsWith("TIA")) return VendorKind.Siemens;
            if (v.StartsWith("ROCKWELL") || v.StartsWith("AB") || v.StartsWith("ALLEN")) return VendorKind.Ab;
            if (v.StartsWith("FUJI")) return VendorKind.Fuji;
            return VendorKind.Generic;
        }

        public static bool isRawOutputK(VendorKind vk, string bit)
        {
            if (string.IsNullOrEmpty(bit)) return false;
            if (PatternTable3.IecOutRegex.IsMatch(bit)) return true;
            switch (vk.Tag)
            {
                case 1: return MitsuPatterns.outputHexRx.IsMatch(bit);
                case 3: return PatternTable3.SiemensOutRegex.IsMatch(bit);
                case 4: return ClassifierPatterns.LocalIoOutPattern.IsMatch(bit);
                default: return false;
            }
        }

        public static bool isRawInputK(VendorKind vk, string bit)
        {
            if (string.IsNullOrEmpty(bit)) return false;
            if (PatternTable3.IecInRegex.IsMatch(bit)) return true;
            switch (vk.Tag)
            {
                case 1: return MitsuPatterns.inputHexRx.IsMatch(bit);
                case 3: return PatternTable3.SiemensInRegex.IsMatch(bit);
                case 4: return ClassifierPatterns.LocalIoInPattern.IsMatch(bit);
                default: return false;
            }
        }

        public static bool isRawInput(string vendor, string bit) => isRawInputK(normalizeVendor(vendor), bit);

        public static bool isMemoryK(VendorKind vk, string bit)
        {
            if (string.IsNullOrEmpty(bit)) return false;
            switch (vk.Tag)
            {
                case 0: return lsMemoryRx.IsMatch(bit);
                case 1:
                    return MitsuPatterns.internalRelayRx.IsMatch(bit) || MitsuPatterns.latchRelayRx.IsMatch(bit) || MitsuPatterns.annunciatorRx.IsMatch(bit)
                        || MitsuPatterns.linkRelayRx.IsMatch(bit) || MitsuPatterns.systemMemoryRx.IsMatch(bit) || MitsuPatterns.dataBitRx.IsMatch(bit)
                        || MitsuPatterns.wordBitRx.IsMatch(bit) || MitsuPatterns.indexedMemoryRx.IsMatch(bit) || MitsuPatterns.latchBitHexRx.IsMatch(bit);
                case 2: return omronMemoryRx.IsMatch(bit);
                case 3: return PatternTable3.MemoryRegex.IsMatch(bit);
                default: return bit.StartsWith("%M", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool isTimerCounterK(VendorKind vk, string bit)
        {
            if (string.IsNullOrEmpty(bit)) return false;
            switch (vk.Tag)
            {
                case 0: return lsTimerCounterRx.IsMatch(bit);
                case 1: return MitsuPatterns.timerRx.IsMatch(bit) || MitsuPatterns.counterRx.IsMatch(bit);
                case 2: return omronTimerCounterRx.IsMatch(bit);
                case 3: return siemensTimerCounterRx.IsMatch(bit);
                default: return false;
            }
        }

        public static bool isDataReg(string bit) => !string.IsNullOrEmpty(bit) && dataRegRx.IsMatch(bit);

        public static bool isOmronCioK(VendorKind vk, string bit) => vk.Tag == 2 && !string.IsNullOrEmpty(bit) && omronCioRx.IsMatch(bit);

        public static bool isAbDeviceCommandK(VendorKind vk, string bit) => vk.Tag == 4 && !string.IsNullOrEmpty(bit) && ClassifierPatterns.AbDotOutPattern.IsMatch(bit);

        public static bool isAbDeviceFeedbackK(VendorKind vk, string bit) => vk.Tag == 4 && !string.IsNullOrEmpty(bit) && ClassifierPatterns.AbDotInPattern.IsMatch(bit);

        public static bool isSiemensDeviceCommandK(VendorKind vk, string bit) => vk.Tag == 3 && !string.IsNullOrEmpty(bit) && PatternTable3.DbOutRegex.IsMatch(bit);

        public static bool isSiemensDeviceFeedbackK(VendorKind vk, string bit) => vk.Tag == 3 && !string.IsNullOrEmpty(bit) && PatternTable3.DbInRegex.IsMatch(bit);
    }

    /// <summary>Korean work-state and HMI/internal words in symbol comments.</summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class KoreanWorkState
    {
        internal static readonly string[] WorkStateWords = { "진행중", "동작중", "운전중", "작업중", "공정중", "대기중" };
        internal static readonly string[] HmiOrInternalWords = { "HMI", "터치", "화면", "내부", "임시", "TEMP", "TMP" };

        private static bool containsAny(string name, string[] words)
        {
            if (string.IsNullOrEmpty(name)) return false;
            foreach (string w in words)
                if (name.Contains(w, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        public static bool isWorkState(string name) => containsAny(name, WorkStateWords);

        public static bool isHmiOrInternal(string name) => containsAny(name, HmiOrInternalWords);
    }
}
