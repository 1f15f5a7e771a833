/*
 * Builds and compares equivalence results between a model controller compiled from DS2 source and
 * a runtime plan executed by the RT engine, and records each outcome as a sealed JSON receipt
 * wrapped in an EquivalenceSummary. The public entry points first check the request: fixed 10 ms
 * period, no host-only policies, at least one plant where needed. They then compile the RT bundle
 * and the model program and decode the plan bytes into an engine. Any failure on that path becomes
 * an UNSUPPORTED summary built by buildUnsupportedSummary. A successful setup is handed on to the
 * lockstep or replay runners. The remaining helpers supply the receipt fields, plant-value
 * comparison and formatting, and the record's structural hash and equality.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Security.Cryptography;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.ArtifactScan;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class XilsEquivalenceRuntime
    {
        /// <summary>
        /// Folds one field hash into the running accumulator: the result is the fixed constant plus
        /// hash plus acc shifted left 6 plus acc shifted right 2. For example, acc = 4 gives 256 +
        /// 1 = 257 before hash and the constant are added. In C#'s default unchecked context the
        /// sums wrap on overflow rather than throw. Because each step depends on the previous acc,
        /// the order of Mix calls changes the final value.
        /// </summary>
        private static int Mix(int acc, int hash)
        {
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        /// <summary>
        /// Maps a null string to 0 so absent hashes still mix in. On modern .NET, string hash codes
        /// are randomized per process, so summary hashes are only meaningful inside one run.
        /// </summary>
        private static int StringHash(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Produces the structural hash used by both GetHashCode overloads. It starts from 0 and
        /// mixes every summary field in a fixed order, ending with runId. Option and JsonObject
        /// fields go through F#'s generic hash with the supplied comparer. Plain strings use
        /// StringHash.
        /// </summary>
        internal static int ComputeSummaryHash(IEqualityComparer comp, EquivalenceSummary summary)
        {
            int acc = 0;
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, summary.receiptJsonValue));
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, summary.firstDivergenceValue));
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, summary.rtCompletedScanValue));
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, summary.modelCompletedScanValue));
            // A long does not fit the int accumulator, so its two 32-bit halves are XORed. For
            // example, 0x1_0000_0003 gives low 3 and high 1, so 3 ^ 1 = 2.
            long totalScans = summary.totalScansValue;
            acc = Mix(acc, (int)totalScans ^ (int)(totalScans >> 32));
            acc = Mix(acc, StringHash(summary.modelManifestSha256Value));
            acc = Mix(acc, StringHash(summary.loadedArtifactSha256Value));
            acc = Mix(acc, StringHash(summary.corePlanSha256Value));
            acc = Mix(acc, StringHash(summary.sourceSha256Value));
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, summary.detailOptValue));
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, summary.reasonCodeOptValue));
            acc = Mix(acc, summary.equivalentValue ? 1 : 0);
            acc = Mix(acc, StringHash(summary.verdictValue));
            acc = Mix(acc, StringHash(summary.modeValue));
            acc = Mix(acc, StringHash(summary.runIdValue));
            return acc;
        }

        /// <summary>
        /// Compares the summary fields that Equals(EquivalenceSummary, IEqualityComparer) does not
        /// check itself: the four hashes, the scan count, both completed-scan options, the first
        /// divergence and the receipt. Cheap string and long checks come first so that &amp;&amp;
        /// can stop before the structural comparisons of options and JSON run.
        /// </summary>
        internal static bool SummaryFieldsEqualWithComparer(EquivalenceSummary left, EquivalenceSummary right, IEqualityComparer comp)
        {
            return string.Equals(left.sourceSha256Value, right.sourceSha256Value)
                && string.Equals(left.corePlanSha256Value, right.corePlanSha256Value)
                && string.Equals(left.loadedArtifactSha256Value, right.loadedArtifactSha256Value)
                && string.Equals(left.modelManifestSha256Value, right.modelManifestSha256Value)
                && left.totalScansValue == right.totalScansValue
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left.modelCompletedScanValue, right.modelCompletedScanValue)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left.rtCompletedScanValue, right.rtCompletedScanValue)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left.firstDivergenceValue, right.firstDivergenceValue)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left.receiptJsonValue, right.receiptJsonValue);
        }

        /// <summary>
        /// Counterpart used by the comparer-less Equals. It uses F#'s ER (equivalence-relation)
        /// generic equality and also covers detailOpt, which the caller does not check itself. With
        /// the caller's checks, all fields are covered, matching what ComputeSummaryHash mixes in.
        /// </summary>
        internal static bool SummaryFieldsEqual(EquivalenceSummary left, EquivalenceSummary right)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.detailOptValue, right.detailOptValue)
                && string.Equals(left.sourceSha256Value, right.sourceSha256Value)
                && string.Equals(left.corePlanSha256Value, right.corePlanSha256Value)
                && string.Equals(left.loadedArtifactSha256Value, right.loadedArtifactSha256Value)
                && string.Equals(left.modelManifestSha256Value, right.modelManifestSha256Value)
                && left.totalScansValue == right.totalScansValue
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.modelCompletedScanValue, right.modelCompletedScanValue)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.rtCompletedScanValue, right.rtCompletedScanValue)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.firstDivergenceValue, right.firstDivergenceValue)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.receiptJsonValue, right.receiptJsonValue);
        }

        /// <summary>
        /// Turns an ordered list of name/value pairs into a JsonObject. Assigning through the
        /// indexer overwrites an existing key, so for duplicate names the later pair wins; receipt
        /// builders rely on this to let appended extra fields replace defaults. A null value
        /// becomes a JSON null property.
        /// </summary>
        internal static JsonObject @record(FSharpList<Tuple<string, JsonNode>> fields)
        {
            JsonObject obj = new JsonObject();
            foreach (Tuple<string, JsonNode> field in fields)
            {
                // A JsonNode can belong to only one parent. Assigning a node that is already
                // attached elsewhere throws, so callers must pass fresh or cloned nodes.
                obj[field.Item1] = field.Item2;
            }
            return obj;
        }

        /// <summary>
        /// Compares two plant values of the same kind. Int32 values must match exactly. Float32
        /// values match within an absolute tolerance of 1e-5: 1.0 and 1.000005 are equal, while 1.0
        /// and 1.00002 are not. A NaN never matches, because the comparison with NaN is false.
        /// Values of different kinds are never equal.
        /// </summary>
        internal static bool plantValEquals(PlantValue a, PlantValue b)
        {
            switch (a)
            {
                case PlantValue.PlantInt32 left:
                    return b is PlantValue.PlantInt32 rightInt && left.Item == rightInt.Item;
                case PlantValue.PlantFloat32 left:
                    return b is PlantValue.PlantFloat32 rightFloat && MathF.Abs(left.Item - rightFloat.Item) <= 1e-05f;
                default:
                    // Any value that is neither Int32 nor Float32 is cast to PlantBool here. It
                    // then matches only a PlantBool with the same flag.
                    return b is PlantValue.PlantBool rightBool && ((PlantValue.PlantBool)a).Item == rightBool.Item;
            }
        }

        /// <summary>
        /// Renders a plant value as text that does not depend on the machine culture. Integers use
        /// invariant digits and floats use invariant "G9". Nine significant digits are enough to
        /// round-trip any float32, so 0.1f prints as 0.100000001. Booleans print as lowercase
        /// true/false, as in JSON.
        /// </summary>
        internal static string plantValStr(PlantValue value)
        {
            switch (value)
            {
                case PlantValue.PlantInt32 intValue:
                    return intValue.Item.ToString(CultureInfo.InvariantCulture);
                case PlantValue.PlantFloat32 floatValue:
                    return floatValue.Item.ToString("G9", CultureInfo.InvariantCulture);
                default:
                    return ((PlantValue.PlantBool)value).Item ? "true" : "false";
            }
        }

        /// <summary>
        /// Chooser for plcReleaseMapOfBundle, where a null return means F# None. It yields a pair
        /// of channel name and release value only for output bindings that have a channel and a
        /// Boolean, Integer or Real release value. Inputs, unnamed channels and other scalar kinds
        /// are dropped.
        /// </summary>
        private static FSharpOption<Tuple<string, PlantValue>> TryReleaseBinding(IoChannelBindingV2 ch)
        {
            // F# None is null at runtime, so the PLC address is used only when no plant channel is
            // set.
            FSharpOption<string> channel = ch.PlantChannel ?? ch.PlcAddressOpt;
            if (!ch.Direction.IsIoDirOutput || channel == null)
            {
                return null;
            }
            PlantValue value;
            switch (ch.ReleaseValue)
            {
                case ScalarValue.BooleanValue boolValue:
                    value = PlantValue.NewPlantBool(boolValue.Item);
                    break;
                case ScalarValue.IntegerValue intValue:
                    value = PlantValue.NewPlantInt32(intValue.Item);
                    break;
                case ScalarValue.RealValue realValue:
                    value = PlantValue.NewPlantFloat32(realValue.Item);
                    break;
                default:
                    return null;
            }
            return FSharpOption<Tuple<string, PlantValue>>.Some(Tuple.Create(channel.Value, value));
        }

        /// <summary>
        /// Builds the map from channel name to release value for every qualifying output in the
        /// lowered IO plan. Map.ofList inserts in list order, so if two bindings name the same
        /// channel, the later one in the plan wins.
        /// </summary>
        internal static FSharpMap<string, PlantValue> plcReleaseMapOfBundle(DsRtSilsRuntime.CompiledSilsRtBundle rtBundle)
        {
            FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, PlantValue>>> binder =
                FuncConvert.FromFunc<IoChannelBindingV2, FSharpOption<Tuple<string, PlantValue>>>(TryReleaseBinding);
            return MapModule.OfList(ListModule.Choose(binder, rtBundle.lowered.IoPlan.Channels));
        }

        private static Tuple<string, JsonNode> Field(string name, JsonNode value)
        {
            return Tuple.Create(name, value);
        }

        /// <summary>
        /// Serializes any value to a JsonNode with default System.Text.Json options. Passing 0L or
        /// 0 gives a JSON number and passing a string gives a JSON string.
        /// </summary>
        private static JsonNode Json<T>(T value)
        {
            return JsonSerializer.SerializeToNode(value);
        }

        /// <summary>
        /// Formats the clock profile tag, so a 10 ms scan becomes "LOCKSTEP_10MS".
        /// </summary>
        private static string ClockProfile(int scanMs)
        {
            return "LOCKSTEP_" + scanMs.ToString(CultureInfo.InvariantCulture) + "MS";
        }

        private static string FixedPeriodMessage(int scanPeriodMs)
        {
            return "DS_MODEL_RT reference baseline requires fixed 10ms scanPeriodMs (got " + scanPeriodMs.ToString(CultureInfo.InvariantCulture) + "ms).";
        }

        /// <summary>
        /// Assembles and seals the receipt for a comparison that actually ran. The field order and
        /// the constant fields mirror buildUnsupportedSummary. Artifact hashes come from the RT
        /// bundle after normalization, and the model manifest hash comes from the model program.
        /// extraFields are appended after the defaults, so a same-named extra field replaces the
        /// default. The diff arrays are inserted as they are, not cloned, so they must not already
        /// belong to another JSON node.
        /// </summary>
        internal static JsonObject buildEquivalenceReceipt(string runId, string mode, DsRtSilsRuntime.CompiledSilsRtBundle rtBundle, SilsProgram silsProg, FSharpList<PlantProgram> plants, string scenarioSha256, long totalScans, string verdict, bool eq, int unwrittenDiffCount, JsonArray unwrittenReleaseDiffs, JsonArray zeroDurPhaseDiffs, FSharpOption<JsonObject> firstDivOpt, FSharpList<Tuple<string, JsonNode>> extraFields)
        {
            // With no plants, the plant hashes are taken over fixed sentinel strings instead of
            // real plant programs, so the receipt still carries well-formed digests for the
            // plant-model and plant-instance fields.
            Tuple<string, string> plantHashes = plants.IsEmpty
                ? Tuple.Create(
                    XilsReceiptContract.sha256Utf8Prefixed("NO_PLANT_MODEL_FIXED_INPUT_REPLAY"),
                    XilsReceiptContract.sha256Utf8Prefixed("NO_PLANT_INSTANCE_FIXED_INPUT_REPLAY"))
                : XilsReceiptContract.computePlantHashes(plants);
            string plantModelSha = plantHashes.Item1;
            string plantInstanceSha = plantHashes.Item2;
            // Clamps the period to at least 1 ms for the clock profile label. A zero or negative
            // period becomes LOCKSTEP_1MS.
            int scanMs = Math.Max(1, rtBundle.scanPeriodMs);
            long scanPeriodNs = rtBundle.plan.ScanPeriodNs;

            var fields = new List<Tuple<string, JsonNode>>
            {
                Field("schema", Json("melronor-xils-receipt/1.0")),
                Field("runId", Json(runId)),
                Field("comparisonMode", Json(mode)),
                Field("referenceController", Json("DS_MODEL_RT")),
                Field("candidateController", Json("DS_RT_PC")),
                Field("executionConfig", Json("PLC_SILS")),
                Field("controllerKind", Json("DS_RT_PC")),
                Field("targetLayer", Json("IR")),
                Field("ioPlane", Json("VIRTUAL_MEMORY")),
                Field("inSource", Json(plants.IsEmpty ? "SCENARIO" : "VIRTUAL_PLANT")),
                Field("outTarget", Json(plants.IsEmpty ? "NONE" : "VIRTUAL_PLANT")),
                Field("outWriteOwner", Json("DS_RT_PC")),
                Field("requiredSensorsPhysical", Json(false)),
                Field("writeFramesSent", Json(0L)),
                Field("safeCutoffLevel", Json("NOT_APPLICABLE")),
                Field("safeCutoffVerified", Json(false)),
                Field("realControlProofValid", Json(false)),
                Field("realObservationReceiptValid", Json(false)),
                Field("runtimeIdentity", XilsReceiptContract.computeRuntimeIdentity()),
                Field("usesModelStep", Json(0)),
                Field("sourceSha256", Json(XilsReceiptContract.normalizeSha256(rtBundle.sourceSha256))),
                Field("sdfSha256", Json(XilsReceiptContract.normalizeSha256(rtBundle.sdfSha256))),
                Field("controlIrSha256", Json(XilsReceiptContract.normalizeSha256(rtBundle.controlIrSha256))),
                Field("ioBindingSha256", Json(XilsReceiptContract.normalizeSha256(rtBundle.ioBindingSha256))),
                Field("hmiSchemaSha256", Json(XilsReceiptContract.normalizeSha256(rtBundle.hmiSchemaSha256))),
                Field("corePlanSha256", Json(XilsReceiptContract.normalizeSha256(rtBundle.corePlanSha256))),
                Field("loadedArtifactSha256", Json(XilsReceiptContract.normalizeSha256(rtBundle.loadedArtifactSha256))),
                Field("loadedArtifactBytes", Json(rtBundle.planBytes.LongLength)),
                Field("modelManifestSha256", Json(silsProg.ManifestSha256)),
                Field("plantModelSha256", Json(plantModelSha)),
                Field("plantInstanceSha256", Json(plantInstanceSha)),
                Field("scenarioSha256", Json(scenarioSha256)),
                Field("numericProfile", Json("NUM-PLC-V2")),
                Field("clockProfile", Json(ClockProfile(scanMs))),
                Field("completedScans", Json(totalScans)),
                Field("totalScans", Json(totalScans)),
                Field("logicalTimeNs", Json((totalScans * scanPeriodNs).ToString(CultureInfo.InvariantCulture))),
                Field("jitterStatsNs", null),
                Field("physicalExecution", Json("NOT_RUN")),
                Field("vendorIdeImport", Json("NOT_RUN")),
                Field("physicalAcceptance", Json("NOT_RUN")),
                Field("verdict", Json(verdict)),
                Field("equivalent", Json(eq)),
                Field("unwrittenReleaseDiffCount", Json(unwrittenDiffCount)),
                Field("unwrittenReleaseDiffs", unwrittenReleaseDiffs),
                Field("zeroDurationOutputOnlyPhaseDiffs", zeroDurPhaseDiffs),
                Field("bindingDiff", JsonNode.Parse(rtBundle.bindingDiffJson)),
                Field("hmiHeadlessBypass", Json(true)),
                Field("hmiHeadlessBypassFlag", Json("HMI_CFG_HEADLESS_BYPASS")),
                Field("firstDivergence", firstDivOpt == null ? null : firstDivOpt.Value.DeepClone()),
            };

            // Validation and sealing run on the full field set. The verdict is then read back from
            // the sealed result rather than from the verdict argument.
            JsonObject receipt = XilsReceiptContract.validateAndSealReceipt(@record(ListModule.Append(ListModule.OfSeq(fields), extraFields)));
            string sealedVerdict = receipt["verdict"].GetValue<string>();
            // equivalent is true only when the caller reported equivalence and the sealed verdict
            // is exactly "PASS". A run flagged eq with any other verdict is recorded as not
            // equivalent. The indexer call assumes the sealed receipt still holds a string
            // verdict.
            receipt["equivalent"] = Json(eq && string.Equals(sealedVerdict, "PASS"));
            return receipt;
        }

        /// <summary>
        /// Builds the summary for a run that could not be set up. The receipt says zero scans,
        /// verdict UNSUPPORTED, equivalent false, and carries the given reason code and detail.
        /// Only the source hash is real, taken over the raw DS2 text. Artifacts that were never
        /// produced get the hash of the empty string, or JSON null when the caller passes an empty
        /// core or exec hash.
        /// </summary>
        internal static EquivalenceSummary buildUnsupportedSummary(string runId, string mode, string ds2Source, FSharpList<PlantProgram> plants, int scanPeriodMs, string coreSha, string execSha, string reasonCode, string detail)
        {
            int scanMs = Math.Max(1, scanPeriodMs);
            string sourceSha = XilsReceiptContract.sha256Utf8Prefixed(ds2Source);
            string emptySha = XilsReceiptContract.sha256Utf8Prefixed("");
            string plantModelSha = null;
            string plantInstanceSha = null;
            if (!plants.IsEmpty)
            {
                Tuple<string, string> plantHashes = XilsReceiptContract.computePlantHashes(plants);
                plantModelSha = plantHashes.Item1;
                plantInstanceSha = plantHashes.Item2;
            }
            // Derives a scenario digest from run id, clamped period and reason code. Run "r1" at
            // 10 ms with reason UNBOUND_PLANT hashes the text "XILS_EQ|r1|10|UNBOUND_PLANT".
            // Distinct runs and reasons therefore get distinct scenario hashes even though no
            // scenario ran.
            string scenarioSha = XilsReceiptContract.sha256Utf8Prefixed(
                "XILS_EQ|" + runId + "|" + scanMs.ToString(CultureInfo.InvariantCulture) + "|" + reasonCode);
            string inSource = plants.IsEmpty ? "SCENARIO" : "VIRTUAL_PLANT";
            string outTarget = plants.IsEmpty ? "NONE" : "VIRTUAL_PLANT";

            var fields = new List<Tuple<string, JsonNode>>
            {
                Field("schema", Json("melronor-xils-receipt/1.0")),
                Field("runId", Json(runId)),
                Field("comparisonMode", Json(mode)),
                Field("referenceController", Json("DS_MODEL_RT")),
                Field("candidateController", Json("DS_RT_PC")),
                Field("executionConfig", Json("PLC_SILS")),
                Field("controllerKind", Json("DS_RT_PC")),
                Field("targetLayer", Json("IR")),
                Field("ioPlane", Json("VIRTUAL_MEMORY")),
                Field("inSource", Json(inSource)),
                Field("outTarget", Json(outTarget)),
                Field("outWriteOwner", Json("DS_RT_PC")),
                Field("requiredSensorsPhysical", Json(false)),
                Field("writeFramesSent", Json(0L)),
                Field("safeCutoffLevel", Json("NOT_APPLICABLE")),
                Field("safeCutoffVerified", Json(false)),
                Field("realControlProofValid", Json(false)),
                Field("realObservationReceiptValid", Json(false)),
                Field("runtimeIdentity", XilsReceiptContract.computeRuntimeIdentity()),
                Field("usesModelStep", Json(0)),
                Field("sourceSha256", Json(sourceSha)),
                Field("sdfSha256", Json(emptySha)),
                Field("controlIrSha256", Json(emptySha)),
                Field("ioBindingSha256", Json(emptySha)),
                Field("bindingDiff", new JsonArray()),
                Field("hmiSchemaSha256", Json(emptySha)),
                Field("corePlanSha256", string.IsNullOrEmpty(coreSha) ? null : Json(coreSha)),
                Field("loadedArtifactSha256", string.IsNullOrEmpty(execSha) ? null : Json(execSha)),
                Field("loadedArtifactBytes", Json(0L)),
                Field("plantModelSha256", plantModelSha == null ? null : Json(plantModelSha)),
                Field("plantInstanceSha256", plantInstanceSha == null ? null : Json(plantInstanceSha)),
                Field("scenarioSha256", Json(scenarioSha)),
                Field("modelManifestSha256", null),
                Field("numericProfile", Json("NUM-PLC-V2")),
                Field("clockProfile", Json(ClockProfile(scanMs))),
                Field("completedScans", Json(0L)),
                Field("logicalTimeNs", Json("0")),
                Field("jitterStatsNs", null),
                Field("physicalExecution", Json("NOT_RUN")),
                Field("vendorIdeImport", Json("NOT_RUN")),
                Field("physicalAcceptance", Json("NOT_RUN")),
                Field("verdict", Json("UNSUPPORTED")),
                Field("equivalent", Json(false)),
                Field("reasonCode", Json(reasonCode)),
                Field("detail", Json(detail)),
                Field("totalScans", Json(0L)),
                Field("firstDivergence", null),
            };

            JsonObject receipt = XilsReceiptContract.validateAndSealReceipt(@record(ListModule.OfSeq(fields)));
            // Reads the verdict back defensively, falling back to UNSUPPORTED when the sealed
            // receipt is null or lacks a verdict.
            string verdict = receipt != null && receipt.ContainsKey("verdict") && receipt["verdict"] != null
                ? receipt["verdict"].GetValue<string>()
                : "UNSUPPORTED";
            // The returned summary has an empty model manifest hash, zero scans, and None for both
            // completed-scan values and the first divergence. Unlike the receipt, it keeps the raw
            // coreSha and execSha strings even when they are empty.
            return new EquivalenceSummary(runId, mode, verdict, false, FSharpOption<string>.Some(reasonCode), FSharpOption<string>.Some(detail), sourceSha, coreSha, execSha, "", 0L, null, null, null, receipt);
        }

        /// <summary>
        /// Runs a replay of a fixed per-scan input schedule at a hard-coded 10 ms period. The setup
        /// order matters: the bundle must compile first, because entry-work resolution needs its
        /// IR. The model program is compiled next, and the plan bytes are decoded into an RT engine
        /// last. Each failure returns an UNSUPPORTED summary carrying whatever hashes exist at that
        /// point. On success, ReplayFixedInputSchedule does the actual run with the bundle, model
        /// and engine.
        /// </summary>
        internal static EquivalenceSummary RunFixedInputReplay(string runId, string ds2Source, FSharpList<PlantProgram> plants, string entryWorkRef, FSharpMap<string, PlantValue>[] inputSchedule, SilsExecutionOptions options)
        {
            var bundleResult = DsRtSilsRuntime.compileSilsBundleForPlants(ds2Source, 10, plants);
            if (bundleResult.IsError)
            {
                // Compile errors carry their own reason code and detail, in Item1 and Item2. These
                // become the receipt's reasonCode and detail unchanged.
                return buildUnsupportedSummary(runId, "FIXED_INPUT_REPLAY", ds2Source, plants, 10, "", "", bundleResult.ErrorValue.Item1, bundleResult.ErrorValue.Item2);
            }
            DsRtSilsRuntime.CompiledSilsRtBundle bundle = bundleResult.ResultValue;
            FSharpOption<IrWork> entryWork = DsRtSilsRuntime.resolveWorkOpt(bundle.ir2, entryWorkRef);
            // If the reference cannot be resolved in the IR, the raw reference string is passed
            // on, and the model compiler decides what it means.
            string entryWorkId = entryWork != null ? entryWork.Value.QualifiedId : entryWorkRef;

            SilsProgram silsProg;
            try
            {
                silsProg = SilsIrCompiler.compileWithOptions(ds2Source, plants, entryWorkId, options);
            }
            catch (Exception ex)
            {
                return buildUnsupportedSummary(runId, "FIXED_INPUT_REPLAY", ds2Source, plants, 10, bundle.corePlanSha256, bundle.loadedArtifactSha256, "MODEL_SILS_PROFILE_UNSUPPORTED", ex.Message);
            }

            var engineResult = Melronor.Rt.RtHils.RtHilsEngine.FromPlanBytes(new ReadOnlySpan<byte>(bundle.planBytes));
            if (engineResult.IsError)
            {
                return buildUnsupportedSummary(runId, "FIXED_INPUT_REPLAY", ds2Source, plants, 10, bundle.corePlanSha256, bundle.loadedArtifactSha256, "RT_PLAN_DECODE_ERROR", engineResult.ErrorValue);
            }
            return ReplayFixedInputSchedule(runId, ds2Source, plants, inputSchedule, bundle, silsProg, engineResult.ResultValue);
        }

        /// <summary>
        /// Compares a model compiled from referenceDs2Source against an RT bundle that was built
        /// separately and may come from a different compile. The bundle's period must be exactly 10
        /// ms. The entry work is resolved against the bundle's IR, then the model is compiled and
        /// the plan is decoded. Each failure returns an UNSUPPORTED summary with the bundle's core
        /// and artifact hashes. On success, RunClosedLoopLockstep runs both sides against the
        /// plants for at most maxScans.
        /// </summary>
        public static EquivalenceSummary runCrossBundleClosedLoopComparison(string runId, string referenceDs2Source, DsRtSilsRuntime.CompiledSilsRtBundle rtBundle, FSharpList<PlantProgram> plants, string entryWorkRef, string terminalWorkRef, int maxScans, SilsExecutionOptions options)
        {
            // The period is checked before any compile work, so a wrong period costs nothing, and
            // the receipt records the actual period in its clock profile.
            if (rtBundle.scanPeriodMs != 10)
            {
                return buildUnsupportedSummary(runId, "INDEPENDENT_VPLANT_CLOSED_LOOP", referenceDs2Source, plants, rtBundle.scanPeriodMs, rtBundle.corePlanSha256, rtBundle.loadedArtifactSha256, "SILS_REQUEST_INVALID", FixedPeriodMessage(rtBundle.scanPeriodMs));
            }
            FSharpOption<IrWork> entryWork = DsRtSilsRuntime.resolveWorkOpt(rtBundle.ir2, entryWorkRef);
            string entryWorkId = entryWork != null ? entryWork.Value.QualifiedId : entryWorkRef;

            SilsProgram silsProg;
            try
            {
                silsProg = SilsIrCompiler.compileWithOptions(referenceDs2Source, plants, entryWorkId, options);
            }
            catch (Exception ex)
            {
                return buildUnsupportedSummary(runId, "INDEPENDENT_VPLANT_CLOSED_LOOP", referenceDs2Source, plants, rtBundle.scanPeriodMs, rtBundle.corePlanSha256, rtBundle.loadedArtifactSha256, "MODEL_SILS_PROFILE_UNSUPPORTED", ex.Message);
            }

            var engineResult = Melronor.Rt.RtHils.RtHilsEngine.FromPlanBytes(new ReadOnlySpan<byte>(rtBundle.planBytes));
            if (engineResult.IsError)
            {
                return buildUnsupportedSummary(runId, "INDEPENDENT_VPLANT_CLOSED_LOOP", referenceDs2Source, plants, rtBundle.scanPeriodMs, rtBundle.corePlanSha256, rtBundle.loadedArtifactSha256, "RT_PLAN_DECODE_ERROR", engineResult.ErrorValue);
            }
            return RunClosedLoopLockstep(runId, referenceDs2Source, rtBundle, plants, entryWorkRef, terminalWorkRef, maxScans, silsProg, engineResult.ResultValue);
        }

        /// <summary>
        /// Single-source entry point: it checks the request, compiles the RT bundle from the same
        /// DS2 source, and delegates to runCrossBundleClosedLoopComparison. The checks run in a
        /// fixed order, and the first one that fails picks the reason code: host policies or sensor
        /// sequences, then a period other than 10 ms, then an empty plant list, then a compile
        /// error. These early rejections pass empty core and exec hashes, so the receipt holds null
        /// for those fields.
        /// </summary>
        public static EquivalenceSummary runIndependentClosedLoopComparisonWithPeriod(string runId, string ds2Source, FSharpList<PlantProgram> plants, string entryWorkRef, string terminalWorkRef, int scanPeriodMs, int maxScans, SilsExecutionOptions options, bool hasHostLifecycleOrProduction)
        {
            // Sensor sequences and host lifecycle or production policies are rejected before the
            // period check. A request with both problems reports
            // HOST_ADAPTER_POLICY_NOT_IN_KERNEL.
            if (hasHostLifecycleOrProduction || !options.SensorSequences.IsEmpty)
            {
                return buildUnsupportedSummary(runId, "INDEPENDENT_VPLANT_CLOSED_LOOP", ds2Source, plants, scanPeriodMs, "", "", "HOST_ADAPTER_POLICY_NOT_IN_KERNEL", "Host-only sensorSequences, CallLifecycle, or SilsProduction policies are external adapters and are not silently equated with DS_RT_PC.");
            }
            if (scanPeriodMs != 10)
            {
                return buildUnsupportedSummary(runId, "INDEPENDENT_VPLANT_CLOSED_LOOP", ds2Source, plants, scanPeriodMs, "", "", "SILS_REQUEST_INVALID", FixedPeriodMessage(scanPeriodMs));
            }
            if (plants.IsEmpty)
            {
                return buildUnsupportedSummary(runId, "INDEPENDENT_VPLANT_CLOSED_LOOP", ds2Source, plants, scanPeriodMs, "", "", "UNBOUND_PLANT", "Closed-loop equivalence requires at least one vPlant program.");
            }
            var bundleResult = DsRtSilsRuntime.compileSilsBundleForPlants(ds2Source, Math.Max(1, scanPeriodMs), plants);
            if (bundleResult.IsError)
            {
                return buildUnsupportedSummary(runId, "INDEPENDENT_VPLANT_CLOSED_LOOP", ds2Source, plants, scanPeriodMs, "", "", bundleResult.ErrorValue.Item1, bundleResult.ErrorValue.Item2);
            }
            // The same DS2 text is passed as the reference source, so the model and the RT bundle
            // come from one source.
            return runCrossBundleClosedLoopComparison(runId, ds2Source, bundleResult.ResultValue, plants, entryWorkRef, terminalWorkRef, maxScans, options);
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class EquivalenceSummary : IEquatable<EquivalenceSummary>, IStructuralEquatable
        {
            internal string runIdValue;
            internal string modeValue;
            internal string verdictValue;
            internal bool equivalentValue;
            internal FSharpOption<string> reasonCodeOptValue;
            internal FSharpOption<string> detailOptValue;
            internal string sourceSha256Value;
            internal string corePlanSha256Value;
            internal string loadedArtifactSha256Value;
            internal string modelManifestSha256Value;
            internal long totalScansValue;
            internal FSharpOption<long> modelCompletedScanValue;
            internal FSharpOption<long> rtCompletedScanValue;
            internal FSharpOption<JsonObject> firstDivergenceValue;
            internal JsonObject receiptJsonValue;

            /// <summary>
            /// Stores every argument as given, with no validation or copying. The summary shares
            /// the same receipt JsonObject instance as the caller.
            /// </summary>
            public EquivalenceSummary(string runId, string mode, string verdict, bool equivalent, FSharpOption<string> reasonCodeOpt, FSharpOption<string> detailOpt, string sourceSha256, string corePlanSha256, string loadedArtifactSha256, string modelManifestSha256, long totalScans, FSharpOption<long> modelCompletedScanOpt, FSharpOption<long> rtCompletedScanOpt, FSharpOption<JsonObject> firstDivergenceOpt, JsonObject receiptJson)
            {
                runIdValue = runId;
                modeValue = mode;
                verdictValue = verdict;
                equivalentValue = equivalent;
                reasonCodeOptValue = reasonCodeOpt;
                detailOptValue = detailOpt;
                sourceSha256Value = sourceSha256;
                corePlanSha256Value = corePlanSha256;
                loadedArtifactSha256Value = loadedArtifactSha256;
                modelManifestSha256Value = modelManifestSha256;
                totalScansValue = totalScans;
                modelCompletedScanValue = modelCompletedScanOpt;
                rtCompletedScanValue = rtCompletedScanOpt;
                firstDivergenceValue = firstDivergenceOpt;
                receiptJsonValue = receiptJson;
            }

            public string RunId => runIdValue;
            public string Mode => modeValue;
            public string Verdict => verdictValue;
            public bool Equivalent => equivalentValue;
            public FSharpOption<string> ReasonCodeOpt => reasonCodeOptValue;
            public FSharpOption<string> DetailOpt => detailOptValue;
            public string SourceSha256 => sourceSha256Value;
            public string CorePlanSha256 => corePlanSha256Value;
            public string LoadedArtifactSha256 => loadedArtifactSha256Value;
            public string ModelManifestSha256 => modelManifestSha256Value;
            public long TotalScans => totalScansValue;
            public FSharpOption<long> ModelCompletedScanOpt => modelCompletedScanValue;
            public FSharpOption<long> RtCompletedScanOpt => rtCompletedScanValue;
            public FSharpOption<JsonObject> FirstDivergenceOpt => firstDivergenceValue;
            public JsonObject ReceiptJson => receiptJsonValue;

            /// <summary>
            /// Uses F#'s "%+A" structured formatting, which prints every record field with its
            /// name.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EquivalenceSummary, string>>(
                    new PrintfFormat<FSharpFunc<EquivalenceSummary, string>, Unit, string, string, EquivalenceSummary>("%+A")).Invoke(this);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                return ComputeSummaryHash(comp, this);
            }

            /// <summary>
            /// Uses F#'s generic equality comparer, so the result matches GetHashCode(comp) called
            /// with that comparer.
            /// </summary>
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Comparer-aware equality: it checks identity, verdict, the flag and both option
            /// fields, then defers the rest to SummaryFieldsEqualWithComparer. A null argument
            /// gives false.
            /// </summary>
            public bool Equals(EquivalenceSummary obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(runIdValue, obj.runIdValue)
                    && string.Equals(modeValue, obj.modeValue)
                    && string.Equals(verdictValue, obj.verdictValue)
                    && equivalentValue == obj.equivalentValue
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, reasonCodeOptValue, obj.reasonCodeOptValue)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, detailOptValue, obj.detailOptValue)
                    && SummaryFieldsEqualWithComparer(this, obj, comp);
            }

            /// <summary>
            /// Anything that is not an EquivalenceSummary, including null, compares unequal.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is EquivalenceSummary other && Equals(other, comp);
            }

            /// <summary>
            /// Plain IEquatable equality: it checks the same leading fields, then defers to
            /// SummaryFieldsEqual, which also covers detailOpt using ER semantics.
            /// </summary>
            public bool Equals(EquivalenceSummary obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(runIdValue, obj.runIdValue)
                    && string.Equals(modeValue, obj.modeValue)
                    && string.Equals(verdictValue, obj.verdictValue)
                    && equivalentValue == obj.equivalentValue
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(reasonCodeOptValue, obj.reasonCodeOptValue)
                    && SummaryFieldsEqual(this, obj);
            }

            public override bool Equals(object obj)
            {
                return obj is EquivalenceSummary other && Equals(other);
            }
        }
    }
}
