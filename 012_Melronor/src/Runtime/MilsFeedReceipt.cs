/*
 * A record of one feed receipt: a scan index, an API name, an origin, a status, a reason and a
 * round number, all set once by the constructor and read through get-only properties. Equality
 * compares all six values field by field, with ordinal string equality and integer equality.
 * Ordering looks at the scan index first and hands ties to helpers in FeedComparers, and hashing
 * is delegated entirely to FeedComparers.HashFeedReceipt. A null receipt sorts before any non-null
 * one and equals only another null.
 */
namespace Melronor.Runtime;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using PlantFeatures;

/// <summary>
/// The CompilationMapping attributes mark this as an F# record, so F# code sees six fields in the
/// order given by the field indices on the properties. The equality and comparison interfaces let
/// instances serve as keys in sets, maps and sorted collections.
/// </summary>
[System.Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class MilsFeedReceipt : IEquatable<MilsFeedReceipt>, IStructuralEquatable, IComparable<MilsFeedReceipt>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Backing fields are internal and not readonly, so code in this assembly can overwrite them
    /// after construction. Doing that to a receipt already held in a hashed or sorted collection
    /// leaves it filed under its old equality, hash and position.
    /// </summary>
    internal int ScanIndex;

    internal string ApiNameValue;

    internal string OriginValue;

    internal string StatusValue;

    internal string ReasonValue;

    internal int RoundNumber;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int Scan
    {
        [DebuggerNonUserCode]
        get
        {
            return ScanIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string ApiName
    {
        [DebuggerNonUserCode]
        get
        {
            return ApiNameValue;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Origin
    {
        [DebuggerNonUserCode]
        get
        {
            return OriginValue;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Status
    {
        [DebuggerNonUserCode]
        get
        {
            return StatusValue;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Reason
    {
        [DebuggerNonUserCode]
        get
        {
            return ReasonValue;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public int Round
    {
        [DebuggerNonUserCode]
        get
        {
            return RoundNumber;
        }
    }

    /// <summary>
    /// DynamicDependency keeps every field and property of this type from being trimmed, which
    /// matters because F# %A formatting in ToString reads them by reflection. No argument is
    /// checked, so null strings are stored as given, and Equals then treats two nulls in the same
    /// field as equal.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFeedReceipt))]
    public MilsFeedReceipt(int scan, string apiName, string origin, string status, string reason, int round)
    {
        ScanIndex = scan;
        ApiNameValue = apiName;
        OriginValue = origin;
        StatusValue = status;
        ReasonValue = reason;
        RoundNumber = round;
    }

    public override string ToString()
    {
        // %+A is F#'s structured printing, which writes each record field by name. Every call
        // builds a new format object.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MilsFeedReceipt, string>, Unit, string, string, MilsFeedReceipt>("%+A")).Invoke((MilsFeedReceipt)this);
    }

    /// <summary>
    /// Null sorts first and two nulls compare equal; otherwise the scan index decides. For example,
    /// a receipt with scan 2 sorts before one with scan 5 whatever its other fields hold. Only
    /// equal scans reach FeedComparers.CompareFeedReceipts, and its result is returned as is.
    /// </summary>
    public int CompareTo(MilsFeedReceipt obj)
    {
        if ((object)this != null)
        {
            if (obj != null)
            {
                int num = 0;
                num = Operators.Compare(ScanIndex, obj.ScanIndex);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        return FeedComparers.CompareFeedReceipts(this, obj, null);
                    }
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    public int CompareTo(object obj)
    {
        // The direct cast throws InvalidCastException for a non-receipt argument. A null argument
        // casts to null and so returns 1, placing this receipt after null.
        return CompareTo((MilsFeedReceipt)obj);
    }

    /// <summary>
    /// Null handling and the scan-index step are the same as in the typed overload. Equal scans go
    /// to FeedComparers.CompareFeedReceiptDetails, which is a different helper from the one the
    /// typed CompareTo uses.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        MilsFeedReceipt milsFeedReceipt = (MilsFeedReceipt)obj;
        if ((object)this != null)
        {
            if ((MilsFeedReceipt)obj != null)
            {
                int num = 0;
                num = Operators.Compare(ScanIndex, milsFeedReceipt.ScanIndex);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        return FeedComparers.CompareFeedReceiptDetails(this, milsFeedReceipt, null);
                    }
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if ((MilsFeedReceipt)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// A null receiver hashes to 0; otherwise the whole hash comes from
    /// FeedComparers.HashFeedReceipt.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            return FeedComparers.HashFeedReceipt(this, null);
        }
        else
        {
            return 0;
        }
    }

    public sealed override int GetHashCode()
    {
        // Routes the parameterless hash through F#'s generic equality comparer, so both
        // GetHashCode overloads run the same code.
        IEqualityComparer @object = LanguagePrimitives.GenericEqualityComparer;
        return GetHashCode((IEqualityComparer)@object);
    }

    /// <summary>
    /// Checks the six fields in declaration order and stops at the first mismatch. Example: (3,
    /// "a", "o", "ok", "r", 1) against (3, "a", "o", "ok", "r", 2) passes the five earlier checks,
    /// then differs on round, so the result is false. String checks are ordinal and case-sensitive.
    /// </summary>
    public bool Equals(MilsFeedReceipt obj, IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            if (obj != null)
            {
                if (ScanIndex == obj.ScanIndex)
                {
                    if (string.Equals(ApiNameValue, obj.ApiNameValue))
                    {
                        if (string.Equals(OriginValue, obj.OriginValue))
                        {
                            if (string.Equals(StatusValue, obj.StatusValue))
                            {
                                if (string.Equals(ReasonValue, obj.ReasonValue))
                                {
                                    return RoundNumber == obj.RoundNumber;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// The as-cast yields null for a null argument or any other type, so both cases return false
    /// without throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        MilsFeedReceipt milsFeedReceipt = this;
        MilsFeedReceipt milsFeedReceipt2 = obj as MilsFeedReceipt;
        if (milsFeedReceipt2 != null)
        {
            return milsFeedReceipt.Equals(milsFeedReceipt2, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs the same six-field chain as the comparer overload. When a field is added, both bodies
    /// have to be extended together.
    /// </summary>
    public bool Equals(MilsFeedReceipt obj)
    {
        if ((object)this != null)
        {
            if (obj != null)
            {
                if (ScanIndex == obj.ScanIndex)
                {
                    if (string.Equals(ApiNameValue, obj.ApiNameValue))
                    {
                        if (string.Equals(OriginValue, obj.OriginValue))
                        {
                            if (string.Equals(StatusValue, obj.StatusValue))
                            {
                                if (string.Equals(ReasonValue, obj.ReasonValue))
                                {
                                    return RoundNumber == obj.RoundNumber;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Unlike CompareTo(object), this tests the type with as, so a wrong-typed argument gives false
    /// instead of an exception.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        MilsFeedReceipt milsFeedReceipt = obj as MilsFeedReceipt;
        if (milsFeedReceipt != null)
        {
            return Equals((MilsFeedReceipt)milsFeedReceipt);
        }
        else
        {
            return false;
        }
    }
}
