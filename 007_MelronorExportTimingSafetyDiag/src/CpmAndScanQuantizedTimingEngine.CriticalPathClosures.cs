/*
 * Implements, as F# function objects, the comparers, lookups, filters and fold steps that the CPM
 * and scan-quantized timing engine passes to F# list, set and map functions. Several closures
 * capture FSharpRef cells holding the early-start, early-finish, late-start, late-finish and
 * done-call maps, and they read `contents` only when invoked, so they see whatever the engine has
 * stored in those cells by then. SharedCpmRowBuilder expects all four schedule maps to hold an
 * entry for every work it is asked about, and it turns them into one row per work. CallQErrorCurry
 * and CallQErrorResolver form a curried accumulator step that recurses into
 * ComputeCriticalDuration, ComputeCriticalPathSpan and ComputeCallQuantizationError.
 * NextWorkDurationResolver also recurses into ComputeCriticalPathSpan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class CpmAndScanQuantizedTimingEngine
{
    /// <summary>
    /// Two-argument comparer that orders (duration, path) pairs by duration, largest first, and
    /// places NaN durations after every real number.
    /// </summary>
    [Serializable]
    internal sealed class DurationPathComparer : OptimizedClosures.FSharpFunc<Tuple<double, FSharpList<string>>, Tuple<double, FSharpList<string>>, int>
    {
        [DebuggerNonUserCode] internal DurationPathComparer() { }

        /// <summary>
        /// Returns -1 when `a` should come first. For example, durations 5 and 3 give -1, so the 5
        /// entry sorts ahead.
        /// </summary>
        public override int Invoke(Tuple<double, FSharpList<string>> a, Tuple<double, FSharpList<string>> b)
        {
            double b2 = b.Item1;
            double a2 = a.Item1;
            if (b2 < a2) return -1;
            if (b2 > a2) return 1;
            // The remaining branches are reached only when at least one duration is NaN. A NaN `b`
            // gives -1, a NaN `a` gives 1, and two NaNs compare as equal.
            if (b2 == a2) return 0;
            if (a2 == a2) return -1;
            return b2 == b2 ? 1 : 0;
        }

        /// <summary>
        /// Shared stateless instance, so callers do not allocate a new comparer for each sort.
        /// </summary>
        internal static readonly DurationPathComparer Instance = new DurationPathComparer();
    }

    /// <summary>
    /// Looks up the recorded (duration, path) result for a call id in the shared done-calls map.
    /// </summary>
    [Serializable]
    internal sealed class DoneCallLookup : FSharpFunc<string, Tuple<double, FSharpList<string>>>
    {
        /// <summary>
        /// Ref cell rather than a map, so entries the engine adds after this closure is built are
        /// still visible.
        /// </summary>
        public FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls;

        [DebuggerNonUserCode]
        internal DoneCallLookup(FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls)
        { this.doneCalls = doneCalls; }

        public override Tuple<double, FSharpList<string>> Invoke(string p)
        {
            // The F# map indexer throws KeyNotFoundException when the id has no entry, so callers
            // must ask only for ids already stored.
            return doneCalls.contents[p];
        }
    }

    /// <summary>
    /// Projects a call spec to its CallId, for mapping or keying lists of calls.
    /// </summary>
    [Serializable]
    internal sealed class CallIdSelector : FSharpFunc<IrCallSpec, string>
    {
        [DebuggerNonUserCode] internal CallIdSelector() { }
        public override string Invoke(IrCallSpec c) { return c.CallId; }
        internal static readonly CallIdSelector Instance = new CallIdSelector();
    }

    /// <summary>
    /// Predicate that keeps only the calls whose CallId is not yet in the captured ready set.
    /// </summary>
    [Serializable]
    internal sealed class NotReadyCallFilter : FSharpFunc<IrCallSpec, bool>
    {
        /// <summary>
        /// The set is captured by value at construction, so ids added to a newer set are not seen
        /// here.
        /// </summary>
        public FSharpSet<string> readyIds;

        [DebuggerNonUserCode]
        internal NotReadyCallFilter(FSharpSet<string> readyIds) { this.readyIds = readyIds; }

        public override bool Invoke(IrCallSpec c) { return !SetModule.Contains(c.CallId, readyIds); }
    }

    /// <summary>
    /// Has the same ordering as DurationPathComparer: descending by duration, with NaN last.
    /// </summary>
    [Serializable]
    internal sealed class DurationPathOrderer : OptimizedClosures.FSharpFunc<Tuple<double, FSharpList<string>>, Tuple<double, FSharpList<string>>, int>
    {
        [DebuggerNonUserCode] internal DurationPathOrderer() { }
        public override int Invoke(Tuple<double, FSharpList<string>> a, Tuple<double, FSharpList<string>> b)
        {
            double b2 = b.Item1;
            double a2 = a.Item1;
            if (b2 < a2) return -1;
            if (b2 > a2) return 1;
            if (b2 == a2) return 0;
            if (a2 == a2) return -1;
            return b2 == b2 ? 1 : 0;
        }
        internal static readonly DurationPathOrderer Instance = new DurationPathOrderer();
    }

    /// <summary>
    /// Drops the id from an (id, (duration, path)) pair and keeps the duration/path tuple.
    /// </summary>
    [Serializable]
    internal sealed class PathSelector : FSharpFunc<Tuple<string, Tuple<double, FSharpList<string>>>, Tuple<double, FSharpList<string>>>
    {
        [DebuggerNonUserCode] internal PathSelector() { }
        public override Tuple<double, FSharpList<string>> Invoke(Tuple<string, Tuple<double, FSharpList<string>>> tupledArg) { return tupledArg.Item2; }
        internal static readonly PathSelector Instance = new PathSelector();
    }

    /// <summary>
    /// Tells whether an early finish has already been stored for the given id. It does not throw on
    /// a missing id.
    /// </summary>
    [Serializable]
    internal sealed class EarlyFinishKnown : FSharpFunc<string, bool>
    {
        public FSharpRef<FSharpMap<string, double>> EarlyFinishes;

        [DebuggerNonUserCode]
        internal EarlyFinishKnown(FSharpRef<FSharpMap<string, double>> ef)
        { this.EarlyFinishes = ef; }

        public override bool Invoke(string p)
        {
            return MapModule.ContainsKey(p, EarlyFinishes.contents);
        }
    }

    /// <summary>
    /// Readiness test for the forward pass. A work is ready once every predecessor listed in the
    /// raw (from, to) pairs has an early finish.
    /// </summary>
    [Serializable]
    internal sealed class AllPredecessorsFinished : FSharpFunc<string, bool>
    {
        public FSharpList<Tuple<string, string>> rawPairs;
        public FSharpRef<FSharpMap<string, double>> EarlyFinishes;

        [DebuggerNonUserCode]
        internal AllPredecessorsFinished(FSharpList<Tuple<string, string>> rawPairs, FSharpRef<FSharpMap<string, double>> ef)
        {
            this.rawPairs = rawPairs;
            this.EarlyFinishes = ef;
        }

        /// <summary>
        /// ListModule.ForAll returns true for an empty list, so a work with no predecessors is
        /// ready at once. A new EarlyFinishKnown is built on each call but shares the same ref
        /// cell.
        /// </summary>
        public override bool Invoke(string id)
        {
            var f = new EarlyFinishKnown(EarlyFinishes);
            return ListModule.ForAll(f, PredecessorIds(rawPairs, id));
        }
    }

    /// <summary>
    /// Reduction step that keeps the larger of two values. Math.Max returns NaN if either argument
    /// is NaN.
    /// </summary>
    [Serializable]
    internal sealed class MaxDoubleCombiner : OptimizedClosures.FSharpFunc<double, double, double>
    {
        [DebuggerNonUserCode]
        internal MaxDoubleCombiner() { }

        public override double Invoke(double e1, double e2) { return Math.Max(e1, e2); }

        internal static readonly MaxDoubleCombiner Instance = new MaxDoubleCombiner();
    }

    /// <summary>
    /// Reads a stored early finish. It throws KeyNotFoundException for ids not yet finished, so it
    /// is meant to run after an AllPredecessorsFinished check or after the forward pass.
    /// </summary>
    [Serializable]
    internal sealed class EarlyFinishLookup : FSharpFunc<string, double>
    {
        public FSharpRef<FSharpMap<string, double>> EarlyFinishes;

        [DebuggerNonUserCode]
        internal EarlyFinishLookup(FSharpRef<FSharpMap<string, double>> ef)
        { this.EarlyFinishes = ef; }

        public override double Invoke(string p)
        {
            return EarlyFinishes.contents[p];
        }
    }

    /// <summary>
    /// Matches a work whose Id equals the captured id, using ordinal string equality.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public string id;

        [DebuggerNonUserCode]
        internal WorkIdMatcher(string id)
        { this.id = id; }

        public override bool Invoke(IrWork w)
        {
            return w.Id == id;
        }
    }

    /// <summary>
    /// Behaves the same as MaxDoubleCombiner.
    /// </summary>
    [Serializable]
    internal sealed class MaxValueCombiner : OptimizedClosures.FSharpFunc<double, double, double>
    {
        [DebuggerNonUserCode]
        internal MaxValueCombiner() { }

        public override double Invoke(double e1, double e2) { return Math.Max(e1, e2); }

        internal static readonly MaxValueCombiner Instance = new MaxValueCombiner();
    }

    /// <summary>
    /// Takes the numeric part of an (id, value) pair.
    /// </summary>
    [Serializable]
    internal sealed class SecondItemSelector : FSharpFunc<Tuple<string, double>, double>
    {
        [DebuggerNonUserCode] internal SecondItemSelector() { }
        public override double Invoke(Tuple<string, double> tupledArg) { return tupledArg.Item2; }
        internal static readonly SecondItemSelector Instance = new SecondItemSelector();
    }

    /// <summary>
    /// Reads a stored late start from the shared ref cell. It throws for ids the backward pass has
    /// not filled.
    /// </summary>
    [Serializable]
    internal sealed class LateStartLookup : FSharpFunc<string, double>
    {
        public FSharpRef<FSharpMap<string, double>> LateStarts;

        [DebuggerNonUserCode]
        internal LateStartLookup(FSharpRef<FSharpMap<string, double>> ls)
        { this.LateStarts = ls; }

        public override double Invoke(string n)
        {
            return LateStarts.contents[n];
        }
    }

    /// <summary>
    /// For a neighbour `n`, computes how far its early start lies beyond the captured work's early
    /// finish. SharedCpmRowBuilder maps this over the work's successors.
    /// </summary>
    [Serializable]
    internal sealed class PredecessorLagCalculator : FSharpFunc<string, double>
    {
        public FSharpRef<FSharpMap<string, double>> EarlyStarts;
        public FSharpRef<FSharpMap<string, double>> EarlyFinishes;
        public string id;

        [DebuggerNonUserCode]
        internal PredecessorLagCalculator(FSharpRef<FSharpMap<string, double>> es, FSharpRef<FSharpMap<string, double>> ef, string id)
        {
            this.EarlyStarts = es;
            this.EarlyFinishes = ef;
            this.id = id;
        }

        public override double Invoke(string n)
        {
            // A negative result means the neighbour starts before this work finishes. Both maps
            // must already contain both ids.
            return EarlyStarts.contents[n] - EarlyFinishes.contents[id];
        }
    }

    /// <summary>
    /// Builds the SharedCpmRow for one work id after the forward and backward passes have filled
    /// all four schedule maps.
    /// </summary>
    [Serializable]
    internal sealed class SharedCpmRowBuilder : FSharpFunc<string, SharedCpmRow>
    {
        public FSharpList<Tuple<string, string>> rawPairs;
        /// <summary>
        /// Plain dictionary keyed by work id, holding each work's (duration, path). The indexer
        /// throws if an id is missing.
        /// </summary>
        public Dictionary<string, Tuple<double, FSharpList<string>>> durations;
        public FSharpRef<FSharpMap<string, double>> EarlyStarts;
        public FSharpRef<FSharpMap<string, double>> EarlyFinishes;
        /// <summary>
        /// End of the schedule, used as the slack limit for works that have no successor.
        /// </summary>
        public double horizon;
        public FSharpRef<FSharpMap<string, double>> LateStarts;
        public FSharpRef<FSharpMap<string, double>> LateFinishes;

        [DebuggerNonUserCode]
        internal SharedCpmRowBuilder(FSharpList<Tuple<string, string>> rawPairs, Dictionary<string, Tuple<double, FSharpList<string>>> durations, FSharpRef<FSharpMap<string, double>> es, FSharpRef<FSharpMap<string, double>> ef, double horizon, FSharpRef<FSharpMap<string, double>> ls, FSharpRef<FSharpMap<string, double>> lf)
        {
            this.rawPairs = rawPairs;
            this.durations = durations;
            this.EarlyStarts = es;
            this.EarlyFinishes = ef;
            this.horizon = horizon;
            this.LateStarts = ls;
            this.LateFinishes = lf;
        }

        /// <summary>
        /// Total float is computed as LS minus ES. The second float value is the smallest gap to
        /// any successor's early start, or the gap to the horizon when there is no successor. Both
        /// values are clamped at zero.
        /// </summary>
        public override SharedCpmRow Invoke(string id)
        {
            Tuple<double, FSharpList<string>> d = durations[id];
            double item = d.Item1;
            FSharpList<string> item2 = d.Item2;
            double item3;
            // One gap per successor, computed as successor ES minus this work's EF.
            var s = ListModule.Map(new PredecessorLagCalculator(EarlyStarts, EarlyFinishes, id), SuccessorIds(rawPairs, id));
            double item4;
            // An F# list is empty exactly when its TailOrNull is null, so this branch handles
            // works that have no successors.
            if (s.TailOrNull == null)
            {
                // For example, a horizon of 30 and an EF of 10 give a gap of 20.
                item4 = horizon - EarlyFinishes.contents[id];
            }
            else
            {
                // Hand-written minimum over a non-empty list, starting from the head. For example,
                // gaps of 2, 5 and -1 yield -1, which the clamp below then turns into 0.
                FSharpList<double> fSharpList = s;
                var tailOrNull = fSharpList.TailOrNull;
                double headOrDefault = fSharpList.HeadOrDefault;
                double result = headOrDefault;
                var fSharpList2 = tailOrNull;
                var tailOrNull2 = fSharpList2.TailOrNull;
                // `tailOrNull2` is non-null while `fSharpList2` still has a head, so every element
                // after the first is examined once.
                while (tailOrNull2 != null)
                {
                    double headOrDefault2 = fSharpList2.HeadOrDefault;
                    if (headOrDefault2 < result)
                    {
                        result = headOrDefault2;
                    }
                    fSharpList2 = tailOrNull2;
                    tailOrNull2 = fSharpList2.TailOrNull;
                }
                item4 = result;
            }
            item3 = item4;
            // The arguments are passed in this order: id, duration, ES, EF, LS, LF, total float,
            // the minimum successor gap, predecessors, successors, and the path from the durations
            // entry.
            return new SharedCpmRow(
                id, item, EarlyStarts.contents[id], EarlyFinishes.contents[id],
                LateStarts.contents[id], LateFinishes.contents[id], Math.Max(0.0, LateStarts.contents[id] - EarlyStarts.contents[id]),
                Math.Max(0.0, item3), PredecessorIds(rawPairs, id), SuccessorIds(rawPairs, id), item2);
        }
    }

    /// <summary>
    /// Projects a built row back to its work id.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<SharedCpmRow, string>
    {
        [DebuggerNonUserCode] internal WorkIdSelector() { }
        public override string Invoke(SharedCpmRow r) { return r.WorkId; }
        internal static readonly WorkIdSelector Instance = new WorkIdSelector();
    }

    /// <summary>
    /// Counts a row as zero-float when its total float is below 1e-6 ms. Since the builder clamps
    /// total float at zero, this means zero within rounding noise.
    /// </summary>
    [Serializable]
    internal sealed class ZeroFloatTest : FSharpFunc<SharedCpmRow, bool>
    {
        [DebuggerNonUserCode] internal ZeroFloatTest() { }
        public override bool Invoke(SharedCpmRow r) { return r.TotalFloatMs < 1E-06; }
        internal static readonly ZeroFloatTest Instance = new ZeroFloatTest();
    }

    /// <summary>
    /// Matches the work whose Id equals the captured row's WorkId.
    /// </summary>
    [Serializable]
    internal sealed class RowWorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public SharedCpmRow r;
        [DebuggerNonUserCode] internal RowWorkIdMatcher(SharedCpmRow r) { this.r = r; }
        public override bool Invoke(IrWork x) { return x.Id == r.WorkId; }
    }

    /// <summary>
    /// Flattens a dictionary entry of id -&gt; (value, count) into one (id, value, count) triple.
    /// </summary>
    [Serializable]
    internal sealed class KeyValueToTuple : FSharpFunc<KeyValuePair<string, Tuple<double, int>>, Tuple<string, double, int>>
    {
        [DebuggerNonUserCode] internal KeyValueToTuple() { }
        public override Tuple<string, double, int> Invoke(KeyValuePair<string, Tuple<double, int>> kv)
        {
            return Tuple.Create(kv.Key, kv.Value.Item1, kv.Value.Item2);
        }
        internal static readonly KeyValueToTuple Instance = new KeyValueToTuple();
    }

    /// <summary>
    /// Orders (id, value, count) triples by value, largest first, and puts NaN values last, in the
    /// same way as DurationPathComparer.
    /// </summary>
    [Serializable]
    internal sealed class TupleDoubleComparer : OptimizedClosures.FSharpFunc<Tuple<string, double, int>, Tuple<string, double, int>, int>
    {
        [DebuggerNonUserCode] internal TupleDoubleComparer() { }
        public override int Invoke(Tuple<string, double, int> a, Tuple<string, double, int> b)
        {
            double item = b.Item2;
            double item2 = a.Item2;
            if (item < item2) return -1;
            if (item > item2) return 1;
            if (item == item2) return 0;
            if (item2 == item2) return -1;
            return item == item ? 1 : 0;
        }
        internal static readonly TupleDoubleComparer Instance = new TupleDoubleComparer();
    }

    [Serializable]
    internal sealed partial class ReadyWorkEdgeMapper : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        /// <summary>
        /// Resolver from a work id to its IrWork, captured for use when mapping edge groups.
        /// </summary>
        public FSharpFunc<string, IrWork> resolve;
        /// <summary>
        /// Set of work ids the mapping may return.
        /// </summary>
        public FSharpSet<string> candidateWorkSet;
        /// <summary>
        /// Work captured alongside the resolver and candidate set.
        /// </summary>
        public IrWork entry;

        [DebuggerNonUserCode]
        internal ReadyWorkEdgeMapper(FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, IrWork entry)
        {
            this.resolve = resolve;
            this.candidateWorkSet = candidateWorkSet;
            this.entry = entry;
        }
    }

    /// <summary>
    /// Keeps an edge group only when it is neither an explicit reset nor a reset. Otherwise it
    /// returns false.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupActiveFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        [DebuggerNonUserCode] internal EdgeGroupActiveFilter() { }
        public override bool Invoke(IrEdgeGroup e)
        {
            if (!e.IsExplicitReset) return !e.IsReset;
            return false;
        }
        internal static readonly EdgeGroupActiveFilter Instance = new EdgeGroupActiveFilter();
    }

    /// <summary>
    /// Matches the work whose Id equals the captured next-work id.
    /// </summary>
    [Serializable]
    internal sealed class NextWorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public string nxtId;
        [DebuggerNonUserCode] internal NextWorkIdMatcher(string nxtId) { this.nxtId = nxtId; }
        public override bool Invoke(IrWork x) { return x.Id == nxtId; }
    }

    /// <summary>
    /// Computes a (span, quantization error) pair for a next work, stopping the walk when it
    /// reaches the observed work.
    /// </summary>
    [Serializable]
    internal sealed class NextWorkDurationResolver : FSharpFunc<string, Tuple<double, double>>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, double> durationOverrides;
        public FSharpFunc<string, IrWork> resolve;
        public FSharpSet<string> candidateWorkSet;
        public int scan;
        public string obsWorkId;
        /// <summary>
        /// Set passed unchanged to the recursive ComputeCriticalPathSpan call.
        /// </summary>
        public FSharpSet<string> visitedNext;

        [DebuggerNonUserCode]
        internal NextWorkDurationResolver(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, int scan, string obsWorkId, FSharpSet<string> visitedNext)
        {
            this.ir = ir;
            this.durationOverrides = durationOverrides;
            this.resolve = resolve;
            this.candidateWorkSet = candidateWorkSet;
            this.scan = scan;
            this.obsWorkId = obsWorkId;
            this.visitedNext = visitedNext;
        }

        public override Tuple<double, double> Invoke(string nxtId)
        {
            // ListModule.Find throws KeyNotFoundException when ir.Works has no work with this id.
            IrWork irWork = ListModule.Find(new NextWorkIdMatcher(nxtId), ir.Works);
            // When the next work is the observed one, the result is that work's own duration and
            // its quantization error at the current scan, so the recursion stops there.
            if (nxtId == obsWorkId)
            {
                double item = ownWorkDurationMs(durationOverrides, irWork);
                return Tuple.Create(item, quantizeErrorMs(scan, item));
            }
            // Any other work recurses into ComputeCriticalPathSpan, which still looks for the same
            // observed work id.
            return ComputeCriticalPathSpan(ir, durationOverrides, resolve, candidateWorkSet, scan, visitedNext, irWork, FSharpOption<string>.Some(obsWorkId));
        }
    }

    /// <summary>
    /// Matches the call spec whose CallId equals the captured id.
    /// </summary>
    [Serializable]
    internal sealed class CallIdMatcher : FSharpFunc<IrCallSpec, bool>
    {
        public string callId;
        [DebuggerNonUserCode] internal CallIdMatcher(string callId) { this.callId = callId; }
        public override bool Invoke(IrCallSpec c) { return c.CallId == callId; }
    }

    /// <summary>
    /// One accumulator step. For a call id, it adds the call's count and quantization-error
    /// contribution to the running (accH, accQ) totals.
    /// </summary>
    [Serializable]
    internal sealed class CallQErrorResolver : FSharpFunc<string, Tuple<int, double>>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, double> durationOverrides;
        public FSharpFunc<string, IrWork> resolve;
        public FSharpSet<string> candidateWorkSet;
        public Dictionary<string, Tuple<double, FSharpList<string>>> durations;
        public int scan;
        public Dictionary<string, Tuple<int, double>> callQErrs;
        /// <summary>
        /// Ids passed to nested computations. Each nested call receives this set extended with
        /// CurrentWork.Id.
        /// </summary>
        public FSharpSet<string> stack;
        public IrWork CurrentWork;
        /// <summary>
        /// Running integer total that this step adds to.
        /// </summary>
        public int accH;
        /// <summary>
        /// Running quantization-error total that this step adds to.
        /// </summary>
        public double accQ;

        [DebuggerNonUserCode]
        internal CallQErrorResolver(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, Dictionary<string, Tuple<double, FSharpList<string>>> durations, int scan, Dictionary<string, Tuple<int, double>> callQErrs, FSharpSet<string> stack, IrWork w, int accH, double accQ)
        {
            this.ir = ir;
            this.durationOverrides = durationOverrides;
            this.resolve = resolve;
            this.candidateWorkSet = candidateWorkSet;
            this.durations = durations;
            this.scan = scan;
            this.callQErrs = callQErrs;
            this.stack = stack;
            this.CurrentWork = w;
            this.accH = accH;
            this.accQ = accQ;
        }

        public override Tuple<int, double> Invoke(string callId)
        {
            // The call must be bound on CurrentWork. ListModule.Find throws if it is not.
            IrCallSpec c = ListModule.Find(new CallIdMatcher(callId), CurrentWork.CallBindings);
            IrWork irWork = resolve.Invoke(c.TargetWorkId);
            int item;
            // A call with ReuseCompleted set adds 0 to the integer total, and any other call adds
            // 2.
            if (c.ReuseCompleted)
            {
                item = 0;
            }
            else
            {
                item = 2;
            }
            int item2 = item;
            // Critical duration of the target work. It is used below only to decide which branch
            // supplies the error.
            Tuple<double, FSharpList<string>> tuple = ComputeCriticalDuration(ir, durationOverrides, resolve, candidateWorkSet, durations, stack.Add(CurrentWork.Id), irWork);
            double item3 = tuple.Item1;
            Tuple<double, double> tuple2 = ComputeCriticalPathSpan(ir, durationOverrides, resolve, candidateWorkSet, scan, stack.Add(CurrentWork.Id), irWork, c.ObserveWorkIdOpt);
            double item4 = tuple2.Item2;
            double item5 = tuple2.Item1;
            Tuple<int, double> tuple3;
            // If the span found toward the call's observed work exceeds the critical duration by
            // more than 1e-9, the span's own error is used and its integer count is 0. Otherwise
            // the call's error is computed recursively from the target work.
            if (item5 > item3 + 1E-09)
            {
                tuple3 = Tuple.Create(0, item4);
            }
            else
            {
                tuple3 = ComputeCallQuantizationError(ir, durationOverrides, resolve, candidateWorkSet, durations, scan, callQErrs, stack.Add(CurrentWork.Id), irWork);
            }
            Tuple<int, double> tuple4 = tuple3;
            double item6 = tuple4.Item2;
            // For example, accH 3, a non-reused call (+2) and a nested result of (1, 0.5) with
            // accQ 1.0 give (6, 1.5).
            return Tuple.Create(accH + item2 + tuple4.Item1, accQ + item6);
        }
    }

    /// <summary>
    /// Curried form of CallQErrorResolver. Given the running (int, double) totals, it returns a
    /// function of a call id. This matches the state-then-item shape that F# folds take.
    /// </summary>
    [Serializable]
    internal sealed class CallQErrorCurry : FSharpFunc<Tuple<int, double>, FSharpFunc<string, Tuple<int, double>>>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, double> durationOverrides;
        public FSharpFunc<string, IrWork> resolve;
        public FSharpSet<string> candidateWorkSet;
        public Dictionary<string, Tuple<double, FSharpList<string>>> durations;
        public int scan;
        public Dictionary<string, Tuple<int, double>> callQErrs;
        public FSharpSet<string> stack;
        public IrWork CurrentWork;

        [DebuggerNonUserCode]
        internal CallQErrorCurry(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, Dictionary<string, Tuple<double, FSharpList<string>>> durations, int scan, Dictionary<string, Tuple<int, double>> callQErrs, FSharpSet<string> stack, IrWork w)
        {
            this.ir = ir;
            this.durationOverrides = durationOverrides;
            this.resolve = resolve;
            this.candidateWorkSet = candidateWorkSet;
            this.durations = durations;
            this.scan = scan;
            this.callQErrs = callQErrs;
            this.stack = stack;
            this.CurrentWork = w;
        }

        /// <summary>
        /// Unpacks the accumulator and binds it into a fresh resolver, so each step starts from the
        /// totals returned by the previous one.
        /// </summary>
        public override FSharpFunc<string, Tuple<int, double>> Invoke(Tuple<int, double> tupledArg)
        {
            int item = tupledArg.Item1;
            double item2 = tupledArg.Item2;
            return new CallQErrorResolver(ir, durationOverrides, resolve, candidateWorkSet, durations, scan, callQErrs, stack, CurrentWork, item, item2);
        }
    }
}
