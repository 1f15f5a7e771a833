/*
 * Defines three record types in F# record form: a per-scan frame, a run made of a status, a
 * reason, a list of frames and a scan count, and a feed endpoint description. Each type carries
 * the full set of structural equality, hashing, ordering and formatting members. A MilsRun holds
 * MilsFrame values in its frames list, so comparing, hashing or equating a run reaches each
 * frame's own members through the F# list. Frame and endpoint ordering is partly decided by
 * FeedComparers, while run ordering is worked out field by field here. Fields are set in the
 * constructors and exposed through getter-only properties.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using PlantFeatures;

namespace Melronor.Runtime;

/// <summary>
/// Snapshot of one scan: its scan number, a time in milliseconds, a full flag, and lists of work
/// states, call states and fired edge indices.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class MilsFrame : IEquatable<MilsFrame>, IStructuralEquatable, IComparable<MilsFrame>, IComparable, IStructuralComparable
{
    /// <summary>
    /// These fields are internal, not readonly, so code in the same assembly can still write them
    /// even though the public properties only read them.
    /// </summary>
    internal int scan;
    internal int timeMs;
    internal bool full;
    internal FSharpList<MilsWorkState> works;
    internal FSharpList<MilsCallState> calls;
    internal FSharpList<int> firedEdgeIndices;

    public MilsFrame(
        int scan,
        int timeMs,
        bool full,
        FSharpList<MilsWorkState> works,
        FSharpList<MilsCallState> calls,
        FSharpList<int> firedEdgeIndices)
    {
        // The lists are stored by reference exactly as passed in.
        this.scan = scan;
        this.timeMs = timeMs;
        this.full = full;
        this.works = works;
        this.calls = calls;
        this.firedEdgeIndices = firedEdgeIndices;
    }

    public int Scan => scan;
    public int TimeMs => timeMs;
    public bool Full => full;
    public FSharpList<MilsWorkState> Works => works;
    public FSharpList<MilsCallState> Calls => calls;
    public FSharpList<int> FiredEdgeIndices => firedEdgeIndices;

    public override string ToString()
    {
        // The "%+A" format prints the record structurally with its field names. The format object
        // is rebuilt on every call.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsFrame, string>>(
            new PrintfFormat<FSharpFunc<MilsFrame, string>, Unit, string, string, MilsFrame>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by scan first, then by timeMs. A lower timeMs returns its negative result at once. An
    /// equal or higher timeMs passes its result (0 or positive) into FeedComparers.CompareFrames,
    /// which gives the final answer. A null argument returns 1, so null sorts first.
    /// </summary>
    public int CompareTo(MilsFrame obj)
    {
        if (obj == null)
            return 1;

        int result = scan.CompareTo(obj.scan);
        if (result != 0)
            return result;

        result = timeMs.CompareTo(obj.timeMs);
        if (result < 0)
            return result;

        return FeedComparers.CompareFrames(this, obj, result, null);
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object that is not a MilsFrame. A null object
    /// casts to null and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((MilsFrame)obj);
    }

    /// <summary>
    /// Follows the same steps as CompareTo(MilsFrame) but hands the caller's comparer on to
    /// FeedComparers.CompareFramesWith.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (MilsFrame)obj;
        if (other == null)
            return 1;

        int result = scan.CompareTo(other.scan);
        if (result != 0)
            return result;

        result = timeMs.CompareTo(other.timeMs);
        if (result < 0)
            return result;

        return FeedComparers.CompareFramesWith(comp, this, other, result, null);
    }

    /// <summary>
    /// Folds the fields in reverse declaration order. Each step adds the field's hash to the
    /// running value shifted left by 6 and right by 2, plus a fixed constant. Starting from 0, the
    /// first step gives -1640531527 + hash(firedEdgeIndices). The list hashes use comp, so their
    /// elements are hashed with the same comparer that equality uses.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        hash = -1640531527 + (firedEdgeIndices.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (calls.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (works.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((full ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (timeMs + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (scan + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Uses F#'s generic equality comparer, so this hash agrees with Equals(MilsFrame, comp) when
    /// that comparer is passed.
    /// </summary>
    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The ints and the bool compare directly. Each list uses its structural Equals with comp,
    /// which walks the elements in order and stops at the first field that differs.
    /// </summary>
    public bool Equals(MilsFrame obj, IEqualityComparer comp)
    {
        if (obj == null)
            return false;

        return scan == obj.scan
            && timeMs == obj.timeMs
            && full == obj.full
            && works.Equals(obj.works, comp)
            && calls.Equals(obj.calls, comp)
            && firedEdgeIndices.Equals(obj.firedEdgeIndices, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is MilsFrame other && Equals(other, comp);
    }

    /// <summary>
    /// GenericEqualityERComparer gives equivalence-relation semantics, so any floating-point values
    /// inside the lists count NaN as equal to itself.
    /// </summary>
    public bool Equals(MilsFrame obj)
    {
        if (obj == null)
            return false;

        return scan == obj.scan
            && timeMs == obj.timeMs
            && full == obj.full
            && works.Equals(obj.works, LanguagePrimitives.GenericEqualityERComparer)
            && calls.Equals(obj.calls, LanguagePrimitives.GenericEqualityERComparer)
            && firedEdgeIndices.Equals(obj.firedEdgeIndices, LanguagePrimitives.GenericEqualityERComparer);
    }

    /// <summary>
    /// The is pattern rejects null and other types before the typed Equals runs, so this never
    /// throws.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is MilsFrame other && Equals(other);
    }
}

/// <summary>
/// Outcome of a run: status text, reason text, the frames collected and the number of scans
/// executed.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class MilsRun : IEquatable<MilsRun>, IStructuralEquatable, IComparable<MilsRun>, IComparable, IStructuralComparable
{
    internal string status;
    internal string reason;
    internal FSharpList<MilsFrame> frames;
    internal int scansExecuted;

    public MilsRun(
        string status,
        string reason,
        FSharpList<MilsFrame> frames,
        int scansExecuted)
    {
        this.status = status;
        this.reason = reason;
        this.frames = frames;
        this.scansExecuted = scansExecuted;
    }

    public string Status => status;
    public string Reason => reason;
    public FSharpList<MilsFrame> Frames => frames;
    public int ScansExecuted => scansExecuted;

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsRun, string>>(
            new PrintfFormat<FSharpFunc<MilsRun, string>, Unit, string, string, MilsRun>("%+A")).Invoke(this);
    }

    /// <summary>
    /// The typed and untyped overloads all end in the private CompareTo(MilsRun, IComparer). This
    /// one supplies GenericComparer as the default comparer.
    /// </summary>
    public int CompareTo(MilsRun obj)
    {
        return CompareTo(obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((MilsRun)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((MilsRun)obj, comp);
    }

    /// <summary>
    /// Compares fields in order and stops at the first difference: status, then reason, then
    /// frames, then scansExecuted. The strings compare ordinally by character code, and a null
    /// string sorts before any string. For example, "Done" against "done" compares 'D' (68) with
    /// 'd' (100), so the result is negative whatever the later fields hold. Frames compare element
    /// by element through each MilsFrame's own comparison.
    /// </summary>
    private int CompareTo(MilsRun other, IComparer comp)
    {
        if (other == null)
            return 1;

        int result = string.CompareOrdinal(status, other.status);
        if (result != 0)
            return result;

        result = string.CompareOrdinal(reason, other.reason);
        if (result != 0)
            return result;

        result = frames.CompareTo(other.frames, comp);
        if (result != 0)
            return result;

        return scansExecuted.CompareTo(other.scansExecuted);
    }

    /// <summary>
    /// Uses the same mixing as MilsFrame. With scansExecuted = 3 the first step gives -1640531524.
    /// Null strings contribute 0. The strings hash with their own GetHashCode rather than comp.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        hash = -1640531527 + (scansExecuted + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (frames.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((reason == null ? 0 : reason.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((status == null ? 0 : status.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(MilsRun obj, IEqualityComparer comp)
    {
        if (obj == null)
            return false;

        // Static string.Equals compares ordinally and treats two nulls as equal.
        return string.Equals(status, obj.status)
            && string.Equals(reason, obj.reason)
            && frames.Equals(obj.frames, comp)
            && scansExecuted == obj.scansExecuted;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is MilsRun other && Equals(other, comp);
    }

    public bool Equals(MilsRun obj)
    {
        if (obj == null)
            return false;

        // Frames are compared with the ER comparer, which in turn reaches each MilsFrame's
        // structural equality.
        return string.Equals(status, obj.status)
            && string.Equals(reason, obj.reason)
            && frames.Equals(obj.frames, LanguagePrimitives.GenericEqualityERComparer)
            && scansExecuted == obj.scansExecuted;
    }

    public override bool Equals(object obj)
    {
        return obj is MilsRun other && Equals(other);
    }
}

/// <summary>
/// Describes a feed endpoint: an API name, a command work id, the observed work ids, a self-looping
/// flag and a command label.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class MilsFeedApi : IEquatable<MilsFeedApi>, IStructuralEquatable, IComparable<MilsFeedApi>, IComparable, IStructuralComparable
{
    internal string apiName;
    internal string commandWorkId;
    internal FSharpList<string> observeWorkIds;
    internal bool selfLooping;
    internal string commandLabel;

    public MilsFeedApi(
        string apiName,
        string commandWorkId,
        FSharpList<string> observeWorkIds,
        bool selfLooping,
        string commandLabel)
    {
        this.apiName = apiName;
        this.commandWorkId = commandWorkId;
        this.observeWorkIds = observeWorkIds;
        this.selfLooping = selfLooping;
        this.commandLabel = commandLabel;
    }

    public string ApiName => apiName;
    public string CommandWorkId => commandWorkId;
    public FSharpList<string> ObserveWorkIds => observeWorkIds;
    public bool SelfLooping => selfLooping;
    public string CommandLabel => commandLabel;

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsFeedApi, string>>(
            new PrintfFormat<FSharpFunc<MilsFeedApi, string>, Unit, string, string, MilsFeedApi>("%+A")).Invoke(this);
    }

    /// <summary>
    /// After the null check, FeedComparers.CompareFeedEndpoints alone decides the order.
    /// </summary>
    public int CompareTo(MilsFeedApi obj)
    {
        if (obj == null)
            return 1;

        return FeedComparers.CompareFeedEndpoints(this, obj, null);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((MilsFeedApi)obj);
    }

    /// <summary>
    /// A null or failed-to-match object is handled as in the other overloads. A non-MilsFeedApi
    /// throws on the cast, and a null returns 1.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (MilsFeedApi)obj;
        if (other == null)
            return 1;

        return FeedComparers.CompareFeedEndpointsWith(comp, this, other, null);
    }

    /// <summary>
    /// Folds commandLabel, selfLooping, observeWorkIds, commandWorkId and apiName, in that order,
    /// with the same shift-and-add steps. A true flag adds 1 and false adds 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        hash = -1640531527 + ((commandLabel == null ? 0 : commandLabel.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((selfLooping ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (observeWorkIds.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((commandWorkId == null ? 0 : commandWorkId.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((apiName == null ? 0 : apiName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// All five fields must match. The strings are compared ordinally, and the id list is compared
    /// element by element with comp.
    /// </summary>
    public bool Equals(MilsFeedApi obj, IEqualityComparer comp)
    {
        if (obj == null)
            return false;

        return string.Equals(apiName, obj.apiName)
            && string.Equals(commandWorkId, obj.commandWorkId)
            && observeWorkIds.Equals(obj.observeWorkIds, comp)
            && selfLooping == obj.selfLooping
            && string.Equals(commandLabel, obj.commandLabel);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is MilsFeedApi other && Equals(other, comp);
    }

    /// <summary>
    /// Same checks as above, but observeWorkIds is compared with the ER comparer instead of a
    /// caller-supplied one.
    /// </summary>
    public bool Equals(MilsFeedApi obj)
    {
        if (obj == null)
            return false;

        return string.Equals(apiName, obj.apiName)
            && string.Equals(commandWorkId, obj.commandWorkId)
            && observeWorkIds.Equals(obj.observeWorkIds, LanguagePrimitives.GenericEqualityERComparer)
            && selfLooping == obj.selfLooping
            && string.Equals(commandLabel, obj.commandLabel);
    }

    public override bool Equals(object obj)
    {
        return obj is MilsFeedApi other && Equals(other);
    }
}
