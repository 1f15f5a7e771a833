using System;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>
            /// The shared tool response envelope: protocol, request id, operation, status (OK or
            /// REJECTED), workspace revision, and the result or error payload.
            /// </summary>
            internal JsonObject operationEnvelope(string op, string reqId, JsonObject resultObj, JsonObject errorObj)
            {
                var env = new JsonObject();
                env["protocol"] = JsonValue.Create("MELRONOR-MCP/1.0");
                env["request_id"] = JsonValue.Create(reqId);
                env["operation"] = JsonValue.Create(op);
                env["status"] = JsonValue.Create(errorObj == null ? "OK" : "REJECTED");
                env["revision"] = JsonValue.Create(this.revision);
                if (resultObj != null) env["result"] = resultObj;
                if (errorObj != null) env["error"] = errorObj;
                return env;
            }

            /// <summary>
            /// Runs one tool operation for a caller. Remote callers that are not verified owners
            /// are refused operations that need the owner (PRIVACY-E403). Any failure of the
            /// operation comes back as a REJECTED envelope, never as an exception.
            /// </summary>
            public JsonObject DispatchOperationWithContext(string op, FSharpOption<JsonObject> payloadOpt, string reqId, bool isRemoteHttp, bool fromHostApi)
            {
                string trimmedOp = (op ?? "").Trim();
                bool owner = this.verifiedOwnerOf(payloadOpt);
                if (isRemoteHttp && !owner && HostPrivacy.RequiresOwnerForOp(payloadOpt, owner, trimmedOp, null))
                {
                    var denied = new JsonObject();
                    denied["code"] = JsonValue.Create("PRIVACY-E403_CLIENT_EXECUTION_REQUIRED");
                    denied["message"] = JsonValue.Create($"Operation '{trimmedOp}' is not available to remote callers without verified owner credentials.");
                    return operationEnvelope(trimmedOp, reqId, null, denied);
                }
                var run = new DispatchClosure { @this = this, op = trimmedOp, reqId = reqId, isRemoteHttp = isRemoteHttp, fromHostApi = fromHostApi };
                try
                {
                    return run.Invoke(payloadOpt);
                }
                catch (HostMcpSpecs.HostStaticValidationException ex)
                {
                    var diags = ex.Diagnostics ?? FSharpList<Diagnostic>.Empty;
                    var errors = ListModule.Filter<Diagnostic>(ErrorDiagnosticPredicate2.Instance, diags);
                    return operationEnvelope(trimmedOp, reqId, null, HostSerializers.buildStaticErrorObject(errors, diags));
                }
                catch (Exception ex)
                {
                    var err = new JsonObject();
                    err["code"] = JsonValue.Create("HOST-E500_OPERATION_FAILED");
                    err["message"] = JsonValue.Create(ex.Message);
                    return operationEnvelope(trimmedOp, reqId, null, err);
                }
            }

            /// <summary>
            /// The tool dispatcher proper. An operation it does not know is answered with
            /// HOST-E404_UNKNOWN_OPERATION.
            /// </summary>
            internal JsonObject DispatchOperationUnsafe(string op, FSharpOption<JsonObject> payloadOpt, string reqId, bool isRemoteHttp, bool fromHostApi)
            {
                switch (op)
                {
                    case "melronor.ping":
                    {
                        var result = new JsonObject();
                        result["pong"] = JsonValue.Create(true);
                        result["version"] = JsonValue.Create(this.hostProductVersion);
                        result["utc"] = JsonValue.Create(DateTimeOffset.UtcNow.ToString("o"));
                        return operationEnvelope(op, reqId, result, null);
                    }
                    case "melronor.compile":
                    {
                        var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, !isRemoteHttp);
                        string source = analyzed.Item1;
                        SdfDocument sdf = analyzed.Item2;
                        ControlProjectIr ir = analyzed.Item5;
                        var result = new JsonObject();
                        result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(source));
                        result["works"] = JsonValue.Create(ir.Works.Length);
                        result["scanPeriodMs"] = JsonValue.Create(ir.ScanPeriodMs);
                        result["diagnostics"] = HostSerializers.serializeDiagnosticsArray(analyzed.Item3);
                        result["sdf"] = HostSerializers.sdfToEnrichedJsonNode(source, sdf, ir);
                        return operationEnvelope(op, reqId, result, null);
                    }
                    default:
                    {
                        var err = new JsonObject();
                        err["code"] = JsonValue.Create("HOST-E404_UNKNOWN_OPERATION");
                        err["message"] = JsonValue.Create($"Unknown operation: {op}");
                        return operationEnvelope(op, reqId, null, err);
                    }
                }
            }
        }
    }
}
