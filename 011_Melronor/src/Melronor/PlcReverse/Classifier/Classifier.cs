/*
 * Two closed enumerations, one for bit kinds and one for address kinds, each modelled as a class
 * whose fixed static instances carry an integer tag. The tag indexes a name table for ToString and
 * is the only thing used for equality, hashing and ordering. Instances therefore compare, sort and
 * hash exactly as their tags do, and any comparer passed to the structural overloads is ignored.
 * The constructors are internal, so code outside the assembly can only use the predefined
 * instances.
 */
using System;
using System.Collections;

namespace Melronor.PlcReverse.Classifier
{
    /// <summary>
    /// Kind of a bit entry: a CPU command bit, an observation flag, or an
    /// ordinary data/aux/memory bit.
    /// </summary>
    [Serializable]
    public sealed class BitKind : IEquatable<BitKind>, IStructuralEquatable, IComparable<BitKind>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Indexed by tag, so its order must match the Tags constants and the static instances: tag
        /// 3 gives "Memory", tag 8 gives "Unknown".
        /// </summary>
        private static readonly string[] Names =
        {
            "Command", "Observe", "WorkState", "Memory", "Aux", "Internal", "TimerCounter", "Data", "Unknown",
        };

        private readonly int _tag;

        internal BitKind(int tag)
        {
            _tag = tag;
        }

        /// <summary>
        /// These are compile-time constants, so they can serve as switch case labels on Tag, which
        /// the static properties cannot.
        /// </summary>
        public static class Tags
        {
            public const int Command = 0;
            public const int Observe = 1;
            public const int WorkState = 2;
            public const int Memory = 3;
            public const int Aux = 4;
            public const int Internal = 5;
            public const int TimerCounter = 6;
            public const int Data = 7;
            public const int Unknown = 8;
        }

        /// <summary>
        /// Each property is set once during type initialization and returns that same instance on
        /// every read; equality still compares tags rather than references.
        /// </summary>
        public static BitKind Command { get; } = new BitKind(0);
        public static BitKind Observe { get; } = new BitKind(1);
        public static BitKind WorkState { get; } = new BitKind(2);
        public static BitKind Memory { get; } = new BitKind(3);
        public static BitKind Aux { get; } = new BitKind(4);
        public static BitKind Internal { get; } = new BitKind(5);
        public static BitKind TimerCounter { get; } = new BitKind(6);
        public static BitKind Data { get; } = new BitKind(7);
        public static BitKind Unknown { get; } = new BitKind(8);

        public bool IsCommand => Tag == 0;
        public bool IsObserve => Tag == 1;
        public bool IsWorkState => Tag == 2;
        public bool IsMemory => Tag == 3;
        public bool IsAux => Tag == 4;
        public bool IsInternal => Tag == 5;
        public bool IsTimerCounter => Tag == 6;
        public bool IsData => Tag == 7;
        public bool IsUnknown => Tag == 8;

        public int Tag => _tag;

        public override string ToString() => Names[_tag];

        /// <summary>
        /// A null argument sorts below any instance. Otherwise the result is the tag difference, so
        /// comparing Data (7) with Memory (3) gives 4.
        /// </summary>
        public int CompareTo(BitKind obj)
        {
            if (obj == null)
                return 1;
            return _tag == obj._tag ? 0 : _tag - obj._tag;
        }

        /// <summary>
        /// A non-null argument of another type makes the cast throw InvalidCastException; a null
        /// argument casts to null and yields 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((BitKind)obj);

        /// <summary>
        /// The comparer is ignored, so ordering always follows the tag.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) => CompareTo((BitKind)obj);

        public int GetHashCode(IEqualityComparer comp) => _tag;

        public override int GetHashCode() => _tag;

        public bool Equals(BitKind obj, IEqualityComparer comp) => Equals(obj);

        /// <summary>
        /// Any non-BitKind argument, including null, gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is BitKind other && Equals(other, comp);

        public bool Equals(BitKind obj) => obj != null && _tag == obj._tag;

        public override bool Equals(object obj) => obj is BitKind other && Equals(other);
    }

    /// <summary>Kind of an address literal: output, input, memory or unknown.</summary>
    [Serializable]
    public sealed class AddressKind : IEquatable<AddressKind>, IStructuralEquatable, IComparable<AddressKind>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Same index order as the static properties below: OUT is tag 0 and MEM is tag 2.
        /// </summary>
        private static readonly string[] Names = { "OUT", "IN", "MEM", "Unknown" };

        private readonly int _tag;

        internal AddressKind(int tag)
        {
            _tag = tag;
        }

        public static AddressKind OUT { get; } = new AddressKind(0);
        public static AddressKind IN { get; } = new AddressKind(1);
        public static AddressKind MEM { get; } = new AddressKind(2);
        public static AddressKind Unknown { get; } = new AddressKind(3);

        public bool IsOUT => Tag == 0;
        public bool IsIN => Tag == 1;
        public bool IsMEM => Tag == 2;
        public bool IsUnknown => Tag == 3;

        public int Tag => _tag;

        public override string ToString() => Names[_tag];

        /// <summary>
        /// Same tag-difference rule as BitKind: comparing MEM (2) with OUT (0) gives 2, and null
        /// sorts first.
        /// </summary>
        public int CompareTo(AddressKind obj)
        {
            if (obj == null)
                return 1;
            return _tag == obj._tag ? 0 : _tag - obj._tag;
        }

        public int CompareTo(object obj) => CompareTo((AddressKind)obj);

        public int CompareTo(object obj, IComparer comp) => CompareTo((AddressKind)obj);

        /// <summary>
        /// Returning the tag gives equal kinds equal hashes, matching Equals, whatever comparer is
        /// passed.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => _tag;

        public override int GetHashCode() => _tag;

        public bool Equals(AddressKind obj, IEqualityComparer comp) => Equals(obj);

        public bool Equals(object obj, IEqualityComparer comp) => obj is AddressKind other && Equals(other, comp);

        public bool Equals(AddressKind obj) => obj != null && _tag == obj._tag;

        public override bool Equals(object obj) => obj is AddressKind other && Equals(other);
    }
}
