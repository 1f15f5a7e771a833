using System;
using System.IO;
using System.IO.Compression;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Aas;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// POST of an AAS collection (create from the body) or PUT of one entity by its route id,
        /// for an authorized caller. kind is shell, submodel, conceptDescription, shellDescriptor
        /// or submodelDescriptor; 201 (POST) or 200 (PUT) with the stored JSON and its ETag.
        /// </summary>
        internal static Task HandleAasCollectionWrite(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx, string kind, bool isPostCollection) =>
            AuthorizedMutation(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx,
                () => ApplyJsonMutation(defaultChannel, state, ctx, new AasEntityWrite(state, ctx, kind, isPostCollection), isPostCollection ? 201 : 200));

        /// <summary>The body of one AAS collection write (see HandleAasCollectionWrite).</summary>
        internal sealed class AasEntityWrite : FSharpFunc<JsonNode, FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>>
        {
            public HostStateModule.HostState state;
            public HttpContext ctx;
            public string kind;
            public bool isPostCollection;

            internal AasEntityWrite(HostStateModule.HostState state, HttpContext ctx, string kind, bool isPostCollection)
            {
                this.state = state;
                this.ctx = ctx;
                this.kind = kind;
                this.isPostCollection = isPostCollection;
            }

            private static FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> Err(int status, string code, string message) =>
                FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewError(Tuple.Create(status, code, message));

            private static FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> Stored(FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> r) =>
                r.IsError ? FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewError(r.ErrorValue)
                          : FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewOk(Tuple.Create((JsonNode)r.ResultValue.Item1, r.ResultValue.Item2 == null ? "" : r.ResultValue.Item2.Value));

            public override FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> Invoke(JsonNode node)
            {
                if (!(node is JsonObject obj))
                    return Err(400, "AAS-E400_INVALID_JSON", "Request body must be a JSON object.");
                if (!isPostCollection)
                {
                    string routeKey = kind switch
                    {
                        "shell" => "shellId",
                        "submodel" => "submodelId",
                        "conceptDescription" => "cdId",
                        "shellDescriptor" => "aasId",
                        _ => "smId"
                    };
                    FSharpResult<string, Tuple<string, string>> routeId = GetDecodedRouteId(state, routeKey, ctx);
                    if (routeId.IsError)
                        return Err(400, routeId.ErrorValue.Item1, routeId.ErrorValue.Item2);
                    if (!(obj["id"] is JsonValue idValue && idValue.TryGetValue<string>(out string bodyId)))
                        obj["id"] = JsonValue.Create(routeId.ResultValue);
                    else if (!string.Equals(bodyId, routeId.ResultValue, StringComparison.Ordinal))
                        return Err(400, "AAS-E400_INVALID_ID", $"The body id '{bodyId}' differs from the route id '{routeId.ResultValue}'.");
                }
                FSharpOption<string> ifMatch = ReadIfMatchHeader(ctx);
                TriPlaneAasRepository repo = state.aasRepo;
                switch (kind)
                {
                    case "shell":
                        return Stored(repo.UpsertShellJson(obj, ifMatch));
                    case "submodel":
                        return Stored(repo.UpsertSubmodelJson(obj, ifMatch));
                    case "conceptDescription":
                    {
                        FSharpResult<Unit, Tuple<int, string, string>> r = repo.UpsertConceptDescriptionJson(obj);
                        if (r.IsError) return FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewError(r.ErrorValue);
                        return FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewOk(Tuple.Create(obj.DeepClone(), ""));
                    }
                    default:
                    {
                        var store = string.Equals(kind, "shellDescriptor", StringComparison.Ordinal) ? repo.shellDescriptors : repo.submodelDescriptors;
                        if (!(obj["id"] is JsonValue dv && dv.TryGetValue<string>(out string id)) || string.IsNullOrWhiteSpace(id))
                            return Err(400, "AAS-E400_INVALID_ID", "Descriptor JSON needs an id.");
                        lock (repo.repoGate)
                        {
                            if (store.TryGetValue(id, out string current)
                                && !AasRepositoryPreconditions.checkIfMatch(ifMatch, FSharpOption<string>.Some(repo.makeStrongEtag(current))))
                                return Err(412, "AAS-E412_ETAG_MISMATCH", "The descriptor changed since it was read (HTTP 412).");
                            string raw = obj.ToJsonString();
                            store[id] = raw;
                            repo.persistPart2IfConfiguredUnsafe();
                            return FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewOk(Tuple.Create(obj.DeepClone(), repo.makeStrongEtag(raw)));
                        }
                    }
                }
            }
        }

        internal sealed partial class AuthorizedRouteHandler
        {
            /// <summary>"submodels" is the collection POST; "submodel", "shell" and "conceptDescription" the PUT by id.</summary>
            public override Task Invoke(HttpContext ctx) =>
                string.Equals(kind, "submodels", StringComparison.Ordinal)
                    ? HandleAasCollectionWrite(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, "submodel", true)
                    : HandleAasCollectionWrite(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, kind, false);
        }

        internal sealed partial class CollectionHandler
        {
            public override Task Invoke(HttpContext ctx) =>
                HandleAasCollectionWrite(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, "shellDescriptor", isPostCollection);
        }

        internal sealed partial class CollectionRouteHandler2
        {
            public override Task Invoke(HttpContext ctx) =>
                HandleAasCollectionWrite(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, "submodelDescriptor", isPostCollection);
        }

        private static async Task<JsonObject> ReadJsonObjectBody(HttpContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.Body))
            {
                body = await reader.ReadToEndAsync();
            }
            try
            {
                return JsonNode.Parse(body) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        private static Task WriteJsonBody(HttpContext ctx, int status, JsonObject body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(body.ToJsonString(HostSerializers.jsonOptions));
        }

        /// <summary>
        /// POST {"source"}: the studio compile of a source, as melronor.compile answers it
        /// (sourceSha256, works, scanPeriodMs, sdf); a static error is 422 with the
        /// static error object, any other failure 500 HOST-E500_OPERATION_FAILED.
        /// </summary>
        internal static async Task HandleStudioCompile(HttpContext ctx)
        {
            JsonObject body = await ReadJsonObjectBody(ctx);
            if (body == null || !(body["source"] is JsonValue sv) || !sv.TryGetValue<string>(out string source))
            {
                await WriteJsonBody(ctx, 400, BuildErrorResponse("HOST-E422_MISSING_ARGUMENT", "The request body needs a source string."));
                return;
            }
            try
            {
                Tuple<AuthoringResult, SdfDocument, ControlProjectIr> compiled = HostHmi.compileSource(source);
                ControlProjectIr ir = compiled.Item3;
                var result = new JsonObject();
                result["status"] = JsonValue.Create("OK");
                result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(source));
                result["works"] = JsonValue.Create(ir.Works.Length);
                result["scanPeriodMs"] = JsonValue.Create(ir.ScanPeriodMs);
                result["sdf"] = HostSerializers.sdfToEnrichedJsonNode(source, compiled.Item2, ir);
                await WriteJsonBody(ctx, 200, result);
            }
            catch (HostMcpSpecs.HostStaticValidationException ex)
            {
                var diags = ex.Diagnostics ?? FSharpList<Diagnostic>.Empty;
                var errors = ListModule.Filter<Diagnostic>(HostStateModule.ErrorDiagnosticPredicate2.Instance, diags);
                await WriteJsonBody(ctx, 422, new JsonObject { ["status"] = JsonValue.Create("REJECTED"), ["error"] = HostSerializers.buildStaticErrorObject(errors, diags) });
            }
            catch (Exception ex)
            {
                await WriteJsonBody(ctx, 500, BuildErrorResponse("HOST-E500_OPERATION_FAILED", ex.Message));
            }
        }

        /// <summary>
        /// POST /api/studio/aas-repo {op, source, args, connection}: one AAS repository operation
        /// on the builtin repository or the external one the connection names (private networks
        /// only for a loopback owner); the repository's (status, code, message) on failure.
        /// </summary>
        internal static async Task HandleRepoRequest(string repoRoot, HostStateModule.HostState state, HttpContext ctx)
        {
            JsonObject body = await ReadJsonObjectBody(ctx) ?? new JsonObject();
            JsonObject args = body["args"] as JsonObject ?? new JsonObject();
            string op = body["op"] is JsonValue ov && ov.TryGetValue<string>(out string opText) && !string.IsNullOrWhiteSpace(opText) ? opText
                : args["op"] is JsonValue aov && aov.TryGetValue<string>(out string argOp) ? argOp : "status";
            string source = body["source"] is JsonValue sv && sv.TryGetValue<string>(out string sourceText) ? sourceText : "";
            JsonObject connection = body["connection"] as JsonObject ?? args["connection"] as JsonObject;
            FSharpResult<JsonObject, Tuple<int, string, string>> result = HostWorkbench.BuildAndExecuteOperation(
                state.aasRepo, HostWorkbench.isLoopbackOwner(ctx), op, source, args,
                connection == null ? null : FSharpOption<JsonObject>.Some(connection), null, null, null);
            if (result.IsError)
            {
                await WriteJsonBody(ctx, result.ErrorValue.Item1, BuildErrorResponse(result.ErrorValue.Item2, result.ErrorValue.Item3));
                return;
            }
            await WriteJsonBody(ctx, 200, result.ResultValue);
        }
    }

    public static partial class HostSerializers
    {
        /// <summary>
        /// Appends one suggested tool call {tool, description, arguments} to acts and returns it,
        /// so the caller can add keys such as sourceSha256.
        /// </summary>
        internal static JsonObject BuildToolDescriptor(JsonArray acts, string tool, string description, FSharpList<Tuple<string, JsonNode>> arguments)
        {
            var args = new JsonObject();
            foreach (Tuple<string, JsonNode> arg in arguments)
            {
                args[arg.Item1] = arg.Item2;
            }
            var descriptor = new JsonObject
            {
                ["tool"] = JsonValue.Create(tool),
                ["description"] = JsonValue.Create(description),
                ["arguments"] = args
            };
            acts.Add(descriptor);
            return descriptor;
        }

        /// <summary>The melronor.artifact.export suggestion for a source (placeholder text plus its sourceSha256).</summary>
        internal static void AddArtifactExportTool(string srcSha, JsonArray acts, string description, string sourcePlaceholder)
        {
            JsonObject export = BuildToolDescriptor(acts, "melronor.artifact.export", description,
                FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("source", JsonValue.Create(sourcePlaceholder)), FSharpList<Tuple<string, JsonNode>>.Empty));
            export["sourceSha256"] = JsonValue.Create(srcSha);
        }
    }

    public static partial class HostStateModule
    {
        internal sealed partial class PackedKeyLookup
        {
            /// <summary>
            /// The open-library GLB asset of an asset type (id, gzip+base64 model, metadata) when
            /// GLB assets are preferred and the caller packed none of its own under that key.
            /// </summary>
            public override FSharpOption<Tuple<string, string, JsonObject>> Invoke(string key)
            {
                if (!preferGlb || packedKeys.Contains(key)) return null;
                FSharpOption<Tuple<byte[], JsonObject>> asset = HostLibrary.tryGetOpenAssetForBuildShow(key);
                if (asset == null) return null;
                using var output = new MemoryStream();
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal, leaveOpen: true))
                {
                    gzip.Write(asset.Value.Item1, 0, asset.Value.Item1.Length);
                }
                return FSharpOption<Tuple<string, string, JsonObject>>.Some(Tuple.Create(key, Convert.ToBase64String(output.ToArray()), asset.Value.Item2));
            }
        }
    }
}
