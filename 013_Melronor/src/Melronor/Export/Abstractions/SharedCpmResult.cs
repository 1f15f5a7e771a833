/*
 * Defines two immutable F# record types. SharedCpmRow holds one work item's id, duration, earliest
 * and latest start and finish, total and free float, and its predecessor, successor and chain id
 * lists. SharedCpmResult gathers those rows with a critical-path length, the critical ids and an
 * ordering. The row checks only its leading fields inline and hands its hashing and the rest of
 * its ordering and equality to CpmComparers. The result hands all of its ordering to CpmComparers
 * but hashes and tests equality inline; every CpmComparers call passes a trailing null argument.
 */
using System;
using System.Collections;
using AddressParsing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SharedCpmRow : IEquatable<SharedCpmRow>, IStructuralEquatable, IComparable<SharedCpmRow>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// workId is the first key in both ordering and equality of a row.
        /// </summary>
        internal string workId;
        internal double durationMs;
        internal double earliestStartMs;
        internal double earliestFinishMs;
        internal double latestStartMs;
        internal double latestFinishMs;
        internal double totalFloatMs;
        internal double freeFloatMs;
        internal FSharpList<string> predecessors;
        internal FSharpList<string> successors;
        internal FSharpList<string> callCriticalChain;

        public SharedCpmRow(string workId, double durationMs, double earliestStartMs, double earliestFinishMs, double latestStartMs, double latestFinishMs, double totalFloatMs, double freeFloatMs, FSharpList<string> predecessors, FSharpList<string> successors, FSharpList<string> callCriticalChain)
        {
            this.workId = workId;
            this.durationMs = durationMs;
            this.earliestStartMs = earliestStartMs;
            this.earliestFinishMs = earliestFinishMs;
            this.latestStartMs = latestStartMs;
            this.latestFinishMs = latestFinishMs;
            this.totalFloatMs = totalFloatMs;
            this.freeFloatMs = freeFloatMs;
            this.predecessors = predecessors;
            this.successors = successors;
            this.callCriticalChain = callCriticalChain;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string WorkId => workId;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public double DurationMs => durationMs;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double EarliestStartMs => earliestStartMs;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double EarliestFinishMs => earliestFinishMs;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public double LatestStartMs => latestStartMs;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public double LatestFinishMs => latestFinishMs;

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public double TotalFloatMs => totalFloatMs;

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public double FreeFloatMs => freeFloatMs;

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpList<string> Predecessors => predecessors;

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpList<string> Successors => successors;

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpList<string> CallCriticalChain => callCriticalChain;

        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<SharedCpmRow, string>, Unit, string, string, SharedCpmRow>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SharedCpmRow, string>>(format).Invoke(this);
        }

        /// <summary>
        /// The three plain tests settle every pair of ordinary numbers. The generic comparison with
        /// comp runs only when at least one side is NaN, where &lt;, &gt; and == are all false.
        /// </summary>
        private static int CompareDoubles(IComparer comp, double left, double right)
        {
            if (left < right)
            {
                return -1;
            }
            if (left > right)
            {
                return 1;
            }
            if (left == right)
            {
                return 0;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
        }

        /// <summary>
        /// Orders by workId ordinal first (a null id sorts before any non-null one), then by
        /// duration under the default generic comparer. Any remaining tie goes to
        /// CpmComparers.CompareRowsWithSecondary. A null argument ranks this row after it.
        /// </summary>
        public int CompareTo(SharedCpmRow obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(workId, obj.workId);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(LanguagePrimitives.GenericComparer, durationMs, obj.durationMs);
            if (result != 0)
            {
                return result;
            }
            return CpmComparers.CompareRowsWithSecondary(this, obj, null);
        }

        /// <summary>
        /// A non-row argument throws InvalidCastException; a null argument casts to null and
        /// returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SharedCpmRow)obj);
        }

        /// <summary>
        /// Uses the same key order as CompareTo(SharedCpmRow), but the duration and the delegated
        /// tail use the caller's comp, which CompareDoubles consults only for NaN durations.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (SharedCpmRow)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(workId, other.workId);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, durationMs, other.durationMs);
            if (result != 0)
            {
                return result;
            }
            return CpmComparers.CompareRowsWithSecondaryUsing(comp, this, other, null);
        }

        /// <summary>
        /// Both GetHashCode overloads end in CpmComparers.GetRowHashCode; GetHashCode() supplies
        /// F#'s generic equality comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return CpmComparers.GetRowHashCode(comp, this, null);
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks workId, durationMs and earliestStartMs inline before delegating the rest. The
        /// doubles use ==, so a row with a NaN duration or start is not equal to itself under this
        /// overload.
        /// </summary>
        public bool Equals(SharedCpmRow obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(workId, obj.workId)
                && durationMs == obj.durationMs
                && earliestStartMs == obj.earliestStartMs
                && CpmComparers.RowsEqualUsing(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as SharedCpmRow;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// Compares only workId inline and leaves every other field to CpmComparers.RowsEqual,
        /// unlike the comparer overload, which also checks duration and earliest start directly.
        /// </summary>
        public bool Equals(SharedCpmRow obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(workId, obj.workId) && CpmComparers.RowsEqual(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SharedCpmRow;
            return other != null && Equals(other);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SharedCpmResult : IEquatable<SharedCpmResult>, IStructuralEquatable, IComparable<SharedCpmResult>, IComparable, IStructuralComparable
    {
        internal FSharpList<SharedCpmRow> rows;
        internal double criticalPathMs;
        internal FSharpList<string> criticalWorkIds;
        internal FSharpList<string> order;

        public SharedCpmResult(FSharpList<SharedCpmRow> rows, double criticalPathMs, FSharpList<string> criticalWorkIds, FSharpList<string> order)
        {
            this.rows = rows;
            this.criticalPathMs = criticalPathMs;
            this.criticalWorkIds = criticalWorkIds;
            this.order = order;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FSharpList<SharedCpmRow> Rows => rows;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public double CriticalPathMs => criticalPathMs;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<string> CriticalWorkIds => criticalWorkIds;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<string> Order => order;

        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<SharedCpmResult, string>, Unit, string, string, SharedCpmResult>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SharedCpmResult, string>>(format).Invoke(this);
        }

        public int CompareTo(SharedCpmResult obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return CpmComparers.CompareResults(this, obj, null);
        }

        /// <summary>
        /// Throws InvalidCastException for an argument that is neither null nor a SharedCpmResult;
        /// null returns 1 through CompareTo(SharedCpmResult).
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SharedCpmResult)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (SharedCpmResult)obj;
            if (other == null)
            {
                return 1;
            }
            return CpmComparers.CompareResultsUsing(comp, this, other, null);
        }

        /// <summary>
        /// Uses the same mixing step as the record hash above. For a running hash of 4 and a value
        /// of 1: 4 &lt;&lt; 6 = 256 and 4 &gt;&gt; 2 = 1, giving -1640531527 + 258 = -1640531269.
        /// </summary>
        private static int Combine(int hash, int value)
        {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// Mixes the fields in reverse declaration order, so order goes in first and rows last; the
        /// double is hashed through comp just like the lists.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Combine(hash, order.GetHashCode(comp));
            hash = Combine(hash, criticalWorkIds.GetHashCode(comp));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, criticalPathMs));
            hash = Combine(hash, rows.GetHashCode(comp));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares criticalPathMs with ==, so two results with a NaN path length are unequal here.
        /// Equals(SharedCpmResult) uses Double.Equals, under which NaN equals NaN.
        /// </summary>
        public bool Equals(SharedCpmResult obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return rows.Equals(obj.rows, comp)
                && criticalPathMs == obj.criticalPathMs
                && criticalWorkIds.Equals(obj.criticalWorkIds, comp)
                && order.Equals(obj.order, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as SharedCpmResult;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// Lists use F# equivalence-relation equality; Equals(object) reaches this overload.
        /// </summary>
        public bool Equals(SharedCpmResult obj)
        {
            if (obj == null)
            {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(rows, obj.rows)
                && criticalPathMs.Equals(obj.criticalPathMs)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(criticalWorkIds, obj.criticalWorkIds)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(order, obj.order);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SharedCpmResult;
            return other != null && Equals(other);
        }
    }
}
