/*
 * Holds the outcome of a trace overlay as an immutable F# record: whether the overlay is allowed,
 * an optional blocker code, the observation records, a trace watermark and a dropped count. The
 * constructor sets every value once, and properties expose them read-only. Equality and hashing
 * both cover all five fields, so equal results hash alike. Ordering checks the allowed flag first
 * and hands every remaining non-null case to ArtifactScanComparers.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using PlantFeatures;

namespace Melronor.ArtifactScan
{
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class CanonicalTraceOverlayResult : IEquatable<CanonicalTraceOverlayResult>, IStructuralEquatable, IComparable<CanonicalTraceOverlayResult>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool OverlayAllowedFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> BlockerCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CanonicalInstructionObservationRecord> RecordList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long Watermark;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int DroppedCount;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public bool OverlayAllowed { [DebuggerNonUserCode] get { return this.OverlayAllowedFlag; } }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpOption<string> BlockerCodeOpt { [DebuggerNonUserCode] get { return this.BlockerCode; } }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpList<CanonicalInstructionObservationRecord> Records { [DebuggerNonUserCode] get { return this.RecordList; } }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public long TraceWatermark { [DebuggerNonUserCode] get { return this.Watermark; } }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public int TotalDroppedCount { [DebuggerNonUserCode] get { return this.DroppedCount; } }

    [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CanonicalTraceOverlayResult))]
    public CanonicalTraceOverlayResult(bool overlayAllowed, FSharpOption<string> blockerCodeOpt, FSharpList<CanonicalInstructionObservationRecord> records, long traceWatermark, int totalDroppedCount)
    {
      this.OverlayAllowedFlag = overlayAllowed;
      this.BlockerCode = blockerCodeOpt;
      this.RecordList = records;
      this.Watermark = traceWatermark;
      this.DroppedCount = totalDroppedCount;
    }

    public override string ToString(){
      // Renders with F# structured "%+A" formatting, which prints each field name beside its
      // value.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CanonicalTraceOverlayResult, string>>(new PrintfFormat<FSharpFunc<CanonicalTraceOverlayResult, string>, Unit, string, string, CanonicalTraceOverlayResult>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null obj gives 1, so non-null results sort after null.
    /// </summary>
    public int CompareTo(CanonicalTraceOverlayResult obj){
      if (this == null) {
        return !(obj == null) ? -1 : 0;
      }
      else if (obj == null) {
        return 1;
      }
      int num;
      // When this result is disallowed and obj is allowed, the difference is 0 - 1 = -1 and is
      // returned at once, so disallowed results sort first. A difference of 0 or 1 is passed on,
      // and CompareOverlays decides the final order.
      num = (this.OverlayAllowedFlag ? 1 : 0) - (obj.OverlayAllowedFlag ? 1 : 0);
      if (num < 0) {
        return num;
      }
      return ArtifactScanComparers.CompareOverlays(this, obj, num, null);
    }

    /// <summary>
    /// A null obj casts fine and gives 1. A non-null obj of another type throws
    /// InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj){
      return this.CompareTo((CanonicalTraceOverlayResult) obj);
    }

    /// <summary>
    /// Follows the same null and flag rules as the typed overload, but passes the caller's comparer
    /// on to CompareOverlaysWithComparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp){
      CanonicalTraceOverlayResult traceOverlayResult = (CanonicalTraceOverlayResult) obj;
      if (this == null) {
        return !((CanonicalTraceOverlayResult) obj == null) ? -1 : 0;
      }
      else if ((CanonicalTraceOverlayResult) obj == null) {
        return 1;
      }
      int num;
      num = (this.OverlayAllowedFlag ? 1 : 0) - (traceOverlayResult.OverlayAllowedFlag ? 1 : 0);
      if (num < 0) {
        return num;
      }
      return ArtifactScanComparers.CompareOverlaysWithComparer(comp, this, traceOverlayResult, num, null);
    }

    /// <summary>
    /// Folds the fields into one seed in this order: DroppedCount, Watermark, Records, BlockerCode,
    /// OverlayAllowed. Each step adds the constant, the field's hash, the seed shifted left by 6
    /// and the seed shifted right by 2. Starting from 0, a DroppedCount of 3 gives -1640531527 + 3
    /// = -1640531524 after the first step. The int sums wrap on overflow unless checked arithmetic
    /// is enabled.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp){
      if (this == null) {
        return 0;
      }
      int num = 0;
      int num2 = -1640531527;
      int num3 = this.DroppedCount;
      num = num2 + (num3 + ((num << 6) + (num >> 2)));
      int num4 = -1640531527;
      long num5 = this.Watermark;
      num = num4 + (((int) num5 ^ (int) (num5 >> 32)) + ((num << 6) + (num >> 2)));
      int num6 = -1640531527;
      FSharpList<CanonicalInstructionObservationRecord> materializedRecords = this.RecordList;
      // The list hash uses the same comparer as the field comparisons in Equals(obj, comp).
      int hashCode = materializedRecords.GetHashCode(comp);
      num = num6 + (hashCode + ((num << 6) + (num >> 2)));
      int num7 = -1640531527;
      FSharpOption<string> blockerCodeOpt = this.BlockerCode;
      int num8 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, blockerCodeOpt);
      num = num7 + (num8 + ((num << 6) + (num >> 2)));
      int num9 = -1640531527;
      int num10 = this.OverlayAllowedFlag ? 1 : 0;
      num = num9 + (num10 + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Passes F#'s generic equality comparer, so the result equals GetHashCode(comp) called with
    /// that comparer.
    /// </summary>
    public override int GetHashCode(){
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the fields in this order: flag, blocker code, records, watermark, dropped count. It
    /// returns false at the first mismatch, and a null obj also gives false.
    /// </summary>
    public bool Equals(CanonicalTraceOverlayResult obj, IEqualityComparer comp){
      if (this == null) {
        return !(obj != null);
      }
      else if (obj != null && this.OverlayAllowedFlag == obj.OverlayAllowedFlag) {
        FSharpOption<string> blockerCodeOptLeft = this.BlockerCode;
        FSharpOption<string> blockerCodeOptRight = obj.BlockerCode;
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, blockerCodeOptLeft, blockerCodeOptRight)) {
          FSharpList<CanonicalInstructionObservationRecord> materializedRecordsLeft = this.RecordList;
          FSharpList<CanonicalInstructionObservationRecord> materializedRecordsRight = obj.RecordList;
          if (materializedRecordsLeft.Equals((object) materializedRecordsRight, comp) && this.Watermark == obj.Watermark)
            return this.DroppedCount == obj.DroppedCount;
          return false;
        }
        return false;
      }
      return false;
    }

    public bool Equals(object obj, IEqualityComparer comp){
      // A null or differently typed obj gives false instead of throwing.
      CanonicalTraceOverlayResult other = obj as CanonicalTraceOverlayResult;
      if (other != null)
        return this.Equals(other, comp);
      return false;
    }

    /// <summary>
    /// Uses the same field order as the comparer overload, but option and list equality go through
    /// F# generic equality without a supplied comparer.
    /// </summary>
    public bool Equals(CanonicalTraceOverlayResult obj){
      if (this == null) {
        return !(obj != null);
      }
      else if (obj != null && this.OverlayAllowedFlag == obj.OverlayAllowedFlag) {
        FSharpOption<string> blockerCodeOptLeft = this.BlockerCode;
        FSharpOption<string> blockerCodeOptRight = obj.BlockerCode;
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(blockerCodeOptLeft, blockerCodeOptRight)) {
          FSharpList<CanonicalInstructionObservationRecord> materializedRecordsLeft = this.RecordList;
          FSharpList<CanonicalInstructionObservationRecord> materializedRecordsRight = obj.RecordList;
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CanonicalInstructionObservationRecord>>(materializedRecordsLeft, materializedRecordsRight) && this.Watermark == obj.Watermark)
            return this.DroppedCount == obj.DroppedCount;
          return false;
        }
        return false;
      }
      return false;
    }

    public override bool Equals(object obj){
      // A null or differently typed obj gives false instead of throwing.
      CanonicalTraceOverlayResult other = obj as CanonicalTraceOverlayResult;
      if (other != null)
        return this.Equals(other);
      return false;
    }
  }
}
