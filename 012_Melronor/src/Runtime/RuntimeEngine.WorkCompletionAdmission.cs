/*
 * Decides, for each scan, whether works may be admitted or may complete at once, and whether join
 * edges may merge, be blocked or start. Scan state is shared through FSharpRef cells whose
 * contents are swapped for new immutable maps and sets, so a change made by one helper is seen by
 * the later helpers in the same scan. TryCompleteWork records whether a work's calls are done and,
 * for an accepted, untimed Going work, moves it straight to Finish and runs sink processing.
 * CanAdmitWork chains the when guard, the while guard, the interlocks and the execution-permitted
 * set. Guard outcomes are reported through EmitControlDecision, which numbers each decision with a
 * shared ordinal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Walks the list head to tail and stops at the first match, so an empty list gives false;
        /// the type parameter and its argument are not read.
        /// </summary>
        internal static bool ListContainsWork<T>(string targetWid, T unused, FSharpList<string> xs1)
        {
            var rest = xs1;
            while (!rest.IsEmpty)
            {
                // string.Equals(string, string) compares ordinally and case-sensitively, so "W1"
                // does not match "w1".
                if (string.Equals(targetWid, rest.Head))
                    return true;
                rest = rest.Tail;
            }
            return false;
        }

        /// <summary>
        /// Runs for one work per call. It refreshes that work's all-calls-done flag and, when the
        /// work has an accepted start, may complete it within the same scan instead of waiting for
        /// elapsed time.
        /// </summary>
        internal static void TryCompleteWork(
            ControlProjectIr ir,
            ScanState state,
            FSharpMap<string, WorkRuntimeState> snap,
            WorkIndex index,
            GuardEnvironment guardEnv,
            FSharpFunc<string, bool> finishOf,
            FSharpSet<string> productSinkWorks,
            FSharpSet<string> productScrapWorks,
            FSharpMap<string, FSharpList<string>> forkPeersBySink,
            List<Tuple<IrWork, int, FSharpList<Tuple<string, ScalarValue>>>> recordedWrites,
            FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork,
            List<PartTraceEvent> traceEvents,
            FSharpList<string> workOrder,
            FSharpMap<string, IrWork> worksById,
            FSharpRef<FSharpMap<string, ScalarValue>> lastTokenFields,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
            FSharpRef<FSharpMap<string, FSharpSet<string>>> workOwn,
            FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm,
            FSharpRef<FSharpMap<string, int>> tokenNext,
            FSharpRef<FSharpMap<string, int>> tokenSpecNext,
            FSharpRef<int> exitCount,
            FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots,
            FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots,
            FSharpRef<FSharpSet<int>> traceExitedRoots,
            FSharpRef<FSharpSet<int>> traceScrappedRoots,
            FSharpRef<FSharpMap<string, int[]>> nextCallPhases,
            FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec,
            FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec,
            FSharpRef<FSharpMap<string, bool>> callsDone,
            FSharpRef<FSharpMap<string, Phase>> midPhase,
            FSharpRef<FSharpMap<string, int>> midElapsed,
            FSharpRef<FSharpMap<string, int>> midExec,
            FSharpRef<FSharpMap<string, int>> midTokenRoot,
            FSharpRef<FSharpMap<string, int>> midTokenSpec,
            FSharpRef<FSharpMap<string, bool>> midTailActive,
            FSharpRef<FSharpSet<string>> acceptedStarts,
            FSharpRef<FSharpSet<string>> completedThisScan,
            IrWork cwIr)
        {
            string workId = cwIr.Id;
            // The map indexer throws KeyNotFoundException when the work has no entry, so
            // nextCallPhases must already hold an array for every work passed here.
            int[] callPhases = nextCallPhases.contents[workId];
            // ForAll over an empty array is true, so a work with no calls counts as having all
            // calls done.
            bool allCallsDone = ArrayModule.ForAll<int>(PhaseCompletionCheck.SharedInstance, callPhases);
            // The flag is stored before the acceptedStarts check below, so works without an
            // accepted start still get their callsDone entry updated.
            callsDone.contents = callsDone.contents.Add(workId, allCallsDone);
            if (!acceptedStarts.contents.Contains(workId))
                return;

            // Like the call-phase lookup, this indexer throws if midPhase has no entry for the
            // work.
            Phase phase = midPhase.contents[workId];
            // Instant completion needs all five conditions: the work is Going, its effective
            // closed duration is zero or less, the index does not forbid instant completion, it
            // has no own sensor input and every call is done. Any one failing leaves the work in
            // Going for timed handling.
            if (phase.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer)
                && ClosedInitialGuard.effectiveClosedDurationMs(cwIr) <= 0
                && !index.ForbidsInstantMap[workId]
                && !ClosedInitialGuard.workHasOwnSensorInput(cwIr)
                && allCallsDone)
            {
                // The phase is set to Finish with elapsed reset to 0, and the id is added to
                // completedThisScan, before sink processing runs.
                midPhase.contents = midPhase.contents.Add(workId, Phase.Finish);
                midElapsed.contents = midElapsed.contents.Add(workId, 0);
                completedThisScan.contents = completedThisScan.contents.Add(workId);
                // Sink processing gets the same shared token, trace and exit cells, so the token
                // and trace updates it makes happen within this scan.
                ProcessSinkWork(state, guardEnv, finishOf, productSinkWorks, productScrapWorks, forkPeersBySink, recordedWrites, traceEvents, lastTokenFields, workTf, workOwn, workWm, tokenNext, tokenSpecNext, exitCount, mergedSubRoots, batchSubRoots, traceExitedRoots, traceScrappedRoots, midExec, midTokenRoot, midTokenSpec, cwIr);
                // An F# None option is null on the C# side, which is why the results of TryFind
                // are tested against null below.
                FSharpOption<Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>> incomingV2 = MapModule.TryFind(workId, index.IncomingV2CallMap);
                FSharpOption<ActionPolicy> basePolicy = MapModule.TryFind(workId, index.PolicyMap);
                // When the index holds no policy for the work, the effective policy computed from
                // the project IR is used; with no incoming call entry, an empty call list and
                // false are passed instead.
                ActionPolicy decOneShot = ResolveActionPolicy(cwIr, incomingV2 != null ? incomingV2.Value.Item1 : FSharpList<Tuple<string, int, IrCallSpec>>.Empty, incomingV2 != null && incomingV2.Value.Item2, basePolicy != null ? basePolicy.Value : CodegenEngine.effectiveWorkActionPolicy(ir, cwIr), nextCallPhases, nextCallTgtExec, midExec.contents[workId]);
                // A tail phase is only flagged for an ActionNormal policy with a duration greater
                // than 0; a missing duration, a duration of 0 or any other policy kind leaves
                // midTailActive unchanged.
                if (decOneShot is ActionPolicy.ActionNormal normal
                    && normal.durationMsOpt != null
                    && normal.durationMsOpt.Value > 0)
                {
                    midTailActive.contents = midTailActive.contents.Add(workId, true);
                }
            }
        }

        /// <summary>
        /// Checks every incoming call site of the target with CallSiteReadinessCheck, which
        /// receives the current depth along with the rest of the state.
        /// </summary>
        internal static bool AllIncomingCallSitesSatisfied(
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
            ControlProjectIr ir,
            ScanState state,
            FSharpMap<string, WorkRuntimeState> snap,
            WorkIndex index,
            GuardEnvironment guardEnv,
            FSharpFunc<string, bool> finishOf,
            FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork,
            FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget,
            FSharpMap<string, IrWork> worksById,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf,
            FSharpRef<int> observationOrdinal,
            FSharpRef<FSharpMap<string, int[]>> nextCallPhases,
            FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec,
            FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec,
            FSharpRef<FSharpMap<string, Phase>> midPhase,
            FSharpRef<FSharpMap<string, int>> midExec,
            FSharpRef<FSharpSet<string>> acceptedStarts,
            int depth,
            string targetId,
            int targetExec,
            WorkRuntimeState targetCur,
            Phase targetNextPhase,
            IrWork targetIr)
        {
            // Past depth 8 the result is true, so a nesting deeper than 8 counts as satisfied
            // rather than recursing further.
            if (depth > 8)
                return true;

            FSharpOption<FSharpList<Tuple<string, int>>> incoming = MapModule.TryFind(targetId, incomingCallSitesByTarget);
            // A target that has no entry in incomingCallSitesByTarget has nothing to wait for and
            // is treated as satisfied.
            if (incoming == null)
                return true;

            FSharpList<Tuple<string, int>> callSites = incoming.Value;
            return ListModule.ForAll<Tuple<string, int>>(
                new CallSiteReadinessCheck(observer, ir, state, snap, index, guardEnv, finishOf, resolvedCallsByWork, incomingCallSitesByTarget, worksById, workTf, pendingEdgeTf, observationOrdinal, nextCallPhases, nextCallTgtExec, nextCallCmdExec, midPhase, midExec, acceptedStarts, depth, targetId, targetExec, targetCur, targetNextPhase, targetIr, callSites),
                callSites);
        }

        // Text for one scalar field value: reals use round-trip "R" formatting,
        // booleans yield lower-case true/false.
        internal static string ScalarValueToText(ScalarValue value)
        {
            switch (value)
            {
                case ScalarValue.IntegerValue integer:
                    return integer.Item.ToString(CultureInfo.InvariantCulture);
                case ScalarValue.RealValue real:
                    // Invariant culture keeps "." as the decimal separator, so 1.5 always prints
                    // as "1.5" and not "1,5".
                    return real.Item.ToString("R", CultureInfo.InvariantCulture);
                case ScalarValue.LRealValue lreal:
                    return lreal.Item.ToString("R", CultureInfo.InvariantCulture);
                case ScalarValue.StringValue text:
                    return text.Item;
                case ScalarValue.BooleanValue flag:
                    return flag.Item ? "true" : "false";
            }
            // Every case not matched above falls through to these two markers: the unmeasured case
            // yields "UNMEASURED" and anything else yields "NOT_APPLICABLE".
            if (value.IsUnmeasuredValue)
                return "UNMEASURED";
            return "NOT_APPLICABLE";
        }

        /// <summary>
        /// Integer counterpart of ListContainsWork: a linear scan that ignores its type parameter
        /// and second argument and returns false for an empty list.
        /// </summary>
        internal static bool ListContainsInt<T>(int value, T unused, FSharpList<int> xs1)
        {
            var rest = xs1;
            while (!rest.IsEmpty)
            {
                if (value == rest.Head)
                    return true;
                rest = rest.Tail;
            }
            return false;
        }

        /// <summary>
        /// Merges the source token fields of a join edge, and only when the edge has at least two
        /// sources and every cached fork track passes ForkWriteTrackMatcher for this edge group.
        /// </summary>
        internal static void ProcessJoinEdge(
            ScanState state,
            WorkIndex index,
            FSharpMap<string, IrWork> worksById,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
            FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm,
            IrEdgeGroup edgeGroup)
        {
            FSharpList<EndpointItem> filtered = ListModule.Filter<EndpointItem>(EndpointFilter.Instance, edgeGroup.Sources);
            // If the filter removes every source, the unfiltered source list is used instead, so
            // the source count below is never taken from an empty list made by filtering.
            FSharpList<EndpointItem> sources = filtered.IsEmpty ? edgeGroup.Sources : filtered;
            if (sources.Length >= 2
                && ListModule.ForAll<ForkWriteTrack>(new ForkWriteTrackMatcher(edgeGroup), index.ForkTracksCache.Value))
            {
                MergeJoinSourceFields(state, sources, worksById, workTf, workWm, null);
            }
        }

        /// <summary>
        /// Reports a single decision to the optional observer and does nothing at all when there is
        /// none.
        /// </summary>
        internal static void EmitControlDecision(
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
            ScanState state,
            FSharpRef<int> observationOrdinal,
            string owner,
            string stage,
            string kind,
            FSharpOption<bool> result,
            string reason,
            FSharpOption<string> expression,
            FSharpMap<string, string> values)
        {
            if (observer == null)
                return;

            FSharpFunc<ControlRuntimeDecision, Unit> sink = observer.Value;
            // The ordinal is incremented before the id is built, so successive decisions get 1, 2,
            // 3 and so on. With scanIndex 3 and ordinal 7 the id is "scan:3|decision:7".
            observationOrdinal.contents = observationOrdinal.contents + 1;
            var decision = new ControlRuntimeDecision(
                string.Format(CultureInfo.InvariantCulture, "scan:{0}|decision:{1}", state.scanIndex, observationOrdinal.contents),
                state.scanIndex,
                owner,
                stage,
                kind,
                result,
                reason,
                expression,
                values);
            // Any exception thrown by the observer is caught and dropped, so a failing observer
            // cannot stop the scan.
            try
            {
                sink.Invoke(decision);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Evaluates one guard expression for a work. The role text, for example "when", becomes
        /// the kind "GUARD_WHEN" in any decision it reports.
        /// </summary>
        internal static bool EvaluateGuardCondition(
            FSharpOption<MilsScanSettings> inputs,
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
            ScanState state,
            Lazy<GuardEnvironment> guardEnvLazy,
            FSharpFunc<string, bool> finishOf,
            FSharpRef<int> observationOrdinal,
            FSharpMap<string, ScalarValue> tf,
            IrWork work,
            string role,
            bool fallback,
            FSharpOption<string> expression)
        {
            try
            {
                bool result;
                // With scan settings present, the settings' evaluateGuard decides and the tf map
                // is not used. Otherwise the lazy guard environment is forced here, and only on
                // this branch.
                if (inputs != null)
                    result = FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(inputs.Value.evaluateGuard, work, fallback, expression);
                else
                    result = ClosedInitialGuard.evaluateRequired(guardEnvLazy.Value, finishOf, tf, work, fallback, expression);

                // A successful evaluation is only reported when there is an expression, so a guard
                // with no expression returns its result without an observation.
                if (observer != null && expression != null)
                {
                    EmitControlDecision(observer, state, observationOrdinal, work.Id, "CONDITION_EVALUATION", "GUARD_" + role.ToUpperInvariant(), FSharpOption<bool>.Some(result), result ? "GUARD_TRUE" : "GUARD_FALSE", expression, MapModule.Empty<string, string>());
                }
                return result;
            }
            catch (Exception)
            {
                // A failure is reported with no result, even when the expression is absent, and is
                // then rethrown to the caller.
                if (observer != null)
                {
                    EmitControlDecision(observer, state, observationOrdinal, work.Id, "CONDITION_EVALUATION", "GUARD_" + role.ToUpperInvariant(), null, "INPUT_UNAVAILABLE_OR_EVALUATION_ERROR", expression, MapModule.Empty<string, string>());
                }
                throw;
            }
        }

        /// <summary>
        /// Passes only when every effective interlock of the work passes InterlockSpecHandler; an
        /// empty interlock list passes.
        /// </summary>
        internal static bool CheckWorkInterlocks(
            FSharpOption<MilsScanSettings> inputs,
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
            ControlProjectIr ir,
            ScanState state,
            WorkIndex index,
            Lazy<GuardEnvironment> guardEnvLazy,
            FSharpFunc<string, bool> finishOf,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf,
            FSharpRef<int> observationOrdinal,
            FSharpOption<Tuple<string, FSharpMap<string, ScalarValue>>> ownerTfOpt,
            IrWork work)
        {
            var interlockCheck = new InterlockSpecHandler(inputs, observer, state, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, ownerTfOpt);
            FSharpList<Tuple<IrWork, IrInterlockSpec>> interlocks;
            // The precomputed entry in the index is preferred, and the interlocks are only
            // computed from the IR when the index has none for the work.
            if (!index.InterlocksMap.TryGetValue(work.Id, out interlocks))
                interlocks = IrSafetyInterlock.effectiveWorkInterlocks(ir, work);
            return ListModule.ForAll<Tuple<IrWork, IrInterlockSpec>>(interlockCheck, interlocks);
        }

        /// <summary>
        /// Admits a work only when its when guard, its while guard and its interlocks all pass,
        /// and, when scan settings are given, its id is also in executionPermitted.
        /// </summary>
        internal static bool CanAdmitWork(
            FSharpOption<MilsScanSettings> inputs,
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
            ControlProjectIr ir,
            ScanState state,
            WorkIndex index,
            Lazy<GuardEnvironment> guardEnvLazy,
            FSharpFunc<string, bool> finishOf,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf,
            FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf,
            FSharpRef<int> observationOrdinal,
            IrWork work)
        {
            // The && order short-circuits: a false when guard skips the while guard, the
            // interlocks and their observations. Both guards use true as fallback, and
            // ResolveGuardTf is called separately for each guard.
            if (EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, work.Id), work, "when", true, work.WhenExpr)
                && EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, work.Id), work, "while", true, work.WhileExpr)
                && CheckWorkInterlocks(inputs, observer, ir, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, null, work))
            {
                // With no scan settings there is no permission set to check, so passing the guards
                // and interlocks is enough.
                if (inputs == null)
                    return true;
                return inputs.Value.executionPermitted.Contains(work.Id);
            }
            return false;
        }

        /// <summary>
        /// Adds to snapHeteroBlocked the index of each multi-source edge whose join would violate
        /// the hetero join check. Adding an index twice leaves the HashSet unchanged, and the unit
        /// argument is not read.
        /// </summary>
        internal static void BlockHeteroJoinEdges(
            ControlProjectIr ir,
            ScanState state,
            FSharpMap<string, WorkRuntimeState> snap,
            FSharpSet<Tuple<string, string>> productFlows,
            FSharpList<IrScalarField> joinMatchFields,
            FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf,
            FSharpFunc<string, FSharpSet<string>> ownOf,
            FSharpMap<Tuple<string, string>, bool> anyTokenByFlow,
            HashSet<int> snapHeteroBlocked,
            FSharpMap<string, IrWork> worksById,
            Unit unit)
        {
            foreach (IrEdgeGroup shape in ir.Edges)
            {
                // Explicit-reset edges, self cycles, edges with fewer than two sources and edges
                // with a source failing EndpointStateCheck are never checked.
                if (!ListModule.ForAll<EndpointItem>(new EndpointStateCheck(snap), shape.Sources)
                    || shape.IsExplicitReset
                    || shape.IsSelfCycle
                    || shape.Sources.Length < 2)
                {
                    continue;
                }

                FSharpList<int> srcJoinIds = ListModule.Map<EndpointItem, int>(new EndpointIndexSelector(snap), shape.Sources);
                bool unconsumed = isEdgeUnconsumed(state.edgeConsumed, shape.EdgeIndex, srcJoinIds);
                bool producersReady = ListModule.ForAll<EndpointItem>(new FinishPhaseEndpointFilter(snap, productFlows, anyTokenByFlow, worksById, shape), shape.Sources);
                // An edge is only blocked when its sources are still unconsumed, its producers are
                // ready and checkHeteroJoinViolation returns a value; a null (None) result leaves
                // it unblocked.
                if (unconsumed && producersReady
                    && checkHeteroJoinViolation(ir, joinMatchFields, worksById, shape, new PendingCountSelector(snap), ownOf, tfOf) != null)
                {
                    snapHeteroBlocked.Add(shape.EdgeIndex);
                }
            }
        }

        /// <summary>
        /// Allows an edge start only when the mutexes, the zone mutexes and the reserved-target
        /// check all pass for the edge's active targets.
        /// </summary>
        internal static bool CanStartEdgeSafely(
            ControlProjectIr ir,
            FSharpMap<string, WorkRuntimeState> snap,
            FSharpRef<FSharpMap<string, bool>> startSig,
            FSharpRef<FSharpMap<string, bool>> resetSig,
            FSharpRef<FSharpMap<string, bool>> selfRearm,
            FSharpRef<FSharpSet<string>> admissionReserved,
            IrEdgeGroup edge)
        {
            FSharpList<string> targetNames = ListModule.Map<EndpointItem, string>(
                EndpointNameSelector.Instance,
                ListModule.Filter<EndpointItem>(new ActiveTargetFilter(snap), edge.Targets));
            // The target names go into a set, so duplicate endpoint names collapse into one entry
            // before the checks.
            var targetsInSnap = new FSharpSet<string>(targetNames);
            // All three checks are evaluated before being combined, so each one runs even when an
            // earlier one has already failed. An empty mutex or zone list passes.
            bool mutexesIdle = ListModule.ForAll<IrMutex>(new MutexStartCheck(snap, startSig, resetSig, selfRearm, admissionReserved, targetsInSnap), ir.Mutexes);
            bool zonesIdle = ListModule.ForAll<IrZoneMutex>(new ZoneAdmissionFilter(snap, startSig, resetSig, selfRearm, admissionReserved, targetsInSnap), ir.ZoneMutexes);
            bool targetsReady = SetModule.ForAll<string>(new ReservedTargetCheck(ir, snap, startSig, resetSig, selfRearm, admissionReserved, targetsInSnap), targetsInSnap);
            return mutexesIdle && zonesIdle && targetsReady;
        }
    }
}
