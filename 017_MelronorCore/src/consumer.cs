/*
 * Defines three immutable declaration records with value semantics: a product holding a name and a
 * list of fields, and a variable and an observation that each hold a name, a type name and two
 * optional strings. Each record orders itself field by field in declaration order. Names and type
 * names are compared ordinally, and the list and option fields are handed to FSharp.Core's generic
 * comparison, equality and hashing helpers. Hash codes are built by folding field hashes through
 * DeclHash, last field first, starting from zero. The overloads that take no comparer pass
 * FSharp.Core's default comparer to the comparer-taking versions, except plain Equals, which uses
 * equivalence-relation equality directly.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    /// <summary>
    /// Shared hash helpers, so that all three records mix their field hashes the same way.
    /// </summary>
    internal static class DeclHash
    {
        /// <summary>
        /// Mixes a field hash into the running hash by shifting the running value both ways, adding
        /// the field and adding a fixed constant. Arithmetic wraps on overflow because C# is
        /// unchecked by default, and &gt;&gt; is an arithmetic shift that keeps the sign.
        /// </summary>
        internal static int Combine(int hash, int value)
        {
            // Example: Combine(0, 5) = -1640531527 + (5 + (0 + 0)) = -1640531522; a second Combine
            // feeds this result in as hash.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// A null string hashes to 0, so records with null names still hash without throwing.
        /// </summary>
        internal static int OfString(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }
    }

    /// <summary>
    /// The CompilationMapping attributes mark this as an F# record type and give each property's
    /// field position. FSharp.Core reflection and printing rely on those positions.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ProductDecl : IEquatable<ProductDecl>, IStructuralEquatable, IComparable<ProductDecl>, IComparable, IStructuralComparable
    {
        public ProductDecl(string name, FSharpList<ProductField> fields)
        {
            Name = name;
            Fields = fields;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name { get; }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<ProductField> Fields { get; }

        public override string ToString()
        {
            // Uses F# "%+A" structured formatting, so the text shows the record's fields and
            // nested list contents rather than the type name.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProductDecl, string>>(
                new PrintfFormat<FSharpFunc<ProductDecl, string>, Unit, string, string, ProductDecl>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Name first, then by the field list. A non-null instance always sorts after
        /// null.
        /// </summary>
        private int CompareWith(ProductDecl other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            // Ordinal comparison is culture-independent, so "B" sorts before "a" because it
            // compares by UTF-16 code unit.
            int result = string.CompareOrdinal(Name, other.Name);
            if (result != 0)
            {
                return result;
            }
            // The list compares its elements in order using comp, and a shorter list that is a
            // prefix of a longer one sorts first.
            return ((IStructuralComparable)Fields).CompareTo(other.Fields, comp);
        }

        public int CompareTo(ProductDecl obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// Any object that is not a ProductDecl throws InvalidCastException. A null argument casts
        /// to null and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ProductDecl)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((ProductDecl)obj, comp);
        }

        /// <summary>
        /// Fields is hashed first and Name last, which is the reverse of declaration order. Equal
        /// records still give equal hashes because the same fields are used as in Equals.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = DeclHash.Combine(hash, ((IStructuralEquatable)Fields).GetHashCode(comp));
            hash = DeclHash.Combine(hash, DeclHash.OfString(Name));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Name is checked first, ordinally and case-sensitively, so the list comparison runs only
        /// when names match.
        /// </summary>
        public bool Equals(ProductDecl obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(Name, obj.Name)
                && ((IStructuralEquatable)Fields).Equals(obj.Fields, comp);
        }

        /// <summary>
        /// Returns false for null or for any other type instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ProductDecl other = obj as ProductDecl;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// Equivalence-relation equality treats NaN as equal to itself anywhere inside the field
        /// values, which keeps this overload consistent with GetHashCode for dictionary use.
        /// </summary>
        public bool Equals(ProductDecl obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(Name, obj.Name)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Fields, obj.Fields);
        }

        public override bool Equals(object obj)
        {
            ProductDecl other = obj as ProductDecl;
            return other != null && Equals(other);
        }
    }

    /// <summary>
    /// Same record layout and semantics as ProductDecl, with two optional strings in place of the
    /// field list.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class VariableDecl : IEquatable<VariableDecl>, IStructuralEquatable, IComparable<VariableDecl>, IComparable, IStructuralComparable
    {
        public VariableDecl(string name, string typeName, FSharpOption<string> addressOpt, FSharpOption<string> initialValueOpt)
        {
            Name = name;
            TypeName = typeName;
            AddressOpt = addressOpt;
            InitialValueOpt = initialValueOpt;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name { get; }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string TypeName { get; }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<string> AddressOpt { get; }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<string> InitialValueOpt { get; }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VariableDecl, string>>(
                new PrintfFormat<FSharpFunc<VariableDecl, string>, Unit, string, string, VariableDecl>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Order of tie-breaks: Name, TypeName, AddressOpt, InitialValueOpt. Each later field is
        /// consulted only when all earlier ones are equal.
        /// </summary>
        private int CompareWith(VariableDecl other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(Name, other.Name);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(TypeName, other.TypeName);
            if (result != 0)
            {
                return result;
            }
            // An absent option is represented by null and sorts before any present value. Two
            // present values compare by their strings.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, AddressOpt, other.AddressOpt);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, InitialValueOpt, other.InitialValueOpt);
        }

        public int CompareTo(VariableDecl obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // Casting a foreign type throws. Null gives 1, as in CompareWith.
            return CompareTo((VariableDecl)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((VariableDecl)obj, comp);
        }

        /// <summary>
        /// Folds in InitialValueOpt, AddressOpt, TypeName, then Name. Reordering these lines
        /// changes every hash value but keeps equality consistent.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // The generic hash handles an absent option without throwing.
            hash = DeclHash.Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, InitialValueOpt));
            hash = DeclHash.Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, AddressOpt));
            hash = DeclHash.Combine(hash, DeclHash.OfString(TypeName));
            hash = DeclHash.Combine(hash, DeclHash.OfString(Name));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Short-circuits on the first differing field, so the option comparisons run only when
        /// both strings match.
        /// </summary>
        public bool Equals(VariableDecl obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(Name, obj.Name)
                && string.Equals(TypeName, obj.TypeName)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, AddressOpt, obj.AddressOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, InitialValueOpt, obj.InitialValueOpt);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            VariableDecl other = obj as VariableDecl;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// Same field checks as the comparer overload, but the options use equivalence-relation
        /// equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(VariableDecl obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(Name, obj.Name)
                && string.Equals(TypeName, obj.TypeName)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(AddressOpt, obj.AddressOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(InitialValueOpt, obj.InitialValueOpt);
        }

        public override bool Equals(object obj)
        {
            VariableDecl other = obj as VariableDecl;
            return other != null && Equals(other);
        }
    }

    /// <summary>
    /// Same shape as VariableDecl, with SourceExprOpt in place of InitialValueOpt. Ordering,
    /// hashing and equality follow the same field order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ObserveDecl : IEquatable<ObserveDecl>, IStructuralEquatable, IComparable<ObserveDecl>, IComparable, IStructuralComparable
    {
        public ObserveDecl(string name, string typeName, FSharpOption<string> addressOpt, FSharpOption<string> sourceExprOpt)
        {
            Name = name;
            TypeName = typeName;
            AddressOpt = addressOpt;
            SourceExprOpt = sourceExprOpt;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name { get; }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string TypeName { get; }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<string> AddressOpt { get; }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<string> SourceExprOpt { get; }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ObserveDecl, string>>(
                new PrintfFormat<FSharpFunc<ObserveDecl, string>, Unit, string, string, ObserveDecl>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Tie-breaks run Name, TypeName, AddressOpt, then SourceExprOpt. A null other sorts first.
        /// </summary>
        private int CompareWith(ObserveDecl other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(Name, other.Name);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(TypeName, other.TypeName);
            if (result != 0)
            {
                return result;
            }
            // An absent AddressOpt sorts before a present one. Two present addresses compare as
            // strings through comp.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, AddressOpt, other.AddressOpt);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, SourceExprOpt, other.SourceExprOpt);
        }

        public int CompareTo(ObserveDecl obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((ObserveDecl)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((ObserveDecl)obj, comp);
        }

        /// <summary>
        /// SourceExprOpt is hashed first and Name last, mirroring VariableDecl so both types mix
        /// their fields the same way.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = DeclHash.Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, SourceExprOpt));
            hash = DeclHash.Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, AddressOpt));
            hash = DeclHash.Combine(hash, DeclHash.OfString(TypeName));
            hash = DeclHash.Combine(hash, DeclHash.OfString(Name));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two observations with the same name but different type names are unequal, because string
        /// equality here is ordinal and case-sensitive.
        /// </summary>
        public bool Equals(ObserveDecl obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(Name, obj.Name)
                && string.Equals(TypeName, obj.TypeName)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, AddressOpt, obj.AddressOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, SourceExprOpt, obj.SourceExprOpt);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            ObserveDecl other = obj as ObserveDecl;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// Used by IEquatable-based collections. It agrees with GetHashCode because both use the
        /// same four fields.
        /// </summary>
        public bool Equals(ObserveDecl obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(Name, obj.Name)
                && string.Equals(TypeName, obj.TypeName)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(AddressOpt, obj.AddressOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(SourceExprOpt, obj.SourceExprOpt);
        }

        public override bool Equals(object obj)
        {
            ObserveDecl other = obj as ObserveDecl;
            return other != null && Equals(other);
        }
    }
}
