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
                    return this.recordAudit(trimmedOp, reqId, run.Invoke(payloadOpt));
                }
                catch (HostMcpSpecs.HostStaticValidationException ex)
                {
                    var diags = ex.Diagnostics ?? FSharpList<Diagnostic>.Empty;
                    var errors = ListModule.Filter<Diagnostic>(ErrorDiagnosticPredicate2.Instance, diags);
                    return operationEnvelope(trimmedOp, reqId, null, HostSerializers.buildStaticErrorObject(errors, diags));
                }
                catch (RunInputRejected ex)
                {
                    return this.recordAudit(trimmedOp, reqId, operationEnvelope(trimmedOp, reqId, null, ex.Detail.DeepClone().AsObject()));
                }
                catch (GuardInputUnavailableException ex)
                {
                    return this.recordAudit(trimmedOp, reqId, operationEnvelope(trimmedOp, reqId, null, this.buildGuardUnavailableError(ex)));
                }
                catch (Ds2SyntaxException ex) when (ex.code != null)
                {
                    var err = new JsonObject();
                    err["code"] = JsonValue.Create(ex.code);
                    err["message"] = JsonValue.Create(ex.message);
                    return this.recordAudit(trimmedOp, reqId, operationEnvelope(trimmedOp, reqId, null, err));
                }
                catch (HostHmi.Unsupported ex)
                {
                    var err = new JsonObject { ["code"] = ex.code, ["message"] = ex.detail };
                    return this.recordAudit(trimmedOp, reqId, operationEnvelope(trimmedOp, reqId, null, err));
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
                        return resultEnvelope(op, reqId, this.verifyResult(op, payloadOpt));
                    case "melronor.examples.list":
                        return resultEnvelope(op, reqId, this.examplesListResult(payloadOpt));
                    case "melronor.examples.get":
                        return resultEnvelope(op, reqId, this.examplesGetResult(payloadOpt));
                    case "melronor.scene.build_show_demo":
                        return resultEnvelope(op, reqId, this.buildShowDemoResult(payloadOpt));
                    case "melronor.artifact.export":
                        return resultEnvelope(op, reqId, this.maybeAsync(op, payloadOpt, () => this.artifactExportResult(payloadOpt)));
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
                        string priorRevision = this.revision;
                        var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, !isRemoteHttp && payloadBool(payloadOpt, "activate", true));
                        string source = analyzed.Item1;
                        SdfDocument sdf = analyzed.Item2;
                        ControlProjectIr ir = analyzed.Item5;
                        var result = new JsonObject();
                        result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(source));
                        result["works"] = JsonValue.Create(ir.Works.Length);
                        result["scanPeriodMs"] = JsonValue.Create(ir.ScanPeriodMs);
                        result["diagnostics"] = HostSerializers.serializeDiagnosticsArray(analyzed.Item3);
                        string view = this.getViewMode(payloadOpt, "full");
                        if (string.Equals(view, "delta", StringComparison.Ordinal))
                            AddDeltaSection(result, source, revisionIdOf(source, sdf, ir), FSharpOption<Tuple<string, FSharpOption<Tuple<string, string, bool, bool>>>>.Some(Tuple.Create(priorRevision, this.tryResolveRevisionSource(priorRevision))), ir, null);
                        else if (!string.Equals(view, "summary", StringComparison.Ordinal))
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
                    case "melronor.project.patch":
                    case "melronor.model.adopt":
                        return resultEnvelope(op, reqId, this.projectPatchResult(op, payloadOpt));
                    case "melronor.project.commit":
                    case "melronor.model.accept":
                        return resultEnvelope(op, reqId, this.projectCommitResult(op, payloadOpt));
                    case "melronor.project.reset":
                        return resultEnvelope(op, reqId, this.projectResetResult(payloadOpt));
                    case "melronor.propose":
                    case "melronor.agent.plan":
                        return resultEnvelope(op, reqId, this.proposeResult(op, payloadOpt));
                    case "melronor.model.propose":
                        return resultEnvelope(op, reqId, this.modelProposeResult(op, payloadOpt));
                    case "melronor.agent.apply":
                        return resultEnvelope(op, reqId, this.agentApplyResult(op, payloadOpt));
                    case "melronor.work.inspect":
                    case "melronor.model.inspect":
                        return resultEnvelope(op, reqId, this.workInspectResult(payloadOpt));
                    case "melronor.flow.layout":
                        return resultEnvelope(op, reqId, this.flowLayoutResult(payloadOpt));
                    case "melronor.catalog.lookup":
                    case "melronor.catalog.list":
                        return resultEnvelope(op, reqId, this.catalogLookupResult(payloadOpt));
                    case "melronor.scene.catalog":
                        return resultEnvelope(op, reqId, this.sceneCatalogResult(payloadOpt));
                    case "melronor.scene.layout":
                        return resultEnvelope(op, reqId, this.sceneLayoutResult(payloadOpt));
                    case "melronor.scene.render":
                    case "melronor.scene.inspect":
                        return resultEnvelope(op, reqId, this.sceneRenderResult(payloadOpt));
                    case "melronor.sim.step":
                        return resultEnvelope(op, reqId, this.simStepResult(op, payloadOpt));
                    case "melronor.run.create":
                    case "melronor.run.command":
                        return resultEnvelope(op, reqId, this.withIdempotencyKey(op, payloadOpt, () => this.simStepResult(op, payloadOpt)));
                    case "melronor.sim.reset":
                        return resultEnvelope(op, reqId, this.simResetResult(payloadOpt));
                    case "melronor.run.get":
                        return resultEnvelope(op, reqId, this.runGetResult(payloadOpt));
                    case "melronor.trace.read":
                        return resultEnvelope(op, reqId, this.traceReadResult(payloadOpt));
                    case "melronor.job.get":
                    case "melronor.job.status":
                        return resultEnvelope(op, reqId, this.jobStatusResult(op, payloadOpt));
                    case "melronor.job.cancel":
                        return resultEnvelope(op, reqId, this.withIdempotencyKey(op, payloadOpt, () => this.jobCancelResult(payloadOpt)));
                    case "melronor.job.resume":
                        return resultEnvelope(op, reqId, this.withIdempotencyKey(op, payloadOpt, () => this.jobResumeResult(payloadOpt)));
                    case "melronor.plan.invoke":
                        return resultEnvelope(op, reqId, this.withIdempotencyKey(op, payloadOpt, () => this.maybeAsync(op, payloadOpt, () => this.planInvokeResult(payloadOpt))));
                    case "melronor.service.run":
                    case "melronor.report.generate":
                        return resultEnvelope(op, reqId, this.maybeAsync(op, payloadOpt, () => this.reportGenerateResult(payloadOpt)));
                    case "melronor.optimize.propose":
                        return resultEnvelope(op, reqId, this.maybeAsync(op, payloadOpt, () => this.optimizeProposeResult(payloadOpt)));
                    case "melronor.audit.query":
                        return resultEnvelope(op, reqId, this.auditQueryResult(payloadOpt));
                    case "melronor.telemetry.subscribe":
                        return resultEnvelope(op, reqId, this.telemetrySubscribeResult(payloadOpt));
                    case "melronor.evdaza.production":
                        return resultEnvelope(op, reqId, this.productionResult(op, payloadOpt, isRemoteHttp));
                    case "melronor.evdaza.capabilities":
                    case "melronor.evdaza.dataset":
                    case "melronor.evdaza.source":
                    case "melronor.evdaza.logic":
                    case "melronor.evdaza.state":
                    case "melronor.evdaza.hypothesis":
                    case "melronor.evdaza.evidence":
                    case "melronor.evdaza.session":
                    case "melronor.evdaza.binding":
                    case "melronor.evdaza.trace":
                    case "melronor.evdaza.omega":
                    case "melronor.evdaza.compare":
                    case "melronor.evdaza.flow":
                    case "melronor.evdaza.artifact":
                    case "melronor.evdaza.run":
                    case "melronor.evdaza.acceptance":
                        return this.evdazaRecoveryEnvelope(op, reqId, payloadOpt);
                    case "melronor.evdaza.preselect":
                    case "melronor.import.lift":
                    case "melronor.model.import":
                        return resultEnvelope(op, reqId, this.evdazaPreselectResult(payloadOpt));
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
