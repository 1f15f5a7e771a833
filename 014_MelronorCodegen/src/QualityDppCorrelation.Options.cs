using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class QualityDppCorrelation
    {
        /// <summary>
        /// Correlates quality outcomes with equipment step observations as the export options
        /// describe them. Options that switch correlation on (see IsDppCorrelationEnabled) supply
        /// the rows: observations, qualityOutcomes, a qualityRule that derives SPC outcomes from the
        /// gauge observations, genealogyJoins, and rvelteriaMode. Without them every product gets
        /// its model-template passport. Every imported row must carry the export's sourceHash,
        /// sourceSha and buildCommit stamps when it names them.
        /// </summary>
        public static DppCorrelationResult parseAndEvaluateFromIrOptions(ControlProjectIr ir, JsonObject options, double driftThreshold, double preFaultRatio)
        {
            JsonObject opts = options ?? new JsonObject();
            string sourceHash = DefaultText(tryPropText(opts, "sourceHash"), "");
            string sourceSha = DefaultText(tryPropText(opts, "sourceSha"), "");
            string buildCommit = DefaultText(tryPropText(opts, "buildCommit"), "");
            FSharpOption<SdfDocument> sdfOpt = FSharpOption<SdfDocument>.Some(VendorUserFbIr.synthesizeSdfFromIr(ir));
            if (!IsDppCorrelationEnabled(opts, null))
            {
                return evaluateInternal(sdfOpt, ir, sourceHash, sourceSha, buildCommit, "MODEL_TEMPLATE", "AUTO", null, driftThreshold, preFaultRatio, FSharpList<EquipmentStepObservation>.Empty, FSharpList<QualitySpcOutcome>.Empty, FSharpList<ComponentJoinLink>.Empty);
            }
            string rvelteriaMode = DefaultText(tryPropText(opts, "rvelteriaMode"), "AUTO");
            string evidenceClass = DefaultText(tryPropText(opts, "evidenceClass"), "MEASURED");

            var observations = new List<EquipmentStepObservation>();
            int index = 0;
            foreach (JsonObject row in Rows(opts, "observations"))
            {
                ValidateSourceRow(sourceHash, sourceSha, buildCommit, "observations", row);
                observations.Add(ParseObservationRow(ir, row, index));
                index++;
            }
            FSharpList<EquipmentStepObservation> obsList = ListModule.OfSeq(observations);

            var outcomes = new List<QualitySpcOutcome>();
            index = 0;
            foreach (JsonObject row in Rows(opts, "qualityOutcomes"))
            {
                ValidateSourceRow(sourceHash, sourceSha, buildCommit, "qualityOutcomes", row);
                outcomes.Add(ParseOutcomeRow(row, index));
                index++;
            }
            FSharpOption<string> excludedGaugeWorkIdOpt = null;
            if (opts["qualityRule"] is JsonObject ruleRow)
            {
                QualityRuleConfig rule = ParseQualityRule(ir, ruleRow);
                outcomes.AddRange(deriveOutcomesFromQualityRule(rule, obsList));
                if (rule.excludeGaugeFromCulprits)
                {
                    excludedGaugeWorkIdOpt = FSharpOption<string>.Some(rule.Work.Id);
                }
            }

            var joins = new List<ComponentJoinLink>();
            foreach (JsonObject row in Rows(opts, "genealogyJoins"))
            {
                ValidateSourceRow(sourceHash, sourceSha, buildCommit, "genealogyJoins", row);
                joins.Add(new ComponentJoinLink(
                    RequiredText(tryPropIdentity(row, "parentTokenId"), "parentTokenId"),
                    RequiredText(tryPropIdentity(row, "childTokenId"), "childTokenId"),
                    DefaultText(tryPropText(row, "componentRole"), ""),
                    DefaultText(tryPropText(row, "joinWorkId"), "")));
            }
            return evaluateInternal(sdfOpt, ir, sourceHash, sourceSha, buildCommit, evidenceClass, rvelteriaMode, excludedGaugeWorkIdOpt, driftThreshold, preFaultRatio, obsList, ListModule.OfSeq(outcomes), ListModule.OfSeq(joins));
        }

        internal static string DefaultText(FSharpOption<string> value, string fallback) => value != null ? value.Value : fallback;

        internal static string RequiredText(FSharpOption<string> value, string key) =>
            value != null ? value.Value : throw new ArgumentException(key + " is required", key);

        /// <summary>The object rows of an optional array option; anything else in the array is rejected.</summary>
        internal static IEnumerable<JsonObject> Rows(JsonObject opts, string key)
        {
            if (opts[key] == null)
            {
                yield break;
            }
            if (!(opts[key] is JsonArray arr))
            {
                throw new ArgumentException(key + " must be an array", key);
            }
            foreach (JsonNode item in arr)
            {
                if (!(item is JsonObject row))
                {
                    throw new ArgumentException(key + " rows must be objects", key);
                }
                yield return row;
            }
        }

        /// <summary>
        /// One measured step: the work (any spelling resolveWorkFlexible accepts), its cycle and
        /// duration, the product identifiers, and the optional four-phase edge timings.
        /// </summary>
        internal static EquipmentStepObservation ParseObservationRow(ControlProjectIr ir, JsonObject row, int index)
        {
            IrWork w = resolveWorkFlexible(ir, RequiredText(tryPropText(row, "workId"), "workId"));
            FSharpOption<int> cycleOpt = tryPropInt(row, "cycle");
            int cycle = cycleOpt != null ? cycleOpt.Value : 0;
            if (cycle < 0)
            {
                throw new ArgumentException("cycle must be non-negative", "cycle");
            }
            FSharpOption<double> durationOpt = tryPropFloat(row, "durationMs");
            if (durationOpt == null || durationOpt.Value < 0.0)
            {
                throw new ArgumentException("durationMs must be a non-negative number", "durationMs");
            }
            FSharpOption<int> chatter = tryPropInt(row, "chatterCount");
            FSharpOption<bool> retry = tryPropBool(row, "microStopRetry");
            FSharpOption<int> fault = tryPropInt(row, "faultCode");
            string evidenceUri = DefaultText(tryPropText(row, "evidenceUri"), "import://observations/" + index.ToString(CultureInfo.InvariantCulture));
            return new EquipmentStepObservation(w.Id, w.QualifiedId, cycle, tryPropIdentity(row, "tokenId"), tryPropIdentity(row, "carrierId"), tryPropIdentity(row, "lotId"), tryPropIdentity(row, "timeBucket"),
                DefaultText(tryPropText(row, "regime"), "DEFAULT"), durationOpt.Value, tryPropFloat(row, "offDelayMs"), tryPropFloat(row, "moveMs"), tryPropFloat(row, "sensorSkewMs"),
                chatter != null ? chatter.Value : 0, retry != null && retry.Value, fault != null ? fault.Value : 0, evidenceUri);
        }

        internal static QualitySpcOutcome ParseOutcomeRow(JsonObject row, int index)
        {
            string inspectionId = DefaultText(tryPropText(row, "inspectionId"), string.Format(CultureInfo.InvariantCulture, "INSPECTION-{0:D4}", index + 1));
            return new QualitySpcOutcome(inspectionId, tryPropInt(row, "cycle"), tryPropIdentity(row, "tokenId"), tryPropIdentity(row, "carrierId"), tryPropIdentity(row, "lotId"), tryPropIdentity(row, "timeBucket"),
                DefaultText(tryPropText(row, "regime"), "DEFAULT"), DefaultText(tryPropText(row, "characteristicName"), ""), DefaultText(tryPropText(row, "inspectionStage"), ""),
                RequiredText(tryPropText(row, "verdict"), "verdict"), tryPropFloat(row, "measuredValue"), tryPropFloat(row, "targetValue"), tryPropFloat(row, "lowerSpecLimit"), tryPropFloat(row, "upperSpecLimit"),
                tryPropFloat(row, "spcZScore"), tryPropFloat(row, "spcCpk"), DefaultText(tryPropText(row, "spcRuleViolation"), "NONE"), DefaultText(tryPropText(row, "defectCode"), "NONE"),
                DefaultText(tryPropText(row, "evidenceUri"), "import://qualityOutcomes/" + index.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// A gauge rule: the gauge work, its characteristic and stage, target and spec limits, the
        /// sigma and SPC warning z, and the defect codes for readings below and above the limits.
        /// </summary>
        internal static QualityRuleConfig ParseQualityRule(ControlProjectIr ir, JsonObject row)
        {
            IrWork gauge = resolveWorkFlexible(ir, RequiredText(tryPropText(row, "workId"), "workId"));
            double Required(string key)
            {
                FSharpOption<double> v = tryPropFloat(row, key);
                return v != null ? v.Value : throw new ArgumentException(key + " is required", key);
            }
            double lower = Required("lowerSpecLimit");
            double upper = Required("upperSpecLimit");
            if (lower > upper)
            {
                throw new ArgumentException("lowerSpecLimit must not exceed upperSpecLimit", "qualityRule");
            }
            FSharpOption<double> targetOpt = tryPropFloat(row, "targetValue");
            double target = targetOpt != null ? targetOpt.Value : (lower + upper) / 2.0;
            double sigma = Required("sigma");
            if (sigma <= 0.0)
            {
                throw new ArgumentException("sigma must be positive", "sigma");
            }
            FSharpOption<bool> exclude = tryPropBool(row, "excludeGaugeFromCulprits");
            return new QualityRuleConfig(gauge, DefaultText(tryPropText(row, "characteristicName"), gauge.Id), DefaultText(tryPropText(row, "stageName"), ""), target, lower, upper, sigma,
                Required("spcWarnZ"), RequiredText(tryPropText(row, "defectCodeLow"), "defectCodeLow"), RequiredText(tryPropText(row, "defectCodeHigh"), "defectCodeHigh"), exclude != null && exclude.Value);
        }
    }
}
