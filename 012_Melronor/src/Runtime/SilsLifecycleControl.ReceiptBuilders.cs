/*
 * Builds the requests, receipts, commands and device observations that the call lifecycle consumes
 * each scan, from kernel work states, the previous lifecycle state and guard results. A request is
 * built only for a caller with a positive execId, and before it is issued it must pass a stricter
 * gate that also checks the caller's execution and the target's phase. Result receipts report a
 * bypass when the target's skip guard holds before issue, and otherwise defer to
 * `BuildResultReceipt` for success or failure. Started receipts come from comparing the target's
 * execId between the current and the next scan state, and ack commands follow terminal entries not
 * yet acknowledged.
 */
using System;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsLifecycleControl
{
    /// <summary>
    /// A caller with a non-positive execId gets no request; otherwise its state is passed on so the
    /// request records the caller's execution.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.Request> RequestBuilder(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, SilsControlState s, bool globalGate, long scan, SilsCallLifecycle.State previous, FSharpMap<string, ScalarValue> env, FSharpMap<string, IrWork> byId, SilsCallPlan c)
    {
        WorkRuntimeState parent = s.KernelState.works[c.Caller];
        return parent.execIdValue <= 0 ? null : BuildRequest(observer, p, s, globalGate, scan, previous, env, byId, c, parent, null);
    }

    /// <summary>
    /// Issue gate: in addition to the readiness checks of `BuildRequest`, the caller must still be
    /// on the execution recorded in the request, the target must be Ready and the target's When
    /// guard must hold. `ListModule.Find` and the `byId` indexers throw if the call or its works
    /// are unknown.
    /// </summary>
    internal static bool RequestGateEvaluator(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, SilsControlState s, bool globalGate, long scan, SilsCallLifecycle.State previous, FSharpMap<string, ScalarValue> env, FSharpMap<string, IrWork> byId, SilsCallLifecycle.Request r)
    {
        SilsCallPlan c = ListModule.Find(FuncConvert.FromFunc((SilsCallPlan x) => string.Equals(x.Id, r.callId)), p.Calls);
        IrWork parent = byId[c.Caller];
        IrWork target = byId[c.Target];
        return globalGate && s.KernelState.works[c.Caller].phaseValue.Equals(Phase.Going)
            && s.KernelState.works[c.Caller].execIdValue == r.callerExecId && PredecessorsSatisfied(p, s, previous, c)
            && s.KernelState.works[c.Target].phaseValue.Equals(Phase.Ready)
            && !GuardWork(observer, p, scan, env, target, false, target.SkipWhenExpr) && WorkGuardSatisfied(observer, p, scan, env, parent)
            && ExpressionHolds(p, env, c.When) && ExpressionHolds(p, env, c.While) && CallInterlocksClear(p, env, c)
            && GuardWork(observer, p, scan, env, target, true, target.WhenExpr) && WorkGuardSatisfied(observer, p, scan, env, target);
    }

    /// <summary>
    /// Only bound, Running entries without a cancel request are evaluated; all other entries yield
    /// None.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.ResultReceipt> ResultReceiptBuilder(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, SilsControlState s, FSharpOption<string> terminalCause, long scan, FSharpMap<string, ScalarValue> env, FSharpMap<string, IrWork> byId, Tuple<string, SilsCallLifecycle.Entry> entry) =>
        entry.Item2.binding3 is { } binding && entry.Item2.phase.Equals(SilsCallLifecycle.Phase.Running) && !entry.Item2.cancelRequested
            ? BuildResultReceipt(observer, p, s, terminalCause, scan, env, byId, entry.Item2, binding.Value, null) : null;

    /// <summary>
    /// Reports a pre-issue bypass: the entry must be absent or Unissued, the caller Going with its
    /// predecessors settled, all guards met, and the target's SkipWhen guard true. The bypass
    /// receipt carries no binding and its final flag is false.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.ResultReceipt> ResultReceiptForRequest(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, string runId, SilsControlState s, bool globalGate, long scan, SilsCallLifecycle.State previous, FSharpMap<string, ScalarValue> env, FSharpMap<string, IrWork> byId, SilsCallLifecycle.Request request)
    {
        SilsCallPlan c = ListModule.Find(FuncConvert.FromFunc((SilsCallPlan x) => string.Equals(x.Id, request.callId)), p.Calls);
        IrWork parent = byId[c.Caller];
        // This key looks up the entry for the request in `previous.entries`.
        string callExecId = SilsCallLifecycle.callExecId(runId, request);
        if ((MapModule.TryFind(callExecId, previous.entries) is not { } e0 || e0.Value.phase.Equals(SilsCallLifecycle.Phase.Unissued)) && globalGate
            && s.KernelState.works[c.Caller].phaseValue.Equals(Phase.Going) && PredecessorsSatisfied(p, s, previous, c)
            && WorkGuardSatisfied(observer, p, scan, env, parent) && ExpressionHolds(p, env, c.When) && ExpressionHolds(p, env, c.While) && CallInterlocksClear(p, env, c)
            && GuardWork(observer, p, scan, env, byId[c.Target], true, byId[c.Target].WhenExpr) && WorkGuardSatisfied(observer, p, scan, env, byId[c.Target])
            && GuardWork(observer, p, scan, env, byId[c.Target], false, byId[c.Target].SkipWhenExpr))
            return FSharpOption<SilsCallLifecycle.ResultReceipt>.Some(new SilsCallLifecycle.ResultReceipt(callExecId, null, SilsCallLifecycle.ResultKind.Bypass, "EXPLICIT_DECLARED_TARGET_SKIP", false));
        return null;
    }

    /// <summary>
    /// Emits an AckResult command once per terminal entry that has no ack requested yet. The
    /// command id is "parent-receipt/" plus the call exec id, and it includes the target execId
    /// only when the entry is bound.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.Command> AckCommandBuilder(Tuple<string, SilsCallLifecycle.Entry> tupledArg, string runId)
    {
        var (_, e) = tupledArg;
        return SilsCallLifecycle.isTerminal(e.phase) && !e.ackRequested
            ? FSharpOption<SilsCallLifecycle.Command>.Some(new SilsCallLifecycle.Command(
                "parent-receipt/" + e.callExecId4, runId, e.callExecId4, e.request2.deviceEpoch,
                e.binding3 is null ? null : FSharpOption<int>.Some(e.binding3.Value.targetExecId), e.resetAt, SilsCallLifecycle.CommandKind.AckResult))
            : null;
    }

    internal static Tuple<string, SilsCallLifecycle.DeviceObservation> DeviceObservationMapper(SilsProgram p, SilsControlState s, FSharpMap<string, PlantSnapshot> devices, SilsCallLifecycle.State previous, Tuple<string, FSharpList<IrWork>> device) =>
        new Tuple<string, SilsCallLifecycle.DeviceObservation>(device.Item1, ObserveDevice(p, s, devices, previous, device.Item1, device.Item2));

    /// <summary>
    /// A call is settled for the caller's current execution when some entry for that call and
    /// execId has succeeded or been bypassed and has its ack requested. This is the rule
    /// `PredecessorsSatisfied` applies, checked here against the plan's current state.
    /// </summary>
    internal static bool CallSettledPredicate(SilsCallLifecycle.Plan plan, WorkRuntimeState cur, SilsCallPlan c) =>
        ListModule.Exists(FuncConvert.FromFunc((SilsCallLifecycle.Entry e) => string.Equals(e.request2.callId, c.Id) && e.request2.callerExecId == cur.execIdValue && IsSucceededOrBypassed(e) && e.ackRequested),
            ListModule.Map(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> entry) => entry.Item2), MapModule.ToList(plan.CurrentState.entries)));

    /// <summary>
    /// True when the reset entry targets this work and is bound to the work's current execution.
    /// </summary>
    internal static bool WorkBindingTokenPredicate(IrWork w, WorkRuntimeState cur, SilsCallLifecycle.Entry e) =>
        e.isReset && string.Equals(e.request2.targetWorkId, w.Id) && e.binding3 is { } bound && bound.Value.targetExecId == cur.execIdValue;

    /// <summary>
    /// Only reset entries contribute a work id; `BoundEntryCallIdOption` applies the same filter to
    /// call ids.
    /// </summary>
    internal static FSharpOption<string> BoundEntryWorkIdOption(Tuple<string, SilsCallLifecycle.Entry> entry) =>
        entry.Item2.isReset ? FSharpOption<string>.Some(entry.Item2.request2.targetWorkId) : null;

    internal static FSharpOption<string> BoundEntryCallIdOption(Tuple<string, SilsCallLifecycle.Entry> entry) =>
        entry.Item2.isReset ? FSharpOption<string>.Some(entry.Item2.request2.callId) : null;

    /// <summary>
    /// The target counts as started when its execId changes between `s` and `next`. Example: a move
    /// from 4 to 5 yields a binding with targetExecId 5, while an unchanged execId yields None.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.StartedReceipt> StartedReceiptBuilder(string runId, SilsControlState s, ScanState next, SilsCallLifecycle.Entry e)
    {
        WorkRuntimeState before = s.KernelState.works[e.request2.targetWorkId];
        WorkRuntimeState after = next.works[e.request2.targetWorkId];
        return after.execIdValue != before.execIdValue
            ? FSharpOption<SilsCallLifecycle.StartedReceipt>.Some(new SilsCallLifecycle.StartedReceipt(new SilsCallLifecycle.Binding(runId, e.callExecId4, e.request2.deviceId4, e.request2.deviceEpoch, e.request2.targetWorkId, after.execIdValue)))
            : null;
    }

    /// <summary>
    /// Reset receipts and abort receipts are both built with their two flags set to true.
    /// </summary>
    internal static SilsCallLifecycle.ResetReceipt ResetReceiptBuilder(SilsCallLifecycle.Binding b) => new SilsCallLifecycle.ResetReceipt(b, true, true);

    internal static SilsCallLifecycle.AbortReceipt AbortReceiptBuilder(SilsCallLifecycle.Binding b) => new SilsCallLifecycle.AbortReceipt(b, true, true);
}
