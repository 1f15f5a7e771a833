/*
 * Defines the small F# closures that the engine's scan and feed-round code passes to List, Map and
 * Set functions, each an FSharpFunc subclass holding its captured values in public fields. One
 * group decides whether a work may run, checking its running incoming call and that call's
 * interlock guards. Another group compares two scan states or ledgers key by key and picks out the
 * works, calls and edges that changed between scans. The rest match feed rounds, merge causal
 * round sets and stamp scan counts. Closures holding an FSharpRef read its contents on every call,
 * so they see the cell's latest value.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class MilsEngine
    {
        /// <summary>
        /// Holds the ref cell, not a snapshot, so each test reads the ledger as it stands at call
        /// time; the indexer throws KeyNotFoundException if a call's identifier is missing from the
        /// ledger.
        /// </summary>
        internal sealed class RunningCallFilter : FSharpFunc<MilsCall, bool>
        {
            public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

            internal RunningCallFilter(FSharpRef<FSharpMap<string, MilsCallState>> nextLedger)
            {
                this.nextLedger = nextLedger;
            }

            public override bool Invoke(MilsCall call)
            {
                // Only the exact phase name "Running" matches; the comparison is ordinal and
                // case-sensitive.
                return string.Equals(nextLedger.contents[call.identifier].phaseName, "Running");
            }
        }

        /// <summary>
        /// Wraps ListModule.TryFind as a function value: it returns the first call the predicate
        /// accepts, or None (null) for an empty list or when nothing matches.
        /// </summary>
        internal sealed class FirstMatchingCall : FSharpFunc<FSharpList<MilsCall>, FSharpOption<MilsCall>>
        {
            public FSharpFunc<MilsCall, bool> predicate;

            internal FirstMatchingCall(FSharpFunc<MilsCall, bool> predicate)
            {
                this.predicate = predicate;
            }

            public override FSharpOption<MilsCall> Invoke(FSharpList<MilsCall> list)
            {
                return ListModule.TryFind(predicate, list);
            }
        }

        /// <summary>
        /// Checks one interlock against its own owner work: the guard gets the owner, true and the
        /// interlock expression wrapped in Some.
        /// </summary>
        internal sealed class InterlockGuardCheck3 : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>
        {
            public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;

            internal InterlockGuardCheck3(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard)
            {
                this.guard = guard;
            }

            public override bool Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
            {
                IrWork owner = tupledArg.Item1;
                IrInterlockSpec spec = tupledArg.Item2;
                return FSharpFunc<IrWork, bool>.InvokeFast(guard, owner, true, FSharpOption<string>.Some(spec.Expr));
            }
        }

        /// <summary>
        /// Unlike InterlockGuardCheck3, every interlock is checked against the one parent captured
        /// at construction, not against an owner carried with the interlock.
        /// </summary>
        internal sealed class InterlockParentCheck : FSharpFunc<IrInterlockSpec, bool>
        {
            public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;
            public IrWork parent;

            internal InterlockParentCheck(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard, IrWork parent)
            {
                this.guard = guard;
                this.parent = parent;
            }

            public override bool Invoke(IrInterlockSpec ilk)
            {
                return FSharpFunc<IrWork, bool>.InvokeFast(guard, parent, true, FSharpOption<string>.Some(ilk.Expr));
            }
        }

        /// <summary>
        /// Maps a work to Some(its id) when it may run and to None when it must wait; presumably
        /// passed to a choose-style function to gather runnable ids.
        /// </summary>
        internal sealed class RunnableWorkFinder : FSharpFunc<IrWork, FSharpOption<string>>
        {
            public FSharpMap<string, IrWork> byId;
            public FSharpMap<string, FSharpList<MilsCall>> callsByTarget;
            public FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId;
            public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;
            public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

            internal RunnableWorkFinder(
                FSharpMap<string, IrWork> byId,
                FSharpMap<string, FSharpList<MilsCall>> callsByTarget,
                FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId,
                FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard,
                FSharpRef<FSharpMap<string, MilsCallState>> nextLedger)
            {
                this.byId = byId;
                this.callsByTarget = callsByTarget;
                this.effectiveInterlocksByWorkId = effectiveInterlocksByWorkId;
                this.guard = guard;
                this.nextLedger = nextLedger;
            }

            public override FSharpOption<string> Invoke(IrWork work)
            {
                // A work with no entry in callsByTarget has no incoming calls; it skips all checks
                // and is runnable.
                FSharpOption<FSharpList<MilsCall>> incoming = MapModule.TryFind(work.Id, callsByTarget);
                FSharpFunc<FSharpList<MilsCall>, FSharpOption<MilsCall>> findRunning = new FirstMatchingCall(new RunningCallFilter(nextLedger));
                // Only the first running incoming call is checked; any later running calls to the
                // same work are ignored.
                FSharpOption<MilsCall> preferred = incoming == null ? null : findRunning.Invoke(incoming.Value);
                if (preferred != null)
                {
                    MilsCall bodyCall = preferred.Value;
                    // The calling work is looked up by callerName; byId and
                    // effectiveInterlocksByWorkId must both contain it or the indexers throw
                    // KeyNotFoundException.
                    IrWork body = byId[bodyCall.callerName];
                    // Both ForAll results are computed before the && chain, so these guard calls
                    // always run even when an earlier condition is false; ForAll over an empty
                    // list gives true.
                    bool otherIncomingAllowed = ListModule.ForAll(new InterlockGuardCheck3(guard), effectiveInterlocksByWorkId[body.Id]);
                    bool bodyReady = ListModule.ForAll(new InterlockParentCheck(guard, body), bodyCall.interlockList);
                    // All four must pass: the body's own while expression, every effective
                    // interlock of the body against its owner, the call's while condition, then
                    // the call's interlocks against the body. Example: with Running call c from
                    // body B, if B's while expression holds but one of c's interlocks fails,
                    // bodyReady is false and the work gets None.
                    bool ready =
                        FSharpFunc<IrWork, bool>.InvokeFast(guard, body, true, body.WhileExpr)
                        && otherIncomingAllowed
                        && FSharpFunc<IrWork, bool>.InvokeFast(guard, body, true, bodyCall.whileCondition)
                        && bodyReady;
                    if (!ready)
                    {
                        return null;
                    }
                }
                return FSharpOption<string>.Some(work.Id);
            }
        }

        /// <summary>
        /// Compares one work id across two scan states; TryFind makes an id absent from both count
        /// as unchanged, while an id present in only one counts as changed.
        /// </summary>
        internal sealed class WorkStateUnchangedCheck : FSharpFunc<string, bool>
        {
            public ScanState FirstState;
            public ScanState SecondState;

            internal WorkStateUnchangedCheck(ScanState firstState, ScanState secondState)
            {
                this.FirstState = firstState;
                this.SecondState = secondState;
            }

            public override bool Invoke(string wid)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                    MapModule.TryFind(wid, FirstState.works),
                    MapModule.TryFind(wid, SecondState.works));
            }
        }

        internal sealed partial class ScanStateIntPredicate : FSharpFunc<int, bool>
        {
            public ScanState FirstState;
            public ScanState SecondState;

            internal ScanStateIntPredicate(ScanState firstState, ScanState secondState)
            {
                this.FirstState = firstState;
                this.SecondState = secondState;
            }

            /// <summary>True when a token root has the same consumed-edge record in both scans.</summary>
            public override bool Invoke(int root)
            {
                // TryFind lets a root with no record in either scan compare as equal, since both
                // sides are None.
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                    MapModule.TryFind(root, FirstState.edgeConsumed),
                    MapModule.TryFind(root, SecondState.edgeConsumed));
            }
        }

        internal sealed partial class LedgerPairCheck : FSharpFunc<string, bool>
        {
            public FSharpMap<string, MilsCallState> LeftLedger;
            public FSharpMap<string, MilsCallState> RightLedger;

            internal LedgerPairCheck(FSharpMap<string, MilsCallState> leftLedger, FSharpMap<string, MilsCallState> rightLedger)
            {
                this.LeftLedger = leftLedger;
                this.RightLedger = rightLedger;
            }

            /// <summary>True when a call id has the same ledger entry in both ledgers.</summary>
            public override bool Invoke(string callId)
            {
                // An id absent from both ledgers compares equal; absent from one only, it does
                // not.
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                    MapModule.TryFind(callId, LeftLedger),
                    MapModule.TryFind(callId, RightLedger));
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the id is not a work of curState; otherwise true only
        /// for phase Going.
        /// </summary>
        internal sealed class GoingPhaseCheck : FSharpFunc<string, bool>
        {
            public ScanState curState;

            internal GoingPhaseCheck(ScanState curState)
            {
                this.curState = curState;
            }

            public override bool Invoke(string wid)
            {
                return curState.works[wid].phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Selects the round record for this api's name and round number, and only when its origin
        /// is the literal "self".
        /// </summary>
        internal sealed class FeedRoundMatcher : FSharpFunc<MilsFeedRound, bool>
        {
            public MilsFeedApi api;
            public int RoundNumber;

            internal FeedRoundMatcher(MilsFeedApi api, int roundNumber)
            {
                this.api = api;
                this.RoundNumber = roundNumber;
            }

            /// <summary>
            /// Example: api name "A" and round 3 match a record ("A", 3, "self") but not ("A", 3,
            /// any other origin) or ("A", 4, "self").
            /// </summary>
            public override bool Invoke(MilsFeedRound rr)
            {
                return string.Equals(rr.ApiNameValue, api.apiName)
                    && rr.RoundNumber == RoundNumber
                    && string.Equals(rr.OriginValue, "self");
            }
        }

        /// <summary>
        /// Keys an attempt tuple by its api's commandWorkId; it holds no state, so the single
        /// static Instance is reused.
        /// </summary>
        internal sealed class AttemptKeyProjector : FSharpFunc<Tuple<MilsFeedApi, string, string>, string>
        {
            internal AttemptKeyProjector()
            {
            }

            public override string Invoke(Tuple<MilsFeedApi, string, string> tupledArg)
            {
                return tupledArg.Item1.commandWorkId;
            }

            internal static readonly AttemptKeyProjector Instance = new AttemptKeyProjector();
        }

        /// <summary>
        /// Keeps tuples whose api has the same apiName as the captured api, compared ordinally.
        /// </summary>
        internal sealed class FeedApiSameFeedFilter : FSharpFunc<Tuple<MilsFeedApi, string, string>, bool>
        {
            public MilsFeedApi api;

            internal FeedApiSameFeedFilter(MilsFeedApi api)
            {
                this.api = api;
            }

            public override bool Invoke(Tuple<MilsFeedApi, string, string> tupledArg)
            {
                return string.Equals(tupledArg.Item1.apiName, api.apiName);
            }
        }

        /// <summary>
        /// Tests the same condition as FeedApiSameFeedFilter: equal apiName between the tuple's api
        /// and the captured api.
        /// </summary>
        internal sealed class FeedApiSameFeedTester : FSharpFunc<Tuple<MilsFeedApi, string, string>, bool>
        {
            public MilsFeedApi api;

            internal FeedApiSameFeedTester(MilsFeedApi api)
            {
                this.api = api;
            }

            public override bool Invoke(Tuple<MilsFeedApi, string, string> tupledArg)
            {
                return string.Equals(tupledArg.Item1.apiName, api.apiName);
            }
        }

        /// <summary>
        /// Despite its name, it returns the api's commandWorkId, not its apiName.
        /// </summary>
        internal sealed class FeedApiNameExtractor : FSharpFunc<Tuple<MilsFeedApi, string, string>, string>
        {
            internal FeedApiNameExtractor()
            {
            }

            public override string Invoke(Tuple<MilsFeedApi, string, string> tupledArg)
            {
                return tupledArg.Item1.commandWorkId;
            }

            internal static readonly FeedApiNameExtractor Instance = new FeedApiNameExtractor();
        }

        /// <summary>
        /// Also returns commandWorkId, matching AttemptKeyProjector and FeedApiNameExtractor.
        /// </summary>
        internal sealed class FeedApiNameReader : FSharpFunc<Tuple<MilsFeedApi, string, string>, string>
        {
            internal FeedApiNameReader()
            {
            }

            public override string Invoke(Tuple<MilsFeedApi, string, string> tupledArg)
            {
                return tupledArg.Item1.commandWorkId;
            }

            internal static readonly FeedApiNameReader Instance = new FeedApiNameReader();
        }

        /// <summary>
        /// Forwards each call to the inner function unchanged.
        /// </summary>
        internal sealed class StringFunctionWrapper : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFunctionWrapper(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the curried two-string function to its first argument and wraps the resulting
        /// one-argument function; every call makes a new wrapper.
        /// </summary>
        internal sealed class StringFunctionFactory : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Partial;

            internal StringFunctionFactory(FSharpFunc<string, FSharpFunc<string, string>> partial)
            {
                this.Partial = partial;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new StringFunctionWrapper(Partial.Invoke(value));
            }
        }

        /// <summary>
        /// Fold step that unions into the accumulator the causal set recorded for each source's Ref
        /// in the previous map.
        /// </summary>
        internal sealed class CausalSetAccumulator : OptimizedClosures.FSharpFunc<FSharpSet<Tuple<string, int>>, EndpointItem, FSharpSet<Tuple<string, int>>>
        {
            public FSharpMap<string, FSharpSet<Tuple<string, int>>> prevCausal;

            internal CausalSetAccumulator(FSharpMap<string, FSharpSet<Tuple<string, int>>> prevCausal)
            {
                this.prevCausal = prevCausal;
            }

            public override FSharpSet<Tuple<string, int>> Invoke(FSharpSet<Tuple<string, int>> acc, EndpointItem src)
            {
                // Sources with no entry in prevCausal add nothing. Example: acc {("A",1)} and a
                // source whose Ref maps to {("B",2)} gives {("A",1),("B",2)}; FSharpSet's + is set
                // union, so a pair already in acc is not doubled.
                FSharpOption<FSharpSet<Tuple<string, int>>> causal = MapModule.TryFind(src.Ref, prevCausal);
                if (causal != null)
                {
                    return acc + causal.Value;
                }
                return acc;
            }
        }

        internal sealed class SetContainsCheck : FSharpFunc<FSharpSet<Tuple<string, int>>, bool>
        {
            public Tuple<string, int> element;

            internal SetContainsCheck(Tuple<string, int> element)
            {
                this.element = element;
            }

            public override bool Invoke(FSharpSet<Tuple<string, int>> set)
            {
                return SetModule.Contains(element, set);
            }
        }

        /// <summary>
        /// True when a work has finished in the next scan and its causal set in the feed records
        /// this api name and round.
        /// </summary>
        internal sealed class FinishedWorkCausalCheck : FSharpFunc<string, bool>
        {
            public FSharpRef<MilsFeedState> feed;
            public ScanState next;
            public string apiName;
            public int round;

            internal FinishedWorkCausalCheck(FSharpRef<MilsFeedState> feed, ScanState next, string apiName, int round)
            {
                this.feed = feed;
                this.next = next;
                this.apiName = apiName;
                this.round = round;
            }

            public override bool Invoke(string id)
            {
                // Works not in Finish in the next scan give false whatever their causal set holds;
                // the indexer throws if the id is not in next.works.
                if (next.works[id].phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
                {
                    FSharpOption<FSharpSet<Tuple<string, int>>> causal = MapModule.TryFind(id, feed.contents.CausalRoundMap);
                    FSharpFunc<FSharpSet<Tuple<string, int>>, bool> containsRound = new SetContainsCheck(new Tuple<string, int>(apiName, round));
                    // A finished work with no entry in CausalRoundMap gives false.
                    if (causal == null)
                    {
                        return false;
                    }
                    return containsRound.Invoke(causal.Value);
                }
                return false;
            }
        }

        /// <summary>
        /// True when a work counts as changed: it was not finished before, or it was finished and
        /// its exec id has changed.
        /// </summary>
        internal sealed class FinishedWorkChangeCheck : FSharpFunc<string, bool>
        {
            public FSharpRef<ScanState> state;
            public ScanState next;

            internal FinishedWorkChangeCheck(FSharpRef<ScanState> state, ScanState next)
            {
                this.state = state;
                this.next = next;
            }

            public override bool Invoke(string id)
            {
                // The before state comes from the ref cell's current contents, so it must be read
                // before the cell is replaced with next.
                WorkRuntimeState before = state.contents.works[id];
                WorkRuntimeState after = next.works[id];
                if (!before.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
                {
                    return true;
                }
                // Example: before Finish with exec id 3 and after with exec id 4 gives true; the
                // same exec id gives false. The after phase itself is not checked.
                return before.execIdValue != after.execIdValue;
            }
        }

        /// <summary>
        /// Returns a copy of the matching round with its last field set to the scan count read from
        /// the ref cell at call time; every other record is returned unchanged.
        /// </summary>
        internal sealed class FeedRoundScanRecorder : FSharpFunc<MilsFeedRound, MilsFeedRound>
        {
            public FSharpRef<int> scans;
            public string apiName;
            public int round;

            internal FeedRoundScanRecorder(FSharpRef<int> scans, string apiName, int round)
            {
                this.scans = scans;
                this.apiName = apiName;
                this.round = round;
            }

            public override MilsFeedRound Invoke(MilsFeedRound record)
            {
                // Matches on api name and round number only, so rounds of any origin are stamped.
                if (string.Equals(record.ApiNameValue, apiName) && record.RoundNumber == round)
                {
                    return new MilsFeedRound(record.ApiNameValue, record.RoundNumber, record.OriginValue, record.AcceptedScanCount, FSharpOption<int>.Some(scans.contents));
                }
                return record;
            }
        }

        /// <summary>
        /// Emits a work view when a work's phase or exec id changed since the previous scan, or
        /// when a periodic sample of a running work is due.
        /// </summary>
        internal sealed class WorkStateSampler : FSharpFunc<Tuple<string, WorkRuntimeState>, FSharpOption<MilsWorkState>>
        {
            public FSharpOption<int> sampleEveryScans;
            public FSharpRef<int> scans;
            public Dictionary<string, int> publishedElapsed;
            public ScanState previousState;

            internal WorkStateSampler(FSharpOption<int> sampleEveryScans, FSharpRef<int> scans, Dictionary<string, int> publishedElapsed, ScanState previousState)
            {
                this.sampleEveryScans = sampleEveryScans;
                this.scans = scans;
                this.publishedElapsed = publishedElapsed;
                this.previousState = previousState;
            }

            public override FSharpOption<MilsWorkState> Invoke(Tuple<string, WorkRuntimeState> tupledArg)
            {
                string id = tupledArg.Item1;
                WorkRuntimeState work = tupledArg.Item2;
                // Every id passed in must exist in previousState.works or the indexer throws
                // KeyNotFoundException.
                WorkRuntimeState previousWork = previousState.works[id];
                // Sampling needs a period, a scan count divisible by it, phase Going and an
                // elapsed time different from the last published one. Example: with a period of 5,
                // scan 10 can sample and scan 11 cannot. A period of 0 makes the modulo throw
                // DivideByZeroException. publishedElapsed is read only when the first three tests
                // pass, and must then hold the id.
                bool shouldSample =
                    sampleEveryScans != null
                    && scans.contents % sampleEveryScans.Value == 0
                    && work.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer)
                    && work.elapsedMsValue != publishedElapsed[id];
                if (!work.phaseValue.Equals(previousWork.phaseValue, LanguagePrimitives.GenericEqualityComparer)
                    || work.execIdValue != previousWork.execIdValue
                    || shouldSample)
                {
                    return FSharpOption<MilsWorkState>.Some(MilsEngine.ToWorkView(new Tuple<string, WorkRuntimeState>(id, work)));
                }
                return null;
            }
        }

        /// <summary>
        /// Passes on a call state only when it differs structurally from the previous ledger's
        /// entry; ids absent from previousLedger throw KeyNotFoundException.
        /// </summary>
        internal sealed class CallLedgerChangeSelector : FSharpFunc<Tuple<string, MilsCallState>, FSharpOption<MilsCallState>>
        {
            public FSharpMap<string, MilsCallState> previousLedger;

            internal CallLedgerChangeSelector(FSharpMap<string, MilsCallState> previousLedger)
            {
                this.previousLedger = previousLedger;
            }

            public override FSharpOption<MilsCallState> Invoke(Tuple<string, MilsCallState> tupledArg)
            {
                string id = tupledArg.Item1;
                MilsCallState callState = tupledArg.Item2;
                MilsCallState previousCall = previousLedger[id];
                if (!callState.Equals(previousCall, LanguagePrimitives.GenericEqualityComparer))
                {
                    return FSharpOption<MilsCallState>.Some(callState);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the index of an edge whose consumed list changed since the previous scan.
        /// </summary>
        internal sealed class ChangedStepFinder : FSharpFunc<Tuple<int, FSharpList<int>>, FSharpOption<int>>
        {
            public ScanState previousState;

            internal ChangedStepFinder(ScanState previousState)
            {
                this.previousState = previousState;
            }

            public override FSharpOption<int> Invoke(Tuple<int, FSharpList<int>> tupledArg)
            {
                int edgeIndex = tupledArg.Item1;
                FSharpList<int> consumed = tupledArg.Item2;
                FSharpOption<FSharpList<int>> previousConsumed = MapModule.TryFind(edgeIndex, previousState.edgeConsumed);
                // An edge with no previous record counts as changed. Example: edge 2 consumed [1]
                // before and [1; 3] now gives Some 2; the same list again gives None.
                if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(previousConsumed, FSharpOption<FSharpList<int>>.Some(consumed)))
                {
                    return FSharpOption<int>.Some(edgeIndex);
                }
                return null;
            }
        }

        /// <summary>
        /// Two-argument predicate over an id and its state; the id is ignored, and a work passes
        /// when it is Going or its tail-active flag is set.
        /// </summary>
        internal sealed class GoingOrUnlockedCheck : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            internal GoingOrUnlockedCheck()
            {
            }

            public override bool Invoke(string id, WorkRuntimeState work)
            {
                if (work.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer))
                {
                    return true;
                }
                return work.tailActiveFlag;
            }

            internal static readonly GoingOrUnlockedCheck Instance = new GoingOrUnlockedCheck();
        }

        /// <summary>
        /// Compares elapsed time with the previous scan; the id must exist in previousState.works
        /// or the indexer throws.
        /// </summary>
        internal sealed class ElapsedChangeCheck : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            public ScanState previousState;

            internal ElapsedChangeCheck(ScanState previousState)
            {
                this.previousState = previousState;
            }

            public override bool Invoke(string id, WorkRuntimeState work)
            {
                return work.elapsedMsValue != previousState.works[id].elapsedMsValue;
            }
        }

        internal sealed partial class SourceKnownPredicate : FSharpFunc<EndpointItem, bool>
        {
            public FSharpRef<ScanState> state;

            internal SourceKnownPredicate(FSharpRef<ScanState> state)
            {
                this.state = state;
            }

            /// <summary>True when the source endpoint names a work of the current state.</summary>
            public override bool Invoke(EndpointItem source)
            {
                // Reads the ref cell on each call, so the check follows whatever state is stored
                // in it at that moment.
                return state.contents.works.ContainsKey(source.Ref);
            }
        }
    }
}
