/*
 * Holds an immutable record of four strings (Kind, QualifiedName, Uid, ArbitrationKey) with value
 * equality, hashing and ordering over all four. The constructor stores its arguments as given, and
 * the public members expose only getters. CompareTo sorts ordinally field by field in declaration
 * order. Equals tests the same four fields with ordinal string equality. GetHashCode folds the
 * four string hashes together, so records that are Equals also get the same hash.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ElementUidEntry : IEquatable<ElementUidEntry>, IStructuralEquatable, IComparable<ElementUidEntry>, IComparable, IStructuralComparable {
  /// <summary>
  /// The backing fields are internal, which lets the comparison and equality methods read another
  /// record's fields directly, as in obj._kind.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _kind;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _qualifiedName;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _uid;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _arbitrationKey;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Kind {
    [DebuggerNonUserCode]
    get => _kind;
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string QualifiedName {
    [DebuggerNonUserCode]
    get => _qualifiedName;
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string Uid {
    [DebuggerNonUserCode]
    get => _uid;
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public string ArbitrationKey {
    [DebuggerNonUserCode]
    get => _arbitrationKey;
  }

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ElementUidEntry))]
  public ElementUidEntry(string kind, string qualifiedName, string uid, string arbitrationKey) {
    _kind = kind;
    _qualifiedName = qualifiedName;
    _uid = uid;
    _arbitrationKey = arbitrationKey;
  }

  /// <summary>
  /// Formats with the F# "%+A" pattern, which gives structured text listing each field's name and
  /// value; it suits debugging output, not parsing.
  /// </summary>
  public override string ToString() {
    return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<ElementUidEntry, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<ElementUidEntry, string>, Unit, string, string, ElementUidEntry>("%+A")).Invoke(this);
  }

  /// <summary>
  /// The sort keys are Kind, then QualifiedName, Uid and ArbitrationKey. The first nonzero ordinal
  /// difference is returned unchanged, so callers should test only its sign. Example: Kind "A"
  /// against "B" returns a negative number, and the other three fields are never read.
  /// </summary>
  public int CompareTo(ElementUidEntry obj) {
    if (this != null) {
      if (obj != null) {
        var flag = string.CompareOrdinal(_kind, obj._kind);
        if (flag < 0)
          return flag;

        if (flag > 0)
          return flag;

        var flag1 = string.CompareOrdinal(_qualifiedName, obj._qualifiedName);
        if (flag1 < 0)
          return flag1;

        if (flag1 > 0)
          return flag1;

        var flag2 = string.CompareOrdinal(_uid, obj._uid);
        if (flag2 < 0)
          return flag2;

        if (flag2 > 0)
          return flag2;

        return string.CompareOrdinal(_arbitrationKey, obj._arbitrationKey);
      }

      // A non-null record sorts after a null one.
      return 1;
    }

    return obj != null ? -1 : 0;
  }

  /// <summary>
  /// A non-null object of another type makes the cast throw InvalidCastException. A null argument
  /// passes the cast and returns 1.
  /// </summary>
  public int CompareTo(object obj) {
    return CompareTo((ElementUidEntry)obj);
  }

  /// <summary>
  /// comp is never used, so the result always matches CompareTo(ElementUidEntry).
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
    var record = (ElementUidEntry)obj;
    if (this != null) {
      if ((ElementUidEntry)obj != null) {
        var flag = string.CompareOrdinal(_kind, record._kind);
        if (flag < 0)
          return flag;

        if (flag > 0)
          return flag;

        var flag1 = string.CompareOrdinal(_qualifiedName, record._qualifiedName);
        if (flag1 < 0)
          return flag1;

        if (flag1 > 0)
          return flag1;

        var flag2 = string.CompareOrdinal(_uid, record._uid);
        if (flag2 < 0)
          return flag2;

        if (flag2 > 0)
          return flag2;

        return string.CompareOrdinal(_arbitrationKey, record._arbitrationKey);
      }

      return 1;
    }

    return (ElementUidEntry)obj != null ? -1 : 0;
  }

  /// <summary>
  /// Fields are folded in reverse order, ArbitrationKey first and Kind last, each step computing
  /// seed + hash + (num &lt;&lt; 6) + (num &gt;&gt; 2). Example: with a null ArbitrationKey, the
  /// first step gives num = -1640531527. comp is ignored. On .NET, string hashes differ between
  /// processes, so the result should not be stored or compared across runs.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) {
    if (this != null) {
      var num = 0;
      var seed1 = -1640531527;
      var item = _arbitrationKey;
      int hash1;
      if (item == null)
        hash1 = 0;
      else
        hash1 = item.GetHashCode();

      num = seed1 + (hash1 + ((num << 6) + (num >> 2)));
      var seed2 = -1640531527;
      var item2 = _uid;
      int hash2;
      if (item2 == null)
        hash2 = 0;
      else
        hash2 = item2.GetHashCode();

      num = seed2 + (hash2 + ((num << 6) + (num >> 2)));
      var seed3 = -1640531527;
      var item3 = _qualifiedName;
      int hash3;
      if (item3 == null)
        hash3 = 0;
      else
        hash3 = item3.GetHashCode();

      num = seed3 + (hash3 + ((num << 6) + (num >> 2)));
      var seed4 = -1640531527;
      var item4 = _kind;
      int hash4;
      if (item4 == null)
        hash4 = 0;
      else
        hash4 = item4.GetHashCode();

      return seed4 + (hash4 + ((num << 6) + (num >> 2)));
    }

    return 0;
  }

  public sealed override int GetHashCode() {
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Returns true only when all four strings match ordinally, and comp is unused. A null argument
  /// gives false, although CompareTo treats null as a lesser value.
  /// </summary>
  public bool Equals(ElementUidEntry obj, IEqualityComparer comp) {
    if (this != null) {
      if (obj != null) {
        if (string.Equals(_kind, obj._kind)) {
          if (string.Equals(_qualifiedName, obj._qualifiedName)) {
            if (string.Equals(_uid, obj._uid))
              return string.Equals(_arbitrationKey, obj._arbitrationKey);

            return false;
          }

          return false;
        }

        return false;
      }

      return false;
    }

    return obj == null;
  }

  /// <summary>
  /// A null or an object of another type returns false instead of throwing.
  /// </summary>
  public bool Equals(object obj, IEqualityComparer comp) {
    var self = this;
    var other = obj as ElementUidEntry;
    if (other != null)
      return self.Equals(other, comp);

    return false;
  }

  public bool Equals(ElementUidEntry obj) {
    if (this != null) {
      if (obj != null) {
        if (string.Equals(_kind, obj._kind)) {
          if (string.Equals(_qualifiedName, obj._qualifiedName)) {
            if (string.Equals(_uid, obj._uid))
              return string.Equals(_arbitrationKey, obj._arbitrationKey);

            return false;
          }

          return false;
        }

        return false;
      }

      return false;
    }

    return obj == null;
  }

  /// <summary>
  /// Routes through the typed overload; the "as" cast turns non-records into null, which yields
  /// false.
  /// </summary>
  public sealed override bool Equals(object obj) {
    return Equals(obj as ElementUidEntry);
  }
}
