/*
 * Handles one MCP JSON-RPC request for a host state and returns the response object, never
 * throwing for a malformed tool name, uri or level. HandleMcpJsonRpc first pulls out id, method
 * and params, then rejects any request that carries the '_httpAuthToken' field, and also rejects
 * params that are not an object on a handled method. It then switches on the method name. Remote
 * HTTP callers without verified ownership get the slim variant of initialize, and remote callers
 * see a filtered resource list. Tool calls go through DispatchOperationWithContext, and the result
 * is wrapped in a content/structuredContent envelope with recovery hints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>
            /// Every path writes either "result" or an error into the same response object, so
            /// there is a single return at the end. channelName is compared case-sensitively
            /// against "experimental", and isRemoteHttp selects the remote naming and filtering
            /// rules.
            /// </summary>
            public JsonObject HandleMcpJsonRpc(JsonObject rpcNode, string channelName, bool isRemoteHttp)
            {
                // The id is deep-cloned because a System.Text.Json node can have only one parent.
                // Attaching the request's own node to the response would throw. A missing or
                // JSON-null id becomes a null id in the response.
                JsonNode id =
                    rpcNode.ContainsKey("id") && rpcNode["id"] != null
                        ? rpcNode["id"].DeepClone()
                        : null;
                // A missing or null method becomes the empty string, which falls through to the
                // default case and produces "Method not found: ".
                string methodStr =
                    rpcNode.ContainsKey("method") && rpcNode["method"] != null
                        ? rpcNode["method"].GetValue<string>()
                        : "";
                // paramsOpt is null both when params is absent and when it is present but not an
                // object. The shape check below tells these two cases apart through ContainsKey.
                JsonObject paramsOpt =
                    rpcNode.ContainsKey("params") && rpcNode["params"] is JsonObject
                        ? rpcNode["params"].AsObject()
                        : null;

                // Both flags are computed once per request. The tools/list cache key uses
                // ownerAuth, and the initialize, resources and tools paths use slim.
                bool ownerAuth = this.verifiedOwnerOf(null);
                bool slim = HostPrivacy.shouldSlimRemoteMcpToolList(isRemoteHttp, ownerAuth);

                var response = new JsonObject();
                // Every response, including error responses, carries jsonrpc and the echoed id.
                // These are written before any validation so that early returns still have them.
                response["jsonrpc"] = JsonValue.Create("2.0");
                response["id"] = id;

                // This check runs before method dispatch, so the field is refused on every method,
                // even an unknown one.
                if (rpcNode.ContainsKey("_httpAuthToken"))
                {
                    WriteInvalidParamsError(response, "Unknown JSON-RPC field '_httpAuthToken'; pass credentials only in the HTTP Authorization header.");
                    return response;
                }

                // The check only fires for method names in this list. An unknown method with
                // non-object params still reaches the default case and gets "Method not found"
                // rather than this params error.
                bool extraParamsShapeInvalid =
                    rpcNode.ContainsKey("params")
                    && paramsOpt == null
                    && ListContainsMethod(
                        methodStr,
                        methodStr,
                        ListModule.OfArray(new[]
                        {
                            "initialize", "ping", "notifications/initialized", "notifications/cancelled",
                            "notifications/roots/list_changed", "notifications/progress", "tools/list", "tools/call",
                            "resources/list", "resources/templates/list", "resources/read", "prompts/list",
                            "prompts/get", "logging/setLevel", "completion/complete"
                        }));
                if (extraParamsShapeInvalid)
                {
                    WriteInvalidParamsError(response, "MCP method params must be an object when present.");
                    return response;
                }

                switch (methodStr)
                {
                    case "initialize":
                    {
                        // A protocolVersion that is present but JSON null, a number, or an object
                        // is an error. An absent protocolVersion is allowed and falls back to the
                        // oldest version below.
                        bool protocolVersionInvalid =
                            paramsOpt != null
                            && paramsOpt.ContainsKey("protocolVersion")
                            && (paramsOpt["protocolVersion"] == null
                                || paramsOpt["protocolVersion"].GetValueKind() != JsonValueKind.String);
                        if (protocolVersionInvalid)
                        {
                            WriteInvalidParamsError(response, "initialize protocolVersion must be a string when present.");
                            break;
                        }

                        // With no params or no protocolVersion key, the requested version is the
                        // oldest supported version.
                        string requestedVersion =
                            paramsOpt != null && paramsOpt.ContainsKey("protocolVersion") && paramsOpt["protocolVersion"] != null
                                ? paramsOpt["protocolVersion"].GetValue<string>()
                                : "2024-11-05";
                        string negotiatedVersion;
                        // Negotiation has three tiers. One of the three exact versions listed is
                        // echoed back. Any other string with one of the two year prefixes tested
                        // next gets the fixed fallback version. Anything else gets the oldest
                        // version. For example, an unlisted string with a matching year prefix is
                        // answered with the fallback, not echoed.
                        if (string.Equals(requestedVersion, "2025-11-25")
                            || string.Equals(requestedVersion, "2025-06-18")
                            || string.Equals(requestedVersion, "2025-03-26"))
                        {
                            negotiatedVersion = requestedVersion;
                        }
                        else if (requestedVersion.StartsWith("2025-", StringComparison.Ordinal)
                                 || requestedVersion.StartsWith("2026-", StringComparison.Ordinal))
                        {
                            negotiatedVersion = "2025-06-18";
                        }
                        else
                        {
                            negotiatedVersion = "2024-11-05";
                        }

                        var initResult = new JsonObject();
                        initResult["protocolVersion"] = JsonValue.Create(negotiatedVersion);

                        var serverInfo = new JsonObject();
                        string serverName;
                        // The server name depends on both transport and channel, which gives four
                        // possible names. Only the exact channel string "experimental" selects an
                        // experimental name.
                        if (isRemoteHttp)
                        {
                            serverName = string.Equals(channelName, "experimental") ? "melronor-mcp-server-experimental" : "melronor-mcp-server";
                        }
                        else
                        {
                            serverName = string.Equals(channelName, "experimental") ? "melronor-fsharp-mcp-server-experimental" : "melronor-fsharp-mcp-server";
                        }
                        serverInfo["name"] = JsonValue.Create(serverName);
                        serverInfo["title"] = JsonValue.Create(
                            string.Equals(channelName, "experimental")
                                ? "ValleZo AAS & PLC (DS Studio Experimental)"
                                : "ValleZo AAS & PLC (DS Studio)");
                        // The slim description advertises read-only content, matching the smaller
                        // tool set shown to non-owner remote callers.
                        serverInfo["description"] = JsonValue.Create(
                            slim
                                ? "Read-only MCP for ValleZo AAS 3.0 / AASX specs, DS2 PLC control docs, and 3D line examples."
                                : "DS Studio MCP server for DS2 PLC control authoring, AAS 3.0 / AASX specs, verification, and 3D digital twins.");
                        serverInfo["version"] = JsonValue.Create(hostProductVersion);
                        serverInfo["websiteUrl"] = JsonValue.Create("https://vallezo.example/");

                        var icon = new JsonObject();
                        icon["src"] = JsonValue.Create("https://vallezo.example/images/vallezo-logo-512.png");
                        icon["mimeType"] = JsonValue.Create("image/png");
                        icon["sizes"] = new JsonArray(JsonValue.Create("512x512"));
                        serverInfo["icons"] = new JsonArray(icon);

                        serverInfo["specVersion"] = JsonValue.Create("DS2-SPEC-V2.0");
                        serverInfo["supportedSpecVersions"] = new JsonArray(JsonValue.Create("DS2-SPEC-V1.1"), JsonValue.Create("DS2-SPEC-V2.0"));
                        serverInfo["supportedLanguageVersions"] = new JsonArray(JsonValue.Create("ds2/v1"), JsonValue.Create("ds2/v2"));
                        serverInfo["channel"] = JsonValue.Create(channelName);
                        if (slim)
                        {
                            serverInfo["publicWebMcpSlimMode"] = JsonValue.Create(true);
                            // The count is taken from the baseline visible tool specs called with
                            // the flags true and false, so it reports the public slim tool set,
                            // not the full set.
                            serverInfo["publicWebMcpToolsCount"] = JsonValue.Create(HostMcpSpecs.visibleMcpToolSpecsBaseline(true, false).Length);
                        }
                        // The architecture string is only disclosed to local (non-HTTP) callers.
                        if (!isRemoteHttp)
                        {
                            serverInfo["architecture"] = JsonValue.Create("MELRONOR-HYBRID-FSHARP-1 (F# .NET 9.0 Core Spine + Python EVDAZA Sidecar)");
                        }
                        FSharpOption<string> buildCommit = buildCommitOpt;
                        // An F# None option is represented as null in .NET, so buildCommit is only
                        // emitted when a commit value exists.
                        if (buildCommit != null)
                        {
                            serverInfo["buildCommit"] = JsonValue.Create(buildCommit.Value);
                        }
                        initResult["serverInfo"] = serverInfo;

                        var capabilities = new JsonObject();
                        var toolsCapability = new JsonObject();
                        // listChanged is false for both tools and prompts, so clients should not
                        // expect change notifications for the tool or prompt lists.
                        toolsCapability["listChanged"] = JsonValue.Create(false);
                        capabilities["tools"] = toolsCapability;
                        capabilities["resources"] = new JsonObject();
                        var promptsCapability = new JsonObject();
                        promptsCapability["listChanged"] = JsonValue.Create(false);
                        capabilities["prompts"] = promptsCapability;
                        capabilities["completions"] = new JsonObject();
                        capabilities["logging"] = new JsonObject();
                        initResult["capabilities"] = capabilities;

                        // Slim callers receive a fixed public-mode text that lists the read-only
                        // tools and the opt-in route. All other callers receive the shared start
                        // instructions from HostMcpSpecs.
                        initResult["instructions"] = JsonValue.Create(
                            slim
                                ? "PUBLIC WEB MCP (Strict Zero-Exposure Mode, MELRONOR-ZERO-EXPOSURE-1): This public HTTP endpoint exposes 11 read-only reference/demo tools by default (melronor.start, melronor.ping, docs_search, docs_read, melronor.examples.list, melronor.examples.get, melronor.library.search, melronor.library.get, melronor.scene.catalog, melronor.scene.build_show_demo, melronor.plc.formats), and 5 stateless 3D authoring/export tools (melronor.compile, melronor.lint, melronor.verify.run, melronor.scene.render, melronor.artifact.export for scene3d-build-html/zip) when explicitly opted in via headerless URL 'https://vallezo.example/mcp/zero-retention' (or '/mcp?opt_in=zero-retention') or HTTP header 'X-Melronor-Remote-Opt-In: zero-retention' (0 bytes retained on disk). Otherwise compile, verify, simulation, PLC conversion, and 7-brand PLC/AASX artifact export stay hidden and blocked (PRIVACY-E403) so customer engineering lines never leave the user's PC. Workflow for Web AI chats: (1) Read docs via docs_search/docs_read (AI-ST-KIT, ST-EXPR-SPEC) and browse official examples via melronor.examples.list / melronor.examples.get / melronor.scene.build_show_demo and 3D assets via melronor.library.search / melronor.library.get; (2) For custom 3D Build Show HTML over public Web MCP without custom headers, connect to https://vallezo.example/mcp/zero-retention (or pass X-Melronor-Remote-Opt-In: zero-retention); (3) To compile 7-brand PLC code (LS XG5000, Siemens TIA, Mitsubishi GXW3, Rockwell Studio 5000, Omron Sysmac, CODESYS, TwinCAT) and IDTA AASX locally with zero server upload, paste the verified ds2 v2; source into /play (Browser WASM) or install Local stdio MCP (/mcp-guide#product-download, single .vsix or 1-click installer)."
                                : HostMcpSpecs.mcpStartInstructions);
                        response["result"] = initResult;
                        break;
                    }

                    // Notifications and ping are all answered with an empty result object. The
                    // response still carries whatever id the request had, which may be null.
                    case "notifications/initialized":
                    case "notifications/cancelled":
                    case "notifications/roots/list_changed":
                    case "notifications/progress":
                    case "ping":
                        response["result"] = new JsonObject();
                        break;

                    case "tools/list":
                    {
                        // The cache key joins every input that shapes the list except slim. An
                        // example key is "true|false|false|experimental|mode", built from remote,
                        // owner, opt-in, channel and privacy mode. Changing the environment
                        // variable therefore yields a new cache entry instead of a stale list.
                        bool hasZeroRetentionOptIn = HostPrivacy.hasExplicitZeroRetentionOptIn();
                        string remotePrivacyMode = HostPrivacy.modeName(HostPrivacy.parseRemotePrivacyMode(Environment.GetEnvironmentVariable("MELRONOR_REMOTE_PRIVACY_MODE")));
                        string cacheKey = string.Format(
                            "{0}|{1}|{2}|{3}|{4}",
                            isRemoteHttp ? "true" : "false",
                            ownerAuth ? "true" : "false",
                            hasZeroRetentionOptIn ? "true" : "false",
                            channelName,
                            remotePrivacyMode);
                        // GetOrAdd only runs the SessionOptions factory when the key is missing.
                        // The factory captures this host and the per-request flags, so the first
                        // request for a key decides what is cached.
                        JsonObject finalResult = toolsListCache.GetOrAdd(
                            cacheKey,
                            new Func<string, JsonObject>(new SessionOptions { @this = this, channelName = channelName, isRemoteHttp = isRemoteHttp, isVerifiedHttpOwner = ownerAuth, useSlimWebMcp = slim, zrOptIn = hasZeroRetentionOptIn }.Invoke));
                        // The cached object is deep-cloned so it never gains a parent and stays
                        // reusable. A later change to this response also cannot alter the cached
                        // list.
                        response["result"] = finalResult.DeepClone();
                        break;
                    }

                    case "tools/call":
                    {
                        string toolName;
                        try
                        {
                            // A missing name makes the indexer return null, and a non-string name
                            // makes GetValue throw. Both cases are caught and become "", which the
                            // blank-name check then rejects.
                            toolName = paramsOpt != null ? paramsOpt["name"].GetValue<string>() : "";
                        }
                        catch (Exception)
                        {
                            toolName = "";
                        }

                        bool badArguments =
                            paramsOpt != null
                            && paramsOpt.ContainsKey("arguments")
                            && !(paramsOpt["arguments"] is JsonObject);

                        // The name is validated before the arguments, so a request with both
                        // faults reports only the name error.
                        if (string.IsNullOrWhiteSpace(toolName))
                        {
                            WriteInvalidParamsError(response, "tools/call requires a non-empty string name.");
                            break;
                        }
                        if (badArguments)
                        {
                            WriteInvalidParamsError(response, "tools/call arguments must be a JSON object; use {} for melronor.start.");
                            break;
                        }

                        // The arguments are deep-cloned so the dispatched operation can own and
                        // modify them without touching the caller's request node. A missing
                        // arguments key leaves argsOpt null.
                        JsonObject argsOpt =
                            paramsOpt != null && paramsOpt.ContainsKey("arguments")
                                ? paramsOpt["arguments"].AsObject().DeepClone().AsObject()
                                : null;

                        bool missingSource;
                        // The compile call must carry its own source. This rule applies only to
                        // melronor.compile.
                        if (!string.Equals(toolName, "melronor.compile"))
                        {
                            missingSource = false;
                        }
                        else
                        {
                            // The first way to satisfy the source rule is the presence of either
                            // "sdf" or "sdfPatch", checked through JsonKeyPresenceCheck.
                            bool hasMelronorSource =
                                argsOpt != null
                                && ListModule.Exists(new JsonKeyPresenceCheck(argsOpt), ListModule.OfArray(new[] { "sdf", "sdfPatch" }));

                            // The second way is built from the compile tool spec. The first item
                            // of each AllowedArgsValue entry goes into a set, and hasPlcSource is
                            // true when SkipKeyFilter built from that set accepts any argument
                            // entry. If the spec is not in toolSpecMap, this path is false.
                            FSharpOption<HostMcpSpecs.ToolSpec> specOpt = MapModule.TryFind("melronor.compile", HostMcpSpecs.toolSpecMap);
                            bool hasPlcSource;
                            if (specOpt != null && argsOpt != null)
                            {
                                var opaqueSourceKeys = new FSharpSet<string>(specOpt.Value.AllowedArgsValue.Select(entry => entry.Item1));
                                hasPlcSource = SeqModule.Exists<KeyValuePair<string, JsonNode>>(new SkipKeyFilter(opaqueSourceKeys), argsOpt);
                            }
                            else
                            {
                                hasPlcSource = false;
                            }

                            if (hasMelronorSource || hasPlcSource)
                            {
                                missingSource = false;
                            }
                            else
                            {
                                // The third way is a non-blank "source" string. A missing key
                                // (null indexer) or a non-string value throws and counts as
                                // missing, as does null argsOpt.
                                try
                                {
                                    missingSource = argsOpt == null || string.IsNullOrWhiteSpace(argsOpt["source"].GetValue<string>());
                                }
                                catch (Exception)
                                {
                                    missingSource = true;
                                }
                            }
                        }

                        if (missingSource)
                        {
                            WriteInvalidParamsError(response, "melronor.compile requires explicit non-empty source text. The active project was not substituted or compiled.");
                            break;
                        }

                        // Each call gets a fresh session id of "mcp-" followed by 32 hex digits,
                        // because the "N" format drops the hyphens. No state is carried between
                        // tool calls through this id.
                        string sessionId = "mcp-" + Guid.NewGuid().ToString("N");
                        JsonObject resultNode = this.DispatchOperationWithContext(
                            toolName,
                            argsOpt == null ? null : FSharpOption<JsonObject>.Some(argsOpt),
                            sessionId,
                            isRemoteHttp,
                            false);
                        // The channel is stamped onto the operation result, so it appears in both
                        // the text content and the structuredContent.
                        resultNode["channel"] = JsonValue.Create(channelName);

                        // Build standard MCP CallToolResult envelope
                        var contentArray = new JsonArray();
                        var contentObj = new JsonObject();
                        contentObj["type"] = JsonValue.Create("text");

                        string docText;
                        // PLC convert and analyze results that hold an object "result" are
                        // rendered as document text. Every other result is its JSON serialization,
                        // unless that exceeds 25,000,000 characters, in which case
                        // SerializeTrimmedResponse produces the text.
                        if ((string.Equals(toolName, "melronor.plc.convert") || string.Equals(toolName, "melronor.plc.analyze"))
                            && resultNode.ContainsKey("result")
                            && resultNode["result"] is JsonObject)
                        {
                            docText = RenderDocumentText(resultNode, null);
                        }
                        else
                        {
                            string s = resultNode.ToJsonString(HostSerializers.jsonOptions);
                            docText = s.Length <= 25000000 ? s : SerializeTrimmedResponse(resultNode, null);
                        }

                        contentObj["text"] = JsonValue.Create(docText);
                        contentArray.Add(contentObj);

                        var callResultEnvelope = new JsonObject();
                        callResultEnvelope["content"] = contentArray;
                        // The node is only reused directly when it has no parent. A node that is
                        // already attached elsewhere is cloned, since attaching it a second time
                        // would throw.
                        callResultEnvelope["structuredContent"] =
                            resultNode.Parent == null ? resultNode : resultNode.DeepClone();

                        // Only the statuses "OK" and "ACCEPTED" count as success. Any other
                        // status, for example "ERROR", sets isError to true and enables the error
                        // field reads below.
                        string statusStr = resultNode["status"].GetValue<string>();
                        bool isError = !string.Equals(statusStr, "OK") && !string.Equals(statusStr, "ACCEPTED");
                        callResultEnvelope["isError"] = JsonValue.Create(isError);

                        // When isError is false, all four error fields stay "". diagCode, path and
                        // message are each read in their own try, so a missing or non-string field
                        // blanks only that field.
                        string topError =
                            isError && resultNode["error"] != null
                                ? resultNode["error"]["code"].GetValue<string>()
                                : "";
                        string topDiagCode;
                        try
                        {
                            topDiagCode = isError ? resultNode["error"]["diagCode"].GetValue<string>() : "";
                        }
                        catch (Exception)
                        {
                            topDiagCode = "";
                        }
                        string topPath;
                        try
                        {
                            topPath = isError ? resultNode["error"]["path"].GetValue<string>() : "";
                        }
                        catch (Exception)
                        {
                            topPath = "";
                        }
                        string topMsg;
                        try
                        {
                            topMsg = isError ? resultNode["error"]["message"].GetValue<string>() : "";
                        }
                        catch (Exception)
                        {
                            topMsg = "";
                        }

                        // The message must match the whole string exactly, allowing only a version
                        // digit of 1 or 2. This is the header-missing-semicolon case.
                        bool headerParseError =
                            Regex.IsMatch(topMsg, "^Missing ';' after language header 'ds2 v[12]'$");

                        // A compile header failure needs all three of: the compile tool,
                        // diagnostic DS2-E001 and path "header". The missing-semicolon message is
                        // excluded, so that case goes to AddCompileRecoveryHint instead of the
                        // start redirect.
                        bool compileHeaderFailure =
                            string.Equals(toolName, "melronor.compile")
                            && string.Equals(topDiagCode, "DS2-E001")
                            && string.Equals(topPath, "header")
                            && !headerParseError;

                        // Unknown operations and header failures get advice whose nextCall is the
                        // melronor.start call from mcpStartCall. The advice is added to both the
                        // content array and the envelope through AddRecoveryContent.
                        if (string.Equals(topError, "HOST-E404_UNKNOWN_OPERATION") || compileHeaderFailure)
                        {
                            var adviceObj = new JsonObject();
                            adviceObj["purpose"] = JsonValue.Create("GET_OFFICIAL_REFERENCE_EXAMPLE_NOT_RETRY_ORIGINAL_TASK");
                            adviceObj["nextCall"] = HostMcpSpecs.mcpStartCall();
                            AddRecoveryContent(contentArray, callResultEnvelope, adviceObj);
                        }
                        else
                        {
                            // All other outcomes, successful ones included, pass through
                            // AddCompileRecoveryHint with the tool name and the top error and
                            // diagnostic codes.
                            AddCompileRecoveryHint(toolName, contentArray, callResultEnvelope, topError, topDiagCode, null);
                        }

                        response["result"] = callResultEnvelope;
                        break;
                    }

                    case "resources/list":
                    {
                        var resourcesArray = new JsonArray();
                        // Remote callers see only the entries kept by SdfUrnMismatchFilter. Local
                        // callers see the full resource table.
                        FSharpList<Tuple<string, string, string, string>> resourceFilesList =
                            isRemoteHttp
                                ? ListModule.Filter(SdfUrnMismatchFilter.Instance, HostMcpSpecs.mcpResourceFiles)
                                : HostMcpSpecs.mcpResourceFiles;
                        // Each tuple holds uri, name, mime type and file path. The path (Item4) is
                        // never exposed in the list.
                        foreach (Tuple<string, string, string, string> entry in resourceFilesList)
                        {
                            var resObj = new JsonObject();
                            resObj["uri"] = JsonValue.Create(entry.Item1);
                            resObj["name"] = JsonValue.Create(entry.Item2);
                            resObj["mimeType"] = JsonValue.Create(entry.Item3);
                            resourcesArray.Add(resObj);
                        }
                        var resultObj = new JsonObject();
                        resultObj["resources"] = resourcesArray;
                        response["result"] = resultObj;
                        break;
                    }

                    case "resources/templates/list":
                    {
                        // No resource templates are offered, so the array is always empty.
                        var resultObj = new JsonObject();
                        resultObj["resourceTemplates"] = new JsonArray();
                        response["result"] = resultObj;
                        break;
                    }

                    case "resources/read":
                    {
                        string uri;
                        try
                        {
                            // A missing or non-string uri is caught and becomes "", which is
                            // rejected below with code -32602.
                            uri = paramsOpt != null ? paramsOpt["uri"].GetValue<string>() : "";
                        }
                        catch (Exception)
                        {
                            uri = "";
                        }

                        // The same transport filter as in resources/list is applied, so a remote
                        // caller cannot read a table entry it was not shown.
                        FSharpList<Tuple<string, string, string, string>> resourceFilesList =
                            isRemoteHttp
                                ? ListModule.Filter(SdfUrnMismatchFilter.Instance, HostMcpSpecs.mcpResourceFiles)
                                : HostMcpSpecs.mcpResourceFiles;

                        if (string.IsNullOrWhiteSpace(uri))
                        {
                            SetErrorResponse(response, -32602, "resources/read requires a non-empty string uri.");
                            break;
                        }

                        // Artifact URIs are looked up in the ephemeral store by the full URI, not
                        // in the advertised table. They are therefore readable even though they
                        // are not listed.
                        if (uri.StartsWith("melronor://artifacts/", StringComparison.Ordinal))
                        {
                            FSharpOption<Tuple<DateTimeOffset, string, byte[]>> ephemeral = ephemeralBuildShowResources.TryGet(uri);
                            // Item1 is the expiry time. A resource is still served at the exact
                            // expiry instant, because the comparison is inclusive. A missing or
                            // expired entry yields -32002.
                            if (ephemeral != null && DateTimeOffset.UtcNow <= ephemeral.Value.Item1)
                            {
                                string mime = ephemeral.Value.Item2;
                                byte[] bytes = ephemeral.Value.Item3;
                                var resObj = new JsonObject();
                                resObj["uri"] = JsonValue.Create(uri);
                                resObj["mimeType"] = JsonValue.Create(mime);
                                // Text-type content is decoded as UTF-8 into "text". Any other
                                // content type is returned base64-encoded as "blob", following the
                                // MCP text-or-blob content shape.
                                if (Melronor.Export.Abstractions.EngineeringCommon.isTextContentType(mime))
                                {
                                    resObj["text"] = JsonValue.Create(Melronor.Export.Abstractions.EngineeringCommon.utf8.GetString(bytes));
                                }
                                else
                                {
                                    resObj["blob"] = JsonValue.Create(Convert.ToBase64String(bytes));
                                }
                                var resultObj = new JsonObject();
                                var contentsArr = new JsonArray();
                                contentsArr.Add(resObj);
                                resultObj["contents"] = contentsArr;
                                response["result"] = resultObj;
                            }
                            else
                            {
                                SetErrorResponse(response, -32002, "Ephemeral artifact resource not found or expired. Re-run Build Show export or demo to mint a fresh URI.");
                            }
                            break;
                        }

                        // The match goes through UriMatchFilter over the filtered list. A URI
                        // outside the list gets -32002 with a hint to call melronor.start.
                        FSharpOption<Tuple<string, string, string, string>> match =
                            ListModule.TryFind(new UriMatchFilter(uri), resourceFilesList);
                        if (match == null)
                        {
                            SetErrorResponse(response, -32002, "Resource not found. Read an advertised URI or call melronor.start.");
                            break;
                        }

                        string path = match.Value.Item4;
                        string resourceMime = match.Value.Item3;
                        try
                        {
                            // The stored path is resolved through resolveRepoAssetPath and read as
                            // UTF-8 text. Any failure, such as a missing file or a resolution
                            // error, is reported as -32002 instead of propagating.
                            string text = File.ReadAllText(this.resolveRepoAssetPath(path), Encoding.UTF8);
                            var resObj = new JsonObject();
                            resObj["uri"] = JsonValue.Create(uri);
                            resObj["mimeType"] = JsonValue.Create(resourceMime);
                            resObj["text"] = JsonValue.Create(text);
                            var resultObj = new JsonObject();
                            var contentsArr = new JsonArray();
                            contentsArr.Add(resObj);
                            resultObj["contents"] = contentsArr;
                            response["result"] = resultObj;
                        }
                        catch (Exception)
                        {
                            SetErrorResponse(response, -32002, "Advertised resource is unavailable in this deployment.");
                        }
                        break;
                    }

                    case "prompts/list":
                    {
                        // This is consistent with prompts/get below: the prompt list is always
                        // empty.
                        var resultObj = new JsonObject();
                        resultObj["prompts"] = new JsonArray();
                        response["result"] = resultObj;
                        break;
                    }

                    case "prompts/get":
                        WriteInvalidParamsError(response, "Prompt not found: this server exposes no prompts (prompts/list is empty).");
                        break;

                    case "logging/setLevel":
                    {
                        // The set holds the eight syslog-style levels that MCP uses for logging.
                        var validLevels = new HashSet<string> { "debug", "info", "notice", "warning", "error", "critical", "alert", "emergency" };
                        string levelOpt;
                        try
                        {
                            // The level is trimmed and lowercased before the lookup, so " Warning
                            // " is accepted. A non-string or missing level becomes null and is
                            // rejected.
                            levelOpt =
                                paramsOpt != null
                                && paramsOpt.ContainsKey("level")
                                && paramsOpt["level"] != null
                                && paramsOpt["level"].GetValueKind() == JsonValueKind.String
                                    ? paramsOpt["level"].GetValue<string>().Trim().ToLowerInvariant()
                                    : null;
                        }
                        catch (Exception)
                        {
                            levelOpt = null;
                        }
                        // The accepted level is not stored anywhere in this method. The only
                        // effect is the empty acknowledgement.
                        if (levelOpt != null && validLevels.Contains(levelOpt))
                        {
                            // Accept the level and ack so strict MCP clients can set it safely.
                            response["result"] = new JsonObject();
                        }
                        else
                        {
                            WriteInvalidParamsError(response, "logging/setLevel requires level in [debug, info, notice, warning, error, critical, alert, emergency].");
                        }
                        break;
                    }

                    case "completion/complete":
                    {
                        // Return an empty Completion object per MCP completion/complete.
                        var emptyCompletion = new JsonObject();
                        // total 0 and hasMore false agree with the empty values array.
                        emptyCompletion["values"] = new JsonArray();
                        emptyCompletion["total"] = JsonValue.Create(0);
                        emptyCompletion["hasMore"] = JsonValue.Create(false);
                        var resultObj = new JsonObject();
                        resultObj["completion"] = emptyCompletion;
                        response["result"] = resultObj;
                        break;
                    }

                    default:
                    {
                        // -32601 is the JSON-RPC "method not found" code. The unknown method name
                        // is echoed after the prefix.
                        var errObj = new JsonObject();
                        errObj["code"] = JsonValue.Create(-32601);
                        errObj["message"] = JsonValue.Create("Method not found: " + methodStr);
                        response["error"] = errObj;
                        break;
                    }
                }

                // Every case breaks to this single return, so the jsonrpc and id written at the
                // start are always present.
                return response;
            }
        }
    }
}
