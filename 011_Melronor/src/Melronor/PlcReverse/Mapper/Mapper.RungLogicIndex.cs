/*
 * Bundles the rung-level lookup tables built for the mapper into one object, and defines two
 * closed kinds, ErrorCategory and ErrorSource, as singleton instances keyed by an integer tag.
 * RungLogicIndex only holds the references it is given and exposes them through read-only
 * properties. Its equality and hashing compare those references through a comparer, so two indexes
 * are equal only when they share the same collection instances and the same physical output total.
 * The two kinds compare, hash and order purely by tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Melronor.PlcReverse.Mapper
{
    /// <summary>
    /// Equality is by reference for each collection, since Dictionary and HashSet keep the default
    /// object equality; two indexes holding equal contents in separate dictionaries are unequal.
    /// </summary>
    [Serializable]
    public sealed class RungLogicIndex : IEquatable<RungLogicIndex>, IStructuralEquatable
    {
        // Rung-level lookups (Stage E)
        internal Dictionary<string, List<CoilWriteSite>> writeSites;
        // Rung-level condition references — tag set appearing in NO/NC/CMP inputs
        // (NOT output coils). Populated by Stage E.
        internal Dictionary<string, string[]> condRefs;
        // Rung-level output fan-out: how many distinct coils (output + action) each
        // rung drives. Populated by Stage E.
        internal Dictionary<string, int> outFanoutCounts;
        /// <summary>
        /// Plain count with no declared range; it takes part in equality and hashing like the
        /// collections.
        /// </summary>
        internal int physOutputTotal;
        // Orphan tags that still have zero writers AFTER EI-1 (BCOIL lift) + R-5/R-6
        // (slot promotion) ran — already cross-site-pooled. P-3 emitters read only
        // this; they must never fall back to the per-file MissingTag list.
        internal HashSet<string> resolvedNames;

        public RungLogicIndex(
            Dictionary<string, List<CoilWriteSite>> writes,
            Dictionary<string, string[]> condRef,
            Dictionary<string, int> outFanout,
            int totalPhysOutputs,
            HashSet<string> resolved)
        {
            // References are stored as given, not copied, so later changes the caller makes to
            // these collections show through the properties, and any of them may be null.
            writeSites = writes;
            condRefs = condRef;
            outFanoutCounts = outFanout;
            physOutputTotal = totalPhysOutputs;
            resolvedNames = resolved;
        }

        public Dictionary<string, List<CoilWriteSite>> Writes => writeSites;

        public Dictionary<string, string[]> CondRef => condRefs;

        public Dictionary<string, int> OutFanout => outFanoutCounts;

        public int TotalPhysOutputs => physOutputTotal;

        public HashSet<string> Resolved => resolvedNames;

        /// <summary>
        /// Dictionary and HashSet do not override ToString, so this prints their type names rather
        /// than their contents.
        /// </summary>
        public override string ToString()
        {
            return "{ Writes = " + writeSites +
                   "\n  CondRef = " + condRefs +
                   "\n  OutFanout = " + outFanoutCounts +
                   "\n  TotalPhysOutputs = " + physOutputTotal +
                   "\n  Resolved = " + resolvedNames + " }";
        }

        /// <summary>
        /// A null field hashes to 0 instead of reaching the comparer, which keeps all-null indexes
        /// hashable.
        /// </summary>
        private static int HashOf(object value, IEqualityComparer comp)
        {
            return value == null ? 0 : comp.GetHashCode(value);
        }

        /// <summary>
        /// Folds the fields in from resolvedNames to writeSites, the reverse of the Equals order;
        /// reordering these steps changes every hash value.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Each step adds the constant, the field hash and the running hash shifted left 6 and
            // right 2. Starting from 0 with null resolvedNames, the first step yields -1640531527.
            // Overflow wraps in an unchecked context.
            hash = -1640531527 + (HashOf(resolvedNames, comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (physOutputTotal + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (HashOf(outFanoutCounts, comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (HashOf(condRefs, comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (HashOf(writeSites, comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            // The default object comparer falls back to each collection's reference hash, which
            // matches the reference comparison in Equals(RungLogicIndex).
            return GetHashCode(EqualityComparer<object>.Default);
        }

        public bool Equals(RungLogicIndex obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Short-circuits on the first mismatch; physOutputTotal is compared directly because
            // an int needs no comparer.
            return comp.Equals(writeSites, obj.writeSites)
                && comp.Equals(condRefs, obj.condRefs)
                && comp.Equals(outFanoutCounts, obj.outFanoutCounts)
                && physOutputTotal == obj.physOutputTotal
                && comp.Equals(resolvedNames, obj.resolvedNames);
        }

        /// <summary>
        /// Any object that is not a RungLogicIndex, including null, gives false rather than
        /// throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is RungLogicIndex other && Equals(other, comp);
        }

        public bool Equals(RungLogicIndex obj)
        {
            if (obj == null)
            {
                return false;
            }
            // object.Equals treats two nulls as equal and otherwise calls the collections' own
            // Equals, which is reference equality here.
            return object.Equals(writeSites, obj.writeSites)
                && object.Equals(condRefs, obj.condRefs)
                && object.Equals(outFanoutCounts, obj.outFanoutCounts)
                && physOutputTotal == obj.physOutputTotal
                && object.Equals(resolvedNames, obj.resolvedNames);
        }

        public override bool Equals(object obj)
        {
            return obj is RungLogicIndex other && Equals(other);
        }
    }
}

namespace Melronor.PlcReverse.Exporters
{
    // PLC error impact classification — self-register distinguishes controlling declarations from cross-references
    [Serializable]
    public sealed class ErrorCategory : IEquatable<ErrorCategory>, IStructuralEquatable, IComparable<ErrorCategory>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Tag 0 is Error, 1 is Alarm and 2 is Warning; ordering and hashing use it directly.
        /// </summary>
        internal readonly int tag;

        /// <summary>
        /// Shared instances; the constructor is internal, so code in the same assembly could still
        /// create other tags.
        /// </summary>
        internal static readonly ErrorCategory ErrorCase = new ErrorCategory(0);
        internal static readonly ErrorCategory AlarmCase = new ErrorCategory(1);
        internal static readonly ErrorCategory WarningCase = new ErrorCategory(2);

        internal ErrorCategory(int tag)
        {
            this.tag = tag;
        }

        public static ErrorCategory Error => ErrorCase;

        public bool IsError => Tag == 0;

        public static ErrorCategory Alarm => AlarmCase;

        public bool IsAlarm => Tag == 1;

        public static ErrorCategory Warning => WarningCase;

        public bool IsWarning => Tag == 2;

        public int Tag => tag;

        public override string ToString()
        {
            switch (tag)
            {
                case 0: return "Error";
                case 1: return "Alarm";
                // Any tag other than 0 or 1 prints as "Warning", even one outside the three shared
                // instances.
                default: return "Warning";
            }
        }

        /// <summary>
        /// Null sorts before every instance. Otherwise the result is the tag difference, so Error
        /// (0) against Warning (2) gives -2.
        /// </summary>
        public int CompareTo(ErrorCategory obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return tag == obj.tag ? 0 : tag - obj.tag;
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type; null casts cleanly
        /// and returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ErrorCategory)obj);
        }

        /// <summary>
        /// The supplied comparer is ignored, so structural and plain comparison always agree.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((ErrorCategory)obj);
        }

        /// <summary>
        /// The hash is the tag itself, so the three shared instances hash to 0, 1 and 2 whatever
        /// comparer is passed.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return tag;
        }

        public override int GetHashCode()
        {
            return tag;
        }

        /// <summary>
        /// Two instances with the same tag are equal even if they are separate objects.
        /// </summary>
        public bool Equals(ErrorCategory obj, IEqualityComparer comp)
        {
            return obj != null && tag == obj.tag;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is ErrorCategory other && Equals(other, comp);
        }

        public bool Equals(ErrorCategory obj)
        {
            return obj != null && tag == obj.tag;
        }

        public override bool Equals(object obj)
        {
            return obj is ErrorCategory other && Equals(other);
        }
    }

    [Serializable]
    public sealed class ErrorSource : IEquatable<ErrorSource>, IStructuralEquatable, IComparable<ErrorSource>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Tag 0 is Keyword, 1 VendorFlag, 2 Suffix and 3 Indicator.
        /// </summary>
        internal readonly int tag;

        internal static readonly ErrorSource KeywordCase = new ErrorSource(0);
        internal static readonly ErrorSource VendorFlagCase = new ErrorSource(1);
        internal static readonly ErrorSource SuffixCase = new ErrorSource(2);
        internal static readonly ErrorSource IndicatorCase = new ErrorSource(3);

        internal ErrorSource(int tag)
        {
            this.tag = tag;
        }

        // ERON/ERKP/ERZN/etc. — "self-registered" form
        public static ErrorSource Keyword => KeywordCase;

        public bool IsKeyword => Tag == 0;

        // GB/GS/GL/GH — generically-named vendor-specific form
        public static ErrorSource VendorFlag => VendorFlagCase;

        public bool IsVendorFlag => Tag == 1;

        // <tag>+ERON / <tag>+ERSET / <tag>+ERRESET
        public static ErrorSource Suffix => SuffixCase;

        public bool IsSuffix => Tag == 2;

        // ER/ERROR pure indicator — ambiguous
        public static ErrorSource Indicator => IndicatorCase;

        public bool IsIndicator => Tag == 3;

        public int Tag => tag;

        public override string ToString()
        {
            switch (tag)
            {
                case 0: return "Keyword";
                case 1: return "VendorFlag";
                case 2: return "Suffix";
                // Every tag from 3 upward prints as "Indicator".
                default: return "Indicator";
            }
        }

        /// <summary>
        /// Same scheme as ErrorCategory: null sorts first, then the tag difference, so Keyword
        /// against Indicator gives -3.
        /// </summary>
        public int CompareTo(ErrorSource obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return tag == obj.tag ? 0 : tag - obj.tag;
        }

        /// <summary>
        /// Throws InvalidCastException for an object of another type; a null argument returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ErrorSource)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((ErrorSource)obj);
        }

        /// <summary>
        /// The hash is the tag itself, so the comparer argument has no effect.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return tag;
        }

        public override int GetHashCode()
        {
            return tag;
        }

        /// <summary>
        /// Equality ignores the comparer and checks only the tag, matching the hash above.
        /// </summary>
        public bool Equals(ErrorSource obj, IEqualityComparer comp)
        {
            return obj != null && tag == obj.tag;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is ErrorSource other && Equals(other, comp);
        }

        public bool Equals(ErrorSource obj)
        {
            return obj != null && tag == obj.tag;
        }

        public override bool Equals(object obj)
        {
            return obj is ErrorSource other && Equals(other);
        }
    }
}
