/*
 * Starts virtual-plant sessions and exposes their read-only views, fault evaluation and lookup
 * helpers. StartVirtual validates the start configuration, compiles the bundle, checks the
 * expected digests, then builds the session around a virtual plant client and runs one scan before
 * any background loop starts. Snapshot methods layer virtual-plant fields over the base session
 * snapshot. The internal helpers read slots in the compiled bundle through the session engine.
 * readCurrentFaultSnapshot folds several fault sources into one first-fault event with a fixed
 * priority, and tryFindWorkByTarget resolves a work by ID, then tag, then label.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.ArtifactScan;
using static Melronor.Runtime.ProductionManagement;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Runtime.XgtFieldbus;

namespace Melronor.Runtime
{
    public static partial class DsRealControlRuntime
    {
        public partial class RealControlSession : IDisposable
        {
            /// <summary>
            /// Returns Ok with a running session, or Error carrying (code, message, optional JSON
            /// detail); only digest mismatches attach detail. The steps run in a fixed order:
            /// headless check, override resolution, compile, artifact digest, core-plan digest, run
            /// ID, then session construction and the first scan. Any failure returns before a
            /// client or session is created.
            /// </summary>
            public static global::Microsoft.FSharp.Core.FSharpResult<RealControlSession, global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>> StartVirtual(RealSessionStartConfig cfg)
            {
                // The headless bypass is only accepted together with the manual-step clock; any
                // other clock mode with the bypass set is rejected before anything is compiled.
                bool headlessBypass = cfg.hmiHeadlessBypass;
                if (headlessBypass)
                {
                    RealClockMode clockMode = cfg.clockMode;
                    RealClockMode manualStep = RealClockMode.ClockManualStep;
                    if (!(clockMode.Equals(manualStep, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)))
                    {
                        return global::Microsoft.FSharp.Core.FSharpResult<RealControlSession, global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>>
                            .NewError(new global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>("VIRTUAL_KIT_HEADLESS_BYPASS_FORBIDDEN", "HMI_CFG_HEADLESS_BYPASS is only permitted in panel-less MANUAL_STEP batch replay.", (global::Microsoft.FSharp.Core.FSharpOption<JsonObject>)null));
                    }
                }
                // The resolved override map replaces cfg.addressOverrides2 both in the rebuilt
                // configuration and in the compile call below, so the compiled bundle and the
                // session agree on addresses.
                var hmiOverrideMap = resolveVirtualAddressOverrides(cfg.ds2Source, cfg.scanPeriodMs, cfg.addressOverrides2);
                var cfgWithResolvedOverrides = new RealSessionStartConfig(
                    cfg.runIdOpt,
                    cfg.scenarioId,
                    cfg.mode,
                    cfg.clockMode,
                    cfg.ds2Source,
                    cfg.primaryEndpoint,
                    cfg.secondaryEndpointOpt,
                    cfg.scanPeriodMs,
                    cfg.maxSampleAgeMsOpt,
                    cfg.socketTimeoutMs,
                    hmiOverrideMap,
                    cfg.preFlightContentionCheck,
                    cfg.activeCoilProbePermit,
                    cfg.safetyInterlockConfirmed,
                    cfg.allowContendedOutputs,
                    cfg.verifySafeCutoffReadback,
                    cfg.autoStartOnBoot,
                    cfg.hmiHeadlessBypass,
                    cfg.expectedArtifactSha256Opt,
                    cfg.expectedCorePlanSha256Opt);
                // The mode is fixed to RealControl for the compile whatever cfg.mode holds, which
                // keeps the bundle consistent with the mode forced into vcfg further down.
                var compiledResult = compileRealControlBundleCached(
                    cfgWithResolvedOverrides.ds2Source,
                    cfgWithResolvedOverrides.scanPeriodMs,
                    cfgWithResolvedOverrides.maxSampleAgeMsOpt,
                    RealControlMode.RealControl,
                    hmiOverrideMap);
                // A compile error keeps its code and message, with no JSON detail.
                if (compiledResult.IsError)
                {
                    string errMessage = compiledResult.ErrorValue.Item2;
                    string errCode = compiledResult.ErrorValue.Item1;
                    return global::Microsoft.FSharp.Core.FSharpResult<RealControlSession, global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>>
                        .NewError(new global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>(errCode, errMessage, (global::Microsoft.FSharp.Core.FSharpOption<JsonObject>)null));
                }
                CompiledRealBundle bundle = compiledResult.ResultValue;
                var expectedArtifactOpt = cfgWithResolvedOverrides.expectedArtifactSha256Opt;
                global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, string, string>> incomingArtifactMismatch;
                // An absent or whitespace-only expected artifact digest skips the check. Otherwise
                // the expected value is normalized and compared with the loaded artifact digest
                // ignoring case; a match leaves the mismatch as None.
                if (expectedArtifactOpt != null && !string.IsNullOrWhiteSpace(expectedArtifactOpt.Value))
                {
                    string expected = expectedArtifactOpt.Value;
                    string normalized = XilsReceiptContract.normalizeSha256(expected);
                    incomingArtifactMismatch = string.Equals(normalized, bundle.loadedArtifactSha256, StringComparison.OrdinalIgnoreCase)
                        ? null
                        : global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, string, string>>.Some(
                            new global::System.Tuple<string, string, string, string, string>(
                                "HILS_ARTIFACT_SHA256_MISMATCH",
                                normalized,
                                bundle.loadedArtifactSha256,
                                bundle.corePlanSha256,
                                bundle.sourceSha256));
                }
                else
                {
                    incomingArtifactMismatch = null;
                }

                var expectedCorePlanOpt = cfgWithResolvedOverrides.expectedCorePlanSha256Opt;
                global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, string, string>> incomingCorePlanMismatch;
                // The artifact check takes precedence: once it has failed, the core-plan digest is
                // not compared and the artifact mismatch flows through unchanged. Example: a wrong
                // artifact digest together with a wrong core-plan digest reports only
                // HILS_ARTIFACT_SHA256_MISMATCH.
                if (incomingArtifactMismatch != null)
                {
                    incomingCorePlanMismatch = incomingArtifactMismatch;
                }
                else if (expectedCorePlanOpt != null && !string.IsNullOrWhiteSpace(expectedCorePlanOpt.Value))
                {
                    string expected = expectedCorePlanOpt.Value;
                    string normalized = XilsReceiptContract.normalizeSha256(expected);
                    incomingCorePlanMismatch = string.Equals(normalized, bundle.corePlanSha256, StringComparison.OrdinalIgnoreCase)
                        ? null
                        : global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string, string, string, string>>.Some(
                            new global::System.Tuple<string, string, string, string, string>(
                                "HILS_CORE_PLAN_SHA256_MISMATCH",
                                normalized,
                                bundle.loadedArtifactSha256,
                                bundle.corePlanSha256,
                                bundle.sourceSha256));
                }
                else
                {
                    incomingCorePlanMismatch = null;
                }

                // The mismatch tuple holds (code, normalized expected, loaded artifact, core plan,
                // source). All three actual digests go into the JSON detail, so a caller can see
                // which of them differ from the expected value.
                if (incomingCorePlanMismatch != null)
                {
                    var m = incomingCorePlanMismatch.Value;
                    string expected = m.Item2;
                    string actualArtifact = m.Item3;
                    string actualCorePlan = m.Item4;
                    string actualSource = m.Item5;
                    var digest = new JsonObject();
                    digest["expectedSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(expected);
                    digest["loadedArtifactSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(actualArtifact);
                    digest["corePlanSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(actualCorePlan);
                    digest["sourceSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(actualSource);
                    // The curried F# format is applied in the order artifact, core plan, source,
                    // expected, which matches the order of the four %s placeholders in the text.
                    var format = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(
                        new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, global::System.Tuple<string, string, string, string>>(
                            "Compiled virtual session digest (artifact='%s', corePlan='%s', source='%s') does not match expected '%s'."));
                    string msg = format.Invoke(actualArtifact).Invoke(actualCorePlan).Invoke(actualSource).Invoke(expected);
                    return global::Microsoft.FSharp.Core.FSharpResult<RealControlSession, global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>>
                        .NewError(new global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>(m.Item1, msg, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(digest)));
                }

                var sessionCfg = cfgWithResolvedOverrides;
                string norm;
                var runIdOpt = sessionCfg.runIdOpt;
                // The run ID is kept only when its trimmed value already starts with "vk-",
                // compared ignoring case; anything else, including a blank or absent ID, gets
                // "vk-" plus the first 12 hex digits of a new GUID. Example: " VK-line7 " becomes
                // "VK-line7", while "run42" becomes a generated ID. The normalized value becomes
                // the session ID; vcfg still carries the caller's runIdOpt.
                if (runIdOpt != null && !string.IsNullOrWhiteSpace(runIdOpt.Value))
                {
                    var trimmed = runIdOpt.Value;
                    norm = trimmed.Trim().StartsWith("vk-", StringComparison.OrdinalIgnoreCase)
                        ? trimmed.Trim()
                        : "vk-" + Guid.NewGuid().ToString("N").Substring(0, 12);
                }
                else
                {
                    norm = "vk-" + Guid.NewGuid().ToString("N").Substring(0, 12);
                }

                // The session configuration forces RealControl mode and passes false for the
                // preFlightContentionCheck and activeCoilProbePermit positions; every other field
                // is copied from the resolved configuration.
                var vcfg = new RealSessionStartConfig(
                    sessionCfg.runIdOpt,
                    sessionCfg.scenarioId,
                    RealControlMode.RealControl,
                    sessionCfg.clockMode,
                    sessionCfg.ds2Source,
                    sessionCfg.primaryEndpoint,
                    sessionCfg.secondaryEndpointOpt,
                    sessionCfg.scanPeriodMs,
                    sessionCfg.maxSampleAgeMsOpt,
                    sessionCfg.socketTimeoutMs,
                    hmiOverrideMap,
                    false,
                    false,
                    sessionCfg.safetyInterlockConfirmed,
                    sessionCfg.allowContendedOutputs,
                    sessionCfg.verifySafeCutoffReadback,
                    sessionCfg.autoStartOnBoot,
                    sessionCfg.hmiHeadlessBypass,
                    sessionCfg.expectedArtifactSha256Opt,
                    sessionCfg.expectedCorePlanSha256Opt);
                // The virtual plant client gets the compiled IR, the bundle and the scan period,
                // and it stands behind the fieldbus client interface the session uses. The session
                // starts with an empty slot-contention list.
                var client = (IXgtFieldbusClient)new Xg5000VirtualPlantClient(bundle.ir, bundle, vcfg.scanPeriodMs);
                var sess = new RealControlSession(norm, vcfg, bundle, client, ListModule.Empty<XgtSlotContentionItem>());
                // The boot start is queued before the first scan so that this scan can consume it.
                if (vcfg.autoStartOnBoot)
                {
                    sess.EnqueueBootStart();
                }
                // One manual scan runs synchronously before the background loop starts, so the
                // session has a first scan by the time Ok is returned. The snapshot it returns is
                // not used.
                var snap = sess.StepManualScans(1);
                sess.StartBackgroundLoopIfNeeded();
                return global::Microsoft.FSharp.Core.FSharpResult<RealControlSession, global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>>
                    .NewOk(sess);
            }

            /// <summary>Session identifier assigned at start.</summary>
            public string RunId => this.runId;

            /// <summary>Session mode.</summary>
            public RealControlMode Mode => this.StartConfig.mode;

            /// <summary>Clock driving mode.</summary>
            public RealClockMode ClockMode => this.StartConfig.clockMode;

            /// <summary>SHA-256 of the compiled source.</summary>
            public string SourceSha256 => this.compiled.sourceSha256;

            /// <summary>SHA-256 of the core plan.</summary>
            public string CorePlanSha256 => this.compiled.corePlanSha256;

            /// <summary>SHA-256 of the loaded artifact.</summary>
            public string LoadedArtifactSha256 => this.compiled.loadedArtifactSha256;

            /// <summary>True when the session uses the PLC_SILS virtual plant client.</summary>
            public bool IsVirtualKit => this.client is Xg5000VirtualPlantClient;

            /// <summary>Virtual-kit telemetry snapshot combining session state with plant telemetry.</summary>
            public JsonObject GetVirtualSnapshotJson()
            {
                // The base snapshot is built first. The virtual fields are written over it only
                // when the client is a virtual plant client; any other client gets the base
                // snapshot unchanged.
                var inst = this;
                var core = inst.GetSnapshotJson();
                var c = this.client;
                var vcOpt = c as Xg5000VirtualPlantClient;
                if (vcOpt != null)
                {
                    var vc = (Xg5000VirtualPlantClient)vcOpt;
                    // These keys overwrite any values of the same name in the base snapshot, so a
                    // virtual session always reports mode "PLC_SILS" here even though its
                    // configuration mode is RealControl.
                    core["executionConfig"] = System.Text.Json.JsonSerializer.SerializeToNode("PLC_SILS");
                    core["mode"] = System.Text.Json.JsonSerializer.SerializeToNode("PLC_SILS");
                    core["ioPlane"] = System.Text.Json.JsonSerializer.SerializeToNode("VIRTUAL_MEMORY");
                    core["inSource"] = System.Text.Json.JsonSerializer.SerializeToNode("VIRTUAL_PLANT");
                    core["outTarget"] = System.Text.Json.JsonSerializer.SerializeToNode("VIRTUAL_PLANT");
                    core["outWriteOwner"] = System.Text.Json.JsonSerializer.SerializeToNode("DS_RT_PC");
                    core["remotePlcWatchdogRequired"] = System.Text.Json.JsonSerializer.SerializeToNode(false);
                    core["physicalExecution"] = System.Text.Json.JsonSerializer.SerializeToNode("NOT_RUN");
                    core["isVirtualKit"] = System.Text.Json.JsonSerializer.SerializeToNode(true);
                    core["virtualPlant"] = vc.BuildTelemetryJson();
                }
                return core;
            }

            /// <summary>Validates an HMI command string without enqueueing it.</summary>
            public FSharpResult<string, global::System.Tuple<string, string>> ValidateHmiCommand(string command)
            {
                var inst = this;
                return inst.validateHmiCommand(command);
            }

            /// <summary>Enqueues an HMI command; blank commands are ignored.</summary>
            public void EnqueueHmiCommand(string command)
            {
                // A null, empty or whitespace-only command returns at once without reaching the
                // queue.
                var inst = this;
                if (string.IsNullOrWhiteSpace(command))
                {
                    return;
                }
                // The enqueue result is dropped, so the caller is not told whether the command was
                // accepted.
                var r = inst.TryEnqueueHmiCommand(command);
                return;
            }

            /// <summary>Returns a production summary snapshot.</summary>
            public ProductionSummarySnapshot GetProductionSummary()
            {
                return this.prodTracker.GetSummary();
            }

            /// <summary>Builds the session snapshot.</summary>
            public JsonObject GetSnapshotJson()
            {
                var inst = this;
                return inst.BuildSnapshotJson();
            }

            /// <summary>
            /// The receipt is stopped and sealed first. Any exception from that step is caught,
            /// unwrapped when it is a RuntimeWrappedException, and not rethrown, so the
            /// cancellation source is always disposed afterwards.
            /// </summary>
            void IDisposable.Dispose()
            {
                var inst = this;
                try
                {
                    var receipt = inst.StopAndSealReceipt();
                }
                catch (global::System.Exception ex)
                {
                    var ex2 = (global::System.Exception)(ex is global::System.Runtime.CompilerServices.RuntimeWrappedException wrapped
                        ? wrapped.WrappedException
                        : ex);
                }
                this.cts.Dispose();
            }

            internal void bumpClientHeartbeat()
            {
                // Interlocked keeps the heartbeat counter correct when several threads bump it at
                // once; the new value is not used here.
                var v = System.Threading.Interlocked.Increment(ref this.clientHeartbeatSeq);
            }

            internal void addLog(string line)
            {
                // The log is capped at 512 entries. Once it is full, further lines are dropped
                // silently and the earliest entries are kept.
                if (this.logs.Count < 512)
                {
                    this.logs.Add(line);
                    return;
                }
            }

            internal FSharpOption<int> tryBoolSlot(string name)
            {
                // A name missing from the compiled map gives None rather than throwing; the int
                // and real lookups below behave the same way on their own maps.
                return MapModule.TryFind<string, int>(name, this.compiled.boolSlotByName);
            }

            internal FSharpOption<int> tryIntSlot(string name)
            {
                return MapModule.TryFind<string, int>(name, this.compiled.intSlotByName);
            }

            internal FSharpOption<int> tryRealSlot(string name)
            {
                return MapModule.TryFind<string, int>(name, this.compiled.realSlotByName);
            }

            /// <summary>
            /// Reads the current fault state; the first-fault event follows the priority
            /// math fault, R501 token collision, work fault, E-stop, HMI system fault.
            /// </summary>
            internal Tuple<FSharpOption<int>, bool, int, bool, bool, FSharpOption<SessionFaultEvent>, string[]> readCurrentFaultSnapshot(long scanSeq)
            {
                // Each optional slot is read only when the compiled bundle defines it; a missing
                // slot counts as inactive, or as None for the system state.
                var sysSlotOpt = this.hmiSysStateSlotOpt;
                FSharpFunc<int, int> rdI = new HmiSysStateCodeReader(this.engine);
                FSharpOption<int> sysState;
                if (sysSlotOpt != null)
                {
                    FSharpOption<int> some = sysSlotOpt;
                    var v = some.Value;
                    sysState = FSharpOption<int>.Some(rdI.Invoke(v));
                }
                else
                {
                    sysState = null;
                }
                var sy = sysState;
                // A system state of 99 or 90 counts as an HMI system-state fault. This flag is not
                // part of faultActive below, but it can still select the last event branch, so
                // state 90 alone yields an event while degradedActive stays false.
                bool hmi900Active = sy != null && (sy.Value == 99 || sy.Value == 90);
                var faultCodeSlotOpt = this.hmiFirstFaultCodeSlotOpt;
                FSharpFunc<int, int> rdFc = new FirstFaultCodeReader(this.engine);
                FSharpOption<int> hmiFc;
                if (faultCodeSlotOpt != null)
                {
                    FSharpOption<int> some = faultCodeSlotOpt;
                    var v = some.Value;
                    hmiFc = FSharpOption<int>.Some(rdFc.Invoke(v));
                }
                else
                {
                    hmiFc = null;
                }
                // With no first-fault-code slot the code is 0, which every later branch reads as
                // "no HMI code supplied".
                int hmiFaultCode;
                if (hmiFc != null)
                {
                    hmiFaultCode = hmiFc.Value;
                }
                else
                {
                    hmiFaultCode = 0;
                }
                int firstHmiCode = hmiFaultCode;
                bool mActive;
                var mathOpt = this.errMathFaultSlotOpt;
                FSharpFunc<int, bool> rdMath = new MathFaultSlotActiveReader(this.engine);
                // The engine's own math-fault flag takes precedence; the math-fault slot is read
                // only when that flag is clear.
                if (this.engine.MathFaultActive)
                {
                    mActive = true;
                }
                else if (mathOpt != null)
                {
                    FSharpOption<int> some = mathOpt;
                    var v = some.Value;
                    mActive = rdMath.Invoke(v);
                }
                else
                {
                    mActive = false;
                }
                bool mathActive = mActive;
                var r501Opt = this.errR501SlotOpt;
                FSharpFunc<int, bool> rdR501 = new R501SlotActiveReader(this.engine);
                bool r5Hit;
                if (r501Opt != null)
                {
                    FSharpOption<int> some = r501Opt;
                    var v = some.Value;
                    r5Hit = rdR501.Invoke(v);
                }
                else
                {
                    r5Hit = false;
                }
                bool reasonR501 = r5Hit;
                var estopOpt = this.hmiEstopSlotOpt;
                FSharpFunc<int, bool> rdEstop = new EstopSlotActiveReader(this.engine);
                bool estopOn;
                if (estopOpt != null)
                {
                    FSharpOption<int> some = estopOpt;
                    var v = some.Value;
                    estopOn = rdEstop.Invoke(v);
                }
                else
                {
                    estopOn = false;
                }
                bool estop = estopOn;
                var anyOpt = this.hmiAnyFaultSlotOpt;
                FSharpFunc<int, bool> rdAny = new EstopSlotActiveReader(this.engine);
                bool anyHmiOn;
                if (anyOpt != null)
                {
                    FSharpOption<int> some = anyOpt;
                    var v = some.Value;
                    anyHmiOn = rdAny.Invoke(v);
                }
                else
                {
                    anyHmiOn = false;
                }
                bool anyHmi = anyHmiOn;
                // ArrayModule.Choose keeps only the works for which the chooser returns Some, in
                // array order, and each kept entry carries the work's index, its slots and a tag
                // string. The first entry decides the work-fault event, and all entries feed the
                // changed-work list.
                Tuple<int, WorkWatchSlots, string>[] workFaults = ArrayModule.Choose<Tuple<int, WorkWatchSlots>, Tuple<int, WorkWatchSlots, string>>(
                    new FirstMatchingSlot(this),
                    ArrayModule.Indexed<WorkWatchSlots>(this.compiled.works));
                bool workFault = workFaults.Length > 0;
                var sysStateOpt = sysState;
                // Degraded is any active source or a positive HMI fault code.
                bool faultActive = mathActive || reasonR501 || workFault || estop || anyHmi || (hmiFaultCode > 0);
                FSharpOption<SessionFaultEvent> faultEventOpt;
                // Only one event is produced, chosen in the order math fault, R501 collision, work
                // fault, E-stop, HMI system fault. A positive HMI fault code always replaces each
                // branch's default code. The timestamp is scanSeq times periodNs; for example scan
                // 10 with a 10,000,000 ns period gives 100,000,000.
                if (mathActive)
                {
                    long v = scanSeq;
                    long ts = scanSeq * this.periodNs;
                    string wf = "RT_KERNEL_MATH_FAULT";
                    int fc;
                    if (hmiFaultCode > 0)
                    {
                        fc = hmiFaultCode;
                    }
                    else
                    {
                        // Default code for a math fault when the HMI gives none.
                        fc = 900;
                    }
                    faultEventOpt = FSharpOption<SessionFaultEvent>.Some(new SessionFaultEvent(v, ts, wf, fc, null, null, null, "ERR_MATH_FAULT_STATE", sysStateOpt));
                }
                else if (reasonR501)
                {
                    long v = scanSeq;
                    long ts = scanSeq * this.periodNs;
                    string wf = "TOKEN_COLLISION_R501";
                    int fc;
                    if (hmiFaultCode > 0)
                    {
                        fc = hmiFaultCode;
                    }
                    else
                    {
                        fc = 501;
                    }
                    faultEventOpt = FSharpOption<SessionFaultEvent>.Some(new SessionFaultEvent(v, ts, wf, fc, null, null, null, "ERR_TOKEN_COLLISION_R501", sysStateOpt));
                }
                else if (workFaults.Length > 0)
                {
                    // The first faulted work in array order is reported; any others only appear in
                    // the returned ID list.
                    var hit = workFaults[0];
                    int idx = hit.Item1;
                    var w = hit.Item2;
                    string tag = hit.Item3;
                    long v = scanSeq;
                    long ts = scanSeq * this.periodNs;
                    string wf;
                    // Only the tag "HS03", compared ordinally, gets the watchdog fault name; every
                    // other tag is appended to "WORK_FAULT_".
                    if (string.Equals(tag, "HS03", StringComparison.Ordinal))
                    {
                        wf = "WORK_WATCHDOG_HS03";
                    }
                    else
                    {
                        wf = "WORK_FAULT_" + tag;
                    }
                    int fc;
                    if (hmiFaultCode > 0)
                    {
                        fc = hmiFaultCode;
                    }
                    else
                    {
                        // The default code is 1001 plus the work's index in the compiled array.
                        // Example: the third work (index 2) with HMI code 0 gives 1003.
                        fc = 1001 + idx;
                    }
                    // Work events carry the work's ID, qualified ID and source name, and a symbol
                    // built as the work ID plus ".FAULT_" plus the tag.
                    faultEventOpt = FSharpOption<SessionFaultEvent>.Some(new SessionFaultEvent(v, ts, wf, fc, FSharpOption<string>.Some(w.WorkIdStore), FSharpOption<string>.Some(w.QualifiedIdStore), FSharpOption<string>.Some(w.SourceNameStore), w.WorkIdStore + ".FAULT_" + tag, sysStateOpt));
                }
                else if (estop)
                {
                    long v = scanSeq;
                    long ts = scanSeq * this.periodNs;
                    string wf = "HMI_ESTOP";
                    int fc;
                    if (hmiFaultCode > 0)
                    {
                        fc = hmiFaultCode;
                    }
                    else
                    {
                        fc = 1;
                    }
                    // The E-stop event uses the E-stop symbol from the compiled HMI plan.
                    faultEventOpt = FSharpOption<SessionFaultEvent>.Some(new SessionFaultEvent(v, ts, wf, fc, null, null, null, this.compiled.ioPlan.HmiPlan.EstopSymbol, sysStateOpt));
                }
                else if (anyHmi || hmiFaultCode > 0 || hmi900Active)
                {
                    long v = scanSeq;
                    long ts = scanSeq * this.periodNs;
                    string wf = "HMI_SYS_FAULT_99";
                    int fc;
                    if (hmiFaultCode > 0)
                    {
                        fc = hmiFaultCode;
                    }
                    else
                    {
                        fc = 99;
                    }
                    faultEventOpt = FSharpOption<SessionFaultEvent>.Some(new SessionFaultEvent(v, ts, wf, fc, null, null, null, "HMI_SYS_STATE", sysStateOpt));
                }
                else
                {
                    faultEventOpt = null;
                }
                var firOpt = faultEventOpt;
                var degradedActive = faultActive;
                var mathLatched = mathActive;
                int firCode = firstHmiCode;
                bool sysStateFault = hmi900Active;
                var sysOpt = sysState;
                int workCount = workFaults.Length;
                // The changed list maps each faulted work to its ID and removes duplicate IDs;
                // Distinct keeps first-seen order.
                string[] workFaultChanged = new string[workCount];
                for (int i = 0; i < workFaultChanged.Length; i++)
                {
                    workFaultChanged[i] = workFaults[i].Item2.WorkIdStore;
                }
                // The tuple holds (system state, state 90/99 flag, raw HMI first-fault code, math
                // fault, degraded, first-fault event, faulted work IDs).
                return new Tuple<FSharpOption<int>, bool, int, bool, bool, FSharpOption<SessionFaultEvent>, string[]>(sysOpt, sysStateFault, firCode, mathLatched, degradedActive, firOpt, workFaultChanged.Distinct().ToArray());
            }

            internal void clearAllJogs()
            {
                // Each work that has a jog-request slot has it written false; works without one
                // are skipped.
                var slots = this.compiled.works;
                for (int i = 0; i < slots.Length; i++)
                {
                    var s = slots[i];
                    FSharpOption<int> pjSlotOpt = s.JogReqSlotOptStore;
                    if (pjSlotOpt != null)
                    {
                        var pj = pjSlotOpt.Value;
                        engine.WriteBoolSlot(pj, false);
                    }
                }
            }

            internal FSharpOption<WorkWatchSlots> tryFindWorkByTarget(string target)
            {
                // The target must not be null, since Trim is called on it directly. A target that
                // is empty after trimming returns None.
                var t = target.Trim();
                if (string.IsNullOrEmpty(t))
                {
                    return null;
                }
                // Matching is tiered: an ID match anywhere in the array beats any tag match, and a
                // tag match beats any label match. Within a tier, the first matching work in array
                // order wins.
                var byId = ArrayModule.TryFind<WorkWatchSlots>(new WorkIdMatcher(t), this.compiled.works);
                FSharpOption<WorkWatchSlots> hitT;
                if (byId != null)
                {
                    hitT = byId;
                }
                else
                {
                    hitT = ArrayModule.TryFind<WorkWatchSlots>(new WorkTagMatcher(t), this.compiled.works);
                }
                FSharpOption<WorkWatchSlots> hit;
                if (hitT != null)
                {
                    hit = hitT;
                    return hit;
                }
                // Labels are tried only when neither an ID nor a tag matched; if nothing matches,
                // the result is None.
                hit = ArrayModule.TryFind<WorkWatchSlots>(new WorkLabelMatcher(t), this.compiled.works);
                return hit;
            }
        }
    }
}
