/*
 * Defines two immutable record types: a divergence entry holding a code, a severity, a summary and
 * a list of affected element names, and a coverage ledger holding expected and mapped identifier
 * lists for works, edges, calls, mutex pairs and zone mutexes, plus a list of omitted ids. Each
 * type sets internal fields once in its constructor and exposes them through read-only properties.
 * Both implement structural equality, hashing and ordering, so instances can be compared, sorted
 * or used as keys. The entry does all of this inline, field by field in declaration order. The
 * ledger checks its leading lists itself and passes both instances to
 * ExportConstants.GrafcetComparers for the rest.
 */
using System;

namespace Melronor.Export.PlcOpen
{
  /// <summary>
  /// Record with value semantics: two entries are equal, and sort together, when all four fields
  /// match; reference identity plays no part.
  /// </summary>
  [Serializable]
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class GrafcetDivergenceEntry : IEquatable<GrafcetDivergenceEntry>, System.Collections.IStructuralEquatable, IComparable<GrafcetDivergenceEntry>, IComparable, System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Backing fields are hidden from the debugger so that only the matching public properties show
    /// there.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string code;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string severity;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string summary;
    /// <summary>
    /// Compared and hashed element by element, never by reference; the equality, hashing and
    /// comparison members call methods on it without a null check, so it must be a list (the empty
    /// list is a valid value).
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> affectedElements;

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Code => code;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string Severity => severity;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string Summary => summary;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public Microsoft.FSharp.Collections.FSharpList<string> AffectedElements => affectedElements;

    /// <summary>
    /// Stores the arguments as given, without validation; null strings are tolerated by every
    /// comparison and hash below, because ordinal string comparison and the hash guard both handle
    /// null.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetDivergenceEntry))]
    public GrafcetDivergenceEntry(string code, string severity, string summary, Microsoft.FSharp.Collections.FSharpList<string> affectedElements)
    {
      this.code = code;
      this.severity = severity;
      this.summary = summary;
      this.affectedElements = affectedElements;
    }

    /// <summary>
    /// The "%+A" format prints the record structurally, with field names and values, including each
    /// element of the affected list.
    /// </summary>
    public override string ToString() => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<GrafcetDivergenceEntry, string>, Microsoft.FSharp.Core.Unit, string, string, GrafcetDivergenceEntry>("%+A")).Invoke(this);

    /// <summary>
    /// Lexicographic order over code, severity, summary and then the list, stopping at the first
    /// field that differs. Strings compare ordinally, so code "Z" sorts before "a" (0x5A &lt;
    /// 0x61), and a null string sorts before any non-null one. A null argument counts as smaller,
    /// giving 1.
    /// </summary>
    public int CompareTo(GrafcetDivergenceEntry obj)
    {
      if (obj == null) return 1;
      int result = string.CompareOrdinal(code, obj.code);
      if (result != 0) return result;
      result = string.CompareOrdinal(severity, obj.severity);
      if (result != 0) return result;
      result = string.CompareOrdinal(summary, obj.summary);
      if (result != 0) return result;
      return affectedElements.CompareTo((object)obj.affectedElements, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object of another type; a null reference passes
    /// through and yields 1 from the typed overload.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((GrafcetDivergenceEntry)obj);

    /// <summary>
    /// Same field order as the typed CompareTo, but the supplied comparer is applied only to the
    /// list; the three strings are still compared ordinally.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
      GrafcetDivergenceEntry other = (GrafcetDivergenceEntry)obj;
      if (other == null) return 1;
      int result = string.CompareOrdinal(code, other.code);
      if (result != 0) return result;
      result = string.CompareOrdinal(severity, other.severity);
      if (result != 0) return result;
      result = string.CompareOrdinal(summary, other.summary);
      if (result != 0) return result;
      return affectedElements.CompareTo((object)other.affectedElements, comp);
    }

    /// <summary>
    /// Folds the fields in reverse declaration order: list first, then summary, severity and code.
    /// Each step adds the constant, the field's hash and a shifted mix of the running value. The
    /// first step starts from 0, so it yields -1640531527 plus the list hash; null strings
    /// contribute 0.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
      int hash = 0;
      // The comparer is passed down to the list so that element hashing matches the comparer used
      // by Equals(object, IEqualityComparer).
      hash = -1640531527 + (affectedElements.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((summary == null ? 0 : summary.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((severity == null ? 0 : severity.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((code == null ? 0 : code.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Uses the F# generic equality comparer so that the parameterless hash agrees with structural
    /// list equality.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Only the list comparison uses comp; the strings always use string.Equals, which is ordinal
    /// and case-sensitive, and the &amp;&amp; chain stops at the first mismatch.
    /// </summary>
    public bool Equals(GrafcetDivergenceEntry obj, System.Collections.IEqualityComparer comp)
    {
      if (obj == null) return false;
      return string.Equals(code, obj.code)
        && string.Equals(severity, obj.severity)
        && string.Equals(summary, obj.summary)
        && affectedElements.Equals((object)obj.affectedElements, comp);
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp) => (obj is GrafcetDivergenceEntry other) && Equals(other, comp);

    /// <summary>
    /// The list is compared element by element with F# generic equality, so two separately built
    /// lists with the same strings in the same order count as equal.
    /// </summary>
    public bool Equals(GrafcetDivergenceEntry obj)
    {
      if (obj == null) return false;
      return string.Equals(code, obj.code)
        && string.Equals(severity, obj.severity)
        && string.Equals(summary, obj.summary)
        && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(affectedElements, obj.affectedElements);
    }

    /// <summary>
    /// Unlike CompareTo(object), a null or foreign-typed argument returns false here instead of
    /// throwing.
    /// </summary>
    public sealed override bool Equals(object obj) => (obj is GrafcetDivergenceEntry other) && Equals(other);
  }

  /// <summary>
  /// Record whose equality, hashing and ordering cover all eleven lists; the members below check
  /// only a leading subset inline and pass the remainder to ExportConstants.GrafcetComparers.
  /// </summary>
  [Serializable]
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class GrafcetCoverageLedger : IEquatable<GrafcetCoverageLedger>, System.Collections.IStructuralEquatable, IComparable<GrafcetCoverageLedger>, IComparable, System.Collections.IStructuralComparable
  {
    /// <summary>
    /// The fields come in expected/mapped pairs, one pair per category, followed by omittedIds,
    /// which has no mapped counterpart.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> expectedWorkIds;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> mappedWorkIds;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> expectedEdgeUids;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> mappedEdgeUids;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> expectedCallIds;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> mappedCallIds;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> expectedMutexPairs;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> mappedMutexPairs;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> expectedZoneMutexes;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> mappedZoneMutexes;
    /// <summary>
    /// The only list without an expected/mapped partner; it is last in declaration order, so it is
    /// weighed last wherever the fields are compared in order.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> omittedIds;

    /// <summary>
    /// The property returns the stored list itself; F# lists are immutable, so a caller cannot
    /// change the ledger through it.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public Microsoft.FSharp.Collections.FSharpList<string> ExpectedWorkIds => expectedWorkIds;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Microsoft.FSharp.Collections.FSharpList<string> MappedWorkIds => mappedWorkIds;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public Microsoft.FSharp.Collections.FSharpList<string> ExpectedEdgeUids => expectedEdgeUids;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public Microsoft.FSharp.Collections.FSharpList<string> MappedEdgeUids => mappedEdgeUids;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public Microsoft.FSharp.Collections.FSharpList<string> ExpectedCallIds => expectedCallIds;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public Microsoft.FSharp.Collections.FSharpList<string> MappedCallIds => mappedCallIds;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public Microsoft.FSharp.Collections.FSharpList<string> ExpectedMutexPairs => expectedMutexPairs;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public Microsoft.FSharp.Collections.FSharpList<string> MappedMutexPairs => mappedMutexPairs;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public Microsoft.FSharp.Collections.FSharpList<string> ExpectedZoneMutexes => expectedZoneMutexes;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public Microsoft.FSharp.Collections.FSharpList<string> MappedZoneMutexes => mappedZoneMutexes;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public Microsoft.FSharp.Collections.FSharpList<string> OmittedIds => omittedIds;

    /// <summary>
    /// Assigns the eleven lists in parameter order without validation. expectedWorkIds,
    /// mappedWorkIds, expectedEdgeUids and mappedEdgeUids are dereferenced directly by the members
    /// below, so they must be non-null lists.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetCoverageLedger))]
    public GrafcetCoverageLedger(Microsoft.FSharp.Collections.FSharpList<string> expectedWorkIds, Microsoft.FSharp.Collections.FSharpList<string> mappedWorkIds, Microsoft.FSharp.Collections.FSharpList<string> expectedEdgeUids, Microsoft.FSharp.Collections.FSharpList<string> mappedEdgeUids, Microsoft.FSharp.Collections.FSharpList<string> expectedCallIds, Microsoft.FSharp.Collections.FSharpList<string> mappedCallIds, Microsoft.FSharp.Collections.FSharpList<string> expectedMutexPairs, Microsoft.FSharp.Collections.FSharpList<string> mappedMutexPairs, Microsoft.FSharp.Collections.FSharpList<string> expectedZoneMutexes, Microsoft.FSharp.Collections.FSharpList<string> mappedZoneMutexes, Microsoft.FSharp.Collections.FSharpList<string> omittedIds)
    {
      this.expectedWorkIds = expectedWorkIds;
      this.mappedWorkIds = mappedWorkIds;
      this.expectedEdgeUids = expectedEdgeUids;
      this.mappedEdgeUids = mappedEdgeUids;
      this.expectedCallIds = expectedCallIds;
      this.mappedCallIds = mappedCallIds;
      this.expectedMutexPairs = expectedMutexPairs;
      this.mappedMutexPairs = mappedMutexPairs;
      this.expectedZoneMutexes = expectedZoneMutexes;
      this.mappedZoneMutexes = mappedZoneMutexes;
      this.omittedIds = omittedIds;
    }

    public override string ToString() => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<GrafcetCoverageLedger, string>, Microsoft.FSharp.Core.Unit, string, string, GrafcetCoverageLedger>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by expectedWorkIds, then mappedWorkIds, then expectedEdgeUids; for example, ledgers
    /// whose expectedWorkIds differ are ordered by those lists alone. Only when all three lists tie
    /// is the decision passed on.
    /// </summary>
    public int CompareTo(GrafcetCoverageLedger obj)
    {
      if (obj == null) return 1;
      // The F# generic comparer orders list elements structurally; the string elements compare
      // ordinally.
      System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int result = expectedWorkIds.CompareTo((object)obj.expectedWorkIds, comp);
      if (result != 0) return result;
      result = mappedWorkIds.CompareTo((object)obj.mappedWorkIds, comp);
      if (result != 0) return result;
      result = expectedEdgeUids.CompareTo((object)obj.expectedEdgeUids, comp);
      if (result != 0) return result;
      // Reached only when the first three lists are equal; CompareCoverageLedgers receives both
      // ledgers and decides the order.
      return ExportConstants.GrafcetComparers.CompareCoverageLedgers(this, obj, null);
    }

    public int CompareTo(object obj) => CompareTo((GrafcetCoverageLedger)obj);

    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
      // As with the entry, a foreign-typed argument makes this cast throw, while null leads to a
      // return value of 1.
      GrafcetCoverageLedger other = (GrafcetCoverageLedger)obj;
      if (other == null) return 1;
      int result = expectedWorkIds.CompareTo((object)other.expectedWorkIds, comp);
      if (result != 0) return result;
      result = mappedWorkIds.CompareTo((object)other.mappedWorkIds, comp);
      if (result != 0) return result;
      result = expectedEdgeUids.CompareTo((object)other.expectedEdgeUids, comp);
      if (result != 0) return result;
      // The caller's comparer is passed on, so the delegated part orders its lists the same way as
      // the three lists above.
      return ExportConstants.GrafcetComparers.CompareCoverageLedgersWith(comp, this, other, null);
    }

    /// <summary>
    /// The hash is computed entirely by HashCoverageLedger, so it must stay consistent with both
    /// Equals overloads when any of them changes.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) => ExportConstants.GrafcetComparers.HashCoverageLedger(comp, this, null);

    /// <summary>
    /// Supplies the F# generic equality comparer, as the entry type does, so that the parameterless
    /// hash uses structural list hashing.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Checks the first four lists inline with the given comparer, stopping at the first mismatch,
    /// then passes the comparer to CoverageLedgersEqualWith for the rest.
    /// </summary>
    public bool Equals(GrafcetCoverageLedger obj, System.Collections.IEqualityComparer comp)
    {
      if (obj == null) return false;
      return expectedWorkIds.Equals((object)obj.expectedWorkIds, comp)
        && mappedWorkIds.Equals((object)obj.mappedWorkIds, comp)
        && expectedEdgeUids.Equals((object)obj.expectedEdgeUids, comp)
        && mappedEdgeUids.Equals((object)obj.mappedEdgeUids, comp)
        && ExportConstants.GrafcetComparers.CoverageLedgersEqualWith(this, obj, comp, null);
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp) => (obj is GrafcetCoverageLedger other) && Equals(other, comp);

    /// <summary>
    /// Only expectedWorkIds is compared inline, using F# generic equality; if it matches, every
    /// further check is made by CoverageLedgersEqual.
    /// </summary>
    public bool Equals(GrafcetCoverageLedger obj)
    {
      if (obj == null) return false;
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(expectedWorkIds, obj.expectedWorkIds)
        && ExportConstants.GrafcetComparers.CoverageLedgersEqual(this, obj, null);
    }

    /// <summary>
    /// Returns false for null or any other type, so mixing ledgers with other objects in a
    /// collection never throws here.
    /// </summary>
    public sealed override bool Equals(object obj) => (obj is GrafcetCoverageLedger other) && Equals(other);
  }
}
