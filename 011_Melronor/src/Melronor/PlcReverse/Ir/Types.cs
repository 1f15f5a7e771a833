/*
 * Defines two IR types: VarScope, a choice between Global and LocalToPou, and Variable, a
 * seven-field record holding a name, an IecType, a PlcAddress, a VarScope and three optional
 * extras. Both types give structural equality, hashing and ordering through the standard and
 * FSharp.Core interfaces, so values can serve as keys in sets and maps or be sorted. Variable's
 * comparison, equality and hash work field by field and pass the comparer they receive down to
 * VarScope's overloads and to the PlcCore types. Text output for both goes through FSharp.Core's
 * %A structured formatter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.PlcCore;
#nullable enable
namespace Melronor.PlcReverse.Ir;

/// <summary>
/// Each case is identified only by the integer in _tag: 0 for Global and 1 for LocalToPou. Every
/// comparison, equality and hash below reads that tag and nothing else.
/// </summary>
[CompilationMapping(SourceConstructFlags.SumType)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[Serializable]
public sealed class VarScope : IEquatable<VarScope>, IStructuralEquatable, IComparable<VarScope>, IComparable, IStructuralComparable
{
  /// <summary>
  /// Set once by the constructor and never changed. Its value decides every comparison and hash of
  /// the instance.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int _tag;

  /// <summary>
  /// The public Global property returns this single shared instance, so Global values from that
  /// property are the same reference. Equality still compares tags, so a second instance built with
  /// tag 0 also counts as Global.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly VarScope _unique_Global = new VarScope(0);

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static VarScope Global
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerNonUserCode]
    get
    {
      return VarScope._unique_Global;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsGlobal
  {
    [DebuggerNonUserCode]
    get
    {
      return this.Tag == 0;
    }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly VarScope _unique_LocalToPou = new VarScope(1);

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static VarScope LocalToPou
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCode]
    get
    {
      return VarScope._unique_LocalToPou;
    }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsLocalToPou
  {
    [DebuggerNonUserCode]
    get
    {
      return this.Tag == 1;
    }
  }

  /// <summary>
  /// Internal, so outside code reaches a VarScope only through the Global and LocalToPou
  /// properties. Inside the assembly any int can be passed in, and it is used as the tag unchecked.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VarScope))]
  [DebuggerNonUserCode]
  internal VarScope(int _tag)
  {
    this._tag = _tag;
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public int Tag
  {
    [DebuggerNonUserCode]
    get
    {
      return this._tag;
    }
  }

  [SpecialName]
  [DebuggerNonUserCode]
  internal object __DebugDisplay()
  {
    // The debugger display string uses the %+0.8A format, which passes a width and precision to
    // FSharp.Core's structured printer.
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VarScope, string>>(new PrintfFormat<FSharpFunc<VarScope, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  public override string ToString()
  {
    // %+A prints the case name, so Global prints as "Global".
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VarScope, string>>(new PrintfFormat<FSharpFunc<VarScope, string>, Unit, string, string, VarScope>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Ordering follows declaration order. Comparing Global with LocalToPou gives 0 - 1 = -1, so
  /// Global sorts first, and the reverse gives +1.
  /// </summary>
  public int CompareTo(VarScope obj)
  {
    if (this != null)
    {
      if (obj != null)
      {
        int tag = this._tag;
        int tag2 = obj._tag;

        // Subtracting tags cannot overflow here, because the public cases only use 0 and 1.
        return tag == tag2 ? 0 : tag - tag2;
      }

      return 1;
    }

    // A null value sorts before any non-null value, and two nulls compare equal.
    return obj != null ? -1 : 0;
  }

  /// <summary>
  /// The argument is cast directly, so passing an object of another type throws
  /// InvalidCastException instead of returning a result.
  /// </summary>
  public int CompareTo(object? obj)
  {
    return this.CompareTo((VarScope) obj);
  }

  /// <summary>
  /// The comparer argument is not used, because a tag needs no nested comparison. The result is the
  /// same as CompareTo(VarScope).
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    VarScope other = (VarScope) obj;
    if (this != null)
    {
      if ((VarScope) obj != null)
      {
        int tag = this._tag;
        int tag2 = other._tag;

        return tag == tag2 ? 0 : tag - tag2;
      }

      return 1;
    }

    return (VarScope) obj == null ? 0 : -1;
  }

  public int GetHashCode(IEqualityComparer comp)
  {
    // The hash is the tag itself: 0 for Global and 1 for LocalToPou. This matches Equals, which
    // also compares only tags.
    return this == null ? 0 : this._tag;
  }

  public sealed override int GetHashCode()
  {
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  public bool Equals(VarScope obj, IEqualityComparer comp)
  {
    if (this != null)
    {
      // Equality is by tag only, so two different instances with the same tag are equal.
      return obj != null && this._tag == obj._tag;
    }

    return obj == null;
  }

  public bool Equals(VarScope other)
  {
    return other != null && this._tag == other._tag;
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    VarScope other2 = this;
    // Any object that is not a VarScope, including null, gives false and does not throw.
    VarScope other3 = obj as VarScope;
    if (other3 != null)
    {
      return other2.Equals(other3, comp);
    }

    return false;
  }

  public sealed override bool Equals(object? obj)
  {
    return this.Equals(obj as VarScope);
  }
}

/// <summary>
/// Record of a PLC variable. Equality, hashing and ordering take all seven fields into account,
/// including the optional comment, so two variables that differ only in comment are distinct keys.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
[Serializable]
public sealed class Variable : IEquatable<Variable>, IStructuralEquatable, IComparable<Variable>, IComparable, IStructuralComparable
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string name;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal IecType dataType;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal PlcAddress address;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal VarScope scope;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<string> comment;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<string> fbType;

  /// <summary>
  /// Optional pair of ints. Both Equals overloads and both CompareTo overloads compare it as a
  /// tuple: first item, then second.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<Tuple<int, int>> arrayDim;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Name
  {
    [DebuggerNonUserCode]
    get
    {
      return this.name;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public IecType DataType
  {
    [DebuggerNonUserCode]
    get
    {
      return this.dataType;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public PlcAddress Address
  {
    [DebuggerNonUserCode]
    get
    {
      return this.address;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public VarScope Scope
  {
    [DebuggerNonUserCode]
    get
    {
      return this.scope;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public FSharpOption<string> Comment
  {
    [DebuggerNonUserCode]
    get
    {
      return this.comment;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public FSharpOption<string> FbType
  {
    [DebuggerNonUserCode]
    get
    {
      return this.fbType;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public FSharpOption<Tuple<int, int>> ArrayDim
  {
    [DebuggerNonUserCode]
    get
    {
      return this.arrayDim;
    }
  }

  /// <summary>
  /// Stores each argument as given, with no validation. The comparison, equality and hash code
  /// below call methods on dataType, address and scope directly, so those three must be non-null.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Variable))]
  public Variable(
    string name,
    IecType dataType,
    PlcAddress address,
    VarScope scope,
    FSharpOption<string> comment,
    FSharpOption<string> fbType,
    FSharpOption<Tuple<int, int>> arrayDim)
  {
    this.name = name;
    this.dataType = dataType;
    this.address = address;
    this.scope = scope;
    this.comment = comment;
    this.fbType = fbType;
    this.arrayDim = arrayDim;
  }

  public override string ToString()
  {
    // Uses FSharp.Core's %+A formatter, which prints each field name with its value.
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Variable, string>>(new PrintfFormat<FSharpFunc<Variable, string>, Unit, string, string, Variable>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Compares field by field in declaration order and returns at the first non-zero result. For
  /// example, variables named "A" and "B" are ordered by name alone. Two variables both named "X"
  /// fall through to dataType, then address, then scope, then comment, fbType and arrayDim.
  /// </summary>
  public int CompareTo(Variable obj)
  {
    if (this != null)
    {
      if (obj != null)
      {
        // Ordinal comparison works on UTF-16 code units and ignores culture, so "Z" sorts before
        // "a". The return value can be any sign-carrying int, not only -1, 0 or 1.
        int num2 = System.String.CompareOrdinal(this.name, obj.name);
        if (num2 < 0)
        {
          return num2;
        }

        if (num2 > 0)
        {
          return num2;
        }

        // This overload has no comparer argument, so each nested field is compared with
        // FSharp.Core's default generic comparer.
        IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
        int num3 = this.dataType.CompareTo((object) obj.dataType, genericComparer2);
        if (num3 < 0)
        {
          return num3;
        }

        if (num3 > 0)
        {
          return num3;
        }

        IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
        int num4 = this.address.CompareTo((object) obj.address, genericComparer3);
        if (num4 < 0)
        {
          return num4;
        }

        if (num4 > 0)
        {
          return num4;
        }

        IComparer genericComparer4 = LanguagePrimitives.GenericComparer;
        int num5 = this.scope.CompareTo((object) obj.scope, genericComparer4);
        if (num5 < 0)
        {
          return num5;
        }

        if (num5 > 0)
        {
          return num5;
        }

        // The optional fields are compared with FSharp.Core's generic comparison. Because None is
        // stored as null, None sorts before any Some value.
        int num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.comment, obj.comment);
        if (num6 < 0)
        {
          return num6;
        }

        if (num6 > 0)
        {
          return num6;
        }

        int num7 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.fbType, obj.fbType);
        if (num7 < 0)
        {
          return num7;
        }

        if (num7 > 0)
        {
          return num7;
        }

        // arrayDim is the last tie-breaker, so its result is returned as is, including 0 when
        // every field matches.
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Tuple<int, int>>>(LanguagePrimitives.GenericComparer, this.arrayDim, obj.arrayDim);
      }

      return 1;
    }

    // A null value sorts first, as in VarScope.CompareTo.
    return obj != null ? -1 : 0;
  }

  public int CompareTo(object? obj)
  {
    return this.CompareTo((Variable) obj);
  }

  /// <summary>
  /// Same field order as CompareTo(Variable), but the caller's comparer is passed to each nested
  /// comparison instead of the default one. A non-Variable argument throws InvalidCastException at
  /// the cast.
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    Variable variable = (Variable) obj;
    if (this != null)
    {
      if ((Variable) obj != null)
      {
        int num2 = System.String.CompareOrdinal(this.name, variable.name);
        if (num2 < 0)
        {
          return num2;
        }

        if (num2 > 0)
        {
          return num2;
        }

        int num3 = this.dataType.CompareTo((object) variable.dataType, comp);
        if (num3 < 0)
        {
          return num3;
        }

        if (num3 > 0)
        {
          return num3;
        }

        int num4 = this.address.CompareTo((object) variable.address, comp);
        if (num4 < 0)
        {
          return num4;
        }

        if (num4 > 0)
        {
          return num4;
        }

        int num5 = this.scope.CompareTo((object) variable.scope, comp);
        if (num5 < 0)
        {
          return num5;
        }

        if (num5 > 0)
        {
          return num5;
        }

        int num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.comment, variable.comment);
        if (num6 < 0)
        {
          return num6;
        }

        if (num6 > 0)
        {
          return num6;
        }

        int num7 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.fbType, variable.fbType);
        if (num7 < 0)
        {
          return num7;
        }

        if (num7 > 0)
        {
          return num7;
        }

        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Tuple<int, int>>>(comp, this.arrayDim, variable.arrayDim);
      }

      return 1;
    }

    return (Variable) obj != null ? -1 : 0;
  }

  public int GetHashCode(IEqualityComparer comp)
  {
    if (this != null)
    {
      int num = 0;
      // The fields are folded in reverse order, from arrayDim first to name last. Each step adds
      // the field hash to a shifted copy of the running value, then adds a fixed constant.
      // Reordering these lines changes every hash value, but equal records still hash equally.
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<Tuple<int, int>>>(comp, this.arrayDim) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.fbType) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.comment) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.scope.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.address.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.dataType.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      // A null name contributes 0 instead of throwing. This matches string.Equals, which treats
      // two null names as equal.
      num = -1640531527 + ((((object) this.name) == null ? 0 : ((object) this.name).GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }

    return 0;
  }

  public sealed override int GetHashCode()
  {
    // Uses FSharp.Core's default equality comparer, so the result agrees with Equals(Variable) for
    // these field types.
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  public bool Equals(Variable obj, IEqualityComparer comp)
  {
    if (this != null)
    {
      if (obj != null)
      {
        // Checks the fields in declaration order and stops at the first mismatch. The caller's
        // comparer is passed to every nested field, which keeps the result consistent with
        // GetHashCode(IEqualityComparer) under that same comparer.
        if (string.Equals(this.name, obj.name) && this.dataType.Equals(obj.dataType, comp) && this.address.Equals(obj.address, comp) && this.scope.Equals(obj.scope, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.comment, obj.comment) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.fbType, obj.fbType))
        {
          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Tuple<int, int>>>(comp, this.arrayDim, obj.arrayDim);
        }

        return false;
      }

      return false;
    }

    return obj == null;
  }

  public bool Equals(Variable other)
  {
    if (this != null)
    {
      if (other != null)
      {
        // Without a comparer argument, the optional fields use FSharp.Core's equivalence-relation
        // equality. The names are compared ordinally with string.Equals.
        if (string.Equals(this.name, other.name) && this.dataType.Equals(other.dataType) && this.address.Equals(other.address) && this.scope.Equals(other.scope) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.comment, other.comment) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.fbType, other.fbType))
        {
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Tuple<int, int>>>(this.arrayDim, other.arrayDim);
        }

        return false;
      }

      return false;
    }

    return other == null;
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    Variable other2 = this;
    // Returns false when the argument is null or another type, so mixing types in a collection
    // never throws here.
    Variable other3 = obj as Variable;
    if (other3 != null)
    {
      return other2.Equals(other3, comp);
    }

    return false;
  }

  public sealed override bool Equals(object? obj)
  {
    return this.Equals(obj as Variable);
  }
}
#nullable disable
