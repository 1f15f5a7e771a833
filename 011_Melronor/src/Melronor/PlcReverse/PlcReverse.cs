/*
 * Three immutable record types: a timestamped tag/value event, the outcome of ingesting one log
 * (source file, event list, a pair of millisecond values and a tag count), and a station spec with
 * identity fields, jigs, cycle time and a list of steps. Each type's constructor sets internal
 * fields once, and read-only properties expose them. Equality, hashing and ordering all work field
 * by field. TimedEvent compares timestamp, then tag, then value. The other two types compare their
 * leading strings ordinally here and hand the remaining fields to ComparisonHelpers, so their full
 * ordering also depends on that helper.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse;

/// <summary>
/// Timestamped tag value event.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
[Serializable]
public sealed class TimedEvent : IEquatable<TimedEvent>, IComparable<TimedEvent>, IComparable, IStructuralEquatable, IStructuralComparable
{
    /// <summary>
    /// Backing fields are internal and have no setters. They are assigned only in the constructor,
    /// so an instance never changes after creation and its hash stays stable while it sits in a set
    /// or dictionary key.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long RawTimestampMs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string RawTagName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string RawValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public long TimestampMs
    {
        [DebuggerNonUserCode]
        get => RawTimestampMs;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string TagName
    {
        [DebuggerNonUserCode]
        get => RawTagName;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Value
    {
        [DebuggerNonUserCode]
        get => RawValue;
    }

    /// <summary>
    /// The dynamic dependency tells the trimmer to keep all fields and properties of TimedEvent
    /// whenever this constructor survives. Reflection-driven consumers such as the %+A printer
    /// below still see them after trimming.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TimedEvent))]
    public TimedEvent(long timestampMs, string tagName, string value)
    {
        RawTimestampMs = timestampMs;
        RawTagName = tagName;
        RawValue = value;
    }

    /// <summary>
    /// Formats the instance with FSharp.Core's %+A structured printer, which lists the record's
    /// fields by name.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TimedEvent, string>>(new PrintfFormat<FSharpFunc<TimedEvent, string>, Unit, string, string, TimedEvent>("%+A")).Invoke(this);

    /// <summary>
    /// Ordering is lexicographic: timestamp first, then tag name, then value. The strings use
    /// ordinal comparison, so the result does not depend on culture.
    /// </summary>
    public int CompareTo(TimedEvent obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                long left = RawTimestampMs;
                long right = obj.RawTimestampMs;
                // Builds a -1/0/1 sign from two boolean tests rather than subtracting the longs,
                // which could overflow and truncate when cast to int. For example, left 5 and
                // right 9 give 0 - 1 = -1.
                int byTime = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                if (byTime != 0)
                    return byTime;
                int byTag = string.CompareOrdinal(RawTagName, obj.RawTagName);
                if (byTag != 0)
                    return byTag;
                return string.CompareOrdinal(RawValue, obj.RawValue);
            }
            // A non-null instance sorts after a null argument.
            return 1;
        }
        return obj != null ? -1 : 0;
    }

    /// <summary>
    /// The cast throws InvalidCastException for an argument of another type. A null argument casts
    /// to null and yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((TimedEvent)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        // Same ordering as the typed overload. The comparer argument is not consulted, because
        // every field here is a primitive or a string.
        var y = (TimedEvent)obj;
        if (this != null)
        {
            if (y != null)
            {
                long left = RawTimestampMs;
                long right = y.RawTimestampMs;
                int byTime = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                if (byTime != 0)
                    return byTime;
                int byTag = string.CompareOrdinal(RawTagName, y.RawTagName);
                if (byTag != 0)
                    return byTag;
                return string.CompareOrdinal(RawValue, y.RawValue);
            }
            return 1;
        }
        return y != null ? -1 : 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            // Starting from 0, each step computes hash = C + (fieldHash + (hash << 6) + (hash >>
            // 2)). Fields go in reverse declaration order, Value then TagName then timestamp, and
            // a null string contributes 0.
            int hash = 0;
            hash = -1640531527 + ((RawValue == null ? 0 : RawValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((RawTagName == null ? 0 : RawTagName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            long ts = RawTimestampMs;
            // The 64-bit timestamp is folded to 32 bits by XORing its low and high halves. For
            // example, 0x1_00000002 gives 2 ^ 1 = 3.
            hash = -1640531527 + (((int)ts ^ (int)(ts >> 32)) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        return 0;
    }

    /// <summary>
    /// Delegates to the structural overload with F#'s generic equality comparer, so both hashing
    /// paths give the same value.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(TimedEvent obj, IEqualityComparer comp)
    {
        // Equal only when the other instance is non-null and the timestamp, tag and value all
        // match. string.Equals here is ordinal and treats two nulls as equal.
        if (this != null)
            return obj != null && TimestampMs == obj.TimestampMs ? string.Equals(TagName, obj.TagName) ? string.Equals(Value, obj.Value) : false : false;
        return obj == null;
    }

    /// <summary>
    /// Any argument that is not a TimedEvent, including null, gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => obj is TimedEvent obj1 && Equals(obj1, comp);

    public bool Equals(TimedEvent obj) => this != null ? obj != null && TimestampMs == obj.TimestampMs ? string.Equals(TagName, obj.TagName) ? string.Equals(Value, obj.Value) : false : false : obj == null;

    /// <summary>
    /// Type-checks the argument and then reuses the typed equality above.
    /// </summary>
    public sealed override bool Equals(object obj) => obj is TimedEvent obj1 && Equals(obj1);
}

/// <summary>
/// Result of ingesting a log.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
[Serializable]
public sealed class LogIngestResult : IEquatable<LogIngestResult>, IComparable<LogIngestResult>, IComparable, IStructuralEquatable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string RawSourceFile;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<TimedEvent> RawEvents;

    /// <summary>
    /// Item1 and Item2 are read directly by hashing and equality, so this tuple must be non-null
    /// for those calls to work.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Tuple<long, long> RawTimeRangeMs;

    /// <summary>
    /// The count is stored as passed in. Nothing here derives it from Events.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int RawUniqueTags;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string SourceFile
    {
        [DebuggerNonUserCode]
        get => RawSourceFile;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpList<TimedEvent> Events
    {
        [DebuggerNonUserCode]
        get => RawEvents;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public Tuple<long, long> TimeRangeMs
    {
        [DebuggerNonUserCode]
        get => RawTimeRangeMs;
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int UniqueTags
    {
        [DebuggerNonUserCode]
        get => RawUniqueTags;
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LogIngestResult))]
    public LogIngestResult(string sourceFile, FSharpList<TimedEvent> events, Tuple<long, long> timeRangeMs, int uniqueTags)
    {
        RawSourceFile = sourceFile;
        // The events list is held by reference as supplied. Hashing calls methods on it, so it is
        // expected to be non-null.
        RawEvents = events;
        RawTimeRangeMs = timeRangeMs;
        RawUniqueTags = uniqueTags;
    }

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LogIngestResult, string>>(new PrintfFormat<FSharpFunc<LogIngestResult, string>, Unit, string, string, LogIngestResult>("%+A")).Invoke(this);

    public int CompareTo(LogIngestResult obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Orders by source file name (ordinal) first. On a tie, ComparisonHelpers decides
                // using the remaining fields.
                int bySource = string.CompareOrdinal(RawSourceFile, obj.RawSourceFile);
                if (bySource != 0)
                    return bySource;
                return ComparisonHelpers.CompareLogIngestOutcome(this, obj, null);
            }
            return 1;
        }
        return obj != null ? -1 : 0;
    }

    public int CompareTo(object obj) => CompareTo((LogIngestResult)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        // The cast rejects other types with InvalidCastException. The comparer is forwarded to the
        // helper for the tie-break on the remaining fields.
        var y = (LogIngestResult)obj;
        if (this != null)
        {
            if (y != null)
            {
                int bySource = string.CompareOrdinal(RawSourceFile, y.RawSourceFile);
                if (bySource != 0)
                    return bySource;
                return ComparisonHelpers.CompareLogIngestOutcomeWithComparer(comp, this, y, null);
            }
            return 1;
        }
        return y != null ? -1 : 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int hash = 0;
            // Combines fields in the order UniqueTags, time range, events list, source file, using
            // the same mixing step as TimedEvent.
            hash = -1640531527 + (RawUniqueTags + ((hash << 6) + (hash >> 2)));
            long first = RawTimeRangeMs.Item1;
            long second = RawTimeRangeMs.Item2;
            int firstHash = (int)first ^ (int)(first >> 32);
            // Each long in the range is folded to int by XORing its halves. The first is
            // multiplied by 33 through (h << 5) + h and XORed with the second. For example, range
            // (1, 2) gives 33 ^ 2 = 35 before mixing.
            hash = -1640531527 + ((((firstHash << 5) + firstHash) ^ ((int)second ^ (int)(second >> 32))) + ((hash << 6) + (hash >> 2)));
            // Hashes the list structurally with the supplied comparer, so equal event sequences
            // hash alike.
            hash = -1640531527 + (RawEvents.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((RawSourceFile == null ? 0 : RawSourceFile.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        return 0;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(LogIngestResult obj, IEqualityComparer comp)
    {
        if (this != null)
            return obj != null && string.Equals(SourceFile, obj.SourceFile) ? Events.Equals(obj.Events, comp) ? TimeRangeMs.Item1 == obj.TimeRangeMs.Item1 & TimeRangeMs.Item2 == obj.TimeRangeMs.Item2 && UniqueTags == obj.UniqueTags : false : false;
        return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp) => obj is LogIngestResult obj1 && Equals(obj1, comp);

    /// <summary>
    /// The comparer-free form uses F# generic ER equality for the list and the tuple, so elements
    /// are compared by value rather than by reference.
    /// </summary>
    public bool Equals(LogIngestResult obj) => this != null ? obj != null && string.Equals(SourceFile, obj.SourceFile) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Events, obj.Events) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(TimeRangeMs, obj.TimeRangeMs) ? UniqueTags == obj.UniqueTags : false : false : false : obj == null;

    public sealed override bool Equals(object obj) => obj is LogIngestResult obj1 && Equals(obj1);
}

/// <summary>
/// Per-station spec: identity, cycle data, step sequence.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
[Serializable]
public sealed class StationSpec : IEquatable<StationSpec>, IComparable<StationSpec>, IComparable, IStructuralEquatable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string RawStationNo;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string RawName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string RawCarType;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string RawPartNo;

    /// <summary>
    /// The jig list is compared and hashed element by element along with the rest of the spec.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> RawJigs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int RawCycleTimeSec;

    /// <summary>
    /// Steps are kept in the order supplied. Equality compares the lists position by position, so
    /// the same steps in a different order are unequal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<StepSpec> RawSteps;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string StationNo
    {
        [DebuggerNonUserCode]
        get => RawStationNo;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Name
    {
        [DebuggerNonUserCode]
        get => RawName;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string CarType
    {
        [DebuggerNonUserCode]
        get => RawCarType;
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string PartNo
    {
        [DebuggerNonUserCode]
        get => RawPartNo;
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<string> Jigs
    {
        [DebuggerNonUserCode]
        get => RawJigs;
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public int CycleTimeSec
    {
        [DebuggerNonUserCode]
        get => RawCycleTimeSec;
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpList<StepSpec> Steps
    {
        [DebuggerNonUserCode]
        get => RawSteps;
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StationSpec))]
    public StationSpec(
        string stationNo,
        string name,
        string carType,
        string partNo,
        FSharpList<string> jigs,
        int cycleTimeSec,
        FSharpList<StepSpec> steps)
    {
        RawStationNo = stationNo;
        RawName = name;
        RawCarType = carType;
        RawPartNo = partNo;
        RawJigs = jigs;
        RawCycleTimeSec = cycleTimeSec;
        RawSteps = steps;
    }

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StationSpec, string>>(new PrintfFormat<FSharpFunc<StationSpec, string>, Unit, string, string, StationSpec>("%+A")).Invoke(this);

    public int CompareTo(StationSpec obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Compares StationNo, then Name, then CarType, all ordinally. A nonzero result
                // from either of the first two decides the order at once.
                int byStation = string.CompareOrdinal(RawStationNo, obj.RawStationNo);
                if (byStation != 0)
                    return byStation;
                int byName = string.CompareOrdinal(RawName, obj.RawName);
                if (byName != 0)
                    return byName;
                int byCarType = string.CompareOrdinal(RawCarType, obj.RawCarType);
                // Only a negative CarType result returns here. Zero or positive is handed,
                // together with both specs, to ComparisonHelpers, which produces the final result.
                if (byCarType < 0)
                    return byCarType;
                return ComparisonHelpers.CompareStationDefinition(this, obj, byCarType, null);
            }
            return 1;
        }
        return obj != null ? -1 : 0;
    }

    public int CompareTo(object obj) => CompareTo((StationSpec)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        var y = (StationSpec)obj;
        if (this != null)
        {
            if (y != null)
            {
                int byStation = string.CompareOrdinal(RawStationNo, y.RawStationNo);
                if (byStation != 0)
                    return byStation;
                int byName = string.CompareOrdinal(RawName, y.RawName);
                if (byName != 0)
                    return byName;
                int byCarType = string.CompareOrdinal(RawCarType, y.RawCarType);
                if (byCarType < 0)
                    return byCarType;
                // Same sequence as the typed CompareTo, but the caller's comparer is forwarded to
                // the helper.
                return ComparisonHelpers.CompareStationDefinitionWithComparer(comp, this, y, byCarType, null);
            }
            return 1;
        }
        return y != null ? -1 : 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
            return ComparisonHelpers.GetStationDefinitionHash(comp, this, null);
        return 0;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(StationSpec obj, IEqualityComparer comp)
    {
        // Compares all seven fields in declaration order and stops at the first mismatch. Strings
        // are compared ordinally, Jigs and Steps structurally with the given comparer, and
        // CycleTimeSec as an int.
        if (this != null)
            return obj != null && string.Equals(StationNo, obj.StationNo) ? string.Equals(Name, obj.Name) ? string.Equals(CarType, obj.CarType) ? string.Equals(PartNo, obj.PartNo) ? Jigs.Equals(obj.Jigs, comp) ? CycleTimeSec == obj.CycleTimeSec ? Steps.Equals(obj.Steps, comp) : false : false : false : false : false : false;
        return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp) => obj is StationSpec obj1 && Equals(obj1, comp);

    /// <summary>
    /// Same field sequence, with F# generic ER equality standing in for the comparer on the two
    /// lists.
    /// </summary>
    public bool Equals(StationSpec obj) => this != null ? obj != null && string.Equals(StationNo, obj.StationNo) ? string.Equals(Name, obj.Name) ? string.Equals(CarType, obj.CarType) ? string.Equals(PartNo, obj.PartNo) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Jigs, obj.Jigs) ? CycleTimeSec == obj.CycleTimeSec ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Steps, obj.Steps) : false : false : false : false : false : false : obj == null;

    public sealed override bool Equals(object obj) => obj is StationSpec obj1 && Equals(obj1);
}
