/*
 * Models XGT scalar values as three cases (bool, int, real) with structural equality, hashing and
 * ordering, and records the parsed form of a variable address. Ordering and equality first compare
 * the case tag (bool 0, int 1, real 2), then the payload of matching cases. Hashing mixes the same
 * tag into the payload hash. Both types render themselves with F# "%+A" structured formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// LS XGT 프로토콜
    /// </summary>
    public static partial class XgtFieldbus
    {
        // XGT 값 타입 (bool, int, real)
        public abstract partial class XgtScalarValue
            : IEquatable<XgtScalarValue>, IStructuralEquatable, IComparable<XgtScalarValue>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Case number derived by type test: real 2, int 1, anything else 0; it orders cases in
            /// CompareTo and seeds MixHash.
            /// </summary>
            public int Tag => this is XgtRealVal ? 2 : this is XgtIntVal ? 1 : 0;

            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XgtScalarValue, string>>(
                    new PrintfFormat<FSharpFunc<XgtScalarValue, string>, Unit, string, string, XgtScalarValue>("%+A")).Invoke(this);

            public int CompareTo(XgtScalarValue obj) => CompareScalarValues(this, obj, null);

            /// <summary>
            /// A non-XgtScalarValue argument throws InvalidCastException; a null argument passes
            /// through as null.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((XgtScalarValue)obj);

            public int CompareTo(object obj, IComparer comp)
            {
                var other = (XgtScalarValue)obj;
                // Null sorts before any value, so a non-null value compares greater.
                if (other == null) return 1;
                int thisTag = Tag;
                int otherTag = other.Tag;
                // Different cases order by tag difference alone; for example int (1) against real
                // (2) returns -1 regardless of payloads.
                if (thisTag != otherTag) return thisTag - otherTag;
                switch (this)
                {
                    case XgtIntVal intVal:
                    {
                        int a = intVal.item;
                        int b = ((XgtIntVal)other).item;
                        // Produces -1, 0 or 1 without subtracting, so extreme values cannot
                        // overflow; a = int.MinValue, b = 1 gives 0 - 1 = -1 where a - b would
                        // wrap.
                        return (a > b ? 1 : 0) - (a < b ? 1 : 0);
                    }
                    case XgtRealVal realVal:
                    {
                        float a = realVal.item;
                        float b = ((XgtRealVal)other).item;
                        if (a < b) return -1;
                        if (a > b) return 1;
                        if (a == b) return 0;
                        // Reached only when no ordering holds, meaning at least one side is NaN;
                        // the supplied comparer then decides the result.
                        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<float>(comp, a, b);
                    }
                    default:
                    {
                        bool a = ((XgtBoolVal)this).item;
                        bool b = ((XgtBoolVal)other).item;
                        // False sorts before true: false against true gives 0 - 1 = -1.
                        return (a ? 1 : 0) - (b ? 1 : 0);
                    }
                }
            }

            /// <summary>
            /// Adds a fixed constant, the payload hash and a shifted tag in unchecked arithmetic.
            /// For tag 1 the tag part is 64 + 0, so int 5 hashes to -1640531527 + 69 = -1640531458.
            /// </summary>
            private static int MixHash(int tag, int itemHash) => -1640531527 + (itemHash + ((tag << 6) + (tag >> 2)));

            public int GetHashCode(IEqualityComparer comp)
            {
                switch (this)
                {
                    case XgtIntVal intVal:
                        // The int itself serves as its payload hash.
                        return MixHash(1, intVal.item);
                    case XgtRealVal realVal:
                        return MixHash(2, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<float>(comp, realVal.item));
                    default:
                        // A bool hashes as 0 or 1, and tag 0 adds nothing to the constant.
                        return MixHash(0, ((XgtBoolVal)this).item ? 1 : 0);
                }
            }

            /// <summary>
            /// Sealed so every case hashes through the same comparer-based path as Equals.
            /// </summary>
            public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(XgtScalarValue obj, IEqualityComparer comp)
            {
                if (obj == null) return false;
                // Values of different cases are never equal, even when payloads look alike, such
                // as int 1 and bool true.
                if (Tag != obj.Tag) return false;
                switch (this)
                {
                    case XgtIntVal intVal:
                        return intVal.item == ((XgtIntVal)obj).item;
                    case XgtRealVal realVal:
                        // Uses plain float equality, so a NaN payload is not equal to another NaN
                        // here, unlike the comparer-free Equals below.
                        return realVal.item == ((XgtRealVal)obj).item;
                    default:
                        return ((XgtBoolVal)this).item == ((XgtBoolVal)obj).item;
                }
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                var other = obj as XgtScalarValue;
                // Anything that is not a scalar value, including null, is unequal.
                if (other != null) return Equals(other, comp);
                return false;
            }

            public bool Equals(XgtScalarValue obj)
            {
                if (obj == null) return false;
                if (Tag != obj.Tag) return false;
                switch (this)
                {
                    case XgtIntVal intVal:
                        return intVal.item == ((XgtIntVal)obj).item;
                    case XgtRealVal realVal:
                    {
                        float a = realVal.item;
                        float b = ((XgtRealVal)obj).item;
                        if (a == b) return true;
                        // a != a holds only when a is NaN; two NaN payloads then count as equal,
                        // matching the ordering where NaN must equal itself for consistent sorting
                        // and dictionary use.
                        if (a != a) return !(b == b);
                        return false;
                    }
                    default:
                        return ((XgtBoolVal)this).item == ((XgtBoolVal)obj).item;
                }
            }

            /// <summary>
            /// Sealed so all cases share the tag-then-payload rule from Equals(XgtScalarValue).
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var other = obj as XgtScalarValue;
                if (other != null) return Equals(other);
                return false;
            }

            [Serializable]
            public class XgtBoolVal : XgtScalarValue
            {
                /// <summary>
                /// Immutable payload set once by the constructor.
                /// </summary>
                internal readonly bool item;

                /// <summary>
                /// The second mapping argument is the case number, matching the value Tag returns.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                public bool Item => item;

                /// <summary>
                /// Internal constructor, so outside the assembly cases are created only through
                /// factories defined elsewhere in the type.
                /// </summary>
                internal XgtBoolVal(bool item) { this.item = item; }
            }

            [Serializable]
            public class XgtIntVal : XgtScalarValue
            {
                internal readonly int item;

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                public int Item => item;

                /// <summary>
                /// Internal like the other case constructors.
                /// </summary>
                internal XgtIntVal(int item) { this.item = item; }
            }

            [Serializable]
            public class XgtRealVal : XgtScalarValue
            {
                internal readonly float item;

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                public float Item => item;

                /// <summary>
                /// Single-precision payload; NaN handling differs between the two Equals overloads
                /// above.
                /// </summary>
                internal XgtRealVal(float item) { this.item = item; }
            }
        }

        // 변수 주소 파싱 결과
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed partial class XgtResolvedAddress
            : IEquatable<XgtResolvedAddress>, IStructuralEquatable, IComparable<XgtResolvedAddress>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Backing field for RawText despite its name.
            /// </summary>
            internal string prefix;
            /// <summary>
            /// Backing field for CanonicalFlatVariable despite its name.
            /// </summary>
            internal string bank;
            internal string continuousByteVariable;
            internal string deviceArea;
            internal XgtPlcSeries series;
            internal XgtDataSize dataSize;
            internal int bitOffset;
            internal int byteOffset;
            internal int bitInByte;
            /// <summary>
            /// Optional triple of integers; null stands for the F# None case.
            /// </summary>
            internal FSharpOption<Tuple<int, int, int>> baseSlotIndexOpt;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string RawText => prefix;
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string CanonicalFlatVariable => bank;
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string ContinuousByteVariable => continuousByteVariable;
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string DeviceArea => deviceArea;
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public XgtPlcSeries Series => series;
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public XgtDataSize DataSize => dataSize;
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public int BitOffset => bitOffset;
            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public int ByteOffset => byteOffset;
            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public int BitInByte => bitInByte;
            [CompilationMapping(SourceConstructFlags.Field, 9)]
            public FSharpOption<Tuple<int, int, int>> BaseSlotIndexOpt => baseSlotIndexOpt;

            /// <summary>
            /// Stores all ten values as given, with no checks on offsets or strings.
            /// </summary>
            public XgtResolvedAddress(
                string rawText,
                string canonicalFlatVariable,
                string continuousByteVariable,
                string deviceArea,
                XgtPlcSeries series,
                XgtDataSize dataSize,
                int bitOffset,
                int byteOffset,
                int bitInByte,
                FSharpOption<Tuple<int, int, int>> baseSlotIndexOpt)
            {
                prefix = rawText;
                bank = canonicalFlatVariable;
                this.continuousByteVariable = continuousByteVariable;
                this.deviceArea = deviceArea;
                this.series = series;
                this.dataSize = dataSize;
                this.bitOffset = bitOffset;
                this.byteOffset = byteOffset;
                this.bitInByte = bitInByte;
                this.baseSlotIndexOpt = baseSlotIndexOpt;
            }

            /// <summary>
            /// Formats the record with F# structured printing, listing each field by name.
            /// </summary>
            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XgtResolvedAddress, string>>(
                    new PrintfFormat<FSharpFunc<XgtResolvedAddress, string>, Unit, string, string, XgtResolvedAddress>("%+A")).Invoke(this);
        }
    }
}
