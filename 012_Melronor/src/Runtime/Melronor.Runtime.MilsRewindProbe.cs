/*
 * Decides whether a feed API can be rewound by simulating scans ahead of the live state.
 * CanRewindApi filters on feed flags and cycle-work phases, then StartRewindProbe picks the API's
 * rewind cone and a scan budget and hands off to ProbeForwardScans. That method repeatedly
 * advances the call ledger with AdvanceCallStates and runs one scan with RunScanStep. It stops
 * when the command work's exec id changes, progress stalls, the budget runs out or an exception is
 * raised. Every probe scan works on a copy of the eligibility dictionary, so the caller's
 * eligibleSince is left untouched.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class MilsEngine
    {
        /// <summary>
        /// Packs the scan inputs into a ScanContext, which is returned as the curried
        /// guard-evaluation function over a work, a flag and an optional string. The observed
        /// scalar map is built lazily, so the ObserveMapFactory work runs only if an evaluation
        /// asks for scalars, and at most once per context.
        /// </summary>
        internal static FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> BuildRunContext(
            FSharpMap<string, string> observeTargets,
            ControlProjectIr ir,
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings,
            MilsTokenContext tokCtx,
            Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled,
            FSharpOption<IrWork> fallbackTokenWorkOpt,
            ScanState snapshot)
        {
            Lazy<FSharpMap<string, ScalarValue>> getScalars =
                LazyExtensions.Create<FSharpMap<string, ScalarValue>>(new ObserveMapFactory(observeTargets, ir, snapshot));
            return new ScanContext(ir, bindings, tokCtx, compiled, fallbackTokenWorkOpt, snapshot, getScalars);
        }

        /// <summary>
        /// Rewrites the call ledger for one scan boundary by walking every call. Entries are
        /// replaced with Add, which overwrites the existing key, so the ledger keeps one state per
        /// call identifier. Each call must already have a ledger entry, since the FSharpMap indexer
        /// throws on a missing key. The elig dictionary is mutated in place.
        /// </summary>
        internal static FSharpMap<string, MilsCallState> AdvanceCallStates(
            FSharpList<MilsCall> calls,
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, string> observeByCallId,
            ScanState curState,
            FSharpMap<string, MilsCallState> curLedger,
            Dictionary<string, int> elig)
        {
            FSharpMap<string, MilsCallState> ledger = curLedger;
            foreach (MilsCall c in calls)
            {
                WorkRuntimeState callerState = curState.works[c.callerName];
                MilsCallState st = ledger[c.identifier];
                // A caller exec id that differs from the recorded one while the caller is Going
                // means the caller began a new execution, so the recorded call belongs to the old
                // one.
                if (callerState.execIdValue != st.callerExec && callerState.phaseValue.Equals(Phase.Going))
                {
                    WorkRuntimeState targetState = curState.works[c.targetName];
                    // Resetting is refused when three things hold: the target is still on the exec
                    // recorded for this call, it holds an output intent or latch, and the call was
                    // Running or Succeeded. ProbeForwardScans catches this exception and answers
                    // false.
                    if (targetState.execIdValue == st.targetExec
                        && (targetState.outputIntentFlag || targetState.latchMemFlag)
                        && (string.Equals(st.phaseName, "Running") || string.Equals(st.phaseName, "Succeeded")))
                    {
                        throw new HeldCallOwnerChanged("CALL_OWNER_EPOCH_CHANGED_WITH_HELD_OUTPUT:" + c.identifier);
                    }
                    // Reset the entry to Unissued with the caller's new exec id and a zeroed
                    // target exec, and drop its eligibility entry. Example: with callerExec 3 in
                    // the ledger and the caller now Going on exec 4, the entry becomes Unissued
                    // with callerExec 4 and targetExec 0.
                    ledger = ledger.Add(c.identifier, new MilsCallState(st.callKey, st.callerWork, st.targetWork, "Unissued", callerState.execIdValue, 0));
                    elig.Remove(c.identifier);
                    continue;
                }
                if (string.Equals(st.phaseName, "Running"))
                {
                    // A Running call completes only when its observe work has reached Finish on
                    // the very exec recorded as targetExec; a Finish on any other exec does not
                    // count.
                    WorkRuntimeState observeState = curState.works[ObserveWorkIdOf(byId, observeByCallId, c)];
                    if (observeState.execIdValue == st.targetExec && observeState.phaseValue.Equals(Phase.Finish))
                    {
                        // Succeeded keeps both exec ids, so a later caller restart can still trip
                        // the held-output check above.
                        ledger = ledger.Add(c.identifier, new MilsCallState(st.callKey, st.callerWork, st.targetWork, "Succeeded", st.callerExec, st.targetExec));
                    }
                }
            }
            return ledger;
        }

        /// <summary>
        /// Advances the simulation by one scan and returns the new state, the scan snapshot and the
        /// updated ledger. Dispatch depends only on whether a fractal topology is supplied; an F#
        /// None option is null in C#, which is what the null test checks.
        /// </summary>
        internal static Tuple<ScanState, ScanSnapshot, FSharpMap<string, MilsCallState>> RunScanStep(
            FSharpMap<string, int> ownDurations,
            FSharpList<MilsCall> calls,
            FSharpMap<string, string> observeTargets,
            ControlProjectIr ir,
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings,
            MilsTokenContext tokCtx,
            Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled,
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, string> observeByCallId,
            FSharpFunc<MilsCall, string> observeOf,
            FSharpOption<MilsFractalTopology> fractalTopoOpt,
            FSharpMap<string, FSharpList<MilsCall>> callGroups,
            FSharpMap<string, FSharpList<MilsCall>> callsByTarget,
            FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId,
            FSharpMap<string, string> passiveResourceByWorkId,
            FSharpMap<string, string[]> mutexPeersByWorkId,
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            Dictionary<string, int> elig,
            int curScan,
            ScanState curState,
            FSharpMap<string, MilsCallState> curLedger,
            FSharpSet<string> initialStarts)
        {
            if (fractalTopoOpt != null)
            {
                MilsFractalTopology fractalTopo = fractalTopoOpt.Value;
                var post = stepMilsV2Fractal(
                    ir, byId, ownDurations, calls, callGroups, observeOf,
                    effectiveInterlocksByWorkId, passiveResourceByWorkId, mutexPeersByWorkId,
                    fractalTopo, true, elig, curScan,
                    curState, curLedger, MapModule.Empty<string, int>(), initialStarts, SetModule.Empty<string>(), SetModule.Empty<string>(), true, null,
                    guardAt,
                    new IrGuardFactory(ir));
                // The fractal stepper returns the snapshot as an option, and it is unwrapped with
                // Value here.
                return Tuple.Create(post.Item1, post.Item2.Value, post.Item3);
            }
            // Sequential path: observeTargets, bindings, token context, compiled expressions and
            // callsByTarget are consumed only here, not on the fractal path.
            return RunSequentialScanStep(ownDurations, calls, observeTargets, ir, bindings, tokCtx, compiled, byId, observeByCallId, callGroups, callsByTarget, effectiveInterlocksByWorkId, passiveResourceByWorkId, mutexPeersByWorkId, elig, curScan, curState, curLedger, initialStarts, null);
        }

        /// <summary>
        /// Recursive probe that runs one scan per call. step counts the probe scans already taken,
        /// and the scan number passed down is curScan + step. Returns true as soon as a scan
        /// changes the exec id of api.commandWorkId. Returns false on budget exhaustion, a stall or
        /// any exception, so recursion depth is bounded by maxProbeScans.
        /// </summary>
        internal static bool ProbeForwardScans(
            FSharpMap<string, int> ownDurations,
            FSharpList<MilsCall> calls,
            FSharpMap<string, string> observeTargets,
            ControlProjectIr ir,
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings,
            MilsTokenContext tokCtx,
            Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled,
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, string> observeByCallId,
            FSharpFunc<MilsCall, string> observeOf,
            FSharpOption<MilsFractalTopology> fractalTopoOpt,
            FSharpMap<string, FSharpList<MilsCall>> callGroups,
            FSharpMap<string, FSharpList<MilsCall>> callsByTarget,
            FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId,
            FSharpMap<string, string> passiveResourceByWorkId,
            FSharpMap<string, string[]> mutexPeersByWorkId,
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            int curScan,
            MilsFeedApi api,
            FSharpSet<string> startsWithoutCmd,
            FSharpList<int> coneEdgeIds,
            FSharpList<string> coneCallIds,
            FSharpSet<string> coneWorksWithCmd,
            int maxProbeScans,
            Dictionary<string, int> probeEligible,
            int step,
            ScanState probeState,
            FSharpMap<string, MilsCallState> probeLedger)
        {
            // Budget check comes first: with maxProbeScans 16, steps 0 to 15 run a scan and step
            // 16 answers false.
            if (step >= maxProbeScans)
            {
                return false;
            }
            try
            {
                // Step 0 uses the incoming ledger unchanged. Each later step first advances the
                // ledger against the state the previous probe scan produced, and that advance may
                // throw and end the probe.
                FSharpMap<string, MilsCallState> ledger = step == 0
                    ? probeLedger
                    : AdvanceCallStates(calls, byId, observeByCallId, probeState, probeLedger, probeEligible);
                // Starts without a command are fed only into the first probe scan; later scans get
                // an empty start set.
                FSharpSet<string> probeStarts = step == 0 ? startsWithoutCmd : SetModule.Empty<string>();
                var next = RunScanStep(ownDurations, calls, observeTargets, ir, bindings, tokCtx, compiled, byId, observeByCallId, observeOf, fractalTopoOpt, callGroups, callsByTarget, effectiveInterlocksByWorkId, passiveResourceByWorkId, mutexPeersByWorkId, guardAt, probeEligible, curScan + step, probeState, ledger, probeStarts);
                FSharpMap<string, MilsCallState> nextLedger = next.Item3;
                ScanState nextState = next.Item1;
                // A changed exec id on the command work means it started a new execution within
                // the probe, which is the outcome this probe looks for.
                if (nextState.works[api.commandWorkId].execIdValue != probeState.works[api.commandWorkId].execIdValue)
                {
                    return true;
                }
                // Stall is judged over the cone's edges, calls and works, given the before and
                // after states and ledgers, so a probe stuck in place ends before its budget is
                // spent.
                if (IsProbeStalled(coneEdgeIds, coneCallIds, coneWorksWithCmd, probeState, ledger, nextState, nextLedger))
                {
                    return false;
                }
                return ProbeForwardScans(ownDurations, calls, observeTargets, ir, bindings, tokCtx, compiled, byId, observeByCallId, observeOf, fractalTopoOpt, callGroups, callsByTarget, effectiveInterlocksByWorkId, passiveResourceByWorkId, mutexPeersByWorkId, guardAt, curScan, api, startsWithoutCmd, coneEdgeIds, coneCallIds, coneWorksWithCmd, maxProbeScans, probeEligible, step + 1, nextState, nextLedger);
            }
            catch (Exception)
            {
                // Any failure during the probe, including HeldCallOwnerChanged from
                // AdvanceCallStates, is answered as false rather than propagated.
                return false;
            }
        }

        /// <summary>
        /// Sets up a probe for one API from its rewind cone, a scan budget derived from the cone
        /// length, and a private copy of eligibleSince.
        /// </summary>
        internal static bool StartRewindProbe(
            FSharpMap<string, int> ownDurations,
            FSharpList<MilsCall> calls,
            FSharpMap<string, string> observeTargets,
            ControlProjectIr ir,
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings,
            MilsTokenContext tokCtx,
            Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled,
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, string> observeByCallId,
            FSharpFunc<MilsCall, string> observeOf,
            FSharpOption<MilsFractalTopology> fractalTopoOpt,
            FSharpMap<string, FSharpList<MilsCall>> callGroups,
            FSharpMap<string, FSharpList<MilsCall>> callsByTarget,
            FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId,
            FSharpMap<string, string> passiveResourceByWorkId,
            FSharpMap<string, string[]> mutexPeersByWorkId,
            Dictionary<string, int> eligibleSince,
            FSharpMap<string, Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>> rewindConeByApi,
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            ScanState curState,
            FSharpMap<string, MilsCallState> curLedger,
            int curScan,
            MilsFeedApi api,
            FSharpSet<string> startsWithoutCmd)
        {
            // An API with no cone entry gets an empty cone of length 0, so the probe still runs,
            // with only the command work in the cone.
            var found = MapModule.TryFind(api.apiName, rewindConeByApi);
            var emptyCone = Tuple.Create(SetModule.Empty<string>(), FSharpList<int>.Empty, FSharpList<string>.Empty, 0);
            var cone = found != null ? found.Value : emptyCone;
            FSharpSet<string> coneWorksSet = cone.Item1;
            FSharpList<int> coneEdges = cone.Item2;
            FSharpList<string> coneCallIds = cone.Item3;
            int coneMaxLen = cone.Item4;
            // The command work is added to the cone's works because its exec id is what the probe
            // watches.
            FSharpSet<string> coneWorks = coneWorksSet.Add(api.commandWorkId);
            // The budget is coneMaxLen + 4, clamped to the range 16 to 1024. Length 5 gives 9,
            // which is raised to 16; length 100 gives 104; length 2000 is capped at 1024.
            int deadlineSpan = Math.Max(Math.Min(1024, coneMaxLen + 4), 16);
            // Probe scans mutate the eligibility dictionary (AdvanceCallStates removes entries),
            // and this copy keeps the caller's eligibleSince untouched.
            var probeEligible = new Dictionary<string, int>(eligibleSince);
            return ProbeForwardScans(ownDurations, calls, observeTargets, ir, bindings, tokCtx, compiled, byId, observeByCallId, observeOf, fractalTopoOpt, callGroups, callsByTarget, effectiveInterlocksByWorkId, passiveResourceByWorkId, mutexPeersByWorkId, guardAt, curScan, api, startsWithoutCmd, coneEdges, coneCallIds, coneWorks, deadlineSpan, probeEligible, 0, curState, curLedger);
        }

        /// <summary>
        /// Answers whether the API can rewind now. Only APIs in the feed's completed self-loop set
        /// with a true potential-rewind flag qualify, and a missing flag counts as false.
        /// </summary>
        internal static bool CanRewindApi(
            FSharpMap<string, int> ownDurations,
            FSharpList<MilsCall> calls,
            FSharpMap<string, string> observeTargets,
            ControlProjectIr ir,
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings,
            MilsTokenContext tokCtx,
            Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled,
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, string> observeByCallId,
            FSharpFunc<MilsCall, string> observeOf,
            FSharpOption<MilsFractalTopology> fractalTopoOpt,
            FSharpMap<string, FSharpList<MilsCall>> callGroups,
            FSharpMap<string, FSharpList<MilsCall>> callsByTarget,
            FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId,
            FSharpMap<string, string> passiveResourceByWorkId,
            FSharpMap<string, string[]> mutexPeersByWorkId,
            Dictionary<string, int> eligibleSince,
            FSharpMap<string, bool> potentialRewindByApi,
            FSharpMap<string, FSharpSet<string>> rewindCycleWorksByApi,
            FSharpMap<string, Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>> rewindConeByApi,
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            FSharpRef<MilsFeedState> feed,
            ScanState curState,
            FSharpMap<string, MilsCallState> curLedger,
            int curScan,
            MilsFeedApi api,
            FSharpSet<string> startsWithoutCmd)
        {
            if (feed.contents.CompletedSelfLoopSet.Contains(api.apiName))
            {
                FSharpOption<bool> potential = MapModule.TryFind(api.apiName, potentialRewindByApi);
                bool hasPotential = potential != null && potential.Value;
                if (hasPotential)
                {
                    FSharpOption<FSharpSet<string>> cycleWorksOpt = MapModule.TryFind(api.apiName, rewindCycleWorksByApi);
                    FSharpSet<string> cycleWorks = cycleWorksOpt != null ? cycleWorksOpt.Value : SetModule.Empty<string>();
                    // Returns true without probing if the GoingPhaseCheck built from curState
                    // holds for any work in the API's rewind cycle. An API with no cycle entry
                    // gets an empty set, so it always falls through to the probe.
                    if (SetModule.Exists<string>(new GoingPhaseCheck(curState), cycleWorks))
                    {
                        return true;
                    }
                    return StartRewindProbe(ownDurations, calls, observeTargets, ir, bindings, tokCtx, compiled, byId, observeByCallId, observeOf, fractalTopoOpt, callGroups, callsByTarget, effectiveInterlocksByWorkId, passiveResourceByWorkId, mutexPeersByWorkId, eligibleSince, rewindConeByApi, guardAt, curState, curLedger, curScan, api, startsWithoutCmd);
                }
            }
            return false;
        }

        /// <summary>
        /// A gap is pending when one is already active, the API loops on itself, or a self-restart
        /// was seen. Otherwise only an in-flight entry can make it pending, by matching some feed
        /// round through FeedRoundMatcher with the in-flight value.
        /// </summary>
        internal static bool IsGapPending(FSharpRef<MilsFeedState> feed, MilsFeedApi api, bool activeGap)
        {
            if (activeGap || api.selfLooping || feed.contents.SeenSelfRestartSet.Contains(api.apiName))
            {
                return true;
            }
            FSharpOption<int> inFlight = feed.contents.InFlightMap.TryFind(api.apiName);
            if (inFlight != null)
            {
                return ListModule.Exists<MilsFeedRound>(new FeedRoundMatcher(api, inFlight.Value), feed.contents.RoundList);
            }
            return false;
        }

        /// <summary>
        /// Projects each attempt to its key through AttemptKeyProjector. Building an F# set
        /// collapses duplicate keys, and an empty list yields an empty set.
        /// </summary>
        internal static FSharpSet<string> CollectAttemptKeys(List<Tuple<MilsFeedApi, string, string>> attempts, Unit unit)
        {
            return new FSharpSet<string>(SeqModule.Map<Tuple<MilsFeedApi, string, string>, string>(AttemptKeyProjector.Instance, attempts));
        }
    }
}
