/*
 * Represents a scalar as a tagged union of seven cases: boolean, 32-bit integer, single- and
 * double-precision real, string, and two payload-free markers for unmeasured and not-applicable
 * values. Each payload case is a nested subclass that passes its fixed tag to the base
 * constructor, and the marker cases are shared singletons. Callers build values through the New*
 * factories or the two static properties, then branch on Tag or the Is* properties before casting
 * to read Item. Equality, hashing and ordering first compare tags and then hand same-case
 * comparison to ScalarValueStructural. Display text comes from FSharp.Core's structured "%A"
 * formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Melronor.Core;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Ir;

[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMappingAttribute(SourceConstructFlags.SumType)]
public class ScalarValue : IEquatable<ScalarValue>, IStructuralEquatable, IComparable<ScalarValue>, IComparable, IStructuralComparable {
  /// <summary>
  /// Case discriminator fixed at construction; every comparison, equality check and Is* property
  /// reads it, so it must match the Tags constant of the subclass that set it.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int _tag;
  /// <summary>
  /// The two payload-free cases are created once here and handed out by the static properties, so
  /// every UnmeasuredValue reference points to the same object, and likewise for
  /// NotApplicableValue.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly ScalarValue _unique_UnmeasuredValue = new ScalarValue(5);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly ScalarValue _unique_NotApplicableValue = new ScalarValue(6);
  /// <summary>
  /// Only code in this assembly can call this constructor; each case subclass calls it with its own
  /// tag, and the singleton fields use tags 5 and 6. The DynamicDependency attribute keeps the
  /// listed members of this type when the app is trimmed, so reflection-based formatting can still
  /// find them.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
  [DebuggerNonUserCode]
  internal ScalarValue(int _tag) {
    this._tag = _tag;
  }

  /// <summary>
  /// Allocates a new BooleanValue on every call; two results with the same flag are different
  /// objects but compare equal through Equals.
  /// </summary>
  [CompilationMappingAttribute(SourceConstructFlags.UnionCase, 0), DebuggerNonUserCode]
  public static ScalarValue NewBooleanValue(bool item) {
    return new BooleanValue(item);
  }

  /// <summary>
  /// Each Is* property is a plain tag test, so it costs nothing and never casts; a caller reads
  /// Item only after the matching test succeeds.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsBooleanValue {
    [DebuggerNonUserCode]
    get { return this.Tag == 0; }
  }

  [CompilationMappingAttribute(SourceConstructFlags.UnionCase, 1), DebuggerNonUserCode]
  public static ScalarValue NewIntegerValue(int item) {
    return new IntegerValue(item);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsIntegerValue {
    [DebuggerNonUserCode]
    get { return this.Tag == 1; }
  }

  [CompilationMappingAttribute(SourceConstructFlags.UnionCase, 2), DebuggerNonUserCode]
  public static ScalarValue NewRealValue(float item) {
    return new RealValue(item);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsRealValue {
    [DebuggerNonUserCode]
    get { return this.Tag == 2; }
  }

  [CompilationMappingAttribute(SourceConstructFlags.UnionCase, 3), DebuggerNonUserCode]
  public static ScalarValue NewLRealValue(double item) {
    return new LRealValue(item);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsLRealValue {
    [DebuggerNonUserCode]
    get { return this.Tag == 3; }
  }

  [CompilationMappingAttribute(SourceConstructFlags.UnionCase, 4), DebuggerNonUserCode]
  public static ScalarValue NewStringValue(string item) {
    return new StringValue(item);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsStringValue {
    [DebuggerNonUserCode]
    get { return this.Tag == 4; }
  }

  /// <summary>
  /// Returns the shared instance rather than allocating, so reference comparison with this property
  /// also identifies the case.
  /// </summary>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static ScalarValue UnmeasuredValue {
    [DebuggerNonUserCode, CompilationMappingAttribute(SourceConstructFlags.UnionCase, 5)]
    get { return ScalarValue._unique_UnmeasuredValue; }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsUnmeasuredValue {
    [DebuggerNonUserCode]
    get { return this.Tag == 5; }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static ScalarValue NotApplicableValue {
    [DebuggerNonUserCode, CompilationMappingAttribute(SourceConstructFlags.UnionCase, 6)]
    get { return ScalarValue._unique_NotApplicableValue; }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsNotApplicableValue {
    [DebuggerNonUserCode]
    get { return this.Tag == 6; }
  }

  /// <summary>
  /// Public copies of the tag numbers, so callers can switch on Tag. They must stay in step with
  /// the numbers passed to base(...) in each subclass, the Is* properties and the switch in Equals.
  /// </summary>
  public static class Tags {
    public const int BooleanValue = 0;
    public const int IntegerValue = 1;
    public const int RealValue = 2;
    public const int LRealValue = 3;
    public const int StringValue = 4;
    public const int UnmeasuredValue = 5;
    public const int NotApplicableValue = 6;
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public int Tag {
    [DebuggerNonUserCode]
    get { return this._tag; }
  }

  /// <summary>
  /// Used by the DebuggerDisplay attribute; "%+0.8A" prints the case name and payload, and the
  /// precision part shortens how much of the structure is shown in the debugger.
  /// </summary>
  [SpecialName, DebuggerNonUserCode]
  internal object __DebugDisplay() {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScalarValue, string>>(new PrintfFormat<FSharpFunc<ScalarValue, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  /// <summary>
  /// Produces the same structured "%A" text as the debugger view, e.g. an IntegerValue holding 5
  /// prints with its case name and the 5.
  /// </summary>
  public override string ToString() {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScalarValue, string>>(new PrintfFormat<FSharpFunc<ScalarValue, string>, Unit, string, string, ScalarValue>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders first by case and then by payload. Payloads are compared only when both tags match,
  /// through ScalarValueStructural, so values of different kinds never have their payloads
  /// compared.
  /// </summary>
  public int CompareTo(ScalarValue obj) {
    if (this != null) {
      if (obj != null) {
        int num = this._tag;
        int num2 = obj._tag;
        if (num == num2) {
          return ScalarValueStructural.CompareSameCase(this, obj, null);
        }

        // The tag difference sets the sign, e.g. IntegerValue (1) against StringValue (4) gives 1
        // - 4 = -3, so every integer sorts before every string whatever the payloads.
        return num - num2;
      }

      // A non-null value sorts after null.
      return 1;
    } else if (obj != null) {
      return -1;
    }

    return 0;
  }

  /// <summary>
  /// The direct cast throws InvalidCastException when obj is some other type; null casts through
  /// and sorts below this value.
  /// </summary>
  public int CompareTo(object obj) {
    return this.CompareTo((ScalarValue)obj);
  }

  /// <summary>
  /// Same ordering rule as the typed overload, except that same-case payloads are compared with the
  /// supplied comparer.
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
    ScalarValue scalarValue = (ScalarValue)obj;
    if (this != null) {
      if ((ScalarValue)obj != null) {
        int num = this._tag;
        int num2 = scalarValue._tag;
        if (num == num2) {
          return ScalarValueStructural.CompareSameCaseWith(comp, this, scalarValue, null);
        }

        return num - num2;
      }

      return 1;
    } else if ((ScalarValue)obj != null) {
      return -1;
    }

    return 0;
  }

  /// <summary>
  /// Hashing is delegated to ScalarValueStructural with the caller's comparer, so equal values must
  /// hash alike for dictionary and set lookups to work.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) {
    if (this != null) {
      return ScalarValueStructural.HashCode(comp, this, null);
    }

    return 0;
  }

  /// <summary>
  /// Sealed so subclasses cannot change it, which keeps hashing consistent with the sealed
  /// Equals(object) below.
  /// </summary>
  public sealed override int GetHashCode() {
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Checks the tags, then compares the payloads directly with == or string.Equals; the comp
  /// argument is not consulted in this overload.
  /// </summary>
  public bool Equals(ScalarValue obj, IEqualityComparer comp) {
    if (this != null) {
      if (obj != null) {
        int num = this._tag;
        int num2 = obj._tag;
        if (num == num2) {
          switch (this.Tag) {
            case 0: {
              BooleanValue booleanValue = (BooleanValue)this;
              BooleanValue booleanValue2 = (BooleanValue)obj;
              return booleanValue.item == booleanValue2.item;
            }
            case 1: {
              IntegerValue integerValue = (IntegerValue)this;
              IntegerValue integerValue2 = (IntegerValue)obj;
              return integerValue.item == integerValue2.item;
            }
            case 2: {
              RealValue realValue = (RealValue)this;
              RealValue realValue2 = (RealValue)obj;
              // With float ==, two RealValues holding NaN are not equal here, while 0.0f and -0.0f
              // are equal; the double case on the next branch behaves the same way.
              return realValue.item == realValue2.item;
            }
            case 3: {
              LRealValue lRealValue = (LRealValue)this;
              LRealValue lRealValue2 = (LRealValue)obj;
              return lRealValue.item == lRealValue2.item;
            }
            case 4: {
              StringValue stringValue = (StringValue)this;
              StringValue stringValue2 = (StringValue)obj;
              // The static string.Equals compares ordinally and accepts nulls, so two StringValues
              // that both wrap null are equal.
              return string.Equals(stringValue.item, stringValue2.item);
            }
            // Tags 5 and 6 carry no payload, so a tag match alone means equal.
            default:
              return true;
          }
        }

        return false;
      }

      return false;
    }

    return obj == null;
  }

  /// <summary>
  /// Any object that is not a ScalarValue, null included, gives false instead of throwing.
  /// </summary>
  public bool Equals(object obj, IEqualityComparer comp) {
    ScalarValue scalarValue = this;
    ScalarValue scalarValue2 = obj as ScalarValue;
    if (scalarValue2 != null) {
      return scalarValue.Equals(scalarValue2, comp);
    }

    return false;
  }

  /// <summary>
  /// Same tag check as above; same-case payload comparison comes from
  /// ScalarValueStructural.EqualsSameCase rather than the inline switch.
  /// </summary>
  public bool Equals(ScalarValue obj) {
    if (this != null) {
      if (obj != null) {
        int num = this._tag;
        int num2 = obj._tag;
        if (num == num2) {
          return ScalarValueStructural.EqualsSameCase(this, obj, null);
        }

        return false;
      }

      return false;
    }

    return obj == null;
  }

  /// <summary>
  /// Sealed for the same reason as GetHashCode. Objects of other types give false, and matching
  /// types go through the typed overload.
  /// </summary>
  public sealed override bool Equals(object obj) {
    ScalarValue scalarValue = obj as ScalarValue;
    if (scalarValue != null) {
      return this.Equals(scalarValue);
    }

    return false;
  }

  /// <summary>
  /// Boolean case with tag 0; the flag is read-only and exposed through Item.
  /// </summary>
  [Serializable]
  [DebuggerTypeProxy(typeof(ScalarValue.BooleanValueDebugProxy))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [SpecialName]
  public class BooleanValue : ScalarValue {
    /// <summary>
    /// Payload set once in the constructor; the equality and debug proxy code reads it directly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly bool item;
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    [DebuggerNonUserCode]
    internal BooleanValue(bool item)
      : base(0) {
      this.item = item;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
    public bool Item {
      [DebuggerNonUserCode]
      get { return this.item; }
    }
  }

  /// <summary>
  /// Integer case with tag 1, holding a 32-bit signed value.
  /// </summary>
  [Serializable]
  [DebuggerTypeProxy(typeof(ScalarValue.IntegerValueDebugProxy))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [SpecialName]
  public class IntegerValue : ScalarValue {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int item;
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    [DebuggerNonUserCode]
    internal IntegerValue(int item)
      : base(1) {
      this.item = item;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
    public int Item {
      [DebuggerNonUserCode]
      get { return this.item; }
    }
  }

  /// <summary>
  /// Single-precision real case with tag 2.
  /// </summary>
  [Serializable]
  [SpecialName]
  [DebuggerTypeProxy(typeof(ScalarValue.RealValueDebugProxy))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class RealValue : ScalarValue {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly float item;
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    [DebuggerNonUserCode]
    internal RealValue(float item)
      : base(2) {
      this.item = item;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 2, 0), DebuggerNonUserCode]
    public float Item {
      [DebuggerNonUserCode]
      get { return this.item; }
    }
  }

  /// <summary>
  /// Double-precision real case with tag 3.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [SpecialName]
  [DebuggerTypeProxy(typeof(ScalarValue.LRealValueDebugProxy))]
  public class LRealValue : ScalarValue {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double item;
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    [DebuggerNonUserCode]
    internal LRealValue(double item)
      : base(3) {
      this.item = item;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 3, 0), DebuggerNonUserCode]
    public double Item {
      [DebuggerNonUserCode]
      get { return this.item; }
    }
  }

  /// <summary>
  /// String case with tag 4. Nothing here rejects null, so Item may return null.
  /// </summary>
  [SpecialName]
  [Serializable]
  [DebuggerTypeProxy(typeof(ScalarValue.StringValueDebugProxy))]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class StringValue : ScalarValue {
    /// <summary>
    /// Stored as given; the string.Equals branch in Equals already allows for null here.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string item;
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    [DebuggerNonUserCode]
    internal StringValue(string item)
      : base(4) {
      this.item = item;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 4, 0), DebuggerNonUserCode]
    public string Item {
      [DebuggerNonUserCode]
      get { return this.item; }
    }
  }

  /// <summary>
  /// DebuggerTypeProxy target: the debugger shows this object's Item in place of the hidden item
  /// field of a BooleanValue.
  /// </summary>
  [SpecialName]
  internal class BooleanValueDebugProxy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScalarValue.BooleanValue _obj;
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    [DebuggerNonUserCode]
    public BooleanValueDebugProxy(ScalarValue.BooleanValue obj) {
      this._obj = obj;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
    public bool Item {
      [DebuggerNonUserCode]
      get { return this._obj.item; }
    }
  }

  /// <summary>
  /// Debugger view for IntegerValue; Item reads the wrapped object's field on each access.
  /// </summary>
  [SpecialName]
  internal class IntegerValueDebugProxy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScalarValue.IntegerValue _obj;
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    [DebuggerNonUserCode]
    public IntegerValueDebugProxy(ScalarValue.IntegerValue obj) {
      this._obj = obj;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
    public int Item {
      [DebuggerNonUserCode]
      get { return this._obj.item; }
    }
  }

  /// <summary>
  /// Debugger view for RealValue, exposing only the float payload.
  /// </summary>
  [SpecialName]
  internal class RealValueDebugProxy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScalarValue.RealValue _obj;
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    public RealValueDebugProxy(ScalarValue.RealValue obj) {
      this._obj = obj;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 2, 0), DebuggerNonUserCode]
    public float Item {
      [DebuggerNonUserCode]
      get { return this._obj.item; }
    }
  }

  /// <summary>
  /// Debugger view for LRealValue, exposing only the double payload.
  /// </summary>
  [SpecialName]
  internal class LRealValueDebugProxy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScalarValue.LRealValue _obj;
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    public LRealValueDebugProxy(ScalarValue.LRealValue obj) {
      this._obj = obj;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 3, 0), DebuggerNonUserCode]
    public double Item {
      [DebuggerNonUserCode]
      get { return this._obj.item; }
    }
  }

  /// <summary>
  /// Debugger view for StringValue; Item passes through whatever string the value holds, null
  /// included.
  /// </summary>
  [SpecialName]
  internal class StringValueDebugProxy {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScalarValue.StringValue _obj;
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarValue))]
    public StringValueDebugProxy(ScalarValue.StringValue obj) {
      this._obj = obj;
    }

    [CompilationMappingAttribute(SourceConstructFlags.Field, 4, 0), DebuggerNonUserCode]
    public string Item {
      [DebuggerNonUserCode]
      get { return this._obj.item; }
    }
  }
}
