/*
 * Holds the shared helpers behind the lifecycle builders: raising failures, evaluating work and
 * call guards through the control observer, observing devices from plant snapshots, finding
 * lifecycle entries, and building call requests and result receipts. Requests and receipts check
 * the same chain: global gate, caller phase, predecessors succeeded and acknowledged, caller and
 * target guards, and the call's When, While and interlocks. Entry lookups match on call id
 * together with the caller's current execId, so entries from an earlier caller execution are
 * ignored.
 */
using System;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>Scan-ready exact call lifecycle vocabulary.</summary>
public static partial class SilsLifecycleControl
{
    /// <summary>
    /// Always throws; the generic return type lets callers use it in expression positions such as
    /// ternaries and return statements.
    /// </summary>
    internal static T Fail<T>(string code, string text) =>
        throw new InvalidOperationException($"{code}: {text}");

    /// <summary>
    /// Unwraps an Ok result, otherwise throws with the error's Code, Reference and Message.
    /// </summary>
    internal static T require<T>(FSharpResult<T, TypedInputError> result) =>
        result.IsOk
            ? result.ResultValue
            : throw new InvalidOperationException($"{result.ErrorValue.Code}: {result.ErrorValue.Reference} {result.ErrorValue.Message}");

    /// <summary>
    /// Every output port must carry a SafeValue, because `.Value` is read without a check.
    /// </summary>
    internal static FSharpMap<string, PlantValue> SafeOutputValues(SilsProgram p) =>
        MapModule.Map(FuncConvert.FromFunc((string key, PlantPort port) => port.SafeValue.Value), p.OutputPorts);

    /// <summary>
    /// Evaluation is routed through `SilsControlObservation.guard`, which receives the expression
    /// and a thunk holding `fallback`, so the observer can record each guard decision.
    /// </summary>
    internal static bool GuardWork(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, long scan, FSharpMap<string, ScalarValue> env,
        IrWork w, bool fallback, FSharpOption<string> expression) =>
        SilsControlObservation.guard(observer, (int)scan, w.Id, expression, env, new WorkGateThunk(p, env, w, fallback, expression));

    /// <summary>
    /// Requires the work's While guard and then each effective interlock, with each interlock
    /// evaluated against the work paired with it. Short-circuiting skips the interlocks when While
    /// fails, and an empty interlock list passes.
    /// </summary>
    internal static bool WorkGuardSatisfied(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, long scan, FSharpMap<string, ScalarValue> env, IrWork w) =>
        GuardWork(observer, p, scan, env, w, true, w.WhileExpr)
        && ListModule.ForAll(FuncConvert.FromFunc((Tuple<IrWork, IrInterlockSpec> interlock) => GuardWork(observer, p, scan, env, interlock.Item1, true, FSharpOption<string>.Some(interlock.Item2.Expr))), IrSafetyInterlock.effectiveWorkInterlocks(p.Ir, w));

    /// <summary>
    /// Every call interlock must hold; a call with no interlocks passes.
    /// </summary>
    internal static bool CallInterlocksClear(SilsProgram p, FSharpMap<string, ScalarValue> env, SilsCallPlan c) =>
        ListModule.ForAll(new ScalarExpressionPredicate(p, env), c.Interlocks);

    internal static SilsCallLifecycle.DeviceObservation ObserveDevice(SilsProgram p, SilsControlState s, FSharpMap<string, PlantSnapshot> devices, SilsCallLifecycle.State previous, string deviceId, FSharpList<IrWork> works)
    {
        // `works` must be non-empty; only the first work's system name selects the plant models.
        var system = works.Head.SystemName;
        var models = ListModule.Filter(FuncConvert.FromFunc((PlantProgram model) => ListModule.Exists(FuncConvert.FromFunc((PlantPort port) => port.Direction.Equals(PlantPortDirection.ActuatorInput) && string.Equals(port.Owner, system)), model.Ports)), p.Plants);
        // An empty model list has a null TailOrNull, so a system with no actuator-input port in
        // any plant is rejected.
        if (models.TailOrNull is null) throw new InvalidOperationException("SILS_ELIFECYCLE_DEVICE: " + "No physical actuator owner for " + system);
        // The device binding is the first reset entry bound to this device whose target is still
        // on the bound execution; it is None if there is no such entry.
        FSharpOption<SilsCallLifecycle.Binding> binding = ListModule.TryPick(
            FuncConvert.FromFunc((SilsCallLifecycle.Entry entry) => entry.binding3 is { } bound && entry.isReset
                && string.Equals(bound.Value.deviceId2, deviceId) && s.KernelState.works[bound.Value.targetWorkId].execIdValue == bound.Value.targetExecId
                    ? bound : null),
            ListModule.Map(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> entry) => entry.Item2), MapModule.ToList(previous.entries)));
        // Settled requires every owning model to be at rest: each axis must be inactive with a
        // speed of at most 1e-9, each pneumatic must be stopped with no delay, no pending change
        // and travel finished in its valve direction, and each product on a conveyor must be
        // stopped.
        bool settled = ListModule.ForAll(FuncConvert.FromFunc((PlantProgram model) =>
        {
            // The indexer throws if a model's InstanceId has no snapshot.
            PlantSnapshot device = devices[model.InstanceId];
            return MapModule.ForAll(FuncConvert.FromFunc((string key, PlantAxisState axis) => System.Math.Abs(axis.Velocity) <= 1e-9 ? !axis.Active : false), device.Axes)
                && (device.Features is not { } features || ListModule.ForAll(FuncConvert.FromFunc((PlantPneumatic definition) =>
                {
                    PlantPneumaticState state = features.Value.Pneumatics[definition.Id];
                    // Example: a valve direction of 1 at position 40 of a 50 stroke is still
                    // extending, so the device is not settled.
                    return System.Math.Abs(state.Velocity) <= 1e-9 && state.DelayRemainingNs == 0
                        && state.PendingDirection == state.ValveDirection
                        && !(state.ValveDirection > 0 && state.Position < definition.Stroke)
                        && !(state.ValveDirection < 0 && state.Position > 0);
                }), model.Features.Value.Pneumatics)
                && MapModule.ForAll(FuncConvert.FromFunc((string key, PlantProductState product) => product.ConveyorId is null
                    || System.Math.Abs(product.Velocity) <= 1e-9), features.Value.Products));
        }), models);
        // Reports whether any of the device's works is Ready and whether every owned actuator
        // input shows its safe value. An applied output that is missing compares as None against
        // the port's safe value.
        return new(
            deviceId, 0L, binding,
            ListModule.Exists(FuncConvert.FromFunc((IrWork w) => s.KernelState.works[w.Id].phaseValue.Equals(Phase.Ready)), works),
            settled,
            ListModule.ForAll(FuncConvert.FromFunc((PlantProgram model) => ListModule.Filter(FuncConvert.FromFunc((PlantPort port) => port.Direction.Equals(PlantPortDirection.ActuatorInput) && string.Equals(port.Owner, system)), model.Ports).All(port =>
                LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(MapModule.TryFind(port.Channel, devices[model.InstanceId].AppliedOutputs), port.SafeValue))), models),
            true, settled);
    }

    /// <summary>
    /// Takes the first entry for this call on the caller's current execution, in the key order of
    /// `MapModule.ToList`.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.Entry> FindCallEntry(SilsControlState s, SilsCallLifecycle.State previous, SilsCallPlan call)
    {
        WorkRuntimeState parent = s.KernelState.works[call.Caller];
        return ListModule.TryFind(FuncConvert.FromFunc((SilsCallLifecycle.Entry e) => string.Equals(e.request2.callId, call.Id) && e.request2.callerExecId == parent.execIdValue),
            ListModule.Map(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> entry) => entry.Item2), MapModule.ToList(previous.entries)));
    }

    internal static bool IsSucceededOrBypassed(SilsCallLifecycle.Entry e) => e.phase.Equals(SilsCallLifecycle.Phase.Succeeded) || e.phase.Equals(SilsCallLifecycle.Phase.Bypassed);
    /// <summary>
    /// Every predecessor call needs an entry on the caller's current execution that succeeded or
    /// was bypassed and has its ack requested. A call with no predecessors passes, and an unknown
    /// predecessor id makes `Find` throw.
    /// </summary>
    internal static bool PredecessorsSatisfied(SilsProgram p, SilsControlState s, SilsCallLifecycle.State previous, SilsCallPlan call) =>
        ListModule.ForAll(FuncConvert.FromFunc((string id) =>
        {
            SilsCallPlan c = ListModule.Find(FuncConvert.FromFunc((SilsCallPlan x) => string.Equals(x.Id, id)), p.Calls);
            FSharpOption<SilsCallLifecycle.Entry> e = FindCallEntry(s, previous, c);
            return e is not null && IsSucceededOrBypassed(e.Value) && e.Value.ackRequested;
        }), call.Predecessors);

    /// <summary>
    /// Always returns Some; the readiness flag records whether the gates hold now. The final set
    /// gathers the target's mutex partners from both sides of each pair, so the pairs (A,B) and
    /// (C,A) with target A give {B, C}.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.Request> BuildRequest(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, SilsControlState s, bool globalGate, long scan,
        SilsCallLifecycle.State previous, FSharpMap<string, ScalarValue> env, FSharpMap<string, IrWork> byId, SilsCallPlan c, WorkRuntimeState parent, Unit _) =>
        FSharpOption<SilsCallLifecycle.Request>.Some(new SilsCallLifecycle.Request(
            c.Id, c.Caller, parent.execIdValue, c.Target, byId[c.Target].SystemInstanceId, 0L,
            globalGate && parent.phaseValue.Equals(Phase.Going)
                && PredecessorsSatisfied(p, s, previous, c)
                && WorkGuardSatisfied(observer, p, scan, env, byId[c.Caller])
                && ExpressionHolds(p, env, c.When) && ExpressionHolds(p, env, c.While) && CallInterlocksClear(p, env, c)
                && !GuardWork(observer, p, scan, env, byId[c.Target], false, byId[c.Target].SkipWhenExpr),
            new FSharpSet<string>(ListModule.Choose(FuncConvert.FromFunc((IrMutex m) => string.Equals(m.Left, c.Target) ? FSharpOption<string>.Some(m.Right) : string.Equals(m.Right, c.Target) ? FSharpOption<string>.Some(m.Left) : null), p.Ir.Mutexes))));

    /// <summary>
    /// Failure takes precedence over success: a terminal cause, or a permit lost on the caller's
    /// guards, While, interlocks or target guards, fails the call. The call's When and its
    /// predecessors are not rechecked once it is running.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.ResultReceipt> BuildResultReceipt(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, SilsControlState s, FSharpOption<string> terminalCause, long scan, FSharpMap<string, ScalarValue> env, FSharpMap<string, IrWork> byId, SilsCallLifecycle.Entry e, SilsCallLifecycle.Binding binding, Unit _)
    {
        WorkRuntimeState cur = s.KernelState.works[binding.targetWorkId];
        SilsCallPlan c = ListModule.Find(FuncConvert.FromFunc((SilsCallPlan x) => string.Equals(x.Id, e.request2.callId)), p.Calls);
        IrWork parent = byId[c.Caller];
        bool permitted = WorkGuardSatisfied(observer, p, scan, env, parent) && ExpressionHolds(p, env, c.While) && CallInterlocksClear(p, env, c) && WorkGuardSatisfied(observer, p, scan, env, byId[c.Target]);
        if (terminalCause is not null || !permitted)
            return FSharpOption<SilsCallLifecycle.ResultReceipt>.Some(new SilsCallLifecycle.ResultReceipt(e.callExecId4, e.binding3, SilsCallLifecycle.ResultKind.Failure, Operators.DefaultArg(terminalCause, "PERMIT_LOST"), true));
        // Success requires the target to be on the bound execution and in Finish without its
        // initial-finished flag, so a work that started out finished does not count.
        if (cur.execIdValue == binding.targetExecId && cur.phaseValue.Equals(Phase.Finish) && !cur.initialFinishedFlag)
            return FSharpOption<SilsCallLifecycle.ResultReceipt>.Some(new SilsCallLifecycle.ResultReceipt(e.callExecId4, e.binding3, SilsCallLifecycle.ResultKind.Success, "EXACT_QUALIFIED_TARGET_RESULT", true));
        // Returning None means the call is still running and has no result yet.
        return null;
    }

    /// <summary>
    /// Finds the reset entry in the current state that targets `id` and is bound to that work's
    /// current execution.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.Entry> FindEntryInState(SilsControlState s, SilsCallLifecycle.Plan plan, string id) =>
        ListModule.TryFind(FuncConvert.FromFunc((SilsCallLifecycle.Entry e) => e.isReset && string.Equals(e.request2.targetWorkId, id)
            && e.binding3 is { } bound && bound.Value.targetExecId == s.KernelState.works[id].execIdValue),
            ListModule.Map(FuncConvert.FromFunc((Tuple<string, SilsCallLifecycle.Entry> entry) => entry.Item2), MapModule.ToList(plan.CurrentState.entries)));
    /// <summary>
    /// Matches on target work alone, in planned entry order, whatever the entry's phase or binding.
    /// </summary>
    internal static FSharpOption<SilsCallLifecycle.Entry> FindEntryInPlan(SilsCallLifecycle.Plan plan, string id) => ListModule.TryFind(FuncConvert.FromFunc((SilsCallLifecycle.Entry e) => string.Equals(e.request2.targetWorkId, id)), plan.Entries2);
    internal static FSharpList<SilsCallLifecycle.Binding> FilterClearableBindings(SilsControlState s, FSharpList<SilsCallLifecycle.Binding> bindings) => ListModule.Filter(new BindingEligibilityFilter(s), bindings);
}
