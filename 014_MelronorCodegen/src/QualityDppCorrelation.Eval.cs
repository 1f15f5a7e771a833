using System;
using System.Collections;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    /// <summary>
    /// The small selectors, filters and taggers evaluateInternal and the passport builder compose.
    /// </summary>
    public static partial class QualityDppCorrelation
    {
        internal static object[] IdentityRestFields(ProductJoinIdentity i) => new object[] { i.carrier, i.lot, i.bucket, i.cycle, i.regime };

        /// <summary>Tie-break of ProductJoinIdentity ordering once the tokens are equal.</summary>
        internal static int CompareIdentityRest(ProductJoinIdentity @this, ProductJoinIdentity obj, Unit unitVar) =>
            CompareFieldArrays(LanguagePrimitives.GenericComparer, IdentityRestFields(@this), IdentityRestFields(obj));

        internal static int CompareIdentityRestWithComparer(IComparer comp, ProductJoinIdentity @this, ProductJoinIdentity obj, Unit unitVar) =>
            CompareFieldArrays(comp, IdentityRestFields(@this), IdentityRestFields(obj));

        /// <summary>
        /// Two identities can name the same product when no field present on both sides differs; a
        /// field missing on either side is a wildcard.
        /// </summary>
        internal static bool IdentitiesCompatible(ProductJoinIdentity a, ProductJoinIdentity b) =>
            OptionValuesEqual(a.token, b.token) && OptionValuesEqual(a.carrier, b.carrier) && OptionValuesEqual(a.lot, b.lot)
            && OptionValuesEqual(a.bucket, b.bucket) && OptionValuesEqual(a.cycle, b.cycle) && OptionValuesEqual(a.regime, b.regime);

        /// <summary>
        /// Culprit sort key, all descending: NG impact, then the integrity gap between OK and NG
        /// products, then the NG count, then the work id.
        /// </summary>
        internal static Tuple<double, double, int, string> sortKeyForRow(IrWork w, int participated, int ngCount, int okCount, int spcWarnCount, int regimeCount, double okOmegaMean, double ngOmegaMean, double stratifiedNgImpact, FSharpOption<double> zCorrelation, int microStops, int faults, string dominant)
        {
            return Tuple.Create(stratifiedNgImpact, Math.Round(okOmegaMean - ngOmegaMean, 6), ngCount, w.Id);
        }

        /// <summary>
        /// One regime's contrast between its NG and its conforming products at a work: the drop of
        /// the mean integrity of NG steps below that of conforming steps (never negative), with the
        /// number of products it rests on.
        /// </summary>
        internal static FSharpOption<Tuple<string, int, double>> minimalSearchBoundaryProcess(string regime, FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>> ngPairs, FSharpList<Tuple<TracedProductPassport, EvaluatedGenealogyStep>> okPairs, Unit unitVar)
        {
            double ngMean = 0.0;
            foreach (var p in ngPairs)
            {
                ngMean += p.Item2.SoftOmegaIntegrity2;
            }
            ngMean /= ngPairs.Length;
            double okMean = 0.0;
            foreach (var p in okPairs)
            {
                okMean += p.Item2.SoftOmegaIntegrity2;
            }
            okMean /= okPairs.Length;
            return FSharpOption<Tuple<string, int, double>>.Some(Tuple.Create(regime, ngPairs.Length + okPairs.Length, Math.Round(Math.Max(0.0, okMean - ngMean), 6)));
        }

        [Serializable]
        internal sealed class WorkIdPairing : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            public override Tuple<string, IrWork> Invoke(IrWork w) => Tuple.Create(w.Id, w);
            internal static readonly WorkIdPairing Instance = new WorkIdPairing();
        }

        [Serializable]
        internal sealed class WorkIndexMapper : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<string, int>>
        {
            public override Tuple<string, int> Invoke(int i, IrWork w) => Tuple.Create(w.Id, i);
            internal static readonly WorkIndexMapper Instance = new WorkIndexMapper();
        }

        [Serializable]
        internal sealed class HasPrimaryKeyFilter : FSharpFunc<EquipmentStepObservation, bool>
        {
            public override bool Invoke(EquipmentStepObservation o) => o.tokenIdOpt != null;
            internal static readonly HasPrimaryKeyFilter Instance = new HasPrimaryKeyFilter();
        }

        [Serializable]
        internal sealed class OutcomeHasPrimaryKeyFilter : FSharpFunc<QualitySpcOutcome, bool>
        {
            public override bool Invoke(QualitySpcOutcome q) => q.tokenIdOpt != null;
            internal static readonly OutcomeHasPrimaryKeyFilter Instance = new OutcomeHasPrimaryKeyFilter();
        }

        /// <summary>An observation always carries its cycle, so a carrier makes a carrier-cycle key.</summary>
        [Serializable]
        internal sealed class CarrierCycleObservationTest : FSharpFunc<EquipmentStepObservation, bool>
        {
            public override bool Invoke(EquipmentStepObservation o) => o.carrierIdOpt != null;
            internal static readonly CarrierCycleObservationTest Instance = new CarrierCycleObservationTest();
        }

        [Serializable]
        internal sealed class CarrierCycleOutcomeTest : FSharpFunc<QualitySpcOutcome, bool>
        {
            public override bool Invoke(QualitySpcOutcome q) => q.carrierIdOpt != null && q.cycleOpt != null;
            internal static readonly CarrierCycleOutcomeTest Instance = new CarrierCycleOutcomeTest();
        }

        [Serializable]
        internal sealed class HasEitherAltKeyFilter : FSharpFunc<EquipmentStepObservation, bool>
        {
            public override bool Invoke(EquipmentStepObservation o) => o.lotIdOpt != null || o.timeBucketOpt != null;
            internal static readonly HasEitherAltKeyFilter Instance = new HasEitherAltKeyFilter();
        }

        [Serializable]
        internal sealed class LotTimeOutcomeTest : FSharpFunc<QualitySpcOutcome, bool>
        {
            public override bool Invoke(QualitySpcOutcome q) => q.lotIdOpt != null || q.timeBucketOpt != null;
            internal static readonly LotTimeOutcomeTest Instance = new LotTimeOutcomeTest();
        }

        [Serializable]
        internal sealed class ProductDeclNameSelector : FSharpFunc<ProductDecl, string>
        {
            public override string Invoke(ProductDecl p) => p.Name;
            internal static readonly ProductDeclNameSelector Instance = new ProductDeclNameSelector();
        }

        /// <summary>
        /// Model-template step: the work as planned, at its nominal duration, with full integrity.
        /// </summary>
        [Serializable]
        internal sealed class DefaultGenealogyStepFactory : OptimizedClosures.FSharpFunc<int, IrWork, EvaluatedGenealogyStep>
        {
            public override EvaluatedGenealogyStep Invoke(int i, IrWork w)
            {
                double nominalMs = ClosedInitialGuard.effectiveClosedDurationMs(w);
                double watchdogMs = Math.Max(nominalMs * 2, CodegenEngine.getWorkWatchdogMs(w));
                return new EvaluatedGenealogyStep(i, w.Id, w.QualifiedId, 0, RvelteriaMode.DurationOnly, nominalMs, watchdogMs, nominalMs, null, null, null, 0, 0.0, 0.0, 0.0, 0.0, 0.0, 1.0, "NONE", false, 0, false, null, "model://" + w.QualifiedId);
            }

            internal static readonly DefaultGenealogyStepFactory Instance = new DefaultGenealogyStepFactory();
        }

        /// <summary>Model-template passport of one product: uninspected, no hold, the planned genealogy.</summary>
        [Serializable]
        internal sealed class ProductPassportTracer : FSharpFunc<string, TracedProductPassport>
        {
            public ControlProjectIr ir;
            public FSharpList<EvaluatedGenealogyStep> genealogy;

            internal ProductPassportTracer(ControlProjectIr ir, FSharpList<EvaluatedGenealogyStep> genealogy)
            {
                this.ir = ir;
                this.genealogy = genealogy;
            }

            public override TracedProductPassport Invoke(string productId)
            {
                return new TracedProductPassport(productId, $"DPP-{ir.ProjectName}-{productId}", JoinMode.ModelTemplate, productId, "DEFAULT", "LOT-UNSPECIFIED", "", "", null, "UNINSPECTED_TRACE", false, FSharpList<string>.Empty, 1.0, FSharpList<string>.Empty, genealogy, FSharpList<QualitySpcOutcome>.Empty, FSharpList<ComponentJoinLink>.Empty);
            }
        }

        [Serializable]
        internal sealed class ObservationJoinIdentitySelector : FSharpFunc<EquipmentStepObservation, ProductJoinIdentity>
        {
            public override ProductJoinIdentity Invoke(EquipmentStepObservation o) =>
                CreateIdentity(o.tokenIdOpt, o.carrierIdOpt, o.lotIdOpt, o.timeBucketOpt, FSharpOption<int>.Some(o.cycle), o.regime);
            internal static readonly ObservationJoinIdentitySelector Instance = new ObservationJoinIdentitySelector();
        }

        [Serializable]
        internal sealed class OutcomeJoinIdentityMapper : FSharpFunc<QualitySpcOutcome, ProductJoinIdentity>
        {
            public override ProductJoinIdentity Invoke(QualitySpcOutcome q) =>
                CreateIdentity(q.tokenIdOpt, q.carrierIdOpt, q.lotIdOpt, q.timeBucketOpt, q.cycleOpt, q.regime);
            internal static readonly OutcomeJoinIdentityMapper Instance = new OutcomeJoinIdentityMapper();
        }

        /// <summary>Tags observation i with the text of its resolved join key (observations come first).</summary>
        [Serializable]
        internal sealed class ObservationJoinKeyTagger : OptimizedClosures.FSharpFunc<int, EquipmentStepObservation, Tuple<string, EquipmentStepObservation>>
        {
            public ProductJoinKey[] joins;

            internal ObservationJoinKeyTagger(ProductJoinKey[] joins)
            {
                this.joins = joins;
            }

            public override Tuple<string, EquipmentStepObservation> Invoke(int i, EquipmentStepObservation o) => Tuple.Create(productJoinText(joins[i]), o);
        }

        /// <summary>Tags outcome i with its resolved join key, which follows all observation keys.</summary>
        [Serializable]
        internal sealed class OutcomeJoinKeyTagger : OptimizedClosures.FSharpFunc<int, QualitySpcOutcome, Tuple<string, QualitySpcOutcome>>
        {
            public FSharpList<EquipmentStepObservation> observations;
            public ProductJoinKey[] joins;

            internal OutcomeJoinKeyTagger(FSharpList<EquipmentStepObservation> observations, ProductJoinKey[] joins)
            {
                this.observations = observations;
                this.joins = joins;
            }

            public override Tuple<string, QualitySpcOutcome> Invoke(int i, QualitySpcOutcome q) => Tuple.Create(productJoinText(joins[observations.Length + i]), q);
        }

        [Serializable]
        internal sealed class ObservationTupleKeySelector : FSharpFunc<Tuple<string, EquipmentStepObservation>, string>
        {
            public override string Invoke(Tuple<string, EquipmentStepObservation> t) => t.Item1;
            internal static readonly ObservationTupleKeySelector Instance = new ObservationTupleKeySelector();
        }

        [Serializable]
        internal sealed class EquipmentGroupFlattener : FSharpFunc<Tuple<string, FSharpList<Tuple<string, EquipmentStepObservation>>>, Tuple<string, FSharpList<EquipmentStepObservation>>>
        {
            public override Tuple<string, FSharpList<EquipmentStepObservation>> Invoke(Tuple<string, FSharpList<Tuple<string, EquipmentStepObservation>>> g) =>
                Tuple.Create(g.Item1, ListModule.Map(FSharpFunc<Tuple<string, EquipmentStepObservation>, EquipmentStepObservation>.FromConverter(t => t.Item2), g.Item2));
            internal static readonly EquipmentGroupFlattener Instance = new EquipmentGroupFlattener();
        }

        [Serializable]
        internal sealed class OutcomeKeyer : FSharpFunc<Tuple<string, QualitySpcOutcome>, string>
        {
            public override string Invoke(Tuple<string, QualitySpcOutcome> t) => t.Item1;
            internal static readonly OutcomeKeyer Instance = new OutcomeKeyer();
        }

        [Serializable]
        internal sealed class OutcomeGroupFlattener : FSharpFunc<Tuple<string, FSharpList<Tuple<string, QualitySpcOutcome>>>, Tuple<string, FSharpList<QualitySpcOutcome>>>
        {
            public override Tuple<string, FSharpList<QualitySpcOutcome>> Invoke(Tuple<string, FSharpList<Tuple<string, QualitySpcOutcome>>> g) =>
                Tuple.Create(g.Item1, ListModule.Map(FSharpFunc<Tuple<string, QualitySpcOutcome>, QualitySpcOutcome>.FromConverter(t => t.Item2), g.Item2));
            internal static readonly OutcomeGroupFlattener Instance = new OutcomeGroupFlattener();
        }

        /// <summary>Component links are grouped under their parent product.</summary>
        [Serializable]
        internal sealed class ComponentLinkKeySelector : FSharpFunc<ComponentJoinLink, string>
        {
            public override string Invoke(ComponentJoinLink l) => l.ParentTokenId;
            internal static readonly ComponentLinkKeySelector Instance = new ComponentLinkKeySelector();
        }

        [Serializable]
        internal sealed class ComponentLinkGroupFlattener : FSharpFunc<Tuple<string, FSharpList<ComponentJoinLink>>, Tuple<string, FSharpList<ComponentJoinLink>>>
        {
            public override Tuple<string, FSharpList<ComponentJoinLink>> Invoke(Tuple<string, FSharpList<ComponentJoinLink>> g) => g;
            internal static readonly ComponentLinkGroupFlattener Instance = new ComponentLinkGroupFlattener();
        }

        /// <summary>Both ends of a component link are products.</summary>
        [Serializable]
        internal sealed class ComponentLinkKeyPairSelector : FSharpFunc<ComponentJoinLink, FSharpList<string>>
        {
            public override FSharpList<string> Invoke(ComponentJoinLink l) => ListModule.OfArray(new[] { l.ParentTokenId, l.ChildTokenId });
            internal static readonly ComponentLinkKeyPairSelector Instance = new ComponentLinkKeyPairSelector();
        }

        [Serializable]
        internal sealed class NonBlankStringFilter : FSharpFunc<string, bool>
        {
            public override bool Invoke(string s) => !string.IsNullOrWhiteSpace(s);
            internal static readonly NonBlankStringFilter Instance = new NonBlankStringFilter();
        }

        [Serializable]
        internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            public override int Invoke(string a, string b) => string.CompareOrdinal(a, b);
            internal static readonly OrdinalStringComparer Instance = new OrdinalStringComparer();
        }

        /// <summary>Steps of a passport run by cycle, then planned order, then work id.</summary>
        [Serializable]
        internal sealed class GenealogyStepSortKeySelector : FSharpFunc<EvaluatedGenealogyStep, Tuple<int, int, string>>
        {
            public override Tuple<int, int, string> Invoke(EvaluatedGenealogyStep s) => Tuple.Create(s.CycleIndex2, s.StepOrder2, s.WorkId2);
            internal static readonly GenealogyStepSortKeySelector Instance = new GenealogyStepSortKeySelector();
        }

        [Serializable]
        internal sealed class GenealogyStepEvaluator : FSharpFunc<EquipmentStepObservation, EvaluatedGenealogyStep>
        {
            public string requestedRvelteriaMode;
            public double driftThreshold;
            public double preFaultRatio;
            public FSharpMap<string, IrWork> workMap;
            public FSharpMap<string, int> workOrderMap;

            internal GenealogyStepEvaluator(string requestedRvelteriaMode, double driftThreshold, double preFaultRatio, FSharpMap<string, IrWork> workMap, FSharpMap<string, int> workOrderMap)
            {
                this.requestedRvelteriaMode = requestedRvelteriaMode;
                this.driftThreshold = driftThreshold;
                this.preFaultRatio = preFaultRatio;
                this.workMap = workMap;
                this.workOrderMap = workOrderMap;
            }

            public override EvaluatedGenealogyStep Invoke(EquipmentStepObservation o) => evaluateStep(workMap, workOrderMap, requestedRvelteriaMode, driftThreshold, preFaultRatio, o);
        }

        [Serializable]
        internal sealed class PrimaryKeySelector : FSharpFunc<EquipmentStepObservation, FSharpOption<string>>
        {
            public override FSharpOption<string> Invoke(EquipmentStepObservation o) => o.tokenIdOpt;
            internal static readonly PrimaryKeySelector Instance = new PrimaryKeySelector();
        }

        [Serializable]
        internal sealed class OutcomePrimaryKeySelector : FSharpFunc<QualitySpcOutcome, FSharpOption<string>>
        {
            public override FSharpOption<string> Invoke(QualitySpcOutcome q) => q.tokenIdOpt;
            internal static readonly OutcomePrimaryKeySelector Instance = new OutcomePrimaryKeySelector();
        }

        /// <summary>The regime (case id) of an outcome; blank counts as absent.</summary>
        [Serializable]
        internal sealed class OutcomeRvelteriaModeSelector : FSharpFunc<QualitySpcOutcome, FSharpOption<string>>
        {
            public override FSharpOption<string> Invoke(QualitySpcOutcome q) => string.IsNullOrWhiteSpace(q.regime) ? null : FSharpOption<string>.Some(q.regime);
            internal static readonly OutcomeRvelteriaModeSelector Instance = new OutcomeRvelteriaModeSelector();
        }

        [Serializable]
        internal sealed class ObservationRvelteriaModeSelector : FSharpFunc<EquipmentStepObservation, FSharpOption<string>>
        {
            public override FSharpOption<string> Invoke(EquipmentStepObservation o) => string.IsNullOrWhiteSpace(o.regime) ? null : FSharpOption<string>.Some(o.regime);
            internal static readonly ObservationRvelteriaModeSelector Instance = new ObservationRvelteriaModeSelector();
        }

        /// <summary>Supplies the lot id as the join field on the observation side.</summary>
        internal sealed partial class EquipmentStepValueSelector
        {
            public override FSharpOption<string> Invoke(EquipmentStepObservation o) => o.lotIdOpt;
        }

        internal sealed partial class StringFuncAdapter
        {
            public override string Invoke(string s) => Inner.Invoke(s);
        }

        [Serializable]
        internal sealed class StepNumberSelector : FSharpFunc<EquipmentStepObservation, int>
        {
            public override int Invoke(EquipmentStepObservation o) => o.cycle;
            internal static readonly StepNumberSelector Instance = new StepNumberSelector();
        }

        [Serializable]
        internal sealed class MatchesRuleWork : FSharpFunc<EquipmentStepObservation, bool>
        {
            public QualityRuleConfig rule;

            internal MatchesRuleWork(QualityRuleConfig rule)
            {
                this.rule = rule;
            }

            public override bool Invoke(EquipmentStepObservation o) => string.Equals(o.workId, rule.Work.Id);
        }

        /// <summary>A work of one of the project's active systems.</summary>
        [Serializable]
        internal sealed class ActiveSystemFilter : FSharpFunc<IrWork, bool>
        {
            public ControlProjectIr ir;

            internal ActiveSystemFilter(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override bool Invoke(IrWork w) => ListModule.Contains(w.SystemName, ir.ActiveSystems);
        }

        /// <summary>Origin (homing) works are run by hand and produce nothing.</summary>
        [Serializable]
        internal sealed class ExcludeManualWorkFilter : FSharpFunc<IrWork, bool>
        {
            public override bool Invoke(IrWork w) => !w.IsOriginWork;
            internal static readonly ExcludeManualWorkFilter Instance = new ExcludeManualWorkFilter();
        }

        [Serializable]
        internal sealed class WorkIdFilter : FSharpFunc<IrWork, bool>
        {
            public string id;

            internal WorkIdFilter(string id)
            {
                this.id = id;
            }

            public override bool Invoke(IrWork w) => string.Equals(w.Id, id);
        }

        [Serializable]
        internal sealed class QualifiedIdFilter : FSharpFunc<IrWork, bool>
        {
            public string id;

            internal QualifiedIdFilter(string id)
            {
                this.id = id;
            }

            public override bool Invoke(IrWork w) => string.Equals(w.QualifiedId, id);
        }

        [Serializable]
        internal sealed class IdSuffixFilter : FSharpFunc<IrWork, bool>
        {
            public string suffix;

            internal IdSuffixFilter(string suffix)
            {
                this.suffix = suffix;
            }

            public override bool Invoke(IrWork w) => w.Id.EndsWith(suffix, StringComparison.Ordinal) || w.QualifiedId.EndsWith(suffix, StringComparison.Ordinal);
        }
    }
}
