/*
 * Builds the carbon footprint submodel of a Digital Product Passport, JSON helpers for specific
 * asset IDs and access-policy qualifiers, a supply-chain metadata overlay on an AAS environment
 * object, and the URL and URN identifiers for shells, assets and submodels. The carbon footprint
 * builder totals the durations of the traced steps, picks an emission figure by a fixed order of
 * precedence, and nests the result as entry, list and submodel. The identifier builders pass
 * regimes and product keys through encodeIdentitySegment, while project segments and base URLs go
 * in as given.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Codegen;
using static Melronor.Codegen.QualityDppCorrelation;
using Melronor.Ir;
using Melronor.Runtime;
using static Melronor.Aas.AasOverlayDocument;

namespace Melronor.Aas;

public static partial class DppTraceabilityEngine
{
    /// <summary>
    /// Takes an explicit audited PCF over everything else; without one, the total is operational
    /// CO2 plus embodied material CO2. Example: two steps of 900000 ms observed, 2 kW power, grid
    /// factor 0.4 and 3 kg material give 0.5 h, 1 kWh, 0.4 kg and a total of 3.4 kg.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static AasSubmodelDoc buildCarbonFootprintSubmodel(string cfId, string srcHash, CarbonFootprintOptions cf, TracedProductPassport p) {
      // Collects the provenance properties in the order they are added; it is closed once, below,
      // into the CalculationProvenance collection.
      var ts = default(ListCollector<JsonObject>);
      var totalObsMs = (double)0.0;
      foreach (var step in p.Steps) {
        // Negative step durations count as zero, so one bad step cannot lower the observed total.
        totalObsMs += Math.Max((double)0.0, step.ObservedDurationMs);
      }
      // The nominal total is only reported; it never enters the energy or CO2 figures.
      var totalNomMs = (double)0.0;
      foreach (var step in p.Steps) {
        totalNomMs += Math.Max((double)0.0, step.NominalDurationMs);
      }
      // Measured energy wins over power times duration. Dividing milliseconds by 3600000 gives
      // hours, so 1800000 ms at 2 kW is 1 kWh. With neither option set the result is None.
      var operationalKwh = (cf.EnergyKwhOptValue != null) ? FSharpOption<double>.Some(cf.EnergyKwhOptValue.Value) : (cf.MachinePowerKwOptValue != null) ? FSharpOption<double>.Some(cf.MachinePowerKwOptValue.Value * (totalObsMs / (double)3600000.0)) : (FSharpOption<double>)null;
      // This is zero when either kWh or the grid factor is missing, so ProcessScopeCo2eqKg is
      // still written, as 0.
      var operationalKgCo2 = (operationalKwh != null && cf.GridEmissionFactorOptValue != null) ? (operationalKwh.Value * cf.GridEmissionFactorOptValue.Value) : (double)0.0;
      var embodiedKg = Operators.DefaultArg<double>(cf.MaterialCo2eqKgOptValue, (double)0.0);
      var explicitKg = cf.ExplicitPcfCo2eqOptValue;
      // An explicit value replaces the sum entirely, while the operational and embodied parts are
      // still listed in the provenance.
      var totalKg = (explicitKg != null) ? (explicitKg.Value) : (operationalKgCo2 + embodiedKg);
      // Follows the same precedence as the figures: explicit, then measured energy, then power.
      // With both energy and power set the mode is an ENERGY_ one. The grid factor never changes
      // the mode.
      var mode = (cf.ExplicitPcfCo2eqOptValue != null) ? "EXPLICIT_AUDITED"
        : (cf.EnergyKwhOptValue != null) ? ((cf.MaterialCo2eqKgOptValue != null) ? "ENERGY_MEASURED_AND_MATERIAL" : "ENERGY_MEASURED")
        : (cf.MachinePowerKwOptValue != null) ? ((cf.MaterialCo2eqKgOptValue != null) ? "POWER_DURATION_AND_MATERIAL" : "POWER_DURATION_DERIVED")
        : ((cf.MaterialCo2eqKgOptValue != null) ? "EMBODIED_MATERIAL_ONLY" : "UNSPECIFIED");
      // A single-entry list that holds the calculation method as one xs:string property.
      var calcMethods = EquipmentLifecycleSubmodels.rawSml("PcfCalculationMethods", FSharpOption<string>.Some("PCF Calculation Methods"), "https://admin-shell.io/idta/CarbonFootprint/PcfCalculationMethods/1/0", "0173-1#02-ABG854#003", "Property", FSharpOption<string>.Some("xs:string"), FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("", (FSharpOption<string>)null, "0173-1#02-ABG854#003", "xs:string", cf.CalculationMethod2), FSharpList<JsonObject>.Empty));
      // One list entry for each phase in cf.LifeCyclePhases2, in list order.
      var lifePhases = EquipmentLifecycleSubmodels.rawSml("LifeCyclePhases", FSharpOption<string>.Some("Life Cycle Phases"), "https://admin-shell.io/idta/CarbonFootprint/LifeCyclePhases/1/0", "0173-1#02-ABG858#003", "Property", FSharpOption<string>.Some("xs:string"), ListModule.Map<string, JsonObject>(FixedIdentifierProperty.Instance, cf.LifeCyclePhases2));
      ts.Add(EquipmentLifecycleSubmodels.arbProp("EvidenceMode", "xs:string", mode));
      ts.Add(EquipmentLifecycleSubmodels.msProp("TotalObservedProcessDurationMs", totalObsMs));
      ts.Add(EquipmentLifecycleSubmodels.msProp("TotalNominalProcessDurationMs", totalNomMs));
      var scopeOpKwh = operationalKwh;
      if (scopeOpKwh != null) {
        // Written whenever operationalKwh exists, which includes kWh derived from power and
        // duration, not only measured energy.
        ts.Add(EquipmentLifecycleSubmodels.arbProp("MeasuredElectricityKwh", "xs:double", fmtDouble(scopeOpKwh.Value)));
      }
      var scopePwr = cf.MachinePowerKwOptValue;
      if (scopePwr != null) {
        ts.Add(EquipmentLifecycleSubmodels.arbProp("MachinePowerKw", "xs:double", fmtDouble(scopePwr.Value)));
      }
      var scopeGrid = cf.GridEmissionFactorOptValue;
      if (scopeGrid != null) {
        ts.Add(EquipmentLifecycleSubmodels.arbProp("GridEmissionFactorKgPerKwh", "xs:double", fmtDouble(scopeGrid.Value)));
      }
      ts.Add(EquipmentLifecycleSubmodels.arbProp("ProcessScopeCo2eqKg", "xs:double", fmtDouble(operationalKgCo2)));
      var scopeMat = cf.MaterialCo2eqKgOptValue;
      if (scopeMat != null) {
        ts.Add(EquipmentLifecycleSubmodels.arbProp("EmbodiedMaterialCo2eqKg", "xs:double", fmtDouble(scopeMat.Value)));
      }
      // Ties the footprint to the hash of the source control model it was computed from.
      ts.Add(EquipmentLifecycleSubmodels.arbProp("SourceControlModelSha256", "xs:string", srcHash));
      var exStmt = cf.ExplanatoryStatementOptValue;
      if (exStmt != null) {
        ts.Add(EquipmentLifecycleSubmodels.arbProp("ExplanatoryStatement", "xs:string", exStmt.Value));
      }
      var calcProv = ts.Close();
      // Entry children in order: calculation methods, PcfCO2eq total, reference unit, quantity,
      // life cycle phases, publication date, provenance.
      var pcfEntry = EquipmentLifecycleSubmodels.rawSmc("", FSharpOption<string>.Some("Product Carbon Footprint Entry"), "https://admin-shell.io/idta/CarbonFootprint/ProductCarbonFootprint/1/0", FSharpList<JsonObject>.Cons(calcMethods, FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("PcfCO2eq", FSharpOption<string>.Some("PCF CO2e (kg CO2e)"), "0173-1#02-ABG855#003", "xs:double", fmtDouble(totalKg)), FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("ReferenceImpactUnitForCalculation", FSharpOption<string>.Some("Reference Impact Unit for Calculation"), "0173-1#02-ABG856#003", "xs:string", cf.ReferenceImpactUnit2), FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("QuantityOfMeasureForCalculation", FSharpOption<string>.Some("Quantity of Measure for Calculation"), "0173-1#02-ABG857#003", "xs:double", fmtDouble(cf.QuantityOfMeasure2)), FSharpList<JsonObject>.Cons(lifePhases, FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("PublicationDate", FSharpOption<string>.Some("Publication Date"), "https://admin-shell.io/idta/CarbonFootprint/PublicationDate/1/0", "xs:dateTime", cf.PublicationDateValue), FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawSmc("CalculationProvenance", FSharpOption<string>.Some("PCF Calculation Provenance"), "https://admin-shell.io/SMT/General/Arbitrary", calcProv), FSharpList<JsonObject>.Empty))))))));
      // The footprint list always holds exactly this one entry.
      var pcfColl = EquipmentLifecycleSubmodels.rawSml("ProductCarbonFootprints", FSharpOption<string>.Some("Product Carbon Footprints"), "https://admin-shell.io/idta/CarbonFootprint/ProductCarbonFootprints/1/0", "https://admin-shell.io/idta/CarbonFootprint/ProductCarbonFootprint/1/0", "SubmodelElementCollection", (FSharpOption<string>)null, FSharpList<JsonObject>.Cons(pcfEntry, FSharpList<JsonObject>.Empty));
      var unitLbl = cf.ReferenceImpactUnit2;
      // The description reads, for example, "... (3.4 kg CO2e per 1 piece) for <token>", with
      // totalKg and the quantity formatted by fmtDouble.
      return new AasSubmodelDoc(
        cfId,
        "CarbonFootprint",
        FSharpOption<string>.Some("Carbon Footprint"),
        IdtaCarbonFootprintSubmodelUri,
        FSharpFunc<string, string>.InvokeFast<string, string, string>(
          PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("IDTA 02023-1-0 Carbon Footprint (%s kg CO2e per %s %s) for %s")),
          fmtDouble(totalKg),
          fmtDouble(cf.QuantityOfMeasure2),
          unitLbl,
          p.TokenId),
        MapModule.Empty<string, string>(),
        FSharpList<AasElementNode>.Cons(wrapRaw(pcfColl), FSharpList<AasElementNode>.Empty));
    }

    /// <summary>
    /// Builds a specific asset ID object whose externalSubjectId is an external reference made from
    /// subjectUri.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static JsonObject mkSpecificAssetIdJson(string name, string value, string subjectUri) {
      var jo = new JsonObject();
      jo["name"] = JsonValue.Create(name, (JsonNodeOptions?)null);
      jo["value"] = JsonValue.Create(value, (JsonNodeOptions?)null);
      jo["externalSubjectId"] = EquipmentLifecycleSubmodels.mkExtRefJson(subjectUri);
      return jo;
    }

    /// <summary>
    /// Builds a qualifier with a fixed kind, an xs:string value type and the AccessMode template
    /// semantic ID; only its type and value vary.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static JsonObject mkPolicyQualifierJson(string qType, string qVal) {
      var jo = new JsonObject();
      jo["kind"] = JsonValue.Create("ConceptQualifier", (JsonNodeOptions?)null);
      jo["type"] = JsonValue.Create(qType, (JsonNodeOptions?)null);
      jo["valueType"] = JsonValue.Create("xs:string", (JsonNodeOptions?)null);
      jo["value"] = JsonValue.Create(qVal, (JsonNodeOptions?)null);
      jo["semanticId"] = EquipmentLifecycleSubmodels.mkExtRefJson("https://admin-shell.io/SubmodelTemplates/AccessMode/1/0");
      return jo;
    }

    /// <summary>
    /// Falls back to the manufacturer name when no manufacturer BPN is set, and to the project name
    /// when no facility BPN is set. The two resulting values are handed to the shell overlay.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static void applySupplyChainMetadataOverlay(string projectName, DppGovernanceOptions gov, FSharpMap<string, TracedProductPassport> passportByShellId, JsonObject jEnv) {
      var productionFacility = Operators.DefaultArg<string>(gov.BpnManufacturerOptValue, gov.ManufacturerNameValue);
      var operationalComplianceScheme = Operators.DefaultArg<string>(gov.BpnFacilityOptValue, projectName);
      if (jEnv.ContainsKey("assetAdministrationShells")) {
        var shells = jEnv["assetAdministrationShells"];
        // The shell overlay runs only when the key exists and holds an array; any other node type
        // leaves the shells untouched.
        if (shells is JsonArray) {
          ApplyShellOverlay(gov, passportByShellId, jEnv, productionFacility, operationalComplianceScheme, null);
        }
      }
      // The comparison is ordinal and case-sensitive, so any other spelling of the mode skips the
      // submodel policy overlay.
      if (string.Equals(gov.AccessPolicyModeValue, "TIERED_DELEGATED") && jEnv.ContainsKey("submodels")) {
        var submodels = jEnv["submodels"];
        if (submodels is JsonArray) {
          ApplySubmodelPolicyOverlay(gov, jEnv, null);
          return;
        }
      }
    }

    /// <summary>
    /// Percent-encodes one identity segment (RFC 3986), so '/', ':' and spaces in a regime or
    /// product key cannot add URL path or URN segments. Null gives "".
    /// </summary>
    internal static string encodeIdentitySegment(string raw) {
      // Example: the regime "EU/Battery" becomes "EU%2FBattery" and stays one segment.
      return Uri.EscapeDataString(raw ?? "");
    }

    /// <summary>
    /// Gives base/project/regime/productKey. Only the last two segments are encoded, so the base
    /// URL and the project segment must already be valid path text.
    /// </summary>
    internal static string BuildAssetPath(DppGovernanceOptions gov, string projectSegment, TracedProductPassport p) {
      return FSharpFunc<string, string>.InvokeFast<string, string, string>(
        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s/%s/%s/%s")),
        gov.IdentificationLinkBaseUrlValue,
        projectSegment,
        encodeIdentitySegment(p.Regime),
        encodeIdentitySegment(p.ProductKey));
    }

    /// <summary>
    /// Only the product key is encoded; the project segment goes into the URN unchanged.
    /// </summary>
    internal static string BuildShellId(string projectSegment, string pKey) {
      return FSharpFunc<string, string>.InvokeFast<string>(
        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:shell:dpp:%s:%s")),
        projectSegment,
        encodeIdentitySegment(pKey));
    }

    /// <summary>
    /// Lists the submodel names in a fixed order and maps each through the builder made from the
    /// project segment and key. CarbonFootprint is added only when the governance options configure
    /// it, so there are five or six IDs.
    /// </summary>
    internal static FSharpList<string> BuildSubmodelIds(DppGovernanceOptions gov, string projectSegment, string pKey) {
      var b = new DppUrnBuilder(projectSegment, pKey);
      var ts = default(ListCollector<string>);
      ts.Add("Nameplate");
      ts.Add("DppMetadata");
      ts.Add("HierarchicalStructures");
      ts.Add("ExecutedProcesses");
      ts.Add("TechnicalData");
      if (gov.CarbonFootprintOptValue != null) {
        ts.Add("CarbonFootprint");
      }
      return ListModule.Map<string, string>(b, ts.Close());
    }

    /// <summary>
    /// Builds the HierarchicalStructures submodel URN directly, encoding the product key but not
    /// the project segment.
    /// </summary>
    internal static string BuildHierarchicalStructuresId(string projectSegment, string pKey) {
      return FSharpFunc<string, string>.InvokeFast<string>(
        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:dpp:%s:%s:HierarchicalStructures")),
        projectSegment,
        encodeIdentitySegment(pKey));
    }
}
