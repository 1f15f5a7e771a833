using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
    // The concept-description collection read of the AAS Part 2 routes.
    public static partial class HostProgram
    {
        /// <summary>GET .../concept-descriptions: the repository's concept descriptions, paged by limit and cursor.</summary>
        internal static Task ListConceptDescriptions(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
        {
            var options = ParseQueryOptions(state, ctx, false, false);
            if (options.IsError)
            {
                return WriteJsonResponse(defaultChannel, state, 400, BuildErrorResponse(options.ErrorValue.Item1, options.ErrorValue.Item2).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            var items = new System.Collections.Generic.List<JsonNode>();
            if (state.GetPart2ConceptDescriptionsJson()["result"] is JsonArray cds)
            {
                foreach (JsonNode cd in cds) items.Add(cd?.DeepClone());
            }
            JsonObject page = BuildPagedResult(options.ResultValue.Item1, options.ResultValue.Item2, ListModule.OfSeq(items));
            return WriteJsonResponse(defaultChannel, state, 200, page.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
    }
}
