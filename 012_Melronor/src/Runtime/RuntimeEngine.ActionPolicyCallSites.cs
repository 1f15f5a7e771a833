/*
 * F#-style function objects for RuntimeEngine that close over runtime state so it can be passed to
 * F# collection and option functions as predicates, selectors, formatters and resolvers. Most
 * capture a fixed snap map of WorkRuntimeState keyed by work id; several also hold FSharpRef
 * cells, whose current map is read on each Invoke rather than at construction. Indexing any
 * captured FSharpMap with a missing key throws KeyNotFoundException, so callers must pass ids
 * present in the maps. CallSitePredicate reaches back into AllCallSitesSatisfied with depth + 1,
 * walking call chains upward from a target work.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Two-argument closure returning the tailActiveFlag of the given work id from the captured
        /// snapshot; the bool argument is ignored.
        /// </summary>
        internal sealed class TailActiveLookup : OptimizedClosures.FSharpFunc<string, bool, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal TailActiveLookup(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            /// <summary>
            /// Throws if wid is absent from snap, because it uses the map indexer rather than
            /// TryFind.
            /// </summary>
            public override bool Invoke(string wid, bool unused)
                => snap[wid].tailActiveFlag;
        }

        /// <summary>
        /// Decides, for one (callerId, callIndex, callSpec) call site, whether an action policy
        /// applies to work wid at its current mid-scan execution, returning the policy as Some or
        /// F# None (null).
        /// </summary>
        internal sealed class ActionPolicyResolver : FSharpFunc<Tuple<string, int, IrCallSpec>, FSharpOption<ActionPolicy>>
        {
            /// <summary>
            /// Fixed at construction, while the FSharpRef fields below are dereferenced on every
            /// Invoke, so updates made to those cells after construction are visible here but later
            /// snapshots are not.
            /// </summary>
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, int[]>> nextCallPhases;
            public FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec;
            public FSharpRef<FSharpMap<string, Phase>> midPhase;
            public FSharpRef<FSharpMap<string, int>> midExec;
            public FSharpRef<FSharpSet<string>> acceptedStarts;
            /// <summary>
            /// The work whose readiness and execution id are tested; callerId comes per call from
            /// the tuple instead.
            /// </summary>
            public string wid;
            public IrWork WorkIr;

            internal ActionPolicyResolver(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, int[]>> nextCallPhases, FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec, FSharpRef<FSharpMap<string, Phase>> midPhase, FSharpRef<FSharpMap<string, int>> midExec, FSharpRef<FSharpSet<string>> acceptedStarts, string wid, IrWork workIr)
            {
                this.snap = snap;
                this.nextCallPhases = nextCallPhases;
                this.nextCallCmdExec = nextCallCmdExec;
                this.midPhase = midPhase;
                this.midExec = midExec;
                this.acceptedStarts = acceptedStarts;
                this.wid = wid;
                this.WorkIr = workIr;
            }

            public override FSharpOption<ActionPolicy> Invoke(Tuple<string, int, IrCallSpec> tupledArg)
            {
                string callerId = tupledArg.Item1;
                int callIndex = tupledArg.Item2;
                IrCallSpec callSpec = tupledArg.Item3;
                // Both lookups index by callerId, so callerId must be a key of both nextCallPhases
                // and nextCallCmdExec.
                int[] phases = nextCallPhases.Value[callerId];
                int cmdExec = nextCallCmdExec.Value[callerId][callIndex];
                if (callIndex < phases.Length)
                {
                    bool ready;
                    // Phase code 1 at this call index counts as ready on its own, with no check of
                    // the target work's state.
                    if (phases[callIndex] == 1)
                    {
                        ready = true;
                    }
                    else if (!acceptedStarts.Value.Contains(wid)
                             && !midPhase.Value[wid].Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer)
                             && !snap[wid].tailActiveFlag)
                    {
                        ready = false;
                    }
                    else
                    {
                        // Once wid has started, only phase code 2 counts as ready; other codes
                        // still yield None.
                        ready = phases[callIndex] == 2;
                    }
                    // The command execution recorded for this call must be positive and equal to
                    // wid's current mid execution. Example: ready, cmdExec = 3 and midExec[wid] =
                    // 3 returns Some; cmdExec = 0 returns None even when ready.
                    if (ready && cmdExec > 0 && cmdExec == midExec.Value[wid])
                    {
                        // The call's own ActionOpt wins when present; otherwise the work-level
                        // ActionPolicy from WorkIr is used.
                        return FSharpOption<ActionPolicy>.Some(Operators.DefaultArg(callSpec.ActionOpt, WorkIr.ActionPolicy));
                    }
                }
                // Null is the F# None, reached when callIndex is past the phase array or any test
                // fails.
                return null;
            }
        }

        /// <summary>
        /// Returns the tokenRootIdValue of a work id from the snapshot.
        /// </summary>
        internal sealed class EntryTokenCountSelector : FSharpFunc<string, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal EntryTokenCountSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid)
                => snap[wid].tokenRootIdValue;
        }

        /// <summary>
        /// Returns the tokenSpecIdValue of a work id from the snapshot.
        /// </summary>
        internal sealed class ExitTokenCountSelector : FSharpFunc<string, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal ExitTokenCountSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid)
                => snap[wid].tokenSpecIdValue;
        }

        /// <summary>
        /// True for any work u whose current tokenNext entry differs from exitedRoot, so it drops
        /// the works still pointing at that root.
        /// </summary>
        internal sealed class TokenNextPredicate : FSharpFunc<string, bool>
        {
            public FSharpRef<FSharpMap<string, int>> tokenNext;
            public int exitedRoot;

            internal TokenNextPredicate(FSharpRef<FSharpMap<string, int>> tokenNext, int exitedRoot)
            {
                this.tokenNext = tokenNext;
                this.exitedRoot = exitedRoot;
            }

            /// <summary>
            /// Reads tokenNext.Value at call time and throws if u has no entry.
            /// </summary>
            public override bool Invoke(string u)
                => tokenNext.Value[u] != exitedRoot;
        }

        /// <summary>
        /// Forwards an int to Inner and returns its string unchanged; it is the last link in
        /// ExitFormatter's curried chain.
        /// </summary>
        internal sealed class IntToStringThunk : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringThunk(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg)
                => Inner.Invoke(arg);
        }

        /// <summary>
        /// Applies the string argument to Inner and wraps the resulting int-to-string function in
        /// IntToStringThunk.
        /// </summary>
        internal sealed class StringCurryAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal StringCurryAdapter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
                => new IntToStringThunk(Inner.Invoke(arg));
        }

        /// <summary>
        /// Wraps a curried int, string, int formatting function so each partial application returns
        /// another wrapper. Full application yields exactly Inner's string, e.g.
        /// Invoke(1).Invoke("a").Invoke(2) equals Inner applied to 1, "a", 2.
        /// </summary>
        internal sealed class ExitFormatter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal ExitFormatter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg)
                => new StringCurryAdapter(Inner.Invoke(arg));
        }

        /// <summary>
        /// Same forwarding as IntToStringThunk, used as the final link of IntCurryAdapterAlt's
        /// chain.
        /// </summary>
        internal sealed class IntToStringThunkAlt : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringThunkAlt(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg)
                => Inner.Invoke(arg);
        }

        /// <summary>
        /// Applies the string argument to Inner and wraps the result in IntToStringThunkAlt.
        /// </summary>
        internal sealed class StringCurryAdapterAlt : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal StringCurryAdapterAlt(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
                => new IntToStringThunkAlt(Inner.Invoke(arg));
        }

        /// <summary>
        /// Curried wrapper with the same outcome as ExitFormatter, built from the Alt adapter
        /// classes.
        /// </summary>
        internal sealed class IntCurryAdapterAlt : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal IntCurryAdapterAlt(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg)
                => new StringCurryAdapterAlt(Inner.Invoke(arg));
        }

        /// <summary>
        /// Stateless test that accepts codes 2 and 4 and rejects all others, including 0 and
        /// negative values.
        /// </summary>
        internal sealed class ControlCodeTest : FSharpFunc<int, bool>
        {
            internal ControlCodeTest()
            {
            }

            public override bool Invoke(int code)
                => code == 2 || code == 4;

            /// <summary>
            /// One shared instance is enough because the class has no fields.
            /// </summary>
            internal static readonly ControlCodeTest Instance = new ControlCodeTest();
        }

        /// <summary>
        /// Tests one incoming call site (callerId, callIndex) against execution targetExec of a
        /// target work. Call sites not aimed at that execution pass; those aimed at it pass only if
        /// the caller's own guards, interlocks and incoming call sites also hold, checked
        /// recursively.
        /// </summary>
        internal sealed class CallSitePredicate : FSharpFunc<Tuple<string, int>, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ControlProjectIr ProjectIr;
            public ScanState state;
            public FSharpMap<string, WorkRuntimeState> snap;
            public WorkIndex index;
            public GuardEnvironment guardEnv;
            public FSharpFunc<string, bool> finishOf;
            public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;
            public FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget;
            public FSharpMap<string, IrWork> worksById;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<int> observationOrdinal;
            public FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec;
            /// <summary>
            /// Recursion depth of the current check; each step up to a caller passes depth + 1 to
            /// AllCallSitesSatisfied.
            /// </summary>
            public int depth;
            /// <summary>
            /// Execution id of the target work that a call site must match to be checked further.
            /// </summary>
            public int targetExec;

            internal CallSitePredicate(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr projectIr, ScanState state, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget, FSharpMap<string, IrWork> worksById, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec, int depth, int targetExec)
            {
                this.observer = observer;
                this.ProjectIr = projectIr;
                this.state = state;
                this.snap = snap;
                this.index = index;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.resolvedCallsByWork = resolvedCallsByWork;
                this.incomingCallSitesByTarget = incomingCallSitesByTarget;
                this.worksById = worksById;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.nextCallCmdExec = nextCallCmdExec;
                this.depth = depth;
                this.targetExec = targetExec;
            }

            public override bool Invoke(Tuple<string, int> tupledArg)
            {
                string callerId = tupledArg.Item1;
                int callIndex = tupledArg.Item2;
                WorkRuntimeState callerState = snap[callerId];
                int[] cmdExecs = nextCallCmdExec.Value[callerId];
                bool targetsThisExec = false;
                // A call site can target this execution only when its call phase code is 1; any
                // other code, or an index past the array, leaves targetsThisExec false.
                if (callIndex < callerState.callPhasesValues.Length && callerState.callPhasesValues[callIndex] == 1)
                {
                    // A positive matching command execution decides first. Otherwise the recorded
                    // callTargetExecIdValues entry decides. Example: cmdExecs[i] = 0,
                    // callTargetExecIdValues[i] = 5 and targetExec = 5 gives true.
                    if (callIndex < cmdExecs.Length && cmdExecs[callIndex] > 0 && cmdExecs[callIndex] == targetExec)
                    {
                        targetsThisExec = true;
                    }
                    else if (callIndex < callerState.callTargetExecIdValues.Length)
                    {
                        targetsThisExec = callerState.callTargetExecIdValues[callIndex] == targetExec;
                    }
                }
                // A call site aimed elsewhere puts no requirement on this execution, so it counts
                // as satisfied.
                if (!targetsThisExec)
                {
                    return true;
                }

                IrWork callerWork = worksById[callerId];
                FSharpOption<string> workWhile = callerWork.WhileExpr;
                // A missing work-level while expression (None is null) counts as holding.
                // Otherwise it is evaluated against the caller's resolved work values.
                bool workWhileHolds = workWhile == null
                    || EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, ResolveWorkTf(state, workTf, callerId), callerWork, "while", true, FSharpOption<string>.Some(workWhile.Value));
                // The interlock check is skipped when the while guard already failed, because &&
                // short-circuits.
                bool workReady = workWhileHolds
                    && AllWorkInterlocksHold(observer, ProjectIr, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, null, callerWork);

                // Assumes resolvedCallsByWork lists the caller's calls in the same order as
                // callIndex, since the entry is taken by position.
                IrCallSpec callSpec = resolvedCallsByWork[callerId][callIndex].Item1;
                FSharpOption<string> callWhile = callSpec.WhileExpr;
                // The call-level while guard is computed even when workReady is false, because it
                // is evaluated before the combined test.
                bool callWhileHolds = callWhile == null
                    || EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, ResolveWorkTf(state, workTf, callerId), callerWork, "while", true, FSharpOption<string>.Some(callWhile.Value));

                if (workReady && callWhileHolds)
                {
                    // Moves up one level: the caller's own incoming call sites must be satisfied
                    // for its current execution, execIdValue, so the result depends on the whole
                    // chain of callers.
                    return AllCallSitesSatisfied(observer, ProjectIr, state, snap, index, guardEnv, finishOf, resolvedCallsByWork, incomingCallSitesByTarget, worksById, workTf, pendingEdgeTf, observationOrdinal, nextCallCmdExec, depth + 1, callerId, callerState.execIdValue);
                }
                // Targeted call site whose work guard, interlocks or call guard do not hold blocks
                // the target.
                return false;
            }
        }

        /// <summary>
        /// Lets a caller filter out endpoints whose Ref is absent from snap before anything that
        /// indexes snap directly, which would throw.
        /// </summary>
        internal sealed class EndpointExistsPredicate : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal EndpointExistsPredicate(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(EndpointItem s)
                => MapModule.ContainsKey(s.Ref, snap);
        }

        /// <summary>
        /// Returns the execIdValue, not a token field, of the endpoint's work from the snapshot.
        /// </summary>
        internal sealed class EndpointTokenCountSelector : FSharpFunc<EndpointItem, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal EndpointTokenCountSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(EndpointItem s)
                => snap[s.Ref].execIdValue;
        }

        /// <summary>
        /// Accepts an endpoint work only when it has finished and, for transfer edge groups, when
        /// it counts as a real token-carrying completion.
        /// </summary>
        internal sealed class FlowTransferPredicate : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpMap<string, IrWork> worksById;
            public FSharpSet<Tuple<string, string>> productFlows;
            public FSharpMap<Tuple<string, string>, bool> anyTokenByFlow;
            public IrEdgeGroup EdgeGroup;

            internal FlowTransferPredicate(FSharpMap<string, WorkRuntimeState> snap, FSharpMap<string, IrWork> worksById, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<Tuple<string, string>, bool> anyTokenByFlow, IrEdgeGroup edgeGroup)
            {
                this.snap = snap;
                this.worksById = worksById;
                this.productFlows = productFlows;
                this.anyTokenByFlow = anyTokenByFlow;
                this.EdgeGroup = edgeGroup;
            }

            public override bool Invoke(EndpointItem s)
            {
                IrWork work = worksById[s.Ref];
                var flow = new Tuple<string, string>(work.SystemName, work.FlowName);
                bool tokenFlow;
                // Flows listed in productFlows always carry tokens. Other flows use
                // anyTokenByFlow, and a flow missing from that map counts as not carrying tokens.
                if (productFlows.Contains(flow))
                {
                    tokenFlow = true;
                }
                else
                {
                    FSharpOption<bool> anyToken = MapModule.TryFind(flow, anyTokenByFlow);
                    tokenFlow = anyToken != null && anyToken.Value;
                }
                // Any work not in the Finish phase fails, whatever its flow.
                if (!snap[s.Ref].phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
                {
                    return false;
                }
                // On a transfer edge group, a non-origin work in a token flow is rejected if it
                // began already finished or holds no positive token root. Example:
                // tokenRootIdValue = 0 gives false, while 7 with initialFinishedFlag false gives
                // true.
                if (EdgeGroup.IsTransfer && !work.IsOriginWork && tokenFlow
                    && (snap[s.Ref].initialFinishedFlag || snap[s.Ref].tokenRootIdValue <= 0))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the tokenRootIdValue of a work id from the snapshot.
        /// </summary>
        internal sealed class WorkTokenCountSelector : FSharpFunc<string, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal WorkTokenCountSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string sWid)
                => snap[sWid].tokenRootIdValue;
        }

        /// <summary>
        /// Same ContainsKey test on snap as EndpointExistsPredicate.
        /// </summary>
        internal sealed class EndpointKnownPredicate : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal EndpointKnownPredicate(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(EndpointItem s)
                => MapModule.ContainsKey(s.Ref, snap);
        }

        /// <summary>
        /// Returns the execIdValue of the endpoint's work, like EndpointTokenCountSelector.
        /// </summary>
        internal sealed class EndpointTokenSelector : FSharpFunc<EndpointItem, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal EndpointTokenSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(EndpointItem s)
                => snap[s.Ref].execIdValue;
        }

        /// <summary>
        /// Same rules as FlowTransferPredicate: reject unfinished works, then reject transfer
        /// completions in token flows from non-origin works that started finished or lack a
        /// positive token root.
        /// </summary>
        internal sealed class FlowTransferPredicateAlt : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpMap<string, IrWork> worksById;
            public FSharpSet<Tuple<string, string>> productFlows;
            public FSharpMap<Tuple<string, string>, bool> anyTokenByFlow;
            public IrEdgeGroup EdgeGroup;

            internal FlowTransferPredicateAlt(FSharpMap<string, WorkRuntimeState> snap, FSharpMap<string, IrWork> worksById, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<Tuple<string, string>, bool> anyTokenByFlow, IrEdgeGroup edgeGroup)
            {
                this.snap = snap;
                this.worksById = worksById;
                this.productFlows = productFlows;
                this.anyTokenByFlow = anyTokenByFlow;
                this.EdgeGroup = edgeGroup;
            }

            public override bool Invoke(EndpointItem s)
            {
                IrWork work = worksById[s.Ref];
                var flow = new Tuple<string, string>(work.SystemName, work.FlowName);
                bool tokenFlow;
                if (productFlows.Contains(flow))
                {
                    tokenFlow = true;
                }
                else
                {
                    FSharpOption<bool> anyToken = MapModule.TryFind(flow, anyTokenByFlow);
                    tokenFlow = anyToken != null && anyToken.Value;
                }
                if (!snap[s.Ref].phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
                {
                    return false;
                }
                if (EdgeGroup.IsTransfer && !work.IsOriginWork && tokenFlow
                    && (snap[s.Ref].initialFinishedFlag || snap[s.Ref].tokenRootIdValue <= 0))
                {
                    return false;
                }
                return true;
            }
        }
    }
}
