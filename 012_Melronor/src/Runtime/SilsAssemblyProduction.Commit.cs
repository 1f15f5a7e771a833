/*
 * Commits one scan of production assembly tracking on top of the canonical control kernel. It
 * first validates the scan boundaries, then applies the B0 plan in a fixed order: assembly
 * retirements, component admissions, then marriages. After that it audits every component and
 * assembly binding against the post-kernel works to record executions, detect transfers and
 * qualify readiness. Components, the scan state and work-exec ownership live in FSharpRef cells,
 * so helper objects such as MarriageParentResolver and ComponentConsumer read and update the same
 * values as the loops. The result bundles the new assembly state, the scan state with roots
 * attached, and the event list.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsAssemblyProduction
{
    /// <summary>
    /// Requires that prepare already observed this scan and that the previous scan was committed.
    /// For example, scan 12 needs lastObservedScan 12, lastCommittedScan 11, beforeKernel.scanIndex
    /// 12 and afterKernel.scanIndex 13. Every failed check goes through demand with a message
    /// naming the broken rule, so a commit either completes or stops at the first violated
    /// invariant.
    /// </summary>
    public static SilsAssemblyCommit commit(SilsAssemblyPolicy policy, ControlProjectIr ir, FSharpList<PlantProgram> plants,
        long scan, ScanState beforeKernel, ScanState afterKernel,
        FSharpMap<Tuple<string,int>,bool> callsClosed,
        FSharpMap<Tuple<string,int>,FSharpList<string>> callExecIdsByOwner,
        SilsAssemblyObservation observation, SilsAssemblyB0Plan b0)
    {
        SilsAssemblyState before = b0.stateAfterPrepare;
        demand(before.lastObservedScan == scan && before.lastCommittedScan == scan-1, "Assembly boundary is missing or already committed");
        demand(beforeKernel.scanIndex == scan && afterKernel.scanIndex == beforeKernel.scanIndex+1,
            "Canonical control scan does not match assembly boundary");
        var topology = buildTopology(policy, ir, plants);
        // Events keep their production order: observation events first, then the B0 prepare
        // events, then whatever this commit adds.
        var events = new List<SilsAssemblyEvent>(ListModule.Append(observation.EventList, b0.prepareEvents));

        // Wrapped in refs because MarriageParentResolver and ComponentConsumer receive the cell
        // itself and must see updates made by earlier loop iterations.
        var components = new FSharpRef<FSharpMap<string, SilsAssemblyComponentItem>>(before.components);
        var assemblies = before.assemblies;
        // Starts from the kernel's output; admissions and marriages rewrite single work entries in
        // it to attach their root ids.
        var scanState = new FSharpRef<ScanState>(afterKernel);
        var workExecOwners = new FSharpRef<FSharpMap<Tuple<string,int>,int>>(before.workExecOwners);
        // Root ids of every component and assembly binding; RecordWorkExecOwners uses this set to
        // decide which works' executions belong to tracked roots.
        var rootIdList = ListModule.Append(
            ListModule.Map<SilsAssemblyComponentBinding,int>(ComponentBindingRootIdSelector.Instance, policy.Components),
            ListModule.Map<SilsAssemblyProductBinding,int>(ProductBindingRootIdSelector.Instance, policy.Assemblies));
        var rootIds = new FSharpSet<int>(rootIdList);
        // Ownership is recorded from the pre-kernel state first so the closed-call proofs in the
        // retirement loop can see the executions that led up to exit qualification.
        RecordWorkExecOwners(rootIds, workExecOwners, beforeKernel);

        // A retirement is only legal for an assembly qualified in an earlier commit. Its terminal
        // work must still be finished (not from the initial state), still hold the assembly root,
        // and still carry the exact execution that qualified, with all owned calls closed.
        foreach (var retirement in b0.retirements) {
            var item = assemblies[retirement.assemblyId]; var binding = item.Binding;
            var runtime = beforeKernel.works[binding.TerminalWorkId];
            demand(item.Phase.Equals(SilsAssemblyPhase.AssemblyExitQualified) && binding.RootId == retirement.rootId
                   && object.Equals(item.TerminalExecId, FSharpOption<int>.Some(retirement.terminalExecId))
                   && runtime.phaseValue.Equals(Phase.Finish) && !runtime.initialFinishedFlag && runtime.tokenRootIdValue == binding.RootId
                   && runtime.execIdValue == retirement.terminalExecId
                   && AllOwnedCallsClosed(callsClosed, workExecOwners, binding.RootId),
                "Assembly exit retirement lost its closed owner proof");
            // The kernel output must no longer show this root on any work; otherwise the
            // coordinator did not retire it at B0.
            demand(MapModule.ForAll<string,WorkRuntimeState>(new WorkRootMismatchPredicate(binding), scanState.contents.works),
                "Coordinator must retire qualified assembly root at B0");
            var id = binding.Id;
            // Only the phase changes to AssemblyExited and ExitedAtScan becomes this scan; every
            // other field is copied unchanged.
            assemblies = assemblies.Add(id, new SilsAssemblyItem(item.Binding, SilsAssemblyPhase.AssemblyExited, item.WaitingReason, item.AdmittedOrder, item.CarrierAdmittedAtScan, item.MarriageEyeSeenAtScan, item.Genealogy, item.ExitEyeSeenAtScan, item.ReleasedAtScan, item.QualifiedAtScan, item.TerminalExecId, FSharpOption<long>.Some(scan), item.ConveyorHistory, item.WorkExecutions));
            events.Add(new SilsAssemblyEvent("PRODUCTION_ASSEMBLY_EXIT_COMMITTED", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(binding.TerminalWorkId), FSharpOption<int>.Some(retirement.terminalExecId), "Exited lot " + binding.LotId));
        }

        // Logical admission attaches a component root only if the kernel actually started the
        // entry work during this scan.
        foreach (var admission in b0.componentAdmissions) {
            var item = components.contents[admission.ComponentKey];
            var binding = item.BackingBinding;
            var runtime = beforeKernel.works[binding.EntryWorkId];
            var after = scanState.contents.works[binding.EntryWorkId];
            // The entry work must still be Ready, unrooted (root 0) and at the execution id
            // recorded when the admission was planned; any drift means the plan is stale.
            demand(item.BackingPhase.Equals(SilsAssemblyComponentPhase.ComponentPendingLogicalAdmission)
                && runtime.phaseValue.Equals(Phase.Ready) && runtime.tokenRootIdValue == 0 && runtime.execIdValue == admission.PriorExec,
                "Component admission precondition changed");
            // A start is detected as an execution id increment of exactly one, landing in Going or
            // Finish. For example, prior exec 4 becoming exec 5 in Going admits; staying at 4
            // rejects.
            if (after.execIdValue == runtime.execIdValue+1 && (after.phaseValue.Equals(Phase.Going) || after.phaseValue.Equals(Phase.Finish))) {
                // The kernel itself never assigns component roots, so the started work must still
                // be unrooted before this code stamps binding.RootId on it.
                demand(after.tokenRootIdValue == 0, "Component admission attaches only after canonical start");
                var current = scanState.contents;
                // Copies every field of the post-kernel work state and changes only
                // tokenRootIdValue to the component root.
                var attached = new WorkRuntimeState(after.phaseValue, after.initialFinishedFlag, after.elapsedMsValue, after.execIdValue, after.prevExecIdValue, after.prevPermitFlag, binding.RootId, after.tokenSpecIdValue, after.latchMemFlag, after.everDrivenFlag, after.prevLatchPermitFlag, after.latchResumeRequiredFlag, after.blockGenValue, after.eligibleSinceScanValue, after.outputIntentFlag, after.qCommittedValue, after.senseFlagsValue, after.senseTonMsValue, after.senseExecPrevValue, after.callPhasesValues, after.callTargetExecIdValues, after.callCommandExecIdValues, after.callSenseFlagValues, after.callSenseTonMsValues, after.callSenseExecPrevValues, after.pulseEverOnFlag, after.pulseElapsedMsValue, after.pulseLockedOutFlag, after.pulseExpiredFlag, after.normalEverDrivenFlag, after.tailActiveFlag, after.tailElapsedMsValue);
                scanState.contents = new ScanState(current.scanIndex, current.eligClock, current.timeMs, current.exitCount, current.nextTokenId, scanState.contents.works.Add(binding.EntryWorkId, attached), current.edgeConsumed, current.mergedSubRoots, current.batchSubRoots, current.traceDroppedRoots, current.traceExitedRoots, current.traceScrappedRoots, current.tokenFields, current.workTokenFields, current.workTokenOwned, current.workWriteMask, current.forkWrites, current.heteroViolations, current.originBootStage);
                // The component moves to ComponentInProcess, with StartedAtScan set to this scan
                // and EntryExecId set to the new entry execution.
                components.contents = components.contents.Add(binding.Id, new SilsAssemblyComponentItem(item.BackingBinding, SilsAssemblyComponentPhase.ComponentInProcess, item.BackingAdmittedOrder, item.BackingAdmittedAtScan, FSharpOption<long>.Some(scan), FSharpOption<int>.Some(after.execIdValue), item.BackingHandoffEyeSeenAtScan, item.BackingReadyForMarriageAtScan, item.BackingHandoffExecId, item.BackingReleasedAtScan, item.BackingConsumedAtScan, item.BackingConsumedByAssemblyId, item.BackingMarriageWorkId, item.BackingMarriageExecId, item.BackingWorkExecutions));
                events.Add(new SilsAssemblyEvent("PRODUCTION_COMPONENT_LOGICAL_ADMISSION", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(binding.EntryWorkId), FSharpOption<int>.Some(after.execIdValue), binding.Role + ":" + binding.LotId));
            } else demand(after.tokenRootIdValue == 0, "Rejected component start cannot retain root");
        }

        // Marriage follows the same start test as admission, applied to the marriage work.
        // Candidates whose marriage work did not start are left untouched without any check.
        foreach (var candidate in b0.marriageCandidates) {
            var item = assemblies[candidate.AssemblyKey]; var binding = item.Binding;
            var runtime = beforeKernel.works[candidate.MarriageWorkKey];
            var after = scanState.contents.works[candidate.MarriageWorkKey];
            if (after.execIdValue == runtime.execIdValue+1 && (after.phaseValue.Equals(Phase.Going) || after.phaseValue.Equals(Phase.Finish))) {
                // Resolves each declared parent reference to its component item using the current
                // shared refs. ListModule.Map is eager, so resolution happens before the scan
                // state below is replaced.
                var parents = ListModule.Map<SilsAssemblyParentRef,SilsAssemblyComponentItem>(new MarriageParentResolver(callsClosed, components, scanState, workExecOwners, binding), binding.ParentComponents);
                var parentRoots = ListModule.Sort(ListModule.Map<SilsAssemblyComponentItem,int>(ComponentItemRootIdSelector.Instance, parents));
                // Runs each sorted parent root through RootIdMapRemover over the existing
                // mergedSubRoots, then maps the assembly root to its parent roots. For example,
                // parents rooted 7 and 3 give an entry from the assembly root to [3; 7].
                var merged = ListModule.Fold<int,FSharpMap<int,FSharpList<int>>>(RootIdMapRemover.Instance, scanState.contents.mergedSubRoots, parentRoots).Add(binding.RootId, parentRoots);
                var current = scanState.contents;
                var attached = new WorkRuntimeState(after.phaseValue, after.initialFinishedFlag, after.elapsedMsValue, after.execIdValue, after.prevExecIdValue, after.prevPermitFlag, binding.RootId, after.tokenSpecIdValue, after.latchMemFlag, after.everDrivenFlag, after.prevLatchPermitFlag, after.latchResumeRequiredFlag, after.blockGenValue, after.eligibleSinceScanValue, after.outputIntentFlag, after.qCommittedValue, after.senseFlagsValue, after.senseTonMsValue, after.senseExecPrevValue, after.callPhasesValues, after.callTargetExecIdValues, after.callCommandExecIdValues, after.callSenseFlagValues, after.callSenseTonMsValues, after.callSenseExecPrevValues, after.pulseEverOnFlag, after.pulseElapsedMsValue, after.pulseLockedOutFlag, after.pulseExpiredFlag, after.normalEverDrivenFlag, after.tailActiveFlag, after.tailElapsedMsValue);
                // The new scan state carries both the attached marriage work and the updated
                // merged-root map.
                scanState.contents = new ScanState(current.scanIndex, current.eligClock, current.timeMs, current.exitCount, current.nextTokenId, scanState.contents.works.Add(candidate.MarriageWorkKey, attached), current.edgeConsumed, merged, current.batchSubRoots, current.traceDroppedRoots, current.traceExitedRoots, current.traceScrappedRoots, current.tokenFields, current.workTokenFields, current.workTokenOwned, current.workWriteMask, current.forkWrites, current.heteroViolations, current.originBootStage);
                // ComponentConsumer is handed the shared event list and components ref along with
                // this marriage's details. It turns each parent into a witness for the genealogy.
                var witnesses = ListModule.Map<SilsAssemblyComponentItem,SilsAssemblyParentWitness>(new ComponentConsumer(scan, events, components, candidate, binding, after), parents);
                var genealogy = new SilsAssemblyGenealogy(binding.LotId, candidate.MarriageWorkKey, after.execIdValue, scan, witnesses);
                // The assembly enters AssemblyInProcess with its genealogy. WaitingReason is
                // passed as null, which F# reads as None for an option.
                assemblies = assemblies.Add(binding.Id, new SilsAssemblyItem(item.Binding, SilsAssemblyPhase.AssemblyInProcess, null, item.AdmittedOrder, item.CarrierAdmittedAtScan, item.MarriageEyeSeenAtScan, FSharpOption<SilsAssemblyGenealogy>.Some(genealogy), item.ExitEyeSeenAtScan, item.ReleasedAtScan, item.QualifiedAtScan, item.TerminalExecId, item.ExitedAtScan, item.ConveyorHistory, item.WorkExecutions));
                // Event detail is the lot id followed by the comma-joined witness texts.
                var refsText = StringModule.Concat(",", ListModule.Map<SilsAssemblyParentWitness,string>(ParentWitnessFormatter.Instance, witnesses));
                events.Add(new SilsAssemblyEvent("PRODUCTION_ASSEMBLY_MARRIED", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(candidate.MarriageWorkKey), FSharpOption<int>.Some(after.execIdValue), binding.LotId + ":" + refsText));
            }
        }

        // Recorded again after the attachments so executions now holding new component or assembly
        // roots count as owned when the audits below check closed calls.
        RecordWorkExecOwners(rootIds, workExecOwners, scanState.contents);

        // Sorted by binding id so the audit and its events come out in a deterministic order
        // regardless of policy list order.
        foreach (var binding in ListModule.SortBy<SilsAssemblyComponentBinding,string>(ComponentBindingIdSelector.Instance, policy.Components)) {
            var item = components.contents[binding.Id];
            var prepRoute = topology.ComponentDefinitionTable[binding.Id].Rest.Item1;
            // Each entry pairs a work id with its execution id for works currently holding this
            // component root.
            var rooted = ListRootedWorkStates(binding.RootId, scanState.contents);
            // A component root may sit on at most one work; components never fork.
            demand(rooted.Length <= 1, "Component root cannot fork: " + binding.Id);
            foreach (var entry in rooted) {
                var workId = entry.Item1; var execId = entry.Item2;
                demand(SetModule.Contains(workId, prepRoute), "Component root left prep route: " + binding.Id + " -> " + workId);
                // Call ids are looked up per work and execution; a missing entry records the
                // execution with no calls rather than failing.
                var found = MapModule.TryFind(Tuple.Create(workId, execId), callExecIdsByOwner);
                var callIds = found == null ? FSharpList<string>.Empty : found.Value;
                item = new SilsAssemblyComponentItem(item.BackingBinding, item.BackingPhase, item.BackingAdmittedOrder, item.BackingAdmittedAtScan, item.BackingStartedAtScan, item.BackingEntryExecId, item.BackingHandoffEyeSeenAtScan, item.BackingReadyForMarriageAtScan, item.BackingHandoffExecId, item.BackingReleasedAtScan, item.BackingConsumedAtScan, item.BackingConsumedByAssemblyId, item.BackingMarriageWorkId, item.BackingMarriageExecId, upsertWorkExecution(scan, workId, execId, callIds, item.BackingWorkExecutions));
            }
            // After recording current executions, attachKnownCalls fills in calls for any stored
            // execution that now has a known entry in callExecIdsByOwner.
            item = new SilsAssemblyComponentItem(item.BackingBinding, item.BackingPhase, item.BackingAdmittedOrder, item.BackingAdmittedAtScan, item.BackingStartedAtScan, item.BackingEntryExecId, item.BackingHandoffEyeSeenAtScan, item.BackingReadyForMarriageAtScan, item.BackingHandoffExecId, item.BackingReleasedAtScan, item.BackingConsumedAtScan, item.BackingConsumedByAssemblyId, item.BackingMarriageWorkId, item.BackingMarriageExecId, attachKnownCalls(callExecIdsByOwner, item.BackingWorkExecutions));
            if (item.BackingPhase.Equals(SilsAssemblyComponentPhase.ComponentInProcess) || item.BackingPhase.Equals(SilsAssemblyComponentPhase.ComponentReadyForMarriage)) {
                // Active components must be visible on exactly one work after the kernel.
                demand(rooted.Length == 1, "Canonical control lost component root: " + binding.Id);
                var previous = ListRootedWorkStates(binding.RootId, beforeKernel);
                // The previous roots come from the pre-kernel state, so on an admission scan the
                // list is empty and no transfer is reported. The same work with a new execution id
                // still differs and reports as a transfer.
                if (!previous.IsEmpty && !previous.Equals(rooted)) {
                    var head = rooted.Head;
                    events.Add(new SilsAssemblyEvent("PRODUCTION_COMPONENT_TRANSFER", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(head.Item1), FSharpOption<int>.Some(head.Item2), previous.Head.Item1 + " -> " + head.Item1));
                }
                if (item.BackingPhase.Equals(SilsAssemblyComponentPhase.ComponentInProcess) && item.BackingHandoffEyeSeenAtScan != null) {
                    var handoff = scanState.contents.works[binding.HandoffWorkId];
                    // Ready for marriage needs a prior handoff eye sighting, plus a handoff work
                    // that finished during running (not from the initial state), has run at least
                    // once, holds this root, and has all owned calls closed.
                    if (handoff.phaseValue.Equals(Phase.Finish) && !handoff.initialFinishedFlag && handoff.execIdValue > 0 && handoff.tokenRootIdValue == binding.RootId && AllOwnedCallsClosed(callsClosed, workExecOwners, binding.RootId)) {
                        // Records ReadyForMarriageAtScan as this scan and the handoff execution id
                        // that proved readiness.
                        item = new SilsAssemblyComponentItem(item.BackingBinding, SilsAssemblyComponentPhase.ComponentReadyForMarriage, item.BackingAdmittedOrder, item.BackingAdmittedAtScan, item.BackingStartedAtScan, item.BackingEntryExecId, item.BackingHandoffEyeSeenAtScan, FSharpOption<long>.Some(scan), FSharpOption<int>.Some(handoff.execIdValue), item.BackingReleasedAtScan, item.BackingConsumedAtScan, item.BackingConsumedByAssemblyId, item.BackingMarriageWorkId, item.BackingMarriageExecId, item.BackingWorkExecutions);
                        events.Add(new SilsAssemblyEvent("PRODUCTION_COMPONENT_READY_FOR_MARRIAGE", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(binding.HandoffWorkId), FSharpOption<int>.Some(handoff.execIdValue), binding.LotId));
                    }
                }
            } else if (item.BackingPhase.Equals(SilsAssemblyComponentPhase.ComponentConsumed)) {
                // Once consumed by a marriage, the component root must never show up on any work
                // again.
                demand(rooted.IsEmpty, "Consumed component root reappeared: " + binding.Id);
            }
            // The item is stored back even when unchanged, because execution history may have been
            // updated above.
            components.contents = components.contents.Add(binding.Id, item);
        }

        // Assemblies get the same audit, except that a root may span several works at once.
        foreach (var binding in ListModule.SortBy<SilsAssemblyProductBinding,string>(ProductBindingIdSelector.Instance, policy.Assemblies)) {
            var item = assemblies[binding.Id];
            // Item7 of the assembly definition is the set of work ids the root is allowed to
            // occupy.
            var declaredRoute = topology.AssemblyDefinitionTable[binding.Id].Item7;
            var rooted = ListRootedWorkStates(binding.RootId, scanState.contents);
            foreach (var entry in rooted) {
                var workId = entry.Item1; var execId = entry.Item2;
                demand(SetModule.Contains(workId, declaredRoute), "Assembly root left declared route: " + binding.Id + " -> " + workId);
                var found = MapModule.TryFind(Tuple.Create(workId, execId), callExecIdsByOwner);
                var callIds = found == null ? FSharpList<string>.Empty : found.Value;
                item = new SilsAssemblyItem(item.Binding, item.Phase, item.WaitingReason, item.AdmittedOrder, item.CarrierAdmittedAtScan, item.MarriageEyeSeenAtScan, item.Genealogy, item.ExitEyeSeenAtScan, item.ReleasedAtScan, item.QualifiedAtScan, item.TerminalExecId, item.ExitedAtScan, item.ConveyorHistory, upsertWorkExecution(scan, workId, execId, callIds, item.WorkExecutions));
            }
            item = new SilsAssemblyItem(item.Binding, item.Phase, item.WaitingReason, item.AdmittedOrder, item.CarrierAdmittedAtScan, item.MarriageEyeSeenAtScan, item.Genealogy, item.ExitEyeSeenAtScan, item.ReleasedAtScan, item.QualifiedAtScan, item.TerminalExecId, item.ExitedAtScan, item.ConveyorHistory, attachKnownCalls(callExecIdsByOwner, item.WorkExecutions));
            if (item.Phase.Equals(SilsAssemblyPhase.AssemblyInProcess) || item.Phase.Equals(SilsAssemblyPhase.AssemblyExitQualified)) {
                // Both in-process and exit-qualified assemblies must still be rooted somewhere
                // until retirement removes the root at a later B0.
                demand(!rooted.IsEmpty, "Canonical control lost assembly root: " + binding.Id);
                var previous = ListRootedWorkStates(binding.RootId, beforeKernel);
                if (!previous.IsEmpty && !previous.Equals(rooted)) {
                    var fromText = StringModule.Concat("+", ListModule.Map<Tuple<string,int>,string>(NameSelector.Instance, previous));
                    var toText = StringModule.Concat("+", ListModule.Map<Tuple<string,int>,string>(KeyNameSelector.Instance, rooted));
                    var head = rooted.Head;
                    // The change is classified by the number of rooted works. For example, one to
                    // many, such as [(A,3)] to [(B,1),(C,1)], is a fork, and many to one is a
                    // join. Any other change, including many to many or one to one, is a transfer.
                    var kind = previous.Length == 1 && rooted.Length > 1 ? "PRODUCTION_LOGICAL_FORK"
                        : previous.Length > 1 && rooted.Length == 1 ? "PRODUCTION_LOGICAL_JOIN"
                        : "PRODUCTION_LOGICAL_TRANSFER";
                    events.Add(new SilsAssemblyEvent(kind, binding.Id, binding.RootId, scan, FSharpOption<string>.Some(head.Item1), FSharpOption<int>.Some(head.Item2), fromText + " -> " + toText));
                }
                // Exit qualification is attempted only for an in-process assembly whose exit eye
                // was seen and that has been released.
                if (item.Phase.Equals(SilsAssemblyPhase.AssemblyInProcess) && item.ExitEyeSeenAtScan != null && item.ReleasedAtScan != null) {
                    var terminal = scanState.contents.works[binding.TerminalWorkId];
                    var parentsReady = ListModule.ForAll<SilsAssemblyParentRef>(new ComponentHasFrsPredicate(components), binding.ParentComponents);
                    // The root must have joined back onto a single work, with the terminal work
                    // finished during running and owned by this root. Every parent component must
                    // satisfy ComponentHasFrsPredicate, and all owned calls must be closed.
                    if (rooted.Length == 1 && parentsReady && terminal.phaseValue.Equals(Phase.Finish) && !terminal.initialFinishedFlag && terminal.execIdValue > 0
                        && terminal.tokenRootIdValue == binding.RootId && AllOwnedCallsClosed(callsClosed, workExecOwners, binding.RootId)) {
                        // Stores QualifiedAtScan and the terminal execution id; the retirement
                        // loop of a later commit requires this exact execution before exiting the
                        // assembly.
                        item = new SilsAssemblyItem(item.Binding, SilsAssemblyPhase.AssemblyExitQualified, item.WaitingReason, item.AdmittedOrder, item.CarrierAdmittedAtScan, item.MarriageEyeSeenAtScan, item.Genealogy, item.ExitEyeSeenAtScan, item.ReleasedAtScan, FSharpOption<long>.Some(scan), FSharpOption<int>.Some(terminal.execIdValue), item.ExitedAtScan, item.ConveyorHistory, item.WorkExecutions);
                        events.Add(new SilsAssemblyEvent("PRODUCTION_ASSEMBLY_EXIT_QUALIFIED", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(binding.TerminalWorkId), FSharpOption<int>.Some(terminal.execIdValue), "Qualified " + binding.LotId));
                    }
                }
            } else if (item.Phase.Equals(SilsAssemblyPhase.AssemblyAwaitingMarriage) || item.Phase.Equals(SilsAssemblyPhase.AssemblyExited)) {
                // Assemblies not yet married or already exited must hold no root on any work.
                demand(rooted.IsEmpty, "Inactive/exited assembly root present on Works: " + binding.Id);
            }
            assemblies = assemblies.Add(binding.Id, item);
        }

        // Advances lastCommittedScan to this scan, leaving the observed scan, admission counter,
        // physical snapshot and rejection data as prepared. The state's event list is cleared
        // because this scan's events travel in the commit result instead.
        var state = new SilsAssemblyState(components.contents, assemblies, workExecOwners.contents, before.nextAdmissionOrder, before.lastObservedScan, scan, before.lastPhysical, before.rejections, before.rejectionKeys, FSharpList<SilsAssemblyEvent>.Empty);
        summary(state);
        // The returned scan state includes the roots attached during admission and marriage, so it
        // replaces the plain kernel output for later use.
        return new SilsAssemblyCommit(state, scanState.contents, SeqModule.ToList(events));
    }
}
