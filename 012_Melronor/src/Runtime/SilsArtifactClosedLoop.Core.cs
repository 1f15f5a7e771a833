using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using IArtifactScanRunner = Melronor.ArtifactScan.IArtifactScanRunner;
using PreparedArtifactScan = Melronor.ArtifactScan.PreparedArtifactScan;
using ArtifactScanVendor = Melronor.ArtifactScan.ArtifactScanVendor;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;
using IoBindingPlanV2 = Melronor.Ir.IoBindingPlanV2;
using IoChannelBindingV2 = Melronor.Ir.IoChannelBindingV2;
using IrWork = Melronor.Ir.IrWork;
using PlantOutputImage = Melronor.Ir.PlantOutputImage;
using PlantPort = Melronor.Ir.PlantPort;
using PlantProgram = Melronor.Ir.PlantProgram;
using PlantSnapshot = Melronor.Ir.PlantSnapshot;
using PlantValue = Melronor.Ir.PlantValue;
using ScalarValue = Melronor.Ir.ScalarValue;

namespace Melronor.Runtime
{
  public static partial class SilsArtifactClosedLoop
  {
    /// <summary>What one closed-loop run of artifact scan runners against the plants produced.</summary>
    internal sealed class ArtifactLoopResult
    {
      internal long Scans;
      internal bool Completed;
      internal bool StLdEquivalent = true;
      internal FSharpOption<string> ReasonOpt;
      internal FSharpOption<string> FaultOpt;
      internal FSharpMap<string, ScalarValue> FinalState = MapModule.Empty<string, ScalarValue>();
      internal readonly JsonArray Frames = new JsonArray();
      internal JsonObject LastFrame;
      internal readonly List<string> Log = new List<string>();
    }

    /// <summary>A plant value as the runner's variable of the same kind holds it.</summary>
    internal static ScalarValue plantToScalar(PlantValue pv, FSharpOption<ScalarValue> like)
    {
      ScalarValue sv = pv is PlantValue.PlantBool b ? ScalarValue.NewBooleanValue(b.Item)
        : pv is PlantValue.PlantInt32 i ? ScalarValue.NewIntegerValue(i.Item)
        : ScalarValue.NewRealValue(((PlantValue.PlantFloat32)pv).Item);
      if (like != null && like.Value is ScalarValue.LRealValue && sv is ScalarValue.RealValue r) return ScalarValue.NewLRealValue(r.Item);
      if (like != null && like.Value is ScalarValue.BooleanValue && sv is ScalarValue.IntegerValue n) return ScalarValue.NewBooleanValue(n.Item != 0);
      return sv;
    }

    internal static string sha256Prefixed(byte[] bytes) => "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();

    /// <summary>
    /// One scan per period: the plants' sensor outputs (PLC input channels) and, on the first scan,
    /// the entry work's command input go to the runner; the prepared scan is committed; a second
    /// runner (LD in lockstep) gets the same inputs and must agree on every bound channel symbol;
    /// the committed outputs drive the plants' actuator ports (safe value when unbound). The run
    /// completes when the terminal work's FINISH variable is set; a scan fault, an input the
    /// runner refuses, a lockstep divergence or the scan budget end it. A frame is captured
    /// whenever the runner state changes, up to captureFramesLimit.
    /// </summary>
    internal static ArtifactLoopResult runArtifactScanLoop(string runId, string tag, FSharpList<PlcVarSpec> vars, IoBindingPlanV2 ioPlan, FSharpList<PlantProgram> plants, IrWork entryWork, IrWork terminalWork, int scanPeriodMs, int maxScans, IArtifactScanRunner primary, FSharpOption<IArtifactScanRunner> secondaryOpt, int captureFramesLimit)
    {
      ArtifactLoopResult res = new ArtifactLoopResult();
      FSharpList<Tuple<string, string>> sensorToSym = ListModule.Choose(OutputChannelMapper.Instance, ioPlan.Channels);
      FSharpList<Tuple<string, IoChannelBindingV2>> actuatorBindings = ListModule.Choose(InputChannelMapper.Instance, ioPlan.Channels);
      FSharpMap<string, IoChannelBindingV2> outputChannelMap = MapModule.OfList(actuatorBindings);
      FSharpList<string> cmdVars = ListModule.Map(FuncConvert.FromFunc<PlcVarSpec, string>(v => v.Name), ListModule.Filter(new CommandInputVarPredicate(entryWork), vars));
      FSharpList<string> finishVars = ListModule.Map(FuncConvert.FromFunc<PlcVarSpec, string>(v => v.Name), ListModule.Filter(new FinishVarPredicate(terminalWork), vars));
      FSharpList<Tuple<PlantProgram, PlantIrRuntime.PlantMachine>> machines = ListModule.Map(new PlantMachineFactory(runId), plants);
      Dictionary<string, PlantValue> sensors = new Dictionary<string, PlantValue>(StringComparer.Ordinal);
      foreach (var pm in machines) foreach (var kv in pm.Item2.ReadState().SensorOutputs) sensors[kv.Key] = kv.Value;
      long periodNs = (long)scanPeriodMs * 1000000L;
      FSharpMap<string, ScalarValue> state = primary.ReadState();
      string lastSig = null;
      long scan = 0L;
      while (scan < maxScans && !res.Completed)
      {
        FSharpMap<string, ScalarValue> inputs = MapModule.Empty<string, ScalarValue>();
        foreach (Tuple<string, string> cs in sensorToSym)
          if (sensors.TryGetValue(cs.Item1, out PlantValue pv) && state.ContainsKey(cs.Item2))
            inputs = inputs.Add(cs.Item2, plantToScalar(pv, MapModule.TryFind(cs.Item2, state)));
        foreach (string c in cmdVars) if (state.ContainsKey(c)) inputs = inputs.Add(c, ScalarValue.NewBooleanValue(scan == 0L));
        PreparedArtifactScan prep;
        try
        {
          primary.SetInputs(inputs);
          prep = primary.PrepareScan();
        }
        catch (InvalidOperationException ex)
        {
          res.ReasonOpt = FSharpOption<string>.Some("ARTIFACT_SCAN_RUNNER_ERROR");
          res.FaultOpt = FSharpOption<string>.Some("ARTIFACT_SCAN_RUNNER_ERROR: " + ex.Message);
          break;
        }
        if (prep.Trace.FaultOpt != null)
        {
          res.ReasonOpt = FSharpOption<string>.Some("ARTIFACT_SCAN_FAULT");
          res.FaultOpt = FSharpOption<string>.Some(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_FAULT: scan {0}: {1}", scan, prep.Trace.FaultOpt.Value));
          break;
        }
        state = primary.CommitPreparedScan(prep);
        if (secondaryOpt != null)
        {
          IArtifactScanRunner ld = secondaryOpt.Value;
          ld.SetInputs(inputs);
          PreparedArtifactScan ldPrep = ld.PrepareScan();
          FSharpMap<string, ScalarValue> ldAfter = ld.CommitPreparedScan(ldPrep);
          FSharpList<Tuple<string, ScalarValue>> bound = ListModule.Choose(new ChannelScalarMapper(state), actuatorBindings);
          FSharpOption<Tuple<string, ScalarValue>> diff = ListModule.TryFind(new ScalarMismatchPredicate(ldAfter), bound);
          if (ldPrep.Trace.FaultOpt != null || diff != null)
          {
            res.StLdEquivalent = false;
            res.ReasonOpt = FSharpOption<string>.Some("ST_LD_DIVERGENCE");
            res.FaultOpt = FSharpOption<string>.Some(diff != null
              ? string.Format(CultureInfo.InvariantCulture, "ST_LD_DIVERGENCE: scan {0}: {1} ST={2} LD={3}", scan, diff.Value.Item1, diff.Value.Item2, MapModule.TryFind(diff.Value.Item1, ldAfter))
              : string.Format(CultureInfo.InvariantCulture, "ST_LD_DIVERGENCE: scan {0}: LD fault {1}", scan, ldPrep.Trace.FaultOpt.Value));
            scan++;
            break;
          }
        }
        foreach (var pm in machines)
        {
          FSharpMap<string, PlantValue> outs = MapModule.OfList(ListModule.Map(new PortValueMapper(outputChannelMap, state), ListModule.Filter(ActuatorInputPortPredicate.Instance, pm.Item1.Ports)));
          PlantSnapshot snap = pm.Item2.Step(new PlantOutputImage(runId, pm.Item2.ReadState().PlantIrSha256, scan, outs));
          foreach (var kv in snap.SensorOutputs) sensors[kv.Key] = kv.Value;
        }
        var sig = new System.Text.StringBuilder();
        var stateObj = new JsonObject();
        foreach (var kv in state)
        {
          if (ArtifactScanVendor.isInternalHelperSymbol(kv.Key)) continue;
          sig.Append(kv.Key).Append('=').Append(kv.Value).Append(';');
          stateObj[kv.Key] = Melronor.ArtifactScan.ArtifactTraceProjector.scalarToJsonNode(FSharpOption<ScalarValue>.Some(kv.Value));
        }
        res.LastFrame = new JsonObject
        {
          ["scan"] = scan,
          ["logicalTimeNs"] = ((scan + 1L) * periodNs).ToString(CultureInfo.InvariantCulture),
          ["state"] = stateObj
        };
        if (!string.Equals(sig.ToString(), lastSig) && res.Frames.Count < captureFramesLimit) res.Frames.Add(res.LastFrame.DeepClone());
        lastSig = sig.ToString();
        scan++;
        res.Completed = !finishVars.IsEmpty && ListModule.Exists(FuncConvert.FromFunc<string, bool>(f => SilsArtifactExternalIec.ReadBoolFromState(state, f)), finishVars);
      }
      res.Scans = scan;
      res.FinalState = state;
      if (!res.Completed && res.FaultOpt == null)
      {
        res.ReasonOpt = FSharpOption<string>.Some("PLC_SILS_TERMINAL_NOT_REACHED");
        res.FaultOpt = FSharpOption<string>.Some(string.Format(CultureInfo.InvariantCulture, "PLC_SILS_TERMINAL_NOT_REACHED: terminal work '{0}' did not finish within {1} scans.", terminalWork.Id, scan));
      }
      res.Log.Add(string.Format(CultureInfo.InvariantCulture, "[{0}][{1}] {2}: {3} scans, entry {4}, terminal {5}", tag, res.Completed ? "PASS" : "FAIL", primary.ProgramName, scan, entryWork.Id, terminalWork.Id));
      if (res.FaultOpt != null) res.Log.Add("[" + tag + "] " + res.FaultOpt.Value);
      return res;
    }

    /// <summary>
    /// The receipt of an executed run: the non-executed receipt's identity fields with the run's
    /// scans, verdict and fault, resealed.
    /// </summary>
    internal static JsonObject buildExecutedArtifactReceipt(string runId, string controllerKind, string outWriteOwner, string targetLayer, string ds2Source, DsRtSilsRuntime.CompiledSilsRtBundle compiled, string loadedSha, int loadedBytes, FSharpList<PlantProgram> plants, int scanPeriodMs, ArtifactLoopResult res)
    {
      string verdict = res.Completed && res.StLdEquivalent ? "PASS" : "FAIL";
      string reason = res.ReasonOpt != null ? res.ReasonOpt.Value : "COMPLETED";
      JsonObject receipt = SilsArtifactExternalIec.buildNonExecutedArtifactReceipt(runId, controllerKind, targetLayer, ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), null, plants, scanPeriodMs, verdict, reason, res.FaultOpt != null ? res.FaultOpt.Value : "");
      long periodNs = (long)scanPeriodMs * 1000000L;
      receipt["outWriteOwner"] = JsonSerializer.SerializeToNode(plants.IsEmpty ? "NONE" : outWriteOwner);
      receipt["loadedArtifactSha256"] = JsonSerializer.SerializeToNode(loadedSha);
      receipt["loadedArtifactBytes"] = JsonSerializer.SerializeToNode(loadedBytes);
      receipt["completedScans"] = JsonSerializer.SerializeToNode(res.Scans);
      receipt["totalScans"] = JsonSerializer.SerializeToNode(res.Scans);
      receipt["logicalTimeNs"] = JsonSerializer.SerializeToNode((res.Scans * periodNs).ToString(CultureInfo.InvariantCulture));
      receipt["stLdEquivalent"] = JsonSerializer.SerializeToNode(res.StLdEquivalent);
      receipt["completed"] = JsonSerializer.SerializeToNode(res.Completed);
      receipt["reasonCode"] = res.ReasonOpt == null ? null : JsonSerializer.SerializeToNode(res.ReasonOpt.Value);
      receipt["fault"] = res.FaultOpt == null ? null : JsonSerializer.SerializeToNode(res.FaultOpt.Value);
      receipt["verdict"] = JsonSerializer.SerializeToNode(verdict);
      receipt["firstDivergence"] = verdict == "PASS" ? null
        : XilsDivergenceSourceMap.buildUnmappableFirstDivergence(reason, "SCAN", res.Scans, res.Scans * periodNs, "", "", res.FaultOpt != null ? res.FaultOpt.Value : "", new JsonObject(), new JsonObject(), FSharpList<string>.Empty);
      return Melronor.ArtifactScan.XilsReceiptContract.validateAndSealReceipt(receipt);
    }

    /// <summary>
    /// The closed loop of the loaded PLC artifact (ST, LD or both in lockstep) against the plants,
    /// from the entry work's start command to the terminal work's FINISH.
    /// </summary>
    internal static PlcSilsRunSummary runClosedLoopCore(string runId, string ds2Source, FSharpList<PlantProgram> plants, string entryWorkRef, string terminalWorkRef, int scanPeriodMs, int maxScans, FSharpOption<string> programHashOpt, FSharpOption<string> expectedArtifactShaOpt, FSharpOption<Tuple<IArtifactScanRunner, byte[]>> primaryRunnerOpt, FSharpOption<Tuple<IArtifactScanRunner, byte[]>> secondaryRunnerOpt)
    {
      FSharpResult<DsRtSilsRuntime.CompiledSilsRtBundle, Tuple<string, string>> compileResult = DsRtSilsRuntime.compileSilsBundleForPlants(ds2Source, scanPeriodMs, plants);
      if (compileResult.IsError)
        throw new InvalidOperationException("PLC_SILS_COMPILE_FAIL: " + compileResult.ErrorValue.Item1 + ": " + compileResult.ErrorValue.Item2);
      DsRtSilsRuntime.CompiledSilsRtBundle compiled = compileResult.ResultValue;
      IrWork entryWork = ResolveWork(compiled.ir2, compiled.ir2, entryWorkRef);
      IrWork terminalWork = ResolveWork(compiled.ir2, compiled.ir2, terminalWorkRef);
      if (primaryRunnerOpt == null) throw new InvalidOperationException("SILS_BUNDLE_LAYER_UNAVAILABLE: no runner for the requested layer");
      IArtifactScanRunner primary = primaryRunnerOpt.Value.Item1;
      FSharpOption<IArtifactScanRunner> secondary = secondaryRunnerOpt != null ? FSharpOption<IArtifactScanRunner>.Some(secondaryRunnerOpt.Value.Item1) : null;
      string backendKind = secondary != null ? primary.BackendKind + "+" + secondary.Value.BackendKind : primary.BackendKind;
      ArtifactLoopResult res = runArtifactScanLoop(runId, "PLC_SILS", compiled.lowered.Variables, compiled.lowered.IoPlan, plants, entryWork, terminalWork, scanPeriodMs, maxScans, primary, secondary, 0);
      string layer = secondary != null ? "ST_AND_LD_LOCKSTEP" : string.Equals(primary.BackendKind, "LD_XML_SCAN") ? "LD" : "ST";
      byte[] primaryBytes = primaryRunnerOpt.Value.Item2;
      FSharpOption<byte[]> xmlBytes = secondaryRunnerOpt != null ? FSharpOption<byte[]>.Some(secondaryRunnerOpt.Value.Item2) : null;
      string loadedSha = computeLoadedArtifactDigest(primaryBytes, xmlBytes).Item2;
      JsonObject receipt = buildExecutedArtifactReceipt(runId, "DS_ARTIFACT_RT", "DS_RT_PC", layer, ds2Source, compiled, loadedSha, primaryBytes.Length + (xmlBytes != null ? xmlBytes.Value.Length : 0), plants, scanPeriodMs, res);
      return new PlcSilsRunSummary(runId, backendKind, primary.ProgramName, programHashOpt != null ? programHashOpt.Value : compiled.programHash, compiled.ioBindingSha256, res.Scans, res.Completed, terminalWork.Id, res.Completed, res.StLdEquivalent, res.FaultOpt, primary.UsesModelStep, receipt, ListModule.OfSeq(res.Log));
    }
  }
}
