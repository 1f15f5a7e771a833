using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The EVDAZA tools: the recovery families answered by the recovery worker, and the import
    // tools (melronor.model.import, melronor.import.lift, melronor.evdaza.preselect) answered by
    // the one-shot preselect sidecar.
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>
            /// One recovery family tool: its arguments go to the recovery worker, whose answer is
            /// the result (the contract's ToolSuccess, or its ToolError with status REJECTED).
            /// </summary>
            internal JsonObject evdazaRecoveryEnvelope(string op, string reqId, FSharpOption<JsonObject> payloadOpt)
            {
                JsonObject answer = this.recovery.Invoke(op, payloadOpt == null ? new JsonObject() : payloadOpt.Value);
                JsonObject env = operationEnvelope(op, reqId, answer, null);
                if (answer["kind"] is JsonValue kind && kind.TryGetValue<string>(out string k) && string.Equals(k, "ERROR", StringComparison.Ordinal))
                    env["status"] = JsonValue.Create("REJECTED");
                return env;
            }

            /// <summary>
            /// The import tools: the request's trace, tags and coil rungs through the preselect
            /// sidecar; with none of them, the sidecar's own run (kept for a minute when it
            /// completes).
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> evdazaPreselectResult(FSharpOption<JsonObject> payloadOpt)
            {
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                static FSharpOption<string> TextOrJson(JsonObject o, string textKey, string jsonKey)
                {
                    if (o[textKey] is JsonValue v && v.TryGetValue<string>(out string text))
                        return FSharpOption<string>.Some(text);
                    if (jsonKey != null && o[jsonKey] is JsonNode n)
                        return FSharpOption<string>.Some(n.ToJsonString());
                    return null;
                }
                FSharpOption<string> trace = TextOrJson(p, "traceJson", null);
                FSharpOption<string> tags = TextOrJson(p, "tagsJson", "tags");
                FSharpOption<string> coilRungs = TextOrJson(p, "coilRungsJson", "coilRungs");
                string json = trace == null && tags == null && coilRungs == null
                    ? HostSerializers.invokePythonEvdazaSidecar(this.repoRoot)
                    : HostSerializers.invokePythonEvdazaSidecarWithAllInputs(this.repoRoot, trace, tags, coilRungs, null);
                return Ok(JsonNode.Parse(json).AsObject());
            }
        }
    }
}
