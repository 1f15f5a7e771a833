/*
 * Builds one shadow diagnostic per IR work item from optional observed durations, a per-system
 * multiplier and in/out edge counts, then supplies small F# function objects that project, reduce
 * and filter the resulting tuples. ShadowDiagBuilder is invoked with an index and a work and
 * returns (system name, accepted count, system multiplier, diag). The extractor classes pull
 * single fields from that tuple, and MeanDriftOverPeak reduces a named list of such tuples to one
 * score. Apart from the builder, which holds the four lookups given at construction, each class is
 * a stateless singleton exposed through Instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Runtime;

public static partial class RuntimeEngine {
    internal sealed partial class ShadowDiagBuilder : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<string, int, int, WorkShadowDiag>> {
        /// <summary>
        /// Durations and edge counts are looked up by work id, and the multiplier map by system
        /// name.
        /// </summary>
        internal ShadowDiagBuilder(FSharpMap<string, FSharpList<int>> observedDurationsMs, FSharpMap<string, int> systemKmByName, Dictionary<string, int> inEdgeCounts, Dictionary<string, int> outEdgeCounts) {
            this.observedDurationsMs = observedDurationsMs;
            this.systemKmByName = systemKmByName;
            this.inEdgeCounts = inEdgeCounts;
            this.outEdgeCounts = outEdgeCounts;
        }

        /// <summary>
        /// The index only shapes the synthetic jitter and offset, which are used when a work has no
        /// observed durations or only one.
        /// </summary>
        public override Tuple<string, int, int, WorkShadowDiag> Invoke(int idx, IrWork w) {
            int demandMs = w.DurationMs;
            // The flag is set whenever the 100 ms floor below applies or is exactly met: 80 gives
            // true with base 100, while 250 gives false with base 250.
            bool missingBoth = demandMs <= 100;
            int baseWorkMs = Math.Max(100, demandMs);
            // The watchdog is at least twice the floored duration, for example base 250 gives
            // max(500, codegen watchdog).
            int watchdogMs = Math.Max(baseWorkMs * 2, CodegenEngine.getWorkWatchdogMs(w));

            int achievedMs;
            bool achievedIsFallback;
            double jitterMs;
            FSharpOption<FSharpList<int>> observed = TryGetObservedDurations(observedDurationsMs, w);
            if (observed != null) {
                var obs = observed.Value;
                // An empty observation list throws the same empty-input error as an F# average.
                if (obs.Length == 0) throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "source");
                double obsSum = 0;
                int obsCount = 0;
                foreach (var o in obs) { obsSum += o; obsCount++; }
                // Mean of the observations, rounded half-to-even and kept at least 1:
                // [100,110,121] gives 331/3 ≈ 110.33, which becomes 110.
                achievedMs = Math.Max(1, (int)Math.Round(obsSum / obsCount));
                if (obs.Length >= 2) {
                    // Jitter is the average step from the first to the last sample, with a floor
                    // of 0.01: for [100,110,121] it is |121-100|/2 = 10.5.
                    jitterMs = Math.Max(0.01, Math.Round((double)Math.Abs(ListModule.Last(obs) - obs.Head
                    ) / (obs.Length - 1), 4));
                } else {
                    // With one sample, idx % 4 selects 0.05, 0.07, 0.09 or 0.11.
                    jitterMs = Math.Round(0.05 + idx % 4 * 0.02, 4);
                }
                achievedIsFallback = false;
            } else {
                // For idx % 3 of 0, 1 and 2, the fallback offset is -5, 0 and +5 ms.
                int jitterOffset = (idx % 3 - 1) * 5;
                achievedMs = Math.Max(1, baseWorkMs + jitterOffset);
                achievedIsFallback = true;
                jitterMs = Math.Round(0.05 + idx % 4 * 0.02, 4);
            }

            FSharpOption<int> systemKmFound = MapModule.TryFind(w.SystemName, systemKmByName);
            // Systems missing from the map use a multiplier of 3.
            int systemKm = systemKmFound != null ? systemKmFound.Value : 3;

            int inDeg = 0; inEdgeCounts.TryGetValue(w.Id, out inDeg);
            int outDeg = 0; outEdgeCounts.TryGetValue(w.Id, out outDeg);
            // Missing ids count as degree 0, and the result is held at 1 or more.
            int effectiveN = Math.Max(1, Math.Min(inDeg, outDeg));

            int presentedCount;
            int consumedCount;
            int acceptedCount;
            if (observed != null) {
                var obs = observed.Value;
                presentedCount = obs.Length;
                consumedCount = obs.Length;
                // Presented and consumed both equal the sample count, and accepted counts the
                // samples that pass the watchdog predicate.
                acceptedCount = ListModule.Filter(new WithinWatchdogPredicate(watchdogMs), obs).Length;
            } else {
                // In the fallback, all three counts are effectiveN × multiplier: degrees 2 and 3
                // with multiplier 3 give min(2,3)·3 = 6.
                int stationCost = effectiveN * systemKm;
                presentedCount = stationCost;
                consumedCount = stationCost;
                acceptedCount = stationCost;
            }

            // In the fallback, presented is an exact multiple of the multiplier, so this recovers
            // effectiveN: 6/3 = 2.
            int estimatedN = Math.Max(1, (int)Math.Round((double)presentedCount / Math.Max(1, systemKm)));
            // Presented and consumed are equal in both branches, which makes this zero.
            int chargeIntegral = presentedCount - consumedCount;

            // For presented 6, consumed 6 and multiplier 3, the raw cost is 6+3+3 = 12, so
            // omegaRaw = 6/12 = 0.5.
            int rawCost = presentedCount + Math.Abs(presentedCount - systemKm) + Math.Abs(consumedCount - systemKm);
            double omegaRaw = rawCost > 0 ? Math.Round((double)acceptedCount / rawCost, 6) : 1.0;
            // For the same counts with estimatedN 2, the predicted cost is 6+0+0 = 6, so
            // omegaCorrected = 1.0. A zero denominator yields 1.0.
            int rawPredictedCost = presentedCount + Math.Abs(presentedCount - estimatedN * systemKm) + Math.Abs(consumedCount - estimatedN * systemKm);
            double omegaCorrected = rawPredictedCost > 0 ? Math.Round((double)acceptedCount / rawPredictedCost, 6) : 1.0;

            double totalBeltAbs = Math.Max(1.0, (double)(watchdogMs - baseWorkMs));
            // Slack is 1 when the achieved time equals the base and decays exponentially with the
            // gap measured against the watchdog headroom. For base 200, watchdog 400 and achieved
            // 205, exp(-5/200) ≈ 0.975310 gives a loss of 2.469%.
            double beltSlack = Math.Round(Math.Exp(-Math.Abs((double)(achievedMs - baseWorkMs)) / totalBeltAbs), 6);
            double beltLossPct = Math.Round((1.0 - beltSlack) * 100.0, 4);
            double demandDrift = Math.Abs((double)(achievedMs - baseWorkMs)) / baseWorkMs;
            double watchdogUsage = (double)achievedMs / Math.Max(1, watchdogMs);
            // Headroom is measured to 85% of the watchdog, and the division into jitter-sized
            // scans truncates toward zero.
            double preFaultMs = Math.Max(0.0, watchdogMs * 0.85 - achievedMs);
            int preFaultScans = jitterMs > 0 ? (int)(preFaultMs / jitterMs) : 999999;

            // Watchdog usage is checked first, so a work that is both near the watchdog and
            // drifting is reported as a warning.
            string beltLossClass = watchdogUsage >= 0.85 ? "PRE_FAULT_WARNING"
                                 : demandDrift > 0.15 ? "DRIFT_NOTICE"
                                 : "HEALTHY";

            var diag = new WorkShadowDiag(
                w.Id,
                demandMs,
                baseWorkMs,
                missingBoth,
                watchdogMs,
                achievedMs,
                achievedIsFallback,
                estimatedN,
                omegaRaw,
                omegaCorrected,
                chargeIntegral,
                beltSlack,
                beltLossPct,
                null,
                Math.Round(demandDrift, 4),
                Math.Round(watchdogUsage, 4),
                jitterMs,
                preFaultScans,
                beltLossClass);

            // The system name, accepted count and multiplier travel beside the diag so that later
            // selectors can group entries and compare them.
            return Tuple.Create(w.SystemName, acceptedCount, systemKm, diag);
        }
    }

    internal sealed class DiagItemExtractor : FSharpFunc<Tuple<string, int, int, WorkShadowDiag>, WorkShadowDiag> {
        internal DiagItemExtractor() {
        }

        public override WorkShadowDiag Invoke(Tuple<string, int, int, WorkShadowDiag> tupledArg) {
            return tupledArg.Item4;
        }

        internal static readonly DiagItemExtractor Instance = new DiagItemExtractor();
    }

    internal sealed class DurationRatioSelector : FSharpFunc<Tuple<string, int, int, WorkShadowDiag>, double> {
        internal DurationRatioSelector() {
        }

        public override double Invoke(Tuple<string, int, int, WorkShadowDiag> tupledArg) {
            int acceptedCount = tupledArg.Item2;
            int systemKm = tupledArg.Item3;
            WorkShadowDiag diag = tupledArg.Item4;
            // Returns the absolute gap between accepted per unit of multiplicity and the system
            // multiplier: accepted 6, K 2 and multiplier 3 give |3-3| = 0.
            return Math.Abs((double)acceptedCount / Math.Max(1, diag.MultiplicityKValue) - systemKm);
        }

        internal static readonly DurationRatioSelector Instance = new DurationRatioSelector();
    }

    internal sealed class MeanDriftOverPeak : FSharpFunc<Tuple<string, FSharpList<Tuple<string, int, int, WorkShadowDiag>>>, double> {
        internal MeanDriftOverPeak() {
        }

        /// <summary>
        /// Divides the mean corrected omega by one plus the largest gap from DurationRatioSelector:
        /// a mean of 0.8 with a peak gap of 1 gives 0.4, and all-zero gaps return the mean
        /// unchanged.
        /// </summary>
        public override double Invoke(Tuple<string, FSharpList<Tuple<string, int, int, WorkShadowDiag>>> tupledArg) {
            FSharpList<Tuple<string, int, int, WorkShadowDiag>> entries = tupledArg.Item2;
            if (entries.IsEmpty) throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "source");
            double omegaSum = 0.0;
            int entryCount = 0;
            foreach (var entry in entries) { omegaSum += entry.Item4.OmegaCorrectedValue; entryCount++; }
            double avgOmega = omegaSum / entryCount;

            FSharpList<double> ratios = ListModule.Map(DurationRatioSelector.Instance, entries);
            // Taking Head is safe here because an empty list already threw above.
            double maxDrift = ratios.Head;
            foreach (double ratio in ratios.Tail) {
                if (ratio > maxDrift) maxDrift = ratio;
            }
            return avgOmega / (1.0 + maxDrift);
        }

        internal static readonly MeanDriftOverPeak Instance = new MeanDriftOverPeak();
    }

    internal sealed class SystemNameExtractor : FSharpFunc<Tuple<string, int, int, WorkShadowDiag>, string> {
        internal SystemNameExtractor() {
        }

        public override string Invoke(Tuple<string, int, int, WorkShadowDiag> tupledArg) {
            return tupledArg.Item1;
        }

        internal static readonly SystemNameExtractor Instance = new SystemNameExtractor();
    }

    internal sealed class ZeroFaultFilter : FSharpFunc<WorkShadowDiag, bool> {
        internal ZeroFaultFilter() {
        }

        public override bool Invoke(WorkShadowDiag d) {
            return d.ChargeIntegralValue == 0;
        }

        internal static readonly ZeroFaultFilter Instance = new ZeroFaultFilter();
    }

    internal sealed class UnitDriftFilter : FSharpFunc<WorkShadowDiag, bool> {
        internal UnitDriftFilter() {
        }

        public override bool Invoke(WorkShadowDiag d) {
            // Compares with a tolerance instead of exact equality, and omega values have already
            // been rounded to six places.
            return Math.Abs(d.OmegaCorrectedValue - 1.0) < 1e-06;
        }

        internal static readonly UnitDriftFilter Instance = new UnitDriftFilter();
    }

    internal sealed class FlaggedDiagFilter : FSharpFunc<WorkShadowDiag, bool> {
        internal FlaggedDiagFilter() {
        }

        public override bool Invoke(WorkShadowDiag d) {
            return d.DurationFloorAppliedValue;
        }

        internal static readonly FlaggedDiagFilter Instance = new FlaggedDiagFilter();
    }

    internal sealed class WorkLabelFormatter : FSharpFunc<IrWork, string> {
        internal WorkLabelFormatter() {
        }

        public override string Invoke(IrWork w) {
            // Doubled braces produce literal braces, and the duration is clamped to at least 1:
            // source "pump" with duration 0 renders as "      work pump { duration 1ms; }".
            return $"      work {w.SourceName} {{ duration {Math.Max(1, w.DurationMs)}ms; }}";
        }

        internal static readonly WorkLabelFormatter Instance = new WorkLabelFormatter();
    }

    internal sealed class StableHealthyFilter : FSharpFunc<WorkShadowDiag, bool> {
        internal StableHealthyFilter() {
        }

        public override bool Invoke(WorkShadowDiag d) {
            // Passes only when the watchdog ratio is below 1, the charge integral is zero and the
            // corrected omega is within 1e-6 of 1.
            if (d.WatchdogRatioValue < 1.0 && d.ChargeIntegralValue == 0) {
                return Math.Abs(d.OmegaCorrectedValue - 1.0) < 1e-06;
            }
            return false;
        }

        internal static readonly StableHealthyFilter Instance = new StableHealthyFilter();
    }
}
