/*
 * Closure objects for the MilsEngine, written as F# function values so F# list, map and set
 * functions can call them. The adjacency lookups and cone predicates walk causal maps and pick out
 * the calls and edge indices inside a cone. FeedApiRewindResolver builds a causal slice for each
 * feed API that is flagged for rewind. ObserveMapFactory, ScanContext and WorkGuardFactory set up
 * and evaluate execution guards against a scan snapshot. The ledger checks and selectors decide
 * which calls and works are ready, reading a shared FSharpRef so each call sees the ledger's
 * current contents rather than a copy taken at construction.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Runtime;

public static partial class MilsEngine
{
    internal sealed partial class BackwardAdjacencyLookup : FSharpFunc<string, FSharpList<string>>
    {
        /// <summary>
        /// Returns the backward neighbours of an observation id, so a traversal can treat an id
        /// with no entry as a leaf instead of failing.
        /// </summary>
        public override FSharpList<string> Invoke(string obsId)
        {
            // MapModule.TryFind gives an F# option, and None is represented as null, which is why
            // the next line tests against null.
            FSharpOption<FSharpList<string>> found = MapModule.TryFind(obsId, causalBackwardAdj);
            if (found == null)
                return FSharpList<string>.Empty;
            return found.Value;
        }
    }

    /// <summary>
    /// Forward counterpart of BackwardAdjacencyLookup that captures its own map. An id that is
    /// absent from the map yields an empty list, never an exception.
    /// </summary>
    internal sealed class ForwardAdjacencyLookup : FSharpFunc<string, FSharpList<string>>
    {
        public FSharpMap<string, FSharpList<string>> causalForwardAdj;

        internal ForwardAdjacencyLookup(FSharpMap<string, FSharpList<string>> causalForwardAdj)
        {
            this.causalForwardAdj = causalForwardAdj;
        }

        public override FSharpList<string> Invoke(string obsId)
        {
            FSharpOption<FSharpList<string>> found = MapModule.TryFind(obsId, causalForwardAdj);
            if (found == null)
                return FSharpList<string>.Empty;
            return found.Value;
        }
    }

    /// <summary>
    /// Stateless folder that inserts each element into the accumulated set. The element comes first
    /// and the set second; the shared Instance avoids allocating a new closure for each fold.
    /// </summary>
    internal sealed class CausalSetFolder : OptimizedClosures.FSharpFunc<string, FSharpSet<string>, FSharpSet<string>>
    {
        internal CausalSetFolder()
        {
        }

        public override FSharpSet<string> Invoke(string value, FSharpSet<string> set)
        {
            // FSharpSet.Add returns a new set, so adding a duplicate value just gives back an
            // equal set.
            return set.Add(value);
        }

        internal static readonly CausalSetFolder Instance = new CausalSetFolder();
    }

    /// <summary>
    /// Keeps only calls whose caller name is in the captured base cone. Membership is by exact
    /// string match on callerName.
    /// </summary>
    internal sealed class BaseConeCallPredicate : FSharpFunc<MilsCall, bool>
    {
        public FSharpSet<string> baseCone;

        internal BaseConeCallPredicate(FSharpSet<string> baseCone)
        {
            this.baseCone = baseCone;
        }

        public override bool Invoke(MilsCall call)
        {
            return baseCone.Contains(call.callerName);
        }
    }

    /// <summary>
    /// Maps a call to a two-element list: the call's target name first, then the observe work id
    /// that ObserveWorkIdOf resolves from byId and observeByCallId. This lets a call contribute
    /// both ids when lists are collected or concatenated.
    /// </summary>
    internal sealed class CallObservationPair : FSharpFunc<MilsCall, FSharpList<string>>
    {
        public FSharpMap<string, IrWork> byId;
        public FSharpMap<string, string> observeByCallId;

        internal CallObservationPair(FSharpMap<string, IrWork> byId, FSharpMap<string, string> observeByCallId)
        {
            this.byId = byId;
            this.observeByCallId = observeByCallId;
        }

        public override FSharpList<string> Invoke(MilsCall call)
        {
            return FSharpList<string>.Cons(call.targetName, FSharpList<string>.Cons(ObserveWorkIdOf(byId, observeByCallId, call), FSharpList<string>.Empty));
        }
    }

    /// <summary>
    /// Stateless projection from a call to its identifier. It is held as a singleton because it
    /// captures nothing.
    /// </summary>
    internal sealed class CallIdProjection : FSharpFunc<MilsCall, string>
    {
        internal CallIdProjection()
        {
        }

        public override string Invoke(MilsCall call)
        {
            return call.identifier;
        }

        internal static readonly CallIdProjection Instance = new CallIdProjection();
    }

    /// <summary>
    /// Tests whether an edge endpoint's Ref is one of the cone's works. TargetInConePredicate runs
    /// the same test against an edge's targets.
    /// </summary>
    internal sealed class SourceInConePredicate : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> coneWorks;

        internal SourceInConePredicate(FSharpSet<string> coneWorks)
        {
            this.coneWorks = coneWorks;
        }

        public override bool Invoke(EndpointItem s)
        {
            return coneWorks.Contains(s.Ref);
        }
    }

    internal sealed class TargetInConePredicate : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> coneWorks;

        internal TargetInConePredicate(FSharpSet<string> coneWorks)
        {
            this.coneWorks = coneWorks;
        }

        public override bool Invoke(EndpointItem t)
        {
            return coneWorks.Contains(t.Ref);
        }
    }

    /// <summary>
    /// Chooser that yields an edge group's index when the edge touches the cone at either end, and
    /// None otherwise. For example, with cone {A}, an edge with sources [A] and targets [B] gives
    /// Some(EdgeIndex), while one with sources [C] and targets [D] gives None.
    /// </summary>
    internal sealed class ConeEdgeIndexSelector : FSharpFunc<IrEdgeGroup, FSharpOption<int>>
    {
        public FSharpSet<string> coneWorks;

        internal ConeEdgeIndexSelector(FSharpSet<string> coneWorks)
        {
            this.coneWorks = coneWorks;
        }

        public override FSharpOption<int> Invoke(IrEdgeGroup edge)
        {
            // The || short-circuits, so targets are scanned only when no source is in the cone.
            if (ListModule.Exists<EndpointItem>(new SourceInConePredicate(coneWorks), edge.Sources)
                || ListModule.Exists<EndpointItem>(new TargetInConePredicate(coneWorks), edge.Targets))
            {
                return FSharpOption<int>.Some(edge.EdgeIndex);
            }
            return null;
        }
    }

    /// <summary>
    /// For each feed API, produces a pair of the API name and a slice: a set of ids, a list of edge
    /// indices, a list of strings and a count. All captured maps are passed unchanged to
    /// BuildCausalSlice.
    /// </summary>
    internal sealed class FeedApiRewindResolver : FSharpFunc<MilsFeedApi, Tuple<string, Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>>>
    {
        public FSharpList<MilsCall> calls;
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> byId;
        public FSharpMap<string, string> observeByCallId;
        public FSharpMap<string, FSharpList<string>> causalForwardAdj;
        public FSharpMap<string, FSharpList<string>> causalBackwardAdj;
        public FSharpMap<string, bool> potentialRewindByApi;

        internal FeedApiRewindResolver(
            FSharpList<MilsCall> calls,
            ControlProjectIr ir,
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, string> observeByCallId,
            FSharpMap<string, FSharpList<string>> causalForwardAdj,
            FSharpMap<string, FSharpList<string>> causalBackwardAdj,
            FSharpMap<string, bool> potentialRewindByApi)
        {
            this.calls = calls;
            this.ir = ir;
            this.byId = byId;
            this.observeByCallId = observeByCallId;
            this.causalForwardAdj = causalForwardAdj;
            this.causalBackwardAdj = causalBackwardAdj;
            this.potentialRewindByApi = potentialRewindByApi;
        }

        public override Tuple<string, Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>> Invoke(MilsFeedApi api)
        {
            // An API that is missing from potentialRewindByApi counts the same as one mapped to
            // false.
            FSharpOption<bool> rewind = MapModule.TryFind(api.apiName, potentialRewindByApi);
            bool potential = rewind != null && rewind.Value;
            if (!potential)
            {
                // APIs that cannot rewind still get an entry, holding an empty set, empty lists
                // and zero. Any consumer keyed by API name therefore finds every API present.
                return new Tuple<string, Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>>(
                    api.apiName,
                    new Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>(
                        SetModule.Empty<string>(), FSharpList<int>.Empty, FSharpList<string>.Empty, 0));
            }
            return BuildCausalSlice(calls, ir, byId, observeByCallId, causalForwardAdj, causalBackwardAdj, api, null);
        }
    }

    internal sealed partial class ObserveMapFactory : FSharpFunc<Unit, FSharpMap<string, ScalarValue>>
    {
        public FSharpMap<string, string> observeTargets;
        public ControlProjectIr ir;
        public ScanState snapshot;

        internal ObserveMapFactory(FSharpMap<string, string> observeTargets, ControlProjectIr ir, ScanState snapshot)
        {
            this.observeTargets = observeTargets;
            this.ir = ir;
            this.snapshot = snapshot;
        }

        /// <summary>
        /// The base environment of a snapshot: each work's finished flag under its qualified id,
        /// observes and variables at their declared defaults (unmeasured when none), and each
        /// observe alias with the finished flag of the work it names.
        /// </summary>
        public override FSharpMap<string, ScalarValue> Invoke(Unit unitVar)
        {
            // Entries are added in a fixed order, and FSharpMap.Add replaces an existing key. So
            // if names collide, variables override observes and aliases override everything added
            // before them.
            FSharpMap<string, ScalarValue> env = MapModule.Empty<string, ScalarValue>();
            // The snapshot.works indexer throws if a work in the IR has no state in the snapshot.
            // Every IR work is therefore expected to be present.
            foreach (IrWork work in ir.Works)
                env = env.Add(work.QualifiedId, ScalarValue.NewBooleanValue(snapshot.works[work.Id].phaseValue.Equals(Phase.Finish)));
            foreach (IrScopedObserve o in ir.Observes)
                env = env.Add(o.QualifiedName, Operators.DefaultArg(o.Field.DefaultValue, ScalarValue.UnmeasuredValue));
            foreach (IrScopedVariable v in preparedVariables(ir))
                env = env.Add(v.QualifiedName, Operators.DefaultArg(v.Field.DefaultValue, ScalarValue.UnmeasuredValue));
            // Alias targets are looked up with TryFind rather than the indexer, so an alias naming
            // a work absent from the snapshot yields false instead of throwing.
            foreach (Tuple<string, string> alias in MapModule.ToArray(observeTargets))
            {
                FSharpOption<WorkRuntimeState> target = MapModule.TryFind(alias.Item2, snapshot.works);
                env = env.Add(alias.Item1, ScalarValue.NewBooleanValue(target != null && target.Value.phaseValue.Equals(Phase.Finish)));
            }
            return env;
        }
    }

    /// <summary>
    /// Binds a language version and a fixed environment so that a guard expression can be evaluated
    /// with one argument. The result is returned as a Result, so type errors reach the caller as
    /// values rather than exceptions.
    /// </summary>
    internal sealed class ExecutionGuardEvaluator : FSharpFunc<ScalarExpression, FSharpResult<bool, TypedInputError>>
    {
        public FSharpMap<string, ScalarValue> env;
        public string languageVersion;

        internal ExecutionGuardEvaluator(FSharpMap<string, ScalarValue> env, string languageVersion)
        {
            this.env = env;
            this.languageVersion = languageVersion;
        }

        public override FSharpResult<bool, TypedInputError> Invoke(ScalarExpression expression)
        {
            return TypedInput.evaluateExecutionGuard(languageVersion, env, expression);
        }
    }

    /// <summary>
    /// Curried guard over a work, a fallback value and an optional expression text. It carries
    /// everything EvaluateExecutionGuard needs for one snapshot.
    /// </summary>
    internal sealed class ScanContext : OptimizedClosures.FSharpFunc<IrWork, bool, FSharpOption<string>, bool>
    {
        public ControlProjectIr ir;
        public FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings;
        public MilsTokenContext tokCtx;
        public Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled;
        public FSharpOption<IrWork> fallbackTokenWorkOpt;
        public ScanState snapshot;
        public Lazy<FSharpMap<string, ScalarValue>> baseEnv;

        internal ScanContext(
            ControlProjectIr ir,
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings,
            MilsTokenContext tokCtx,
            Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled,
            FSharpOption<IrWork> fallbackTokenWorkOpt,
            ScanState snapshot,
            Lazy<FSharpMap<string, ScalarValue>> baseEnv)
        {
            this.ir = ir;
            this.bindings = bindings;
            this.tokCtx = tokCtx;
            this.compiled = compiled;
            this.fallbackTokenWorkOpt = fallbackTokenWorkOpt;
            this.snapshot = snapshot;
            this.baseEnv = baseEnv;
        }

        public override bool Invoke(IrWork work, bool fallback, FSharpOption<string> expression)
        {
            // With no expression the fallback is returned as is, and nothing is compiled or
            // evaluated.
            if (expression == null)
                return fallback;
            // The base environment is passed as a Lazy, so ObserveMapFactory-style construction
            // runs only when a guard is actually evaluated. Guards with no expression never pay
            // for it.
            return EvaluateExecutionGuard(ir, bindings, tokCtx, compiled, fallbackTokenWorkOpt, snapshot, baseEnv, work, expression, null);
        }
    }

    /// <summary>
    /// Two-argument factory that takes a fallback token work and a snapshot and returns the curried
    /// guard built by BuildRunContext. The IR, bindings, token context and compiled-expression
    /// cache are captured once and shared by every guard it creates.
    /// </summary>
    internal sealed class WorkGuardFactory : OptimizedClosures.FSharpFunc<FSharpOption<IrWork>, ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>
    {
        public FSharpMap<string, string> observeTargets;
        public ControlProjectIr ir;
        public FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings;
        public MilsTokenContext tokCtx;
        public Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled;

        internal WorkGuardFactory(
            FSharpMap<string, string> observeTargets,
            ControlProjectIr ir,
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings,
            MilsTokenContext tokCtx,
            Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled)
        {
            this.observeTargets = observeTargets;
            this.ir = ir;
            this.bindings = bindings;
            this.tokCtx = tokCtx;
            this.compiled = compiled;
        }

        public override FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> Invoke(FSharpOption<IrWork> fallbackTokenWorkOpt, ScanState snapshot)
        {
            return BuildRunContext(observeTargets, ir, bindings, tokCtx, compiled, fallbackTokenWorkOpt, snapshot);
        }
    }

    /// <summary>
    /// Adapts RuntimeEngine.stepMilsScan1 to a four-argument step function. The step is driven by
    /// the settings, the current state and the start set.
    /// </summary>
    internal sealed class IrGuardFactory : OptimizedClosures.FSharpFunc<MilsScanSettings, ScanState, FSharpSet<string>, FSharpSet<string>, Tuple<ScanState, FSharpOption<ScanSnapshot>>>
    {
        public ControlProjectIr ir;

        internal IrGuardFactory(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        public override Tuple<ScanState, FSharpOption<ScanSnapshot>> Invoke(MilsScanSettings settings, ScanState st, FSharpSet<string> starts, FSharpSet<string> ignoredSet)
        {
            Tuple<ScanState, ScanSnapshot> stepped = RuntimeEngine.stepMilsScan1(settings, ir, st, starts);
            // The step's snapshot is wrapped in Some on every call.
            return new Tuple<ScanState, FSharpOption<ScanSnapshot>>(stepped.Item1, FSharpOption<ScanSnapshot>.Some(stepped.Item2));
        }
    }

    /// <summary>
    /// Reads nextLedger.contents when invoked, not when constructed, so predecessor checks see
    /// ledger updates made after the closure was built. An id missing from the ledger makes the
    /// indexer throw.
    /// </summary>
    internal sealed class LedgerIdFinishedCheck : FSharpFunc<string, bool>
    {
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

        internal LedgerIdFinishedCheck(FSharpRef<FSharpMap<string, MilsCallState>> nextLedger)
        {
            this.nextLedger = nextLedger;
        }

        public override bool Invoke(string id)
        {
            return IsCallCompletedOk(nextLedger.contents[id]);
        }
    }

    /// <summary>
    /// A call is ready to go only when all of the following hold: its caller work is in phase
    /// Going, the call itself has not completed OK, its phase name is not "Running", and every
    /// predecessor id has completed OK.
    /// </summary>
    internal sealed class ReadyToGoCheck : FSharpFunc<MilsCall, bool>
    {
        public ScanState curState;
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

        internal ReadyToGoCheck(ScanState curState, FSharpRef<FSharpMap<string, MilsCallState>> nextLedger)
        {
            this.curState = curState;
            this.nextLedger = nextLedger;
        }

        public override bool Invoke(MilsCall call)
        {
            // Both lookups use indexers, so the caller work must exist in curState and the call
            // identifier must exist in the ledger.
            WorkRuntimeState workState = curState.works[call.callerName];
            MilsCallState callState = nextLedger.contents[call.identifier];
            if (workState.phaseValue.Equals(Phase.Going)
                && !IsCallCompletedOk(callState)
                && !string.Equals(callState.phaseName, "Running"))
            {
                // ForAll on an empty predecessor list is true. A call with no predecessors is
                // therefore ready as soon as the three checks above pass.
                return ListModule.ForAll<string>(new LedgerIdFinishedCheck(nextLedger), call.predecessorList);
            }
            return false;
        }
    }

    /// <summary>
    /// Keys a call by its identifier, for example when building a map or grouping calls. Its
    /// behaviour is identical to CallIdProjection.
    /// </summary>
    internal sealed class CallKeySelector : FSharpFunc<MilsCall, string>
    {
        internal CallKeySelector()
        {
        }

        public override string Invoke(MilsCall call)
        {
            return call.identifier;
        }

        internal static readonly CallKeySelector Instance = new CallKeySelector();
    }

    /// <summary>
    /// Builds a tuple sort key for a call, which compares element by element. Calls order first by
    /// their eligibility number, then by the target work's Uid, then by target name, then by
    /// arbitration id. For example, (1, "u2", …) sorts before (2, "u1", …) whatever the later
    /// elements are.
    /// </summary>
    internal sealed class CallSortKeyBuilder : FSharpFunc<MilsCall, Tuple<int, string, string, string>>
    {
        public FSharpMap<string, IrWork> byId;
        public Dictionary<string, int> elig;

        internal CallSortKeyBuilder(FSharpMap<string, IrWork> byId, Dictionary<string, int> elig)
        {
            this.byId = byId;
            this.elig = elig;
        }

        public override Tuple<int, string, string, string> Invoke(MilsCall call)
        {
            // The call identifier must be present in elig and the target name in byId; a missing
            // key in either throws.
            return new Tuple<int, string, string, string>(elig[call.identifier], byId[call.targetName].Uid, call.targetName, call.arbitrationId);
        }
    }

    /// <summary>
    /// Evaluates one interlock spec for its work through the curried guard. It passes true as the
    /// fallback and the spec's expression wrapped in Some.
    /// </summary>
    internal sealed class InterlockWorkGuard : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>
    {
        public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;

        internal InterlockWorkGuard(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard)
        {
            this.guard = guard;
        }

        public override bool Invoke(Tuple<IrWork, IrInterlockSpec> pair)
        {
            IrWork work = pair.Item1;
            IrInterlockSpec spec = pair.Item2;
            // InvokeFast applies the curried guard to all three arguments in one call. It uses the
            // optimized multi-argument closure when the guard is one, such as ScanContext.
            return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, work, true, FSharpOption<string>.Some(spec.Expr));
        }
    }

    /// <summary>
    /// Evaluates an interlock spec against the captured parent work rather than against a work
    /// paired with the spec.
    /// </summary>
    internal sealed class InterlockParentGuard : FSharpFunc<IrInterlockSpec, bool>
    {
        public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;
        public IrWork parent;

        internal InterlockParentGuard(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard, IrWork parent)
        {
            this.guard = guard;
            this.parent = parent;
        }

        public override bool Invoke(IrInterlockSpec ilk)
        {
            return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, parent, true, FSharpOption<string>.Some(ilk.Expr));
        }
    }

    /// <summary>
    /// Same pair-based evaluation as InterlockWorkGuard: work first, then the spec's expression
    /// with a fallback of true.
    /// </summary>
    internal sealed class InterlockSpecTupleGuard : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>
    {
        public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;

        internal InterlockSpecTupleGuard(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard)
        {
            this.guard = guard;
        }

        public override bool Invoke(Tuple<IrWork, IrInterlockSpec> pair)
        {
            IrWork work = pair.Item1;
            IrInterlockSpec spec = pair.Item2;
            return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, work, true, FSharpOption<string>.Some(spec.Expr));
        }
    }

    /// <summary>
    /// True when the ledger's current entry for the call has completed OK. Like the other ledger
    /// checks, it reads through the shared reference at invocation time.
    /// </summary>
    internal sealed class CallFinishedPredicate : FSharpFunc<MilsCall, bool>
    {
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

        internal CallFinishedPredicate(FSharpRef<FSharpMap<string, MilsCallState>> nextLedger)
        {
            this.nextLedger = nextLedger;
        }

        public override bool Invoke(MilsCall call)
        {
            return IsCallCompletedOk(nextLedger.contents[call.identifier]);
        }
    }

    /// <summary>
    /// Chooser that returns a work's id when the work counts as ready and None otherwise, so it can
    /// filter and project in one pass.
    /// </summary>
    internal sealed class ReadyWorkSelector : FSharpFunc<IrWork, FSharpOption<string>>
    {
        public FSharpMap<string, FSharpList<MilsCall>> callGroups;
        public ScanState curState;
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

        internal ReadyWorkSelector(FSharpMap<string, FSharpList<MilsCall>> callGroups, ScanState curState, FSharpRef<FSharpMap<string, MilsCallState>> nextLedger)
        {
            this.callGroups = callGroups;
            this.curState = curState;
            this.nextLedger = nextLedger;
        }

        public override FSharpOption<string> Invoke(IrWork work)
        {
            FSharpOption<FSharpList<MilsCall>> calls = MapModule.TryFind(work.Id, callGroups);
            bool selected;
            // A work with no group in callGroups is selected immediately, without reading its
            // phase.
            if (calls == null)
                selected = true;
            else if (curState.works[work.Id].phaseValue.Equals(Phase.Ready))
                selected = false;
            else
                selected = ListModule.ForAll<MilsCall>(new CallFinishedPredicate(nextLedger), calls.Value);

            if (selected)
                return FSharpOption<string>.Some(work.Id);
            return null;
        }
    }
}
