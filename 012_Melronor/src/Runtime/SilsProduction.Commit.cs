using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsProduction
    {
        /// <summary>
        /// The body covers the eye while its head has reached the eye and its tail has not yet
        /// passed it (the head is the product's position).
        /// </summary>
        internal static bool CoversPosition(SilsProductionPhysical body, double eyePosition) =>
            body.position >= eyePosition && body.position - body.length <= eyePosition;

        /// <summary>
        /// The production state before the first scan: every bound body staged, the physical images
        /// of scan 0 as the committed ones, and no scan observed or committed yet.
        /// </summary>
        public static SilsProductionState initialize(SilsProductionPolicy policy, FSharpList<PlantProgram> plants, FSharpMap<string, PlantSnapshot> devices)
        {
            FSharpMap<string, SilsProductionPhysical> physical = images(policy, plants, 0L, devices);
            foreach (SilsProductionBinding b in policy.Bindings)
            {
                demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(physical[b.Id].conveyorId, FSharpOption<string>.Some(b.StagingConveyorId)), "Bound body must start staged: " + b.Id);
            }
            SilsProductionState state = new SilsProductionState(
                MapModule.OfList(ListModule.Map(StagedItemFactory.Singleton, policy.Bindings)),
                MapModule.Empty<Tuple<string, int>, int>(), -1L, -1L, physical, FSharpList<SilsProductionEvent>.Empty);
            counts(state);
            return state;
        }

        /// <summary>
        /// Commits one control scan: B0 retirements become Exited (their root gone from the kernel and
        /// every call its owners made closed), planned admissions attach their root to the entry
        /// execution the kernel started, and an in-process body whose exit eye was seen qualifies
        /// once the terminal work has truly finished under its root with every owned call closed.
        /// </summary>
        public static SilsProductionCommit commit(SilsProductionPolicy policy, long scan, ScanState beforeKernel, ScanState afterKernel,
            FSharpMap<Tuple<string, int>, bool> callsClosed, SilsProductionObservation observation, SilsProductionB0Plan plan)
        {
            SilsProductionState state = observation.state;
            demand(state.lastObservedScan == scan && state.lastCommittedScan == scan - 1L, "Production boundary is missing or already committed");
            demand(beforeKernel.scanIndex == scan && afterKernel.scanIndex == beforeKernel.scanIndex + 1, "Canonical control scan does not match production boundary");
            var events = new List<SilsProductionEvent>(observation.events);
            FSharpMap<string, SilsProductionItem> items = state.items;
            ScanState kernel = afterKernel;
            FSharpSet<int> roots = SetModule.OfList(ListModule.Map(RootIdOfBindingSelector.Singleton, policy.Bindings));
            var owners = new FSharpRef<FSharpMap<Tuple<string, int>, int>>(state.workExecOwners);
            SilsAssemblyProduction.RecordWorkExecOwners(roots, owners, beforeKernel);

            foreach (SilsProductionRetirement r in plan.retirementList)
            {
                SilsProductionItem item = items[r.retiredBindingId];
                SilsProductionBinding binding = item.productionBinding;
                demand(item.productionPhase.Equals(SilsProductionPhase.ProductionExitQualified) && binding.RootId == r.retiredRootIdValue
                    && AllRootOwnersClosed(callsClosed, owners, binding.RootId), "Exit retirement lost its closed owner proof");
                demand(MapModule.ForAll(new NonRootPredicate(binding), afterKernel.works), "Coordinator must retire qualified root at B0");
                items = items.Add(binding.Id, new SilsProductionItem(binding, SilsProductionPhase.ProductionExited, item.admittedAtScanTime, item.startedAtScanTime, item.entryExecutionId, item.exitEyeSeenTime, item.releasedTime, item.qualifiedTime, item.terminalExecutionId, FSharpOption<long>.Some(scan)));
                events.Add(new SilsProductionEvent("PRODUCTION_EXIT_COMMITTED", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(binding.TerminalWorkId), FSharpOption<int>.Some(r.terminalExecIdValue), binding.InstanceId + "/" + binding.PhysicalProductId));
            }

            foreach (SilsProductionAdmission a in plan.admissionList)
            {
                SilsProductionItem item = items[a.admittedBindingId];
                SilsProductionBinding binding = item.productionBinding;
                WorkRuntimeState before = beforeKernel.works[binding.EntryWorkId];
                WorkRuntimeState after = kernel.works[binding.EntryWorkId];
                demand(item.productionPhase.Equals(SilsProductionPhase.ProductionPendingLogicalAdmission) && before.phaseValue.Equals(Phase.Ready)
                    && before.tokenRootIdValue == 0 && before.execIdValue == a.previousExecIdValue, "Admission precondition changed");
                // The admission holds only when the kernel started the entry work this scan.
                if (after.execIdValue == before.execIdValue + 1 && (after.phaseValue.Equals(Phase.Going) || after.phaseValue.Equals(Phase.Finish)))
                {
                    demand(after.tokenRootIdValue == 0, "Admission attaches only after canonical start");
                    WorkRuntimeState attached = new WorkRuntimeState(after.phaseValue, after.initialFinishedFlag, after.elapsedMsValue, after.execIdValue, after.prevExecIdValue, after.prevPermitFlag, binding.RootId, after.tokenSpecIdValue, after.latchMemFlag, after.everDrivenFlag, after.prevLatchPermitFlag, after.latchResumeRequiredFlag, after.blockGenValue, after.eligibleSinceScanValue, after.outputIntentFlag, after.qCommittedValue, after.senseFlagsValue, after.senseTonMsValue, after.senseExecPrevValue, after.callPhasesValues, after.callTargetExecIdValues, after.callCommandExecIdValues, after.callSenseFlagValues, after.callSenseTonMsValues, after.callSenseExecPrevValues, after.pulseEverOnFlag, after.pulseElapsedMsValue, after.pulseLockedOutFlag, after.pulseExpiredFlag, after.normalEverDrivenFlag, after.tailActiveFlag, after.tailElapsedMsValue);
                    kernel = new ScanState(kernel.scanIndex, kernel.eligClock, kernel.timeMs, kernel.exitCount, kernel.nextTokenId, kernel.works.Add(binding.EntryWorkId, attached), kernel.edgeConsumed, kernel.mergedSubRoots, kernel.batchSubRoots, kernel.traceDroppedRoots, kernel.traceExitedRoots, kernel.traceScrappedRoots, kernel.tokenFields, kernel.workTokenFields, kernel.workTokenOwned, kernel.workWriteMask, kernel.forkWrites, kernel.heteroViolations, kernel.originBootStage);
                    items = items.Add(binding.Id, new SilsProductionItem(binding, SilsProductionPhase.ProductionInProcess, item.admittedAtScanTime, FSharpOption<long>.Some(scan), FSharpOption<int>.Some(after.execIdValue), item.exitEyeSeenTime, item.releasedTime, item.qualifiedTime, item.terminalExecutionId, item.exitedTime));
                    events.Add(new SilsProductionEvent("PRODUCTION_LOGICAL_ADMISSION", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(binding.EntryWorkId), FSharpOption<int>.Some(after.execIdValue), binding.InstanceId + "/" + binding.PhysicalProductId));
                }
                else demand(after.tokenRootIdValue == 0, "Rejected start cannot retain root");
            }

            SilsAssemblyProduction.RecordWorkExecOwners(roots, owners, kernel);

            foreach (SilsProductionBinding binding in policy.Bindings)
            {
                SilsProductionItem item = items[binding.Id];
                if (!item.productionPhase.Equals(SilsProductionPhase.ProductionInProcess)) continue;
                demand(!CollectRootOwners(binding.RootId, kernel).IsEmpty, "Canonical control lost production root: " + binding.Id);
                WorkRuntimeState terminal = kernel.works[binding.TerminalWorkId];
                if (item.exitEyeSeenTime != null && terminal.phaseValue.Equals(Phase.Finish) && !terminal.initialFinishedFlag && terminal.execIdValue > 0
                    && terminal.tokenRootIdValue == binding.RootId && AllRootOwnersClosed(callsClosed, owners, binding.RootId))
                {
                    items = items.Add(binding.Id, new SilsProductionItem(binding, SilsProductionPhase.ProductionExitQualified, item.admittedAtScanTime, item.startedAtScanTime, item.entryExecutionId, item.exitEyeSeenTime, item.releasedTime, FSharpOption<long>.Some(scan), FSharpOption<int>.Some(terminal.execIdValue), item.exitedTime));
                    events.Add(new SilsProductionEvent("PRODUCTION_EXIT_QUALIFIED", binding.Id, binding.RootId, scan, FSharpOption<string>.Some(binding.TerminalWorkId), FSharpOption<int>.Some(terminal.execIdValue), binding.ExitConveyorId));
                }
            }

            SilsProductionState next = new SilsProductionState(items, owners.contents, scan, scan, state.lastPhysical, FSharpList<SilsProductionEvent>.Empty);
            counts(next);
            return new SilsProductionCommit(next, kernel, SeqModule.ToList(events));
        }
    }
}
