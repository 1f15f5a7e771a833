/*
 * Adds round timing statistics and runtime-engine report sections to JSON objects that the caller
 * owns. AddRoundTimingStats reduces a list of completed-round durations to their minimum, maximum
 * and spread on a round object. AddAdversarialAndShadowSections runs the adversarial suite and
 * then the shadow diagnostics against the same control-project IR, and copies each report field by
 * field into nested JSON objects. Both methods change the JsonObject passed in and return nothing,
 * so the caller decides where the results end up.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Writes three timing keys onto obsRoundObj from the durations of completed rounds, in
        /// milliseconds.
        /// </summary>
        internal static void AddRoundTimingStats(FSharpList<int> completedRoundElapsedMs, JsonObject obsRoundObj, Unit unitVar)
        {
            // F# List.min and List.max throw ArgumentException on an empty list, and this happens
            // before any key is assigned. An empty list therefore leaves obsRoundObj unchanged,
            // and the caller must handle the exception.
            int minElapsedMs = ListModule.Min(completedRoundElapsedMs);
            int maxElapsedMs = ListModule.Max(completedRoundElapsedMs);
            obsRoundObj["minElapsedMs"] = JsonValue.Create(minElapsedMs);
            obsRoundObj["maxElapsedMs"] = JsonValue.Create(maxElapsedMs);
            // The spread is max minus min. For example, rounds [120; 95; 140] give minElapsedMs
            // 95, maxElapsedMs 140 and repeatabilityDeltaMs 45. A single round gives a delta of 0.
            obsRoundObj["repeatabilityDeltaMs"] = JsonValue.Create(maxElapsedMs - minElapsedMs);
        }

        /// <summary>
        /// Builds the "adversarialSuite" and "shadowDiagnostics" sections from two engine calls on
        /// ir. Assigning through the JsonObject indexer replaces any earlier entry under either key
        /// on outObj.
        /// </summary>
        internal static void AddAdversarialAndShadowSections(ControlProjectIr ir, JsonObject outObj, Unit unitVar)
        {
            // The suite is run here, so every call to this method evaluates it again rather than
            // reading a stored result.
            AdversarialSuiteReport suite = RuntimeEngine.runAdversarialSuite(ir);
            var adversarialSuiteObj = new JsonObject();
            adversarialSuiteObj["scope"] = JsonValue.Create(suite.Scope);
            adversarialSuiteObj["isSynthetic"] = JsonValue.Create(suite.IsSynthetic);
            adversarialSuiteObj["suiteStatus"] = JsonValue.Create(suite.SuiteStatus);
            adversarialSuiteObj["totalScenarios"] = JsonValue.Create(suite.TotalScenarios);
            adversarialSuiteObj["passedScenarios"] = JsonValue.Create(suite.PassedScenarios);
            adversarialSuiteObj["applicableScenarioCount"] = JsonValue.Create(suite.ApplicableScenarioCount);
            // Scenario objects are appended in the order suite.Scenarios enumerates them, so the
            // array order follows the report.
            var adversarialScenariosArr = new JsonArray();
            foreach (AdversarialScenarioResult scenarioRes in suite.Scenarios)
            {
                var scenarioObj = new JsonObject();
                scenarioObj["id"] = JsonValue.Create(scenarioRes.Id);
                scenarioObj["category"] = JsonValue.Create(scenarioRes.Category);
                scenarioObj["status"] = JsonValue.Create(scenarioRes.Status);
                scenarioObj["invariant"] = JsonValue.Create(scenarioRes.Invariant);
                scenarioObj["scope"] = JsonValue.Create(scenarioRes.Scope);
                scenarioObj["applicableToModel"] = JsonValue.Create(scenarioRes.ApplicableToModel);
                // "applicable" and "applicableToModel" are both filled from ApplicableToModel, so
                // readers of either key see the same boolean.
                scenarioObj["applicable"] = JsonValue.Create(scenarioRes.ApplicableToModel);
                scenarioObj["isSynthetic"] = JsonValue.Create(scenarioRes.IsSynthetic);
                scenarioObj["modelStatus"] = JsonValue.Create(scenarioRes.ModelStatus);
                scenarioObj["engineKernelSelfCheck"] = JsonValue.Create(scenarioRes.EngineKernelSelfCheck);
                scenarioObj["applicabilityReason"] = JsonValue.Create(scenarioRes.ApplicabilityReason);
                adversarialScenariosArr.Add(scenarioObj);
            }
            adversarialSuiteObj["scenarios"] = adversarialScenariosArr;
            outObj["adversarialSuite"] = adversarialSuiteObj;

            // Shadow diagnostics are evaluated only after the adversarial section has been
            // attached to outObj.
            ShadowDiagnosticsReport diag = RuntimeEngine.evaluateShadowDiagnostics(ir);
            var shadowDiagnosticsObj = new JsonObject();
            shadowDiagnosticsObj["officialEngineName"] = JsonValue.Create(diag.OfficialEngineName);
            shadowDiagnosticsObj["specId"] = JsonValue.Create(diag.SpecId);
            shadowDiagnosticsObj["systemName"] = JsonValue.Create(diag.SystemName);
            shadowDiagnosticsObj["scope"] = JsonValue.Create(diag.Scope);
            shadowDiagnosticsObj["diagnosticScope"] = JsonValue.Create(diag.DiagnosticScope);
            shadowDiagnosticsObj["dataSource"] = JsonValue.Create(diag.DataSource);
            shadowDiagnosticsObj["sampleCount"] = JsonValue.Create(diag.SampleCount);
            shadowDiagnosticsObj["isSynthetic"] = JsonValue.Create(diag.IsSynthetic);
            shadowDiagnosticsObj["durationFloorApplied"] = JsonValue.Create(diag.DurationFloorApplied);
            shadowDiagnosticsObj["durationFloorNote"] = JsonValue.Create(diag.DurationFloorNote);
            shadowDiagnosticsObj["bGate4Pass"] = JsonValue.Create(diag.BGate4Pass);
            shadowDiagnosticsObj["omegaGroupMean"] = JsonValue.Create(diag.OmegaGroupMean);
            shadowDiagnosticsObj["phiCirculationGlobal"] = JsonValue.Create(diag.PhiCirculationGlobal);
            shadowDiagnosticsObj["chargeConservationPass"] = JsonValue.Create(diag.ChargeConservationPass);
            shadowDiagnosticsObj["diagonalIdentityMatrixPass"] = JsonValue.Create(diag.DiagonalIdentityMatrixPass);
            shadowDiagnosticsObj["dynamicWeightDominancePass"] = JsonValue.Create(diag.DynamicWeightDominancePass);
            shadowDiagnosticsObj["calibratedDs2Patch"] = JsonValue.Create(diag.CalibratedDs2Patch);
            var worksShadowArr = new JsonArray();
            // Each work entry becomes one object in the "works" array, in the order diag.Works
            // enumerates them.
            foreach (WorkShadowDiag w in diag.Works)
            {
                var wObj = new JsonObject();
                wObj["workId"] = JsonValue.Create(w.WorkId);
                wObj["rawDeclaredDurationMs"] = JsonValue.Create(w.RawDeclaredDurationMs);
                wObj["nominalDurationMs"] = JsonValue.Create(w.NominalDurationMs);
                wObj["durationFloorApplied"] = JsonValue.Create(w.DurationFloorApplied);
                wObj["isSynthetic"] = JsonValue.Create(w.IsSynthetic);
                wObj["watchdogMs"] = JsonValue.Create(w.WatchdogMs);
                wObj["observedDurationMs"] = JsonValue.Create(w.ObservedDurationMs);
                wObj["multiplicityK"] = JsonValue.Create(w.MultiplicityK);
                wObj["omegaRaw"] = JsonValue.Create(w.OmegaRaw);
                wObj["omegaCorrected"] = JsonValue.Create(w.OmegaCorrected);
                wObj["chargeIntegral"] = JsonValue.Create(w.ChargeIntegral);
                wObj["softOmegaEntropy"] = JsonValue.Create(w.SoftOmegaEntropy);
                wObj["softDeviationPct"] = JsonValue.Create(w.SoftDeviationPct);
                // F# option None is represented as null in .NET, so a null reference means the
                // index is absent.
                FSharpOption<double> ngIdx = w.QualityNgImpactIndex;
                // Assigning null keeps the "qualityNgImpactIndex" key and gives it a JSON null
                // value, so the key appears in every work object whether or not a value exists.
                wObj["qualityNgImpactIndex"] = ngIdx == null ? null : JsonValue.Create(ngIdx.Value);
                wObj["driftRatio"] = JsonValue.Create(w.DriftRatio);
                wObj["watchdogRatio"] = JsonValue.Create(w.WatchdogRatio);
                wObj["trendSlopeMsPerCycle"] = JsonValue.Create(w.TrendSlopeMsPerCycle);
                wObj["remainingUsefulCycles"] = JsonValue.Create(w.RemainingUsefulCycles);
                wObj["healthGrade"] = JsonValue.Create(w.HealthGrade);
                worksShadowArr.Add(wObj);
            }
            // The array is attached after the loop, which means the section only appears once
            // every work entry has been converted.
            shadowDiagnosticsObj["works"] = worksShadowArr;
            outObj["shadowDiagnostics"] = shadowDiagnosticsObj;
        }
    }
}
