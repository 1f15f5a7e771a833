using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The host request API (POST /api/host): the handler ChannelRequestHandler3 stands for and
    // the envelope form of its answers, which HandleRequestBody/ResolveEnvelope (HostProgram.12,
    // Part11) lead to and no file held (002-start).
    public static partial class HostProgram
    {
        /// <summary>
        /// An operation answer in the host request envelope: protocol urn:melronor:mcp:host:1.0,
        /// kind response, the request id, operation and channel of the request, and its target
        /// (project scope by default) and async flag; status, result and error stay as they are.
        /// </summary>
        internal static JsonObject ToHostEnvelope(HostStateModule.HostState state, FSharpSet<string> canonicalDiagCategories, FSharpFunc<JsonNode, FSharpFunc<FSharpList<string>, bool>> hasJsonDotPath, FSharpSet<string> canonicalSummaryHeavyKeys, string operation, string requestId, FSharpOption<JsonObject> targetOption, bool asyncEnvelope, JsonObject response, Unit unitVar)
        {
            JsonObject env = response.DeepClone().AsObject();
            env["protocol"] = JsonValue.Create("urn:melronor:mcp:host:1.0");
            env["kind"] = JsonValue.Create("response");
            env["request_id"] = JsonValue.Create(requestId);
            env["operation"] = JsonValue.Create(operation);
            env["target"] = BuildTargetNode(targetOption);
            if (asyncEnvelope)
            {
                env["async"] = JsonValue.Create(true);
            }
            return env;
        }

        internal sealed partial class ChannelRequestHandler3
        {
            /// <summary>
            /// Reads the request (at most 32 MiB), answers a refused one at once, and otherwise
            /// runs the operation under the caller's auth token and peer; an envelope-mode request
            /// gets its answer in the host envelope, a requested fields list projects the result.
            /// </summary>
            public override async Task Invoke(HttpContext ctx)
            {
                FSharpResult<string, string> bodyRes = await ReadRequestTextAsync(ctx, 33554432, ctx.RequestAborted);
                var choice = HandleRequestBody(state, canonicalDiagCategories, hasJsonDotPath, canonicalSummaryHeavyKeys, Channel, ctx, bodyRes);
                JsonObject answer;
                if (choice.IsChoice1Of2)
                {
                    answer = ((FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>>.Choice1Of2)choice).Item.Item1;
                }
                else
                {
                    var request = ((FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>>.Choice2Of2)choice).Item;
                    string op = request.Item1;
                    string reqId = request.Item3;
                    JsonObject response = new AuthTokenDispatchThunk(state, ctx, reqId, request.Item2, request.Rest.Item1, op).Invoke();
                    var viewOptions = request.Rest.Item2;
                    if (viewOptions != null && viewOptions.Value.Item2 != null && !viewOptions.Value.Item2.Value.IsEmpty && response["result"] is JsonObject result)
                    {
                        response["result"] = state.projectJsonObjectByDotPaths(result, viewOptions.Value.Item2.Value);
                    }
                    answer = request.Item6
                        ? ToHostEnvelope(state, canonicalDiagCategories, hasJsonDotPath, canonicalSummaryHeavyKeys, op, reqId, request.Item5, request.Item7, response, null)
                        : response;
                }
                await CreateChannelJsonHandler(state, ctx).Invoke(Channel).Invoke(answer);
            }
        }
    }
}
