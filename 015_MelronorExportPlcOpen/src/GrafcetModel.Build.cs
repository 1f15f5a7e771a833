using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetModel
    {
        /// <summary>Takes the next number of the shared transition sequence: "T1", "T2", ...</summary>
        internal static string mkTransitionId(FSharpRef<int> globalTransSeq, Unit unitVar)
        {
            globalTransSeq.contents = globalTransSeq.contents + 1;
            return "T" + globalTransSeq.contents.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The authored skip_when text of a work (flow entry first, then system entry).</summary>
        internal static FSharpOption<string> findAuthoredWorkParam(ControlProjectIr ir, FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks, IrWork w) =>
            authoredGuardOpt(authoredWorks, w, SkipWhenExprSelector.SkipWhenInstance, null);

        /// <summary>
        /// The condition a transition needs on its target work: the authored when guard, the
        /// effective interlocks, no conflicting (mutex or peer) work going, a free place in each
        /// zone the work belongs to and, for a transfer, an empty token counter.
        /// </summary>
        internal static GrafcetTerm targetTransitionTerm(ControlProjectIr ir, FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks, FSharpMap<string, Tuple<string, string>> stepPairByWorkId, FSharpMap<string, IrWork> workById, string wid, bool isTransfer)
        {
            FSharpOption<IrWork> wOpt = workById.TryFind(wid);
            if (wOpt == null)
            {
                return GrafcetTerm.GtConstTrue;
            }
            IrWork w = wOpt.Value;
            var terms = new List<GrafcetTerm>();
            FSharpOption<string> whenOpt = authoredGuardOpt(authoredWorks, w, WorkWhenExpressionSelector.Instance, null);
            if (whenOpt != null)
            {
                terms.Add(GrafcetTermOps.parseGuardString(ir.LanguageVersion, whenOpt.Value));
            }
            terms.Add(BuildWorkInterlockTerm(ir, w));
            foreach (string other in GetConflictingWorkIds(ir, workById, wid))
            {
                FSharpOption<Tuple<string, string>> pair = stepPairByWorkId.TryFind(other);
                if (pair != null && !string.Equals(other, wid))
                {
                    terms.Add(GrafcetTermOps.mkNot(GrafcetTerm.NewGtStepVar(pair.Value.Item1)));
                }
            }
            terms.AddRange(BuildZoneMutexTerms(ir, FSharpList<string>.Cons(wid, FSharpList<string>.Empty)));
            if (isTransfer)
            {
                terms.Add(BuildWorkTokenGuard(ir, workById, wid));
            }
            return GrafcetTermOps.mkAnd(SeqModule.ToList(terms));
        }

        internal static GrafcetTerm targetSpec(ControlProjectIr ir, FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks, FSharpMap<string, Tuple<string, string>> stepPairByWorkId, FSharpMap<string, IrWork> workById, string wid) =>
            targetTransitionTerm(ir, authoredWorks, stepPairByWorkId, workById, wid, false);

        internal static GrafcetTerm endpointTerm(ControlProjectIr ir, FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks, FSharpMap<string, Tuple<string, string>> stepPairByWorkId, FSharpMap<string, IrWork> workById, string wid) =>
            targetTransitionTerm(ir, authoredWorks, stepPairByWorkId, workById, wid, false);

        internal sealed partial class GrafcetStepBuilder
        {
            /// <summary>Builds one operating-mode step: (HMI state code, step id, label, GEMMA code, initial, actions).</summary>
            public override GrafcetStep Invoke(Tuple<int, string, string, string, bool, FSharpList<GrafcetAction>> tupledArg)
            {
                string sid = tupledArg.Item2;
                string chartId = originChartIdOpt != null ? originChartIdOpt.Value : "G_MODE";
                return new GrafcetStep(sid, chartId, tupledArg.Item5 ? GrafcetStepKind.InitialStep : GrafcetStepKind.NormalStep, "MODE", null, null, null, tupledArg.Item3, FSharpList<string>.Empty, tupledArg.Item6, FSharpOption<int>.Some(tupledArg.Item1), options.includeGemmaNotes ? FSharpOption<string>.Some(tupledArg.Item4) : null, null, null, "SequenceControlData.Steps." + sid, deterministicUuid(ControlProject.ProjectUid, "step-" + sid), PlcopenSfcClass.DirectSfc61131_10);
            }
        }

        internal sealed partial class ZoneTargetTermMapper
        {
            /// <summary>A zone holding one of the targets needs its counter below the capacity.</summary>
            public override FSharpOption<GrafcetTerm> Invoke(Tuple<int, IrZoneMutex> tupledArg)
            {
                IrZoneMutex zm = tupledArg.Item2;
                if (!ListModule.Exists(FSharpFunc<string, bool>.FromConverter(t => ListModule.Contains(t, zm.Members)), targets))
                {
                    return null;
                }
                string counter = ZoneCountTupleBuilder.TupleBuilderInstance.Invoke(tupledArg.Item1, zm).Item1;
                return FSharpOption<GrafcetTerm>.Some(GrafcetTerm.NewGtNumericCompare("<", counter, zm.Capacity.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// Builds the semantic GRAFCET model of a snapshot: one partial chart per flow, a GOING and a
        /// FINISH step per work (calls as actions of the GOING step), a completion transition per
        /// work and the transitions of every edge group, the zone semaphores, the coverage ledger
        /// and the IEC 60848 static check.
        /// </summary>
        public static GrafcetSemanticModel build(ExportSnapshot snapshot, GrafcetModelOptions options)
        {
            ControlProjectIr ir = snapshot.Ir;
            FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks = buildAuthoredWorkLookup(snapshot.Sdf);
            FSharpList<IrWork> works = ListModule.SortBy(DeclarationOrderSelector.Shared3, ir.Works);
            FSharpMap<string, IrWork> workById = MapModule.OfSeq(works.Select(w => new Tuple<string, IrWork>(w.Id, w)));
            string ChartIdOf(IrWork w) => $"G_{cleanChartToken(w.SystemName)}_{cleanChartToken(w.FlowName)}";

            var stepPairs = new List<Tuple<string, Tuple<string, string>>>();
            var stepsByChart = new Dictionary<string, List<GrafcetStep>>(StringComparer.Ordinal);
            var chartOrder = new List<Tuple<string, IrWork>>();
            var mappedCalls = new List<string>();
            int stepNo = 100;
            foreach (IrWork w in works)
            {
                string chartId = ChartIdOf(w);
                if (!stepsByChart.ContainsKey(chartId))
                {
                    stepsByChart[chartId] = new List<GrafcetStep>();
                    chartOrder.Add(new Tuple<string, IrWork>(chartId, w));
                }
                string going = stepNo.ToString(System.Globalization.CultureInfo.InvariantCulture);
                string finish = (stepNo + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                stepNo += 2;
                stepPairs.Add(new Tuple<string, Tuple<string, string>>(w.Id, new Tuple<string, string>(going, finish)));
                var actions = new List<GrafcetAction>();
                foreach (IrCallSpec cb in ListModule.SortBy(CallIndexSelector.CallIndexInstance, w.CallBindings))
                {
                    actions.Add(new GrafcetAction(cb.CallId, going, GrafcetActionKind.NewContinuousAction(GrafcetTerm.GtConstTrue, null), "CALL", FSharpOption<string>.Some(cb.TargetWorkId), null));
                    mappedCalls.Add(cb.CallId);
                }
                FSharpList<string> comments = w.DurationMs > 0 ? FSharpList<string>.Cons($"\"{w.DurationMs}ms\"", FSharpList<string>.Empty) : FSharpList<string>.Empty;
                stepsByChart[chartId].Add(new GrafcetStep(going, chartId, GrafcetStepKind.NormalStep, "GOING", FSharpOption<string>.Some(w.Id), FSharpOption<string>.Some(w.Uid), null, w.SourceName + " · G", comments, SeqModule.ToList(actions), null, null, null, null, "SequenceControlData.Steps." + going, deterministicUuid(ir.ProjectUid, "step-" + going), PlcopenSfcClass.DirectSfc61131_10));
                stepsByChart[chartId].Add(new GrafcetStep(finish, chartId, w.InitialFinished ? GrafcetStepKind.InitialStep : GrafcetStepKind.NormalStep, "FINISH", FSharpOption<string>.Some(w.Id), FSharpOption<string>.Some(w.Uid), null, w.SourceName + " · F", FSharpList<string>.Empty, FSharpList<GrafcetAction>.Empty, null, null, null, null, "SequenceControlData.Steps." + finish, deterministicUuid(ir.ProjectUid, "step-" + finish), PlcopenSfcClass.DirectSfc61131_10));
            }
            FSharpMap<string, Tuple<string, string>> stepPairByWorkId = MapModule.OfSeq(stepPairs);
            var macroStepsByWorkId = new Dictionary<string, FSharpList<Tuple<IrCallSpec, GrafcetStep, string>>>(StringComparer.Ordinal);
            FSharpFunc<string, FSharpList<string>> startStepIdsOf = FSharpFunc<string, FSharpList<string>>.FromConverter(wid => GetEntryStepIds(stepPairByWorkId, macroStepsByWorkId, wid));

            var transByChart = new Dictionary<string, List<GrafcetTransition>>(StringComparer.Ordinal);
            foreach (string c in stepsByChart.Keys)
            {
                transByChart[c] = new List<GrafcetTransition>();
            }
            var globalTransSeq = new FSharpRef<int>(0);
            // Completion of each work: its GOING step hands over to its FINISH step once the
            // nominal duration has passed (or at once when it has none).
            foreach (IrWork w in works)
            {
                Tuple<string, string> pair = stepPairByWorkId[w.Id];
                GrafcetTerm done = w.DurationMs > 0 ? GrafcetTerm.NewGtTimeDelay(w.DurationMs, null, GrafcetTerm.NewGtStepVar(pair.Item1), null) : GrafcetTerm.GtConstTrue;
                string nm = mkTransitionId(globalTransSeq, null);
                transByChart[ChartIdOf(w)].Add(new GrafcetTransition(nm, ChartIdOf(w), GrafcetTransitionTopology.StandardLink, FSharpList<string>.Cons(pair.Item1, FSharpList<string>.Empty), FSharpList<string>.Cons(pair.Item2, FSharpList<string>.Empty), done, FSharpList<Tuple<string, string>>.Empty, false, null, null, null, FSharpOption<string>.Some(w.Uid), FSharpList<string>.Cons("work completion", FSharpList<string>.Empty), "SequenceControlData.Transitions." + nm, deterministicUuid(ir.ProjectUid, "tr-" + nm), PlcopenSfcClass.DirectSfc61131_10));
            }

            FSharpSet<string> backEdgeUids = computeTrueBackEdgeUids(works, ir.Edges);
            var mappedEdges = new List<string>();
            foreach (IrEdgeGroup ed in ListModule.SortBy(EdgeIndexSelector2.EdgeIndexInstance, ir.Edges))
            {
                FSharpList<IrWork> srcWorks = ListModule.Choose(new WorkRefLookup(workById), ed.Sources);
                FSharpList<IrWork> tgtWorks = ListModule.Choose(new NonExitWorkLookup(workById), ed.Targets);
                if (ed.IsReset)
                {
                    // A reset edge ends the targets' FINISH steps when its sources are finished.
                    if (srcWorks.IsEmpty || tgtWorks.IsEmpty)
                    {
                        continue;
                    }
                    GrafcetTerm trig = GrafcetTermOps.mkAnd(ListModule.Map(FSharpFunc<IrWork, GrafcetTerm>.FromConverter(sw => GrafcetTerm.NewGtStepVar(stepPairByWorkId[sw.Id].Item2)), srcWorks));
                    foreach (IrWork tw in tgtWorks)
                    {
                        AddPitTransition(ir, stepPairByWorkId, workById, ChartIdOf(tw), transByChart[ChartIdOf(tw)], globalTransSeq, tw.Id, trig, FSharpOption<string>.Some(ed.Uid), FSharpOption<int>.Some(ed.EdgeIndex), "reset edge");
                    }
                    mappedEdges.Add(ed.Uid);
                    continue;
                }
                if (tgtWorks.IsEmpty)
                {
                    continue;
                }
                FSharpList<string> targetIds = ListModule.Map(WorkIdSelector3.WorkIdInstance, tgtWorks);
                var terms = new List<GrafcetTerm>();
                int sIdx = 0;
                foreach (IrWork sw in srcWorks)
                {
                    terms.Add(new StepEdgeTermBuilder(ir, stepPairByWorkId, ed).Invoke(sIdx, sw));
                    sIdx++;
                }
                terms.AddRange(ListModule.Map(new TransitionTermBuilder(ir, authoredWorks, stepPairByWorkId, workById, ed), targetIds));
                FSharpList<string> upstream = ListModule.Map(FSharpFunc<IrWork, string>.FromConverter(sw => stepPairByWorkId[sw.Id].Item2), srcWorks);
                string chartId = ChartIdOf(tgtWorks.Head);
                AddChartTransitions(ir, authoredWorks, stepPairByWorkId, workById, macroStepsByWorkId, chartId, transByChart[chartId], startStepIdsOf, globalTransSeq, upstream, targetIds, GrafcetTermOps.mkAnd(SeqModule.ToList(terms)), FSharpList<Tuple<string, string>>.Empty, backEdgeUids.Contains(ed.Uid), ed.PriorityRank > 0 ? FSharpOption<int>.Some(ed.PriorityRank) : null, FSharpOption<string>.Some(ed.Uid), FSharpOption<int>.Some(ed.EdgeIndex), FSharpList<string>.Empty, srcWorks.IsEmpty);
                mappedEdges.Add(ed.Uid);
            }

            FSharpList<GrafcetPartialChart> charts = ListModule.OfSeq(chartOrder.Select(co => new GrafcetPartialChart(co.Item1, $"{co.Item2.SystemName}.{co.Item2.FlowName}", "FLOW", FSharpOption<string>.Some(co.Item2.SystemName), null, FSharpOption<string>.Some(co.Item2.FlowName), null, SeqModule.ToList(stepsByChart[co.Item1]), SeqModule.ToList(transByChart[co.Item1]), FSharpList<Tuple<string, string, string>>.Empty)));
            FSharpList<Tuple<string, string, int, FSharpList<string>>> zoneSemaphores = ListModule.MapIndexed(ZoneCountTupleBuilder.TupleBuilderInstance, ir.ZoneMutexes);

            FSharpList<string> expectedWorks = ListModule.Map(WorkIdSelector3.WorkIdInstance, works);
            FSharpList<string> mappedWorks = ListModule.Filter(FSharpFunc<string, bool>.FromConverter(stepPairByWorkId.ContainsKey), expectedWorks);
            FSharpList<string> expectedEdges = ListModule.OfSeq(ir.Edges.Select(e => e.Uid));
            FSharpList<string> expectedCalls = ListModule.OfSeq(works.SelectMany(w => w.CallBindings.Select(c => c.CallId)));
            FSharpList<string> expectedMutexes = ListModule.OfSeq(ir.Mutexes.Select(m => $"{m.Scope}:{m.Left}<>{m.Right}"));
            FSharpList<string> mappedMutexes = ListModule.OfSeq(ir.Mutexes.Where(m => workById.ContainsKey(m.Left) && workById.ContainsKey(m.Right)).Select(m => $"{m.Scope}:{m.Left}<>{m.Right}"));
            FSharpList<string> zoneKeys = ListModule.Map(ZoneMutexLabelFormatter.LabelFormatterInstance, ir.ZoneMutexes);
            FSharpList<string> omitted = ListModule.OfSeq(
                expectedWorks.Where(x => !mappedWorks.Contains(x))
                .Concat(expectedCalls.Where(x => !mappedCalls.Contains(x)))
                .Concat(expectedMutexes.Where(x => !mappedMutexes.Contains(x))));
            var ledger = new GrafcetCoverageLedger(expectedWorks, mappedWorks, expectedEdges, ListModule.OfSeq(mappedEdges), expectedCalls, ListModule.OfSeq(mappedCalls), expectedMutexes, mappedMutexes, zoneKeys, zoneKeys, omitted);

            return new GrafcetSemanticModel("melronor-grafcet-model/1", ir.ProjectName, ir.ProjectUid, ir.LanguageVersion, ir.ScanPeriodMs, works.Any(w => w.IsOriginWork), "IR", "NONE", snapshot.NormalizedSourceHash, MapModule.OfList(FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("IEC 60848", "ed3"), FSharpList<Tuple<string, string>>.Empty)), MapModule.Empty<string, string>(), FSharpList<GrafcetDivergenceEntry>.Empty, charts, FSharpList<GrafcetIoRow>.Empty, zoneSemaphores, ledger, staticCheck(charts));
        }

        /// <summary>
        /// IEC 60848 static rules: unique step ids, every transition linked to known steps and
        /// (unless a source transition) preceded by one, every action bound to its step.
        /// </summary>
        internal static GrafcetStaticCheckReport staticCheck(FSharpList<GrafcetPartialChart> charts)
        {
            var stepIssues = new List<string>();
            var transIssues = new List<string>();
            var actionIssues = new List<string>();
            var linkIssues = new List<string>();
            var stepIds = new HashSet<string>(StringComparer.Ordinal);
            foreach (GrafcetPartialChart c in charts)
            {
                foreach (GrafcetStep s in c.stepsValue)
                {
                    if (!stepIds.Add(s.stepId))
                    {
                        stepIssues.Add($"{c.chartIdValue}: duplicate step {s.stepId}");
                    }
                    foreach (GrafcetAction a in s.actions)
                    {
                        if (!string.Equals(a.stepId, s.stepId))
                        {
                            actionIssues.Add($"{c.chartIdValue}: action {a.actionId} not bound to step {s.stepId}");
                        }
                    }
                }
            }
            foreach (GrafcetPartialChart c in charts)
            {
                foreach (GrafcetTransition t in c.transitionsValue)
                {
                    if (t.fromStepsValue.IsEmpty && !t.topologyValue.Equals(GrafcetTransitionTopology.SourceTransition))
                    {
                        transIssues.Add($"{c.chartIdValue}: transition {t.transitionIdValue} has no preceding step");
                    }
                    foreach (string sid in t.fromStepsValue.Concat(t.toStepsValue))
                    {
                        if (!stepIds.Contains(sid))
                        {
                            linkIssues.Add($"{c.chartIdValue}: transition {t.transitionIdValue} links unknown step {sid}");
                        }
                    }
                }
            }
            bool passed = stepIssues.Count == 0 && transIssues.Count == 0 && actionIssues.Count == 0 && linkIssues.Count == 0;
            return new GrafcetStaticCheckReport(passed, SeqModule.ToList(stepIssues), SeqModule.ToList(transIssues), SeqModule.ToList(actionIssues), SeqModule.ToList(linkIssues), "IEC60848-STATIC-SUBSET-1");
        }
    }
}
