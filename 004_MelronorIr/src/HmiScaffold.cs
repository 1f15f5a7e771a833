/*
 * Defines an immutable-looking result record and two fixed-case choice types, each with value
 * equality, ordering, hashing and text formatting built on FSharp.Core helpers. HmiScaffoldResult
 * carries three strings, a list of added items, lists of remaining and skipped strings, and a
 * reason string; its public surface sets them only through the constructor and reads them through
 * getters. IoDirectionV2 and IoSourceKindV2 each create one shared instance per case in static
 * fields, so a case value is identified by its integer tag. Ordering for the choice types is the
 * tag difference, and for the record it goes field by field in declaration order.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Record with structural equality and ordering over all seven fields; two results with equal
/// contents compare equal even when they are different objects.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiScaffoldResult : IEquatable<HmiScaffoldResult>, IStructuralEquatable, IComparable<HmiScaffoldResult>, System.IComparable, IStructuralComparable
{
  /// <summary>
  /// Backing fields are internal and not readonly, so code in the same assembly can change them
  /// after construction; anything stored in a hashed collection would then sit under a stale hash.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string status;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string controller;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string source;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal FSharpList<HmiScaffoldItem> added;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal FSharpList<string> remaining;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal FSharpList<string> skipped;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string reason;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Status
  {
    [DebuggerNonUserCode]
    get
    {
      return this.status;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string Controller
  {
    [DebuggerNonUserCode]
    get
    {
      return this.controller;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string Source
  {
    [DebuggerNonUserCode]
    get
    {
      return this.source;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public FSharpList<HmiScaffoldItem> Added
  {
    [DebuggerNonUserCode]
    get
    {
      return this.added;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public FSharpList<string> Remaining
  {
    [DebuggerNonUserCode]
    get
    {
      return this.remaining;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public FSharpList<string> Skipped
  {
    [DebuggerNonUserCode]
    get
    {
      return this.skipped;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public string Reason
  {
    [DebuggerNonUserCode]
    get
    {
      return this.reason;
    }
  }

  /// <summary>
  /// Stores the arguments as given with no null checks or copying; null strings are tolerated by
  /// equality, hashing and comparison, but a null list would make GetHashCode and CompareTo throw
  /// when they dereference it.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (HmiScaffoldResult))]
  public HmiScaffoldResult(string status, string controller, string source, FSharpList<HmiScaffoldItem> added, FSharpList<string> remaining, FSharpList<string> skipped, string reason)
  {
    this.status = status;
    this.controller = controller;
    this.source = source;
    this.added = added;
    this.remaining = remaining;
    this.skipped = skipped;
    this.reason = reason;
  }

  /// <summary>
  /// Formats with the FSharp.Core "%+A" structured printer, which lists every field by name,
  /// including nested list contents.
  /// </summary>
  public override string ToString()
  {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HmiScaffoldResult, string>>(new PrintfFormat<FSharpFunc<HmiScaffoldResult, string>, Unit, string, string, HmiScaffoldResult>("%+A")).Invoke(this);
  }

  /// <summary>
  /// A null argument sorts this instance after it (returns 1); otherwise it delegates to the
  /// comparer-taking overload using the library's generic comparer.
  /// </summary>
  public int CompareTo(HmiScaffoldResult obj)
  {
    return obj is null ? 1 : this.CompareTo((object) obj, LanguagePrimitives.GenericComparer);
  }

  /// <summary>
  /// Direct cast: a non-null argument of another type throws InvalidCastException, while null casts
  /// to null and yields 1 through the typed overload.
  /// </summary>
  public int CompareTo(object obj)
  {
    return this.CompareTo((HmiScaffoldResult) obj);
  }

  /// <summary>
  /// Lexicographic ordering: the first field that differs decides the result, in the order status,
  /// controller, source, added, remaining, skipped, reason.
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    HmiScaffoldResult other = (HmiScaffoldResult) obj;
    if (other is null)
      return 1;
    // Ordinal comparison by UTF-16 code units, so it is culture-independent and case-sensitive; a
    // null string sorts before any non-null string and two nulls tie.
    int result = string.CompareOrdinal(this.status, other.status);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(this.controller, other.controller);
    if (result != 0)
      return result;
    result = string.CompareOrdinal(this.source, other.source);
    if (result != 0)
      return result;
    // Lists compare element by element through their structural comparison with the passed
    // comparer; a shorter list that is a prefix of a longer one sorts first.
    result = ((IStructuralComparable) this.added).CompareTo(other.added, comp);
    if (result != 0)
      return result;
    result = ((IStructuralComparable) this.remaining).CompareTo(other.remaining, comp);
    if (result != 0)
      return result;
    result = ((IStructuralComparable) this.skipped).CompareTo(other.skipped, comp);
    if (result != 0)
      return result;
    // Reason is the last tiebreaker; a zero here means every field compared equal.
    return string.CompareOrdinal(this.reason, other.reason);
  }

  /// <summary>
  /// Folds field hashes in reverse declaration order, reason first and status last, each step
  /// adding a fixed constant, the field's hash and the running value shifted left 6 and
  /// arithmetically right 2. Null strings contribute 0, so a null and a string whose hash is 0
  /// collide.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp)
  {
    int num = 0;
    // Starting from num = 0, the shift terms are 0, so a null reason leaves num = -1640531527
    // after this step; later steps mix that value in.
    num = -1640531527 + (this.reason == null ? 0 : this.reason.GetHashCode()) + ((num << 6) + (num >> 2));
    // List hashes use the supplied comparer, so element hashing follows the same comparer as
    // Equals(object, IEqualityComparer).
    num = -1640531527 + this.skipped.GetHashCode(comp) + ((num << 6) + (num >> 2));
    num = -1640531527 + this.remaining.GetHashCode(comp) + ((num << 6) + (num >> 2));
    num = -1640531527 + this.added.GetHashCode(comp) + ((num << 6) + (num >> 2));
    num = -1640531527 + (this.source == null ? 0 : this.source.GetHashCode()) + ((num << 6) + (num >> 2));
    num = -1640531527 + (this.controller == null ? 0 : this.controller.GetHashCode()) + ((num << 6) + (num >> 2));
    // Arithmetic wraps on overflow in the default unchecked context rather than throwing.
    return -1640531527 + (this.status == null ? 0 : this.status.GetHashCode()) + ((num << 6) + (num >> 2));
  }

  /// <summary>
  /// Uses the library's generic equality comparer so the plain hash agrees with the plain Equals.
  /// </summary>
  public sealed override int GetHashCode()
  {
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Short-circuits on reference identity, then checks fields in declaration order and stops at the
  /// first mismatch; strings use ordinal equality and lists go through the supplied comparer.
  /// </summary>
  public bool Equals(HmiScaffoldResult obj, IEqualityComparer comp)
  {
    return object.ReferenceEquals((object) this, (object) obj) || !(obj is null) && string.Equals(this.status, obj.status) && string.Equals(this.controller, obj.controller) && string.Equals(this.source, obj.source) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<HmiScaffoldItem>>(comp, this.added, obj.added) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<string>>(comp, this.remaining, obj.remaining) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<string>>(comp, this.skipped, obj.skipped) && string.Equals(this.reason, obj.reason);
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    HmiScaffoldResult hmiScaffoldResult = obj as HmiScaffoldResult;
    return !(hmiScaffoldResult is null) && this.Equals(hmiScaffoldResult, comp);
  }

  /// <summary>
  /// Unlike the comparer overload, this has no identity shortcut and compares the lists with the
  /// library's ER equality mode rather than a passed comparer.
  /// </summary>
  public bool Equals(HmiScaffoldResult obj)
  {
    return !(obj is null) && string.Equals(this.status, obj.status) && string.Equals(this.controller, obj.controller) && string.Equals(this.source, obj.source) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HmiScaffoldItem>>(this.added, obj.added) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.remaining, obj.remaining) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.skipped, obj.skipped) && string.Equals(this.reason, obj.reason);
  }

  /// <summary>
  /// Any non-HmiScaffoldResult argument, including null, gives false instead of throwing.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    HmiScaffoldResult hmiScaffoldResult = obj as HmiScaffoldResult;
    return !(hmiScaffoldResult is null) && this.Equals(hmiScaffoldResult);
  }
}

/// <summary>
/// Two-case choice type; both cases carry no data, so each is a single shared instance
/// distinguished only by its tag.
/// </summary>
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class IoDirectionV2 : IEquatable<IoDirectionV2>, IStructuralEquatable, IComparable<IoDirectionV2>, System.IComparable, IStructuralComparable
{
  /// <summary>
  /// Case number: 0 for IoDirInput, 1 for IoDirOutput, matching the constants in Tags.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int _tag;
  /// <summary>
  /// Created once when the type is initialized; the IoDirInput and IoDirOutput properties always
  /// return these same objects, so reference equality also works between cases obtained from them.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly IoDirectionV2 _unique_IoDirInput = new IoDirectionV2(0);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly IoDirectionV2 _unique_IoDirOutput = new IoDirectionV2(1);

  /// <summary>
  /// Internal so other code cannot mint tags outside 0 and 1 through the public surface.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (IoDirectionV2))]
  [DebuggerNonUserCode]
  internal IoDirectionV2(int _tag)
  {
    this._tag = _tag;
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static IoDirectionV2 IoDirInput
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get
    {
      return IoDirectionV2._unique_IoDirInput;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsIoDirInput
  {
    [DebuggerNonUserCode] get
    {
      return this.Tag == 0;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static IoDirectionV2 IoDirOutput
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get
    {
      return IoDirectionV2._unique_IoDirOutput;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsIoDirOutput
  {
    [DebuggerNonUserCode] get
    {
      return this.Tag == 1;
    }
  }

  /// <summary>
  /// Integer case numbers for switching on Tag without calling the Is properties.
  /// </summary>
  public static class Tags
  {
    public const int IoDirInput = 0;
    public const int IoDirOutput = 1;
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Tag
  {
    [DebuggerNonUserCode] get
    {
      return this._tag;
    }
  }

  /// <summary>
  /// Backs the DebuggerDisplay attribute above, whose "nq" format drops the surrounding quotes from
  /// the returned string.
  /// </summary>
  [SpecialName]
  [DebuggerNonUserCode]
  internal object __DebugDisplay()
  {
    return (object) ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoDirectionV2, string>>(new PrintfFormat<FSharpFunc<IoDirectionV2, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  public override string ToString()
  {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoDirectionV2, string>>(new PrintfFormat<FSharpFunc<IoDirectionV2, string>, Unit, string, string, IoDirectionV2>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders by tag difference: IoDirInput against IoDirOutput gives 0 - 1 = -1, the reverse gives
  /// 1, and null sorts before any case (returns 1).
  /// </summary>
  public int CompareTo(IoDirectionV2 obj)
  {
    return object.ReferenceEquals((object) this, (object) obj) ? 0 : (obj is null ? 1 : this._tag - obj._tag);
  }

  public int CompareTo(object obj)
  {
    return this.CompareTo((IoDirectionV2) obj);
  }

  /// <summary>
  /// The comparer is ignored because the tag fully orders the cases; a non-IoDirectionV2 argument
  /// throws InvalidCastException at the cast.
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    IoDirectionV2 y = (IoDirectionV2) obj;
    return object.ReferenceEquals((object) this, (object) y) ? 0 : (obj is null ? 1 : this._tag - y._tag);
  }

  /// <summary>
  /// The tag itself is the hash, so IoDirInput hashes to 0 and IoDirOutput to 1.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp)
  {
    return this._tag;
  }

  public sealed override int GetHashCode()
  {
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Equal when both are the same object or carry the same tag; the comparer plays no part.
  /// </summary>
  public bool Equals(IoDirectionV2 obj, IEqualityComparer comp)
  {
    return object.ReferenceEquals((object) this, (object) obj) || !(obj is null) && this._tag == obj._tag;
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    IoDirectionV2 obj1 = obj as IoDirectionV2;
    return !(obj1 is null) && this.Equals(obj1, comp);
  }

  public bool Equals(IoDirectionV2 obj)
  {
    return object.ReferenceEquals((object) this, (object) obj) || !(obj is null) && this._tag == obj._tag;
  }

  /// <summary>
  /// Non-IoDirectionV2 arguments and null give false.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    IoDirectionV2 obj1 = obj as IoDirectionV2;
    return !(obj1 is null) && this.Equals(obj1);
  }
}

/// <summary>
/// Four-case choice type with no case data, built the same way as IoDirectionV2: one shared
/// instance per case, identified by tag.
/// </summary>
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class IoSourceKindV2 : IEquatable<IoSourceKindV2>, IStructuralEquatable, IComparable<IoSourceKindV2>, System.IComparable, IStructuralComparable
{
  /// <summary>
  /// Case number 0 to 3 in the order IoSourcePlantOrHw, IoSourceLogicalPort, IoSourceHmiCommand,
  /// IoSourceHmiTelemetry.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int _tag;
  /// <summary>
  /// One instance per case is created at type initialization, and each public case property returns
  /// its stored instance.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly IoSourceKindV2 _unique_IoSourcePlantOrHw = new IoSourceKindV2(0);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly IoSourceKindV2 _unique_IoSourceLogicalPort = new IoSourceKindV2(1);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly IoSourceKindV2 _unique_IoSourceHmiCommand = new IoSourceKindV2(2);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly IoSourceKindV2 _unique_IoSourceHmiTelemetry = new IoSourceKindV2(3);

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (IoSourceKindV2))]
  [DebuggerNonUserCode]
  internal IoSourceKindV2(int _tag)
  {
    this._tag = _tag;
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static IoSourceKindV2 IoSourcePlantOrHw
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get
    {
      return IoSourceKindV2._unique_IoSourcePlantOrHw;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsIoSourcePlantOrHw
  {
    [DebuggerNonUserCode] get
    {
      return this.Tag == 0;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static IoSourceKindV2 IoSourceLogicalPort
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get
    {
      return IoSourceKindV2._unique_IoSourceLogicalPort;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsIoSourceLogicalPort
  {
    [DebuggerNonUserCode] get
    {
      return this.Tag == 1;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static IoSourceKindV2 IoSourceHmiCommand
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)] [DebuggerNonUserCode] get
    {
      return IoSourceKindV2._unique_IoSourceHmiCommand;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsIoSourceHmiCommand
  {
    [DebuggerNonUserCode] get
    {
      return this.Tag == 2;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static IoSourceKindV2 IoSourceHmiTelemetry
  {
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)] [DebuggerNonUserCode] get
    {
      return IoSourceKindV2._unique_IoSourceHmiTelemetry;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public bool IsIoSourceHmiTelemetry
  {
    [DebuggerNonUserCode] get
    {
      return this.Tag == 3;
    }
  }

  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Tag
  {
    [DebuggerNonUserCode] get
    {
      return this._tag;
    }
  }

  /// <summary>
  /// Feeds the DebuggerDisplay attribute on the type, so the debugger shows the printed case name.
  /// </summary>
  [SpecialName]
  [DebuggerNonUserCode]
  internal object __DebugDisplay()
  {
    return (object) ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoSourceKindV2, string>>(new PrintfFormat<FSharpFunc<IoSourceKindV2, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  public override string ToString()
  {
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoSourceKindV2, string>>(new PrintfFormat<FSharpFunc<IoSourceKindV2, string>, Unit, string, string, IoSourceKindV2>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Tag difference gives the order and its size: IoSourceHmiTelemetry (3) compared with
  /// IoSourcePlantOrHw (0) returns 3, and the reverse returns -3; callers should test only the
  /// sign.
  /// </summary>
  public int CompareTo(IoSourceKindV2 obj)
  {
    return object.ReferenceEquals((object) this, (object) obj) ? 0 : (obj is null ? 1 : this._tag - obj._tag);
  }

  public int CompareTo(object obj)
  {
    return this.CompareTo((IoSourceKindV2) obj);
  }

  /// <summary>
  /// The comparer is unused; null sorts before any case, and an object of another type throws
  /// InvalidCastException.
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    IoSourceKindV2 y = (IoSourceKindV2) obj;
    return object.ReferenceEquals((object) this, (object) y) ? 0 : (obj is null ? 1 : this._tag - y._tag);
  }

  /// <summary>
  /// Hash equals the tag, 0 through 3, which keeps it consistent with tag-based Equals.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp)
  {
    return this._tag;
  }

  public sealed override int GetHashCode()
  {
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Two values are equal exactly when their tags match, whichever instance is supplied.
  /// </summary>
  public bool Equals(IoSourceKindV2 obj, IEqualityComparer comp)
  {
    return object.ReferenceEquals((object) this, (object) obj) || !(obj is null) && this._tag == obj._tag;
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    IoSourceKindV2 obj1 = obj as IoSourceKindV2;
    return !(obj1 is null) && this.Equals(obj1, comp);
  }

  public bool Equals(IoSourceKindV2 obj)
  {
    return object.ReferenceEquals((object) this, (object) obj) || !(obj is null) && this._tag == obj._tag;
  }

  /// <summary>
  /// Returns false for null or any other type rather than throwing.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    IoSourceKindV2 obj1 = obj as IoSourceKindV2;
    return !(obj1 is null) && this.Equals(obj1);
  }
}
