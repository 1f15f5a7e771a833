using Microsoft.FSharp.Core;

namespace PlantFeatures;

/// <summary>
/// Field-chain ordering, hashing and equality for the runtime records whose CompareTo/Equals/
/// GetHashCode hand the fields after their inline checks to ComparisonHelpers. Fields go in record
/// (constructor) order under F# structural rules: the first differing field decides the order.
/// </summary>
internal static partial class ComparisonHelpers
{
    internal static int FieldCompare<T>(System.Collections.IComparer comp, T a, T b) => LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, a, b);

    internal static bool FieldEquals<T>(System.Collections.IEqualityComparer comp, T a, T b) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, a, b);

    internal static bool FieldEqualsER<T>(T a, T b) => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(a, b);

    internal static int FieldHash<T>(System.Collections.IEqualityComparer comp, int h, T value) => -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, value) + ((h << 6) + (h >> 2)));

    internal static int GetReceiptHashCode(Melronor.Runtime.ApiAdmissionReceipt @this, Unit unitVar)
    {
        System.Collections.IEqualityComparer comp = LanguagePrimitives.GenericEqualityComparer;
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.fromInitDefault);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.reason);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.status);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.commandWorkId);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.apiName);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.scan);
        return h;
    }

    internal static int CompareAdmissionReportCounts(Melronor.Runtime.ApiAdmissionReport @this, Melronor.Runtime.ApiAdmissionReport obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.defaultRoundCount, obj.defaultRoundCount)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.plannedRoundsByApi, obj.plannedRoundsByApi)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.plannedProductRoundsByApi, obj.plannedProductRoundsByApi)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.receiptList, obj.receiptList)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.roundRecordList, obj.roundRecordList)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.effectiveStimulusMap, obj.effectiveStimulusMap)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.stallApiName, obj.stallApiName)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.stallScanIndex, obj.stallScanIndex)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.stallReasonText, obj.stallReasonText)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.stallFindingList, obj.stallFindingList)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.executedStHash, obj.executedStHash)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.appliedPatchList, obj.appliedPatchList)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.originVerificationValue, obj.originVerificationValue);
    }

    internal static int CompareAdmissionReportCountsWith(System.Collections.IComparer comp, Melronor.Runtime.ApiAdmissionReport @this, Melronor.Runtime.ApiAdmissionReport obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.defaultRoundCount, obj.defaultRoundCount)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.plannedRoundsByApi, obj.plannedRoundsByApi)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.plannedProductRoundsByApi, obj.plannedProductRoundsByApi)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.receiptList, obj.receiptList)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.roundRecordList, obj.roundRecordList)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.effectiveStimulusMap, obj.effectiveStimulusMap)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.stallApiName, obj.stallApiName)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.stallScanIndex, obj.stallScanIndex)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.stallReasonText, obj.stallReasonText)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.stallFindingList, obj.stallFindingList)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.executedStHash, obj.executedStHash)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.appliedPatchList, obj.appliedPatchList)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.originVerificationValue, obj.originVerificationValue);
    }

    internal static int CompareRoundRecords(Melronor.Runtime.ApiRoundRecord @this, Melronor.Runtime.ApiRoundRecord obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.roundIndex, obj.roundIndex)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.acceptedScanCount, obj.acceptedScanCount)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.completedScanCount, obj.completedScanCount)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.originTag, obj.originTag)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.fromDefaultInit, obj.fromDefaultInit);
    }

    internal static int CompareRoundRecordsWith(System.Collections.IComparer comp, Melronor.Runtime.ApiRoundRecord @this, Melronor.Runtime.ApiRoundRecord obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.roundIndex, obj.roundIndex)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.acceptedScanCount, obj.acceptedScanCount)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.completedScanCount, obj.completedScanCount)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.originTag, obj.originTag)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.fromDefaultInit, obj.fromDefaultInit);
    }

    internal static int CompareColdBootFlags(Melronor.Runtime.OriginColdBootVerification @this, Melronor.Runtime.OriginColdBootVerification obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.originFlowActive, obj.originFlowActive)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.executionRan, obj.executionRan)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.autoReadyReached, obj.autoReadyReached)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.verifyModeClosed, obj.verifyModeClosed)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.finalSystemState, obj.finalSystemState)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.originFlowFinished, obj.originFlowFinished)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.atOriginPoint, obj.atOriginPoint)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.anyFaultSeen, obj.anyFaultSeen)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.scanCountElapsed, obj.scanCountElapsed)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.pendingOriginWorks, obj.pendingOriginWorks)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.unmeasuredInputBlock, obj.unmeasuredInputBlock)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.faultDescription, obj.faultDescription);
    }

    internal static int CompareColdBootFlagsWith(System.Collections.IComparer comp, Melronor.Runtime.OriginColdBootVerification @this, Melronor.Runtime.OriginColdBootVerification obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.verifyModeClosed, obj.verifyModeClosed)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.finalSystemState, obj.finalSystemState)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.originFlowFinished, obj.originFlowFinished)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.atOriginPoint, obj.atOriginPoint)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.anyFaultSeen, obj.anyFaultSeen)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.scanCountElapsed, obj.scanCountElapsed)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.pendingOriginWorks, obj.pendingOriginWorks)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.unmeasuredInputBlock, obj.unmeasuredInputBlock)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.faultDescription, obj.faultDescription);
    }

    internal static int GetColdBootHashCodeWith(System.Collections.IEqualityComparer comp, Melronor.Runtime.OriginColdBootVerification @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.faultDescription);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.unmeasuredInputBlock);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.pendingOriginWorks);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.scanCountElapsed);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.anyFaultSeen);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.atOriginPoint);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.originFlowFinished);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.finalSystemState);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.verifyModeClosed);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.autoReadyReached);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.executionRan);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.originFlowActive);
        return h;
    }

    internal static bool ColdBootEqualsWith(Melronor.Runtime.OriginColdBootVerification @this, Melronor.Runtime.OriginColdBootVerification obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.verifyModeClosed, obj.verifyModeClosed)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.finalSystemState, obj.finalSystemState)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.originFlowFinished, obj.originFlowFinished)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.atOriginPoint, obj.atOriginPoint)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.anyFaultSeen, obj.anyFaultSeen)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.scanCountElapsed, obj.scanCountElapsed)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.pendingOriginWorks, obj.pendingOriginWorks)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.unmeasuredInputBlock, obj.unmeasuredInputBlock)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.faultDescription, obj.faultDescription);
    }

    internal static bool ColdBootEquals(Melronor.Runtime.OriginColdBootVerification @this, Melronor.Runtime.OriginColdBootVerification obj, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.autoReadyReached, obj.autoReadyReached)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.verifyModeClosed, obj.verifyModeClosed)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.finalSystemState, obj.finalSystemState)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.originFlowFinished, obj.originFlowFinished)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.atOriginPoint, obj.atOriginPoint)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.anyFaultSeen, obj.anyFaultSeen)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.scanCountElapsed, obj.scanCountElapsed)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.pendingOriginWorks, obj.pendingOriginWorks)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.unmeasuredInputBlock, obj.unmeasuredInputBlock)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.faultDescription, obj.faultDescription);
    }

    internal static int ComparePartTraceEventHeader(Melronor.Runtime.PartTraceEvent @this, Melronor.Runtime.PartTraceEvent obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.edgeIndexValue, obj.edgeIndexValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.operationValue, obj.operationValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.kindValue, obj.kindValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.rootIdValue, obj.rootIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.fromWorkIdsValue, obj.fromWorkIdsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.toWorkIdsValue, obj.toWorkIdsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.sourceExecIdsValue, obj.sourceExecIdsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.sourceRootsValue, obj.sourceRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.retainedRootsValue, obj.retainedRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.mergedSubRootsValue, obj.mergedSubRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.droppedRootsValue, obj.droppedRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.droppedDescendantRootsValue, obj.droppedDescendantRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.exitedRootsValue, obj.exitedRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.batchExitedRootsValue, obj.batchExitedRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.exitedDescendantRootsValue, obj.exitedDescendantRootsValue)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.scrappedRootsValue, obj.scrappedRootsValue);
    }

    internal static int ComparePartTraceEventHeaderFrom(System.Collections.IComparer comp, Melronor.Runtime.PartTraceEvent @this, Melronor.Runtime.PartTraceEvent obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.edgeIndexValue, obj.edgeIndexValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.operationValue, obj.operationValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.kindValue, obj.kindValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.rootIdValue, obj.rootIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.fromWorkIdsValue, obj.fromWorkIdsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.toWorkIdsValue, obj.toWorkIdsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.sourceExecIdsValue, obj.sourceExecIdsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.sourceRootsValue, obj.sourceRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.retainedRootsValue, obj.retainedRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.mergedSubRootsValue, obj.mergedSubRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.droppedRootsValue, obj.droppedRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.droppedDescendantRootsValue, obj.droppedDescendantRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.exitedRootsValue, obj.exitedRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.batchExitedRootsValue, obj.batchExitedRootsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.exitedDescendantRootsValue, obj.exitedDescendantRootsValue)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.scrappedRootsValue, obj.scrappedRootsValue);
    }

    internal static int GetPartTraceEventHashCode(System.Collections.IEqualityComparer comp, Melronor.Runtime.PartTraceEvent @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.scrappedRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.exitedDescendantRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.batchExitedRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.exitedRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.droppedDescendantRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.droppedRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.mergedSubRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.retainedRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.sourceRootsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.sourceExecIdsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.toWorkIdsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.fromWorkIdsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.rootIdValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.kindValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.operationValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.edgeIndexValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.edgeIdValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.scanValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.eventIdValue);
        return h;
    }

    internal static bool PartTraceEventEqual(Melronor.Runtime.PartTraceEvent @this, Melronor.Runtime.PartTraceEvent obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.kindValue, obj.kindValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.rootIdValue, obj.rootIdValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.fromWorkIdsValue, obj.fromWorkIdsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.toWorkIdsValue, obj.toWorkIdsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.sourceExecIdsValue, obj.sourceExecIdsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.sourceRootsValue, obj.sourceRootsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.retainedRootsValue, obj.retainedRootsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.mergedSubRootsValue, obj.mergedSubRootsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.droppedRootsValue, obj.droppedRootsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.droppedDescendantRootsValue, obj.droppedDescendantRootsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.exitedRootsValue, obj.exitedRootsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.batchExitedRootsValue, obj.batchExitedRootsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.exitedDescendantRootsValue, obj.exitedDescendantRootsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.scrappedRootsValue, obj.scrappedRootsValue);
    }

    internal static int CompareWorkStateSecondary(System.Collections.IComparer comp, Melronor.Runtime.WorkRuntimeState @this, Melronor.Runtime.WorkRuntimeState obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.execIdValue, obj.execIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.prevExecIdValue, obj.prevExecIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.prevPermitFlag, obj.prevPermitFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.tokenRootIdValue, obj.tokenRootIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.tokenSpecIdValue, obj.tokenSpecIdValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.latchMemFlag, obj.latchMemFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.everDrivenFlag, obj.everDrivenFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.prevLatchPermitFlag, obj.prevLatchPermitFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.latchResumeRequiredFlag, obj.latchResumeRequiredFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.blockGenValue, obj.blockGenValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.eligibleSinceScanValue, obj.eligibleSinceScanValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.outputIntentFlag, obj.outputIntentFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.qCommittedValue, obj.qCommittedValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.senseFlagsValue, obj.senseFlagsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.senseTonMsValue, obj.senseTonMsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.senseExecPrevValue, obj.senseExecPrevValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.callPhasesValues, obj.callPhasesValues)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.callTargetExecIdValues, obj.callTargetExecIdValues)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.callCommandExecIdValues, obj.callCommandExecIdValues)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.callSenseFlagValues, obj.callSenseFlagValues)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.callSenseTonMsValues, obj.callSenseTonMsValues)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.callSenseExecPrevValues, obj.callSenseExecPrevValues)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.pulseEverOnFlag, obj.pulseEverOnFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.pulseElapsedMsValue, obj.pulseElapsedMsValue)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.pulseLockedOutFlag, obj.pulseLockedOutFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.pulseExpiredFlag, obj.pulseExpiredFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.normalEverDrivenFlag, obj.normalEverDrivenFlag)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.tailActiveFlag, obj.tailActiveFlag)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.tailElapsedMsValue, obj.tailElapsedMsValue);
    }

    internal static int GetWorkStateHashCode(System.Collections.IEqualityComparer comp, Melronor.Runtime.WorkRuntimeState @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.tailElapsedMsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.tailActiveFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.normalEverDrivenFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.pulseExpiredFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.pulseLockedOutFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.pulseElapsedMsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.pulseEverOnFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.callSenseExecPrevValues);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.callSenseTonMsValues);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.callSenseFlagValues);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.callCommandExecIdValues);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.callTargetExecIdValues);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.callPhasesValues);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.senseExecPrevValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.senseTonMsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.senseFlagsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.qCommittedValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.outputIntentFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.eligibleSinceScanValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.blockGenValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.latchResumeRequiredFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.prevLatchPermitFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.everDrivenFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.latchMemFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.tokenSpecIdValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.tokenRootIdValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.prevPermitFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.prevExecIdValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.execIdValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.elapsedMsValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.initialFinishedFlag);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.phaseValue);
        return h;
    }

    internal static bool WorkStateCoreEqual(Melronor.Runtime.WorkRuntimeState @this, Melronor.Runtime.WorkRuntimeState obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.tokenRootIdValue, obj.tokenRootIdValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.tokenSpecIdValue, obj.tokenSpecIdValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.latchMemFlag, obj.latchMemFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.everDrivenFlag, obj.everDrivenFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.prevLatchPermitFlag, obj.prevLatchPermitFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.latchResumeRequiredFlag, obj.latchResumeRequiredFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.blockGenValue, obj.blockGenValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.eligibleSinceScanValue, obj.eligibleSinceScanValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.outputIntentFlag, obj.outputIntentFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.qCommittedValue, obj.qCommittedValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.senseFlagsValue, obj.senseFlagsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.senseTonMsValue, obj.senseTonMsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.senseExecPrevValue, obj.senseExecPrevValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.callPhasesValues, obj.callPhasesValues)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.callTargetExecIdValues, obj.callTargetExecIdValues)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.callCommandExecIdValues, obj.callCommandExecIdValues)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.callSenseFlagValues, obj.callSenseFlagValues)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.callSenseTonMsValues, obj.callSenseTonMsValues)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.callSenseExecPrevValues, obj.callSenseExecPrevValues)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.pulseEverOnFlag, obj.pulseEverOnFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.pulseElapsedMsValue, obj.pulseElapsedMsValue)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.pulseLockedOutFlag, obj.pulseLockedOutFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.pulseExpiredFlag, obj.pulseExpiredFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.normalEverDrivenFlag, obj.normalEverDrivenFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.tailActiveFlag, obj.tailActiveFlag)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.tailElapsedMsValue, obj.tailElapsedMsValue);
    }

    internal static bool WorkStateHeadEqual(Melronor.Runtime.WorkRuntimeState @this, Melronor.Runtime.WorkRuntimeState obj, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.prevPermitFlag, obj.prevPermitFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.tokenRootIdValue, obj.tokenRootIdValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.tokenSpecIdValue, obj.tokenSpecIdValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.latchMemFlag, obj.latchMemFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.everDrivenFlag, obj.everDrivenFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.prevLatchPermitFlag, obj.prevLatchPermitFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.latchResumeRequiredFlag, obj.latchResumeRequiredFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.blockGenValue, obj.blockGenValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.eligibleSinceScanValue, obj.eligibleSinceScanValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.outputIntentFlag, obj.outputIntentFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.qCommittedValue, obj.qCommittedValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.senseFlagsValue, obj.senseFlagsValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.senseTonMsValue, obj.senseTonMsValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.senseExecPrevValue, obj.senseExecPrevValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.callPhasesValues, obj.callPhasesValues)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.callTargetExecIdValues, obj.callTargetExecIdValues)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.callCommandExecIdValues, obj.callCommandExecIdValues)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.callSenseFlagValues, obj.callSenseFlagValues)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.callSenseTonMsValues, obj.callSenseTonMsValues)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.callSenseExecPrevValues, obj.callSenseExecPrevValues)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.pulseEverOnFlag, obj.pulseEverOnFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.pulseElapsedMsValue, obj.pulseElapsedMsValue)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.pulseLockedOutFlag, obj.pulseLockedOutFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.pulseExpiredFlag, obj.pulseExpiredFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.normalEverDrivenFlag, obj.normalEverDrivenFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.tailActiveFlag, obj.tailActiveFlag)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.tailElapsedMsValue, obj.tailElapsedMsValue);
    }
}
