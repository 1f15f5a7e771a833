/*
 * Holds one quality inspection outcome: an inspection id and optional correlation keys (cycle,
 * token, carrier, lot, time bucket), plus regime, characteristic, inspection stage and verdict
 * strings. It also carries optional measured, target and specification-limit values, optional SPC
 * z-score and Cpk figures, a rule-violation label, a defect code and an evidence URI. Internal
 * fields hold the data, and get-only properties expose it without changing it.
 */
using System;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation
{
    [Serializable]
    public sealed partial class QualitySpcOutcome : System.IEquatable<QualitySpcOutcome>, System.Collections.IStructuralEquatable, System.IComparable<QualitySpcOutcome>, System.IComparable, System.Collections.IStructuralComparable
    {
        internal string inspectionId;
        /// <summary>
        /// Unlike cycle on an equipment step observation, cycle here is optional, so an outcome can
        /// have no cycle at all; None is stored as null.
        /// </summary>
        internal FSharpOption<int> cycleOpt;
        internal FSharpOption<string> tokenIdOpt;
        internal FSharpOption<string> carrierIdOpt;
        internal FSharpOption<string> lotIdOpt;
        internal FSharpOption<string> timeBucketOpt;
        internal string regime;
        internal string characteristicName;
        internal string inspectionStage;
        internal string verdict;
        /// <summary>
        /// Measured value, target and both specification limits are each optional and independent,
        /// so any combination may be absent. Nothing in this class checks that the lower limit is
        /// below the upper one or that the measurement falls between them.
        /// </summary>
        internal FSharpOption<double> measuredValueOpt;
        internal FSharpOption<double> targetValueOpt;
        internal FSharpOption<double> lowerSpecLimitOpt;
        internal FSharpOption<double> upperSpecLimitOpt;
        /// <summary>
        /// The SPC figures are stored as given, and no statistics are computed in this class.
        /// </summary>
        internal FSharpOption<double> spcZScoreOpt;
        internal FSharpOption<double> spcCpkOpt;
        /// <summary>
        /// The rule violation, defect code and evidence URI are plain strings rather than options,
        /// so None cannot mark them as absent.
        /// </summary>
        internal string spcRuleViolation;
        internal string defectCode;
        internal string evidenceUri;

        public string InspectionId { get { return inspectionId; } }

        public FSharpOption<int> CycleOpt { get { return cycleOpt; } }

        public FSharpOption<string> TokenIdOpt { get { return tokenIdOpt; } }

        public FSharpOption<string> CarrierIdOpt { get { return carrierIdOpt; } }

        public FSharpOption<string> LotIdOpt { get { return lotIdOpt; } }

        public FSharpOption<string> TimeBucketOpt { get { return timeBucketOpt; } }

        public string Regime { get { return regime; } }

        public string CharacteristicName { get { return characteristicName; } }

        public string InspectionStage { get { return inspectionStage; } }

        public string Verdict { get { return verdict; } }

        public FSharpOption<double> MeasuredValueOpt { get { return measuredValueOpt; } }

        public FSharpOption<double> TargetValueOpt { get { return targetValueOpt; } }

        public FSharpOption<double> LowerSpecLimitOpt { get { return lowerSpecLimitOpt; } }

        public FSharpOption<double> UpperSpecLimitOpt { get { return upperSpecLimitOpt; } }

        public FSharpOption<double> SpcZScoreOpt { get { return spcZScoreOpt; } }

        public FSharpOption<double> SpcCpkOpt { get { return spcCpkOpt; } }

        public string SpcRuleViolation { get { return spcRuleViolation; } }
    }
}
