/*
 * Supplies the field-by-field ordering, equality and hashing for scenario results, suite reports
 * and shadow diagnostics. Each comparison walks a fixed field sequence and returns the first
 * non-zero result, so earlier fields dominate and later ones only break ties. Longer orders are
 * split across helper methods that call one another in a chain, and the result and diagnostic
 * chains both end with an ordinal string comparison. The diagnostic chain starts at
 * CompareDiagHead and runs through TailSecond, Tail, Middle and Suffix; the methods that take an
 * IComparer pass it down to their helpers and to the nested double, option or list comparisons.
 * Hashes fold fields into one int with a shift-and-add step, counting null strings as 0 and
 * booleans as 1 or 0, and no method reads its Unit parameter.
 */
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;

namespace PlantFeatures
{
    internal static partial class ComparisonHelpers
    {
        /// <summary>
        /// Breaks ties between two scenario results once the leading fields match. It compares the
        /// two flags and then three text fields, stopping at the first difference. bool.CompareTo
        /// puts false before true, so a result whose applicableToModelFlag is false sorts first.
        /// string.CompareOrdinal compares UTF-16 code units, sorts null before any string and
        /// treats two nulls as equal, so text order does not depend on culture.
        /// </summary>
        internal static int CompareResultSuffix(AdversarialScenarioResult @this, AdversarialScenarioResult obj, Unit unitVar)
        {
            int num;
            bool applicable = @this.applicableToModelFlag;
            bool applicable2 = obj.applicableToModelFlag;
            // Each step returns a negative or positive value at once; the separate < 0 and > 0
            // checks only pass that value through, so zero is the one case that moves on to the
            // next field.
            num = applicable.CompareTo(applicable2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // syntheticFlag is only consulted when applicableToModelFlag is equal on both sides.
            applicable = @this.syntheticFlag;
            applicable2 = obj.syntheticFlag;
            int num2 = applicable.CompareTo(applicable2);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // Example: "FAIL" against "PASS" gives a negative value because 'F' (70) is below 'P'
            // (80), so that result sorts first whatever the later texts hold.
            int num3 = string.CompareOrdinal(@this.modelStatusText, obj.modelStatusText);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.kernelSelfCheckText, obj.kernelSelfCheckText);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // The last field's result is returned as is, so results that match on all five fields
            // compare as 0 here.
            return string.CompareOrdinal(@this.applicabilityReasonText, obj.applicabilityReasonText);
        }

        /// <summary>
        /// Gives the full ordering for scenario results. categoryName, statusText, invariantText
        /// and scopeName are compared ordinally first, then CompareResultSuffix settles ties. A
        /// positive n is returned unchanged without reading either result. A zero or negative n is
        /// ignored, and the field comparisons decide. scenarioId takes no part in this order.
        /// </summary>
        internal static int CompareResultWithPrefix(AdversarialScenarioResult @this, AdversarialScenarioResult obj, int n, Unit unitVar)
        {
            // Example: n = 3 returns 3, while n = -2 and n = 0 both go on to compare categoryName.
            if (n > 0)
            {
                return n;
            }
            int num;
            // categoryName is the primary key here, e.g. "alpha" sorts before "beta" whatever the
            // remaining fields hold.
            num = string.CompareOrdinal(@this.categoryName, obj.categoryName);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.statusText, obj.statusText);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.invariantText, obj.invariantText);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // scopeName is the last text compared before the flag fields handled in
            // CompareResultSuffix.
            int num4 = string.CompareOrdinal(@this.scopeName, obj.scopeName);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // Reached only when all four leading texts are ordinally equal.
            int num5 = CompareResultSuffix(@this, obj, null);
            // The conditional yields num5 in both branches, so the suffix result passes through
            // unchanged.
            return (num5 == 0) ? 0 : num5;
        }

        /// <summary>
        /// Uses the same five-field sequence and null handling as CompareResultSuffix: both flags,
        /// then modelStatusText, kernelSelfCheckText and applicabilityReasonText. Any change to one
        /// order has to be repeated in the other to keep both paths agreeing.
        /// </summary>
        internal static int CompareResultSuffixFast(AdversarialScenarioResult @this, AdversarialScenarioResult objTemp, Unit unitVar)
        {
            int num;
            bool applicable = @this.applicableToModelFlag;
            bool applicable2 = objTemp.applicableToModelFlag;
            num = applicable.CompareTo(applicable2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            applicable = @this.syntheticFlag;
            applicable2 = objTemp.syntheticFlag;
            int num2 = applicable.CompareTo(applicable2);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.modelStatusText, objTemp.modelStatusText);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.kernelSelfCheckText, objTemp.kernelSelfCheckText);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            return string.CompareOrdinal(@this.applicabilityReasonText, objTemp.applicabilityReasonText);
        }

        /// <summary>
        /// Counterpart of CompareResultWithPrefix, with the same rule for n and the same four
        /// leading fields. It chains into CompareResultSuffixFast instead of CompareResultSuffix.
        /// </summary>
        internal static int CompareResultWithPrefixFast(AdversarialScenarioResult @this, AdversarialScenarioResult objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            int num;
            num = string.CompareOrdinal(@this.categoryName, objTemp.categoryName);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.statusText, objTemp.statusText);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.invariantText, objTemp.invariantText);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.scopeName, objTemp.scopeName);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            int num5 = CompareResultSuffixFast(@this, objTemp, null);
            return (num5 == 0) ? 0 : num5;
        }

        /// <summary>
        /// Mixes ten result fields into one int. Each step sets num to the constant plus the
        /// field's value plus num shifted left by 6 and arithmetically right by 2, so every earlier
        /// field keeps influencing the result. Fields are folded in the reverse of the comparison
        /// order, with scenarioId added last.
        /// </summary>
        internal static int GetResultHashCode(AdversarialScenarioResult @this, Unit unitVar)
        {
            int num = 0;
            string text = @this.applicabilityReasonText;
            int num2;
            // A null string contributes 0 instead of calling GetHashCode, so null fields are
            // accepted.
            if (text == null)
            {
                num2 = 0;
            }
            else
            {
                num2 = text.GetHashCode();
            }
            // num starts at 0, so both shifts are 0 here and num becomes -1640531527 plus the
            // reason hash; a null reason leaves exactly -1640531527. The additions and the left
            // shift can overflow, and in C#'s default unchecked context they wrap instead of
            // throwing.
            num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
            text = @this.kernelSelfCheckText;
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
            text = @this.modelStatusText;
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
            // Booleans enter as 1 or 0, so flipping syntheticFlag alone changes this step's input
            // by one.
            num = -1640531527 + ((@this.syntheticFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.applicableToModelFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            text = @this.scopeName;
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
            text = @this.invariantText;
            int num6;
            if (text == null)
            {
                num6 = 0;
            }
            else
            {
                num6 = text.GetHashCode();
            }
            num = -1640531527 + (num6 + ((num << 6) + (num >> 2)));
            text = @this.statusText;
            int num7;
            if (text == null)
            {
                num7 = 0;
            }
            else
            {
                num7 = text.GetHashCode();
            }
            num = -1640531527 + (num7 + ((num << 6) + (num >> 2)));
            text = @this.categoryName;
            int num8;
            if (text == null)
            {
                num8 = 0;
            }
            else
            {
                num8 = text.GetHashCode();
            }
            num = -1640531527 + (num8 + ((num << 6) + (num >> 2)));
            // scenarioId is the final field mixed in. Of the equality methods, only
            // ResultEqualsWithKey compares it.
            text = @this.scenarioId;
            int num9;
            if (text == null)
            {
                num9 = 0;
            }
            else
            {
                num9 = text.GetHashCode();
            }
            num = -1640531527 + (num9 + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Tests field-wise equality over the nine fields that the comparison methods order by, in
        /// the same order, returning false at the first mismatch. The static string.Equals compares
        /// ordinally, treats two nulls as equal and treats null against a string as unequal.
        /// scenarioId is not examined, so results that differ only in scenarioId are equal here.
        /// </summary>
        internal static bool ResultEquals(AdversarialScenarioResult @this, AdversarialScenarioResult obj, Unit unitVar)
        {
            if (string.Equals(@this.categoryName, obj.categoryName))
            {
                if (string.Equals(@this.statusText, obj.statusText))
                {
                    if (string.Equals(@this.invariantText, obj.invariantText))
                    {
                        if (string.Equals(@this.scopeName, obj.scopeName))
                        {
                            if (@this.applicableToModelFlag == obj.applicableToModelFlag)
                            {
                                if (@this.syntheticFlag == obj.syntheticFlag)
                                {
                                    if (string.Equals(@this.modelStatusText, obj.modelStatusText))
                                    {
                                        if (string.Equals(@this.kernelSelfCheckText, obj.kernelSelfCheckText))
                                        {
                                            return string.Equals(@this.applicabilityReasonText, obj.applicabilityReasonText);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Runs the same checks as ResultEquals, with scenarioId tested first. Results with
        /// different scenarioId values are never equal here, even when every other field matches.
        /// </summary>
        internal static bool ResultEqualsWithKey(AdversarialScenarioResult @this, AdversarialScenarioResult obj, Unit unitVar)
        {
            if (string.Equals(@this.scenarioId, obj.scenarioId))
            {
                if (string.Equals(@this.categoryName, obj.categoryName))
                {
                    if (string.Equals(@this.statusText, obj.statusText))
                    {
                        if (string.Equals(@this.invariantText, obj.invariantText))
                        {
                            if (string.Equals(@this.scopeName, obj.scopeName))
                            {
                                if (@this.applicableToModelFlag == obj.applicableToModelFlag)
                                {
                                    if (@this.syntheticFlag == obj.syntheticFlag)
                                    {
                                        if (string.Equals(@this.modelStatusText, obj.modelStatusText))
                                        {
                                            if (string.Equals(@this.kernelSelfCheckText, obj.kernelSelfCheckText))
                                            {
                                                return string.Equals(@this.applicabilityReasonText, obj.applicabilityReasonText);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Orders suite reports by TotalScenariosValue, then PassedScenariosValue, then
        /// ApplicableScenarioCountValue. The scenario result lists, compared through F#'s
        /// GenericComparer, decide last. IsSyntheticValue, ScopeValue and SuiteStatusValue take no
        /// part, so reports that differ only in those compare as 0.
        /// </summary>
        internal static int CompareReportOrder(AdversarialSuiteReport @this, AdversarialSuiteReport obj, Unit unitVar)
        {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int total = @this.TotalScenariosValue;
            int total2 = obj.TotalScenariosValue;
            // The nested conditional yields -1, 0 or 1 without subtracting, so extreme counts such
            // as int.MinValue against 1 cannot overflow into the wrong sign. Example: totals 10
            // and 7 give 1.
            num = ((total > total2) ? 1 : ((total < total2) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // The locals are reused for other fields from here on, so total and applicable no
            // longer hold what their names suggest.
            total2 = @this.PassedScenariosValue;
            int applicable = obj.PassedScenariosValue;
            total = ((total2 > applicable) ? 1 : ((total2 < applicable) ? (-1) : 0));
            if (total < 0)
            {
                return total;
            }
            if (total > 0)
            {
                return total;
            }
            applicable = @this.ApplicableScenarioCountValue;
            int applicable2 = obj.ApplicableScenarioCountValue;
            total2 = ((applicable > applicable2) ? 1 : ((applicable < applicable2) ? (-1) : 0));
            if (total2 < 0)
            {
                return total2;
            }
            if (total2 > 0)
            {
                return total2;
            }
            FSharpList<AdversarialScenarioResult> results = @this.ScenarioResultsValue;
            FSharpList<AdversarialScenarioResult> objTemp = obj.ScenarioResultsValue;
            // Reached only when all three counts match. The list's structural CompareTo walks both
            // lists element by element with the given comparer.
            return results.CompareTo(objTemp, genericComparer);
        }

        /// <summary>
        /// Uses the same ordering as CompareReportOrder, but the caller's comp is handed to the
        /// scenario list comparison instead of GenericComparer. The integer steps ignore comp.
        /// </summary>
        internal static int CompareReportOrderWithComparer(IComparer comp, AdversarialSuiteReport @this, AdversarialSuiteReport objTemp, Unit unitVar)
        {
            int num;
            int total = @this.TotalScenariosValue;
            int total2 = objTemp.TotalScenariosValue;
            num = ((total > total2) ? 1 : ((total < total2) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            total2 = @this.PassedScenariosValue;
            int applicable = objTemp.PassedScenariosValue;
            total = ((total2 > applicable) ? 1 : ((total2 < applicable) ? (-1) : 0));
            if (total < 0)
            {
                return total;
            }
            if (total > 0)
            {
                return total;
            }
            applicable = @this.ApplicableScenarioCountValue;
            int applicable2 = objTemp.ApplicableScenarioCountValue;
            total2 = ((applicable > applicable2) ? 1 : ((applicable < applicable2) ? (-1) : 0));
            if (total2 < 0)
            {
                return total2;
            }
            if (total2 > 0)
            {
                return total2;
            }
            FSharpList<AdversarialScenarioResult> results = @this.ScenarioResultsValue;
            FSharpList<AdversarialScenarioResult> objTemp2 = objTemp.ScenarioResultsValue;
            return results.CompareTo(objTemp2, comp);
        }

        /// <summary>
        /// Hashes a report with the same shift-and-add step as GetResultHashCode. It folds in the
        /// result list's structural hash (computed with comp), the three counts, the synthetic
        /// flag, and the scope and status texts. Counts are added as raw ints, so totals of 5 and 6
        /// feed inputs that differ by one at that step before later mixing. comp is used only for
        /// the list; the strings use their own GetHashCode.
        /// </summary>
        internal static int GetReportHashCode(IEqualityComparer comp, AdversarialSuiteReport @this, Unit unitVar)
        {
            int num = 0;
            // num is 0 here, so this step sets num to the constant plus the list hash.
            num = -1640531527 + (@this.ScenarioResultsValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ApplicableScenarioCountValue + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.PassedScenariosValue + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.TotalScenariosValue + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.IsSyntheticValue ? 1 : 0) + ((num << 6) + (num >> 2)));
            string text = @this.ScopeValue;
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
            // SuiteStatusValue is mixed in last, with null counted as 0.
            string text2 = @this.SuiteStatusValue;
            int num6;
            if (text2 == null)
            {
                num6 = 0;
            }
            else
            {
                num6 = text2.GetHashCode();
            }
            num = -1640531527 + (num6 + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Last link of the diagnostic order. It compares WatchdogRatioValue,
        /// TrendSlopeMsPerCycleValue and RemainingUsefulCyclesValue, then HealthGradeValue by
        /// ordinal string order. The doubles go through F#'s generic comparison with
        /// GenericComparer rather than a plain operator.
        /// </summary>
        internal static int CompareDiagSuffix(WorkShadowDiag @this, WorkShadowDiag obj, Unit unitVar)
        {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, @this.WatchdogRatioValue, obj.WatchdogRatioValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, @this.TrendSlopeMsPerCycleValue, obj.TrendSlopeMsPerCycleValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int remainingCycles = @this.RemainingUsefulCyclesValue;
            int num2 = obj.RemainingUsefulCyclesValue;
            // Integer fields use the same three-way conditional as the report counts, which avoids
            // subtraction overflow.
            num = ((remainingCycles > num2) ? 1 : ((remainingCycles < num2) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Ordinal comparison puts a null grade before any grade text and treats two nulls as
            // equal.
            return string.CompareOrdinal(@this.HealthGradeValue, obj.HealthGradeValue);
        }

        /// <summary>
        /// Middle link of the diagnostic order. It compares SoftDeviationPctValue, then the
        /// optional QualityNgImpactIndexValue, then DriftRatioValue, and hands any remaining tie to
        /// CompareDiagSuffix.
        /// </summary>
        internal static int CompareDiagMiddle(WorkShadowDiag @this, WorkShadowDiag obj, Unit unitVar)
        {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, @this.SoftDeviationPctValue, obj.SoftDeviationPctValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // For the F# option, None sorts before any Some value, and two Some values compare by
            // their doubles. For example, None against Some 0.5 returns a negative value.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.QualityNgImpactIndexValue, obj.QualityNgImpactIndexValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // genericComparer is set to GenericComparer again, so DriftRatioValue is compared the
            // same way as the earlier doubles.
            genericComparer = LanguagePrimitives.GenericComparer;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, @this.DriftRatioValue, obj.DriftRatioValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            return CompareDiagSuffix(@this, obj, null);
        }

        /// <summary>
        /// Third link of the diagnostic order. It compares OmegaCorrectedValue, ChargeIntegralValue
        /// and SoftOmegaEntropyValue, then passes ties to CompareDiagMiddle.
        /// </summary>
        internal static int CompareDiagTail(WorkShadowDiag @this, WorkShadowDiag obj, Unit unitVar)
        {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, @this.OmegaCorrectedValue, obj.OmegaCorrectedValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int chargeIntegral = @this.ChargeIntegralValue;
            int num2 = obj.ChargeIntegralValue;
            num = ((chargeIntegral > num2) ? 1 : ((chargeIntegral < num2) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, @this.SoftOmegaEntropyValue, obj.SoftOmegaEntropyValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            return CompareDiagMiddle(@this, obj, null);
        }

        /// <summary>
        /// Second link of the diagnostic order. It compares IsSyntheticValue, MultiplicityKValue
        /// and OmegaRawValue, then passes ties to CompareDiagTail. genericComparer is used only for
        /// the OmegaRawValue step.
        /// </summary>
        internal static int CompareDiagTailSecond(WorkShadowDiag @this, WorkShadowDiag obj, Unit unitVar)
        {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            // bool.CompareTo puts a non-synthetic diag before a synthetic one.
            num = @this.IsSyntheticValue.CompareTo(obj.IsSyntheticValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Example: MultiplicityKValue 2 against 3 returns -1 and ends the comparison.
            num = ((@this.MultiplicityKValue > obj.MultiplicityKValue) ? 1 : ((@this.MultiplicityKValue < obj.MultiplicityKValue) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, @this.OmegaRawValue, obj.OmegaRawValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            return CompareDiagTail(@this, obj, null);
        }

        /// <summary>
        /// Entry point of the diagnostic order, which continues through CompareDiagTailSecond,
        /// CompareDiagTail, CompareDiagMiddle and CompareDiagSuffix, seventeen fields in all. This
        /// link compares NominalDurationMsValue, DurationFloorAppliedValue, WatchdogMsValue and
        /// ObservedDurationMsValue. Calling a later link directly skips the fields before it, so
        /// only this method gives the full order.
        /// </summary>
        internal static int CompareDiagHead(WorkShadowDiag @this, WorkShadowDiag obj, Unit unitVar)
        {
            int num;
            int num2 = @this.NominalDurationMsValue;
            int num3 = obj.NominalDurationMsValue;
            num = ((num2 > num3) ? 1 : ((num2 < num3) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // DurationFloorAppliedValue is decided by its type's own CompareTo.
            num = @this.DurationFloorAppliedValue.CompareTo(obj.DurationFloorAppliedValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            num2 = @this.WatchdogMsValue;
            num3 = obj.WatchdogMsValue;
            num = ((num2 > num3) ? 1 : ((num2 < num3) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // num3 and num2 swap roles here, but num3 still holds this diag's value, so the sign
            // means the same as in the earlier steps.
            num3 = @this.ObservedDurationMsValue;
            num2 = obj.ObservedDurationMsValue;
            num = ((num3 > num2) ? 1 : ((num3 < num2) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            return CompareDiagTailSecond(@this, obj, null);
        }

        /// <summary>
        /// Compares the same four fields in the same order as CompareDiagSuffix. The two doubles
        /// use the caller's comp instead of GenericComparer.
        /// </summary>
        internal static int CompareDiagSuffixWithComparer(IComparer comp, WorkShadowDiag @this, WorkShadowDiag objTemp, Unit unitVar)
        {
            int num;
            double watchdogRatio = @this.WatchdogRatioValue;
            double watchdogRatio2 = objTemp.WatchdogRatioValue;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, watchdogRatio, watchdogRatio2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            watchdogRatio = @this.TrendSlopeMsPerCycleValue;
            watchdogRatio2 = objTemp.TrendSlopeMsPerCycleValue;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, watchdogRatio, watchdogRatio2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            int num3 = @this.RemainingUsefulCyclesValue;
            int num4 = objTemp.RemainingUsefulCyclesValue;
            num2 = ((num3 > num4) ? 1 : ((num3 < num4) ? (-1) : 0));
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            return string.CompareOrdinal(@this.HealthGradeValue, objTemp.HealthGradeValue);
        }

        /// <summary>
        /// Works like CompareDiagMiddle, but comp is used for both doubles and for the optional
        /// QualityNgImpactIndexValue. The comparer is then passed on to
        /// CompareDiagSuffixWithComparer.
        /// </summary>
        internal static int CompareDiagMiddleWithComparer(IComparer comp, WorkShadowDiag @this, WorkShadowDiag objTemp, Unit unitVar)
        {
            int num;
            double softDeviation = @this.SoftDeviationPctValue;
            double softDeviation2 = objTemp.SoftDeviationPctValue;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, softDeviation, softDeviation2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.QualityNgImpactIndexValue, objTemp.QualityNgImpactIndexValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            softDeviation = @this.DriftRatioValue;
            softDeviation2 = objTemp.DriftRatioValue;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, softDeviation, softDeviation2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            return CompareDiagSuffixWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Works like CompareDiagTail, with comp applied to OmegaCorrectedValue and
        /// SoftOmegaEntropyValue. Ties go to CompareDiagMiddleWithComparer.
        /// </summary>
        internal static int CompareDiagTailWithComparer(IComparer comp, WorkShadowDiag @this, WorkShadowDiag objTemp, Unit unitVar)
        {
            int num;
            double omegaCorrected = @this.OmegaCorrectedValue;
            double omegaCorrected2 = objTemp.OmegaCorrectedValue;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, omegaCorrected, omegaCorrected2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            int num3 = @this.ChargeIntegralValue;
            int num4 = objTemp.ChargeIntegralValue;
            num2 = ((num3 > num4) ? 1 : ((num3 < num4) ? (-1) : 0));
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            omegaCorrected = @this.SoftOmegaEntropyValue;
            omegaCorrected2 = objTemp.SoftOmegaEntropyValue;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, omegaCorrected, omegaCorrected2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            return CompareDiagMiddleWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Works like CompareDiagTailSecond. comp is used for OmegaRawValue and passed on to
        /// CompareDiagTailWithComparer.
        /// </summary>
        internal static int CompareDiagTailSecondWithComparer(IComparer comp, WorkShadowDiag @this, WorkShadowDiag objTemp, Unit unitVar)
        {
            int num;
            bool synthetic = @this.IsSyntheticValue;
            bool synthetic2 = objTemp.IsSyntheticValue;
            num = synthetic.CompareTo(synthetic2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            int multiplicity = @this.MultiplicityKValue;
            int multiplicity2 = objTemp.MultiplicityKValue;
            num2 = ((multiplicity > multiplicity2) ? 1 : ((multiplicity < multiplicity2) ? (-1) : 0));
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            double omegaRaw = @this.OmegaRawValue;
            double omegaRaw2 = objTemp.OmegaRawValue;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, omegaRaw, omegaRaw2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            return CompareDiagTailWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Entry point of the comparer-aware diagnostic order, covering the same seventeen fields
        /// as CompareDiagHead. comp reaches every double and option step down the chain, while the
        /// integer, boolean and string steps ignore it.
        /// </summary>
        internal static int CompareDiagHeadWithComparer(IComparer comp, WorkShadowDiag @this, WorkShadowDiag objTemp, Unit unitVar)
        {
            int num;
            int nominalDuration = @this.NominalDurationMsValue;
            int nominalDuration2 = objTemp.NominalDurationMsValue;
            num = ((nominalDuration > nominalDuration2) ? 1 : ((nominalDuration < nominalDuration2) ? (-1) : 0));
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Unlike the double steps further down, this one ignores comp and uses the value's own
            // CompareTo.
            int num2 = @this.DurationFloorAppliedValue.CompareTo(objTemp.DurationFloorAppliedValue);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int watchdogMs = @this.WatchdogMsValue;
            int watchdogMs2 = objTemp.WatchdogMsValue;
            int num3 = ((watchdogMs > watchdogMs2) ? 1 : ((watchdogMs < watchdogMs2) ? (-1) : 0));
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int observedDuration = @this.ObservedDurationMsValue;
            int observedDuration2 = objTemp.ObservedDurationMsValue;
            int num4 = ((observedDuration > observedDuration2) ? 1 : ((observedDuration < observedDuration2) ? (-1) : 0));
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // Reached only when all four head fields match.
            return CompareDiagTailSecondWithComparer(comp, @this, objTemp, null);
        }
    }
}
