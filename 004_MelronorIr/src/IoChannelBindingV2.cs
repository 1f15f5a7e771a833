/*
 * Describes one I/O channel binding as an immutable record-style value. It carries identity and
 * path strings, direction, source kind, data type, PLC symbols, polarity, initial, release and
 * safe scalar values, the owning controller, writer specs and a unit transform. A binding is built
 * once through the constructor and read through get-only properties. Equality, hashing and
 * ordering are structural and walk all sixteen fields: strings are handled ordinally, and the
 * other fields through their own comparer-aware members or the F# HashCompare helpers.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace Melronor.Ir
{
    /// <summary>
    /// The CompilationMapping attribute marks the class as an F# record type, so F# code and F#
    /// printing treat it as a record with these fields.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class IoChannelBindingV2 :
        IEquatable<IoChannelBindingV2>,
        IStructuralEquatable,
        IComparable<IoChannelBindingV2>,
        IComparable,
        IStructuralComparable
    {
        /// <summary>
        /// CompareWith, both typed Equals overloads and GetHashCode read every field directly.
        /// Adding, removing or retyping a field means updating all four, or equality, hashing and
        /// ordering stop agreeing.
        /// </summary>
        internal string channelUid;
        internal string logicalPath;
        internal FSharpOption<string> plantChannel;
        internal IoDirectionV2 direction;
        internal IoSourceKindV2 sourceKind;
        internal ScalarKind dataType;
        internal string plcSymbol;
        internal FSharpOption<string> validBitSymbol;
        internal FSharpOption<string> plcAddressOpt;
        internal ContactPolarityV2 polarity;
        internal ScalarValue initialValue;
        internal ScalarValue releaseValue;
        internal ScalarValue safeValue;
        internal string ownerControllerId;
        internal FSharpList<IoChannelWriterSpecV2> writers;
        internal UnitTransformV2 transform;

        /// <summary>
        /// Arguments are stored unchanged. The option parameters plantChannel, validBitSymbol and
        /// plcAddressOpt take None when the value is absent.
        /// </summary>
        public IoChannelBindingV2(
            string channelUid,
            string logicalPath,
            FSharpOption<string> plantChannel,
            IoDirectionV2 direction,
            IoSourceKindV2 sourceKind,
            ScalarKind dataType,
            string plcSymbol,
            FSharpOption<string> validBitSymbol,
            FSharpOption<string> plcAddressOpt,
            ContactPolarityV2 polarity,
            ScalarValue initialValue,
            ScalarValue releaseValue,
            ScalarValue safeValue,
            string ownerControllerId,
            FSharpList<IoChannelWriterSpecV2> writers,
            UnitTransformV2 transform)
        {
            this.channelUid = channelUid;
            this.logicalPath = logicalPath;
            this.plantChannel = plantChannel;
            this.direction = direction;
            this.sourceKind = sourceKind;
            this.dataType = dataType;
            this.plcSymbol = plcSymbol;
            this.validBitSymbol = validBitSymbol;
            this.plcAddressOpt = plcAddressOpt;
            this.polarity = polarity;
            this.initialValue = initialValue;
            this.releaseValue = releaseValue;
            this.safeValue = safeValue;
            this.ownerControllerId = ownerControllerId;
            this.writers = writers;
            this.transform = transform;
        }

        public string ChannelUid => channelUid;
        public string LogicalPath => logicalPath;
        public FSharpOption<string> PlantChannel => plantChannel;
        public IoDirectionV2 Direction => direction;
        public IoSourceKindV2 SourceKind => sourceKind;
        public ScalarKind DataType => dataType;
        public string PlcSymbol => plcSymbol;
        public FSharpOption<string> ValidBitSymbol => validBitSymbol;
        public FSharpOption<string> PlcAddressOpt => plcAddressOpt;
        public ContactPolarityV2 Polarity => polarity;
        public ScalarValue InitialValue => initialValue;
        public ScalarValue ReleaseValue => releaseValue;
        public ScalarValue SafeValue => safeValue;
        public string OwnerControllerId => ownerControllerId;
        public FSharpList<IoChannelWriterSpecV2> Writers => writers;
        public UnitTransformV2 Transform => transform;

        public override string ToString()
        {
            // The %+A format renders the binding with F# structured printing. The format object is
            // rebuilt on every call.
            var format = new PrintfFormat<FSharpFunc<IoChannelBindingV2, string>, Unit, string, string, IoChannelBindingV2>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoChannelBindingV2, string>>(format).Invoke(this);
        }

        public int CompareTo(IoChannelBindingV2 obj)
        {
            return CompareWith(obj, GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // A null argument casts to null and yields 1, while an object of another type makes
            // the cast throw InvalidCastException.
            return CompareTo((IoChannelBindingV2)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((IoChannelBindingV2)obj, comp);
        }

        /// <summary>
        /// Compares field by field in declaration order and returns the first non-zero result, so
        /// channelUid is the primary sort key and transform the last tie-breaker. For example,
        /// bindings with channelUid "A" and "B" order by that field alone, whatever their other
        /// fields hold.
        /// </summary>
        private int CompareWith(IoChannelBindingV2 other, IComparer comp)
        {
            // Any instance sorts after null.
            if (other == null)
            {
                return 1;
            }

            // Ordinal comparison goes by UTF-16 code unit rather than culture, which matches the
            // ordinal string.Equals used for equality.
            int result = string.CompareOrdinal(channelUid, other.channelUid);
            if (result != 0) return result;
            result = string.CompareOrdinal(logicalPath, other.logicalPath);
            if (result != 0) return result;
            // Option fields go through the HashCompare helper instead of a method call on the
            // field, because F# represents None as null.
            result = HashCompare.GenericComparisonWithComparerIntrinsic(comp, plantChannel, other.plantChannel);
            if (result != 0) return result;
            result = direction.CompareTo((object)other.direction, comp);
            if (result != 0) return result;
            result = sourceKind.CompareTo((object)other.sourceKind, comp);
            if (result != 0) return result;
            result = dataType.CompareTo((object)other.dataType, comp);
            if (result != 0) return result;
            result = string.CompareOrdinal(plcSymbol, other.plcSymbol);
            if (result != 0) return result;
            result = HashCompare.GenericComparisonWithComparerIntrinsic(comp, validBitSymbol, other.validBitSymbol);
            if (result != 0) return result;
            result = HashCompare.GenericComparisonWithComparerIntrinsic(comp, plcAddressOpt, other.plcAddressOpt);
            if (result != 0) return result;
            result = polarity.CompareTo((object)other.polarity, comp);
            if (result != 0) return result;
            result = initialValue.CompareTo((object)other.initialValue, comp);
            if (result != 0) return result;
            result = releaseValue.CompareTo((object)other.releaseValue, comp);
            if (result != 0) return result;
            result = safeValue.CompareTo((object)other.safeValue, comp);
            if (result != 0) return result;
            result = string.CompareOrdinal(ownerControllerId, other.ownerControllerId);
            if (result != 0) return result;
            result = writers.CompareTo((object)other.writers, comp);
            if (result != 0) return result;
            return transform.CompareTo((object)other.transform, comp);
        }

        /// <summary>
        /// Folds one field hash into the running accumulator by adding the accumulator shifted left
        /// by 6, the accumulator shifted right by 2, the field hash and a fixed constant. For
        /// example, Mix(0, 5) gives -1640531527 + (5 + (0 + 0)) = -1640531522.
        /// </summary>
        private static int Mix(int acc, int hash)
        {
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        /// <summary>
        /// A null string hashes to 0 instead of throwing. Other strings use the ordinal string
        /// hash, in line with string.Equals.
        /// </summary>
        private static int StringHash(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Starts from 0 and mixes the fields in reverse declaration order, ending with channelUid.
        /// Mix depends on call order, so this sequence must stay fixed, and it covers the same
        /// sixteen fields that Equals checks.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Mix(hash, transform.GetHashCode(comp));
            hash = Mix(hash, writers.GetHashCode(comp));
            hash = Mix(hash, StringHash(ownerControllerId));
            hash = Mix(hash, safeValue.GetHashCode(comp));
            hash = Mix(hash, releaseValue.GetHashCode(comp));
            hash = Mix(hash, initialValue.GetHashCode(comp));
            hash = Mix(hash, polarity.GetHashCode(comp));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, plcAddressOpt));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, validBitSymbol));
            hash = Mix(hash, StringHash(plcSymbol));
            hash = Mix(hash, dataType.GetHashCode(comp));
            hash = Mix(hash, sourceKind.GetHashCode(comp));
            hash = Mix(hash, direction.GetHashCode(comp));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, plantChannel));
            hash = Mix(hash, StringHash(logicalPath));
            hash = Mix(hash, StringHash(channelUid));
            return hash;
        }

        public override int GetHashCode()
        {
            // Passes the F# GenericEqualityComparer to the comparer-based overload, so both hash
            // paths share one algorithm.
            return GetHashCode(GenericEqualityComparer);
        }

        public bool Equals(IoChannelBindingV2 obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            // The && chain runs in declaration order and stops at the first mismatch. The supplied
            // comparer reaches every nested value, while strings are compared ordinally without
            // it.
            return string.Equals(channelUid, obj.channelUid)
                && string.Equals(logicalPath, obj.logicalPath)
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, plantChannel, obj.plantChannel)
                && direction.Equals(obj.direction, comp)
                && sourceKind.Equals(obj.sourceKind, comp)
                && dataType.Equals(obj.dataType, comp)
                && string.Equals(plcSymbol, obj.plcSymbol)
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, validBitSymbol, obj.validBitSymbol)
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, plcAddressOpt, obj.plcAddressOpt)
                && polarity.Equals(obj.polarity, comp)
                && initialValue.Equals(obj.initialValue, comp)
                && releaseValue.Equals(obj.releaseValue, comp)
                && safeValue.Equals(obj.safeValue, comp)
                && string.Equals(ownerControllerId, obj.ownerControllerId)
                && writers.Equals((object)obj.writers, comp)
                && transform.Equals(obj.transform, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as cast turns null or a different type into null, so the result is false rather
            // than an exception.
            var other = obj as IoChannelBindingV2;
            return other != null && Equals(other, comp);
        }

        public bool Equals(IoChannelBindingV2 obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Follows the same field order as the comparer-based overload. Nested values use their
            // own Equals, and option and list fields use the ER variant of the HashCompare
            // equality helper instead of a supplied comparer.
            return string.Equals(channelUid, obj.channelUid)
                && string.Equals(logicalPath, obj.logicalPath)
                && HashCompare.GenericEqualityERIntrinsic(plantChannel, obj.plantChannel)
                && direction.Equals(obj.direction)
                && sourceKind.Equals(obj.sourceKind)
                && dataType.Equals(obj.dataType)
                && string.Equals(plcSymbol, obj.plcSymbol)
                && HashCompare.GenericEqualityERIntrinsic(validBitSymbol, obj.validBitSymbol)
                && HashCompare.GenericEqualityERIntrinsic(plcAddressOpt, obj.plcAddressOpt)
                && polarity.Equals(obj.polarity)
                && initialValue.Equals(obj.initialValue)
                && releaseValue.Equals(obj.releaseValue)
                && safeValue.Equals(obj.safeValue)
                && string.Equals(ownerControllerId, obj.ownerControllerId)
                && HashCompare.GenericEqualityERIntrinsic(writers, obj.writers)
                && transform.Equals(obj.transform);
        }

        public override bool Equals(object obj)
        {
            // Routes to the typed Equals, so a null or non-binding argument gives false.
            var other = obj as IoChannelBindingV2;
            return other != null && Equals(other);
        }
    }
}

#pragma warning restore 1591
