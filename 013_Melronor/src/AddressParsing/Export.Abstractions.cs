/*
 * Supplies ordering, equality and hashing for CPM schedule rows and results, plus a few shared
 * static values. Row comparison runs as a chain: the secondary stage checks early start, early
 * finish and late start, then passes its last result to the weight stage for late finish and total
 * float, which falls through to the tags stage for free float and the three string lists. Each
 * stage has a twin that takes an IComparer from the caller instead of using F#'s generic comparer.
 * Doubles go through one helper, so NaN cases are settled by the comparer rather than by the
 * operators.
 */
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace AddressParsing
{
    internal static class CpmComparers
    {
        /// <summary>
        /// Cached invariant culture, set once in the static constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly CultureInfo InvariantCulture;
        /// <summary>
        /// Three key names in a fixed order, built in the static constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> SortKeys;

        /// <summary>
        /// Static and mutable, so one value is shared by the whole process; it starts at zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int RowSequence;

        /// <summary>
        /// Orders two doubles with the plain operators first. Only when none of &lt;, &gt; or ==
        /// holds, which happens when either value is NaN, does the supplied comparer decide.
        /// Example: 1.5 against 2.0 returns -1 at the first test without touching comp.
        /// </summary>
        private static int CompareDoubles(IComparer comp, double x, double y)
        {
            if (x < y)
                return -1;
            if (x > y)
                return 1;
            if (x == y)
                return 0;
            return GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
        }

        /// <summary>
        /// Equality in which NaN equals NaN: x != x is true only for NaN, so two NaNs pass the
        /// second clause, while 1.0 and NaN fail both clauses. Other values use ordinary ==, so 0.0
        /// and -0.0 count as equal.
        /// </summary>
        private static bool DoublesEqualEr(double x, double y)
        {
            return x == y || (x != x && y != y);
        }

        /// <summary>
        /// Last stage of the row chain. It compares free float, then the predecessors, successors
        /// and critical chain lists, each with the generic comparer. The first nonzero result wins,
        /// and the critical chain result is returned as is. The unit argument is ignored.
        /// </summary>
        internal static int CompareRowsWithTags(
          SharedCpmRow @this,
          SharedCpmRow obj,
          Unit unitVar)
        {
            var comparer = LanguagePrimitives.GenericComparer;
            int num1 = CompareDoubles(comparer, @this.freeFloatMs, obj.freeFloatMs);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = @this.predecessors.CompareTo((object) obj.predecessors, comparer);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int num3 = @this.successors.CompareTo((object) obj.successors, comparer);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            return @this.callCriticalChain.CompareTo((object) obj.callCriticalChain, comparer);
        }

        /// <summary>
        /// Middle stage. n is the late-start result from the secondary stage, which has already
        /// returned any negative value, so n is zero or positive here. A positive n is passed
        /// straight back; only a tie goes on to late finish, total float and then the tags stage.
        /// </summary>
        internal static int CompareRowsWithWeight(
          SharedCpmRow @this,
          SharedCpmRow obj,
          int n,
          Unit unitVar)
        {
            if (n > 0)
                return n;
            var comparer = LanguagePrimitives.GenericComparer;
            int num1 = CompareDoubles(comparer, @this.latestFinishMs, obj.latestFinishMs);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = CompareDoubles(comparer, @this.totalFloatMs, obj.totalFloatMs);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            return CompareRowsWithTags(@this, obj, null);
        }

        /// <summary>
        /// Entry point of the row chain, ordering rows by early start, then early finish, then late
        /// start. Example: two rows with equal early start and early finish but late starts of 10
        /// and 5 give num3 = 1, and the weight stage returns that 1 without reading any later
        /// field.
        /// </summary>
        internal static int CompareRowsWithSecondary(
          SharedCpmRow @this,
          SharedCpmRow obj,
          Unit unitVar)
        {
            var comparer = LanguagePrimitives.GenericComparer;
            int num1 = CompareDoubles(comparer, @this.earliestStartMs, obj.earliestStartMs);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = CompareDoubles(comparer, @this.earliestFinishMs, obj.earliestFinishMs);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int num3 = CompareDoubles(comparer, @this.latestStartMs, obj.latestStartMs);
            if (num3 < 0)
                return num3;
            // Negative num3 has already returned above, so only zero or a positive value reaches
            // the weight stage.
            return CompareRowsWithWeight(@this, obj, num3, null);
        }

        /// <summary>
        /// Same steps as CompareRowsWithTags, but with the caller's comparer, so a custom IComparer
        /// is used for the lists and for the NaN fallback.
        /// </summary>
        internal static int CompareRowsWithTagsUsing(
          IComparer comp,
          SharedCpmRow @this,
          SharedCpmRow objTemp,
          Unit unitVar)
        {
            int num1 = CompareDoubles(comp, @this.freeFloatMs, objTemp.freeFloatMs);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = @this.predecessors.CompareTo((object) objTemp.predecessors, comp);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int num3 = @this.successors.CompareTo((object) objTemp.successors, comp);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            return @this.callCriticalChain.CompareTo((object) objTemp.callCriticalChain, comp);
        }

        /// <summary>
        /// Same as CompareRowsWithWeight with the caller's comparer. The n &gt; 0 shortcut relies
        /// on the calling stage having already returned negative values.
        /// </summary>
        internal static int CompareRowsWithWeightUsing(
          IComparer comp,
          SharedCpmRow @this,
          SharedCpmRow objTemp,
          int n,
          Unit unitVar)
        {
            if (n > 0)
                return n;
            int num1 = CompareDoubles(comp, @this.latestFinishMs, objTemp.latestFinishMs);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = CompareDoubles(comp, @this.totalFloatMs, objTemp.totalFloatMs);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            return CompareRowsWithTagsUsing(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Entry of the comparer-taking chain, mirroring CompareRowsWithSecondary field for field.
        /// </summary>
        internal static int CompareRowsWithSecondaryUsing(
          IComparer comp,
          SharedCpmRow @this,
          SharedCpmRow objTemp,
          Unit unitVar)
        {
            int num1 = CompareDoubles(comp, @this.earliestStartMs, objTemp.earliestStartMs);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = CompareDoubles(comp, @this.earliestFinishMs, objTemp.earliestFinishMs);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int num3 = CompareDoubles(comp, @this.latestStartMs, objTemp.latestStartMs);
            if (num3 < 0)
                return num3;
            return CompareRowsWithWeightUsing(comp, @this, objTemp, num3, null);
        }

        /// <summary>
        /// Folds the field hashes into one int, starting from zero. Each step adds the field's hash
        /// to the running value shifted left by six plus the running value shifted right by two,
        /// then adds the fixed constant, and int arithmetic wraps. Fields are folded from the
        /// critical chain back to workId, so the same values in a different order give a different
        /// hash. Example: the first step, with num at 0, yields the constant plus the critical
        /// chain's hash. A null workId contributes 0, and workId is the only field hashed with its
        /// own GetHashCode instead of comp.
        /// </summary>
        internal static int GetRowHashCode(
          IEqualityComparer comp,
          SharedCpmRow @this,
          Unit unitVar)
        {
            var num = 0;
            num = -1640531527 + (@this.callCriticalChain.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.successors.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.predecessors.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (GenericHashWithComparerIntrinsic<double>(comp, @this.freeFloatMs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (GenericHashWithComparerIntrinsic<double>(comp, @this.totalFloatMs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (GenericHashWithComparerIntrinsic<double>(comp, @this.latestFinishMs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (GenericHashWithComparerIntrinsic<double>(comp, @this.latestStartMs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (GenericHashWithComparerIntrinsic<double>(comp, @this.earliestFinishMs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (GenericHashWithComparerIntrinsic<double>(comp, @this.earliestStartMs) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (GenericHashWithComparerIntrinsic<double>(comp, @this.durationMs) + ((num << 6) + (num >> 2)));
            num = -1640531527 +
                  ((@this.workId == null ? 0 : @this.workId.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Equality using plain == on the doubles, so a NaN field makes two rows unequal, unlike
        /// RowsEqual. comp is applied only to the three lists.
        /// </summary>
        internal static bool RowsEqualUsing(
          SharedCpmRow @this,
          SharedCpmRow obj,
          IEqualityComparer comp,
          Unit unitVar)
        {
            return @this.earliestFinishMs == obj.earliestFinishMs &&
                   (@this.latestStartMs == obj.latestStartMs && (@this.latestFinishMs == obj.latestFinishMs && @this.totalFloatMs == obj.totalFloatMs)) &&
                   @this.freeFloatMs == obj.freeFloatMs &&
                   (@this.predecessors.Equals((object) obj.predecessors, comp) && @this.successors.Equals((object) obj.successors, comp)) &&
                   @this.callCriticalChain.Equals((object) obj.callCriticalChain, comp);
        }

        /// <summary>
        /// Second half of RowsEqual. It checks late finish, total float and free float with
        /// NaN-equals-NaN semantics, then the three lists with F#'s ER structural equality,
        /// stopping at the first mismatch.
        /// </summary>
        internal static bool RowsEqualCoreFields(
          SharedCpmRow @this,
          SharedCpmRow obj,
          Unit unitVar)
        {
            return DoublesEqualEr(@this.latestFinishMs, obj.latestFinishMs) &&
                   DoublesEqualEr(@this.totalFloatMs, obj.totalFloatMs) &&
                   DoublesEqualEr(@this.freeFloatMs, obj.freeFloatMs) &&
                   GenericEqualityERIntrinsic<FSharpList<string>>(@this.predecessors, obj.predecessors) &&
                   GenericEqualityERIntrinsic<FSharpList<string>>(@this.successors, obj.successors) &&
                   GenericEqualityERIntrinsic<FSharpList<string>>(@this.callCriticalChain, obj.callCriticalChain);
        }

        /// <summary>
        /// Row equality where NaN matches NaN. Duration, early start, early finish and late start
        /// are checked here, and the remaining fields in RowsEqualCoreFields.
        /// </summary>
        internal static bool RowsEqual(
          SharedCpmRow @this,
          SharedCpmRow obj,
          Unit unitVar)
        {
            return DoublesEqualEr(@this.durationMs, obj.durationMs) &&
                   DoublesEqualEr(@this.earliestStartMs, obj.earliestStartMs) &&
                   DoublesEqualEr(@this.earliestFinishMs, obj.earliestFinishMs) &&
                   DoublesEqualEr(@this.latestStartMs, obj.latestStartMs) &&
                   RowsEqualCoreFields(@this, obj, null);
        }

        /// <summary>
        /// Orders results by the rows list, then critical path length, then the critical work id
        /// list, then order, each with the generic comparer. The first nonzero result decides.
        /// </summary>
        internal static int CompareResults(
          SharedCpmResult @this,
          SharedCpmResult obj,
          Unit unitVar)
        {
            var comparer = LanguagePrimitives.GenericComparer;
            int num1 = @this.rows.CompareTo((object) obj.rows, comparer);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = CompareDoubles(comparer, @this.criticalPathMs, obj.criticalPathMs);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int num3 = @this.criticalWorkIds.CompareTo((object) obj.criticalWorkIds, comparer);
            // Nested conditional: a negative or positive num3 is returned as is, and only zero
            // falls through to comparing order.
            return num3 >= 0 ? num3 > 0 ? num3 : @this.order.CompareTo((object) obj.order, comparer) : num3;
        }

        /// <summary>
        /// Same as CompareResults, but with the caller's comparer throughout.
        /// </summary>
        internal static int CompareResultsUsing(
          IComparer comp,
          SharedCpmResult @this,
          SharedCpmResult objTemp,
          Unit unitVar)
        {
            int num1 = @this.rows.CompareTo((object) objTemp.rows, comp);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = CompareDoubles(comp, @this.criticalPathMs, objTemp.criticalPathMs);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int num3 = @this.criticalWorkIds.CompareTo((object) objTemp.criticalWorkIds, comp);
            return num3 >= 0 ? num3 > 0 ? num3 : @this.order.CompareTo((object) objTemp.order, comp) : num3;
        }

        /// <summary>
        /// Runs once before any member is first used. SortKeys is built by consing from the head,
        /// so its order is sourceHash, sourceSha, buildCommit.
        /// </summary>
        static CpmComparers()
        {
            InvariantCulture = CultureInfo.InvariantCulture;
            SortKeys = FSharpList<string>.Cons("sourceHash", FSharpList<string>.Cons("sourceSha",
                FSharpList<string>.Cons("buildCommit", FSharpList<string>.Empty)));
        }
    }
}
