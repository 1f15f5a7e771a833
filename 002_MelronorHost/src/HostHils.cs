/*
 * Serves the DS-REAL / DS-HILS hardware routes over HTTP. Every request is screened in a fixed
 * order: the browser Origin is checked first, then the MELRONOR_HILS_ENABLED flag, then an owner
 * token or a direct loopback connection. CORS headers are added only for origins that pass the
 * same tests. JSON bodies are read through small option-returning readers, and every failure uses
 * one error envelope. Session state is kept in a shared session dictionary, alias and source maps,
 * a reserved-endpoint set, a receipt store and a lock object named gate. Small F# function objects
 * capture that state and are handed to the route adapters at the end of the file, which turn them
 * into request delegates.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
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
using XgtRackProbeReport = Melronor.Runtime.XgtFieldbus.XgtRackProbeReport;
using SessionEntry = System.Tuple<Melronor.Runtime.DsRealControlRuntime.RealControlSession, string, Microsoft.FSharp.Collections.FSharpList<string>>;
using HandlerResult = System.Tuple<int, System.Text.Json.Nodes.JsonObject>;

namespace Melronor.Host
{
    /// <summary>DS-REAL / DS-HILS booth routes: isolated plan/start/step on separate XGT endpoints from DS-XILS.
    /// Gated by <c>MELRONOR_HILS_ENABLED=1</c>.</summary>
    public static partial class HostHils
    {
        /// <summary>Match a browser <c>Origin</c> header (scheme + authority) to the HTTP request <c>Host</c> — same LAN/dev origin without extra env var.</summary>
        internal static bool isSameRequestOrigin(HttpContext ctx, string originRaw)
        {
            string reqHost = ctx.Request.Host.Value;
            if (string.IsNullOrWhiteSpace(originRaw) || string.IsNullOrWhiteSpace(reqHost))
                return false;
            string expected = $"{ctx.Request.Scheme}://{reqHost}";
            return string.Equals(originRaw.Trim().TrimEnd('/'), expected.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True when <c>MELRONOR_HILS_ALLOW_REMOTE</c> is <c>1</c> or <c>true</c>.</summary>
        internal static bool allowRemoteLanHils()
        {
            // The variable is read on every call. Only "1" or "true", in any case and after
            // trimming, switch it on; "yes", "0" or an unset variable leave it off.
            string s = Environment.GetEnvironmentVariable("MELRONOR_HILS_ALLOW_REMOTE");
            if (string.IsNullOrWhiteSpace(s))
                return false;
            return string.Equals(s.Trim(), "1", StringComparison.OrdinalIgnoreCase)
                || string.Equals(s.Trim(), "true", StringComparison.OrdinalIgnoreCase);
        }

        internal static bool isPrivateLanIp(IPAddress ip)
        {
            if (ip is null) return false;
            if (IPAddress.IsLoopback(ip)) return true;
            IPAddress v = ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip;
            if (v.AddressFamily != AddressFamily.InterNetwork) return false;
            byte[] b = v.GetAddressBytes();
            if (b.Length != 4) return false;
            if (b[0] == 10) return true;
            if (b[0] == 172 && b[1] >= 16 && b[1] <= 31) return true;
            return b[0] == 192 && b[1] == 168;
        }

        /// True when <paramref name="hostRaw"/> is a loopback or RFC1918 LAN IP literal (not hostname).
        internal static bool isPrivateLanHost(string hostRaw)
        {
            // Only IP literals are judged. A host name such as "localhost" does not parse as an
            // address, so it falls through to false.
            if (string.IsNullOrWhiteSpace(hostRaw))
                return false;
            if (IPAddress.TryParse(hostRaw.Trim(), out IPAddress ip))
                return isPrivateLanIp(ip);
            return false;
        }

        /// <summary>
        /// Accepts an origin in three ways, checked in order: an exact entry in
        /// MELRONOR_HILS_ALLOWED_ORIGINS, the fixed hosted host over https on the default port, or
        /// a loopback host over http or https on any port. originRaw is trimmed without a null
        /// check, so callers must pass a non-null string.
        /// </summary>
        internal static bool IsConfiguredOrigin(string originRaw, Unit unitVar)
        {
            string normalized = originRaw.Trim().TrimEnd('/');
            // No wildcard origin for HILS: fail closed if someone sets '*'.
            if (string.Equals(normalized, "*"))
                return false;
            string configured = Environment.GetEnvironmentVariable("MELRONOR_HILS_ALLOWED_ORIGINS");
            bool listed = false;
            if (!string.IsNullOrWhiteSpace(configured))
            {
                foreach (string item in configured.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string candidate = item.Trim().TrimEnd('/');
                    // Empty entries and "*" entries are skipped, so a "*" placed in the list never
                    // widens access.
                    if (!string.Equals(candidate, "") && !string.Equals(candidate, "*")
                        && string.Equals(candidate, normalized, StringComparison.OrdinalIgnoreCase))
                    {
                        listed = true;
                        break;
                    }
                }
            }
            if (listed)
                return true;
            // A relative or malformed origin cannot match either built-in rule, so it is refused
            // here.
            if (!Uri.TryCreate(normalized, UriKind.Absolute, out Uri uri))
                return false;
            // IsDefaultPort limits this rule to port 443 for https. The same host with an explicit
            // port such as 8443 is refused unless it is listed.
            bool isJoin =
                string.Equals(uri.Scheme, "https", StringComparison.OrdinalIgnoreCase)
                && uri.IsDefaultPort
                && string.Equals(uri.Host, "portal.example", StringComparison.OrdinalIgnoreCase);
            bool isLocal =
                (string.Equals(uri.Scheme, "http", StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(uri.Scheme, "https", StringComparison.OrdinalIgnoreCase))
                && (string.Equals(uri.Host, "localhost", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(uri.Host, "127.0.0.1", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(uri.Host, "::1", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(uri.Host, "[::1]", StringComparison.OrdinalIgnoreCase));
            return isJoin || isLocal;
        }

        /// <summary>Browser clients are accepted only from configured, hosted or local preview origins; never a wildcard.</summary>
        internal static bool isAllowedHilsCorsOrigin(string originRaw)
        {
            // This guard keeps null and blank values away from IsConfiguredOrigin, which would
            // call Trim on them.
            if (string.IsNullOrWhiteSpace(originRaw))
                return false;
            return IsConfiguredOrigin(originRaw, null);
        }

        /// <summary>Local browser preview and the hosted portal may call HILS LAN surfaces; native/CLI requests without Origin are unaffected.</summary>
        internal static void applyHilsCorsHeaders(HttpContext ctx)
        {
            // Headers are added only when exactly one Origin value is present. A request with two
            // Origin values gets no CORS headers, which matches hasDisallowedCrossOrigin refusing
            // it.
            var origins = ctx.Request.Headers["Origin"];
            if (origins.Count == 1)
            {
                string originRaw = origins.ToString().Trim();
                if (!string.IsNullOrWhiteSpace(originRaw) && (isSameRequestOrigin(ctx, originRaw) || isAllowedHilsCorsOrigin(originRaw)))
                {
                    // The exact origin is echoed instead of "*". Vary: Origin stops a cache from
                    // serving this answer to a different origin.
                    ctx.Response.Headers["Access-Control-Allow-Origin"] = originRaw;
                    ctx.Response.Headers["Vary"] = "Origin";
                    ctx.Response.Headers["Access-Control-Allow-Methods"] = "GET, POST, OPTIONS";
                    ctx.Response.Headers["Access-Control-Allow-Headers"] = "Content-Type, X-Melronor-Hils-Token, Authorization";
                    // A private-network preflight is approved only when it asks with the value
                    // "true", and only for an origin that already passed the checks above.
                    if (ctx.Request.Headers.ContainsKey("Access-Control-Request-Private-Network"))
                    {
                        var ppn = ctx.Request.Headers["Access-Control-Request-Private-Network"];
                        if (ppn.ToString().Trim().Equals("true", StringComparison.OrdinalIgnoreCase))
                            ctx.Response.Headers["Access-Control-Allow-Private-Network"] = "true";
                    }
                }
            }
        }

        /// Reject browser cross-origin requests for local HILS/hardware routes from untrusted origins.
        /// Same-origin browser calls carry an Origin that mirrors Request.Host.
        internal static bool hasDisallowedCrossOrigin(HttpContext ctx)
        {
            // No Origin header means a native or command-line client, and such a request is not
            // blocked here.
            var origins = ctx.Request.Headers["Origin"];
            if (origins.Count == 0) return false;
            // Several Origin values are treated as hostile rather than picking one of them.
            if (origins.Count != 1) return true;
            string originRaw = origins.ToString().Trim();
            // An Origin header that is present but blank is refused. It is not treated as absent.
            if (string.IsNullOrWhiteSpace(originRaw)) return true;
            // Same-origin calls pass without being listed in MELRONOR_HILS_ALLOWED_ORIGINS.
            if (isSameRequestOrigin(ctx, originRaw)) return false;
            return !isAllowedHilsCorsOrigin(originRaw);
        }

        // =========================================================================
        // Shared helpers
        // =========================================================================

        internal static JsonObject makeErrorJson(string code, string message, FSharpOption<JsonObject> detailOpt)
        {
            // The result has the shape {"status":"ERROR","error":{"code":...,"message":...}}, and
            // a "details" object is added only when one is given.
            var root = new JsonObject();
            root["status"] = JsonSerializer.SerializeToNode("ERROR");
            var err = new JsonObject();
            err["code"] = JsonSerializer.SerializeToNode(code);
            err["message"] = JsonSerializer.SerializeToNode(message);
            // An F# None option is null in C#. The details node is attached as is, so it must not
            // already belong to another JSON tree.
            if (detailOpt != null)
                err["details"] = detailOpt.Value;
            root["error"] = err;
            return root;
        }

        internal static FSharpOption<string> tryStr(JsonObject o, string k)
        {
            // Returns the trimmed string. It returns None when the key is missing, JSON null, an
            // object or array, a non-string value such as {"runId":5}, or a string that is only
            // whitespace.
            if (o != null && o.ContainsKey(k) && o[k] != null)
            {
                if (o[k] is JsonValue jv)
                {
                    string s = "";
                    if (jv.TryGetValue<string>(out s) && !string.IsNullOrWhiteSpace(s))
                        return FSharpOption<string>.Some(s.Trim());
                    return null;
                }
                return null;
            }
            return null;
        }

        /// DS source body (kept untrimmed).
        internal static FSharpOption<string> trySource(JsonObject o)
        {
            // Whitespace-only source is still rejected, but surrounding whitespace is kept, so the
            // text handed to the runtime is byte-for-byte what was sent.
            if (o != null && o.ContainsKey("source") && o["source"] != null)
            {
                if (o["source"] is JsonValue jv)
                {
                    string s = "";
                    if (jv.TryGetValue<string>(out s) && !string.IsNullOrWhiteSpace(s))
                        return FSharpOption<string>.Some(s);
                    return null;
                }
                return null;
            }
            return null;
        }

        internal static FSharpOption<int> tryInt(JsonObject o, string k)
        {
            if (o != null && o.ContainsKey(k) && o[k] != null)
            {
                if (o[k] is JsonValue jv)
                {
                    int i = 0;
                    // A value that does not read as an int yields None, and callers then fall back
                    // to their own defaults, such as 20 ms for scanPeriodMs.
                    if (jv.TryGetValue<int>(out i))
                        return FSharpOption<int>.Some(i);
                    return null;
                }
                return null;
            }
            return null;
        }

        internal static FSharpOption<bool> tryBool(JsonObject o, string k)
        {
            if (o != null && o.ContainsKey(k) && o[k] != null)
            {
                if (o[k] is JsonValue jv)
                {
                    bool b = false;
                    // Only JSON true or false count. The string "true" yields None, which callers
                    // treat as not set.
                    if (jv.TryGetValue<bool>(out b))
                        return FSharpOption<bool>.Some(b);
                    return null;
                }
                return null;
            }
            return null;
        }

        /// Returns true only when MELRONOR_HILS_OWNER_TOKEN is set and request token uses constant-time equality.
        internal static bool hasValidConfiguredHilsToken(HttpContext ctx)
        {
            string expectedTok = Environment.GetEnvironmentVariable("MELRONOR_HILS_OWNER_TOKEN");
            string provided;
            // X-Melronor-Hils-Token wins when both headers are present. Authorization is consulted
            // only when the custom header is absent.
            if (ctx.Request.Headers.ContainsKey("X-Melronor-Hils-Token"))
            {
                provided = ctx.Request.Headers["X-Melronor-Hils-Token"].ToString().Trim();
            }
            else if (ctx.Request.Headers.ContainsKey("Authorization"))
            {
                string auth = ctx.Request.Headers["Authorization"].ToString().Trim();
                // Only the Bearer scheme is read, and the prefix match ignores case. "bearer  abc
                // " gives "abc", while "Basic abc" gives "", which fails below.
                provided = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : "";
            }
            else
            {
                provided = "";
            }
            // With no configured token, every request fails this check, whatever it sends.
            if (string.IsNullOrWhiteSpace(expectedTok) || string.IsNullOrEmpty(provided))
                return false;
            byte[] b1 = Encoding.UTF8.GetBytes(expectedTok.Trim());
            byte[] b2 = Encoding.UTF8.GetBytes(provided);
            // FixedTimeEquals needs equal-length spans to compare. The configured token is trimmed
            // before encoding, so stray spaces in the variable do not cause a mismatch.
            if (b1.Length != b2.Length)
                return false;
            return CryptographicOperations.FixedTimeEquals(b1, b2);
        }

        internal static bool isAuthorizedHardwareCaller(HttpContext ctx)
        {
            string expectedTok = Environment.GetEnvironmentVariable("MELRONOR_HILS_OWNER_TOKEN");
            // A valid token is enough on its own, wherever the request comes from.
            if (hasValidConfiguredHilsToken(ctx))
                return true;
            // Once a token is configured, a loopback connection without the token is refused.
            if (!string.IsNullOrWhiteSpace(expectedTok))
                return false;
            // The loopback fallback is refused when any proxy forwarding header is present. A
            // request relayed by a local proxy reaches the host from loopback but carries one of
            // these headers.
            bool forwarded =
                ctx.Request.Headers.ContainsKey("X-Forwarded-For")
                || ctx.Request.Headers.ContainsKey("X-Real-IP")
                || ctx.Request.Headers.ContainsKey("Forwarded");
            IPAddress ra = ctx.Connection.RemoteIpAddress;
            // A null RemoteIpAddress is refused as well.
            return !forwarded && ra != null && IPAddress.IsLoopback(ra);
        }

        internal static string normalizeEndpointKey(string raw)
        {
            // The 1000 ms timeout only satisfies the parser's signature; the key uses just the
            // host and port.
            var parsed = XgtFieldbus.parseEndpoint(raw, 1000);
            if (parsed.IsOk)
            {
                XgtEndpointConfig c = parsed.ResultValue;
                // The key is lowercased host, a colon, then the port. Differently cased spellings
                // of the same endpoint therefore collide, for example "PLC-A:2004" and
                // "plc-a:2004".
                return $"{c.Host.Trim().ToLowerInvariant()}:{c.Port}";
            }
            // Text that fails to parse still yields a comparable key: the trimmed, lowercased raw
            // text.
            return raw.Trim().ToLowerInvariant();
        }

        // =========================================================================
        // Session status serializer
        // =========================================================================

        internal static JsonObject BuildSessionSnapshot(ConcurrentDictionary<string, string> sessionAliases, string runId, RealControlSession s)
        {
            // The snapshot comes from the session itself. If runId has an entry in sessionAliases,
            // the "runId" field is replaced by that entry's value.
            JsonObject j = s.GetSnapshotJson();
            if (sessionAliases.TryGetValue(runId, out string sid))
            {
                j["runId"] = JsonSerializer.SerializeToNode(sid);
                return j;
            }
            return j;
        }

        /// <summary>
        /// Returns None when access is allowed, otherwise (status, code, message). The origin test
        /// runs before the enabled flag, so an untrusted browser origin gets 403 even when the
        /// routes are switched off. A disabled host answers 404 before any token is checked.
        /// </summary>
        internal static FSharpOption<Tuple<int, string, string>> ValidateHilsAccess(HttpContext ctx)
        {
            if (hasDisallowedCrossOrigin(ctx))
                return FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(403, "HILS_ORIGIN_FORBIDDEN", "Cross-origin HILS request from untrusted Origin is forbidden."));
            // The flag must equal "1" exactly with no trimming; "true" or " 1" leave the routes
            // disabled, unlike MELRONOR_HILS_ALLOW_REMOTE.
            if (!string.Equals(Environment.GetEnvironmentVariable("MELRONOR_HILS_ENABLED"), "1"))
                return FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(404, "HILS_DISABLED", "DS-HILS / DS-REAL routes require MELRONOR_HILS_ENABLED=1."));
            if (!isAuthorizedHardwareCaller(ctx))
                return FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(403, "HILS_OWNER_AUTH_REQUIRED", "Hardware PLC access requires direct loopback connection or valid MELRONOR_HILS_OWNER_TOKEN."));
            return null;
        }

        internal static FSharpFunc<HttpContext, Task> WrapRouteHandler(FSharpFunc<HttpContext, HandlerResult> handler)
        {
            // The adapter holds the handler and serves as the request-level function that the
            // route adapters below invoke.
            return new HttpHandlerAdapter(handler);
        }

        internal static FSharpFunc<HttpContext, Task> WrapJsonRouteHandler(FSharpFunc<JsonObject, HandlerResult> handler)
        {
            // Used for handlers that take the parsed JSON request body instead of the whole
            // HttpContext.
            return new JsonHandlerAdapter(handler);
        }

        // =========================================================================
        // Probe
        // =========================================================================

        internal static HandlerResult BuildProbeResponse(FSharpResult<XgtRackProbeReport, string> probeRes, Unit unitVar)
        {
            // ResultValue is read directly, so the caller must pass an Ok result.
            XgtRackProbeReport report = probeRes.ResultValue;
            var root = new JsonObject();
            root["status"] = JsonSerializer.SerializeToNode("OK");
            root["preflightMode"] = JsonSerializer.SerializeToNode(report.PreflightMode);
            root["writeFramesSent"] = JsonSerializer.SerializeToNode(report.WriteFramesSent);
            root["restoreVerified"] = JsonSerializer.SerializeToNode(report.RestoreVerified);
            root["endpointUsed"] = JsonSerializer.SerializeToNode(report.EndpointUsed);
            root["transportUsed"] = JsonSerializer.SerializeToNode(report.TransportUsed);
            root["tcpToUdpFallbackActivated"] = JsonSerializer.SerializeToNode(report.FallbackActivated);
            root["rttNs"] = JsonSerializer.SerializeToNode(report.RttNs);
            var header = new JsonObject();
            header["cpuFamily"] = JsonSerializer.SerializeToNode(report.Header.CpuFamily);
            // Byte values use two hex digits and words use four, so a CPU info byte of 10 is sent
            // as "0x0A" and a PLC info word of 161 as "0x00A1".
            header["cpuInfoByte"] = JsonSerializer.SerializeToNode($"0x{report.Header.CpuInfoByte:X2}");
            header["plcInfoWord"] = JsonSerializer.SerializeToNode($"0x{report.Header.PlcInfoWord:X4}");
            header["isRun"] = JsonSerializer.SerializeToNode(report.Header.IsRun);
            header["isStop"] = JsonSerializer.SerializeToNode(report.Header.IsStop);
            header["isError"] = JsonSerializer.SerializeToNode(report.Header.IsError);
            header["fenetPosition"] = JsonSerializer.SerializeToNode($"0x{report.Header.FenetPosition:X2}");
            header["fenetAdapterKind"] = JsonSerializer.SerializeToNode(report.Header.FenetAdapterKind);
            root["plcHeader"] = header;
            // Optional readings become JSON null when the report has None, so the field is always
            // present in the response.
            root["scanTimeUs"] = report.ScanTimeUsOpt != null
                ? JsonSerializer.SerializeToNode(report.ScanTimeUsOpt.Value)
                : null;
            root["slotModuleMask"] = report.SlotModuleMaskOpt != null
                ? JsonSerializer.SerializeToNode($"0x{report.SlotModuleMaskOpt.Value:X4}")
                : null;
            // Raw I/O bytes are sent as lowercase hex with no separators. Bytes {0x01, 0xAB}
            // become "01ab".
            root["inputBytes0To15Hex"] = JsonSerializer.SerializeToNode(Convert.ToHexString(report.InputBytes0To15).ToLowerInvariant());
            root["outputBytes0To15Hex"] = JsonSerializer.SerializeToNode(Convert.ToHexString(report.OutputBytes0To15).ToLowerInvariant());
            var activeInputs = new JsonArray();
            foreach (string name in report.ActiveInputs)
                activeInputs.Add(JsonSerializer.SerializeToNode(name));
            root["activeInputs"] = activeInputs;
            var activeOutputs = new JsonArray();
            foreach (string name in report.ActiveOutputs)
                activeOutputs.Add(JsonSerializer.SerializeToNode(name));
            root["activeOutputs"] = activeOutputs;
            var openOutputs = new JsonArray();
            var contendedOutputs = new JsonArray();
            // Each contention result goes into exactly one list: contendedOutputs when the PLC
            // ladder drives that address, otherwise openControllableOutputs.
            foreach (var item in report.ContentionResults)
            {
                if (item.ContendedByPlcLadder)
                    contendedOutputs.Add(JsonSerializer.SerializeToNode(item.RawAddress));
                else
                    openOutputs.Add(JsonSerializer.SerializeToNode(item.RawAddress));
            }
            root["openControllableOutputs"] = openOutputs;
            root["contendedOutputs"] = contendedOutputs;
            return new HandlerResult(200, root);
        }

        internal static HandlerResult HandleContentionProbe(HashSet<string> reservedEndpoints, object gate, JsonObject req, string primaryRaw, XgtEndpointConfig primaryEp, FSharpResult<FSharpOption<XgtEndpointConfig>, string> secOptRes, Unit unitVar)
        {
            // The caller has already rejected a failed secondary endpoint parse, so this reads
            // ResultValue; None means no secondary endpoint.
            FSharpOption<XgtEndpointConfig> secOpt = secOptRes.ResultValue;
            FSharpOption<Tuple<int, int, int>> probeContentionOverride = null;
            // A probeContentionSlot value that is not a JSON object is ignored entirely rather
            // than causing an error.
            if (req.ContainsKey("probeContentionSlot") && req["probeContentionSlot"] is JsonObject)
            {
                JsonObject o = req["probeContentionSlot"].AsObject();
                FSharpOption<int> baseOpt = tryInt(o, "base");
                // Missing fields default to base 0, slot 1 and 32 points.
                int b = baseOpt != null ? baseOpt.Value : 0;
                FSharpOption<int> slotOpt = tryInt(o, "slot");
                int sl = slotOpt != null ? slotOpt.Value : 1;
                FSharpOption<int> pointsOpt = tryInt(o, "points");
                int pts = pointsOpt != null ? pointsOpt.Value : 32;
                // Points are clamped to 1..64: 100 becomes 64, and 0 or -5 become 1.
                probeContentionOverride = FSharpOption<Tuple<int, int, int>>.Some(new Tuple<int, int, int>(b, sl, Math.Max(1, Math.Min(64, pts))));
            }
            FSharpOption<bool> activeOpt = tryBool(req, "activeCoilProbe");
            // When activeCoilProbe is absent, it defaults to true if a slot override was given and
            // false otherwise.
            bool activeCoilProbeRequested = activeOpt != null ? activeOpt.Value : probeContentionOverride != null;
            FSharpOption<bool> permitOpt = tryBool(req, "activeCoilProbePermit");
            bool permit = permitOpt != null && permitOpt.Value;
            bool safetyInterlockConfirmed = false;
            // safetyInterlockConfirmed is read only when activeCoilProbePermit is true. Sending
            // only the confirmation leaves it false.
            if (permit)
            {
                FSharpOption<bool> confirmedOpt = tryBool(req, "safetyInterlockConfirmed");
                safetyInterlockConfirmed = confirmedOpt != null && confirmedOpt.Value;
            }
            // With a slot override, confirmation is required even if activeCoilProbe is explicitly
            // false. A request with neither an override nor activeCoilProbe runs the passive probe
            // without any permit.
            if ((probeContentionOverride != null || activeCoilProbeRequested) && !safetyInterlockConfirmed)
                return new HandlerResult(403, makeErrorJson("HILS_COIL_PROBE_PERMIT_REQUIRED", "Active %QX coil contention probing requires both activeCoilProbePermit=true and safetyInterlockConfirmed=true.", null));
            // The final confirmation flag is forwarded, so the probe itself knows whether active
            // coil writes were cleared.
            return RunContentionProbe(reservedEndpoints, gate, req, primaryRaw, primaryEp, secOpt, probeContentionOverride, safetyInterlockConfirmed, null);
        }

        internal static bool IsVirtualRunId(string runId)
        {
            if (string.IsNullOrWhiteSpace(runId))
                return false;
            // The check is case-insensitive after trimming, so " VK-12" counts as virtual. These
            // ids are refused on every hardware route that takes a runId.
            return runId.Trim().StartsWith("vk-", StringComparison.OrdinalIgnoreCase);
        }

        internal static HandlerResult StartOrReuseSession(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, ConcurrentDictionary<string, string> sessionSources, object gate, JsonObject req, RealControlMode mode, string ds2Source, FSharpMap<string, string> overrides, RealControlSession existingSession, string existingPrimary, FSharpList<string> existingEpKeys, Unit unitVar)
        {
            // Reuses an already running session on the endpoint only if the request describes the
            // same program. Otherwise it answers 409 and leaves the session untouched.
            FSharpOption<string> runIdRaw = tryStr(req, "runId");
            FSharpOption<string> requestedRunIdOpt = null;
            if (runIdRaw != null)
            {
                string trimmed = runIdRaw.Value.Trim();
                if (!string.IsNullOrWhiteSpace(trimmed))
                    requestedRunIdOpt = FSharpOption<string>.Some(trimmed);
            }
            // With no usable runId in the request, the existing session's own RunId is kept. A
            // different runId is served as an alias of the existing session.
            string requestedRunId = requestedRunIdOpt != null ? requestedRunIdOpt.Value : existingSession.RunId;
            bool isAlias = !string.Equals(requestedRunId, existingSession.RunId, StringComparison.Ordinal);
            FSharpOption<string> expectedArtifact = tryStr(req, "expectedArtifactSha256");
            FSharpOption<string> expectedCorePlan = tryStr(req, "expectedCorePlanSha256");
            // The source digest is always compared, so any change to the DSL text, even
            // whitespace, is refused as a mismatch.
            string requestedSourceSha = Melronor.ArtifactScan.XilsReceiptContract.sha256Utf8Prefixed(ds2Source);
            bool sourceMatches = string.Equals(requestedSourceSha, existingSession.SourceSha256, StringComparison.OrdinalIgnoreCase);
            // The core plan digest is checked only when the caller supplies one. It is normalized
            // before the case-insensitive compare.
            bool corePlanMatches =
                expectedCorePlan != null && !string.IsNullOrWhiteSpace(expectedCorePlan.Value)
                    ? string.Equals(Melronor.ArtifactScan.XilsReceiptContract.normalizeSha256(expectedCorePlan.Value), existingSession.CorePlanSha256, StringComparison.OrdinalIgnoreCase)
                    : true;
            bool expectedArtifactMatches;
            FSharpOption<string> requestedArtifactSha;
            // An expected artifact digest is also optional. When it is given, its normalized form
            // is kept for the error details.
            if (expectedArtifact != null && !string.IsNullOrWhiteSpace(expectedArtifact.Value))
            {
                string normalized = Melronor.ArtifactScan.XilsReceiptContract.normalizeSha256(expectedArtifact.Value);
                expectedArtifactMatches = string.Equals(normalized, existingSession.LoadedArtifactSha256, StringComparison.OrdinalIgnoreCase);
                requestedArtifactSha = FSharpOption<string>.Some(normalized);
            }
            else
            {
                expectedArtifactMatches = true;
                requestedArtifactSha = null;
            }
            FSharpOption<int> scanOpt = tryInt(req, "scanPeriodMs");
            // maxSampleAgeMs takes precedence, and staleTimeoutMs is read only when maxSampleAgeMs
            // is absent.
            FSharpOption<int> maxSampleAgeOpt = tryInt(req, "maxSampleAgeMs") ?? tryInt(req, "staleTimeoutMs");
            FSharpOption<string> compiledArtifactSha = null;
            bool compiledMatches;
            // Without scan, age or address overrides there is nothing to recompile, so the loaded
            // artifact is taken as matching.
            if (scanOpt == null && maxSampleAgeOpt == null && overrides.IsEmpty)
            {
                compiledMatches = true;
            }
            else
            {
                // The bundle is rebuilt with the requested settings, scan period defaulting to 20
                // ms, and its artifact digest is compared with the running one.
                int scanMs = scanOpt != null ? scanOpt.Value : 20;
                var compiled = DsRealControlRuntime.compileRealControlBundle(ds2Source, scanMs, maxSampleAgeOpt, mode, overrides);
                if (compiled.IsOk)
                {
                    compiledMatches = string.Equals(compiled.ResultValue.LoadedArtifactSha256, existingSession.LoadedArtifactSha256, StringComparison.OrdinalIgnoreCase);
                    compiledArtifactSha = FSharpOption<string>.Some(compiled.ResultValue.LoadedArtifactSha256);
                }
                else
                {
                    // A request whose bundle fails to compile can never match, so it ends in 409
                    // rather than a compile error.
                    compiledMatches = false;
                }
            }
            bool artifactMatches = expectedArtifactMatches && compiledMatches;
            // All three checks must pass. For example, the same source with a different
            // scanPeriodMs gives a different compiled digest and therefore 409.
            if (!(sourceMatches && corePlanMatches && artifactMatches))
            {
                var details = new JsonObject();
                details["activeSourceSha256"] = JsonSerializer.SerializeToNode(existingSession.SourceSha256);
                details["requestedSourceSha256"] = JsonSerializer.SerializeToNode(requestedSourceSha);
                details["activeCorePlanSha256"] = JsonSerializer.SerializeToNode(existingSession.CorePlanSha256);
                details["activeLoadedArtifactSha256"] = JsonSerializer.SerializeToNode(existingSession.LoadedArtifactSha256);
                // The caller's expected digest is reported when it was given; otherwise the
                // freshly compiled digest, if compilation succeeded.
                FSharpOption<string> reportedArtifactSha = requestedArtifactSha ?? compiledArtifactSha;
                if (reportedArtifactSha != null)
                    details["requestedLoadedArtifactSha256"] = JsonSerializer.SerializeToNode(reportedArtifactSha.Value);
                return new HandlerResult(409, makeErrorJson("HILS_ARTIFACT_SHA256_MISMATCH", "Existing LAN session on this endpoint is bound to a different DSL source, core plan, or loaded artifact digest.", FSharpOption<JsonObject>.Some(details)));
            }
            return ReuseExistingSession(sessions, sessionAliases, sessionSources, gate, ds2Source, existingSession, existingPrimary, existingEpKeys, requestedRunId, isAlias, null);
        }

        internal static HandlerResult BuildSessionStatus(ConcurrentDictionary<string, string> sessionSources, FSharpOption<Tuple<string, RealControlSession>> sessOpt, Unit unitVar)
        {
            // sessOpt must be Some; its pair is (requested runId, session).
            RealControlSession s = sessOpt.Value.Item2;
            string runId = sessOpt.Value.Item1;
            string src;
            // The source is looked up first under the requested runId, which may be an alias, then
            // under the session's own RunId. If neither is present, "" is used.
            if (sessionSources.TryGetValue(runId, out string byRunId))
                src = byRunId;
            else if (sessionSources.TryGetValue(s.RunId, out string bySession))
                src = bySession;
            else
                src = "";
            JsonObject o = s.GetSnapshotJson();
            var j = new JsonObject();
            j["status"] = JsonSerializer.SerializeToNode("OK");
            j["runId"] = JsonSerializer.SerializeToNode(runId);
            j["source"] = JsonSerializer.SerializeToNode(src);
            // A JSON node can have only one parent, so digests taken from the snapshot are cloned
            // before being placed in the new object.
            j["sourceSha256"] = o["sourceSha256"] is null ? null : o["sourceSha256"].DeepClone();
            j["loadedArtifactSha256"] = o["loadedArtifactSha256"] is null ? null : o["loadedArtifactSha256"].DeepClone();
            return new HandlerResult(200, j);
        }

        internal static JsonNode CloneJsonValue(JsonObject o, string key)
        {
            // Returns a detached copy for the same reason, or null when the key is missing or
            // holds JSON null.
            if (o != null && o.ContainsKey(key) && o[key] != null)
                return o[key].DeepClone();
            return null;
        }

        internal static FSharpOption<byte[]> ReadJpegBytes(FileStream fs, Unit unitVar)
        {
            // The buffer is sized to the file length at the start of the read.
            byte[] bytes = new byte[(int)fs.Length];
            int off = 0;
            bool eof = false;
            // A single Read may return fewer bytes than asked, so the loop continues until the
            // buffer is full or Read returns 0.
            while (off < bytes.Length && !eof)
            {
                int nRead = fs.Read(bytes, off, bytes.Length - off);
                if (nRead <= 0)
                    eof = true;
                else
                    off = off + nRead;
            }
            // The data must be at least 4 bytes long and begin with the JPEG start-of-image marker
            // FF D8; anything else yields None.
            if (off >= 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
                return FSharpOption<byte[]>.Some(off == bytes.Length ? bytes : bytes[..off]);
            return null;
        }

        /// <summary>JPEG snapshot from the file named by <c>MELRONOR_HILS_CCTV_SNAPSHOT_FILE</c>; 204 when it is unset, missing or not a JPEG.</summary>
        internal static Task HandleCctvSnapshot(HttpContext ctx)
        {
            // Access is checked before the file is touched, so refused callers learn nothing about
            // whether a snapshot exists.
            FSharpOption<Tuple<int, string, string>> denied = ValidateHilsAccess(ctx);
            if (denied != null)
                return writeError(ctx, denied.Value.Item1, denied.Value.Item2, denied.Value.Item3, null);
            // CORS headers are added only after access passes.
            applyHilsCorsHeaders(ctx);
            string capturePath = Environment.GetEnvironmentVariable("MELRONOR_HILS_CCTV_SNAPSHOT_FILE");
            // An unset variable, a missing file and a non-JPEG file all give the same empty 204,
            // so pollers can treat each of them as "no frame yet".
            if (string.IsNullOrWhiteSpace(capturePath))
            {
                ctx.Response.StatusCode = 204;
                return Task.CompletedTask;
            }
            string filePath = capturePath.Trim();
            if (!File.Exists(filePath))
            {
                ctx.Response.StatusCode = 204;
                return Task.CompletedTask;
            }
            FSharpOption<byte[]> jpeg = TryReadJpegFile(filePath);
            if (jpeg == null)
            {
                ctx.Response.StatusCode = 204;
                return Task.CompletedTask;
            }
            byte[] bytes = jpeg.Value;
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "image/jpeg";
            ctx.Response.ContentLength = bytes.Length;
            // no-store makes each poll fetch the current frame, and nosniff keeps browsers from
            // treating the bytes as anything other than image/jpeg.
            ctx.Response.Headers["Cache-Control"] = "no-store, max-age=0";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            // The write uses RequestAborted, so it is cancelled when the client disconnects.
            return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length, ctx.RequestAborted);
        }

        internal static HandlerResult InspectPlanRequest(string repoRoot, JsonObject req, FSharpResult<RealControlMode, string> matchValue, Unit unitVar)
        {
            // The mode was parsed by the caller; this reads ResultValue, so an Ok result is
            // required.
            RealControlMode mode = matchValue.ResultValue;
            FSharpResult<string, string> sourceRes;
            // Inline source takes precedence. The sample path is read only when no source is
            // given.
            FSharpOption<string> sourceOpt = trySource(req);
            if (sourceOpt != null)
            {
                sourceRes = FSharpResult<string, string>.NewOk(sourceOpt.Value);
            }
            else
            {
                // Sample files are read through HostWorkbench.tryReadAllowedSampleDs2, which is
                // given repoRoot; its error text is returned as the 400 message.
                FSharpOption<string> sampleOpt = tryStr(req, "sample");
                if (sampleOpt != null)
                    sourceRes = HostWorkbench.tryReadAllowedSampleDs2(repoRoot, sampleOpt.Value);
                else
                    sourceRes = FSharpResult<string, string>.NewError("Field 'source' (DSL text) or 'sample' path is required.");
            }
            if (sourceRes.IsError)
                return new HandlerResult(400, makeErrorJson("HILS_MISSING_SOURCE", sourceRes.ErrorValue, null));
            string source = sourceRes.ResultValue;
            FSharpOption<int> scanOpt = tryInt(req, "scanPeriodMs");
            // The scan period defaults to 20 ms, the same default StartOrReuseSession uses when it
            // compiles.
            int scanMs = scanOpt != null ? scanOpt.Value : 20;
            FSharpMap<string, string> overrides;
            if (req.ContainsKey("addressOverrides") && req["addressOverrides"] is JsonObject)
            {
                JsonObject o = req["addressOverrides"].AsObject();
                // Only string-valued overrides are kept, trimmed. In {"A":" %QX0.0.1 ","B":5},
                // only A survives, with the value "%QX0.0.1".
                overrides = MapModule.OfSeq(SeqModule.Choose(StringPairExtractor.Instance, o));
            }
            else
            {
                overrides = MapModule.Empty<string, string>();
            }
            // The plan is inspected, not started, so this route touches no session state and takes
            // no lock.
            var plan = DsRealControlRuntime.inspectRealControlPlan(source, scanMs, mode, overrides);
            if (plan.IsOk)
                return new HandlerResult(200, plan.ResultValue);
            // A plan error is returned as 422 with the code and message from the runtime's error
            // pair.
            return new HandlerResult(422, makeErrorJson(plan.ErrorValue.Item1, plan.ErrorValue.Item2, null));
        }

        /// <summary>
        /// A stateless F# function object, shared through Instance, that projects a session to its
        /// RunId.
        /// </summary>
        internal sealed class RunIdSelector : FSharpFunc<RealControlSession, string>
        {
            internal static readonly RunIdSelector Instance = new RunIdSelector();

            internal RunIdSelector()
            {
            }

            public override string Invoke(RealControlSession s)
            {
                return s.RunId;
            }
        }

        /// <summary>
        /// Picks the session out of a stored entry, discarding the endpoint text and endpoint key
        /// list.
        /// </summary>
        internal sealed class SessionTupleSelector : FSharpFunc<SessionEntry, RealControlSession>
        {
            internal static readonly SessionTupleSelector Instance = new SessionTupleSelector();

            internal SessionTupleSelector()
            {
            }

            public override RealControlSession Invoke(SessionEntry tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        internal sealed partial class HilsSessionState
        {
            /// <summary>
            /// Maps a runId to (session, primary endpoint text, endpoint keys).
            /// </summary>
            public Dictionary<string, SessionEntry> sessions;
            public ConcurrentDictionary<string, string> sessionAliases;
            /// <summary>
            /// sessions and reservedEndpoints are a plain Dictionary and HashSet, which are not
            /// safe for concurrent writes. gate is the object passed alongside them into the route
            /// handlers.
            /// </summary>
            public HashSet<string> reservedEndpoints;
            /// <summary>
            /// Sealed receipts keyed by runId, which ReceiptLookupHandler reads.
            /// </summary>
            public ConcurrentDictionary<string, JsonObject> receipts;
            public object gate;

            public HilsSessionState(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, HashSet<string> reservedEndpoints, ConcurrentDictionary<string, JsonObject> receipts, object gate)
            {
                this.sessions = sessions;
                this.sessionAliases = sessionAliases;
                this.reservedEndpoints = reservedEndpoints;
                this.receipts = receipts;
                this.gate = gate;
            }
        }

        internal sealed partial class HttpHandlerAdapter : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// The wrapped handler takes the whole HttpContext and returns a status code plus JSON
            /// body.
            /// </summary>
            public FSharpFunc<HttpContext, HandlerResult> handler;

            internal HttpHandlerAdapter(FSharpFunc<HttpContext, HandlerResult> handler)
            {
                this.handler = handler;
            }
        }

        internal sealed partial class JsonHandlerAdapter : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// The wrapped handler receives only the parsed JSON request body.
            /// </summary>
            public FSharpFunc<JsonObject, HandlerResult> handler;

            internal JsonHandlerAdapter(FSharpFunc<JsonObject, HandlerResult> handler)
            {
                this.handler = handler;
            }
        }

        internal sealed partial class LanSessionHandler : FSharpFunc<HttpContext, HandlerResult>
        {
            /// <summary>
            /// repoRoot gives the request handlers a base for resolving files.
            /// </summary>
            public string repoRoot;
            public Dictionary<string, SessionEntry> sessions;
            public HashSet<string> reservedEndpoints;
            public object gate;

            internal LanSessionHandler(string repoRoot, Dictionary<string, SessionEntry> sessions, HashSet<string> reservedEndpoints, object gate)
            {
                this.repoRoot = repoRoot;
                this.sessions = sessions;
                this.reservedEndpoints = reservedEndpoints;
                this.gate = gate;
            }
        }

        internal sealed class ReservedEndpointPredicate : FSharpFunc<string, bool>
        {
            public HashSet<string> reservedEndpoints;

            internal ReservedEndpointPredicate(HashSet<string> reservedEndpoints)
            {
                this.reservedEndpoints = reservedEndpoints;
            }

            public override bool Invoke(string item)
            {
                // Membership is exact, so items should be keys produced by normalizeEndpointKey.
                return reservedEndpoints.Contains(item);
            }
        }

        internal sealed class ContentionProbeHandler : FSharpFunc<JsonObject, HandlerResult>
        {
            public HashSet<string> reservedEndpoints;
            public object gate;

            internal ContentionProbeHandler(HashSet<string> reservedEndpoints, object gate)
            {
                this.reservedEndpoints = reservedEndpoints;
                this.gate = gate;
            }

            public override HandlerResult Invoke(JsonObject req)
            {
                // primaryEndpoint takes precedence; endpoint is accepted as an alternative name.
                FSharpOption<string> endpointOpt = tryStr(req, "primaryEndpoint") ?? tryStr(req, "endpoint");
                if (endpointOpt == null)
                    return new HandlerResult(400, makeErrorJson("HILS_MISSING_ENDPOINT", "Field 'primaryEndpoint' (e.g. '192.168.9.102:2004') is required.", null));
                string primaryRaw = endpointOpt.Value;
                FSharpOption<int> timeoutOpt = tryInt(req, "timeoutMs");
                // One timeout, defaulting to 1500 ms, is applied to both the primary and the
                // secondary endpoint.
                int timeoutMs = timeoutOpt != null ? timeoutOpt.Value : 1500;
                var primaryRes = XgtFieldbus.parseEndpoint(primaryRaw, timeoutMs);
                if (primaryRes.IsError)
                    return new HandlerResult(400, makeErrorJson("HILS_INVALID_PRIMARY_ENDPOINT", primaryRes.ErrorValue, null));
                XgtEndpointConfig primaryEp = primaryRes.ResultValue;
                FSharpResult<FSharpOption<XgtEndpointConfig>, string> secOptRes;
                FSharpOption<string> secRawOpt = tryStr(req, "secondaryEndpoint");
                if (secRawOpt == null)
                {
                    // A missing secondary endpoint is not an error; it becomes Ok(None).
                    secOptRes = FSharpResult<FSharpOption<XgtEndpointConfig>, string>.NewOk(null);
                }
                else
                {
                    var secRes = XgtFieldbus.parseEndpoint(secRawOpt.Value, timeoutMs);
                    // A present but unparsable secondary endpoint fails the whole request instead
                    // of being ignored.
                    secOptRes = secRes.IsError
                        ? FSharpResult<FSharpOption<XgtEndpointConfig>, string>.NewError(secRes.ErrorValue)
                        : FSharpResult<FSharpOption<XgtEndpointConfig>, string>.NewOk(FSharpOption<XgtEndpointConfig>.Some(secRes.ResultValue));
                }
                if (secOptRes.IsError)
                    return new HandlerResult(400, makeErrorJson("HILS_INVALID_SECONDARY_ENDPOINT", secOptRes.ErrorValue, null));
                // At this point secOptRes is always Ok, which HandleContentionProbe relies on.
                return HandleContentionProbe(reservedEndpoints, gate, req, primaryRaw, primaryEp, secOptRes, null);
            }
        }

        internal sealed class StringPropertyExtractor : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, string>>>
        {
            internal static readonly StringPropertyExtractor Instance = new StringPropertyExtractor();

            internal StringPropertyExtractor()
            {
            }

            /// <summary>
            /// Keeps only JSON string values, trimmed, paired with their keys. Nulls, numbers,
            /// booleans, objects and arrays become None and are dropped by a choose.
            /// </summary>
            public override FSharpOption<Tuple<string, string>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                if (kv.Value is null)
                    return null;
                string v = "";
                if (kv.Value is JsonValue && kv.Value.AsValue().TryGetValue<string>(out v))
                    return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(kv.Key, v.Trim()));
                return null;
            }
        }

        internal sealed class EndpointSessionMatcher : FSharpFunc<SessionEntry, bool>
        {
            public string targetEp;

            internal EndpointSessionMatcher(string targetEp)
            {
                this.targetEp = targetEp;
            }

            public override bool Invoke(SessionEntry tupledArg)
            {
                RealControlSession s = tupledArg.Item1;
                string primary = tupledArg.Item2;
                // A stopped session never matches, so it does not count as occupying its endpoint.
                if (s.IsStopped)
                    return false;
                // The stored primary is normalized here, but targetEp is compared as given with an
                // ordinal compare. It must therefore already be a normalizeEndpointKey result.
                return string.Equals(normalizeEndpointKey(primary), targetEp);
            }
        }

        internal sealed class SessionRunIdSelector : FSharpFunc<SessionEntry, string>
        {
            internal static readonly SessionRunIdSelector Instance = new SessionRunIdSelector();

            internal SessionRunIdSelector()
            {
            }

            public override string Invoke(SessionEntry tupledArg)
            {
                // Reads the RunId from the session inside a stored entry.
                return tupledArg.Item1.RunId;
            }
        }

        internal sealed class ReservedEndpointMatcher : FSharpFunc<string, bool>
        {
            public HashSet<string> reservedEndpoints;

            internal ReservedEndpointMatcher(HashSet<string> reservedEndpoints)
            {
                this.reservedEndpoints = reservedEndpoints;
            }

            public override bool Invoke(string item)
            {
                // Exact membership test against the shared reserved set, so the probed text must
                // already be a normalized endpoint key.
                return reservedEndpoints.Contains(item);
            }
        }

        internal sealed partial class SessionStartHandler : FSharpFunc<JsonObject, HandlerResult>
        {
            public string repoRoot;
            public Dictionary<string, SessionEntry> sessions;
            public ConcurrentDictionary<string, string> sessionAliases;
            public ConcurrentDictionary<string, string> sessionSources;
            public HashSet<string> reservedEndpoints;
            /// <summary>
            /// A mutable counter in an F# ref cell, shared by reference, so every holder of the
            /// handler sees the same count.
            /// </summary>
            public FSharpRef<int> inFlightStarts;
            public object gate;

            internal SessionStartHandler(string repoRoot, Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, ConcurrentDictionary<string, string> sessionSources, HashSet<string> reservedEndpoints, FSharpRef<int> inFlightStarts, object gate)
            {
                this.repoRoot = repoRoot;
                this.sessions = sessions;
                this.sessionAliases = sessionAliases;
                this.sessionSources = sessionSources;
                this.reservedEndpoints = reservedEndpoints;
                this.inFlightStarts = inFlightStarts;
                this.gate = gate;
            }
        }

        internal sealed class RunIdQueryHandler : FSharpFunc<HttpContext, HandlerResult>
        {
            public Dictionary<string, SessionEntry> sessions;
            public ConcurrentDictionary<string, string> sessionAliases;
            public object gate;

            internal RunIdQueryHandler(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, object gate)
            {
                this.sessions = sessions;
                this.sessionAliases = sessionAliases;
                this.gate = gate;
            }

            public override HandlerResult Invoke(HttpContext ctx)
            {
                // A missing runId query parameter becomes "", which is not virtual and is passed
                // on to the state lookup.
                string runId = ctx.Request.Query["runId"].ToString().Trim();
                if (IsVirtualRunId(runId))
                    return new HandlerResult(403, makeErrorJson("HILS_VIRTUAL_SESSION_REJECTED", "Virtual kit runId cannot be used on hardware HILS endpoints.", null));
                // Only hardware runIds reach the session lookup, and the lookup receives the lock
                // object together with the session maps.
                return BuildSessionState(sessions, sessionAliases, gate, runId, null);
            }
        }

        internal sealed partial class SessionSourceHandler : FSharpFunc<HttpContext, HandlerResult>
        {
            public Dictionary<string, SessionEntry> sessions;
            public ConcurrentDictionary<string, string> sessionSources;
            public object gate;

            internal SessionSourceHandler(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionSources, object gate)
            {
                this.sessions = sessions;
                this.sessionSources = sessionSources;
                this.gate = gate;
            }
        }

        internal sealed class RunIdBodyHandler : FSharpFunc<JsonObject, HandlerResult>
        {
            public Dictionary<string, SessionEntry> sessions;
            public ConcurrentDictionary<string, string> sessionAliases;
            public object gate;

            internal RunIdBodyHandler(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, object gate)
            {
                this.sessions = sessions;
                this.sessionAliases = sessionAliases;
                this.gate = gate;
            }

            public override HandlerResult Invoke(JsonObject req)
            {
                // A missing or non-string runId in the body becomes "" before the virtual-id
                // check.
                FSharpOption<string> runIdOpt = tryStr(req, "runId");
                string runId = runIdOpt != null ? runIdOpt.Value : "";
                if (IsVirtualRunId(runId))
                    return new HandlerResult(403, makeErrorJson("HILS_VIRTUAL_SESSION_REJECTED", "Virtual kit runId cannot be used on hardware HILS endpoints.", null));
                return HandleRunIdRequest(sessions, sessionAliases, gate, req, runId, null);
            }
        }

        internal sealed class HmiCommandValidator : FSharpFunc<string, FSharpOption<Tuple<string, string>>>
        {
            public RealControlSession s;

            internal HmiCommandValidator(RealControlSession s)
            {
                this.s = s;
            }

            public override FSharpOption<Tuple<string, string>> Invoke(string cs)
            {
                // The result is inverted for use in a choose: a valid command gives None, and an
                // invalid one gives Some with the runtime's error pair.
                var result = s.ValidateHmiCommand(cs);
                if (result.IsError)
                    return FSharpOption<Tuple<string, string>>.Some(result.ErrorValue);
                return null;
            }
        }

        internal sealed partial class SessionStateHandler : FSharpFunc<JsonObject, HandlerResult>
        {
            public Dictionary<string, SessionEntry> sessions;
            public ConcurrentDictionary<string, string> sessionAliases;
            public object gate;

            internal SessionStateHandler(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, object gate)
            {
                this.sessions = sessions;
                this.sessionAliases = sessionAliases;
                this.gate = gate;
            }
        }

        /// <summary>Map a session instance back to its <c>runId</c> key.</summary>
        internal sealed class SessionKeyLookup : FSharpFunc<KeyValuePair<string, SessionEntry>, FSharpOption<string>>
        {
            /// <summary>
            /// The session instance to search for among dictionary entries.
            /// </summary>
            public RealControlSession s;

            internal SessionKeyLookup(RealControlSession s)
            {
                this.s = s;
            }

            public override FSharpOption<string> Invoke(KeyValuePair<string, SessionEntry> kv)
            {
                // Matching is by reference, not by RunId, so only the entry holding this exact
                // session object is reported, and its dictionary key is returned.
                if (ReferenceEquals(kv.Value.Item1, s))
                    return FSharpOption<string>.Some(kv.Key);
                return null;
            }
        }

        internal sealed class SessionActionHandler : FSharpFunc<JsonObject, HandlerResult>
        {
            public Dictionary<string, SessionEntry> sessions;
            public ConcurrentDictionary<string, string> sessionAliases;
            public HashSet<string> reservedEndpoints;
            public ConcurrentDictionary<string, JsonObject> receipts;
            public object gate;

            internal SessionActionHandler(Dictionary<string, SessionEntry> sessions, ConcurrentDictionary<string, string> sessionAliases, HashSet<string> reservedEndpoints, ConcurrentDictionary<string, JsonObject> receipts, object gate)
            {
                this.sessions = sessions;
                this.sessionAliases = sessionAliases;
                this.reservedEndpoints = reservedEndpoints;
                this.receipts = receipts;
                this.gate = gate;
            }

            public override HandlerResult Invoke(JsonObject req)
            {
                FSharpOption<string> runIdOpt = tryStr(req, "runId");
                string runId = runIdOpt != null ? runIdOpt.Value : "";
                if (IsVirtualRunId(runId))
                    return new HandlerResult(403, makeErrorJson("HILS_VIRTUAL_SESSION_REJECTED", "Virtual kit runId cannot be used on hardware HILS endpoints.", null));
                // Stopping receives the reserved endpoint set and the receipt store, the state the
                // stop touches besides the session maps.
                return StopSession(sessions, sessionAliases, reservedEndpoints, receipts, gate, runId, null);
            }
        }

        internal sealed class ReceiptLookupHandler : FSharpFunc<HttpContext, HandlerResult>
        {
            public ConcurrentDictionary<string, JsonObject> receipts;

            internal ReceiptLookupHandler(ConcurrentDictionary<string, JsonObject> receipts)
            {
                this.receipts = receipts;
            }

            public override HandlerResult Invoke(HttpContext ctx)
            {
                string runId = ctx.Request.Query["runId"].ToString().Trim();
                if (IsVirtualRunId(runId))
                    return new HandlerResult(403, makeErrorJson("HILS_VIRTUAL_SESSION_REJECTED", "Virtual kit runId cannot be used on hardware HILS endpoints.", null));
                // Receipts are looked up by the exact trimmed runId, and aliases are not resolved
                // here.
                if (receipts.TryGetValue(runId, out JsonObject receipt))
                {
                    var j = new JsonObject();
                    j["status"] = JsonSerializer.SerializeToNode("OK");
                    // The stored receipt is cloned, because a JSON node can belong to only one
                    // parent and the stored copy must stay in the store.
                    j["receipt"] = receipt.DeepClone();
                    return new HandlerResult(200, j);
                }
                // The unknown runId is quoted back in the 404 message.
                return new HandlerResult(404, makeErrorJson("HILS_RECEIPT_NOT_FOUND", $"Sealed receipt for '{runId}' not found.", null));
            }
        }

        internal sealed class StringPairExtractor : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, string>>>
        {
            internal static readonly StringPairExtractor Instance = new StringPairExtractor();

            internal StringPairExtractor()
            {
            }

            public override FSharpOption<Tuple<string, string>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                if (kv.Value is null)
                    return null;
                string v = "";
                // Same rule as StringPropertyExtractor: only string values, trimmed.
                // InspectPlanRequest uses this one to build its address override map.
                if (kv.Value is JsonValue && kv.Value.AsValue().TryGetValue<string>(out v))
                    return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(kv.Key, v.Trim()));
                return null;
            }
        }

        internal sealed class RealControlModeHandler : FSharpFunc<JsonObject, HandlerResult>
        {
            public string repoRoot;

            internal RealControlModeHandler(string repoRoot)
            {
                this.repoRoot = repoRoot;
            }

            public override HandlerResult Invoke(JsonObject req)
            {
                // mode takes precedence over executionConfig; with neither, the mode is
                // REAL_OBSERVE.
                FSharpOption<string> modeOpt = tryStr(req, "mode") ?? tryStr(req, "executionConfig");
                string modeText = modeOpt != null ? modeOpt.Value : "REAL_OBSERVE";
                var parsed = DsRealControlRuntime.parseMode(modeText);
                if (parsed.IsError)
                    return new HandlerResult(400, makeErrorJson("HILS_INVALID_MODE", parsed.ErrorValue, null));
                // Only a successfully parsed mode reaches plan inspection, which is what lets
                // InspectPlanRequest read ResultValue.
                return InspectPlanRequest(repoRoot, req, parsed, null);
            }
        }

        internal static class RouteDelegateInvoker
        {
            internal static Task Invoke(HttpContext ctx)
            {
                // A static entry point that routing can bind as a plain delegate.
                return HandleDelegatedRoute(ctx);
            }
        }

        internal static class CctvSnapshotInvoker
        {
            internal static Task Invoke(HttpContext ctx)
            {
                // Routes the CCTV request straight to HandleCctvSnapshot, which performs its own
                // access check.
                return HandleCctvSnapshot(ctx);
            }
        }

        internal sealed class CapabilitiesRouteAdapter
        {
            public FSharpFunc<HttpContext, HandlerResult> handleCapabilities;

            public CapabilitiesRouteAdapter(FSharpFunc<HttpContext, HandlerResult> handleCapabilities)
            {
                this.handleCapabilities = handleCapabilities;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // A new adapter is built around the captured handler on each call; the handler
                // receives the raw HttpContext.
                return WrapRouteHandler(handleCapabilities).Invoke(ctx);
            }
        }

        internal sealed class PlanRouteAdapter
        {
            public FSharpFunc<JsonObject, HandlerResult> handlePlan;

            public PlanRouteAdapter(FSharpFunc<JsonObject, HandlerResult> handlePlan)
            {
                this.handlePlan = handlePlan;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // The plan handler receives the parsed JSON body through the JSON adapter.
                return WrapJsonRouteHandler(handlePlan).Invoke(ctx);
            }
        }

        internal sealed class ProbeRouteAdapter
        {
            public FSharpFunc<JsonObject, HandlerResult> handleProbe;

            public ProbeRouteAdapter(FSharpFunc<JsonObject, HandlerResult> handleProbe)
            {
                this.handleProbe = handleProbe;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // The probe route also goes through the JSON adapter, so its handler sees only the
                // request body.
                return WrapJsonRouteHandler(handleProbe).Invoke(ctx);
            }
        }

        internal sealed class StartRouteAdapter
        {
            public FSharpFunc<JsonObject, HandlerResult> handleStart;

            public StartRouteAdapter(FSharpFunc<JsonObject, HandlerResult> handleStart)
            {
                this.handleStart = handleStart;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // The start handler is wrapped the same way as the other body-based routes.
                return WrapJsonRouteHandler(handleStart).Invoke(ctx);
            }
        }

        internal sealed class StateRouteAdapter
        {
            public FSharpFunc<HttpContext, HandlerResult> handleState;

            public StateRouteAdapter(FSharpFunc<HttpContext, HandlerResult> handleState)
            {
                this.handleState = handleState;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // The state handler reads its input from HttpContext, for example the runId query
                // parameter, so it uses the context adapter.
                return WrapRouteHandler(handleState).Invoke(ctx);
            }
        }

        internal sealed class SessionSourceRouteAdapter
        {
            public FSharpFunc<HttpContext, HandlerResult> handleSessionSource;

            public SessionSourceRouteAdapter(FSharpFunc<HttpContext, HandlerResult> handleSessionSource)
            {
                this.handleSessionSource = handleSessionSource;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // The session source handler is context-based too and is wrapped per call.
                return WrapRouteHandler(handleSessionSource).Invoke(ctx);
            }
        }

        internal sealed class StepRouteAdapter
        {
            public FSharpFunc<JsonObject, HandlerResult> handleStep;

            public StepRouteAdapter(FSharpFunc<JsonObject, HandlerResult> handleStep)
            {
                this.handleStep = handleStep;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // Step requests carry a JSON body and go through the JSON adapter.
                return WrapJsonRouteHandler(handleStep).Invoke(ctx);
            }
        }

        internal sealed class HmiRouteAdapter
        {
            public FSharpFunc<JsonObject, HandlerResult> handleHmi;

            public HmiRouteAdapter(FSharpFunc<JsonObject, HandlerResult> handleHmi)
            {
                this.handleHmi = handleHmi;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // HMI commands arrive as a JSON body, which the wrapped handler receives already
                // parsed.
                return WrapJsonRouteHandler(handleHmi).Invoke(ctx);
            }
        }

        internal sealed class StopRouteAdapter
        {
            public FSharpFunc<JsonObject, HandlerResult> handleStop;

            public StopRouteAdapter(FSharpFunc<JsonObject, HandlerResult> handleStop)
            {
                this.handleStop = handleStop;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // Stop requests are body-based; the handler reads runId from the JSON.
                return WrapJsonRouteHandler(handleStop).Invoke(ctx);
            }
        }

        internal sealed class ReceiptRouteAdapter
        {
            public FSharpFunc<HttpContext, HandlerResult> handleReceipt;

            public ReceiptRouteAdapter(FSharpFunc<HttpContext, HandlerResult> handleReceipt)
            {
                this.handleReceipt = handleReceipt;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // Receipt lookups read runId from the query string, so this adapter passes the
                // whole HttpContext.
                return WrapRouteHandler(handleReceipt).Invoke(ctx);
            }
        }
    }
}
