/*
 * Defines three record types for production tracking: a state snapshot, a set of six counts, and
 * an observation that pairs a state with a list of events. Each type is filled once through its
 * constructor and exposes its internal fields through read-only properties. Equality and hashing
 * are written out by hand and cover every field. Ordering compares the leading fields here and
 * hands the remaining decision to PlantFeatures.ProductionComparers, while the observation type
 * reuses the state's own comparison, equality and hash members.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// Snapshot holding maps of items, work-exec owners and last physical readings, two scan
    /// numbers and a list of pending events, with structural equality, hashing and ordering over
    /// those fields.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductionState : IEquatable<SilsProductionState>, IStructuralEquatable, IComparable<SilsProductionState>, IComparable, IStructuralComparable
    {
        internal FSharpMap<string, SilsProductionItem> items;
        /// <summary>
        /// Keyed by a (string, int) pair, so two entries conflict only when both parts match.
        /// </summary>
        internal FSharpMap<Tuple<string, int>, int> workExecOwners;
        internal long lastObservedScan;
        internal long lastCommittedScan;
        internal FSharpMap<string, SilsProductionPhysical> lastPhysical;
        internal FSharpList<SilsProductionEvent> pendingEvents;

        public FSharpMap<string, SilsProductionItem> Items { get { return items; } }
        public FSharpMap<Tuple<string, int>, int> WorkExecOwners { get { return workExecOwners; } }
        public long LastObservedScan { get { return lastObservedScan; } }
        public long LastCommittedScan { get { return lastCommittedScan; } }
        public FSharpMap<string, SilsProductionPhysical> LastPhysical { get { return lastPhysical; } }
        public FSharpList<SilsProductionEvent> PendingEvents { get { return pendingEvents; } }

        public SilsProductionState(FSharpMap<string, SilsProductionItem> items, FSharpMap<Tuple<string, int>, int> workExecOwners, long lastObservedScan, long lastCommittedScan, FSharpMap<string, SilsProductionPhysical> lastPhysical, FSharpList<SilsProductionEvent> pendingEvents)
        {
            this.items = items;
            this.workExecOwners = workExecOwners;
            this.lastObservedScan = lastObservedScan;
            this.lastCommittedScan = lastCommittedScan;
            this.lastPhysical = lastPhysical;
            this.pendingEvents = pendingEvents;
        }

        public override string ToString()
        {
            // "%+A" uses F# structured formatting, which prints each field with its name instead
            // of the type name alone.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsProductionState, string>, Unit, string, string, SilsProductionState>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsProductionState obj)
        {
            // Any instance sorts after null, so comparing against null gives 1.
            if (obj == null)
            {
                return 1;
            }
            // Items are compared first with F# generic comparison, and any nonzero result decides
            // the order on its own.
            int itemsOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, items, obj.items);
            if (itemsOrder != 0)
            {
                return itemsOrder;
            }
            int ownersOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, workExecOwners, obj.workExecOwners);
            // Only a negative ownership order returns here. A zero or positive order is passed on,
            // so for those cases CompareStates produces the final result.
            if (ownersOrder < 0)
            {
                return ownersOrder;
            }
            return PlantFeatures.ProductionComparers.CompareStates(this, obj, ownersOrder, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type. A null argument
            // casts to null and yields 1.
            return CompareTo((SilsProductionState)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SilsProductionState other = (SilsProductionState)obj;
            if (other == null)
            {
                return 1;
            }
            // Follows the same steps as the typed CompareTo, but uses the caller's comparer for
            // items and owners and passes it on to CompareStatesWithComparer.
            int itemsOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, items, other.items);
            if (itemsOrder != 0)
            {
                return itemsOrder;
            }
            int ownersOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, workExecOwners, other.workExecOwners);
            if (ownersOrder < 0)
            {
                return ownersOrder;
            }
            return PlantFeatures.ProductionComparers.CompareStatesWithComparer(comp, this, other, ownersOrder, null);
        }

        private static int Mix(int hash, int value)
        {
            // Folds one value into the running hash. The shifts make the result depend on order.
            // Example: Mix(0, 5) = -1640531527 + 5 + 0 = -1640531522. Under default unchecked
            // arithmetic the sum wraps instead of throwing.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        private static int HashLong(long value)
        {
            // Folds the high 32 bits into the low 32 bits. Example: 4294967298 has low part 2 and
            // high part 1, giving 2 ^ 1 = 3. The value -1 gives -1 ^ -1 = 0.
            return (int)value ^ (int)(value >> 32);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Starts from zero and mixes the fields from last declared to first. Because Mix is
            // not symmetric, reordering these steps changes every resulting hash.
            int hash = 0;
            hash = Mix(hash, pendingEvents.GetHashCode(comp));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, lastPhysical));
            hash = Mix(hash, HashLong(lastCommittedScan));
            hash = Mix(hash, HashLong(lastObservedScan));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, workExecOwners));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, items));
            return hash;
        }

        public override int GetHashCode()
        {
            // Uses F#'s generic equality comparer, so the plain hash follows the same structural
            // rules as the comparer-aware overload.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SilsProductionState obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Checks fields in declaration order and stops at the first mismatch. The scan numbers
            // are compared directly as longs, and the maps and event list use the supplied
            // comparer.
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, items, obj.items)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, workExecOwners, obj.workExecOwners)
                && lastObservedScan == obj.lastObservedScan
                && lastCommittedScan == obj.lastCommittedScan
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, lastPhysical, obj.lastPhysical)
                && pendingEvents.Equals((object)obj.pendingEvents, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsProductionState other = obj as SilsProductionState;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(SilsProductionState obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Uses F#'s ER equality, which treats NaN as equal to itself. This keeps Equals
            // consistent with the hash used in dictionaries and sets.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(items, obj.items)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(workExecOwners, obj.workExecOwners)
                && lastObservedScan == obj.lastObservedScan
                && lastCommittedScan == obj.lastCommittedScan
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(lastPhysical, obj.lastPhysical)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(pendingEvents, obj.pendingEvents);
        }

        public override bool Equals(object obj)
        {
            SilsProductionState other = obj as SilsProductionState;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Six integer counters with field-by-field equality and hashing, and ordering led by planned
    /// and then staged.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductionCounts : IEquatable<SilsProductionCounts>, IStructuralEquatable, IComparable<SilsProductionCounts>, IComparable, IStructuralComparable
    {
        internal int planned;
        internal int staged;
        internal int admitted;
        internal int wip;
        internal int exited;
        internal int scrapped;

        public int Planned { get { return planned; } }
        public int Staged { get { return staged; } }
        public int Admitted { get { return admitted; } }
        public int Wip { get { return wip; } }
        public int Exited { get { return exited; } }
        public int Scrapped { get { return scrapped; } }

        public SilsProductionCounts(int planned, int staged, int admitted, int wip, int exited, int scrapped)
        {
            this.planned = planned;
            this.staged = staged;
            this.admitted = admitted;
            this.wip = wip;
            this.exited = exited;
            this.scrapped = scrapped;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsProductionCounts, string>, Unit, string, string, SilsProductionCounts>("%+A")).Invoke(this);
        }

        private static int CompareInts(int left, int right)
        {
            // Always returns -1, 0 or 1 and never subtracts, so extreme values cannot overflow.
            // Example: CompareInts(3, 7) = 0 - 1 = -1.
            return (left > right ? 1 : 0) - (left < right ? 1 : 0);
        }

        public int CompareTo(SilsProductionCounts obj)
        {
            if (obj == null)
            {
                return 1;
            }
            // Planned decides first and staged second. Only when both are equal does CompareCounts
            // decide the order.
            int plannedOrder = CompareInts(planned, obj.planned);
            if (plannedOrder != 0)
            {
                return plannedOrder;
            }
            int stagedOrder = CompareInts(staged, obj.staged);
            if (stagedOrder != 0)
            {
                return stagedOrder;
            }
            // The remaining fields are not compared here, so their order comes entirely from
            // CompareCounts.
            return PlantFeatures.ProductionComparers.CompareCounts(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws for an object of another type, and null gives 1 through the typed
            // overload.
            return CompareTo((SilsProductionCounts)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SilsProductionCounts other = (SilsProductionCounts)obj;
            if (other == null)
            {
                return 1;
            }
            int plannedOrder = CompareInts(planned, other.planned);
            if (plannedOrder != 0)
            {
                return plannedOrder;
            }
            int stagedOrder = CompareInts(staged, other.staged);
            if (stagedOrder != 0)
            {
                return stagedOrder;
            }
            // The comparer argument is not forwarded; planned and staged are compared as plain
            // ints whatever comparer the caller supplies.
            return PlantFeatures.ProductionComparers.CompareCountsWithComparer(this, other, null);
        }

        private static int Mix(int hash, int value)
        {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Mixes scrapped first and planned last, the reverse of declaration order. The raw
            // ints serve as their own hashes, so the comparer has no effect.
            hash = Mix(hash, scrapped);
            hash = Mix(hash, exited);
            hash = Mix(hash, wip);
            hash = Mix(hash, admitted);
            hash = Mix(hash, staged);
            hash = Mix(hash, planned);
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SilsProductionCounts obj, IEqualityComparer comp)
        {
            // Passes to the typed Equals, which compares all six ints. The comparer is not
            // consulted, and a null argument gives false there.
            return Equals(obj);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsProductionCounts other = obj as SilsProductionCounts;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(SilsProductionCounts obj)
        {
            if (obj == null)
            {
                return false;
            }
            // All six counters must match exactly.
            return planned == obj.planned
                && staged == obj.staged
                && admitted == obj.admitted
                && wip == obj.wip
                && exited == obj.exited
                && scrapped == obj.scrapped;
        }

        public override bool Equals(object obj)
        {
            SilsProductionCounts other = obj as SilsProductionCounts;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Pairs a state snapshot with an event list, and defines its equality, hashing and ordering
    /// through the members of those two parts.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductionObservation : IEquatable<SilsProductionObservation>, IStructuralEquatable, IComparable<SilsProductionObservation>, IComparable, IStructuralComparable
    {
        internal SilsProductionState state;
        internal FSharpList<SilsProductionEvent> events;

        public SilsProductionState State { get { return state; } }
        public FSharpList<SilsProductionEvent> Events { get { return events; } }

        public SilsProductionObservation(SilsProductionState state, FSharpList<SilsProductionEvent> events)
        {
            this.state = state;
            this.events = events;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsProductionObservation, string>, Unit, string, string, SilsProductionObservation>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsProductionObservation obj)
        {
            // Runs through the comparer-aware overload with F#'s generic comparer, so both
            // overloads share one path, including null giving 1.
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((SilsProductionObservation)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SilsProductionObservation other = (SilsProductionObservation)obj;
            if (other == null)
            {
                return 1;
            }
            // The state decides first through its structural CompareTo. The event lists are
            // compared only when the states tie.
            int stateOrder = state.CompareTo((object)other.state, comp);
            if (stateOrder != 0)
            {
                return stateOrder;
            }
            // The event list uses its own structural comparison with the same comparer, element by
            // element.
            return events.CompareTo((object)other.events, comp);
        }

        private static int Mix(int hash, int value)
        {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Mixes the events hash before the state hash, the reverse of declaration order, as
            // the other two types also do.
            hash = Mix(hash, events.GetHashCode(comp));
            hash = Mix(hash, state.GetHashCode(comp));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SilsProductionObservation obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Both parts must match under the supplied comparer. The state's comparer-aware Equals
            // checks each of its fields in turn.
            return state.Equals(obj.state, comp)
                && events.Equals((object)obj.events, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsProductionObservation other = obj as SilsProductionObservation;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(SilsProductionObservation obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Uses the state's plain Equals and ER equality for the events, so this agrees with
            // the comparer-free GetHashCode.
            return state.Equals(obj.state)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(events, obj.events);
        }

        public override bool Equals(object obj)
        {
            SilsProductionObservation other = obj as SilsProductionObservation;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
