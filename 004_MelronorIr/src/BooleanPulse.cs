/*
 * Two read-only record types carry a boolean signal between steps: BooleanPulseState pairs an
 * epoch string with an optional previous boolean, and BooleanPulseObservation bundles a next state
 * with optional level, rise and fall values. Both are marked as F# records, so F# code and the
 * FSharp.Core generic comparers give them structural equality, ordering and hashing. Each
 * comparison, equality check and hash walks the fields in a fixed order. The observation hands its
 * nextState field to the state's own comparer-taking methods, so results stay consistent when one
 * record is nested in the other. Fields are internal and exposed publicly only through getters.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// The RecordType mapping lets F# code and FSharp.Core reflection treat this class as a record
    /// whose fields are Epoch then Previous; Serializable allows both fields to be serialized.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class BooleanPulseState : IEquatable<BooleanPulseState>, IStructuralEquatable, IComparable<BooleanPulseState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// DynamicDependency keeps this type's fields and properties when the app is trimmed, so
        /// the reflection-based printing in ToString still finds them. Neither argument is checked:
        /// a null epoch is stored as is, and a null previous is the F# None.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BooleanPulseState))]
        public BooleanPulseState(string epoch, FSharpOption<bool> previous)
        {
            this.epoch = epoch;
            this.previous = previous;
        }

        /// <summary>
        /// Hidden from the debugger's variable view so only the Epoch property shows; internal so
        /// the comparison and equality methods below can read the other instance's field directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string epoch;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> previous;

        /// <summary>
        /// Field index 0 makes Epoch the first record field, matching its place as the first key in
        /// comparison and equality.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Epoch
        {
            [DebuggerNonUserCode]
            get => epoch;
        }

        /// <summary>
        /// Previous is either None, which FSharpOption represents as null, or Some of a boolean.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<bool> Previous
        {
            [DebuggerNonUserCode]
            get => previous;
        }

        public override string ToString()
        {
            // Formats through F# printf with %+A, which prints the record structurally with each
            // field name and value, including option values as None or Some.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BooleanPulseState, string>>(new PrintfFormat<FSharpFunc<BooleanPulseState, string>, Unit, string, string, BooleanPulseState>("%+A")).Invoke(this);
        }

        public int CompareTo(BooleanPulseState obj)
        {
            if (this != null) {
                if (obj != null) {
                    // Epochs are ordered first, by ordinal character codes, so culture and casing
                    // rules play no part: "B" (code 66) sorts before "a" (code 97), and a null
                    // epoch sorts before any non-null string.
                    int num = string.CompareOrdinal(this.epoch, obj.epoch);
                    if (num != 0) {
                        return num;
                    }
                    // Only when epochs tie does Previous decide, through F#'s generic comparer:
                    // None sorts before any Some, and Some false before Some true.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, this.previous, obj.previous);
                }
                else {
                    // A null argument sorts before this instance.
                    return 1;
                }
            }
            else {
                return obj != null ? -1 : 0;
            }
        }

        public int CompareTo(object obj)
        {
            // The cast has no type check: a non-null argument of another type throws
            // InvalidCastException, while null passes through to the typed overload and yields 1.
            return this.CompareTo((BooleanPulseState)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // Same ordering as the typed CompareTo, except that Previous is compared with the
            // caller's comparer; this is the path an enclosing BooleanPulseObservation uses to
            // pass its comparer down.
            BooleanPulseState other = (BooleanPulseState)obj;
            if (this != null) {
                if (other != null) {
                    int num = string.CompareOrdinal(this.epoch, other.epoch);
                    if (num != 0) {
                        return num;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, this.previous, other.previous);
                }
                else {
                    return 1;
                }
            }
            else {
                return other != null ? -1 : 0;
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null) {
                int num = 0;
                // Fields are folded starting from num = 0, Previous first and Epoch last; each
                // step adds the constant -1640531527, the field's hash, and num shifted left by 6
                // plus num shifted right by 2. With num = 0 the shifts add nothing, so after this
                // line num is just -1640531527 plus the hash of Previous. Additions wrap on
                // overflow because C# arithmetic is unchecked by default.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, this.previous) + ((num << 6) + (num >> 2)));
                // A null epoch contributes 0. String hashes on .NET are randomized per process, so
                // this result is only stable within one run and must not be stored.
                return (-1640531527 + (((object)this.epoch)?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            }
            else {
                return 0;
            }
        }

        public sealed override int GetHashCode()
        {
            // Uses F#'s default generic equality comparer, so values that are equal under
            // Equals(object) get the same hash.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(BooleanPulseState obj, IEqualityComparer comp)
        {
            if (this != null) {
                if (obj != null) {
                    // string.Equals is ordinal and case-sensitive, matching the ordinal comparison
                    // in CompareTo, so states that compare as 0 are also equal.
                    if (string.Equals(this.epoch, obj.epoch))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, this.previous, obj.previous);
                    }
                    else
                    {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return obj == null;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            BooleanPulseState booleanPulseState;
            // An argument that is null or not a BooleanPulseState makes the result false rather
            // than throwing, unlike CompareTo(object).
            if (((object)(booleanPulseState = (obj as BooleanPulseState)) != null))
            {
                return this.Equals(booleanPulseState, comp);
            }
            else
            {
                return false;
            }
        }

        public bool Equals(BooleanPulseState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.epoch, obj.epoch))
                    {
                        // Without a comparer, Previous uses F#'s default equality: None equals
                        // None, and Some x equals Some y only when x and y are the same boolean.
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(this.previous, obj.previous);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        public sealed override bool Equals(object obj)
        {
            BooleanPulseState booleanPulseState = obj as BooleanPulseState;
            if (booleanPulseState != null)
            {
                return this.Equals(booleanPulseState);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Record fields are NextState, Level, Rise and Fall, in that order; comparison and equality
    /// follow this order, while hashing folds the fields in reverse.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class BooleanPulseObservation : IEquatable<BooleanPulseObservation>, IStructuralEquatable, IComparable<BooleanPulseObservation>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Stores the four values as given with no checks; each option may be None (null).
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BooleanPulseObservation))]
        public BooleanPulseObservation(BooleanPulseState nextState, FSharpOption<bool> level, FSharpOption<bool> rise, FSharpOption<bool> fall)
        {
            this.nextState = nextState;
            this.level = level;
            this.rise = rise;
            this.fall = fall;
        }

        /// <summary>
        /// Nested state record; the methods below call the state's comparer-taking overloads for
        /// this field so that a caller's comparer also reaches its Previous.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal BooleanPulseState nextState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> level;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> rise;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<bool> fall;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public BooleanPulseState NextState
        {
            [DebuggerNonUserCode]
            get => nextState;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<bool> Level
        {
            [DebuggerNonUserCode]
            get => level;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<bool> Rise
        {
            [DebuggerNonUserCode]
            get => rise;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<bool> Fall
        {
            [DebuggerNonUserCode]
            get => fall;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BooleanPulseObservation, string>>(new PrintfFormat<FSharpFunc<BooleanPulseObservation, string>, Unit, string, string, BooleanPulseObservation>("%+A")).Invoke(this);
        }

        public int CompareTo(BooleanPulseObservation obj)
        {
            if (this != null) {
                if (obj != null) {
                    IComparer comparer = LanguagePrimitives.GenericComparer;
                    // Comparison is lexicographic: the nested state first (epoch, then previous),
                    // then Level, Rise and Fall, stopping at the first nonzero result. For
                    // example, two observations with equal states whose Level is Some true and
                    // None give a positive result without Rise or Fall being looked at.
                    int num = this.nextState.CompareTo((object)obj.nextState, comparer);
                    if (num != 0) {
                        return num;
                    }
                    int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, this.level, obj.level);
                    if (num2 != 0) {
                        return num2;
                    }
                    int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, this.rise, obj.rise);
                    if (num3 != 0) {
                        return num3;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, this.fall, obj.fall);
                }
                else {
                    return 1;
                }
            }
            else {
                return obj != null ? -1 : 0;
            }
        }

        public int CompareTo(object obj)
        {
            // Same unchecked cast as the state's CompareTo(object): the wrong type throws
            // InvalidCastException, and null sorts first.
            return this.CompareTo((BooleanPulseObservation)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            BooleanPulseObservation other = (BooleanPulseObservation)obj;
            if (this != null) {
                if (other != null) {
                    // Passes the caller's comparer into the state's CompareTo(object, IComparer),
                    // so one comparer governs every nested field.
                    int num = this.nextState.CompareTo((object)other.nextState, comp);
                    if (num != 0) {
                        return num;
                    }
                    int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, this.level, other.level);
                    if (num2 != 0) {
                        return num2;
                    }
                    int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, this.rise, other.rise);
                    if (num3 != 0) {
                        return num3;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, this.fall, other.fall);
                }
                else {
                    return 1;
                }
            }
            else {
                return other != null ? -1 : 0;
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null) {
                int num = 0;
                // Folding starts from Fall and ends with the nested state's hash, the reverse of
                // comparison order. Each field is combined with the same shift-and-add step as in
                // BooleanPulseState, so which field a value sits in affects the result: swapping
                // the Rise and Fall values generally changes the hash.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, this.fall) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, this.rise) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, this.level) + ((num << 6) + (num >> 2)));
                // The state's hash uses the same comparer, keeping this result consistent with
                // Equals(BooleanPulseObservation, IEqualityComparer).
                return (-1640531527 + (this.nextState.GetHashCode(comp) + ((num << 6) + (num >> 2))));
            }
            else {
                return 0;
            }
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(BooleanPulseObservation obj, IEqualityComparer comp)
        {
            if (this != null) {
                if (obj != null) {
                    // Checks the nested state first, then Level, Rise and Fall, returning false at
                    // the first mismatch; the comparer is handed to the state so it applies at
                    // every level.
                    if (this.nextState.Equals(obj.nextState, comp))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, this.level, obj.level))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, this.rise, obj.rise))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, this.fall, obj.fall);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return obj == null;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            BooleanPulseObservation booleanPulseObservation;
            // A null argument or one of a different type gives false.
            if (((object)(booleanPulseObservation = (obj as BooleanPulseObservation)) != null))
            {
                return this.Equals(booleanPulseObservation, comp);
            }
            else
            {
                return false;
            }
        }

        public bool Equals(BooleanPulseObservation obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Calls the state's typed Equals, so this overload uses default F# equality
                    // all the way down, including Previous inside the state.
                    if (this.nextState.Equals(obj.nextState))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(this.level, obj.level))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(this.rise, obj.rise))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(this.fall, obj.fall);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        public sealed override bool Equals(object obj)
        {
            BooleanPulseObservation booleanPulseObservation = obj as BooleanPulseObservation;
            if (booleanPulseObservation != null)
            {
                return this.Equals(booleanPulseObservation);
            }
            else
            {
                return false;
            }
        }
    }
}
