/*
 * Defines two immutable record types with value semantics. ObservedArtifactScan pairs a prepared
 * scan with its observed instruction trace. ArtifactTraceContext holds eleven values: run and
 * attempt identifiers, several SHA-256 strings, a scan period, a subscription identity, a skip
 * flag and a map of source spans. Each type implements equality, ordering and hashing.
 * ObservedArtifactScan handles both of its fields directly, while ArtifactTraceContext checks its
 * leading string fields itself and hands the rest to ArtifactScanComparers. Fields are assigned
 * only in the constructors and exposed through read-only properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.ArtifactScan
{
  /// <summary>
  /// An immutable record of a prepared scan and the trace observed for it. Equality and ordering
  /// look at Prepared first and Observation second, so two scans of the same preparation are
  /// ordered by their traces.
  /// </summary>
  [Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class ObservedArtifactScan : IEquatable<ObservedArtifactScan>, IComparable<ObservedArtifactScan>, IComparable, IStructuralEquatable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal PreparedArtifactScan preparedScan;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ArtifactInstructionTrace instructionTrace;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public PreparedArtifactScan Prepared
    {
      [DebuggerNonUserCode]
      get
      {
        return preparedScan;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public ArtifactInstructionTrace Observation
    {
      [DebuggerNonUserCode]
      get
      {
        return instructionTrace;
      }
    }

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ObservedArtifactScan))]
    public ObservedArtifactScan(PreparedArtifactScan prepared, ArtifactInstructionTrace observation)
    {
      preparedScan = prepared;
      instructionTrace = observation;
    }

    public override string ToString()
    {
      // The "%+A" format prints the record with its field names through the F# structured printer.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ObservedArtifactScan, string>>((global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ObservedArtifactScan, string>, Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ObservedArtifactScan, string>, Microsoft.FSharp.Core.Unit, string, string, ObservedArtifactScan>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders lexicographically. A null argument returns 1, so null sorts before any instance. When
    /// both are present, the prepared scans decide unless they compare equal, and then the traces
    /// decide.
    /// </summary>
    public int CompareTo(ObservedArtifactScan obj)
    {
      if (this != null)
      {
        if (obj == null)
        {
          return 1;
        }
        // GenericComparer is the F# structural comparer, so nested records and collections are
        // compared by content rather than by reference.
        int num = LanguagePrimitives.GenericComparer.Compare(preparedScan, obj.preparedScan);
        if (num < 0)
        {
          return num;
        }
        else if (num > 0)
        {
          return num;
        }

        // Reached only when the prepared scans compare equal. For example, equal preparations with
        // traces that compare at -1 give -1.
        return LanguagePrimitives.GenericComparer.Compare(instructionTrace, obj.instructionTrace);
      }

      if (obj != null)
      {
        return -1;
      }

      return 0;
    }

    public int CompareTo(object obj)
    {
      // The cast throws InvalidCastException for an object of another type. A null casts cleanly
      // and yields 1.
      return CompareTo((ObservedArtifactScan)obj);
    }

    /// <summary>
    /// Follows the same lexicographic order as the typed CompareTo, but uses the caller's comparer
    /// for both fields, so custom structural comparison reaches into the nested values.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      var val = (ObservedArtifactScan)obj;
      if (this != null)
      {
        if ((ObservedArtifactScan)obj == null)
        {
          return 1;
        }
        int num = comp.Compare(preparedScan, val.preparedScan);
        if (num < 0)
        {
          return num;
        }
        else if (num > 0)
        {
          return num;
        }

        return comp.Compare(instructionTrace, val.instructionTrace);
      }

      if ((ObservedArtifactScan)obj != null)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Folds the two field hashes into an accumulator that starts at 0: trace first, then prepared
    /// scan. Each step adds the constant, the field hash and a shifted copy of the accumulator; int
    /// arithmetic wraps silently on overflow. With an accumulator of 0, the first step yields the
    /// constant plus the trace hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        num = -1640531527 + (instructionTrace.GetHashCode(comp) + (((num << 6) + (num >> 2)) | 0));
        // The trailing "| 0" leaves the sum unchanged. Because the prepared hash is mixed last,
        // swapping the fold order would change every hash value.
        return -1640531527 + (preparedScan.GetHashCode(comp) + (((num << 6) + (num >> 2)) | 0)) | 0;
      }

      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Uses the F# generic equality comparer, so hashing is structural and lines up with the
      // comparer-based Equals.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Stops at the first mismatch: if the prepared scans differ, the traces are never compared.
    /// Both fields are checked with the supplied comparer.
    /// </summary>
    public bool Equals(ObservedArtifactScan obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj == null)
        {
          return false;
        }
        if (!preparedScan.Equals(obj.preparedScan, comp))
        {
          return false;
        }

        return instructionTrace.Equals(obj.instructionTrace, comp);
      }

      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      ObservedArtifactScan obj2 = this;
      // Any non-ObservedArtifactScan argument, null included, gives false rather than throwing.
      if (obj is ObservedArtifactScan obj3)
      {
        return obj2.Equals(obj3, comp);
      }

      return false;
    }

    /// <summary>
    /// Uses each field's own Equals without a comparer, so the result depends on how those types
    /// define plain equality.
    /// </summary>
    public bool Equals(ObservedArtifactScan obj)
    {
      if (this != null)
      {
        if (obj == null)
        {
          return false;
        }
        if (!preparedScan.Equals(obj.preparedScan))
        {
          return false;
        }

        return instructionTrace.Equals(obj.instructionTrace);
      }

      return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      if (obj is ObservedArtifactScan obj2)
      {
        return Equals(obj2);
      }

      return false;
    }
  }
  /// <summary>
  /// An immutable record describing the context of one traced scan. Its eleven fields follow the
  /// order of the CompilationMapping indices 0 through 10, which is also the constructor's
  /// parameter order.
  /// </summary>
  [Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class ArtifactTraceContext : IEquatable<ArtifactTraceContext>, IComparable<ArtifactTraceContext>, IComparable, IStructuralEquatable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string runId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string attemptId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string manifestSha256;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string loadedArtifactSha256;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string expectedArtifactSha256;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string sourceMapSha256;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string expectedSourceMapSha256;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long scanPeriodNs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string subscriptionIdentity;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool pouSkipped;

    /// <summary>
    /// An F# immutable map from an int key to a pair of ints. Because it is an immutable ordered
    /// map, sharing it between records cannot let one record change another's spans.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<int, global::System.Tuple<int, int>> sourceSpansByIndex;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string RunId
    {
      [DebuggerNonUserCode]
      get
      {
        return runId;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string AttemptId
    {
      [DebuggerNonUserCode]
      get
      {
        return attemptId;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string ManifestSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return manifestSha256;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string LoadedArtifactSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return loadedArtifactSha256;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string ExpectedArtifactSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return expectedArtifactSha256;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public string SourceMapSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return sourceMapSha256;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public string ExpectedSourceMapSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return expectedSourceMapSha256;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public long ScanPeriodNs
    {
      [DebuggerNonUserCode]
      get
      {
        return scanPeriodNs;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public string SubscriptionIdentity
    {
      [DebuggerNonUserCode]
      get
      {
        return subscriptionIdentity;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public bool PouSkipped
    {
      [DebuggerNonUserCode]
      get
      {
        return pouSkipped;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public FSharpMap<int, Tuple<int, int>> SourceSpansByIndex
    {
      [DebuggerNonUserCode]
      get
      {
        return sourceSpansByIndex;
      }
    }

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ArtifactTraceContext))]
    public ArtifactTraceContext(string runId, string attemptId, string manifestSha256, string loadedArtifactSha256, string expectedArtifactSha256, string sourceMapSha256, string expectedSourceMapSha256, long scanPeriodNs, string subscriptionIdentity, bool pouSkipped, FSharpMap<int, Tuple<int, int>> sourceSpansByIndex)
    {
      this.runId = runId;
      this.attemptId = attemptId;
      this.manifestSha256 = manifestSha256;
      this.loadedArtifactSha256 = loadedArtifactSha256;
      this.expectedArtifactSha256 = expectedArtifactSha256;
      this.sourceMapSha256 = sourceMapSha256;
      this.expectedSourceMapSha256 = expectedSourceMapSha256;
      this.scanPeriodNs = scanPeriodNs;
      this.subscriptionIdentity = subscriptionIdentity;
      this.pouSkipped = pouSkipped;
      this.sourceSpansByIndex = sourceSpansByIndex;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactTraceContext, string>>((global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ArtifactTraceContext, string>, Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ArtifactTraceContext, string>, Microsoft.FSharp.Core.Unit, string, string, ArtifactTraceContext>("%+A")).Invoke(this);
    }

    public int CompareTo(ArtifactTraceContext obj)
    {
      if (this != null)
      {
        if (obj == null)
        {
          return 1;
        }
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        // string.CompareOrdinal compares raw character codes and treats null as less than any
        // non-null string. The result is therefore culture-independent, and a null runId sorts
        // first.
        int num = string.CompareOrdinal(runId, obj.runId);
        if (num < 0)
        {
          return num;
        }
        else if (num > 0)
        {
          return num;
        }

        IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
        // A negative attemptId result is returned at once. Zero or positive results do not end the
        // comparison here.
        int num2 = string.CompareOrdinal(attemptId, obj.attemptId);
        if (num2 < 0)
        {
          return num2;
        }

        // Passes the attemptId result, which is zero or positive at this point, together with both
        // records to CompareContextNames. That helper produces the final ordering.
        return ArtifactScanComparers.CompareContextNames(this, obj, num2, null);
      }

      if (obj != null)
      {
        return -1;
      }

      return 0;
    }

    public int CompareTo(object obj)
    {
      // The cast throws for an object of another type. A null argument is compared as a null
      // record and gives 1.
      return CompareTo((ArtifactTraceContext)obj);
    }

    /// <summary>
    /// Follows the same order as the typed CompareTo for runId and attemptId. The supplied comparer
    /// is handed to CompareContextNamesWithComparer along with the attemptId result.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      var val = (ArtifactTraceContext)obj;
      if (this != null)
      {
        if ((ArtifactTraceContext)obj == null)
        {
          return 1;
        }
        int num = string.CompareOrdinal(runId, val.runId);
        if (num < 0)
        {
          return num;
        }
        else if (num > 0)
        {
          return num;
        }

        int num2 = string.CompareOrdinal(attemptId, val.attemptId);
        if (num2 < 0)
        {
          return num2;
        }

        return ArtifactScanComparers.CompareContextNamesWithComparer(comp, this, val, num2, null);
      }

      if ((ArtifactTraceContext)obj != null)
      {
        return -1;
      }

      return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        // The hash comes entirely from ContextHashCode with the caller's comparer. To keep hashing
        // consistent with Equals, that helper and the equality helpers must agree on which fields
        // they use.
        return ArtifactScanComparers.ContextHashCode(comp, this, null);
      }

      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Defaults to the F# generic equality comparer, the same one used by the comparer-based
      // Equals path.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ArtifactTraceContext obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj == null)
        {
          return false;
        }
        // The static string.Equals is an ordinal, case-sensitive comparison and treats two nulls
        // as equal, so null identifiers match each other.
        if (!string.Equals(runId, obj.runId))
        {
          return false;
        }

        if (!string.Equals(attemptId, obj.attemptId))
        {
          return false;
        }

        // runId and attemptId have matched by this point. ContextEqualsWithComparer settles the
        // remaining comparison using the supplied comparer.
        return ArtifactScanComparers.ContextEqualsWithComparer(this, obj, comp, null);
      }

      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      ArtifactTraceContext val = this;
      if (obj is ArtifactTraceContext obj2)
      {
        // The conditional passes comp through unchanged, including when it is null.
        return val.Equals(obj2, comp != null ? comp : null);
      }

      return false;
    }

    /// <summary>
    /// Only runId is checked locally. Everything after that, attemptId included, is decided by
    /// ContextStructuralEquals for the two records.
    /// </summary>
    public bool Equals(ArtifactTraceContext obj)
    {
      if (this != null)
      {
        if (obj == null)
        {
          return false;
        }
        if (!string.Equals(runId, obj.runId))
        {
          return false;
        }

        return ArtifactScanComparers.ContextStructuralEquals(this, obj, null);
      }

      return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      // Arguments of any other type, and null, give false.
      if (obj is ArtifactTraceContext obj2)
      {
        return Equals(obj2);
      }

      return false;
    }
  }
}
