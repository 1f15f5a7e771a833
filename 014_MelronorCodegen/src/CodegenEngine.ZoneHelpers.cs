using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// Token plan of the ST profile: the materialized token fields become per-work registers,
        /// each work's token assignments are compiled once against the guard bindings, and the
        /// fields not excluded from matching are compared on multi-source transfer joins. No
        /// materialized field means no token registers at all (None).
        /// </summary>
        internal static FSharpOption<StTokenPlan> stTokenPlan(ControlProjectIr ir, GuardEnvironment env)
        {
            FSharpList<Tuple<string, ScalarKind, ScalarValue>> fields = ClosedInitialGuard.materializedTokenFields(env);
            // Parts of two or more product kinds may meet at a multi-source transfer join, where
            // the scan kernel compares their join-match fields (BlockHeteroJoinEdges): those
            // fields become registers as well.
            if (ClosedInitialGuard.hasMultiSourceTransferJoin(ir) && ClosedInitialGuard.productKindOfCommandWork(ir).Select(kv => kv.Value).Distinct().Count() >= 2)
            {
                HashSet<string> planned = new HashSet<string>(fields.Select(f => f.Item1), StringComparer.Ordinal);
                fields = ListModule.OfSeq(env.GuardProductFields.Where(f => planned.Contains(f.Name) || !f.ExcludedFromMatch).SelectMany(f => ClosedInitialGuard.tokenFieldSlot(env, f, null)));
            }
            if (fields.IsEmpty)
            {
                return null;
            }
            List<Tuple<string, FSharpList<Tuple<string, ScalarExpression>>>> programs = new List<Tuple<string, FSharpList<Tuple<string, ScalarExpression>>>>();
            foreach (IrWork w in ir.Works)
            {
                List<Tuple<string, ScalarExpression>> assigns = new List<Tuple<string, ScalarExpression>>();
                foreach (TokenAssignOp op in w.TokenOps)
                {
                    FSharpResult<ScalarExpression, TypedInputError> compiled = TypedInput.compileExecution(ir.LanguageVersion, IrInputBindings.workScope(w), env.GuardBindings, op.ExprText);
                    if (compiled.IsError)
                    {
                        throw new GuardInputUnavailableException($"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: TOKEN_ASSIGN_{compiled.ErrorValue.Code} [token.{op.Field}] {compiled.ErrorValue.Message} (work {w.Id}: token.{op.Field} = {op.ExprText}).", $"token.{op.Field}", "");
                    }
                    assigns.Add(new Tuple<string, ScalarExpression>(op.Field, compiled.ResultValue));
                }
                if (assigns.Count > 0)
                {
                    programs.Add(new Tuple<string, FSharpList<Tuple<string, ScalarExpression>>>(w.Id, ListModule.OfSeq(assigns)));
                }
            }
            HashSet<string> materialized = new HashSet<string>(StringComparer.Ordinal);
            foreach (Tuple<string, ScalarKind, ScalarValue> f in fields)
            {
                materialized.Add(f.Item1);
            }
            List<string> joinFields = new List<string>();
            foreach (IrScalarField f in env.GuardProductFields)
            {
                if (!f.ExcludedFromMatch && materialized.Contains(f.Name))
                {
                    joinFields.Add(f.Name);
                }
            }
            bool hetero = joinFields.Count > 0 && ClosedInitialGuard.hasMultiSourceTransferJoin(ir);
            return FSharpOption<StTokenPlan>.Some(new StTokenPlan(env, fields, MapModule.OfSeq(programs), new FSharpSet<string>(joinFields), hetero, hetero));
        }

        /// <summary>
        /// Seeds a new token for a Ready product command work: the next token id becomes its root
        /// and every planned field starts from the product's initial value, unwritten.
        /// </summary>
        internal static void EmitTokenRootSeed(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, string indent, string wid, string productKind)
        {
            string sid = safeStId(wid);
            sb.AppendLine($"{indent}W_{sid}_TOKEN_ROOT := NEXT_TOKEN_ID;");
            sb.AppendLine($"{indent}NEXT_TOKEN_ID := NEXT_TOKEN_ID + 1;");
            if (tokenPlan == null)
            {
                return;
            }
            StTokenPlan plan = tokenPlan.Value;
            foreach (Tuple<string, Tuple<string, string>> init in ListModule.Map<Tuple<string, ScalarKind, ScalarValue>, Tuple<string, Tuple<string, string>>>(new ScalarLiteralTokenMapper(ir, productKind, plan), plan.FieldEntries))
            {
                sb.AppendLine($"{indent}{stWorkTokenRegister(sid, init.Item1)} := {init.Item2.Item1};");
                sb.AppendLine($"{indent}{stWorkWriteMaskRegister(sid, init.Item1)} := FALSE;");
                if (plan.OwnMeasFlag)
                {
                    sb.AppendLine($"{indent}{stWorkOwnRegister(sid, init.Item1)} := {init.Item2.Item2};");
                    sb.AppendLine($"{indent}{stWorkMeasRegister(sid, init.Item1)} := {init.Item2.Item2};");
                }
            }
        }

        /// <summary>
        /// DONE_NOW exists for a work when a token plan exists or the work is a product complete or
        /// scrap sink; declaration, B0 clear and every write use this one predicate.
        /// </summary>
        internal static bool ShouldEmitWork(FSharpOption<StTokenPlan> tokenPlan, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, string wid) =>
            tokenPlan != null || productSinkWorks.Contains(wid) || productScrapWorks.Contains(wid);

        /// <summary>
        /// A multi-source transfer join compares the join-match fields of its sources only when the
        /// plan asks for hetero-join checks.
        /// </summary>
        internal static bool EdgeNeedsHeteroCheck(FSharpOption<StTokenPlan> tokenPlan, IrEdgeGroup edge) =>
            tokenPlan != null && tokenPlan.Value.HasHeteroJoinCheck && edge.IsTransfer && !edge.IsExplicitReset && edge.Sources.Length >= 2;

        /// <summary>
        /// An edge with two or more sources picks one source replica per firing (REP_IDX).
        /// </summary>
        internal static bool EdgeHasReplica(IrEdgeGroup edge) =>
            !edge.IsExplicitReset && GetSortedSources(edge).Length >= 2;

        /// <summary>
        /// HETERO_OK holds while every source agrees with the first sorted source on each join-match
        /// field it owns, unless both hold the same token (as the scan kernel compares only parts
        /// of different roots).
        /// </summary>
        internal static void EmitHeteroChecksIfPlanned(FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, IrEdgeGroup g)
        {
            if (!EdgeNeedsHeteroCheck(tokenPlan, g))
            {
                return;
            }
            StTokenPlan plan = tokenPlan.Value;
            FSharpList<EndpointItem> sources = GetSortedSources(g);
            string first = safeStId(sources.Head.Ref);
            List<string> terms = new List<string>();
            foreach (Tuple<string, ScalarKind, ScalarValue> f in ListModule.Filter<Tuple<string, ScalarKind, ScalarValue>>(new TokenPlanContainsPredicate(plan), plan.FieldEntries))
            {
                foreach (EndpointItem s in sources.Tail)
                {
                    string other = safeStId(s.Ref);
                    terms.Add($"((W_{other}_TOKEN_ROOT = W_{first}_TOKEN_ROOT) OR NOT {stWorkOwnRegister(first, f.Item1)} OR NOT {stWorkOwnRegister(other, f.Item1)} OR ({stWorkTokenRegister(other, f.Item1)} = {stWorkTokenRegister(first, f.Item1)}))");
                }
            }
            sb.AppendLine($"E_{g.EdgeIndex}_HETERO_OK := {(terms.Count == 0 ? "TRUE" : string.Join(" AND ", terms))};");
        }

        /// <summary>
        /// Replica selection for a multi-source edge: the first sorted source holding a token wins,
        /// else the first source. With product specs the chosen spec travels along, and a flow exit
        /// target stamps its own spec.
        /// </summary>
        internal static void EmitEdgeReplicaSelection(StringBuilder sb, FSharpMap<string, IrWork> worksById, FSharpMap<string, int> flowExitSpecs, bool needTokenSpecs, IrEdgeGroup g)
        {
            if (!EdgeHasReplica(g))
            {
                return;
            }
            int i = g.EdgeIndex;
            FSharpList<EndpointItem> sources = GetSortedSources(g);
            string first = safeStId(sources.Head.Ref);
            sb.AppendLine($"E_{i}_REP_IDX := 0;");
            sb.AppendLine($"E_{i}_REP_TOK := W_{first}_TOKEN_ROOT;");
            if (needTokenSpecs)
            {
                sb.AppendLine($"E_{i}_REP_SPEC := W_{first}_TOKEN_SPEC;");
            }
            int k = 0;
            foreach (EndpointItem s in sources)
            {
                if (k > 0)
                {
                    string ss = safeStId(s.Ref);
                    string spec = needTokenSpecs ? $" E_{i}_REP_SPEC := W_{ss}_TOKEN_SPEC;" : "";
                    sb.AppendLine($"IF (E_{i}_REP_TOK <= 0) AND (W_{ss}_TOKEN_ROOT > 0) THEN E_{i}_REP_IDX := {k}; E_{i}_REP_TOK := W_{ss}_TOKEN_ROOT;{spec} END_IF;");
                }
                k = k + 1;
            }
            if (needTokenSpecs)
            {
                FSharpList<int> exitSpecs = ListModule.Choose<EndpointItem, int>(new FlowExitSpecLookup(flowExitSpecs), g.Targets);
                if (!exitSpecs.IsEmpty)
                {
                    sb.AppendLine($"E_{i}_REP_SPEC := {exitSpecs.Head};");
                }
            }
        }

        /// <summary>
        /// Token register accessor seen by the targets of an edge: the edge's own registers when the
        /// edge carries feedback copies, else the first sorted source's.
        /// </summary>
        internal static FSharpFunc<string, string> EdgeTokenRegisterFunc(FSharpOption<StTokenPlan> tokenPlan, FSharpMap<string, IrWork> worksById, IrEdgeGroup g) =>
            HasCyclicFeedback(tokenPlan, worksById, g) ? new EntryIndexFunction(g.EdgeIndex) : new StringIdFunction(safeStId(GetSortedSources(g).Head.Ref));

        /// <summary>
        /// Measure register accessor paired with EdgeTokenRegisterFunc.
        /// </summary>
        internal static FSharpFunc<string, string> curGetArrowFactory(FSharpOption<StTokenPlan> tokenPlan, FSharpMap<string, IrWork> worksById, IrEdgeGroup g) =>
            HasCyclicFeedback(tokenPlan, worksById, g) ? new EntryIndexLookup(g.EdgeIndex) : new StringIdLookup(safeStId(GetSortedSources(g).Head.Ref));

        /// <summary>
        /// Value written into a target's token register when the edge fires: the same register
        /// EdgeTokenRegisterFunc reads.
        /// </summary>
        internal static FSharpFunc<string, string> BuildTokenValueFunc(FSharpOption<StTokenPlan> tokenPlan, FSharpMap<string, IrWork> worksById, IrEdgeGroup g) =>
            EdgeTokenRegisterFunc(tokenPlan, worksById, g);

        internal static string OwnValueExpression(int edgeIndex, bool useMaskRegister, string maskSid, string field) =>
            useMaskRegister ? stEdgeOwnRegister(edgeIndex, field) : stWorkOwnRegister(maskSid, field);

        internal static string MeasValueExpression(int edgeIndex, bool useMaskRegister, string maskSid, string field) =>
            useMaskRegister ? stEdgeMeasRegister(edgeIndex, field) : stWorkMeasRegister(maskSid, field);

        /// <summary>
        /// Field copies go to non-exit targets that are no origin works.
        /// </summary>
        internal static bool ShouldEmitForWork(IrEdgeGroup ed, IrWork w) => !w.IsOriginWork;

        /// <summary>
        /// A transfer edge whose target guard reads token fields evaluates that guard inline with
        /// the arriving token instead of the B1 flag.
        /// </summary>
        internal static bool isWeightGateStrict(IrEdgeGroup ed, IrWork w) =>
            ed.IsTransfer && !ed.IsSelfCycle && ((w.WhenExpr != null && w.WhenExpr.Value.Contains("token.")) || (w.WhileExpr != null && w.WhileExpr.Value.Contains("token.")));

        /// <summary>
        /// A work has a WHILE condition when it has its own WHILE expression or an effective
        /// interlock.
        /// </summary>
        internal static bool hasExpLn(ControlProjectIr ir, IrWork w) => w.WhileExpr != null || WorkHasInterlock(ir, w);

        internal static bool WorkHasInterlock(ControlProjectIr ir, IrWork w) => !IrSafetyInterlock.effectiveWorkInterlocks(ir, w).IsEmpty;

        /// <summary>
        /// WHILE guard with interlocks: the bracketed WHILE term (if any) AND every interlock term,
        /// as in the B1 evaluation.
        /// </summary>
        internal static string BuildInterlockGuard(ControlProjectIr ir, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> compileGuard, IrWork w)
        {
            FSharpList<string> localParts = w.WhileExpr == null
                ? FSharpList<string>.Empty
                : FSharpList<string>.Cons("(" + compileGuard.Invoke(w).Invoke(true).Invoke(FSharpOption<string>.Some(w.WhileExpr.Value)) + ")", FSharpList<string>.Empty);
            return string.Join(" AND ", ListModule.Append(localParts, ListModule.Map<Tuple<IrWork, IrInterlockSpec>, string>(new GuardedInterlockFormatter(compileGuard), IrSafetyInterlock.effectiveWorkInterlocks(ir, w))));
        }

        /// <summary>
        /// Guard text of a typed finite guard program: a static guard is its constant, a dynamic
        /// guard is lowered with token fields read from the work's own registers.
        /// </summary>
        internal static string emitFiniteStGuard(ControlProjectIr ir, GuardEnvironment env, string sid, string reference, GuardProgram program)
        {
            if (program is GuardProgram.StaticGuard staticGuard)
            {
                return staticGuard.Item ? "TRUE" : "FALSE";
            }
            GuardProgram.DynamicGuard dynamicGuard = (GuardProgram.DynamicGuard)program;
            return LowerGuardExpression(ir, env, reference, new StringIdFunction(sid), dynamicGuard.expression);
        }

        /// <summary>
        /// WHEN guard of a work rendered against the given token registers (the inline form used by
        /// strict weight gates and call dispatch).
        /// </summary>
        internal static string RenderWhenGuard(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, IrWork w, FSharpFunc<string, string> tokenReg, FSharpOption<FSharpFunc<string, string>> measRegOpt) =>
            RenderGuardText(ir, tokenPlan, w, w.WhenExpr, tokenReg);

        /// <summary>
        /// WHILE guard of a work, interlocks included, rendered against the given token registers.
        /// </summary>
        internal static string RenderWorkAlt(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, IrWork w, FSharpFunc<string, string> tokenReg, FSharpOption<FSharpFunc<string, string>> measRegOpt)
        {
            List<string> parts = new List<string>();
            if (w.WhileExpr != null)
            {
                parts.Add("(" + RenderGuardText(ir, tokenPlan, w, w.WhileExpr, tokenReg) + ")");
            }
            foreach (Tuple<IrWork, IrInterlockSpec> ilk in IrSafetyInterlock.effectiveWorkInterlocks(ir, w))
            {
                parts.Add("(" + RenderGuardText(ir, tokenPlan, ilk.Item1, FSharpOption<string>.Some(ilk.Item2.Expr), tokenReg) + ")");
            }
            return parts.Count == 0 ? "TRUE" : string.Join(" AND ", parts);
        }

        internal static string RenderGuardText(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, IrWork w, FSharpOption<string> exprOpt, FSharpFunc<string, string> tokenReg)
        {
            if (exprOpt == null || tokenPlan == null)
            {
                return "TRUE";
            }
            GuardEnvironment env = tokenPlan.Value.Env;
            FSharpResult<ScalarExpression, TypedInputError> compiled = TypedInput.compileExecutionGuard(ir.LanguageVersion, IrInputBindings.workScope(w), env.GuardBindings, exprOpt.Value);
            if (compiled.IsError)
            {
                return ThrowUnsupportedGuard<string>(exprOpt.Value, compiled.ErrorValue.Message);
            }
            return LowerGuardExpression(ir, env, exprOpt.Value, tokenReg, ClosedInitialGuard.requireIn(env, ClosedInitialGuard.foldExpression(env, ir.LanguageVersion, compiled.ResultValue)));
        }

        /// <summary>
        /// The resolved calls of a work as (caller work, call slot index, call spec).
        /// </summary>
        internal static FSharpList<Tuple<IrWork, int, IrCallSpec>> ResolveWorkCalls(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, string wid)
        {
            IrWork w = ListModule.Find<IrWork>(new WorkIdEquals(wid), ir.Works);
            FSharpOption<FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> calls = MapModule.TryFind(wid, resolvedCallsByWork);
            if (calls == null)
            {
                return FSharpList<Tuple<IrWork, int, IrCallSpec>>.Empty;
            }
            List<Tuple<IrWork, int, IrCallSpec>> acc = new List<Tuple<IrWork, int, IrCallSpec>>();
            int j = 0;
            foreach (Tuple<IrCallSpec, string, FSharpList<int>> c in calls.Value)
            {
                acc.Add(new Tuple<IrWork, int, IrCallSpec>(w, j, c.Item1));
                j = j + 1;
            }
            return ListModule.OfSeq(acc);
        }

        internal static FSharpSet<string> EdgeWorkIdSet(FSharpMap<string, IrWork> worksById, IrEdgeGroup ed) =>
            new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdSelector8.Instance, GetEdgeGroupWorks(worksById, ed)));

        /// <summary>
        /// Transfer edges claim their sources, so two transfer edges sharing a source compete.
        /// </summary>
        internal static FSharpSet<string> TransferSourceSet(IrEdgeGroup ed) =>
            ed.IsTransfer ? new FSharpSet<string>(ListModule.Map<EndpointItem, string>(SourceRefSelector.SourceRefSelectorInstance, ed.Sources)) : SetModule.Empty<string>();

        internal sealed class WorkIdEquals : FSharpFunc<IrWork, bool>
        {
            public string wid;
            internal WorkIdEquals(string wid) { this.wid = wid; }
            public override bool Invoke(IrWork w) => string.Equals(w.Id, wid);
        }

        internal sealed class ActionKindPredicate : FSharpFunc<Tuple<IrWork, int, IrCallSpec>, bool>
        {
            public IrWork Work;
            public int Kind;
            internal ActionKindPredicate(IrWork w, int kind) { this.Work = w; this.Kind = kind; }
            /// <summary>
            /// The call's own action wins over the work's; kind 0 asks for a latch, 1 for a pulse
            /// with a positive width, 2 for a normal action with a positive duration.
            /// </summary>
            public override bool Invoke(Tuple<IrWork, int, IrCallSpec> t)
            {
                ActionPolicy p = Operators.DefaultArg<ActionPolicy>(t.Item3.ActionOpt, Work.ActionPolicy);
                switch (Kind)
                {
                    case 0: return p is ActionPolicy.ActionLatch;
                    case 1: return p is ActionPolicy.ActionPulse pulse && pulse.durationMs > 0;
                    default: return new NormalDurationSelector(Work).Invoke(t) != null;
                }
            }
        }

        internal sealed class PulseStatementSelector : FSharpFunc<Tuple<IrWork, int, IrCallSpec>, FSharpOption<string>>
        {
            public IrWork Work;
            public string sid;
            public bool inB2a;
            internal PulseStatementSelector(IrWork w, string sid, bool inB2a) { this.Work = w; this.sid = sid; this.inB2a = inB2a; }
            /// <summary>
            /// The active condition of every call that pulses with a positive width.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<IrWork, int, IrCallSpec> t) =>
                new ActionKindPredicate(Work, 1).Invoke(t) ? FSharpOption<string>.Some(BuildCallActiveCondition(sid, t.Item1, t.Item2, t.Item3)) : null;
        }

        internal sealed class WorkEndpointLookup : FSharpFunc<EndpointItem, FSharpOption<IrWork>>
        {
            public FSharpMap<string, IrWork> worksById;
            internal WorkEndpointLookup(FSharpMap<string, IrWork> worksById) { this.worksById = worksById; }
            public override FSharpOption<IrWork> Invoke(EndpointItem e) => MapModule.TryFind<string, IrWork>(e.Ref, worksById);
        }

        internal sealed class PassivePeerMatcher2 : FSharpFunc<EndpointItem, bool>
        {
            public IrWork peer;
            internal PassivePeerMatcher2(IrWork peer) { this.peer = peer; }
            public override bool Invoke(EndpointItem t) => string.Equals(t.Ref, peer.Id);
        }

        internal sealed class SinkPeerNegationMapper : FSharpFunc<string, string>
        {
            public string sid;
            internal SinkPeerNegationMapper(string sid) { this.sid = sid; }
            /// <summary>
            /// A fork peer of the sink still holding a token this scan.
            /// </summary>
            public override string Invoke(string peer) => $"(W_{safeStId(peer)}_TOKEN_NEXT > 0)";
        }

        internal sealed class WorkCallSpecResolver : FSharpFunc<IrWork, Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>>
        {
            public ControlProjectIr ir;
            internal WorkCallSpecResolver(ControlProjectIr ir) { this.ir = ir; }
            public override Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> Invoke(IrWork w) =>
                new Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>(w.Id, resolveCallSpecs(ir, w));
        }

        internal sealed class WorkFilterWithV2Calls : FSharpFunc<IrWork, bool>
        {
            public ControlProjectIr ir;
            public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> workDirectCalls;
            public bool hasClosedDirectCall;
            internal WorkFilterWithV2Calls(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> workDirectCalls, bool hasClosedDirectCall)
            {
                this.ir = ir; this.workDirectCalls = workDirectCalls; this.hasClosedDirectCall = hasClosedDirectCall;
            }
            public override bool Invoke(IrWork w) => hasClosedDirectCall && !workDirectCalls[w.Id].IsEmpty;
        }

        internal sealed class ApiPairSelector : FSharpFunc<IrWork, Tuple<string, string>>
        {
            internal static readonly ApiPairSelector Instance = new ApiPairSelector();
            /// <summary>
            /// The (system, flow) key whose ANY_TOKEN_FLW snapshot the work's transfers read.
            /// </summary>
            public override Tuple<string, string> Invoke(IrWork w) => new Tuple<string, string>(w.SystemName, w.FlowName);
        }

        internal sealed class EdgeIndexSelector : FSharpFunc<IrEdgeGroup, int>
        {
            internal static readonly EdgeIndexSelector Instance = new EdgeIndexSelector();
            public override int Invoke(IrEdgeGroup g) => g.EdgeIndex;
        }

        internal sealed class WorkUidIdPairSelector : FSharpFunc<IrWork, Tuple<string, string>>
        {
            internal static readonly WorkUidIdPairSelector Instance = new WorkUidIdPairSelector();
            public override Tuple<string, string> Invoke(IrWork w) => new Tuple<string, string>(w.Uid, w.Id);
        }

        internal sealed class WorkMutexPartnersSelector : FSharpFunc<IrWork, Tuple<string, FSharpList<string>>>
        {
            public ControlProjectIr ir;
            internal WorkMutexPartnersSelector(ControlProjectIr ir) { this.ir = ir; }
            public override Tuple<string, FSharpList<string>> Invoke(IrWork w) =>
                new Tuple<string, FSharpList<string>>(w.Id, ListModule.Distinct<string>(ListModule.Choose<IrMutex, string>(new MutexTargetFilter(w.Id), ir.Mutexes)));
        }

        internal sealed class WorkPeersSelector : FSharpFunc<IrWork, Tuple<string, FSharpList<IrWork>>>
        {
            public ControlProjectIr ir;
            internal WorkPeersSelector(ControlProjectIr ir) { this.ir = ir; }
            public override Tuple<string, FSharpList<IrWork>> Invoke(IrWork w) =>
                new Tuple<string, FSharpList<IrWork>>(w.Id, PassiveSystemResources.peers(ir, w.Id));
        }

        internal sealed class WorkHeightCalculator : FSharpFunc<string, int>
        {
            public FSharpMap<string, IrWork> worksById;
            public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;
            public Dictionary<string, int> heightMemo;
            public HashSet<string> heightVisiting;
            internal WorkHeightCalculator(FSharpMap<string, IrWork> worksById, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, Dictionary<string, int> heightMemo, HashSet<string> heightVisiting)
            {
                this.worksById = worksById; this.resolvedCallsByWork = resolvedCallsByWork; this.heightMemo = heightMemo; this.heightVisiting = heightVisiting;
            }
            public override int Invoke(string wid) => ComputeWorkHeight(worksById, resolvedCallsByWork, heightMemo, heightVisiting, wid);
        }

        internal sealed class CallTargetSelector : FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, FSharpList<string>>
        {
            public FSharpMap<string, IrWork> worksById;
            internal CallTargetSelector(FSharpMap<string, IrWork> worksById) { this.worksById = worksById; }
            public override FSharpList<string> Invoke(Tuple<IrCallSpec, string, FSharpList<int>> c) =>
                worksById.ContainsKey(c.Item2) ? FSharpList<string>.Cons(c.Item2, FSharpList<string>.Empty) : FSharpList<string>.Empty;
        }

        internal sealed class ScalarLiteralTokenMapper : FSharpFunc<Tuple<string, ScalarKind, ScalarValue>, Tuple<string, Tuple<string, string>>>
        {
            public ControlProjectIr ir;
            public string product;
            public StTokenPlan plan;
            internal ScalarLiteralTokenMapper(ControlProjectIr ir, string product, StTokenPlan plan) { this.ir = ir; this.product = product; this.plan = plan; }
            /// <summary>
            /// A field's value before the product's first token: its raw initial (or the plan's
            /// fallback) and whether that initial was measured.
            /// </summary>
            public override Tuple<string, Tuple<string, string>> Invoke(Tuple<string, ScalarKind, ScalarValue> f)
            {
                Tuple<ScalarValue, bool, bool> init = ResolveFieldInitial(ir, plan, product, f.Item1, f.Item2, f.Item3);
                return new Tuple<string, Tuple<string, string>>(f.Item1, new Tuple<string, string>(stScalarLiteral(init.Item1), init.Item3 ? "TRUE" : "FALSE"));
            }
        }

        internal sealed class InitValueLookup : FSharpFunc<string, string>
        {
            public FSharpMap<string, Tuple<string, string>> initialTokens;
            internal InitValueLookup(FSharpMap<string, Tuple<string, string>> initialTokens) { this.initialTokens = initialTokens; }
            public override string Invoke(string field) => initialTokens[field].Item1;
        }

        internal sealed class InitFlagLookup : FSharpFunc<string, string>
        {
            public FSharpMap<string, Tuple<string, string>> initialTokens;
            internal InitFlagLookup(FSharpMap<string, Tuple<string, string>> initialTokens) { this.initialTokens = initialTokens; }
            public override string Invoke(string field) => initialTokens[field].Item2;
        }
    }
}
