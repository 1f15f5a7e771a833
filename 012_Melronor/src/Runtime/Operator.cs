using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.Runtime;

/// OperatorApply's structured result — what Api.operator.apply
/// returns so a caller (melronor's run handler, a standalone embed
/// host, tests) can tell a write that landed from a rule that
/// refused, and why. AppliedScan is the valve's receipt scan
/// after the write; the diagnostics (Kind/Code/Note) belong to
/// a knocked rule and are null when there is none.
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class OperatorReceipt : IEquatable<OperatorReceipt>, IStructuralEquatable, IComparable<OperatorReceipt>, IComparable, IStructuralComparable
{
    internal string id;
    internal string kind;
    internal string status;
    internal string code;
    internal string note;
    internal int appliedScan;

    public OperatorReceipt(string id, string kind, string status, string code, string note, int appliedScan)
    {
        this.id = id;
        this.kind = kind;
        this.status = status;
        this.code = code;
        this.note = note;
        this.appliedScan = appliedScan;
    }

    public string Id => id;
    public string Kind => kind;
    public string Status => status;
    public string Code => code;
    public string Note => note;
    public int AppliedScan => appliedScan;

    /// <summary>
    /// %+A prints every field by name, nulls included, so the text grows with the record and is
    /// meant for logs, not parsing.
    /// </summary>
    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<OperatorReceipt, string>, Unit, string, string, OperatorReceipt>("%+A")).Invoke(this);

    public int CompareTo(OperatorReceipt obj)
    {
        // A null argument sorts before any receipt.
        if (obj == null) return 1;
        // Ordinal comparison on id first, so receipts order by id independent of culture; ties
        // fall through to the remaining fields.
        int c = string.CompareOrdinal(id, obj.id);
        if (c != 0) return c;
        return ApiRequestFilters.CompareReceipt(this, obj, null);
    }

    /// <summary>
    /// A non-receipt argument throws InvalidCastException rather than returning an order.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((OperatorReceipt)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        // A non-receipt object throws here; only a null gets past the cast to the check below.
        var other = (OperatorReceipt)obj;
        if (other == null) return 1;
        int c = string.CompareOrdinal(id, other.id);
        if (c != 0) return c;
        return ApiRequestFilters.CompareReceiptOrdinal(this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp) => ApiRequestFilters.GetReceiptHash(this, null);

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// The comparer is ignored, so structural equality is always the plain field-by-field check
    /// below.
    /// </summary>
    public bool Equals(OperatorReceipt obj, IEqualityComparer comp) => Equals(obj);

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is OperatorReceipt other && Equals(other, comp);

    /// <summary>
    /// Every field takes part, including the diagnostics, so two receipts for the same id with
    /// different notes are unequal.
    /// </summary>
    public bool Equals(OperatorReceipt obj) =>
        obj != null
        && string.Equals(id, obj.id)
        && string.Equals(kind, obj.kind)
        && string.Equals(status, obj.status)
        && string.Equals(code, obj.code)
        && string.Equals(note, obj.note)
        && appliedScan == obj.appliedScan;

    public override bool Equals(object obj) => obj is OperatorReceipt other && Equals(other);
}

/// What Api.operator.stream yields per OPERATOR_OUTPUT event —
/// a workstation that has reached settled (activation_active)
/// changed a declared output. A change delivery, not a poll
/// result: Scan is the instruments frame's scan stamp so the
/// host can tell which declared set this change belongs to; Work
/// joins the unit's name with the changed output's name; On is
/// the output's new value.
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class OperatorOutputEvent : IEquatable<OperatorOutputEvent>, IStructuralEquatable, IComparable<OperatorOutputEvent>, IComparable, IStructuralComparable
{
    internal int scan;
    internal string work;
    internal bool on;

    public OperatorOutputEvent(int scan, string work, bool on)
    {
        this.scan = scan;
        this.work = work;
        this.on = on;
    }

    public int Scan => scan;
    public string Work => work;
    public bool On => on;

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<OperatorOutputEvent, string>, Unit, string, string, OperatorOutputEvent>("%+A")).Invoke(this);

    public int CompareTo(OperatorOutputEvent obj)
    {
        if (obj == null) return 1;
        // Sign comparison without subtraction, so extreme scans such as int.MinValue against
        // int.MaxValue cannot overflow and flip the order.
        int c = (scan > obj.scan ? 1 : 0) - (scan < obj.scan ? 1 : 0);
        if (c != 0) return c;
        c = string.CompareOrdinal(work, obj.work);
        if (c != 0) return c;
        // false sorts before true; two events agreeing on scan and work differ only here.
        return (on ? 1 : 0) - (obj.on ? 1 : 0);
    }

    public int CompareTo(object obj) => CompareTo((OperatorOutputEvent)obj);

    /// <summary>
    /// The supplied comparer is ignored, so structural and plain comparison always give the same
    /// order.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) => CompareTo((OperatorOutputEvent)obj);

    public int GetHashCode(IEqualityComparer comp)
    {
        int h = 0;
        // Seed and mixing follow the F# record-hash pattern: each step folds the next field into h
        // with h<<6 and h>>2 plus the constant -1640531527. Fields go in reverse declaration order
        // (on, then work, then scan), so reordering the lines changes every stored hash.
        h = -1640531527 + ((on ? 1 : 0) + ((h << 6) + (h >> 2)));
        // A null work hashes as 0, matching Equals, which treats two null works as equal.
        h = -1640531527 + ((work == null ? 0 : work.GetHashCode()) + ((h << 6) + (h >> 2)));
        h = -1640531527 + (scan + ((h << 6) + (h >> 2)));
        return h;
    }

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(OperatorOutputEvent obj, IEqualityComparer comp) => Equals(obj);

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is OperatorOutputEvent other && Equals(other, comp);

    public bool Equals(OperatorOutputEvent obj) =>
        obj != null
        && scan == obj.scan
        && string.Equals(work, obj.work)
        && on == obj.on;

    public override bool Equals(object obj) => obj is OperatorOutputEvent other && Equals(other);
}

/// One declared unit, recovered from the compiled tape's evdaza
/// section declarations — the wire Api.catalog serves and
/// Api.operator's entry owns. Device is the system part of the
/// dotted system:item name; Fault is `fault_active`, held
/// apart from Return (which holds fault AND settle) so a caller
/// diagnosing a refused start can tell the halt from an in-flight
/// transition; Outputs carries the enumerable output facts.
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class OperatorUnitLamp : IEquatable<OperatorUnitLamp>, IStructuralEquatable, IComparable<OperatorUnitLamp>, IComparable, IStructuralComparable
{
    internal string device;
    internal bool ret;
    internal bool adv;
    internal bool mid;
    internal string going;
    internal string position;
    internal string api;
    internal bool fault;
    /// <summary>
    /// Each pair is an output's name with its value, in the order the list was built; equality and
    /// hashing go through ApiRequestFilters.
    /// </summary>
    internal FSharpList<Tuple<string, bool>> outputs;

    public OperatorUnitLamp(string device, bool ret, bool adv, bool mid, string going, string position, string api, bool fault, FSharpList<Tuple<string, bool>> outputs)
    {
        this.device = device;
        this.ret = ret;
        this.adv = adv;
        this.mid = mid;
        this.going = going;
        this.position = position;
        this.api = api;
        this.fault = fault;
        this.outputs = outputs;
    }

    public string Device => device;
    /// <summary>
    /// Return, not Fault, is the field that can be true during a settle as well as a fault.
    /// </summary>
    public bool Return => ret;
    public bool Advance => adv;
    public bool Mid => mid;
    public string Going => going;
    public string Position => position;
    public string Api => api;
    /// <summary>
    /// A caller should test this, not Return, to tell a halt from a transition still in progress.
    /// </summary>
    public bool Fault => fault;
    public FSharpList<Tuple<string, bool>> Outputs => outputs;

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<OperatorUnitLamp, string>, Unit, string, string, OperatorUnitLamp>("%+A")).Invoke(this);

    public int CompareTo(OperatorUnitLamp obj)
    {
        // A null argument sorts before any lamp.
        if (obj == null) return 1;
        return ApiRequestFilters.CompareUnitLamp(this, obj, null);
    }

    public int CompareTo(object obj) => CompareTo((OperatorUnitLamp)obj);

    /// <summary>
    /// The cast runs before the call, so a non-lamp argument throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) =>
        ApiRequestFilters.CompareUnitLampObject(comp, this, obj, (OperatorUnitLamp)obj, null);

    public int GetHashCode(IEqualityComparer comp) => ApiRequestFilters.GetUnitLampHash(comp, this, null);

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(OperatorUnitLamp obj, IEqualityComparer comp)
    {
        // A null argument is never equal; UnitLampEqualsCore is only reached with a lamp.
        if (obj == null) return false;
        return ApiRequestFilters.UnitLampEqualsCore(this, obj, comp, null);
    }

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is OperatorUnitLamp other && Equals(other, comp);

    /// <summary>
    /// Unlike the overload above, this passes obj on without a null check.
    /// </summary>
    public bool Equals(OperatorUnitLamp obj) => ApiRequestFilters.UnitLampEquals(this, obj, null);

    public override bool Equals(object obj) => obj is OperatorUnitLamp other && Equals(other);
}
