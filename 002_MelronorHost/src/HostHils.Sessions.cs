using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using DsRealControlRuntime = Melronor.Runtime.DsRealControlRuntime;
using XgtFieldbus = Melronor.Runtime.XgtFieldbus;
using RealControlMode = Melronor.Runtime.DsRealControlRuntime.RealControlMode;
using RealControlSession = Melronor.Runtime.DsRealControlRuntime.RealControlSession;
using XgtEndpointConfig = Melronor.Runtime.XgtFieldbus.XgtEndpointConfig;
using SessionEntry = System.Tuple<Melronor.Runtime.DsRealControlRuntime.RealControlSession, string, Microsoft.FSharp.Collections.FSharpList<string>>;
using HandlerResult = System.Tuple<int, System.Text.Json.Nodes.JsonObject>;

namespace Melronor.Host;

/// <summary>
/// The LAN HILS session table: sessions keyed by runId (aliases share one session), the endpoint
/// keys they reserve, and the sealed receipts of stopped sessions. All table access holds gate.
/// </summary>
public static partial class HostHils
{
    internal const int MaxInFlightStarts = 2;

    static HandlerResult NotFound(string runId) =>
        new HandlerResult(404, makeErrorJson("HILS_SESSION_NOT_FOUND", $"HILS session '{runId}' not found.", null));

    /// <summary>The session of runId (direct or alias) under the gate; None when unknown.</summary>
    static FSharpOption<Tuple<string, RealControlSession>> FindSession(Dictionary<string, SessionEntry> sessions, object gate, string runId)
    {
        lock (gate)
        {
            return sessions.TryGetValue(runId, out SessionEntry e) ? FSharpOption<Tuple<string, RealControlSession>>.Some(Tuple.Create(runId, e.Item1)) : null;
        }
    }

    /// <summary>
    /// The rack probe behind the contention handler: the primary endpoint (and the secondary,
    /// when given) is reserved for the probe, so no session can start on it meanwhile; a reserved
    /// endpoint answers 409. The probe report is answered by BuildProbeResponse, a failed probe is 502.
    /// </summary>
    internal static HandlerResult RunContentionProbe(HashSet<string> reservedEndpoints, object gate, JsonObject req, string primaryRaw, XgtEndpointConfig primaryEp, FSharpOption<XgtEndpointConfig> secOpt, FSharpOption<Tuple<int, int, int>> probeContentionOverride, bool safetyInterlockConfirmed, Unit unitVar)
    {
        var keys = new List<string> { normalizeEndpointKey(primaryRaw) };
        if (secOpt != null) keys.Add($"{secOpt.Value.Host.Trim().ToLowerInvariant()}:{secOpt.Value.Port}");
        lock (gate)
        {
            if (keys.Any(reservedEndpoints.Contains))
                return new HandlerResult(409, makeErrorJson("HILS_ENDPOINT_BUSY", $"Endpoint '{primaryRaw}' is in use by a running HILS session or probe.", null));
            foreach (string k in keys) reservedEndpoints.Add(k);
        }
        try
        {
            FSharpResult<XgtFieldbus.XgtRackProbeReport, string> probe = XgtFieldbus.probeRack(primaryEp, secOpt, probeContentionOverride, safetyInterlockConfirmed);
            if (probe.IsError)
                return new HandlerResult(502, makeErrorJson("HILS_PROBE_FAILED", probe.ErrorValue, null));
            return BuildProbeResponse(probe, null);
        }
        finally
        {
            lock (gate)
            {
                foreach (string k in keys) reservedEndpoints.Remove(k);
            }
        }
    }

    /// <summary>
    /// Reuse of the running session on the same endpoint (all digests matched): a different
    /// requested runId becomes an alias of it, with the request source recorded under it.
    /// </summary>
    internal static HandlerResult ReuseExistingSession(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, ConcurrentDictionary<string, string> sessionSources, object gate, string ds2Source, RealControlSession existingSession, string existingPrimary, FSharpList<string> existingEpKeys, string requestedRunId, bool isAlias, Unit unitVar)
    {
        lock (gate)
        {
            if (isAlias)
            {
                sessionAliases[requestedRunId] = existingSession.RunId;
                sessions[requestedRunId] = new SessionEntry(existingSession, existingPrimary, existingEpKeys);
            }
            sessionSources[requestedRunId] = ds2Source;
        }
        JsonObject snapshot = BuildSessionSnapshot(sessionAliases, requestedRunId, existingSession);
        snapshot["status"] = JsonSerializer.SerializeToNode("OK");
        snapshot["reused"] = JsonSerializer.SerializeToNode(true);
        return new HandlerResult(200, snapshot);
    }

    /// <summary>GET ?runId: the snapshot of the session (an alias reports its own id).</summary>
    internal static HandlerResult BuildSessionState(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, object gate, string runId, Unit unitVar)
    {
        FSharpOption<Tuple<string, RealControlSession>> found = FindSession(sessions, gate, runId);
        if (found == null) return NotFound(runId);
        JsonObject snapshot = BuildSessionSnapshot(sessionAliases, runId, found.Value.Item2);
        snapshot["status"] = JsonSerializer.SerializeToNode("OK");
        return new HandlerResult(200, snapshot);
    }

    /// <summary>POST {runId, steps}: steps (1..1000, default 1) manual scans of the session, answered with its snapshot.</summary>
    internal static HandlerResult HandleRunIdRequest(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, object gate, JsonObject req, string runId, Unit unitVar)
    {
        FSharpOption<Tuple<string, RealControlSession>> found = FindSession(sessions, gate, runId);
        if (found == null) return NotFound(runId);
        FSharpOption<int> stepsOpt = tryInt(req, "steps");
        int steps = stepsOpt == null ? 1 : stepsOpt.Value;
        if (steps < 1 || steps > 1000)
            return new HandlerResult(400, makeErrorJson("HILS_INVALID_STEPS", "steps must be an integer from 1 to 1000.", null));
        RealControlSession s = found.Value.Item2;
        if (s.IsStopped)
            return new HandlerResult(409, makeErrorJson("HILS_SESSION_STOPPED", $"HILS session '{runId}' is stopped.", null));
        s.StepManualScans(steps);
        JsonObject snapshot = BuildSessionSnapshot(sessionAliases, runId, s);
        snapshot["status"] = JsonSerializer.SerializeToNode("OK");
        return new HandlerResult(200, snapshot);
    }

    /// <summary>
    /// POST {runId}: stops the session, seals its receipt (kept under every key bound to it), drops
    /// all its keys and aliases and releases its endpoint reservations.
    /// </summary>
    internal static HandlerResult StopSession(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, HashSet<string> reservedEndpoints, ConcurrentDictionary<string, JsonObject> receipts, object gate, string runId, Unit unitVar)
    {
        RealControlSession s;
        FSharpList<string> keys;
        FSharpList<string> epKeys;
        lock (gate)
        {
            if (!sessions.TryGetValue(runId, out SessionEntry entry)) return NotFound(runId);
            s = entry.Item1;
            epKeys = entry.Item3;
            keys = SeqModule.ToList(SeqModule.Choose(new SessionKeyLookup(s), sessions));
            foreach (string k in keys)
            {
                sessions.Remove(k);
                sessionAliases.TryRemove(k, out string _);
            }
            foreach (string ep in epKeys) reservedEndpoints.Remove(ep);
        }
        JsonObject receipt = s.StopAndSealReceipt();
        foreach (string k in keys) receipts[k] = (JsonObject)receipt.DeepClone();
        receipts[s.RunId] = (JsonObject)receipt.DeepClone();
        var j = new JsonObject();
        j["status"] = JsonSerializer.SerializeToNode("OK");
        j["runId"] = JsonSerializer.SerializeToNode(runId);
        j["receipt"] = receipt;
        return new HandlerResult(200, j);
    }

    /// <summary>Any other HILS route: access check and CORS (an OPTIONS preflight ends there), else 404.</summary>
    internal static async Task HandleDelegatedRoute(HttpContext ctx)
    {
        if (!await Admit(ctx)) return;
        await writeError(ctx, 404, "HILS_ROUTE_NOT_FOUND", "Unknown DS-HILS / DS-REAL route.", null);
    }

    internal sealed partial class LanSessionHandler
    {
        /// <summary>GET capabilities: whether remote LAN HILS is allowed, the running sessions and the reserved endpoints.</summary>
        public override HandlerResult Invoke(HttpContext ctx)
        {
            var runIds = new JsonArray();
            var endpoints = new JsonArray();
            lock (gate)
            {
                foreach (KeyValuePair<string, SessionEntry> kv in sessions)
                    if (!kv.Value.Item1.IsStopped) runIds.Add(JsonSerializer.SerializeToNode(kv.Key));
                foreach (string ep in reservedEndpoints.OrderBy(e => e, StringComparer.Ordinal))
                    endpoints.Add(JsonSerializer.SerializeToNode(ep));
            }
            var j = new JsonObject();
            j["status"] = JsonSerializer.SerializeToNode("OK");
            j["remoteLanAllowed"] = JsonSerializer.SerializeToNode(allowRemoteLanHils());
            j["modes"] = new JsonArray(JsonValue.Create("REAL_OBSERVE"), JsonValue.Create("REAL_SHADOW"), JsonValue.Create("REAL_CONTROL"));
            j["sessions"] = runIds;
            j["reservedEndpoints"] = endpoints;
            return new HandlerResult(200, j);
        }
    }

    internal sealed partial class SessionSourceHandler
    {
        /// <summary>GET ?runId: the DSL source the session runs, with its digests.</summary>
        public override HandlerResult Invoke(HttpContext ctx)
        {
            string runId = ctx.Request.Query["runId"].ToString().Trim();
            if (IsVirtualRunId(runId))
                return new HandlerResult(403, makeErrorJson("HILS_VIRTUAL_SESSION_REJECTED", "Virtual kit runId cannot be used on hardware HILS endpoints.", null));
            FSharpOption<Tuple<string, RealControlSession>> found = FindSession(sessions, gate, runId);
            if (found == null) return NotFound(runId);
            return BuildSessionStatus(sessionSources, found, null);
        }
    }

    internal sealed partial class SessionStateHandler
    {
        /// <summary>POST {runId, command}: one HMI command, validated by the session, queued for its next scan.</summary>
        public override HandlerResult Invoke(JsonObject req)
        {
            FSharpOption<string> runIdOpt = tryStr(req, "runId");
            string runId = runIdOpt != null ? runIdOpt.Value : "";
            if (IsVirtualRunId(runId))
                return new HandlerResult(403, makeErrorJson("HILS_VIRTUAL_SESSION_REJECTED", "Virtual kit runId cannot be used on hardware HILS endpoints.", null));
            FSharpOption<Tuple<string, RealControlSession>> found = FindSession(sessions, gate, runId);
            if (found == null) return NotFound(runId);
            FSharpOption<string> command = tryStr(req, "command");
            if (command == null)
                return new HandlerResult(400, makeErrorJson("HILS_MISSING_COMMAND", "Field 'command' is required.", null));
            RealControlSession s = found.Value.Item2;
            FSharpOption<Tuple<string, string>> rejected = new HmiCommandValidator(s).Invoke(command.Value);
            if (rejected != null)
                return new HandlerResult(422, makeErrorJson(rejected.Value.Item1, rejected.Value.Item2, null));
            s.EnqueueHmiCommand(command.Value);
            JsonObject snapshot = BuildSessionSnapshot(sessionAliases, runId, s);
            snapshot["status"] = JsonSerializer.SerializeToNode("OK");
            return new HandlerResult(200, snapshot);
        }
    }

    internal sealed partial class SessionStartHandler
    {
        /// <summary>
        /// POST {mode, primaryEndpoint, secondaryEndpoint?, source | sample, scanPeriodMs,
        /// maxSampleAgeMs, addressOverrides, runId, ...}: a running session on the same endpoint is
        /// reused (StartOrReuseSession); an endpoint reserved by a probe is 409; at most
        /// MaxInFlightStarts starts run at once (429); else a new LAN session is started, its
        /// endpoints reserved and its source recorded.
        /// </summary>
        public override HandlerResult Invoke(JsonObject req)
        {
            FSharpOption<string> modeOpt = tryStr(req, "mode") ?? tryStr(req, "executionConfig");
            var parsed = DsRealControlRuntime.parseMode(modeOpt != null ? modeOpt.Value : "REAL_OBSERVE");
            if (parsed.IsError)
                return new HandlerResult(400, makeErrorJson("HILS_INVALID_MODE", parsed.ErrorValue, null));
            FSharpOption<string> endpointOpt = tryStr(req, "primaryEndpoint") ?? tryStr(req, "endpoint");
            if (endpointOpt == null)
                return new HandlerResult(400, makeErrorJson("HILS_MISSING_ENDPOINT", "Field 'primaryEndpoint' (e.g. '192.168.9.102:2004') is required.", null));
            string primaryRaw = endpointOpt.Value;
            FSharpOption<string> sourceOpt = trySource(req);
            FSharpResult<string, string> sourceRes = sourceOpt != null ? FSharpResult<string, string>.NewOk(sourceOpt.Value)
                : tryStr(req, "sample") is FSharpOption<string> sample ? HostWorkbench.tryReadAllowedSampleDs2(repoRoot, sample.Value)
                : FSharpResult<string, string>.NewError("Field 'source' (DSL text) or 'sample' path is required.");
            if (sourceRes.IsError)
                return new HandlerResult(400, makeErrorJson("HILS_MISSING_SOURCE", sourceRes.ErrorValue, null));
            string source = sourceRes.ResultValue;
            FSharpMap<string, string> overrides = req["addressOverrides"] is JsonObject o ? MapModule.OfSeq(SeqModule.Choose(StringPropertyExtractor.Instance, o)) : MapModule.Empty<string, string>();
            string primaryKey = normalizeEndpointKey(primaryRaw);
            FSharpOption<string> secondaryRaw = tryStr(req, "secondaryEndpoint");
            FSharpList<string> epKeys = secondaryRaw == null ? ListModule.OfArray(new[] { primaryKey }) : ListModule.OfArray(new[] { primaryKey, normalizeEndpointKey(secondaryRaw.Value) });
            SessionEntry running = null;
            lock (gate)
            {
                FSharpOption<SessionEntry> onEndpoint = SeqModule.TryFind(new EndpointSessionMatcher(primaryKey), sessions.Values);
                if (onEndpoint != null)
                    running = onEndpoint.Value;
                else
                {
                    if (ListModule.Exists(new ReservedEndpointMatcher(reservedEndpoints), epKeys))
                        return new HandlerResult(409, makeErrorJson("HILS_ENDPOINT_BUSY", $"Endpoint '{primaryRaw}' is reserved by a running probe or session start.", null));
                    if (inFlightStarts.contents >= MaxInFlightStarts)
                        return new HandlerResult(429, makeErrorJson("HILS_START_BUSY", "Too many HILS session starts in flight; retry shortly.", null));
                    inFlightStarts.contents = inFlightStarts.contents + 1;
                    foreach (string k in epKeys) reservedEndpoints.Add(k);
                }
            }
            if (running != null)
                return StartOrReuseSession(sessions, sessionAliases, sessionSources, gate, req, parsed.ResultValue, source, overrides, running.Item1, running.Item2, running.Item3, null);
            bool started = false;
            try
            {
                FSharpOption<string> runIdOpt = tryStr(req, "runId");
                FSharpOption<int> scanOpt = tryInt(req, "scanPeriodMs");
                FSharpOption<int> maxSampleAgeOpt = tryInt(req, "maxSampleAgeMs") ?? tryInt(req, "staleTimeoutMs");
                FSharpOption<int> timeoutOpt = tryInt(req, "timeoutMs");
                bool Flag(string k, bool d) { FSharpOption<bool> b = tryBool(req, k); return b == null ? d : b.Value; }
                var cfg = new DsRealControlRuntime.RealSessionStartConfig(runIdOpt, "lan-hils", parsed.ResultValue, DsRealControlRuntime.RealClockMode.ClockPeriodicBackground, source, primaryRaw, secondaryRaw,
                    scanOpt != null ? scanOpt.Value : 20, maxSampleAgeOpt, timeoutOpt != null ? timeoutOpt.Value : 1500, overrides,
                    Flag("preFlightContentionCheck", true), Flag("activeCoilProbePermit", false), Flag("safetyInterlockConfirmed", false), Flag("allowContendedOutputs", false),
                    Flag("verifySafeCutoffReadback", true), Flag("autoStartOnBoot", false), Flag("hmiHeadlessBypass", false), tryStr(req, "expectedArtifactSha256"), tryStr(req, "expectedCorePlanSha256"));
                var res = RealControlSession.StartLan(cfg);
                if (res.IsError)
                    return new HandlerResult(422, makeErrorJson(res.ErrorValue.Item1, res.ErrorValue.Item2, res.ErrorValue.Item3));
                RealControlSession s = res.ResultValue;
                lock (gate)
                {
                    sessions[s.RunId] = new SessionEntry(s, primaryRaw, epKeys);
                    sessionSources[s.RunId] = source;
                }
                started = true;
                JsonObject snapshot = BuildSessionSnapshot(sessionAliases, s.RunId, s);
                snapshot["status"] = JsonSerializer.SerializeToNode("OK");
                return new HandlerResult(200, snapshot);
            }
            finally
            {
                lock (gate)
                {
                    inFlightStarts.contents = inFlightStarts.contents - 1;
                    if (!started)
                        foreach (string k in epKeys) reservedEndpoints.Remove(k);
                }
            }
        }
    }
}
