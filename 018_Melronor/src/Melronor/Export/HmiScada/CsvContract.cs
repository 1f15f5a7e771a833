/*
 * Holds two comparable value types: a three-level name path (enterprise, site, area) and a set of
 * seven string-to-string maps. The constructor of each type sets its internal fields, and
 * read-only properties expose them. Equality, hashing and ordering walk the fields in a fixed
 * order, so equal instances hash alike and can act as keys or be sorted. The map-holding type
 * passes part of its ordering, and all of its hashing, to helpers on
 * AlarmExport.OpcUaWellKnownNodes.
 */
namespace Melronor.Export.HmiScada;

using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>
/// Value type for an enterprise, site and area name, compared field by field with ordinal,
/// case-sensitive string rules.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class OpcUaHierarchyNames :
    IEquatable<OpcUaHierarchyNames>, IStructuralEquatable,
    IComparable<OpcUaHierarchyNames>, IComparable, IStructuralComparable
{
    /// <summary>
    /// These fields are written only in the constructor, and every comparison and hash below reads
    /// them directly rather than through the properties.
    /// </summary>
    internal string enterpriseName;
    internal string siteName;
    internal string areaName;

    public string Enterprise => enterpriseName;
    public string Site => siteName;
    public string Area => areaName;

    public OpcUaHierarchyNames(string enterprise, string site, string area)
    {
        enterpriseName = enterprise;
        siteName = site;
        areaName = area;
    }

    /// <summary>
    /// Renders the instance with F# structured "%+A" formatting rather than a hand-built string.
    /// </summary>
    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<OpcUaHierarchyNames, string>, Unit, string, string, OpcUaHierarchyNames>("%+A"))
            .Invoke(this);

    /// <summary>
    /// Orders by enterprise, then site, then area, stopping at the first difference; for
    /// ("A","S1","X") against ("A","S2","A") the site decides and the result is negative. A null
    /// argument sorts before this instance, and a null field sorts before any non-null string under
    /// CompareOrdinal.
    /// </summary>
    public int CompareTo(OpcUaHierarchyNames obj)
    {
        if (obj == null) return 1;
        int c = string.CompareOrdinal(enterpriseName, obj.enterpriseName);
        if (c != 0) return c;
        c = string.CompareOrdinal(siteName, obj.siteName);
        if (c != 0) return c;
        return string.CompareOrdinal(areaName, obj.areaName);
    }

    /// <summary>
    /// A null object casts to null and yields 1; an object of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((OpcUaHierarchyNames)obj);

    public int CompareTo(object obj, IComparer comp) => CompareTo((OpcUaHierarchyNames)obj);

    public int GetHashCode(IEqualityComparer comp)
    {
        unchecked
        {
            int hash = 0;
            // Mixes area first and enterprise last, so swapping values between fields gives a
            // different hash; a null field adds 0 in place of a string hash.
            hash = -1640531527 + ((areaName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((siteName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((enterpriseName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
    }

    /// <summary>
    /// Uses the same hash as the comparer overload, keeping GetHashCode consistent with Equals.
    /// </summary>
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(OpcUaHierarchyNames obj, IEqualityComparer comp) => Equals(obj);

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is OpcUaHierarchyNames other && Equals(other, comp);

    /// <summary>
    /// Equal only when all three names match exactly with ordinal comparison; two null names in the
    /// same field count as equal.
    /// </summary>
    public bool Equals(OpcUaHierarchyNames obj)
    {
        if (obj == null) return false;
        return string.Equals(enterpriseName, obj.enterpriseName)
            && string.Equals(siteName, obj.siteName)
            && string.Equals(areaName, obj.areaName);
    }

    public override bool Equals(object obj) =>
        obj is OpcUaHierarchyNames other && Equals(other);
}

/// <summary>
/// Value type grouping seven string-to-string maps, one for each kind of symbol; equality compares
/// all seven.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class OpcUaWorkSymbols :
    IEquatable<OpcUaWorkSymbols>, IStructuralEquatable,
    IComparable<OpcUaWorkSymbols>, IComparable, IStructuralComparable
{
    internal FSharpMap<string, string> goingMap;
    internal FSharpMap<string, string> finishMap;
    internal FSharpMap<string, string> elapsedMsMap;
    internal FSharpMap<string, string> phaseMap;
    internal FSharpMap<string, string> tokenRootMap;
    internal FSharpMap<string, string> faultMap;
    internal FSharpMap<string, string> jogReqMap;

    public FSharpMap<string, string> Going => goingMap;
    public FSharpMap<string, string> Finish => finishMap;
    public FSharpMap<string, string> ElapsedMs => elapsedMsMap;
    public FSharpMap<string, string> Phase => phaseMap;
    public FSharpMap<string, string> TokenRoot => tokenRootMap;
    public FSharpMap<string, string> Fault => faultMap;
    public FSharpMap<string, string> JogReq => jogReqMap;

    public OpcUaWorkSymbols(
        FSharpMap<string, string> going,
        FSharpMap<string, string> finish,
        FSharpMap<string, string> elapsedMs,
        FSharpMap<string, string> phase,
        FSharpMap<string, string> tokenRoot,
        FSharpMap<string, string> fault,
        FSharpMap<string, string> jogReq)
    {
        goingMap = going;
        finishMap = finish;
        elapsedMsMap = elapsedMs;
        phaseMap = phase;
        tokenRootMap = tokenRoot;
        faultMap = fault;
        jogReqMap = jogReq;
    }

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<OpcUaWorkSymbols, string>, Unit, string, string, OpcUaWorkSymbols>("%+A"))
            .Invoke(this);

    /// <summary>
    /// Compares the going maps first and then the finish maps, returning at the first non-zero
    /// result. If both match, OpcUaWellKnownNodes.CompareWorkSymbols supplies the rest of the
    /// ordering. A null argument sorts before this instance.
    /// </summary>
    public int CompareTo(OpcUaWorkSymbols obj)
    {
        if (obj == null) return 1;
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            LanguagePrimitives.GenericComparer, goingMap, obj.goingMap);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            LanguagePrimitives.GenericComparer, finishMap, obj.finishMap);
        if (c != 0) return c;
        return AlarmExport.OpcUaWellKnownNodes.CompareWorkSymbols(this, obj, null);
    }

    public int CompareTo(object obj) => CompareTo((OpcUaWorkSymbols)obj);

    /// <summary>
    /// Follows the same order as the typed CompareTo but threads the supplied comparer through
    /// every map comparison and into the helper.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (OpcUaWorkSymbols)obj;
        if (other == null) return 1;
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, goingMap, other.goingMap);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, finishMap, other.finishMap);
        if (c != 0) return c;
        return AlarmExport.OpcUaWellKnownNodes.CompareWorkSymbolsWithComparer(comp, this, other, null);
    }

    /// <summary>
    /// All hashing is left to OpcUaWellKnownNodes.HashWorkSymbols with the given comparer, so
    /// equality and hashing stay consistent only as long as that helper reads the same maps Equals
    /// checks.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) =>
        AlarmExport.OpcUaWellKnownNodes.HashWorkSymbols(comp, this, null);

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Compares all seven maps in declaration order with the supplied comparer and stops at the
    /// first mismatch.
    /// </summary>
    public bool Equals(OpcUaWorkSymbols obj, IEqualityComparer comp)
    {
        if (obj == null) return false;
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, goingMap, obj.goingMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, finishMap, obj.finishMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, elapsedMsMap, obj.elapsedMsMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, phaseMap, obj.phaseMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, tokenRootMap, obj.tokenRootMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, faultMap, obj.faultMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, jogReqMap, obj.jogReqMap);
    }

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is OpcUaWorkSymbols other && Equals(other, comp);

    /// <summary>
    /// Same seven-map walk as the comparer overload, but with F# equivalence-relation equality in
    /// place of a caller-supplied comparer.
    /// </summary>
    public bool Equals(OpcUaWorkSymbols obj)
    {
        if (obj == null) return false;
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(goingMap, obj.goingMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(finishMap, obj.finishMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(elapsedMsMap, obj.elapsedMsMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(phaseMap, obj.phaseMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(tokenRootMap, obj.tokenRootMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(faultMap, obj.faultMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(jogReqMap, obj.jogReqMap);
    }

    public override bool Equals(object obj) =>
        obj is OpcUaWorkSymbols other && Equals(other);
}
