/*
 * Supplies the per-work and per-entry checks the lifecycle control runs each scan: reading
 * bindings and interruption reasons from lifecycle entries, spotting lost permits and watchdog
 * expiry, filtering edge groups, rewriting works, and clearing a bound target. Every check reads
 * the kernel's `works` map keyed by work Id and returns an option, a flag or a new value instead
 * of changing state. An option result of null is F# None, which means "nothing to report".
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
    /// Returns None when `id` has no entry in the plan's current state or the entry has no binding;
    /// otherwise it returns the bound target work id.
    /// </summary>
    internal static FSharpOption<string> BindingRunnerSelector(SilsCallLifecycle.Plan plan, string id) =>
        MapModule.TryFind(id, plan.CurrentState.entries) is { } e && e.Value.binding3 is { } b ? FSharpOption<string>.Some(b.Value.targetWorkId) : null;
    /// <summary>
    /// Only entries that are both Interrupted and marked `isReset` yield a reason, and the reason
    /// carries the entry's `callExecId4` after the prefix.
    /// </summary>
    internal static FSharpOption<string> InterruptedOwnerReason(Tuple<string, SilsCallLifecycle.Entry> entry) =>
        entry.Item2.phase.Equals(SilsCallLifecycle.Phase.Interrupted) && entry.Item2.isReset
            ? FSharpOption<string>.Some("CALL_OWNER_INTERRUPTED:" + entry.Item2.callExecId4) : null;
    /// <summary>
    /// A permit counts as lost only for a work that is Going or has its output intent set, is not
    /// in `suppressedTargets`, and fails its While or interlock guards. The suppression test comes
    /// before the guard call, so the observer never sees guard evaluations for suppressed works.
    /// </summary>
    internal static FSharpOption<string> PermitLostChecker(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, SilsProgram p, SilsControlState s, long scan, FSharpMap<string, ScalarValue> env, FSharpSet<string> suppressedTargets, IrWork w)
    {
        // The map indexer throws if `w.Id` has no kernel state, so every work passed in must
        // already be registered.
        WorkRuntimeState t = s.KernelState.works[w.Id];
        return (t.phaseValue.Equals(Phase.Going) || t.outputIntentFlag) && !suppressedTargets.Contains(w.Id) && !WorkGuardSatisfied(observer, p, scan, env, w) ? FSharpOption<string>.Some("PERMIT_LOST:" + w.Id) : null;
    }
    internal static FSharpOption<string> WatchdogChecker(SilsProgram p, SilsControlState s, bool globalGate, long scan, IrWork w)
    {
        WorkRuntimeState cur = s.KernelState.works[w.Id];
        // The start time must belong to the current execution: a recorded execId that differs from
        // `cur.execIdValue` means a restart and is ignored. The limit is the program-wide
        // WatchdogMs when set, else the work's own. Example: started at scan 100 with a limit of
        // 500, scan 150 gives 500, which is not over the limit, and scan 151 gives 510, which
        // fires.
        if (MapModule.TryFind(w.Id, s.StartTimes) is { } st && globalGate && cur.phaseValue.Equals(Phase.Going) && cur.execIdValue == st.Value.Item2 && (scan - st.Value.Item1) * 10 > Operators.DefaultArg(p.ExecutionOptions.WatchdogMs, w.ResolvedWatchdogMs))
            return FSharpOption<string>.Some("WATCHDOG:" + w.Id);
        return null;
    }

    internal static bool PassiveSystemPredicate(IrWork w) => w.SystemKind.Equals(SystemKind.PassiveSystem);

    /// <summary>
    /// Passive-system works qualify whatever the active scope holds; other works qualify only when
    /// listed in `p.ActiveScope`.
    /// </summary>
    internal static bool ActiveOrPassivePredicate(SilsProgram p, IrWork w) =>
        w.SystemKind.Equals(SystemKind.PassiveSystem) || p.ActiveScope.Contains(w.Id);

    /// <summary>
    /// Holds when every input test of the plan passes against the image's plant values; an empty
    /// `Inputs` list yields true.
    /// </summary>
    internal static bool WorkInputsCheck(SilsInputImage image, string key, SilsWorkPlan w)
    {
        FSharpMap<string, PlantValue> values = image.plantValues;
        return ListModule.ForAll(FuncConvert.FromFunc((SilsInputTest input) => SilsIrCompiler.test(values, input)), w.Inputs);
    }

    /// <summary>
    /// Copies the work with two changes: the watchdog takes the program-wide override when present,
    /// and each call binding whose CallId is not in `activeCallIds` is rebuilt with the field
    /// between Interlocks and SensingOpt set to None. Active bindings are kept as the same
    /// instances.
    /// </summary>
    internal static IrWork WorkRewriter(SilsProgram p, FSharpSet<string> activeCallIds, IrWork w) =>
        new IrWork(w.SourceName, w.Uid, w.Id, w.QualifiedId, w.DeclarationOrder, w.SystemName, w.SystemInstanceId, w.SystemKind, w.FlowName, w.IsOriginWork, w.InitialPhase, w.InitialFinished, w.DurationMs, w.SensingMs,
            Operators.DefaultArg(p.ExecutionOptions.WatchdogMs, w.ResolvedWatchdogMs), w.ActionPolicy, w.SensingPolicy, w.WhenExpr, w.SkipWhenExpr, w.WhileExpr, w.Interlocks, w.TokenOps, w.Calls,
            ListModule.Map(FuncConvert.FromFunc((IrCallSpec cb) => activeCallIds.Contains(cb.CallId)
                ? cb
                : new IrCallSpec(cb.CallId, cb.CallIndex, cb.CallerWorkId, cb.RawTargetRef, cb.TargetWorkId, cb.TargetSystemName, cb.TargetApiNameOpt, cb.ObserveExprOpt, cb.ObserveWorkIdOpt, cb.ExecutionUnsupportedReasons, cb.PredecessorCallIds, cb.PredecessorCallIndices, cb.ReuseCompleted, cb.WhenExpr, cb.WhileExpr, cb.Interlocks, null, cb.SensingOpt, cb.ContactOpt, cb.IoSpecs, cb.SensorInputAddressOpt, cb.ActuatorOutputAddressOpt)), w.CallBindings),
            w.IoSpecs, w.MintedIds);

    /// <summary>
    /// Explicit reset groups are blocked by protected targets, and all other groups by suppressed
    /// marriage targets.
    /// </summary>
    internal static bool EdgeGroupPredicate(SilsProgram p, SilsControlState s, FSharpSet<string> suppressedMarriageTargets, FSharpSet<string> protectedTargets, IrEdgeGroup e)
    {
        bool targetsAllowed = e.IsExplicitReset
            ? !ListModule.Exists(FuncConvert.FromFunc((EndpointItem t) => protectedTargets.Contains(t.Ref)), e.Targets)
            : !ListModule.Exists(FuncConvert.FromFunc((EndpointItem t) => suppressedMarriageTargets.Contains(t.Ref)), e.Targets);
        if (!targetsAllowed) return false;
        // A group is also blocked when any source is a production terminal work that currently
        // holds a token (`tokenRootIdValue > 0`). Without a production configuration this check
        // passes.
        bool productionClear = p.Production is not { } production
            || !ListModule.Exists(FuncConvert.FromFunc((EndpointItem source) => ListModule.Exists(FuncConvert.FromFunc((SilsProductionBinding b) =>
                string.Equals(b.TerminalWorkId, source.Ref) && s.KernelState.works[source.Ref].tokenRootIdValue > 0), production.Value.Bindings)), e.Sources);
        if (!productionClear) return false;
        // The same token test is repeated for assembly-production terminals.
        return p.AssemblyProduction is not { } assembly
            || !ListModule.Exists(FuncConvert.FromFunc((EndpointItem source) => ListModule.Exists(FuncConvert.FromFunc((SilsAssemblyProductBinding a) =>
                string.Equals(a.TerminalWorkId, source.Ref) && s.KernelState.works[source.Ref].tokenRootIdValue > 0), assembly.Value.Assemblies)), e.Sources);
    }

    /// <summary>
    /// Fold step that returns a target's kernel state to Ready after its binding is cleared.
    /// </summary>
    internal static ScanState ClearBindingFold(ScanState state, SilsCallLifecycle.Binding binding)
    {
        WorkRuntimeState cur = state.works[binding.targetWorkId];
        // The target must still be on the bound execution and hold no token; anything else aborts
        // the whole fold through the exception from `Fail`.
        if (cur.execIdValue != binding.targetExecId || cur.tokenRootIdValue != 0)
            return Fail<ScanState>("SILS_LIFECYCLE_CLEAR_IDENTITY", "Exact token-free execution required");
        // Keeps the execution ids, the token ids and the per-call and sensing arrays, and resets
        // phase, flags and counters.
        WorkRuntimeState cleared = new WorkRuntimeState(Phase.Ready, false, 0, cur.execIdValue, cur.prevExecIdValue, false, cur.tokenRootIdValue, cur.tokenSpecIdValue, false, false, false, false, 0, -1, false, 0d,
            cur.senseFlagsValue, cur.senseTonMsValue, cur.senseExecPrevValue, cur.callPhasesValues, cur.callTargetExecIdValues, cur.callCommandExecIdValues, cur.callSenseFlagValues, cur.callSenseTonMsValues, cur.callSenseExecPrevValues,
            false, 0, false, false, false, false, 0);
        // Only the `works` map changes; `Add` replaces the existing entry for the target, and
        // every other ScanState field is carried over.
        return new ScanState(state.scanIndex, state.eligClock, state.timeMs, state.exitCount, state.nextTokenId, state.works.Add(binding.targetWorkId, cleared),
            state.edgeConsumed, state.mergedSubRoots, state.batchSubRoots, state.traceDroppedRoots, state.traceExitedRoots, state.traceScrappedRoots,
            state.tokenFields, state.workTokenFields, state.workTokenOwned, state.workWriteMask, state.forkWrites, state.heteroViolations, state.originBootStage);
    }

    /// <summary>
    /// Any phase other than Going or Finish is reported as "Ready".
    /// </summary>
    internal static string PhaseNameSelector(string key, WorkRuntimeState w) =>
        w.phaseValue.IsGoing ? "Going" : w.phaseValue.IsFinish ? "Finish" : "Ready";
}
