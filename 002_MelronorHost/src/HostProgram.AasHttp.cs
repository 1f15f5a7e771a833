using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The AAS Part 2 HTTP helpers that the submodel and element routes (HostProgram.4, .6,
    // Program.5) call and no file held: redaction of sensitive source keys, the level/extent
    // shaping, the $metadata and $path views, and the shell-submodel guard (002-start).
    public static partial class HostProgram
    {
        /// <summary>
        /// The node as a caller may see it. The owner (valid configured auth token) sees it
        /// unchanged; for anyone else a copy is returned without the properties whose lower-case
        /// name is in the sensitive key set, and without the elements whose lower-case idShort is.
        /// </summary>
        internal static JsonNode RedactSensitiveNode(FSharpSet<string> sensitiveAasSourceKeysLower, HttpContext ctx, JsonNode node)
        {
            if (node == null) return null;
            JsonNode copy = node.DeepClone();
            if (HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2) return copy;
            StripSensitive(sensitiveAasSourceKeysLower, copy);
            return copy;
        }

        private static bool IsSensitiveElement(FSharpSet<string> keys, JsonNode node) =>
            node is JsonObject o && o["idShort"] is JsonValue v && v.TryGetValue<string>(out string idShort)
            && keys.Contains(idShort.ToLowerInvariant());

        private static void StripSensitive(FSharpSet<string> keys, JsonNode node)
        {
            if (node is JsonObject obj)
            {
                var names = new System.Collections.Generic.List<string>();
                foreach (var kv in obj) names.Add(kv.Key);
                foreach (string name in names)
                {
                    if (keys.Contains(name.ToLowerInvariant())) obj.Remove(name);
                    else StripSensitive(keys, obj[name]);
                }
            }
            else if (node is JsonArray arr)
            {
                for (int i = arr.Count - 1; i >= 0; i--)
                {
                    if (IsSensitiveElement(keys, arr[i])) arr.RemoveAt(i);
                    else StripSensitive(keys, arr[i]);
                }
            }
        }

        /// <summary>A detached copy of the node, or null for null.</summary>
        internal static JsonNode JsonCloneOrNull(JsonNode node) => node?.DeepClone();

        /// <summary>A submodel or element object as the caller may see it (see RedactSensitiveNode).</summary>
        internal static JsonObject RedactSubmodelForHttp(FSharpSet<string> sensitiveAasSourceKeysLower, HttpContext ctx, JsonObject obj) =>
            (JsonObject)RedactSensitiveNode(sensitiveAasSourceKeysLower, ctx, obj);

        /// <summary>
        /// The key of an object's child element array: submodelElements of a submodel, value of a
        /// collection or list, statements of an entity, annotations of an annotated relationship;
        /// null for any other element.
        /// </summary>
        private static string ChildArrayKey(JsonObject obj)
        {
            if (obj["submodelElements"] is JsonArray) return "submodelElements";
            string modelType = obj["modelType"] is JsonValue mv && mv.TryGetValue<string>(out string mt) ? mt : "";
            string key = modelType switch
            {
                "SubmodelElementCollection" => "value",
                "SubmodelElementList" => "value",
                "Entity" => "statements",
                "AnnotatedRelationshipElement" => "annotations",
                _ => null
            };
            return key != null && obj[key] is JsonArray ? key : null;
        }

        /// <summary>
        /// Shapes a submodel (depth 0) or element (depth 1) by the IDTA level and extent options:
        /// level "core" keeps the direct children but drops their own children; extent
        /// "withoutBlobValue" drops the value of every Blob.
        /// </summary>
        internal static JsonObject ShapeByLevelAndExtent(string level, string extent, int depth, JsonObject obj)
        {
            bool withoutBlob = string.Equals(extent, "withoutBlobValue", StringComparison.Ordinal);
            if (withoutBlob && string.Equals(obj["modelType"]?.GetValue<string>(), "Blob", StringComparison.Ordinal))
            {
                obj.Remove("value");
            }
            string childKey = ChildArrayKey(obj);
            if (childKey != null)
            {
                JsonArray children = obj[childKey].AsArray();
                bool core = string.Equals(level, "core", StringComparison.Ordinal);
                foreach (JsonNode child in children)
                {
                    if (child is not JsonObject c) continue;
                    if (core)
                    {
                        string grandKey = ChildArrayKey(c);
                        if (grandKey != null) c.Remove(grandKey);
                        if (withoutBlob && string.Equals(c["modelType"]?.GetValue<string>(), "Blob", StringComparison.Ordinal)) c.Remove("value");
                    }
                    else
                    {
                        ShapeByLevelAndExtent(level, extent, depth + 1, c);
                    }
                }
            }
            return obj;
        }

        /// <summary>A whole submodel shaped by level and extent.</summary>
        internal static JsonObject ApplyLevelAndExtent(string levelVal, string extentVal, JsonObject submodel) =>
            ShapeByLevelAndExtent(levelVal, extentVal, 0, submodel);

        /// <summary>The $metadata view of a submodel: every attribute except its elements.</summary>
        internal static JsonObject BuildSubmodelMetadata(JsonObject full)
        {
            var meta = full.DeepClone().AsObject();
            meta.Remove("submodelElements");
            return meta;
        }

        /// <summary>
        /// The idShortPaths below prefix of the given elements, in document order: each element's
        /// own path, then (for level "deep") the paths of its children. List elements are
        /// addressed by index ("list[0]").
        /// </summary>
        internal static FSharpList<string> CollectElementPaths(string prefix, string level, JsonArray elements)
        {
            var paths = new System.Collections.Generic.List<string>();
            CollectPathsInto(paths, prefix, level, elements, false);
            return ListModule.OfSeq(paths);
        }

        private static void CollectPathsInto(System.Collections.Generic.List<string> paths, string prefix, string level, JsonArray elements, bool indexed)
        {
            int index = 0;
            foreach (JsonNode node in elements)
            {
                if (node is JsonObject el)
                {
                    string idShort = el["idShort"]?.GetValue<string>() ?? "";
                    string path = indexed
                        ? prefix + "[" + index + "]"
                        : (string.IsNullOrEmpty(prefix) ? idShort : prefix + "." + idShort);
                    paths.Add(path);
                    string childKey = ChildArrayKey(el);
                    if (!string.Equals(level, "core", StringComparison.Ordinal) && childKey != null)
                    {
                        bool isList = string.Equals(el["modelType"]?.GetValue<string>(), "SubmodelElementList", StringComparison.Ordinal);
                        CollectPathsInto(paths, path, level, el[childKey].AsArray(), isList);
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// GET .../submodels/{submodelId}/submodel-elements, paged: the submodel's elements shaped
        /// by level and extent, or their $metadata, $value, $reference or $path view.
        /// </summary>
        internal static Task aasRepoHandleGetSubmodelElements(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, FSharpOption<string> modifierOpt, HttpContext ctx)
        {
            string modifier = modifierOpt == null ? "" : modifierOpt.Value;
            FSharpResult<string, Tuple<string, string>> idResult = GetDecodedRouteId(state, "submodelId", ctx);
            if (idResult.IsError)
            {
                return WriteJsonResponse(defaultChannel, state, 400, BuildErrorResponse(idResult.ErrorValue.Item1, idResult.ErrorValue.Item2).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            string submodelId = idResult.ResultValue;
            var options = ParseQueryOptions(state, ctx, modifier != "$reference", modifier == "" || modifier == "$value");
            if (options.IsError)
            {
                return WriteJsonResponse(defaultChannel, state, 400, BuildErrorResponse(options.ErrorValue.Item1, options.ErrorValue.Item2).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            string level = options.ResultValue.Item3;
            string extent = options.ResultValue.Item4;
            FSharpOption<JsonObject> submodel = state.TryGetSubmodelByIdJson(submodelId);
            if (submodel == null)
            {
                return WriteJsonResponse(defaultChannel, state, 404, BuildErrorResponse("AAS-E404_SUBMODEL_NOT_FOUND", $"AAS Submodel '{submodelId}' not found.").ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            FSharpOption<Tuple<int, string, string>> denial = CheckAccessPolicy(submodel.Value, ctx);
            if (denial != null)
            {
                return WriteJsonResponse(defaultChannel, state, denial.Value.Item1, BuildErrorResponse(denial.Value.Item2, denial.Value.Item3).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            JsonObject redacted = RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, submodel.Value);
            JsonArray elements = redacted["submodelElements"] as JsonArray ?? new JsonArray();
            var items = new System.Collections.Generic.List<JsonNode>();
            if (modifier == "$path")
            {
                foreach (string path in CollectElementPaths("", level, elements)) items.Add(JsonValue.Create(path));
            }
            else
            {
                foreach (JsonNode node in elements)
                {
                    if (node is not JsonObject el) continue;
                    string idShort = GetStringValue(el, "idShort");
                    switch (modifier)
                    {
                        case "$metadata":
                            items.Add(ToValueOnlyElement(el));
                            break;
                        case "$reference":
                            JsonObject reference = BuildModelReference("Submodel", GetStringValue(redacted, "id"));
                            reference["keys"].AsArray().Add(new JsonObject { ["type"] = JsonValue.Create(GetStringValue(el, "modelType")), ["value"] = JsonValue.Create(idShort) });
                            items.Add(reference);
                            break;
                        case "$value":
                            FSharpOption<JsonNode> value = state.TryGetSubmodelElementByPathJson(submodelId, idShort, true);
                            if (value != null) items.Add(RedactSensitiveNode(sensitiveAasSourceKeysLower, ctx, value.Value));
                            break;
                        default:
                            items.Add(ShapeByLevelAndExtent(level, extent, 1, el.DeepClone().AsObject()));
                            break;
                    }
                }
            }
            JsonObject page = BuildPagedResult(options.ResultValue.Item1, options.ResultValue.Item2, ListModule.OfSeq(items));
            return WriteJsonResponse(defaultChannel, state, 200, page.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>
        /// GET .../submodels, paged: every submodel the caller may read, filtered by the semanticId
        /// and idShort query values, each in the view its modifier asks for.
        /// </summary>
        internal static Task RespondWithAasQuery(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp, FSharpOption<string> modifierOpt, HttpContext ctx, FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>> options, Unit unitVar)
        {
            string semanticId = ctx.Request.Query["semanticId"].ToString();
            string idShort = ctx.Request.Query["idShort"].ToString();
            FSharpOption<string> semFilter = string.IsNullOrWhiteSpace(semanticId) ? null : FSharpOption<string>.Some(semanticId.Trim());
            var items = new System.Collections.Generic.List<JsonNode>();
            if (state.GetPart2SubmodelsJson()["result"] is JsonArray submodels)
            {
                foreach (JsonNode node in submodels)
                {
                    if (node is not JsonObject sm) continue;
                    if (semFilter != null && !MatchesSemanticFilter(semFilter, sm, null)) continue;
                    if (!string.IsNullOrWhiteSpace(idShort) && !string.Equals(GetStringValue(sm, "idShort"), idShort.Trim(), StringComparison.Ordinal)) continue;
                    if (CheckAccessPolicy(sm, ctx) != null) continue;
                    items.AddRange(SelectModifiedNodes(state, sensitiveAasSourceKeysLower, redactAasNodeForHttp, modifierOpt, ctx, options.ResultValue.Item3, options.ResultValue.Item4, sm, null));
                }
            }
            JsonObject page = BuildPagedResult(options.ResultValue.Item1, options.ResultValue.Item2, ListModule.OfSeq(items));
            return WriteJsonResponse(defaultChannel, state, 200, page.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>
        /// A JSON-body mutation route: the body is parsed (400 AAS-E400_INVALID_JSON when it is
        /// not JSON), handed to the repository mutation, and its result written with its ETag and
        /// the success status, or its (status, code, message) error.
        /// </summary>
        internal static async Task ApplyJsonMutation(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, FSharpFunc<JsonNode, FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>> mutation, int successStatus)
        {
            string body;
            using (var reader = new System.IO.StreamReader(ctx.Request.Body))
            {
                body = await reader.ReadToEndAsync();
            }
            JsonNode node;
            try
            {
                node = JsonNode.Parse(body);
            }
            catch (System.Text.Json.JsonException)
            {
                node = null;
            }
            if (node == null)
            {
                await WriteJsonResponse(defaultChannel, state, 400, BuildErrorResponse("AAS-E400_INVALID_JSON", "Request body must be a JSON value.").ToJsonString(HostSerializers.jsonOptions), ctx);
                return;
            }
            FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> result = mutation.Invoke(node);
            if (result.IsError)
            {
                await WriteJsonResponse(defaultChannel, state, result.ErrorValue.Item1, BuildErrorResponse(result.ErrorValue.Item2, result.ErrorValue.Item3).ToJsonString(HostSerializers.jsonOptions), ctx);
                return;
            }
            if (!string.IsNullOrEmpty(result.ResultValue.Item2))
            {
                ctx.Response.Headers["ETag"] = result.ResultValue.Item2;
            }
            await WriteJsonResponse(defaultChannel, state, successStatus, result.ResultValue.Item1?.ToJsonString(HostSerializers.jsonOptions) ?? "null", ctx);
        }

        /// <summary>
        /// PATCH .../submodel-elements/{idShortPath}[/$value]: an authorized caller's patch of one
        /// element, its value only or its metadata.
        /// </summary>
        internal static Task PatchSubmodelElement(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx, bool valueOnly)
        {
            FSharpOption<Tuple<int, string, string>> denial = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
            if (denial != null)
            {
                return WriteJsonResponse(defaultChannel, state, denial.Value.Item1, BuildErrorResponse(denial.Value.Item2, denial.Value.Item3).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            FSharpResult<string, Tuple<string, string>> idResult = GetDecodedRouteId(state, "submodelId", ctx);
            if (idResult.IsError)
            {
                return WriteJsonResponse(defaultChannel, state, 400, BuildErrorResponse(idResult.ErrorValue.Item1, idResult.ErrorValue.Item2).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            string rawPath = ctx.Request.RouteValues.TryGetValue("idShortPath", out object pathObj) && pathObj != null ? pathObj.ToString() : "";
            string decodedPath;
            try
            {
                decodedPath = Uri.UnescapeDataString(rawPath);
            }
            catch (Exception)
            {
                decodedPath = rawPath;
            }
            return ApplyJsonMutation(defaultChannel, state, ctx, new PatchElementJsonMapper(state, ctx, idResult.ResultValue, valueOnly, decodedPath), 200);
        }

        internal static Task aasRepoHandlePatchSubmodelElementValueOnly(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx) =>
            PatchSubmodelElement(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, true);

        internal static Task aasRepoHandlePatchSubmodelElementMetadata(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx) =>
            PatchSubmodelElement(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, false);

        /// <summary>The registry descriptors of one store, ordered by id, paged by limit and cursor.</summary>
        internal static Task ListDescriptors(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, System.Collections.Generic.Dictionary<string, string> store)
        {
            var options = ParseQueryOptions(state, ctx, false, false);
            if (options.IsError)
            {
                return WriteJsonResponse(defaultChannel, state, 400, BuildErrorResponse(options.ErrorValue.Item1, options.ErrorValue.Item2).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            var items = new System.Collections.Generic.List<JsonNode>();
            lock (state.aasRepo.repoGate)
            {
                foreach (var kv in System.Linq.Enumerable.OrderBy(store, kv => kv.Key, StringComparer.Ordinal))
                {
                    if (JsonNode.Parse(kv.Value) is JsonObject desc) items.Add(desc);
                }
            }
            JsonObject page = BuildPagedResult(options.ResultValue.Item1, options.ResultValue.Item2, ListModule.OfSeq(items));
            return WriteJsonResponse(defaultChannel, state, 200, page.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>GET .../shell-descriptors: the registered shell descriptors, paged.</summary>
        internal static Task ListShellDescriptors(string defaultChannel, HostStateModule.HostState state, HttpContext ctx) =>
            ListDescriptors(defaultChannel, state, ctx, state.aasRepo.shellDescriptors);

        /// <summary>GET .../submodel-descriptors: the registered submodel descriptors, paged.</summary>
        internal static Task ListSubmodelDescriptors(string defaultChannel, HostStateModule.HostState state, HttpContext ctx) =>
            ListDescriptors(defaultChannel, state, ctx, state.aasRepo.submodelDescriptors);

        /// <summary>The checked AAS V3 environment JSON (Ok of GetAasEnvironmentV3JsonChecked), redacted for the caller.</summary>
        internal static Task WriteCheckedEnvironmentJson(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, HttpContext ctx, FSharpResult<string, Tuple<string, string>> matchValue, Unit unitVar)
        {
            JsonNode env = RedactSensitiveNode(sensitiveAasSourceKeysLower, ctx, JsonNode.Parse(matchValue.ResultValue));
            return WriteJsonResponse(defaultChannel, state, 200, env.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>
        /// An AASX package as its primary environment JSON, without the concept descriptions
        /// unless includeCds; a package without one is 422 AAS-E422_PACKAGE_WITHOUT_ENVIRONMENT.
        /// </summary>
        internal static Task ServeExportJson(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, bool includeCds, byte[] aasxBytes, Unit unitVar)
        {
            var files = Melronor.Aas.AasxPackageEngine.readBoundedZipEntries(aasxBytes);
            FSharpOption<JsonObject> env = files.IsOk ? Melronor.Aas.AasxPackageEngine.tryParsePrimaryEnvironmentJsonFromFiles(files.ResultValue) : null;
            if (env == null)
            {
                string message = files.IsError ? files.ErrorValue.Item2 : "The package holds no primary AAS environment JSON.";
                return WriteJsonResponse(defaultChannel, state, 422, BuildErrorResponse("AAS-E422_PACKAGE_WITHOUT_ENVIRONMENT", message).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            JsonObject json = env.Value;
            if (!includeCds) json.Remove("conceptDescriptions");
            return WriteJsonResponse(defaultChannel, state, 200, json.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>
        /// The export route: the stored package the sha route/query value names, else the latest
        /// package when latestDefault, else the current environment serialized (filtered by the
        /// aasIds and submodelIds query values); served as AASX or JSON by ServeExport.
        /// </summary>
        internal sealed class LatestDefaultRouteHandler : FSharpFunc<HttpContext, Task>
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public bool latestDefault;

            internal LatestDefaultRouteHandler(string defaultChannel, HostStateModule.HostState state, bool latestDefault)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.latestDefault = latestDefault;
            }

            private static FSharpList<string> QueryList(HttpContext ctx, string key) =>
                ListModule.OfSeq(System.Linq.Enumerable.Where(
                    System.Linq.Enumerable.SelectMany(ctx.Request.Query[key].ToArray(), v => (v ?? "").Split(',')),
                    v => !string.IsNullOrWhiteSpace(v)).Select(v => v.Trim()));

            public override Task Invoke(HttpContext ctx)
            {
                string sha = ctx.Request.RouteValues.TryGetValue("sha", out object shaValue) && shaValue != null
                    ? shaValue.ToString()
                    : ctx.Request.Query["sha256"].ToString();
                FSharpOption<Tuple<string, byte[]>> package;
                if (!string.IsNullOrWhiteSpace(sha))
                    package = state.aasRepo.TryGetPackageBytes(FSharpOption<string>.Some(sha.Trim()));
                else if (latestDefault)
                    package = state.aasRepo.TryGetPackageBytes(null);
                else
                    package = state.aasRepo.TrySerializeEnvironmentAasx(QueryList(ctx, "aasIds"), QueryList(ctx, "submodelIds"));
                if (package == null)
                {
                    return WriteJsonResponse(defaultChannel, state, 404, BuildErrorResponse("AAS-E404_PACKAGE_NOT_FOUND", "No AASX package is available for this request.").ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                bool includeCds = !string.Equals(ctx.Request.Query["includeConceptDescriptions"].ToString(), "false", StringComparison.OrdinalIgnoreCase);
                return ServeExport(defaultChannel, state, ctx, includeCds, package, null);
            }
        }

        /// <summary>
        /// The submodel entries of an identification link answer: for each ModelReference of the
        /// shell, its id and the Part 2 endpoint of that submodel under the origin (Base64URL id),
        /// added to subModels.
        /// </summary>
        internal static void AddIdentificationSubmodels(HostStateModule.HostState state, HttpContext ctx, JsonObject shell, string origin, JsonArray subModels, Unit unitVar)
        {
            foreach (JsonNode r in shell["submodels"].AsArray())
            {
                if (r is not JsonObject ro) continue;
                FSharpResult<string, string> id = ParseModelReferenceValue(ro, null);
                if (id.IsError || id.ResultValue.Length == 0) continue;
                string b64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(id.ResultValue)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                subModels.Add(new JsonObject
                {
                    ["id"] = JsonValue.Create(id.ResultValue),
                    ["submodelEndpoint"] = JsonValue.Create(origin + "/api/v3.0/submodels/" + b64)
                });
            }
        }

        /// <summary>
        /// POST .../staging[/{txId}]: an authorized caller's AASX package (the raw request body)
        /// staged as a transaction, under the route's transaction id when it names one; 201 with
        /// the staged transaction, or the repository's (status, code, message).
        /// </summary>
        internal static Task HandleStagingTransaction(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx) =>
            AuthorizedMutation(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, () => StageTransaction(defaultChannel, state, ctx));

        private static async Task StageTransaction(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
        {
            byte[] bytes = await ReadRequestBytesAsync(ctx);
            string txId = GetTransactionId(ctx);
            FSharpResult<JsonObject, Tuple<int, string, string>> staged = state.aasRepo.StageAasxTransaction(bytes, string.IsNullOrWhiteSpace(txId) ? null : FSharpOption<string>.Some(txId));
            if (staged.IsError)
            {
                await WriteJsonResponse(defaultChannel, state, staged.ErrorValue.Item1, BuildErrorResponse(staged.ErrorValue.Item2, staged.ErrorValue.Item3).ToJsonString(HostSerializers.jsonOptions), ctx);
                return;
            }
            await WriteJsonResponse(defaultChannel, state, 201, staged.ResultValue.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>Runs an AAS repository mutation for an authorized caller only (403/409 otherwise).</summary>
        private static Task AuthorizedMutation(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx, Func<Task> mutation)
        {
            FSharpOption<Tuple<int, string, string>> denial = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
            if (denial != null)
            {
                return WriteJsonResponse(defaultChannel, state, denial.Value.Item1, BuildErrorResponse(denial.Value.Item2, denial.Value.Item3).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            return mutation();
        }

        /// <summary>DELETE .../shells/{shellId}/submodel-refs/{submodelId}, for an authorized caller.</summary>
        internal static Task HandleFlaggedSubmodelRequest(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx) =>
            AuthorizedMutation(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, () => DeleteShellSubmodelReference(defaultChannel, state, ctx, null));

        /// <summary>DELETE .../submodels/{submodelId}, for an authorized caller.</summary>
        internal static Task HandleHashedSubmodelRequest(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx) =>
            AuthorizedMutation(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, () => DeleteSubmodelById(defaultChannel, state, ctx, null));

        /// <summary>DELETE .../submodel-elements/{idShortPath}, for an authorized caller.</summary>
        internal static Task HandleTokenRequest(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx) =>
            AuthorizedMutation(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, () => HandleDeleteSubmodelElement(defaultChannel, state, ctx, null));

        /// <summary>
        /// POST of an AASX package (the raw request body) for an authorized caller: ingested into
        /// the repository; 201 with the ingest summary, 422 with the ingest error.
        /// </summary>
        internal static Task HandleOriginScopedRequest(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx) =>
            AuthorizedMutation(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, () => IngestPackage(defaultChannel, state, ctx));

        private static async Task IngestPackage(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
        {
            byte[] bytes = await ReadRequestBytesAsync(ctx);
            var ingest = state.aasRepo.IngestAasx(bytes);
            if (ingest.IsError)
            {
                await WriteJsonResponse(defaultChannel, state, 422, BuildErrorResponse(ingest.ErrorValue.Item1, ingest.ErrorValue.Item2).ToJsonString(HostSerializers.jsonOptions), ctx);
                return;
            }
            var answer = new JsonObject
            {
                ["status"] = JsonValue.Create(ingest.ResultValue.Status),
                ["txId"] = JsonValue.Create(ingest.ResultValue.TxId),
                ["aasxSha256"] = JsonValue.Create(ingest.ResultValue.AasxSha256),
                ["shellId"] = JsonValue.Create(ingest.ResultValue.ShellId)
            };
            await WriteJsonResponse(defaultChannel, state, 201, answer.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        /// <summary>The lenient IDTA decoding of one identifier.</summary>
        internal sealed class DecodeIdtaIdentifierFunction : FSharpFunc<string, string>
        {
            public HostStateModule.HostState state;

            internal DecodeIdtaIdentifierFunction(HostStateModule.HostState state)
            {
                this.state = state;
            }

            public override string Invoke(string raw) => state.decodeIdtaIdentifier(raw);
        }

        /// <summary>
        /// Guards a /shells/{shellId}/submodels/{submodelId}/... route: the shell must exist (404
        /// AAS-E404_SHELL_NOT_FOUND) and reference the submodel (404 AAS-E404_SUBMODEL_NOT_FOUND)
        /// before the inner handler runs.
        /// </summary>
        internal sealed class ShellSubmodelGuardHandler : FSharpFunc<HttpContext, Task>
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public FSharpFunc<HttpContext, Task> inner;

            internal ShellSubmodelGuardHandler(string defaultChannel, HostStateModule.HostState state, FSharpFunc<HttpContext, Task> inner)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.inner = inner;
            }

            public override Task Invoke(HttpContext ctx)
            {
                FSharpResult<string, Tuple<string, string>> shellId = GetDecodedRouteId(state, "shellId", ctx);
                FSharpResult<string, Tuple<string, string>> submodelId = GetDecodedRouteId(state, "submodelId", ctx);
                if (shellId.IsError || submodelId.IsError)
                {
                    Tuple<string, string> e = shellId.IsError ? shellId.ErrorValue : submodelId.ErrorValue;
                    return WriteJsonResponse(defaultChannel, state, 400, BuildErrorResponse(e.Item1, e.Item2).ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                FSharpOption<JsonObject> shell = state.TryGetShellByIdJson(shellId.ResultValue);
                if (shell == null)
                {
                    return WriteJsonResponse(defaultChannel, state, 404, BuildErrorResponse("AAS-E404_SHELL_NOT_FOUND", $"AAS Shell '{shellId.ResultValue}' not found.").ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                bool referenced = false;
                if (shell.Value["submodelRefs"] is JsonArray refs)
                {
                    foreach (JsonNode r in refs)
                    {
                        if (r is JsonValue rv && rv.TryGetValue<string>(out string refId) && string.Equals(refId, submodelId.ResultValue, StringComparison.Ordinal)) referenced = true;
                    }
                }
                if (!referenced && shell.Value["submodels"] is JsonArray submodelRefs)
                {
                    foreach (JsonNode r in submodelRefs)
                    {
                        if (r is JsonObject ro && ParseModelReferenceValue(ro, null) is { IsOk: true } parsed && string.Equals(parsed.ResultValue, submodelId.ResultValue, StringComparison.Ordinal)) referenced = true;
                    }
                }
                if (!referenced)
                {
                    return WriteJsonResponse(defaultChannel, state, 404, BuildErrorResponse("AAS-E404_SUBMODEL_NOT_FOUND", $"AAS Submodel '{submodelId.ResultValue}' is not referenced by Shell '{shellId.ResultValue}'.").ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                return inner.Invoke(ctx);
            }
        }
    }
}
