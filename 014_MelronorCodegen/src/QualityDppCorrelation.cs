/*
 * Provides field-by-field equality, ordering and hashing for four correlation records: SPC
 * outcomes, evaluated genealogy steps, culprit work ranks and traced product passports. It also
 * picks the works that count as active production works from a project IR. Each comparison walks
 * the fields in a fixed order and returns the first nonzero result. Each equality check stops at
 * the first mismatch. Several checks hand their tail fields to a second helper, and some pass the
 * partial result along as an int. Overloads that take no comparer treat NaN as equal to NaN, while
 * CulpritWorkRanksEqualWith and GenealogyStepsEqualWith compare doubles with plain ==.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

using Melronor.Ir;

using Microsoft.FSharp.Collections;

using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation
{
  /// <summary>
  /// Checks the identifying fields first, in order: inspectionId, cycleOpt, tokenIdOpt,
  /// carrierIdOpt, lotIdOpt, timeBucketOpt, regime, characteristicName and inspectionStage. Strings
  /// use static string.Equals, which is ordinal, so null equals null and "A" differs from "a".
  /// Optional fields use F# generic equality. The first mismatch returns false, and SpcEqualsDirect
  /// is only reached, and decides the result, when all nine fields match.
  /// </summary>
  [CompilerGenerated]
  internal static bool AreSpcOutcomesEqual(QualityDppCorrelation.QualitySpcOutcome @this, QualityDppCorrelation.QualitySpcOutcome obj, Unit unitVar)
  {
    if (string.Equals(@this.inspectionId, obj.inspectionId))
    {
      if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.cycleOpt, obj.cycleOpt))
      {
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.tokenIdOpt, obj.tokenIdOpt))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.carrierIdOpt, obj.carrierIdOpt))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.lotIdOpt, obj.lotIdOpt))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.timeBucketOpt, obj.timeBucketOpt))
              {
                if (string.Equals(@this.regime, obj.regime))
                {
                  if (string.Equals(@this.characteristicName, obj.characteristicName))
                  {
                    if (string.Equals(@this.inspectionStage, obj.inspectionStage))
                    {
                      // The null argument is the F# unit value that every helper call here passes.
                      return QualityDppCorrelation.SpcEqualsDirect(@this, obj, null);
                    }
                    else
                    {
                      return false;
                    }
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Tie-break stage of CompareGenealogySteps, used once TotalSoftEntropy2, SoftOmegaIntegrity2 and
  /// DominantComponent2 are equal. It compares MicroStopRetry2, then FaultCode2, then
  /// StepSuspectHold2, then StepHoldReasonValue through the default generic comparer, and finally
  /// EvidenceUriValue ordinally.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareStepDiscreteFields(QualityDppCorrelation.EvaluatedGenealogyStep @this, QualityDppCorrelation.EvaluatedGenealogyStep obj, Unit unitVar)
  {
    int num;
    bool significant = @this.MicroStopRetry2;
    bool significant2 = obj.MicroStopRetry2;
    // Mapping each bool to 0 or 1 and subtracting gives -1, 0 or 1, so false sorts before true.
    // For example, this=false and obj=true gives 0 - 1 = -1.
    num = (significant?1:0) - (significant2?1:0);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num2;
    int upstreamRank = @this.FaultCode2;
    int upstreamRank2 = obj.FaultCode2;
    // The sign comes from two comparisons, not from subtraction, so it stays in -1..1 and cannot
    // overflow. For example, int.MinValue against 1 gives 0 - 1 = -1, whereas int.MinValue - 1
    // would wrap to a positive number.
    num2 = (upstreamRank > upstreamRank2 ? 1 : 0) - (upstreamRank < upstreamRank2 ? 1 : 0);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    // The locals are reused for later fields, so their names no longer describe the values they
    // hold.
    significant = @this.StepSuspectHold2;
    significant2 = obj.StepSuspectHold2;
    upstreamRank = (significant?1:0) - (significant2?1:0);
    if (upstreamRank < 0)
    {
      return upstreamRank;
    }
    if (upstreamRank > 0)
    {
      return upstreamRank;
    }
    upstreamRank2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.StepHoldReasonValue, obj.StepHoldReasonValue);
    if (upstreamRank2 < 0)
    {
      return upstreamRank2;
    }
    if (upstreamRank2 > 0)
    {
      return upstreamRank2;
    }
    // CompareOrdinal compares char codes and sorts null before any non-null string. Its result can
    // be any signed int, so callers should test only its sign.
    return string.CompareOrdinal(@this.EvidenceUriValue, obj.EvidenceUriValue);
  }

  /// <summary>
  /// Orders evaluated steps by TotalSoftEntropy2, then SoftOmegaIntegrity2, then DominantComponent2
  /// ordinally, then the discrete fields in CompareStepDiscreteFields. The default generic comparer
  /// is used only where a double comparison involves NaN.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareGenealogySteps(QualityDppCorrelation.EvaluatedGenealogyStep @this, QualityDppCorrelation.EvaluatedGenealogyStep obj, Unit unitVar)
  {
    int num;
    IComparer comparer = LanguagePrimitives.GenericComparer;
    double chiSquare = @this.TotalSoftEntropy2;
    double chiSquare2 = obj.TotalSoftEntropy2;
    int num2;
    // The explicit <, > and == tests settle every ordinary pair. All three are false only when at
    // least one side is NaN, and only then does the generic comparer decide.
    if (chiSquare < chiSquare2)
    {
      num2 = -1;
    }
    else if (chiSquare > chiSquare2)
    {
      num2 = 1;
    }
    else if (chiSquare == chiSquare2)
    {
      num2 = 0;
    }
    else
    {
      num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, chiSquare, chiSquare2);
    }
    num = num2;
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    comparer = LanguagePrimitives.GenericComparer;
    chiSquare = @this.SoftOmegaIntegrity2;
    chiSquare2 = obj.SoftOmegaIntegrity2;
    int num3;
    if (chiSquare < chiSquare2)
    {
      num3 = -1;
    }
    else if (chiSquare > chiSquare2)
    {
      num3 = 1;
    }
    else if (chiSquare == chiSquare2)
    {
      num3 = 0;
    }
    else
    {
      num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, chiSquare, chiSquare2);
    }
    int num4 = num3;
    if (num4 < 0)
    {
      return num4;
    }
    if (num4 > 0)
    {
      return num4;
    }
    int num5 = string.CompareOrdinal(@this.DominantComponent2, obj.DominantComponent2);
    if (num5 < 0)
    {
      return num5;
    }
    if (num5 > 0)
    {
      return num5;
    }
    // Both doubles and DominantComponent2 are equal, so the discrete fields decide the order.
    return QualityDppCorrelation.CompareStepDiscreteFields(@this, obj, null);
  }

  /// <summary>
  /// Uses the same field order as CompareStepDiscreteFields, but StepHoldReasonValue is compared
  /// with the supplied comp instead of the default generic comparer. That lets the caller's
  /// comparer govern how the option values order.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareStepDiscreteFieldsWith(IComparer comp, QualityDppCorrelation.EvaluatedGenealogyStep @this, QualityDppCorrelation.EvaluatedGenealogyStep objTemp, Unit unitVar)
  {
    int num;
    bool significant = @this.MicroStopRetry2;
    bool significant2 = objTemp.MicroStopRetry2;
    num = (significant?1:0) - (significant2?1:0);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num2;
    int upstreamRank = @this.FaultCode2;
    int upstreamRank2 = objTemp.FaultCode2;
    num2 = (upstreamRank > upstreamRank2 ? 1 : 0) - (upstreamRank < upstreamRank2 ? 1 : 0);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    significant = @this.StepSuspectHold2;
    significant2 = objTemp.StepSuspectHold2;
    upstreamRank = (significant?1:0) - (significant2?1:0);
    if (upstreamRank < 0)
    {
      return upstreamRank;
    }
    if (upstreamRank > 0)
    {
      return upstreamRank;
    }
    upstreamRank2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.StepHoldReasonValue, objTemp.StepHoldReasonValue);
    if (upstreamRank2 < 0)
    {
      return upstreamRank2;
    }
    if (upstreamRank2 > 0)
    {
      return upstreamRank2;
    }
    return string.CompareOrdinal(@this.EvidenceUriValue, objTemp.EvidenceUriValue);
  }

  /// <summary>
  /// Comparer-taking twin of CompareGenealogySteps with the same field order. It uses comp for the
  /// NaN fallback on both doubles and then calls CompareStepDiscreteFieldsWith, so comp also
  /// reaches the StepHoldReasonValue comparison.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareGenealogyStepsWith(IComparer comp, QualityDppCorrelation.EvaluatedGenealogyStep @this, QualityDppCorrelation.EvaluatedGenealogyStep objTemp, Unit unitVar)
  {
    int num;
    double chiSquare = @this.TotalSoftEntropy2;
    double chiSquare2 = objTemp.TotalSoftEntropy2;
    int num2;
    if (chiSquare < chiSquare2)
    {
      num2 = -1;
    }
    else if (chiSquare > chiSquare2)
    {
      num2 = 1;
    }
    else if (chiSquare == chiSquare2)
    {
      num2 = 0;
    }
    else
    {
      num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, chiSquare, chiSquare2);
    }
    num = num2;
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    chiSquare = @this.SoftOmegaIntegrity2;
    chiSquare2 = objTemp.SoftOmegaIntegrity2;
    int num3;
    if (chiSquare < chiSquare2)
    {
      num3 = -1;
    }
    else if (chiSquare > chiSquare2)
    {
      num3 = 1;
    }
    else if (chiSquare == chiSquare2)
    {
      num3 = 0;
    }
    else
    {
      num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, chiSquare, chiSquare2);
    }
    int num4 = num3;
    if (num4 < 0)
    {
      return num4;
    }
    if (num4 > 0)
    {
      return num4;
    }
    int num5 = string.CompareOrdinal(@this.DominantComponent2, objTemp.DominantComponent2);
    if (num5 < 0)
    {
      return num5;
    }
    if (num5 > 0)
    {
      return num5;
    }
    return QualityDppCorrelation.CompareStepDiscreteFieldsWith(comp, @this, objTemp, null);
  }

  /// <summary>
  /// Compares EntropyMicro2 first, then the fields that GenealogyStepsEqual checks. All doubles use
  /// plain ==, so a NaN on either side makes the steps unequal here; a TotalSoftEntropy2 of NaN on
  /// both sides gives false. comp is used only for the StepHoldReasonValue option.
  /// </summary>
  [CompilerGenerated]
  internal static bool GenealogyStepsEqualWith(QualityDppCorrelation.EvaluatedGenealogyStep @this, QualityDppCorrelation.EvaluatedGenealogyStep obj, IEqualityComparer comp, Unit unitVar)
  {
    if (@this.EntropyMicro2 == obj.EntropyMicro2)
    {
      if (@this.TotalSoftEntropy2 == obj.TotalSoftEntropy2)
      {
        if (@this.SoftOmegaIntegrity2 == obj.SoftOmegaIntegrity2)
        {
          if (string.Equals(@this.DominantComponent2, obj.DominantComponent2))
          {
            if (@this.MicroStopRetry2 == obj.MicroStopRetry2)
            {
              if (@this.FaultCode2 == obj.FaultCode2)
              {
                if (@this.StepSuspectHold2 == obj.StepSuspectHold2)
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.StepHoldReasonValue, obj.StepHoldReasonValue))
                  {
                    return string.Equals(@this.EvidenceUriValue, obj.EvidenceUriValue);
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Equality without a comparer, checking TotalSoftEntropy2, SoftOmegaIntegrity2,
  /// DominantComponent2, MicroStopRetry2, FaultCode2, StepSuspectHold2, StepHoldReasonValue and
  /// EvidenceUriValue in that order. Both doubles are compared NaN-aware, so two NaNs count as
  /// equal.
  /// </summary>
  [CompilerGenerated]
  internal static bool GenealogyStepsEqual(QualityDppCorrelation.EvaluatedGenealogyStep @this, QualityDppCorrelation.EvaluatedGenealogyStep obj, Unit unitVar)
  {
    double chiSquare = @this.TotalSoftEntropy2;
    double chiSquare2 = obj.TotalSoftEntropy2;
    bool flag;
    if (chiSquare == chiSquare2)
    {
      flag = true;
    }
    else
    {
      // Reached only when == failed. If this side is NaN, the check passes exactly when obj is
      // also NaN: NaN vs NaN gives true, and NaN vs 1.0 gives false. Two different non-NaN values
      // fall through to false.
      double num = chiSquare;
      if (num != num)
      {
        flag = !(chiSquare2 == chiSquare2);
      }
      else
      {
        flag = false;
      }
    }
    // The later fields are examined only after TotalSoftEntropy2 matched, so a mismatch there
    // returns false without reading anything else.
    if (flag)
    {
      chiSquare = @this.SoftOmegaIntegrity2;
      chiSquare2 = obj.SoftOmegaIntegrity2;
      bool flag2;
      if (chiSquare == chiSquare2)
      {
        flag2 = true;
      }
      else
      {
        double num2 = chiSquare;
        if (num2 != num2)
        {
          flag2 = !(chiSquare2 == chiSquare2);
        }
        else
        {
          flag2 = false;
        }
      }
      if (flag2)
      {
        if (string.Equals(@this.DominantComponent2, obj.DominantComponent2))
        {
          if (@this.MicroStopRetry2 == obj.MicroStopRetry2)
          {
            if (@this.FaultCode2 == obj.FaultCode2)
            {
              if (@this.StepSuspectHold2 == obj.StepSuspectHold2)
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.StepHoldReasonValue, obj.StepHoldReasonValue))
                {
                  return string.Equals(@this.EvidenceUriValue, obj.EvidenceUriValue);
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Continues a culprit rank comparison from a partial result n. A positive n is returned
  /// unchanged. Zero or a negative n goes on to MicroStopTotal, FaultTotal, DominantEntropyName and
  /// MaintenanceActionText. For example, n=1 returns 1, while n=0 with MicroStopTotal 3 against 5
  /// returns -1.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareCulpritWorkRanksFrom(QualityDppCorrelation.CulpritWorkRank @this, QualityDppCorrelation.CulpritWorkRank obj, int n, Unit unitVar)
  {
    if (n > 0)
    {
      return n;
    }
    int num;
    int significantSteps = @this.MicroStopTotal;
    int significantSteps2 = obj.MicroStopTotal;
    // Same overflow-free sign test as for the other int fields: the result is -1, 0 or 1.
    num = (significantSteps > significantSteps2 ? 1 : 0) - (significantSteps < significantSteps2 ? 1 : 0);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num2;
    int blockingSteps = @this.FaultTotal;
    int blockingSteps2 = obj.FaultTotal;
    num2 = (blockingSteps > blockingSteps2 ? 1 : 0) - (blockingSteps < blockingSteps2 ? 1 : 0);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    blockingSteps = string.CompareOrdinal(@this.DominantEntropyName, obj.DominantEntropyName);
    if (blockingSteps < 0)
    {
      return blockingSteps;
    }
    if (blockingSteps > 0)
    {
      return blockingSteps;
    }
    return string.CompareOrdinal(@this.MaintenanceActionText, obj.MaintenanceActionText);
  }

  /// <summary>
  /// Orders culprit work ranks by QualifiedWorkKey ordinally, then ParticipatedProductTotal,
  /// NgProductTotal and OkProductTotal, each with the overflow-free sign test.
  /// CompareCulpritWorkRankTotals decides only when all four are equal.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareCulpritWorkRanks(QualityDppCorrelation.CulpritWorkRank @this, QualityDppCorrelation.CulpritWorkRank obj, Unit unitVar)
  {
    int num;
    num = string.CompareOrdinal(@this.QualifiedWorkKey, obj.QualifiedWorkKey);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num2;
    int steps = @this.ParticipatedProductTotal;
    int steps2 = obj.ParticipatedProductTotal;
    num2 = (steps > steps2 ? 1 : 0) - (steps < steps2 ? 1 : 0);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    // From here the locals swap roles: steps2 first holds this NgProductTotal and later the
    // OkProductTotal sign.
    steps2 = @this.NgProductTotal;
    int blockingSteps = obj.NgProductTotal;
    steps = (steps2 > blockingSteps ? 1 : 0) - (steps2 < blockingSteps ? 1 : 0);
    if (steps < 0)
    {
      return steps;
    }
    if (steps > 0)
    {
      return steps;
    }
    blockingSteps = @this.OkProductTotal;
    int significantSteps = obj.OkProductTotal;
    steps2 = (blockingSteps > significantSteps ? 1 : 0) - (blockingSteps < significantSteps ? 1 : 0);
    if (steps2 < 0)
    {
      return steps2;
    }
    if (steps2 > 0)
    {
      return steps2;
    }
    return QualityDppCorrelation.CompareCulpritWorkRankTotals(@this, obj, null);
  }

  /// <summary>
  /// Comparer-taking tail comparison that starts at SpcZScoreCorrelation, an option of double
  /// compared through comp, so comp also handles None and NaN values. It then compares
  /// MicroStopTotal, FaultTotal, DominantEntropyName and MaintenanceActionText.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareCulpritWorkRankMetrics(IComparer comp, QualityDppCorrelation.CulpritWorkRank @this, QualityDppCorrelation.CulpritWorkRank objTemp, Unit unitVar)
  {
    int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.SpcZScoreCorrelation, objTemp.SpcZScoreCorrelation);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num2;
    int upstreamRank = @this.MicroStopTotal;
    int upstreamRank2 = objTemp.MicroStopTotal;
    num2 = (upstreamRank > upstreamRank2 ? 1 : 0) - (upstreamRank < upstreamRank2 ? 1 : 0);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    upstreamRank2 = @this.FaultTotal;
    int steps = objTemp.FaultTotal;
    upstreamRank = (upstreamRank2 > steps ? 1 : 0) - (upstreamRank2 < steps ? 1 : 0);
    if (upstreamRank < 0)
    {
      return upstreamRank;
    }
    if (upstreamRank > 0)
    {
      return upstreamRank;
    }
    steps = string.CompareOrdinal(@this.DominantEntropyName, objTemp.DominantEntropyName);
    if (steps < 0)
    {
      return steps;
    }
    if (steps > 0)
    {
      return steps;
    }
    return string.CompareOrdinal(@this.MaintenanceActionText, objTemp.MaintenanceActionText);
  }

  /// <summary>
  /// Comparer-taking version of the first four keys of CompareCulpritWorkRanks: QualifiedWorkKey,
  /// ParticipatedProductTotal, NgProductTotal and OkProductTotal.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareCulpritWorkRanksWith(IComparer comp, QualityDppCorrelation.CulpritWorkRank @this, QualityDppCorrelation.CulpritWorkRank objTemp, Unit unitVar)
  {
    int num = string.CompareOrdinal(@this.QualifiedWorkKey, objTemp.QualifiedWorkKey);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num2;
    int steps = @this.ParticipatedProductTotal;
    int steps2 = objTemp.ParticipatedProductTotal;
    num2 = (steps > steps2 ? 1 : 0) - (steps < steps2 ? 1 : 0);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    steps2 = @this.NgProductTotal;
    int blockingSteps = objTemp.NgProductTotal;
    steps = (steps2 > blockingSteps ? 1 : 0) - (steps2 < blockingSteps ? 1 : 0);
    if (steps < 0)
    {
      return steps;
    }
    if (steps > 0)
    {
      return steps;
    }
    blockingSteps = @this.OkProductTotal;
    int significantSteps = objTemp.OkProductTotal;
    steps2 = (blockingSteps > significantSteps ? 1 : 0) - (blockingSteps < significantSteps ? 1 : 0);
    // Only a negative OkProductTotal result returns here. A zero or positive result is passed on
    // unchanged as the partial result for CompareCulpritWorkRanksFromWith, which carries comp into
    // the remaining fields.
    if (steps2 < 0)
    {
      return steps2;
    }
    return QualityDppCorrelation.CompareCulpritWorkRanksFromWith(comp, @this, objTemp, steps2, null);
  }

  /// <summary>
  /// Folds the fields into one hash in reverse order, from MaintenanceActionText to RankNumber,
  /// starting from 0. Each step sets num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num
  /// &gt;&gt; 2)). The arithmetic is unchecked and wraps on overflow, and &gt;&gt; is an arithmetic
  /// shift that keeps the sign. Doubles and the option are hashed through comp; ints are used as
  /// their own hash.
  /// </summary>
  [CompilerGenerated]
  internal static int CulpritWorkRankHash(IEqualityComparer comp, QualityDppCorrelation.CulpritWorkRank @this, Unit unitVar)
  {
    int num = 0;
    string text = @this.MaintenanceActionText;
    int num2;
    // A null string contributes 0 rather than throwing. With a null MaintenanceActionText the
    // first step gives -1640531527 + (0 + 0 + 0) = -1640531527.
    if (text == null)
    {
      num2 = 0;
    }
    else
    {
      num2 = text.GetHashCode();
    }
    num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
    text = @this.DominantEntropyName;
    int num3;
    if (text == null)
    {
      num3 = 0;
    }
    else
    {
      num3 = text.GetHashCode();
    }
    num = -1640531527 + (num3 + ((num << 6) + (num >> 2)));
    // FaultTotal is fed in directly as its own hash value.
    num = -1640531527 + (@this.FaultTotal + ((num << 6) + (num >> 2)));
    num = -1640531527 + (@this.MicroStopTotal + ((num << 6) + (num >> 2)));
    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.SpcZScoreCorrelation) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.StratifiedNgImpact) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.NgSoftOmegaMean) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.OkSoftOmegaMean) + ((num << 6) + (num >> 2)));
    num = -1640531527 + (@this.RegimeTotal + ((num << 6) + (num >> 2)));
    num = -1640531527 + (@this.SpcWarnProductTotal + ((num << 6) + (num >> 2)));
    num = -1640531527 + (@this.OkProductTotal + ((num << 6) + (num >> 2)));
    num = -1640531527 + (@this.NgProductTotal + ((num << 6) + (num >> 2)));
    num = -1640531527 + (@this.ParticipatedProductTotal + ((num << 6) + (num >> 2)));
    text = @this.QualifiedWorkKey;
    int num4;
    if (text == null)
    {
      num4 = 0;
    }
    else
    {
      num4 = text.GetHashCode();
    }
    num = -1640531527 + (num4 + ((num << 6) + (num >> 2)));
    text = @this.WorkKey;
    int num5;
    if (text == null)
    {
      num5 = 0;
    }
    else
    {
      num5 = text.GetHashCode();
    }
    num = -1640531527 + (num5 + ((num << 6) + (num >> 2)));
    // RankNumber is mixed in last, so it shifts the final value the least.
    num = -1640531527 + (@this.RankNumber + ((num << 6) + (num >> 2)));
    return num;
  }

  /// <summary>
  /// Compares RegimeTotal, then OkSoftOmegaMean, NgSoftOmegaMean and StratifiedNgImpact with plain
  /// ==, so a NaN makes the ranks unequal. It then compares SpcZScoreCorrelation through comp,
  /// followed by MicroStopTotal, FaultTotal, DominantEntropyName and MaintenanceActionText.
  /// </summary>
  [CompilerGenerated]
  internal static bool CulpritWorkRanksEqualWith(QualityDppCorrelation.CulpritWorkRank @this, QualityDppCorrelation.CulpritWorkRank obj, IEqualityComparer comp, Unit unitVar)
  {
    if (@this.RegimeTotal == obj.RegimeTotal)
    {
      if (@this.OkSoftOmegaMean == obj.OkSoftOmegaMean)
      {
        if (@this.NgSoftOmegaMean == obj.NgSoftOmegaMean)
        {
          if (@this.StratifiedNgImpact == obj.StratifiedNgImpact)
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.SpcZScoreCorrelation, obj.SpcZScoreCorrelation))
            {
              if (@this.MicroStopTotal == obj.MicroStopTotal)
              {
                if (@this.FaultTotal == obj.FaultTotal)
                {
                  if (string.Equals(@this.DominantEntropyName, obj.DominantEntropyName))
                  {
                    return string.Equals(@this.MaintenanceActionText, obj.MaintenanceActionText);
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Second half of CulpritWorkRanksEqual. NgSoftOmegaMean and StratifiedNgImpact are compared
  /// NaN-aware, so NaN equals NaN. SpcZScoreCorrelation uses F# generic equality. The ints and the
  /// two strings follow.
  /// </summary>
  [CompilerGenerated]
  internal static bool CulpritWorkRankMetricsEqual(QualityDppCorrelation.CulpritWorkRank @this, QualityDppCorrelation.CulpritWorkRank obj, Unit unitVar)
  {
    double minPValue = @this.NgSoftOmegaMean;
    double minPValue2 = obj.NgSoftOmegaMean;
    bool flag;
    if (minPValue == minPValue2)
    {
      flag = true;
    }
    else
    {
      double num = minPValue;
      if (num != num)
      {
        flag = !(minPValue2 == minPValue2);
      }
      else
      {
        flag = false;
      }
    }
    // StratifiedNgImpact is read only once NgSoftOmegaMean has matched.
    if (flag)
    {
      minPValue = @this.StratifiedNgImpact;
      minPValue2 = obj.StratifiedNgImpact;
      bool flag2;
      if (minPValue == minPValue2)
      {
        flag2 = true;
      }
      else
      {
        double num2 = minPValue;
        if (num2 != num2)
        {
          flag2 = !(minPValue2 == minPValue2);
        }
        else
        {
          flag2 = false;
        }
      }
      if (flag2)
      {
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.SpcZScoreCorrelation, obj.SpcZScoreCorrelation))
        {
          if (@this.MicroStopTotal == obj.MicroStopTotal)
          {
            if (@this.FaultTotal == obj.FaultTotal)
            {
              if (string.Equals(@this.DominantEntropyName, obj.DominantEntropyName))
              {
                return string.Equals(@this.MaintenanceActionText, obj.MaintenanceActionText);
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Full equality without a comparer. It checks WorkKey, QualifiedWorkKey,
  /// ParticipatedProductTotal, NgProductTotal, OkProductTotal, SpcWarnProductTotal, RegimeTotal and
  /// a NaN-aware OkSoftOmegaMean. CulpritWorkRankMetricsEqual then checks the remaining metric
  /// fields.
  /// </summary>
  [CompilerGenerated]
  internal static bool CulpritWorkRanksEqual(QualityDppCorrelation.CulpritWorkRank @this, QualityDppCorrelation.CulpritWorkRank obj, Unit unitVar)
  {
    if (string.Equals(@this.WorkKey, obj.WorkKey))
    {
      if (string.Equals(@this.QualifiedWorkKey, obj.QualifiedWorkKey))
      {
        if (@this.ParticipatedProductTotal == obj.ParticipatedProductTotal)
        {
          if (@this.NgProductTotal == obj.NgProductTotal)
          {
            if (@this.OkProductTotal == obj.OkProductTotal)
            {
              if (@this.SpcWarnProductTotal == obj.SpcWarnProductTotal)
              {
                if (@this.RegimeTotal == obj.RegimeTotal)
                {
                  double minPValue = @this.OkSoftOmegaMean;
                  double minPValue2 = obj.OkSoftOmegaMean;
                  bool flag;
                  if (minPValue == minPValue2)
                  {
                    flag = true;
                  }
                  else
                  {
                    double num = minPValue;
                    if (num != num)
                    {
                      flag = !(minPValue2 == minPValue2);
                    }
                    else
                    {
                      flag = false;
                    }
                  }
                  if (flag)
                  {
                    return QualityDppCorrelation.CulpritWorkRankMetricsEqual(@this, obj, null);
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Continues a passport comparison from a partial result n. A positive n returns at once.
  /// Otherwise the order is carrierIdValue, timeBucketValue, cycleIndexValue through the default
  /// generic comparer, then conformityStatusValue. CompareTracedPassportDetails decides only when
  /// all of these are equal.
  /// </summary>
  [CompilerGenerated]
  internal static int CompareTracedPassportsFrom(QualityDppCorrelation.TracedProductPassport @this, QualityDppCorrelation.TracedProductPassport obj, int n, Unit unitVar)
  {
    if (n > 0)
    {
      return n;
    }
    int num;
    num = string.CompareOrdinal(@this.carrierIdValue, obj.carrierIdValue);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num2 = string.CompareOrdinal(@this.timeBucketValue, obj.timeBucketValue);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.cycleIndexValue, obj.cycleIndexValue);
    if (num3 < 0)
    {
      return num3;
    }
    if (num3 > 0)
    {
      return num3;
    }
    int num4 = string.CompareOrdinal(@this.conformityStatusValue, obj.conformityStatusValue);
    if (num4 < 0)
    {
      return num4;
    }
    if (num4 > 0)
    {
      return num4;
    }
    return QualityDppCorrelation.CompareTracedPassportDetails(@this, obj, null);
  }

  /// <summary>
  /// Comparer-taking passport ordering: lotIdValue, carrierIdValue and timeBucketValue ordinally,
  /// then cycleIndexValue through comp, then conformityStatusValue. The first nonzero result from
  /// the first four returns directly.
  /// </summary>
  internal static int CompareTracedPassportsWith(IComparer comp, QualityDppCorrelation.TracedProductPassport @this, QualityDppCorrelation.TracedProductPassport objTemp, Unit unitVar)
  {
    int num = string.CompareOrdinal(@this.lotIdValue, objTemp.lotIdValue);
    if (num < 0)
    {
      return num;
    }
    if (num > 0)
    {
      return num;
    }
    int num2 = string.CompareOrdinal(@this.carrierIdValue, objTemp.carrierIdValue);
    if (num2 < 0)
    {
      return num2;
    }
    if (num2 > 0)
    {
      return num2;
    }
    int num3 = string.CompareOrdinal(@this.timeBucketValue, objTemp.timeBucketValue);
    if (num3 < 0)
    {
      return num3;
    }
    if (num3 > 0)
    {
      return num3;
    }
    int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, @this.cycleIndexValue, objTemp.cycleIndexValue);
    if (num4 < 0)
    {
      return num4;
    }
    if (num4 > 0)
    {
      return num4;
    }
    // A negative status result returns here. A zero or positive result is passed on as the partial
    // result to CompareTracedPassportDetailsWith together with comp.
    int num5 = string.CompareOrdinal(@this.conformityStatusValue, objTemp.conformityStatusValue);
    if (num5 < 0)
    {
      return num5;
    }
    return QualityDppCorrelation.CompareTracedPassportDetailsWith(comp, @this, objTemp, num5, null);
  }

  /// <summary>
  /// Checks conformityStatusValue, qualityHoldFlag, holdReasonList, a NaN-aware minOmegaValue, then
  /// suspectWorkList, stepList, inspectionList and childComponentList. Two F# lists are equal only
  /// when they have the same length and their elements match pair by pair in order. Steps and SPC
  /// outcomes are compared with their own record equality.
  /// </summary>
  [CompilerGenerated]
  internal static bool TracedPassportsEqual(QualityDppCorrelation.TracedProductPassport @this, QualityDppCorrelation.TracedProductPassport obj, Unit unitVar)
  {
    if (string.Equals(@this.conformityStatusValue, obj.conformityStatusValue))
    {
      if (@this.qualityHoldFlag == obj.qualityHoldFlag)
      {
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.holdReasonList, obj.holdReasonList))
        {
          double fullyKnownMass = @this.minOmegaValue;
          double fullyKnownMass2 = obj.minOmegaValue;
          bool flag;
          if (fullyKnownMass == fullyKnownMass2)
          {
            flag = true;
          }
          else
          {
            // Reached only when == failed. It gives true only if both minOmegaValue values are
            // NaN.
            double num = fullyKnownMass;
            if (num != num)
            {
              flag = !(fullyKnownMass2 == fullyKnownMass2);
            }
            else
            {
              flag = false;
            }
          }
          if (flag)
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.suspectWorkList, obj.suspectWorkList))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<QualityDppCorrelation.EvaluatedGenealogyStep>>(@this.stepList, obj.stepList))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<QualityDppCorrelation.QualitySpcOutcome>>(@this.inspectionList, obj.inspectionList))
                {
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<QualityDppCorrelation.ComponentJoinLink>>(@this.childComponentList, obj.childComponentList);
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Scans the F# list from the head and returns true on the first element that equals value under
  /// ordinal string.Equals. An empty list, or no match, returns false, and null matches a null
  /// element.
  /// </summary>
  [CompilerGenerated]
  internal static bool ListContainsText<TComparer>(string value, TComparer comparer, FSharpList<string> xs1)
  {
    while (!xs1.IsEmpty)
    {
      // The tail is read before the head is tested. The loop then moves forward by reassigning
      // xs1, so long lists add no stack depth.
      FSharpList<string> tailOrNull = xs1.TailOrNull;
      string headOrDefault = xs1.HeadOrDefault;
      if (string.Equals(value, headOrDefault))
      {
        return true;
      }
      xs1 = tailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Performs the same ordinal head-to-tail scan as ListContainsText, with the same results on
  /// empty lists and nulls.
  /// </summary>
  [CompilerGenerated]
  internal static bool ListHasText<TComparer>(string value, TComparer comparer, FSharpList<string> xs1)
  {
    while (!xs1.IsEmpty)
    {
      FSharpList<string> tailOrNull = xs1.TailOrNull;
      string headOrDefault = xs1.HeadOrDefault;
      if (string.Equals(value, headOrDefault))
      {
        return true;
      }
      xs1 = tailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Returns the works that pass the ActiveSystemFilter predicate built from ir, keeping their
  /// order. If none pass, it falls back to all of ir.Works.
  /// </summary>
  public static FSharpList<IrWork> activeProductionWorks(ControlProjectIr ir)
  {
    FSharpList<IrWork> fSharpList = ListModule.Filter<IrWork>(new QualityDppCorrelation.ActiveSystemFilter(ir), ir.Works);
    FSharpList<IrWork> works = ((!fSharpList.IsEmpty) ? fSharpList : ir.Works);
    // Removes the works matched by ExcludeManualWorkFilter unless that would remove every one, in
    // which case the previous list stands. For example, from 3 works with none active, all 3 are
    // kept; if 2 are then excluded, 1 remains, and if all 3 are excluded, all 3 are returned. The
    // result is empty only when ir.Works is empty.
    FSharpList<IrWork> fSharpList2 = ListModule.Filter<IrWork>(QualityDppCorrelation.ExcludeManualWorkFilter.Instance, works);
    if (!fSharpList2.IsEmpty)
    {
      return fSharpList2;
    }
    return works;
  }
}
