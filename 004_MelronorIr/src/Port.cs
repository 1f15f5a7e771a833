/*
 * Defines two closed sets of values for plant ports: a unit of measure with five cases and a port
 * direction with two. Each is an F# union class whose whole state is one integer tag. Every case
 * is held as a static instance created when the type initialises, so callers get values from the
 * static properties and test them with the Is properties or Tag. Equality, ordering and hashing
 * all read only the tag, so the tag numbering is also the sort order. Text output goes through F#
 * printf formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Unit of measure with five cases. Metre=0, Millimetre=1, Radian=2, Degree=3 and Unitless=4,
    /// and that numbering is also their sort order.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class PlantUnit : IEquatable<PlantUnit>, IStructuralEquatable, IComparable<PlantUnit>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case number shared by the fields, properties and comparisons below. It must match the
        /// matching constant in Tags, or the Is checks and ordering fall out of step.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// One shared instance per case, built once, so the static properties return the same
        /// object on every call.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantUnit _unique_Metre = new PlantUnit(0);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantUnit _unique_Millimetre = new PlantUnit(1);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantUnit _unique_Radian = new PlantUnit(2);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantUnit _unique_Degree = new PlantUnit(3);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantUnit _unique_Unitless = new PlantUnit(4);

        /// <summary>
        /// Keeps this type's fields, properties and nested types from being trimmed, since the
        /// printf formatting reaches them by reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantUnit))]
        [DebuggerNonUserCode]
        internal PlantUnit(int _tag) => this._tag = _tag;

        /// <summary>
        /// Returns the shared instance rather than allocating, so repeated reads of Metre give the
        /// same object.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlantUnit Metre { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get => _unique_Metre; }

        /// <summary>
        /// Checks the tag, not the reference, so an instance built separately with tag 0 also
        /// counts as Metre.
        /// </summary>
        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsMetre => Tag == 0;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlantUnit Millimetre { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get => _unique_Millimetre; }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsMillimetre => Tag == 1;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlantUnit Radian { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] [DebuggerNonUserCode] get => _unique_Radian; }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRadian => Tag == 2;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlantUnit Degree { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] [DebuggerNonUserCode] get => _unique_Degree; }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsDegree => Tag == 3;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlantUnit Unitless { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] [DebuggerNonUserCode] get => _unique_Unitless; }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUnitless => Tag == 4;

        /// <summary>
        /// Integer names for the case numbers, usable in switch statements on Tag. Adding a case
        /// means adding a field, a property, an Is check and a constant here with the same number.
        /// </summary>
        public static class Tags
        {
            public const int Metre = 0;
            public const int Millimetre = 1;
            public const int Radian = 2;
            public const int Degree = 3;
            public const int Unitless = 4;
        }

        /// <summary>
        /// Exposes the raw case number, for example 3 for Degree.
        /// </summary>
        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => _tag;

        /// <summary>
        /// Feeds the DebuggerDisplay attribute on the class, giving the debugger a formatted string
        /// instead of the raw tag.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantUnit, string>>(
                new PrintfFormat<FSharpFunc<PlantUnit, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

        /// <summary>
        /// Formats through F# structured %A printing, which writes union values by case name.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantUnit, string>>(
                new PrintfFormat<FSharpFunc<PlantUnit, string>, Unit, string, string, PlantUnit>("%+A")).Invoke(this);

        /// <summary>
        /// Orders values by tag, so Metre sorts before Degree. The instance is compared first, then
        /// the argument, and a null argument sorts after a value by returning 1.
        /// </summary>
        public int CompareTo(PlantUnit obj)
        {
            if (this != null) {
                if (obj != null) {
                    int a = _tag, b = obj._tag;
                    // Returns the tag difference rather than -1 or 1, so only the sign matters.
                    // Metre against Degree gives 0 - 3 = -3.
                    return a == b ? 0 : a - b;
                } else return 1;
            } else return !(obj != null) ? 0 : -1;
        }

        /// <summary>
        /// Casts without a type check, so passing an object of any other type throws
        /// InvalidCastException rather than returning a value.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((PlantUnit)obj);

        /// <summary>
        /// Structural form of CompareTo. The result depends only on the two tags, just as in the
        /// typed overload.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var tobj = (PlantUnit)obj;
            if (this != null) {
                if ((PlantUnit)obj != null) {
                    int a = _tag, b = tobj._tag;
                    return a == b ? 0 : a - b;
                } else return 1;
            } else return !((PlantUnit)obj != null) ? 0 : -1;
        }

        /// <summary>
        /// Hash is the tag itself, so Radian hashes to 2, and equal values, which share a tag, hash
        /// alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : _tag;

        /// <summary>
        /// Routes through the structural overload so that both hash methods always agree.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Two values are equal exactly when their tags match. A null argument is never equal to an
        /// instance.
        /// </summary>
        public bool Equals(PlantUnit obj, IEqualityComparer comp)
        {
            if (this != null) {
                if (obj != null) {
                    int a = _tag, b = obj._tag;
                    return a == b;
                } else return false;
            } else return obj == null;
        }

        /// <summary>
        /// Returns false for anything that is not a PlantUnit, including null, instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var tobj = this;
            return obj is PlantUnit pu ? tobj.Equals(pu, comp) : false;
        }

        public bool Equals(PlantUnit obj)
        {
            if (this != null) {
                if (obj != null) {
                    int a = _tag, b = obj._tag;
                    return a == b;
                } else return false;
            } else return obj == null;
        }

        /// <summary>
        /// Type-tests before comparing, so unlike CompareTo(object) an argument of another type
        /// gives false rather than an exception.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is PlantUnit pu ? Equals(pu) : false;
    }

    /// <summary>
    /// Port direction with two cases, ActuatorInput=0 and SensorOutput=1. It follows the same
    /// tag-based scheme as PlantUnit, so ActuatorInput sorts first.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class PlantPortDirection : IEquatable<PlantPortDirection>, IStructuralEquatable, IComparable<PlantPortDirection>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case number that decides equality, hash and order. It must stay in step with the
        /// constants behind the IsActuatorInput and IsSensorOutput checks.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// One shared instance per direction, created once when the type initialises.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantPortDirection _unique_ActuatorInput = new PlantPortDirection(0);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlantPortDirection _unique_SensorOutput = new PlantPortDirection(1);

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantPortDirection))]
        [DebuggerNonUserCode]
        internal PlantPortDirection(int _tag) => this._tag = _tag;

        /// <summary>
        /// Returns the shared instance, so code that compares references still sees the same object
        /// for this case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlantPortDirection ActuatorInput { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get => _unique_ActuatorInput; }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsActuatorInput => Tag == 0;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlantPortDirection SensorOutput { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get => _unique_SensorOutput; }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSensorOutput => Tag == 1;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => _tag;

        /// <summary>
        /// Debugger text for the DebuggerDisplay attribute, built with F# printf formatting.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantPortDirection, string>>(
                new PrintfFormat<FSharpFunc<PlantPortDirection, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantPortDirection, string>>(
                new PrintfFormat<FSharpFunc<PlantPortDirection, string>, Unit, string, string, PlantPortDirection>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by tag, so ActuatorInput against SensorOutput gives 0 - 1 = -1. A null argument
        /// returns 1.
        /// </summary>
        public int CompareTo(PlantPortDirection obj)
        {
            if (this != null) {
                if (obj != null) {
                    int a = _tag, b = obj._tag;
                    return a == b ? 0 : a - b;
                } else return 1;
            } else return !(obj != null) ? 0 : -1;
        }

        /// <summary>
        /// Casts straight to PlantPortDirection, so another type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((PlantPortDirection)obj);

        /// <summary>
        /// Structural ordering that, like the typed overload, looks only at the two tags.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var tobj = (PlantPortDirection)obj;
            if (this != null) {
                if ((PlantPortDirection)obj != null) {
                    int a = _tag, b = tobj._tag;
                    return a == b ? 0 : a - b;
                } else return 1;
            } else return !((PlantPortDirection)obj != null) ? 0 : -1;
        }

        /// <summary>
        /// Hash equals the tag: 0 for ActuatorInput and 1 for SensorOutput.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : _tag;

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(PlantPortDirection obj, IEqualityComparer comp)
        {
            if (this != null) {
                if (obj != null) {
                    int a = _tag, b = obj._tag;
                    return a == b;
                } else return false;
            } else return obj == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var tobj = this;
            return obj is PlantPortDirection ppd ? tobj.Equals(ppd, comp) : false;
        }

        /// <summary>
        /// Equal exactly when the tags match, whether or not the two are the same object.
        /// </summary>
        public bool Equals(PlantPortDirection obj)
        {
            if (this != null) {
                if (obj != null) {
                    int a = _tag, b = obj._tag;
                    return a == b;
                } else return false;
            } else return obj == null;
        }

        /// <summary>
        /// Any argument that is not a PlantPortDirection, including null, gives false.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is PlantPortDirection ppd ? Equals(ppd) : false;
    }
}
