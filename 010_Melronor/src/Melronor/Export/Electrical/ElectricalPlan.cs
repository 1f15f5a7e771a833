using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Reporting;

namespace Melronor.Export.Electrical;

/// <summary>
/// Sizing of one I/O kind: bound channels, the spare-inflated target, module width and count,
/// the resulting capacity and spare, the channels left empty by DO pair alignment, and the module.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class KindSizing : IEquatable<KindSizing>, IStructuralEquatable, IComparable<KindSizing>, IComparable, IStructuralComparable
{
    internal string kindText;
    internal int usedCount;
    internal int targetCount;
    internal int widthValue;
    internal int countValue;
    internal int capacityValue;
    internal int spareValue;
    internal int pairingGapValue;
    internal SelectedIoModule moduleSelection;

    [CompilationMapping(SourceConstructFlags.Field, 0)] public string Kind => kindText;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public int Used => usedCount;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public int Target => targetCount;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public int Width => widthValue;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public int Count => countValue;
    [CompilationMapping(SourceConstructFlags.Field, 5)] public int Capacity => capacityValue;
    [CompilationMapping(SourceConstructFlags.Field, 6)] public int Spare => spareValue;
    [CompilationMapping(SourceConstructFlags.Field, 7)] public int PairingGap => pairingGapValue;
    [CompilationMapping(SourceConstructFlags.Field, 8)] public SelectedIoModule Module => moduleSelection;

    public KindSizing(string kind, int used, int target, int width, int count, int capacity, int spare, int pairingGap, SelectedIoModule module)
    {
        kindText = kind;
        usedCount = used;
        targetCount = target;
        widthValue = width;
        countValue = count;
        capacityValue = capacity;
        spareValue = spare;
        pairingGapValue = pairingGap;
        moduleSelection = module;
    }

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<KindSizing, string>>(new PrintfFormat<FSharpFunc<KindSizing, string>, Unit, string, string, KindSizing>("%+A")).Invoke(this);

    public int CompareTo(KindSizing obj)
    {
        if (obj == null)
            return 1;
        int result = string.CompareOrdinal(kindText, obj.kindText);
        return result != 0 ? result : ElectricalModelComparers.CompareKindSizings(this, obj, null);
    }

    public int CompareTo(object obj) => CompareTo((KindSizing)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        var other = (KindSizing)obj;
        if (other == null)
            return 1;
        int result = string.CompareOrdinal(kindText, other.kindText);
        return result != 0 ? result : ElectricalModelComparers.CompareKindSizingsWith(comp, this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp) => ElectricalModelComparers.HashKindSizing(comp, this, null);

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(KindSizing obj, IEqualityComparer comp) =>
        obj != null && ElectricalModelComparers.KindSizingEqualsWith(this, obj, comp, null);

    public bool Equals(object obj, IEqualityComparer comp) => obj is KindSizing other && Equals(other, comp);

    public bool Equals(KindSizing obj) => ElectricalModelComparers.KindSizingEquals(this, obj, null);

    public override bool Equals(object obj) => obj is KindSizing other && Equals(other);
}

/// <summary>
/// Two DO channels of one mutex placed on the even/odd pins (2n, 2n+1) of one slot.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class DoChannelPair : IEquatable<DoChannelPair>, IStructuralEquatable, IComparable<DoChannelPair>, IComparable, IStructuralComparable
{
    internal string pairKey;
    internal string leftWork;
    internal string rightWork;
    internal string leftChannel;
    internal string rightChannel;
    internal int slotIndex;
    internal int leftPinIndex;
    internal int rightPinIndex;

    [CompilationMapping(SourceConstructFlags.Field, 0)] public string PairId => pairKey;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public string LeftWorkId => leftWork;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public string RightWorkId => rightWork;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public string LeftChannelId => leftChannel;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public string RightChannelId => rightChannel;
    [CompilationMapping(SourceConstructFlags.Field, 5)] public int Slot => slotIndex;
    [CompilationMapping(SourceConstructFlags.Field, 6)] public int LeftPin => leftPinIndex;
    [CompilationMapping(SourceConstructFlags.Field, 7)] public int RightPin => rightPinIndex;

    public DoChannelPair(string pairId, string leftWorkId, string rightWorkId, string leftChannelId, string rightChannelId, int slot, int leftPin, int rightPin)
    {
        pairKey = pairId;
        leftWork = leftWorkId;
        rightWork = rightWorkId;
        leftChannel = leftChannelId;
        rightChannel = rightChannelId;
        slotIndex = slot;
        leftPinIndex = leftPin;
        rightPinIndex = rightPin;
    }

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DoChannelPair, string>>(new PrintfFormat<FSharpFunc<DoChannelPair, string>, Unit, string, string, DoChannelPair>("%+A")).Invoke(this);

    internal int CompareLeadingKeys(DoChannelPair obj)
    {
        int result = string.CompareOrdinal(pairKey, obj.pairKey);
        if (result != 0) return result;
        result = string.CompareOrdinal(leftWork, obj.leftWork);
        if (result != 0) return result;
        result = string.CompareOrdinal(rightWork, obj.rightWork);
        if (result != 0) return result;
        return string.CompareOrdinal(leftChannel, obj.leftChannel);
    }

    public int CompareTo(DoChannelPair obj)
    {
        if (obj == null)
            return 1;
        int result = CompareLeadingKeys(obj);
        return result < 0 ? result : ElectricalModelComparers.CompareDoChannelPairs(this, obj, result, null);
    }

    public int CompareTo(object obj) => CompareTo((DoChannelPair)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        var other = (DoChannelPair)obj;
        if (other == null)
            return 1;
        int result = CompareLeadingKeys(other);
        return result < 0 ? result : ElectricalModelComparers.CompareDoChannelPairsDirect(this, other, result, null);
    }

    public int GetHashCode(IEqualityComparer comp) => ElectricalModelComparers.HashDoChannelPair(this, null);

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(DoChannelPair obj) =>
        obj != null && string.Equals(pairKey, obj.pairKey) && string.Equals(leftWork, obj.leftWork) && string.Equals(rightWork, obj.rightWork)
        && string.Equals(leftChannel, obj.leftChannel) && string.Equals(rightChannel, obj.rightChannel)
        && slotIndex == obj.slotIndex && leftPinIndex == obj.leftPinIndex && rightPinIndex == obj.rightPinIndex;

    public bool Equals(object obj, IEqualityComparer comp) => obj is DoChannelPair other && Equals(other);

    public override bool Equals(object obj) => obj is DoChannelPair other && Equals(other);
}

/// <summary>
/// Drawing layer of a schematic primitive (frame, title, AC power, 24VDC, safety, sensor,
/// actuator, terminal, equipment outline, note, preview).
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class SchematicLayer : IEquatable<SchematicLayer>, IStructuralEquatable, IComparable<SchematicLayer>, IComparable, IStructuralComparable
{
    public static class Tags
    {
        public const int LFrame = 0;
        public const int LTitle = 1;
        public const int LPowerAc = 2;
        public const int LPower24 = 3;
        public const int LSafety = 4;
        public const int LSensor = 5;
        public const int LActuator = 6;
        public const int LTerminal = 7;
        public const int LEquipment = 8;
        public const int LNote = 9;
        public const int LPreview = 10;
    }

    internal readonly int _tag;

    internal SchematicLayer(int tag)
    {
        _tag = tag;
    }

    public int Tag => _tag;

    public static SchematicLayer LFrame { get; } = new SchematicLayer(Tags.LFrame);
    public static SchematicLayer LTitle { get; } = new SchematicLayer(Tags.LTitle);
    public static SchematicLayer LPowerAc { get; } = new SchematicLayer(Tags.LPowerAc);
    public static SchematicLayer LPower24 { get; } = new SchematicLayer(Tags.LPower24);
    public static SchematicLayer LSafety { get; } = new SchematicLayer(Tags.LSafety);
    public static SchematicLayer LSensor { get; } = new SchematicLayer(Tags.LSensor);
    public static SchematicLayer LActuator { get; } = new SchematicLayer(Tags.LActuator);
    public static SchematicLayer LTerminal { get; } = new SchematicLayer(Tags.LTerminal);
    public static SchematicLayer LEquipment { get; } = new SchematicLayer(Tags.LEquipment);
    public static SchematicLayer LNote { get; } = new SchematicLayer(Tags.LNote);
    public static SchematicLayer LPreview { get; } = new SchematicLayer(Tags.LPreview);

    public override string ToString() =>
        new[] { "LFrame", "LTitle", "LPowerAc", "LPower24", "LSafety", "LSensor", "LActuator", "LTerminal", "LEquipment", "LNote", "LPreview" }[_tag];

    public int CompareTo(SchematicLayer obj) => obj == null ? 1 : _tag - obj._tag;

    public int CompareTo(object obj) => CompareTo((SchematicLayer)obj);

    public int CompareTo(object obj, IComparer comp) => CompareTo((SchematicLayer)obj);

    public int GetHashCode(IEqualityComparer comp) => _tag;

    public override int GetHashCode() => _tag;

    public bool Equals(SchematicLayer obj) => obj != null && _tag == obj._tag;

    public bool Equals(object obj, IEqualityComparer comp) => obj is SchematicLayer other && Equals(other);

    public override bool Equals(object obj) => obj is SchematicLayer other && Equals(other);
}
