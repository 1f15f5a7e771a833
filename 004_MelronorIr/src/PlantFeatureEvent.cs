/*
 * Holds one timestamped event as three immutable values: a nanosecond offset, a kind string and a
 * subject id string. Instances order first by offset, then by kind, then by subject id, with both
 * strings compared ordinally, so a sorted sequence of events runs in time order with ties broken
 * by text. Equality and hashing use the same three fields with matching ordinal string semantics,
 * so equal events always hash alike and can serve as set or dictionary keys. The structural
 * comparer and equality-comparer arguments are accepted but never consulted.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Linq;
using global::System.Runtime.CompilerServices;
using global::Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Sealed and immutable: every field is readonly and set once in the constructor, so an
    /// instance can be shared freely and its hash code never changes after it is placed in a hashed
    /// collection.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PlantFeatureEvent : IEquatable<PlantFeatureEvent>, IStructuralEquatable, IComparable<PlantFeatureEvent>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Primary sort key; a signed 64-bit count, so negative offsets are accepted and sort
        /// before zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly long offsetNs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string kind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string subjectId;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public long OffsetNs
        {
            [DebuggerNonUserCode]
            get
            {
                return this.offsetNs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Kind
        {
            [DebuggerNonUserCode]
            get
            {
                return this.kind;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string SubjectId
        {
            [DebuggerNonUserCode]
            get
            {
                return this.subjectId;
            }
        }

        /// <summary>
        /// Stores the arguments as given with no validation; null kind or subjectId is accepted and
        /// is handled by the comparison, equality and hash members below.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantFeatureEvent))]
        public PlantFeatureEvent(long offsetNs, string kind, string subjectId)
        {
            this.offsetNs = offsetNs;
            this.kind = kind;
            this.subjectId = subjectId;
        }

        /// <summary>
        /// Uses the F# "%+A" structured format, which prints the record with its field names and
        /// values.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantFeatureEvent, string>>(new PrintfFormat<FSharpFunc<PlantFeatureEvent, string>, Unit, string, string, PlantFeatureEvent>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders lexicographically by offsetNs, then kind, then subjectId, stopping at the first
        /// field that differs; a null argument sorts below any instance.
        /// </summary>
        public int CompareTo(PlantFeatureEvent obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    long num = this.offsetNs;
                    long num2 = obj.offsetNs;
                    // For offsets 5 and 9 this yields a negative result at once and neither string
                    // is examined; only equal offsets fall through to the kind comparison.
                    int num3 = Operators.Compare(num, num2);
                    if (num3 == 0)
                    {
                        // Ordinal comparison matches the ordinal string.Equals used for equality,
                        // so CompareTo returns 0 exactly when Equals is true; a null string sorts
                        // before any non-null one.
                        num3 = string.CompareOrdinal(this.kind, obj.kind);
                        if (num3 == 0)
                        {
                            num3 = string.CompareOrdinal(this.subjectId, obj.subjectId);
                        }
                    }
                    return num3;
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
        /// The cast throws InvalidCastException when obj is not a PlantFeatureEvent; a null obj
        /// passes the cast and sorts below this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PlantFeatureEvent)obj);
        }

        /// <summary>
        /// Gives the same result as CompareTo(PlantFeatureEvent); comp is never used, since the
        /// field types have fixed built-in orderings.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            PlantFeatureEvent plantFeatureEvent = (PlantFeatureEvent)obj;
            if (this != null)
            {
                if ((PlantFeatureEvent)obj != null)
                {
                    int num = Operators.Compare(this.offsetNs, plantFeatureEvent.offsetNs);
                    if (num == 0)
                    {
                        num = string.CompareOrdinal(this.kind, plantFeatureEvent.kind);
                        if (num == 0)
                        {
                            num = string.CompareOrdinal(this.subjectId, plantFeatureEvent.subjectId);
                        }
                    }
                    return num;
                }
                return 1;
            }
            if ((PlantFeatureEvent)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds the three fields into one int, subjectId first and offsetNs last, using the same
        /// add-and-shift mix at each step; comp is not used.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Each step adds the field hash to a shifted copy of the running value and then a
                // fixed constant, so the result depends on field order and swapping kind and
                // subjectId changes the hash; a null string contributes 0.
                num = -1640531527 + (((this.subjectId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2))) | 0);
                num = -1640531527 + (((this.kind?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2))) | 0);
                // The 64-bit offset is reduced to 32 bits by XORing its low and high halves, e.g.
                // offsetNs 0x1_0000_0002 gives 2 ^ 1 = 3, so offsets differing only in the high
                // half still hash differently.
                num = -1640531527 + ((((int)this.offsetNs ^ (int)(this.offsetNs >> 32)) + ((num << 6) + (num >> 2))) | 0);
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Routes through the structural overload so both hash paths return the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Same field-by-field test as Equals(PlantFeatureEvent); comp is not consulted.
        /// </summary>
        public bool Equals(PlantFeatureEvent obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.offsetNs == obj.offsetNs)
                    {
                        // string.Equals is ordinal and treats two nulls as equal, agreeing with
                        // the null-as-0 hash and with CompareOrdinal.
                        if (string.Equals(this.kind, obj.kind))
                        {
                            return string.Equals(this.subjectId, obj.subjectId);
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
        /// Any non-PlantFeatureEvent obj, including null, is unequal.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is PlantFeatureEvent plantFeatureEvent)
            {
                return Equals(plantFeatureEvent, comp);
            }
            return false;
        }

        /// <summary>
        /// Checks the cheap offset comparison first and returns false at the first field that
        /// differs.
        /// </summary>
        public bool Equals(PlantFeatureEvent obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.offsetNs == obj.offsetNs)
                    {
                        if (string.Equals(this.kind, obj.kind))
                        {
                            return string.Equals(this.subjectId, obj.subjectId);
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
        /// Pattern match rejects null and other types before delegating to the typed overload.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is PlantFeatureEvent plantFeatureEvent)
            {
                return Equals(plantFeatureEvent);
            }
            return false;
        }
    }
}
