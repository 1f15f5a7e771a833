/*
 * An immutable six-field value pairs a scan number and a millisecond time with four strings: a
 * category, a subject, an expected value and an actual value. The constructor sets the fields
 * once, and read-only properties expose them; CompilationMapping tags those properties as record
 * fields 0 to 5, so FSharp.Core reflection and %+A printing see them in that order. Ordering
 * compares Scan first and passes ties to ScanHelpers. Hashing goes entirely to ScanHelpers, while
 * both Equals paths compare the six fields directly.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using Microsoft.FSharp.Core;
using RuntimePlans;

namespace Melronor.Rt
{
  /// <summary>
  /// Implementing the generic and structural equality and ordering interfaces lets records be
  /// sorted, hashed and compared by FSharp.Core generic operators.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class RtShadowMismatchRecord : IEquatable<RtShadowMismatchRecord>, 
    IStructuralEquatable, IComparable<RtShadowMismatchRecord>, IComparable, 
    IStructuralComparable
  {
    /// <summary>
    /// DebuggerBrowsable Never hides each backing field, so the debugger shows every value once,
    /// through its property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int scan;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int timeMs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string category;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string subject;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string expected;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string actual;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int Scan => scan;
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int TimeMs => timeMs;
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Category => category;
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Subject => subject;
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Expected => expected;
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string Actual => actual;
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RtShadowMismatchRecord))]
    public RtShadowMismatchRecord(int scan, int timeMs, string category, string subject, string expected, string actual)
    {
      this.scan = scan;
      this.timeMs = timeMs;
      this.category = category;
      this.subject = subject;
      this.expected = expected;
      this.actual = actual;
    }
    /// <summary>
    /// The %+A format prints the record in FSharp.Core structured form with field names, and the
    /// format object is built anew on every call.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RtShadowMismatchRecord, string>>(
      new
        PrintfFormat<FSharpFunc<RtShadowMismatchRecord, string>, Unit, string, string,
          RtShadowMismatchRecord>(
          "%+A")).Invoke(this);

    public int CompareTo(RtShadowMismatchRecord obj)
    {
      // A null argument counts as smaller than any record, so the result is 1.
      if (obj == null) return 1;
      // This yields -1, 0 or 1 without subtracting, so extreme values cannot overflow; for
      // example, scan 3 against scan 7 gives 0 - 1 = -1.
      int result = (this.scan > obj.scan ? 1 : 0) - (this.scan < obj.scan ? 1 : 0);
      if (result != 0) return result;
      return ScanHelpers.CompareMismatchRecord(this, obj, null);
    }

    /// <summary>
    /// A null object casts to null and returns 1, while an object of another type throws
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => this.CompareTo((RtShadowMismatchRecord) obj);
    public int CompareTo(object obj, IComparer comp)
    {
      var other = (RtShadowMismatchRecord) obj;
      if (other == null) return 1;
      int result = (this.scan > other.scan ? 1 : 0) - (this.scan < other.scan ? 1 : 0);
      if (result != 0) return result;
      // The Scan-first order matches the other overload, but ties go to
      // CompareMismatchRecordOrdered rather than CompareMismatchRecord.
      return ScanHelpers.CompareMismatchRecordOrdered(this, other, null);
    }
    public int GetHashCode(IEqualityComparer comp) => ScanHelpers.HashMismatchRecord(this, null);
    /// <summary>
    /// This forwards to the structural overload with the generic equality comparer from
    /// FSharp.Core, and that overload hashes through ScanHelpers.
    /// </summary>
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// The check runs field by field with string.Equals, which is ordinal and counts two null
    /// strings as equal; a null obj gives false.
    /// </summary>
    public bool Equals(RtShadowMismatchRecord obj, IEqualityComparer comp) =>
      obj != null && this.scan == obj.scan && 
        this.timeMs == obj.timeMs && string.Equals(this.category, obj.category) && 
        string.Equals(this.subject, obj.subject) && string.Equals(this.expected, obj.expected) && 
        string.Equals(this.actual, obj.actual);
    public bool Equals(object obj, IEqualityComparer comp) =>
      obj is RtShadowMismatchRecord other && this.Equals(other, comp);
    public bool Equals(RtShadowMismatchRecord obj) =>
      obj != null && this.scan == obj.scan && 
        this.timeMs == obj.timeMs && string.Equals(this.category, obj.category) && 
        string.Equals(this.subject, obj.subject) && string.Equals(this.expected, obj.expected) && 
        string.Equals(this.actual, obj.actual);
    /// <summary>
    /// A null argument or one of another type fails the pattern match, so the method returns false
    /// instead of throwing.
    /// </summary>
    public sealed override bool Equals(object obj) =>
      obj is RtShadowMismatchRecord other && this.Equals(other);
  }
}
