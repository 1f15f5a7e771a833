/*
 * Defines two immutable F# record types: a partial chart and an I/O row. The chart holds an id,
 * title and category, four optional names, lists of steps and transitions, and a list of string
 * triples. The row holds fourteen strings and two integers. Each type stores its constructor
 * arguments in internal fields and exposes them through read-only properties. Ordering and
 * equality first test the leading string fields one at a time and stop at the first difference.
 * When those fields tie, the remaining comparison, equality and hashing work goes to
 * GrafcetComparers, so any change to field order or prechecks must stay consistent with those
 * helpers.
 */
namespace Melronor.Export.PlcOpen;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ExportConstants;

/// <summary>
/// Record with ten fields, fixed at construction; orders by chart id first and tests equality by id
/// and title before delegating.
/// </summary>
[global::System.Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class GrafcetPartialChart : IEquatable<GrafcetPartialChart>, global::System.Collections.IStructuralEquatable, global::System.IComparable<GrafcetPartialChart>, global::System.IComparable, global::System.Collections.IStructuralComparable   {
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string chartIdValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string titleValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string categoryValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Core.FSharpOption<string> systemNameOptValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Core.FSharpOption<string> systemKindOptValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Core.FSharpOption<string> flowNameOptValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Core.FSharpOption<string> enclosedByStepIdOptValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<GrafcetStep> stepsValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<GrafcetTransition> transitionsValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>> bookkeepingVarsValue;
    /// <summary>
    /// The field indices 0 to 9 give F# tooling the declaration order; they must stay in step with
    /// the constructor's parameter order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string ChartId
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return chartIdValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Title
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return titleValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Category
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return categoryValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public global::Microsoft.FSharp.Core.FSharpOption<string> SystemNameOpt
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return systemNameOptValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public global::Microsoft.FSharp.Core.FSharpOption<string> SystemKindOpt
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return systemKindOptValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public global::Microsoft.FSharp.Core.FSharpOption<string> FlowNameOpt
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return flowNameOptValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public global::Microsoft.FSharp.Core.FSharpOption<string> EnclosedByStepIdOpt
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return enclosedByStepIdOptValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public global::Microsoft.FSharp.Collections.FSharpList<GrafcetStep> Steps
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return stepsValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public global::Microsoft.FSharp.Collections.FSharpList<GrafcetTransition> Transitions
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return transitionsValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>> BookkeepingVars
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return bookkeepingVarsValue;
    }
}
/// <summary>
/// Tuple assignment stores each argument unchanged, with no null, empty or duplicate checks.
/// DynamicDependency keeps the fields and properties through trimming so that reflection-based
/// printing still finds them.
/// </summary>
[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPartialChart))]
public GrafcetPartialChart(string chartId, string title, string category, global::Microsoft.FSharp.Core.FSharpOption<string> systemNameOpt, global::Microsoft.FSharp.Core.FSharpOption<string> systemKindOpt, global::Microsoft.FSharp.Core.FSharpOption<string> flowNameOpt, global::Microsoft.FSharp.Core.FSharpOption<string> enclosedByStepIdOpt, global::Microsoft.FSharp.Collections.FSharpList<GrafcetStep> steps, global::Microsoft.FSharp.Collections.FSharpList<GrafcetTransition> transitions, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>> bookkeepingVars) => (chartIdValue, titleValue, categoryValue, systemNameOptValue, systemKindOptValue, flowNameOptValue, enclosedByStepIdOptValue, stepsValue, transitionsValue, bookkeepingVarsValue) = (chartId, title, category, systemNameOpt, systemKindOpt, flowNameOpt, enclosedByStepIdOpt, steps, transitions, bookkeepingVars);
/// <summary>
/// Uses F# "%+A" structured formatting, which prints the record with field names; a new format
/// object is built on every call.
/// </summary>
public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<GrafcetPartialChart, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<GrafcetPartialChart, string>, global::Microsoft.FSharp.Core.Unit, string, string, GrafcetPartialChart>("%+A")).Invoke(this);
/// <summary>
/// The ordinal chart-id comparison decides first, and its raw value is returned without reducing it
/// to -1 or 1. For example, "C1" against "C2" gives a negative value, which is returned at once.
/// Only equal ids reach ComparePartialCharts. A null argument yields 1, so null sorts before any
/// chart.
/// </summary>
public int CompareTo(GrafcetPartialChart obj) {
    int a;
    if (this != null) {
        if (obj != null) {
            global::System.Collections.IComparer b = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            a = string.CompareOrdinal(chartIdValue, obj.chartIdValue);
            if (a < 0) {
                return a;
            }
            else if (a > 0) {
                return a;
            }
            else {
                return GrafcetComparers.ComparePartialCharts(this, obj, null);
            }
        }
        else {
            return 1;
        }
    }
    else {
        if (obj != null) {
            return -1;
        }
        else {
            return 0;
        }
    }
}
/// <summary>
/// A non-chart argument throws InvalidCastException from the cast, while null casts to null and so
/// compares as 1.
/// </summary>
public int CompareTo(object obj) => CompareTo((GrafcetPartialChart)obj);
/// <summary>
/// Structural ordering uses the same chart-id-first rule; on a tie, the caller's comparer is passed
/// on to ComparePartialChartsWith, so nested values are ordered by that comparer.
/// </summary>
public int CompareTo(object obj, global::System.Collections.IComparer comp) {
    GrafcetPartialChart a = (GrafcetPartialChart)obj;
    int a2;
    if (this != null) {
        if ((GrafcetPartialChart)obj != null) {
            a2 = string.CompareOrdinal(chartIdValue, a.chartIdValue);
            if (a2 < 0) {
                return a2;
            }
            else if (a2 > 0) {
                return a2;
            }
            else {
                return GrafcetComparers.ComparePartialChartsWith(comp, this, a, null);
            }
        }
        else {
            return 1;
        }
    }
    else {
        if ((GrafcetPartialChart)obj != null) {
            return -1;
        }
        else {
            return 0;
        }
    }
}
/// <summary>
/// The hash is computed entirely by HashPartialChart using the given comparer; charts that are
/// equal under Equals(obj, comp) must produce the same value there.
/// </summary>
public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
    if (this != null) {
        return GrafcetComparers.HashPartialChart(comp, this, null);
    }
    else {
        return 0;
    }
}
/// <summary>
/// The default hash routes through F#'s GenericEqualityComparer, so it matches what F# collections
/// and structural equality expect.
/// </summary>
public sealed override int GetHashCode() => GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
/// <summary>
/// Chart id and then title must match under static string.Equals, which is ordinal and treats two
/// nulls as equal. Any mismatch returns false without calling the helper, and ties are settled by
/// PartialChartsEqualWith with the caller's comparer.
/// </summary>
public bool Equals(GrafcetPartialChart obj, global::System.Collections.IEqualityComparer comp) {
    if (this != null) {
        if (obj != null) {
            if (string.Equals(chartIdValue, obj.chartIdValue)) {
                if (string.Equals(titleValue, obj.titleValue)) {
                    return GrafcetComparers.PartialChartsEqualWith(this, obj, comp, null);
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        else {
            return false;
        }
    }
    else {
        // In this branch the result is true only when the argument is also null.
        return !(obj != null);
    }
}
/// <summary>
/// Pattern matching turns null or a value of another type into false instead of an exception.
/// </summary>
public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) => obj is GrafcetPartialChart other && Equals(other, comp);
/// <summary>
/// Skips the id and title prechecks and leaves the whole decision for two non-null charts to
/// PartialChartsEqual.
/// </summary>
public bool Equals(GrafcetPartialChart obj) => this == null ? obj == null : obj != null && GrafcetComparers.PartialChartsEqual(this, obj, null);
public sealed override bool Equals(object obj) => obj is GrafcetPartialChart other && Equals(other);
}

/// <summary>
/// Record with sixteen fields, fourteen strings and two integers, ordered by work id, work uid and
/// qualified id in that sequence before delegating.
/// </summary>
[global::System.Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class GrafcetIoRow : IEquatable<GrafcetIoRow>, global::System.Collections.IStructuralEquatable, global::System.IComparable<GrafcetIoRow>, global::System.IComparable, global::System.Collections.IStructuralComparable   {
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string workIdValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string workUidValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string qualifiedIdValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string systemNameValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string systemKindValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string flowNameValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string goingStepIdValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string finishStepIdValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string directionValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string signalSymbolValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string addressValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string addressBasisValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string refDesignation81346Value;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int nominalDurationMsValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int nominalWatchdogMsValue;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string watchdogBasisValue;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string WorkId
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return workIdValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string WorkUid
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return workUidValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string QualifiedId
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return qualifiedIdValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string SystemName
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return systemNameValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string SystemKind
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return systemKindValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string FlowName
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return flowNameValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string GoingStepId
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return goingStepIdValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string FinishStepId
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return finishStepIdValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string Direction
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return directionValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string SignalSymbol
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return signalSymbolValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public string Address
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return addressValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string AddressBasis
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return addressBasisValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public string RefDesignation81346
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return refDesignation81346Value;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public int NominalDurationMs
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return nominalDurationMsValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public int NominalWatchdogMs
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return nominalWatchdogMsValue;
    }
}
    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public string WatchdogBasis
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
{
        return watchdogBasisValue;
    }
}
/// <summary>
/// Every argument, including null strings, is stored as is; no field is derived from another.
/// </summary>
[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetIoRow))]
public GrafcetIoRow(string workId, string workUid, string qualifiedId, string systemName, string systemKind, string flowName, string goingStepId, string finishStepId, string direction, string signalSymbol, string address, string addressBasis, string refDesignation81346, int nominalDurationMs, int nominalWatchdogMs, string watchdogBasis) => (workIdValue, workUidValue, qualifiedIdValue, systemNameValue, systemKindValue, flowNameValue, goingStepIdValue, finishStepIdValue, directionValue, signalSymbolValue, addressValue, addressBasisValue, refDesignation81346Value, nominalDurationMsValue, nominalWatchdogMsValue, watchdogBasisValue) = (workId, workUid, qualifiedId, systemName, systemKind, flowName, goingStepId, finishStepId, direction, signalSymbol, address, addressBasis, refDesignation81346, nominalDurationMs, nominalWatchdogMs, watchdogBasis);
/// <summary>
/// Prints the row with F# "%+A" structured formatting, listing all sixteen fields by name.
/// </summary>
public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<GrafcetIoRow, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<GrafcetIoRow, string>, global::Microsoft.FSharp.Core.Unit, string, string, GrafcetIoRow>("%+A")).Invoke(this);
/// <summary>
/// Ordinal comparisons run in a chain: work id, then work uid, then qualified id. A non-zero result
/// from either of the first two is returned raw. For example, equal work ids "W1" with uids "U1"
/// and "U2" return a negative value. A null argument returns 1.
/// </summary>
public int CompareTo(GrafcetIoRow obj) {
    int a;
    if (this != null) {
        if (obj != null) {
            global::System.Collections.IComparer a2 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            a = string.CompareOrdinal(workIdValue, obj.workIdValue);
            if (a < 0) {
                return a;
            }
            else if (a > 0) {
                return a;
            }
            else {
                a2 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int a3 = string.CompareOrdinal(workUidValue, obj.workUidValue);
                if (a3 < 0) {
                    return a3;
                }
                else if (a3 > 0) {
                    return a3;
                }
                else {
                    a2 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int a4 = string.CompareOrdinal(qualifiedIdValue, obj.qualifiedIdValue);
                    if (a4 < 0) {
                        return a4;
                    }
                    else {
                        // A zero or positive qualified-id result is not returned directly here. It
                        // is passed as the third argument, and CompareIoRowsByLabels produces the
                        // final order.
                        return GrafcetComparers.CompareIoRowsByLabels(this, obj, a4, null);
                    }
                }
            }
        }
        else {
            return 1;
        }
    }
    else {
        if (obj != null) {
            return -1;
        }
        else {
            return 0;
        }
    }
}
/// <summary>
/// A non-row argument throws InvalidCastException, while null gives 1.
/// </summary>
public int CompareTo(object obj) => CompareTo((GrafcetIoRow)obj);
/// <summary>
/// The structural path compares only work id and then work uid ordinally, returning the first
/// non-zero raw value; when both match, CompareIoRowsByPrefix receives the two rows.
/// </summary>
public int CompareTo(object obj, global::System.Collections.IComparer comp) {
    GrafcetIoRow a = (GrafcetIoRow)obj;
    int a2;
    if (this != null) {
        if ((GrafcetIoRow)obj != null) {
            a2 = string.CompareOrdinal(workIdValue, a.workIdValue);
            if (a2 < 0) {
                return a2;
            }
            else if (a2 > 0) {
                return a2;
            }
            else {
                {
                    a2 = string.CompareOrdinal(workUidValue, a.workUidValue);
                    if (a2 < 0) {
                        return a2;
                    }
                    else if (a2 > 0) {
                        return a2;
                    }
                    else {
                        return GrafcetComparers.CompareIoRowsByPrefix(this, a, null);
                    }
                }
            }
        }
        else {
            return 1;
        }
    }
    else {
        if ((GrafcetIoRow)obj != null) {
            return -1;
        }
        else {
            return 0;
        }
    }
}
/// <summary>
/// The hash comes from HashIoRow, which is given only the row; it must agree with both Equals
/// overloads for rows they treat as equal.
/// </summary>
public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
    if (this != null) {
        return GrafcetComparers.HashIoRow(this, null);
    }
    else {
        return 0;
    }
}
/// <summary>
/// The default hash passes F#'s GenericEqualityComparer to the overload above.
/// </summary>
public sealed override int GetHashCode() => GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
/// <summary>
/// Seven leading strings must match in order under ordinal, null-tolerant string.Equals: work id,
/// work uid, qualified id, system name, system kind, flow name and going step id. The first
/// mismatch returns false, and IoRowsEqual decides the remaining fields only after all seven match.
/// </summary>
public bool Equals(GrafcetIoRow obj, global::System.Collections.IEqualityComparer comp) {
    if (this != null) {
        if (obj != null) {
            if (string.Equals(workIdValue, obj.workIdValue)) {
                if (string.Equals(workUidValue, obj.workUidValue)) {
                    if (string.Equals(qualifiedIdValue, obj.qualifiedIdValue)) {
                        if (string.Equals(systemNameValue, obj.systemNameValue)) {
                            if (string.Equals(systemKindValue, obj.systemKindValue)) {
                                if (string.Equals(flowNameValue, obj.flowNameValue)) {
                                    if (string.Equals(goingStepIdValue, obj.goingStepIdValue)) {
                                        return GrafcetComparers.IoRowsEqual(this, obj, null);
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        else {
            return false;
        }
    }
    else {
        // True only when both sides are null.
        return !(obj != null);
    }
}
/// <summary>
/// Null or a value of another type yields false rather than an exception.
/// </summary>
public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) => obj is GrafcetIoRow other && Equals(other, comp);
/// <summary>
/// Short-circuits across six leading strings, from work id through flow name, then defers to
/// IoRowsEqualReordered; going step id is not among the prechecks in this overload.
/// </summary>
public bool Equals(GrafcetIoRow obj) => this == null ? obj == null : obj != null && string.Equals(workIdValue, obj.workIdValue) && string.Equals(workUidValue, obj.workUidValue) && string.Equals(qualifiedIdValue, obj.qualifiedIdValue) && string.Equals(systemNameValue, obj.systemNameValue) && string.Equals(systemKindValue, obj.systemKindValue) && string.Equals(flowNameValue, obj.flowNameValue) && GrafcetComparers.IoRowsEqualReordered(this, obj, null);
/// <summary>
/// Pattern matching routes only GrafcetIoRow arguments to the IEquatable overload and returns false
/// for everything else.
/// </summary>
public sealed override bool Equals(object obj) => obj is GrafcetIoRow other && Equals(other);
}
