using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class DppTraceabilityEngine
    {
        private static readonly object conceptSpecGate = new object();

        /// <summary>
        /// Registers the DPP concept specs with AasxSemantics once; later calls find the count set
        /// and do nothing.
        /// </summary>
        public static void ensureConceptSpecsRegistered()
        {
            lock (conceptSpecGate)
            {
                if (AasRepositoryHelpers.ConceptSpecCatalog.ConceptSpecCount == 0)
                {
                    AasxSemantics.registerExternalConceptSpecs(dppConceptSpecs);
                    AasRepositoryHelpers.ConceptSpecCatalog.ConceptSpecCount = dppConceptSpecs.Length;
                }
            }
        }
            /// <summary>A measured value: milliseconds for timing characteristics, a plain double otherwise.</summary>
        internal static System.Text.Json.Nodes.JsonObject measurementProp(bool isTimingMs, string name, double value) =>
            isTimingMs ? EquipmentLifecycleSubmodels.msProp(name, value) : EquipmentLifecycleSubmodels.arbProp(name, "xs:double", fmtDouble(value));

        /// <summary>Rest of CarbonFootprintOptions.CompareTo after ExplicitPcfCo2eq, in field order.</summary>
        internal static int CompareFootprintOptionsRest(CarbonFootprintOptions @this, CarbonFootprintOptions obj, Unit unitVar) =>
            CompareFootprintOptionsRestWith(LanguagePrimitives.GenericComparer, @this, obj, null);

        internal static int CompareFootprintOptionsRestWith(System.Collections.IComparer comp, CarbonFootprintOptions @this, CarbonFootprintOptions obj, Unit unitVar)
        {
            int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.EnergyKwhOptValue, obj.EnergyKwhOptValue);
            if (c != 0) return c;
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.MachinePowerKwOptValue, obj.MachinePowerKwOptValue);
            if (c != 0) return c;
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.GridEmissionFactorOptValue, obj.GridEmissionFactorOptValue);
            if (c != 0) return c;
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.MaterialCo2eqKgOptValue, obj.MaterialCo2eqKgOptValue);
            if (c != 0) return c;
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ExplanatoryStatementOptValue, obj.ExplanatoryStatementOptValue);
        }

        /// <summary>Rest of BuiltDppAasxResult.CompareTo after the hash: correlation, then the counts.</summary>
        internal static int dyy(BuiltDppAasxResult @this, BuiltDppAasxResult obj, Unit unitVar) =>
            dyz(LanguagePrimitives.GenericComparer, @this, obj, null);

        internal static int dyz(System.Collections.IComparer comp, BuiltDppAasxResult @this, BuiltDppAasxResult obj, Unit unitVar)
        {
            int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.correlation, obj.correlation);
            if (c != 0) return c;
            c = @this.equipmentShellCount.CompareTo(obj.equipmentShellCount);
            if (c != 0) return c;
            c = @this.productPassportShellCount.CompareTo(obj.productPassportShellCount);
            if (c != 0) return c;
            return @this.submodelCount.CompareTo(obj.submodelCount);
        }

        /// <summary>
        /// The carbonFootprint options: calculationMethod (default ISO 14067), lifeCyclePhases,
        /// referenceImpactUnit (default piece), quantityOfMeasure (default 1), publicationDate
        /// (default empty), and the optional explicit PCF, energy, machine power, grid emission
        /// factor, material CO2e and explanatory statement.
        /// </summary>
        internal static FSharpOption<CarbonFootprintOptions> BuildCarbonFootprintOptions(System.Text.Json.Nodes.JsonObject cfObj, Unit unitVar)
        {
            FSharpList<string> phases = FSharpList<string>.Empty;
            if (cfObj["lifeCyclePhases"] is System.Text.Json.Nodes.JsonArray arr)
            {
                var list = new System.Collections.Generic.List<string>();
                foreach (System.Text.Json.Nodes.JsonNode n in arr)
                {
                    if (n is System.Text.Json.Nodes.JsonValue v && v.TryGetValue(out string t) && !string.IsNullOrWhiteSpace(t)) list.Add(t.Trim());
                    else throw new ArgumentException("lifeCyclePhases must hold non-empty strings.", "carbonFootprint");
                }
                phases = ListModule.OfSeq(list);
            }
            FSharpOption<double> quantity = ReadCarbonFootprintNumber(cfObj, "quantityOfMeasure", false);
            return FSharpOption<CarbonFootprintOptions>.Some(new CarbonFootprintOptions(
                Operators.DefaultArg(ReadCarbonFootprintString(cfObj, "calculationMethod"), "ISO 14067"),
                phases,
                Operators.DefaultArg(ReadCarbonFootprintString(cfObj, "referenceImpactUnit"), "piece"),
                quantity == null ? 1.0 : quantity.Value,
                Operators.DefaultArg(ReadCarbonFootprintString(cfObj, "publicationDate"), ""),
                ReadCarbonFootprintNumber(cfObj, "explicitPcfCo2eq", true),
                ReadCarbonFootprintNumber(cfObj, "energyKwh", true),
                ReadCarbonFootprintNumber(cfObj, "machinePowerKw", true),
                ReadCarbonFootprintNumber(cfObj, "gridEmissionFactorKgPerKwh", true),
                ReadCarbonFootprintNumber(cfObj, "materialCo2eqKg", true),
                ReadCarbonFootprintString(cfObj, "explanatoryStatement")));
        }
    }

    /// <summary>
    /// Supply-chain overlays on a DPP environment: product shells carry their production facility
    /// and compliance scheme as specific asset ids; in tiered delegated access every submodel
    /// carries its access policy as a qualifier.
    /// </summary>
    internal static class AasOverlayDocument
    {
        internal static void ApplyShellOverlay(DppTraceabilityEngine.DppGovernanceOptions gov, FSharpMap<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport> passportByShellId, System.Text.Json.Nodes.JsonObject jEnv, string productionFacility, string operationalComplianceScheme, Unit unitVar)
        {
            foreach (System.Text.Json.Nodes.JsonNode node in jEnv["assetAdministrationShells"].AsArray())
            {
                if (node is not System.Text.Json.Nodes.JsonObject sh || sh["id"] is not System.Text.Json.Nodes.JsonValue idv || !MapModule.ContainsKey(idv.ToString(), passportByShellId)) continue;
                if (sh["assetInformation"] is not System.Text.Json.Nodes.JsonObject ai)
                {
                    ai = new System.Text.Json.Nodes.JsonObject();
                    sh["assetInformation"] = ai;
                }
                if (ai["specificAssetIds"] is not System.Text.Json.Nodes.JsonArray ids)
                {
                    ids = new System.Text.Json.Nodes.JsonArray();
                    ai["specificAssetIds"] = ids;
                }
                ids.Add(DppTraceabilityEngine.mkSpecificAssetIdJson("productionFacility", productionFacility, "https://admin-shell.io/idta/SpecificAssetId/productionFacility"));
                ids.Add(DppTraceabilityEngine.mkSpecificAssetIdJson("operationalComplianceScheme", operationalComplianceScheme, "https://admin-shell.io/idta/SpecificAssetId/operationalComplianceScheme"));
            }
        }

        internal static void ApplySubmodelPolicyOverlay(DppTraceabilityEngine.DppGovernanceOptions gov, System.Text.Json.Nodes.JsonObject jEnv, Unit unitVar)
        {
            foreach (System.Text.Json.Nodes.JsonNode node in jEnv["submodels"].AsArray())
            {
                if (node is not System.Text.Json.Nodes.JsonObject sm) continue;
                if (sm["qualifiers"] is not System.Text.Json.Nodes.JsonArray qs)
                {
                    qs = new System.Text.Json.Nodes.JsonArray();
                    sm["qualifiers"] = qs;
                }
                qs.Add(DppTraceabilityEngine.mkPolicyQualifierJson("AccessPolicyMode", gov.AccessPolicyModeValue));
            }
        }
    }
}
