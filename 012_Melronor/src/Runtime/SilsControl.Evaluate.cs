using System;
using System.Collections.Generic;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsControl
    {
        /// <summary>
        /// The guard environment of one scan: every work's qualified id as its finished flag, IR
        /// observes and variables at their declared defaults, then each compiled SILS observe read
        /// from the plant input image (or from the finished flag of the work it names), with "nc"
        /// contacts inverted.
        /// </summary>
        internal static FSharpMap<string, ScalarValue> environment(SilsProgram program, ScanState kernel, SilsInputImage inputs)
        {
            FSharpMap<string, ScalarValue> env = MapModule.Empty<string, ScalarValue>();
            foreach (IrWork w in program.Ir.Works)
            {
                FSharpOption<WorkRuntimeState> s = MapModule.TryFind(w.Id, kernel.works);
                env = env.Add(w.QualifiedId, ScalarValue.NewBooleanValue(s != null && s.Value.phaseValue.IsFinish));
            }
            foreach (IrScopedObserve o in program.Ir.Observes)
                env = env.Add(o.QualifiedName, Operators.DefaultArg(o.Field.DefaultValue, ScalarValue.UnmeasuredValue));
            foreach (IrScopedVariable v in program.Ir.Variables)
                env = env.Add(v.QualifiedName, Operators.DefaultArg(v.Field.DefaultValue, ScalarValue.UnmeasuredValue));
            foreach (SilsObserve o in program.Observes)
            {
                bool raw;
                if (o.Input != null)
                    raw = SilsIrCompiler.test(inputs.plantValues, o.Input.Value);
                else if (o.WorkId != null)
                    raw = kernel.works[o.WorkId.Value].phaseValue.IsFinish;
                else
                    continue;
                env = env.Add(o.Name, ScalarValue.NewBooleanValue(raw != o.Invert));
            }
            return env;
        }

        /// <summary>
        /// Sensor completion of a work: every input test of its plan holds; a work a running or
        /// succeeded call drives must also see every input test of that call.
        /// </summary>
        internal static bool sensed(SilsProgram program, SilsControlState state, FSharpRef<FSharpMap<string, SilsCallReceipt>> calls, SilsInputImage inputs, IrWork w)
        {
            FSharpOption<SilsWorkPlan> plan = MapModule.TryFind(w.Id, program.WorkPlans);
            if (plan != null && !ListModule.ForAll(FuncConvert.FromFunc((SilsInputTest t) => SilsIrCompiler.test(inputs.plantValues, t)), plan.Value.Inputs))
                return false;
            FSharpOption<SilsCallPlan> call = FindCallForWork(program, state, calls, w.Id);
            return call == null || ListModule.ForAll(FuncConvert.FromFunc((SilsInputTest t) => SilsIrCompiler.test(inputs.plantValues, t)), call.Value.Inputs);
        }

        /// <summary>
        /// The receipt of every planned call, read from the caller's per-call arrays in the kernel:
        /// 0 is Unissued, 1 Running, 2 Succeeded, 3 Bypassed.
        /// </summary>
        internal static FSharpMap<string, SilsCallReceipt> callReceipts(SilsProgram program, ScanState kernel)
        {
            FSharpMap<string, SilsCallReceipt> receipts = MapModule.Empty<string, SilsCallReceipt>();
            FSharpMap<string, IrWork> byId = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((IrWork w) => Tuple.Create(w.Id, w)), program.Ir.Works));
            foreach (SilsCallPlan c in program.Calls)
            {
                WorkRuntimeState caller = kernel.works[c.Caller];
                int k = 0, index = -1;
                foreach (Tuple<IrCallSpec, string, FSharpList<int>> spec in CodegenEngine.resolveCallSpecs(program.Ir, byId[c.Caller]))
                {
                    if (string.Equals(spec.Item1.CallId, c.Id)) { index = k; break; }
                    k++;
                }
                if (index < 0 || index >= caller.callPhasesValues.Length)
                {
                    receipts = receipts.Add(c.Id, new SilsCallReceipt(c.Id, c.Caller, c.Target, "Unissued", 0, 0));
                    continue;
                }
                int phase = caller.callPhasesValues[index];
                string name = phase == 1 ? "Running" : phase == 2 ? "Succeeded" : phase == 3 ? "Bypassed" : "Unissued";
                receipts = receipts.Add(c.Id, new SilsCallReceipt(c.Id, c.Caller, c.Target, name, caller.callCommandExecIdValues[index], caller.callTargetExecIdValues[index]));
            }
            return receipts;
        }

        /// <summary>
        /// One control scan without a call lifecycle. Guards read the plant input image; a work
        /// completes once its duration has run and its sensor inputs hold; the entry work is booted
        /// once the gate opens. Every work holding output intent writes its plan's outputs (and the
        /// outputs of the call that drives it); every other output port falls back to its safe
        /// value. A watchdog trip or two writers on one channel is returned as the fault.
        /// </summary>
        public static SilsControlCommit evaluateObservedWithLatchResumes(
            FSharpOption<FSharpFunc<ControlRuntimeDecision, Microsoft.FSharp.Core.Unit>> observer,
            SilsProgram program, string runId, SilsControlState state, SilsInputImage inputs,
            FSharpMap<string, int> latchResumes, bool globalGate)
        {
            ScanState kernel = state.KernelState;
            long scan = kernel.scanIndex;
            FSharpMap<string, ScalarValue> env = environment(program, kernel, inputs);
            var calls = new FSharpRef<FSharpMap<string, SilsCallReceipt>>(state.CallReceipts);

            FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard =
                FuncConvert.FromFunc((IrWork w, bool fallback, FSharpOption<string> expr) => EvaluateGuard(observer, program, scan, env, w, fallback, expr));
            FSharpMap<string, bool> sensedMap = MapModule.OfList(ListModule.Map(
                FuncConvert.FromFunc((IrWork w) => Tuple.Create(w.Id, sensed(program, state, calls, inputs, w))), program.Ir.Works));
            FSharpSet<string> all = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((IrWork w) => w.Id), program.Ir.Works));
            FSharpSet<string> completion = new FSharpSet<string>(ListModule.Choose(
                FuncConvert.FromFunc((IrWork w) => sensedMap[w.Id] ? FSharpOption<string>.Some(w.Id) : null), program.Ir.Works));
            // A work may start only inside the active scope (passive systems always), and not while
            // a peer holds its system instance.
            FSharpSet<string> executable = new FSharpSet<string>(ListModule.Choose(
                FuncConvert.FromFunc((IrWork w) => (w.SystemKind.Equals(SystemKind.PassiveSystem) || program.ActiveScope.Contains(w.Id)) && !HasConflictingPeer(program, state, w)
                    ? FSharpOption<string>.Some(w.Id) : null), program.Ir.Works));
            FSharpMap<string, int> durations = MapModule.Map(FuncConvert.FromFunc((string _, SilsWorkPlan p) => p.OwnDurationMs), program.WorkPlans);
            var settings = new MilsScanSettings(guard, durations, completion, all, executable, SetModule.Empty<string>());

            // The entry work is booted once, on the first scan the gate is open.
            bool boot = globalGate && kernel.originBootStage == 0 && kernel.works.ContainsKey(program.EntryWorkId);
            FSharpSet<string> starts = boot ? SetModule.Singleton(program.EntryWorkId) : SetModule.Empty<string>();
            Tuple<ScanState, ScanSnapshot> stepped = RuntimeEngine.stepScanCore(true, FSharpOption<MilsScanSettings>.Some(settings), observer, program.Ir, kernel, starts, SetModule.Empty<string>(), latchResumes, false, globalGate);
            ScanState next = stepped.Item1;
            if (boot && next.works[program.EntryWorkId].execIdValue != kernel.works[program.EntryWorkId].execIdValue)
                next = new ScanState(next.scanIndex, next.eligClock, next.timeMs, next.exitCount, next.nextTokenId, next.works, next.edgeConsumed, next.mergedSubRoots, next.batchSubRoots, next.traceDroppedRoots, next.traceExitedRoots, next.traceScrappedRoots,
                    next.tokenFields, next.workTokenFields, next.workTokenOwned, next.workWriteMask, next.forkWrites, next.heteroViolations, 1);

            FSharpMap<string, SilsCallReceipt> receipts = callReceipts(program, next);
            var nextCalls = new FSharpRef<FSharpMap<string, SilsCallReceipt>>(receipts);
            FSharpMap<string, Tuple<long, int>> startTimes = state.StartTimes;
            foreach (IrWork w in program.Ir.Works)
            {
                WorkRuntimeState after = next.works[w.Id];
                if (after.execIdValue != kernel.works[w.Id].execIdValue)
                    startTimes = startTimes.Add(w.Id, Tuple.Create(scan, after.execIdValue));
            }
            var nextState = new SilsControlState(next, receipts, sensedMap, startTimes, state.OutputValues, state.WriterMap, state.LifecycleState, state.LifecycleEventList, state.LifecycleReceiptList);

            FSharpOption<string> fault = null;
            foreach (IrWork w in program.Ir.Works)
            {
                FSharpOption<string> tripped = SilsLifecycleControl.WatchdogChecker(program, nextState, globalGate, scan + 1L, w);
                if (tripped != null) { fault = FSharpOption<string>.Some("SILS_EWATCHDOG: " + tripped.Value); break; }
            }

            // Outputs after the scan: writers in declaration order; a second writer on a channel
            // is a fault.
            FSharpMap<string, ScalarValue> outEnv = environment(program, next, inputs);
            FSharpMap<string, PlantValue> outputs = safe(program);
            FSharpMap<string, SilsWriter> writers = MapModule.Empty<string, SilsWriter>();
            foreach (IrWork w in program.Ir.Works)
            {
                WorkRuntimeState s = next.works[w.Id];
                if (!s.outputIntentFlag) continue;
                FSharpOption<SilsWorkPlan> plan = MapModule.TryFind(w.Id, program.WorkPlans);
                FSharpOption<SilsCallPlan> call = FindCallForWork(program, nextState, nextCalls, w.Id);
                FSharpList<SilsOutputWrite> writes = ListModule.Append(plan == null ? FSharpList<SilsOutputWrite>.Empty : plan.Value.Outputs, call == null ? FSharpList<SilsOutputWrite>.Empty : call.Value.Outputs);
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
                    ScalarValue value = require(TypedInput.evaluateExecution(program.Ir.LanguageVersion, outEnv, write.Expression));
                    outputs = outputs.Add(write.Channel, SilsIrCompiler.plantValue(write.ValueType, value));
                    writers = writers.Add(write.Channel, writer);
                }
            }
            nextState = new SilsControlState(next, receipts, sensedMap, startTimes, outputs, writers, state.LifecycleState, state.LifecycleEventList, FSharpList<SilsCallLifecycle.CommandReceipt>.Empty);
            return new SilsControlCommit(nextState, stepped.Item2, fault);
        }

        internal sealed partial class GuardEvaluator
        {
            public override bool Invoke(Microsoft.FSharp.Core.Unit _) => SilsIrCompiler.guard(program, env, w, fallback, expr);
        }

        internal sealed partial class InterlockExpressionCheck
        {
            public override bool Invoke(ScalarExpression e) => require(TypedInput.evaluateExecutionGuard(program.Ir.LanguageVersion, env, e));
        }
    }
}
