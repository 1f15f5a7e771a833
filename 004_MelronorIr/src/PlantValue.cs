using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Closed set of value types a plant port carries. Each case has no data, so a single shared
    /// instance exists per case; order, equality and hash follow the tag.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class PlantPortType : IEquatable<PlantPortType>, IStructuralEquatable, IComparable<PlantPortType>, IComparable, IStructuralComparable
    {
        public static class Tags
        {
            public const int PlantBoolType = 0;
            public const int PlantInt32Type = 1;
            public const int PlantFloat32Type = 2;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantPortType _unique_PlantBoolType = new PlantPortType(0);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantPortType _unique_PlantInt32Type = new PlantPortType(1);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantPortType _unique_PlantFloat32Type = new PlantPortType(2);

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantPortType))]
        [DebuggerNonUserCode]
        internal PlantPortType(int _tag) => this._tag = _tag;

        public static PlantPortType PlantBoolType { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get => _unique_PlantBoolType; }
        public bool IsPlantBoolType => Tag == 0;
        public static PlantPortType PlantInt32Type { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get => _unique_PlantInt32Type; }
        public bool IsPlantInt32Type => Tag == 1;
        public static PlantPortType PlantFloat32Type { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] [DebuggerNonUserCode] get => _unique_PlantFloat32Type; }
        public bool IsPlantFloat32Type => Tag == 2;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => _tag;

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantPortType, string>>(
                new PrintfFormat<FSharpFunc<PlantPortType, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantPortType, string>>(
                new PrintfFormat<FSharpFunc<PlantPortType, string>, Unit, string, string, PlantPortType>("%+A")).Invoke(this);

        public int CompareTo(PlantPortType obj)
        {
            if (this != null) return obj != null ? _tag - obj._tag : 1;
            return obj != null ? -1 : 0;
        }

        public int CompareTo(object obj) => CompareTo((PlantPortType)obj);

        public int CompareTo(object obj, IComparer comp) => CompareTo((PlantPortType)obj);

        public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : _tag;

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(PlantPortType obj, IEqualityComparer comp) => Equals(obj);

        public bool Equals(object obj, IEqualityComparer comp) => obj is PlantPortType ppt && Equals(ppt);

        public bool Equals(PlantPortType obj)
        {
            if (this != null) return obj != null && _tag == obj._tag;
            return obj == null;
        }

        public sealed override bool Equals(object obj) => obj is PlantPortType ppt && Equals(ppt);
    }

    /// <summary>
    /// A value on a plant port: a boolean, a 32-bit integer or a 32-bit float, matching the three
    /// cases of PlantPortType. Cases order by tag, then by their value.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class PlantValue : IEquatable<PlantValue>, IStructuralEquatable, IComparable<PlantValue>, IComparable, IStructuralComparable
    {
        public static class Tags
        {
            public const int PlantBool = 0;
            public const int PlantInt32 = 1;
            public const int PlantFloat32 = 2;
        }

        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public sealed class PlantBool : PlantValue
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly bool item;

            [DebuggerNonUserCode]
            internal PlantBool(bool item) : base(0) => this.item = item;

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public bool Item => item;
        }

        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public sealed class PlantInt32 : PlantValue
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int item;

            [DebuggerNonUserCode]
            internal PlantInt32(int item) : base(1) => this.item = item;

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public int Item => item;
        }

        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public sealed class PlantFloat32 : PlantValue
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly float item;

            [DebuggerNonUserCode]
            internal PlantFloat32(float item) : base(2) => this.item = item;

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public float Item => item;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantValue))]
        [DebuggerNonUserCode]
        internal PlantValue(int _tag) => this._tag = _tag;

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static PlantValue NewPlantBool(bool item) => new PlantBool(item);
        public bool IsPlantBool => Tag == 0;

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static PlantValue NewPlantInt32(int item) => new PlantInt32(item);
        public bool IsPlantInt32 => Tag == 1;

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static PlantValue NewPlantFloat32(float item) => new PlantFloat32(item);
        public bool IsPlantFloat32 => Tag == 2;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => _tag;

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantValue, string>>(
                new PrintfFormat<FSharpFunc<PlantValue, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantValue, string>>(
                new PrintfFormat<FSharpFunc<PlantValue, string>, Unit, string, string, PlantValue>("%+A")).Invoke(this);

        public int CompareTo(PlantValue obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((PlantValue)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PlantValue)obj;
            if (this == null) return other == null ? 0 : -1;
            if (other == null) return 1;
            if (_tag != other._tag) return _tag - other._tag;
            switch (this)
            {
                case PlantBool a: return a.item.CompareTo(((PlantBool)other).item);
                case PlantInt32 a: return a.item.CompareTo(((PlantInt32)other).item);
                default: return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ((PlantFloat32)this).item, ((PlantFloat32)other).item);
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null) return 0;
            switch (this)
            {
                case PlantBool a: return -1640531527 + ((a.item ? 1 : 0) + ((0 << 6) + (0 >> 2)));
                case PlantInt32 a: return -1640531527 + (a.item + ((1 << 6) + (1 >> 2)));
                default: return -1640531527 + (((PlantFloat32)this).item.GetHashCode() + ((2 << 6) + (2 >> 2)));
            }
        }

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(PlantValue obj, IEqualityComparer comp)
        {
            if (this == null) return obj == null;
            if (obj == null || _tag != obj._tag) return false;
            switch (this)
            {
                case PlantBool a: return a.item == ((PlantBool)obj).item;
                case PlantInt32 a: return a.item == ((PlantInt32)obj).item;
                default: return ((PlantFloat32)this).item == ((PlantFloat32)obj).item;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is PlantValue pv && Equals(pv, comp);

        public bool Equals(PlantValue obj)
        {
            if (this == null) return obj == null;
            if (obj == null || _tag != obj._tag) return false;
            // Equals(T) is F#'s ER equality: a NaN float equals itself.
            switch (this)
            {
                case PlantBool a: return a.item == ((PlantBool)obj).item;
                case PlantInt32 a: return a.item == ((PlantInt32)obj).item;
                default: return ((PlantFloat32)this).item.Equals(((PlantFloat32)obj).item);
            }
        }

        public sealed override bool Equals(object obj) => obj is PlantValue pv && Equals(pv);
    }
}
