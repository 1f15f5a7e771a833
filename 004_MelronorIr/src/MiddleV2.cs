/*
 * Defines a four-case polarity value and two immutable records: one holds two unit strings with a
 * scale and an offset, the other holds a writer's identifiers, an optional call id, a value
 * expression text and optional release and safe values. Each type derives equality, hashing and
 * ordering from its fields through FSharp.Core helpers, so instances behave as values in
 * dictionaries, sets and sorts. Both records compare their first string field ordinally and only
 * then compare the remaining fields as a tuple. The polarity value compares by its integer tag.
 * The only shared state is the four cached polarity instances.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Union-shaped polarity with four cases and no payload, so one cached instance per case is enough
/// and the integer tag alone decides equality, hashing and ordering.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class ContactPolarityV2 : IEquatable<ContactPolarityV2>, IStructuralEquatable, IComparable<ContactPolarityV2>, IComparable, IStructuralComparable
{
  /// <summary>
  /// Case discriminator: the cached instances use 0 for NO, 1 for NC, 2 for Rise and 3 for Fall,
  /// and every comparison and hash below reads only this field.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int _tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly ContactPolarityV2 _unique_PolarityNO = new ContactPolarityV2(0);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly ContactPolarityV2 _unique_PolarityNC = new ContactPolarityV2(1);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly ContactPolarityV2 _unique_PolarityRise = new ContactPolarityV2(2);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly ContactPolarityV2 _unique_PolarityFall = new ContactPolarityV2(3);
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (ContactPolarityV2))]
  [DebuggerNonUserCode]
  internal ContactPolarityV2(int _tag) => this._tag = _tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public static ContactPolarityV2 PolarityNO
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerNonUserCode] get => ContactPolarityV2._unique_PolarityNO;
  }

  /// <summary>
  /// Tests the tag, not the reference, so an instance built with tag 0 through the internal
  /// constructor also counts as NO.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsPolarityNO => this.Tag == 0;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public static ContactPolarityV2 PolarityNC
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCode] get => ContactPolarityV2._unique_PolarityNC;
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsPolarityNC => this.Tag == 1;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public static ContactPolarityV2 PolarityRise
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    [DebuggerNonUserCode] get => ContactPolarityV2._unique_PolarityRise;
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsPolarityRise => this.Tag == 2;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public static ContactPolarityV2 PolarityFall
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    [DebuggerNonUserCode] get => ContactPolarityV2._unique_PolarityFall;
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsPolarityFall => this.Tag == 3;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public int Tag
  {
    [DebuggerNonUserCode] get => this._tag;
  }

  /// <summary>
  /// Backs the DebuggerDisplay attribute above, using F# structured formatting with the "%+0.8A"
  /// pattern so the debugger shows the case name.
  /// </summary>
  [SpecialName]
  [DebuggerNonUserCode]
  internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ContactPolarityV2, string>>((PrintfFormat<FSharpFunc<ContactPolarityV2, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<ContactPolarityV2, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

  /// <summary>
  /// Prints the case name with F# "%+A" formatting, for example PolarityRise.
  /// </summary>
  public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ContactPolarityV2, string>>((PrintfFormat<FSharpFunc<ContactPolarityV2, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<ContactPolarityV2, string>, Unit, string, string, ContactPolarityV2>("%+A")).Invoke(this);

  /// <summary>
  /// Orders by tag, giving NO &lt; NC &lt; Rise &lt; Fall, and returns the raw tag difference: NO
  /// against Fall gives 0 - 3 = -3. Callers should test only the sign. A non-null instance against
  /// null returns 1.
  /// </summary>
  public int CompareTo(ContactPolarityV2 obj)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        int tag1 = this._tag;
        int tag2 = obj._tag;
        return tag1 == tag2 ? 0 : tag1 - tag2;
      }
      return 1;
    }
    return obj != null ? -1 : 0;
  }

  /// <summary>
  /// The cast throws InvalidCastException for an argument of another type, while null passes the
  /// cast and yields 1 from the typed overload.
  /// </summary>
  public int CompareTo(object obj) => this.CompareTo((ContactPolarityV2) obj);

  /// <summary>
  /// The supplied comparer is not consulted because tags are plain integers, so the result matches
  /// the typed CompareTo.
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    ContactPolarityV2 contactPolarityV2 = (ContactPolarityV2) obj;
    if ((object) this != null)
    {
      if ((ContactPolarityV2) obj != null)
      {
        int tag1 = this._tag;
        int tag2 = contactPolarityV2._tag;
        return tag1 == tag2 ? 0 : tag1 - tag2;
      }
      return 1;
    }
    return (ContactPolarityV2) obj != null ? -1 : 0;
  }

  /// <summary>
  /// Hash is the tag itself, so NC hashes to 1. This stays consistent with Equals, which also
  /// compares only tags.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) => (object) this == null ? 0 : this._tag;

  public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  /// <summary>
  /// Equal exactly when both tags match, and the comparer is ignored. A non-null receiver with a
  /// null argument falls through to false.
  /// </summary>
  public bool Equals(ContactPolarityV2 obj, IEqualityComparer comp)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        int tag1 = this._tag;
        int tag2 = obj._tag;
        return tag1 == tag2;
      }
    }
    else if (obj == null)
      return true;
    return false;
  }

  /// <summary>
  /// Returns false for null or for any object that is not a ContactPolarityV2 instead of throwing.
  /// </summary>
  public bool Equals(object obj, IEqualityComparer comp)
  {
    return (object) (obj as ContactPolarityV2) != null && this.Equals((ContactPolarityV2) obj, comp);
  }

  public bool Equals(ContactPolarityV2 obj)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        int tag1 = this._tag;
        int tag2 = obj._tag;
        return tag1 == tag2;
      }
    }
    else if (obj == null)
      return true;
    return false;
  }

  /// <summary>
  /// Uses a type test instead of a cast, so a foreign type or null yields false.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    return (object) (obj as ContactPolarityV2) != null && this.Equals(obj as ContactPolarityV2);
  }
}

/// <summary>
/// Record pairing a logical unit name with a wire unit name plus a float scale and offset.
/// Equality, hashing and ordering use all four fields.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class UnitTransformV2 : IEquatable<UnitTransformV2>, IStructuralEquatable, IComparable<UnitTransformV2>, IComparable, IStructuralComparable
{
  /// <summary>
  /// The fields are not readonly, but the shown code assigns them only in the constructor.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string logicalUnit;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string wireUnit;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal float scale;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal float offset;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  [DebuggerNonUserCode]
  public string LogicalUnit => this.logicalUnit;

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  [DebuggerNonUserCode]
  public string WireUnit => this.wireUnit;

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  [DebuggerNonUserCode]
  public float Scale => this.scale;

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  [DebuggerNonUserCode]
  public float Offset => this.offset;

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (UnitTransformV2))]
  public UnitTransformV2(string logicalUnit, string wireUnit, float scale, float offset)
  {
    this.logicalUnit = logicalUnit;
    this.wireUnit = wireUnit;
    this.scale = scale;
    this.offset = offset;
  }

  public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<UnitTransformV2, string>>((PrintfFormat<FSharpFunc<UnitTransformV2, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<UnitTransformV2, string>, Unit, string, string, UnitTransformV2>("%+A")).Invoke(this);

  /// <summary>
  /// Orders first by logicalUnit with ordinal char codes, so "A" sorts before "a" (65 &lt; 97)
  /// without looking further. On a tie it compares (wireUnit, scale, offset) as a tuple, item by
  /// item in that order.
  /// </summary>
  public int CompareTo(UnitTransformV2 obj)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        // The default F# generic comparer is used here. The IComparer overload below passes the
        // caller's comparer into the tuple comparison instead.
        IComparer instance = (IComparer) LanguagePrimitives.GenericComparer;
        int num = string.CompareOrdinal(this.logicalUnit, obj.logicalUnit);
        return num < 0 ? num : num > 0 ? num : ((IStructuralComparable) new Tuple<string, float, float>(this.wireUnit, this.scale, this.offset)).CompareTo((object) new Tuple<string, float, float>(obj.wireUnit, obj.scale, obj.offset), instance);
      }
      return 1;
    }
    return obj != null ? -1 : 0;
  }

  public int CompareTo(object obj) => this.CompareTo((UnitTransformV2) obj);

  public int CompareTo(object obj, IComparer comp)
  {
    UnitTransformV2 other = (UnitTransformV2) obj;
    if ((object) this != null)
    {
      if ((UnitTransformV2) obj != null)
      {
        // Same ordering as the typed overload, but the tuple part uses comp. The logicalUnit step
        // stays ordinal whatever comp is.
        int num = string.CompareOrdinal(this.logicalUnit, other.logicalUnit);
        return num < 0 ? num : num > 0 ? num : ((IStructuralComparable) new Tuple<string, float, float>(this.wireUnit, this.scale, this.offset)).CompareTo((object) new Tuple<string, float, float>(other.wireUnit, other.scale, other.offset), comp);
      }
      return 1;
    }
    return (UnitTransformV2) obj != null ? -1 : 0;
  }

  /// <summary>
  /// Mixes the fields in reverse order (offset, scale, wireUnit, logicalUnit). Each step adds a
  /// fixed constant and the field hash to num shifted left 6 plus num shifted right 2, so the same
  /// values in different fields hash differently. Starting from num = 0, the first step gives the
  /// constant plus the offset hash.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp)
  {
    if ((object) this != null)
    {
      int num = 0;
      // Arithmetic runs unchecked by default, so overflow wraps around instead of throwing.
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<float>(comp, this.offset) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<float>(comp, this.scale) + ((num << 6) + (num >> 2)));
      string str = this.wireUnit;
      // String hashes come from string.GetHashCode, not from comp. A null string contributes 0.
      num = -1640531527 + ((str != null ? str.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      str = this.logicalUnit;
      num = -1640531527 + ((str != null ? str.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
      return num;
    }
    return 0;
  }

  public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  /// <summary>
  /// Compares floats with ==, so a NaN scale or offset never equals anything here, while 0f and -0f
  /// compare equal. Strings are compared ordinally by string.Equals.
  /// </summary>
  public bool Equals(UnitTransformV2 obj, IEqualityComparer comp)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        if (string.Equals(this.logicalUnit, obj.logicalUnit))
        {
          if (string.Equals(this.wireUnit, obj.wireUnit))
            return this.scale == obj.scale && this.offset == obj.offset;
        }
        return false;
      }
    }
    else if (obj == null)
      return true;
    return false;
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    return (object) (obj as UnitTransformV2) != null && this.Equals((UnitTransformV2) obj, comp);
  }

  /// <summary>
  /// Unlike the comparer overload, this one treats NaN as equal to NaN. Two transforms with NaN
  /// scales are equal here but unequal through Equals(obj, comp).
  /// </summary>
  public bool Equals(UnitTransformV2 obj)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        if (string.Equals(this.logicalUnit, obj.logicalUnit))
        {
          if (string.Equals(this.wireUnit, obj.wireUnit))
          {
            float leftScale = this.scale;
            float rightScale = obj.scale;
            // A check is made only once both unit strings match. If either the scale test or the
            // offset test fails, control falls to the final false.
            if (leftScale == rightScale || float.IsNaN(leftScale) && float.IsNaN(rightScale))
            {
              float leftOffset = this.offset;
              float rightOffset = obj.offset;
              return leftOffset == rightOffset || float.IsNaN(leftOffset) && float.IsNaN(rightOffset);
            }
          }
        }
        return false;
      }
    }
    else if (obj == null)
      return true;
    return false;
  }

  /// <summary>
  /// Returns false for null or a foreign type, then defers to the NaN-tolerant typed Equals.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    return (object) (obj as UnitTransformV2) != null && this.Equals((UnitTransformV2) obj);
  }
}

/// <summary>
/// Record describing one writer: two work identifier strings, an optional call id, the text of a
/// value expression and optional release and safe values. Ordering, hashing and equality cover all
/// six fields.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class IoChannelWriterSpecV2 : IEquatable<IoChannelWriterSpecV2>, IStructuralEquatable, IComparable<IoChannelWriterSpecV2>, IComparable, IStructuralComparable
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string writerWorkId;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string writerWorkUid;
  /// <summary>
  /// FSharpOption represents None as null, so the generic helpers used below, not direct member
  /// calls, compare and hash these option fields.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<string> callIdOpt;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string valueExprText;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<ScalarValue> releaseValueOpt;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<ScalarValue> safeValueOpt;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  [DebuggerNonUserCode]
  public string WriterWorkId => this.writerWorkId;

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  [DebuggerNonUserCode]
  public string WriterWorkUid => this.writerWorkUid;

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  [DebuggerNonUserCode]
  public FSharpOption<string> CallIdOpt => this.callIdOpt;

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  [DebuggerNonUserCode]
  public string ValueExprText => this.valueExprText;

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  [DebuggerNonUserCode]
  public FSharpOption<ScalarValue> ReleaseValueOpt => this.releaseValueOpt;

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  [DebuggerNonUserCode]
  public FSharpOption<ScalarValue> SafeValueOpt => this.safeValueOpt;

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (IoChannelWriterSpecV2))]
  public IoChannelWriterSpecV2(
    string writerWorkId,
    string writerWorkUid,
    FSharpOption<string> callIdOpt,
    string valueExprText,
    FSharpOption<ScalarValue> releaseValueOpt,
    FSharpOption<ScalarValue> safeValueOpt)
  {
    this.writerWorkId = writerWorkId;
    this.writerWorkUid = writerWorkUid;
    this.callIdOpt = callIdOpt;
    this.valueExprText = valueExprText;
    this.releaseValueOpt = releaseValueOpt;
    this.safeValueOpt = safeValueOpt;
  }

  public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoChannelWriterSpecV2, string>>((PrintfFormat<FSharpFunc<IoChannelWriterSpecV2, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<IoChannelWriterSpecV2, string>, Unit, string, string, IoChannelWriterSpecV2>("%+A")).Invoke(this);

  /// <summary>
  /// Orders by writerWorkId ordinally first, so "B" precedes "a". Only on a tie does it build two
  /// five-item tuples of the remaining fields and compare them left to right with the F# generic
  /// comparer, under which None sorts before any Some.
  /// </summary>
  public int CompareTo(IoChannelWriterSpecV2 obj)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        IComparer instance = (IComparer) LanguagePrimitives.GenericComparer;
        int num = string.CompareOrdinal(this.writerWorkId, obj.writerWorkId);
        return num < 0 ? num : num > 0 ? num : ((IStructuralComparable) new Tuple<string, FSharpOption<string>, string, FSharpOption<ScalarValue>, FSharpOption<ScalarValue>>(this.writerWorkUid, this.callIdOpt, this.valueExprText, this.releaseValueOpt, this.safeValueOpt)).CompareTo((object) new Tuple<string, FSharpOption<string>, string, FSharpOption<ScalarValue>, FSharpOption<ScalarValue>>(obj.writerWorkUid, obj.callIdOpt, obj.valueExprText, obj.releaseValueOpt, obj.safeValueOpt), instance);
      }
      return 1;
    }
    return obj != null ? -1 : 0;
  }

  public int CompareTo(object obj) => this.CompareTo((IoChannelWriterSpecV2) obj);

  /// <summary>
  /// Same field order as the typed overload, with the caller's comparer used only for the tuple of
  /// the remaining five fields.
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    IoChannelWriterSpecV2 other = (IoChannelWriterSpecV2) obj;
    if ((object) this != null)
    {
      if ((IoChannelWriterSpecV2) obj != null)
      {
        int num = string.CompareOrdinal(this.writerWorkId, other.writerWorkId);
        return num < 0 ? num : num > 0 ? num : ((IStructuralComparable) new Tuple<string, FSharpOption<string>, string, FSharpOption<ScalarValue>, FSharpOption<ScalarValue>>(this.writerWorkUid, this.callIdOpt, this.valueExprText, this.releaseValueOpt, this.safeValueOpt)).CompareTo((object) new Tuple<string, FSharpOption<string>, string, FSharpOption<ScalarValue>, FSharpOption<ScalarValue>>(other.writerWorkUid, other.callIdOpt, other.valueExprText, other.releaseValueOpt, other.safeValueOpt), comp);
      }
      return 1;
    }
    return (IoChannelWriterSpecV2) obj != null ? -1 : 0;
  }

  /// <summary>
  /// Hashes the tuple of all six fields with comp, which keeps the hash consistent with both Equals
  /// overloads since they test the same fields.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp)
  {
    return (object) this != null ? ((IStructuralEquatable) new Tuple<string, string, FSharpOption<string>, string, FSharpOption<ScalarValue>, FSharpOption<ScalarValue>>(this.writerWorkId, this.writerWorkUid, this.callIdOpt, this.valueExprText, this.releaseValueOpt, this.safeValueOpt)).GetHashCode(comp) : 0;
  }

  public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  /// <summary>
  /// Checks fields in declaration order and stops at the first mismatch. Strings use ordinal
  /// string.Equals, and the option fields go through comp-aware generic equality.
  /// </summary>
  public bool Equals(IoChannelWriterSpecV2 obj, IEqualityComparer comp)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        if (string.Equals(this.writerWorkId, obj.writerWorkId))
        {
          if (string.Equals(this.writerWorkUid, obj.writerWorkUid))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.callIdOpt, obj.callIdOpt))
            {
              if (string.Equals(this.valueExprText, obj.valueExprText))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, this.releaseValueOpt, obj.releaseValueOpt))
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, this.safeValueOpt, obj.safeValueOpt);
              }
            }
          }
        }
        return false;
      }
    }
    else if (obj == null)
      return true;
    return false;
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    return (object) (obj as IoChannelWriterSpecV2) != null && this.Equals((IoChannelWriterSpecV2) obj, comp);
  }

  /// <summary>
  /// Same field order, but the option fields use F# ER equality, which treats NaN as equal to
  /// itself wherever float values are compared inside them.
  /// </summary>
  public bool Equals(IoChannelWriterSpecV2 obj)
  {
    if ((object) this != null)
    {
      if (obj != null)
      {
        if (string.Equals(this.writerWorkId, obj.writerWorkId))
        {
          if (string.Equals(this.writerWorkUid, obj.writerWorkUid))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.callIdOpt, obj.callIdOpt))
            {
              if (string.Equals(this.valueExprText, obj.valueExprText))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<ScalarValue>>(this.releaseValueOpt, obj.releaseValueOpt))
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<ScalarValue>>(this.safeValueOpt, obj.safeValueOpt);
              }
            }
          }
        }
        return false;
      }
    }
    else if (obj == null)
      return true;
    return false;
  }

  /// <summary>
  /// Yields false for null or a foreign type, then applies the ER-based typed Equals.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    return (object) (obj as IoChannelWriterSpecV2) != null && this.Equals((IoChannelWriterSpecV2) obj);
  }
}
