/*
 * Turns DSL source into a SILS run summary in one of two ways: by preparing ST scan runners (and
 * optionally LD ones) for an in-process artifact scan, or by handing generated ST to an external
 * IEC runner command. Both public entry points first require every plant's period to divide the
 * scan period evenly. They then compile the source to a bundle and check plant binding, and only
 * after that delegate to RunPreparedArtifactScan or RunExternalIecCommand. Each early return
 * builds a sealed non-execution receipt through buildNonExecutedArtifactReceipt and wraps it in a
 * StudioArtifactSilsSummary with zero scans and completed set to false. The two record types carry
 * results and prepared runners, with field-by-field equality and hashing.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Rt;
using Melronor.ArtifactScan;

namespace Melronor.Runtime
{
    public static partial class SilsArtifactExternalIec
    {
        /// <summary>
        /// Folds one field hash into the running accumulator: two shifted copies of acc are added
        /// to the field hash, and the constant is added to that sum. Starting from acc 0 with a
        /// field hash of 7, both shifts give 0 and the result is -1640531527 + 7 = -1640531520.
        /// That value becomes acc for the next field, so the order in which fields are folded
        /// changes the final hash.
        /// </summary>
        private static int MixHash(int acc, int hash) => -1640531527 + (hash + ((acc << 6) + (acc >> 2)));

        /// <summary>
        /// Null strings hash to 0, so the record hashes can include unset string fields without
        /// throwing; otherwise the string's own content-based hash is used.
        /// </summary>
        private static int StringHash(string s) => s == null ? 0 : s.GetHashCode();

        /// <summary>
        /// Result of one run attempt as returned by every path here: identity and verdict, hashes
        /// of what was loaded, scan counts, the sealed receipt JSON, optional final frames, sampled
        /// frames and log lines. Equality and hashing cover all nineteen fields, so two summaries
        /// match only when every field matches under the comparer in use.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class StudioArtifactSilsSummary : IEquatable<StudioArtifactSilsSummary>, IStructuralEquatable
        {
            /// <summary>
            /// Backs RunId; the constructor parameter runId is stored here.
            /// </summary>
            internal string runId3;
            internal string verdict;
            /// <summary>
            /// A null FSharpOption is F#'s None; every early-exit path in this file sets Some with
            /// its reason code.
            /// </summary>
            internal FSharpOption<string> reasonCodeOpt;
            internal string controllerKind;
            internal string targetLayer;
            internal string programName;
            internal string loadedArtifactSha256;
            internal string ioBindingSha256;
            /// <summary>
            /// Stored as an int, not a bool; each path in this file passes 0.
            /// </summary>
            internal int usesModelStep;
            /// <summary>
            /// False on every early return here, since no ST/LD comparison ran.
            /// </summary>
            internal bool stLdEquivalent;
            /// <summary>
            /// Zero on every early return here; only a completed scan path reports a count.
            /// </summary>
            internal long totalScans;
            internal bool completed;
            /// <summary>
            /// Empty string on the early-exit paths, because no terminal work was reached.
            /// </summary>
            internal string terminalWorkId;
            /// <summary>
            /// None on the external runner's NOT_RUN paths, where nothing faulted; compile and
            /// binding failures set Some with "reasonCode: detail".
            /// </summary>
            internal FSharpOption<string> faultOpt;
            /// <summary>
            /// The sealed receipt; on early exits it is exactly the object returned by
            /// buildNonExecutedArtifactReceipt.
            /// </summary>
            internal JsonObject receiptJson;
            /// <summary>
            /// None on every early return in this file, since no scan produced a frame.
            /// </summary>
            internal FSharpOption<JsonObject> finalSilsFrameJson;
            internal FSharpOption<JsonObject> finalMonitorFrameJson;
            /// <summary>
            /// An empty array on the early-exit paths rather than null, so readers can iterate it
            /// without a check.
            /// </summary>
            internal JsonArray sampledFramesJson;
            /// <summary>
            /// Each early return here stores a single-line list, tagged with controller kind and
            /// verdict on most paths.
            /// </summary>
            internal FSharpList<string> logLines;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string RunId => runId3;
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string Verdict => verdict;
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public FSharpOption<string> ReasonCodeOpt => reasonCodeOpt;
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string ControllerKind => controllerKind;
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public string TargetLayer => targetLayer;
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public string ProgramName => programName;
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public string LoadedArtifactSha256 => loadedArtifactSha256;
            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public string IoBindingSha256 => ioBindingSha256;
            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public int UsesModelStep => usesModelStep;
            [CompilationMapping(SourceConstructFlags.Field, 9)]
            public bool StLdEquivalent => stLdEquivalent;
            [CompilationMapping(SourceConstructFlags.Field, 10)]
            public long TotalScans => totalScans;
            [CompilationMapping(SourceConstructFlags.Field, 11)]
            public bool Completed => completed;
            [CompilationMapping(SourceConstructFlags.Field, 12)]
            public string TerminalWorkId => terminalWorkId;
            [CompilationMapping(SourceConstructFlags.Field, 13)]
            public FSharpOption<string> FaultOpt => faultOpt;
            [CompilationMapping(SourceConstructFlags.Field, 14)]
            public JsonObject ReceiptJson => receiptJson;
            [CompilationMapping(SourceConstructFlags.Field, 15)]
            public FSharpOption<JsonObject> FinalSilsFrameJson => finalSilsFrameJson;
            [CompilationMapping(SourceConstructFlags.Field, 16)]
            public FSharpOption<JsonObject> FinalMonitorFrameJson => finalMonitorFrameJson;
            [CompilationMapping(SourceConstructFlags.Field, 17)]
            public JsonArray SampledFramesJson => sampledFramesJson;
            [CompilationMapping(SourceConstructFlags.Field, 18)]
            public FSharpList<string> LogLines => logLines;

            /// <summary>
            /// Stores each argument as given, with no null checks or validation; a null option
            /// argument stands for None.
            /// </summary>
            public StudioArtifactSilsSummary(
                string runId,
                string verdict,
                FSharpOption<string> reasonCodeOpt,
                string controllerKind,
                string targetLayer,
                string programName,
                string loadedArtifactSha256,
                string ioBindingSha256,
                int usesModelStep,
                bool stLdEquivalent,
                long totalScans,
                bool completed,
                string terminalWorkId,
                FSharpOption<string> faultOpt,
                JsonObject receiptJson,
                FSharpOption<JsonObject> finalSilsFrameJson,
                FSharpOption<JsonObject> finalMonitorFrameJson,
                JsonArray sampledFramesJson,
                FSharpList<string> logLines)
            {
                this.runId3 = runId;
                this.verdict = verdict;
                this.reasonCodeOpt = reasonCodeOpt;
                this.controllerKind = controllerKind;
                this.targetLayer = targetLayer;
                this.programName = programName;
                this.loadedArtifactSha256 = loadedArtifactSha256;
                this.ioBindingSha256 = ioBindingSha256;
                this.usesModelStep = usesModelStep;
                this.stLdEquivalent = stLdEquivalent;
                this.totalScans = totalScans;
                this.completed = completed;
                this.terminalWorkId = terminalWorkId;
                this.faultOpt = faultOpt;
                this.receiptJson = receiptJson;
                this.finalSilsFrameJson = finalSilsFrameJson;
                this.finalMonitorFrameJson = finalMonitorFrameJson;
                this.sampledFramesJson = sampledFramesJson;
                this.logLines = logLines;
            }

            /// <summary>
            /// Formats the record with F#'s "%+A" structured printing, so the text lists field
            /// names with their values.
            /// </summary>
            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StudioArtifactSilsSummary, string>>(
                    new PrintfFormat<FSharpFunc<StudioArtifactSilsSummary, string>, Unit, string, string, StudioArtifactSilsSummary>("%+A")).Invoke(this);

            /// <summary>
            /// Folds each field's hash into acc with MixHash, from logLines back to runId3, the
            /// reverse of declaration order. Options, JSON values and the list go through the
            /// supplied comparer, strings through StringHash, booleans as 1 or 0, and the long
            /// through its own GetHashCode. The order must stay fixed because MixHash is
            /// order-sensitive.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int acc = 0;
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, logLines));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, sampledFramesJson));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, finalMonitorFrameJson));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, finalSilsFrameJson));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, receiptJson));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, faultOpt));
                acc = MixHash(acc, StringHash(terminalWorkId));
                acc = MixHash(acc, completed ? 1 : 0);
                acc = MixHash(acc, totalScans.GetHashCode());
                acc = MixHash(acc, stLdEquivalent ? 1 : 0);
                acc = MixHash(acc, usesModelStep);
                acc = MixHash(acc, StringHash(ioBindingSha256));
                acc = MixHash(acc, StringHash(loadedArtifactSha256));
                acc = MixHash(acc, StringHash(programName));
                acc = MixHash(acc, StringHash(targetLayer));
                acc = MixHash(acc, StringHash(controllerKind));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, reasonCodeOpt));
                acc = MixHash(acc, StringHash(verdict));
                acc = MixHash(acc, StringHash(runId3));
                return acc;
            }

            /// <summary>
            /// Delegates to the comparer overload with F#'s generic equality comparer.
            /// </summary>
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Compares fields in declaration order and stops at the first mismatch. Strings use
            /// ordinal string.Equals, so a null string equals only another null; options, JSON
            /// values and the log list use the supplied comparer. A null argument gives false
            /// rather than throwing.
            /// </summary>
            public bool Equals(StudioArtifactSilsSummary obj, IEqualityComparer comp)
            {
                if (obj == null)
                    return false;
                return string.Equals(runId3, obj.runId3)
                    && string.Equals(verdict, obj.verdict)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, reasonCodeOpt, obj.reasonCodeOpt)
                    && string.Equals(controllerKind, obj.controllerKind)
                    && string.Equals(targetLayer, obj.targetLayer)
                    && string.Equals(programName, obj.programName)
                    && string.Equals(loadedArtifactSha256, obj.loadedArtifactSha256)
                    && string.Equals(ioBindingSha256, obj.ioBindingSha256)
                    && usesModelStep == obj.usesModelStep
                    && stLdEquivalent == obj.stLdEquivalent
                    && totalScans == obj.totalScans
                    && completed == obj.completed
                    && string.Equals(terminalWorkId, obj.terminalWorkId)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, faultOpt, obj.faultOpt)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, receiptJson, obj.receiptJson)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, finalSilsFrameJson, obj.finalSilsFrameJson)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, finalMonitorFrameJson, obj.finalMonitorFrameJson)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, sampledFramesJson, obj.sampledFramesJson)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, logLines, obj.logLines);
            }

            /// <summary>
            /// Non-generic entry for IStructuralEquatable; any object that is not a
            /// StudioArtifactSilsSummary, including null, gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is StudioArtifactSilsSummary other && Equals(other, comp);

            /// <summary>
            /// Same field order as the comparer overload, but non-string fields use F#'s
            /// equivalence-relation equality, under which a NaN inside a compared value equals
            /// itself. This keeps the relation reflexive for IEquatable and for hashed collections.
            /// </summary>
            public bool Equals(StudioArtifactSilsSummary obj)
            {
                if (obj == null)
                    return false;
                return string.Equals(runId3, obj.runId3)
                    && string.Equals(verdict, obj.verdict)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(reasonCodeOpt, obj.reasonCodeOpt)
                    && string.Equals(controllerKind, obj.controllerKind)
                    && string.Equals(targetLayer, obj.targetLayer)
                    && string.Equals(programName, obj.programName)
                    && string.Equals(loadedArtifactSha256, obj.loadedArtifactSha256)
                    && string.Equals(ioBindingSha256, obj.ioBindingSha256)
                    && usesModelStep == obj.usesModelStep
                    && stLdEquivalent == obj.stLdEquivalent
                    && totalScans == obj.totalScans
                    && completed == obj.completed
                    && string.Equals(terminalWorkId, obj.terminalWorkId)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(faultOpt, obj.faultOpt)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(receiptJson, obj.receiptJson)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(finalSilsFrameJson, obj.finalSilsFrameJson)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(finalMonitorFrameJson, obj.finalMonitorFrameJson)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sampledFramesJson, obj.sampledFramesJson)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(logLines, obj.logLines);
            }

            /// <summary>
            /// Null and objects of other types give false; anything else defers to the typed
            /// Equals.
            /// </summary>
            public override bool Equals(object obj) =>
                obj is StudioArtifactSilsSummary other && Equals(other);
        }

        /// <summary>Helper to build a JSON record directly from key/value tuples.</summary>
        internal static JsonObject @record(FSharpList<Tuple<string, JsonNode>> fields)
        {
            // An empty field list yields an empty object {}.
            var obj = new JsonObject();
            foreach (var field in fields)
            {
                // The indexer replaces an existing key, so a key listed twice keeps its last
                // value: [("a", 1), ("a", 2)] gives {"a": 2}. Insertion order is kept for distinct
                // keys.
                obj[field.Item1] = field.Item2;
            }
            return obj;
        }

        /// <summary>
        /// Writes the number as a JSON string, not a JSON number, formatted with the invariant
        /// culture, so 1234567 becomes "1234567" on any host locale.
        /// </summary>
        internal static JsonNode SerializeLongAsNode(long n) =>
            JsonSerializer.SerializeToNode(n.ToString(CultureInfo.InvariantCulture));

        /// <summary>Builds a strict mechanical non-execution receipt for the controller layer.</summary>
        internal static JsonObject buildNonExecutedArtifactReceipt(
            string runId,
            string controllerKind,
            string targetLayer,
            string ds2Source,
            FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle> compiledOpt,
            FSharpOption<string> stShaOpt,
            FSharpList<PlantProgram> plants,
            int scanPeriodMs,
            string verdict,
            string reasonCode,
            string detail)
        {
            // Hashes the raw DSL text, so the receipt identifies the exact source even when
            // nothing compiled.
            var sourceHash = XilsReceiptContract.sha256Utf8Prefixed(ds2Source);
            string plantModelSha = null;
            string plantInstanceSha = null;
            // Plant hashes are computed only when plants were bound; with an empty list both stay
            // null, and the receipt later writes JSON null for them.
            if (!plants.IsEmpty)
            {
                var plantHashes = XilsReceiptContract.computePlantHashes(plants);
                plantModelSha = plantHashes.Item1;
                plantInstanceSha = plantHashes.Item2;
            }

            // Derives a scenario hash from four values joined by '|' and formatted invariantly.
            // For controllerKind "EXTERNAL_IEC_RT", runId "r1", scanPeriodMs 10 and reasonCode
            // "UNBOUND_PLANT", the hashed text is "EXTERNAL_IEC_RT|r1|10|UNBOUND_PLANT", so a
            // change in any of them changes the hash.
            var scenarioSha = XilsReceiptContract.sha256Utf8Prefixed(
                FormattableString.Invariant($"{controllerKind}|{runId}|{scanPeriodMs}|{reasonCode}"));

            // Every timing statistic is zero because no scan ran; the clock authority is still
            // written so the block always has its full set of keys.
            var jitterNode = @record(ListModule.OfArray(new[]
            {
                Tuple.Create("min", JsonSerializer.SerializeToNode(0L)),
                Tuple.Create("p50", JsonSerializer.SerializeToNode(0L)),
                Tuple.Create("p99", JsonSerializer.SerializeToNode(0L)),
                Tuple.Create("p99_99", JsonSerializer.SerializeToNode(0L)),
                Tuple.Create("max", JsonSerializer.SerializeToNode(0L)),
                Tuple.Create("overrunCount", JsonSerializer.SerializeToNode(0L)),
                Tuple.Create("allocatedBytes", JsonSerializer.SerializeToNode(0L)),
                Tuple.Create("clockAuthority", JsonSerializer.SerializeToNode("LOGICAL_LOCKSTEP"))
            }));

            // Keys are written in a fixed order, which is also their order in the serialized JSON.
            var receipt = new JsonObject();
            receipt["schema"] = JsonSerializer.SerializeToNode("melronor-xils-receipt/1.0");
            receipt["runId"] = JsonSerializer.SerializeToNode(runId);
            receipt["executionConfig"] = JsonSerializer.SerializeToNode("PLC_SILS");
            receipt["mode"] = JsonSerializer.SerializeToNode("PLC_SILS");
            receipt["controllerKind"] = JsonSerializer.SerializeToNode(controllerKind);
            receipt["targetLayer"] = JsonSerializer.SerializeToNode(targetLayer);
            receipt["ioPlane"] = JsonSerializer.SerializeToNode("VIRTUAL_MEMORY");
            // Without plants, inputs come from the scenario and outputs go nowhere; with plants,
            // both sides are the virtual plant.
            receipt["inSource"] = JsonSerializer.SerializeToNode(plants.IsEmpty ? "SCENARIO" : "VIRTUAL_PLANT");
            receipt["outTarget"] = JsonSerializer.SerializeToNode(plants.IsEmpty ? "NONE" : "VIRTUAL_PLANT");
            // No write owner and zero write frames, because the controller never ran and issued no
            // outputs.
            receipt["outWriteOwner"] = JsonSerializer.SerializeToNode("NONE");
            receipt["requiredSensorsPhysical"] = JsonSerializer.SerializeToNode(false);
            receipt["writeFramesSent"] = JsonSerializer.SerializeToNode(0L);
            receipt["safeCutoffLevel"] = JsonSerializer.SerializeToNode("NOT_APPLICABLE");
            receipt["safeCutoffVerified"] = JsonSerializer.SerializeToNode(false);
            receipt["realControlProofValid"] = JsonSerializer.SerializeToNode(false);
            receipt["realObservationReceiptValid"] = JsonSerializer.SerializeToNode(false);
            // The runtime identity comes from XilsReceiptContract and does not depend on any
            // argument.
            receipt["runtimeIdentity"] = XilsReceiptContract.computeRuntimeIdentity();
            receipt["usesModelStep"] = JsonSerializer.SerializeToNode(0);
            receipt["sourceSha256"] = JsonSerializer.SerializeToNode(sourceHash);
            // The same source hash is written under two keys.
            receipt["sourceHash"] = JsonSerializer.SerializeToNode(sourceHash);

            // A null option here is None, which the DSL-compile-error paths pass because no bundle
            // exists.
            if (compiledOpt != null)
            {
                var compiled = compiledOpt.Value;
                receipt["programName"] = JsonSerializer.SerializeToNode(compiled.programName);
                receipt["sdfSha256"] = JsonSerializer.SerializeToNode(compiled.sdfSha256);
                receipt["controlIrSha256"] = JsonSerializer.SerializeToNode(compiled.controlIrSha256);
                receipt["programHash"] = JsonSerializer.SerializeToNode(compiled.programHash);
                receipt["ioBindingSha256"] = JsonSerializer.SerializeToNode(compiled.ioBindingSha256);
                receipt["hmiSchemaSha256"] = JsonSerializer.SerializeToNode(compiled.hmiSchemaSha256);
            }
            else
            {
                // Without a bundle, the program name becomes "UNCOMPILED" and all five hash keys
                // get one shared value, the hash of empty text, so every key is still present.
                var emptyHash = XilsReceiptContract.sha256Utf8Prefixed("");
                receipt["programName"] = JsonSerializer.SerializeToNode("UNCOMPILED");
                receipt["sdfSha256"] = JsonSerializer.SerializeToNode(emptyHash);
                receipt["controlIrSha256"] = JsonSerializer.SerializeToNode(emptyHash);
                receipt["programHash"] = JsonSerializer.SerializeToNode(emptyHash);
                receipt["ioBindingSha256"] = JsonSerializer.SerializeToNode(emptyHash);
                receipt["hmiSchemaSha256"] = JsonSerializer.SerializeToNode(emptyHash);
            }

            // No artifact was loaded, so its hash is JSON null and its byte count 0.
            receipt["loadedArtifactSha256"] = null;
            receipt["loadedArtifactBytes"] = JsonSerializer.SerializeToNode(0);

            // The bundle's binding diff text is parsed into a JSON node, and JsonNode.Parse throws
            // if that text is not valid JSON. Without a bundle, an empty array is written.
            receipt["bindingDiff"] =
                compiledOpt != null
                    ? JsonNode.Parse(compiledOpt.Value.bindingDiffJson)
                    : new JsonArray();

            // Callers pass an ST hash only on some external-runner paths; when it is None the key
            // is left out entirely, unlike the plant hashes, which are written as null.
            if (stShaOpt != null)
            {
                receipt["loadedStSha256"] = JsonSerializer.SerializeToNode(stShaOpt.Value);
            }

            receipt["plantModelSha256"] = plantModelSha == null ? null : JsonSerializer.SerializeToNode(plantModelSha);
            receipt["plantInstanceSha256"] = plantInstanceSha == null ? null : JsonSerializer.SerializeToNode(plantInstanceSha);
            receipt["scenarioSha256"] = JsonSerializer.SerializeToNode(scenarioSha);
            receipt["numericProfile"] = JsonSerializer.SerializeToNode("NUM-PLC-V2");
            // The clock profile embeds the period, so 10 gives "LOCKSTEP_LOGICAL_10MS".
            receipt["clockProfile"] = JsonSerializer.SerializeToNode(FormattableString.Invariant($"LOCKSTEP_LOGICAL_{scanPeriodMs}MS"));
            receipt["completedScans"] = JsonSerializer.SerializeToNode(0L);
            receipt["totalScans"] = JsonSerializer.SerializeToNode(0L);
            // Logical time is written as the string "0", not as a number.
            receipt["logicalTimeNs"] = JsonSerializer.SerializeToNode("0");

            receipt["jitterStatsNs"] = jitterNode;
            receipt["physicalExecution"] = JsonSerializer.SerializeToNode("NOT_RUN");
            receipt["vendorIdeImport"] = JsonSerializer.SerializeToNode("NOT_RUN");
            receipt["physicalAcceptance"] = JsonSerializer.SerializeToNode("NOT_RUN");
            receipt["completed"] = JsonSerializer.SerializeToNode(false);
            receipt["reasonCode"] = JsonSerializer.SerializeToNode(reasonCode);
            // The fault text joins the reason code and the detail with ": ", for example
            // "UNBOUND_PLANT: DSL declares ...".
            receipt["fault"] = JsonSerializer.SerializeToNode(reasonCode + ": " + detail);
            receipt["dsSilsBaseline"] = JsonSerializer.SerializeToNode(false); // Baseline not executed yet
            receipt["dsSilsBaselineStatus"] = JsonSerializer.SerializeToNode("NOT_RUN");
            // The baseline reason appends the reason code after a colon, for example
            // "DS_SILS_BASELINE_NOT_RUN:PLC_SILS_COMPILE_FAIL".
            receipt["dsSilsBaselineReason"] = JsonSerializer.SerializeToNode("DS_SILS_BASELINE_NOT_RUN:" + reasonCode);
            receipt["verdict"] = JsonSerializer.SerializeToNode(verdict);

            // A first-divergence record is built only when the verdict is exactly "FAIL" (ordinal,
            // case-sensitive); UNSUPPORTED and NOT_RUN receipts get JSON null. The record carries
            // the reason code and detail, zero for both numeric arguments, two empty objects and
            // an empty list.
            receipt["firstDivergence"] =
                string.Equals(verdict, "FAIL")
                    ? XilsDivergenceSourceMap.buildUnmappableFirstDivergence(reasonCode, "COMPILE_OR_BINDING", 0L, 0L, "COMPILE_OR_BINDING", "VALID", detail, new JsonObject(), new JsonObject(), FSharpList<string>.Empty)
                    : null;

            // Validation and sealing come last, so every key must be set before this call; the
            // sealed object is what callers store in the summary.
            return XilsReceiptContract.validateAndSealReceipt(receipt);
        }

        // ---------------------------------------------------------
        // AC-S43-C: Canonical Shared IEC Artifact Preparation
        // ---------------------------------------------------------

        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class PreparedStudioArtifactBundle : IEquatable<PreparedStudioArtifactBundle>, IStructuralEquatable
        {
            /// <summary>
            /// Record holding everything a scan needs after preparation. It has the runner for the
            /// primary artifact and its bytes, plus an optional secondary runner with its bytes for
            /// lockstep comparison. It also has the source-map hash, the network count and the
            /// per-network ST line spans used when projecting traces. vendorTargetOpt is None when
            /// prepareCanonicalStudioArtifactBundle builds the record.
            /// </summary>
            internal FSharpOption<string> vendorTargetOpt;
            /// <summary>
            /// False from the canonical preparation, matching its ST primary runner.
            /// </summary>
            internal bool isLdPrimary;
            /// <summary>
            /// True from the canonical preparation; a custom preparer may set it otherwise.
            /// </summary>
            internal bool enableInstructionObservation;
            /// <summary>
            /// Runs the primary artifact; the canonical preparation always puts an ST runner here.
            /// </summary>
            internal IArtifactScanRunner primaryRunner;
            /// <summary>
            /// The primary artifact text as UTF-8 bytes; equality and hashing compare them element
            /// by element through F# generic equality.
            /// </summary>
            internal byte[] primaryBytes;
            /// <summary>
            /// Present only when LD equivalence is requested; pairs the LD runner with the bytes of
            /// the PLCopen XML it was built from.
            /// </summary>
            internal FSharpOption<Tuple<IArtifactScanRunner, byte[]>> secondaryRunnerOpt;
            /// <summary>
            /// Empty string when the compile result has no sourceMapSha256 key.
            /// </summary>
            internal string sourceMapSha256;
            /// <summary>
            /// Counts every entry of the compiler's networks array, including entries that lack
            /// span data.
            /// </summary>
            internal int expectedNetworkCount;
            /// <summary>
            /// Maps a network index to (stStartLine, stEndLine); entries missing any of the three
            /// keys are absent here.
            /// </summary>
            internal FSharpMap<int, Tuple<int, int>> spansByIndex;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public FSharpOption<string> VendorTargetOpt => vendorTargetOpt;
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public bool IsLdPrimary => isLdPrimary;
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public bool EnableInstructionObservation => enableInstructionObservation;
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public IArtifactScanRunner PrimaryRunner => primaryRunner;
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public byte[] PrimaryBytes => primaryBytes;
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public FSharpOption<Tuple<IArtifactScanRunner, byte[]>> SecondaryRunnerOpt => secondaryRunnerOpt;
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public string SourceMapSha256 => sourceMapSha256;
            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public int ExpectedNetworkCount => expectedNetworkCount;
            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public FSharpMap<int, Tuple<int, int>> SpansByIndex => spansByIndex;

            /// <summary>
            /// Stores the arguments as given; a null option means None, and the byte array is kept
            /// by reference.
            /// </summary>
            public PreparedStudioArtifactBundle(
                FSharpOption<string> vendorTargetOpt,
                bool isLdPrimary,
                bool enableInstructionObservation,
                IArtifactScanRunner primaryRunner,
                byte[] primaryBytes,
                FSharpOption<Tuple<IArtifactScanRunner, byte[]>> secondaryRunnerOpt,
                string sourceMapSha256,
                int expectedNetworkCount,
                FSharpMap<int, Tuple<int, int>> spansByIndex)
            {
                this.vendorTargetOpt = vendorTargetOpt;
                this.isLdPrimary = isLdPrimary;
                this.enableInstructionObservation = enableInstructionObservation;
                this.primaryRunner = primaryRunner;
                this.primaryBytes = primaryBytes;
                this.secondaryRunnerOpt = secondaryRunnerOpt;
                this.sourceMapSha256 = sourceMapSha256;
                this.expectedNetworkCount = expectedNetworkCount;
                this.spansByIndex = spansByIndex;
            }

            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PreparedStudioArtifactBundle, string>>(
                    new PrintfFormat<FSharpFunc<PreparedStudioArtifactBundle, string>, Unit, string, string, PreparedStudioArtifactBundle>("%+A")).Invoke(this);

            /// <summary>
            /// Same reverse-order fold as the summary record, so it must change together with
            /// Equals if fields are added.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int acc = 0;
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, spansByIndex));
                acc = MixHash(acc, expectedNetworkCount);
                acc = MixHash(acc, StringHash(sourceMapSha256));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, secondaryRunnerOpt));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, primaryBytes));
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, primaryRunner));
                acc = MixHash(acc, enableInstructionObservation ? 1 : 0);
                acc = MixHash(acc, isLdPrimary ? 1 : 0);
                acc = MixHash(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, vendorTargetOpt));
                return acc;
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// A null argument is unequal; runners compare through the comparer and byte arrays by
            /// content.
            /// </summary>
            public bool Equals(PreparedStudioArtifactBundle obj, IEqualityComparer comp)
            {
                if (obj == null)
                    return false;
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, vendorTargetOpt, obj.vendorTargetOpt)
                    && isLdPrimary == obj.isLdPrimary
                    && enableInstructionObservation == obj.enableInstructionObservation
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, primaryRunner, obj.primaryRunner)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, primaryBytes, obj.primaryBytes)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, secondaryRunnerOpt, obj.secondaryRunnerOpt)
                    && string.Equals(sourceMapSha256, obj.sourceMapSha256)
                    && expectedNetworkCount == obj.expectedNetworkCount
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, spansByIndex, obj.spansByIndex);
            }

            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is PreparedStudioArtifactBundle other && Equals(other, comp);

            /// <summary>
            /// Equivalence-relation variant used by IEquatable and by the object override.
            /// </summary>
            public bool Equals(PreparedStudioArtifactBundle obj)
            {
                if (obj == null)
                    return false;
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(vendorTargetOpt, obj.vendorTargetOpt)
                    && isLdPrimary == obj.isLdPrimary
                    && enableInstructionObservation == obj.enableInstructionObservation
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(primaryRunner, obj.primaryRunner)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(primaryBytes, obj.primaryBytes)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(secondaryRunnerOpt, obj.secondaryRunnerOpt)
                    && string.Equals(sourceMapSha256, obj.sourceMapSha256)
                    && expectedNetworkCount == obj.expectedNetworkCount
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(spansByIndex, obj.spansByIndex);
            }

            public override bool Equals(object obj) =>
                obj is PreparedStudioArtifactBundle other && Equals(other);
        }

        /// <summary>Share the same operational ST/LD runner preparation across PLC SILS / external SoftPLC execution.</summary>
        internal static FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>> prepareCanonicalStudioArtifactBundle(
            string ds2Source,
            int scanPeriodMs,
            bool verifyLdEquivalence)
        {
            // Compiles the DSL to ST independently of any bundle and reads the result as JSON. The
            // status comparison is ordinal, so only exactly "OK" proceeds. A failure returns
            // Error("FAIL", "PLC_SILS_COMPILE_FAIL", diagnostics), which RunStudioArtifactSilsCore
            // maps to a FAIL verdict.
            var compileResult = Melronor.Codegen.PlcProgram.compile(ds2Source, scanPeriodMs);
            var status = compileResult["status"].GetValue<string>();
            if (!string.Equals(status, "OK"))
            {
                // Diagnostics travel as their JSON text, so the detail string keeps their
                // structure.
                var diags = compileResult["diagnostics"].ToJsonString();
                return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewError(
                    Tuple.Create("FAIL", "PLC_SILS_COMPILE_FAIL", diags));
            }

            // Compiler outputs nested structure: { "st": { "text": "..." } }
            var stText = compileResult["st"]["text"].GetValue<string>();
            // These bytes become the primary artifact bytes in the bundle.
            var stBytes = Encoding.UTF8.GetBytes(stText);
            var sourceMapNode = compileResult["sourceMapSha256"];
            // A missing sourceMapSha256 key becomes an empty string rather than failing.
            var sourceMapSha256 = sourceMapNode == null ? "" : sourceMapNode.GetValue<string>();

            int expectedNetworkCount;
            FSharpMap<int, Tuple<int, int>> spansByIndex;
            // Only entries with index, stStartLine and stEndLine all present contribute spans, but
            // the count covers every entry. For three networks where one lacks stEndLine,
            // expectedNetworkCount is 3 and spansByIndex has 2 keys. If two entries share an
            // index, the later span is kept.
            if (compileResult["networks"] is JsonArray arr)
            {
                spansByIndex = MapModule.OfSeq(
                    arr.Where(n => n != null && n["index"] != null && n["stStartLine"] != null && n["stEndLine"] != null)
                       .Select(n => Tuple.Create(n["index"].GetValue<int>(), Tuple.Create(n["stStartLine"].GetValue<int>(), n["stEndLine"].GetValue<int>()))));
                expectedNetworkCount = arr.Count;
            }
            else
            {
                // Without a networks array, the count is 0 and the span map is empty.
                expectedNetworkCount = 0;
                spansByIndex = MapModule.Empty<int, Tuple<int, int>>();
            }

            // ST is primary in every case; isLdPrimary is passed as false below to match.
            IArtifactScanRunner primaryRunner = new ArtifactScanSt.StScanRunner(stText);
            // Stays None unless LD equivalence is requested.
            FSharpOption<Tuple<IArtifactScanRunner, byte[]>> secondaryRunnerOpt = null;
            // LD is turned into a runner only when equivalence checking is requested. It reads the
            // PLCopen XML text from the same compile result, so ST and LD come from one
            // compilation.
            if (verifyLdEquivalence)
            {
                var xmlText = compileResult["plcopen"]["text"].GetValue<string>();
                var xmlBytes = Encoding.UTF8.GetBytes(xmlText);
                secondaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(
                    Tuple.Create<IArtifactScanRunner, byte[]>(new ArtifactScanLd.LdXmlScanRunner(xmlText), xmlBytes));
            }

            // The canonical bundle has no vendor target and turns instruction observation on.
            return FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>.NewOk(
                new PreparedStudioArtifactBundle(null, false, true, primaryRunner, stBytes, secondaryRunnerOpt, sourceMapSha256, expectedNetworkCount, spansByIndex));
        }

        /// <summary>
        /// Builds the overlay for one scan. It names the scan "runId:scan:stateScan", wraps run and
        /// artifact identity in an ArtifactTraceContext, projects the trace onto the program's
        /// networks, converts the result to JSON and normalizes it. For runId "r1" and stateScan
        /// 42, the id is "r1:scan:42".
        /// </summary>
        internal static JsonObject BuildInstructionOverlayReceipt(
            string runId,
            string documentKey,
            int scanPeriodMs,
            string stSha,
            string sourceMapSha,
            int expectedNetworkCount,
            FSharpMap<int, Tuple<int, int>> spansByIndex,
            string activeObservedLayer,
            string activeProjectionMode,
            string activeObservedArtifactSha,
            string bundleManifestSha,
            FSharpRef<FSharpOption<string>> xmlShaOpt,
            long stateScan,
            ArtifactInstructionTrace trace)
        {
            // Create canonical context
            var fullId = FormattableString.Invariant($"{runId}:scan:{stateScan}");
            // The observed-artifact hash and the source-map hash are each passed twice. The period
            // is converted from milliseconds to nanoseconds in long arithmetic, so 10 ms gives
            // 10,000,000.
            var traceCtx = new ArtifactTraceContext(
                runId,
                fullId,
                bundleManifestSha,
                activeObservedArtifactSha,
                activeObservedArtifactSha,
                sourceMapSha,
                sourceMapSha,
                scanPeriodMs * 1000000L,
                documentKey,
                false,
                spansByIndex);
            // Projection takes the expected network count together with the trace recorded for
            // this scan.
            var projected = ArtifactTraceProjector.projectProgramOverlay(traceCtx, expectedNetworkCount, trace);
            // The XML hash is read from the ref cell at this moment, so the overlay records
            // whatever value the caller last stored there.
            var overlay = ArtifactTraceProjector.overlayToJsonObject(activeObservedLayer, activeProjectionMode, runId, stateScan, activeObservedArtifactSha, stSha, xmlShaOpt.contents, sourceMapSha, projected);
            // A deep copy is what gets normalized in place and returned, leaving the object from
            // overlayToJsonObject unchanged.
            return ControlMonitorRuntime.normalizeInstructionObservationOverlayInPlace(fullId, bundleManifestSha, scanPeriodMs, overlay.DeepClone().AsObject());
        }

        internal static bool ReadBoolFromState(FSharpMap<string, ScalarValue> st, string nm)
        {
            // TryFind returns None (null) for an absent name.
            var found = MapModule.TryFind(nm, st);
            // A missing name or a non-boolean value reads as false, so absence and a stored false
            // look the same to callers.
            return found != null && found.Value is ScalarValue.BooleanValue b && b.Item;
        }

        internal static int ReadIntFromState(FSharpMap<string, ScalarValue> st, string nm)
        {
            var found = MapModule.TryFind(nm, st);
            // A missing name or a non-integer value reads as 0, which cannot be told apart from a
            // stored 0.
            return found != null && found.Value is ScalarValue.IntegerValue i ? i.Item : 0;
        }

        /// <summary>
        /// Runs after the bundle compiled. It first reports a missing or mistyped plant input, then
        /// prepares runners through the supplied function or the canonical preparation, and hands
        /// the prepared bundle to RunPreparedArtifactScan. Each failure before the scan returns a
        /// summary with zero scans and a non-executed receipt.
        /// </summary>
        internal static StudioArtifactSilsSummary RunStudioArtifactSilsCore(
            string runId,
            string documentKey,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            bool verifyLdEquivalence,
            int captureFramesLimit,
            FSharpOption<FSharpFunc<DsRtSilsRuntime.CompiledSilsRtBundle, FSharpFunc<bool, FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>>>> prepareBundleOpt,
            string provisionalTargetLayer,
            DsRtSilsRuntime.CompiledSilsRtBundle compiled,
            FSharpOption<Tuple<string, PlantPortType, RtHils.RtSlotKind, int, int>> missingInputOpt)
        {
            // The input check comes before preparation, so a binding problem is reported as
            // UNSUPPORTED with UNBOUND_PLANT_INPUT without generating ST or LD.
            if (missingInputOpt != null)
            {
                var channel = missingInputOpt.Value.Item1;
                var dataType = missingInputOpt.Value.Item2;
                // The message names the channel and its expected port type, and is reused for the
                // receipt detail, the fault and the log line.
                var loadErr = $"Required input channel '{channel}' ({dataType}) is missing or type-mismatched in bound vPlant SensorOutputs.";
                var verdict = "UNSUPPORTED";
                var reasonCode = "UNBOUND_PLANT_INPUT";
                // No ST hash is passed, so this receipt has no loadedStSha256 key.
                var receipt = buildNonExecutedArtifactReceipt(runId, "DS_ARTIFACT_RT", provisionalTargetLayer, ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), null, plants, scanPeriodMs, verdict, reasonCode, loadErr);
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: verdict,
                    reasonCodeOpt: FSharpOption<string>.Some(reasonCode),
                    controllerKind: "DS_ARTIFACT_RT",
                    targetLayer: provisionalTargetLayer,
                    programName: compiled.programName,
                    loadedArtifactSha256: "",
                    ioBindingSha256: compiled.ioBindingSha256,
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: FSharpOption<string>.Some("UNBOUND_PLANT_INPUT: " + loadErr),
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton("[DS_ARTIFACT_RT][UNSUPPORTED] UNBOUND_PLANT_INPUT: " + loadErr));
            }

            // The custom preparer is curried: it is applied first to the compiled bundle, then to
            // the LD flag. Without it, the canonical preparation compiles the DSL source again.
            var prepared =
                prepareBundleOpt != null
                    ? prepareBundleOpt.Value.Invoke(compiled).Invoke(verifyLdEquivalence)
                    : prepareCanonicalStudioArtifactBundle(ds2Source, scanPeriodMs, verifyLdEquivalence);

            if (prepared.IsError)
            {
                // Only an error whose first item is exactly "UNSUPPORTED" keeps that verdict; any
                // other value, including the canonical "FAIL", becomes FAIL. The second and third
                // items become the reason code and the detail.
                var verdict = string.Equals(prepared.ErrorValue.Item1, "UNSUPPORTED") ? "UNSUPPORTED" : "FAIL";
                var reasonCode = prepared.ErrorValue.Item2;
                var detail = prepared.ErrorValue.Item3;
                var receipt = buildNonExecutedArtifactReceipt(runId, "DS_ARTIFACT_RT", provisionalTargetLayer, ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), null, plants, scanPeriodMs, verdict, reasonCode, detail);
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: verdict,
                    reasonCodeOpt: FSharpOption<string>.Some(reasonCode),
                    controllerKind: "DS_ARTIFACT_RT",
                    targetLayer: provisionalTargetLayer,
                    programName: compiled.programName,
                    loadedArtifactSha256: "",
                    ioBindingSha256: compiled.ioBindingSha256,
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: FSharpOption<string>.Some(reasonCode + ": " + detail),
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton($"[DS_ARTIFACT_RT][{verdict}] {reasonCode}: {detail}"));
            }

            // Only a successful preparation reaches here, and the Result itself is passed on to
            // the scan.
            return RunPreparedArtifactScan(
                runId,
                documentKey,
                ds2Source,
                plants,
                entryWorkRef,
                terminalWorkRef,
                scanPeriodMs,
                maxScans,
                verifyLdEquivalence,
                captureFramesLimit,
                compiled,
                prepared);
        }

        /// <summary>
        /// Public entry for the in-process artifact run; the optional preparer lets a caller
        /// substitute its own runner preparation for the canonical one.
        /// </summary>
        public static StudioArtifactSilsSummary runStudioArtifactSilsWithPrepared(
            string runId,
            string documentKey,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            bool verifyLdEquivalence,
            int captureFramesLimit,
            FSharpOption<FSharpFunc<DsRtSilsRuntime.CompiledSilsRtBundle, FSharpFunc<bool, FSharpResult<PreparedStudioArtifactBundle, Tuple<string, string, string>>>>> prepareBundleOpt)
        {
            // C-03: Enforce runtime capacity before compilation mapping loop!
            long scanPeriodNs = scanPeriodMs * 1000000L;
            // Each plant's period must be positive, no longer than the scan period, and divide it
            // exactly. With scanPeriodMs 10 (10,000,000 ns), a plant at 2,500,000 ns passes with
            // four steps per scan, one at 3,000,000 ns fails with remainder 1,000,000, and one at
            // 20,000,000 ns fails for being longer. A failure reaches the caller as an
            // InvalidOperationException, not as a receipt.
            foreach (var p in plants)
            {
                if (p.PeriodNs <= 0L || scanPeriodNs < p.PeriodNs || scanPeriodNs % p.PeriodNs != 0L)
                {
                    var msg = FormattableString.Invariant(
                        $"SILS_ECAPABILITY: PLC scanPeriodMs ({scanPeriodMs}ms = {scanPeriodNs} ns) must be a positive integer multiple of vPlant '{p.InstanceId}' period ({p.PeriodNs} ns).");
                    throw new InvalidOperationException(msg);
                }
            }

            // The layer reflects only what was requested, and becomes the targetLayer of any
            // early-exit summary.
            var provisionalTargetLayer = verifyLdEquivalence ? "ST_AND_LD_LOCKSTEP" : "ST";

            // P0: Compile DSL to SDF/IR bundle
            var compileResult = DsRtSilsRuntime.compileSilsBundleForPlants(ds2Source, scanPeriodMs, FSharpList<PlantProgram>.Empty);
            // A compile error yields an UNSUPPORTED receipt built without a bundle, so it carries
            // the "UNCOMPILED" fallbacks.
            if (compileResult.IsError)
            {
                var reasonCode = compileResult.ErrorValue.Item1;
                var detail = compileResult.ErrorValue.Item2;
                var receipt = buildNonExecutedArtifactReceipt(runId, "DS_ARTIFACT_RT", provisionalTargetLayer, ds2Source, null, null, plants, scanPeriodMs, "UNSUPPORTED", reasonCode, detail);
                // The verdict is read back from the sealed receipt when it has one, falling back
                // to "UNSUPPORTED".
                var verdict =
                    receipt != null && receipt.ContainsKey("verdict") && receipt["verdict"] != null
                        ? receipt["verdict"].GetValue<string>()
                        : "UNSUPPORTED";
                // No bundle exists, so the program name is "UNCOMPILED" and the binding hash is
                // empty.
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: verdict,
                    reasonCodeOpt: FSharpOption<string>.Some(reasonCode),
                    controllerKind: "DS_ARTIFACT_RT",
                    targetLayer: provisionalTargetLayer,
                    programName: "UNCOMPILED",
                    loadedArtifactSha256: "",
                    ioBindingSha256: "",
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: FSharpOption<string>.Some(reasonCode + ": " + detail),
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton(reasonCode + ": " + detail));
            }

            var compiled = compileResult.ResultValue;

            // S7: Dynamic channel check
            var declaredSensorChannels = MapModule.OfSeq(
                plants.SelectMany(p => p.Ports
                    .Where(pt => pt.Direction.Equals(PlantPortDirection.SensorOutput))
                    .Select(pt => Tuple.Create(pt.Channel, pt.ValueType))));
            // Sensor channels from every plant are gathered into one map from channel to value
            // type; if two plants declare the same channel, the later type wins. The first
            // compiled input binding whose channel is absent or whose type differs is kept, and
            // FirstOrDefault gives null when all of them match.
            var missingInput = compiled.inputPlantChannels.FirstOrDefault(binding =>
            {
                var declaredType = MapModule.TryFind(binding.Item1, declaredSensorChannels);
                return declaredType == null || !declaredType.Value.Equals(binding.Item2);
            });
            // Null maps to None, which tells RunStudioArtifactSilsCore that every input is bound.
            var missingInputOpt =
                missingInput == null
                    ? null
                    : FSharpOption<Tuple<string, PlantPortType, RtHils.RtSlotKind, int, int>>.Some(missingInput);

            // With no plants but plant I/O required, the run stops here with UNBOUND_PLANT, before
            // RunStudioArtifactSilsCore could report UNBOUND_PLANT_INPUT. When no plant I/O is
            // required but input channels exist, the empty map makes the first of them count as
            // missing.
            if (plants.IsEmpty && compiled.requiresPlantIo)
            {
                const string unboundDetail = "DSL declares physical/plant I/O channels, but no vPlant profile/instance was bound. Silent MILS fallback is prohibited.";
                var receipt = buildNonExecutedArtifactReceipt(runId, "DS_ARTIFACT_RT", provisionalTargetLayer, ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), null, plants, scanPeriodMs, "UNSUPPORTED", "UNBOUND_PLANT", unboundDetail);
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: "UNSUPPORTED",
                    reasonCodeOpt: FSharpOption<string>.Some("UNBOUND_PLANT"),
                    controllerKind: "DS_ARTIFACT_RT",
                    targetLayer: provisionalTargetLayer,
                    programName: compiled.programName,
                    loadedArtifactSha256: "",
                    ioBindingSha256: compiled.ioBindingSha256,
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: FSharpOption<string>.Some("UNBOUND_PLANT: " + unboundDetail),
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton("[DS_ARTIFACT_RT][UNSUPPORTED] UNBOUND_PLANT: " + unboundDetail));
            }

            // The missing-input result is passed on rather than acted on here, so the core reports
            // it with its own receipt.
            return RunStudioArtifactSilsCore(
                runId,
                documentKey,
                ds2Source,
                plants,
                entryWorkRef,
                terminalWorkRef,
                scanPeriodMs,
                maxScans,
                verifyLdEquivalence,
                captureFramesLimit,
                prepareBundleOpt,
                provisionalTargetLayer,
                compiled,
                missingInputOpt);
        }

        /// <summary>
        /// Resolves which external command to run and returns NOT_RUN when none is available or it
        /// cannot be split; otherwise it passes the command and its parts to RunExternalIecCommand.
        /// </summary>
        internal static StudioArtifactSilsSummary RunExternalIecWithRunner(
            string runId,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            FSharpOption<string> externalRunnerCmdOpt,
            DsRtSilsRuntime.CompiledSilsRtBundle compiled,
            byte[] stBytes,
            string stSha)
        {
            // The toolchain is probed on every call, even when an explicit command is given,
            // because its reason code is what a NOT_RUN summary reports.
            var catEvidence = XilsTargetCapabilities.probeExternalIecToolchain();
            // A caller command wins only when it is present and not blank; otherwise the probe's
            // configured command is used, which may itself be None.
            var resolvedCmd =
                externalRunnerCmdOpt != null && !string.IsNullOrWhiteSpace(externalRunnerCmdOpt.Value)
                    ? externalRunnerCmdOpt
                    : catEvidence.CustomRunnerCmdValue;

            // NOT_RUN carries no fault because nothing failed; the host has no runner to use.
            if (resolvedCmd == null)
            {
                var blockedReason = catEvidence.ReasonCodeText;
                const string notInstalledDetail = "No external IEC 61131-3 ST compiler/runtime (iec2c/matiec or MELRONOR_EXTERNAL_IEC_CMD) is installed on this host.";
                // The receipt records the ST hash even though nothing ran, so it still names the
                // artifact that would have been loaded.
                var receipt = buildNonExecutedArtifactReceipt(runId, "EXTERNAL_IEC_RT", "ST", ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), FSharpOption<string>.Some(stSha), plants, scanPeriodMs, "NOT_RUN", blockedReason, notInstalledDetail);
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: "NOT_RUN",
                    reasonCodeOpt: FSharpOption<string>.Some(blockedReason),
                    controllerKind: "EXTERNAL_IEC_RT",
                    targetLayer: "ST",
                    programName: compiled.programName,
                    loadedArtifactSha256: "",
                    ioBindingSha256: compiled.ioBindingSha256,
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: null,
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton("[EXTERNAL_IEC_RT][NOT_RUN] " + blockedReason + ": " + notInstalledDetail));
            }

            var cmd = resolvedCmd.Value;
            // A null split result is reported as EXTERNAL_IEC_INVALID_CMD with a NOT_RUN verdict,
            // again without a fault.
            var splitCmd = ArtifactScanExternalIec.splitCommandLine(cmd);
            if (splitCmd == null)
            {
                var receipt = buildNonExecutedArtifactReceipt(runId, "EXTERNAL_IEC_RT", "ST", ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), FSharpOption<string>.Some(stSha), plants, scanPeriodMs, "NOT_RUN", "EXTERNAL_IEC_INVALID_CMD", "External runner command was empty.");
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: "NOT_RUN",
                    reasonCodeOpt: FSharpOption<string>.Some("EXTERNAL_IEC_INVALID_CMD"),
                    controllerKind: "EXTERNAL_IEC_RT",
                    targetLayer: "ST",
                    programName: compiled.programName,
                    loadedArtifactSha256: "",
                    ioBindingSha256: compiled.ioBindingSha256,
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: null,
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton("[EXTERNAL_IEC_RT][NOT_RUN] Empty command."));
            }

            // Both the raw command text and its split parts are passed on.
            return RunExternalIecCommand(
                runId,
                ds2Source,
                plants,
                entryWorkRef,
                terminalWorkRef,
                scanPeriodMs,
                maxScans,
                compiled,
                stBytes,
                stSha,
                cmd,
                splitCmd);
        }

        // ---------------------------------------------------------
        // AC-S37: Actual External IEC Closed-Loop Executor
        // ---------------------------------------------------------

        public static StudioArtifactSilsSummary runExternalIecClosedLoop(
            string runId,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            FSharpOption<string> externalRunnerCmdOpt)
        {
            // C-03: Enforce runtime capacity before compilation mapping loop!
            long scanPeriodNs = scanPeriodMs * 1000000L;
            // Same period rule as the artifact entry point, checked before any compilation: 10 ms
            // with a plant period of 4,000,000 ns fails because 10,000,000 leaves a remainder of
            // 2,000,000.
            foreach (var p in plants)
            {
                if (p.PeriodNs <= 0L || scanPeriodNs < p.PeriodNs || scanPeriodNs % p.PeriodNs != 0L)
                {
                    var msg = FormattableString.Invariant(
                        $"SILS_ECAPABILITY: PLC scanPeriodMs ({scanPeriodMs}ms = {scanPeriodNs} ns) must be a positive integer multiple of vPlant '{p.InstanceId}' period ({p.PeriodNs} ns).");
                    throw new InvalidOperationException(msg);
                }
            }

            // P0: Compile DSL to SDF/IR bundle
            var compileResult = DsRtSilsRuntime.compileSilsBundleForPlants(ds2Source, scanPeriodMs, FSharpList<PlantProgram>.Empty);
            // A DSL compile error produces an UNSUPPORTED receipt under EXTERNAL_IEC_RT with
            // target layer ST and no ST hash.
            if (compileResult.IsError)
            {
                var reasonCode = compileResult.ErrorValue.Item1;
                var detail = compileResult.ErrorValue.Item2;
                var receipt = buildNonExecutedArtifactReceipt(runId, "EXTERNAL_IEC_RT", "ST", ds2Source, null, null, plants, scanPeriodMs, "UNSUPPORTED", reasonCode, detail);
                var verdict =
                    receipt != null && receipt.ContainsKey("verdict") && receipt["verdict"] != null
                        ? receipt["verdict"].GetValue<string>()
                        : "UNSUPPORTED";
                // No bundle exists, so the program name is "UNCOMPILED" and the binding hash is
                // empty.
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: verdict,
                    reasonCodeOpt: FSharpOption<string>.Some(reasonCode),
                    controllerKind: "EXTERNAL_IEC_RT",
                    targetLayer: "ST",
                    programName: "UNCOMPILED",
                    loadedArtifactSha256: "",
                    ioBindingSha256: "",
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: FSharpOption<string>.Some(reasonCode + ": " + detail),
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton(reasonCode + ": " + detail));
            }

            var compiled = compileResult.ResultValue;

            // Compile to ST directly for external runner
            var res = Melronor.Codegen.PlcProgram.compile(ds2Source, scanPeriodMs);
            // If ST compilation fails here, the run is reported as a compile failure and nothing is
            // handed to the external runner.
            if (!string.Equals(res["status"].GetValue<string>(), "OK"))
            {
                // Missing diagnostics become an empty string here, whereas
                // prepareCanonicalStudioArtifactBundle calls ToJsonString on the node directly.
                var diags = res["diagnostics"]?.ToJsonString() ?? "";
                // The receipt carries the bundle but no ST hash, since ST generation is what
                // failed.
                var receipt = buildNonExecutedArtifactReceipt(runId, "EXTERNAL_IEC_RT", "ST", ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), null, plants, scanPeriodMs, "FAIL", "PLC_SILS_COMPILE_FAIL", diags);
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: "FAIL",
                    reasonCodeOpt: FSharpOption<string>.Some("PLC_SILS_COMPILE_FAIL"),
                    controllerKind: "EXTERNAL_IEC_RT",
                    targetLayer: "ST",
                    programName: compiled.programName,
                    loadedArtifactSha256: "",
                    ioBindingSha256: compiled.ioBindingSha256,
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: FSharpOption<string>.Some("PLC_SILS_COMPILE_FAIL: " + diags),
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton("[EXTERNAL_IEC_RT][FAIL] PLC_SILS_COMPILE_FAIL: " + diags));
            }
            // The ST text from this second compile is what the external runner receives.
            var stText = res["st"]["text"].GetValue<string>();
            var stBytes = Encoding.UTF8.GetBytes(stText);
            // The hash is "sha256:" followed by the lowercase hex digest of the UTF-8 bytes; later
            // receipts record it as loadedStSha256.
            var stSha = "sha256:" + Convert.ToHexString(SHA256.HashData(stBytes)).ToLowerInvariant();

            // Here the plant check comes after ST generation, so a missing plant is reported with
            // the ST hash in the receipt; this method makes no per-channel sensor check.
            if (plants.IsEmpty && compiled.requiresPlantIo)
            {
                const string unboundDetail = "DSL declares physical/plant I/O channels, but no vPlant profile/instance was bound.";
                var receipt = buildNonExecutedArtifactReceipt(runId, "EXTERNAL_IEC_RT", "ST", ds2Source, FSharpOption<DsRtSilsRuntime.CompiledSilsRtBundle>.Some(compiled), FSharpOption<string>.Some(stSha), plants, scanPeriodMs, "UNSUPPORTED", "UNBOUND_PLANT", unboundDetail);
                return new StudioArtifactSilsSummary(
                    runId: runId,
                    verdict: "UNSUPPORTED",
                    reasonCodeOpt: FSharpOption<string>.Some("UNBOUND_PLANT"),
                    controllerKind: "EXTERNAL_IEC_RT",
                    targetLayer: "ST",
                    programName: compiled.programName,
                    loadedArtifactSha256: "",
                    ioBindingSha256: compiled.ioBindingSha256,
                    usesModelStep: 0,
                    stLdEquivalent: false,
                    totalScans: 0L,
                    completed: false,
                    terminalWorkId: "",
                    faultOpt: FSharpOption<string>.Some("UNBOUND_PLANT: " + unboundDetail),
                    receiptJson: receipt,
                    finalSilsFrameJson: null,
                    finalMonitorFrameJson: null,
                    sampledFramesJson: new JsonArray(),
                    logLines: ListModule.Singleton("[EXTERNAL_IEC_RT][UNSUPPORTED] UNBOUND_PLANT: " + unboundDetail));
            }

            // The bundle, the ST bytes and their hash all go on to command resolution.
            return RunExternalIecWithRunner(
                runId,
                ds2Source,
                plants,
                entryWorkRef,
                terminalWorkRef,
                scanPeriodMs,
                maxScans,
                externalRunnerCmdOpt,
                compiled,
                stBytes,
                stSha);
        }
    }
}
