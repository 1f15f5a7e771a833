/*
 * Builds two submodels for a control project as IDTA-style JSON: one for maintenance instructions
 * and one for predictive maintenance. The maintenance builder gathers intervals, puts them in one
 * element list, wraps that list in an AasSubmodelDoc and serializes it with
 * AasType2Model.submodelToIdtaJson. Intervals come from model-derived steps (when enabled) and
 * from custom intervals in the options. The predictive builder evaluates quality correlation on
 * the IR, scores culprit works, and derives a worst work, a minimum Soft-Omega, pre-alerts and a
 * maintenance flag, then assembles a prediction collection and a condition-indicator list.
 * computeWorkOlsRuc fits a least-squares trend over cycle samples and extrapolates the cycles left
 * before a limit. Both builders return a BuiltLifecycleSubmodel with an empty attachment list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Aas
{
    public static partial class EquipmentLifecycleSubmodels
    {
        public static BuiltLifecycleSubmodel buildMaintenanceInstructionsSubmodel(string smId, ControlProjectIr ir, string sourceSha256, FSharpOption<string> seqControlSmIdOpt, MaintenanceInstructionsOptions opts)
        {
            // Runs before any element helper is called, so the registration is in place before the
            // raw element helpers below are used.
            ensureConceptSpecsRegistered();

            var allIntervals = new List<JsonObject>();

            // Preventive maintenance intervals derived from the control model
            if (opts.includeModelDerivedSteps)
            {
                // The helper appends to allIntervals, so model-derived intervals come first in the
                // list and custom intervals follow.
                AddPreventiveMaintenanceIntervals(ir, sourceSha256, seqControlSmIdOpt, opts, allIntervals, null);
            }

            // Custom maintenance intervals given in the options
            foreach (var interval in opts.customIntervals)
            {
                // MapIndexed passes each step's zero-based position with the step, and the builder
                // also gets the optional sequence-control submodel id.
                var steps = ListModule.MapIndexed<CustomMaintenanceStepInput, JsonObject>(
                    new MaintenanceStepJsonBuilder(seqControlSmIdOpt),
                    interval.steps);
                // Each custom interval becomes one collection, built from its own fields and its
                // mapped steps.
                allIntervals.Add(BuildMaintenanceInstructionsSubmodel(
                    sourceSha256,
                    opts,
                    interval.maintenanceId,
                    interval.titleEn,
                    interval.titleKo,
                    interval.maintenanceType,
                    interval.intervalValue,
                    interval.intervalUnit,
                    interval.safetyNoticeEn,
                    interval.safetyNoticeKo,
                    interval.qualification,
                    interval.requiredTechnicianCount,
                    steps,
                    interval.spareParts));
            }

            // When neither source yields an interval, the list is still emitted, just with no
            // elements.
            var customListSmc = rawSml(
                "MaintenanceInstructionsForSpecificIntervals",
                FSharpOption<string>.Some("Maintenance Instructions For Specific Intervals"),
                "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceInstructionsForSpecificIntervals/1/0",
                "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceInstructionsForSpecificInterval/1/0",
                "SubmodelElementCollection",
                null,
                SeqModule.ToList(allIntervals));

            // The description embeds the interval count, e.g. two derived and one custom interval
            // give "(3 intervals)"; the list is the document's only top-level element.
            var doc = new AasSubmodelDoc(
                smId,
                "MaintenanceInstructions",
                FSharpOption<string>.Some("Maintenance Instructions"),
                "https://admin-shell.io/idta/MaintenanceInstructions/1/0",
                $"IDTA 02018-1-0 Maintenance Instructions for {ir.ProjectName} ({allIntervals.Count} intervals)",
                MapModule.Empty<string, string>(),
                FSharpList<AasElementNode>.Cons(wrapRaw(customListSmc), FSharpList<AasElementNode>.Empty));

            JsonObject jsonBody = AasType2Model.submodelToIdtaJson(doc);
            return new BuiltLifecycleSubmodel(
                "MaintenanceInstructions",
                smId,
                "https://admin-shell.io/idta/MaintenanceInstructions/1/0",
                jsonBody,
                ListModule.Empty<Tuple<string, byte[]>>());
        }

        /// <summary>
        /// Item1 of each sample is the cycle number (x) and Item2 the measured value (y); returns
        /// the fitted slope and, when the trend rises, the cycles remaining until the limit.
        /// </summary>
        internal static Tuple<double, FSharpOption<double>> computeWorkOlsRuc(
            double preFaultLimitMs,
            FSharpList<Tuple<int, double>> samples)
        {
            // An empty list has a null TailOrNull and a one-element list has an empty tail whose
            // TailOrNull is null, so fewer than two samples give slope 0 and no estimate.
            if (samples.TailOrNull == null || samples.TailOrNull.TailOrNull == null)
            {
                return new Tuple<double, FSharpOption<double>>(0.0, null);
            }

            Tuple<int, double>[] arr = samples.ToArray();
            double nD = (double)arr.Length;
            double sumX = 0.0;
            double sumY = 0.0;
            for (int i = 0; i < arr.Length; i++)
            {
                sumX += arr[i].Item1;
                sumY += arr[i].Item2;
            }
            double meanX = sumX / nD;
            double meanY = sumY / nD;
            double sxx = 0.0;
            double sxy = 0.0;
            for (int i = 0; i < arr.Length; i++)
            {
                double dX = arr[i].Item1 - meanX;
                sxx += dX * dX;
                sxy += dX * (arr[i].Item2 - meanY);
            }
            // Slope is Sxy/Sxx; if every sample has the same cycle number Sxx is near zero and the
            // slope is forced to 0. Example: (1,10),(2,12),(3,14) gives means 2 and 12, Sxx 2, Sxy
            // 4, slope 2.
            double slope = sxx > 1e-12 ? sxy / sxx : 0.0;

            var cycles = arr.Select(t => t.Item1).ToList();
            int nMax = cycles.Max();

            // The fitted value at the latest cycle, not the raw last sample, is used as the
            // current level; in the example it is 12 + 2·(3−2) = 14.
            double x_drift = meanY + slope * (nMax - meanX);

            // A flat or falling trend never reaches the limit, so only the slope is returned.
            if (slope <= 1e-06)
            {
                return new Tuple<double, FSharpOption<double>>(slope, null);
            }

            // The fitted level is already at or past the limit, so zero cycles remain.
            if (x_drift >= preFaultLimitMs)
            {
                return new Tuple<double, FSharpOption<double>>(slope, FSharpOption<double>.Some(0.0));
            }
            else
            {
                // Example: limit 20, level 14, slope 2 gives (20−14)/2 = 3 cycles; the result is
                // rounded to two decimals and clamped at zero.
                double ruc = (preFaultLimitMs - x_drift) / slope;
                return new Tuple<double, FSharpOption<double>>(slope, FSharpOption<double>.Some(Math.Max(0.0, Math.Round(ruc, 2))));
            }
        }

        internal static BuiltLifecycleSubmodel BuildPredictiveMaintenanceSubmodel(
            string smId,
            ControlProjectIr ir,
            string sourceSha256,
            PredictiveMaintenanceOptions opts,
            JsonObject modelInfoSmc,
            Unit unitVar)
        {
            // The metadata is deep-cloned so adding sourceHash does not change opts.Metadata.
            JsonObject mergedOptionsDoc = opts.Metadata.DeepClone().AsObject();
            // A caller-supplied sourceHash wins; otherwise a non-blank hash is stored with a
            // "sha256:" prefix.
            if (!string.IsNullOrWhiteSpace(sourceSha256) && !mergedOptionsDoc.ContainsKey("sourceHash"))
            {
                mergedOptionsDoc["sourceHash"] = JsonValue.Create("sha256:" + sourceSha256);
            }

            var dppSim = Melronor.Codegen.QualityDppCorrelation.parseAndEvaluateFromIrOptions(ir, mergedOptionsDoc, opts.Lower, opts.Upper);

            // workMap looks works up by id, and traversalMap groups the genealogy steps of every
            // passport by their work id; both feed the culprit scorer.
            var workMap = MapModule.OfList(ListModule.Map(WorkIdKeyPairer.Instance, ir.Works));
            var traversalMap = MapModule.OfList(
                ListModule.GroupBy(
                    GenealogyStepWorkIdSelector.Instance,
                    ListModule.Collect(PassportStepsSelector.Instance, dppSim.Passports)));
            var scoredCulprits = ListModule.Map(
                new CulpritRankScorer(opts, workMap, traversalMap),
                dppSim.CulpritRanking);
            // Choose drops culprits for which OmegaPairMapper yields nothing, and the rest are
            // sorted by DurationSelector.
            var rankedCulprits = ListModule.SortBy(
                DurationSelector.Instance,
                ListModule.Choose(OmegaPairMapper.Instance, scoredCulprits));

            // The head of the sorted pairs is the worst target; its second item is later reported
            // as the remaining-useful-life value.
            var worstTargetOpt = ListModule.TryHead(rankedCulprits);
            string worstTargetWorkId = "NONE";
            if (worstTargetOpt != null)
            {
                worstTargetWorkId = worstTargetOpt.Value.Item1;
            }
            else if (scoredCulprits.TailOrNull != null)
            {
                worstTargetWorkId = scoredCulprits.HeadOrDefault.Item1.WorkId;
            }
            // Defaults to 1.0 when there are no culprits, because ListModule.Min would throw on an
            // empty list.
            double minSoftOmegaValue = 1.0;
            if (scoredCulprits.TailOrNull != null)
            {
                var softOmegaList = ListModule.Map(SoftOmegaSelector.Instance, scoredCulprits);
                minSoftOmegaValue = ListModule.Min(softOmegaList);
            }

            // Pre-alert records are built only for culprits that pass WarningOrCriticalPredicate.
            var alertRecords = ListModule.Map(
                new PreAlertSubmodelBuilder(opts),
                ListModule.Filter(WarningOrCriticalPredicate.Instance, scoredCulprits));

            // The flag is true when any scored culprit satisfies CriticalOrWarningPredicate, and
            // it selects which message pair is used.
            bool maintenanceRequired = ListModule.Exists(
                CriticalOrWarningPredicate.Instance,
                scoredCulprits);

            string alertMessageEn, alertMessageKo;
            if (maintenanceRequired)
            {
                // Curried F# formatting fills the work id, the formatted minimum Soft-Omega and
                // the pre-alert count; the Korean message below takes the same three values.
                alertMessageEn = FSharpFunc<string, string>.InvokeFast<int, string>(
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>(
                            "Maintenance recommended for '%s' (MinSoftOmega=%s, PreAlerts=%d).")),
                    worstTargetWorkId,
                    fmtDouble(minSoftOmegaValue),
                    alertRecords.Length);
                alertMessageKo = FSharpFunc<string, string>.InvokeFast<int, string>(
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>(
                            "공정 '%s'에 대한 예방정비 개입을 권고합니다 (최소 소프트 오메가=%s, 사전경보=%d건).")),
                    worstTargetWorkId,
                    fmtDouble(minSoftOmegaValue),
                    alertRecords.Length);
            }
            else
            {
                alertMessageEn = "All monitored works remain within configured Soft-Omega and drift thresholds.";
                alertMessageKo = "감시 중인 모든 공정이 설정된 소프트 오메가 및 드리프트 임계 범위 이내입니다.";
            }

            var cmts = new List<JsonObject>();
            // Any evidence class starting with "MEASURED" in any case, e.g. "measured_live",
            // becomes MEASURED_ACTIVE, and everything else becomes FIXTURE_SIMULATED;
            // EvidenceClass still keeps the raw value.
            string evidenceClass = dppSim.EvidenceClass.StartsWith("MEASURED", StringComparison.OrdinalIgnoreCase)
                ? "MEASURED_ACTIVE"
                : "FIXTURE_SIMULATED";
            string predictionStatusVal = evidenceClass;

            var ruls = new List<JsonObject>();
            // A RUL value is written only when a ranked target exists, while the unit "cycles" is
            // always written.
            if (worstTargetOpt != null)
            {
                ruls.Add(rawProp("RemainingUsefulLifeValue", FSharpOption<string>.Some("Remaining Useful Life Value"), "https://admin-shell.io/idta/PredictiveMaintenance/RemainingUsefulLifeValue/1/0", "xs:double", fmtDouble(worstTargetOpt.Value.Item2)));
            }
            ruls.Add(rawProp("RemainingUsefulLifeUnit", FSharpOption<string>.Some("Remaining Useful Life Unit"), "https://admin-shell.io/idta/PredictiveMaintenance/RemainingUsefulLifeUnit/1/0", "xs:string", "cycles"));

            // The order of these additions sets the element order inside the prediction
            // collection, with the model-info collection after the source hash.
            cmts.Add(rawProp("PredictionStatus", FSharpOption<string>.Some("Prediction Status"), "https://admin-shell.io/idta/PredictiveMaintenance/PredictionStatus/1/0", "xs:string", predictionStatusVal));
            cmts.Add(arbProp("EvidenceClass", "xs:string", dppSim.EvidenceClass));
            cmts.AddRange(ruls);
            cmts.Add(arbProp("WorstAffectedWorkId", "xs:string", worstTargetWorkId));
            cmts.Add(arbProp("MinSoftOmegaIntegrity", "xs:double", fmtDouble(minSoftOmegaValue)));
            cmts.Add(arbProp("SourceControlModelSha256", "xs:string", sourceSha256));
            cmts.Add(modelInfoSmc);

            // ListPreAlerts is omitted entirely when no culprit produced an alert.
            if (alertRecords.TailOrNull != null)
            {
                cmts.Add(rawSml(
                    "ListPreAlerts",
                    FSharpOption<string>.Some("List of Pre-Alerts"),
                    "https://admin-shell.io/idta/PredictiveMaintenance/ListPreAlerts/1/0",
                    "https://admin-shell.io/idta/PredictiveMaintenance/PreAlert/1/0",
                    "SubmodelElementCollection",
                    null,
                    alertRecords));
            }

            // This alert collection is always present and holds the English and Korean messages
            // plus the flag as the string "true" or "false".
            cmts.Add(rawSmc(
                "AlertAfterExceedingRemainingUsableLife",
                FSharpOption<string>.Some("Alert After Exceeding Remaining Usable Life"),
                "https://admin-shell.io/idta/PredictiveMaintenance/AlertAfterExceedingRemainingUsableLife/1/0",
                FSharpList<JsonObject>.Cons(
                    rawMlp("AlertMessage", FSharpOption<string>.Some("Alert Message"), "https://admin-shell.io/idta/PredictiveMaintenance/AlertMessage/1/0", FSharpList<Tuple<string, string>>.Cons(Tuple.Create("en", alertMessageEn), FSharpList<Tuple<string, string>>.Cons(Tuple.Create("ko", alertMessageKo), FSharpList<Tuple<string, string>>.Empty))),
                    FSharpList<JsonObject>.Cons(
                        rawProp("MaintenanceRequired", FSharpOption<string>.Some("Maintenance Required"), "https://admin-shell.io/idta/PredictiveMaintenance/MaintenanceRequired/1/0", "xs:boolean", maintenanceRequired ? "true" : "false"),
                        FSharpList<JsonObject>.Empty))));

            // One condition indicator is built for every scored culprit, including those removed
            // during ranking.
            var cls = ListModule.Map(ConditionIndicatorSubmodelBuilder2.Instance, scoredCulprits);

            var rulSmcJson = rawSmc(
                "RemainingUsefulLifePrediction",
                FSharpOption<string>.Some("Remaining Useful Life Prediction"),
                "https://admin-shell.io/idta/PredictiveMaintenance/RemainingUsefulLifePrediction/1/0",
                SeqModule.ToList(cmts));

            var condIndicatorsSml = rawSml(
                "ConditionIndicators",
                FSharpOption<string>.Some("Condition Indicators"),
                "https://admin-shell.io/idta/PredictiveMaintenance/ConditionIndicators/1/0",
                "https://admin-shell.io/idta/PredictiveMaintenance/ConditionIndicator/1/0",
                "SubmodelElementCollection",
                null,
                cls);

            // The description's %b prints the flag as true or false, and Works counts scored
            // culprits rather than ranked ones.
            var doc = new AasSubmodelDoc(
                smId,
                "PredictiveMaintenance",
                FSharpOption<string>.Some("Predictive Maintenance"),
                "https://admin-shell.io/idta/PredictiveMaintenance/1/0",
                FSharpFunc<string, string>.InvokeFast<int, bool, string>(
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>>, Unit, string, string, Tuple<string, string, int, bool>>("IDTA 02048-1-0 Predictive Maintenance for %s (%s, Works=%d, MaintenanceRequired=%b)")),
                    ir.ProjectName,
                    evidenceClass,
                    scoredCulprits.Length,
                    maintenanceRequired),
                MapModule.Empty<string, string>(),
                FSharpList<AasElementNode>.Cons(wrapRaw(rulSmcJson), FSharpList<AasElementNode>.Cons(wrapRaw(condIndicatorsSml), FSharpList<AasElementNode>.Empty)));

            JsonObject jsonBody = AasType2Model.submodelToIdtaJson(doc);
            return new BuiltLifecycleSubmodel(
                "PredictiveMaintenance",
                smId,
                "https://admin-shell.io/idta/PredictiveMaintenance/1/0",
                jsonBody,
                ListModule.Empty<Tuple<string, byte[]>>());
        }
    }
}
