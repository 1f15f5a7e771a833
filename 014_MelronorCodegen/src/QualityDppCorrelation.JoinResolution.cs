/*
 * Turns product identity records into shared join keys for quality correlation, and scores
 * individual equipment step observations. resolveProductJoins builds a grouping key for each
 * identity and checks for conflicts. It then indexes the identities by cycle, carrier, lot and
 * bucket, and resolves each identity through ResolveIdentity, which caches its answers in an array
 * shared across calls. A second conflict check and a key-text collision check follow. evaluateStep
 * scores one observation against its work's nominal duration and watchdog, either from duration
 * alone or from four-phase edge data, and derives a root-cause tag, a suggested action and a
 * planned order. Further helpers compute a rounded correlation coefficient, build identities and
 * test quality flags.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using System.Text.Json;

namespace Melronor.Codegen
{
    public static partial class QualityDppCorrelation
    {
        /// <summary>
        /// Chooses the join mode from the key's union case tag. Tags 1 and 4 use carrier cycle,
        /// tags 2, 5 and 6 use lot time bucket, and tag 3 uses cycle index. Every other tag,
        /// including 0, falls through to serial token.
        /// </summary>
        internal static JoinMode productJoinMode(ProductJoinKey _arg1)
        {
            switch (_arg1.Tag) {
                case 1:
                case 4:
                    return JoinMode.CarrierCycle;
                case 2:
                case 5:
                case 6:
                    return JoinMode.LotTimeBucket;
                case 3:
                    return JoinMode.CycleIndex;
                default:
                    return JoinMode.SerialToken;
            }
        }

        /// <summary>
        /// Treats two optional values as equal unless both are present and differ. When either side
        /// is None the result is true, so a missing cycle never separates two identities in the
        /// conflict check.
        /// </summary>
        internal static bool OptionValuesEqual<T>(global::Microsoft.FSharp.Core.FSharpOption<T> left, global::Microsoft.FSharp.Core.FSharpOption<T> right) {
            if (left != null) {
                if (right != null) {
                    var rightValue = right.Value;
                    var leftValue = left.Value;
                    // Compares with F# structural equality rather than reference equality, so
                    // equal boxed or composite values match.
                    return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(leftValue, rightValue);
                }
                else {
                    return true;
                }
            }
            else {
                return true;
            }
        }

        internal static void ValidateIdentityConflicts(ProductJoinIdentity[] identities, ProductJoinKey[] groupingKeys) {
            // Pairs each grouping key with its position, then groups those pairs by key. Each
            // group therefore lists the identity positions that currently share one key.
            foreach (var group in ArrayModule.GroupBy<global::System.Tuple<ProductJoinKey, int>, ProductJoinKey>(QualityDppCorrelation.ProductJoinKeySelector.Instance, ArrayModule.MapIndexed<ProductJoinKey, global::System.Tuple<ProductJoinKey, int>>(QualityDppCorrelation.TupleKeyIndexFactory.Instance, groupingKeys))) {
                var key = group.Item1;
                var entries = group.Item2;
                for (int i = 0; i <= entries.Length - 1; i++) {
                    // Compares every unordered pair within a group exactly once, starting j at i +
                    // 1. The cost is quadratic in the group size.
                    for (int j = i + 1; j <= entries.Length - 1; j++) {
                        var leftIdentity = identities[entries[i].Item2];
                        var rightIdentity = identities[entries[j].Item2];
                        // A pair conflicts only when their cycles agree (or one is missing) and
                        // IdentitiesCompatible rejects them. Pairs with two different known cycles
                        // may share a key without error.
                        if ((QualityDppCorrelation.OptionValuesEqual<int>(leftIdentity.cycle, rightIdentity.cycle) && (!QualityDppCorrelation.IdentitiesCompatible(leftIdentity, rightIdentity)))) {
                            throw new global::System.ArgumentException("Conflicting product identifiers for " + productJoinText(key), "qualityOutcomes");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a lookup from each selected field value to the set of identity positions carrying
        /// it. Identities for which the selector returns None are left out of the index. For
        /// example, cycles [Some 3, None, Some 3] give {3: {0, 2}}.
        /// </summary>
        internal static FSharpMap<T, FSharpSet<int>> BuildIdentityIndex<T>(ProductJoinIdentity[] identities, FSharpFunc<ProductJoinIdentity, FSharpOption<T>> selector) {
            // MapIndexed tags each selected value with its position, Choose drops the None
            // results, and GroupBy collects the positions under each distinct value.
            global::System.Tuple<T, global::System.Tuple<T, int>[]>[] groups = ArrayModule.GroupBy<global::System.Tuple<T, int>, T>(QualityDppCorrelation.TupleFirstSelector<T>.Instance, ArrayModule.Choose<FSharpOption<global::System.Tuple<T, int>>, global::System.Tuple<T, int>>(QualityDppCorrelation.OptionPassThrough<T>.Instance, ArrayModule.MapIndexed<ProductJoinIdentity, FSharpOption<global::System.Tuple<T, int>>>(new QualityDppCorrelation.IndexedOptionSelector<T>(selector), identities)));
            if (groups == null) {
                throw new global::System.ArgumentNullException("array");
            }
            global::System.Tuple<T, FSharpSet<int>>[] indexEntries = new global::System.Tuple<T, FSharpSet<int>>[groups.Length];
            for (int i = 0; i <= indexEntries.Length - 1; i++) {
                var group = groups[i];
                var value = group.Item1;
                var entries = group.Item2;
                if (entries == null) {
                    throw new global::System.ArgumentNullException("array");
                }
                var positions = new int[entries.Length];
                for (int j = 0; j <= positions.Length - 1; j++) {
                    positions[j] = entries[j].Item2;
                }
                // Storing the positions as an F# set removes order and duplicates, so the union in
                // ResolveIdentity can merge the sets directly.
                indexEntries[i] = new global::System.Tuple<T, FSharpSet<int>>(value, SetModule.OfArray<int>(positions));
            }
            return MapModule.OfArray<T, FSharpSet<int>>(indexEntries);
        }

        /// <summary>
        /// Returns the positions indexed under the value. The result is an empty set when the value
        /// is None or the value was never indexed, so callers can union the results without null
        /// checks.
        /// </summary>
        internal static FSharpSet<TItem> LookupIndexedSet<TKey, TItem>(FSharpOption<TKey> value, FSharpMap<TKey, FSharpSet<TItem>> index) {
            FSharpOption<FSharpSet<TItem>> found;
            if (value != null) {
                found = MapModule.TryFind<TKey, FSharpSet<TItem>>(value.Value, index);
            }
            else {
                found = null;
            }
            FSharpOption<FSharpSet<TItem>> matchValue = found;
            FSharpSet<TItem> empty = SetModule.Empty<TItem>();
            if (matchValue != null) {
                return matchValue.Value;
            }
            else {
                return empty;
            }
        }

        /// <summary>
        /// Resolves the join key for identity i and memoizes it in the shared resolved array. Later
        /// calls for the same index return the cached key without rescanning the indexes.
        /// </summary>
        internal static ProductJoinKey ResolveIdentity(ProductJoinIdentity[] identities, ProductJoinKey[] keys, FSharpMap<int, FSharpSet<int>> byCycle, FSharpMap<string, FSharpSet<int>> byCarrier, FSharpMap<string, FSharpSet<int>> byLot, FSharpMap<string, FSharpSet<int>> byBucket, FSharpOption<ProductJoinKey>[] resolved, int i) {
            // The resolver shares the same arrays, indexes and cache, so keys produced while
            // mapping candidates go through the same memoized path.
            FSharpFunc<int, ProductJoinKey> recordOne = new QualityDppCorrelation.KeyResolver(identities, keys, byCycle, byCarrier, byLot, byBucket, resolved);
            var cached = resolved[i];
            if (cached != null) {
                return cached.Value;
            }
            else {
                var identity = identities[i];
                var key = keys[i];
                QualityDppCorrelation.RankedMatchPredicate compatible = new QualityDppCorrelation.RankedMatchPredicate(identities, keys, identity, key);
                // Gathers every identity that shares the cycle, carrier, lot or bucket with
                // identity i by unioning the four index lookups. It then keeps only those accepted
                // by the ranked match predicate built for i and its key.
                FSharpSet<int> candidates = SetModule.Filter<int>(compatible, ListModule.Fold<FSharpSet<int>, FSharpSet<int>>(QualityDppCorrelation.SetUnion.Instance, SetModule.Empty<int>(), ListModule.OfArray<FSharpSet<int>>(new FSharpSet<int>[] { QualityDppCorrelation.LookupIndexedSet<int, int>(identity.cycle, byCycle), QualityDppCorrelation.LookupIndexedSet<string, int>(identity.carrier, byCarrier), QualityDppCorrelation.LookupIndexedSet<string, int>(identity.lot, byLot), QualityDppCorrelation.LookupIndexedSet<string, int>(identity.bucket, byBucket) })));
                // Builds an F# set of the candidates' resolved keys, so candidates that resolve to
                // the same key count once when deciding ambiguity.
                var uniqueKeys = new FSharpSet<ProductJoinKey>(SeqModule.Map<int, ProductJoinKey>(recordOne, candidates));
                var candidateKeys = SetModule.ToList<ProductJoinKey>(uniqueKeys);
                ProductJoinKey resolvedKey;
                // A list with a second tail node has at least two distinct keys. Identity i then
                // matches more than one product, and the whole resolution fails instead of picking
                // one.
                if ((candidateKeys.TailOrNull != null) && ((candidateKeys.TailOrNull).TailOrNull != null)) {
                    throw new global::System.ArgumentException("Ambiguous product identifiers for " + productJoinText(key), "qualityOutcomes");
                }
                else if (candidateKeys.TailOrNull != null) {
                    // Exactly one distinct candidate key: identity i adopts it, merging it into
                    // that product.
                    resolvedKey = candidateKeys.HeadOrDefault;
                }
                else {
                    // No compatible candidate: identity i keeps its own grouping key.
                    resolvedKey = key;
                }
                // The cache is written only after the key is decided, so an exception leaves this
                // slot unset.
                resolved[i] = FSharpOption<ProductJoinKey>.Some(resolvedKey);
                return resolvedKey;
            }
        }

        /// <summary>
        /// Returns one resolved key per identity, in input order. It throws ArgumentException on
        /// conflicting, ambiguous or colliding identifiers. The order matters: keys are built
        /// first, checked, then indexed and resolved, and checked again.
        /// </summary>
        internal static ProductJoinKey[] resolveProductJoins(ProductJoinIdentity[] identities) {
            if (identities == null) {
                throw new global::System.ArgumentNullException("array");
            }
            else {
                var groupingKeys = new ProductJoinKey[identities.Length];
                for (int i = 0; i <= groupingKeys.Length - 1; i++) {
                    groupingKeys[i] = productJoinKey(identities[i]);
                }
                // The first check rejects conflicts among the raw grouping keys before any merging
                // happens.
                QualityDppCorrelation.ValidateIdentityConflicts(identities, groupingKeys);
                var byCycle = QualityDppCorrelation.BuildIdentityIndex<int>(identities, QualityDppCorrelation.CycleSelector.Instance);
                var byCarrier = QualityDppCorrelation.BuildIdentityIndex<string>(identities, QualityDppCorrelation.CarrierSelector.Instance);
                var byLot = QualityDppCorrelation.BuildIdentityIndex<string>(identities, QualityDppCorrelation.LotSelector.Instance);
                var byBucket = QualityDppCorrelation.BuildIdentityIndex<string>(identities, QualityDppCorrelation.BucketSelector.Instance);
                // Starts every cache slot as None. ResolveIdentity fills the slots lazily, so each
                // identity is resolved once, whether it is reached by position or as another
                // identity's candidate.
                var resolved = ArrayModule.Create<FSharpOption<ProductJoinKey>>(identities.Length, null);
                var resolvedKeys = ArrayModule.MapIndexed<ProductJoinIdentity, ProductJoinKey>(new QualityDppCorrelation.IndexedKeyResolver(identities, groupingKeys, byCycle, byCarrier, byLot, byBucket, resolved), identities);
                // Conflicts are checked again after rvelteria, because merging can bring
                // previously separate identities into one group.
                QualityDppCorrelation.ValidateIdentityConflicts(identities, resolvedKeys);
                // Removes duplicate keys and then groups the remaining distinct keys by their text
                // form. Any group with more than one member means two different keys would print
                // the same.
                var keyGroups = ArrayModule.GroupBy<ProductJoinKey, string>(QualityDppCorrelation.JoinKeyTextSelector.Instance, ArrayModule.Distinct<ProductJoinKey>(resolvedKeys));
                if (keyGroups == null) {
                    throw new global::System.ArgumentNullException("array");
                }
                else {
                    for (int i_1 = 0; i_1 <= keyGroups.Length - 1; i_1++) {
                        if (keyGroups[i_1].Item2.Length > 1) {
                            var keyText = keyGroups[i_1].Item1;
                            throw new global::System.ArgumentException("Colliding product join identifiers: " + keyText, "qualityOutcomes");
                        }
                    }
                    // The result is only returned when no text group holds more than one distinct
                    // key.
                    return resolvedKeys;
                }
            }
        }

        /// <summary>
        /// Scores one step observation and packs the inputs, the per-hypothesis penalties, the
        /// confidence, the root-cause tag and the optional action into an EvaluatedGenealogyStep.
        /// </summary>
        internal static EvaluatedGenealogyStep evaluateStep(FSharpMap<string, IrWork> workMap, FSharpMap<string, int> workOrderMap, string requestedRes, double driftThreshold, double preFaultRatio, EquipmentStepObservation obs) {
            var matchValue = MapModule.TryFind<string, IrWork>(obs.workId, workMap);
            double nominalMs;
            if (matchValue != null) {
                var w = matchValue;
                nominalMs = global::Melronor.Ir.ClosedInitialGuard.effectiveClosedDurationMs(w.Value);
            }
            else {
                // An unknown workId falls back to a 100 ms nominal duration, which also keeps the
                // drift divisions below away from zero.
                nominalMs = 100;
            }
            double watchdogMs;
            if (matchValue != null) {
                var w_1 = matchValue;
                // The watchdog is the larger of twice the nominal duration and the work's own
                // watchdog value.
                watchdogMs = Math.Max((int)nominalMs * 2, CodegenEngine.getWorkWatchdogMs(w_1.Value));
            }
            else {
                // Without a work, the watchdog is max(2 × 100, 1000) = 1000 ms.
                watchdogMs = Math.Max(nominalMs * 2, 1000);
            }
            // Any off-delay, move or skew measurement, or a positive chatter count, marks the
            // observation as carrying four-phase data.
            bool hasFourPhase = (obs.offDelayMsOpt != null) || ((obs.moveMsOpt != null) || (obs.sensorSkewMsOpt != null)) || (obs.chatterCount > 0);
            QualityDppCorrelation.RvelteriaMode rvelteria;
            // An explicit requested mode wins. Otherwise the mode is inferred from whether
            // four-phase data is present.
            if (string.Equals(requestedRes, "DURATION_ONLY")) {
                rvelteria = QualityDppCorrelation.RvelteriaMode.DurationOnly;
            }
            else if (string.Equals(requestedRes, "FOUR_PHASE_EDGES")) {
                rvelteria = QualityDppCorrelation.RvelteriaMode.FourPhaseEdges;
            }
            else if (hasFourPhase) {
                rvelteria = QualityDppCorrelation.RvelteriaMode.FourPhaseEdges;
            }
            else {
                rvelteria = QualityDppCorrelation.RvelteriaMode.DurationOnly;
            }
            double hOffValve;
            double hMoveSeal;
            double hSkewAlignment;
            double hMicroChatter;
            double totalPenalty;
            double confidence;
            if (rvelteria.IsDurationOnly) {
                // The denominator is the gap between the watchdog and the nominal duration,
                // floored at 1 so it cannot be zero. With the fallback values it is 1000 − 100 =
                // 900.
                var durVar = Math.Max(1, watchdogMs - nominalMs);
                // Confidence decays exponentially with deviation. For a 190 ms observation, |190 −
                // 100| / 900 = 0.1, and exp(−0.1) rounds to 0.904837.
                var durdecVar = Math.Round(Math.Exp(-(Math.Abs(obs.durationMs - nominalMs) / durVar)), 6);
                // The penalty is 1/confidence − 1, so 1/0.904837 − 1 ≈ 0.105171. It is capped at
                // 99 once the confidence rounds down to 1e-06 or less, which avoids huge values
                // and division by zero.
                double softMaxPpt = durdecVar > 1e-06 ? (Math.Round(1 / durdecVar - 1, 6)) : 99;
                // Only an overrun counts toward the move/seal hypothesis. A step shorter than
                // nominal scores 0 there but still carries the full total penalty.
                double durationExcess = (obs.durationMs > nominalMs) ? softMaxPpt : 0;
                hOffValve = 0;
                hMoveSeal = durationExcess;
                hSkewAlignment = 0;
                hMicroChatter = 0;
                totalPenalty = softMaxPpt;
                confidence = durdecVar;
            }
            else {
                // The thresholds scale with the nominal duration but have fixed floors. For 100
                // ms: fall tolerance 15, width 5, plateau start 85, plateau width 17, jump tau 8.
                var tolFallMs = Math.Max(10, nominalMs * 0.15);
                var widthMs = Math.Max(5, tolFallMs * 0.25);
                var plateauStartMs = Math.Max(20, nominalMs * 0.85);
                var plateauWidthMs = Math.Max(10, plateauStartMs * 0.2);
                var jumpTauMs = Math.Max(5, nominalMs * 0.08);
                // A missing off-delay defaults to the fall tolerance, so it adds no off-valve
                // penalty.
                var offDelayMs = Microsoft.FSharp.Core.Operators.DefaultArg<double>(obs.offDelayMsOpt, tolFallMs);
                double jumpMs;
                var moveMs = obs.moveMsOpt;
                if (moveMs != null) {
                    jumpMs = moveMs.Value;
                }
                else {
                    // Without a measured move time, the move is estimated as the duration minus
                    // the off-delay, floored at 0. For example, 120 − 25 = 95 ms.
                    jumpMs = Math.Max(0, obs.durationMs - offDelayMs);
                }
                var excessOscMs = Microsoft.FSharp.Core.Operators.DefaultArg<double>(obs.sensorSkewMsOpt, 0);
                // Continuing the example, an off-delay of 25 gives (25 − 15) / 5 = 2, and a move
                // of 95 gives (95 − 85) / 17 ≈ 0.588235.
                var hOff_1 = Math.Round(Math.Max(0, (offDelayMs - tolFallMs) / widthMs), 6);
                var hMove_1 = Math.Round(Math.Max(0, (jumpMs - plateauStartMs) / plateauWidthMs), 6);
                var hSkew_1 = Math.Round(Math.Max(0, excessOscMs / jumpTauMs), 6);
                // Each chatter adds 0.5. Negative counts are clamped to 0.
                var hChatter_1 = Math.Max(0, obs.chatterCount) * 0.5;
                var hardMaxPpt_1 = Math.Round(hOff_1 + hMove_1 + hSkew_1 + hChatter_1, 6);
                // With one chatter and no skew, the total is 2 + 0.588235 + 0 + 0.5 = 3.088235, so
                // the raw confidence is 1 / 4.088235 ≈ 0.244604.
                var rawConfidence_1 = 1 / (1 + hardMaxPpt_1);
                // A micro-stop retry caps the confidence at 0.25.
                var confidences = obs.microStopRetry ? (Math.Min(rawConfidence_1, 0.25)) : rawConfidence_1;
                hOffValve = hOff_1;
                hMoveSeal = hMove_1;
                hSkewAlignment = hSkew_1;
                hMicroChatter = hChatter_1;
                totalPenalty = hardMaxPpt_1;
                confidence = Math.Round(confidences, 6);
            }
            string rootCauseTag;
            // A positive fault code always wins. A retry with a small total penalty (under 0.25)
            // is tagged as a manual jog next, before any hypothesis is considered.
            if (obs.faultCode > 0) {
                rootCauseTag = "HARD_FAULT";
            }
            else if (obs.microStopRetry && (totalPenalty < 0.25)) {
                rootCauseTag = "MANUAL_JOG_RETRY";
            }
            else {
                FSharpList<global::System.Tuple<string, double>> hypotheses = ListModule.OfArray<global::System.Tuple<string, double>>(new global::System.Tuple<string, double>[] { new global::System.Tuple<string, double>("H_OFF_VALVE", hOffValve), new global::System.Tuple<string, double>("H_MOVE_SEAL", hMoveSeal), new global::System.Tuple<string, double>("H_SKEW_ALIGNMENT", hSkewAlignment), new global::System.Tuple<string, double>("H_MICRO_CHATTER", hMicroChatter) });
                var maxFault = hypotheses.HeadOrDefault;
                var remaining = hypotheses.TailOrNull;
                while (!remaining.IsEmpty) {
                    var challenger = remaining.HeadOrDefault;
                    // The comparison is strict, so on ties the earlier hypothesis in the list
                    // keeps the lead. H_OFF_VALVE has the highest priority.
                    if (challenger.Item2 > maxFault.Item2) {
                        maxFault = challenger;
                    }
                    remaining = remaining.TailOrNull;
                }
                var maxScore = maxFault.Item2;
                var faultRootTag = maxFault.Item1;
                // A winning score above 0.05 names its hypothesis. In the four-phase example
                // above, H_OFF_VALVE wins with 2.
                if (maxScore > 0.05) {
                    rootCauseTag = faultRootTag;
                }
                else if (Math.Abs(obs.durationMs - nominalMs) / nominalMs > driftThreshold) {
                    rootCauseTag = "H_MOVE_SEAL";
                }
                else {
                    rootCauseTag = "NONE";
                }
            }
            var driftRatio = Math.Abs(obs.durationMs - nominalMs) / nominalMs;
            // The pre-fault check compares the duration with a fraction of the watchdog. With a
            // 1000 ms watchdog and a ratio of 0.8, anything at or above 800 ms qualifies.
            var preFaultDetected = obs.durationMs >= (watchdogMs * preFaultRatio);
            FSharpOption<string> workAction;
            // Actions follow a fixed priority: hard fault, then manual retry, then pre-fault
            // watchdog, then severe drift or low confidence. Only the first matching rule produces
            // an action string.
            if (obs.faultCode > 0) {
                FSharpFunc<int, FSharpFunc<string, string>> faultFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, global::System.Tuple<int, string>>("FAULT_%d_AT_%s"));
                workAction = FSharpOption<string>.Some(FSharpFunc<int, string>.InvokeFast<string>(new CodegenEngine.IntStringResultCurry(faultFormat), obs.faultCode, obs.workId));
            }
            else if (obs.microStopRetry) {
                FSharpFunc<string, string> retryFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("MANUAL_RETRY_AT_%s"));
                workAction = FSharpOption<string>.Some(retryFormat.Invoke(obs.workId));
            }
            else if (preFaultDetected) {
                FSharpFunc<string, string> watchdogFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("PRE_FAULT_WATCHDOG_AT_%s"));
                workAction = FSharpOption<string>.Some(watchdogFormat.Invoke(obs.workId));
            }
            else if ((driftRatio > (driftThreshold * 2)) || (confidence < 0.65)) {
                FSharpFunc<string, string> driftFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SEVERE_SOFT_DRIFT_AT_%s"));
                workAction = FSharpOption<string>.Some(driftFormat.Invoke(obs.workId));
            }
            else {
                workAction = null;
            }
            var plannedOrder = MapModule.TryFind<string, int>(obs.workId, workOrderMap);
            int plannedOrd;
            if (plannedOrder != null) {
                plannedOrd = plannedOrder.Value;
            }
            else {
                // Works missing from the order map get 9999, so they sort after the planned steps.
                plannedOrd = 9999;
            }
            return new EvaluatedGenealogyStep(plannedOrd, obs.workId, obs.qualifiedWorkId, obs.cycle, rvelteria, nominalMs, watchdogMs, obs.durationMs, obs.offDelayMsOpt, obs.moveMsOpt, obs.sensorSkewMsOpt, obs.chatterCount, hOffValve, hMoveSeal, hSkewAlignment, hMicroChatter, totalPenalty, confidence, rootCauseTag, obs.microStopRetry, obs.faultCode, workAction != null, workAction, obs.evidenceUri);
        }

        /// <summary>
        /// Computes the Pearson correlation of the paired samples, clamped to [−1, 1] and rounded
        /// to 4 places. For example, xs [1, 2, 3] and ys [2, 4, 6] give covariance 4 and variances
        /// 2 and 8, so 4 / √16 = 1.0.
        /// </summary>
        internal static FSharpOption<double> ComputeCorrelation(double[] xs, double[] ys, Unit unit) {
            if (xs == null) {
                throw new global::System.ArgumentNullException("array");
            }
            else if (xs.Length == 0) {
                throw new global::System.ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
            }
            else {
                var sum = 0.0;
                for (int i = 0; i <= xs.Length - 1; i++) {
                    sum = (sum + xs[i]);
                }
                var meanX = sum / xs.Length;
                if (ys == null) {
                    throw new global::System.ArgumentNullException("array");
                }
                else if (ys.Length == 0) {
                    throw new global::System.ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
                }
                else {
                    var sum_1 = 0.0;
                    for (int i_1 = 0; i_1 <= ys.Length - 1; i_1++) {
                        sum_1 = (sum_1 + ys[i_1]);
                    }
                    var meanY = sum_1 / ys.Length;
                    var covariance = 0.0;
                    var varianceX = 0.0;
                    var varianceY = 0.0;
                    // The loop is driven by the length of xs and indexes ys at the same positions,
                    // pairing the samples element by element.
                    for (int i_2 = 0; i_2 <= xs.Length - 1; i_2++) {
                        var dx = xs[i_2] - meanX;
                        var dy = ys[i_2] - meanY;
                        covariance = covariance + (dx * dy);
                        varianceX = varianceX + (dx * dx);
                        varianceY = varianceY + (dy * dy);
                    }
                    var denominator = Math.Sqrt(varianceX * varianceY);
                    // When either series is essentially constant the coefficient is undefined, so
                    // None is returned instead of dividing by a near-zero value.
                    if (denominator <= 1e-09) {
                        return null;
                    }
                    else {
                        return FSharpOption<double>.Some(Math.Round(Math.Clamp(covariance / denominator, -1, 1), 4));
                    }
                }
            }
        }

        internal static ProductJoinIdentity CreateIdentity(FSharpOption<string> token, FSharpOption<string> carrier, FSharpOption<string> lot, FSharpOption<string> bucket, FSharpOption<int> cycle, string regime) {
            // A blank or whitespace regime, or the literal "DEFAULT", becomes None. Only a
            // specific regime is kept on the identity.
            FSharpOption<string> regimeOpt = (string.IsNullOrWhiteSpace(regime) || string.Equals(regime, "DEFAULT")) ? null : FSharpOption<string>.Some(regime);
            return new ProductJoinIdentity(token, carrier, lot, bucket, cycle, regimeOpt);
        }

        /// <summary>
        /// A None exclusion never excludes a work. Otherwise the ids must match exactly, using
        /// ordinal comparison.
        /// </summary>
        internal static bool IsExcludedGaugeWork(FSharpOption<string> excludedGaugeWorkIdOpt, string workId) {
            if (excludedGaugeWorkIdOpt != null) {
                return string.Equals(excludedGaugeWorkIdOpt.Value, workId);
            }
            else {
                return false;
            }
        }

        internal static bool HasQualityFlag(TracedProductPassport p) {
            if (!string.Equals(p.conformityStatusValue, "NON_CONFORMING_NG")) {
                // The passport is flagged by an SPC_WARNING status, or when any inspection outcome
                // passes the flag filter.
                return (string.Equals(p.conformityStatusValue, "SPC_WARNING")) || (ListModule.Exists<QualitySpcOutcome>(QualityDppCorrelation.SpcOutcomeFlagFilter.Instance, p.inspectionList));
            }
            else {
                return false;
            }
        }
    }


}
