/*
 * Defines two immutable runtime values with structural equality, ordering and hashing. The first
 * is a record of what is observed about one product: its binding, host work ids, an optional
 * conveyor, position and velocity, three status flags, a terminal exec id and optional
 * confirmation details. The second is a five-case production phase. Observations are compared and
 * tested for equality on binding, then the host work id list, then (in most paths) the conveyor
 * option, and SilsComparisonHelpers does the rest. Each phase case is a shared instance identified
 * only by an integer tag, and phases are ordered by that tag from staged (0) to exited (4).
 */
namespace Melronor.Runtime
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using Melronor.Ir;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using PlantFeatures;

    /// <summary>
    /// Record of one product observation. No member of this class writes a field after the
    /// constructor, so a changed observation is a new instance. Equality, hashing and ordering are
    /// structural, so two separately built observations with the same contents compare equal.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductObservation : IEquatable<SilsProductObservation>, IStructuralEquatable, IComparable<SilsProductObservation>, IComparable, IStructuralComparable
    {
        internal SilsProductBinding binding;
        internal FSharpList<string> logicalHostWorkIds;
        /// <summary>
        /// A None option is held as null at runtime, so this field is never dereferenced directly
        /// and goes through the F# generic helpers instead.
        /// </summary>
        internal FSharpOption<string> conveyorId;
        internal double position;
        internal double velocity;
        internal bool physicalReleased;
        internal bool logicalTerminalCompleted;
        internal bool handoffConfirmed;
        internal int terminalExecId;
        /// <summary>
        /// Optional like the conveyor id. Here it is compared only inside SilsComparisonHelpers,
        /// never directly in this class.
        /// </summary>
        internal FSharpOption<long> confirmedAtScan;
        internal FSharpOption<int> confirmedTerminalExecId;

        public SilsProductObservation(
            SilsProductBinding binding,
            FSharpList<string> logicalHostWorkIds,
            FSharpOption<string> conveyorId,
            double position,
            double velocity,
            bool physicalReleased,
            bool logicalTerminalCompleted,
            bool handoffConfirmed,
            int terminalExecId,
            FSharpOption<long> confirmedAtScan,
            FSharpOption<int> confirmedTerminalExecId)
        {
            this.binding = binding;
            this.logicalHostWorkIds = logicalHostWorkIds;
            this.conveyorId = conveyorId;
            this.position = position;
            this.velocity = velocity;
            this.physicalReleased = physicalReleased;
            this.logicalTerminalCompleted = logicalTerminalCompleted;
            this.handoffConfirmed = handoffConfirmed;
            this.terminalExecId = terminalExecId;
            this.confirmedAtScan = confirmedAtScan;
            this.confirmedTerminalExecId = confirmedTerminalExecId;
        }

        public SilsProductBinding Binding
        {
            [DebuggerNonUserCode]
            get { return binding; }
        }

        public FSharpList<string> LogicalHostWorkIds
        {
            [DebuggerNonUserCode]
            get { return logicalHostWorkIds; }
        }

        public FSharpOption<string> ConveyorId
        {
            [DebuggerNonUserCode]
            get { return conveyorId; }
        }

        public double Position
        {
            [DebuggerNonUserCode]
            get { return position; }
        }

        public double Velocity
        {
            [DebuggerNonUserCode]
            get { return velocity; }
        }

        public bool PhysicalReleased
        {
            [DebuggerNonUserCode]
            get { return physicalReleased; }
        }

        public bool LogicalTerminalCompleted
        {
            [DebuggerNonUserCode]
            get { return logicalTerminalCompleted; }
        }

        public bool HandoffConfirmed
        {
            [DebuggerNonUserCode]
            get { return handoffConfirmed; }
        }

        public int TerminalExecId
        {
            [DebuggerNonUserCode]
            get { return terminalExecId; }
        }

        public FSharpOption<long> ConfirmedAtScan
        {
            [DebuggerNonUserCode]
            get { return confirmedAtScan; }
        }

        public FSharpOption<int> ConfirmedTerminalExecId
        {
            [DebuggerNonUserCode]
            get { return confirmedTerminalExecId; }
        }

        public override string ToString()
        {
            // The "%+A" structured format prints the record's field names with their values, which
            // is useful in logs and test failures.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsProductObservation, string>>(
                new PrintfFormat<FSharpFunc<SilsProductObservation, string>, Unit, string, string>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic ordering: the first field pair that differs decides the result. For
        /// example, two observations with equal bindings but work id lists ["A"] and ["B"] return a
        /// negative value at the list step, and no later field is examined. A null argument sorts
        /// below any instance.
        /// </summary>
        public int CompareTo(SilsProductObservation obj)
        {
            if (obj == null)
            {
                return 1;
            }

            // The F# generic comparer is used so that nested values are ordered structurally. The
            // overload taking a comparer passes the caller's comparer instead.
            IComparer comparer = LanguagePrimitives.GenericComparer;
            int result = binding.CompareTo((object)obj.binding, comparer);
            if (result != 0)
            {
                return result;
            }

            result = logicalHostWorkIds.CompareTo((object)obj.logicalHostWorkIds, comparer);
            if (result != 0)
            {
                return result;
            }

            // A direct CompareTo call on a None conveyor id would fail on null. The intrinsic
            // handles null, placing None before any Some value.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, conveyorId, obj.conveyorId);
            if (result != 0)
            {
                return result;
            }

            // The fields after the conveyor id are compared by the shared helper. The null third
            // argument is passed unchanged in every helper call in this class.
            return SilsComparisonHelpers.CompareProductObservationValues(this, obj, null);
        }

        /// <summary>
        /// Casts instead of using as. An object of another type throws InvalidCastException, while
        /// null is cast to null and returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsProductObservation)obj);
        }

        /// <summary>
        /// Same field order as the typed overload, but the supplied comparer reaches every nested
        /// comparison. The cast throws for foreign types, just as in the overload above.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsProductObservation other = (SilsProductObservation)obj;
            if (other == null)
            {
                return 1;
            }

            int result = binding.CompareTo((object)other.binding, comp);
            if (result != 0)
            {
                return result;
            }

            result = logicalHostWorkIds.CompareTo((object)other.logicalHostWorkIds, comp);
            if (result != 0)
            {
                return result;
            }

            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, conveyorId, other.conveyorId);
            if (result != 0)
            {
                return result;
            }

            return SilsComparisonHelpers.CompareProductObservationValuesWith(comp, this, other, null);
        }

        /// <summary>
        /// Hashing is done entirely by the helper. It must stay consistent with both Equals paths,
        /// because values that compare equal have to produce the same hash code.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return SilsComparisonHelpers.HashProductObservation(comp, this, null);
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Uses &amp;&amp; short-circuiting, so the work id list and the helper are reached only
        /// after the bindings match. The conveyor id is not tested in this method itself.
        /// </summary>
        public bool Equals(SilsProductObservation obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            return binding.Equals((object)obj.binding, comp)
                && logicalHostWorkIds.Equals((object)obj.logicalHostWorkIds, comp)
                && SilsComparisonHelpers.EqualProductObservationsWith(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Uses as, so an object of any other type, or null, returns false rather than
            // throwing.
            SilsProductObservation other = obj as SilsProductObservation;
            if (other != null)
            {
                return Equals(other, comp);
            }

            return false;
        }

        public bool Equals(SilsProductObservation obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Uses the equivalence-relation intrinsic, which accepts null (None) options and lists
            // safely. The helper is called only when binding, work ids and conveyor all match.
            return binding.Equals(obj.binding)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(logicalHostWorkIds, obj.logicalHostWorkIds)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(conveyorId, obj.conveyorId)
                && SilsComparisonHelpers.EqualProductObservations(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            SilsProductObservation other = obj as SilsProductObservation;
            if (other != null)
            {
                return Equals(other);
            }

            return false;
        }
    }

    /// <summary>
    /// Fieldless union of five production phases, with Tag as its only state. Its DebuggerDisplay
    /// attribute calls DebugDisplay, so the debugger shows a formatted case name.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class SilsProductionPhase : IEquatable<SilsProductionPhase>, IStructuralEquatable, IComparable<SilsProductionPhase>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Holds 0 through 4 for the five cases, in the order of the static instances below.
        /// Comparison, equality and hashing all read only this value.
        /// </summary>
        internal readonly int tag;

        /// <summary>
        /// One shared instance per case, created when the type initializes. Equality compares tags
        /// rather than references, so any other instance built through the internal constructor
        /// with the same tag still counts as equal.
        /// </summary>
        internal static readonly SilsProductionPhase staged = new SilsProductionPhase(0);
        internal static readonly SilsProductionPhase pendingLogicalAdmission = new SilsProductionPhase(1);
        internal static readonly SilsProductionPhase inProcess = new SilsProductionPhase(2);
        internal static readonly SilsProductionPhase exitQualified = new SilsProductionPhase(3);
        internal static readonly SilsProductionPhase exited = new SilsProductionPhase(4);

        [DebuggerNonUserCode]
        internal SilsProductionPhase(int tag)
        {
            this.tag = tag;
        }

        public static SilsProductionPhase ProductionStaged
        {
            [DebuggerNonUserCode]
            get { return staged; }
        }

        /// <summary>
        /// The Is* properties test Tag instead of comparing references to the shared instances.
        /// </summary>
        public bool IsProductionStaged
        {
            [DebuggerNonUserCode]
            get { return Tag == 0; }
        }

        public static SilsProductionPhase ProductionPendingLogicalAdmission
        {
            [DebuggerNonUserCode]
            get { return pendingLogicalAdmission; }
        }

        public bool IsProductionPendingLogicalAdmission
        {
            [DebuggerNonUserCode]
            get { return Tag == 1; }
        }

        public static SilsProductionPhase ProductionInProcess
        {
            [DebuggerNonUserCode]
            get { return inProcess; }
        }

        public bool IsProductionInProcess
        {
            [DebuggerNonUserCode]
            get { return Tag == 2; }
        }

        public static SilsProductionPhase ProductionExitQualified
        {
            [DebuggerNonUserCode]
            get { return exitQualified; }
        }

        public bool IsProductionExitQualified
        {
            [DebuggerNonUserCode]
            get { return Tag == 3; }
        }

        public static SilsProductionPhase ProductionExited
        {
            [DebuggerNonUserCode]
            get { return exited; }
        }

        public bool IsProductionExited
        {
            [DebuggerNonUserCode]
            get { return Tag == 4; }
        }

        public int Tag
        {
            [DebuggerNonUserCode]
            get { return tag; }
        }

        [DebuggerNonUserCode]
        internal object DebugDisplay()
        {
            // Uses a narrower "%+0.8A" format than ToString's "%+A", and is used only for the
            // debugger display.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsProductionPhase, string>>(
                new PrintfFormat<FSharpFunc<SilsProductionPhase, string>, Unit, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsProductionPhase, string>>(
                new PrintfFormat<FSharpFunc<SilsProductionPhase, string>, Unit, string, string>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsProductionPhase obj)
        {
            if (obj == null)
            {
                return 1;
            }

            // Returns the tag difference, not just -1, 0 or 1. For example, InProcess (2) compared
            // with Staged (0) gives 2, so callers must test only the sign. With tags from 0 to 4
            // the subtraction cannot overflow.
            return tag == obj.tag ? 0 : tag - obj.tag;
        }

        public int CompareTo(object obj)
        {
            // A null argument casts to null and yields 1, while an object of another type throws
            // InvalidCastException.
            return CompareTo((SilsProductionPhase)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SilsProductionPhase other = (SilsProductionPhase)obj;
            if (other == null)
            {
                return 1;
            }

            // The comparer is ignored, because the tag alone decides the order.
            return tag == other.tag ? 0 : tag - other.tag;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // The hash is the tag itself, so each case hashes to a value from 0 to 4 whatever
            // comparer is passed.
            return tag;
        }

        public override int GetHashCode()
        {
            // Equal to Tag, so the default hash agrees with both Equals overloads.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SilsProductionPhase obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            return tag == obj.tag;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsProductionPhase other = obj as SilsProductionPhase;
            if (other != null)
            {
                return Equals(other, comp);
            }

            return false;
        }

        /// <summary>
        /// Equality is by tag alone, matching CompareTo returning 0 and the tag-based hash.
        /// </summary>
        public bool Equals(SilsProductionPhase obj)
        {
            if (obj == null)
            {
                return false;
            }

            return tag == obj.tag;
        }

        public override bool Equals(object obj)
        {
            // An object of another type, or null, gives false without throwing.
            SilsProductionPhase other = obj as SilsProductionPhase;
            if (other != null)
            {
                return Equals(other);
            }

            return false;
        }
    }
}
