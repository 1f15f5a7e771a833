using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// The host state document of one guidance profile: language profile, profile, revision,
        /// and the syntax templates of that language, which are the official example sources of
        /// the language keyed by example id.
        /// </summary>
        internal static JsonObject BuildHostStateJson(HostState @this, bool wants3d, string profile, string guideLanguage)
        {
            var templates = new JsonObject();
            foreach (var kv in @this.examplesMap.OrderBy(kv => kv.Key, StringComparer.Ordinal))
            {
                if (string.Equals(languageVersionOfDslSource(kv.Value), guideLanguage, StringComparison.Ordinal))
                    templates[System.IO.Path.GetFileNameWithoutExtension(kv.Key)] = JsonValue.Create(kv.Value);
            }
            var state = new JsonObject();
            state["languageVersion"] = JsonValue.Create(guideLanguage);
            state["guidanceProfile"] = JsonValue.Create(profile);
            state["wants3d"] = JsonValue.Create(wants3d);
            state["revision"] = JsonValue.Create(@this.revision);
            state["syntaxTemplates"] = templates;
            return state;
        }

        /// <summary>
        /// The example text with its labels in English. The example files carry no English label
        /// table in this checkout, so the text is returned as read.
        /// </summary>
        internal static string LocalizeLabels(string source) => source;

        public partial class HostState
        {
            /// <summary>
            /// melronor.ai.probe: the authoring guide of a guidance profile (quick card with the
            /// syntax templates, guide, examples) and, with a source, its compile and SCAN-1
            /// verification; an intake request is checked first (its rejection is the error) and
            /// answered by the intake kit or sheet audit.
            /// </summary>
            internal JsonObject aiProbeEnvelope(string op, string reqId, FSharpOption<JsonObject> payloadOpt)
            {
                FSharpOption<JsonObject> rejection = HostIntake.probeRejection(payloadOpt);
                if (rejection != null) return operationEnvelope(op, reqId, null, rejection.Value);
                string profile = firstPayloadString(payloadOpt, "guidanceProfile", "modelTier");
                if (string.Equals(profile, "fast_lite", StringComparison.Ordinal)) profile = "compact";
                else if (string.Equals(profile, "flagship", StringComparison.Ordinal)) profile = "reasoning";
                else if (profile.Length == 0) profile = "standard";
                string sourceText = firstPayloadString(payloadOpt, "source");
                bool hasSource = sourceText.Length > 0;
                string lang = hasSource ? languageVersionOfDslSource(sourceText) : firstPayloadString(payloadOpt, "languageVersion", "guideLanguage");
                if (lang.Length == 0) lang = "ds2/v2";
                JsonObject payload = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                bool includeGuide = payload["includeGuide"] is JsonValue ig && ig.TryGetValue<bool>(out bool igv)
                    ? igv : !hasSource && !string.Equals(profile, "compact", StringComparison.Ordinal);
                bool wants3d = payload["twinBinding"] is JsonObject;

                var result = new JsonObject();
                result["guidanceProfile"] = JsonValue.Create(profile);
                result["languageVersion"] = JsonValue.Create(lang);
                string goal = firstPayloadString(payloadOpt, "goal");
                if (goal.Length > 0) result["goal"] = JsonValue.Create(goal);
                JsonObject hostStateJson = BuildHostStateJson(this, wants3d, profile, lang);
                result["quickCard"] = new JsonObject { ["syntaxTemplates"] = hostStateJson["syntaxTemplates"].DeepClone() };
                var guide = new JsonObject { ["document_id"] = JsonValue.Create(string.Equals(lang, "ds2/v1", StringComparison.Ordinal) ? "AI-KIT" : "AI-ST-KIT") };
                if (includeGuide) guide["content"] = JsonValue.Create(Serialization.ToolCatalog.Template);
                result["guide"] = guide;
                result["examples"] = HostSerializers.buildExampleDetailsArray(this.examplesMap, false, null);
                var syntaxTemplates = new Lazy<JsonObject>(() => new QuickCardSyntaxTemplates { @this = this, resultObj = result, resolvedProfile = profile, wants3d = wants3d, guideLanguage = lang }.Invoke(null));
                if (!hasSource)
                {
                    HostIntake.shapeGuideOnly(payloadOpt, profile, result, syntaxTemplates);
                    return operationEnvelope(op, reqId, result, null);
                }
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(analyzed.Item1));
                result["diagnostics"] = HostSerializers.serializeDiagnosticsArray(analyzed.Item3);
                bool runVerify = !(payload["runVerify"] is JsonValue rv && rv.TryGetValue<bool>(out bool rvv) && !rvv);
                if (runVerify)
                {
                    var verification = new JsonObject();
                    PopulateVerificationResult(this, payloadOpt, verification, null);
                    result["verification"] = verification;
                }
                FSharpOption<int> scans = payload["scans"] is JsonValue sv && sv.TryGetValue<int>(out int scansValue) ? FSharpOption<int>.Some(scansValue) : null;
                HostIntake.shapeSourceAnswer(payloadOpt, profile, result,
                    FSharpOption<HostIntake.AuditInput>.Some(new HostIntake.AuditInput(analyzed.Item1, analyzed.Item2, analyzed.Item5)),
                    HostIntake.noRoundCause("", scans), syntaxTemplates);
                return operationEnvelope(op, reqId, result, null);
            }

            /// <summary>
            /// melronor.production.manage (the settings' action) and melronor.production.status
            /// over the host's production ledger. A local caller or a verified owner may change
            /// the ledger.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> productionResult(string op, FSharpOption<JsonObject> payloadOpt, bool isRemoteHttp)
            {
                FSharpResult<JsonObject, Tuple<int, string, string>> result = HostProduction.executeOperation(this.productionLedger, this.aasRepo, this.repoRoot, !isRemoteHttp || this.verifiedOwnerOf(payloadOpt), payloadOpt,
                    string.Equals(op, "melronor.production.status", StringComparison.Ordinal) ? "status" : "manage");
                if (result.IsOk) return Ok(result.ResultValue);
                return Fail(result.ErrorValue.Item2, result.ErrorValue.Item3);
            }
        }
    }
}
