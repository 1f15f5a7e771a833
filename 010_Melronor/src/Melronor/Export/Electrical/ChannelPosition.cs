/*
 * Holds one I/O channel's place (rack, slot, pin, channel number), with its designation, status,
 * optional channel-plan row and its terminal, wire and relay detail, as an immutable F# record.
 * Values are fixed in the constructor and read through properties over internal fields. The typed
 * Equals checks the first seven fields inline and hands the rest to ElectricalModelComparers,
 * which also supplies ordering and hashing, so changes to the fields must be mirrored in those
 * helpers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using App.Reporting;
using static Melronor.Export.Abstractions.IoChannelPlan;

namespace Melronor.Export.Electrical;

/// <summary>
/// A single channel's placement, with its wiring detail.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class ChannelPosition : IEquatable<ChannelPosition>, IStructuralEquatable, IComparable<ChannelPosition>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Internal so the comparer helpers in the same assembly can read fields directly; nothing in
    /// this class writes them after the constructor.
    /// </summary>
    internal string kindValue;
    internal int rackValue;
    internal int slotValue;
    internal int pinValue;
    internal int channelValue;
    internal string designationValue;
    internal string statusValue;
    /// <summary>
    /// This and the other FSharpOption fields carry absence as None, while the terminal and wire
    /// strings below are plain strings.
    /// </summary>
    internal FSharpOption<IoChannelRow> rowValue;
    internal string addressBasisValue;
    internal bool layoutConfirmedValue;
    internal FSharpOption<string> diagnosticCodeOptValue;
    internal FSharpOption<string> pairIdValue;
    internal string terminalStripValue;
    internal string terminalValue;
    internal string wireNumberValue;
    internal string wireSpecValue;
    internal FSharpOption<string> relayTagValue;

    public string Kind => kindValue;
    public int Rack => rackValue;
    public int Slot => slotValue;
    public int Pin => pinValue;
    public int Channel => channelValue;
    public string Designation => designationValue;
    public string Status => statusValue;
    public FSharpOption<IoChannelRow> Row => rowValue;
    public string AddressBasis => addressBasisValue;
    public bool LayoutConfirmed => layoutConfirmedValue;
    public FSharpOption<string> DiagnosticCodeOpt => diagnosticCodeOptValue;
    public FSharpOption<string> PairId => pairIdValue;
    public string TerminalStrip => terminalStripValue;
    public string Terminal => terminalValue;
    public string WireNumber => wireNumberValue;
    public string WireSpec => wireSpecValue;
    public FSharpOption<string> RelayTag => relayTagValue;

    public ChannelPosition(
        string kind,
        int rack,
        int slot,
        int pin,
        int channel,
        string designation,
        string status,
        FSharpOption<IoChannelRow> row,
        string addressBasis,
        bool layoutConfirmed,
        FSharpOption<string> diagnosticCodeOpt,
        FSharpOption<string> pairId,
        string terminalStrip,
        string terminal,
        string wireNumber,
        string wireSpec,
        FSharpOption<string> relayTag)
    {
        // Stores every argument as given, with no validation, trimming or defaulting.
        kindValue = kind;
        rackValue = rack;
        slotValue = slot;
        pinValue = pin;
        channelValue = channel;
        designationValue = designation;
        statusValue = status;
        rowValue = row;
        addressBasisValue = addressBasis;
        layoutConfirmedValue = layoutConfirmed;
        diagnosticCodeOptValue = diagnosticCodeOpt;
        pairIdValue = pairId;
        terminalStripValue = terminalStrip;
        terminalValue = terminal;
        wireNumberValue = wireNumber;
        wireSpecValue = wireSpec;
        relayTagValue = relayTag;
    }

    public override string ToString()
    {
        // %+A prints the record in F# style with its field names; the format object is built anew
        // on each call.
        var format = new PrintfFormat<FSharpFunc<ChannelPosition, string>, Unit, string, string, ChannelPosition>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ChannelPosition, string>>(format).Invoke(this);
    }

    public int CompareTo(ChannelPosition obj)
    {
        // A null argument sorts before this instance, so any position compares greater than null.
        if (obj == null)
            return 1;
        return ElectricalModelComparers.CompareChannelPositionOrder(this, obj, null);
    }

    /// <summary>
    /// Casts without a type test: a non-ChannelPosition argument throws InvalidCastException, while
    /// null passes the cast and returns 1 from the typed overload.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((ChannelPosition)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        // The cast comes before the null test, so null still returns 1 but a wrong type throws.
        var other = (ChannelPosition)obj;
        if (other == null)
            return 1;
        return ElectricalModelComparers.CompareChannelPositionOrderWith(comp, this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp) =>
        ElectricalModelComparers.HashChannelPosition(comp, this, null);

    /// <summary>
    /// Routes the plain hash through the same helper as the comparer overload, using F#'s generic
    /// equality comparer.
    /// </summary>
    public override int GetHashCode() =>
        GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(ChannelPosition obj, IEqualityComparer comp) =>
        ElectricalModelComparers.ChannelPositionEqualsWith(this, obj, comp, null);

    /// <summary>
    /// Null and any argument that is not a ChannelPosition are unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is ChannelPosition other && Equals(other, comp);

    public bool Equals(ChannelPosition obj)
    {
        if (obj == null)
            return false;
        // Kind, rack, slot, pin, channel, designation and status are checked here with ordinal
        // string equality, and only when all match does the helper compare the remaining fields.
        // Example: two positions that differ only in pin, 3 against 4, stop at the pin test and
        // return false.
        return string.Equals(kindValue, obj.kindValue)
            && rackValue == obj.rackValue
            && slotValue == obj.slotValue
            && pinValue == obj.pinValue
            && channelValue == obj.channelValue
            && string.Equals(designationValue, obj.designationValue)
            && string.Equals(statusValue, obj.statusValue)
            && ElectricalModelComparers.ChannelPositionStructuralEquals(this, obj, null);
    }

    /// <summary>
    /// Null and objects of other types give false before the typed Equals runs.
    /// </summary>
    public override bool Equals(object obj) =>
        obj is ChannelPosition other && Equals(other);
}
