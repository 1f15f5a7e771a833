using System;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// <summary>
    /// The xs value types an AAS Property carries: a fieldless union, one shared instance per case.
    /// AsString gives the IDTA valueType text.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [Serializable]
    public sealed class AasValueType : IEquatable<AasValueType>, System.Collections.IStructuralEquatable, IComparable<AasValueType>, IComparable, System.Collections.IStructuralComparable
    {
        internal AasValueType(int _tag) { this._tag = _tag; }
        internal readonly int _tag;

        internal static readonly AasValueType _unique_XsString = new AasValueType(0);
        internal static readonly AasValueType _unique_XsInt = new AasValueType(1);
        internal static readonly AasValueType _unique_XsDouble = new AasValueType(2);
        internal static readonly AasValueType _unique_XsBoolean = new AasValueType(3);
        internal static readonly AasValueType _unique_XsAnyUri = new AasValueType(4);

        public static AasValueType XsString { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _unique_XsString; }
        public bool IsXsString => Tag == 0;
        public static AasValueType XsInt { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => _unique_XsInt; }
        public bool IsXsInt => Tag == 1;
        public static AasValueType XsDouble { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get => _unique_XsDouble; }
        public bool IsXsDouble => Tag == 2;
        public static AasValueType XsBoolean { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get => _unique_XsBoolean; }
        public bool IsXsBoolean => Tag == 3;
        public static AasValueType XsAnyUri { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get => _unique_XsAnyUri; }
        public bool IsXsAnyUri => Tag == 4;

        public int Tag => _tag;

        public string AsString => IsXsInt ? "xs:int" : IsXsDouble ? "xs:double" : IsXsBoolean ? "xs:boolean" : IsXsAnyUri ? "xs:anyURI" : "xs:string";

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AasValueType, string>, Unit, string, string, AasValueType>("%+A")).Invoke(this);

        public int CompareTo(AasValueType obj) => obj == null ? 1 : _tag - obj._tag;
        public int CompareTo(object obj) => CompareTo((AasValueType)obj);
        public int CompareTo(object obj, System.Collections.IComparer comp) => CompareTo((AasValueType)obj);
        public int GetHashCode(System.Collections.IEqualityComparer comp) => _tag;
        public sealed override int GetHashCode() => _tag;
        public bool Equals(AasValueType obj, System.Collections.IEqualityComparer comp) => obj != null && _tag == obj._tag;
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is AasValueType v && Equals(v, comp);
        public bool Equals(AasValueType obj) => obj != null && _tag == obj._tag;
        public sealed override bool Equals(object obj) => obj is AasValueType v && Equals(v);
    }
}
