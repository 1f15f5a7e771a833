/*
 * Builds the JSON receipt for a simulated verification run of a control project and returns it as
 * indented, LF-terminated text. The single method first derives the scan period, completed scans
 * and a verdict from the verification report, the sandbox promotion result and the emitted ST
 * text. It then hashes the source, SDF seal, control IR, IO binding and HMI schema. These go into
 * a receipt object whose execution fields are fixed to a virtual-memory run with no physical I/O.
 * The receipt passes through validateAndSealReceipt, and its evidence status is brought into line
 * with any verdict the sealing step changed.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.XPath;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using System.Globalization;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using static Melronor.ArtifactScan.XilsReceiptContract;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Every hash and count in the receipt is recomputed from the arguments, so the same inputs
        /// give the same text; only the compile step is allowed to fail quietly.
        /// </summary>
        internal static string buildXilsReceiptJson(string normSource, int scanPeriodMs, EnrichedSdfMetadata meta, SdfDocument sdf, ControlProjectIr ir, VerificationReport report, SandboxPromotionResult promo, string stText)
        {
            JsonNodeOptions? jsonNodeOptions = default;
            // A report without an evidence status counts as not run, which the verdict check below
            // then treats as NOT_RUN.
            string evidenceStatus = !(report.EvidenceStatus == null) ? report.EvidenceStatus : "NOT_RUN";
            // Clamps the scan period to at least 1 ms, so 0 or a negative value becomes 1 and
            // logical time stays positive.
            int dtMs = (1 < scanPeriodMs) ? scanPeriodMs : 1;
            int scans = (0 < report.ScansVerified) ? report.ScansVerified : 0;
            // The operands are widened to long before multiplying, so 500 scans at 10 ms give
            // 5,000,000,000 ns without int overflow.
            long logicalTimeNs = (long)scans * (long)dtMs * 1000000L;
            // ST output that opens with the unsupported-emit marker means the controller could not
            // be emitted, which yields an UNSUPPORTED verdict.
            bool unsupported = (!string.IsNullOrWhiteSpace(stText) && stText.StartsWith("(* PLC_ST_EMIT_UNSUPPORTED:", StringComparison.Ordinal));
            FSharpOption<int> reportDivergenceScan = (report.FirstDivergence != null) ? FSharpOption<int>.Some(report.FirstDivergence.Value.Scan) : null;
            // A divergence scan from the report wins, and the promotion result's scan is only a
            // fallback.
            FSharpOption<int> divergenceScan = (reportDivergenceScan != null) ? reportDivergenceScan : promo.verifyStDivergenceScan;
            // The checks are ordered, so earlier cases win: status NOT_RUN or zero scans, then
            // unsupported ST, then any divergence or a status containing FAIL in any case, then an
            // exact VERIFIED_PASS. For example, VERIFIED_PASS with 0 scans is NOT_RUN, and any
            // other status is INCONCLUSIVE.
            string verdict = (string.Equals(evidenceStatus, "NOT_RUN") || scans <= 0) ? "NOT_RUN"
                : (unsupported) ? "UNSUPPORTED"
                : (divergenceScan != null || evidenceStatus.Contains("FAIL", StringComparison.OrdinalIgnoreCase)) ? "FAIL"
                : (string.Equals(evidenceStatus, "VERIFIED_PASS")) ? "PASS" : "INCONCLUSIVE";
            string sourceSha = sha256Utf8Prefixed(normSource);
            string normalizedSdf = normalizeSha256((meta.Seal.SealDigest));
            FSharpOption<JsonObject> inspection;
            // If compiling the source for inspection throws, the exception is dropped and the IR
            // hash falls back to the hash of the empty string.
            try
            {
                inspection = FSharpOption<JsonObject>.Some((ControlInspection.compile(normSource, dtMs)));
            }
            catch (System.Exception)
            {
                inspection = null;
            }
            JsonObject ins = (null != inspection) ? inspection.Value : null;
            string normalizedControlIr = (null != ins && ins.ContainsKey("irHash") && (ins["irHash"] != null)) ? normalizeSha256(ins["irHash"].GetValue<string>()) : sha256Utf8Prefixed("");
            // One binding plan supplies both the IO binding hash and the HMI schema hash.
            IoBindingPlanV2 ioPlan = IoBindingBuilderV2.build(sdf, (ir));
            string normalizedIoBinding = normalizeSha256((ioPlan.IoBindingSha256));
            string normalizedHmiSchema = normalizeSha256((ioPlan.HmiPlan.SchemaSha256));
            // Null ST text is hashed and measured as zero bytes instead of throwing.
            var stRecord = utf8NoBom.GetBytes((stText ?? ""));
            // NOT_RUN and UNSUPPORTED receipts claim no loaded artifact: the artifact hash is null
            // and the byte count is 0.
            bool stateless = string.Equals(verdict, "NOT_RUN") || string.Equals(verdict, "UNSUPPORTED");
            var scenarioFormat = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, int, int, string>>("aasx-mils-verify:%s:scans=%d:dt=%d:%s"));
            // The scenario hash covers project uid, scans, period and status, for example the text
            // "aasx-mils-verify:P1:scans=500:dt=10:VERIFIED_PASS", so a change to any of them
            // changes the hash.
            string scenario = sha256Utf8Prefixed(scenarioFormat.Invoke(ir.ProjectUid).Invoke(scans).Invoke(dtMs).Invoke(evidenceStatus));
            var runIdFormat = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("aasx-mils-%s-%s"));
            // A blank project uid becomes "proj". The suffix is the 12 characters starting at
            // index 7 of the source hash, so that string must be at least 19 characters long or
            // Substring throws.
            string runId = runIdFormat.Invoke((string.IsNullOrWhiteSpace(ir.ProjectUid)) ? "proj" : ir.ProjectUid).Invoke(sourceSha.Substring(7, 12));
            // Renders the clock profile from the clamped period, for example
            // DETERMINISTIC_SIM_10MS.
            var clockFormat = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("DETERMINISTIC_SIM_%dMS"));

            JsonObject firstDivergence = null;
            // A divergence record is built only for FAIL verdicts; every other verdict leaves the
            // field null.
            if (string.Equals(verdict, "FAIL"))
            {
                if (report.FirstDivergence != null)
                {
                    DivergenceRecord divergence = report.FirstDivergence.Value;
                    var valueFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<bool, string>>, Unit, string, string, Tuple<string, bool>>("%s / %b");
                    // Each side is shown as value and output flag, for example "42 / true"; the
                    // report time is in milliseconds and is scaled to nanoseconds.
                    string irValue = PrintfModule.PrintFormatToStringThen(valueFormat).Invoke(divergence.IrValue).Invoke(divergence.IrOutput);
                    string stValue = PrintfModule.PrintFormatToStringThen(valueFormat).Invoke(divergence.StValue).Invoke(divergence.StOutput);
                    firstDivergence = buildFirstDivergence((long)divergence.Scan, divergence.TimeMs * 1000000L, divergence.Field, "VERIFY_ST", "VERIFY_ST_PHASE_OR_OUTPUT", 1, irValue, stValue, new JsonObject(jsonNodeOptions), new JsonObject(jsonNodeOptions), FSharpList<string>.Empty);
                }
                else
                {
                    // Without a report divergence, this uses the promotion scan if there is one,
                    // otherwise the completed scan count. A FAIL status with no scan over 500
                    // scans at 10 ms gives scan 500 and 5,000,000,000 ns, expected VERIFIED_PASS
                    // against the actual status.
                    int scan = Operators.DefaultArg<int>(divergenceScan, scans);
                    firstDivergence = buildFirstDivergence((long)scan, (long)scan * (long)dtMs * 1000000L, ir.ProjectName, "VERIFY_ST", "VERIFY_ST", 1, "VERIFIED_PASS", evidenceStatus, new JsonObject(jsonNodeOptions), new JsonObject(jsonNodeOptions), FSharpList<string>.Empty);
                }
            }

            // Null entries are written out as explicit JSON nulls. firstDivergenceScan here takes
            // only the promotion result's scan, even when the report supplied the divergence.
            var receipt = new JsonObject() {
              ["schema"] = JsonValue.Create("melronor-xils-receipt/1.0", jsonNodeOptions),
              ["runId"] = JsonValue.Create(runId, jsonNodeOptions),
              ["executionConfig"] = JsonValue.Create("MILS", jsonNodeOptions),
              ["mode"] = JsonValue.Create("MILS", jsonNodeOptions),
              ["controllerKind"] = JsonValue.Create("DS_SCAN1_VERIFYST", jsonNodeOptions),
              ["targetLayer"] = JsonValue.Create("ST", jsonNodeOptions),
              ["ioPlane"] = JsonValue.Create("VIRTUAL_MEMORY", jsonNodeOptions),
              ["inSource"] = JsonValue.Create("SCENARIO", jsonNodeOptions),
              ["outTarget"] = JsonValue.Create("NONE", jsonNodeOptions),
              ["outWriteOwner"] = JsonValue.Create("NONE", jsonNodeOptions),
              ["requiredSensorsPhysical"] = JsonValue.Create(false, jsonNodeOptions),
              ["writeFramesSent"] = JsonValue.Create(0L, jsonNodeOptions),
              ["safeCutoffLevel"] = JsonValue.Create("NOT_APPLICABLE", jsonNodeOptions),
              ["safeCutoffVerified"] = JsonValue.Create(false, jsonNodeOptions),
              ["realControlProofValid"] = JsonValue.Create(false, jsonNodeOptions),
              ["realObservationReceiptValid"] = JsonValue.Create(false, jsonNodeOptions),
              ["runtimeIdentity"] = computeRuntimeIdentity(),
              ["usesModelStep"] = JsonValue.Create(1L, jsonNodeOptions),
              ["sourceSha256"] = JsonValue.Create(sourceSha, jsonNodeOptions),
              ["sdfSha256"] = JsonValue.Create(normalizedSdf, jsonNodeOptions),
              ["controlIrSha256"] = JsonValue.Create(normalizedControlIr, jsonNodeOptions),
              ["ioBindingSha256"] = JsonValue.Create(normalizedIoBinding, jsonNodeOptions),
              ["bindingDiff"] = new JsonArray(jsonNodeOptions),
              ["hmiSchemaSha256"] = JsonValue.Create(normalizedHmiSchema, jsonNodeOptions),
              ["loadedArtifactSha256"] = (stateless) ? null : JsonValue.Create(("sha256:" + Convert.ToHexString(SHA256.HashData(stRecord)).ToLowerInvariant()), jsonNodeOptions),
              ["loadedArtifactBytes"] = (stateless) ? JsonValue.Create(0L, jsonNodeOptions) : JsonValue.Create((long)stRecord.Length, jsonNodeOptions),
              ["plantModelSha256"] = null,
              ["plantInstanceSha256"] = null,
              ["scenarioSha256"] = JsonValue.Create(scenario, jsonNodeOptions),
              ["numericProfile"] = JsonValue.Create("NUM-PLC-V2", jsonNodeOptions),
              ["clockProfile"] = JsonValue.Create(clockFormat.Invoke(dtMs), jsonNodeOptions),
              ["completedScans"] = JsonValue.Create((long)scans, jsonNodeOptions),
              ["logicalTimeNs"] = JsonValue.Create(logicalTimeNs.ToString(System.Globalization.CultureInfo.InvariantCulture), jsonNodeOptions),
              ["jitterStatsNs"] = null,
              ["physicalExecution"] = JsonValue.Create("NOT_RUN", jsonNodeOptions),
              ["vendorIdeImport"] = JsonValue.Create("NOT_RUN", jsonNodeOptions),
              ["physicalAcceptance"] = JsonValue.Create("NOT_RUN", jsonNodeOptions),
              ["verdict"] = JsonValue.Create(verdict, jsonNodeOptions),
              ["firstDivergence"] = firstDivergence,
              ["projectName"] = JsonValue.Create(ir.ProjectName, jsonNodeOptions),
              ["projectUid"] = JsonValue.Create(ir.ProjectUid, jsonNodeOptions),
              ["evidenceStatus"] = JsonValue.Create(evidenceStatus, jsonNodeOptions),
              ["scansVerified"] = JsonValue.Create(scans, jsonNodeOptions),
              ["scanPeriodMs"] = JsonValue.Create(dtMs, jsonNodeOptions),
              ["totalMutants"] = JsonValue.Create(report.TotalMutants, jsonNodeOptions),
              ["killedMutants"] = JsonValue.Create(report.KilledMutants, jsonNodeOptions),
              ["mutationKillRate"] = JsonValue.Create(Math.Round(report.KillRate, 4), jsonNodeOptions),
              ["firstDivergenceScan"] = (promo.verifyStDivergenceScan != null) ? JsonValue.Create(promo.verifyStDivergenceScan.Value, jsonNodeOptions) : null,
              ["sandboxPromotion"] = new JsonObject(jsonNodeOptions) {
                ["tierPolicy"] = JsonValue.Create("AAS-TIER-POLICY-1", jsonNodeOptions),
                ["fromVersion"] = JsonValue.Create(promo.fromVersion, jsonNodeOptions),
                ["targetVersion"] = JsonValue.Create(promo.targetVersion, jsonNodeOptions),
                ["promoted"] = JsonValue.Create(promo.promoted, jsonNodeOptions),
                ["ver01SimPass"] = JsonValue.Create(promo.ver01SimPass, jsonNodeOptions),
                ["ver02CollisionFree"] = JsonValue.Create(promo.ver02CollisionFree, jsonNodeOptions),
                ["ver03ZeroAstPlcSilsPass"] = JsonValue.Create(promo.ver03ZeroAstPlcSilsPass, jsonNodeOptions),
                ["recoveryHandoverSlotReady"] = JsonValue.Create(promo.recoveryHandoverSlotReady, jsonNodeOptions),
                ["zoneMutexSafe"] = JsonValue.Create(promo.zoneMutexSafe, jsonNodeOptions),
                ["zeroCollision"] = JsonValue.Create(promo.zeroCollision, jsonNodeOptions),
                ["tokenConservation"] = JsonValue.Create(promo.tokenConservation, jsonNodeOptions),
                ["reason"] = JsonValue.Create(promo.reason, jsonNodeOptions),
                ["physicalExecution"] = JsonValue.Create("NOT_RUN", jsonNodeOptions)
              }
            };
            JsonEncoderFor<object>();

            // The sealed object may differ from the one passed in, so the verdict is read back
            // from it, and a missing or null verdict counts as INCONCLUSIVE.
            JsonObject sealed0 = validateAndSealReceipt(receipt);
            string postVerdict = (sealed0.ContainsKey("verdict") && (sealed0["verdict"] != null)) ? sealed0["verdict"].GetValue<string>() : "INCONCLUSIVE";
            // If sealing turned the verdict into INCONCLUSIVE while the status still says
            // VERIFIED_PASS, the status is lowered as well, so the receipt never pairs a pass
            // status with an inconclusive verdict.
            if (string.Equals(postVerdict, "INCONCLUSIVE") && string.Equals(evidenceStatus, "VERIFIED_PASS"))
            {
                sealed0["evidenceStatus"] = JsonValue.Create("INCONCLUSIVE", jsonNodeOptions);
            }
            // CRLF is replaced with LF and one trailing newline is added, so the text, and any
            // hash of it, is the same on every platform.
            return sealed0.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
        }
    }
}
