/*
 * Gives three immutable plant-model records a field-by-field total ordering. Each CompareTo checks
 * fields in declaration order and returns the first nonzero result, so earlier fields outweigh
 * later ones. A null argument sorts before any instance. The object overloads cast and defer to
 * the typed ones.
 */
using System;
using System.Collections.Generic;


namespace Melronor.Ir;

public sealed record PlantJointState(double Position, double Velocity, PlantUnit Unit) : IComparable<PlantJointState>, IComparable
{
    public int CompareTo(PlantJointState? other)
    {
        if (other is null) return 1;
        // Example: (1.0, 2.0) against (1.0, 3.0) ties on position, so velocity decides and the
        // result is negative. double.CompareTo puts NaN below every other value.
        int result = Position.CompareTo(other.Position);
        if (result != 0) return result;
        result = Velocity.CompareTo(other.Velocity);
        if (result != 0) return result;
        return Comparer<PlantUnit>.Default.Compare(Unit, other.Unit);
    }

    /// <summary>
    /// The cast throws InvalidCastException for a non-null object of another type. A null argument
    /// passes through and yields 1.
    /// </summary>
    public int CompareTo(object? obj) => CompareTo((PlantJointState?)obj);
}

public sealed record PlantMotionSegment(double OffsetSeconds, double DurationSeconds, double Position, double Velocity, double Acceleration) : IComparable<PlantMotionSegment>, IComparable
{
    public int CompareTo(PlantMotionSegment? other)
    {
        if (other is null) return 1;
        // Offset is the primary key, so segments sort by start time, and the remaining fields only
        // break ties.
        int result = OffsetSeconds.CompareTo(other.OffsetSeconds);
        if (result != 0) return result;
        result = DurationSeconds.CompareTo(other.DurationSeconds);
        if (result != 0) return result;
        result = Position.CompareTo(other.Position);
        if (result != 0) return result;
        result = Velocity.CompareTo(other.Velocity);
        if (result != 0) return result;
        return Acceleration.CompareTo(other.Acceleration);
    }

    public int CompareTo(object? obj) => CompareTo((PlantMotionSegment?)obj);
}
public sealed record PlantAxisState(
    double Position,
    double Velocity,
    double Target,
    bool Active,
    bool Ack,
    int AckCountdown,
    int AckReleaseCount,
    bool PreviousRequest,
    bool Ready,
    bool Homed,
    string? Fault) : IComparable<PlantAxisState>, IComparable
{
    public int CompareTo(PlantAxisState? other)
    {
        if (other is null) return 1;
        int result = Position.CompareTo(other.Position);
        if (result != 0) return result;
        result = Velocity.CompareTo(other.Velocity);
        if (result != 0) return result;
        result = Target.CompareTo(other.Target);
        if (result != 0) return result;
        // bool.CompareTo puts false before true, so an inactive axis sorts ahead of an active one
        // with equal earlier fields.
        result = Active.CompareTo(other.Active);
        if (result != 0) return result;
        result = Ack.CompareTo(other.Ack);
        if (result != 0) return result;
        result = AckCountdown.CompareTo(other.AckCountdown);
        if (result != 0) return result;
        result = AckReleaseCount.CompareTo(other.AckReleaseCount);
        if (result != 0) return result;
        result = PreviousRequest.CompareTo(other.PreviousRequest);
        if (result != 0) return result;
        result = Ready.CompareTo(other.Ready);
        if (result != 0) return result;
        result = Homed.CompareTo(other.Homed);
        if (result != 0) return result;
        // Ordinal comparison puts a null Fault before any string.
        return string.CompareOrdinal(Fault, other.Fault);
    }

    public int CompareTo(object? obj) => CompareTo((PlantAxisState?)obj);
}
