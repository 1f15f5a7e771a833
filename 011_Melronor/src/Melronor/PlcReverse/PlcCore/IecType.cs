/*
 * Models a closed set of twelve IEC elementary data types, each exposed as a static instance
 * carrying an integer tag from 0 to 11. Equality, hashing, ordering and the display name are all
 * derived from that tag alone, so two instances with the same tag behave as the same case.
 */
namespace Melronor.PlcReverse.PlcCore;

using System;
using System.Collections;

[Serializable]
public sealed class IecType : IEquatable<IecType>, IStructuralEquatable, IComparable<IecType>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Indexed by tag, so the order here must match the tags given to the static instances; a tag
    /// outside 0..11 makes ToString throw IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] CaseNames =
    {
        "BOOL",
        "SINT",
        "INT",
        "DINT",
        "LINT",
        "USINT",
        "UINT",
        "UDINT",
        "ULINT",
        "REAL",
        "LREAL",
        "STRING",
    };

    private readonly int tag;

    /// <summary>
    /// Internal, so code elsewhere in the assembly can create instances; these compare equal to a
    /// static instance with the same tag.
    /// </summary>
    internal IecType(int tag)
    {
        this.tag = tag;
    }

    public static IecType BOOL { get; } = new IecType(0);
    public static IecType SINT { get; } = new IecType(1);
    public static IecType INT { get; } = new IecType(2);
    public static IecType DINT { get; } = new IecType(3);
    public static IecType LINT { get; } = new IecType(4);
    public static IecType USINT { get; } = new IecType(5);
    public static IecType UINT { get; } = new IecType(6);
    public static IecType UDINT { get; } = new IecType(7);
    public static IecType ULINT { get; } = new IecType(8);
    public static IecType REAL { get; } = new IecType(9);
    public static IecType LREAL { get; } = new IecType(10);
    public static IecType STRING { get; } = new IecType(11);

    public bool IsBOOL => Tag == 0;
    public bool IsSINT => Tag == 1;
    public bool IsINT => Tag == 2;
    public bool IsDINT => Tag == 3;
    public bool IsLINT => Tag == 4;
    public bool IsUSINT => Tag == 5;
    public bool IsUINT => Tag == 6;
    public bool IsUDINT => Tag == 7;
    public bool IsULINT => Tag == 8;
    public bool IsREAL => Tag == 9;
    public bool IsLREAL => Tag == 10;
    public bool IsSTRING => Tag == 11;

    public int Tag => tag;

    public override string ToString()
    {
        return CaseNames[tag];
    }

    /// <summary>
    /// A null argument sorts before any instance; otherwise the result is the tag difference, e.g.
    /// INT (2) against REAL (9) gives -7.
    /// </summary>
    public int CompareTo(IecType obj)
    {
        if (obj is null)
        {
            return 1;
        }

        return tag - obj.tag;
    }

    /// <summary>
    /// A non-IecType argument throws InvalidCastException, while null casts through and returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((IecType)obj);
    }

    /// <summary>
    /// The supplied comparer is ignored; ordering is always by tag.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((IecType)obj);
    }

    /// <summary>
    /// Returns the tag, matching the tag-only equality so equal instances hash alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        return tag;
    }

    public override int GetHashCode()
    {
        return tag;
    }

    public bool Equals(IecType obj, IEqualityComparer comp)
    {
        return Equals(obj);
    }

    /// <summary>
    /// Null or any non-IecType object yields false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is IecType other && Equals(other, comp);
    }

    public bool Equals(IecType obj)
    {
        return obj is not null && tag == obj.tag;
    }

    public override bool Equals(object obj)
    {
        return obj is IecType other && Equals(other);
    }
}
