/*
 * Bundles everything one scan produced into an immutable record: the feature state, maps of joint
 * and axis states, sensor flags, output values, and the list of raised events. Ordering is
 * lexicographic over the six fields in declaration order, so a later field matters only when all
 * earlier ones compare equal. Equality checks the same fields in that order and stops at the first
 * mismatch. The hash folds the fields in reverse order with the same Combine mixing as
 * PlantOutputImage. The overloads that take a comparer pass it down to every field, while the
 * plain overloads use the F# defaults.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// Result of a single scan: curated feature state, joint and axis states,
    /// sensor and output images, and the events raised during the scan.
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PlantTransportResult : IEquatable<PlantTransportResult>, IStructuralEquatable, IComparable<PlantTransportResult>, IComparable, IStructuralComparable
    {
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public PlantFeatureState State { get; }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpMap<string, PlantJointState> Joints { get; }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpMap<string, PlantAxisState> AxisStates { get; }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpMap<string, bool> Sensors { get; }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpMap<string, PlantValue> Outputs { get; }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<PlantFeatureEvent> Events { get; }

        /// <summary>
        /// Stores the six values as given, with no checks.
        /// </summary>
        public PlantTransportResult(PlantFeatureState state, FSharpMap<string, PlantJointState> joints, FSharpMap<string, PlantAxisState> axisStates, FSharpMap<string, bool> sensors, FSharpMap<string, PlantValue> outputs, FSharpList<PlantFeatureEvent> events)
        {
            State = state;
            Joints = joints;
            AxisStates = axisStates;
            Sensors = sensors;
            Outputs = outputs;
            Events = events;
        }

        public override string ToString()
        {
            // Uses F# structured "%+A" formatting, which prints every field along with the map and
            // list contents.
            var format = new PrintfFormat<FSharpFunc<PlantTransportResult, string>, Unit, string, string, PlantTransportResult>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantTransportResult, string>>(format).Invoke(this);
        }

        public int CompareTo(PlantTransportResult obj)
        {
            // All CompareTo overloads end in the comparer overload, so they agree on order.
            return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for any other type.
            return CompareTo((PlantTransportResult)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PlantTransportResult)obj;
            // A non-null result sorts after null.
            if (other == null)
            {
                return 1;
            }

            // State decides first. For example, two results with equal State, Joints and
            // AxisStates are ordered by their Sensors maps.
            int result = LanguagePrimitives.GenericComparisonWithComparer(comp, State, other.State);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.GenericComparisonWithComparer(comp, Joints, other.Joints);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.GenericComparisonWithComparer(comp, AxisStates, other.AxisStates);
            if (result != 0)
            {
                return result;
            }
            // Under F# generic comparison, false sorts before true in the sensor values.
            result = LanguagePrimitives.GenericComparisonWithComparer(comp, Sensors, other.Sensors);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.GenericComparisonWithComparer(comp, Outputs, other.Outputs);
            if (result != 0)
            {
                return result;
            }
            // Event lists compare element by element, so a list that is a strict prefix of another
            // sorts before it.
            return LanguagePrimitives.GenericComparisonWithComparer(comp, Events, other.Events);
        }

        private static int Combine(int acc, int hash)
        {
            // Uses the same mixing as PlantOutputImage.Combine, and int overflow wraps silently.
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Folding starts from Events and ends with State, which is the reverse of the
            // comparison order. Reordering these lines changes every hash.
            hash = Combine(hash, Events.GetHashCode(comp));
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, Outputs));
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, Sensors));
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, AxisStates));
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, Joints));
            // State hashes through its own comparer-taking method, which keeps it in line with the
            // State.Equals(obj, comp) call in Equals.
            hash = Combine(hash, State.GetHashCode(comp));
            return hash;
        }

        public override int GetHashCode()
        {
            // The parameterless hash uses the F# generic equality comparer, so it agrees with the
            // structural hash.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(PlantTransportResult obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Events is compared through its IStructuralEquatable overload, so the supplied
            // comparer also reaches the event elements.
            return State.Equals(obj.State, comp)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, Joints, obj.Joints)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, AxisStates, obj.AxisStates)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, Sensors, obj.Sensors)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, Outputs, obj.Outputs)
                && Events.Equals((object)obj.Events, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as PlantTransportResult;
            // The as-cast turns a value of another type into false instead of an exception.
            return other != null && Equals(other, comp);
        }

        public bool Equals(PlantTransportResult obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Each field here uses the F# library's default equality rather than a supplied
            // comparer.
            return State.Equals(obj.State)
                && LanguagePrimitives.GenericEqualityER(Joints, obj.Joints)
                && LanguagePrimitives.GenericEqualityER(AxisStates, obj.AxisStates)
                && LanguagePrimitives.GenericEqualityER(Sensors, obj.Sensors)
                && LanguagePrimitives.GenericEqualityER(Outputs, obj.Outputs)
                && LanguagePrimitives.GenericEqualityER(Events, obj.Events);
        }

        public override bool Equals(object obj)
        {
            var other = obj as PlantTransportResult;
            return other != null && Equals(other);
        }
    }
}
