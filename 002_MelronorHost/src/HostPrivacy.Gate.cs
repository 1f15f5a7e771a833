// HostPrivacy.mxr: the object check of the Thin-Gate metadata payload that
// validateThinGatePayload calls and no file held (002-state).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostPrivacy
{
    /// <summary>
    /// Checks a Thin-Gate metadata object: a field outside the allowed provenance fields is
    /// refused (400); the client version, execution mode, docs version and hash fields are
    /// checked and each failure adds a reason. Ok carries the echoed hash fields, whether the
    /// gate allows (no reason) and the reasons.
    /// </summary>
    internal static FSharpResult<Tuple<JsonObject, bool, FSharpList<string>>, Tuple<int, string, string>> mxr(JsonObject o, Unit unitVar)
    {
        foreach (var kv in o)
        {
            if (!gateAllowedFields.Contains(kv.Key))
            {
                return FSharpResult<Tuple<JsonObject, bool, FSharpList<string>>, Tuple<int, string, string>>.NewError(
                    new Tuple<int, string, string>(400, "GATE_UNKNOWN_FIELD", $"Thin-Gate metadata field '{kv.Key}' is not allowed."));
            }
        }
        var reasons = new List<string>();
        CheckClientVersion(o, reasons, null);
        var mode = ReadJsonString(o["executionMode"]);
        if (mode != null && !gateAllowedExecutionModes.Contains(mode.Value.ToLowerInvariant()))
        {
            reasons.Add("UNSUPPORTED_EXECUTION_MODE");
        }
        var docs = ReadJsonString(o["docsVersion"]);
        if (docs != null && !gateAllowedDocsVersions.Contains(docs.Value.ToLowerInvariant()))
        {
            reasons.Add("UNSUPPORTED_DOCS_VERSION");
        }
        var echo = new JsonObject();
        foreach (string key in GateHashKeyOrder)
        {
            var h = ReadJsonString(o[key]);
            if (h == null) continue;
            if (Regex.IsMatch(h.Value, "^(sha256:)?[0-9a-fA-F]{64}$"))
            {
                echo[key] = h.Value.ToLowerInvariant();
            }
            else
            {
                reasons.Add("INVALID_HASH_FIELD");
            }
        }
        return FSharpResult<Tuple<JsonObject, bool, FSharpList<string>>, Tuple<int, string, string>>.NewOk(
            new Tuple<JsonObject, bool, FSharpList<string>>(echo, reasons.Count == 0, ListModule.OfSeq(reasons)));
    }
}
