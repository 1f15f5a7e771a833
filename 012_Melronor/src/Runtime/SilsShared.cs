/*
 * Holds two immutable value records. One is an event with a kind, a subject, a root number, a scan
 * count, optional work and exec ids, and a detail. The other is a physical item snapshot with run,
 * instance and product ids, an optional conveyor, position, velocity, length, mass and two raw eye
 * flags. Each type gives structural equality, ordering, hashing and "%+A" printing. It checks its
 * leading fields inline and hands the rest to AssemblyComparers helpers, so the inline checks and
 * those helpers must stay consistent with each other.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.Runtime
{
    /// <summary>
    /// The RecordType mapping lets F# code see this class as a record. Equality and ordering are by
    /// field values, not by reference.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyEvent : IEquatable<SilsAssemblyEvent>, IStructuralEquatable, IComparable<SilsAssemblyEvent>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Only the constructor assigns these fields and no member of the type writes them
        /// afterward. Instances therefore act as values, which keeps hash codes stable while stored
        /// in sets or dictionaries.
        /// </summary>
        internal string kind;
        internal string subjectId;
        internal int rootId;
        internal long scan;
        internal FSharpOption<string> workId;
        internal FSharpOption<int> execId;
        internal string detail;

        public string Kind => kind;
        public string SubjectId => subjectId;
        public int RootId => rootId;
        public long Scan => scan;
        public FSharpOption<string> WorkId => workId;
        public FSharpOption<int> ExecId => execId;
        public string Detail => detail;

        public SilsAssemblyEvent(string kind, string subjectId, int rootId, long scan, FSharpOption<string> workId,
                                 FSharpOption<int> execId, string detail)
        {
            this.kind = kind;
            this.subjectId = subjectId;
            this.rootId = rootId;
            this.scan = scan;
            this.workId = workId;
            this.execId = execId;
            this.detail = detail;
        }

        public override string ToString()
        {
            // A new format object is built on each call and then applied to this instance. "%+A"
            // prints the record with its field names, so the text changes whenever fields are
            // added or renamed.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyEvent, string>>(
                new PrintfFormat<FSharpFunc<SilsAssemblyEvent, string>, Unit, string, string, SilsAssemblyEvent>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsAssemblyEvent obj)
        {
            // A null argument sorts below any instance, so a non-null event always compares
            // greater than null.
            if (obj == null)
            {
                return 1;
            }
            // Ordinal comparison orders by character code, not by culture. For example, kind
            // "Stop" versus "start" gives a negative result, because 'S' comes before 's'. A
            // nonzero result ends the comparison at once.
            int result = string.CompareOrdinal(kind, obj.kind);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(subjectId, obj.subjectId);
            if (result != 0)
            {
                return result;
            }
            // Only when kind and subjectId both match do the remaining fields decide, through the
            // helper; the null argument is passed through unchanged.
            return AssemblyComparers.CompareEvents(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for a non-event argument. A null argument casts
            // to null and yields 1.
            return CompareTo((SilsAssemblyEvent)obj);
        }

        /// <summary>
        /// This is the structural overload. It repeats the same kind and subjectId ordering but
        /// passes the caller's comparer to the helper for the remaining fields.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyEvent other = (SilsAssemblyEvent)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(kind, other.kind);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(subjectId, other.subjectId);
            if (result != 0)
            {
                return result;
            }
            return AssemblyComparers.CompareEventsWithComparer(comp, this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Hashing is delegated entirely to the helper. It must give equal hashes for events
            // that Equals treats as equal, or dictionary lookups will miss.
            return AssemblyComparers.GetEventHash(comp, this, null);
        }

        public override int GetHashCode()
        {
            // The parameterless hash uses the F# generic equality comparer, matching what the
            // parameterless Equals checks.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SilsAssemblyEvent obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Fields are checked in declaration order and the check stops at the first mismatch.
            // Only the two optional ids go through the supplied comparer; strings and numbers are
            // compared directly.
            return string.Equals(kind, obj.kind)
                && string.Equals(subjectId, obj.subjectId)
                && rootId == obj.rootId
                && scan == obj.scan
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, workId, obj.workId)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, execId, obj.execId)
                && string.Equals(detail, obj.detail);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Using `as` rather than a cast means an argument of another type returns false
            // instead of throwing.
            SilsAssemblyEvent other = obj as SilsAssemblyEvent;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(SilsAssemblyEvent obj)
        {
            if (obj == null)
            {
                return false;
            }
            // This is the same field-by-field check, but the optional ids use the generic ER
            // equality intrinsic instead of a caller-supplied comparer.
            return string.Equals(kind, obj.kind)
                && string.Equals(subjectId, obj.subjectId)
                && rootId == obj.rootId
                && scan == obj.scan
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(workId, obj.workId)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(execId, obj.execId)
                && string.Equals(detail, obj.detail);
        }

        public override bool Equals(object obj)
        {
            SilsAssemblyEvent other = obj as SilsAssemblyEvent;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// This is the physical snapshot record. Its three ids and optional conveyor lead every
    /// comparison, and the numeric and flag fields are left to AssemblyComparers helpers.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyPhysical : IEquatable<SilsAssemblyPhysical>, IStructuralEquatable, IComparable<SilsAssemblyPhysical>, IComparable, IStructuralComparable
    {
        internal string runId;
        internal string instanceId;
        internal string physicalProductId;
        internal FSharpOption<string> conveyorId;
        /// <summary>
        /// These double fields can hold NaN. Plain Equals treats NaN positions as equal to each
        /// other, so the == operator alone does not describe equality here.
        /// </summary>
        internal double position;
        internal double velocity;
        internal double length;
        internal double mass;
        internal bool primaryEyeRaw;
        internal bool secondaryEyeRaw;

        public string RunId => runId;
        public string InstanceId => instanceId;
        public string PhysicalProductId => physicalProductId;
        public FSharpOption<string> ConveyorId => conveyorId;
        public double Position => position;
        public double Velocity => velocity;
        public double Length => length;
        public double Mass => mass;
        public bool PrimaryEyeRaw => primaryEyeRaw;
        public bool SecondaryEyeRaw => secondaryEyeRaw;

        public SilsAssemblyPhysical(string runId, string instanceId, string physicalProductId, FSharpOption<string> conveyorId,
                                    double position, double velocity, double length, double mass, bool primaryEyeRaw,
                                    bool secondaryEyeRaw)
        {
            this.runId = runId;
            this.instanceId = instanceId;
            this.physicalProductId = physicalProductId;
            this.conveyorId = conveyorId;
            this.position = position;
            this.velocity = velocity;
            this.length = length;
            this.mass = mass;
            this.primaryEyeRaw = primaryEyeRaw;
            this.secondaryEyeRaw = secondaryEyeRaw;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyPhysical, string>>(
                new PrintfFormat<FSharpFunc<SilsAssemblyPhysical, string>, Unit, string, string, SilsAssemblyPhysical>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsAssemblyPhysical obj)
        {
            if (obj == null)
            {
                return 1;
            }
            // The ids are compared ordinally in the order run, instance, product, and the first
            // nonzero result is returned.
            int result = string.CompareOrdinal(runId, obj.runId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(instanceId, obj.instanceId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(physicalProductId, obj.physicalProductId);
            if (result != 0)
            {
                return result;
            }
            // The optional conveyor is compared with the default generic comparer. Only a negative
            // result returns here; a zero or positive result is passed on to the helper as a
            // prefix value rather than being returned.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, conveyorId, obj.conveyorId);
            if (result < 0)
            {
                return result;
            }
            // The helper receives the conveyor result, which is 0 or positive at this point, and
            // decides the final ordering from it and the remaining fields.
            return AssemblyComparers.ComparePhysicalsWithPrefix(this, obj, result, null);
        }

        /// <summary>
        /// A non-physical argument makes this cast throw. A null argument yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyPhysical)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyPhysical other = (SilsAssemblyPhysical)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(runId, other.runId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(instanceId, other.instanceId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(physicalProductId, other.physicalProductId);
            if (result != 0)
            {
                return result;
            }
            // This works like the default comparison, except the conveyor ordering and the helper
            // both use the comparer supplied by the caller.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, conveyorId, other.conveyorId);
            if (result < 0)
            {
                return result;
            }
            return AssemblyComparers.ComparePhysicalsWithComparerPrefix(comp, this, other, result, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // The hash must agree with both Equals overloads, including the NaN position case, for
            // the type to work as a key.
            return AssemblyComparers.GetPhysicalHash(comp, this, null);
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SilsAssemblyPhysical obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Only runId is checked inline here. Every other field, including the instance and
            // product ids, is left to the helper together with the caller's comparer.
            if (string.Equals(runId, obj.runId))
            {
                return AssemblyComparers.PhysicalsEqualWithComparer(this, obj, comp, null);
            }
            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyPhysical other = obj as SilsAssemblyPhysical;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(SilsAssemblyPhysical obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The cheap identity checks run first, so a mismatch on any id or on the conveyor
            // returns false before any floating-point field is examined.
            if (!string.Equals(runId, obj.runId)
                || !string.Equals(instanceId, obj.instanceId)
                || !string.Equals(physicalProductId, obj.physicalProductId)
                || !LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(conveyorId, obj.conveyorId))
            {
                return false;
            }
            // The position test counts two NaN values as the same position. For example, NaN
            // against NaN passes, 3.0 against NaN fails, and 0.0 against -0.0 passes because ==
            // treats them as equal.
            bool samePosition = position == obj.position
                || (double.IsNaN(position) && double.IsNaN(obj.position));
            if (samePosition)
            {
                // Once position matches, the helper makes the final decision on the remaining
                // fields.
                return AssemblyComparers.PhysicalsEqual(this, obj, null);
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            // Using `as` here means a null argument or an argument of another type returns false
            // instead of throwing.
            SilsAssemblyPhysical other = obj as SilsAssemblyPhysical;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
