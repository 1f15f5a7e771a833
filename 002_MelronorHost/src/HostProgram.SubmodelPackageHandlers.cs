/*
 * Serves HTTP endpoints for staged AAS transactions and for a submodel v1 bundle. Each handler
 * class is an F# function object from HttpContext to Task that holds a default channel and the
 * host state. The staging handlers read a transaction id from the request and reject a blank one
 * with 400. They then ask the state's AAS repository for the stored JSON or AASX bytes and answer
 * 200 or 404. The submodel v1 handlers get a bundle from the request through ReadBundleQuery,
 * write one of its forms, and turn any failure into 422. The binder and binding classes hold their
 * arguments so that a plain Invoke method can forward to GetAasEnvironmentV3Json or to a stored
 * handler.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        // ── AAS HTTP handlers ────────────────────────────────────────────────────

        internal sealed partial class ChannelStateHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Returns the staging transaction record as JSON. A null, empty or whitespace-only id
            /// returns 400 with AAS-E400_MISSING_TX_ID before the repository is asked. An id the
            /// repository does not know returns 404 and echoes the id, so id "abc" yields "Staging
            /// transaction 'abc' not found.".
            /// </summary>
            public override Task Invoke(HttpContext ctx)
            {
                string txId = GetTransactionId(ctx);
                if (string.IsNullOrWhiteSpace(txId)) {
                    JsonObject body_1 = BuildErrorResponse("AAS-E400_MISSING_TX_ID", "Staging transaction id is required.");
                    return WriteJsonResponse(defaultChannel, state, 400, body_1.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                FSharpOption<JsonObject> value_1 = state.aasRepo.TryGetStagingTransactionJson(txId);
                // F# represents None as null, so a non-null option means the repository found the
                // transaction and Value is safe to read.
                if (value_1 != null) {
                    JsonObject json_1 = value_1.Value;
                    return WriteJsonResponse(defaultChannel, state, 200, json_1.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                JsonObject body_2 = BuildErrorResponse("AAS-E404_STAGING_TX_NOT_FOUND", "Staging transaction '" + txId + "' not found.");
                return WriteJsonResponse(defaultChannel, state, 404, body_2.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        /// <summary>
        /// Follows the same path as the transaction-state handler but returns the submodels JSON
        /// stored for the transaction. Its 400 and 404 bodies reuse the same codes and message
        /// text.
        /// </summary>
        [Serializable]
        internal sealed class StagingSubmodelsHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Stored once at construction and handed unchanged, together with state, to every
            /// response writer this handler calls.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;

            internal StagingSubmodelsHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            public override Task Invoke(HttpContext ctx)
            {
                string txId = GetTransactionId(ctx);
                if (string.IsNullOrWhiteSpace(txId)) {
                    JsonObject body_1 = BuildErrorResponse("AAS-E400_MISSING_TX_ID", "Staging transaction id is required.");
                    return WriteJsonResponse(defaultChannel, state, 400, body_1.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                FSharpOption<JsonObject> value_2 = state.aasRepo.TryGetStagingSubmodelsJson(txId);
                // A null option means no submodels are stored under this id, and that case shares
                // the missing-transaction 404 code.
                if (value_2 != null) {
                    JsonObject json_1 = value_2.Value;
                    return WriteJsonResponse(defaultChannel, state, 200, json_1.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                JsonObject body_2 = BuildErrorResponse("AAS-E404_STAGING_TX_NOT_FOUND", "Staging transaction '" + txId + "' not found.");
                return WriteJsonResponse(defaultChannel, state, 404, body_2.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        /// <summary>
        /// Returns the staged AASX package as a binary download named project.aasx, with the
        /// content type chosen from the request by ResolveAasContentType.
        /// </summary>
        [Serializable]
        internal sealed class StagingAasxHandler : FSharpFunc<HttpContext, Task>
        {
            public string defaultChannel;
            public HostStateModule.HostState state;

            internal StagingAasxHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            public override Task Invoke(HttpContext ctx)
            {
                string txId = GetTransactionId(ctx);
                if (string.IsNullOrWhiteSpace(txId)) {
                    JsonObject body_3 = BuildErrorResponse("AAS-E400_MISSING_TX_ID", "Staging transaction id is required.");
                    return WriteJsonResponse(defaultChannel, state, 400, body_3.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                // The repository returns a pair holding the stored hash text and the package
                // bytes. The hash text is placed in the header exactly as returned.
                FSharpOption<Tuple<string, byte[]>> value_4 = state.aasRepo.TryGetStagingAasxBytes(txId);
                if (value_4 != null) {
                    string sha256_1 = value_4.Value.Item1;
                    byte[] bytes_1 = value_4.Value.Item2;
                    // The header has to be set before WriteBinaryContent runs, because ASP.NET
                    // Core headers can no longer be changed once the response body has started.
                    ctx.Response.Headers["X-Content-SHA256"] = new StringValues(sha256_1);
                    return WriteBinaryContent(defaultChannel, state, true, "project.aasx", ResolveAasContentType(ctx), bytes_1, ctx);
                }
                // A missing package gets its own 404 code, AAS-E404_STAGING_AASX_NOT_FOUND, which
                // differs from the missing-transaction code the JSON handlers use.
                JsonObject body_4 = BuildErrorResponse("AAS-E404_STAGING_AASX_NOT_FOUND", "Staged AASX package for transaction '" + txId + "' not found.");
                return WriteJsonResponse(defaultChannel, state, 404, body_4.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        [Serializable]
        internal sealed partial class AuthorizedRouteHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Hold the values supplied when the route is built: the channel and state, the public
            /// origin and explicit origin list, the expected local agent token, and kind.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;
            public string publicOrigin;
            public FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public string kind;

            /// <summary>
            /// Stores each argument as given and checks none of them, so a null here stays null in
            /// the field.
            /// </summary>
            internal AuthorizedRouteHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, string kind)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
                this.kind = kind;
            }
        }

        [Serializable]
        internal sealed partial class CollectionHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Carries the same settings as the authorized route handler, except that the bool
            /// isPostCollection takes the place of kind.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;
            public string publicOrigin;
            public FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public bool isPostCollection;

            /// <summary>
            /// Stores each argument as given. The list and token are kept by reference, exactly as
            /// the caller passed them.
            /// </summary>
            internal CollectionHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
                this.isPostCollection = isPostCollection;
            }
        }

        [Serializable]
        internal sealed partial class CollectionRouteHandler2 : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Has the same field shape as CollectionHandler, and its constructor takes the same
            /// arguments in the same order.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;
            public string publicOrigin;
            public FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public bool isPostCollection;

            internal CollectionRouteHandler2(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
                this.isPostCollection = isPostCollection;
            }
        }

        // ── submodel v1 HTTP handlers ────────────────────────────────────────────

        [Serializable]
        internal sealed class SubmodelJsonHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// The channel and state are kept for the response writers and passed to
            /// ReadBundleQuery on every request.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;

            internal SubmodelJsonHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            /// <summary>
            /// ReadBundleQuery turns the request into a bundle or an error string. On success the
            /// bundle's environment JSON, already a string, is written unchanged with 200. On error
            /// the string becomes the message of a 422 body.
            /// </summary>
            public override Task Invoke(HttpContext ctx)
            {
                FSharpResult<Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle, string> tmp_68 = ReadBundleQuery(state, ctx);
                if (!tmp_68.IsError) {
                    Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle bundle_1 = tmp_68.ResultValue;
                    return WriteJsonResponse(defaultChannel, state, 200, bundle_1.EnvironmentJson, ctx);
                }
                string lookup_1 = tmp_68.ErrorValue;
                JsonObject body_1 = BuildErrorResponse("AAS-E422_SUBMODEL_V1_BUILD_FAILED", lookup_1);
                return WriteJsonResponse(defaultChannel, state, 422, body_1.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        // ── submodel v1 AASX HTTP handler ────────────────────────────────────

        [Serializable]
        internal sealed class AasxPackageHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Fixed at construction and shared by every request this handler serves.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;

            internal AasxPackageHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            /// <summary>
            /// The hash is computed on each request from the AASX bytes. SHA256 gives 32 bytes, and
            /// Convert.ToHexString renders them as 64 uppercase hex digits. ToLowerInvariant then
            /// lowercases them, so the header value is sha256: followed by 64 lowercase digits, 71
            /// characters in all.
            /// </summary>
            public override Task Invoke(HttpContext ctx)
            {
                FSharpResult<Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle, string> tmp_71 = ReadBundleQuery(state, ctx);
                if (!tmp_71.IsError) {
                    Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle bundle_1 = tmp_71.ResultValue;
                    string hash_1 = "sha256:" + Convert.ToHexString(SHA256.HashData(bundle_1.AasxBytes)).ToLowerInvariant();
                    ctx.Response.Headers["X-Content-SHA256"] = new StringValues(hash_1);
                    // The same bytes that were hashed are sent, so the header matches the body.
                    // The download name is fixed and does not depend on the query.
                    return WriteBinaryContent(defaultChannel, state, true, "project_melronor_aas_1_0.aasx", ResolveAasContentType(ctx), bundle_1.AasxBytes, ctx);
                }
                // Any failure from ReadBundleQuery, whatever its cause, is reported under the
                // single code AAS-E422_SUBMODEL_V1_BUILD_FAILED.
                string lookup_2 = tmp_71.ErrorValue;
                JsonObject body_2 = BuildErrorResponse("AAS-E422_SUBMODEL_V1_BUILD_FAILED", lookup_2);
                return WriteJsonResponse(defaultChannel, state, 422, body_2.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        [Serializable]
        internal sealed class SdfZipHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Kept for ReadBundleQuery and for the response writers.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;

            internal SdfZipHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            /// <summary>
            /// Uses the hex digest that the bundle already carries instead of hashing the zip
            /// again. It only adds the sha256: prefix, so the letter case of the digest is whatever
            /// the bundle stores.
            /// </summary>
            public override Task Invoke(HttpContext ctx)
            {
                FSharpResult<Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle, string> tmp_77 = ReadBundleQuery(state, ctx);
                if (!tmp_77.IsError) {
                    Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle bundle_3 = tmp_77.ResultValue;
                    string hash_3 = "sha256:" + bundle_3.SdfZipSha256Hex;
                    ctx.Response.Headers["X-Content-SHA256"] = new StringValues(hash_3);
                    // The content type is fixed as application/zip, unlike the AASX handlers,
                    // which resolve it from the request.
                    return WriteBinaryContent(defaultChannel, state, true, "project_melronor_aas_1_0.sdf", "application/zip", bundle_3.SdfZipBytes, ctx);
                }
                string lookup_4 = tmp_77.ErrorValue;
                JsonObject body_4 = BuildErrorResponse("AAS-E422_SUBMODEL_V1_BUILD_FAILED", lookup_4);
                return WriteJsonResponse(defaultChannel, state, 422, body_4.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        // ── submodel v1 reconstructed DS2 HTTP handler ───────────────────────────

        [Serializable]
        internal sealed class Ds2TextHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Kept for ReadBundleQuery and WriteSandboxedContent.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;

            internal Ds2TextHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            /// <summary>
            /// Writes the bundle's reconstructed text through WriteSandboxedContent under the name
            /// reconstructed.ds2. It passes false where the binary handlers pass true, and it sets
            /// no hash header.
            /// </summary>
            public override Task Invoke(HttpContext ctx)
            {
                FSharpResult<Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle, string> tmp_74 = ReadBundleQuery(state, ctx);
                if (!tmp_74.IsError) {
                    Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle bundle_2 = tmp_74.ResultValue;
                    return WriteSandboxedContent(defaultChannel, state, false, "reconstructed.ds2", bundle_2.ReconstructedDs2Text, ctx);
                }
                // The error string from ReadBundleQuery is passed through unchanged as the 422
                // message.
                string lookup_3 = tmp_74.ErrorValue;
                JsonObject body_3 = BuildErrorResponse("AAS-E422_SUBMODEL_V1_BUILD_FAILED", lookup_3);
                return WriteJsonResponse(defaultChannel, state, 422, body_3.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        // ── Route registration ───────────────────────────────────────────────────

        [Serializable]
        internal sealed class SensitiveKeysHandlerBinder
        {
            /// <summary>
            /// Holds the channel, state and set of sensitive source keys, so that every call to
            /// Invoke serves the AAS environment with the same set.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;
            public FSharpSet<string> sensitiveAasSourceKeysLower;

            public SensitiveKeysHandlerBinder(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            }

            /// <summary>
            /// Forwards directly to GetAasEnvironmentV3Json, so any response code or body comes
            /// from that method alone.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                return GetAasEnvironmentV3Json(defaultChannel, state, sensitiveAasSourceKeysLower, ctx);
            }
        }

        /// <summary>
        /// Has the same fields and forwarding as SensitiveKeysHandlerBinder, so both produce the
        /// same result for the same request.
        /// </summary>
        [Serializable]
        internal sealed class SensitiveKeysRouteBinder
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public FSharpSet<string> sensitiveAasSourceKeysLower;

            public SensitiveKeysRouteBinder(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return GetAasEnvironmentV3Json(defaultChannel, state, sensitiveAasSourceKeysLower, ctx);
            }
        }

        /// <summary>
        /// Wraps an already built JSON handler and exposes it through an ordinary Invoke method.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelV1JsonHttpBinding
        {
            public FSharpFunc<HttpContext, Task> handleSubmodelV1JsonHttp;

            public SubmodelV1JsonHttpBinding(FSharpFunc<HttpContext, Task> handleSubmodelV1JsonHttp)
            {
                this.handleSubmodelV1JsonHttp = handleSubmodelV1JsonHttp;
            }

            /// <summary>
            /// Passes the context straight through with no checks and returns the handler's task
            /// unchanged.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                return handleSubmodelV1JsonHttp.Invoke(ctx);
            }
        }

        /// <summary>
        /// Has the same shape as SubmodelV1JsonHttpBinding and holds its own reference to a JSON
        /// handler.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelV1JsonHttpRoute
        {
            public FSharpFunc<HttpContext, Task> handleSubmodelV1JsonHttp;

            public SubmodelV1JsonHttpRoute(FSharpFunc<HttpContext, Task> handleSubmodelV1JsonHttp)
            {
                this.handleSubmodelV1JsonHttp = handleSubmodelV1JsonHttp;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return handleSubmodelV1JsonHttp.Invoke(ctx);
            }
        }

        /// <summary>
        /// Wraps the AASX handler the same way, forwarding each call to it without changing the
        /// context or the returned task.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelV1AasxHttpBinding
        {
            public FSharpFunc<HttpContext, Task> handleSubmodelV1AasxHttp;

            public SubmodelV1AasxHttpBinding(FSharpFunc<HttpContext, Task> handleSubmodelV1AasxHttp)
            {
                this.handleSubmodelV1AasxHttp = handleSubmodelV1AasxHttp;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return handleSubmodelV1AasxHttp.Invoke(ctx);
            }
        }
    }
}
