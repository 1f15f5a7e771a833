/*
 * Decides, on each scan, which token-spec variable map a work's guards see, whether a work may
 * start through its chain of running callers, and how deep a work sits in the call graph. It also
 * turns scan state into frames, checks for pending feed input, and cuts causal slices of the work
 * graph for a feed API. The recursive helpers share a memo dictionary and a visiting set that the
 * caller passes in. Each one adds the id to visiting before it recurses, removes it afterwards and
 * then stores the result, so a cycle returns a fixed value instead of looping.
 * EvaluateExecutionGuard compiles each guard text once per work into a cache the caller owns. It
 * then evaluates that guard against a lazily built base environment, with token fields merged in
 * when tokens are enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class MilsEngine
  {
    /// <summary>
    /// Chooses a spec id by precedence: a positive spec id in this work's runtime state; then the
    /// fallback work's positive runtime spec id or its command spec; then this work's command spec;
    /// then the single distinct spec resolved from incoming transfer sources; then 1 when the
    /// project has one product. For example, state 0, no fallback, no command entry and sources
    /// resolving to [3; 3] give the distinct list [3], so spec 3 is used.
    /// </summary>
    internal static FSharpMap<string, ScalarValue> ResolveWorkTokenEnv(MilsEngine.MilsTokenContext ctx, ControlProjectIr ir, ScanState snapshot, FSharpOption<IrWork> fallbackTokenWorkOpt, IrWork work, Unit unitVar)
    {
      // Indexing an F# map throws KeyNotFoundException, so the work must already exist in the
      // snapshot.
      WorkRuntimeState workState = snapshot.works[work.Id];
      FSharpOption<int> directEts = null;
      if (fallbackTokenWorkOpt != null)
      {
        IrWork fallbackTokenWork = fallbackTokenWorkOpt.Value;
        // When the fallback is this same work, it contributes nothing here, and the work's own
        // command spec is tried later instead.
        if (!string.Equals(fallbackTokenWork.Id, work.Id))
        {
          WorkRuntimeState implicitSourceRun = snapshot.works[fallbackTokenWork.Id];
          // A spec id of zero or less counts as unset, so the command-spec map is consulted for
          // the fallback work.
          directEts = ((implicitSourceRun.tokenSpecIdValue > 0) ? FSharpOption<int>.Some(implicitSourceRun.tokenSpecIdValue) : MapModule.TryFind<string, int>(fallbackTokenWork.Id, ctx.CmdSpecByWorkIdValue));
        }
      }
      FSharpOption<int> fallbackTokenEts = directEts;
      FSharpOption<int> ets;
      // The work's own runtime spec id beats every fallback.
      if (workState.tokenSpecIdValue > 0)
      {
        ets = FSharpOption<int>.Some(workState.tokenSpecIdValue);
      }
      else if (fallbackTokenEts != null)
      {
        ets = fallbackTokenEts;
      }
      else
      {
        FSharpOption<int> commandEts = MapModule.TryFind<string, int>(work.Id, ctx.CmdSpecByWorkIdValue);
        if (commandEts != null)
        {
          ets = FSharpOption<int>.Some(commandEts.Value);
        }
        else
        {
          ExecutionTokenResolver resolver = new ExecutionTokenResolver(snapshot);
          FSharpOption<FSharpList<string>> fallbackTokenOpt = MapModule.TryFind<string, FSharpList<string>>(work.Id, ctx.IncomingTransferSourcesByTargetValue);
          FSharpList<string> sources = fallbackTokenOpt != null ? fallbackTokenOpt.Value : FSharpList<string>.Empty;
          // Distinct runs before the count check, so several sources that agree on one spec still
          // resolve to that spec.
          FSharpList<int> fallbackEts = ListModule.Distinct<int>(ListModule.Choose<string, int>(resolver, sources));
          // A non-null tail whose own tail is null means exactly one element. An empty list, or
          // two or more conflicting specs, falls through.
          if (fallbackEts.TailOrNull != null && fallbackEts.TailOrNull.TailOrNull == null)
          {
            ets = FSharpOption<int>.Some(fallbackEts.HeadOrDefault);
          }
          else if (ir.Products.Length == 1)
          {
            // With one product there is no ambiguity, so spec 1 is assumed.
            ets = FSharpOption<int>.Some(1);
          }
          else
          {
            ets = null;
          }
        }
      }
      // When no spec is chosen, or the chosen id has no map, the default token map is returned.
      FSharpOption<FSharpMap<string, ScalarValue>> map = ((ets != null) ? MapModule.TryFind<int, FSharpMap<string, ScalarValue>>(ets.Value, ctx.BySpecIdValue) : null);
      return (map != null) ? map.Value : ctx.DefaultTokenMapValue;
    }

    /// <summary>
    /// Folds each topology field's hash into the running value in a fixed field order, shifting the
    /// accumulator left by 6 and right by 2 before adding. Reordering these lines changes every
    /// hash. Any field added to equality must also be added here.
    /// </summary>
    internal static int CombineTopologyHash(IEqualityComparer comp, MilsEngine.MilsFractalTopology @this, Unit unitVar)
    {
      int num = 0;
      num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.ForkPeerMap) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.ProductSinkSet) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.ProductSpecMap) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.ProductWorkMap) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.ExplicitResetMap) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.CallerStrataList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      return -1640531527 + (@this.BottomUpWorkList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
    }

    /// <summary>
    /// Height is 0 for a work with no downstream endpoints, otherwise 1 plus the largest height
    /// among its distinct endpoints. For example, if A calls B and B calls nothing, B gets 0 and A
    /// gets 1.
    /// </summary>
    internal static int ComputeCallHeight(FSharpFunc<MilsCall, string> observeOf, FSharpMap<string, FSharpList<MilsCall>> callsByCaller, Dictionary<string, int> heightMemo, HashSet<string> visiting, string wid)
    {
      FSharpFunc<string, int> heightOf = new CallHeightCalculator(observeOf, callsByCaller, heightMemo, visiting);
      int num = 0;
      // Memoized heights are returned at once, so each work's endpoints are expanded at most once
      // per memo.
      if (heightMemo.TryGetValue(wid, out num))
      {
        return num;
      }
      // A work already on the visiting path closes a cycle and counts as height 0 at that point.
      if (!visiting.Add(wid))
      {
        return 0;
      }
      FSharpOption<FSharpList<MilsCall>> calls = MapModule.TryFind<string, FSharpList<MilsCall>>(wid, callsByCaller);
      // A missing caller entry means no outgoing calls.
      FSharpList<string> downstream = calls != null ? ListModule.Distinct<string>(ListModule.Collect<MilsCall, string>(new CallEdgeEndpoints(observeOf), calls.Value)) : FSharpList<string>.Empty;
      int value;
      if (downstream.IsEmpty)
      {
        value = 0;
      }
      else
      {
        FSharpList<int> heights = ListModule.Map<string, int>(heightOf, downstream);
        // The list is non-empty in this branch, so the head is a real height to start the maximum
        // from.
        int maxHeight = heights.HeadOrDefault;
        foreach (int height in heights)
        {
          if (height > maxHeight)
          {
            maxHeight = height;
          }
        }
        value = 1 + maxHeight;
      }
      // Leaving the visiting set before memoizing means a later, unrelated path to this work is
      // not mistaken for a cycle.
      bool _arg2 = visiting.Remove(wid);
      heightMemo[wid] = value;
      return value;
    }

    /// <summary>
    /// Succeeded and Bypassed both count as a successful outcome.
    /// </summary>
    internal static bool IsSucceededOrBypassed(MilsCallState call)
    {
      if (string.Equals(call.phaseName, "Succeeded"))
      {
        return true;
      }
      return string.Equals(call.phaseName, "Bypassed");
    }

    /// <summary>
    /// Terminal phases are Succeeded, Bypassed, Failed, Cancelled and Interrupted. Any other phase
    /// name, including null, is still in progress.
    /// </summary>
    internal static bool IsCallTerminal(MilsCallState call)
    {
      if (!IsSucceededOrBypassed(call) && !string.Equals(call.phaseName, "Failed") && !string.Equals(call.phaseName, "Cancelled"))
      {
        return string.Equals(call.phaseName, "Interrupted");
      }
      return true;
    }

    /// <summary>
    /// Returns false when the global gate is closed or the work is aborted. With no running call
    /// targeting the work, only the mode filter applies. Otherwise the owning caller must pass
    /// every check and must itself be able to start, checked recursively up the chain of owners.
    /// </summary>
    internal static bool CanWorkStart(FSharpMap<string, IrWork> byId, FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId, FSharpSet<string> aborts, bool globalGate, FSharpOption<FSharpFunc<string, bool>> modePermitted, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur, Dictionary<string, MilsCall> runningOwnerByTarget, Dictionary<string, bool> permitMemo, HashSet<string> visiting, string wid)
    {
      bool value = false;
      if (permitMemo.TryGetValue(wid, out value))
      {
        return value;
      }
      // A cycle among owners yields false, so a self-sustaining loop of callers cannot grant
      // permission.
      if (!visiting.Add(wid))
      {
        return false;
      }
      bool value2;
      if (!globalGate || aborts.Contains(wid))
      {
        value2 = false;
      }
      else
      {
        MilsCall owner = null;
        if (!runningOwnerByTarget.TryGetValue(wid, out owner))
        {
          // A missing mode filter permits every work.
          value2 = modePermitted == null || modePermitted.Value.Invoke(wid);
        }
        else
        {
          // Both lookups index maps directly and throw when the caller has no work entry or no
          // interlock entry.
          IrWork ownerWork = byId[owner.callerName];
          bool outputGuardOpen = ListModule.ForAll<Tuple<IrWork, IrInterlockSpec>>(new InterlockGuardCheck(guardCur), effectiveInterlocksByWorkId[ownerWork.Id]);
          bool releaseFiresOpen = ListModule.ForAll<IrInterlockSpec>(new InterlockSpecGuard(guardCur, ownerWork), owner.interlockList);
          // The && chain short-circuits, so the recursive check on the caller runs only after
          // every local guard has passed.
          value2 = !aborts.Contains(owner.callerName) && (modePermitted == null || modePermitted.Value.Invoke(owner.callerName)) && FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guardCur, ownerWork, true, ownerWork.WhileExpr) && outputGuardOpen && FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guardCur, ownerWork, true, owner.whileCondition) && releaseFiresOpen && CanWorkStart(byId, effectiveInterlocksByWorkId, aborts, globalGate, modePermitted, guardCur, runningOwnerByTarget, permitMemo, visiting, owner.callerName);
        }
      }
      bool _arg2 = visiting.Remove(wid);
      permitMemo[wid] = value2;
      return value2;
    }

    /// <summary>
    /// Bypassed counts as completed ok, the same as Succeeded.
    /// </summary>
    internal static bool IsCallCompletedOk(MilsCallState call)
    {
      if (string.Equals(call.phaseName, "Succeeded"))
      {
        return true;
      }
      return string.Equals(call.phaseName, "Bypassed");
    }

    internal static MilsWorkState ToWorkView(Tuple<string, WorkRuntimeState> tupledArg)
    {
      string workId = tupledArg.Item1;
      WorkRuntimeState runtimeState = tupledArg.Item2;
      string phase;
      // Tag is the union case index: 1 maps to Going, 2 to Finish, and anything else, including 0,
      // to Ready.
      switch (runtimeState.phaseValue.Tag)
      {
        case 1:
          phase = "Going";
          break;
        case 2:
          phase = "Finish";
          break;
        default:
          phase = "Ready";
          break;
      }
      return new MilsWorkState(workId, phase, runtimeState.execIdValue, runtimeState.elapsedMsValue);
    }

    /// <summary>
    /// Reads the current contents of both refs. Frame time is scan times the scan period, so scan 5
    /// with a 10 ms period gives 50.
    /// </summary>
    internal static MilsFrame BuildFrame(ControlProjectIr ir, FSharpFunc<Tuple<string, WorkRuntimeState>, MilsWorkState> workView, FSharpRef<ScanState> state, FSharpRef<FSharpMap<string, MilsCallState>> ledger, int scan, FSharpList<int> fired)
    {
      // Map.ToList yields entries in key order, so works in a frame are sorted by id.
      FSharpList<MilsWorkState> works = ListModule.Map<Tuple<string, WorkRuntimeState>, MilsWorkState>(workView, MapModule.ToList<string, WorkRuntimeState>(state.contents.works));
      FSharpList<MilsCallState> calls = ListModule.Map<Tuple<string, MilsCallState>, MilsCallState>(CallStateFromEntry.Instance, MapModule.ToList<string, MilsCallState>(ledger.contents));
      return new MilsFrame(scan, scan * ir.ScanPeriodMs, true, works, calls, fired);
    }

    internal static int CountFeedRoundsForApi(FSharpRef<MilsFeedState> feed, string apiName)
    {
      return ListModule.Filter<MilsFeedRound>(new FeedRoundApiFilter(apiName), feed.contents.RoundList).Length;
    }

    /// <summary>
    /// The cheap emptiness checks on in-flight, queued and waiting entries come first. Due commands
    /// and due autos are scanned only when all three are empty.
    /// </summary>
    internal static bool HasPendingFeedInput(FSharpMap<int, FSharpList<MilsFeedCommand>> commandsAt, FSharpList<MilsFeedAuto> autos, FSharpRef<MilsFeedState> feed, int scan)
    {
      if (!feed.contents.InFlightMap.IsEmpty || !feed.contents.QueuedMap.IsEmpty || !feed.contents.WaitingMap.IsEmpty || MapModule.Exists<int, FSharpList<MilsFeedCommand>>(new ScanCommandDueCheck(scan), commandsAt))
      {
        return true;
      }
      return ListModule.Exists<MilsFeedAuto>(new AutoDueCheck(scan), autos);
    }

    /// <summary>
    /// Breadth-first search from the seeds. Seeds are part of the result, and ids without an
    /// adjacency entry have no neighbours. The ordinal set makes each id enter the queue once, even
    /// with duplicate seeds or cycles.
    /// </summary>
    internal static FSharpSet<string> CollectReachable(FSharpMap<string, FSharpList<string>> adj, FSharpList<string> seeds)
    {
      HashSet<string> reached = new HashSet<string>(StringComparer.Ordinal);
      Queue<string> pending = new Queue<string>();
      foreach (string seed in seeds)
      {
        if (reached.Add(seed))
        {
          pending.Enqueue(seed);
        }
      }
      while (pending.Count > 0)
      {
        string current = pending.Dequeue();
        FSharpOption<FSharpList<string>> nextOpt = MapModule.TryFind<string, FSharpList<string>>(current, adj);
        FSharpList<string> next = nextOpt != null ? nextOpt.Value : FSharpList<string>.Empty;
        foreach (string neighbour in next)
        {
          if (reached.Add(neighbour))
          {
            pending.Enqueue(neighbour);
          }
        }
      }
      return new FSharpSet<string>(reached);
    }

    /// <summary>
    /// Core holds works downstream of the command and upstream of any observe work, works
    /// downstream of an observe and upstream of the command, and the command and observe ids. The
    /// cone adds everything upstream of the core. Ids observed by calls inside the cone widen it
    /// into the slice, and from the slice come the edge group indices, the call ids and a scan
    /// budget.
    /// </summary>
    internal static Tuple<string, Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>> BuildCausalSlice(FSharpList<MilsCall> calls, ControlProjectIr ir, FSharpMap<string, IrWork> byId, FSharpMap<string, string> observeByCallId, FSharpMap<string, FSharpList<string>> causalForwardAdj, FSharpMap<string, FSharpList<string>> causalBackwardAdj, MilsFeedApi api, Unit unitVar)
    {
      FSharpOption<FSharpList<string>> commandForward = MapModule.TryFind<string, FSharpList<string>>(api.commandWorkId, causalForwardAdj);
      // The search is seeded with the command's neighbours, not the command itself, so the command
      // lands in this set only through a cycle.
      FSharpSet<string> downstreamOfCommand = CollectReachable(causalForwardAdj, commandForward != null ? commandForward.Value : FSharpList<string>.Empty);
      FSharpList<string> observeBackwardSeeds = ListModule.Collect<string, string>(new BackwardAdjacencyLookup(causalBackwardAdj), api.observeWorkIds);
      FSharpSet<string> upstreamOfObserve = CollectReachable(causalBackwardAdj, observeBackwardSeeds);
      FSharpList<string> observeForwardSeeds = ListModule.Collect<string, string>(new ForwardAdjacencyLookup(causalForwardAdj), api.observeWorkIds);
      FSharpSet<string> downstreamOfObserve = CollectReachable(causalForwardAdj, observeForwardSeeds);
      FSharpOption<FSharpList<string>> commandBackward = MapModule.TryFind<string, FSharpList<string>>(api.commandWorkId, causalBackwardAdj);
      FSharpSet<string> upstreamOfCommand = CollectReachable(causalBackwardAdj, commandBackward != null ? commandBackward.Value : FSharpList<string>.Empty);
      FSharpSet<string> between = SetModule.Intersect<string>(downstreamOfCommand, upstreamOfObserve);
      FSharpSet<string> rewind = SetModule.Intersect<string>(downstreamOfObserve, upstreamOfCommand);
      FSharpSet<string> core = ListModule.FoldBack<string, FSharpSet<string>>(CausalSetFolder.Instance, api.observeWorkIds, (between + rewind).Add(api.commandWorkId));
      FSharpSet<string> coreUpstream = CollectReachable(causalBackwardAdj, SetModule.ToList<string>(core));
      FSharpSet<string> cone = core + coreUpstream;
      FSharpList<MilsCall> coneCalls = ListModule.Filter<MilsCall>(new BaseConeCallPredicate(cone), calls);
      FSharpList<string> observed = ListModule.Collect<MilsCall, string>(new CallObservationPair(byId, observeByCallId), coneCalls);
      FSharpSet<string> slice = cone + new FSharpSet<string>(observed);
      FSharpList<string> callIds = ListModule.Map<MilsCall, string>(CallIdProjection.Instance, coneCalls);
      FSharpList<int> edgeIndices = ListModule.Choose<IrEdgeGroup, int>(new ConeEdgeIndexSelector(slice), ir.Edges);
      int scanBudget = 0;
      foreach (string wid in SetModule.ToList<string>(slice))
      {
        FSharpOption<IrWork> workOpt = MapModule.TryFind<string, IrWork>(wid, byId);
        int scans;
        if (workOpt != null)
        {
          // The period is clamped to at least 1 so the division below cannot divide by zero.
          int period = (1 < ir.ScanPeriodMs) ? ir.ScanPeriodMs : 1;
          int estimate = workOpt.Value.DurationMs / period + 2;
          // For example, 95 ms at a 10 ms period gives 9 + 2 = 11 scans. Short or zero durations
          // still get at least 2.
          scans = (2 < estimate) ? estimate : 2;
        }
        else
        {
          // Slice ids that are not works get the minimum of 2 scans.
          scans = 2;
        }
        // The checked addition throws OverflowException instead of wrapping the total budget.
        scanBudget = checked(scanBudget + scans);
      }
      return new Tuple<string, Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>>(api.apiName, new Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>(slice, edgeIndices, callIds, scanBudget));
    }

    internal static bool EvaluateExecutionGuard(ControlProjectIr ir, FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings, MilsEngine.MilsTokenContext tokCtx, Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled, FSharpOption<IrWork> fallbackTokenWorkOpt, ScanState snapshot, Lazy<FSharpMap<string, ScalarValue>> baseEnv, IrWork work, FSharpOption<string> expression, Unit unitVar)
    {
      // Requires Some: a None expression is null here, and reading Value from it fails.
      string text = expression.Value;
      // The newline separator keeps a work id and a guard text from running together into the same
      // key as another pair.
      string cacheKey = string.Concat(work.QualifiedId, "\n", text);
      FSharpResult<ScalarExpression, TypedInputError> cached;
      FSharpResult<ScalarExpression, TypedInputError> compiledGuard;
      if (compiled.TryGetValue(cacheKey, out cached))
      {
        compiledGuard = cached;
      }
      else
      {
        // When the qualified id equals project.system.source, the scope is the system name alone;
        // otherwise it is system.flow.
        string scope = string.Equals(work.QualifiedId, string.Concat(new string[] { ir.ProjectName, ".", work.SystemName, ".", work.SourceName })) ? work.SystemName : string.Concat(work.SystemName, ".", work.FlowName);
        // A binding error is stored as this key's compile result, so it comes back from the cache
        // on every later call.
        compiledGuard = bindings.IsOk ? TypedInput.compileExecutionGuard(ir.LanguageVersion, scope, bindings.ResultValue, text) : FSharpResult<ScalarExpression, TypedInputError>.NewError(bindings.ErrorValue);
        compiled[cacheKey] = compiledGuard;
      }
      // The lazy base environment is forced here. Token fields are layered on only when the token
      // context is enabled.
      FSharpMap<string, ScalarValue> env = tokCtx.EnabledValue ? mergeTokenEnv(baseEnv.Value, RuntimeEngine.GuardTokenFields(tokenEnvForWork(tokCtx, ir, snapshot, fallbackTokenWorkOpt, work))) : baseEnv.Value;
      FSharpFunc<ScalarExpression, FSharpResult<bool, TypedInputError>> evaluate = new ExecutionGuardEvaluator(env, ir.LanguageVersion);
      FSharpResult<bool, TypedInputError> result = compiledGuard.IsOk ? evaluate.Invoke(compiledGuard.ResultValue) : FSharpResult<bool, TypedInputError>.NewError(compiledGuard.ErrorValue);
      if (!result.IsError)
      {
        return result.ResultValue;
      }
      // Compile and evaluation errors both reach the same error path, along with the work and the
      // guard text.
      return raiseMilsGuardError<bool>(work, text, result.ErrorValue);
    }
  }
}
