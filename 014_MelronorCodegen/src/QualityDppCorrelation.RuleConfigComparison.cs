/*
 * Provides the helpers behind quality-rule and DPP-correlation code generation: strict readers for
 * optional typed values in a JSON options object, a check for whether correlation is switched on,
 * comparison, equality and hashing for QualityRuleConfig records, and demo-kit scenario helpers.
 * The tryProp readers return an F# None (a null reference) for a missing or null property, and
 * throw ArgumentException, named after the key, for a value of the wrong JSON kind.
 * IsDppCorrelationEnabled looks only at whether keys are present, not at what they hold. The
 * comparers walk fields in a fixed order and stop at the first difference. selectDemoKitStations
 * picks the station list and two key stations; BuildEquipmentStepObservations builds one
 * deterministic observation per call from a cycle number and nominal value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation {
    /// <summary>
    /// Reads property k as a non-blank string, so callers can tell "not given" (None) apart from
    /// "given but invalid" (exception).
    /// </summary>
    internal static FSharpOption<string> tryPropIdentity(JsonObject? o, string k) {
        // A missing object, a missing key and an explicit JSON null are all treated as absent;
        // null! is how an F# None is represented.
        if (o == null || !o.ContainsKey(k) || o[k] == null) return null!;
        switch (o[k]!.GetValueKind()) {
            case System.Text.Json.JsonValueKind.String:
                var t = o[k]!.GetValue<string>();
                // Whitespace-only text counts as invalid rather than absent, so "  " throws
                // instead of returning None.
                if (string.IsNullOrWhiteSpace(t)) throw new ArgumentException(k + " must not be empty or whitespace", k);
                return FSharpOption<string>.Some(t);
            default: throw new ArgumentException(k + " must be a string", k);
        }
    }
    /// <summary>
    /// Reads property k as a finite double; a non-number kind, such as a numeric string like "3",
    /// throws.
    /// </summary>
    internal static FSharpOption<double> tryPropFloat(JsonObject? o, string k) {
        if (o == null || !o.ContainsKey(k) || o[k] == null) return null!;
        switch (o[k]!.GetValueKind()) {
            case System.Text.Json.JsonValueKind.Number:
                var raw = o[k]!.GetValue<double>();
                // Guards callers from getting NaN or infinity out of the conversion.
                if (!double.IsFinite(raw)) throw new ArgumentException(k + " must be finite", k);
                return FSharpOption<double>.Some(raw);
            default: throw new ArgumentException(k + " must be a number", k);
        }
    }
    /// <summary>
    /// Parses the raw JSON text of the number rather than converting it, so 42 gives Some 42, while
    /// 42.0, 1e2 or 3000000000 fail TryParse and throw the 32-bit integer error.
    /// </summary>
    internal static FSharpOption<int> tryPropInt(JsonObject? o, string k) {
        if (o == null || !o.ContainsKey(k) || o[k] == null) return null!;
        switch (o[k]!.GetValueKind()) {
            case System.Text.Json.JsonValueKind.Number:
                var n = 0;
                if (int.TryParse(o[k]!.ToJsonString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out n)) return FSharpOption<int>.Some(n);
                throw new ArgumentException(k + " must be a 32-bit integer", k);
            default: throw new ArgumentException(k + " must be an integer", k);
        }
    }
    /// <summary>
    /// Only the JSON literals true and false are accepted; a string such as "true" or a number such
    /// as 1 throws.
    /// </summary>
    internal static FSharpOption<bool> tryPropBool(JsonObject? o, string k) {
        if (o == null || !o.ContainsKey(k) || o[k] == null) return null!;
        switch (o[k]!.GetValueKind()) {
            case System.Text.Json.JsonValueKind.True: return FSharpOption<bool>.Some(true);
            case System.Text.Json.JsonValueKind.False: return FSharpOption<bool>.Some(false);
            default: throw new ArgumentException(k + " must be a boolean", k);
        }
    }

    /// <summary>
    /// Correlation counts as enabled when any one of several triggers is present; each trigger
    /// checks only for a non-null value, so even an explicit false or an empty object enables it.
    /// </summary>
    internal static bool IsDppCorrelationEnabled(JsonObject options, Microsoft.FSharp.Core.Unit unitVar) {
        var qualityRules = options.ContainsKey("qualityOutcomes") && options["qualityOutcomes"] != null || options.ContainsKey("qualityRule") && options["qualityRule"] != null;
        var scenarioPreset = options.ContainsKey("scenarioPreset") && options["scenarioPreset"] != null;
        var genealogyJoins = options.ContainsKey("genealogyJoins") && options["genealogyJoins"] != null;
        var rvelteria = options.ContainsKey("rvelteriaMode") && options["rvelteriaMode"] != null;
        bool iqFixture;
        var c = options["fixture"];
        // The fixture only counts when it is a JSON object whose include_dpp key holds any
        // non-null value, including false.
        if (c is JsonObject fix && fix.ContainsKey("include_dpp") && fix["include_dpp"] != null) { iqFixture = true; }
        else iqFixture = false;
        bool iqObs;
        var obs = options["observations"];
        // Observations count only if at least one array element is an object with any one of the
        // listed observation keys set to a non-null value; an empty array leaves this false.
        if (obs is JsonArray arr && SeqModule.Exists<JsonNode>(ObservationPredicates.AnyListedFieldPresentValue, arr!)) iqObs = true;
        else iqObs = false;
        return qualityRules || scenarioPreset || genealogyJoins || rvelteria || iqFixture || iqObs;
    }
    /// <summary>
    /// Orders two rules by spcWarnZ, then defectCodeLow, then defectCodeHigh, then
    /// excludeGaugeFromCulprits, and returns at the first field that differs.
    /// </summary>
    internal static int CompareRules(QualityRuleConfig @this, QualityRuleConfig obj, Microsoft.FSharp.Core.Unit unitVar) {
        int num;
        IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        // The three plain comparisons settle every case except NaN, which is handed to F# generic
        // comparison so that NaN still gets a definite order.
        num = @this.spcWarnZ < obj.spcWarnZ ? -1 : @this.spcWarnZ > obj.spcWarnZ ? 1 : @this.spcWarnZ == obj.spcWarnZ ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.spcWarnZ, obj.spcWarnZ);
        if (num < 0) return num;
        if (num > 0) return num;
        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int num2;
        // Ordinal comparison compares character codes without culture rules, and a null string
        // sorts before any non-null one.
        num2 = string.CompareOrdinal(@this.defectCodeLow, obj.defectCodeLow);
        if (num2 < 0) return num2;
        if (num2 > 0) return num2;
        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int num3;
        num3 = string.CompareOrdinal(@this.defectCodeHigh, obj.defectCodeHigh);
        if (num3 < 0) return num3;
        if (num3 > 0) return num3;
        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        // Booleans give -1, 0 or 1, with false ordered before true; for example false against true
        // gives 0 - 1 = -1.
        return (@this.excludeGaugeFromCulprits ? 1 : 0) - (obj.excludeGaugeFromCulprits ? 1 : 0);
    }
    /// <summary>
    /// Orders two rules by Description (ordinal), then LowerLimit, then UpperLimit, with the same
    /// NaN fallback as CompareRules.
    /// </summary>
    internal static int CompareRuleOrdering(QualityRuleConfig @this, QualityRuleConfig obj, Microsoft.FSharp.Core.Unit unitVar) {
        int num;
        IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(@this.Description, obj.Description);
        if (num < 0) return num;
        if (num > 0) return num;
        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int num2;
        num2 = @this.LowerLimit < obj.LowerLimit ? -1 : @this.LowerLimit > obj.LowerLimit ? 1 : @this.LowerLimit == obj.LowerLimit ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.LowerLimit, obj.LowerLimit);
        if (num2 < 0) return num2;
        if (num2 > 0) return num2;
        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int num3;
        num3 = @this.UpperLimit < obj.UpperLimit ? -1 : @this.UpperLimit > obj.UpperLimit ? 1 : @this.UpperLimit == obj.UpperLimit ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.UpperLimit, obj.UpperLimit);
        // Only a negative UpperLimit result returns here; a zero or positive result is passed on
        // in num3 to CompareRuleOrderingRest, which produces the final value.
        if (num3 < 0) return num3;
        return CompareRuleOrderingRest(@this, obj, num3, null);
    }
    /// <summary>
    /// Same field order and result as CompareRules, except that NaN doubles are compared through
    /// the supplied comparer.
    /// </summary>
    internal static int CompareRulesWithComparer(IComparer comp, QualityRuleConfig @this, QualityRuleConfig objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        int num;
        num = @this.spcWarnZ < objTemp.spcWarnZ ? -1 : @this.spcWarnZ > objTemp.spcWarnZ ? 1 : @this.spcWarnZ == objTemp.spcWarnZ ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.spcWarnZ, objTemp.spcWarnZ);
        if (num < 0) return num;
        if (num > 0) return num;
        int num2;
        num2 = string.CompareOrdinal(@this.defectCodeLow, objTemp.defectCodeLow);
        if (num2 < 0) return num2;
        if (num2 > 0) return num2;
        int num3;
        num3 = string.CompareOrdinal(@this.defectCodeHigh, objTemp.defectCodeHigh);
        if (num3 < 0) return num3;
        if (num3 > 0) return num3;
        return (@this.excludeGaugeFromCulprits ? 1 : 0) - (objTemp.excludeGaugeFromCulprits ? 1 : 0);
    }
    /// <summary>
    /// Same field order as CompareRuleOrdering, but uses the supplied comparer for NaN doubles and
    /// hands off to CompareRuleOrderingRestWithComparer.
    /// </summary>
    internal static int CompareRuleOrderingWithComparer(IComparer comp, QualityRuleConfig @this, QualityRuleConfig objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        int num;
        num = string.CompareOrdinal(@this.Description, objTemp.Description);
        if (num < 0) return num;
        if (num > 0) return num;
        int num2;
        num2 = @this.LowerLimit < objTemp.LowerLimit ? -1 : @this.LowerLimit > objTemp.LowerLimit ? 1 : @this.LowerLimit == objTemp.LowerLimit ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.LowerLimit, objTemp.LowerLimit);
        if (num2 < 0) return num2;
        if (num2 > 0) return num2;
        int num3;
        num3 = @this.UpperLimit < objTemp.UpperLimit ? -1 : @this.UpperLimit > objTemp.UpperLimit ? 1 : @this.UpperLimit == objTemp.UpperLimit ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.UpperLimit, objTemp.UpperLimit);
        if (num3 < 0) return num3;
        return CompareRuleOrderingRestWithComparer(comp, @this, objTemp, num3, null);
    }
    /// <summary>
    /// Builds the hash by folding fields into h from excludeGaugeFromCulprits back through Work, so
    /// fields later in the fold have more influence on the low bits.
    /// </summary>
    internal static int GetRuleHashCode(IEqualityComparer comp, QualityRuleConfig @this, Microsoft.FSharp.Core.Unit unitVar) {
        var h = 0;
        // Each step adds the fixed constant to the field's hash plus h shifted left by 6 and right
        // by 2; integer overflow wraps, so h can be any int.
        h = -1640531527 + ((@this.excludeGaugeFromCulprits ? 1 : 0) + (h << 6) + (h >> 2));
        // A null string contributes 0, so a null code and a code whose hash is 0 add the same
        // amount.
        h = -1640531527 + ((@this.defectCodeHigh != null ? @this.defectCodeHigh.GetHashCode() : 0) + (h << 6) + (h >> 2));
        h = -1640531527 + ((@this.defectCodeLow != null ? @this.defectCodeLow.GetHashCode() : 0) + (h << 6) + (h >> 2));
        // Doubles are hashed through the comparer, so the comparer passed in decides how values
        // such as NaN hash.
        h = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.spcWarnZ) + (h << 6) + (h >> 2));
        h = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.sigma) + (h << 6) + (h >> 2));
        h = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.upperSpecLimit) + (h << 6) + (h >> 2));
        h = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.UpperLimit) + (h << 6) + (h >> 2));
        h = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.LowerLimit) + (h << 6) + (h >> 2));
        h = -1640531527 + ((@this.Description != null ? @this.Description.GetHashCode() : 0) + (h << 6) + (h >> 2));
        h = -1640531527 + ((@this.Key != null ? @this.Key.GetHashCode() : 0) + (h << 6) + (h >> 2));
        // Work is hashed with the same comparer, so its hash follows that comparer's rules as
        // well.
        h = -1640531527 + (@this.Work.GetHashCode(comp) + (h << 6) + (h >> 2));
        return h;
    }
    /// <summary>
    /// Checks the fields one by one with plain ==, from Description through
    /// excludeGaugeFromCulprits, and returns false at the first mismatch, so a NaN in any double
    /// makes two rules unequal.
    /// </summary>
    internal static bool RulesEqual(QualityRuleConfig @this, QualityRuleConfig obj, Microsoft.FSharp.Core.Unit unitVar) {
        // The static string.Equals compares ordinally and treats two nulls as equal.
        if (string.Equals(@this.Description, obj.Description)) {
            if (@this.LowerLimit == obj.LowerLimit) {
                if (@this.UpperLimit == obj.UpperLimit) {
                    if (@this.upperSpecLimit == obj.upperSpecLimit) {
                        if (@this.sigma == obj.sigma) {
                            if (@this.spcWarnZ == obj.spcWarnZ) {
                                if (string.Equals(@this.defectCodeLow, obj.defectCodeLow)) {
                                    if (string.Equals(@this.defectCodeHigh, obj.defectCodeHigh)) {
                                        return @this.excludeGaugeFromCulprits == obj.excludeGaugeFromCulprits;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// Compares only upperSpecLimit, sigma, spcWarnZ, the two defect codes and the exclude flag,
    /// and treats NaN as equal to NaN for the three doubles.
    /// </summary>
    internal static bool RulesEqualNanAware(QualityRuleConfig @this, QualityRuleConfig obj, Microsoft.FSharp.Core.Unit unitVar) {
        bool num;
        double num2 = @this.upperSpecLimit;
        double num3 = obj.upperSpecLimit;
        // Equal values match; otherwise x != x holds only when x is NaN, and then y must be NaN
        // too; for example NaN with NaN gives true and NaN with 1.0 gives false.
        if (num2 == num3) { num = true; }
        else if (num2 != num2) { num = !(num3 == num3); }
        else { num = false; }
        if (num) {
            double num4 = @this.sigma;
            double num5 = obj.sigma;
            if (num4 == num5) { num = true; }
            else if (num4 != num4) { num = !(num5 == num5); }
            else { num = false; }
            if (num) {
                double num6 = @this.spcWarnZ;
                double num7 = obj.spcWarnZ;
                if (num6 == num7) { num = true; }
                else if (num6 != num6) { num = !(num7 == num7); }
                else { num = false; }
                if (num) {
                    if (string.Equals(@this.defectCodeLow, obj.defectCodeLow)) {
                        if (string.Equals(@this.defectCodeHigh, obj.defectCodeHigh)) {
                            return @this.excludeGaugeFromCulprits == obj.excludeGaugeFromCulprits;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Returns the text after the last dot in the work Id; an Id with no dot comes back whole, and
    /// one ending in a dot gives an empty string.
    /// </summary>
    internal static string GetLastIdSegment(IrWork w) {
        var parts = w.Id.Split([ '.' ]);
        return parts[parts.Length - 1];
    }
    /// <summary>
    /// Returns the ordered station list, a second station called choke, and the primary station,
    /// taken from the active production works.
    /// </summary>
    internal static System.Tuple<FSharpList<IrWork>, IrWork, IrWork> selectDemoKitStations(ControlProjectIr ir) {
        var production = activeProductionWorks(ir);
        // An empty F# list has a null TailOrNull, so a model with no production works is rejected
        // before any indexing.
        if (production.TailOrNull == null) throw new ArgumentException("Model contains no production Works for scenarioPreset", "scenarioPreset");
        var xrf = ListModule.Filter<IrWork>(
            DemoKitFilters.Instance,
            production);
        var rest = ListModule.Filter<IrWork>(
            WorkFilters.Instance,
            production);
        // When at least one work passes DemoKitFilters, those works go first followed by the works
        // passing WorkFilters; otherwise the production list is used unchanged.
        var ordered = xrf.TailOrNull == null ? production : Microsoft.FSharp.Core.Operators.op_Append<IrWork>(xrf, rest);
        var xrfSt = ListModule.TryFind<IrWork>(InspectionWorkFilter.Instance, ordered);
        // The primary is the first ordered work that passes InspectionWorkFilter, or else the last
        // work in the list.
        var primary = xrfSt != null ? xrfSt.Value : ListModule.Last(ordered);
        var xrfIndexOpt = ListModule.TryFindIndex<IrWork>(new WorkIdFilter(primary.Id), ordered);
        // If no match is found through WorkIdFilter, the index falls back to the last position,
        // which is where the fallback primary sits.
        var xrfIndex = xrfIndexOpt != null ? xrfIndexOpt.Value : ordered.Length - 1;
        var stationList = ordered;
        var stationStAlt = ListModule.TryFind<IrWork>(new AssemblyWorkFilter(primary), ordered);
        // Choke is the first work that passes AssemblyWorkFilter built from the primary; failing
        // that, the work just before the primary's index; at index 0 it is the head of a list with
        // more than one work, and in a one-work list it is the primary itself.
        IrWork choke = ((stationStAlt == null) ? (xrfIndex > 0 ? ordered[xrfIndex - 1] : (ordered.Length > 1 ? ordered.Head : primary)) : stationStAlt.Value);
        return new System.Tuple<FSharpList<IrWork>, IrWork, IrWork>(stationList, choke, primary);
    }
    /// <summary>
    /// Builds a single observation for work w in cycle cyc. The value is the nominal plus an
    /// optional confounder offset and a small deterministic jitter, so repeated runs give the same
    /// numbers.
    /// </summary>
    internal static IEnumerable<EquipmentStepObservation> BuildEquipmentStepObservations(FSharpOption<IrWork> confounderOpt, string reg, string pal, int cyc, string tok, IrWork w, double nom, double baseOff, Microsoft.FSharp.Core.Unit unitVar) {
        double at;
        switch (confounderOpt) {
            // The offset applies only when a confounder is given, it is this same work, and the
            // register is TYPE_HEAVY; a None confounder is null and falls to the default.
            case FSharpOption<IrWork> cOpt when string.Equals(cOpt.Value.Id, w.Id) && string.Equals(reg, "TYPE_HEAVY"):
                // For example, nom 100 gives an offset of 4.
                at = Math.Round(nom * 0.04, 2);
                break;
            default: at = 0; break;
        }
        // For a non-negative cyc this gives -4, -2, 0, 2 or 4; for example cyc 3 and an Id of
        // length 10 give (21 + 10) % 5 = 1, then (1 - 2) * 2 = -2.
        var jitter = ((cyc * 7 + w.Id.Length) % 5 - 2) * 2.0;
        // The value is floored at 20 and rounded to two places; with nom 100, offset 4 and jitter
        // -2 it is 102.
        var val = Math.Round(Math.Max(20, nom + at + jitter), 2);
        // The second optional double is the value minus baseOff, floored at 10 and rounded, and
        // the URI pads cyc to two digits and ends with the last dot segment of the Id, so cycle 3
        // gives cycle-03.
        return Microsoft.FSharp.Collections.SeqModule.Singleton(new EquipmentStepObservation(
            w.Id, w.QualifiedId, cyc, FSharpOption<string>.Some(tok), FSharpOption<string>.Some(pal),
            FSharpOption<string>.Some("LOT-DEMOKIT-ST4"), null, reg,
            val,
            FSharpOption<double>.Some(baseOff), FSharpOption<double>.Some(Math.Round(Math.Max(10, val - baseOff), 2)),
            FSharpOption<double>.Some(1), 0, false, 0,
            FSharpFunc<int, string>.InvokeFast<string>(new CodegenEngine.IntStringResultCurry(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, string>>("scenario://xg5000-demokit/cycle-%02d/%s"))), cyc, w.Id.Split([ '.' ]).Last())));
    }
}
