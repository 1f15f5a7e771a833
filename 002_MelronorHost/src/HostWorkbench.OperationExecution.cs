/*
 * Runs AAS repository operations and gates HTTP callers for the host workbench.
 * executeAasRepoFromStdio pulls the op, args and connection out of a JSON request and passes them
 * to BuildAndExecuteOperation. That method folds the connection settings and any header-auth
 * overrides into an AasRepoConnectionConfig, then calls AasRepoEngine.executeOperation; an error
 * result becomes an InvalidOperationException. isLoopbackOwner and hasValidConfiguredAuthToken,
 * which reads MELRONOR_AUTH_TOKEN before CompareAuthToken inspects headers, check HTTP callers.
 * probe runs a single "melronor.ai.probe" tool call through a HostState rooted in a fresh temp
 * directory that is deleted afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Melronor.Aas;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostWorkbench
{
    /// <summary>
    /// The engine's result is returned unchanged, with the error tuple holding (status code, error
    /// code, message); a null option here is F# None, so no connection object means builtin mode
    /// with no URLs or auth.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> BuildAndExecuteOperation(
        TriPlaneAasRepository builtinRepo,
        bool allowPrivateNetwork,
        string op,
        string source,
        JsonObject argsObj,
        FSharpOption<JsonObject> connectionObjOpt,
        FSharpOption<string> headerAuthNameOpt,
        FSharpOption<string> headerAuthValueOpt,
        Unit _unitVar)
    {
        string mode;
        FSharpOption<string> aasRepoUrl, submodelRepoUrl, authHeaderName, authHeaderValue;
        if (connectionObjOpt is null)
        {
            mode = "builtin";
            aasRepoUrl = null;
            submodelRepoUrl = null;
            authHeaderName = null;
            authHeaderValue = null;
        }
        else
        {
            var c = connectionObjOpt.Value;
            // Falls back to "builtin" whenever ReadOptionalTrimmedString yields None for "mode".
            mode = Operators.DefaultArg(ReadOptionalTrimmedString(c, "mode"), "builtin");
            aasRepoUrl = ReadOptionalTrimmedString(c, "aasRepoUrl");
            submodelRepoUrl = ReadOptionalTrimmedString(c, "submodelRepoUrl");
            authHeaderName = ReadOptionalTrimmedString(c, "authHeaderName");
            authHeaderValue = ReadOptionalTrimmedString(c, "authHeaderValue");
        }
        // The explicit header-auth arguments take precedence over the connection object's values;
        // for example, headerAuthNameOpt None with authHeaderName Some("X-Key") passes "X-Key".
        var repoConn = new AasRepoConnectionConfig(mode, aasRepoUrl, submodelRepoUrl, headerAuthNameOpt ?? authHeaderName, headerAuthValueOpt ?? authHeaderValue, allowPrivateNetwork);
        // A null source becomes the empty string and null args an empty object, so the engine
        // never receives either as null.
        var result = AasRepoEngine.executeOperation(builtinRepo, repoConn, op, source ?? "", argsObj ?? new JsonObject());
        return result;
    }

    /// <summary>Return the `defVal` if name is absent or non-string — used by execution helpers.</summary>
    internal static string GetStringPropertyOrDefault(JsonElement el, string name, string defVal)
    {
        JsonElement s;
        // GetString on a String-kind element does not return null, hence the null-forgiving
        // operator.
        return el.TryGetProperty(name, out s) && s.ValueKind == JsonValueKind.String ? s.GetString()! : defVal;
    }

    /// <summary>Execute one governed AAS repository operation for the file-mode/internal API path.</summary>
    public static JsonObject executeAasRepoFromStdio(TriPlaneAasRepository localRepo, string source, JsonElement request)
    {
        JsonElement argsEl;
        // Args are re-parsed from raw text into a mutable JsonObject; an "args" that is present
        // but not an object, such as an array, is treated as empty.
        var argsObj = request.TryGetProperty("args", out argsEl) && argsEl.ValueKind == JsonValueKind.Object ? JsonNode.Parse(argsEl.GetRawText())!.AsObject() : new JsonObject();
        // The op is resolved in order: a non-blank top-level "op", then args.op, then "status";
        // GetValue<string> throws if args.op is not a JSON string.
        var o = GetStringPropertyOrDefault(request, "op", "");
        string op;
        if (!string.IsNullOrWhiteSpace(o)) op = o;
        else if (argsObj.ContainsKey("op") && !(argsObj["op"] is null)) op = argsObj["op"]!.GetValue<string>();
        else op = "status";
        JsonElement connEl;
        FSharpOption<JsonObject> connectionObjOpt;
        // The connection is resolved in order: a top-level "connection" object, then an object
        // under args.connection, otherwise None.
        if (request.TryGetProperty("connection", out connEl) && connEl.ValueKind == JsonValueKind.Object)
            connectionObjOpt = FSharpOption<JsonObject>.Some(JsonNode.Parse(connEl.GetRawText())!.AsObject());
        else if (argsObj.ContainsKey("connection") && !(argsObj["connection"] is null) && argsObj["connection"] is JsonObject)
            connectionObjOpt = FSharpOption<JsonObject>.Some(argsObj["connection"]!.AsObject());
        else
            connectionObjOpt = null;
        // This path always allows private networks and passes no header-auth overrides, so auth
        // comes only from the connection object.
        var result = BuildAndExecuteOperation(localRepo, true, op, source, argsObj, connectionObjOpt, null, null, null);
        if (!result.IsError) return result.ResultValue;
        var sc = result.ErrorValue.Item1;
        var code = result.ErrorValue.Item2;
        var msg = result.ErrorValue.Item3;
        // For example, the error (404, "NOT_FOUND", "missing") surfaces as "NOT_FOUND (HTTP 404):
        // missing".
        throw new InvalidOperationException($"{code} (HTTP {sc}): {msg}");
    }

    /// <summary>Owner accepts only loopback Host and connection socket.</summary>
    internal static bool isLoopbackOwner(HttpContext ctx)
    {
        // The brackets are stripped so an IPv6 Host such as "[::1]" can be parsed as an address.
        var hostHdr = ctx.Request.Host.Host.Trim('[', ']');
        var hostLoop = hostHdr.Equals("localhost", StringComparison.OrdinalIgnoreCase) || (System.Net.IPAddress.TryParse(hostHdr, out var ip) && addressIsLoopback(ip));
        // The Host header and the remote socket address must both be loopback; either one alone is
        // not enough.
        return hostLoop && addressIsLoopback(ctx.Connection.RemoteIpAddress!);
    }

    /// <summary>Optional header authentication with the configured MELRONOR_AUTH_TOKEN.</summary>
    internal static Tuple<bool, bool> CompareAuthToken(HttpContext ctx, string rawExpected, Unit _unitVar)
    {
        // The expected token is trimmed before encoding, matching the trimming applied to the
        // presented token.
        var exp = Encoding.UTF8.GetBytes(rawExpected.Trim());
        var xAuth = ctx.Request.Headers.ContainsKey("Authorization") ? ctx.Request.Headers["Authorization"].ToString().Trim() : "";
        string? bearer;
        // A "Bearer " prefix is stripped in any letter case; any other non-empty Authorization
        // value is used whole, and X-Melronor-Token is read only when Authorization is absent or
        // blank.
        if (xAuth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            // Seven is the length of "Bearer ", so only the token text remains.
            var v = xAuth.Substring(7).Trim();
            bearer = v.Length > 0 ? v : null;
        }
        else if (!string.IsNullOrEmpty(xAuth))
        {
            bearer = xAuth;
        }
        else if (ctx.Request.Headers.ContainsKey("X-Melronor-Token"))
        {
            var v = ctx.Request.Headers["X-Melronor-Token"].ToString().Trim();
            bearer = v.Length > 0 ? v : null;
        }
        else
        {
            bearer = null;
        }
        // When no token is presented, the result reads as configured but not matched.
        if (bearer is null) return new Tuple<bool, bool>(true, false);
        var got = Encoding.UTF8.GetBytes(bearer);
        // Byte arrays of different lengths fail at once; equal-length arrays are compared in time
        // that does not depend on where they differ.
        var matched = got.Length == exp.Length && CryptographicOperations.FixedTimeEquals(new ReadOnlySpan<byte>(exp), new ReadOnlySpan<byte>(got));
        return new Tuple<bool, bool>(true, matched);
    }

    /// <summary>Configured AAS auth token check (header only; query/body fail closed).</summary>
    internal static Tuple<bool, bool> hasValidConfiguredAuthToken(HttpContext ctx)
    {
        var configuredTokenRaw = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN");
        // First item says whether a token is configured, second whether it matched; a blank or
        // unset MELRONOR_AUTH_TOKEN gives (false, false) without reading any header.
        return !string.IsNullOrWhiteSpace(configuredTokenRaw) ? CompareAuthToken(ctx, configuredTokenRaw, null) : new Tuple<bool, bool>(false, false);
    }

    /// <summary>
    /// Null, a wrong length, or any non-hex character gives false, and upper- and lower-case digits
    /// are both accepted.
    /// </summary>
    internal static bool isHex64(string? s) =>
        s is { Length: 64 } && s.All(c => c is >= '0' and <= '9' or >= 'a' and <= 'f' or >= 'A' and <= 'F');

    internal static JsonNode probe(string repoRoot, string source, JsonObject settings, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        // The "N" format gives 32 hex digits without hyphens, so each call works in its own
        // directory.
        var tempRoot = Path.Combine(Path.GetTempPath(), $"melronor-workbench-probe-{Guid.NewGuid():N}");
        Directory.CreateDirectory(tempRoot);
        try
        {
            copyProbeAssets(repoRoot, tempRoot);
            token.ThrowIfCancellationRequested();
            var hostState = new HostStateModule.HostState(tempRoot, null);
            // The settings are deep-cloned so the caller's object is not mutated; source and
            // runVerify are always overwritten, while includeGuide defaults to false only when
            // absent.
            var arguments = settings.DeepClone().AsObject();
            arguments["source"] = JsonValue.Create(source);
            if (!arguments.ContainsKey("includeGuide")) arguments["includeGuide"] = JsonValue.Create(false);
            arguments["runVerify"] = JsonValue.Create(true);
            var request = BuildJsonObject(ListModule.OfArray(new[]
            {
                Tuple.Create<string, JsonNode>("jsonrpc", JsonValue.Create("2.0")),
                Tuple.Create<string, JsonNode>("id", JsonValue.Create(1)),
                Tuple.Create<string, JsonNode>("method", JsonValue.Create("tools/call")),
                Tuple.Create<string, JsonNode>("params", BuildJsonObject(ListModule.OfArray(new[]
                {
                    Tuple.Create<string, JsonNode>("name", JsonValue.Create("melronor.ai.probe")),
                    Tuple.Create<string, JsonNode>("arguments", arguments)
                })))
            }));
            token.ThrowIfCancellationRequested();
            var response = hostState.HandleMcpJsonRpc(request, "workbench-isolated-probe", false);
            token.ThrowIfCancellationRequested();
            // A JSON-RPC error becomes a 422 InputError carrying the serialized error object.
            if (response.ContainsKey("error")) throw new InputError(422, "STUDIO_ENGINE_PROBE_FAILED", response["error"]!.ToJsonString(options), null);
            var content = response["result"]!["content"]!.AsArray();
            // The first content item's text is itself JSON and is parsed as the probe result;
            // empty content or missing text throws instead.
            return JsonNode.Parse(content.Count > 0 && content[0]!["text"] is not null ? content[0]!["text"]!.GetValue<string>() : throw new InvalidOperationException("Official probe returned no content."))!;
        }
        finally
        {
            // Cleanup failures are swallowed so they cannot replace the probe's result or its
            // original exception.
            try { Directory.Delete(tempRoot, recursive: true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// The loop walks the F# list comparing _file with each entry by ordinal string equality, and
    /// _name is never read; an empty list returns false.
    /// </summary>
    internal static bool ContainsFileName<T>(string _file, T _name, FSharpList<string> declared)
    {
        var s = declared; while (!s.IsEmpty)
        {
            var xs1 = s; var me = xs1.Head; var rest = xs1.Tail;
            if (_file == me) return true; s = rest;
        }
        return false;
    }
}
