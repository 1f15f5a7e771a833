/*
 * Builds a fixed catalogue of export settings once per process: service identifiers, accepted and
 * primary AASX file names, standard-suite submodel names, option specifications for validation,
 * and a default export provider. All readonly fields are assigned in the static constructor, which
 * the runtime runs before any static member is first used, so readers always see them populated.
 * The F# list and set types let these values be handed straight to F# validation code that expects
 * FSharpList, FSharpSet and FSharpOption.
 */
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace ExportSettings
{
    using System.Diagnostics;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Melronor.Export.Abstractions;
    using OptionSpec = Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec;
    using OptionKind = Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind;

    internal static class ExportDefaults
    {
        /// <summary>
        /// Like each field here, it is hidden from debugger variable windows. These five
        /// identifiers stay in the order written, because an F# list keeps insertion order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> ServiceIdentifiers;

        /// <summary>
        /// An F# set ignores duplicates and enumerates its entries sorted by string comparison, not
        /// in the order written below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpSet<string> KnownAasxFileNames;

        /// <summary>
        /// Both entries also appear in KnownAasxFileNames, so every primary name is also a known
        /// name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpSet<string> PrimaryAasxFileNames;

        /// <summary>
        /// Each of these four names is also an option name in OptionSpecs, so the two lists must be
        /// kept in step when one of them changes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> StandardSuiteSubmodelNames;

        /// <summary>
        /// Holds 25 specifications in the order written. Every one is built through Spec, so all of
        /// them share the same fixed third constructor argument.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<ExportOptionsValidator.OptionSpec> OptionSpecs;

        /// <summary>
        /// One provider instance is created during type initialization and shared by every caller
        /// that reads this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly IExportProvider DefaultExportProvider;

        /// <summary>
        /// This is the only field here that is not readonly. The static constructor does not assign
        /// it, so it starts at 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Counter;

        /// <summary>
        /// If any step here throws, type initialization fails and later access to this class raises
        /// TypeInitializationException.
        /// </summary>
        static ExportDefaults()
        {
            static FSharpList<string> Strings(params string[] values) => ListModule.OfArray(values);
            // Fixes the third OptionSpec argument to false, so no entry can set it differently.
            static OptionSpec Spec(string name, OptionKind kind, string description) => new OptionSpec(name, kind, false, description);
            // Choice wraps the allowed values in Some, while FreeText passes None. A KString
            // option therefore either has a closed list of values or accepts any text.
            static OptionKind Choice(params string[] values) => OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(ListModule.OfArray(values)));
            static OptionKind FreeText() => OptionKind.NewKString(FSharpOption<FSharpList<string>>.None);

            ServiceIdentifiers = Strings("SVC-10-PLC", "SVC-11-HMI", "SVC-12-SCADA", "SVC-13-3D", "SVC-14-TIMING");
            KnownAasxFileNames = new FSharpSet<string>(Strings("aasx", "project.aasx", "dpp-aasx", "product.dpp.aasx"));
            PrimaryAasxFileNames = new FSharpSet<string>(Strings("aasx", "dpp-aasx"));
            StandardSuiteSubmodelNames = Strings("standardSuiteProfile", "handoverDocumentation", "maintenanceInstructions", "predictiveMaintenance");

            // KReal passes its two numbers as bounds in the order given. For example,
            // driftThreshold gets 0.0 and 1.0, while preFaultRatio gets 0.01 and 1.0.
            OptionSpecs = ListModule.OfArray(new[]
            {
                Spec("observations", OptionKind.KArray, "source-bound equipment step observations"),
                Spec("qualityOutcomes", OptionKind.KArray, "source-bound quality & SPC outcomes"),
                Spec("qualityRule", OptionKind.KObject, "declarative timing-as-quality gauge rule (for example ST4 duration)"),
                Spec("scenarioPreset", Choice("xg5000_st4_duration_quality", "auto_st4_gauge", "demokit_st4"), "built-in Demo Kit ST4 duration-as-quality scenario preset"),
                Spec("genealogyJoins", OptionKind.KArray, "parent-child component genealogy joins"),
                Spec("rvelteriaMode", Choice("AUTO", "DURATION_ONLY", "FOUR_PHASE_EDGES"), "soft-Omega rvelteria profile"),
                Spec("fixture", OptionKind.KObject, "explicit synthetic fixture"),
                Spec("driftThreshold", OptionKind.NewKReal(0.0, 1.0), "drift fraction threshold"),
                Spec("preFaultRatio", OptionKind.NewKReal(0.01, 1.0), "pre-fault ratio"),
                Spec("manufacturerName", FreeText(), "manufacturer name for product nameplate"),
                Spec("bpnManufacturer", FreeText(), "Catena-X / Manufacturing-X legal economic operator BPNL identifier"),
                Spec("bpnFacility", FreeText(), "Catena-X / Manufacturing-X manufacturing site BPNS identifier"),
                Spec("manufacturerPartId", FreeText(), "manufacturer part/article identifier for specificAssetIds"),
                Spec("customerPartId", FreeText(), "customer/OEM part identifier for specificAssetIds"),
                Spec("delegatedServiceProviderId", FreeText(), "delegated SME onboarding/data-delivery service provider identifier"),
                Spec("accessPolicyMode", Choice("PUBLIC", "TIERED_DELEGATED"), "IDTA Part 4 Submodel read access policy mode (PUBLIC or TIERED_DELEGATED)"),
                Spec("allowedReadBpn", FreeText(), "comma-separated consumer BPNL identifiers permitted to read DELEGATED_PARTNER submodels"),
                Spec("identificationLinkBaseUrl", FreeText(), "IEC 61406 Identification Link HTTPS base URL for URIOfTheProduct and globalAssetId"),
                Spec("productTokenId", FreeText(), "optional product token/serial filter to emit a single-product AASX while preserving cohort SPC & culprit analytics"),
                Spec("includeEquipmentShell", OptionKind.KBool, "optional flag to bundle internal Equipment AAS Shells alongside official IDTA Product AAS Shells (default false: pure official IDTA Product AASX)"),
                Spec("carbonFootprint", OptionKind.KObject, "optional IDTA 02023-1-0 Product Carbon Footprint (PCF) export specification (pcfCo2eq or power/energy + gridEmissionFactorKgPerKwh + materialCo2eqKg)"),
                Spec("standardSuiteProfile", Choice("lean", "ks-8-standard"), "optional Equipment AAS profile: 'lean' (default) or 'ks-8-standard' (attaches IDTA 02004-2-0 HandoverDocumentation, IDTA 02018-1-0 MaintenanceInstructions, and IDTA 02048-1-0 PredictiveMaintenance)"),
                Spec("handoverDocumentation", OptionKind.KObject, "optional IDTA 02004-2-0 HandoverDocumentation (VDI 2770) builder options (includeGeneratedDocs, organizationShortName, organizationOfficialName, statusSetDate, statusValue, language, documents)"),
                Spec("maintenanceInstructions", OptionKind.KObject, "optional IDTA 02018-1-0 MaintenanceInstructions (DIN EN 13306) builder options (organizationName, defaultIntervalCycles, defaultIntervalHours, technicianQualification, requiredTechnicianCount, includeModelDerivedSteps, customIntervals)"),
                Spec("predictiveMaintenance", OptionKind.KObject, "optional IDTA 02048-1-0 PredictiveMaintenance (EVDAZA Soft-Omega & RUC) builder options (observations, fixture, scenarioPreset, qualityOutcomes, qualityRule, driftThreshold, preFaultRatio, preAlertRucCycles)"),
            });

            // The provider is built last, after all data fields are set, so a failure in its
            // constructor also fails initialization of the whole class.
            DefaultExportProvider = new Melronor.Export.AasxBundle.AasxBundleExportProvider.AasxBundleProvider();
        }
    }
}
