using System;
using System.Collections;
using Melronor.ArtifactScan;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;
using RecordHash = Melronor.ArtifactScan.RecordHash;

namespace PlantFeatures {
  /// <summary>
  /// Comparison, equality and hash helpers for the artifact-scan records. Each comparer walks the
  /// record's fields in declaration order and returns the first nonzero result; hashes mix the
  /// fields from the last to the first, as F# records do. Where a caller has already compared the
  /// leading keys, it passes its last result (num) and only a tie goes on to the full walk. The
  /// field walkers are shared with the production and SILS comparers.
  /// </summary>
  internal static class ArtifactScanComparers {
    private static object[] Fields(ArtifactOperandRead r) {
      return new object[] { r.sequence, r.expressionRoot, r.expressionPath, r.symbol, r.value };
    }

    private static object[] Fields(ArtifactInstructionObservation o) {
      return new object[] { o.instructionOrdinal, o.sourceLine, o.targetName, o.targetSynthetic, o.operandReadList, o.droppedOperandCount, o.enabledFlag, o.executionStateText, o.evaluatedValue, o.targetValueBefore, o.candidateValueAfter, o.candidateWriteDone, o.faultValue };
    }

    private static object[] Fields(ArtifactInstructionTrace t) {
      return new object[] { t.schemaText, t.sourceHash, t.idNamespaceText, t.scanOrdinal, t.recordLimit, t.operandReadLimit, t.observedCount, t.droppedRecords, t.droppedReads, t.isComplete, t.recordList };
    }

    private static object[] Fields(CanonicalInstructionObservationRecord r) {
      return new object[] { r.SchemaValue, r.RunIdValue, r.AttemptIdValue, r.ManifestSha256Value, r.LoadedArtifactSha256Value, r.SourceMapSha256Value, r.SubscriptionIdentityValue, r.StateScanValue, r.LogicalTimeNsValue, r.InstructionIdValue, r.InstructionIndexValue, r.ObservationSequenceValue, r.SourceSpanValue, r.ExpressionPathValue, r.OperandValuesBeforeValue, r.EnabledValue, r.ExecutionStatusValue, r.EvaluatedResultValue, r.TargetValue, r.TargetBeforeValue, r.TargetAfterValue, r.WriteAppliedValue, r.TraceWatermarkValue, r.DroppedCountValue };
    }

    private static object[] Fields(ArtifactTraceContext c) {
      return new object[] { c.runId, c.attemptId, c.manifestSha256, c.loadedArtifactSha256, c.expectedArtifactSha256, c.sourceMapSha256, c.expectedSourceMapSha256, c.scanPeriodNs, c.subscriptionIdentity, c.pouSkipped, c.sourceSpansByIndex };
    }

    private static object[] Fields(CanonicalTraceOverlayResult r) {
      return new object[] { r.OverlayAllowedFlag, r.BlockerCode, r.RecordList, r.Watermark, r.DroppedCount };
    }

    /// <summary>
    /// Strings compare ordinally, options with None first, lists element by element.
    /// </summary>
    internal static int CompareFields(IComparer comp, object[] left, object[] right) {
      for (int i = 0; i < left.Length; i++) {
        int c = HashCompare.GenericComparisonWithComparerIntrinsic(comp, left[i], right[i]);
        if (c != 0) return c;
      }
      return 0;
    }

    internal static int HashFields(IEqualityComparer comp, object[] fields) {
      int hash = 0;
      for (int i = fields.Length - 1; i >= 0; i--)
        hash = RecordHash.Combine(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, fields[i]));
      return hash;
    }

    internal static bool EqualFields(IEqualityComparer comp, object[] left, object[] right) {
      for (int i = 0; i < left.Length; i++)
        if (!HashCompare.GenericEqualityWithComparerIntrinsic(comp, left[i], right[i])) return false;
      return true;
    }

    /// <summary>
    /// Equality as F# "=" gives it: NaN equals NaN here (ER semantics).
    /// </summary>
    internal static bool EqualFieldsER(object[] left, object[] right) {
      for (int i = 0; i < left.Length; i++)
        if (!HashCompare.GenericEqualityERIntrinsic(left[i], right[i])) return false;
      return true;
    }

    internal static int CompareOperandReads(ArtifactOperandRead @this, ArtifactOperandRead obj, Unit unitVar)
      => CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareOperandReadsWithComparer(IComparer comp, ArtifactOperandRead @this, ArtifactOperandRead obj, Unit unitVar)
      => CompareFields(comp, Fields(@this), Fields(obj));

    internal static int CompareObservationHeaders(ArtifactInstructionObservation @this, ArtifactInstructionObservation obj, Unit unitVar)
      => CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareObservationHeadersWithComparer(IComparer comp, ArtifactInstructionObservation @this, ArtifactInstructionObservation obj, Unit unitVar)
      => CompareFields(comp, Fields(@this), Fields(obj));

    internal static int ObservationHashCode(IEqualityComparer comp, ArtifactInstructionObservation @this, Unit unitVar)
      => HashFields(comp, Fields(@this));

    internal static bool ObservationEqualsWithComparer(ArtifactInstructionObservation @this, ArtifactInstructionObservation obj, IEqualityComparer comp, Unit unitVar)
      => EqualFields(comp, Fields(@this), Fields(obj));

    internal static bool ObservationStructuralEquals(ArtifactInstructionObservation @this, ArtifactInstructionObservation obj, Unit unitVar)
      => EqualFieldsER(Fields(@this), Fields(obj));

    internal static int CompareTraceHeaders(ArtifactInstructionTrace @this, ArtifactInstructionTrace obj, Unit unitVar)
      => CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareTraceHeadersWithComparer(IComparer comp, ArtifactInstructionTrace @this, ArtifactInstructionTrace obj, Unit unitVar)
      => CompareFields(comp, Fields(@this), Fields(obj));

    internal static int TraceHashCode(IEqualityComparer comp, ArtifactInstructionTrace @this, Unit unitVar)
      => HashFields(comp, Fields(@this));

    internal static bool TraceEquals(ArtifactInstructionTrace @this, ArtifactInstructionTrace obj, IEqualityComparer comp, Unit unitVar)
      => EqualFields(comp, Fields(@this), Fields(obj));

    internal static bool TraceStructuralEquals(ArtifactInstructionTrace @this, ArtifactInstructionTrace obj, Unit unitVar)
      => EqualFieldsER(Fields(@this), Fields(obj));

    internal static int CompareRecordNames(CanonicalInstructionObservationRecord @this, CanonicalInstructionObservationRecord obj, int num, Unit unitVar)
      => num > 0 ? num : CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareRecordNamesWithComparer(IComparer comp, CanonicalInstructionObservationRecord @this, CanonicalInstructionObservationRecord obj, int num, Unit unitVar)
      => num > 0 ? num : CompareFields(comp, Fields(@this), Fields(obj));

    internal static int RecordHashCode(IEqualityComparer comp, CanonicalInstructionObservationRecord @this, Unit unitVar)
      => HashFields(comp, Fields(@this));

    internal static bool RecordEquals(CanonicalInstructionObservationRecord @this, CanonicalInstructionObservationRecord obj, IEqualityComparer comp, Unit unitVar)
      => EqualFields(comp, Fields(@this), Fields(obj));

    internal static bool RecordStructuralEquals(CanonicalInstructionObservationRecord @this, CanonicalInstructionObservationRecord obj, Unit unitVar)
      => EqualFieldsER(Fields(@this), Fields(obj));

    internal static int CompareContextNames(ArtifactTraceContext @this, ArtifactTraceContext obj, int num, Unit unitVar)
      => num > 0 ? num : CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareContextNamesWithComparer(IComparer comp, ArtifactTraceContext @this, ArtifactTraceContext obj, int num, Unit unitVar)
      => num > 0 ? num : CompareFields(comp, Fields(@this), Fields(obj));

    internal static int ContextHashCode(IEqualityComparer comp, ArtifactTraceContext @this, Unit unitVar)
      => HashFields(comp, Fields(@this));

    internal static bool ContextEqualsWithComparer(ArtifactTraceContext @this, ArtifactTraceContext obj, IEqualityComparer comp, Unit unitVar)
      => EqualFields(comp, Fields(@this), Fields(obj));

    internal static bool ContextStructuralEquals(ArtifactTraceContext @this, ArtifactTraceContext obj, Unit unitVar)
      => EqualFieldsER(Fields(@this), Fields(obj));

    internal static int CompareOverlays(CanonicalTraceOverlayResult @this, CanonicalTraceOverlayResult obj, int num, Unit unitVar)
      => num > 0 ? num : CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareOverlaysWithComparer(IComparer comp, CanonicalTraceOverlayResult @this, CanonicalTraceOverlayResult obj, int num, Unit unitVar)
      => num > 0 ? num : CompareFields(comp, Fields(@this), Fields(obj));

    /// <summary>
    /// Faults order by kind (tag), then by detail text, ordinally.
    /// </summary>
    internal static int CompareFaults(ArtifactScanFault @this, ArtifactScanFault obj, Unit unitVar) {
      int c = @this.Tag.CompareTo(obj.Tag);
      return c != 0 ? c : string.CompareOrdinal(@this.Detail, obj.Detail);
    }

    internal static int CompareFaultsOrdinal(ArtifactScanFault @this, ArtifactScanFault obj, Unit unitVar)
      => CompareFaults(@this, obj, unitVar);

    internal static int FaultHashCode(ArtifactScanFault @this, Unit unitVar)
      => RecordHash.Combine(@this.Tag, RecordHash.OfString(@this.Detail));

    internal static bool FaultEquals(ArtifactScanFault @this, ArtifactScanFault obj, Unit unitVar)
      => obj != null && @this.Tag == obj.Tag && string.Equals(@this.Detail, obj.Detail);
  }
}
