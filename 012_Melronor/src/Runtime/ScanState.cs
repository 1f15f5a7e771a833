/*
 * Records the state of a scan as nineteen values: integer counters such as ScanIndex, EligClock,
 * TimeMs, ExitCount, NextTokenId and OriginBootStage, plus F# maps and sets keyed by strings or
 * ints. The constructor stores every value as given and the properties only read them back.
 * Ordering ranks by ScanIndex first and hands ties to ComparisonHelpers. Equality and hashing also
 * go through ComparisonHelpers, and the comparer-taking Equals checks ScanIndex and EligClock
 * directly before it calls its helper. The object overloads of Equals and CompareTo cast and then
 * forward to the typed ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Rt;
using PlantFeatures;
namespace Melronor.Runtime
{
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class ScanState : IEquatable<ScanState>, IComparable<ScanState>, IComparable, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int scanIndex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int eligClock;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int timeMs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int exitCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int nextTokenId;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, WorkRuntimeState> works;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<int, FSharpList<int>> edgeConsumed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<int, FSharpList<int>> mergedSubRoots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<int, FSharpList<int>> batchSubRoots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<int> traceDroppedRoots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<int> traceExitedRoots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<int> traceScrappedRoots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, ScalarValue> tokenFields;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, FSharpMap<string, ScalarValue>> workTokenFields;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, FSharpSet<string>> workTokenOwned;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, FSharpSet<string>> workWriteMask;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<Tuple<int, string, int, int>, ForkBranchWrite> forkWrites;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<int, Tuple<string, string>> heteroViolations;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int originBootStage;
    [CompilationMapping(SourceConstructFlags.Field)]
    public int ScanIndex
    {
      [DebuggerNonUserCode]
      get { return this.scanIndex; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int EligClock
    {
      [DebuggerNonUserCode]
      get { return this.eligClock; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int TimeMs
    {
      [DebuggerNonUserCode]
      get { return this.timeMs; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int ExitCount
    {
      [DebuggerNonUserCode]
      get { return this.exitCount; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public int NextTokenId
    {
      [DebuggerNonUserCode]
      get { return this.nextTokenId; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpMap<string, WorkRuntimeState> Works
    {
      [DebuggerNonUserCode]
      get { return this.works; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpMap<int, FSharpList<int>> EdgeConsumed
    {
      [DebuggerNonUserCode]
      get { return this.edgeConsumed; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpMap<int, FSharpList<int>> MergedSubRoots
    {
      [DebuggerNonUserCode]
      get { return this.mergedSubRoots; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpMap<int, FSharpList<int>> BatchSubRoots
    {
      [DebuggerNonUserCode]
      get { return this.batchSubRoots; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FSharpSet<int> TraceDroppedRoots
    {
      [DebuggerNonUserCode]
      get { return this.traceDroppedRoots; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FSharpSet<int> TraceExitedRoots
    {
      [DebuggerNonUserCode]
      get { return this.traceExitedRoots; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public FSharpSet<int> TraceScrappedRoots
    {
      [DebuggerNonUserCode]
      get { return this.traceScrappedRoots; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public FSharpMap<string, ScalarValue> TokenFields
    {
      [DebuggerNonUserCode]
      get { return this.tokenFields; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public FSharpMap<string, FSharpMap<string, ScalarValue>> WorkTokenFields
    {
      [DebuggerNonUserCode]
      get { return this.workTokenFields; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public FSharpMap<string, FSharpSet<string>> WorkTokenOwned
    {
      [DebuggerNonUserCode]
      get { return this.workTokenOwned; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public FSharpMap<string, FSharpSet<string>> WorkWriteMask
    {
      [DebuggerNonUserCode]
      get { return this.workWriteMask; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 16)]
    public FSharpMap<Tuple<int, string, int, int>, ForkBranchWrite> ForkWrites
    {
      [DebuggerNonUserCode]
      get { return this.forkWrites; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 17)]
    public FSharpMap<int, Tuple<string, string>> HeteroViolations
    {
      [DebuggerNonUserCode]
      get { return this.heteroViolations; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 18)]
    public int OriginBootStage
    {
      [DebuggerNonUserCode]
      get { return this.originBootStage; }
    }
    /// <summary>
    /// Positional order matches the CompilationMapping indices 0 to 18 of the properties; swapping
    /// two int arguments still compiles, so callers must keep this order.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScanState))]
    public ScanState(int scanIndex, int eligClock, int timeMs, int exitCount, int nextTokenId, FSharpMap<string, WorkRuntimeState> works, FSharpMap<int, FSharpList<int>> edgeConsumed, FSharpMap<int, FSharpList<int>> mergedSubRoots, FSharpMap<int, FSharpList<int>> batchSubRoots, FSharpSet<int> traceDroppedRoots, FSharpSet<int> traceExitedRoots, FSharpSet<int> traceScrappedRoots, FSharpMap<string, ScalarValue> tokenFields, FSharpMap<string, FSharpMap<string, ScalarValue>> workTokenFields, FSharpMap<string, FSharpSet<string>> workTokenOwned, FSharpMap<string, FSharpSet<string>> workWriteMask, FSharpMap<Tuple<int, string, int, int>, ForkBranchWrite> forkWrites, FSharpMap<int, Tuple<string, string>> heteroViolations, int originBootStage)
    {
      this.scanIndex = scanIndex;
      this.eligClock = eligClock;
      this.timeMs = timeMs;
      this.exitCount = exitCount;
      this.nextTokenId = nextTokenId;
      this.works = works;
      this.edgeConsumed = edgeConsumed;
      this.mergedSubRoots = mergedSubRoots;
      this.batchSubRoots = batchSubRoots;
      this.traceDroppedRoots = traceDroppedRoots;
      this.traceExitedRoots = traceExitedRoots;
      this.traceScrappedRoots = traceScrappedRoots;
      this.tokenFields = tokenFields;
      this.workTokenFields = workTokenFields;
      this.workTokenOwned = workTokenOwned;
      this.workWriteMask = workWriteMask;
      this.forkWrites = forkWrites;
      this.heteroViolations = heteroViolations;
      this.originBootStage = originBootStage;
    }
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScanState, string>>(new PrintfFormat<FSharpFunc<ScanState, string>, Unit, string, string, ScanState>("%+A")).Invoke(this);
    /// <summary>
    /// Ranks by ScanIndex first: a state with ScanIndex 3 sorts before one with 5 whatever the
    /// other fields hold, and only equal indices reach CompareScanStateCounters. A null argument
    /// ranks below this instance, so the result is 1.
    /// </summary>
    public int CompareTo(ScanState obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int compareTo = this.ScanIndex.CompareTo(obj.ScanIndex);
          if (compareTo != 0) return compareTo;
          return ComparisonHelpers.CompareScanStateCounters(this, obj, null);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }
    /// <summary>
    /// The cast throws InvalidCastException for a non-ScanState argument; a null argument casts to
    /// null and yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((ScanState)obj);
    /// <summary>
    /// Same ScanIndex-first ordering as CompareTo(ScanState), but the supplied comparer is handed
    /// to CompareScanStateCountersWith for breaking ties.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      ScanState obj2 = (ScanState)obj;
      if (this != null)
      {
        if (obj2 != null)
        {
          int compareTo = this.ScanIndex.CompareTo(obj2.ScanIndex);
          if (compareTo != 0) return compareTo;
          return ComparisonHelpers.CompareScanStateCountersWith(comp, this, obj2, null);
        }
        return 1;
      }
      if (obj2 != null)
      {
        return -1;
      }
      return 0;
    }
    /// <summary>
    /// The whole hash comes from HashScanState with the given comparer; states that Equals treats
    /// as equal must get equal hashes here, so a field added to one helper belongs in the other.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return ComparisonHelpers.HashScanState(comp, this, null);
      }
      return 0;
    }
    /// <summary>
    /// Routes to GetHashCode(IEqualityComparer) with LanguagePrimitives.GenericEqualityComparer, so
    /// dictionaries and F# collections that hash a ScanState get the structural hash.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// ScanIndex and EligClock are compared directly first, so states that differ in either are
    /// rejected without calling EqualScanStates; a null argument gives false.
    /// </summary>
    public bool Equals(ScanState obj, IEqualityComparer comp)
    {
      if (this != null && obj != null)
        return this.ScanIndex == obj.ScanIndex && this.EligClock == obj.EligClock && ComparisonHelpers.EqualScanStates(this, obj, comp, null);
      else return false;
    }
    /// <summary>
    /// as yields null for a null or non-ScanState argument, which returns false instead of
    /// throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      ScanState scanState = this;
      ScanState scanState2 = obj as ScanState;
      if (scanState2 != null)
      {
        return scanState.Equals(scanState2, comp);
      }
      return false;
    }
    /// <summary>
    /// Uses EqualScanStateFields, which takes no comparer, unlike the comparer-taking overload
    /// above; a null argument returns false.
    /// </summary>
    public bool Equals(ScanState obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          return ComparisonHelpers.EqualScanStateFields(this, obj, null);
        }
        return false;
      }
      if ((obj != null))
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Object override, so Dictionary, HashSet and List.Contains use the typed comparison; anything
    /// that is not a ScanState is unequal.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      ScanState scanState = obj as ScanState;
      if (scanState != null)
      {
        return this.Equals(scanState);
      }
      return false;
    }
  }
}
