/*
 * Defines three immutable record types built in the F# style. The first pairs an assembly state
 * with its event list. The second describes a component admission, keyed by component id, entry
 * work id, root id and previous execution id. The third is a marriage candidate that adds a list
 * of parent component ids. Each type takes its values once through the constructor and exposes
 * them through read-only properties. Equality, ordering and hashing are structural: fields are
 * compared in declaration order and hashed in reverse order, and the overloads that take an
 * external comparer mirror the parameterless ones.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// Record holding an assembly state together with its events. Both members take part in
    /// equality, ordering and hashing, with the state considered before the events.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyObservation : IEquatable<SilsAssemblyObservation>, IComparable<SilsAssemblyObservation>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, IComparable
    {
        /// <summary>
        /// Compared first, so the event list only matters when two states tie.
        /// </summary>
        internal SilsAssemblyState CurrentState;

        /// <summary>
        /// This is an immutable F# list, so the Events getter can hand it out without callers being
        /// able to change it in place.
        /// </summary>
        internal FSharpList<SilsAssemblyEvent> EventList;

        public SilsAssemblyState State
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return CurrentState;
            }
        }

        public FSharpList<SilsAssemblyEvent> Events
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return EventList;
            }
        }

        /// <summary>
        /// DynamicDependency tells the trimmer to keep every field and property of this type, which
        /// reflection-based printing such as %+A reads at run time. Arguments are stored as given
        /// with no null check, so a null list fails later, when comparison, equality or hashing
        /// calls into it.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyObservation))]
        public SilsAssemblyObservation(SilsAssemblyState state, FSharpList<SilsAssemblyEvent> events)
        {
            CurrentState = state;
            EventList = events;
        }

        public override string ToString()
        {
            // The %+A format renders the record in F# structured layout with its field names. A
            // new format object is built on every call.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyObservation, string>, Unit, string, string, SilsAssemblyObservation>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by CurrentState and falls through to EventList only when the states tie, using
        /// the F# generic comparer for both. A null argument sorts below any instance, so the
        /// result is 1 for it.
        /// </summary>
        public int CompareTo(SilsAssemblyObservation obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = CurrentState.CompareTo(obj.CurrentState, LanguagePrimitives.GenericComparer);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    // F# lists compare element by element. When one list is a prefix of the other,
                    // the shorter list sorts first.
                    return EventList.CompareTo(obj.EventList, LanguagePrimitives.GenericComparer);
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
        /// The cast throws InvalidCastException when obj is some other type. Null passes the cast
        /// and is then handled by the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyObservation)obj);
        }

        /// <summary>
        /// Same ordering as the typed overload, but the caller's comparer is passed down to the
        /// state and the list, so nested values are compared by it.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SilsAssemblyObservation num = (SilsAssemblyObservation)obj;
            if (this != null)
            {
                if ((SilsAssemblyObservation)obj != null)
                {
                    int num2 = CurrentState.CompareTo(num.CurrentState, comp);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    return EventList.CompareTo(num.EventList, comp);
                }

                return 1;
            }

            if ((SilsAssemblyObservation)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds the fields in reverse declaration order, events then state. Each step adds the
        /// constant -1640531527 and a shift mix of the running value, and the arithmetic wraps on
        /// overflow in an unchecked context.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // With num starting at 0 the shift terms vanish, so an event-list hash of 10 gives
                // num = -1640531517. The next line shifts that value and mixes it into the state's
                // hash.
                num = -1640531527 + (EventList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return -1640531527 + (CurrentState.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            }

            return 0;
        }

        /// <summary>
        /// Uses the F# generic equality comparer so that the hash agrees with Equals(object) for
        /// nested structural values.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two instances are equal only when the states match and then the event lists match under
        /// the supplied comparer. A null argument is never equal to an instance.
        /// </summary>
        public bool Equals(SilsAssemblyObservation obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (CurrentState.Equals(obj.CurrentState, comp))
                    {
                        return EventList.Equals(obj.EventList, comp);
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is SilsAssemblyObservation silsAssemblyObservation)
            {
                return Equals(silsAssemblyObservation, comp);
            }

            return false;
        }

        /// <summary>
        /// GenericEqualityERIntrinsic compares the lists with F#'s equivalence-relation equality,
        /// under which a floating-point NaN equals itself. This keeps Equals reflexive and in step
        /// with GetHashCode.
        /// </summary>
        public bool Equals(SilsAssemblyObservation obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (CurrentState.Equals(obj.CurrentState))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(EventList, obj.EventList);
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Returns false for null or any other type, since the pattern match fails for both. It
        /// does not throw, unlike CompareTo(object).
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is SilsAssemblyObservation silsAssemblyObservation)
            {
                return Equals(silsAssemblyObservation);
            }

            return false;
        }
    }

    /// <summary>
    /// Record of a component admission made of two string keys and two integer ids. All four fields
    /// decide equality and hashing, and comparison visits them in declaration order.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyComponentAdmission : IEquatable<SilsAssemblyComponentAdmission>, IComparable<SilsAssemblyComponentAdmission>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, IComparable
    {
        /// <summary>
        /// String keys are compared ordinally and with string.Equals, so differences in case or
        /// culture never make two keys equal.
        /// </summary>
        internal string ComponentKey;

        internal string EntryWorkKey;

        /// <summary>
        /// Integer fields break ties left by the two strings: root first, then previous execution.
        /// </summary>
        internal int RootOrdinal;

        internal int PriorExec;

        public string ComponentId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ComponentKey;
            }
        }

        public string EntryWorkId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return EntryWorkKey;
            }
        }

        public int RootId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return RootOrdinal;
            }
        }

        public int PreviousExecId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return PriorExec;
            }
        }

        /// <summary>
        /// DynamicDependency keeps the members for reflection-based printing. Values are stored as
        /// given: a null string key hashes to 0 and, under CompareOrdinal, sorts before any
        /// non-null string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyComponentAdmission))]
        public SilsAssemblyComponentAdmission(string componentId, string entryWorkId, int rootId, int previousExecId)
        {
            ComponentKey = componentId;
            EntryWorkKey = entryWorkId;
            RootOrdinal = rootId;
            PriorExec = previousExecId;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyComponentAdmission, string>, Unit, string, string, SilsAssemblyComponentAdmission>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic over ComponentKey, EntryWorkKey, RootOrdinal and PriorExec, where the
        /// first nonzero result wins. CompareOrdinal can return a raw difference rather than -1 or
        /// 1, so callers should test only the sign.
        /// </summary>
        public int CompareTo(SilsAssemblyComponentAdmission obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = string.CompareOrdinal(ComponentKey, obj.ComponentKey);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    num = string.CompareOrdinal(EntryWorkKey, obj.EntryWorkKey);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    // The form (a > b) - (a < b) gives -1, 0 or 1 without subtracting. For
                    // RootOrdinal = int.MinValue against 1 it yields -1, where a - b would wrap to
                    // a positive number.
                    num = (RootOrdinal > obj.RootOrdinal ? 1 : 0) - (RootOrdinal < obj.RootOrdinal ? 1 : 0);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    // Last tie-breaker. Equal results on all four keys return 0, matching Equals.
                    return (PriorExec > obj.PriorExec ? 1 : 0) - (PriorExec < obj.PriorExec ? 1 : 0);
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
            return CompareTo((SilsAssemblyComponentAdmission)obj);
        }

        /// <summary>
        /// Orders exactly as the typed overload. The fields are strings and ints, so the comparer
        /// parameter takes no part in the result.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SilsAssemblyComponentAdmission num = (SilsAssemblyComponentAdmission)obj;
            if (this != null)
            {
                if ((SilsAssemblyComponentAdmission)obj != null)
                {
                    int num2 = string.CompareOrdinal(ComponentKey, num.ComponentKey);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    num2 = string.CompareOrdinal(EntryWorkKey, num.EntryWorkKey);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    num2 = (RootOrdinal > num.RootOrdinal ? 1 : 0) - (RootOrdinal < num.RootOrdinal ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    return (PriorExec > num.PriorExec ? 1 : 0) - (PriorExec < num.PriorExec ? 1 : 0);
                }

                return 1;
            }

            if ((SilsAssemblyComponentAdmission)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds PriorExec, RootOrdinal, EntryWorkKey and ComponentKey in that order, with a null
        /// key contributing 0. Every field used by Equals enters the hash, so adding a field means
        /// updating Equals, CompareTo and this method together.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // The fold starts from 0, so PriorExec = 3 gives num2 = -1640531524 here.
                int num2 = -1640531527 + (PriorExec + ((num << 6) + (num >> 2)));
                num2 = -1640531527 + (RootOrdinal + ((num2 << 6) + (num2 >> 2)));
                int num3 = -1640531527;
                string value = EntryWorkKey;
                // Hashes through object so the string's own hash is used. Null maps to 0, in line
                // with string.Equals treating two nulls as equal.
                int num4 = ((value == null) ? 0 : ((object)value).GetHashCode());
                num = num3 + (num4 + ((num2 << 6) + (num2 >> 2)));
                int num5 = -1640531527;
                value = ComponentKey;
                int num6 = ((value == null) ? 0 : ((object)value).GetHashCode());
                return num5 + (num6 + ((num << 6) + (num >> 2)));
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The comparer is not consulted: strings compare with string.Equals (ordinal,
        /// case-sensitive) and ints with ==. The answer is therefore the same as from
        /// Equals(SilsAssemblyComponentAdmission).
        /// </summary>
        public bool Equals(SilsAssemblyComponentAdmission obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(ComponentKey, obj.ComponentKey) && string.Equals(EntryWorkKey, obj.EntryWorkKey) && RootOrdinal == obj.RootOrdinal)
                    {
                        return PriorExec == obj.PriorExec;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Only an instance of this type can be equal, so null or another type returns false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is SilsAssemblyComponentAdmission silsAssemblyComponentAdmission)
            {
                return Equals(silsAssemblyComponentAdmission, comp);
            }

            return false;
        }

        public bool Equals(SilsAssemblyComponentAdmission obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(ComponentKey, obj.ComponentKey) && string.Equals(EntryWorkKey, obj.EntryWorkKey) && RootOrdinal == obj.RootOrdinal)
                    {
                        return PriorExec == obj.PriorExec;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Returns false for null or a foreign type instead of throwing.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is SilsAssemblyComponentAdmission silsAssemblyComponentAdmission)
            {
                return Equals(silsAssemblyComponentAdmission);
            }

            return false;
        }
    }

    /// <summary>
    /// Record of an assembly put forward for marriage: its id, work id, root id, previous execution
    /// id and parent component ids. All five fields decide equality and hashing, while ordering
    /// past the first key is handed to PlantFeatures.AssemblyComparers.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyMarriageCandidate : IEquatable<SilsAssemblyMarriageCandidate>, IComparable<SilsAssemblyMarriageCandidate>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, IComparable
    {
        internal string AssemblyKey;

        internal string MarriageWorkKey;

        internal int AssemblyRoot;

        internal int PriorExec;

        /// <summary>
        /// Immutable F# list of parent ids. Both order and duplicates count, since list equality
        /// and hashing run element by element.
        /// </summary>
        internal FSharpList<string> ParentIds;

        public string AssemblyId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return AssemblyKey;
            }
        }

        public string MarriageWorkId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return MarriageWorkKey;
            }
        }

        public int AssemblyRootId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return AssemblyRoot;
            }
        }

        public int PreviousExecId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return PriorExec;
            }
        }

        public FSharpList<string> ParentComponentIds
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ParentIds;
            }
        }

        /// <summary>
        /// DynamicDependency preserves the members for reflection-based printing. Arguments are
        /// stored as given, so a null ParentIds fails once hashing or the last step of Equals
        /// reaches the list.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyMarriageCandidate))]
        public SilsAssemblyMarriageCandidate(string assemblyId, string marriageWorkId, int assemblyRootId, int previousExecId, FSharpList<string> parentComponentIds)
        {
            AssemblyKey = assemblyId;
            MarriageWorkKey = marriageWorkId;
            AssemblyRoot = assemblyRootId;
            PriorExec = previousExecId;
            ParentIds = parentComponentIds;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyMarriageCandidate, string>, Unit, string, string, SilsAssemblyMarriageCandidate>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares AssemblyKey ordinally and returns at once only when this instance sorts lower.
        /// A zero or positive result is not returned here; it goes to CompareMarriageCandidates
        /// along with both records and null, and that method's return value is the answer.
        /// </summary>
        public int CompareTo(SilsAssemblyMarriageCandidate obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = string.CompareOrdinal(AssemblyKey, obj.AssemblyKey);
                    if (num < 0)
                    {
                        return num;
                    }

                    return PlantFeatures.AssemblyComparers.CompareMarriageCandidates(this, obj, num, null);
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
            return CompareTo((SilsAssemblyMarriageCandidate)obj);
        }

        /// <summary>
        /// Same flow as the typed overload. The caller's comparer is handed first to
        /// CompareMarriageCandidatesWithComparer, together with both records and the ordinal
        /// result.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SilsAssemblyMarriageCandidate num = (SilsAssemblyMarriageCandidate)obj;
            if (this != null)
            {
                if ((SilsAssemblyMarriageCandidate)obj != null)
                {
                    int num2 = string.CompareOrdinal(AssemblyKey, num.AssemblyKey);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    return PlantFeatures.AssemblyComparers.CompareMarriageCandidatesWithComparer(comp, this, num, num2, null);
                }

                return 1;
            }

            if ((SilsAssemblyMarriageCandidate)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds ParentIds, PriorExec, AssemblyRoot, MarriageWorkKey and AssemblyKey in that order.
        /// Only the list is hashed with the supplied comparer, and null strings contribute 0.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (ParentIds.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // Each step offsets the next field by (h << 6) + (h >> 2). For a running value of
                // 64 that is 4096 + 16 = 4112, added before the constant.
                num = -1640531527 + (PriorExec + ((num << 6) + (num >> 2)));
                num = -1640531527 + (AssemblyRoot + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                string value = MarriageWorkKey;
                int num3 = ((value == null) ? 0 : ((object)value).GetHashCode());
                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                int num4 = -1640531527;
                value = AssemblyKey;
                int num5 = ((value == null) ? 0 : ((object)value).GetHashCode());
                return num4 + (num5 + ((num << 6) + (num >> 2)));
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the strings and ints before the list, so the parent lists are only walked when
        /// every scalar field matches. The comparer is used only for that final list comparison.
        /// </summary>
        public bool Equals(SilsAssemblyMarriageCandidate obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(AssemblyKey, obj.AssemblyKey) && string.Equals(MarriageWorkKey, obj.MarriageWorkKey) && AssemblyRoot == obj.AssemblyRoot)
                    {
                        if (PriorExec == obj.PriorExec)
                        {
                            return ParentIds.Equals(obj.ParentIds, comp);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (obj is SilsAssemblyMarriageCandidate silsAssemblyMarriageCandidate)
            {
                return Equals(silsAssemblyMarriageCandidate, comp);
            }

            return false;
        }

        /// <summary>
        /// Uses ER equality on the parent lists, so the result stays consistent with GetHashCode.
        /// </summary>
        public bool Equals(SilsAssemblyMarriageCandidate obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(AssemblyKey, obj.AssemblyKey) && string.Equals(MarriageWorkKey, obj.MarriageWorkKey) && AssemblyRoot == obj.AssemblyRoot)
                    {
                        if (PriorExec == obj.PriorExec)
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ParentIds, obj.ParentIds);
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
        /// Returns false for null or any other type; only a candidate reaches the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is SilsAssemblyMarriageCandidate silsAssemblyMarriageCandidate)
            {
                return Equals(silsAssemblyMarriageCandidate);
            }

            return false;
        }
    }
}
