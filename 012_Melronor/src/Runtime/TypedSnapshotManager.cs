/*
 * Holds two record types that bundle a TypedSnapshotState with a string-keyed ScalarValue input
 * map and a string-keyed optional-bool pulse map. TypedSnapshotCommit adds a ScanSnapshot, and
 * TypedSnapshotFailure adds a TypedInputError. Both provide structural equality, hashing and
 * ordering, so they can be compared, sorted or used as keys in sets and maps. In each type the
 * typed overloads do the work field by field in record order. The object overloads cast or
 * type-test and then delegate. The comparer-taking overloads pass the supplied comparer down into
 * every field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    /// <summary>
    /// Record holding a snapshot state, a ScanSnapshot and the input and pulse maps. Equality,
    /// hashing and ordering all walk the fields in the order state, snapshot, inputs, pulses. Two
    /// commits are equal only when every field matches, and ordering is lexicographic over that
    /// sequence.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TypedSnapshotCommit : IEquatable<TypedSnapshotCommit>, IStructuralEquatable, IComparable<TypedSnapshotCommit>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are internal and read only through getters. Code in this assembly can
        /// still reassign them, and doing so after a commit is stored in a set, map or dictionary
        /// would change its hash and ordering while it sits there.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TypedSnapshotState committedState;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ScanSnapshot scanSnapshot;
        /// <summary>
        /// Input values keyed by name. F# maps keep their entries sorted by key, so two maps with
        /// the same entries compare and hash alike however they were built.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, ScalarValue> inputValues;
        /// <summary>
        /// Per-name pulse entries. None and Some false are distinct values, so they make two
        /// commits unequal and hash differently.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, FSharpOption<bool>> pulseValues;

        /// <summary>
        /// The CompilationMapping index gives each property its position in the record, matching
        /// the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public TypedSnapshotState State
        {
            [DebuggerNonUserCode]
            get
            {
                return committedState;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public ScanSnapshot Snapshot
        {
            [DebuggerNonUserCode]
            get
            {
                return scanSnapshot;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpMap<string, ScalarValue> Inputs
        {
            [DebuggerNonUserCode]
            get
            {
                return inputValues;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpMap<string, FSharpOption<bool>> Pulses
        {
            [DebuggerNonUserCode]
            get
            {
                return pulseValues;
            }
        }

        /// <summary>
        /// DynamicDependency keeps this type's fields and properties from being trimmed whenever
        /// the constructor is kept, since %+A printing reads them by reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypedSnapshotCommit))]
        public TypedSnapshotCommit(TypedSnapshotState state, ScanSnapshot snapshot, FSharpMap<string, ScalarValue> inputs, FSharpMap<string, FSharpOption<bool>> pulses)
        {
            // Stores each argument as given. F# maps are immutable, so a caller cannot later
            // change the commit's inputs or pulses through the maps it passed.
            this.committedState = state;
            this.scanSnapshot = snapshot;
            this.inputValues = inputs;
            this.pulseValues = pulses;
        }

        public override string ToString()
        {
            // Formats the whole record with F# structured %+A printing, naming each field with its
            // value. The format object is built anew on every call.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TypedSnapshotCommit, string>, Unit, string, string, TypedSnapshotCommit>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders commits lexicographically: state, then snapshot, then inputs, then pulses,
        /// returning at the first field that differs. A null argument sorts before any commit, so
        /// x.CompareTo(null) returns 1.
        /// </summary>
        public int CompareTo(TypedSnapshotCommit obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int stateOrder;
                    // Nested fields are compared with the F# generic comparer, the same comparer a
                    // caller could pass to CompareTo(object, IComparer).
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    TypedSnapshotState thisState = committedState;
                    TypedSnapshotState otherState = obj.committedState;
                    stateOrder = thisState.CompareTo(otherState, genericComparer);
                    // Example: if the states differ, their sign is returned and neither the
                    // snapshots nor the maps are examined. Only when stateOrder is 0 does the
                    // snapshot decide.
                    if (stateOrder < 0)
                    {
                        return stateOrder;
                    }
                    if (stateOrder > 0)
                    {
                        return stateOrder;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int snapshotOrder;
                    ScanSnapshot thisSnapshot = scanSnapshot;
                    ScanSnapshot otherSnapshot = obj.scanSnapshot;
                    snapshotOrder = thisSnapshot.CompareTo(otherSnapshot, genericComparer);
                    if (snapshotOrder < 0)
                    {
                        return snapshotOrder;
                    }
                    if (snapshotOrder > 0)
                    {
                        return snapshotOrder;
                    }
                    // Maps are compared entry by entry in key order, and the first differing key
                    // or value settles the result.
                    int inputOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, inputValues, obj.inputValues);
                    if (inputOrder < 0)
                    {
                        return inputOrder;
                    }
                    if (inputOrder > 0)
                    {
                        return inputOrder;
                    }
                    // Pulses are the last tie-breaker, so their result is returned directly,
                    // including 0 when all four fields match.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, pulseValues, obj.pulseValues);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is a non-null object of another type. A
        /// null obj passes through and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((TypedSnapshotCommit)obj);
        }

        /// <summary>
        /// Same field order as the typed overload, but the supplied comparer is passed to every
        /// nested comparison, so the caller decides how nested values are ordered.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // Casting before any null test means a wrongly typed obj throws instead of being
            // ordered.
            TypedSnapshotCommit other = (TypedSnapshotCommit)obj;
            if (this != null)
            {
                if ((TypedSnapshotCommit)obj != null)
                {
                    int stateOrder;
                    TypedSnapshotState thisState = committedState;
                    TypedSnapshotState otherState = other.committedState;
                    stateOrder = thisState.CompareTo(otherState, comp);
                    if (stateOrder < 0)
                    {
                        return stateOrder;
                    }
                    if (stateOrder > 0)
                    {
                        return stateOrder;
                    }
                    int snapshotOrder;
                    ScanSnapshot thisSnapshot = scanSnapshot;
                    ScanSnapshot otherSnapshot = other.scanSnapshot;
                    snapshotOrder = thisSnapshot.CompareTo(otherSnapshot, comp);
                    if (snapshotOrder < 0)
                    {
                        return snapshotOrder;
                    }
                    if (snapshotOrder > 0)
                    {
                        return snapshotOrder;
                    }
                    int inputOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, inputValues, other.inputValues);
                    if (inputOrder < 0)
                    {
                        return inputOrder;
                    }
                    if (inputOrder > 0)
                    {
                        return inputOrder;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, pulseValues, other.pulseValues);
                }
                return 1;
            }
            if ((TypedSnapshotCommit)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Combines the four field hashes with a shift-and-add mix, starting with the pulses and
        /// ending with the state. Every field that Equals checks feeds the hash, each hashed
        /// through the supplied comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // With hash at 0 the shift terms vanish, so this step leaves the constant plus the
                // pulse hash; for example, a pulse hash of 10 gives -1640531517. Each later step
                // shifts the running value left by 6 and arithmetically right by 2 before adding.
                // In the default unchecked context, int overflow wraps around.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, pulseValues) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, inputValues) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (scanSnapshot.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                // The state's hash is added last, so it goes through no further shifting before
                // being returned.
                return -1640531527 + (committedState.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            }
            return 0;
        }

        /// <summary>
        /// Delegates to the comparer-taking overload with the F# generic equality comparer; this is
        /// the hash that dictionaries and hash sets see.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks state, snapshot, inputs and pulses in turn, passing the supplied comparer into
        /// each, and stops at the first mismatch. A null obj is unequal to any commit.
        /// </summary>
        public bool Equals(TypedSnapshotCommit obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    TypedSnapshotState thisState = committedState;
                    TypedSnapshotState otherState = obj.committedState;
                    if (thisState.Equals(otherState, comp))
                    {
                        ScanSnapshot thisSnapshot = scanSnapshot;
                        ScanSnapshot otherSnapshot = obj.scanSnapshot;
                        if (thisSnapshot.Equals(otherSnapshot, comp))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, inputValues, obj.inputValues))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, pulseValues, obj.pulseValues);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Type-tests with as rather than casting, so null or an object of another type yields
        /// false instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            TypedSnapshotCommit typedSnapshotCommit;
            if ((typedSnapshotCommit = obj as TypedSnapshotCommit) != null)
            {
                return Equals(typedSnapshotCommit, comp);
            }
            return false;
        }

        /// <summary>
        /// Same field order as the comparer overload, but without a supplied comparer. The nested
        /// records use their own Equals, and the maps use the ER form of F# generic equality.
        /// </summary>
        public bool Equals(TypedSnapshotCommit obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    TypedSnapshotState thisState = committedState;
                    TypedSnapshotState otherState = obj.committedState;
                    if (thisState.Equals(otherState))
                    {
                        ScanSnapshot thisSnapshot = scanSnapshot;
                        ScanSnapshot otherSnapshot = obj.scanSnapshot;
                        if (thisSnapshot.Equals(otherSnapshot))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(inputValues, obj.inputValues))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(pulseValues, obj.pulseValues);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Override used by object-based collections; delegates to the typed Equals after a type
        /// test.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            TypedSnapshotCommit typedSnapshotCommit;
            if ((typedSnapshotCommit = obj as TypedSnapshotCommit) != null)
            {
                return Equals(typedSnapshotCommit);
            }
            return false;
        }
    }

    /// <summary>
    /// Record pairing a TypedInputError with the state and the input and pulse maps. Its equality,
    /// hashing and ordering mirror TypedSnapshotCommit but lead with the error, so failures sort by
    /// error first, then by state, inputs and pulses.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TypedSnapshotFailure : IEquatable<TypedSnapshotFailure>, IStructuralEquatable, IComparable<TypedSnapshotFailure>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Field 0, so it dominates ordering: two failures with different errors are ordered by the
        /// error alone, whatever their states hold.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TypedInputError inputError;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TypedSnapshotState failedState;
        /// <summary>
        /// As in the commit record, the input and pulse maps are compared and hashed by their
        /// entries in key order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, ScalarValue> failedInputs;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, FSharpOption<bool>> failedPulses;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public TypedInputError Error
        {
            [DebuggerNonUserCode]
            get
            {
                return inputError;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public TypedSnapshotState State
        {
            [DebuggerNonUserCode]
            get
            {
                return failedState;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpMap<string, ScalarValue> Inputs
        {
            [DebuggerNonUserCode]
            get
            {
                return failedInputs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpMap<string, FSharpOption<bool>> Pulses
        {
            [DebuggerNonUserCode]
            get
            {
                return failedPulses;
            }
        }

        /// <summary>
        /// DynamicDependency keeps the fields and properties from being trimmed alongside this
        /// constructor, so reflection-based %+A printing can still read them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypedSnapshotFailure))]
        public TypedSnapshotFailure(TypedInputError error, TypedSnapshotState state, FSharpMap<string, ScalarValue> inputs, FSharpMap<string, FSharpOption<bool>> pulses)
        {
            // Arguments are stored in record-field order, error, state, inputs, pulses, which is
            // the order every comparison below follows.
            this.inputError = error;
            this.failedState = state;
            this.failedInputs = inputs;
            this.failedPulses = pulses;
        }

        public override string ToString()
        {
            // Prints all four fields through %+A, building the format object on each call.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TypedSnapshotFailure, string>, Unit, string, string, TypedSnapshotFailure>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic over error, state, inputs and pulses, returning at the first nonzero
        /// result. A null argument gives 1, and two nulls compare as 0.
        /// </summary>
        public int CompareTo(TypedSnapshotFailure obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int errorOrder;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    TypedInputError thisError = inputError;
                    TypedInputError otherError = obj.inputError;
                    // The order among errors is whatever TypedInputError's own structural
                    // CompareTo defines when given the generic comparer.
                    errorOrder = thisError.CompareTo(otherError, genericComparer);
                    if (errorOrder < 0)
                    {
                        return errorOrder;
                    }
                    if (errorOrder > 0)
                    {
                        return errorOrder;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int stateOrder;
                    TypedSnapshotState thisState = failedState;
                    TypedSnapshotState otherState = obj.failedState;
                    stateOrder = thisState.CompareTo(otherState, genericComparer);
                    if (stateOrder < 0)
                    {
                        return stateOrder;
                    }
                    if (stateOrder > 0)
                    {
                        return stateOrder;
                    }
                    // Reached only when error and state both compare equal. The input maps are
                    // then compared entry by entry in key order.
                    int inputOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, failedInputs, obj.failedInputs);
                    if (inputOrder < 0)
                    {
                        return inputOrder;
                    }
                    if (inputOrder > 0)
                    {
                        return inputOrder;
                    }
                    // Pulses break the final tie, and their result, including 0, is returned as
                    // is.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, failedPulses, obj.failedPulses);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // A non-null object of another type makes the cast throw; null yields 1.
            return CompareTo((TypedSnapshotFailure)obj);
        }

        /// <summary>
        /// Same order as the typed overload, with the caller's comparer threaded into the error,
        /// state and map comparisons.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast runs first, so a wrongly typed obj throws before any field is read.
            TypedSnapshotFailure other = (TypedSnapshotFailure)obj;
            if (this != null)
            {
                if ((TypedSnapshotFailure)obj != null)
                {
                    int errorOrder;
                    TypedInputError thisError = inputError;
                    TypedInputError otherError = other.inputError;
                    errorOrder = thisError.CompareTo(otherError, comp);
                    if (errorOrder < 0)
                    {
                        return errorOrder;
                    }
                    if (errorOrder > 0)
                    {
                        return errorOrder;
                    }
                    int stateOrder;
                    TypedSnapshotState thisState = failedState;
                    TypedSnapshotState otherState = other.failedState;
                    stateOrder = thisState.CompareTo(otherState, comp);
                    if (stateOrder < 0)
                    {
                        return stateOrder;
                    }
                    if (stateOrder > 0)
                    {
                        return stateOrder;
                    }
                    int inputOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, failedInputs, other.failedInputs);
                    if (inputOrder < 0)
                    {
                        return inputOrder;
                    }
                    if (inputOrder > 0)
                    {
                        return inputOrder;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, failedPulses, other.failedPulses);
                }
                return 1;
            }
            if ((TypedSnapshotFailure)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Same mix as the commit hash, fed pulses, inputs, state and finally the error. Everything
        /// that Equals compares contributes, each hashed through the supplied comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // Example: two failures with equal pulses, inputs and state have identical running
                // values up to this point and differ only once their error hashes are added in the
                // final step.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, failedPulses) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, failedInputs) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (failedState.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return -1640531527 + (inputError.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Delegates with the F# generic equality comparer, the hash used by dictionaries and
            // hash sets.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks error, state, inputs and pulses with the supplied comparer, stopping at the first
        /// mismatch. A null obj is unequal to any failure.
        /// </summary>
        public bool Equals(TypedSnapshotFailure obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    TypedInputError thisError = inputError;
                    TypedInputError otherError = obj.inputError;
                    // The cast to object selects the error's Equals(object, IEqualityComparer)
                    // overload, so the comparer reaches the error's own fields.
                    if (thisError.Equals((object)otherError, comp))
                    {
                        TypedSnapshotState thisState = failedState;
                        TypedSnapshotState otherState = obj.failedState;
                        if (thisState.Equals(otherState, comp))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, failedInputs, obj.failedInputs))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, failedPulses, obj.failedPulses);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// A type test rather than a cast, so null or any other type yields false instead of
        /// throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            TypedSnapshotFailure typedSnapshotFailure;
            if ((typedSnapshotFailure = obj as TypedSnapshotFailure) != null)
            {
                return Equals(typedSnapshotFailure, comp);
            }
            return false;
        }

        /// <summary>
        /// Comparer-free equality: the error and state use their own Equals, and the maps use the
        /// ER form of F# generic equality, in the same field order.
        /// </summary>
        public bool Equals(TypedSnapshotFailure obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (inputError.Equals(obj.inputError))
                    {
                        if (failedState.Equals(obj.failedState))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(failedInputs, obj.failedInputs))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(failedPulses, obj.failedPulses);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Object override for collections; delegates to the typed Equals after the type test.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            TypedSnapshotFailure typedSnapshotFailure;
            if ((typedSnapshotFailure = obj as TypedSnapshotFailure) != null)
            {
                return Equals(typedSnapshotFailure);
            }
            return false;
        }
    }
}
