/*
 * Holds result records for an analysis of tag activity. CoActivationStat pairs two tag names with
 * two directional probabilities, a co-occurrence count and a FourClass label. DurationStat
 * summarises one tag's samples as mean, standard deviation, min, max and count. FourClass is a
 * four-case set whose cases are exposed as shared static instances carrying integer tags 0 to 3.
 * All three types expose only getters and implement equality, hashing and ordering by hand, so
 * they can be used as dictionary keys and sorted. The two record types compare their string fields
 * ordinally first and pass the remaining fields to ComparisonHelpers.
 */
namespace Melronor.PlcReverse;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Patterns;

/// <summary>
/// Relation between two tags, A and B: a probability for each direction, how often they occurred
/// together, and which of the four FourClass cases the pair was assigned. Ordering and equality
/// start from the tag names and then defer to ComparisonHelpers, so they must stay consistent with
/// what that helper compares.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CoActivationStat : IEquatable<CoActivationStat>, IStructuralEquatable, IComparable<CoActivationStat>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string tagA;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string tagB;

    /// <summary>
    /// The constructor stores both probabilities exactly as given and does no range check, so
    /// values outside 0 to 1 or NaN are kept.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double probAtoB;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double probBtoA;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int coOccurrenceCount;

    /// <summary>
    /// The constructor accepts a null label, but GetHashCode and Equals with a comparer call
    /// instance methods on it, so a null here makes those calls throw NullReferenceException.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FourClass classification;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string TagA
    {
        [DebuggerNonUserCode]
        get
        {
            return tagA;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string TagB
    {
        [DebuggerNonUserCode]
        get
        {
            return tagB;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double ProbAtoB
    {
        [DebuggerNonUserCode]
        get
        {
            return probAtoB;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double ProbBtoA
    {
        [DebuggerNonUserCode]
        get
        {
            return probBtoA;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public int CoOccurrenceCount
    {
        [DebuggerNonUserCode]
        get
        {
            return coOccurrenceCount;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FourClass Classification
    {
        [DebuggerNonUserCode]
        get
        {
            return classification;
        }
    }

    /// <summary>
    /// Assigns every field directly, with no validation or copying; the argument order matches the
    /// Field indices 0 to 5 on the properties.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CoActivationStat))]
    public CoActivationStat(string tagA, string tagB, double probAtoB, double probBtoA, int coOccurrenceCount, FourClass classification)
    {
        this.tagA = tagA;
        this.tagB = tagB;
        this.probAtoB = probAtoB;
        this.probBtoA = probBtoA;
        this.coOccurrenceCount = coOccurrenceCount;
        this.classification = classification;
    }

    /// <summary>
    /// Uses F# structured "%+A" formatting, which prints the record with its field names and
    /// values.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CoActivationStat, string>>(new PrintfFormat<FSharpFunc<CoActivationStat, string>, Unit, string, string, CoActivationStat>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Sorts by TagA, then TagB, both by ordinal char-code comparison and not culture rules; for
    /// example "B" sorts before "a". Only when both names match does ComparisonHelpers decide on
    /// the numeric fields and the label.
    /// </summary>
    public int CompareTo(CoActivationStat obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num = string.CompareOrdinal(tagA, obj.tagA);
                if (num != 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(tagB, obj.tagB);
                if (num2 != 0)
                {
                    return num2;
                }
                // The trailing null is passed through unchanged; the helper's result becomes this
                // method's result.
                return ComparisonHelpers.CompareCoActivationStats(this, obj, null);
            }
            // A non-null record sorts after null; two nulls compare equal.
            return 1;
        }
        if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Casts directly, so a non-CoActivationStat argument throws InvalidCastException, while a null
    /// argument becomes a null record and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((CoActivationStat)obj);
    }

    /// <summary>
    /// Same tag-name ordering as the typed overload; the supplied comparer reaches only the helper,
    /// never the tag comparison.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        CoActivationStat coActivationStat = (CoActivationStat)obj;
        if (this != null)
        {
            if (coActivationStat != null)
            {
                int num = string.CompareOrdinal(tagA, coActivationStat.tagA);
                if (num != 0)
                {
                    return num;
                }
                int num2 = string.CompareOrdinal(tagB, coActivationStat.tagB);
                if (num2 != 0)
                {
                    return num2;
                }
                return ComparisonHelpers.CompareCoActivationStatsWithComparer(comp, this, coActivationStat, null);
            }
            return 1;
        }
        if (coActivationStat != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Folds the fields from last to first, Classification first and TagA last, into one running
    /// value. Each step adds a fixed constant, the field hash, and the previous value shifted left
    /// by 6 plus shifted right by 2. Tags use string.GetHashCode, which .NET Core randomizes per
    /// process, so the result must not be persisted or shared between runs.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // Starting from 0 the shifts add nothing, so with Classification PAR (hash 1) this
            // step leaves num at -1640531527 + 1 = -1640531526. Later steps mix that value in
            // through the shifts.
            num = -1640531527 + (classification.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (coOccurrenceCount + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, probBtoA) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, probAtoB) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((tagB != null) ? tagB.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((tagA != null) ? tagA.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            return num;
        }
        return 0;
    }

    /// <summary>
    /// Routes through the comparer overload with F#'s generic equality comparer, so both hashing
    /// paths give the same value for the same record.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks fields in declaration order and stops at the first mismatch; the comparer is used
    /// only for the label. Probabilities are compared with ==, so a record holding NaN in either
    /// probability is not equal even to itself here.
    /// </summary>
    public bool Equals(CoActivationStat obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(tagA, obj.tagA))
                {
                    if (string.Equals(tagB, obj.tagB))
                    {
                        if (probAtoB == obj.probAtoB)
                        {
                            if (probBtoA == obj.probBtoA)
                            {
                                if (coOccurrenceCount == obj.coOccurrenceCount)
                                {
                                    FourClass fourClass = classification;
                                    FourClass fourClass2 = obj.classification;
                                    return fourClass.Equals(fourClass2, comp);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Any argument that is null or not a CoActivationStat gives false without consulting the
    /// comparer.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        CoActivationStat bObj = this;
        CoActivationStat coActivationStat = obj as CoActivationStat;
        if (coActivationStat != null)
        {
            return bObj.Equals(coActivationStat, comp);
        }
        return false;
    }

    /// <summary>
    /// Whole comparison, tag names included, is left to ComparisonHelpers.CoActivationStatsEquals
    /// with a null third argument.
    /// </summary>
    public bool Equals(CoActivationStat obj)
    {
        if (this != null)
        {
            return ComparisonHelpers.CoActivationStatsEquals(this, obj, null);
        }
        return obj == null;
    }

    /// <summary>
    /// Wrong-type or null arguments return false; otherwise the typed Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        CoActivationStat coActivationStat = obj as CoActivationStat;
        if (coActivationStat != null)
        {
            return Equals(coActivationStat);
        }
        return false;
    }
}

/// <summary>
/// Closed set of four cases, SEQ, PAR, XOR and LOOP, told apart only by the integer in _tag.
/// Equality, hashing and ordering all read that integer, so two instances with the same tag behave
/// as one value whether or not they are the same object.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class FourClass : IEquatable<FourClass>, IStructuralEquatable, IComparable<FourClass>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Each case is created once in a static field and returned by its static property, so normal
    /// callers share these four instances.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FourClass _unique_SEQ = new FourClass(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FourClass _unique_PAR = new FourClass(1);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FourClass _unique_XOR = new FourClass(2);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FourClass _unique_LOOP = new FourClass(3);

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FourClass))]
    [DebuggerNonUserCode]
    internal FourClass(int _tag)
    {
        this._tag = _tag;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static FourClass SEQ => _unique_SEQ;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsSEQ
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 0;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static FourClass PAR => _unique_PAR;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsPAR
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 1;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static FourClass XOR => _unique_XOR;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsXOR
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 2;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    public static FourClass LOOP => _unique_LOOP;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsLOOP
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 3;
        }
    }

    /// <summary>
    /// Case number: 0 SEQ, 1 PAR, 2 XOR, 3 LOOP. Every Is property compares this value.
    /// </summary>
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

    /// <summary>
    /// Debugger display text, produced with "%+0.8A" formatting as named by the DebuggerDisplay
    /// attribute on the class.
    /// </summary>
    [DebuggerNonUserCode]
    [SpecialName]
    internal object __DebugDisplay()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FourClass, string>>(new PrintfFormat<FSharpFunc<FourClass, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FourClass, string>>(new PrintfFormat<FSharpFunc<FourClass, string>, Unit, string, string, FourClass>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders cases by tag difference, so SEQ &lt; PAR &lt; XOR &lt; LOOP. For example, LOOP
    /// against PAR returns 3 - 1 = 2; the sign matters, not the size. Null sorts before any case.
    /// </summary>
    public int CompareTo(FourClass obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                return _tag - obj._tag;
            }
            return 1;
        }
        if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    public int CompareTo(object obj)
    {
        return CompareTo((FourClass)obj);
    }

    /// <summary>
    /// Same ordering as the typed overload; the comparer is not used, and a non-FourClass argument
    /// throws InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        FourClass fourClass = (FourClass)obj;
        if (this != null)
        {
            if (fourClass != null)
            {
                return _tag - fourClass._tag;
            }
            return 1;
        }
        if (fourClass != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Hash is the tag itself, 0 to 3 for the four cases, which is the value CoActivationStat folds
    /// in first.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        return (this != null) ? _tag : 0;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equal tags mean equal cases; the comparer is ignored because there is only an integer to
    /// compare.
    /// </summary>
    public bool Equals(FourClass obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                return _tag == obj._tag;
            }
            return false;
        }
        return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        FourClass bObj = this;
        FourClass fourClass = obj as FourClass;
        if (fourClass != null)
        {
            return bObj.Equals(fourClass, comp);
        }
        return false;
    }

    /// <summary>
    /// Same rule as the comparer overload: equal when tags match, false against null.
    /// </summary>
    public bool Equals(FourClass obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                return _tag == obj._tag;
            }
            return false;
        }
        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        FourClass fourClass = obj as FourClass;
        if (fourClass != null)
        {
            return Equals(fourClass);
        }
        return false;
    }
}

/// <summary>
/// Summary of one tag's samples: mean, standard deviation, smallest and largest value, and how many
/// samples were used. Ordering and typed equality check the tag name first and hand the numbers to
/// ComparisonHelpers.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class DurationStat : IEquatable<DurationStat>, IStructuralEquatable, IComparable<DurationStat>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string tagName;

    /// <summary>
    /// The constructor stores the statistics as passed, with no check that min is at most max or
    /// that sampleCount is positive.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double mean;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double stdDev;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double min;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double max;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int sampleCount;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string TagName
    {
        [DebuggerNonUserCode]
        get
        {
            return tagName;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public double Mean
    {
        [DebuggerNonUserCode]
        get
        {
            return mean;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double StdDev
    {
        [DebuggerNonUserCode]
        get
        {
            return stdDev;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double Min
    {
        [DebuggerNonUserCode]
        get
        {
            return min;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public double Max
    {
        [DebuggerNonUserCode]
        get
        {
            return max;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public int SampleCount
    {
        [DebuggerNonUserCode]
        get
        {
            return sampleCount;
        }
    }

    /// <summary>
    /// Stores every argument as given; the order matches the Field indices 0 to 5 on the
    /// properties.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DurationStat))]
    public DurationStat(string tagName, double mean, double stdDev, double min, double max, int sampleCount)
    {
        this.tagName = tagName;
        this.mean = mean;
        this.stdDev = stdDev;
        this.min = min;
        this.max = max;
        this.sampleCount = sampleCount;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DurationStat, string>>(new PrintfFormat<FSharpFunc<DurationStat, string>, Unit, string, string, DurationStat>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares tag names ordinally; a negative result is returned at once, while zero and positive
    /// results are both passed on to ComparisonHelpers.CompareDurationStatsChained.
    /// </summary>
    public int CompareTo(DurationStat obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num = string.CompareOrdinal(tagName, obj.tagName);
                if (num < 0)
                {
                    return num;
                }
                // The helper receives the tag comparison result as its fourth argument, so it sees
                // whether the names were equal or this name sorted later, and its return value is
                // final.
                return ComparisonHelpers.CompareDurationStatsChained(this, obj, num, null);
            }
            // A non-null record sorts after null; two nulls compare equal.
            return 1;
        }
        if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Casts directly, so an argument of the wrong type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((DurationStat)obj);
    }

    /// <summary>
    /// Same split as the typed overload: only a negative name comparison returns early; the
    /// comparer and the name result both go to the comparer-aware chained helper.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        DurationStat durationStat = (DurationStat)obj;
        if (this != null)
        {
            if (durationStat != null)
            {
                int num = string.CompareOrdinal(tagName, durationStat.tagName);
                if (num < 0)
                {
                    return num;
                }
                return ComparisonHelpers.CompareDurationStatsWithComparerChained(comp, this, durationStat, num, null);
            }
            return 1;
        }
        if (durationStat != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Folds the fields from last to first, sampleCount first and TagName last, using the same
    /// add-and-shift step as CoActivationStat. For example, sampleCount 10 leaves num at
    /// -1640531527 + 10 = -1640531517 after the first step. String hashes vary between processes,
    /// so the value must not be stored.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            num = -1640531527 + (sampleCount + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, max) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, min) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, stdDev) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, mean) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((tagName != null) ? tagName.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            return num;
        }
        return 0;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares every field directly and stops at the first mismatch; the comparer is never used. A
    /// NaN in any statistic makes the result false, even for the same instance.
    /// </summary>
    public bool Equals(DurationStat obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(tagName, obj.tagName))
                {
                    if (mean == obj.mean)
                    {
                        if (stdDev == obj.stdDev)
                        {
                            if (min == obj.min)
                            {
                                if (max == obj.max)
                                {
                                    return sampleCount == obj.sampleCount;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Null or wrong-type arguments give false; otherwise the typed comparer overload decides.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        DurationStat bObj = this;
        DurationStat durationStat = obj as DurationStat;
        if (durationStat != null)
        {
            return bObj.Equals(durationStat, comp);
        }
        return false;
    }

    /// <summary>
    /// Rejects different tag names itself; for matching names,
    /// ComparisonHelpers.DurationStatsEquals decides on the statistics, with a null third argument.
    /// </summary>
    public bool Equals(DurationStat obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(tagName, obj.tagName))
                {
                    return ComparisonHelpers.DurationStatsEquals(this, obj, null);
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Null or non-DurationStat arguments return false; otherwise the typed Equals, and therefore
    /// ComparisonHelpers, decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        DurationStat durationStat = obj as DurationStat;
        if (durationStat != null)
        {
            return Equals(durationStat);
        }
        return false;
    }
}
