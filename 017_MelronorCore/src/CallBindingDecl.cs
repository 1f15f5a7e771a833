/*
 * Holds one call's binding: its index, target reference, predecessor lists, optional when/while
 * expressions, interlocks, optional action, sensing and contact values, and I/O spec strings. The
 * constructor stores each argument in a field, and a read-only property exposes each field.
 * Ordering, equality and hashing each visit the same twelve fields. They compare the int, string
 * and bool fields directly and hand the lists and options to a supplied F# comparer. ToString
 * prints the whole record with F# structured formatting.
 */
namespace Melronor.Core;

using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

#nullable enable

/// <summary>
/// Binding of a call to its target, including predecessors, conditions, interlocks and I/O specifications.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class CallBindingDecl : IEquatable<CallBindingDecl>, IStructuralEquatable, IComparable<CallBindingDecl>, IComparable, IStructuralComparable
{
    /// <summary>
    /// The fields are internal and not readonly, so code in this assembly can reassign them.
    /// Changing one after an instance has been placed in a hashed or sorted collection changes its
    /// hash and ordering.
    /// </summary>
    internal int _callIndex;
    internal string _targetRef;
    internal FSharpList<string> _predecessorTargets;
    internal FSharpList<int> _predecessorCallIndices;
    internal bool _reuseCompleted;
    /// <summary>
    /// In .NET, an F# None option is null, so a null here means the option is absent.
    /// </summary>
    internal FSharpOption<string>? _whenExpr;
    internal FSharpOption<string>? _whileExpr;
    internal FSharpList<InterlockDecl> _interlocks;
    internal FSharpOption<ActionPolicy>? _actionOpt;
    internal FSharpOption<SensingPolicy>? _sensingOpt;
    internal FSharpOption<string>? _contactOpt;
    internal FSharpList<string> _ioSpecs;

    /// <summary>
    /// Each argument is stored as given, with no null checks or validation.
    /// </summary>
    public CallBindingDecl(
        int callIndex,
        string targetRef,
        FSharpList<string> predecessorTargets,
        FSharpList<int> predecessorCallIndices,
        bool reuseCompleted,
        FSharpOption<string>? whenExpr,
        FSharpOption<string>? whileExpr,
        FSharpList<InterlockDecl> interlocks,
        FSharpOption<ActionPolicy>? actionOpt,
        FSharpOption<SensingPolicy>? sensingOpt,
        FSharpOption<string>? contactOpt,
        FSharpList<string> ioSpecs)
    {
        _callIndex = callIndex;
        _targetRef = targetRef;
        _predecessorTargets = predecessorTargets;
        _predecessorCallIndices = predecessorCallIndices;
        _reuseCompleted = reuseCompleted;
        _whenExpr = whenExpr;
        _whileExpr = whileExpr;
        _interlocks = interlocks;
        _actionOpt = actionOpt;
        _sensingOpt = sensingOpt;
        _contactOpt = contactOpt;
        _ioSpecs = ioSpecs;
    }

    public int CallIndex => _callIndex;
    public string TargetRef => _targetRef;
    public FSharpList<string> PredecessorTargets => _predecessorTargets;
    public FSharpList<int> PredecessorCallIndices => _predecessorCallIndices;
    public bool ReuseCompleted => _reuseCompleted;
    public FSharpOption<string>? WhenExpr => _whenExpr;
    public FSharpOption<string>? WhileExpr => _whileExpr;
    public FSharpList<InterlockDecl> Interlocks => _interlocks;
    public FSharpOption<ActionPolicy>? ActionOpt => _actionOpt;
    public FSharpOption<SensingPolicy>? SensingOpt => _sensingOpt;
    public FSharpOption<string>? ContactOpt => _contactOpt;
    public FSharpList<string> IoSpecs => _ioSpecs;

    public override string ToString()
    {
        // The "%+A" pattern has F# structured printing render this record field by field.
        var format = new PrintfFormat<FSharpFunc<CallBindingDecl, string>, Unit, string, string, CallBindingDecl>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CallBindingDecl, string>>(format).Invoke(this);
    }

    public int CompareTo(CallBindingDecl? obj)
    {
        // Any instance sorts after null.
        if (obj == null)
            return 1;
        return CompareFields(obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object? obj)
    {
        // The cast throws InvalidCastException when obj is not null and not a CallBindingDecl.
        return CompareTo((CallBindingDecl?)obj);
    }

    public int CompareTo(object? obj, IComparer comp)
    {
        var other = (CallBindingDecl?)obj;
        if (other == null)
            return 1;
        return CompareFields(other, comp);
    }

    private int CompareFields(CallBindingDecl other, IComparer comp)
    {
        // Fields are compared in declaration order, and the first nonzero result decides. For
        // example, call index 2 against 5 gives a negative result whatever the other fields hold.
        int result = _callIndex.CompareTo(other._callIndex);
        if (result != 0) return result;
        // The ordinal comparison ignores culture and places a null reference before any string.
        result = string.CompareOrdinal(_targetRef, other._targetRef);
        if (result != 0) return result;
        // Lists and options are ordered by the supplied comparer. Passing the F# generic comparer
        // orders lists element by element.
        result = comp.Compare(_predecessorTargets, other._predecessorTargets);
        if (result != 0) return result;
        result = comp.Compare(_predecessorCallIndices, other._predecessorCallIndices);
        if (result != 0) return result;
        // A false value sorts before true.
        result = _reuseCompleted.CompareTo(other._reuseCompleted);
        if (result != 0) return result;
        result = comp.Compare(_whenExpr, other._whenExpr);
        if (result != 0) return result;
        result = comp.Compare(_whileExpr, other._whileExpr);
        if (result != 0) return result;
        result = comp.Compare(_interlocks, other._interlocks);
        if (result != 0) return result;
        result = comp.Compare(_actionOpt, other._actionOpt);
        if (result != 0) return result;
        result = comp.Compare(_sensingOpt, other._sensingOpt);
        if (result != 0) return result;
        result = comp.Compare(_contactOpt, other._contactOpt);
        if (result != 0) return result;
        return comp.Compare(_ioSpecs, other._ioSpecs);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Fields are folded in reverse declaration order, from _ioSpecs down to _callIndex, so
        // callIndex is mixed in last.
        int hash = 0;
        hash = Combine(hash, HashOf(_ioSpecs, comp));
        hash = Combine(hash, HashOf(_contactOpt, comp));
        hash = Combine(hash, HashOf(_sensingOpt, comp));
        hash = Combine(hash, HashOf(_actionOpt, comp));
        hash = Combine(hash, HashOf(_interlocks, comp));
        hash = Combine(hash, HashOf(_whileExpr, comp));
        hash = Combine(hash, HashOf(_whenExpr, comp));
        // The bool contributes 1 or 0.
        hash = Combine(hash, _reuseCompleted ? 1 : 0);
        hash = Combine(hash, HashOf(_predecessorCallIndices, comp));
        hash = Combine(hash, HashOf(_predecessorTargets, comp));
        // The target reference is hashed with string.GetHashCode rather than the comparer, which
        // matches the plain string.Equals used in EqualFields.
        hash = Combine(hash, _targetRef == null ? 0 : _targetRef.GetHashCode());
        hash = Combine(hash, _callIndex);
        return hash;
    }

    private static int Combine(int hash, int fieldHash)
    {
        // Arithmetic here is unchecked by default, so overflow wraps. The right shift is
        // arithmetic and keeps the sign. For example, starting from hash 0, a field hash of 10
        // gives -1640531527 + 10 = -1640531517.
        return -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
    }

    private static int HashOf(object? value, IEqualityComparer comp)
    {
        // A null value, such as a None option, contributes 0 without calling the comparer.
        return value == null ? 0 : comp.GetHashCode(value);
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(CallBindingDecl? obj, IEqualityComparer comp)
    {
        // Null is never equal to an instance.
        if (obj == null)
            return false;
        return EqualFields(obj, comp);
    }

    public bool Equals(object? obj, IEqualityComparer comp)
    {
        // Unlike CompareTo, a value of another type returns false instead of throwing.
        return obj is CallBindingDecl other && Equals(other, comp);
    }

    public bool Equals(CallBindingDecl? obj)
    {
        if (obj == null)
            return false;
        // The ER comparer uses F# equivalence-relation semantics, under which NaN equals NaN. If a
        // nested field holds NaN, this overload can therefore disagree with Equals(obj, comp) when
        // that call is given a different comparer.
        return EqualFields(obj, LanguagePrimitives.GenericEqualityERComparer);
    }

    public override bool Equals(object? obj)
    {
        return obj is CallBindingDecl other && Equals(other);
    }

    private bool EqualFields(CallBindingDecl other, IEqualityComparer comp)
    {
        // The checks short-circuit in declaration order and stop at the first differing field.
        return _callIndex == other._callIndex
            && string.Equals(_targetRef, other._targetRef)
            && EqualValues(_predecessorTargets, other._predecessorTargets, comp)
            && EqualValues(_predecessorCallIndices, other._predecessorCallIndices, comp)
            && _reuseCompleted == other._reuseCompleted
            && EqualValues(_whenExpr, other._whenExpr, comp)
            && EqualValues(_whileExpr, other._whileExpr, comp)
            && EqualValues(_interlocks, other._interlocks, comp)
            && EqualValues(_actionOpt, other._actionOpt, comp)
            && EqualValues(_sensingOpt, other._sensingOpt, comp)
            && EqualValues(_contactOpt, other._contactOpt, comp)
            && EqualValues(_ioSpecs, other._ioSpecs, comp);
    }

    private static bool EqualValues(object? x, object? y, IEqualityComparer comp)
    {
        // Two nulls are equal, and exactly one null is unequal. For example, None against Some "x"
        // returns false. Only non-null values reach the comparer.
        if (x == null || y == null)
            return x == null && y == null;
        return comp.Equals(x, y);
    }
}
