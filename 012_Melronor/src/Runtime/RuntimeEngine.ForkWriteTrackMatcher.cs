/*
 * Holds small function objects used by the runtime scan as predicates, selectors and partly
 * applied lookups over work snapshots, endpoints, fork tracks and guard inputs. Most of them
 * capture one or more values at construction and read them on each Invoke, so they see the state
 * as it is at call time: a map captured by value stays fixed, while a captured FSharpRef shows any
 * later reassignment. The lookup objects forward to the RuntimeEngine resolvers with their
 * captured refs. The curried string and int adapters take one argument per call, each step
 * wrapping the next smaller adapter until the final string comes out. InterlockSpecHandler is the
 * richest: it picks which transfer values feed an interlock guard before delegating to
 * EvaluateGuardCondition.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Rt;

namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    internal sealed partial class ReachableRootTestAlt : OptimizedClosures.FSharpFunc<int, FSharpList<int>, bool>
    {
      /// <summary>
      /// Tests only the key k against the reachable set; the list argument is ignored, so any two
      /// entries with the same key give the same answer.
      /// </summary>
      public override bool Invoke(int k, FSharpList<int> _arg38)
      {
        return SetModule.Contains(k, reachable);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class HasCallSpecsPredicate : FSharpFunc<IrWork, bool>
    {
      /// <summary>
      /// Project IR passed to resolveCallSpecs on every call; it is read only and never replaced
      /// after construction.
      /// </summary>
      public ControlProjectIr ControlIr;

      [DebuggerNonUserCode]
      internal HasCallSpecsPredicate(ControlProjectIr ir)
      {
        this.ControlIr = ir;
      }

      public override bool Invoke(IrWork w)
      {
        // An F# list has a null TailOrNull only when it is empty, so this returns true exactly
        // when at least one call spec resolves for the work.
        return CodegenEngine.resolveCallSpecs(ControlIr, w).TailOrNull != null;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ReadyToRunPredicate : FSharpFunc<string, bool>
    {
      /// <summary>
      /// Work ids excluded from the timeout check no matter how long they have run.
      /// </summary>
      public FSharpSet<string> aborts;

      /// <summary>
      /// Per-work runtime state captured when the predicate is built; later scans do not change
      /// what this instance sees.
      /// </summary>
      public FSharpMap<string, WorkRuntimeState> snap;

      public WorkIndex index;

      [DebuggerNonUserCode]
      internal ReadyToRunPredicate(FSharpSet<string> aborts, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index)
      {
        this.aborts = aborts;
        this.snap = snap;
        this.index = index;
      }

      public override bool Invoke(string wid)
      {
        // The snapshot lookup comes before the abort test, so a wid missing from snap throws here
        // even if it is in aborts.
        WorkRuntimeState workRuntimeState = this.snap[wid];
        if (!this.aborts.Contains(wid))
        {
          Phase phase = workRuntimeState.phaseValue;
          Phase obj = Phase.Going;
          // A work qualifies only while Going and after it has a positive execution id, so a Going
          // work still at id 0 never times out.
          if (phase.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && workRuntimeState.execIdValue > 0)
          {
            // The comparison is strict: with a 1000 ms watchdog, 1000 elapsed gives false and 1001
            // gives true.
            return workRuntimeState.elapsedMsValue > this.index.WatchdogMsMap[wid];
          }
        }
        return false;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class GuardEnvironmentFactory : FSharpFunc<Unit, GuardEnvironment>
    {
      public ControlProjectIr ControlIr;

      [DebuggerNonUserCode]
      internal GuardEnvironmentFactory(ControlProjectIr ir)
      {
        this.ControlIr = ir;
      }

      public override GuardEnvironment Invoke(Unit unitVar)
      {
        // Builds a fresh guard environment on each call; nothing is cached here, so any reuse
        // depends on the caller, for example by wrapping it in a Lazy.
        return ClosedInitialGuard.environment(this.ControlIr);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class IsFinishedPredicate2 : FSharpFunc<string, bool>
    {
      public FSharpMap<string, WorkRuntimeState> snap;

      [DebuggerNonUserCode]
      internal IsFinishedPredicate2(FSharpMap<string, WorkRuntimeState> snap)
      {
        this.snap = snap;
      }

      public override bool Invoke(string wid)
      {
        // Uses TryFind rather than the indexer, so a wid absent from the snapshot yields false
        // instead of throwing.
        FSharpOption<WorkRuntimeState> fSharpOption = MapModule.TryFind(wid, this.snap);
        if (fSharpOption != null)
        {
          FSharpOption<WorkRuntimeState> fSharpOption2 = fSharpOption;
          WorkRuntimeState value = fSharpOption2.Value;
          Phase phase = value.phaseValue;
          Phase obj = Phase.Finish;
          // Only the Finish phase counts; every other phase, including Going, returns false.
          return phase.Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        }
        return false;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class WorkTransferLookup : FSharpFunc<string, FSharpMap<string, ScalarValue>>
    {
      public ScanState state;

      /// <summary>
      /// Shared ref to the per-work transfer map; because it is a ref, a reassignment made after
      /// this object is built is seen on the next call.
      /// </summary>
      public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

      [DebuggerNonUserCode]
      internal WorkTransferLookup(ScanState state, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf)
      {
        this.state = state;
        this.workTf = workTf;
      }

      public override FSharpMap<string, ScalarValue> Invoke(string wid)
      {
        // Binds state and workTf so callers can pass a plain wid-to-map function; the lookup rules
        // belong to ResolveWorkTf.
        return RuntimeEngine.ResolveWorkTf(this.state, this.workTf, wid);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class WorkOwnerLookup : FSharpFunc<string, FSharpSet<string>>
    {
      /// <summary>
      /// Shared ref to the per-work owner sets, read freshly on every call.
      /// </summary>
      public FSharpRef<FSharpMap<string, FSharpSet<string>>> workOwn;

      [DebuggerNonUserCode]
      internal WorkOwnerLookup(FSharpRef<FSharpMap<string, FSharpSet<string>>> workOwn)
      {
        this.workOwn = workOwn;
      }

      public override FSharpSet<string> Invoke(string wid)
      {
        // Forwards to ResolveWorkOwn with the captured ref, fixing it as the first argument.
        return RuntimeEngine.ResolveWorkOwn(this.workOwn, wid);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class WorkMemberLookup : FSharpFunc<string, FSharpSet<string>>
    {
      /// <summary>
      /// Shared ref to the per-work sets that ResolveWorkWm reads.
      /// </summary>
      public FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm;

      [DebuggerNonUserCode]
      internal WorkMemberLookup(FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm)
      {
        this.workWm = workWm;
      }

      public override FSharpSet<string> Invoke(string wid)
      {
        return RuntimeEngine.ResolveWorkWm(this.workWm, wid);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class EndpointFilter : FSharpFunc<EndpointItem, bool>
    {
      /// <summary>
      /// Holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly EndpointFilter Instance;

      static EndpointFilter()
      {
        EndpointFilter.Instance = new EndpointFilter();
      }

      [DebuggerNonUserCode]
      internal EndpointFilter()
      {
      }

      public override bool Invoke(EndpointItem s)
      {
        EndpointRole role = s.Role;
        EndpointRole dropRole = EndpointRole.DropRole;
        // Keeps every endpoint except those whose role is DropRole; used as a filter, it drops
        // only that one role.
        return !role.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ForkWriteTrackMatcher : FSharpFunc<ForkWriteTrack, bool>
    {
      /// <summary>
      /// Edge group whose index is checked against each track's join edges.
      /// </summary>
      public IrEdgeGroup Edge;

      [DebuggerNonUserCode]
      internal ForkWriteTrackMatcher(IrEdgeGroup ed)
      {
        this.Edge = ed;
      }

      public override bool Invoke(ForkWriteTrack tr)
      {
        int edgeIndex = this.Edge.EdgeIndex;
        FSharpList<int> joinEdgeIndices = tr.JoinEdgeIndices;
        int value = edgeIndex;
        // Returns true when ListContainsInt reports the edge index absent from the track's
        // JoinEdgeIndices, so as a filter it keeps the tracks that do not join at this edge; the
        // index is passed as both of the first two arguments.
        return !RuntimeEngine.ListContainsInt(value, edgeIndex, joinEdgeIndices);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class EndpointRefSelector5 : FSharpFunc<EndpointItem, string>
    {
      /// <summary>
      /// Stateless, so a single shared instance is used.
      /// </summary>
      internal static readonly EndpointRefSelector5 Instance;

      static EndpointRefSelector5()
      {
        EndpointRefSelector5.Instance = new EndpointRefSelector5();
      }

      [DebuggerNonUserCode]
      internal EndpointRefSelector5()
      {
      }

      public override string Invoke(EndpointItem s)
      {
        // Projects an endpoint to its Ref string, for example when mapping an endpoint list to a
        // list of refs.
        return s.Ref;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class StringToStringAdapter : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringToStringAdapter(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg70)
      {
        // Applies the last string argument and returns the result unchanged.
        return this.Inner.Invoke(arg70);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class StringCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringCurry2(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg60)
      {
        // Applies the second-to-last argument, then wraps the one-argument function that is left
        // so the final call still goes through an adapter.
        FSharpFunc<string, string> clo = this.Inner.Invoke(arg60);
        return new StringToStringAdapter(clo);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class StringCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal StringCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg50)
      {
        // Example for the three-argument stage: Invoke("a") returns a StringCurry2, its
        // Invoke("b") returns a StringToStringAdapter, and Invoke("c") on that yields the string.
        FSharpFunc<string, FSharpFunc<string, string>> clo = this.Inner.Invoke(arg50);
        return new StringCurry2(clo);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class StringCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      [DebuggerNonUserCode]
      internal StringCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg40)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo = this.Inner.Invoke(arg40);
        // Each stage peels off one argument and steps down one arity, from four string arguments
        // to three.
        return new StringCurry3(clo);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class StringCurry5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

      [DebuggerNonUserCode]
      internal StringCurry5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo = this.Inner.Invoke(arg30);
        // Five string arguments remain before this call; the result expects four.
        return new StringCurry4(clo);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class StringCurry6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

      [DebuggerNonUserCode]
      internal StringCurry6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo = this.Inner.Invoke(arg20);
        // Six string arguments remain before this call; the result expects five.
        return new StringCurry5(clo);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class StringCurry7 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
      /// <summary>
      /// Entry stage of the chain: a function of seven string arguments returning a string, applied
      /// one argument per Invoke down to StringToStringAdapter.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

      [DebuggerNonUserCode]
      internal StringCurry7(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo = this.Inner.Invoke(arg10);
        return new StringCurry6(clo);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class IntToStringAdapter3 : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringAdapter3(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int arg20)
      {
        // Applies the second int argument and returns the formatted string.
        return this.Inner.Invoke(arg20);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class DecisionScanFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal DecisionScanFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(int arg10)
      {
        // Applies the first int argument and wraps the remaining one-argument function, so a
        // two-int formatter is called as f.Invoke(a).Invoke(b).
        FSharpFunc<int, string> clo = this.Inner.Invoke(arg10);
        return new IntToStringAdapter3(clo);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class InterlockSpecHandler : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpOption<MilsScanSettings> inputs;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ScanState state;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Lazy<GuardEnvironment> guardEnvLazy;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, bool> finishOf;

      /// <summary>
      /// Per-work transfer values, passed with the two pending refs to ResolveGuardTf when no owner
      /// override applies.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;

      /// <summary>
      /// Shared counter ref handed to EvaluateGuardCondition, so every guard evaluation in the same
      /// scan uses the same ordinal sequence.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<int> observationOrdinal;

      /// <summary>
      /// Optional override pairing a work id with the transfer values to use for that one work
      /// instead of the resolved ones.
      /// </summary>
      public FSharpOption<Tuple<string, FSharpMap<string, ScalarValue>>> ownerTfOpt;

      [DebuggerNonUserCode]
      internal InterlockSpecHandler(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ScanState state, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<int> observationOrdinal, FSharpOption<Tuple<string, FSharpMap<string, ScalarValue>>> ownerTfOpt)
      {
        this.inputs = inputs;
        this.observer = observer;
        this.state = state;
        this.guardEnvLazy = guardEnvLazy;
        this.finishOf = finishOf;
        this.workTf = workTf;
        this.pendingEdgeTf = pendingEdgeTf;
        this.pendingCallTf = pendingCallTf;
        this.observationOrdinal = observationOrdinal;
        this.ownerTfOpt = ownerTfOpt;
      }

      public override bool Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
      {
        IrWork item = tupledArg.Item1;
        IrInterlockSpec item2 = tupledArg.Item2;
        Tuple<string, FSharpMap<string, ScalarValue>> value;
        FSharpMap<string, ScalarValue> value2;
        string value3;
        // The override applies only when present and its id matches this work's Id under ordinal
        // string comparison; any other work falls through to the shared resolution.
        if (this.ownerTfOpt != null)
        {
          value = this.ownerTfOpt.Value;
          if (string.Equals(item.Id, value.Item1))
          {
            value2 = value.Item2;
            // Uses the override map directly, skipping ResolveGuardTf, so values held in workTf or
            // the pending refs are not consulted for this work.
            return RuntimeEngine.EvaluateGuardCondition(this.inputs, this.observer, this.state, this.guardEnvLazy, this.finishOf, this.observationOrdinal, value2, item, "interlock", true, FSharpOption<string>.Some(item2.Expr));
          }
        }
        value3 = item2.Expr;
        FSharpOption<string> value4 = FSharpOption<string>.Some(value3);
        // Default path: transfer values come from ResolveGuardTf over workTf and the pending edge
        // and call refs. Both paths pass the same guard kind, flag and expression, so they differ
        // only in their transfer values.
        return RuntimeEngine.EvaluateGuardCondition(this.inputs, this.observer, this.state, this.guardEnvLazy, this.finishOf, this.observationOrdinal, RuntimeEngine.ResolveGuardTf(this.state, this.workTf, this.pendingEdgeTf, this.pendingCallTf, item.Id), item, "interlock", true, value4);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ExternalStartFilter2 : OptimizedClosures.FSharpFunc<string, bool, bool>
    {
      public FSharpSet<string> externalStarts;

      [DebuggerNonUserCode]
      internal ExternalStartFilter2(FSharpSet<string> externalStarts)
      {
        this.externalStarts = externalStarts;
      }

      /// <summary>
      /// Takes a key and a value; the bool is ignored and the answer depends only on whether wid is
      /// in externalStarts.
      /// </summary>
      public override bool Invoke(string wid, bool _arg1)
      {
        return SetModule.Contains(wid, externalStarts);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class SettingsExclusionFilter : OptimizedClosures.FSharpFunc<string, bool, bool>
    {
      public MilsScanSettings settings;

      [DebuggerNonUserCode]
      internal SettingsExclusionFilter(MilsScanSettings settings)
      {
        this.settings = settings;
      }

      public override bool Invoke(string wid, bool _arg2)
      {
        // True when the settings list this wid among acknowledged call resets; the bool argument
        // plays no part.
        return settings.acknowledgedCallResets.Contains(wid);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class WorkCountSelector : OptimizedClosures.FSharpFunc<string, bool, int>
    {
      public FSharpMap<string, WorkRuntimeState> snap;

      [DebuggerNonUserCode]
      internal WorkCountSelector(FSharpMap<string, WorkRuntimeState> snap)
      {
        this.snap = snap;
      }

      public override int Invoke(string wid, bool _arg3)
      {
        // Returns the token root id from the snapshot entry; the indexer throws if wid is not in
        // snap, so callers must pass only ids the snapshot holds.
        return this.snap[wid].tokenRootIdValue;
      }
    }
  }
}
