using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada;

/// <summary>
/// Access an HMI/SCADA tag grants to the panel: read-only (0), read-write (1) or write-only (2);
/// ArcI3BijectionVerifier switches on these tags.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class HmiTagAccess {
    public static class Tags {
        public const int HmiReadOnly = 0;
        public const int HmiReadWrite = 1;
        public const int HmiWriteOnly = 2;
    }

    internal static readonly HmiTagAccess _unique_HmiReadOnly = new HmiTagAccess(0);
    internal static readonly HmiTagAccess _unique_HmiReadWrite = new HmiTagAccess(1);
    internal static readonly HmiTagAccess _unique_HmiWriteOnly = new HmiTagAccess(2);

    internal readonly int _tag;

    internal HmiTagAccess(int tag) { _tag = tag; }

    public int Tag => _tag;
    public static HmiTagAccess HmiReadOnly => _unique_HmiReadOnly;
    public static HmiTagAccess HmiReadWrite => _unique_HmiReadWrite;
    public static HmiTagAccess HmiWriteOnly => _unique_HmiWriteOnly;
    public bool IsHmiReadOnly => _tag == 0;
    public bool IsHmiReadWrite => _tag == 1;
    public bool IsHmiWriteOnly => _tag == 2;
}

/// <summary>
/// One exported tag of a vendor file, the OPC UA NodeSet or the HMI slot table; the rows of one
/// export run are what ARC-I3 audits.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiTagRow : IEquatable<HmiTagRow>, IComparable<HmiTagRow>, IComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string vendorName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string fileName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string tagName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string bitAddress;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal HmiTagAccess access;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string category;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool isPhysicalOutputAddress;

    [CompilationMapping(SourceConstructFlags.Field, 0)] public string VendorName => vendorName;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public string FileName => fileName;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public string TagName => tagName;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public string BitAddress => bitAddress;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public HmiTagAccess HmiTagAccess => access;
    [CompilationMapping(SourceConstructFlags.Field, 5)] public string Category => category;
    [CompilationMapping(SourceConstructFlags.Field, 6)] public bool IsPhysicalOutputAddress => isPhysicalOutputAddress;

    public HmiTagRow(string vendorName, string fileName, string tagName, string bitAddress, HmiTagAccess hmiTagAccess, string category, bool isPhysicalOutputAddress) {
        this.vendorName = vendorName;
        this.fileName = fileName;
        this.tagName = tagName;
        this.bitAddress = bitAddress;
        this.access = hmiTagAccess;
        this.category = category;
        this.isPhysicalOutputAddress = isPhysicalOutputAddress;
    }

    /// <summary>Record order: the fields in declaration order, strings ordinally, access by tag.</summary>
    public int CompareTo(HmiTagRow obj) {
        if (obj == null) return 1;
        int c = string.CompareOrdinal(vendorName, obj.vendorName);
        if (c == 0) c = string.CompareOrdinal(fileName, obj.fileName);
        if (c == 0) c = string.CompareOrdinal(tagName, obj.tagName);
        if (c == 0) c = string.CompareOrdinal(bitAddress, obj.bitAddress);
        if (c == 0) c = access.Tag.CompareTo(obj.access.Tag);
        if (c == 0) c = string.CompareOrdinal(category, obj.category);
        if (c == 0) c = isPhysicalOutputAddress.CompareTo(obj.isPhysicalOutputAddress);
        return c;
    }

    public int CompareTo(object obj) => CompareTo((HmiTagRow)obj);

    public bool Equals(HmiTagRow obj) => obj != null && CompareTo(obj) == 0;

    public override bool Equals(object obj) => obj is HmiTagRow row && Equals(row);

    public override int GetHashCode() => HashCode.Combine(vendorName, fileName, tagName, bitAddress, access.Tag, category, isPhysicalOutputAddress);
}

/// <summary>One operator-panel utility slot (SlotID,PanelID,TargetDevice,PlcReadTag,PlcWriteTag,LampColorOn,SafetyGuard).</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiUtilitySlot {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string slotIdValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string panelIdValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string targetDeviceValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string plcReadTagValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string plcWriteTagValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string lampColorOnValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string safetyGuardValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)] public string SlotId => slotIdValue;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public string PanelId => panelIdValue;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public string TargetDevice => targetDeviceValue;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public string PlcReadTag => plcReadTagValue;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public string PlcWriteTag => plcWriteTagValue;
    [CompilationMapping(SourceConstructFlags.Field, 5)] public string LampColorOn => lampColorOnValue;
    [CompilationMapping(SourceConstructFlags.Field, 6)] public string SafetyGuard => safetyGuardValue;

    public HmiUtilitySlot(string slotId, string panelId, string targetDevice, string plcReadTag, string plcWriteTag, string lampColorOn, string safetyGuard) {
        slotIdValue = slotId;
        panelIdValue = panelId;
        targetDeviceValue = targetDevice;
        plcReadTagValue = plcReadTag;
        plcWriteTagValue = plcWriteTag;
        lampColorOnValue = lampColorOn;
        safetyGuardValue = safetyGuard;
    }
}

/// <summary>One unit (work) slot of the panel with the operating modes it offers.</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiUnitSlot {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string unitSlotIdValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string unitNameValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string systemValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpList<string> modesValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool homeReadyValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)] public string UnitSlotId => unitSlotIdValue;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public string UnitName => unitNameValue;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public string System => systemValue;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public FSharpList<string> Modes => modesValue;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public bool HomeReady => homeReadyValue;

    public HmiUnitSlot(string unitSlotId, string unitName, string system, FSharpList<string> modes, bool homeReady) {
        unitSlotIdValue = unitSlotId;
        unitNameValue = unitName;
        systemValue = system;
        modesValue = modes;
        homeReadyValue = homeReady;
    }
}

/// <summary>The SVC-11 HMI package: menus, utility and unit slots, the slot table CSV and the panel HTML.</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiPackage : System.Collections.IStructuralEquatable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string serviceIdValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string standardValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpList<string> standardMenusValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpList<HmiUtilitySlot> utilitySlotsValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpList<HmiUnitSlot> unitSlotsValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string slotTableCsvValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string hmiHtmlValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)] public string ServiceId => serviceIdValue;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public string Standard => standardValue;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public FSharpList<string> StandardMenus => standardMenusValue;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public FSharpList<HmiUtilitySlot> UtilitySlots => utilitySlotsValue;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public FSharpList<HmiUnitSlot> UnitSlots => unitSlotsValue;
    [CompilationMapping(SourceConstructFlags.Field, 5)] public string SlotTableCsv => slotTableCsvValue;
    [CompilationMapping(SourceConstructFlags.Field, 6)] public string HmiHtml => hmiHtmlValue;

    public HmiPackage(string serviceId, string standard, FSharpList<string> standardMenus, FSharpList<HmiUtilitySlot> utilitySlots, FSharpList<HmiUnitSlot> unitSlots, string slotTableCsv, string hmiHtml) {
        serviceIdValue = serviceId;
        standardValue = standard;
        standardMenusValue = standardMenus;
        utilitySlotsValue = utilitySlots;
        unitSlotsValue = unitSlots;
        slotTableCsvValue = slotTableCsv;
        hmiHtmlValue = hmiHtml;
    }

    /// <summary>Field-by-field F# structural equality under the given comparer.</summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) =>
        obj is HmiPackage o
        && string.Equals(serviceIdValue, o.serviceIdValue)
        && string.Equals(standardValue, o.standardValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, standardMenusValue, o.standardMenusValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, utilitySlotsValue, o.utilitySlotsValue)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, unitSlotsValue, o.unitSlotsValue)
        && string.Equals(slotTableCsvValue, o.slotTableCsvValue)
        && string.Equals(hmiHtmlValue, o.hmiHtmlValue);

    public int GetHashCode(System.Collections.IEqualityComparer comp) =>
        HashCode.Combine(serviceIdValue, standardValue,
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, standardMenusValue),
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, utilitySlotsValue),
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, unitSlotsValue),
            slotTableCsvValue, hmiHtmlValue);
}

/// <summary>Field telemetry counters and metrics read by ScadaKpiAndStageProjection.telemetryFromJsonObject.</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ScadaTelemetrySnapshot {
    internal string metricProvenance;
    internal long loadingTimeMs;
    internal long operatingTimeMs;
    internal long repairTimeMs;
    internal int failureCount;
    internal int completedProductCount;
    internal int goodProductCount;
    internal FSharpOption<double> mtbfSec;
    internal FSharpOption<double> mttrSec;
    internal FSharpOption<double> equipmentUtilizationPct;
    internal FSharpOption<double> plannedAvailabilityPct;
    internal FSharpOption<double> timeAvailabilityPct;
    internal FSharpOption<double> failureIntensityPct;
    internal FSharpOption<double> performanceEfficiencyPct;
    internal FSharpOption<double> goodQualityRatePct;
    internal FSharpOption<double> observedUph;
    internal FSharpOption<string> reliabilityV2Raw;

    public string MetricProvenance => metricProvenance;
    public long LoadingTimeMs => loadingTimeMs;
    public long OperatingTimeMs => operatingTimeMs;
    public int FailureCount => failureCount;
    public int CompletedProductCount => completedProductCount;

    public ScadaTelemetrySnapshot(string metricProvenance, long loadingTimeMs, long operatingTimeMs, long repairTimeMs, int failureCount, int completedProductCount, int goodProductCount,
        FSharpOption<double> mtbfSec, FSharpOption<double> mttrSec, FSharpOption<double> equipmentUtilizationPct, FSharpOption<double> plannedAvailabilityPct,
        FSharpOption<double> timeAvailabilityPct, FSharpOption<double> failureIntensityPct, FSharpOption<double> performanceEfficiencyPct, FSharpOption<double> goodQualityRatePct,
        FSharpOption<double> observedUph, FSharpOption<string> reliabilityV2Raw) {
        this.metricProvenance = metricProvenance;
        this.loadingTimeMs = loadingTimeMs;
        this.operatingTimeMs = operatingTimeMs;
        this.repairTimeMs = repairTimeMs;
        this.failureCount = failureCount;
        this.completedProductCount = completedProductCount;
        this.goodProductCount = goodProductCount;
        this.mtbfSec = mtbfSec;
        this.mttrSec = mttrSec;
        this.equipmentUtilizationPct = equipmentUtilizationPct;
        this.plannedAvailabilityPct = plannedAvailabilityPct;
        this.timeAvailabilityPct = timeAvailabilityPct;
        this.failureIntensityPct = failureIntensityPct;
        this.performanceEfficiencyPct = performanceEfficiencyPct;
        this.goodQualityRatePct = goodQualityRatePct;
        this.observedUph = observedUph;
        this.reliabilityV2Raw = reliabilityV2Raw;
    }
}

/// <summary>SCADA KPI projection: the CPM/OEE package with its KPI nodes, stages and provenance.</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ScadaKpiProjection : System.Collections.IStructuralEquatable {
    internal string schema;
    internal ScadaAndOeePackage legacy;
    internal string metricProvenance;
    internal FSharpList<KpiNodeSpec> kpis;
    internal FSharpList<CpmScheduleRow> stages;
    internal FSharpOption<string> reliabilityV2Raw;

    public string Schema => schema;
    public ScadaAndOeePackage Legacy => legacy;
    public string MetricProvenance => metricProvenance;
    public FSharpList<KpiNodeSpec> Kpis => kpis;
    public FSharpList<CpmScheduleRow> Stages => stages;

    public ScadaKpiProjection(string schema, ScadaAndOeePackage legacy, string metricProvenance, FSharpList<KpiNodeSpec> kpis, FSharpList<CpmScheduleRow> stages, FSharpOption<string> reliabilityV2Raw) {
        this.schema = schema;
        this.legacy = legacy;
        this.metricProvenance = metricProvenance;
        this.kpis = kpis;
        this.stages = stages;
        this.reliabilityV2Raw = reliabilityV2Raw;
    }

    /// <summary>Field-by-field F# structural equality under the given comparer.</summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) =>
        obj is ScadaKpiProjection o
        && string.Equals(schema, o.schema)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, legacy, o.legacy)
        && string.Equals(metricProvenance, o.metricProvenance)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, kpis, o.kpis)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, stages, o.stages)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, reliabilityV2Raw, o.reliabilityV2Raw);

    public int GetHashCode(System.Collections.IEqualityComparer comp) =>
        HashCode.Combine(schema,
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, legacy),
            metricProvenance,
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, kpis),
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, stages),
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, reliabilityV2Raw));
}
