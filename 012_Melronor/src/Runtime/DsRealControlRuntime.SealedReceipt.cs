/*
 * Assembles and seals the end-of-run receipt for a real-control session. It reads scan timing from
 * the engine, link state and the last XGT header from the client, fixed settings from StartConfig
 * and hashes from the compiled artifact, and takes a fault snapshot at the last scan. From these
 * it picks execution labels, hashes three identity strings and derives a verdict from a fixed
 * order of failure checks. The same order of checks picks the first divergence. The finished JSON
 * object goes to XilsReceiptContract.validateAndSealReceipt, and whatever that returns is the
 * result.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Runtime.CompilerServices;
using Melronor.ArtifactScan;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace Melronor.Runtime
{
  public static partial class DsRealControlRuntime
  {
    public partial class RealControlSession : IDisposable
    {
      /// <summary>
      /// Builds a single JSON receipt from session fields without assigning any of them here, and
      /// returns the sealed form that validateAndSealReceipt produces. The verdict, the first fault
      /// and the first divergence depend on each other, so the order of the steps below matters.
      /// </summary>
      internal JsonObject buildSealedReceiptUnlocked()
      {
        var self = this;
        // The scan count is the source of completedScans and totalScans, of the logical time, and
        // of the last scan index used for the fault snapshot.
        var num = engine.ScanCount;
        string text;
        // Logical time is scans times the period in nanoseconds. For example, 1000 scans at
        // 10,000,000 ns gives 10000000000. It is written with the invariant culture so no locale
        // separators reach the receipt.
        var num2 = num * periodNs;
        text = num2.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // The array that ToArray returns is sorted in place, so min is element 0, max is the last
        // element, and the percentiles are read from sorted data.
        var array = scanWallDurationsNs.ToArray();
        ArrayModule.SortInPlace(array);
        // An empty array gives 0 for min and max. The allocatedBytes value is always written as 0.
        var jsonObject = new JsonObject(default(JsonNodeOptions?))
        {
          ["min"] = JsonSerializer.SerializeToNode(array.Length > 0 ? array[0] : 0L),
          ["p50"] = JsonSerializer.SerializeToNode(DsRealControlRuntime.percentile(array, 0.5)),
          ["p99"] = JsonSerializer.SerializeToNode(DsRealControlRuntime.percentile(array, 0.99)),
          ["p99_99"] = JsonSerializer.SerializeToNode(DsRealControlRuntime.percentile(array, 0.9999)),
          ["max"] = JsonSerializer.SerializeToNode(array.Length > 0 ? array[array.Length - 1] : 0L),
          ["overrunCount"] = JsonSerializer.SerializeToNode(overrunCount),
          ["allocatedBytes"] = JsonSerializer.SerializeToNode(0L)
        };
        string text2;
        var lastHeader = client.LastHeader;
        FSharpOption<XgtFieldbus.XgtHeaderDiag> fsharpOption;
        XgtFieldbus.XgtHeaderDiag value;
        FSharpFunc<string, FSharpFunc<byte, FSharpFunc<string, FSharpFunc<ushort, string>>>> printFormatToStringThen;
        string text3;
        // An F# None option is null at runtime, so a non-null reference means a header was
        // received.
        if (!object.ReferenceEquals(lastHeader, null))
        {
          fsharpOption = lastHeader;
          value = fsharpOption.Value;
          // The format gives CPU family, FEnet position as two hex digits, adapter kind and PLC
          // info word as four hex digits. A position of 3 becomes "fenet=0x03".
          printFormatToStringThen = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<byte, FSharpFunc<string, FSharpFunc<ushort, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<byte, FSharpFunc<string, FSharpFunc<ushort, string>>>>, Unit, string, string, Tuple<string, byte, string, ushort>>("%s|fenet=0x%02X|%s|plcInfo=0x%04X"));
          text3 = FSharpFunc<string, byte>.InvokeFast(
            printFormatToStringThen, value.CpuFamily2, value.FenetPosition2, value.FenetAdapterKind2, value.PlcInfoWord2);
        }
        else
        {
          // Without a header, a fixed marker is hashed, so the plant model hash is still produced.
          text3 = "XGT_NO_HEADER";
        }
        text2 = text3;
        // The plant model hash covers only header-derived text, so two runs against the same
        // reported hardware get the same value.
        var text4 = XilsReceiptContract.sha256Utf8Prefixed("XGT_HARDWARE_MODEL|" + text2);
        var printFormatToStringThen2 =
              PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("XGT_HARDWARE_INSTANCE|%s|%s|%s"));
        // The instance hash combines the primary endpoint, the secondary endpoint or "NONE", and
        // the endpoint active at this point. A failover that changes the active endpoint therefore
        // changes this hash.
        var text5 = XilsReceiptContract.sha256Utf8Prefixed(FSharpFunc<string, string>.InvokeFast(
              printFormatToStringThen2, StartConfig.primaryEndpoint, Operators.DefaultArg(StartConfig.secondaryEndpointOpt, "NONE"), client.ActiveEndpointLabel));
        var printFormatToStringThen3 =
              PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, int, string>>("%s|%s|%d|%s"));
        // The scenario hash ties mode name, scenario id, scan period in milliseconds and the I/O
        // binding hash into one value.
        var text6 = XilsReceiptContract.sha256Utf8Prefixed(FSharpFunc<string, string>.InvokeFast(
              printFormatToStringThen3, DsRealControlRuntime.modeName(StartConfig.mode), StartConfig.scenarioId, StartConfig.scanPeriodMs, compiled.ioBindingSha256));
        string text7;
        // Every clock mode other than manual step gets a periodic profile, and the period is
        // clamped to at least 1. A scanPeriodMs of 0 yields "NON_RT_OS_PERIODIC_1MS", and 5 yields
        // "NON_RT_OS_PERIODIC_5MS".
        if (!StartConfig.clockMode.IsClockManualStep)
        {
          var plainText = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("NON_RT_OS_PERIODIC_%dMS"));
          var num3 = StartConfig.scanPeriodMs;
          var num4 = (1 < num3) ? num3 : 1;
          text7 = plainText.Invoke(num4);
        }
        else
        {
          text7 = "NON_RT_OS_MANUAL_STEP";
        }
        var text8 = text7;
        // Whether the client is the virtual plant client decides most of the labels below and
        // several of the failure rules.
        var isVirtualPlant = client is Xg5000VirtualPlantClient;
        // Counted overruns fail the run only for a non-virtual client in periodic background clock
        // mode. The engine's own overrun latch counts in every case.
        var flag =
              !isVirtualPlant &&
              (StartConfig.clockMode.IsClockPeriodicBackground && overrunCount > 0L);
        var num5 = flag || engine.ScanOverrunLatched;
        // This is the index of the last completed scan, floored at 0, so a run with no scans
        // snapshots index 0 rather than -1.
        var num6 = Math.Max(0L, num - 1L);
        var tuple = self.readCurrentFaultSnapshot(num6);
        var stopSysStateOpt = tuple.Item1;
        var firstSessionFaultIsInProgress = tuple.Item5;
        var item = tuple.Item2;
        var res = tuple.Item3;
        var snapshotFaultOpt = tuple.Item6;
        var unresolvedFaults = tuple.Item7;
        var item2 = tuple.Item4;
        // A fault counts as active at stop if either snapshot flag is set.
        var isFaultActiveAtStop = firstSessionFaultIsInProgress || item;
        FSharpOption<SessionFaultEvent> firstFaultOpt;
        // If a fault is active at stop, the first fault of the active episode is preferred and the
        // snapshot's fault is the fallback. If no fault is active at stop, there is no first fault
        // here.
        firstFaultOpt = (isFaultActiveAtStop
          ? (object.ReferenceEquals(activeEpisodeFirstFaultOpt, null)
            ? snapshotFaultOpt
            : FSharpOption<SessionFaultEvent>.Some(activeEpisodeFirstFaultOpt.Value))
          : null);
        // Execution is physical for the virtual plant or for RealControl mode. Other modes are
        // scoped as passive observation.
        var physicalExecution = isVirtualPlant || StartConfig.mode.Equals(RealControlMode.RealControl);
        string text9;
        if (!physicalExecution)
        {
          text9 = "PASSIVE_OBSERVATION_INTEGRITY";
        }
        else
        {
          text9 = "CLOSED_LOOP_EXECUTION_AND_FAULT_FREE";
        }
        var verdictScope = text9;
        int num7;
        // A safe-cutoff failure applies only in RealControl mode, and only when safeCutoffVerified
        // is false. A virtual plant with no compiled outputs is exempt.
        if (StartConfig.mode.Equals(RealControlMode.RealControl))
        {
          if (!isVirtualPlant || compiled.outputs.Length > 0)
          {
            num7 = safeCutoffVerified ? 0 : 1;
          }
          else
          {
            num7 = 0;
          }
        }
        else
        {
          num7 = 0;
        }
        var flag2 = num7 != 0;
        // Faults still active at stop are treated as divergences only when execution is physical.
        var unresolvedRealFaults = physicalExecution && isFaultActiveAtStop;
        var divergencesExist = item2 || unresolvedRealFaults;
        // Shadow divergences fail the run only in RealShadow mode.
        var flag3 = StartConfig.mode.Equals(RealControlMode.RealShadow) && shadowDivergenceCount > 0L;
        string text10;
        // The failure checks come before the zero-scan check. For example, zero scans with the
        // overrun latch set give FAIL, not INCONCLUSIVE. Only a run with no failure and at least
        // one scan is PASS.
        if (num5)
        {
          text10 = "FAIL";
        }
        else if (flag2)
        {
          text10 = "FAIL";
        }
        else if (divergencesExist)
        {
          text10 = "FAIL";
        }
        else if (flag3)
        {
          text10 = "FAIL";
        }
        else if (num <= 0L)
        {
          text10 = "INCONCLUSIVE";
        }
        else
        {
          text10 = "PASS";
        }
        var text11 = text10;
        // This is the fieldbus provenance block. secondaryEndpoint is JSON null when none was
        // configured.
        var jsonObject2 = new JsonObject(default(JsonNodeOptions?))
        {
          ["wireAdapter"] = JsonSerializer.SerializeToNode("MELRONOR-XGT-IO/1"),
          ["primaryEndpoint"] = JsonSerializer.SerializeToNode(StartConfig.primaryEndpoint),
          ["secondaryEndpoint"] = (StartConfig.secondaryEndpointOpt is { } secondaryEndpoint ? JsonSerializer.SerializeToNode(secondaryEndpoint.Value) : null),
          ["activeEndpoint"] = JsonSerializer.SerializeToNode(client.ActiveEndpointLabel),
          ["activeTransport"] = JsonSerializer.SerializeToNode(client.ActiveTransportLabel),
          ["tcpToUdpFallbackActivated"] = JsonSerializer.SerializeToNode(client.TcpToUdpFallbackActivated),
          ["failoverCount"] = JsonSerializer.SerializeToNode(client.FailoverCount),
          ["readFramesSent"] = JsonSerializer.SerializeToNode(client.ReadFramesSent),
          ["writeFramesSent"] = JsonSerializer.SerializeToNode(client.WriteFramesSent),
          ["commErrorCount"] = JsonSerializer.SerializeToNode(client.CommErrorCount),
          ["lastRttNs"] = JsonSerializer.SerializeToNode(client.LastRttNs),
          ["shadowDivergenceCount"] = JsonSerializer.SerializeToNode(shadowDivergenceCount)
        };
        // Header fields are added only when a header was received, so these keys are absent
        // otherwise rather than null.
        var last = client.LastHeader;
        if (!object.ReferenceEquals(last, null))
        {
          var header = last.Value;
          jsonObject2["cpuFamily"] = JsonSerializer.SerializeToNode(header.CpuFamily2);
          jsonObject2["fenetAdapterKind"] = JsonSerializer.SerializeToNode(header.FenetAdapterKind2);
          // The info word is printed as four-digit hex, so a word of 10 becomes "0x000A".
          jsonObject2["plcInfoWord"] = JsonSerializer.SerializeToNode(PrintfModule.PrintFormatToStringThen<FSharpFunc<ushort, string>>(new PrintfFormat<FSharpFunc<ushort, string>, Unit, string, string, ushort>("0x%04X")).Invoke(header.PlcInfoWord2));
          jsonObject2["plcIsRun"] = JsonSerializer.SerializeToNode(header.IsRun2);
        }
        // With a virtual plant, mode, I/O plane and input source take fixed virtual labels.
        // Otherwise the mode name comes from the configured mode.
        var text12 = isVirtualPlant ? "PLC_SILS" : DsRealControlRuntime.modeName(StartConfig.mode);
        var text13 = isVirtualPlant ? "VIRTUAL_MEMORY" : "HW_PHYSICAL";
        var text14 = isVirtualPlant ? "VIRTUAL_PLANT" : "PHYSICAL";
        string text15;
        if (isVirtualPlant)
        {
          text15 = "VIRTUAL_PLANT";
        }
        else if (StartConfig.mode.Equals(RealControlMode.RealControl))
        {
          text15 = "PHYSICAL_ACTUATOR";
        }
        else
        {
          text15 = "NONE";
        }
        var text16 = text15;
        string text17;
        if (isVirtualPlant)
        {
          text17 = "DS_RT_PC";
        }
        else
        {
          // For physical clients, the output write owner is derived from the configured mode. The
          // virtual plant always reports "DS_RT_PC".
          text17 = DsRealControlRuntime.outWriteOwnerOf(StartConfig.mode);
        }
        var text18 = text17;
        // Physical sensors are required exactly when the client is not the virtual plant.
        var flag4 = !isVirtualPlant;
        string text19;
        if (isVirtualPlant)
        {
          text19 = "NOT_RUN";
        }
        else if (StartConfig.mode.Equals(RealControlMode.RealControl))
        {
          text19 = "EXECUTED";
        }
        else
        {
          text19 = "OBSERVE_ONLY";
        }
        // The physicalExecution field is this label (NOT_RUN, EXECUTED or OBSERVE_ONLY), not the
        // boolean of the same name above.
        var text20 = text19;
        var text21 = DsRealControlRuntime.safeCutoffLevelName(safeCutoffLevel);
        var writeFramesSent = client.WriteFramesSent;
        // Both validity flags are decided by XilsReceiptContract from the labels computed above.
        // The literal "IR" matches the targetLayer written into the receipt.
        var flag5 = XilsReceiptContract.computeRealControlProofValid(text12, "IR", text13, flag4, text16, text18, safeCutoffVerified);
        var flag6 = XilsReceiptContract.computeRealObservationReceiptValid(text12, text13, writeFramesSent, text18, text21);
        // executionConfig and mode carry the same label, and completedScans and totalScans carry
        // the same count. bindingDiff is parsed from stored JSON text, so text that is not valid
        // JSON makes JsonNode.Parse throw before any receipt is sealed.
        var jsonObject3 = new JsonObject(default(JsonNodeOptions?))
        {
          ["schema"] = JsonSerializer.SerializeToNode("melronor-xils-receipt/1.0"),
          ["runId"] = JsonSerializer.SerializeToNode(runId),
          ["scenarioId"] = JsonSerializer.SerializeToNode(StartConfig.scenarioId),
          ["executionConfig"] = JsonSerializer.SerializeToNode(text12),
          ["mode"] = JsonSerializer.SerializeToNode(text12),
          ["ioPlane"] = JsonSerializer.SerializeToNode(text13),
          ["inSource"] = JsonSerializer.SerializeToNode(text14),
          ["outTarget"] = JsonSerializer.SerializeToNode(text16),
          ["outWriteOwner"] = JsonSerializer.SerializeToNode(text18),
          ["requiredSensorsPhysical"] = JsonSerializer.SerializeToNode(flag4),
          ["writeFramesSent"] = JsonSerializer.SerializeToNode(writeFramesSent),
          ["safeCutoffLevel"] = JsonSerializer.SerializeToNode(text21),
          ["realControlProofValid"] = JsonSerializer.SerializeToNode(flag5),
          ["realObservationReceiptValid"] = JsonSerializer.SerializeToNode(flag6),
          ["remotePlcWatchdogRequired"] = JsonSerializer.SerializeToNode(StartConfig.mode.Equals(RealControlMode.RealControl) && !isVirtualPlant),
          ["uncontrolledDisconnectPolicy"] = JsonSerializer.SerializeToNode("REMOTE_PLC_HARDWARE_IDLE_OR_WATCHDOG_AND_SAFETY_RELAY_REQUIRED"),
          ["controllerKind"] = JsonSerializer.SerializeToNode("DS_RT_PC"),
          ["targetLayer"] = JsonSerializer.SerializeToNode("IR"),
          ["wireProtocol"] = JsonSerializer.SerializeToNode("MELRONOR-HILS-WIRE/1+MELRONOR-XGT-IO/1"),
          ["runtimeIdentity"] = XilsReceiptContract.computeRuntimeIdentity(),
          ["usesModelStep"] = JsonSerializer.SerializeToNode(0),
          ["sourceSha256"] = JsonSerializer.SerializeToNode(compiled.sourceSha256),
          ["sdfSha256"] = JsonSerializer.SerializeToNode(compiled.sdfSha256),
          ["controlIrSha256"] = JsonSerializer.SerializeToNode(compiled.controlIrSha256),
          ["corePlanSha256"] = JsonSerializer.SerializeToNode(compiled.corePlanSha256),
          ["corePlanBytes"] = JsonSerializer.SerializeToNode(compiled.corePlanBytes.Length),
          ["baseIoBindingSha256"] = JsonSerializer.SerializeToNode(compiled.baseIoBindingSha256),
          ["ioBindingSha256"] = JsonSerializer.SerializeToNode(compiled.ioBindingSha256),
          ["bindingDiff"] = JsonNode.Parse(compiled.bindingDiffJson, default(JsonNodeOptions?), default(JsonDocumentOptions)),
          ["hmiSchemaSha256"] = JsonSerializer.SerializeToNode(compiled.hmiSchemaSha256),
          ["loadedArtifactSha256"] = JsonSerializer.SerializeToNode(compiled.loadedArtifactSha256),
          ["loadedArtifactBytes"] = JsonSerializer.SerializeToNode(compiled.planBytes.Length),
          ["plantModelSha256"] = JsonSerializer.SerializeToNode(text4),
          ["plantInstanceSha256"] = JsonSerializer.SerializeToNode(text5),
          ["scenarioSha256"] = JsonSerializer.SerializeToNode(text6),
          ["numericProfile"] = JsonSerializer.SerializeToNode("NUM-PLC-V2"),
          ["clockProfile"] = JsonSerializer.SerializeToNode(text8),
          ["completedScans"] = JsonSerializer.SerializeToNode(num),
          ["totalScans"] = JsonSerializer.SerializeToNode(num),
          ["logicalTimeNs"] = JsonSerializer.SerializeToNode(text),
          ["jitterStatsNs"] = jsonObject,
          ["scanOverrunLatched"] = JsonSerializer.SerializeToNode(num5),
          ["physicalExecution"] = JsonSerializer.SerializeToNode(text20),
          ["framesSent"] = JsonSerializer.SerializeToNode(framesEncoded),
          ["framesAccepted"] = JsonSerializer.SerializeToNode(framesAccepted),
          ["crcRejected"] = JsonSerializer.SerializeToNode(engine.CrcRejectCount),
          ["wireRejected"] = JsonSerializer.SerializeToNode(engine.WireRejectCount),
          ["staleTrips"] = JsonSerializer.SerializeToNode(engine.StaleTripCount),
          ["recoverySyncCount"] = JsonSerializer.SerializeToNode(engine.RecoverySyncCount),
          ["safeCutoffVerified"] = JsonSerializer.SerializeToNode(safeCutoffVerified),
          ["hmiHeadlessBypass"] = JsonSerializer.SerializeToNode(StartConfig.hmiHeadlessBypass)
        };
        // The extra flag key appears only when the bypass is on. The boolean field above is always
        // present.
        if (StartConfig.hmiHeadlessBypass)
        {
          jsonObject3["hmiHeadlessBypassFlag"] = JsonSerializer.SerializeToNode("HMI_CFG_HEADLESS_BYPASS");
        }
        // tryBoolSlot gives None when the symbol has no bool slot. In that case stopHmiCommOk is
        // left out instead of being written as false.
        var fsharpOption11 = self.tryBoolSlot(compiled.ioPlan.HmiPlan.CommOkSymbol);
        if (!object.ReferenceEquals(fsharpOption11, null))
        {
          var fsharpOption12 = fsharpOption11;
          var value18 = fsharpOption12.Value;
          jsonObject3["stopHmiCommOk"] = JsonSerializer.SerializeToNode(engine.ReadBoolSlot(value18));
        }
        // The comm-loss alarm is read the same way and is omitted when no slot exists for that
        // symbol.
        fsharpOption11 = self.tryBoolSlot("HMI_ALM_COMM_LOSS");
        if (!object.ReferenceEquals(fsharpOption11, null))
        {
          var fsharpOption13 = fsharpOption11;
          var value19 = fsharpOption13.Value;
          jsonObject3["hmiCommLossLatched"] = JsonSerializer.SerializeToNode(engine.ReadBoolSlot(value19));
        }
        // The provenance, verdict and fault keys are added after the HMI keys, which fixes their
        // position in the object's insertion order.
        jsonObject3["xgtProvenance"] = jsonObject2;
        jsonObject3["verdictScope"] = JsonSerializer.SerializeToNode(verdictScope);
        jsonObject3["faultActiveAtStop"] = JsonSerializer.SerializeToNode(isFaultActiveAtStop);
        // stopSysState is JSON null when the snapshot held no system state.
        jsonObject3["stopSysState"] = (stopSysStateOpt is { } sysStateOpt ? JsonSerializer.SerializeToNode(sysStateOpt.Value) : null);
        jsonObject3["stopFirstFaultCode"] = JsonSerializer.SerializeToNode(res);
        // Unresolved fault work ids are copied in snapshot order.
        var jsonArray = new JsonArray(default(JsonNodeOptions?));
        var num8 = 0;
        while (num8 < unresolvedFaults.Length)
        {
          var text22 = unresolvedFaults[num8];
          jsonArray.Add(JsonSerializer.SerializeToNode(text22));
          num8++;
        }
        jsonObject3["unresolvedFaultWorkIds"] = jsonArray;
        jsonObject3["clearedFaultEpisodeCount"] = JsonSerializer.SerializeToNode(clearedFaultEpisodeCount);
        // A fault message is written only when a first fault was chosen above, meaning a fault was
        // active at stop.
        jsonObject3["fault"] = (firstFaultOpt is { } faultOpt ? JsonSerializer.SerializeToNode(DsRealControlRuntime.FormatFaultMessage(stopSysStateOpt, faultOpt.Value)) : null);
        // If no fault was active at stop, the session's first fault is reported instead, with true
        // passed rather than false. If neither exists, the value is null.
        jsonObject3["firstFault"] = ((firstFaultOpt is { } fsharpOption22) ? DsRealControlRuntime.BuildFaultJson(fsharpOption22.Value, false) : ((firstSessionFaultOpt is { } fsharpOption24) ? DsRealControlRuntime.BuildFaultJson(fsharpOption24.Value, true) : null));
        jsonObject3["verdict"] = JsonSerializer.SerializeToNode(text11);
        // For a FAIL verdict, a recorded divergence is used when present. Otherwise one is built
        // in the same order as the verdict checks: overrun, unconfirmed safe cutoff, the first
        // fault via BuildFirstDivergence, and finally an unresolved-fault marker at the last scan
        // index with sysState -1 when unknown. For any other verdict, the recorded divergence or
        // null is written.
        jsonObject3["firstDivergence"] = (string.Equals(text11, "FAIL")
          ? (firstDivergenceOpt is { } fsharpOption27
            ? fsharpOption27.Value
            : (num5
              ? XilsDivergenceSourceMap.buildUnmappableFirstDivergence("RUNTIME_SCAN_PERIOD_OVERRUN", "SCAN_PERIOD_OVERRUN", num, num * periodNs, "ALL_Q_CHANNELS", PrintfModule.PrintFormatToStringThen<FSharpFunc<long, string>>(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("<=%d ns")).Invoke(periodNs), PrintfModule.PrintFormatToStringThen<FSharpFunc<long, string>>(new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>("overrunCount=%d")).Invoke(overrunCount), new JsonObject(default(JsonNodeOptions?)), new JsonObject(default(JsonNodeOptions?)), ListModule.OfArray(new[] { "SCAN_PERIOD_OVERRUN" }))
              : (flag2
                ? XilsDivergenceSourceMap.buildUnmappableFirstDivergence("SAFE_CUTOFF_NOT_CONFIRMED", "STOP_SAFE_CUTOFF", num, num * periodNs, "ALL_Q_CHANNELS", "SafeValue(REGISTER_READBACK_CONFIRMED)", text21, new JsonObject(default(JsonNodeOptions?)), new JsonObject(default(JsonNodeOptions?)), ListModule.OfArray(new[] { "SAFE_CUTOFF_VERIFICATION_FAILED:" + text21 }))
                : ((firstFaultOpt is { } fsharpOption29)
                  ? DsRealControlRuntime.BuildFirstDivergence(this, stopSysStateOpt, fsharpOption29.Value)
                  : XilsDivergenceSourceMap.buildUnmappableFirstDivergence("UNRESOLVED_FAULT_AT_STOP", "UNRESOLVED_FAULT_AT_STOP", num6, num6 * periodNs, "HMI_SYS_STATE", "NO_ACTIVE_FAULT", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("sysState=%d")).Invoke(Operators.DefaultArg(stopSysStateOpt, -1)), new JsonObject(default(JsonNodeOptions?)), new JsonObject(default(JsonNodeOptions?)), ListModule.OfArray(new[] { "UNRESOLVED_FAULT_AT_STOP" }))))))
          : (firstDivergenceOpt is { } fsharpOption31 ? fsharpOption31.Value : null));
        // The result is only what the contract returns after validating and sealing the assembled
        // object.
        return XilsReceiptContract.validateAndSealReceipt(jsonObject3);
      }
    }
  }
}
