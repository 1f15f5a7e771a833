/*
 * Holds the hardware parameters for an XGI export: XgiIoModuleSlot describes one I/O module
 * position (base, slot, kind, module, point and used counts, channel rows), and XgiHardwareParam
 * groups the CPU model, Ethernet address, XGT port, fixed and I/O slot lists, unbound logical
 * channel rows, findings, and an XML string with a SHA-256 string. Each type receives all its
 * values in the constructor and exposes them through get-only properties. Equality, ordering and
 * hashing are by value: some fields are compared inline and the rest of the work goes to the
 * helpers in AddressValidation.XgiRowComparers, so those helpers and these methods must change
 * together. Both types implement the structural interfaces so that FSharp.Core's generic comparers
 * can sort, hash and compare lists that contain them.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcVendors.LsXgi {
  /// <summary>
  /// Sealed, so no subclass can override Equals, GetHashCode or CompareTo and make them disagree
  /// with each other when instances are used as keys or sorted.
  /// </summary>
  [Serializable]
  public sealed class XgiIoModuleSlot : IEquatable<XgiIoModuleSlot>, System.Collections.IStructuralEquatable, IComparable<XgiIoModuleSlot>, IComparable, System.Collections.IStructuralComparable {
    /// <summary>
    /// Backing fields are hidden from the debugger so each value shows once, through its property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int baseIndex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int slotIndex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string kindName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string moduleName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int pointCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int usedCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<XgiChannelRow> channelRows;
    public int Base {
      // DebuggerNonUserCode lets the debugger step over these one-line getters.
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return baseIndex;
      }
    }

    public int Slot {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return slotIndex;
      }
    }

    public string Kind {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return kindName;
      }
    }

    public string Module {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return moduleName;
      }
    }

    public int Points {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return pointCount;
      }
    }

    public int Used {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return usedCount;
      }
    }

    public FSharpList<XgiChannelRow> Channels {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return channelRows;
      }
    }

    /// <summary>
    /// Keeps every field and property of the type when the assembly is trimmed, so reflection-based
    /// formatting such as the %+A in ToString can still see them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XgiIoModuleSlot))]
    public XgiIoModuleSlot(int @base, int slot, string kind, string module, int points, int used, FSharpList<XgiChannelRow> channels) {
      baseIndex = @base;
      slotIndex = slot;
      kindName = kind;
      moduleName = module;
      pointCount = points;
      usedCount = used;
      channelRows = channels;
    }

    public override string ToString() {
      // The %+A format builds a structured, reflection-based layout of the record's fields and
      // values rather than a fixed hand-written text.
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
          new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<XgiIoModuleSlot, string>,
          global::Microsoft.FSharp.Core.Unit, string, string, XgiIoModuleSlot>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by Base, then Slot, then Kind by ordinal character codes, which do not depend on
    /// culture. For example, base 0 slot 3 against base 0 slot 1 gives 1 from the slot step and
    /// returns before Kind is read. A null argument sorts after this instance, returning 1.
    /// </summary>
    public int CompareTo(XgiIoModuleSlot obj) {
      if (obj == null)
        return 1;

      var num = baseIndex.CompareTo(obj.baseIndex);
      if (num != 0)
        return num;

      var num2 = slotIndex.CompareTo(obj.slotIndex);
      if (num2 != 0)
        return num2;

      var num3 = string.CompareOrdinal(kindName, obj.kindName);
      // A negative Kind result is returned at once; a zero or positive one is passed as num3 to
      // the shared helper, which decides the final result for those cases.
      return num3 < 0 ? num3 : AddressValidation.XgiRowComparers.CompareIoModuleSlotsGeneric(this, obj, num3, null);
    }

    public int CompareTo(object obj) {
      // The cast throws InvalidCastException for an argument of any other type, while null passes
      // the cast and returns 1.
      return CompareTo((XgiIoModuleSlot)obj);
    }

    /// <summary>
    /// Same order as the typed CompareTo, but the supplied comparer goes to the helper; FSharp.Core
    /// uses this overload when it compares containers such as lists structurally.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      var xgiIoModuleSlot = (XgiIoModuleSlot)obj;
      if (xgiIoModuleSlot == null)
        return 1;

      var num = baseIndex.CompareTo(xgiIoModuleSlot.baseIndex);
      if (num != 0)
        return num;

      var num2 = slotIndex.CompareTo(xgiIoModuleSlot.slotIndex);
      if (num2 != 0)
        return num2;

      var num3 = string.CompareOrdinal(kindName, xgiIoModuleSlot.kindName);
      return num3 < 0 ? num3 : AddressValidation.XgiRowComparers.CompareIoModuleSlots(comp, this, xgiIoModuleSlot, num3, null);
    }

    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      return AddressValidation.XgiRowComparers.HashIoModuleSlot(comp, this, null);
    }

    public sealed override int GetHashCode() {
      // Hashes with FSharp.Core's generic equality comparer, so the result agrees with the
      // comparer-taking overloads under that comparer.
      return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The int fields and the ordinal string fields are checked first and stop the check at the
    /// first mismatch. The channel list is checked last and receives comp, so its elements are
    /// compared with the same comparer.
    /// </summary>
    public bool Equals(XgiIoModuleSlot obj, System.Collections.IEqualityComparer comp) {
      if (obj == null)
        return false;

      return baseIndex == obj.baseIndex && slotIndex == obj.slotIndex && string.Equals(kindName, obj.kindName) && string.Equals(moduleName, obj.moduleName) && pointCount == obj.pointCount && usedCount == obj.usedCount
        && channelRows.Equals((object)obj.channelRows, comp);
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      var xgiIoModuleSlot = this;
      var xgiIoModuleSlot2 = obj as XgiIoModuleSlot;
      return xgiIoModuleSlot2 != null && xgiIoModuleSlot.Equals(xgiIoModuleSlot2, comp);
    }

    /// <summary>
    /// Uses the same field checks as the overload above, but compares the channel lists with the
    /// equivalence-relation form of F# generic equality, under which a floating-point NaN counts as
    /// equal to itself.
    /// </summary>
    public bool Equals(XgiIoModuleSlot obj) {
      if (obj == null)
        return false;

      return baseIndex == obj.baseIndex && slotIndex == obj.slotIndex && string.Equals(kindName, obj.kindName) && string.Equals(moduleName, obj.moduleName) && pointCount == obj.pointCount && usedCount == obj.usedCount
        && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
          .GenericEqualityERIntrinsic(channelRows, obj.channelRows);
    }

    /// <summary>
    /// The as operator yields null for null or any other type, so this returns false instead of
    /// throwing, unlike CompareTo(object).
    /// </summary>
    public sealed override bool Equals(object obj) {
      var xgiIoModuleSlot = obj as XgiIoModuleSlot;
      return xgiIoModuleSlot != null && Equals(xgiIoModuleSlot);
    }
  }

  /// <summary>
  /// Sealed for the same reason as XgiIoModuleSlot, keeping equality, hashing and ordering
  /// consistent with each other.
  /// </summary>
  [Serializable]
  public sealed class XgiHardwareParam : IEquatable<XgiHardwareParam>, System.Collections.IStructuralEquatable, IComparable<XgiHardwareParam>, IComparable, System.Collections.IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string cpuModel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ethernetAddress;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int xgtPort;
    /// <summary>
    /// Each fixed slot entry is an (int, string, string) tuple; the parts have no names, so their
    /// meaning lies with the code that builds them.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Tuple<int, string, string>> fixedSlotList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<XgiIoModuleSlot> ioSlotList;
    /// <summary>
    /// A separate list of rows from the abstract IoChannelPlan, held apart from ioSlotList and its
    /// per-module channel rows.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> logicalUnboundRows;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Melronor.Export.Abstractions.VendorAddressFinding> findingList;
    /// <summary>
    /// Xml and Sha256 are stored exactly as given; nothing in this type computes one from the other
    /// or checks that they match.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string xmlText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string sha256Hash;
    public string CpuModel {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return cpuModel;
      }
    }

    public string EthernetIp {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return ethernetAddress;
      }
    }

    public int XgtServerPort {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return xgtPort;
      }
    }

    public FSharpList<Tuple<int, string, string>> FixedSlots {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return fixedSlotList;
      }
    }

    public FSharpList<XgiIoModuleSlot> IoSlots {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return ioSlotList;
      }
    }

    public FSharpList<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> LogicalUnbound {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return logicalUnboundRows;
      }
    }

    public FSharpList<Melronor.Export.Abstractions.VendorAddressFinding> Findings {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return findingList;
      }
    }

    public string Xml {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return xmlText;
      }
    }

    public string Sha256 {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return sha256Hash;
      }
    }

    /// <summary>
    /// Stores every argument as given, with no checks, so null or empty lists and strings are
    /// accepted unchanged.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XgiHardwareParam))]
    public XgiHardwareParam(string cpuModel, string ethernetIp, int xgtServerPort, FSharpList<Tuple<int, string, string>> fixedSlots, FSharpList<XgiIoModuleSlot> ioSlots, FSharpList<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> logicalUnbound, FSharpList<Melronor.Export.Abstractions.VendorAddressFinding> findings, string xml, string sha256) {
      this.cpuModel = cpuModel;
      ethernetAddress = ethernetIp;
      xgtPort = xgtServerPort;
      fixedSlotList = fixedSlots;
      ioSlotList = ioSlots;
      logicalUnboundRows = logicalUnbound;
      findingList = findings;
      xmlText = xml;
      sha256Hash = sha256;
    }

    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
          new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<XgiHardwareParam, string>,
          global::Microsoft.FSharp.Core.Unit, string, string, XgiHardwareParam>("%+A")).Invoke(this);
    }

    public int CompareTo(XgiHardwareParam obj) {
      if (obj == null)
        return 1;

      // After the null check, the whole ordering comes from CompareHardwareParams, so every change
      // to the field order belongs there.
      return AddressValidation.XgiRowComparers.CompareHardwareParams(this, obj, null);
    }

    public int CompareTo(object obj) {
      return CompareTo((XgiHardwareParam)obj);
    }

    public int CompareTo(object obj, System.Collections.IComparer comp) {
      // The cast throws InvalidCastException for an argument of any other type, while null returns
      // 1.
      var xgiHardwareParam = (XgiHardwareParam)obj;
      if (xgiHardwareParam == null)
        return 1;

      return AddressValidation.XgiRowComparers.CompareHardwareParamsWith(comp, this, xgiHardwareParam, null);
    }

    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      return AddressValidation.XgiRowComparers.HashHardwareParam(comp, this, null);
    }

    public sealed override int GetHashCode() {
      return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(XgiHardwareParam obj, System.Collections.IEqualityComparer comp) {
      if (obj == null)
        return false;

      // The CPU model and Ethernet address are compared inline by ordinal, case-sensitive string
      // equality and stop the check before the helper is called with comp.
      return string.Equals(cpuModel, obj.cpuModel) && string.Equals(ethernetAddress, obj.ethernetAddress)
        && AddressValidation.XgiRowComparers.EqualHardwareParamsWith(this, obj, comp, null);
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      var xgiHardwareParam = this;
      var xgiHardwareParam2 = obj as XgiHardwareParam;
      return xgiHardwareParam2 != null && xgiHardwareParam.Equals(xgiHardwareParam2, comp);
    }

    public bool Equals(XgiHardwareParam obj) {
      // Unlike the comparer overload, this one has no null check of its own, so a null argument is
      // handled entirely by EqualHardwareParams.
      return AddressValidation.XgiRowComparers.EqualHardwareParams(this, obj, null);
    }

    public sealed override bool Equals(object obj) {
      // Null or an object of any other type gives false here, without reaching the helper.
      var xgiHardwareParam = obj as XgiHardwareParam;
      return xgiHardwareParam != null && Equals(xgiHardwareParam);
    }
  }
}
