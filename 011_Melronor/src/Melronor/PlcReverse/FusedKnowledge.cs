/*
 * Bundles four analysis results into one immutable record: a site convention, a list of
 * co-activation statistics, a map from names to duration statistics, and a list of dead-code POU
 * names. The constructor stores them, and read-only properties expose them with field indexes 0 to
 * 3. Equality, hashing and ordering are all structural over those four fields, so two instances
 * built from equal parts compare and hash alike. ToString uses the F# structured printer.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace Melronor.PlcReverse
{
    /// <summary>
    /// The record mapping attribute, together with the per-property field indexes, lets F# tooling
    /// treat the class as a record with four fields in that order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FusedKnowledge : IEquatable<FusedKnowledge>, IStructuralEquatable, IComparable<FusedKnowledge>, IComparable, IStructuralComparable
    {
        internal SiteConvention siteConvention;
        internal FSharpList<CoActivationStat> coActivationStats;
        internal FSharpMap<string, DurationStat> durationStats;
        internal FSharpList<string> deadCodeNames;

        public FusedKnowledge(SiteConvention convention, FSharpList<CoActivationStat> coActivation, FSharpMap<string, DurationStat> durations, FSharpList<string> deadCodePous)
        {
            siteConvention = convention;
            coActivationStats = coActivation;
            durationStats = durations;
            deadCodeNames = deadCodePous;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SiteConvention Convention => siteConvention;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<CoActivationStat> CoActivation => coActivationStats;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpMap<string, DurationStat> Durations => durationStats;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<string> DeadCodePous => deadCodeNames;

        public override string ToString()
        {
            // The format is parsed into a function that takes this record and returns the
            // formatted text, which is then invoked on this instance.
            var format = new PrintfFormat<FSharpFunc<FusedKnowledge, string>, Unit, string, string, FusedKnowledge>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FusedKnowledge, string>>(format).Invoke(this);
        }

        public int CompareTo(FusedKnowledge obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // A null argument casts and then reaches CompareWith, which returns 1; an argument of
            // another type throws InvalidCastException.
            return CompareTo((FusedKnowledge)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((FusedKnowledge)obj, comp);
        }

        private int CompareWith(FusedKnowledge other, IComparer comp)
        {
            // A non-null instance always sorts after null.
            if (other == null)
            {
                return 1;
            }

            // Ordering is lexicographic over the fields in declaration order, so later fields are
            // only consulted when every earlier one ties.
            int result = siteConvention.CompareTo((object)other.siteConvention, comp);
            if (result != 0)
            {
                return result;
            }

            result = coActivationStats.CompareTo((object)other.coActivationStats, comp);
            if (result != 0)
            {
                return result;
            }

            // The map is compared through the generic comparison helper, using the same comparer
            // as the other fields.
            result = HashCompare.GenericComparisonWithComparerIntrinsic(comp, durationStats, other.durationStats);
            if (result != 0)
            {
                return result;
            }

            return deadCodeNames.CompareTo((object)other.deadCodeNames, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Fields are folded in reverse declaration order, and each step shifts the running
            // hash, so swapping two field values usually changes the result.
            hash = CombineHash(hash, deadCodeNames.GetHashCode(comp));
            hash = CombineHash(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, durationStats));
            hash = CombineHash(hash, coActivationStats.GetHashCode(comp));
            hash = CombineHash(hash, siteConvention.GetHashCode(comp));
            return hash;
        }

        private static int CombineHash(int hash, int value)
        {
            // Arithmetic wraps on overflow. For example, with hash 0 and value 5, both shifts give
            // 0, and the result is the constant plus 5.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(FusedKnowledge obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            // The check stops at the first field that differs, in the same order that CompareWith
            // uses.
            return siteConvention.Equals(obj.siteConvention, comp)
                && coActivationStats.Equals((object)obj.coActivationStats, comp)
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, durationStats, obj.durationStats)
                && deadCodeNames.Equals((object)obj.deadCodeNames, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as-cast gives null for foreign types, so the method returns false instead of
            // throwing.
            var other = obj as FusedKnowledge;
            return other != null && Equals(other, comp);
        }

        public bool Equals(FusedKnowledge obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The three collection fields use the equivalence-relation variant of generic equality
            // rather than a passed comparer.
            return siteConvention.Equals(obj.siteConvention)
                && HashCompare.GenericEqualityERIntrinsic(coActivationStats, obj.coActivationStats)
                && HashCompare.GenericEqualityERIntrinsic(durationStats, obj.durationStats)
                && HashCompare.GenericEqualityERIntrinsic(deadCodeNames, obj.deadCodeNames);
        }

        public override bool Equals(object obj)
        {
            var other = obj as FusedKnowledge;
            return other != null && Equals(other);
        }
    }
}
