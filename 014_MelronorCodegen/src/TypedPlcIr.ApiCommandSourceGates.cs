/*
 * Builds Boolean and integer guard expressions for generated PLC logic as F# function objects that
 * list and option helpers call one element at a time. IncomingEdgeGuardSelector is the main path.
 * For each edge group that touches a work, it first requires every source to be a known work. It
 * then maps the sources through SourceFinishGate and ExecIdOrderComparer and ANDs both results
 * with a head term. ApiCommandGate turns an API round into a command-input gate, and
 * WorkHasOutputsPredicate with its matcher helpers decides whether a work drives any outputs. The
 * closures share symbol dictionaries keyed by work Id, and ExecIdOrderComparer hands the shared
 * name set, variable list and consumed-symbol map to GetOrCreateEdgeConsumedSymbol on every call.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class TypedPlcIr {
    internal sealed partial class CurrentEndpointPredicate : FSharpFunc<EndpointItem, bool> {
        internal CurrentEndpointPredicate(string cur) {
            this.cur = cur;
        }

        /// <summary>
        /// Static string.Equals is an ordinal comparison that accepts nulls, so an endpoint whose
        /// Ref is null matches only when cur is also null.
        /// </summary>
        public override bool Invoke(EndpointItem s) {
            return string.Equals(s.Ref, cur);
        }
    }

    /// <summary>
    /// Maps an API round to an optional gate: Some(command input AND auto permit) for rounds
    /// commanded by this work that have a registered command-input symbol, otherwise None.
    /// </summary>
    [Serializable]
    internal sealed class ApiCommandGate : FSharpFunc<IrApiRound, FSharpOption<ScalarExpression>> {
        public Dictionary<Tuple<string, string>, string> apiCmdInByRound;
        public IrWork w;
        public ScalarExpression autoPermitGate;

        internal ApiCommandGate(Dictionary<Tuple<string, string>, string> apiCmdInByRound, IrWork w, ScalarExpression autoPermitGate) {
            this.apiCmdInByRound = apiCmdInByRound;
            this.w = w;
            this.autoPermitGate = autoPermitGate;
        }

        public override FSharpOption<ScalarExpression> Invoke(IrApiRound r) {
            // Rounds whose command work is a different work contribute nothing here.
            if (!string.Equals(r.CommandWorkId, w.Id)) {
                return FSharpOption<ScalarExpression>.None;
            }
            // The key is the (SystemName, ApiName) pair. A round with no entry yields None rather
            // than throwing.
            if (apiCmdInByRound.TryGetValue(new Tuple<string, string>(r.SystemName, r.ApiName), out string cmdInSymbol)) {
                ScalarExpression cmdIn = ScalarExpression.NewScalarBoundReference(cmdInSymbol, ScalarKind.BooleanKind, "BOOL");
                // The command input fires the work only while autoPermitGate also holds.
                return FSharpOption<ScalarExpression>.Some(sAnd(cmdIn, autoPermitGate));
            }
            return FSharpOption<ScalarExpression>.None;
        }
    }

    /// <summary>
    /// Used for self-cycle edge groups, where the work counts as touched when it appears among the
    /// sources.
    /// </summary>
    [Serializable]
    internal sealed class EndpointWorkIdPredicate : FSharpFunc<EndpointItem, bool> {
        public IrWork w;

        internal EndpointWorkIdPredicate(IrWork w) {
            this.w = w;
        }

        public override bool Invoke(EndpointItem s) {
            return string.Equals(s.Ref, w.Id);
        }
    }

    /// <summary>
    /// Used for ordinary edge groups, where the work counts as touched only when it appears among
    /// the targets.
    /// </summary>
    [Serializable]
    internal sealed class TargetWorkIdPredicate : FSharpFunc<EndpointItem, bool> {
        public IrWork w;

        internal TargetWorkIdPredicate(IrWork w) {
            this.w = w;
        }

        public override bool Invoke(EndpointItem t) {
            return string.Equals(t.Ref, w.Id);
        }
    }

    /// <summary>
    /// Stateless projection of an endpoint to its Ref, so a single shared instance is reused.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefSelector3 : FSharpFunc<EndpointItem, string> {
        internal static readonly EndpointRefSelector3 Instance = new EndpointRefSelector3();

        internal EndpointRefSelector3() {
        }

        public override string Invoke(EndpointItem s) {
            return s.Ref;
        }
    }

    /// <summary>
    /// Lets the guard selector drop edge groups that reference any source Id absent from the work
    /// map.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdExistsPredicate : FSharpFunc<string, bool> {
        public FSharpMap<string, IrWork> byWorkId;

        internal WorkIdExistsPredicate(FSharpMap<string, IrWork> byWorkId) {
            this.byWorkId = byWorkId;
        }

        public override bool Invoke(string key) {
            return byWorkId.ContainsKey(key);
        }
    }

    /// <summary>
    /// Produces "token root &gt; 0" for a work. The dictionary indexer throws if the work has no
    /// token-root symbol, so every work passed here needs an entry in wTokenRoot.
    /// </summary>
    [Serializable]
    internal sealed class TokenRootPositive : FSharpFunc<IrWork, ScalarExpression> {
        public Dictionary<string, string> wTokenRoot;

        internal TokenRootPositive(Dictionary<string, string> wTokenRoot) {
            this.wTokenRoot = wTokenRoot;
        }

        public override ScalarExpression Invoke(IrWork fw) {
            ScalarExpression tokenRoot = ScalarExpression.NewScalarBoundReference(wTokenRoot[fw.Id], ScalarKind.IntegerKind, "DINT");
            return ScalarExpression.NewScalarBinary(">", tokenRoot, ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)));
        }
    }

    /// <summary>
    /// Selects the non-origin, token-bearing works that share both system and flow with the source
    /// work sw.
    /// </summary>
    [Serializable]
    internal sealed class SameFlowTokenBearingFilter : FSharpFunc<IrWork, bool> {
        public FSharpSet<string> tokenBearingWorkIds;
        public IrWork sw;

        internal SameFlowTokenBearingFilter(FSharpSet<string> tokenBearingWorkIds, IrWork sw) {
            this.tokenBearingWorkIds = tokenBearingWorkIds;
            this.sw = sw;
        }

        public override bool Invoke(IrWork fw) {
            if (fw.IsOriginWork) {
                return false;
            }
            bool sameFlow = string.Equals(fw.SystemName, sw.SystemName) && string.Equals(fw.FlowName, sw.FlowName);
            // The source itself passes this filter when it is token-bearing, so its own token is
            // also part of the peer disjunction.
            return sameFlow && SetModule.Contains<string>(fw.Id, tokenBearingWorkIds);
        }
    }

    /// <summary>
    /// Builds the finish condition for one source of an edge group. The result depends on whether
    /// the edge is a transfer, whether the source is an origin work, and whether its flow is a
    /// product flow.
    /// </summary>
    [Serializable]
    internal sealed class SourceFinishGate : FSharpFunc<string, ScalarExpression> {
        public ControlProjectIr ir;
        public Dictionary<string, string> wFinishSnap;
        public Dictionary<string, string> wTokenRoot;
        public FSharpSet<Tuple<string, string>> productFlows;
        public FSharpSet<string> tokenBearingWorkIds;
        public FSharpMap<string, IrWork> byWorkId;
        public IrEdgeGroup ed;

        internal SourceFinishGate(ControlProjectIr ir, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTokenRoot, FSharpSet<Tuple<string, string>> productFlows, FSharpSet<string> tokenBearingWorkIds, FSharpMap<string, IrWork> byWorkId, IrEdgeGroup ed) {
            this.ir = ir;
            this.wFinishSnap = wFinishSnap;
            this.wTokenRoot = wTokenRoot;
            this.productFlows = productFlows;
            this.tokenBearingWorkIds = tokenBearingWorkIds;
            this.byWorkId = byWorkId;
            this.ed = ed;
        }

        public override ScalarExpression Invoke(string srcId) {
            // The indexer throws on an unknown Id. The guard selector rejects edge groups with
            // unknown sources before mapping them here.
            IrWork source = byWorkId[srcId];
            // Non-transfer edges and origin sources need only the finished snapshot, with no token
            // condition.
            if (!ed.IsTransfer || source.IsOriginWork) {
                return ScalarExpression.NewScalarBoundReference(wFinishSnap[srcId], ScalarKind.BooleanKind, "BOOL");
            }
            // In a product flow, a transfer requires the source to be finished and to hold a token
            // (root > 0).
            if (SetModule.Contains<Tuple<string, string>>(new Tuple<string, string>(source.SystemName, source.FlowName), productFlows)) {
                ScalarExpression finished = ScalarExpression.NewScalarBoundReference(wFinishSnap[srcId], ScalarKind.BooleanKind, "BOOL");
                ScalarExpression hasToken = ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(wTokenRoot[srcId], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)));
                return sAnd(finished, hasToken);
            }
            // Otherwise the gate depends on peers in the source's flow that can carry tokens.
            FSharpList<IrWork> peers = ListModule.Filter<IrWork>(new SameFlowTokenBearingFilter(tokenBearingWorkIds, source), ir.Works);
            FSharpList<ScalarExpression> peerTokens = ListModule.Map<IrWork, ScalarExpression>(new TokenRootPositive(wTokenRoot), peers);
            // With no token-bearing peers, no token condition can apply, so the plain finished
            // snapshot is used.
            if (peerTokens.IsEmpty) {
                return ScalarExpression.NewScalarBoundReference(wFinishSnap[srcId], ScalarKind.BooleanKind, "BOOL");
            }
            ScalarExpression finishedSnap = ScalarExpression.NewScalarBoundReference(wFinishSnap[srcId], ScalarKind.BooleanKind, "BOOL");
            ScalarExpression ownToken = ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(wTokenRoot[srcId], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)));
            // Finished AND (no peer holds a token OR the source holds one). Example: for peers A
            // (the source) and B, with B's root at 2 and A's at 0, the OR is false and the gate is
            // closed. Once A's root is 1, the gate reduces to A's finished snapshot.
            return sAnd(finishedSnap, SimplifyOr(sNot(sOrAll(peerTokens)), ownToken));
        }
    }

    /// <summary>
    /// Curried two-argument closure for MapIndexed. It receives each source's position in the edge
    /// group along with its Id.
    /// </summary>
    [Serializable]
    internal sealed class ExecIdOrderComparer : OptimizedClosures.FSharpFunc<int, string, ScalarExpression> {
        public HashSet<string> usedNames;
        public List<PlcVarSpec> vars;
        public Dictionary<string, string> wExecId;
        public Dictionary<Tuple<int, int>, string> edgeConsumedSym;
        public IrEdgeGroup ed;

        internal ExecIdOrderComparer(HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, string> wExecId, Dictionary<Tuple<int, int>, string> edgeConsumedSym, IrEdgeGroup ed) {
            this.usedNames = usedNames;
            this.vars = vars;
            this.wExecId = wExecId;
            this.edgeConsumedSym = edgeConsumedSym;
            this.ed = ed;
        }

        public override ScalarExpression Invoke(int idx, string srcId) {
            // The consumed symbol is looked up or created per edge group and source position,
            // using the shared name set, variable list and symbol map.
            string consumedSymbol = GetOrCreateEdgeConsumedSymbol(usedNames, vars, edgeConsumedSym, ed, idx, srcId);
            ScalarExpression execId = ScalarExpression.NewScalarBoundReference(wExecId[srcId], ScalarKind.IntegerKind, "DINT");
            ScalarExpression consumed = ScalarExpression.NewScalarBoundReference(consumedSymbol, ScalarKind.IntegerKind, "DINT");
            // Holds only while the source's execution Id is ahead of the value last consumed for
            // this slot. For example, execId 5 against consumed 4 is true, while 5 against 5 is
            // false, so one source execution satisfies the guard only until consumed catches up.
            return ScalarExpression.NewScalarBinary(">", execId, consumed);
        }
    }

    /// <summary>
    /// Turns one edge group into an optional guard for work w: None when the group does not concern
    /// w or names an unknown source, otherwise a conjunction of head, finish gate and exec-order
    /// gate.
    /// </summary>
    [Serializable]
    internal sealed class IncomingEdgeGuardSelector : FSharpFunc<IrEdgeGroup, FSharpOption<ScalarExpression>> {
        public ControlProjectIr ir;
        public HashSet<string> usedNames;
        public List<PlcVarSpec> vars;
        public Dictionary<string, string> wGoingSnap;
        public Dictionary<string, string> wFinishSnap;
        public Dictionary<string, string> wExecId;
        public Dictionary<string, string> wTokenRoot;
        public FSharpSet<Tuple<string, string>> productFlows;
        public FSharpSet<string> tokenBearingWorkIds;
        public FSharpMap<string, IrWork> byWorkId;
        public Dictionary<Tuple<int, int>, string> edgeConsumedSym;
        public IrWork w;
        public ScalarExpression readySnap;

        internal IncomingEdgeGuardSelector(ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wExecId, Dictionary<string, string> wTokenRoot, FSharpSet<Tuple<string, string>> productFlows, FSharpSet<string> tokenBearingWorkIds, FSharpMap<string, IrWork> byWorkId, Dictionary<Tuple<int, int>, string> edgeConsumedSym, IrWork w, ScalarExpression readySnap) {
            this.ir = ir;
            this.usedNames = usedNames;
            this.vars = vars;
            this.wGoingSnap = wGoingSnap;
            this.wFinishSnap = wFinishSnap;
            this.wExecId = wExecId;
            this.wTokenRoot = wTokenRoot;
            this.productFlows = productFlows;
            this.tokenBearingWorkIds = tokenBearingWorkIds;
            this.byWorkId = byWorkId;
            this.edgeConsumedSym = edgeConsumedSym;
            this.w = w;
            this.readySnap = readySnap;
        }

        public override FSharpOption<ScalarExpression> Invoke(IrEdgeGroup ed) {
            // A self-cycle is matched through its sources because the work both ends and restarts
            // it; other groups are matched through their targets.
            bool touchesWork = ed.IsSelfCycle
                ? ListModule.Exists<EndpointItem>(new EndpointWorkIdPredicate(w), ed.Sources)
                : ListModule.Exists<EndpointItem>(new TargetWorkIdPredicate(w), ed.Targets);
            if (!touchesWork) {
                return FSharpOption<ScalarExpression>.None;
            }
            FSharpList<string> sourceIds = ListModule.Map<EndpointItem, string>(EndpointRefSelector3.Instance, ed.Sources);
            // Any source Id missing from byWorkId discards the whole group, which keeps the later
            // indexer lookups within known Ids.
            if (!ListModule.ForAll<string>(new WorkIdExistsPredicate(byWorkId), sourceIds)) {
                return FSharpOption<ScalarExpression>.None;
            }
            // Every source must pass its own finish gate; sAndAll combines one term per source.
            ScalarExpression finishGate = sAndAll(ListModule.Map<string, ScalarExpression>(new SourceFinishGate(ir, wFinishSnap, wTokenRoot, productFlows, tokenBearingWorkIds, byWorkId, ed), sourceIds));
            // Every source must also have advanced its execution Id past the value consumed for
            // its position.
            ScalarExpression execOrderGate = sAndAll(ListModule.MapIndexed<string, ScalarExpression>(new ExecIdOrderComparer(usedNames, vars, wExecId, edgeConsumedSym, ed), sourceIds));
            // A self-cycle may re-fire only when w is not currently going; other edges use the
            // supplied ready snapshot.
            ScalarExpression head = ed.IsSelfCycle
                ? sNot(ScalarExpression.NewScalarBoundReference(wGoingSnap[w.Id], ScalarKind.BooleanKind, "BOOL"))
                : readySnap;
            FSharpList<ScalarExpression> terms =
                FSharpList<ScalarExpression>.Cons(head,
                    FSharpList<ScalarExpression>.Cons(finishGate,
                        FSharpList<ScalarExpression>.Cons(execOrderGate, FSharpList<ScalarExpression>.Empty)));
            // The three terms are ANDed in the order head, finish, exec order.
            return FSharpOption<ScalarExpression>.Some(sAndAll(terms));
        }
    }

    /// <summary>
    /// Matches a call binding that targets work tw and declares at least one output in its IO
    /// specs.
    /// </summary>
    [Serializable]
    internal sealed class CallSpecOutputMatcher : FSharpFunc<IrCallSpec, bool> {
        public IrWork tw;

        internal CallSpecOutputMatcher(IrWork tw) {
            this.tw = tw;
        }

        public override bool Invoke(IrCallSpec cb) {
            // A target is accepted by plain Id, by qualified Id, or by source name within the same
            // system, so bindings written in any of these forms still match.
            bool targetsWork = string.Equals(tw.Id, cb.TargetWorkId)
                || string.Equals(tw.QualifiedId, cb.TargetWorkId)
                || (string.Equals(tw.SystemName, cb.TargetSystemName) && string.Equals(tw.SourceName, cb.TargetWorkId));
            if (!targetsWork) {
                return false;
            }
            // The IO specs are parsed for each candidate binding, and only non-empty outputs
            // count.
            return !StructuredIoSpec.parseSpecs(cb.IoSpecs).Outputs.IsEmpty;
        }
    }

    /// <summary>
    /// True when work cw has any call binding that targets tw with outputs.
    /// </summary>
    [Serializable]
    internal sealed class CallBindingMatcher : FSharpFunc<IrWork, bool> {
        public IrWork tw;

        internal CallBindingMatcher(IrWork tw) {
            this.tw = tw;
        }

        public override bool Invoke(IrWork cw) {
            return ListModule.Exists<IrCallSpec>(new CallSpecOutputMatcher(tw), cw.CallBindings);
        }
    }

    /// <summary>
    /// A work has outputs either directly through its own IO specs or indirectly through another
    /// work's call binding.
    /// </summary>
    [Serializable]
    internal sealed class WorkHasOutputsPredicate : FSharpFunc<IrWork, bool> {
        public ControlProjectIr ir;

        internal WorkHasOutputsPredicate(ControlProjectIr ir) {
            this.ir = ir;
        }

        public override bool Invoke(IrWork tw) {
            ParsedIoSummary summary = StructuredIoSpec.parseSpecs(tw.IoSpecs);
            if (!summary.Outputs.IsEmpty) {
                return true;
            }
            // The fallback scans the call bindings of every work in the project, so each query
            // walks the whole work list.
            return ListModule.Exists<IrWork>(new CallBindingMatcher(tw), ir.Works);
        }
    }

    /// <summary>
    /// Stateless Id projection, shared through a single instance.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector5 : FSharpFunc<IrWork, string> {
        internal static readonly WorkIdSelector5 Instance = new WorkIdSelector5();

        internal WorkIdSelector5() {
        }

        public override string Invoke(IrWork x) {
            return x.Id;
        }
    }

    /// <summary>
    /// True when a mutex pairs w with a different work that is in the actuated set; mutexes that do
    /// not involve w are ignored.
    /// </summary>
    [Serializable]
    internal sealed class MutexPartnerActuatedPredicate : FSharpFunc<IrMutex, bool> {
        public FSharpSet<string> actuatedWorkIdSet;
        public IrWork w;

        internal MutexPartnerActuatedPredicate(FSharpSet<string> actuatedWorkIdSet, IrWork w) {
            this.actuatedWorkIdSet = actuatedWorkIdSet;
            this.w = w;
        }

        public override bool Invoke(IrMutex m) {
            string partner;
            if (string.Equals(m.Left, w.Id)) {
                partner = m.Right;
            } else if (string.Equals(m.Right, w.Id)) {
                partner = m.Left;
            } else {
                return false;
            }
            // A mutex pairing w with itself has no real partner and is skipped.
            if (string.Equals(partner, w.Id)) {
                return false;
            }
            // Only the partner's membership in the actuated set decides the result; w's own
            // actuation is not checked.
            return actuatedWorkIdSet.Contains(partner);
        }
    }

    /// <summary>
    /// Selects the HMI jog tag bindings that belong to work w, matched by Id.
    /// </summary>
    [Serializable]
    internal sealed class JogBindingWorkMatcher : FSharpFunc<HmiJogTagBinding, bool> {
        public IrWork w;

        internal JogBindingWorkMatcher(IrWork w) {
            this.w = w;
        }

        public override bool Invoke(HmiJogTagBinding jb) {
            return string.Equals(jb.WorkId, w.Id);
        }
    }

    [Serializable]
    internal sealed partial class GateTripleThunk : FSharpFunc<Unit, Tuple<ScalarExpression, ScalarExpression, ScalarExpression>> {
        /// <summary>
        /// The fields below are captured state for a closure from Unit to a triple of scalar
        /// expressions. The dictionary, set and map fields carry the same kinds of work-keyed
        /// symbol tables that the gate classes above take.
        /// </summary>
        public ControlProjectIr ir;
        public HashSet<string> usedNames;
        public List<PlcVarSpec> vars;
        public OriginPostureSummary originSummary;
        public bool hasOriginFlow;
        public string hmiCommOk;
        public string hmiPbEstop;
        public string hmiPbManual;
        public string hmiPbStart;
        public string hmiPbStop;
        public string hmiPbHold;
        public string hmiStHoming;
        public string hmiStAutoReady;
        public string hmiStAutoRun;
        public string hmiStHold;
        public string hmiModeManual;
        public string hmiRunActive;
        public string hmiAnyFault;
        public Dictionary<string, string> workSid;
        public Dictionary<string, string> wGoingSnap;
        public Dictionary<string, string> wFinishSnap;
        public Dictionary<string, string> wExecId;
        public Dictionary<string, string> wTokenRoot;
        public Dictionary<string, string> wCmdStart;
        public Dictionary<string, string> wJogReq;
        public Dictionary<string, string> wTailSnap;
        public FSharpSet<string> autoEntrySet;
        public FSharpSet<Tuple<string, string>> productFlows;
        public FSharpSet<string> tokenBearingWorkIds;
        public FSharpMap<string, IrWork> byWorkId;
        public Dictionary<Tuple<string, string>, string> apiCmdInByRound;
        public string hmiAutoExecPermit;
        public string hmiOrgExecPermit;
        public ScalarExpression hmiHomReqExpr;
        public Dictionary<string, string> wLatchMem;
        public Dictionary<Tuple<int, int>, string> edgeConsumedSym;
        /// <summary>
        /// The list of edge groups captured under the guard-gate name, held together with Work and
        /// the symbol tables above.
        /// </summary>
        public FSharpList<IrEdgeGroup> incomingEdgesForGuardGate;
        public IrWork Work;
    }
}
