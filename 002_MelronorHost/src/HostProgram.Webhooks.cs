using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Melronor.Host
{
    // The studio webhook event endpoints (HostProgram.StudioWebhooks: WebhookEndpointBinding and
    // WebhookRequestHandler over the shared queue and lock) that no file held (002-start).
    public static partial class HostProgram
    {
        /// <summary>
        /// POST of one studio webhook event: a JSON object, queued with its receipt time; 202 with
        /// the queue length, 400 HOST-E400_INVALID_JSON for anything else.
        /// </summary>
        internal static async Task HandleStudioWebhookEventsPost(string defaultChannel, HostStateModule.HostState state, List<JsonNode> webhookQueue, object webhookLock, HttpContext ctx)
        {
            string body;
            using (var reader = new System.IO.StreamReader(ctx.Request.Body))
            {
                body = await reader.ReadToEndAsync();
            }
            JsonObject evt;
            try
            {
                evt = JsonNode.Parse(body) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                evt = null;
            }
            if (evt == null)
            {
                await WriteJsonResponse(defaultChannel, state, 400, BuildErrorResponse("HOST-E400_INVALID_JSON", "A webhook event must be a JSON object.").ToJsonString(HostSerializers.jsonOptions), ctx);
                return;
            }
            evt["receivedAt"] = JsonValue.Create(DateTimeOffset.UtcNow.ToString("o"));
            int queued;
            lock (webhookLock)
            {
                webhookQueue.Add(evt);
                queued = webhookQueue.Count;
            }
            var answer = new JsonObject { ["accepted"] = JsonValue.Create(true), ["queued"] = JsonValue.Create(queued) };
            await WriteJsonResponse(defaultChannel, state, 202, answer.ToJsonString(HostSerializers.jsonOptions), ctx);
        }

        internal sealed partial class WebhookRequestHandler
        {
            /// <summary>GET of the queued studio webhook events, oldest first.</summary>
            public override Task Invoke(HttpContext ctx)
            {
                var events = new JsonArray();
                lock (webhookLock)
                {
                    foreach (JsonNode evt in webhookQueue) events.Add(evt?.DeepClone());
                }
                var answer = new JsonObject { ["count"] = JsonValue.Create(events.Count), ["events"] = events };
                return WriteJsonResponse(defaultChannel, state, 200, answer.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }
    }
}
