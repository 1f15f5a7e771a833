/*
 * Turns gauge observations that match a quality rule into per-observation SPC outcomes, and
 * defines two closed case sets. deriveOutcomesFromQualityRule filters the rows with
 * MatchesRuleWork, orders them by StepNumberSelector's key and passes the array to
 * ComputeSpcOutcomes. ComputeSpcOutcomes computes one mean, sigma and Cpk for the whole batch,
 * then a z score, trend flag, rule hit and verdict for each row in that order. ValidateSourceRow
 * separately checks a JSON row's sourceHash, sourceSha and buildCommit against expected values and
 * throws on a mismatch. JoinMode and RvelteriaMode are tag-only unions whose equality, ordering
 * and hash depend only on their integer tag.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Codegen
{
    public static partial class QualityDppCorrelation
    {
        /// <summary>
        /// Builds one QualitySpcOutcome per observation, in array order. Batch statistics (mean,
        /// sigma, Cpk) are computed once and shared by every outcome. Per-row z scores feed a
        /// three-point trend check that looks back at the two previous rows, so the caller's
        /// ordering changes the trend results. The unit argument is ignored.
        /// </summary>
        internal static FSharpList<QualitySpcOutcome> ComputeSpcOutcomes(QualityRuleConfig rule, EquipmentStepObservation[] gaugeObs, Unit unitVar)
        {
            // A null array throws with the parameter name "array", not "gaugeObs".
            if (gaugeObs == null)
                throw new ArgumentNullException("array");

            // Copies the durations out so the statistics loops work over a plain double array.
            double[] durations = new double[gaugeObs.Length];
            for (int i = 0; i < durations.Length; i++)
            {
                durations[i] = gaugeObs[i].durationMs;
            }

            // An empty batch throws after the copy. deriveOutcomesFromQualityRule returns early on
            // empty, so this is reached only by direct callers.
            if (durations.Length == 0)
                throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");

            double sum = 0.0;
            for (int i = 0; i < durations.Length; i++)
            {
                sum += durations[i];
            }
            // Arithmetic mean; for durations 10, 12, 14 the sum is 36 and the mean is 12.
            double mean = sum / (double)durations.Length;
            double sampleStdDev;
            // A single observation has no sample spread, so the rule's configured sigma is used
            // instead.
            if (durations.Length < 2)
            {
                sampleStdDev = rule.sigma;
            }
            else
            {
                double squares = 0.0;
                for (int i = 0; i < durations.Length; i++)
                {
                    double duration = durations[i];
                    squares = squares + ((duration - mean) * (duration - mean));
                }
                // Bessel-corrected variance: for 10, 12, 14 the squared deviations sum to 8, so
                // variance = 8 / 2 = 4 and the deviation is 2. Math.Max guards the square root
                // against a negative value.
                double variance = squares / (double)(durations.Length - 1);
                sampleStdDev = Math.Sqrt(Math.Max(0.0, variance));
            }
            double effectiveSigma;
            // A spread at or below 1e-6, such as identical durations, falls back to rule.sigma so
            // the Cpk divisor never collapses to zero from the data.
            if (sampleStdDev > 1E-06)
            {
                effectiveSigma = sampleStdDev;
            }
            else
            {
                effectiveSigma = rule.sigma;
            }
            // Takes the smaller of the two one-sided capability ratios, rounded to 3 places. With
            // mean 12, sigma 2, upperSpecLimit 20 and UpperLimit 6, the ratios are 8/6 = 1.333 and
            // 6/6 = 1.0, so cpk = 1.0. The same value is attached to every outcome.
            double cpk = Math.Round(Math.Min((rule.upperSpecLimit - mean) / (3.0 * effectiveSigma), (mean - rule.UpperLimit) / (3.0 * effectiveSigma)), 3);

            // Z scores are centred on rule.LowerLimit and scaled by rule.sigma, not by the batch
            // mean and effectiveSigma. For LowerLimit 10, sigma 2 and duration 16, z = 3.0.
            double[] zScores = new double[gaugeObs.Length];
            for (int i = 0; i < zScores.Length; i++)
            {
                zScores[i] = Math.Round((gaugeObs[i].durationMs - rule.LowerLimit) / rule.sigma, 3);
            }

            // Accumulates outcomes into an F# list in insertion order; Close produces the final
            // list.
            ListCollector<QualitySpcOutcome> outcomes = default;
            for (int index = 0; index < gaugeObs.Length; index++)
            {
                EquipmentStepObservation observation = gaugeObs[index];
                double z = zScores[index];
                bool trending;
                // The first two rows have no two predecessors, so they can never be flagged as
                // trending.
                if (index >= 2)
                {
                    // Rising trend: three strictly increasing z values ending at 1.5 or more. For
                    // example, 0.5, 1.0, 1.6 trends, while 0.5, 1.0, 1.4 does not.
                    if (zScores[index - 2] < zScores[index - 1] && zScores[index - 1] < z && z >= 1.5)
                    {
                        trending = true;
                    }
                    else if (zScores[index - 2] > zScores[index - 1] && zScores[index - 1] > z)
                    {
                        // Falling trend mirrors the rising one: three strictly decreasing z values
                        // ending at -1.5 or less. Equal neighbouring values break either run.
                        trending = z <= -1.5;
                    }
                    else
                    {
                        trending = false;
                    }
                }
                else
                {
                    trending = false;
                }
                string ruleHit;
                // Checks run in priority order. |z| at or above 3 wins even when the trend flag is
                // set. Otherwise a trend or |z| reaching rule.spcWarnZ gives the trending label.
                if (Math.Abs(z) >= 3.0)
                {
                    ruleHit = "WECO_1_BEYOND_3SIGMA";
                }
                else if (trending || Math.Abs(z) >= rule.spcWarnZ)
                {
                    ruleHit = "WECO_3_SIX_TRENDING";
                }
                else
                {
                    ruleHit = "NONE";
                }
                string verdict;
                string defectCode;
                // The spec-limit checks run on the raw duration before any z-based warning, so an
                // out-of-limit row is NG even when its z score is small. The low check compares
                // against UpperLimit and the high check against upperSpecLimit; any rule hit other
                // than NONE downgrades an in-limit row only to SPC_WARN.
                if (observation.durationMs < rule.UpperLimit)
                {
                    verdict = "NG";
                    defectCode = rule.defectCodeLow;
                }
                else if (observation.durationMs > rule.upperSpecLimit)
                {
                    verdict = "NG";
                    defectCode = rule.defectCodeHigh;
                }
                else if (Math.Abs(z) >= rule.spcWarnZ || !string.Equals(ruleHit, "NONE"))
                {
                    verdict = "SPC_WARN";
                    defectCode = "";
                }
                else
                {
                    verdict = "OK";
                    defectCode = "";
                }
                // One-based, zero-padded sequence id: index 0 gives AUTO-GAUGE-0001. D4 is a
                // minimum width, so index 12344 gives AUTO-GAUGE-12345.
                string outcomeId = string.Format(CultureInfo.InvariantCulture, "AUTO-GAUGE-{0:D4}", index + 1);
                // The duration is rounded to 4 places for output, while z and cpk keep their
                // 3-place rounding. The evidence link gets the rule key appended as a
                // fragment-style suffix.
                outcomes.Add(new QualitySpcOutcome(outcomeId, FSharpOption<int>.Some(observation.cycle), observation.tokenIdOpt, observation.carrierIdOpt, observation.lotIdOpt, observation.timeBucketOpt, observation.regime, rule.Key, rule.Description, verdict, FSharpOption<double>.Some(Math.Round(observation.durationMs, 4)), FSharpOption<double>.Some(rule.LowerLimit), FSharpOption<double>.Some(rule.UpperLimit), FSharpOption<double>.Some(rule.upperSpecLimit), FSharpOption<double>.Some(z), FSharpOption<double>.Some(cpk), ruleHit, defectCode, observation.evidenceUri + "#qualityRule=" + rule.Key));
            }
            // Returns the collected outcomes; the list length always equals gaugeObs.Length.
            return outcomes.Close();
        }

        /// <summary>
        /// Selects the rows that MatchesRuleWork accepts for this rule, orders them by
        /// StepNumberSelector's integer key and scores them as one batch. An empty selection
        /// returns an empty list instead of reaching the empty-array throw in ComputeSpcOutcomes.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpList<QualitySpcOutcome> deriveOutcomesFromQualityRule(QualityRuleConfig rule, FSharpList<EquipmentStepObservation> obsRows)
        {
            // The step ordering matters because the trend check in ComputeSpcOutcomes compares
            // each row with the two before it.
            EquipmentStepObservation[] gaugeObs = ListModule.ToArray<EquipmentStepObservation>(ListModule.SortBy<EquipmentStepObservation, int>(StepNumberSelector.Instance, ListModule.Filter<EquipmentStepObservation>(new MatchesRuleWork(rule), obsRows)));
            if (gaugeObs.Length == 0)
            {
                return FSharpList<QualitySpcOutcome>.Empty;
            }
            // F# unit is passed as null; ComputeSpcOutcomes does not read it.
            return ComputeSpcOutcomes(rule, gaugeObs, null);
        }

        /// <summary>
        /// Checks one JSON row's provenance fields against the expected export values and throws
        /// ArgumentException on the first mismatch. A field that tryPropText returns as None is not
        /// checked, so a row may omit any of the three.
        /// </summary>
        internal static void ValidateSourceRow(string srcHash, string srcSha, string bldCommit, string fieldName, JsonObject row)
        {
            // A None option is represented as null, so the null test means the property was not
            // found as text.
            FSharpOption<string> fSharpOption = tryPropText(row, "sourceHash");
            if (fSharpOption != null)
            {
                string text = fSharpOption.Value;
                // When the row carries a sourceHash, a blank expected srcHash also fails, even if
                // the row's value is blank too. Comparison is ordinal and case-sensitive.
                if (string.IsNullOrWhiteSpace(srcHash) || !string.Equals(text, srcHash))
                {
                    throw new ArgumentException("Every row in " + fieldName + " must match sourceHash and sourceSha", fieldName);
                }
            }
            FSharpOption<string> fSharpOption2 = tryPropText(row, "sourceSha");
            // sourceSha has no blank-expectation check: the row value only has to equal srcSha
            // exactly. Both hash failures share one message and name fieldName as the parameter.
            if (fSharpOption2 != null && !string.Equals(fSharpOption2.Value, srcSha))
            {
                throw new ArgumentException("Every row in " + fieldName + " must match sourceHash and sourceSha", fieldName);
            }
            FSharpOption<string> fSharpOption3 = tryPropText(row, "buildCommit");
            if (fSharpOption3 != null)
            {
                string value = fSharpOption3.Value;
                // An empty expected bldCommit disables the buildCommit check entirely. This
                // failure reports "buildCommit" as the parameter name rather than fieldName.
                if (!string.Equals(bldCommit, "") && !string.Equals(value, bldCommit))
                {
                    throw new ArgumentException(fieldName + " buildCommit does not match export", "buildCommit");
                }
            }
        }

        /// <summary>
        /// Five-case union with no payloads (SerialToken, CarrierCycle, LotTimeBucket, CycleIndex,
        /// ModelTemplate). Each case is a shared singleton created once per tag, and equality,
        /// hashing and ordering all compare only _tag, so case order follows declaration order.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class JoinMode : global::System.IEquatable<JoinMode>, global::System.Collections.IStructuralEquatable, global::System.IComparable<JoinMode>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// Cached instances returned by the static case properties, so each case exists as one
            /// shared object.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly JoinMode _unique_SerialToken = new JoinMode(0);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly JoinMode _unique_CarrierCycle = new JoinMode(1);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly JoinMode _unique_LotTimeBucket = new JoinMode(2);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly JoinMode _unique_CycleIndex = new JoinMode(3);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly JoinMode _unique_ModelTemplate = new JoinMode(4);

            /// <summary>
            /// The DynamicDependency attribute keeps this type's fields, properties and nested
            /// types when trimming, so reflection-based printing of it still works.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.QualityDppCorrelation.JoinMode))]
            [DebuggerNonUserCode]
            internal JoinMode(int _tag)
            {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static JoinMode SerialToken => _unique_SerialToken;

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsSerialToken
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 0;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static JoinMode CarrierCycle => _unique_CarrierCycle;

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsCarrierCycle
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 1;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            public static JoinMode LotTimeBucket => _unique_LotTimeBucket;

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsLotTimeBucket
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 2;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            public static JoinMode CycleIndex => _unique_CycleIndex;

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsCycleIndex
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 3;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            public static JoinMode ModelTemplate => _unique_ModelTemplate;

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsModelTemplate
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 4;
                }
            }

            /// <summary>
            /// Case number 0 to 4 in declaration order; the Is* properties and all comparisons read
            /// it.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return _tag;
                }
            }

            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                // Debugger text uses F#'s %A structural formatting, which prints the case name.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<JoinMode, string>>(new PrintfFormat<FSharpFunc<JoinMode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<JoinMode, string>>(new PrintfFormat<FSharpFunc<JoinMode, string>, Unit, string, string, JoinMode>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by tag difference, so SerialToken sorts before ModelTemplate; a null argument
            /// sorts first and yields 1.
            /// </summary>
            public int CompareTo(JoinMode obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tag = _tag;
                        int tag2 = obj._tag;

                        if (tag != tag2)
                        {
                            return tag - tag2;
                        }

                        return 0;
                    }

                    return 1;
                }

                if (obj != null)
                    return -1;
                return 0;
            }

            /// <summary>
            /// A non-JoinMode argument throws InvalidCastException; null is passed on and compares
            /// as smaller.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((JoinMode)obj);
            }

            /// <summary>
            /// The comparer argument is not used, because tags are plain integers.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                JoinMode obj2 = (JoinMode)obj;

                if (this != null)
                {
                    if ((JoinMode)obj != null)
                    {
                        int tag = _tag;
                        int tag2 = obj2._tag;

                        if (tag != tag2)
                        {
                            return tag - tag2;
                        }

                        return 0;
                    }

                    return 1;
                }

                if ((JoinMode)obj != null)
                    return -1;
                return 0;
            }

            /// <summary>
            /// The hash is the tag itself, so equal cases always hash equal and the comparer
            /// argument is unused.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    return _tag;
                }

                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Any object that is not a JoinMode, including null, is unequal.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                JoinMode joinMode = this;
                JoinMode joinMode2 = obj as JoinMode;

                if (joinMode2 != null)
                {
                    return joinMode.Equals(joinMode2, comp);
                }

                return false;
            }

            /// <summary>
            /// Two instances are equal exactly when their tags match; the comparer is not
            /// consulted.
            /// </summary>
            public bool Equals(JoinMode obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tag = _tag;
                        int tag2 = obj._tag;

                        return tag == tag2;
                    }

                    return false;
                }

                return obj == null;
            }

            public bool Equals(JoinMode obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tag = _tag;
                        int tag2 = obj._tag;

                        return tag == tag2;
                    }

                    return false;
                }

                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                return Equals(obj as JoinMode);
            }
        }

        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed partial class RvelteriaMode : global::System.IEquatable<RvelteriaMode>, global::System.Collections.IStructuralEquatable, global::System.IComparable<RvelteriaMode>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Two-case union (DurationOnly, FourPhaseEdges) built the same way as JoinMode: shared
            /// singletons with equality, hashing and ordering by _tag alone.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly RvelteriaMode _unique_DurationOnly = new RvelteriaMode(0);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly RvelteriaMode _unique_FourPhaseEdges = new RvelteriaMode(1);

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode))]
            [DebuggerNonUserCode]
            internal RvelteriaMode(int _tag)
            {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static RvelteriaMode DurationOnly => _unique_DurationOnly;

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsDurationOnly
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 0;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static RvelteriaMode FourPhaseEdges => _unique_FourPhaseEdges;

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsFourPhaseEdges
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 1;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return _tag;
                }
            }

            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RvelteriaMode, string>>(new PrintfFormat<FSharpFunc<RvelteriaMode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RvelteriaMode, string>>(new PrintfFormat<FSharpFunc<RvelteriaMode, string>, Unit, string, string, RvelteriaMode>("%+A")).Invoke(this);
            }

            /// <summary>
            /// DurationOnly (tag 0) sorts before FourPhaseEdges (tag 1); a null argument yields 1.
            /// </summary>
            public int CompareTo(RvelteriaMode obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tag = _tag;
                        int tag2 = obj._tag;

                        if (tag != tag2)
                        {
                            return tag - tag2;
                        }

                        return 0;
                    }

                    return 1;
                }

                if (obj != null)
                    return -1;
                return 0;
            }

            public int CompareTo(object obj)
            {
                // A non-RvelteriaMode argument throws InvalidCastException.
                return CompareTo((RvelteriaMode)obj);
            }

            /// <summary>
            /// The cast throws for a non-RvelteriaMode argument before any comparison; the comparer
            /// is unused.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                RvelteriaMode obj2 = (RvelteriaMode)obj;

                if (this != null)
                {
                    if ((RvelteriaMode)obj != null)
                    {
                        int tag = _tag;
                        int tag2 = obj2._tag;

                        if (tag != tag2)
                        {
                            return tag - tag2;
                        }

                        return 0;
                    }

                    return 1;
                }

                if ((RvelteriaMode)obj != null)
                    return -1;
                return 0;
            }

            /// <summary>
            /// The hash equals the tag, 0 or 1.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    return _tag;
                }

                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Objects of other types and null compare unequal; otherwise the check delegates to
            /// the tag comparison.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                RvelteriaMode rvelteriaMode = this;
                RvelteriaMode rvelteriaMode2 = obj as RvelteriaMode;

                if (rvelteriaMode2 != null)
                {
                    return rvelteriaMode.Equals(rvelteriaMode2, comp);
                }

                return false;
            }

            public bool Equals(RvelteriaMode obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tag = _tag;
                        int tag2 = obj._tag;

                        return tag == tag2;
                    }

                    return false;
                }

                return obj == null;
            }

            public bool Equals(RvelteriaMode obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tag = _tag;
                        int tag2 = obj._tag;

                        return tag == tag2;
                    }

                    return false;
                }

                return obj == null;
            }
        }
    }
}
