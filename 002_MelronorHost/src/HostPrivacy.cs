/*
 * Decides how much remote callers may see and do. It reads the remote privacy mode from
 * MELRONOR_REMOTE_PRIVACY_MODE, detects a Zero-Retention opt-in from a header, query or path, and
 * authorizes owners by token or direct loopback. Three pieces of state drive these answers: a
 * process-wide local-agent ref cell and two AsyncLocal flags (scoped Zero-Retention and verified
 * owner), all taken from PrivacyPolicyLists, and withZeroRetention sets the first for the length
 * of a callback. Payload checks walk JSON for forbidden field names and classify tool operations
 * as blocked, allowed under Zero-Retention, or owner-only, using name sets from
 * PrivacyPolicyLists. A lock-guarded LRU cache closes the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serialization;

namespace Melronor.Host;

public static partial class HostPrivacy
{
    /// <summary>
    /// Three-case privacy mode marked with F# CompilationMapping as a sum type, so F# code matches
    /// on it as a union. Each case is a shared singleton, and identity, equality, ordering and
    /// hashing all come from the integer tag alone: 0 strict, 1 zero-retention, 2 compat.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class RemotePrivacyMode :
        IEquatable<RemotePrivacyMode>, IStructuralEquatable, IComparable<RemotePrivacyMode>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The tag is the only state; every comparison, hash and Is* test reads it.
        /// </summary>
        internal readonly int _tag;

        /// <summary>
        /// Internal, so code outside the assembly can only reach the three static instances below
        /// and never builds a fourth tag.
        /// </summary>
        internal RemotePrivacyMode(int tag)
        {
            _tag = tag;
        }

        internal static readonly RemotePrivacyMode _unique_StrictZeroExposure = new RemotePrivacyMode(0);
        internal static readonly RemotePrivacyMode _unique_ZeroRetention = new RemotePrivacyMode(1);
        internal static readonly RemotePrivacyMode _unique_Compat = new RemotePrivacyMode(2);

        public static RemotePrivacyMode StrictZeroExposure => _unique_StrictZeroExposure;
        public bool IsStrictZeroExposure => Tag == 0;

        public static RemotePrivacyMode ZeroRetention => _unique_ZeroRetention;
        public bool IsZeroRetention => Tag == 1;

        public static RemotePrivacyMode Compat => _unique_Compat;
        public bool IsCompat => Tag == 2;

        public int Tag => _tag;

        /// <summary>
        /// Uses F# structured formatting (%+A), so the text is the case name rather than a type
        /// name.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RemotePrivacyMode, string>>(
                new PrintfFormat<FSharpFunc<RemotePrivacyMode, string>, Unit, string, string, RemotePrivacyMode>("%+A"))
            .Invoke(this);

        /// <summary>
        /// Orders by tag difference, so StrictZeroExposure compared with Compat gives 0 - 2 = -2; a
        /// null argument sorts first and yields 1.
        /// </summary>
        public int CompareTo(RemotePrivacyMode obj)
        {
            if (ReferenceEquals(this, null))
                return ReferenceEquals(obj, null) ? 0 : -1;
            if (ReferenceEquals(obj, null)) return 1;
            int tag1 = _tag, tag2 = obj._tag;
            return tag1 == tag2 ? 0 : (tag1 - tag2);
        }

        public int CompareTo(object obj) => CompareTo((RemotePrivacyMode)obj);

        /// <summary>
        /// The comparer argument is ignored because a tag-only union has no fields to compare
        /// structurally.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            var other = (RemotePrivacyMode)obj;
            if (ReferenceEquals(this, null))
                return ReferenceEquals(other, null) ? 0 : -1;
            if (ReferenceEquals(other, null)) return 1;
            var tag1 = _tag;
            var tag2 = other._tag;
            return tag1 == tag2 ? 0 : (tag1 - tag2);
        }

        /// <summary>
        /// Hash is the tag itself (0, 1 or 2), which stays consistent with tag-based Equals.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            return ReferenceEquals(this, null) ? 0 : _tag;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(RemotePrivacyMode obj, System.Collections.IEqualityComparer comp)
        {
            if (ReferenceEquals(this, null))
                return ReferenceEquals(obj, null);
            if (ReferenceEquals(obj, null)) return false;
            int tag1 = _tag, tag2 = obj._tag;
            return tag1 == tag2;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp) =>
            obj is RemotePrivacyMode other && Equals(other, comp);

        public bool Equals(RemotePrivacyMode obj)
        {
            if (ReferenceEquals(this, null))
                return ReferenceEquals(obj, null);
            if (ReferenceEquals(obj, null)) return false;
            int tag1 = _tag, tag2 = obj._tag;
            return tag1 == tag2;
        }

        public override bool Equals(object obj) => obj is RemotePrivacyMode other && Equals(other);
    }

    /// <summary>
    /// Parse remote privacy mode from env value; unknown defaults to strict (MELRONOR_REMOTE_PRIVACY_MODE).
    /// </summary>
    public static RemotePrivacyMode parseRemotePrivacyMode(string raw)
    {
        // Null becomes empty and the text is trimmed and lowercased, so " Compat " and "LEGACY"
        // both give Compat. Empty, unrecognized or misspelled values all fall to
        // StrictZeroExposure, the most restrictive mode.
        var s = (raw ?? "").Trim().ToLowerInvariant();
        return s switch
        {
            "compat" or "legacy" => RemotePrivacyMode.Compat,
            "zero-retention" or "zero_retention" => RemotePrivacyMode.ZeroRetention,
            "strict-zero-exposure" or "strict_zero_exposure" or "strict" or "" => RemotePrivacyMode.StrictZeroExposure,
            _ => RemotePrivacyMode.StrictZeroExposure
        };
    }

    /// <summary>
    /// Gives the canonical hyphenated name, so parseRemotePrivacyMode(modeName(m)) returns m for
    /// each of the three modes.
    /// </summary>
    public static string modeName(RemotePrivacyMode mode) =>
        mode switch
        {
            _ when mode.IsZeroRetention => "zero-retention",
            _ when mode.IsCompat => "compat",
            _ => "strict-zero-exposure"
        };

    /// <summary>
    /// Process-wide mutable ref cell shared with PrivacyPolicyLists; writes from setLocalAgentMode
    /// are seen by every thread and request.
    /// </summary>
    internal static FSharpRef<bool> localAgentFlag => PrivacyPolicyLists.SuppressionFlag;

    /// <summary>
    /// Local desktop agent mode (MELRONOR_LOCAL_AGENT=1) — not Strict default.
    /// </summary>
    public static bool isLocalAgentMode() =>
        localAgentFlag.contents ||
        string.Equals(Environment.GetEnvironmentVariable("MELRONOR_LOCAL_AGENT"), "1", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Turns local agent mode on or off for the whole process (--local-agent, --stdio).
    /// </summary>
    public static void setLocalAgentMode(bool enabled) =>
        localAgentFlag.contents = enabled;

    /// <summary>
    /// AsyncLocal, so a value set by withZeroRetention flows into awaited work started inside the
    /// callback but not into unrelated concurrent requests.
    /// </summary>
    internal static AsyncLocal<bool> zeroRetentionLocal => PrivacyPolicyLists.ScopedFlag;

    /// <summary>
    /// True when verified owner access has been granted for the current flow.
    /// </summary>
    internal static AsyncLocal<bool> verifiedOwnerLocal => PrivacyPolicyLists.ScopedBypassFlag;

    /// <summary>
    /// Trusted Zero-Retention MCP endpoints use dedicated paths under the same MCP host.
    /// </summary>
    public static bool isZeroRetentionMcpPath(string path)
    {
        // Null, empty or blank paths are not zero-retention paths. One trailing slash run is
        // trimmed and matching ignores case, so "/MCP-ZR/" matches "/mcp-zr".
        if (String.IsNullOrWhiteSpace(path)) return false;
        var p = path.TrimEnd('/');
        return
            p.Equals("/mcp/zero-retention", StringComparison.OrdinalIgnoreCase) ||
            p.Equals("/mcp-zr", StringComparison.OrdinalIgnoreCase) ||
            p.Equals("/mcp-exp/zero-retention", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// StringValues.ToString joins repeated parameters with commas, so
    /// "?privacy=zero-retention&amp;privacy=x" gives "zero-retention,x" and does not match. A
    /// missing key gives an empty string and false.
    /// </summary>
    internal static bool IsZeroRetentionQueryValue(HttpContext ctx, string key)
    {
        string raw;
        var values = ctx.Request.Query[key];
        raw = values.ToString().Trim();
        if (raw.Equals("zero-retention", StringComparison.OrdinalIgnoreCase)) return true;
        return raw.Equals("zero_retention", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Requests must explicitly opt into Zero-Retention processing.
    /// Supported forms are the opt-in header, query flags on /mcp or /mcp-exp, or a dedicated Zero-Retention path.
    /// </summary>
    public static bool hasZeroRetentionOptIn(HttpContext ctx)
    {
        // Checked first: the header may list several comma-separated tokens, and any one equal to
        // zero-retention, ignoring case and surrounding spaces, is enough. "foo, Zero-Retention"
        // opts in.
        if (ctx == null!) return false;

        var xOpt = new FSharpRef<string>("");
        string raw;
        var values = ctx.Request.Headers["X-Melronor-Remote-Opt-In"];
        raw = values.ToString().Trim();
        var optHeaderTokens = raw.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        foreach (var tok in optHeaderTokens)
        {
            if (tok.Equals("zero-retention", StringComparison.OrdinalIgnoreCase))
            {
                xOpt.contents = tok;
                break;
            }
        }
        // xOpt stays empty unless the loop found the token, so this succeeds only on a header
        // match.
        if (xOpt.contents.Equals("zero-retention", StringComparison.OrdinalIgnoreCase))
            return true;

        // A trailing slash is dropped so that "/mcp/" takes the same route as "/mcp" below.
        var path = ctx.Request.Path.Value == null
            ? ""
            : ctx.Request.Path.Value.TrimEnd('/');

        if (isZeroRetentionMcpPath(path))
            return true;

        // Query flags count only on the two generic MCP paths; the same query on any other path is
        // ignored.
        if (path.Equals("/mcp", StringComparison.OrdinalIgnoreCase) ||
            path.Equals("/mcp-exp", StringComparison.OrdinalIgnoreCase))
        {
            if (IsZeroRetentionQueryValue(ctx, "opt_in") || IsZeroRetentionQueryValue(ctx, "optIn"))
                return true;
            if (IsZeroRetentionQueryValue(ctx, "privacy"))
                return true;
        }

        return false;
    }

    public static bool isZeroRetentionActive()
    {
        // The order of checks sets precedence. An explicit scoped opt-in wins, local agent mode
        // then turns Zero-Retention off, and Compat also turns it off. In strict or zero-retention
        // mode, a verified owner is exempt only under strict. Traced: zero-retention mode with a
        // verified owner gives true, strict mode with a verified owner gives false, and strict
        // mode without an owner gives true.
        if (zeroRetentionLocal.Value) return true;
        if (isLocalAgentMode()) return false;
        // Remote mode is re-read from the environment on every call, so a change to
        // MELRONOR_REMOTE_PRIVACY_MODE applies to the next request without a restart.
        var mode = parseRemotePrivacyMode(Environment.GetEnvironmentVariable("MELRONOR_REMOTE_PRIVACY_MODE"));
        if (!RemotePrivacyMode.Compat.Equals(mode))
        {
            if (verifiedOwnerLocal.Value)
            {
                mode = parseRemotePrivacyMode(Environment.GetEnvironmentVariable("MELRONOR_REMOTE_PRIVACY_MODE"));
                return !RemotePrivacyMode.StrictZeroExposure.Equals(mode);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when the current flow opted into Zero-Retention explicitly (withZeroRetention).
    /// </summary>
    public static bool hasExplicitZeroRetentionOptIn() => zeroRetentionLocal.Value;

    /// <summary>
    /// Runs the callback with the scoped flag set and restores the previous value in finally, even
    /// when the callback throws. Because the new value is enabled OR prev, a nested call with
    /// enabled=false cannot switch Zero-Retention off inside an outer enabled scope.
    /// </summary>
    public static T withZeroRetention<T>(bool enabled, FSharpFunc<Unit, T> run)
    {
        var prev = zeroRetentionLocal.Value;
        zeroRetentionLocal.Value = enabled || prev;
        try { return run.Invoke(null!); }
        finally { zeroRetentionLocal.Value = prev; }
    }

    /// <summary>
    /// Local agent mode overrides the environment, so strict is never enforced there even when the
    /// variable says strict or is unset.
    /// </summary>
    public static bool isStrictZeroExposureEnforced()
    {
        if (isLocalAgentMode()) return false;
        var mode = parseRemotePrivacyMode(Environment.GetEnvironmentVariable("MELRONOR_REMOTE_PRIVACY_MODE"));
        return RemotePrivacyMode.StrictZeroExposure.Equals(mode);
    }

    /// <summary>
    /// Remote callers that are not verified owners get the slim read-only tool list while Strict
    /// Zero-Exposure is enforced.
    /// </summary>
    public static bool shouldSlimRemoteMcpToolList(bool isRemoteHttp, bool isVerifiedOwner) =>
        isRemoteHttp && !isVerifiedOwner && isStrictZeroExposureEnforced();

    public static bool isLoopbackRemoteIp(HttpContext ctx)
    {
        if (ctx == null || ctx.Connection == null || ctx.Connection.RemoteIpAddress == null)
            return false;
        var ip = ctx.Connection.RemoteIpAddress;
        var normalized = ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip;
        return IPAddress.IsLoopback(normalized);
    }

    /// <summary>
    /// Judges only the request's Host header, not the socket address. Brackets are stripped so
    /// "[::1]" parses as IPv6 loopback, "localhost" matches by name, and other host names give
    /// false.
    /// </summary>
    public static bool isLoopbackHostHeader(HttpContext ctx)
    {
        if (ctx == null) return false;
        var host = ctx.Request.Host.Host.Trim('[', ']');
        if (host.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            return true;
        if (IPAddress.TryParse(host, out var ip))
        {
            var normalized = ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip;
            return IPAddress.IsLoopback(normalized);
        }
        return false;
    }

    /// <summary>
    /// Returns null for F# None. Under a Bearer scheme the 7-character prefix is cut, so "Bearer
    /// abc" gives "abc". Any other non-empty Authorization value, such as "Basic xyz", is returned
    /// whole.
    /// </summary>
    internal static FSharpOption<string> ExtractHttpAuthTokenOpt(HttpContext ctx, Unit unitVar)
    {
        // Headers are tried in a fixed order: Authorization, then X-Melronor-Token, then
        // X-Melronor-Auth-Token; the first present header decides, even if it is empty and a later
        // one is not.
        if (ctx.Request.Headers.ContainsKey("Authorization"))
        {
            string authHeader;
            var values = ctx.Request.Headers["Authorization"];
            authHeader = values.ToString().Trim();
            if (authHeader.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                var token = authHeader.Substring(7).Trim();
                if (string.IsNullOrEmpty(token)) return FSharpOption<string>.Some(authHeader);
                return FSharpOption<string>.Some(token);
            }
            return string.IsNullOrEmpty(authHeader) ? null! : FSharpOption<string>.Some(authHeader);
        }
        if (ctx.Request.Headers.ContainsKey("X-Melronor-Token"))
        {
            string melronorHeader;
            var values = ctx.Request.Headers["X-Melronor-Token"];
            melronorHeader = values.ToString().Trim();
            return string.IsNullOrEmpty(melronorHeader) ? null! : FSharpOption<string>.Some(melronorHeader);
        }
        if (ctx.Request.Headers.ContainsKey("X-Melronor-Auth-Token"))
        {
            string melronorAuthHeader;
            var values = ctx.Request.Headers["X-Melronor-Auth-Token"];
            melronorAuthHeader = values.ToString().Trim();
            return string.IsNullOrEmpty(melronorAuthHeader) ? null! : FSharpOption<string>.Some(melronorAuthHeader);
        }
        return null!;
    }

    /// <summary>
    /// Both sides are trimmed and UTF-8 encoded. An empty or null side gives false, and unequal
    /// byte lengths return early. Only equal-length inputs reach FixedTimeEquals, which compares
    /// them in time independent of where the bytes first differ.
    /// </summary>
    public static bool fixedTimeEqualsAscii(string expected, string actual)
    {
        if (string.IsNullOrEmpty(expected) || string.IsNullOrEmpty(actual)) return false;
        var a = Encoding.UTF8.GetBytes(expected.Trim());
        var b = Encoding.UTF8.GetBytes(actual.Trim());
        if (a.Length != b.Length) return false;
        return CryptographicOperations.FixedTimeEquals(a, b);
    }

    public static bool isAuthorizedOwnerHttpRequest(HttpContext ctx)
    {
        // Trust already-verified owner sessions
        if (verifiedOwnerLocal.Value) return true;

        // Three outcomes once the flag check passes. If a token is configured, a matching
        // credential is required. If none is configured, a request with no credential defers to
        // HostProduction.isDirectLoopback. A request that sends a credential with no token
        // configured is refused.
        string? expectedToken;
        FSharpOption<string> providedOpt;

        expectedToken = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN");
        providedOpt = ExtractHttpAuthTokenOpt(ctx, null);
        if (!string.IsNullOrWhiteSpace(expectedToken))
        {
            if (providedOpt == null) return false;
            return fixedTimeEqualsAscii(expectedToken, providedOpt.Value);
        }

        // No token configured: only a direct loopback owner without credentials is trusted
        if (providedOpt == null)
        {
            return HostProduction.isDirectLoopback(ctx);
        }

        return false;
    }

    /// <summary>
    /// Forbidden field names, read from PrivacyPolicyLists; findForbiddenInNode compares
    /// lowercased, trimmed keys against this set.
    /// </summary>
    public static FSharpSet<string> forbiddenGateFields => PrivacyPolicyLists.SensitivePayloadFieldSet;

    internal static FSharpList<string> ForbiddenGateFieldList => PrivacyPolicyLists.SensitivePayloadFields;

    /// <summary>
    /// Depth-first search over objects and arrays that returns the first forbidden key with its
    /// original spelling, or null for None. A forbidden key whose value is JSON null is not
    /// reported. Recursion stops past depth 16, so a key nested 17 or more levels below the root is
    /// not inspected. Values other than objects and arrays never match.
    /// </summary>
    internal static FSharpOption<string> findForbiddenInNode(int depth, JsonNode node)
    {
        if (depth <= 16 && node != null)
        {
            if (node is JsonObject obj)
            {
                // TryPick stops at the first property that is forbidden itself or contains a
                // forbidden key further down, in the object's property order.
                return
                    SeqModule.TryPick<KeyValuePair<string, JsonNode>, string>(
                        FuncConvert.FromFunc<KeyValuePair<string, JsonNode>, FSharpOption<string>>(kv =>
                            forbiddenGateFields.Contains(kv.Key.Trim().ToLowerInvariant()) && kv.Value != null
                                ? FSharpOption<string>.Some(kv.Key)
                                : findForbiddenInNode(depth + 1, kv.Value)),
                        obj);
            }
            if (node is JsonArray arr)
            {
                int d = depth + 1;
                return
                    SeqModule.TryPick<JsonNode, string>(
                        FuncConvert.FromFunc<JsonNode, FSharpOption<string>>(item => findForbiddenInNode(d, item)),
                        arr);
            }
        }

        return null!;
    }

    /// <summary>
    /// The gate name sets and their ordered lists below all forward to PrivacyPolicyLists, which
    /// owns the contents.
    /// </summary>
    public static FSharpSet<string> gateAllowedFields => PrivacyPolicyLists.ProvenanceFieldSet;

    internal static FSharpList<string> GateAllowedFieldOrder => PrivacyPolicyLists.ProvenanceFields;

    internal static FSharpSet<string> gateHashKeys => PrivacyPolicyLists.ClientModeSet;

    internal static FSharpList<string> GateHashKeyOrder => PrivacyPolicyLists.HashFieldNames;

    internal static FSharpSet<string> gateAllowedExecutionModes => PrivacyPolicyLists.DeploymentModeSet;

    internal static FSharpList<string> GateAllowedExecutionModeList => PrivacyPolicyLists.ClientDeploymentModes;

    internal static FSharpSet<string> gateAllowedDocsVersions => PrivacyPolicyLists.SpecVersionSet;

    internal static FSharpList<string> GateAllowedDocsVersionList => PrivacyPolicyLists.SpecVersionNames;

    /// <summary>
    /// A missing node gives None. A JSON string gives its trimmed text. Any other value or
    /// container gives Some(""), so callers cannot tell a number from an empty string.
    /// </summary>
    internal static FSharpOption<string> ReadJsonString(JsonNode vNode)
    {
        if (vNode == null) return null;
        var val = vNode as JsonValue;
        if (val != null)
        {
            var vAny = val;
            string str = "";
            if (vAny.TryGetValue<string>(out str)) return FSharpOption<string>.Some(str.Trim());
            return FSharpOption<string>.Some("");
        }
        return FSharpOption<string>.Some("");
    }

    /// <summary>
    /// An absent clientVersion adds no reason. A present one must be semver-like with an optional
    /// leading v and a -/+ suffix, and not all zeros. Traced: "v1.2.3-beta" passes, "0.0.0" fails,
    /// "1.0.0-bogus" fails on the suffix words, and a non-string value reads as "" and fails.
    /// </summary>
    internal static void CheckClientVersion(JsonObject o, List<string> reasons, Unit unitVar)
    {
        var matchValue = ReadJsonString(o["clientVersion"]);
        if (matchValue == null) return;
        var s = matchValue.Value;
        var m = Regex.Match(s, @"^v?(\d+)\.(\d+)\.(\d+)(?:[-+]([A-Za-z0-9._-]+))?$");
        var valid =
        m.Success &&
        (int.Parse(m.Groups[1].Value) > 0 || int.Parse(m.Groups[2].Value) > 0 || int.Parse(m.Groups[3].Value) > 0) &&
        !(m.Groups[4].Success && (m.Groups[4].Value.ToLowerInvariant().Contains("bogus") ||
                                    m.Groups[4].Value.ToLowerInvariant().Contains("invalid")));
        if (!valid) reasons.Add("UNSUPPORTED_CLIENT_VERSION");
    }

    public static FSharpResult<Tuple<JsonObject, bool, FSharpList<string>>, Tuple<int, string, string>>
    validateThinGatePayload(JsonNode node)
    {
        // The forbidden-field scan runs before the null and type checks, so a forbidden key nested
        // in an array payload still reports the field rather than GATE_INVALID_JSON.
        var forbidden = findForbiddenInNode(0, node);
        if (forbidden != null)
        {
            var f = forbidden.Value;
            return FSharpResult<Tuple<JsonObject, bool, FSharpList<string>>, Tuple<int, string, string>>.NewError(
            new Tuple<int, string, string>(
                400,
                "PRIVACY_ENGINEERING_CONTENT_FORBIDDEN",
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>(
                        "DS Server Thin-Gate rejected forbidden engineering field '%s'. " +
                        "Keep source, prompts, attachments, tags, and models strictly on the client."))
                .Invoke(f)));
        }
        // A null body is accepted as an empty object with the flag true and no reasons.
        if (node == null) return FSharpResult<Tuple<JsonObject, bool, FSharpList<string>>, Tuple<int, string, string>>.NewOk(new Tuple<JsonObject, bool, FSharpList<string>>(new JsonObject(), true, FSharpList<string>.Empty));
        var o0 = node as JsonObject;
        if (o0 != null)
        {
            // Only a JSON object reaches mxr; arrays and bare values fall through to the error
            // below.
            return mxr(o0, null!);
        }
        // Errors are (HTTP status, error code, message) tuples, and both cases here use status
        // 400.
        return FSharpResult<Tuple<JsonObject, bool, FSharpList<string>>, Tuple<int, string, string>>.NewError(
        new Tuple<int, string, string>(400, "GATE_INVALID_JSON", "Thin-Gate metadata payload must be a JSON object."));
    }

    /// <summary>
    /// Tool-name and argument-key lists and sets below come straight from PrivacyPolicyLists;
    /// changing their membership changes which operations the checks that follow allow.
    /// </summary>
    public static FSharpList<string> publicWebMcpToolOrder => PrivacyPolicyLists.PublicToolNames;

    public static FSharpSet<string> publicWebMcpToolSet => PrivacyPolicyLists.PublicWebMcpToolSet;

    public static FSharpList<string> zeroRetentionMcpExtraToolOrder => PrivacyPolicyLists.WriteToolNames;

    internal static FSharpSet<string> strictAllowedPublicOps => PrivacyPolicyLists.AllToolSet;

    internal static FSharpList<string> StrictAllowedPublicOpOrder => PrivacyPolicyLists.AllToolNames;

    public static FSharpList<string> zeroRetention3dExportTargetsList => PrivacyPolicyLists.Scene3dExportTargets;

    internal static FSharpSet<string> zeroRetentionBuildShowTargets => PrivacyPolicyLists.ZeroRetention3dExportSet;

    internal static FSharpSet<string> zeroRetentionBuildShowArgKeys => PrivacyPolicyLists.ToolArgumentSet;

    internal static FSharpList<string> ZeroRetentionBuildShowOrder => PrivacyPolicyLists.ToolArgumentNames;

    internal static FSharpSet<string> zeroRetentionStatelessPrecheckOps => PrivacyPolicyLists.ValidationToolSet;

    internal static FSharpList<string> ZeroRetentionStatelessPrecheckOrder => PrivacyPolicyLists.ValidationToolNames;

    internal static FSharpSet<string> zeroRetentionMediaSceneArgKeys => PrivacyPolicyLists.UploadArgumentSet;

    internal static FSharpList<string> ZeroRetentionMediaSceneArgOrder => PrivacyPolicyLists.UploadArgumentNames;

    /// <summary>
    /// True only for a present JSON string with non-whitespace text; numbers, booleans, "  " and
    /// missing keys are all false.
    /// </summary>
    internal static bool hasNonEmptyStringField(JsonObject p, string key)
    {
        var n = p[key];
        var j = n as JsonValue;
        return j != null && j.GetValueKind() == JsonValueKind.String &&
               !string.IsNullOrWhiteSpace(j.GetValue<string>());
    }

    /// <summary>
    /// Only the JSON literal true counts; the string "true" or the number 1 does not.
    /// </summary>
    internal static bool isBoolTrueField(JsonObject p, string key)
    {
        var n = p[key];
        var j = n as JsonValue;
        return j != null && j.GetValueKind() == JsonValueKind.True;
    }

    /// <summary>
    /// A key counts only when it is present with a non-null value, so "sdf": null is allowed while
    /// "sdf": {} is not. persist and async block only when literally true.
    /// </summary>
    internal static bool hasDisallowedZeroRetentionPersistenceKeys(JsonObject p)
    {
        if (p.ContainsKey("sdf") && p["sdf"] != null) return true;
        if (p.ContainsKey("sdfPatch") && p["sdfPatch"] != null) return true;
        if (p.ContainsKey("idempotency_key") && p["idempotency_key"] != null) return true;
        if (p.ContainsKey("idempotencyKey") && p["idempotencyKey"] != null) return true;
        if (isBoolTrueField(p, "persist")) return true;
        return isBoolTrueField(p, "async");
    }

    /// <summary>
    /// All conditions must hold. The scoped opt-in is set, the op matches exactly and
    /// case-sensitively, there is a non-empty source, and targets is a non-empty array of strings
    /// whose lowercased, trimmed values are all in the target set. Every top-level key must also be
    /// in the argument set, matched case-sensitively, and no persistence key may be set. One
    /// unknown key or target gives false.
    /// </summary>
    internal static bool isZeroRetentionBuildShowExport(
        string op, FSharpOption<JsonObject> payloadOpt)
    {
        if (!zeroRetentionLocal.Value) return false;
        if (!string.Equals(op, "melronor.artifact.export")) return false;
        if (payloadOpt == null)
            return false;

        var p = payloadOpt.Value;
        var hasSource = hasNonEmptyStringField(p, "source");
        var targetsOk = p["targets"] is JsonArray ja
                        && ja.Count > 0
                        && SeqModule.ForAll<JsonNode>(
                            FuncConvert.FromFunc<JsonNode, bool>(
                                item => item is JsonValue j &&
                                        j.GetValueKind() == JsonValueKind.String &&
                                        zeroRetentionBuildShowTargets.Contains(
                                            j.GetValue<string>().Trim()
                                                .ToLowerInvariant())), ja);
        var argsOk = SeqModule.ForAll<KeyValuePair<string, JsonNode>>(
            FuncConvert.FromFunc<KeyValuePair<string, JsonNode>, bool>(kv =>
                zeroRetentionBuildShowArgKeys.Contains(kv.Key)), p);
        return !hasDisallowedZeroRetentionPersistenceKeys(p) && hasSource && targetsOk && argsOk;
    }

    /// <summary>
    /// Unlike isZeroRetentionBuildShowExport, the op is trimmed here first. Persistence keys block
    /// any op. Precheck ops are blocked without a payload or without a source. An export whose
    /// targets and keys are well formed is blocked when it lacks a source, while an export without
    /// a payload is not blocked. Every other op passes.
    /// </summary>
    internal static bool IsBlockedZeroRetentionOp(string op, FSharpOption<JsonObject> payloadOpt, Unit unitVar)
    {
        var o = (op ?? "").Trim();
        if (payloadOpt != null && hasDisallowedZeroRetentionPersistenceKeys(payloadOpt.Value)) return true;
        if (zeroRetentionStatelessPrecheckOps.Contains(o))
        {
            if (payloadOpt == null) return true;
            var p = payloadOpt.Value;
            return !hasNonEmptyStringField(p, "source");
        }
        if (string.Equals(o, "melronor.artifact.export"))
        {
            if (payloadOpt == null) return false;
            var p = payloadOpt.Value;
            var targetsOk = p["targets"] is JsonArray ja
                            && ja.Count > 0
                            && SeqModule.ForAll<JsonNode>(
                                FuncConvert.FromFunc<JsonNode, bool>(
                                    item => item is JsonValue jj &&
                                            jj.GetValueKind() ==
                                            JsonValueKind.String &&
                                            zeroRetentionBuildShowTargets
                                                .Contains(jj.GetValue<string>()
                                                    .Trim().ToLowerInvariant())),
                                ja);
            var argsOk = SeqModule.ForAll<KeyValuePair<string, JsonNode>>(
                FuncConvert.FromFunc<KeyValuePair<string, JsonNode>, bool>(kv =>
                    zeroRetentionBuildShowArgKeys.Contains(kv.Key)), p);
            return targetsOk && argsOk && !hasNonEmptyStringField(p, "source");
        }

        return false;
    }

    /// <summary>
    /// sdf and sdfPatch with non-null values are refused before the key scan. Every remaining key,
    /// matched case-sensitively, must be in the media-scene argument set; an empty object passes.
    /// </summary>
    internal static bool HasOnlyMediaSceneArgs(JsonObject obj)
    {
        if (obj.ContainsKey("sdf") && obj["sdf"] != null) return false;
        if (obj.ContainsKey("sdfPatch") && obj["sdfPatch"] != null) return false;
        return SeqModule.ForAll<KeyValuePair<string, JsonNode>>(
            FuncConvert.FromFunc<KeyValuePair<string, JsonNode>, bool>(kv =>
                zeroRetentionMediaSceneArgKeys.Contains(kv.Key)), obj);
    }

    /// <summary>
    /// Applies only with the scoped opt-in and one of the two exact op names. A missing payload is
    /// accepted. A non-null nested "payload" must itself be an object of allowed keys, and the
    /// outer object is checked too, so "payload" must also be an allowed key.
    /// </summary>
    internal static bool isZeroRetentionMediaSceneExport(string op, FSharpOption<JsonObject> payloadOpt)
    {
        if (!zeroRetentionLocal.Value ||
            (!string.Equals(op, "melronor.scene.from_photo") && !string.Equals(op, "melronor.scene.from_drawing")))
            return false;
        if (payloadOpt == null)
            return true;
        var p = payloadOpt.Value;
        var shapeOk = p["payload"] != null ? p["payload"] is JsonObject o && HasOnlyMediaSceneArgs(o) : true;
        return shapeOk && HasOnlyMediaSceneArgs(p);
    }

    /// <summary>
    /// Checks run in order. Any forbidden field always requires an owner, and public ops never do.
    /// scene.layout is public only for action "get": a non-string action makes GetValue throw,
    /// reads as "", and requires an owner. The three project/model reads are open to verified
    /// owners, and any other op requires an owner. The caller supplies the op already trimmed.
    /// </summary>
    internal static bool RequiresOwnerForOp(
        FSharpOption<JsonObject> payloadOpt,
        bool isVerifiedOwner,
        string trimmedOp,
        Unit unitVar)
    {
        if (payloadOpt != null && findForbiddenInNode(0, payloadOpt.Value) != null) return true;
        if (strictAllowedPublicOps.Contains(trimmedOp))
            return false;
        if (string.Equals(trimmedOp, "melronor.scene.layout"))
        {
            string action;
            if (payloadOpt != null && payloadOpt.Value.ContainsKey("action") &&
                payloadOpt.Value["action"] != null)
            {
                var p = payloadOpt.Value;
                try { action = p["action"]!.GetValue<string>().Trim().ToLowerInvariant(); }
                catch (Exception) { action = ""; }
            }
            else
            {
                action = "";
            }

            return !string.Equals(action, "get");
        }

        if (string.Equals(trimmedOp, "melronor.project.get") || string.Equals(trimmedOp, "melronor.project.inspect") ||
            string.Equals(trimmedOp, "melronor.model.get"))
        {
            return !isVerifiedOwner;
        }

        return true;
    }

    /// <summary>
    /// Bounded LRU cache backed by a dictionary of linked-list nodes, guarded by a lock object.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class BoundedLruCache<K, V>
    {
        /// <summary>
        /// cap bounds dict.Count after each Set. dict maps each key to its node in lru, whose head
        /// is most recently used; both change only under gate.
        /// </summary>
        internal readonly int                    cap;
        internal readonly object                 gate;
        internal          Dictionary<K, LinkedListNode<Tuple<K, V>>> dict;
        internal readonly LinkedList<Tuple<K, V>> lru;

        public BoundedLruCache(int capacity)
        {
            this.cap = capacity;
            this.gate = new object();
            this.dict = new Dictionary<K, LinkedListNode<Tuple<K, V>>>();
            this.lru = new LinkedList<Tuple<K, V>>();
        }

        public int Capacity => this.cap;

        /// <summary>
        /// Returns the cached value and marks it most recently used.
        /// </summary>
        public FSharpOption<V> TryGet(K key)
        {
            lock (this.gate)
            {
                if (this.dict.TryGetValue(key, out var node))
                {
                    this.lru.Remove(node);
                    this.lru.AddFirst(node);
                    return FSharpOption<V>.Some(node.Value.Item2);
                }
                return null;
            }
        }

        /// <summary>
        /// Stores the value as most recently used; the least recently used entries beyond the
        /// capacity are dropped.
        /// </summary>
        public void Set(K key, V value)
        {
            lock (this.gate)
            {
                if (this.dict.TryGetValue(key, out var old))
                {
                    this.lru.Remove(old);
                    this.dict.Remove(key);
                }
                this.dict[key] = this.lru.AddFirst(new Tuple<K, V>(key, value));
                while (this.dict.Count > this.cap && this.lru.Last != null)
                {
                    var last = this.lru.Last;
                    this.lru.RemoveLast();
                    this.dict.Remove(last.Value.Item1);
                }
            }
        }
    }
}
