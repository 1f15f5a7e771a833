using System;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Rt;
using Melronor.Runtime;
using Melronor.Ir;

namespace Melronor.ArtifactScan {
/// <summary>
/// Drives an external structured-text controller process, exchanging one JSON object per line over
/// its standard input and output; state is held locally and replaced only when a prepared scan is
/// committed.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public class ExternalProcessStRunner : IArtifactScanRunner, IDisposable {
    internal string programName;
    internal Process proc;
    internal FSharpMap<string, ScalarValue> curState;
    internal FSharpMap<string, ScalarValue> pendingInputs;
    internal long scanIdx;
    internal bool disposed;
    private Task<string> stderrDrain;

    /// <summary>
    /// Wraps a started runner process whose program has been loaded; initialState gives every
    /// variable the process exchanges, with its declared type.
    /// </summary>
    internal ExternalProcessStRunner(string programName, Process proc, FSharpMap<string, ScalarValue> initialState) {
        this.programName = programName;
        this.proc = proc;
        curState = initialState;
        pendingInputs = MapModule.Empty<string, ScalarValue>();
        scanIdx = 0L;
        disposed = false;
    }

    void IDisposable.Dispose() {
        if (disposed) return;
        disposed = true;
        try {
            if (!proc.HasExited) {
                // Asks the process to exit on its own before resorting to a kill, waiting at most
                // 500 ms.
                proc.StandardInput.WriteLine("{\"op\":\"quit\"}");
                proc.StandardInput.Flush();
                if (!proc.WaitForExit(500)) proc.Kill(true);
            }
        } catch (Exception) { /* best-effort cleanup */ }
        // Runs even when the quit exchange throws, so the process handle is always released; the
        // disposed flag makes a second call a no-op.
        proc.Dispose();
    }

    string IArtifactScanRunner.ProgramName => programName;
    string IArtifactScanRunner.BackendKind => "EXTERNAL_IEC_ST";
    int IArtifactScanRunner.UsesModelStep => 0;

    FSharpMap<string, ScalarValue> IArtifactScanRunner.ReadState() => curState;

    FSharpMap<string, ScalarValue> IArtifactScanRunner.CommitPreparedScan(PreparedArtifactScan prep) {
        curState = prep.candidateState;
        // The scan index advances once per committed scan, after the candidate state is adopted.
        scanIdx++;
        return curState;
    }

    /// <summary>
    /// Inputs are held until the next scan request; only names the process reported in its state
    /// can be set, and a later value for the same name replaces an earlier one.
    /// </summary>
    void IArtifactScanRunner.SetInputs(FSharpMap<string, ScalarValue> inputs) {
        foreach (var kv in inputs) {
            if (!curState.ContainsKey(kv.Key))
                throw new InvalidOperationException($"ARTIFACT_SCAN_INPUT_UNKNOWN: Symbol {kv.Key} is not declared");
            pendingInputs = pendingInputs.Add(kv.Key, kv.Value);
        }
    }

    /// <summary>
    /// Sends one {"op":"scan"} request with the pending inputs and reads back the process state;
    /// the state replaces the local one only when the prepared scan is committed. A "fault" text
    /// in the reply becomes the scan's fault and leaves the candidate equal to the current state.
    /// </summary>
    PreparedArtifactScan IArtifactScanRunner.PrepareScan() {
        var inputs = new JsonObject();
        foreach (var kv in pendingInputs) inputs[kv.Key] = ArtifactTraceProjector.scalarToJsonNode(FSharpOption<ScalarValue>.Some(kv.Value));
        var req = new JsonObject { ["op"] = "scan", ["scan"] = scanIdx, ["inputs"] = inputs };
        JsonObject resp = sendAndRecv(req);
        pendingInputs = MapModule.Empty<string, ScalarValue>();
        FSharpOption<ArtifactScanFault> fault = resp["fault"] is JsonNode f && f.GetValueKind() == JsonValueKind.String
            ? FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewXmlStructureFault(f.GetValue<string>())) : null;
        var candidate = curState;
        var written = new System.Collections.Generic.List<string>();
        if (fault == null && resp["state"] is JsonObject st) {
            foreach (var kv in st) {
                FSharpOption<ScalarValue> prev = MapModule.TryFind(kv.Key, curState);
                if (prev == null || kv.Value == null) continue;
                ScalarValue v = prev.Value switch {
                    ScalarValue.BooleanValue => ScalarValue.NewBooleanValue(kv.Value.GetValue<bool>()),
                    ScalarValue.IntegerValue => ScalarValue.NewIntegerValue(kv.Value.GetValue<int>()),
                    ScalarValue.RealValue => ScalarValue.NewRealValue(kv.Value.GetValue<float>()),
                    ScalarValue.LRealValue => ScalarValue.NewLRealValue(kv.Value.GetValue<double>()),
                    _ => ScalarValue.NewStringValue(kv.Value.GetValue<string>())
                };
                if (!v.Equals(prev.Value)) written.Add(kv.Key);
                candidate = candidate.Add(kv.Key, v);
            }
        }
        var trace = new ArtifactScanTrace(scanIdx, MapModule.Empty<int, ScalarValue>(), SeqModule.ToList(written), fault);
        return new PreparedArtifactScan(scanIdx, candidate, trace);
    }

    internal JsonObject sendAndRecv(JsonObject req) {
        // The error stream is drained in the background so the process never blocks writing to it.
        stderrDrain ??= proc.StandardError.ReadToEndAsync();
        proc.StandardInput.WriteLine(req.ToJsonString());
        proc.StandardInput.Flush();
        // Exactly one response line is read per request, so requests and replies must stay
        // strictly paired.
        var line = proc.StandardOutput.ReadLine();
        // A null line means the process closed its output; its error stream is drained into the
        // exception text.
        if (line == null) {
            var stderr = stderrDrain.GetAwaiter().GetResult();
            throw new InvalidOperationException($"EXTERNAL_IEC_RUNNER_EOF: {stderr}");
        }
        return JsonNode.Parse(line)!.AsObject();
    }
}

} // namespace Melronor.ArtifactScan
