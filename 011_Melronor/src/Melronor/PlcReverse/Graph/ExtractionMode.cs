/*
 * Defines a closed set of three extraction levels. Each level is one shared instance whose integer
 * tag (0, 1 or 2) is its only state. Outside the assembly a level can only be obtained through the
 * static Minimal, Standard and Full properties, because the constructor is internal. Callers test
 * a level with the Is properties or Tag. Equality, hashing and ordering all reduce to that tag, so
 * levels sort Minimal < Standard < Full and can key dictionaries or sorted sets. ToString and the
 * debugger display render the case through F# structured printf formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Graph;

/// <summary>
/// <para>How much detail extractProject is allowed to populate.</para>
/// 
/// <para>Minimal — functions and state-variable bits only (call-targets, tags); no per-bit semantics</para>
/// <para>Standard — plus typed parameter mappings and EdgeKind classification</para>
/// <para>Full — plus embedded ladder structures (LadderCondition/Action trees) — reserved for the
/// Group-A ladder editor; building that costs real memory and time on big projects, so it is gated off
/// for the map/impact/search workflows that don't need it.</para>
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class ExtractionMode : IEquatable<ExtractionMode>, IStructuralEquatable, IComparable<ExtractionMode>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Every comparison, hash and Is check reads this field, so the three singleton instances below
    /// must keep the distinct values 0, 1 and 2.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Created once at type initialization; the Minimal getter returns this same object on each
    /// call, so two Minimal values from the property are also reference-equal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ExtractionMode _unique_Minimal = new ExtractionMode(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ExtractionMode _unique_Standard = new ExtractionMode(1);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ExtractionMode _unique_Full = new ExtractionMode(2);

    /// <summary>
    /// Internal, so code outside the assembly cannot create extra instances; an instance built
    /// inside with an unused tag such as 5 would still compare by tag but match none of the Is
    /// properties.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExtractionMode))]
    [DebuggerNonUserCode]
    internal ExtractionMode(int _tag)
    {
        this._tag = _tag;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static ExtractionMode Minimal
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        get
        {
            return _unique_Minimal;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsMinimal
    {
        [DebuggerNonUserCode]
        get
        {
            // Compares the tag rather than the reference, so any instance carrying tag 0 counts as
            // Minimal.
            return Tag == 0;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static ExtractionMode Standard
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get
        {
            return _unique_Standard;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsStandard
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 1;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static ExtractionMode Full
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        get
        {
            return _unique_Full;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsFull
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 2;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag
    {
        [DebuggerNonUserCode]
        get
        {
            return _tag;
        }
    }

    [DebuggerNonUserCode]
    [SpecialName]
    internal object __DebugDisplay()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ExtractionMode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ExtractionMode, string>, Unit, string, string, ExtractionMode>("%+A")).Invoke(this);
    }

    public int CompareTo(ExtractionMode obj)
    {
        // A null argument sorts before every instance, so any non-null receiver returns 1.
        if (obj == null)
        {
            return 1;
        }
        // Tag subtraction gives the order, e.g. Full.CompareTo(Minimal) is 2 - 0 = 2 and
        // Minimal.CompareTo(Full) is -2; the tags stay within 0..2, so the subtraction cannot
        // overflow.
        return _tag - obj._tag;
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException when obj is another type, while a null obj passes
        // the cast and yields 1.
        return CompareTo((ExtractionMode)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // The supplied comparer is ignored because the tag alone decides the order.
        return CompareTo((ExtractionMode)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            // The hash is the tag itself, so Minimal, Standard and Full hash to 0, 1 and 2 and
            // never collide with each other; comp is not used.
            return _tag;
        }
        return 0;
    }

    public sealed override int GetHashCode()
    {
        // Routes through the comparer overload so both hash paths give the same value.
        return GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ExtractionMode obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int tag = _tag;
                int tag2 = obj._tag;
                // Two levels are equal exactly when their tags match; the comparer is never
                // consulted.
                return tag == tag2;
            }
            return false;
        }
        return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        ExtractionMode extractionMode = this;
        // A null obj or one of another type fails the as cast and yields false instead of
        // throwing.
        ExtractionMode extractionMode2 = obj as ExtractionMode;
        if (extractionMode2 != null)
        {
            return extractionMode.Equals(extractionMode2, comp);
        }
        return false;
    }

    public bool Equals(ExtractionMode obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int tag = _tag;
                int tag2 = obj._tag;
                return tag == tag2;
            }
            return false;
        }
        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        ExtractionMode extractionMode = obj as ExtractionMode;
        if (extractionMode != null)
        {
            return Equals(extractionMode);
        }
        return false;
    }
}
