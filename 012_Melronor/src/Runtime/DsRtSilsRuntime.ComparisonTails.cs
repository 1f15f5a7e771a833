using System;
using System.Collections;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Rt;

namespace Melronor.Runtime;

/// <summary>
/// The tails of the structural comparison and equality chains of WorkSlotRefs, CompiledSilsRtBundle
/// and DsRtSilsRunSummary: each takes over at the field where its caller stopped, in field order.
/// </summary>
public static partial class DsRtSilsRuntime
{
    /// <summary>
    /// n is the Work2 result; a positive n stands, zero goes on through the slot options (None
    /// before Some) and ends with the declared output channels.
    /// </summary>
    internal static int CompareWorkSlotRefsTailWith(IComparer comp, WorkSlotRefs _this, WorkSlotRefs obj, int n, Unit unitVar0)
    {
        if (n > 0) return n;
        FSharpOption<int>[] left = { _this.ExecSlot, _this.finishSlotValue, _this.phaseSlotValue, _this.elapsedSlotValue, _this.execIdSlotValue, _this.tokenRootSlotValue, _this.outputIntentSlotValue, _this.faultHs03SlotValue };
        FSharpOption<int>[] right = { obj.ExecSlot, obj.finishSlotValue, obj.phaseSlotValue, obj.elapsedSlotValue, obj.execIdSlotValue, obj.tokenRootSlotValue, obj.outputIntentSlotValue, obj.faultHs03SlotValue };
        for (int i = 0; i < left.Length; i++)
        {
            int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left[i], right[i]);
            if (c != 0) return c;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _this.declaredOutChannelsValue, obj.declaredOutChannelsValue);
    }

    internal static int CompareWorkSlotRefsTail(WorkSlotRefs _this, WorkSlotRefs obj, int n, Unit unitVar0) =>
        CompareWorkSlotRefsTailWith(LanguagePrimitives.GenericComparer, _this, obj, n, unitVar0);

    /// <summary>
    /// The fields after Work2 and ExecSlot, which the caller has already found equal.
    /// </summary>
    internal static bool EqualsWorkSlotRefsTailWith(WorkSlotRefs _this, WorkSlotRefs obj, IEqualityComparer comp, Unit unitVar0) =>
        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.finishSlotValue, obj.finishSlotValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.phaseSlotValue, obj.phaseSlotValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.elapsedSlotValue, obj.elapsedSlotValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.execIdSlotValue, obj.execIdSlotValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.tokenRootSlotValue, obj.tokenRootSlotValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.outputIntentSlotValue, obj.outputIntentSlotValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.faultHs03SlotValue, obj.faultHs03SlotValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.declaredOutChannelsValue, obj.declaredOutChannelsValue);

    /// <summary>
    /// Every field, Work2 and ExecSlot included, since the caller only checked for null.
    /// </summary>
    internal static bool EqualsWorkSlotRefsTail(WorkSlotRefs _this, WorkSlotRefs obj, Unit unitVar0) =>
        _this.Work2.Equals(obj.Work2, LanguagePrimitives.GenericEqualityERComparer)
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_this.ExecSlot, obj.ExecSlot)
        && EqualsWorkSlotRefsTailWith(_this, obj, LanguagePrimitives.GenericEqualityERComparer, unitVar0);

    /// <summary>
    /// n is the lowered-bundle result; a positive n stands. The base runtime bundle has no order of
    /// its own and is ordered by its plan hash, then the channel lists and requiresPlantIo follow.
    /// </summary>
    internal static int CompareBundleTailWith(IComparer comp, CompiledSilsRtBundle _this, CompiledSilsRtBundle obj, int n, Unit unitVar0)
    {
        if (n > 0) return n;
        int c = string.CompareOrdinal(_this.baseRt2.execPlanHash, obj.baseRt2.execPlanHash);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _this.inputPlantChannels, obj.inputPlantChannels);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _this.outputPlantChannels, obj.outputPlantChannels);
        if (c != 0) return c;
        return _this.requiresPlantIo.CompareTo(obj.requiresPlantIo);
    }

    internal static int CompareBundleTail(CompiledSilsRtBundle _this, CompiledSilsRtBundle obj, int n, Unit unitVar0) =>
        CompareBundleTailWith(LanguagePrimitives.GenericComparer, _this, obj, n, unitVar0);

    /// <summary>
    /// The deep fields after bindingDiffJson, compared through comp.
    /// </summary>
    internal static bool EqualBundlesTail(CompiledSilsRtBundle _this, CompiledSilsRtBundle obj, IEqualityComparer comp, Unit unitVar0) =>
        _this.plan.Equals(obj.plan)
        && _this.ir2.Equals(obj.ir2, comp)
        && _this.lowered.Equals(obj.lowered, comp)
        && _this.baseRt2.Equals(obj.baseRt2)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.inputPlantChannels, obj.inputPlantChannels)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.outputPlantChannels, obj.outputPlantChannels)
        && _this.requiresPlantIo == obj.requiresPlantIo;

    /// <summary>
    /// The flags and payloads after safeCutoffVerified, compared through comp.
    /// </summary>
    internal static bool EqualRunSummaryTail(DsRtSilsRunSummary _this, DsRtSilsRunSummary obj, IEqualityComparer comp, Unit unitVar0) =>
        _this.hasWarnings == obj.hasWarnings
        && _this.aborted == obj.aborted
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.faultOpt, obj.faultOpt)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, _this.metrics, obj.metrics)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.extraData, obj.extraData)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.finalMonitorFrameJson, obj.finalMonitorFrameJson)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonArray>(comp, _this.events, obj.events)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _this.logLines, obj.logLines);
}
