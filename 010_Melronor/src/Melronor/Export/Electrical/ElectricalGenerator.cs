/*
 * Holds two serializable records, one for module sizing results and one for a hardware
 * bill-of-materials row. Each gives a total ordering by comparing its fields one at a time in
 * declaration order, so that lists of them sort predictably.
 */
using System;
using Melronor.Export.Abstractions;
using Melronor.Ir;


namespace Melronor.Export.Electrical;

/// <summary>
/// Represents module sizing calculation results.
/// </summary>
[Serializable]
public sealed record ModuleSizingInfo(
    string ModelCode,
    string Description,
    int ChannelsPerModule,
    int UsedChannels,
    int TargetChannelsWith20PctSpare,
    int ModuleCount,
    int TotalCapacityChannels,
    int SpareChannels,
    double SpareRatioPct) : IComparable<ModuleSizingInfo>, IComparable
{
    public int CompareTo(ModuleSizingInfo other)
    {
        // A null argument sorts first, so any instance compares greater than null.
        if (other is null) return 1;
        // Ordinal comparison uses UTF-16 code units with no culture rules, so the order is the
        // same on every machine. The first non-zero field result decides, and later fields only
        // break ties.
        var result = string.CompareOrdinal(ModelCode, other.ModelCode);
        if (result != 0) return result;
        result = string.CompareOrdinal(Description, other.Description);
        if (result != 0) return result;
        result = ChannelsPerModule.CompareTo(other.ChannelsPerModule);
        if (result != 0) return result;
        result = UsedChannels.CompareTo(other.UsedChannels);
        if (result != 0) return result;
        result = TargetChannelsWith20PctSpare.CompareTo(other.TargetChannelsWith20PctSpare);
        if (result != 0) return result;
        result = ModuleCount.CompareTo(other.ModuleCount);
        if (result != 0) return result;
        result = TotalCapacityChannels.CompareTo(other.TotalCapacityChannels);
        if (result != 0) return result;
        result = SpareChannels.CompareTo(other.SpareChannels);
        if (result != 0) return result;
        // double.CompareTo treats NaN as equal to NaN and less than every other value, so the
        // ordering stays total even for an undefined ratio.
        return SpareRatioPct.CompareTo(other.SpareRatioPct);
    }

    /// <summary>
    /// Any argument that is not a ModuleSizingInfo throws InvalidCastException, while a null casts
    /// to null and yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((ModuleSizingInfo)obj);
}

/// <summary>
/// Represents a row in the hardware Bill of Materials (BOM) table.
/// </summary>
[Serializable]
public sealed record HardwareBomItem(
    int ItemNo,
    string DeviceGroup,
    string ActuatorType,
    string CylinderPartNo,
    int CylinderQty,
    string ValvePartNo,
    int ValveQty,
    string SensorPartNo,
    int SensorQty,
    string Iec81346Dt) : IComparable<HardwareBomItem>, IComparable
{
    public int CompareTo(HardwareBomItem other)
    {
        if (other is null) return 1;
        // Item number is compared first as an integer, so item 2 sorts before item 10, unlike a
        // string comparison.
        var result = ItemNo.CompareTo(other.ItemNo);
        if (result != 0) return result;
        result = string.CompareOrdinal(DeviceGroup, other.DeviceGroup);
        if (result != 0) return result;
        result = string.CompareOrdinal(ActuatorType, other.ActuatorType);
        if (result != 0) return result;
        result = string.CompareOrdinal(CylinderPartNo, other.CylinderPartNo);
        if (result != 0) return result;
        result = CylinderQty.CompareTo(other.CylinderQty);
        if (result != 0) return result;
        result = string.CompareOrdinal(ValvePartNo, other.ValvePartNo);
        if (result != 0) return result;
        result = ValveQty.CompareTo(other.ValveQty);
        if (result != 0) return result;
        result = string.CompareOrdinal(SensorPartNo, other.SensorPartNo);
        if (result != 0) return result;
        result = SensorQty.CompareTo(other.SensorQty);
        if (result != 0) return result;
        return string.CompareOrdinal(Iec81346Dt, other.Iec81346Dt);
    }

    /// <summary>
    /// Like the sizing record, a foreign type throws InvalidCastException and a null returns 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((HardwareBomItem)obj);
}
