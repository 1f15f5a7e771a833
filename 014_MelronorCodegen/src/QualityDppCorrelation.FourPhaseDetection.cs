/*
 * Builds one traced product passport per key by joining equipment step observations, SPC outcomes
 * and component join links, and supplies the small F# function objects that filter and group those
 * passports. The closure's Invoke looks up both lists for a key, evaluates and sorts the steps,
 * and picks identifying attributes through observation-first or outcome-first fallbacks. It then
 * derives a tier label, a reflow trail, a minimum margin and a suspect gauge list. The other
 * classes are stateless singletons or hold one IrWork: they test passports for four-phase steps or
 * quality flags, pick the lowest-scoring step for a work, and split grouped (passport, step) pairs
 * by conformity status before passing a group that has both kinds to minimalSearchBoundaryProcess.
 */
using System;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Codegen {
    public static partial class QualityDppCorrelation {
        internal sealed partial class JoinRvelteriaClosure : FSharpFunc<string, TracedProductPassport> {
            /// <summary>
            /// A key with no observations or no outcomes still yields a passport, because a missing
            /// map entry becomes an empty list and every later step handles empty lists.
            /// </summary>
            public override TracedProductPassport Invoke(string pKey) {
                FSharpOption<FSharpList<EquipmentStepObservation>> obsOpt = MapModule.TryFind<string, FSharpList<EquipmentStepObservation>>(pKey, obsByKey);
                FSharpList<EquipmentStepObservation> obs = obsOpt != null ? obsOpt.Value : FSharpList<EquipmentStepObservation>.Empty;
                FSharpOption<FSharpList<QualitySpcOutcome>> outOpt = MapModule.TryFind<string, FSharpList<QualitySpcOutcome>>(pKey, outByKey);
                FSharpList<QualitySpcOutcome> @out = outOpt != null ? outOpt.Value : FSharpList<QualitySpcOutcome>.Empty;
                // Each observation goes through a GenealogyStepEvaluator built from the closure's
                // mode, drift threshold, pre-fault ratio and work maps. The results are sorted by
                // a three-part (int, int, string) key, so firstStep below is the lowest step under
                // that order, not the first one observed.
                FSharpList<EvaluatedGenealogyStep> evaluated = ListModule.SortBy<EvaluatedGenealogyStep, Tuple<int, int, string>>(GenealogyStepSortKeySelector.Instance, ListModule.Map<EquipmentStepObservation, EvaluatedGenealogyStep>(new GenealogyStepEvaluator(requestedRvelteriaMode, driftThreshold, preFaultRatio, workMap, workOrderMap), obs));

                // TryPick returns the first element its selector accepts, so list order decides
                // which value wins when several records carry one. Product key, lot and fixture
                // values come from observations before outcomes, while the case id comes from
                // outcomes first.
                FSharpOption<string> productKeyOpt = ListModule.TryPick<EquipmentStepObservation, string>(PrimaryKeySelector.Instance, obs);
                if (productKeyOpt == null) {
                    productKeyOpt = ListModule.TryPick<QualitySpcOutcome, string>(OutcomePrimaryKeySelector.Instance, @out);
                }
                // If neither list names a product key, the lookup key itself is used, and the
                // join-link lookup below falls back to it as well.
                string productKey = productKeyOpt != null ? productKeyOpt.Value : pKey;

                FSharpOption<string> caseIdOpt = ListModule.TryPick<QualitySpcOutcome, string>(OutcomeRvelteriaModeSelector.Instance, @out);
                if (caseIdOpt == null) {
                    caseIdOpt = ListModule.TryPick<EquipmentStepObservation, string>(ObservationRvelteriaModeSelector.Instance, obs);
                }
                string caseId = caseIdOpt != null ? caseIdOpt.Value : "DEFAULT";

                FSharpOption<string> lotPackIdOpt = ListModule.TryPick<EquipmentStepObservation, string>(EquipmentStepValueSelector.Instance, obs);
                if (lotPackIdOpt == null) {
                    lotPackIdOpt = ListModule.TryPick<QualitySpcOutcome, string>(SpcOutcomeValueSelector.Instance, @out);
                }
                string lotPackId = lotPackIdOpt != null ? lotPackIdOpt.Value : "LOT-UNSPECIFIED";

                FSharpOption<string> jigFixtureIdOpt = ListModule.TryPick<EquipmentStepObservation, string>(StepObservationValueSelector.Instance, obs);
                if (jigFixtureIdOpt == null) {
                    jigFixtureIdOpt = ListModule.TryPick<QualitySpcOutcome, string>(SpcOutcomeSecondValueSelector.Instance, @out);
                }
                string jigFixtureId = jigFixtureIdOpt != null ? jigFixtureIdOpt.Value : "";

                FSharpOption<string> stationIdOpt = ListModule.TryPick<EquipmentStepObservation, string>(StepObservationSecondValueSelector.Instance, obs);
                if (stationIdOpt == null) {
                    stationIdOpt = ListModule.TryPick<QualitySpcOutcome, string>(SpcOutcomeThirdValueSelector.Instance, @out);
                }
                string stationId = stationIdOpt != null ? stationIdOpt.Value : "";

                FSharpOption<EvaluatedGenealogyStep> firstStep = ListModule.TryHead<EvaluatedGenealogyStep>(evaluated);
                // The cycle index comes from the first sorted step and falls back to outcomes only
                // when there are no evaluated steps at all. It stays None when both sources are
                // empty.
                FSharpOption<int> cycleIndex = firstStep != null ? FSharpOption<int>.Some(firstStep.Value.CycleIndex2) : null;
                if (cycleIndex == null) {
                    cycleIndex = ListModule.TryPick<QualitySpcOutcome, int>(SpcOutcomeCountSelector.Instance, @out);
                }

                bool isNoGo = ListModule.Exists<QualitySpcOutcome>(IsNgOutcome.Instance, @out);
                bool isWarn = ListModule.Exists<QualitySpcOutcome>(IsSpcAlarmOutcome.Instance, @out);
                // Steps whose gauge work matches the optional excluded id are dropped before gauge
                // hits and suspect statuses are collected.
                FSharpList<EvaluatedGenealogyStep> validWorks = ListModule.Filter<EvaluatedGenealogyStep>(new ExcludeGaugeWorkPredicate(excludedGaugeWorkIdOpt), evaluated);
                FSharpList<string> gaugeHitIds = ListModule.Choose<EvaluatedGenealogyStep, string>(EvaluatedStepOptionalValueSelector.Instance, validWorks);
                FSharpList<string> validParams = ListModule.Choose<QualitySpcOutcome, string>(OutcomeReasonCodeSelector.Instance, @out);
                // Gauge hit ids come before outcome reason codes, and Distinct keeps the first
                // occurrence, so the trail keeps that order with duplicates removed.
                FSharpList<string> gaugeReflowTrailIds = ListModule.Distinct<string>(Operators.op_Append<string>(gaugeHitIds, validParams));
                bool expectsWarningTier = isNoGo || !gaugeHitIds.IsEmpty;
                // The checks run in priority order: any NG outcome, then any gauge hit, then any
                // SPC alarm, then any outcome at all. For example, with no NG outcome and
                // gaugeHitIds of ["G1"], the tier is SUSPECT_HOLD and expectsWarningTier is true.
                // With no outcomes and no hits, the tier is UNINSPECTED_TRACE.
                string tierClassification = isNoGo ? "NON_CONFORMING_NG" : (!gaugeHitIds.IsEmpty ? "SUSPECT_HOLD" : (isWarn ? "SPC_WARNING" : (!@out.IsEmpty ? "CONFORMING_OK" : "UNINSPECTED_TRACE")));
                // If the exclusion removed every step, the margin is taken over all evaluated
                // steps instead, so an excluded-only product still gets a measured value rather
                // than the empty default.
                FSharpList<EvaluatedGenealogyStep> activeEvaluated = validWorks.IsEmpty ? evaluated : validWorks;

                double compositeMarginCoverage;
                // With no steps at all, the coverage is the neutral 1.0. Otherwise it is the
                // smallest drift ratio: ratios [0.8, 0.3, 0.6] give 0.3.
                if (activeEvaluated.IsEmpty) {
                    compositeMarginCoverage = 1.0;
                } else {
                    FSharpList<double> margins = ListModule.Map<EvaluatedGenealogyStep, double>(EvaluatedStepDriftRatioSelector.Instance, activeEvaluated);
                    compositeMarginCoverage = margins.Head;
                    foreach (double margin in margins.Tail) {
                        if (margin < compositeMarginCoverage) {
                            compositeMarginCoverage = margin;
                        }
                    }
                }

                // Only the filtered steps are used here, without the fallback above, so an
                // excluded-only product reports no suspect gauges. The list holds each gauge work
                // id once.
                FSharpList<string> suspectGaugeStatus = ListModule.Distinct<string>(ListModule.Map<EvaluatedGenealogyStep, string>(EvaluatedStepGaugeWorkIdSelector.Instance, ListModule.Filter<EvaluatedGenealogyStep>(new DriftExceedsThresholdPredicate(driftThreshold), validWorks)));

                // Links are looked up by the resolved product key first and by the original key
                // second, so a product key taken from the data takes precedence.
                FSharpOption<FSharpList<ComponentJoinLink>> linksOpt = MapModule.TryFind<string, FSharpList<ComponentJoinLink>>(productKey, joinsByParent);
                if (linksOpt == null) {
                    linksOpt = MapModule.TryFind<string, FSharpList<ComponentJoinLink>>(pKey, joinsByParent);
                }
                FSharpList<ComponentJoinLink> linksByParent = linksOpt != null ? linksOpt.Value : FSharpList<ComponentJoinLink>.Empty;

                // For a project named P and key K1, the resource id is DPP-P-K1.
                string expandedDppResourceId = $"DPP-{ir.ProjectName}-{pKey}";
                FSharpOption<JoinMode> joinModeOpt = MapModule.TryFind<string, JoinMode>(pKey, joinModes);
                // A per-key join mode overrides the closure's inferred mode.
                JoinMode joinMode = joinModeOpt != null ? joinModeOpt.Value : inferredJoinMode;
                return new TracedProductPassport(pKey, expandedDppResourceId, joinMode, productKey, caseId, lotPackId, jigFixtureId, stationId, cycleIndex, tierClassification, expectsWarningTier, gaugeReflowTrailIds, compositeMarginCoverage, suspectGaugeStatus, evaluated, @out, linksByParent);
            }
        }

        /// <summary>
        /// Stateless predicate shared through Instance. FourPhaseDetector uses it to test each
        /// step's mode.
        /// </summary>
        [Serializable]
        internal sealed class FourPhaseEdgeStepFilter : FSharpFunc<EvaluatedGenealogyStep, bool> {
            internal FourPhaseEdgeStepFilter() {
            }
            /// <summary>
            /// True only for steps evaluated in the FourPhaseEdges rvelteria mode.
            /// </summary>
            public override bool Invoke(EvaluatedGenealogyStep s) {
                // Uses F# generic structural equality on the mode value rather than reference
                // equality.
                return s.RvelteriaModeValue.Equals(RvelteriaMode.FourPhaseEdges, LanguagePrimitives.GenericEqualityComparer);
            }
            internal static readonly FourPhaseEdgeStepFilter Instance = new FourPhaseEdgeStepFilter();
        }

        [Serializable]
        internal sealed class FourPhaseDetector : FSharpFunc<TracedProductPassport, bool> {
            internal FourPhaseDetector() {
            }
            public override bool Invoke(TracedProductPassport p) {
                // A passport counts as four-phase if at least one of its steps qualifies; an empty
                // step list gives false.
                return ListModule.Exists<EvaluatedGenealogyStep>(FourPhaseEdgeStepFilter.Instance, p.stepList);
            }
            internal static readonly FourPhaseDetector Instance = new FourPhaseDetector();
        }

        [Serializable]
        internal sealed class SpcOutcomeFlagFilter : FSharpFunc<QualitySpcOutcome, bool> {
            internal SpcOutcomeFlagFilter() {
            }
            public override bool Invoke(QualitySpcOutcome q) {
                // An outcome is flagged by an SPC_WARN verdict or by any rule-violation value
                // other than exactly NONE. A null violation is unequal to NONE, so it is flagged
                // too.
                return string.Equals(q.verdict, "SPC_WARN") || !string.Equals(q.spcRuleViolation, "NONE");
            }
            internal static readonly SpcOutcomeFlagFilter Instance = new SpcOutcomeFlagFilter();
        }

        [Serializable]
        internal sealed class PassportGateFilter : FSharpFunc<TracedProductPassport, bool> {
            internal PassportGateFilter() {
            }
            public override bool Invoke(TracedProductPassport p) {
                // Wraps HasQualityFlag so it can be passed wherever an F# function value is
                // expected.
                return HasQualityFlag(p);
            }
            internal static readonly PassportGateFilter Instance = new PassportGateFilter();
        }

        /// <summary>
        /// Holds the work to match. A new instance is created per work, unlike the singleton
        /// filters.
        /// </summary>
        [Serializable]
        internal sealed class StepForWorkFilter : FSharpFunc<EvaluatedGenealogyStep, bool> {
            public IrWork Work;
            internal StepForWorkFilter(IrWork work) {
                this.Work = work;
            }
            public override bool Invoke(EvaluatedGenealogyStep s) {
                // string.Equals compares ordinally and with case sensitivity.
                return string.Equals(s.WorkId2, Work.Id);
            }
        }

        [Serializable]
        internal sealed class LowestScoreStepSelector : FSharpFunc<TracedProductPassport, FSharpOption<Tuple<TracedProductPassport, EvaluatedGenealogyStep>>> {
            public IrWork Work;
            internal LowestScoreStepSelector(IrWork work) {
                this.Work = work;
            }
            public override FSharpOption<Tuple<TracedProductPassport, EvaluatedGenealogyStep>> Invoke(TracedProductPassport p) {
                // Passports with no step for this work return None, so a Choose over passports
                // drops them.
                FSharpList<EvaluatedGenealogyStep> refls = ListModule.Filter<EvaluatedGenealogyStep>(new StepForWorkFilter(Work), p.stepList);
                if (refls.IsEmpty) {
                    return null;
                }
                EvaluatedGenealogyStep first = refls.Head;
                double lowest = first.SoftOmegaIntegrity2;
                // The strict less-than keeps the earliest step on ties. Scores [0.7, 0.4, 0.4]
                // select the second step.
                foreach (EvaluatedGenealogyStep step in refls.Tail) {
                    double score = step.SoftOmegaIntegrity2;
                    if (score < lowest) {
                        first = step;
                        lowest = score;
                    }
                }
                return FSharpOption<Tuple<TracedProductPassport, EvaluatedGenealogyStep>>.Some(new Tuple<TracedProductPassport, EvaluatedGenealogyStep>(p, first));
            }
        }

        [Serializable]
        internal sealed class GroupKeySelector : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, string> {
            internal GroupKeySelector() {
            }
            public override string Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg) {
                TracedProductPassport passport = tupledArg.Item1;
                // Pairs are grouped by the passport's regime value; the step half of the pair
                // plays no part in the key.
                return passport.regimeValue;
            }
            internal static readonly GroupKeySelector Instance = new GroupKeySelector();
        }

        [Serializable]
        internal sealed class NonConformingPairFilter : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool> {
            internal NonConformingPairFilter() {
            }
            public override bool Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg) {
                TracedProductPassport passport = tupledArg.Item1;
                // Exact, case-sensitive match on the NG status string.
                return string.Equals(passport.conformityStatusValue, "NON_CONFORMING_NG");
            }
            internal static readonly NonConformingPairFilter Instance = new NonConformingPairFilter();
        }

        [Serializable]
        internal sealed class ConformingOrWarnedPairFilter : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool> {
            internal ConformingOrWarnedPairFilter() {
            }
            public override bool Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg) {
                TracedProductPassport passport = tupledArg.Item1;
                // Puts conforming and SPC-warning passports in one set opposite the NG set.
                return string.Equals(passport.conformityStatusValue, "CONFORMING_OK") || string.Equals(passport.conformityStatusValue, "SPC_WARNING");
            }
            internal static readonly ConformingOrWarnedPairFilter Instance = new ConformingOrWarnedPairFilter();
        }

        [Serializable]
        internal sealed class GroupSummaryChooser : FSharpFunc<Tuple<string, FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>>>, FSharpOption<Tuple<string, int, double>>> {
            internal GroupSummaryChooser() {
            }
            public override FSharpOption<Tuple<string, int, double>> Invoke(Tuple<string, FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>>> tupledArg) {
                // The first tuple item is the group key produced by GroupKeySelector.
                string wid = tupledArg.Item1;
                FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>> selected = tupledArg.Item2;
                FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>> cleanPaths = ListModule.Filter<Tuple<TracedProductPassport, EvaluatedGenealogyStep>>(NonConformingPairFilter.Instance, selected);
                FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>> dirtyPaths = ListModule.Filter<Tuple<TracedProductPassport, EvaluatedGenealogyStep>>(ConformingOrWarnedPairFilter.Instance, selected);
                // A group is summarized only when it holds both an NG pair and a
                // conforming-or-warned pair. Otherwise it returns None and a Choose drops the
                // group. Pairs in neither set, such as SUSPECT_HOLD or UNINSPECTED_TRACE, are
                // ignored. The fourth argument is passed as None.
                if (!cleanPaths.IsEmpty && !dirtyPaths.IsEmpty) {
                    return minimalSearchBoundaryProcess(wid, cleanPaths, dirtyPaths, null);
                }
                return null;
            }
            internal static readonly GroupSummaryChooser Instance = new GroupSummaryChooser();
        }

        [Serializable]
        internal sealed class NonConformingPairCheck : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool> {
            internal NonConformingPairCheck() {
            }
            /// <summary>
            /// Returns true only when the pair's passport has the NON_CONFORMING_NG status, the
            /// same test NonConformingPairFilter applies.
            /// </summary>
            public override bool Invoke(Tuple<TracedProductPassport, EvaluatedGenealogyStep> tupledArg) {
                TracedProductPassport passport = tupledArg.Item1;
                return string.Equals(passport.conformityStatusValue, "NON_CONFORMING_NG");
            }
            internal static readonly NonConformingPairCheck Instance = new NonConformingPairCheck();
        }

        [Serializable]
        internal sealed partial class FlaggedStepFilter : FSharpFunc<Tuple<TracedProductPassport, EvaluatedGenealogyStep>, bool> {
            internal FlaggedStepFilter() {
            }
        }
    }
}
