using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The AAS repository sync/promote tools and the PLC device tools (connect, read, write,
    // deploy) over the in-process SILS sandbox their spec names (HostMcpSpecs.2).
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>The promotion tiers of AAS-TIER-POLICY-1, in order.</summary>
            internal static readonly string[] aasSandboxTiers = { "Ver01", "Ver02", "Ver03" };

            /// <summary>
            /// melronor.aas.sync / melronor.aas.promote: compiles the given source (else the
            /// active project), verifies it and registers its shell and submodels in the AAS
            /// repository; promote then runs the Type-3 sandbox promotion policy and writes its
            /// outcome onto the registered SequenceControlData submodels.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> aasSyncResult(string op, FSharpOption<JsonObject> payloadOpt, bool isRemoteHttp)
            {
                string target = firstPayloadString(payloadOpt, "targetVersion");
                if (target.Length == 0) target = "Ver03";
                int targetTier = Array.IndexOf(aasSandboxTiers, target);
                if (targetTier < 0)
                    return FSharpResult<JsonObject, Tuple<string, string>>.NewError(Tuple.Create("AAS-E400_UNKNOWN_TARGET_VERSION", $"targetVersion '{target}' is not a sandbox tier (Ver01, Ver02 or Ver03)."));
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, !isRemoteHttp);
                ControlProjectIr ir = analyzed.Item5;
                VerificationReport report = this.verifyForWorkspace(ir);
                AasRegistrationResult reg = this.aasRepo.RegisterFromIr(ir, report);
                if (!isRemoteHttp)
                {
                    this.lastVerify = report;
                    this.lastAasReg = reg;
                }
                var result = new JsonObject();
                result["projectName"] = JsonValue.Create(ir.ProjectName);
                result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(analyzed.Item1));
                result["txId"] = JsonValue.Create(reg.TxId);
                result["shellId"] = JsonValue.Create(reg.ShellId);
                result["status"] = JsonValue.Create(reg.Status);
                result["stagingPath"] = JsonValue.Create(reg.StagingPath);
                var submodels = new JsonArray();
                foreach (AasSubmodelDoc sm in reg.Submodels) submodels.Add(JsonValue.Create(sm.Id));
                result["submodelCount"] = JsonValue.Create(submodels.Count);
                result["submodelIds"] = submodels;
                result["evidenceStatus"] = JsonValue.Create(report.EvidenceStatus);
                result["scansVerified"] = JsonValue.Create(report.ScansVerified);
                if (string.Equals(op, "melronor.aas.promote", StringComparison.Ordinal))
                {
                    SandboxPromotionResult promo = this.aasRepo.EvaluateType3SandboxPromotion(ir, report);
                    int reachedTier = Array.IndexOf(aasSandboxTiers, promo.TargetVersion);
                    var p = new JsonObject();
                    p["tierPolicy"] = JsonValue.Create("AAS-TIER-POLICY-1");
                    p["requestedVersion"] = JsonValue.Create(target);
                    p["fromVersion"] = JsonValue.Create(promo.FromVersion);
                    p["targetVersion"] = JsonValue.Create(promo.TargetVersion);
                    p["promoted"] = JsonValue.Create(promo.Promoted);
                    p["requestedVersionReached"] = JsonValue.Create(promo.Promoted && reachedTier >= targetTier);
                    p["ver01SimPass"] = JsonValue.Create(promo.Ver01SimPass);
                    p["ver02CollisionFree"] = JsonValue.Create(promo.Ver02CollisionFree);
                    p["ver03ZeroAstPlcSilsPass"] = JsonValue.Create(promo.Ver03ZeroAstPlcSilsPass);
                    p["zoneMutexSafe"] = JsonValue.Create(promo.ZoneMutexSafe);
                    p["zeroCollision"] = JsonValue.Create(promo.ZeroCollision);
                    p["tokenConservation"] = JsonValue.Create(promo.TokenConservation);
                    p["firstDivergenceNull"] = JsonValue.Create(promo.FirstDivergenceNull);
                    p["reason"] = JsonValue.Create(promo.Reason);
                    result["sandboxPromotion"] = p;
                }
                return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(result);
            }

            /// <summary>
            /// The in-process SILS sandbox of the PLC device tools: the endpoint it was opened
            /// for, the virtual memory areas (by XGT device area) and the deployed source's IR
            /// with its scan state in the runtime's pure-logic scan kernel (as the DS-SILS
            /// baseline runs it). Nothing here opens a socket or drives a physical output.
            /// </summary>
            internal sealed class PlcSilsSandbox
            {
                internal readonly object gate = new object();
                internal readonly string endpoint;
                internal readonly string host;
                internal readonly int port;
                internal readonly string cpu;
                internal readonly Dictionary<string, byte[]> areas = new Dictionary<string, byte[]>(StringComparer.Ordinal);
                internal ControlProjectIr ir;
                internal ScanState scanState;
                internal string deployedTargetProfile;
                internal Dictionary<string, string> commandInputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                internal PlcSilsSandbox(string endpoint, string host, int port, string cpu)
                {
                    this.endpoint = endpoint;
                    this.host = host;
                    this.port = port;
                    this.cpu = cpu;
                }

                internal byte[] area(string name, int needed)
                {
                    if (!areas.TryGetValue(name, out byte[] bytes) || bytes.Length < needed)
                    {
                        var grown = new byte[Math.Max(needed, 256)];
                        if (bytes != null) Buffer.BlockCopy(bytes, 0, grown, 0, bytes.Length);
                        areas[name] = grown;
                        bytes = grown;
                    }
                    return bytes;
                }
            }

            internal PlcSilsSandbox plcSandbox;

            static FSharpResult<JsonObject, Tuple<string, string>> plcError(string code, string message) =>
                FSharpResult<JsonObject, Tuple<string, string>>.NewError(Tuple.Create(code, message));

            /// <summary>
            /// Parses a sils://host:port/CPU endpoint. Any other scheme is a physical PLC, which
            /// the device tools refuse.
            /// </summary>
            internal static FSharpResult<PlcSilsSandbox, Tuple<string, string>> parseSilsEndpoint(string endpoint)
            {
                if (!Uri.TryCreate(endpoint, UriKind.Absolute, out Uri uri))
                    return FSharpResult<PlcSilsSandbox, Tuple<string, string>>.NewError(Tuple.Create("PLC-E400_INVALID_ENDPOINT", $"endpoint '{endpoint}' is not a URI; use sils://127.0.0.1:5020/XGI-CPUU."));
                if (!string.Equals(uri.Scheme, "sils", StringComparison.OrdinalIgnoreCase))
                    return FSharpResult<PlcSilsSandbox, Tuple<string, string>>.NewError(Tuple.Create("PLC-E403_PHYSICAL_PLC_UNSUPPORTED", $"endpoint scheme '{uri.Scheme}' is not the in-process SILS sandbox; physical PLC connections are unsupported."));
                string cpu = uri.AbsolutePath.Trim('/');
                if (cpu.Length == 0 || uri.Port <= 0)
                    return FSharpResult<PlcSilsSandbox, Tuple<string, string>>.NewError(Tuple.Create("PLC-E400_INVALID_ENDPOINT", $"endpoint '{endpoint}' needs a port and a CPU profile, as in sils://127.0.0.1:5020/XGI-CPUU."));
                return FSharpResult<PlcSilsSandbox, Tuple<string, string>>.NewOk(new PlcSilsSandbox(uri.GetLeftPart(UriPartial.Path), uri.Host, uri.Port, cpu));
            }

            static JsonObject plcSandboxJson(PlcSilsSandbox sb)
            {
                var o = new JsonObject();
                o["endpoint"] = JsonValue.Create(sb.endpoint);
                o["mode"] = JsonValue.Create("SILS_SANDBOX");
                o["host"] = JsonValue.Create(sb.host);
                o["port"] = JsonValue.Create(sb.port);
                o["cpu"] = JsonValue.Create(sb.cpu);
                o["inProcess"] = JsonValue.Create(true);
                o["physicalIo"] = JsonValue.Create(false);
                o["deployed"] = JsonValue.Create(sb.ir != null);
                return o;
            }

            /// <summary>melronor.plc.connect: opens (or reopens) the sandbox for a sils:// endpoint.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> plcConnectResult(FSharpOption<JsonObject> payloadOpt)
            {
                string endpoint = firstPayloadString(payloadOpt, "endpoint");
                if (endpoint.Length == 0)
                    return plcError("HOST-E422_MISSING_REQUIRED_ARGUMENT", "Missing required argument 'endpoint' (sils://127.0.0.1:5020/XGI-CPUU).");
                var parsed = parseSilsEndpoint(endpoint);
                if (parsed.IsError) return FSharpResult<JsonObject, Tuple<string, string>>.NewError(parsed.ErrorValue);
                PlcSilsSandbox sb = parsed.ResultValue;
                var prior = this.plcSandbox;
                if (prior != null && string.Equals(prior.endpoint, sb.endpoint, StringComparison.OrdinalIgnoreCase)) sb = prior;
                this.plcSandbox = sb;
                var result = plcSandboxJson(sb);
                result["status"] = JsonValue.Create("CONNECTED");
                return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(result);
            }

            /// <summary>
            /// One scan of the deployed IR in the scan kernel: the sandbox bit of each bool input a
            /// work or one of its calls declares is the input snapshot the kernel's sensing steps
            /// read (a work's own sensor, and a call's while the call runs); after the scan each bool
            /// output is written its declared value while its work holds its output intent, a
            /// call's while the device holds it for that call, as the SILS plan binds each call's
            /// own I/O (SilsIrCompiler). The caller holds the sandbox gate.
            /// </summary>
            static ScanState plcStepScan(PlcSilsSandbox sb, ControlProjectIr ir, ScanState state, FSharpSet<string> starts)
            {
                var bits = new List<Tuple<IrWork, int, Tuple<string, PlantPortType, string, string>, XgtFieldbus.XgtResolvedAddress, string, string>>();
                foreach (IrWork w in ir.Works)
                {
                    var owned = new List<Tuple<int, string, FSharpList<string>>> { Tuple.Create(-1, w.Id, w.IoSpecs) };
                    foreach (var call in Melronor.Codegen.CodegenEngine.resolveCallSpecs(ir, w)) owned.Add(Tuple.Create(owned.Count - 1, call.Item2, call.Item1.IoSpecs));
                    foreach (var (k, target, specs) in owned)
                        foreach (string spec in specs)
                        {
                            if (!SilsIrCompiler.ioRegex.IsMatch(spec)) continue;
                            var io = SilsIrCompiler.parseIo(spec);
                            var a = XgtFieldbus.tryParseAddress(io.Item3);
                            if (a.IsOk && io.Item2.IsPlantBoolType && XgtFieldbus.bitWidthOf(a.ResultValue.DataSize) == 1) bits.Add(Tuple.Create(w, k, io, a.ResultValue, spec, target));
                        }
                }
                FSharpMap<string, ScalarValue> snapshot = ir.InputSnapshot;
                foreach (var b in bits)
                    if (string.Equals(b.Item3.Item1, "input"))
                        snapshot = snapshot.Add(b.Item3.Item3, ScalarValue.NewBooleanValue((sb.area(b.Item4.DeviceArea, b.Item4.ByteOffset + 1)[b.Item4.ByteOffset] & (1 << b.Item4.BitInByte)) != 0));
                ir = RuntimeEngine.withInputSnapshot(ir, snapshot);
                GuardEnvironment env = ClosedInitialGuard.environment(ir);
                FSharpFunc<string, bool> finishOf = FuncConvert.FromFunc<string, bool>(id => state.works.ContainsKey(id) && state.works[id].phaseValue.IsFinish);
                var guard = FuncConvert.FromFunc((IrWork w, bool fallback, FSharpOption<string> expr) =>
                    ClosedInitialGuard.evaluateRequired(env, finishOf, Operators.DefaultArg(MapModule.TryFind(w.Id, state.workTokenFields), MapModule.Empty<string, ScalarValue>()), w, fallback, expr));
                var all = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc<IrWork, string>(w => w.Id), ir.Works));
                ScanState next = RuntimeEngine.stepMilsScan1(new MilsScanSettings(guard, MapModule.Empty<string, int>(), all, all, all, SetModule.Empty<string>()), ir, state, starts).Item1;
                var driven = new Dictionary<string, Tuple<XgtFieldbus.XgtResolvedAddress, bool>>(StringComparer.Ordinal);
                foreach (var b in bits)
                {
                    if (!string.Equals(b.Item3.Item1, "output")) continue;
                    WorkRuntimeState ws = next.works[b.Item1.Id];
                    bool active = next.works[b.Item6].outputIntentFlag && (b.Item2 < 0 || b.Item2 < ws.callPhasesValues.Length && ws.callPhasesValues[b.Item2] == 1);
                    FSharpOption<AstOutputSpec> output = StructuredIoSpec.tryParseOutput(b.Item5);
                    FSharpOption<ScalarValue> value = output == null ? null : IoBindingBuilderV2.tryParseScalarLiteral(ScalarKind.BooleanKind, output.Value.ValueExpr);
                    string key = b.Item4.DeviceArea + b.Item4.BitOffset;
                    if (active || !driven.ContainsKey(key)) driven[key] = Tuple.Create(b.Item4, active && (value == null || value.Value.Equals(ScalarValue.NewBooleanValue(true))));
                }
                foreach (var d in driven.Values)
                {
                    byte[] bytes = sb.area(d.Item1.DeviceArea, d.Item1.ByteOffset + 1);
                    bytes[d.Item1.ByteOffset] = d.Item2 ? (byte)(bytes[d.Item1.ByteOffset] | (1 << d.Item1.BitInByte)) : (byte)(bytes[d.Item1.ByteOffset] & ~(1 << d.Item1.BitInByte));
                }
                return next;
            }

            FSharpResult<XgtFieldbus.XgtResolvedAddress, Tuple<string, string>> plcAddress(string raw)
            {
                var r = XgtFieldbus.tryParseAddress(raw);
                if (r.IsError) return FSharpResult<XgtFieldbus.XgtResolvedAddress, Tuple<string, string>>.NewError(Tuple.Create("PLC-E400_INVALID_ADDRESS", $"'{raw}': {r.ErrorValue}"));
                return FSharpResult<XgtFieldbus.XgtResolvedAddress, Tuple<string, string>>.NewOk(r.ResultValue);
            }

            /// <summary>
            /// melronor.plc.write: one virtual boolean bit (%IX/%QX/%MX) of the sandbox; with a
            /// program deployed, the kernel then runs one scan that reads it.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> plcWriteResult(FSharpOption<JsonObject> payloadOpt)
            {
                PlcSilsSandbox sb = this.plcSandbox;
                if (sb == null) return plcError("PLC-E409_NOT_CONNECTED", "No SILS sandbox is connected; call melronor.plc.connect first.");
                string address = firstPayloadString(payloadOpt, "address", "tag");
                if (address.Length == 0) return plcError("HOST-E422_MISSING_REQUIRED_ARGUMENT", "Missing required argument 'address'.");
                JsonNode valueNode = payloadOpt == null ? null : payloadOpt.Value["value"];
                if (valueNode == null) return plcError("HOST-E422_MISSING_REQUIRED_ARGUMENT", "Missing required argument 'value'.");
                if (!(valueNode is JsonValue jv && jv.TryGetValue<bool>(out bool value)))
                    return plcError("PLC-E400_INVALID_VALUE", "'value' must be a boolean.");
                // The command input of a deployed api source starts its command work, as the PLC
                // program's IF API_<sys>_CMD_IN THEN W_<cmd>_START_SIG := TRUE does.
                if (sb.commandInputs.TryGetValue(address.Trim(), out string commandWork))
                {
                    lock (sb.gate) sb.scanState = plcStepScan(sb, sb.ir, sb.scanState, value ? SetModule.Singleton(commandWork) : SetModule.Empty<string>());
                }
                else
                {
                    var addr = plcAddress(address);
                    if (addr.IsError) return FSharpResult<JsonObject, Tuple<string, string>>.NewError(addr.ErrorValue);
                    var a = addr.ResultValue;
                    string area = a.DeviceArea;
                    if (XgtFieldbus.bitWidthOf(a.DataSize) != 1 || !(area == "I" || area == "Q" || area == "M"))
                        return plcError("PLC-E400_INVALID_ADDRESS", $"'{address}' is not a boolean bit address (%IX/%QX/%MX).");
                    lock (sb.gate)
                    {
                        byte[] bytes = sb.area(area, a.ByteOffset + 1);
                        byte mask = (byte)(1 << a.BitInByte);
                        bytes[a.ByteOffset] = value ? (byte)(bytes[a.ByteOffset] | mask) : (byte)(bytes[a.ByteOffset] & ~mask);
                        if (sb.ir != null) sb.scanState = plcStepScan(sb, sb.ir, sb.scanState, SetModule.Empty<string>());
                    }
                }
                var result = new JsonObject();
                result["endpoint"] = JsonValue.Create(sb.endpoint);
                result["address"] = JsonValue.Create(address.Trim().ToUpperInvariant());
                result["value"] = JsonValue.Create(value);
                result["virtual"] = JsonValue.Create(true);
                result["physicalOutputWritten"] = JsonValue.Create(false);
                return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(result);
            }

            /// <summary>
            /// melronor.plc.read: the listed addresses from the sandbox memory (a bit as a boolean,
            /// a byte/word as its unsigned little-endian value), and the works of the deployed
            /// source (optionally filtered by workIds) with their phase in the scan kernel.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> plcReadResult(FSharpOption<JsonObject> payloadOpt)
            {
                PlcSilsSandbox sb = this.plcSandbox;
                if (sb == null) return plcError("PLC-E409_NOT_CONNECTED", "No SILS sandbox is connected; call melronor.plc.connect first.");
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                var values = new JsonArray();
                if (p["addresses"] is JsonArray addrs)
                {
                    foreach (JsonNode n in addrs)
                    {
                        string raw = n is JsonValue v && v.TryGetValue<string>(out string s) ? s : "";
                        var addr = plcAddress(raw);
                        if (addr.IsError) return FSharpResult<JsonObject, Tuple<string, string>>.NewError(addr.ErrorValue);
                        var a = addr.ResultValue;
                        var entry = new JsonObject();
                        entry["address"] = JsonValue.Create(raw.Trim().ToUpperInvariant());
                        lock (sb.gate)
                        {
                            int width = Math.Max(1, XgtFieldbus.byteWidthOf(a.DataSize));
                            byte[] bytes = sb.area(a.DeviceArea, a.ByteOffset + width);
                            if (XgtFieldbus.bitWidthOf(a.DataSize) == 1)
                            {
                                entry["value"] = JsonValue.Create((bytes[a.ByteOffset] & (1 << a.BitInByte)) != 0);
                            }
                            else
                            {
                                ulong acc = 0;
                                for (int i = width - 1; i >= 0; i--) acc = (acc << 8) | bytes[a.ByteOffset + i];
                                entry["value"] = JsonValue.Create(acc);
                            }
                        }
                        values.Add(entry);
                    }
                }
                var wanted = new HashSet<string>(StringComparer.Ordinal);
                if (p["workIds"] is JsonArray ids)
                    foreach (JsonNode n in ids)
                        if (n is JsonValue v && v.TryGetValue<string>(out string s) && !string.IsNullOrWhiteSpace(s)) wanted.Add(s.Trim());
                var works = new JsonArray();
                long scan = 0;
                if (sb.scanState != null)
                {
                    scan = sb.scanState.ScanIndex;
                    foreach (KeyValuePair<string, WorkRuntimeState> kv in sb.scanState.Works)
                    {
                        if (wanted.Count > 0 && !wanted.Contains(kv.Key)) continue;
                        var w = new JsonObject();
                        w["workId"] = JsonValue.Create(kv.Key);
                        w["phase"] = JsonValue.Create(kv.Value.Phase.ToString());
                        works.Add(w);
                    }
                }
                var result = new JsonObject();
                result["endpoint"] = JsonValue.Create(sb.endpoint);
                result["deployed"] = JsonValue.Create(sb.ir != null);
                result["scan"] = JsonValue.Create(scan);
                result["values"] = values;
                result["works"] = works;
                return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(result);
            }

            /// <summary>
            /// melronor.plc.deploy: compiles the source (else the active project), checks the
            /// expected seal digest, loads its IR into the sandbox's scan kernel and runs the first
            /// scan with the entry works started. The endpoint, when given, must be the connected
            /// sandbox's.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> plcDeployResult(FSharpOption<JsonObject> payloadOpt, bool isRemoteHttp)
            {
                string endpoint = firstPayloadString(payloadOpt, "endpoint");
                PlcSilsSandbox sb = this.plcSandbox;
                if (endpoint.Length > 0)
                {
                    var parsed = parseSilsEndpoint(endpoint);
                    if (parsed.IsError) return FSharpResult<JsonObject, Tuple<string, string>>.NewError(parsed.ErrorValue);
                    if (sb == null || !string.Equals(sb.endpoint, parsed.ResultValue.endpoint, StringComparison.OrdinalIgnoreCase))
                        return plcError("PLC-E409_NOT_CONNECTED", $"endpoint '{endpoint}' is not the connected SILS sandbox; call melronor.plc.connect first.");
                }
                if (sb == null) return plcError("PLC-E409_NOT_CONNECTED", "No SILS sandbox is connected; call melronor.plc.connect first.");
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, !isRemoteHttp);
                string source = analyzed.Item1;
                ControlProjectIr ir = analyzed.Item5;
                var enriched = CoreEngine.buildEnrichedSdfMetadata(source, analyzed.Item2, ir.ScanPeriodMs);
                string expectedSeal = firstPayloadString(payloadOpt, "sealDigest");
                if (expectedSeal.Length > 0 && !string.Equals(expectedSeal, enriched.Seal.SealDigest, StringComparison.Ordinal))
                    return plcError("PLC-E409_SEAL_MISMATCH", $"sealDigest '{expectedSeal}' does not match the source's seal '{enriched.Seal.SealDigest}'.");
                // A source with an api waits for its command input, which its PLC program declares
                // (API_<sys>_CMD_IN, the first commit's TypedPlcIr); plc.write of it starts the round.
                var commands = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (ir.EntryWorkIds.IsEmpty)
                    foreach (Melronor.Codegen.TypedPlcIr.PlcVarSpec v in Melronor.Codegen.TypedPlcIr.lowerProject(analyzed.Item2, ir).Variables)
                        if (string.Equals(v.Role, "COMMAND_INPUT")) commands[v.AddressOpt != null ? v.AddressOpt.Value : v.Name] = v.OwnerWorkId;
                if (ir.EntryWorkIds.IsEmpty && commands.Count == 0)
                    return plcError("PLC-E422_NO_ENTRY_WORK", "The source has no entry work to start in the SILS sandbox.");
                // The sandbox's scan kernel applies no token field writes.
                ClosedInitialGuard.requireTokenAssignmentsAbsent(ir);
                string sha = HostSerializers.computeSha256Hex(source);
                ScanState initial = RuntimeEngine.initScanStateWithOriginBoot(ir, MapModule.Empty<string, int>(), false);
                string profile = firstPayloadString(payloadOpt, "targetProfile");
                ScanState first;
                lock (sb.gate)
                {
                    first = plcStepScan(sb, ir, initial, SetModule.OfList(ir.EntryWorkIds));
                    sb.ir = ir;
                    sb.scanState = first;
                    sb.commandInputs = commands;
                    sb.deployedTargetProfile = profile.Length > 0 ? profile : sb.cpu;
                }
                var result = plcSandboxJson(sb);
                result["status"] = JsonValue.Create("DEPLOYED");
                result["projectName"] = JsonValue.Create(ir.ProjectName);
                result["sourceSha256"] = JsonValue.Create(sha);
                result["sealDigest"] = JsonValue.Create(enriched.Seal.SealDigest);
                result["targetProfile"] = JsonValue.Create(sb.deployedTargetProfile);
                result["works"] = JsonValue.Create(ir.Works.Length);
                result["entryWorkId"] = JsonValue.Create(ir.EntryWorkIds.IsEmpty ? null : ir.EntryWorkIds.Head);
                result["commandInputs"] = new JsonArray(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(commands.Keys, k => (JsonNode)JsonValue.Create(k))));
                result["scan"] = JsonValue.Create(first.ScanIndex);
                return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(result);
            }
        }
    }
}
