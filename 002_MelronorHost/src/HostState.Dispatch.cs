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
            /// REJECTED), workspace revision, spec version, and the result or error payload.
            /// </summary>
            internal JsonObject operationEnvelope(string op, string reqId, JsonObject resultObj, JsonObject errorObj)
            {
                var env = new JsonObject();
                env["protocol"] = JsonValue.Create("MELRONOR-MCP/1.0");
                env["request_id"] = JsonValue.Create(reqId);
                env["operation"] = JsonValue.Create(op);
                env["status"] = JsonValue.Create(errorObj == null ? "OK" : "REJECTED");
                env["revision"] = JsonValue.Create(this.revision);
                // A result that names its DS2 language profile also names the matching spec
                // version on the envelope (docs_read of a v2 document answers DS2-SPEC-V2.0).
                if (resultObj != null && resultObj["languageVersion"] is JsonValue lv && lv.TryGetValue<string>(out string langVer))
                    env["specVersion"] = JsonValue.Create(specVersionOfLanguage(langVer));
                if (resultObj != null) env["result"] = resultObj;
                if (errorObj != null) env["error"] = errorObj;
                return env;
            }

            /// <summary>
            /// Wraps a handler's result: Ok becomes the result payload, Error (code, message) the
            /// REJECTED error.
            /// </summary>
            internal JsonObject resultEnvelope(string op, string reqId, FSharpResult<JsonObject, Tuple<string, string>> result)
            {
                if (result.IsOk) return operationEnvelope(op, reqId, result.ResultValue, null);
                var err = new JsonObject();
                err["code"] = JsonValue.Create(result.ErrorValue.Item1);
                err["message"] = JsonValue.Create(result.ErrorValue.Item2);
                return operationEnvelope(op, reqId, null, err);
            }

            /// <summary>The first of the given payload keys holding a non-blank string, trimmed; "" when none does.</summary>
            internal static string firstPayloadString(FSharpOption<JsonObject> payloadOpt, params string[] keys)
            {
                foreach (var key in keys)
                {
                    var value = HostMcpSpecs.GetTrimmedStringOrEmpty(payloadOpt, key);
                    if (value.Length > 0) return value;
                }
                return "";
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
                    case "melronor.capabilities.get":
                        return operationEnvelope(op, reqId, this.pingResult(payloadOpt), null);
                    case "melronor.start":
                        return resultEnvelope(op, reqId, this.startResult(payloadOpt));
                    case "melronor.project.get":
                    case "melronor.project.inspect":
                    case "melronor.model.get":
                        return resultEnvelope(op, reqId, this.projectResult(payloadOpt));
                    case "melronor.lint":
                    case "melronor.validate":
                    case "melronor.model.validate":
                        return resultEnvelope(op, reqId, this.lintResult(payloadOpt));
                    case "melronor.format":
                        return resultEnvelope(op, reqId, this.formatResult(payloadOpt));
                    case "melronor.project.migrate":
                    case "melronor.migrate":
                        return resultEnvelope(op, reqId, this.migrateResult(payloadOpt));
                    case "melronor.verify.run":
                    case "melronor.verify.status":
                        return resultEnvelope(op, reqId, this.verifyResult(payloadOpt));
                    case "melronor.examples.list":
                        return resultEnvelope(op, reqId, this.examplesListResult(payloadOpt));
                    case "melronor.examples.get":
                        return resultEnvelope(op, reqId, this.examplesGetResult(payloadOpt));
                    case "melronor.scene.build_show_demo":
                        return resultEnvelope(op, reqId, this.buildShowDemoResult(payloadOpt));
                    case "melronor.artifact.export":
                        return resultEnvelope(op, reqId, this.artifactExportResult(payloadOpt));
                    case "melronor.artifact.get":
                        return resultEnvelope(op, reqId, this.artifactGetResult(payloadOpt, isRemoteHttp));
                    case "melronor.artifact.publish_link":
                        return resultEnvelope(op, reqId, this.publishLinkResult(payloadOpt));
                    case "melronor.artifact.revoke_link":
                        return resultEnvelope(op, reqId, this.revokeLinkResult(payloadOpt));
                    case "melronor.library.get":
                    case "lib3d.assets.get":
                        return resultEnvelope(op, reqId, this.libraryGetResult(payloadOpt));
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
                    case "docs_search":
                    case "melronor.docs.search":
                    {
                        var p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                        return resultEnvelope(op, reqId, this.SearchDocsJsonForScope(
                            isRemoteHttp,
                            firstPayloadString(payloadOpt, "query", "q", "keyword", "search", "text", "term", "queryStr"),
                            firstPayloadString(payloadOpt, "version"),
                            firstPayloadString(payloadOpt, "category"),
                            ReadIntOrDefault(p, "limit", 15)));
                    }
                    case "docs_read":
                    case "melronor.docs.read":
                        return resultEnvelope(op, reqId, this.ReadDocJsonForScope(
                            isRemoteHttp,
                            firstPayloadString(payloadOpt, "document_id", "documentId", "docId", "name", "id", "document", "doc_id", "path", "file", "title"),
                            firstPayloadString(payloadOpt, "section", "sec", "heading", "anchor", "section_id", "sectionId"),
                            firstPayloadString(payloadOpt, "version", "ver", "targetVersion", "specVersion")));
                    case "melronor.library.search":
                    case "lib3d.assets.search":
                        return resultEnvelope(op, reqId, HostLibrary.mcpSearch(payloadOpt));
                    case "melronor.library.download":
                    case "lib3d.assets.download_info":
                        return resultEnvelope(op, reqId, HostLibrary.mcpDownload(payloadOpt));
                    case "melronor.plc.formats":
                    case "melronor.plc.analyze":
                    case "melronor.plc.convert":
                        return resultEnvelope(op, reqId, HostPlcReverse.executeMcpOperation(op, !isRemoteHttp, null, payloadOpt));
                    case "melronor.scene.from_photo":
                    case "melronor.scene.from_drawing":
                        return resultEnvelope(op, reqId, HostSceneFromMedia.executeMcpOperation(op, !isRemoteHttp, new PayloadSceneBuilder { @this = this }, payloadOpt));
                    case "melronor.ai.probe":
                        return this.aiProbeEnvelope(op, reqId, payloadOpt);
                    case "melronor.production.manage":
                    case "melronor.production.status":
                        return resultEnvelope(op, reqId, this.productionResult(op, payloadOpt, isRemoteHttp));
                    case "melronor.capability_fixture.catalog":
                    case "melronor.capability_fixture.check":
                    case "melronor.private_preview.catalog":
                    case "melronor.private_preview.chunk":
                        return resultEnvelope(op, reqId, HostCapabilityFixture.dispatch(this.repoRoot, op, payloadOpt));
                    // issue 29
                    case "melronor.aas.sync":
                    case "melronor.aas.promote":
                        return resultEnvelope(op, reqId, this.aasSyncResult(op, payloadOpt, isRemoteHttp));
                    case "melronor.plc.connect":
                        return resultEnvelope(op, reqId, this.plcConnectResult(payloadOpt));
                    case "melronor.plc.read":
                        return resultEnvelope(op, reqId, this.plcReadResult(payloadOpt));
                    case "melronor.plc.write":
                        return resultEnvelope(op, reqId, this.plcWriteResult(payloadOpt));
                    case "melronor.plc.deploy":
                        return resultEnvelope(op, reqId, this.plcDeployResult(payloadOpt, isRemoteHttp));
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
