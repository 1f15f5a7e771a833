/*
 * Defines immutable intermediate-representation records: scalar input fields, product schemas that
 * group those fields, and scoped variables that tie a declaration to one resolved field. Each
 * record gives structural equality, hashing, ordering and text formatting over all of its fields.
 * The records nest, since a product schema holds a list of scalar fields and a scoped variable
 * holds one scalar field, so comparing or hashing an outer record walks into the inner ones
 * through the comparer-taking overloads. IrStructural supplies the shared hash mixer,
 * null-tolerant string hashing and the F# printer behind every ToString. Ordering checks fields in
 * declaration order and stops at the first difference, while hashing folds the same fields in
 * reverse order.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Stateless helpers shared by the hashing and ToString members of the record types below.
    /// </summary>
    internal static class IrStructural
    {
        internal static int Combine(int acc, int hash)
        {
            // Mixes the running value acc with the next field hash by adding acc shifted left 6,
            // acc shifted arithmetically right 2, the hash and a fixed offset, wrapping on
            // overflow in an unchecked context, which is the C# default. For example, acc 0 with
            // hash 5 gives -1640531527 + 5 = -1640531522, so even a zero start yields a nonzero
            // value and the order of folded fields changes the result.
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        internal static int HashString(string value)
        {
            // Null strings hash to 0 so null names still take part in the fold; on runtimes that
            // randomize string hashing per process, these hashes must not be stored or compared
            // across runs.
            return value == null ? 0 : value.GetHashCode();
        }

        internal static string Format<T>(T value)
        {
            // Builds the F# format "%+A" typed as a function from T to string; the + flag makes
            // the structured printer also show non-public members.
            var format = new PrintfFormat<FSharpFunc<T, string>, Unit, string, string, T>("%+A");
            // PrintFormatToString returns a curried F# function, which is invoked once with the
            // value to produce the text.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<T, string>>(format).Invoke(value);
        }
    }

    /// Represents a scalar field (from computation or event type) with optional type hints and defaults.
    [Serializable]
    public sealed class IrScalarField : IEquatable<IrScalarField>, IStructuralEquatable, IComparable<IrScalarField>, IComparable, IStructuralComparable
    {
        // User-facing (normalized) name of the field.
        private readonly string name;
        // Intended scalar kind if this field participates in typing/matching; None => ignored.
        private readonly FSharpOption<ScalarKind> kind;
        // Optional default value applied when input omitted (scalar only).
        private readonly FSharpOption<ScalarValue> defaultValue;
        // True when field is declared but intentionally excluded from match (e.g. Match<> annotation or excluded type).
        private readonly bool excludedFromMatch;
        // Underlying/original identifier casing as encountered in source (for diagnostics & codegen mapping).
        private readonly string rawName;
        // Original source type name (untyped or unsupported types retained for diagnostics / pass-through).
        private readonly string rawTypeName;
        // Accumulated diagnostics specific to this field (unsupported type parameters, shape mismatches, etc.).
        private readonly FSharpList<TypedInputError> errors;

        /// <summary>
        /// Stores the arguments as given with no checks. errors must be a list instance (empty for
        /// none), not null, because CompareTo, GetHashCode and both Equals overloads call into it
        /// directly; the string fields may be null because ordinal comparison and the hash helper
        /// accept null.
        /// </summary>
        public IrScalarField(string name, FSharpOption<ScalarKind> kind, FSharpOption<ScalarValue> defaultValue, bool excludedFromMatch, string rawName, string rawTypeName, FSharpList<TypedInputError> errors)
        {
            this.name = name;
            this.kind = kind;
            this.defaultValue = defaultValue;
            this.excludedFromMatch = excludedFromMatch;
            this.rawName = rawName;
            this.rawTypeName = rawTypeName;
            this.errors = errors;
        }

        public string Name => name;
        public FSharpOption<ScalarKind> Kind => kind;
        public FSharpOption<ScalarValue> DefaultValue => defaultValue;
        public bool ExcludedFromMatch => excludedFromMatch;
        public string RawName => rawName;
        public string RawTypeName => rawTypeName;
        public FSharpList<TypedInputError> Errors => errors;

        public override string ToString()
        {
            return IrStructural.Format(this);
        }

        /// <summary>
        /// Uses F#'s generic comparer, so the kind and default options compare as F# values, with
        /// None sorting before any Some.
        /// </summary>
        public int CompareTo(IrScalarField obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type. A null argument
            // casts to null, and the private overload then returns 1, so every field sorts after
            // null.
            return CompareTo((IrScalarField)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((IrScalarField)obj, comp);
        }

        private int CompareTo(IrScalarField other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            // The first nonzero result wins. Names use ordinal comparison, so "Zeta" sorts before
            // "alpha" because 'Z' (90) precedes 'a' (97).
            int result = string.CompareOrdinal(name, other.name);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.GenericComparisonWithComparer(comp, kind, other.kind);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.GenericComparisonWithComparer(comp, defaultValue, other.defaultValue);
            if (result != 0)
            {
                return result;
            }
            // false sorts before true, so a matched field orders ahead of an excluded one that has
            // the same name, kind and default.
            result = excludedFromMatch.CompareTo(other.excludedFromMatch);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(rawName, other.rawName);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(rawTypeName, other.rawTypeName);
            if (result != 0)
            {
                return result;
            }
            // The error list compares element by element through comp, and under F# list
            // comparison a list that is a prefix of another sorts first.
            return errors.CompareTo((object)other.errors, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Folds the same seven fields that equality checks, in reverse order starting from 0,
            // so equal fields produce equal hashes; the bool contributes 1 or 0.
            int hash = 0;
            hash = IrStructural.Combine(hash, errors.GetHashCode(comp));
            hash = IrStructural.Combine(hash, IrStructural.HashString(rawTypeName));
            hash = IrStructural.Combine(hash, IrStructural.HashString(rawName));
            hash = IrStructural.Combine(hash, excludedFromMatch ? 1 : 0);
            hash = IrStructural.Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, defaultValue));
            hash = IrStructural.Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, kind));
            hash = IrStructural.Combine(hash, IrStructural.HashString(name));
            return hash;
        }

        public override int GetHashCode()
        {
            // Uses F#'s generic equality comparer so the options and the error list hash by
            // content rather than by reference.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(IrScalarField obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Short-circuits at the first differing field, checked in the same order as CompareTo;
            // static string.Equals is ordinal and counts two nulls as equal.
            return string.Equals(name, obj.name)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, kind, obj.kind)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, defaultValue, obj.defaultValue)
                && excludedFromMatch == obj.excludedFromMatch
                && string.Equals(rawName, obj.rawName)
                && string.Equals(rawTypeName, obj.rawTypeName)
                && errors.Equals((object)obj.errors, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Any object that is not an IrScalarField, null included, yields false rather than
            // throwing.
            return obj is IrScalarField other && Equals(other, comp);
        }

        public bool Equals(IrScalarField obj)
        {
            if (obj == null)
            {
                return false;
            }
            // GenericEqualityER follows equivalence-relation rules, under which a floating NaN
            // equals itself, so a field whose default holds NaN still equals itself; the comp
            // overload instead defers to whatever comp decides.
            return string.Equals(name, obj.name)
                && LanguagePrimitives.GenericEqualityER(kind, obj.kind)
                && LanguagePrimitives.GenericEqualityER(defaultValue, obj.defaultValue)
                && excludedFromMatch == obj.excludedFromMatch
                && string.Equals(rawName, obj.rawName)
                && string.Equals(rawTypeName, obj.rawTypeName)
                && LanguagePrimitives.GenericEqualityER(errors, obj.errors);
        }

        public override bool Equals(object obj)
        {
            return obj is IrScalarField other && Equals(other);
        }
    }

    /// Describes the fields associated with a product-like input (computation start or event).
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class IrProductSchema : IEquatable<IrProductSchema>, IStructuralEquatable, IComparable<IrProductSchema>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// A schema's identity is its name plus its ordered field list, so list order matters for
        /// equality, ordering and hashing.
        /// </summary>
        private readonly string name;
        private readonly FSharpList<IrScalarField> fields;

        public IrProductSchema(string name, FSharpList<IrScalarField> fields)
        {
            this.name = name;
            this.fields = fields;
        }

        // Normalized product (computation or event) name
        public string Name => name;
        public FSharpList<IrScalarField> Fields => fields;

        public override string ToString()
        {
            return IrStructural.Format(this);
        }

        public int CompareTo(IrProductSchema obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((IrProductSchema)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((IrProductSchema)obj, comp);
        }

        private int CompareTo(IrProductSchema other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(name, other.name);
            if (result != 0)
            {
                return result;
            }
            // Fields compare as an F# list, element by element using IrScalarField's ordering, so
            // two schemas holding the same fields in a different order are unequal and compare by
            // the first position where they differ.
            return fields.CompareTo((object)other.fields, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Hashes the field list first and folds the name in last, the same reverse-order
            // scheme IrScalarField uses.
            hash = IrStructural.Combine(hash, fields.GetHashCode(comp));
            hash = IrStructural.Combine(hash, IrStructural.HashString(name));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(IrProductSchema obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // fields must be a non-null list here and in CompareTo and GetHashCode, since each
            // calls into it directly.
            return string.Equals(name, obj.name)
                && fields.Equals((object)obj.fields, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is IrProductSchema other && Equals(other, comp);
        }

        public bool Equals(IrProductSchema obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(name, obj.name)
                && LanguagePrimitives.GenericEqualityER(fields, obj.fields);
        }

        public override bool Equals(object obj)
        {
            return obj is IrProductSchema other && Equals(other);
        }
    }

    /// Naming for input access assignment in data model expression.
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class IrScopedVariable : IEquatable<IrScopedVariable>, IStructuralEquatable, IComparable<IrScopedVariable>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// All four parts make up the identity. declaration and field must not be null, because
        /// CompareTo, GetHashCode and both Equals overloads call methods on them without checks.
        /// </summary>
        private readonly string systemName;
        private readonly string qualifiedName;
        private readonly VariableDecl declaration;
        private readonly IrScalarField field;

        public IrScopedVariable(string systemName, string qualifiedName, VariableDecl declaration, IrScalarField field)
        {
            this.systemName = systemName;
            this.qualifiedName = qualifiedName;
            this.declaration = declaration;
            this.field = field;
        }

        // Code-safe variable precursor (alphanumeric + underscore, digit-leading gets prefixed)
        public string SystemName => systemName;
        // Normalized variable name derived from Declaration.Binding.RawName plus optional annotation
        public string QualifiedName => qualifiedName;
        // Originating variable compute node (VariableDecl)
        public VariableDecl Declaration => declaration;
        // Resolved schema field metadata
        public IrScalarField Field => this.field;

        public override string ToString()
        {
            return IrStructural.Format(this);
        }

        public int CompareTo(IrScopedVariable obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((IrScopedVariable)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((IrScopedVariable)obj, comp);
        }

        private int CompareTo(IrScopedVariable other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(systemName, other.systemName);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(qualifiedName, other.qualifiedName);
            if (result != 0)
            {
                return result;
            }
            // Only when both names tie does ordering fall through to the declaration and then the
            // resolved field, with comp passed down so nested options and lists compare the same
            // way.
            result = declaration.CompareTo((object)other.declaration, comp);
            if (result != 0)
            {
                return result;
            }
            return field.CompareTo((object)other.field, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // The field and declaration hashes go in first and the two names last, the reverse of
            // comparison order.
            hash = IrStructural.Combine(hash, field.GetHashCode(comp));
            hash = IrStructural.Combine(hash, declaration.GetHashCode(comp));
            hash = IrStructural.Combine(hash, IrStructural.HashString(qualifiedName));
            hash = IrStructural.Combine(hash, IrStructural.HashString(systemName));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(IrScopedVariable obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(systemName, obj.systemName)
                && string.Equals(qualifiedName, obj.qualifiedName)
                && declaration.Equals((object)obj.declaration, comp)
                && field.Equals(obj.field, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is IrScopedVariable other && Equals(other, comp);
        }

        public bool Equals(IrScopedVariable obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The typed overload relies on the declaration's and the field's own Equals, so
            // IrScalarField's equivalence-relation equality applies to the nested field, whereas
            // the comp overload above passes comp into both.
            return string.Equals(systemName, obj.systemName)
                && string.Equals(qualifiedName, obj.qualifiedName)
                && declaration.Equals(obj.declaration)
                && field.Equals(obj.field);
        }

        public override bool Equals(object obj)
        {
            return obj is IrScopedVariable other && Equals(other);
        }
    }
}
