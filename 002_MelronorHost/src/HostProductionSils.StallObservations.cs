/*
 * Turns the scan state reached after a production step into per-work stall observations, using
 * small F# function objects that the F# List and Map modules call. WorkObservationBuilder is the
 * centre of this. It is invoked once per IrWork and reads that work's runtime state from
 * afterState, along with its token and caller-root counters, substrate spec, forwarding targets
 * and topology links. It combines predicates such as AfterStateFilter, NotReadyPredicate and
 * HasWhenExprPredicate into the flags of a WorkScanObservation. The other closures compare before
 * and after states, test for the Going phase, reshape tuples into fault observations or pairs, and
 * adapt curried printf formatters so they can be called with separate string or int arguments.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using MilsEngine = Melronor.Runtime.MilsEngine;
using ProductionManagement = Melronor.Runtime.ProductionManagement;

#nullable disable

namespace Melronor.Host
{
  public static partial class HostProductionSils
  {
    internal sealed partial class AfterStateFilter : FSharpFunc<string, bool>
    {
      /// <summary>
      /// True when the work named by pid has not reached Finish in afterState. Callers use it with
      /// List.exists, so a list counts as stamped or join-locked if any member is still unfinished.
      /// The pid must be a key of afterState.Works.
      /// </summary>
      public override bool Invoke(string pid)
      { return !afterState.Works[pid].Phase.Equals(Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer); }
    }

    /// <summary>
    /// Predicate that is true when a work's phase in afterState is anything other than Ready.
    /// WorkObservationBuilder uses it to set its resolved flag when any outgoing target has left
    /// Ready.
    /// </summary>
    internal sealed class NotReadyPredicate : FSharpFunc<string, bool>
    {
      public ScanState afterState;

      internal NotReadyPredicate(ScanState afterState) { this.afterState = afterState; }

      public override bool Invoke(string tid)
      { return !afterState.Works[tid].Phase.Equals(Melronor.Core.Phase.Ready, LanguagePrimitives.GenericEqualityComparer); }
    }

    internal sealed class HasWhenExprPredicate : FSharpFunc<string, bool>
    {
      public ProductionManagement.IrProductionTopology silsTopo;

      internal HasWhenExprPredicate(ProductionManagement.IrProductionTopology silsTopo) { this.silsTopo = silsTopo; }

      /// <summary>
      /// True only when the id is found in the topology's WorksById map and that work carries a
      /// WhenExpr. An id with no entry yields false rather than failing.
      /// </summary>
      public override bool Invoke(string tid)
      {
        FSharpOption<IrWork> optWork = MapModule.TryFind(tid, silsTopo.WorksById);
        // MapModule.TryFind returns null for None, so the null check stands in for a Some test.
        if (optWork != null) { IrWork work = optWork.Value; return (object)work.WhenExpr != null; }
        return false;
      }
    }

    /// <summary>
    /// Forwards a single string argument to the captured function. CurriedStringFuncOne wraps each
    /// partial application in one of these so a formatter can be driven through
    /// FSharpFunc.InvokeFast.
    /// </summary>
    internal sealed class StringFuncWrapperOne : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;

      internal StringFuncWrapperOne(FSharpFunc<string, string> innerFunc) { this.innerFunc = innerFunc; }

      public override string Invoke(string arg20)
      { return innerFunc.Invoke(arg20); }
    }

    /// <summary>
    /// Adapts a curried two-string function: applying the first argument returns the inner function
    /// wrapped in StringFuncWrapperOne. With the "%s.%s" formatter, system "Line1" and flow "Main"
    /// give "Line1.Main".
    /// </summary>
    internal sealed class CurriedStringFuncOne : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> outerFunc;

      internal CurriedStringFuncOne(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) { this.outerFunc = outerFunc; }

      public override FSharpFunc<string, string> Invoke(string arg10)
      { var clo2 = outerFunc.Invoke(arg10); return new StringFuncWrapperOne(clo2); }
    }

    /// <summary>
    /// Per-work mapping closure whose fields are captured once per scan. The same instance can be
    /// applied to every work in a list, and all results then see the same afterState, ledger and
    /// token maps.
    /// </summary>
    internal sealed class WorkObservationBuilder : FSharpFunc<IrWork, ProductionManagement.WorkScanObservation>
    {
      public MilsEngine.MilsSession mils;
      public bool isMultiSubstrate;
      /// <summary>
      /// Keyed by work id. Invoke reads Item4 as the substrate sink id, Item5 as a per-work map it
      /// treats as outgoing substrate ids, and Item6 as the incoming ones.
      /// </summary>
      public Dictionary<string, Tuple<string, FSharpSet<string>, string, string, FSharpMap<string, FSharpList<string>>, FSharpMap<string, FSharpList<string>>>> subSpecByWork;
      /// <summary>
      /// When a work id is a key here, its list replaces the topology's outgoing targets for that
      /// work.
      /// </summary>
      public Dictionary<string, FSharpList<string>> fwdTargets;
      public FSharpSet<string> pipelineSinks;
      public ProductionManagement.IrProductionTopology silsTopo;
      public bool hardFaultNow;
      public ScanState afterState;
      public FSharpMap<string, MilsCallState> ledger;
      /// <summary>
      /// Current token root per work id. A missing id counts as 0, which turns off every
      /// Finish-with-token check in Invoke.
      /// </summary>
      public Dictionary<string, int> workTokenNow;
      /// <summary>
      /// Caller root per target work, consulted only when that work holds no token.
      /// </summary>
      public Dictionary<string, int> callerRootByTarget;

      internal WorkObservationBuilder(MilsEngine.MilsSession mils, bool isMultiSubstrate, Dictionary<string, Tuple<string, FSharpSet<string>, string, string, FSharpMap<string, FSharpList<string>>, FSharpMap<string, FSharpList<string>>>> subSpecByWork, Dictionary<string, FSharpList<string>> fwdTargets, FSharpSet<string> pipelineSinks, ProductionManagement.IrProductionTopology silsTopo, bool hardFaultNow, ScanState afterState, FSharpMap<string, MilsCallState> ledger, Dictionary<string, int> workTokenNow, Dictionary<string, int> callerRootByTarget)
      {
        this.mils = mils;
        this.isMultiSubstrate = isMultiSubstrate;
        this.subSpecByWork = subSpecByWork;
        this.fwdTargets = fwdTargets;
        this.pipelineSinks = pipelineSinks;
        this.silsTopo = silsTopo;
        this.hardFaultNow = hardFaultNow;
        this.afterState = afterState;
        this.ledger = ledger;
        this.workTokenNow = workTokenNow;
        this.callerRootByTarget = callerRootByTarget;
      }

      /// <summary>
      /// First classifies the phase, then derives each flag from afterState and the captured maps.
      /// The stamped, joinLocked, resolved and rt002Observed flags all require Finish with a
      /// positive token, so a finished work with token 0 gets false for each of them.
      /// </summary>
      public override ProductionManagement.WorkScanObservation Invoke(IrWork w)
      {
        WorkRuntimeState a = afterState.Works[w.Id];
        string phase;
        // Any phase other than Going or Finish is reported as "Ready". The later checks compare
        // against these strings.
        if (a.Phase.Equals(Melronor.Core.Phase.Going, LanguagePrimitives.GenericEqualityComparer)) { phase = "Going"; }
        else if (a.Phase.Equals(Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer)) { phase = "Finish"; }
        else { phase = "Ready"; }
        // A work absent from workTokenNow gets token 0.
        int num = 0; int tokenNow; if (workTokenNow.TryGetValue(w.Id, out num)) { tokenNow = num; } else { tokenNow = 0; }
        // The caller root is looked up only for a work with no token. With token 7 it stays 0 even
        // if callerRootByTarget has an entry, and that in turn suppresses the V2 record below.
        int callerRoot; if (tokenNow == 0) { if (callerRootByTarget.TryGetValue(w.Id, out num)) { callerRoot = num; } else { callerRoot = 0; } } else { callerRoot = 0; }
        // Parent fanout is checked only for a Going work of an ActiveSystem with at least one call
        // binding; TailOrNull is null only for the empty list. It then tests the session's calls
        // with IsPendingCallFor over the ledger and this work.
        bool parentFanout; if (w.SystemKind.Equals(Melronor.Core.SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer) && string.Equals(phase, "Going") && w.CallBindings.TailOrNull != null) { parentFanout = ListModule.Exists<MilsCall>(new IsPendingCallFor(ledger, w), mils.Calls); } else { parentFanout = false; }
        bool stamped = false; bool hasSub = false; Tuple<string, FSharpSet<string>, string, string, FSharpMap<string, FSharpList<string>>, FSharpMap<string, FSharpList<string>>> substrate = null;
        // Substrate flags apply only to works that have a substrate spec, have finished with a
        // token and are not the substrate's own sink. Otherwise stamped and hasSub stay false.
        if (subSpecByWork.TryGetValue(w.Id, out substrate))
        {
          string subSinkId = substrate.Item4;
          if (string.Equals(phase, "Finish") && tokenNow > 0 && !string.Equals(w.Id, subSinkId))
          {
            FSharpOption<FSharpList<string>> outOpt = MapModule.TryFind(w.Id, substrate.Item5);
            FSharpList<string> subOut; if (outOpt != null) { subOut = outOpt.Value; } else { subOut = FSharpList<string>.Empty; }
            FSharpOption<FSharpList<string>> inOpt = MapModule.TryFind(w.Id, substrate.Item6);
            FSharpList<string> subIn; if (inOpt != null) { subIn = inOpt.Value; } else { subIn = FSharpList<string>.Empty; }
            // stamped means some incoming substrate work is still unfinished; hasSub means at
            // least one outgoing substrate entry exists. Missing map entries act as empty lists,
            // which gives false for both.
            stamped = ListModule.Exists<string>(new AfterStateFilter(afterState), subIn);
            hasSub = subOut.TailOrNull != null;
          }
        }
        // Forwarded targets replace the topology's outgoing targets rather than extending them.
        FSharpList<string> forwarded = null; FSharpList<string> targetsOut; if (fwdTargets.TryGetValue(w.Id, out forwarded)) { targetsOut = forwarded; } else { targetsOut = silsTopo.OutgoingTargets(w.Id); }
        // In multi-substrate mode only the substrate outputs matter. Otherwise a work with
        // outgoing targets is unresolved unless it is a pipeline sink, and this check does not
        // depend on phase or token.
        bool downstreamUnresolved; if (isMultiSubstrate) { downstreamUnresolved = hasSub; } else { if (targetsOut.TailOrNull != null) { downstreamUnresolved = !pipelineSinks.Contains(w.Id); } else { downstreamUnresolved = false; } }
        FSharpList<string> peers = silsTopo.JoinPeers(w.Id);
        // A stamped work is join-locked outright. Otherwise a finished work holding a token stays
        // locked while any join peer is unfinished.
        bool joinLocked; if (stamped) { joinLocked = true; } else if (string.Equals(phase, "Finish") && tokenNow > 0 && peers.TailOrNull != null) { joinLocked = ListModule.Exists<string>(new AfterStateFilter(afterState), peers); } else { joinLocked = false; }
        // resolved means some outgoing target has left Ready. For example, targets [B; C] with B
        // Ready and C Going give true.
        bool resolved; if (string.Equals(phase, "Finish") && tokenNow > 0 && targetsOut.TailOrNull != null) { resolved = ListModule.Exists<string>(new NotReadyPredicate(afterState), targetsOut); } else { resolved = false; }
        // Computed for every work regardless of phase. A target missing from WorksById never
        // counts.
        bool reentryTerminal = ListModule.Exists<string>(new HasWhenExprPredicate(silsTopo), targetsOut);
        string id = w.Id; string qualifiedId = w.QualifiedId; string sourceName = w.SourceName; string systemName = w.SystemName; string flowName = w.FlowName;
        // Builds a curried "%s.%s" formatter. CurriedStringFuncOne lets InvokeFast supply the
        // system and flow names in one call.
        FSharpFunc<string, FSharpFunc<string, string>> x = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
        string flowLabel = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFuncOne(x), w.SystemName, w.FlowName);
        string phase2 = phase; int tokenRootNow = tokenNow; int wsExecId = a.ExecId; int wsElapsedMs = a.ElapsedMs; int wDurationMs = w.DurationMs; int wWatchdogMs = w.ResolvedWatchdogMs; bool wsOutputIntent = a.OutputIntent;
        // Only a Going work with a positive watchdog can hit, and a watchdog of 0 disables the
        // check. The comparison is inclusive, so a 5000 ms watchdog with 5000 ms elapsed is a hit.
        bool watchdogHit; if (string.Equals(phase, "Going") && w.ResolvedWatchdogMs > 0) { watchdogHit = a.ElapsedMs >= w.ResolvedWatchdogMs; } else { watchdogHit = false; }
        // A Going work with a WhileExpr stalls symmetrically when it has no output intent. A hard
        // fault or detected parent fanout suppresses the flag.
        bool symmetricStallHit; if (string.Equals(phase, "Going") && !hardFaultNow && !parentFanout && w.WhileExpr != null) { symmetricStallHit = !a.OutputIntent; } else { symmetricStallHit = false; }
        // The fractured-barrier and asymmetric-transient flags are always false in this builder.
        // calledOn mirrors parentFanout, and finishedOn mirrors joinLocked.
        bool fracturedBarrierHit = false; bool asymmetricTransientHit = false; bool calledOn = parentFanout; bool finishedOn = joinLocked;
        // RT002 requires a finished, token-holding work with unresolved downstream, a target
        // carrying a WhenExpr, and no join lock. Even then it is reported only when no target has
        // left Ready.
        bool rt002Observed; if (string.Equals(phase, "Finish") && tokenNow > 0 && downstreamUnresolved && reentryTerminal && !joinLocked) { rt002Observed = !resolved; } else { rt002Observed = false; }
        bool r003OwnershipSidecarHit = resolved; bool dsx503UnreconciledEdgeHit = downstreamUnresolved;
        FSharpOption<double> softOmega = computeSoftOmega(w, phase, a.ElapsedMs);
        FSharpOption<ProductionManagement.WorkScanObservationV2> v2;
        // A V2 record exists only for a positive caller root. It is tagged PARENT_CALL and takes
        // every other field from defaultWorkV2; otherwise the option is null, which F# reads as
        // None.
        if (callerRoot > 0) { v2 = FSharpOption<ProductionManagement.WorkScanObservationV2>.Some(new ProductionManagement.WorkScanObservationV2(callerRoot, FSharpOption<string>.Some("PARENT_CALL"), ProductionManagement.defaultWorkV2.AssetIdOpt, ProductionManagement.defaultWorkV2.Bypassable, ProductionManagement.defaultWorkV2.PostBarrierWait, ProductionManagement.defaultWorkV2.MicrostopRetry, ProductionManagement.defaultWorkV2.ActualCommandOnMsOpt, ProductionManagement.defaultWorkV2.Iteration)); } else { v2 = null; }
        // Values are passed positionally, so their order must match the WorkScanObservation
        // constructor.
        return new ProductionManagement.WorkScanObservation(id, qualifiedId, sourceName, systemName, flowName, flowLabel, phase2, tokenRootNow, wsExecId, wsElapsedMs, wDurationMs, wWatchdogMs, wsOutputIntent, watchdogHit, symmetricStallHit, fracturedBarrierHit, asymmetricTransientHit, calledOn, finishedOn, rt002Observed, r003OwnershipSidecarHit, dsx503UnreconciledEdgeHit, softOmega, v2);
      }
    }

    /// <summary>
    /// Pairs a call state's phase with its caller exec id and ignores the map key. The shared
    /// Instance avoids an allocation per use.
    /// </summary>
    internal sealed class PhaseCallerTupler : OptimizedClosures.FSharpFunc<string, MilsCallState, Tuple<string, int>>
    {
      internal PhaseCallerTupler() { }

      public override Tuple<string, int> Invoke(string _arg4, MilsCallState cs)
      { return new Tuple<string, int>(cs.Phase, cs.CallerExecId); }

      internal static readonly PhaseCallerTupler Instance = new PhaseCallerTupler();
    }

    internal sealed class WorkUnchangedComparer : FSharpFunc<IrWork, bool>
    {
      public ScanState beforeState;
      public ScanState afterState;

      internal WorkUnchangedComparer(ScanState beforeState, ScanState afterState) { this.beforeState = beforeState; this.afterState = afterState; }

      /// <summary>
      /// Reports a work as unchanged only when phase, ExecId, TokenRootId and ElapsedMs all match
      /// between the two states, so any elapsed-time tick counts as a change. The id must be
      /// present in both states.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        WorkRuntimeState b = beforeState.Works[w.Id]; WorkRuntimeState a = afterState.Works[w.Id];
        if (b.Phase.Equals(a.Phase, LanguagePrimitives.GenericEqualityComparer) && b.ExecId == a.ExecId && b.TokenRootId == a.TokenRootId) { return b.ElapsedMs == a.ElapsedMs; } else { return false; }
      }
    }

    /// <summary>
    /// Two-argument map predicate, with the key ignored, that selects states in the Going phase.
    /// </summary>
    internal sealed class GoingPhaseTest : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
    {
      internal GoingPhaseTest() { }

      public override bool Invoke(string _arg5, WorkRuntimeState ws)
      { return ws.Phase.Equals(Melronor.Core.Phase.Going, LanguagePrimitives.GenericEqualityComparer); }

      internal static readonly GoingPhaseTest Instance = new GoingPhaseTest();
    }

    /// <summary>
    /// Same one-argument forwarding adapter as StringFuncWrapperOne, paired with
    /// CurriedStringFuncTwo in the same way.
    /// </summary>
    internal sealed class StringFuncWrapperTwo : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;

      internal StringFuncWrapperTwo(FSharpFunc<string, string> innerFunc) { this.innerFunc = innerFunc; }

      public override string Invoke(string arg20)
      { return innerFunc.Invoke(arg20); }
    }

    internal sealed class CurriedStringFuncTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> outerFunc;

      internal CurriedStringFuncTwo(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) { this.outerFunc = outerFunc; }

      public override FSharpFunc<string, string> Invoke(string arg10)
      { var clo2 = outerFunc.Invoke(arg10); return new StringFuncWrapperTwo(clo2); }
    }

    internal sealed class FinishedSourceFilter : FSharpFunc<EndpointItem, bool>
    {
      public ScanState afterState;

      internal FinishedSourceFilter(ScanState afterState) { this.afterState = afterState; }

      /// <summary>
      /// True when the endpoint's Ref names a work that is Finish in afterState. Unlike the other
      /// predicates here, a Ref with no entry gives false instead of reaching the indexer.
      /// </summary>
      public override bool Invoke(EndpointItem src)
      { if (afterState.Works.ContainsKey(src.Ref)) { return afterState.Works[src.Ref].Phase.Equals(Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer); } else { return false; } }
    }

    /// <summary>
    /// Forwarding adapter paired with CurriedStringFuncThree, working like the One pair.
    /// </summary>
    internal sealed class StringFuncWrapperThree : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;

      internal StringFuncWrapperThree(FSharpFunc<string, string> innerFunc) { this.innerFunc = innerFunc; }

      public override string Invoke(string arg20)
      { return innerFunc.Invoke(arg20); }
    }

    internal sealed class CurriedStringFuncThree : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> outerFunc;

      internal CurriedStringFuncThree(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) { this.outerFunc = outerFunc; }

      public override FSharpFunc<string, string> Invoke(string arg10)
      { var clo2 = outerFunc.Invoke(arg10); return new StringFuncWrapperThree(clo2); }
    }

    /// <summary>
    /// Forwarding adapter paired with CurriedStringFuncFour, working like the One pair.
    /// </summary>
    internal sealed class StringFuncWrapperFour : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> innerFunc;

      internal StringFuncWrapperFour(FSharpFunc<string, string> innerFunc) { this.innerFunc = innerFunc; }

      public override string Invoke(string arg20)
      { return innerFunc.Invoke(arg20); }
    }

    internal sealed class CurriedStringFuncFour : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> outerFunc;

      internal CurriedStringFuncFour(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) { this.outerFunc = outerFunc; }

      public override FSharpFunc<string, string> Invoke(string arg10)
      { var clo2 = outerFunc.Invoke(arg10); return new StringFuncWrapperFour(clo2); }
    }

    /// <summary>
    /// Maps an (id, phase, faultCode) triple to an explicit fault observation with the fixed code
    /// DS2_R504_UNREARMED_STALL and false as its last argument.
    /// </summary>
    internal sealed class StallFaultObservationMapper : FSharpFunc<Tuple<string, string, string>, ProductionManagement.ExplicitFaultObservation>
    {
      internal StallFaultObservationMapper() { }

      public override ProductionManagement.ExplicitFaultObservation Invoke(Tuple<string, string, string> tupledArg)
      {
        string id = tupledArg.Item1; string phase = tupledArg.Item2; string faultCode = tupledArg.Item3;
        return new ProductionManagement.ExplicitFaultObservation("DS2_R504_UNREARMED_STALL", id, phase, faultCode, false);
      }

      internal static readonly StallFaultObservationMapper Instance = new StallFaultObservationMapper();
    }

    /// <summary>
    /// Drops the middle element of a triple; for example ("W1", "Going", "F7") gives ("W1", "F7").
    /// </summary>
    internal sealed class DropMiddleItemMapper : FSharpFunc<Tuple<string, string, string>, Tuple<string, string>>
    {
      internal DropMiddleItemMapper() { }

      public override Tuple<string, string> Invoke(Tuple<string, string, string> tupledArg) => new Tuple<string, string>(tupledArg.Item1, tupledArg.Item3);

      internal static readonly DropMiddleItemMapper Instance = new DropMiddleItemMapper();
    }

    /// <summary>
    /// Returns the third element of the triple.
    /// </summary>
    internal sealed class ThirdItemSelector : FSharpFunc<Tuple<string, string, string>, string>
    {
      internal ThirdItemSelector() { }

      public override string Invoke(Tuple<string, string, string> tupledArg)
      { return tupledArg.Item3; }

      internal static readonly ThirdItemSelector Instance = new ThirdItemSelector();
    }

    /// <summary>
    /// Forwards the last int argument to the captured function, ending the chain built by
    /// CurriedIntStringFuncThree and CurriedIntStringFuncTwo.
    /// </summary>
    internal sealed class IntStringFuncWrapper : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> innerFunc;

      internal IntStringFuncWrapper(FSharpFunc<int, string> innerFunc) { this.innerFunc = innerFunc; }

      public override string Invoke(int arg30)
      { return innerFunc.Invoke(arg30); }
    }

    internal sealed class CurriedIntStringFuncTwo : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> outerFunc;

      internal CurriedIntStringFuncTwo(FSharpFunc<int, FSharpFunc<int, string>> outerFunc) { this.outerFunc = outerFunc; }

      public override FSharpFunc<int, string> Invoke(int arg20)
      { var clo3 = outerFunc.Invoke(arg20); return new IntStringFuncWrapper(clo3); }
    }

    /// <summary>
    /// Adapts a curried three-int formatter. Each applied argument returns the next wrapper level,
    /// so f a b c reaches the inner function with all three values.
    /// </summary>
    internal sealed class CurriedIntStringFuncThree : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> outerFunc;

      internal CurriedIntStringFuncThree(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> outerFunc) { this.outerFunc = outerFunc; }

      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg10)
      { var clo2 = outerFunc.Invoke(arg10); return new CurriedIntStringFuncTwo(clo2); }
    }

    /// <summary>
    /// Converts a dictionary entry with an int key and a string value to a tuple, for F# code that
    /// expects tuples.
    /// </summary>
    internal sealed class KeyValuePairToTupleMapper : FSharpFunc<KeyValuePair<int, string>, Tuple<int, string>>
    {
      internal KeyValuePairToTupleMapper() { }

      public override Tuple<int, string> Invoke(KeyValuePair<int, string> kv) => new Tuple<int, string>(kv.Key, kv.Value);

      internal static readonly KeyValuePairToTupleMapper Instance = new KeyValuePairToTupleMapper();
    }
  }
}
