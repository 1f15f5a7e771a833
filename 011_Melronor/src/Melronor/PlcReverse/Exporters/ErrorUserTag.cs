/*
 * Holds one error tag as an immutable record with five parts: name, address, comment, category and
 * source. The constructor sets all five, and getter-only properties read them back. Equality,
 * ordering and hashing are structural over those five fields. Both comparers walk the fields in
 * declaration order and stop at the first difference, while the hash mixes them in reverse order.
 * Typed overloads sit beside IComparer and IEqualityComparer overloads so the record works with
 * sorted collections, dictionaries and FSharp.Core's generic comparison. ToString renders the
 * record through F# "%+A" formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Exporters;

/// <summary>
/// Being sealed, no subclass can add fields that the structural Equals, CompareTo and GetHashCode
/// here would ignore.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ErrorUserTag : IEquatable<ErrorUserTag>, IStructuralEquatable, IComparable<ErrorUserTag>, IComparable, IStructuralComparable
{
    /// <summary>
    /// The backing fields are set in the constructor and exposed only through getters here, so a
    /// tag's hash stays stable while it sits in a set or dictionary.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string tagName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string tagAddress;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string tagComment;

    /// <summary>
    /// Category and source are compared and hashed through their own structural members, which
    /// receive the comparer handed to this record's comparer overloads.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ErrorCategory tagCategory;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ErrorSource tagSource;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Name
    {
        [DebuggerNonUserCode]
        get
        {
            return tagName;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Address
    {
        [DebuggerNonUserCode]
        get
        {
            return tagAddress;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Comment
    {
        [DebuggerNonUserCode]
        get
        {
            return tagComment;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public ErrorCategory Category
    {
        [DebuggerNonUserCode]
        get
        {
            return tagCategory;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public ErrorSource Source
    {
        [DebuggerNonUserCode]
        get
        {
            return tagSource;
        }
    }

    /// <summary>
    /// Stores the arguments as given with no checks. Null strings are allowed: comparison sorts
    /// null first, equality treats two nulls as equal, and hashing gives null 0.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ErrorUserTag))]
    public ErrorUserTag(string name, string address, string comment, ErrorCategory category, ErrorSource source)
    {
        tagName = name;
        tagAddress = address;
        tagComment = comment;
        tagCategory = category;
        tagSource = source;
    }

    /// <summary>
    /// "%+A" prints the record with each field's name and value.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ErrorUserTag, string>>(new PrintfFormat<FSharpFunc<ErrorUserTag, string>, Unit, string, string, ErrorUserTag>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by Name, then Address, then Comment, then Category, then Source, and returns the
    /// first nonzero result. A null argument sorts before any instance. For names "A1" and "A2" the
    /// name alone decides, and the remaining fields are never read.
    /// </summary>
    public int CompareTo(ErrorUserTag obj)
    {
        if (this == null)
        {
            if (obj == null)
            {
                return 0;
            }

            return -1;
        }

        if (obj == null)
        {
            return 1;
        }

        // string.CompareOrdinal compares UTF-16 code units without case or culture folding, so "a"
        // sorts after "B". The result can be any negative or positive int, not just -1 or 1.
        int num = string.CompareOrdinal(tagName, obj.tagName);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        num = string.CompareOrdinal(tagAddress, obj.tagAddress);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        num = string.CompareOrdinal(tagComment, obj.tagComment);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        ErrorCategory errorCategory = tagCategory;
        ErrorCategory errorCategory2 = obj.tagCategory;
        // The typed overload fixes FSharp.Core's generic comparer here. The IComparer overload
        // passes its caller's comparer instead.
        num = errorCategory.CompareTo(errorCategory2, LanguagePrimitives.GenericComparer);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        ErrorSource errorSource = tagSource;
        ErrorSource errorSource2 = obj.tagSource;
        return errorSource.CompareTo(errorSource2, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// The cast throws InvalidCastException for any other type. A null argument casts to null and
    /// yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((ErrorUserTag)obj);
    }

    /// <summary>
    /// Uses the same field order as the typed overload, but comp is used only for Category and
    /// Source. The three strings are still compared ordinally whatever comp is.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        ErrorUserTag errorUserTag = (ErrorUserTag)obj;
        if (this == null)
        {
            if (errorUserTag == null)
            {
                return 0;
            }

            return -1;
        }

        if (errorUserTag == null)
        {
            return 1;
        }

        int num = string.CompareOrdinal(tagName, errorUserTag.tagName);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        int num2 = string.CompareOrdinal(tagAddress, errorUserTag.tagAddress);
        if (num2 < 0)
        {
            return num2;
        }

        if (num2 > 0)
        {
            return num2;
        }

        int num3 = string.CompareOrdinal(tagComment, errorUserTag.tagComment);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        ErrorCategory errorCategory = tagCategory;
        ErrorCategory errorCategory2 = errorUserTag.tagCategory;
        int num4 = errorCategory.CompareTo(errorCategory2, comp);
        if (num4 < 0)
        {
            return num4;
        }

        if (num4 > 0)
        {
            return num4;
        }

        ErrorSource errorSource = tagSource;
        ErrorSource errorSource2 = errorUserTag.tagSource;
        return errorSource.CompareTo(errorSource2, comp);
    }

    /// <summary>
    /// Combines the five field hashes, starting from Source and ending with Name. Each step adds
    /// the fixed constant, the field hash, and the previous value shifted left 6 and right 2. In
    /// the default unchecked context, overflow wraps rather than throwing.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }

        int num = 0;
        // Because num starts at 0, both shifts add nothing, so after this line num is just the
        // constant plus Source's hash.
        num = -1640531527 + (tagSource.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (tagCategory.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string obj = tagComment;
        int hashCode = 0;
        // A null string contributes 0 instead of calling GetHashCode on null. String hashes come
        // from string.GetHashCode, which on .NET varies between processes, so these hashes must
        // not be persisted.
        if (obj != null)
        {
            hashCode = obj.GetHashCode();
        }

        num = num2 + (hashCode + ((num << 6) + (num >> 2)));
        int num3 = -1640531527;
        obj = tagAddress;
        int hashCode2 = 0;
        if (obj != null)
        {
            hashCode2 = obj.GetHashCode();
        }

        num = num3 + (hashCode2 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        obj = tagName;
        int hashCode3 = 0;
        if (obj != null)
        {
            hashCode3 = obj.GetHashCode();
        }

        return num4 + (hashCode3 + ((num << 6) + (num >> 2)));
    }

    /// <summary>
    /// Uses FSharp.Core's generic equality comparer, so it gives the same value as the
    /// IEqualityComparer overload called with that comparer.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Strings use string.Equals, an ordinal, case-sensitive test where two nulls are equal, and
    /// comp reaches only Category and Source. It returns false at the first mismatch, checking
    /// Name, Address, Comment, Category and Source in that order.
    /// </summary>
    public bool Equals(ErrorUserTag obj, IEqualityComparer comp)
    {
        if (this == null)
        {
            return obj == null;
        }

        if (obj == null)
        {
            return false;
        }

        if (string.Equals(tagName, obj.tagName))
        {
            if (string.Equals(tagAddress, obj.tagAddress))
            {
                if (string.Equals(tagComment, obj.tagComment))
                {
                    ErrorCategory errorCategory = tagCategory;
                    ErrorCategory errorCategory2 = obj.tagCategory;
                    if (errorCategory.Equals(errorCategory2, comp))
                    {
                        ErrorSource errorSource = tagSource;
                        ErrorSource errorSource2 = obj.tagSource;
                        return errorSource.Equals(errorSource2, comp);
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Any argument that is not an ErrorUserTag, including null, gives false without throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        ErrorUserTag errorUserTag = this;
        if (obj is ErrorUserTag obj2)
        {
            return errorUserTag.Equals(obj2, comp);
        }

        return false;
    }

    /// <summary>
    /// Runs the same test as the comparer overload, except that Category and Source use their
    /// parameterless Equals.
    /// </summary>
    public bool Equals(ErrorUserTag obj)
    {
        if (this == null)
        {
            return obj == null;
        }

        if (obj == null)
        {
            return false;
        }

        if (string.Equals(tagName, obj.tagName))
        {
            if (string.Equals(tagAddress, obj.tagAddress))
            {
                if (string.Equals(tagComment, obj.tagComment))
                {
                    if (tagCategory.Equals(obj.tagCategory))
                    {
                        return tagSource.Equals(obj.tagSource);
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// A null or foreign-typed argument returns false; otherwise it defers to the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        if (obj is ErrorUserTag obj2)
        {
            return Equals(obj2);
        }

        return false;
    }
}
