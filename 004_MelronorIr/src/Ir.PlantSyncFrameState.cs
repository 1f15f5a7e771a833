/*
 * Defines three immutable, serializable records of plant state: a sync record with flags, long
 * counts, two times and two string-keyed maps of doubles; a frame record holding one list of
 * doubles; and a four-bar record of three doubles. Each record sets its fields once in the
 * constructor and exposes them through read-only properties. Equality, ordering and hashing run
 * field by field through F# LanguagePrimitives helpers, so maps and lists are matched by content
 * rather than by reference. The records share no state and need no order of calls.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Sync state. Immutable: fields are fixed when the record is built.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PlantSyncState : IEquatable<PlantSyncState>, IStructuralEquatable, IComparable<PlantSyncState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// First sort key and last hashed field; the bool is turned into 0 or 1 for both comparison
        /// and hashing.
        /// </summary>
        internal readonly bool active;
        internal readonly long elapsedNs;
        internal readonly long durationNs;
        internal readonly double accelerationTime;
        internal readonly double cruiseTime;
        /// <summary>
        /// Compared, hashed and equated by content through the F# generic helpers, so two
        /// separately built maps with the same entries count as equal.
        /// </summary>
        internal readonly FSharpMap<string, double> starts;
        internal readonly FSharpMap<string, double> targets;
        internal readonly bool previousRequest;

        /// <summary>
        /// Stores each argument as given, with no checks, so null maps or negative counts are
        /// accepted here and only surface when a method reads them.
        /// </summary>
        public PlantSyncState(bool active, long elapsedNs, long durationNs, double accelerationTime, double cruiseTime, FSharpMap<string, double> starts, FSharpMap<string, double> targets, bool previousRequest)
        {
            this.active = active;
            this.elapsedNs = elapsedNs;
            this.durationNs = durationNs;
            this.accelerationTime = accelerationTime;
            this.cruiseTime = cruiseTime;
            this.starts = starts;
            this.targets = targets;
            this.previousRequest = previousRequest;
        }

        public bool Active => active;

        public long ElapsedNs => elapsedNs;

        public long DurationNs => durationNs;

        public double AccelerationTime => accelerationTime;

        public double CruiseTime => cruiseTime;

        public FSharpMap<string, double> Starts => starts;

        public FSharpMap<string, double> Targets => targets;

        public bool PreviousRequest => previousRequest;

        public override string ToString()
        {
            // Renders the record with F# structured formatting ("%+A"), so the text shows every
            // field, the map contents included.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantSyncState, string>>(
                new PrintfFormat<FSharpFunc<PlantSyncState, string>, Unit, string, string, PlantSyncState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument returns 1, so null orders before any instance; otherwise the default F#
        /// generic comparer drives the field comparisons.
        /// </summary>
        public int CompareTo(PlantSyncState obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return CompareFields(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type, while a null
        /// argument passes the cast and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PlantSyncState)obj);
        }

        /// <summary>
        /// The caller's comparer is handed down to the long, double and map comparisons; the two
        /// bool fields ignore it.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            PlantSyncState other = (PlantSyncState)obj;
            if (other == null)
            {
                return 1;
            }
            return CompareFields(other, comp);
        }

        /// <summary>
        /// Lexicographic: fields are checked in declaration order and the first nonzero result
        /// wins, so later fields matter only when all earlier ones tie.
        /// </summary>
        private int CompareFields(PlantSyncState other, IComparer comp)
        {
            // Subtracting 0/1 values gives 1 for true against false and -1 for false against true,
            // so inactive records order first.
            int result = (active ? 1 : 0) - (other.active ? 1 : 0);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, elapsedNs, other.elapsedNs);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, durationNs, other.durationNs);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, accelerationTime, other.accelerationTime);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, cruiseTime, other.cruiseTime);
            if (result != 0)
            {
                return result;
            }
            // The maps are ordered through the comparer by content, not by reference.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, starts, other.starts);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, targets, other.targets);
            if (result != 0)
            {
                return result;
            }
            // Final tie-break; a 0 here means all eight fields compared equal.
            return (previousRequest ? 1 : 0) - (other.previousRequest ? 1 : 0);
        }

        /// <summary>
        /// Mixes one field hash into the running value; for example Combine(0, 1) is -1640531527 +
        /// (1 + 0 + 0) = -1640531526.
        /// </summary>
        private static int Combine(int hash, int fieldHash)
        {
            return -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Fields go in reverse declaration order, from previousRequest to active, so
            // reordering these lines changes every hash value.
            hash = Combine(hash, previousRequest ? 1 : 0);
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, targets));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, starts));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, cruiseTime));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, accelerationTime));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, durationNs));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, elapsedNs));
            hash = Combine(hash, active ? 1 : 0);
            return hash;
        }

        public override int GetHashCode()
        {
            // Uses the F# generic equality comparer, so the maps hash by content and records equal
            // under Equals(object) get the same hash.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(PlantSyncState obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // The doubles use ==, so a NaN in either time field makes a record unequal even to
            // itself here; the comparer is used only for the two maps.
            return active == obj.active
                && elapsedNs == obj.elapsedNs
                && durationNs == obj.durationNs
                && accelerationTime == obj.accelerationTime
                && cruiseTime == obj.cruiseTime
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, starts, obj.starts)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, targets, obj.targets)
                && previousRequest == obj.previousRequest;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as-cast turns null or an object of another type into false instead of throwing,
            // unlike CompareTo(object).
            PlantSyncState other = obj as PlantSyncState;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(PlantSyncState obj)
        {
            if (obj == null)
            {
                return false;
            }
            // double.Equals treats NaN as equal to NaN, so this overload and Equals(object) can
            // return true where the comparer overload returns false.
            return active == obj.active
                && elapsedNs == obj.elapsedNs
                && durationNs == obj.durationNs
                && accelerationTime.Equals(obj.accelerationTime)
                && cruiseTime.Equals(obj.cruiseTime)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(starts, obj.starts)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(targets, obj.targets)
                && previousRequest == obj.previousRequest;
        }

        public override bool Equals(object obj)
        {
            PlantSyncState other = obj as PlantSyncState;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Frame state; the transform is compared structurally.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PlantFrameState : IEquatable<PlantFrameState>, IStructuralEquatable, IComparable<PlantFrameState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The only field; all equality, ordering and hashing is delegated to the list's own
        /// structural members.
        /// </summary>
        internal readonly FSharpList<double> transform;

        public PlantFrameState(FSharpList<double> transform)
        {
            // Keeps the list reference as given, with no check of its length or contents.
            this.transform = transform;
        }

        public FSharpList<double> Transform => transform;

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantFrameState, string>>(
                new PrintfFormat<FSharpFunc<PlantFrameState, string>, Unit, string, string, PlantFrameState>("%+A")).Invoke(this);
        }

        public int CompareTo(PlantFrameState obj)
        {
            if (obj == null)
            {
                return 1;
            }
            // The list compares element by element with the F# generic comparer; null orders
            // before any instance, as in the other records.
            return transform.CompareTo((object)obj.transform, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((PlantFrameState)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The cast throws for an object of another type; null passes and yields 1.
            PlantFrameState other = (PlantFrameState)obj;
            if (other == null)
            {
                return 1;
            }
            return transform.CompareTo((object)other.transform, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Same mixing step as the sync record with a single field: hash starts at 0, so the
            // result is -1640531527 plus the list's hash under comp.
            hash = -1640531527 + (transform.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(PlantFrameState obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // The comparer is passed into the list's structural equality, which applies it to each
            // element.
            return transform.Equals((object)obj.transform, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            PlantFrameState other = obj as PlantFrameState;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(PlantFrameState obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Uses F# equality in which NaN elements count as equal, so this can differ from the
            // comparer overload when the list holds NaN.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(transform, obj.transform);
        }

        public override bool Equals(object obj)
        {
            PlantFrameState other = obj as PlantFrameState;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Four-bar linkage state: coupler angle, rocker angle and residual.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PlantFourBarState : IEquatable<PlantFourBarState>, IStructuralEquatable, IComparable<PlantFourBarState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Three plain doubles; order, equality and hashing all work on these values only.
        /// </summary>
        internal readonly double couplerAngle;
        internal readonly double rockerAngle;
        internal readonly double residual;

        /// <summary>
        /// Stores the three values unchecked; NaN or infinite angles and residuals are accepted.
        /// </summary>
        public PlantFourBarState(double couplerAngle, double rockerAngle, double residual)
        {
            this.couplerAngle = couplerAngle;
            this.rockerAngle = rockerAngle;
            this.residual = residual;
        }

        public double CouplerAngle => couplerAngle;

        public double RockerAngle => rockerAngle;

        public double Residual => residual;

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantFourBarState, string>>(
                new PrintfFormat<FSharpFunc<PlantFourBarState, string>, Unit, string, string, PlantFourBarState>("%+A")).Invoke(this);
        }

        public int CompareTo(PlantFourBarState obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return CompareFields(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((PlantFourBarState)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            PlantFourBarState other = (PlantFourBarState)obj;
            if (other == null)
            {
                return 1;
            }
            return CompareFields(other, comp);
        }

        private int CompareFields(PlantFourBarState other, IComparer comp)
        {
            // Lexicographic order: couplerAngle first, then rockerAngle, with residual deciding
            // only when both angles tie.
            int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, couplerAngle, other.couplerAngle);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, rockerAngle, other.rockerAngle);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, residual, other.residual);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // The mixing step is written out three times, in reverse field order: residual, then
            // rockerAngle, then couplerAngle.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, residual) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, rockerAngle) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, couplerAngle) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(PlantFourBarState obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // With ==, a NaN in any of the three fields makes this overload return false, even
            // against the same instance.
            return couplerAngle == obj.couplerAngle
                && rockerAngle == obj.rockerAngle
                && residual == obj.residual;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Null or another type gives false rather than an exception.
            PlantFourBarState other = obj as PlantFourBarState;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(PlantFourBarState obj)
        {
            if (obj == null)
            {
                return false;
            }
            // double.Equals counts NaN as equal to NaN, so two records holding NaN in the same
            // field are equal here but not under the comparer overload.
            return couplerAngle.Equals(obj.couplerAngle)
                && rockerAngle.Equals(obj.rockerAngle)
                && residual.Equals(obj.residual);
        }

        public override bool Equals(object obj)
        {
            PlantFourBarState other = obj as PlantFourBarState;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
