/*
 * Turns a vendor-neutral user-FB program into a TwinCAT bundle made of four text artifacts and a
 * digest over them. renderBundle first resolves a TwincatLinkInfo for every global in two passes
 * over prog.Globals. Explicit hardware addresses are resolved before automatic, HMI and internal
 * bindings, so fixed channel indices are claimed before free ones are handed out. The claimed-slot
 * dictionary and four index sets are shared by every buildTwincatLink call within one render. The
 * finished name-to-link dictionary feeds the project XML and Structured Text renderers through two
 * lookup functions, and is read again row by row for the TSV and the CSV. The many small nested
 * classes are curried-function wrappers that apply printf-style formats one argument at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.PlcVendors.IecAddressOffsets;
using static Melronor.Codegen.Tc6UserFbCore;

namespace Melronor.Export.PlcVendors.BeckhoffTwincat;

/// <summary>
/// Beckhoff TwinCAT 3 emitter.
/// <para>
/// Produces a PLCopenXML project, a companion Structured Text listing, a 12-column
/// EtherCAT Terminal Links TSV and a TcHMI ADS symbol CSV.
/// </para>
/// Bit/word binding rules:
/// - BOOL globals bind only to bit addresses and bit-oriented terminals.
/// - Non-BOOL globals bind only to word-oriented analog terminals.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class BeckhoffTwincatEmitter {

    /// <summary>
    /// How a MELRONOR global is exposed on TwinCAT — derived once per global, consumed by
    /// both the project emitter and the TSV link rows so the carriers stay consistent.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class TwincatLinkInfo : IEquatable<TwincatLinkInfo>, IStructuralEquatable, IComparable<TwincatLinkInfo>, IComparable, IStructuralComparable

    {
        /// <summary>
        /// Backing field for PlcAddress; in this file it is assigned only by the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string PlcAddressValue;

        /// <summary>
        /// IEC address the global maps to: "%I*" or "%Q*" for EtherCAT-linked channels, a "%MX"
        /// marker bit for PHYS_IN_VALID BOOL HMI slots, or empty. InfoNameLookup treats an empty
        /// value as no mapping at all.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal string PlcAddress {
            [DebuggerNonUserCode]
            get {
                return PlcAddressValue;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string AdsExposureValue;

        /// <summary>
        /// ADS role string as set by buildTwincatLink: ProcessInput, ProcessOutput, TcHmiSymbol or
        /// Internal. The CSV pass in renderBundle counts HMI links whose value here is
        /// ProcessOutput.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal string AdsExposure {
            [DebuggerNonUserCode]
            get {
                return AdsExposureValue;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string EtherCatMasterValue;

        /// <summary>
        /// EtherCAT master device name. It is the fixed "Device 1 (EtherCAT)" for hardware links
        /// and empty for HMI and internal links.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal string EtherCatMaster {
            [DebuggerNonUserCode]
            get {
                return EtherCatMasterValue;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string CouplerBoxValue;

        /// <summary>
        /// Coupler terminal, fixed to "Term 1 (EK1100)" for hardware links. renderBundle records
        /// slot 1 as the coupler before any terminal is allocated.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal string CouplerBox {
            [DebuggerNonUserCode]
            get {
                return CouplerBoxValue;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string TerminalBoxValue;

        /// <summary>
        /// Terminal label built from the allocated slot number and a fixed terminal type per
        /// direction and signal kind, for example "Term 12 (EL2809)".
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal string TerminalBox {
            [DebuggerNonUserCode]
            get {
                return TerminalBoxValue;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ChannelPathValue;

        /// <summary>
        /// Channel within the terminal, numbered from 1. The number carries a "^Input", "^Output",
        /// "^Value" or "^Analog output" suffix. HMI slots hold "ADS_Port_851" here instead.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal string ChannelPath {
            [DebuggerNonUserCode]
            get {
                return ChannelPathValue;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string FullXaeLinkPathValue;

        /// <summary>
        /// Caret-joined path of master, coupler, terminal and channel behind a "TIID" prefix.
        /// PathLookup writes it as "address -&gt; path" and skips any link where this field is
        /// empty.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        internal string FullXaeLinkPath {
            [DebuggerNonUserCode]
            get {
                return FullXaeLinkPathValue;
            }
        }

        /// <summary>
        /// Stores the seven fields in record order without checking any of them, so each field may
        /// be null or empty. The comparisons below order null ordinally, and the hash code counts a
        /// null field as 0.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TwincatLinkInfo))]
        internal TwincatLinkInfo(string plcAddress, string adsExposure, string etherCatMaster, string couplerBox, string terminalBox, string channelPath, string fullXaeLinkPath) {
            PlcAddressValue = plcAddress;
            AdsExposureValue = adsExposure;
            EtherCatMasterValue = etherCatMaster;
            CouplerBoxValue = couplerBox;
            TerminalBoxValue = terminalBox;
            ChannelPathValue = channelPath;
            FullXaeLinkPathValue = fullXaeLinkPath;
        }

        /// <summary>
        /// Uses F#'s structured %+A formatting, which prints the record together with its field
        /// names. No artifact writer in this file calls it.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TwincatLinkInfo, string>>(new PrintfFormat<FSharpFunc<TwincatLinkInfo, string>, Unit, string, string, TwincatLinkInfo>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by ordinal comparison of PlcAddress, then AdsExposure, then the other five fields
        /// through CompareLinkInfos, stopping at the first difference. A null argument returns 1,
        /// so null sorts before this instance.
        /// </summary>
        public int CompareTo(TwincatLinkInfo obj) {
            if (obj == null) {
                return 1;
            }
            int num = string.CompareOrdinal(PlcAddressValue, obj.PlcAddressValue);
            if (num != 0) {
                return num;
            }
            int num2 = string.CompareOrdinal(AdsExposureValue, obj.AdsExposureValue);
            if (num2 != 0) {
                return num2;
            }
            return CompareLinkInfos(this, obj, null);
        }

        /// <summary>
        /// Non-generic IComparable entry point. The cast throws InvalidCastException for any object
        /// that is not a TwincatLinkInfo; null passes through to the null rule of the typed
        /// overload.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((TwincatLinkInfo)obj);
        }

        /// <summary>
        /// Structural comparison. The supplied comparer is ignored because every field is a string
        /// compared ordinally, so the result matches CompareTo(TwincatLinkInfo) for the same pair.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            TwincatLinkInfo obj2 = (TwincatLinkInfo)obj;
            if (obj2 == null) {
                return 1;
            }
            int num = string.CompareOrdinal(PlcAddressValue, obj2.PlcAddressValue);
            if (num != 0) {
                return num;
            }
            int num2 = string.CompareOrdinal(AdsExposureValue, obj2.AdsExposureValue);
            if (num2 != 0) {
                return num2;
            }
            return CompareLinkInfosStructural(this, obj2, null);
        }

        /// <summary>
        /// The comparer is ignored. The hash always comes from HashLinkInfo over all seven fields,
        /// which keeps it consistent with Equals, since Equals compares the same seven fields
        /// ordinally.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            return HashLinkInfo(this, null);
        }

        /// <summary>
        /// Routes through the structural overload with F#'s generic equality comparer, which
        /// HashLinkInfo never consults.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Ignores the comparer and defers to ordinal field-by-field equality.
        /// </summary>
        internal bool Equals(TwincatLinkInfo obj, IEqualityComparer comp) {
            return Equals(obj);
        }

        /// <summary>
        /// Returns false for null or for an object of another type rather than throwing, unlike
        /// CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            TwincatLinkInfo twincatLinkInfo = obj as TwincatLinkInfo;
            if (twincatLinkInfo != null) {
                return Equals(twincatLinkInfo, comp);
            }
            return false;
        }

        /// <summary>
        /// Two links are equal only when all seven strings match ordinally, with case significant.
        /// Two nulls in the same field count as equal.
        /// </summary>
        public bool Equals(TwincatLinkInfo obj) {
            if (obj == null) {
                return false;
            }
            return string.Equals(PlcAddressValue, obj.PlcAddressValue)
                && string.Equals(AdsExposureValue, obj.AdsExposureValue)
                && string.Equals(EtherCatMasterValue, obj.EtherCatMasterValue)
                && string.Equals(CouplerBoxValue, obj.CouplerBoxValue)
                && string.Equals(TerminalBoxValue, obj.TerminalBoxValue)
                && string.Equals(ChannelPathValue, obj.ChannelPathValue)
                && string.Equals(FullXaeLinkPathValue, obj.FullXaeLinkPathValue);
        }

        /// <summary>
        /// Object equality delegates to the typed overload, so hashed collections keyed by links
        /// agree with GetHashCode.
        /// </summary>
        public sealed override bool Equals(object obj) {
            TwincatLinkInfo twincatLinkInfo = obj as TwincatLinkInfo;
            if (twincatLinkInfo != null) {
                return Equals(twincatLinkInfo);
            }
            return false;
        }
    }

    /// <summary>
    /// Tie-break for CompareTo once PlcAddress and AdsExposure match. It compares master, coupler,
    /// terminal, channel and full path in that order, ordinally, and returns the first non-zero
    /// result; the unit parameter is unused. Because the comparison is ordinal, "Term 10 (…" sorts
    /// before "Term 2 (…" ('1' &lt; '2'), so sorted links are not in numeric terminal order.
    /// </summary>
    internal static int CompareLinkInfos(TwincatLinkInfo @this, TwincatLinkInfo obj, Unit unitVar) {
        int num = string.CompareOrdinal(@this.EtherCatMasterValue, obj.EtherCatMasterValue);
        if (num != 0) {
            return num;
        }
        num = string.CompareOrdinal(@this.CouplerBoxValue, obj.CouplerBoxValue);
        if (num != 0) {
            return num;
        }
        num = string.CompareOrdinal(@this.TerminalBoxValue, obj.TerminalBoxValue);
        if (num != 0) {
            return num;
        }
        num = string.CompareOrdinal(@this.ChannelPathValue, obj.ChannelPathValue);
        if (num != 0) {
            return num;
        }
        return string.CompareOrdinal(@this.FullXaeLinkPathValue, obj.FullXaeLinkPathValue);
    }

    /// <summary>
    /// Same field order and ordinal rules as CompareLinkInfos, reached through the
    /// IStructuralComparable path. Both helpers return the same result for the same pair of links.
    /// </summary>
    internal static int CompareLinkInfosStructural(TwincatLinkInfo @this, TwincatLinkInfo objTemp, Unit unitVar) {
        int num = string.CompareOrdinal(@this.EtherCatMasterValue, objTemp.EtherCatMasterValue);
        if (num != 0) {
            return num;
        }
        num = string.CompareOrdinal(@this.CouplerBoxValue, objTemp.CouplerBoxValue);
        if (num != 0) {
            return num;
        }
        num = string.CompareOrdinal(@this.TerminalBoxValue, objTemp.TerminalBoxValue);
        if (num != 0) {
            return num;
        }
        num = string.CompareOrdinal(@this.ChannelPathValue, objTemp.ChannelPathValue);
        if (num != 0) {
            return num;
        }
        return string.CompareOrdinal(@this.FullXaeLinkPathValue, objTemp.FullXaeLinkPathValue);
    }

    /// <summary>
    /// Folds the seven fields into one int, starting with the full path and ending with PlcAddress.
    /// Each step adds the field's string hash and the running value shifted left 6 and right 2,
    /// plus a fixed constant; a null field contributes 0. String hashes are randomized per process
    /// on .NET Core, so the value is stable only within one run and must not be stored.
    /// </summary>
    internal static int HashLinkInfo(TwincatLinkInfo @this, Unit unitVar) {
        int num = 0;
        string[] parts = new string[] { @this.FullXaeLinkPathValue, @this.ChannelPathValue, @this.TerminalBoxValue, @this.CouplerBoxValue, @this.EtherCatMasterValue, @this.AdsExposureValue, @this.PlcAddressValue };
        foreach (string text in parts) {
            int hashCode = (text == null) ? 0 : text.GetHashCode();
            // Worked first step: num starts at 0 and both shifts of 0 are 0, so after
            // FullXaeLinkPath num equals the constant plus that string's hash.
            num = -1640531527 + (hashCode + ((num << 6) + (num >> 2)));
        }
        return num;
    }

    /// <summary>
    /// Makes a value fit in one TSV cell by turning every tab, carriage return and line feed into a
    /// space, so a comment cannot split a row or shift columns. Null and empty both become "".
    /// Every other character, quotes included, passes unchanged. Example: "Pump\trun\nstate"
    /// becomes "Pump run state".
    /// </summary>
    internal static string tsvClean(string s) {
        if (string.IsNullOrEmpty(s)) {
            return "";
        }
        return s.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
    }

    /// <summary>
    /// Maps a data type name to the spelling written into the TSV and CSV, ignoring case: "bool"
    /// gives "BOOL" and "String" gives "STRING(32)". Any other name comes back upper-cased and
    /// otherwise untouched, so "int" gives "INT". A null argument throws NullReferenceException
    /// from ToUpperInvariant.
    /// </summary>
    internal static string twincatDataType(string dt) {
        string text = dt.ToUpperInvariant();
        if (string.Equals(text, "BOOL")) {
            return "BOOL";
        }
        if (string.Equals(text, "DINT")) {
            return "DINT";
        }
        if (string.Equals(text, "REAL")) {
            return "REAL";
        }
        // Strings are exported with a fixed length of 32 characters.
        if (string.Equals(text, "STRING")) {
            return "STRING(32)";
        }
        return text;
    }

    /// <summary>
    /// Claims the channel index parsed from an explicit address in the set for that signal kind, so
    /// two globals cannot share a channel. Negative offsets clamp to 0 before the claim and so
    /// collide with a real index 0. A repeated claim throws ArgumentException whose parameter name
    /// is the E422 code; the message quotes the raw address, the global name and the index.
    /// Example: a second BOOL input at bit offset 5 throws with index 5.
    /// </summary>
    internal static int ClaimExplicitIndex(VendorGlobalSym g, HashSet<int> setObj, string rawAddr, int idxVal) {
        // Clamp examples: -3 becomes 0, and 7 stays 7.
        int num = (0 < idxVal) ? idxVal : 0;
        // HashSet.Add returns false when the index is already present, and that return value is
        // the collision signal.
        if (!setObj.Add(num)) {
            // Three-argument curried format, applied through StringPairIntBinder and InvokeFast in
            // the order address, global name, index.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("EXPORT-E422_ADDRESS_COLLISION: Explicit address '%s' on '%s' collides on Beckhoff TwinCAT EtherCAT channel index %d."));
            string arg = FSharpFunc<string, string>.InvokeFast<int, string>(new StringPairIntBinder(format), rawAddr, g.Name, num);
            throw new ArgumentException(arg, "EXPORT-E422_ADDRESS_COLLISION");
        }
        return num;
    }

    /// <summary>
    /// Returns the lowest unused index at or above startIdx, with a negative start clamped to 0,
    /// and records it so later calls skip it. Example: with set {64, 65, 67} and start 64 the
    /// result is 66, and the set becomes {64, 65, 66, 67}. The set is finite, so the search stops
    /// at the first gap.
    /// </summary>
    internal static int NextFreeIndex(HashSet<int> setObj, int startIdx) {
        int i = (0 < startIdx) ? startIdx : 0;
        while (setObj.Contains(i)) {
            i++;
        }
        // The index is recorded here, so callers never add it to the set themselves.
        setObj.Add(i);
        return i;
    }

    /// <summary>
    /// Builds the link for one digital input channel with 16 channels per EL1809 terminal: bitIdx /
    /// 16 is the terminal group passed to the slot allocator, and bitIdx % 16 + 1 is the channel.
    /// Example: bitIdx 37 gives group 2 and "Channel 6^Input", and with terminal N the full path is
    /// "TIID^Device 1 (EtherCAT)^Term 1 (EK1100)^Term N (EL1809)^Channel 6^Input". The terminal
    /// number comes from AddressCollisionValidator.allocateEtherCatModuleSlot.
    /// </summary>
    internal static TwincatLinkInfo BuildInputBitLink(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> kindBounds, int bitIdx) {
        // The allocator receives the shared claimedSlots dictionary, the per-kind bounds map, the
        // kind "DI", the group number and 40.
        int num = FSharpFunc<Dictionary<int, string>, FSharpMap<string, Tuple<int, int>>>.InvokeFast<string, int, int, int>(AddressCollisionValidator.allocateEtherCatModuleSlot, claimedSlots, kindBounds, "DI", bitIdx / 16, 40);
        string terminalBox = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Term %d (EL1809)")).Invoke(num);
        string channelPath = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Channel %d^Input")).Invoke(1 + bitIdx % 16);
        // The starred address is TwinCAT's form for an input whose location is fixed by linking;
        // the concrete channel is carried by the link path fields.
        string plcAddress = "%I*";
        string adsExposure = "ProcessInput";
        string etherCatMaster = "Device 1 (EtherCAT)";
        string couplerBox = "Term 1 (EK1100)";
        // Four-argument format that builds FullXaeLinkPath through StringQuadBinder. The master
        // and coupler are passed as literals equal to the two fields set above.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> obj = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("TIID^%s^%s^%s^%s"));
        return new TwincatLinkInfo(plcAddress, adsExposure, etherCatMaster, couplerBox, terminalBox, channelPath, FSharpFunc<string, string>.InvokeFast<string, string, string>(new StringQuadBinder(obj), "Device 1 (EtherCAT)", "Term 1 (EK1100)", terminalBox, channelPath));
    }

    /// <summary>
    /// Digital output counterpart of BuildInputBitLink, with the same 16-channel grouping, an
    /// EL2809 terminal label, a "%Q*" address and ProcessOutput exposure. Example: bitIdx 64 gives
    /// group 4 and "Channel 1^Output".
    /// </summary>
    internal static TwincatLinkInfo BuildOutputBitLink(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> kindBounds, int bitIdx) {
        int num = FSharpFunc<Dictionary<int, string>, FSharpMap<string, Tuple<int, int>>>.InvokeFast<string, int, int, int>(AddressCollisionValidator.allocateEtherCatModuleSlot, claimedSlots, kindBounds, "DO", bitIdx / 16, 40);
        string terminalBox = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Term %d (EL2809)")).Invoke(num);
        string channelPath = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Channel %d^Output")).Invoke(1 + bitIdx % 16);
        string plcAddress = "%Q*";
        string adsExposure = "ProcessOutput";
        string etherCatMaster = "Device 1 (EtherCAT)";
        string couplerBox = "Term 1 (EK1100)";
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> obj = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("TIID^%s^%s^%s^%s"));
        return new TwincatLinkInfo(plcAddress, adsExposure, etherCatMaster, couplerBox, terminalBox, channelPath, FSharpFunc<string, string>.InvokeFast<string, string, string>(new TextQuadBinder(obj), "Device 1 (EtherCAT)", "Term 1 (EK1100)", terminalBox, channelPath));
    }

    /// <summary>
    /// Analog input link with four channels per EL3104 terminal: chIdx / 4 is the group and chIdx %
    /// 4 + 1 is the channel. Example: chIdx 18 gives group 4 and "AI Standard Channel 3^Value".
    /// </summary>
    internal static TwincatLinkInfo BuildAnalogInputLink(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> kindBounds, int chIdx) {
        int num = FSharpFunc<Dictionary<int, string>, FSharpMap<string, Tuple<int, int>>>.InvokeFast<string, int, int, int>(AddressCollisionValidator.allocateEtherCatModuleSlot, claimedSlots, kindBounds, "AI", chIdx / 4, 40);
        string terminalBox = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Term %d (EL3104)")).Invoke(num);
        string channelPath = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("AI Standard Channel %d^Value")).Invoke(1 + chIdx % 4);
        string plcAddress = "%I*";
        string adsExposure = "ProcessInput";
        string etherCatMaster = "Device 1 (EtherCAT)";
        string couplerBox = "Term 1 (EK1100)";
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> obj = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("TIID^%s^%s^%s^%s"));
        return new TwincatLinkInfo(plcAddress, adsExposure, etherCatMaster, couplerBox, terminalBox, channelPath, FSharpFunc<string, string>.InvokeFast<string, string, string>(new ValueQuadBinder(obj), "Device 1 (EtherCAT)", "Term 1 (EK1100)", terminalBox, channelPath));
    }

    /// <summary>
    /// Analog output link built like BuildAnalogInputLink, with EL4104 terminals and an "AO Output
    /// Channel n^Analog output" path. Example: chIdx 16 gives group 4 and "AO Output Channel
    /// 1^Analog output".
    /// </summary>
    internal static TwincatLinkInfo BuildAnalogOutputLink(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> kindBounds, int chIdx) {
        int num = FSharpFunc<Dictionary<int, string>, FSharpMap<string, Tuple<int, int>>>.InvokeFast<string, int, int, int>(AddressCollisionValidator.allocateEtherCatModuleSlot, claimedSlots, kindBounds, "AO", chIdx / 4, 40);
        string terminalBox = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Term %d (EL4104)")).Invoke(num);
        string channelPath = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("AO Output Channel %d^Analog output")).Invoke(1 + chIdx % 4);
        string plcAddress = "%Q*";
        string adsExposure = "ProcessOutput";
        string etherCatMaster = "Device 1 (EtherCAT)";
        string couplerBox = "Term 1 (EK1100)";
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> obj = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("TIID^%s^%s^%s^%s"));
        return new TwincatLinkInfo(plcAddress, adsExposure, etherCatMaster, couplerBox, terminalBox, channelPath, FSharpFunc<string, string>.InvokeFast<string, string, string>(new ResultQuadBinder(obj), "Device 1 (EtherCAT)", "Term 1 (EK1100)", terminalBox, channelPath));
    }

    /// <summary>
    /// ADDRESS_COLLISION: computes fresh Beckhoff media claim bounds inline.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    internal static FSharpOption<TwincatLinkInfo> buildTwincatLink(Dictionary<int, string> claimedSlots, HashSet<int> usedDi, HashSet<int> usedDo, HashSet<int> usedAi, HashSet<int> usedAo, bool isExplicitPass, VendorGlobalSym g) {
        // Returns the link for one global, or None (null) when the binding does not belong to the
        // current pass. When isExplicitPass is true, only ExplicitHardware bindings produce a
        // link. When it is false, the automatic, HMI mailbox and tag-0 cases are tried in that
        // order. kindBounds is rebuilt on every call and gives the allocator DI slots 2–9, DO
        // 10–19, AI 20–29 and AO 30–39.
        FSharpMap<string, Tuple<int, int>> kindBounds = MapModule.OfList<string, Tuple<int, int>>(Microsoft.FSharp.Collections.FSharpList<Tuple<string, Tuple<int, int>>>.Cons(new Tuple<string, Tuple<int, int>>("DI", new Tuple<int, int>(2, 9)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, Tuple<int, int>>>.Cons(new Tuple<string, Tuple<int, int>>("DO", new Tuple<int, int>(10, 19)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, Tuple<int, int>>>.Cons(new Tuple<string, Tuple<int, int>>("AI", new Tuple<int, int>(20, 29)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, Tuple<int, int>>>.Cons(new Tuple<string, Tuple<int, int>>("AO", new Tuple<int, int>(30, 39)), Microsoft.FSharp.Collections.FSharpList<Tuple<string, Tuple<int, int>>>.Empty)))));
        VendorAddressBinding binding = g.Binding;
        // In the explicit pass, any other binding yields None so the caller can retry it in the
        // automatic pass.
        if (isExplicitPass) {
            if (!(binding is VendorAddressBinding.ExplicitHardware explicitHardware)) {
                return null;
            }
            string rawAddr = explicitHardware.rawAddr;
            string dataType = explicitHardware.dataType;
            // The match is exact and case-sensitive, so a data type of "bool" takes the word path
            // below.
            if (string.Equals(dataType, "BOOL")) {
                // Rejects a BOOL mapped to a byte, word, double-word or long-word address (%IB,
                // %QW, %ID, %QL and similar) after trimming and upper-casing, so "%ib4" fails. Bit
                // addresses such as "%IX0.3" continue.
                if (Regex.IsMatch(rawAddr.Trim().ToUpperInvariant(), "^%[IQ][BWDL]")) {
                    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("EXPORT-E422_ADDRESS_COLLISION: BOOL channel '%s' cannot bind to non-bit hardware address '%s'"));
                    string arg = FSharpFunc<string, string>.InvokeFast<string>(new FormatPairBinder(format), g.Name, rawAddr);
                    // Here the parameter name is "binding", while index collisions use the error
                    // code as the parameter name.
                    throw new ArgumentException(arg, "binding");
                }
                // Inputs claim from usedDi and outputs from usedDo. The integer that
                // parseBitOffset returns for the raw address is the index that selects terminal
                // group and channel.
                if (!explicitHardware.isOutput) {
                    return FSharpOption<TwincatLinkInfo>.Some(BuildInputBitLink(claimedSlots, kindBounds, ClaimExplicitIndex(g, usedDi, rawAddr, parseBitOffset(rawAddr))));
                }
                return FSharpOption<TwincatLinkInfo>.Some(BuildOutputBitLink(claimedSlots, kindBounds, ClaimExplicitIndex(g, usedDo, rawAddr, parseBitOffset(rawAddr))));
            }
            // Non-BOOL types must not use a bit address: an address starting %IX or %QX after
            // trimming and upper-casing throws, for example a DINT at "%qx1.0".
            if (Regex.IsMatch(rawAddr.Trim().ToUpperInvariant(), "^%[IQ]X")) {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("EXPORT-E422_ADDRESS_COLLISION: non-BOOL (%s) channel '%s' cannot bind to bit hardware address '%s'"));
                string arg2 = FSharpFunc<string, string>.InvokeFast<string, string>(new FormatQuadBinder(format2), dataType, g.Name, rawAddr);
                throw new ArgumentException(arg2, "binding");
            }
            // Word-typed inputs and outputs claim from usedAi or usedAo, using the integer that
            // parseWordOffset returns for the raw address.
            if (!explicitHardware.isOutput) {
                return FSharpOption<TwincatLinkInfo>.Some(BuildAnalogInputLink(claimedSlots, kindBounds, ClaimExplicitIndex(g, usedAi, rawAddr, parseWordOffset(rawAddr))));
            }
            return FSharpOption<TwincatLinkInfo>.Some(BuildAnalogOutputLink(claimedSlots, kindBounds, ClaimExplicitIndex(g, usedAo, rawAddr, parseWordOffset(rawAddr))));
        }
        // Automatic I/O starts its search at 64 + slotIdx for bits and 16 + slotIdx for analog
        // channels, with a negative slotIdx clamped to 0. NextFreeIndex skips any index an
        // explicit address already claimed. Example: a BOOL input with slotIdx 2 while index 66 is
        // taken gets 67.
        if (binding is VendorAddressBinding.AutoTemplateIo autoTemplateIo) {
            int slotIdx = (0 < autoTemplateIo.slotIdx) ? autoTemplateIo.slotIdx : 0;
            if (autoTemplateIo.isOutput) {
                if (string.Equals(autoTemplateIo.dataType, "BOOL")) {
                    return FSharpOption<TwincatLinkInfo>.Some(BuildOutputBitLink(claimedSlots, kindBounds, NextFreeIndex(usedDo, 64 + slotIdx)));
                }
                return FSharpOption<TwincatLinkInfo>.Some(BuildAnalogOutputLink(claimedSlots, kindBounds, NextFreeIndex(usedAo, 16 + slotIdx)));
            }
            if (string.Equals(autoTemplateIo.dataType, "BOOL")) {
                return FSharpOption<TwincatLinkInfo>.Some(BuildInputBitLink(claimedSlots, kindBounds, NextFreeIndex(usedDi, 64 + slotIdx)));
            }
            return FSharpOption<TwincatLinkInfo>.Some(BuildAnalogInputLink(claimedSlots, kindBounds, NextFreeIndex(usedAi, 16 + slotIdx)));
        }
        // HMI mailbox slots get no EtherCAT path. Only a BOOL with category PHYS_IN_VALID gets a
        // marker bit address, eight bits per byte starting at byte 200. Example: hmiIdx 19 gives
        // "%MX202.3". Every other HMI global keeps an empty PlcAddress, so InfoNameLookup gives it
        // no address.
        if (binding is VendorAddressBinding.HmiMailboxSlot hmiMailboxSlot) {
            int num2 = (0 < hmiMailboxSlot.hmiIdx) ? hmiMailboxSlot.hmiIdx : 0;
            string text;
            if (string.Equals(g.HmiCategory, "PHYS_IN_VALID") && string.Equals(g.DataType, "BOOL")) {
                // The %% in the format produces a literal percent sign.
                FSharpFunc<int, FSharpFunc<int, string>> obj = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%%MX%d.%d"));
                text = FSharpFunc<int, int>.InvokeFast<string>(new IndexPairBinder(obj), 200 + num2 / 8, num2 % 8);
            }
            else {
                text = "";
            }
            // ChannelPath carries the ADS port label; the CSV rows written by renderBundle also
            // use port 851.
            return FSharpOption<TwincatLinkInfo>.Some(new TwincatLinkInfo(text, "TcHmiSymbol", "", "", "", "ADS_Port_851", ""));
        }
        // The union case with tag 0 becomes an internal variable with no address and no link path.
        if (binding.Tag == 0) {
            return FSharpOption<TwincatLinkInfo>.Some(new TwincatLinkInfo("", "Internal", "", "", "", "", ""));
        }
        // A binding that matches none of the cases above yields None, and renderBundle then stores
        // nothing for that global.
        return null;
    }

    /// <summary>
    /// Renders the whole bundle for one program. Link resolution must finish before any artifact is
    /// written, because both lookup functions and the TSV and CSV loops read the completed
    /// dictionary. Collision errors and bit/word mismatches on explicit addresses are thrown during
    /// link resolution, before any artifact text is built.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static BeckhoffTwincatBundle renderBundle(VendorUserFbProgram prog, int scanPeriodMs, string projectName) {
        // A null, empty or whitespace project name falls back to prog.ProjectName; for example "
        // " uses the program's own name.
        string text = ((!string.IsNullOrWhiteSpace(projectName)) ? projectName : prog.ProjectName);
        // Slot 1 is recorded as the coupler in the shared claim dictionary before any terminal is
        // allocated.
        Dictionary<int, string> dictionary = new Dictionary<int, string>();
        dictionary[1] = "COUPLER:0";
        Dictionary<int, string> claimedSlots = dictionary;
        // Index sets for digital inputs, digital outputs, analog inputs and analog outputs, in
        // that order. They are passed by position to every buildTwincatLink call and exist only
        // for this render.
        HashSet<int> hashSet = new HashSet<int>();
        HashSet<int> hashSet2 = new HashSet<int>();
        HashSet<int> hashSet3 = new HashSet<int>();
        HashSet<int> hashSet4 = new HashSet<int>();
        // Link for each global name, with ordinal case-sensitive keys. Both passes fill it and
        // every artifact reads it.
        Dictionary<string, TwincatLinkInfo> dictionary2 = new Dictionary<string, TwincatLinkInfo>(StringComparer.Ordinal);
        // Link for each explicit input address. The key is the upper-cased data type, ":" and the
        // trimmed, upper-cased address, compared case-insensitively, so several globals reading
        // the same input share one link instead of colliding. Example: BOOL globals at "%IX0.1"
        // and " %ix0.1" both use the key "BOOL:%IX0.1".
        Dictionary<string, TwincatLinkInfo> dictionary3 = new Dictionary<string, TwincatLinkInfo>(StringComparer.OrdinalIgnoreCase);
        Microsoft.FSharp.Collections.FSharpList<VendorGlobalSym> globals = prog.Globals;
        // F# list walk: the empty list's TailOrNull is null, so the loop visits each element once,
        // reading the head of the current cell and then stepping to its tail.
        Microsoft.FSharp.Collections.FSharpList<VendorGlobalSym> tailOrNull = globals.TailOrNull;
        while (tailOrNull != null) {
            VendorGlobalSym headOrDefault = globals.HeadOrDefault;
            // Only explicit inputs are shared. Explicit outputs go through buildTwincatLink every
            // time, so a second output on the same channel index throws the collision error.
            if (headOrDefault.Binding is VendorAddressBinding.ExplicitHardware explicitHardware && !explicitHardware.isOutput) {
                // The address is trimmed and upper-cased for the share key.
                string text2 = explicitHardware.rawAddr.Trim().ToUpperInvariant();
                string dataType = explicitHardware.dataType;
                string text3 = string.Concat(dataType.ToUpperInvariant(), ":", text2);
                // A repeated input address reuses the first link and claims no new index.
                if (dictionary3.TryGetValue(text3, out var value)) {
                    dictionary2[headOrDefault.Name] = value;
                }
                else {
                    FSharpOption<TwincatLinkInfo> fSharpOption = buildTwincatLink(claimedSlots, hashSet, hashSet2, hashSet3, hashSet4, isExplicitPass: true, headOrDefault);
                    if (fSharpOption != null) {
                        TwincatLinkInfo value2 = fSharpOption.Value;
                        dictionary3[text3] = value2;
                        dictionary2[headOrDefault.Name] = value2;
                    }
                }
            }
            else {
                // All other globals are tried in the explicit pass as well. Here only
                // ExplicitHardware outputs produce a link; the rest return None and are picked up
                // by the second loop.
                FSharpOption<TwincatLinkInfo> fSharpOption2 = buildTwincatLink(claimedSlots, hashSet, hashSet2, hashSet3, hashSet4, isExplicitPass: true, headOrDefault);
                if (fSharpOption2 != null) {
                    dictionary2[headOrDefault.Name] = fSharpOption2.Value;
                }
            }
            globals = tailOrNull;
            tailOrNull = globals.TailOrNull;
        }
        // Second pass: globals still without a link get their automatic, HMI or internal binding.
        // Their free indices are therefore searched only after every explicit index is claimed,
        // and a name already present in the dictionary is skipped.
        globals = prog.Globals;
        tailOrNull = globals.TailOrNull;
        while (tailOrNull != null) {
            VendorGlobalSym headOrDefault2 = globals.HeadOrDefault;
            if (!dictionary2.ContainsKey(headOrDefault2.Name)) {
                FSharpOption<TwincatLinkInfo> fSharpOption3 = buildTwincatLink(claimedSlots, hashSet, hashSet2, hashSet3, hashSet4, isExplicitPass: false, headOrDefault2);
                if (fSharpOption3 != null) {
                    dictionary2[headOrDefault2.Name] = fSharpOption3.Value;
                }
            }
            globals = tailOrNull;
            tailOrNull = globals.TailOrNull;
        }
        // Two views over the same link dictionary. plcMapping gives the PlcAddress for the project
        // XML, and xaeExpose gives "address -> path" for the ST listing. Both return None when the
        // name is absent or the needed field is empty.
        FSharpFunc<VendorGlobalSym, FSharpOption<string>> plcMapping = new InfoNameLookup(dictionary2);
        FSharpFunc<VendorGlobalSym, FSharpOption<string>> xaeExpose = new PathLookup(dictionary2);
        // The scan period is clamped to at least 1, so 0 or a negative value becomes 1. The final
        // null leaves the always-on address option as None.
        Tc6RenderConfig cfg = new Tc6RenderConfig("BECKHOFF_TWINCAT3_USERFB_MINRUNG/1", "Beckhoff Automation", "MELRONOR TwinCAT 3 Exporter", "1.2", "TwinCAT 3.1 XAE / XAR (CX5140 / CX2040 / C6030)", "DS2_TWINCAT_MAIN", "TWINCAT3_XAE_CFG", "PLC1_Runtime_Port851", "PlcTask", (1 < scanPeriodMs) ? scanPeriodMs : 1, plcMapping, "SYS_ALWAYS_ON", null);
        // Copy of the program with the resolved project name and each global's comment rewritten
        // by AddressCollisionValidator.formatChannelComment. Names, types and bindings are kept,
        // so lookups by name in dictionary2 still match. ScanPeriodMs here comes from prog, not
        // from the clamped parameter.
        VendorUserFbProgram prog2 = new VendorUserFbProgram(text, prog.ScanPeriodMs, ListModule.Map<VendorGlobalSym, VendorGlobalSym>(GlobalSymRemapper.Instance, prog.Globals), prog.ExternalsUsed, prog.UserFbs, prog.FbInstances, prog.MainStmts, prog.FlatRungCount, prog.MinimizedRungCount, prog.UserFbBodyRungCount, prog.RungReductionPct);
        // Returns the project XML together with an integer that is passed on into the bundle.
        Tuple<string, int> obj4 = renderTc6ProjectXml(cfg, prog2);
        string item = obj4.Item1;
        int item2 = obj4.Item2;
        // Same settings as cfg except that the address lookup is xaeExpose, so the ST listing
        // shows link paths where the XML shows addresses.
        Tc6RenderConfig cfg2 = new Tc6RenderConfig("BECKHOFF_TWINCAT3_USERFB_MINRUNG/1", "Beckhoff Automation", "MELRONOR TwinCAT 3 Exporter", "1.2", "TwinCAT 3.1 XAE / XAR (CX5140 / CX2040 / C6030)", "DS2_TWINCAT_MAIN", "TWINCAT3_XAE_CFG", "PLC1_Runtime_Port851", "PlcTask", cfg.ScanPeriodMs, xaeExpose, "SYS_ALWAYS_ON", cfg.AlwaysOnAddressOpt);
        string item3 = renderCompanionSt(cfg2, prog2);
        StringBuilder stringBuilder = new StringBuilder();
        // TSV header with twelve tab-separated columns, matching the twelve %s slots in each row
        // below.
        stringBuilder.Append("SymbolPath\tName\tDataType\tInitialValue\tPlcAddress\tAdsExposure\tEtherCatMaster\tCouplerBox\tTerminalBox\tChannelPath\tFullXaeLinkPath\tComment\n");
        // A fixed row for SYS_ALWAYS_ON comes before the globals. Its initial value is TRUE, and
        // of the link columns only AdsExposure is filled.
        stringBuilder.Append("PLC1.GVL_MELRONOR.SYS_ALWAYS_ON\tSYS_ALWAYS_ON\tBOOL\tTRUE\t\tInternal\t\t\t\t\t\tTwinCAT System Always-ON Flag\n");
        globals = prog2.Globals;
        tailOrNull = globals.TailOrNull;
        while (tailOrNull != null) {
            VendorGlobalSym headOrDefault3 = globals.HeadOrDefault;
            // The indexer throws KeyNotFoundException for any global whose binding produced no
            // link in either pass.
            TwincatLinkInfo twincatLinkInfo = dictionary2[headOrDefault3.Name];
            string arg = "PLC1.GVL_MELRONOR." + headOrDefault3.Name;
            // Twelve-slot curried format, applied through ChannelDuodecBinder with nested
            // InvokeFast calls: five arguments, then five more, then the last two, all in column
            // order.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>> obj6 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string, Tuple<string, string, string, string, string>>>("%s\t%s\t%s\t%s\t%s\t%s\t%s\t%s\t%s\t%s\t%s\t%s\n"));
            // Type, name, symbol path, initial value and comment go through tsvClean. The link
            // fields are written as stored; they are built from fixed text and numbers.
            string text4 = tsvClean(twincatDataType(headOrDefault3.DataType));
            string comment = tsvClean(headOrDefault3.Comment);
            stringBuilder.Append(FSharpFunc<string, string>.InvokeFast<string>(FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, FSharpFunc<string, string>>>(FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>(new ChannelDuodecBinder(obj6), tsvClean(arg), tsvClean(headOrDefault3.Name), text4, tsvClean(headOrDefault3.InitValue), twincatLinkInfo.PlcAddress), twincatLinkInfo.AdsExposure, twincatLinkInfo.EtherCatMaster, twincatLinkInfo.CouplerBox, twincatLinkInfo.TerminalBox, twincatLinkInfo.ChannelPath), twincatLinkInfo.FullXaeLinkPath, comment));
            globals = tailOrNull;
            tailOrNull = globals.TailOrNull;
        }
        // The TSV text is captured before the builder is replaced for the CSV.
        string text5 = stringBuilder.ToString();
        stringBuilder = new StringBuilder();
        // CSV header for the HMI symbol list: seven comma-separated columns, with the ADS port
        // fixed at 851 in each row.
        stringBuilder.Append("TcHmiSymbolName,AdsPort,AdsSymbolPath,DataType,AccessMode,Category,Comment\n");
        // Counts HMI tags not flagged as physical outputs whose link is nevertheless an output,
        // either a %Q address in any case or ProcessOutput exposure. The total goes into the
        // bundle.
        int num = 0;
        globals = prog2.Globals;
        tailOrNull = globals.TailOrNull;
        while (tailOrNull != null) {
            VendorGlobalSym headOrDefault4 = globals.HeadOrDefault;
            // Only HMI tags not marked as physical outputs get a CSV row.
            if (headOrDefault4.IsHmiTag && !headOrDefault4.IsPhysicalOutput) {
                TwincatLinkInfo twincatLinkInfo2 = dictionary2[headOrDefault4.Name];
                if (twincatLinkInfo2.PlcAddress.StartsWith("%Q", StringComparison.OrdinalIgnoreCase) || string.Equals(twincatLinkInfo2.AdsExposure, "ProcessOutput")) {
                    num++;
                }
                // The HMI symbol name is the global name with a TCHMI_ prefix, and the ADS path is
                // the same PLC1.GVL_MELRONOR path used in the TSV.
                string text6 = "TCHMI_" + headOrDefault4.Name;
                string arg2 = "PLC1.GVL_MELRONOR." + headOrDefault4.Name;
                string text7;
                // Only the exact string "RW" grants ReadWrite; anything else, including "rw" or
                // null, gives ReadOnly.
                if (string.Equals(headOrDefault4.HmiAccess, "RW")) {
                    text7 = "ReadWrite";
                }
                else {
                    text7 = "ReadOnly";
                }

                string text8 = text7;
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> obj8 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string>>("%s,851,%s,%s,%s,%s,%s\n"));
                // Each free-text field goes through VendorUserFbIr.csvEscape. The access mode is
                // one of two fixed words and is written as is.
                string text9 = Melronor.Codegen.VendorUserFbIr.csvEscape(text6);
                string text10 = Melronor.Codegen.VendorUserFbIr.csvEscape(arg2);
                string text11 = Melronor.Codegen.VendorUserFbIr.csvEscape(twincatDataType(headOrDefault4.DataType));
                string text12 = text8;
                string text13 = Melronor.Codegen.VendorUserFbIr.csvEscape(headOrDefault4.HmiCategory);
                string acc = Melronor.Codegen.VendorUserFbIr.csvEscape(headOrDefault4.Comment);
                // Five arguments go in through SymbolSextBinder and InvokeFast, then the comment
                // as the sixth, filling the six %s slots around the literal 851.
                stringBuilder.Append(FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, string>>(new SymbolSextBinder(obj8), text9, text10, text11, text12, text13).Invoke(acc));
            }
            globals = tailOrNull;
            tailOrNull = globals.TailOrNull;
        }
        string text14 = stringBuilder.ToString();
        string text15 = "sha256:";
        // The digest covers all four artifacts in a fixed order joined by "\n---\n". Any change to
        // any of them, row order included, changes the digest.
        string text16 = item + "\n---\n" + item3 + "\n---\n" + text5 + "\n---\n" + text14;
        // The joined text is hashed as UTF-8 bytes with SHA-256 and written as lower-case hex
        // after a "sha256:" prefix, giving "sha256:" followed by 64 hex characters.
        string text17 = text15 + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text16))).ToLowerInvariant();
        // The bundle is built from fixed vendor strings, the user FB names in program order,
        // counts from the original program, the integer from the XML render, the output-link
        // count, and the four texts with their digest.
        return new BeckhoffTwincatBundle("BECKHOFF_TWINCAT3_USERFB_MINRUNG/1", "Beckhoff Automation", "TwinCAT 3.1 XAE / XAR (CX5140 / CX2040 / C6030)", "TwinCAT 3.1 XAE (PLCopenXML + EtherCAT Terminal Links TSV + TcHMI ADS CSV)", "DS2_TWINCAT_MAIN", ListModule.Map<VendorUserFbSpec, string>(UserFbNameSelector.Instance, prog.UserFbs), prog.UserFbs.Length, prog.UserFbBodyRungCount, prog.FlatRungCount, prog.MinimizedRungCount, item2, prog.RungReductionPct, num, item, item3, text5, text14, text17);
    }

    /// <summary>
    /// Final stage of the curried index-collision message: forwards the last argument, the int
    /// index, to the wrapped printf function and returns the text.
    /// </summary>
    [Serializable]
    internal sealed class IntLabelAdapter : FSharpFunc<int, string>

    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntLabelAdapter(FSharpFunc<int, string> inner) {
            Inner = inner;
        }

        public override string Invoke(int arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Wraps the stage that still needs two arguments; applying the global name returns an
    /// IntLabelAdapter that waits for the index.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntLabelBinder : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal StringToIntLabelBinder(FSharpFunc<string, FSharpFunc<int, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg) {
            FSharpFunc<int, string> item = Inner.Invoke(arg);
            return new IntLabelAdapter(item);
        }
    }

    /// <summary>
    /// Outer wrapper for the message format in ClaimExplicitIndex. Each Invoke applies one argument
    /// to the inner curried function and wraps the partial result in the next smaller wrapper.
    /// These are plain FSharpFunc subclasses, so InvokeFast calls Invoke once per argument along
    /// this chain.
    /// </summary>
    [Serializable]
    internal sealed class StringPairIntBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringPairIntBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<int, string>> item = Inner.Invoke(arg);
            return new StringToIntLabelBinder(item);
        }
    }

    /// <summary>
    /// Last step of the StringQuadBinder chain: applies the channel path and returns the finished
    /// link path.
    /// </summary>
    [Serializable]
    internal sealed class StringAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the terminal label and returns a StringAdapter that waits for the channel path.
    /// </summary>
    [Serializable]
    internal sealed class StringPairBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringPairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new StringAdapter(item);
        }
    }

    /// <summary>
    /// Applies the coupler and returns a StringPairBinder. Each wrapper is one single-argument
    /// step, so the chain length equals the format's argument count.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringTripleBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> item = Inner.Invoke(arg);
            return new StringPairBinder(item);
        }
    }

    /// <summary>
    /// Entry wrapper for the "TIID^%s^%s^%s^%s" format in BuildInputBitLink. Its first argument is
    /// the master, followed by coupler, terminal and channel, each step returning the next smaller
    /// wrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringQuadBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal StringQuadBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> item = Inner.Invoke(arg);
            return new StringTripleBinder(item);
        }
    }

    /// <summary>
    /// Last step of the output-bit link path chain; returns the inner function's result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class TextAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal TextAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the terminal label of an output-bit link path and returns a TextAdapter.
    /// </summary>
    [Serializable]
    internal sealed class TextPairBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal TextPairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new TextAdapter(item);
        }
    }

    /// <summary>
    /// Applies the coupler of an output-bit link path and returns a TextPairBinder.
    /// </summary>
    [Serializable]
    internal sealed class TextTripleBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal TextTripleBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> item = Inner.Invoke(arg);
            return new TextPairBinder(item);
        }
    }

    /// <summary>
    /// Entry wrapper used by BuildOutputBitLink for the same four-part path format. Like the String
    /// wrappers, it only forwards arguments and adds no formatting of its own.
    /// </summary>
    [Serializable]
    internal sealed class TextQuadBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal TextQuadBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> item = Inner.Invoke(arg);
            return new TextTripleBinder(item);
        }
    }

    /// <summary>
    /// Last step of the analog-input link path chain; returns the formatted path.
    /// </summary>
    [Serializable]
    internal sealed class ValueAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal ValueAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the terminal label of an analog-input link path and returns a ValueAdapter.
    /// </summary>
    [Serializable]
    internal sealed class ValuePairBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal ValuePairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new ValueAdapter(item);
        }
    }

    /// <summary>
    /// Applies the coupler of an analog-input link path and returns a ValuePairBinder.
    /// </summary>
    [Serializable]
    internal sealed class ValueTripleBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal ValueTripleBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> item = Inner.Invoke(arg);
            return new ValuePairBinder(item);
        }
    }

    /// <summary>
    /// Entry wrapper used by BuildAnalogInputLink; it behaves the same as the String and Text
    /// chains.
    /// </summary>
    [Serializable]
    internal sealed class ValueQuadBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal ValueQuadBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> item = Inner.Invoke(arg);
            return new ValueTripleBinder(item);
        }
    }

    /// <summary>
    /// Last step of the analog-output link path chain; returns the formatted path.
    /// </summary>
    [Serializable]
    internal sealed class ResultAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal ResultAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the terminal label of an analog-output link path and returns a ResultAdapter.
    /// </summary>
    [Serializable]
    internal sealed class ResultPairBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal ResultPairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new ResultAdapter(item);
        }
    }

    /// <summary>
    /// Applies the coupler of an analog-output link path and returns a ResultPairBinder.
    /// </summary>
    [Serializable]
    internal sealed class ResultTripleBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal ResultTripleBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> item = Inner.Invoke(arg);
            return new ResultPairBinder(item);
        }
    }

    /// <summary>
    /// Entry wrapper used by BuildAnalogOutputLink for the four-part path format, taking the master
    /// first.
    /// </summary>
    [Serializable]
    internal sealed class ResultQuadBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal ResultQuadBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> item = Inner.Invoke(arg);
            return new ResultTripleBinder(item);
        }
    }

    /// <summary>
    /// Final step of the BOOL-on-word-address error message: applies the raw address after the
    /// global name.
    /// </summary>
    [Serializable]
    internal sealed class CaptionAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal CaptionAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Wraps the two-argument BOOL error format in buildTwincatLink. It takes the global name
    /// first, then returns a CaptionAdapter for the raw address.
    /// </summary>
    [Serializable]
    internal sealed class FormatPairBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatPairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new CaptionAdapter(item);
        }
    }

    /// <summary>
    /// Applies the raw address, the last of the three arguments in the non-BOOL error message.
    /// </summary>
    [Serializable]
    internal sealed class FormatAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal FormatAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Covers the second and third arguments of the non-BOOL message: applying the global name
    /// returns a FormatAdapter for the address.
    /// </summary>
    [Serializable]
    internal sealed class FormatTripleBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatTripleBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new FormatAdapter(item);
        }
    }

    /// <summary>
    /// Entry wrapper for the three-argument non-BOOL error message, taking the data type first.
    /// </summary>
    [Serializable]
    internal sealed class FormatQuadBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal FormatQuadBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> item = Inner.Invoke(arg);
            return new FormatTripleBinder(item);
        }
    }

    /// <summary>
    /// Applies the bit number after the byte number in the "%MX" marker address.
    /// </summary>
    [Serializable]
    internal sealed class IndexAdapter : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IndexAdapter(FSharpFunc<int, string> inner) {
            Inner = inner;
        }

        public override string Invoke(int arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Wraps the two-int marker format for PHYS_IN_VALID HMI slots, taking the byte first and then
    /// the bit. Example: arguments 202 and 3 give "%MX202.3".
    /// </summary>
    [Serializable]
    internal sealed class IndexPairBinder : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IndexPairBinder(FSharpFunc<int, FSharpFunc<int, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg) {
            FSharpFunc<int, string> item = Inner.Invoke(arg);
            return new IndexAdapter(item);
        }
    }

    /// <summary>
    /// Address lookup passed to the project XML renderer as plcMapping. It returns Some(PlcAddress)
    /// for a global whose link has a non-empty address, and None when the name is unknown or the
    /// address is empty. It reads whatever links the shared dictionary holds at the moment it is
    /// invoked.
    /// </summary>
    [Serializable]
    internal sealed class InfoNameLookup : FSharpFunc<VendorGlobalSym, FSharpOption<string>>
    {
        /// <summary>
        /// The name-to-link dictionary from renderBundle, stored as a reference rather than a copy.
        /// </summary>
        public Dictionary<string, TwincatLinkInfo> infoByName;

        [DebuggerNonUserCode]
        internal InfoNameLookup(Dictionary<string, TwincatLinkInfo> infoByName) {
            this.infoByName = infoByName;
        }

        public override FSharpOption<string> Invoke(VendorGlobalSym g) {
            if (infoByName.TryGetValue(g.Name, out var value) && !string.IsNullOrEmpty(value.PlcAddress)) {
                TwincatLinkInfo twincatLinkInfo = value;
                return FSharpOption<string>.Some(twincatLinkInfo.PlcAddress);
            }
            return null;
        }
    }

    /// <summary>
    /// Applies the link path after the address in the "%s -&gt; %s" text.
    /// </summary>
    [Serializable]
    internal sealed class LabelAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal LabelAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-step wrapper for the "%s -&gt; %s" format in PathLookup; applying the address returns a
    /// LabelAdapter.
    /// </summary>
    [Serializable]
    internal sealed class LabelPairBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal LabelPairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new LabelAdapter(item);
        }
    }

    /// <summary>
    /// Lookup used for the ST listing. For a linked global with a non-empty FullXaeLinkPath it
    /// returns "address -&gt; path", for example "%I* -&gt; TIID^Device 1 (EtherCAT)^…^Channel
    /// 6^Input". HMI links, internal links (whose path is empty) and unknown names give None. Links
    /// built in this file with a path always carry %I* or %Q*.
    /// </summary>
    [Serializable]
    internal sealed class PathLookup : FSharpFunc<VendorGlobalSym, FSharpOption<string>>
    {
        public Dictionary<string, TwincatLinkInfo> infoByName;

        [DebuggerNonUserCode]
        internal PathLookup(Dictionary<string, TwincatLinkInfo> infoByName) {
            this.infoByName = infoByName;
        }

        public override FSharpOption<string> Invoke(VendorGlobalSym g) {
            if (infoByName.TryGetValue(g.Name, out var value) && !string.IsNullOrEmpty(value.FullXaeLinkPath)) {
                TwincatLinkInfo twincatLinkInfo = value;
                FSharpFunc<string, FSharpFunc<string, string>> obj = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s -> %s"));
                return FSharpOption<string>.Some(FSharpFunc<string, string>.InvokeFast<string>(new LabelPairBinder(obj), twincatLinkInfo.PlcAddress, twincatLinkInfo.FullXaeLinkPath));
            }
            return null;
        }
    }

    /// <summary>
    /// Mapping applied to every global before rendering, holding no state of its own. It rebuilds
    /// each VendorGlobalSym with the same fields except Comment, which becomes
    /// formatChannelComment(binding, comment). One shared Instance serves all calls.
    /// </summary>
    [Serializable]
    internal sealed class GlobalSymRemapper : FSharpFunc<VendorGlobalSym, VendorGlobalSym>
    {
        [DebuggerNonUserCode]
        internal GlobalSymRemapper() {
        }

        public override VendorGlobalSym Invoke(VendorGlobalSym g) {
            // The original binding is passed to formatChannelComment, so the comment is derived
            // from the binding and not from the resolved link.
            return new VendorGlobalSym(g.Name, g.DataType, g.Binding, g.InitValue, FSharpFunc<VendorAddressBinding, string>.InvokeFast<string>(AddressCollisionValidator.formatChannelComment, g.Binding, g.Comment), g.IsHmiTag, g.HmiAccess, g.HmiCategory, g.IsPhysicalOutput);
        }

        internal static readonly GlobalSymRemapper Instance = new GlobalSymRemapper();
    }

    /// <summary>
    /// Last of the twelve steps for a TSV row: applies the Comment column and returns the finished
    /// line.
    /// </summary>
    [Serializable]
    internal sealed class ChannelAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal ChannelAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the FullXaeLinkPath column, leaving only the Comment.
    /// </summary>
    [Serializable]
    internal sealed class ChannelPairBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal ChannelPairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new ChannelAdapter(item);
        }
    }

    /// <summary>
    /// Applies the ChannelPath column.
    /// </summary>
    [Serializable]
    internal sealed class ChannelTripleBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelTripleBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> item = Inner.Invoke(arg);
            return new ChannelPairBinder(item);
        }
    }

    /// <summary>
    /// Applies the TerminalBox column.
    /// </summary>
    [Serializable]
    internal sealed class ChannelQuadBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelQuadBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> item = Inner.Invoke(arg);
            return new ChannelTripleBinder(item);
        }
    }

    /// <summary>
    /// Applies the CouplerBox column.
    /// </summary>
    [Serializable]
    internal sealed class ChannelQuintBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelQuintBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> item = Inner.Invoke(arg);
            return new ChannelQuadBinder(item);
        }
    }

    /// <summary>
    /// Applies the EtherCatMaster column.
    /// </summary>
    [Serializable]
    internal sealed class ChannelSextBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelSextBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> item = Inner.Invoke(arg);
            return new ChannelQuintBinder(item);
        }
    }

    /// <summary>
    /// Applies the AdsExposure column.
    /// </summary>
    [Serializable]
    internal sealed class ChannelSeptBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelSeptBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> item = Inner.Invoke(arg);
            return new ChannelSextBinder(item);
        }
    }

    /// <summary>
    /// Applies the PlcAddress column.
    /// </summary>
    [Serializable]
    internal sealed class ChannelOctBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelOctBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> item = Inner.Invoke(arg);
            return new ChannelSeptBinder(item);
        }
    }

    /// <summary>
    /// Applies the InitialValue column.
    /// </summary>
    [Serializable]
    internal sealed class ChannelNonBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelNonBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> item = Inner.Invoke(arg);
            return new ChannelOctBinder(item);
        }
    }

    /// <summary>
    /// Applies the DataType column.
    /// </summary>
    [Serializable]
    internal sealed class ChannelDecBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelDecBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> item = Inner.Invoke(arg);
            return new ChannelNonBinder(item);
        }
    }

    /// <summary>
    /// Applies the Name column, which follows the symbol path.
    /// </summary>
    [Serializable]
    internal sealed class ChannelUndecBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelUndecBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> item = Inner.Invoke(arg);
            return new ChannelDecBinder(item);
        }
    }

    /// <summary>
    /// Entry wrapper for the twelve-column TSV row format. Its first argument is the symbol path,
    /// and each step removes one column in header order, down to ChannelAdapter for the comment.
    /// </summary>
    [Serializable]
    internal sealed class ChannelDuodecBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal ChannelDuodecBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>> item = Inner.Invoke(arg);
            return new ChannelUndecBinder(item);
        }
    }

    /// <summary>
    /// Receives the Comment column, the last of the six CSV values.
    /// </summary>
    [Serializable]
    internal sealed class SymbolAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal SymbolAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Receives the HMI category and returns a SymbolAdapter that waits for the comment.
    /// </summary>
    [Serializable]
    internal sealed class SymbolPairBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal SymbolPairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) {
            FSharpFunc<string, string> item = Inner.Invoke(arg);
            return new SymbolAdapter(item);
        }
    }

    /// <summary>
    /// Receives the access mode, ReadWrite or ReadOnly.
    /// </summary>
    [Serializable]
    internal sealed class SymbolTripleBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal SymbolTripleBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, string>> item = Inner.Invoke(arg);
            return new SymbolPairBinder(item);
        }
    }

    /// <summary>
    /// Receives the data type.
    /// </summary>
    [Serializable]
    internal sealed class SymbolQuadBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal SymbolQuadBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> item = Inner.Invoke(arg);
            return new SymbolTripleBinder(item);
        }
    }

    /// <summary>
    /// Receives the ADS symbol path.
    /// </summary>
    [Serializable]
    internal sealed class SymbolQuintBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        [DebuggerNonUserCode]
        internal SymbolQuintBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> item = Inner.Invoke(arg);
            return new SymbolQuadBinder(item);
        }
    }

    /// <summary>
    /// Entry wrapper for the CSV row format, taking the TcHMI symbol name first. The 851 port is
    /// literal text in the format, not an argument.
    /// </summary>
    [Serializable]
    internal sealed class SymbolSextBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

        [DebuggerNonUserCode]
        internal SymbolSextBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> item = Inner.Invoke(arg);
            return new SymbolQuintBinder(item);
        }
    }

    /// <summary>
    /// Projects each user FB spec to its Name for the bundle's name list; ListModule.Map keeps the
    /// program order.
    /// </summary>
    [Serializable]
    internal sealed class UserFbNameSelector : FSharpFunc<VendorUserFbSpec, string>
    {
        [DebuggerNonUserCode]
        internal UserFbNameSelector() {
        }

        public override string Invoke(VendorUserFbSpec fb) {
            return fb.Name;
        }

        internal static readonly UserFbNameSelector Instance = new UserFbNameSelector();
    }
}
