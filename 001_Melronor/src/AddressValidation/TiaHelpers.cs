/*
 * Supplies the ordering, hashing and equality logic for TIA I/O channel, I/O module and hardware
 * export records, plus shared constants for address checks. Each compare method walks a fixed list
 * of fields and returns the first nonzero result, using ordinal string comparison for text and
 * structural comparison for nested collections. The module and hardware comparers come in two
 * forms: one uses the F# generic comparer, the other takes a comparer from the caller. The hash
 * methods fold fields through Mix in their own order, so reordering those lines changes every hash
 * produced. The static constructor fills the version list and both address patterns before any
 * static member is read.
 */
using Melronor.Export.PlcVendors.SiemensTia;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AddressValidation
{
    internal static class TiaHelpers
    {
        /// <summary>
        /// Fixed list of three version tags set in the static constructor; like the other fields
        /// here, it is hidden from debugger variable views.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> SupportedVersions;

        /// <summary>
        /// Caches CultureInfo.InvariantCulture for callers that format or parse independently of
        /// the machine's locale.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly CultureInfo InvariantCulture;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Regex BitAddressPattern;

        /// <summary>
        /// Matches a byte, word or double-word address: group 1 is the area, group 2 the size
        /// letter B, W or D and group 3 the byte offset. "%IW64" yields I, W and 64, while
        /// "%IW64.0" fails on the end anchor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Regex SizedAddressPattern;

        /// <summary>
        /// Unlike the other fields it is writable, and this class never assigns it, so it holds
        /// zero until something else does.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int LookupCount;

        /// <summary>
        /// Adds a fixed constant, the value, hash shifted left six and hash shifted right two. With
        /// hash 0 and value 5 the result is -1640531522. Because the running hash is shifted on
        /// every call, the same values mixed in a different order give a different result.
        /// </summary>
        private static int Mix(int hash, int value)
        {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        private static int HashOf(string value)
        {
            // Maps null to 0, so nullable string fields can be hashed without a null check at each
            // call site.
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Returns exactly 1, 0 or -1 from two comparisons; for example, 5 against 3 gives 1 - 0 =
        /// 1. Unlike left - right, this cannot overflow for extreme values.
        /// </summary>
        private static int CompareInts(int left, int right)
        {
            return (left > right ? 1 : 0) - (left < right ? 1 : 0);
        }

        /// <summary>
        /// Orders channels ordinally by logical address, declared address, data type, direction and
        /// then comment, returning at the first field that differs. TagNameValue plays no part in
        /// the ordering.
        /// </summary>
        internal static int CompareChannels(TiaIoChannel @this, TiaIoChannel obj, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.LogicalAddressValue, obj.LogicalAddressValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.DeclaredAddressValue, obj.DeclaredAddressValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.DataTypeValue, obj.DataTypeValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.DirectionValue, obj.DirectionValue);
            if (result != 0)
                return result;
            return string.CompareOrdinal(@this.CommentValue, obj.CommentValue);
        }

        /// <summary>
        /// Uses the same field order and ordinal rules as CompareChannels, so both return the same
        /// result for any pair.
        /// </summary>
        internal static int CompareChannelsDirect(TiaIoChannel @this, TiaIoChannel objTemp, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.LogicalAddressValue, objTemp.LogicalAddressValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.DeclaredAddressValue, objTemp.DeclaredAddressValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.DataTypeValue, objTemp.DataTypeValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.DirectionValue, objTemp.DirectionValue);
            if (result != 0)
                return result;
            return string.CompareOrdinal(@this.CommentValue, objTemp.CommentValue);
        }

        /// <summary>
        /// Starts from 0 and mixes comment, direction, data type, declared address, logical address
        /// and tag name in that order. A null field contributes 0 but still shifts the running
        /// hash.
        /// </summary>
        internal static int HashChannel(TiaIoChannel @this, Unit unitVar)
        {
            int hash = 0;
            hash = Mix(hash, HashOf(@this.CommentValue));
            hash = Mix(hash, HashOf(@this.DirectionValue));
            hash = Mix(hash, HashOf(@this.DataTypeValue));
            hash = Mix(hash, HashOf(@this.DeclaredAddressValue));
            hash = Mix(hash, HashOf(@this.LogicalAddressValue));
            hash = Mix(hash, HashOf(@this.TagNameValue));
            return hash;
        }

        /// <summary>
        /// Compares type name, order number and kind ordinally, then start byte numerically. Only
        /// when all of those tie does it compare the channel lists through the F# generic comparer.
        /// </summary>
        internal static int CompareModules(TiaIoModule @this, TiaIoModule obj, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.TypeNameValue, obj.TypeNameValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.OrderNumberValue, obj.OrderNumberValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.KindValue, obj.KindValue);
            if (result != 0)
                return result;
            result = CompareInts(@this.StartByteValue, obj.StartByteValue);
            if (result != 0)
                return result;
            IComparer comparer = LanguagePrimitives.GenericComparer;
            return @this.ChannelsValue.CompareTo((object)obj.ChannelsValue, comparer);
        }

        /// <summary>
        /// Keeps the field order of CompareModules, but compares the channel lists with the
        /// comparer passed in, so an outer structural comparison carries its comparer down.
        /// </summary>
        internal static int CompareModulesWith(IComparer comp, TiaIoModule @this, TiaIoModule objTemp, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.TypeNameValue, objTemp.TypeNameValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.OrderNumberValue, objTemp.OrderNumberValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.KindValue, objTemp.KindValue);
            if (result != 0)
                return result;
            result = CompareInts(@this.StartByteValue, objTemp.StartByteValue);
            if (result != 0)
                return result;
            return @this.ChannelsValue.CompareTo((object)objTemp.ChannelsValue, comp);
        }

        /// <summary>
        /// Mixes the channel list hash obtained through comp first, then start byte and position as
        /// raw ints and the string fields through HashOf. NameValue and PositionValue feed the
        /// hash, although neither module comparer reads them.
        /// </summary>
        internal static int HashModule(IEqualityComparer comp, TiaIoModule @this, Unit unitVar)
        {
            int hash = 0;
            hash = Mix(hash, @this.ChannelsValue.GetHashCode(comp));
            hash = Mix(hash, @this.StartByteValue);
            hash = Mix(hash, HashOf(@this.KindValue));
            hash = Mix(hash, HashOf(@this.OrderNumberValue));
            hash = Mix(hash, HashOf(@this.TypeNameValue));
            hash = Mix(hash, HashOf(@this.NameValue));
            hash = Mix(hash, @this.PositionValue);
            return hash;
        }

        /// <summary>
        /// Compares module lists and then unbound logical entries with the F# generic comparer,
        /// then the AML text, Openness script and SHA-256 strings ordinally.
        /// </summary>
        internal static int CompareHardware(TiaHardwareAml @this, TiaHardwareAml obj, Unit unitVar)
        {
            IComparer comparer = LanguagePrimitives.GenericComparer;
            int result = @this.ModulesValue.CompareTo((object)obj.ModulesValue, comparer);
            if (result != 0)
                return result;
            comparer = LanguagePrimitives.GenericComparer;
            result = @this.LogicalUnboundValue.CompareTo((object)obj.LogicalUnboundValue, comparer);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.AmlValue, obj.AmlValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.OpennessScriptValue, obj.OpennessScriptValue);
            if (result != 0)
                return result;
            return string.CompareOrdinal(@this.Sha256Value, obj.Sha256Value);
        }

        /// <summary>
        /// Follows the order of CompareHardware but passes comp to both nested collection
        /// comparisons instead of the generic comparer.
        /// </summary>
        internal static int CompareHardwareWith(IComparer comp, TiaHardwareAml @this, TiaHardwareAml objTemp, Unit unitVar)
        {
            int result = @this.ModulesValue.CompareTo((object)objTemp.ModulesValue, comp);
            if (result != 0)
                return result;
            result = @this.LogicalUnboundValue.CompareTo((object)objTemp.LogicalUnboundValue, comp);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.AmlValue, objTemp.AmlValue);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(@this.OpennessScriptValue, objTemp.OpennessScriptValue);
            if (result != 0)
                return result;
            return string.CompareOrdinal(@this.Sha256Value, objTemp.Sha256Value);
        }

        /// <summary>
        /// Mixes the three text payloads first, then both nested collections through comp, then CPU
        /// order number, CPU type name and version last.
        /// </summary>
        internal static int HashHardware(IEqualityComparer comp, TiaHardwareAml @this, Unit unitVar)
        {
            int hash = 0;
            hash = Mix(hash, HashOf(@this.Sha256Value));
            hash = Mix(hash, HashOf(@this.OpennessScriptValue));
            hash = Mix(hash, HashOf(@this.AmlValue));
            hash = Mix(hash, @this.LogicalUnboundValue.GetHashCode(comp));
            hash = Mix(hash, @this.ModulesValue.GetHashCode(comp));
            hash = Mix(hash, HashOf(@this.CpuOrderNumberValue));
            hash = Mix(hash, HashOf(@this.CpuTypeNameValue));
            hash = Mix(hash, HashOf(@this.TiaVersionValue));
            return hash;
        }

        /// <summary>
        /// Checks all eight fields and stops at the first mismatch. Strings go through static
        /// string.Equals, so the test is ordinal and two nulls count as equal, while the two nested
        /// collections use comp.
        /// </summary>
        internal static bool EqualsHardware(TiaHardwareAml @this, TiaHardwareAml obj, IEqualityComparer comp, Unit unitVar)
        {
            return string.Equals(@this.TiaVersionValue, obj.TiaVersionValue)
                && string.Equals(@this.CpuTypeNameValue, obj.CpuTypeNameValue)
                && string.Equals(@this.CpuOrderNumberValue, obj.CpuOrderNumberValue)
                && @this.ModulesValue.Equals((object)obj.ModulesValue, comp)
                && @this.LogicalUnboundValue.Equals((object)obj.LogicalUnboundValue, comp)
                && string.Equals(@this.AmlValue, obj.AmlValue)
                && string.Equals(@this.OpennessScriptValue, obj.OpennessScriptValue)
                && string.Equals(@this.Sha256Value, obj.Sha256Value);
        }

        static TiaHelpers()
        {
            // Runs once, before the first access to any static member, so the readonly fields are
            // never observed unset.
            SupportedVersions = ListModule.OfArray(new string[3] { "V18", "V19", "V20" });
            InvariantCulture = CultureInfo.InvariantCulture;
            BitAddressPattern = new Regex("^%([IQ])(\\d+)\\.([0-7])$", RegexOptions.CultureInvariant);
            SizedAddressPattern = new Regex("^%([IQ])([BWD])(\\d+)$", RegexOptions.CultureInvariant);
        }
    }
}
