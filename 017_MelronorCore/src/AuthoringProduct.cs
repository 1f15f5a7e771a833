/*
 * Holds a name paired with an array of fields and gives it structural equality, hashing and
 * ordering. Ordering compares names ordinally first and falls back to comparing the field arrays.
 * Equality needs equal names and equal arrays. Hashing mixes the array hash with the name hash.
 * Overloads that take a comparer pass it down to the array elements, while the plain overloads use
 * F#'s generic comparer or equivalence-relation equality.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class AuthoringProduct : IEquatable<AuthoringProduct>, IStructuralEquatable, IComparable<AuthoringProduct>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string nameValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal AuthoringProductField[] fieldsValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string name {
        [DebuggerNonUserCode]
        get {
            return nameValue;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public AuthoringProductField[] fields {
        [DebuggerNonUserCode]
        get {
            return fieldsValue;
        }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringProduct))]
    public AuthoringProduct(string name, AuthoringProductField[] fields) {
        nameValue = name;
        fieldsValue = fields;
    }

    public override string ToString() {
        // The %+A format prints the record structurally, with each field labelled by its name.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AuthoringProduct, string>, Unit, string, string, AuthoringProduct>("%+A")).Invoke(this);
    }

    public int CompareTo(AuthoringProduct obj) {
        if (this != null) {
            if (obj != null) {
                int result;
                IComparer comparer = LanguagePrimitives.GenericComparer;
                // This is an ordinal comparison, so case matters by code point: "Apple" sorts
                // before "apple" because 'A' (65) is less than 'a' (97).
                result = string.CompareOrdinal(nameValue, obj.nameValue);
                if (result < 0) {
                    return result;
                }
                if (result > 0) {
                    return result;
                }
                // Only when the names tie does the fields array decide the order, compared
                // structurally element by element.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, fieldsValue, obj.fieldsValue);
            }
            // A non-null record sorts after null.
            return 1;
        }
        if (obj != null) {
            return -1;
        }
        return 0;
    }

    public int CompareTo(object obj) {
        // The cast throws for objects of any other type, and a null argument becomes a null
        // record, which makes the result 1.
        return CompareTo((AuthoringProduct)obj);
    }

    public int CompareTo(object obj, IComparer comp) {
        AuthoringProduct other = (AuthoringProduct)obj;
        if (this != null) {
            if ((AuthoringProduct)obj != null) {
                int result;
                result = string.CompareOrdinal(nameValue, other.nameValue);
                if (result < 0) {
                    return result;
                }
                if (result > 0) {
                    return result;
                }
                // The supplied comparer applies only to the fields; the name still compares
                // ordinally.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, fieldsValue, other.fieldsValue);
            }
            return 1;
        }
        if ((AuthoringProduct)obj != null) {
            return -1;
        }
        return 0;
    }

    public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
            int num = 0;
            // The fields are hashed first. Because num starts at 0, the shifts add nothing here,
            // so num becomes the constant plus the fields hash. Each later step adds the constant,
            // the new hash and the shifted previous value.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, fieldsValue) + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            string text = nameValue;
            int num3;
            // A null name contributes 0 instead of throwing.
            if (text == null) {
                num3 = 0;
            }
            else {
                num3 = ((object)text).GetHashCode();
            }
            num = num2 + (num3 + ((num << 6) + (num >> 2)));
            return num;
        }
        return 0;
    }

    public sealed override int GetHashCode() {
        // Using the generic equality comparer keeps this hash consistent with Equals over the
        // arrays' contents.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(AuthoringProduct obj, IEqualityComparer comp) {
        if (this != null) {
            if (obj != null) {
                // Names must match exactly and case-sensitively before the arrays are compared at
                // all.
                if (string.Equals(nameValue, obj.nameValue)) {
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, fieldsValue, obj.fieldsValue);
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp) {
        // Null or any other type yields false rather than throwing.
        AuthoringProduct other = obj as AuthoringProduct;
        if (other != null) {
            return Equals(other, comp);
        }
        return false;
    }

    public bool Equals(AuthoringProduct obj) {
        if (this != null) {
            if (obj != null) {
                if (string.Equals(nameValue, obj.nameValue)) {
                    // Equivalence-relation equality treats NaN elements as equal to themselves, so
                    // equal records also hash alike.
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(fieldsValue, obj.fieldsValue);
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    public sealed override bool Equals(object obj) {
        AuthoringProduct other = obj as AuthoringProduct;
        if (other != null) {
            // Non-records and null give false, matching the comparer overload.
            return Equals(other);
        }
        return false;
    }
}
