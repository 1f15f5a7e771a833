/*
 * Provides small function objects, each deriving from FSharpFunc, that the runtime engine passes
 * where it needs a function value. Most capture an immutable snapshot map from work id to
 * WorkRuntimeState and answer one question about a work: a token count, an exec id, a receipt
 * array, or whether an endpoint's work is in the snapshot or has finished. Others capture every
 * argument of IssueMilsCall, CanAdmitWork or CanAdmitWorkWithTransfer and run that call only when
 * invoked with unit. Mutable scan state reaches those deferred calls as FSharpRef cells, so their
 * writes are visible to the code that built them. The selectors index the snapshot directly and
 * throw KeyNotFoundException for an unknown id, so callers filter with the ContainsKey checks
 * first.
 */
namespace Melronor.Runtime
{
    using System;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Melronor.Core;
    using Melronor.Ir;

    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Two-argument function object whose Invoke takes a work id and a bool and returns that
        /// work's tokenSpecIdValue from the snapshot. The bool is ignored, so for any flag value
        /// the result depends only on the id. EtoCountLookup gives the same value through a
        /// one-argument signature.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EtoLookup : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, bool, int>
        {
            /// <summary>
            /// Snapshot read on every call. F# maps are immutable, so later rebinding of the
            /// caller's map does not change what this object sees.
            /// </summary>
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EtoLookup(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg4)
            {
                // The map indexer throws KeyNotFoundException when wid is not in the snapshot;
                // there is no default value.
                return this.snap[wid].tokenSpecIdValue;
            }
        }

        /// <summary>
        /// Predicate over an IrWork that is true when the work's tokenRootIdValue in the snapshot
        /// is greater than zero. Zero and negative values both count as no pending tokens, and a
        /// work id missing from the snapshot throws.
        /// </summary>
        [global::System.Serializable]
        internal sealed class HasPendingTokensPredicate : FSharpFunc<IrWork, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal HasPendingTokensPredicate(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(IrWork w)
            {
                // Example: a value of 3 gives true, while 0 or -1 gives false.
                return this.snap[w.Id].tokenRootIdValue > 0;
            }
        }

        /// <summary>
        /// Maps a (flow key, works in that flow) pair to (same flow key, whether any of those works
        /// has a positive tokenRootIdValue). The output pair has the shape of an entry in the
        /// anyTokenByFlow map that the finish-phase endpoint filters read.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FlowAnyTokenMapper : FSharpFunc<Tuple<Tuple<string, string>, FSharpList<IrWork>>, Tuple<Tuple<string, string>, bool>>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FlowAnyTokenMapper(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override Tuple<Tuple<string, string>, bool> Invoke(Tuple<Tuple<string, string>, FSharpList<IrWork>> tupledArg)
            {
                var arg = tupledArg;
                var flowKey = arg.Item1;
                var works = arg.Item2;
                // ListModule.Exists stops at the first match and returns false for an empty list.
                // Example: works with token values 0 and 2 give true, and no works give false. A
                // fresh predicate is built on each call and shares this mapper's snapshot.
                return new Tuple<Tuple<string, string>, bool>(flowKey, ListModule.Exists<IrWork>(new HasPendingTokensPredicate(this.snap), works));
            }
        }

        /// <summary>
        /// One-argument lookup of a work's tokenRootIdValue, the same count
        /// HasPendingTokensPredicate compares against zero. It returns the raw count and does not
        /// clamp it. PendingCountSelector reads the same field.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PendingCountLookup : FSharpFunc<string, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PendingCountLookup(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid)
            {
                return this.snap[wid].tokenRootIdValue;
            }
        }

        /// <summary>
        /// One-argument counterpart of EtoLookup: returns the work's tokenSpecIdValue and throws if
        /// the id is absent.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EtoCountLookup : FSharpFunc<string, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EtoCountLookup(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid)
            {
                return this.snap[wid].tokenSpecIdValue;
            }
        }

        /// <summary>
        /// Two-argument function object that looks up the work's callPhasesValues in the snapshot
        /// and returns the result of passing them through copyReceipts. The bool argument is
        /// ignored.
        /// </summary>
        [global::System.Serializable]
        internal sealed class InputReceiptsCopier : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, bool, int[]>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal InputReceiptsCopier(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int[] Invoke(string wid, bool _arg5)
            {
                return RuntimeEngine.copyReceipts(this.snap[wid].callPhasesValues);
            }
        }

        /// <summary>
        /// Same shape as InputReceiptsCopier but reads callTargetExecIdValues, so the two give the
        /// per-work input and output receipt arrays through identical call paths.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OutputReceiptsCopier : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, bool, int[]>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OutputReceiptsCopier(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int[] Invoke(string wid, bool _arg6)
            {
                return RuntimeEngine.copyReceipts(this.snap[wid].callTargetExecIdValues);
            }
        }

        /// <summary>
        /// Predicate over an index into cpArr that is true only when the stored code is 2 or 4. Any
        /// other code gives false, and an index outside the array throws IndexOutOfRangeException.
        /// Example: with cpArr = [0, 2, 4, 1], indices 1 and 2 give true, and indices 0 and 3 give
        /// false.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ControlPointAcceptsFlag : FSharpFunc<int, bool>
        {
            public int[] cpArr;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ControlPointAcceptsFlag(int[] cpArr)
            {
                this.cpArr = cpArr;
            }

            public override bool Invoke(int pIdx)
            {
                int code = this.cpArr[pIdx];
                if (code == 2)
                {
                    return true;
                }
                return code == 4;
            }
        }

        /// <summary>
        /// Has exactly the same test as ControlPointAcceptsFlag. The two are separate types, so a
        /// change to the accepted codes in one does not carry over to the other.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ControlPointAcceptsFlagAlt : FSharpFunc<int, bool>
        {
            public int[] cpArr;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ControlPointAcceptsFlagAlt(int[] cpArr)
            {
                this.cpArr = cpArr;
            }

            public override bool Invoke(int pIdx)
            {
                int code = this.cpArr[pIdx];
                if (code == 2)
                {
                    return true;
                }
                return code == 4;
            }
        }

        /// <summary>
        /// Deferred call: stores every argument IssueMilsCall needs for one call of one work and
        /// makes that call when invoked with unit. Snapshot values such as snap, cSnap, cpArr and
        /// teArr are fixed at construction. The FSharpRef fields are cells shared with the creator.
        /// </summary>
        [global::System.Serializable]
        internal sealed class JimContinuation : FSharpFunc<Unit, Unit>
        {
            public FSharpOption<MilsScanSettings> inputs;

            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public ControlProjectIr ir;

            public ScanState state;

            public FSharpMap<string, WorkRuntimeState> snap;

            public Lazy<GuardEnvironment> guardEnvLazy;

            public FSharpFunc<string, bool> finishOf;

            public FSharpMap<string, string> productCommandWorks;

            /// <summary>
            /// Shared cell holding per-work scalar maps; IssueMilsCall receives the cell itself and
            /// not its current contents.
            /// </summary>
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;

            public FSharpRef<FSharpMap<string, Tuple<string, string>>> pendingCallBorrow;

            /// <summary>
            /// Shared counter cell; every continuation built from the same cell updates one running
            /// ordinal.
            /// </summary>
            public FSharpRef<int> observationOrdinal;

            public FSharpRef<FSharpMap<string, bool>> startSig;

            public FSharpRef<FSharpSet<string>> nonEdgeStarts;

            public string wid;

            public IrWork WorkIr;

            public WorkRuntimeState cSnap;

            public int[] cpArr;

            public int[] teArr;

            public int idxC;

            public IrCallSpec CallSpec;

            public string targetWid;

            public FSharpList<int> predIndices;

            public string obsWid;

            /// <summary>
            /// The constructor parameters wIr and cb are stored as WorkIr and CallSpec. The
            /// ref-cell parameters come before wid here but after obsWid in the IssueMilsCall call.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal JimContinuation(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, FSharpMap<string, WorkRuntimeState> snap, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpMap<string, string> productCommandWorks, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<FSharpMap<string, Tuple<string, string>>> pendingCallBorrow, FSharpRef<int> observationOrdinal, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpSet<string>> nonEdgeStarts, string wid, IrWork wIr, WorkRuntimeState cSnap, int[] cpArr, int[] teArr, int idxC, IrCallSpec cb, string targetWid, FSharpList<int> predIndices, string obsWid)
            {
                this.inputs = inputs;
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.snap = snap;
                this.guardEnvLazy = guardEnvLazy;
                this.finishOf = finishOf;
                this.productCommandWorks = productCommandWorks;
                this.workTf = workTf;
                this.pendingCallTf = pendingCallTf;
                this.pendingCallBorrow = pendingCallBorrow;
                this.observationOrdinal = observationOrdinal;
                this.startSig = startSig;
                this.nonEdgeStarts = nonEdgeStarts;
                this.wid = wid;
                this.WorkIr = wIr;
                this.cSnap = cSnap;
                this.cpArr = cpArr;
                this.teArr = teArr;
                this.idxC = idxC;
                this.CallSpec = cb;
                this.targetWid = targetWid;
                this.predIndices = predIndices;
                this.obsWid = obsWid;
            }

            /// <summary>
            /// Runs IssueMilsCall with every captured value. The mutable maps and counters are passed as the
            /// same references captured at construction, so its writes are visible to the creator
            /// of this continuation.
            /// </summary>
            public override Unit Invoke(Unit unitVar0)
            {
                // The argument order differs from the constructor's: the six ref cells follow
                // obsWid, and the unit argument goes last. Both lists must be kept in step if
                // IssueMilsCall's signature changes.
                RuntimeEngine.IssueMilsCall(this.inputs, this.observer, this.ir, this.state, this.snap, this.guardEnvLazy, this.finishOf, this.productCommandWorks, this.wid, this.WorkIr, this.cSnap, this.cpArr, this.teArr, this.idxC, this.CallSpec, this.targetWid, this.predIndices, this.obsWid, this.workTf, this.pendingCallTf, this.pendingCallBorrow, this.observationOrdinal, this.startSig, this.nonEdgeStarts, unitVar0);
                // F# represents the unit value as null, so returning null is the unit result.
                return null;
            }
        }

        /// <summary>
        /// Stateless projection that returns the three-string key of a (key, continuation) pair and
        /// drops the continuation.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FirstItemSelector3 : FSharpFunc<Tuple<Tuple<string, string, string>, FSharpFunc<Unit, Unit>>, Tuple<string, string, string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FirstItemSelector3()
            {
            }

            public override Tuple<string, string, string> Invoke(Tuple<Tuple<string, string, string>, FSharpFunc<Unit, Unit>> tupledArg)
            {
                Tuple<string, string, string> key = tupledArg.Item1;
                return key;
            }

            /// <summary>
            /// One shared instance is enough because the object holds no fields.
            /// </summary>
            internal static readonly FirstItemSelector3 Instance = new FirstItemSelector3();
        }

        /// <summary>
        /// True when the endpoint's Ref is a key of the snapshot. Filtering with this first stops
        /// EndpointIndexSelector from throwing on unknown refs.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EndpointStateCheck : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EndpointStateCheck(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(EndpointItem s)
            {
                return MapModule.ContainsKey<string, WorkRuntimeState>(s.Ref, this.snap);
            }
        }

        /// <summary>
        /// Returns the execIdValue of the endpoint's work and throws KeyNotFoundException if Ref is
        /// not in the snapshot.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EndpointIndexSelector : FSharpFunc<EndpointItem, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EndpointIndexSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(EndpointItem s)
            {
                return this.snap[s.Ref].execIdValue;
            }
        }

        /// <summary>
        /// Keeps an endpoint only if its work is in the Finish phase. A transfer edge group adds
        /// one more rule: when the work is not an origin work and its flow counts as having tokens,
        /// the work must also hold a live token.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FinishPhaseEndpointFilter : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            public FSharpSet<Tuple<string, string>> productFlows;

            public FSharpMap<Tuple<string, string>, bool> anyTokenByFlow;

            public FSharpMap<string, IrWork> worksById;

            public IrEdgeGroup EdgeGroup;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FinishPhaseEndpointFilter(FSharpMap<string, WorkRuntimeState> snap, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<Tuple<string, string>, bool> anyTokenByFlow, FSharpMap<string, IrWork> worksById, IrEdgeGroup ed)
            {
                this.snap = snap;
                this.productFlows = productFlows;
                this.anyTokenByFlow = anyTokenByFlow;
                this.worksById = worksById;
                this.EdgeGroup = ed;
            }

            public override bool Invoke(EndpointItem s)
            {
                // Both lookups index directly, so Ref must be present in worksById and in snap, or
                // the filter throws.
                IrWork work = this.worksById[s.Ref];
                WorkRuntimeState workState = this.snap[s.Ref];
                string systemName = work.SystemName;
                string flowName = work.FlowName;
                Tuple<string, string> flowKey = new Tuple<string, string>(systemName, flowName);
                bool flowHasTokens;
                // A flow listed in productFlows always counts as having tokens. Otherwise
                // anyTokenByFlow decides, and a flow key missing from that map counts as false,
                // because TryFind returns None, which is null here.
                if (this.productFlows.Contains(flowKey))
                {
                    flowHasTokens = true;
                }
                else
                {
                    FSharpOption<bool> found = MapModule.TryFind<Tuple<string, string>, bool>(flowKey, this.anyTokenByFlow);
                    flowHasTokens = found != null && found.Value;
                }

                // The phase test comes first in effect: a work outside Finish is rejected whatever
                // the transfer or token state, even though flowHasTokens was already computed.
                Phase phase = workState.phaseValue;
                Phase finish = Phase.Finish;
                if (!phase.Equals(finish, LanguagePrimitives.GenericEqualityComparer))
                {
                    return false;
                }
                // The token rule applies only when all three conditions hold. For non-transfer
                // groups, origin works, or flows without tokens, reaching Finish alone is enough.
                if (this.EdgeGroup.IsTransfer && !work.IsOriginWork && flowHasTokens)
                {
                    bool noToken;
                    // A work with initialFinishedFlag set is rejected even if it holds tokens.
                    // Example, in a transfer group with a non-origin work in a token flow: flag
                    // false and tokenRootIdValue 2 keeps the endpoint, flag false and 0 rejects
                    // it, and flag true rejects it at any count.
                    if (workState.initialFinishedFlag)
                    {
                        noToken = true;
                    }
                    else
                    {
                        noToken = workState.tokenRootIdValue <= 0;
                    }
                    if (noToken)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the raw tokenRootIdValue for a work id and throws if the id is not in the
        /// snapshot.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PendingCountSelector : FSharpFunc<string, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PendingCountSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string sWid)
            {
                return this.snap[sWid].tokenRootIdValue;
            }
        }

        /// <summary>
        /// Same membership test as EndpointStateCheck: true only when the endpoint's Ref is a
        /// snapshot key.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SnapshotKnownFilter : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SnapshotKnownFilter(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(EndpointItem s)
            {
                return MapModule.ContainsKey<string, WorkRuntimeState>(s.Ref, this.snap);
            }
        }

        /// <summary>
        /// Same result as EndpointIndexSelector: the execIdValue of the endpoint's work, which
        /// throws for an unknown Ref.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EtkSelector : FSharpFunc<EndpointItem, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EtkSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(EndpointItem s)
            {
                return this.snap[s.Ref].execIdValue;
            }
        }

        /// <summary>
        /// Applies the same decision as FinishPhaseEndpointFilter, so for equal captured values the
        /// two accept exactly the same endpoints.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FinishPhaseEndpointFilterAlt : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            public FSharpMap<string, IrWork> worksById;

            public FSharpSet<Tuple<string, string>> productFlows;

            public FSharpMap<Tuple<string, string>, bool> anyTokenByFlow;

            public IrEdgeGroup EdgeGroup;

            /// <summary>
            /// The constructor takes worksById before productFlows, the reverse of
            /// FinishPhaseEndpointFilter, so arguments must be passed by position with care.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FinishPhaseEndpointFilterAlt(FSharpMap<string, WorkRuntimeState> snap, FSharpMap<string, IrWork> worksById, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<Tuple<string, string>, bool> anyTokenByFlow, IrEdgeGroup ed)
            {
                this.snap = snap;
                this.worksById = worksById;
                this.productFlows = productFlows;
                this.anyTokenByFlow = anyTokenByFlow;
                this.EdgeGroup = ed;
            }

            public override bool Invoke(EndpointItem s)
            {
                IrWork work = this.worksById[s.Ref];
                WorkRuntimeState workState = this.snap[s.Ref];
                string systemName = work.SystemName;
                string flowName = work.FlowName;
                Tuple<string, string> flowKey = new Tuple<string, string>(systemName, flowName);
                bool flowHasTokens;
                if (this.productFlows.Contains(flowKey))
                {
                    flowHasTokens = true;
                }
                else
                {
                    FSharpOption<bool> found = MapModule.TryFind<Tuple<string, string>, bool>(flowKey, this.anyTokenByFlow);
                    flowHasTokens = found != null && found.Value;
                }

                Phase phase = workState.phaseValue;
                Phase finish = Phase.Finish;
                if (!phase.Equals(finish, LanguagePrimitives.GenericEqualityComparer))
                {
                    return false;
                }
                // Same three-part gate as in FinishPhaseEndpointFilter: only transfer groups,
                // non-origin works and flows with tokens reach the live-token check.
                if (this.EdgeGroup.IsTransfer && !work.IsOriginWork && flowHasTokens)
                {
                    bool noToken;
                    if (workState.initialFinishedFlag)
                    {
                        noToken = true;
                    }
                    else
                    {
                        noToken = workState.tokenRootIdValue <= 0;
                    }
                    if (noToken)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Deferred admission check for one work that always takes the plain CanAdmitWork path.
        /// Unlike CandidateScanInvoker, it holds no edge group or candidate transfer values.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ScanWorkInvoker : FSharpFunc<Unit, bool>
        {
            public FSharpOption<MilsScanSettings> inputs;

            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public ControlProjectIr ir;

            public ScanState state;

            public WorkIndex index;

            public Lazy<GuardEnvironment> guardEnvLazy;

            public FSharpFunc<string, bool> finishOf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

            /// <summary>
            /// Shared cell for pending edge transfer values, passed through to the admission check
            /// unchanged.
            /// </summary>
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;

            public FSharpRef<int> observationOrdinal;

            public IrWork Work;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ScanWorkInvoker(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, WorkIndex index, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<int> observationOrdinal, IrWork w)
            {
                this.inputs = inputs;
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.index = index;
                this.guardEnvLazy = guardEnvLazy;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.pendingCallTf = pendingCallTf;
                this.observationOrdinal = observationOrdinal;
                this.Work = w;
            }

            public override bool Invoke(Unit unitVar0)
            {
                // The captured cells are passed as references, so any updates the admission check
                // makes to them are seen by the creator and by later callbacks that share the
                // cells.
                return RuntimeEngine.CanAdmitWork(this.inputs, this.observer, this.ir, this.state, this.index, this.guardEnvLazy, this.finishOf, this.workTf, this.pendingEdgeTf, this.pendingCallTf, this.observationOrdinal, this.Work);
            }
        }

        /// <summary>
        /// Deferred admission check for one work, reached through a particular edge group. It holds
        /// the same values as ScanWorkInvoker plus the edge group and an optional candidate
        /// transfer map.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CandidateScanInvoker : FSharpFunc<Unit, bool>
        {
            public FSharpOption<MilsScanSettings> inputs;

            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public ControlProjectIr ir;

            public ScanState state;

            public WorkIndex index;

            public Lazy<GuardEnvironment> guardEnvLazy;

            public FSharpFunc<string, bool> finishOf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;

            public FSharpRef<int> observationOrdinal;

            public IrEdgeGroup EdgeGroup;

            /// <summary>
            /// Optional transfer values for this candidate edge; null means None, which routes the
            /// check to CanAdmitWork.
            /// </summary>
            public FSharpOption<FSharpMap<string, ScalarValue>> candEdgeTfOpt;

            public IrWork Work;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CandidateScanInvoker(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, WorkIndex index, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<int> observationOrdinal, IrEdgeGroup ed, FSharpOption<FSharpMap<string, ScalarValue>> candEdgeTfOpt, IrWork w)
            {
                this.inputs = inputs;
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.index = index;
                this.guardEnvLazy = guardEnvLazy;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.pendingCallTf = pendingCallTf;
                this.observationOrdinal = observationOrdinal;
                this.EdgeGroup = ed;
                this.candEdgeTfOpt = candEdgeTfOpt;
                this.Work = w;
            }

            /// <summary>
            /// Returns the admission result for this work on this scan. All shared state is held as
            /// references, so any updates that CanAdmitWorkWithTransfer or CanAdmitWork make to workTf, pendingEdgeTf,
            /// pendingCallTf or observationOrdinal are seen by later callbacks in the same scan.
            /// </summary>
            public override bool Invoke(Unit unitVar0)
            {
                // The edge-specific admission path, CanAdmitWorkWithTransfer, runs only when a candidate edge transfer
                // value is present and EdgeTransfersToWork accepts this edge group and work. In every other case,
                // including when candEdgeTfOpt is absent, the plain CanAdmitWork check runs.
                if (this.candEdgeTfOpt != null)
                {
                    FSharpOption<FSharpMap<string, ScalarValue>> edgeTfOpt = this.candEdgeTfOpt;
                    if (RuntimeEngine.EdgeTransfersToWork(this.EdgeGroup, this.Work))
                    {
                        // At this point edgeTfOpt is non-null, so Value yields the candidate
                        // transfer map passed to CanAdmitWorkWithTransfer.
                        FSharpMap<string, ScalarValue> edgeTf = edgeTfOpt.Value;
                        return RuntimeEngine.CanAdmitWorkWithTransfer(this.inputs, this.observer, this.ir, this.state, this.index, this.guardEnvLazy, this.finishOf, this.workTf, this.pendingEdgeTf, this.pendingCallTf, this.observationOrdinal, edgeTf, this.Work);
                    }
                }
                // This path is reached when candEdgeTfOpt is None or EdgeTransfersToWork rejects
                // the edge group and work. The candidate transfer values are then not passed on.
                return RuntimeEngine.CanAdmitWork(this.inputs, this.observer, this.ir, this.state, this.index, this.guardEnvLazy, this.finishOf, this.workTf, this.pendingEdgeTf, this.pendingCallTf, this.observationOrdinal, this.Work);
            }
        }
    }
}
