/*
 * Holds an immutable thirteen-field record: identifiers, a direction, a ReadOnly flag,
 * edit-policy, generator and version text, and several strings named for SHA-256 hashes and seal
 * digests. The constructor stores its arguments as given, and the public members expose only
 * getters. Ordering and equality first test SpecId, AuthoringSsot and Direction inline, and
 * ReadOnly in some paths. They then return the result of a call on g.cgg, passing both records
 * and, for ordering, the partial result. Hashing likewise comes from a call on g.cgg.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SdfPlatformSeal : IEquatable<SdfPlatformSeal>, IStructuralEquatable, IComparable<SdfPlatformSeal>, IComparable, IStructuralComparable {
  /// <summary>
  /// The fields are internal, so the comparison and equality methods read another record's fields
  /// directly.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _specId;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _authoringSsot;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _direction;

  /// <summary>
  /// This is the only non-string field; orderings treat false as 0 and true as 1.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool _readOnly;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _directEditPolicy;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _generator;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _specVersion;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _sourceSha256;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _sourceDs2Sha256;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _normalizedSourceSha256;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _canonicalDs2Sha256;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _sealDigest;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string _sealHash;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string SpecId {
    [DebuggerNonUserCode]
    get => _specId;
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string AuthoringSsot {
    [DebuggerNonUserCode]
    get => _authoringSsot;
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string Direction {
    [DebuggerNonUserCode]
    get => _direction;
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public bool ReadOnly {
    [DebuggerNonUserCode]
    get => _readOnly;
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public string DirectEditPolicy {
    [DebuggerNonUserCode]
    get => _directEditPolicy;
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public string Generator {
    [DebuggerNonUserCode]
    get => _generator;
  }

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public string SpecVersion {
    [DebuggerNonUserCode]
    get => _specVersion;
  }

  [CompilationMapping(SourceConstructFlags.Field, 7)]
  public string SourceSha256 {
    [DebuggerNonUserCode]
    get => _sourceSha256;
  }

  [CompilationMapping(SourceConstructFlags.Field, 8)]
  public string SourceDs2Sha256 {
    [DebuggerNonUserCode]
    get => _sourceDs2Sha256;
  }

  [CompilationMapping(SourceConstructFlags.Field, 9)]
  public string NormalizedSourceSha256 {
    [DebuggerNonUserCode]
    get => _normalizedSourceSha256;
  }

  [CompilationMapping(SourceConstructFlags.Field, 10)]
  public string CanonicalDs2Sha256 {
    [DebuggerNonUserCode]
    get => _canonicalDs2Sha256;
  }

  [CompilationMapping(SourceConstructFlags.Field, 11)]
  public string SealDigest {
    [DebuggerNonUserCode]
    get => _sealDigest;
  }

  [CompilationMapping(SourceConstructFlags.Field, 12)]
  public string SealHash {
    [DebuggerNonUserCode]
    get => _sealHash;
  }

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SdfPlatformSeal))]
  public SdfPlatformSeal(string specId, string authoringSsot, string direction, bool readOnly, string directEditPolicy, string generator, string specVersion, string sourceSha256, string sourceDs2Sha256, string normalizedSourceSha256, string canonicalDs2Sha256, string sealDigest, string sealHash) {
    _specId = specId;
    _authoringSsot = authoringSsot;
    _direction = direction;
    _readOnly = readOnly;
    _directEditPolicy = directEditPolicy;
    _generator = generator;
    _specVersion = specVersion;
    _sourceSha256 = sourceSha256;
    _sourceDs2Sha256 = sourceDs2Sha256;
    _normalizedSourceSha256 = normalizedSourceSha256;
    _canonicalDs2Sha256 = canonicalDs2Sha256;
    _sealDigest = sealDigest;
    _sealHash = sealHash;
  }

  /// <summary>
  /// Formats with the F# "%+A" pattern, which gives structured text listing each field's name and
  /// value; it suits debugging output, not parsing.
  /// </summary>
  public override string ToString() {
    return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<SdfPlatformSeal, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<SdfPlatformSeal, string>, Unit, string, string, SdfPlatformSeal>("%+A")).Invoke(this);
  }

  /// <summary>
  /// SpecId, AuthoringSsot and Direction are compared ordinally in that order, and the first
  /// nonzero difference is returned as is. Callers should therefore test only the sign.
  /// </summary>
  public int CompareTo(SdfPlatformSeal obj) {
    if (this != null) {
      if (obj != null) {
        var flag = string.CompareOrdinal(_specId, obj._specId);
        if (flag < 0)
          return flag;

        if (flag > 0)
          return flag;

        var flag1 = string.CompareOrdinal(_authoringSsot, obj._authoringSsot);
        if (flag1 < 0)
          return flag1;

        if (flag1 > 0)
          return flag1;

        var flag2 = string.CompareOrdinal(_direction, obj._direction);
        if (flag2 < 0)
          return flag2;

        if (flag2 > 0)
          return flag2;

        // ReadOnly maps to 0 or 1, so a false flag against a true one gives 0 - 1 = -1, which is
        // returned at once. A zero or positive flag3 is not returned here. It is passed to
        // g.cgg.ept together with both records, and that call's result becomes the comparison
        // result.
        int flag3;
        var item = _readOnly;
        var val = obj._readOnly;
        flag3 = (item ? 1 : 0) - (val ? 1 : 0);
        if (flag3 < 0)
          return flag3;

        return g.cgg.ept(this, obj, flag3, null);
      }

      // A non-null record sorts after a null one.
      return 1;
    }

    return obj != null ? -1 : 0;
  }

  /// <summary>
  /// A non-null object of another type makes the cast throw InvalidCastException. A null argument
  /// returns 1.
  /// </summary>
  public int CompareTo(object obj) {
    return CompareTo((SdfPlatformSeal)obj);
  }

  /// <summary>
  /// comp is not forwarded; null is passed instead. After the same four inline steps, the final
  /// call here is g.cgg.epv, not ept.
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
    var record = (SdfPlatformSeal)obj;
    if (this != null) {
      if ((SdfPlatformSeal)obj != null) {
        var flag = string.CompareOrdinal(_specId, record._specId);
        if (flag < 0)
          return flag;

        if (flag > 0)
          return flag;

        var flag1 = string.CompareOrdinal(_authoringSsot, record._authoringSsot);
        if (flag1 < 0)
          return flag1;

        if (flag1 > 0)
          return flag1;

        var flag2 = string.CompareOrdinal(_direction, record._direction);
        if (flag2 < 0)
          return flag2;

        if (flag2 > 0)
          return flag2;

        int flag3;
        var item = _readOnly;
        var val = record._readOnly;
        flag3 = (item ? 1 : 0) - (val ? 1 : 0);
        if (flag3 < 0)
          return flag3;

        return g.cgg.epv(this, record, flag3, null);
      }

      return 1;
    }

    return (SdfPlatformSeal)obj != null ? -1 : 0;
  }

  /// <summary>
  /// The hash comes entirely from g.cgg.epw on a non-null record, and comp is not passed along.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) {
    if (this != null)
      return g.cgg.epw(this, null);

    return 0;
  }

  public sealed override int GetHashCode() {
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// ReadOnly is checked inline here after the three strings, and only then does g.cgg.epx give the
  /// final answer. Any earlier mismatch returns false.
  /// </summary>
  public bool Equals(SdfPlatformSeal obj, IEqualityComparer comp) {
    if (this != null) {
      if (obj != null) {
        if (string.Equals(_specId, obj._specId)) {
          if (string.Equals(_authoringSsot, obj._authoringSsot)) {
            if (string.Equals(_direction, obj._direction)) {
              if (_readOnly == obj._readOnly)
                return g.cgg.epx(this, obj, null);

              return false;
            }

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
    var other = obj as SdfPlatformSeal;
    if (other != null)
      return self.Equals(other, comp);

    return false;
  }

  /// <summary>
  /// Only SpecId, AuthoringSsot and Direction are tested inline here. Once they match, the result
  /// of g.cgg.epy is returned.
  /// </summary>
  public bool Equals(SdfPlatformSeal obj) {
    if (this != null) {
      if (obj != null) {
        if (string.Equals(_specId, obj._specId)) {
          if (string.Equals(_authoringSsot, obj._authoringSsot)) {
            if (string.Equals(_direction, obj._direction))
              return g.cgg.epy(this, obj, null);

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
  /// The "as" cast turns non-records into null, and the typed overload then returns false.
  /// </summary>
  public sealed override bool Equals(object obj) {
    return Equals(obj as SdfPlatformSeal);
  }
}
