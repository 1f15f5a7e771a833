using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// The rest of the compiled-bundle equality and of the session-start-config ordering/equality,
/// in record field order after the checks made inline.
/// </summary>
public static partial class DsRealControlRuntime
{
    /// <summary>
    /// A transport detector sees a pallet whose track position lies within width of the
    /// detector position.
    /// </summary>
    internal static bool gxt(double position, double detector, double width) => System.Math.Abs(position - detector) <= width;

    internal static bool gwm(CompiledRealBundle @this, CompiledRealBundle obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ioPlan, obj.ioPlan)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.rungs, obj.rungs)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.boolSlotByName, obj.boolSlotByName)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.intSlotByName, obj.intSlotByName)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.realSlotByName, obj.realSlotByName)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.inputs, obj.inputs)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.outputs, obj.outputs)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.works, obj.works);
    }

    internal static bool gwo(CompiledRealBundle @this, CompiledRealBundle obj, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.plan2, obj.plan2)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.planBytes, obj.planBytes)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.ioPlan, obj.ioPlan)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.rungs, obj.rungs)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.boolSlotByName, obj.boolSlotByName)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.intSlotByName, obj.intSlotByName)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.realSlotByName, obj.realSlotByName)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.inputs, obj.inputs)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.outputs, obj.outputs)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.works, obj.works);
    }

    internal static int gws(RealSessionStartConfig @this, RealSessionStartConfig obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.scanPeriodMs, obj.scanPeriodMs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.maxSampleAgeMsOpt, obj.maxSampleAgeMsOpt)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.socketTimeoutMs, obj.socketTimeoutMs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.addressOverrides2, obj.addressOverrides2)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.preFlightContentionCheck, obj.preFlightContentionCheck)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.activeCoilProbePermit, obj.activeCoilProbePermit)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.safetyInterlockConfirmed, obj.safetyInterlockConfirmed)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.allowContendedOutputs, obj.allowContendedOutputs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.verifySafeCutoffReadback, obj.verifySafeCutoffReadback)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.autoStartOnBoot, obj.autoStartOnBoot)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.hmiHeadlessBypass, obj.hmiHeadlessBypass)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.expectedArtifactSha256Opt, obj.expectedArtifactSha256Opt)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.expectedCorePlanSha256Opt, obj.expectedCorePlanSha256Opt);
    }

    internal static int gwv(System.Collections.IComparer comp, RealSessionStartConfig @this, RealSessionStartConfig obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.scanPeriodMs, obj.scanPeriodMs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.maxSampleAgeMsOpt, obj.maxSampleAgeMsOpt)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.socketTimeoutMs, obj.socketTimeoutMs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.addressOverrides2, obj.addressOverrides2)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.preFlightContentionCheck, obj.preFlightContentionCheck)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.activeCoilProbePermit, obj.activeCoilProbePermit)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.safetyInterlockConfirmed, obj.safetyInterlockConfirmed)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.allowContendedOutputs, obj.allowContendedOutputs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.verifySafeCutoffReadback, obj.verifySafeCutoffReadback)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.autoStartOnBoot, obj.autoStartOnBoot)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.hmiHeadlessBypass, obj.hmiHeadlessBypass)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.expectedArtifactSha256Opt, obj.expectedArtifactSha256Opt)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.expectedCorePlanSha256Opt, obj.expectedCorePlanSha256Opt);
    }

    internal static bool gww(RealSessionStartConfig @this, RealSessionStartConfig obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.preFlightContentionCheck, obj.preFlightContentionCheck)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.activeCoilProbePermit, obj.activeCoilProbePermit)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.safetyInterlockConfirmed, obj.safetyInterlockConfirmed)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.allowContendedOutputs, obj.allowContendedOutputs)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.verifySafeCutoffReadback, obj.verifySafeCutoffReadback)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.autoStartOnBoot, obj.autoStartOnBoot)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.hmiHeadlessBypass, obj.hmiHeadlessBypass)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.expectedArtifactSha256Opt, obj.expectedArtifactSha256Opt)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.expectedCorePlanSha256Opt, obj.expectedCorePlanSha256Opt);
    }

    internal static bool gwx(RealSessionStartConfig @this, RealSessionStartConfig obj, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.addressOverrides2, obj.addressOverrides2)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.preFlightContentionCheck, obj.preFlightContentionCheck)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.activeCoilProbePermit, obj.activeCoilProbePermit)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.safetyInterlockConfirmed, obj.safetyInterlockConfirmed)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.allowContendedOutputs, obj.allowContendedOutputs)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.verifySafeCutoffReadback, obj.verifySafeCutoffReadback)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.autoStartOnBoot, obj.autoStartOnBoot)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.hmiHeadlessBypass, obj.hmiHeadlessBypass)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.expectedArtifactSha256Opt, obj.expectedArtifactSha256Opt)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.expectedCorePlanSha256Opt, obj.expectedCorePlanSha256Opt);
    }
}
