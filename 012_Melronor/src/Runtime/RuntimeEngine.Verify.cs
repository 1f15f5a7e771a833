using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FeedbackRow = System.Tuple<string, string, bool, Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>;

namespace Melronor.Runtime;

/// <summary>
/// The verification job (melronor.verify.run): the IR run under API admission, the generated ST
/// run on the zero-AST register interpreter, their scan-by-scan comparison, and the default
/// command groups the runs start from.
/// </summary>
public static partial class RuntimeEngine
{
    /// <summary>The PLC profile the verification ST is generated for.</summary>
    internal const string VerificationStProfile = "LS_XG5000_XGI_COMPACT/1";

    /// <summary>A work is watched when it is known and carries a watchdog budget.</summary>
    internal static bool isWatchWork(FSharpMap<string, IrWork> worksByIdForWatch, string wid)
    {
        FSharpOption<IrWork> w = MapModule.TryFind(wid, worksByIdForWatch);
        return w != null && CodegenEngine.getWorkWatchdogMs(w.Value) > 0;
    }

    /// <summary>The API rounds the project runs by default, each with its self-looping flag.</summary>
    internal static FSharpList<Tuple<IrApiRound, bool>> defaultCommandedApiRounds(ControlProjectIr ir)
    {
        var plan = planRoundsOf(ir.ApiRounds, ir);
        return defaultCommandedFrom(plan.Item1, plan.Item2, ir);
    }

    /// <summary>The product API rounds the project runs by default, each with its self-looping flag.</summary>
    internal static FSharpList<Tuple<IrApiRound, bool>> defaultCommandedProductRounds(ControlProjectIr ir)
    {
        var plan = planRoundsOf(ir.ProductApiRounds, ir);
        return defaultCommandedFrom(plan.Item1, plan.Item2, ir);
    }

    /// <summary>
    /// One group per command work of the default-commanded API and product rounds, in the order
    /// DefaultCmdGroupComparer gives (self-looping groups last).
    /// </summary>
    internal static FSharpList<DefaultCmdGroup> defaultCommandGroups(ControlProjectIr ir)
    {
        var api = planRoundsOf(ir.ApiRounds, ir);
        var prod = planRoundsOf(ir.ProductApiRounds, ir);
        FSharpList<IrApiRound> apiRounds = ListModule.Map(FuncConvert.FromFunc<Tuple<IrApiRound, bool>, IrApiRound>(t => t.Item1), defaultCommandedFrom(api.Item1, api.Item2, ir));
        FSharpList<IrApiRound> prodRounds = ListModule.Map(FuncConvert.FromFunc<Tuple<IrApiRound, bool>, IrApiRound>(t => t.Item1), defaultCommandedFrom(prod.Item1, prod.Item2, ir));
        var groups = new List<DefaultCmdGroup>();
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (IrApiRound r in ListModule.Append(apiRounds, prodRounds))
        {
            if (!seen.Add(r.CommandWorkId)) continue;
            FSharpOption<DefaultCmdGroup> g = ResolveCmdGroup(api.Item2, apiRounds, prod.Item2, prodRounds, MapModule.Empty<string, DefaultCmdGroup>(), r.CommandWorkId);
            if (g != null) groups.Add(g.Value);
        }
        FSharpSet<string> originCmdIds = new FSharpSet<string>(ListModule.Choose(FuncConvert.FromFunc<IrWork, FSharpOption<string>>(w => w.IsOriginWork && seen.Contains(w.Id) ? FSharpOption<string>.Some(w.Id) : null), ir.Works));
        return ListModule.SortWith(new DefaultCmdGroupComparer(ir, originCmdIds), SeqModule.ToList(groups));
    }

    /// <summary>
    /// Origin command groups first, then by the command work's declaration order, then by its id.
    /// </summary>
    internal static int CompareDefaultCmdGroups(ControlProjectIr ir, FSharpSet<string> originCmdIds, DefaultCmdGroup a, DefaultCmdGroup b, Unit unitVar)
    {
        int byOrigin = (originCmdIds.Contains(b.commandWorkId) ? 1 : 0) - (originCmdIds.Contains(a.commandWorkId) ? 1 : 0);
        if (byOrigin != 0) return byOrigin;
        FSharpOption<int> ia = ListModule.TryFindIndex(FuncConvert.FromFunc<IrWork, bool>(w => string.Equals(w.Id, a.commandWorkId)), ir.Works);
        FSharpOption<int> ib = ListModule.TryFindIndex(FuncConvert.FromFunc<IrWork, bool>(w => string.Equals(w.Id, b.commandWorkId)), ir.Works);
        int byDecl = (ia != null ? ia.Value : int.MaxValue).CompareTo(ib != null ? ib.Value : int.MaxValue);
        return byDecl != 0 ? byDecl : string.CompareOrdinal(a.commandWorkId, b.commandWorkId);
    }

    /// <summary>
    /// The verdict of a run whose IR and ST traces agree: a confirmed stall leaves it
    /// inconclusive, otherwise it passes.
    /// </summary>
    internal static string ResolveConvergedVerdict(ControlProjectIr ir, ApiAdmissionReport admission, bool hasConfirmedStall, Unit unitVar)
    {
        return hasConfirmedStall ? "VERIFIED_INCONCLUSIVE" : "VERIFIED_PASS";
    }

    /// <summary>
    /// The hetero join check of one join edge: two sources holding different tokens must agree on
    /// every join-match field both own (measured on both sides and equal). The first pair that
    /// disagrees is returned as (source, other source); none when the parts match.
    /// </summary>
    internal static FSharpOption<Tuple<string, string>> checkHeteroJoinViolation(ControlProjectIr ir, FSharpList<IrScalarField> joinMatchFields, FSharpMap<string, IrWork> worksById, IrEdgeGroup shape, FSharpFunc<string, int> tokenOf, FSharpFunc<string, FSharpSet<string>> ownOf, FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf)
    {
        EndpointItem[] sources = ListModule.ToArray(shape.Sources);
        for (int i = 0; i < sources.Length - 1; i++)
        {
            string a = sources[i].Ref;
            int ta = tokenOf.Invoke(a);
            if (ta <= 0) continue;
            for (int j = i + 1; j < sources.Length; j++)
            {
                string b = sources[j].Ref;
                int tb = tokenOf.Invoke(b);
                if (tb <= 0 || ta == tb) continue;
                foreach (IrScalarField f in joinMatchFields)
                {
                    if (f.ExcludedFromMatch || !ownOf.Invoke(a).Contains(f.Name) || !ownOf.Invoke(b).Contains(f.Name)) continue;
                    FSharpOption<ScalarValue> va = MapModule.TryFind(f.Name, tfOf.Invoke(a));
                    FSharpOption<ScalarValue> vb = MapModule.TryFind(f.Name, tfOf.Invoke(b));
                    if (va == null || vb == null || !va.Value.Equals(vb.Value)) return FSharpOption<Tuple<string, string>>.Some(Tuple.Create(a, b));
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The IR run of the verification job: the project's stimulus (or the caller's) run scan by
    /// scan under the cancellation token, with the admission report of the run. A scan's
    /// inputSchedule values replace the IR's input snapshot values from that scan on.
    /// </summary>
    public static Tuple<FSharpList<ScanSnapshot>, ApiAdmissionReport> runIrWithApiAdmission(ControlProjectIr ir, int numScans, bool adaptive, bool repeatDefault, FSharpOption<FSharpList<string>> plannedCmdWorkIdsOpt, FSharpMap<string, int> initialTokens, FSharpMap<int, FSharpSet<string>> externalStimulus, CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress, FSharpMap<int, FSharpMap<string, ScalarValue>> inputSchedule = null)
    {
        FSharpMap<int, FSharpSet<string>> stimulus = resolveStimulus(ir, externalStimulus);
        ScanState state = initScanStateWithOriginBoot(ir, initialTokens, false);
        var snaps = new List<ScanSnapshot>();
        var roundLog = new List<ApiRoundRecord>();
        FSharpList<IrApiRound> rounds = ListModule.Append(ir.ApiRounds, ir.ProductApiRounds);
        var receipts = new List<ApiAdmissionReceipt>();
        var inFlight = new FSharpRef<FSharpMap<Tuple<string, string>, int>>(MapModule.Empty<Tuple<string, string>, int>());
        var waiting = new FSharpRef<FSharpSet<Tuple<string, string>>>(SetModule.Empty<Tuple<string, string>>());
        FSharpList<Tuple<IrApiRound, string, bool>> queue = FSharpList<Tuple<IrApiRound, string, bool>>.Empty;
        var busy = new ApiRoundQueuedPredicate(inFlight, waiting);
        var running = new RoundInFlightPredicate(inFlight);
        FSharpMap<int, FSharpSet<string>> effective = stimulus;
        FSharpMap<string, IrWork> worksById = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc<IrWork, Tuple<string, IrWork>>(w => Tuple.Create(w.Id, w)), ir.Works));
        FSharpMap<Tuple<string, string>, IrApiRound> roundByKey = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc<IrApiRound, Tuple<Tuple<string, string>, IrApiRound>>(r => Tuple.Create(Tuple.Create(r.SystemName, r.ApiName), r)), rounds));
        var stateRef = new FSharpRef<ScanState>(state);
        FSharpOption<string> stallApi = null, stallReason = null;
        FSharpOption<int> stallScan = null;
        var stall = new List<StallFinding>();
        var rootApi = new Dictionary<int, string>();
        FSharpMap<string, string> apiOfCommand = MapModule.OfSeq(rounds.Select(r => Tuple.Create(r.CommandWorkId, r.ApiName)));
        // The origin flow runs from scan 0; no round is accepted before it is done
        // (ORIGIN_FLOW_NOT_READY_FOR_AUTO), and a round given before waits for it. It is done
        // once none of its works, nor the works they call or lead to (CollectWatchedWorkIds), is
        // Going.
        bool hasOriginFlow = ir.Works.Any(w => w.IsOriginWork);
        FSharpSet<string> originEntries = new FSharpSet<string>(ir.OriginEntryWorkIds);
        FSharpSet<string> originScope = CollectWatchedWorkIds(ir, worksById, null);
        bool originDone = !hasOriginFlow;
        // A round's state as RoundSettledPredicate and StalledRoundPredicate read it: as its command
        // work's finish left it, before a fired transfer edge re-armed that work to Ready.
        var roundState = new Dictionary<Tuple<string, string>, ScanState>();
        FSharpRef<ScanState> roundStateOf(IrApiRound r) => new FSharpRef<ScanState>(roundState.TryGetValue(Tuple.Create(r.SystemName, r.ApiName), out ScanState s) ? s : state);
        void accept(IrApiRound r, int scan, string origin, bool fromDefault = false)
        {
            state = rewoundRound(ir, state, r);
            roundState.Remove(Tuple.Create(r.SystemName, r.ApiName));
            inFlight.contents = inFlight.contents.Add(Tuple.Create(r.SystemName, r.ApiName), roundLog.Count);
            roundLog.Add(new ApiRoundRecord(r.ApiName, roundLog.Count(x => x.apiLabel == r.ApiName) + 1, scan, null, origin, fromDefault));
        }
        // A round's observed work finished and still holding its part hands it on (its exit)
        // before a new round rewinds it.
        bool partLeaving(IrApiRound r) => state.works[r.ObserveWorkId].phaseValue.IsFinish && state.works[r.ObserveWorkId].tokenRootIdValue > 0 && ir.Edges.Any(e => e.IsTransfer && !e.IsExplicitReset && e.Sources.Any(x => x.Ref == r.ObserveWorkId));
        // Without a caller's scan-0 stimulus the default command groups (or the planned ones, a
        // group as often as the plan names it) run one after the other (AdvanceDefaultStep): each
        // starts once its command work is Ready or Finish, no round of it runs and no part of its
        // leaves, and the next once its observed works finished;
        // repeatDefault then repeats a self-looping group once (FindRepeatDefaultGroup).
        FSharpList<DefaultCmdGroup> cmdGroups = !externalStimulus.ContainsKey(0) ? defaultCommandGroups(ir) : FSharpList<DefaultCmdGroup>.Empty;
        var defaultSteps = plannedCmdWorkIdsOpt == null ? cmdGroups.ToList() : plannedCmdWorkIdsOpt.Value.SelectMany(c => cmdGroups.Where(g => g.commandWorkId == c)).ToList();
        var attempted = defaultSteps.Select(_ => false).ToList();
        var stepIdx = new FSharpRef<int>(0);
        var stepState = new FSharpRef<string>("DONE");
        var waitEntered = new FSharpRef<int>(0);
        var obsRemaining = new FSharpRef<FSharpSet<string>>(SetModule.Empty<string>());
        var incomplete = new FSharpRef<FSharpSet<string>>(SetModule.Empty<string>());
        var expanded = new HashSet<string>(StringComparer.Ordinal);
        int defaultRounds = 0;
        var plannedByApi = new Dictionary<string, int>(StringComparer.Ordinal);
        var plannedProductByApi = new Dictionary<string, int>(StringComparer.Ordinal);
        void plan(DefaultCmdGroup g)
        {
            foreach (IrApiRound r in g.tokenlessApis) plannedByApi[r.ApiName] = (plannedByApi.TryGetValue(r.ApiName, out int n) ? n : 0) + 1;
            foreach (IrApiRound r in g.productApis) plannedProductByApi[r.ApiName] = (plannedProductByApi.TryGetValue(r.ApiName, out int n) ? n : 0) + 1;
        }
        defaultSteps.ForEach(plan);
        Tuple<int, IrApiRound, string, bool> inFlightRound(IrApiRound r) => Tuple.Create(roundLog[inFlight.contents[Tuple.Create(r.SystemName, r.ApiName)]].acceptedScanCount, r, "external", true);
        void recordStall(IrApiRound r, int scan)
        {
            // The works the round finished since it was accepted, once, not again for each work.
            var finishedInRound = new HashSet<string>(snaps.Skip(inFlightRound(r).Item1).SelectMany(x => x.completedWorkSet), StringComparer.Ordinal);
            List<string> pending = RoundWorks(ir, r).Where(w => state.works.ContainsKey(w) && !state.works[w].phaseValue.IsFinish && !finishedInRound.Contains(w)).OrderBy(w => w, StringComparer.Ordinal).ToList();
            foreach (string w in pending) stall.Add(new StallFinding(w, "WATCHDOG_EXCEEDED", $"{w} is {state.works[w].phaseValue} past the watchdog of api {r.ApiName}"));
            stallApi = FSharpOption<string>.Some(r.ApiName);
            stallScan = FSharpOption<int>.Some(scan);
            stallReason = FSharpOption<string>.Some($"WATCHDOG_EXCEEDED: {string.Join(", ", pending)}");
        }
        if (defaultSteps.Count > 0) effective = stimulus = stimulus.Remove(0);
        AdvanceDefaultStep(defaultSteps, attempted, stepIdx, stepState, waitEntered, obsRemaining, incomplete, 0, null);
        for (int scan = 0; scan < numScans && !ct.IsCancellationRequested; scan++)
        {
            FSharpOption<FSharpSet<string>> given = MapModule.TryFind(scan, stimulus);
            FSharpSet<string> starts = given != null ? given.Value : SetModule.Empty<string>();
            if (scan == 0 && hasOriginFlow) effective = effective.Add(0, starts = SetModule.Union(starts, originEntries));
            originDone = originDone || IsOriginFlowSatisfied(ir, hasOriginFlow, originEntries, originScope, state);
            // A round queued while its API's round ran starts once that round is over and its
            // command work is ready again (a finish it hands on has been handed on).
            foreach (IrApiRound r in rounds)
            {
                FSharpOption<Tuple<IrApiRound, string, bool>> queued = ListModule.TryFind(new ApiRoundKeyMatcher(r.SystemName, r.ApiName), queue);
                if (queued == null || running.Invoke(r) || !originDone || partLeaving(r) || handingOn(ir, state, r.CommandWorkId)) continue;
                queue = ListModule.Filter(FuncConvert.FromFunc<Tuple<IrApiRound, string, bool>, bool>(q => q != queued.Value), queue);
                waiting.contents = waiting.contents.Remove(Tuple.Create(r.SystemName, r.ApiName));
                accept(r, scan, queued.Value.Item2);
                starts = starts.Add(r.CommandWorkId);
                effective = effective.Add(scan, starts);
            }
            // A stimulus on an API's command work is accepted as a new round of that API
            // (rewoundRound); while one of its rounds is in flight or queued (ApiRoundQueuedPredicate)
            // it does not start the command work, and is queued once for the next round.
            foreach (IrApiRound r in rounds)
            {
                if (given == null || !given.Value.Contains(r.CommandWorkId)) continue;
                if (!busy.Invoke(r) && originDone && !partLeaving(r)) { accept(r, scan, "external"); continue; }
                starts = starts.Remove(r.CommandWorkId);
                effective = effective.Add(scan, starts);
                if (waiting.contents.Contains(Tuple.Create(r.SystemName, r.ApiName))) continue;
                waiting.contents = waiting.contents.Add(Tuple.Create(r.SystemName, r.ApiName));
                queue = ListModule.Append(queue, FSharpList<Tuple<IrApiRound, string, bool>>.Cons(Tuple.Create(r, "external", false), FSharpList<Tuple<IrApiRound, string, bool>>.Empty));
                receipts.Add(new ApiAdmissionReceipt(scan, r.ApiName, r.CommandWorkId, "QUEUED", originDone ? "진행 중인 회차가 끝나고 명령 동작이 다시 준비되면 시작합니다." : "ORIGIN_FLOW_NOT_READY_FOR_AUTO", false));
            }
            if (stepState.contents == "WAITING_CMD_READY" && originDone)
            {
                DefaultCmdGroup g = defaultSteps[stepIdx.contents];
                List<IrApiRound> groupRounds = g.tokenlessApis.Concat(g.productApis).ToList();
                Phase cmdPhase = state.works[g.commandWorkId].phaseValue;
                if ((cmdPhase.IsReady || cmdPhase.IsFinish) && !groupRounds.Any(r => busy.Invoke(r) || partLeaving(r)))
                {
                    foreach (IrApiRound r in groupRounds) { accept(r, scan, "DEFAULT", true); defaultRounds++; }
                    attempted[stepIdx.contents] = true;
                    stepState.contents = "WAITING_OBS";
                    obsRemaining.contents = new FSharpSet<string>(g.observeWorkIds);
                    effective = effective.Add(scan, starts = starts.Add(g.commandWorkId));
                }
            }
            FSharpOption<FSharpMap<string, ScalarValue>> scheduled = inputSchedule == null ? null : MapModule.TryFind(scan, inputSchedule);
            if (scheduled != null)
                ir = withInputSnapshot(ir, scheduled.Value.Aggregate(ir.InputSnapshot, (m, kv) => m.Add(kv.Key, kv.Value)));
            Tuple<ScanState, ScanSnapshot> stepped = stepScan1(ir, state, starts, true);
            state = stepped.Item1;
            snaps.Add(stepped.Item2);
            // The part a running round's command work took is that round's api's.
            foreach (IrApiRound r in rounds)
                if (running.Invoke(r) && state.works[r.CommandWorkId].tokenRootIdValue > 0) rootApi.TryAdd(state.works[r.CommandWorkId].tokenRootIdValue, r.ApiName);
            foreach (IrApiRound r in rounds)
                if (running.Invoke(r) && stepped.Item2.completedWorkSet.Contains(r.CommandWorkId)) roundState[Tuple.Create(r.SystemName, r.ApiName)] = state;
            // A round ends when its observed (terminal) work completes.
            foreach (IrApiRound r in rounds)
            {
                if (!running.Invoke(r) || !stepped.Item2.completedWorkSet.Contains(r.ObserveWorkId)) continue;
                Tuple<string, string> key = Tuple.Create(r.SystemName, r.ApiName);
                ApiRoundRecord rec = roundLog[inFlight.contents[key]];
                roundLog[inFlight.contents[key]] = new ApiRoundRecord(rec.apiLabel, rec.roundIndex, rec.acceptedScanCount, FSharpOption<int>.Some(scan), rec.originTag, rec.fromDefaultInit);
                inFlight.contents = inFlight.contents.Remove(key);
            }
            if (stepState.contents == "WAITING_OBS")
            {
                obsRemaining.contents = SetModule.Difference(obsRemaining.contents, stepped.Item2.completedWorkSet);
                if (obsRemaining.contents.IsEmpty) AdvanceDefaultStep(defaultSteps, attempted, stepIdx, stepState, waitEntered, obsRemaining, incomplete, scan + 1, null);
                FSharpOption<DefaultCmdGroup> again = stepState.contents == "DONE" ? FindRepeatDefaultGroup(repeatDefault, externalStimulus, cmdGroups, expanded, new HashSet<Tuple<string, string>>(), incomplete, null) : null;
                if (again != null)
                {
                    expanded.Add(again.Value.commandWorkId);
                    defaultSteps.Add(again.Value);
                    attempted.Add(false);
                    plan(again.Value);
                    AdvanceDefaultStep(defaultSteps, attempted, stepIdx, stepState, waitEntered, obsRemaining, incomplete, scan + 1, null);
                }
            }
            // A round still in flight once past its own watchdog (its command work finished) is
            // the stall (RoundSettledPredicate over the scans run), recorded once with the round's
            // works that never finished.
            stateRef.contents = state;
            var scansRun = new FSharpRef<int>(scan + 1);
            foreach (IrApiRound r in rounds)
                if (stallApi == null && running.Invoke(r) && new RoundSettledPredicate(ir, worksById, roundStateOf(r), new FSharpRef<FSharpOption<int>>(null), scansRun).Invoke(inFlightRound(r))) recordStall(r, scan);
            onProgress.Invoke(Tuple.Create(scan + 1, (scan + 1) * 50 / Math.Max(1, numScans)));
        }
        // A round still in flight at the end of the run is the stall where StalledRoundPredicate
        // says so at the run's end scan.
        foreach (IrApiRound r in rounds)
            if (stallApi == null && running.Invoke(r) && new StalledRoundPredicate(ir, roundByKey, worksById, roundLog, inFlight, roundStateOf(r), new FSharpRef<FSharpOption<int>>(null), snaps.Count).Invoke(inFlightRound(r))) recordStall(r, Math.Max(0, snaps.Count - 1));
        if (!originDone && (!queue.IsEmpty || stepState.contents == "WAITING_CMD_READY"))
        {
            stallApi = FSharpOption<string>.Some(!queue.IsEmpty ? queue.Head.Item1.ApiName : defaultSteps[stepIdx.contents].tokenlessApis.Concat(defaultSteps[stepIdx.contents].productApis).First().ApiName);
            stallScan = FSharpOption<int>.Some(Math.Max(0, snaps.Count - 1));
            stallReason = FSharpOption<string>.Some("ORIGIN_FLOW_NOT_READY_FOR_AUTO");
        }
        // Rounds of apis bound to no product share one token field store: token writes across
        // such rounds are refused (TOKEN_FIELD_STORE_SINGLE_PRODUCT). Only rounds whose command
        // work reaches a work that reads or writes token fields count (WatchedRoundPredicate),
        // by their command work's product (CommandKindResolver).
        FSharpMap<string, string> productOf = ClosedInitialGuard.productKindOfCommandWork(ir);
        FSharpMap<string, FSharpList<string>> forwardAdj = MapModule.OfList(ListModule.Map(PairListProjection.Instance, ListModule.GroupBy(FirstItemSelector7.Instance, ListModule.Collect(EdgeGroupPairsSelector2.Instance, ListModule.Filter(NonResetEdgeFilter.Instance, ir.Edges)))));
        FSharpList<IrApiRound> touchingRounds = ListModule.Filter(new WatchedRoundPredicate(ir, worksById, productOf, forwardAdj), rounds);
        var touchingApi = new TokenTouchingRecordPredicate(new FSharpSet<string>(ListModule.Map(ApiNameSelector2.Instance, touchingRounds)));
        FSharpSet<string> commandIds = new FSharpSet<string>(rounds.Select(r => r.CommandWorkId));
        FSharpList<string> boundKinds = ListModule.OfSeq(productOf.Select(kv => kv.Value).Distinct());
        var kindOf = new CommandKindResolver(commandIds, productOf, boundKinds);
        var productOfApi = new Dictionary<string, string>();
        foreach (IrApiRound r in rounds)
            productOfApi[r.ApiName] = kindOf.Invoke(r.CommandWorkId) is FSharpOption<string> k ? k.Value : "";
        ClosedInitialGuard.requireSingleProductTokenStore(ir, ListModule.OfSeq(roundLog.Where(touchingApi.Invoke).GroupBy(x => productOfApi[x.apiLabel]).Select(g => Tuple.Create(g.Key, g.Count()))), ListModule.OfSeq(ir.ApiRounds.Select(r => r.CommandWorkId).Take(1)), numScans);
        // A join blocked on parts that do not match (heteroViolations) stalls its rounds; the
        // stall is the api whose part holds the join's source (RootApiResolver).
        if (!state.heteroViolations.IsEmpty && !inFlight.contents.IsEmpty)
        {
            Tuple<string, string> blocked = state.heteroViolations.First().Value;
            stallApi = ListModule.TryPick(new RootApiResolver(stateRef, apiOfCommand, rootApi), ListModule.OfSeq(new[] { blocked.Item1, blocked.Item2 })) ?? FSharpOption<string>.Some(inFlight.contents.First().Key.Item2);
            stallReason = FSharpOption<string>.Some("HETERO_ASSEMBLY_MISMATCH");
        }
        var admission = new ApiAdmissionReport(adaptive ? "ADAPTIVE" : "FIXED", defaultRounds, MapModule.OfSeq(plannedByApi.Select(kv => Tuple.Create(kv.Key, kv.Value))), MapModule.OfSeq(plannedProductByApi.Select(kv => Tuple.Create(kv.Key, kv.Value))), SeqModule.ToList(receipts), SeqModule.ToList(roundLog), effective, stallApi, stallScan, stallReason, SeqModule.ToList(stall), null, FSharpList<string>.Empty, null);
        return Tuple.Create(SeqModule.ToList(snaps), admission);
    }

    /// <summary>
    /// The state a new round of the API starts from: a round that finished before leaves its
    /// works in Finish, so while its command work is not Ready (or was re-armed while its observed
    /// work is still Finish) its finished works are rewound to Ready, as a reset does, for the new
    /// cycle.
    /// </summary>
    internal static ScanState rewoundRound(ControlProjectIr ir, ScanState state, IrApiRound r)
    {
        if (state.works[r.CommandWorkId].phaseValue.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer) && !state.works[r.ObserveWorkId].phaseValue.IsFinish) return state;
        FSharpMap<string, WorkRuntimeState> works = state.works;
        foreach (string wid in RoundWorks(ir, r))
        {
            WorkRuntimeState w = works[wid];
            if (w.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
                works = works.Add(wid, WithScanFields(w, Phase.Ready, 0, w.execIdValue, w.prevExecIdValue, w.tokenRootIdValue, w.tokenSpecIdValue, false, false, state.scanIndex, w.callPhasesValues, w.callTargetExecIdValues, w.callCommandExecIdValues));
        }
        return new ScanState(state.scanIndex, state.eligClock, state.timeMs, state.exitCount, state.nextTokenId, works, state.edgeConsumed, state.mergedSubRoots, state.batchSubRoots, state.traceDroppedRoots, state.traceExitedRoots, state.traceScrappedRoots, state.tokenFields, state.workTokenFields, state.workTokenOwned, state.workWriteMask, state.forkWrites, state.heteroViolations, state.originBootStage);
    }

    /// <summary>The IR with the given input snapshot in place of its own.</summary>
    public static ControlProjectIr withInputSnapshot(ControlProjectIr ir, FSharpMap<string, ScalarValue> snapshot) =>
        new ControlProjectIr(ir.Schema, ir.SchemaVersion, ir.LanguageVersion, ir.ProjectName, ir.ProjectUid, ir.ActiveSystems, ir.SystemRoles, ir.ScanPeriodMs, ir.Works, ir.Edges, ir.Mutexes, ir.ZoneMutexes, ir.Apis, ir.ScopedApis, ir.Products, ir.Variables, ir.Observes, ir.TypedInputErrors, ir.EntryWorkIds, ir.OriginEntryWorkIds, ir.OriginSinkWorkIds, ir.ApiCommandWorkIds, ir.ApiRounds, ir.ProductApiRounds, ir.IoBindingPlan, ir.Barriers, ir.Minted4IdRegistry, snapshot, ir.ProjectedEffectiveInterlocks);

    /// <summary>A finished work whose transfer edge has yet to fire for its execution (isEdgeUnconsumed), handing it on.</summary>
    internal static bool handingOn(ControlProjectIr ir, ScanState state, string workId) =>
        state.works[workId].phaseValue.IsFinish && ir.Edges.Any(e => e.IsTransfer && !e.IsExplicitReset && e.Sources.Any(x => x.Ref == workId)
            && isEdgeUnconsumed(state.edgeConsumed, e.EdgeIndex, ListModule.Map(new EndpointIndexSelector(state.works), e.Sources)));

    /// <summary>The works of an API round: those reached from its command work, up to its observed work.</summary>
    static HashSet<string> RoundWorks(ControlProjectIr ir, IrApiRound r)
    {
        var seen = new HashSet<string> { r.CommandWorkId };
        var frontier = new Stack<string>(seen);
        while (frontier.Count > 0)
        {
            string w = frontier.Pop();
            if (w == r.ObserveWorkId) continue;
            foreach (IrEdgeGroup e in ir.Edges)
                if (!e.IsExplicitReset && e.Sources.Any(x => x.Ref == w))
                    foreach (EndpointItem t in e.Targets)
                        if (seen.Add(t.Ref)) frontier.Push(t.Ref);
        }
        return seen;
    }

    /// <summary>
    /// The ST side of the verification job: the project's ST is generated and run for the same
    /// scans, stimulus and tokens as the IR run, and the two traces are compared. A project the
    /// ST generator or runner cannot execute is reported as the ST fault, not thrown. The mutation
    /// harness needs the canonical verification program; without one it is not run.
    /// </summary>
    internal static Tuple<VerificationReport, ApiAdmissionReport> runIrVerificationWithApiStub(FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir, bool runMutationHarness, CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress, FSharpMap<string, int> baselineTokens, ApiAdmissionReport apiAdmission, List<ScanSnapshot> irSnaps, int numScans, FSharpMap<int, FSharpSet<string>> stimulus, bool originNotReadyForGeneratedSt, FSharpOption<bool> confirmedStallOpt)
    {
        FSharpList<ScanSnapshot> irTrace = SeqModule.ToList(irSnaps);
        FSharpList<ScanSnapshot> stTrace;
        FSharpOption<string> stFault = null;
        ControlProjectIr cutIr = ir;
        try
        {
            cutIr = CodegenEngine.projectForPlcCodegen(ir);
            string st = CodegenEngine.generateSt5Zone(ir, VerificationStProfile);
            // A work's own sensor the IR's sensing steps read from the input snapshot is the ST's
            // sensor input of that work (IO_IN_), fed the same value in each scan the work runs in
            // the IR trace (before it starts the ST would read it as stuck high).
            var sensed = new List<Tuple<string, ScalarValue>>();
            var seenSyms = new HashSet<string>(StringComparer.Ordinal);
            var sensorWork = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (IrWork w in ir.Works)
            {
                string sym = $"IO_IN_{CodegenEngine.safeStId(w.Id)}";
                FSharpOption<bool> raw = ClosedInitialGuard.evaluateWorkRawSensorInput(ir, w);
                if (raw == null) continue;
                sensorWork[sym] = w.Id;
                CollectInputValues(null, MapModule.OfList(ListModule.Singleton(Tuple.Create(sym, new TypedPlcIr.PlcVarSpec(sym, "BOOL", "FALSE", "input", w.Id, sym, "PHYSICAL_INPUT", null, w.Id)))), SetModule.Singleton(sym), sensed, seenSyms, sym, null, ScalarValue.NewBooleanValue(raw.Value));
            }
            FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>> sensedAt = FuncConvert.FromFunc<int, FSharpList<Tuple<string, ScalarValue>>>(scan => ListModule.OfSeq(sensed.Where(v => scan > 0 && scan <= irSnaps.Count && string.Equals(MapModule.TryFind(sensorWork[v.Item1], irSnaps[scan - 1].phaseMap)?.Value, "Going"))));
            stTrace = RunZeroAstSt(st, ir, numScans, stimulus, baselineTokens, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>>.Some(sensedAt), ct, AlwaysFalse.Instance);
        }
        catch (Exception ex) when (ex is InvalidOperationException || ex is GuardInputUnavailableException || ex is ArgumentException || ex is KeyNotFoundException)
        {
            stTrace = FSharpList<ScanSnapshot>.Empty;
            stFault = FSharpOption<string>.Some(ex.Message);
        }
        // A token write of a passive work the PLC cut drops runs in the IR but not in the ST: the
        // run is refused (TOKEN_ASSIGN_PASSIVE_SYSTEM_UNSUPPORTED).
        ClosedInitialGuard.requireTokenWritersKept(ir, cutIr);
        onProgress.Invoke(Tuple.Create(numScans, 70));
        bool hasConfirmedStall = confirmedStallOpt != null ? confirmedStallOpt.Value : apiAdmission.stallReasonText != null;
        // The ST is the PLC cut (projectForPlcCodegen): only the IR works it keeps are compared.
        var cutIds = new HashSet<string>(cutIr.Works.Select(w => w.Id), StringComparer.Ordinal);
        FSharpList<IrWork> compareWorks = ListModule.Filter(FuncConvert.FromFunc<IrWork, bool>(w => cutIds.Contains(w.Id)), ir.Works);
        FSharpList<string> compareWorkIds = ListModule.Map(FuncConvert.FromFunc<IrWork, string>(w => w.Id), compareWorks);
        return BuildVerificationReport(ir, false, ct, onProgress, baselineTokens, apiAdmission, irSnaps, numScans, stimulus, hasConfirmedStall, irTrace, irSnaps.ToArray(), cutIr, compareWorks, compareWorkIds, null, apiAdmission.originVerificationValue, null, stTrace, stFault, apiAdmission, null);
    }

    /// <summary>The verification job without an SDF: the IR run against the project's ST.</summary>
    public static VerificationReport verifyIrAndStEquivalenceWithCancellation(ControlProjectIr ir, int numScans, FSharpMap<string, int> initialTokens, FSharpMap<int, FSharpSet<string>> externalStimulus, bool runMutationHarness, CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress)
    {
        return verifyWithApiAdmissionAndSdfWithPlan(null, ir, numScans, false, false, null, initialTokens, externalStimulus, runMutationHarness, ct, onProgress).Item1;
    }

    /// <summary>
    /// Runs ST text on the zero-AST register interpreter until numScans scans have run, the token
    /// is cancelled or stopWhen accepts a snapshot (that snapshot is kept).
    /// </summary>
    public static FSharpList<ScanSnapshot> runZeroAstStUntil(string stCode, ControlProjectIr ir, int numScans, FSharpMap<int, FSharpSet<string>> stimulus, FSharpMap<string, int> initialTokens, CancellationToken ct, FSharpFunc<ScanSnapshot, bool> stopWhen)
    {
        return RunZeroAstSt(stCode, ir, numScans, stimulus, initialTokens, null, ct, stopWhen);
    }

    /// <summary>
    /// Runs the canonical verification program (or a mutant of it) with the plant feedback of
    /// each scan written into its inputs before the scan; a run the interpreter cannot finish
    /// stops with its fault, returned beside the snapshots made so far.
    /// </summary>
    internal static Tuple<FSharpList<ScanSnapshot>, FSharpOption<string>> runCanonicalStUntilWithFeedback(PlcProgram.CanonicalStVerificationProgram canonProg, FSharpOption<string> stTextOpt, ControlProjectIr cutIr, int numScans, FSharpMap<int, FSharpSet<string>> stimulus, FSharpMap<string, int> initialTokens, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>> plantFeedbackAtScanOpt, CancellationToken ct, FSharpFunc<ScanSnapshot, bool> stopWhen)
    {
        string text = stTextOpt != null ? stTextOpt.Value : canonProg.StText;
        var partial = new List<ScanSnapshot>();
        try
        {
            return Tuple.Create(RunZeroAstSt(text, cutIr, numScans, stimulus, initialTokens, plantFeedbackAtScanOpt, ct, stopWhen, partial), (FSharpOption<string>)null);
        }
        catch (Exception ex) when (ex is IndexOutOfRangeException || ex is InvalidOperationException || ex is FormatException || ex is KeyNotFoundException)
        {
            return Tuple.Create(SeqModule.ToList(partial), FSharpOption<string>.Some(ex.Message));
        }
    }

    static readonly Regex StCommentRe = new Regex(@"\(\*.*?\*\)", RegexOptions.Singleline);
    static readonly Regex StDeclRe = new Regex(@"^([\p{L}_][\p{L}\p{Nd}_]*)\s*:\s*[A-Za-z_][A-Za-z0-9_]*\s*(?::=\s*([^;]+))?;$");
    static readonly Regex StSingleIfRe = new Regex(@"^IF (.+) THEN (.+;) END_IF;$");

    /// <summary>
    /// The interpreter: declarations seed the registers (booleans as 0/1), the body is compiled
    /// once by BuildProgram and run once per scan. A work's direct start of the scan is handed to
    /// the program where it resets the work's start signal at scan start; its initial token is
    /// its TOKEN_ROOT register. After each scan the work registers give the snapshot.
    /// </summary>
    internal static FSharpList<ScanSnapshot> RunZeroAstSt(string stCode, ControlProjectIr ir, int numScans, FSharpMap<int, FSharpSet<string>> stimulus, FSharpMap<string, int> initialTokens, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>> feedbackOpt, CancellationToken ct, FSharpFunc<ScanSnapshot, bool> stopWhen, List<ScanSnapshot> snaps = null)
    {
        var slotByName = new Dictionary<string, int>(StringComparer.Ordinal);
        var regs = new FSharpRef<int[]>(new int[256]);
        var declared = new HashSet<string>(StringComparer.Ordinal);
        var body = new List<string>();
        bool inVar = false;
        foreach (string raw in StCommentRe.Replace(stCode, "").Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0) continue;
            if (string.Equals(line, "VAR") || line.StartsWith("VAR_")) { inVar = true; continue; }
            if (string.Equals(line, "END_VAR")) { inVar = false; continue; }
            if (inVar)
            {
                Match m = StDeclRe.Match(line);
                if (!m.Success) continue;
                declared.Add(m.Groups[1].Value);
                int slot = GetOrAddSlot(slotByName, regs, m.Groups[1].Value);
                regs.contents[slot] = m.Groups[2].Success ? StLiteralValue(m.Groups[2].Value.Trim()) : 0;
                continue;
            }
            if (line.StartsWith("PROGRAM ") || line.StartsWith("END_PROGRAM")) continue;
            body.Add(line);
        }
        var works = ListModule.Map(new WorkRecordBuilder(declared, slotByName, regs), ir.Works).ToArray();
        var stimSlots = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (var rec in works)
        {
            if (rec.Item2 == null) continue;
            string sid = CodegenEngine.safeStId(rec.Item1);
            string reset = $"W_{sid}_START_SIG := FALSE;";
            int at = body.IndexOf(reset);
            if (at < 0) continue;
            string stim = $"W_{sid}_START_STIMULUS";
            stimSlots[rec.Item1] = GetOrAddSlot(slotByName, regs, stim);
            body[at] = $"W_{sid}_START_SIG := {stim};";
        }
        foreach (var rec in works)
        {
            FSharpOption<int> tok = MapModule.TryFind(rec.Item1, initialTokens);
            if (tok != null) regs.contents[rec.Item5] = tok.Value;
        }
        FSharpFunc<Unit, Unit> program = BuildProgram(slotByName, StSingleIfRe, regs, body.ToArray());
        int exitSlot = declared.Contains("EXIT_COUNT") ? GetOrAddSlot(slotByName, regs, "EXIT_COUNT") : -1;
        snaps ??= new List<ScanSnapshot>();
        var prevPhase = works.ToDictionary(r => r.Item1, r => regs.contents[r.Item3]);
        var prevExec = works.ToDictionary(r => r.Item1, r => regs.contents[r.Item7]);
        var recOf = works.ToDictionary(r => r.Item1);
        var inFlight = new HashSet<IrApiRound>();
        for (int scan = 0; scan < numScans && !ct.IsCancellationRequested; scan++)
        {
            FSharpOption<FSharpSet<string>> starts = MapModule.TryFind(scan, stimulus);
            foreach (var kv in stimSlots) regs.contents[kv.Value] = starts != null && starts.Value.Contains(kv.Key) ? 1 : 0;
            // As in the IR run: a stimulus on an API's command work opens a new round when none
            // is in flight, and a command work left in Finish (or an observed work left in Finish)
            // rewinds the round's finished works to Ready, as a reset does.
            foreach (IrApiRound ar in ListModule.Append(ir.ApiRounds, ir.ProductApiRounds))
            {
                if (starts == null || !starts.Value.Contains(ar.CommandWorkId) || !recOf.ContainsKey(ar.CommandWorkId) || !inFlight.Add(ar)) continue;
                if (regs.contents[recOf[ar.CommandWorkId].Item3] == 0 && !(recOf.TryGetValue(ar.ObserveWorkId, out var ob) && regs.contents[ob.Item3] == 2)) continue;
                foreach (string wid in RoundWorks(ir, ar))
                    if (recOf.TryGetValue(wid, out var rw) && regs.contents[rw.Item3] == 2)
                    {
                        regs.contents[rw.Item3] = 0;
                        regs.contents[rw.Item4] = 0;
                        regs.contents[rw.Item6] = 0;
                    }
            }
            if (feedbackOpt != null)
                foreach (Tuple<string, ScalarValue> fb in feedbackOpt.Value.Invoke(scan))
                    regs.contents[GetOrAddSlot(slotByName, regs, fb.Item1)] = StScalarValue(fb.Item2);
            program.Invoke(null);
            int[] r = regs.contents;
            var phases = MapModule.Empty<string, string>();
            var outputs = MapModule.Empty<string, bool>();
            var tokens = MapModule.Empty<string, int>();
            var elapsed = MapModule.Empty<string, int>();
            var execIds = MapModule.Empty<string, int>();
            var pulse = MapModule.Empty<string, bool>();
            var tail = MapModule.Empty<string, bool>();
            var completed = new HashSet<string>(StringComparer.Ordinal);
            foreach (var rec in works)
            {
                string wid = rec.Item1;
                int phase = r[rec.Item3];
                if (phase == 2 && (prevPhase[wid] != 2 || prevExec[wid] != r[rec.Item7])) completed.Add(wid);
                prevPhase[wid] = phase;
                prevExec[wid] = r[rec.Item7];
                phases = phases.Add(wid, StateName(phase));
                outputs = outputs.Add(wid, r[rec.Item4] != 0);
                tokens = tokens.Add(wid, r[rec.Item5]);
                elapsed = elapsed.Add(wid, r[rec.Item6]);
                execIds = execIds.Add(wid, r[rec.Item7]);
                pulse = pulse.Add(wid, r[rec.Rest.Item1] != 0);
                tail = tail.Add(wid, r[rec.Rest.Item2] != 0);
            }
            var emptyLineage = MapModule.Empty<int, FSharpList<int>>();
            var snap = new ScanSnapshot(scan, (scan + 1) * ir.ScanPeriodMs, phases, outputs, tokens, elapsed, execIds, new FSharpSet<string>(completed), MapModule.Empty<string, ScalarValue>(), MapModule.Map(FuncConvert.FromFunc<string, string, double>((_, p) => p == "Finish" ? 1.0 : 0.0), phases), pulse, tail, exitSlot >= 0 ? r[exitSlot] : 0, emptyLineage, SetModule.Empty<int>(), partTraceFrame(ir.ProjectName, tokens, emptyLineage, FSharpList<PartTraceEvent>.Empty, SetModule.Empty<int>(), SetModule.Empty<int>(), SetModule.Empty<int>()));
            snaps.Add(snap);
            inFlight.RemoveWhere(ar => recOf.TryGetValue(ar.ObserveWorkId, out var ow) && r[ow.Item3] == 2);
            if (stopWhen.Invoke(snap)) break;
        }
        return SeqModule.ToList(snaps);
    }

    /// <summary>An ST literal as a register value: TRUE/FALSE as 1/0, numbers truncated to int.</summary>
    internal static int StLiteralValue(string text)
    {
        if (string.Equals(text, "TRUE")) return 1;
        if (string.Equals(text, "FALSE")) return 0;
        int hash = text.IndexOf('#');
        if (hash >= 0) text = text.Substring(hash + 1);
        if (int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int i)) return i;
        if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) return (int)d;
        return 0;
    }

    /// <summary>A scalar as a register value (booleans 1/0, reals truncated).</summary>
    internal static int StScalarValue(ScalarValue v)
    {
        switch (v)
        {
            case ScalarValue.BooleanValue b: return b.Item ? 1 : 0;
            case ScalarValue.IntegerValue n: return (int)n.Item;
            case ScalarValue.RealValue x: return (int)x.Item;
            case ScalarValue.LRealValue y: return (int)y.Item;
            default: return 0;
        }
    }

    /// <summary>
    /// Whether a feedback row's plant counts as finished at snapIndex: its observed work is in
    /// the finished set, or (for a pulse) finishes at that scan, or (otherwise) is end-stopped or
    /// Finished in the snapshot.
    /// </summary>
    internal static bool jly(IReadOnlyList<ScanSnapshot> snaps, int snapIndex, FSharpSet<string> obsSnapFinSet, FSharpSet<string> obsEndStopSet, string obsWid, bool isPulse)
    {
        if (obsSnapFinSet.Contains(obsWid)) return true;
        if (isPulse) return IsFinishTransition(snaps, snapIndex, obsEndStopSet, obsWid);
        if (obsEndStopSet.Contains(obsWid)) return true;
        return snapIndex >= 0 && snapIndex < snaps.Count && Operators.Equals(MapModule.TryFind(obsWid, snaps[snapIndex].phaseMap), FSharpOption<string>.Some("Finish"));
    }

    /// <summary>Whether the snapshot at snapIndex shows the row's observed work at all.</summary>
    internal static bool jlz(IReadOnlyList<ScanSnapshot> snaps, int snapIndex, string obsWid)
    {
        return snapIndex >= 0 && snapIndex < snaps.Count && snaps[snapIndex].phaseMap.ContainsKey(obsWid);
    }

    internal sealed partial class SnapshotFeedbackFactory
    {
        /// <summary>
        /// The plant feedback of a snapshot trace: the input rows of every call binding of the
        /// cut IR (CollectCallInputs), grouped by plant symbol; none when no call feeds an input.
        /// </summary>
        public override FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>> Invoke(IReadOnlyList<ScanSnapshot> snaps)
        {
            var rows = new List<FeedbackRow>();
            foreach (IrWork w in cutIr.Works)
            {
                FSharpOption<IrWork> tw = ListModule.TryFind(FuncConvert.FromFunc<IrWork, bool>(x => string.Equals(x.Id, w.Id)), targetIr.Works);
                if (tw == null) continue;
                var origCalls = CodegenEngine.resolveCallSpecs(targetIr, tw.Value);
                FSharpOption<string> sidOpt = MapModule.TryFind(w.Id, canonProg.WorkSids);
                string csid = sidOpt != null ? sidOpt.Value : CodegenEngine.safeStId(w.Id);
                int idx = 0;
                foreach (IrCallSpec cb in w.CallBindings)
                {
                    if (idx < origCalls.Length)
                        rows.AddRange(CollectCallInputs(canonProg, inputVarNames, ioInputChannelByPlant, targetIr, csid, origCalls, idx, cb, StructuredIoSpec.parseSpecs(cb.IoSpecs), null));
                    idx++;
                }
            }
            if (rows.Count == 0) return null;
            var groups = ListModule.GroupBy(FuncConvert.FromFunc<FeedbackRow, string>(r => r.Item1), SeqModule.ToList(rows));
            return FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>>.Some(new SnapshotFeedbackProjector(snaps, groups));
        }
    }
}
