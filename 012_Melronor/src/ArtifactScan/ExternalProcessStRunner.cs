using System;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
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

    internal JsonObject sendAndRecv(JsonObject req) {
        proc.StandardInput.WriteLine(req.ToJsonString());
        proc.StandardInput.Flush();
        // Exactly one response line is read per request, so requests and replies must stay
        // strictly paired.
        var line = proc.StandardOutput.ReadLine();
        // A null line means the process closed its output; its error stream is drained into the
        // exception text.
        if (line == null) {
            var stderr = proc.StandardError.ReadToEnd();
            throw new InvalidOperationException($"EXTERNAL_IEC_RUNNER_EOF: {stderr}");
        }
        return JsonNode.Parse(line)!.AsObject();
    }
}

} // namespace Melronor.ArtifactScan
