using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.ArtifactScan;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;

namespace Melronor.Runtime
{
    public static partial class SilsArtifactExternalIec
    {
        static StudioArtifactSilsSummary summaryOf(string runId, string controllerKind, string targetLayer, string programName, string loadedSha, DsRtSilsRuntime.CompiledSilsRtBundle compiled, int usesModelStep, IrWork terminalWork, SilsArtifactClosedLoop.ArtifactLoopResult res, JsonObject receipt)
        {
            string verdict = receipt["verdict"] != null ? receipt["verdict"].GetValue<string>() : (res.Completed ? "PASS" : "FAIL");
            return new StudioArtifactSilsSummary(
                runId: runId,
                verdict: verdict,
                reasonCodeOpt: res.ReasonOpt,
                controllerKind: controllerKind,
                targetLayer: targetLayer,
                programName: programName,
                loadedArtifactSha256: loadedSha,
                ioBindingSha256: compiled.ioBindingSha256,
                usesModelStep: usesModelStep,
                stLdEquivalent: res.StLdEquivalent,
                totalScans: res.Scans,
                completed: res.Completed,
                terminalWorkId: terminalWork.Id,
                faultOpt: res.FaultOpt,
                receiptJson: receipt,
                finalSilsFrameJson: res.LastFrame != null ? FSharpOption<JsonObject>.Some(res.LastFrame) : null,
                finalMonitorFrameJson: null,
                sampledFramesJson: res.Frames,
                logLines: ListModule.OfSeq(res.Log));
        }

        /// <summary>
        /// Runs the prepared artifact bundle (its primary runner, and the secondary one in lockstep
        /// when LD equivalence is verified) in the closed loop against the plants and seals the
        /// receipt over the loaded artifact bytes.
        /// </summary>
        internal static StudioArtifactSilsSummary RunPreparedArtifactScan(
            string runId,
            string documentKey,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            bool verifyLdEquivalence,
            int captureFramesLimit,
            DsRtSilsRuntime.CompiledSilsRtBundle compiled,
            FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>> prepared)
        {
            PreparedStudioArtifactBundle bundle = prepared.ResultValue;
            IrWork entryWork = SilsArtifactClosedLoop.ResolveWork(compiled.ir2, compiled.ir2, entryWorkRef);
            IrWork terminalWork = SilsArtifactClosedLoop.ResolveWork(compiled.ir2, compiled.ir2, terminalWorkRef);
            FSharpOption<Tuple<IArtifactScanRunner, byte[]>> secondary = verifyLdEquivalence ? bundle.SecondaryRunnerOpt : null;
            string primaryLayer = bundle.IsLdPrimary ? "LD" : "ST";
            string targetLayer = secondary != null ? "ST_AND_LD_LOCKSTEP" : primaryLayer;
            SilsArtifactClosedLoop.ArtifactLoopResult res = SilsArtifactClosedLoop.runArtifactScanLoop(runId, "DS_ARTIFACT_RT", compiled.lowered.Variables, compiled.lowered.IoPlan, plants, entryWork, terminalWork, scanPeriodMs, maxScans,
                bundle.PrimaryRunner, secondary != null ? FSharpOption<IArtifactScanRunner>.Some(secondary.Value.Item1) : null, captureFramesLimit);
            FSharpOption<byte[]> xmlBytes = secondary != null ? FSharpOption<byte[]>.Some(secondary.Value.Item2) : null;
            string loadedSha = SilsArtifactClosedLoop.computeLoadedArtifactDigest(bundle.PrimaryBytes, xmlBytes).Item2;
            JsonObject receipt = SilsArtifactClosedLoop.buildExecutedArtifactReceipt(runId, "DS_ARTIFACT_RT", "DS_RT_PC", targetLayer, ds2Source, compiled, loadedSha,
                bundle.PrimaryBytes.Length + (xmlBytes != null ? xmlBytes.Value.Length : 0), plants, scanPeriodMs, res);
            receipt["documentKey"] = documentKey;
            if (bundle.VendorTargetOpt != null) receipt["vendorTarget"] = bundle.VendorTargetOpt.Value;
            receipt = XilsReceiptContract.validateAndSealReceipt(receipt);
            return summaryOf(runId, "DS_ARTIFACT_RT", targetLayer, bundle.PrimaryRunner.ProgramName, loadedSha, compiled, bundle.PrimaryRunner.UsesModelStep, terminalWork, res, receipt);
        }

        /// <summary>
        /// Starts the external runner, loads the ST into it ({"op":"load"}, one JSON line each way)
        /// and runs it in the closed loop through ExternalProcessStRunner. The process is always
        /// asked to quit at the end.
        /// </summary>
        internal static StudioArtifactSilsSummary RunExternalIecCommand(
            string runId,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            DsRtSilsRuntime.CompiledSilsRtBundle compiled,
            byte[] stBytes,
            string stSha,
            string cmd,
            FSharpOption<Tuple<string, FSharpList<string>>> splitCmd)
        {
            IrWork entryWork = SilsArtifactClosedLoop.ResolveWork(compiled.ir2, compiled.ir2, entryWorkRef);
            IrWork terminalWork = SilsArtifactClosedLoop.ResolveWork(compiled.ir2, compiled.ir2, terminalWorkRef);
            FSharpMap<string, ScalarValue> initial = MapModule.Empty<string, ScalarValue>();
            foreach (PlcVarSpec v in compiled.lowered.Variables)
                initial = initial.Add(v.Name, ArtifactScanVendor.parseOptionalInitScalar(v.DataType, MapModule.Empty<string, int>(), string.IsNullOrWhiteSpace(v.Initial) ? null : FSharpOption<string>.Some(v.Initial)));
            var psi = new ProcessStartInfo(splitCmd.Value.Item1)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8
            };
            foreach (string a in splitCmd.Value.Item2) psi.ArgumentList.Add(a);
            Process proc;
            ExternalProcessStRunner runner;
            try
            {
                proc = Process.Start(psi);
                runner = new ExternalProcessStRunner(compiled.programName, proc, initial);
                JsonObject loaded = runner.sendAndRecv(new JsonObject { ["op"] = "load", ["st"] = Encoding.UTF8.GetString(stBytes), ["sha256"] = stSha, ["scanPeriodMs"] = scanPeriodMs });
                if (loaded["error"] is JsonNode err) throw new InvalidOperationException("EXTERNAL_IEC_LOAD_FAIL: " + err.ToJsonString());
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.ComponentModel.Win32Exception || ex is System.IO.IOException || ex is System.Text.Json.JsonException)
            {
                var receipt = buildNonExecutedArtifactReceipt(runId, "EXTERNAL_IEC_RT", "ST", ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), FSharpOption<string>.Some(stSha), plants, scanPeriodMs, "FAIL", "EXTERNAL_IEC_START_FAIL", ex.Message);
                return new StudioArtifactSilsSummary(runId, "FAIL", FSharpOption<string>.Some("EXTERNAL_IEC_START_FAIL"), "EXTERNAL_IEC_RT", "ST", compiled.programName, "", compiled.ioBindingSha256, 0, false, 0L, false, "",
                    FSharpOption<string>.Some("EXTERNAL_IEC_START_FAIL: " + ex.Message), receipt, null, null, new JsonArray(), ListModule.Singleton("[EXTERNAL_IEC_RT][FAIL] EXTERNAL_IEC_START_FAIL: " + cmd + ": " + ex.Message));
            }
            SilsArtifactClosedLoop.ArtifactLoopResult res;
            try
            {
                res = SilsArtifactClosedLoop.runArtifactScanLoop(runId, "EXTERNAL_IEC_RT", compiled.lowered.Variables, compiled.lowered.IoPlan, plants, entryWork, terminalWork, scanPeriodMs, maxScans, runner, null, 0);
            }
            finally
            {
                ((IDisposable)runner).Dispose();
            }
            JsonObject sealedReceipt = SilsArtifactClosedLoop.buildExecutedArtifactReceipt(runId, "EXTERNAL_IEC_RT", "EXTERNAL_PLC", "ST", ds2Source, compiled, stSha, stBytes.Length, plants, scanPeriodMs, res);
            return summaryOf(runId, "EXTERNAL_IEC_RT", "ST", compiled.programName, stSha, compiled, 0, terminalWork, res, sealedReceipt);
        }
    }
}
