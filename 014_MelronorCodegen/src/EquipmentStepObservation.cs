/*
 * Holds one equipment step observation as an F# record type exposed to C#: work and cycle
 * identifiers, optional correlation keys (token, carrier, lot, time bucket), a regime label,
 * millisecond timings, chatter and retry counters, a fault code and an evidence URI. The
 * constructor stores each argument in an internal field, and the get-only properties return those
 * fields unchanged. Ordering and equality check workId, qualifiedWorkId and cycle inline and pass
 * every remaining field to helper methods on the enclosing QualityDppCorrelation class. When
 * fields are added or reordered, the inline checks and those helpers must be changed together.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation
{
    /// <summary>
    /// The RecordType mapping makes F# reflection and %A formatting treat this class as a record
    /// whose fields follow the constructor's parameter order.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class EquipmentStepObservation : System.IEquatable<EquipmentStepObservation>, System.Collections.IStructuralEquatable, System.IComparable<EquipmentStepObservation>, System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Fields are internal and not readonly, so code in this assembly can reassign them after
        /// construction; other assemblies can only read them through the properties.
        /// </summary>
        internal string workId;
        internal string qualifiedWorkId;
        internal int cycle;
        /// <summary>
        /// In FSharpOption, None is represented by null, so callers must test IsSome or check for
        /// null before reading Value.
        /// </summary>
        internal FSharpOption<string> tokenIdOpt;
        internal FSharpOption<string> carrierIdOpt;
        internal FSharpOption<string> lotIdOpt;
        internal FSharpOption<string> timeBucketOpt;
        internal string regime;
        internal double durationMs;
        internal FSharpOption<double> offDelayMsOpt;
        internal FSharpOption<double> moveMsOpt;
        internal FSharpOption<double> sensorSkewMsOpt;
        internal int chatterCount;
        internal bool microStopRetry;
        internal int faultCode;
        internal string evidenceUri;

        public string WorkId { get { return workId; } }

        public string QualifiedWorkId { get { return qualifiedWorkId; } }

        public int Cycle { get { return cycle; } }

        public FSharpOption<string> TokenIdOpt { get { return tokenIdOpt; } }

        public FSharpOption<string> CarrierIdOpt { get { return carrierIdOpt; } }

        public FSharpOption<string> LotIdOpt { get { return lotIdOpt; } }

        public FSharpOption<string> TimeBucketOpt { get { return timeBucketOpt; } }

        public string Regime { get { return regime; } }

        public double DurationMs { get { return durationMs; } }

        public FSharpOption<double> OffDelayMsOpt { get { return offDelayMsOpt; } }

        public FSharpOption<double> MoveMsOpt { get { return moveMsOpt; } }

        public FSharpOption<double> SensorSkewMsOpt { get { return sensorSkewMsOpt; } }

        public int ChatterCount { get { return chatterCount; } }

        public bool MicroStopRetry { get { return microStopRetry; } }

        public int FaultCode { get { return faultCode; } }

        public string EvidenceUri { get { return evidenceUri; } }

        /// <summary>
        /// Stores every argument as given without validation: null strings, NaN or negative
        /// durations and null options are all accepted.
        /// </summary>
        public EquipmentStepObservation(string workId, string qualifiedWorkId, int cycle, FSharpOption<string> tokenIdOpt, FSharpOption<string> carrierIdOpt, FSharpOption<string> lotIdOpt, FSharpOption<string> timeBucketOpt, string regime, double durationMs, FSharpOption<double> offDelayMsOpt, FSharpOption<double> moveMsOpt, FSharpOption<double> sensorSkewMsOpt, int chatterCount, bool microStopRetry, int faultCode, string evidenceUri) {
            this.workId = workId;
            this.qualifiedWorkId = qualifiedWorkId;
            this.cycle = cycle;
            this.tokenIdOpt = tokenIdOpt;
            this.carrierIdOpt = carrierIdOpt;
            this.lotIdOpt = lotIdOpt;
            this.timeBucketOpt = timeBucketOpt;
            this.regime = regime;
            this.durationMs = durationMs;
            this.offDelayMsOpt = offDelayMsOpt;
            this.moveMsOpt = moveMsOpt;
            this.sensorSkewMsOpt = sensorSkewMsOpt;
            this.chatterCount = chatterCount;
            this.microStopRetry = microStopRetry;
            this.faultCode = faultCode;
            this.evidenceUri = evidenceUri;
        }

        public override string ToString() {
            // %+A is F# structured formatting, so the result lists the record's field names and
            // values.
            var format = new PrintfFormat<FSharpFunc<EquipmentStepObservation, string>, Unit, string, string, EquipmentStepObservation> ("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EquipmentStepObservation, string>> (format).Invoke (this);
        }

        public int CompareTo(EquipmentStepObservation obj) {
            // Passes a null final argument to the shared comparison helper, while the comparer
            // overload below walks the key fields inline.
            return QualityDppCorrelation.CompareObservations (this, obj, null);
        }

        public int CompareTo(System.Object obj) {
            // A non-null argument of another type makes this cast throw InvalidCastException, and
            // a null argument reaches the typed overload.
            return CompareTo ((EquipmentStepObservation) obj);
        }

        public int CompareTo(System.Object obj, System.Collections.IComparer comp) {
            var other = (EquipmentStepObservation) obj;
            // A non-null instance always sorts after null.
            if (other == null)
                return 1;
            // The ordinal comparison uses UTF-16 code units and ignores culture. For example, "A1"
            // against "B1" returns a negative value at the first character, and no later key is
            // examined.
            int result = string.CompareOrdinal (workId, other.workId);
            if (result != 0)
                return result;
            result = string.CompareOrdinal (qualifiedWorkId, other.qualifiedWorkId);
            if (result != 0)
                return result;
            // Cycle is compared only when both ids tie; cycle 3 against cycle 5 gives a negative
            // result.
            result = cycle.CompareTo (other.cycle);
            if (result != 0)
                return result;
            // Every field after cycle is ordered by the helper, using the caller's comparer.
            return QualityDppCorrelation.CompareObservationRest (comp, this, other, null);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            // The caller's comparer is passed to the hash helper, the same comparer the
            // comparer-based Equals hands to its own helper.
            return QualityDppCorrelation.HashObservation (comp, this, null);
        }

        public override int GetHashCode() {
            // Calls the comparer overload with F#'s default generic equality comparer, so both
            // hash paths go through HashObservation.
            return GetHashCode (LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(EquipmentStepObservation obj, System.Collections.IEqualityComparer comp) {
            // Null is never equal, and the && chain stops at the first field that differs.
            if (obj == null)
                return false;
            // Option keys are compared through the supplied comparer, and regime and the fields
            // after it are left to the helper, which receives the same comparer.
            return string.Equals (workId, obj.workId)
                && string.Equals (qualifiedWorkId, obj.qualifiedWorkId)
                && cycle == obj.cycle
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>> (comp, tokenIdOpt, obj.tokenIdOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>> (comp, carrierIdOpt, obj.carrierIdOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>> (comp, lotIdOpt, obj.lotIdOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>> (comp, timeBucketOpt, obj.timeBucketOpt)
                && QualityDppCorrelation.EqualsObservationRestWithComparer (this, obj, comp, null);
        }

        public bool Equals(System.Object obj, System.Collections.IEqualityComparer comp) {
            if (obj is EquipmentStepObservation other)
                return Equals (other, comp);
            else
                return false;
        }

        public bool Equals(EquipmentStepObservation obj) {
            if (obj == null)
                return false;
            // ER (equivalence relation) semantics treat NaN as equal to NaN, so equality is
            // reflexive. Unlike the comparer overload, this one checks regime inline before
            // calling the helper.
            return string.Equals (workId, obj.workId)
                && string.Equals (qualifiedWorkId, obj.qualifiedWorkId)
                && cycle == obj.cycle
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>> (tokenIdOpt, obj.tokenIdOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>> (carrierIdOpt, obj.carrierIdOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>> (lotIdOpt, obj.lotIdOpt)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>> (timeBucketOpt, obj.timeBucketOpt)
                && string.Equals (regime, obj.regime)
                && QualityDppCorrelation.EqualsObservationRest (this, obj, null);
        }

        public override bool Equals(System.Object obj) {
            // Any object that is not an EquipmentStepObservation, including null, is unequal.
            if (obj is EquipmentStepObservation)
                return Equals ((EquipmentStepObservation) obj);
            else
                return false;

        }

    }
}
