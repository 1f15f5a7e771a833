/*
 * Builds the per-scan trace frames, call and work status views, and the variable environment used
 * when a work's guard expression is evaluated. `environmentFor` keeps a cached map of
 * work-finished flags and observe aliases and rebuilds it only when the snapshot's works map is a
 * different object. Scan inputs are then laid over that cache without changing it. `astFor` stores
 * each compiled guard by work and source text, and `guardAt` passes that store and a lazily built
 * environment to a `ScanContext`. The small function classes below are reusable mappers and
 * filters over works, calls and edge groups.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class MilsEngine
  {
    public partial class MilsSession
    {
      /// <summary>
      /// Returns a new list and leaves `frames` unchanged. If the newest retained frame already
      /// belongs to the current scan, it is replaced, and its fired edges are kept in place of
      /// `lastFired`. Otherwise a new full frame is appended. Example: retained scans [3,4] with
      /// `scans` = 4 gives [3, new 4]; with `scans` = 5 it gives [3,4,5].
      /// </summary>
      public FSharpList<MilsFrame> Trace(FSharpList<int> lastFired)
      {
        FSharpList<MilsFrame> source = SeqModule.ToList<MilsFrame>(frames);
        MilsEngine.MilsSession session = this;
        int scans = this.scans;
        FSharpList<int> fired;
        // A non-null `TailOrNull` means the list is non-empty, so `Last` cannot throw here.
        if (source.TailOrNull != null)
        {
          MilsFrame lastFrame = ListModule.Last<MilsFrame>(source);
          int lastScan = lastFrame.scan;
          FSharpList<int> lastFiredEdges = lastScan == this.scans ? lastFrame.firedEdgeIndices : lastFired;
          fired = lastFiredEdges;
        }
        else
          fired = lastFired;
        MilsFrame frame = session.fullFrame(scans, fired);
        // The last frame is looked up again because replacing it rather than appending depends on
        // the same scan-number match.
        if (source.TailOrNull != null)
        {
          MilsFrame lastFrame = ListModule.Last<MilsFrame>(source);
          int lastScan = lastFrame.scan;
          if (lastScan == this.scans)
            return Operators.op_Append<MilsFrame>(ListModule.Take<MilsFrame>(source.Length - 1, source), FSharpList<MilsFrame>.Cons(frame, FSharpList<MilsFrame>.Empty));
        }
        return Operators.op_Append<MilsFrame>(source, FSharpList<MilsFrame>.Cons(frame, FSharpList<MilsFrame>.Empty));
      }

      /// <summary>
      /// An entry in `observeByCallId` takes priority. Only calls without an entry are resolved
      /// from the works-by-id map.
      /// </summary>
      internal string observeOf(MilsCall call)
      {
        FSharpOption<string> found = MapModule.TryFind<string, string>(call.identifier, observeByCallId);
        return found != null ? found.Value : MilsEngine.resolveObserveWorkId(byId, call);
      }

      /// <summary>
      /// A call counts as done only in phase "Succeeded" or "Bypassed". Any other phase name,
      /// including an unknown one, is not done.
      /// </summary>
      internal bool callDone(MilsCallState call) => StringModule.Equals(call.phaseName, "Succeeded") ? true : StringModule.Equals(call.phaseName, "Bypassed");

      /// <summary>
      /// Terminal covers the two done phases plus "Failed", "Cancelled" and "Interrupted".
      /// "Unissued" and any other phase are not terminal.
      /// </summary>
      internal bool callTerminal(MilsCallState call) => callDone(call) || StringModule.Equals(call.phaseName, "Failed") || StringModule.Equals(call.phaseName, "Cancelled") ? true : StringModule.Equals(call.phaseName, "Interrupted");

      internal MilsWorkState workView(string id, WorkRuntimeState work)
      {
        string workId = id;
        string status;
        // Phase tag 1 maps to "Going" and tag 2 to "Finish". Every other tag, including 0, falls
        // through to "Ready".
        switch (work.phaseValue.Tag)
        {
          case 1:
            status = "Going";
            break;
          case 2:
            status = "Finish";
            break;
          default:
            status = "Ready";
            break;
        }
        return new MilsWorkState(workId, status, work.execIdValue, work.elapsedMsValue);
      }

      /// <summary>
      /// The frame time is the scan number times the scan period, so scan 5 with a 10 ms period
      /// gives 50. Works and calls are listed in the key order that the F# maps produce.
      /// </summary>
      [CompilationArgumentCounts(new int[] {1, 1})]
      internal MilsFrame fullFrame(int scan, FSharpList<int> fired) => new(scan, scan * ir.ScanPeriodMs, true, ListModule.Map<Tuple<string, WorkRuntimeState>, MilsWorkState>(WorkStateBuilder.Instance, MapModule.ToList<string, WorkRuntimeState>(state.works)), ListModule.Map<Tuple<string, MilsCallState>, MilsCallState>(CallStateFromEntry.Instance, MapModule.ToList<string, MilsCallState>(ledger)), fired);

      /// <summary>
      /// Returns one of two shared instances rather than allocating a new scalar on each call.
      /// </summary>
      internal ScalarValue boxBool(bool b) => !b ? boolFalse : boolTrue;

      /// <summary>
      /// Only the static part, meaning work-finished flags and aliases, is cached. Variables and
      /// observations from `input` are added to a copy on each call.
      /// </summary>
      [CompilationArgumentCounts(new int[] {1, 1})]
      internal FSharpMap<string, ScalarValue> environmentFor(ScanState snapshot, MilsScanInput input)
      {
        MilsEngine.MilsSession @this = this;
        FSharpOption<FSharpMap<string, WorkRuntimeState>> cachedWorksRef = this.cachedWorksRef;
        // The cache is valid only while the snapshot holds the exact same works map object. A map
        // with equal contents but a different reference still causes a rescan.
        bool upToDate = cachedWorksRef != null && object.ReferenceEquals(cachedWorksRef.Value, snapshot.works);
        if (!upToDate)
        {
          // On the first call nothing is cached, so the aliases must be written even if no work's
          // finished state changes.
          bool changed = this.cachedWorksRef == null;
          for (int index = 0; index < this.worksArr.Length; ++index)
          {
            IrWork irWork = this.worksArr[index];
            // Indexing the map throws if a work in `worksArr` has no entry in the snapshot.
            bool finished = snapshot.works[irWork.Id].phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer);
            bool wasFinished = this.cachedFinishIds.Contains(irWork.Id);
            // An entry is written only when a work's finished state differs from
            // `cachedFinishIds`. Works whose state is unchanged keep their previous `cachedEnv`
            // value.
            if (finished != wasFinished)
            {
              if (finished)
                this.cachedFinishIds.Add(irWork.Id);
              else
                this.cachedFinishIds.Remove(irWork.Id);
              this.cachedEnv = this.cachedEnv.Add(irWork.QualifiedId, @this.boxBool(finished));
              changed = true;
            }
          }
          // Each alias pair maps a qualified name (Item1) to a work id (Item2). The alias takes
          // that work's finished flag, so aliases are refreshed whenever any flag changed.
          if (changed)
          {
            for (int index = 0; index < this.observeAliasPairs.Length; ++index)
            {
              Tuple<string, string> observeAliasPair = this.observeAliasPairs[index];
              string str = observeAliasPair.Item2;
              string qualifiedName = observeAliasPair.Item1;
              this.cachedEnv = this.cachedEnv.Add(qualifiedName, @this.boxBool(this.cachedFinishIds.Contains(str)));
            }
          }
          // Recording the reference is what makes a later call with the same works map skip the
          // loop.
          this.cachedWorksRef = FSharpOption<FSharpMap<string, WorkRuntimeState>>.Some(snapshot.works);
        }
        // The fast path hands back the cached map itself. This works because `FSharpMap.Add`
        // returns a new map and never alters the cache.
        if (input.variables.IsEmpty && input.observations.IsEmpty)
          return this.cachedEnv;
        FSharpMap<string, ScalarValue> environment = this.cachedEnv;
        // Only names declared in `varsArr` are copied from the input. Any other keys in
        // `input.variables` are ignored.
        if (!input.variables.IsEmpty)
        {
          for (int index = 0; index < this.varsArr.Length; ++index)
          {
            string qualifiedName = this.varsArr[index].QualifiedName;
            FSharpOption<ScalarValue> found = MapModule.TryFind<string, ScalarValue>(qualifiedName, input.variables);
            if (found != null)
            {
              ScalarValue scalarValue = found.Value;
              environment = environment.Add(qualifiedName, scalarValue);
            }
          }
        }
        // Observations are applied after variables, so if a name appears in both, the observed
        // value wins.
        if (!input.observations.IsEmpty)
        {
          for (int index = 0; index < this.allObservesArr.Length; ++index)
          {
            string qualifiedName = this.allObservesArr[index].QualifiedName;
            FSharpOption<ScalarValue> found = MapModule.TryFind<string, ScalarValue>(qualifiedName, input.observations);
            if (found != null)
            {
              ScalarValue scalarValue = found.Value;
              environment = environment.Add(qualifiedName, scalarValue);
            }
          }
        }
        return environment;
      }

      [CompilationArgumentCounts(new int[] {1, 1})]
      internal FSharpResult<ScalarExpression, TypedInputError> astFor(IrWork work, string source)
      {
        // The newline separates work and source in the cache key, so the same guard text under two
        // different works is compiled and stored separately.
        string key = $"{work.QualifiedId}\n{source}";
        // Failed compilations are cached too, so a bad guard is not recompiled on every scan.
        if (this.compiled.TryGetValue(key, out FSharpResult<ScalarExpression, TypedInputError> cached))
          return cached;
        // A work whose qualified id is exactly project.system.source is compiled in the system
        // scope. Any other work uses the system.flow scope.
        string scope = StringModule.Equals(work.QualifiedId, $"{this.ir.ProjectName}.{work.SystemName}.{work.SourceName}") ? work.SystemName : $"{work.SystemName}.{work.FlowName}";
        FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings = this.bindings;
        // If the session bindings are in error, that error becomes the result for every guard and
        // is cached under this key.
        FSharpResult<ScalarExpression, TypedInputError> fsharpResult = bindings.IsError ? FSharpResult<ScalarExpression, TypedInputError>.NewError(bindings.ErrorValue) : TypedInput.compileExecutionGuard(this.ir.LanguageVersion, scope, bindings.ResultValue, source);
        this.compiled[key] = fsharpResult;
        return fsharpResult;
      }

      /// <summary>
      /// The environment is wrapped in a lazy value, so `environmentFor` runs only if a guard
      /// actually reads it. The shared `compiled` dictionary lets the context reuse cached guards.
      /// </summary>
      [CompilationArgumentCounts(new int[] {1, 1, 1})]
      internal FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardAt(FSharpOption<IrWork> fallbackTokenWorkOpt, ScanState snapshot, MilsScanInput input) => new ScanContext(this.ir, this.bindings, this.tokCtx, this.compiled, fallbackTokenWorkOpt, snapshot, LazyExtensions.Create<FSharpMap<string, ScalarValue>>(new EnvironmentProvider(this, snapshot, input)));

      [CompilationArgumentCounts(new int[] {1, 1})]
      internal FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardFor(ScanState snapshot, MilsScanInput input)
      {
        MilsEngine.MilsSession @this = this;
        // Passes no fallback token work.
        return @this.guardAt(null, snapshot, input);
      }

      /// <summary>
      /// Does nothing unless retention is RetainRecent. It then removes the oldest frames until at
      /// most max(1, n) remain, so at least one frame is always kept. Example: n = 3 with 5 frames
      /// drops the first two; n = 0 keeps one.
      /// </summary>
      internal void trimFrames()
      {
        MilsFrameRetention retention = this.retention;
        if (!retention.IsRetainRecent)
          return;
        MilsFrameRetention.RetainRecent retainRecent = (MilsFrameRetention.RetainRecent) retention;
        int item = retainRecent.item;
        while (frames.Count > Math.Max(1, item))
          frames.RemoveAt(0);
      }
    }

    [Serializable]
    internal sealed class WorkByIdMapper2 : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
      [DebuggerNonUserCode]
      internal WorkByIdMapper2()
      {
      }

      /// <summary>
      /// Pairs each work with its Id, for building a lookup keyed by work id.
      /// </summary>
      public override Tuple<string, IrWork> Invoke(IrWork work) => new(work.Id, work);

      internal static readonly WorkByIdMapper2 Instance = new();
    }

    [Serializable]
    internal sealed class CallSourceIdSelector : FSharpFunc<MilsCall, string>
    {
      [DebuggerNonUserCode]
      internal CallSourceIdSelector()
      {
      }

      /// <summary>
      /// Returns the calling side's name.
      /// </summary>
      public override string Invoke(MilsCall call) => call.callerName;

      internal static readonly CallSourceIdSelector Instance = new();
    }

    [Serializable]
    internal sealed class CallSinkIdSelector : FSharpFunc<MilsCall, string>
    {
      [DebuggerNonUserCode]
      internal CallSinkIdSelector()
      {
      }

      /// <summary>
      /// Returns the target side's name.
      /// </summary>
      public override string Invoke(MilsCall call) => call.targetName;

      internal static readonly CallSinkIdSelector Instance = new();
    }

    [Serializable]
    internal sealed class WorkInterlockPairMapper : FSharpFunc<IrWork, Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public MilsSession @this;

      /// <summary>
      /// Uses the captured session's IR to list the interlocks that apply to this work, keyed by
      /// work id.
      /// </summary>
      public override Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> Invoke(IrWork w) => new(w.Id, IrSafetyInterlock.effectiveWorkInterlocks(this.@this.ir, w));
    }

    [Serializable]
    internal sealed class WorkSystemInstancePairMapper : FSharpFunc<IrWork, Tuple<string, string>>
    {
      [DebuggerNonUserCode]
      internal WorkSystemInstancePairMapper()
      {
      }

      /// <summary>
      /// Pairs a work id with its system instance id.
      /// </summary>
      public override Tuple<string, string> Invoke(IrWork w) => new(w.Id, w.SystemInstanceId);

      internal static readonly WorkSystemInstancePairMapper Instance = new();
    }

    [Serializable]
    internal sealed class PairSecondSelector3 : FSharpFunc<Tuple<string, string>, string>
    {
      [DebuggerNonUserCode]
      internal PairSecondSelector3()
      {
      }

      public override string Invoke(Tuple<string, string> tupledArg) => tupledArg.Item2;

      internal static readonly PairSecondSelector3 Instance = new();
    }

    [Serializable]
    internal sealed class WorkDistinctInstanceIds : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, string[]>>
    {
      [DebuggerNonUserCode]
      internal WorkDistinctInstanceIds()
      {
      }

      /// <summary>
      /// Reduces a group of (key, instance) pairs to the group key and its distinct instance ids.
      /// Duplicates are removed, keeping the order in which each id first appears.
      /// </summary>
      public override Tuple<string, string[]> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg) => new(tupledArg.Item1, ListModule.ToArray<string>(ListModule.Distinct<string>(ListModule.Map<Tuple<string, string>, string>(PairSecondSelector3.Instance, tupledArg.Item2))));

      internal static readonly WorkDistinctInstanceIds Instance = new();
    }

    [Serializable]
    internal sealed class PairFirstSelector2 : FSharpFunc<Tuple<string, string>, string>
    {
      [DebuggerNonUserCode]
      internal PairFirstSelector2()
      {
      }

      public override string Invoke(Tuple<string, string> tupledArg) => tupledArg.Item1;

      internal static readonly PairFirstSelector2 Instance = new();
    }

    [Serializable]
    internal sealed class CallObserveWorkPairMapper : FSharpFunc<MilsCall, Tuple<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public MilsSession @this;

      /// <summary>
      /// Always resolves from the works-by-id map, pairing the call identifier with the resolved
      /// observe work id.
      /// </summary>
      public override Tuple<string, string> Invoke(MilsCall call) => new(call.identifier, MilsEngine.resolveObserveWorkId(this.@this.byId, call));
    }

    [Serializable]
    internal sealed class CallObserveWorkResolver : FSharpFunc<MilsCall, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public MilsSession @this;

      /// <summary>
      /// Delegates to `observeOf`, so entries in `observeByCallId` take priority.
      /// </summary>
      public override string Invoke(MilsCall call) => this.@this.observeOf(call);
    }

    [Serializable]
    internal sealed class UnissuedCallEntryMapper : FSharpFunc<MilsCall, Tuple<string, MilsCallState>>
    {
      [DebuggerNonUserCode]
      internal UnissuedCallEntryMapper()
      {
      }

      /// <summary>
      /// Seeds a ledger entry in phase "Unissued" with both numeric fields set to zero. Such a call
      /// is neither done nor terminal.
      /// </summary>
      public override Tuple<string, MilsCallState> Invoke(MilsCall call) => new(call.identifier, new MilsCallState(call.identifier, call.callerName, call.targetName, "Unissued", 0, 0));

      internal static readonly UnissuedCallEntryMapper Instance = new();
    }

    [Serializable]
    internal sealed class ScopeSourceFilter : FSharpFunc<EndpointItem, bool>
    {
      public FSharpSet<string> activeScope;

      [DebuggerNonUserCode]
      internal ScopeSourceFilter(FSharpSet<string> activeScope) => this.activeScope = activeScope;

      /// <summary>
      /// True when the endpoint's reference is a member of the active scope set.
      /// </summary>
      public override bool Invoke(EndpointItem source) => this.activeScope.Contains(source.Ref);
    }

    [Serializable]
    internal sealed class ScopedEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
    {
      public FSharpSet<string> activeScope;

      [DebuggerNonUserCode]
      internal ScopedEdgeFilter(FSharpSet<string> activeScope) => this.activeScope = activeScope;

      /// <summary>
      /// Explicit reset edges are always excluded. Any other edge is kept if at least one of its
      /// sources is in the active scope.
      /// </summary>
      public override bool Invoke(IrEdgeGroup edge) => edge.IsExplicitReset ? false : ListModule.Exists<EndpointItem>(new ScopeSourceFilter(this.activeScope), edge.Sources);
    }

    [Serializable]
    internal sealed class SourceRefMatcher2 : FSharpFunc<EndpointItem, bool>
    {
      public string Id;

      [DebuggerNonUserCode]
      internal SourceRefMatcher2(string id) => this.Id = id;

      /// <summary>
      /// Matches on exact reference equality with the captured id.
      /// </summary>
      public override bool Invoke(EndpointItem source) => StringModule.Equals(source.Ref, this.Id);
    }

    [Serializable]
    internal sealed class TargetRefSelector2 : FSharpFunc<EndpointItem, string>
    {
      [DebuggerNonUserCode]
      internal TargetRefSelector2()
      {
      }

      public override string Invoke(EndpointItem target) => target.Ref;

      internal static readonly TargetRefSelector2 Instance = new();
    }

    [Serializable]
    internal sealed class NonExitRoleFilter2 : FSharpFunc<EndpointItem, bool>
    {
      [DebuggerNonUserCode]
      internal NonExitRoleFilter2()
      {
      }

      public override bool Invoke(EndpointItem target)
      {
        EndpointRole role = target.Role;
        EndpointRole exitRole = EndpointRole.ExitRole;
        // Keeps every endpoint whose role is not the exit role.
        return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
      }

      internal static readonly NonExitRoleFilter2 Instance = new();
    }

    [Serializable]
    internal sealed class OutgoingTargetsSelector : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
      public string Id;

      [DebuggerNonUserCode]
      internal OutgoingTargetsSelector(string id) => this.Id = id;

      /// <summary>
      /// For an edge that has the captured id among its sources, returns the references of its
      /// non-exit targets. Otherwise it returns an empty list, so a later collect over edges yields
      /// all outgoing targets.
      /// </summary>
      public override FSharpList<string> Invoke(IrEdgeGroup edge) => ListModule.Exists<EndpointItem>(new SourceRefMatcher2(this.Id), edge.Sources) ? ListModule.Map<EndpointItem, string>(TargetRefSelector2.Instance, ListModule.Filter<EndpointItem>(NonExitRoleFilter2.Instance, edge.Targets)) : FSharpList<string>.Empty;
    }

    [Serializable]
    internal sealed class SourceRefSelector : FSharpFunc<EndpointItem, string>
    {
      [DebuggerNonUserCode]
      internal SourceRefSelector()
      {
      }

      public override string Invoke(EndpointItem source) => source.Ref;

      internal static readonly SourceRefSelector Instance = new();
    }

    [Serializable]
    internal sealed class SourceRefListMapper : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
      [DebuggerNonUserCode]
      internal SourceRefListMapper()
      {
      }

      /// <summary>
      /// Lists all source references of an edge, with no filtering by role.
      /// </summary>
      public override FSharpList<string> Invoke(IrEdgeGroup edge) => ListModule.Map<EndpointItem, string>(SourceRefSelector.Instance, edge.Sources);

      internal static readonly SourceRefListMapper Instance = new();
    }

    [Serializable]
    internal sealed class NonExitTargetFilter : FSharpFunc<EndpointItem, bool>
    {
      [DebuggerNonUserCode]
      internal NonExitTargetFilter()
      {
      }

      public override bool Invoke(EndpointItem target)
      {
        EndpointRole role = target.Role;
        EndpointRole exitRole = EndpointRole.ExitRole;
        // Same test as `NonExitRoleFilter2`: the endpoint's role is not the exit role.
        return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
      }

      internal static readonly NonExitTargetFilter Instance = new();
    }

    [Serializable]
    internal sealed class HasNonExitTargetPredicate : FSharpFunc<IrEdgeGroup, bool>
    {
      [DebuggerNonUserCode]
      internal HasNonExitTargetPredicate()
      {
      }

      /// <summary>
      /// True if at least one target of the edge is not an exit endpoint. An edge with no targets
      /// gives false.
      /// </summary>
      public override bool Invoke(IrEdgeGroup edge) => ListModule.Exists<EndpointItem>(NonExitTargetFilter.Instance, edge.Targets);

      internal static readonly HasNonExitTargetPredicate Instance = new();
    }

    [Serializable]
    internal sealed class GuardForInvoker : OptimizedClosures.FSharpFunc<ScanState, MilsScanInput, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>
    {
      public MilsSession Session;

      [DebuggerNonUserCode]
      internal GuardForInvoker(MilsSession pthis) => this.Session = pthis;

      /// <summary>
      /// Exposes `guardFor` as a two-argument F# function that has the session bound in.
      /// </summary>
      public override FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> Invoke(ScanState snapshot, MilsScanInput input) => Session.guardFor(snapshot, input);
    }

    [Serializable]
    internal sealed class EnvironmentLookup : FSharpFunc<string, Tuple<string, ScalarValue>>
    {
      public FSharpMap<string, ScalarValue> environment;

      [DebuggerNonUserCode]
      internal EnvironmentLookup(FSharpMap<string, ScalarValue> environment) => this.environment = environment;

      /// <summary>
      /// Every requested name gets a value. Names missing from the environment are paired with
      /// `UnmeasuredValue` instead of being left out.
      /// </summary>
      public override Tuple<string, ScalarValue> Invoke(string name) => new(name, Operators.DefaultArg<ScalarValue>(MapModule.TryFind<string, ScalarValue>(name, environment), ScalarValue.UnmeasuredValue));
    }

    [Serializable]
    internal sealed partial class GuardTermFilter : FSharpFunc<ScalarExpression, FSharpOption<MilsGuardTerm>>
    {
      /// <summary>
      /// The session whose state this filter reads.
      /// </summary>
      public MilsSession Session;

      /// <summary>
      /// The variable environment that guard terms are evaluated against.
      /// </summary>
      public FSharpMap<string, ScalarValue> environment;

      [DebuggerNonUserCode]
      internal GuardTermFilter(MilsSession pthis, FSharpMap<string, ScalarValue> environment)
      {
        this.Session = pthis;
        this.environment = environment;
      }
    }
  }
}
