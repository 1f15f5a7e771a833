using System;
using Microsoft.FSharp.Core;
using Melronor.Export.HmiScada;

namespace AlarmExport
{
  /// <summary>
  /// Tail comparisons, hashes and equality for the CpmScheduleRow and EcrsTocItem records: the
  /// records test their leading fields themselves and hand the remaining fields here, in field
  /// order, strings compared ordinally.
  /// </summary>
  internal static class RecordComparisonHelper
  {
    private static int Step(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

    private static int Text(string value) => value == null ? 0 : value.GetHashCode();

    /// Fields after WorkId and DurationMs.
    internal static int CompareScheduleRowRest(CpmScheduleRow @this, CpmScheduleRow obj, Unit unitVar)
    {
      int c = @this.esMs.CompareTo(obj.esMs);
      if (c == 0) c = @this.efMs.CompareTo(obj.efMs);
      if (c == 0) c = @this.lsMs.CompareTo(obj.lsMs);
      if (c == 0) c = @this.lfMs.CompareTo(obj.lfMs);
      if (c == 0) c = @this.totalFloatMs.CompareTo(obj.totalFloatMs);
      if (c == 0) c = @this.isCriticalPath.CompareTo(obj.isCriticalPath);
      if (c == 0) c = @this.isBottleneck.CompareTo(obj.isBottleneck);
      if (c == 0) c = string.CompareOrdinal(@this.bottleneckTag, obj.bottleneckTag);
      if (c == 0) c = string.CompareOrdinal(@this.valueClass, obj.valueClass);
      return c;
    }

    internal static int CompareScheduleRowRestStructural(CpmScheduleRow @this, CpmScheduleRow obj, Unit unitVar)
    {
      return CompareScheduleRowRest(@this, obj, unitVar);
    }

    internal static int HashScheduleRow(CpmScheduleRow @this, Unit unitVar)
    {
      int num = 0;
      num = Step(num, Text(@this.valueClass));
      num = Step(num, Text(@this.bottleneckTag));
      num = Step(num, @this.isBottleneck ? 1 : 0);
      num = Step(num, @this.isCriticalPath ? 1 : 0);
      num = Step(num, @this.totalFloatMs);
      num = Step(num, @this.lfMs);
      num = Step(num, @this.lsMs);
      num = Step(num, @this.efMs);
      num = Step(num, @this.esMs);
      num = Step(num, @this.durationMs);
      return Step(num, Text(@this.workId));
    }

    /// WorkId and DurationMs are already equal.
    internal static bool EqualsScheduleRowRestStructural(CpmScheduleRow @this, CpmScheduleRow obj, Unit unitVar)
    {
      return CompareScheduleRowRest(@this, obj, unitVar) == 0;
    }

    /// Only WorkId is already equal; DurationMs is checked here.
    internal static bool EqualsScheduleRowRest(CpmScheduleRow @this, CpmScheduleRow obj, Unit unitVar)
    {
      return @this.durationMs == obj.durationMs && CompareScheduleRowRest(@this, obj, unitVar) == 0;
    }

    private static int CompareTocTail(EcrsTocItem @this, EcrsTocItem obj)
    {
      int c = string.CompareOrdinal(@this.evidenceData, obj.evidenceData);
      if (c == 0) c = string.CompareOrdinal(@this.formula, obj.formula);
      if (c == 0) c = string.CompareOrdinal(@this.expectedEffect, obj.expectedEffect);
      if (c == 0) c = string.CompareOrdinal(@this.nextBottleneck, obj.nextBottleneck);
      if (c == 0) c = string.CompareOrdinal(@this.prerequisitesAndRisks, obj.prerequisitesAndRisks);
      if (c == 0) c = string.CompareOrdinal(@this.whyNotAlternatives, obj.whyNotAlternatives);
      if (c == 0) c = string.CompareOrdinal(@this.verification, obj.verification);
      if (c == 0) c = string.CompareOrdinal(@this.assumptionsAndConfidence, obj.assumptionsAndConfidence);
      if (c == 0) c = string.CompareOrdinal(@this.referenceStandards, obj.referenceStandards);
      return c;
    }

    /// A positive ImprovementPoint result already decides; otherwise the fields after it do.
    internal static int CompareTocItemRest(EcrsTocItem @this, EcrsTocItem obj, int improvementPointOrder, Unit unitVar)
    {
      return improvementPointOrder > 0 ? improvementPointOrder : CompareTocTail(@this, obj);
    }

    internal static int CompareTocItemRestStructural(EcrsTocItem @this, EcrsTocItem obj, int improvementPointOrder, Unit unitVar)
    {
      return CompareTocItemRest(@this, obj, improvementPointOrder, unitVar);
    }

    internal static int HashTocItem(EcrsTocItem @this, Unit unitVar)
    {
      int num = 0;
      num = Step(num, Text(@this.referenceStandards));
      num = Step(num, Text(@this.assumptionsAndConfidence));
      num = Step(num, Text(@this.verification));
      num = Step(num, Text(@this.whyNotAlternatives));
      num = Step(num, Text(@this.prerequisitesAndRisks));
      num = Step(num, Text(@this.nextBottleneck));
      num = Step(num, Text(@this.expectedEffect));
      num = Step(num, Text(@this.formula));
      num = Step(num, Text(@this.evidenceData));
      num = Step(num, Text(@this.improvementPoint));
      num = Step(num, Text(@this.judgment));
      num = Step(num, Text(@this.currentValue));
      return Step(num, Text(@this.target));
    }

    /// Target through ImprovementPoint are already equal.
    internal static bool EqualsTocItemRestStructural(EcrsTocItem @this, EcrsTocItem obj, Unit unitVar)
    {
      return CompareTocTail(@this, obj) == 0;
    }

    /// Target through Judgment are already equal; ImprovementPoint is checked here.
    internal static bool EqualsTocItemRest(EcrsTocItem @this, EcrsTocItem obj, Unit unitVar)
    {
      return string.Equals(@this.improvementPoint, obj.improvementPoint) && CompareTocTail(@this, obj) == 0;
    }
  }
}
