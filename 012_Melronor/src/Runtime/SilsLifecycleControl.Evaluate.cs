using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsLifecycleControl
{
    /// <summary>
    /// One control scan under the exact call lifecycle. The scan boundary (call requests, device
    /// observations, results, automatic acknowledgements and the host commands) is planned by
    /// SilsCallLifecycle.plan; acknowledged owners are cleared and cancelled runs aborted before
    /// the kernel scan, which may start only the planned call targets (plus the requested
    /// production starts and the entry boot); the observed starts, resets and aborts are then
    /// committed. Outputs follow SilsControl: writers in declaration order, a running call adds
    /// its outputs, a second writer on a channel is a fault. Without a lifecycle policy no call
    /// is planned.
    /// </summary>
    public static SilsControlCommit evaluateObservedWithLatchResumes(
        FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
        SilsProgram program, string runId, SilsControlState state, SilsInputImage inputs,
        FSharpMap<string, PlantSnapshot> devices, FSharpList<SilsCallLifecycle.Command> commands,
        FSharpSet<string> requestedStarts, FSharpSet<string> suppressedMarriageTargets,
        FSharpMap<string, int> latchResumes, bool globalGate, FSharpOption<string> terminalCause)
    {
        ScanState kernel = state.KernelState;
        long scan = kernel.scanIndex;
        FSharpMap<string, ScalarValue> env = SilsControl.environment(program, kernel, inputs);
        FSharpMap<string, IrWork> byId = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((IrWork w) => Tuple.Create(w.Id, w)), program.Ir.Works));
        bool lifecycle = program.CallLifecycle != null;
        SilsCallLifecycle.State previous = state.LifecycleState != null
            ? state.LifecycleState.Value
            : new SilsCallLifecycle.State(runId, lifecycle ? Math.Max(1, program.CallLifecycle.Value.MaxPendingPerDevice) : 1, MapModule.Empty<string, SilsCallLifecycle.Entry>(), MapModule.Empty<string, string>(),
                MapModule.Empty<string, Tuple<SilsCallLifecycle.Command, SilsCallLifecycle.CommandReceipt>>(), 0L, 0L, null);

        // The boundary of this scan.
        FSharpList<SilsCallLifecycle.Request> requests = lifecycle
            ? ListModule.Choose(FuncConvert.FromFunc((SilsCallPlan c) => RequestBuilder(observer, program, state, globalGate, scan, previous, env, byId, c)), program.Calls)
            : FSharpList<SilsCallLifecycle.Request>.Empty;
        FSharpList<Tuple<string, FSharpList<IrWork>>> deviceWorks = lifecycle
            ? ListModule.GroupBy(FuncConvert.FromFunc((IrWork w) => w.SystemInstanceId), ListModule.Distinct(ListModule.Map(FuncConvert.FromFunc((SilsCallPlan c) => byId[c.Target]), program.Calls)))
            : FSharpList<Tuple<string, FSharpList<IrWork>>>.Empty;
        FSharpMap<string, SilsCallLifecycle.DeviceObservation> observed = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((Tuple<string, FSharpList<IrWork>> d) => DeviceObservationMapper(program, state, devices, previous, d)), deviceWorks));
        FSharpList<Tuple<string, SilsCallLifecycle.Entry>> entries = MapModule.ToList(previous.entries);
        FSharpList<SilsCallLifecycle.ResultReceipt> results = ListModule.Append(
            ListModule.Choose(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> e) => ResultReceiptBuilder(observer, program, state, terminalCause, scan, env, byId, e)), entries),
            ListModule.Choose(FuncConvert.FromFunc((SilsCallLifecycle.Request r) => ResultReceiptForRequest(observer, program, runId, state, globalGate, scan, previous, env, byId, r)), requests));
        FSharpSet<string> eligible = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((SilsCallLifecycle.Request r) => SilsCallLifecycle.callExecId(runId, r)),
            ListModule.Filter(FuncConvert.FromFunc((SilsCallLifecycle.Request r) => r.issue && RequestGateEvaluator(observer, program, state, globalGate, scan, previous, env, byId, r)), requests)));
        FSharpList<SilsCallLifecycle.Command> acks = ListModule.Choose(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> e) => AckCommandBuilder(e, runId)), entries);
        SilsCallLifecycle.Boundary boundary = new SilsCallLifecycle.Boundary(runId, scan, observed, requests, eligible, ListModule.Append(commands, acks), results);
        SilsCallLifecycle.Plan plan = SilsCallLifecycle.plan(previous, boundary);

        // Acknowledged owners are cleared and cancelled runs aborted before the scan.
        ScanState prepared = ListModule.Fold(FuncConvert.FromFunc((ScanState s, SilsCallLifecycle.Binding b) => ClearBindingFold(s, b)), kernel, FilterClearableBindings(state, plan.Bindings));
        FSharpSet<string> aborts = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((SilsCallLifecycle.Binding b) => b.targetWorkId), plan.AbortBindings));
        FSharpSet<string> callStarts = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((SilsCallLifecycle.Entry e) => e.request2.targetWorkId), plan.Entries2));
        FSharpSet<string> callTargets = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((SilsCallPlan c) => c.Target), program.Calls));
        // Calls whose run is live keep their action on the kernel's copy of the IR; explicit
        // resets of a held owner and edges into a suppressed marriage target are left out.
        FSharpSet<string> activeCalls = new FSharpSet<string>(ListModule.Choose(FuncConvert.FromFunc((SilsCallLifecycle.Entry e) => e.phase.Equals(SilsCallLifecycle.Phase.Running) || e.phase.Equals(SilsCallLifecycle.Phase.Pending) ? FSharpOption<string>.Some(e.request2.callId) : null),
            ListModule.Map(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> e) => e.Item2), MapModule.ToList(plan.CurrentState.entries))));
        FSharpSet<string> protectedTargets = new FSharpSet<string>(ListModule.Choose(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> e) => BoundEntryWorkIdOption(e)), MapModule.ToList(plan.CurrentState.entries)));
        SilsControlState preparedState = new SilsControlState(prepared, state.CallReceipts, state.PreviousRawFlags, state.StartTimes, state.OutputValues, state.WriterMap, state.LifecycleState, state.LifecycleEventList, state.LifecycleReceiptList);
        ControlProjectIr ir = program.Ir;
        ControlProjectIr kernelIr = lifecycle
            ? new ControlProjectIr(ir.Schema, ir.SchemaVersion, ir.LanguageVersion, ir.ProjectName, ir.ProjectUid, ir.ActiveSystems, ir.SystemRoles, ir.ScanPeriodMs,
                ListModule.Map(FuncConvert.FromFunc((IrWork w) => WorkRewriter(program, activeCalls, w)), ir.Works),
                ListModule.Filter(FuncConvert.FromFunc((IrEdgeGroup e) => EdgeGroupPredicate(program, preparedState, suppressedMarriageTargets, protectedTargets, e)), ir.Edges),
                ir.Mutexes, ir.ZoneMutexes, ir.Apis, ir.ScopedApis, ir.Products, ir.Variables, ir.Observes, ir.TypedInputErrors, ir.EntryWorkIds, ir.OriginEntryWorkIds, ir.OriginSinkWorkIds, ir.ApiCommandWorkIds, ir.ApiRounds, ir.ProductApiRounds, ir.IoBindingPlan, ir.Barriers, ir.Minted4IdRegistry, ir.InputSnapshot, ir.ProjectedEffectiveInterlocks)
            : new ControlProjectIr(ir.Schema, ir.SchemaVersion, ir.LanguageVersion, ir.ProjectName, ir.ProjectUid, ir.ActiveSystems, ir.SystemRoles, ir.ScanPeriodMs, ir.Works,
                ListModule.Filter(FuncConvert.FromFunc((IrEdgeGroup e) => EdgeGroupPredicate(program, preparedState, suppressedMarriageTargets, SetModule.Empty<string>(), e)), ir.Edges),
                ir.Mutexes, ir.ZoneMutexes, ir.Apis, ir.ScopedApis, ir.Products, ir.Variables, ir.Observes, ir.TypedInputErrors, ir.EntryWorkIds, ir.OriginEntryWorkIds, ir.OriginSinkWorkIds, ir.ApiCommandWorkIds, ir.ApiRounds, ir.ProductApiRounds, ir.IoBindingPlan, ir.Barriers, ir.Minted4IdRegistry, ir.InputSnapshot, ir.ProjectedEffectiveInterlocks);

        FSharpRef<FSharpMap<string, SilsCallReceipt>> calls = new FSharpRef<FSharpMap<string, SilsCallReceipt>>(state.CallReceipts);
        FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard =
            FuncConvert.FromFunc((IrWork w, bool fallback, FSharpOption<string> expr) => GuardWork(observer, program, scan, env, w, fallback, expr));
        FSharpMap<string, bool> sensedMap = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((IrWork w) =>
            Tuple.Create(w.Id, MapModule.TryFind(w.Id, program.WorkPlans) is not { } p || WorkInputsCheck(inputs, w.Id, p.Value))), ir.Works));
        FSharpSet<string> all = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((IrWork w) => w.Id), ir.Works));
        FSharpSet<string> completion = new FSharpSet<string>(ListModule.Choose(FuncConvert.FromFunc((IrWork w) => sensedMap[w.Id] ? FSharpOption<string>.Some(w.Id) : null), ir.Works));
        // A call target starts only when the plan issued its call.
        FSharpSet<string> executable = new FSharpSet<string>(ListModule.Choose(FuncConvert.FromFunc((IrWork w) =>
            ActiveOrPassivePredicate(program, w) && !SilsControl.HasConflictingPeer(program, preparedState, w)
            && (!lifecycle || !callTargets.Contains(w.Id) || callStarts.Contains(w.Id) || !prepared.works[w.Id].phaseValue.Equals(Phase.Ready))
                ? FSharpOption<string>.Some(w.Id) : null), ir.Works));
        FSharpMap<string, int> durations = MapModule.Map(FuncConvert.FromFunc((string _, SilsWorkPlan p) => p.OwnDurationMs), program.WorkPlans);
        FSharpSet<string> acknowledged = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((SilsCallLifecycle.Binding b) => b.targetWorkId), plan.Bindings));
        MilsScanSettings settings = new MilsScanSettings(guard, durations, completion, all, executable, acknowledged);

        bool boot = globalGate && prepared.originBootStage == 0 && prepared.works.ContainsKey(program.EntryWorkId);
        FSharpSet<string> starts = SetModule.Union(SetModule.Union(requestedStarts, callStarts), boot ? SetModule.Singleton(program.EntryWorkId) : SetModule.Empty<string>());
        Tuple<ScanState, ScanSnapshot> stepped = RuntimeEngine.stepScanCore(true, FSharpOption<MilsScanSettings>.Some(settings), observer, kernelIr, prepared, starts, aborts, latchResumes, false, globalGate);
        ScanState next = stepped.Item1;
        if (boot && next.works[program.EntryWorkId].execIdValue != prepared.works[program.EntryWorkId].execIdValue)
            next = new ScanState(next.scanIndex, next.eligClock, next.timeMs, next.exitCount, next.nextTokenId, next.works, next.edgeConsumed, next.mergedSubRoots, next.batchSubRoots, next.traceDroppedRoots, next.traceExitedRoots, next.traceScrappedRoots,
                next.tokenFields, next.workTokenFields, next.workTokenOwned, next.workWriteMask, next.forkWrites, next.heteroViolations, 1);

        // Commit what the kernel actually did.
        FSharpList<SilsCallLifecycle.StartedReceipt> started = ListModule.Choose(FuncConvert.FromFunc((SilsCallLifecycle.Entry e) => StartedReceiptBuilder(runId, preparedState, next, e)), plan.Entries2);
        FSharpList<SilsCallLifecycle.ResetReceipt> resets = ListModule.Map(FuncConvert.FromFunc((SilsCallLifecycle.Binding b) => ResetReceiptBuilder(b)), FilterClearableBindings(state, plan.Bindings));
        FSharpList<SilsCallLifecycle.AbortReceipt> aborted = ListModule.Map(FuncConvert.FromFunc((SilsCallLifecycle.Binding b) => AbortReceiptBuilder(b)),
            ListModule.Filter(FuncConvert.FromFunc((SilsCallLifecycle.Binding b) => !next.works[b.targetWorkId].phaseValue.Equals(Phase.Going)), plan.AbortBindings));
        SilsCallLifecycle.CommitResult committed = SilsCallLifecycle.commit(plan, started, resets, aborted);

        // The call receipts the outputs read: the entry of the caller's current execution.
        FSharpMap<string, SilsCallReceipt> receipts = state.CallReceipts;
        foreach (SilsCallPlan c in program.Calls)
        {
            WorkRuntimeState caller = next.works[c.Caller];
            FSharpOption<SilsCallLifecycle.Entry> entry = ListModule.TryFind(FuncConvert.FromFunc((SilsCallLifecycle.Entry e) => string.Equals(e.request2.callId, c.Id) && e.request2.callerExecId == caller.execIdValue), committed.EntryList);
            receipts = entry == null
                ? receipts.Add(c.Id, new SilsCallReceipt(c.Id, c.Caller, c.Target, "Unissued", caller.execIdValue, 0))
                : receipts.Add(c.Id, new SilsCallReceipt(c.Id, c.Caller, c.Target, SilsCallLifecycle.phaseName(entry.Value.phase), caller.execIdValue, entry.Value.binding3 == null ? 0 : entry.Value.binding3.Value.targetExecId));
        }
        FSharpRef<FSharpMap<string, SilsCallReceipt>> nextCalls = new FSharpRef<FSharpMap<string, SilsCallReceipt>>(receipts);
        FSharpMap<string, Tuple<long, int>> startTimes = state.StartTimes;
        foreach (IrWork w in ir.Works)
        {
            WorkRuntimeState after = next.works[w.Id];
            if (after.execIdValue != prepared.works[w.Id].execIdValue)
                startTimes = startTimes.Add(w.Id, Tuple.Create(scan, after.execIdValue));
        }
        FSharpOption<SilsCallLifecycle.State> lifecycleState = FSharpOption<SilsCallLifecycle.State>.Some(committed.FinalState);
        SilsControlState nextState = new SilsControlState(next, receipts, sensedMap, startTimes, state.OutputValues, state.WriterMap, lifecycleState, committed.EventList, committed.ReceiptList);

        FSharpOption<string> fault = null;
        foreach (IrWork w in ir.Works)
        {
            FSharpOption<string> tripped = WatchdogChecker(program, nextState, globalGate, scan + 1L, w);
            if (tripped != null) { fault = FSharpOption<string>.Some("SILS_EWATCHDOG: " + tripped.Value); break; }
        }
        if (fault == null)
        {
            FSharpOption<string> interrupted = ListModule.TryPick(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> e) => InterruptedOwnerReason(e)), MapModule.ToList(committed.FinalState.entries));
            if (interrupted != null) fault = FSharpOption<string>.Some("SILS_ELIFECYCLE: " + interrupted.Value);
        }

        FSharpMap<string, ScalarValue> outEnv = SilsControl.environment(program, next, inputs);
        FSharpMap<string, PlantValue> outputs = SafeOutputValues(program);
        FSharpMap<string, SilsWriter> writers = MapModule.Empty<string, SilsWriter>();
        foreach (IrWork w in ir.Works)
        {
            WorkRuntimeState s = next.works[w.Id];
            if (!s.outputIntentFlag) continue;
            FSharpOption<SilsWorkPlan> workPlan = MapModule.TryFind(w.Id, program.WorkPlans);
            FSharpOption<SilsCallPlan> call = SilsControl.FindCallForWork(program, nextState, nextCalls, w.Id);
            FSharpList<SilsOutputWrite> writes = ListModule.Append(workPlan == null ? FSharpList<SilsOutputWrite>.Empty : workPlan.Value.Outputs, call == null ? FSharpList<SilsOutputWrite>.Empty : call.Value.Outputs);
            SilsWriter writer = call == null
                ? new SilsWriter(w.Id, s.execIdValue, null, null)
                : new SilsWriter(w.Id, s.execIdValue, FSharpOption<string>.Some(call.Value.Id), FSharpOption<int>.Some(receipts[call.Value.Id].callerExecId));
            foreach (SilsOutputWrite write in writes)
            {
                if (writers.ContainsKey(write.Channel))
                {
                    if (fault == null) fault = FSharpOption<string>.Some("SILS_EWRITER_CONFLICT: " + write.Channel);
                    continue;
                }
                ScalarValue value = require(TypedInput.evaluateExecution(ir.LanguageVersion, outEnv, write.Expression));
                outputs = outputs.Add(write.Channel, SilsIrCompiler.plantValue(write.ValueType, value));
                writers = writers.Add(write.Channel, writer);
            }
        }
        nextState = new SilsControlState(next, receipts, sensedMap, startTimes, outputs, writers, lifecycleState, committed.EventList, committed.ReceiptList);
        return new SilsControlCommit(nextState, stepped.Item2, fault);
    }
}
