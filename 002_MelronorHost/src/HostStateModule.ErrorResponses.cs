using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
    internal static string SerializeTrimmedResponse(JsonObject hostResp, Unit unitVar)
    {
        var hostClone = hostResp.DeepClone().AsObject();

        var contentNode = hostClone.ContainsKey("result") ? hostClone["result"] : null;
        if (contentNode is JsonObject)
        {
            StripInlineBundles(hostClone, null);
        }

        var out0 = hostClone.ToJsonString(HostSerializers.jsonOptions);
        if (out0.Length <= 25_000_000) return out0;

        // Slim copy when the serialized response is too large.
        var slim = new JsonObject();
        foreach (var keyB in new[] { "protocol", "kind", "request_id", "operation", "status", "channel" })
        {
            if (hostResp.ContainsKey(keyB)) if (hostResp[keyB] != null) slim[keyB] = hostResp[keyB].DeepClone();
        }
        slim["inlineContentInStructuredContent"] = true;
        return slim.ToJsonString(HostSerializers.jsonOptions);
    }

    // Stores the recovery hint under res._meta and appends it as a text content item.
    internal static void AddRecoveryContent(JsonArray contentArr, JsonObject res, JsonObject recovery)
    {
        var meta = new JsonObject();
        meta["recovery"] = recovery;
        res["_meta"] = meta.DeepClone();
        var textEntry = new JsonObject
        {
            ["type"] = "text",
            ["text"] = meta.ToJsonString()
        };
        contentArr.Add(textEntry);
    }

    internal static void AddCompileRecoveryHint(
        string toolName, JsonArray contentArr, JsonObject res,
        string errorCode, string diagCode, Unit unitVar)
    {
        if (string.Equals(toolName, "melronor.compile", StringComparison.Ordinal) &&
            string.Equals(errorCode, "HOST-E422_UNKNOWN_ARGUMENT"))
        {
            var recovery = new JsonObject();
            recovery["purpose"] = "REMOVE_UNKNOWN_ARGUMENT_THEN_RESEND_SAME_TASK";
            var nextCall = new JsonObject();
            nextCall["name"] = "melronor.compile";
            var nextArgs = new JsonObject();
            nextArgs["source"] = "<the same complete ds2 source, unchanged>";
            nextArgs["view"] = "summary";
            nextCall["arguments"] = nextArgs;
            recovery["nextCall"] = nextCall;
            recovery["instruction"] = "Remove every argument outside the allowed argument list in error.message and resend the same complete source unchanged to melronor.compile (source and view are enough). Do not edit the source and do not replace the user's task.";
            AddRecoveryContent(contentArr, res, recovery);
        }

        else if (string.Equals(toolName, "melronor.compile", StringComparison.Ordinal)
            && string.Equals(diagCode, "DS2-E001", StringComparison.Ordinal))
        {
            var recovery = new JsonObject();
            recovery["purpose"] = "FIX_REPORTED_LINE_THEN_RESEND_SAME_TASK";
            var nextCall = new JsonObject();
            nextCall["name"] = "melronor.compile";
            var nextArgs = new JsonObject();
            nextArgs["source"] = "<the same complete ds2 source with error.line corrected per error.fixHint>";
            nextArgs["view"] = "summary";
            nextCall["arguments"] = nextArgs;
            recovery["nextCall"] = nextCall;
            recovery["referenceCall"] = HostMcpSpecs.mcpStartCall();
            recovery["instruction"] = "Correct the reported line of the same source and resend the same task to melronor.compile. Read the official example (referenceCall) only as a syntax reference; do not replace the user's task with it.";
            AddRecoveryContent(contentArr, res, recovery);
        }
    }

    internal static void SetErrorResponse(JsonObject resp, int code, string message)
    {
        var data = new JsonObject();
        data["nextCall"] = HostMcpSpecs.mcpStartCall();
        data["purpose"] = "GET_OFFICIAL_REFERENCE_EXAMPLE_NOT_RESOURCE_RETRY";
        data["nextRequest"] = JsonNode.Parse("{\"method\":\"resources/list\",\"params\":{}}");
        var error = new JsonObject();
        error["code"] = code;
        error["message"] = message;
        error["data"] = data;
        resp["error"] = error;
    }

    internal static bool ListContainsValue2<A>(string value, A e, FSharpList<string> xs1)
    {
        while (true) {
            if (!(xs1.TailOrNull != null)) return false;
            var _rhs = xs1;
            var xs2 = _rhs.TailOrNull;
            var x = _rhs.HeadOrDefault;
            if (value == x) return true;
            xs1 = xs2;
        }
    }

    // ----- diagnostics / MCP response builders -----

    internal static FSharpOption<string> TryGetStringValue(JsonObject itemObj, string k) {
        if (itemObj.ContainsKey(k)) {
            var jn = itemObj[k];
            if (jn != null) {
                try {
                    return FSharpOption<string>.Some(itemObj[k].GetValue<string>());
                } catch (Exception _unused) {
                    return null;
                }
            }
        }
        return null;
    }

    internal static string StripPrefixedPath(string pathStr, FSharpOption<string> prefixOpt) {
        var s = pathStr == null ? "" : pathStr.Trim();
        if (prefixOpt != null) {
            var r = prefixOpt;
            var p = r.Value;
            if (!string.IsNullOrEmpty(p) && s.StartsWith(p + ".", StringComparison.OrdinalIgnoreCase)) {
                p = r.Value;
                return s.Substring(p.Length + 1);
            }
        }
        return s;
    }

    internal static string ResolveSystemName(SdfDocument sdf, string bp) {
        var hit = ListModule.TryPick<SystemDecl, string>(new DeclarationPathStripper(bp), sdf.Project.Systems);
        if (hit != null) return hit.Value;
        var idx = bp.IndexOf('.');
        if (idx >= 0) return bp.Substring(idx + 1);
        return bp;
    }

    internal static FSharpList<string> BuildValidationDiagnostics(SdfDocument sdf, string code, string path, string msg) {
            var pref = FSharpOption<string>.Some(sdf.Project.Name);
            var key = HostStateModule.StripPrefixedPath(path, pref);
            FSharpFunc<string, FSharpFunc<string, string>> kf;
            if (msg.StartsWith("Project name ", StringComparison.Ordinal)) {
                kf = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|project|%s")));
                return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf, code, sdf.Project.Name), FSharpList<string>.Empty);
            }
            if (msg.Contains("Product name ", StringComparison.Ordinal) || msg.Contains("Duplicate Product name ", StringComparison.Ordinal)) {
                kf = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|product|%s")));
                return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf, code, key), FSharpList<string>.Empty);
            }
            if (msg.Contains("Product field ", StringComparison.Ordinal) || msg.Contains("Duplicate ProductField name ", StringComparison.Ordinal)) {
                kf = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|productfield|%s")));
                return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf, code, key), FSharpList<string>.Empty);
            }
            kf = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|path|%s")));
            return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf, code, key), FSharpList<string>.Empty);
        }

    // Sub-parse invalid sd path prefixes to find which inner assertion failed.

    internal static FSharpList<string> MapBracketedDiagnostic(SdfDocument sdf, string code, Match m, Unit unitVar) {
        var path = m.Groups[1].Value.Trim();
        var subMsg = m.Groups[2].Value;
        if (subMsg.StartsWith("Project name ", StringComparison.Ordinal)) {
            var kf = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|project|%s")));
            return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf, code, sdf.Project.Name), FSharpList<string>.Empty);
        }
        if (subMsg.Contains("System name ", StringComparison.Ordinal) || subMsg.Contains("Duplicate System name ", StringComparison.Ordinal)) {
            var pathClear = HostStateModule.StripPrefixedPath(path, FSharpOption<string>.Some("Project"));
            var kf = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|path|%s")));
            return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf, code, pathClear), FSharpList<string>.Empty);
        }
        if (subMsg.Contains("Product name ", StringComparison.Ordinal) || subMsg.Contains("Duplicate Product name ", StringComparison.Ordinal)) {
            var kf2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|product|%s")));
            return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf2, code, ResolveSystemName(sdf, path)), FSharpList<string>.Empty);
        }
        if (subMsg.Contains("Product field ", StringComparison.Ordinal) || subMsg.Contains("Duplicate ProductField name ", StringComparison.Ordinal)) {
            var kf3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|productfield|%s")));
            return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf3, code, ResolveSystemName(sdf, path)), FSharpList<string>.Empty);
        }
        var pathWhole = HostStateModule.StripPrefixedPath(path, FSharpOption<string>.Some(sdf.Project.Name));
        var kfF = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|path|%s")));
        return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kfF, code, pathWhole), FSharpList<string>.Empty);
    }

    internal static FSharpList<string> MapDiagnosticMessage(SdfDocument sdf, string code, string msg) {
            var m = Regex.Match(msg, "^\\[([^\\]]+)\\]\\s*(.+)$");
            if (!(!m.Success)) return MapBracketedDiagnostic(sdf, code, m, null);
            var kf = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s|raw|%s")));
            return FSharpList<string>.Cons(FSharpFunc<string, string>.InvokeFast(kf, code, msg), FSharpList<string>.Empty);
        }
}
