/*
 * Defines three record types for run data: an input image of one scan (run ID, manifest hash, scan
 * stamp and a map of plant values), a call receipt that links caller and target work IDs, exec IDs
 * and a phase, and a writer identity with an optional call link. Each type gives structural
 * equality, ordering and hashing over its fields, and the typed, object and comparer overloads all
 * route to one shared routine per type. The image and writer compare fields in declaration order
 * but mix them into the hash in reverse order. The receipt compares its leading key fields itself
 * and hands the remaining comparison and its hashing to SilsComparisonHelpers.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.Runtime {
  /// <summary>
  /// One input snapshot. Ordering checks runId, then manifestSha256, then the scan stamp, then the
  /// value map, and each step is reached only when all earlier fields tie. Equality and hashing
  /// read the same four fields, so equal images hash alike.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class SilsInputImage : IEquatable<SilsInputImage>, System.Collections.IStructuralEquatable, IComparable<SilsInputImage>, IComparable, System.Collections.IStructuralComparable {
    /// <summary>
    /// Added at every Mix step, so even an all-zero field sequence gives a non-zero hash.
    /// </summary>
    private const int HashSeed = -1640531527;
    internal string runId;
    internal string manifestSha256;
    internal long scanStamp;
    internal FSharpMap<string, PlantValue> plantValues;
    public string RunId {
      [DebuggerNonUserCode]
      get => runId;
    }
    public string ManifestSha256 {
      [DebuggerNonUserCode]
      get => manifestSha256;
    }
    public long Scan {
      [DebuggerNonUserCode]
      get => scanStamp;
    }
    public FSharpMap<string, PlantValue> Values {
      [DebuggerNonUserCode]
      get => plantValues;
    }
    /// <summary>
    /// Keeps the fields and properties from being trimmed, because the reflection-based %+A printer
    /// in ToString reads them.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsInputImage))]
    public SilsInputImage(string runId, string manifestSha256, long scan, FSharpMap<string, PlantValue> values) {
      this.runId = runId;
      this.manifestSha256 = manifestSha256;
      this.scanStamp = scan;
      this.plantValues = values;
    }
    /// <summary>
    /// Builds the %+A formatter on each call and applies it to this instance, which prints each
    /// field name with its value.
    /// </summary>
    public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsInputImage, string>>(new PrintfFormat<FSharpFunc<SilsInputImage, string>, Unit, string, string, SilsInputImage>("%+A")).Invoke(this);
    /// <summary>
    /// A null other returns 1, so null sorts first. Ordinal comparison keeps the order independent
    /// of culture, and a null string sorts before any non-null one.
    /// </summary>
    private int CompareFields(SilsInputImage other, System.Collections.IComparer comparer) {
      if (other == null) return 1;
      int result = string.CompareOrdinal(runId, other.runId);
      if (result != 0) return result;
      result = string.CompareOrdinal(manifestSha256, other.manifestSha256);
      if (result != 0) return result;
      // Gives -1, 0 or 1 without subtracting the longs, which could overflow; for example, a scan
      // of 5 against 9 gives 0 - 1 = -1.
      result = (scanStamp > other.scanStamp ? 1 : 0) - (scanStamp < other.scanStamp ? 1 : 0);
      if (result != 0) return result;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, plantValues, other.plantValues);
    }
    public int CompareTo(SilsInputImage obj) => CompareFields(obj, LanguagePrimitives.GenericComparer);
    /// <summary>
    /// The cast throws InvalidCastException for a non-image argument, while null passes through and
    /// yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((SilsInputImage)obj);
    public int CompareTo(object obj, System.Collections.IComparer comp) => CompareFields((SilsInputImage)obj, comp);
    /// <summary>
    /// Shifts the running hash both ways and adds the new value and the seed; the first step,
    /// Mix(0, v), gives HashSeed + v.
    /// </summary>
    private static int Mix(int hash, int value) => HashSeed + (value + ((hash << 6) + (hash >> 2)));
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      int hash = 0;
      hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, plantValues));
      // Folds the 64-bit stamp into 32 bits by XOR of its halves, so a scan of 4294967297 (high 1,
      // low 1) hashes like a scan of 0.
      hash = Mix(hash, (int)scanStamp ^ (int)(scanStamp >> 32));
      hash = Mix(hash, manifestSha256 == null ? 0 : manifestSha256.GetHashCode());
      hash = Mix(hash, runId == null ? 0 : runId.GetHashCode());
      return hash;
    }
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// Compares the map with the supplied comparer, so the caller's equality rules reach the plant
    /// values.
    /// </summary>
    public bool Equals(SilsInputImage obj, System.Collections.IEqualityComparer comp) =>
      obj != null
      && string.Equals(runId, obj.runId)
      && string.Equals(manifestSha256, obj.manifestSha256)
      && scanStamp == obj.scanStamp
      && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, plantValues, obj.plantValues);
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      return (obj is SilsInputImage) && Equals((SilsInputImage)obj, comp);
    }
    /// <summary>
    /// Uses F#'s equivalence-relation equality for the map, under which a floating NaN equals
    /// itself; the comparer overload above follows the comparer instead.
    /// </summary>
    public bool Equals(SilsInputImage obj) =>
      obj != null
      && string.Equals(runId, obj.runId)
      && string.Equals(manifestSha256, obj.manifestSha256)
      && scanStamp == obj.scanStamp
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(plantValues, obj.plantValues);
    /// <summary>
    /// A null or any other type gives false before the typed overload runs.
    /// </summary>
    public sealed override bool Equals(object obj) => obj is SilsInputImage && Equals((SilsInputImage)obj);
  }
  /// <summary>
  /// Records one call between work items: the call ID, the caller and target work IDs, the phase
  /// and both exec IDs.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class SilsCallReceipt : IEquatable<SilsCallReceipt>, System.Collections.IStructuralEquatable, IComparable<SilsCallReceipt>, IComparable, System.Collections.IStructuralComparable {
    internal string callId;
    internal string callerWorkId;
    internal string targetWorkId;
    internal string phase;
    internal int callerExecId;
    internal int targetExecId;
    public string CallId {
      [DebuggerNonUserCode]
      get => callId;
    }
    public string CallerWorkId {
      [DebuggerNonUserCode]
      get => callerWorkId;
    }
    public string TargetWorkId {
      [DebuggerNonUserCode]
      get => targetWorkId;
    }
    public string Phase {
      [DebuggerNonUserCode]
      get => phase;
    }
    public int CallerExecId {
      [DebuggerNonUserCode]
      get => callerExecId;
    }
    public int TargetExecId {
      [DebuggerNonUserCode]
      get => targetExecId;
    }
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsCallReceipt))]
    public SilsCallReceipt(string callId, string callerWorkId, string targetWorkId, string phase, int callerExecId, int targetExecId) {
      this.callId = callId;
      this.callerWorkId = callerWorkId;
      this.targetWorkId = targetWorkId;
      this.phase = phase;
      this.callerExecId = callerExecId;
      this.targetExecId = targetExecId;
    }
    public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsCallReceipt, string>>(new PrintfFormat<FSharpFunc<SilsCallReceipt, string>, Unit, string, string, SilsCallReceipt>("%+A")).Invoke(this);
    /// <summary>
    /// Orders by call ID first, compared ordinally; a null argument sorts first and returns 1.
    /// </summary>
    public int CompareTo(SilsCallReceipt obj) {
      if (obj == null) return 1;
      int result = string.CompareOrdinal(callId, obj.callId);
      if (result != 0) return result;
      result = string.CompareOrdinal(callerWorkId, obj.callerWorkId);
      // Only a negative caller-work result returns here. A zero or positive result is passed on to
      // the helper along with both receipts.
      if (result < 0) return result;
      return SilsComparisonHelpers.CompareCallReceiptAfter(this, obj, result, null);
    }
    public int CompareTo(object obj) => CompareTo((SilsCallReceipt)obj);
    /// <summary>
    /// The supplied comparer is not passed on. Once the call IDs tie, this path goes straight to
    /// CompareCallReceipts instead of checking callerWorkId here as the typed overload does.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      SilsCallReceipt other = (SilsCallReceipt)obj;
      if (other == null) return 1;
      int result = string.CompareOrdinal(callId, other.callId);
      if (result != 0) return result;
      return SilsComparisonHelpers.CompareCallReceipts(this, other, null);
    }
    /// <summary>
    /// Ignores the supplied comparer and lets the helper compute the hash with a null comparer.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) => SilsComparisonHelpers.HashCallReceipt(this, null);
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// Ignores the comparer, so both equality paths give the same answer.
    /// </summary>
    public bool Equals(SilsCallReceipt obj, System.Collections.IEqualityComparer comp) => Equals(obj);
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      return (obj is SilsCallReceipt) && Equals((SilsCallReceipt)obj, comp);
    }
    /// <summary>
    /// All six fields must match. Strings are compared ordinally and two null strings count as
    /// equal.
    /// </summary>
    public bool Equals(SilsCallReceipt obj) =>
      obj != null
      && string.Equals(callId, obj.callId)
      && string.Equals(callerWorkId, obj.callerWorkId)
      && string.Equals(targetWorkId, obj.targetWorkId)
      && string.Equals(phase, obj.phase)
      && callerExecId == obj.callerExecId
      && targetExecId == obj.targetExecId;
    public sealed override bool Equals(object obj) => obj is SilsCallReceipt && Equals((SilsCallReceipt)obj);
  }
  /// <summary>
  /// Identifies who wrote a value: a work ID and exec ID, plus an optional call ID and caller exec
  /// ID for the call that started the write.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class SilsWriter : IEquatable<SilsWriter>, System.Collections.IStructuralEquatable, IComparable<SilsWriter>, IComparable, System.Collections.IStructuralComparable {
    private const int HashSeed = -1640531527;
    internal string workId;
    internal int execId;
    /// <summary>
    /// When the options are compared, F# generic comparison places None before any Some value.
    /// </summary>
    internal FSharpOption<string> callId;
    internal FSharpOption<int> callerExecId;
    public string WorkId {
      [DebuggerNonUserCode]
      get => workId;
    }
    public int ExecId {
      [DebuggerNonUserCode]
      get => execId;
    }
    public FSharpOption<string> CallId {
      [DebuggerNonUserCode]
      get => callId;
    }
    public FSharpOption<int> CallerExecId {
      [DebuggerNonUserCode]
      get => callerExecId;
    }
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsWriter))]
    public SilsWriter(string workId, int execId, FSharpOption<string> callId, FSharpOption<int> callerExecId) {
      this.workId = workId;
      this.execId = execId;
      this.callId = callId;
      this.callerExecId = callerExecId;
    }
    public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsWriter, string>>(new PrintfFormat<FSharpFunc<SilsWriter, string>, Unit, string, string, SilsWriter>("%+A")).Invoke(this);
    private int CompareFields(SilsWriter other, System.Collections.IComparer comparer) {
      if (other == null) return 1;
      int result = string.CompareOrdinal(workId, other.workId);
      if (result != 0) return result;
      // Same sign trick as the image's scan comparison, giving -1, 0 or 1.
      result = (execId > other.execId ? 1 : 0) - (execId < other.execId ? 1 : 0);
      if (result != 0) return result;
      // The options are compared only when workId and execId tie, and callerExecId only when
      // callId ties as well.
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, callId, other.callId);
      if (result != 0) return result;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, callerExecId, other.callerExecId);
    }
    public int CompareTo(SilsWriter obj) => CompareFields(obj, LanguagePrimitives.GenericComparer);
    public int CompareTo(object obj) => CompareTo((SilsWriter)obj);
    public int CompareTo(object obj, System.Collections.IComparer comp) => CompareFields((SilsWriter)obj, comp);
    private static int Mix(int hash, int value) => HashSeed + (value + ((hash << 6) + (hash >> 2)));
    /// <summary>
    /// Mixes callerExecId first and workId last, the reverse of the comparison order, starting from
    /// 0.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      int hash = 0;
      hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, callerExecId));
      hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, callId));
      hash = Mix(hash, execId);
      hash = Mix(hash, workId == null ? 0 : workId.GetHashCode());
      return hash;
    }
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(SilsWriter obj, System.Collections.IEqualityComparer comp) =>
      obj != null
      && string.Equals(workId, obj.workId)
      && execId == obj.execId
      && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, callId, obj.callId)
      && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, callerExecId, obj.callerExecId);
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      return (obj is SilsWriter) && Equals((SilsWriter)obj, comp);
    }
    /// <summary>
    /// Option fields use equivalence-relation equality, so two None values or two equal Some values
    /// match.
    /// </summary>
    public bool Equals(SilsWriter obj) =>
      obj != null
      && string.Equals(workId, obj.workId)
      && execId == obj.execId
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(callId, obj.callId)
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(callerExecId, obj.callerExecId);
    public sealed override bool Equals(object obj) => obj is SilsWriter && Equals((SilsWriter)obj);
  }
}
