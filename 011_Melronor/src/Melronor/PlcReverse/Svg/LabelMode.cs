/*
 * Models a closed set of three label kinds as shared singleton objects, each carrying an integer
 * tag of 0, 1 or 2. The static properties hand out the shared instances, and the Is properties and
 * Tag read the tag. Every comparison, equality and hash member works from that tag alone, so
 * ordering follows NameLabel, AddressLabel, CommentLabel.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse;

namespace Melronor.PlcReverse.Svg;

[Serializable]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class LabelMode : IEquatable<LabelMode>, IStructuralEquatable, IComparable<LabelMode>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly LabelMode _unique_NameLabel = new LabelMode(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly LabelMode _unique_AddressLabel = new LabelMode(1);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly LabelMode _unique_CommentLabel = new LabelMode(2);

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (LabelMode))]
    [DebuggerNonUserCode]
    internal LabelMode(int _tag)
    {
        this._tag = _tag;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static LabelMode NameLabel
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        get
        {
            return LabelMode._unique_NameLabel;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsNameLabel
    {
        [DebuggerNonUserCode]
        get
        {
            return this._tag == 0;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static LabelMode AddressLabel
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get
        {
            return LabelMode._unique_AddressLabel;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAddressLabel
    {
        [DebuggerNonUserCode]
        get
        {
            return this._tag == 1;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static LabelMode CommentLabel
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        get
        {
            return LabelMode._unique_CommentLabel;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsCommentLabel
    {
        [DebuggerNonUserCode]
        get
        {
            return this._tag == 2;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
        [DebuggerNonUserCode]
        get
        {
            return this._tag;
        }
    }

    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<LabelMode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<LabelMode, string>, Unit, string, string, LabelMode>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by tag difference: NameLabel against CommentLabel gives 0 - 2 = -2, and equal cases
    /// give 0. A null argument gives 1, so null sorts first.
    /// </summary>
    public int CompareTo(LabelMode obj)
    {
        return ((obj != null) ? ((this._tag != obj._tag) ? this._tag - obj._tag : 0) : (((object)this != null) ? 1 : 0));
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is some other type. A null obj casts to null
    /// and takes the branch that returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        LabelMode builderUciSchemaLabel = (LabelMode)obj;
        return ((((object)builderUciSchemaLabel != null) ? ((this._tag != builderUciSchemaLabel._tag) ? this._tag - builderUciSchemaLabel._tag : 0) : (((object)this != null) ? 1 : 0)));
    }

    /// <summary>
    /// The comparer argument is not consulted, so the result matches the other CompareTo overloads.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        LabelMode builderUciSchemaLabel = (LabelMode)obj;
        return ((((object)builderUciSchemaLabel != null) ? ((this._tag != builderUciSchemaLabel._tag) ? this._tag - builderUciSchemaLabel._tag : 0) : (((object)this != null) ? 1 : 0)));
    }

    /// <summary>
    /// The hash is the tag itself, so NameLabel, AddressLabel and CommentLabel hash to 0, 1 and 2.
    /// The comparer is ignored.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int result = 0;
        LabelMode label = this;
        if (((object)label) != null)
        {
            result = label._tag;
        }

        return result;
    }

    /// <summary>
    /// Routes through the structural overload so both hash paths give the same value.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// True exactly when obj is non-null and has the same tag. The comparer is not used.
    /// </summary>
    public bool Equals(LabelMode obj, IEqualityComparer comp)
    {
        return ((obj != null) && ((this == null) || (this._tag == obj._tag))) || ((obj == null) && (this == null));
    }

    /// <summary>
    /// Uses 'as', so a null obj or an object of another type yields false instead of throwing,
    /// unlike CompareTo(object).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        LabelMode builderUciSchemaLabel = obj as LabelMode;
        return builderUciSchemaLabel != null && this.Equals(builderUciSchemaLabel, comp);
    }

    public bool Equals(LabelMode obj)
    {
        return ((obj != null) && ((this == null) || (this._tag == obj._tag))) || ((obj == null) && (this == null));
    }

    public sealed override bool Equals(object obj)
    {
        LabelMode builderUciSchemaLabel = obj as LabelMode;
        return (builderUciSchemaLabel != null) && this.Equals(builderUciSchemaLabel);
    }
}
