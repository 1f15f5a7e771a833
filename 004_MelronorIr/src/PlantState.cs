/*
 * Defines three sealed record classes of plain values: one with a string id, an optional conveyor
 * id and four doubles; one with two string ids and a double; one with two flags, optional fault
 * text, a list of doubles, an integer count and two doubles. Each stores its constructor arguments
 * in internal fields that getter-only properties expose. Each implements ordering, equality and
 * hashing over all its fields in declaration order, using the F# core library for option, list and
 * double handling. There are two equality paths: the plain IEquatable path, and the
 * IEqualityComparer path that structural collections use. Some comparisons are handed off to h.nn
 * members.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.Ir
{
    /// <summary>
    /// Record for one item: an id, an optional conveyor id and four double values. Ordering,
    /// equality and hashing all cover these six fields.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class PlantProductState : IEquatable<PlantProductState>, IComparable<PlantProductState>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Backing field for Id. Within this file only the constructor assigns it, and the property
        /// has no setter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string id;

        /// <summary>
        /// The index in CompilationMapping gives this field's place in the record, which matches
        /// the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [DebuggerNonUserCode]
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Holds None when no conveyor id is set. F# represents None as null, so C# code must check
        /// it before calling members on it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> conveyorId;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<string> ConveyorId
        {
            [DebuggerNonUserCode]
            get
            {
                return conveyorId;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double position;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double Position
        {
            [DebuggerNonUserCode]
            get
            {
                return position;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double velocity;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double Velocity
        {
            [DebuggerNonUserCode]
            get
            {
                return velocity;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double length;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public double Length
        {
            [DebuggerNonUserCode]
            get
            {
                return length;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double mass;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public double Mass
        {
            [DebuggerNonUserCode]
            get
            {
                return mass;
            }
        }

        /// <summary>
        /// DynamicDependency keeps every field and property of this type when the assembly is
        /// trimmed, so reflection-driven printing still finds them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantProductState))]
        public PlantProductState(string id, FSharpOption<string> conveyorId, double position, double velocity, double length, double mass)
        {
            // Arguments are stored exactly as given, with no validation: a null id or NaN doubles
            // stay in the record unchanged.
            this.id = id;
            this.conveyorId = conveyorId;
            this.position = position;
            this.velocity = velocity;
            this.length = length;
            this.mass = mass;
        }

        public override string ToString()
        {
            // "%+A" is F#'s structured formatting, so the text lists each record field with its
            // value.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantProductState, string>, Unit, string, string, PlantProductState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The ordering itself comes from h.nn.col. The null branch returns 0 when both sides are
        /// null and -1 when only the receiver is.
        /// </summary>
        public int CompareTo(PlantProductState obj)
        {
            if (this is null)
            {
                return -(obj is null ? 0 : 1);
            }

            return h.nn.col(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an argument of another type, while a null
            // argument passes through as null.
            return CompareTo((PlantProductState)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            PlantProductState obj2 = (PlantProductState)obj;

            if (this is null)
            {
                return -(((PlantProductState)obj) is null ? 0 : 1);
            }

            // Hands h.nn.con the caller's comparer together with both the untyped argument and its
            // typed cast.
            return h.nn.con(comp, this, obj, obj2, null);
        }

        /// <summary>
        /// Fields are folded from last declared (mass) to first (id). Each step adds the field's
        /// hash and the previous value shifted left 6 and right 2 to a fixed constant. Starting
        /// from 0, the first step gives the constant plus hash(mass). Because of the shifts,
        /// swapping two equal-typed values usually changes the result.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is null)
            {
                return 0;
            }

            IEqualityComparer gcomp = comp;

            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, mass) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, length) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, velocity) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, position) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, conveyorId) + ((num << 6) + (num >> 2)));
            // A null id adds 0. The string's own hash is used, so the comparer has no effect on
            // this field.
            num = -1640531527 + ((id?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode()
        {
            // Goes through the comparer overload with F#'s generic equality comparer, so both hash
            // paths share one mixing scheme.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Short-circuits in field order. The id is compared with string.Equals (ordinal),
        /// conveyorId through the comparer, and the four doubles with ==, so a NaN in any of them
        /// makes the records unequal, even against the same instance.
        /// </summary>
        public bool Equals(PlantProductState obj, IEqualityComparer comp)
        {
            if (this is null)
            {
                return (object)obj is null;
            }

            if (obj is null)
            {
                return false;
            }

            IEqualityComparer gcomp = comp;

            // A different id returns false without reading any other field.
            if (string.Equals(id, obj.id))
            {
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(gcomp, conveyorId, obj.conveyorId)
                    && position == obj.position
                    && velocity == obj.velocity
                    && length == obj.length
                    && mass == obj.mass;
            }

            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            PlantProductState obj2 = this;
            object obj3 = obj;

            // A null argument or one of another type gives false before the typed overload runs.
            return obj3 is PlantProductState obj4 && obj2.Equals(obj4, comp);
        }

        public bool Equals(PlantProductState obj)
        {
            if (this is null)
            {
                return (object)obj is null;
            }

            if (obj is null)
            {
                return false;
            }

            // Compares id ordinally, then conveyorId with F# equality, then leaves the remaining
            // check to h.nn.coo.
            return string.Equals(id, obj.id)
                && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(conveyorId, obj.conveyorId)
                   && h.nn.coo(this, obj, null));
        }

        public sealed override bool Equals(object obj)
        {
            // The as-cast turns any other type into null, so both that case and a null argument
            // return false.
            PlantProductState obj2 = obj as PlantProductState;

            return obj2 is not null && Equals(obj2);
        }
    }

    /// <summary>
    /// Record pairing a product id with another id and a double impulse value.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class PlantContactState : IEquatable<PlantContactState>, IComparable<PlantContactState>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Primary sort key: CompareTo orders by this field before anything else.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string productId;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string ProductId
        {
            [DebuggerNonUserCode]
            get
            {
                return productId;
            }
        }

        /// <summary>
        /// Secondary sort key, consulted only when productIds compare equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string otherId;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string OtherId
        {
            [DebuggerNonUserCode]
            get
            {
                return otherId;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double impulse;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double Impulse
        {
            [DebuggerNonUserCode]
            get
            {
                return impulse;
            }
        }

        /// <summary>
        /// Stores the three values unchecked: null ids and NaN impulse are accepted.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantContactState))]
        public PlantContactState(string productId, string otherId, double impulse)
        {
            this.productId = productId;
            this.otherId = otherId;
            this.impulse = impulse;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantContactState, string>, Unit, string, string, PlantContactState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by productId, then otherId (both ordinal), then impulse, and returns the first
        /// nonzero result. For example, ("a","x",5) against ("a","y",1) is decided by otherId and
        /// comes out negative, whatever the impulses are.
        /// </summary>
        public int CompareTo(PlantContactState obj)
        {
            if (this is not null)
            {
                PlantContactState obj2 = obj;

                if (obj2 is not null)
                {
                    // Used only in the NaN case below; every other outcome is decided without it.
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    int num = string.CompareOrdinal(productId, obj2.productId);

                    if (num == 0)
                    {
                        int num2 = string.CompareOrdinal(otherId, obj2.otherId);

                        if (num2 == 0)
                        {
                            double num3 = impulse;
                            double num4 = obj2.impulse;

                            // When neither < nor > holds but the values still differ, at least one
                            // of them is NaN, and F# generic comparison decides the order. Equal
                            // values give 0.
                            return num3 < num4
                                ? -1
                                : num3 > num4
                                ? 1
                                : num3 != num4
                                ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, num3, num4)
                                : 0;
                        }
                        else
                        {
                            return num2;
                        }
                    }
                    else
                    {
                        return num;
                    }
                }

                // Any non-null record sorts after a null argument.
                return 1;
            }

            // The null-receiver branch mirrors that: 0 against null, -1 otherwise.
            if ((obj is null))
            {
                return 0;
            }

            return -1;
        }

        public int CompareTo(object obj)
        {
            // Throws InvalidCastException for a non-null argument of another type.
            return CompareTo((PlantContactState)obj);
        }

        /// <summary>
        /// Same three-key ordering as CompareTo, except that the caller's comparer settles a NaN
        /// impulse tie.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            PlantContactState obj2 = (PlantContactState)obj;

            if (this is not null)
            {
                if (obj2 is not null)
                {
                    IComparer gcomp = comp;
                    int num = string.CompareOrdinal(productId, obj2.productId);

                    if (num == 0)
                    {
                        int num2 = string.CompareOrdinal(otherId, obj2.otherId);

                        if (num2 == 0)
                        {
                            double num3 = impulse;
                            double num4 = obj2.impulse;

                            return num3 < num4
                                ? -1
                                : num3 > num4
                                ? 1
                                : num3 != num4
                                ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(gcomp, num3, num4)
                                : 0;
                        }
                        else
                        {
                            return num2;
                        }
                    }
                    else
                    {
                        return num;
                    }
                }

                return 1;
            }

            if (((PlantContactState)obj) is null)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Folds impulse, then otherId, then productId with the same shift-and-add step as the
        /// other records. A null id adds 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is null)
            {
                return 0;
            }

            IEqualityComparer gcomp = comp;

            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, impulse) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((otherId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((productId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// This comparer path compares impulse with ==, so two records whose impulse is NaN are
        /// unequal here.
        /// </summary>
        public bool Equals(PlantContactState obj, IEqualityComparer comp)
        {
            if (this is null)
            {
                return (object)obj is null;
            }

            if (obj is null)
            {
                return false;
            }

            // A productId mismatch ends the check at once.
            if (string.Equals(productId, obj.productId))
            {
                return string.Equals(otherId, obj.otherId)
                    && impulse == obj.impulse;
            }

            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            PlantContactState obj2 = this;
            object obj3 = obj;

            return obj3 is PlantContactState obj4 && obj2.Equals(obj4, comp);
        }

        /// <summary>
        /// Unlike the comparer path, this path treats two NaN impulses as equal, so a record with
        /// NaN impulse equals itself.
        /// </summary>
        public bool Equals(PlantContactState obj)
        {
            if (this is null)
            {
                return (object)obj is null;
            }

            if (obj is null)
            {
                return false;
            }

            // Both ids are compared ordinally. The last clause accepts either identical values or
            // NaN on both sides.
            return string.Equals(productId, obj.productId)
                && string.Equals(otherId, obj.otherId)
                && (impulse == obj.impulse || (double.IsNaN(impulse) && double.IsNaN(obj.impulse)));
        }

        public sealed override bool Equals(object obj)
        {
            // Null or a different type yields false.
            PlantContactState obj2 = obj as PlantContactState;

            return obj2 is not null && Equals(obj2);
        }
    }

    /// <summary>
    /// Record of two flags, optional fault text, a list of doubles, an iteration count and two
    /// error values.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class PlantIkState : IEquatable<PlantIkState>, IComparable<PlantIkState>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool previousRequest;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public bool PreviousRequest
        {
            [DebuggerNonUserCode]
            get
            {
                return previousRequest;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool ready;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public bool Ready
        {
            [DebuggerNonUserCode]
            get
            {
                return ready;
            }
        }

        /// <summary>
        /// None when there is no fault text. At run time that None is null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> fault;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<string> Fault
        {
            [DebuggerNonUserCode]
            get
            {
                return fault;
            }
        }

        /// <summary>
        /// An immutable F# list. Equality and hashing look at its elements, not at reference
        /// identity.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<double> solution;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<double> Solution
        {
            [DebuggerNonUserCode]
            get
            {
                return solution;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int iterations;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int Iterations
        {
            [DebuggerNonUserCode]
            get
            {
                return iterations;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double positionError;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public double PositionError
        {
            [DebuggerNonUserCode]
            get
            {
                return positionError;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double rotationError;

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public double RotationError
        {
            [DebuggerNonUserCode]
            get
            {
                return rotationError;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantIkState))]
        public PlantIkState(bool previousRequest, bool ready, FSharpOption<string> fault, FSharpList<double> solution, int iterations, double positionError, double rotationError)
        {
            this.previousRequest = previousRequest;
            this.ready = ready;
            this.fault = fault;
            this.solution = solution;
            this.iterations = iterations;
            this.positionError = positionError;
            this.rotationError = rotationError;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantIkState, string>, Unit, string, string, PlantIkState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Null arguments are settled here: null sorts first, and two nulls are equal. Ordering of
        /// two real records comes from h.nn.coq.
        /// </summary>
        public int CompareTo(PlantIkState obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    return h.nn.coq(this, obj, null);
                }

                return 1;
            }

            if ((obj is null))
            {
                return 0;
            }

            return -1;
        }

        public int CompareTo(object obj)
        {
            // A non-null argument of another type throws InvalidCastException from the cast.
            return CompareTo((PlantIkState)obj);
        }

        /// <summary>
        /// Same null handling as CompareTo, but the caller's comparer is forwarded to h.nn.cos.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            PlantIkState obj2 = (PlantIkState)obj;

            if (this is not null)
            {
                if (((PlantIkState)obj) is not null)
                {
                    return h.nn.cos(comp, this, obj2, null);
                }

                return 1;
            }

            if (((PlantIkState)obj) is null)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Fields are folded from rotationError back to previousRequest. Booleans add 1 or 0 and
        /// iterations adds its raw value. With all other hashes equal, records that differ only in
        /// ready therefore differ at one step of the fold.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is null)
            {
                return 0;
            }

            IEqualityComparer gcomp = comp;

            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, rotationError) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, positionError) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (iterations + ((num << 6) + (num >> 2)));
            // This calls an instance method on solution, so this path needs a non-null list. The
            // list hashes its elements with the given comparer.
            num = -1640531527 + (solution.GetHashCode(gcomp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(gcomp, fault) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((ready ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((previousRequest ? 1 : 0) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the cheap flags first, then fault through the comparer, then solution element by
        /// element, then iterations. The error values use ==, so a NaN error makes the records
        /// unequal.
        /// </summary>
        public bool Equals(PlantIkState obj, IEqualityComparer comp)
        {
            if (this is null)
            {
                return (object)obj is null;
            }

            if (obj is null)
            {
                return false;
            }

            IEqualityComparer gcomp = comp;

            return previousRequest == obj.previousRequest
                && ready == obj.ready
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(gcomp, fault, obj.fault)
                && solution.Equals((object)obj.solution, gcomp)
                && iterations == obj.iterations
                && positionError == obj.positionError
                && rotationError == obj.rotationError;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            PlantIkState obj2 = this;
            object obj3 = obj;

            return obj3 is PlantIkState obj4 && obj2.Equals(obj4, comp);
        }

        /// <summary>
        /// After the null checks, the field comparison is left to h.nn.cot.
        /// </summary>
        public bool Equals(PlantIkState obj)
        {
            if (this is null)
            {
                return (object)obj is null;
            }

            if (obj is null)
            {
                return false;
            }

            return h.nn.cot(this, obj, null);
        }

        public sealed override bool Equals(object obj)
        {
            // Anything that isn't a PlantIkState, including null, returns false without calling
            // the typed overload.
            PlantIkState obj2 = obj as PlantIkState;

            return obj2 is not null && Equals(obj2);
        }
    }
}
