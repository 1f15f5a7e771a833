/*
 * Runs a synthetic capability preview through an external Node module and accepts only replies
 * that match a fixed shape. dispatch first maps an operation name and optional JSON payload to a
 * vetted tool name and argument object via safeNodePayload. It then takes a non-blocking slot on a
 * shared semaphore and hands off to RunFixtureTool. Replies are read as two JSON-RPC lines: an
 * initialize reply with id 1 and a tools/call reply with id 2. ParseToolResponse checks both, then
 * validResult routes the structured content to the validator for that operation. The semaphore and
 * the map of pinned preview digests both come from Serialization.ModelDigestRegistry.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Melronor.Host;
// Synthetic fixture invocation runtime plus its private static pins.
public static partial class HostCapabilityFixture
{
    /// <summary>
    /// Shared gate from ModelDigestRegistry. dispatch takes it with Wait(0), so a concurrent caller
    /// gets CAP-E429_BUSY instead of queueing, and every other user of LoadGate competes for the
    /// same count.
    /// </summary>
    internal static SemaphoreSlim slots => global::Serialization.ModelDigestRegistry.LoadGate;

    /// <summary>
    /// Maps preview id to pinned snapshot digest. Its keys decide which previewIds a chunk request
    /// may name, and its count fixes how many entries the private catalog must list.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpMap<string, string> privatePins => global::Serialization.ModelDigestRegistry.DigestsById;

    /// <summary>
    /// Returns empty in several cases: the key is absent, holds JSON null or holds a non-string
    /// such as a number (GetValue&lt;string&gt; throws). It also returns empty when o itself is
    /// null, since the indexer throws inside the try. As a result, later comparisons with expected
    /// literals fail on bad fields rather than throwing.
    /// </summary>
    internal static string GetStringOrEmpty(string name, JsonObject o)
    {
        string result;
        try
        {
            if (o[name] == null)
            {
                result = "";
            }
            else
            {
                result = o[name].GetValue<string>();
            }
        }
        catch (Exception)
        {
            result = "";
        }

        return result;
    }

    /// <summary>
    /// Wraps x as Some when it is a JsonObject. Arrays, values and null give None, which F#
    /// represents as a null option reference, hence the null checks in callers.
    /// </summary>
    internal static FSharpOption<JsonObject> AsJsonObject(JsonNode x)
    {
        JsonObject candidate = x as JsonObject;
        if (candidate != null)
        {
            return FSharpOption<JsonObject>.Some(candidate);
        }

        return null;
    }

    /// <summary>
    /// Serializes one JSON-RPC 2.0 tools/call request, e.g.
    /// {"jsonrpc":"2.0","id":2,"method":"tools/call","params":{"name":tool,"arguments":{...}}}. The
    /// fixed id 2 is the id ParseToolResponse requires on the call reply. arguments becomes a child
    /// of params, so it must not already have a JSON parent, or System.Text.Json throws.
    /// </summary>
    internal static string makeRequest(string tool, JsonObject arguments)
    {
        var obj = new JsonObject();
        obj["jsonrpc"] = JsonValue.Create("2.0");
        obj["id"] = JsonValue.Create(2);
        obj["method"] = JsonValue.Create("tools/call");
        JsonObject o = new JsonObject();
        o["name"] = JsonValue.Create(tool);
        o["arguments"] = arguments;
        obj["params"] = o;
        return obj.ToJsonString();
    }

    /// <summary>
    /// Linear, ordinal, case-sensitive search of the F# list; state is never read. For example,
    /// "Studio" does not match "studio".
    /// </summary>
    internal static bool ContainsQuality<T>(string quality, T state, FSharpList<string> xs1)
    {
        while (!xs1.IsEmpty)
        {
            if (string.Equals(quality, xs1.Head))
                return true;
            xs1 = xs1.Tail;
        }

        return false;
    }

    /// <summary>
    /// Same search as ContainsQuality, used for lamp values; state is never read.
    /// </summary>
    internal static bool ContainsLamp<T>(string lamp, T state, FSharpList<string> xs1)
    {
        while (!xs1.IsEmpty)
        {
            if (string.Equals(lamp, xs1.Head))
                return true;
            xs1 = xs1.Tail;
        }

        return false;
    }

    /// <summary>
    /// Validates a check request and copies its fields into args. A missing payload becomes an
    /// empty object, so adapterId reads as empty and fails the length test. adapterId must be 1 to
    /// 120 characters, quality coarse or studio, and lamp UNKNOWN, SIMULATED_ON or SIMULATED_OFF.
    /// Any failure returns None.
    /// </summary>
    internal static FSharpOption<Tuple<string, JsonObject>> BuildCapabilityCheck(FSharpOption<JsonObject> payload, JsonObject args, Unit unitVar)
    {
        JsonObject source = ((payload == null) ? new JsonObject() : payload.Value);
        string adapterId = HostCapabilityFixture.GetStringOrEmpty("adapterId", source);
        string quality = HostCapabilityFixture.GetStringOrEmpty("quality", source);
        string lamp = HostCapabilityFixture.GetStringOrEmpty("lamp", source);
        FSharpList<string> qualities = FSharpList<string>.Cons("coarse", FSharpList<string>.Cons("studio", FSharpList<string>.Empty));
        FSharpList<string> lamps = FSharpList<string>.Cons("UNKNOWN", FSharpList<string>.Cons("SIMULATED_ON", FSharpList<string>.Cons("SIMULATED_OFF", FSharpList<string>.Empty)));
        if (adapterId.Length == 0 || adapterId.Length > 120
            || !HostCapabilityFixture.ContainsQuality(quality, quality, qualities)
            || !HostCapabilityFixture.ContainsLamp(lamp, lamp, lamps))
            return null;

        // Only these vetted fields reach the Node tool, and any other payload keys are dropped.
        // adapterVersion is forced to 1 whatever the caller sent.
        args["adapterId"] = JsonValue.Create(adapterId);
        args["adapterVersion"] = JsonValue.Create(1);
        args["quality"] = JsonValue.Create(quality);
        args["lamp"] = JsonValue.Create(lamp);
        return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>("melronor_capability_preview_check", args));
    }

    /// <summary>
    /// Maps the public operation name to a Node tool name and a fresh argument object. Unknown
    /// operations return None, which dispatch reports as CAP-E422_INVALID_ARGUMENTS. Both catalog
    /// operations ignore the payload.
    /// </summary>
    internal static FSharpOption<Tuple<string, JsonObject>> safeNodePayload(string op, FSharpOption<JsonObject> payload)
    {
        JsonObject nodePayload = new JsonObject();
        if (string.Equals(op, "melronor.capability_fixture.catalog")) {
            return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>("melronor_capability_preview_catalog", nodePayload));
        }
        if (string.Equals(op, "melronor.private_preview.catalog")) {
            return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>("melronor_private_preview_catalog", nodePayload));
        }
        if (string.Equals(op, "melronor.private_preview.chunk")) {
            JsonObject o = ((payload == null) ? new JsonObject() : payload.Value);
            string previewId = HostCapabilityFixture.GetStringOrEmpty("previewId", o);
            int index;
            // A missing or non-integer index becomes -1, so the range test rejects it. previewId
            // must be a key in privatePins, so an empty or unpinned id is refused before any
            // process runs.
            try { index = o["index"].GetValue<int>(); } catch (Exception) { index = -1; }
            if (!privatePins.ContainsKey(previewId) || index < 0 || index > 100)
                return null;

            nodePayload["previewId"] = JsonValue.Create(previewId);
            nodePayload["index"] = JsonValue.Create(index);
            return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>("melronor_private_preview_chunk", nodePayload));
        }
        if (string.Equals(op, "melronor.capability_fixture.check")) {
            return BuildCapabilityCheck(payload, nodePayload, null);
        }
        return null;
    }

    /// <summary>
    /// Checks a chunk reply against both the caller's original request and the pinned digests.
    /// requestedIndex and requestedId come from the user payload, not the rewritten node payload.
    /// Without a payload they are -1 and empty, so no reply can match, because index must also be
    /// non-negative.
    /// </summary>
    internal static bool ValidatePrivatePreviewChunk(FSharpOption<JsonObject> payload, JsonObject value, Unit unitVar)
    {
        string previewId = HostCapabilityFixture.GetStringOrEmpty("previewId", value);
        int requestedIndex;
        if (payload == null)
        {
            requestedIndex = -1;
        }
        else
        {
            try { requestedIndex = payload.Value["index"].GetValue<int>(); } catch (Exception) { requestedIndex = -1; }
        }
        string requestedId = ((payload == null) ? "" : HostCapabilityFixture.GetStringOrEmpty("previewId", payload.Value));
        // Every field read and the base64 decode sit inside one try. A missing integer, malformed
        // base64 or any other exception falls through to false.
        try
        {
            int index = value["index"].GetValue<int>();
            int count = value["count"].GetValue<int>();
            int uncompressedBytes = value["uncompressedBytes"].GetValue<int>();
            byte[] chunk = Convert.FromBase64String(GetStringOrEmpty("chunk", value));
            // The hash covers the decoded bytes as sent, still gzip-compressed. It is written as
            // sha256: plus 64 lowercase hex digits, so it can match chunkSha256 exactly.
            string chunkHash = "sha256:" + Convert.ToHexString(SHA256.HashData(chunk)).ToLowerInvariant();
            if (string.Equals(GetStringOrEmpty("status", value), "SYNTHETIC_SNAPSHOT_CHUNK") && string.Equals(previewId, requestedId) && index == requestedIndex)
            {
                FSharpOption<string> pinned = MapModule.TryFind<string, string>(previewId, privatePins);
                string snapshot = GetStringOrEmpty("snapshotSha256", value);
                // Limits: count 1 to 100, index within [0, count), uncompressedBytes 1 to 2097152
                // (2 MiB), decoded chunk 1 to 8192 bytes. Example: count 3 accepts index 0, 1 or 2
                // only. The option comparison fails for an unpinned id, since None never equals
                // Some.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(pinned, FSharpOption<string>.Some(snapshot)) && count > 0 && count <= 100 && index >= 0 && index < count && uncompressedBytes > 0 && uncompressedBytes <= 2097152 && chunk.Length > 0 && chunk.Length <= 8192 && string.Equals(GetStringOrEmpty("chunkSha256", value), chunkHash) && string.Equals(GetStringOrEmpty("encoding", value), "gzip+base64") && string.Equals(GetStringOrEmpty("identityScope", value), "SYNTHETIC_PREVIEW_ONLY") && string.Equals(GetStringOrEmpty("formalProductMapping", value), "NOT_AVAILABLE") && string.Equals(GetStringOrEmpty("actual", value), "UNKNOWN"))
                    return string.Equals(GetStringOrEmpty("transmission", value), "NOT_CONNECTED");
            }
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// Handles the capability catalog and, for every other operation, the check result. The catalog
    /// must hold exactly one capability, the display-indicator fixture with adapterVersion 1. A
    /// second entry or a non-object entry fails.
    /// </summary>
    internal static bool ValidateCapabilityResult(string op, FSharpOption<JsonObject> payload, JsonObject value, Unit unitVar)
    {
        if (op == "melronor.capability_fixture.catalog") {
            if (string.Equals(GetStringOrEmpty("status", value), "SYNTHETIC_FIXTURE_ONLY") && string.Equals(GetStringOrEmpty("otherMappings", value), "HOLD_UNAPPROVED")) {
                var capsNode = value["capabilities"];
                if (capsNode is JsonArray capabilities && capabilities.Count == 1)
                {
                    if (capabilities[0] is JsonObject capability && string.Equals(GetStringOrEmpty("adapterId", capability), "org.vallezo.fixture.display-indicator.v1")) {
                        bool versionMatches;
                        try
                        {
                            // A missing or non-integer adapterVersion throws and is treated as a
                            // mismatch.
                            versionMatches = capability["adapterVersion"].GetValue<int>() == 1;
                        }
                        catch
                        {
                            versionMatches = false;
                        }

                        if (versionMatches && string.Equals(GetStringOrEmpty("identityScope", capability), "SYNTHETIC_FIXTURE_ONLY") && string.Equals(GetStringOrEmpty("formalProductMapping", capability), "NOT_AVAILABLE") && string.Equals(GetStringOrEmpty("scope", capability), "DISPLAY_PREVIEW") && string.Equals(GetStringOrEmpty("physicalExecution", capability), "NOT_RUN"))
                            return true;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        // Check replies must echo the caller's quality and lamp, so a null payload fails. The
        // snapshot must be 71 characters: the 7-character sha256: prefix plus 64 hex digits, which
        // HexDigitPredicate limits to 0-9 and lowercase a-f.
        string snapshot = GetStringOrEmpty("snapshotSha256", value);
        if (string.Equals(GetStringOrEmpty("status", value), "FIXTURE_STATIC_SNAPSHOT_ROUNDTRIP") && string.Equals(GetStringOrEmpty("adapterId", value), "org.vallezo.fixture.display-indicator.v1")) {
            bool echoMatches = (payload != null) && string.Equals(GetStringOrEmpty("quality", value), GetStringOrEmpty("quality", payload.Value)) && string.Equals(GetStringOrEmpty("lamp", value), GetStringOrEmpty("lamp", payload.Value));
            return echoMatches
                && string.Equals(GetStringOrEmpty("actual", value), "UNKNOWN")
                && string.Equals(GetStringOrEmpty("transmission", value), "NOT_CONNECTED")
                && string.Equals(GetStringOrEmpty("formalProductMapping", value), "NOT_AVAILABLE")
                && snapshot.Length == 71
                && snapshot.StartsWith("sha256:", StringComparison.Ordinal)
                && SeqModule.ForAll<char>(HostCapabilityFixture.HexDigitPredicate.Instance, snapshot.Substring(7));
        }

        return false;
    }

    /// <summary>
    /// Routes by operation. The private catalog is checked here, chunk replies go to
    /// ValidatePrivatePreviewChunk, and everything else goes to ValidateCapabilityResult.
    /// </summary>
    internal static bool ValidatePrivatePreviewResult(string op, FSharpOption<JsonObject> payload, JsonObject value, Unit unitVar)
    {
        if (string.Equals(op, "melronor.private_preview.catalog"))
        {
            if (string.Equals(GetStringOrEmpty("status", value), "SYNTHETIC_PREVIEWS_ONLY") && string.Equals(GetStringOrEmpty("otherMappings", value), "HOLD_UNAPPROVED"))
            {
                var previewsNode = value["previews"];
                if (previewsNode is JsonArray previews && previews.Count == HostCapabilityFixture.privatePins.Count)
                {
                    // Choose drops non-object array elements, so the count is checked again.
                    // Together with the distinct-id count and the digest match on each entry, this
                    // means the listed ids must be exactly the pinned keys. Example: with three
                    // pins, three objects naming three distinct pinned ids pass, but a repeated id
                    // or an unpinned id fails.
                    FSharpList<JsonObject> entries = SeqModule.ToList<JsonObject>(SeqModule.Choose<JsonNode, JsonObject>(HostCapabilityFixture.JsonObjectCast.Instance, previews));
                    if (entries.Length == HostCapabilityFixture.privatePins.Count)
                    {
                        FSharpList<string> ids = ListModule.Map<JsonObject, string>(HostCapabilityFixture.PreviewIdSelector.Instance, entries);
                        if (SetModule.Count<string>(new Microsoft.FSharp.Collections.FSharpSet<string>(ids)) == HostCapabilityFixture.privatePins.Count)
                            return ListModule.ForAll<JsonObject>(HostCapabilityFixture.PreviewMatchPredicate.Instance, entries);
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        if (string.Equals(op, "melronor.private_preview.chunk"))
            return HostCapabilityFixture.ValidatePrivatePreviewChunk(payload, value, null);

        return HostCapabilityFixture.ValidateCapabilityResult(op, payload, value, null);
    }

    /// <summary>
    /// Checks the envelope fields that every result must carry, whatever the operation, before the
    /// validator for that operation runs.
    /// </summary>
    internal static bool validResult(string op, FSharpOption<JsonObject> payload, JsonObject value)
    {
        if (!string.Equals(GetStringOrEmpty("scope", value), "DISPLAY_PREVIEW")
            || !string.Equals(GetStringOrEmpty("physicalExecution", value), "NOT_RUN")
            || !string.Equals(GetStringOrEmpty("formalAdmission", value), "NOT_RUN")
            || !string.Equals(GetStringOrEmpty("publication", value), "NOT_CHANGED"))
            return false;

        return HostCapabilityFixture.ValidatePrivatePreviewResult(op, payload, value, null);
    }

    /// <summary>
    /// Expects lines[0] to be the initialize reply and lines[1] the tools/call reply; further lines
    /// are ignored. Protocol version, server name, jsonrpc 2.0 and ids 1 and 2 must all match, or
    /// the result is CAP-E502_RESPONSE.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<string, string>> ParseToolResponse(string op, FSharpOption<JsonObject> payload, string[] lines, Unit unitVar)
    {
        JsonObject initResponse = JsonNode.Parse(lines[0]).AsObject();
        JsonObject callResponse = JsonNode.Parse(lines[1]).AsObject();
        FSharpOption<JsonObject> callResult = AsJsonObject(callResponse["result"]);
        FSharpOption<JsonObject> initResult = AsJsonObject(initResponse["result"]);
        bool serverMatches;
        if (initResult != null && string.Equals(GetStringOrEmpty("protocolVersion", initResult.Value), "2025-06-18"))
        {
            FSharpOption<JsonObject> serverInfo = AsJsonObject(initResult.Value["serverInfo"]);
            serverMatches = serverInfo != null && string.Equals(GetStringOrEmpty("name", serverInfo.Value), "melronor-sdk-fixture-preview");
        }
        else
        {
            serverMatches = false;
        }

        if (!string.Equals(GetStringOrEmpty("jsonrpc", initResponse), "2.0")
            || !string.Equals(GetStringOrEmpty("jsonrpc", callResponse), "2.0")
            || initResponse["id"].GetValue<int>() != 1
            || callResponse["id"].GetValue<int>() != 2
            || callResult == null
            || !serverMatches)
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E502_RESPONSE", "Synthetic fixture runtime returned an invalid response."));

        JsonObject result = callResult.Value;
        bool isError;
        try
        {
            // A missing or non-boolean isError counts as an error, so the fixture must state
            // success explicitly.
            isError = result["isError"].GetValue<bool>();
        }
        catch (Exception)
        {
            isError = true;
        }

        if (isError)
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E403_UNAPPROVED", "Synthetic fixture rejected this unapproved or invalid adapter."));

        FSharpOption<JsonObject> content = AsJsonObject(result["structuredContent"]);
        // Only validated structuredContent is returned, as a deep clone detached from the parsed
        // reply tree.
        if (content != null && validResult(op, payload, content.Value))
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(content.Value.DeepClone().AsObject());

        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E502_RESPONSE", "Synthetic fixture runtime returned an invalid response."));
    }

    /// <summary>
    /// Call the isolated Node module and return the extracted structured result.
    /// </summary>
    public static FSharpResult<JsonObject, Tuple<string, string>> dispatch(string repoRoot, string op, FSharpOption<JsonObject> payload)
    {
        // Check order: feature flag, argument validation, busy slot, module file. Arguments are
        // validated before the slot is taken, so bad requests never occupy it.
        if (!HostMcpSpecs.fixturePreviewEnabled)
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E404_DISABLED", "Synthetic fixture preview is disabled."));
        FSharpOption<Tuple<string, JsonObject>> request = HostCapabilityFixture.safeNodePayload(op, payload);
        if (request == null)
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E422_INVALID_ARGUMENTS", "Supply a valid synthetic fixture identity, quality and display lamp value."));
        string nodeOp = request.Value.Item1;
        JsonObject nodePayload = request.Value.Item2;
        // Wait(0) does not block, and the slot is taken only on success. Release therefore sits in
        // a finally that is entered only after this point.
        if (!HostCapabilityFixture.slots.Wait(0))
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E429_BUSY", "Synthetic fixture preview is busy; retry later."));
        try
        {
            // The module path is relative to repoRoot. A missing file gives CAP-E503_UNAVAILABLE,
            // and the finally still releases the slot.
            string path = Path.Combine(repoRoot, "src", "Melronor.3d", "capability-preview", "capability-optin-mcp-server.mjs");
            if (!File.Exists(path))
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("CAP-E503_UNAVAILABLE", "Synthetic fixture SDK module is unavailable."));
            return HostCapabilityFixture.RunFixtureTool(op, payload, nodeOp, nodePayload, path, null);
        }
        finally
        {
            HostCapabilityFixture.slots.Release();
        }
    }

    /// <summary>
    /// F# function object that wraps AsJsonObject for SeqModule.Choose; Instance is a shared
    /// stateless singleton.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonObjectCast : global::Microsoft.FSharp.Core.FSharpFunc<JsonNode, FSharpOption<JsonObject>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal JsonObjectCast()
        {
        }

        public override FSharpOption<JsonObject> Invoke(JsonNode x)
        {
            return HostCapabilityFixture.AsJsonObject(x);
        }

        internal static readonly HostCapabilityFixture.JsonObjectCast Instance = new HostCapabilityFixture.JsonObjectCast();
    }

    /// <summary>
    /// Function object that reads previewId, empty when absent, to build the distinct-id set.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PreviewIdSelector : global::Microsoft.FSharp.Core.FSharpFunc<JsonObject, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PreviewIdSelector()
        {
        }

        public override string Invoke(JsonObject o)
        {
            return HostCapabilityFixture.GetStringOrEmpty("previewId", o);
        }

        internal static readonly HostCapabilityFixture.PreviewIdSelector Instance = new HostCapabilityFixture.PreviewIdSelector();
    }

    /// <summary>
    /// Rule applied to each private catalog entry. The entry's snapshot must equal its pinned
    /// digest, and its scope and admission markers must match fixed values. Quality must be coarse
    /// and scenarioCount exactly 2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PreviewMatchPredicate : global::Microsoft.FSharp.Core.FSharpFunc<JsonObject, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PreviewMatchPredicate()
        {
        }

        public override bool Invoke(JsonObject p)
        {
            string previewId = HostCapabilityFixture.GetStringOrEmpty("previewId", p);
            FSharpOption<string> pinned = MapModule.TryFind<string, string>(previewId, HostCapabilityFixture.privatePins);
            string snapshot = HostCapabilityFixture.GetStringOrEmpty("snapshotSha256", p);
            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(pinned, FSharpOption<string>.Some(snapshot)) && string.Equals(HostCapabilityFixture.GetStringOrEmpty("identityScope", p), "SYNTHETIC_PREVIEW_ONLY") && string.Equals(HostCapabilityFixture.GetStringOrEmpty("formalProductMapping", p), "NOT_AVAILABLE") && string.Equals(HostCapabilityFixture.GetStringOrEmpty("physicalExecution", p), "NOT_RUN") && string.Equals(HostCapabilityFixture.GetStringOrEmpty("formalAdmission", p), "NOT_RUN") && string.Equals(HostCapabilityFixture.GetStringOrEmpty("quality", p), "coarse"))
            {
                bool scenariosMatch;
                try
                {
                    // A missing or non-integer scenarioCount counts as failure.
                    scenariosMatch = p["scenarioCount"].GetValue<int>() == 2;
                }
                catch (Exception)
                {
                    scenariosMatch = false;
                }

                return scenariosMatch;
            }

            return false;
        }

        internal static readonly HostCapabilityFixture.PreviewMatchPredicate Instance = new HostCapabilityFixture.PreviewMatchPredicate();
    }

    /// <summary>
    /// Accepts only 0-9 and lowercase a-f. 'A' sorts below 'a' in ordinal order and returns false,
    /// while 'g' passes the first test but fails c &lt;= 'f'.
    /// </summary>
    [global::System.Serializable]
    internal sealed class HexDigitPredicate : global::Microsoft.FSharp.Core.FSharpFunc<char, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal HexDigitPredicate()
        {
        }

        public override bool Invoke(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return true;
            }

            if (c >= 'a')
            {
                return c <= 'f';
            }

            return false;
        }

        internal static readonly HostCapabilityFixture.HexDigitPredicate Instance = new HostCapabilityFixture.HexDigitPredicate();
    }
}
