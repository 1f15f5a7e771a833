/*
 * Holds one directed edge of the call-flow graph as a record of source bit, target bit, edge kind,
 * evidence and a confidence value. The fields are set only in the constructor and exposed through
 * read-only properties. Ordering is lexicographic over the fields in that order, with confidence
 * compared last. Equality and hashing cover all five fields, so two arrows between the same bits
 * that differ only in evidence or confidence are distinct entries in a set or dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Melronor.PlcReverse.Classifier;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Logic;

/// <summary>
/// A directed edge "source sets/triggers target" in the call-flow graph.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Arrow : IEquatable<Arrow>, IStructuralEquatable, IComparable<Arrow>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Nothing in this class writes these backing fields after construction, which keeps an arrow's
    /// hash stable while it sits in a hashed collection.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ClassifiedBit SourceBit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ClassifiedBit TargetBit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal EdgeKind KindCode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Evidence EvidenceItem;

    /// <summary>
    /// Kept as a raw double, so NaN needs the special path in CompareConfidence and behaves
    /// differently in the two Equals overloads.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double ConfidenceLevel;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public ClassifiedBit Source
    {
        [DebuggerNonUserCode]
        get
        {
            return SourceBit;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public ClassifiedBit Target
    {
        [DebuggerNonUserCode]
        get
        {
            return TargetBit;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public EdgeKind Kind
    {
        [DebuggerNonUserCode]
        get
        {
            return KindCode;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public Evidence Evidence
    {
        [DebuggerNonUserCode]
        get
        {
            return EvidenceItem;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public double Confidence
    {
        [DebuggerNonUserCode]
        get
        {
            return ConfidenceLevel;
        }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Arrow))]
    public Arrow(ClassifiedBit source, ClassifiedBit target, EdgeKind kind, Evidence evidence, double confidence)
    {
        SourceBit = source;
        TargetBit = target;
        KindCode = kind;
        EvidenceItem = evidence;
        ConfidenceLevel = confidence;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Arrow, string>, Unit, string, string, Arrow>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Adds the new value to the running hash shifted left by 6 plus the hash shifted right by 2,
    /// plus a fixed constant, wrapping on overflow; starting from 0, the first call returns just
    /// the constant plus the value.
    /// </summary>
    private static int CombineHash(int hash, int value)
    {
        return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Tries &lt;, &gt; and == in turn; all three fail only when at least one side is NaN, and only
    /// then does it fall back to F# generic comparison with the given comparer.
    /// </summary>
    private static int CompareConfidence(IComparer comp, double left, double right)
    {
        if (left < right)
        {
            return -1;
        }
        if (left > right)
        {
            return 1;
        }
        if (left == right)
        {
            return 0;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
    }

    public int CompareTo(Arrow obj)
    {
        // Delegates with F#'s generic comparer, so a null argument reaches the overload below and
        // returns 1.
        return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        // Throws InvalidCastException for a non-Arrow argument.
        return CompareTo((Arrow)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        Arrow arrow = (Arrow)obj;
        if (arrow == null)
        {
            return 1;
        }
        // The first nonzero field result wins, e.g. two arrows with equal Source but different
        // Target are ordered by Target alone, whatever their confidence.
        int result = SourceBit.CompareTo(arrow.SourceBit, comp);
        if (result != 0)
        {
            return result;
        }
        result = TargetBit.CompareTo(arrow.TargetBit, comp);
        if (result != 0)
        {
            return result;
        }
        result = KindCode.CompareTo(arrow.KindCode, comp);
        if (result != 0)
        {
            return result;
        }
        result = EvidenceItem.CompareTo(arrow.EvidenceItem, comp);
        if (result != 0)
        {
            return result;
        }
        return CompareConfidence(comp, ConfidenceLevel, arrow.ConfidenceLevel);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        // Fields are folded in reverse declaration order, confidence first and Source last, so
        // Source gets the final mix; the same five fields feed Equals, so equal arrows hash alike.
        hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ConfidenceLevel));
        hash = CombineHash(hash, EvidenceItem.GetHashCode(comp));
        hash = CombineHash(hash, KindCode.GetHashCode(comp));
        hash = CombineHash(hash, TargetBit.GetHashCode(comp));
        hash = CombineHash(hash, SourceBit.GetHashCode(comp));
        return hash;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(Arrow obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }
        // Confidence is compared with ==, so two arrows whose confidence is NaN are unequal here,
        // whereas Equals(Arrow) below uses double.Equals, which treats NaN as equal to NaN.
        return SourceBit.Equals(obj.SourceBit, comp)
            && TargetBit.Equals(obj.TargetBit, comp)
            && KindCode.Equals(obj.KindCode, comp)
            && EvidenceItem.Equals(obj.EvidenceItem, comp)
            && ConfidenceLevel == obj.ConfidenceLevel;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        Arrow arrow = this;
        // A null or non-Arrow obj yields false.
        Arrow arrow2 = obj as Arrow;
        if (arrow2 != null)
        {
            return arrow.Equals(arrow2, comp);
        }
        return false;
    }

    public bool Equals(Arrow obj)
    {
        if (obj == null)
        {
            return false;
        }
        // Each field's own Equals is called without a comparer.
        return SourceBit.Equals(obj.SourceBit)
            && TargetBit.Equals(obj.TargetBit)
            && KindCode.Equals(obj.KindCode)
            && EvidenceItem.Equals(obj.EvidenceItem)
            && ConfidenceLevel.Equals(obj.ConfidenceLevel);
    }

    public sealed override bool Equals(object obj)
    {
        Arrow arrow = obj as Arrow;
        if (arrow != null)
        {
            return Equals(arrow);
        }
        return false;
    }
}
