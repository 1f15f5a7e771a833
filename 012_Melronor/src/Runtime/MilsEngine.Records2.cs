using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// Ordering of the MILS token context, field by field in record order.
/// </summary>
public static partial class MilsEngine
{
    internal static int hxr(MilsTokenContext @this, MilsTokenContext obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.EnabledValue, obj.EnabledValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.DefaultTokenMapValue, obj.DefaultTokenMapValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.BySpecIdValue, obj.BySpecIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.CmdSpecByWorkIdValue, obj.CmdSpecByWorkIdValue)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.IncomingTransferSourcesByTargetValue, obj.IncomingTransferSourcesByTargetValue);
    }

    internal static int hxs(System.Collections.IComparer comp, MilsTokenContext @this, MilsTokenContext obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.EnabledValue, obj.EnabledValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.DefaultTokenMapValue, obj.DefaultTokenMapValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.BySpecIdValue, obj.BySpecIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.CmdSpecByWorkIdValue, obj.CmdSpecByWorkIdValue)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.IncomingTransferSourcesByTargetValue, obj.IncomingTransferSourcesByTargetValue);
    }
}

public static partial class MilsEngine
{
    /// <summary>
    /// The scan state as it stands mid-pass: next0 with the works, token fields, exit count and
    /// next token id taken from the pass's current cells.
    /// </summary>
    internal static ScanState SnapshotScanState(ScanState next0, FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState>> nextWorks, FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.ScalarValue>> nextTokenFields, FSharpRef<int> nextExitCount, FSharpRef<int> nextTokenId, Unit unitVar) =>
        new ScanState(next0.scanIndex, next0.eligClock, next0.timeMs, nextExitCount.contents, nextTokenId.contents, nextWorks.contents, next0.edgeConsumed, next0.mergedSubRoots, next0.batchSubRoots, next0.traceDroppedRoots, next0.traceExitedRoots, next0.traceScrappedRoots,
            nextTokenFields.contents, next0.workTokenFields, next0.workTokenOwned, next0.workWriteMask, next0.forkWrites, next0.heteroViolations, next0.originBootStage);
}
