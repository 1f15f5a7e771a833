using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// The lowering entry points: an SdfDocument becomes the ControlProjectIr that exports,
    /// simulation and runtime read. They drive the helpers of IrLowering.cs to IrLowering.MutexAndApiCalls.cs.
    /// </summary>
    public static partial class IrLowering
    {
        /// <summary>
        /// A target name compared without surrounding blanks or quotes, so "Ctrl" and "\"Ctrl\""
        /// name the same system.
        /// </summary>
        internal static string dkz(string name) =>
            name == null ? "" : name.Trim().Trim('"');

        /// <summary>
        /// The plain estimate of a work: its declared duration, 0 when missing or not positive.
        /// </summary>
        internal static int dlg(WorkDecl w) =>
            w.DurationMs > 0 ? w.DurationMs : 0;

        /// <summary>
        /// Rounds a duration up to whole scan steps; 0 or less gives 0. Example: dtStep 10 and 25 ms
        /// give 30.
        /// </summary>
        internal static long dlu(long dtStep, int ms)
        {
            if (ms <= 0)
                return 0L;
            if (dtStep <= 0L)
                return ms;
            return ((ms + dtStep - 1L) / dtStep) * dtStep;
        }

        /// <summary>
        /// An API round of the wanted kind: product-bound rounds are those of typed APIs. The owner
        /// is the active system of the API, so APIs of inactive systems give no round.
        /// </summary>
        internal static FSharpOption<IrApiRound> TryBuildApiRoundOfKind(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, FSharpList<IrWork> baseSortedWorks, bool wantProductBound, Tuple<string, ApiDecl> entry)
        {
            string sysName = entry.Item1;
            ApiDecl api = entry.Item2;
            if ((api.TypeNameOpt != null) != wantProductBound)
                return null;
            FSharpOption<SystemDecl> owner = ListModule.TryFind(FSharpFunc<SystemDecl, bool>.FromConverter(s => isActiveSystemNamed(sdf, proj, activeSet, sysName, s)), proj.Systems);
            if (owner == null)
                return null;
            return TryBuildApiRound(sdf, proj, activeSet, baseSortedWorks, sysName, api, owner, null);
        }

        internal sealed partial class CausalLinkPairs
        {
            /// <summary>
            /// Every source of a link paired with every target, by reference; the exit endpoint
            /// takes part in no pair.
            /// </summary>
            public override FSharpList<Tuple<string, string>> Invoke(CausalLink lnk)
            {
                FSharpList<EndpointItem> sources = ListModule.Filter(FSharpFunc<EndpointItem, bool>.FromConverter(i => !i.Role.IsExitRole), lnk.Source.Items);
                FSharpList<EndpointItem> targets = ListModule.Filter(FSharpFunc<EndpointItem, bool>.FromConverter(i => !i.Role.IsExitRole), lnk.Target.Items);
                return ListModule.Collect(FSharpFunc<EndpointItem, FSharpList<Tuple<string, string>>>.FromConverter(s =>
                    ListModule.Map(FSharpFunc<EndpointItem, Tuple<string, string>>.FromConverter(t => new Tuple<string, string>(s.Ref, t.Ref)), targets)), sources);
            }
        }

        internal sealed partial class apf
        {
            [DebuggerNonUserCode]
            internal apf(string node)
            {
                this.node = node;
            }

            /// <summary>
            /// The successor of node along one (from, to) call edge, None for edges leaving another
            /// call.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, string> edge) =>
                string.Equals(edge.Item1, node) ? FSharpOption<string>.Some(edge.Item2) : null;
        }

        /// <summary>
        /// Ticks and time of the call chain that starts at one named call of a work's call list,
        /// the string-named form of callChainTiming. The call index is the call's position in
        /// w.Calls.
        /// </summary>
        [Serializable]
        internal sealed class apj : FSharpFunc<string, Tuple<int, long>>
        {
            public SdfDocument sdf;
            public string sysName;
            public string flowName;
            public WorkDecl w;
            public long dtStep;
            public FSharpList<Tuple<string, string>> callEdges;
            public FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid;
            public FSharpSet<string> visited;

            [DebuggerNonUserCode]
            internal apj(SdfDocument sdf, string sysName, string flowName, WorkDecl w, long dtStep, FSharpList<Tuple<string, string>> callEdges, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, FSharpSet<string> visited)
            {
                this.sdf = sdf;
                this.sysName = sysName;
                this.flowName = flowName;
                this.w = w;
                this.dtStep = dtStep;
                this.callEdges = callEdges;
                this.incomingCallVirtualPolicyByTargetUid = incomingCallVirtualPolicyByTargetUid;
                this.visited = visited;
            }

            public override Tuple<int, long> Invoke(string node)
            {
                // A call already on this path counts as zero, which ends a cycle.
                if (SetModule.Contains(node, visited))
                    return Tuple.Create(0, 0L);
                FSharpOption<int> callIndex = ListModule.TryFindIndex(new EqualsNode(node), w.Calls);
                int ownTicks = resolveCallTicks(sdf, incomingCallVirtualPolicyByTargetUid, SetModule.Empty<string>(), sysName, flowName, w.Uid, callIndex == null ? 0 : callIndex.Value, node);
                FSharpList<string> successors = ListModule.Filter(IsNonEmpty.Instance, ListModule.Choose(new apf(node), callEdges));
                int nextTicks = 0;
                long nextTime = 0L;
                if (!successors.IsEmpty)
                {
                    FSharpList<Tuple<int, long>> branches = ListModule.Map(flowCallChainTiming(sdf, sysName, flowName, w, dtStep, callEdges, incomingCallVirtualPolicyByTargetUid, visited.Add(node)), successors);
                    nextTicks = ListModule.Max(ListModule.Map(PathIndex.Instance, branches));
                    nextTime = ListModule.Max(ListModule.Map(PathLength.Instance, branches));
                }
                // As in callChainTiming, each call takes its ticks rounded to whole steps plus one
                // step.
                long startTime = ownTicks > 0 ? dlu(dtStep, ownTicks) + dtStep : dtStep;
                return Tuple.Create((int)Math.Min((long)ownTicks + nextTicks, int.MaxValue), startTime + nextTime);
            }
        }

        /// <summary>
        /// Lowers a document for its own active systems: the project's active list under ds2/v2,
        /// the systems declared active otherwise.
        /// </summary>
        public static ControlProjectIr lowerSdfToIr(SdfDocument sdf, int scanPeriodMs) =>
            lowerSdfToIrForTargets(sdf, null, scanPeriodMs);

        /// <summary>
        /// Lowers a document to the control IR. Explicit targets, when given and not empty, name
        /// the systems to treat as active instead of the document's own choice.
        /// </summary>
        public static ControlProjectIr lowerSdfToIrForTargets(SdfDocument sdf, FSharpOption<FSharpList<string>> explicitTargets, int scanPeriodMs)
        {
            ProjectDecl proj = sdf.Project;
            bool isV2 = string.Equals(sdf.LanguageVersion, "ds2/v2");
            long dtStep = Math.Max(1, scanPeriodMs);

            FSharpList<string> activeSystems;
            if (explicitTargets != null && !explicitTargets.Value.IsEmpty)
                activeSystems = ListModule.Map(SelectSystemName.Instance, ListModule.Filter(new IsExplicitTarget(explicitTargets.Value), proj.Systems));
            else if (isV2)
                activeSystems = ListModule.Map(SelectActiveSystemName.Instance, ListModule.Filter(new IsProjectActiveSystem(proj), proj.Systems));
            else
                activeSystems = ListModule.Map(SelectCandidateSystemName.Instance, ListModule.Filter(IsActiveSystemKind.Instance, proj.Systems));
            FSharpSet<string> activeSet = new FSharpSet<string>(activeSystems);

            // Active systems come first, each group by name; within a system the root scope comes
            // before its flows, and works keep their declared order.
            FSharpList<SystemDecl> sortedSystems = ListModule.SortBy(FSharpFunc<SystemDecl, Tuple<int, string>>.FromConverter(s => activeFirstSystemKey(sdf, proj, activeSet, s)), proj.Systems);
            var scopes = new List<Tuple<SystemDecl, FSharpOption<FlowDecl>, FSharpList<WorkDecl>>>();
            foreach (SystemDecl s in sortedSystems)
            {
                scopes.Add(Tuple.Create(s, (FSharpOption<FlowDecl>)null, s.UnrolledWorks.IsEmpty ? s.Works : s.UnrolledWorks));
                foreach (FlowDecl f in s.Flows)
                    scopes.Add(Tuple.Create(s, FSharpOption<FlowDecl>.Some(f), f.UnrolledWorks.IsEmpty ? f.Works : f.UnrolledWorks));
            }

            // Relative system roles (ds2/v2): the systems called by an active system are its
            // passive subordinates, systems reached only further down are encapsulated plants, and
            // systems calling into the active set are upper callers.
            FSharpMap<string, RelativeSystemRole> systemRoles = MapModule.Empty<string, RelativeSystemRole>();
            if (isV2)
            {
                var callPairs = new List<Tuple<string, string>>();
                foreach (var scope in scopes)
                {
                    FSharpOption<string> flowOpt = scope.Item2 == null ? null : FSharpOption<string>.Some(scope.Item2.Value.Name);
                    foreach (WorkDecl w in scope.Item3)
                        foreach (CallBindingDecl cb in w.CallBindings)
                        {
                            var resolved = CoreEngine.resolveWorkCallReference(sdf, scope.Item1.Name, flowOpt, w.Uid, cb.CallIndex, cb.TargetRef);
                            if (resolved.IsOk && !string.Equals(resolved.ResultValue.Item1.Name, scope.Item1.Name))
                                callPairs.Add(Tuple.Create(scope.Item1.Name, resolved.ResultValue.Item1.Name));
                        }
                }
                FSharpList<Tuple<string, string>> pairs = ListModule.Distinct(ListModule.OfSeq(callPairs));
                FSharpMap<string, FSharpSet<string>> callAdj = MapModule.OfList(ListModule.Map(GroupToSet.Instance, ListModule.GroupBy(SelectPairFirst.Instance, pairs)));
                var callees = new CallAdjacencyLookup(callAdj);
                FSharpSet<string> hop1Subordinates = new FSharpSet<string>(ListModule.Filter(new IsNotActive(activeSet), ListModule.Collect(callees, activeSystems)));
                FSharpRef<FSharpSet<string>> encapsulatedSet = new FSharpRef<FSharpSet<string>>(SetModule.Empty<string>());
                FSharpSet<string> reached = SetModule.Union(activeSet, hop1Subordinates);
                FSharpList<string> frontier = SetModule.ToList(hop1Subordinates);
                while (!frontier.IsEmpty)
                {
                    FSharpSet<string> reachedNow = reached;
                    FSharpList<string> next = ListModule.Distinct(ListModule.Filter(FSharpFunc<string, bool>.FromConverter(n => !SetModule.Contains(n, reachedNow)), ListModule.Collect(callees, frontier)));
                    encapsulatedSet.contents = SetModule.Union(encapsulatedSet.contents, new FSharpSet<string>(next));
                    reached = SetModule.Union(reached, new FSharpSet<string>(next));
                    frontier = next;
                }
                FSharpSet<string> upperCallerSet = new FSharpSet<string>(ListModule.Choose(new CallerIntoActive(activeSet), pairs));
                systemRoles = MapModule.OfList(ListModule.Map(new RoleOfSystem(activeSet, hop1Subordinates, encapsulatedSet, upperCallerSet), proj.Systems));
            }

            // Timings that calls of the execution cut put on their subordinate targets, and the
            // virtual sensing each target receives from its callers.
            var pulseByUid = new Dictionary<string, int>();
            var senseByUid = new Dictionary<string, int>();
            var virtualGroups = new Dictionary<string, Tuple<string, int, SensingPolicy, List<Tuple<string, int, bool, FSharpOption<SensingPolicy>>>>>();
            var conflicts = new Dictionary<Tuple<string, int>, string>();
            var incomingPolicies = new Dictionary<string, SensingPolicy>();
            if (isV2)
            {
                foreach (var scope in scopes)
                    collectSubordinateCallTimings(sdf, systemRoles, pulseByUid, senseByUid, virtualGroups, conflicts, scope.Item1, scope.Item2 == null ? "root" : scope.Item2.Value.Name, scope.Item3);
                foreach (var group in virtualGroups)
                {
                    string targetName = group.Value.Item1;
                    int sensedDurMs = group.Value.Item2;
                    SensingPolicy sensedOwnPolicy = group.Value.Item3;
                    FSharpList<Tuple<string, int, bool, FSharpOption<SensingPolicy>>> callers = ListModule.OfSeq(group.Value.Item4);
                    FSharpList<Tuple<string, int, bool, FSharpOption<SensingPolicy>>> virtualCallers = ListModule.Filter(HasVirtualPolicy.Instance, callers);
                    if (virtualCallers.IsEmpty)
                        continue;
                    FSharpList<int> durations = ListModule.Distinct(ListModule.Choose(new VirtualDurationMs(sensedDurMs), virtualCallers));
                    // A redirected caller and a direct one that both leave the duration open agree
                    // only by borrowing the same duration, which the single distinct value checks.
                    bool mixed = !ListModule.Filter(IsVirtualWithFlag.Instance, virtualCallers).IsEmpty
                        && !ListModule.Filter(IsVirtualWithoutFlag.Instance, virtualCallers).IsEmpty
                        && ListModule.ForAll(IsVirtualWithoutDuration.Instance, virtualCallers)
                        && sensedDurMs <= 0;
                    if (durations.Length == 1 && !mixed && sensingAcceptsVirtualDuration(sensedOwnPolicy, sensedDurMs, durations.Head))
                    {
                        incomingPolicies[group.Key] = SensingPolicy.NewSensingVirtual(FSharpOption<int>.Some(durations.Head));
                        continue;
                    }
                    foreach (var caller in virtualCallers)
                    {
                        var key = Tuple.Create(caller.Item1, caller.Item2);
                        if (!conflicts.ContainsKey(key))
                            conflicts[key] = $"Call-block 'sensing virtual' durations aimed at '{targetName}' disagree with each other or with its own sensing";
                    }
                }
            }
            FSharpMap<string, int> pulseMap = MapModule.OfSeq(pulseByUid.Select(kv => IntEntryToTupleA.Instance.Invoke(kv)));
            FSharpMap<string, int> senseMap = MapModule.OfSeq(senseByUid.Select(kv => IntEntryToTupleB.Instance.Invoke(kv)));
            FSharpMap<Tuple<string, int>, string> conflictMap = MapModule.OfSeq(conflicts.Select(kv => KeyedNameEntryToTuple.Instance.Invoke(kv)));
            FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid =
                new FSharpRef<FSharpMap<string, SensingPolicy>>(MapModule.OfSeq(incomingPolicies.Select(kv => PolicyEntryToTuple.Instance.Invoke(kv))));

            // Work ids: a name unique in the project stays bare, repeated names are qualified by
            // system (and flow); in the multi-system v2 mode every name is qualified.
            var keyList = new List<Tuple<string, string, string>>();
            var declList = new List<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl>>();
            foreach (var scope in scopes)
                foreach (WorkDecl w in scope.Item3)
                {
                    keyList.Add(Tuple.Create(scope.Item1.Name, scope.Item2 == null ? "root" : scope.Item2.Value.Name, w.Name));
                    declList.Add(Tuple.Create(scope.Item1, scope.Item2, w));
                }
            FSharpList<Tuple<string, string, string>> keys = ListModule.OfSeq(keyList);
            FSharpMap<string, int> nameCount = MapModule.OfList(ListModule.CountBy(ThirdOfKey.Instance, keys));
            FSharpMap<Tuple<string, string>, int> sysNameCount = MapModule.OfList(ListModule.CountBy(FirstAndThirdOfKey.Instance, keys));
            bool qualifyMultiSystemV2 = isV2 && proj.Systems.Length > 1;
            FSharpList<string> ids = ListModule.Map(new QualifiedName(nameCount, sysNameCount, qualifyMultiSystemV2), keys);

            // First pass: every work without its call specs, so calls can be resolved against the
            // whole lowered set.
            var baseList = new List<IrWork>();
            int n = 0;
            foreach (string id in ids)
            {
                SystemDecl s = declList[n].Item1;
                FSharpOption<FlowDecl> flow = declList[n].Item2;
                WorkDecl w = declList[n].Item3;
                string flowName = flow == null ? "root" : flow.Value.Name;
                string instanceName = CoreEngine.systemInstanceName(s, w), workName = CoreEngine.stripInstancePrefix(s, w.Name);
                string qualifiedId = flow == null ? $"{proj.Name}.{instanceName}.{workName}" : $"{proj.Name}.{instanceName}.{flowName}.{workName}";
                FSharpOption<int> pulse = MapModule.TryFind(w.Uid, pulseMap);
                int durationMs = Math.Max(dlg(w), pulse == null ? 0 : pulse.Value);
                FSharpOption<int> sensed = MapModule.TryFind(w.Uid, senseMap);
                int sensingMs = sensed != null ? sensed.Value : (w.Sensing.DurationMs > 0 ? w.Sensing.DurationMs : 0);
                // A work is watched by the enriched SDF's rule, max(3 * scanPeriodMs, 2 * durationMs);
                // a work with calls by its longest call chain, never below that rule, so a work that
                // outlasts its calls is not timed out.
                long watchLimitMs = Math.Max(3L * dtStep, 2L * durationMs);
                if (!w.CallBindings.IsEmpty)
                {
                    FSharpMap<int, CallBindingDecl> byIdx = MapModule.OfList(ListModule.Map(CallIndexKeyed.Instance, w.CallBindings));
                    FSharpMap<int, FSharpList<int>> succMap = MapModule.OfList(ListModule.Map(GroupTargets.Instance, ListModule.GroupBy(EdgeSource.Instance, ListModule.Collect(PredecessorEdges.Instance, w.CallBindings))));
                    long chain = ListModule.Max(ListModule.Map(CallPathLength.Instance, ListModule.Map(new LongestPathFromCall(sdf, incomingCallVirtualPolicyByTargetUid, s.Name, flowName, w, dtStep, byIdx, succMap), w.CallBindings)));
                    watchLimitMs = Math.Max(watchLimitMs, chain);
                }
                else if (!w.Calls.IsEmpty)
                {
                    // Plain call lists run in their listed order.
                    FSharpList<Tuple<string, string>> callEdges = ListModule.Pairwise(w.Calls);
                    Tuple<int, long> chain = flowCallChainTiming(sdf, s.Name, flowName, w, dtStep, callEdges, incomingCallVirtualPolicyByTargetUid, SetModule.Empty<string>()).Invoke(w.Calls.Head);
                    watchLimitMs = Math.Max(watchLimitMs, chain.Item2);
                }
                int watchdogMs = (int)Math.Min(watchLimitMs, int.MaxValue);
                baseList.Add(new IrWork(w.Name, w.Uid, id, qualifiedId, n, s.Name, instanceName, resolveSystemKind(sdf, activeSet, s), flowName,
                    flow != null && flow.Value.IsOrigin, w.InitialFinished ? Phase.Finish : Phase.Ready, w.InitialFinished, durationMs, sensingMs, watchdogMs,
                    w.Action, w.Sensing, executionExpr(sdf, w.WhenExpr), executionExpr(sdf, w.SkipWhenExpr), executionExpr(sdf, w.WhileExpr),
                    interlockSpecs(sdf, w.Interlocks), ListModule.Map(FSharpFunc<TokenAssignOp, TokenAssignOp>.FromConverter(op => new TokenAssignOp(op.Field, CoreEngine.expressionForExecution(sdf.LanguageVersion, op.ExprText))), w.TokenOps), w.Calls, FSharpList<IrCallSpec>.Empty, w.IoSpecs, w.MintedIds));
                n++;
            }
            FSharpList<IrWork> baseSortedWorks = ListModule.OfSeq(baseList);

            // Second pass: the call specs, resolved against the lowered works.
            var workList = new List<IrWork>();
            n = 0;
            foreach (IrWork bw in baseSortedWorks)
            {
                WorkDecl w = declList[n].Item3;
                n++;
                FSharpList<IrCallSpec> specs = ListModule.Map(FSharpFunc<CallBindingDecl, IrCallSpec>.FromConverter(cb => lowerCallSpec(sdf, baseSortedWorks, conflictMap, bw, w.CallBindings, cb)), w.CallBindings);
                workList.Add(new IrWork(bw.SourceName, bw.Uid, bw.Id, bw.QualifiedId, bw.DeclarationOrder, bw.SystemName, bw.SystemInstanceId, bw.SystemKind, bw.FlowName, bw.IsOriginWork,
                    bw.InitialPhase, bw.InitialFinished, bw.DurationMs, bw.SensingMs, bw.ResolvedWatchdogMs, bw.ActionPolicy, bw.SensingPolicy, bw.WhenExpr, bw.SkipWhenExpr, bw.WhileExpr,
                    bw.Interlocks, bw.TokenOps, bw.Calls, specs, bw.IoSpecs, bw.MintedIds));
            }
            FSharpList<IrWork> works = ListModule.OfSeq(workList);
            FSharpMap<string, IrWork> worksById = MapModule.OfList(ListModule.Map(FSharpFunc<IrWork, Tuple<string, IrWork>>.FromConverter(resetRoundMutexDet), works));
            FSharpSet<string> allKnownWorkIds = new FSharpSet<string>(ListModule.Map(FSharpFunc<IrWork, string>.FromConverter(w => w.Id), works));
            var globalRefs = new Dictionary<string, string>();
            foreach (IrWork w in works)
            {
                globalRefs[$"{w.SystemName}.{w.SourceName}"] = w.Id;
                globalRefs[w.QualifiedId] = w.Id;
            }
            FSharpMap<string, string> globalRefMap = MapModule.OfSeq(globalRefs.Select(kv => Tuple.Create(kv.Key, kv.Value)));

            // Causal links become edge groups, mutual exclusions become mutexes, both with their
            // references resolved to work ids inside the scope they are declared in.
            var edgeList = new List<Tuple<string, IrEdgeGroup>>();
            var mutexList = new List<IrMutex>();
            var zoneList = new List<IrZoneMutex>();
            foreach (var scope in scopes)
            {
                SystemDecl s = scope.Item1;
                string flowName = scope.Item2 == null ? "root" : scope.Item2.Value.Name;
                string prefix = scope.Item2 == null ? s.Name : $"{s.Name}.{flowName}";
                FSharpMap<string, string> localIdMap = MapModule.OfList(ListModule.Map(new QualifiedWorkName(nameCount, sysNameCount, qualifyMultiSystemV2, s.Name, flowName), scope.Item3));
                var resolve = new ResolveEndpointRef(globalRefMap, allKnownWorkIds, s.Name, prefix, localIdMap);
                FSharpFunc<EndpointItem, EndpointItem> resolveItem = FSharpFunc<EndpointItem, EndpointItem>.FromConverter(item => new EndpointItem(resolve.Invoke(item.Role, item.Ref), item.Role));
                FSharpList<CausalLink> links = scope.Item2 == null ? s.Links : scope.Item2.Value.Links;
                int linkIndex = 0;
                foreach (CausalLink link in links)
                {
                    FSharpList<EndpointItem> sources = ListModule.Map(resolveItem, link.Source.Items);
                    FSharpList<EndpointItem> targets = ListModule.Map(resolveItem, link.Target.Items);
                    bool isSelfCycle = ListModule.Exists(FSharpFunc<EndpointItem, bool>.FromConverter(src => ListModule.Exists(FSharpFunc<EndpointItem, bool>.FromConverter(t => string.Equals(t.Ref, src.Ref)), targets)), sources);
                    string key = $"{prefix}#{linkIndex}";
                    edgeList.Add(Tuple.Create(key, new IrEdgeGroup(key, 0, 0, prefix, link.Op, link.Op.IsTransfer, link.Op.IsReset, link.Op.IsExplicitReset, isSelfCycle, sources, targets)));
                    linkIndex++;
                }
                FSharpList<MutexPair> mutexes = scope.Item2 == null ? s.Mutexes : scope.Item2.Value.Mutexes;
                foreach (MutexPair m in mutexes)
                {
                    string left = resolve.Invoke(EndpointRole.NormalRole, m.Left);
                    string right = resolve.Invoke(EndpointRole.NormalRole, m.Right);
                    // The pair is kept in a canonical order, so "a <|> b" and "b <|> a" give the
                    // same mutex.
                    if (LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(mutexSortKeyFromResolvedSet(worksById, left), mutexSortKeyFromResolvedSet(worksById, right)) > 0)
                    {
                        string swap = left;
                        left = right;
                        right = swap;
                    }
                    mutexList.Add(new IrMutex(prefix, left, right));
                }
                FSharpList<ZoneMutexDecl> zones = scope.Item2 == null ? s.ZoneMutexes : scope.Item2.Value.ZoneMutexes;
                foreach (ZoneMutexDecl z in zones)
                {
                    FSharpList<string> members = ListModule.Map(FSharpFunc<string, string>.FromConverter(r => resolve.Invoke(EndpointRole.NormalRole, r)), z.Members);
                    zoneList.Add(canonicalizeZoneMutex(worksById, new IrZoneMutex(prefix, z.Name, z.Capacity, members)));
                }
            }
            FSharpList<IrEdgeGroup> edgeGroups = ListModule.MapIndexed(FSharpFunc<int, FSharpFunc<Tuple<string, IrEdgeGroup>, IrEdgeGroup>>.FromConverter(idx =>
                FSharpFunc<Tuple<string, IrEdgeGroup>, IrEdgeGroup>.FromConverter(entry => edges(idx, edgeUidEntry(worksById, entry)))), ListModule.OfSeq(edgeList));
            FSharpList<IrMutex> irMutexes = ListModule.SortBy(FSharpFunc<IrMutex, Tuple<string, string, string>>.FromConverter(mutexSortKeyPrefix), ListModule.Distinct(ListModule.OfSeq(mutexList)));
            FSharpList<IrZoneMutex> zoneMutexes = ListModule.SortBy(FSharpFunc<IrZoneMutex, Tuple<string, string>>.FromConverter(zoneMutexSortKeyPrefix), ListModule.OfSeq(zoneList));

            // APIs, their command works and their rounds.
            FSharpList<Tuple<string, ApiDecl>> allApisWithSys = ListModule.Collect(FSharpFunc<SystemDecl, FSharpList<Tuple<string, ApiDecl>>>.FromConverter(systemApis), sortedSystems);
            FSharpList<Tuple<string, ApiDecl>> activeApis = ListModule.Filter(FSharpFunc<Tuple<string, ApiDecl>, bool>.FromConverter(e => apiInActiveSystem(sdf, proj, activeSet, e)), allApisWithSys);
            FSharpList<ApiDecl> apis = ListModule.Map(FSharpFunc<Tuple<string, ApiDecl>, ApiDecl>.FromConverter(apiOfEntry), activeApis);
            FSharpList<string> apiCommandWorkIds = ListModule.Distinct(ListModule.Collect(FSharpFunc<Tuple<string, ApiDecl>, FSharpList<string>>.FromConverter(e => activeApiCallChain(sdf, proj, activeSet, baseSortedWorks, e)), allApisWithSys));
            FSharpSet<string> apiTargets = new FSharpSet<string>(ListModule.Collect(FSharpFunc<Tuple<string, ApiDecl>, FSharpList<string>>.FromConverter(e => apiCallTargets(globalRefMap, worksById, e)), activeApis));
            FSharpList<IrApiRound> apiRounds = ListModule.SortBy(FSharpFunc<IrApiRound, Tuple<string, string>>.FromConverter(apiRoundSortKey), CollectApiRounds(sdf, proj, activeSet, baseSortedWorks, allApisWithSys, false));
            FSharpList<IrApiRound> productApiRounds = ListModule.SortBy(FSharpFunc<IrApiRound, Tuple<string, string>>.FromConverter(apiRoundSortKey), CollectApiRounds(sdf, proj, activeSet, baseSortedWorks, allApisWithSys, true));

            // Entries are the works of the execution cut that no start edge leads to and that no
            // API commands; origin sinks are origin works that lead on to no other work.
            FSharpList<IrEdgeGroup> startEdges = ListModule.Filter(FSharpFunc<IrEdgeGroup, bool>.FromConverter(e => !e.IsReset), edgeGroups);
            FSharpSet<string> startTargets = new FSharpSet<string>(ListModule.Collect(FSharpFunc<IrEdgeGroup, FSharpList<string>>.FromConverter(e => endpointRefs(e.Targets)), startEdges));
            FSharpSet<string> startSources = new FSharpSet<string>(ListModule.Collect(FSharpFunc<IrEdgeGroup, FSharpList<string>>.FromConverter(e => endpointRefs(e.Targets).IsEmpty ? FSharpList<string>.Empty : endpointRefs(e.Sources)), startEdges));
            FSharpList<IrWork> cutWorks = ListModule.Filter(FSharpFunc<IrWork, bool>.FromConverter(w => isActiveSystem(sdf, proj, activeSet, w.SystemName)), works);
            FSharpList<IrWork> entries = ListModule.Filter(FSharpFunc<IrWork, bool>.FromConverter(w => !SetModule.Contains(w.Id, startTargets) && !SetModule.Contains(w.Id, apiTargets)), cutWorks);
            FSharpList<string> entryWorkIds = ListModule.Map(FSharpFunc<IrWork, string>.FromConverter(w => w.Id), ListModule.Filter(FSharpFunc<IrWork, bool>.FromConverter(w => !w.IsOriginWork), entries));
            FSharpList<string> originEntryWorkIds = ListModule.Map(FSharpFunc<IrWork, string>.FromConverter(w => w.Id), ListModule.Filter(FSharpFunc<IrWork, bool>.FromConverter(w => w.IsOriginWork), entries));
            FSharpList<string> originSinkWorkIds = ListModule.Map(FSharpFunc<IrWork, string>.FromConverter(w => w.Id), ListModule.Filter(FSharpFunc<IrWork, bool>.FromConverter(w => w.IsOriginWork && !SetModule.Contains(w.Id, startSources)), cutWorks));

            // Typed data: product schemas, scoped variables and observes, and their typing errors.
            FSharpList<IrProductSchema> products = ListModule.Map(FSharpFunc<ProductDecl, IrProductSchema>.FromConverter(p =>
                new IrProductSchema(p.Name, ListModule.Map(FSharpFunc<ProductField, IrScalarField>.FromConverter(f => TypedInput.fieldMetadata(f.Name, f.TypeName)), p.Fields))), proj.Products);
            FSharpList<IrScopedVariable> variables = ListModule.Collect(FSharpFunc<SystemDecl, FSharpList<IrScopedVariable>>.FromConverter(s => ListModule.Map(FSharpFunc<VariableDecl, IrScopedVariable>.FromConverter(v =>
                new IrScopedVariable(s.Name, $"{s.Name}.variable.{v.Name}", v, TypedInput.fieldMetadataWithDefault(v.Name, v.TypeName, v.InitialValueOpt))), s.Variables)), sortedSystems);
            FSharpList<IrScopedObserve> observes = ListModule.Collect(FSharpFunc<SystemDecl, FSharpList<IrScopedObserve>>.FromConverter(s => ListModule.Map(FSharpFunc<ObserveDecl, IrScopedObserve>.FromConverter(o =>
                new IrScopedObserve(s.Name, $"{s.Name}.observe.{o.Name}", o, TypedInput.fieldMetadataWithDefault(o.Name, o.TypeName, null))), s.Observes)), sortedSystems);
            FSharpList<TypedInputError> typedInputErrors = ListModule.Concat(new[]
            {
                ListModule.Collect(FSharpFunc<IrProductSchema, FSharpList<TypedInputError>>.FromConverter(p => ListModule.Collect(FSharpFunc<IrScalarField, FSharpList<TypedInputError>>.FromConverter(f => f.Errors), p.Fields)), products),
                ListModule.Collect(FSharpFunc<IrScopedVariable, FSharpList<TypedInputError>>.FromConverter(v => v.Field.Errors), variables),
                ListModule.Collect(FSharpFunc<IrScopedObserve, FSharpList<TypedInputError>>.FromConverter(o => o.Field.Errors), observes),
            });

            // One I/O binding per work: the first sensor input and actuator output of its io specs.
            FSharpList<IoBindingEntry> ioBindingPlan = ListModule.Map(FSharpFunc<IrWork, IoBindingEntry>.FromConverter(w =>
            {
                FSharpOption<string> input = TryFirstIoSpec("input", w.IoSpecs);
                FSharpOption<string> output = TryFirstIoSpec("output", w.IoSpecs);
                return new IoBindingEntry(w.Id, w.QualifiedId, input == null ? "" : input.Value, output == null ? "" : output.Value, "", "", "");
            }), works);
            FSharpList<IrBarrier> barriers = ListModule.OfArray(new[] { IrBarrier.B0_InputSnapshot, IrBarrier.B1_Zone1_Zone2, IrBarrier.B2_Zone3_StateTimer, IrBarrier.B3_Zone4_CausalToken, IrBarrier.B4_Zone5_OutputGate, IrBarrier.B5_StateCommit });

            return new ControlProjectIr(sdf.Schema, sdf.SchemaVersion, sdf.LanguageVersion, proj.Name, proj.Uid, activeSystems, systemRoles, scanPeriodMs,
                works, edgeGroups, irMutexes, zoneMutexes, apis, allApisWithSys, products, variables, observes, typedInputErrors,
                entryWorkIds, originEntryWorkIds, originSinkWorkIds, apiCommandWorkIds, apiRounds, productApiRounds, ioBindingPlan, barriers,
                sdf.Minted4IdRegistry, MapModule.Empty<string, ScalarValue>(), null);
        }

        /// <summary>
        /// An expression in its execution form; no expression stays None.
        /// </summary>
        internal static FSharpOption<string> executionExpr(SdfDocument sdf, FSharpOption<string> expr) =>
            expr == null ? null : FSharpOption<string>.Some(CoreEngine.expressionForExecution(sdf.LanguageVersion, expr.Value));

        internal static FSharpList<IrInterlockSpec> interlockSpecs(SdfDocument sdf, FSharpList<InterlockDecl> interlocks) =>
            ListModule.Map(FSharpFunc<InterlockDecl, IrInterlockSpec>.FromConverter(ilk => new IrInterlockSpec(CoreEngine.expressionForExecution(sdf.LanguageVersion, ilk.Expr), ilk.Expr, ilk.ReasonOpt)), interlocks);

        /// <summary>
        /// The work references of an endpoint list, the exit left out.
        /// </summary>
        internal static FSharpList<string> endpointRefs(FSharpList<EndpointItem> items) =>
            ListModule.Map(FSharpFunc<EndpointItem, string>.FromConverter(i => i.Ref), ListModule.Filter(FSharpFunc<EndpointItem, bool>.FromConverter(i => !i.Role.IsExitRole), items));

        /// <summary>
        /// Gives an edge group the uid of its scope key and the uids of the works it joins, so the
        /// uid follows the edge's content rather than its position.
        /// </summary>
        internal static Tuple<string, IrEdgeGroup> edgeUidEntry(FSharpMap<string, IrWork> worksById, Tuple<string, IrEdgeGroup> entry)
        {
            var resolved = irFactorySourceTargetEdgeId(worksById, entry);
            string sourceUids = string.Join(",", resolved.Item1.Select(p => p.Item1));
            string targetUids = string.Join(",", resolved.Item2.Select(p => p.Item1));
            IrEdgeGroup eg = entry.Item2;
            string uid = CoreEngine.computeUid("edge", $"{resolved.Item4}:{eg.Op}:{sourceUids}>{targetUids}");
            return Tuple.Create(entry.Item1, new IrEdgeGroup(uid, eg.EdgeIndex, eg.PriorityRank, eg.Scope, eg.Op, eg.IsTransfer, eg.IsReset, eg.IsExplicitReset, eg.IsSelfCycle, eg.Sources, eg.Targets));
        }

        /// <summary>
        /// One call binding of a work as its call spec: target, API and observe as the reference resolves, the
        /// predecessors as call ids, and a virtual-sensing conflict of the call added to its
        /// unsupported reasons.
        /// </summary>
        internal static IrCallSpec lowerCallSpec(SdfDocument sdf, FSharpList<IrWork> baseSortedWorks, FSharpMap<Tuple<string, int>, string> conflictMap, IrWork caller, FSharpList<CallBindingDecl> bindings, CallBindingDecl cb)
        {
            var binding = ResolveLegacyCallBinding(sdf, baseSortedWorks, caller, cb.CallIndex, cb.TargetRef);
            FSharpList<string> reasons = binding.Item5;
            FSharpOption<string> conflict = MapModule.TryFind(Tuple.Create(caller.Uid, cb.CallIndex), conflictMap);
            if (conflict != null && !ListContains(conflict.Value, conflict.Value, reasons))
                reasons = ListModule.Append(reasons, ListModule.Singleton(conflict.Value));
            FSharpList<string> predecessorCallIds = ListModule.Map(FSharpFunc<int, string>.FromConverter(pIdx =>
            {
                FSharpList<CallBindingDecl> matching = ListModule.Filter(FSharpFunc<CallBindingDecl, bool>.FromConverter(c => c.CallIndex == pIdx), bindings);
                // Only a single earlier call can precede; anything else is no ordering the
                // execution can keep.
                if (matching.Length == 1 && pIdx < cb.CallIndex)
                    return $"{caller.Id}#call{matching.Head.CallIndex}:{matching.Head.TargetRef}";
                throw new CallBindingUnsupportedException("CALL-E422_UNSUPPORTED", "Unresolved or cyclic explicit Call predecessor");
            }), cb.PredecessorCallIndices);
            return new IrCallSpec($"{caller.Id}#call{cb.CallIndex}:{cb.TargetRef}", cb.CallIndex, caller.Id, cb.TargetRef, binding.Item1.Id, binding.Item1.SystemName,
                binding.Item2, binding.Item3, binding.Item4, reasons, predecessorCallIds, cb.PredecessorCallIndices, cb.ReuseCompleted,
                executionExpr(sdf, cb.WhenExpr), executionExpr(sdf, cb.WhileExpr), interlockSpecs(sdf, cb.Interlocks), cb.ActionOpt, cb.SensingOpt, cb.ContactOpt, cb.IoSpecs,
                TryFirstIoSpec("input", cb.IoSpecs), TryFirstIoSpec("output", cb.IoSpecs));
        }
    }
}
