/*
 * Correlates equipment step observations, quality SPC outcomes and component join links with a
 * project's control IR to produce product passports, summary counts and a ranked list of works.
 * evaluateInternal first picks one join mode for the whole input, based on which key fields the
 * records carry. With no records it builds template passports from the declared products.
 * Otherwise it resolves join keys for the records, groups records by key and traces one passport
 * per product id. Lookup maps built from ir.Works reach each passport through one shared closure,
 * and four small helpers wrap single values as System.Text.Json nodes.
 */
namespace Melronor.Codegen
{
    public static partial class QualityDppCorrelation
    {
        /// <summary>
        /// Returns one DppCorrelationResult for the project. Project name, language version,
        /// hashes, commit, gauge exclusion and both thresholds are copied straight into the result.
        /// Join mode, rvelteria mode, passport count, the three flagged counts and the culprit
        /// ranks are all derived here.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 })]
        internal static Melronor.Codegen.QualityDppCorrelation.DppCorrelationResult evaluateInternal(Microsoft.FSharp.Core.FSharpOption<Melronor.Core.SdfDocument> sdfOpt, Melronor.Ir.ControlProjectIr ir, string sourceHash, string sourceSha, string buildCommit, string evidenceClass, string requestedRvelteriaMode, Microsoft.FSharp.Core.FSharpOption<string> excludedGaugeWorkIdOpt, double driftThreshold, double preFaultRatio, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.EquipmentStepObservation> observations, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome> outcomes, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink> joins)
        {
            Microsoft.FSharp.Core.CompilerServices.ListCollector<Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity> collector = default;
            // Map.ofList keeps the last entry for a repeated key, so if two works get the same key
            // from WorkIdPairing, lookups return the later one in ir.Works.
            var workByName = Microsoft.FSharp.Collections.MapModule.OfList<string, Melronor.Ir.IrWork>(Microsoft.FSharp.Collections.ListModule.Map<Melronor.Ir.IrWork, System.Tuple<string, Melronor.Ir.IrWork>>(QualityDppCorrelation.WorkIdPairing.Instance, ir.Works));
            // Only the template branch reads these, as the steps of its default genealogy.
            var activeProds = activeProductionWorks(ir);
            // Maps each work's key to its zero-based position in ir.Works, so the third work maps
            // to 2; a repeated key again keeps the later position.
            var workIndexByName = Microsoft.FSharp.Collections.MapModule.OfList<string, int>(Microsoft.FSharp.Collections.ListModule.MapIndexed<Melronor.Ir.IrWork, System.Tuple<string, int>>(QualityDppCorrelation.WorkIndexMapper.Instance, ir.Works));
            // One mode covers the whole run and is chosen in priority order. Both lists empty
            // gives ModelTemplate. Otherwise, a record passing a primary-key test gives
            // SerialToken; failing that, a carrier-cycle match gives CarrierCycle; failing that,
            // an alternate-key observation or lot-time outcome gives LotTimeBucket; otherwise
            // CycleIndex. For example, if no observation has a primary key but one passes
            // CarrierCycleObservationTest, the mode is CarrierCycle even when others would suit
            // LotTimeBucket. Component joins play no part in the choice.
            var joinMode = observations.IsEmpty && outcomes.IsEmpty
                ? Melronor.Codegen.QualityDppCorrelation.JoinMode.ModelTemplate
                : !Microsoft.FSharp.Collections.ListModule.Exists(QualityDppCorrelation.HasPrimaryKeyFilter.Instance, observations) && !Microsoft.FSharp.Collections.ListModule.Exists(QualityDppCorrelation.OutcomeHasPrimaryKeyFilter.Instance, outcomes)
                    ? (!Microsoft.FSharp.Collections.ListModule.Exists(QualityDppCorrelation.CarrierCycleObservationTest.Instance, observations) && !Microsoft.FSharp.Collections.ListModule.Exists(QualityDppCorrelation.CarrierCycleOutcomeTest.Instance, outcomes)
                        ? (!Microsoft.FSharp.Collections.ListModule.Exists(QualityDppCorrelation.HasEitherAltKeyFilter.Instance, observations) && !Microsoft.FSharp.Collections.ListModule.Exists(QualityDppCorrelation.LotTimeOutcomeTest.Instance, outcomes)
                            ? Melronor.Codegen.QualityDppCorrelation.JoinMode.CycleIndex
                            : Melronor.Codegen.QualityDppCorrelation.JoinMode.LotTimeBucket)
                        : Melronor.Codegen.QualityDppCorrelation.JoinMode.CarrierCycle)
                    : Melronor.Codegen.QualityDppCorrelation.JoinMode.SerialToken;
            // With no observations and no outcomes there is nothing to join, so passports come
            // from the model alone, and the joins argument is ignored.
            if (joinMode.Equals(Melronor.Codegen.QualityDppCorrelation.JoinMode.ModelTemplate))
            {
                // sdfOpt is null when it is None, which gives no products; otherwise the declared
                // product names with duplicates removed, in first-occurrence order.
                var products = (sdfOpt != null) ? Microsoft.FSharp.Collections.ListModule.Distinct(Microsoft.FSharp.Collections.ListModule.Map<Melronor.Core.ProductDecl, string>(QualityDppCorrelation.ProductDeclNameSelector.Instance, sdfOpt.Value.Project.Products)) : Microsoft.FSharp.Collections.FSharpList<string>.Empty;
                // TailOrNull is null only on the empty list, so an empty product list becomes the
                // single id DefaultProduct and a template result always has at least one passport.
                var productIds0 = products.TailOrNull == null ? Microsoft.FSharp.Collections.FSharpList<string>.Cons("DefaultProduct", Microsoft.FSharp.Collections.FSharpList<string>.Empty) : products;
                // Default steps are made from the active production works and their positions, and
                // this one genealogy list is shared by the passport of every product id.
                var genealogy = Microsoft.FSharp.Collections.ListModule.MapIndexed<Melronor.Ir.IrWork, Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep>(QualityDppCorrelation.DefaultGenealogyStepFactory.Instance, activeProds);
                var passportsList = Microsoft.FSharp.Collections.ListModule.Map<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>(new QualityDppCorrelation.ProductPassportTracer(ir, genealogy), productIds0);
                // Template results always report DurationOnly rvelteria and zero for the three
                // flagged counts, with no culprit ranking, and the evidence class is replaced by
                // "MODEL_TEMPLATE" whatever the caller passed.
                return new Melronor.Codegen.QualityDppCorrelation.DppCorrelationResult(ir.ProjectName, ir.LanguageVersion, sourceHash, sourceSha, buildCommit, "MODEL_TEMPLATE", Melronor.Codegen.QualityDppCorrelation.JoinMode.ModelTemplate, Melronor.Codegen.QualityDppCorrelation.RvelteriaMode.DurationOnly, excludedGaugeWorkIdOpt, driftThreshold, preFaultRatio, passportsList.Length, 0, 0, 0, Microsoft.FSharp.Collections.ListModule.Empty<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank>(), passportsList);
            }
            // Observation identities go into the collector first and outcome identities after
            // them, so the first observations.Length slots of identities belong to observations
            // and the rest to outcomes.
            collector.AddMany(Microsoft.FSharp.Collections.ListModule.Map<Melronor.Codegen.QualityDppCorrelation.EquipmentStepObservation, Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity>(QualityDppCorrelation.ObservationJoinIdentitySelector.Instance, observations));
            var identities = Microsoft.FSharp.Collections.ListModule.ToArray<Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity>(collector.AddManyAndClose(Microsoft.FSharp.Collections.ListModule.Map<Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome, Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity>(QualityDppCorrelation.OutcomeJoinIdentityMapper.Instance, outcomes)));
            var joins2 = resolveProductJoins(identities);
            if (joins2 == null)
            {
                throw new System.ArgumentNullException("array");
            }
            // Pairs each resolved join's text with its mode, keeping the order of joins2.
            var modeEntries = new System.Tuple<string, Melronor.Codegen.QualityDppCorrelation.JoinMode>[joins2.Length];
            for (int index = 0; index < modeEntries.Length; index++)
            {
                var joinKey = joins2[index];
                modeEntries[index] = new System.Tuple<string, Melronor.Codegen.QualityDppCorrelation.JoinMode>(productJoinText(joinKey), productJoinMode(joinKey));
            }
            // If two resolved joins render to the same text, Map.ofArray keeps the mode of the
            // later one.
            var mapping = Microsoft.FSharp.Collections.MapModule.OfArray<string, Melronor.Codegen.QualityDppCorrelation.JoinMode>(modeEntries);
            // Tags each observation with a key derived from the resolved joins (the tagger also
            // gets the observation's index), groups by that key and strips the tags. The result
            // maps each key to its observations in input order.
            var projection = Microsoft.FSharp.Collections.MapModule.OfList<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.EquipmentStepObservation>>(Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Melronor.Codegen.QualityDppCorrelation.EquipmentStepObservation>>>, System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.EquipmentStepObservation>>>(QualityDppCorrelation.EquipmentGroupFlattener.Instance, Microsoft.FSharp.Collections.ListModule.GroupBy<System.Tuple<string, Melronor.Codegen.QualityDppCorrelation.EquipmentStepObservation>, string>(QualityDppCorrelation.ObservationTupleKeySelector.Instance, Microsoft.FSharp.Collections.ListModule.MapIndexed<Melronor.Codegen.QualityDppCorrelation.EquipmentStepObservation, System.Tuple<string, Melronor.Codegen.QualityDppCorrelation.EquipmentStepObservation>>(new QualityDppCorrelation.ObservationJoinKeyTagger(joins2), observations))));
            // Outcomes are keyed the same way, but their tagger also receives the observations, so
            // an outcome's key can depend on the observation records as well as on joins2.
            var spcProjection = Microsoft.FSharp.Collections.MapModule.OfList<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome>>(Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome>>>, System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome>>>(QualityDppCorrelation.OutcomeGroupFlattener.Instance, Microsoft.FSharp.Collections.ListModule.GroupBy<System.Tuple<string, Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome>, string>(QualityDppCorrelation.OutcomeKeyer.Instance, Microsoft.FSharp.Collections.ListModule.MapIndexed<Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome, System.Tuple<string, Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome>>(new QualityDppCorrelation.OutcomeJoinKeyTagger(observations, joins2), outcomes))));
            // Component links are grouped by their own key, independent of the resolved joins and
            // of the join mode.
            var joinProjection = Microsoft.FSharp.Collections.MapModule.OfList<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink>>(Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink>>, System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink>>>(QualityDppCorrelation.ComponentLinkGroupFlattener.Instance, Microsoft.FSharp.Collections.ListModule.GroupBy<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink, string>(QualityDppCorrelation.ComponentLinkKeySelector.Instance, joins)));
            // A link can contribute more than one string; NonBlankStringFilter drops blank ones so
            // they never become product ids.
            var distinctCarriers = Microsoft.FSharp.Collections.ListModule.Filter<string>(QualityDppCorrelation.NonBlankStringFilter.Instance, Microsoft.FSharp.Collections.ListModule.Collect<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink, string>(QualityDppCorrelation.ComponentLinkKeyPairSelector.Instance, joins));
            // Product ids are the union of link strings, outcome keys and observation keys. A key
            // seen in two sources therefore yields only one passport, and a link key with no
            // observations or outcomes still gets its own passport.
            var components = Microsoft.FSharp.Collections.SetModule.Union<string>(new Microsoft.FSharp.Collections.FSharpSet<string>(distinctCarriers), Microsoft.FSharp.Collections.SetModule.Union<string>(new Microsoft.FSharp.Collections.FSharpSet<string>(spcProjection.Keys), new Microsoft.FSharp.Collections.FSharpSet<string>(projection.Keys)));
            // Sorted with OrdinalStringComparer, so passport order, and with it the result's
            // passport list, does not depend on the order in which records arrived.
            var productIds2 = Microsoft.FSharp.Collections.ListModule.SortWith<string>(QualityDppCorrelation.OrdinalStringComparer.Instance, Microsoft.FSharp.Collections.SetModule.ToList<string>(components));
            // Each passport is built by one closure that holds the shared maps and thresholds;
            // requestedRvelteriaMode is passed in here, while the reported mode is derived below
            // from the finished passports.
            var passportsList2 = Microsoft.FSharp.Collections.ListModule.Map<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>(new QualityDppCorrelation.JoinRvelteriaClosure(ir, requestedRvelteriaMode, excludedGaugeWorkIdOpt, driftThreshold, preFaultRatio, workByName, workIndexByName, joinMode, mapping, projection, spcProjection, joinProjection), productIds2);
            Melronor.Codegen.QualityDppCorrelation.RvelteriaMode by;
            // Rvelteria is reported as FourPhaseEdges if even one passport qualifies, otherwise
            // DurationOnly.
            if (Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>(QualityDppCorrelation.FourPhaseDetector.Instance, passportsList2))
            {
                by = Melronor.Codegen.QualityDppCorrelation.RvelteriaMode.FourPhaseEdges;
            }
            else
            {
                by = Melronor.Codegen.QualityDppCorrelation.RvelteriaMode.DurationOnly;
            }
            var resolvedMode = by;
            // Unlike the template branch, the caller's evidenceClass is kept. The three counts are
            // the numbers of passports passing IsNonConformingNgPredicate, PassportGateFilter and
            // DriftCounter, in that order. For culprit ranks, works other than the excluded gauge
            // are turned into candidate tuples from the passports; works for which the builder
            // returns None are dropped by Choose; the rest are sorted with CulpritComparer and
            // then numbered by sorted position through CulpritRankFactory.
            return new Melronor.Codegen.QualityDppCorrelation.DppCorrelationResult(ir.ProjectName, ir.LanguageVersion, sourceHash, sourceSha, buildCommit, evidenceClass, joinMode, resolvedMode, excludedGaugeWorkIdOpt, driftThreshold, preFaultRatio, passportsList2.Length,
                Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>(QualityDppCorrelation.IsNonConformingNgPredicate.IsNonConformingNgValue, passportsList2).Length,
                Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>(QualityDppCorrelation.PassportGateFilter.Instance, passportsList2).Length,
                Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>(QualityDppCorrelation.DriftCounter.IsFlaggedPassportValue, passportsList2).Length,
                Microsoft.FSharp.Collections.ListModule.MapIndexed<System.Tuple<Melronor.Ir.IrWork, int, int, int, int, int, double, System.Tuple<double, double, Microsoft.FSharp.Core.FSharpOption<double>, int, int, string>>, Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank>(QualityDppCorrelation.CulpritRankFactory.CulpritRankFactoryValue, Microsoft.FSharp.Collections.ListModule.SortWith<System.Tuple<Melronor.Ir.IrWork, int, int, int, int, int, double, System.Tuple<double, double, Microsoft.FSharp.Core.FSharpOption<double>, int, int, string>>>(QualityDppCorrelation.CulpritComparer.CulpritWorkComparerValue, Microsoft.FSharp.Collections.ListModule.Choose<Melronor.Ir.IrWork, System.Tuple<Melronor.Ir.IrWork, int, int, int, int, int, double, System.Tuple<double, double, Microsoft.FSharp.Core.FSharpOption<double>, int, int, string>>>(new QualityDppCorrelation.CulpritRankCandidateBuilder(passportsList2), Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Ir.IrWork>(new QualityDppCorrelation.ExcludedGaugeFilter(excludedGaugeWorkIdOpt), ir.Works)))),
                passportsList2);
        }

        /// <summary>
        /// Wraps one value in a JsonValue so it can be placed in a JsonNode tree; the sibling
        /// helpers below do the same for int, double and bool.
        /// </summary>
        internal static System.Text.Json.Nodes.JsonNode jStr(string s)
        {
            return System.Text.Json.Nodes.JsonValue.Create(s);
        }

        internal static System.Text.Json.Nodes.JsonNode JsonInt(int n)
        {
            return System.Text.Json.Nodes.JsonValue.Create(n);
        }

        /// <summary>
        /// The double is stored as given, with no rounding or range check in this method.
        /// </summary>
        internal static System.Text.Json.Nodes.JsonNode jFloat(double v)
        {
            return System.Text.Json.Nodes.JsonValue.Create(v);
        }

        internal static System.Text.Json.Nodes.JsonNode jBool(bool b)
        {
            return System.Text.Json.Nodes.JsonValue.Create(b);
        }
    }
}
