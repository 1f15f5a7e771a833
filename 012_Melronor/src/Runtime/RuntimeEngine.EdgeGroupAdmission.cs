/*
 * Decides, during one scan, whether each edge group or work may be admitted. EdgeGroupAdmission
 * maps an edge group to its edge index and a yes/no answer. It first runs cheap rejections on the
 * sources, then checks either the single self-cycle work or every target through
 * EndpointReadyPredicate. Each start check is wrapped in a deferred closure (WorkEvaluation,
 * EdgeGroupEvaluation, WorkIdEvaluation) and run through EvaluateOrDefault with a default of
 * false. IsWorkAdmissible is asked only after that check succeeds. All closures built from one
 * scan share the same FSharpRef cells, so a write made by one start check is seen by every later
 * check in that scan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Deferred start check for one work, passed to EvaluateOrDefault. The FSharpRef fields are shared with
        /// the creating scan, so any writes CanStartWork makes to workTf, pendingEdgeTf or
        /// observationOrdinal are visible to all other closures of that scan.
        /// </summary>
        [Serializable]
        internal sealed class WorkEvaluation : FSharpFunc<Unit, bool>
        {
            /// <summary>
            /// Optional sink for ControlRuntimeDecision values. It is only handed on to
            /// CanStartWork and is never read here.
            /// </summary>
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public Melronor.Ir.ControlProjectIr ir;

            public ScanState state;

            public WorkIndex index;

            public Melronor.Ir.GuardEnvironment guardEnv;

            public FSharpFunc<string, bool> finishOf;

            /// <summary>
            /// Ref cell of per-work maps from name to ScalarValue. It is the same cell as in the
            /// creating scan, so replacing its contents here replaces it for every closure built
            /// from that scan.
            /// </summary>
            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf;

            /// <summary>
            /// Shared counter cell, passed by reference so that successive start checks within one
            /// scan continue the same sequence instead of each starting from its own copy.
            /// </summary>
            public FSharpRef<int> observationOrdinal;

            /// <summary>
            /// The work being checked. It is fixed at construction, so one instance is needed per
            /// work.
            /// </summary>
            public Melronor.Ir.IrWork w;

            [DebuggerNonUserCode]
            internal WorkEvaluation(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, Melronor.Ir.ControlProjectIr ir, ScanState state, WorkIndex index, Melronor.Ir.GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, Melronor.Ir.IrWork w)
            {
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.index = index;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.w = w;
            }

            public override bool Invoke(Unit unitVar0)
            {
                // Evaluated only when EvaluateOrDefault invokes it, not at construction.
                return CanStartWork(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, w);
            }
        }

        [Serializable]
        internal sealed class EdgeGroupEvaluation : FSharpFunc<Unit, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public Melronor.Ir.ControlProjectIr ir;

            public ScanState state;

            public WorkIndex index;

            public Melronor.Ir.GuardEnvironment guardEnv;

            public FSharpFunc<string, bool> finishOf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf;

            public FSharpRef<int> observationOrdinal;

            public Melronor.Ir.IrEdgeGroup ed;

            /// <summary>
            /// Candidate edge transfer map built by EdgeGroupAdmission. It is null (F# None) for
            /// self-cycle edge groups, because no map is built for them.
            /// </summary>
            public FSharpOption<FSharpMap<string, Melronor.Ir.ScalarValue>> candEdgeTfOpt;

            public Melronor.Ir.IrWork w;

            [DebuggerNonUserCode]
            internal EdgeGroupEvaluation(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, Melronor.Ir.ControlProjectIr ir, ScanState state, WorkIndex index, Melronor.Ir.GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, Melronor.Ir.IrEdgeGroup ed, FSharpOption<FSharpMap<string, Melronor.Ir.ScalarValue>> candEdgeTfOpt, Melronor.Ir.IrWork w)
            {
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.index = index;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.ed = ed;
                this.candEdgeTfOpt = candEdgeTfOpt;
                this.w = w;
            }

            /// <summary>
            /// Uses the edge-specific path only when a candidate map exists and EdgeTransfersToWork accepts this
            /// edge and work. In every other case, including self cycles where the option is null,
            /// it falls back to the plain CanStartWork check.
            /// </summary>
            public override bool Invoke(Unit unitVar0)
            {
                // FSharpOption None is represented as null, so this null test is the None test.
                // When it fails, execution skips straight to the plain CanStartWork fallback.
                if (this.candEdgeTfOpt != null)
                {
                    FSharpOption<FSharpMap<string, Melronor.Ir.ScalarValue>> copyOfStruct = this.candEdgeTfOpt;
                    if (EdgeTransfersToWork(this.ed, this.w))
                    {
                        // Value cannot fail here, because the option was checked to be non-null
                        // above.
                        FSharpMap<string, Melronor.Ir.ScalarValue> edgeTf = copyOfStruct.Value;
                        return CanStartWorkWithTransfer(this.observer, this.ir, this.state, this.index, this.guardEnv, this.finishOf, this.workTf, this.pendingEdgeTf, this.observationOrdinal, edgeTf, this.w);
                    }
                }

                return CanStartWork(this.observer, this.ir, this.state, this.index, this.guardEnv, this.finishOf, this.workTf, this.pendingEdgeTf, this.observationOrdinal, this.w);
            }
        }

        [Serializable]
        internal sealed class EndpointReadyPredicate : FSharpFunc<EndpointItem, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public Melronor.Ir.ControlProjectIr ir;

            public ScanState state;

            /// <summary>
            /// Per-work runtime state for the scan. An endpoint whose Ref is missing from it is
            /// never ready.
            /// </summary>
            public FSharpMap<string, WorkRuntimeState> snap;

            public WorkIndex index;

            public FSharpMap<string, Melronor.Ir.IrWork> worksById;

            /// <summary>
            /// The gate value and effOriginStage are not read here. They are only forwarded
            /// unchanged to IsWorkAdmissible.
            /// </summary>
            public bool globalGate;

            public int effOriginStage;

            public Melronor.Ir.GuardEnvironment guardEnv;

            public FSharpFunc<string, bool> finishOf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf;

            public FSharpRef<int> observationOrdinal;

            /// <summary>
            /// Shared ref to a per-work int map. It is read through contents at invocation time, so
            /// the check sees the latest value written during the scan rather than the value at
            /// construction.
            /// </summary>
            public FSharpRef<FSharpMap<string, int>> tokenNext;

            public Melronor.Ir.IrEdgeGroup ed;

            public FSharpOption<FSharpMap<string, Melronor.Ir.ScalarValue>> candEdgeTfOpt;

            [DebuggerNonUserCode]
            internal EndpointReadyPredicate(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, Melronor.Ir.ControlProjectIr ir, ScanState state, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index, FSharpMap<string, Melronor.Ir.IrWork> worksById, bool globalGate, int effOriginStage, Melronor.Ir.GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpRef<FSharpMap<string, int>> tokenNext, Melronor.Ir.IrEdgeGroup ed, FSharpOption<FSharpMap<string, Melronor.Ir.ScalarValue>> candEdgeTfOpt)
            {
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.snap = snap;
                this.index = index;
                this.worksById = worksById;
                this.globalGate = globalGate;
                this.effOriginStage = effOriginStage;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.tokenNext = tokenNext;
                this.ed = ed;
                this.candEdgeTfOpt = candEdgeTfOpt;
            }

            public override bool Invoke(EndpointItem t)
            {
                EndpointRole role = t.Role;
                EndpointRole exitRole = EndpointRole.ExitRole;
                // An exit-role endpoint counts as ready straight away. Its snap entry, phase and
                // work are never examined.
                if (role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer))
                {
                    return true;
                }

                if (MapModule.ContainsKey(t.Ref, this.snap))
                {
                    WorkRuntimeState ts = this.snap[t.Ref];
                    bool eg;
                    // The work lookup uses TryFind, so a ref present in snap but absent from
                    // worksById does not throw. It takes the eg = true branch below instead.
                    FSharpOption<Melronor.Ir.IrWork> wOpt = MapModule.TryFind(t.Ref, this.worksById);
                    if (wOpt != null)
                    {
                        FSharpOption<Melronor.Ir.IrWork> copyOfStruct = wOpt;
                        Melronor.Ir.IrWork w = copyOfStruct.Value;
                        // The start check runs here, before the phase and token tests. Any writes
                        // it makes to the shared refs therefore happen even when this target later
                        // turns out not to be Ready.
                        eg = EvaluateOrDefault(false, new EdgeGroupEvaluation(this.observer, this.ir, this.state, this.index, this.guardEnv, this.finishOf, this.workTf, this.pendingEdgeTf, this.observationOrdinal, this.ed, this.candEdgeTfOpt, w));
                    }
                    else
                    {
                        eg = true;
                    }

                    bool l;
                    if (this.ed.IsTransfer)
                    {
                        // For a transfer edge, the target must have no positive token root and a
                        // tokenNext value of at most zero. For example, tokenRootIdValue 0 with
                        // tokenNext 0 gives true, while tokenRootIdValue 3 gives false whatever
                        // tokenNext holds.
                        if (ts.tokenRootIdValue <= 0)
                        {
                            // The indexer on an F# Map throws KeyNotFoundException for a missing
                            // key. tokenNext must therefore hold an entry for every transfer
                            // target that reaches this line.
                            l = tokenNext.contents[t.Ref] <= 0;
                        }
                        else
                        {
                            l = false;
                        }
                    }
                    else
                    {
                        // Edges that are not transfers impose no token condition on their targets.
                        l = true;
                    }

                    bool tokenOk = l;
                    Phase phase = ts.phaseValue;
                    Phase ready = Phase.Ready;
                    // Phase must be exactly Ready, and both the token and work conditions must
                    // hold, before IsWorkAdmissible is asked. Otherwise the answer is false without calling it.
                    if (phase.Equals(ready, LanguagePrimitives.GenericEqualityComparer) && tokenOk && eg)
                    {
                        return IsWorkAdmissible(this.index, this.globalGate, this.effOriginStage, t.Ref);
                    }

                    return false;
                }

                // A non-exit endpoint with no snap entry is rejected.
                return false;
            }
        }

        [Serializable]
        internal sealed class EdgeGroupAdmission : FSharpFunc<Melronor.Ir.IrEdgeGroup, Tuple<int, bool>>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public Melronor.Ir.ControlProjectIr ir;

            public ScanState state;

            public FSharpMap<string, WorkRuntimeState> snap;

            public WorkIndex index;

            public FSharpMap<string, Melronor.Ir.IrWork> worksById;

            public bool globalGate;

            public int effOriginStage;

            public Melronor.Ir.GuardEnvironment guardEnv;

            public FSharpFunc<string, bool> finishOf;

            /// <summary>
            /// Used only by FlowTransferPredicateAlt, together with anyTokenByFlow, to test each
            /// source of the edge group.
            /// </summary>
            public FSharpSet<Tuple<string, string>> productFlows;

            /// <summary>
            /// The flow exit specs, tfOf, ownOf, wmOf, tokOf and specOf are used only as inputs to
            /// BuildEdgeTf when building the candidate edge transfer map.
            /// </summary>
            public FSharpMap<string, int> flowExitSpecs;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf;

            public FSharpFunc<string, FSharpMap<string, Melronor.Ir.ScalarValue>> tfOf;

            public FSharpFunc<string, FSharpSet<string>> ownOf;

            public FSharpFunc<string, FSharpSet<string>> wmOf;

            public FSharpRef<int> observationOrdinal;

            public FSharpMap<Tuple<string, string>, bool> anyTokenByFlow;

            public FSharpRef<FSharpMap<string, int>> tokenNext;

            public FSharpFunc<string, int> tokOf;

            public FSharpFunc<string, int> specOf;

            /// <summary>
            /// Edge indexes that reject an edge group outright, checked after the consumption test
            /// and before any flow or start checks.
            /// </summary>
            public HashSet<int> snapHeteroBlocked;

            [DebuggerNonUserCode]
            internal EdgeGroupAdmission(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, Melronor.Ir.ControlProjectIr ir, ScanState state, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index, FSharpMap<string, Melronor.Ir.IrWork> worksById, bool globalGate, int effOriginStage, Melronor.Ir.GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<string, int> flowExitSpecs, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf, FSharpFunc<string, FSharpMap<string, Melronor.Ir.ScalarValue>> tfOf, FSharpFunc<string, FSharpSet<string>> ownOf, FSharpFunc<string, FSharpSet<string>> wmOf, FSharpRef<int> observationOrdinal, FSharpMap<Tuple<string, string>, bool> anyTokenByFlow, FSharpRef<FSharpMap<string, int>> tokenNext, FSharpFunc<string, int> tokOf, FSharpFunc<string, int> specOf, HashSet<int> snapHeteroBlocked)
            {
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.snap = snap;
                this.index = index;
                this.worksById = worksById;
                this.globalGate = globalGate;
                this.effOriginStage = effOriginStage;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.productFlows = productFlows;
                this.flowExitSpecs = flowExitSpecs;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.tfOf = tfOf;
                this.ownOf = ownOf;
                this.wmOf = wmOf;
                this.observationOrdinal = observationOrdinal;
                this.anyTokenByFlow = anyTokenByFlow;
                this.tokenNext = tokenNext;
                this.tokOf = tokOf;
                this.specOf = specOf;
                this.snapHeteroBlocked = snapHeteroBlocked;
            }

            public override Tuple<int, bool> Invoke(Melronor.Ir.IrEdgeGroup ed)
            {
                // Every rejection still returns the edge index paired with false, so the caller
                // gets an answer for each edge group it asks about. An explicit reset edge is
                // never admitted through this path.
                if (!ListModule.ForAll(new EndpointKnownPredicate(this.snap), ed.Sources) || ed.IsExplicitReset)
                {
                    return new Tuple<int, bool>(ed.EdgeIndex, false);
                }

                // Produces one value per source, in the same order as Sources. These values are
                // compared against state.edgeConsumed for this edge index.
                FSharpList<int> gens = ListModule.Map(new EndpointTokenSelector(this.snap), ed.Sources);
                // The consumption and blocked-set tests come before the flow predicate,
                // BuildEdgeTf and any start check. A rejected edge therefore never reaches the
                // start checks that may write to the shared refs.
                if (!isEdgeUnconsumed(this.state.edgeConsumed, ed.EdgeIndex, gens) || snapHeteroBlocked.Contains(ed.EdgeIndex))
                {
                    return new Tuple<int, bool>(ed.EdgeIndex, false);
                }

                // ForAll stops at the first source that fails, so sources after it are not
                // examined.
                if (!ListModule.ForAll(new FlowTransferPredicateAlt(this.snap, this.worksById, this.productFlows, this.anyTokenByFlow, ed), ed.Sources))
                {
                    return new Tuple<int, bool>(ed.EdgeIndex, false);
                }

                FSharpOption<FSharpMap<string, Melronor.Ir.ScalarValue>> candEdgeTfOpt;
                // The edge transfer map is built only for edges that are not self cycles. Self
                // cycles check their source work with plain CanStartWork and never need the map.
                if (!ed.IsSelfCycle)
                {
                    candEdgeTfOpt = FSharpOption<FSharpMap<string, Melronor.Ir.ScalarValue>>.Some(BuildEdgeTf(this.flowExitSpecs, this.tfOf, this.ownOf, this.wmOf, this.tokOf, this.specOf, ed));
                }
                else
                {
                    candEdgeTfOpt = null;
                }

                FSharpOption<FSharpMap<string, Melronor.Ir.ScalarValue>> candEdgeTfOpt2 = candEdgeTfOpt;
                int item = ed.EdgeIndex;
                bool item2;
                if (ed.IsSelfCycle)
                {
                    // A self cycle is judged by the work of its first source alone. Head throws on
                    // an empty list, so a self-cycle edge group must have at least one source.
                    string selfRef = ed.Sources.Head.Ref;
                    FSharpOption<Melronor.Ir.IrWork> wOpt = MapModule.TryFind(selfRef, this.worksById);
                    bool eg;
                    // A source with no IrWork entry is treated as passing the work check. It still
                    // has to pass IsWorkAdmissible.
                    if (wOpt != null)
                    {
                        FSharpOption<Melronor.Ir.IrWork> copyOfStruct = wOpt;
                        Melronor.Ir.IrWork w = copyOfStruct.Value;
                        // A plain WorkEvaluation is used rather than EdgeGroupEvaluation, so no
                        // edge transfer map is applied to the self-cycle work.
                        eg = EvaluateOrDefault(false, new WorkEvaluation(this.observer, this.ir, this.state, this.index, this.guardEnv, this.finishOf, this.workTf, this.pendingEdgeTf, this.observationOrdinal, w));
                    }
                    else
                    {
                        eg = true;
                    }

                    // IsWorkAdmissible is consulted only after the work check passes. A failed work check
                    // rejects the edge without calling it.
                    if (eg)
                    {
                        item2 = IsWorkAdmissible(this.index, this.globalGate, this.effOriginStage, selfRef);
                    }
                    else
                    {
                        item2 = false;
                    }
                }
                else
                {
                    // Every target must be ready. ForAll stops at the first failure, so later
                    // targets' start checks do not run. An edge group with an empty Targets list
                    // is admitted, because ForAll over an empty list returns true.
                    item2 = ListModule.ForAll(new EndpointReadyPredicate(this.observer, this.ir, this.state, this.snap, this.index, this.worksById, this.globalGate, this.effOriginStage, this.guardEnv, this.finishOf, this.workTf, this.pendingEdgeTf, this.observationOrdinal, this.tokenNext, ed, candEdgeTfOpt2), ed.Targets);
                }

                // The first element is always ed.EdgeIndex, whichever branch decided the second
                // element.
                return new Tuple<int, bool>(item, item2);
            }
        }

        [Serializable]
        internal sealed class WorkIdEvaluation : FSharpFunc<Unit, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public Melronor.Ir.ControlProjectIr ir;

            public ScanState state;

            public WorkIndex index;

            public FSharpMap<string, Melronor.Ir.IrWork> worksById;

            public Melronor.Ir.GuardEnvironment guardEnv;

            public FSharpFunc<string, bool> finishOf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf;

            public FSharpRef<int> observationOrdinal;

            public string wid;

            [DebuggerNonUserCode]
            internal WorkIdEvaluation(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, Melronor.Ir.ControlProjectIr ir, ScanState state, WorkIndex index, FSharpMap<string, Melronor.Ir.IrWork> worksById, Melronor.Ir.GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, string wid)
            {
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.index = index;
                this.worksById = worksById;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.wid = wid;
            }

            public override bool Invoke(Unit unitVar0)
            {
                // The indexer on worksById runs only when this closure is invoked. The lookup
                // therefore happens inside EvaluateOrDefault, not when the closure is built, and a
                // wid missing from worksById throws at that point.
                return CanStartWork(this.observer, this.ir, this.state, this.index, this.guardEnv, this.finishOf, this.workTf, this.pendingEdgeTf, this.observationOrdinal, this.worksById[this.wid]);
            }
        }

        /// <summary>
        /// Admits a work by id. EvaluateOrDefault must accept the start check before IsWorkAdmissible is consulted.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdAdmission : FSharpFunc<string, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public Melronor.Ir.ControlProjectIr ir;

            public ScanState state;

            public WorkIndex index;

            public FSharpMap<string, Melronor.Ir.IrWork> worksById;

            public bool globalGate;

            public int effOriginStage;

            public Melronor.Ir.GuardEnvironment guardEnv;

            public FSharpFunc<string, bool> finishOf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf;

            public FSharpRef<int> observationOrdinal;

            [DebuggerNonUserCode]
            internal WorkIdAdmission(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, Melronor.Ir.ControlProjectIr ir, ScanState state, WorkIndex index, FSharpMap<string, Melronor.Ir.IrWork> worksById, bool globalGate, int effOriginStage, Melronor.Ir.GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal)
            {
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.index = index;
                this.worksById = worksById;
                this.globalGate = globalGate;
                this.effOriginStage = effOriginStage;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
            }

            public override bool Invoke(string wid)
            {
                // A fresh closure is built for each wid, so the same admission instance can be
                // applied to many ids. All of those closures still share the scan's ref cells.
                if (EvaluateOrDefault(false, new WorkIdEvaluation(this.observer, this.ir, this.state, this.index, this.worksById, this.guardEnv, this.finishOf, this.workTf, this.pendingEdgeTf, this.observationOrdinal, wid)))
                {
                    return IsWorkAdmissible(this.index, this.globalGate, this.effOriginStage, wid);
                }

                return false;
            }
        }

        [Serializable]
        internal sealed class EndpointNamer : FSharpFunc<EndpointItem, string>
        {
            [DebuggerNonUserCode]
            internal EndpointNamer()
            {
            }

            public override string Invoke(EndpointItem target)
            {
                // Projects an endpoint to its Ref string, for example to turn a target list into a
                // list of work ids.
                return target.Ref;
            }

            /// <summary>
            /// The namer holds no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly EndpointNamer Instance = new EndpointNamer();
        }

        [Serializable]
        internal sealed class SnapFilter : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [DebuggerNonUserCode]
            internal SnapFilter(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(EndpointItem target)
            {
                // Keeps only endpoints whose Ref has an entry in the scan snapshot. Endpoints
                // without runtime state, such as exit endpoints, drop out.
                return MapModule.ContainsKey(target.Ref, this.snap);
            }
        }

        [Serializable]
        internal sealed partial class MutexAdmissionCheck : FSharpFunc<Melronor.Ir.IrMutex, bool>
        {
            /// <summary>
            /// Snapshot of per-work runtime state that the mutex check reads.
            /// </summary>
            public FSharpMap<string, WorkRuntimeState> snap;

            /// <summary>
            /// The start and reset signal maps are held in ref cells, so replacing a map here is
            /// visible to every holder of the same cell within the scan.
            /// </summary>
            public FSharpRef<FSharpMap<string, bool>> startSig;

            public FSharpRef<FSharpMap<string, bool>> resetSig;

            /// <summary>
            /// Ref cell of per-work flags, shared in the same way as the signal maps.
            /// </summary>
            public FSharpRef<FSharpMap<string, bool>> selfRearm;

            /// <summary>
            /// Shared ref to a set of reserved ids. Additions made through it are seen by any later
            /// check that reads the same cell.
            /// </summary>
            public FSharpRef<FSharpSet<string>> admissionReserved;

            /// <summary>
            /// Fixed set of target ids captured for this check. Unlike the fields above, it is a
            /// plain value rather than a ref cell.
            /// </summary>
            public FSharpSet<string> targets;
        }
    }
}
