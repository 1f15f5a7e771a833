// HostSerializers pieces that the serializers call and no file held (002-state): the RT
// measurement class, the RT shadow diagnostic, the EVDAZA preselect sidecar run and the guard-input
// matchers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSerializers
    {
        /// <summary>
        /// The zero-allocation gate's measurement class: FAIL when the measured thread allocated,
        /// INCONCLUSIVE when nothing was measured or a (process-wide) collection ran meanwhile,
        /// else PASS; with the reason code.
        /// </summary>
        internal static (string, string) classifyRtMeasurement(ZeroAllocGateReport g)
        {
            if (g.TotalScans <= 0)
                return ("INCONCLUSIVE", "NO_SCANS_MEASURED");
            if (g.AllocatedBytesDelta > 0L)
                return ("FAIL", "CURRENT_THREAD_ALLOCATED_BYTES");
            if (g.GcGen0Delta > 0 || g.GcGen1Delta > 0 || g.GcGen2Delta > 0)
                return ("INCONCLUSIVE", "PROCESS_GLOBAL_GC_DURING_MEASUREMENT");
            return ("PASS", "ZERO_ALLOCATION_MEASURED");
        }

        internal static string RtPhaseText(byte phase) => phase switch
        {
            1 => "Going",
            2 => "Finish",
            _ => "Ready",
        };

        /// <summary>
        /// Replays the run on the RT scan kernel and compares each work's phase with the IR trace,
        /// scan by scan, up to the first stimulus after scan 0 (the kernel only takes the scan-0
        /// reset). The hook, when given, sees each RT scan index.
        /// </summary>
        public static RtShadowDiagnosticReport evaluateRtShadowDiagnosticsWithStepHook(
            System.Threading.CancellationToken ct,
            FSharpOption<FSharpFunc<int, Unit>> stepHookOpt,
            ControlProjectIr ir,
            FSharpMap<string, int> initToks,
            FSharpMap<int, FSharpSet<string>> externalStimulus,
            FSharpList<Melronor.Runtime.ScanSnapshot> irTrace)
        {
            FSharpList<string> compared = FSharpList<string>.Cons("phase", FSharpList<string>.Empty);
            if (irTrace.IsEmpty)
                return new RtShadowDiagnosticReport("NOT_RUN", "NO_IR_TRACE", 0, compared, null);
            var resolved = Melronor.Runtime.RuntimeEngine.resolveStimulus(ir, externalStimulus);
            FSharpOption<string> resetTag = null;
            var m0 = MapModule.TryFind(0, resolved);
            if (m0 != null && !m0.Value.IsEmpty)
                resetTag = FSharpOption<string>.Some(SeqModule.Head(m0.Value));
            int limit = resolved.Select(kv => kv.Key).Where(k => k > 0).DefaultIfEmpty(int.MaxValue).Min();
            ExecPlan plan = RtEngine.compileIrToExecPlan(ir, initToks, resetTag, m0?.Value);
            RtScanKernel kernel = RtScanKernel.create(plan);
            int checkedScans = 0;
            foreach (Melronor.Runtime.ScanSnapshot snap in irTrace)
            {
                if (snap.Scan >= limit)
                    break;
                ct.ThrowIfCancellationRequested();
                kernel.stepScan();
                if (stepHookOpt != null)
                    stepHookOpt.Value.Invoke(snap.Scan);
                for (int w = 0; w < plan.workIds.Length; w++)
                {
                    FSharpOption<string> irPhase = MapModule.TryFind(plan.workIds[w], snap.Phases);
                    if (irPhase == null)
                        continue;
                    string rtPhase = RtPhaseText(kernel.ReadPhase(w));
                    if (!string.Equals(irPhase.Value, rtPhase, StringComparison.Ordinal))
                    {
                        var mismatch = new RtShadowMismatchRecord(snap.Scan, snap.TimeMs, "phase", plan.workIds[w], irPhase.Value, rtPhase);
                        return new RtShadowDiagnosticReport("FAIL", "PHASE_MISMATCH", checkedScans + 1, compared, FSharpOption<RtShadowMismatchRecord>.Some(mismatch));
                    }
                }
                checkedScans++;
            }
            return checkedScans == 0
                ? new RtShadowDiagnosticReport("NOT_RUN", "NO_COMPARABLE_SCAN", 0, compared, null)
                : new RtShadowDiagnosticReport("PASS", "PHASES_EQUAL", checkedScans, compared, null);
        }

        /// <summary>
        /// Runs the EVDAZA preselect sidecar (src/Melronor.Evdaza/melronor_evdaza_service.py,
        /// "preselect") with the request components on stdin and returns its execution JSON, under
        /// MELRONOR_EVDAZA_PYTHON when it is set, else python then python3. A missing or failing
        /// sidecar gives the FALLBACK_EXAMPLE status with the reason.
        /// </summary>
        public static string invokePythonEvdazaSidecarWithAllInputs(
            string repoRoot,
            FSharpOption<string> traceJsonOpt,
            FSharpOption<string> tagsJsonOpt,
            FSharpOption<string> coilRungsJsonOpt,
            FSharpOption<string> modeOpt)
        {
            string mode = modeOpt == null ? "preselect" : modeOpt.Value;
            FSharpOption<string> requestedHash = traceJsonOpt == null ? null : FSharpOption<string>.Some(computeSha256Hex(traceJsonOpt.Value));
            var request = new JsonObject();
            request["mode"] = JsonValue.Create(mode);
            if (traceJsonOpt != null)
                request["traceJson"] = JsonValue.Create(traceJsonOpt.Value);
            if (tagsJsonOpt != null)
                request["tagsJson"] = JsonValue.Create(tagsJsonOpt.Value);
            if (coilRungsJsonOpt != null)
                request["coilRungsJson"] = JsonValue.Create(coilRungsJsonOpt.Value);
            string scriptPath = Path.Combine(repoRoot, "src", "Melronor.Evdaza", "melronor_evdaza_service.py");
            string stdin = request.ToJsonString(jsonOptions);
            FSharpResult<JsonObject, string> run;
            // The interpreter the recovery worker is started with (MELRONOR_EVDAZA_PYTHON) runs
            // the one-shot mode too, when it is set.
            string python = Environment.GetEnvironmentVariable("MELRONOR_EVDAZA_PYTHON");
            if (!string.IsNullOrWhiteSpace(python))
            {
                run = HostProduction.CreateScriptRunner(scriptPath, stdin, python).Invoke(new[] { mode });
            }
            else if (!File.Exists(scriptPath))
            {
                run = FSharpResult<JsonObject, string>.NewError("SIDECAR_SCRIPT_NOT_FOUND");
            }
            else
            {
                run = HostProduction.CreateScriptRunner(scriptPath, stdin, "python").Invoke(new[] { mode });
                if (run.IsError)
                    run = HostProduction.CreateScriptRunner(scriptPath, stdin, "python3").Invoke(new[] { mode });
            }
            if (run.IsError)
            {
                var fallback = new JsonObject { ["status"] = "FALLBACK_EXAMPLE" };
                return BuildSidecarExecutionJson(traceJsonOpt, tagsJsonOpt, coilRungsJsonOpt, requestedHash, fallback.ToJsonString(), "FALLBACK_EXAMPLE", FSharpOption<string>.Some(run.ErrorValue), mode);
            }
            JsonObject output = run.ResultValue;
            string status = output["status"] is JsonValue s && s.TryGetValue<string>(out string st) ? st : "SIDECAR_BENCHMARK_COMPLETED";
            return BuildSidecarExecutionJson(traceJsonOpt, tagsJsonOpt, coilRungsJsonOpt, requestedHash, output.ToJsonString(), status, null, mode);
        }

        /// <summary>A scoped variable that is the guard input.</summary>
        internal sealed class ScopedVariableGuardMatch : FSharpFunc<IrScopedVariable, bool>
        {
            public GuardInputRecord input;

            internal ScopedVariableGuardMatch(GuardInputRecord input)
            {
                this.input = input;
            }

            public override bool Invoke(IrScopedVariable v) => string.Equals(v.QualifiedName, input.GuardName, StringComparison.Ordinal);
        }

        /// <summary>An observe read from hardware (no source expression) that is the guard input.</summary>
        internal sealed class UnaliasedObserveGuardMatch : FSharpFunc<IrScopedObserve, bool>
        {
            public ControlProjectIr ir;
            public GuardInputRecord input;

            internal UnaliasedObserveGuardMatch(ControlProjectIr ir, GuardInputRecord input)
            {
                this.ir = ir;
                this.input = input;
            }

            public override bool Invoke(IrScopedObserve o) =>
                o.Declaration.SourceExprOpt == null && string.Equals(o.QualifiedName, input.GuardName, StringComparison.Ordinal);
        }

        internal sealed partial class SecondArgClosure
        {
            public override FSharpFunc<string, string> Invoke(string arg) => new StringToStringWrapperC(Inner.Invoke(arg));
        }
    }
}
