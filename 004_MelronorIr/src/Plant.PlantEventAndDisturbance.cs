/*
 * Defines three immutable data types: PlantEvent, a five-field record; PlantDisturbance, a closed
 * set of five field-less cases; and PlantPneumaticState, a seven-field snapshot with an optional
 * fault text. Each type supports value equality, hashing and a total ordering built only from its
 * own fields, so instances can be used as dictionary keys, in sets, or sorted directly. All values
 * are fixed at construction and never change afterwards. The only shared state is the static
 * instances that stand for each PlantDisturbance case. No call order is needed beyond constructing
 * an instance before using it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Immutable event record. Equality compares all five fields. Ordering is lexicographic by
/// Sequence, then Scan, OffsetNs, Kind and SubjectId, so two events that share a Sequence still
/// sort in a fixed, repeatable order.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PlantEvent : IEquatable<PlantEvent>, IStructuralEquatable, IComparable<PlantEvent>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Primary sort key. Every comparison looks at it first.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long _sequence;

    /// <summary>
    /// Secondary sort key, consulted only when Sequence values tie.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long _scan;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long _offsetNs;

    /// <summary>
    /// Kind may be null because the constructor does not check it. A null sorts before any string
    /// under CompareOrdinal and contributes 0 to the hash.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string _kind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string _subjectId;

    /// <summary>Emission position to make ordering deterministic.</summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public long Sequence
    {
        [DebuggerNonUserCode]
        get
        {
            return _sequence;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public long Scan
    {
        [DebuggerNonUserCode]
        get
        {
            return _scan;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public long OffsetNs
    {
        [DebuggerNonUserCode]
        get
        {
            return _offsetNs;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Kind
    {
        [DebuggerNonUserCode]
        get
        {
            return _kind;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string SubjectId
    {
        [DebuggerNonUserCode]
        get
        {
            return _subjectId;
        }
    }

    /// <summary>
    /// Stores each argument exactly as given. There is no range or null validation, so zero,
    /// negative or null values are kept.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantEvent))]
    public PlantEvent(long sequence, long scan, long offsetNs, string kind, string subjectId)
    {
        _sequence = sequence;
        _scan = scan;
        _offsetNs = offsetNs;
        _kind = kind;
        _subjectId = subjectId;
    }

    public override string ToString()
    {
        // Builds the text with F# structured "%+A" formatting, which prints the record's fields by
        // name. A new formatter is created on every call.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantEvent, string>>(new PrintfFormat<FSharpFunc<PlantEvent, string>, Unit, string, string, PlantEvent>("%+A")).Invoke(this);
    }

    public int CompareTo(PlantEvent? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Produces -1, 0 or 1 from two comparisons instead of subtracting the longs, which
                // could overflow for far-apart values. For example, sequence 5 against 9 gives 0 -
                // 1 = -1.
                int num = ((_sequence > obj._sequence) ? 1 : 0) - ((_sequence < obj._sequence) ? 1 : 0);
                // A negative result settles the order at once. A zero or positive result goes to
                // CompareRemaining, which returns a positive one unchanged and continues only on a
                // tie.
                if (num < 0)
                {
                    return num;
                }
                return CompareRemaining(obj, num);
            }
            // A null argument sorts before any event.
            return 1;
        }
        if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Here previous is the Sequence result, which can only be 0 or 1. The remaining keys are
    /// checked only when it is 0.
    /// </summary>
    private int CompareRemaining(PlantEvent obj, int previous)
    {
        if (previous > 0)
        {
            return previous;
        }
        // Same sign idiom as for Sequence. With equal sequences and scans of 10 against 12, the
        // result is -1 and OffsetNs is never read.
        int num = ((_scan > obj._scan) ? 1 : 0) - ((_scan < obj._scan) ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        num = ((_offsetNs > obj._offsetNs) ? 1 : 0) - ((_offsetNs < obj._offsetNs) ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        // Ordinal comparison by UTF-16 code units, independent of culture and case-sensitive. Its
        // result can be any negative or positive int, not just -1 or 1.
        num = string.CompareOrdinal(_kind, obj._kind);
        if (num != 0)
        {
            return num;
        }
        return string.CompareOrdinal(_subjectId, obj._subjectId);
    }

    /// <summary>
    /// A non-PlantEvent argument throws InvalidCastException from the cast. A null argument casts
    /// to null and yields 1.
    /// </summary>
    public int CompareTo(object? obj)
    {
        return CompareTo((PlantEvent)obj);
    }

    /// <summary>
    /// The comparer argument is ignored, so this gives the same order as CompareTo(PlantEvent) and
    /// also throws on an argument of another type.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp)
    {
        PlantEvent plantEvent = (PlantEvent)obj;
        if (this != null)
        {
            if ((PlantEvent)obj != null)
            {
                return CompareTo(plantEvent);
            }
            return 1;
        }
        if ((PlantEvent)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Folds the fields in reverse declaration order: SubjectId, Kind, OffsetNs, Scan, Sequence.
    /// Each step adds a fixed constant, the field's hash and the running value shifted left by 6
    /// and right by 2. The comparer argument is not used.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            num = -1640531527 + (((_subjectId != null) ? _subjectId.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((_kind != null) ? _kind.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            long num2 = _offsetNs;
            // Folds a long into an int by XOR of its low and high 32-bit halves. For example,
            // 0x1_0000_0002 becomes 1 ^ 2 = 3.
            num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
            long num3 = _scan;
            num = -1640531527 + (((int)num3 ^ (int)(num3 >> 32)) + ((num << 6) + (num >> 2)));
            long num4 = _sequence;
            return -1640531527 + (((int)num4 ^ (int)(num4 >> 32)) + ((num << 6) + (num >> 2)));
        }
        return 0;
    }

    public sealed override int GetHashCode()
    {
        // Uses the same five fields as Equals, so events that are equal always have equal hashes.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The comparer argument is unused. Fields are tested in declaration order and the method stops
    /// at the first mismatch. Strings are compared ordinally and case-sensitively by string.Equals.
    /// </summary>
    public bool Equals(PlantEvent? obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (_sequence == obj._sequence)
                {
                    if (_scan == obj._scan)
                    {
                        if (_offsetNs == obj._offsetNs)
                        {
                            if (string.Equals(_kind, obj._kind))
                            {
                                return string.Equals(_subjectId, obj._subjectId);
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
    /// A null argument, or one that is not a PlantEvent, gives false instead of throwing.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp)
    {
        PlantEvent plantEvent = this;
        if (obj is PlantEvent obj2)
        {
            return plantEvent.Equals(obj2, comp);
        }
        return false;
    }

    /// <summary>
    /// Performs the same field-by-field test as the comparer overload.
    /// </summary>
    public bool Equals(PlantEvent? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (_sequence == obj._sequence)
                {
                    if (_scan == obj._scan)
                    {
                        if (_offsetNs == obj._offsetNs)
                        {
                            if (string.Equals(_kind, obj._kind))
                            {
                                return string.Equals(_subjectId, obj._subjectId);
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
    /// Returns false for null or any other type, so it never throws.
    /// </summary>
    public sealed override bool Equals(object? obj)
    {
        if (obj is PlantEvent obj2)
        {
            return Equals(obj2);
        }
        return false;
    }
}
/// <summary>
/// A closed set of five cases with no data, identified only by the integer tag held in _tag.
/// Ordering follows the tag: NotReady &lt; NotHomed &lt; Jammed &lt; AckMissing &lt; AckStuckOn.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public sealed class PlantDisturbance : IEquatable<PlantDisturbance>, IStructuralEquatable, IComparable<PlantDisturbance>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// One instance per case, created when the type is initialised. The public case properties
    /// always return these, but Equals compares tags, so any instance with the same tag counts as
    /// equal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly PlantDisturbance _unique_NotReady = new PlantDisturbance(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly PlantDisturbance _unique_NotHomed = new PlantDisturbance(1);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly PlantDisturbance _unique_Jammed = new PlantDisturbance(2);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly PlantDisturbance _unique_AckMissing = new PlantDisturbance(3);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly PlantDisturbance _unique_AckStuckOn = new PlantDisturbance(4);

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantDisturbance))]
    [DebuggerNonUserCode]
    internal PlantDisturbance(int _tag)
    {
        this._tag = _tag;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static PlantDisturbance NotReady
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        get
        {
            return _unique_NotReady;
        }
    }

    /// <summary>
    /// Each Is property tests Tag against its case's number. That number matches the value passed
    /// to the shared instance returned by the case property above.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsNotReady
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 0;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static PlantDisturbance NotHomed
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get
        {
            return _unique_NotHomed;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsNotHomed
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 1;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static PlantDisturbance Jammed
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        get
        {
            return _unique_Jammed;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsJammed
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 2;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static PlantDisturbance AckMissing
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        get
        {
            return _unique_AckMissing;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAckMissing
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 3;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static PlantDisturbance AckStuckOn
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        get
        {
            return _unique_AckStuckOn;
        }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAckStuckOn
    {
        [DebuggerNonUserCode]
        get
        {
            return Tag == 4;
        }
    }

    /// <summary>
    /// The shared instances use the values 0 to 4.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
        [DebuggerNonUserCode]
        get
        {
            return _tag;
        }
    }

    /// <summary>
    /// Called by the DebuggerDisplay attribute on the type. The nq flag shows the result without
    /// surrounding quotes.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantDisturbance, string>>(new PrintfFormat<FSharpFunc<PlantDisturbance, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantDisturbance, string>>(new PrintfFormat<FSharpFunc<PlantDisturbance, string>, Unit, string, string, PlantDisturbance>("%+A")).Invoke(this);
    }

    public int CompareTo(PlantDisturbance? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Returns the raw tag difference, not a value clamped to -1 or 1. For example,
                // Jammed (2) against NotReady (0) gives 2. Among the five cases the result lies
                // between -4 and 4.
                int tag = _tag;
                int tag2 = obj._tag;
                if (tag == tag2)
                {
                    return 0;
                }
                return tag - tag2;
            }
            // A null argument sorts before any case.
            return 1;
        }
        if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    public int CompareTo(object? obj)
    {
        return CompareTo((PlantDisturbance)obj);
    }

    /// <summary>
    /// The comparer is ignored and the result matches CompareTo(PlantDisturbance). An argument of
    /// another type throws InvalidCastException from the cast.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp)
    {
        PlantDisturbance plantDisturbance = (PlantDisturbance)obj;
        if (this != null)
        {
            if ((PlantDisturbance)obj != null)
            {
                int tag = _tag;
                int tag2 = plantDisturbance._tag;
                if (tag == tag2)
                {
                    return 0;
                }
                return tag - tag2;
            }
            return 1;
        }
        if ((PlantDisturbance)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// The hash is the tag itself, so the five cases hash to the distinct values 0 to 4.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            return _tag;
        }
        return 0;
    }

    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equality depends only on the tags. The comparer argument is unused.
    /// </summary>
    public bool Equals(PlantDisturbance? obj, IEqualityComparer comp)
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

    /// <summary>
    /// A null argument, or one of another type, gives false.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp)
    {
        PlantDisturbance plantDisturbance = this;
        if (obj is PlantDisturbance obj2)
        {
            return plantDisturbance.Equals(obj2, comp);
        }
        return false;
    }

    public bool Equals(PlantDisturbance? obj)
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

    public sealed override bool Equals(object? obj)
    {
        if (obj is PlantDisturbance obj2)
        {
            return Equals(obj2);
        }
        return false;
    }
}
/// <summary>
/// Immutable snapshot of seven values. Equality and ordering go field by field in declaration
/// order, starting with Position and ending with Fault.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PlantPneumaticState : IEquatable<PlantPneumaticState>, IStructuralEquatable, IComparable<PlantPneumaticState>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double _position;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double _velocity;

    /// <summary>
    /// Plain ints with no range enforced here. They are compared numerically and added directly
    /// into the hash.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _valveDirection;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _pendingDirection;

    /// <summary>
    /// Compared with the same overflow-free sign idiom as the other integer fields.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long _delayRemainingNs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly bool _pressureOk;

    /// <summary>
    /// An F# option: None is represented as null and Some holds a string. Under F# generic
    /// comparison None sorts before any Some.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<string> _fault;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public double Position
    {
        [DebuggerNonUserCode]
        get
        {
            return _position;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public double Velocity
    {
        [DebuggerNonUserCode]
        get
        {
            return _velocity;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int ValveDirection
    {
        [DebuggerNonUserCode]
        get
        {
            return _valveDirection;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int PendingDirection
    {
        [DebuggerNonUserCode]
        get
        {
            return _pendingDirection;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public long DelayRemainingNs
    {
        [DebuggerNonUserCode]
        get
        {
            return _delayRemainingNs;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public bool PressureOk
    {
        [DebuggerNonUserCode]
        get
        {
            return _pressureOk;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpOption<string> Fault
    {
        [DebuggerNonUserCode]
        get
        {
            return _fault;
        }
    }

    /// <summary>
    /// Stores the arguments unchanged. NaN doubles, negative delays and a null (None) fault are all
    /// accepted.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantPneumaticState))]
    public PlantPneumaticState(double position, double velocity, int valveDirection, int pendingDirection, long delayRemainingNs, bool pressureOk, FSharpOption<string> fault)
    {
        _position = position;
        _velocity = velocity;
        _valveDirection = valveDirection;
        _pendingDirection = pendingDirection;
        _delayRemainingNs = delayRemainingNs;
        _pressureOk = pressureOk;
        _fault = fault;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantPneumaticState, string>>(new PrintfFormat<FSharpFunc<PlantPneumaticState, string>, Unit, string, string, PlantPneumaticState>("%+A")).Invoke(this);
    }

    public int CompareTo(PlantPneumaticState? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Compares using F# LanguagePrimitives.GenericComparer as the default comparer for
                // the double and option fields.
                return CompareFields(obj, LanguagePrimitives.GenericComparer);
            }
            return 1;
        }
        if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Lexicographic comparison that stops at the first field that differs. For example, with equal
    /// positions, velocities of 0.5 against 1.0 give a negative result and the later fields are not
    /// read.
    /// </summary>
    private int CompareFields(PlantPneumaticState obj, IComparer comp)
    {
        // The two doubles and the fault are compared through comp, so the comparer passed in
        // decides their order. The integer fields use fixed numeric comparisons.
        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _position, obj._position);
        if (num != 0)
        {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _velocity, obj._velocity);
        if (num != 0)
        {
            return num;
        }
        num = ((_valveDirection > obj._valveDirection) ? 1 : 0) - ((_valveDirection < obj._valveDirection) ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        num = ((_pendingDirection > obj._pendingDirection) ? 1 : 0) - ((_pendingDirection < obj._pendingDirection) ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        num = ((_delayRemainingNs > obj._delayRemainingNs) ? 1 : 0) - ((_delayRemainingNs < obj._delayRemainingNs) ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        // Boolean ordering places false before true.
        num = _pressureOk.CompareTo(obj._pressureOk);
        if (num != 0)
        {
            return num;
        }
        // Fault is the last key and is reached only when all six earlier fields tie.
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _fault, obj._fault);
    }

    public int CompareTo(object? obj)
    {
        return CompareTo((PlantPneumaticState)obj);
    }

    /// <summary>
    /// The caller's comparer is passed to CompareFields. A non-PlantPneumaticState argument throws
    /// InvalidCastException from the cast, and null yields 1.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp)
    {
        PlantPneumaticState other = (PlantPneumaticState)obj;
        if (this != null)
        {
            if (other != null)
            {
                return CompareFields(other, comp);
            }
            return 1;
        }
        if ((PlantPneumaticState)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Folds the fields in reverse order, from Fault back to Position, using the same shift-and-add
    /// step as PlantEvent. The bool adds 1 or 0, the ints are added as they are, and the long is
    /// XOR-folded. The doubles and the fault are hashed through comp.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _fault) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((_pressureOk ? 1 : 0) + ((num << 6) + (num >> 2)));
            long num2 = _delayRemainingNs;
            num = -1640531527 + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (_pendingDirection + ((num << 6) + (num >> 2)));
            num = -1640531527 + (_valveDirection + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _velocity) + ((num << 6) + (num >> 2)));
            return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _position) + ((num << 6) + (num >> 2)));
        }
        return 0;
    }

    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares the doubles with ==, so a NaN Position or Velocity never equals itself here. The
    /// fault is compared through comp.
    /// </summary>
    public bool Equals(PlantPneumaticState? obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (_position == obj._position)
                {
                    if (_velocity == obj._velocity)
                    {
                        if (_valveDirection == obj._valveDirection)
                        {
                            if (_pendingDirection == obj._pendingDirection)
                            {
                                if (_delayRemainingNs == obj._delayRemainingNs)
                                {
                                    if (_pressureOk == obj._pressureOk)
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _fault, obj._fault);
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
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// A null argument, or one of another type, gives false.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp)
    {
        if (obj is PlantPneumaticState obj2)
        {
            return Equals(obj2, comp);
        }
        return false;
    }

    public bool Equals(PlantPneumaticState? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Uses double.Equals, under which NaN equals NaN. For NaN values this overload can
                // therefore return true where the comparer overload returns false. The fault uses
                // F# equivalence-relation equality.
                return _position.Equals(obj._position) && _velocity.Equals(obj._velocity) && _valveDirection == obj._valveDirection && _pendingDirection == obj._pendingDirection && _delayRemainingNs == obj._delayRemainingNs && _pressureOk == obj._pressureOk && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_fault, obj._fault);
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Delegates to the typed Equals, so NaN fields compare equal through this path.
    /// </summary>
    public sealed override bool Equals(object? obj)
    {
        if (obj is PlantPneumaticState obj2)
        {
            return Equals(obj2);
        }
        return false;
    }
}
