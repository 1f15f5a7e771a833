/*
 * Small closure objects nested in RuntimeEngine are passed to F# collection functions and to a
 * compiled expression evaluator. One group reads a single field of a WorkRuntimeState, or tests a
 * watchdog timeout, from a work map keyed by work id. Closures that hold an FSharpRef read its
 * contents on every call, so they see whatever map the ref holds at that moment rather than the
 * map present when they were built. Another group expands a root into itself plus its descendant
 * roots and filters keys against a reachable set. The rest are expression nodes that evaluate
 * child thunks returning ints and produce 1 for true and 0 for false; stateless ones share a
 * static Instance.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime {
public static partial class RuntimeEngine {
    internal sealed partial class NextWorkPredicate : FSharpFunc<string, bool> {
        /// <summary>
        /// Captures the index that supplies per-work watchdog limits and the immutable work map to
        /// test against; later map updates are not seen by this predicate.
        /// </summary>
        internal NextWorkPredicate(RuntimeEngine.WorkIndex index, FSharpMap<string, WorkRuntimeState> nextWorksInitial) {
            this.index = index;
            this.nextWorksInitial = nextWorksInitial;
        }

        /// <summary>
        /// Reports whether a work has exceeded its watchdog limit. The map indexer throws
        /// KeyNotFoundException when wid is not in nextWorksInitial, so callers must pass only ids
        /// present in that map.
        /// </summary>
        public override bool Invoke(string wid) {
            WorkRuntimeState work = nextWorksInitial[wid];
            // Only a work in phase Going whose execIdValue is positive can time out; Ready, Finish
            // or a Going work with execIdValue 0 always yields false.
            if (work.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer) && work.execIdValue > 0) {
                // The comparison is strict: with a limit of 500, elapsedMsValue 500 gives false
                // and 501 gives true.
                return work.elapsedMsValue > index.WatchdogMsMap[wid];
            }
            return false;
        }
    }

    /// <summary>
    /// Map-style closure over (work id, state) that rebuilds a state with one flag cleared; the
    /// work id is ignored.
    /// </summary>
    [Serializable]
    internal sealed class ClearSuspendedFlag : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, WorkRuntimeState> {
        internal ClearSuspendedFlag() {
        }

        /// <summary>
        /// When prevPermitFlag is set, every field is copied into a new state except the argument
        /// after prevExecIdValue, which is passed as false.
        /// </summary>
        public override WorkRuntimeState Invoke(string wid, WorkRuntimeState wNext) {
            if (wNext.prevPermitFlag) {
                return new WorkRuntimeState(wNext.phaseValue, wNext.initialFinishedFlag, wNext.elapsedMsValue, wNext.execIdValue, wNext.prevExecIdValue, false,
                    wNext.tokenRootIdValue, wNext.tokenSpecIdValue, wNext.latchMemFlag, wNext.everDrivenFlag, wNext.prevLatchPermitFlag, wNext.latchResumeRequiredFlag,
                    wNext.blockGenValue, wNext.eligibleSinceScanValue, wNext.outputIntentFlag, wNext.qCommittedValue, wNext.senseFlagsValue, wNext.senseTonMsValue,
                    wNext.senseExecPrevValue, wNext.callPhasesValues, wNext.callTargetExecIdValues, wNext.callCommandExecIdValues, wNext.callSenseFlagValues,
                    wNext.callSenseTonMsValues, wNext.callSenseExecPrevValues, wNext.pulseEverOnFlag, wNext.pulseElapsedMsValue, wNext.pulseLockedOutFlag,
                    wNext.pulseExpiredFlag, wNext.normalEverDrivenFlag, wNext.tailActiveFlag, wNext.tailElapsedMsValue);
            }
            // When prevPermitFlag is already false the same instance is returned, so unchanged
            // works cost no allocation.
            return wNext;
        }

        internal static readonly ClearSuspendedFlag Instance = new ClearSuspendedFlag();
    }

    /// <summary>
    /// Projects an endpoint to the execIdValue of the work it refers to, looked up by s.Ref in a
    /// snapshot map taken at construction.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRunCountSelector : FSharpFunc<EndpointItem, int> {
        public FSharpMap<string, WorkRuntimeState> snap;

        internal EndpointRunCountSelector(FSharpMap<string, WorkRuntimeState> snap) {
            this.snap = snap;
        }

        /// <summary>
        /// Throws KeyNotFoundException if s.Ref names a work missing from the snapshot.
        /// </summary>
        public override int Invoke(EndpointItem s) {
            return snap[s.Ref].execIdValue;
        }
    }

    /// <summary>
    /// Stateless predicate on a root value; the test is strict, so 0 and negative values give
    /// false.
    /// </summary>
    [Serializable]
    internal sealed class PositiveRootTest : FSharpFunc<int, bool> {
        internal PositiveRootTest() {
        }

        public override bool Invoke(int root) {
            return root > 0;
        }

        internal static readonly PositiveRootTest Instance = new PositiveRootTest();
    }

    [Serializable]
    internal sealed partial class EndpointCountSelector : FSharpFunc<EndpointItem, int> {
        /// <summary>
        /// Snapshot of work states captured at construction; because F# maps are immutable, later
        /// changes to the engine's map are not reflected here.
        /// </summary>
        public FSharpMap<string, WorkRuntimeState> snap;

        internal EndpointCountSelector(FSharpMap<string, WorkRuntimeState> snap) {
            this.snap = snap;
        }
        /// <summary>
        /// Returns tokenRootIdValue of the referenced work, not a count; an unknown s.Ref throws
        /// KeyNotFoundException.
        /// </summary>
        public override int Invoke(global::Melronor.Core.EndpointItem s)
        {
            return snap[s.Ref].tokenRootIdValue;
        }
    }

    /// <summary>
    /// Projects the first component of an int pair, e.g. (4, 9) gives 4.
    /// </summary>
    [Serializable]
    internal sealed class FirstItemSelector5 : FSharpFunc<Tuple<int, int>, int> {
        internal FirstItemSelector5() {
        }

        public override int Invoke(Tuple<int, int> tupledArg) {
            return tupledArg.Item1;
        }

        internal static readonly FirstItemSelector5 Instance = new FirstItemSelector5();
    }

    /// <summary>
    /// Two-argument closure over (work id, flag) that names the work's current phase; the bool
    /// argument is ignored.
    /// </summary>
    [Serializable]
    internal sealed class WorkPhaseNameSelector : OptimizedClosures.FSharpFunc<string, bool, string> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal WorkPhaseNameSelector(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.nextWorks = nextWorks;
        }

        public override string Invoke(string wid, bool flag) {
            // Reads nextWorks.contents at call time. Tag 1 yields "Going" and tag 2 yields
            // "Finish"; every other tag, including 0, falls through to "Ready".
            switch (nextWorks.contents[wid].phaseValue.Tag) {
                case 1:
                    return "Going";
                case 2:
                    return "Finish";
                default:
                    return "Ready";
            }
        }
    }

    /// <summary>
    /// Returns outputIntentFlag of the work as it stands in the ref's current map; the bool
    /// argument is ignored.
    /// </summary>
    [Serializable]
    internal sealed class WorkOutputFlagSelector : OptimizedClosures.FSharpFunc<string, bool, bool> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal WorkOutputFlagSelector(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.nextWorks = nextWorks;
        }

        public override bool Invoke(string wid, bool flag) {
            return nextWorks.contents[wid].outputIntentFlag;
        }
    }

    /// <summary>
    /// Despite its name, returns the work's tokenRootIdValue from the ref's current map; the bool
    /// argument is ignored.
    /// </summary>
    [Serializable]
    internal sealed class WorkCountNSelector : OptimizedClosures.FSharpFunc<string, bool, int> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal WorkCountNSelector(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.nextWorks = nextWorks;
        }

        public override int Invoke(string wid, bool flag) {
            return nextWorks.contents[wid].tokenRootIdValue;
        }
    }

    /// <summary>
    /// Returns the work's elapsedMsValue from the ref's current map; the bool argument is ignored.
    /// </summary>
    [Serializable]
    internal sealed class WorkCountJSelector : OptimizedClosures.FSharpFunc<string, bool, int> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal WorkCountJSelector(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.nextWorks = nextWorks;
        }

        public override int Invoke(string wid, bool flag) {
            return nextWorks.contents[wid].elapsedMsValue;
        }
    }

    /// <summary>
    /// Returns the work's execIdValue from the ref's current map; the bool argument is ignored.
    /// </summary>
    [Serializable]
    internal sealed class WorkRunCountSelector : OptimizedClosures.FSharpFunc<string, bool, int> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal WorkRunCountSelector(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.nextWorks = nextWorks;
        }

        public override int Invoke(string wid, bool flag) {
            return nextWorks.contents[wid].execIdValue;
        }
    }

    /// <summary>
    /// Returns the work's pulseExpiredFlag from the ref's current map; the bool argument is
    /// ignored.
    /// </summary>
    [Serializable]
    internal sealed class WorkFlagJSelector : OptimizedClosures.FSharpFunc<string, bool, bool> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal WorkFlagJSelector(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.nextWorks = nextWorks;
        }

        public override bool Invoke(string wid, bool flag) {
            return nextWorks.contents[wid].pulseExpiredFlag;
        }
    }

    /// <summary>
    /// Returns the work's tailActiveFlag from the ref's current map; the bool argument is ignored.
    /// </summary>
    [Serializable]
    internal sealed class WorkFlagLSelector : OptimizedClosures.FSharpFunc<string, bool, bool> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal WorkFlagLSelector(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.nextWorks = nextWorks;
        }

        public override bool Invoke(string wid, bool flag) {
            return nextWorks.contents[wid].tailActiveFlag;
        }
    }

    /// <summary>
    /// Returns the work's qCommittedValue as a double from the ref's current map; the bool argument
    /// is ignored.
    /// </summary>
    [Serializable]
    internal sealed class WorkWeightSelector : OptimizedClosures.FSharpFunc<string, bool, double> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal WorkWeightSelector(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.nextWorks = nextWorks;
        }

        public override double Invoke(string wid, bool flag) {
            return nextWorks.contents[wid].qCommittedValue;
        }
    }

    /// <summary>
    /// Projects an edge group to its EdgeIndex, usable as a sort or grouping key.
    /// </summary>
    [Serializable]
    internal sealed class EdgeIndexSelector2 : FSharpFunc<IrEdgeGroup, int> {
        internal EdgeIndexSelector2() {
        }

        public override int Invoke(IrEdgeGroup ed) {
            return ed.EdgeIndex;
        }

        internal static readonly EdgeIndexSelector2 Instance = new EdgeIndexSelector2();
    }

    /// <summary>
    /// Takes the state directly, so no map lookup can fail; the work id is ignored and
    /// tokenRootIdValue is returned.
    /// </summary>
    [Serializable]
    internal sealed class WorkCountNStateSelector : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, int> {
        internal WorkCountNStateSelector() {
        }

        public override int Invoke(string wid, WorkRuntimeState w) {
            return w.tokenRootIdValue;
        }

        internal static readonly WorkCountNStateSelector Instance = new WorkCountNStateSelector();
    }

    /// <summary>
    /// Strictly positive test with the same rule as PositiveRootTest: 0 and negatives give false.
    /// </summary>
    [Serializable]
    internal sealed class PositiveTest : FSharpFunc<int, bool> {
        internal PositiveTest() {
        }

        public override bool Invoke(int r) {
            return r > 0;
        }

        internal static readonly PositiveTest Instance = new PositiveTest();
    }

    /// <summary>
    /// Reads tokenRootIdValue from the state half of a (work id, state) pair; the id is not used.
    /// </summary>
    [Serializable]
    internal sealed class TupleCountSelector : FSharpFunc<Tuple<string, WorkRuntimeState>, int> {
        internal TupleCountSelector() {
        }

        public override int Invoke(Tuple<string, WorkRuntimeState> tupledArg) {
            return tupledArg.Item2.tokenRootIdValue;
        }

        internal static readonly TupleCountSelector Instance = new TupleCountSelector();
    }

    /// <summary>
    /// Expands a root into a list of that root and its descendants under the sub-root map held in
    /// the ref, read at call time.
    /// </summary>
    [Serializable]
    internal sealed class DescendantRootsExpander : FSharpFunc<int, FSharpList<int>> {
        public FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots;

        internal DescendantRootsExpander(FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots) {
            this.mergedSubRoots = mergedSubRoots;
        }

        /// <summary>
        /// The root itself is placed at the head, so the result is never empty; e.g. if
        /// descendantRoots returns [5; 7] for root 3, the result is [3; 5; 7].
        /// </summary>
        public override FSharpList<int> Invoke(int r) {
            return FSharpList<int>.Cons(r, RuntimeEngine.descendantRoots(mergedSubRoots.contents, r));
        }
    }

    /// <summary>
    /// Two-argument filter over (root key, root list) that keeps an entry only when its key is in
    /// the reachable set captured at construction.
    /// </summary>
    [Serializable]
    internal sealed class ReachableContainsFilter : OptimizedClosures.FSharpFunc<int, FSharpList<int>, bool> {
        public FSharpSet<int> reachable;

        internal ReachableContainsFilter(FSharpSet<int> reachable) {
            this.reachable = reachable;
        }

        /// <summary>
        /// Only membership of k is tested; the roots list does not affect the outcome.
        /// </summary>
        public override bool Invoke(int k, FSharpList<int> roots) {
            return SetModule.Contains<int>(k, reachable);
        }
    }

    /// <summary>
    /// Another strictly positive test; 0 and negative values give false.
    /// </summary>
    [Serializable]
    internal sealed class PositiveValueTest : FSharpFunc<int, bool> {
        internal PositiveValueTest() {
        }

        public override bool Invoke(int r) {
            return r > 0;
        }

        internal static readonly PositiveValueTest Instance = new PositiveValueTest();
    }

    /// <summary>
    /// Reads tokenRootIdValue from the state of a (work id, state) pair, ignoring the id, exactly
    /// as TupleCountSelector does.
    /// </summary>
    [Serializable]
    internal sealed class TupleCountSelectorAlt : FSharpFunc<Tuple<string, WorkRuntimeState>, int> {
        internal TupleCountSelectorAlt() {
        }

        public override int Invoke(Tuple<string, WorkRuntimeState> tupledArg) {
            return tupledArg.Item2.tokenRootIdValue;
        }

        internal static readonly TupleCountSelectorAlt Instance = new TupleCountSelectorAlt();
    }

    /// <summary>
    /// Same expansion as DescendantRootsExpander but over the batch sub-root map held in its own
    /// ref.
    /// </summary>
    [Serializable]
    internal sealed class BatchDescendantRootsExpander : FSharpFunc<int, FSharpList<int>> {
        public FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots;

        internal BatchDescendantRootsExpander(FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots) {
            this.batchSubRoots = batchSubRoots;
        }

        /// <summary>
        /// Head is r itself followed by descendantRoots of r in the ref's current map.
        /// </summary>
        public override FSharpList<int> Invoke(int r) {
            return FSharpList<int>.Cons(r, RuntimeEngine.descendantRoots(batchSubRoots.contents, r));
        }
    }

    /// <summary>
    /// Keeps a (key, roots) entry only when the key is in the reachable set captured at
    /// construction; the roots list is ignored.
    /// </summary>
    [Serializable]
    internal sealed class BatchReachableFilter : OptimizedClosures.FSharpFunc<int, FSharpList<int>, bool> {
        public FSharpSet<int> reachable;

        internal BatchReachableFilter(FSharpSet<int> reachable) {
            this.reachable = reachable;
        }

        public override bool Invoke(int k, FSharpList<int> roots) {
            return SetModule.Contains<int>(k, reachable);
        }
    }

    /// <summary>
    /// Binary maximum suitable for a reduce or fold.
    /// </summary>
    [Serializable]
    internal sealed class MaxIntSelector : OptimizedClosures.FSharpFunc<int, int, int> {
        internal MaxIntSelector() {
        }

        public override int Invoke(int e1, int e2) {
            // e2 wins only when strictly greater, so ties return e1: (4, 9) gives 9 and (5, 5)
            // gives the first 5.
            if (e1 < e2) {
                return e2;
            }
            return e1;
        }

        internal static readonly MaxIntSelector Instance = new MaxIntSelector();
    }

    /// <summary>
    /// Projects the int half of a (string, int) pair, e.g. ("a", 3) gives 3.
    /// </summary>
    [Serializable]
    internal sealed class TupleSecondSelector2 : FSharpFunc<Tuple<string, int>, int> {
        internal TupleSecondSelector2() {
        }

        public override int Invoke(Tuple<string, int> tupledArg) {
            return tupledArg.Item2;
        }

        internal static readonly TupleSecondSelector2 Instance = new TupleSecondSelector2();
    }

    /// <summary>
    /// Indexes into an array of compiled thunks; an index outside the array throws
    /// IndexOutOfRangeException.
    /// </summary>
    [Serializable]
    internal sealed class ArrayElementAccessor : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, int>[], int, FSharpFunc<Unit, int>> {
        internal ArrayElementAccessor() {
        }

        public override FSharpFunc<Unit, int> Invoke(FSharpFunc<Unit, int>[] source, int index) {
            return source[index];
        }

        internal static readonly ArrayElementAccessor Instance = new ArrayElementAccessor();
    }

    /// <summary>
    /// Compiled OR node over an array of child thunks, yielding 1 when any child returns non-zero.
    /// </summary>
    [Serializable]
    internal sealed class AnyNonZeroChecker : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int>[] compiled;

        internal AnyNonZeroChecker(FSharpFunc<Unit, int>[] compiled) {
            this.compiled = compiled;
        }

        /// <summary>
        /// Unit is passed as null, the runtime form of F# unit. The loop stops at the first
        /// non-zero child, so later children are not evaluated: children returning 0, 2 and a third
        /// value make two calls and give 1. An empty array gives 0.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            bool found = false;
            int i = 0;
            while (i < compiled.Length && !found) {
                if (ArrayElementAccessor.Instance.Invoke(compiled, i).Invoke(null) != 0) {
                    found = true;
                }
                i = i + 1;
            }
            return found ? 1 : 0;
        }
    }

    /// <summary>
    /// Array indexer used by AllNonZeroChecker, with the same bounds behaviour as
    /// ArrayElementAccessor.
    /// </summary>
    [Serializable]
    internal sealed class ArrayElementAccessorAlt : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, int>[], int, FSharpFunc<Unit, int>> {
        internal ArrayElementAccessorAlt() {
        }

        public override FSharpFunc<Unit, int> Invoke(FSharpFunc<Unit, int>[] source, int index) {
            return source[index];
        }

        internal static readonly ArrayElementAccessorAlt Instance = new ArrayElementAccessorAlt();
    }

    /// <summary>
    /// Compiled AND node over an array of child thunks, yielding 1 only when every child returns
    /// non-zero.
    /// </summary>
    [Serializable]
    internal sealed class AllNonZeroChecker : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int>[] compiled;

        internal AllNonZeroChecker(FSharpFunc<Unit, int>[] compiled) {
            this.compiled = compiled;
        }

        /// <summary>
        /// The loop stops at the first child returning 0, so later children are not evaluated:
        /// children returning 3, 0 and a third value make two calls and give 0. An empty array
        /// gives 1.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            bool all = true;
            int i = 0;
            while (i < compiled.Length && all) {
                if (ArrayElementAccessorAlt.Instance.Invoke(compiled, i).Invoke(null) == 0) {
                    all = false;
                }
                i = i + 1;
            }
            return all ? 1 : 0;
        }
    }

    /// <summary>
    /// Compiled NOT node wrapping one child thunk.
    /// </summary>
    [Serializable]
    internal sealed class LogicalNotInvoker : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int> inner;

        internal LogicalNotInvoker(FSharpFunc<Unit, int> inner) {
            this.inner = inner;
        }

        /// <summary>
        /// Any non-zero result, negatives included, maps to 0 and only 0 maps to 1; e.g. -4 gives
        /// 0.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            if (inner.Invoke(null) == 0) {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Compiled inequality node. Both children are always evaluated, Left before Right, following
    /// C# left-to-right operand order.
    /// </summary>
    [Serializable]
    internal sealed class NotEqualComparer : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int> Left;
        public FSharpFunc<Unit, int> Right;

        internal NotEqualComparer(FSharpFunc<Unit, int> left, FSharpFunc<Unit, int> right) {
            this.Left = left;
            this.Right = right;
        }

        /// <summary>
        /// Produces 1 when the two results differ, e.g. 2 and 5 give 1 and 5 and 5 give 0.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            if (Left.Invoke(null) != Right.Invoke(null)) {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Compiled &gt;= node; Left is evaluated before Right and both always run.
    /// </summary>
    [Serializable]
    internal sealed class GreaterOrEqualComparer : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int> Left;
        public FSharpFunc<Unit, int> Right;

        internal GreaterOrEqualComparer(FSharpFunc<Unit, int> left, FSharpFunc<Unit, int> right) {
            this.Left = left;
            this.Right = right;
        }

        /// <summary>
        /// Produces 1 when Left is at least Right, e.g. 3 and 3 give 1 and 2 and 3 give 0.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            if (Left.Invoke(null) >= Right.Invoke(null)) {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Compiled &lt;= node; Left is evaluated before Right and both always run.
    /// </summary>
    [Serializable]
    internal sealed class LessOrEqualComparer : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int> Left;
        public FSharpFunc<Unit, int> Right;

        internal LessOrEqualComparer(FSharpFunc<Unit, int> left, FSharpFunc<Unit, int> right) {
            this.Left = left;
            this.Right = right;
        }

        /// <summary>
        /// Produces 1 when Left does not exceed Right, e.g. 3 and 3 give 1 and 4 and 3 give 0.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            if (Left.Invoke(null) <= Right.Invoke(null)) {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Compiled equality node over two integer thunks; Left is evaluated before Right.
    /// </summary>
    [Serializable]
    internal sealed class EqualComparer : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int> Left;
        public FSharpFunc<Unit, int> Right;

        internal EqualComparer(FSharpFunc<Unit, int> left, FSharpFunc<Unit, int> right) {
            this.Left = left;
            this.Right = right;
        }

        /// <summary>
        /// Produces 1 only on exact equality, e.g. 7 and 7 give 1 and 7 and 8 give 0.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            if (Left.Invoke(null) == Right.Invoke(null)) {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Compiled &gt; node; Left is evaluated before Right and both always run.
    /// </summary>
    [Serializable]
    internal sealed class GreaterThanComparer : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int> Left;
        public FSharpFunc<Unit, int> Right;

        internal GreaterThanComparer(FSharpFunc<Unit, int> left, FSharpFunc<Unit, int> right) {
            this.Left = left;
            this.Right = right;
        }

        /// <summary>
        /// Strict comparison: 3 and 3 give 0 and 4 and 3 give 1.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            if (Left.Invoke(null) > Right.Invoke(null)) {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Compiled &lt; node; Left is evaluated before Right and both always run.
    /// </summary>
    [Serializable]
    internal sealed class LessThanComparer : FSharpFunc<Unit, int> {
        public FSharpFunc<Unit, int> Left;
        public FSharpFunc<Unit, int> Right;

        internal LessThanComparer(FSharpFunc<Unit, int> left, FSharpFunc<Unit, int> right) {
            this.Left = left;
            this.Right = right;
        }

        /// <summary>
        /// Strict comparison: 3 and 3 give 0 and 2 and 3 give 1.
        /// </summary>
        public override int Invoke(Unit unitVar) {
            if (Left.Invoke(null) < Right.Invoke(null)) {
                return 1;
            }
            return 0;
        }
    }

    [Serializable]
    internal sealed partial class ArrayElementSelectorTemplate : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, int>[], int, FSharpFunc<Unit, int>> {
        /// <summary>
        /// Holds no state; its base type gives it the same signature as ArrayElementAccessor,
        /// taking an array of thunks and an index and returning one thunk.
        /// </summary>
        internal ArrayElementSelectorTemplate() {
        }
    }
}
}
