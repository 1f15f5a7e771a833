/*
 * Models where a generated variable's address comes from as a four-case union: no binding, a raw
 * hardware address, a numbered template I/O slot, or a numbered HMI mailbox slot. The base class
 * holds only the case number. Each case that carries data is a nested subclass created through the
 * New factories, while the unbound case is one shared instance. Ordering and equality first
 * compare case numbers here, then hand same-case field comparison to helpers in
 * PlcExportCache.VendorComparers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

/// <summary>Vendor address binding: unbound, explicit hardware, auto template I/O or HMI mailbox slot.</summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public class VendorAddressBinding
    : IEquatable<VendorAddressBinding>, IStructuralEquatable,
      IComparable<VendorAddressBinding>, IComparable, IStructuralComparable
{
    /// <summary>
    /// The case number is fixed at construction. It drives every Is property and the first step of
    /// each comparison, and its values match the constants in Tags.
    /// </summary>
    internal readonly int _tag;

    /// <summary>
    /// The unbound case has no fields, so UnboundInternal returns this one object rather than
    /// allocating a new one.
    /// </summary>
    internal static readonly VendorAddressBinding _unique_UnboundInternal = new VendorAddressBinding(0);

    /// <summary>
    /// The constructor is internal, so outside code gets instances only through the factories and
    /// UnboundInternal.
    /// </summary>
    internal VendorAddressBinding(int tag)
    {
        _tag = tag;
    }

    public int Tag => _tag;

    /// <summary>Case numbers of the union, as read through Tag.</summary>
    public static class Tags
    {
        public const int UnboundInternal = 0;
        public const int ExplicitHardware = 1;
        public const int AutoTemplateIo = 2;
        public const int HmiMailboxSlot = 3;
    }

    public static VendorAddressBinding UnboundInternal => _unique_UnboundInternal;

    public bool IsUnboundInternal => Tag == 0;

    public static VendorAddressBinding NewExplicitHardware(string rawAddr, bool isOutput, string dataType)
        => new ExplicitHardware(rawAddr, isOutput, dataType);

    public bool IsExplicitHardware => Tag == 1;

    public static VendorAddressBinding NewAutoTemplateIo(int slotIdx, bool isOutput, string dataType)
        => new AutoTemplateIo(slotIdx, isOutput, dataType);

    public bool IsAutoTemplateIo => Tag == 2;

    public static VendorAddressBinding NewHmiMailboxSlot(int hmiIdx, string dataType)
        => new HmiMailboxSlot(hmiIdx, dataType);

    public bool IsHmiMailboxSlot => Tag == 3;

    public override string ToString()
    {
        // Uses F# printf "%+A" structured formatting, which prints the case together with its
        // field values.
        return ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<VendorAddressBinding, string>, Unit, string, string, VendorAddressBinding>("%+A"))
            .Invoke(this);
    }

    /// <summary>
    /// A null argument sorts below any binding. Different cases order by tag difference:
    /// ExplicitHardware (1) against HmiMailboxSlot (3) gives -2, and with tags limited to 0–3 the
    /// subtraction cannot overflow.
    /// </summary>
    public int CompareTo(VendorAddressBinding obj)
    {
        if (obj == null)
        {
            return 1;
        }
        int thisTag = _tag;
        int otherTag = obj._tag;
        if (thisTag == otherTag)
        {
            return PlcExportCache.VendorComparers.CompareAddressBindings(this, obj, null);
        }
        return thisTag - otherTag;
    }

    public int CompareTo(object obj)
    {
        // A null argument casts to null and yields 1. An argument of another type makes the cast
        // throw InvalidCastException.
        return CompareTo((VendorAddressBinding)obj);
    }

    /// <summary>
    /// Has the same shape as the typed CompareTo, but same-case fields go to the ordinal helper,
    /// and the supplied comparer is not passed on.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        VendorAddressBinding other = (VendorAddressBinding)obj;
        if (other == null)
        {
            return 1;
        }
        int thisTag = _tag;
        int otherTag = other._tag;
        if (thisTag == otherTag)
        {
            return PlcExportCache.VendorComparers.CompareAddressBindingsOrdinal(this, other, null);
        }
        return thisTag - otherTag;
    }

    /// <summary>
    /// The comparer argument is ignored, so this overload and GetHashCode() return the same value.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        return PlcExportCache.VendorComparers.HashAddressBinding(this, null);
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Different cases are never equal. Only same-case pairs reach the field comparison.
    /// </summary>
    public bool Equals(VendorAddressBinding obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }
        if (_tag == obj._tag)
        {
            return PlcExportCache.VendorComparers.AddressBindingEquals(this, obj, null);
        }
        return false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is VendorAddressBinding other)
        {
            return Equals(other, comp);
        }
        return false;
    }

    public bool Equals(VendorAddressBinding obj)
    {
        if (obj == null)
        {
            return false;
        }
        // Unlike the comparer overload, this passes any non-null pair straight to the helper
        // without checking tags first.
        return PlcExportCache.VendorComparers.AddressBindingStructurallyEquals(this, obj, null);
    }

    public sealed override bool Equals(object obj)
    {
        if (obj is VendorAddressBinding other)
        {
            return Equals(other);
        }
        return false;
    }

    [Serializable]
    public class ExplicitHardware : VendorAddressBinding
    {
        internal readonly string _rawAddr;
        internal readonly bool _isOutput;
        internal readonly string _dataType;

        /// <summary>
        /// Passes tag 1 to the base, so IsExplicitHardware is true for every instance.
        /// </summary>
        internal ExplicitHardware(string rawAddr, bool isOutput, string dataType) : base(1)
        {
            _rawAddr = rawAddr;
            _isOutput = isOutput;
            _dataType = dataType;
        }

        public string rawAddr => _rawAddr;

        public bool isOutput => _isOutput;

        public string dataType => _dataType;
    }

    [Serializable]
    public class AutoTemplateIo : VendorAddressBinding
    {
        internal readonly int _slotIdx;
        internal readonly bool _isOutput;
        internal readonly string _dataType;

        /// <summary>
        /// Passes tag 2, which ties this subclass to IsAutoTemplateIo.
        /// </summary>
        internal AutoTemplateIo(int slotIdx, bool isOutput, string dataType) : base(2)
        {
            _slotIdx = slotIdx;
            _isOutput = isOutput;
            _dataType = dataType;
        }

        public int slotIdx => _slotIdx;

        public bool isOutput => _isOutput;

        public string dataType => _dataType;
    }

    [Serializable]
    public class HmiMailboxSlot : VendorAddressBinding
    {
        internal readonly int _hmiIdx;
        internal readonly string _dataType;

        /// <summary>
        /// Passes tag 3, which ties this subclass to IsHmiMailboxSlot. The data type is kept
        /// alongside the index.
        /// </summary>
        internal HmiMailboxSlot(int hmiIdx, string dataType) : base(3)
        {
            _hmiIdx = hmiIdx;
            _dataType = dataType;
        }

        public int hmiIdx => _hmiIdx;

        public string dataType => _dataType;
    }
}
