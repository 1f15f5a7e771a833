using System;
using System.Collections;
using Melronor.Runtime;
using Microsoft.FSharp.Core;

namespace PlantFeatures {
  /// <summary>
  /// Comparison, equality and hash helpers for the SILS control records (receipts, control state,
  /// journal events, product observations). Fields are walked in declaration order, hashes from
  /// the last field to the first; a positive result already found by the caller decides.
  /// </summary>
  internal static class SilsComparisonHelpers {
    private static object[] Fields(SilsCallReceipt r) {
      return new object[] { r.callId, r.callerWorkId, r.targetWorkId, r.phase, r.callerExecId, r.targetExecId };
    }

    private static object[] Fields(SilsControlState s) {
      return new object[] { s.KernelState, s.CallReceipts, s.PreviousRawFlags, s.StartTimes, s.OutputValues, s.WriterMap, s.LifecycleState, s.LifecycleEventList, s.LifecycleReceiptList };
    }

    private static object[] Fields(SilsJournalEvent e) {
      return new object[] { e.SequenceNumber, e.StateScanIndex, e.KindName, e.SubjectIdentifier, e.DetailText, e.OffsetNanoseconds, e.LogicalTimeNanoseconds };
    }

    private static object[] Fields(SilsCommandReceipt r) {
      return new object[] { r.receiptId, r.receiptGeneration, r.receiptKind, r.receiptStatus, r.receiptAppliedScan };
    }

    private static object[] Fields(SilsProductObservation o) {
      return new object[] { o.binding, o.logicalHostWorkIds, o.conveyorId, o.position, o.velocity, o.physicalReleased, o.logicalTerminalCompleted, o.handoffConfirmed, o.terminalExecId, o.confirmedAtScan, o.confirmedTerminalExecId };
    }

    internal static int CompareCallReceiptAfter(SilsCallReceipt @this, SilsCallReceipt obj, int num, Unit unitVar)
      => num > 0 ? num : CompareCallReceipts(@this, obj, unitVar);

    internal static int CompareCallReceipts(SilsCallReceipt @this, SilsCallReceipt obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int HashCallReceipt(SilsCallReceipt @this, Unit unitVar)
      => ArtifactScanComparers.HashFields(LanguagePrimitives.GenericEqualityComparer, Fields(@this));

    internal static int CompareControlStates(SilsControlState @this, SilsControlState obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareControlStatesWith(IComparer comp, SilsControlState @this, SilsControlState obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(comp, Fields(@this), Fields(obj));

    internal static int HashControlState(IEqualityComparer comp, SilsControlState @this, Unit unitVar)
      => ArtifactScanComparers.HashFields(comp, Fields(@this));

    internal static bool EqualControlStatesWith(SilsControlState @this, SilsControlState obj, IEqualityComparer comp, Unit unitVar)
      => ArtifactScanComparers.EqualFields(comp, Fields(@this), Fields(obj));

    /// <summary>
    /// A null obj is unequal (the caller does not screen it).
    /// </summary>
    internal static bool EqualControlStates(SilsControlState @this, SilsControlState obj, Unit unitVar)
      => obj != null && ArtifactScanComparers.EqualFieldsER(Fields(@this), Fields(obj));

    internal static int HashJournalEvent(SilsJournalEvent @this, Unit unitVar)
      => ArtifactScanComparers.HashFields(LanguagePrimitives.GenericEqualityComparer, Fields(@this));

    internal static int CompareCommandReceipts(SilsCommandReceipt @this, SilsCommandReceipt obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareCommandReceiptsWith(IComparer comp, SilsCommandReceipt @this, SilsCommandReceipt obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(comp, Fields(@this), Fields(obj));

    internal static int CompareProductObservationValues(SilsProductObservation @this, SilsProductObservation obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareProductObservationValuesWith(IComparer comp, SilsProductObservation @this, SilsProductObservation obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(comp, Fields(@this), Fields(obj));

    internal static int HashProductObservation(IEqualityComparer comp, SilsProductObservation @this, Unit unitVar)
      => ArtifactScanComparers.HashFields(comp, Fields(@this));

    internal static bool EqualProductObservationsWith(SilsProductObservation @this, SilsProductObservation obj, IEqualityComparer comp, Unit unitVar)
      => ArtifactScanComparers.EqualFields(comp, Fields(@this), Fields(obj));

    internal static bool EqualProductObservations(SilsProductObservation @this, SilsProductObservation obj, Unit unitVar)
      => ArtifactScanComparers.EqualFieldsER(Fields(@this), Fields(obj));
  }
}
