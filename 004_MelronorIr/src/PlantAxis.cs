using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Kind of a plant joint: prismatic (m), bounded revolute or continuous revolute (rad). Tags
    /// follow the declaration order; one shared instance per case.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class PlantJointKind : IEquatable<PlantJointKind>, IComparable<PlantJointKind>, IComparable
    {
        internal readonly int _tag;

        internal PlantJointKind(int tag) => _tag = tag;

        public int Tag => _tag;

        public static PlantJointKind PrismaticJoint { get; } = new PlantJointKind(0);
        public static PlantJointKind BoundedRevoluteJoint { get; } = new PlantJointKind(1);
        public static PlantJointKind ContinuousRevoluteJoint { get; } = new PlantJointKind(2);

        public bool Equals(PlantJointKind obj) => obj != null && _tag == obj._tag;
        public override bool Equals(object obj) => obj is PlantJointKind other && Equals(other);
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is PlantJointKind other && Equals(other);
        public override int GetHashCode() => _tag;
        public int CompareTo(PlantJointKind obj) => obj == null ? 1 : _tag.CompareTo(obj._tag);
        public int CompareTo(object obj) => CompareTo((PlantJointKind)obj);
        public int CompareTo(object obj, System.Collections.IComparer comp) => CompareTo((PlantJointKind)obj);
        public int GetHashCode(System.Collections.IEqualityComparer comp) => _tag;
        public override string ToString() => _tag switch { 1 => "BoundedRevoluteJoint", 2 => "ContinuousRevoluteJoint", _ => "PrismaticJoint" };
    }

    /// <summary>
    /// Drive profile of a plant axis: a 1-D position servo or a 1-D VFD with sensor feedback.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class PlantDriveKind : IEquatable<PlantDriveKind>, IComparable<PlantDriveKind>, IComparable
    {
        internal readonly int _tag;

        internal PlantDriveKind(int tag) => _tag = tag;

        public int Tag => _tag;

        public static PlantDriveKind ServoPosition1D { get; } = new PlantDriveKind(0);
        public static PlantDriveKind VfdSensor1D { get; } = new PlantDriveKind(1);

        public bool Equals(PlantDriveKind obj) => obj != null && _tag == obj._tag;
        public override bool Equals(object obj) => obj is PlantDriveKind other && Equals(other);
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is PlantDriveKind other && Equals(other);
        public override int GetHashCode() => _tag;
        public int CompareTo(PlantDriveKind obj) => obj == null ? 1 : _tag.CompareTo(obj._tag);
        public int CompareTo(object obj) => CompareTo((PlantDriveKind)obj);
        public override string ToString() => _tag == 1 ? "VfdSensor1D" : "ServoPosition1D";
    }

    /// <summary>
    /// One compiled plant axis: its joint, limits (None where unbounded), initial position and
    /// velocity, drive profile, motion parameters, the port bound to each drive role, and the
    /// provenance and calibration texts of its parameters.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed record PlantAxis(
        string Id,
        PlantJointKind Kind,
        PlantUnit Unit,
        FSharpOption<double> Minimum,
        FSharpOption<double> Maximum,
        double Position,
        double Velocity,
        PlantDriveKind Drive,
        PlantMotionParameters Parameters,
        FSharpMap<string, string> Ports,
        string Provenance,
        string Calibration);
}
