/*
 * Bundles a complete snapshot of plant feature state into one immutable record of ten collections:
 * keyed F# maps for pneumatics, products, exit counts, blocked and gate-open flags, frames, IK,
 * sync and four-bar state, plus an F# list of contacts. Comparison walks the fields in declaration
 * order and returns the first non-zero result, with the pneumatics step done inline and the other
 * nine delegated to CompareRemaining. Equality follows the same order and short-circuits on the
 * first mismatch, while hashing folds all ten fields in reverse order through HashFields. Two
 * entry points exist for each operation: typed ones that use the F# generic comparer or ER
 * equality, and structural ones that pass the caller's comparer down to every field.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Linq;
using global::System.Runtime.CompilerServices;
using global::Microsoft.FSharp.Collections;
using global::Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Sealed and immutable; the maps and list are persistent F# collections, so a changed state is
    /// a new PlantFeatureState built from updated collections rather than an edit of this one.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PlantFeatureState : IEquatable<PlantFeatureState>, IStructuralEquatable, IComparable<PlantFeatureState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Keyed by string; the meaning of each key is set by whoever builds the map.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, PlantPneumaticState> pneumatics;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, PlantProductState> products;

        /// <summary>
        /// Integer count per string key; a key absent from the map is a different value from one
        /// present with 0, both for equality and for ordering.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, int> exitCounts;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, bool> blocked;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, bool> gateOpen;

        /// <summary>
        /// The only ordered sequence here: two states with the same contacts in a different order
        /// are unequal, whereas the maps compare by their key-sorted entries.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<PlantContactState> contacts;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, PlantFrameState> frames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, PlantIkState> ik;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, PlantSyncState> sync;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, PlantFourBarState> fourBars;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FSharpMap<string, PlantPneumaticState> Pneumatics
        {
            [DebuggerNonUserCode]
            get
            {
                return this.pneumatics;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpMap<string, PlantProductState> Products
        {
            [DebuggerNonUserCode]
            get
            {
                return this.products;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpMap<string, int> ExitCounts
        {
            [DebuggerNonUserCode]
            get
            {
                return this.exitCounts;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpMap<string, bool> Blocked
        {
            [DebuggerNonUserCode]
            get
            {
                return this.blocked;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpMap<string, bool> GateOpen
        {
            [DebuggerNonUserCode]
            get
            {
                return this.gateOpen;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<PlantContactState> Contacts
        {
            [DebuggerNonUserCode]
            get
            {
                return this.contacts;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpMap<string, PlantFrameState> Frames
        {
            [DebuggerNonUserCode]
            get
            {
                return this.frames;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpMap<string, PlantIkState> Ik
        {
            [DebuggerNonUserCode]
            get
            {
                return this.ik;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpMap<string, PlantSyncState> Sync
        {
            [DebuggerNonUserCode]
            get
            {
                return this.sync;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpMap<string, PlantFourBarState> FourBars
        {
            [DebuggerNonUserCode]
            get
            {
                return this.fourBars;
            }
        }

        /// <summary>
        /// Stores the ten references as given without copying or validation; null collections are
        /// not rejected here.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantFeatureState))]
        public PlantFeatureState(FSharpMap<string, PlantPneumaticState> pneumatics, FSharpMap<string, PlantProductState> products, FSharpMap<string, int> exitCounts, FSharpMap<string, bool> blocked, FSharpMap<string, bool> gateOpen, FSharpList<PlantContactState> contacts, FSharpMap<string, PlantFrameState> frames, FSharpMap<string, PlantIkState> ik, FSharpMap<string, PlantSyncState> sync, FSharpMap<string, PlantFourBarState> fourBars)
        {
            this.pneumatics = pneumatics;
            this.products = products;
            this.exitCounts = exitCounts;
            this.blocked = blocked;
            this.gateOpen = gateOpen;
            this.contacts = contacts;
            this.frames = frames;
            this.ik = ik;
            this.sync = sync;
            this.fourBars = fourBars;
        }

        /// <summary>
        /// Renders through F# "%+A", which prints every field name with its map or list contents,
        /// so output grows with the size of the collections.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantFeatureState, string>>(new PrintfFormat<FSharpFunc<PlantFeatureState, string>, Unit, string, string, PlantFeatureState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic order over the ten fields in declaration order, using the F# generic
        /// comparer for each collection.
        /// </summary>
        public int CompareTo(PlantFeatureState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantPneumaticState>>(LanguagePrimitives.GenericComparer, this.pneumatics, obj.pneumatics);
                    // A negative pneumatics result is returned directly; zero or positive results
                    // go to CompareRemaining, which returns a positive one unchanged and only goes
                    // on to products when it is zero.
                    if (num < 0)
                    {
                        return num;
                    }
                    return PlantFeatureState.CompareRemaining(LanguagePrimitives.GenericComparer, this, obj, num);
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
        /// The cast throws InvalidCastException for a non-PlantFeatureState obj; null passes and
        /// sorts below this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PlantFeatureState)obj);
        }

        /// <summary>
        /// Same lexicographic walk as CompareTo(PlantFeatureState), but every field comparison uses
        /// the supplied comp, so a custom comparer reaches the nested state values.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            PlantFeatureState plantFeatureState = (PlantFeatureState)obj;
            if (this != null)
            {
                if ((PlantFeatureState)obj != null)
                {
                    int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantPneumaticState>>(comp, this.pneumatics, plantFeatureState.pneumatics);
                    if (num < 0)
                    {
                        return num;
                    }
                    return PlantFeatureState.CompareRemaining(comp, this, plantFeatureState, num);
                }
                return 1;
            }
            if ((PlantFeatureState)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// pneumaticsOrder carries the already-computed first-field result; a non-zero value ends
        /// the comparison, otherwise products through fourBars are compared in order and the first
        /// non-zero result wins.
        /// </summary>
        private static int CompareRemaining(global::System.Collections.IComparer comp, PlantFeatureState x, PlantFeatureState y, int pneumaticsOrder)
        {
            if (pneumaticsOrder != 0)
            {
                return pneumaticsOrder;
            }
            // F# maps compare entry by entry in key order, so for maps whose first differing key
            // holds a smaller value the whole state sorts earlier regardless of later fields.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantProductState>>(comp, x.products, y.products);
            if (num != 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(comp, x.exitCounts, y.exitCounts);
            if (num != 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, bool>>(comp, x.blocked, y.blocked);
            if (num != 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, bool>>(comp, x.gateOpen, y.gateOpen);
            if (num != 0)
            {
                return num;
            }
            // F# lists compare element by element, and a list that is a prefix of the other sorts
            // first.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpList<PlantContactState>>(comp, x.contacts, y.contacts);
            if (num != 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantFrameState>>(comp, x.frames, y.frames);
            if (num != 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantIkState>>(comp, x.ik, y.ik);
            if (num != 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantSyncState>>(comp, x.sync, y.sync);
            if (num != 0)
            {
                return num;
            }
            // fourBars is the last tiebreaker; its result, including 0, is returned unchanged, so
            // 0 means all ten fields compared equal.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, PlantFourBarState>>(comp, x.fourBars, y.fourBars);
        }

        /// <summary>
        /// Delegates to HashFields with the supplied comp, so nested values are hashed under the
        /// same comparer used for structural equality.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return PlantFeatureState.HashFields(comp, this);
            }
            return 0;
        }

        /// <summary>
        /// Seeds with 0 and folds the ten field hashes from fourBars back to pneumatics, each step
        /// adding the field hash to the running value shifted left 6 and right 2, then a fixed
        /// constant.
        /// </summary>
        private static int HashFields(global::System.Collections.IEqualityComparer comp, PlantFeatureState x)
        {
            int num = 0;
            // Because each step mixes in the previous running value, the order of these lines
            // fixes the hash; reordering them changes every hash, while equality is unaffected.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, PlantFourBarState>>(comp, x.fourBars) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, PlantSyncState>>(comp, x.sync) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, PlantIkState>>(comp, x.ik) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, PlantFrameState>>(comp, x.frames) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpList<PlantContactState>>(comp, x.contacts) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, bool>>(comp, x.gateOpen) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, bool>>(comp, x.blocked) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, x.exitCounts) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, PlantProductState>>(comp, x.products) + ((num << 6) + (num >> 2)));
            // pneumatics is folded last, so it has the least mixing applied to its contribution.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, PlantPneumaticState>>(comp, x.pneumatics) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Uses the F# generic equality comparer, the same comparer the default structural hash
        /// would use, so both hash paths agree.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares pneumatics and products inline, then the remaining eight fields via
        /// EqualsRemaining, all with the supplied comp; the first unequal field returns false and
        /// later fields are never compared.
        /// </summary>
        public bool Equals(PlantFeatureState obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, PlantPneumaticState>>(comp, this.pneumatics, obj.pneumatics))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, PlantProductState>>(comp, this.products, obj.products))
                        {
                            // Only reached once the first two fields are equal; EqualsRemaining
                            // continues in declaration order from exitCounts.
                            return PlantFeatureState.EqualsRemaining(this, obj, comp);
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
        /// Chained &amp;&amp; short-circuits, so only the fields up to the first mismatch are
        /// compared; comp is passed to each so custom equality applies to nested values.
        /// </summary>
        private static bool EqualsRemaining(PlantFeatureState x, PlantFeatureState y, global::System.Collections.IEqualityComparer comp)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, x.exitCounts, y.exitCounts)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, bool>>(comp, x.blocked, y.blocked)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, bool>>(comp, x.gateOpen, y.gateOpen)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<PlantContactState>>(comp, x.contacts, y.contacts)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, PlantFrameState>>(comp, x.frames, y.frames)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, PlantIkState>>(comp, x.ik, y.ik)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, PlantSyncState>>(comp, x.sync, y.sync)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, PlantFourBarState>>(comp, x.fourBars, y.fourBars);
        }

        /// <summary>
        /// Non-PlantFeatureState values, including null, are unequal; otherwise the comparer is
        /// forwarded unchanged.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is PlantFeatureState plantFeatureState)
            {
                return Equals(plantFeatureState, comp);
            }
            return false;
        }

        /// <summary>
        /// Used by IEquatable and the object override; unlike the structural overload it takes no
        /// comparer and uses ER-mode equality throughout.
        /// </summary>
        public bool Equals(PlantFeatureState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // A non-null this and obj reach here; EqualsFields decides field by field.
                    return PlantFeatureState.EqualsFields(this, obj);
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// ER-mode generic equality is the F# core library's equivalence-relation form, in which a
        /// floating-point NaN equals itself, so Equals stays reflexive inside nested values and a
        /// state can be found again as a dictionary key.
        /// </summary>
        private static bool EqualsFields(PlantFeatureState x, PlantFeatureState y)
        {
            // Same field order as the comparer-based path, so both stop at the same first
            // differing field when they disagree.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, PlantPneumaticState>>(x.pneumatics, y.pneumatics)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, PlantProductState>>(x.products, y.products)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(x.exitCounts, y.exitCounts)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, bool>>(x.blocked, y.blocked)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, bool>>(x.gateOpen, y.gateOpen)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantContactState>>(x.contacts, y.contacts)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, PlantFrameState>>(x.frames, y.frames)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, PlantIkState>>(x.ik, y.ik)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, PlantSyncState>>(x.sync, y.sync)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, PlantFourBarState>>(x.fourBars, y.fourBars);
        }

        /// <summary>
        /// Pattern match filters out null and other types before the typed, ER-mode comparison.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is PlantFeatureState plantFeatureState)
            {
                return Equals(plantFeatureState);
            }
            return false;
        }
    }
}
