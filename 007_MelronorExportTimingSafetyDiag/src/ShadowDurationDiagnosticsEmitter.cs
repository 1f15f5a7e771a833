/*
 * Turns measured work-duration histories into per-work diagnostics and renders them as spreadsheet
 * workbooks, along with optional product-passport correlation data. ObservationRowParser checks
 * raw JSON rows against the export options and turns each into an Observation, resolving its work
 * through ResolveWorkForRow. WorkIdToShadowRowBuilder takes a list of observations and picks out
 * one work's samples, sorts them by cycle and drops faulted ones. When any samples remain, it
 * calls FillRowStatistics, which uses percentile and regress to write median, p95, trend,
 * forecast, calibration and status fields into a JSON row. shadowWorkbook and shadowWorkbookForIr
 * read a finished report back and map its works and rawObservations arrays to cells through
 * nodeText and numberCell. They also append the sheets from dppWorkbookSheets when the report
 * holds a dppQualityCorrelation object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Encodings.Web;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Export.Abstractions;
using EC = Melronor.Export.Abstractions.EngineeringCommon;
using RH = Melronor.Export.Abstractions.ReportHelpers;
using CP = Melronor.Export.TimingSafetyDiag.CpmAndScanQuantizedTimingEngine;

namespace Melronor.Export.TimingSafetyDiag {
    public static partial class ShadowDurationDiagnosticsEmitter {
        /// <summary>
        /// One duration sample for one work in one cycle. It holds the resolved work id, the cycle
        /// index, the duration in milliseconds, a fault code (0 means fault-free, as
        /// ObservationFaultFreeFilter tests) and an evidence URI. It is marked as an F# record type
        /// and implements structural equality, hashing and ordering, so observations compare field
        /// by field in sorts, sets and maps.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class Observation : IEquatable<Observation>, IStructuralEquatable, IComparable<Observation>, IComparable, IStructuralComparable {
            /// <summary>
            /// Backing fields that the selectors and comparers below read directly, alongside the
            /// read-only properties. In the code shown, only the constructor assigns them.
            /// </summary>
            internal string WorkIdValue;
            internal int CycleValue;
            internal double DurationValue;
            internal int FaultCodeValue;
            internal string EvidenceValue;

            internal string WorkId => WorkIdValue;
            internal int Cycle => CycleValue;
            internal double DurationMs => DurationValue;
            internal int FaultCode => FaultCodeValue;
            internal string Evidence => EvidenceValue;

            internal Observation(string workId, int cycle, double durationMs, int faultCode, string evidence) {
                WorkIdValue = workId;
                CycleValue = cycle;
                DurationValue = durationMs;
                FaultCodeValue = faultCode;
                EvidenceValue = evidence;
            }

            /// <summary>
            /// Prints the record through F# "%+A" structured formatting, which lists each field
            /// name with its value.
            /// </summary>
            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Observation, string>>(new PrintfFormat<FSharpFunc<Observation, string>, Unit, string, string, Observation>("%+A")).Invoke(this);

            /// <summary>
            /// Orders first by WorkId using ordinal comparison, which is case-sensitive and
            /// culture-independent. Ties go to CompareObservations for cycle, duration, fault code
            /// and evidence. A null argument sorts before any instance, so it gets 1. Example:
            /// ("A", cycle 9) against ("B", cycle 1) is decided by the work id alone, and the cycle
            /// is never read.
            /// </summary>
            public int CompareTo(Observation obj) {
                if (this != null) {
                    if (obj != null) {
                        int num = string.CompareOrdinal(WorkIdValue, obj.WorkIdValue);
                        if (num < 0) {
                            return num;
                        }

                        if (num > 0) {
                            return num;
                        }

                        return CompareObservations(this, obj, null);
                    }

                    return 1;
                }

                if (obj != null) {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Non-generic overload. A non-null object of another type fails the cast with
            /// InvalidCastException. A null argument reaches the generic overload and returns 1.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((Observation)obj);
            /// <summary>
            /// Same ordering as the generic CompareTo. For ties it passes comp on to
            /// CompareObservationsWithComparer, which consults it only when two durations are
            /// neither less, greater nor equal, that is, when a NaN is involved.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
                Observation observation = (Observation)obj;
                if (this != null) {
                    if (observation != null) {
                        int num = string.CompareOrdinal(WorkIdValue, observation.WorkIdValue);
                        if (num < 0) {
                            return num;
                        }

                        if (num > 0) {
                            return num;
                        }

                        return CompareObservationsWithComparer(comp, this, observation, null);
                    }

                    return 1;
                }

                if (observation != null) {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Mixes all five fields into one hash, starting from 0 and folding in Evidence,
            /// FaultCode, Duration, Cycle and WorkId in that order. At each step the previous value
            /// is shifted left by 6 and right by 2, the field's hash is added, and a constant is
            /// added. Null strings contribute 0. The duration's hash comes from comp, so the result
            /// follows the comparer passed in.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                if (this != null) {
                    int num = 0;
                    num = -1640531527 + ((((EvidenceValue != null) ? EvidenceValue.GetHashCode() : 0) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((FaultCodeValue + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, DurationValue) + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((CycleValue + ((num << 6) + (num >> 2))));
                    num = -1640531527 + ((((WorkIdValue != null) ? WorkIdValue.GetHashCode() : 0) + ((num << 6) + (num >> 2))));
                    return num;
                }

                return 0;
            }

            /// <summary>
            /// Hashes with the F# generic equality comparer, so GetHashCode stays consistent with
            /// the structural Equals overloads.
            /// </summary>
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            /// <summary>
            /// Comparer-aware equality over all five fields. Strings use ordinal string.Equals and
            /// durations use plain ==, so two NaN durations make the records unequal on this path.
            /// </summary>
            internal bool Equals(Observation obj, IEqualityComparer comp) {
                if (this != null) {
                    if (obj != null) {
                        if (string.Equals(WorkIdValue, obj.WorkIdValue) && CycleValue == obj.CycleValue && DurationValue == obj.DurationValue && FaultCodeValue == obj.FaultCodeValue && string.Equals(EvidenceValue, obj.EvidenceValue)) {
                            return true;
                        }

                        return false;
                    }

                    return false;
                }

                return obj == null;
            }

            /// <summary>
            /// Gives false for null and for any object that is not an Observation. Otherwise it
            /// defers to the typed comparer-aware overload.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                Observation observation = this;
                Observation observation2 = obj as Observation;
                if (observation2 != null) {
                    return observation.Equals(observation2, comp);
                }

                return false;
            }

            /// <summary>
            /// Typed equality, the same as the comparer-aware overload except that two NaN
            /// durations count as equal. The test num != num is true only for NaN. So a record with
            /// a NaN duration still equals itself, and sets or dictionaries keyed by it can find it
            /// again.
            /// </summary>
            public bool Equals(Observation obj) {
                if (this != null) {
                    if (obj != null) {
                        double num = DurationValue;
                        double num2 = obj.DurationValue;
                        if (string.Equals(WorkIdValue, obj.WorkIdValue) && CycleValue == obj.CycleValue && ((num == num2) ? true : ((num != num) ? (num2 != num2) : false)) && FaultCodeValue == obj.FaultCodeValue && string.Equals(EvidenceValue, obj.EvidenceValue)) {
                            return true;
                        }

                        return false;
                    }

                    return false;
                }

                return obj == null;
            }

            /// <summary>
            /// Object override: null and non-Observation arguments are never equal; everything else
            /// goes through the typed Equals above.
            /// </summary>
            public override bool Equals(object obj) {
                Observation observation = obj as Observation;
                if (observation != null) {
                    return Equals(observation);
                }

                return false;
            }
        }

        /// <summary>
        /// Tie-break after WorkId. It compares cycle, then duration, then fault code, then evidence
        /// text, and stops at the first field that differs. Example: two samples both at cycle 3
        /// with durations 12.0 and 15.5 give -1 at the duration step, and fault code and evidence
        /// are never read.
        /// </summary>
        internal static int CompareObservations(Observation @this, Observation obj, Unit unitVar) {
            int num;
            // The form (a > b) - (a < b) yields exactly -1, 0 or 1. Plain subtraction of two ints
            // could overflow for extreme values and report the wrong sign.
            num = ((@this.CycleValue > obj.CycleValue) ? 1 : 0) - ((@this.CycleValue < obj.CycleValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            // The less, greater and equal tests settle every pair of ordinary doubles. The F#
            // generic comparer is reached only when at least one duration is NaN, and the result
            // then depends on that comparer.
            int num2 = ((@this.DurationValue < obj.DurationValue) ? (-1) : ((@this.DurationValue > obj.DurationValue) ? 1 : ((@this.DurationValue == obj.DurationValue) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.DurationValue, obj.DurationValue))));
            num = num2;
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            // Fault codes are compared the same overflow-free way as cycles, so a fault-free
            // sample (code 0) sorts before a faulted one at the same cycle and duration.
            num = ((@this.FaultCodeValue > obj.FaultCodeValue) ? 1 : 0) - ((@this.FaultCodeValue < obj.FaultCodeValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            // Final tie-break: an ordinal comparison of evidence URIs, under which a null string
            // sorts before any non-null one.
            return string.CompareOrdinal(@this.EvidenceValue, obj.EvidenceValue);
        }

        /// <summary>
        /// Same field order as CompareObservations. The difference is that a NaN duration is
        /// settled with the caller's comparer instead of the F# generic comparer. This is the path
        /// IStructuralComparable.CompareTo takes.
        /// </summary>
        internal static int CompareObservationsWithComparer(IComparer comp, Observation @this, Observation objTemp, Unit unitVar) {
            int num;
            num = ((@this.CycleValue > objTemp.CycleValue) ? 1 : 0) - ((@this.CycleValue < objTemp.CycleValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            int num2 = ((@this.DurationValue < objTemp.DurationValue) ? (-1) : ((@this.DurationValue > objTemp.DurationValue) ? 1 : ((@this.DurationValue == objTemp.DurationValue) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.DurationValue, objTemp.DurationValue))));
            num = num2;
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            num = ((@this.FaultCodeValue > objTemp.FaultCodeValue) ? 1 : 0) - ((@this.FaultCodeValue < objTemp.FaultCodeValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            return string.CompareOrdinal(@this.EvidenceValue, objTemp.EvidenceValue);
        }

        /// <summary>
        /// Linear-interpolation percentile over a sorted copy of samples. The position p*(n-1) is
        /// split into floor and ceiling indices, and the result blends the two neighbouring values.
        /// Example: {20,10,14,16,12} sorts to {10,12,14,16,20}. For p=0.95 the position is 3.8,
        /// giving 16+0.8*(20-16)=19.2. For p=0.5 the position is exactly 2, giving 14. An empty
        /// array throws IndexOutOfRangeException at the index lookup, so callers pass only
        /// non-empty samples.
        /// </summary>
        internal static double percentile(double p, double[] samples) {
            // ArrayModule.Sort returns a new sorted array and leaves the caller's array in its
            // original order. This matters because callers keep that array in cycle order.
            double[] array = ArrayModule.Sort(samples);
            double position = p * (double)(array.Length - 1);
            int lower = (int)Math.Floor(position);
            // When position is a whole number, lower equals upper and the interpolation term is
            // zero, so the exact element is returned.
            int upper = (int)Math.Ceiling(position);
            return array[lower] + (position - (double)lower) * (array[upper] - array[lower]);
        }

        /// <summary>
        /// Ordinary least-squares fit of duration against cycle. It returns (slope, intercept,
        /// rSquared, sampleCount), where slope = Sxy/Sxx, intercept = meanDuration -
        /// slope*meanCycle and rSquared = 1 - SSE/SST. Example: cycles 0,1,2 with durations
        /// 10,12,14 give means 1 and 12, Sxx 2, Sxy 4, slope 2, intercept 10, SST 8, SSE 0 and R
        /// squared 1. An empty array throws ArgumentException before any mean is formed.
        /// </summary>
        internal static Tuple<double, double, double, double> regress(Observation[] samples) {
            double count = (double)samples.Length;
            if (samples == null) {
                throw new ArgumentNullException("array");
            }

            if (samples.Length == 0) {
                throw new ArgumentException(global::Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
            }

            // Cycles are ints but are summed in a double, so a long history of large cycle numbers
            // cannot overflow the total.
            double cycleSum = 0;
            for (int i = 0; i < samples.Length; i++) {
                cycleSum = cycleSum + samples[i].CycleValue;
            }

            double meanCycle = cycleSum / (double)samples.Length;
            if (samples == null) {
                throw new ArgumentNullException("array");
            }

            if (samples.Length == 0) {
                throw new ArgumentException(global::Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
            }

            double durationSum = 0;
            for (int i = 0; i < samples.Length; i++) {
                durationSum = durationSum + samples[i].DurationValue;
            }

            double meanDuration = durationSum / (double)samples.Length;
            if (samples == null) {
                throw new ArgumentNullException("array");
            }

            // Sxx is the spread of cycles about their mean. It is 0 when there is a single sample
            // or when every sample shares one cycle.
            double sxx = 0;
            for (int i = 0; i < samples.Length; i++) {
                sxx = sxx + Math.Pow(samples[i].CycleValue - meanCycle, 2);
            }

            if (samples == null) {
                throw new ArgumentNullException("array");
            }

            // Sxy is the co-variation of cycle and duration about their means, and it sets the
            // slope's sign. Durations that grow with the cycle make it positive.
            double sxy = 0;
            for (int i = 0; i < samples.Length; i++) {
                Observation observation = samples[i];
                sxy = sxy + ((double)observation.CycleValue - meanCycle) * (observation.DurationValue - meanDuration);
            }

            // A zero Sxx would divide by zero, so the slope is forced to 0 and the intercept
            // collapses to the mean duration. A single 12 ms sample therefore yields slope 0 and
            // intercept 12.
            double slope = (sxx == 0) ? 0 : (sxy / sxx);
            double intercept = meanDuration - slope * meanCycle;
            if (samples == null) {
                throw new ArgumentNullException("array");
            }

            // SST is the total variation of durations about their mean. It is 0 only when every
            // duration is identical.
            double sst = 0;
            for (int i = 0; i < samples.Length; i++) {
                sst = sst + Math.Pow(samples[i].DurationValue - meanDuration, 2);
            }

            if (samples == null) {
                throw new ArgumentNullException("array");
            }

            // SSE is the residual variation left around the fitted line, using the slope and
            // intercept just computed.
            double sse = 0;
            for (int i = 0; i < samples.Length; i++) {
                Observation observation = samples[i];
                sse = sse + Math.Pow(observation.DurationValue - (intercept + slope * (double)observation.CycleValue), 2);
            }

            // If SST is 0, every duration is the same and R squared is reported as 1. Otherwise 1
            // - SSE/SST is clamped at 0, so the value always stays in the range 0 to 1.
            return new Tuple<double, double, double, double>(slope, intercept, (sst == 0) ? 1 : Math.Max(0, 1 - sse / sst), count);
        }

        /// <summary>
        /// Maps a row's work reference to an IrWork. With DPP enabled, the lookup is handed
        /// entirely to QualityDppCorrelation.resolveWorkFlexible. Otherwise an exact Id key in
        /// works wins. Failing that, the project's works are filtered by exact QualifiedId and
        /// exactly one match is accepted. No match, or two or more works sharing that QualifiedId,
        /// throws ArgumentException naming the input with parameter name workId.
        /// </summary>
        internal static IrWork ResolveWorkForRow(ControlProjectIr ir, bool dppEnabled, FSharpMap<string, IrWork> works, string input) {
            if (dppEnabled) {
                return Melronor.Codegen.QualityDppCorrelation.resolveWorkFlexible(ir, input);
            }

            // MapModule.TryFind returns None, which is represented as null, when the key is
            // absent, so a missing Id falls through to the qualified-id search.
            FSharpOption<IrWork> byId = Microsoft.FSharp.Collections.MapModule.TryFind(input, works);
            if (byId != null) {
                return byId.Value;
            }

            FSharpList<IrWork> matches = Microsoft.FSharp.Collections.ListModule.Filter(new WorkQualifiedIdMatcher(input), ir.Works);
            // An F# list has exactly one element when its tail is non-null (the list is not empty)
            // and that tail's own tail is null (the tail is the empty list).
            if (matches.TailOrNull != null && matches.TailOrNull.TailOrNull == null) {
                return matches.HeadOrDefault;
            }

            throw new ArgumentException("Unknown or ambiguous workId: " + input, "workId");
        }

        /// <summary>
        /// Writes the statistics fields of one work's JSON row in place. all holds every sample of
        /// the work and valid holds the fault-free subset, both in ascending cycle order as
        /// WorkIdToShadowRowBuilder supplies them. valid must not be empty: percentile and regress
        /// both fail on empty input, and the last valid sample is read for the forecast.
        /// </summary>
        internal static void FillRowStatistics(ControlProjectIr ir, double driftThreshold, double preFault, bool syntheticMode, IrWork w, Observation[] all, Observation[] valid, JsonObject row, Unit unitVar) {
            JsonNodeOptions? options = default;
            // Median and p95 are computed from fault-free durations only, so a faulted cycle's
            // long duration cannot inflate them.
            double p50 = percentile(0.5, ArrayModule.Map(FSharpFunc<Observation, double>.FromConverter(s => s.DurationValue), valid));
            double p95 = percentile(0.95, ArrayModule.Map(FSharpFunc<Observation, double>.FromConverter(s => s.DurationValue), valid));
            Tuple<double, double, double, double> fit = regress(valid);
            double slope = fit.Item1;
            double rSquared = fit.Item3;
            double intercept = fit.Item2;
            // The watchdog limit comes from the IR work through CodegenEngine.getWorkWatchdogMs.
            // Both the pre-fault threshold and the calibration status are measured against it.
            double workWatchdogMs = Melronor.Codegen.CodegenEngine.getWorkWatchdogMs(w);
            // Alert threshold as a fraction of the watchdog. For example, a 200 ms watchdog with
            // preFault 0.8 gives 160 ms.
            double thresholdMs = workWatchdogMs * preFault;
            // The forecast is the fitted line evaluated at the highest fault-free cycle, so it
            // reflects the trend's current level rather than the latest raw duration. Example:
            // intercept 10, slope 2 and last cycle 2 give 14 ms.
            Observation last = valid[valid.Length - 1];
            double forecastMs = intercept + slope * (double)last.CycleValue;

            // Relative drift of the median from the nominal duration. For example, nominal 10 ms
            // and p50 14 ms give 0.4. It stays None when the nominal duration is 0 or negative,
            // which avoids a division by zero and writes driftFraction as null.
            FSharpOption<double> drift = (w.DurationMs > 0) ? FSharpOption<double>.Some((p50 - w.DurationMs) / w.DurationMs) : null;
            row["p50Ms"] = JsonValue.Create(p50, options);
            row["p95Ms"] = JsonValue.Create(p95, options);
            // The trend fields are null below two valid samples. With one sample, regress returns
            // slope 0 and R squared 1 from its zero-Sxx and zero-SST rules, not from a fit.
            row["slopeMsPerCycle"] = (valid.Length >= 2) ? JsonValue.Create(slope, options) : null;
            row["interceptMs"] = (valid.Length >= 2) ? JsonValue.Create(intercept, options) : null;
            row["rSquared"] = (valid.Length >= 2) ? JsonValue.Create(rSquared, options) : null;
            row["thresholdMs"] = JsonValue.Create(thresholdMs, options);
            row["driftFraction"] = (drift != null) ? JsonValue.Create(drift.Value, options) : null;
            // Remaining useful cycles: how many more cycles the positive slope needs to carry the
            // forecast up to the threshold, floored and never below 0. Example: threshold 160,
            // forecast 14 and slope 2 give floor(146/2)=73. A forecast already above the threshold
            // gives 0. The field is null with fewer than three valid samples or a flat or falling
            // slope, the same cases the next line labels.
            row["remainingUsefulCycles"] = (valid.Length < 3 || slope <= 0) ? null : JsonValue.Create(Math.Max(0, Math.Floor((thresholdMs - forecastMs) / slope)), options);
            row["forecastStatus"] = JsonValue.Create((valid.Length < 3) ? "INSUFFICIENT_SAMPLES" : ((slope <= 0) ? "NO_POSITIVE_TREND" : "LINEAR_SCREENING_ESTIMATE"), options);
            // The scan period is clamped to at least 1 ms, so a zero or negative ScanPeriodMs
            // cannot divide by zero in the rounding below.
            int scanMs = (1 < ir.ScanPeriodMs) ? ir.ScanPeriodMs : 1;
            // Rounds the median up to a whole number of scans. For example, p50 14 ms with a 10 ms
            // scan gives 20 ms, while an exact multiple such as 20 stays 20.
            double calibratedMs = Math.Ceiling(p50 / scanMs) * scanMs;
            // A calibrated duration is offered only for non-synthetic data with at least three
            // valid samples. In every other case the field is written as null.
            row["calibratedDurationMs"] = (!syntheticMode && valid.Length >= 3) ? JsonValue.Create(calibratedMs, options) : null;
            string calibrationStatus;
            // Calibration status, first match wins. Synthetic mode gets its own not-applicable
            // status, then fewer than three valid samples give INSUFFICIENT_SAMPLES, and only then
            // is the watchdog compared.
            if (syntheticMode) {
                calibrationStatus = "FIXTURE_NOT_APPLICABLE";
            } else if (valid.Length < 3) {
                calibrationStatus = "INSUFFICIENT_SAMPLES";
            } else {
                // The calibrated duration is compared to the watchdog. At or above it, the row
                // gets the watchdog-exceeded status; below it, a proposal that still needs
                // revalidation. Example: 20 ms against a 200 ms watchdog gives the proposal
                // status.
                calibrationStatus = (calibratedMs >= workWatchdogMs) ? "REVIEW_REQUIRED_EXCEEDS_WATCHDOG" : "PROPOSAL_REQUIRES_REVALIDATION";
            }

            row["calibrationStatus"] = JsonValue.Create(calibrationStatus, options);
            // Overall status, first match wins. Any faulted sample gives FAULT_OBSERVED. Otherwise
            // a p95 at or above the threshold gives PRE_FAULT, and a drift magnitude beyond
            // driftThreshold gives DRIFT. After that, three or more valid samples give
            // WITHIN_CONFIGURED_THRESHOLDS and fewer give INSUFFICIENT_SAMPLES. Example: no
            // faults, p95 19.2 against threshold 160, drift 0.4 and driftThreshold 0.25 gives
            // DRIFT.
            row["status"] = JsonValue.Create((all.Length > valid.Length) ? "FAULT_OBSERVED" : ((p95 >= thresholdMs) ? "PRE_FAULT" : ((drift != null && Math.Abs(drift.Value) > driftThreshold) ? "DRIFT" : ((valid.Length >= 3) ? "WITHIN_CONFIGURED_THRESHOLDS" : "INSUFFICIENT_SAMPLES"))), options);
        }

        /// <summary>
        /// Renders a JSON node as display text. A missing node and JSON null both give an empty
        /// string, and a JSON string gives its unquoted value. Any other kind gives compact JSON
        /// text, so the number 12.5 becomes 12.5 and true becomes true.
        /// </summary>
        internal static string nodeText(JsonNode node) {
            if (node == null) {
                return "";
            }

            switch (node.GetValueKind()) {
            case JsonValueKind.String:
                return node.GetValue<string>();
            case JsonValueKind.Null:
                return "";
            default:
                return node.ToJsonString(null);
            }
        }

        /// <summary>
        /// Converts a JSON number into a spreadsheet cell. Text that parses as a 64-bit integer,
        /// such as 42, becomes an integer cell. Anything else that parses as a double, such as 12.5
        /// or 1E+20, becomes a two-decimal cell. Missing, null or non-number nodes become blank
        /// text cells.
        /// </summary>
        internal static OoxmlWorkbookWriter.XlCell numberCell(JsonNode node) {
            if (node == null || node.GetValueKind() != JsonValueKind.Number) {
                return OoxmlWorkbookWriter.XlCell.NewBlank(OoxmlWorkbookWriter.XlStyle.BodyText);
            }

            // Parsing the JSON text with the invariant culture keeps the decimal point independent
            // of the machine's locale, so 12.5 is never misread as 125.
            string jsonText = node.ToJsonString(null);
            long num = 0L;
            if (long.TryParse(jsonText, global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture, out num)) {
                return OoxmlWorkbookWriter.XlCell.NewInt(num, OoxmlWorkbookWriter.XlStyle.BodyInt);
            }

            double num2 = 0;
            if (double.TryParse(jsonText, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out num2)) {
                return OoxmlWorkbookWriter.XlCell.NewNum(num2, OoxmlWorkbookWriter.XlStyle.BodyDecimal2);
            }

            return OoxmlWorkbookWriter.XlCell.NewBlank(OoxmlWorkbookWriter.XlStyle.BodyText);
        }

        /// <summary>
        /// Maps the status strings that FillRowStatistics and WorkIdToShadowRowBuilder write to
        /// cell styles. WITHIN_CONFIGURED_THRESHOLDS is good. FAULT_OBSERVED, PRE_FAULT and
        /// FAULT_ONLY are bad. Everything else, including DRIFT, INSUFFICIENT_SAMPLES, NOT_RUN and
        /// an empty string, falls through to the warning style.
        /// </summary>
        internal static OoxmlWorkbookWriter.XlStyle statusStyle(string status) {
            if (string.Equals(status, "WITHIN_CONFIGURED_THRESHOLDS")) {
                return OoxmlWorkbookWriter.XlStyle.StatusGood;
            }

            if (string.Equals(status, "FAULT_OBSERVED") || string.Equals(status, "PRE_FAULT") || string.Equals(status, "FAULT_ONLY")) {
                return OoxmlWorkbookWriter.XlStyle.StatusBad;
            }

            return OoxmlWorkbookWriter.XlStyle.StatusWarn;
        }

        /// <summary>
        /// Returns the JSON objects inside an array node in their original order, skipping nulls,
        /// scalars and nested arrays. A node that is missing or not an array yields an empty list,
        /// so its sheet gets headers and no data rows.
        /// </summary>
        internal static FSharpList<JsonObject> ParseCulpritRows(JsonNode node) {
            JsonArray jsonArray = node as JsonArray;
            if (jsonArray != null) {
                return SeqModule.ToList(SeqModule.Choose(JsonObjectOptionSelector.JsonObjectOptionSelectorShared, jsonArray));
            }

            return FSharpList<JsonObject>.Empty;
        }

        /// <summary>
        /// Joins the display text of an array's elements with a comma and space, dropping elements
        /// whose text is empty, such as JSON nulls and empty strings. Example: ["A", null, "", "B"]
        /// gives "A, B". A non-array node gives an empty string.
        /// </summary>
        internal static string JoinHoldReasonCodes(JsonNode node) {
            JsonArray jsonArray = node as JsonArray;
            if (jsonArray != null) {
                return StringModule.Concat(", ", SeqModule.Filter(NonEmptyStringFilter.NonEmptyStringFilterShared, SeqModule.Map(JsonNodeTextSelector.JsonNodeTextSelectorShared, jsonArray)));
            }

            return "";
        }

        /// <summary>
        /// Styles a passport's conformity status. CONFORMING_OK is good. NON_CONFORMING_NG and
        /// SUSPECT_HOLD are bad. Any other value, including an empty one, gets the warning style.
        /// </summary>
        internal static OoxmlWorkbookWriter.XlStyle ConformityStatusStyle(string st) {
            if (string.Equals(st, "CONFORMING_OK")) {
                return OoxmlWorkbookWriter.XlStyle.StatusGood;
            }

            if (string.Equals(st, "NON_CONFORMING_NG") || string.Equals(st, "SUSPECT_HOLD")) {
                return OoxmlWorkbookWriter.XlStyle.StatusBad;
            }

            return OoxmlWorkbookWriter.XlStyle.StatusWarn;
        }

        /// <summary>
        /// Builds the two DPP sheets from report.dppQualityCorrelation: a causal ranking sheet from
        /// culpritWorkRanking and a genealogy sheet from productPassports. The caller must already
        /// know that the property holds a JSON object, because AsObject throws on a missing or
        /// non-object node. Each header list matches its row builder column for column (16 for the
        /// ranking, 13 for the genealogy), so adding a column means editing both.
        /// </summary>
        internal static FSharpList<OoxmlWorkbookWriter.XlSheet> BuildDppWorkbookSheets(JsonObject report, Unit unitVar) {
            JsonObject correlation = report["dppQualityCorrelation"].AsObject();
            // rowCells is reused: it first holds the ranking row builder and is then reassigned to
            // the passport row builder for the second sheet.
            FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> rowCells = CulpritRankRowCells.CulpritRankRowCellsShared;
            OoxmlWorkbookWriter.XlSheet rankingSheet = OoxmlWorkbookWriter.sheet("Quality-Equipment Causal", FSharpList<string>.Cons("Rank", FSharpList<string>.Cons("Work ID", FSharpList<string>.Cons("Qualified Work ID", FSharpList<string>.Cons("Products", FSharpList<string>.Cons("NG", FSharpList<string>.Cons("SPC Warn", FSharpList<string>.Cons("OK", FSharpList<string>.Cons("Regimes", FSharpList<string>.Cons("Mean Soft-Omega (OK)", FSharpList<string>.Cons("Mean Soft-Omega (NG)", FSharpList<string>.Cons("Stratified Impact Index (I_u)", FSharpList<string>.Cons("SPC |z| Correlation", FSharpList<string>.Cons("Micro-Stop Retries", FSharpList<string>.Cons("Faults", FSharpList<string>.Cons("Dominant Entropy Component", FSharpList<string>.Cons("Recommended Maintenance Action", FSharpList<string>.Empty)))))))))))))))), ListModule.Map(rowCells, ParseCulpritRows(correlation["culpritWorkRanking"])));
            // The sheet is rebuilt with the same name, headers, rows and layout settings. Its
            // second field becomes a list of leading rows: a ShadowTitleRow, then ShadowPairRow
            // entries for joinMode and rvelteriaMode. Those values are read with nodeText, so
            // missing ones show as empty text.
            OoxmlWorkbookWriter.XlSheet titledRankingSheet = new OoxmlWorkbookWriter.XlSheet(rankingSheet.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowTitleRow("Bidirectional Product-Quality / SPC <-> Equipment Soft-Omega Causal Ranking (MELRONOR-AAS-DPP-1)"), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowPairRow("Join Mode", nodeText(correlation["joinMode"])), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowPairRow("Rvelteria Mode", nodeText(correlation["rvelteriaMode"])), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty))), rankingSheet.Headers, rankingSheet.Rows, rankingSheet.FreezeHeader, rankingSheet.AutoFilter, rankingSheet.Validations, rankingSheet.Landscape, rankingSheet.PaperSize, rankingSheet.ColumnWidthOverrides);
            rowCells = PassportRowCells.PassportRowCellsShared;
            OoxmlWorkbookWriter.XlSheet genealogySheet = OoxmlWorkbookWriter.sheet("DPP Product Genealogy", FSharpList<string>.Cons("Passport ID", FSharpList<string>.Cons("Token / Key", FSharpList<string>.Cons("Join Mode", FSharpList<string>.Cons("Regime", FSharpList<string>.Cons("Lot ID", FSharpList<string>.Cons("Carrier ID", FSharpList<string>.Cons("Conformity Status", FSharpList<string>.Cons("Containment", FSharpList<string>.Cons("Hold Reason Codes", FSharpList<string>.Cons("Min Soft-Omega", FSharpList<string>.Cons("Steps", FSharpList<string>.Cons("Inspections", FSharpList<string>.Cons("Child Components", FSharpList<string>.Empty))))))))))))), ListModule.Map(rowCells, ParseCulpritRows(correlation["productPassports"])));
            // The genealogy sheet gets only a title row in that leading-row list, with no
            // label/value pairs.
            OoxmlWorkbookWriter.XlSheet titledGenealogySheet = new OoxmlWorkbookWriter.XlSheet(genealogySheet.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowTitleRow("IDTA AAS v3.0.1 Digital Product Passport (1/0) Genealogy & Forward Containment Screening"), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty), genealogySheet.Headers, genealogySheet.Rows, genealogySheet.FreezeHeader, genealogySheet.AutoFilter, genealogySheet.Validations, genealogySheet.Landscape, genealogySheet.PaperSize, genealogySheet.ColumnWidthOverrides);
            // The ranking sheet comes first and the genealogy sheet second, and callers append
            // this list after their own sheets.
            return FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(titledRankingSheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(titledGenealogySheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Empty));
        }

        /// <summary>
        /// Guard in front of BuildDppWorkbookSheets. It returns no sheets when the report is null,
        /// lacks the key, or holds JSON null or a non-object there. That way workbooks for reports
        /// without DPP data still build.
        /// </summary>
        internal static FSharpList<OoxmlWorkbookWriter.XlSheet> dppWorkbookSheets(JsonObject report) {
            if (report != null && report.ContainsKey("dppQualityCorrelation")) {
                JsonNode jsonNode = report["dppQualityCorrelation"];
                if (jsonNode != null && report["dppQualityCorrelation"] is JsonObject) {
                    return BuildDppWorkbookSheets(report, null);
                }
            }

            return FSharpList<OoxmlWorkbookWriter.XlSheet>.Empty;
        }

        /// <summary>
        /// Same object-only filtering as ParseCulpritRows, applied to the report's works and
        /// rawObservations arrays for shadowWorkbook.
        /// </summary>
        internal static FSharpList<JsonObject> ParseReportRows(JsonNode node) {
            JsonArray jsonArray = node as JsonArray;
            if (jsonArray != null) {
                return SeqModule.ToList(SeqModule.Choose(JsonObjectOptionSelectorAlt.JsonObjectOptionSelectorAltShared, jsonArray));
            }

            return FSharpList<JsonObject>.Empty;
        }

        /// <summary>
        /// Turns a shadow diagnostics report into workbook bytes. A Work Summary sheet is built
        /// from report.works and a Raw Observations sheet from report.rawObservations, with any DPP
        /// sheets appended after them. report itself must not be null, because its fields are read
        /// before any check. Missing fields only produce empty text or blank cells.
        /// </summary>
        public static byte[] shadowWorkbook(JsonObject report) {
            string evidenceClass = nodeText(report["evidenceClass"]);
            // The same rowCells variable first builds summary rows and is then reassigned to the
            // raw-observation builder.
            FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> rowCells = WorkSummaryRowCells.WorkSummaryRowCellsShared;
            OoxmlWorkbookWriter.XlSheet summarySheet = OoxmlWorkbookWriter.sheet("Work Summary", FSharpList<string>.Cons("Work ID", FSharpList<string>.Cons("Qualified ID", FSharpList<string>.Cons("Status", FSharpList<string>.Cons("Nominal (ms)", FSharpList<string>.Cons("Watchdog (ms)", FSharpList<string>.Cons("Samples", FSharpList<string>.Cons("Valid", FSharpList<string>.Cons("Faults", FSharpList<string>.Cons("p50 (ms)", FSharpList<string>.Cons("p95 (ms)", FSharpList<string>.Cons("OLS slope (ms/cycle)", FSharpList<string>.Cons("Intercept (ms)", FSharpList<string>.Cons("R squared", FSharpList<string>.Cons("Threshold (ms)", FSharpList<string>.Cons("Drift fraction", FSharpList<string>.Cons("RUC (cycles)", FSharpList<string>.Cons("Forecast status", FSharpList<string>.Cons("Calibrated duration (ms)", FSharpList<string>.Cons("Calibration status", FSharpList<string>.Cons("Evidence class", FSharpList<string>.Empty)))))))))))))))))))), ListModule.Map(rowCells, ParseReportRows(report["works"])));
            // The summary's leading rows are the title, then label/value rows for project,
            // sourceHash and buildCommit. The method and forecastCaveat rows are built inline from
            // a section-header label cell and a body-text value cell instead of through
            // ShadowPairRow.
            OoxmlWorkbookWriter.XlSheet titledSummarySheet = new OoxmlWorkbookWriter.XlSheet(summarySheet.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowTitleRow("Shadow duration diagnostics - evidenceClass " + evidenceClass + "; duration statistics of supplied histories only; physical acceptance NOT_RUN"), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowPairRow("Project", nodeText(report["project"])), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowPairRow("sourceHash", nodeText(report["sourceHash"])), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowPairRow("buildCommit", nodeText(report["buildCommit"])), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr("method", OoxmlWorkbookWriter.XlStyle.SectionHeader), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(report["method"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty)), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr("forecastCaveat", OoxmlWorkbookWriter.XlStyle.SectionHeader), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(report["forecastCaveat"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty)), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty)))))), summarySheet.Headers, summarySheet.Rows, summarySheet.FreezeHeader, summarySheet.AutoFilter, summarySheet.Validations, summarySheet.Landscape, summarySheet.PaperSize, summarySheet.ColumnWidthOverrides);
            rowCells = RawObservationRowCells.RawObservationRowCellsShared;
            OoxmlWorkbookWriter.XlSheet rawSheet = OoxmlWorkbookWriter.sheet("Raw Observations", FSharpList<string>.Cons("Work ID", FSharpList<string>.Cons("Cycle", FSharpList<string>.Cons("Duration (ms)", FSharpList<string>.Cons("Fault code", FSharpList<string>.Cons("Evidence URI", FSharpList<string>.Empty))))), ListModule.Map(rowCells, ParseReportRows(report["rawObservations"])));
            // The raw sheet carries only a title row that repeats the evidence class. A missing
            // evidenceClass leaves an empty slot inside the parentheses.
            OoxmlWorkbookWriter.XlSheet titledRawSheet = new OoxmlWorkbookWriter.XlSheet(rawSheet.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowTitleRow("Raw observations as supplied (" + evidenceClass + "); source-bound, not independently authenticated"), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty), rawSheet.Headers, rawSheet.Rows, rawSheet.FreezeHeader, rawSheet.AutoFilter, rawSheet.Validations, rawSheet.Landscape, rawSheet.PaperSize, rawSheet.ColumnWidthOverrides);
            // OoxmlWorkbookWriter.build receives the summary and raw sheets first and then
            // whatever dppWorkbookSheets returns, in that list order.
            return OoxmlWorkbookWriter.build(Operators.op_Append(FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(titledSummarySheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(titledRawSheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Empty)), dppWorkbookSheets(report)));
        }

        /// <summary>
        /// Same object-only filtering again, used by shadowWorkbookForIr for its works and
        /// rawObservations arrays.
        /// </summary>
        internal static FSharpList<JsonObject> ParseReportRowsForIr(JsonNode node) {
            JsonArray jsonArray = node as JsonArray;
            if (jsonArray != null) {
                return SeqModule.ToList(SeqModule.Choose(JsonObjectOptionSelectorThird.JsonObjectOptionSelectorThirdShared, jsonArray));
            }

            return FSharpList<JsonObject>.Empty;
        }

        /// <summary>
        /// Reads a JSON number as a double and returns None, represented as null, for missing, null
        /// or non-number nodes. Parsing uses the invariant culture. WorkCpmRowCells relies on the
        /// None case to leave its derived cells blank rather than compute them from a default
        /// value.
        /// </summary>
        internal static FSharpOption<double> ParseOptionalDouble(JsonNode node) {
            if (node == null || node.GetValueKind() != JsonValueKind.Number) {
                return null;
            }

            string jsonText = node.ToJsonString(null);
            double num = 0;
            if (double.TryParse(jsonText, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out num)) {
                return FSharpOption<double>.Some(num);
            }

            return null;
        }

        /// <summary>
        /// Walks an F# list node by node and reports whether any element equals value under ordinal
        /// string comparison. The loop ends at the empty list, whose tail is null, so an empty list
        /// gives false.
        /// </summary>
        internal static bool ContainsStringInList<TElement>(string value, TElement element, FSharpList<string> xs1) {
            while (xs1.TailOrNull != null) {
                if (string.Equals(value, xs1.HeadOrDefault)) {
                    return true;
                }

                xs1 = xs1.TailOrNull;
            }

            return false;
        }

        /// <summary>
        /// IR-aware form of shadowWorkbook. The Work Summary gains Mode, Critical Path, Nominal
        /// Total Float, Scan-Rounded p95 and Watchdog Margin columns computed against the project.
        /// The raw and DPP sheets are built the same way as in shadowWorkbook.
        /// </summary>
        public static byte[] shadowWorkbookForIr(ControlProjectIr ir, JsonObject report) {
            // Id-keyed lookup of the project's works. Map.ofList keeps the last work when two
            // share an Id.
            FSharpMap<string, IrWork> workById = MapModule.OfList(ListModule.Map(WorkToIdPairSecond.WorkToIdPairSecondShared, ir.Works));
            // Called with an empty map and true. If CP.tryAnalyzeProductionCpm returns an error,
            // critSet and floatByWork stay empty. Every work then shows NON_CRITICAL with a blank
            // float, and the export itself does not fail.
            FSharpResult<CP.ProductionCpmAnalysis, Tuple<string, string>> cpmResult = CP.tryAnalyzeProductionCpm(ir, MapModule.Empty<string, double>(), true);
            FSharpOption<CP.ProductionCpmAnalysis> cpm = cpmResult.IsError ? null : FSharpOption<CP.ProductionCpmAnalysis>.Some(cpmResult.ResultValue);
            FSharpSet<string> critSet = (cpm == null) ? SetModule.Empty<string>() : new FSharpSet<string>(cpm.Value.Cpm2.CriticalWorkIds);
            // Total float per work Id, taken from the analysis rows. When a row list repeats a
            // work Id, the last row wins.
            FSharpMap<string, double> floatByWork = (cpm == null) ? MapModule.Empty<string, double>() : MapModule.OfList(ListModule.Map(SharedCpmRowToFloatPair.SharedCpmRowToFloatPairShared, cpm.Value.Cpm2.Rows));
            // The scan period is clamped to at least 1 ms and kept as a double, for rounding p95
            // in WorkCpmRowCells.
            double scanMs = ((1 < ir.ScanPeriodMs) ? ir.ScanPeriodMs : 1);
            string evidenceClass = nodeText(report["evidenceClass"]);
            // A per-call WorkCpmRowCells captures the project and the three lookups above, so each
            // summary row can be tagged without recomputing them.
            FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> rowCells = new WorkCpmRowCells(ir, workById, critSet, floatByWork, scanMs);
            OoxmlWorkbookWriter.XlSheet summarySheet = OoxmlWorkbookWriter.sheet("Work Summary", FSharpList<string>.Cons("Work ID", FSharpList<string>.Cons("Qualified ID", FSharpList<string>.Cons("Mode", FSharpList<string>.Cons("Critical Path (w_crit)", FSharpList<string>.Cons("Nominal Total Float (ms)", FSharpList<string>.Cons("Status", FSharpList<string>.Cons("Nominal (ms)", FSharpList<string>.Cons("Watchdog (ms)", FSharpList<string>.Cons("Samples", FSharpList<string>.Cons("Valid", FSharpList<string>.Cons("Faults", FSharpList<string>.Cons("p50 (ms)", FSharpList<string>.Cons("p95 (ms)", FSharpList<string>.Cons("Scan-Rounded p95 (ms)", FSharpList<string>.Cons("Watchdog Margin (x)", FSharpList<string>.Cons("OLS slope (ms/cycle)", FSharpList<string>.Cons("Intercept (ms)", FSharpList<string>.Cons("R squared", FSharpList<string>.Cons("Threshold (ms)", FSharpList<string>.Cons("Drift fraction", FSharpList<string>.Cons("RUC (cycles)", FSharpList<string>.Cons("Forecast status", FSharpList<string>.Cons("Calibrated duration (ms)", FSharpList<string>.Cons("Calibration status", FSharpList<string>.Cons("Evidence class", FSharpList<string>.Empty))))))))))))))))))))))))), ListModule.Map(rowCells, ParseReportRowsForIr(report["works"])));
            // The leading rows are identical to shadowWorkbook's: title, project, sourceHash,
            // buildCommit, method and forecastCaveat.
            OoxmlWorkbookWriter.XlSheet titledSummarySheet = new OoxmlWorkbookWriter.XlSheet(summarySheet.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowTitleRow("Shadow duration diagnostics - evidenceClass " + evidenceClass + "; duration statistics of supplied histories only; physical acceptance NOT_RUN"), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowPairRow("Project", nodeText(report["project"])), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowPairRow("sourceHash", nodeText(report["sourceHash"])), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowPairRow("buildCommit", nodeText(report["buildCommit"])), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr("method", OoxmlWorkbookWriter.XlStyle.SectionHeader), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(report["method"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty)), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr("forecastCaveat", OoxmlWorkbookWriter.XlStyle.SectionHeader), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(report["forecastCaveat"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty)), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty)))))), summarySheet.Headers, summarySheet.Rows, summarySheet.FreezeHeader, summarySheet.AutoFilter, summarySheet.Validations, summarySheet.Landscape, summarySheet.PaperSize, summarySheet.ColumnWidthOverrides);
            // From here the raw sheet is built exactly as in shadowWorkbook, using a builder with
            // the same five columns.
            rowCells = RawObservationRowCellsAlt.RawObservationRowCellsAltShared;
            OoxmlWorkbookWriter.XlSheet rawSheet = OoxmlWorkbookWriter.sheet("Raw Observations", FSharpList<string>.Cons("Work ID", FSharpList<string>.Cons("Cycle", FSharpList<string>.Cons("Duration (ms)", FSharpList<string>.Cons("Fault code", FSharpList<string>.Cons("Evidence URI", FSharpList<string>.Empty))))), ListModule.Map(rowCells, ParseReportRowsForIr(report["rawObservations"])));
            OoxmlWorkbookWriter.XlSheet titledRawSheet = new OoxmlWorkbookWriter.XlSheet(rawSheet.Name, FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Cons(ShadowTitleRow("Raw observations as supplied (" + evidenceClass + "); source-bound, not independently authenticated"), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty), rawSheet.Headers, rawSheet.Rows, rawSheet.FreezeHeader, rawSheet.AutoFilter, rawSheet.Validations, rawSheet.Landscape, rawSheet.PaperSize, rawSheet.ColumnWidthOverrides);
            return OoxmlWorkbookWriter.build(Operators.op_Append(FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(titledSummarySheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Cons(titledRawSheet, FSharpList<OoxmlWorkbookWriter.XlSheet>.Empty)), dppWorkbookSheets(report)));
        }

        /// <summary>
        /// Pairs a work with its Id so a list of works can become an Id-keyed map. Its body is
        /// identical to WorkToIdPairSecond.
        /// </summary>
        internal sealed class WorkToIdPair : FSharpFunc<IrWork, Tuple<string, IrWork>> {
            internal static readonly WorkToIdPair WorkToIdPairShared;

            static WorkToIdPair() {
                WorkToIdPairShared = new WorkToIdPair();
            }

            public override Tuple<string, IrWork> Invoke(IrWork w) {
                return new Tuple<string, IrWork>(w.Id, w);
            }
        }

        /// <summary>
        /// Predicate for ResolveWorkForRow's fallback: true when a work's QualifiedId equals the
        /// captured input exactly, including case.
        /// </summary>
        internal sealed class WorkQualifiedIdMatcher : FSharpFunc<IrWork, bool> {
            public string input;

            internal WorkQualifiedIdMatcher(string input) {
                this.input = input;
            }

            public override bool Invoke(IrWork w) {
                return string.Equals(w.QualifiedId, input);
            }
        }

        /// <summary>
        /// Converts an evaluated DPP genealogy step into an Observation by copying its work id,
        /// cycle index, observed duration, fault code and evidence URI. None of
        /// ObservationRowParser's range or source checks are applied here.
        /// </summary>
        internal sealed class GenealogyStepToObservation : FSharpFunc<QualityDppCorrelation.EvaluatedGenealogyStep, Observation> {
            internal static readonly GenealogyStepToObservation GenealogyStepToObservationShared;

            static GenealogyStepToObservation() {
                GenealogyStepToObservationShared = new GenealogyStepToObservation();
            }

            public override Observation Invoke(QualityDppCorrelation.EvaluatedGenealogyStep s) {
                return new Observation(s.WorkId, s.CycleIndex, s.ObservedDurationMs, s.FaultCode, s.EvidenceUri);
            }
        }

        /// <summary>
        /// Expands one traced product passport into an Observation for each of its genealogy steps,
        /// keeping the steps' order.
        /// </summary>
        internal sealed class PassportToObservations : FSharpFunc<QualityDppCorrelation.TracedProductPassport, FSharpList<Observation>> {
            internal static readonly PassportToObservations PassportToObservationsShared;

            static PassportToObservations() {
                PassportToObservationsShared = new PassportToObservations();
            }

            public override FSharpList<Observation> Invoke(QualityDppCorrelation.TracedProductPassport p) {
                return ListModule.Map(GenealogyStepToObservation.GenealogyStepToObservationShared, p.Steps);
            }
        }

        /// <summary>
        /// Last link of the format chain that IntFormatterCurry builds: it forwards the final int
        /// to the already partly applied format function and returns the formatted string.
        /// </summary>
        internal sealed class BoundIntFormatter : FSharpFunc<int, string> {
            public FSharpFunc<int, string> WrappedFunction;

            internal BoundIntFormatter(FSharpFunc<int, string> wrappedFunction) {
                this.WrappedFunction = wrappedFunction;
            }

            public override string Invoke(int arg20) {
                return WrappedFunction.Invoke(arg20);
            }
        }

        internal sealed class IntFormatterCurry : FSharpFunc<string, FSharpFunc<int, string>> {
            public FSharpFunc<string, FSharpFunc<int, string>> WrappedFunction;

            internal IntFormatterCurry(FSharpFunc<string, FSharpFunc<int, string>> wrappedFunction) {
                this.WrappedFunction = wrappedFunction;
            }

            public override FSharpFunc<int, string> Invoke(string arg10) {
                FSharpFunc<int, string> partial = WrappedFunction.Invoke(arg10);
                return new BoundIntFormatter(partial);
            }
        }

        /// <summary>
        /// Checks one raw history row against the export options and turns it into an Observation.
        /// It captures the project, the options object, the DPP flag and the Id-keyed works map.
        /// The workId is resolved first, so an unknown or ambiguous reference throws before any
        /// other check. DPP mode relaxes the row: a missing sourceHash, sourceSha or buildCommit is
        /// taken from the options, and a blank evidenceUri is filled in with a generated one.
        /// </summary>
        internal sealed class ObservationRowParser : FSharpFunc<JsonObject, Observation> {
            public ControlProjectIr ir;
            public JsonObject options;
            public bool dppEnabled;
            public FSharpMap<string, IrWork> works;

            internal ObservationRowParser(ControlProjectIr ir, JsonObject options, bool dppEnabled, FSharpMap<string, IrWork> works) {
                this.ir = ir;
                this.options = options;
                this.dppEnabled = dppEnabled;
                this.works = works;
            }

            public override Observation Invoke(JsonObject row) {
                IrWork work = ResolveWorkForRow(ir, dppEnabled, works, RH.getText(row, "workId", ""));
                // The options must carry a non-blank sourceHash. Without it, no measured row is
                // accepted, whether or not DPP mode is on.
                EC.require(!string.IsNullOrWhiteSpace(RH.sourceHash(options)), "sourceHash", "Measured histories require sourceHash");
                // In DPP mode, a row without its own sourceHash or sourceSha takes the options'
                // values, so it passes the match below by construction. A row that does carry them
                // must still agree.
                string text = (dppEnabled && !row.ContainsKey("sourceHash")) ? RH.sourceHash(options) : RH.sourceHash(row);
                string text2 = (dppEnabled && !row.ContainsKey("sourceSha")) ? RH.sourceSha(options) : RH.sourceSha(row);
                // Both the hash and the sha must equal the export's values, which ties every
                // accepted observation to the same source as the export.
                EC.require(string.Equals(text, RH.sourceHash(options)) && string.Equals(text2, RH.sourceSha(options)), "observations", "Every observation must match sourceHash and sourceSha");
                string text4;
                // In DPP mode, a row without buildCommit inherits the export's value, or the
                // literal auto-bound when the export's value is empty. Such a row therefore never
                // fails the non-blank check that follows.
                if (dppEnabled && !row.ContainsKey("buildCommit")) {
                    string text3 = RH.buildCommit(options);
                    text4 = (string.Equals(text3, "") ? "auto-bound" : text3);
                } else {
                    text4 = RH.buildCommit(row);
                }

                string text5 = text4;
                EC.require(!string.IsNullOrWhiteSpace(text5), "buildCommit", "Measured histories require their actual buildCommit");
                // The row's buildCommit must equal the export's unless the export's value is
                // empty. In that case any non-blank commit passes. Example: export abc with row
                // abc passes, an empty export value with row xyz passes, and export abc with row
                // xyz fails.
                EC.require(string.Equals(RH.buildCommit(options), "") || string.Equals(text5, RH.buildCommit(options)), "buildCommit", "Observation buildCommit does not match export");
                // A missing durationMs is read with a NaN default. The range check below cannot
                // pass for NaN, because every comparison with NaN is false.
                double num = RH.finite("durationMs", RH.getReal(row, "durationMs", double.NaN));
                // Durations must be greater than 0 and fit in Int32, so a 0 ms or negative sample
                // is rejected rather than dragging the median down.
                EC.require(num > 0 && num <= int.MaxValue, "durationMs", "durationMs must be positive and at most Int32.MaxValue");
                // A missing cycle defaults to -1 so it fails the non-negative check, while 0
                // remains a valid first cycle.
                int cycle = RH.getInt(row, "cycle", -1);
                EC.require(cycle >= 0, "cycle", "cycle must be a non-negative integer");
                // A missing faultCode defaults to 0, which marks the sample fault-free. Any
                // positive code later excludes the sample from the statistics and counts it as a
                // fault.
                int faultCode = RH.getInt(row, "faultCode", 0);
                EC.require(faultCode >= 0, "faultCode", "faultCode must be non-negative");
                string text6 = RH.getText(row, "evidenceUri", "");
                string text7 = (dppEnabled && string.IsNullOrWhiteSpace(text6)) ? FSharpFunc<string, int>.InvokeFast<string>(new IntFormatterCurry(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("auto://dpp/obs/%s/cycle-%d"))), work.Id, cycle) : text6;
                EC.require(!string.IsNullOrWhiteSpace(text7), "evidenceUri", "Measured samples require a raw evidenceUri");
                // The Observation stores the resolved work's Id, not the text the row supplied.
                // Rows naming a work by qualified id therefore group with rows naming it by Id.
                return new Observation(work.Id, cycle, num, faultCode, text7);
            }
        }

        /// <summary>
        /// Key function returning an observation's work id, for grouping or sorting observation
        /// lists by work.
        /// </summary>
        internal sealed class ObservationWorkIdSelector : FSharpFunc<Observation, string> {
            internal static readonly ObservationWorkIdSelector ObservationWorkIdSelectorShared;

            static ObservationWorkIdSelector() {
                ObservationWorkIdSelectorShared = new ObservationWorkIdSelector();
            }

            public override string Invoke(Observation x) {
                return x.WorkIdValue;
            }
        }

        /// <summary>
        /// Key function returning an observation's cycle index.
        /// </summary>
        internal sealed class ObservationCycleSelector : FSharpFunc<Observation, int> {
            internal static readonly ObservationCycleSelector ObservationCycleSelectorShared;

            static ObservationCycleSelector() {
                ObservationCycleSelectorShared = new ObservationCycleSelector();
            }

            public override int Invoke(Observation x) {
                return x.CycleValue;
            }
        }

        /// <summary>
        /// Builds an identity key for a raw row from the resolved work Id, the cycle (-1 when
        /// missing) and the tokenId, lotId and timeBucket texts (empty when missing). Because the
        /// work is resolved first, the same work written by Id or by qualified id gives equal keys.
        /// No other checks from ObservationRowParser are applied.
        /// </summary>
        internal sealed class ObservationRowKeyParser : FSharpFunc<JsonObject, Tuple<string, int, string, string, string>> {
            public ControlProjectIr ir;
            public bool dppEnabled;
            public FSharpMap<string, IrWork> works;

            internal ObservationRowKeyParser(ControlProjectIr ir, bool dppEnabled, FSharpMap<string, IrWork> works) {
                this.ir = ir;
                this.dppEnabled = dppEnabled;
                this.works = works;
            }

            public override Tuple<string, int, string, string, string> Invoke(JsonObject row) {
                IrWork work = ResolveWorkForRow(ir, dppEnabled, works, RH.getText(row, "workId", ""));
                return new Tuple<string, int, string, string, string>(work.Id, RH.getInt(row, "cycle", -1), RH.getText(row, "tokenId", ""), RH.getText(row, "lotId", ""), RH.getText(row, "timeBucket", ""));
            }
        }

        /// <summary>
        /// Serializes an Observation back to a JSON object with the keys workId, cycle, durationMs,
        /// faultCode and evidenceUri, in that order. These are the same names ObservationRowParser
        /// reads.
        /// </summary>
        internal sealed class ObservationToJsonFields : FSharpFunc<Observation, JsonNode> {
            internal static readonly ObservationToJsonFields ObservationToJsonFieldsShared;

            static ObservationToJsonFields() {
                ObservationToJsonFieldsShared = new ObservationToJsonFields();
            }

            public override JsonNode Invoke(Observation x) {
                JsonNodeOptions? jsonNodeOptions = default;
                return EC.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("workId", JsonValue.Create(x.WorkIdValue, jsonNodeOptions)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("cycle", JsonValue.Create(x.CycleValue, jsonNodeOptions)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("durationMs", JsonValue.Create(x.DurationValue, jsonNodeOptions)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("faultCode", JsonValue.Create(x.FaultCodeValue, jsonNodeOptions)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("evidenceUri", JsonValue.Create(x.EvidenceValue, jsonNodeOptions)), FSharpList<Tuple<string, JsonNode>>.Empty))))));
            }
        }

        /// <summary>
        /// Sort key for WorkIdToShadowRowBuilder, which puts a work's samples in ascending cycle
        /// order.
        /// </summary>
        internal sealed class ObservationCycleKey : FSharpFunc<Observation, int> {
            internal static readonly ObservationCycleKey ObservationCycleKeyShared;

            static ObservationCycleKey() {
                ObservationCycleKeyShared = new ObservationCycleKey();
            }

            public override int Invoke(Observation x) {
                return x.CycleValue;
            }
        }

        /// <summary>
        /// Selects the observations that belong to one work, comparing the stored work id to the
        /// work's Id exactly.
        /// </summary>
        internal sealed class ObservationWorkMatcher : FSharpFunc<Observation, bool> {
            public IrWork w;

            internal ObservationWorkMatcher(IrWork w) {
                this.w = w;
            }

            public override bool Invoke(Observation x) {
                return string.Equals(x.WorkIdValue, w.Id);
            }
        }

        /// <summary>
        /// Keeps only fault-free samples (fault code 0). These are the only ones that feed the
        /// percentiles, regression and forecast.
        /// </summary>
        internal sealed class ObservationFaultFreeFilter : FSharpFunc<Observation, bool> {
            internal static readonly ObservationFaultFreeFilter ObservationFaultFreeFilterShared;

            static ObservationFaultFreeFilter() {
                ObservationFaultFreeFilterShared = new ObservationFaultFreeFilter();
            }

            public override bool Invoke(Observation x) {
                return x.FaultCodeValue == 0;
            }
        }

        /// <summary>
        /// Builds the JSON summary row for one work from the shared observation list. The work's
        /// samples are picked by exact Id and sorted by cycle with a stable sort, so samples
        /// sharing a cycle keep their input order. They are then split into all and fault-free
        /// sets. Every row carries identity, nominal and watchdog durations, sample, valid and
        /// fault counts, and the report's evidenceClass. Statistics are added only when a
        /// fault-free sample exists.
        /// </summary>
        internal sealed class WorkIdToShadowRowBuilder : FSharpFunc<IrWork, JsonObject> {
            public ControlProjectIr ir;
            public double driftThreshold;
            public double preFault;
            public bool syntheticMode;
            public FSharpList<Observation> observations;
            public JsonObject report;

            internal WorkIdToShadowRowBuilder(ControlProjectIr ir, double driftThreshold, double preFault, bool syntheticMode, FSharpList<Observation> observations, JsonObject report) {
                this.ir = ir;
                this.driftThreshold = driftThreshold;
                this.preFault = preFault;
                this.syntheticMode = syntheticMode;
                this.observations = observations;
                this.report = report;
            }

            public override JsonObject Invoke(IrWork w) {
                // Sorting before filtering fault-free samples keeps valid in cycle order too,
                // which FillRowStatistics needs when it takes the last element as the latest
                // cycle.
                Observation[] array = ListModule.ToArray(ListModule.SortBy(ObservationCycleKey.ObservationCycleKeyShared, ListModule.Filter(new ObservationWorkMatcher(w), observations)));
                Observation[] valid = ArrayModule.Filter(ObservationFaultFreeFilter.ObservationFaultFreeFilterShared, array);
                JsonObject jsonObject = EC.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("workId", JsonValue.Create(w.Id)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("qualifiedId", JsonValue.Create(w.QualifiedId)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("nominalDurationMs", JsonValue.Create(w.DurationMs)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("watchdogMs", JsonValue.Create(Melronor.Codegen.CodegenEngine.getWorkWatchdogMs(w))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sampleCount", JsonValue.Create(array.Length)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("validSampleCount", JsonValue.Create(valid.Length)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("faultCount", JsonValue.Create(array.Length - valid.Length)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("evidenceClass", EC.clone(report["evidenceClass"])), FSharpList<Tuple<string, JsonNode>>.Empty)))))))));
                // With no fault-free samples, the row is NOT_RUN when the work had no samples at
                // all and FAULT_ONLY when every sample was faulted. The statistics fields are
                // written as explicit JSON nulls so the keys still appear. thresholdMs,
                // driftFraction, forecastStatus and calibrationStatus are not written in this
                // case.
                if (ArrayModule.IsEmpty(valid)) {
                    string status;
                    if (ArrayModule.IsEmpty(array)) {
                        status = "NOT_RUN";
                    } else {
                        status = "FAULT_ONLY";
                    }

                    JsonNodeOptions? jsonNodeOptions = default;
                    jsonObject["status"] = JsonValue.Create(status, jsonNodeOptions);
                    FSharpList<string> fields = FSharpList<string>.Cons("p50Ms", FSharpList<string>.Cons("p95Ms", FSharpList<string>.Cons("slopeMsPerCycle", FSharpList<string>.Cons("interceptMs", FSharpList<string>.Cons("rSquared", FSharpList<string>.Cons("remainingUsefulCycles", FSharpList<string>.Cons("calibratedDurationMs", FSharpList<string>.Empty)))))));
                    FSharpList<string> tail = fields.TailOrNull;
                    // The loop writes the current head and then advances. It stops once the
                    // remaining list's tail is null, after the last field, so all seven fields are
                    // set.
                    while (tail != null) {
                        string field = fields.HeadOrDefault;
                        jsonObject[field] = null;
                        fields = tail;
                        tail = fields.TailOrNull;
                    }

                    return jsonObject;
                }

                FillRowStatistics(ir, driftThreshold, preFault, syntheticMode, w, array, valid, jsonObject, null);
                return jsonObject;
            }
        }

        /// <summary>
        /// Upcasts a row object to JsonNode, so a list of rows can be mapped into a list of JSON
        /// nodes.
        /// </summary>
        internal sealed class JsonObjectAsNode : FSharpFunc<JsonObject, JsonNode> {
            internal static readonly JsonObjectAsNode JsonObjectAsNodeShared;

            static JsonObjectAsNode() {
                JsonObjectAsNodeShared = new JsonObjectAsNode();
            }

            public override JsonNode Invoke(JsonObject x) {
                return x;
            }
        }

        /// <summary>
        /// Flattens a work row into nine text cells: qualified id, status, samples / faults,
        /// nominal, p50 / p95, slope / intercept, R squared, remaining useful cycles and calibrated
        /// duration. Paired values are joined with " / " and null fields render as empty text. A
        /// NOT_RUN row therefore shows "0 / 0" for its counts and a bare " / " for p50 and p95.
        /// </summary>
        internal sealed class ShadowRowCsvCells : FSharpFunc<JsonObject, FSharpList<string>> {
            internal static readonly ShadowRowCsvCells ShadowRowCsvCellsShared;

            static ShadowRowCsvCells() {
                ShadowRowCsvCellsShared = new ShadowRowCsvCells();
            }

            public override FSharpList<string> Invoke(JsonObject row) {
                return FSharpList<string>.Cons(nodeText(row["qualifiedId"]), FSharpList<string>.Cons(nodeText(row["status"]), FSharpList<string>.Cons(nodeText(row["sampleCount"]) + " / " + nodeText(row["faultCount"]), FSharpList<string>.Cons(nodeText(row["nominalDurationMs"]), FSharpList<string>.Cons(nodeText(row["p50Ms"]) + " / " + nodeText(row["p95Ms"]), FSharpList<string>.Cons(nodeText(row["slopeMsPerCycle"]) + " / " + nodeText(row["interceptMs"]), FSharpList<string>.Cons(nodeText(row["rSquared"]), FSharpList<string>.Cons(nodeText(row["remainingUsefulCycles"]), FSharpList<string>.Cons(nodeText(row["calibratedDurationMs"]), FSharpList<string>.Empty)))))))));
            }
        }

        /// <summary>
        /// Last link of a four-int format chain: it forwards the final int and returns the
        /// formatted string.
        /// </summary>
        internal sealed class BoundIntFormatterAlt : FSharpFunc<int, string> {
            public FSharpFunc<int, string> WrappedFunction;

            internal BoundIntFormatterAlt(FSharpFunc<int, string> wrappedFunction) {
                this.WrappedFunction = wrappedFunction;
            }

            public override string Invoke(int arg40) {
                return WrappedFunction.Invoke(arg40);
            }
        }

        /// <summary>
        /// Third link of the four-int format chain: it consumes one int and returns a
        /// BoundIntFormatterAlt that waits for the last one.
        /// </summary>
        internal sealed class IntPairFormatterCurry : FSharpFunc<int, FSharpFunc<int, string>> {
            public FSharpFunc<int, FSharpFunc<int, string>> WrappedFunction;

            internal IntPairFormatterCurry(FSharpFunc<int, FSharpFunc<int, string>> wrappedFunction) {
                this.WrappedFunction = wrappedFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg30) {
                FSharpFunc<int, string> partial = WrappedFunction.Invoke(arg30);
                return new BoundIntFormatterAlt(partial);
            }
        }

        /// <summary>
        /// Second link of the four-int format chain: it consumes one int and returns an
        /// IntPairFormatterCurry for the remaining two.
        /// </summary>
        internal sealed class IntTripleFormatterCurry : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> WrappedFunction;

            internal IntTripleFormatterCurry(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> wrappedFunction) {
                this.WrappedFunction = wrappedFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg20) {
                FSharpFunc<int, FSharpFunc<int, string>> partial = WrappedFunction.Invoke(arg20);
                return new IntPairFormatterCurry(partial);
            }
        }

        /// <summary>
        /// Entry point of the four-int format chain. Each Invoke consumes one int and wraps the
        /// rest, so four successive calls produce the string.
        /// </summary>
        internal sealed class IntQuadFormatterCurry : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> WrappedFunction;

            internal IntQuadFormatterCurry(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> wrappedFunction) {
                this.WrappedFunction = wrappedFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg10) {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> partial = WrappedFunction.Invoke(arg10);
                return new IntTripleFormatterCurry(partial);
            }
        }

        /// <summary>
        /// Last link of a two-string format chain: it forwards the second string to the partly
        /// applied format function.
        /// </summary>
        internal sealed class BoundStringFormatter : FSharpFunc<string, string> {
            public FSharpFunc<string, string> WrappedFunction;

            internal BoundStringFormatter(FSharpFunc<string, string> wrappedFunction) {
                this.WrappedFunction = wrappedFunction;
            }

            public override string Invoke(string arg20) {
                return WrappedFunction.Invoke(arg20);
            }
        }

        /// <summary>
        /// Wraps a format function taking two strings. Supplying the first returns a
        /// BoundStringFormatter that waits for the second.
        /// </summary>
        internal sealed class StringFormatterCurry : FSharpFunc<string, FSharpFunc<string, string>> {
            public FSharpFunc<string, FSharpFunc<string, string>> WrappedFunction;

            internal StringFormatterCurry(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunction) {
                this.WrappedFunction = wrappedFunction;
            }

            public override FSharpFunc<string, string> Invoke(string arg10) {
                FSharpFunc<string, string> partial = WrappedFunction.Invoke(arg10);
                return new BoundStringFormatter(partial);
            }
        }

        internal sealed partial class CulpritRankHeaderCells : FSharpFunc<QualityDppCorrelation.CulpritWorkRank, FSharpList<string>> {
            /// <summary>
            /// Single shared instance, created once by the static constructor and reused for every
            /// rank.
            /// </summary>
            internal static readonly CulpritRankHeaderCells CulpritRankHeaderCellsShared;

            static CulpritRankHeaderCells() {
                CulpritRankHeaderCellsShared = new CulpritRankHeaderCells();
            }
        }

        /// <summary>
        /// Produces seven text cells for one traced passport: passport id, token, regime and
        /// conformity status, then three formatted values. Minimum soft-omega integrity is printed
        /// with "0.###" and RH.inv, so 0.87654 becomes 0.877 and 1.0 becomes 1. Hold reason codes
        /// are joined with ", ", and suspect work ids are joined the same way or replaced by an em
        /// dash when the list is empty.
        /// </summary>
        internal sealed class PassportSummaryCells : FSharpFunc<QualityDppCorrelation.TracedProductPassport, FSharpList<string>> {
            internal static readonly PassportSummaryCells PassportSummaryCellsShared;

            static PassportSummaryCells() {
                PassportSummaryCellsShared = new PassportSummaryCells();
            }

            public override FSharpList<string> Invoke(QualityDppCorrelation.TracedProductPassport p) {
                string passportId = p.PassportId;
                string tokenId = p.TokenId;
                string regime = p.Regime;
                string conformityStatus = p.ConformityStatus;
                double minSoftOmega = p.MinSoftOmegaIntegrity;
                string text = minSoftOmega.ToString("0.###", RH.inv);
                string value = string.Join(", ", p.HoldReasonCodes);
                string item = (p.SuspectWorkIds.TailOrNull == null) ? "—" : string.Join(", ", p.SuspectWorkIds);
                return FSharpList<string>.Cons(passportId, FSharpList<string>.Cons(tokenId, FSharpList<string>.Cons(regime, FSharpList<string>.Cons(conformityStatus, FSharpList<string>.Cons(text, FSharpList<string>.Cons(value, FSharpList<string>.Cons(item, FSharpList<string>.Empty)))))));
            }
        }

        /// <summary>
        /// Predicate that selects passports requiring a quality hold, read straight from
        /// QualityHoldRequired.
        /// </summary>
        internal sealed class PassportQualityHoldSelector : FSharpFunc<QualityDppCorrelation.TracedProductPassport, bool> {
            internal static readonly PassportQualityHoldSelector PassportQualityHoldSelectorShared;

            static PassportQualityHoldSelector() {
                PassportQualityHoldSelectorShared = new PassportQualityHoldSelector();
            }

            public override bool Invoke(QualityDppCorrelation.TracedProductPassport p) {
                return p.QualityHoldRequired;
            }
        }

        /// <summary>
        /// Chooser for Seq.choose: it returns Some for a JSON object and None for anything else,
        /// which is how ParseCulpritRows drops non-object array elements.
        /// </summary>
        internal sealed class JsonObjectOptionSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>> {
            internal static readonly JsonObjectOptionSelector JsonObjectOptionSelectorShared;

            static JsonObjectOptionSelector() {
                JsonObjectOptionSelectorShared = new JsonObjectOptionSelector();
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode node) {
                JsonObject jsonObject = node as JsonObject;
                if (jsonObject != null) {
                    return FSharpOption<JsonObject>.Some(jsonObject);
                }

                return null;
            }
        }

        /// <summary>
        /// Drops only the exact empty string. Whitespace-only text is kept, and so is null, since
        /// null is not equal to the empty string.
        /// </summary>
        internal sealed class NonEmptyStringFilter : FSharpFunc<string, bool> {
            internal static readonly NonEmptyStringFilter NonEmptyStringFilterShared;

            static NonEmptyStringFilter() {
                NonEmptyStringFilterShared = new NonEmptyStringFilter();
            }

            public override bool Invoke(string s) {
                return !string.Equals(s, "");
            }
        }

        /// <summary>
        /// Exposes nodeText as a function object so it can be passed to Seq.map, as in
        /// JoinHoldReasonCodes.
        /// </summary>
        internal sealed class JsonNodeTextSelector : FSharpFunc<JsonNode, string> {
            internal static readonly JsonNodeTextSelector JsonNodeTextSelectorShared;

            static JsonNodeTextSelector() {
                JsonNodeTextSelectorShared = new JsonNodeTextSelector();
            }

            public override string Invoke(JsonNode node) {
                return nodeText(node);
            }
        }

        /// <summary>
        /// Builds one ranking sheet row from a culprit object. Counts and scores go through
        /// numberCell, so absent or non-numeric values show as blanks. The work id and dominant
        /// entropy component use monospace text, and the recommended action uses plain text. The 16
        /// cells follow the header order given in BuildDppWorkbookSheets.
        /// </summary>
        internal sealed class CulpritRankRowCells : FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> {
            internal static readonly CulpritRankRowCells CulpritRankRowCellsShared;

            static CulpritRankRowCells() {
                CulpritRankRowCellsShared = new CulpritRankRowCells();
            }

            public override FSharpList<OoxmlWorkbookWriter.XlCell> Invoke(JsonObject r) {
                return FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["rank"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(r["workId"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(r["qualifiedWorkId"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["participatedProductCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["ngProductCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["spcWarnProductCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["okProductCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["regimeCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["meanSoftOmegaOk"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["meanSoftOmegaNg"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["stratifiedQualityNgImpactIndex"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["spcZScoreCorrelation"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["microStopCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(r["faultCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(r["dominantEntropyComponent"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(r["recommendedMaintenanceAction"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty))))))))))))))));
            }
        }

        /// <summary>
        /// Builds one genealogy row from a passport object. Containment is HOLD only when
        /// qualityHoldRequired serializes to exactly true; false, a missing value, JSON null or the
        /// string "true" all give RELEASE. Example: qualityHoldRequired true with conformityStatus
        /// NON_CONFORMING_NG shows HOLD in bad style and the conformity in bad style. The 13 cells
        /// follow the genealogy headers.
        /// </summary>
        internal sealed class PassportRowCells : FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> {
            internal static readonly PassportRowCells PassportRowCellsShared;

            static PassportRowCells() {
                PassportRowCellsShared = new PassportRowCells();
            }

            public override FSharpList<OoxmlWorkbookWriter.XlCell> Invoke(JsonObject p) {
                string conformity = nodeText(p["conformityStatus"]);
                string containment = (p["qualityHoldRequired"] != null && string.Equals(p["qualityHoldRequired"].ToJsonString(null), "true")) ? "HOLD" : "RELEASE";
                return FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(p["passportId"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(p["tokenId"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(p["joinMode"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(p["regime"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(p["lotId"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(p["carrierId"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(conformity, ConformityStatusStyle(conformity)), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(containment, (!string.Equals(containment, "HOLD")) ? OoxmlWorkbookWriter.XlStyle.StatusGood : OoxmlWorkbookWriter.XlStyle.StatusBad), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(JoinHoldReasonCodes(p["holdReasonCodes"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(p["minSoftOmegaIntegrity"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(p["stepCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(p["inspectionCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(p["childComponentCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty)))))))))))));
            }
        }

        /// <summary>
        /// Same object-only chooser as JsonObjectOptionSelector, used by ParseReportRows.
        /// </summary>
        internal sealed class JsonObjectOptionSelectorAlt : FSharpFunc<JsonNode, FSharpOption<JsonObject>> {
            internal static readonly JsonObjectOptionSelectorAlt JsonObjectOptionSelectorAltShared;

            static JsonObjectOptionSelectorAlt() {
                JsonObjectOptionSelectorAltShared = new JsonObjectOptionSelectorAlt();
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode node) {
                JsonObject jsonObject = node as JsonObject;
                if (jsonObject != null) {
                    return FSharpOption<JsonObject>.Some(jsonObject);
                }

                return null;
            }
        }

        /// <summary>
        /// Builds one Work Summary row of 20 cells in shadowWorkbook's header order. The status is
        /// coloured through statusStyle. Numbers go through numberCell, so the null statistics of
        /// NOT_RUN and FAULT_ONLY rows appear as blank cells.
        /// </summary>
        internal sealed class WorkSummaryRowCells : FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> {
            internal static readonly WorkSummaryRowCells WorkSummaryRowCellsShared;

            static WorkSummaryRowCells() {
                WorkSummaryRowCellsShared = new WorkSummaryRowCells();
            }

            public override FSharpList<OoxmlWorkbookWriter.XlCell> Invoke(JsonObject w) {
                return FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["workId"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["qualifiedId"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["status"]), statusStyle(nodeText(w["status"]))), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["nominalDurationMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["watchdogMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["sampleCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["validSampleCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["faultCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["p50Ms"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["p95Ms"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["slopeMsPerCycle"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["interceptMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["rSquared"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["thresholdMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["driftFraction"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["remainingUsefulCycles"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["forecastStatus"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["calibratedDurationMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["calibrationStatus"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["evidenceClass"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty))))))))))))))))))));
            }
        }

        /// <summary>
        /// Builds one Raw Observations row: work id in monospace, then cycle, duration and fault
        /// code as numbers, then the evidence URI as plain text.
        /// </summary>
        internal sealed class RawObservationRowCells : FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> {
            internal static readonly RawObservationRowCells RawObservationRowCellsShared;

            static RawObservationRowCells() {
                RawObservationRowCellsShared = new RawObservationRowCells();
            }

            public override FSharpList<OoxmlWorkbookWriter.XlCell> Invoke(JsonObject o) {
                return FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(o["workId"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(o["cycle"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(o["durationMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(o["faultCode"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(o["evidenceUri"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty)))));
            }
        }

        /// <summary>
        /// Same object-only chooser again, used by ParseReportRowsForIr.
        /// </summary>
        internal sealed class JsonObjectOptionSelectorThird : FSharpFunc<JsonNode, FSharpOption<JsonObject>> {
            internal static readonly JsonObjectOptionSelectorThird JsonObjectOptionSelectorThirdShared;

            static JsonObjectOptionSelectorThird() {
                JsonObjectOptionSelectorThirdShared = new JsonObjectOptionSelectorThird();
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode node) {
                JsonObject jsonObject = node as JsonObject;
                if (jsonObject != null) {
                    return FSharpOption<JsonObject>.Some(jsonObject);
                }

                return null;
            }
        }

        /// <summary>
        /// Pairs a work with its Id for the Id-keyed map that shadowWorkbookForIr builds.
        /// </summary>
        internal sealed class WorkToIdPairSecond : FSharpFunc<IrWork, Tuple<string, IrWork>> {
            internal static readonly WorkToIdPairSecond WorkToIdPairSecondShared;

            static WorkToIdPairSecond() {
                WorkToIdPairSecondShared = new WorkToIdPairSecond();
            }

            public override Tuple<string, IrWork> Invoke(IrWork w) {
                return new Tuple<string, IrWork>(w.Id, w);
            }
        }

        /// <summary>
        /// Pairs a work Id with its total float from the analysis rows, producing the
        /// float-per-work map that WorkCpmRowCells looks up.
        /// </summary>
        internal sealed class SharedCpmRowToFloatPair : FSharpFunc<SharedCpmRow, Tuple<string, double>> {
            internal static readonly SharedCpmRowToFloatPair SharedCpmRowToFloatPairShared;

            static SharedCpmRowToFloatPair() {
                SharedCpmRowToFloatPairShared = new SharedCpmRowToFloatPair();
            }

            public override Tuple<string, double> Invoke(SharedCpmRow r) {
                return new Tuple<string, double>(r.WorkId, r.TotalFloatMs);
            }
        }

        /// <summary>
        /// Builds one row of 25 cells for the IR-aware Work Summary, matching shadowWorkbookForIr's
        /// headers. It adds mode, critical-path flag, total float, scan-rounded p95 and watchdog
        /// margin to the plain summary columns. The work is found by the row's workId text. When it
        /// is not found, mode falls back to PRODUCTION and the float cell depends only on the float
        /// map.
        /// </summary>
        internal sealed class WorkCpmRowCells : FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> {
            public ControlProjectIr ir;
            public FSharpMap<string, IrWork> workById;
            public FSharpSet<string> critSet;
            public FSharpMap<string, double> floatByWork;
            public double scanMs;

            internal WorkCpmRowCells(ControlProjectIr ir, FSharpMap<string, IrWork> workById, FSharpSet<string> critSet, FSharpMap<string, double> floatByWork, double scanMs) {
                this.ir = ir;
                this.workById = workById;
                this.critSet = critSet;
                this.floatByWork = floatByWork;
                this.scanMs = scanMs;
            }

            public override FSharpList<OoxmlWorkbookWriter.XlCell> Invoke(JsonObject w) {
                string workId = nodeText(w["workId"]);
                FSharpOption<IrWork> work = MapModule.TryFind(workId, workById);
                string mode;
                // Mode, first match wins. Works marked IsOriginWork are ORIGIN_HOMING. Next, in a
                // ds2/v2 project with a non-empty ActiveSystems list, a work whose SystemName is
                // not listed is PASSIVE_DEVICE. Everything else is PRODUCTION, including a workId
                // not found in the project.
                if (work != null && work.Value.IsOriginWork) {
                    mode = "ORIGIN_HOMING";
                } else if (work != null && string.Equals(ir.LanguageVersion, "ds2/v2") && ir.ActiveSystems.TailOrNull != null && !ContainsStringInList(work.Value.SystemName, work.Value.SystemName, ir.ActiveSystems)) {
                    mode = "PASSIVE_DEVICE";
                } else {
                    mode = "PRODUCTION";
                }

                // Critical works are labelled with w_crit=1 in the warning style. A work absent
                // from the set, or every work when the analysis failed, is NON_CRITICAL in plain
                // text.
                bool critical = SetModule.Contains(workId, critSet);
                string critLabel = critical ? "CRITICAL (w_crit=1)" : "NON_CRITICAL";
                OoxmlWorkbookWriter.XlStyle critStyle = critical ? OoxmlWorkbookWriter.XlStyle.StatusWarn : OoxmlWorkbookWriter.XlStyle.BodyText;
                OoxmlWorkbookWriter.XlCell critCell = OoxmlWorkbookWriter.XlCell.NewStr(critLabel, critStyle);
                // Total float is shown to two decimals. The cell is blank when the analysis failed
                // or had no row for this work.
                FSharpOption<double> totalFloat = MapModule.TryFind(workId, floatByWork);
                OoxmlWorkbookWriter.XlCell floatCell = (totalFloat == null) ? OoxmlWorkbookWriter.XlCell.NewBlank(OoxmlWorkbookWriter.XlStyle.BodyText) : OoxmlWorkbookWriter.XlCell.NewNum(totalFloat.Value, OoxmlWorkbookWriter.XlStyle.BodyDecimal2);
                FSharpOption<double> p95 = ParseOptionalDouble(w["p95Ms"]);
                // Scan-rounded p95: p95 rounded up to a whole number of scans. For example, 23 ms
                // with a 10 ms scan gives 30 ms. The cell is blank when p95 is missing, such as
                // for a NOT_RUN work.
                OoxmlWorkbookWriter.XlCell roundedP95Cell = (p95 == null) ? OoxmlWorkbookWriter.XlCell.NewBlank(OoxmlWorkbookWriter.XlStyle.BodyText) : OoxmlWorkbookWriter.XlCell.NewNum(Math.Ceiling(p95.Value / scanMs) * scanMs, OoxmlWorkbookWriter.XlStyle.BodyDecimal2);
                FSharpOption<double> watchdog = ParseOptionalDouble(w["watchdogMs"]);
                // Watchdog margin as a multiple of p95; for example, a 200 ms watchdog and a 25 ms
                // p95 give 8.0. The cell is blank when either value is missing or p95 is not
                // positive, which avoids a division by zero.
                OoxmlWorkbookWriter.XlCell marginCell = (p95 != null && watchdog != null && p95.Value > 0) ? OoxmlWorkbookWriter.XlCell.NewNum(watchdog.Value / p95.Value, OoxmlWorkbookWriter.XlStyle.BodyDecimal2) : OoxmlWorkbookWriter.XlCell.NewBlank(OoxmlWorkbookWriter.XlStyle.BodyText);
                return FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(workId, OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["qualifiedId"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(mode, OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(critCell, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(floatCell, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["status"]), statusStyle(nodeText(w["status"]))), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["nominalDurationMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["watchdogMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["sampleCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["validSampleCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["faultCount"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["p50Ms"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["p95Ms"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(roundedP95Cell, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(marginCell, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["slopeMsPerCycle"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["interceptMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["rSquared"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["thresholdMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["driftFraction"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["remainingUsefulCycles"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["forecastStatus"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(w["calibratedDurationMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["calibrationStatus"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(w["evidenceClass"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty)))))))))))))))))))))))));
            }
        }

        /// <summary>
        /// Same five raw-observation cells as RawObservationRowCells, used by the IR-aware
        /// workbook.
        /// </summary>
        internal sealed class RawObservationRowCellsAlt : FSharpFunc<JsonObject, FSharpList<OoxmlWorkbookWriter.XlCell>> {
            internal static readonly RawObservationRowCellsAlt RawObservationRowCellsAltShared;

            static RawObservationRowCellsAlt() {
                RawObservationRowCellsAltShared = new RawObservationRowCellsAlt();
            }

            public override FSharpList<OoxmlWorkbookWriter.XlCell> Invoke(JsonObject o) {
                return FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(o["workId"]), OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(o["cycle"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(o["durationMs"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(numberCell(o["faultCode"]), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(nodeText(o["evidenceUri"]), OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty)))));
            }
        }
    }
}
