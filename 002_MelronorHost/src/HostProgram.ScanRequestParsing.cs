/*
 * Turns raw HTTP request bodies into either a finished rejection envelope or a parsed JSON object
 * for ResolveEnvelope, and turns scan request bodies into a source text, an optional scan count
 * and a list of (device, kind) pairs. A scan request names its source either inline through
 * `source` or by a `doc` id. A doc id is normalized and screened for rooted or escaping segments,
 * looked up in the state's examples map, and only then read from the repository through
 * HostWorkbench. When that read fails, owners may still read a `.ds2` file that resolves under the
 * repository root. Failures travel as (status, error code, message) tuples so that callers can
 * build HTTP replies, while RenderSourceSafely folds render exceptions into a REJECTED view.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Host.HostProgram;

namespace Melronor.Host;

public static partial class HostProgram
{
    /// <summary>Turns a request body into a response: an unreadable body yields a 413 envelope,
    /// invalid JSON a 400 envelope, and a parsed object is passed on to envelope rvelteria.</summary>
    internal static FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>> HandleRequestBody(HostStateModule.HostState state, FSharpSet<string> canonicalDiagCategories, FSharpFunc<JsonNode, FSharpFunc<FSharpList<string>, bool>> hasJsonDotPath, FSharpSet<string> canonicalSummaryHeavyKeys, string ch, Microsoft.AspNetCore.Http.HttpContext ctx, FSharpResult<string, string> bodyRes)
    {
        // Any failed body read is reported as 413, whatever the error text, and that text becomes
        // error.message; this envelope carries no kind, request_id or channel, unlike the 400
        // envelope below.
        if (bodyRes.IsError)
        {
            string emsg = bodyRes.ErrorValue;

            ctx.Response.StatusCode = 413;
            JsonObject resp = new JsonObject();
            resp["protocol"] = JsonValue.Create("urn:melronor:mcp:host:1.0", null as JsonNodeOptions?);
            resp["status"] = JsonValue.Create("REJECTED", null as JsonNodeOptions?);
            JsonObject error = new JsonObject();
            error["code"] = JsonValue.Create("HOST-E413_PAYLOAD_TOO_LARGE", null as JsonNodeOptions?);
            error["message"] = JsonValue.Create(emsg, null as JsonNodeOptions?);
            resp["error"] = error;
            // Both rejection paths in this method return Choice1Of2 with a ready response paired
            // with false; only the successful parse goes on to ResolveEnvelope.
            return FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>>.NewChoice1Of2(Tuple.Create(resp, false));
        }
        else
        {
            string body = bodyRes.ResultValue;

            FSharpResult<JsonObject, string> parsedBody;
            // An empty or whitespace-only body is treated as an empty JSON object rather than a
            // parse error, so a request with no body still reaches ResolveEnvelope.
            if (string.IsNullOrWhiteSpace(body))
            {
                parsedBody = FSharpResult<JsonObject, string>.NewOk(new JsonObject());
            }
            else
            {
                parsedBody = ParseRequestBody(body);
            }

            if (parsedBody.IsError)
            {
                string msg = parsedBody.ErrorValue;

                // The invalid-JSON envelope echoes the channel name ch and uses the fixed
                // request_id "req-http", since nothing could be read from the body.
                ctx.Response.StatusCode = 400;
                JsonObject resp = new JsonObject();
                resp["protocol"] = JsonValue.Create("urn:melronor:mcp:host:1.0", null as JsonNodeOptions?);
                resp["kind"] = JsonValue.Create("response", null as JsonNodeOptions?);
                resp["request_id"] = JsonValue.Create("req-http", null as JsonNodeOptions?);
                resp["status"] = JsonValue.Create("REJECTED", null as JsonNodeOptions?);
                resp["channel"] = JsonValue.Create(ch, null as JsonNodeOptions?);
                JsonObject error = new JsonObject();
                error["code"] = JsonValue.Create("HOST-E400_INVALID_JSON", null as JsonNodeOptions?);
                error["message"] = JsonValue.Create(msg, null as JsonNodeOptions?);
                resp["error"] = error;
                return FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>>.NewChoice1Of2(Tuple.Create(resp, false));
            }
            else
            {
                // parsedBody is known to be Ok at this point; the final argument is passed as
                // null.
                return ResolveEnvelope(state, canonicalDiagCategories, hasJsonDotPath, canonicalSummaryHeavyKeys, ch, ctx, parsedBody, null);
            }
        }
    }

    internal static FSharpFunc<Microsoft.AspNetCore.Http.HttpContext, System.Threading.Tasks.Task> CreateChannelHandler(HostStateModule.HostState state, FSharpSet<string> canonicalDiagCategories, FSharpFunc<JsonNode, FSharpFunc<FSharpList<string>, bool>> hasJsonDotPath, FSharpSet<string> canonicalSummaryHeavyKeys, string ch)
    {
        // Each call builds a new ChannelRequestHandler3 that captures the same state, category
        // sets and path predicate for the given channel.
        return new ChannelRequestHandler3(state, canonicalDiagCategories, hasJsonDotPath, canonicalSummaryHeavyKeys, ch);
    }

    /// <summary>Reads the `source` string from a JSON body; None when the body is not a JSON object,
    /// has no usable `source`, or cannot be parsed.</summary>
    internal static FSharpOption<string> ExtractSourceField(string body)
    {
        FSharpOption<string> source;
        try
        {
            JsonObject o = JsonNode.Parse(body) as JsonObject;
            // A property set to JSON null reads back as a null node, fails this equality test and
            // yields None, the same as a missing property; an empty string is still returned as
            // Some("").
            if (o != null && o.ContainsKey("source") && !global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(o["source"], null))
            {
                // A `source` that is a number, object or array makes GetValue<string> throw, and
                // the catch below turns that into None along with malformed JSON.
                source = FSharpOption<string>.Some(o["source"].GetValue<string>());
            }
            else
            {
                source = null;
            }
        }
        catch (Exception)
        {
            source = null;
        }
        return source;
    }

    /// <summary>Renders a DS2-owned JSON view from inline source through HostScada.renderFromSource.
    /// A failure becomes a REJECTED view carrying a single DS2-E001 diagnostic.</summary>
    internal static JsonObject RenderSourceSafely(string source)
    {
        JsonObject view;
        try
        {
            view = HostScada.renderFromSource(source);
        }
        catch (Exception e)
        {
            JsonObject resp = new JsonObject();
            resp.Add("status", JsonValue.Create("REJECTED", null as JsonNodeOptions?));
            JsonArray diags = new JsonArray();
            JsonObject diag = new JsonObject();
            diag.Add("code", JsonValue.Create("DS2-E001", null as JsonNodeOptions?));
            diag.Add("message", JsonValue.Create(e.Message, null as JsonNodeOptions?));
            diag.Add("line", JsonValue.Create(0, null as JsonNodeOptions?));
            diags.Add(diag);
            resp.Add("diagnostics", diags);
            view = resp;
        }
        return view;
    }

    internal static FSharpResult<string, Tuple<int, string, string>> ReadDocumentFromRepo(string repoRoot, HostStateModule.HostState state, bool isOwner, string docId, string rel, Unit unitVar)
    {
        // The allow-listed read is tried first for every caller; the owner and non-owner branches
        // below only decide which fallback or error applies when it fails.
        FSharpResult<string, string> read = HostWorkbench.tryReadAllowedScadaDocDs2(repoRoot, rel);
        if (read.IsError)
        {
            if (isOwner)
            {
                // Only owners asking for a `.ds2` name (case-insensitive) get the direct
                // file-system fallback; every other owner failure is a 404.
                if (rel.EndsWith(".ds2", StringComparison.OrdinalIgnoreCase))
                {
                    // The root is reduced to its full path without trailing separators, then one
                    // separator is appended, so that a sibling such as "/srv/repo2/a.ds2" does not
                    // match the prefix "/srv/repo/".
                    string rp = Path.GetFullPath(repoRoot).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    string c = Path.DirectorySeparatorChar.ToString();
                    string prefix;
                    if (rp.EndsWith(c, StringComparison.Ordinal))
                    {
                        prefix = rp;
                    }
                    else
                    {
                        prefix = rp + c;
                    }
                    // GetFullPath collapses any ".." in the resolved asset path before the prefix
                    // test, so the comparison is made on canonical paths, ignoring case.
                    string fp = Path.GetFullPath(state.resolveRepoAssetPath(rel));

                    if (fp.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(fp))
                    {
                        string text = System.IO.File.ReadAllText(fp, Encoding.UTF8);

                        return FSharpResult<string, Tuple<int, string, string>>.NewOk(text);
                    }
                    else
                    {
                        string errMsg = $"Document '{docId}' is not a known .ds2 file.";

                        return FSharpResult<string, Tuple<int, string, string>>.NewError(Tuple.Create(404, "HOST-E404_DOCUMENT_NOT_FOUND", errMsg));
                    }
                }
                else
                {
                    string errMsg = $"Document '{docId}' is not a known .ds2 file.";

                    return FSharpResult<string, Tuple<int, string, string>>.NewError(Tuple.Create(404, "HOST-E404_DOCUMENT_NOT_FOUND", errMsg));
                }
            }
            else
            {
                string name = Path.GetFileName(rel);

                // rel already uses forward slashes here, because ResolveDocumentContent converted
                // backslashes; an id such as "obj/x.ds2", the bare name "obj", or a file name that
                // isInternalCompilerArtifactName accepts gets 403 instead of 404.
                if (HostMcpSpecs.isInternalCompilerArtifactName(name) || rel.Equals("obj", StringComparison.OrdinalIgnoreCase) || rel.StartsWith("obj/", StringComparison.OrdinalIgnoreCase))
                {
                    return FSharpResult<string, Tuple<int, string, string>>.NewError(Tuple.Create(403, "HOST-E403_SDF_READONLY_SEALED", "Sealed compiler and workspace artifacts require verified owner credentials."));
                }
                else
                {
                    string errMsg = $"Document '{docId}' is not a known .ds2 file.";

                    return FSharpResult<string, Tuple<int, string, string>>.NewError(Tuple.Create(404, "HOST-E404_DOCUMENT_NOT_FOUND", errMsg));
                }
            }
        }
        else
        {
            string txt = read.ResultValue;

            return FSharpResult<string, Tuple<int, string, string>>.NewOk(txt);
        }
    }

    internal static FSharpResult<string, Tuple<int, string, string>> ResolveDocumentContent(string repoRoot, HostStateModule.HostState state, bool isOwner, string docId)
    {
        // A null doc id becomes an empty string, which the check below rejects as a 404.
        string trimmed = docId == null ? "" : docId.Trim();

        // Backslashes become forward slashes and leading slashes are dropped; for example
        // "a\\b.ds2" becomes "a/b.ds2".
        string rel = trimmed.Replace('\\', '/').TrimStart('/');
        // Any empty, "." or ".." segment marks the id as escaping: "a//b.ds2", a trailing "a/" and
        // "examples/../x.ds2" are all rejected.
        bool hasEscape = Array.Exists(rel.Split('/', StringSplitOptions.None), seg => string.IsNullOrEmpty(seg) || string.Equals(seg, ".") || string.Equals(seg, ".."));
        // The tests on trimmed rather than rel catch ids that had a leading slash or backslash, a
        // drive letter or any ':'. Every rejection reports the same 404 text as a document that is
        // simply missing.
        if (string.IsNullOrWhiteSpace(rel) || Path.IsPathRooted(trimmed) || trimmed.Contains(':') || trimmed.StartsWith("/", StringComparison.Ordinal) || trimmed.StartsWith("\\", StringComparison.Ordinal) || hasEscape)
        {
            string errMsg = $"Document '{docId}' is not a known .ds2 file.";

            return FSharpResult<string, Tuple<int, string, string>>.NewError(Tuple.Create(404, "HOST-E404_DOCUMENT_NOT_FOUND", errMsg));
        }
        else
        {
            // The examples map is keyed without the "examples/" prefix, which is stripped
            // case-insensitively: "Examples/pump.ds2" is looked up as "pump.ds2", and "pump.ds2"
            // itself is looked up unchanged.
            string k = rel.StartsWith("examples/", StringComparison.OrdinalIgnoreCase) ? rel.Substring("examples/".Length) : rel;

            {
                string txt;
                bool isExample = state.examplesMap.TryGetValue(k, out txt);

                if (isExample)
                {
                    return FSharpResult<string, Tuple<int, string, string>>.NewOk(txt);
                }
                else
                {
                    // The repository read receives the full rel, including any "examples/" prefix,
                    // not the shortened map key k.
                    return ReadDocumentFromRepo(repoRoot, state, isOwner, docId, rel, null);
                }
            }
        }
    }

    /// <summary>
    /// Returns None when the key is missing, is JSON null, is not a JSON string (the throwing
    /// GetValue is caught) or holds only whitespace; a non-blank value is returned untrimmed.
    /// </summary>
    internal static FSharpOption<string> GetNonEmptyString(JsonObject o, string k)
    {
        if (o.ContainsKey(k) && !global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(o[k], null))
        {
            FSharpOption<string> value;
            try
            {
                value = FSharpOption<string>.Some(o[k].GetValue<string>());
            }
            catch (Exception)
            {
                value = null;
            }
            if (value != null)
            {
                string s = value.Value;
                if (!string.IsNullOrWhiteSpace(s))
                {
                    return FSharpOption<string>.Some(s);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Expects bodyObj to be Some, because .Value is read at once; ParseScanRequestBody only calls
    /// it after confirming that. When both `source` and `doc` are usable, `source` wins and `doc`
    /// is never resolved.
    /// </summary>
    internal static FSharpResult<Tuple<string, FSharpOption<int>, FSharpList<Tuple<string, string>>>, Tuple<int, string, string>> BuildScanRequest(string repoRoot, HostStateModule.HostState state, bool isOwner, FSharpOption<JsonObject> bodyObj, Unit unitVar)
    {
        JsonObject o = bodyObj.Value;
        FSharpOption<int> scans;
        // A `scans` value that cannot be read as an int, such as the string "3", silently gives
        // None rather than an error.
        if (o.ContainsKey("scans") && !global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(o["scans"], null))
        {
            try
            {
                scans = FSharpOption<int>.Some(o["scans"].GetValue<int>());
            }
            catch (Exception)
            {
                scans = null;
            }
        }
        else
        {
            scans = null;
        }
        // Asset kinds and scans are read before the source check, so both success paths return the
        // same trio.
        FSharpList<Tuple<string, string>> extraSignals = ReadAssetKinds(o);
        FSharpOption<string> source = GetNonEmptyString(o, "source");
        FSharpOption<string> doc = GetNonEmptyString(o, "doc");
        if (source != null)
        {
            string s = source.Value;
            return FSharpResult<Tuple<string, FSharpOption<int>, FSharpList<Tuple<string, string>>>, Tuple<int, string, string>>.NewOk(Tuple.Create(s, scans, extraSignals));
        }
        else if (doc != null)
        {
            string id = doc.Value;
            FSharpResult<string, Tuple<int, string, string>> resolved = ResolveDocumentContent(repoRoot, state, isOwner, id);
            if (resolved.IsOk)
            {
                string src = resolved.ResultValue;
                return FSharpResult<Tuple<string, FSharpOption<int>, FSharpList<Tuple<string, string>>>, Tuple<int, string, string>>.NewOk(Tuple.Create(src, scans, extraSignals));
            }
            else
            {
                // The resolver's (status, code, message) tuple is unpacked and rebuilt in the same
                // order, so a 403 or 404 from the document read passes through unchanged.
                int code = resolved.ErrorValue.Item1;

                string message = resolved.ErrorValue.Item3;

                string env = resolved.ErrorValue.Item2;

                return FSharpResult<Tuple<string, FSharpOption<int>, FSharpList<Tuple<string, string>>>, Tuple<int, string, string>>.NewError(Tuple.Create(code, env, message));
            }
        }
        else
        {
            // Reached when `source` is missing or blank and `doc` is also missing or blank; the
            // reply uses status 400 with the missing-argument code.
            return FSharpResult<Tuple<string, FSharpOption<int>, FSharpList<Tuple<string, string>>>, Tuple<int, string, string>>.NewError(Tuple.Create(400, "HOST-E422_MISSING_REQUIRED_ARGUMENT", "'source' must not be empty (or pass 'doc')."));
        }
    }

    /// <summary>
    /// The explicit asset kinds of a stage request: "assetKinds" {deviceName: kindId} as (device,
    /// kind) pairs in body order; non-string values are skipped, no object gives an empty list.
    /// </summary>
    internal static FSharpList<Tuple<string, string>> ReadAssetKinds(JsonObject o)
    {
        var pairs = new System.Collections.Generic.List<Tuple<string, string>>();
        // The indexer returns null for a missing key, so the pattern fails and the list stays
        // empty; an array or string under "assetKinds" is ignored in the same way.
        if (o["assetKinds"] is JsonObject kinds)
        {
            foreach (var kv in kinds)
            {
                // Only entries whose value is a JSON string are kept; numbers, booleans, nulls and
                // nested objects are skipped without any error.
                if (kv.Value is JsonValue v && v.TryGetValue<string>(out string kind)) pairs.Add(Tuple.Create(kv.Key, kind));
            }
        }
        // The list keeps the property order in which the JsonObject enumerated the entries.
        return ListModule.OfSeq(pairs);
    }

    internal static FSharpResult<Tuple<string, FSharpOption<int>, FSharpList<Tuple<string, string>>>, Tuple<int, string, string>> ParseScanRequestBody(string repoRoot, HostStateModule.HostState state, bool isOwner, string body)
    {
        FSharpOption<JsonObject> bodyObj;
        try
        {
            // An empty body, malformed JSON and a valid root that is not an object (an array, a
            // string or the literal null) all leave bodyObj as None.
            JsonObject o = JsonNode.Parse(body) as JsonObject;
            if (o != null)
            {
                bodyObj = FSharpOption<JsonObject>.Some(o);
            }
            else
            {
                bodyObj = null;
            }
        }
        catch (Exception)
        {
            bodyObj = null;
        }
        if (bodyObj == null)
        {
            // A body that could not be parsed gets the same missing-argument error as one lacking
            // both fields, not an invalid-JSON error.
            return FSharpResult<Tuple<string, FSharpOption<int>, FSharpList<Tuple<string, string>>>, Tuple<int, string, string>>.NewError(Tuple.Create(400, "HOST-E422_MISSING_REQUIRED_ARGUMENT", "JSON body with a non-empty 'source' string or a 'doc' document id is required."));
        }
        // bodyObj is Some here, which satisfies BuildScanRequest's precondition.
        return BuildScanRequest(repoRoot, state, isOwner, bodyObj, null);
    }
}
