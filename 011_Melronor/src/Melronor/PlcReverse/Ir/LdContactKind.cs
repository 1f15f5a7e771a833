using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ir
{
    /// <summary>
    /// Kind of a contact cell in a ladder layout: normally open, normally closed, rising pulse,
    /// falling pulse, or the inverter that negates everything before it.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class LdContactKind : IEquatable<LdContactKind>, IStructuralEquatable, IComparable<LdContactKind>, IComparable, IStructuralComparable
    {
        private static readonly string[] Names = { "NoContact", "NcContact", "RisingPulse", "FallingPulse", "Inverter" };
        private readonly int _tag;

        internal LdContactKind(int tag) { _tag = tag; }

        public static class Tags
        {
            public const int NoContact = 0;
            public const int NcContact = 1;
            public const int RisingPulse = 2;
            public const int FallingPulse = 3;
            public const int Inverter = 4;
        }

        public static LdContactKind NoContact { get; } = new LdContactKind(0);
        public static LdContactKind NcContact { get; } = new LdContactKind(1);
        public static LdContactKind RisingPulse { get; } = new LdContactKind(2);
        public static LdContactKind FallingPulse { get; } = new LdContactKind(3);
        public static LdContactKind Inverter { get; } = new LdContactKind(4);

        public bool IsNoContact => _tag == 0;
        public bool IsNcContact => _tag == 1;
        public bool IsRisingPulse => _tag == 2;
        public bool IsFallingPulse => _tag == 3;
        public bool IsInverter => _tag == 4;

        public int Tag => _tag;
        public override string ToString() => Names[_tag];
        public int CompareTo(LdContactKind obj) => obj == null ? 1 : _tag - obj._tag;
        public int CompareTo(object obj) => CompareTo((LdContactKind)obj);
        public int CompareTo(object obj, IComparer comp) => CompareTo((LdContactKind)obj);
        public override int GetHashCode() => _tag;
        public int GetHashCode(IEqualityComparer comp) => _tag;
        public bool Equals(LdContactKind obj) => obj != null && _tag == obj._tag;
        public bool Equals(object obj, IEqualityComparer comp) => obj is LdContactKind o && Equals(o);
        public override bool Equals(object obj) => obj is LdContactKind o && Equals(o);
    }
}
