/*
 * Provides the hashing, equality and ordering routines for two F# record types, WorkShadowDiag and
 * ShadowDiagnosticsReport, and holds two weak caches keyed by ScanSnapshot and ControlProjectIr.
 * The equality and ordering checks are split into chains: each helper tests one group of fields
 * and, only when all of them match, calls the next helper, so the first mismatch ends the whole
 * chain. Equality comes in two families. One compares doubles with plain ==, so NaN never equals
 * NaN, and threads a caller's IEqualityComparer. The other treats two NaNs as equal. Ordering
 * likewise has a chain using F#'s generic comparer and an Ordered chain that takes the comparer
 * from the caller.
 */
namespace PlantFeatures {
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using Melronor.Runtime;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;

    internal static partial class ComparisonHelpers {
        /// <summary>
        /// Keeps two string sets per ScanSnapshot. ConditionalWeakTable holds its keys weakly, so
        /// an entry disappears once its snapshot is no longer reachable elsewhere, and the table
        /// never keeps a snapshot alive on its own.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Runtime.CompilerServices.ConditionalWeakTable<global::Melronor.Runtime.ScanSnapshot, global::System.Tuple<FSharpSet<string>, FSharpSet<string>>> ScanSnapshotSets = new global::System.Runtime.CompilerServices.ConditionalWeakTable<global::Melronor.Runtime.ScanSnapshot, global::System.Tuple<FSharpSet<string>, FSharpSet<string>>>();
        
        /// <summary>
        /// Keeps one WorkIndex per ControlProjectIr instance, held weakly in the same way. Lookups
        /// go by object identity, not by structural equality, so two equal but distinct IR objects
        /// get separate entries.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Runtime.CompilerServices.ConditionalWeakTable<global::Melronor.Ir.ControlProjectIr, global::Melronor.Runtime.RuntimeEngine.WorkIndex> WorkIndexCache = new global::System.Runtime.CompilerServices.ConditionalWeakTable<global::Melronor.Ir.ControlProjectIr, global::Melronor.Runtime.RuntimeEngine.WorkIndex>();
        
        /// <summary>
        /// Computes the structural hash of a WorkShadowDiag by folding 18 fields into one int,
        /// starting from HealthGrade and ending with WorkId. Each step sets num to the constant
        /// plus the field's hash plus num shifted left 6 plus num shifted right 2. Because each
        /// step mixes in the previous value, the position of a field changes its effect, so
        /// reordering the steps changes every hash.
        /// </summary>
        internal static int WorkShadowDiagHash(global::System.Collections.IEqualityComparer comp, global::Melronor.Runtime.WorkShadowDiag @this, global::Microsoft.FSharp.Core.Unit unitVar) {
            // The fold starts from zero. For example, with a null HealthGrade the first step gives
            // -1640531527 + (0 + 0 + 0) = -1640531527.
            int num = 0;
            // A null string contributes 0 instead of throwing. Non-null strings use
            // string.GetHashCode, which .NET does not promise to keep stable across processes, so
            // these hashes should not be stored.
            num = -1640531527 + ((((@this.HealthGradeValue != null) ? @this.HealthGradeValue.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            // Int fields are added as-is. In C#'s default unchecked context these additions and
            // shifts wrap on overflow rather than throw, and the right shift is arithmetic, so
            // negative values keep their sign.
            num = -1640531527 + ((@this.RemainingUsefulCyclesValue + (num << 6)) + (num >> 2));
            // Doubles go through F#'s generic hash with the caller's comparer, so the comparer
            // decides how special values such as NaN hash.
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.TrendSlopeMsPerCycleValue) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.WatchdogRatioValue) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.DriftRatioValue) + (num << 6)) + (num >> 2));
            // The optional double goes through the same generic hash, which handles both None and
            // Some values.
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.QualityNgImpactIndexValue) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.SoftDeviationPctValue) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.SoftOmegaEntropyValue) + (num << 6)) + (num >> 2));
            // ChargeIntegral is an int field, so it is added directly, like the other int fields
            // in this fold.
            num = -1640531527 + ((@this.ChargeIntegralValue + (num << 6)) + (num >> 2));
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.OmegaCorrectedValue) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.OmegaRawValue) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((@this.MultiplicityKValue + (num << 6)) + (num >> 2));
            // Bools contribute 1 or 0. For example, a true IsSynthetic adds 1 before the shifts of
            // the running value are added.
            num = -1640531527 + (((@this.IsSyntheticValue ? 1 : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((@this.ObservedDurationMsValue + (num << 6)) + (num >> 2));
            num = -1640531527 + ((@this.WatchdogMsValue + (num << 6)) + (num >> 2));
            num = -1640531527 + (((@this.DurationFloorAppliedValue ? 1 : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((@this.NominalDurationMsValue + (num << 6)) + (num >> 2));
            num = -1640531527 + ((@this.RawDeclaredDurationMsValue + (num << 6)) + (num >> 2));
            // WorkId is the last field mixed in, so it passes through the fewest further shifts of
            // all the fields.
            num = -1640531527 + ((((@this.WorkIdValue != null) ? @this.WorkIdValue.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            // The result can be any int, including negative values, because of wraparound.
            return num;
        }
        
        /// <summary>
        /// Second half of the comparer-based WorkShadowDiag equality, reached from the Leading
        /// helper. It checks ChargeIntegral through HealthGrade with plain ==, so a NaN in any
        /// double field makes the pair unequal even when both sides hold NaN. The optional
        /// QualityNgImpactIndex is compared through the caller's comparer.
        /// </summary>
        internal static bool WorkShadowDiagEqualsCoreFields(global::Melronor.Runtime.WorkShadowDiag @this, global::Melronor.Runtime.WorkShadowDiag obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
            // The && chain short-circuits left to right, so HealthGrade is compared only when all
            // earlier fields match. string.Equals is ordinal and treats two nulls as equal.
            return (@this.ChargeIntegralValue == obj.ChargeIntegralValue) && ((@this.SoftOmegaEntropyValue == obj.SoftOmegaEntropyValue) && ((@this.SoftDeviationPctValue == obj.SoftDeviationPctValue) && (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.QualityNgImpactIndexValue, obj.QualityNgImpactIndexValue) && ((@this.DriftRatioValue == obj.DriftRatioValue) && ((@this.WatchdogRatioValue == obj.WatchdogRatioValue) && ((@this.TrendSlopeMsPerCycleValue == obj.TrendSlopeMsPerCycleValue) && ((@this.RemainingUsefulCyclesValue == obj.RemainingUsefulCyclesValue) && string.Equals(@this.HealthGradeValue, obj.HealthGradeValue))))))));
        }
        
        /// <summary>
        /// Entry point of the comparer-based equality chain. It compares the duration, watchdog,
        /// synthetic flag, multiplicity and both omega values with ==, then hands the rest to the
        /// Core helper. For example, if RawDeclaredDurationMs is 120 on one side and 150 on the
        /// other, it returns false at once and never evaluates the later fields.
        /// </summary>
        internal static bool WorkShadowDiagEqualsLeadingFields(global::Melronor.Runtime.WorkShadowDiag @this, global::Melronor.Runtime.WorkShadowDiag obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
            // null is passed for the unit argument because F# represents the unit value as null at
            // runtime. The Core helper never reads that argument.
            if ((@this.RawDeclaredDurationMsValue == obj.RawDeclaredDurationMsValue) && ((@this.NominalDurationMsValue == obj.NominalDurationMsValue) && ((@this.DurationFloorAppliedValue == obj.DurationFloorAppliedValue) && ((@this.WatchdogMsValue == obj.WatchdogMsValue) && ((@this.ObservedDurationMsValue == obj.ObservedDurationMsValue) && ((@this.IsSyntheticValue == obj.IsSyntheticValue) && ((@this.MultiplicityKValue == obj.MultiplicityKValue) && ((@this.OmegaRawValue == obj.OmegaRawValue) && ((@this.OmegaCorrectedValue == obj.OmegaCorrectedValue) && global::PlantFeatures.ComparisonHelpers.WorkShadowDiagEqualsCoreFields(@this, obj, comp, null)))))))))) {
                // Reached only when all leading fields and every core field matched.
                return true;
            }
            else {
                // Any single mismatch in the chain lands here.
                return false;
            }
        }
        
        /// <summary>
        /// Last link of the NaN-aware WorkShadowDiag equality chain. Each double counts as equal
        /// when the two values compare ==, or when both are NaN, so the check behaves as an
        /// equivalence relation and a value always equals itself.
        /// </summary>
        internal static bool WorkShadowDiagEqualsTrailingFields(global::Melronor.Runtime.WorkShadowDiag @this, global::Melronor.Runtime.WorkShadowDiag obj, global::Microsoft.FSharp.Core.Unit unitVar) {
            // The same two locals are reused for each double in turn, so every later comparison
            // overwrites these values.
            double num = @this.DriftRatioValue;
            double num2 = obj.DriftRatioValue;
            bool flag;
            // == is false whenever either side is NaN, so NaN needs the separate test on the next
            // branch.
            if (num == num2) {
                flag = true;
            } else if (double.IsNaN(num)) {
                // Only a NaN on both sides counts as equal. For example, NaN against 0.5 gives
                // false here.
                flag = double.IsNaN(num2);
            } else {
                // Two ordinary values that differ, for example 0.2 against 0.3, are unequal.
                flag = false;
            }
            // Stop at the first unequal double. The later fields are compared only when DriftRatio
            // matched.
            if (flag) {
                // WatchdogRatio gets the same NaN-aware test.
                num = @this.WatchdogRatioValue;
                num2 = obj.WatchdogRatioValue;
                bool flag2;
                if (num == num2) {
                    flag2 = true;
                } else if (double.IsNaN(num)) {
                    flag2 = double.IsNaN(num2);
                } else {
                    flag2 = false;
                }
                // TrendSlopeMsPerCycle is compared only when WatchdogRatio matched.
                if (flag2) {
                    num = @this.TrendSlopeMsPerCycleValue;
                    num2 = obj.TrendSlopeMsPerCycleValue;
                    bool flag3;
                    if (num == num2) {
                        flag3 = true;
                    } else if (double.IsNaN(num)) {
                        flag3 = double.IsNaN(num2);
                    } else {
                        flag3 = false;
                    }
                    // Once all three doubles match, the int field and the string decide the
                    // result.
                    if (flag3) {
                        // RemainingUsefulCycles uses exact int equality, and HealthGrade uses
                        // ordinal string equality with null equal to null.
                        return (@this.RemainingUsefulCyclesValue == obj.RemainingUsefulCyclesValue) && string.Equals(@this.HealthGradeValue, obj.HealthGradeValue);
                    }
                    // TrendSlopeMsPerCycle differed.
                    return false;
                }
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Middle link of the NaN-aware chain, called by the Opening helper. It checks
        /// OmegaCorrected, ChargeIntegral, SoftOmegaEntropy, SoftDeviationPct and
        /// QualityNgImpactIndex in that order, then passes to the Trailing helper for the rest.
        /// </summary>
        internal static bool WorkShadowDiagEqualsMidFields(global::Melronor.Runtime.WorkShadowDiag @this, global::Melronor.Runtime.WorkShadowDiag obj, global::Microsoft.FSharp.Core.Unit unitVar) {
            // OmegaCorrected uses the same rule as the other doubles here: equal when the two
            // values compare ==, or when both are NaN.
            double num = @this.OmegaCorrectedValue;
            double num2 = obj.OmegaCorrectedValue;
            bool flag;
            if (num == num2) {
                flag = true;
            } else if (double.IsNaN(num)) {
                flag = double.IsNaN(num2);
            } else {
                flag = false;
            }
            // ChargeIntegral is an int, so it needs no NaN handling and is compared directly.
            if (flag) {
                // A ChargeIntegral mismatch ends the chain before either soft value is read.
                if (@this.ChargeIntegralValue == obj.ChargeIntegralValue) {
                    num = @this.SoftOmegaEntropyValue;
                    num2 = obj.SoftOmegaEntropyValue;
                    bool flag2;
                    if (num == num2) {
                        flag2 = true;
                    } else if (double.IsNaN(num)) {
                        flag2 = double.IsNaN(num2);
                    } else {
                        flag2 = false;
                    }
                    if (flag2) {
                        num = @this.SoftDeviationPctValue;
                        num2 = obj.SoftDeviationPctValue;
                        bool flag3;
                        if (num == num2) {
                            flag3 = true;
                        } else if (double.IsNaN(num)) {
                            flag3 = double.IsNaN(num2);
                        } else {
                            flag3 = false;
                        }
                        // The optional double is compared with F#'s equivalence-relation equality,
                        // so None equals None, and Some NaN equals Some NaN, matching the rule
                        // used for the plain doubles.
                        if (flag3) {
                            // The Trailing helper runs only when QualityNgImpactIndex matched,
                            // because && short-circuits.
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.QualityNgImpactIndexValue, obj.QualityNgImpactIndexValue) && global::PlantFeatures.ComparisonHelpers.WorkShadowDiagEqualsTrailingFields(@this, obj, null);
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
        /// Entry point of the NaN-aware WorkShadowDiag equality. The int and bool fields go first,
        /// since they need no NaN test, then OmegaRaw, then the Mid helper. Unlike the Leading
        /// chain, it takes no comparer.
        /// </summary>
        internal static bool WorkShadowDiagEqualsOpeningFields(global::Melronor.Runtime.WorkShadowDiag @this, global::Melronor.Runtime.WorkShadowDiag obj, global::Microsoft.FSharp.Core.Unit unitVar) {
            // Seven exact comparisons must all hold before any double is read.
            if ((@this.RawDeclaredDurationMsValue == obj.RawDeclaredDurationMsValue) && ((@this.NominalDurationMsValue == obj.NominalDurationMsValue) && ((@this.DurationFloorAppliedValue == obj.DurationFloorAppliedValue) && ((@this.WatchdogMsValue == obj.WatchdogMsValue) && ((@this.ObservedDurationMsValue == obj.ObservedDurationMsValue) && ((@this.IsSyntheticValue == obj.IsSyntheticValue) && (@this.MultiplicityKValue == obj.MultiplicityKValue))))))) {
                // OmegaRaw is the first double in this chain and follows the both-NaN rule.
                double num = @this.OmegaRawValue;
                double num2 = obj.OmegaRawValue;
                bool flag;
                if (num == num2) {
                    flag = true;
                } else if (double.IsNaN(num)) {
                    flag = double.IsNaN(num2);
                } else {
                    flag = false;
                }
                // Passing on to the Mid helper only after OmegaRaw matched keeps the fields
                // checked in a fixed order.
                if (flag) {
                    // The result of the Mid and Trailing helpers becomes the overall answer.
                    return global::PlantFeatures.ComparisonHelpers.WorkShadowDiagEqualsMidFields(@this, obj, null);
                }
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Last stage of the ShadowDiagnosticsReport ordering that uses F#'s GenericComparer. It
        /// orders by three pass flags, then the works list, then calibratedDs2Patch, and returns
        /// the first nonzero result. For example, with chargeConservationPass true here and false
        /// on the other report, it returns 1 - 0 = 1, so a failing report sorts before a passing
        /// one.
        /// </summary>
        internal static int CompareReportBase(global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport obj, global::Microsoft.FSharp.Core.Unit unitVar) {
            int num;
            // The comparer is fetched here and again before each stage, but only the works
            // comparison reads it.
            IComparer comparer = LanguagePrimitives.GenericComparer;
            bool chargeConservationPass = @this.chargeConservationPass;
            bool chargeConservationPass2 = obj.chargeConservationPass;
            // Subtracting the 0/1 values of two bools gives -1, 0 or 1, with false ordered before
            // true.
            num = (chargeConservationPass ? 1 : 0)- (chargeConservationPass2 ? 1 : 0);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            // diagonalIdentityMatrixPass is the next key; it is reached only when
            // chargeConservationPass tied.
            comparer = LanguagePrimitives.GenericComparer;
            bool diagonalIdentityMatrixPass = @this.diagonalIdentityMatrixPass;
            bool diagonalIdentityMatrixPass2 = obj.diagonalIdentityMatrixPass;
            int num2 = (diagonalIdentityMatrixPass ? 1 : 0)- (diagonalIdentityMatrixPass2 ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            comparer = LanguagePrimitives.GenericComparer;
            bool dynamicWeightDominancePass = @this.dynamicWeightDominancePass;
            bool dynamicWeightDominancePass2 = obj.dynamicWeightDominancePass;
            int num3 = (dynamicWeightDominancePass ? 1 : 0)- (dynamicWeightDominancePass2 ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            comparer = LanguagePrimitives.GenericComparer;
            // The works list is compared element by element through its structural comparison,
            // with each WorkShadowDiag compared by the same comparer. The result can be any sign,
            // not only -1, 0 or 1.
            int num4 = @this.works.CompareTo(obj.works, comparer);
            if (num4 < 0) {
                return num4;
            }
            if (num4 > 0) {
                return num4;
            }
            comparer = LanguagePrimitives.GenericComparer;
            // Final tiebreak. CompareOrdinal compares by character code, sorts null before any
            // string, and treats two nulls as equal.
            int result = global::System.String.CompareOrdinal(@this.calibratedDs2Patch, obj.calibratedDs2Patch);
            return result;
        }
        
        /// <summary>
        /// Middle stage of the GenericComparer chain, after the text and flag stage. An n above
        /// zero is a result already decided upstream and is returned as it is. Otherwise the two
        /// doubles are compared, and a full tie goes on to the Base stage.
        /// </summary>
        internal static int CompareReportMetrics(global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport obj, int n, global::Microsoft.FSharp.Core.Unit unitVar) {
            // Callers return negative results themselves and pass only 0 or 1 here, so the sign
            // test alone decides whether to stop.
            if (n > 0) {
                return n;
            }
            int num;
            IComparer comparer = LanguagePrimitives.GenericComparer;
            double omegaGroupMean = @this.omegaGroupMean;
            double omegaGroupMean2 = obj.omegaGroupMean;
            int num2;
            // The direct <, > and == tests cover every pair of ordinary doubles. For example, 0.4
            // against 0.7 gives -1.
            if (omegaGroupMean < omegaGroupMean2) {
                num2 = -1;
            } else if (omegaGroupMean > omegaGroupMean2) {
                num2 = 1;
            } else if (omegaGroupMean == omegaGroupMean2) {
                num2 = 0;
            } else {
                // Only reached when no test above held, which means at least one side is NaN. F#'s
                // generic comparison then decides the order.
                num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, omegaGroupMean, omegaGroupMean2);
            }
            num = num2;
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            // phiCirculationGlobal breaks ties on omegaGroupMean by the same steps.
            comparer = LanguagePrimitives.GenericComparer;
            double phiCirculationGlobal = @this.phiCirculationGlobal;
            double phiCirculationGlobal2 = obj.phiCirculationGlobal;
            int num3;
            if (phiCirculationGlobal < phiCirculationGlobal2) {
                num3 = -1;
            } else if (phiCirculationGlobal > phiCirculationGlobal2) {
                num3 = 1;
            } else if (phiCirculationGlobal == phiCirculationGlobal2) {
                num3 = 0;
            } else {
                num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, phiCirculationGlobal, phiCirculationGlobal2);
            }
            int num4 = num3;
            if (num4 < 0) {
                return num4;
            }
            if (num4 > 0) {
                return num4;
            }
            // Both doubles tied, so the pass flags, works list and patch text decide.
            return global::PlantFeatures.ComparisonHelpers.CompareReportBase(@this, obj, null);
        }
        
        /// <summary>
        /// Second stage of the GenericComparer chain. It compares durationFloorApplied,
        /// durationFloorNote, systemName and bGate4Pass in that order, returning early on any
        /// difference except a positive bGate4Pass result, which travels on as n.
        /// </summary>
        internal static int CompareReportFlagsAndText(global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport obj, int n, global::Microsoft.FSharp.Core.Unit unitVar) {
            // A positive n from the Identity stage is passed straight back.
            if (n > 0) {
                return n;
            }
            int num;
            IComparer comparer = LanguagePrimitives.GenericComparer;
            bool durationFloorApplied = @this.durationFloorApplied;
            bool durationFloorApplied2 = obj.durationFloorApplied;
            // false orders before true. For example, an applied floor against no floor gives 1 - 0
            // = 1.
            num = (durationFloorApplied ? 1 : 0)- (durationFloorApplied2 ? 1 : 0);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            comparer = LanguagePrimitives.GenericComparer;
            // Strings are ordered ordinally, so letter case affects the order and the current
            // culture does not.
            int num2 = global::System.String.CompareOrdinal(@this.durationFloorNote, obj.durationFloorNote);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            comparer = LanguagePrimitives.GenericComparer;
            // systemName is compared only when the two durationFloorNote values are equal.
            int num3 = global::System.String.CompareOrdinal(@this.systemName, obj.systemName);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            comparer = LanguagePrimitives.GenericComparer;
            bool bGate4Pass = @this.bGate4Pass;
            bool bGate4Pass2 = obj.bGate4Pass;
            // bGate4Pass differences are -1, 0 or 1.
            int num4 = (bGate4Pass ? 1 : 0)- (bGate4Pass2 ? 1 : 0);
            // Only a negative result returns here; a result of 1 goes to the Metrics stage, which
            // returns it through its n check.
            if (num4 < 0) {
                return num4;
            }
            // Hands over the bGate4Pass result so the Metrics stage either returns it or carries
            // on.
            return global::PlantFeatures.ComparisonHelpers.CompareReportMetrics(@this, obj, num4, null);
        }
        
        /// <summary>
        /// First stage of the GenericComparer ordering for reports. It compares diagnosticScope,
        /// dataSource, sampleCount and isSynthetic, then continues through the FlagsAndText,
        /// Metrics and Base stages. Each stage returns as soon as it finds a difference.
        /// </summary>
        internal static int CompareReportIdentity(global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport obj, int n, global::Microsoft.FSharp.Core.Unit unitVar) {
            // The caller's earlier result wins when it is positive.
            if (n > 0) {
                return n;
            }
            int num;
            IComparer comparer = LanguagePrimitives.GenericComparer;
            // diagnosticScope is the first key of this chain, and dataSource is compared only when
            // it ties.
            num = global::System.String.CompareOrdinal(@this.diagnosticScope, obj.diagnosticScope);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            comparer = LanguagePrimitives.GenericComparer;
            int num2 = global::System.String.CompareOrdinal(@this.dataSource, obj.dataSource);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            comparer = LanguagePrimitives.GenericComparer;
            int sampleCount = @this.sampleCount;
            int sampleCount2 = obj.sampleCount;
            // Computing the sign from two comparisons rather than subtracting avoids int overflow.
            // For example, int.MaxValue against -1 gives 1 - 0 = 1, where the difference would
            // wrap to a negative number.
            int num3 = (sampleCount > sampleCount2 ? 1 : 0) - (sampleCount < sampleCount2 ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            comparer = LanguagePrimitives.GenericComparer;
            bool isSynthetic = @this.isSynthetic;
            bool isSynthetic2 = obj.isSynthetic;
            // isSynthetic gives 0 or 1 here, or -1 when only the other report is synthetic; the -1
            // case returns below.
            int num4 = (isSynthetic ? 1 : 0)- (isSynthetic2 ? 1 : 0);
            if (num4 < 0) {
                return num4;
            }
            // A result of 0 or 1 travels on as n to the FlagsAndText stage.
            return global::PlantFeatures.ComparisonHelpers.CompareReportFlagsAndText(@this, obj, num4, null);
        }
        
        /// <summary>
        /// Base stage of the Ordered chain. It is the same as CompareReportBase except that the
        /// works list is compared with the comparer the caller passes in.
        /// </summary>
        internal static int CompareReportBaseOrdered(global::System.Collections.IComparer comp, global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
            int num;
            bool chargeConservationPass = @this.chargeConservationPass;
            bool chargeConservationPass2 = objTemp.chargeConservationPass;
            num = (chargeConservationPass ? 1 : 0)- (chargeConservationPass2 ? 1 : 0);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            bool diagonalIdentityMatrixPass = @this.diagonalIdentityMatrixPass;
            bool diagonalIdentityMatrixPass2 = objTemp.diagonalIdentityMatrixPass;
            int num2 = (diagonalIdentityMatrixPass ? 1 : 0)- (diagonalIdentityMatrixPass2 ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            bool dynamicWeightDominancePass = @this.dynamicWeightDominancePass;
            bool dynamicWeightDominancePass2 = objTemp.dynamicWeightDominancePass;
            int num3 = (dynamicWeightDominancePass ? 1 : 0)- (dynamicWeightDominancePass2 ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            // The caller's comparer governs how the list elements are ordered.
            int num4 = @this.works.CompareTo(objTemp.works, comp);
            if (num4 < 0) {
                return num4;
            }
            if (num4 > 0) {
                return num4;
            }
            // Last tiebreak is an ordinal comparison of calibratedDs2Patch, so two nulls tie and
            // null sorts first.
            int result = global::System.String.CompareOrdinal(@this.calibratedDs2Patch, objTemp.calibratedDs2Patch);
            return result;
        }
        
        /// <summary>
        /// Metrics stage of the Ordered chain. It behaves like CompareReportMetrics except that a
        /// NaN comparison falls back to the caller's comparer.
        /// </summary>
        internal static int CompareReportMetricsOrdered(global::System.Collections.IComparer comp, global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport objTemp, int n, global::Microsoft.FSharp.Core.Unit unitVar) {
            // A positive bGate4Pass result from the caller stops the chain here.
            if (n > 0) {
                return n;
            }
            int num;
            double omegaGroupMean = @this.omegaGroupMean;
            double omegaGroupMean2 = objTemp.omegaGroupMean;
            int num2;
            if (omegaGroupMean < omegaGroupMean2) {
                num2 = -1;
            } else if (omegaGroupMean > omegaGroupMean2) {
                num2 = 1;
            } else if (omegaGroupMean == omegaGroupMean2) {
                num2 = 0;
            } else {
                // At least one value is NaN, so the passed-in comparer decides the order.
                num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, omegaGroupMean, omegaGroupMean2);
            }
            num = num2;
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            double phiCirculationGlobal = @this.phiCirculationGlobal;
            double phiCirculationGlobal2 = objTemp.phiCirculationGlobal;
            int num3;
            if (phiCirculationGlobal < phiCirculationGlobal2) {
                num3 = -1;
            } else if (phiCirculationGlobal > phiCirculationGlobal2) {
                num3 = 1;
            } else if (phiCirculationGlobal == phiCirculationGlobal2) {
                num3 = 0;
            } else {
                num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, phiCirculationGlobal, phiCirculationGlobal2);
            }
            int num4 = num3;
            if (num4 < 0) {
                return num4;
            }
            if (num4 > 0) {
                return num4;
            }
            // Both doubles tied, so the Base stage with the same comparer finishes the comparison.
            return global::PlantFeatures.ComparisonHelpers.CompareReportBaseOrdered(comp, @this, objTemp, null);
        }
        
        /// <summary>
        /// Flag and text stage of the Ordered chain. Unlike the GenericComparer version it takes no
        /// n and begins with isSynthetic, since the Identity stage of this chain does not compare
        /// that flag.
        /// </summary>
        internal static int CompareReportFlagsAndTextOrdered(global::System.Collections.IComparer comp, global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
            int num;
            bool isSynthetic = @this.isSynthetic;
            bool isSynthetic2 = objTemp.isSynthetic;
            // false before true, as for every bool key.
            num = (isSynthetic ? 1 : 0)- (isSynthetic2 ? 1 : 0);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            bool durationFloorApplied = @this.durationFloorApplied;
            bool durationFloorApplied2 = objTemp.durationFloorApplied;
            int num2 = (durationFloorApplied ? 1 : 0)- (durationFloorApplied2 ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            int num3 = global::System.String.CompareOrdinal(@this.durationFloorNote, objTemp.durationFloorNote);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            int num4 = global::System.String.CompareOrdinal(@this.systemName, objTemp.systemName);
            if (num4 < 0) {
                return num4;
            }
            if (num4 > 0) {
                return num4;
            }
            bool bGate4Pass = @this.bGate4Pass;
            bool bGate4Pass2 = objTemp.bGate4Pass;
            int num5 = (bGate4Pass ? 1 : 0)- (bGate4Pass2 ? 1 : 0);
            if (num5 < 0) {
                return num5;
            }
            // The bGate4Pass result is 0 or 1 here and is forwarded so the Metrics stage can
            // return it or go on.
            return global::PlantFeatures.ComparisonHelpers.CompareReportMetricsOrdered(comp, @this, objTemp, num5, null);
        }
        
        /// <summary>
        /// Entry of the Ordered chain for reports. It compares scope, diagnosticScope, dataSource
        /// and sampleCount, then hands over to the flag and text stage. The full key order is
        /// scope, diagnosticScope, dataSource, sampleCount, isSynthetic, durationFloorApplied,
        /// durationFloorNote, systemName, bGate4Pass, the two doubles, the three pass flags, works
        /// and calibratedDs2Patch.
        /// </summary>
        internal static int CompareReportIdentityOrdered(global::System.Collections.IComparer comp, global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport objTemp, int n, global::Microsoft.FSharp.Core.Unit unitVar) {
            // An earlier positive result passes straight through.
            if (n > 0) {
                return n;
            }
            // scope is compared first here; the GenericComparer chain does not compare it.
            int num = global::System.String.CompareOrdinal(@this.scope, objTemp.scope);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num2 = global::System.String.CompareOrdinal(@this.diagnosticScope, objTemp.diagnosticScope);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            int num3 = global::System.String.CompareOrdinal(@this.dataSource, objTemp.dataSource);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            int num4;
            int sampleCount = @this.sampleCount;
            int sampleCount2 = objTemp.sampleCount;
            // Gives the sign without subtracting, so extreme counts cannot overflow.
            num4 = (sampleCount > sampleCount2 ? 1 : 0) - (sampleCount < sampleCount2 ? 1 : 0);
            if (num4 < 0) {
                return num4;
            }
            if (num4 > 0) {
                return num4;
            }
            // Every identity field tied, so the flags and text come next.
            return global::PlantFeatures.ComparisonHelpers.CompareReportFlagsAndTextOrdered(comp, @this, objTemp, null);
        }
        
        /// <summary>
        /// Folds the 18 report fields into one int using the same mixing step as the WorkShadowDiag
        /// hash, starting at calibratedDs2Patch and ending with officialEngineName. The two Report
        /// equality helpers below compare these same 18 fields.
        /// </summary>
        internal static int ShadowDiagnosticsReportHash(global::System.Collections.IEqualityComparer comp, global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Microsoft.FSharp.Core.Unit unitVar) {
            // Starts from zero, as the WorkShadowDiag hash does.
            int num = 0;
            // A null patch string contributes 0, so a null field and a field whose hash is 0 mix
            // in the same way.
            num = -1640531527 + ((((@this.calibratedDs2Patch != null) ? @this.calibratedDs2Patch.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            // The list is hashed structurally with the caller's comparer, so the element hashes
            // feed into this value.
            num = -1640531527 + ((@this.works.GetHashCode(comp) + (num << 6)) + (num >> 2));
            // Each pass flag adds 1 or 0 before the shifts of the running value.
            num = -1640531527 + (((@this.dynamicWeightDominancePass ? 1 : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + (((@this.diagonalIdentityMatrixPass ? 1 : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + (((@this.chargeConservationPass ? 1 : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.phiCirculationGlobal) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.omegaGroupMean) + (num << 6)) + (num >> 2));
            num = -1640531527 + (((@this.bGate4Pass ? 1 : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((((@this.systemName != null) ? @this.systemName.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((((@this.durationFloorNote != null) ? @this.durationFloorNote.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + (((@this.durationFloorApplied ? 1 : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + (((@this.isSynthetic ? 1 : 0) + (num << 6)) + (num >> 2));
            // sampleCount is added as a raw int, and any overflow wraps.
            num = -1640531527 + ((@this.sampleCount + (num << 6)) + (num >> 2));
            num = -1640531527 + ((((@this.dataSource != null) ? @this.dataSource.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((((@this.diagnosticScope != null) ? @this.diagnosticScope.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((((@this.scope != null) ? @this.scope.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            // specId and officialEngineName are the last two fields mixed in.
            num = -1640531527 + ((((@this.specId != null) ? @this.specId.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            num = -1640531527 + ((((@this.officialEngineName != null) ? @this.officialEngineName.GetHashCode() : 0) + (num << 6)) + (num >> 2));
            // The result may be negative.
            return num;
        }
        
        /// <summary>
        /// Second half of the comparer-based report equality, called from ReportHeadEquals. The
        /// doubles use plain ==, so a NaN on both sides still makes the reports unequal. The works
        /// list uses its structural equality with the caller's comparer.
        /// </summary>
        internal static bool ReportTailEquals(global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
            // Checked left to right with short-circuiting, so the works list is compared only
            // after every scalar field here matched.
            return string.Equals(@this.systemName, obj.systemName) && ((@this.bGate4Pass == obj.bGate4Pass) && ((@this.omegaGroupMean == obj.omegaGroupMean) && ((@this.phiCirculationGlobal == obj.phiCirculationGlobal) && ((@this.chargeConservationPass == obj.chargeConservationPass) && ((@this.diagonalIdentityMatrixPass == obj.diagonalIdentityMatrixPass) && ((@this.dynamicWeightDominancePass == obj.dynamicWeightDominancePass) && (@this.works.Equals(obj.works, comp) && string.Equals(@this.calibratedDs2Patch, obj.calibratedDs2Patch))))))));
        }
        
        /// <summary>
        /// Entry point of the comparer-based report equality. It compares the engine name, spec id,
        /// scopes, source, count, flags and floor note, then calls ReportTailEquals for the rest,
        /// covering all 18 hashed fields.
        /// </summary>
        internal static bool ReportHeadEquals(global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
            // Strings use ordinal equality, with null equal to null.
            if (string.Equals(@this.officialEngineName, obj.officialEngineName) && (string.Equals(@this.specId, obj.specId) && (string.Equals(@this.scope, obj.scope) && (string.Equals(@this.diagnosticScope, obj.diagnosticScope) && (string.Equals(@this.dataSource, obj.dataSource) && ((@this.sampleCount == obj.sampleCount) && ((@this.isSynthetic == obj.isSynthetic) && ((@this.durationFloorApplied == obj.durationFloorApplied) && (string.Equals(@this.durationFloorNote, obj.durationFloorNote) && global::PlantFeatures.ComparisonHelpers.ReportTailEquals(@this, obj, comp, null)))))))))) {
                // Every head field and every tail field matched.
                return true;
            }
            else {
                // At least one field differed.
                return false;
            }
        }
        
        /// <summary>
        /// Second half of the NaN-aware report equality. It treats two NaN doubles as equal, then
        /// checks the three pass flags, the works list under F#'s equivalence-relation equality,
        /// and the patch text.
        /// </summary>
        internal static bool ReportMetricsEquals(global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport obj, global::Microsoft.FSharp.Core.Unit unitVar) {
            // omegaGroupMean is equal when the values compare ==, or when both are NaN.
            double num = @this.omegaGroupMean;
            double num2 = obj.omegaGroupMean;
            bool flag;
            if (num == num2) {
                flag = true;
            } else if (double.IsNaN(num)) {
                flag = double.IsNaN(num2);
            } else {
                flag = false;
            }
            // phiCirculationGlobal is compared only after omegaGroupMean matched.
            if (flag) {
                num = @this.phiCirculationGlobal;
                num2 = obj.phiCirculationGlobal;
                bool flag2;
                if (num == num2) {
                    flag2 = true;
                } else if (double.IsNaN(num)) {
                    flag2 = double.IsNaN(num2);
                } else {
                    flag2 = false;
                }
                // Both doubles matched, so the remaining fields decide.
                if (flag2) {
                    // The works list is compared under the same NaN-equal rule, so lists holding
                    // NaN values can still be equal.
                    return (@this.chargeConservationPass == obj.chargeConservationPass) && ((@this.diagonalIdentityMatrixPass == obj.diagonalIdentityMatrixPass) && ((@this.dynamicWeightDominancePass == obj.dynamicWeightDominancePass) && (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<global::Melronor.Runtime.WorkShadowDiag>>(@this.works, obj.works) && string.Equals(@this.calibratedDs2Patch, obj.calibratedDs2Patch))));
                }
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Entry point of the NaN-aware report equality. It compares scope through bGate4Pass with
        /// exact or ordinal equality, then hands the doubles, flags, works and patch to
        /// ReportMetricsEquals. It does not compare officialEngineName or specId.
        /// </summary>
        internal static bool ShadowDiagnosticsReportEquals(global::Melronor.Runtime.ShadowDiagnosticsReport @this, global::Melronor.Runtime.ShadowDiagnosticsReport obj, global::Microsoft.FSharp.Core.Unit unitVar) {
            // Each string test treats two nulls as equal, and the first false value stops the
            // rest.
            if (string.Equals(@this.scope, obj.scope) && (string.Equals(@this.diagnosticScope, obj.diagnosticScope) && (string.Equals(@this.dataSource, obj.dataSource) && ((@this.sampleCount == obj.sampleCount) && ((@this.isSynthetic == obj.isSynthetic) && ((@this.durationFloorApplied == obj.durationFloorApplied) && (string.Equals(@this.durationFloorNote, obj.durationFloorNote) && (string.Equals(@this.systemName, obj.systemName) && ((@this.bGate4Pass == obj.bGate4Pass) && global::PlantFeatures.ComparisonHelpers.ReportMetricsEquals(@this, obj, null)))))))))) {
                return true;
            }
            else {
                return false;
            }
        }
    }
}
