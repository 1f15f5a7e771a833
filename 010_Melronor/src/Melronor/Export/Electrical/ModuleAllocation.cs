/*
 * Groups the channels assigned to one I/O module with the module's kind, rack, slot, index,
 * designation and selected module spec as an immutable F# record. Ordering compares kind
 * ordinally, then rack, then slot inline, and then hands off to ElectricalModelComparers, which
 * also provides hashing. Equality is written out field by field, with the channel list compared
 * structurally, so two allocations match only when their ChannelPosition lists match element by
 * element in the same order.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Reporting;

namespace Melronor.Export.Electrical;

/// <summary>
/// One module's allocation — selected module spec plus its assigned channels.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class ModuleAllocation : IEquatable<ModuleAllocation>, IStructuralEquatable, IComparable<ModuleAllocation>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Internal fields let ElectricalModelComparers read values directly rather than through the
    /// properties.
    /// </summary>
    internal string kindValue;
    internal int rackValue;
    internal int slotValue;
    internal int moduleIndexValue;
    internal string designationValue;
    internal SelectedIoModule moduleValue;
    /// <summary>
    /// An F# list whose element order takes part in equality.
    /// </summary>
    internal FSharpList<ChannelPosition> channelsValue;

    public string Kind => kindValue;
    public int Rack => rackValue;
    public int Slot => slotValue;
    public int ModuleIndex => moduleIndexValue;
    public string Designation => designationValue;
    public SelectedIoModule Module => moduleValue;
    public FSharpList<ChannelPosition> Channels => channelsValue;

    public ModuleAllocation(
        string kind,
        int rack,
        int slot,
        int moduleIndex,
        string designation,
        SelectedIoModule module,
        FSharpList<ChannelPosition> channels)
    {
        // Each argument is stored as passed; the channel list is not sorted or checked here.
        kindValue = kind;
        rackValue = rack;
        slotValue = slot;
        moduleIndexValue = moduleIndex;
        designationValue = designation;
        moduleValue = module;
        channelsValue = channels;
    }

    public override string ToString()
    {
        var format = new PrintfFormat<FSharpFunc<ModuleAllocation, string>, Unit, string, string, ModuleAllocation>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModuleAllocation, string>>(format).Invoke(this);
    }

    public int CompareTo(ModuleAllocation obj)
    {
        if (obj == null)
            return 1;
        // Ordinal comparison sorts kinds by character code, independent of culture.
        int result = string.CompareOrdinal(kindValue, obj.kindValue);
        if (result != 0)
            return result;
        result = rackValue.CompareTo(obj.rackValue);
        if (result != 0)
            return result;
        result = slotValue.CompareTo(obj.slotValue);
        // Only a negative slot result returns here; a zero or positive result is passed to
        // CompareModuleAllocations, which decides the final value. Example: with the same kind and
        // rack, slots 2 and 5 give a negative result that returns at once, while slots 5 and 2
        // give a positive result that is passed on.
        if (result < 0)
            return result;
        return ElectricalModelComparers.CompareModuleAllocations(this, obj, result, null);
    }

    public int CompareTo(object obj) => CompareTo((ModuleAllocation)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        // The cast precedes the null test, so null returns 1 and a wrong type throws
        // InvalidCastException.
        var other = (ModuleAllocation)obj;
        if (other == null)
            return 1;
        int result = string.CompareOrdinal(kindValue, other.kindValue);
        if (result != 0)
            return result;
        result = rackValue.CompareTo(other.rackValue);
        if (result != 0)
            return result;
        result = slotValue.CompareTo(other.slotValue);
        // Same cascade as the typed CompareTo, but the helper receives the caller's comparer for
        // the remaining fields.
        if (result < 0)
            return result;
        return ElectricalModelComparers.CompareModuleAllocationsWith(comp, this, other, result, null);
    }

    public int GetHashCode(IEqualityComparer comp) =>
        ElectricalModelComparers.HashModuleAllocation(comp, this, null);

    /// <summary>
    /// Uses F#'s generic equality comparer so the plain hash goes through the same helper as the
    /// comparer overload.
    /// </summary>
    public override int GetHashCode() =>
        GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(ModuleAllocation obj, IEqualityComparer comp)
    {
        if (obj == null)
            return false;
        // The module spec is compared through its comparer-aware Equals and the channel list
        // through FSharpList's structural Equals, both with the caller's comparer.
        return string.Equals(kindValue, obj.kindValue)
            && rackValue == obj.rackValue
            && slotValue == obj.slotValue
            && moduleIndexValue == obj.moduleIndexValue
            && string.Equals(designationValue, obj.designationValue)
            && moduleValue.Equals(obj.moduleValue, comp)
            && channelsValue.Equals((object)obj.channelsValue, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is ModuleAllocation other && Equals(other, comp);

    public bool Equals(ModuleAllocation obj)
    {
        if (obj == null)
            return false;
        // Unlike the comparer overload, the module uses its plain Equals and the list uses F#'s
        // equivalence-relation generic equality.
        return string.Equals(kindValue, obj.kindValue)
            && rackValue == obj.rackValue
            && slotValue == obj.slotValue
            && moduleIndexValue == obj.moduleIndexValue
            && string.Equals(designationValue, obj.designationValue)
            && moduleValue.Equals(obj.moduleValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<ChannelPosition>>(channelsValue, obj.channelsValue);
    }

    /// <summary>
    /// Null and objects that are not a ModuleAllocation are unequal.
    /// </summary>
    public override bool Equals(object obj) =>
        obj is ModuleAllocation other && Equals(other);
}
