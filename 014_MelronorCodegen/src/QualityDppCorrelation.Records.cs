using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    /// <summary>
    /// Structural comparison, equality and hashing of the correlation records, field by field in
    /// declaration order (the F# record semantics their interface members call into).
    /// </summary>
    public static partial class QualityDppCorrelation
    {
        internal static int CompareFieldArrays(IComparer comp, object[] a, object[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, a[i], b[i]);
                if (c != 0)
                {
                    return c;
                }
            }
            return 0;
        }

        /// <summary>Without a comparer, NaN equals NaN (F# ER equality), as record Equals(obj) does.</summary>
        internal static bool EqualFieldArrays(IEqualityComparer comp, object[] a, object[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                bool eq = comp == null
                    ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(a[i], b[i])
                    : LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, a[i], b[i]);
                if (!eq)
                {
                    return false;
                }
            }
            return true;
        }

        internal static int HashFieldArray(IEqualityComparer comp, object[] a)
        {
            int h = 0;
            for (int i = a.Length - 1; i >= 0; i--)
            {
                h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, a[i]) + (h << 6) + (h >> 2));
            }
            return h;
        }

        internal static object[] ObservationFields(EquipmentStepObservation o) => new object[] { o.workId, o.qualifiedWorkId, o.cycle, o.tokenIdOpt, o.carrierIdOpt, o.lotIdOpt, o.timeBucketOpt, o.regime, o.durationMs, o.offDelayMsOpt, o.moveMsOpt, o.sensorSkewMsOpt, o.chatterCount, o.microStopRetry, o.faultCode, o.evidenceUri };

        internal static object[] OutcomeFields(QualitySpcOutcome o) => new object[] { o.inspectionId, o.cycleOpt, o.tokenIdOpt, o.carrierIdOpt, o.lotIdOpt, o.timeBucketOpt, o.regime, o.characteristicName, o.inspectionStage, o.verdict, o.measuredValueOpt, o.targetValueOpt, o.lowerSpecLimitOpt, o.upperSpecLimitOpt, o.spcZScoreOpt, o.spcCpkOpt, o.spcRuleViolation, o.defectCode, o.evidenceUri };

        internal static object[] StepFields(EvaluatedGenealogyStep s) => new object[] { s.StepOrder2, s.WorkId2, s.QualifiedWorkId2, s.CycleIndex2, s.RvelteriaModeValue, s.NominalDurationMs2, s.WatchdogMs2, s.ObservedDurationMs2, s.OffDelayMsOpt2, s.MoveDurationMsOpt2, s.SensorSkewMsOpt2, s.ChatterCount2, s.EntropyOff2, s.EntropyMove2, s.EntropySkew2, s.EntropyMicro2, s.TotalSoftEntropy2, s.SoftOmegaIntegrity2, s.DominantComponent2, s.MicroStopRetry2, s.FaultCode2, s.StepSuspectHold2, s.StepHoldReasonValue, s.EvidenceUriValue };

        internal static object[] RankFields(CulpritWorkRank r) => new object[] { r.RankNumber, r.WorkKey, r.QualifiedWorkKey, r.ParticipatedProductTotal, r.NgProductTotal, r.OkProductTotal, r.SpcWarnProductTotal, r.RegimeTotal, r.OkSoftOmegaMean, r.NgSoftOmegaMean, r.StratifiedNgImpact, r.SpcZScoreCorrelation, r.MicroStopTotal, r.FaultTotal, r.DominantEntropyName, r.MaintenanceActionText };

        internal static object[] PassportFields(TracedProductPassport p) => new object[] { p.productKeyValue, p.passportIdValue, p.joinModeValue, p.tokenIdValue, p.regimeValue, p.lotIdValue, p.carrierIdValue, p.timeBucketValue, p.cycleIndexValue, p.conformityStatusValue, p.qualityHoldFlag, p.holdReasonList, p.minOmegaValue, p.suspectWorkList, p.stepList, p.inspectionList, p.childComponentList };

        // EquipmentStepObservation
        internal static int CompareObservations(EquipmentStepObservation @this, EquipmentStepObservation obj, Unit unitVar) =>
            obj == null ? 1 : CompareFieldArrays(LanguagePrimitives.GenericComparer, ObservationFields(@this), ObservationFields(obj));
        internal static int CompareObservationRest(IComparer comp, EquipmentStepObservation @this, EquipmentStepObservation obj, Unit unitVar) =>
            CompareFieldArrays(comp, ObservationFields(@this), ObservationFields(obj));
        internal static int HashObservation(IEqualityComparer comp, EquipmentStepObservation @this, Unit unitVar) => HashFieldArray(comp, ObservationFields(@this));
        internal static bool EqualsObservationRestWithComparer(EquipmentStepObservation @this, EquipmentStepObservation obj, IEqualityComparer comp, Unit unitVar) =>
            EqualFieldArrays(comp, ObservationFields(@this), ObservationFields(obj));
        internal static bool EqualsObservationRest(EquipmentStepObservation @this, EquipmentStepObservation obj, Unit unitVar) =>
            EqualFieldArrays(null, ObservationFields(@this), ObservationFields(obj));

        // QualitySpcOutcome (num is the inspectionId comparison, already known not negative)
        internal static int CompareOutcomeRest(QualitySpcOutcome @this, QualitySpcOutcome obj, int num, Unit unitVar) =>
            num != 0 ? num : CompareFieldArrays(LanguagePrimitives.GenericComparer, OutcomeFields(@this), OutcomeFields(obj));
        internal static int CompareOutcomeRestWithComparer(IComparer comp, QualitySpcOutcome @this, QualitySpcOutcome obj, int num, Unit unitVar) =>
            num != 0 ? num : CompareFieldArrays(comp, OutcomeFields(@this), OutcomeFields(obj));
        internal static int HashOutcome(IEqualityComparer comp, QualitySpcOutcome @this, Unit unitVar) => HashFieldArray(comp, OutcomeFields(@this));
        internal static bool EqualsOutcomeRestWithComparer(QualitySpcOutcome @this, QualitySpcOutcome obj, IEqualityComparer comp, Unit unitVar) =>
            EqualFieldArrays(comp, OutcomeFields(@this), OutcomeFields(obj));
        internal static bool SpcEqualsDirect(QualitySpcOutcome @this, QualitySpcOutcome obj, Unit unitVar) =>
            EqualFieldArrays(null, OutcomeFields(@this), OutcomeFields(obj));

        // EvaluatedGenealogyStep
        internal static int CompareGenealogyStepRest(EvaluatedGenealogyStep @this, EvaluatedGenealogyStep obj, int num, Unit unitVar) =>
            num != 0 ? num : CompareFieldArrays(LanguagePrimitives.GenericComparer, StepFields(@this), StepFields(obj));
        internal static int CompareGenealogyStepRestWithComparer(IComparer comp, EvaluatedGenealogyStep @this, EvaluatedGenealogyStep obj, int num, Unit unitVar) =>
            num != 0 ? num : CompareFieldArrays(comp, StepFields(@this), StepFields(obj));
        internal static bool EqualsGenealogyStepRestWithComparer(EvaluatedGenealogyStep @this, EvaluatedGenealogyStep obj, IEqualityComparer comp, Unit unitVar) =>
            EqualFieldArrays(comp, StepFields(@this), StepFields(obj));
        internal static bool EqualsGenealogyStepRest(EvaluatedGenealogyStep @this, EvaluatedGenealogyStep obj, Unit unitVar) =>
            EqualFieldArrays(null, StepFields(@this), StepFields(obj));

        // CulpritWorkRank
        internal static int CompareCulpritRankRest(CulpritWorkRank @this, CulpritWorkRank obj, Unit unitVar) =>
            CompareFieldArrays(LanguagePrimitives.GenericComparer, RankFields(@this), RankFields(obj));
        internal static int CompareCulpritRankRestWithComparer(IComparer comp, CulpritWorkRank @this, CulpritWorkRank obj, Unit unitVar) =>
            CompareFieldArrays(comp, RankFields(@this), RankFields(obj));
        internal static int HashCulpritRankWithComparer(IEqualityComparer comp, CulpritWorkRank @this, Unit unitVar) => HashFieldArray(comp, RankFields(@this));
        internal static bool EqualsCulpritRankRestWithComparer(CulpritWorkRank @this, CulpritWorkRank obj, IEqualityComparer comp, Unit unitVar) =>
            EqualFieldArrays(comp, RankFields(@this), RankFields(obj));
        internal static bool CulpritWorkRankFieldsEqual(CulpritWorkRank @this, CulpritWorkRank obj, Unit unitVar) =>
            EqualFieldArrays(null, RankFields(@this), RankFields(obj));
        internal static int CompareCulpritWorkRankTotals(CulpritWorkRank @this, CulpritWorkRank obj, Unit unitVar) =>
            CompareFieldArrays(LanguagePrimitives.GenericComparer, RankFields(@this), RankFields(obj));
        internal static int CompareCulpritWorkRanksFromWith(IComparer comp, CulpritWorkRank @this, CulpritWorkRank obj, int num, Unit unitVar) =>
            num != 0 ? num : CompareFieldArrays(comp, RankFields(@this), RankFields(obj));

        // TracedProductPassport
        internal static int ComparePassportTail(TracedProductPassport @this, TracedProductPassport obj, int num, Unit unitVar) =>
            num != 0 ? num : CompareFieldArrays(LanguagePrimitives.GenericComparer, PassportFields(@this), PassportFields(obj));
        internal static int ComparePassportTailWith(IComparer comp, TracedProductPassport @this, TracedProductPassport obj, Unit unitVar) =>
            CompareFieldArrays(comp, PassportFields(@this), PassportFields(obj));
        internal static bool PassportTailEqualsWith(TracedProductPassport @this, TracedProductPassport obj, IEqualityComparer comp, Unit unitVar) =>
            EqualFieldArrays(comp, PassportFields(@this), PassportFields(obj));
        internal static bool PassportTailEquals(TracedProductPassport @this, TracedProductPassport obj, Unit unitVar) =>
            EqualFieldArrays(null, PassportFields(@this), PassportFields(obj));
        internal static int CompareTracedPassportDetails(TracedProductPassport @this, TracedProductPassport obj, Unit unitVar) =>
            CompareFieldArrays(LanguagePrimitives.GenericComparer, PassportFields(@this), PassportFields(obj));
        internal static int CompareTracedPassportDetailsWith(IComparer comp, TracedProductPassport @this, TracedProductPassport obj, int num, Unit unitVar) =>
            num != 0 ? num : CompareFieldArrays(comp, PassportFields(@this), PassportFields(obj));

        // QualityRuleConfig: Description and the limits are ordered by CompareRuleOrdering, the
        // spec limit and sigma here, the rest by CompareRules.
        internal static int CompareRuleOrderingRest(QualityRuleConfig @this, QualityRuleConfig obj, int num, Unit unitVar)
        {
            if (num != 0)
            {
                return num;
            }
            int c = CompareFieldArrays(LanguagePrimitives.GenericComparer, new object[] { @this.upperSpecLimit, @this.sigma }, new object[] { obj.upperSpecLimit, obj.sigma });
            return c != 0 ? c : CompareRules(@this, obj, null);
        }

        internal static int CompareRuleOrderingRestWithComparer(IComparer comp, QualityRuleConfig @this, QualityRuleConfig obj, int num, Unit unitVar)
        {
            if (num != 0)
            {
                return num;
            }
            int c = CompareFieldArrays(comp, new object[] { @this.upperSpecLimit, @this.sigma }, new object[] { obj.upperSpecLimit, obj.sigma });
            return c != 0 ? c : CompareRulesWithComparer(comp, @this, obj, null);
        }

        internal sealed partial class QualityRuleConfig
        {
            public int CompareTo(QualityRuleConfig obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int c = this.Work.CompareTo(obj.Work);
                if (c != 0)
                {
                    return c;
                }
                c = string.CompareOrdinal(this.Key, obj.Key);
                return c != 0 ? c : CompareRuleOrdering(this, obj, null);
            }

            public int CompareTo(object obj) => CompareTo((QualityRuleConfig)obj);

            public int CompareTo(object obj, IComparer comp)
            {
                QualityRuleConfig other = (QualityRuleConfig)obj;
                if (other == null)
                {
                    return 1;
                }
                int c = this.Work.CompareTo(other.Work, comp);
                if (c != 0)
                {
                    return c;
                }
                c = string.CompareOrdinal(this.Key, other.Key);
                return c != 0 ? c : CompareRuleOrderingWithComparer(comp, this, other, null);
            }

            public int GetHashCode(IEqualityComparer comp) => GetRuleHashCode(comp, this, null);

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(QualityRuleConfig obj) =>
                obj != null && this.Work.Equals(obj.Work) && string.Equals(this.Key, obj.Key) && RulesEqual(this, obj, null);

            public bool Equals(QualityRuleConfig obj, IEqualityComparer comp) =>
                obj != null && this.Work.Equals(obj.Work, comp) && string.Equals(this.Key, obj.Key) && string.Equals(this.Description, obj.Description)
                && EqualFieldArrays(null, new object[] { this.LowerLimit, this.UpperLimit }, new object[] { obj.LowerLimit, obj.UpperLimit })
                && RulesEqualNanAware(this, obj, null);

            public bool Equals(object obj, IEqualityComparer comp) => obj is QualityRuleConfig other && Equals(other, comp);

            public override bool Equals(object obj) => obj is QualityRuleConfig other && Equals(other);
        }

        internal abstract partial class ProductJoinKey
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            internal ProductJoinKey(int _tag)
            {
                this._tag = _tag;
            }

            internal static ProductJoinKey NewTokenKey(string item) => new TokenKey(item);

            internal static ProductJoinKey NewCarrierCycleKey(string item1, int item2) => new CarrierCycleKey(item1, item2);

            internal static ProductJoinKey NewLotBucketKey(string item1, string item2) => new LotBucketKey(item1, item2);

            internal static ProductJoinKey NewCycleKey(int item) => new CycleKey(item);

            internal static ProductJoinKey NewCarrierKey(string item) => new CarrierKey(item);
        }

        public sealed partial class DppCorrelationResult
        {
            public DppCorrelationResult(string projectName, string languageVersion, string sourceHash, string sourceSha, string buildCommit, string evidenceClass, JoinMode joinMode, RvelteriaMode rvelteriaMode, FSharpOption<string> gaugeWorkIdOpt, double driftThreshold, double preFaultRatio, int totalProducts, int ngProductCount, int spcWarnProductCount, int suspectHoldCount, FSharpList<CulpritWorkRank> culpritRanking, FSharpList<TracedProductPassport> passports)
            {
                this.ProjectName2 = projectName;
                this.LanguageVersion2 = languageVersion;
                this.SourceHash2 = sourceHash;
                this.SourceSha2 = sourceSha;
                this.BuildCommit2 = buildCommit;
                this.EvidenceClass2 = evidenceClass;
                this.JoinMode2 = joinMode;
                this.RvelteriaMode2 = rvelteriaMode;
                this.GaugeWorkIdOpt2 = gaugeWorkIdOpt;
                this.DriftThreshold2 = driftThreshold;
                this.PreFaultRatio2 = preFaultRatio;
                this.TotalProducts2 = totalProducts;
                this.NgProductCount2 = ngProductCount;
                this.SpcWarnProductCount2 = spcWarnProductCount;
                this.SuspectHoldCount2 = suspectHoldCount;
                this.CulpritRanking2 = culpritRanking;
                this.Passports2 = passports;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)] public string BuildCommit => BuildCommit2;
            [CompilationMapping(SourceConstructFlags.Field, 5)] public string EvidenceClass => EvidenceClass2;
            [CompilationMapping(SourceConstructFlags.Field, 6)] public JoinMode JoinMode => JoinMode2;
            [CompilationMapping(SourceConstructFlags.Field, 7)] public RvelteriaMode RvelteriaMode => RvelteriaMode2;
            [CompilationMapping(SourceConstructFlags.Field, 8)] public FSharpOption<string> GaugeWorkIdOpt => GaugeWorkIdOpt2;
            [CompilationMapping(SourceConstructFlags.Field, 9)] public double DriftThreshold => DriftThreshold2;
            [CompilationMapping(SourceConstructFlags.Field, 10)] public double PreFaultRatio => PreFaultRatio2;
            [CompilationMapping(SourceConstructFlags.Field, 11)] public int TotalProducts => TotalProducts2;
            [CompilationMapping(SourceConstructFlags.Field, 12)] public int NgProductCount => NgProductCount2;
            [CompilationMapping(SourceConstructFlags.Field, 13)] public int SpcWarnProductCount => SpcWarnProductCount2;
            [CompilationMapping(SourceConstructFlags.Field, 14)] public int SuspectHoldCount => SuspectHoldCount2;
            [CompilationMapping(SourceConstructFlags.Field, 15)] public FSharpList<CulpritWorkRank> CulpritRanking => CulpritRanking2;
            [CompilationMapping(SourceConstructFlags.Field, 16)] public FSharpList<TracedProductPassport> Passports => Passports2;

            internal object[] Fields() => new object[] { ProjectName2, LanguageVersion2, SourceHash2, SourceSha2, BuildCommit2, EvidenceClass2, JoinMode2, RvelteriaMode2, GaugeWorkIdOpt2, DriftThreshold2, PreFaultRatio2, TotalProducts2, NgProductCount2, SpcWarnProductCount2, SuspectHoldCount2, CulpritRanking2, Passports2 };

            public int CompareTo(DppCorrelationResult obj) => obj == null ? 1 : CompareFieldArrays(LanguagePrimitives.GenericComparer, Fields(), obj.Fields());

            public int CompareTo(object obj) => CompareTo((DppCorrelationResult)obj);

            public int CompareTo(object obj, IComparer comp) => obj == null ? 1 : CompareFieldArrays(comp, Fields(), ((DppCorrelationResult)obj).Fields());

            public int GetHashCode(IEqualityComparer comp) => HashFieldArray(comp, Fields());

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(DppCorrelationResult obj) => obj != null && EqualFieldArrays(null, Fields(), obj.Fields());

            public bool Equals(object obj, IEqualityComparer comp) => obj is DppCorrelationResult other && EqualFieldArrays(comp, Fields(), other.Fields());

            public override bool Equals(object obj) => obj is DppCorrelationResult other && Equals(other);

            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<DppCorrelationResult, string>, Unit, string, string, DppCorrelationResult>("%+A")).Invoke(this);
        }
    }
}
