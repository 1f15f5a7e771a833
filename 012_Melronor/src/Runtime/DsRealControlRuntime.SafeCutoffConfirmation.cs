/*
 * Provides value equality, hashing and ordering for two tag-only types, RealClockMode and
 * SafeCutoffConfirmationLevel, and for the BoundHardwareInput record, with text rendering done
 * through the F# core printf formatting. SafeCutoffConfirmationLevel holds one shared instance per
 * level, tagged 0 to 6. Every comparison, equality check and hash of the two tag-only types reads
 * only the tag, so levels sort in declaration order, from not applicable up to physical feedback
 * confirmed. BoundHardwareInput is filled once by its constructor and read through properties. It
 * orders by logical path, PLC symbol and slot kind in turn, passes any tie on those keys to
 * CompareHardwareInputFields or CompareHardwareInputFieldsWith, and leaves hashing to
 * HashHardwareInput.
 */
#pragma warning disable 1182
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Melronor.Rt;

namespace Melronor.Runtime
{
  public static partial class DsRealControlRuntime
  {
    public sealed partial class RealClockMode : IEquatable<RealClockMode>, IStructuralEquatable, IComparable<RealClockMode>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// The argument is cast directly, so an object of another type throws InvalidCastException
      /// instead of returning a result, and comp is never consulted. A null argument ranks below
      /// any instance, giving 1. Tags are subtracted, so tag 3 against tag 1 returns 2; callers
      /// should rely only on the sign.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        RealClockMode other = (RealClockMode)obj;
        if (this != null) {
          if ((RealClockMode)obj != null) {
            int tag = _tag;
            int tag2 = other._tag;
            if (tag == tag2) {
              return 0;
            } else
            return tag - tag2;
          } else
          return 1;
        } else
        if ((RealClockMode)obj != null) {
          return -1;
        } else
        return 0;
      }

      /// <summary>
      /// The hash is the tag itself and comp is ignored, so instances that are equal under Equals
      /// always hash the same.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
          return _tag;
        } else
        return 0;
      }

      /// <summary>
      /// Passes the F# generic equality comparer, which the overload ignores, so the result is
      /// simply the tag.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Equality looks only at the tag; a null argument gives false.
      /// </summary>
      public bool Equals(RealClockMode obj, IEqualityComparer comp) {
        if (this != null) {
          if (obj != null) {
            int tag = _tag;
            int tag2 = obj._tag;
            return tag == tag2;
          } else
          return false;
        } else
        return !(obj != null);
      }

      /// <summary>
      /// Uses `as`, so a null argument or one of another type yields false rather than throwing,
      /// unlike CompareTo(object).
      /// </summary>
      public sealed override  bool Equals(object obj) {
        return Equals(obj as RealClockMode);
      }

      /// <summary>
      /// A non-RealClockMode argument returns false before the tag comparison is reached.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        RealClockMode other = obj as RealClockMode;
        if (other != null) {
          return Equals(other, comp);
        } else
        return false;
      }

      public bool Equals(RealClockMode obj) {
        if (this != null) {
          if (obj != null) {
            int tag = _tag;
            int tag2 = obj._tag;
            return tag == tag2;
          } else
          return false;
        } else
        return !(obj != null);
      }
    }

    /// <summary>Confirmation level reached by a safe cutoff attempt, from not applicable up to confirmed physical feedback.</summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class SafeCutoffConfirmationLevel : IEquatable<SafeCutoffConfirmationLevel>, IStructuralEquatable, IComparable<SafeCutoffConfirmationLevel>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Level number from 0 to 6; the only state read by equality, hashing, ordering and the Is*
      /// properties.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// One shared instance per level, seven in all. The constructor is internal, so code outside
      /// the assembly obtains levels only through these static properties.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly SafeCutoffConfirmationLevel _unique_CutoffNotApplicable = new SafeCutoffConfirmationLevel(0);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly SafeCutoffConfirmationLevel _unique_CutoffWriteFailed = new SafeCutoffConfirmationLevel(1);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly SafeCutoffConfirmationLevel _unique_CutoffWriteAckOnly = new SafeCutoffConfirmationLevel(2);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly SafeCutoffConfirmationLevel _unique_CutoffReadbackCommLossUnknown = new SafeCutoffConfirmationLevel(3);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly SafeCutoffConfirmationLevel _unique_CutoffReadbackValueMismatch = new SafeCutoffConfirmationLevel(4);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly SafeCutoffConfirmationLevel _unique_CutoffRegisterReadbackConfirmed = new SafeCutoffConfirmationLevel(5);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly SafeCutoffConfirmationLevel _unique_CutoffPhysicalFeedbackConfirmed = new SafeCutoffConfirmationLevel(6);

      /// <summary>
      /// Stores the tag with no range check; a tag outside 0 to 6 would satisfy none of the Is*
      /// properties.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SafeCutoffConfirmationLevel))]
      [DebuggerNonUserCode]
      internal SafeCutoffConfirmationLevel(int _tag) {
        this._tag = _tag;
      }

      public static SafeCutoffConfirmationLevel CutoffNotApplicable {
        [DebuggerNonUserCode]
        get {
          return _unique_CutoffNotApplicable;
        }
      }

      /// <summary>
      /// Each Is* property tests Tag rather than reference identity, so it holds for any instance
      /// carrying that number.
      /// </summary>
      public bool IsCutoffNotApplicable {
        [DebuggerNonUserCode]
        get {
          return Tag == 0;
        }
      }

      public static SafeCutoffConfirmationLevel CutoffWriteFailed {
        [DebuggerNonUserCode]
        get {
          return _unique_CutoffWriteFailed;
        }
      }

      public bool IsCutoffWriteFailed {
        [DebuggerNonUserCode]
        get {
          return Tag == 1;
        }
      }

      public static SafeCutoffConfirmationLevel CutoffWriteAckOnly {
        [DebuggerNonUserCode]
        get {
          return _unique_CutoffWriteAckOnly;
        }
      }

      public bool IsCutoffWriteAckOnly {
        [DebuggerNonUserCode]
        get {
          return Tag == 2;
        }
      }

      public static SafeCutoffConfirmationLevel CutoffReadbackCommLossUnknown {
        [DebuggerNonUserCode]
        get {
          return _unique_CutoffReadbackCommLossUnknown;
        }
      }

      public bool IsCutoffReadbackCommLossUnknown {
        [DebuggerNonUserCode]
        get {
          return Tag == 3;
        }
      }

      public static SafeCutoffConfirmationLevel CutoffReadbackValueMismatch {
        [DebuggerNonUserCode]
        get {
          return _unique_CutoffReadbackValueMismatch;
        }
      }

      public bool IsCutoffReadbackValueMismatch {
        [DebuggerNonUserCode]
        get {
          return Tag == 4;
        }
      }

      public static SafeCutoffConfirmationLevel CutoffRegisterReadbackConfirmed {
        [DebuggerNonUserCode]
        get {
          return _unique_CutoffRegisterReadbackConfirmed;
        }
      }

      public bool IsCutoffRegisterReadbackConfirmed {
        [DebuggerNonUserCode]
        get {
          return Tag == 5;
        }
      }

      public static SafeCutoffConfirmationLevel CutoffPhysicalFeedbackConfirmed {
        [DebuggerNonUserCode]
        get {
          return _unique_CutoffPhysicalFeedbackConfirmed;
        }
      }

      public bool IsCutoffPhysicalFeedbackConfirmed {
        [DebuggerNonUserCode]
        get {
          return Tag == 6;
        }
      }

      /// <summary>
      /// Exposes the level number that the Is* properties and comparisons depend on.
      /// </summary>
      [DebuggerNonUserCode]
      public int Tag {
        get {
          return _tag;
        }
      }

      /// <summary>
      /// Text shown by the DebuggerDisplay attribute, produced with the F# "%+0.8A" structured
      /// format.
      /// </summary>
      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SafeCutoffConfirmationLevel, string>>(new PrintfFormat<FSharpFunc<SafeCutoffConfirmationLevel, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      /// <summary>
      /// Renders the level with F# structured "%+A" printing.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SafeCutoffConfirmationLevel, string>>(new PrintfFormat<FSharpFunc<SafeCutoffConfirmationLevel, string>, Unit, string, string, SafeCutoffConfirmationLevel>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by tag difference. CutoffWriteAckOnly (2) against CutoffRegisterReadbackConfirmed
      /// (5) gives -3, so a weaker confirmation sorts before a stronger one. Two nulls compare as
      /// 0.
      /// </summary>
      public int CompareTo(SafeCutoffConfirmationLevel obj) {
        if (this != null) {
          if (obj != null) {
            int tag = _tag;
            int tag2 = obj._tag;
            if (tag == tag2) {
              return 0;
            } else
            return tag - tag2;
          } else
          return 1;
        } else
        if (obj != null) {
          return -1;
        } else
        return 0;
      }

      /// <summary>
      /// The cast throws for a wrong type; a null argument stays null and yields 1.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((SafeCutoffConfirmationLevel)obj);
      }

      /// <summary>
      /// Same tag ordering as the typed overload; comp is unused.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        SafeCutoffConfirmationLevel other = (SafeCutoffConfirmationLevel)obj;
        if (this != null) {
          if ((SafeCutoffConfirmationLevel)obj != null) {
            int tag = _tag;
            int tag2 = other._tag;
            if (tag == tag2) {
              return 0;
            } else
            return tag - tag2;
          } else
          return 1;
        } else
        if ((SafeCutoffConfirmationLevel)obj != null) {
          return -1;
        } else
        return 0;
      }

      /// <summary>
      /// The tag is the hash; comp is ignored.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
          return _tag;
        } else
        return 0;
      }

      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public bool Equals(SafeCutoffConfirmationLevel obj, IEqualityComparer comp) {
        if (this != null) {
          if (obj != null) {
            int tag = _tag;
            int tag2 = obj._tag;
            return tag == tag2;
          } else
          return false;
        } else
        return !(obj != null);
      }

      /// <summary>
      /// Any non-level argument, including null, gives false.
      /// </summary>
      public sealed override  bool Equals(object obj) {
        return Equals(obj as SafeCutoffConfirmationLevel);
      }

      public bool Equals(object obj, IEqualityComparer comp) {
        SafeCutoffConfirmationLevel other = obj as SafeCutoffConfirmationLevel;
        if (other != null) {
          return Equals(other, comp);
        } else
        return false;
      }

      /// <summary>
      /// Compares tags only; a null argument returns false.
      /// </summary>
      public bool Equals(SafeCutoffConfirmationLevel obj) {
        if (this != null) {
          if (obj != null) {
            int tag = _tag;
            int tag2 = obj._tag;
            return tag == tag2;
          } else
          return false;
        } else
        return !(obj != null);
      }
    }

    /// <summary>Hardware input binding of a logical path and PLC symbol to a runtime slot and a resolved XGT address.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class BoundHardwareInput : IEquatable<BoundHardwareInput>, IStructuralEquatable, IComparable<BoundHardwareInput>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Each property returns the internal field of the same name with a 2 or Value suffix.
      /// </summary>
      public string LogicalPath {
        [DebuggerNonUserCode]
        get {
          return LogicalPath2;
        }
      }

      public string PlcSymbol {
        [DebuggerNonUserCode]
        get {
          return PlcSymbol2;
        }
      }

      public RtHils.RtSlotKind SlotKind {
        [DebuggerNonUserCode]
        get {
          return SlotKind2;
        }
      }

      public int SlotIndex {
        [DebuggerNonUserCode]
        get {
          return SlotIndex2;
        }
      }

      public int WireTypeIndex {
        [DebuggerNonUserCode]
        get {
          return WireTypeIndex2;
        }
      }

      public int ValidBitIndex {
        [DebuggerNonUserCode]
        get {
          return ValidBitIndex2;
        }
      }

      public XgtFieldbus.XgtResolvedAddress Address {
        [DebuggerNonUserCode]
        get {
          return AddressValue;
        }
      }

      /// <summary>
      /// These backing fields are internal and not readonly, so code in the same assembly could
      /// reassign them after construction. Doing so changes the ordering and hash of an instance
      /// already stored in a sorted or hashed collection.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string LogicalPath2;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string PlcSymbol2;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RtHils.RtSlotKind SlotKind2;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int SlotIndex2;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int WireTypeIndex2;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int ValidBitIndex2;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal XgtFieldbus.XgtResolvedAddress AddressValue;

      /// <summary>
      /// Stores every argument as given with no checks; null strings are accepted and sort before
      /// any non-null string under ordinal comparison.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BoundHardwareInput))]
      public BoundHardwareInput(string logicalPath, string plcSymbol, RtHils.RtSlotKind slotKind, int slotIndex, int wireTypeIndex, int validBitIndex, XgtFieldbus.XgtResolvedAddress address) {
        LogicalPath2 = logicalPath;
        PlcSymbol2 = plcSymbol;
        SlotKind2 = slotKind;
        SlotIndex2 = slotIndex;
        WireTypeIndex2 = wireTypeIndex;
        ValidBitIndex2 = validBitIndex;
        AddressValue = address;
      }

      /// <summary>
      /// Renders all fields with F# structured "%+A" printing.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BoundHardwareInput, string>>(new PrintfFormat<FSharpFunc<BoundHardwareInput, string>, Unit, string, string, BoundHardwareInput>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Lexicographic order: LogicalPath, then PlcSymbol, then SlotKind, and the first non-zero
      /// result wins. Ordinal comparison is culture-independent, so "B" sorts before "a". Only a
      /// tie on all three keys reaches CompareHardwareInputFields.
      /// </summary>
      public int CompareTo(BoundHardwareInput obj) {
        if (this != null) {
          if (obj != null) {
            int num;
            // CompareOrdinal may return any magnitude, not just ±1; null sorts below non-null, and
            // two nulls compare equal.
            num = string.CompareOrdinal(LogicalPath2, obj.LogicalPath2);
            if (num < 0) {
              return num;
            } else if (num > 0) {
              return num;
            }
            int num2 = string.CompareOrdinal(PlcSymbol2, obj.PlcSymbol2);
            if (num2 < 0) {
              return num2;
            } else if (num2 > 0) {
              return num2;
            }
            int num3;
            RtHils.RtSlotKind tag = SlotKind2;
            RtHils.RtSlotKind tag2 = obj.SlotKind2;
            // Yields -1, 0 or 1 without subtraction. Kinds 3 and 1 give 1 - 0 = 1. Because of the
            // unsigned cast, a negative underlying value would sort above all non-negative ones.
            num3 = ((uint)tag > (uint)tag2 ? 1 : 0) - ((uint)tag < (uint)tag2 ? 1 : 0);
            if (num3 < 0) {
              return num3;
            } else if (num3 > 0) {
              return num3;
            }
            // All three leading keys are equal, so the remaining fields decide the order.
            return CompareHardwareInputFields(this, obj, null);
          }
          return 1;
        }
        if (obj != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// The cast throws for a wrong type; null yields 1.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((BoundHardwareInput)obj);
      }

      /// <summary>
      /// Uses the same key order as CompareTo(BoundHardwareInput). comp is not used for the three
      /// leading keys and is passed only to CompareHardwareInputFieldsWith for the fields after
      /// them.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        BoundHardwareInput other = (BoundHardwareInput)obj;
        if (this != null) {
          if ((BoundHardwareInput)obj != null) {
            int num = string.CompareOrdinal(LogicalPath2, other.LogicalPath2);
            if (num < 0) {
              return num;
            } else if (num > 0) {
              return num;
            }
            int num2 = string.CompareOrdinal(PlcSymbol2, other.PlcSymbol2);
            if (num2 < 0) {
              return num2;
            } else if (num2 > 0) {
              return num2;
            }
            int num3;
            RtHils.RtSlotKind tag = SlotKind2;
            RtHils.RtSlotKind tag2 = other.SlotKind2;
            num3 = ((uint)tag > (uint)tag2 ? 1 : 0) - ((uint)tag < (uint)tag2 ? 1 : 0);
            if (num3 < 0) {
              return num3;
            } else if (num3 > 0) {
              return num3;
            }
            return CompareHardwareInputFieldsWith(comp, this, other, null);
          }
          return 1;
        }
        if ((BoundHardwareInput)obj != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// The hash comes entirely from HashHardwareInput, which receives comp.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
          return HashHardwareInput(comp, this, null);
        }
        return 0;
      }

      /// <summary>
      /// Hashes with the F# generic equality comparer.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
    }
  }
}
