/*
 * Checks raw MCP input text against JSON-RPC 2.0 rules, sorts artifact names into internal and
 * public, and supplies fixed guide JSON along with comparison, equality and hashing helpers for
 * ToolSpec records. Input flows from parseMcpInput into parseMcpRequestOrBatch. That method first
 * rejects repeated property names using a read-only JsonDocument, then reparses the text as a
 * mutable JsonNode tree. Each object is then sent through validateSingleRpcObject, and every error
 * reply is built by mcpProtocolError. Many properties here only forward to catalog members on each
 * read. No mutable state is shared: every call builds its own sets, lists and JSON objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    [Microsoft.FSharp.Core.AutoOpen]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class HostMcpSpecs
    {
        /// <summary>
        /// Only withRemoteOwnerDescription reads this set, and membership in it decides whether the
        /// owner-credential paragraph is appended.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::Microsoft.FSharp.Collections.FSharpSet<string> remoteOwnerRequiredOperations => global::Serialization.ToolCatalog.ReservedNames;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::Microsoft.FSharp.Collections.FSharpList<string> RequiredOperationList => global::Serialization.ToolCatalog.NameList;

        /// <summary>
        /// A name passes only if it is non-blank, has no leading or trailing whitespace, does not
        /// end with '.', and contains no character flagged by InvalidFileNameCharCheck. For
        /// example, " a.txt" fails the Trim comparison, "report." fails the dot rule, and null
        /// fails the first test.
        /// </summary>
        internal static bool isCanonicalArtifactFileName(string name)
        {
            if (!string.IsNullOrWhiteSpace(name) && string.Equals(name, name.Trim()) && !name.EndsWith(".", StringComparison.Ordinal))
            {
                // A string is enumerated as a sequence of chars here, so Exists stops at the first
                // flagged character and the result is negated.
                return !SeqModule.Exists<char>(FuncConvert.FromFunc(new Func<char, bool>(InvalidFileNameCharCheck)), name);
            }
            return false;
        }

        /// <summary>
        /// Decides whether a name, raw or percent-escaped, refers to a compiler-internal artifact
        /// or export target. Case is folded first. For example, "Out/Project.AASX" becomes
        /// "out/project.aasx", its file name "project.aasx" is found in internalFileNames, and the
        /// result is true.
        /// </summary>
        internal static bool isInternalCompilerArtifactName(string name)
        {
            string normalized;
            try
            {
                // A null name becomes empty before unescaping. If anything throws, normalized also
                // ends up empty, and an empty value matches none of the checks below, so the name
                // is treated as public.
                normalized = Uri.UnescapeDataString(name ?? "").Trim().ToLowerInvariant();
            }
            catch (Exception)
            {
                normalized = "";
            }

            // Both sets are rebuilt on every call. They use ordinal comparison, but the input is
            // already lower-cased and every entry is lower-case, so matching is case-insensitive
            // in practice.
            var internalFileNames = new HashSet<string>(StringComparer.Ordinal)
            {
                "sealed_sdf.json",
                "exec_plan_v2.json",
                "plc_source_map.json",
                "project_melronor_aas_1_0.sdf",
                "project.aasx",
                "project_melronor_aas_1_0.aasx",
                "aas_submodels_sm01_07.json",
                "aas_environment_v3.json",
                "aas_submodel_v1.json",
                "reconstructed.ds2"
            };
            // These entries are compared against the whole normalized string, not the last path
            // segment. So "sdf" is internal, but "x/sdf" is not, because its file name "sdf" is
            // not in internalFileNames either.
            var internalTargetNames = new HashSet<string>(StringComparer.Ordinal)
            {
                "sdf",
                "melronor-aas-sdf",
                "aas-submodel-v1-sdf",
                "melronor-aas-1.0.sdf",
                "aas",
                "aasx",
                "melronor-aas/1.0",
                "aas-submodel-v1",
                "melronor-aas-json",
                "melronor-aas-aasx",
                "aas-submodel-v1-aasx",
                "melronor-aas-1.0.aasx",
                "reconstructed-ds2",
                "aas-reconstructed-ds2"
            };

            string fileName;
            try
            {
                // GetFileName keeps only the text after the last directory separator, so file-name
                // checks ignore any folder prefix. A failure falls back to an empty file name,
                // which none of the checks below match.
                fileName = Path.GetFileName(normalized);
            }
            catch (Exception)
            {
                fileName = "";
            }

            // There are three independent ways to be internal: a whole-string target match, a
            // known file name, or any "project.*.aasx" file. For example, "project.backup.aasx"
            // matches the third test.
            if (internalTargetNames.Contains(normalized)
                || internalFileNames.Contains(fileName)
                || (fileName.StartsWith("project.", StringComparison.Ordinal) && fileName.EndsWith(".aasx", StringComparison.Ordinal)))
            {
                return true;
            }
            // Names with the "project_melronor_aas_1_0." prefix are internal only with an .aasx or
            // .sdf extension. Other extensions under that prefix stay public unless they appear in
            // internalFileNames.
            if (fileName.StartsWith("project_melronor_aas_1_0.", StringComparison.Ordinal))
            {
                return fileName.EndsWith(".aasx", StringComparison.Ordinal) || fileName.EndsWith(".sdf", StringComparison.Ordinal);
            }
            return false;
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::Microsoft.FSharp.Collections.FSharpSet<string> publicSourceExportTargets => global::Serialization.ToolCatalog.KeywordSet;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::Microsoft.FSharp.Collections.FSharpList<string> PublicSourceExportTargetList => global::Serialization.ToolCatalog.KeywordList;

        /// <summary>
        /// Leaves the description unchanged unless the operation is in
        /// remoteOwnerRequiredOperations. In that case a fixed guidance paragraph is appended after
        /// a single space. A null description then yields that paragraph with a leading space,
        /// because string concatenation treats null as empty.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static string withRemoteOwnerDescription(string op, string description)
        {
            if (remoteOwnerRequiredOperations.Contains(op))
            {
                return description + " Remote changes require verified owner credentials. Artifact export is public only with explicit source and an explicit list of supported non-private targets (for example [plc]); default/all and compiler AAS/SDF bundles require owner credentials. scene.layout action=get remains public; public requests cannot persist idempotency receipts. If credentials are unavailable, stop the privileged operation; do not retry with fabricated tokens. Public anonymous HTTP /mcp exposes only 11 read-only tools by default (or 16 via https://service.example/mcp/zero-retention, /mcp?opt_in=zero-retention, or X-Melronor-Remote-Opt-In: zero-retention header for stateless 3D precheck and scene3d-build-html/zip export; otherwise rejects melronor.compile with PRIVACY-E403_CLIENT_EXECUTION_REQUIRED); run melronor.start/docs_search/docs_read/melronor.scene.build_show_demo remotely and compile 7-brand PLC/AASX locally via Local stdio MCP, owner token, or Browser WASM (/play#source).";
            }
            return description;
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static string mcpStartInstructions => global::Serialization.ToolCatalog.Banner;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>> mcpResourceFiles => global::Serialization.ToolCatalog.ArgumentRules;

        /// <summary>
        /// Parses a constant each time, so every caller receives a new, independent node tree that
        /// it can change without affecting later calls. The raw literal's indentation is removed
        /// relative to the closing quotes.
        /// </summary>
        public static global::System.Text.Json.Nodes.JsonNode factoryHtmlWorkflowGuide()
        {
            const string guide = """
                {
                  "schema":"melronor-factory-html-handoff/1",
                  "clientToolConnection":"UNCONFIRMED",
                  "singleCallTool":"lib3d.factory.build_from_layout",
                  "singleCallToolAvailability":"SEPARATE_SERVER_REQUIRED",
                  "platformOnlyCapabilities":["melronor.library.search","melronor.library.get","melronor.compile","melronor.verify.run"],
                  "buildShowExportTarget":"scene3d-build-html",
                  "buildShowDemoTool":"melronor.scene.build_show_demo",
                  "onboardingResourceUri":"urn:melronor:guide:factory-onboarding:1.0",
                  "guidePath":"/mcp-guide#mcp-usage-examples",
                  "scope":"DISPLAY_PREVIEW",
                  "physicalExecution":"NOT_RUN",
                  "noticeKo":"이 서버의 DSL 검증·3D Build Show(melronor.artifact.export targets:['scene3d-build-html'])와 별도 Factory 서버(lib3d.factory.build_from_layout)는 구분됩니다. 실제 tools/list에서 생성 도구를 확인하세요."
                }
                """;
            // The literal is constant, so a syntax error in it would throw on every call rather
            // than once.
            return JsonNode.Parse(guide);
        }

        /// <summary>
        /// Same schema as factoryHtmlWorkflowGuide, but the capability list differs. It also adds a
        /// public example call, a zero-retention export block with its targets and precheck tools,
        /// and a local PLC/AAS handoff block. Each call returns a freshly parsed tree.
        /// </summary>
        public static global::System.Text.Json.Nodes.JsonNode publicWebFactoryHtmlWorkflowGuide()
        {
            const string guide = """
                {
                  "schema":"melronor-factory-html-handoff/1",
                  "clientToolConnection":"UNCONFIRMED",
                  "singleCallTool":"lib3d.factory.build_from_layout",
                  "singleCallToolAvailability":"SEPARATE_SERVER_REQUIRED",
                  "platformOnlyCapabilities":["melronor.examples.list","melronor.examples.get","melronor.library.search","melronor.library.get","melronor.scene.catalog","melronor.scene.build_show_demo"],
                  "publicBuildShowExampleCall":{"name":"melronor.examples.get","arguments":{"id":"status-indicator-cell-v2","lang":"ko","buildShow":true}},
                  "publicBuildShowDemoTool":"melronor.scene.build_show_demo",
                  "zeroRetentionCustomExport":{"name":"melronor.artifact.export","requiredHeader":"X-Melronor-Remote-Opt-In: zero-retention","headerlessEndpoint":"https://service.example/mcp/zero-retention","queryOptInEndpoint":"https://service.example/mcp?opt_in=zero-retention","targets":["scene3d-build-html","scene3d-build-zip","scene3d-html","scene3d-html-zip"],"precheckTools":["melronor.compile","melronor.lint","melronor.verify.run","melronor.scene.render"]},
                  "localPlcAndAasHandoff":{"executionBoundary":"CLIENT_LOCAL_ONLY","playUrl":"https://service.example/play","localMcpGuideUrl":"https://service.example/mcp-guide#product-download","plcTargets":["plc","xgi","tia","gxw3","l5x","sysmac","codesys","twincat"],"aasTarget":"aasx"},
                  "onboardingResourceUri":"urn:melronor:guide:factory-onboarding:1.0",
                  "guidePath":"/mcp-guide#mcp-usage-examples",
                  "scope":"DISPLAY_PREVIEW",
                  "physicalExecution":"NOT_RUN",
                  "noticeKo":"공개 Web MCP는 고객 원문을 서버에 저장하지 않습니다. 공개 예제 3D Build Show는 melronor.examples.get { id: 'status-indicator-cell-v2', buildShow: true } 또는 melronor.scene.build_show_demo 로 회수하고, 커스텀 .ds2 사전검증(melronor.compile/lint/verify.run/scene.render) 및 3D 내보내기(scene3d-build-html/zip)는 무헤더 URL https://service.example/mcp/zero-retention (또는 /mcp?opt_in=zero-retention, X-Melronor-Remote-Opt-In: zero-retention 헤더)로 실행하세요. 7대 PLC 및 IDTA AASX 컴파일은 /play 브라우저 WASM 또는 로컬 stdio MCP에서 실행합니다."
                }
                """;
            return JsonNode.Parse(guide);
        }

        /// <summary>
        /// Builds the call the client should make first: melronor.start with an empty arguments
        /// object, not a missing one.
        /// </summary>
        public static global::System.Text.Json.Nodes.JsonObject mcpStartCall()
        {
            var call = new JsonObject();
            call["name"] = JsonValue.Create("melronor.start");
            // A new empty JsonObject is used so the serialized call carries "arguments":{} rather
            // than leaving the key out.
            call["arguments"] = new JsonObject();
            return call;
        }

        /// <summary>
        /// Builds a complete JSON-RPC 2.0 error response object containing jsonrpc, id and error
        /// with code and message. Every protocol error in this file passes through here.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static global::System.Text.Json.Nodes.JsonObject mcpProtocolError(int code, string message, global::System.Text.Json.Nodes.JsonNode idNode)
        {
            var error = new JsonObject();
            error["code"] = JsonValue.Create(code);
            error["message"] = JsonValue.Create(message);

            var response = new JsonObject();
            response["jsonrpc"] = JsonValue.Create("2.0");
            // The id is deep-cloned because a JsonNode can belong to only one parent, and the id
            // node usually still sits inside the request object. Passing null writes an explicit
            // JSON null id, as error replies do when no usable id exists.
            response["id"] = idNode == null ? null : idNode.DeepClone();
            response["error"] = error;
            return response;
        }

        /// <summary>
        /// Returns an empty string when the key is missing (the indexer then yields null and the
        /// call throws) or when the value is not a JSON string. For example, "method":5 gives "",
        /// which validation then rejects as blank.
        /// </summary>
        internal static string GetRpcString(JsonObject rpc, string key)
        {
            try
            {
                return rpc[key].GetValue<string>();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// On success returns Choice1Of2 holding the same request object. On failure returns
        /// Choice2Of2 holding a ready -32600 error response. Acceptance requires all four checks: a
        /// valid id, valid params, jsonrpc exactly "2.0" as a string, and a non-blank string
        /// method.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpChoice<global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject> validateSingleRpcObject(global::System.Text.Json.Nodes.JsonObject rpc)
        {
            bool idValid;
            // An absent id and an explicit "id":null are both accepted, the second because JSON
            // null is stored as a null node.
            if (!rpc.ContainsKey("id") || rpc["id"] == null)
            {
                idValid = true;
            }
            else
            {
                // Only string and number ids are allowed. For example, "id":true or "id":{} makes
                // idValid false.
                JsonValueKind kind = rpc["id"].GetValueKind();
                idValid = kind == JsonValueKind.String || kind == JsonValueKind.Number;
            }

            // params may be absent, an object or an array. An explicit "params":null is stored as
            // a null node, is neither type, and so fails.
            bool paramsValid = !rpc.ContainsKey("params") || rpc["params"] is JsonObject || rpc["params"] is JsonArray;

            if (idValid && paramsValid && string.Equals(GetRpcString(rpc, "jsonrpc"), "2.0") && !string.IsNullOrWhiteSpace(GetRpcString(rpc, "method")))
            {
                return FSharpChoice<JsonObject, JsonObject>.NewChoice1Of2(rpc);
            }

            // The error echoes the request id only when that id was acceptable. An id of the wrong
            // kind is replaced with null so a malformed value is not copied into the reply.
            JsonNode idNode = idValid && rpc.ContainsKey("id") ? rpc["id"] : null;
            return FSharpChoice<JsonObject, JsonObject>.NewChoice2Of2(mcpProtocolError(-32600, "Invalid JSON-RPC envelope. Use jsonrpc=2.0, a string method, and structured params.", idNode));
        }

        /// <summary>
        /// Returns true for scalars. For an object, every property is passed to UniquePropertyCheck
        /// with one set scoped to that object alone. For an array, every element goes through
        /// UniqueElementCheck. ForAll stops at the first false.
        /// </summary>
        internal static bool uniqueJsonProperties(global::System.Text.Json.JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                {
                    var seen = new HashSet<string>(StringComparer.Ordinal);
                    return SeqModule.ForAll<JsonProperty>(new UniquePropertyCheck(seen), element.EnumerateObject());
                }
                case JsonValueKind.Array:
                    return SeqModule.ForAll<JsonElement>(UniqueElementCheck.Instance, element.EnumerateArray());
                default:
                    return true;
            }
        }

        /// <summary>
        /// Parses one MCP input text: a JSON-RPC object, or a batch array of at most 100 entries
        /// whose elements are checked one by one. Unparseable JSON, repeated property names and
        /// other top-level values become a ready protocol error.
        /// </summary>
        public static McpBatchParseResult parseMcpRequestOrBatch(string text)
        {
            JsonNode root;
            try
            {
                // Duplicate names are checked on a read-only JsonDocument before the mutable tree
                // is built. The using block disposes the document, which returns its pooled
                // buffers, before the second parse.
                using (var doc = JsonDocument.Parse(text))
                {
                    if (!uniqueJsonProperties(doc.RootElement))
                    {
                        return McpBatchParseResult.NewTopLevelProtocolError(mcpProtocolError(-32600, "Invalid JSON-RPC envelope: duplicate property names.", null));
                    }
                }
                // The text is parsed a second time to get a mutable tree. Only JsonException is
                // mapped to a -32700 reply; any other exception propagates to the caller.
                root = JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                // No id can be recovered from text that failed to parse, so the error carries a
                // null id.
                return McpBatchParseResult.NewTopLevelProtocolError(mcpProtocolError(-32700, "Parse error", null));
            }
            // A single object's validation result becomes the top-level outcome directly, either
            // the request or its prepared error.
            if (root is JsonObject rpc)
            {
                var checkedRpc = validateSingleRpcObject(rpc);
                return checkedRpc.IsChoice1Of2
                    ? McpBatchParseResult.NewSingleRpc(((FSharpChoice<JsonObject, JsonObject>.Choice1Of2)checkedRpc).Item)
                    : McpBatchParseResult.NewTopLevelProtocolError(((FSharpChoice<JsonObject, JsonObject>.Choice2Of2)checkedRpc).Item);
            }
            // An empty array skips this branch and falls through to the generic -32600 error at
            // the end.
            if (root is JsonArray batch && batch.Count > 0)
            {
                // The limit is inclusive: exactly 100 entries are accepted, and 101 gives
                // BatchTooLarge with the count 101.
                if (batch.Count > 100)
                {
                    return McpBatchParseResult.NewBatchTooLarge(batch.Count);
                }
                var elements = new List<McpBatchElement>();
                // Each entry is checked on its own and results keep the batch order, so one bad
                // entry does not stop the others from being returned as valid.
                foreach (var entry in batch)
                {
                    if (entry is JsonObject entryObj)
                    {
                        var checkedEntry = validateSingleRpcObject(entryObj);
                        elements.Add(checkedEntry.IsChoice1Of2
                            ? McpBatchElement.NewValidRpc(((FSharpChoice<JsonObject, JsonObject>.Choice1Of2)checkedEntry).Item)
                            : McpBatchElement.NewInvalidRpc(((FSharpChoice<JsonObject, JsonObject>.Choice2Of2)checkedEntry).Item));
                    }
                    else
                    {
                        // Non-object entries such as numbers, strings or null get an error with a
                        // null id, since there is no object to read an id from.
                        elements.Add(McpBatchElement.NewInvalidRpc(mcpProtocolError(-32600, "Invalid JSON-RPC envelope. Use jsonrpc=2.0, a string method, and structured params.", null)));
                    }
                }
                return McpBatchParseResult.NewBatchRpc(ListModule.OfSeq(elements));
            }
            // Reached for top-level strings, numbers, booleans, null and empty arrays.
            return McpBatchParseResult.NewTopLevelProtocolError(mcpProtocolError(-32600, "Invalid JSON-RPC envelope. Use jsonrpc=2.0, a string method, and structured params.", null));
        }

        /// <summary>
        /// Narrows the parse result to the single-request case. The tuple holds either the request
        /// first or an error second, and the unused side is null, which is how F# represents None.
        /// </summary>
        public static global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>> parseMcpInput(string text)
        {
            McpBatchParseResult parsed = parseMcpRequestOrBatch(text);
            switch (parsed.Tag)
            {
                // Tags 1 and 2 each produce a fresh -32600 error with a fixed message and a null
                // id, whatever the parsed content was.
                case 1:
                    return new Tuple<FSharpOption<JsonObject>, FSharpOption<JsonObject>>(null, FSharpOption<JsonObject>.Some(mcpProtocolError(-32600, "A single JSON-RPC object is required.", null)));
                case 2:
                    return new Tuple<FSharpOption<JsonObject>, FSharpOption<JsonObject>>(null, FSharpOption<JsonObject>.Some(mcpProtocolError(-32600, "JSON-RPC batch supports at most 100 entries.", null)));
                case 3:
                {
                    var protocolError = (McpBatchParseResult.TopLevelProtocolError)parsed;
                    // The prepared error is passed through unchanged, including any id it echoes.
                    return new Tuple<FSharpOption<JsonObject>, FSharpOption<JsonObject>>(null, FSharpOption<JsonObject>.Some(protocolError.item));
                }
                default:
                {
                    // Every tag other than 1, 2 and 3 lands here and is cast to SingleRpc. A value
                    // of any other case would throw InvalidCastException at this cast.
                    var single = (McpBatchParseResult.SingleRpc)parsed;
                    return new Tuple<FSharpOption<JsonObject>, FSharpOption<JsonObject>>(FSharpOption<JsonObject>.Some(single.item), null);
                }
            }
        }

        /// <summary>
        /// Orders ToolSpec values field by field and returns the first non-zero result. Strings are
        /// compared ordinally, so the sign, not the magnitude, carries meaning. For example, names
        /// "a.b" and "a.c" give a negative result before any other field is examined.
        /// </summary>
        internal static int CompareToolSpec(ToolSpec @this, ToolSpec obj, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.NameValue, obj.NameValue);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.EffectValue, obj.EffectValue);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.DescriptionValue, obj.DescriptionValue);
            if (result != 0)
            {
                return result;
            }
            // F# lists compare element by element, and a shorter list that is a prefix of a longer
            // one sorts first.
            result = @this.RequiredArgsValue.CompareTo((object)obj.RequiredArgsValue, LanguagePrimitives.GenericComparer);
            if (result != 0)
            {
                return result;
            }
            return CompareToolSpecRest(@this, obj, null);
        }

        /// <summary>
        /// Null checks use obj, while field reads use objTemp, so callers must pass the same
        /// instance as both.
        /// </summary>
        internal static int CompareToolSpecWith(IComparer comp, ToolSpec @this, object obj, ToolSpec objTemp, Unit unitVar)
        {
            // A null obj returns 1, placing any ToolSpec after null. A non-null obj of another
            // type makes this cast throw.
            if ((ToolSpec)obj == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(@this.NameValue, objTemp.NameValue);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.EffectValue, objTemp.EffectValue);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.DescriptionValue, objTemp.DescriptionValue);
            if (result != 0)
            {
                return result;
            }
            result = @this.RequiredArgsValue.CompareTo((object)objTemp.RequiredArgsValue, comp);
            if (result != 0)
            {
                return result;
            }
            return CompareToolSpecRestWith(comp, @this, objTemp, null);
        }

        // The fields after RequiredArgs, in declaration order.
        internal static int CompareToolSpecRest(ToolSpec @this, ToolSpec obj, Unit unitVar) =>
            CompareToolSpecRestWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);

        /// <summary>
        /// Continues the ordering with the allowed-argument list and the alias. The three hint
        /// flags come last, where false sorts before true.
        /// </summary>
        internal static int CompareToolSpecRestWith(IComparer comp, ToolSpec @this, ToolSpec obj, Unit unitVar)
        {
            int result = @this.AllowedArgsValue.CompareTo((object)obj.AllowedArgsValue, comp);
            if (result != 0)
            {
                return result;
            }
            // Under F# comparison None sorts before Some, so a spec without an alias precedes one
            // with an alias when all earlier fields are equal.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.AliasOfValue, obj.AliasOfValue);
            if (result != 0)
            {
                return result;
            }
            result = @this.ReadOnlyHintValue.CompareTo(obj.ReadOnlyHintValue);
            if (result != 0)
            {
                return result;
            }
            result = @this.DestructiveHintValue.CompareTo(obj.DestructiveHintValue);
            if (result != 0)
            {
                return result;
            }
            return @this.IdempotentHintValue.CompareTo(obj.IdempotentHintValue);
        }

        /// <summary>
        /// Combines the hashes of all fields, from IdempotentHint up to Name, with the same fields
        /// that EqualsToolSpecWith compares. Addition is unchecked, so overflow wraps instead of
        /// throwing.
        /// </summary>
        internal static int HashToolSpecWith(IEqualityComparer comp, ToolSpec @this, Unit unitVar)
        {
            // Each step folds the running hash into the next value. For example, with result 0 and
            // a false flag, Mix(0, 0) is simply the constant -1640531527.
            int Mix(int value, int hash) => unchecked(-1640531527 + (value + ((hash << 6) + (hash >> 2))));
            // string.GetHashCode is randomized per process on .NET Core, so these hashes differ
            // between runs and should not be persisted.
            int StringHash(string value) => value == null ? 0 : value.GetHashCode();

            int result = 0;
            result = Mix(@this.IdempotentHintValue ? 1 : 0, result);
            result = Mix(@this.DestructiveHintValue ? 1 : 0, result);
            result = Mix(@this.ReadOnlyHintValue ? 1 : 0, result);
            result = Mix(LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.AliasOfValue), result);
            result = Mix(@this.AllowedArgsValue.GetHashCode(comp), result);
            result = Mix(@this.RequiredArgsValue.GetHashCode(comp), result);
            result = Mix(StringHash(@this.DescriptionValue), result);
            result = Mix(StringHash(@this.EffectValue), result);
            result = Mix(StringHash(@this.NameValue), result);
            return result;
        }

        /// <summary>
        /// This comparer-based equality includes the name, like EqualsToolSpec below, matching
        /// the fields mixed into the hash above.
        /// </summary>
        internal static bool EqualsToolSpecWith(ToolSpec @this, ToolSpec obj, IEqualityComparer comp, Unit unitVar)
        {
            return string.Equals(@this.NameValue, obj.NameValue)
                && string.Equals(@this.EffectValue, obj.EffectValue)
                && string.Equals(@this.DescriptionValue, obj.DescriptionValue)
                && @this.RequiredArgsValue.Equals((object)obj.RequiredArgsValue, comp)
                && @this.AllowedArgsValue.Equals((object)obj.AllowedArgsValue, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.AliasOfValue, obj.AliasOfValue)
                && @this.ReadOnlyHintValue == obj.ReadOnlyHintValue
                && @this.DestructiveHintValue == obj.DestructiveHintValue
                && @this.IdempotentHintValue == obj.IdempotentHintValue;
        }

        /// <summary>
        /// Null obj gives false. Lists and the alias option use F# structural equality element by
        /// element, strings use ordinal equality, and the &amp;&amp; chain stops at the first
        /// mismatch.
        /// </summary>
        internal static bool EqualsToolSpec(ToolSpec @this, ToolSpec obj, Unit unitVar)
        {
            return obj != null
                && string.Equals(@this.NameValue, obj.NameValue)
                && string.Equals(@this.EffectValue, obj.EffectValue)
                && string.Equals(@this.DescriptionValue, obj.DescriptionValue)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.RequiredArgsValue, obj.RequiredArgsValue)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, string>>>(@this.AllowedArgsValue, obj.AllowedArgsValue)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.AliasOfValue, obj.AliasOfValue)
                && @this.ReadOnlyHintValue == obj.ReadOnlyHintValue
                && @this.DestructiveHintValue == obj.DestructiveHintValue
                && @this.IdempotentHintValue == obj.IdempotentHintValue;
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static bool fixturePreviewEnabled => global::Serialization.ToolCatalog.IsEnabled;

        /// <summary>
        /// Each read forwards to the catalog. The returned F# list is immutable, so holding onto it
        /// gives a stable snapshot.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::Microsoft.FSharp.Collections.FSharpList<ToolSpec> fixturePreviewSpecs => global::Serialization.ToolCatalog.CoreTools;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>> canonical28Operations => global::Serialization.ToolCatalog.AliasTable;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, global::Microsoft.FSharp.Core.FSharpOption<string>>> scenarioAndAliasOperations => global::Serialization.ToolCatalog.OptionalArguments;
    }
}
