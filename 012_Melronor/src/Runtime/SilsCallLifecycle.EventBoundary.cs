/*
 * Defines immutable F#-style records for call lifecycle data. Event is a single record stamped
 * with a scan number, a kind, a call execution id and a detail. Boundary groups a run id, a scan,
 * device observations, requests, eligible ids, commands and results. Plan carries a state, a scan,
 * devices, requested starts, suppressed ids, authorized resets and aborts, handoffs, command
 * receipts and a list of Events. Each record is filled once by its constructor and read through
 * get-only properties over internal fields; Event and Boundary also define ordering, hashing and
 * equality over their fields in a fixed order.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsCallLifecycle
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class Event : IEquatable<Event>, IStructuralEquatable, IComparable<Event>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// DetailText is the last field used by ordering, hashing and equality, so two events
        /// differing only in detail are still distinct.
        /// </summary>
        public string Detail => DetailText;

        /// <summary>
        /// Values are stored as given with no validation, so null strings are accepted;
        /// CompareOrdinal and the hash code both tolerate them.
        /// </summary>
        public Event(long scan, string kind, string callExecId, string detail)
        {
            Scan2 = scan;
            Kind2 = kind;
            CallExecId2 = callExecId;
            DetailText = detail;
        }

        public override string ToString()
        {
            // Uses F#'s "%+A" structured formatting, which prints the record with its field names.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Event, string>>(
                new PrintfFormat<FSharpFunc<Event, string>, Unit, string, string, Event>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by scan first, then kind, call execution id and detail, all compared ordinally.
        /// For example, two events at scan 5 with kinds "start" and "abort" tie on scan, and
        /// CompareOrdinal("start", "abort") is positive because 's' follows 'a', so the abort event
        /// sorts first. A null argument returns 1, so every event sorts after null.
        /// </summary>
        public int CompareTo(Event obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int result = Scan2.CompareTo(obj.Scan2);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(Kind2, obj.Kind2);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(CallExecId2, obj.CallExecId2);
            if (result != 0)
            {
                return result;
            }
            return string.CompareOrdinal(DetailText, obj.DetailText);
        }

        public int CompareTo(object obj)
        {
            // A non-Event argument throws InvalidCastException at the cast, while null passes
            // through and yields 1.
            return CompareTo((Event)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comparer is ignored, so this gives the same ordering as the typed overload.
            return CompareTo((Event)obj);
        }

        private static int CombineHash(int hash, int value)
        {
            // Mixes the running hash, shifted left by 6 and right by 2, into the new value and
            // adds a fixed constant. Starting from hash 0 with value 7, the result is 7 plus the
            // constant.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// Folds the fields in reverse of their comparison order: detail, call execution id, kind,
        /// then scan. Null strings contribute 0. The comparer is unused, and hashing reads the same
        /// fields Equals checks, so equal events hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = CombineHash(hash, DetailText?.GetHashCode() ?? 0);
            hash = CombineHash(hash, CallExecId2?.GetHashCode() ?? 0);
            hash = CombineHash(hash, Kind2?.GetHashCode() ?? 0);
            // Reduces the 64-bit scan to 32 bits by XOR-ing its low and high halves. A scan of (1
            // << 32) | 1 therefore contributes 1 ^ 1 = 0.
            hash = CombineHash(hash, (int)Scan2 ^ (int)(Scan2 >> 32));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(Event obj, IEqualityComparer comp)
        {
            // The comparer is ignored; equality always uses the typed overload.
            return Equals(obj);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            Event other = obj as Event;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(Event obj)
        {
            if (obj == null)
            {
                return false;
            }
            // string.Equals here is ordinal and case-sensitive, which matches the ordinal
            // CompareTo. Two null strings count as equal.
            return Scan2 == obj.Scan2
                && string.Equals(Kind2, obj.Kind2)
                && string.Equals(CallExecId2, obj.CallExecId2)
                && string.Equals(DetailText, obj.DetailText);
        }

        public override bool Equals(object obj)
        {
            Event other = obj as Event;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class Boundary : IEquatable<Boundary>, IStructuralEquatable, IComparable<Boundary>, IComparable, IStructuralComparable
    {
        internal string RunTag;
        internal long ScanNumber;
        internal FSharpMap<string, DeviceObservation> DeviceMap;
        internal FSharpList<Request> RequestList;
        internal FSharpSet<string> EligibleSet;
        internal FSharpList<Command> CommandList;
        internal FSharpList<ResultReceipt> ResultList;

        public string RunId => RunTag;

        public long Scan => ScanNumber;

        public FSharpMap<string, DeviceObservation> Devices => DeviceMap;

        public FSharpList<Request> Requests => RequestList;

        public FSharpSet<string> Eligible => EligibleSet;

        public FSharpList<Command> Commands => CommandList;

        public FSharpList<ResultReceipt> Results => ResultList;

        /// <summary>
        /// The collections are stored by reference. F# maps, lists and sets are immutable, so
        /// sharing them between records does not let one record change another.
        /// </summary>
        public Boundary(
            string runId,
            long scan,
            FSharpMap<string, DeviceObservation> devices,
            FSharpList<Request> requests,
            FSharpSet<string> eligible,
            FSharpList<Command> commands,
            FSharpList<ResultReceipt> results)
        {
            RunTag = runId;
            ScanNumber = scan;
            DeviceMap = devices;
            RequestList = requests;
            EligibleSet = eligible;
            CommandList = commands;
            ResultList = results;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Boundary, string>>(
                new PrintfFormat<FSharpFunc<Boundary, string>, Unit, string, string, Boundary>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by run id (ordinal), then scan, then the device map using F#'s generic comparison
        /// with the default comparer. A negative map result is returned at once. Otherwise that
        /// result is passed, together with both records, to CompareBoundaryTail, which produces the
        /// final answer.
        /// </summary>
        public int CompareTo(Boundary obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(RunTag, obj.RunTag);
            if (result != 0)
            {
                return result;
            }
            result = ScanNumber.CompareTo(obj.ScanNumber);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
                LanguagePrimitives.GenericComparer, DeviceMap, obj.DeviceMap);
            if (result < 0)
            {
                return result;
            }
            return CompareBoundaryTail(this, obj, result, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Boundary)obj);
        }

        /// <summary>
        /// Follows the same steps as the typed CompareTo, except that the supplied comparer is used
        /// for the device map and passed on to CompareBoundaryTailWithComparer. A non-Boundary
        /// argument throws InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Boundary other = (Boundary)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(RunTag, other.RunTag);
            if (result != 0)
            {
                return result;
            }
            result = ScanNumber.CompareTo(other.ScanNumber);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, DeviceMap, other.DeviceMap);
            if (result < 0)
            {
                return result;
            }
            return CompareBoundaryTailWithComparer(comp, this, other, result, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Hashing is handed to HashBoundary together with the caller's comparer. The
            // parameterless GetHashCode below supplies F#'s generic equality comparer.
            return HashBoundary(comp, this, null);
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(Boundary obj, IEqualityComparer comp)
        {
            // Delegates to EqualsBoundary with the comparer. The typed Equals(Boundary) below
            // instead checks every field directly.
            return EqualsBoundary(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            Boundary other = obj as Boundary;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(Boundary obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Fields are checked in declaration order and stop at the first mismatch. The ER form
            // of F#'s generic equality treats NaN as equal to itself, so equality stays reflexive
            // for any floating-point values nested in the collections.
            return string.Equals(RunTag, obj.RunTag)
                && ScanNumber == obj.ScanNumber
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(DeviceMap, obj.DeviceMap)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(RequestList, obj.RequestList)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(EligibleSet, obj.EligibleSet)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(CommandList, obj.CommandList)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ResultList, obj.ResultList);
        }

        public override bool Equals(object obj)
        {
            Boundary other = obj as Boundary;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class Plan : IEquatable<Plan>, IStructuralEquatable, IComparable<Plan>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Field names do not match their properties: Entries2 backs RequestedStarts, RunIds backs
        /// SuppressedCallExecIds, DeviceIds backs AuthorizedResetIds and Aliases backs Handoffs.
        /// Use the property names when tracing meaning.
        /// </summary>
        internal State CurrentState;
        internal long ScanNumber;
        internal FSharpMap<string, DeviceObservation> DeviceMap;
        internal FSharpList<Entry> Entries2;
        internal FSharpSet<string> RunIds;
        internal FSharpSet<string> DeviceIds;
        internal FSharpSet<string> AbortIds;
        internal FSharpList<Binding> Bindings;
        internal FSharpList<Binding> AbortBindings;
        internal FSharpMap<string, string> Aliases;
        internal FSharpList<CommandReceipt> ReceiptList;
        internal FSharpList<Event> EventList;

        public State State => CurrentState;

        public long Scan => ScanNumber;

        public FSharpMap<string, DeviceObservation> Devices => DeviceMap;

        public FSharpList<Entry> RequestedStarts => Entries2;

        public FSharpSet<string> SuppressedCallExecIds => RunIds;

        public FSharpSet<string> AuthorizedResetIds => DeviceIds;

        public FSharpSet<string> AuthorizedAbortIds => AbortIds;

        public FSharpList<Binding> AuthorizedResets => Bindings;

        public FSharpList<Binding> AuthorizedAborts => AbortBindings;

        public FSharpMap<string, string> Handoffs => Aliases;

        public FSharpList<CommandReceipt> CommandReceipts => ReceiptList;

        public FSharpList<Event> Events => EventList;

        /// <summary>
        /// The parameters are positional, and three adjacent ones share the type
        /// FSharpSet&lt;string&gt;, as do the two Binding lists. Swapping suppressed, reset and
        /// abort ids, or resets and aborts, at a call site still compiles without warning.
        /// </summary>
        public Plan(
            State state,
            long scan,
            FSharpMap<string, DeviceObservation> devices,
            FSharpList<Entry> requestedStarts,
            FSharpSet<string> suppressedCallExecIds,
            FSharpSet<string> authorizedResetIds,
            FSharpSet<string> authorizedAbortIds,
            FSharpList<Binding> authorizedResets,
            FSharpList<Binding> authorizedAborts,
            FSharpMap<string, string> handoffs,
            FSharpList<CommandReceipt> commandReceipts,
            FSharpList<Event> events)
        {
            CurrentState = state;
            ScanNumber = scan;
            DeviceMap = devices;
            Entries2 = requestedStarts;
            RunIds = suppressedCallExecIds;
            DeviceIds = authorizedResetIds;
            AbortIds = authorizedAbortIds;
            Bindings = authorizedResets;
            AbortBindings = authorizedAborts;
            Aliases = handoffs;
            ReceiptList = commandReceipts;
            EventList = events;
        }

        public override string ToString()
        {
            // Renders the whole plan, including its nested collections and events, with F#'s "%+A"
            // structured formatting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Plan, string>>(
                new PrintfFormat<FSharpFunc<Plan, string>, Unit, string, string, Plan>("%+A")).Invoke(this);
        }
    }
}
