using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
    private static IEnumerable<JsonObject> readObjectArray(string p, JsonObject o, string key)
    {
        if (!o.ContainsKey(key) || o[key] == null) yield break;
        if (o[key] is not JsonArray arr)
            throw new ArgumentException($"{key} must be an array.", p);
        foreach (var item in arr)
        {
            if (item is not JsonObject jo)
                throw new ArgumentException($"each {key} entry must be a JSON object.", p);
            yield return jo;
        }
    }

    /// <summary>
    /// Reads the maintenanceInstructions object (IDTA 02018-1-0). Every key is optional: the
    /// organisation is MELRONOR, the model-derived schedule runs every 10000 cycles / 2000 hours by
    /// one "Maintenance Technician", and the model-derived steps are included. Each customIntervals
    /// entry is one extra interval with its own steps and spare parts; its qualification and
    /// technician count default to the section's.
    /// </summary>
    internal static FSharpOption<MaintenanceInstructionsOptions> djg(JsonObject o, Unit unitVar)
    {
        const string p = "maintenanceInstructions";
        static T Or<T>(FSharpOption<T> v, T dflt) => v == null ? dflt : v.Value;

        var orgName = Or(readStringOpt(p, o, "organizationName"), "MELRONOR");
        var cycles = Or(readPositiveIntOpt(p, o, "defaultIntervalCycles"), 10000);
        var hours = Or(readPositiveIntOpt(p, o, "defaultIntervalHours"), 2000);
        var qualification = Or(readStringOpt(p, o, "technicianQualification"), "Maintenance Technician");
        var techCount = Or(readPositiveIntOpt(p, o, "requiredTechnicianCount"), 1);
        var includeModel = Or(readBoolOpt(p, o, "includeModelDerivedSteps"), true);

        var intervals = new List<CustomMaintenanceIntervalInput>();
        foreach (var ci in readObjectArray(p, o, "customIntervals"))
        {
            string Required(JsonObject j, string key) =>
                Or(readStringOpt(p, j, key), null) ?? throw new ArgumentException($"customIntervals entry needs {key}.", p);

            var titleEn = Required(ci, "titleEn");
            var intervalValue = readFinitePositiveFloatOpt(p, ci, "intervalValue", false)
                ?? throw new ArgumentException("customIntervals entry needs intervalValue.", p);
            var steps = new List<CustomMaintenanceStepInput>();
            foreach (var st in readObjectArray(p, ci, "steps"))
            {
                var stTitleEn = Or(readStringOpt(p, st, "titleEn"), null) ?? throw new ArgumentException("steps entry needs titleEn.", p);
                var stDescEn = Or(readStringOpt(p, st, "descriptionEn"), "");
                steps.Add(new CustomMaintenanceStepInput(
                    stTitleEn, Or(readStringOpt(p, st, "titleKo"), stTitleEn), stDescEn, Or(readStringOpt(p, st, "descriptionKo"), stDescEn),
                    readStringOpt(p, st, "targetWorkId"), Or(readBoolOpt(p, st, "lotoRequired"), false),
                    Or(readFinitePositiveFloatOpt(p, st, "estimatedMinutes", true), 0.0)));
            }
            var parts = new List<Tuple<string, string, int>>();
            foreach (var sp in readObjectArray(p, ci, "spareParts"))
            {
                var name = Or(readStringOpt(p, sp, "name"), null) ?? throw new ArgumentException("spareParts entry needs name.", p);
                parts.Add(new Tuple<string, string, int>(name, Or(readStringOpt(p, sp, "reference"), ""), Or(readPositiveIntOpt(p, sp, "quantity"), 1)));
            }
            intervals.Add(new CustomMaintenanceIntervalInput(
                Required(ci, "maintenanceId"), titleEn, Or(readStringOpt(p, ci, "titleKo"), titleEn),
                Or(readStringOpt(p, ci, "maintenanceType"), "Preventive"), intervalValue.Value,
                Or(readStringOpt(p, ci, "intervalUnit"), "hours"),
                Or(readStringOpt(p, ci, "safetyNoticeEn"), ""), Or(readStringOpt(p, ci, "safetyNoticeKo"), ""),
                Or(readStringOpt(p, ci, "qualification"), qualification),
                Or(readPositiveIntOpt(p, ci, "requiredTechnicianCount"), techCount),
                ListModule.OfSeq(steps), ListModule.OfSeq(parts)));
        }

        return FSharpOption<MaintenanceInstructionsOptions>.Some(new MaintenanceInstructionsOptions(
            orgName, cycles, hours, qualification, techCount, includeModel, ListModule.OfSeq(intervals)));
    }

    /// <summary>
    /// Reads the predictiveMaintenance object (IDTA 02048-1-0). Its keys are laid over the shared
    /// export options (the section wins), and that merged object is what the DPP correlation
    /// reads; analytics inputs are present when it carries any correlation input. driftThreshold
    /// (0..1, default 0.15), preFaultRatio (0.01..1, default 0.85) and preAlertRucCycles (default
    /// 100) are range-checked; modelVersion defaults to "1.0".
    /// </summary>
    internal static FSharpOption<PredictiveMaintenanceOptions> djh(FSharpOption<JsonObject> sharedAnalyticsOptsOpt, JsonObject o, Unit unitVar)
    {
        const string p = "predictiveMaintenance";
        static T Or<T>(FSharpOption<T> v, T dflt) => v == null ? dflt : v.Value;

        var merged = sharedAnalyticsOptsOpt != null && sharedAnalyticsOptsOpt.Value != null
            ? sharedAnalyticsOptsOpt.Value.DeepClone().AsObject()
            : new JsonObject();
        merged.Remove("predictiveMaintenance");
        foreach (var kv in o)
        {
            merged[kv.Key] = kv.Value?.DeepClone();
        }

        var drift = Or(readFinitePositiveFloatOpt(p, o, "driftThreshold", true), 0.15);
        if (drift > 1.0)
            throw new ArgumentException("driftThreshold must be between 0 and 1.", p);
        var preFault = Or(readFinitePositiveFloatOpt(p, o, "preFaultRatio", false), 0.85);
        if (preFault < 0.01 || preFault > 1.0)
            throw new ArgumentException("preFaultRatio must be between 0.01 and 1.", p);
        var preAlert = Or(readFinitePositiveFloatOpt(p, o, "preAlertRucCycles", true), 100.0);
        var modelVersion = Or(readStringOpt(p, o, "modelVersion"), "1.0");
        var hasInputs = Melronor.Codegen.QualityDppCorrelation.IsDppCorrelationEnabled(merged, null);
        return FSharpOption<PredictiveMaintenanceOptions>.Some(new PredictiveMaintenanceOptions(
            merged, hasInputs, drift, preFault, preAlert, modelVersion));
    }
}
