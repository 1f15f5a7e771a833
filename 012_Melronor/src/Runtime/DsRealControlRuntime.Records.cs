using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// Field-chain ordering, hashing and equality of the real-control binding records, in record field
/// order after the checks their CompareTo/Equals make inline.
/// </summary>
public static partial class DsRealControlRuntime
{
    internal static int CompareOutputsByName(BoundHardwareOutput @this, BoundHardwareOutput obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.LogicalPathStore, obj.LogicalPathStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.PlcSymbolStore, obj.PlcSymbolStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.SlotKindStore, obj.SlotKindStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.SlotIndexStore, obj.SlotIndexStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.WireTypeIndexStore, obj.WireTypeIndexStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ValidBitIndexStore, obj.ValidBitIndexStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.SafeScalarStore, obj.SafeScalarStore)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.AddressStore, obj.AddressStore);
    }

    internal static int CompareOutputsBoxed(System.Collections.IComparer comp, BoundHardwareOutput @this, object objBoxed, BoundHardwareOutput obj, Unit unitVar)
    {
        if (obj == null) return 1;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.LogicalPathStore, obj.LogicalPathStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.PlcSymbolStore, obj.PlcSymbolStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.SlotKindStore, obj.SlotKindStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.SlotIndexStore, obj.SlotIndexStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.WireTypeIndexStore, obj.WireTypeIndexStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ValidBitIndexStore, obj.ValidBitIndexStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.SafeScalarStore, obj.SafeScalarStore)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.AddressStore, obj.AddressStore);
    }

    internal static int HashHardwareOutput(System.Collections.IEqualityComparer comp, BoundHardwareOutput @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.AddressStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.SafeScalarStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.ValidBitIndexStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.WireTypeIndexStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.SlotIndexStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.SlotKindStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.PlcSymbolStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.LogicalPathStore);
        return h;
    }

    internal static bool EqualHardwareOutputs(BoundHardwareOutput @this, BoundHardwareOutput obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.LogicalPathStore, obj.LogicalPathStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.PlcSymbolStore, obj.PlcSymbolStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.SlotKindStore, obj.SlotKindStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.SlotIndexStore, obj.SlotIndexStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.WireTypeIndexStore, obj.WireTypeIndexStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ValidBitIndexStore, obj.ValidBitIndexStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.SafeScalarStore, obj.SafeScalarStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.AddressStore, obj.AddressStore);
    }

    internal static int CompareHardwareInputFields(BoundHardwareInput @this, BoundHardwareInput obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.SlotIndex2, obj.SlotIndex2)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.WireTypeIndex2, obj.WireTypeIndex2)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ValidBitIndex2, obj.ValidBitIndex2)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.AddressValue, obj.AddressValue);
    }

    internal static int CompareHardwareInputFieldsWith(System.Collections.IComparer comp, BoundHardwareInput @this, BoundHardwareInput obj, Unit unitVar)
    {
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.SlotIndex2, obj.SlotIndex2)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.WireTypeIndex2, obj.WireTypeIndex2)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ValidBitIndex2, obj.ValidBitIndex2)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.AddressValue, obj.AddressValue);
    }

    internal static int HashHardwareInput(System.Collections.IEqualityComparer comp, BoundHardwareInput @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.AddressValue);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.ValidBitIndex2);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.WireTypeIndex2);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.SlotIndex2);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.SlotKind2);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.PlcSymbol2);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.LogicalPath2);
        return h;
    }

    internal static int CompareWatchSlotsOrdered(WorkWatchSlots @this, WorkWatchSlots obj, Unit unitVar)
    {
        if (obj == null) return 1;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.WorkIdStore, obj.WorkIdStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.QualifiedIdStore, obj.QualifiedIdStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.SourceNameStore, obj.SourceNameStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.SystemNameStore, obj.SystemNameStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.FlowNameStore, obj.FlowNameStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.StageIdStore, obj.StageIdStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.DurationMsStore, obj.DurationMsStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.WatchdogMsStore, obj.WatchdogMsStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.HasWhileExprStore, obj.HasWhileExprStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.IsOriginWorkStore, obj.IsOriginWorkStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.IsPassiveSystemStore, obj.IsPassiveSystemStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.CalledPassiveSystemsStore, obj.CalledPassiveSystemsStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.GoingSlotStore, obj.GoingSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.FinishSlotStore, obj.FinishSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.FaultHs03SlotStore, obj.FaultHs03SlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.FaultHsSlotsStore, obj.FaultHsSlotsStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.PhaseSlotStore, obj.PhaseSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ElapsedMsSlotStore, obj.ElapsedMsSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ExecIdSlotStore, obj.ExecIdSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.TokenRootSlotStore, obj.TokenRootSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.OutputIntentSlotStore, obj.OutputIntentSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.CmdStartSlotOptStore, obj.CmdStartSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.JogReqSlotOptStore, obj.JogReqSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.JogGrantSlotOptStore, obj.JogGrantSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.LatchResumeReqSlotOptStore, obj.LatchResumeReqSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.LatchBlockGenSlotOptStore, obj.LatchBlockGenSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.LatchResumeTokSlotOptStore, obj.LatchResumeTokSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.InterlockOkSlotOptStore, obj.InterlockOkSlotOptStore)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.InterlockClauseSlotsStore, obj.InterlockClauseSlotsStore);
    }

    internal static int CompareWatchSlotsBoxed(System.Collections.IComparer comp, WorkWatchSlots @this, object objBoxed, WorkWatchSlots obj, Unit unitVar)
    {
        if (obj == null) return 1;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.WorkIdStore, obj.WorkIdStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.QualifiedIdStore, obj.QualifiedIdStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.SourceNameStore, obj.SourceNameStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.SystemNameStore, obj.SystemNameStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.FlowNameStore, obj.FlowNameStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.StageIdStore, obj.StageIdStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.DurationMsStore, obj.DurationMsStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.WatchdogMsStore, obj.WatchdogMsStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.HasWhileExprStore, obj.HasWhileExprStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.IsOriginWorkStore, obj.IsOriginWorkStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.IsPassiveSystemStore, obj.IsPassiveSystemStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.CalledPassiveSystemsStore, obj.CalledPassiveSystemsStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.GoingSlotStore, obj.GoingSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.FinishSlotStore, obj.FinishSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.FaultHs03SlotStore, obj.FaultHs03SlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.FaultHsSlotsStore, obj.FaultHsSlotsStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.PhaseSlotStore, obj.PhaseSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ElapsedMsSlotStore, obj.ElapsedMsSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ExecIdSlotStore, obj.ExecIdSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.TokenRootSlotStore, obj.TokenRootSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.OutputIntentSlotStore, obj.OutputIntentSlotStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.CmdStartSlotOptStore, obj.CmdStartSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.JogReqSlotOptStore, obj.JogReqSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.JogGrantSlotOptStore, obj.JogGrantSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.LatchResumeReqSlotOptStore, obj.LatchResumeReqSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.LatchBlockGenSlotOptStore, obj.LatchBlockGenSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.LatchResumeTokSlotOptStore, obj.LatchResumeTokSlotOptStore)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.InterlockOkSlotOptStore, obj.InterlockOkSlotOptStore)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.InterlockClauseSlotsStore, obj.InterlockClauseSlotsStore);
    }

    internal static int HashWatchSlots(System.Collections.IEqualityComparer comp, WorkWatchSlots @this, Unit unitVar)
    {
        int h = 0;
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.InterlockClauseSlotsStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.InterlockOkSlotOptStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.LatchResumeTokSlotOptStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.LatchBlockGenSlotOptStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.LatchResumeReqSlotOptStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.JogGrantSlotOptStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.JogReqSlotOptStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.CmdStartSlotOptStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.OutputIntentSlotStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.TokenRootSlotStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.ExecIdSlotStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.ElapsedMsSlotStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.PhaseSlotStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.FaultHsSlotsStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.FaultHs03SlotStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.FinishSlotStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.GoingSlotStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.CalledPassiveSystemsStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.IsPassiveSystemStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.IsOriginWorkStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.HasWhileExprStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.WatchdogMsStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.DurationMsStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.StageIdStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.FlowNameStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.SystemNameStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.SourceNameStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.QualifiedIdStore);
        h = PlantFeatures.ComparisonHelpers.FieldHash(comp, h, @this.WorkIdStore);
        return h;
    }

    internal static bool EqualWatchSlots(WorkWatchSlots @this, WorkWatchSlots obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.FlowNameStore, obj.FlowNameStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.StageIdStore, obj.StageIdStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.DurationMsStore, obj.DurationMsStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.WatchdogMsStore, obj.WatchdogMsStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.HasWhileExprStore, obj.HasWhileExprStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.IsOriginWorkStore, obj.IsOriginWorkStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.IsPassiveSystemStore, obj.IsPassiveSystemStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.CalledPassiveSystemsStore, obj.CalledPassiveSystemsStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.GoingSlotStore, obj.GoingSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.FinishSlotStore, obj.FinishSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.FaultHs03SlotStore, obj.FaultHs03SlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.FaultHsSlotsStore, obj.FaultHsSlotsStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.PhaseSlotStore, obj.PhaseSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ElapsedMsSlotStore, obj.ElapsedMsSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.ExecIdSlotStore, obj.ExecIdSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.TokenRootSlotStore, obj.TokenRootSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.OutputIntentSlotStore, obj.OutputIntentSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.CmdStartSlotOptStore, obj.CmdStartSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.JogReqSlotOptStore, obj.JogReqSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.JogGrantSlotOptStore, obj.JogGrantSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.LatchResumeReqSlotOptStore, obj.LatchResumeReqSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.LatchBlockGenSlotOptStore, obj.LatchBlockGenSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.LatchResumeTokSlotOptStore, obj.LatchResumeTokSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.InterlockOkSlotOptStore, obj.InterlockOkSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEquals(comp, @this.InterlockClauseSlotsStore, obj.InterlockClauseSlotsStore);
    }

    internal static bool EqualWatchSlotGroups(WorkWatchSlots @this, WorkWatchSlots obj, Unit unitVar)
    {
        return PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.QualifiedIdStore, obj.QualifiedIdStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.SourceNameStore, obj.SourceNameStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.SystemNameStore, obj.SystemNameStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.FlowNameStore, obj.FlowNameStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.StageIdStore, obj.StageIdStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.DurationMsStore, obj.DurationMsStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.WatchdogMsStore, obj.WatchdogMsStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.HasWhileExprStore, obj.HasWhileExprStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.IsOriginWorkStore, obj.IsOriginWorkStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.IsPassiveSystemStore, obj.IsPassiveSystemStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.CalledPassiveSystemsStore, obj.CalledPassiveSystemsStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.GoingSlotStore, obj.GoingSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.FinishSlotStore, obj.FinishSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.FaultHs03SlotStore, obj.FaultHs03SlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.FaultHsSlotsStore, obj.FaultHsSlotsStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.PhaseSlotStore, obj.PhaseSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.ElapsedMsSlotStore, obj.ElapsedMsSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.ExecIdSlotStore, obj.ExecIdSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.TokenRootSlotStore, obj.TokenRootSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.OutputIntentSlotStore, obj.OutputIntentSlotStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.CmdStartSlotOptStore, obj.CmdStartSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.JogReqSlotOptStore, obj.JogReqSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.JogGrantSlotOptStore, obj.JogGrantSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.LatchResumeReqSlotOptStore, obj.LatchResumeReqSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.LatchBlockGenSlotOptStore, obj.LatchBlockGenSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.LatchResumeTokSlotOptStore, obj.LatchResumeTokSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.InterlockOkSlotOptStore, obj.InterlockOkSlotOptStore)
            && PlantFeatures.ComparisonHelpers.FieldEqualsER(@this.InterlockClauseSlotsStore, obj.InterlockClauseSlotsStore);
    }

    internal static int CompareBundleContents(CompiledRealBundle @this, CompiledRealBundle obj, int n, Unit unitVar)
    {
        if (n != 0) return n;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.corePlanBytes, obj.corePlanBytes)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.baseIoBindingSha256, obj.baseIoBindingSha256)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ioBindingSha256, obj.ioBindingSha256)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.bindingDiffJson, obj.bindingDiffJson)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.hmiSchemaSha256, obj.hmiSchemaSha256)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.loadedArtifactSha256, obj.loadedArtifactSha256)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ir, obj.ir)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.plan2, obj.plan2)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.planBytes, obj.planBytes)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.ioPlan, obj.ioPlan)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.rungs, obj.rungs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.boolSlotByName, obj.boolSlotByName)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.intSlotByName, obj.intSlotByName)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.realSlotByName, obj.realSlotByName)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.inputs, obj.inputs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.outputs, obj.outputs)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(LanguagePrimitives.GenericComparer, @this.works, obj.works);
    }

    internal static int ContinueCompareBundleContents(System.Collections.IComparer comp, CompiledRealBundle @this, CompiledRealBundle obj, int n, Unit unitVar)
    {
        if (n != 0) return n;
        int c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.corePlanBytes, obj.corePlanBytes)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.baseIoBindingSha256, obj.baseIoBindingSha256)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ioBindingSha256, obj.ioBindingSha256)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.bindingDiffJson, obj.bindingDiffJson)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.hmiSchemaSha256, obj.hmiSchemaSha256)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.loadedArtifactSha256, obj.loadedArtifactSha256)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ir, obj.ir)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.plan2, obj.plan2)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.planBytes, obj.planBytes)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.ioPlan, obj.ioPlan)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.rungs, obj.rungs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.boolSlotByName, obj.boolSlotByName)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.intSlotByName, obj.intSlotByName)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.realSlotByName, obj.realSlotByName)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.inputs, obj.inputs)) != 0) return c;
        if ((c = PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.outputs, obj.outputs)) != 0) return c;
        return PlantFeatures.ComparisonHelpers.FieldCompare(comp, @this.works, obj.works);
    }
}
