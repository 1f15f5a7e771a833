using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// One API round of a system: the command work that starts the API and the observe work whose
/// finish ends the round, plus whether the API was declared repeatable.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class IrApiRound : IEquatable<IrApiRound>, IStructuralEquatable, IComparable<IrApiRound>, IComparable, IStructuralComparable
{
    public string ApiName { get; }
    public string SystemName { get; }
    public string CommandWorkId { get; }
    public string ObserveWorkId { get; }
    public bool RepeatDeclared { get; }

    [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(IrApiRound))]
    public IrApiRound(string apiName, string systemName, string commandWorkId, string observeWorkId, bool repeatDeclared)
    {
        ApiName = apiName;
        SystemName = systemName;
        CommandWorkId = commandWorkId;
        ObserveWorkId = observeWorkId;
        RepeatDeclared = repeatDeclared;
    }

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<IrApiRound, string>, Unit, string, string>("%+A")).Invoke(this);

    public int CompareTo(IrApiRound? obj)
    {
        if (this is null) return obj is null ? 0 : -1;
        if (obj is null) return 1;
        // Field by field in declaration order, strings ordinal.
        var c1 = string.CompareOrdinal(this.ApiName, obj.ApiName);
        if (c1 != 0) return c1;
        var c2 = string.CompareOrdinal(this.SystemName, obj.SystemName);
        if (c2 != 0) return c2;
        var c3 = string.CompareOrdinal(this.CommandWorkId, obj.CommandWorkId);
        if (c3 != 0) return c3;
        var c4 = string.CompareOrdinal(this.ObserveWorkId, obj.ObserveWorkId);
        if (c4 != 0) return c4;
        return this.RepeatDeclared.CompareTo(obj.RepeatDeclared);
    }

    public int CompareTo(object? obj) => CompareTo((IrApiRound?)obj);

    public int CompareTo(object? obj, IComparer comp) => CompareTo((IrApiRound?)obj);

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this is null) return 0;
        var acc = 0;
        acc = -1640531527 + ((this.RepeatDeclared ? 1 : 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.ObserveWorkId?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.CommandWorkId?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.SystemName?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        acc = -1640531527 + ((this.ApiName?.GetHashCode() ?? 0) + ((acc << 6) + (acc >> 2)));
        return acc;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(IrApiRound? obj, IEqualityComparer comp) => Equals(obj);

    public bool Equals(object? obj, IEqualityComparer comp) =>
        (obj is IrApiRound t) && Equals(t);

    public bool Equals(IrApiRound? obj)
    {
        if (this is null) return obj is null;
        if (obj is null) return false;
        return string.Equals(this.ApiName, obj.ApiName) &&
               string.Equals(this.SystemName, obj.SystemName) &&
               string.Equals(this.CommandWorkId, obj.CommandWorkId) &&
               string.Equals(this.ObserveWorkId, obj.ObserveWorkId) &&
               this.RepeatDeclared == obj.RepeatDeclared;
    }

    public sealed override bool Equals(object? obj) =>
        (obj is IrApiRound t) && Equals(t);
}
