using System;
using System.Collections;
using Melronor.Runtime;
using Microsoft.FSharp.Core;

namespace PlantFeatures {
  /// <summary>
  /// Comparison, equality and hash helpers for the SILS production records. Fields are walked in
  /// declaration order (hashes from the last field to the first); where the caller has already
  /// compared the leading keys and passes its last result (num), a positive num decides.
  /// </summary>
  internal static class ProductionComparers {
    private static object[] Fields(SilsProductionState s) {
      return new object[] { s.items, s.workExecOwners, s.lastObservedScan, s.lastCommittedScan, s.lastPhysical, s.pendingEvents };
    }

    private static object[] Fields(SilsProductionCounts c) {
      return new object[] { c.planned, c.staged, c.admitted, c.wip, c.exited, c.scrapped };
    }

    private static object[] Fields(SilsProductionEvent e) {
      return new object[] { e.kind, e.bindingId, e.rootId, e.scan, e.workId, e.execId, e.detail };
    }

    private static object[] Fields(SilsProductionItem i) {
      return new object[] { i.productionBinding, i.productionPhase, i.admittedAtScanTime, i.startedAtScanTime, i.entryExecutionId, i.exitEyeSeenTime, i.releasedTime, i.qualifiedTime, i.terminalExecutionId, i.exitedTime };
    }

    private static object[] Fields(SilsProductionPhysical p) {
      return new object[] { p.runId, p.conveyorId, p.position, p.velocity, p.length, p.mass, p.entryEyeRaw, p.exitEyeRaw };
    }

    internal static int CompareStates(SilsProductionState @this, SilsProductionState obj, int num, Unit unitVar)
      => num > 0 ? num : ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareStatesWithComparer(IComparer comp, SilsProductionState @this, SilsProductionState obj, int num, Unit unitVar)
      => num > 0 ? num : ArtifactScanComparers.CompareFields(comp, Fields(@this), Fields(obj));

    internal static int CompareCounts(SilsProductionCounts @this, SilsProductionCounts obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareCountsWithComparer(SilsProductionCounts @this, SilsProductionCounts obj, Unit unitVar)
      => CompareCounts(@this, obj, unitVar);

    internal static int CompareEvents(SilsProductionEvent @this, SilsProductionEvent obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareEventsWithComparer(IComparer comp, SilsProductionEvent @this, SilsProductionEvent obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(comp, Fields(@this), Fields(obj));

    internal static int GetEventHash(IEqualityComparer comp, SilsProductionEvent @this, Unit unitVar)
      => ArtifactScanComparers.HashFields(comp, Fields(@this));

    internal static int CompareItems(SilsProductionItem @this, SilsProductionItem obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int CompareItemsWithComparer(IComparer comp, SilsProductionItem @this, SilsProductionItem obj, Unit unitVar)
      => ArtifactScanComparers.CompareFields(comp, Fields(@this), Fields(obj));

    internal static bool EqualsItems(SilsProductionItem @this, SilsProductionItem obj, IEqualityComparer comp, Unit unitVar)
      => ArtifactScanComparers.EqualFields(comp, Fields(@this), Fields(obj));

    internal static int ComparePhysicalWithCount(SilsProductionPhysical @this, SilsProductionPhysical obj, int num, Unit unitVar)
      => num > 0 ? num : ArtifactScanComparers.CompareFields(LanguagePrimitives.GenericComparer, Fields(@this), Fields(obj));

    internal static int ComparePhysicalWithCountAndComparer(IComparer comp, SilsProductionPhysical @this, SilsProductionPhysical obj, int num, Unit unitVar)
      => num > 0 ? num : ArtifactScanComparers.CompareFields(comp, Fields(@this), Fields(obj));

    internal static int GetPhysicalHash(IEqualityComparer comp, SilsProductionPhysical @this, Unit unitVar)
      => ArtifactScanComparers.HashFields(comp, Fields(@this));

    /// <summary>
    /// A null obj is unequal (the caller does not screen it).
    /// </summary>
    internal static bool EqualsPhysical(SilsProductionPhysical @this, SilsProductionPhysical obj, IEqualityComparer comp, Unit unitVar)
      => obj != null && ArtifactScanComparers.EqualFields(comp, Fields(@this), Fields(obj));

    /// <summary>
    /// Equality-relation semantics: a NaN double equals NaN, as the caller does for the position.
    /// </summary>
    internal static bool EqualsPhysicalDoubles(SilsProductionPhysical @this, SilsProductionPhysical obj, Unit unitVar)
      => ArtifactScanComparers.EqualFieldsER(Fields(@this), Fields(obj));
  }
}
