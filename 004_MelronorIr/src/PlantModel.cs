/*
 * Defines two immutable record types for a plant model: a port described by id, direction, value
 * type, unit, channel, owner and optional safe value, and a set of axis motion parameters. Each
 * type carries F#-style structural equality, ordering and hashing. Comparison walks the fields in
 * declaration order and returns at the first difference. Equality checks every field. Hashing
 * folds the fields in reverse order through a private mixing step. The overloads taking an
 * IComparer or IEqualityComparer let F# generic comparison pass its comparer down to nested
 * fields, and ToString uses F#'s structured "%+A" formatter.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// A single plant port with its direction, value type, unit, channel, owner and optional safe value
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PlantPort : IEquatable<PlantPort>, IStructuralEquatable, IComparable<PlantPort>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Arguments are stored as given with no validation, so null strings are accepted; the
        /// comparison, equality and hash code below all tolerate null strings.
        /// </summary>
        public PlantPort(string id, PlantPortDirection direction, PlantPortType valueType, PlantUnit unit, string channel, string owner, FSharpOption<PlantValue> safeValue)
        {
            Id = id;
            Direction = direction;
            ValueType = valueType;
            Unit = unit;
            Channel = channel;
            Owner = owner;
            SafeValue = safeValue;
        }

        public string Id { get; }

        public PlantPortDirection Direction { get; }

        public PlantPortType ValueType { get; }

        public PlantUnit Unit { get; }

        public string Channel { get; }

        public string Owner { get; }

        /// <summary>
        /// An F# option, so a port without a safe value holds None rather than a PlantValue.
        /// </summary>
        public FSharpOption<PlantValue> SafeValue { get; }

        public override string ToString()
        {
            // Builds an F# "%+A" format and applies it to this record, printing field names and
            // values in F# record syntax.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantPort, string>>(
                new PrintfFormat<FSharpFunc<PlantPort, string>, Microsoft.FSharp.Core.Unit, string, string, PlantPort>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Uses F#'s generic comparer for the nested fields; a null argument falls through to the
        /// three-argument overload and yields 1.
        /// </summary>
        public int CompareTo(PlantPort obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for any non-PlantPort object, while null passes
            // the cast and compares as 1.
            return CompareTo((PlantPort)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PlantPort)obj;
            if (other == null)
            {
                return 1;
            }

            // Ordinal comparison is culture-independent, so "B" (code 66) sorts before "a" (code
            // 97); a null id sorts before any non-null id.
            int result = string.CompareOrdinal(Id, other.Id);
            if (result != 0)
            {
                return result;
            }

            // The enum-like fields compare through their own structural comparison using the
            // comparer handed in, so nested ordering follows the same comparer.
            result = Direction.CompareTo((object)other.Direction, comp);
            if (result != 0)
            {
                return result;
            }

            result = ValueType.CompareTo((object)other.ValueType, comp);
            if (result != 0)
            {
                return result;
            }

            result = Unit.CompareTo((object)other.Unit, comp);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(Channel, other.Channel);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(Owner, other.Owner);
            if (result != 0)
            {
                return result;
            }

            // SafeValue is compared last through F# generic comparison, under which None orders
            // before any Some value.
            return LanguagePrimitives.GenericComparisonWithComparer(comp, SafeValue, other.SafeValue);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Fields are folded in the reverse of their declaration order, from SafeValue to Id.
            // Equality uses these same fields, so equal ports produce equal hash codes.
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, SafeValue));
            // Strings use their default hash, which matches the ordinal string.Equals used in
            // equality; null contributes 0.
            hash = Combine(hash, Owner == null ? 0 : Owner.GetHashCode());
            hash = Combine(hash, Channel == null ? 0 : Channel.GetHashCode());
            hash = Combine(hash, Unit.GetHashCode(comp));
            hash = Combine(hash, ValueType.GetHashCode(comp));
            hash = Combine(hash, Direction.GetHashCode(comp));
            hash = Combine(hash, Id == null ? 0 : Id.GetHashCode());
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(PlantPort obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            // The comparer flows into the nested fields and SafeValue, so the comparer's equality
            // semantics apply inside them while the strings stay ordinal.
            return string.Equals(Id, obj.Id)
                && Direction.Equals(obj.Direction, comp)
                && ValueType.Equals(obj.ValueType, comp)
                && Unit.Equals(obj.Unit, comp)
                && string.Equals(Channel, obj.Channel)
                && string.Equals(Owner, obj.Owner)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, SafeValue, obj.SafeValue);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as PlantPort;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// SafeValue is checked with ER semantics, under which a NaN nested inside equals NaN; this
        /// keeps Equals consistent with GetHashCode for dictionary and set use.
        /// </summary>
        public bool Equals(PlantPort obj)
        {
            if (obj == null)
            {
                return false;
            }

            return string.Equals(Id, obj.Id)
                && Direction.Equals(obj.Direction)
                && ValueType.Equals(obj.ValueType)
                && Unit.Equals(obj.Unit)
                && string.Equals(Channel, obj.Channel)
                && string.Equals(Owner, obj.Owner)
                && LanguagePrimitives.GenericEqualityER(SafeValue, obj.SafeValue);
        }

        public override bool Equals(object obj)
        {
            var other = obj as PlantPort;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        private static int Combine(int hash, int value)
        {
            // Mixes the running hash with shifts and a fixed additive constant; overflow wraps
            // silently. For example, hash 0 with value 5 gives -1640531527 + 5 = -1640531522.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }
    }

    /// <summary>
    /// Motion parameters of a plant axis
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PlantMotionParameters : IEquatable<PlantMotionParameters>, IStructuralEquatable, IComparable<PlantMotionParameters>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Values are stored unchecked; the two ack values are counts of scans, while the other six
        /// are doubles whose units are not fixed by this type.
        /// </summary>
        public PlantMotionParameters(double highSpeed, double lowSpeed, double acceleration, double deceleration, double positionTolerance, double stoppedSpeed, int ackDelayScans, int ackReleaseScans)
        {
            HighSpeed = highSpeed;
            LowSpeed = lowSpeed;
            Acceleration = acceleration;
            Deceleration = deceleration;
            PositionTolerance = positionTolerance;
            StoppedSpeed = stoppedSpeed;
            AckDelayScans = ackDelayScans;
            AckReleaseScans = ackReleaseScans;
        }

        public double HighSpeed { get; }

        public double LowSpeed { get; }

        public double Acceleration { get; }

        public double Deceleration { get; }

        public double PositionTolerance { get; }

        public double StoppedSpeed { get; }

        public int AckDelayScans { get; }

        public int AckReleaseScans { get; }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantMotionParameters, string>>(
                new PrintfFormat<FSharpFunc<PlantMotionParameters, string>, Microsoft.FSharp.Core.Unit, string, string, PlantMotionParameters>("%+A")).Invoke(this);
        }

        public int CompareTo(PlantMotionParameters obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((PlantMotionParameters)obj);
        }

        /// <summary>
        /// Compares the six doubles first, in declaration order, then the two scan counts.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PlantMotionParameters)obj;
            if (other == null)
            {
                return 1;
            }

            int result = CompareDouble(HighSpeed, other.HighSpeed, comp);
            if (result != 0)
            {
                return result;
            }

            result = CompareDouble(LowSpeed, other.LowSpeed, comp);
            if (result != 0)
            {
                return result;
            }

            result = CompareDouble(Acceleration, other.Acceleration, comp);
            if (result != 0)
            {
                return result;
            }

            result = CompareDouble(Deceleration, other.Deceleration, comp);
            if (result != 0)
            {
                return result;
            }

            result = CompareDouble(PositionTolerance, other.PositionTolerance, comp);
            if (result != 0)
            {
                return result;
            }

            result = CompareDouble(StoppedSpeed, other.StoppedSpeed, comp);
            if (result != 0)
            {
                return result;
            }

            result = CompareInt(AckDelayScans, other.AckDelayScans);
            if (result != 0)
            {
                return result;
            }

            return CompareInt(AckReleaseScans, other.AckReleaseScans);
        }

        /// <summary>
        /// Hashes from AckReleaseScans back to HighSpeed; ints contribute their own value, and
        /// doubles contribute Double.GetHashCode.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Combine(hash, AckReleaseScans);
            hash = Combine(hash, AckDelayScans);
            hash = Combine(hash, StoppedSpeed.GetHashCode());
            hash = Combine(hash, PositionTolerance.GetHashCode());
            hash = Combine(hash, Deceleration.GetHashCode());
            hash = Combine(hash, Acceleration.GetHashCode());
            hash = Combine(hash, LowSpeed.GetHashCode());
            hash = Combine(hash, HighSpeed.GetHashCode());
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Uses plain ==, so a NaN in any double field makes the instances unequal, even when an
        /// instance is compared with itself.
        /// </summary>
        public bool Equals(PlantMotionParameters obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            return HighSpeed == obj.HighSpeed
                && LowSpeed == obj.LowSpeed
                && Acceleration == obj.Acceleration
                && Deceleration == obj.Deceleration
                && PositionTolerance == obj.PositionTolerance
                && StoppedSpeed == obj.StoppedSpeed
                && AckDelayScans == obj.AckDelayScans
                && AckReleaseScans == obj.AckReleaseScans;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as PlantMotionParameters;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Unlike the comparer overload, treats two NaNs in the same field as equal, so instances
        /// holding NaN still work as dictionary keys.
        /// </summary>
        public bool Equals(PlantMotionParameters obj)
        {
            if (obj == null)
            {
                return false;
            }

            return EqualsOrBothNaN(HighSpeed, obj.HighSpeed)
                && EqualsOrBothNaN(LowSpeed, obj.LowSpeed)
                && EqualsOrBothNaN(Acceleration, obj.Acceleration)
                && EqualsOrBothNaN(Deceleration, obj.Deceleration)
                && EqualsOrBothNaN(PositionTolerance, obj.PositionTolerance)
                && EqualsOrBothNaN(StoppedSpeed, obj.StoppedSpeed)
                && AckDelayScans == obj.AckDelayScans
                && AckReleaseScans == obj.AckReleaseScans;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PlantMotionParameters;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// The three ordered tests cover every case where neither value is NaN. When either value
        /// is NaN all three tests are false, for example left NaN and right 1.0, and the generic
        /// comparison with the given comparer decides the order.
        /// </summary>
        private static int CompareDouble(double left, double right, IComparer comp)
        {
            if (left < right)
            {
                return -1;
            }
            if (left > right)
            {
                return 1;
            }
            if (left == right)
            {
                return 0;
            }
            return LanguagePrimitives.GenericComparisonWithComparer(comp, left, right);
        }

        /// <summary>
        /// Uses explicit tests rather than subtraction, which would overflow; for example,
        /// int.MinValue - 1 wraps to a positive number and would give the wrong sign.
        /// </summary>
        private static int CompareInt(int left, int right)
        {
            if (left < right)
            {
                return -1;
            }
            return left > right ? 1 : 0;
        }

        /// <summary>
        /// For example, (NaN, NaN) gives true, (1.0, 1.0) gives true and (NaN, 1.0) gives false.
        /// </summary>
        private static bool EqualsOrBothNaN(double left, double right)
        {
            return left == right || (double.IsNaN(left) && double.IsNaN(right));
        }

        private static int Combine(int hash, int value)
        {
            // The same mixing step as PlantPort.Combine, so both types fold fields identically.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }
    }
}
