/*
 * Holds one trace record: an event id, a scan number, an edge id and index, an operation and kind,
 * a root id, two lists of work ids and a set of integer lists of execution and root ids. Values
 * enter once through the constructor and are read back through get-only properties that wrap
 * internal fields. Ordering and equality test the leading string and integer fields inline, then
 * pass the rest to PlantFeatures.ComparisonHelpers. Changing the field set therefore means keeping
 * those inline checks and the helpers in step.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// The CompilationMapping attribute with RecordType lets F# reflection and %A printing treat the
/// class as an F# record.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class PartTraceEvent : IEquatable<PartTraceEvent>, IStructuralEquatable, IComparable<PartTraceEvent>, IComparable, IStructuralComparable
{
    /// <summary>
    /// These fields are internal, so code elsewhere in the same assembly can read them directly.
    /// Within this class they are assigned only in the constructor.
    /// </summary>
    internal string eventIdValue;
    internal int scanValue;
    internal string edgeIdValue;
    internal int edgeIndexValue;
    internal string operationValue;
    internal string kindValue;
    internal int rootIdValue;
    internal FSharpList<string> fromWorkIdsValue;
    internal FSharpList<string> toWorkIdsValue;
    internal FSharpList<int> sourceExecIdsValue;
    internal FSharpList<int> sourceRootsValue;
    internal FSharpList<int> retainedRootsValue;
    internal FSharpList<int> mergedSubRootsValue;
    internal FSharpList<int> droppedRootsValue;
    internal FSharpList<int> droppedDescendantRootsValue;
    internal FSharpList<int> exitedRootsValue;
    internal FSharpList<int> batchExitedRootsValue;
    internal FSharpList<int> exitedDescendantRootsValue;
    internal FSharpList<int> scrappedRootsValue;

    /// <summary>
    /// Stores every argument as given, with no null checks. FSharpList is immutable, so holding the
    /// caller's lists cannot let them change this record's contents later.
    /// </summary>
    public PartTraceEvent(
        string eventId, int scan, string edgeId, int edgeIndex, string operation, string kind,
        int rootId,
        FSharpList<string> fromWorkIds, FSharpList<string> toWorkIds,
        FSharpList<int> sourceExecIds,
        FSharpList<int> sourceRoots, FSharpList<int> retainedRoots, FSharpList<int> mergedSubRoots,
        FSharpList<int> droppedRoots, FSharpList<int> droppedDescendantRoots,
        FSharpList<int> exitedRoots, FSharpList<int> batchExitedRoots, FSharpList<int> exitedDescendantRoots,
        FSharpList<int> scrappedRoots)
    {
        eventIdValue = eventId;
        scanValue = scan;
        edgeIdValue = edgeId;
        edgeIndexValue = edgeIndex;
        operationValue = operation;
        kindValue = kind;
        rootIdValue = rootId;
        fromWorkIdsValue = fromWorkIds;
        toWorkIdsValue = toWorkIds;
        sourceExecIdsValue = sourceExecIds;
        sourceRootsValue = sourceRoots;
        retainedRootsValue = retainedRoots;
        mergedSubRootsValue = mergedSubRoots;
        droppedRootsValue = droppedRoots;
        droppedDescendantRootsValue = droppedDescendantRoots;
        exitedRootsValue = exitedRoots;
        batchExitedRootsValue = batchExitedRoots;
        exitedDescendantRootsValue = exitedDescendantRoots;
        scrappedRootsValue = scrappedRoots;
    }

    public string EventId => eventIdValue;
    public int Scan => scanValue;
    public string EdgeId => edgeIdValue;
    public int EdgeIndex => edgeIndexValue;
    public string Operation => operationValue;
    public string Kind => kindValue;
    public int RootId => rootIdValue;
    public FSharpList<string> FromWorkIds => fromWorkIdsValue;
    public FSharpList<string> ToWorkIds => toWorkIdsValue;
    public FSharpList<int> SourceExecIds => sourceExecIdsValue;
    public FSharpList<int> SourceRoots => sourceRootsValue;
    public FSharpList<int> RetainedRoots => retainedRootsValue;
    public FSharpList<int> MergedSubRoots => mergedSubRootsValue;
    public FSharpList<int> DroppedRoots => droppedRootsValue;
    public FSharpList<int> DroppedDescendantRoots => droppedDescendantRootsValue;
    public FSharpList<int> ExitedRoots => exitedRootsValue;
    public FSharpList<int> BatchExitedRoots => batchExitedRootsValue;
    public FSharpList<int> ExitedDescendantRoots => exitedDescendantRootsValue;
    public FSharpList<int> ScrappedRoots => scrappedRootsValue;

    /// <summary>
    /// Builds an F# printer for the "%+A" structured format and applies it to this instance, so the
    /// text shows the record's fields in F# record layout.
    /// </summary>
    public override string ToString()
    {
        var format = new PrintfFormat<FSharpFunc<PartTraceEvent, string>, Unit, string, string, PartTraceEvent>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PartTraceEvent, string>>(format).Invoke(this);
    }

    /// <summary>
    /// Orders by ordinal event id, then scan, then ordinal edge id, and only then asks the helper.
    /// For example, ids "a" and "b" give a negative result whatever the scans are. Equal ids with
    /// scans 3 and 5 also give a negative result, from the scan step. A null argument returns 1, so
    /// null sorts first.
    /// </summary>
    public int CompareTo(PartTraceEvent obj)
    {
        if (obj == null)
        {
            return 1;
        }

        int result = string.CompareOrdinal(eventIdValue, obj.eventIdValue);
        if (result != 0)
        {
            return result;
        }

        result = scanValue.CompareTo(obj.scanValue);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(edgeIdValue, obj.edgeIdValue);
        if (result != 0)
        {
            return result;
        }

        return PlantFeatures.ComparisonHelpers.ComparePartTraceEventHeader(this, obj, null);
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException for any object that is not a PartTraceEvent. A null
        // object casts to null and reaches the branch that returns 1.
        return CompareTo((PartTraceEvent)obj);
    }

    /// <summary>
    /// Uses the same three-key order as the typed overload, but passes comp on to the helper for
    /// the remaining fields.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (PartTraceEvent)obj;
        if (other == null)
        {
            return 1;
        }

        int result = string.CompareOrdinal(eventIdValue, other.eventIdValue);
        if (result != 0)
        {
            return result;
        }

        result = scanValue.CompareTo(other.scanValue);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(edgeIdValue, other.edgeIdValue);
        if (result != 0)
        {
            return result;
        }

        return PlantFeatures.ComparisonHelpers.ComparePartTraceEventHeaderFrom(comp, this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        return PlantFeatures.ComparisonHelpers.GetPartTraceEventHashCode(comp, this, null);
    }

    /// <summary>
    /// Hashes through F#'s generic equality comparer, so plain hashing goes through the same helper
    /// as structural hashing.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks event id, scan, edge id, edge index and operation inline with ordinal and integer
    /// tests, which stop at the first mismatch. Only when all five match does it call the helper
    /// with comp.
    /// </summary>
    public bool Equals(PartTraceEvent obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }

        return string.Equals(eventIdValue, obj.eventIdValue)
            && scanValue == obj.scanValue
            && string.Equals(edgeIdValue, obj.edgeIdValue)
            && edgeIndexValue == obj.edgeIndexValue
            && string.Equals(operationValue, obj.operationValue)
            && PlantFeatures.ComparisonHelpers.PartTraceEventEqual(this, obj, comp, null);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is PartTraceEvent other && Equals(other, comp);
    }

    /// <summary>
    /// Unlike the comparer overload, this runs no inline field checks and lets the helper decide
    /// the whole comparison.
    /// </summary>
    public bool Equals(PartTraceEvent obj)
    {
        return obj != null && PlantFeatures.ComparisonHelpers.PartTraceEventsEqual(this, obj, null);
    }

    /// <summary>
    /// Null or any other type fails the pattern match and returns false before the typed Equals
    /// runs.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        return obj is PartTraceEvent other && Equals(other);
    }
}
