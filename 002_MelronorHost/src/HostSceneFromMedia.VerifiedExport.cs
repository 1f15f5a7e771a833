/*
 * Turns DS2 source text into a synthesized scene JSON object, or a (code, message) error pair.
 * compileVerifyAndExport parses the source and stops at the first diagnostic kept by
 * DiagnosticFilter. ExportWithVerification lowers the document to IR and, unless disabled, runs an
 * IR/ST equivalence check. It then collects exporter options from the request object p and calls
 * the supplied buildShowExporter. On success BuildResultJson merges selected fields of the
 * exporter's result with fixed status fields, the verification summary and the caller's extra
 * metadata.
 */
namespace Melronor.Host
{
    using System;
    using System.Text;
    using System.Text.Json.Nodes;

    using Melronor.Core;
    using Melronor.Ir;
    using Melronor.Runtime;

    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    /// <summary>F# module <c>HostSceneFromMedia</c>.</summary>
    public static partial class HostSceneFromMedia
    {
        /// <summary>
        /// Reads matchValue.ResultValue without checking the tag, so callers must pass an Ok
        /// result; ExportWithVerification returns exporter errors before calling this.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<string, string>> BuildResultJson(string sourceKind, JsonObject p, string ds2Source, JsonObject twinBinding, JsonObject intakeSheet, JsonArray layoutAudit, FSharpList<Tuple<string, JsonNode>> extraMetaPairs, FSharpOption<VerificationReport> verResultOpt, FSharpResult<JsonObject, Tuple<string, string>> matchValue, Unit unitVar)
        {
            FSharpResult<JsonObject, Tuple<string, string>> matchValue_1 = matchValue;
            JsonObject a = matchValue_1.ResultValue;
            // Keys are set in a fixed order, and extraMetaPairs is applied last. Any of these
            // keys, such as "mode", can therefore be replaced by the caller's metadata.
            JsonObject scene = new JsonObject(default(JsonNodeOptions?));
            string arg00_ = "ok";
            JsonNode arg20_ = JsonValue.Create(true, default(JsonNodeOptions?));
            scene[arg00_] = arg20_;
            JsonObject scene_1 = scene;
            string arg00_1 = "mode";
            JsonNode arg20_1 = JsonValue.Create("synthesized", default(JsonNodeOptions?));
            scene_1[arg00_1] = arg20_1;
            JsonObject scene_2 = scene;
            string arg00_2 = "sourceKind";
            JsonNode arg20_2 = JsonValue.Create(sourceKind, default(JsonNodeOptions?));
            scene_2[arg00_2] = arg20_2;
            JsonObject scene_3 = scene;
            string arg00_3 = "source";
            JsonNode arg20_3 = JsonValue.Create(ds2Source, default(JsonNodeOptions?));
            scene_3[arg00_3] = arg20_3;
            JsonObject scene_4 = scene;
            string arg00_4 = "languageVersion";
            JsonNode arg20_4 = JsonValue.Create("ds2/v2", default(JsonNodeOptions?));
            scene_4[arg00_4] = arg20_4;
            JsonObject scene_5 = scene;
            string arg00_5 = "specVersion";
            JsonNode arg20_5 = JsonValue.Create("DS2-SPEC-V2.0", default(JsonNodeOptions?));
            scene_5[arg00_5] = arg20_5;
            JsonObject scene_6 = scene;
            string arg00_6 = "scope";
            JsonNode arg20_6 = JsonValue.Create("DISPLAY_PREVIEW", default(JsonNodeOptions?));
            scene_6[arg00_6] = arg20_6;
            JsonObject scene_7 = scene;
            string arg00_7 = "offlineValidation";
            JsonNode arg20_7 = JsonValue.Create("GENERATED_BROWSER_EXECUTION_NOT_RUN", default(JsonNodeOptions?));
            scene_7[arg00_7] = arg20_7;
            JsonObject scene_8 = scene;
            string arg00_8 = "vendorIdeImport";
            JsonNode arg20_8 = JsonValue.Create("NOT_RUN", default(JsonNodeOptions?));
            scene_8[arg00_8] = arg20_8;
            JsonObject scene_9 = scene;
            string arg00_9 = "physicalAcceptance";
            JsonNode arg20_9 = JsonValue.Create("NOT_RUN", default(JsonNodeOptions?));
            scene_9[arg00_9] = arg20_9;
            JsonObject scene_10 = scene;
            string arg00_10 = "sourceSha256";
            // The JsonObject indexer gives null both for a missing key and for a JSON null value.
            // In either case the digest is computed from ds2Source instead of copied.
            JsonNode matchValue_2 = ((JsonNode)a)["sourceSha256"];
            int tag_ = (object)matchValue_2 == null ? 1 : 0;
            JsonNode arg20_10;
            if (tag_ != 0)
            {
                // The digest is the lowercase hex SHA-256 of the bytes Utf8Encoding produces for
                // ds2Source, with a "sha256:" prefix, giving "sha256:" followed by 64 hex
                // characters.
                string hex = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Utf8Encoding.GetBytes(ds2Source))).ToLowerInvariant();
                arg20_10 = JsonValue.Create(string.Concat("sha256:", hex), default(JsonNodeOptions?));
            }
            else
            {
                // Deep clones are needed because a JsonNode can have only one parent. The
                // exporter's object a still owns the original, so attaching it directly would
                // throw.
                arg20_10 = ((JsonNode)a)["sourceSha256"].DeepClone();
            }

            scene_10[arg00_10] = arg20_10;
            // sealDigest, buildCommit, resourceUri and buildShowSummary are copied only when
            // present and non-null; otherwise the key is left out of the scene.
            JsonNode matchValue_3 = ((JsonNode)a)["sealDigest"];
            int tag__ = (object)matchValue_3 == null ? 1 : 0;
            if (tag__ != 0)
            {
            }
            else
            {
                ((JsonNode)scene)["sealDigest"] = ((JsonNode)a)["sealDigest"].DeepClone();
            }

            JsonNode matchValue_4 = ((JsonNode)a)["buildCommit"];
            int tag__1 = (object)matchValue_4 == null ? 1 : 0;
            if (tag__1 != 0)
            {
            }
            else
            {
                ((JsonNode)scene)["buildCommit"] = ((JsonNode)a)["buildCommit"].DeepClone();
            }

            JsonNode matchValue_5 = ((JsonNode)a)["resourceUri"];
            int tag__2 = (object)matchValue_5 == null ? 1 : 0;
            if (tag__2 != 0)
            {
            }
            else
            {
                ((JsonNode)scene)["resourceUri"] = ((JsonNode)a)["resourceUri"].DeepClone();
            }

            ((JsonNode)scene)["artifacts"] = ((JsonNode)a)["artifacts"].DeepClone();
            JsonNode matchValue_6 = ((JsonNode)a)["buildShowSummary"];
            int tag__3 = (object)matchValue_6 == null ? 1 : 0;
            if (tag__3 != 0)
            {
            }
            else
            {
                ((JsonNode)scene)["buildShowSummary"] = ((JsonNode)a)["buildShowSummary"].DeepClone();
            }

            // The verification block appears only when ExportWithVerification actually ran the
            // check (runVerify not false).
            if (verResultOpt != null)
            {
                FSharpOption<VerificationReport> matchValue_7 = verResultOpt;
                VerificationReport values = matchValue_7.Value;
                string arg00_11 = "verification";
                // killRate is rounded to four decimals with Math.Round's default to-even midpoint
                // rule, so 0.876543 becomes 0.8765.
                JsonObject arg10_1 = jObj(ListModule.OfArray(new Tuple<string, JsonNode>[] { new Tuple<string, JsonNode>("evidenceStatus", JsonValue.Create(values.EvidenceStatus, default(JsonNodeOptions?))), new Tuple<string, JsonNode>("scansVerified", JsonValue.Create(values.ScansVerified, default(JsonNodeOptions?))), new Tuple<string, JsonNode>("totalMutants", JsonValue.Create(values.TotalMutants, default(JsonNodeOptions?))), new Tuple<string, JsonNode>("killedMutants", JsonValue.Create(values.KilledMutants, default(JsonNodeOptions?))), new Tuple<string, JsonNode>("killRate", JsonValue.Create(Math.Round(values.KillRate, 4), default(JsonNodeOptions?))) }));
                scene[arg00_11] = arg10_1;
            }

            // Both inclusion flags default to true. Leaving them out of p keeps the intake sheet
            // and twin binding in the scene, and only an explicit false drops them.
            if (tryBool(p, ListModule.OfArray(new string[] { "includeIntakeSheet" }), true))
            {
                JsonObject scene_18 = scene;
                string scene_19 = "intakeSheet";
                JsonObject scene_20 = intakeSheet;
                // intakeSheet, twinBinding and layoutAudit are attached without cloning. They must
                // not already have a parent, and after the call they belong to scene.
                scene_18[scene_19] = scene_20;
            }

            if (tryBool(p, ListModule.OfArray(new string[] { "includeTwinBinding" }), true))
            {
                JsonObject scene_21 = scene;
                string scene_22 = "twinBinding";
                JsonObject scene_23 = twinBinding;
                scene_21[scene_22] = scene_23;
            }

            ((JsonNode)scene)["layoutAudit"] = (JsonNode)layoutAudit;
            // Walks the F# list by hand: an empty list's TailOrNull is null, so the loop body runs
            // once per element. A later pair with the same key overwrites an earlier one.
            FSharpList<Tuple<string, JsonNode>> clo_ = extraMetaPairs;
            FSharpList<Tuple<string, JsonNode>> tailOrNull_ = clo_.TailOrNull;
            while (tailOrNull_ != null)
            {
                Tuple<string, JsonNode> head__ = clo_.HeadOrDefault;
                ((JsonNode)scene)[head__.Item1] = head__.Item2;
                clo_ = tailOrNull_;
                tailOrNull_ = clo_.TailOrNull;
            }

            // This method never returns an error itself; failures come only from parsing or from
            // the exporter.
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(scene);
        }

        /// <summary>
        /// The exporter is curried over source, document, IR, enriched root node, preset list and
        /// the optional scene3d body. It is invoked once, after verification has already finished.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<string, string>> ExportWithVerification(string sourceKind, JsonObject p, string ds2Source, JsonObject twinBinding, JsonObject intakeSheet, JsonArray layoutAudit, FSharpList<Tuple<string, JsonNode>> extraMetaPairs, FSharpFunc<string, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, FSharpFunc<JsonObject, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpOption<JsonObject>, FSharpResult<JsonObject, Tuple<string, string>>>>>>>> buildShowExporter, SdfDocument sdf, Unit unitVar)
        {
            // The IR is lowered once here and the same instance feeds the enriched JSON, the
            // verification run and the exporter.
            ControlProjectIr ir = Melronor.Ir.IrLowering.lowerSdfToIr(sdf, 10);
            JsonObject rootNode = Melronor.Host.HostSerializers.sdfToEnrichedJsonNode(ds2Source, sdf, ir);
            FSharpOption<VerificationReport> verResultOpt;
            int scanCount;
            int mutantsEst;
            int perScan;
            int runCount;
            // runVerify defaults to true, so verification runs unless p sets it to false.
            if (tryBool(p, ListModule.OfArray(new string[] { "runVerify" }), true))
            {
                scanCount = ir.Works.Length;
                mutantsEst = Math.Max(4, scanCount);
                perScan = Math.Max(80, mutantsEst * 35);
                // The run count scales with the number of works and has a floor of 4 and a cap of
                // 1200. Zero works gives 4*35=140, ten works give 350, and 40 works give 1400,
                // capped to 1200.
                runCount = Math.Min(1200, perScan);
                verResultOpt = FSharpOption<VerificationReport>.Some(RuntimeEngine.verifyIrAndStEquivalence(ir, runCount, RuntimeEngine.defaultInitialTokens(ir), true));
            }
            else
            {
                verResultOpt = null;
            }

            // opts receives a clone of twinBinding because BuildResultJson later attaches the
            // original to the scene. Reusing one node in both places would throw for having two
            // parents.
            JsonObject arg10 = new JsonObject(default(JsonNodeOptions?));
            ((JsonNode)arg10)["twinBinding"] = ((JsonNode)twinBinding).DeepClone();
            JsonObject opts = arg10;
            // "language" is checked before "lang"; when neither is found the exporter gets "ko".
            FSharpOption<string> matchValue = tryStr(p, ListModule.OfArray(new string[] { "language", "lang" }));
            if (matchValue != null)
            {
                FSharpOption<string> matchValue_1 = matchValue;
                string s = matchValue_1.Value;
                JsonObject opts_1 = opts;
                string opts_2 = "language";
                JsonNode opts_3 = JsonValue.Create(s, default(JsonNodeOptions?));
                opts_1[opts_2] = opts_3;
            }
            else
            {
                JsonObject opts_4 = opts;
                string opts_5 = "language";
                JsonNode opts_6 = JsonValue.Create("ko", default(JsonNodeOptions?));
                opts_4[opts_5] = opts_6;
            }

            FSharpOption<string> matchValue_2 = tryStr(p, ListModule.OfArray(new string[] { "aspectPreset" }));
            if (matchValue_2 != null)
            {
                FSharpOption<string> matchValue_3 = matchValue_2;
                string s_1 = matchValue_3.Value;
                JsonObject opts_7 = opts;
                string opts_8 = "aspectPreset";
                JsonNode opts_9 = JsonValue.Create(s_1, default(JsonNodeOptions?));
                opts_7[opts_8] = opts_9;
            }

            JsonObject arg00_ = p;
            FSharpList<string> arg10_ = ListModule.OfArray(new string[] { "preferGlbAssets" });
            bool arg20_ = false;
            // preferGlbAssets defaults to false, and the option is written only when true, so a
            // false value and a missing key look the same to the exporter.
            if (tryBool(arg00_, arg10_, arg20_))
            {
                JsonObject opts_10 = opts;
                string opts_11 = "preferGlbAssets";
                JsonNode opts_12 = JsonValue.Create(true, default(JsonNodeOptions?));
                opts_10[opts_11] = opts_12;
            }

            FSharpOption<JsonNode> matchValue_4 = tryProp(p, ListModule.OfArray(new string[] { "customAssets" }));
            if (matchValue_4 != null)
            {
                FSharpOption<JsonNode> matchValue_5 = matchValue_4;
                // customAssets is forwarded only when it is a JSON array; any other kind of value
                // is silently ignored. It is cloned because p keeps ownership of the original
                // node.
                if (matchValue_5.Value as JsonArray != null)
                {
                    FSharpOption<JsonNode> matchValue_6 = matchValue_4;
                    JsonArray values_1 = (JsonArray)matchValue_6.Value;
                    JsonObject opts_13 = opts;
                    string opts_14 = "customAssets";
                    JsonNode opts_15 = values_1.DeepClone();
                    opts_13[opts_14] = opts_15;
                }
            }

            FSharpOption<JsonNode> matchValue_7 = tryProp(p, ListModule.OfArray(new string[] { "packedAssets" }));
            if (matchValue_7 != null)
            {
                FSharpOption<JsonNode> matchValue_8 = matchValue_7;
                // packedAssets is forwarded only when it is a JSON object, with other shapes
                // dropped.
                if (matchValue_8.Value as JsonObject != null)
                {
                    FSharpOption<JsonNode> matchValue_9 = matchValue_7;
                    JsonObject values_2 = (JsonObject)matchValue_9.Value;
                    JsonObject opts_16 = opts;
                    string opts_17 = "packedAssets";
                    JsonNode opts_18 = values_2.DeepClone();
                    opts_16[opts_17] = opts_18;
                }
            }

            // Either "buildShow" or "buildShowOptions" is accepted, tried in that order, but it is
            // always stored under "buildShow" and only when it is an object.
            FSharpOption<JsonNode> matchValue_10 = tryProp(p, ListModule.OfArray(new string[] { "buildShow", "buildShowOptions" }));
            if (matchValue_10 != null)
            {
                FSharpOption<JsonNode> matchValue_11 = matchValue_10;
                if (matchValue_11.Value as JsonObject != null)
                {
                    FSharpOption<JsonNode> matchValue_12 = matchValue_10;
                    JsonObject values_3 = (JsonObject)matchValue_12.Value;
                    JsonObject opts_19 = opts;
                    string opts_20 = "buildShow";
                    JsonNode opts_21 = values_3.DeepClone();
                    opts_19[opts_20] = opts_21;
                }
            }

            // includeHtml goes into the scene3d body itself rather than into opts. The key
            // "inlineContent" is accepted as an alternative and defaults to false.
            bool includeHtml = tryBool(p, ListModule.OfArray(new string[] { "includeHtml", "inlineContent" }), false);
            FSharpList<string> preset;
            // The comparison is ordinal and case-sensitive. Only sourceKind exactly "drawing" with
            // includeDxfVerification true adds "cad-3d-dxf" to the two HTML presets.
            if (string.Equals(sourceKind, "drawing"))
            {
                JsonObject arg00_1 = p;
                FSharpList<string> arg10_1 = ListModule.OfArray(new string[] { "includeDxfVerification" });
                bool arg20_1 = false;
                preset = (tryBool(arg00_1, arg10_1, arg20_1) ? ListModule.OfArray(new string[] { "scene3d-build-html", "scene3d-html", "cad-3d-dxf" }) : ListModule.OfArray(new string[] { "scene3d-build-html", "scene3d-html" }));
            }
            else
            {
                preset = ListModule.OfArray(new string[] { "scene3d-build-html", "scene3d-html" });
            }

            JsonObject scene3dBody = new JsonObject(default(JsonNodeOptions?));
            JsonObject scene3dBody_2 = scene3dBody;
            string scene3dBody_3 = "includeHtml";
            JsonNode scene3dBody_4 = JsonValue.Create(includeHtml, default(JsonNodeOptions?));
            scene3dBody_2[scene3dBody_3] = scene3dBody_4;
            ((JsonNode)scene3dBody)["options"] = (JsonNode)opts;
            // The scene3d body holds opts as a child, so opts must not be attached anywhere else
            // afterwards.
            FSharpResult<JsonObject, Tuple<string, string>> matchValue_13 = buildShowExporter.Invoke(ds2Source).Invoke(sdf).Invoke(ir).Invoke(rootNode).Invoke(preset).Invoke(FSharpOption<JsonObject>.Some(scene3dBody));
            // Tag 1 is the Error case of FSharpResult; the exporter's (code, message) pair is
            // passed through unchanged and the verification result is discarded.
            if (matchValue_13.Tag == 1)
            {
                Tuple<string, string> values_4 = matchValue_13.ErrorValue;
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(values_4);
            }

            // The Ok result is handed over whole; BuildResultJson unwraps it.
            return BuildResultJson(sourceKind, p, ds2Source, twinBinding, intakeSheet, layoutAudit, extraMetaPairs, verResultOpt, matchValue_13, default(Unit));
        }

        /// <summary>
        /// The opName argument is not read here. The error message is built only from the first
        /// diagnostic kept by the filter.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<string, string>> compileVerifyAndExport(string opName, string sourceKind, JsonObject p, string ds2Source, JsonObject twinBinding, JsonObject intakeSheet, JsonArray layoutAudit, FSharpList<Tuple<string, JsonNode>> extraMetaPairs, FSharpFunc<string, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, FSharpFunc<JsonObject, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpOption<JsonObject>, FSharpResult<JsonObject, Tuple<string, string>>>>>>>> buildShowExporter)
        {
            // Parsing returns the document together with every diagnostic. Which ones block export
            // is decided by DiagnosticFilter.Instance.
            Tuple<SdfDocument, FSharpList<Diagnostic>> arg00_ = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(ds2Source);
            SdfDocument sdf = arg00_.Item1;
            FSharpList<Diagnostic> diagnostics = arg00_.Item2;
            FSharpList<Diagnostic> errDiags = ListModule.Filter<Diagnostic>(DiagnosticFilter.Instance, diagnostics);
            // A non-empty F# list has a non-null TailOrNull, so any remaining diagnostic aborts
            // before lowering or verification.
            if (errDiags.TailOrNull != null)
            {
                Diagnostic e0 = errDiags.Head;
                // The error pairs a fixed code with a message such as "Synthesized DSL error
                // (CODE): message", using the first filtered diagnostic's Code and Message.
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("SCENE-E500_SYNTH_COMPILE_FAILED", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Synthesized DSL error (%s): %s")).Invoke(e0.Code).Invoke(e0.Message)));
            }

            // Reached only when no filtered diagnostic remains, so the exporter always receives a
            // document that passed this check.
            return ExportWithVerification(sourceKind, p, ds2Source, twinBinding, intakeSheet, layoutAudit, extraMetaPairs, buildShowExporter, sdf, default(Unit));
        }
    }
}
