/*
 * Builds a technical-data asset administration shell submodel document from a traced product
 * passport and governance options. The single method assembles four top-level blocks in a fixed
 * order: general manufacturer information, a product classification list, a technical property
 * area, and a further-information text statement. Each element is built through the
 * EquipmentLifecycleSubmodels helpers as a JsonObject, and optional F# values decide which
 * properties appear. Missing governance identifiers fall back to the manufacturer name, the
 * project name or the passport regime. The passport, inspection and culprit data end up in the
 * technical property area.
 */
namespace Melronor.Aas;

using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Codegen.QualityDppCorrelation;

public static partial class DppTraceabilityEngine {
    /// <summary>
    /// Returns a document whose id is techId and whose description names p.TokenId; a null
    /// topCulpritOpt is the F# None case and switches the diagnostics to placeholder values.
    /// </summary>
    internal static AasSubmodelDoc buildTechnicalDataSubmodel(string techId, string projectName, string srcHash, string evidenceClass, DppGovernanceOptions gov, FSharpOption<CulpritWorkRank> topCulpritOpt, TracedProductPassport p)
    {
        // DefaultArg uses the governance part id when it is Some and otherwise p.Regime, so with
        // no part id and a regime of EU the article number is EU; the designation joins project
        // and regime, e.g. Line7 and EU give "Line7 (EU)".
        var manufacturerProdProps = ListModule.OfArray(new[] {
            EquipmentLifecycleSubmodels.rawMlp("ManufacturerName", FSharpOption<string>.Some("Manufacturer name"), "0173-1#02-AAO677#004", ListModule.OfArray(new[] { Tuple.Create("en", gov.ManufacturerNameValue) })),
            EquipmentLifecycleSubmodels.rawMlp("ManufacturerProductDesignation", FSharpOption<string>.Some("Manufacturer product designation"), "0173-1#02-AAW338#003", ListModule.OfArray(new[] { Tuple.Create("en", ((Func<string,string,string>)((projectName, regime) => $"{projectName} ({regime})"))(projectName, p.Regime)) })),
            EquipmentLifecycleSubmodels.rawProp("ManufacturerArticleNumber", FSharpOption<string>.Some("Manufacturer article number"), "0173-1#02-AAO676#005", "xs:string", Microsoft.FSharp.Core.Operators.DefaultArg(gov.ManufacturerPartIdOptValue, p.Regime)),
            EquipmentLifecycleSubmodels.rawProp("ManufacturerOrderCode",     FSharpOption<string>.Some("Manufacturer order code"),    "0173-1#02-AAO227#004", "xs:string", p.LotId),
        });
        var generalInfoSmc = EquipmentLifecycleSubmodels.rawSmc("GeneralInformation", FSharpOption<string>.Some("General Information"), "0173-1#02-ABK161#002/0173-1#01-AHX838#002", manufacturerProdProps);
        // All classification values are fixed except the coded name, which uses the same
        // part-id-or-regime fallback as the article number, and the class name, which joins
        // project and regime with an em dash.
        var classificationProps = ListModule.OfArray(new[] {
            EquipmentLifecycleSubmodels.rawProp("ClassificationSystem",          FSharpOption<string>.Some("Classification system"),          "0173-1#02-ABL424#001", "xs:string", "ECLASS"),
            EquipmentLifecycleSubmodels.rawProp("ClassificationSystemVersion",   FSharpOption<string>.Some("Classification system version"),   "0173-1#02-AAR710#003", "xs:string", "14.0"),
            EquipmentLifecycleSubmodels.rawProp("ProductClassId",                FSharpOption<string>.Some("Product class ID"),                "0173-1#02-ABG776#003", "xs:string", "27-27-01-01"),
            EquipmentLifecycleSubmodels.rawProp("ProductClassCodedName",         FSharpOption<string>.Some("Product class coded name"),         "0173-1#02-ABK128#002", "xs:string", Microsoft.FSharp.Core.Operators.DefaultArg(gov.ManufacturerPartIdOptValue, p.Regime)),
            EquipmentLifecycleSubmodels.rawMlp("ProductClassName",               FSharpOption<string>.Some("Product class name"),               "0173-1#02-ABK273#002", ListModule.OfArray(new[] { Tuple.Create("en", ((Func<string,string,string>)((projectName, regime) => $"{projectName} — {regime}"))(projectName, p.Regime)) })),
        });
        // The list holds exactly one collection, and that collection's idShort is an empty string.
        var classificationSml = EquipmentLifecycleSubmodels.rawSml("ProductClassifications", FSharpOption<string>.Some("Product Classifications"), "0173-1#02-ABK162#002", "0173-1#02-ABK162#002/0173-1#01-AHX839#002", "SubmodelElementCollection", null, ListModule.OfArray(new[] {
            EquipmentLifecycleSubmodels.rawSmc("", FSharpOption<string>.Some("ECLASS Classification"), "0173-1#02-ABK162#002/0173-1#01-AHX839#002", classificationProps)
        }));
        // Properties are added in sequence, so their order in the output follows the order of
        // these Add calls, with optional entries slotted in only when present.
        var sec1YProps = new System.Collections.Generic.List<JsonObject>();
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("PassportId", "xs:string", p.PassportId));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("JoinMode", "xs:string", joinModeText(p.JoinMode)));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("TokenId", "xs:string", p.TokenId));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("Regime", "xs:string", p.Regime));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("LotId", "xs:string", p.LotId));
        // CarrierId and TimeBucket are left out only when they equal the empty string exactly.
        if (!string.Equals(p.CarrierId, "")) sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("CarrierId", "xs:string", p.CarrierId));
        if (!string.Equals(p.TimeBucket, "")) sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("TimeBucket", "xs:string", p.TimeBucket));
        // The economic operator falls back to the manufacturer name and the facility to the
        // project name when the governance options hold None; the TextStatement below uses the
        // same operator fallback.
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("EconomicOperatorId", "xs:string", Microsoft.FSharp.Core.Operators.DefaultArg(gov.BpnManufacturerOptValue, gov.ManufacturerNameValue)));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("ManufacturingFacilityId", "xs:string", Microsoft.FSharp.Core.Operators.DefaultArg(gov.BpnFacilityOptValue, projectName)));
        // A null option here is F# None, so each of these two identifiers is emitted only when it
        // is configured.
        if (gov.DelegatedServiceProviderIdOptValue != null) 
            sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("DelegatedServiceProviderId", "xs:string", gov.DelegatedServiceProviderIdOptValue.Value));
        if (gov.CustomerPartIdOptValue != null) 
            sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("CustomerPartId", "xs:string", gov.CustomerPartIdOptValue.Value));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("AccessPolicyMode", "xs:string", gov.AccessPolicyModeValue));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("ConformityStatus", "xs:string", p.ConformityStatus));
        // The boolean is written as the lowercase literal text that the xs:boolean type expects.
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("QualityHoldRequired", "xs:boolean", (p.QualityHoldRequired ? "true" : "false")));
        // TailOrNull is null only for an empty F# list, which yields NONE; otherwise the codes are
        // comma-joined, e.g. [A; B] gives "A,B".
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("HoldReasonCodes", "xs:string", (p.HoldReasonCodes.TailOrNull == null) ? "NONE" : string.Join(",", p.HoldReasonCodes)));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("EvidenceClass", "xs:string", evidenceClass));
        sec1YProps.Add(EquipmentLifecycleSubmodels.arbProp("SourceControlModelSha256", "xs:string", srcHash));
        var passportSmc = EquipmentLifecycleSubmodels.rawSmc("PassportConformitySummary", FSharpOption<string>.Some("Passport Conformity & Delegation Summary"), "https://admin-shell.io/IDTA/TechnicalData/Section/1/0", ListModule.OfSeq(sec1YProps));
        // Each inspection is mapped together with its zero-based index through
        // QualityRecordBuilder.Instance, giving one JsonObject per inspection in list order.
        FSharpList<JsonObject> qualityProps = ListModule.MapIndexed<QualitySpcOutcome, JsonObject>(QualityRecordBuilder.Instance, p.Inspections);
        var sec2Props = new System.Collections.Generic.List<JsonObject>();
        sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("MinSoftOmegaIntegrity", "xs:double", fmtDouble(p.MinSoftOmegaIntegrity)));
        // SuspectWorkIds uses the same empty-list rule as HoldReasonCodes: NONE when empty, a
        // comma-joined string otherwise.
        sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("SuspectWorkIds", "xs:string", (p.SuspectWorkIds.TailOrNull == null) ? "NONE" : string.Join(",", p.SuspectWorkIds)));
        // With a culprit, five properties are emitted when a correlation value exists and four
        // when it does not; without a culprit, four placeholders are emitted under the same names,
        // and the correlation property is left out.
        if (topCulpritOpt != null)
        {
            var topC = topCulpritOpt.Value;
            sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("TopCohortCulpritWorkId", "xs:string", topC.WorkId));
            sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("TopCulpritQualityNgImpactIndex", "xs:double", fmtDouble(topC.StratifiedQualityNgImpactIndex)));
            if (topC.SpcZScoreCorrelationOpt != null) sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("TopCulpritSpcCorrelation", "xs:double", fmtDouble(topC.SpcZScoreCorrelationOpt.Value)));
            sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("TopCulpritDominantComponent", "xs:string", topC.DominantEntropyComponent));
            sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("RecommendedMaintenanceAction", "xs:string", topC.RecommendedMaintenanceAction));
        }
        else { 
            sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("TopCohortCulpritWorkId", "xs:string", "NONE"));
            sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("TopCulpritQualityNgImpactIndex", "xs:double", "0"));
            sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("TopCulpritDominantComponent", "xs:string", "NONE"));
            // The placeholder action text comes from maintenanceGuidanceForComponent with the NONE
            // component, not from a fixed string.
            sec2Props.Add(EquipmentLifecycleSubmodels.arbProp("RecommendedMaintenanceAction", "xs:string", maintenanceGuidanceForComponent("NONE")));
        }
        var sec2Elements = ListModule.OfSeq(sec2Props);
        var causalSmc = EquipmentLifecycleSubmodels.rawSmc("CausalEquipmentDiagnostics", FSharpOption<string>.Some("Causal Equipment Diagnostics"), "https://admin-shell.io/IDTA/TechnicalData/Section/1/0", sec2Elements);
        var techAreaElements = new System.Collections.Generic.List<JsonObject>();
        techAreaElements.Add(passportSmc);
        // The quality collection is added only when there is at least one inspection, so the area
        // holds passport, quality and causal collections in that order, or just passport and
        // causal.
        if (qualityProps.TailOrNull != null)
            techAreaElements.Add(EquipmentLifecycleSubmodels.rawSmc("QualityAndSpcRecords", FSharpOption<string>.Some("Quality and SPC Records"), "https://admin-shell.io/IDTA/TechnicalData/Section/1/0", qualityProps));
        techAreaElements.Add(causalSmc);
        // As with the classifications, the list wraps a single collection whose idShort is an
        // empty string.
        var techAreaSmc = EquipmentLifecycleSubmodels.rawSml("TechnicalPropertyAreas", FSharpOption<string>.Some("Technical Property Areas"), "0173-1#02-ABK163#002", "0173-1#02-ABL358#002/0173-1#01-AHX773#002", "SubmodelElementCollection", null, ListModule.OfArray(new[] {
            EquipmentLifecycleSubmodels.rawSmc("", FSharpOption<string>.Some("Quality & Causal Traceability Area"), "0173-1#02-ABL358#002/0173-1#01-AHX773#002", ListModule.OfSeq(techAreaElements))
        }));
        // The tag is empty when no delegated provider is set; otherwise it is ";
        // DelegatedProvider=" followed by the id, and it is appended right after the operator in
        // the statement.
        string delegatedTag = (gov.DelegatedServiceProviderIdOptValue == null) ? "" : PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("; DelegatedProvider=%s")).Invoke(gov.DelegatedServiceProviderIdOptValue.Value);
        // Example: conformity OK, evidence class A, operator Acme, no delegate and hash h give
        // "...Conformity=OK; EvidenceClass=A; EconomicOperator=Acme; ControlModel=h".
        var furtherInfoProps = ListModule.OfArray(new[] {
            EquipmentLifecycleSubmodels.rawMlp("TextStatement", FSharpOption<string>.Some("Text statement"), "0173-1#02-ABK134#002", ListModule.OfArray(new[] { Tuple.Create("en", ((Func<string,string,string,string,string,string>)((conformity, eClass, opr, delTag, srcHash) => $"IDTA Standardized Product AAS — Conformity={conformity}; EvidenceClass={eClass}; EconomicOperator={opr}{delTag}; ControlModel={srcHash}"))(p.ConformityStatus, evidenceClass, Microsoft.FSharp.Core.Operators.DefaultArg(gov.BpnManufacturerOptValue, gov.ManufacturerNameValue), delegatedTag, srcHash)) })),
            EquipmentLifecycleSubmodels.rawProp("ValidDate", FSharpOption<string>.Some("Valid date"), "0173-1#02-ABL775#001", "xs:date", "2026-11-10"),
        });
        var furtherInfoSmc = EquipmentLifecycleSubmodels.rawSmc("FurtherInformation", FSharpOption<string>.Some("Further Information"), "0173-1#02-ABK164#002", furtherInfoProps);
        // The four blocks pass through wrapRaw and keep this order in the submodel's element list.
        var topElements = ListModule.OfArray(new[] {
            wrapRaw(generalInfoSmc),
            wrapRaw(classificationSml),
            wrapRaw(techAreaSmc),
            wrapRaw(furtherInfoSmc),
        });
        // The submodel gets the idShort TechnicalData and an empty string-to-string map as its
        // fourth-from-last argument.
        return new AasSubmodelDoc(techId, "TechnicalData", FSharpOption<string>.Some("Technical Data"), "0173-1#01-AHX837#002", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("IDTA 02003-2-0 Technical, Quality/SPC, and Causal Diagnostic Data for %s")).Invoke(p.TokenId), MapModule.Empty<string, string>(), topElements);
    }
}
