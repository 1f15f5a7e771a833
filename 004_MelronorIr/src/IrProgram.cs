/*
 * Three immutable record types describe parts of an intermediate representation: edge groups with
 * scheduler metadata, ordered mutex pairs, and named zone mutex groups with a capacity. Each type
 * sets its fields once in the constructor and builds value semantics on them: equality, hashing
 * and ordering. Ordering checks the fields in declaration order and stops at the first difference,
 * comparing strings ordinally. The F# values (CausalOp and the lists) go through F# generic
 * comparison and equality. Hashing folds the same fields in reverse order, so records that are
 * equal under either Equals also get the same hash.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Edge group carrying scheduler metadata.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class IrEdgeGroup : IEquatable<IrEdgeGroup>, IStructuralEquatable, IComparable<IrEdgeGroup>, IComparable, IStructuralComparable
{
    /// <summary>
    /// First ordering key: two groups with different Uid strings are ordered by ordinal comparison
    /// of Uid alone, whatever their other fields hold; a null Uid sorts before any non-null one.
    /// </summary>
    public string Uid { get; }
    public int EdgeIndex { get; }
    public int PriorityRank { get; }
    public string Scope { get; }
    /// <summary>
    /// Op is compared, hashed and equated through F# generic helpers, so its order comes from
    /// CausalOp's own structural comparison.
    /// </summary>
    public CausalOp Op { get; }
    /// <summary>
    /// The four flags compare as booleans, where false sorts before true, and each adds 0 or 1 to
    /// the hash.
    /// </summary>
    public bool IsTransfer { get; }
    public bool IsReset { get; }
    public bool IsExplicitReset { get; }
    public bool IsSelfCycle { get; }
    /// <summary>
    /// Sources and Targets are compared element by element and lexicographically, so a list that is
    /// a strict prefix of the other sorts first. Comparison, hashing and equality call methods on
    /// these lists directly, so they must not be null; null Uid and Scope strings are tolerated.
    /// </summary>
    public FSharpList<EndpointItem> Sources { get; }
    public FSharpList<EndpointItem> Targets { get; }

    /// <summary>
    /// Keeps this type's fields and properties from being removed by trimming, so the
    /// reflection-based %+A formatting in ToString can still read them.
    /// </summary>
    [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(IrEdgeGroup))]
    public IrEdgeGroup(
        string uid,
        int edgeIndex,
        int priorityRank,
        string scope,
        CausalOp op,
        bool isTransfer,
        bool isReset,
        bool isExplicitReset,
        bool isSelfCycle,
        FSharpList<EndpointItem> sources,
        FSharpList<EndpointItem> targets)
    {
        // Arguments are stored without validation: negative indices, empty strings and empty lists
        // are all accepted as given.
        Uid = uid;
        EdgeIndex = edgeIndex;
        PriorityRank = priorityRank;
        Scope = scope;
        Op = op;
        IsTransfer = isTransfer;
        IsReset = isReset;
        IsExplicitReset = isExplicitReset;
        IsSelfCycle = isSelfCycle;
        Sources = sources;
        Targets = targets;
    }

    /// <summary>
    /// Formats the record with F# %+A, which prints every field with its name.
    /// </summary>
    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<IrEdgeGroup, string>, Unit, string, string>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by Uid, EdgeIndex and PriorityRank first, then the remaining fields. For example,
    /// groups ("e", 3, …) and ("e", 5, …) tie on Uid, so EdgeIndex decides and the result is
    /// negative.
    /// </summary>
    public int CompareTo(IrEdgeGroup? obj)
    {
        if (this is null) return obj is null ? 0 : -1;
        if (obj is null) return 1;
        var c1 = string.CompareOrdinal(this.Uid, obj.Uid);
        if (c1 != 0) return c1;
        var c2 = this.EdgeIndex.CompareTo(obj.EdgeIndex);
        if (c2 != 0) return c2;
        var c3 = this.PriorityRank.CompareTo(obj.PriorityRank);
        if (c3 != 0) return c3;
        // Passes the default F# generic comparer, so Op and the lists are ordered the same way as
        // in the comparer-taking overload when given that comparer.
        return CompareRemaining(obj, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is another type, unlike Equals(object), which
    /// returns false; a null obj yields 1.
    /// </summary>
    public int CompareTo(object? obj) => CompareTo((IrEdgeGroup?)obj);

    /// <summary>
    /// Same field order as CompareTo(IrEdgeGroup), but the caller's comparer is forwarded to Op and
    /// to both lists.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp)
    {
        var other = (IrEdgeGroup?)obj;
        if (this is null) return other is null ? 0 : -1;
        if (other is null) return 1;
        var c1 = string.CompareOrdinal(this.Uid, other.Uid);
        if (c1 != 0) return c1;
        var c2 = this.EdgeIndex.CompareTo(other.EdgeIndex);
        if (c2 != 0) return c2;
        var c3 = this.PriorityRank.CompareTo(other.PriorityRank);
        if (c3 != 0) return c3;
        return CompareRemaining(other, comp);
    }

    /// <summary>
    /// Continues the tie-break after PriorityRank with Scope, Op, the four flags, Sources and
    /// finally Targets. Two groups that differ only in IsReset (false versus true) return a
    /// negative value at that step.
    /// </summary>
    private int CompareRemaining(IrEdgeGroup other, IComparer comp)
    {
        var c = string.CompareOrdinal(this.Scope, other.Scope);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.Op, other.Op);
        if (c != 0) return c;
        c = this.IsTransfer.CompareTo(other.IsTransfer);
        if (c != 0) return c;
        c = this.IsReset.CompareTo(other.IsReset);
        if (c != 0) return c;
        c = this.IsExplicitReset.CompareTo(other.IsExplicitReset);
        if (c != 0) return c;
        c = this.IsSelfCycle.CompareTo(other.IsSelfCycle);
        if (c != 0) return c;
        c = this.Sources.CompareTo(other.Sources, comp);
        if (c != 0) return c;
        return this.Targets.CompareTo(other.Targets, comp);
    }

    /// <summary>
    /// Folds each field into acc, last field first. Each step adds the field's hash to acc shifted
    /// left by 6 and right by 2, then adds the constant, and overflow wraps silently.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this is null) return 0;
        var acc = 0;
        acc = -1640531527 + (this.Targets.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (this.Sources.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.IsSelfCycle ? 1 : 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.IsExplicitReset ? 1 : 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.IsReset ? 1 : 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.IsTransfer ? 1 : 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.Op) + ((acc << 6) + (acc >> 2)));
        // Strings use their own GetHashCode instead of comp. In .NET that value is randomized per
        // process, so these hashes must not be persisted or compared across runs.
        acc = -1640531527 + ((this.Scope?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (this.PriorityRank + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (this.EdgeIndex + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.Uid?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        return acc;
    }

    /// <summary>
    /// Uses the F# generic equality comparer, so plain hashing matches Equals(IrEdgeGroup,
    /// IEqualityComparer) with that comparer.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Checks the cheap scalar fields first, then Op and the lists through comp; the fields match
    /// those hashed in GetHashCode(comp).
    /// </summary>
    public bool Equals(IrEdgeGroup? obj, IEqualityComparer comp)
    {
        if (this is null) return obj is null;
        if (obj is null) return false;
        if (!string.Equals(this.Uid, obj.Uid)) return false;
        if (this.EdgeIndex != obj.EdgeIndex) return false;
        if (this.PriorityRank != obj.PriorityRank) return false;
        return string.Equals(this.Scope, obj.Scope) &&
               LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.Op, obj.Op) &&
               this.IsTransfer == obj.IsTransfer &&
               this.IsReset == obj.IsReset &&
               this.IsExplicitReset == obj.IsExplicitReset &&
               this.IsSelfCycle == obj.IsSelfCycle &&
               this.Sources.Equals(obj.Sources, comp) &&
               this.Targets.Equals(obj.Targets, comp);
    }

    /// <summary>
    /// Returns false for null or any non-IrEdgeGroup object instead of throwing.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp) =>
        (obj is IrEdgeGroup t) && Equals(t, comp);

    /// <summary>
    /// Uses F# ER equality for Op and the lists, the same relation that the parameterless
    /// Equals(object) and equality-based collections see.
    /// </summary>
    public bool Equals(IrEdgeGroup? obj)
    {
        if (this is null) return obj is null;
        if (obj is null) return false;
        if (!string.Equals(this.Uid, obj.Uid)) return false;
        return this.EdgeIndex == obj.EdgeIndex &&
               this.PriorityRank == obj.PriorityRank &&
               string.Equals(this.Scope, obj.Scope) &&
               LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.Op, obj.Op) &&
               this.IsTransfer == obj.IsTransfer &&
               this.IsReset == obj.IsReset &&
               this.IsExplicitReset == obj.IsExplicitReset &&
               this.IsSelfCycle == obj.IsSelfCycle &&
               LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.Sources, obj.Sources) &&
               LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.Targets, obj.Targets);
    }

    public sealed override bool Equals(object? obj) =>
        (obj is IrEdgeGroup t) && Equals(t);
}

/// <summary>
/// Mutex pair: two endpoints within a scope.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class IrMutex : IEquatable<IrMutex>, IStructuralEquatable, IComparable<IrMutex>, IComparable, IStructuralComparable
{
    public string Scope { get; }
    /// <summary>
    /// Left and Right form an ordered pair: (s, a, b) and (s, b, a) are neither equal nor ordered
    /// as equal.
    /// </summary>
    public string Left { get; }
    public string Right { get; }

    [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(IrMutex))]
    public IrMutex(string scope, string left, string right)
    {
        Scope = scope;
        Left = left;
        Right = right;
    }

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<IrMutex, string>, Unit, string, string>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by Scope, then Left, then Right, all ordinally. For example, ("s", "a", "z") against
    /// ("s", "b", "a") ties on Scope and returns a negative value at Left, without looking at
    /// Right.
    /// </summary>
    public int CompareTo(IrMutex? obj)
    {
        if (this is null) return obj is null ? 0 : -1;
        if (obj is null) return 1;
        var c1 = string.CompareOrdinal(this.Scope, obj.Scope);
        if (c1 != 0) return c1;
        var c2 = string.CompareOrdinal(this.Left, obj.Left);
        if (c2 != 0) return c2;
        return string.CompareOrdinal(this.Right, obj.Right);
    }

    public int CompareTo(object? obj) => CompareTo((IrMutex?)obj);

    /// <summary>
    /// comp is not consulted because all fields are strings, so the result always matches
    /// CompareTo(IrMutex).
    /// </summary>
    public int CompareTo(object? obj, IComparer comp)
    {
        var other = (IrMutex?)obj;
        if (this is null) return other is null ? 0 : -1;
        if (other is null) return 1;
        var c1 = string.CompareOrdinal(this.Scope, other.Scope);
        if (c1 != 0) return c1;
        var c2 = string.CompareOrdinal(this.Left, other.Left);
        if (c2 != 0) return c2;
        return string.CompareOrdinal(this.Right, other.Right);
    }

    /// <summary>
    /// Hashes Right, Left and Scope in that order. If Right is null its hash counts as 0, so acc
    /// after the first step is exactly -1640531527, because shifting 0 adds nothing.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this is null) return 0;
        var acc = 0;
        acc = -1640531527 + ((this.Right?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.Left?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.Scope?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        return acc;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Static string.Equals compares ordinally and treats two nulls as equal, so this agrees with
    /// the ordinal ordering above on which values are equal.
    /// </summary>
    public bool Equals(IrMutex? obj, IEqualityComparer comp)
    {
        if (this is null) return obj is null;
        if (obj is null) return false;
        return string.Equals(this.Scope, obj.Scope) &&
               string.Equals(this.Left, obj.Left) &&
               string.Equals(this.Right, obj.Right);
    }

    public bool Equals(object? obj, IEqualityComparer comp) =>
        (obj is IrMutex t) && Equals(t, comp);

    public bool Equals(IrMutex? obj)
    {
        if (this is null) return obj is null;
        if (obj is null) return false;
        return string.Equals(this.Scope, obj.Scope) &&
               string.Equals(this.Left, obj.Left) &&
               string.Equals(this.Right, obj.Right);
    }

    public sealed override bool Equals(object? obj) =>
        (obj is IrMutex t) && Equals(t);
}

/// <summary>
/// Zone mutex group: named members within a scope sharing a capacity.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class IrZoneMutex : IEquatable<IrZoneMutex>, IStructuralEquatable, IComparable<IrZoneMutex>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Ordering keys are Scope, Name, Capacity and Members, in that order.
    /// </summary>
    public string Scope { get; }
    public string Name { get; }
    /// <summary>
    /// No range is enforced: zero or negative capacities are stored as given.
    /// </summary>
    public int Capacity { get; }
    /// <summary>
    /// Members keeps its order and any duplicates, and equality is element by element, so [a; b]
    /// and [b; a] are different groups.
    /// </summary>
    public FSharpList<string> Members { get; }

    [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(IrZoneMutex))]
    public IrZoneMutex(string scope, string name, int capacity, FSharpList<string> members)
    {
        Scope = scope;
        Name = name;
        Capacity = capacity;
        Members = members;
    }

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<IrZoneMutex, string>, Unit, string, string>("%+A")).Invoke(this);

    /// <summary>
    /// For example, zones ("s", "z", 2, …) and ("s", "z", 4, …) tie on Scope and Name, so Capacity
    /// decides and the result is negative before Members is compared.
    /// </summary>
    public int CompareTo(IrZoneMutex? obj)
    {
        if (this is null) return obj is null ? 0 : -1;
        if (obj is null) return 1;
        var c1 = string.CompareOrdinal(this.Scope, obj.Scope);
        if (c1 != 0) return c1;
        var c2 = string.CompareOrdinal(this.Name, obj.Name);
        if (c2 != 0) return c2;
        var c3 = this.Capacity.CompareTo(obj.Capacity);
        if (c3 != 0) return c3;
        // Members are compared lexicographically with the default F# generic comparer; the
        // comparer-taking overload forwards its own comparer instead.
        return this.Members.CompareTo(obj.Members, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object? obj) => CompareTo((IrZoneMutex?)obj);

    public int CompareTo(object? obj, IComparer comp)
    {
        var other = (IrZoneMutex?)obj;
        if (this is null) return other is null ? 0 : -1;
        if (other is null) return 1;
        var c1 = string.CompareOrdinal(this.Scope, other.Scope);
        if (c1 != 0) return c1;
        var c2 = string.CompareOrdinal(this.Name, other.Name);
        if (c2 != 0) return c2;
        var c3 = this.Capacity.CompareTo(other.Capacity);
        if (c3 != 0) return c3;
        return this.Members.CompareTo(other.Members, comp);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this is null) return 0;
        var acc = 0;
        // Members are hashed with the supplied comparer, while Name and Scope use
        // string.GetHashCode, which .NET randomizes per process.
        acc = -1640531527 + (this.Members.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + (this.Capacity + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.Name?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.Scope?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        return acc;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(IrZoneMutex? obj, IEqualityComparer comp)
    {
        if (this is null) return obj is null;
        if (obj is null) return false;
        return string.Equals(this.Scope, obj.Scope) &&
               string.Equals(this.Name, obj.Name) &&
               this.Capacity == obj.Capacity &&
               this.Members.Equals(obj.Members, comp);
    }

    public bool Equals(object? obj, IEqualityComparer comp) =>
        (obj is IrZoneMutex t) && Equals(t, comp);

    /// <summary>
    /// Members use F# ER equality here, while the comparer-taking overload delegates to the list's
    /// own comparer-based Equals.
    /// </summary>
    public bool Equals(IrZoneMutex? obj)
    {
        if (this is null) return obj is null;
        if (obj is null) return false;
        return string.Equals(this.Scope, obj.Scope) &&
               string.Equals(this.Name, obj.Name) &&
               this.Capacity == obj.Capacity &&
               LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.Members, obj.Members);
    }

    /// <summary>
    /// Returns false for null or any other type, so mixing record types in a collection never
    /// throws here.
    /// </summary>
    public sealed override bool Equals(object? obj) =>
        (obj is IrZoneMutex t) && Equals(t);
}
