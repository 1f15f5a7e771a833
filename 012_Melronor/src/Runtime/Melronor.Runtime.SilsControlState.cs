/*
 * Defines three immutable record types for a simulated control run: a full control state, a commit
 * that pairs that state with a scan snapshot and an optional fault, and a flat journal event.
 * SilsControlState bundles a ScanState with string-keyed maps, an optional lifecycle state, and
 * lists of lifecycle events and command receipts. Its ordering, equality and hashing are delegated
 * to SilsComparisonHelpers. SilsControlCommit and SilsJournalEvent compare, hash and test equality
 * field by field in declared order, so the first differing field decides the result. Every field
 * is set once by the constructor, and the public surface exposes only getters.
 */
namespace Melronor.Runtime;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Concurrent;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Reflection;
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Ir;
using PlantFeatures;

/// <summary>
/// Holds one snapshot of control bookkeeping: the scan kernel state, five string-keyed maps, an
/// optional lifecycle state, and two lifecycle lists. Nothing in this class reads these values back
/// beyond the getters. Comparison, equality and hashing are handed to SilsComparisonHelpers, and
/// each of those calls passes null as its final argument.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SilsControlState : IEquatable<SilsControlState>, IStructuralEquatable, IComparable<SilsControlState>, IComparable, IStructuralComparable {
    /// <summary>
    /// Backing fields are hidden from the debugger so it shows the public properties instead.
    /// Because they are internal, code in the same assembly can read them directly, as Equals does
    /// with KernelState.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScanState KernelState;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, SilsCallReceipt> CallReceipts;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, bool> PreviousRawFlags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, Tuple<long, int>> StartTimes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, PlantValue> OutputValues;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, SilsWriter> WriterMap;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<SilsCallLifecycle.State> LifecycleState;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<SilsCallLifecycle.Event> LifecycleEventList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<SilsCallLifecycle.CommandReceipt> LifecycleReceiptList;
    /// <summary>
    /// The Field index gives each property's position, 0 through 8. F# reflection and the %+A
    /// printer in ToString use these positions to list the record's fields in order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public ScanState Kernel {
        [DebuggerNonUserCode]
        get {
            return this.KernelState;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpMap<string, SilsCallReceipt> Calls {
        [DebuggerNonUserCode]
        get {
            return this.CallReceipts;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpMap<string, bool> PreviousRaw {
        [DebuggerNonUserCode]
        get {
            return this.PreviousRawFlags;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpMap<string, Tuple<long, int>> StartedAt {
        [DebuggerNonUserCode]
        get {
            return this.StartTimes;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpMap<string, PlantValue> Outputs {
        [DebuggerNonUserCode]
        get {
            return this.OutputValues;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpMap<string, SilsWriter> Writers {
        [DebuggerNonUserCode]
        get {
            return this.WriterMap;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpOption<SilsCallLifecycle.State> Lifecycle {
        [DebuggerNonUserCode]
        get {
            return this.LifecycleState;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpList<SilsCallLifecycle.Event> LifecycleEvents {
        [DebuggerNonUserCode]
        get {
            return this.LifecycleEventList;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpList<SilsCallLifecycle.CommandReceipt> LifecycleReceipts {
        [DebuggerNonUserCode]
        get {
            return this.LifecycleReceiptList;
        }
    }
    /// <summary>
    /// DynamicDependency keeps all fields and properties of the type alive under trimming, because
    /// ToString and F# reflection reach them only through reflection.
    /// </summary>
    [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsControlState))]
    public SilsControlState(ScanState kernel, FSharpMap<string, SilsCallReceipt> calls, FSharpMap<string, bool> previousRaw, FSharpMap<string, Tuple<long, int>> startedAt, FSharpMap<string, PlantValue> outputs, FSharpMap<string, SilsWriter> writers, FSharpOption<SilsCallLifecycle.State> lifecycle, FSharpList<SilsCallLifecycle.Event> lifecycleEvents, FSharpList<SilsCallLifecycle.CommandReceipt> lifecycleReceipts) {
        this.KernelState = kernel;
        this.CallReceipts = calls;
        this.PreviousRawFlags = previousRaw;
        this.StartTimes = startedAt;
        this.OutputValues = outputs;
        this.WriterMap = writers;
        this.LifecycleState = lifecycle;
        this.LifecycleEventList = lifecycleEvents;
        this.LifecycleReceiptList = lifecycleReceipts;
    }
    /// <summary>
    /// Formats with %+A, which walks every field by reflection, including the nested maps and
    /// lists, so the text can be long for a large state.
    /// </summary>
    public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsControlState, string>>(new PrintfFormat<FSharpFunc<SilsControlState, string>, Unit, string, string, SilsControlState>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Null handling orders null before any instance: null against null gives 0, null against an
    /// instance gives -1, and an instance against null gives 1. Only two non-null states reach the
    /// helper.
    /// </summary>
    public int CompareTo(SilsControlState obj) {
        SilsControlState thisobj = this;
        if ((object)thisobj == null) {
            if ((object)obj == null) {
                return 0;
            }
            else {
                return -1;
            }
        }
        else if ((object)obj == null) {
            return 1;
        }
        else {
            return SilsComparisonHelpers.CompareControlStates(thisobj, obj, null);
        }
    }
    /// <summary>
    /// The cast throws InvalidCastException for an argument of another type. A null argument passes
    /// the cast and, by the typed overload's rules, compares as 1.
    /// </summary>
    public int CompareTo(object obj) {
        return CompareTo((SilsControlState)obj);
    }
    /// <summary>
    /// Follows the same null ordering as the typed overload, but passes the caller's comparer
    /// through to the helper so nested values are compared with it.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
        SilsControlState thisobj = this;
        SilsControlState objTyped = (SilsControlState)obj;
        if ((object)thisobj == null) {
            if ((object)objTyped == null) {
                return 0;
            }
            else {
                return -1;
            }
        }
        else if ((object)objTyped == null) {
            return 1;
        }
        else {
            return SilsComparisonHelpers.CompareControlStatesWith(comp, thisobj, objTyped, null);
        }
    }
    /// <summary>
    /// A null receiver hashes to 0. Otherwise the whole state is hashed by the helper with the
    /// given comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        SilsControlState thisobj = this;
        if ((object)thisobj == null) {
            return 0;
        }
        else {
            return SilsComparisonHelpers.HashControlState(comp, thisobj, null);
        }
    }
    /// <summary>
    /// Hashes with LanguagePrimitives.GenericEqualityComparer, the comparer F# structural equality
    /// uses by default.
    /// </summary>
    public sealed override int GetHashCode() {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Two nulls are equal, and null against an instance is unequal.
    /// </summary>
    public bool Equals(SilsControlState obj, IEqualityComparer comp) {
        SilsControlState thisobj = this;
        if ((object)thisobj == null) {
            return (object)obj == null;
        }
        else if ((object)obj == null) {
            return false;
        }
        else {
            // The kernel states are compared first. Only when they match does the helper compare
            // the remaining fields, so a kernel difference returns false without touching the
            // maps.
            return thisobj.KernelState.Equals(obj.KernelState, comp) ? SilsComparisonHelpers.EqualControlStatesWith(thisobj, obj, comp, null) : false;
        }
    }
    /// <summary>
    /// The is test is false for null as well as for other types, so both return false before the
    /// typed overload runs.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
        SilsControlState thisobj = this;
        if (!(obj is SilsControlState)) {
            return false;
        }
        else {
            return thisobj.Equals((SilsControlState)obj, comp);
        }
    }
    /// <summary>
    /// Unlike the comparer overload, this one gives obj straight to the helper after checking only
    /// the receiver, so the helper receives obj even when it is null.
    /// </summary>
    public bool Equals(SilsControlState obj) {
        SilsControlState thisobj = this;
        if ((object)thisobj == null) {
            return (object)obj == null;
        }
        else {
            return SilsComparisonHelpers.EqualControlStates(thisobj, obj, null);
        }
    }
    /// <summary>
    /// Any argument that is null or not a SilsControlState is unequal to this instance.
    /// </summary>
    public sealed override bool Equals(object obj) {
        return (obj is SilsControlState) ? this.Equals((SilsControlState)obj) : false;
    }
}

/// <summary>
/// Records the outcome of committing a control state: the new state, the scan snapshot taken with
/// it, and an optional fault message. Ordering compares these three fields in that order.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SilsControlCommit : IEquatable<SilsControlCommit>, IStructuralEquatable, IComparable<SilsControlCommit>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SilsControlState ControlState;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScanSnapshot SnapshotData;
    /// <summary>
    /// None, held as null, means the commit carried no fault. Some wraps the fault message.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> FaultMessage;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public SilsControlState State {
        [DebuggerNonUserCode]
        get {
            return this.ControlState;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public ScanSnapshot Snapshot {
        [DebuggerNonUserCode]
        get {
            return this.SnapshotData;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpOption<string> Fault {
        [DebuggerNonUserCode]
        get {
            return this.FaultMessage;
        }
    }
    [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsControlCommit))]
    public SilsControlCommit(SilsControlState state, ScanSnapshot snapshot, FSharpOption<string> fault) {
        this.ControlState = state;
        this.SnapshotData = snapshot;
        this.FaultMessage = fault;
    }
    public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsControlCommit, string>>(new PrintfFormat<FSharpFunc<SilsControlCommit, string>, Unit, string, string, SilsControlCommit>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Ordering is lexicographic: state first, then snapshot, then fault. For example, two commits
    /// with equal state and equal snapshot, one with fault None and one with Some "x", compare as
    /// -1, because F# option comparison places None before Some.
    /// </summary>
    public int CompareTo(SilsControlCommit obj) {
        SilsControlCommit thisobj = this;
        if ((object)thisobj == null) {
            if ((object)obj == null) {
                return 0;
            }
            else {
                return -1;
            }
        }
        else if ((object)obj == null) {
            return 1;
        }
        else {
            // GenericComparer reaches SilsControlState through its comparison interfaces, so this
            // step uses SilsControlState's own ordering.
            int num = LanguagePrimitives.GenericComparer.Compare(thisobj.ControlState, obj.ControlState);
            if (num != 0) {
                return num;
            }
            else {
                int num2 = LanguagePrimitives.GenericComparer.Compare(thisobj.SnapshotData, obj.SnapshotData);
                if (num2 != 0) {
                    return num2;
                }
                else {
                    // The fault is compared last and only breaks ties. Two commits that differ
                    // only in fault text order by ordinal string comparison of the messages.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, thisobj.FaultMessage, obj.FaultMessage);
                }
            }
        }
    }
    /// <summary>
    /// The cast throws for an argument of another type. A null argument compares as 1.
    /// </summary>
    public int CompareTo(object obj) {
        return CompareTo((SilsControlCommit)obj);
    }
    /// <summary>
    /// Uses the same lexicographic order as the typed overload, but passes the caller's comparer
    /// into each field's comparison.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
        SilsControlCommit thisobj = this;
        SilsControlCommit objTyped = (SilsControlCommit)obj;
        if ((object)thisobj == null) {
            if ((object)objTyped == null) {
                return 0;
            }
            else {
                return -1;
            }
        }
        else if ((object)objTyped == null) {
            return 1;
        }
        else {
            // Calls CompareTo directly on the receiver's state, so this step expects that state to
            // be non-null.
            int num = thisobj.ControlState.CompareTo((object)objTyped.ControlState, comp);
            if (num != 0) {
                return num;
            }
            else {
                int num2 = thisobj.SnapshotData.CompareTo((object)objTyped.SnapshotData, comp);
                if (num2 != 0) {
                    return num2;
                }
                else {
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisobj.FaultMessage, objTyped.FaultMessage);
                }
            }
        }
    }
    /// <summary>
    /// A null receiver hashes to 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        SilsControlCommit thisobj = this;
        if ((object)thisobj == null) {
            return 0;
        }
        else {
            // The hash folds the fields in reverse declared order: fault, then snapshot, then
            // state. Each step computes num = -1640531527 + (fieldHash + (num << 6) + (num >> 2)).
            // Starting from num = 0, both shifts are 0, so the first step gives -1640531527 +
            // hash(fault). The order of the steps affects the result, so swapping two lines
            // changes every hash.
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, thisobj.FaultMessage) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (thisobj.SnapshotData.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (thisobj.ControlState.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            return num;
        }
    }
    /// <summary>
    /// Uses the F# generic equality comparer, the same one the comparer-based Equals receives by
    /// default.
    /// </summary>
    public sealed override int GetHashCode() {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Two nulls are equal, and null against an instance is unequal. Otherwise the fields are
    /// checked in order (state, snapshot, fault), stopping at the first mismatch.
    /// </summary>
    public bool Equals(SilsControlCommit obj, IEqualityComparer comp) {
        SilsControlCommit thisobj = this;
        if ((object)thisobj == null) {
            return (object)obj == null;
        }
        else if ((object)obj == null) {
            return false;
        }
        else {
            return thisobj.ControlState.Equals(obj.ControlState, comp) ? (thisobj.SnapshotData.Equals(obj.SnapshotData, comp) ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, thisobj.FaultMessage, obj.FaultMessage) : false) : false;
        }
    }
    public bool Equals(object obj, IEqualityComparer comp) {
        SilsControlCommit thisobj = this;
        if (!(obj is SilsControlCommit)) {
            return false;
        }
        else {
            return thisobj.Equals((SilsControlCommit)obj, comp);
        }
    }
    /// <summary>
    /// Same field order as the comparer overload, but without a comparer. The fault is checked with
    /// ER equality, which differs from the comparer form only for floating NaN values, so for a
    /// string option the two agree.
    /// </summary>
    public bool Equals(SilsControlCommit obj) {
        SilsControlCommit thisobj = this;
        if ((object)thisobj == null) {
            return (object)obj == null;
        }
        else if ((object)obj == null) {
            return false;
        }
        else {
            return thisobj.ControlState.Equals(obj.ControlState) ? (thisobj.SnapshotData.Equals(obj.SnapshotData) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(thisobj.FaultMessage, obj.FaultMessage) : false) : false;
        }
    }
    /// <summary>
    /// Any argument that is null or not a SilsControlState is unequal to this instance.
    /// </summary>
    public sealed override bool Equals(object obj) {
        return (obj is SilsControlCommit) ? this.Equals((SilsControlCommit)obj) : false;
    }
}

/// <summary>
/// A flat journal entry of two longs, three strings and two more longs. Ordering, equality and
/// hashing use all seven values, in the declared order of the fields.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SilsJournalEvent : IEquatable<SilsJournalEvent>, IStructuralEquatable, IComparable<SilsJournalEvent>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long SequenceNumber;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long StateScanIndex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string KindName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string SubjectIdentifier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string DetailText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long OffsetNanoseconds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long LogicalTimeNanoseconds;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public long Sequence {
        [DebuggerNonUserCode]
        get {
            return this.SequenceNumber;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public long StateScan {
        [DebuggerNonUserCode]
        get {
            return this.StateScanIndex;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Kind {
        [DebuggerNonUserCode]
        get {
            return this.KindName;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string SubjectId {
        [DebuggerNonUserCode]
        get {
            return this.SubjectIdentifier;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Detail {
        [DebuggerNonUserCode]
        get {
            return this.DetailText;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public long OffsetNs {
        [DebuggerNonUserCode]
        get {
            return this.OffsetNanoseconds;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public long LogicalTimeNs {
        [DebuggerNonUserCode]
        get {
            return this.LogicalTimeNanoseconds;
        }
    }
    [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsJournalEvent))]
    public SilsJournalEvent(long sequence, long stateScan, string kind, string subjectId, string detail, long offsetNs, long logicalTimeNs) {
        this.SequenceNumber = sequence;
        this.StateScanIndex = stateScan;
        this.KindName = kind;
        this.SubjectIdentifier = subjectId;
        this.DetailText = detail;
        this.OffsetNanoseconds = offsetNs;
        this.LogicalTimeNanoseconds = logicalTimeNs;
    }
    public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsJournalEvent, string>>(new PrintfFormat<FSharpFunc<SilsJournalEvent, string>, Unit, string, string, SilsJournalEvent>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Null sorts before any event. Two non-null events are ordered by Sequence, then StateScan,
    /// Kind, SubjectId, Detail, OffsetNs and finally LogicalTimeNs. For example, events with
    /// Sequence 3 and 5 compare as -1 whatever their other fields hold.
    /// </summary>
    public int CompareTo(SilsJournalEvent obj) {
        SilsJournalEvent thisobj = this;
        if ((object)thisobj == null) {
            if ((object)obj == null) {
                return 0;
            }
            else {
                return -1;
            }
        }
        else if ((object)obj == null) {
            return 1;
        }
        else {
            long num = thisobj.SequenceNumber;
            long num2 = obj.SequenceNumber;
            // Uses a three-way test rather than subtraction, so extreme values cannot overflow.
            // For example, long.MinValue against 1 gives -1.
            int num3 = (num > num2) ? 1 : ((num < num2) ? -1 : 0);
            if (num3 != 0) {
                return num3;
            }
            else {
                long num4 = thisobj.StateScanIndex;
                long num5 = obj.StateScanIndex;
                int num6 = (num4 > num5) ? 1 : ((num4 < num5) ? -1 : 0);
                if (num6 != 0) {
                    return num6;
                }
                else {
                    // Ordinal comparison orders strings by character code, so "B" sorts before
                    // "a", and a null string sorts before any non-null one.
                    int num7 = System.String.CompareOrdinal(thisobj.KindName, obj.KindName);
                    if (num7 != 0) {
                        return num7;
                    }
                    else {
                        int num8 = System.String.CompareOrdinal(thisobj.SubjectIdentifier, obj.SubjectIdentifier);
                        if (num8 != 0) {
                            return num8;
                        }
                        else {
                            int num9 = System.String.CompareOrdinal(thisobj.DetailText, obj.DetailText);
                            if (num9 != 0) {
                                return num9;
                            }
                            else {
                                long num10 = thisobj.OffsetNanoseconds;
                                long num11 = obj.OffsetNanoseconds;
                                int num12 = (num10 > num11) ? 1 : ((num10 < num11) ? -1 : 0);
                                if (num12 != 0) {
                                    return num12;
                                }
                                long num13 = thisobj.LogicalTimeNanoseconds;
                                long num14 = obj.LogicalTimeNanoseconds;
                                return (num13 > num14) ? 1 : ((num13 < num14) ? -1 : 0);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The cast throws for an argument of another type. A null argument compares as 1.
    /// </summary>
    public int CompareTo(object obj) {
        return CompareTo((SilsJournalEvent)obj);
    }
    /// <summary>
    /// Produces the same field-by-field ordering as the typed overload, including ordinal string
    /// comparison and the overflow-free three-way tests on the longs.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
        SilsJournalEvent thisobj = this;
        SilsJournalEvent objTyped = (SilsJournalEvent)obj;
        if ((object)thisobj == null) {
            if ((object)objTyped == null) {
                return 0;
            }
            else {
                return -1;
            }
        }
        else if ((object)objTyped == null) {
            return 1;
        }
        else {
            long num = thisobj.SequenceNumber;
            long num2 = objTyped.SequenceNumber;
            int num3 = (num > num2) ? 1 : ((num < num2) ? -1 : 0);
            if (num3 != 0) {
                return num3;
            }
            else {
                long num4 = thisobj.StateScanIndex;
                long num5 = objTyped.StateScanIndex;
                int num6 = (num4 > num5) ? 1 : ((num4 < num5) ? -1 : 0);
                if (num6 != 0) {
                    return num6;
                }
                else {
                    int num7 = System.String.CompareOrdinal(thisobj.KindName, objTyped.KindName);
                    if (num7 != 0) {
                        return num7;
                    }
                    else {
                        int num8 = System.String.CompareOrdinal(thisobj.SubjectIdentifier, objTyped.SubjectIdentifier);
                        if (num8 != 0) {
                            return num8;
                        }
                        else {
                            int num9 = System.String.CompareOrdinal(thisobj.DetailText, objTyped.DetailText);
                            if (num9 != 0) {
                                return num9;
                            }
                            else {
                                long num10 = thisobj.OffsetNanoseconds;
                                long num11 = objTyped.OffsetNanoseconds;
                                int num12 = (num10 > num11) ? 1 : ((num10 < num11) ? -1 : 0);
                                if (num12 != 0) {
                                    return num12;
                                }
                                long num13 = thisobj.LogicalTimeNanoseconds;
                                long num14 = objTyped.LogicalTimeNanoseconds;
                                return (num13 > num14) ? 1 : ((num13 < num14) ? -1 : 0);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// A null receiver hashes to 0. Otherwise the helper hashes the event.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        SilsJournalEvent thisobj = this;
        if ((object)thisobj == null) {
            return 0;
        }
        else {
            return SilsComparisonHelpers.HashJournalEvent(thisobj, null);
        }
    }
    /// <summary>
    /// Uses the F# generic equality comparer, the same one the typed Equals passes on.
    /// </summary>
    public sealed override int GetHashCode() {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Two nulls are equal, and null against an instance is unequal.
    /// </summary>
    public bool Equals(SilsJournalEvent obj, IEqualityComparer comp) {
        SilsJournalEvent thisobj = this;
        if ((object)thisobj == null) {
            return (object)obj == null;
        }
        else if ((object)obj == null) {
            return false;
        }
        else {
            // Checks the fields in declared order and stops at the first difference, comparing
            // strings ordinally with String.Equals. Because ordinal equality matches
            // CompareOrdinal returning 0, two events are equal exactly when CompareTo returns 0.
            return (thisobj.SequenceNumber != obj.SequenceNumber) ? false : ((thisobj.StateScanIndex != obj.StateScanIndex) ? false : (System.String.Equals(thisobj.KindName, obj.KindName) ? (System.String.Equals(thisobj.SubjectIdentifier, obj.SubjectIdentifier) ? (System.String.Equals(thisobj.DetailText, obj.DetailText) ? (thisobj.OffsetNanoseconds != obj.OffsetNanoseconds ? false : thisobj.LogicalTimeNanoseconds == obj.LogicalTimeNanoseconds) : false) : false) : false));
        }
    }
    /// <summary>
    /// The is test is false for null as well as for other types, so both return false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
        SilsJournalEvent thisobj = this;
        if (!(obj is SilsJournalEvent)) {
            return false;
        }
        else {
            return thisobj.Equals((SilsJournalEvent)obj, comp);
        }
    }
    /// <summary>
    /// Routes through the comparer overload with GenericEqualityComparer. That overload returns
    /// false for a null obj once the receiver is non-null.
    /// </summary>
    public bool Equals(SilsJournalEvent obj) {
        SilsJournalEvent thisobj = this;
        if ((object)thisobj == null) {
            return (object)obj == null;
        }
        else {
            return thisobj.Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        }
    }
    /// <summary>
    /// Any argument that is null or not a SilsJournalEvent is unequal to this instance.
    /// </summary>
    public sealed override bool Equals(object obj) {
        return (obj is SilsJournalEvent) ? this.Equals((SilsJournalEvent)obj) : false;
    }
}
