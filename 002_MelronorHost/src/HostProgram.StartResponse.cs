/*
 * Builds the read-only start snapshot that an HTTP GET returns, and holds helpers for request
 * handling. The snapshot drives the host state's MCP JSON-RPC handler with three synthetic
 * requests in a fixed order (initialize, tools/list, then a melronor.start tool call). It merges
 * their results with fixed status labels, public URLs and authoring rules into one JSON object.
 * The helpers validate tokens, bucket error codes, normalize a target object, test JSON paths and
 * pick the first matching key.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
namespace Melronor.Host {
    public static partial class HostProgram {
        /// <summary>
        /// Request ids 1, 2 and 3 follow the call order, and every request goes to the same channel
        /// ch. A response without an object "result" only leaves its fields out of the snapshot; no
        /// error is raised. The reply is always written with status 200.
        /// </summary>
        internal static global::System.Threading.Tasks.Task BuildMelronorStartResponse(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string ch, Microsoft.AspNetCore.Http.HttpContext ctx, Microsoft.FSharp.Core.Unit unitVar) {
            var initRequest = new JsonObject { ["jsonrpc"] = "2.0", ["id"] = 1, ["method"] = "initialize", ["params"] = new JsonObject { ["protocolVersion"] = "2025-06-18" } };
            var initResponse = state.HandleMcpJsonRpc(initRequest, ch, true);
            var listRequest = new JsonObject { ["jsonrpc"] = "2.0", ["id"] = 2, ["method"] = "tools/list", ["params"] = new JsonObject() };
            var listResponse = state.HandleMcpJsonRpc(listRequest, ch, true);
            var startRequest = new JsonObject { ["jsonrpc"] = "2.0", ["id"] = 3, ["method"] = "tools/call", ["params"] = new JsonObject { ["name"] = "melronor.start", ["arguments"] = new JsonObject() } };
            var startResponse = state.HandleMcpJsonRpc(startRequest, ch, true);

            var toolNames = new JsonArray();
            var keyToolSchemas = new JsonObject();
            // These ten names and both output containers go to CollectToolSummaries. If tools/list
            // returns no object result, toolNames stays empty and toolCount below becomes 0.
            var keyTools = new Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "melronor.start", "melronor.compile", "melronor.verify.run", "melronor.ai.probe", "melronor.examples.list", "melronor.examples.get", "melronor.library.search", "melronor.library.get", "docs_search", "docs_read" });
            if (listResponse["result"] is JsonObject listResult)
                CollectToolSummaries(toolNames, keyToolSchemas, keyTools, listResult, null);

            // The comparison is ordinal, so only the exact lowercase "experimental" selects the
            // -exp paths. Any other channel, including "Experimental", gets /mcp and /play.
            var mcpPath = string.Equals(ch, "experimental", StringComparison.Ordinal) ? "/mcp-exp" : "/mcp";
            var playPath = string.Equals(ch, "experimental", StringComparison.Ordinal) ? "/play-exp" : "/play";
            // The status labels are constants, set whatever the three calls returned. They tell
            // the reader that nothing was compiled, no session was confirmed and no workspace was
            // changed.
            var info = new JsonObject {
                ["schema"] = "melronor-mcp-web-start/1",
                ["transport"] = "HTTP_GET_READONLY_SNAPSHOT",
                ["mcpSessionStatus"] = "UNCONFIRMED",
                ["userSourceCompilation"] = "NOT_RUN",
                ["workspaceMutation"] = "NOT_PERFORMED",
                ["channel"] = ch,
                ["mcpEndpoint"] = publicOrigin + mcpPath,
                ["browserCompilerUrl"] = publicOrigin + playPath + "#source",
                ["aiStartTextUrl"] = publicOrigin + "/ai-start.txt",
                ["librarySearchGetUrl"] = publicOrigin + "/ui/library/api/assets?q=robot&limit=5",
                ["webFactoryPreviewModuleUrl"] = publicOrigin + "/ui/web-factory-preview.mjs"
            };

            // The skeleton and the notice text are embedded verbatim. They start with the same
            // header that mandatoryHeader names, and the forbidden list holds patterns that new
            // authoring must not produce.
            var authoringRules = new JsonObject { ["mandatoryHeader"] = "ds2 v2;", ["defaultSpecVersion"] = "DS2-SPEC-V2.0", ["defaultLanguageVersion"] = "ds2/v2" };
            var forbidden = new JsonArray();
            foreach (var pattern in new[] { "ds2 v1;", "passive system", "sys {", "F = {", "P = {", "D = {", "period =" })
                forbidden.Add((JsonNode)JsonValue.Create(pattern));
            authoringRules["forbiddenForNewAuthoring"] = forbidden;
            authoringRules["canonicalSkeleton"] = (JsonNode)JsonValue.Create("ds2 v2;\nproject CellName {\n  active MainControl;\n  system DeviceA {\n    flow 동작 {\n      work 잠금 { duration 300ms; }\n      work 해제 finished { duration 300ms; }\n      잠금 <|> 해제;\n    }\n    api 잠금 = 동작.잠금;\n    api 해제 = 동작.해제;\n  }\n  system MainControl {\n    variable bool 안전도어닫힘 = true;\n    flow 공정 {\n      work W1 { when (variable.안전도어닫힘); while (variable.안전도어닫힘); DeviceA.잠금; }\n      work W2 { DeviceA.해제; }\n      W1 =|> W2;\n    }\n    api 한사이클 { command 공정.W1; observe 공정.W2; }\n  }\n}");
            info["authoringRules"] = authoringRules;
            info["notice"] = (JsonNode)JsonValue.Create("GET 전용 웹 AI를 위한 읽기 전용 실시간 스냅샷입니다. 모든 신규 DSL 작성은 반드시 ds2 v2; (DS2-SPEC-V2.0)만 사용하며 ds2 v1; 및 sys/F/P/D/period= 구버전·비표준 축약 구문 생성을 금지합니다. 양방향 MCP 세션 연결은 미확인(UNCONFIRMED) 상태이며, 사용자 원문 컴파일·프로젝트 변경은 수행되지 않았습니다(NOT_RUN).");

            // protocolVersion and serverInfo are deep-cloned because a System.Text.Json node can
            // belong to only one parent. Attaching the original node, which is still owned by
            // initResult, would throw.
            if (initResponse["result"] is JsonObject initResult) {
                if (initResult.ContainsKey("protocolVersion") && initResult["protocolVersion"] is { } protocolVersion)
                    info["protocolVersion"] = protocolVersion.DeepClone();
                if (initResult.ContainsKey("serverInfo") && initResult["serverInfo"] is { } serverInfo)
                    info["serverInfo"] = serverInfo.DeepClone();
            }
            // The count is taken after CollectToolSummaries has filled toolNames, so it always
            // matches the array published next to it.
            info["toolCount"] = (JsonNode)JsonValue.Create(toolNames.Count);
            info["toolNames"] = toolNames;
            info["keyToolSchemas"] = keyToolSchemas;

            // melronorStart is omitted when melronor.start returned no structuredContent.
            if (startResponse["result"] is JsonObject startResult && startResult.ContainsKey("structuredContent") && startResult["structuredContent"] is { } sc)
                info["melronorStart"] = sc.DeepClone();

            // Serialization uses the shared host options so that this snapshot is formatted like
            // the other JSON responses.
            return WriteJsonResponse(defaultChannel, state, 200, info.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>
        /// Captures the channel, state and public origin once and returns a curried F# function
        /// that takes only the HttpContext per request.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> CreateStartHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string ch) =>
            new HostProgram.SnapshotEndpoint(defaultChannel, state, publicOrigin, ch);

        /// <summary>
        /// A token is accepted when it is non-empty, at most 128 characters long and every
        /// character passes PrintableAsciiPredicate. For example, a 129-character string is
        /// rejected even if all its characters are printable.
        /// </summary>
        internal static bool IsValidToken(string value) => !string.IsNullOrEmpty(value) && value.Length >= 1 && value.Length <= 128 && global::Microsoft.FSharp.Collections.SeqModule.ForAll<char>(HostProgram.PrintableAsciiPredicate.Instance, (IEnumerable<char>)value);

        /// <summary>Infer production wrapper reliability bucket from stable error codes.</summary>
        internal static string ClassifyErrorCategory(string code, string lc, Microsoft.FSharp.Core.Unit unitVar) => (string.Equals(lc, "compile", StringComparison.Ordinal) || string.Equals(lc, "syntax", StringComparison.Ordinal) || string.Equals(lc, "semantic", StringComparison.Ordinal)) ? "language" : (string.Equals(lc, "verify", StringComparison.Ordinal) || string.Equals(lc, "simulation", StringComparison.Ordinal)) ? "verification" : (code.Contains("403", StringComparison.Ordinal) || code.Contains("AUTH", StringComparison.Ordinal) || code.Contains("PRIVACY", StringComparison.Ordinal)) ? "authorization" : (code.Contains("JSON", StringComparison.Ordinal) || code.Contains("ENVELOPE", StringComparison.Ordinal) || code.Contains("ARGUMENT", StringComparison.Ordinal) || code.Contains("ENUM", StringComparison.Ordinal) || code.Contains("SCHEMA", StringComparison.Ordinal)) ? "schema" : (code.Contains("VERIFY", StringComparison.Ordinal) || code.Contains("GUARD", StringComparison.Ordinal) || code.Contains("TYPED_INPUT", StringComparison.Ordinal)) ? "verification" : (code.Contains("ARTIFACT", StringComparison.Ordinal) || code.Contains("EXPORT", StringComparison.Ordinal)) ? "artifact" : code.StartsWith("DS2-", StringComparison.OrdinalIgnoreCase) ? "language" : "runtime";

        /// <summary>
        /// Requires an option that holds a value, because .Value is read directly. Each of the six
        /// keys is copied trimmed only when it holds a non-empty string. A value that is not a
        /// string throws in GetValue and is skipped by the catch. For example, scope " project " is
        /// stored as "project", while scope "team" is dropped.
        /// </summary>
        internal static void CopyTargetFields(Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> targetNodeOpt, global::System.Text.Json.Nodes.JsonObject tOut, Microsoft.FSharp.Core.Unit unitVar) {
            var tNode = targetNodeOpt.Value;
            foreach (var key in Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "scope", "project_id", "model_revision", "source_ref", "execution_id", "controller_id" }))
            {
                if (tNode.ContainsKey(key) && tNode[key] is { } v)
                    try { var s = v.GetValue<string>().Trim(); if (!string.IsNullOrEmpty(s) && (!string.Equals(key, "scope", StringComparison.Ordinal) || string.Equals(s, "global", StringComparison.Ordinal) || string.Equals(s, "project", StringComparison.Ordinal)))
                        tOut[key] = (JsonNode)JsonValue.Create(s); } catch (System.Exception) { } }}

        /// <summary>
        /// A missing option yields an empty object. Whenever project_id is absent, scope is forced
        /// to "global". For example, {scope:"project"} with no project_id becomes {scope:"global"},
        /// while {project_id:"p1"} gets no scope added.
        /// </summary>
        internal static System.Text.Json.Nodes.JsonObject BuildTargetNode(Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> targetNodeOpt) { var outTarget = new JsonObject(); if (targetNodeOpt != null) CopyTargetFields(targetNodeOpt, outTarget, default(Microsoft.FSharp.Core.Unit)); if (!outTarget.ContainsKey("project_id") && !(outTarget.ContainsKey("scope") && string.Equals(GetStringValue(outTarget, "scope"), "global", StringComparison.Ordinal)))
                outTarget["scope"] = (JsonNode)JsonValue.Create("global"); return outTarget;}

        /// <summary>
        /// Walks the path iteratively, and an empty segment list returns false. The last segment
        /// only needs the key to exist, so a null value still counts. Each earlier segment needs a
        /// non-null object child. For example, ["a","b"] on {"a":{"b":null}} is true, but on
        /// {"a":null} it is false.
        /// </summary>
        internal static bool HasJsonPath(System.Text.Json.Nodes.JsonNode node, Microsoft.FSharp.Collections.FSharpList<string> segments) { while (true) {
            if (segments.TailOrNull == null) return false;
            var k = segments.HeadOrDefault;
            var rest = segments.TailOrNull;
            if (rest.TailOrNull == null) return node is System.Text.Json.Nodes.JsonObject last && last.ContainsKey(k);
            if (node is System.Text.Json.Nodes.JsonObject o2 && o2.ContainsKey(k) && o2[k] is {} child) { node = child; segments = rest; continue; } return false; } }

        /// <summary>
        /// The returned function is curried: it first takes a path segment list and then the
        /// destination object, while srcNode stays fixed for every call.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> CreatePathCopier(System.Text.Json.Nodes.JsonNode srcNode) => new HostProgram.JsonPathCopier(srcNode);

        /// <summary>
        /// An F# None option is null, so the type test fails and the method returns None. Otherwise
        /// keys are tried in list order, and the result comes from the first key for which
        /// KeyLookup returns Some.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<string> FindFirstKeyValue(Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> oOpt, Microsoft.FSharp.Collections.FSharpList<string> keys) {
            if (oOpt is Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> __s0) { var o = __s0.Value;
                return Microsoft.FSharp.Collections.ListModule.TryPick<string, string>(new KeyLookup(o), keys); } return null; }
    }
}
