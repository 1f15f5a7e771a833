using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using static Melronor.Rt.RtHils;
using static Melronor.Runtime.XgtFieldbus;

namespace Melronor.Runtime
{
  public static partial class DsRealControlRuntime
  {
    public partial class RealControlSession
    {
      /// <summary>
      /// Binds a compiled bundle to a fieldbus client: loads the exec plan into a fresh engine,
      /// sizes the wire buffers from the plan's layouts and resolves the HMI fault slots.
      /// </summary>
      public RealControlSession(string runId, RealSessionStartConfig cfg, CompiledRealBundle compiled, IXgtFieldbusClient client, FSharpList<XgtSlotContentionItem> preFlightContention)
      {
        this.runId = runId;
        this.preFlightContention = preFlightContention;
        this.compiled = compiled;
        this.client = client;
        StartConfig = cfg;
        sessionLock = new object();
        var engineResult = RtHilsEngine.FromPlanBytes(compiled.planBytes);
        if (engineResult.IsError)
          throw new InvalidOperationException("RT_EXEC_PLAN_LOAD_FAILED: " + engineResult.ErrorValue);
        engine = engineResult.ResultValue;
        plan = engine.Plan;
        srcMap = XilsDivergenceSourceMap.build(cfg.ds2Source, compiled.ir, compiled.rungs, compiled.ioPlan);
        pendingHmiCommands = new ConcurrentQueue<string>();
        momentaryClearSlots = new List<int>();
        momentaryClearIntSlots = new List<int>();
        pendingJogAuditWorkIds = new List<string>();
        logs = new List<string>();
        var inLayout = plan.InputWireLayout;
        var outLayout = plan.OutputWireLayout;
        p2cBuf = new byte[inLayout.TotalFrameBytes];
        c2pBuf = new byte[outLayout.TotalFrameBytes];
        pValid = new byte[inLayout.TotalChannels];
        pReals = new float[inLayout.RealCount];
        pInts = new int[inLayout.IntCount];
        pBools = new byte[inLayout.BoolCount];
        dValid = new byte[outLayout.TotalChannels];
        dReals = new float[outLayout.RealCount];
        dInts = new int[outLayout.IntCount];
        dBools = new byte[outLayout.BoolCount];
        inReadSpec = compiled.inputs.Select(i => new Tuple<XgtResolvedAddress, bool>(i.AddressValue, i.SlotKind2 == RtSlotKind.RtRealSlot)).ToArray();
        outReadSpec = compiled.outputs.Select(o => new Tuple<XgtResolvedAddress, bool>(o.AddressStore, o.SlotKindStore == RtSlotKind.RtRealSlot)).ToArray();
        lastInputValues = new XgtScalarValue[compiled.inputs.Length];
        lastCommandedOutputs = compiled.outputs.Select(o => o.SafeScalarStore).ToArray();
        lastShadowObservedOutputs = new XgtScalarValue[compiled.outputs.Length];
        scanWallDurationsNs = new List<long>();
        periodNs = (long)cfg.scanPeriodMs * 1000000L;
        safeCutoffLevel = SafeCutoffConfirmationLevel.CutoffNotApplicable;
        cts = new CancellationTokenSource();
        bootTimestamp = Stopwatch.GetTimestamp();
        prodTopo = new ProductionManagement.IrProductionTopology(compiled.ir);
        rollupStageOrderMap = MapModule.Empty<string, int>();
        callerRollupStageByPassiveSys = MapModule.Empty<string, string>();
        snapRecorder = new ProductionManagement.TimelineSnapRecorder();
        prodTracker = new ProductionManagement.Tracker(ProductionManagement.defaultConfig);
        prevExplicitTokenRoots = new HashSet<int>();
        hasTerminalProductSink = compiled.works.Any(w => !prodTopo.OutgoingTargets(w.WorkIdStore).Any());
        defaultProdKind = compiled.ir.Products.IsEmpty ? "PRODUCT" : compiled.ir.Products.Head.Name;
        opposingReedPairs = new Tuple<string, int, int, string>[0];
        var hmi = compiled.ioPlan.HmiPlan;
        errMathFaultSlotOpt = tryBoolSlot("ERR_MATH_FAULT");
        errR501SlotOpt = tryBoolSlot("ERR_TOKEN_COLLISION_R501");
        hmiAnyFaultSlotOpt = tryBoolSlot("HMI_ANY_FAULT");
        hmiEstopSlotOpt = tryBoolSlot(hmi.EstopSymbol);
        hmiFirstFaultCodeSlotOpt = tryIntSlot(hmi.FirstFaultCodeSymbol);
        hmiSysStateSlotOpt = tryIntSlot("HMI_SYS_STATE");
      }

      public bool IsStopped => isStopped;

      /// <summary>Queues the AUTO and START pushbuttons so the first scan starts the line.</summary>
      internal void EnqueueBootStart()
      {
        pendingHmiCommands.Enqueue("AUTO");
        pendingHmiCommands.Enqueue("START");
      }

      /// <summary>
      /// Validates the command and queues it for the next scan. A heartbeat bumps the client
      /// heartbeat sequence; a stopped session accepts nothing.
      /// </summary>
      internal FSharpResult<string, Tuple<string, string>> TryEnqueueHmiCommand(string command)
      {
        if (isStopped)
          return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create("HILS_SESSION_STOPPED", "Session is stopped; HMI commands are no longer accepted."));
        var r = validateHmiCommand(command);
        if (r.IsError) return r;
        var upper = r.ResultValue.ToUpperInvariant();
        if (string.Equals(upper, "HEARTBEAT") || string.Equals(upper, "HMI_HEARTBEAT"))
          bumpClientHeartbeat();
        pendingHmiCommands.Enqueue(r.ResultValue);
        return r;
      }

      /// <summary>Runs n scans now (manual-step clock) and returns the snapshot after them.</summary>
      internal JsonObject StepManualScans(int n)
      {
        lock (sessionLock)
        {
          for (int i = 0; i < n && !isStopped; i++)
            stepScanUnlocked();
        }
        return BuildSnapshotJson();
      }

      /// <summary>Background clock: one scan per period until the session is cancelled.</summary>
      internal void run()
      {
        var token = cts.Token;
        while (!token.IsCancellationRequested)
        {
          long t0 = Stopwatch.GetTimestamp();
          lock (sessionLock)
          {
            if (isStopped) return;
            stepScanUnlocked();
          }
          long elapsedNs = (Stopwatch.GetTimestamp() - t0) * 1000000000L / Stopwatch.Frequency;
          long remainingMs = (periodNs - elapsedNs) / 1000000L;
          if (remainingMs > 0 && token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(remainingMs)))
            return;
        }
      }

      /// <summary>
      /// One scan: HMI commands, heartbeat, input read and plant frame, engine step, output write
      /// (or shadow compare), jog audit, fault tracking and the production frame. The caller holds
      /// sessionLock.
      /// </summary>
      internal void stepScanUnlocked()
      {
        long t0 = Stopwatch.GetTimestamp();
        long scanSeq = engine.ScanCount + 1L;
        long nowNs = scanSeq * periodNs;
        applyPendingCommandsUnlocked();
        int hbSlot = engine.HmiHeartbeatIntSlot;
        if (clientHeartbeatSeq != lastAppliedHeartbeatSeq && hbSlot >= 0)
        {
          lastAppliedHeartbeatSeq = clientHeartbeatSeq;
          engine.WriteIntSlot(hbSlot, lastAppliedHeartbeatSeq);
        }

        var readResult = compiled.inputs.Length == 0 ? FSharpResult<XgtScalarValue[], string>.NewOk(new XgtScalarValue[0]) : client.ReadScalars(inReadSpec);
        if (readResult.IsError)
        {
          addLog("[SCAN] INPUT_READ_FAILED: " + readResult.ErrorValue);
          engine.MarkInputSampleInvalid();
        }
        else
        {
          lastInputValues = readResult.ResultValue;
          Array.Clear(pValid, 0, pValid.Length);
          for (int i = 0; i < compiled.inputs.Length; i++)
          {
            var bi = compiled.inputs[i];
            var v = lastInputValues[i];
            bool ok = true;
            if (bi.SlotKind2 == RtSlotKind.RtBoolSlot && v is XgtScalarValue.XgtBoolVal b) pBools[bi.WireTypeIndex2] = b.item ? (byte)1 : (byte)0;
            else if (bi.SlotKind2 == RtSlotKind.RtIntSlot && v is XgtScalarValue.XgtIntVal n) pInts[bi.WireTypeIndex2] = n.item;
            else if (bi.SlotKind2 == RtSlotKind.RtRealSlot && v is XgtScalarValue.XgtRealVal f) pReals[bi.WireTypeIndex2] = f.item;
            else ok = false;
            if (ok) pValid[bi.ValidBitIndex2] = 1;
          }
          p2cSeq++;
          encodePdoFrame(plan.InputWireLayout, MsgPlantToCtrl, 0, plan.IoHashPrefix, p2cSeq, nowNs, pValid, pReals, pInts, pBools, p2cBuf);
          var status = engine.IngestPlantFrame(p2cBuf, nowNs);
          if (status.IsWireOk) framesAccepted++;
          else addLog("[SCAN] PLANT_FRAME_REJECTED: " + status);
        }

        engine.StepScanAndEncodeOutput(nowNs, c2pBuf);
        framesEncoded++;
        lastOutSeq = (ulong)framesEncoded;
        bool safeOutputs = engine.IsSafeFallbackActive;
        for (int i = 0; i < compiled.outputs.Length; i++)
        {
          var bo = compiled.outputs[i];
          XgtScalarValue v;
          switch (bo.SlotKindStore)
          {
            case RtSlotKind.RtBoolSlot:
              dBools[bo.WireTypeIndexStore] = engine.ReadBoolSlot(bo.SlotIndexStore) ? (byte)1 : (byte)0;
              v = XgtScalarValue.NewXgtBoolVal(dBools[bo.WireTypeIndexStore] != 0);
              break;
            case RtSlotKind.RtIntSlot:
              dInts[bo.WireTypeIndexStore] = engine.ReadIntSlot(bo.SlotIndexStore);
              v = XgtScalarValue.NewXgtIntVal(dInts[bo.WireTypeIndexStore]);
              break;
            default:
              dReals[bo.WireTypeIndexStore] = engine.ReadRealSlot(bo.SlotIndexStore);
              v = XgtScalarValue.NewXgtRealVal(dReals[bo.WireTypeIndexStore]);
              break;
          }
          dValid[bo.ValidBitIndexStore] = 1;
          if (!safeOutputs) lastCommandedOutputs[i] = v;
        }
        var writeSpec = safeOutputs
          ? ArrayModule.MapIndexed(new WriteOutputPair { @this = this }, compiled.outputs)
          : ArrayModule.MapIndexed(new ReadOutputPair { @this = this }, compiled.outputs);

        if (compiled.outputs.Length > 0)
        {
          if (StartConfig.mode.Equals(RealControlMode.RealControl))
          {
            var wr = client.WriteScalars(writeSpec);
            if (wr.IsError) addLog("[SCAN] OUTPUT_WRITE_FAILED: " + wr.ErrorValue);
          }
          else if (StartConfig.mode.Equals(RealControlMode.RealShadow))
          {
            var rr = client.ReadScalars(outReadSpec);
            if (rr.IsError) addLog("[SCAN] SHADOW_READ_FAILED: " + rr.ErrorValue);
            else
            {
              lastShadowObservedOutputs = rr.ResultValue;
              for (int i = 0; i < compiled.outputs.Length; i++)
              {
                if (scalarEquals(lastShadowObservedOutputs[i], writeSpec[i].Item2)) continue;
                shadowDivergenceCount++;
                if (firstDivergenceOpt == null)
                {
                  var bo = compiled.outputs[i];
                  firstDivergenceOpt = FSharpOption<JsonObject>.Some(XilsDivergenceSourceMap.buildUnmappableFirstDivergence(
                    "SHADOW_OUTPUT_DIVERGENCE", "SHADOW_OUTPUT_MISMATCH", scanSeq, nowNs, bo.PlcSymbolStore,
                    scalarToString(writeSpec[i].Item2), scalarToString(lastShadowObservedOutputs[i]),
                    new JsonObject(), new JsonObject(), ListModule.OfArray(new[] { "SHADOW_OUTPUT_DIVERGENCE:" + bo.LogicalPathStore })));
                }
              }
            }
          }
        }

        auditPendingJogsAfterScan();

        var fault = readCurrentFaultSnapshot(engine.ScanCount);
        var faultEventOpt = fault.Item6;
        if (faultEventOpt != null)
        {
          if (firstSessionFaultOpt == null) firstSessionFaultOpt = faultEventOpt;
          if (activeEpisodeFirstFaultOpt == null) activeEpisodeFirstFaultOpt = faultEventOpt;
        }
        else if (activeEpisodeFirstFaultOpt != null)
        {
          activeEpisodeFirstFaultOpt = null;
          clearedFaultEpisodeCount++;
        }
        alarmResetPulsePending = false;

        observeProductionUnlocked(fault.Item1, hmiEstopSlotOpt != null && engine.ReadBoolSlot(hmiEstopSlotOpt.Value));

        long wallNs = (Stopwatch.GetTimestamp() - t0) * 1000000000L / Stopwatch.Frequency;
        scanWallDurationsNs.Add(wallNs);
        if (engine.EnforceWallClockOverrun && wallNs > periodNs) overrunCount++;
      }

      /// <summary>Feeds the production tracker one frame built from the works' slots.</summary>
      internal void observeProductionUnlocked(FSharpOption<int> sysStateOpt, bool estopActive)
      {
        var effTokByWid = new Dictionary<string, int>(StringComparer.Ordinal);
        var observations = new List<ProductionManagement.WorkScanObservation>();
        foreach (var w in compiled.works)
        {
          int tok = engine.ReadIntSlot(w.TokenRootSlotStore);
          effTokByWid[w.WorkIdStore] = tok;
          if (tok > maxObservedRawTok) maxObservedRawTok = tok;
          bool interlockBlocked = w.InterlockOkSlotOptStore != null && !engine.ReadBoolSlot(w.InterlockOkSlotOptStore.Value);
          observations.Add(new ProductionManagement.WorkScanObservation(
            w.WorkIdStore, w.QualifiedIdStore, w.SourceNameStore, w.SystemNameStore, w.FlowNameStore, w.StageIdStore,
            DsRtSilsRuntime.phaseStringOfCode(engine.ReadIntSlot(w.PhaseSlotStore)), tok,
            engine.ReadIntSlot(w.ExecIdSlotStore), engine.ReadIntSlot(w.ElapsedMsSlotStore), w.DurationMsStore, w.WatchdogMsStore,
            engine.ReadBoolSlot(w.OutputIntentSlotStore), engine.ReadBoolSlot(w.FaultHs03SlotStore), false, interlockBlocked,
            false, false, false, false, false, prodTopo.HasOutgoingTransfer(w.WorkIdStore), null, null));
        }
        var roots = new HashSet<int>(effTokByWid.Values.Where(t => t > 0));
        var exited = prevExplicitTokenRoots.Where(r => !roots.Contains(r)).ToList();
        prevExplicitTokenRoots = roots;
        var kinds = ArrayModule.Choose(new TokenProdKindSelector { @this = this, EffTokByWid = effTokByWid }, compiled.works);
        var kindByRoot = MapModule.OfSeq(kinds.GroupBy(k => k.Item1).Select(g => g.First()));
        int scan = (int)engine.ScanCount;
        var frame = new ProductionManagement.ProductionScanFrame(
          scan, (long)scan * StartConfig.scanPeriodMs, StartConfig.scanPeriodMs, ListModule.OfSeq(observations),
          MapModule.Empty<int, FSharpList<int>>(), ListModule.OfSeq(exited), FSharpList<int>.Empty, kindByRoot,
          sysStateOpt, estopActive, FSharpList<Tuple<string, string>>.Empty, FSharpList<Tuple<string, string>>.Empty, null, null);
        prodTracker.Observe(frame);
      }

      /// <summary>Current session state: identity, digests, counters, works and faults.</summary>
      internal JsonObject BuildSnapshotJson()
      {
        lock (sessionLock)
        {
          var works = new JsonArray();
          foreach (var w in compiled.works)
          {
            works.Add(new JsonObject
            {
              ["id"] = JsonSerializer.SerializeToNode(w.WorkIdStore),
              ["qualifiedId"] = JsonSerializer.SerializeToNode(w.QualifiedIdStore),
              ["phase"] = JsonSerializer.SerializeToNode(DsRtSilsRuntime.phaseStringOfCode(engine.ReadIntSlot(w.PhaseSlotStore))),
              ["tokenRoot"] = JsonSerializer.SerializeToNode(engine.ReadIntSlot(w.TokenRootSlotStore)),
              ["elapsedMs"] = JsonSerializer.SerializeToNode(engine.ReadIntSlot(w.ElapsedMsSlotStore))
            });
          }
          var fault = readCurrentFaultSnapshot(engine.ScanCount);
          var logArr = new JsonArray();
          foreach (var l in logs) logArr.Add(JsonSerializer.SerializeToNode(l));
          return new JsonObject
          {
            ["runId"] = JsonSerializer.SerializeToNode(runId),
            ["scenarioId"] = JsonSerializer.SerializeToNode(StartConfig.scenarioId),
            ["mode"] = JsonSerializer.SerializeToNode(StartConfig.mode.ToString()),
            ["clockMode"] = JsonSerializer.SerializeToNode(StartConfig.clockMode.ToString()),
            ["sourceSha256"] = JsonSerializer.SerializeToNode(compiled.sourceSha256),
            ["corePlanSha256"] = JsonSerializer.SerializeToNode(compiled.corePlanSha256),
            ["loadedArtifactSha256"] = JsonSerializer.SerializeToNode(compiled.loadedArtifactSha256),
            ["scanCount"] = JsonSerializer.SerializeToNode(engine.ScanCount),
            ["logicalTimeNs"] = JsonSerializer.SerializeToNode(engine.ScanCount * periodNs),
            ["isStopped"] = JsonSerializer.SerializeToNode(isStopped),
            ["safeFallbackActive"] = JsonSerializer.SerializeToNode(engine.IsSafeFallbackActive),
            ["sysState"] = fault.Item1 == null ? null : JsonSerializer.SerializeToNode(fault.Item1.Value),
            ["degraded"] = JsonSerializer.SerializeToNode(fault.Item5),
            ["faultActive"] = JsonSerializer.SerializeToNode(fault.Item6 != null),
            ["firstFault"] = firstSessionFaultOpt == null ? null : BuildFaultJson(firstSessionFaultOpt.Value, activeEpisodeFirstFaultOpt == null),
            ["clearedFaultEpisodeCount"] = JsonSerializer.SerializeToNode(clearedFaultEpisodeCount),
            ["framesSent"] = JsonSerializer.SerializeToNode(framesEncoded),
            ["framesAccepted"] = JsonSerializer.SerializeToNode(framesAccepted),
            ["overrunCount"] = JsonSerializer.SerializeToNode(overrunCount),
            ["shadowDivergenceCount"] = JsonSerializer.SerializeToNode(shadowDivergenceCount),
            ["firstDivergence"] = firstDivergenceOpt == null ? null : firstDivergenceOpt.Value.DeepClone(),
            ["works"] = works,
            ["logs"] = logArr,
            ["receipt"] = sealedReceiptOpt == null ? null : sealedReceiptOpt.Value.DeepClone()
          };
        }
      }

      /// <summary>
      /// Stops the clock, drives outputs to their safe values and seals the receipt once; later
      /// calls return the same receipt.
      /// </summary>
      internal JsonObject StopAndSealReceipt()
      {
        lock (sessionLock)
        {
          if (sealedReceiptOpt != null) return sealedReceiptOpt.Value;
          isStopped = true;
        }
        cts.Cancel();
        if (bgThreadOpt != null && bgThreadOpt.Value != Thread.CurrentThread)
          bgThreadOpt.Value.Join();
        lock (sessionLock)
        {
          if (sealedReceiptOpt != null) return sealedReceiptOpt.Value;
          safeCutoffLevel = writeSafeOutputsOnShutdownUnlocked();
          safeCutoffVerified = isSafeCutoffVerifiedLevel(safeCutoffLevel);
          var receipt = buildSealedReceiptUnlocked();
          sealedReceiptOpt = FSharpOption<JsonObject>.Some(receipt);
          return receipt;
        }
      }
    }
  }
}
