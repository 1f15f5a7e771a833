/*
 * Defines two immutable record classes used as export data. CpmScheduleRow carries a work id,
 * seven integer millisecond values, two flags and two strings, and EcrsTocItem carries thirteen
 * strings. Each instance is filled once by its constructor and read through getter-only
 * properties, so its hash and order stay fixed while it sits in a set, dictionary or sorted list.
 * Equality, ordering and hashing compare a few leading fields inline, in declaration order, and
 * pass the remaining work to AlarmExport.RecordComparisonHelper. ToString prints the fields
 * through F# structured formatting.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada{
/// <summary>
/// Serializable allows runtime serialization of the row. The RecordType mapping marks the class as
/// an F# record, so F# reflection and %A printing treat the mapped properties as its fields.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class CpmScheduleRow : global::System.IEquatable<global::Melronor.Export.HmiScada.CpmScheduleRow>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.HmiScada.CpmScheduleRow>, global::System.IComparable, global::System.Collections.IStructuralComparable{
/// <summary>
/// Backing fields are hidden from the debugger, so watch windows show only the public properties.
/// Because they are internal, the comparison code below reads them directly, and other code in this
/// assembly can also reach them.
/// </summary>
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string workId;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int durationMs;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int esMs;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int efMs;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int lsMs;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int lfMs;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal int totalFloatMs;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal bool isCriticalPath;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal bool isBottleneck;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string bottleneckTag;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string valueClass;
/// <summary>
/// The Field index on each property gives its position in the F# record. F# reflection orders
/// fields by this number, so the indices must follow the constructor's parameter order.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
public string WorkId
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return workId;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
public int DurationMs
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return durationMs;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
public int EsMs
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return esMs;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
public int EfMs
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return efMs;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
public int LsMs
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return lsMs;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
public int LfMs
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return lfMs;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
public int TotalFloatMs
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return totalFloatMs;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
public bool IsCriticalPath
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return isCriticalPath;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
public bool IsBottleneck
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return isBottleneck;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
public string BottleneckTag
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return bottleneckTag;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
public string ValueClass
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return valueClass;
    }
}
/// <summary>
/// Stores each argument as given, with no validation or defaulting. The DynamicDependency attribute
/// asks the trimmer to keep members of this type whenever the constructor is kept, so reflection
/// over the record, as %+A printing does, still finds them after trimming.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.DynamicDependency((global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)1632, typeof(global::Melronor.Export.HmiScada.CpmScheduleRow))]
public CpmScheduleRow(string workId, int durationMs, int esMs, int efMs, int lsMs, int lfMs, int totalFloatMs, bool isCriticalPath, bool isBottleneck, string bottleneckTag, string valueClass)
{
    this.workId = workId;
    this.durationMs = durationMs;
    this.esMs = esMs;
    this.efMs = efMs;
    this.lsMs = lsMs;
    this.lfMs = lfMs;
    this.totalFloatMs = totalFloatMs;
    this.isCriticalPath = isCriticalPath;
    this.isBottleneck = isBottleneck;
    this.bottleneckTag = bottleneckTag;
    this.valueClass = valueClass;
}
/// <summary>
/// Formats the row with the F# "%+A" specifier, which prints the record with field names and
/// values. A new PrintfFormat object is built on every call.
/// </summary>
public override string ToString()
{
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.HmiScada.CpmScheduleRow, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.HmiScada.CpmScheduleRow, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.HmiScada.CpmScheduleRow, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.HmiScada.CpmScheduleRow>("%+A")).Invoke(this);
}
/// <summary>
/// Orders rows by workId, then durationMs, then the remaining fields through
/// CompareScheduleRowRest. A null argument sorts before this row, so the method returns 1. Only the
/// sign of the result carries meaning, because the workId step returns whatever value
/// CompareOrdinal produces.
/// </summary>
public int CompareTo(global::Melronor.Export.HmiScada.CpmScheduleRow obj)
{
    if (this != null){
    if (obj != null){
        int workIdOrder;
        // CompareOrdinal compares UTF-16 code units, so "B" (66) sorts before "a" (97) and the
        // result does not depend on the current culture.
        workIdOrder = string.CompareOrdinal(workId, obj.workId);
        if (workIdOrder < 0){
            return workIdOrder;
        }
        if (workIdOrder > 0){
            return workIdOrder;
        }
        int durationOrder;
        var thisDuration = durationMs;
        var otherDuration = obj.durationMs;
        // Yields -1, 0 or 1 without subtracting, so extreme values cannot overflow. For 5 against
        // 3 it gives 1 - 0 = 1, whereas int.MinValue - 1 would wrap to int.MaxValue and flip the
        // sign.
        durationOrder = ((thisDuration > otherDuration ? 1 : 0) - (thisDuration < otherDuration ? 1 : 0));
        if (durationOrder < 0){
            return durationOrder;
        }
        if (durationOrder > 0){
            return durationOrder;
        }
        // Reached only when workId and durationMs both tie. The trailing null argument is passed
        // to the helper as it stands.
        return global::AlarmExport.RecordComparisonHelper.CompareScheduleRowRest(this, obj, null);
    }
    else {
        return 1;
    }
    }
    else {
    if (obj != null){
        return -1;
    }
    else {
        return 0;
    }
    }
}
/// <summary>
/// The cast throws InvalidCastException for an argument of another type. A null argument casts to
/// null and so compares as 1.
/// </summary>
public int CompareTo(object obj)
{
    return CompareTo((global::Melronor.Export.HmiScada.CpmScheduleRow)obj);
}
/// <summary>
/// Structural overload. The comp argument is not used by the inline steps, and it is not passed to
/// the helper either.
/// </summary>
public int CompareTo(object obj, global::System.Collections.IComparer comp)
{
    // The direct cast makes a non-row argument throw here, before any field is read.
    global::Melronor.Export.HmiScada.CpmScheduleRow other = (global::Melronor.Export.HmiScada.CpmScheduleRow)obj;
    if (this != null){
    if ((global::Melronor.Export.HmiScada.CpmScheduleRow)obj != null){
        int workIdOrder = string.CompareOrdinal(workId, other.workId);
        if (workIdOrder < 0){
            return workIdOrder;
        }
        if (workIdOrder > 0){
            return workIdOrder;
        }
        int durationOrder;
        var thisDuration = durationMs;
        var otherDuration = other.durationMs;
        durationOrder = ((thisDuration > otherDuration ? 1 : 0) - (thisDuration < otherDuration ? 1 : 0));
        if (durationOrder < 0){
            return durationOrder;
        }
        if (durationOrder > 0){
            return durationOrder;
        }
        // Uses the structural helper variant, so a sort through IStructuralComparable and a sort
        // through IComparable<T> reach different helper methods for the trailing fields.
        return global::AlarmExport.RecordComparisonHelper.CompareScheduleRowRestStructural(this, other, null);
    }
    else {
        return 1;
    }
    }
    else {
    if ((global::Melronor.Export.HmiScada.CpmScheduleRow)obj != null){
        return -1;
    }
    else {
        return 0;
    }
    }
}
/// <summary>
/// The whole hash comes from HashScheduleRow. Because comp is not forwarded, every comparer yields
/// the same hash for a given row.
/// </summary>
public int GetHashCode(global::System.Collections.IEqualityComparer comp)
{
    if (this != null){
        return global::AlarmExport.RecordComparisonHelper.HashScheduleRow(this, null);
    }
    else {
        return 0;
    }
}
/// <summary>
/// Routes through the structural hash with F#'s generic equality comparer, so both hash entry
/// points return the same value.
/// </summary>
public override int GetHashCode()
{
    return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
}
/// <summary>
/// Checks workId with ordinal, null-safe string.Equals, where two nulls count as equal. It then
/// checks durationMs and leaves the rest to EqualsScheduleRowRestStructural, stopping at the first
/// mismatch. The comp argument is not forwarded.
/// </summary>
public bool Equals(global::Melronor.Export.HmiScada.CpmScheduleRow obj, global::System.Collections.IEqualityComparer comp)
{
    if (this != null){
    if (obj != null){
        if (string.Equals(workId, obj.workId)){
            if (durationMs == obj.durationMs){
                return global::AlarmExport.RecordComparisonHelper.EqualsScheduleRowRestStructural(this, obj, null);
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
        // When this side is null, the result is true only if the argument is also null.
        return !(obj != null);
    }
}
/// <summary>
/// Uses as, so a null argument or an argument of another type gives false instead of throwing.
/// </summary>
public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
{
    global::Melronor.Export.HmiScada.CpmScheduleRow self = this;
    global::Melronor.Export.HmiScada.CpmScheduleRow other = obj as global::Melronor.Export.HmiScada.CpmScheduleRow;
    if (other != null){
        return self.Equals(other, comp);
    }
    else {
        return false;
    }
}
/// <summary>
/// Checks only workId inline and leaves every other field, durationMs included, to
/// EqualsScheduleRowRest. What this method returns for rows with the same id therefore depends
/// entirely on that helper.
/// </summary>
public bool Equals(global::Melronor.Export.HmiScada.CpmScheduleRow obj)
{
    if (this != null){
    if (obj != null){
        if (string.Equals(workId, obj.workId)){
            return global::AlarmExport.RecordComparisonHelper.EqualsScheduleRowRest(this, obj, null);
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
        return !(obj != null);
    }
}
/// <summary>
/// Sealed override that sends any row argument to the typed Equals and returns false for null or
/// other types. Together with GetHashCode, it lets rows serve as dictionary keys.
/// </summary>
public sealed override bool Equals(object obj)
{
    global::Melronor.Export.HmiScada.CpmScheduleRow other = obj as global::Melronor.Export.HmiScada.CpmScheduleRow;
    if (other != null){
        return Equals(other);
    }
    else {
        return false;
    }
}
}
/// <summary>
/// Record of thirteen strings. The attributes play the same roles as on the row type above, and
/// this class also has no setters.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class EcrsTocItem : global::System.IEquatable<global::Melronor.Export.HmiScada.EcrsTocItem>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.HmiScada.EcrsTocItem>, global::System.IComparable, global::System.Collections.IStructuralComparable{
/// <summary>
/// All thirteen fields are strings stored exactly as passed, so any of them may be null. A null
/// value compares below any non-null value in the ordinal steps, and string.Equals treats it as
/// equal only to null.
/// </summary>
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string target;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string currentValue;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string judgment;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string improvementPoint;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string evidenceData;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string formula;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string expectedEffect;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string nextBottleneck;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string prerequisitesAndRisks;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string whyNotAlternatives;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string verification;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string assumptionsAndConfidence;
[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
internal string referenceStandards;
/// <summary>
/// Field indices 0 to 12 follow the constructor's parameter order, which F# reflection and %+A
/// printing rely on.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
public string Target
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return target;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
public string CurrentValue
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return currentValue;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
public string Judgment
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return judgment;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
public string ImprovementPoint
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return improvementPoint;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
public string EvidenceData
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return evidenceData;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
public string Formula
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return formula;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
public string ExpectedEffect
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return expectedEffect;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
public string NextBottleneck
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return nextBottleneck;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
public string PrerequisitesAndRisks
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return prerequisitesAndRisks;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
public string WhyNotAlternatives
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return whyNotAlternatives;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
public string Verification
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return verification;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
public string AssumptionsAndConfidence
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return assumptionsAndConfidence;
    }
}
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
public string ReferenceStandards
{
    [global::System.Diagnostics.DebuggerNonUserCode]
    get{
        return referenceStandards;
    }
}
/// <summary>
/// Assigns each argument to its field unchanged. No argument is checked, trimmed or replaced.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.DynamicDependency((global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)1632, typeof(global::Melronor.Export.HmiScada.EcrsTocItem))]
public EcrsTocItem(string target, string currentValue, string judgment, string improvementPoint, string evidenceData, string formula, string expectedEffect, string nextBottleneck, string prerequisitesAndRisks, string whyNotAlternatives, string verification, string assumptionsAndConfidence, string referenceStandards)
{
    this.target = target;
    this.currentValue = currentValue;
    this.judgment = judgment;
    this.improvementPoint = improvementPoint;
    this.evidenceData = evidenceData;
    this.formula = formula;
    this.expectedEffect = expectedEffect;
    this.nextBottleneck = nextBottleneck;
    this.prerequisitesAndRisks = prerequisitesAndRisks;
    this.whyNotAlternatives = whyNotAlternatives;
    this.verification = verification;
    this.assumptionsAndConfidence = assumptionsAndConfidence;
    this.referenceStandards = referenceStandards;
}
/// <summary>
/// Prints all fields with F# "%+A" formatting. The format object is rebuilt on every call.
/// </summary>
public override string ToString()
{
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.HmiScada.EcrsTocItem, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.HmiScada.EcrsTocItem, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.HmiScada.EcrsTocItem, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.HmiScada.EcrsTocItem>("%+A")).Invoke(this);
}
/// <summary>
/// Orders items by target, currentValue, judgment and improvementPoint in that order, each compared
/// ordinally, and then through CompareTocItemRest. A null argument makes this item sort after it,
/// so the method returns 1.
/// </summary>
public int CompareTo(global::Melronor.Export.HmiScada.EcrsTocItem obj)
{
    if (this != null){
    if (obj != null){
        int targetOrder;
        targetOrder = string.CompareOrdinal(target, obj.target);
        if (targetOrder < 0){
            return targetOrder;
        }
        if (targetOrder > 0){
            return targetOrder;
        }
        // Reached only when the targets are ordinally equal. Each later key is consulted only
        // after every earlier key has tied.
        int currentValueOrder = string.CompareOrdinal(currentValue, obj.currentValue);
        if (currentValueOrder < 0){
            return currentValueOrder;
        }
        if (currentValueOrder > 0){
            return currentValueOrder;
        }
        int judgmentOrder = string.CompareOrdinal(judgment, obj.judgment);
        if (judgmentOrder < 0){
            return judgmentOrder;
        }
        if (judgmentOrder > 0){
            return judgmentOrder;
        }
        // A negative result returns immediately. A zero or positive result goes to
        // CompareTocItemRest as its third argument, so the helper decides the final result. For
        // example, "b" against "a" gives a positive value that reaches the helper instead of
        // returning here.
        int improvementPointOrder = string.CompareOrdinal(improvementPoint, obj.improvementPoint);
        if (improvementPointOrder < 0){
            return improvementPointOrder;
        }
        return global::AlarmExport.RecordComparisonHelper.CompareTocItemRest(this, obj, improvementPointOrder, null);
    }
    else {
        return 1;
    }
    }
    else {
    if (obj != null){
        return -1;
    }
    else {
        return 0;
    }
    }
}
/// <summary>
/// A non-item argument throws InvalidCastException. A null argument compares as 1.
/// </summary>
public int CompareTo(object obj)
{
    return CompareTo((global::Melronor.Export.HmiScada.EcrsTocItem)obj);
}
/// <summary>
/// Structural overload. It mirrors the typed CompareTo step for step, and comp is neither used nor
/// forwarded.
/// </summary>
public int CompareTo(object obj, global::System.Collections.IComparer comp)
{
    global::Melronor.Export.HmiScada.EcrsTocItem other = (global::Melronor.Export.HmiScada.EcrsTocItem)obj;
    if (this != null){
    if ((global::Melronor.Export.HmiScada.EcrsTocItem)obj != null){
        int targetOrder = string.CompareOrdinal(target, other.target);
        if (targetOrder < 0){
            return targetOrder;
        }
        if (targetOrder > 0){
            return targetOrder;
        }
        int currentValueOrder = string.CompareOrdinal(currentValue, other.currentValue);
        if (currentValueOrder < 0){
            return currentValueOrder;
        }
        if (currentValueOrder > 0){
            return currentValueOrder;
        }
        int judgmentOrder = string.CompareOrdinal(judgment, other.judgment);
        if (judgmentOrder < 0){
            return judgmentOrder;
        }
        if (judgmentOrder > 0){
            return judgmentOrder;
        }
        int improvementPointOrder = string.CompareOrdinal(improvementPoint, other.improvementPoint);
        if (improvementPointOrder < 0){
            return improvementPointOrder;
        }
        // Same hand-off as the typed overload, but through the structural helper, with
        // improvementPointOrder passed along.
        return global::AlarmExport.RecordComparisonHelper.CompareTocItemRestStructural(this, other, improvementPointOrder, null);
    }
    else {
        return 1;
    }
    }
    else {
    if ((global::Melronor.Export.HmiScada.EcrsTocItem)obj != null){
        return -1;
    }
    else {
        return 0;
    }
    }
}
/// <summary>
/// The hash comes entirely from HashTocItem, and comp is not forwarded, so any comparer gives the
/// same hash.
/// </summary>
public int GetHashCode(global::System.Collections.IEqualityComparer comp)
{
    if (this != null){
        return global::AlarmExport.RecordComparisonHelper.HashTocItem(this, null);
    }
    else {
        return 0;
    }
}
/// <summary>
/// Uses F#'s generic equality comparer, which the structural overload ignores, so both hash paths
/// agree.
/// </summary>
public override int GetHashCode()
{
    return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
}
/// <summary>
/// Checks target, currentValue, judgment and improvementPoint in order with ordinal, null-safe
/// string.Equals, stopping at the first mismatch. The remaining nine strings are left to
/// EqualsTocItemRestStructural.
/// </summary>
public bool Equals(global::Melronor.Export.HmiScada.EcrsTocItem obj, global::System.Collections.IEqualityComparer comp)
{
    if (this != null){
    if (obj != null){
        if (string.Equals(target, obj.target)){
            if (string.Equals(currentValue, obj.currentValue)){
                if (string.Equals(judgment, obj.judgment)){
                    if (string.Equals(improvementPoint, obj.improvementPoint)){
                        return global::AlarmExport.RecordComparisonHelper.EqualsTocItemRestStructural(this, obj, null);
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
        // When this side is null, the result is true only if the argument is also null.
        return !(obj != null);
    }
}
/// <summary>
/// A null argument or one of another type gives false through the as cast, without throwing.
/// </summary>
public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
{
    global::Melronor.Export.HmiScada.EcrsTocItem self = this;
    global::Melronor.Export.HmiScada.EcrsTocItem other = obj as global::Melronor.Export.HmiScada.EcrsTocItem;
    if (other != null){
        return self.Equals(other, comp);
    }
    else {
        return false;
    }
}
/// <summary>
/// Checks only target, currentValue and judgment inline before calling EqualsTocItemRest. That is
/// one field fewer than the structural overload checks inline, so improvementPoint is left to the
/// helper here.
/// </summary>
public bool Equals(global::Melronor.Export.HmiScada.EcrsTocItem obj)
{
    if (this != null){
    if (obj != null){
        if (string.Equals(target, obj.target)){
            if (string.Equals(currentValue, obj.currentValue)){
                if (string.Equals(judgment, obj.judgment)){
                    return global::AlarmExport.RecordComparisonHelper.EqualsTocItemRest(this, obj, null);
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
        return !(obj != null);
    }
}
/// <summary>
/// Sealed override that sends item arguments to the typed Equals. It returns false for null or for
/// any other type.
/// </summary>
public sealed override bool Equals(object obj)
{
    global::Melronor.Export.HmiScada.EcrsTocItem other = obj as global::Melronor.Export.HmiScada.EcrsTocItem;
    if (other != null){
        return Equals(other);
    }
    else {
        return false;
    }
}
}
}
