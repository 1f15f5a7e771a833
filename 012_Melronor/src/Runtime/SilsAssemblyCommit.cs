/*
 * Bundles a SilsAssemblyState, a ScanState and a list of SilsAssemblyEvent values into one
 * record-style value with structural equality, hashing, ordering and text output. The constructor
 * stores the three values as given, and the public properties only read them back. Comparison and
 * equality walk the fields in the order State, Kernel, Events and stop at the first difference,
 * while hashing folds them in the reverse order. Every operation delegates to the field types' own
 * comparer-aware methods.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Rt;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Melronor.Runtime
{
    /// <summary>
    /// The IStructural* overloads take an outside comparer and pass it down to every field. The
    /// plain overloads use F#'s generic comparer or generic equality instead.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyCommit : IEquatable<SilsAssemblyCommit>, IStructuralEquatable, IComparable<SilsAssemblyCommit>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsAssemblyState StateValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ScanState KernelState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<SilsAssemblyEvent> EventList;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SilsAssemblyState State
        {
            [DebuggerNonUserCode]
            get
            {
                return StateValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public ScanState Kernel
        {
            [DebuggerNonUserCode]
            get
            {
                return KernelState;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<SilsAssemblyEvent> Events
        {
            [DebuggerNonUserCode]
            get
            {
                return EventList;
            }
        }

        /// <summary>
        /// DynamicDependency keeps all fields and properties of this type from being trimmed, so
        /// the reflection-based %+A printing in ToString can still read them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyCommit))]
        public SilsAssemblyCommit(SilsAssemblyState state, ScanState kernel, FSharpList<SilsAssemblyEvent> events)
        {
            // No argument is checked here. A null events list makes GetHashCode and the
            // comparer-based Equals throw at EventList, so callers should pass an empty list
            // instead.
            StateValue = state;
            KernelState = kernel;
            EventList = events;
        }

        public override string ToString()
        {
            // %+A prints the whole record structurally through F# printf, showing each field with
            // its nested contents.
            return PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyCommit, string>, Unit, string, string, SilsAssemblyCommit>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordering is lexicographic over State, then Kernel, then Events. Two commits with equal
        /// State and Kernel are therefore ordered purely by comparing their event lists.
        /// </summary>
        public int CompareTo(SilsAssemblyCommit obj)
        {
            if ((object)this == null)
            {
                if ((object)obj == null)
                {
                    return 0;
                }

                return -1;
            }

            // A null argument sorts before any existing commit, so a non-null instance compared
            // with null returns 1.
            if ((object)obj == null)
            {
                return 1;
            }

            // Each field is compared with LanguagePrimitives.GenericComparer, so this overload
            // should agree with CompareTo(object, IComparer) when called with that same comparer.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            SilsAssemblyState silsAssemblyState = StateValue;
            SilsAssemblyState obj2 = obj.StateValue;
            int num = silsAssemblyState.CompareTo(obj2, genericComparer);
            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }

            genericComparer = LanguagePrimitives.GenericComparer;
            ScanState scanState = KernelState;
            ScanState obj3 = obj.KernelState;
            num = scanState.CompareTo(obj3, genericComparer);
            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }

            genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<SilsAssemblyEvent> fSharpList = EventList;
            FSharpList<SilsAssemblyEvent> obj4 = obj.EventList;
            return fSharpList.CompareTo(obj4, genericComparer);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type. A null argument
            // casts to null and yields 1.
            return CompareTo((SilsAssemblyCommit)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // As in CompareTo(object), a wrong type throws here rather than returning a result.
            SilsAssemblyCommit silsAssemblyCommit = (SilsAssemblyCommit)obj;
            if ((object)this == null)
            {
                if ((object)silsAssemblyCommit == null)
                {
                    return 0;
                }

                return -1;
            }

            if ((object)silsAssemblyCommit == null)
            {
                return 1;
            }

            SilsAssemblyState silsAssemblyState = StateValue;
            SilsAssemblyState obj2 = silsAssemblyCommit.StateValue;
            // The caller's comparer is passed through, so it also governs the comparison of nested
            // field contents.
            int num = silsAssemblyState.CompareTo(obj2, comp);
            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }

            ScanState scanState = KernelState;
            ScanState obj3 = silsAssemblyCommit.KernelState;
            num = scanState.CompareTo(obj3, comp);
            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }

            FSharpList<SilsAssemblyEvent> fSharpList = EventList;
            FSharpList<SilsAssemblyEvent> obj4 = silsAssemblyCommit.EventList;
            return fSharpList.CompareTo(obj4, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return 0;
            }

            // Starting from 0, each step adds the constant, the field's hash and the previous hash
            // shifted left by 6 plus right by 2. After the first step, hash is simply the constant
            // plus the Events hash. Any change to the step order changes every resulting value.
            int hash = 0;
            hash = -1640531527 + (EventList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (KernelState.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (StateValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            // GenericEqualityComparer is used here, so commits that are equal under Equals(object)
            // also produce the same hash.
            return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SilsAssemblyCommit obj, IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }

            if ((object)obj == null)
            {
                return false;
            }

            // The fields are checked in the same order as CompareTo, returning false at the first
            // mismatch.
            if (!StateValue.Equals(obj.StateValue, comp))
            {
                return false;
            }

            if (!KernelState.Equals(obj.KernelState, comp))
            {
                return false;
            }

            return EventList.Equals((object)obj.EventList, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // A null or foreign object returns false here instead of throwing, unlike
            // CompareTo(object).
            if (!(obj is SilsAssemblyCommit silsAssemblyCommit))
            {
                return false;
            }

            return Equals(silsAssemblyCommit, comp);
        }

        public bool Equals(SilsAssemblyCommit obj)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }

            if ((object)obj == null)
            {
                return false;
            }

            if (!StateValue.Equals(obj.StateValue))
            {
                return false;
            }

            if (!KernelState.Equals(obj.KernelState))
            {
                return false;
            }

            // GenericEqualityERIntrinsic uses F#'s equivalence-relation equality, under which a
            // NaN inside the events compares equal to itself.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(EventList, obj.EventList);
        }

        public override bool Equals(object obj)
        {
            // Reference identity short-circuits the check. Otherwise the as-cast turns a
            // non-commit into null, and Equals(null) returns false.
            if (this == obj)
            {
                return true;
            }

            return Equals(obj as SilsAssemblyCommit);
        }
    }
}
