/*
 * Function objects for ranking scan-quantized critical paths over CPM rows. The key selectors pair
 * each row or work with its id. Two predicates pick out rows that finish at a given horizon, and
 * predecessors whose earliest finish meets a row's earliest start. The mapper and the extender
 * both call BuildCriticalPathInfo and hand it the same memo dictionary by reference, so results
 * cached during one call are reused by later ones. The two rankers turn each result tuple into a
 * sortable cost key.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag
{
public static partial class CpmAndScanQuantizedTimingEngine
{
    /// <summary>
    /// Turns a row into an (id, row) pair keyed by WorkId. It holds no state, so the shared
    /// Instance can be reused.
    /// </summary>
    [Serializable]
    internal sealed class RowByWorkIdSelector : FSharpFunc<SharedCpmRow, Tuple<string, SharedCpmRow>>
    {
        internal RowByWorkIdSelector() { }

        public override Tuple<string, SharedCpmRow> Invoke(SharedCpmRow r) => Tuple.Create(r.WorkId, r);

        internal static readonly RowByWorkIdSelector Instance = new RowByWorkIdSelector();
    }

    [Serializable]
    internal sealed class WorkByIdSelector : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal WorkByIdSelector() { }

        public override Tuple<string, IrWork> Invoke(IrWork w) => Tuple.Create(w.Id, w);

        internal static readonly WorkByIdSelector Instance = new WorkByIdSelector();
    }

    /// <summary>
    /// Works on the six-field result tuple: the four counters, then the path, then the id in Item6.
    /// </summary>
    [Serializable]
    internal sealed class NegatedCostSelector : FSharpFunc<Tuple<int, int, int, double, FSharpList<string>, string>, Tuple<double, string>>
    {
        public int scan;

        internal NegatedCostSelector(int scan) { this.scan = scan; }

        /// <summary>
        /// The overhead is negated so that ascending tuple comparison puts the largest overhead
        /// first. Equal overheads then fall back to comparing the id string.
        /// </summary>
        public override Tuple<double, string> Invoke(Tuple<int, int, int, double, FSharpList<string>, string> t)
            => Tuple.Create(-QuantizedScanOverheadMs(scan, t.Item1, t.Item2, t.Item3, t.Item4), t.Item6);
    }

    /// <summary>
    /// Builds a row's path result from one of its predecessors. The captured id, uSkip, uQErr and
    /// uCall are that row's own contributions.
    /// </summary>
    [Serializable]
    internal sealed class PathStepExtender : FSharpFunc<string, Tuple<int, int, int, double, FSharpList<string>, string>>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, double> durationOverrides;
        public FSharpFunc<string, IrWork> resolve;
        public FSharpSet<string> candidateWorkSet;
        public Dictionary<string, Tuple<double, FSharpList<string>>> durations;
        public int scan;
        public Dictionary<string, Tuple<int, double>> callQErrs;
        public FSharpMap<string, SharedCpmRow> rowById;
        public FSharpMap<string, IrWork> workById;
        /// <summary>
        /// This is the same dictionary instance passed to every BuildCriticalPathInfo call, so
        /// predecessors are cached across all steps.
        /// </summary>
        public Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo;
        public string id;
        public int uSkip;
        public double uQErr;
        public int uCall;

        internal PathStepExtender(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, Dictionary<string, Tuple<double, FSharpList<string>>> durations, int scan, Dictionary<string, Tuple<int, double>> callQErrs, FSharpMap<string, SharedCpmRow> rowById, FSharpMap<string, IrWork> workById, Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo, string id, int uSkip, double uQErr, int uCall)
        {
            this.ir = ir;
            this.durationOverrides = durationOverrides;
            this.resolve = resolve;
            this.candidateWorkSet = candidateWorkSet;
            this.durations = durations;
            this.scan = scan;
            this.callQErrs = callQErrs;
            this.rowById = rowById;
            this.workById = workById;
            this.memo = memo;
            this.id = id;
            this.uSkip = uSkip;
            this.uQErr = uQErr;
            this.uCall = uCall;
        }

        public override Tuple<int, int, int, double, FSharpList<string>, string> Invoke(string p)
        {
            // Computes or fetches the predecessor's own path result before this row's step is
            // added to it.
            var b = BuildCriticalPathInfo(ir, durationOverrides, resolve, candidateWorkSet, durations, scan, callQErrs, rowById, workById, memo, p);
            // Appends id to the end of the list, so the path runs from the start of the path to
            // this row. Append copies the predecessor's list, so the memoized list is left
            // unchanged.
            var path = ListModule.Append(b.Item5, FSharpList<string>.Cons(id, FSharpList<string>.Empty));
            // Example: b = (2, 4, 1, 0.5, [A, B]), uCall = 2, uSkip = 0, uQErr = 0.25, id = C, p =
            // B gives (3, 6, 1, 0.75, [A, B, C], B). Item1 gains one for the edge from p, and p is
            // kept as the tie-break key.
            return Tuple.Create(b.Item1 + 1, b.Item2 + uCall, b.Item3 + uSkip, b.Item4 + uQErr, path, p);
        }
    }

    /// <summary>
    /// Decides whether predecessor p is tight against the captured row, meaning its finish exactly
    /// meets the row's start.
    /// </summary>
    [Serializable]
    internal sealed class TightPredecessorTest : FSharpFunc<string, bool>
    {
        public FSharpMap<string, SharedCpmRow> rowById;
        public SharedCpmRow row;

        internal TightPredecessorTest(FSharpMap<string, SharedCpmRow> rowById, SharedCpmRow row)
        {
            this.rowById = rowById;
            this.row = row;
        }

        public override bool Invoke(string p)
        {
            // The 1e-6 ms tolerance absorbs floating-point drift. A finish of 120.0000004 against
            // a start of 120 counts as tight.
            if (rowById.ContainsKey(p))
                return Math.Abs(rowById[p].EarliestFinishMs - row.EarliestStartMs) < 1e-6;
            // A predecessor with no CPM row can never be tight.
            return false;
        }
    }

    /// <summary>
    /// Same ranking as NegatedCostSelector, both built from QuantizedScanOverheadMs with the same scan period.
    /// </summary>
    [Serializable]
    internal sealed class NegatedCostRanker : FSharpFunc<Tuple<int, int, int, double, FSharpList<string>, string>, Tuple<double, string>>
    {
        public int scan;

        internal NegatedCostRanker(int scan) { this.scan = scan; }

        public override Tuple<double, string> Invoke(Tuple<int, int, int, double, FSharpList<string>, string> t)
            => Tuple.Create(-QuantizedScanOverheadMs(scan, t.Item1, t.Item2, t.Item3, t.Item4), t.Item6);
    }

    [Serializable]
    internal sealed class CpmRowTimingMapper : FSharpFunc<SharedCpmRow, Tuple<int, int, int, double, FSharpList<string>, string>>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, double> durationOverrides;
        public FSharpFunc<string, IrWork> resolve;
        public FSharpSet<string> candidateWorkSet;
        public Dictionary<string, Tuple<double, FSharpList<string>>> durations;
        public int scan;
        public Dictionary<string, Tuple<int, double>> callQErrs;
        public FSharpMap<string, SharedCpmRow> rowById;
        public FSharpMap<string, IrWork> workById;
        public Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo;

        internal CpmRowTimingMapper(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, Dictionary<string, Tuple<double, FSharpList<string>>> durations, int scan, Dictionary<string, Tuple<int, double>> callQErrs, FSharpMap<string, SharedCpmRow> rowById, FSharpMap<string, IrWork> workById, Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo)
        {
            this.ir = ir;
            this.durationOverrides = durationOverrides;
            this.resolve = resolve;
            this.candidateWorkSet = candidateWorkSet;
            this.durations = durations;
            this.scan = scan;
            this.callQErrs = callQErrs;
            this.rowById = rowById;
            this.workById = workById;
            this.memo = memo;
        }

        /// <summary>
        /// Gives the row's own result with no extra step. Item6 is the row's WorkId, which callers
        /// can rank on.
        /// </summary>
        public override Tuple<int, int, int, double, FSharpList<string>, string> Invoke(SharedCpmRow r)
        {
            var b = BuildCriticalPathInfo(ir, durationOverrides, resolve, candidateWorkSet, durations, scan, callQErrs, rowById, workById, memo, r.WorkId);
            return Tuple.Create(b.Item1, b.Item2, b.Item3, b.Item4, b.Item5, r.WorkId);
        }
    }

    /// <summary>
    /// Keeps rows whose earliest finish equals the horizon within 1e-6 ms, so it can match more
    /// than one row.
    /// </summary>
    [Serializable]
    internal sealed class FinishesAtHorizonTest : FSharpFunc<SharedCpmRow, bool>
    {
        public double horizon;

        internal FinishesAtHorizonTest(double horizon) { this.horizon = horizon; }

        public override bool Invoke(SharedCpmRow r) => Math.Abs(r.EarliestFinishMs - horizon) < 1e-6;
    }
}
}
