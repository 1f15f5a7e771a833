/*
 * Defines two immutable records for a serial kinematic chain, compared by content rather than by
 * reference. PlantIkConfiguration holds solver port names, tolerances, damping, an iteration cap
 * and a task string. PlantSerialChain holds an id, a solver reference, a base transform list,
 * ordered DH links and an optional PlantIkConfiguration. In each type the comparer-taking
 * CompareTo, GetHashCode and Equals do the field-by-field work, and the parameterless overloads
 * pass in the F# generic comparer. The typed Equals overloads instead compare fields directly with
 * equivalence-relation equality. PlantSerialChain reaches PlantIkConfiguration's members through
 * the F# generic option helpers.
 */
using System;
using System.Collections;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Kinematic solver configuration for a named serial chain.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PlantIkConfiguration : IEquatable<PlantIkConfiguration>, IStructuralEquatable, IComparable<PlantIkConfiguration>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Stores every argument as given with no checks, so nothing here ensures that TargetPorts
        /// and SolutionPorts have one entry per chain link, that tolerances are positive or that
        /// strings are non-null.
        /// </summary>
        public PlantIkConfiguration(PlantSolverRef solver, string requestPort, FSharpList<string> targetPorts, string readyPort, string faultPort, FSharpList<string> solutionPorts, double positionTolerance, double rotationTolerance, double damping, int maxIterations, string task)
        {
            Solver = solver;
            RequestPort = requestPort;
            TargetPorts = targetPorts;
            ReadyPort = readyPort;
            FaultPort = faultPort;
            SolutionPorts = solutionPorts;
            PositionTolerance = positionTolerance;
            RotationTolerance = rotationTolerance;
            Damping = damping;
            MaxIterations = maxIterations;
            Task = task;
        }

        /// <summary>The solver element to mount.</summary>
        public PlantSolverRef Solver { get; }

        /// <summary>Request port name on the solver element.</summary>
        public string RequestPort { get; }

        /// <summary>Target port names on the solver, one per chain link.</summary>
        public FSharpList<string> TargetPorts { get; }

        /// <summary>Ready port name on the solver element.</summary>
        public string ReadyPort { get; }

        /// <summary>Fault port name on the solver element.</summary>
        public string FaultPort { get; }

        /// <summary>Joint solution port names on the solver element, one per chain link.</summary>
        public FSharpList<string> SolutionPorts { get; }

        /// <summary>Position tolerance.</summary>
        public double PositionTolerance { get; }

        /// <summary>Angular tolerance.</summary>
        public double RotationTolerance { get; }

        /// <summary>Per-iteration update weight.</summary>
        public double Damping { get; }

        /// <summary>Per-target iteration cap.</summary>
        public int MaxIterations { get; }

        /// <summary>URI of the task this chain drives.</summary>
        public string Task { get; }

        /// <summary>
        /// Formats the record with the F# "%+A" pattern, which prints each field by name, including
        /// nested lists and the solver reference.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantIkConfiguration, string>>(
                new PrintfFormat<FSharpFunc<PlantIkConfiguration, string>, Unit, string, string, PlantIkConfiguration>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Forwards to the comparer overload with LanguagePrimitives.GenericComparer, so ordering
        /// follows F# structural comparison for the lists and doubles.
        /// </summary>
        public int CompareTo(PlantIkConfiguration obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type; a null argument
        /// casts to null and yields 1 from the overload below.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PlantIkConfiguration)obj);
        }

        /// <summary>
        /// Orders lexicographically by field in declaration order, and the first field that differs
        /// decides the result; a null other sorts before this instance.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PlantIkConfiguration)obj;
            if (other == null)
            {
                return 1;
            }

            // Solver is compared first, so two configurations for different solvers never reach
            // the port or tolerance checks.
            int c = Solver.CompareTo((object)other.Solver, comp);
            if (c != 0) return c;
            // Ordinal comparison works on raw character codes and ignores culture, and a null
            // string sorts before any non-null string.
            c = string.CompareOrdinal(RequestPort, other.RequestPort);
            if (c != 0) return c;
            c = TargetPorts.CompareTo((object)other.TargetPorts, comp);
            if (c != 0) return c;
            c = string.CompareOrdinal(ReadyPort, other.ReadyPort);
            if (c != 0) return c;
            c = string.CompareOrdinal(FaultPort, other.FaultPort);
            if (c != 0) return c;
            c = SolutionPorts.CompareTo((object)other.SolutionPorts, comp);
            if (c != 0) return c;
            // The three doubles are compared through the supplied comparer, so NaN handling is up
            // to that comparer rather than to the plain relational operators.
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, PositionTolerance, other.PositionTolerance);
            if (c != 0) return c;
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, RotationTolerance, other.RotationTolerance);
            if (c != 0) return c;
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, Damping, other.Damping);
            if (c != 0) return c;
            // Compared inline rather than through comp; for example 50 against 100 gives -1, so a
            // lower iteration cap sorts first when every earlier field is equal.
            c = MaxIterations < other.MaxIterations ? -1 : (MaxIterations > other.MaxIterations ? 1 : 0);
            if (c != 0) return c;
            return string.CompareOrdinal(Task, other.Task);
        }

        /// <summary>
        /// Folds the fields into one hash in reverse declaration order, Task first and Solver last.
        /// Each step adds the constant, the field's hash and a shifted mix of the running value, so
        /// the result depends on field order as well as field values.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Starting from zero, the shift terms vanish on this first step; a null Task therefore
            // leaves hash equal to -1640531527.
            hash = -1640531527 + ((Task == null ? 0 : Task.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (MaxIterations + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, Damping) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, RotationTolerance) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, PositionTolerance) + ((hash << 6) + (hash >> 2)));
            // The list hashes go through comp so their elements are hashed structurally,
            // consistent with the comparer-based Equals below.
            hash = -1640531527 + (SolutionPorts.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((FaultPort == null ? 0 : FaultPort.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((ReadyPort == null ? 0 : ReadyPort.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (TargetPorts.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((RequestPort == null ? 0 : RequestPort.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            // Fields that Equals treats as equal must hash the same, so any field added to Equals
            // or CompareTo also needs a step here.
            hash = -1640531527 + (Solver.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Uses the F# generic equality comparer, the same one the structural Equals path expects,
        /// so equal records land in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks fields in declaration order and stops at the first mismatch; the list and double
        /// checks go through comp, while the strings use ordinal string.Equals.
        /// </summary>
        public bool Equals(PlantIkConfiguration obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            return Solver.Equals(obj.Solver, comp)
                && string.Equals(RequestPort, obj.RequestPort)
                && TargetPorts.Equals((object)obj.TargetPorts, comp)
                && string.Equals(ReadyPort, obj.ReadyPort)
                && string.Equals(FaultPort, obj.FaultPort)
                && SolutionPorts.Equals((object)obj.SolutionPorts, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double>(comp, PositionTolerance, obj.PositionTolerance)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double>(comp, RotationTolerance, obj.RotationTolerance)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double>(comp, Damping, obj.Damping)
                && MaxIterations == obj.MaxIterations
                && string.Equals(Task, obj.Task);
        }

        /// <summary>
        /// Returns false for null or any non-PlantIkConfiguration object instead of throwing,
        /// unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as PlantIkConfiguration;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Unlike the comparer overload, this one uses equivalence-relation equality for the lists
        /// and doubles, under which NaN equals NaN, so a configuration with a NaN tolerance still
        /// equals itself.
        /// </summary>
        public bool Equals(PlantIkConfiguration obj)
        {
            if (obj == null)
            {
                return false;
            }

            return Solver.Equals(obj.Solver)
                && string.Equals(RequestPort, obj.RequestPort)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(TargetPorts, obj.TargetPorts)
                && string.Equals(ReadyPort, obj.ReadyPort)
                && string.Equals(FaultPort, obj.FaultPort)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(SolutionPorts, obj.SolutionPorts)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double>(PositionTolerance, obj.PositionTolerance)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double>(RotationTolerance, obj.RotationTolerance)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double>(Damping, obj.Damping)
                && MaxIterations == obj.MaxIterations
                && string.Equals(Task, obj.Task);
        }

        /// <summary>
        /// Routes through the typed Equals, so collections that call object.Equals get the same
        /// NaN-equals-NaN behaviour.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as PlantIkConfiguration;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// A named serial chain: a base transform, an ordered list of DH links,
    /// and an optional kinematic solver configuration.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PlantSerialChain : IEquatable<PlantSerialChain>, IStructuralEquatable, IComparable<PlantSerialChain>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Stores arguments unchanged; nothing ties this Solver to Ik's Solver or checks the length
        /// of BaseTransform against a transform layout.
        /// </summary>
        public PlantSerialChain(string id, PlantSolverRef solver, FSharpList<double> baseTransform, FSharpList<PlantDhLink> links, FSharpOption<PlantIkConfiguration> ik)
        {
            Id = id;
            Solver = solver;
            BaseTransform = baseTransform;
            Links = links;
            Ik = ik;
        }

        /// <summary>Identifier of the chain.</summary>
        public string Id { get; }

        /// <summary>The solver reference of the chain.</summary>
        public PlantSolverRef Solver { get; }

        /// <summary>Rigid transform from owner origin to chain frame 0.</summary>
        public FSharpList<double> BaseTransform { get; }

        /// <summary>Ordered DH links from chain base to chain tip.</summary>
        public FSharpList<PlantDhLink> Links { get; }

        /// <summary>Optional kinematic configuration; None on passive chains.</summary>
        public FSharpOption<PlantIkConfiguration> Ik { get; }

        /// <summary>
        /// Prints with "%+A", which includes the nested PlantIkConfiguration when Ik is Some.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantSerialChain, string>>(
                new PrintfFormat<FSharpFunc<PlantSerialChain, string>, Unit, string, string, PlantSerialChain>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Forwards with the F# generic comparer, so lists and the option compare structurally,
        /// element by element.
        /// </summary>
        public int CompareTo(PlantSerialChain obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// Casting throws for a non-PlantSerialChain argument; a null argument ends in the null
        /// branch below and returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PlantSerialChain)obj);
        }

        /// <summary>
        /// Orders by Id, then Solver, BaseTransform, Links and Ik, with the first non-zero result
        /// deciding, so chains sort by Id before anything else.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PlantSerialChain)obj;
            if (other == null)
            {
                return 1;
            }

            int c = string.CompareOrdinal(Id, other.Id);
            if (c != 0) return c;
            c = Solver.CompareTo((object)other.Solver, comp);
            if (c != 0) return c;
            // List comparison walks both lists in step; when one list is a prefix of the other,
            // the shorter list sorts first.
            c = BaseTransform.CompareTo((object)other.BaseTransform, comp);
            if (c != 0) return c;
            c = Links.CompareTo((object)other.Links, comp);
            if (c != 0) return c;
            // Compares the options through the F# generic helper, which compares the contained
            // configurations when both chains have an Ik.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<PlantIkConfiguration>>(comp, Ik, other.Ik);
        }

        /// <summary>
        /// Hashes in reverse field order, Ik first and Id last, using the same additive shift mix
        /// as PlantIkConfiguration.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // The option helper hashes the contained configuration through comp when Ik is Some.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<PlantIkConfiguration>>(comp, Ik) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (Links.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (BaseTransform.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (Solver.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            // Id is folded in last, so its hash gets the fewest further mixing steps.
            hash = -1640531527 + ((Id == null ? 0 : Id.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Delegates to the comparer overload with the F# generic equality comparer, keeping the
        /// hash consistent with structural equality.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks Id with ordinal string equality first, then the remaining fields through comp,
        /// and stops at the first mismatch.
        /// </summary>
        public bool Equals(PlantSerialChain obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            return string.Equals(Id, obj.Id)
                && Solver.Equals(obj.Solver, comp)
                && BaseTransform.Equals((object)obj.BaseTransform, comp)
                && Links.Equals((object)obj.Links, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<PlantIkConfiguration>>(comp, Ik, obj.Ik);
        }

        /// <summary>
        /// Non-PlantSerialChain objects and null give false rather than an exception.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as PlantSerialChain;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses equivalence-relation equality for the lists and the option, so NaN entries in
        /// BaseTransform compare equal to themselves here, while the comparer overload leaves that
        /// to its comparer.
        /// </summary>
        public bool Equals(PlantSerialChain obj)
        {
            if (obj == null)
            {
                return false;
            }

            return string.Equals(Id, obj.Id)
                && Solver.Equals(obj.Solver)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<double>>(BaseTransform, obj.BaseTransform)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantDhLink>>(Links, obj.Links)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<PlantIkConfiguration>>(Ik, obj.Ik);
        }

        /// <summary>
        /// Forwards to the typed Equals, making dictionary and set lookups follow its
        /// NaN-equals-NaN rule.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as PlantSerialChain;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
